using UnityEngine;
using GameDefines;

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
	/// <summary>
	/// The game changers on offer in the pause menu; only the tutorial shows them.
	/// </summary>
	public GameObject _changerPanel;

	private static Screen_PauseMenu _instance;
	public static Screen_PauseMenu Instance { get { return _instance; } }

	/// <summary>
	/// Tutorial requests: show the game changer panel, let its buttons be pressed.
	/// </summary>
	public bool _pTutorialChangersShow { get; set; }
	public bool _pTutorialChangerEnable { get; set; }

	/// <summary>
	/// Set once the tutorial's game changer has been offered: the next continue starts its last
	/// in-game story, whose end resumes play.
	/// </summary>
	private bool _isTutorialChangerDone;

	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		_instance = this;
	}

	protected override void Update()
	{
		base.Update();
		_changerPanel.SetActive(_pTutorialChangersShow);
	}

	/// <summary>
	/// Back to play, through the resume countdown.
	/// </summary>
	public void OnContinuePressed()
	{
		PlaySoundGUINext();
		if (_isTutorialChangerDone)
		{
			_isTutorialChangerDone = false;
			hideTutorialContinuePointer();
			TutorialManager.Instance.startTutorial("Tutorial3_inGame1");
			return;
		}
		Navigate("Continue");
	}

	public void OnGrassGameChangerPressed() { OfferGameChanger(EGameChangerType.GRASS); }
	public void OnScoreGameChangerPressed() { OfferGameChanger(EGameChangerType.SCORE); }
	public void OnTimeGameChangerPressed() { OfferGameChanger(EGameChangerType.TIME); }

	/// <summary>
	/// The tutorial's game changer step: the pop-up offers it, and its answer moves the tutorial on.
	/// </summary>
	private void OfferGameChanger(EGameChangerType type)
	{
		if (!_pTutorialChangersShow || !_pTutorialChangerEnable)
		{
			return;
		}

		PlaySoundGUINext();
		hideTutorialChangerPointer();
		TutorialManager.Instance.startTutorial("Tutorial3_changer");
		GameChangers.ApplyGameChanger(type, GameChangers.EPopupAction.SETUP_SHOW, delegate(bool wasAttempted, bool wasSuccessful)
		{
			_pTutorialChangersShow = false;
			_isTutorialChangerDone = true;
			TutorialManager.Instance.startTutorial("Tutorial3_pauseScreen1");
		}, "Pause Menu");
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
