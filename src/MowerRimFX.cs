/*
 * Pulses the alpha of the renderer material's _RimColor each frame while _pEnable is set, and
 * holds it at zero otherwise.
 */
using MirevexEngine;
using UnityEngine;

public class MowerRimFX : MonoBehaviour 
{
	public MeshRenderer _renderer;
	
	private bool _enable = false;
	public bool _pEnable { get { return _enable; } set { _enable = value; } }
	
	private void Update()
	{
		if ( _renderer != null && _renderer.material.HasProperty("_RimColor") )
		{
			if(_enable)
			{
				Color c = _renderer.material.GetColor("_RimColor");
				// Alpha swings between 0.5 and 1.5, about 2.4 cycles per second (15 radians per
				// second).
				c.a = 1 + Mathf.Sin(Time.time * 15.0f) * 0.5f;
				_renderer.material.SetColor("_RimColor", c);
			}
			else
			{
				Color c = _renderer.material.GetColor("_RimColor");
				c.a = 0;
				_renderer.material.SetColor("_RimColor", c);
			}
		}
	}

	private void OnDestroy()
	{
		// The material copy that reading renderer.material made is this component's own.
		if ( _renderer != null )
			Destroy(_renderer.material);
	}
}
