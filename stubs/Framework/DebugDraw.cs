// Stand-in for the studio framework: DebugDraw and GizmosPlus (shapes broken into lines for Unity's Debug/Gizmos line drawing).
using System;
using UnityEngine;

public static class DebugDraw
{
	public enum EDrawLineFunc { Gizmos }

	/// <summary>Where lines go: the game only picks Unity's Gizmos (editor gizmo pass).</summary>
	public static EDrawLineFunc DrawLineFunc { get; set; }

	public static void DrawLine(Vector3 a, Vector3 b, Color colour)
	{
		Gizmos.color = colour;
		Gizmos.DrawLine(a, b);
	}

	static Vector3 X(Func<Vector3, Vector3> xform, Vector3 p) { return xform != null ? xform(p) : p; }

	static void Polyline(Vector3[] p, bool isClosed, Color colour, Func<Vector3, Vector3> xform)
	{
		for (int i = 0; i + 1 < p.Length || (isClosed && i < p.Length); ++i) DrawLine(X(xform, p[i]), X(xform, p[(i + 1) % p.Length]), colour);
	}

	/// <summary>Outline of the quad a-b-c-d (the fill is not drawn by lines).</summary>
	public static void DrawQuadImmediate(Vector3 a, Vector3 b, Vector3 c, Vector3 d, Color fill, Color outline, Func<Vector3, Vector3> xform = null)
	{
		Polyline(new[] { a, b, c, d }, true, outline, xform);
	}

	/// <summary>Outline of the ring sector between radii r0..r1 and angles a0..a1 (radians) in rot's x-y plane about centre.</summary>
	public static void DrawCircleSectorImmediate(Vector3 centre, Quaternion rot, float r0, float r1, float a0, float a1, float arcStep, Color fill, Color outline, Func<Vector3, Vector3> xform)
	{
		int n = Math.Max(1, Math.Min(256, (int)Math.Ceiling(Math.Abs(a1 - a0) * Math.Max(Math.Abs(r0), Math.Abs(r1)) / Math.Max(arcStep, 1e-4f))));
		Vector3[] p = new Vector3[2 * (n + 1)];
		for (int i = 0; i <= n; ++i) {
			float a = a0 + (a1 - a0) * i / n;
			Vector3 dir = rot * new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0f);
			p[i] = centre + r0 * dir;
			p[2 * n + 1 - i] = centre + r1 * dir;
		}
		Polyline(p, true, outline, xform);
	}

	public static void DrawCircleXZ(Vector3 centre, float radius, float step, Color colour, Func<Vector3, Vector3> xform)
	{
		Polyline(Circle(centre, radius, step), true, colour, xform);
	}

	public static void DrawRectangleXZ(Vector3 centre, float width, float height, Color colour, Func<Vector3, Vector3> xform)
	{
		float w = 0.5f * width, h = 0.5f * height;
		Polyline(new[] { centre + new Vector3(-w, 0f, -h), centre + new Vector3(w, 0f, -h), centre + new Vector3(w, 0f, h), centre + new Vector3(-w, 0f, h) }, true, colour, xform);
	}

	/// <summary>The 12 edges of the box centre ± halfSize, in the transform's space.</summary>
	public static void DrawBox(Vector3 centre, Vector3 halfSize, Color colour, Transform space)
	{
		Box(centre, halfSize, p => space != null ? space.TransformPoint(p) : p, (a, b) => DrawLine(a, b, colour));
	}

	/// <summary>Top and bottom circles (about the y axis) and four sides.</summary>
	public static void DrawCylinder(Vector3 centre, float radius, float height, float step, Color colour, Func<Vector3, Vector3> xform)
	{
		Vector3 up = 0.5f * height * Vector3.up;
		Polyline(Circle(centre + up, radius, step), true, colour, xform);
		Polyline(Circle(centre - up, radius, step), true, colour, xform);
		for (int i = 0; i < 4; ++i) {
			Vector3 side = radius * (Quaternion.AngleAxis(90f * i, Vector3.up) * Vector3.right);
			DrawLine(X(xform, centre + side + up), X(xform, centre + side - up), colour);
		}
	}

	static Vector3[] Circle(Vector3 centre, float radius, float step)
	{
		int n = Math.Max(8, Math.Min(256, (int)Math.Ceiling(2f * Math.PI * Math.Abs(radius) / Math.Max(step, 1e-4f))));
		Vector3[] p = new Vector3[n];
		for (int i = 0; i < n; ++i) p[i] = centre + radius * new Vector3(Mathf.Cos(2f * Mathf.PI * i / n), 0f, Mathf.Sin(2f * Mathf.PI * i / n));
		return p;
	}

	internal static void Box(Vector3 centre, Vector3 half, Func<Vector3, Vector3> xform, Action<Vector3, Vector3> line)
	{
		for (int axis = 0; axis < 3; ++axis) {
			for (int k = 0; k < 4; ++k) {
				Vector3 a = Vector3.zero;
				a[(axis + 1) % 3] = (k & 1) == 0 ? -1f : 1f;
				a[(axis + 2) % 3] = (k & 2) == 0 ? -1f : 1f;
				Vector3 b = a;
				a[axis] = -1f;
				b[axis] = 1f;
				line(xform(centre + Vector3.Scale(a, half)), xform(centre + Vector3.Scale(b, half)));
			}
		}
	}
}

public static class GizmosPlus
{
	/// <summary>The 12 edges of bounds placed at position and rotation, as gizmo lines.</summary>
	public static void DrawBoundingBox(Vector3 position, Quaternion rotation, Bounds bounds)
	{
		DebugDraw.Box(bounds.center, bounds.extents, p => position + rotation * p, Gizmos.DrawLine);
	}
}
