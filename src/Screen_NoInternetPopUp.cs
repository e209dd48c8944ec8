using UnityEngine;

/// <summary>
/// Pop-up telling the player that an online action (such as logging in) failed.
/// </summary>
public class Screen_NoInternetPopUp : ProjectScreenBase
{
	public enum EMode
	{
		LOGIN_FAILED
	}

	private static Screen_NoInternetPopUp _instance;

	/// <summary>
	/// Shows the message of the mode: the localised string "NoInternet.MODE".
	/// </summary>
	public UILabel _messageLabel;

	/// <summary>
	/// What failed, for the showing in progress.
	/// </summary>
	private EMode _mode;

	public static void ManualShow(EMode mode)
	{
		if ((_instance != null) && (Facades<ScreenFacade>.Instance != null))
		{
			_instance._mode = mode;
			Facades<ScreenFacade>.Instance.ManualShowScreen(_instance);
		}
	}

	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		_instance = this;
	}

	protected override void OnShowScreen()
	{
		base.OnShowScreen();
		_messageLabel.text = LocalisationFacade.Instance.GetString("NoInternet." + _mode);
	}

	/// <summary>
	/// It is only ever shown manually, so it leaves manually.
	/// </summary>
	public void OnOkPressed()
	{
		Facades<ScreenFacade>.Instance.ManualExitScreen(this);
	}
}
