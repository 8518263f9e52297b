/*
 * Sizes an editor wire box to a width by height screen rectangle centred on the projection of
 * CENTER, and draws it in red at this object's position. A main camera is needed, and the size is
 * computed only while gizmoSize is still zero.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GizmoForScreen : MonoBehaviour {
	
	private static Vector3 CENTER = Vector3.up * 20;

	public float width;
	public float height;
	
	public Vector3 gizmoSize = Vector3.zero;
	
	private Vector3 screenCenter;
	
	private Vector3 worldPosition_LeftTop;
	
	private Rect screenRect = new Rect();
	
	// Use this for initialization
	void Start () {
		
		Camera cam = Camera.main;
		if(!cam || gizmoSize != Vector3.zero) return;
		
		
		
		screenCenter = cam.WorldToScreenPoint(CENTER);
		
		screenRect.x = screenCenter.x - width / 2;
		// Screen y grows upward, so adding half the height gives the top edge: a centre of
		// (400,300) with width 200 and height 100 gives the corner (300,350).
		screenRect.y = screenCenter.y + height / 2;
		screenRect.width = width;
		screenRect.height = height;
		
		
		float distance = Vector3.Distance(CENTER, cam.transform.position);
		
		worldPosition_LeftTop = cam.ScreenToWorldPoint(new Vector3(screenRect.x, screenRect.y, distance));
		
		gizmoSize = (CENTER - worldPosition_LeftTop) * 2;
	}

	void OnDrawGizmos(){
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(transform.position,  gizmoSize);
	}

}
