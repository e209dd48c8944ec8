using System;
using System.Collections.Generic;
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
	/// <summary>
	/// One button per equipped boost slot: _pBoostLeft, _pBoostRight, _pBoostRight2.
	/// </summary>
	public Screen_HUDBoostButton[] _boostButtons;

	public UILabel _timeLabel;
	public UILabel _scoreLabel;
	public UILabel _multiplierLabel;
	public UILabel _countdownLabel;
	/// <summary>
	/// One message banner per EMessageType, in the enum's order.
	/// </summary>
	public Screen_HUDMessage[] _messageBanners;
	/// <summary>
	/// The panels that the dynamic counters take, in order of registration.
	/// </summary>
	public Screen_HUDInfoPanel[] _counterPanels;
	/// <summary>
	/// The goal timer and arrow; it follows the session's goals itself.
	/// </summary>
	public Screen_HUDGoalTimerNav _goalTimerNav;

	public ScreenButton _pauseButton;
	/// <summary>
	/// The in-play controls (the boost buttons).
	/// </summary>
	public ScreenButton[] _controlButtons;
	public ScreenButton _purchaseButton;

	public GameObject _tutorialBoostPointer;
	public GameObject _tutorialGrassPointer;
	public GameObject _tutorialMowhemPointer;
	public GameObject _tutorialPausePointer;
	public GameObject _tutorialSteeringPointer;

	private const float COUNTDOWN_TIME_PER_DIGIT = 1.0f;
	private const int COUNTDOWN_DIGITS = 3;

	/// <summary>
	/// The messages of one type waiting for its banner, each with its slot id (-1: none).
	/// </summary>
	private class MessageQueue : Screen_HUDMessage.IMessageProvider
	{
		public readonly List<KeyValuePair<int, string>> _messages = new List<KeyValuePair<int, string>>();
		private readonly List<Action> _slots;

		public MessageQueue(List<Action> slots)
		{
			_slots = slots;
		}

		public string _pNextMessage
		{
			get { return _messages.Count > 0 ? _messages[0].Value : null; }
		}

		/// <summary>
		/// The banner took the first message: it leaves the queue and its slot is told.
		/// </summary>
		public void OnMessageShown()
		{
			int id = _messages[0].Key;
			_messages.RemoveAt(0);
			if (id >= 0 && _slots[id] != null)
			{
				_slots[id]();
			}
		}
	}

	/// <summary>
	/// A dynamic counter: its panel and range.
	/// </summary>
	private class Counter
	{
		public Screen_HUDInfoPanel _panel;
		public float _minValue;
		public float _maxValue;
		public bool _isPercent;
	}

	private readonly List<Action> _messageSlots = new List<Action>();
	private MessageQueue[] _messageQueues;
	private readonly List<Counter> _counters = new List<Counter>();

	private int _countDown;
	private float _digitTimer;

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

		_messageQueues = new MessageQueue[_messageBanners.Length];
		for (int i = 0; i < _messageQueues.Length; i++)
		{
			_messageQueues[i] = new MessageQueue(_messageSlots);
		}
		ClearMission();
	}

	protected override void OnShowScreen()
	{
		base.OnShowScreen();

		for (int i = 0; i < _messageBanners.Length; i++)
		{
			_messageBanners[i].OnShowScreen(_messageQueues[i]);
		}

		EBoostType[] equippedBoosts = { GlobalDefines._pBoostLeft, GlobalDefines._pBoostRight, GlobalDefines._pBoostRight2 };
		for (int i = 0; i < _boostButtons.Length; i++)
		{
			_boostButtons[i]._pType = equippedBoosts[i];
			_boostButtons[i].OnShowScreen();
		}

		// The tutorial's in-game steps for the stage the player has reached.
		int tutorialLevel = playerProgressionFacade.Instance._pTutorialLevel;
		if (tutorialLevel == 0)
		{
			TutorialManager.Instance.startTutorial("Tutorial1");
		}
		else if (tutorialLevel == 1)
		{
			TutorialManager.Instance.startTutorial("Tutorial2_inGame");
		}
		else if (tutorialLevel == 2)
		{
			TutorialManager.Instance.startTutorial("Tutorial3_inGameStart");
		}
	}

	/// <summary>
	/// The HUD leaves when its mission does (results, exit, retry): what the mission registered goes.
	/// </summary>
	protected override void OnExitScreen()
	{
		base.OnExitScreen();
		ClearMission();
	}

	protected override void Update()
	{
		base.Update();

		UpdateCountdown();

		foreach (Screen_HUDBoostButton boostButton in _boostButtons)
		{
			boostButton.OnUpdate(Time.deltaTime);
		}

		MissionSession session = MissionManager._pInstance == null ? null : MissionManager._pInstance._pCurrentSession;
		if (session != null)
		{
			int seconds = Mathf.CeilToInt(session._pTimeRemaining);
			_timeLabel.text = (seconds / 60) + ":" + (seconds % 60).ToString("D2");
		}
		_scoreLabel.text = Mathf.RoundToInt(_pScoreTotal).ToString();
		_multiplierLabel.text = "x" + Mathf.RoundToInt(_pScoreMultip);
	}

	/// <summary>
	/// The score label shows _pScoreTotal every frame; the flash has no art to play here.
	/// </summary>
	public static void FlashScore()
	{
	}

	/// <summary>
	/// Plays the tween group on the widget's tweens, then onFinished (may be null). The widgets
	/// here have no tween groups, so the tween is over at once.
	/// </summary>
	public static void TriggerTween(UIWidget root, int tweenGroup, Action onFinished)
	{
		if (onFinished != null)
		{
			onFinished();
		}
	}

	// --- Countdown and play ---

	public bool _pIsCountingDown
	{
		get { return _countDown > 0; }
	}

	/// <summary>
	/// Counts 3, 2, 1 at one second per digit, with a low beep on each and a high one at the end.
	/// </summary>
	public void StartCountdown()
	{
		_countDown = COUNTDOWN_DIGITS;
		_digitTimer = 0.0f;
		_countdownLabel.text = _countDown.ToString();
		PlaySound("Hud_BeepLow");
	}

	/// <summary>
	/// Resumes play from the pause menu.
	/// </summary>
	public void continueGame()
	{
		Facades<FlowFacade>.Instance.FollowLink("Continue");
	}

	/// <summary>
	/// Pauses play. Outside play the intro and outro states would follow "Continue" on from the
	/// pause menu, so the button acts only while the mission plays.
	/// </summary>
	public void OnPausePressed()
	{
		if (!MissionManager._pInstance._pIsMissionPlaying)
		{
			return;
		}

		PlaySoundGUINext();
		Navigate("Pause");
	}

	/// <summary>
	/// The HUD has nothing to change per dialogue page: the tutorial moves its pointers itself.
	/// </summary>
	public void OnDialoguePageChanged(string storyName, DialogueEntry entry)
	{
	}

	// --- Messages and counters (passed on by the session) ---

	/// <summary>
	/// A message slot whose onShown is called when one of its messages is shown. Returns its id.
	/// </summary>
	public int RegisterMessage(Action onShown)
	{
		_messageSlots.Add(onShown);
		return _messageSlots.Count - 1;
	}

	/// <summary>
	/// Queues text on the banner of messageType. False while the HUD is not showing, or while a
	/// message of slot id waits on that banner already.
	/// </summary>
	public bool ShowMessage(int id, string text, EMessageType messageType)
	{
		MessageQueue queue = _messageQueues[(int)messageType];
		if (!_pIsShowing || (id >= 0 && queue._messages.Exists(message => message.Key == id)))
		{
			return false;
		}

		queue._messages.Add(new KeyValuePair<int, string>(id, text));
		_messageBanners[(int)messageType].OnNewMessage();
		return true;
	}

	/// <summary>
	/// Shows a counter on the next free panel. Returns its id, or -1 when every panel is taken.
	/// </summary>
	public int RegisterDynamicCounter(string label, string iconName, Color colour, float minValue, float maxValue, bool isPercent)
	{
		int id = _counters.Count;
		if (id >= _counterPanels.Length)
		{
			return -1;
		}

		Counter counter = new Counter();
		counter._panel = _counterPanels[id];
		counter._minValue = minValue;
		counter._maxValue = maxValue;
		counter._isPercent = isPercent;
		_counters.Add(counter);

		counter._panel._pIsEnabled = true;
		// The goals pass their target name's localisation key.
		string title = LocalisationFacade.Instance.GetString(label);
		counter._panel.SetTitle(title == null ? label : title);
		counter._panel.SetIcon(iconName);
		counter._panel.setMaxValue(maxValue - minValue);
		SetDynamicCounter(id, minValue);
		return id;
	}

	/// <summary>
	/// Shows value on counter id: a percent of its range, or "value/max".
	/// </summary>
	public void SetDynamicCounter(int id, float value)
	{
		Counter counter = _counters[id];
		counter._panel.setCurrentValue(value - counter._minValue);
		if (!counter._isPercent)
		{
			counter._panel.setText(Mathf.RoundToInt(value) + "/" + Mathf.RoundToInt(counter._maxValue));
		}
		counter._panel.Bump();
	}

	// --- Buttons ---

	/// <summary>
	/// Every caller passes false for the flag.
	/// </summary>
	public void DisableAllButtons(object context, bool option)
	{
		_pauseButton.RequestDisableInput(true, context);
		SetControlButtonsInput(true, context);
		_purchaseButton.RequestDisableInput(true, context);
	}

	public void EnableAllButtons(object context)
	{
		_pauseButton.RequestDisableInput(false, context);
		SetControlButtonsInput(false, context);
		_purchaseButton.RequestDisableInput(false, context);
	}

	public void EnableControlButtons(object context)
	{
		SetControlButtonsInput(false, context);
	}

	public void EnablePauseButton(object context)
	{
		_pauseButton.RequestDisableInput(false, context);
	}

	public void DisablePurchaseButton(object context)
	{
		_purchaseButton.RequestDisableInput(true, context);
	}

	// --- Tutorial pointers ---

	public void showTutorialBoost()
	{
		_tutorialBoostPointer.SetActive(true);
	}

	public void hideTutorialBoost()
	{
		_tutorialBoostPointer.SetActive(false);
	}

	public void showTutorialGrassPointer()
	{
		_tutorialGrassPointer.SetActive(true);
	}

	public void hideTutorialGrassPointer()
	{
		_tutorialGrassPointer.SetActive(false);
	}

	/// <summary>
	/// The tutorial toggles flash to make the pointer blink: it shows on the flash beats.
	/// </summary>
	public void showTutorialMowhem(bool flash)
	{
		_tutorialMowhemPointer.SetActive(flash);
	}

	public void hideTutorialMowhem()
	{
		_tutorialMowhemPointer.SetActive(false);
	}

	public void showTutorialPausePointer()
	{
		_tutorialPausePointer.SetActive(true);
	}

	public void hideTutorialPausePointer()
	{
		_tutorialPausePointer.SetActive(false);
	}

	public void showTutorialSteering()
	{
		_tutorialSteeringPointer.SetActive(true);
	}

	// --- Private ---

	private void UpdateCountdown()
	{
		if (_countDown <= 0)
		{
			return;
		}

		_digitTimer += Time.deltaTime;
		if (_digitTimer < COUNTDOWN_TIME_PER_DIGIT)
		{
			return;
		}

		_digitTimer = 0.0f;
		--_countDown;
		if (_countDown > 0)
		{
			_countdownLabel.text = _countDown.ToString();
			PlaySound("Hud_BeepLow");
		}
		else
		{
			_countdownLabel.text = string.Empty;
			PlaySound("Hud_BeepHigh");
		}
	}

	private void SetControlButtonsInput(bool disable, object context)
	{
		foreach (ScreenButton button in _controlButtons)
		{
			button.RequestDisableInput(disable, context);
		}
	}

	/// <summary>
	/// Drops the mission's messages, counters, mow bar amount, goal timer and countdown.
	/// </summary>
	private void ClearMission()
	{
		_messageSlots.Clear();
		foreach (MessageQueue queue in _messageQueues)
		{
			queue._messages.Clear();
		}
		foreach (Screen_HUDInfoPanel panel in _counterPanels)
		{
			panel._pIsEnabled = false;
		}
		_counters.Clear();
		_pMaxGrass = 0f;
		_goalTimerNav.OnMissionFinalized();
		_countDown = 0;
		_countdownLabel.text = string.Empty;
	}
}
