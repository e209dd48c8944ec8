using System;
using UnityEngine;
using GameDefines;
using Dialogue;

/// <summary>
/// The in-game HUD: score, grass and boost displays, messages, the countdown, and the buttons
/// and pointers the tutorial locks and shows.
/// </summary>
public class Screen_HUD : ProjectScreenBase
{
	/// <summary>
	/// Kinds of HUD message: goal warnings (required goal, optional goal), support prompts and
	/// goal results.
	/// </summary>
	public enum EMessageType
	{
		WARNING1,
		WARNING2,
		SUPPORT,
		RESULT
	}

	/// <summary>
	/// Icon sprite of one boost type.
	/// </summary>
	[Serializable]
	public class BoostIconInfo
	{
		public EBoostType _boostType;
		public string _boostIconName;
	}

	public BoostIconInfo[] _boostIcons;

	private static Screen_HUD _instance;
	public static Screen_HUD Instance { get { return _instance; } }

	// --- Values shown by the HUD ---

	public static float _pScoreTotal { get; set; }
	public static float _pScoreCombo { get; set; }
	public static float _pScoreMultip { get; set; }
	/// <summary>
	/// Grass amount that fills the mow bar.
	/// </summary>
	public static float _pMaxGrass { get; set; }

	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		_instance = this;
	}

	public static void FlashScore()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Plays the tween group on the widget's tweens, then onFinished (may be null).
	/// </summary>
	public static void TriggerTween(UIWidget root, int tweenGroup, Action onFinished)
	{
		throw new NotImplementedException();
	}

	// --- Countdown and play ---

	public bool _pIsCountingDown
	{
		get { throw new NotImplementedException(); }
	}

	public void StartCountdown()
	{
		throw new NotImplementedException();
	}

	public void continueGame()
	{
		throw new NotImplementedException();
	}

	public void OnDialoguePageChanged(string storyName, DialogueEntry entry)
	{
		throw new NotImplementedException();
	}

	// --- Buttons ---

	/// <summary>
	/// Every caller passes false for the flag.
	/// </summary>
	public void DisableAllButtons(object context, bool option)
	{
		throw new NotImplementedException();
	}

	public void EnableAllButtons(object context)
	{
		throw new NotImplementedException();
	}

	public void EnableControlButtons(object context)
	{
		throw new NotImplementedException();
	}

	public void EnablePauseButton(object context)
	{
		throw new NotImplementedException();
	}

	public void DisablePurchaseButton(object context)
	{
		throw new NotImplementedException();
	}

	// --- Tutorial pointers ---

	public void showTutorialBoost()
	{
		throw new NotImplementedException();
	}

	public void hideTutorialBoost()
	{
		throw new NotImplementedException();
	}

	public void showTutorialGrassPointer()
	{
		throw new NotImplementedException();
	}

	public void hideTutorialGrassPointer()
	{
		throw new NotImplementedException();
	}

	public void showTutorialMowhem(bool flash)
	{
		throw new NotImplementedException();
	}

	public void hideTutorialMowhem()
	{
		throw new NotImplementedException();
	}

	public void showTutorialPausePointer()
	{
		throw new NotImplementedException();
	}

	public void hideTutorialPausePointer()
	{
		throw new NotImplementedException();
	}

	public void showTutorialSteering()
	{
		throw new NotImplementedException();
	}
}
