using System;
using UnityEngine;

/// <summary>
/// The HUD bar of grass mown, with the boosts shown on it.
/// </summary>
public class Screen_HUDMowBar : ProjectScreenBase
{
	private static Screen_HUDMowBar _instance;
	public static Screen_HUDMowBar _pInstance { get { return _instance; } }

	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		_instance = this;
	}

	/// <summary>
	/// Stops and resets the boosts shown on the bar.
	/// </summary>
	public void StopBoosts()
	{
		throw new NotImplementedException();
	}
}
