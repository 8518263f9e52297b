/*
 * Builds a scrolling floor from two copies of a level prefab, scales them so the floor width
 * equals width, and places them one floor length apart along z. Each FixedUpdate moves the Map
 * transform back by the current speed. Any copy that falls more than one floor length behind is
 * moved two lengths forward, so the pair repeats without a gap. The speed is normalSpeed, or
 * eventSpeed during a boss fight, times speedScale, which SetFastMove and FastMove ramp up and
 * back down. The static me, floorSize and moveSpeed fields expose this state to other classes, and
 * extra background and boss-board prefabs are placed beside the Map under its parent.
 */
using UnityEngine;

/// <summary>
/// 地图
/// </summary>
public partial class Map : MonoBehaviour {
    public float width;
    /// <summary>
    /// 单例
    /// </summary>
    public static Map me;
    /// <summary>
    /// 更里背景的地板
    /// </summary>
    private GameObject floor;
    /// <summary>
    /// 单片地图的大小
    /// </summary>
    public static Vector3 floorSize;

    /// <summary>
    ///  初始化正常地圖
    /// </summary>
    private GameObject originalMap;
    /// <summary>
    /// 克隆出來的地圖
    /// </summary>
    private GameObject cloneMap;
    /// <summary>
    /// 当前显示的地图
    /// </summary>
    private GameObject topMap;

    /// <summary>
    /// 移动速度
    /// </summary>
    public static float moveSpeed;

    /// <summary>
    /// 暂停地图移动
    /// </summary>
    private bool isPause;

    /// <summary>
    /// 初始化位置
    /// </summary>
    public static Vector3 defaultPosition = Vector3.zero;

    /// <summary>
    /// 正常情况下地图每秒移动多少单位
    /// </summary>
    public float normalSpeed = 8;
    /// <summary>
    /// Boss 战的时候地图每秒移动多少单位
    /// </summary>
    public float eventSpeed = 4;

    /// <summary>
    /// 快速移动的时间
    /// </summary>
    private float fastTime;
    /// <summary>
    /// 每秒快速移动多少单位
    /// </summary>
    private float fastScale;
    /// <summary>
    /// 地图的速度
    /// </summary>
    private float speedScale = 1;

    public float SpeedScale
    {
        get { return speedScale; }
    }

    /// <summary>
    /// 初始化各种变量
    /// </summary>
    private void Awake() {
        me = this;
    }

    /// <summary>
    /// 创建大关卡
    /// </summary>
    /// <param name="gameRank">大关卡序号  0-5</param>
    public void CreateMap(int gameRank) {

        // Only one map is built: once originalMap exists, later calls return before loading
        // anything.
        if (originalMap)
            return;

        //路径大关卡路径
        string prefabPath = "" + gameRank / 3;
        // Integer division groups ranks in threes, so ranks 0-2 load prefab "0" and ranks 3-5 load
        // prefab "1".
        GameObject map = Resources.Load("Prefabs/Map/" + prefabPath) as GameObject;
        originalMap = Instantiate(map) as GameObject;
        cloneMap = Instantiate(map) as GameObject;
        cloneMap.transform.position = transform.position;

        // The floor is found before InitMap because InitMap measures its world-space renderer
        // bounds to set floorSize.
        floor = cloneMap.transform.FindChild("Floor").gameObject;
        InitMap();
        originalMap.transform.parent = transform;
        originalMap.transform.position = transform.position;
        cloneMap.transform.parent = transform;
        // This runs after InitMap, so the clone is pushed forward by the scaled floor length and
        // sits directly in front of the original.
        cloneMap.transform.Translate(Vector3.forward * floorSize.z);

        //创建 前景背景
        CreateOther(((gameRank / 3) % 3) + " fg"); //前景背景序号也 0 1
        //创建 其余背景
        CreateOther(prefabPath + " other");
    }

    /// <summary>
    /// 创建其余背景
    /// </summary>
    /// <param name="otherName"></param>
    public void CreateOther(string otherName) {
        Object prefab = Resources.Load("Prefabs/Map/" + otherName);
        if (!prefab)
            return;
        GameObject go = Instantiate(prefab) as GameObject;
        // DestroyOther finds this object again by the same name, so the name must stay equal to
        // the loaded prefab's name.
        go.name = prefab.name; //去掉预制体的名字后面的(Clone)
        go.transform.parent = transform.parent;
    }

