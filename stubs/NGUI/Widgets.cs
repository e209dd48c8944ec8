// Stand-in for the NGUI UI toolkit: the widgets (UIRect, UIWidget, UIBasicSprite, UISprite, UITexture, UILabel); they keep their values and draw nothing.
using System;
using UnityEngine;

/// <summary>Base of widgets and panels: anchors and alpha.</summary>
public abstract class UIRect : MonoBehaviour
{
	/// <summary>One side's anchor; absolute is the pixel offset from the anchor target.</summary>
	[Serializable] public class AnchorPoint { public int absolute; }

	public AnchorPoint bottomAnchor = new AnchorPoint();
	public abstract float alpha { get; set; }
}

/// <summary>A rectangle of UI with colour and size.</summary>
public class UIWidget : UIRect
{
	Color _color = Color.white;
	int _width = 100, _height = 100;

	public Color color { get { return _color; } set { _color = value; } }
	public override float alpha { get { return _color.a; } set { _color.a = value; } }
	/// <summary>Size in pixels; NGUI keeps it at least 2.</summary>
	public int width { get { return _width; } set { _width = Math.Max(2, value); } }
	public int height { get { return _height; } }
	/// <summary>Asks for a rebuild of the geometry; nothing is drawn here, so there is nothing to rebuild.</summary>
	public virtual void MarkAsChanged() { }
}

/// <summary>Widget drawn from an image: flip and fill.</summary>
public abstract class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally }

	float _fill = 1f;
	public Flip flip = Flip.Nothing;
	public float fillAmount { get { return _fill; } set { _fill = Mathf.Clamp01(value); } }
}

/// <summary>Sprite from an atlas, named.</summary>
public class UISprite : UIBasicSprite
{
	public string spriteName;
}

/// <summary>Widget showing a whole texture.</summary>
public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

/// <summary>Text widget.</summary>
public class UILabel : UIWidget
{
	string _text = "";
	/// <summary>The text; null becomes empty as in NGUI.</summary>
	public string text { get { return _text; } set { _text = value ?? ""; } }
}
