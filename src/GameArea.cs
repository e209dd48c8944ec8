using System;
using UnityEngine;

/// <summary>
/// The part of the garden that is in play.
/// </summary>
public class GameArea : MonoBehaviour
{
	/// <summary>
	/// Whether the point lies in the area's rectangle on the ground: its position, sized by its
	/// scale in x and z.
	/// </summary>
	public bool DoesContainScenePoint(Vector3 scenePoint)
	{
		Vector3 centre = transform.position;
		Vector3 size = transform.lossyScale;
		return Mathf.Abs(scenePoint.x - centre.x) <= 0.5f * size.x && Mathf.Abs(scenePoint.z - centre.z) <= 0.5f * size.z;
	}

	/// <summary>
	/// Whether the area overlaps rect, whose coordinates come from scene points through toRectSpace.
	/// </summary>
	public bool DoesOverlapSceneRect(Rect rect, Func<Vector3, Vector2> toRectSpace)
	{
		Vector3 centre = transform.position;
		Vector3 halfSize = 0.5f * transform.lossyScale;
		Vector2 a = toRectSpace(new Vector3(centre.x - halfSize.x, centre.y, centre.z - halfSize.z));
		Vector2 b = toRectSpace(new Vector3(centre.x + halfSize.x, centre.y, centre.z + halfSize.z));
		Rect area = new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
		return area.Overlaps(rect);
	}
}
