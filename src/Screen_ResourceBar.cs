/*
 * Keeps a resource bar in step with game state: cowbells, premium currency, player level with an
 * animated XP fill, and one milk bottle per fuel slot. Presses on it route to the shop and fuel
 * screens. Update fades two flash sprites started by FlashCowbells and FlashCash, and it advances
 * the XP bar tween every frame. Refresh rewrites the labels and bottles, and does nothing while
 * the screen is hidden. Level and XP come from an override source when one is set, otherwise from
 * playerProgressionFacade, while currency counts always come from the facade.
 */
using UnityEngine;
using System.Collections.Generic;
using MirevexEngine;

public class Screen_ResourceBar : ProjectScreenBase
{
	// --- Subclasses -----------------------------------------------------
	#region Subclasses
	
    [System.Serializable]
    public class MilkBottle
    {
		public UISprite _milkEmpty;
		public UISprite _milkFull;
	}

	#endregion
	
	// --- Constants ------------------------------------------------------
	#region Constants

	private const float BAR_TWEEN_DUR = 0.5f;
	/// <summary>
	/// Flashes fade linearly from alpha 1 to 0 over this many seconds, and BAR_TWEEN_DUR sets the
	/// length of the XP bar's ease.
	/// </summary>
	private const float FLASH_TWEEN_DUR = 0.2f;

    #endregion
	
	// --- Static (privates) ----------------------------------------------
	#region Static (private)

    private static Screen_ResourceBar _instance = null;
	
	#endregion

	// --- Pubilc Members -------------------------------------------------
	#region Pubilc Members

	public UISprite _tutorialPointer;
    public MilkBottle[]     _milkBottles;
	public UISprite 		_levelBar;
	public UILabel 			_cowBellsValueLabel;
	public UILabel 			_poundNotesValueLabel;
	public UILabel 			_levelLabel;
	public UILabel 			_levelPercentLabel;
	public UISprite 		_cowbellFlash;
	public UISprite 		_cashFlash;
	public GameObject 		_screenRef;
	public UIPanel 			_panelRef;
	public GameObject 		_buyMoolahHighLight;
    public UIButton         _buyMoolahBtnRef;

    private float           levelBarWidth = -1f;
	
	#endregion

	// --- Privates -------------------------------------------------------
	#region Privates

	private float 			_cowbellFlashTime = 0f;
	private float 			_cashFlashTime = 0f;

	/// <summary>
	/// Tween values are in bar units where each whole level gained adds 1, so the target can exceed
	/// 1 and Frac wraps what is displayed.
	/// </summary>
	private float           _targetXPBarTween = 0f;
	private float           _startXPBarTween = 0f;
	/// <summary>
	/// Cached values are compared every frame to detect XP changes and level-ups; because XP starts
	/// at 0, the first nonzero XP seen starts a tween.
	/// </summary>
	private int            _lastKnownXPValue = 0;
	private int            _lastKnownLevelValue = 0;
	private float           _barTweenTime = 0f;
    private ScreenButton    _buyMoolahBtn;
    private IPlayerLevelSource _playerLevelSourceOverride = null;
	
	#endregion
	
	// --- Construct ------------------------------------------------------
	#region Construct

    protected override void Awake()
    {
        base.Awake();

        // EnsureComponent attaches a ScreenButton if the button lacks one, and showBuyBtn and the
        // other buy-button methods act through it.
        if (_buyMoolahBtnRef != null)
        {
            _buyMoolahBtn = _buyMoolahBtnRef.EnsureComponent<ScreenButton>();
        }
    }
	
	#endregion

	// --- Interactions ---------------------------------------------------
	#region Interactions

    protected override void Update()
    {
		base.Update();
		
		// Remaining time over the duration gives the alpha, e.g. 0.1 s left of 0.2 s gives 0.5;
		// once the time runs out the sprite is held at 0.
		if( _cowbellFlashTime > 0.0f )
		{
			_cowbellFlashTime -= RealTime.deltaTime;
			_cowbellFlash.alpha = _cowbellFlashTime / FLASH_TWEEN_DUR;
		}
		else
		{
			_cowbellFlash.alpha = 0.0f;
		}
		
		if( _cashFlashTime > 0.0f )
		{
			_cashFlashTime -= RealTime.deltaTime;
			_cashFlash.alpha = _cashFlashTime / FLASH_TWEEN_DUR;
		}
		else
		{
			_cashFlash.alpha = 0.0f;
		}
		
		// The XP bar is advanced every frame, not only in Refresh, so a tween keeps running
		// between refreshes.
		UpdateLevelBar();
    }
	
