/*
 * Scrolls back by Map.moveSpeed each physics step and deactivates once off-screen.
 */
using UnityEngine;

public class GripFloor : MonoBehaviour
{
	void FixedUpdate()
	{
		transform.position += Map.moveSpeed * Vector3.back;
	}

	void OnBecameInvisible()
	{
		gameObject.SetActiveRecursively(false);
	}
}
