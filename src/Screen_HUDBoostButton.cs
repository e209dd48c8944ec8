/*
 * Drives one HUD boost button: it shows the boost's cost and its state (active, cooling down,
 * unaffordable or ready), and starts the boost when its input button is pressed. The owning screen
 * calls OnShowScreen and then OnUpdate each frame. Both run UpdateAppearance, which asks
 * ManagerBoost about cost and state. It pushes the results into the background fill, the currency
 * tag, a shake of _shakeRoot and a particle effect. Assigning _pType picks the boost and its icon;
 * until then the button stays hidden. The shake fields persist across frames so the root can be
 * put back exactly where it started.
 */
using System;
using UnityEngine;

public class Screen_HUDBoostButton : MonoBehaviour
{
    public UIWidget _root;
	public UIWidget _shakeRoot;
	public UISprite _iconSprite;
	public UISprite _backgroundGrey;
    public UISprite _backgroundColour;
    public UIWidget _currencyTag;  
	public UISprite _currencyBg;
	public UISprite _currencyIconCowbell;
	public UISprite _currencyIconMoolah;
	public UILabel _currencyValue;
	public UIButton _buttonRef;
    public ParticleSystem _activeFx;

	/// <summary>
	/// Distance, in screen units, from the resting position to each shake point; _shakePeriod is
	/// the number of seconds between new points.
	/// </summary>
	public float _shakeRadius;
	public float _shakePeriod;

    /// <summary>
    /// Input button name polled with Input.GetButtonDown in OnUpdate; null or empty turns off
    /// keyboard activation.
    /// </summary>
    public string _inputButton;

    private UIRoot _uiRoot;

	/// <summary>
	/// Screen-space position of _shakeRoot captured when shaking begins; every shake point is
	/// offset from it and EndShake restores it.
	/// </summary>
	private Vector3 _preShakePos;
	private bool _isShaking;
	private float _shakeTimer;

    public const string SPRITE_BACKGROUND_COWBELL = "boostButtonPanel_Blue";
    public const string SPRITE_TAG_COWBELL = "boostCowbellLabel";
    public const string SPRITE_ICON_COWBELL = "cowbellIcon";

    public const string SPRITE_BACKGROUND_MOOLAH = "boostButtonPanel_Green";
    public const string SPRITE_TAG_MOOLAH = "boostMoolahLabel";
    public const string SPRITE_ICON_MOOLAH = "moolahNote";

    /// <summary>
    /// NUM_BOOST_TYPES serves as the "no type" value: _pHasTypeSet and UpdateAppearance both test
    /// against it.
    /// </summary>
    private GameDefines.EBoostType _type = GameDefines.EBoostType.NUM_BOOST_TYPES;


    public GameDefines.EBoostType _pType
    {
        get { return _type; }
        // Uses the first non-null entry in Screen_HUD.Instance._boostIcons whose type matches. A
        // match with a null name blanks the sprite, and no match leaves the previous sprite in
        // place.
        set
        {
            _type = value;

            if (_iconSprite != null)
            {
                for (int i = 0; i < Screen_HUD.Instance._boostIcons.Length; i++)
                {
                    if (Screen_HUD.Instance._boostIcons[i] != null && Screen_HUD.Instance._boostIcons[i]._boostType == _type)
                    {
                        if (Screen_HUD.Instance._boostIcons[i]._boostIconName != null)
                        {
                            _iconSprite.spriteName = Screen_HUD.Instance._boostIcons[i]._boostIconName;
                        }
                        else
                        {
                            _iconSprite.spriteName = string.Empty;
                        }
                        break;
                    }
                }
            }
        }
    }

    private bool _pHasTypeSet
    {
        // True for any real boost type, because the count member compares greater than every real
        // member.
        get { return (int)_type < (int)GameDefines.EBoostType.NUM_BOOST_TYPES; }
    }

    private ScreenButton _button;


    private void Awake()
    {
        _uiRoot = GetComponentInParent<UIRoot>();

        if (_buttonRef != null)
        {
            // Input is enabled and disabled through this ScreenButton; without _buttonRef the
            // contextual EnableButton and DisableButton calls do nothing.
            _button = _buttonRef.EnsureComponent<ScreenButton>();
        }
    }


    public void OnShowScreen()
    {
        UpdateAppearance(0f);
    }


    public void OnUpdate(float dt)
    {
        // Reference to input manager is delegated from the screen.
        if (Screen_DialogueOverlay._pInstance != null && Screen_DialogueOverlay._pInstance._pDialogueFinished)
        {
            if (_inputButton != null && _inputButton.Length > 0 && Input.GetButtonDown(_inputButton))
            {
                // Passed false so that this press gets past the GUI-press rejection in
                // OnButtonPressedInt.
                OnButtonPressedInt(false);
            }
        }

        UpdateAppearance(dt);
    }


