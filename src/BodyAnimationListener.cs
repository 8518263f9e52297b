/*
 * Invokes the stored onBodyAnmtFinish callback when FinishBodyAnimation runs, then clears it, so
 * later calls do nothing until a new callback is assigned.
 */
using System;
using UnityEngine;

/// <summary>
/// 主角动画监听
/// </summary>
public class BodyAnimationListener : MonoBehaviour {
    /// <summary>
    /// 主角动画完成后的回调，异步处理
    /// </summary>
    public Action onBodyAnmtFinish;

    private void OnEvent(Action action) {
        if (action != null) {
            action();
        }
    }

    private void FinishBodyAnimation() {
        OnEvent(onBodyAnmtFinish);
        onBodyAnmtFinish = null;
    }
}
