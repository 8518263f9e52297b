using UnityEngine;

/// <summary>
/// Spins its object by rotateSpeed (degrees per second about its own axes) while enabled.
/// </summary>
public class Rotate : MonoBehaviour {

	public Vector3 rotateSpeed;

	void Update () {
		transform.Rotate (rotateSpeed * Time.deltaTime);
	}
}
