using UnityEngine;

/// <summary>
/// Values a UI prefab carries for its handlers: the rank index of a rank icon, the holder a marker returns to.
/// </summary>
public class UIParam : MonoBehaviour
{
	public int intParam;

	public GameObject gameObjectParam;
}
