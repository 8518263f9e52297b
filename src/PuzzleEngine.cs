/*
 * Runs a set of Puzzle grids carried by a "Puzzles" child. Awake links each grid back to this
 * engine and places the carrier on the far edge of a flat 50 by 50 trigger box. After time
 * seconds, each FixedUpdate slides the carrier back at speed. Grids that leave the box ask for
 * destruction after 1 s, and grids still overlapping cancel it. When the countdown ends the engine
 * destroys itself and OnDestroy calls onDestroy.
 */
using UnityEngine;
using System;

/// <summary>
/// 碎图游戏引擎
/// </summary>
public class PuzzleEngine : MonoBehaviour {
    public const string TAG = "PuzzleEngine";
    public const string LAYER = "PuzzleEngine";
    /// <summary>
    /// 是否开始碎图游戏
    /// </summary>
    public static bool isPuzzle = false;
    public static float speedScale = 2.5f;

    public float time;
    /// <summary>
    /// 碰撞检测器
    /// </summary>
    public BoxCollider ThisCollider {
        get {
            if (!box) {
                box = NGUITools.AddMissingComponent<BoxCollider>(gameObject);
                // A height of 0 makes the trigger a flat area in x and z.
                box.size = new Vector3(50, 0, 50);
            }
            return box;
        }
    }
    /// <summary>
    /// 承载碎图的对象
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private Transform puzzle;
    /// <summary>
    /// 碰撞检测器
    /// </summary>
    private BoxCollider box;
    /// <summary>
    /// 碎图移动速度
    /// </summary>
    public float speed = 10;
    /// <summary>
    /// 碎图开始移动前的计时器
    /// </summary>
    private float clock;

    /// <summary>
    /// 碎图
    /// </summary>
    public Puzzle[] puzzles = new Puzzle[0];

    /// <summary>
    /// 承载碎图的对象
    /// </summary>
    public Transform Puzzle {
        get {
            if (!puzzle) {
                puzzle = transform.FindChild("Puzzles");
            }
            return puzzle;
        }
        set { puzzle = value; }
    }

    private void Awake() {
        //初始化碎图
        for (int i = 0; i < puzzles.Length; i++) {
            Puzzle puzzle = puzzles[i];
            if (!puzzle) continue;
            puzzle.index = i;
            puzzle.engine = this;
            puzzle.AddCollider();
            Rigidbody r = puzzle.gameObject.AddComponent<Rigidbody>();
            r.useGravity = false;
            r.isKinematic = true;
        }

        // The point on the box nearest (0,0,100) is its far z edge; with the engine at the origin
        // that is (0,0,25).
        Puzzle.position = (ThisCollider.ClosestPointOnBounds(Vector3.forward * 100));
        // The multiplier is applied once here: the default 10 becomes 25 units per second.
        speed *= speedScale;
    }

    private void OnEnable() {
        clock = time;
        isPuzzle = true;
    }

    private void Start() {

    }

    private void FixedUpdate() {
        //等待 time 秒钟以后开始移动物体
        if (clock > 0) {
            clock -= Time.deltaTime;
            return;
        }
        // This uses the field set through the Puzzle property in Awake.
        puzzle.Translate(Vector3.back * Time.deltaTime * speed);
        UpdateTryDestroy();
    }

    private float finishTime = float.NaN;
    /// <summary>
    /// 计算下落消息完成时间
    /// </summary>
    /// <param name="time"></param>
    public void TryDestroy(float time) {
        // Each call restarts the countdown. A puzzle's trigger stay clears it again by setting
        // NaN.
        finishTime = time;
    }

    /// <summary>
    /// 关闭下落完成消息
    /// </summary>
    public void CancelTryDestroy() {
        finishTime = float.NaN;
    }

    private void UpdateTryDestroy() {
        // NaN means no destruction is pending. Because this runs only after the start delay, the
        // countdown also waits for it.
        if (float.IsNaN(finishTime)) return;
        if (finishTime > 0) {
            finishTime -= Time.deltaTime;
            return;
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// 碎图销毁 会通知给上层
    /// </summary>
    public Action onDestroy;
    private void OnDestroy() {
        if (onDestroy != null)
            onDestroy();
    }
}
