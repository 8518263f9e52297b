using UnityEngine;

/// <summary>
/// Holds a curve set on a prefab, read by the code that loads it.
/// </summary>
public class Curve : MonoBehaviour
{
	public AnimationCurve animationCurve;
}
