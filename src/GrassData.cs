using System;
using UnityEngine;

/// <summary>
/// The grass of one grass material: a quadtree (GrassQT) of grass heights, mown by the mower.
/// </summary>
[Serializable]
public class GrassData : ScriptableObject
{
	public Vector2 _pPlayerPos
	{
		set { throw new NotImplementedException(); }
	}

	/// <summary>
	/// Mows the grass under the mower; returns the change in grass (negative when grass was cut).
	/// </summary>
	public float UpdateGrass(Rect worldMowerRect, Vector2 mowerPosUV, float mowerRadiusSqUV, float maxGrassDelta, float minGrassVal, Rect baseRect)
	{
		throw new NotImplementedException();
	}

	public float GetTotalCollectableGrass(float maxMowDepth, Predicate<GrassQT> nodeFilter)
	{
		throw new NotImplementedException();
	}

	public void ResetGrass()
	{
		throw new NotImplementedException();
	}

	public void RenderGizmos(float renderPosY, float renderAlpha)
	{
		throw new NotImplementedException();
	}
}
