// Stands in for NGUI's widget classes (UIRect, UIWidget, UIBasicSprite, UISprite, UILabel, UITexture) and the
// UIAtlas / UIFont assets: widgets only hold the state the game sets and reads; nothing is drawn.
using UnityEngine;

public class UIRect : MonoBehaviour
{
	float mAlpha = 1f;
	public virtual float alpha { get { return mAlpha; } set { mAlpha = value; } }
}

// Not abstract: NGUITools.AddWidget<UINumber> and GetComponent<UIWidget> on a placeholder need an instantiable one.
public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public int width = 100;
	public int height = 100;
	public int depth;
	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public Texture mainTexture;
	public Material material;

	public override float alpha { get { return color.a; } set { color.a = value; } }
}

public class UIBasicSprite : UIWidget
{
	public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UITexture : UIBasicSprite { }

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 16;
	public UIFont bitmapFont;
}

public class UIAtlas : MonoBehaviour { }

public class UIFont : MonoBehaviour { }
