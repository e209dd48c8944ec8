/*
 * Waits on a store purchase and routes to a result screen when the store answers.
 * SelectMoolahBundle sets PURCHASE_INDEX, and a caller may also set _onCallback. OnShowScreen arms
 * a two-frame delay, after which Update buys product PREFIX_CURRENCY_ID plus index plus one.
 * Unibiller handlers registered in OnRegisterScreen set the static success flag, credit currency,
 * invoke and clear the callback, and store an exit target. Update navigates to that target only
 * while no screen is tweening.
 */
using System;
using System.Collections.Generic;
using Jalrarix;
using JalrarixUnibillerAdapter; // to ensure unibiller types get generated
using UnityEngine;

/**
 * Screen for when for any kind of purchase flow that might have a long response time.
 * Guards customer against trying to spam purchase/restore purchases.
 *
 * Hides underlying mooo and shop screens, no to be confused with them.
 */
public class Screen_WaitingForShop : ProjectScreenBase
{
    /// <summary>
    /// The id used by the test success path for crediting and OnSuccessfulPurchase.
    /// </summary>
    public static string TEST_PURCHASE = "";
    public static int PURCHASE_INDEX = -1;
    public const string ID_GRASS = "GRASS";
    public const string ID_POINTS = "SCORE";
    public const string ID_TIME = "TIME";
    public const string PREFIX_CURRENCY_ID = "MOOLAH";
    public const string PREFIX_EXTRA_ID = "EXTRA";

    /// <summary>
    /// isSelected reports whether a bundle index was chosen; isEnough reports whether that bundle
    /// covers the shortfall.
    /// </summary>
    public delegate void DOnSelectMoolahBundleResult(bool isSelected, bool isEnough);

    /// <summary>
    /// Invoked by whichever outcome arrives and cleared right after, so each callback runs at most
    /// once.
    /// </summary>
    public static Action<bool> _onCallback;

    private static bool _isSuccess = false;
    public static bool _pIsSuccess
    {
        get { return _isSuccess; }
        private set { _isSuccess = value; }
    }

    /// <summary>
    /// Holds the request captured at show time, because the public request flag is cleared
    /// immediately.
    /// </summary>
    private static bool _isHideBackground = false;
    public static bool _pIsRequestHideBackground
    {
        get;
        set;
    }

    /// <summary>
    /// Inspector flags that run the matching handler on the next Update and then reset themselves.
    /// </summary>
    public bool doFakeSuccess = false;
    public bool doFakeFailure = false;
    public bool doFakeCancel = false;

    public GameObject _backgroundRoot;
    public UIButton _testSuccess;
    public UIButton _testFailure;

    private string _exitNavigation = string.Empty;

    protected override void Update()
    {
        base.Update();

        if (_delayFrames > 0)
        {
            _delayFrames--;
            // Counting down from 2 starts the purchase on the second Update after showing, and
            // only once per show.
            if (_delayFrames == 0 && PURCHASE_INDEX >= 0)
            {
                makePurchase();
            }
        }

        // Navigation waits while any screen is tweening, so a result arriving mid-transition is
        // applied afterwards.
        if ((!Facades<ScreenFacade>.Instance._pIsAnyScreenTweening)
            && (!string.IsNullOrEmpty(_exitNavigation)))
        {
            Navigate(_exitNavigation, false);
            _exitNavigation = string.Empty;
        }

        if (doFakeSuccess)
        {
            doFakeSuccess = false;
            OnPurchaseSucceededPressed();
        }

        if (doFakeFailure)
        {
            doFakeFailure = false;
            OnPurchaseFailedPressed();
        }

        if (doFakeCancel)
        {
            doFakeCancel = false;
            onPurchaseCancelled(null);
        }
    }

    private playerProgressionFacade _ppf;
    private int _delayFrames = 0;

    public void onPurchaseSuccess(PurchaseEvent purchaseEvent)
    {
        _isSuccess = true;

        string purchaseId = purchaseEvent.PurchasedItem.Id;
        // A strictly longer id is required, so there is a suffix after the prefix; e.g. "MOOLAH3"
        // qualifies while "MOOLAH" does not.
        if ((purchaseId.Length > PREFIX_CURRENCY_ID.Length)
            && (purchaseId.Substring(0, PREFIX_CURRENCY_ID.Length) == PREFIX_CURRENCY_ID))
        {
            creditCurrency(purchaseId);

            if (Facades<TrackingFacade>.Instance != null)
            {
                var properties = new Dictionary<string, string>
                {
                    {"Package", purchaseId}
                };
                Facades<TrackingFacade>.Instance.LogParameterMetric(
                    "Purchase Success: Moolah", properties);
            }
        }

        // Runs for every purchased id, whether or not it credited currency.
        playerProgressionFacade.Instance.OnSuccessfulPurchase(purchaseId);

        if (_onCallback != null)
        {
            _onCallback(true);
            _onCallback = null;
        }

        Screen_PurchaseSuccessFail.WAS_SUCCESS = true;
        Screen_PurchaseSuccessFail._pIsRequestHideBackground = _isHideBackground;
        _exitNavigation = "Success";
    }

    public void onPurchaseFailed(PurchasableItem item)
    {
        _isSuccess = false;

        if (_onCallback != null)
        {
            _onCallback(false);
            _onCallback = null;
        }

        Screen_PurchaseSuccessFail.WAS_SUCCESS = false;
        Screen_PurchaseSuccessFail._pIsRequestHideBackground = _isHideBackground;
        _exitNavigation = "Failure";
    }

