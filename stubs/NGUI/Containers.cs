// Stand-in for the NGUI UI toolkit: UIRoot, UIPanel, UIGrid, UIAtlas (the containers of widgets).
using UnityEngine;

/// <summary>Top of a UI hierarchy.</summary>
public class UIRoot : MonoBehaviour { }

/// <summary>Atlas of sprites; the stand-in holds no images.</summary>
public class UIAtlas : MonoBehaviour { }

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
