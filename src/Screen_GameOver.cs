/*
 * Drives the mission results screen. During play, gameplay code feeds it goal reports and currency
 * awards. When the screen is shown, OnShowScreen sorts the goals, grants score and XP rewards,
 * saves progress and scores, and then plays the results as a state machine that advances frame by
 * frame. All reward bookkeeping happens up front and is stored per goal slot in GoalRewards.
 * ChangeState starts each DISPLAY_STATE, and UpdateState, called from Update, advances it once its
 * widget tweens go idle. The counter shows a running total that AddScore builds and
 * UpdateScoreCounter pushes, and Reset must run before a mission for AddGoalReport to store
 * anything.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Screen_GameOver : ProjectScreenBase, IPlayerLevelSource {
	#region inner_classes

	/// <summary>
	/// Copy of the fields of one MissionGoal, taken by AddGoalReport; _numStars and _maxStars are
	/// always written as 0 there.
	/// </summary>
	private class GoalReportData {
		public string _goalTitle;
		public bool _isAchieved;
		public float _progress;
		public int _numStars;
		public int _maxStars;
		public bool _requiredForWin;
		public int _score;
		public int _goalId;
		public int _xp;
		public EMissionGoal _type;
		public string _itemIcon;
	}

	/// <summary>
	/// Steps of the results sequence. A won mission starts at STATE_WAITING_SCREEN and a lost one
	/// at STATE_FAIL_INTRO. STATE_GOLDEN_MOWER runs before STATE_HI_SCORE even though it is
	/// declared after it.
	/// </summary>
	public enum DISPLAY_STATE {
		STATE_WAITING_SCREEN,
		STATE_COWBELLS,
		STATE_CASH,
		STATE_SCORE,
		STATE_XP,
		STATE_GOAL_1,
		STATE_GOAL_2,
		STATE_GOAL_3,
		STATE_GOAL_4,
		STATE_HI_SCORE,
		STATE_GOLDEN_MOWER,
		STATE_COMPLETE,
		STATE_FAIL_INTRO,
	}

	/// <summary>
	/// Sub-steps inside one goal slot, walked by UpdateGoal; SUBSTATE_SCORE and SUBSTATE_TROPHY are
	/// also reused by the golden mower state.
	/// </summary>
	public enum DISPLAY_SUBSTATE {
		SUBSTATE_SCORE,
		SUBSTATE_XP,
		SUBSTATE_LEVELUP,
		SUBSTATE_MOWER_UPGRADED,
		SUBSTATE_BOOST_SLOT,
		SUBSTATE_BOOSTER,
		SUBSTATE_COMPLETE,
		SUBSTATE_TROPHY,
	}

	/// <summary>
	/// Widgets for one goal row. goalUIInfo is indexed by sorted goal slot, so its length caps how
	/// many goal reports OnShowScreen will display.
	/// </summary>
	[Serializable]
	public class GoalUIInfo {
		public UILabel label;
		public UISprite goalTypeIcon;
		public UISprite goalIcon;
		public UISprite goalIconOverlay;

		public ScreenObjectTransitionWidget _metPanelWidget;
		public UISprite _tickRef;
		public UISprite _crossRef;
		public BuzzElement _crossBuzz;

		public ScreenObjectTransitionWidget _scoreIconDisplay;
		public UILabel _scoreLabel;

		public ScreenObjectTransitionWidget _xpIconDisplay;
		public UILabel _xpLabel;
	}

	#endregion

	#region editor_fields

	public UISprite 		_tutorialPointer;

	public Color 			colorSuccess;
	public Color 			colorFail;

	public UILabel 			_labelMainGoalProgress;
	public UILabel 			_labelSubGoalProgress;

	public ScreenObjectTransitionWidget _levelUpWidget;
	public ScreenObjectTransitionWidget _boostSlotUpgradeWidget;
	public ScreenObjectTransitionWidget _boostUpgradeWidget;
	public ScreenObjectTransitionWidget _mowerUpgradedWidget;
	public PeriodicGlow _continueButtonGlow;

	public ScreenObjectTransitionWidget _highScoreWidget;

	public UIWidget			_goldenMowerBase;
	public ScreenObjectTransitionWidget _goldenMower;
	public ScreenObjectTransitionWidget _goldenMowerScoreIcon;
	public UILabel _goldenMowerScoreLabel;

	public ScreenObjectTransitionWidget _scoreWidgetCowbell;
	public UILabel _scoreLabelCowbell;
	
	public ScreenObjectTransitionWidget _scoreWidgetCash;
	public UILabel _scoreLabelCash;

	public ScreenObjectTransitionWidget _scoreWidgetScore;
	public UILabel _scoreLabelScore;

	/// <summary>
	/// Each of these is switched back to its "Default" set on every show.
	/// </summary>
	public ScreenObjectTransitionWidget[] _panelWidgets;

	public MirevexNGUILocalize	_titleLocalise;
	public UILabel			_subTitle;
	public UISprite 		_scoreFlash;
	public UITexture		_facebookIcon;

	public UIWidget			_facebookNotSignedInContent;
	public UIWidget 		_facebookSignedInContent;

	public Leaderboard		_leaderboardRef;

	public UIWidget 		_failedSpiltMilk;
	public GameObject 	 	_failedElementsRoot;
	public UILabel 			_failedObjectiveLabel;
	public UISprite			_failedObjectiveSprite;
	public BuzzElement		_failedBuzz;

	public ScoreCounter		_scoreCounter;

	public UIGrid 			_progressionButtonGrid;
	public UIButton			_continueButton;
	public UIButton			_replayButton;
	public UIButton			_extraTimeButton;
	public UIButton			_extraGrassButton;
	public UIButton			_extraScoreButton;
	public UIButton			_skipButton;

	/// <summary>
	/// One entry per goal slot; slot order is main goals first, then sub goals.
	/// </summary>
	public GoalUIInfo[] 	goalUIInfo;

	/// <summary>
	/// Sprite names returned by ResolveGoalIcon. GOALICON_USE_ITEM also turns on the overlay sprite
	/// that carries the goal's own item icon.
	/// </summary>
	public const string		GOALICON_COLLECT_COWBELLS			= "Goal_CollectCowbells";
	public const string		GOALICON_DESTRUCTION 				= "Goal_Destruction";
	public const string 	GOALICON_MOWGRASS 					= "Goal_MowGrass";
	public const string 	GOALICON_SEARCH 					= "Goal_Search";
	public const string 	GOALICON_SKILL 						= "Goal_Skill";
	public const string 	GOALICON_TRIGGER 					= "Goal_Trigger";
	public const string 	GOALICON_USE_ITEM 					= "Goal_UseItemBG";
	public const string 	GOALICON_COMBO 						= "Goal_Combo";

	public Texture2D 		defaultPlayerIcon;

	public FacebookInviteButton _inviteButton;

	public UISprite 		_leaderboardLoadingWidget;


	public UILabel 			_hiScore;

	public UIButton 		_googleAchievementsButton;
	public UIButton _googleLeaderboardsButton;
	public UIButton _gameCenterAchievementsButton;
	public UIButton _gameCenterLeaderboardsButton;
	public UISprite 	 	_scrollBarBG;
	public UISprite 		_scrollBar;
	public UIDragObject	_dragRef;
	
	public const string		LOCALIZE_WIN 			= "Results.TitleWin";
	public const string		LOCALIZE_FAIL 			= "Results.TitleFail";

	#endregion

	#region private_fields

	/// <summary>
	/// Set in OnRegisterScreen and cleared in OnDestroy, so _pInstance is null before registration
	/// and after destruction.
	/// </summary>
	private static Screen_GameOver _instance = null;

	/// <summary>
	/// Largest drag offset of the leaderboard list, computed in finishSetup; Update clamps the drag
	/// position to the range 0 to _maxScrollY.
	/// </summary>
	private float 				_maxScrollY;
	/// <summary>
	/// Scroll bar y range, set in setupHighScorePanel, that the drag offset is mapped onto.
	/// </summary>
	private float 				_sbMin;
	private float 				_sbMax;
	private DISPLAY_STATE 		_currentState;
	private DISPLAY_SUBSTATE 	_currentSubState;

	/** The subtitle for the game over screen. */
	private static string _subtitle;

	/** Reports about each goal. */
	private static List<GoalReportData> _goalReportData;
	/// <summary>
	/// Goal reports keyed by display slot, with main goals at 0 and upwards and sub goals after
	/// them; StartStateGoal treats a missing key as an empty slot.
	/// </summary>
	private Dictionary<int, GoalReportData> _sortedData = new Dictionary<int, GoalReportData>();
	
	/// <summary>
	/// True while a cowbell, cash or score widget is tweening in. Both the end of the in tween and
	/// the end of the out tween leave the widget IDLE, and this flag tells them apart.
	/// </summary>
	private bool _tweeningElementIn;

	/// <summary>
	/// Accumulated from the currency award events whenever they fire; zeroed once shown by the
	/// cowbell or cash state, or by ResetScores.
	/// </summary>
	private int _cowbellsCollected;
	private int _cashCollected;
	private int _scoreCollected;
	/// <summary>
	/// Seconds left on the score flash; Update counts it down and derives the flash alpha from it.
	/// </summary>
	private float _scoreFlashTime;
	
	/// <summary>
	/// Two-phase flags for the goal sub-steps: set when a widget is sent in, cleared when the same
	/// widget is sent out.
	/// </summary>
	private bool _tweeningObjectiveScore;
	private bool _tweeningObjectiveXP;
	private bool _tweeningLevelUp;
	private bool _tweeningBoostSlot;
	private bool _tweeningBoost;
	private bool _tweeningMowerUpgraded;
	private bool _tweeningGoldenMowerScore;

	/// <summary>
	/// Score added so far during the sequence; the counter only shows it after UpdateScoreCounter.
	/// </summary>
	private int _currentScoreRunningTotal;

	private bool _missionWon;

	/// <summary>
	/// Reset on every show; CheckUndoTutorialProgress only steps the tutorial level back while it
	/// is true.
	/// </summary>
	private bool _hasAdvancedTutorial;

	
	private const float	FLASH_TWEEN_DUR 				= 0.2f;

	
	private const string SOUND_RESULT_CASH 				= "Hud_PickupPremiumCurrency";
	private const string SOUND_RESULT_COWBELL 			= "Hud_PickupGameCurrency";
	private const string SOUND_RESULT_XP				= "Hud_ResultXP";
	private const string SOUND_RESULT_SCORE				= "Hud_ResultScore";
	private const string SOUND_RESULT_HISCORE			= "Hud_ResultHighScore";
	private const string SOUND_RESULT_CROSS				= "Hud_ResultCross";
	private const string SOUND_RESULT_TICK				= "Hud_ResultTick";
	private const string SOUND_RESULT_TROPHY			= "Hud_ResultTrophy";

	/// <summary>
	/// Set when a login exists at show time or succeeds later; Update keeps it until it can show
	/// the leaderboard once.
	/// </summary>
	private bool 		 _isWantLeaderboard;

	private const string PROFILE_PICTURE_TYPE = "square";

	/// <summary>
	/// Per-slot outcome computed in OnShowScreen, indexed like _sortedData and sized to the number
	/// of goals shown; unachieved goals keep a default entry.
	/// </summary>
	private GoalRewards[] _goalRewards;
	/// <summary>
	/// Keeps the boost unlock handlers from being attached again on later shows of the same
	/// instance.
	/// </summary>
	private bool _isBoostCallbacksAdded;
	/// <summary>
	/// Holds a slot index only while playerGainXP runs in OnShowScreen, so unlock callbacks raised
	/// in that window are credited to that goal; null at all other times.
	/// </summary>
	private int? _cachedGoalIndex;
	/// <summary>
	/// Level and XP that the resource bar sees through IPlayerLevelSource while this screen is its
	/// override. They start at the pre-reward values and are stepped forward per goal in
	/// UpdateGoal.
	/// </summary>
	private int _cachedPlayerLevel;
	private int _cachedPlayerXP;

	/// <summary>
	/// Number of consecutive share declines after which OnContinuePressed stops offering Share,
	/// unless a trophy or high score was earned.
	/// </summary>
	private const int MAX_NO_SHARE_ACTION_COUNT = 2;

	/// <summary>
	/// Static, so the count carries across shows and instances; OnShareAction and login status
	/// changes reset it.
	/// </summary>
	private static int _noShareActionCounter = 0;
	/// <summary>
	/// Static guard so the login status subscription in Awake is added once, not once per instance.
	/// </summary>
	private static bool _isDoneStaticInit = false;

	private int _totalScore;
	/// <summary>
	/// Top saved score read before this mission's score is saved; StartStateHighScore compares a
	/// second read against it.
	/// </summary>
	private int _oldScore;
	/// <summary>
	/// Times shown since OnLevelStart. Any show after the first sets _wantSkip, so a repeat showing
	/// skips the animation.
	/// </summary>
	private static int _showScreenCount;

	/// <summary>
	/// True only if every shown goal was achieved; drives the trophy, its score and
	/// _pIsTrophyAchieved.
	/// </summary>
	private bool _achievedGoldenMower;
	private int _goldenMowerScore;

	/// <summary>
	/// When set, each state's Start method takes its shortcut and chains straight to the next
	/// state. It is set at show time for repeat showings, or by OnSkipPressed.
	/// </summary>
	private bool _wantSkip;

	/// <summary>
	/// While true, every button handler on this screen returns at once and Update keeps the loading
	/// spinner turning.
	/// </summary>
	private bool _isWaitingForLogin = false;

	#endregion

	#region properties

	/// <summary>
	/// Lets the resource bar show this screen's cached level and XP instead of the live progression
	/// values while the override is set.
	/// </summary>
	int IPlayerLevelSource._pPlayerLevel
	{
		get
		{
			return this._cachedPlayerLevel;
		}
	}

	int IPlayerLevelSource._pPlayerXP
	{
		get
		{
			return this._cachedPlayerXP;
		}
	}

	/// <summary>
	/// Null until OnRegisterScreen runs and again after OnDestroy.
	/// </summary>
	public static Screen_GameOver _pInstance
	{ 
		get
		{
			return _instance;
		}
	}

	/// <summary>
	/// Write-only; OnShowScreen copies the value into the subtitle label.
	/// </summary>
	public static string Subtitle
	{
		set
		{
			_subtitle = value;
		}
	}

	/** Is the high score achieved for this level? */
	public static bool _pIsHighScoreAchieved { get; private set; }

	/** Is the trophy achieved for this level? */
	public static bool _pIsTrophyAchieved { get; private set; }

	#endregion

	#region public_methods

	/** Adds a goal report to a static variable. */
	public static void AddGoalReport(ref MissionGoal goal)
	{
		// Reports are dropped silently until Reset has created the list.
		if (_goalReportData == null)
		{
			return;
		}

		if (goal == null)
		{
			return;
		}

		if (goal._pIsShowResult == false)
		{
			// Do not show this goal in output, just hide it in the array
			return;
		}

		// Generate a goal report
		GoalReportData report = new GoalReportData();
		report._goalTitle = goal.GetResultText();
		report._isAchieved = goal._pIsAchieved;
		report._progress = goal._pCurrentProgress;
		// No stars for now
		report._numStars = 0;
		report._maxStars = 0;
		report._requiredForWin = goal._pIsRequiredForWin;
		report._score = goal._pScore;
		report._goalId = goal._pUid;
		report._xp = goal._pXpWorth;
		report._type = goal._pType;

		// An explicit GUI icon name always wins. Otherwise Boost goals pick an icon by boost type,
		// Points, Time and Destroy use fixed sprites, and any other type leaves _itemIcon null.
		if (goal._pGuiIconName == null)
		{
			if (goal._pType == EMissionGoal.Boost)
			{
				// Get boost icon
				MissionGoal_Boost missionBoost = (MissionGoal_Boost)goal;
				string boostIcon = null;
				// A boost type not listed here leaves boostIcon null.
				switch (missionBoost._pBoostType)
				{
					case GameDefines.EBoostType.BAR_HEALTH:
						boostIcon = "boostIcons_Health";
						break;
					case GameDefines.EBoostType.DAMAGE:
						boostIcon = "boostIcons_DamageBlast";
						break;
					case GameDefines.EBoostType.MAGNET:
						boostIcon = "boostIcons_Magnet";
						break;
					case GameDefines.EBoostType.RADIUS:
						boostIcon = "boostIcons_MowingBoost";
						break;
					case GameDefines.EBoostType.REVERSE_TIME:
						boostIcon = "boostIcons_TimeLapse";
						break;
					case GameDefines.EBoostType.SHIELD_MOWER:
						boostIcon = "boostIcons_Shield";
						break;
					case GameDefines.EBoostType.SPEED:
						boostIcon = "boostIcons_Speed";
						break;
					case GameDefines.EBoostType.TAIL:
						boostIcon = "boostIcons_TailBoost";
						break;
					case GameDefines.EBoostType.TIGHT_TURN:
						boostIcon = "boostIcons_Maneuver";
						break;
					case GameDefines.EBoostType.POWER_PLAY:
						boostIcon = "BoostPanelIcon";
						break;
				}
				report._itemIcon = boostIcon;
			}
			else if (goal._pType == EMissionGoal.Points)
			{
				report._itemIcon = "score_leaderboardIcon";
			}
			else if (goal._pType == EMissionGoal.Time)
			{
				report._itemIcon = "boostIcons_TimeLapse";
			}
			else if (goal._pType == EMissionGoal.Destroy)
			{
				report._itemIcon = "boostIcons_DamageBlast";
			}
		}
		else
		{
			report._itemIcon = goal._pGuiIconName;
		}

		// Store report
		_goalReportData.Add(report);
	}

	/** Resets the report data, to prepare for a new mission. */
	public static void Reset()
	{
		// Create a new list
		_goalReportData = new List<GoalReportData>();
	}

	#endregion

	#region screen_callbacks

	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		_instance = this;

		// These handlers stay subscribed, so amounts add up whenever the events fire during play.
		// StartStateCowbells and StartStateCash consume the totals, and ResetScores clears them on
		// exit.
		GameplayEvents._pGameCurrencyAwarded._pCallbacks += delegate(int amount)
		{
			this._cowbellsCollected += amount;
		};
		GameplayEvents._pPremiumCurrencyAwarded._pCallbacks += delegate(int amount)
		{
			this._cashCollected += amount;
		};

		// Gives AddGoalReport a list even before any mission has called Reset.
		Reset();
	}

	protected override void Update()
	{
		base.Update();

		// The state machine advances before the leaderboard and scroll handling each frame.
		UpdateState();

		refreshGameServicesButtons();

		bool isWaitingOnLoadingIcon = this._isWaitingForLogin;

		// The leaderboard is shown only once the database is logged in and ready and the sequence
		// has reached STATE_COMPLETE. Until then the spinner stays up and dragging is disabled.
		if (_isWantLeaderboard)
		{
			if (DatabaseManager.Instance != null && DatabaseManager.Instance._pIsLoggedInAndReady && _currentState == DISPLAY_STATE.STATE_COMPLETE)
			{
				_isWantLeaderboard = false;
				_leaderboardRef.OnShow();
			}
			else
			{
				isWaitingOnLoadingIcon = true;
				_dragRef.enabled = false;
			}
		}

		if (isWaitingOnLoadingIcon)
		{
			_leaderboardLoadingWidget.enabled = true;
			Vector3 angles = _leaderboardLoadingWidget.transform.eulerAngles;
			// Turns the loading icon at 90 degrees per second of RealTime.deltaTime.
			angles.z += 90f * RealTime.deltaTime;
			_leaderboardLoadingWidget.transform.eulerAngles = angles;
		}
		else
		{
			_leaderboardLoadingWidget.enabled = false;
			_dragRef.enabled = true;
		}

		if (!isWaitingOnLoadingIcon)
		{
			// Clamps the drag offset to 0.._maxScrollY and cancels drag movement at either end.
			// The scroll bar's y is then set to the negated MathHelper.Lerp of the offset between
			// the ranges 0.._maxScrollY and _sbMin.._sbMax.
			Vector3 pos = _dragRef.transform.localPosition;
			if (_dragRef.enabled)
			{
				if (pos.y <= 0)
				{
					pos.y = 0;
					_dragRef.CancelMovement();
				}
				else if (pos.y >= _maxScrollY)
				{
					pos.y = _maxScrollY;
					_dragRef.CancelMovement();
				}

				_dragRef.transform.localPosition = pos;

				Vector3 sbPos = _scrollBar.transform.localPosition;
				sbPos.y = -MathHelper.Lerp(0, _sbMin, _maxScrollY, _sbMax, pos.y);
				_scrollBar.transform.localPosition = sbPos;
			}	
		}

		// The flash fades linearly: with 0.1 s of the 0.2 s FLASH_TWEEN_DUR left, alpha is 0.1 /
		// 0.2 = 0.5.
		if (this._scoreFlashTime > 0f)
		{
			this._scoreFlashTime -= RealTime.deltaTime;
			this._scoreFlash.alpha = this._scoreFlashTime / FLASH_TWEEN_DUR;
		}
		else
		{
			this._scoreFlash.alpha = 0f;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Guarded by a static flag, so the counter reset is registered only once even if the
		// screen is created again.
		if (!_isDoneStaticInit)
		{
			DatabaseManager._pOnLoginStatusChanged += delegate(DatabaseManager.ELoginStatusChange change, DatabaseManager.LoginResponseData data)
			{
				ResetShareActionCounter();
			};
			_isDoneStaticInit = true;
		}
	}

	private void OnDestroy()
	{
		_instance = null;
	}

	/** 
	 * Called when the game has started. 
	 * This is used for static setup purposes. 
	 **/
	public void OnLevelStart()
	{
		// Resetting the count makes the next show play the full animated sequence instead of
		// skipping.
		_showScreenCount = 0;
	}

	protected override void OnShowScreen()
	{
		base.OnShowScreen();

		SoundManager.SetPitchMusic(1f);

		// Puts the leaderboard list at its top and sizes the scroll range from the row count
		// before anything else happens on show.
		setupHighScorePanel();
		finishSetup(_leaderboardRef._rows.Length);

		_isWaitingForLogin = false;

		_tutorialPointer.enabled = false;

		// Whether or not to automatically skip the play portion of this screen
		// Deal with this earlier since we may need to enable/disable buttons based on this value
		_wantSkip = (_showScreenCount > 0);

		// Also runs every frame from Update, so the buttons follow sign-in changes.
		refreshGameServicesButtons();

		playerProgressionFacade playerProgression = playerProgressionFacade.Instance;
		MissionSession session = MissionManager._pInstance._pCurrentSession;

		// Read once per show; every later win or lose branch in the sequence uses this value.
		_missionWon = session._pHasWon;

		if (Facades<TrackingFacade>.Instance != null)
		{
			Dictionary<string, string> paramsDict = new Dictionary<string, string>();
			paramsDict.Add("Level", GameDefines.GlobalDefines._pCurrentMissionIndex.ToString());
			if (_missionWon)
			{
				Facades<TrackingFacade>.Instance.LogParameterMetric("Levels Success", paramsDict);
			}
			else
			{
				Facades<TrackingFacade>.Instance.LogParameterMetric("Levels Failed", paramsDict);
			}
		}
		
		// Disable both when we just need one
		if (_goldenMowerBase != null)
		{
			_goldenMowerBase.gameObject.SetActive(_missionWon);
		}
		
		if (_failedSpiltMilk != null)
		{
			_failedSpiltMilk.gameObject.SetActive(!_missionWon);
		}
		
		if (_missionWon)
		{
			_titleLocalise.key = LOCALIZE_WIN;
		}
		else
		{
			_titleLocalise.key = LOCALIZE_FAIL;
		}
		
		_titleLocalise.AssignTextFromKey();

		// The counter restarts at zero and the running total is rebuilt as states call AddScore.
		_currentScoreRunningTotal = 0;
		// The combo score from play, rounded; StartStateScore shows it and adds it to the total.
		_scoreCollected = Mathf.RoundToInt(ManagerPoints._pInstance._pTotalComboScore);

		_subTitle.text = _subtitle;
		_scoreCounter.SetScore(0, 0f, true);

		String defaultSet = "Default";
		// Panels and score widgets return to their tween-in start pose, so a repeat show starts
		// hidden.
		int panelCount = _panelWidgets.Length;
		for (int i = 0; i < panelCount; i++)
		{
			_panelWidgets[i].TryChangeSet(defaultSet);
		}

		_scoreWidgetCowbell.TryChangeSet(defaultSet);
		_scoreWidgetCowbell.SetToTweenInStartPos();
		_scoreWidgetCowbell.SetToTweenInStartColor();
		_scoreWidgetCowbell.SetToTweenInStartScale();
		
		_scoreWidgetCash.TryChangeSet(defaultSet);
		_scoreWidgetCash.SetToTweenInStartPos();
		_scoreWidgetCash.SetToTweenInStartColor();
		_scoreWidgetCash.SetToTweenInStartScale();
		
		_scoreWidgetScore.TryChangeSet(defaultSet);
		_scoreWidgetScore.SetToTweenInStartPos();
		_scoreWidgetScore.SetToTweenInStartColor();
		_scoreWidgetScore.SetToTweenInStartScale();

		_levelUpWidget.SetToTweenInStartPos();
		_boostSlotUpgradeWidget.SetToTweenInStartPos();
		_boostUpgradeWidget.SetToTweenInStartPos();
		_mowerUpgradedWidget.SetToTweenInStartPos();

		_highScoreWidget.SetToTweenInStartColor();
		_highScoreWidget.SetToTweenInStartScale();

		_goldenMower.SetToTweenInStartColor();
		_goldenMower.SetToTweenInStartScale();
		
		if (_goldenMowerScoreIcon != null)
		{
			_goldenMowerScoreIcon.SetStateConsideredTweenedIn(false);
			_goldenMowerScoreIcon.SetToTweenInStartColor();
			_goldenMowerScoreIcon.SetToTweenInStartPos();
			_goldenMowerScoreIcon.SetToTweenInStartScale();
		}

		// Reports beyond the number of goal rows are logged and dropped; all later loops use the
		// clamped count.
		int numGoalsToShow = _goalReportData.Count;
		int numGoalsMax = goalUIInfo != null ? goalUIInfo.Length : 0;
		if (numGoalsToShow > numGoalsMax)
		{
			Debug.LogError("[Screen_GameOver] Attempted to show " + numGoalsToShow + ", but max is " + numGoalsMax, this.gameObject);
			numGoalsToShow = numGoalsMax;
		}

		// Main goals are counted first because sub goals take the display slots after them.
		int numMainGoals = 0;
		int numSubGoals = 0;
		for (int i = 0; i < numGoalsToShow; i++)
		{
			if (_goalReportData[i] == null)
				continue;

			if (_goalReportData[i]._requiredForWin == true)
				++numMainGoals;
			else
				++numSubGoals;
		}

		int mainGoalCtr = 0;
		int achievedMainGoalCtr = 0;
		// Sub goals start after the main ones. Example: reports [sub, main, sub] give numMainGoals
		// 1, so the main goal takes slot 0 and the sub goals take slots 1 and 2.
		int subGoalCtr = 0 + numMainGoals;
		int achievedSubGoalCtr = 0;

		// Clean the dictionary
		_sortedData.Clear();
		_goalRewards = new GoalRewards[numGoalsToShow];

		// Determine if we achieved the golden mower for this mission
		_achievedGoldenMower = true;
		
		// The unlock handlers only record something while _cachedGoalIndex is set during the XP
		// grant below.
		if (!_isBoostCallbacksAdded)
		{
			Screen_BoostSelect.Instance._pOnBoostSlotUnlocked += this.OnBoostSlotUnlocked;
			ManagerBoost._pInstance._pOnBoostUnlocked += this.OnBoostUnlocked;
			this._isBoostCallbacksAdded = true;
		}

		// Level and XP are frozen before any XP is granted, and the resource bar switches to this
		// screen as its source. It therefore shows the starting values until each goal's XP step
		// plays.
		if (_missionWon && playerProgression != null)
		{
			this._cachedPlayerLevel = playerProgression._pPlayerLevel;
			this._cachedPlayerXP = playerProgression._pPlayerXP;
			Screen_ResourceBar.Instance._pPlayerLevelSourceOverride = this;
		}

		// Each report lands in its sorted slot. One unachieved goal clears _achievedGoldenMower,
		// so with no goals shown it stays true.
		for (int i = 0; i < numGoalsToShow; i++)
		{
			bool result = _goalReportData[i]._isAchieved;
			bool mainGoal = _goalReportData[i]._requiredForWin;

			int sortedIndex;
			if (mainGoal)
				sortedIndex = mainGoalCtr++;
			else
				sortedIndex = subGoalCtr++;

			_sortedData[sortedIndex] = _goalReportData[i];
			
			// Check for goal achieved
			if (result)
			{
				// Tracking uses the report's list index i, not its sorted slot.
				if (Facades<TrackingFacade>.Instance != null)
				{
					Dictionary<string, string> paramsDict = new Dictionary<string, string>();
					paramsDict.Add("Mission", "Mission " + i);
					Facades<TrackingFacade>.Instance.LogParameterMetric("Results: Level " + GameDefines.GlobalDefines._pCurrentMissionIndex.ToString(), paramsDict);

					Dictionary<string, string> paramsDict2 = new Dictionary<string, string>();
					paramsDict2.Add("Level", GameDefines.GlobalDefines._pCurrentMissionIndex.ToString());
					Facades<TrackingFacade>.Instance.LogParameterMetric("Results: Mission " + i, paramsDict2);
				}
				
				if (mainGoal)
				{
					++achievedMainGoalCtr;
				}
				else
				{
					++achievedSubGoalCtr;
				}

				//score
				//xp is rewarded only if mission is won
				//mower upgrade is <same method as boost upgrade just different cost amount>
				//boost slot upgraded - same as boost upgrade

				this._goalRewards[sortedIndex]._scoreRewarded = _goalReportData[i]._score;
				// With the score game changer active, the reward is scaled by 1.25 and rounded:
				// 200 becomes 250.
				if (GameChangers._pGameChangerScore == true)
				{
					this._goalRewards[sortedIndex]._scoreRewarded = (int)Mathf.Round((float)this._goalRewards[sortedIndex]._scoreRewarded * 1.25f);
				}

				// XP is granted only for a won mission, and only once per goal id and type as
				// tracked by GetRewarded and SetRewarded. Replaying a won mission therefore still
				// gives score but no repeat XP.
				if (this._missionWon && playerProgression != null
					&& playerProgression.GetRewarded(_goalReportData[i]._goalId, _goalReportData[i]._type) == false)
				{
					this._goalRewards[sortedIndex]._xpRewarded = _goalReportData[i]._xp;
					
					// _cachedGoalIndex brackets playerGainXP, so boost slot and boost unlock
					// callbacks raised during it mark this slot's rewards.
					_cachedGoalIndex = sortedIndex;
					this._goalRewards[sortedIndex]._didLevelUp = playerProgression.playerGainXP(_goalReportData[i]._xp);
					_cachedGoalIndex = null;
					
					// Level and XP after this goal's grant, applied to the resource bar when the
					// goal's XP sub-step finishes.
					this._goalRewards[sortedIndex]._cachedPlayerLevel = playerProgression._pPlayerLevel;
					this._goalRewards[sortedIndex]._cachedPlayerXP = playerProgression._pPlayerXP;
					
					playerProgression.SetRewarded(_goalReportData[i]._goalId, _goalReportData[i]._type);
				}
			}
			else
			{
				this._achievedGoldenMower = false;
			}

			goalUIInfo[sortedIndex].label.text = _goalReportData[i]._goalTitle;
			// The label colour follows the achieved flag, using colorSuccess or colorFail.
			goalUIInfo[sortedIndex].label.color = (_goalReportData[i]._isAchieved == true) ? colorSuccess : colorFail;

			String goalIconName = ResolveGoalIcon(_goalReportData[i]);

			goalUIInfo[sortedIndex].goalIcon.spriteName = goalIconName;
			
			// The overlay is shown only for the generic use-item icon and carries the report's
			// item icon on top of it.
			bool showIconOverlay = (goalIconName == GOALICON_USE_ITEM);
			goalUIInfo[sortedIndex].goalIconOverlay.enabled = showIconOverlay;
			if (showIconOverlay)
			{
				goalUIInfo[sortedIndex].goalIconOverlay.spriteName = _goalReportData[i]._itemIcon;
			}

			// Collect and Destroy goals replace the goal icon with the report's item icon. The
			// overlay decision above was made from the generic name, so it is unaffected.
			if (_goalReportData[i]._type == EMissionGoal.Collect || _goalReportData[i]._type == EMissionGoal.Destroy)
			{
				goalUIInfo[sortedIndex].goalIcon.spriteName = _goalReportData[i]._itemIcon;
			}
			
			// Goal row widgets are put back to their hidden start state so StartStateGoal can
			// tween them in.
			goalUIInfo[sortedIndex]._metPanelWidget.SetStateConsideredTweenedIn(false);
			goalUIInfo[sortedIndex]._metPanelWidget.SetToTweenInStartScale();
			
			goalUIInfo[sortedIndex]._scoreIconDisplay.SetStateConsideredTweenedIn(false);
			goalUIInfo[sortedIndex]._scoreIconDisplay.SetToTweenInStartColor();
			goalUIInfo[sortedIndex]._scoreIconDisplay.SetToTweenInStartPos();
			goalUIInfo[sortedIndex]._scoreIconDisplay.SetToTweenInStartScale();
			
			goalUIInfo[sortedIndex]._xpIconDisplay.SetStateConsideredTweenedIn(false);
			goalUIInfo[sortedIndex]._xpIconDisplay.SetToTweenInStartColor();
			goalUIInfo[sortedIndex]._xpIconDisplay.SetToTweenInStartPos();
			goalUIInfo[sortedIndex]._xpIconDisplay.SetToTweenInStartScale();

			// The fail panel describes a main goal; with several main goals, the last one in
			// report order wins.
			if (mainGoal)
			{
				_failedObjectiveLabel.text = _goalReportData[i]._goalTitle;
				_failedObjectiveSprite.spriteName = goalIconName;
			}
		}

		_pIsTrophyAchieved = _achievedGoldenMower;

		if (_achievedGoldenMower)
		{
			if (Facades<TrackingFacade>.Instance != null)
			{
				Dictionary<string, string> paramsDict = new Dictionary<string, string>();
				paramsDict.Add("Level", GameDefines.GlobalDefines._pCurrentMissionIndex.ToString());
				Facades<TrackingFacade>.Instance.LogParameterMetric("Results: Trophy", paramsDict);
			}
			
			// Add score
			int trophyPoints = session._pMissionDef._pTrophyPointsWorth;
			// Trophy points go into ManagerPoints first; the resulting trophy score is what the
			// golden mower state adds later.
			ManagerPoints._pInstance.ScoreTrophyAchieved(trophyPoints);
			
			_goldenMowerScore = Mathf.RoundToInt(ManagerPoints._pInstance._pTrophyScore);
		}

		int hiScore;
		string hiScorePlayerID;
		// _oldScore is read before SaveScore below writes this mission's total. A negative stored
		// value displays as 0.
		WebDemo.GetTopSavedScore(out hiScore, out hiScorePlayerID);
		_hiScore.text = Mathf.Max(hiScore, 0).ToString();
		_oldScore = hiScore;

		_labelMainGoalProgress.text = achievedMainGoalCtr + "/" + numMainGoals;
		_labelSubGoalProgress.text = achievedSubGoalCtr + "/" + numSubGoals;

		// Only one of the two login contents is active at a time.
		bool isLoggedIn = (DatabaseManager.Instance != null && DatabaseManager.Instance._pIsLoggedInAndReady);
		_facebookNotSignedInContent.gameObject.SetActive(!isLoggedIn);
		_facebookSignedInContent.gameObject.SetActive(isLoggedIn);

		if (_inviteButton != null)
		{
			_inviteButton.gameObject.SetActive(isLoggedIn);
			_inviteButton.RefreshReward();
		}

		if (isLoggedIn)
		{
			FacebookFacade fbFacade = Facades<FacebookFacade>.Instance;
			fbFacade.GetProfilePic(PROFILE_PICTURE_TYPE, delegate(Texture2D texture) 
			{
				_facebookIcon.mainTexture = texture;
			}
			, delegate(float progress)
			{
				return true;
			}
			);
			
			// The list is cleared now and filled when Update calls OnShow.
			_isWantLeaderboard = true;
			_leaderboardRef.clearRows();
		}
		else
		{
			_isWantLeaderboard = false;
			_facebookIcon.mainTexture = defaultPlayerIcon;
		}

		// A repeat show hides every button until the chain of skipped states reaches
		// STATE_COMPLETE and shows the complete buttons; a first show offers Skip instead.
		if (this._wantSkip)
		{
			this.HideSkipButton();
			this.HideCompleteButtons();
		}
		else
		{
			this.ShowSkipButton();
		}

		_hasAdvancedTutorial = false;
		
		bool needDBSave = false;
		
		if(GameServicesFacade_OURMOW.Instance != null)
		{
			// The level result is saved to the game services and to progression before any
			// animation plays.
			GameServicesFacade_OURMOW.Instance.saveLevel(GameDefines.GlobalDefines._pCurrentMissionIndex,(int)ManagerPoints._pInstance._pTotalMissionScore,_missionWon,_achievedGoldenMower);
		}
		
		this._totalScore = (int)ManagerPoints._pInstance._pTotalMissionScore;
		
		if(playerProgression != null)
		{
			playerProgression.SaveCurrentMission(_achievedGoldenMower);
			if(needDBSave)
			{
				playerProgression.SaveAllMissionDataOnline(null);
			}
		}
		
		if(_missionWon)
		{
			// Only a won mission's total is saved as a score.
			WebDemo.SaveScore(this._totalScore, WebDemo._pDefaultPlayerName);
		}
		
		// A win waits for the screen transition; a loss starts at the fail intro.
		if (_missionWon == true)
		{
			PlaySound("Hud_Success");
			ChangeState(DISPLAY_STATE.STATE_WAITING_SCREEN);
		}
		else
		{
			PlaySound("Hud_Failure");
			ChangeState(DISPLAY_STATE.STATE_FAIL_INTRO);
		}

		++_showScreenCount;
	}

	private void refreshGameServicesButtons()
	{
		// Work out what amount of social network button we need
		bool isGameCenter = (GameServicesFacade.Instance != null && GameServicesFacade.Instance._pIsSignedIn);
		
		// The Google buttons are always hidden here; the Game Center pair follows the sign-in
		// state.
		setBtnVisible(_googleAchievementsButton,false);
		setBtnVisible(_googleLeaderboardsButton,false);
		setBtnVisible(_gameCenterAchievementsButton,isGameCenter);
		setBtnVisible(_gameCenterLeaderboardsButton,isGameCenter);
	}
	
	void saveToDBComplete()
	{
		Debug.LogError("DATA SAVED TO DB <> " + _totalScore);
	}
	
	private void setBtnVisible(UIButton btnObject, bool isEnabled)
	{
		// SetActive is skipped when the hierarchy state already matches, and a null button is
		// ignored.
		if(btnObject == null || btnObject.gameObject.activeInHierarchy == isEnabled)
            return;
        
        btnObject.gameObject.SetActive(isEnabled);
	}

	public void OnSignInPressed()
	{
		// Every handler on this screen returns early while a login is in progress.
		if (_isWaitingForLogin)
			return;

		GameServicesFacade.Instance.signIn();
	}
	
	public void OnLeaderboardServicePressed()
	{
		if (_isWaitingForLogin)
			return;

		GameServicesFacade_OURMOW.Instance.showLeaderboardUI(GameDefines.GlobalDefines._pCurrentMissionIndex);
	}
	
	public void OnAchievementsServicePressed()
	{
		if (_isWaitingForLogin)
			return;

		GameServicesFacade.Instance.showAchievementUI();
	}

	protected override void OnExitScreen()
	{
		base.OnExitScreen();

		// Hands the resource bar back its normal level source in case the sequence was left before
		// STATE_COMPLETE.
		Screen_ResourceBar.Instance._pPlayerLevelSourceOverride = null;

		ResetScores();

		// The interstitial is shown only after tutorial level 3, and only where the ad facade
		// supports it.
		if (AdFacade.Instance != null && AdFacade.Instance._pDoesSupportInterstitial && playerProgressionFacade.Instance._pTutorialLevel > 3)
		{
			AdFacade.Instance.showInterstitial("PostResutls");
		}
	}

	#endregion

	#region private_methods

	public void FlashScore() 
	{
		this._scoreFlashTime = FLASH_TWEEN_DUR;
	}

	private string ResolveGoalIcon(GoalReportData data)
	{
		// Simplified, e.g all boosters refer to a "use item" icon, because the icon representing boosters would be too obscure
		switch (data._type)
		{
			case EMissionGoal.Boost:
				return GOALICON_USE_ITEM;
			case EMissionGoal.Collect:
				return GOALICON_COLLECT_COWBELLS;
			case EMissionGoal.Combo:
				return GOALICON_COMBO;
			case EMissionGoal.Destroy:
				return GOALICON_DESTRUCTION;
			case EMissionGoal.Exit:
				return GOALICON_USE_ITEM;
			case EMissionGoal.Health:
				return GOALICON_SKILL;
			case EMissionGoal.Mow:
				return GOALICON_MOWGRASS;
			case EMissionGoal.Points:
				return GOALICON_USE_ITEM;
			case EMissionGoal.Time:
				return GOALICON_USE_ITEM;
		}
		// Types not listed return null, which leaves the goal icon's sprite name null.
		return null;
	}

	private void ChangeState(DISPLAY_STATE newState)
	{
		// The state is set first, then its Start method runs, and that method may call ChangeState
		// again. In skip mode everything after the waiting state therefore chains through to
		// STATE_COMPLETE within one call.
		_currentState = newState;

		switch (_currentState)
		{
			case DISPLAY_STATE.STATE_WAITING_SCREEN:
				StartStateWaitingScreen();
				break;
			case DISPLAY_STATE.STATE_COWBELLS:
				StartStateCowbells();
				break;
			case DISPLAY_STATE.STATE_CASH:
				StartStateCash();
				break;
			case DISPLAY_STATE.STATE_SCORE:
				StartStateScore();
				break;
			case DISPLAY_STATE.STATE_XP:
				StartStateXP();
				break;
			// Goal states pass their slot index and the state to move to next; the fourth goes to
			// the golden mower, which then leads to the high score state.
			case DISPLAY_STATE.STATE_GOAL_1:
				StartStateGoal(0, DISPLAY_STATE.STATE_GOAL_2);
				break;
			case DISPLAY_STATE.STATE_GOAL_2:
				StartStateGoal(1, DISPLAY_STATE.STATE_GOAL_3);
				break;
			case DISPLAY_STATE.STATE_GOAL_3:
				StartStateGoal(2, DISPLAY_STATE.STATE_GOAL_4);
				break;
			case DISPLAY_STATE.STATE_GOAL_4:
				StartStateGoal(3, DISPLAY_STATE.STATE_GOLDEN_MOWER);
				break;
			case DISPLAY_STATE.STATE_GOLDEN_MOWER:
				StartStateGoldenMower();
				break;
			case DISPLAY_STATE.STATE_HI_SCORE:
				StartStateHighScore();
				break;
			case DISPLAY_STATE.STATE_COMPLETE:
				StartStateComplete();
				break;
			case DISPLAY_STATE.STATE_FAIL_INTRO:
				StartStateFailIntro();
				break;
		}
	}

	private void UpdateState()
	{
		// Only the current state's update runs, once per frame from Update.
		switch (_currentState)
		{
			case DISPLAY_STATE.STATE_WAITING_SCREEN:
				UpdateStateWaitingScreen();
				break;
			case DISPLAY_STATE.STATE_COWBELLS:
				UpdateStateCowbells();
				break;
			case DISPLAY_STATE.STATE_CASH:
				UpdateStateCash();
				break;
			case DISPLAY_STATE.STATE_SCORE:
				UpdateStateScore();
				break;
			case DISPLAY_STATE.STATE_XP:
				UpdateStateXP();
				break;
			case DISPLAY_STATE.STATE_GOAL_1:
				UpdateStateGoal(0, DISPLAY_STATE.STATE_GOAL_2);
				break;
			case DISPLAY_STATE.STATE_GOAL_2:
				UpdateStateGoal(1, DISPLAY_STATE.STATE_GOAL_3);
				break;
			case DISPLAY_STATE.STATE_GOAL_3:
				UpdateStateGoal(2, DISPLAY_STATE.STATE_GOAL_4);
				break;
			case DISPLAY_STATE.STATE_GOAL_4:
				UpdateStateGoal(3, DISPLAY_STATE.STATE_GOLDEN_MOWER);
				break;
			case DISPLAY_STATE.STATE_GOLDEN_MOWER:
				UpdateStateGoldenMower();
				break;
			case DISPLAY_STATE.STATE_HI_SCORE:
				UpdateStateHighScore();
				break;
			case DISPLAY_STATE.STATE_COMPLETE:
				UpdateStateComplete();
				break;
			case DISPLAY_STATE.STATE_FAIL_INTRO:
				UpdateStateFailIntro();
				break;
		}
	}

	private void StartStateWaitingScreen()
	{
	}

	private void UpdateStateWaitingScreen()
	{
		// Wait for our screen transition to finish
		if (_pCurrentTweenType == ScreenTweenType.TweenIn)
		{
			return;
		}

		ChangeState(DISPLAY_STATE.STATE_COWBELLS);
	}

	private void StartStateCowbells()
	{
		if (this._wantSkip)
		{
			this.ChangeState(DISPLAY_STATE.STATE_CASH);
			return;
		}

		// Need to collect, and show if we collected
		if (this._cowbellsCollected > 0)
		{
			this._scoreLabelCowbell.text = this._cowbellsCollected.ToString();
			// Zeroing here keeps the same cowbells from being shown twice; in skip mode the total
			// stays until ResetScores.
			this._cowbellsCollected = 0;
		}
		else
		{
			this.ChangeState(DISPLAY_STATE.STATE_CASH);
			return;
		}

		PlaySound(SOUND_RESULT_COWBELL, 0.3f);

		_scoreWidgetCowbell.TryChangeSet("Default");
		_scoreWidgetCowbell.TweenIn();
		_tweeningElementIn = true;
	}
	
	private void UpdateStateCowbells()
	{
		// The first IDLE marks the end of the tween in and starts the tween out. The next IDLE,
		// with the flag clear, flashes the cowbell count on the resource bar and moves on.
		if (_scoreWidgetCowbell._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE)
		{
			if (_tweeningElementIn)
			{
				_tweeningElementIn = false;
				_scoreWidgetCowbell.TweenOut();
			}
			else
			{
				if (Screen_ResourceBar.Instance != null)
					Screen_ResourceBar.Instance.FlashCowbells();

				ChangeState(DISPLAY_STATE.STATE_CASH);
			}
		}
	}
	
	private void StartStateCash()
	{
		if (_wantSkip)
		{
			this.ChangeState(DISPLAY_STATE.STATE_SCORE);
			return;
		}
		
		// Need to collect, and show if we collected
		if (_cashCollected > 0) 
		{
			this._scoreLabelCash.text = this._cashCollected.ToString();
			// Cleared for the same reason as the cowbell total.
			this._cashCollected = 0;
		}
		else
		{
			this.ChangeState(DISPLAY_STATE.STATE_SCORE);
			return;
		}

		PlaySound(SOUND_RESULT_CASH, 0.3f);

		_scoreWidgetCash.TryChangeSet("Default");
		_scoreWidgetCash.TweenIn();
		_tweeningElementIn = true;
	}
	
	private void UpdateStateCash()
	{
		// Same two-phase IDLE handling as the cowbell state.
		if (_scoreWidgetCash._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE)
		{
			if (_tweeningElementIn)
			{
				_tweeningElementIn = false;
				_scoreWidgetCash.TweenOut();
			}
			else
			{
				Screen_ResourceBar.Instance.FlashCash();
				ChangeState(DISPLAY_STATE.STATE_SCORE);
			}
		}
	}

	private void StartStateXP()
	{
		// Both branches move straight on to STATE_GOAL_1, so STATE_XP only passes through.
		if (_wantSkip)
		{
			this.ChangeState(DISPLAY_STATE.STATE_GOAL_1);
			return;
		}
		
		this.ChangeState(DISPLAY_STATE.STATE_GOAL_1);
	}
	
	void UpdateStateXP()
	{
	}

	private void StartStateGoal(int goalIndex, DISPLAY_STATE nextState)
	{
		// A mission that shows fewer goals than there are slots passes over the empty ones.
		if (!_sortedData.ContainsKey(goalIndex))
		{
			this.ChangeState(nextState);
			return;
		}

		bool result = (_sortedData[goalIndex]._isAchieved == true);
		
		// Each goal starts in SUBSTATE_SCORE; UpdateGoal walks through the remaining sub-steps.
		_currentSubState = DISPLAY_SUBSTATE.SUBSTATE_SCORE;
		
		if (result)
		{
			PlaySound(SOUND_RESULT_TICK);
		}
		else
		{
			PlaySound(SOUND_RESULT_CROSS);
		}
		
		// Tick and cross are mutually exclusive, and an unachieved goal also gets a half-second
		// buzz on its cross.
		goalUIInfo[goalIndex]._tickRef.enabled = result;
		goalUIInfo[goalIndex]._crossRef.enabled = !result;
		
		goalUIInfo[goalIndex]._metPanelWidget.TweenIn();
		
		if (result == false)
		{
			goalUIInfo[goalIndex]._crossBuzz.BuzzForSeconds(0.5f);
		}
		
		// Skip mode adds the goal's score at once and chains to the next slot without waiting.
		// Otherwise EvalScoreDisplay starts the score tween that UpdateGoal waits on.
		if (_wantSkip)
		{
			this.SetGoalImmediate(goalIndex);
			this.ChangeState(nextState);
		}
		else
		{
			this.EvalScoreDisplay(goalIndex);
		}
	}
	
	private void UpdateStateGoal(int goalIndex, DISPLAY_STATE nextState)
	{
		if (UpdateGoal(goalIndex))
		{
			this.ChangeState(nextState);
		}
	}

	string PrintXPValue(int xp)
	{
		return xp.ToString();
	}

	void SetGoalImmediate(int goalIndex)
	{
		// evalOnly adds the score to the running total without starting any tween or touching the
		// tweening flags.
		this.EvalScoreDisplay(goalIndex, true);
		if (this._goalRewards[goalIndex]._scoreRewarded > 0)
		{
			this.UpdateScoreCounter("Goal " + goalIndex.ToString());
		}
		// We do not want to show XP related stuff
	}
	
	private bool UpdateGoal(int goalIndex)
	{
		// Returns true when this slot is finished. completed starts as whether the tick or cross
		// panel is idle, and each sub-step ANDs in its own widgets; a sub-step that starts another
		// widget sets completed false so the slot waits another round.
		bool completed = (goalUIInfo[goalIndex]._metPanelWidget._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE);

		if (_currentSubState == DISPLAY_SUBSTATE.SUBSTATE_SCORE)
		{
			// An unachieved goal never sets _tweeningObjectiveScore, so it finishes here as soon
			// as its panel is idle, with no score or XP.
			completed &= (_tweeningObjectiveScore == false && goalUIInfo[goalIndex]._scoreIconDisplay._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE);
			UpdateScoreDisplay(goalIndex);
			goalUIInfo[goalIndex]._scoreLabel.MarkAsChanged();
			
			if (completed)
			{
				//score is used - add that score to total result score
				if (this._goalRewards[goalIndex]._scoreRewarded > 0)
				{
					this.UpdateScoreCounter("Goal " + goalIndex.ToString());
					this.FlashScore();
				}

				// XP is shown only for a won mission whose goal granted XP; otherwise the slot
				// ends after the score.
				if (_tweeningObjectiveXP && this._missionWon == true)
				{
					_currentSubState = DISPLAY_SUBSTATE.SUBSTATE_XP;
					completed = false;
					
					goalUIInfo[goalIndex]._xpIconDisplay.TweenIn();
					goalUIInfo[goalIndex]._xpLabel.text = PrintXPValue(_goalRewards[goalIndex]._xpRewarded);
				}
			}
		}
		else if (_currentSubState == DISPLAY_SUBSTATE.SUBSTATE_XP)
		{
			completed &= (!_tweeningObjectiveXP && goalUIInfo[goalIndex]._xpIconDisplay._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE);
			UpdateXPDisplay(goalIndex);
			goalUIInfo[goalIndex]._xpLabel.MarkAsChanged();
			
			if (completed)
			{
				// Refresh text when this is done
				_cachedPlayerLevel = _goalRewards[goalIndex]._cachedPlayerLevel;
				_cachedPlayerXP = _goalRewards[goalIndex]._cachedPlayerXP;
				// The resource bar reads the cached values through IPlayerLevelSource, so it steps
				// to this goal's post-grant level and XP.
				Screen_ResourceBar.Instance.Refresh();

				// The level up is not shown in skip mode; when it is shown, it always leads on to
				// the mower upgraded widget.
				if (_goalRewards[goalIndex]._didLevelUp && !_wantSkip)
				{
					_currentSubState = DISPLAY_SUBSTATE.SUBSTATE_LEVELUP;
					completed = false;
					_tweeningLevelUp = true;
					_levelUpWidget.TweenIn();
				}
				else
				{
					_currentSubState = DISPLAY_SUBSTATE.SUBSTATE_COMPLETE;
				}
			}
		}
		else if (_currentSubState == DISPLAY_SUBSTATE.SUBSTATE_LEVELUP)
		{
			// Level up and the upgrade steps each run in two phases. When the widget goes idle
			// with its flag set, it has finished coming in, so it is sent out and the flag is
			// cleared; when it goes idle again with the flag clear, the sub-step advances.
			completed &= (!_tweeningLevelUp && _levelUpWidget._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE);
			if (completed)
			{
				completed = false;
				_tweeningMowerUpgraded = true;
				_mowerUpgradedWidget.TweenIn();
				_currentSubState = DISPLAY_SUBSTATE.SUBSTATE_MOWER_UPGRADED;
			}
			else if (_tweeningLevelUp && _levelUpWidget._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE)
			{
				PlaySound("Hud_LevelUp");
				_levelUpWidget.TweenOut();
				_tweeningLevelUp = false;
			}
		}
		else if (_currentSubState == DISPLAY_SUBSTATE.SUBSTATE_MOWER_UPGRADED)
		{
			completed &= (!_tweeningMowerUpgraded && _mowerUpgradedWidget._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE);
			if (completed)
			{
				// A boost slot unlock is shown before a boost unlock. Either or both come from
				// flags set by the unlock callbacks during OnShowScreen.
				if (_goalRewards[goalIndex]._wasBoostSlotUnlocked)
				{
					completed = false;
					_tweeningBoostSlot = true;
					_boostSlotUpgradeWidget.TweenIn();
					_currentSubState = DISPLAY_SUBSTATE.SUBSTATE_BOOST_SLOT;
				}
				else if (_goalRewards[goalIndex]._wasBoostUnlocked)
				{
					completed = false;
					_tweeningBoost = true;
					_boostUpgradeWidget.TweenIn();
					_currentSubState = DISPLAY_SUBSTATE.SUBSTATE_BOOSTER;
				}
				else
				{
					_currentSubState = DISPLAY_SUBSTATE.SUBSTATE_COMPLETE;
				}
			}
			else if (_tweeningMowerUpgraded && _mowerUpgradedWidget._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE)
			{
				_mowerUpgradedWidget.TweenOut();
				_tweeningMowerUpgraded = false;
			}
		}
		else if(_currentSubState == DISPLAY_SUBSTATE.SUBSTATE_BOOST_SLOT)
		{
			completed &= (!_tweeningBoostSlot && _boostSlotUpgradeWidget._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE);
			if (completed)
			{
				if (_goalRewards[goalIndex]._wasBoostUnlocked)
				{
					completed = false;
					_tweeningBoost = true;
					_boostUpgradeWidget.TweenIn();
					_currentSubState = DISPLAY_SUBSTATE.SUBSTATE_BOOSTER;
				}
				else
				{
					_currentSubState = DISPLAY_SUBSTATE.SUBSTATE_COMPLETE;
				}
			}
			else if (_tweeningBoostSlot && _boostSlotUpgradeWidget._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE)
			{
				_boostSlotUpgradeWidget.TweenOut();
				_tweeningBoostSlot = false;
			}
		}
		else if(_currentSubState == DISPLAY_SUBSTATE.SUBSTATE_BOOSTER)
		{
			completed &= (!_tweeningBoost && _boostUpgradeWidget._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE);
			if (completed)
			{
				_currentSubState = DISPLAY_SUBSTATE.SUBSTATE_COMPLETE;
			}
			else if (_tweeningBoost && _boostUpgradeWidget._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE)
			{
				_boostUpgradeWidget.TweenOut();
				_tweeningBoost = false;
			}
		}
		
		return completed;
	}
	
	private void EvalScoreDisplay(int goalID, bool evalOnly = false)
	{
		// In normal mode the XP flag is cleared for the new goal. evalOnly leaves all flags and
		// widgets alone and only adds the score.
		if (evalOnly == false)
		{
			this._tweeningObjectiveXP = false;
		}

		if (this._sortedData[goalID]._isAchieved == true)
		{
			//score
			int score = this._goalRewards[goalID]._scoreRewarded;
			
			if (evalOnly == false)
			{
				goalUIInfo[goalID]._scoreLabel.text = score.ToString();
				goalUIInfo[goalID]._scoreIconDisplay.TweenIn();
			}

			// The score enters the running total when the goal starts, but reaches the counter
			// only when UpdateGoal or SetGoalImmediate calls UpdateScoreCounter.
			AddScore(score, "Goal " + goalID);
			
			if (evalOnly == false)
			{
				_tweeningObjectiveScore = true;
			}

			if (evalOnly == false && this._missionWon == true && this._goalRewards[goalID]._xpRewarded > 0)
			{
				_tweeningObjectiveXP = true;
			}
		}
	}

	private void UpdateScoreDisplay(int goalID)
	{
		// Once the score icon has finished tweening in, this plays the score sound and tweens it
		// out. The cleared flag then lets UpdateGoal finish the score sub-step when the icon is
		// idle again.
		if (_tweeningObjectiveScore == true 
		    && goalUIInfo[goalID]._scoreIconDisplay._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE)
		{
			PlaySound(SOUND_RESULT_SCORE);
			goalUIInfo[goalID]._scoreIconDisplay.TweenOut();
			_tweeningObjectiveScore = false;
		}
	}
	
	private void UpdateXPDisplay(int goalID)
	{
		// Same two-phase handling for the XP icon during SUBSTATE_XP.
		if (_tweeningObjectiveXP == true
		    && goalUIInfo[goalID]._xpIconDisplay._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE)
		{
			PlaySound(SOUND_RESULT_XP);
			goalUIInfo[goalID]._xpIconDisplay.TweenOut();
			_tweeningObjectiveXP = false;
		}
	}
	
	private void StartStateScore()
	{
		// Skip mode adds any collected score and pushes the counter at once, even when nothing was
		// collected.
		if (_wantSkip)
		{
			if (this._scoreCollected > 0)
			{
				this.AddScore(this._scoreCollected, "Collected");
			}
			this.UpdateScoreCounter("Collected");
			this.ChangeState(DISPLAY_STATE.STATE_XP);
		}
		else
		{
			if (_scoreCollected > 0)
			{
				_scoreLabelScore.text = _scoreCollected.ToString();
				// The score is added at the start of the state; the counter shows it only after
				// the widget has tweened out.
				AddScore(_scoreCollected, "Collected");
			}
			else
			{
				this.ChangeState(DISPLAY_STATE.STATE_XP);
				return;
			}
			
			// Need to collect, and show if we collected
			_scoreWidgetScore.TryChangeSet("Default");
			_scoreWidgetScore.TweenIn();
			_tweeningElementIn = true;
		}
	}

	private void UpdateStateScore()
	{
		if (_scoreWidgetScore._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE)
		{
			if (_tweeningElementIn)
			{
				_tweeningElementIn = false;
				_scoreWidgetScore.TweenOut();
				PlaySound(SOUND_RESULT_SCORE);
			}
			else
			{
				FlashScore();
				this.UpdateScoreCounter("Collected");
				// A lost mission goes straight to the first goal instead of through STATE_XP.
				ChangeState(_missionWon ? DISPLAY_STATE.STATE_XP : DISPLAY_STATE.STATE_GOAL_1);
				_scoreCollected = 0;
			}
		}
	}

	void StartStateHighScore()
	{
		int hiScore;
		string hiScorePlayerID;
		// A second read of the top saved score, compared with _oldScore, which was read before
		// OnShowScreen saved this mission's total.
		WebDemo.GetTopSavedScore(out hiScore, out hiScorePlayerID);
		_pIsHighScoreAchieved = (hiScore > _oldScore);

		if (this._wantSkip)
		{
			if (hiScore > _oldScore)
			{
				// The label and counter take _totalScore, the mission total, rather than the
				// running total built during the sequence.
				_hiScore.text = this._totalScore.ToString();
				_scoreCounter.SetScore(this._totalScore);
				_highScoreWidget.TweenIn();
			}
			ChangeState(DISPLAY_STATE.STATE_COMPLETE);
		}
		else
		{
			if (hiScore > _oldScore)
			{
				_hiScore.text = this._totalScore.ToString();
				_scoreCounter.SetScore(this._totalScore);
				PlaySound(SOUND_RESULT_HISCORE);
				_highScoreWidget.TweenIn();
			}
			else
			{
				ChangeState(DISPLAY_STATE.STATE_COMPLETE);
			}
		}
	}
	
	void UpdateStateHighScore()
	{
		// Waits for the high score widget to go idle after its tween in, then completes.
		if (_highScoreWidget._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE)
		{
			ChangeState(DISPLAY_STATE.STATE_COMPLETE);
		}
	}

	private void StartStateGoldenMower()
	{
		if (this._achievedGoldenMower == false)
		{
			// Just exit immediately
			this.EndStateGoldenMower(false);
			return;
		}

		// The trophy score joins the running total before the skip check, so skip mode still
		// counts it; EndStateGoldenMower then pushes it to the counter.
		this.EvalGoldenMowerScore();

		// If simply skipping, then end straight away
		if (this._wantSkip)
		{
			this.EndStateGoldenMower(false);
			return;
		}

		// Show the earning of the golden mower
		if (this._missionWon)
		{
			// A won mission shows the trophy first and its score afterwards. Otherwise the score
			// icon starts at once, which can happen when every shown goal was achieved but the
			// mission was lost.
			PlaySound(SOUND_RESULT_TROPHY);
			this._goldenMower.TweenIn();
			this._currentSubState = DISPLAY_SUBSTATE.SUBSTATE_TROPHY;
		}
		else
		{
			this.StartGoldenMowerScore();
		}
	}
	
	private void UpdateStateGoldenMower()
	{
		switch (this._currentSubState)
		{
			// The trophy tween finishing leads on to the score icon, or straight to the end in
			// skip mode.
			case DISPLAY_SUBSTATE.SUBSTATE_TROPHY:
				if (this._goldenMower._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE)
				{
					// Exit immediately if we need to
					if (this._wantSkip)
					{
						this.EndStateGoldenMower(false);
					}
					else
					{
						this.StartGoldenMowerScore();
					}
				}
				break;
			case DISPLAY_SUBSTATE.SUBSTATE_SCORE:
				if (this._goldenMowerScoreIcon == null)
					break;
				
				// If we are tweened off, move on
				if (this._goldenMowerScoreIcon._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE)
				{
					if (this._tweeningGoldenMowerScore == true)
					{
						this.EndGoldenMowerScore();
					}
					else
					{
						this.EndStateGoldenMower(true);
					}
				}
				break;
		}
	}
	
	private void EvalGoldenMowerScore()
	{	
		// Show score bonus, if we earned it
		if (this._achievedGoldenMower)
		{
			AddScore(this._goldenMowerScore, "Golden Mower");

			if (this._goldenMowerScoreLabel != null)
			{
				this._goldenMowerScoreLabel.text = this._goldenMowerScore.ToString();
			}
		}
	}
	
	private void StartGoldenMowerScore()
	{
		PlaySound(SOUND_RESULT_SCORE);
		
		if (this._goldenMowerScoreIcon != null)
		{
			this._goldenMowerScoreIcon.TweenIn();
		}
		
		this._currentSubState = DISPLAY_SUBSTATE.SUBSTATE_SCORE;
		this._tweeningGoldenMowerScore = true;
	}
	
	private void EndGoldenMowerScore()
	{
		if (this._goldenMowerScoreIcon != null)
		{
			this._goldenMowerScoreIcon.TweenOut();
		}
		
		this._tweeningGoldenMowerScore = false;
	}
	
	private void EndStateGoldenMower(bool doFlashScore)
	{
		// Jump immediately to last position
		if (this._achievedGoldenMower && !this._goldenMower._pConsideredTweenedIn)
		{
			// Forces the trophy to its shown pose when its tween did not play, so a skipped
			// sequence still ends with the trophy visible.
			this._goldenMower.SetStateConsideredTweenedIn(true);
			this._goldenMower.SetToTweenInEndColor();
			this._goldenMower.SetToTweenInEndPos();
			this._goldenMower.SetToTweenInEndScale();
		}
		
		// Pushes the running total to the counter whether or not any trophy score was added.
		this.UpdateScoreCounter("Golden Mower");
		
		// Flash score flash if done
		if (doFlashScore)
		{
			this.FlashScore();
		}
		
		// Move on to next state
		this.ChangeState(DISPLAY_STATE.STATE_HI_SCORE);
	}

	void StartStateFailIntro()
	{
	}
	
	void UpdateStateFailIntro()
	{
		// Leaves on the first frame the screen tween type is TweenIn, with a short buzz before the
		// collected score step.
		if (_pCurrentTweenType == ScreenTweenType.TweenIn)
		{
			_failedBuzz.BuzzForSeconds(0.25f);
			ChangeState(DISPLAY_STATE.STATE_SCORE);
		}
	}

	void StartStateComplete()
	{
		if (Screen_ResourceBar.Instance != null)
		{
			// Releases the resource bar override; OnExitScreen clears it again.
			Screen_ResourceBar.Instance._pPlayerLevelSourceOverride = null;
		}

		this.ShowCompleteButtons();
	}
	
	void UpdateStateComplete()
	{
	}

	public void ResetScores()
	{
		// Run on exit, so currency and score from the next mission are counted from zero.
		this._currentScoreRunningTotal = 0;
		this._cowbellsCollected = 0;
		this._cashCollected = 0;
		this._scoreCollected = 0;
	}
	
	public void OnContinuePressed()
	{
		if (_isWaitingForLogin)
			return;

		FacebookFacade facade = Facades<FacebookFacade>.Instance;
		
		PlaySoundGUINext();

		if (_missionWon)
		{
			// A won mission goes to Share when logged in and either the player has declined
			// sharing fewer than two times in a row or this run earned the trophy or a high score.
			// Example: a count of 2 with neither achievement goes to Continue.
			if (_noShareActionCounter < MAX_NO_SHARE_ACTION_COUNT || _pIsTrophyAchieved || _pIsHighScoreAchieved)
			{
				if (facade != null && facade._pIsLoggedIn)
				{
					Navigate("Share");
					return;
				}
			}
		}

		Navigate("Continue");
	}

	public void OnRetryPressed()
	{
		if (_isWaitingForLogin)
			return;

		PlaySoundGUINext();

		//undo progress in tutorial if failed
		CheckUndoTutorialProgress();
		
		Navigate ("Retry");
	}

	public void OnTimeGameChangerPressed()
	{
		if (_isWaitingForLogin)
			return;

		this.PlaySoundGUINext();

		// Opens the game changer popup with its setup and a hidden background; the other two game
		// changer buttons differ only in type.
		GameChangers.ApplyGameChanger(GameDefines.EGameChangerType.TIME, 
		                              GameChangers.EPopupAction.SETUP_SHOW | GameChangers.EPopupAction.HIDE_BACKGROUND, 
		                              null, "Game Over");
	}

	public void OnGrassGameChangerPressed()
	{
		if (_isWaitingForLogin)
			return;

		this.PlaySoundGUINext();

		GameChangers.ApplyGameChanger(GameDefines.EGameChangerType.GRASS,
		                              GameChangers.EPopupAction.SETUP_SHOW | GameChangers.EPopupAction.HIDE_BACKGROUND,
		                              null, "Game Over");
	}

	public void OnScoreGameChangerPressed()
	{
		if (_isWaitingForLogin)
			return;
		
		this.PlaySoundGUINext();
		
		GameChangers.ApplyGameChanger(GameDefines.EGameChangerType.SCORE,
		                              GameChangers.EPopupAction.SETUP_SHOW | GameChangers.EPopupAction.HIDE_BACKGROUND,
		                              null, "Game Over");
	}

	public void OnSkipPressed()
	{
		if (_isWaitingForLogin)
			return;

		this.PlaySoundGUINext();

		// The state now running finishes its current tween, and every state started after this
		// takes its skip branch; the complete buttons appear at once.
		this._wantSkip = true;
		this.ShowCompleteButtons();
	}

	private void CheckUndoTutorialProgress()
	{
		playerProgressionFacade playerProgression = playerProgressionFacade.Instance;
		if (playerProgression != null)
		{
			// Tutorial levels 0 to 3 count as tutorial, as in ShowCompleteButtons. The level steps
			// back by one only when _hasAdvancedTutorial is set.
			if (playerProgression._pTutorialLevel >= 0 && playerProgression._pTutorialLevel <= 3 && _hasAdvancedTutorial)
			{
				playerProgression._pTutorialLevel--;
			}
		}
	}
	
	private void setupHighScorePanel()
	{
		// Puts the drag list back at its top; _sbMin and _sbMax set the scroll bar's y range used
		// by Update and finishSetup.
		Vector3 realZeroPos = _dragRef.transform.localPosition;
		realZeroPos.y = 0;
		_dragRef.transform.localPosition = realZeroPos;
		
		_sbMin = (-60);
		_sbMax = (60);
	}
	
	void finishSetup(int hsCount)
	{
		_dragRef.enabled = true;
		_scrollBarBG.enabled = true;
		_scrollBar.enabled = true;
		
		_maxScrollY = 0;
		
		
		// The scroll range is 55 per row beyond four: 10 rows give (10 - 4) * 55 = 330. With fewer
		// than four rows the range is negative, and the first clamp sets the position to 0.
		hsCount -= 4;
				
		_maxScrollY += hsCount * 55;
		Vector3 pos = _dragRef.transform.localPosition;
		if (pos.y <= 0)
		{
			pos.y = 0;
			_dragRef.CancelMovement();
		}
		else if (pos.y >= _maxScrollY)
		{
			pos.y = _maxScrollY;
			_dragRef.CancelMovement();
		}
		
		_dragRef.transform.localPosition = pos;
		
		Vector3 sbPos = _scrollBar.transform.localPosition;
		sbPos.y = -MathHelper.Lerp(0, _sbMin, _maxScrollY, _sbMax, pos.y);
		_scrollBar.transform.localPosition = sbPos;
	}

	private void ShowCompleteButtons()
	{
		Debug.Log("[Screen_GameOver] ShowCompleteButtons");

		// Tutorial levels 0 to 3 count as tutorial here.
		bool isTutorial = (playerProgressionFacade.Instance != null && playerProgressionFacade.Instance._pTutorialLevel >= 0 && playerProgressionFacade.Instance._pTutorialLevel <= 3);
		bool showTimeButton = GameChangers._pGameChangerTime;
		bool showGrassButton = GameChangers._pGameChangerGrass;
		bool showScoreButton = GameChangers._pGameChangerScore;
		bool showReplayButton = Facades<MowerFacade>.Instance != null && Facades<MowerFacade>.Instance._pMowerHealth > 0f;

		System.Action<UIButton, bool, bool> updateCompleteButton = delegate(UIButton b, bool v, bool e)
		{
			if (b == null)
				return;

			b.gameObject.SetActive(v);
			// EnsureComponent supplies a ScreenButton, and this screen is passed as the
			// input-disable requester.
			b.EnsureComponent<ScreenButton>().RequestDisableInput(!e, this);
		};

		// Continue is always shown and enabled. Replay is shown, but its input is disabled during
		// the tutorial, and the three game changer buttons are hidden.
		updateCompleteButton(_continueButton,		true,				true);
		updateCompleteButton(_replayButton,			true,				!isTutorial);
		updateCompleteButton(_extraTimeButton, 		false,				false);
		updateCompleteButton(_extraGrassButton,		false,				false);
		updateCompleteButton(_extraScoreButton,		false,				false);

		if (_progressionButtonGrid != null)
		{
			// The grid repositions because button visibility has just changed.
			_progressionButtonGrid.repositionNow = true;
		}

		// Skip and the complete buttons are never shown together.
		HideSkipButton();
	}

	private void HideCompleteButtons()
	{
		Debug.Log("[Screen_GameOver] HideCompleteButtons");

		System.Action<UIButton> updateCompleteButton = delegate(UIButton b)
		{
			if (b == null)
				return;
			
			b.gameObject.SetActive(false);
		};
		
		updateCompleteButton(_continueButton);
		updateCompleteButton(_replayButton);
		updateCompleteButton(_extraTimeButton);
		updateCompleteButton(_extraGrassButton);
		updateCompleteButton(_extraScoreButton);
	}

	private void ShowSkipButton()
	{
		Debug.Log("[Screen_GameOver] ShowSkipButton");
		this._skipButton.gameObject.SetActive(true);
		// Showing Skip hides the complete buttons for the same reason.
		this.HideCompleteButtons();
	}

	private void HideSkipButton()
	{
		Debug.Log("[Screen_GameOver] HideSkipButton");
		this._skipButton.gameObject.SetActive(false);
	}

	public void OnLoginWithFacebookPressed()
	{
		if (this._isWaitingForLogin)
			return;

		if (DatabaseManager.Instance == null)
		{
			Debug.LogWarning( "[Screen_GameOver] Cannot log in because no database manager!", this.gameObject );
			return;
		}

		if (Facades<TrackingFacade>.Instance != null)
		{
			Dictionary<string, string> paramsDict = new Dictionary<string, string>();
			paramsDict.Add("Level", GameDefines.GlobalDefines._pCurrentMissionIndex.ToString());
			Facades<TrackingFacade>.Instance.LogParameterMetric("Facebook Login: " + this.name, paramsDict);
		}

		// The waiting flag blocks every button handler and keeps the spinner turning until the
		// second callback clears it; both overlays also stop taking input.
		this._isWaitingForLogin = true;
		Screen_ResourceBar.Instance.RequestDisableInput(true, this);
		Screen_NavigationOverlay.Instance.RequestDisableInput(true, this);
		Screen_WaitingForLogin.ManualShow();

		DatabaseManager.Instance.FacebookLogin(
			delegate
			{
				// On success the profile picture, the signed-in content and a fresh leaderboard
				// request are set up; Update shows the leaderboard once the sequence is complete.
				if (Facades<FacebookFacade>.Instance._pIsLoggedIn)
				{
					Facades<FacebookFacade>.Instance.GetProfilePic(PROFILE_PICTURE_TYPE, 
				    	delegate(Texture2D texture) 
						{
							_facebookIcon.mainTexture = texture;
							Debug.Log("Got profile pic!");
						}, 
						delegate(float progress) 
						{ 
							return true; 
						}
						);

					_facebookNotSignedInContent.gameObject.SetActive(false);
					_facebookSignedInContent.gameObject.SetActive(true);
					_leaderboardRef.clearRows();
					_isWantLeaderboard = true;
				}
				else
				{
					_facebookNotSignedInContent.gameObject.SetActive(true);
					_facebookSignedInContent.gameObject.SetActive(false);
				}
			},
			delegate
			{
				// Clears the waiting state and restores input on both overlays; a logged-in
				// returning user is then sent through the ResetTitle link.
				Screen_WaitingForLogin.ManualHide();
				this._isWaitingForLogin = false;
				Screen_ResourceBar.Instance.RequestDisableInput(false, this);
				Screen_NavigationOverlay.Instance.RequestDisableInput(false, this);

				if (DatabaseManager.Instance._pIsLoggedIn && DatabaseManager.Instance._pIsReturningUser)
				{
					Facades<FlowFacade>.Instance.FollowLink("ResetTitle");
				}
			}
		);
	}
	
	public static void OnShareAction(bool isAction)
	{
		// Accepting a share resets the decline count, and each decline adds one; see
		// OnContinuePressed for how the count is used.
		if (isAction)
		{
			// Reset counter
			_noShareActionCounter= 0;
		}
		else
		{
			++_noShareActionCounter;
		}
	}

	private static void ResetShareActionCounter()
	{
		// Called on every login status change, through the handler added in Awake.
		_noShareActionCounter = 0;
	}

	public void OnInvitePressed()
    {
		if (_isWaitingForLogin)
			return;

		PlaySoundGUINext();

		if (_inviteButton != null)
		{
			// The invite uses the localised share title; without an invite button nothing happens.
			_inviteButton.DoInvite(LocalisationFacade.Instance.GetString("Share.Title"));
		}
    }

	private void OnBoostSlotUnlocked(int slotIndex)
	{
		// Return straight away if we do not have a cached goal index
		if (this._cachedGoalIndex.HasValue == false)
		{
			return;
		}

		// These guards record an unlock only during the playerGainXP window in OnShowScreen, and
		// only for an index inside the current reward array.
		int cachedIndex = this._cachedGoalIndex.Value;
		if (cachedIndex < 0)
		{
			return;
		}

		// Do not continue if the caching mechanism is not working
		if (this._goalRewards == null)
		{
			return;
		}

		// Do not continue if the caching mechanism is not working
		if (cachedIndex >= this._goalRewards.Length)
		{
			return;
		}

		// Award boost slot unlocking
		this._goalRewards[cachedIndex]._wasBoostSlotUnlocked = true;
	}

	private void OnBoostUnlocked(GameDefines.EBoostType boostType)
	{
		// Return straight away if we do not have a cached goal index
		if (this._cachedGoalIndex.HasValue == false)
		{
			return;
		}
		
		// Same guards as OnBoostSlotUnlocked, marking the boost unlock instead.
		int cachedIndex = this._cachedGoalIndex.Value;
		if (cachedIndex < 0)
		{
			return;
		}
		
		// Do not continue if the caching mechanism is not working
		if (this._goalRewards == null)
		{
			return;
		}
		
		// Do not continue if the caching mechanism is not working
		if (cachedIndex >= this._goalRewards.Length)
		{
			return;
		}
		
		// Award boost unlocking
		this._goalRewards[cachedIndex]._wasBoostUnlocked = true;
	}

	#endregion

	private void AddScore(int score, string context)
	{
		Debug.Log("[Screen_GameOver] Adding score '" + score + "' from '" + context + "'");
		// Only the running total changes. Example: collected 500, goal 0 worth 200 and a trophy
		// score of 300 reach 1000 by the end.
		this._currentScoreRunningTotal += score;
	}

	private void UpdateScoreCounter(string context)
	{
		Debug.Log("[Screen_GameOver] Updating score counter from '" + context + "'");
		if (this._scoreCounter != null)
		{
			// Without a counter the total is still kept but never shown.
			this._scoreCounter.SetScore(this._currentScoreRunningTotal);
		}
	}

	/// <summary>
	/// Per-slot outcome computed in OnShowScreen and read during the goal sub-steps. As a struct
	/// its fields are written in place through the array index.
	/// </summary>
	private struct GoalRewards
	{
		public int _scoreRewarded;
		public int _xpRewarded;
		public int _cachedPlayerLevel;
		public int _cachedPlayerXP;
		public bool _didLevelUp;
		public bool _wasBoostSlotUnlocked;
		public bool _wasBoostUnlocked;
	}
}