    /// <summary>
    /// 销毁背景
    /// </summary>
    /// <param name="gameRank"> 大关卡</param>
    /// <param name="deckType">要销毁背景的索引</param>
    public void DestroyOther(int gameRank, DeckTypes deckType) {
        string name = string.Empty;
        // Only the foreground name is built here; every other deck type returns without destroying
        // anything.
        switch (deckType) {
            case Map.DeckTypes.Foreground:
                // The same formula as in CreateMap, so rank 4 gives "1 fg", the name CreateOther
                // gave that object.
                name = gameRank / 3 % 3 + " fg";
                break;
            default:
                return;
        }

        Transform t = transform.parent.FindChild(name);
        if (t) {
            Destroy(t.gameObject);
        }
    }

    /// <summary>
    /// 初始化地图  保证地图的长度和远景一样长
    /// </summary>
    private void InitMap() {
        floorSize = GetFloorSizeOfMap();
        // Example: a floor measured 20 wide with width 10 gives scale 0.5, so both copies shrink
        // by half and floorSize is halved to match.
        float scale = width / floorSize.x;

        originalMap.transform.localScale *= scale;
        cloneMap.transform.localScale *= scale;

        floorSize *= scale;
    }

    /// <summary>
    /// 切换地图的马赛克图片
    /// </summary>
    /// <param name="name"></param>
    public void ChangeMap(string name) {
        Texture texture = Resources.Load("Prefabs/Map/" + name) as Texture;
        Transform t = originalMap.transform.FindChild("Floor");
        // Accessing renderer.material gives each Floor renderer its own material instance, so both
        // copies get the texture separately.
        t.renderer.material.SetTexture("_MainTex", texture);
        t = cloneMap.transform.FindChild("Floor");
        t.renderer.material.SetTexture("_MainTex", texture);
    }

    /// <summary>
    /// 创建双关
    /// </summary>
    /// <param name="path">双关的位置</param>
    /// <param name="start">开始创建的位置</param>
    public void CreateBossbord(string path, Vector3 start) {

        // Only one boss board can exist; further calls return while topMap is set.
        if (topMap)
            return;

        //直接实现map，实例化并获得它的尺寸
        GameObject bossPrefab = Resources.Load(path) as GameObject;

        topMap = Instantiate(bossPrefab, start, bossPrefab.transform.rotation) as GameObject;
        // The board's world length is the mesh bounds z times the renderer's lossy z scale. It is
        // first moved half a length forward, then slides one full length back over 10 seconds. A
        // 40-long board starts 20 ahead of start and ends 20 behind it.
        MeshFilter mesh = topMap.GetComponentInChildren<MeshFilter>();
        //每次创建双关的时候，先是侧立着创建，并想屏幕的上方移动一个双关的长度
        topMap.transform.position += mesh.mesh.bounds.size.z * mesh.transform.lossyScale.z / 2 * Vector3.forward;
        //然后双关才会滚动下来
        Vector3 end = topMap.transform.position + mesh.mesh.bounds.size.z * mesh.transform.lossyScale.z * Vector3.back;
        iTween.MoveTo(topMap, end, 10);
        // Parented to the Map's parent, so the Map's own scrolling does not move the board.
        topMap.transform.parent = transform.parent;
    }

    /// <summary>
    /// 初始化远景图片 和 地图大小 一致
    /// </summary>
    private void InitPhotoAndFloorSize() {

    }

    public float GetCameraTranlateX_Max() {
        // The camera's ground width is the distance between the top-left and top-right corners of
        // the ground space.
        float cameraWidth = Vector3.Distance(FlatSpace.GroundSpace.lt, FlatSpace.GroundSpace.rt);
        float floorWidth = Map.floorSize.x;
        // Returns half the floor width that lies outside the camera: a floor 30 wide under a
        // camera 20 wide gives 5 each side, and a floor narrower than the camera gives 0.
        float result = floorWidth - cameraWidth;
        if (result <= 0) {
            return 0;
        }
        return result / 2;
    }

