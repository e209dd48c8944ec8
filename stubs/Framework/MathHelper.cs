// Stand-in for the studio framework: MathHelper (remaps, transforms, springs, decay) and the SimpleTransform pose struct.
using System;
using UnityEngine;

/// <summary>A position and rotation without a GameObject.</summary>
public struct SimpleTransform
{
	public Vector3 position;
	public Quaternion rotation;
}

public static class MathHelper
{
	/// <summary>Unclamped linear map of x from [x0, x1] onto [y0, y1].</summary>
	public static float Lerp(float x0, float y0, float x1, float y1, float x)
	{
		if (x1 == x0) return x < x0 ? y0 : y1;
		return y0 + (y1 - y0) * (x - x0) / (x1 - x0);
	}

	/// <summary>The part of delta reached in dt when closing it at rate lambda (exponential decay).</summary>
	public static float LambdaDecay(float delta, float lambda, float dt)
	{
		return delta * (1f - Mathf.Exp(-lambda * dt));
	}

	public static Vector3 RotateVector3(Vector3 v, Vector3 axis, float radians)
	{
		return Quaternion.AngleAxis(radians * Mathf.Rad2Deg, axis) * v;
	}

	/// <summary>v without its component along n.</summary>
	public static Vector3 ClipVector3(Vector3 v, Vector3 n)
	{
		float nn = Vector3.Dot(n, n);
		return nn > 0f ? v - (Vector3.Dot(v, n) / nn) * n : v;
	}

	public static void InvertTransform(Vector3 pos, Quaternion rot, out Vector3 invPos, out Quaternion invRot)
	{
		invRot = Quaternion.Inverse(rot);
		invPos = -(invRot * pos);
	}

	/// <summary>The pose of (pos2, rot2) given in the space of (pos1, rot1).</summary>
	public static void CombineTransforms(Vector3 pos1, Quaternion rot1, Vector3 pos2, Quaternion rot2, out Vector3 pos, out Quaternion rot)
	{
		pos = pos1 + rot1 * pos2;
		rot = rot1 * rot2;
	}

	/// <summary>Axis-aligned bounds of a box after the transform.</summary>
	public static Bounds TransformBounds(SimpleTransform t, Bounds b)
	{
		Vector3 c = t.position + t.rotation * b.center, e = Vector3.zero;
		for (int i = 0; i < 3; ++i) {
			Vector3 axis = Vector3.zero;
			axis[i] = b.extents[i];
			axis = t.rotation * axis;
			e += new Vector3(Math.Abs(axis.x), Math.Abs(axis.y), Math.Abs(axis.z));
		}
		return new Bounds(c, 2f * e);
	}

	/// <summary>One explicit step of a damped spring pulling pos towards target.</summary>
	public static void StepSpring(ref float pos, ref float vel, float spring, float damping, float target, float mass, float dt)
	{
		float accel = (-spring * (pos - target) - damping * vel) / mass;
		vel += accel * dt;
		pos += vel * dt;
	}

	/// <summary>True (and logged as an error) when any value is NaN.</summary>
	public static bool DebugIsAnyNaN(string label, float x, float y, float z)
	{
		bool isNaN = float.IsNaN(x) || float.IsNaN(y) || float.IsNaN(z);
		if (isNaN) Debug.LogError("[MathHelper] NaN in " + label);
		return isNaN;
	}
}
