/*
 * Lays out a grid of textured quads under a child named Coord that is turned 90 degrees about x.
 * Each grid cell reads indexs to pick an entry in textures, and -1 leaves the cell empty.
 * UpdateIndexs resizes indexs, and UpdatePuzzles creates, updates or destroys the quads to match,
 * using DestroyImmediate outside play mode. At runtime the trigger callbacks tie the grid to its
 * PuzzleEngine: entering refreshes the pieces, staying cancels the engine's pending destroy, and
 * leaving destroys this object and restarts the engine's countdown.
 */
using UnityEngine;

/// <summary>
/// 碎图
/// </summary>
public class Puzzle : MonoBehaviour {
    public const string TAG = "Puzzle";
    public const string LAYER = "Puzzle";
    /// <summary>
    /// PuzzleShader
    /// </summary>
    private Shader puzzleShader;
    /// <summary>
    /// 碎图模型
    /// </summary>
    private GameObject quad;
    /// <summary>
    /// 碎图的根物体
    /// </summary>
    [SerializeField]
    private GameObject coord;
    /// <summary>
    /// 图片数组
    /// </summary>
    public Texture[] textures = new Texture[1];
    /// <summary>
    /// 列数
    /// </summary>
    [SerializeField]
    private int colCount = 2;
    /// <summary>
    /// 行数
    /// </summary>
    [SerializeField]
    private int rowCount = 2;
    /// <summary>
    /// 碎图大小
    /// </summary>
    [SerializeField]
    private Vector2 size = Vector2.one;
    /// <summary>
    /// 碎图之间的间隙
    /// </summary>
    [SerializeField]
    private Vector2 margin = Vector2.one * 0.1f;
    /// <summary>
    /// 碎图对应的图片组的序号  -1定义空位
    /// </summary>
    public int[] indexs = new int[4] { -1, -1, -1, -1 };
    /// <summary>
    /// 碎图物体
    /// </summary>
    [SerializeField]
    private GameObject[] puzzles = new GameObject[0];

    /// <summary>
    /// 碎图索引
    /// </summary>
    public int index;
    /// <summary>
    /// 碎图游戏引擎
    /// </summary>
    public PuzzleEngine engine;
    /// <summary>
    /// 碎图对应的层
    /// </summary>
    public LayerMask layerMask {
        // Returns the index of the "Item" layer cast to LayerMask; UpdatePuzzle assigns its value
        // to go.layer, where a layer index is needed, not a bitmask.
        get { return (LayerMask)LayerMask.NameToLayer("Item"); }
    }

    /// <summary>
    /// 碎图的列数
    /// </summary>
    public int ColCount {
        get { return colCount; }
    }

    /// <summary>
    /// 碎图的行数
    /// </summary>
    public int RowCount {
        get { return rowCount; }
    }

    /// <summary>
    /// 碎图的大小
    /// </summary>
    public Vector3 Size {
        // The 2D size's y is copied into both y and z, so a quad scaled by it spans width by
        // height in either orientation.
        get { return new Vector3(size.x, size.y, size.y); }
    }

    /// <summary>
    /// 碎图之间的间隙
    /// </summary>
    public Vector2 Margin {
        get { return margin; }
        set { margin = value; }
    }

    /// <summary>
    /// 碎图所占的区域
    /// </summary>
    public Vector3 Bounds {
        get {
            Vector3 vector = Vector3.one;
            // n pieces have n-1 gaps between them: 2 columns of size 1 with margin 0.1 give 2.2 -
            // 0.1 = 2.1.
            vector.x = (size.x + margin.x) * colCount - margin.x;
            vector.z = (size.y + margin.y) * rowCount - margin.y;
            return vector;
        }
    }

    /// <summary>
    /// 碎图 shader
    /// </summary>
    public Shader PuzzleShader {
        get {
            if (!puzzleShader) {
                // The shader is looked up once and cached for every later material this object
                // creates.
                puzzleShader = Shader.Find("Unlit/Transparent");
            }
            return puzzleShader;
        }
    }

    /// <summary>
    /// 拿到碎图的模型
    /// </summary>
    public GameObject Quad {
        get {
            if (!quad) {
                quad = Resources.Load("Model/Quad") as GameObject;
            }
            return quad;
        }
    }

    /// <summary>
    /// 拿到碎图的根物体
    /// </summary>
    public GameObject Coord {
        get {
            if (!coord) {
                // Coord is created on first use if none was serialized. Its 90 degree x rotation
                // turns its local plane to lie flat.
                coord = Tools.AddChild(this, "Coord", transform);
                coord.transform.localEulerAngles = Vector3.right * 90;
            }
            return coord;
        }
    }

