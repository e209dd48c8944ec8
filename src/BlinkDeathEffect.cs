using UnityEngine;

/// <summary>
/// Death effect of a garden item: GardenItem enables this component to start it (and keeps it
/// disabled otherwise). The item's renderers blink for a short time, then the item is deactivated.
/// </summary>
public class BlinkDeathEffect : MonoBehaviour
{
	private const float BlinkTime = 1.0f;
	private const float BlinkPeriod = 0.1f;

	private Renderer[] _renderers;
	private bool[] _wasEnabled;
	private float _time;

	void OnEnable()
	{
		_renderers = GetComponentsInChildren<Renderer>();
		_wasEnabled = new bool[_renderers.Length];
		for (int i = 0; i < _renderers.Length; i++)
		{
			_wasEnabled[i] = _renderers[i].enabled;
		}
		_time = 0f;
	}

	void OnDisable()
	{
		// The item is shown as it was once it comes back (a reset).
		for (int i = 0; i < _renderers.Length; i++)
		{
			if (_renderers[i] != null) _renderers[i].enabled = _wasEnabled[i];
		}
	}

	void Update()
	{
		_time += Time.deltaTime;
		if (_time >= BlinkTime)
		{
			gameObject.SetActive(false);
			return;
		}

		bool isShown = ((int)(_time / BlinkPeriod)) % 2 == 1;
		for (int i = 0; i < _renderers.Length; i++)
		{
			_renderers[i].enabled = _wasEnabled[i] && isShown;
		}
	}
}
