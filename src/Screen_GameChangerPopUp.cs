using System;
using UnityEngine;

/// <summary>
/// Pop-up offering a game changer for sale.
/// </summary>
public class Screen_GameChangerPopUp : ProjectScreenBase
{
	private static Screen_GameChangerPopUp _instance;
	public static Screen_GameChangerPopUp Instance { get { return _instance; } }

	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		_instance = this;
	}

	public void enableBuyButton()
	{
		throw new NotImplementedException();
	}
}
