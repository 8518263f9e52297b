/*
 * Moves a pickup diagonally across the screen, turning it back at the screen edges. It cycles
 * through its materials every changeDelay seconds and pulses the border's alpha. On touching the
 * Player it adds angerAdd to Player.Anger, deactivates itself and plays a sound. OnEnable resets
 * the material and timer, so a deactivated pickup starts fresh when enabled again.
 */
using UnityEngine;

public class Upgrader : MonoBehaviour {
    /// <summary>
    /// 增加的怒气
    /// </summary>
    public int angerAdd;
    /// <summary>
    /// 换裝备的延迟时间
    /// </summary>
    public float changeDelay;

    /// <summary>
    /// 装备列表
    /// </summary>
    public Material[] materials;
    /// <summary>
    /// 装备当前材质
    /// </summary>
    private int materialId = 0;

    /// <summary>
    /// X 的移动速度
    /// </summary>
    private float spdx = 5;
    /// <summary>
    /// Z 的移动速度
    /// </summary>
    private float spdz = 5;
    /// <summary>
    /// 边框
    /// </summary>
    public GameObject border;

    private Vector3 speed;

    /// <summary>
    /// 换装备的计时器
    /// </summary>
    private float changeTime;
    /// <summary>
    /// 小车在屏幕上的坐标
    /// </summary>
    private Vector3 screenPosition;

    private void OnEnable() {
        materialId = 0;
        renderer.material = materials[materialId];
        changeTime = changeDelay;
    }

    private void Start() {
        // Each axis gets speed 5 with a sign taken from GMath.OneOrNegativeone.
        speed = new Vector3(spdx * GMath.OneOrNegativeone(), 0, spdz * GMath.OneOrNegativeone());
    }

    private void FixedUpdate() {
        transform.Translate(speed * Time.deltaTime);
        ChangeSpeed();

        // White minus black is (1,1,1,0), and adding black times the ping-pong value sets only
        // alpha, which swings between 0.25 and 1.
        border.renderer.material.color = Color.white - Color.black + Color.black * (Mathf.PingPong(Time.time, 0.75f) + 0.25f);
    }
    /// <summary>
    /// 预制换速度
    /// </summary>
    private void ChangeSpeed() {
        // The screen position is recomputed each step from the current security camera.
        screenPosition = SecurityCamera.CurrentCamera.camera.WorldToScreenPoint(transform.position);
        //屏幕左边
        if (screenPosition.x <= 0)
            speed.x = Mathf.Abs(speed.x);
        //屏幕右边
        else if (screenPosition.x >= Screen.width)
            speed.x = -Mathf.Abs(speed.x);

        // The screen's vertical axis drives movement along world z.
        if (screenPosition.y <= 0)
            speed.z = Mathf.Abs(speed.z);
        else if (screenPosition.y >= Screen.height)
            speed.z = -Mathf.Abs(speed.z);

        // When the timer runs out the material changes and the timer restarts at changeDelay.
        if (changeTime <= 0) {
            ChangeMaterial();
            changeTime = changeDelay;
        }
        else {
            changeTime -= Time.deltaTime;
        }
    }

    /// <summary>
    /// 更换小车材质
    /// </summary>
    private void ChangeMaterial() {
        // Cycles with wraparound: with 3 materials the order is 0, 1, 2, 0.
        materialId = (++materialId) % materials.Length;
        renderer.material = materials[materialId];
    }

    private void OnTriggerEnter(Collider other) {
        // Only objects tagged "Player" trigger the reward. Others pass through without effect.
        if (other.tag == "Player") {
            Player.Anger += angerAdd;
            gameObject.SetActiveRecursively(false);
            Sound.PlaySound(Sound.ANGER_ADD);
        }
    }
}
