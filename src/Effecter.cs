using UnityEngine;

/// <summary>
/// Effect keys (entries of Effect.keys, for MemberManager.AddMember), and the component on a
/// pooled effect that hides it after lifeTime so the pool can reuse it.
/// </summary>
public class Effecter : MonoBehaviour {

	public const byte BOMB = 5;
	public const byte UPGRADE = 20;
	public const byte PLANE_DEATH_BOMB = 21;
	public const byte PLAYER_DEATH = 22;

	public float lifeTime = 2;		// seconds shown; 0 leaves hiding to the effect's user
	float clock;

	void OnEnable () {
		clock = lifeTime;
	}

	void Update () {
		if (clock <= 0) {
			return;
		}
		clock -= Time.deltaTime;
		if (clock <= 0) {
			gameObject.SetActiveRecursively (false);
		}
	}
}
