using UnityEngine;

public partial class Map : MonoBehaviour {
    /// <summary>
    /// 甲板类型
    /// </summary>
    public enum DeckTypes {
        /// <summary>
        /// 前景
        /// </summary>
        Foreground,
    }
}
