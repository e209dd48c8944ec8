/*
 * Drives the mission brief screen shown before play. On each show it reads the current mission's
 * entry from the global mission JSON into one reusable MissionDefinition. It then fills the title,
 * brief text, recommended boosts, game-changer ticks, goal bars (ticked from saved stats),
 * equipped boost icons and the personal high score. Tutorial levels 1 and 2 hide panels and start
 * tutorial steps. When the database reports a Facebook login, it asks for a score to beat and
 * shows that entry's name, score and picture. While a login started here is pending, every press
 * handler returns early and Update spins the spinner.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class Screen_Brief : ProjectScreenBase
{
	/// <summary>
	/// Set in OnRegisterScreen and read through _pInstance; it stays null until this screen
	/// registers.
	/// </summary>
	private static Screen_Brief _instance;

	// Editor
	public GameObject _popUpRef;
	public GameObject _changerPanelRef;
	public GameObject _boostPanelRef;
	public UISprite	 _tutorialPointer;
	public UISprite _tutorialGoalPointer;
	public UISprite _tutorialBoostPointer;
	public UIButton	_backBtnRef;
	public UIButton	_playBtnRef;
	public UIButton[]	_boostBtns;
	public UILabel	_titleText;
	public UILabel	_missionBriefLabel;
	public UITexture _profilePicRef;
	public UILabel	_nameToBeat;
	public UILabel	_scoreToBeat;
	public GameObject _FB_LoggedInRef;
	public GameObject _FB_LoggedOutRef;
	public UISprite	_FB_Spinner;
	public UISprite _padLock01;
	public UISprite _padLock02;
	public UISprite _trophyRef;
	public UILabel	_mainGoalLabel;
	public UILabel	_subGoalLabel;
	public GameObject _hiScorePanel;
	public UILabel _hiScoreText;
	public UISprite[]	_boostIconRefs;
	public GameObject[]	_changerTicks;
	public UIButton[]	_changerButtons;
	public UISprite[]	_recomendedSprites;
	public GoalBar[]	_goalBars;
	public UIAtlas _npcAtlas;

	/// <summary>
	/// Hidden from the inspector and assigned dummyDef once OnShowScreen has filled it from the
	/// current mission.
	/// </summary>
	[HideInInspector] public MissionDefinition _missionBoostInfo;
	/// <summary>
	/// Created once in OnInitialise and refilled by ConfigData.ReadConfig on every show, and again
	/// inside populateGoalBars.
	/// </summary>
	MissionDefinition dummyDef;

	/// <summary>
	/// Fetched from playerProgressionFacade.Instance in OnShowScreen, so it is unset until the
	/// screen is first shown.
	/// </summary>
	private playerProgressionFacade _ppf;
	
	// UBER HACK: tells us whether we should do a 'fade in'
	private bool _doFadeIn;

	/// <summary>
	/// True from OnFacebookLoginPressed until the login's second callback runs. While set, the
	/// spinner turns and all press handlers return at once.
	/// </summary>
	private bool _isWaitingForLogin;

	// Cached components
	private ScreenButton _backButton;
	/// <summary>
	/// ScreenButton wrappers built in Awake. The two arrays match the editor arrays index for index
	/// and hold null where an editor slot is empty.
	/// </summary>
	private ScreenButton _playButton;
	private ScreenButton[] _boostButtons;
	private ScreenButton[] _changerButtonsInt;

	// Accessors
	public static Screen_Brief _pInstance
	{
		get { return _instance; }
	}
	/// <summary>
	/// Read by OnShowScreen to pick the "FadeIn" or "Default" widget set. Nothing here resets it,
	/// so the value holds until it is set again.
	/// </summary>
	public bool _pDoFadeIn
	{
		get { return _doFadeIn; }
		set { _doFadeIn = value; }
	}

	/// <summary>
	/// Wraps each wired UIButton in a ScreenButton so input can be disabled per requesting context.
	/// Unwired slots are skipped.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		if (_backBtnRef != null)
		{
			_backButton = _backBtnRef.EnsureComponent<ScreenButton>();
		}
		if (_playBtnRef != null)
		{
			_playButton = _playBtnRef.EnsureComponent<ScreenButton>();
		}
		if (_boostBtns != null)
		{
			_boostButtons = new ScreenButton[_boostBtns.Length];
			for (int i = 0; i < _boostBtns.Length; i++)
			{
				if (_boostBtns[i] != null)
				{
					_boostButtons[i] = _boostBtns[i].EnsureComponent<ScreenButton>();
				}
			}
		}
		if (_changerButtons != null)
		{
			_changerButtonsInt = new ScreenButton[_changerButtons.Length];
			for (int i = 0; i < _changerButtons.Length; i++)
			{
				if (_changerButtons[i] != null)
				{
					_changerButtonsInt[i] = _changerButtons[i].EnsureComponent<ScreenButton>();
				}
			}
		}
	}

	/// <summary>
	/// The spinner turns one degree per frame while waiting, so its speed follows the frame rate:
	/// at 60 fps a full turn takes six seconds.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if (_isWaitingForLogin)
		{
			_FB_Spinner.transform.Rotate(0, 0, 1.0f);
		}
	}

	/// <summary>
	/// Clears the boost screen's pre-brief flag, then logs one "Levels" metric and one "Levels:
	/// Game Changers" entry per filled boost slot. Example: mission index 4 with the left slot set
	/// to RADIUS logs the pair "Level4" → "RADIUS". Finally it follows the "InGame" link.
	/// </summary>
	public void OnPressedPlay()
	{
		if (_isWaitingForLogin) { return; }

		if (Screen_BoostSelect.Instance != null)
		{
			Screen_BoostSelect.Instance._preBriefFlow = false;
		}

        // Add trackers for game changer
        if (Facades<TrackingFacade>.Instance != null)
        {
			Dictionary<string, string> trackingparam = new Dictionary<string, string>();
			trackingparam.Add("Level", GameDefines.GlobalDefines._pCurrentMissionIndex.ToString());
			Facades<TrackingFacade>.Instance.LogParameterMetric("Levels", trackingparam);

			// NUM_BOOST_TYPES marks an empty slot, so only slots holding a real boost are logged.
			if (GameDefines.GlobalDefines._pBoostLeft < GameDefines.EBoostType.NUM_BOOST_TYPES)
			{
				trackingparam = new Dictionary<string, string>();
				trackingparam.Add("Level" + GameDefines.GlobalDefines._pCurrentMissionIndex.ToString(), GameDefines.GlobalDefines._pBoostLeft.ToString());
				Facades<TrackingFacade>.Instance.LogParameterMetric("Levels: Game Changers", trackingparam);
            }
			if (GameDefines.GlobalDefines._pBoostRight < GameDefines.EBoostType.NUM_BOOST_TYPES)
			{
				trackingparam = new Dictionary<string, string>();
				trackingparam.Add("Level" + GameDefines.GlobalDefines._pCurrentMissionIndex.ToString(), GameDefines.GlobalDefines._pBoostRight.ToString());
				Facades<TrackingFacade>.Instance.LogParameterMetric("Levels: Game Changers", trackingparam);
            }
			if (GameDefines.GlobalDefines._pBoostRight2 < GameDefines.EBoostType.NUM_BOOST_TYPES)
			{
				trackingparam = new Dictionary<string, string>();
				trackingparam.Add("Level" + GameDefines.GlobalDefines._pCurrentMissionIndex.ToString(), GameDefines.GlobalDefines._pBoostRight2.ToString());
				Facades<TrackingFacade>.Instance.LogParameterMetric("Levels: Game Changers", trackingparam);
            }
		}

		PlaySoundGUINext();
		Facades<FlowFacade>.Instance.FollowLink("InGame");
	}

	/// <summary>
	/// Clears the boost screen's pre-brief flag and returns to the previous screen in the flow.
	/// </summary>
	public void OnBackPressed()
	{
		if (_isWaitingForLogin) { return; }

        Screen_BoostSelect.Instance._preBriefFlow = false;
		PlaySoundGUIBack();
		Facades<FlowFacade>.Instance.GoBack();
	}

	/// <summary>
	/// At tutorial level 2 this also advances the tutorial dialogue. Setting _preBriefFlow tells
	/// the boost screen it was opened from here, and _pFade is turned off before navigating.
	/// </summary>
	public void OnBoostsPressed()
	{
		if (_isWaitingForLogin) { return; }

		if (_ppf._pTutorialLevel == 2)
		{
			Screen_DialogueOverlay._pInstance.OnNextPressed();
		}

		Screen_BoostSelect.Instance._preBriefFlow = true;
		Screen_BoostSelect.Instance._pFade = false;
		PlaySoundGUINext();
		Navigate("BoostSelect", false);
	}

	public void showTutorialGoalPointer()
	{
		_tutorialGoalPointer.enabled = true;
	}

	public void hideTutorialGoalPointer()
	{
		_tutorialGoalPointer.enabled = false;
	}

	public void showTutorialBoostPointer()
	{
		_tutorialBoostPointer.enabled = true;
	}

	public void hideTutorialBoostPointer()
	{
		_tutorialBoostPointer.enabled = false;
	}

	/// <summary>
	/// Forwards true with the caller's context to the back button's RequestDisableInput.
	/// enableBackBtn sends false with its own context. Both do nothing when no back button was
	/// wired.
	/// </summary>
	public void disableBackBtn(object context)
	{
		if (_backButton != null)
		{
			_backButton.RequestDisableInput(true, context);
		}
	}
	public void enableBackBtn(object context)
	{
		if (_backButton != null)
		{
			_backButton.RequestDisableInput(false, context);
		}
	}

	public void showTutorialPlayPointer()
	{
		_tutorialPointer.enabled = true;
	}

	public void hideTutorialPlayPointer()
	{
		_tutorialPointer.enabled = false;
	}
	
	/// <summary>
	/// Applies the same context-based disable to every cached boost button and skips empty slots.
	/// enableBoostSelect below is the matching release.
	/// </summary>
	public void disableBoostSelect(object context)
	{
		for(int i = 0; i < _boostButtons.Length; ++i)
		{
			if(_boostButtons[i] != null)
			{
				_boostButtons[i].RequestDisableInput(true, context);
			}
		}
	}
	public void enableBoostSelect(object context)
	{
		for(int i = 0; i < _boostButtons.Length; ++i)
		{
			if(_boostButtons[i] != null)
			{
				_boostButtons[i].RequestDisableInput(false, context);
			}
		}
	}

	/// <summary>
	/// Each of the three changer handlers applies one game-changer type with the SETUP_SHOW popup
	/// action and "Mission Brief" as the source. Its callback index is 0 for grass, 1 for score and
	/// 2 for time, the same order RefreshGameChangerButtons uses.
	/// </summary>
	public void OnChanger01Pressed()
	{
		if (_isWaitingForLogin) { return; }

		PlaySoundGUINext();
		GameChangers.ApplyGameChanger(GameDefines.EGameChangerType.GRASS, GameChangers.EPopupAction.SETUP_SHOW,
			(wasAttempted, wasSuccessful) => { OnGameChangerResult(0, wasSuccessful); }, "Mission Brief");
	}
	public void OnChanger02Pressed()
	{
		if (_isWaitingForLogin) { return; }

		PlaySoundGUINext();
		GameChangers.ApplyGameChanger(GameDefines.EGameChangerType.SCORE, GameChangers.EPopupAction.SETUP_SHOW,
			(wasAttempted, wasSuccessful) => { OnGameChangerResult(1, wasSuccessful); }, "Mission Brief");
	}
	public void OnChanger03Pressed()
	{
		if (_isWaitingForLogin) { return; }

		PlaySoundGUINext();
		GameChangers.ApplyGameChanger(GameDefines.EGameChangerType.TIME, GameChangers.EPopupAction.SETUP_SHOW,
			(wasAttempted, wasSuccessful) => { OnGameChangerResult(2, wasSuccessful); }, "Mission Brief");
	}

	/// <summary>
	/// Only a successful application refreshes the ticks and buttons. Otherwise the buttons stay as
	/// they were.
	/// </summary>
	private void OnGameChangerResult(int gameChangerIndex, bool result)
	{
		if (result)
		{
			RefreshGameChangerButtons();
		}
	}

	/// <summary>
	/// dummyDef must exist before OnShowScreen, because ReadConfig fills it in place.
	/// </summary>
	protected override void OnInitialise()
	{
		base.OnInitialise();
		
		dummyDef = MissionDefinition.CreateInstance(null);
	}

	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		_instance = this;
	}

	/// <summary>
	/// Clears the score-to-beat labels and picture before anything else, so a previous request's
	/// row is never shown for a new mission. If any mission lookup below fails, the method returns
	/// early and leaves titles and goals as last drawn.
	/// </summary>
	protected override void OnShowScreen()
	{
		if (_pDoFadeIn)
		{
			TryChangeWidgetSets(gameObject, "FadeIn");
		}
		else
		{
			TryChangeWidgetSets(gameObject, "Default");
		}

		clearHighscore();

		_ppf = playerProgressionFacade.Instance;

		_FB_Spinner.enabled = _isWaitingForLogin;

		base.OnShowScreen();

		// The zone maps the current mission id to a position in the mission array, and that
		// position must fall inside the array. Example: with 5 missions, index 5 or -1 ends the
		// refresh here.
		LitJson.JsonData missionList = GameDefines.GlobalDefines._pCurrentMissionData;
		if (missionList == null || missionList.IsArray == false)
		{
			return;
		}

		var zoneData = GameDefines.GlobalDefines.GetZoneData(GameDefines.GlobalDefines._pCurrentZoneIndex);
		if (zoneData == null) { return; }

		int missionIndex = zoneData.GetMissionIndex(GameDefines.GlobalDefines._pCurrentMissionId);
		if (missionIndex < 0 || missionIndex >= missionList.Count)
		{
			return;
		}
		ConfigData.ReadConfig(dummyDef, missionList[missionIndex]);

		if(_titleText != null)
		{
			_titleText.text			= dummyDef._pMissionName;
		}
		if(_missionBriefLabel != null)
		{
			_missionBriefLabel.text	= dummyDef._pMissionBrief;
        }

		_missionBoostInfo = dummyDef;
		// Recommended boosts and changer state come first, then goals, equipped boosts and the
		// high score. All of these read dummyDef or saved progress for this mission.
		SetRecommendedBoosts(dummyDef);
		RefreshGameChangerButtons();

		populateGoalBars();
		populateBoosts();
		
		populateHighScorePanel();

		////////////////////////////
		// Enable pop up pointer arrow
		///////////////////////////

		if (_ppf != null && _ppf._pTutorialLevel == 1)
		{
			// Tutorial level 1 hides both side panels, shows the play pointer and forces the left
			// boost slot to RADIUS.
			_changerPanelRef.SetActive(false);
			_boostPanelRef.SetActive(false);
			_tutorialPointer.enabled = true;
			GameDefines.GlobalDefines._pBoostLeft = GameDefines.EBoostType.RADIUS;
		}
		else if (_ppf != null && _ppf._pTutorialLevel == 2)
		{
			// Tutorial level 2 shows only the boost panel. The first visit starts the first brief
			// step and sets the state to 1; any later visit starts the second step and sets it to
			// 2.
			_changerPanelRef.SetActive(false);
			_boostPanelRef.SetActive(true);
			_tutorialPointer.enabled = false;
			if (TutorialManager.Instance._tutorial3BriefStates == 0)
			{
				TutorialManager.Instance.startTutorial("Tutorial3_briefScreen");
				TutorialManager.Instance._tutorial3BriefStates = 1;
			}
			else
			{
				TutorialManager.Instance.startTutorial("Tutorial3_briefScreen1");
				TutorialManager.Instance._tutorial3BriefStates = 2;
			}
		}
		else
		{
			// Outside the tutorial both panels show and the play pointer is hidden.
			_changerPanelRef.SetActive(true);
			_boostPanelRef.SetActive(true);

			if (_tutorialPointer != null)
			{
				_tutorialPointer.enabled = false;
			}
		}

		////////
		/// Facebook
		///////

		DatabaseManager dbMan = DatabaseManager.Instance;
		// The logged-in and logged-out widgets are exclusive, chosen by whether a database manager
		// exists and reports logged in and ready.
		bool isFbLoggedIn = (dbMan != null && dbMan._pIsLoggedInAndReady);
		_FB_LoggedInRef.SetActive(isFbLoggedIn);
		_FB_LoggedOutRef.SetActive(!isFbLoggedIn);

		// Only do this if we do not have any zone data error
		if (isFbLoggedIn && GameDefines.GlobalDefines._pZoneDataError == null)
		{
			// Replies arrive in OnScoreToBeatSuccess or OnScoreToBeatError.
			dbMan.makeScoreToBeatRequest(OnScoreToBeatSuccess, OnScoreToBeatError);
		}

	}

	// gameChangerIndex 0 = Grass
	// gameChangerIndex 1 = Score
	// gameChangerIndex 2 = Time
	private void RefreshGameChangerButtons()
	{
		// Index order is grass, score, time, so _changerTicks and _changerButtonsInt need at least
		// three entries in that order. An applied changer shows its tick and has its button
		// disabled under the shared used context. An unapplied one releases that context.
		bool[] applied = { GameChangers._pGameChangerGrass, GameChangers._pGameChangerScore, GameChangers._pGameChangerTime };
		for (int ii = 0; ii < applied.Length; ++ii)
		{
			if (_changerTicks[ii] != null)
			{
				_changerTicks[ii].gameObject.SetActive(applied[ii]);
			}

			if (_changerButtonsInt[ii] != null)
			{
				// Prevent pressing a game changer button that is already applied
				_changerButtonsInt[ii].RequestDisableInput(applied[ii], GameChangers._pGameChangerUsedContext);
			}
		}
	}

	/// <summary>
	/// Reads "first_name" from the reply and logs it. Null data is ignored.
	/// </summary>
	void onGotName(LitJson.JsonData jData)
	{
		if (jData != null)
		{
			var firstName = (string)jData.TryGet("first_name");
			Debug.LogError("FACEBOOK NAME: " + firstName);
		}
	}

	/// <summary>
	/// A null or empty reply falls back to the player's own name with a score of 0. Otherwise only
	/// the first row is shown.
	/// </summary>
	void OnScoreToBeatSuccess(List<FormDataEntry[]> response)
	{
		if (response == null || response.Count == 0)
		{
			showNoHighScore();
			return;
		}

		showHighScore(response[0]);
	}

	private void showHighScore(FormDataEntry[] row)
	{
		// A row with fewer than three entries is dropped, leaving the cleared labels. Keys that
		// are not found stay empty.
		if (row == null || row.Length < 3)
		{
			return;
		}

		string name = string.Empty;
		string position = string.Empty;
		string score = string.Empty;
		string fbId = string.Empty;
		for (int ii = 0, iiEnd = row.Length; ii < iiEnd; ++ii)
		{
			if (row[ii].key == "name")
			{
				name = row[ii].value;
			}
			else if (row[ii].key == "position")
			{
				position = row[ii].value;
			}
			else if (row[ii].key == "score")
			{
				score = row[ii].value;
			}
			else if (row[ii].key == "facebookID")
			{
				fbId = row[ii].value;
			}
		}

		_scoreToBeat.text = score;
		// Example: position "3" gives "3. " followed by the name. With no position key the label
		// starts with ". ".
		_nameToBeat.text = position + ". " + name;
		ShowFacebookProfile(fbId);


	}

	/// <summary>
	/// Shows the logged-in user's own name and picture with a score of "0".
	/// </summary>
	private void showNoHighScore()
	{
		_scoreToBeat.text = "0";
		_nameToBeat.text = Facades<FacebookFacade>.Instance._pUserName;
		ShowFacebookProfile(Facades<FacebookFacade>.Instance._pUserId);
	}

	private void clearHighscore()
	{
		_scoreToBeat.text = string.Empty;
		_nameToBeat.text = string.Empty;
		if(_profilePicRef != null)
		{
			_profilePicRef.mainTexture = null;
		}
	}

	/// <summary>
	/// NPC ids take their picture from _npcAtlas at once. Real ids request a "square" picture
	/// asynchronously, delivered to OnProfilePictureDownloaded.
	/// </summary>
	public void ShowFacebookProfile(string facebookId)
	{
		// Ignore request if no id
		if (string.IsNullOrEmpty(facebookId)) { return; }

		// Fetch their profile picture
		bool isNpcId = GameDefines.GlobalDefines.IsNpcFacebookId(facebookId);
		if (isNpcId)
		{
			GameDefines.GlobalDefines.SetNpcProfilePic(_profilePicRef, facebookId, _npcAtlas);
		}
		else
		{
			Facades<FacebookFacade>.Instance.GetProfilePic(facebookId, "square", OnProfilePictureDownloaded);
		}
	}

	private void OnProfilePictureDownloaded(Texture profilePicture)
	{
		if (profilePicture == null) { return; }
		if (_profilePicRef == null) { return; }		// our screen got destroyed already

		// Assign the profile picture
		_profilePicRef.mainTexture = profilePicture;
		// Shows the whole downloaded texture in case the widget's UV rect was changed elsewhere.
		_profilePicRef.uvRect = new Rect(0, 0, 1, 1);
	}

	/// <summary>
	/// Only logs a warning. The labels stay as clearHighscore left them.
	/// </summary>
	void OnScoreToBeatError(List<FormDataEntry[]> response)
	{
		Debug.LogWarning("Something went wrong getting score to beat from db");
	}

	/// <summary>
	/// For each icon slot, asks the boost screen for the equipped type and shows its icon only when
	/// a boost is set. Slots 1 and 2 have padlocks that stay on unless that slot is unlocked; slot
	/// 0 has none.
	/// </summary>
	private void populateBoosts()
	{
		for (int i = 0; i < _boostIconRefs.Length; ++i)
		{
			GameDefines.EBoostType bType = Screen_BoostSelect.Instance.GetBoostType(i);
			_boostIconRefs[i].enabled = false;
			if (bType != GameDefines.EBoostType.NUM_BOOST_TYPES)
			{

				_boostIconRefs[i].spriteName = Screen_BoostSelect.Instance._boostIconNames[(int)bType];
				_boostIconRefs[i].enabled = true;
			}
		}

		_padLock01.enabled = true;
		_padLock02.enabled = true;

		if(Screen_BoostSelect.Instance.IsBoostSlotUnlocked(1))
		{
			_padLock01.enabled = false;
		}

		if(Screen_BoostSelect.Instance.IsBoostSlotUnlocked(2))
		{
			_padLock02.enabled = false;
		}
	}

	/// <summary>
	/// Repeats OnShowScreen's mission lookup and refills dummyDef before reading its goals. All
	/// bars are hidden and unticked first. Goals that are null or not marked for the brief are
	/// skipped, and the rest fill bars in order.
	/// </summary>
	private void populateGoalBars()
	{
		LitJson.JsonData missionList = GameDefines.GlobalDefines._pCurrentMissionData;
		if (missionList == null || missionList.IsArray == false)
		{
			return;
		}

		var zoneData = GameDefines.GlobalDefines.GetZoneData(GameDefines.GlobalDefines._pCurrentZoneIndex);
		if (zoneData == null) { return; }

		int missionIndex = zoneData.GetMissionIndex(GameDefines.GlobalDefines._pCurrentMissionId);
		if (missionIndex < 0 || missionIndex >= missionList.Count)
		{
			return;
		}
		ConfigData.ReadConfig(dummyDef, missionList[missionIndex]);

		List<MissionGoal> missionGoalList = dummyDef._pGoalList;

		int goalIndex = 0;
		
		// Main goals required for Pro Medal
		int numMainGoal = 0;

		// Achieved goals required for Pro Medal
		int numMainGoalAchieved = 0;
		
		// Sub goals - goals which are optional
		int numSubGoal = 0;

		int numSubGoalAchieved = 0;


		// Reset goal icons first
		for (int i = 0; i < _goalBars.Length; ++i)
		{
			_goalBars[i].changeVisibility(false);
			_goalBars[i]._ticked.gameObject.SetActive(false);
		}

		// Stops when the bars run out, so extra goals are neither shown nor counted in the totals
		// below.
		for (int i = 0; i < missionGoalList.Count && goalIndex < _goalBars.Length; ++i)
		{
			if (missionGoalList[i] == null)
			{
				continue;
			}

			if (missionGoalList[i]._pIsShowBrief == false) { continue; }

			// Required goals count as main goals and the rest as sub goals, whether or not they
			// were achieved.
			_goalBars[goalIndex].changeVisibility(true);
			_goalBars[goalIndex]._goalLabel.text = missionGoalList[i].GetBriefText();
			if(missionGoalList[i]._pIsRequiredForWin)
			{
				numMainGoal++;
			}
			else
			{
				numSubGoal++;
			}
			

			// Tick off achieved goals of stored stats
			playerProgressionFacade.MissionStats storedStats = null;
			// Saved stats for the current mission are fetched once per shown goal. Each goal type
			// has its own list, matched to the goal by uid.
			if (_ppf != null)
			{
				storedStats = _ppf.getSavedMissionSessionStats(GameDefines.GlobalDefines._pCurrentMissionIndex, false);
			}

			// Do icon magic
			EMissionGoal type = missionGoalList[i]._pType;
			String extraBehindIcon = null;
			String iconName = missionGoalList[i]._pGuiIconName;
			// The overlay is off by default; only Boost and Points goals turn it on.
			_goalBars[goalIndex]._iconOverlayRef.enabled = false;

			switch(type)
			{
			case EMissionGoal.Boost :

				// get boost type
				MissionGoal_Boost boostGoal = (MissionGoal_Boost)missionGoalList[i];

				// tick in goals score
				if (storedStats != null)
				{
					List<playerProgressionFacade.boostStats> boostGoalList = storedStats._boostGoals;
					for (int j = 0; j < boostGoalList.Count; ++j)
					{
						if (missionGoalList[i]._pUid == boostGoalList[j]._uid)
						{
							// The tick follows the matching entry's achieved flag. If two entries
							// share a uid, the last one sets the tick and both are counted.
							_goalBars[goalIndex]._ticked.gameObject.SetActive(boostGoalList[j]._achieved);
							if(boostGoalList[j]._achieved && missionGoalList[i]._pIsRequiredForWin)
							{
								numMainGoalAchieved++;
							}
							else if(boostGoalList[j]._achieved)
							{
								numSubGoalAchieved++;
							}
						}
					}
				}

				GameDefines.EBoostType bType = boostGoal.getBoostTypeNumber();
				extraBehindIcon = "Goal_UseItemBG";
				// POWER_PLAY gets the generic panel icon; other boost types index the boost
				// screen's icon name table.
				if(bType != GameDefines.EBoostType.POWER_PLAY)
				{
					_goalBars[goalIndex]._iconOverlayRef.spriteName = Screen_BoostSelect.Instance._boostIconNames[(int)bType];
					_goalBars[goalIndex]._iconOverlayRef.enabled = true;
				}
				else // power play
				{
					_goalBars[goalIndex]._iconOverlayRef.spriteName = "BoostPanelIcon";
					_goalBars[goalIndex]._iconOverlayRef.enabled = true;
				}
				
				break;

			case EMissionGoal.Collect :
				// tick in goals score
				if (storedStats != null)
				{
					List<playerProgressionFacade.collectStats> collectGoalList = storedStats._collectedGoals;
					for (int j = 0; j < collectGoalList.Count; ++j)
					{
						if (missionGoalList[i]._pUid == collectGoalList[j]._uid)
						{
							_goalBars[goalIndex]._ticked.gameObject.SetActive(collectGoalList[j]._achieved);
							if(collectGoalList[j]._achieved && missionGoalList[i]._pIsRequiredForWin)
							{
								numMainGoalAchieved++;
							}
							else if(collectGoalList[j]._achieved)
							{
								numSubGoalAchieved++;
							}
						}
					}
				}
				extraBehindIcon = "Goal_CollectCowbells";
				break;

			case EMissionGoal.Combo :
				// tick in goals score
				if (storedStats != null)
				{
					List<playerProgressionFacade.comboStats> comboGoalList = storedStats._comboGoals;
					for (int j = 0; j < comboGoalList.Count; ++j)
					{
						if (missionGoalList[i]._pUid == comboGoalList[j]._uid)
						{
							_goalBars[goalIndex]._ticked.gameObject.SetActive(comboGoalList[j]._achieved);
							if(comboGoalList[j]._achieved && missionGoalList[i]._pIsRequiredForWin)
							{
								numMainGoalAchieved++;
							}
							else if(comboGoalList[j]._achieved)
							{
								numSubGoalAchieved++;
							}
						}
					}
				}
				extraBehindIcon = "Goal_Combo";
				break;

			case EMissionGoal.Destroy :
				// tick in goals score
				if (storedStats != null)
				{
					List<playerProgressionFacade.destroyStats> destroyGoalList = storedStats._destroyedGoals;
					for (int j = 0; j < destroyGoalList.Count; ++j)
					{
						if (missionGoalList[i]._pUid == destroyGoalList[j]._uid)
						{
							_goalBars[goalIndex]._ticked.gameObject.SetActive(destroyGoalList[j]._achieved);
							if(destroyGoalList[j]._achieved && missionGoalList[i]._pIsRequiredForWin)
							{
								numMainGoalAchieved++;
							}
							else if(destroyGoalList[j]._achieved)
							{
								numSubGoalAchieved++;
							}
						}
					}
				}
				extraBehindIcon = "Goal_Destruction";
				break;

			case EMissionGoal.Mow :
				// tick in goals score
				if (storedStats != null)
				{
					List<playerProgressionFacade.mowStats> mowGoalList = storedStats._mowGoals;
					for (int j = 0; j < mowGoalList.Count; ++j)
					{
						if (missionGoalList[i]._pUid == mowGoalList[j]._uid)
						{
							_goalBars[goalIndex]._ticked.gameObject.SetActive(mowGoalList[j]._achieved);
							if(mowGoalList[j]._achieved && missionGoalList[i]._pIsRequiredForWin)
							{
								numMainGoalAchieved++;
							}
							else if(mowGoalList[j]._achieved)
							{
								numSubGoalAchieved++;
							}
						}
					}
				}
				extraBehindIcon = "Goal_MowGrass";
				break;

			case EMissionGoal.Points :
				// tick in goals score
				if (storedStats != null)
				{
					List<playerProgressionFacade.pointsStats> ptsGoalList = storedStats._pointGoals;
					for (int j = 0; j < ptsGoalList.Count; ++j)
					{
						if (missionGoalList[i]._pUid == ptsGoalList[j]._uid)
						{
							_goalBars[goalIndex]._ticked.gameObject.SetActive(ptsGoalList[j]._achieved);
							if(ptsGoalList[j]._achieved && missionGoalList[i]._pIsRequiredForWin)
							{
								numMainGoalAchieved++;
							}
							else if(ptsGoalList[j]._achieved)
							{
								numSubGoalAchieved++;
							}
						}
					}
				}
				extraBehindIcon = "Goal_UseItemBG";
				_goalBars[goalIndex]._iconOverlayRef.spriteName = "score_leaderboardIcon";
				_goalBars[goalIndex]._iconOverlayRef.enabled = true;
				break;
			}

			// Use the goal's own icon if it has one, otherwise show the behind icon
			if (iconName != null && iconName != string.Empty)
			{
				_goalBars[goalIndex]._iconRef.spriteName = iconName; 
			}
			else
			{
				// For a goal type not handled by the switch, extraBehindIcon stays null.
				_goalBars[goalIndex]._iconRef.spriteName = extraBehindIcon;
			}

			goalIndex++;
		}

		// Display the number of goals achieved and the star trophy
		_mainGoalLabel.text = numMainGoalAchieved + "/" + numMainGoal;
		// Example: two of three required goals achieved and no optional goals gives "2/3" and
		// "0/0".
		_subGoalLabel.text = numSubGoalAchieved + "/" + numSubGoal;

		// The trophy reads the no-argument getSavedMissionSessionStats, not the per-mission call
		// used for the goals.
		_trophyRef.spriteName = "StarTrophy_NotAchieved";
		if(_ppf != null && _ppf.getSavedMissionSessionStats()._proMedal)
		{
			_trophyRef.spriteName = "StarTrophy_Achieved";
		}

	}

	/// <summary>
	/// Slot i shows the mission's i-th recommended boost. A NUM_BOOST_TYPES result leaves that
	/// sprite hidden.
	/// </summary>
	private void SetRecommendedBoosts(MissionDefinition mission)
	{
		if (mission == null) { return; }
		if (_recomendedSprites == null)
		{
			UnityEngine.Debug.LogError("[Screen_Brief] _recomendedSprites not set", gameObject);
			return;
		}

		for(int i = 0; i < _recomendedSprites.Length; ++i)
		{
			GameDefines.EBoostType rBoost = mission.GetRecommendedBoost(i);
			_recomendedSprites[i].enabled = false;
			if(rBoost != GameDefines.EBoostType.NUM_BOOST_TYPES)
			{
				_recomendedSprites[i].spriteName = Screen_BoostSelect.Instance._boostIconNames[(int)rBoost];
				_recomendedSprites[i].enabled = true;
        }
		}
	}

	/// <summary>
	/// Logs the attempt, sets the waiting flag, starts the spinner, disables the resource bar under
	/// this screen as context and shows the waiting overlay. The first login callback does nothing.
	/// The second undoes each of these steps before acting on the result.
	/// </summary>
	public void OnFacebookLoginPressed()
	{
		if (_isWaitingForLogin) { return; }
		if (DatabaseManager.Instance == null)
		{
			UnityEngine.Debug.LogWarning("[Screen_Brief] Cannot log in because no database manager!", gameObject);
			return;
		}

        // Track the login attempt
        if (Facades<TrackingFacade>.Instance != null)
        {
            Dictionary<string, string> trackingparam = new Dictionary<string, string>();
            trackingparam.Add("Level", GameDefines.GlobalDefines._pCurrentMissionIndex.ToString());
            Facades<TrackingFacade>.Instance.LogParameterMetric("Facebook Login: " + this.name, trackingparam);
        }

		PlaySoundGUINext();

		_isWaitingForLogin = true;
		_FB_Spinner.enabled = true;
		Screen_ResourceBar.Instance.RequestDisableInput(true, this);
		Screen_WaitingForLogin.ManualShow();

		DatabaseManager.Instance.FacebookLogin(
			() =>
			{
			},
			() =>
			{
				Screen_WaitingForLogin.ManualHide();
				_isWaitingForLogin = false;
				_FB_Spinner.enabled = false;
				Screen_ResourceBar.Instance.RequestDisableInput(false, this);

				// A returning user is sent back through "ResetTitle". A new login re-runs
				// OnShowScreen so the Facebook widgets and score to beat update. A failed login
				// just leaves the logged-out view.
				if (DatabaseManager.Instance._pIsLoggedIn)
				{
					if (DatabaseManager.Instance._pIsReturningUser)
					{
						// This username is already used; return to Title so we can load zone data
						Facades<FlowFacade>.Instance.FollowLink("ResetTitle");
					}
					else
					{
						// Refresh everything!
						OnShowScreen();
					}
				}
			});
	}

	/// <summary>
	/// The panel stays hidden when there is no progression facade, no saved stats or a score of
	/// zero. Otherwise "N0" with the invariant culture rounds and groups the score: 12345.6 becomes
	/// "12,346".
	/// </summary>
	private void populateHighScorePanel()
	{
		// Calculate high score based on stored stats
		float highScore = 0f;
		if (_ppf != null)
		{
			var missionStats = _ppf.getSavedMissionSessionStats(GameDefines.GlobalDefines._pCurrentMissionIndex, false);
			if (missionStats != null)
			{
				highScore = missionStats._highScore;
			}
		}

		if (highScore <= 0f)
		{
			_hiScorePanel.SetActive(false);
		}
		else
		{
			_hiScoreText.text = highScore.ToString("N0", CultureInfo.InvariantCulture);
			_hiScorePanel.SetActive(true);
		}
	}
}