    public void Start() {

    }

    private void OnEnable() {
    }

    private void OnTriggerEnter(Collider other) {
        // Reapplies textures and positions to the pieces that still exist and are active.
        ApplyPuzzles();
    }

    private void OnTriggerStay() {
        // Sent every physics step while something overlaps, so the engine's countdown keeps being
        // cleared until every puzzle has left.
        engine.CancelTryDestroy();
    }

    private void OnTriggerExit(Collider other) {
        // Destroy takes effect at the end of the frame, so the engine call below still runs; the
        // engine is destroyed 1 s later unless another puzzle's stay cancels it.
        Destroy(gameObject);
        engine.TryDestroy(1);
    }

    /// <summary>
    /// 设置碎图的大小
    /// </summary>
    /// <param name="width">宽  x</param>
    /// <param name="height">高 z</param>
    public void SetSize(float width, float height) {
        size = new Vector2(width, height);
    }

    /// <summary>
    /// 增加碰撞器
    /// </summary>
    /// <returns>返回增加的碰撞器</returns>
    public Collider AddCollider() {
        BoxCollider collider = NGUITools.AddMissingComponent<BoxCollider>(gameObject);
        collider.center = Vector3.zero;
        collider.size = Bounds;
        collider.isTrigger = true;
        return collider;
    }

    /// <summary>
    /// 设置碎图行列大小
    /// </summary>
    /// <param name="col">列</param>
    /// <param name="row">行</param>
    public void SetCount(int col, int row) {
        colCount = col;
        rowCount = row;
    }

    /// <summary>
    /// 行列 定义了碎图的数量，数量定义了位置
    ///     其余数值类型：大小 和 间隙
    ///     是固定的，暂时不会修改
    /// </summary>
    /// <param name="col"></param>
    /// <param name="row"></param>
    public void UpdateIndexs(int col, int row) {
        // The count is set first so later layout calls use the new grid.
        SetCount(col, row);
        int length = col * row;
        if (indexs == null) {
            indexs = new int[length];
            return;
        }
        // Existing entries keep their cell and new cells get -1. Growing from 2x2 [3,-1,0,1] to
        // 3x2 gives [3,-1,0,1,-1,-1], and shrinking to 1x2 keeps [3,-1].
        int[] temp = new int[length];
        //老的数据和新的数据相加
        for (int i = 0; i < length; i++) {
            if (i < indexs.Length) {
                temp[i] = indexs[i];
            }
            else {
                temp[i] = -1;  //新的数据 设置为 -1 表示未初始化数据
            }
        }
        indexs = temp;
    }

    /// <summary>
    /// 应用碎图
    /// </summary>
    public void ApplyPuzzles() {
        // This assumes puzzles holds at least as many entries as indexs.
        int length = indexs.Length;
        GameObject go;
        int index;
        Texture texture;
        //碎图的数量都不发生变化
        for (int i = 0; i < length; i++) {
            go = puzzles[i];
            // A missing or destroyed piece is skipped; Unity's null check also treats a destroyed
            // object as missing.
            if (!go || !go.active) continue;
            index = indexs[i];
            // An index of -1 yields no texture, and UpdatePuzzle then removes that piece.
            texture = index == -1 ? null : textures[index];
            // Names are "cell|texture", for example "2|5" for cell 2 showing texture 5.
            go = UpdatePuzzle(go, i, i + "|" + index, texture, Size);
            if (go)
                go.transform.localPosition = GetPosition(i, colCount, rowCount, transform.position, Size, margin);
        }
    }

    /// <summary>
    /// 更新碎图
    /// </summary>
    public void UpdatePuzzles() {
        int length = indexs.Length;
        //删除超出范围的碎图
        for (int i = length; i < puzzles.Length; i++) {
            // Pieces beyond the new cell count are destroyed before the array is cut to length.
            if (Application.isPlaying)
                Destroy(puzzles[i]);
            else
                DestroyImmediate(puzzles[i]);
        }
        GameObject[] temp = new GameObject[length];
        GameObject go;
        int index;
        Texture texture;
        for (int i = 0; i < length; i++) {
            index = indexs[i];
            texture = index == -1 ? null : textures[index];
            go = temp[i];
            // Existing pieces are reused in place. Cells past the old length start empty, and
            // UpdatePuzzle creates them.
            if (i < puzzles.Length)
                go = puzzles[i];
            go = UpdatePuzzle(go, i, i + "|" + index, texture, Size);
            if (go)
                go.transform.localPosition = GetPosition(i, colCount, rowCount, transform.position, Size, margin);
            // An empty cell stores null, so later passes skip it.
            temp[i] = go;
        }
        puzzles = temp;
    }

