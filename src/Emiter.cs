using UnityEngine;

public class Emiter : MonoBehaviour
{
	/// <summary>
	/// 是否绘制显示线
	/// </summary>

	public bool drawLine = true;

	/// <summary>
	/// 显示线的颜色
	/// </summary>

	public Color color = Color.white;
}