    public void OnButtonPressed()
    {
        OnButtonPressedInt(true);
    }


    private void OnButtonPressedInt(bool isGuiButtonPress)
    {
        // Reject gui button presses.
        // (This stops the boost audio / animation from playing twice, once for the gui event and once for the keyboard event.)
        if (isGuiButtonPress)
        {
            return;
        }

        // Reject if we've got no boost type set.
        if (!_pHasTypeSet)
        {
            return;
        }

        // Reject if we're not running on a boost manager.
        if (!ManagerBoost._pExists)
        {
            return;
        }

        // Reject if the boost can't be activated.
        if (!ManagerBoost._pInstance.CanBoostBeActivated(_type))
        {
            return;
        }

        // Triger the boost via the boost manager.
		bool isPremiumCurrency = false;
		int currencyValue = 0;
		// The out values are not used here; only the affordability flag gates the trigger.
		bool canAffordBoost = ManagerBoost._pInstance.CanAffordBoostUsage(_type, out isPremiumCurrency, out currencyValue);
		if (canAffordBoost)
		{
	        // The start sound plays only when ManagerBoost reports that the boost actually
	        // triggered.
	        if (ManagerBoost._pInstance.TriggerBoost(_pType, true))
	        {
	            SFXTriggerManager.Instance.Fire2d("Hud_StartBoost");
	        }			
		}
    }


    // For contextual buttons:
    public void EnableButton(object context)
    {
        // Re-enable contextually, if we're of the same context (is task) as the incoming deactivateTaskContext
        if ( _button != null)
        {
            // The context is forwarded so the ScreenButton can pair disable and enable requests
            // that come from the same source.
            _button.RequestDisableInput(false, context);
        }
    }

    public void DisableButton(object context)
    {
        // Disable contextually, if we're of the same context (is task) as the incoming deactivateTaskContext
        if ( _button != null)
        {
            _button.RequestDisableInput(true, context);
        }
    }

    private void UpdateAppearance(float dt)
    {
        // An unset button hides its root and makes no ManagerBoost queries.
        if (_type == GameDefines.EBoostType.NUM_BOOST_TYPES)
        {
            SetVisible(false);
            return;
        }

        bool isPremiumCurrency = false;
        int currencyValue = 0;
        bool canAfford = ManagerBoost._pInstance.CanAffordBoostUsage(_type, out isPremiumCurrency, out currencyValue);

        // Currency and state are both driven from the same affordability result for this frame.
        SetCurrencyAppearance(canAfford, isPremiumCurrency, currencyValue);
        UpdateStateAppearance(dt, canAfford);

        SetVisible(true);
    }

    private void SetVisible(bool value)
    {
        if (_root == null)
        {
            return;
        }

        _root.gameObject.SetActive(value);
    }

    private void SetCurrencyAppearance(bool canAfford, bool isPremiumCurrency, int currencyValue)
    {
        if (_backgroundGrey != null)
        {
			_backgroundGrey.spriteName = SPRITE_BACKGROUND_COWBELL;
		}

		if (_backgroundColour != null)
		{
            _backgroundColour.spriteName = SPRITE_BACKGROUND_COWBELL;
        }

		if (_currencyBg != null)
		{
			_currencyBg.spriteName = SPRITE_TAG_COWBELL;
		}

        setCurrencyIcon(isPremiumCurrency);

		if (_currencyValue != null)
		{
			// The raw cost number is shown as plain digits, so 250 becomes "250".
			_currencyValue.text = currencyValue.ToString();
		}
    }

	private void setCurrencyIcon(bool isMoolah) 
	{
		if (_currencyIconCowbell != null) 
		{
			// The cowbell icon shows only for non-premium costs.
			_currencyIconCowbell.gameObject.SetActive(!isMoolah);
		}

		if (_currencyIconMoolah != null) 
		{
			_currencyIconMoolah.gameObject.SetActive(false);
		}
	}
	
	

