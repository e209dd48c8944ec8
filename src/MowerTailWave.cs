/*
 * Tracks one pulse that travels and fades. Start stores an impulse as a direction and a size and
 * resets the position to zero. Each Update then moves the position forward at a fixed speed and
 * shrinks the size linearly.
 */
using UnityEngine;

public class MowerTailWave
{
	private Vector3 _impulseDir;
	private float _impulseMag;

	private float _prevPos;
	private float _pos;
	private float _speed;
	private float _decayRate;

	public MowerTailWave()
	{
	}

	public float Size { get { return _impulseMag; } }
	public float Position { get { return _pos; } }
	public Vector3 Impulse { get { return _impulseMag * _impulseDir; } }

	public void Start(Vector3 impulse, float speed, float decayRate)
	{
		// For a zero impulse, Unity's normalized gives a zero vector, so Impulse stays zero.
		_impulseDir = impulse.normalized;
		_impulseMag = impulse.magnitude;

		_speed = speed;
		_decayRate = decayRate;

		_prevPos = _pos = 0.0f;
	}

	public void Update(float dt)
	{
		_prevPos = _pos;
		_pos += _speed * dt;

		// The size falls linearly and is clamped at zero while the position keeps advancing. For
		// example, size 2 with decay 4 per second reaches 0 after 0.5 s.
		_impulseMag -= _decayRate * dt;
		if(_impulseMag < 0.0f)
			_impulseMag = 0.0f;
	}
}
