/*
 * Shows a spinning indicator while a login is pending; static calls on the registered instance
 * show and hide it. When its exit completes it reports the outcome. That is the login-failed popup
 * if the database is missing or not logged in, and otherwise the reward popup when the login
 * reward is positive.
 */
using UnityEngine;

public class Screen_WaitingForLogin : ProjectScreenBase
{
	// --- Constants ---
	
	const string LOG_TAG = "[Screen_WaitingForLogin] ";
	
	// --- Statics (private) ---
	
	static private Screen_WaitingForLogin _instance;
	
	// --- Public members ---
	
	public UIWidget _spinner;
	public float _spinSpeed;
	
	// --- Static public methods ---
	
    static public void ManualShow()
	{
		if ((_instance != null) && (Facades<ScreenFacade>.Instance != null))
		{
			Facades<ScreenFacade>.Instance.ManualShowScreen( _instance );
		}
	}
	
    static public void ManualHide()
	{
        if ((_instance != null) && (Facades<ScreenFacade>.Instance != null))
		{
			Facades<ScreenFacade>.Instance.ManualExitScreen( _instance );
		}
	}
	
	// --- Privates ---

	protected override void Update ()
	{
		base.Update ();
		
		if (_spinner != null)
		{
			Vector3 eulerRot = _spinner.transform.eulerAngles;
			// The speed is in degrees per second, since it is scaled by the frame time.
			eulerRot.z += _spinSpeed * Time.deltaTime;
			
			// Wraps the angle into the range -180 up to 180, e.g. 190 becomes -170.
			while (eulerRot.z >= 180f)
			{
				eulerRot.z -= 360f;
			}
			
			_spinner.transform.eulerAngles = eulerRot;
		}
	}
	
	protected override void OnRegisterScreen ()
	{
		base.OnRegisterScreen ();
		_instance = this;		
	}
	
	protected override void OnScreenExitComplete ()
	{
		base.OnScreenExitComplete ();
		
		// check for failure
		if ((DatabaseManager.Instance == null) ||
			!DatabaseManager.Instance._pIsLoggedIn)
		{
			Screen_NoInternetPopUp.ManualShow(Screen_NoInternetPopUp.EMode.LOGIN_FAILED);
		}
		else if (playerProgressionFacade.Instance != null)
		{
			int monetaryReward = playerProgressionFacade.Instance._pMoolahRewardedForLogin;
			
			if (monetaryReward > 0)
			{
				Screen_RewardReceivedPopUp.ManualShow(monetaryReward);		
			}
		}
	}
}
