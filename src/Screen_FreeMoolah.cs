/*
 * Offers ways to earn currency: an offerwall, rewarded videos, and Twitter and Facebook actions.
 * Awake wraps each UIButton in a ScreenButton, and enableDisableButtons gates them by
 * TapjoyManager connection and video availability, a cap of 3 videos, and whether the player has
 * already followed or liked. A video disables all buttons until onVideoComplete, which re-enables
 * them and pays 5 on success. Social presses open the page, record the action through
 * playerProgressionFacade, refresh the banners and show a reward popup for 30.
 */
#region usings
using UnityEngine;
#endregion

public class Screen_FreeMoolah : ProjectScreenBase
{
	/// <summary>
	/// Set when the screen registers and cleared in OnDestroy.
	/// </summary>
	public static Screen_FreeMoolah Instance { get; private set; }

	public const string MOOLAH_CURRENCY_ID = "Moolah";

	#region const strings

	private const string YOUVE_BEEN_GIVEN_MOOLAH_KEY = "FreeMoolah.YouveBeenGivenXMoolah";
	private const string MOOLAH_KEY = "[X]";
	private const string TWITTER_NOT_DONE_KEY = "FreeMoolah.TwitterButton";
	private const string FACEBOOK_NOT_DONE_KEY = "FreeMoolah.FacebookButton";
	private const string BODY_DONE_KEY = "FreeMoolah.DoneBody";

	#endregion

	#region editor hookups

	public UILabel _twitterBannerLabel;
	public UILabel _facebookBannerLabel;

	public UIButton _offerwallButton;
	public UIButton _videosButton;
	public UIButton _twitterButton;
	public UIButton _facebookButton;
	public UIButton _backButton;

	public UILabel _videoMoolahRewardLabel;
	public UILabel _twitterMoolahRewardLabel;
	public UILabel _facebookMoolahRewardLabel;

	#endregion

	#region private data

	/// <summary>
	/// Counts video requests, not completed views, for as long as this object lives.
	/// </summary>
	private int _videosSeenThisSession = 0;

	/// <summary>
	/// Wrappers are made in Awake and stay null for unassigned buttons; enableDisableButtons uses
	/// them without checks.
	/// </summary>
	private ScreenButton _offerwallButtonInt = null;
	private ScreenButton _videosButtonInt = null;
	private ScreenButton _twitterButtonInt = null;
	private ScreenButton _facebookButtonInt = null;
	private ScreenButton _backButtonInt = null;

	#endregion

	#region properties

	/// <summary>
	/// Both flags read as false when no progression facade exists.
	/// </summary>
	private bool _pHasDoneTwitter { get { return playerProgressionFacade.Instance != null && playerProgressionFacade.Instance._pHasFollowed; } }
	private bool _pHasDoneFacebook { get { return playerProgressionFacade.Instance != null && playerProgressionFacade.Instance._pHasLiked; } }

	#endregion

	#region MonoBehaviour functions

	protected override void Awake()
	{
		base.Awake();

		if (_offerwallButton != null)
		{
			_offerwallButtonInt = _offerwallButton.EnsureComponent<ScreenButton>();
		}

		if (_videosButton != null)
		{
			_videosButtonInt = _videosButton.EnsureComponent<ScreenButton>();
		}

		if (_twitterButton != null)
		{
			_twitterButtonInt = _twitterButton.EnsureComponent<ScreenButton>();
		}

		if (_facebookButton != null)
		{
			_facebookButtonInt = _facebookButton.EnsureComponent<ScreenButton>();
		}

		if (_backButton != null)
		{
			_backButtonInt = _backButton.EnsureComponent<ScreenButton>();
		}
	}

	void OnDestroy()
	{
		Instance = null;
	}

	#endregion

	#region public functions

	public void OnBackPressed()
	{
		PlaySoundGUIBack();

		Facades<FlowFacade>.Instance.GoBack();
	}

	public void OnOfferwallPressed()
	{
		TapjoyManager.Instance.showOfferwall();
	}

