/*
 * Shows a popup telling the player how much moolah they were given. It is opened directly through
 * ManualShow with an amount, or through flow with mode LOGIN, which reads the login reward. The
 * static calls do nothing until an instance has registered. OK exits a manual show or follows the
 * Dismiss link.
 */
using UnityEngine;
using System;
using MirevexEngine;

public class Screen_RewardReceivedPopUp : ProjectScreenBase
{
	// --- Static (privates) ---
	
	static private Singleton<Screen_RewardReceivedPopUp> _singleton = new Singleton<Screen_RewardReceivedPopUp>();

	// --- Public members ---
	
	public UILabel _rewardLabel;
	public UISprite _rewardIcon;

	// --- Public static methods ---
	
	static public void Setup(int moolahAmount)
	{
		if( !_singleton._pExists )
		{
			return;
		}
		
		_singleton._pInstance.Setup_( moolahAmount );
	}
	
	static public void ManualShow( int moolahAmount )
	{
		Setup(moolahAmount);
		if ((_singleton._pExists) && (Facades<ScreenFacade>.Instance != null))
		{
			Facades<ScreenFacade>.Instance.ManualShowScreen( _singleton._pInstance );
		}
	}
	
	// --- Public methods ---
	
	protected override void OnShowScreen ()
	{
		base.OnShowScreen ();
		
		string showType = Facades<ScreenFacade>.Instance.GetShowScreenFlowArg( "mode" );
		
		if ( !string.IsNullOrEmpty( showType ) )
		{
			// Mode matching ignores case through ToUpper, and an unrecognised mode leaves the
			// label as it was.
			switch ( showType.ToUpper() )
			{
            case "LOGIN":
				if (playerProgressionFacade.Instance != null)
				{
					Setup_( playerProgressionFacade.Instance._pMoolahRewardedForLogin );						
				}
				break;
				
			}
		}
	}
	
	protected override void OnRegisterScreen ()
	{
		base.OnRegisterScreen ();
		
		_singleton.Set( this );
	}
	
	public void OnOkPressed()
	{
		// A manual show has to be exited through the screen facade, while a flow-driven show
		// leaves by the Dismiss link.
		if (_pIsManualShow)
		{
			Facades<ScreenFacade>.Instance.ManualExitScreen( this );				
		}
		else
		{		
			Facades<FlowFacade>.Instance.FollowLink("Dismiss");
		}
	}
	
	// --- Private methods ---
	
	private void Setup_( int moolahAmount )
	{
		if (_rewardLabel != null)
		{
			string rewardText = LocalisationFacade.Instance.GetString("FreeMoolah.YouveBeenGivenXMoolah");
			// Each [X] placeholder in the localised text is replaced by the amount.
			_rewardLabel.text = rewardText.Replace ("[X]", moolahAmount.ToString());
		}
	}
}
