/*
 * Runs the title screen: start, config and tutorial entry, Facebook login and logout with a
 * waiting overlay, like and follow rewards, and a redirect to the daily reward. OnRegisterScreen
 * stores the static instance and subscribes to login status changes so the login button gets
 * relabelled. OnInitialise caches the progression facade that OnStartPressed reads. Each
 * OnShowScreen caches an interstitial ad and updates the social buttons and labels. It also logs
 * into the game automatically when Facebook is logged in but the database is not, unless a logout
 * or a failed login set _isBlockAutoLogin. While _isWaitingForLogin is set, start, config and
 * login presses are ignored.
 */
using UnityEngine;
using Tapjoy;


public class Screen_Title : ProjectScreenBase
{
	// --- Constants ---
	
	const string PROFILE_PICTURE_TYPE = "square";	// Other allowed types are: small, large, normal

	private playerProgressionFacade      _ppf;
    private bool                    _flashStartBtn;
	private float     				_flashTimer = 0.0f;
	/// <summary>
	/// Static, so a block set by a logout or a failed login lasts until the next OnShowScreen,
	/// which resets it to false.
	/// </summary>
	private static bool				_isBlockAutoLogin = false;

	public float 					_flashFrequency = 1.0f;
	public UIButton                 _googlePlayServicesSignIn = null;
	public UILabel 					_gameServicesButtonLabel = null;
	public GameObject 				_faceBookLoginButton = null;
	public UILabel 					_loginButtonLabel = null;
	public UIButton                 _optionsButton = null;
    public static Texture2D         _profilePic = null;
	private bool					_isWaitingForLogin = false;

	// tutorial zone
	public GameObject _tutorialBtn;

	// rewards
	public GameObject _likeButtonRef;
	public GameObject _tweetButtonRef;
	
	private ScreenButton _tutorialButtonInterface;
	
	// --- Private static members ---
	
	static private Screen_Title _instance = null;
	
	// --- Static public members ---
	
	static public Screen_Title _pInstance
	{
		get
		{
			return _instance;
		}
	}
	
	// --- Private members ---
	
	private bool _pHasDoneTwitter
	{
		get
		{
			// The null check makes the social buttons count as not done before the facade exists.
			return playerProgressionFacade.Instance != null && playerProgressionFacade.Instance._pHasFollowed;
		}
	}

	private bool _pHasDoneFacebook
	{
		get
		{
			return playerProgressionFacade.Instance != null && playerProgressionFacade.Instance._pHasLiked;
		}
	}
	
	// --- Methods ---

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnRegisterScreen()
    {
		base.OnRegisterScreen();
		
        if (_tutorialBtn != null)
        {
            _tutorialButtonInterface = _tutorialBtn.EnsureComponent<ScreenButton>();
        }

		_instance = this;
		
		// Any login status change, whatever its type or data, only relabels the login button.
		DatabaseManager._pOnLoginStatusChanged += delegate(DatabaseManager.ELoginStatusChange changeType,
		                                                   DatabaseManager.LoginResponseData responseData)
		{
			RefreshLoginButtonAppearance();
		};
    }

    protected override void OnInitialise()
    {
        _ppf = playerProgressionFacade.Instance;
    }

    protected override void OnShowScreen()
    {
		if( AdFacade.Instance != null &&
			AdFacade.Instance._pDoesSupportInterstitial )
		{   
			AdFacade.Instance.cacheInterstitial( "LevelSelect" );
			GameDefines.GlobalDefines.SHOW_LEVEL_SELECT_AD = true;
		}
		Screen_NavigationOverlay.Instance.setShed();
        base.OnShowScreen();

		if (_tweetButtonRef != null)
		{
			_tweetButtonRef.SetActive( !_pHasDoneTwitter );
		}
		
		if (_likeButtonRef != null)
		{
			_likeButtonRef.SetActive( !_pHasDoneFacebook );
		}
		
		if (TutorialManager.Instance != null)
		{
			TutorialManager.Instance.OnShowTitleScreen();			
		}
		
		RefreshLoginButtonAppearance();
		
		// The block flag lets a logout or failed login re-enter OnShowScreen without DoLogin
		// starting again straight away.
		if (!_isBlockAutoLogin &&
			Facades<FacebookFacade>.Instance._pIsLoggedIn &&
			 !DatabaseManager.Instance._pIsLoggedInAndReady)
		{
			// already logged in to Facebook but not the game, so log in now
			Debug.Log ("[Screen_Title] Already logged in to Facebook, so auto logging in to game!");	
			DoLogin();
		}

		RefreshGameServicesButtonAppearance();

		// Cleared after every show, so a block covers a single OnShowScreen.
		_isBlockAutoLogin = false;
    }

    public void OnGooglePlayServicesLoginPressed()
    {
        if (_isWaitingForLogin)
        {
            return;
        }

        if (GameServicesFacade.Instance._pIsSigningIn)
        {
            return;
        }

        if (GameServicesFacade.Instance._pIsSignedIn)
        {
            // Each branch refreshes the button when the sign-in or sign-out call completes, and
            // presses made during sign-in are ignored above.
            GameServicesFacade.Instance.signOut(() => RefreshGameServicesButtonAppearance());
        }
        else
        {
            GameServicesFacade.Instance.signIn(() => { RefreshGameServicesButtonAppearance(); });
        }
    }

