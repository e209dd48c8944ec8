using System;
using UnityEngine;

/// <summary>
/// The grass of one grass material: a quadtree (GrassQT) of grass heights, mown by the mower.
/// The tree is built on first use from the grass mask (alpha = grass height) laid over the scene
/// extents, subdivided _depth times where the garden's play area is.
/// </summary>
[Serializable]
public class GrassData : ScriptableObject
{
	[SerializeField]
	private Texture2D _mask;
	[SerializeField]
	private Rect _extents;
	[SerializeField]
	private int _depth;

	private GrassQT _root;

	/// <summary>
	/// The mower's scene position (x, z) of the last update.
	/// </summary>
	public Vector2 _pPlayerPos { get; set; }

	private GrassQT _pRoot
	{
		get
		{
			if (_root == null)
			{
				_root = GrassQT.CreateInstance(_extents, _depth, _mask, _extents, true, GardenInfo.Instance._pCurrGameArea);
			}
			return _root;
		}
	}

	/// <summary>
	/// Mows the grass under the mower; returns the change in grass (negative when grass was cut).
	/// </summary>
	public float UpdateGrass(Rect worldMowerRect, Vector2 mowerPosUV, float mowerRadiusSqUV, float maxGrassDelta, float minGrassVal, Rect baseRect)
	{
		GrassQT.SetUpdateArgs(worldMowerRect, mowerPosUV, mowerRadiusSqUV, maxGrassDelta, minGrassVal, baseRect);
		return _pRoot.UpdateGrassVal();
	}

	public float GetTotalCollectableGrass(float maxMowDepth, Predicate<GrassQT> nodeFilter)
	{
		return _pRoot.GetTotalCollectableGrassVal(maxMowDepth, nodeFilter);
	}

	/// <summary>
	/// Grows every leaf back to its height in the mask.
	/// </summary>
	public void ResetGrass()
	{
		_pRoot.ResetGrassVal();
	}

	public void RenderGizmos(float renderPosY, float renderAlpha)
	{
		_pRoot.RenderGizmos(renderPosY, renderAlpha);
	}
}
