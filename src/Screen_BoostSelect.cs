/*
 * Drives the boost selection screen: the player picks boost cards, assigns them to up to three
 * loadout slots, unlocks or upgrades boosts and buys extra slots. A selection can start from
 * either side. Tapping a card (slotPressed) sets _selectedBoost and flashes the loadout slots, and
 * an onPlayerSlotNNPressed call then writes the choice into GameDefines.GlobalDefines. Tapping a
 * loadout slot first sets _reverseSelect and _reverseSlot, and the next card tap completes the
 * assignment. Update clamps the scrolling card strip and animates highlights from a shared colour
 * timer, while per-slot unlock flags in _boostSlots are serialised to JSON under SLOTS_KEY and
 * rebuilt into widgets by initScreen whenever the screen is shown or an overlay closes.
 */
using System;
using System.Text;
using LitJson;
using UnityEngine;


public class Screen_BoostSelect : ProjectScreenBase
{
	/// <summary>
	/// Key suffix for the slot JSON in player prefs; saveBoostsSlot and loadBoostsSlots prefix it
	/// with GameDefines.GlobalDefines._prePend.
	/// </summary>
	public const string SLOTS_KEY = "bslots";
	
	/// <summary>
	/// JSON property prefixes with the slot index appended, so slot 0 is stored under "block0" and
	/// "moolah0" and so on up to index 2.
	/// </summary>
	private const string SLOT_LOCK = "block";
	private const string SLOT_MOOLAH = "moolah";
	
	// The maximum number of slots the player could ever posess
	private const int MAX_SLOTS = 3;
	
	/// <summary>
	/// Bounds for the drag strip's local x in Update; a position at or past either bound is snapped
	/// to it and the drag's movement is cancelled.
	/// </summary>
	private const float CLIP_AREA_MAX_X = -280;
	private const float CLIP_AREA_MIN_X = -640;
	
	/// <summary>
	/// Player level at which OnPlayerLevelChanged opens the second loadout slot (index 1) without a
	/// purchase.
	/// </summary>
	private const int PLAYER_LEVEL_TO_UNLOCK_BOOST_SLOT_2 = 6;
	
	//Tutorial pointers
	public UISprite _tutorialRadiusPointer;
	public UISprite _tutorialSlotPointer;
	public UISprite _tutorialSpeedPointer;
	public UISprite _tutorialBackPointer;
	
	public UIButton _backBtnRef;
	/// <summary>
	/// ScreenButton wrapper for the back button, added in Awake; disableBackBtn and enableBackBtn
	/// route input requests through it with a caller context.
	/// </summary>
	ScreenButton _backBtnInt;
	
	public UISprite _tutorialSpeedBGPointer;
	
	/// <summary>
	/// Icon sprite names indexed by the integer value of GameDefines.EBoostType; the same index
	/// selects a card in _slotRefs.
	/// </summary>
	public string[] _boostIconNames;
	/// <summary>
	/// Sprite applied to a loadout slot's background and button once that slot is unlocked.
	/// </summary>
	public string _boostBGName;
	
	/// <summary>
	/// Drag handle for the scrolling strip of boost cards; it is disabled while an overlay is open.
	/// </summary>
	public UIDragObject _dragRef;
	
	public UIButton _slot01_btn;
	ScreenButton _slot01_btnInt;
	public UISprite _slot01_BG;
	public UISprite _slot01_icon;
	public UITexture _slot01_border;
	
	public UIButton _slot02_btn;
	ScreenButton _slot02_btnInt;
	public UISprite _slot02_BG;
	public UISprite _slot02_icon;
	public UITexture _slot02_border;
	
	public UIButton _unlock02;
	ScreenButton _unlock02Int;
	public UILabel _unlockCost02;
	
	public UIButton _slot03_btn;
	ScreenButton _slot03_btnInt;
	public UISprite _slot03_BG;
	public UISprite _slot03_icon;
	public UITexture _slot03_border;
	
	/// <summary>
	/// The third slot's unlock button is only toggled active or inactive; it has no ScreenButton
	/// wrapper field.
	/// </summary>
	public UIButton _unlock03;
	public UILabel _unlockCost03;
	
	/// <summary>
	/// One card GameObject per boost type, indexed by the type's integer value; hideAllLevReqs
	/// reads the first nine entries.
	/// </summary>
	public GameObject[] _slotRefs;
	/// <summary>
	/// Root panel of the screen; its alpha drops to 0.5 while an overlay is up, and
	/// disableAllButtons and enableAllButtons walk every button under it.
	/// </summary>
	public UIPanel _panelRef;

	/// <summary>
	/// Lock overlays shown on loadout slots two and three until initScreen finds them unlocked.
	/// </summary>
	public UISprite _slot02LockedRef;
	public UISprite _slot03LockedRef;
	
	public GameObject _backButtonRef;
	/// <summary>
	/// When true, OnShowScreen shows the back button object; otherwise it is hidden.
	/// </summary>
	[HideInInspector]
	public bool _preBriefFlow;
	
	/// <summary>
	/// Set by OnRegisterScreen and exposed through Instance.
	/// </summary>
	private static Screen_BoostSelect _instance;
	
	/// <summary>
	/// Card picked in forward selection; NUM_BOOST_TYPES means no card is selected.
	/// </summary>
	GameDefines.EBoostType _selectedBoost = GameDefines.EBoostType.NUM_BOOST_TYPES;
	
	/// <summary>
	/// Overlay GameObjects cached in OnShowScreen; infoPressed, unlockBoostSlot and upgradeBoost
	/// dereference them, so the screen has to be shown before those run.
	/// </summary>
	GameObject _boostOverlayScreen;
	GameObject _cowBellPopUPScreen;
	
	/// <summary>
	/// Border texture of the selected card; while non-null, Update paints it each frame and flashes
	/// the loadout slots.
	/// </summary>
	UITexture _selectedBoostBG;
	
	/// <summary>
	/// Highlight colour components: _rc is set to 1 in Awake and _gc and _bc stay 0, so the
	/// selected card border is drawn red and flash tints built as (0, _rc, 0) come out green.
	/// </summary>
	float _rc;
	float _gc = 0.0f;
	float _bc = 0.0f;
	/// <summary>
	/// Ping-pongs between 0 and 1 at four units per second, so _colorDir flips every quarter
	/// second; only _colorDir is read by the highlight code.
	/// </summary>
	float _colorTimer = 0.0f;
	
	bool _colorDir = false;
	/// <summary>
	/// Reverse selection: a loadout slot was tapped first and _reverseSlot holds its 1-based number
	/// (1 to 3), or -1 when none is marked.
	/// </summary>
	bool _reverseSelect = false;
	
	int _reverseSlot= -1;
	
	playerProgressionFacade _ppf;
	
	/// <summary>
	/// Which loadout slot (2 or 3) the pending unlock overlay refers to; OnYesUnlockBoostSlot reads
	/// it.
	/// </summary>
	int _boostUnlockSlotSelected;
	
	/// <summary>
	/// Moolah price for the pending cow-bell shortfall popup, stored by upgradeBoost together with
	/// _tempBt for OnYesUseMoolah.
	/// </summary>
	int _moolahCost;
	
	GameDefines.EBoostType _tempBt;

	/// <summary>
	/// Raised only by UnlockBoostSlot with the 0-based slot index; the purchase path in
	/// OnYesUnlockBoostSlot sets the slot flags directly without raising it.
	/// </summary>
	private event Action<int> _onBoostSlotUnlocked;
	public event Action<int> _pOnBoostSlotUnlocked
	{
		add
		{
			_onBoostSlotUnlocked += value;
		}
		remove
		{
			_onBoostSlotUnlocked -= value;
		}
	}

	/// <summary>
	/// Chooses the widget set in OnShowScreen: true picks "FadeIn", false picks "Default".
	/// </summary>
	public bool _pFade
	{
		get
		{
			return _fade;
		}
		set
		{
			_fade = value;
		}
	}

	public static Screen_BoostSelect Instance
	{
		get
		{
			return _instance;
		}
	}
	
	bool _fade;

	/// <summary>
	/// The first back press routes to the purchase prompt; once this is set, the next back press
	/// navigates back. PreShowScreenInit clears it.
	/// </summary>
	private bool _hasShownPurchaseFullGamePopup;

	/// <summary>
	/// Per-slot record: whether the slot is open, whether it was bought with moolah, and its
	/// assigned boost type, where NUM_BOOST_TYPES means empty. Only the two flags are serialised.
	/// </summary>
	private class playerSlots
	{
		public bool _unlocked;
		public bool _usedMoolah;
		public GameDefines.EBoostType _boostType;
		public playerSlots()
		{
			_unlocked = false;
			_usedMoolah = false;
			_boostType = GameDefines.EBoostType.NUM_BOOST_TYPES;
		}
	}
	
	//up to three boost slots
	playerSlots[] _boostSlots = new playerSlots[MAX_SLOTS];
	
