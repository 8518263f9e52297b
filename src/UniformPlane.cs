/*
 * Each physics step casts a ray from the main camera toward this object. On a hit in targetLayer
 * within distance, it scales the box collider by hit distance over object distance and centres it
 * on the hit point. The collider then keeps its apparent size while sitting on the surface; an
 * object 40 away with a hit at 20 gets half the size.
 */
using UnityEngine;

public class UniformPlane : MonoBehaviour
{
	
    public LayerMask targetLayer;           // 只有在该层的物体才会触发Hit

    public float distance = 50;
	
	// 缓存
	private static Camera mainCamera;
    private static RaycastHit rayhit;
	private BoxCollider armyCollider;
	private Vector3 size;

	void Awake()
    {
        // 取得摄像机
        if (!mainCamera)
            mainCamera = Camera.mainCamera;
		
		// 既有BoxCollider
		armyCollider = Tools.GetComponentInFathers<BoxCollider>(transform);
		
		if (armyCollider)
		{
			size = armyCollider.size;
		}
		else
		{
			// 没有则按网格大小添加一个
			MeshFilter meshFilter = GetComponent<MeshFilter>();
			// Without a collider, the mesh bounds give the base size, so a MeshFilter is needed
			// here.
			size = meshFilter.mesh.bounds.size;
			armyCollider = gameObject.AddComponent<BoxCollider>();
		}
    }

    void FixedUpdate()
    {
		UpdateCollider();
    }

    // 更新碰撞盒的位置与大小
    private void UpdateCollider()
    {
        Vector3 srcPoint = mainCamera.transform.position;
        float dtarget = Vector3.Distance(srcPoint, transform.position);

        float dDynamic = 0;
        if (Physics.Raycast(srcPoint, transform.position - srcPoint, out rayhit, distance, targetLayer.value))
        {
            dDynamic = Vector3.Distance(srcPoint, rayhit.point);
        }
        else
        {
            Debug.Log("No cast target layer");
            // 没有命中则保持原样，rayhit 是上一次的结果
            return;
        }
        // 调整碰撞器大小和坐标
        armyCollider.size = size * dDynamic / dtarget;
        // InverseTransformPoint turns the world hit point into the collider's local space, where
        // center is measured.
        armyCollider.center = armyCollider.transform.InverseTransformPoint(rayhit.point);
    }

}
