/*
 * Refills fuel for 75 premium currency or for a finished video ad, and shows the time left on the
 * fuel slot closest to refilling. OnShowScreen caches fuelManager and playerProgressionFacade and
 * picks the title by fuel count, and Update redraws the countdown every frame. Both ways of paying
 * end in addFuelAndNavigateBack.
 */
using UnityEngine;
using System.Collections.Generic;

public class Screen_FuelInventory : ScreenBase
{
	public static Screen_FuelInventory Instance { get { return _instance; } }

	/// <summary>
	/// Checked against the player's premium currency and deducted as a negative award.
	/// </summary>
	private const int MILKMOOLAHCOST = 75;
	private static Screen_FuelInventory _instance;
    /// <summary>
    /// Cached in OnShowScreen; null before the first show, which updateFuelTime guards against.
    /// </summary>
    private fuelManager _fm;
    private playerProgressionFacade _ppf;

	public UILabel _timeLeft;
    public UILabel _titleText;

    public UIButton _moolahButton;
    public UIButton _videoButton;
    public UIButton _cancelButton;

    protected override void Update()
    {
        base.Update();
        updateFuelTime();
    }

    public void OnNoPressed()
    {
        // Releases the resource bar's buttons for this screen on every exit, including when the
        // player cannot afford the fuel.
        Screen_ResourceBar.Instance.enableButtons(this);
        if (Facades<FlowFacade>.Instance != null)
        {
            Facades<FlowFacade>.Instance.GoBack();
        }
    }

    public void OnBuyPressed()
    {
        Screen_ResourceBar.Instance.enableButtons(this);
        
        int currMoolah = _ppf._pPlayerPremiumCurrency;
        // Example: 60 is less than 75, so the not-enough link is followed and nothing is spent.
        if (currMoolah < MILKMOOLAHCOST)
        {
            if (Facades<FlowFacade>.Instance != null)
            {
                Facades<FlowFacade>.Instance.FollowLink("NotEnoughMoolah");
            }
            return;
        }

        if (Facades<TrackingFacade>.Instance != null)
        {
            Dictionary<string, string> bonusDic = new Dictionary<string, string>();
            bonusDic.Add("From", Facades<TrackingFacade>.Instance._pPreviousLocation + ", Level " + GameDefines.GlobalDefines._pCurrentMissionIndex);
            Facades<TrackingFacade>.Instance.LogParameterMetric("Fuel Purchased", bonusDic);
        }

        _ppf.awardCurrency(-MILKMOOLAHCOST, Currencies.POUND_NOTES);
        addFuelAndNavigateBack();
    }

    public void OnVideoPressed()
    {
        // Does nothing when no video is ready.
        if (!TapjoyManager.Instance._pIsDirectPlayVideoAvalible)
        {
            return;
        }
        enableDisableButtons(false);
        TapjoyManager.Instance.showDirectPlayVideoAd(OnVideoFinished);
    }

	#region MonoBehaviour functions

	#endregion

	#region inherited functions

	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		_instance = this;
	}

    protected override void OnShowScreen()
    {
        base.OnShowScreen();
        _fm = fuelManager.Instance;
        _ppf = playerProgressionFacade.Instance;
		// An empty tank gets the main title; otherwise the title asks for more.
		if(_fm.getFuelCount() == 0)
		{
			_titleText.text = LocalisationFacade.Instance.GetString("FuelInventory.Title");
		}
		else
		{
			_titleText.text = LocalisationFacade.Instance.GetString("FuelInventory.GetMoreMilk");
		}
        enableDisableButtons(true);
        updateFuelTime();
    }
	#endregion

	#region public functions

	#endregion

	#region private functions

    void OnVideoFinished(bool didVideoCompleteWithoutErrors)
    {
        // Success adds fuel and leaves; failure only gives the buttons back.
        if (didVideoCompleteWithoutErrors)
        {
            addFuelAndNavigateBack();
        }
        else
        {
            enableDisableButtons(true);
        }
    }

    void enableDisableButtons(bool doEnable)
    {
        _cancelButton.isEnabled = doEnable;
        _moolahButton.isEnabled = doEnable;
        // The video button also needs a video to be available.
        _videoButton.isEnabled = doEnable && TapjoyManager.Instance._pIsDirectPlayVideoAvalible;
    }

    void updateFuelTime()
    {
        if (_fm == null)
        {
            Debug.LogWarning("FUEL MANAGER NOT FOUND");
            return;
        }
        int leastFuelSlot = _fm.findLeastTimeLeftSlot();
        Vector2 time = _fm.getFuelTime(leastFuelSlot);
        int hours = (int)time.x;
        int minutes = (int)time.y;
        // x holds hours and y holds minutes; D2 pads each part, e.g. 1 and 5 give "01:05".
        _timeLeft.text = hours.ToString("D2") + ":" + minutes.ToString("D2");
    }

    void addFuelAndNavigateBack()
    {
        _fm.addFuel();

        Screen_ResourceBar.Instance.Refresh();

        if (Facades<FlowFacade>.Instance != null)
        {
            Facades<FlowFacade>.Instance.GoBack();
        }
    }

	#endregion

	#region event handler functions

	#endregion

	#region utility and managing functions

	#endregion
}
