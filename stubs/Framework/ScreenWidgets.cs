// Stand-in for the studio framework: ScreenButton (per-context input and hide requests on a button) and ScreenObjectTransitionWidget (a widget's fixed-time tween in and out).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on a button. Its input is on while the button itself wants it (_pWantInputEnabledSelf) and no
/// context asks for it off; it is hidden (GameObject inactive) while any context asks for that.
/// The state is passed to a UIButton on the same object (isEnabled).
/// </summary>
public class ScreenButton : MonoBehaviour
{
	private bool _wantInputEnabledSelf = true;
	private readonly HashSet<object> _disableContexts = new HashSet<object>();
	private readonly HashSet<object> _hideContexts = new HashSet<object>();

	public bool _pWantInputEnabledSelf
	{
		get { return _wantInputEnabledSelf; }
		set { _wantInputEnabledSelf = value; Apply(); }
	}

	public bool _pIsInputEnabled { get { return _wantInputEnabledSelf && _disableContexts.Count == 0; } }

	public void RequestDisableInput(bool disable, object context)
	{
		if (disable) _disableContexts.Add(context ?? this); else _disableContexts.Remove(context ?? this);
		Apply();
	}

	public void RequestHide(bool hide, object context)
	{
		bool wasHidden = _hideContexts.Count > 0;
		if (hide) _hideContexts.Add(context ?? this); else _hideContexts.Remove(context ?? this);
		bool hidden = _hideContexts.Count > 0;
		if (hidden != wasHidden) gameObject.SetActive(!hidden);
	}

	private void Apply()
	{
		UIButton button = GetComponent<UIButton>();
		if (button != null) button.isEnabled = _pIsInputEnabled;
	}
}

/// <summary>
/// Tweens a widget between its tween-in start state (rest position + _startOffset, rest scale *
/// _startScale, alpha _startAlpha) and its rest state, captured in Awake, over TWEEN_TIME seconds of
/// real time. _pTweenType: TWEENING_IN or TWEENING_OUT while a tween runs, IDLE when none does (so
/// IDLE follows a finished TweenIn as well as a finished TweenOut; TWEENED_IN is the same settled
/// state under the name that the web demo's results wait for).
/// _pConsideredTweenedIn is the logical state: set by TweenIn, cleared by TweenOut, or set directly.
/// </summary>
public class ScreenObjectTransitionWidget : MonoBehaviour
{
	public enum TweenType
	{
		IDLE,
		TWEENING_IN,
		TWEENED_IN = IDLE,
		TWEENING_OUT,
	}

	public const float TWEEN_TIME = 0.25f;

	public Vector3 _startOffset = Vector3.zero;
	public float _startScale = 0f;
	public float _startAlpha = 0f;

	private bool _captured;
	private Vector3 _restPosition;
	private Vector3 _restScale;
	private float _restAlpha = 1f;
	private TweenType _tweenType = TweenType.IDLE;
	private float _progress;
	private bool _consideredTweenedIn;

	public TweenType _pTweenType { get { return _tweenType; } }
	public bool _pConsideredTweenedIn { get { return _consideredTweenedIn; } }

	private void Awake() { Capture(); }

	private void Capture()
	{
		if (_captured) return;
		_captured = true;
		_restPosition = transform.localPosition;
		_restScale = transform.localScale;
		UIRect rect = GetComponent<UIRect>();
		if (rect != null) _restAlpha = rect.alpha;
	}

	/// <summary>Takes any named widget set (tween style); the stand-in tweens every set alike.</summary>
	public bool TryChangeSet(string setName)
	{
		return !string.IsNullOrEmpty(setName);
	}

	public void TweenIn()
	{
		Capture();
		_consideredTweenedIn = true;
		if (_tweenType == TweenType.IDLE) _progress = 0f;
		_tweenType = TweenType.TWEENING_IN;
	}

	public void TweenOut()
	{
		Capture();
		_consideredTweenedIn = false;
		if (_tweenType == TweenType.IDLE && _progress <= 0f) return;
		_tweenType = TweenType.TWEENING_OUT;
	}

	public void SetStateConsideredTweenedIn(bool tweenedIn) { _consideredTweenedIn = tweenedIn; }

	public void SetToTweenInStartPos() { Capture(); transform.localPosition = _restPosition + _startOffset; }
	public void SetToTweenInStartScale() { Capture(); transform.localScale = _restScale * _startScale; }
	public void SetToTweenInStartColor() { Capture(); SetAlpha(_startAlpha); }
	public void SetToTweenInEndPos() { Capture(); transform.localPosition = _restPosition; }
	public void SetToTweenInEndScale() { Capture(); transform.localScale = _restScale; }
	public void SetToTweenInEndColor() { Capture(); SetAlpha(_restAlpha); }

	private void SetAlpha(float alpha)
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect != null) rect.alpha = alpha;
	}

	private void Apply(float p)
	{
		transform.localPosition = _restPosition + _startOffset * (1f - p);
		transform.localScale = _restScale * (_startScale + (1f - _startScale) * p);
		SetAlpha(_startAlpha + (_restAlpha - _startAlpha) * p);
	}

	private void Update()
	{
		if (_tweenType == TweenType.TWEENING_IN)
		{
			_progress = Math.Min(1f, _progress + RealTime.deltaTime / TWEEN_TIME);
			Apply(_progress);
			if (_progress >= 1f) _tweenType = TweenType.IDLE;
		}
		else if (_tweenType == TweenType.TWEENING_OUT)
		{
			_progress = Math.Max(0f, _progress - RealTime.deltaTime / TWEEN_TIME);
			Apply(_progress);
			if (_progress <= 0f) _tweenType = TweenType.IDLE;
		}
	}
}
