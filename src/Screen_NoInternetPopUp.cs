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
}
