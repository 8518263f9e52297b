/*
 * Each physics tick shows the renderer only while its position, widened by the renderer's starting
 * half-extents, lies inside the ground FlatSpace's X and Z limits.
 */
using UnityEngine;

public class FlatSpaceMember : MonoBehaviour
{
	private Vector3 offset;

	private void Start()
	{
		if (!base.renderer)
		{
			return;
		}
		offset = base.renderer.bounds.extents;
	}

	private void FixedUpdate()
	{
		if (!base.renderer)
		{
			return;
		}

		if (FlatSpace.GroundSpace.Contains(base.transform.position, offset))
		{
			base.renderer.enabled = true;
		}
		else
		{
			base.renderer.enabled = false;
		}
	}
}
