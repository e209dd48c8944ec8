using System;
using UnityEngine;

/// <summary>
/// The part of the garden that is in play.
/// </summary>
public class GameArea : MonoBehaviour
{
	public bool DoesContainScenePoint(Vector3 scenePoint)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Whether the area overlaps rect, whose coordinates come from scene points through toRectSpace.
	/// </summary>
	public bool DoesOverlapSceneRect(Rect rect, Func<Vector3, Vector2> toRectSpace)
	{
		throw new NotImplementedException();
	}
}