	private void RefreshGameServicesButtonAppearance()
	{
	    bool isLoggedIn;
		string statusText = null;

        // temporarily disable play services login button
        isLoggedIn = false;

		// Activate/Deactivate login button
		if(_googlePlayServicesSignIn != null)
		{
			 _googlePlayServicesSignIn.gameObject.SetActive (isLoggedIn);
		}

		// Set/Clear button text
		if(statusText != null && _gameServicesButtonLabel != null)
		{
			_gameServicesButtonLabel.text = statusText;
		}
	}

	public void OnFacebookLoginPressed()
	{
		if (_isWaitingForLogin)
		{
			return;
		}
		
		if ((DatabaseManager.Instance != null) && DatabaseManager.Instance._pIsLoggedIn)
		{
			// login/out button currently shows "log out", so perform logout
			DoLogout();
		}
		else
		{
			// login/out button currently shows "log in", so perform login
			DoLogin();
		}
	}

	private void DoLogout()
	{
		if (DatabaseManager.Instance == null)
		{
			return;
		}

		if (Facades<TrackingFacade>.Instance != null)
		{
			Facades<TrackingFacade>.Instance.LogMetric( this.name, "Facebook Logout", false );
		}

        DatabaseManager.Instance.FacebookLogout();
		// Setting the block before re-running OnShowScreen keeps that refresh from triggering
		// DoLogin.
		_isBlockAutoLogin = true;
		OnShowScreen();
	}

	private void DoLogin()
	{
		if (DatabaseManager.Instance == null)
		{
			Debug.LogWarning("[Screen_Title] Cannot log in because no database manager!", gameObject);
			return;
		}
		
		if (Facades<TrackingFacade>.Instance != null)
		{
			Facades<TrackingFacade>.Instance.LogMetric( this.name, "Facebook Login", false );
		}
		// The waiting flag, the disabled navigation input and the waiting screen are set together
		// here and undone together in the completion callback below.
		_isWaitingForLogin = true;
		Screen_NavigationOverlay.Instance.RequestDisableInput(true, this);
		Screen_WaitingForLogin.ManualShow();
		
		DatabaseManager.Instance.FacebookLogin( delegate() {
			
			// successfully logged in to facebook or already logged in ...
			
		},
		delegate() {
			// got back from log in poup
			
			Screen_WaitingForLogin.ManualHide();
			_isWaitingForLogin = false;
			Screen_NavigationOverlay.Instance.RequestDisableInput(false, this);
			// A failed login blocks the next auto login, so the re-run OnShowScreen does not call
			// DoLogin again in a loop.
			_isBlockAutoLogin = !DatabaseManager.Instance._pIsLoggedIn;
			OnShowScreen();
		});		
	}

	private void RefreshLoginButtonAppearance()
	{
        if (DatabaseManager.Instance._pIsLoggedIn)
        {
			if (_loginButtonLabel != null)
			{
				_loginButtonLabel.text = Facades<LocalisationFacade>.Instance.GetString("Title.LogOut");
			}
        }
        else
        {
			if (_loginButtonLabel != null)
			{
				_loginButtonLabel.text = Facades<LocalisationFacade>.Instance.GetString("Title.LogIn");
			}
        }
	}

	public void OnConfigPressed()
	{
		if (_isWaitingForLogin)
		{
			return;
		}
		
		Navigate( "Config", false );
		PlaySoundGUINext();
	}

	public void OnStartPressed()
	{
		if (_isWaitingForLogin)
		{
			return;
		}
		
        // At tutorial level 0 the first mission is selected before starting.
        if (_ppf._pTutorialLevel == 0)
        {
            GameDefines.GlobalDefines.SetCurrentMission(0);
        }
		Navigate( "Start", false );
		PlaySoundGUINext();
	}
	
	protected override void Update ()
	{
		base.Update ();
		
		// Navigation waits until no screen tween is running, so it is attempted every frame until
		// the screen settles.
		if (DailyRewardFacade.Instance.canCollectReward ()) {
			if (_pCurrentTweenType == ScreenTweenType.None)
			{
				Navigate ("DailyReward", false);
			}
			return;
		}
	}
	
	public void ShowTutorialButton(object context)
	{
        if(_tutorialButtonInterface != null)
        {
	        _tutorialButtonInterface.RequestHide(false, context);
        }
	}
	
	public void HideTutorialButton(object context)
	{
        if (_tutorialButtonInterface != null)
        {
	        _tutorialButtonInterface.RequestHide(true, context);
        }
	}
	
	public void OnFacebookPressed()
	{
		Screen_FreeMoolah.Instance.openMowerWebpage();
		
		if (playerProgressionFacade.Instance != null)
		{
			playerProgressionFacade.Instance.OnFacebookLike();
		}
		
		_likeButtonRef.SetActive( !_pHasDoneFacebook );
		showCongratsPanel("Moolah", 30);
	}
	
	public void OnTwitterPressed()
	{
		Screen_FreeMoolah.Instance.openMowerTwitter();

		if (playerProgressionFacade.Instance != null)
		{
			playerProgressionFacade.Instance.OnTwitterFollow();
		}

		_tweetButtonRef.SetActive( !_pHasDoneTwitter );		
		showCongratsPanel("Moolah", 30);
	}
	
	public void showCongratsPanel(string currencyName, int numMoolahReceived)
	{
		// Only the currency name Moolah produces a popup, and only while this screen is visible;
		// other names do nothing.
		if ((_isVisible) && (currencyName == "Moolah"))
		{
			Screen_RewardReceivedPopUp.ManualShow(numMoolahReceived);
		}
	}
}
