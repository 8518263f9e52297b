/*
 * Describes one enemy path, with its points, speed, easing and waiting behaviour, and maps grid
 * positions onto the two play areas. Positions below 100 land on the world area at height 20;
 * positions from 100 up land on the ground area at height 0. On each 10 by 10 grid, cells are
 * spread evenly from the area's left-top corner across its bounds.
 */
using UnityEngine;

public class MovePath
{
    public const int col = 10;
    public const int row = 10;
    public const float y = 20;

    public int id;                      // id  [0, 9]
    public short moveType; 				// 0:匀速 1:匀速→减速 2:加速 3:加速→减速
    public int speed; 					// 移动速度
    public Vector3[] point; 			// 坐标点
    public float waitTime; 				// 到达轨迹终点后是否停留一段时间
    public bool isLoop; 				// 是否停留一段时间后继续行进, true = waitTime, false is null
    public byte rotateType;			    // 调整模型朝向

    public static Vector3 worldBounds = new Vector3(40, 0, -40);  // world 战场的宽度 （远距离）
    public static Vector3 groundBounds = new Vector3(32, 0, -80); // ground战场的宽度 （近距离）
    public static Vector3 worldLeftTop = new Vector3(-20, 0, 22);
    public static Vector3 groundLeftTop = new Vector3(-16, 0, 60);   // ground 战场的左上角坐标
    public static float x, ex, z, ez;           // 缓存点

    private static Vector3 tempVector3;

    // for icontroller showpath, 100 for Ground, 000-099 for World
	public static Vector3 GetPointerFromId(int id)
    {
        bool isWorld = (id < 100);
        if (isWorld)
        {
            // For id 23, column 3 and row 2 give x = -20 + 40*3/9 ≈ -6.67 and z = 22 - 40*2/9 ≈
            // 13.11.
            tempVector3 = worldLeftTop + new Vector3(worldBounds.x * (id % col) / (col - 1), y, worldBounds.z * (id / row) / (row - 1));
        }
        else
        {
            id %= 100;
            // After the modulo, id 157 becomes 57, which is column 7 and row 5: x = -16 + 32*7/9 ≈
            // 8.89 and z = 60 - 80*5/9 ≈ 15.56.
            tempVector3 = groundLeftTop + new Vector3(groundBounds.x * (id % col) / (col - 1), 0, groundBounds.z * (id / row) / (row - 1));
        }
        return tempVector3;
    }
	
    // for editor
	public static Vector3 GetPointer(float x, float z)
    {
        // Takes fractional grid coordinates; only x decides the area, and on the ground both
        // coordinates are reduced modulo 100.
        bool isWorld = (x < 100);
        if (isWorld)
        {
            tempVector3 = worldLeftTop + new Vector3(worldBounds.x * x / (col - 1), y, worldBounds.z * z / (row - 1));
        }
        else
        {
            x %= 100;
            z %= 100;
			tempVector3 = groundLeftTop + new Vector3(groundBounds.x * x / (col - 1), 0, groundBounds.z * z / (row - 1));
        }
        return tempVector3;
    }
	
    // for 3d airport
    private static Vector3 GetPointer(float x, float y, float z)
    {
        // While worldBounds.y keeps its initial 0, the height here is 0.
        return new Vector3(worldBounds.x * x / 10, worldBounds.y * y, worldBounds.z * z  / 10);
    }
	
	public iTween.EaseType GetITweenMoveType()
	{
		// Any value outside 1 to 3, including 0, gives linear.
		switch (moveType)
		{
		case 1:
			return iTween.EaseType.easeOutQuad;
		
		case 2:
			return iTween.EaseType.easeInCubic;
		
		case 3:
			return iTween.EaseType.easeInOutQuad;
		
		default:
			return iTween.EaseType.linear;
		}
	}
	
	public void Print()
	{
		Debug.Log("*EnemyPath id = " + id + ", moveType = " + moveType + ", speed = " + speed + ", waitTime = " + waitTime + ", isLoop = " + isLoop + ", rotateType = " + rotateType);
		for (int i = 0; i < point.Length; i++)
		{
			Debug.Log("point[" + i + "] = " + point[i]);
		}
	}
 
}
