using System;
using UnityEngine;
using GameDefines;

/// <summary>
/// The HUD bar of grass mown, with the boosts shown on it.
/// </summary>
public class Screen_HUDMowBar : ProjectScreenBase
{
	/// <summary>
	/// Filled by the grass mown, up to Screen_HUD._pMaxGrass (the Mow goal's amount).
	/// </summary>
	public UISprite _grassFill;
	/// <summary>
	/// Shown while an equipped boost runs.
	/// </summary>
	public UISprite _boostActive;

	private static Screen_HUDMowBar _instance;
	public static Screen_HUDMowBar _pInstance { get { return _instance; } }

	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		_instance = this;
	}

	protected override void Update()
	{
		base.Update();

		_grassFill.fillAmount = Screen_HUD._pMaxGrass > 0f ? Mathf.Clamp01(GrassManager.Instance._pRunningTotal / Screen_HUD._pMaxGrass) : 0f;

		bool isBoostActive = false;
		foreach (EBoostType boostType in new EBoostType[] { GlobalDefines._pBoostLeft, GlobalDefines._pBoostRight, GlobalDefines._pBoostRight2 })
		{
			isBoostActive |= boostType != EBoostType.NUM_BOOST_TYPES && ManagerBoost._pInstance.IsBoostActive(boostType);
		}
		_boostActive.enabled = isBoostActive;
	}

	/// <summary>
	/// Stops and resets the boosts shown on the bar.
	/// </summary>
	public void StopBoosts()
	{
		_boostActive.enabled = false;
	}
}
