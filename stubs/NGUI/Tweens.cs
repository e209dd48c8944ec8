// Stand-in for the NGUI UI toolkit: UITweener and TweenColor (while enabled, a tween moves its value from start to end over its duration in real time, then stops).
using UnityEngine;

/// <summary>Base of NGUI's tweens: plays once, forward, ignoring the time scale.</summary>
public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	float _factor;

	protected virtual void Update()
	{
		_factor = duration > 0f ? Mathf.Clamp01(_factor + RealTime.deltaTime / duration) : 1f;
		OnUpdate(_factor);
		if (_factor >= 1f) enabled = false;
	}

	/// <summary>Applies the value at factor 0..1.</summary>
	protected abstract void OnUpdate(float factor);
}

/// <summary>Tweens the colour of the widget on its object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;

	protected override void OnUpdate(float factor)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, factor);
	}
}
