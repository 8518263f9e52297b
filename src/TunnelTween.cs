/*
 * Eases the transform's rotation toward a target and its position toward a height set by that
 * rotation, and picks a new random target rotation after each random delay. The target is
 * startRotate plus a random offset limited by rotate. The delay is drawn between delayMin and
 * delayMax each time.
 */
using UnityEngine;
using System;

/// <summary>
/// 隧道缓动摄像机的时候使用的一个隧道 
/// 主要思想是摄像机不动，隧道旋转 3 移动
/// </summary>
public class TunnelTween : MonoBehaviour {

    /// <summary>
    /// 延迟器
    /// </summary>
    private float delayClock;
    /// <summary>
    /// 两次动画之间的最小时间
    /// </summary>
    public float delayMin = 3;
    /// <summary>
    /// 两次动画之间的最大时间
    /// </summary>
    public float delayMax = 10;
    /// <summary>
    /// 平移速度
    /// </summary>
    public float translateSpeed = 3;
    /// <summary>
    /// 旋转速度
    /// </summary>
    public float rotateSpeed = 0.2f;
    /// <summary>
    /// 位置范围最小值
    /// </summary>
    public Vector3 positionMin = Vector3.zero;
    /// <summary>
    /// 位置范围最大值
    /// </summary>
    public Vector3 positionMax = Vector3.up * 10;
    /// <summary>
    /// 开始旋转的欧拉角
    /// </summary>
    public Vector3 startRotate = Vector3.zero;
    /// <summary>
    /// 旋转范围
    /// </summary>
    public Vector3 rotate = new Vector3(60, 360, 60);
    /// <summary>
    /// 下一次旋转的四元数
    /// </summary>
    private Quaternion nextQuaternion = Quaternion.identity;

    void Start() {
        delayClock = UnityEngine.Random.Range(delayMin, delayMax);
        nextQuaternion = Quaternion.Euler(startRotate);
    }

    private void FixedUpdate() {
        // Each step closes a fraction deltaTime times rotateSpeed of the remaining gap: 0.02 times
        // 0.2 is 0.4 percent. The motion slows as it nears the target and does not reach it
        // exactly.
        transform.rotation = Quaternion.Lerp(transform.rotation, nextQuaternion, Time.deltaTime * rotateSpeed);

        //计算开始到终止位置的角度
        float angle = Quaternion.Angle(transform.rotation, Quaternion.identity);
        //计算当前值的百分比
        float puccent = Mathf.Abs((angle - 90) / 90);
        //应用百分比到从最小值到最大值之间
        Vector3 nextPosition = Vector3.Lerp(positionMax, positionMin, puccent);

        // Quaternion.Angle lies in 0 to 180, and |angle - 90| / 90 maps 0 and 180 to 1
        // (positionMin) and 90 to 0 (positionMax). The position then eases toward that point at
        // deltaTime times translateSpeed per step.
        transform.position = Vector3.Lerp(transform.position, nextPosition, Time.deltaTime * translateSpeed);

        // The easing above runs every step; only the choice of a new target waits for the delay.
        if (delayClock > 0) {
            delayClock -= Time.deltaTime;
            return;
        }

        Next();
    }

    /// <summary>
    /// 下一次动画
    /// </summary>
    private void Next() {
        delayClock = UnityEngine.Random.Range(delayMin, delayMax);
        Vector3 next = UnityEngine.Random.insideUnitSphere;
        // insideUnitSphere components lie in -1 to 1, so with the defaults the offsets reach at
        // most ±60, ±360 and ±60 degrees, and never all at once.
        next = new Vector3(next.x * rotate.x, rotate.y * next.y, rotate.z * next.z);
        nextQuaternion = Quaternion.Euler(startRotate + next);
    }
}
