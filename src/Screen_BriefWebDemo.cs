/*
 * Runs the mission brief screen. When shown, it finds the current mission's JSON entry, reads it
 * into one reused definition, and fills the title, brief text, goal bars, boost slot icons,
 * padlocks and high score panel. It then shows the boost panel and the leaderboard. The play, back
 * and boosts handlers set the boost select screen's pre-brief flag and then move on through the
 * flow facade. Awake wraps the back, play and boost buttons in ScreenButton components, which the
 * enable and disable methods use. OnInitialise must run before OnShowScreen, because the shown
 * data is read into the definition it creates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using LitJson;

public class Screen_BriefWebDemo : ProjectScreenBase
{
	/// <summary>
	/// Set in OnRegisterScreen, so _pInstance returns null until this screen has been registered.
	/// </summary>
	private static Screen_BriefWebDemo _instance = null;

	public GameObject _popUpRef;
	public GameObject _boostPanelRef;
	public UIButton _backBtnRef;
	public UIButton _playBtnRef;
	public UIButton[] _boostBtns;

	public UILabel _titleText;
	public UILabel _missionBriefLabel;

	public UISprite _padLock01;
	public UISprite _padLock02;
	public UISprite _trophyRef;

	public UILabel _mainGoalLabel;
	public UILabel _subGoalLabel;
	
	public GameObject _hiScorePanel;
	public UILabel _hiScoreText;

	public UISprite[] _boostIconRefs;

	public GoalBar[] _goalBars;

	public UIAtlas _npcAtlas;

	[HideInInspector]
	public MissionDefinition _missionDef;

	[SerializeField] private Leaderboard _leaderboard;

	/// <summary>
	/// One object is created in OnInitialise and refilled from JSON on every show; _missionDef is
	/// pointed at this same object.
	/// </summary>
	MissionDefinition _dummyDef;
	/// <summary>
	/// Read by OnShowScreen to pick the "FadeIn" or "Default" widget set.
	/// </summary>
	bool _doFadeIn;

	ScreenButton _backButton;
	ScreenButton _playButton;
	/// <summary>
	/// Indexed in step with _boostBtns; an entry stays null where the matching UIButton slot is
	/// null.
	/// </summary>
	ScreenButton[] _boostButtons;

	public static Screen_BriefWebDemo _pInstance
	{
		get
		{
			return _instance;
		}
	}

	public bool _pDoFadeIn
	{
		get
		{
			return _doFadeIn;
		}
		set
		{
			_doFadeIn = value;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();

		// Perform private setup
		if( _backBtnRef != null )
		{		
			_backButton = _backBtnRef.EnsureComponent<ScreenButton>();
		}
		
		if( _playBtnRef != null )
		{		
			_playButton = _playBtnRef.EnsureComponent<ScreenButton>();
		}

		if ( _boostBtns != null )
		{
			// allocate memory
			_boostButtons = new ScreenButton[_boostBtns.Length];

			for( int i = 0; i < _boostBtns.Length; ++i )
			{
				if ( _boostBtns[i] != null )
				{
					_boostButtons[i] = _boostBtns[i].EnsureComponent< ScreenButton >();
				}
			}
		}
	}

	/// <summary>
	/// Logs a "Levels" metric with the mission index. Each boost slot whose type is below
	/// POWER_PLAY also gets its own "Levels: Game Changers" metric keyed "Level" plus the index;
	/// for mission index 4 that key is "Level4", with the boost type name as its value.
	/// </summary>
	public void OnPressedPlay()
	{
		if( Screen_BoostSelect.Instance != null )
		{
			Screen_BoostSelect.Instance._preBriefFlow = false;
		}

		if( Facades<TrackingFacade>.Instance != null )
		{
			Dictionary<string, string> param = new Dictionary<string, string>();

			param.Add( "Level", GameDefines.GlobalDefines._pCurrentMissionIndex.ToString() );
			Facades<TrackingFacade>.Instance.LogParameterMetric( "Levels", param );

			if( GameDefines.GlobalDefines._pBoostLeft < GameDefines.EBoostType.POWER_PLAY )
			{
				param = new Dictionary<string, string>();

				param.Add( "Level" + GameDefines.GlobalDefines._pCurrentMissionIndex.ToString(), GameDefines.GlobalDefines._pBoostLeft.ToString() );
				Facades<TrackingFacade>.Instance.LogParameterMetric( "Levels: Game Changers", param );
			}

			if( GameDefines.GlobalDefines._pBoostRight < GameDefines.EBoostType.POWER_PLAY )
			{
				param = new Dictionary<string, string>();

				param.Add( "Level" + GameDefines.GlobalDefines._pCurrentMissionIndex.ToString(), GameDefines.GlobalDefines._pBoostRight.ToString() );
				Facades<TrackingFacade>.Instance.LogParameterMetric( "Levels: Game Changers", param );
			}
			
			if( GameDefines.GlobalDefines._pBoostRight2 < GameDefines.EBoostType.POWER_PLAY )
			{
				param = new Dictionary<string, string>();

				param.Add( "Level" + GameDefines.GlobalDefines._pCurrentMissionIndex.ToString(), GameDefines.GlobalDefines._pBoostRight2.ToString() );
				Facades<TrackingFacade>.Instance.LogParameterMetric( "Levels: Game Changers", param );
			}
		}

		PlaySoundGUINext();

		// Runs whether or not the tracking facade exists, so logging never blocks starting the
		// level.
		Facades<FlowFacade>.Instance.FollowLink("InGame");
	}

	public void OnBackPressed()
	{
		Screen_BoostSelect.Instance._preBriefFlow = false;

		PlaySoundGUIBack();
		Facades<FlowFacade>.Instance.GoBack();
	}

	/// <summary>
	/// Sets the boost select screen's pre-brief flag to true, turns off its fade and runs its
	/// pre-show setup, all before following the "BoostSelect" link.
	/// </summary>
	public void OnBoostsPressed()
	{
		Screen_BoostSelect.Instance._preBriefFlow = true;
		Screen_BoostSelect.Instance._pFade = false;
		Screen_BoostSelect.Instance.PreShowScreenInit();

		PlaySoundGUINext();

		Facades<FlowFacade>.Instance.FollowLink("BoostSelect");
	}

	/// <summary>
	/// Does nothing when no back button was wrapped in Awake; the context is passed on with the
	/// request.
	/// </summary>
	public void disableBackBtn(object context)
	{
		if( _backButton != null )
		{
			_backButton.RequestDisableInput(true, context);
		}
	}

	public void enableBackBtn(object context)
	{
		if( _backButton != null )
		{
			_backButton.RequestDisableInput(false, context);
		}
	}

	/// <summary>
	/// Sends the request to every non-null boost button wrapped in Awake.
	/// </summary>
	public void disableBoostSelect(object context)
	{
		for( int i = 0; i < _boostButtons.Length; ++i )
		{
			if( _boostButtons[i] != null )
			{
				_boostButtons[i].RequestDisableInput(true, context);
			}
		}
	}

	public void enableBoostSelect(object context)
	{
		for( int i = 0; i < _boostButtons.Length; ++i )
		{
			if( _boostButtons[i] != null )
			{
				_boostButtons[i].RequestDisableInput(false, context);
			}
		}
	}
	
	protected override void OnInitialise()
	{
		base.OnInitialise();
		// Must exist before OnShowScreen and populateGoalBars, which both read mission config into
		// it.
		_dummyDef = MissionDefinition.CreateInstance();
	}

	
	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		
		// cache off
		_instance = this;
	}

	/// <summary>
	/// If there is no mission array, no zone data or an out-of-range index, the method returns
	/// right after base.OnShowScreen. The labels, goal bars and boost icons then keep whatever the
	/// last successful show set, and the boost panel and leaderboard are not touched.
	/// </summary>
	protected override void OnShowScreen()
	{
		WebDemo.OnShowBriefScreen();

		if( _pDoFadeIn )
		{
			TryChangeWidgetSets(gameObject, "FadeIn");
		}
		else
		{
			TryChangeWidgetSets(gameObject, "Default");
		}

		base.OnShowScreen();
	
		JsonData missionDB = GameDefines.GlobalDefines._pCurrentMissionData;
		if( missionDB == null || !missionDB.IsArray )
		{
			return;
		}
		
		GameDefines.ZoneData zoneData = GameDefines.GlobalDefines.GetZoneData( GameDefines.GlobalDefines._pCurrentZoneIndex );
		if( zoneData == null )
		{
			return;
		}
			
		// The index is the mission's position within its zone and must lie in [0, Count); with 5
		// entries only 0 to 4 pass.
		int missionIndex = zoneData.GetMissionIndex( GameDefines.GlobalDefines._pCurrentMissionId );
		if( missionIndex < 0 || missionIndex >= missionDB.Count )
		{
			return;
		}

		// Overwrites the fields of the existing _dummyDef in place instead of creating a new
		// definition.
		ConfigData.ReadConfig( _dummyDef , missionDB[missionIndex] );

		if( _titleText != null )
		{
			_titleText.text = _dummyDef._pMissionName;
		}

		if( _missionBriefLabel != null )
		{
			_missionBriefLabel.text = _dummyDef._pMissionBrief;
		}

		_missionDef = _dummyDef;

		// populateGoalBars repeats the same lookup and ReadConfig on its own before building the
		// bars.
		populateGoalBars();

		populateBoosts();

		populateHighScorePanel();

		_boostPanelRef.SetActive( true );

		if (_leaderboard != null)
		{
			_leaderboard.OnShow();
		}
	}

	/// <summary>
	/// For each icon slot, asks the boost select screen for its boost type. NUM_BOOST_TYPES marks
	/// an empty slot and leaves the icon hidden; any other type picks its sprite from
	/// _boostIconNames by enum value. Only slots 1 and 2 have padlocks, and each is hidden once
	/// that slot is unlocked.
	/// </summary>
	void populateBoosts()
	{
		for( int i = 0; i < _boostIconRefs.Length; ++i  )
		{
			GameDefines.EBoostType boostType = Screen_BoostSelect.Instance.GetBoostType( i );

			_boostIconRefs[i].enabled = false;

			if( boostType != GameDefines.EBoostType.NUM_BOOST_TYPES )
			{
				_boostIconRefs[i].spriteName = Screen_BoostSelect.Instance._boostIconNames[ (int)boostType ];
				_boostIconRefs[i].enabled = true;
			}
		}
		
		_padLock01.enabled = true;
		_padLock02.enabled = true;
		
		if( Screen_BoostSelect.Instance.IsBoostSlotUnlocked( 1 ) )
		{
			_padLock01.enabled = false;
		}

		if( Screen_BoostSelect.Instance.IsBoostSlotUnlocked( 2 ) )
		{
			_padLock02.enabled = false;
		}
	}

	/// <summary>
	/// Hides every bar, then fills the bars from index 0 with the goals that are non-null and
	/// flagged to show in the brief, stopping when the bars run out. With 5 goals where the second
	/// is hidden and 3 bars, goals 1, 3 and 4 fill bars 0 to 2 and goal 5 is dropped. Only shown
	/// goals add to the main or sub totals.
	/// </summary>
	void populateGoalBars()
	{
		JsonData missionDB = GameDefines.GlobalDefines._pCurrentMissionData;
		if( missionDB == null || !missionDB.IsArray )
		{
			return;
		}

		GameDefines.ZoneData zoneData = GameDefines.GlobalDefines.GetZoneData( GameDefines.GlobalDefines._pCurrentZoneIndex );
		if( zoneData == null )
		{
			return;
		}

		int missionIndex = zoneData.GetMissionIndex( GameDefines.GlobalDefines._pCurrentMissionId );
		if( missionIndex < 0 || missionIndex >= missionDB.Count )
		{
			return;
		}

		ConfigData.ReadConfig( _dummyDef , missionDB[missionIndex] );

		List< MissionGoal > goalList = _dummyDef._pGoalList;

		int goalPos = 0;
		int mainGoalsTotal = 0;
		// The completed counts are not incremented in this method, so with two required goals the
		// label reads "0/2".
		int mainGoalsComplete = 0;
		int subGoalsComplete = 0;
		int subGoalsTotal = 0;

		// hide all
		for( int i = 0; i < _goalBars.Length; ++i  )
		{
			_goalBars[i].changeVisibility( false );
			_goalBars[ i ]._ticked.gameObject.SetActive( false );
		}

		for( int i = 0; i < goalList.Count && goalPos < _goalBars.Length; ++i )
		{
			if( goalList[i] == null )
			{
				continue;
			}
			else if( goalList[i]._pIsShowBrief == false )
			{
				continue;
			}

			// show goal
			_goalBars[ goalPos ].changeVisibility( true );
			_goalBars[ goalPos ]._goalLabel.text = goalList[i].GetBriefText();

			if( goalList[i]._pIsRequiredForWin )
			{
				++mainGoalsTotal;
			}
			else
			{
				++subGoalsTotal;
			}

			// setup icon and bg
			EMissionGoal goalType = goalList[i]._pType;

			string iconBG = null;

			string iconName = goalList[i]._pGuiIconName;

			// Hidden by default; only Boost and Points goals turn the overlay on.
			_goalBars[ goalPos ]._iconOverlayRef.enabled = false;

			// Goal types without a case leave iconBG null.
			switch( goalType )
			{
			case EMissionGoal.Boost:
				MissionGoal_Boost missionBoost = (MissionGoal_Boost)goalList[i];
				GameDefines.EBoostType boostType = missionBoost.getBoostTypeNumber();

				iconBG = "Goal_UseItemBG";

				// POWER_PLAY uses the generic "BoostPanelIcon" sprite instead of an entry from the
				// per-type name table.
				if( boostType != GameDefines.EBoostType.POWER_PLAY )
				{
					_goalBars[ goalPos ]._iconOverlayRef.spriteName = Screen_BoostSelect.Instance._boostIconNames[ (int)boostType ];
					_goalBars[ goalPos ]._iconOverlayRef.enabled = true;
				}
				else
				{
					_goalBars[ goalPos ]._iconOverlayRef.spriteName = "BoostPanelIcon";
					_goalBars[ goalPos ]._iconOverlayRef.enabled = true;
				}
				break;
			case EMissionGoal.Collect:
				iconBG = "Goal_CollectCowbells";
				break;
			case EMissionGoal.Combo:
				iconBG = "Goal_Combo";
				break;
			case EMissionGoal.Destroy:
				iconBG = "Goal_Destruction";
				break;
			case EMissionGoal.Mow:
				iconBG = "Goal_MowGrass";
				break;
			case EMissionGoal.Points:
				iconBG = "Goal_UseItemBG";
				_goalBars[ goalPos ]._iconOverlayRef.spriteName = "score_leaderboardIcon";
				_goalBars[ goalPos ]._iconOverlayRef.enabled = true;
				break;
			}	
			
			// A non-empty icon name from the goal's config takes priority over the type-based
			// background.
			if( iconName != null && iconName != string.Empty )
			{
				_goalBars[ goalPos ]._iconRef.spriteName = iconName;
			}
			else
			{
				_goalBars[ goalPos ]._iconRef.spriteName = iconBG;
			}

			// move to next bar
			++goalPos;
		}

		// show tally
		_mainGoalLabel.text = mainGoalsComplete + "/" + mainGoalsTotal;
		_subGoalLabel.text = subGoalsComplete + "/" + subGoalsTotal;
		_trophyRef.spriteName = "StarTrophy_NotAchieved";
	}

	/// <summary>
	/// Hides the panel when GetTopSavedScore returns false. Otherwise it shows the score with
	/// invariant-culture group separators, so 1234567 becomes "1,234,567".
	/// </summary>
	void populateHighScorePanel()
	{
		int topScore;
		string playerName;
		
		bool completed = WebDemo.GetTopSavedScore( out topScore, out playerName );
		
		if( !completed )
		{
			_hiScorePanel.SetActive( false );
		}
		else
		{
			_hiScoreText.text = topScore.ToString("N0",CultureInfo.InvariantCulture);
			_hiScorePanel.SetActive( true );
		}
	}
}
