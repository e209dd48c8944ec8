/*
 * Counts down 3, 2, 1 at one digit per second, with a low beep for each shown digit and a high
 * beep when it follows the "Continue" link. OnShowScreen resets the count and timer only when a
 * current mission exists.
 */
using UnityEngine;

public class Screen_CountDown : ScreenBase
{
	const float TIME_PER_DIGIT = 1.0f; 
	const int NUM_DIGITS = 3; 

	public UILabel _numberText;

	private int _countDown;
	private float _digitTimer;

	public Screen_CountDown()
	{
	}

	protected override void Update()
	{
		base.Update();

		_digitTimer += Time.deltaTime;

		// The timer is reset to zero rather than reduced, so any overshoot past one second is
		// dropped. After showing 3, the 1s tick shows 2, the 2s tick shows 1, and the 3s tick
		// reaches 0 and continues.
		if( _digitTimer >= TIME_PER_DIGIT )
		{
			_digitTimer = 0.0f;
			--_countDown;

			// performed countdown, terminate and go to game
			if( _countDown <= 0 )
			{
				Facades<FlowFacade>.Instance.FollowLink( "Continue" );

				SFXTriggerManager.Instance.Fire2d("Hud_BeepHigh");
			}
			// update label in UI
			else
			{
				if( _numberText != null )
				{
					_numberText.text = _countDown.ToString();
				}

				SFXTriggerManager.Instance.Fire2d("Hud_BeepLow");
			}
		}
	}

	protected override void OnShowScreen()
	{
		base.OnShowScreen();

		if( GameDefines.GlobalDefines._pCurrentMission == null )
		{
			return;
		}

		SFXTriggerManager.Instance.Fire2d("Hud_BeepLow");

		_countDown = NUM_DIGITS;

		_digitTimer = 0.0f;

		if( _numberText != null )
		{
			_numberText.text = _countDown.ToString();
		}
	}

}
