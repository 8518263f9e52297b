// Stands in for iTween's iTweenPath component: a list of path nodes (SKill3 reads them by index).
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public List<Vector3> nodes = new List<Vector3>();
}
