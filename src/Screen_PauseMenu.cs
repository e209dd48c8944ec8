using UnityEngine;

/// <summary>
/// The in-game pause menu (continue, exit, goals, restart, audio, game changers), with the
/// buttons and pointers the tutorial locks and shows.
/// </summary>
public class Screen_PauseMenu : ProjectScreenBase
{
	public ScreenButton _continueButton;
	public ScreenButton _exitButton;
	public ScreenButton _goalButton;
	public ScreenButton _restartButton;
	public ScreenButton _audioButton;
	public GameObject _tutorialChangerPointer;
	public GameObject _tutorialContinuePointer;

	private static Screen_PauseMenu _instance;
	public static Screen_PauseMenu Instance { get { return _instance; } }

	/// <summary>
	/// Tutorial requests: show the game changer panel, let its buttons be pressed.
	/// </summary>
	public bool _pTutorialChangersShow { get; set; }
	public bool _pTutorialChangerEnable { get; set; }

	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		_instance = this;
	}

	/// <summary>
	/// Back to play, through the resume countdown.
	/// </summary>
	public void OnContinuePressed()
	{
		PlaySoundGUINext();
		Navigate("Continue");
	}

	/// <summary>
	/// Leaves the mission for the map; its session ends without results.
	/// </summary>
	public void OnExitPressed()
	{
		PlaySoundGUIBack();
		Navigate("Exit");
	}

	/// <summary>
	/// Plays the mission again from its loading screen.
	/// </summary>
	public void OnRestartPressed()
	{
		PlaySoundGUINext();
		Navigate("Retry");
	}

	public void OnAudioPressed()
	{
		PlaySoundGUINext();
		GameDefines.GlobalDefines.IS_MUTE = !GameDefines.GlobalDefines.IS_MUTE;
	}

	public void enableContinueBtn() { _continueButton.RequestDisableInput(false, this); }
	public void disableContinueBtn() { _continueButton.RequestDisableInput(true, this); }
	public void enableExitBtn() { _exitButton.RequestDisableInput(false, this); }
	public void disableExitBtn() { _exitButton.RequestDisableInput(true, this); }
	public void enableGoalBtn() { _goalButton.RequestDisableInput(false, this); }
	public void disableGoalBtn() { _goalButton.RequestDisableInput(true, this); }
	public void enableRestartBtn() { _restartButton.RequestDisableInput(false, this); }
	public void disableRestartBtn() { _restartButton.RequestDisableInput(true, this); }
	public void enableAudioBtn() { _audioButton.RequestDisableInput(false, this); }
	public void disableAudioBtn() { _audioButton.RequestDisableInput(true, this); }

	public void showTutorialChangerPointer() { _tutorialChangerPointer.SetActive(true); }
	public void hideTutorialChangerPointer() { _tutorialChangerPointer.SetActive(false); }
	public void showTutorialContinuePointer() { _tutorialContinuePointer.SetActive(true); }
	public void hideTutorialContinuePointer() { _tutorialContinuePointer.SetActive(false); }
}