    private void UpdateStateAppearance(float dt, bool canAfford)
    {
        float cooldownFill = 1f;
        bool wantShake = false;
        bool wantCurrencyTag = true;
        bool wantFx = false; // shooting particles.

        bool isActive       = ManagerBoost._pInstance.IsBoostActive(_type);
        // Cooldown is checked only when the boost isn't active, so an active boost never counts as
        // cooling down.
        bool isCoolingDown  = !isActive && ManagerBoost._pInstance.IsBoostCoolingDown(_type);

        // States are checked in priority order: active, then unaffordable, then cooling down, then
        // ready. An unaffordable boost that is also cooling down shows an empty fill and no tag.
        if (isActive)
        {
            cooldownFill    = 1f;
            wantShake       = true;
            wantCurrencyTag = false;
            wantFx          = true;
        }
        else if (!canAfford)
        {
            cooldownFill    = 0f;
            wantShake       = false;
            wantCurrencyTag = isCoolingDown ? false : true;
            wantFx          = false;
        }
        else if (isCoolingDown)
        {
            float normalizedCoolDownTimeRemaining = ManagerBoost._pInstance.GetNormalizedCoolDownTimeRemaining(_type);
            // The fill grows as the cooldown elapses: with 0.25 of the cooldown remaining, the
            // coloured background is 0.75 filled.
            cooldownFill      = 1f - normalizedCoolDownTimeRemaining;
            wantShake         = false;
            wantCurrencyTag   = false;
            wantFx            = false;
        }
        else // fresh type-A can-afford button.
        {
            cooldownFill    = 1f;
            wantShake       = false;
            wantCurrencyTag = true;
            wantFx          = false;
        }

        // update, dependent on both buton state and can afford:

        if (_backgroundColour != null)
        {
            _backgroundColour.fillAmount = cooldownFill;
        }
        // BeginShake and EndShake fire only when wantShake changes. This captures _preShakePos
        // once per shake, so it is never overwritten with an already offset position.
        if (wantShake && !_isShaking)
        {
            BeginShake();
        }
        else if (_isShaking && !wantShake)
        {
            EndShake();
        }
        if (_isShaking)
        {
            UpdateShake(dt);
        }

        if (_currencyTag != null)
        {
            _currencyTag.gameObject.SetActive(wantCurrencyTag);
        }
        if (_activeFx != null)
        {
            // Play and Stop are called only on state changes, so a running effect isn't restarted
            // every frame.
            if (wantFx && !_activeFx.isPlaying)
            {
                _activeFx.Play();
            }
            else if (_activeFx.isPlaying && !wantFx)
            {
                _activeFx.Stop();
            }
        }
    }

    private float _pScreenScale
    {
        // Fixed at 1, so the scale multiplications in _pShakeRootPos leave points unchanged.
        get { return 1; }
    }

    private float _pScreenScaleInv
    {
        get { return 1f / _pScreenScale; }
    }

    private Vector3 _pShakeRootPos
    {
        // Reads and writes _shakeRoot in screen space through UICamera.mainCamera, so shake
        // offsets are in screen units. The setter passes the screen point's z back to
        // ScreenToWorldPoint as depth.
        get { return _pScreenScaleInv * UICamera.mainCamera.WorldToScreenPoint(_shakeRoot.gameObject.transform.position); }
        set { _shakeRoot.gameObject.transform.position = UICamera.mainCamera.ScreenToWorldPoint(_pScreenScale * value); }
    }

	private void BeginShake()
	{
		// Returning while already shaking keeps the first captured _preShakePos.
		if (_isShaking)
		{
			return;
		}

		if (_root == null)
		{
			return;
		}

        _preShakePos = _pShakeRootPos;
        // The first offset is applied at once rather than after one period.
        _pShakeRootPos = PickShakePos();
		
		_shakeTimer = _shakePeriod;

		_isShaking = true;
	}

	private Vector3 PickShakePos()
	{
		if (_root == null)
		{
			return Vector3.zero;
		}

		// A uniformly random angle puts the point on a circle around the resting position; with
		// radius 4 and angle π/2 the offset is (0, 4, 0).
		float angle = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);

		Vector3 delta = Vector3.zero;
		delta.x = _shakeRadius * Mathf.Cos(angle);
		delta.y = _shakeRadius * Mathf.Sin(angle);

		// Offsets are taken from _preShakePos, not from the current position, so the root never
		// drifts.
		return _preShakePos + delta;
	}

	private void UpdateShake(float dt)
	{
		if (!_isShaking)
		{
			return;
		}
		
		if (_shakeTimer > 0f)
		{
			// Counts down by the frame's dt; at zero a new point is picked and the timer reloads.
			// With a _shakePeriod of 0, a new point is picked every frame.
			_shakeTimer -= dt;
		}
		
		if (_shakeTimer <= 0f)
		{
			_pShakeRootPos = PickShakePos();
			
			_shakeTimer = _shakePeriod;
		}
	}

	private void EndShake()
	{
		if (!_isShaking)
		{
			return;
		}
		
		if (_root == null)
		{
			return;
		}
		
		// Puts back the exact position saved by BeginShake before clearing the flag.
		_pShakeRootPos = _preShakePos;
		
		_isShaking = false;
	}
}
