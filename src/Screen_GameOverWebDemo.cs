/*
 * Runs the results screen shown after a mission ends. A per-frame state machine reveals, in turn,
 * the collected score, up to four goal rows, a trophy bonus, a save-score popup and a high-score
 * check, and then offers the continue and replay buttons. The static AddGoalReport fills a shared
 * list of goal reports before the screen appears, and OnShowScreen sorts those reports into
 * required-first slots, works out per-goal rewards and the trophy, and resets every widget. Each
 * state has a Start method that ChangeState runs once and an Update method polled from Update, and
 * most Update methods wait for a widget tween to report TWEENED_IN before moving on. AddScore
 * builds a running total that UpdateScoreCounter pushes to the counter at each stage, while
 * _wantSkip makes each Start method jump its elements straight to their end values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Object = UnityEngine.Object;
using FB_api;

public class Screen_GameOverWebDemo : ProjectScreenBase
{
	//--------------------------------------------------------------
	// ENUMERATIONS
	//--------------------------------------------------------------
	public enum DISPLAY_STATE
	{
		/// <summary>
		/// Runtime order is not declaration order: STATE_SCORE, the four goal states,
		/// STATE_GOLDEN_MOWER, STATE_SAVE_SCORE, STATE_HI_SCORE, then STATE_COMPLETE. A won mission
		/// enters here and waits for the screen's own tween-in to finish.
		/// </summary>
		STATE_WAITING_SCREEN,
		STATE_SCORE,
		STATE_GOAL_1,
		STATE_GOAL_2,
		STATE_GOAL_3,
		STATE_GOAL_4,
		STATE_HI_SCORE,
		STATE_GOLDEN_MOWER,
		STATE_SAVE_SCORE,
		STATE_COMPLETE,
		/// <summary>
		/// Entered instead of STATE_WAITING_SCREEN when the mission is lost; UpdateStateFailIntro
		/// buzzes the failure element and then continues into STATE_SCORE.
		/// </summary>
		STATE_FAIL_INTRO,
	}

	/// <summary>
	/// Steps within a goal state or the trophy state. UpdateGoal only acts in SUBSTATE_SCORE, so
	/// switching to SUBSTATE_COMPLETE marks that goal's reward as handled.
	/// </summary>
	public enum DISPLAY_SUBSTATE
	{
		SUBSTATE_SCORE,
		SUBSTATE_COMPLETE,
		SUBSTATE_TROPHY,
	}

	//--------------------------------------------------------------
	// PRIVATE CONST
	//--------------------------------------------------------------
	const float FLASH_TWEEN_DUR = 0.2f;
	const string PROFILE_PICTURE_TYPE = "square";

	//--------------------------------------------------------------
	// Sounds
	//--------------------------------------------------------------
	const string SOUND_RESULT_CASH = "Hud_PickupPremiumCurrency";
	const string SOUND_RESULT_COWBELL = "Hud_PickupGameCurrency";
	const string SOUND_RESULT_SCORE = "Hud_ResultScore";
	const string SOUND_RESULT_HISCORE = "Hud_ResultHighScore";
	const string SOUND_RESULT_CROSS = "Hud_ResultCross";
	const string SOUND_RESULT_TICK = "Hud_ResultTick";
	/// <summary>
	/// Played when the trophy widget starts tweening in, only on a won mission that is not
	/// skipping.
	/// </summary>
	const string SOUND_RESULT_TROPHY = "Hud_ResultTrophy";


	//--------------------------------------------------------------
	// PUBLIC CONST
	//--------------------------------------------------------------
	public const string GOALICON_COLLECT_COWBELLS = "Goal_CollectCowbells";
	public const string GOALICON_DESTRUCTION = "Goal_Destruction";
	public const string GOALICON_MOWGRASS = "Goal_MowGrass";
	public const string GOALICON_SEARCH = "Goal_Search";
	public const string GOALICON_SKILL = "Goal_Skill";
	public const string GOALICON_TRIGGER = "Goal_Trigger";
	/// <summary>
	/// Generic background icon. When a goal resolves to it, OnShowScreen enables goalIconOverlay
	/// and shows the goal's _itemIcon on top of it.
	/// </summary>
	public const string GOALICON_USE_ITEM = "Goal_UseItemBG";
	public const string GOALICON_COMBO = "Goal_Combo";
	
	/// <summary>
	/// Localisation keys written to _titleLocalise.key in OnShowScreen, chosen by _missionWon.
	/// </summary>
	public const string LOCALIZE_WIN = "Results.TitleWin";
	public const string LOCALIZE_FAIL = "Results.TitleFail";

	//--------------------------------------------------------------
	// PRIVATE GLOBAL ATTRIBUTES
	//--------------------------------------------------------------
	private Dictionary<int, GoalReportData> _sortedData = new Dictionary<int, GoalReportData>();
	/// <summary>
	/// Static, so it can be set through the Subtitle setter before the screen is shown.
	/// OnShowScreen copies it into the _subTitle label.
	/// </summary>
	static string _subtitle;
	/// <summary>
	/// Static list that AddGoalReport appends to. It stays null until Reset runs during
	/// OnRegisterScreen, so reports made before then are dropped.
	/// </summary>
	static List<GoalReportData> _goalReportData;

	//--------------------------------------------------------------
	// PUBLIC EMBED CLASSES
	//--------------------------------------------------------------
	[Serializable]
	public class GoalUIInfo
	{
		/// <summary>
		/// One goal row. goalUIInfo[i] shows _sortedData[i], so required goals take the lowest
		/// slots.
		/// </summary>
		public UILabel label;
		public UISprite goalTypeIcon;
		public UISprite goalIcon;
		public UISprite goalIconOverlay;
		
		/// <summary>
		/// Tweened in when the row's goal state starts; UpdateGoal does not advance until its tween
		/// type is IDLE.
		/// </summary>
		public ScreenObjectTransitionWidget _metPanelWidget;
		/// <summary>
		/// Exactly one of _tickRef and _crossRef is enabled, depending on whether the goal was
		/// achieved.
		/// </summary>
		public UISprite _tickRef;
		public UISprite _crossRef;
		public BuzzElement _crossBuzz;
		/// <summary>
		/// Carries the reward label. It is tweened in with the reward and tweened out by
		/// UpdateScoreDisplay once it reaches TWEENED_IN.
		/// </summary>
		public ScreenObjectTransitionWidget _scoreIconDisplay;
		public UILabel _scoreLabel;
	}

	//--------------------------------------------------------------
	// PUBLIC GLOBAL ATTRIBUTES
	//--------------------------------------------------------------
	public Color colorSuccess;
	public Color colorFail;

	/// <summary>
	/// Both labels show "achieved/total", for example "1/2" when one of two required goals was met.
	/// </summary>
	public UILabel _labelMainGoalProgress;
	public UILabel _labelSubGoalProgress;

	public PeriodicGlow _continueButtonGlow;

	/// <summary>
	/// Tweened in only when _totalScore strictly beats _oldScore.
	/// </summary>
	public ScreenObjectTransitionWidget _highScoreWidget;

	/// <summary>
	/// Active only on a won mission.
	/// </summary>
	public UIWidget _goldenMowerBase;
	public ScreenObjectTransitionWidget _goldenMower;
	/// <summary>
	/// Optional; every use of it checks for null.
	/// </summary>
	public ScreenObjectTransitionWidget _goldenMowerScoreIcon;
	public UILabel _goldenMowerScoreLabel;

	public ScreenObjectTransitionWidget _scoreWidgetScore;
	public UILabel _scoreLabelScore;

	/// <summary>
	/// Reset to the "Default" set each time the screen is shown.
	/// </summary>
	public ScreenObjectTransitionWidget[] _panelWidgets;

	public MirevexNGUILocalize _titleLocalise;
	public UILabel _subTitle;
	/// <summary>
	/// After FlashScore, its alpha fades from 1 to 0 over FLASH_TWEEN_DUR.
	/// </summary>
	public UISprite _scoreFlash;
	public Leaderboard _leaderboardRef;

	/// <summary>
	/// Active only on a lost mission.
	/// </summary>
	public UIWidget _failedSpiltMilk;

	public GameObject _failedElementsRoot;
	/// <summary>
	/// Receives the title and icon of the last required goal in report order.
	/// </summary>
	public UILabel _failedObjectiveLabel;
	public UISprite _failedObjectiveSprite;
	public BuzzElement _failedBuzz;

	public ScoreCounter _scoreCounter;
	public UIGrid _progressionButtonGrid;
	
	/// <summary>
	/// The continue and replay buttons stay hidden while the skip button shows, and appear in
	/// STATE_COMPLETE or on skip.
	/// </summary>
	public UIButton _continueButton;
	public UIButton _replayButton;
	public UIButton _skipButton;

	public GoalUIInfo[] goalUIInfo;
	public Texture2D defaultPlayerIcon;

	/// <summary>
	/// Filled by the WebDemo.GetHighScores callback and overwritten with _totalScore when that
	/// beats it.
	/// </summary>
	public UILabel _hiScore;

	DISPLAY_STATE _currentState = DISPLAY_STATE.STATE_WAITING_SCREEN;
	DISPLAY_SUBSTATE _currentSubState = DISPLAY_SUBSTATE.SUBSTATE_SCORE;
	/// <summary>
	/// Set when the collected-score widget starts tweening in. It lets UpdateStateScore tell the
	/// first arrival at TWEENED_IN, which starts the tween-out, from the later one, which finishes
	/// the stage.
	/// </summary>
	bool _tweeningElementIn = false;
	/// <summary>
	/// Combo score rounded to an int, shown and added in STATE_SCORE, then zeroed.
	/// </summary>
	int _scoreCollected = 0;
	/// <summary>
	/// Seconds left in the score flash, counted down in Update.
	/// </summary>
	float _scoreFlashTime = 0.0f;
	/// <summary>
	/// True from a goal's reward icon tweening in until UpdateScoreDisplay tweens it out.
	/// UpdateGoal waits while it is true.
	/// </summary>
	bool _tweeningObjectiveScore = false;
	/// <summary>
	/// Same handshake as _tweeningObjectiveScore, for the trophy score icon.
	/// </summary>
	bool _tweeningGoldenMowerScore = false;

	/// <summary>
	/// Sum of every AddScore call since the screen was shown. The counter only reflects it when
	/// UpdateScoreCounter runs.
	/// </summary>
	int _currentScoreRunningTotal = 0;

	bool _missionWon = false;

	struct GoalRewards
	{
		/// <summary>
		/// Reward for one sorted slot. Unachieved goals keep the array default of 0.
		/// </summary>
		public int _scoreRewarded;
	}
	GoalRewards[] _goalRewards;

	int? _cachedGoalIndex = null;

	/// <summary>
	/// Private instance of this class
	/// We only need one.
	/// </summary>
	static Screen_GameOverWebDemo _instance = null;
	/// <summary>
	/// Set in OnRegisterScreen and cleared in OnDestroy.
	/// </summary>
	public static Screen_GameOverWebDemo _pInstance { get { return _instance; } }

	//--------------------------------------------------------------
	// PRIVATE ATTRIBUTES
	//--------------------------------------------------------------
	int _totalScore;
	/// <summary>
	/// Score from the GetHighScores callback. If that callback has not run when STATE_HI_SCORE
	/// starts, whatever value the field already holds is compared.
	/// </summary>
	int _oldScore;
	/// <summary>
	/// Starts true in OnShowScreen and is cleared by any shown goal that was not achieved.
	/// </summary>
	bool _achievedGoldenMower;
	int _goldenMowerScore;

	/// <summary>
	/// If true, we will move all scorer elements straight to their end values
	/// </summary>
	bool _wantSkip = false;

	//--------------------------------------------------------------
	// PRIVATE EMBED CLASSES
	//--------------------------------------------------------------
	class GoalReportData
	{
		/// <summary>
		/// Snapshot of one MissionGoal built by AddGoalReport. _numStars and _maxStars are always
		/// set to 0 there.
		/// </summary>
		public string _goalTitle;
		public bool _isAchieved;
		public float _progress;
		public int _numStars;
		public int _maxStars;
		public bool _requiredForWin;
		public int _score;
		public int _goalId;
		public EMissionGoal _type;
		/// <summary>
		/// Sprite name used either as the overlay for item goals or as the main icon for Collect
		/// and Destroy goals.
		/// </summary>
		public string _itemIcon;
	}

	//--------------------------------------------------------------
	// PRIVATE FUNCTIONS
	//--------------------------------------------------------------
	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		_instance = this;
		// Reset creates the static report list, so AddGoalReport does nothing until this screen
		// has registered.
		Reset();
	}

	//--------------------------------------------------------------
	/// <summary>
	/// Called every update, make sure you call base.Update() during your
	/// overriden method
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// The state machine runs before the flash fade, so a FlashScore call during this frame's
		// state step already affects this frame's alpha.
		UpdateState();

		if( _scoreFlashTime > 0.0f )
		{
			_scoreFlashTime -= RealTime.deltaTime;
			// RealTime is NGUI's unscaled clock, so the fade runs even when time scale is 0. For
			// example, 0.1 s after FlashScore the alpha is 0.1 / 0.2 = 0.5. The last step can dip
			// below 0 for one frame before the else branch clamps it.
			_scoreFlash.alpha = _scoreFlashTime / FLASH_TWEEN_DUR;
		}
		else
			_scoreFlash.alpha = 0.0f;
	}

	//--------------------------------------------------------------
	void OnDestroy()
	{
		_instance = null;
	}

	public void OnLevelStart()
	{
		// Resetting the static count makes the first showing after a level start play fully
		// animated.
		_showScreenCount = 0;
	}

	//--------------------------------------------------------------
	protected override void OnShowScreen()
	{
		base.OnShowScreen();

		SoundManager.SetPitchMusic( 1.0f );

		// Any showing after the first since OnLevelStart skips the animations. With a count of 0
		// the screen animates, and the count becomes 1 at the end of this method.
		_wantSkip = _showScreenCount > 0;


		MissionSession sesh = MissionManager._pInstance._pCurrentSession;
		_missionWon = sesh._pHasWon;
		
		if (Facades<TrackingFacade>.Instance != null)
		{
			Dictionary<string, string> eventDict = new Dictionary<string, string>();
			eventDict.Add ("Level", GameDefines.GlobalDefines._pCurrentMissionIndex.ToString ());
			if (_missionWon)
				Facades<TrackingFacade>.Instance.LogParameterMetric ("Levels Success", eventDict);
			else
				Facades<TrackingFacade>.Instance.LogParameterMetric ("Levels Failed", eventDict);
		}

		if (_goldenMowerBase != null)
		{
			_goldenMowerBase.gameObject.SetActive(_missionWon);
		}

		if (_failedSpiltMilk != null)
		{
			_failedSpiltMilk.gameObject.SetActive(!_missionWon);
		}

		// Setup title
		if (_missionWon)
			_titleLocalise.key = LOCALIZE_WIN;
		else
			_titleLocalise.key = LOCALIZE_FAIL;

		_titleLocalise.AssignTextFromKey();

		_currentScoreRunningTotal = 0;

		// Mathf.RoundToInt sends halves to the even integer, so 12.5 becomes 12 and 13.5 becomes
		// 14.
		_scoreCollected = Mathf.RoundToInt(ManagerPoints._pInstance._pTotalComboScore);

		// Set the subtitle text
		_subTitle.text = _subtitle;


		// The counter starts from 0 and is raised stage by stage from _currentScoreRunningTotal.
		_scoreCounter.SetScore(0, 0.0f, true);

		string stateName = "Default";

		// Set the right state for the panels
		for (int i = 0, imax = _panelWidgets.Length; i < imax; ++i)
			_panelWidgets[i].TryChangeSet(stateName);

		// Ensure score panel has correct starting values
		_scoreWidgetScore.TryChangeSet(stateName);
		// Puts the score widget back at its tween-in start pose so a repeated showing animates
		// from the same place.
		_scoreWidgetScore.SetToTweenInStartPos();
		_scoreWidgetScore.SetToTweenInStartColor();
		_scoreWidgetScore.SetToTweenInStartScale();

		// Ensure high score panel has correct starting values
		_highScoreWidget.SetToTweenInStartColor();
		_highScoreWidget.SetToTweenInStartScale();

		// Ensure golden mower panel has correct starting values
		_goldenMower.SetToTweenInStartColor();
		_goldenMower.SetToTweenInStartScale();
		// Clears the "tweened in" flag so UpdateStateGoldenMower waits for a fresh tween.
		if (_goldenMowerScoreIcon != null)
		{
			_goldenMowerScoreIcon.SetStateConsideredTweenedIn(false);
			_goldenMowerScoreIcon.SetToTweenInStartColor();
			_goldenMowerScoreIcon.SetToTweenInStartPos();
			_goldenMowerScoreIcon.SetToTweenInStartScale();
		}
		
		// Check: Does the data match the goal icon?
		int totalNumOfGoals = _goalReportData.Count;
		int totalNumOfSlots = goalUIInfo != null ? goalUIInfo.Length : 0;
		// Reports beyond the slot count are ignored in report order. For example, 6 reports with 5
		// slots use only the first 5, whichever of them are required.
		if (totalNumOfGoals > totalNumOfSlots)
		{
			Debug.LogError("[Screen_GameOver] Attempted to show " + totalNumOfGoals + ", but max is " + totalNumOfSlots, gameObject);
			totalNumOfGoals = totalNumOfSlots;
		}

		// Sort goals by main goals first
		int numMainGoals = 0;
		int numSubGoals = 0;
		int numMainGoalsAchieved = 0;
		int numSubGoalsAchieved = 0;
		// The first pass counts required and optional goals so the second pass knows where
		// optional goals start.
		for (int idx = 0; idx < totalNumOfGoals; ++idx)
		{
			// Safety check
			if (_goalReportData[idx] == null)
				continue;

			if (_goalReportData[idx]._requiredForWin)
				numMainGoals += 1;
			else
				numSubGoals += 1;
		}

		int mainGoalIdx = 0;
		// Example: for reports [optional A, required B, optional C, required D], numMainGoals is
		// 2, so B goes to slot 0, D to 1, A to 2 and C to 3.
		int subGoalIdx = numMainGoals;
		_sortedData.Clear();
		// The array has one entry per considered goal, indexed by sorted slot rather than report
		// index.
		_goalRewards = new GoalRewards[totalNumOfGoals];
		// Any unachieved goal clears this flag, so with zero goals the trophy still counts as
		// achieved.
		_achievedGoldenMower = true;
		for (int idx = 0; idx < totalNumOfGoals; ++idx)
		{
			bool isAchieved = _goalReportData[idx]._isAchieved;
			bool isRequiredForWin = _goalReportData[idx]._requiredForWin;

			int finalIndex = 0;
			if (isRequiredForWin)
				finalIndex = mainGoalIdx++;
			else
				finalIndex = subGoalIdx++;
			
			// Sort our goals (0, 1, 2, ..., Main goals, 3, 4, 5, 6, ..., Sub goals)
			_sortedData[finalIndex] = _goalReportData[idx];
			
			if (isAchieved)
			{
				if (Facades<TrackingFacade>.Instance != null)
				{
					Dictionary<string, string> eventDict = new Dictionary<string, string>();
					// Tracking uses the report index idx, not the sorted slot.
					eventDict.Add ("Mission", "Mission " + idx);
					Facades<TrackingFacade>.Instance.LogParameterMetric ("Results: Level " + GameDefines.GlobalDefines._pCurrentMissionIndex.ToString (), eventDict);
					Dictionary<string, string> granteventDict = new Dictionary<string, string>();
					granteventDict.Add ("Level", GameDefines.GlobalDefines._pCurrentMissionIndex.ToString ());
					Facades<TrackingFacade>.Instance.LogParameterMetric ("Results: Mission " + idx, granteventDict);
				}
				if (isRequiredForWin)
					numMainGoalsAchieved += 1;
				else
					numSubGoalsAchieved += 1;
				
				_goalRewards[finalIndex]._scoreRewarded = _goalReportData[idx]._score;
				if (GameChangers._pGameChangerScore)
					_goalRewards[finalIndex]._scoreRewarded = (int)Mathf.Round(_goalRewards[finalIndex]._scoreRewarded * 1.25f);
			}
			else
			{
				_achievedGoldenMower = false;
			}
		
			goalUIInfo[finalIndex].label.text = _goalReportData[idx]._goalTitle;
			// The label colour follows the achieved flag: colorSuccess or colorFail.
			goalUIInfo[finalIndex].label.color = _goalReportData[idx]._isAchieved ? colorSuccess : colorFail;

			// Goal icon
			string iconToUse = ResolveGoalIcon(_goalReportData[idx]);
			goalUIInfo[finalIndex].goalIcon.spriteName = iconToUse;
			{
				// The overlay shows only for rows whose resolved icon is the generic item
				// background.
				bool isItem = iconToUse == GOALICON_USE_ITEM;
				goalUIInfo[finalIndex].goalIconOverlay.enabled = isItem;
				if (isItem)
				{
					goalUIInfo[finalIndex].goalIconOverlay.spriteName = _goalReportData[idx]._itemIcon;
				}
			}

			// Collect and Destroy rows replace the resolved icon with the goal's own item icon.
			// Their resolved icon still goes to _failedObjectiveSprite below.
			if (_goalReportData[idx]._type == EMissionGoal.Collect || _goalReportData[idx]._type == EMissionGoal.Destroy)
				goalUIInfo[finalIndex].goalIcon.spriteName = _goalReportData[idx]._itemIcon;

			// Score
			goalUIInfo[finalIndex]._metPanelWidget.SetStateConsideredTweenedIn(false);
			goalUIInfo[finalIndex]._metPanelWidget.SetToTweenInStartScale();
			goalUIInfo[finalIndex]._scoreIconDisplay.SetStateConsideredTweenedIn(false);
			goalUIInfo[finalIndex]._scoreIconDisplay.SetToTweenInStartColor();
			goalUIInfo[finalIndex]._scoreIconDisplay.SetToTweenInStartPos();
			goalUIInfo[finalIndex]._scoreIconDisplay.SetToTweenInStartScale();

			// Each required goal overwrites these, so the last required goal in report order is
			// the one shown.
			if (isRequiredForWin)
			{
				_failedObjectiveLabel.text = _goalReportData[idx]._goalTitle;
				_failedObjectiveSprite.spriteName = iconToUse;
			}
		}

		// Exposed statically for other code; set here, before the trophy is revealed.
		_pIsTrophyAchieved = _achievedGoldenMower;
		if (_achievedGoldenMower)
		{
			if (Facades<TrackingFacade>.Instance != null)
			{
				Dictionary<string, string> eventDict = new Dictionary<string, string>();
				eventDict.Add ("Level", GameDefines.GlobalDefines._pCurrentMissionIndex.ToString ());
				Facades<TrackingFacade>.Instance.LogParameterMetric ("Results: Trophy", eventDict);
			}
			int trophyScore = sesh._pMissionDef._pTrophyPointsWorth;
			// The mission's trophy points go to ManagerPoints, and the rounded trophy score it
			// then reports becomes the bonus added in STATE_GOLDEN_MOWER.
			ManagerPoints._pInstance.ScoreTrophyAchieved(trophyScore);
			_goldenMowerScore = (int)Mathf.Round(ManagerPoints._pInstance._pTrophyScore);
		}

		// The callback stores the returned score both on the label and in _oldScore, which
		// StartStateHighScore compares with _totalScore.
		WebDemo.GetHighScores( 1, delegate( int index, int pos, int score, string name, string fbid )
		{
			_hiScore.text = score.ToString();
			_oldScore = score;
		});

		_labelMainGoalProgress.text = numMainGoalsAchieved + "/" + numMainGoals;
		_labelSubGoalProgress.text = numSubGoalsAchieved + "/" + numSubGoals;

		// When skipping, both button groups are hidden here and STATE_COMPLETE shows the complete
		// buttons later. Otherwise only the skip button shows.
		if (_wantSkip)
		{
			HideSkipButton();
			HideCompleteButtons();
		}
		else
		{
			// Don't know the results of the rank yet, so hide the buttons first
			ShowSkipButton();
		}

		// The high-score check uses ManagerPoints' mission total, truncated by the cast (1234.9
		// becomes 1234), not the running total built by AddScore.
		_totalScore = (int)ManagerPoints._pInstance._pTotalMissionScore;
		
		// A win waits for the screen tween in STATE_WAITING_SCREEN, and a loss goes through
		// STATE_FAIL_INTRO. Both reach STATE_SCORE next.
		if( _missionWon )
		{
			PlaySound( "Hud_Success", 0.0f );
			ChangeState( DISPLAY_STATE.STATE_WAITING_SCREEN );
		}
		else
		{
			PlaySound( "Hud_Failure", 0.0f );
			ChangeState( DISPLAY_STATE.STATE_FAIL_INTRO );
		}
		
		if (_leaderboardRef != null)
		{
			_leaderboardRef.OnShow();
		}
		
		// Incremented last, so _wantSkip above was based on the count before this showing.
		_showScreenCount++;
	}

	//--------------------------------------------------------------
	private void setBtnVisible(UIButton btnObject, bool isEnabled)
	{
		// Returns early when there is no button or it is already in the requested active state.
		if (btnObject == null || btnObject.gameObject.activeInHierarchy == isEnabled)
			return;
		btnObject.gameObject.SetActive(isEnabled);
	}
	
	/// <summary>
	/// Static, so it is shared across instances. It is reset only by OnLevelStart.
	/// </summary>
	private static int _showScreenCount = 0;
	
	//--------------------------------------------------------------
	protected override void OnExitScreen()
	{
		base.OnExitScreen();

		// Clears the running total and collected score so the next showing starts from 0.
		ResetScores();
	}

	//--------------------------------------------------------------
	public static string Subtitle
	{
		set { _subtitle = value; }
	}

	//--------------------------------------------------------------
	public static bool _pIsHighScoreAchieved { get; private set; }
	/// <summary>
	/// _pIsHighScoreAchieved is set in StartStateHighScore, and _pIsTrophyAchieved is set in
	/// OnShowScreen.
	/// </summary>
	public static bool _pIsTrophyAchieved { get; private set; }

	//--------------------------------------------------------------
	public static void AddGoalReport( ref MissionGoal goal )
	{
		// A report is dropped when the list has not been created, when the goal is null, or when
		// the goal is not flagged to show in results.
		if( _goalReportData == null )
			return;

		if( goal == null )
			return;

		if( !goal._pIsShowResult )
			return;

		GoalReportData data = new GoalReportData();
		data._goalTitle = goal.GetResultText();
		data._isAchieved = goal._pIsAchieved;
		data._progress = goal._pCurrentProgress;
		data._numStars = 0;
		data._maxStars = 0;
		data._requiredForWin = goal._pIsRequiredForWin;
		data._score = goal._pScore;
		data._goalId = goal._pUid;

		data._type = goal._pType;

		data._itemIcon = goal._pGuiIconName;

		// Fallback icons apply only when the goal supplies none. A boost type that matches no case
		// leaves _itemIcon null.
		if (goal._pGuiIconName == null)
		{
			if (goal._pType == EMissionGoal.Boost)
			{
				// Boost goals must be MissionGoal_Boost instances; any other type makes this cast
				// throw InvalidCastException.
				MissionGoal_Boost boost = (MissionGoal_Boost)goal;
				string boostIcon = null;
				switch (boost._pBoostType)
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
				
				data._itemIcon = boostIcon;
			}
			else if (goal._pType == EMissionGoal.Points)
			{
				data._itemIcon = "score_leaderboardIcon";
			}
			else if (goal._pType == EMissionGoal.Time)
			{
				data._itemIcon = "boostIcons_TimeLapse";
			}
			else if (goal._pType == EMissionGoal.Destroy)
			{
				data._itemIcon = "boostIcons_DamageBlast";
			}
		}

		// Report order matters: it sets the order within the required and optional groups and
		// decides which required goal fills the failed-objective display.
		_goalReportData.Add( data );
	}

	//--------------------------------------------------------------
	public static void Reset()
	{
		// Replaces the list rather than clearing it, so every earlier report is dropped.
		_goalReportData = new List<GoalReportData>();
	}

	//--------------------------------------------------------------
	/// <summary>
	/// Flashes the score graphic
	/// </summary>
	public void FlashScore()
	{
		// Update turns this countdown into the flash sprite's fading alpha.
		_scoreFlashTime = FLASH_TWEEN_DUR;
	}

	//--------------------------------------------------------------
	string ResolveGoalIcon( GoalReportData data )
	{
		// Types not listed return null. Points, Time, Exit and Boost all map to the generic item
		// background, so their _itemIcon appears as the overlay.
		switch( data._type )
		{
			case EMissionGoal.Boost:
				return GOALICON_USE_ITEM; //Because the item graphic will be replaced anyway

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

		return null;
	}

	//--------------------------------------------------------------
	void ChangeState( DISPLAY_STATE newState )
	{
		// Start methods run synchronously and may call ChangeState themselves. When skipping, one
		// call can cascade through several states until one waits, such as the save-score popup.
		_currentState = newState;

		switch( _currentState )
		{
			case DISPLAY_STATE.STATE_WAITING_SCREEN:
				StartStateWaitingScreen();
				break;

			case DISPLAY_STATE.STATE_SCORE:
				StartStateScore();
				break;

			// Only slots 0 to 3 are revealed by states, and STATE_GOAL_4 always hands over to
			// STATE_GOLDEN_MOWER.
			case DISPLAY_STATE.STATE_GOAL_1:
				StartStateGoal( 0, DISPLAY_STATE.STATE_GOAL_2 );
				break;

			case DISPLAY_STATE.STATE_GOAL_2:
				StartStateGoal( 1, DISPLAY_STATE.STATE_GOAL_3 );
				break;

			case DISPLAY_STATE.STATE_GOAL_3:
				StartStateGoal( 2, DISPLAY_STATE.STATE_GOAL_4 );
				break;

			case DISPLAY_STATE.STATE_GOAL_4:
				StartStateGoal( 3, DISPLAY_STATE.STATE_GOLDEN_MOWER );
				break;

			case DISPLAY_STATE.STATE_GOLDEN_MOWER:
				StartStateGoldenMower();
				break;

			case DISPLAY_STATE.STATE_SAVE_SCORE:
				StartStateSaveScore();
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

	//--------------------------------------------------------------
	void UpdateState()
	{
		// Polled once per frame from Update to drive whatever the current state is waiting for.
		switch( _currentState )
		{
			case DISPLAY_STATE.STATE_WAITING_SCREEN:
				UpdateStateWaitingScreen();
				break;

			case DISPLAY_STATE.STATE_SCORE:
				UpdateStateScore();
				break;

			case DISPLAY_STATE.STATE_GOAL_1:
				UpdateStateGoal( 0, DISPLAY_STATE.STATE_GOAL_2 );
				break;

			case DISPLAY_STATE.STATE_GOAL_2:
				UpdateStateGoal( 1, DISPLAY_STATE.STATE_GOAL_3 );
				break;

			case DISPLAY_STATE.STATE_GOAL_3:
				UpdateStateGoal( 2, DISPLAY_STATE.STATE_GOAL_4 );
				break;

			case DISPLAY_STATE.STATE_GOAL_4:
				UpdateStateGoal( 3, DISPLAY_STATE.STATE_GOLDEN_MOWER );
				break;

			case DISPLAY_STATE.STATE_GOLDEN_MOWER:
				UpdateStateGoldenMower();
				break;

			case DISPLAY_STATE.STATE_SAVE_SCORE:
				UpdateStateSaveScore();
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

	//--------------------------------------------------------------
	void StartStateWaitingScreen()
	{
	}

	//--------------------------------------------------------------
	void UpdateStateWaitingScreen()
	{
		// Stays here while the screen itself is still tweening in.
		if( _pCurrentTweenType == ScreenTweenType.TweenIn )
			return;

		ChangeState( DISPLAY_STATE.STATE_SCORE );
	}

	//--------------------------------------------------------------
	void StartStateGoal( int goalIndex, DISPLAY_STATE nextState )
	{
		// A mission that shows fewer goals than there are slots passes over the empty ones.
		if( !_sortedData.ContainsKey( goalIndex ) )
		{
			// This can chain: with two goals, entering STATE_GOAL_3 falls straight through
			// STATE_GOAL_4 into STATE_GOLDEN_MOWER within one call.
			ChangeState( nextState );
			return;
		}

		bool isAchieved = _sortedData[ goalIndex ]._isAchieved;

		// Resetting the substate lets UpdateGoal handle this goal's reward stage.
		_currentSubState = DISPLAY_SUBSTATE.SUBSTATE_SCORE;

		if( isAchieved )
			PlaySound( SOUND_RESULT_TICK, 0.0f );
		else
			PlaySound( SOUND_RESULT_CROSS, 0.0f );

		goalUIInfo[ goalIndex ]._tickRef.enabled = isAchieved;
		goalUIInfo[ goalIndex ]._crossRef.enabled = !isAchieved;

		goalUIInfo[ goalIndex ]._metPanelWidget.TweenIn();

		// A missed goal also shakes its cross for half a second.
		if( !isAchieved )
			goalUIInfo[ goalIndex ]._crossBuzz.BuzzForSeconds( 0.5f );

		// Skipping adds the reward to the total at once and moves to the next goal without waiting
		// for any tween.
		if( _wantSkip )
		{
			SetGoalImmediate( goalIndex );

			ChangeState( nextState );
		}
		else
		{
			EvalScoreDisplay( goalIndex );
		}
	}

	//--------------------------------------------------------------
	void UpdateStateGoal( int goalIndex, DISPLAY_STATE nextState )
	{
		if (UpdateGoal(goalIndex))
			ChangeState(nextState);
	}

	//--------------------------------------------------------------
	void SetGoalImmediate( int goalIndex )
	{
		// evalOnly adds the reward to the running total without setting the label or tweening the
		// score icon. The counter is refreshed only when the reward is positive.
		EvalScoreDisplay( goalIndex, true );

		if( _goalRewards[ goalIndex ]._scoreRewarded > 0 )
			UpdateScoreCounter( "Goal " + goalIndex );
	}

	//--------------------------------------------------------------
	// Returns true if all done
	bool UpdateGoal( int goalIndex )
	{
		// Advancing needs the met panel idle, no reward tween pending and the score icon idle
		// again after its tween-out.
		bool doNext = goalUIInfo[ goalIndex ]._metPanelWidget._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE;
		
		switch( _currentSubState )
		{
			case DISPLAY_SUBSTATE.SUBSTATE_SCORE:

				// Score elements are transitioning?
				doNext &= !_tweeningObjectiveScore;
				doNext &= goalUIInfo[ goalIndex ]._scoreIconDisplay._pTweenType == ScreenObjectTransitionWidget.TweenType.IDLE;
				// Runs every frame, so the score icon is tweened out on the first frame it reports
				// TWEENED_IN.
				UpdateScoreDisplay( goalIndex );
				goalUIInfo[ goalIndex ]._scoreLabel.MarkAsChanged();
				if( doNext )
				{
					{
						// Zero rewards, including every unachieved goal, advance without touching
						// the counter or the flash.
						if( _goalRewards[ goalIndex ]._scoreRewarded > 0 )
						{
							UpdateScoreCounter( "Goal " + goalIndex );

							FlashScore();
						}

						_currentSubState = DISPLAY_SUBSTATE.SUBSTATE_COMPLETE;
					}
				}
				break;
		}

		return doNext;
	}

	//--------------------------------------------------------------
	void EvalScoreDisplay( int goalID, bool evalOnly = false )
	{
		// Only achieved goals add score and show the icon. An achieved goal with a reward of 0
		// still tweens its icon.
		if( _sortedData[ goalID ]._isAchieved )
		{
			int score = _goalRewards[ goalID ]._scoreRewarded;

			if( !evalOnly )
			{
				goalUIInfo[ goalID ]._scoreLabel.text = score.ToString();
				goalUIInfo[ goalID ]._scoreIconDisplay.TweenIn();
			}
			AddScore( score, "Goal " + goalID );

			// UpdateScoreDisplay clears this flag once the icon arrives, which releases
			// UpdateGoal.
			if( !evalOnly )
				_tweeningObjectiveScore = true;
		}
	}

	//--------------------------------------------------------------
	void UpdateScoreDisplay( int goalID )
	{
		if ( _tweeningObjectiveScore && goalUIInfo[ goalID ]._scoreIconDisplay._pTweenType == ScreenObjectTransitionWidget.TweenType.TWEENED_IN )
		{
			PlaySound( SOUND_RESULT_SCORE, 0.0f );

			goalUIInfo[ goalID ]._scoreIconDisplay.TweenOut();
			_tweeningObjectiveScore = false;
		}
	}

	//--------------------------------------------------------------
	void StartStateScore()
	{
		if( _wantSkip )
		{
			// Skip path: the collected score is added only if positive, but the counter is
			// refreshed either way before the goals start.
			if( _scoreCollected > 0 )
				AddScore( _scoreCollected, "Collected" );

			UpdateScoreCounter( "Collected" );

			ChangeState( DISPLAY_STATE.STATE_GOAL_1 );
		}
		else
		{
			// With nothing collected, the score widget is never shown and the goals start at once.
			if( _scoreCollected > 0 )
			{
				_scoreLabelScore.text = _scoreCollected.ToString();
				AddScore( _scoreCollected, "Collected" );
			}
			else
			{
				ChangeState( DISPLAY_STATE.STATE_GOAL_1 );
				return;
			}

			_scoreWidgetScore.TryChangeSet( "Default" );
			_scoreWidgetScore.TweenIn();

			// Marks the first TWEENED_IN arrival still to come.
			_tweeningElementIn = true;
		}
	}

	//--------------------------------------------------------------
	void UpdateStateScore()
	{
		// The first frame that finds TWEENED_IN starts the tween-out and plays the sound. A later
		// frame that finds TWEENED_IN with the flag cleared pushes the collected score to the
		// counter and moves on.
		if( _scoreWidgetScore._pTweenType == ScreenObjectTransitionWidget.TweenType.TWEENED_IN )
		{
			if( _tweeningElementIn )
			{
				_tweeningElementIn = false;

				_scoreWidgetScore.TweenOut();

				PlaySound( SOUND_RESULT_SCORE, 0.0f );
			}
			else
			{
				FlashScore();

				UpdateScoreCounter( "Collected" );

				ChangeState( DISPLAY_STATE.STATE_GOAL_1 );

				// Cleared after ChangeState; the goal states do not read it.
				_scoreCollected = 0;
			}
		}
	}

	//--------------------------------------------------------------
	void StartStateHighScore()
	{
		// The comparison is strict, so a total of 500 against an old best of 500 is not a high
		// score.
		_pIsHighScoreAchieved = _totalScore > _oldScore;

		if( _wantSkip )
		{
			if (_totalScore > _oldScore)
			{
				_hiScore.text = _totalScore.ToString();
				// The counter jumps to _totalScore, which can differ from the running total shown
				// so far.
				_scoreCounter.SetScore(_totalScore, 0.0f, false);
				_highScoreWidget.TweenIn();
			}

			ChangeState(DISPLAY_STATE.STATE_COMPLETE);
		}
		else
		{
			// Without skip, UpdateStateHighScore waits for the banner to finish tweening in. With
			// no new best it goes straight to STATE_COMPLETE.
			if (_totalScore > _oldScore)
			{
				_hiScore.text = _totalScore.ToString();
				_scoreCounter.SetScore(_totalScore, 0.0f, false);

				PlaySound( SOUND_RESULT_HISCORE, 0.0f );
				_highScoreWidget.TweenIn();
			}
			else
			{
				ChangeState(DISPLAY_STATE.STATE_COMPLETE);
			}
		}
	}

	//--------------------------------------------------------------
	void UpdateStateHighScore()
	{
		// Advances once the high-score banner has fully tweened in.
		if ( _highScoreWidget._pTweenType == ScreenObjectTransitionWidget.TweenType.TWEENED_IN )
			ChangeState( DISPLAY_STATE.STATE_COMPLETE );
	}

	//--------------------------------------------------------------
	void StartStateGoldenMower()
	{
		// Without the trophy, the stage still refreshes the counter and moves to STATE_SAVE_SCORE,
		// but without a flash.
		if( !_achievedGoldenMower)
		{
			EndStateGoldenMower( false );
			return;
		}

		// The bonus is added to the running total before any branch, so skip and non-skip paths
		// reach the same total.
		EvalGoldenMowerScore();

		if( _wantSkip )
		{
			EndStateGoldenMower( false );
		}
		else if( _missionWon )
		{
			// On a win the trophy tweens in first and its score follows in UpdateStateGoldenMower.
			// Otherwise the score icon starts directly.
			PlaySound( SOUND_RESULT_TROPHY, 0.0f );

			_goldenMower.TweenIn();
			_currentSubState = DISPLAY_SUBSTATE.SUBSTATE_TROPHY;
		}
		else
		{
			StartGoldenMowerScore();
		}
	}

	//--------------------------------------------------------------
	void UpdateStateGoldenMower()
	{
		switch( _currentSubState )
		{
			case DISPLAY_SUBSTATE.SUBSTATE_TROPHY:
				// Once the trophy is in, the score icon is started, or the stage ends if skip was
				// pressed meanwhile.
				if( _goldenMower._pTweenType == ScreenObjectTransitionWidget.TweenType.TWEENED_IN )
				{
					if( _wantSkip )
					{
						EndStateGoldenMower( false );
					}
					else
					{
						StartGoldenMowerScore();
					}
				}
				break;

			case DISPLAY_SUBSTATE.SUBSTATE_SCORE:
				if( _goldenMowerScoreIcon == null )
					break;

				if( _goldenMowerScoreIcon._pTweenType == ScreenObjectTransitionWidget.TweenType.TWEENED_IN )
				{
					// Same two-arrival pattern as UpdateStateScore: the first TWEENED_IN starts
					// the tween-out, and a later one ends the stage with a flash.
					if( _tweeningGoldenMowerScore )
					{
						EndGoldenMowerScore();
					}
					else
					{
						EndStateGoldenMower( true );
					}
				}
				break;
		}
	}

	//--------------------------------------------------------------
	void EvalGoldenMowerScore()
	{
		if( _achievedGoldenMower )
		{
			AddScore( _goldenMowerScore, "Golden Mower" );

			if( _goldenMowerScoreLabel != null )
				_goldenMowerScoreLabel.text = _goldenMowerScore.ToString();
		}
	}

	//--------------------------------------------------------------
	void StartGoldenMowerScore()
	{
		PlaySound( SOUND_RESULT_SCORE, 0.0f );

		if( _goldenMowerScoreIcon != null )
			_goldenMowerScoreIcon.TweenIn();

		_currentSubState = DISPLAY_SUBSTATE.SUBSTATE_SCORE;
		_tweeningGoldenMowerScore = true;
	}

	//--------------------------------------------------------------
	void EndGoldenMowerScore()
	{
		if( _goldenMowerScoreIcon != null )
			_goldenMowerScoreIcon.TweenOut();

		_tweeningGoldenMowerScore = false;
	}

	//--------------------------------------------------------------
	void EndStateGoldenMower( bool doFlashScore )
	{
		// On skip paths the trophy may never have tweened, so it is snapped to its end pose here.
		if (_achievedGoldenMower && !_goldenMower._pConsideredTweenedIn)
		{
			_goldenMower.SetStateConsideredTweenedIn (true);
			_goldenMower.SetToTweenInEndColor ();
			_goldenMower.SetToTweenInEndPos ();
			_goldenMower.SetToTweenInEndScale ();
		}
		
		UpdateScoreCounter( "Golden Mower" );
		
		if( doFlashScore )
			FlashScore();

		ChangeState( DISPLAY_STATE.STATE_SAVE_SCORE );
	}

	//--------------------------------------------------------------
	void StartStateSaveScore()
	{
		if( _missionWon )
		{
			// On a win the state machine idles in STATE_SAVE_SCORE until the popup's callback
			// refreshes the leaderboard and moves to STATE_HI_SCORE. A loss skips the popup.
			Screen_SaveScorePopUp.ManualShow( _totalScore, WebDemo._pDefaultPlayerName, delegate() { if (_leaderboardRef != null) _leaderboardRef.OnShow(); ChangeState( DISPLAY_STATE.STATE_HI_SCORE ); } );
		}
		else
		{
			ChangeState( DISPLAY_STATE.STATE_HI_SCORE );
		}
	}
	//--------------------------------------------------------------
	void UpdateStateSaveScore()
	{
	}

	//--------------------------------------------------------------
	void StartStateFailIntro()
	{
	}

	//--------------------------------------------------------------
	void UpdateStateFailIntro()
	{
		// Waits until the screen has no tween running at all, not only until the tween-in is over.
		if( _pCurrentTweenType != ScreenTweenType.None )
			return;

		_failedBuzz.BuzzForSeconds( 0.25f );

		ChangeState( DISPLAY_STATE.STATE_SCORE );
	}

	//--------------------------------------------------------------
	void StartStateComplete()
	{
		ShowCompleteButtons();
	}

	//--------------------------------------------------------------
	void UpdateStateComplete()
	{
	}

	//--------------------------------------------------------------
	public void ResetScores()
	{
		_currentScoreRunningTotal = 0;
		_scoreCollected = 0;
	}

	//--------------------------------------------------------------
	public void OnContinuePressed()
	{
		PlaySoundGUINext();
		Navigate( "Continue", false );
	}

	//--------------------------------------------------------------
	public void OnRetryPressed()
	{
		PlaySoundGUINext();
		Navigate( "Retry", false );
	}

	//--------------------------------------------------------------
	public void OnSkipPressed()
	{
		PlaySoundGUINext();

		// States already running keep going, but later Start methods take their skip branches, and
		// the trophy substate checks the flag as it advances.
		_wantSkip = true;
		ShowCompleteButtons();
	}

	//--------------------------------------------------------------
	void ShowCompleteButtons()
	{
		Debug.Log( "[Screen_GameOver] ShowCompleteButtons" );
		// Sets the active state, then asks the button's ScreenButton to enable or disable input
		// according to the third argument, keyed by this screen.
		System.Action<UIButton, bool, bool> fnLocalButtonHelper = (b, v, e) => {
			if (b == null)
				return;
			b.gameObject.SetActive(v);
			b.EnsureComponent<ScreenButton>().RequestDisableInput(!e, this);
		};
		fnLocalButtonHelper( _continueButton, true, true );
		fnLocalButtonHelper( _replayButton, true, true );
		// The grid is told to reposition because its children's active state just changed.
		if (_progressionButtonGrid != null)
			_progressionButtonGrid.repositionNow = true;
		HideSkipButton();
	}

	//--------------------------------------------------------------
	void HideCompleteButtons()
	{
		Debug.Log( "[Screen_GameOver] HideCompleteButtons" );
		System.Action<UIButton> fnLocalButtonHelper = (b) => {
			if (b == null)
				return;
			b.gameObject.SetActive(false);
		};
		fnLocalButtonHelper(_continueButton);
		fnLocalButtonHelper(_replayButton);
	}

	//--------------------------------------------------------------
	void ShowSkipButton()
	{
		Debug.Log( "[Screen_GameOver] ShowSkipButton" );
		// Showing the skip button always hides the complete buttons, so the two groups never show
		// together from these helpers.
		_skipButton.gameObject.SetActive( true );
		HideCompleteButtons();
	}

	//--------------------------------------------------------------
	void HideSkipButton()
	{
		Debug.Log( "[Screen_GameOver] HideSkipButton" );
		_skipButton.gameObject.SetActive( false );
	}

	//--------------------------------------------------------------
	void AddScore( int score, string context )
	{
		Debug.Log( "[Screen_GameOver] Adding score '" + score + "' from '" + context + "'" );
		// Only changes the total. The on-screen counter changes only through UpdateScoreCounter.
		_currentScoreRunningTotal += score;
	}

	//--------------------------------------------------------------
	void UpdateScoreCounter( string context )
	{
		Debug.Log( "[Screen_GameOver] Updating score counter from '" + context + "'" );
		if (_scoreCounter != null)
			_scoreCounter.SetScore( _currentScoreRunningTotal, 0.0f, false );
	}
}
