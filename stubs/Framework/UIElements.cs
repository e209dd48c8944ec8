// Stand-in for the studio framework: small UI behaviours (BuzzElement shake, PeriodicGlow, ScoreCounter rolling number).
using UnityEngine;

/// <summary>Shakes its transform's local position for a while, then puts it back.</summary>
public class BuzzElement : MonoBehaviour
{
	public float _magnitude = 4f;

	Vector3 _restPos;
	float _timeLeft;

	public void BuzzForSeconds(float seconds)
	{
		if (_timeLeft <= 0f) _restPos = transform.localPosition;
		_timeLeft = Mathf.Max(_timeLeft, seconds);
	}

	void Update()
	{
		if (_timeLeft <= 0f) return;
		_timeLeft -= Time.unscaledDeltaTime;
		transform.localPosition = _timeLeft > 0f ? _restPos + _magnitude * new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) : _restPos;
	}
}

/// <summary>Pulses its widget's alpha between _minAlpha and 1 every _period seconds.</summary>
public class PeriodicGlow : MonoBehaviour
{
	public float _period = 1f;
	public float _minAlpha = 0.4f;

	float _time;

	void Update()
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget == null || _period <= 0f) return;
		_time += Time.unscaledDeltaTime;
		widget.alpha = Mathf.Lerp(_minAlpha, 1f, 0.5f + 0.5f * Mathf.Cos(2f * Mathf.PI * _time / _period));
	}
}

/// <summary>Shows a score on a label, rolling from the shown value to the new one over a time.</summary>
public class ScoreCounter : MonoBehaviour
{
	public UILabel _label;
	public float _rollTime = 1f;

	float _shown, _target, _speed;

	public int _pShownScore { get { return Mathf.RoundToInt(_shown); } }

	public void SetScore(int score) { SetScore(score, 0f, false); }

	/// <summary>Rolls to score over rollTime (the default when 0), or shows it at once when isInstant.</summary>
	public void SetScore(int score, float rollTime, bool isInstant)
	{
		_target = score;
		if (isInstant) _shown = score;
		_speed = Mathf.Abs(_target - _shown) / (rollTime > 0f ? rollTime : Mathf.Max(_rollTime, 1e-3f));
		Show();
	}

	void Update()
	{
		if (_shown == _target) return;
		_shown = Mathf.MoveTowards(_shown, _target, _speed * Time.unscaledDeltaTime);
		Show();
	}

	void Show()
	{
		if (_label == null) _label = GetComponent<UILabel>();
		if (_label != null) _label.text = _pShownScore.ToString();
	}
}
