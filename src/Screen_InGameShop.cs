using System;
using UnityEngine;

/// <summary>
/// The in-game shop (buy buttons, a free offer, OK), with the buttons and pointers the tutorial
/// locks and shows.
/// </summary>
public class Screen_InGameShop : ProjectScreenBase
{
	private static Screen_InGameShop _instance;
	public static Screen_InGameShop Instance { get { return _instance; } }

	/// <summary>
	/// The free moolah button, which the tutorial shows and hides.
	/// </summary>
	public GameObject _freeButton;

	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		_instance = this;
	}

	public void showFreeBtn() { throw new NotImplementedException(); }
	public void hideFreeBtn() { _freeButton.SetActive(false); }
	public void enableFreeButton() { throw new NotImplementedException(); }
	public void disableFreeButton() { throw new NotImplementedException(); }
	public void disableBuyButtons() { throw new NotImplementedException(); }
	public void enableOk() { throw new NotImplementedException(); }
	public void disableOk() { throw new NotImplementedException(); }
	public void showFreePointer() { throw new NotImplementedException(); }
	public void showOkpointer() { throw new NotImplementedException(); }
}