    /// <summary>
    /// 创建碎图
    /// </summary>
    /// <param name="go">GameObject</param>
    /// <param name="index">索引</param>
    /// <param name="name">名字</param>
    /// <param name="texture">纹理</param>
    /// <param name="size">大小</param>
    /// <returns>返回碎图</returns>
    private GameObject UpdatePuzzle(GameObject go, int index, string name, Texture texture, Vector3 size) {
        // With no texture, the piece is removed and null is returned, so the caller leaves the
        // cell empty.
        if (!texture) {
            if (Application.isPlaying)
                Destroy(go);
            else
                DestroyImmediate(go);
            return null;
        }
        if (!go)
            go = CreatePuzzle();
        go.name = name;
        go.layer = layerMask.value;
        AddTexture(go, texture);
        go.transform.rotation = transform.rotation;
        // The scale carries the piece's size, which is why the collider below keeps a local size
        // of 1.
        go.transform.localScale = size;

        //增加碰撞器  本地大小为 1，碎图的缩放已使它成为 size
        BoxCollider collider = NGUITools.AddMissingComponent<BoxCollider>(go);
        collider.isTrigger = true;
        collider.size = Vector3.one;

        //增加刚体
        Rigidbody rigidbody = NGUITools.AddMissingComponent<Rigidbody>(go);
        // A kinematic rigidbody without gravity lets the trigger collider report contacts while
        // physics does not move the piece.
        rigidbody.useGravity = false;
        rigidbody.isKinematic = true;

        go.tag = TAG;

        return go;
    }

    /// <summary>
    /// 创建碎图
    /// </summary>
    /// <returns>返回碎图</returns>
    private GameObject CreatePuzzle() {
        GameObject go = Instantiate(Quad) as GameObject;
        Tools.Reset(go.transform, Coord.transform);
        return go;
    }

    /// <summary>
    /// 获得 Render
    /// </summary>
    /// <param name="go">GameObject</param>
    /// <returns>返回 Render</returns>
    private Renderer GetRenderer(GameObject go) {

        // An existing renderer is returned as is; only a newly added MeshRenderer gets shadows
        // turned off.
        if (go.renderer)
            return go.renderer;
        MeshRenderer renderer = NGUITools.AddMissingComponent<MeshRenderer>(go);
        renderer.castShadows = false;
        renderer.receiveShadows = false;
        return renderer;
    }

    /// <summary>
    /// 获得材质
    /// </summary>
    /// <param name="go">物体</param>
    /// <returns>返回材质</returns>
    private Material GetMaterial(GameObject go) {
        Renderer renderer = GetRenderer(go);
        // The shared material is written to directly; a new one with the puzzle shader is made
        // only when none is set.
        Material material = renderer.sharedMaterial;
        if (!material) {
            material = new Material(PuzzleShader);
            renderer.sharedMaterial = material;
        }
        return material;
    }

    /// <summary>
    /// 添加纹理
    /// </summary>
    /// <param name="go">物体</param>
    /// <param name="texture">纹理</param>
    private void AddTexture(GameObject go, Texture texture) {
        Material material = GetMaterial(go);
        material.mainTexture = texture;
    }

    /// <summary>
    /// 根据 列 行 中心点位置 大小 以及间隙 计算 碎图 所在的位置
    /// </summary>
    /// <param name="index">碎图索引</param>
    /// <param name="col">列数</param>
    /// <param name="row">行数</param>
    /// <param name="center">中心点</param>
    /// <param name="size">大小 这里只计算宽高(xz)</param>
    /// <param name="margin">间距</param>
    /// <returns>返回这个碎图所在的位置</returns>
    private Vector2 GetPosition(int index, int col, int row, Vector2 center, Vector3 size, Vector2 margin) {
        // The cell index runs row by row: with 2 columns, index 3 is column 1, row 1.
        int x = index % col;
        int y = index / col;
        // The offset centers the grid: with col 2, size 1 and margin 0.1 it is -(2.2 - 1.1) / 2 =
        // -0.55.
        float width = ((size.x + margin.x) * col - size.x - margin.x) * -0.5f;
        float height = ((size.z + margin.y) * row - size.z - margin.y) * -0.5f;
        // Rows grow downward: on a 2x2 grid of size 1 with margin 0.1, index 0 sits at (-0.55,
        // 0.55) and index 3 at (0.55, -0.55).
        return new Vector2() { x = width + (size.x + margin.x) * x, y = -(height + (size.z + margin.y) * y) };
    }
}
