// Stand-in for the UI kit's drawable parts (rect, widget, label, sprites, texture, panel, alpha holder).
// Nothing is drawn: each part only keeps the state the game sets.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	Color mColor = new Color(1f, 1f, 1f, 1f);
	public int width = 100;
	public int height = 100;

	public Color color { get { return mColor; } set { mColor = value; } }

	public override float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	// Snaps the widget to whole units.
	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3((float)System.Math.Round(p.x), (float)System.Math.Round(p.y), p.z);
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UIBasicSprite : UIWidget
{
	float mFill = 1f;

	public float fillAmount
	{
		get { return mFill; }
		set { mFill = System.Math.Max(0f, System.Math.Min(1f, value)); }
	}
}

public class UISprite : UIBasicSprite
{
	public string spriteName;
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
}

public class UIPanel : UIRect
{
	// Size of the screen the panels fill; the host may change it.
	public static Vector2 windowSize = new Vector2(1080f, 1920f);

	float mAlpha = 1f;
	public Vector2 clipOffset;

	public override float alpha { get { return mAlpha; } set { mAlpha = value; } }

	public Vector2 GetWindowSize()
	{
		return windowSize;
	}
}

// Alpha value animated by clips; the stand-in's clips animate nothing, so it only holds the value.
public class AnimatedAlpha : MonoBehaviour
{
	public float alpha = 1f;
}