	/// <summary>
	/// Creates the three slot records with only the first open, writes unlock prices of 50 and 200
	/// into the cost labels, and wraps the slot, back and unlock buttons in ScreenButton
	/// components. Slots two and three start with input off until initScreen sees them unlocked.
	/// These prices match the amounts unlockBoostSlot checks and OnYesUnlockBoostSlot charges.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		_ppf = playerProgressionFacade.Instance;
		_boostSlots[0] = new playerSlots();
		_boostSlots[1] = new playerSlots();
		_boostSlots[2] = new playerSlots();
		
		_boostSlots[0]._unlocked = true;
		
		_unlockCost02.text = string.Empty+50;
		_unlockCost03.text = string.Empty+200;
		
		// Setting up ScreenButtons for Boost slots.
		_slot01_btnInt = _slot01_btn.EnsureComponent<ScreenButton> ();
		_slot02_btnInt = _slot02_btn.EnsureComponent<ScreenButton> ();
		_slot03_btnInt = _slot03_btn.EnsureComponent<ScreenButton> ();
		
		_slot02_btnInt._pWantInputEnabledSelf = false;
		_slot03_btnInt._pWantInputEnabledSelf = false;
		
		_backBtnInt = _backBtnRef.EnsureComponent<ScreenButton> ();
		_unlock02Int = _unlock02.EnsureComponent<ScreenButton> ();
		
