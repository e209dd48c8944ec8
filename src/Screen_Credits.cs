/*
 * Shows groups of logos one after another; each group fades in, holds, then fades out. A countdown
 * timer on unscaled RealTime.deltaTime moves a FADING_IN, IN, FADING_OUT state machine, and each
 * group's alpha is set from the time left. showNextLogo deactivates the current group and
 * activates the next, and navigates "Complete" after the last. Update does nothing while _noNet is
 * set; onConnected clears it and moves on to the next group.
 */
using UnityEngine;
using System;

public class Screen_Credits : ScreenBase
{
	[Serializable]
	public class logosTextures
	{
		public UITexture[] _logos;
	}
	
	public float _fadeInTime = 0.5f;
	public float _inTime = 2.0f;
	public float _fadeOutTime = 0.5f;
	
	public UITexture _fadeTexture;
	
	public UITexture _squareLogoDisplayTexture;
	
	public logosTextures[] _logosToDisplay;

	CreditsState _currentState;
	int _logoIndex;
	float _fadeTimer;
	bool _noNet;

	public Screen_Credits()
	{
	}
	
	protected override void Update()
	{
		base.Update();
		
		if (_noNet)
		{
			return;
		}
		
		if (_fadeTimer > 0.0f)
		{
			_fadeTimer -= RealTime.deltaTime;
		}
		
		float alpha = 0.0f;
		
		switch (_currentState)
		{
			case CreditsState.FADING_IN:
				// With a fade-in of 0.5 and 0.2 left, alpha is 1 - 0.4 = 0.6. Once the timer drops
				// to zero or below, the clamp gives exactly 1.0, so the equality check below can
				// pass.
				alpha = 1.0f - Mathf.Clamp01(_fadeTimer / _fadeInTime);
				
				for (int i = 0; i < _logosToDisplay[_logoIndex]._logos.Length; ++i)
				{
					_logosToDisplay[_logoIndex]._logos[i].alpha = alpha;
				}
			
				if (alpha == 1.0f)
				{
					_currentState = CreditsState.IN;
					_fadeTimer = _inTime;
				}
				break;
			case CreditsState.IN:
				if (_fadeTimer <= 0.0f)
				{
					_currentState = CreditsState.FADING_OUT;
					_fadeTimer = _fadeOutTime;
				}
				break;
			case CreditsState.FADING_OUT:
				alpha = Mathf.Clamp01(_fadeTimer / _fadeOutTime);
				
				for (int i = 0; i < _logosToDisplay[_logoIndex]._logos.Length; ++i)
				{
					_logosToDisplay[_logoIndex]._logos[i].alpha = alpha;
				}
				
				// The clamp gives exactly 0.0 once the timer reaches zero or below, which triggers
				// the move to the next group.
				if (alpha == 0.0f)
				{
					showNextLogo();
				}
				break;
		}
	}

	protected override void OnShowScreen()
	{
		base.OnShowScreen();
		
		_logoIndex = 0;
		
		_fadeTimer = _fadeInTime;
		
		_currentState = CreditsState.FADING_IN;
		
		for (int i = 0; i < _logosToDisplay[_logoIndex]._logos.Length; ++i)
		{
			_logosToDisplay[_logoIndex]._logos[i].gameObject.SetActive(true);
			_logosToDisplay[_logoIndex]._logos[i].alpha = 0.0f;
		}
		
		if (!ExternalMessageHandler.Instance._pIsOnline)
		{
		}
	}
	
	public void onConnected()
	{
		_noNet = false;
		
		// Moves past the current group rather than replaying it.
		showNextLogo();
	}
	
	private void showNextLogo()
	{
		for (int i = 0; i < _logosToDisplay[_logoIndex]._logos.Length; ++i)
		{
			_logosToDisplay[_logoIndex]._logos[i].gameObject.SetActive(false);
		}
		
		++_logoIndex;
		
		// After the last group the state becomes OUT, which has no case in Update, so only the
		// timer keeps ticking.
		if (_logoIndex >= _logosToDisplay.Length)
		{
			onCreditsFinished();
		}
		else
		{
			for (int i = 0; i < _logosToDisplay[_logoIndex]._logos.Length; ++i)
			{
				_logosToDisplay[_logoIndex]._logos[i].gameObject.SetActive(true);
				_logosToDisplay[_logoIndex]._logos[i].alpha = 0.0f;
			}
			
			_fadeTimer = _fadeInTime;
			
			_currentState = CreditsState.FADING_IN;
		}
	}
	
	private void onCreditsFinished()
	{
		_currentState = CreditsState.OUT;
		
		Navigate("Complete", false);
	}
}
