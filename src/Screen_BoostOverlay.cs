/*
 * Runs a boost overlay in two setups. The info panel has only a back button, and the slot-unlock
 * prompt has yes and no buttons, a padlock and a cost. A setup method must run before any press,
 * because it stores the callbacks the handlers invoke. It also disables the resource bar's buttons
 * until a press handler re-enables them. Both handlers ignore presses while any screen is
 * tweening, then run the stored callback and exit either manually through ScreenFacade or by
 * navigating back.
 */
using UnityEngine;

public class Screen_BoostOverlay : ScreenBase 
{
    public enum EBOOSTOVERLAYTYPE
    {
        BOOST_INFO_PANEL,
        BOOST_UNLOCK_SLOT_PANEL,

        NUM_OVERLAY_TYPES,
        /// <summary>
        /// The invalid marker equals the count, so only values below it name a real panel type.
        /// </summary>
        OVERLAY_TYPE_INVALID = NUM_OVERLAY_TYPES
    }

    public UILabel _panelTitleText;
    public UILabel _panelBodyText;
    public UISprite _panelIcon;

    public UIButton _backButton;
    public UIButton _noButton;
    public UIButton _yesButton;
    public UILabel  _costText;
    public UISprite _padlock;
    public GameObject _screenRef;

    private EBOOSTOVERLAYTYPE _overlayMode = EBOOSTOVERLAYTYPE.NUM_OVERLAY_TYPES;

    public delegate  void onNoCallBack();
    public delegate  void onYesCallBack();

    private onNoCallBack _onNoCallBAck;
    private onYesCallBack _onYesCallBack;

    private const string BOOSTUNLOCK02          = "Boosts.BoostUnlock2";
    private const string BOOSTUNLOCK03          = "Boosts.BoostUnlock3";
    private const string BOOSTUNLOCKPROMPT02    = "Boosts.BoostUnlockPrompt2";
    private const string BOOSTUNLOCKPROMPT03    = "Boosts.BoostUnlockPrompt3";
    /// <summary>
    /// Set when ScreenBase registers the screen and cleared on destroy, so Instance is null before
    /// registration and after destruction.
    /// </summary>
    private static Screen_BoostOverlay _instance = null;

    public static Screen_BoostOverlay Instance { get { return _instance; } }

    void OnDestroy()
    {
        _instance = null;
    }

    protected override void OnRegisterScreen()
    {
        base.OnRegisterScreen();

        _instance = this;
    }

    public void OnNoUnlockPressed()
    {
        if ((Facades<ScreenFacade>.Instance != null) && Facades<ScreenFacade>.Instance._pIsAnyScreenTweening)
        {            
            return;
        }

        if (Screen_ResourceBar.Instance != null)
        {
            Screen_ResourceBar.Instance.enableButtons(this);
        }

        // The resource bar is re-enabled before the callback runs, and the screen exits only after
        // it returns.
        _onNoCallBAck.Invoke();

        // A manually shown screen must leave through ScreenFacade's manual exit. Otherwise it
        // navigates back with "<<".
        if (_pIsManualShow)
        {
            Facades<ScreenFacade>.Instance.ManualExitScreen(this);
        }
        else
        {
            Navigate("<<");
        }
    }
    
    public void OnUnlockPressed()
    {
        if ((Facades<ScreenFacade>.Instance != null) && Facades<ScreenFacade>.Instance._pIsAnyScreenTweening)
        {
            return;
        }

        if (Screen_ResourceBar.Instance != null)
        {
            Screen_ResourceBar.Instance.enableButtons(this);
        }

        _onYesCallBack.Invoke();

        if (_pIsManualShow)
        {
            Facades<ScreenFacade>.Instance.ManualExitScreen(this);
        }
        else
        {
            Navigate("<<");
        }
    }

    public void setupUnlockSlotPanel(int slotNum, onNoCallBack onNo, onYesCallBack onYes)
    {
        _overlayMode = EBOOSTOVERLAYTYPE.BOOST_UNLOCK_SLOT_PANEL;

        _onNoCallBAck = onNo;
        _onYesCallBack = onYes;

        // Slot 3 gets the third-slot strings and a displayed cost of 200. Every other slot number
        // falls back to the second-slot text and 50.
        if (slotNum == 3)
        {
            _panelBodyText.text = LocalisationFacade.Instance.GetString(BOOSTUNLOCK03);
            _panelTitleText.text = LocalisationFacade.Instance.GetString(BOOSTUNLOCKPROMPT03);
            _costText.text = 200.ToString();
        }
        else
        {
            _panelBodyText.text = LocalisationFacade.Instance.GetString(BOOSTUNLOCK02);
            _panelTitleText.text = LocalisationFacade.Instance.GetString(BOOSTUNLOCKPROMPT02);
            _costText.text = 50.ToString();
        }

        _panelIcon.enabled = false;
        _padlock.enabled = true;
        _backButton.gameObject.SetActive(false);
        _yesButton.gameObject.SetActive(true);
        _noButton.gameObject.SetActive(true);

        if (Screen_ResourceBar.Instance != null)
        {
            // Passes this screen, matching the enableButtons(this) call in both press handlers.
            Screen_ResourceBar.Instance.disableButtons(this);
        }
    }

    public void setupInfoPanel(GameDefines.EBoostType btype, string iconTex, onNoCallBack onNo, onYesCallBack onYes)
    {
        _overlayMode = EBOOSTOVERLAYTYPE.BOOST_INFO_PANEL;

        _onNoCallBAck = onNo;
        _onYesCallBack = onYes;

        _backButton.gameObject.SetActive(true);
        _yesButton.gameObject.SetActive(false);
        _noButton.gameObject.SetActive(false);
        _padlock.enabled = false;
        _panelIcon.enabled = true;

        // Name and description come from ManagerBoost for the given type, and the icon sprite is
        // set by name.
        _panelBodyText.text = ManagerBoost._pInstance.GetBoostDescription(btype);
        _panelTitleText.text = ManagerBoost._pInstance.GetBoostName(btype);
        _panelIcon.spriteName = iconTex;
        
        if (Screen_ResourceBar.Instance != null)
        {
            Screen_ResourceBar.Instance.disableButtons(this);
        }
    }
}
