using UnityEngine;

public class Capsule : MonoBehaviour {
	public float spdx;
	public float spdz;
	private Vector3 speed;
	private Vector3 screenPosition;
	void Awake() {		
		speed = new Vector3(spdx * GMath.OneOrNegativeone(), 0.0f, spdz * GMath.OneOrNegativeone());
	}
	
	void Update () {
		transform.Translate (speed * Time.deltaTime);
		ChangeSpeed ();
	}
	
	void ChangeSpeed () {
		screenPosition = Camera.main.WorldToScreenPoint (transform.position);
		
		// Abs is used instead of a sign flip, so an object that stays past an edge for several
		// frames does not jitter back and forth.
		if (screenPosition.x <= 0f) {
			speed.x = Mathf.Abs (speed.x);
		} else if(screenPosition.x >= Screen.width) {
			speed.x = -Mathf.Abs (speed.x);
		}
		
		if (screenPosition.y <= 0f) {
			speed.z = Mathf.Abs (speed.z);
		} else if (screenPosition.y >= Screen.height) {
			speed.z = -Mathf.Abs (speed.z);
		}
	}
	
	void OnTriggerEnter (Collider other) {
		if (other.tag == "Player" && other.name == "Player") {
			Player.Instance.life.ChangeHp (Player.Instance.life.HpMax / 2f);
			Destroy (gameObject);
		}
	}
}