    public void onPurchaseCancelled(PurchasableItem item)
    {
        Debug.Log ("Waiting for shop screen: Purchase cancelled.");
        _isSuccess = false;

        if (_onCallback != null)
        {
            _onCallback(false);
            _onCallback = null;
        }

        // A cancel sets no result flags on Screen_PurchaseSuccessFail, unlike success and failure.
        _exitNavigation = "Cancel";
    }

    public void OnPurchaseSucceededPressed()
    {
        _isSuccess = true;

        // Uses the same prefix test as onPurchaseSuccess, applied to TEST_PURCHASE; a null or
        // empty id skips crediting.
        if ((!string.IsNullOrEmpty(TEST_PURCHASE))
            && (TEST_PURCHASE.Length > PREFIX_CURRENCY_ID.Length)
            && (TEST_PURCHASE.Substring(0, PREFIX_CURRENCY_ID.Length) == PREFIX_CURRENCY_ID))
        {
            creditCurrency(TEST_PURCHASE);
        }

        playerProgressionFacade.Instance.OnSuccessfulPurchase(TEST_PURCHASE);

        if (_onCallback != null)
        {
            _onCallback(true);
            _onCallback = null;
        }

        Screen_PurchaseSuccessFail.WAS_SUCCESS = true;
        Screen_PurchaseSuccessFail._pIsRequestHideBackground = _isHideBackground;
        _exitNavigation = "Success";
    }

    public void OnPurchaseFailedPressed()
    {
        _isSuccess = false;

        if (_onCallback != null)
        {
            _onCallback(false);
            _onCallback = null;
        }

        Screen_PurchaseSuccessFail.WAS_SUCCESS = false;
        Screen_PurchaseSuccessFail._pIsRequestHideBackground = _isHideBackground;
        _exitNavigation = "Failure";
    }

    protected override void OnRegisterScreen()
    {
        Unibiller.onPurchaseCompleteEvent += onPurchaseSuccess;
        Unibiller.onPurchaseFailed += onPurchaseFailed;
        Unibiller.onPurchaseCancelled += onPurchaseCancelled;
    }

    protected override void OnShowScreen()
    {
        base.OnShowScreen();

        // The request is consumed here, so it applies to this showing only.
        _isHideBackground = _pIsRequestHideBackground;
        _pIsRequestHideBackground = false;

        if (_backgroundRoot != null)
        {
            _backgroundRoot.SetActive(!_isHideBackground);
        }

        _exitNavigation = string.Empty;

        if (_testFailure != null)
        {
            _testFailure.gameObject.SetActive(false);
        }

        if (_testSuccess != null)
        {
            _testSuccess.gameObject.SetActive(false);
        }

        _delayFrames = 2;
        if (PURCHASE_INDEX < 0)
        {
            Debug.LogWarning("[Screen_WaitingForShop] PURCHASE_INDEX not set");
        }

        // creditCurrency awards through this reference, so it depends on the screen having been
        // shown.
        _ppf = playerProgressionFacade.Instance;
        _isSuccess = false;
    }

    void makePurchase()
    {
        // Product ids are 1-based; e.g. PURCHASE_INDEX 0 buys "MOOLAH1", which creditCurrency maps
        // back to SHOPMOOLAH[0].
        Unibiller.initiatePurchase(PREFIX_CURRENCY_ID + (PURCHASE_INDEX + 1));
    }

    void creditCurrency(string purchaseId)
    {
        // An id of "MOOLAH" + i pays SHOPMOOLAH[i-1] in POUND_NOTES and saves; an id matching no
        // bundle credits nothing.
        for (int i = 1; i <= GameDefines.GlobalDefines.SHOPMOOLAH.Length; i++)
        {
            if (purchaseId == (PREFIX_CURRENCY_ID + i))
            {
                _ppf.awardCurrency(GameDefines.GlobalDefines.SHOPMOOLAH[i-1], Currencies.POUND_NOTES);
                _ppf.SavePlayerData();
            }
        }
    }

    /// <summary>
    /// Chooses the first bundle, in SHOPMOOLAH order, whose amount reaches the shortfall; if none
    /// does, it falls back to the last bundle.
    /// </summary>
    public static void SelectMoolahBundle(int currMoolah, int wantMoolah, DOnSelectMoolahBundleResult onResult)
    {
        // Only a strict surplus skips selection; with equal amounts the shortfall is 0 and the
        // first bundle of at least 0 is picked.
        if (currMoolah > wantMoolah)
        {
            // No need to select anything!
            if (onResult != null)
            {
                onResult(false, true);
            }
            return;
        }

        int deltaMoolah = wantMoolah - currMoolah;
        int a = 0;
        int n = GameDefines.GlobalDefines.SHOPMOOLAH.Length;

        // Example: bundles of 100, 500 and 1200, with 50 held and 400 wanted, give a shortfall of
        // 350. The loop skips 100 and stops at 500, so index 1 is chosen.
        while ((a < n) && (GameDefines.GlobalDefines.SHOPMOOLAH[a] < deltaMoolah))
        {
            a++;
        }

        if (a < n)
        {
	        PURCHASE_INDEX = a;
            if (onResult != null)
            {
                onResult(true, true);
            }
            return;
        }

        // When the shortfall exceeds every bundle, the last one is chosen and reported as not
        // enough.
        if (n > 0)
        {
            PURCHASE_INDEX = n-1;
            if (onResult != null)
            {
                // Max bundle of MOOLAH selected means not enough!
                onResult(true, false);
            }
            return;
        }

        // Nothing selected which means not enough either way!
        if (onResult != null)
        {
            onResult(false, false);
        }
        return;
    }
}