	public static Screen_ResourceBar Instance
	{
		get
		{
			return _instance;
		}
	}
	
	protected override void OnRegisterScreen()
    {
        base.OnRegisterScreen();

		// Instance stays null until registration, and a later registration replaces it.
		_instance = this;
    }

	protected override void OnShowScreen()
    {
		base.OnShowScreen();

        // Syncing the level here means levels gained while the screen was hidden are not added as
        // wraps to the next tween.
        _lastKnownLevelValue = this._pPlayerLevelSourceCurrent._pPlayerLevel;
        _cowbellFlashTime = 0f;
        Refresh();
    }

	#endregion
	
	// --- Privates -------------------------------------------------------
	#region Privates

	public void Refresh()
	{
		// A hidden screen skips the update; the next OnShowScreen calls Refresh again.
		if( !_isVisible )
			return;

		updateTextFields();
        updateFuelGauge();
		UpdateLevelBar();
	}
	
	public void FlashCowbells()
	{
		_cowbellFlashTime = FLASH_TWEEN_DUR;
	}
	
	public void FlashCash()
	{
		_cashFlashTime = FLASH_TWEEN_DUR;
	}

	public void OnMoreMoolarPressed()
	{
        // At tutorial level 2 the press also advances the dialogue overlay.
        if (playerProgressionFacade.Instance._pTutorialLevel == 2)
        {
            Screen_DialogueOverlay._pInstance.OnNextPressed();
        }

		PlaySoundGUINext();

		if( Facades<TrackingFacade>.Instance != null )
		{
			var parameters = new Dictionary<string,string>();
			// The source is the tracking location plus the mission index, e.g. a location X and
			// mission 3 give "X, Level 3".
			parameters.Add( "From", Facades<TrackingFacade>.Instance._pCurrentLocation + ", Level " + GameDefines.GlobalDefines._pCurrentMissionIndex );
			Facades<TrackingFacade>.Instance.LogParameterMetric( "Shop Visit", parameters );
		}
		
		Navigate( "Shop", false );
	}

	public void OnFuelPressed()
	{
        // The fuel screen opens only when the fuel count differs from maxFuel; otherwise the press
        // does nothing.
        if (fuelManager.Instance.getFuelCount() != fuelManager.Instance.maxFuel)
        {
    		PlaySoundGUINext();
            Navigate( "Fuel", false );
        }
	}

    public void showTutorialPointer()
    {
        if(_tutorialPointer == null)
        {
            return;
        }
        _tutorialPointer.enabled = true;
    }

    public void hideTutorialPointer()
    {
        if (_tutorialPointer == null)
        {
            return;
        }
        _tutorialPointer.enabled = false;
    }

    public void showBuyBtn(object context)
    {
        _buyMoolahBtn.RequestHide(false, context);
    }

    public void hideBuyBtn(object context)
    {
        _buyMoolahBtn.RequestHide(true, context);
    }

    public void disableBuyBtn(object context)
    {
        _buyMoolahBtn.RequestDisableInput(true, context);
    }

    public void enableBuyBtn(object context)
    {
        _buyMoolahBtn.RequestDisableInput(false, context);
    }

    /// <summary>
    /// These act on input for the whole screen through the base class, not on a single button.
    /// </summary>
    public void disableButtons(object context)
    {
        RequestDisableInput(true, context);
    }

    public void enableButtons(object context)
    {
        RequestDisableInput(false, context);
    }

    private IPlayerLevelSource _pPlayerLevelSourceCurrent
    {
        get
        {
            // The override takes priority; with none set, the progression facade's singleton
            // supplies level and XP.
            return (_playerLevelSourceOverride != null) ? _playerLevelSourceOverride : playerProgressionFacade.Instance;
        }
    }

