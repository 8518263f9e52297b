// Stands in for NGUI's UIPanel (depth, alpha) and UIScrollView (MoveRelative shifts the view's transform).
using UnityEngine;

public class UIPanel : UIRect
{
	public int depth;
}

public class UIScrollView : MonoBehaviour
{
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition = transform.localPosition + relative;
	}
}