    /// <summary>
    /// 暂停地图移动
    /// </summary>
    public void Pause() {
        isPause = true;
    }

    private void FixedUpdate() {
        // While paused, neither the scroll nor the wrapping of the copies runs.
        if (isPause) return;
        // FastMove updates speedScale first, so this step's speed already uses it.
        FastMove();
        moveSpeed = GetMoveSpeed();
        transform.Translate(moveSpeed * Vector3.back);
        CheckMapOutScreen(originalMap);
        CheckMapOutScreen(cloneMap);
    }

    /// <summary>
    /// 快进地图
    /// </summary>
    private void FastMove() {
        // NaN means no speed change is active. The field starts at 0, so the first call falls into
        // the final branch, finds speedScale at 1 and sets NaN.
        if (float.IsNaN(fastTime))
            return;

        // A time of -1 holds the boost with no end, ramping toward fastScale.
        if (fastTime == -1) {
            speedScale = Mathf.MoveTowards(speedScale, fastScale, fastScale * Time.deltaTime);
            return;
        }

        if (fastTime > 0) {
            fastTime -= Time.deltaTime;
            // speedScale climbs fastScale units per second. For SetFastMove(2, 0.5, 3) it goes
            // from 0.5 to 3 in about 0.83 s and holds there until the 2 s run out.
            speedScale = Mathf.MoveTowards(speedScale, fastScale, fastScale * Time.deltaTime);
        }
        else {
            // After the boost, speedScale falls back toward 1 at 5 units per second. Once it
            // equals exactly 1 the effect becomes idle.
            if (speedScale == 1)
                fastTime = float.NaN;
            speedScale = Mathf.MoveTowards(speedScale, 1, 5 * Time.deltaTime);
        }
    }

    /// <summary>
    /// 设置地图加速
    /// </summary>
    /// <param name="time">加速时间</param>
    /// <param name="minScale">最小速度比例</param>
    /// <param name="maxScale">最大速度比例</param>
    public void SetFastMove(float time, float minScale, float maxScale) {
        fastTime = time;
        // speedScale jumps straight to minScale, and FastMove then ramps it toward maxScale.
        speedScale = minScale;
        fastScale = maxScale;
    }

    /// <summary>
    /// 检测地图是否超出屏幕
    /// </summary>
    /// <param name="map"></param>
    public void CheckMapOutScreen(GameObject map) {
        if (!map)
            return;
        // With floorSize.z of 50, a copy at z -51 moves to 49, ahead of the other copy.
        if (map.transform.position.z < -floorSize.z) {
            map.transform.Translate(2 * floorSize.z * Vector3.forward);
        }
    }

    /// <summary>
    /// 地圖每帧移动多少单位
    /// </summary>
    /// <returns></returns>
    public float GetMoveSpeed() {
        // Returns distance per physics step, not per second: normalSpeed 8 at a deltaTime of 0.02
        // and scale 1 gives 0.16.
        if (Launcher.state == Launcher.StateEnum.End)
            return 0;
        if (MainScript.me.isBossWar)
            return eventSpeed * Time.deltaTime * speedScale;
        return normalSpeed * Time.deltaTime * speedScale;
    }

    /// <summary>
    /// 获得地圖的大小
    /// </summary>
    /// <returns></returns>
    private Vector3 GetFloorSizeOfMap() {
        //地板在世界坐标中的 size，已含自身的缩放
        return floor.renderer.bounds.size;
    }

    /// <summary>
    /// 释放资源
    /// </summary>
    public static void Free() {
        // Only the two floor copies are destroyed; the Map component and any backgrounds stay.
        Destroy(me.originalMap);
        Destroy(me.cloneMap);
        me = null;
    }

    /// <summary>
    /// 重置地图
    /// </summary>
    public static void Restart() {
        // This uses me, so it has to run while me is set, not after Free.
        me.transform.position = defaultPosition;
        me.originalMap.transform.position = defaultPosition;
        me.cloneMap.transform.position = defaultPosition + Vector3.forward * floorSize.z;
    }

    /// <summary>
    /// 两个 Vector 相乘
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public static Vector3 MultVector3(Vector3 a, Vector3 b) {
        // Component-wise product: (1,2,3) and (4,5,6) give (4,10,18).
        return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }
}
