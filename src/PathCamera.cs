/*
 * Moves this object through a list of viewport waypoints and deactivates it after the last one.
 * Each waypoint is projected through castCamera onto the first collider in castLayer within 100
 * units. Each step's iTween calls Move again on completion. Tween i uses easeType[i], so easeType
 * needs an entry for every waypoint.
 */
using UnityEngine;

public class PathCamera : MonoBehaviour
{
	
	// 进行投射的相机和过滤的层
	public Camera castCamera;
	public LayerMask castLayer;
	
	public float speed;						// 移动速度
	
	public Vector2[] viewports;			// 行进路线
	public iTween.EaseType[] easeType;		// 行进方式
	
	public Vector2 randomOffsetViewport;	// 随机偏移量

	private int pathIndex;					// 路线索引计数器
	private Vector2 randomOffset;			// 实际偏移量

	void OnEnable()
	{
		if (! castCamera)
		{
			castCamera = Camera.main;
		}

		pathIndex = 0;
		Vector3 randomProvider = Random.insideUnitSphere;
		// insideUnitSphere keeps each component within -1 to 1, so this offset, fixed for the
		// whole run, stays within randomOffsetViewport.
		randomOffset = new Vector2(randomOffsetViewport.x * randomProvider.x, randomOffsetViewport.y * randomProvider.y);
		transform.position = GetPointWithFlatSpace(viewports[0] + randomOffset);

		Move();
	}

	private void Move()
	{
		// 到达目的地则退出
		int waypointNum = viewports.Length;
		if (pathIndex >= waypointNum)
		{
			gameObject.SetActiveRecursively(false);
			return;
		}
		
		// 指向下一个目的地
		Vector3 vPoint = GetPointWithFlatSpace(viewports[pathIndex] + randomOffset);
		iTween.MoveTo(gameObject,
			iTween.Hash("position", vPoint, "speed", speed, "oncomplete", "Move", "easetype", easeType[pathIndex]));
		
		// 下一次指向下一个目的地
		pathIndex++;
	}

	// 向平坦的区域投射
	private Vector3 GetPointWithFlatSpace(Vector2 viewport)
	{
		RaycastHit rayhit;
		Ray ray = castCamera.ViewportPointToRay(viewport);
		if (Physics.Raycast(ray, out rayhit, 100.0f, castLayer.value))
		{
			return rayhit.point;
		}
		
		// A miss gives the world origin.
		return Vector3.zero;
	}

}