	/// <summary>
	/// Every button, back included, stays disabled until the video callback. The count rises when
	/// the video is requested, so a failed video still counts toward the cap of 3.
	/// </summary>
	public void OnVideoPressed()
	{
		enableDisableButtons(false);

		TapjoyManager.Instance.showDirectPlayVideoAd(onVideoComplete);

		_videosSeenThisSession++;
	}

	public void OnFacebookPressed()
	{
		// Order matters: recording the like before refreshing and re-enabling makes the banner
		// show the done text and disables this button.
		openMowerWebpage();

		if (playerProgressionFacade.Instance != null)
		{
			playerProgressionFacade.Instance.OnFacebookLike();
		}

		refreshBanners();
		enableDisableButtons(true);
        Screen_RewardReceivedPopUp.ManualShow(30);
    }

	public void OnTwitterPressed()
	{
		openMowerTwitter();

		if (playerProgressionFacade.Instance != null)
		{
			playerProgressionFacade.Instance.OnTwitterFollow();
		}

		refreshBanners();
		enableDisableButtons(true);
        Screen_RewardReceivedPopUp.ManualShow(30);
    }

	#endregion

	#region variable functions

	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();

		Instance = this;
	}

	protected override void OnShowScreen()
	{
		base.OnShowScreen();

		refreshBanners();
		enableDisableButtons(true);

		// Fixed reward amounts: 5 for a video and 30 for each social action.
		_videoMoolahRewardLabel.text = 5.ToString();
		_twitterMoolahRewardLabel.text = 30.ToString();
		_facebookMoolahRewardLabel.text = 30.ToString();
	}

	#endregion

	#region event handler functions

	private void onVideoComplete(bool didFinishWithoutError)
	{
		// Buttons come back whether or not the video played through.
		enableDisableButtons(true);

		// Only a video watched to its end pays, the 5 written to its reward label.
		if (didFinishWithoutError && playerProgressionFacade.Instance != null)
		{
			playerProgressionFacade.Instance.awardCurrency(5, Currencies.POUND_NOTES);
			playerProgressionFacade.Instance.SavePlayerData();
			Screen_RewardReceivedPopUp.ManualShow(5);
		}
	}

	#endregion

	#region utility and managing functions

	private void enableDisableButtons(bool wantEnabled)
	{
		Debug.Log("enableDisableButtons(" + wantEnabled + ") TapJoyConnected? " + TapjoyManager.Instance._pIsConnected + " Video? " + TapjoyManager.Instance._pIsDirectPlayVideoAvalible);
		// Each call passes true to disable. Example: connected, video available, wantEnabled true
		// and 3 videos seen leaves only the video button disabled.
		_offerwallButtonInt.RequestDisableInput(!TapjoyManager.Instance._pIsConnected || !wantEnabled, this);
		_videosButtonInt.RequestDisableInput(!TapjoyManager.Instance._pIsDirectPlayVideoAvalible || !wantEnabled || _videosSeenThisSession >= 3, this);
		_twitterButtonInt.RequestDisableInput(_pHasDoneTwitter || !wantEnabled, this);
		_facebookButtonInt.RequestDisableInput(_pHasDoneFacebook || !wantEnabled, this);
		_backButtonInt.RequestDisableInput(!wantEnabled, this);
	}

	private void refreshBanners()
	{
		// Both banners share BODY_DONE_KEY once their action is done.
		_twitterBannerLabel.text = LocalisationFacade.Instance.GetString(_pHasDoneTwitter ? BODY_DONE_KEY : TWITTER_NOT_DONE_KEY);
		_facebookBannerLabel.text = LocalisationFacade.Instance.GetString(_pHasDoneFacebook ? BODY_DONE_KEY : FACEBOOK_NOT_DONE_KEY);
    }

	public void openMowerTwitter()
	{
		Application.OpenURL("http://twitter.com/amuzogames");
	}

	public void openMowerWebpage()
	{
		Application.OpenURL("https://www.facebook.com/Mirevex");
	}

	#endregion
}
