using System;
using UnityEngine;

/// <summary>
/// The in-game pause menu (continue, exit, goals, restart, audio, game changers), with the
/// buttons and pointers the tutorial locks and shows.
/// </summary>
public class Screen_PauseMenu : ProjectScreenBase
{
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

	public void enableContinueBtn() { throw new NotImplementedException(); }
	public void disableContinueBtn() { throw new NotImplementedException(); }
	public void enableExitBtn() { throw new NotImplementedException(); }
	public void disableExitBtn() { throw new NotImplementedException(); }
	public void enableGoalBtn() { throw new NotImplementedException(); }
	public void disableGoalBtn() { throw new NotImplementedException(); }
	public void enableRestartBtn() { throw new NotImplementedException(); }
	public void disableRestartBtn() { throw new NotImplementedException(); }
	public void enableAudioBtn() { throw new NotImplementedException(); }
	public void disableAudioBtn() { throw new NotImplementedException(); }

	public void showTutorialChangerPointer() { throw new NotImplementedException(); }
	public void hideTutorialChangerPointer() { throw new NotImplementedException(); }
	public void showTutorialContinuePointer() { throw new NotImplementedException(); }
	public void hideTutorialContinuePointer() { throw new NotImplementedException(); }
}
