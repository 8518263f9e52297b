/*
 * Registers each instance in a static table by object name and, on Start, measures the ground area
 * a camera sees by casting rays from the four viewport corners onto the instance's layer. The
 * resulting X and Z limits back the Contains checks, which ignore height. Ray results land in one
 * static hit shared by every instance and by the static raycast helpers, so Rayhit reflects
 * whichever cast wrote it last.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlatSpace : MonoBehaviour
{
	internal Vector3
		lt, lb,
		rt, rb;

	internal float
		minX, minY, minZ,
		maxX, maxY, maxZ;

	public const string
		SKY = "SkyLayer",
		GROUND = "GroundLayer";

	public static Dictionary<string, FlatSpace> spaces = new Dictionary<string, FlatSpace>();

	/// <summary>
	/// 选择此选项则以碰撞器范围为检测
	/// </summary>

	public bool ignoreOffset;

	/// <summary>
	/// 默认使用主相机
	/// </summary>

	public Camera stayCamera;

	/// <summary>
	/// 此选项决定碰撞层
	/// </summary>

	public LayerMask stayLayer;

	/// <summary>
	/// 命名一样的情况下自动后缀区分同名
	/// </summary>

	private static int conflictCount = 0;

	private static Ray tempRay;

	private static RaycastHit tempRayhit;

	/// <summary>
	/// 射线命中对象
	/// </summary>
	
	public RaycastHit Rayhit { get { return tempRayhit; } }

	/// <summary>
	/// 天空
	/// </summary>

	public static FlatSpace SkySpace { get { return spaces.ContainsKey(SKY) ? spaces[SKY] : null; } }

	/// <summary>
	/// 地面
	/// </summary>

	public static FlatSpace GroundSpace { get { return spaces[GROUND]; } }

	private void Awake()
	{
		if (spaces.ContainsKey(name))
		{
			// A clash appends a counter shared by all instances, e.g. a second 'Ground' becomes
			// 'Ground_0'; OnDestroy later removes the entry under this new name.
			name = name + "_" + (conflictCount++);
		}
		spaces.Add(name, this);
	}

	private void Start()
	{
		if (stayCamera)
		{
			SetSpaceSize(stayCamera);
		}
		else
		{
			SetSpaceSize(SecurityCamera.mainCamera.camera);
		}
	}

	/// <summary>
	/// 初始化
	/// </summary>

	public void SetSpaceSize(Camera camera)
	{
		if (RaycastByViewport(camera, Vector3.zero, stayLayer.value))
		{
			lb = tempRayhit.point;
		}
		if (RaycastByViewport(camera, Vector3.up, stayLayer.value))
		{
			lt = tempRayhit.point;
		}
		else
		{
			// When a top-corner ray misses, e.g. the view reaches past the surface, the collider
			// bound point nearest (0, 0, 100) is used instead; a bottom-corner miss leaves the
			// earlier value in place.
			lt = this.collider.ClosestPointOnBounds(Vector3.forward * 100);
		}

		if (RaycastByViewport(camera, Vector3.right, stayLayer.value))
		{
			rb = tempRayhit.point;
		}
		if (RaycastByViewport(camera, Vector3.one, stayLayer.value))
		{
			rt = tempRayhit.point;
		}
		else
		{
			rt = this.collider.ClosestPointOnBounds(Vector3.forward * 100);
		}

		// Left corners give minX, right corners maxX, bottom corners minZ and top corners maxZ; no
		// Y limits are set here.
		minX = Mathf.Min(lb.x, lt.x);
		maxX = Mathf.Max(rb.x, rt.x);
		minZ = Mathf.Min(lb.z, rb.z);
		maxZ = Mathf.Max(lt.z, rt.z);
	}

	/// <summary>
	/// 是否位于空间内
	/// </summary>

	public bool Contains(Vector3 position)
	{
		if (position.x < minX || position.x > maxX || position.z < minZ || position.z > maxZ)
		{
			return false;
		}
		return true;
	}

	public bool Contains(Vector3 position, Vector3 offset)
	{
		return Contains(position, offset.x, offset.z);
	}

	public bool Contains(Vector3 position, float offsetX)
	{
		// Only X is widened by the offset; Z must stay inside the measured limits.
		if (position.x < minX - offsetX || position.x > maxX + offsetX || position.z < minZ || position.z > maxZ)
		{
			return false;
		}
		return true;
	}

	public bool Contains(Vector3 position, float offsetX, float offsetZ)
	{
		// With ignoreOffset set, the check is the collider's 3D bounds and both offsets are
		// ignored.
		if (ignoreOffset)
		{
			return this.collider.bounds.Contains(position);
		}

		// E.g. maxX 5 with offsetX 1 still accepts x = 5.5.
		if (position.x < minX - offsetX || position.x > maxX + offsetX || position.z < minZ - offsetZ || position.z > maxZ + offsetZ)
		{
			return false;
		}
		return true;
	}

	public RaycastHit RaycastByPoint(Vector3 _from, Vector3 to, float distance)
	{
		if (Physics.Raycast(_from, to - _from, out tempRayhit, distance, stayLayer.value))
		{
			return tempRayhit;
		}
		else
		{
			// A miss is only logged; the shared hit written by this cast is returned either way.
			Debug.Log("No cast target layer");
		}
		return tempRayhit;
	}

	/// <summary>
	/// 取得相机的视口碰撞
	/// </summary>

	public static bool RaycastByViewport(Camera camera, Vector3 viewport, int layer)
	{
		tempRay = camera.ViewportPointToRay(viewport);
		// Rays reach at most 100 units.
		return Physics.Raycast(tempRay, out tempRayhit,  100, layer);
	}

	public static bool RaycastByViewport(Camera camera, Vector3 viewport, out RaycastHit raycastHit, int layer)
	{
		tempRay = camera.ViewportPointToRay(viewport);
		return Physics.Raycast(tempRay, out raycastHit, 100, layer);
	}

	public static bool RaycastByScreen(Camera camera, Vector3 screenPoint, int layer)
	{
		tempRay = camera.ScreenPointToRay(screenPoint);
		return Physics.Raycast(tempRay, out tempRayhit, 100, layer);
	}

	private void OnDestroy()
	{
		spaces.Remove(name);
	}
}
