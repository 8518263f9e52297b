/*
 * Clones obj count times along this transform's forward axis and scales the whole group so one
 * piece is width wide. Each FixedUpdate then moves every clone back by speed, multiplied by the
 * Map's SpeedScale. A clone whose far edge passes z -20 jumps forward by count piece lengths, so
 * the row repeats. The step does nothing while Map.me is unset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 火车站台构造器  制作循环中的物体 
/// </summary>
public class Station : MonoBehaviour {
    private static Dictionary<string, int> fg;
    /// <summary>
    /// 复制次数
    /// </summary>
    public int count;
    /// <summary>
    /// 物体将会被转换为什么尺寸
    /// </summary>
    public float width;
    /// <summary>
    /// 移动速度
    /// </summary>
    public float speed;
    /// <summary>
    /// 被复制物体
    /// </summary>
    public GameObject obj;
    /// <summary>
    /// 被拷贝物体单位大小
    /// </summary>

    private Vector3 size;
    /// <summary>
    /// 物体的移动方式
    /// </summary>
    private Action onUpdate;

    private void Start() {
        //获得一个物体的大小
        Bounds bounds = obj.renderer.bounds;
        size = bounds.size;
       
        //根据count复制物体并依次摆放在第一个物体的后面
        for (int i = 0; i < count; i++) {
            GameObject go = Instantiate(obj) as GameObject;
            go.transform.rotation = transform.rotation;
            // Pieces are spaced one unscaled depth apart. Scaling the parent afterwards scales
            // their spacing by the same factor.
            go.transform.position = transform.position + size.z * i * go.transform.forward;
            go.transform.parent = transform;
        }

        //为创建的物体赋予尺寸
        float scale = width > 0 ? width / size.x : 1;
        // Example: a piece 4 wide and 10 deep with width 2 gives scale 0.5, so pieces sit 5 apart,
        // and with count 3 a wrap moves a piece 15.
        transform.localScale = scale * Vector3.one;
        size *= scale;

        //特殊的东西要特殊照顾
        switch (obj.name) {
            case "0 obj":
                TweenPosition tweener = GetComponent<TweenPosition>();
                // When the existing tween first finishes, it is reconfigured as a 7.5 s ping-pong
                // and enabled again.
                EventDelegate.Add(tweener.onFinished, () => {
                    tweener.duration = 7.5f;
                    tweener.from = new Vector3(0, -5, 0);
                    tweener.to = new Vector3(0, -5, 0);
                    tweener.style = UITweener.Style.PingPong;
                    tweener.enabled = true;
                });
                break;
        }
        onUpdate += ChechOutScreen;
    }

    private void FixedUpdate() {
        if (onUpdate != null)
            onUpdate();
    }

    /// <summary>
    /// 检查物体是否超出屏幕
    /// </summary>
    private void ChechOutScreen() {
        if (!Map.me) {
            return;
        }
        for (int i = 0; i < transform.childCount; i++) {
            Transform child = transform.GetChild(i);
            child.transform.position += Vector3.back * speed * Time.deltaTime * Map.me.SpeedScale;
            // The test uses the piece's far edge, its center plus half its depth, against the
            // fixed world z of -20.
            if ((child.position.z + size.z / 2) < -20) {
                child.transform.position += Vector3.forward * count * size.z;
            }
        }
    }
}
