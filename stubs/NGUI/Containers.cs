// Stand-in for the NGUI UI toolkit: UIRoot, UIPanel, UIGrid, UIAtlas (the containers of widgets).
using UnityEngine;

/// <summary>Top of a UI hierarchy.</summary>
public class UIRoot : MonoBehaviour { }

/// <summary>Atlas of sprites: a texture and the named rects on it.</summary>
public class UIAtlas : MonoBehaviour
{
	/// <summary>The atlas's texture (NGUI takes it from the atlas material).</summary>
	public Texture texture;
	/// <summary>The sprites, each a pixel rect of the texture (NGUI keeps a list).</summary>
	public UISpriteData[] spriteList = new UISpriteData[0];

	/// <summary>The sprite of that name, or null.</summary>
	public UISpriteData GetSprite(string name)
	{
		return System.Array.Find(spriteList, sprite => sprite.name == name);
	}
}

/// <summary>One sprite of an atlas: its name and pixel rect, from the texture's top left.</summary>
[System.Serializable]
public class UISpriteData
{
	public string name;
	public int x, y, width, height;
}

/// <summary>Group of widgets with a common alpha.</summary>
public class UIPanel : UIRect
{
	float _alpha = 1f;
	public override float alpha { get { return _alpha; } set { _alpha = Mathf.Clamp01(value); } }
	/// <summary>Rebuilds the draw calls; nothing is drawn here, so there is nothing to rebuild.</summary>
	public void Refresh() { }
}

/// <summary>Lays its children out in a row (NGUI's default: horizontal, one line, 200x200 cells, top-left pivot).</summary>
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public bool repositionNow;

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Transform t = transform;
		for (int i = 0, n = 0; i < t.childCount; ++i)
		{
			Transform c = t.GetChild(i);
			if (!c.gameObject.activeSelf) continue;
			c.localPosition = new Vector3(n++ * cellWidth, 0f, c.localPosition.z);
		}
	}
}
