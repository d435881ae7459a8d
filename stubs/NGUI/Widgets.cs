// Stand-in for the UI kit's drawable parts (widget, label, sprites, texture, panel, alpha holder).
// Nothing is drawn: each part only keeps the state the game sets.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int width = 100;
	public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

	// Snaps the widget to whole units.
	public void MakePixelPerfect()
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
	public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
	public string spriteName;
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
}

public class UIPanel : MonoBehaviour
{
	// Size of the screen the panels fill.
	public static Vector2 windowSize = new Vector2(1080f, 1920f);

	public Vector2 clipOffset;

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
