// Stand-in for the studio framework: Easing (Penner easing curves).
using System;

public static class Easing
{
	public enum EaseType
	{
		EaseOutQuad,
		QuartIn,
		QuartOut,
	}

	/// <summary>The eased value at time t of a move from start to end over duration (t is clamped to 0..duration).</summary>
	public static float Ease(EaseType type, float t, float duration, float start, float end)
	{
		float p = duration > 0f ? Math.Clamp(t / duration, 0f, 1f) : 1f;
		float f;
		switch (type)
		{
			case EaseType.EaseOutQuad: f = 1f - (1f - p) * (1f - p); break;
			case EaseType.QuartIn: f = p * p * p * p; break;
			case EaseType.QuartOut: { float q = 1f - p; f = 1f - q * q * q * q; break; }
			default: f = p; break;
		}
		return start + (end - start) * f;
	}
}