    public IPlayerLevelSource _pPlayerLevelSourceOverride
    {
        set
        {
            // Refresh runs only when the source actually changes, so assigning the same object
            // again does nothing, and assigning null reverts to the facade.
            if (_playerLevelSourceOverride != value)
            {
                _playerLevelSourceOverride = value;
                this.Refresh();
            }
        }
    }

	public void UpdateLevelBar()
	{
        // Fraction of the way through the current level; the bar settles on this value once the
        // tween ends.
        float targetBarFrac = playerProgressionFacade.GetPlayerXPFraction(this._pPlayerLevelSourceCurrent._pPlayerLevel,
                                                                              this._pPlayerLevelSourceCurrent._pPlayerXP);

        if (_lastKnownXPValue != this._pPlayerLevelSourceCurrent._pPlayerXP)
		{
            _lastKnownXPValue = this._pPlayerLevelSourceCurrent._pPlayerXP;
			_startXPBarTween = _levelBar.fillAmount;
			_targetXPBarTween = targetBarFrac;

            // Each level gained adds 1 to the target, e.g. fill 0.8, one level up and a new
            // fraction of 0.3 give a target of 1.3, so the bar eases past full and wraps.
            if (this._pPlayerLevelSourceCurrent._pPlayerLevel > _lastKnownLevelValue)
            {
                _targetXPBarTween += (float)(this._pPlayerLevelSourceCurrent._pPlayerLevel - _lastKnownLevelValue);
            }

            _lastKnownLevelValue = this._pPlayerLevelSourceCurrent._pPlayerLevel;
            _barTweenTime = 0.0f;
		}

		// During the tween the eased value is wrapped by Frac; afterwards the bar is pinned to the
		// plain fraction, which drops the whole-level offset.
		if (_barTweenTime < BAR_TWEEN_DUR)
		{
			float curBarVal = Easing.Ease(Easing.EaseType.EaseOutQuad, _barTweenTime, BAR_TWEEN_DUR, _startXPBarTween, _targetXPBarTween);

			_levelBar.fillAmount = Frac(curBarVal);
		}
		else
		{
            _levelBar.fillAmount = targetBarFrac;
		}

		// Time keeps accumulating past BAR_TWEEN_DUR until the next XP change resets it to zero.
		_barTweenTime += RealTime.deltaTime;
	}

    private float Frac(float v)
    {
        // Returns the fractional part, e.g. 1.3 becomes 0.3 and 2.0 becomes 0.0, so a wrapped bar
        // reads empty at an exact level boundary.
        return v - Mathf.Floor(v);
    }
	
	private void updateTextFields()
	{
		_cowBellsValueLabel.text = playerProgressionFacade.Instance._pPlayerCowBells.ToString();
		_poundNotesValueLabel.text = playerProgressionFacade.Instance._pPlayerPremiumCurrency.ToString();
		_levelLabel.text = this._pPlayerLevelSourceCurrent._pPlayerLevel.ToString();
        float fractionOfCurrentLevel = playerProgressionFacade.GetPlayerXPFraction(this._pPlayerLevelSourceCurrent._pPlayerLevel,
                                                                                   this._pPlayerLevelSourceCurrent._pPlayerXP);
        // The percentage is floored, e.g. a fraction of 0.999 shows 99%.
        _levelPercentLabel.text = Mathf.FloorToInt(fractionOfCurrentLevel * 100f) + "%";
	}

    private void updateFuelGauge()
    {
        if (_milkBottles == null || _milkBottles.Length == 0)
        {
            return;
        }

        // Bottle i mirrors fuel slot i: the empty sprite shows while that slot regenerates and the
        // full sprite shows otherwise, and null entries are skipped.
        for (int i = 0; i < _milkBottles.Length; ++i)
        {
            if (_milkBottles[i] == null)
            {
                continue;
            }
            bool isRegenerating = fuelManager.Instance.isRegenerating(i);

            _milkBottles[i]._milkEmpty.gameObject.SetActive(isRegenerating);
            _milkBottles[i]._milkFull.gameObject.SetActive(!isRegenerating);
        }
    }

	#endregion
}
