/*
 * Keeps count tunnel slices in a row along z, one slice length apart, drawing them from per-type
 * pools of prefab copies parked at x 1000. Each FixedUpdate advances every slot by speed times
 * deltaTime. A slot that passes count-1 lengths jumps back count lengths and asks
 * GetNextSliceIndex for its next type. Changing the type swaps in a pooled copy and returns the
 * old one to its pool. The type indices form runs of minLink to maxLink slices and cycle through
 * slices in order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 隧道构造和循环动画器
/// </summary>
public class Tunnel : MonoBehaviour {

    /// <summary>
    /// 隧道使用的同一个inks单位 意味着所有使用同一个的隧道片的大小都是一样的
    /// </summary>
    public GameObject[] slices;
    /// <summary>
    /// 隧道镜头前显示的隧道片的个数
    /// </summary>
    public int count = 2;
    /// <summary>
    /// 隧道片最小连续个数
    /// </summary>
    public int minLink = 2;
    /// <summary>
    /// 隧道片最大连续个数
    /// </summary>
    public int maxLink = 4;
    /// <summary>
    /// 隧道移动速度
    /// </summary>
    public float speed = 10;

    /// <summary>
    /// 缓存每个元素的 Z 轴值
    /// </summary>
    private Vector3[] vectorsLooper;
    private Slice[] slicesLooper;

    private Vector3 normalizeSize;
    private Vector3 vectorHider = Vector3.right * 1000;
    private Transform _transform;

    private int sliceIndex;
    private int sliceSameCount;

    /// <summary>
    /// 创建的隧道对象集合
    /// </summary>
    private List<GameObject>[] gameObjects;

    void Start() {
        // Every slot is spaced by the first prefab's world-space size.
        normalizeSize = slices[0].renderer.bounds.size;
        CreateTunnel();
        vectorsLooper = new Vector3[count];
        slicesLooper = new Slice[count];
        for (int i = 0; i < count; i++) {
            // Slots start at 0, 1, ..., count-1 lengths. The slices stay parked until the first
            // UpdateSlices writes these positions.
            vectorsLooper[i] = Vector3.forward * i * normalizeSize.z;
            int index = GetNextSliceIndex();
            GameObject slice = GetSlice(index);
            slicesLooper[i] = new Slice(index, slice);
            slicesLooper[i].transform.parent = transform;
        }
    }

    /// <summary>
    /// 创建隧道
    /// </summary>
    private void CreateTunnel() {
        int length = slices.Length;
        gameObjects = new List<GameObject>[length];
        for (int i = 0; i < length; i++) {
            gameObjects[i] = new List<GameObject>();
            GameObject slice = slices[i];
            for (int j = 0; j < count; j++) {
                GameObject go = Instantiate(slice) as GameObject;
                go.transform.position = vectorHider;
                go.transform.parent = transform.parent;
                gameObjects[i].Add(go);
            }
        }
    }

    /// <summary>
    /// 返回下一个隧道索引
    /// </summary>
    /// <returns></returns>
    private int GetNextSliceIndex() {
        if (sliceSameCount < minLink) {
            sliceSameCount++;
            return sliceIndex;
        }
        // Once a run reaches minLink, a switch happens only when the random draw equals maxLink.
        // With the defaults the chance is 1/3 at length 2 and 1/2 at length 3, and the draw is
        // forced at length 4, so runs last 2 to 4 slices.
        int next = UnityEngine.Random.Range(sliceSameCount, maxLink + 1);
        if (next != maxLink) {
            sliceSameCount++;
            return sliceIndex;
        }
        // The slice returned here is the first of the new run, so the count restarts at 1, and the
        // type index wraps to 0 after the last prefab.
        sliceSameCount = 1;
        sliceIndex = (++sliceIndex) % slices.Length;
        return sliceIndex;
    }

    /// <summary>
    /// 返回隧道游戏对象
    /// </summary>
    /// <param name="index">隧道索引</param>
    /// <returns>返回一个隧道游戏对象</returns>
    private GameObject GetSlice(int index) {
        foreach (GameObject go in gameObjects[index]) {
            if (!go) continue;
            // Returning right after Remove ends the loop before the changed list is enumerated
            // again. Null is returned when the pool holds no live object.
            gameObjects[index].Remove(go);
            return go;
        }
        return null;
    }

    void FixedUpdate() {
        UpdateSlices();
    }

    /// <summary>
    /// 循环动画
    /// </summary>
    private void UpdateSlices() {
        float move = speed * Time.deltaTime;
        for (int i = 0; i < vectorsLooper.Length; i++) {
            vectorsLooper[i] += Vector3.forward * move;
            // With count 2 and length 10, a slot at z 10.2 is moved back to -9.8.
            if (UnityEngine.Mathf.Abs(vectorsLooper[i].z)
                >
                UnityEngine.Mathf.Abs(normalizeSize.z * (count - 1))) {
                // A slice that goes past the last of the count places is pulled back by count
                // lengths, behind the others.
                vectorsLooper[i] -= Vector3.forward * normalizeSize.z * count * Mathf.Sign(move);
                int index = GetNextSliceIndex();
                // When the type stays the same, the current object is only repositioned. When no
                // pooled object is found, the old slice stays.
                if (index != slicesLooper[i].index) {
                    GameObject go = GetSlice(index);
                    if (go) {
                        go.transform.rotation = slicesLooper[i].transform.rotation;
                        slicesLooper[i].transform.position = vectorHider;
                        slicesLooper[i].transform.parent = transform.parent;
                        // The outgoing slice is parked and put back into its own type's pool for
                        // reuse.
                        gameObjects[slicesLooper[i].index].Add(slicesLooper[i].gameObject);
                        go.transform.parent = transform;
                        go.transform.localPosition = vectorsLooper[i];
                        slicesLooper[i].SetParam(index, go);
                    }
                }
            }
            // Runs for every slot each step, so slots that did not wrap keep moving.
            slicesLooper[i].transform.localPosition = vectorsLooper[i];
        }
    }

    /// <summary>
    /// Pairs a pool type index with the active object and its cached transform; SetParam replaces
    /// all three on a swap.
    /// </summary>
    public class Slice {
        /// <summary>
        /// 索引
        /// </summary>
        public int index;
        /// <summary>
        /// gameObject
        /// </summary>
        public GameObject gameObject;
        /// <summary>
        /// transform
        /// </summary>
        public Transform transform;

        public Slice(int index, GameObject gameObject) {
            SetParam(index, gameObject);
        }

        public void SetParam(int index, GameObject gameObject) {
            this.index = index;
            this.gameObject = gameObject;
            this.transform = gameObject.transform;
        }
    }
}