		// Only the red channel is set, which makes the selected card border red and the flash tint
		// green.
		_rc = 1.0f;
	}

	/// <summary>
	/// Clamps the card strip, advances the flash timer, then paints whichever selection mode is
	/// active.
	/// </summary>
	protected override void Update()
	{
		var dt = Time.deltaTime;
		
		base.Update();
		
		// Example: a drag that leaves x at -700 is set back to -640 and its movement cancelled, so
		// the strip cannot scroll past its ends.
		Vector3 clampedLocation = _dragRef.transform.localPosition;
		if (clampedLocation.x <= CLIP_AREA_MIN_X)
		{
			clampedLocation.x = CLIP_AREA_MIN_X;
			_dragRef.CancelMovement();
		}
		else if (clampedLocation.x >= CLIP_AREA_MAX_X)
		{
			clampedLocation.x = CLIP_AREA_MAX_X;
			_dragRef.CancelMovement();
		}
		_dragRef.transform.localPosition = clampedLocation;
		
		//green boost fade out fade in
		if (_colorDir == false)
		{
			// Rising half: at four units per second, 0 to 1 takes 0.25 s before the direction
			// flips; the falling half below mirrors it.
			_colorTimer += dt * 4;
			if (_colorTimer >= 1.0f)
			{
				_colorTimer = 1.0f;
				_colorDir = true;
			}
		}
		else
		{
			_colorTimer -= (dt * 4);
			if (_colorTimer <= 0.0f)
			{
				_colorTimer = 0.0f;
				_colorDir = false;
			}
		}

		// Forward selection: keep the chosen card red and flash every open loadout slot as a drop
		// target.
		if (_selectedBoostBG != null)
		{
			_selectedBoostBG.color = new Color(_rc, _gc, _bc, 1.0f);
			highLightPlayerSlots();
		}
		
		// Reverse selection: paint the marked loadout slot and flash every unlocked card as a
		// source.
		if (_reverseSelect == true)
		{
			highLightPlayerSlot(_reverseSlot);
			highLightBoosts();
		}
	}
	
	//back button pressed
	public void OnPressedBack()
	{
		// During tutorial level 2, leaving the screen also advances the tutorial dialogue.
		if (_ppf != null && _ppf._pTutorialLevel == 2)
		{
			Screen_DialogueOverlay._pInstance.OnNextPressed();
		}

		PlaySoundGUIBack();
		Screen_BriefWebDemo._pInstance._pDoFadeIn = false;

		// The first back press in a visit shows the purchase prompt instead of leaving; only a
		// later one calls GoBack.
		if (_hasShownPurchaseFullGamePopup)
		{
			Facades<FlowFacade>.Instance.GoBack();
		}
		else
		{
			Facades<FlowFacade>.Instance.FollowLink("ShowPurchaseCTA_OnExit");
			_hasShownPurchaseFullGamePopup = true;
		}
	}
	
	//go button pressed
	public void OnPressedPlay()
	{
		PlaySoundGUINext();
		
		//register that we want to head back into the game scene
		Navigate("InGame", false);
	}
	
	/// <summary>
	/// Also re-enables input on the first loadout slot, which OnShowScreen turns off when the
	/// level-2 tutorial starts.
	/// </summary>
	public void showTutorialSlotPointer()
	{
		_tutorialSlotPointer.enabled = true;
		_slot01_btnInt._pWantInputEnabledSelf = true;
	}
	
	public void hideTutorialSlotPointer()
	{
		_tutorialSlotPointer.enabled = false;
	}
	
	public void showTutorialRadiusPointer()
	{
		_tutorialRadiusPointer.enabled = true;
	}

	public void hideTutorialRadiusPointer()
	{
		_tutorialRadiusPointer.enabled = false;
	}

	public void showTutorialSpeedPointer()
	{
		_tutorialSpeedPointer.enabled = true;
	}
	
	public void hideTutorialSpeedPointer()
	{
		_tutorialSpeedPointer.enabled = false;
	}
	
	public void showTutorialSpeedBGPointer()
	{
		_tutorialSpeedBGPointer.enabled = true;
	}
	
	public void hideTutorialSpeedBGPointer()
	{
		_tutorialSpeedBGPointer.enabled = false;
	}

	/// <summary>
	/// The context object is handed to RequestDisableInput; enableBackBtn issues the matching
	/// request with false for a given context.
	/// </summary>
	public void disableBackBtn(object context)
	{
		_backBtnInt.RequestDisableInput(true, context);
	}
	
	public void enableBackBtn(object context)
	{
		_backBtnInt.RequestDisableInput(false, context);
	}
	
	public void showTutorialBackPointer()
	{
		_tutorialBackPointer.enabled = true;
	}
	
	public void hideTutorialBackPointer()
	{
		_tutorialBackPointer.enabled = false;
	}
	
	public GameDefines.EBoostType getSelectedBoost()
	{
		return _selectedBoost;
	}

	/// <summary>
	/// Called before the screen is shown so the next back press shows the purchase prompt again.
	/// </summary>
	public void PreShowScreenInit()
	{
		_hasShownPurchaseFullGamePopup = false;
	}

	/// <summary>
	/// Shows the purchase prompt and marks it shown, so a later back press leaves directly.
	/// </summary>
	public void OnDummyButtonPressed()
	{
		PlaySoundGUIBack();
		Facades<FlowFacade>.Instance.FollowLink("ShowPurchaseCTA_OnAction");
		_hasShownPurchaseFullGamePopup = true;
	}
	
	/// <summary>
	/// Card buttons pass 1-based numbers; slotPressed subtracts one to get the EBoostType index,
	/// and the info buttons do the same through infoPressed.
	/// </summary>
	public void OnSlot1Pressed()
	{
		slotPressed(1);
	}
	
	public void OnSlot2Pressed()
	{
		slotPressed(2);
	}
	
	public void OnSlot3Pressed()
	{
		slotPressed(3);
	}
	
	public void OnSlot4Pressed()
	{
		slotPressed(4);
	}
	
	public void OnSlot5Pressed()
	{
		slotPressed(5);
	}
	
	public void OnSlot6Pressed()
	{
		slotPressed(6);
	}
	
	public void OnSlot7Pressed()
	{
		slotPressed(7);
	}
	
	public void OnSlot8Pressed()
	{
		slotPressed(8);
	}
	
	public void OnSlot9Pressed()
	{
		slotPressed(9);
	}
	
	public void OnInfo1Pressed()
	{
		infoPressed(1);
	}
	
	public void OnInfo2Pressed()
	{
		infoPressed(2);
	}
	
	public void OnInfo3Pressed()
	{
		infoPressed(3);
	}
	
	public void OnInfo4Pressed()
	{
		infoPressed(4);
	}
	
	public void OnInfo5Pressed()
	{
		infoPressed(5);
	}
	
	public void OnInfo6Pressed()
	{
		infoPressed(6);
	}
	
	public void OnInfo7Pressed()
	{
		infoPressed(7);
	}
	
	public void OnInfo8Pressed()
	{
		infoPressed(8);
	}
	
	public void OnInfo9Pressed()
	{
		infoPressed(9);
	}
	
	/// <summary>
	/// Upgrade buttons map straight to boost types instead of passing a number.
	/// </summary>
	public void OnUpgrade01Pressed()
	{
		upgradeBoost(GameDefines.EBoostType.MAGNET);
	}
	
	public void OnUpgrade02Pressed()
	{
		upgradeBoost(GameDefines.EBoostType.SHIELD_MOWER);
	}
	
	public void OnUpgrade03Pressed()
	{
		upgradeBoost(GameDefines.EBoostType.SPEED);
	}
	
	public void OnUpgrade04Pressed()
	{
		upgradeBoost(GameDefines.EBoostType.TIGHT_TURN);
	}
	
	public void OnUpgrade05Pressed()
	{
		upgradeBoost(GameDefines.EBoostType.DAMAGE);
	}
	
	public void OnUpgrade06Pressed()
	{
		upgradeBoost(GameDefines.EBoostType.RADIUS);
	}
	
	public void OnUpgrade07Pressed()
	{
		upgradeBoost(GameDefines.EBoostType.REVERSE_TIME);
	}
	
	public void OnUpgrade08Pressed()
	{
		upgradeBoost(GameDefines.EBoostType.BAR_HEALTH);
	}
	
	public void OnUpgrade09Pressed()
	{
		upgradeBoost(GameDefines.EBoostType.TAIL);
	}
	
	/// <summary>
	/// Forward path: writes the selected boost into the left loadout (slot 1), shows its icon, then
	/// clears the same boost from the other slots. Reverse path toggles: with nothing selected, a
	/// first press marks slot 1 as the target for the next card tap and a second press cancels it.
	/// </summary>
	public void onPlayerSlot01Pressed()
	{
		if (_selectedBoost != GameDefines.EBoostType.NUM_BOOST_TYPES)
		{
			PlaySoundGUINext();
			
			GameDefines.GlobalDefines._pBoostLeft = _selectedBoost;

			_slot01_icon.spriteName = _boostIconNames[(int) _selectedBoost];
			_slot01_icon.enabled = true;
			
			clearHighLights();
			
			// checkDuplicateBoosts reads _reverseSlot to know which slot was just written, so it
			// is set only for the call and reset to -1 after, leaving reverse mode off.
			_reverseSlot = 1;
			checkDuplicateBoosts();
			_reverseSlot = -1;

			// Nulling _selectedBoostBG as well stops Update from flashing the slots.
			_selectedBoost = GameDefines.EBoostType.NUM_BOOST_TYPES;
			_selectedBoostBG = null;
			resetBoostBorders();
			resetSlotBorders();
		}
		else
		{
			if (_reverseSelect == true)
			{
				_reverseSelect = false;
				_reverseSlot = -1;
				
			_slot01_border.enabled = false;
			resetBoostBorders();
			resetSlotBorders();
			}
			else
			{
				_reverseSelect = true;
				_reverseSlot = 1;

				_slot01_border.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Same flow as onPlayerSlot01Pressed for the second loadout slot, writing
	/// GameDefines.GlobalDefines._pBoostRight.
	/// </summary>
	public void onPlayerSlot02Pressed()
	{
		if (_selectedBoost != GameDefines.EBoostType.NUM_BOOST_TYPES)
		{
			PlaySoundGUINext();
			
			GameDefines.GlobalDefines._pBoostRight = _selectedBoost;

			_slot02_icon.spriteName = _boostIconNames[(int) _selectedBoost];
			_slot02_icon.enabled = true;
			
			clearHighLights();
			
			_reverseSlot = 2;
			checkDuplicateBoosts();
			_reverseSlot = -1;

			_selectedBoost = GameDefines.EBoostType.NUM_BOOST_TYPES;
			_selectedBoostBG = null;
			resetBoostBorders();
			resetSlotBorders();
		}
		else
		{	
			if (_reverseSelect == true)
			{
				_reverseSelect = false;
				_reverseSlot = -1;
				
			_slot02_border.enabled = false;
			resetBoostBorders();
			resetSlotBorders();
			}
			else
			{
				_reverseSelect = true;
				_reverseSlot = 2;

				_slot02_border.enabled = true;
			}
		}		
	}
	
	/// <summary>
	/// Same flow as onPlayerSlot01Pressed for the third loadout slot, writing
	/// GameDefines.GlobalDefines._pBoostRight2.
	/// </summary>
	public void onPlayerSlot03Pressed()
	{
		if (_selectedBoost != GameDefines.EBoostType.NUM_BOOST_TYPES)
		{
			PlaySoundGUINext();
			
			GameDefines.GlobalDefines._pBoostRight2 = _selectedBoost;

			_slot03_icon.spriteName = _boostIconNames[(int) _selectedBoost];
			_slot03_icon.enabled = true;
			
			clearHighLights();
			
			_reverseSlot = 3;
			checkDuplicateBoosts();
			_reverseSlot = -1;
			
			_selectedBoost = GameDefines.EBoostType.NUM_BOOST_TYPES;
			_selectedBoostBG = null;
			resetBoostBorders();
			resetSlotBorders();
		}
		else
		{
			if (_reverseSelect == true)
			{
				_reverseSelect = false;
				_reverseSlot = -1;
				
			_slot03_border.enabled = false;
			resetBoostBorders();
			resetSlotBorders();
			}
			else
			{
				_reverseSelect = true;
				_reverseSlot = 3;

				_slot03_border.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Records slot 2 for OnYesUnlockBoostSlot before unlockBoostSlot opens the confirmation
	/// overlay; the number is recorded even when unlockBoostSlot returns early.
	/// </summary>
	public void onUnlockSlot02Pressed()
	{
		PlaySoundGUINext();
		
		// logging
		if (Facades<TrackingFacade>.Instance != null)
		{
			Facades<TrackingFacade>.Instance.LogMetric("Boost 2","Unlock", false);
		}

		_boostUnlockSlotSelected = 2;
		unlockBoostSlot(2);
	}
	
	public void onUnlockSlot03Pressed()
	{
		PlaySoundGUINext();

		// logging
		if (Facades<TrackingFacade>.Instance != null)
		{
			Facades<TrackingFacade>.Instance.LogMetric("Boost 3","Unlock", false);
		}

		_boostUnlockSlotSelected = 3;
		unlockBoostSlot(3);
	}
	
	/// <summary>
	/// Shared close handler for the overlays: re-enables the panel's and navigation overlay's
	/// buttons, rebuilds the slots and cards through initScreen, and restores full alpha and
	/// dragging.
	/// </summary>
	public void OnNoUnlockBoostOverlayPressed()
	{
		PlaySoundGUIBack();
		enableAllButtons();
		Screen_NavigationOverlay.Instance.enableButtons(this);
		
		initScreen();
		
		_panelRef.alpha = 1.0f;
		_dragRef.enabled = true;
	}

	/// <summary>
	/// Confirms a slot purchase; any value other than 2 in _boostUnlockSlotSelected is handled as
	/// slot 3. Unlocking slot 2 also reveals the slot-3 unlock button and makes slot 3 clickable.
	/// The price is taken by awarding a negative amount of POUND_NOTES.
	/// </summary>
	public void OnYesUnlockBoostSlot()
	{
		PlaySoundGUINext();
		
		if (_boostUnlockSlotSelected == 2)
		{
			_slot02_btnInt._pWantInputEnabledSelf = false;
			_unlock02.gameObject.SetActive(false);
			
			_boostSlots[1]._unlocked = true;
			_boostSlots[1]._usedMoolah = true;
			
			_slot02_BG.spriteName = _boostBGName;
			_slot02_btn.normalSprite = _boostBGName;
			
			_slot03_btnInt._pWantInputEnabledSelf = true;
			_unlock03.gameObject.SetActive(true);
			
			_ppf.awardCurrency(-50, Currencies.POUND_NOTES);
		}
		else
		{
			_slot03_btnInt._pWantInputEnabledSelf = false;
			_unlock03.gameObject.SetActive(false);
			
			_boostSlots[2]._unlocked = true;
			_boostSlots[2]._usedMoolah = true;
			
			_slot03_BG.spriteName = _boostBGName;
			_slot03_btn.normalSprite = _boostBGName;
			
			_ppf.awardCurrency(-200, Currencies.POUND_NOTES);
		}

		// Slot flags go to player prefs only, without the online save, before the player data
		// save; the close handler then rebuilds the screen.
		saveBoostsSlot(false);
		_ppf.SavePlayerData();
		
		OnNoUnlockBoostOverlayPressed();
	}
	
	public void OnNoUseMoolah()
	{
		PlaySoundGUIBack();
		OnNoUnlockBoostOverlayPressed();
	}
	
	/// <summary>
	/// Covers an upgrade's cow-bell shortfall: spends every cow bell the player holds plus
	/// _moolahCost POUND_NOTES, raises _tempBt one level and records it in the boost inventory.
	/// setupBoost redraws that card before the save.
	/// </summary>
	public void OnYesUseMoolah()
	{
		PlaySoundGUINext();
		
		ManagerBoost mb = ManagerBoost._pInstance;
		
		_ppf.awardCurrency(-_ppf._pPlayerCowBells, Currencies.COW_BELLS);
		_ppf.awardCurrency(-_moolahCost, Currencies.POUND_NOTES);
		mb.IncrementBoostUpgradeLevel(_tempBt);
			
		_ppf.setBoostInventory((int)_tempBt, mb.GetBoostUpgradeLevel(_tempBt));
		Screen_ResourceBar.Instance.Refresh();
		
		setupBoost(_tempBt);
		_ppf.SavePlayerData();
		
		OnNoUnlockBoostOverlayPressed();
	}
	
	/// <summary>
	/// Applies a disable or enable request to every UIButton under the card for bt, inactive ones
	/// included; a null filter selects all of them, otherwise only those the predicate accepts.
	/// </summary>
	public void DisableBoostSlotButtons(GameDefines.EBoostType bt, bool wantDisable, Predicate<ScreenButton> filter, object context)
	{
		GameObject boostSlot = _slotRefs[(int)bt];
		
		var buttons = boostSlot.GetComponentsInChildren<UIButton> (true);
		foreach (var item in buttons)
		{
			var btn = item.EnsureComponent<ScreenButton> ();
			if (filter == null || filter (btn) == true)
			{
				btn.RequestDisableInput (wantDisable, context);
			}
		}
	}
	
	public void DisableUnlock02Button(bool wantDisabled, object context)
	{
		_unlock02Int.RequestDisableInput(wantDisabled, context);
	}

	/// <summary>
	/// On reconnect, logs the event and navigates with "&lt;&lt;".
	/// </summary>
	public void OnReconnect()
	{
		Debug.LogError("boost select, reconnect internet");
		Navigate ("<<");
	}

	/// <summary>
	/// Writes each slot's two flags as a flat JSON object, for example
	/// {"block0":true,"moolah0":false,"block1":false,...}, six properties for three slots. Boost
	/// types are not written.
	/// </summary>
	public string serializeSlots()
	{
		StringBuilder sb = new StringBuilder();
		JsonWriter json = new JsonWriter(sb);
		json.WriteObjectStart();
		
		for (int i = 0; i < MAX_SLOTS; ++i)
		{
			json.WritePropertyName(SLOT_LOCK + i);
			json.Write(_boostSlots[i]._unlocked);
			
			json.WritePropertyName(SLOT_MOOLAH + i);
			json.Write(_boostSlots[i]._usedMoolah);
		}
		
		json.WriteObjectEnd();
		
		return sb.ToString();
	}
	
	/// <summary>
	/// Reads the keys written by serializeSlots; a key TryGet does not find leaves that slot's
	/// current flag as it was, so partial data only updates what it holds.
	/// </summary>
	public void parseSerialisedSlots(JsonData jData)
	{
		for (int i = 0; i < MAX_SLOTS; ++i)
		{
			var locked = jData.TryGet(SLOT_LOCK + i);
			if (locked != null)
			{
				_boostSlots[i]._unlocked = (bool)locked;
			}
			
			var moolah = jData.TryGet(SLOT_MOOLAH + i);
			if (moolah != null)
			{
				_boostSlots[i]._usedMoolah = (bool)moolah;
			}
		}
	}
	
	#region Screen Methods

	/// <summary>
	/// Registers the static instance and recreates the three slot records with only slot 0 open,
	/// discarding the flags and boost types held before.
	/// </summary>
	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		_instance = this;
		
		_boostSlots[0] = new playerSlots();
		_boostSlots[1] = new playerSlots();
		_boostSlots[2] = new playerSlots();
		
		_boostSlots[0]._unlocked = true;
	}

	/// <summary>
	/// Runs the widget set and ad setup and the base show, then caches the overlays, resets both
	/// selection modes and calls initScreen, so the cards reflect current unlocks before the panel
	/// refresh.
	/// </summary>
	protected override void OnShowScreen()
	{
		if(_fade)
			TryChangeWidgetSets(this.gameObject, "FadeIn");
		else
			TryChangeWidgetSets(this.gameObject, "Default");
			
		if (AdFacade.Instance != null && AdFacade.Instance._pDoesSupportInterstitial)
		{
			AdFacade.Instance.cacheInterstitial("LevelSelect");
			GameDefines.GlobalDefines.SHOW_LEVEL_SELECT_AD = true;
		}
		
		Screen_NavigationOverlay.Instance.SetBoost();

		base.OnShowScreen();
		
		// The back button object is visible only in the pre-brief flow.
		_backButtonRef.SetActive(_preBriefFlow);
		
		// Cache the overlay screens.
		if (Screen_BoostOverlay.Instance != null)
		{
			_boostOverlayScreen = Screen_BoostOverlay.Instance._screenRef;
		}
		if (Screen_CowBellPopUp.Instance != null)
		{
			_cowBellPopUPScreen = Screen_CowBellPopUp.Instance._screenRef;
		}
		
		_selectedBoost = GameDefines.EBoostType.NUM_BOOST_TYPES;
		_selectedBoostBG = null;
		
		_reverseSelect = false;
		_reverseSlot = -1;
		_slot01_border.enabled = false;
		_slot02_border.enabled = false;
		_slot03_border.enabled = false;
		
		resetBoostBorders();
		
		initScreen();
		
		_panelRef.Refresh();

		// Tutorial level 2 steps through _tutorial3BoostStates: state 0 starts the first boost
		// tutorial and locks slot 1's input, state 1 starts the second, and any other state starts
		// nothing.
		if (_ppf != null && _ppf._pTutorialLevel == 2)
		{
			int state = TutorialManager.Instance._tutorial3BoostStates;
			
			if (state == 0)
			{
				TutorialManager.Instance.startTutorial("Tutorial3_boostScreen");
				TutorialManager.Instance._tutorial3BoostStates = 1;
				_slot01_btnInt._pWantInputEnabledSelf = false;
			}
			else if (state == 1)
			{
				TutorialManager.Instance.startTutorial("Tutorial3_boostScreen1");
				TutorialManager.Instance._tutorial3BoostStates = 2;
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Handles a tap on card slotNum (1-based). In reverse mode the card goes straight into the
	/// marked loadout slot. Otherwise it toggles forward selection: a tap with nothing selected
	/// selects the card, and a tap on the selected card or on any other card while one is selected
	/// clears the selection.
	/// </summary>
	void slotPressed(int slotNum)
	{
		PlaySoundGUINext();
		
		slotNum--;
		
		// Example: after onPlayerSlot02Pressed with nothing selected, _reverseSlot is 2, so
		// tapping card 4 writes EBoostType 3 to _pBoostRight.
		if (_reverseSelect == true && _reverseSlot >= 1 && _reverseSlot <= 3)
		{
			if (_reverseSlot == 1)
			{
				GameDefines.GlobalDefines._pBoostLeft = (GameDefines.EBoostType) slotNum;
				
				// Duplicate clearing runs before _reverseSlot is reset, because
				// checkDuplicateBoosts uses it to pick the slot just written.
				checkDuplicateBoosts();
				
				_slot01_icon.spriteName = _boostIconNames[slotNum];
				_slot01_icon.enabled = true;
				
				_slot01_border.enabled = false;
				
				_reverseSelect = false;
				_reverseSlot = -1;

				resetBoostBorders();
			}
			else if (_reverseSlot == 2)
			{
				GameDefines.GlobalDefines._pBoostRight = (GameDefines.EBoostType) slotNum;
				
				checkDuplicateBoosts();
				
				_slot02_icon.spriteName = _boostIconNames[slotNum];
				_slot02_icon.enabled = true;
				
				_slot02_border.enabled = false;
				
				_reverseSelect = false;
				_reverseSlot = -1;

				resetBoostBorders();
			}
			else if (_reverseSlot == 3)
			{
				GameDefines.GlobalDefines._pBoostRight2 = (GameDefines.EBoostType) slotNum;
				
				checkDuplicateBoosts();
				
				_slot03_icon.spriteName = _boostIconNames[slotNum];
				_slot03_icon.enabled = true;
				
				_slot03_border.enabled = false;
				
				_reverseSelect = false;
				_reverseSlot = -1;

				resetBoostBorders();
			}
		}
		else
		{
			// with only the first slot available, assign the boost straight to it
			if (_ppf != null && _ppf._pTutorialLevel != 2 && !_boostSlots[1]._unlocked)
			{
				_selectedBoost = (GameDefines.EBoostType) slotNum;
				onPlayerSlot01Pressed();
				return;
			}
			
			if ((int) _selectedBoost == slotNum)
			{
				clearHighLights();
				
				_selectedBoost = GameDefines.EBoostType.NUM_BOOST_TYPES;
				
				_selectedBoostBG.enabled = false;
				_selectedBoostBG = null;
				
				resetSlotBorders();
			}
			else
			{
				if (_selectedBoost != GameDefines.EBoostType.NUM_BOOST_TYPES)
				{
					clearHighLights();
					
					_selectedBoost = GameDefines.EBoostType.NUM_BOOST_TYPES;
					
					_selectedBoostBG.enabled = false;
					_selectedBoostBG = null;
					
					resetSlotBorders();
					resetBoostBorders();
				}
				else
				{
					_selectedBoost = (GameDefines.EBoostType) slotNum;
					
					// The card's highlight is its child UITexture named "Border"; the loop does
					// not stop, so if several match, the last is kept.
					var textures = _slotRefs[slotNum].GetComponentsInChildren<UITexture> (true);
	
					for (int c = 0; c < textures.Length; c++)
					{
						if (textures[c].name == "Border")
						{
							_selectedBoostBG = textures[c];
							_selectedBoostBG.enabled = true;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Opens the info overlay for card infoNum (1-based). The tap is logged before the tweening
	/// checks, so it is counted even when ignored.
	/// </summary>
	void infoPressed(int infoNum)
	{
		if (Facades<TrackingFacade>.Instance != null)
		{
			// logging
			var logStrings = new System.Collections.Generic.Dictionary<string,string>();
			logStrings.Add("Boost", "Boost " + infoNum.ToString());
			Facades<TrackingFacade>.Instance.LogParameterMetric("Boost Info:",logStrings);
		}
		
		// Ignored while any screen, or this one, is tweening, so the overlay is not opened
		// mid-transition.
		if (Facades<ScreenFacade>.Instance != null && Facades<ScreenFacade>.Instance._pIsAnyScreenTweening == true)
		{
			return;
		}
		
		if (_pIsTweening)
		{
			return;
		}
		
		PlaySoundGUINext();
		
		clearHighLights();
		
		resetBoostBorders();
		resetSlotBorders();
		
		_reverseSelect = false;
		_reverseSlot = -1;
		
		_selectedBoost = GameDefines.EBoostType.NUM_BOOST_TYPES;
		_selectedBoostBG = null;
		
		// Dims the panel and locks the strip and every button once the selection is cleared;
		// OnNoUnlockBoostOverlayPressed undoes this when the overlay closes.
		_panelRef.alpha = 0.5f;
		
		_dragRef.enabled = false;
		
		disableAllButtons();
		Screen_NavigationOverlay.Instance.disableButtons(this);
		
		infoNum--;
		
		// Sets up the info panel for the 0-based type, passing the overlay close handler and the
		// slot-unlock confirm handler.
		_boostOverlayScreen.GetComponent<Screen_BoostOverlay>().setupInfoPanel((GameDefines.EBoostType)(infoNum), _boostIconNames[infoNum], OnNoUnlockBoostOverlayPressed, OnYesUnlockBoostSlot);
		
		Screen_BoostOverlay.Instance.setupInfoPanel((GameDefines.EBoostType)(infoNum), _boostIconNames[infoNum], OnNoUnlockBoostOverlayPressed, OnYesUnlockBoostSlot);
		
		Facades<ScreenFacade>.Instance.ManualShowScreen(Screen_BoostOverlay.Instance);
	}
	
	/// <summary>
	/// Shows a locked card's unlock state: swaps the upgrade button for the unlock button, sets the
	/// "Boosts.Unlock" text, writes the cost truncated to an int into both cost labels, and fills
	/// the level requirement with [LEVEL] replaced.
	/// </summary>
	void setBoostUnlockable(GameObject slot, int levelRequired, float cost)
	{
		var buttons = slot.GetComponentsInChildren<UIButton> (true);
		var labels = slot.GetComponentsInChildren<UILabel> (true);
		
		for (int c = 0; c < buttons.Length; c++)
		{
			if (buttons[c].name == "UpgradeButton")
			{
				buttons[c].gameObject.SetActive(false);
			}
			if (buttons[c].name == "UnlockButton")
			{
				buttons[c].gameObject.SetActive(true);
			}
		}
		
		for (int c = 0; c < labels.Length; c++)
		{
			if (labels[c].name == "UpgradeLabel")
			{
				labels[c].text = LocalisationFacade.Instance.GetString("Boosts.Unlock");
			}
			if (labels[c].name == "UpgradeCost" || labels[c].name == "UnlockCost")
			{
				labels[c].text = string.Empty+(int)cost;
			}
			if (labels[c].name == "LevReq")
			{
				string requiredText = LocalisationFacade.Instance.GetString("Boosts.LevelRequired");
				// A null localised string stays null and is assigned as is.
				if (requiredText != null)
				{
					requiredText = requiredText.Replace("[LEVEL]", levelRequired.ToString ());
				}
				
				labels[c].text = requiredText;
			}
		}
	}
	
	/// <summary>
	/// Greys out a locked card: every button except info, upgrade and unlock loses input and gets a
	/// dark tint, and every widget outside the listed names is tinted (0.25, 0.25, 0.25, 0.75). The
	/// level bar is hidden.
	/// </summary>
	void disableSlot(GameObject slot)
	{
		// Disable buttons.
		var buttons = slot.GetComponentsInChildren<UIButton> (true);
		for (int c = 0; c < buttons.Length; c++)
		{
			if (buttons[c].name != "BoostInfo" && buttons[c].name != "UpgradeButton" && buttons[c].name != "UnlockButton")
			{
				buttons[c].EnsureComponent<ScreenButton>()._pWantInputEnabledSelf = false;
				buttons[c].enabled = false;
				buttons[c].defaultColor = new Color(0.25f, 0.25f, 0.25f, 0.75f);
			}
		}

		var widgets = slot.GetComponentsInChildren<UIWidget> (true);
		for (int c = 0; c < widgets.Length; c++)
		{
			// Grey out widgets except labels, info and unlock/upgrade controls
			if (widgets[c].name != "UpgradeLabel" &&
			    widgets[c].name != "BoostInfo" && widgets[c].name != "BoostInfoText" &&
			    widgets[c].name != "UpgradeButton" && widgets[c].name != "UpgradeCost" && widgets[c].name != "UpgradeCurrency" && widgets[c].name != "LevReq" && 
			    widgets[c].name != "UnlockButton" && widgets[c].name != "UnlockCost" && widgets[c].name != "UnlockCurrency" && widgets[c].name != "padLock")
			{
				widgets[c].color = new Color(0.25f, 0.25f, 0.25f, 0.75f);
				
				// TweenColor endpoints are set to the same grey so the tween cannot bring the card
				// back to its normal colour.
				var tween = widgets[c].GetComponent<TweenColor>();
				if (tween != null)
				{
					tween.to = new Color(0.25f, 0.25f, 0.25f, 0.75f);
					tween.from = new Color(0.25f, 0.25f, 0.25f, 0.75f);
				}
			}
			
			if (widgets[c].name == "LevelBar")
			{
				widgets[c].gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Counterpart of disableSlot for an unlocked card: hides the padlock, labels the action
	/// "Boosts.Upgrade", restores input and white tints, shows the level bar and swaps the unlock
	/// button for the upgrade button.
	/// </summary>
	void enableSlot(GameObject slot)
	{
		var sprites = slot.GetComponentsInChildren<UISprite> (true);
		for (int c = 0; c < sprites.Length; c++)
		{
			if (sprites[c].name == "padLock")
			{
				sprites[c].enabled = false;
			}
		}
		
		var labels = slot.GetComponentsInChildren<UILabel> (true);
		for (int c = 0; c < labels.Length; c++)
		{
			if (labels[c].name == "UpgradeLabel")
			{
				labels[c].text = LocalisationFacade.Instance.GetString("Boosts.Upgrade");
				// Only the first UpgradeLabel is changed.
				break;
			}
		}

		// Enable buttons.
		var buttons = slot.GetComponentsInChildren<UIButton> (true);
		for (int c = 0; c < buttons.Length; c++)
		{
			// BoostInfo and UpgradeButton are skipped for input here; the upgrade button is made
			// active below, and setBoostLevelText may turn it off again at maximum level.
			if (buttons[c].name != "BoostInfo" && buttons[c].name != "UpgradeButton")
			{
				buttons[c].EnsureComponent<ScreenButton>()._pWantInputEnabledSelf = true;
			}
			if (buttons[c].name == "BoostBG")
			{
				buttons[c].enabled = true;
				buttons[c].defaultColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
			if (buttons[c].name == "UnlockButton")
			{
				buttons[c].gameObject.SetActive(false);
			}
			if (buttons[c].name == "UpgradeButton")
			{
				buttons[c].gameObject.SetActive(true);
			}
		}
		
		var widgets = slot.GetComponentsInChildren<UIWidget> (true);
		for (int c = 0; c < widgets.Length; c++)
		{
			if (widgets[c].name != "UpgradeLabel" &&
			    widgets[c].name != "BoostInfo" && widgets[c].name != "BoostInfoText" &&
			    widgets[c].name != "UpgradeButton" && widgets[c].name != "UpgradeCost" && widgets[c].name != "UpgradeCurrency" && widgets[c].name != "LevReq" && 
			    widgets[c].name != "UnlockButton" && widgets[c].name != "UnlockCost" && widgets[c].name != "UnlockCurrency")
			{
				widgets[c].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
			
			if (widgets[c].name == "LevelBar")
			{
				widgets[c].gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Blanks the level requirement text on the first nine cards; setupBoost refills it for locked
	/// cards.
	/// </summary>
	void hideAllLevReqs()
	{
		for (int s = 0; s < 9; s++)
		{
			var labels = _slotRefs[s].GetComponentsInChildren<UILabel>(true);
			
			for (int c = 0; c < labels.Length; c++)
			{
				if (labels[c].name == "LevReq")
				{
					labels[c].text = string.Empty;
				}
			}
		}
	}
	
	/// <summary>
	/// Only the first LevReq label in the card is cleared.
	/// </summary>
	void hideLevReqs(GameObject slot)
	{
		var labels = slot.GetComponentsInChildren<UILabel>(true);
			
		for (int c = 0; c < labels.Length; c++)
		{
			if (labels[c].name == "LevReq")
			{
				labels[c].text = string.Empty;
				return;
			}
		}
	}
	
	/// <summary>
	/// Turns off ScreenButton input on every button under the panel, inactive ones included;
	/// enableAllButtons turns every one back on regardless of its earlier state.
	/// </summary>
	void disableAllButtons()
	{
		var buttons = _panelRef.GetComponentsInChildren<UIButton> (true);
		for (int c = 0; c < buttons.Length; c++)
		{
			buttons[c].EnsureComponent<ScreenButton>()._pWantInputEnabledSelf = false;
		}
	}
	
	void enableAllButtons()
	{
		var buttons = _panelRef.GetComponentsInChildren<UIButton> (true);
		for (int c = 0; c < buttons.Length; c++)
		{
			buttons[c].EnsureComponent<ScreenButton>()._pWantInputEnabledSelf = true;
		}
	}
	
	/// <summary>
	/// Rebuilds the loadout slots from _boostSlots and refreshes six boost cards, then saves the
	/// slot flags locally and the player data. Runs on each show and after each overlay closes.
	/// </summary>
	void initScreen()
	{
		_slot01_icon.enabled = false;
		
		if (_boostSlots[0]._boostType != GameDefines.EBoostType.NUM_BOOST_TYPES)
		{
			_slot01_icon.spriteName = _boostIconNames[(int) _boostSlots[0]._boostType];
			_slot01_icon.enabled = true;
		}
		
		// At player level 11 or above, slot 2 is marked open here regardless of purchase.
		if (_ppf != null && _ppf._pPlayerLevel >= 11)
		{
			_boostSlots[1]._unlocked = true;
		}
		
		_slot02_icon.enabled = false;
		_slot02_btnInt._pWantInputEnabledSelf = false;
		_slot02LockedRef.enabled = true;
		
		// The slot-3 unlock button is hidden first and shown only if slot 2 is open; the slot-3
		// branch below hides it again once slot 3 is open, so it shows only while slot 2 is open
		// and slot 3 is locked.
		_unlock03.gameObject.SetActive(false);
		if (_boostSlots[1]._unlocked)
		{
			_slot02LockedRef.enabled = false;
			
			_slot02_BG.spriteName = _boostBGName;
			_slot02_btn.normalSprite = _boostBGName;
				
			_slot02_btnInt._pWantInputEnabledSelf = true;
			
			_unlock02.gameObject.SetActive(false);
			_unlock03.gameObject.SetActive(true);
			
			if (_boostSlots[1]._boostType != GameDefines.EBoostType.NUM_BOOST_TYPES)
			{
				_slot02_icon.spriteName = _boostIconNames[(int) _boostSlots[1]._boostType];
				_slot02_icon.enabled = true;
			}
		}
		
		_slot03_icon.enabled = false;
		_slot03_btnInt._pWantInputEnabledSelf = false;
		_slot03LockedRef.enabled = true;
		
		if (_boostSlots[2]._unlocked)
		{
			_slot03LockedRef.enabled = false;
			
			_slot03_BG.spriteName = _boostBGName;
			_slot03_btn.normalSprite = _boostBGName;

			_slot03_btnInt._pWantInputEnabledSelf = true;

			_unlock03.gameObject.SetActive(false);
			
			if (_boostSlots[2]._boostType != GameDefines.EBoostType.NUM_BOOST_TYPES)
			{
				_slot03_icon.spriteName = _boostIconNames[(int) _boostSlots[2]._boostType];
				_slot03_icon.enabled = true;
			}
		}
		
		hideAllLevReqs();
		
		// Only these six types are refreshed; the SHIELD_MOWER, TIGHT_TURN and BAR_HEALTH cards
		// keep whatever state they had.
		setupBoost(GameDefines.EBoostType.MAGNET);
		setupBoost(GameDefines.EBoostType.SPEED);
		setupBoost(GameDefines.EBoostType.DAMAGE);
		setupBoost(GameDefines.EBoostType.RADIUS);
		setupBoost(GameDefines.EBoostType.REVERSE_TIME);
		setupBoost(GameDefines.EBoostType.TAIL);
		
		saveBoostsSlot(false);
		
		if (_ppf != null)
		{
			_ppf.SavePlayerData();
		}
	}
	
	/// <summary>
	/// Reverse-mode colour for the marked loadout slot; with _rc 1 and _gc 0 it is a steady red.
	/// </summary>
	void highLightPlayerSlot(int slot)
	{
		if (slot == 1)
		{
			_slot01_border.color = new Color(_rc, _gc, 0.0f, 1.0f);
		}
		else if (slot == 2)
		{
			_slot02_border.color = new Color(_rc, _gc, 0.0f, 1.0f);
		}
		else if (slot == 3)
		{
			_slot03_border.color = new Color(_rc, _gc, 0.0f, 1.0f);
		}
	}
	
	/// <summary>
	/// Forward-mode flash for drop targets: green while _colorDir is false, white while true. Slot
	/// 1 always flashes; slots 2 and 3 only when unlocked.
	/// </summary>
	void highLightPlayerSlots()
	{
		Color hl = Color.white;
		
		// Highlight player slots.
		
		_slot01_border.enabled = true;
		if (_colorDir == false)
		{
			hl = new Color(0.0f, _rc, 0.0f, 1.0f);
		}
		
		_slot01_border.color = hl;
		
		if (_boostSlots[1]._unlocked)
		{
			_slot02_border.enabled = true;
			_slot02_border.color = hl;
		}
		
		if (_boostSlots[2]._unlocked)
		{
			_slot03_border.enabled = true;
			_slot03_border.color = hl;
		}
	}
	
	/// <summary>
	/// Returns the selected card border and the loadout borders to white; slots 2 and 3 are reset
	/// only while their input is enabled.
	/// </summary>
	void clearHighLights()
	{
		if (_selectedBoostBG != null)
		{
			_selectedBoostBG.color = Color.white;
		}
		
		_slot01_border.color = Color.white;
		
		if (_slot02_btnInt._pWantInputEnabledSelf == true)
		{
			_slot02_border.color = Color.white;
		}
		if (_slot03_btnInt._pWantInputEnabledSelf == true)
		{
			_slot03_border.color = Color.white;
		}
	}
	
	/// <summary>
	/// Checks the price (50 for slot 2, 200 for slot 3) against premium currency and, if short,
	/// opens a quick purchase and stops. Otherwise it dims and locks the screen and opens the
	/// unlock overlay wired to OnNoUnlockBoostOverlayPressed and OnYesUnlockBoostSlot. Nothing is
	/// charged here.
	/// </summary>
	void unlockBoostSlot(int slotNum)
	{
		if (Facades<ScreenFacade>.Instance._pIsAnyScreenTweening == true)
		{
			return;
		}
		
		if (_pIsTweening)
		{
			return;
		}
		
		int cb = 50;
		
		if (slotNum == 3)
		{
			cb = 200;
		}
		
		if (_ppf._pPlayerPremiumCurrency < cb)
		{
			// Offer a quick purchase.
			MoolahBundles.CheckQuickPurchase(cb, false, false, "QuickPurchaseMoolah");
		
			return;
		}
			
		_panelRef.alpha = 0.5f;

		_dragRef.enabled = false;
		
		disableAllButtons();
		Screen_NavigationOverlay.Instance.disableButtons(this);

		_boostOverlayScreen.GetComponent<Screen_BoostOverlay>().setupUnlockSlotPanel(slotNum, OnNoUnlockBoostOverlayPressed, OnYesUnlockBoostSlot);
		
		Navigate("BoostSelectOverlay");
	}
	
	/// <summary>
	/// Redraws one card from ManagerBoost: an unlocked boost gets an active card with its level and
	/// cow-bell upgrade cost, a locked one a greyed card with its required level and moolah unlock
	/// cost.
	/// </summary>
	void setupBoost(GameDefines.EBoostType bt)
	{
		ManagerBoost mb = ManagerBoost._pInstance;
		
		int boostType = (int)bt;
		
		int requiredLevel = mb.GetLevelRequired(bt);
		float unlockCostMoolah = mb.GetBoostCostUnlockPremiumCurrency(bt);
		float upgradeCostCowBell = mb.GetBoostCostUpgradeGameCurrency(bt);
		
		if (mb.IsBoostUnlocked(bt))
		{
			int boostLevel = mb.GetBoostUpgradeLevel(bt);
			
			enableSlot(_slotRefs[boostType]);
			
			hideLevReqs(_slotRefs[boostType]);
			setBoostLevelText(_slotRefs[boostType], boostLevel, upgradeCostCowBell);
		}
		else
		{
			disableSlot(_slotRefs[boostType]);
			
			setBoostUnlockable(_slotRefs[boostType], requiredLevel, unlockCostMoolah);
		}
	}
	
	/// <summary>
	/// Level 10 or above counts as maximum: the upgrade button loses input and is hidden, and the
	/// upgrade label is disabled. The level label uses the localised "Boosts.CurrentLevel" with
	/// [LEVEL] replaced, and the cost label shows the cost truncated to an int.
	/// </summary>
	void setBoostLevelText(GameObject slot, int levelNum, float upgradeCost)
	{
		var labels = slot.GetComponentsInChildren<UILabel> (true);
		var buttons = slot.GetComponentsInChildren<UIButton> (true);
		
		bool maxLevel = false;
		
		if (levelNum >= 10)
		{
			maxLevel = true;
		}
		
		if (maxLevel)
		{
			for (int c = 0; c < buttons.Length; c++)
			{
				if (buttons[c].name == "UpgradeButton")
				{
					buttons[c].EnsureComponent<ScreenButton>()._pWantInputEnabledSelf = false;
					buttons[c].gameObject.SetActive(false);
				}
			}
		}
		
		for (int c = 0; c < labels.Length; c++)
		{
			if (labels[c].name == "BoostLevelText")
			{
				string levelText = LocalisationFacade.Instance.GetString("Boosts.CurrentLevel");
				if (levelText != null)
				{
					levelText = levelText.Replace("[LEVEL]", levelNum.ToString());
				}
				
				labels[c].text = levelText;
			}
			if (labels[c].name == "UpgradeCost")
			{
				labels[c].text = string.Empty+(int)upgradeCost;
			}
			
			if (labels[c].name == "UpgradeLabel")
			{
				if (maxLevel)
				{
					labels[c].enabled = false;
				}
			}
		}
	}
	
	/// <summary>
	/// For an unlocked boost, pays the cow-bell upgrade cost or, when short, offers to cover the
	/// gap with moolah. For a locked boost, pays the moolah unlock price or opens a quick purchase.
	/// Each success redraws the card and saves, and in tutorial level 2 advances the dialogue.
	/// </summary>
	void upgradeBoost(GameDefines.EBoostType bt)
	{
		ManagerBoost mb = ManagerBoost._pInstance;
		
		PlaySoundGUINext();
		
		if (mb.IsBoostUnlocked(bt))
		{
			// During tutorial level 2 the press is ignored when _tut3Boost1Done is 2 for upgrades,
			// or 1 for unlocks below; the sound has already played.
			if (_ppf._pTutorialLevel == 2 && TutorialManager.Instance._tut3Boost1Done == 2)
			{
				return;
			}
			
			int upgradeCostCoins = (int)mb.GetBoostCostUpgradeGameCurrency(bt);
			int coins = _ppf._pPlayerCowBells;
			
			if (coins >= upgradeCostCoins)
			{
				_ppf.awardCurrency(-upgradeCostCoins, Currencies.COW_BELLS);
				
				mb.IncrementBoostUpgradeLevel(bt);
			
				Screen_ResourceBar.Instance.Refresh();
			
				_ppf.setBoostInventory((int)bt, mb.GetBoostUpgradeLevel(bt));
			
				setupBoost(bt);
				
				// logging
				if (Facades<TrackingFacade>.Instance != null)
				{
					var logStrings = new System.Collections.Generic.Dictionary<string,string>();
					logStrings.Add("Boost", bt.ToString() + " Level " + mb.GetBoostUpgradeLevel(bt).ToString());
					Facades<TrackingFacade>.Instance.LogParameterMetric("Boost Upgrade:",logStrings);
				}
				
				_ppf.SavePlayerData();
				
				if (_ppf._pTutorialLevel == 2)
				{
					Screen_DialogueOverlay._pInstance.OnNextPressed();
				}
			}
			else
			{
				// Pop up and ask player if they wish to use Moolah.
				_panelRef.alpha = 0.5f;

				_dragRef.enabled = false;
		
				disableAllButtons();
				
				// The shortfall is priced at one moolah per ten cow bells, rounded up. Example: a
				// cost of 120 with 95 owned gives needed 25 and 2.5, so _moolahCost is 3.
				int needed = upgradeCostCoins - coins;
				float exDouble = ((float)needed)/10.0f;
				_moolahCost = Mathf.CeilToInt(exDouble);
				
				_tempBt = bt;
				
				_cowBellPopUPScreen.GetComponent<Screen_CowBellPopUp>().setupPanel(needed, _moolahCost, OnNoUseMoolah, OnYesUseMoolah);
					
				// The answer arrives through OnNoUseMoolah or OnYesUseMoolah, which both end in
				// OnNoUnlockBoostOverlayPressed to restore the screen.
				_cowBellPopUPScreen.SetActive(true);
			}
		}
		else
		{
			int buyIn = (int)mb.GetBoostCostUnlockPremiumCurrency(bt);
			int bCurrency = _ppf._pPlayerPremiumCurrency;
        
			if (_ppf._pTutorialLevel == 2 && TutorialManager.Instance._tut3Boost1Done == 1)
			{
				return;
			}
			
			if (bCurrency >= buyIn)
			{
				_ppf.awardCurrency(-buyIn, Currencies.POUND_NOTES);
			
				Screen_ResourceBar.Instance.Refresh();
			
				mb.UnlockBoost(bt, true);
				
				setupBoost(bt);
				
				// logging
				if (Facades<TrackingFacade>.Instance != null)
				{
					var logStrings = new System.Collections.Generic.Dictionary<string,string>();
					logStrings.Add("Boost", bt.ToString());
					Facades<TrackingFacade>.Instance.LogParameterMetric("Boost Unlock:",logStrings);
				}
			
				_ppf.SavePlayerData();
				
				if (_ppf._pTutorialLevel == 2)
				{
					Screen_DialogueOverlay._pInstance.OnNextPressed();
				}
			}
			else
			{
				MoolahBundles.CheckQuickPurchase(buyIn, false, false, "QuickPurchaseMoolah");
			
				return;
			}
		}
	}

	#region Boost Slots
	
	/// <summary>
	/// Stores the slot JSON in player prefs under the prefixed key; with saveOnline true, the
	/// default, it also requests an online save of player data.
	/// </summary>
	public void saveBoostsSlot(bool saveOnline = true)
	{
		PlayerPrefsFacade.SetString(GameDefines.GlobalDefines._prePend + SLOTS_KEY, serializeSlots());
		if (playerProgressionFacade.Instance != null && saveOnline)
		{
			playerProgressionFacade.Instance.SavePlayerDataOnline();
		}
	}
	
	/// <summary>
	/// With no stored data (an empty string), slots fall back to defaults and those are saved,
	/// online included. Otherwise the stored JSON is parsed onto the current records.
	/// </summary>
	public void loadBoostsSlots()
	{
		string slotData = PlayerPrefsFacade.GetString(GameDefines.GlobalDefines._prePend + SLOTS_KEY);
		
		if (slotData == string.Empty)
		{
			Debug.LogWarning ("boost slot data NOT found");
			ResetBoostSlots ();
			saveBoostsSlot();
			return;
		}
		
		parseSerialisedSlots(slotData);
	}
	
	/// <summary>
	/// Parses the string with LitJson and hands the result to the JsonData overload.
	/// </summary>
	private void parseSerialisedSlots(string slotData)
	{
		JsonReader reader = new JsonReader(slotData);
		var jData = LitJson.JsonMapper.ToObject(reader);
		parseSerialisedSlots(jData);
	}
	
	/// <summary>
	/// Clears all three loadout assignments in GlobalDefines and sets the flags to first slot open,
	/// others locked, none bought; the _boostType fields are left as they are.
	/// </summary>
	public void ResetBoostSlots()
	{
		GameDefines.GlobalDefines._pBoostLeft = GameDefines.EBoostType.NUM_BOOST_TYPES;
		GameDefines.GlobalDefines._pBoostRight = GameDefines.EBoostType.NUM_BOOST_TYPES;
		GameDefines.GlobalDefines._pBoostRight2 = GameDefines.EBoostType.NUM_BOOST_TYPES;
		
		_boostSlots[0]._unlocked = true;
		_boostSlots[0]._usedMoolah = false;
		
		_boostSlots[1]._unlocked = false;
		_boostSlots[1]._usedMoolah = false;
		
		_boostSlots[2]._unlocked = false;
		_boostSlots[2]._usedMoolah = false;
	}
	#endregion
	
	/// <summary>
	/// Hides the three loadout borders and resets them to white.
	/// </summary>
	void resetSlotBorders()
	{
		_slot01_border.color = Color.white;
		_slot01_border.enabled = false;
		
		_slot02_border.color = Color.white;
		_slot02_border.enabled = false;
		
		_slot03_border.color = Color.white;
		_slot03_border.enabled = false;
	}
	
	/// <summary>
	/// Hides the Border texture on every card and resets its colour to white.
	/// </summary>
	void resetBoostBorders()
	{
		for (int c = 0; c < _slotRefs.Length; c++)
		{
			setBoostBorder((GameDefines.EBoostType)c, false, Color.white);
		}
	}
	
	/// <summary>
	/// Only the first child UITexture named "Border" under the card is changed.
	/// </summary>
	void setBoostBorder(GameDefines.EBoostType bt, bool show, Color ncol)
	{
		var textures = _slotRefs[(int)bt].GetComponentsInChildren<UITexture> (true);
		
		for (int c = 0; c < textures.Length; c++)
		{
			if (textures[c].name == "Border")
			{
				textures[c].enabled = show;
				textures[c].color = ncol;
				return;
			}
		}
	}
	
	/// <summary>
	/// Reverse-mode flash on every unlocked card: green while _colorDir is false, white otherwise.
	/// </summary>
	void highLightBoosts()
	{
		Color ncol = Color.white;
		
		if (_colorDir == false)
		{
			ncol = new Color(0.0f, _rc, 0.0f);
		}
		
		for (int c = 0; c < _slotRefs.Length; c++)
		{
			if (ManagerBoost._pInstance.IsBoostUnlocked((GameDefines.EBoostType)c))
			{
				setBoostBorder((GameDefines.EBoostType)c, true, ncol);
			}
		}
	}
	
	/// <summary>
	/// Keeps each boost in at most one loadout slot: the slot named by _reverseSlot keeps its
	/// value, and any other slot with the same type is emptied and its icon hidden. Example: with
	/// left and right both SPEED and _reverseSlot 1, right becomes NUM_BOOST_TYPES. Any other
	/// _reverseSlot value does nothing.
	/// </summary>
	void checkDuplicateBoosts()
	{
		if (_reverseSlot == 1)
		{
			GameDefines.EBoostType slot1 =  GameDefines.GlobalDefines._pBoostLeft;
			
			if (slot1 == GameDefines.GlobalDefines._pBoostRight)
			{
				GameDefines.GlobalDefines._pBoostRight = GameDefines.EBoostType.NUM_BOOST_TYPES;
				
				_slot02_icon.enabled = false;
			}
			if (slot1 == GameDefines.GlobalDefines._pBoostRight2)
			{
				GameDefines.GlobalDefines._pBoostRight2 = GameDefines.EBoostType.NUM_BOOST_TYPES;
				
				_slot03_icon.enabled = false;
			}
		}
		else if (_reverseSlot == 2)
		{
			GameDefines.EBoostType slot2 =  GameDefines.GlobalDefines._pBoostRight;

			if (slot2 == GameDefines.GlobalDefines._pBoostLeft)
			{
				GameDefines.GlobalDefines._pBoostLeft = GameDefines.EBoostType.NUM_BOOST_TYPES;
				
				_slot01_icon.enabled = false;
			}
			if (slot2 == GameDefines.GlobalDefines._pBoostRight2)
			{
				GameDefines.GlobalDefines._pBoostRight2 = GameDefines.EBoostType.NUM_BOOST_TYPES;
				
				_slot03_icon.enabled = false;
			}
		}
		else if (_reverseSlot == 3)
		{
			GameDefines.EBoostType slot3 =  GameDefines.GlobalDefines._pBoostRight2;

			if (slot3 == GameDefines.GlobalDefines._pBoostLeft)
			{
				GameDefines.GlobalDefines._pBoostLeft = GameDefines.EBoostType.NUM_BOOST_TYPES;
				
				_slot01_icon.enabled = false;
			}
			if (slot3 == GameDefines.GlobalDefines._pBoostRight)
			{
				GameDefines.GlobalDefines._pBoostRight = GameDefines.EBoostType.NUM_BOOST_TYPES;
				
				_slot02_icon.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// BOOST SLOTS: UPDATED METHODS ///
	/// </summary>
	
	public void SetBoostSlotUnlocked(int slotIndex, bool unlocked, bool usedMoolah = false)
	{
		// Indices here are 0-based (0 to 2); a negative or out-of-range index or a missing record
		// is ignored without notice. Both flags are overwritten, so usedMoolah becomes false
		// unless passed.
		if (slotIndex < 0)
		{
			return;
		}
		
		if (_boostSlots == null)
		{
			return;
		}
		
		if (slotIndex >= _boostSlots.Length)
		{
			return;
		}
		
		if (_boostSlots[slotIndex] == null)
		{
			return;
		}
		
		_boostSlots[slotIndex]._unlocked = unlocked;
		_boostSlots[slotIndex]._usedMoolah = usedMoolah;
	}
	
	/// <summary>
	/// Returns false for any index that has no record.
	/// </summary>
	public bool IsBoostSlotUnlocked(int slotIndex)
	{
		if (slotIndex < 0)
		{
			return false;
		}
		
		if (_boostSlots == null)
		{
			return false;
		}
		
		if (slotIndex >= _boostSlots.Length)
		{
			return false;
		}
		
		if (_boostSlots[slotIndex] == null)
		{
			return false;
		}
		
		return _boostSlots[slotIndex]._unlocked;
	}
	
	public void UnlockBoostSlot(int slotIndex, bool useMoolah)
	{
		if (slotIndex < 0)
		{
			return;
		}
		
		if (_boostSlots == null)
		{
			return;
		}
		
		if (slotIndex >= _boostSlots.Length)
		{
			return;
		}
		
		if (_boostSlots[slotIndex] == null)
		{
			return;
		}
		
		// Unlocking a slot that is already open logs an error and changes nothing; otherwise both
		// flags are set and subscribers are notified.
		if (_boostSlots[slotIndex]._unlocked == true)
		{
			Debug.LogError("[Screen_BoostSelect] Boost slot " + slotIndex.ToString() + " already unlocked!");
			return;
		}
		
		_boostSlots[slotIndex]._unlocked = true;
		_boostSlots[slotIndex]._usedMoolah = useMoolah;
		
		OnBoostSlotUnlocked(slotIndex);
	}
	
	private void OnBoostSlotUnlocked(int slotIndex)
	{
		if (_onBoostSlotUnlocked != null)
		{
			_onBoostSlotUnlocked(slotIndex);
		}
	}
	
	/// <summary>
	/// Opens slot index 1 for free from PLAYER_LEVEL_TO_UNLOCK_BOOST_SLOT_2 upward, raising
	/// _pOnBoostSlotUnlocked; it does nothing when the progression facade is missing or the slot is
	/// already open.
	/// </summary>
	public void OnPlayerLevelChanged()
	{
		playerProgressionFacade ppf = playerProgressionFacade.Instance;
		
		if (ppf == null)
		{
			return;
		}
		
		if (ppf._pPlayerLevel >= PLAYER_LEVEL_TO_UNLOCK_BOOST_SLOT_2 && IsBoostSlotUnlocked(1) == false)
		{
			UnlockBoostSlot(1, false);
		}
	}
	
	/// <summary>
	/// Stores the type on the record only; initScreen reads it to show the slot icons, and
	/// GlobalDefines is not changed.
	/// </summary>
	public void SetBoostType(int slotIndex, GameDefines.EBoostType boostType)
	{
		if (slotIndex < 0)
		{
			return;
		}
		
		if (_boostSlots == null)
		{
			return;
		}
		
		if (slotIndex >= _boostSlots.Length)
		{
			return;
		}
		
		if (_boostSlots[slotIndex] == null)
		{
			return;
		}
		
		_boostSlots[slotIndex]._boostType = boostType;
	}
	
	/// <summary>
	/// Returns NUM_BOOST_TYPES, the empty marker, for any invalid index.
	/// </summary>
	public GameDefines.EBoostType GetBoostType(int slotIndex)
	{
		if (slotIndex < 0)
		{
			return GameDefines.EBoostType.NUM_BOOST_TYPES;
		}
		
		if (_boostSlots == null)
		{
			return GameDefines.EBoostType.NUM_BOOST_TYPES;
		}
		
		if (slotIndex >= _boostSlots.Length)
		{
			return GameDefines.EBoostType.NUM_BOOST_TYPES;
		}
		
		if (_boostSlots[slotIndex] == null)
		{
			return GameDefines.EBoostType.NUM_BOOST_TYPES;
		}
		
		return _boostSlots[slotIndex]._boostType;
	}
}
