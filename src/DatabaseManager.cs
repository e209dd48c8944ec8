/*
 * Manages the game's server session: it fetches an auth token, logs the Facebook user into the
 * game server, then sends score, mission, progress and user-data requests to one endpoint. Control
 * runs from Awake or FacebookLogin through getAuthToken and login to onLoginResponse, which sets
 * the logged-in flags and raises the static login-status event. Every request is a DownloadRequest
 * whose form data holds a command, the stored token and the encryption flag, and is passed to a
 * DatabaseRequest with the encryption setting. Public request methods do nothing unless logged in;
 * their failures go through OnFailedLoggedInRequest. Listeners can hold back the login-complete
 * callback with ExtendLogin and EndLoginExtension.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class DatabaseManager : MonoBehaviour 
{
	private const string LOG_TAG = "[DatabaseManager] ";
	
	/// <summary>
	/// When true, Awake requests an auth token and then attempts a login straight away.
	/// </summary>
	public bool _initialiseOnAwake = true;
	/// <summary>
	/// Sent with every request as the DO_ENCRYPTION_KEY field and also passed to each
	/// DatabaseRequest, so both values always come from this one flag.
	/// </summary>
	public bool _useEncryption = true;
	
	private const string DATA_BASE_URL = "http://game-server.example/actions.php";
	private const string AUTH_TOKEN_URL = "http://game-server.example/actions.php";
	
	private const string DEVICE_ID_PREFS_KEY = "Device_Id";
	
	/// <summary>
	/// Form key for the leaderboard start position. The three constants below are sent as its value
	/// when the caller picks a position relative to the player's own score rather than a numeric
	/// index.
	/// </summary>
	public const string START_KEY = "startIdx";
	public const string START_INDEX_MY_SCORE_TOP = "1";
	public const string START_INDEX_MY_SCORE_MIDDLE = "0";
	public const string START_INDEX_MY_SCORE_BOTTOM = "-1";
	public const string DO_ENCRYPTION_KEY = "doE";
	
	public const string FACEBOOK_KEY = "facebookId";
	public const string NUM_KEY = "numResults";
	public const string FRIENDS_KEY = "friends";
	/// <summary>
	/// Form key under which the auth token is sent with every request made after the token fetch.
	/// </summary>
	public const string TOKEN_KEY = "vid";
	public const string NAME_KEY = "name";
	public const string MISSION_KEY = "mission";
	public const string SCORE_KEY = "score";
	public const string LEVEL_KEY = "level";
	public const string XP_KEY = "xp";
	public const string COWBELLS_KEY = "cowbells";
	public const string PREMIUM_KEY = "premium";
	public const string PROGRESSION_KEY = "progression";
	public const string DATA_KEY = "data";
    public const string NEW_USER_KEY = "newUser";
	public const string EXTRADATA_KEY = "data";
	public const string PLAYERDATA_KEY = "playerData";
	public const string CHANGER_KEY = "gameChangers";
    public const string DAILY_KEY = "dailyReward";
	public const string BOOSTSLOTS_KEY = "boostSlots";
    public const string TUTORIAL_KEY = "tutorial";
    public const string FUELINVENTORY_KEY = "fuelInventory";
    public const string FUELSTAMPS_KEY = "fuelStamps";

    private const string COMMAND_KEY = "command";

    private const string NEW_AUTH_TOKEN_COMMAND = "init";
	private const string SAVE_USER_COMMAND = "saveUser";
	private const string HIGH_SCORES_COMMAND = "getLeaderboard";
	private const string FRIENDS_SCORES_COMMAND = "getLeaderboard";
	private const string SCORE_TO_BEAT_COMMAND = "getScoreToBeat";
	private const string SAVE_HISCORE_COMMAND = "saveHiscore";
	private const string FRIENDS_PROGRESS_COMMAND = "getFriendsProgress";
	private const string GET_USER_COMMAND = "getUser";
	private const string SAVE_HISCORES_COMMAND = "saveHiscores";

    /// <summary>
    /// Response keys: a non-empty value under ERROR_RESPONSE_KEY marks a failed login, and
    /// AUTH_TOKEN_RESPONSE_KEY carries the token returned by the init command.
    /// </summary>
    private const string ERROR_RESPONSE_KEY = "error";
	private const string AUTH_TOKEN_RESPONSE_KEY = "id";

	
	/// <summary>
	/// Passed to login-status listeners. LOGOUT_PRE_LOGIN is raised when a new login attempt clears
	/// an existing session; LOGOUT_EXPLICIT is raised by FacebookLogout.
	/// </summary>
	public enum ELoginStatusChange : int 
	{
		NULL = 0,
		LOGIN_NEW,
		LOGIN_RETURNING,
		LOGOUT_PRE_LOGIN,
		LOGOUT_EXPLICIT
	}

	/// <summary>
	/// Listeners receive the parsed response on LOGIN_NEW and LOGIN_RETURNING, and null for both
	/// logout kinds.
	/// </summary>
	public delegate void DOnLoginStatusChanged( ELoginStatusChange changeType, LoginResponseData loginResponseData );
	/// <summary>
	/// Static, so subscriptions made before the instance exists, or after it is destroyed, stay
	/// registered.
	/// </summary>
	private static event DOnLoginStatusChanged _onLoginStatusChanged;
	public static event DOnLoginStatusChanged _pOnLoginStatusChanged
	{
		add	{ _onLoginStatusChanged += value; }
		remove { _onLoginStatusChanged -= value; }
	}

	/// <summary>
	/// Raised by OnFailedLoggedInRequest before the caller's own fail callback whenever a request
	/// made while logged in fails.
	/// </summary>
	private static event System.Action _onFailedLoggedInRequest;
	public static event System.Action _pOnFailedLoggedInRequest
	{
		add { _onFailedLoggedInRequest += value; }
		remove { _onFailedLoggedInRequest -= value; }
	}
	
	/// <summary>
	/// Parsed user fields from a login response. A field stays null when its key is absent, and
	/// onLoginResponse uses those nulls to reject an incomplete response.
	/// </summary>
	public class LoginResponseData
	{
		public string _name;
		public string _facebookID;
        public int? _level;
        public int? _xp;
        public int? _cowbells;
        public int? _premium;
        public string _data;
        public bool? _newUser;
        
		/// <summary>
		/// Each field takes the first matching key found by findIdIn across all response arrays.
		/// int.Parse throws a FormatException on non-numeric text, so a malformed number stops the
		/// constructor instead of leaving the field null.
		/// </summary>
		public LoginResponseData( List<FormDataEntry[]> response )
		{
			_name = DatabaseManager.findIdIn( response, NAME_KEY );
            _facebookID = DatabaseManager.findIdIn(response, FACEBOOK_KEY);
            
            string valueText = DatabaseManager.findIdIn(response, LEVEL_KEY);
            if (valueText != null)
                _level = int.Parse(valueText);

            valueText = DatabaseManager.findIdIn(response, XP_KEY);
            if (valueText != null)
                _xp = int.Parse(valueText);
            
            valueText = DatabaseManager.findIdIn(response, COWBELLS_KEY);
            if (valueText != null)
                _cowbells = int.Parse(valueText);

            valueText = DatabaseManager.findIdIn(response, PREMIUM_KEY);
            if (valueText != null)
                _premium = int.Parse(valueText);
            
            _data = DatabaseManager.findIdIn(response, DATA_KEY);

            // Only the exact lowercase text "true" gives true. Any other present value, such as
            // "True" or "1", gives false rather than null.
            valueText = DatabaseManager.findIdIn(response, NEW_USER_KEY);
            if (valueText != null)
                _newUser = (valueText == "true");
		}
	}

	/// <summary>
	/// Chooses which START_INDEX constant makeFriendsScoresRequest sends. PAGE matches no case in
	/// that switch, so no start key is added for it.
	/// </summary>
	public enum EMyScorePosition : int
	{
		TOP = 0,
		MIDDLE = 1,
		BOTTOM = 2,
		PAGE = 3
	}

	private static DatabaseManager _instance;

	/// <summary>
	/// Held as an ObscuredString from the anti-cheat library. It is set only by
	/// onGetAuthTokenComplete and is added to every request as TOKEN_KEY.
	/// </summary>
	private ObscuredString _authToken;
	private bool _isGettingAuthToken;
	/// <summary>
	/// True only after a non-empty token has been received. getAuthToken clears it at the start of
	/// each fetch.
	/// </summary>
	private bool _hasAuthToken;
	
	/// <summary>
	/// _isLoggingIn is set while the saveUser login request is in flight; _isNewUser is copied from
	/// the response's newUser field on success.
	/// </summary>
	private bool _isLoggingIn;
	private bool _isLoggedIn;
	private bool _isNewUser;
	
	/// <summary>
	/// Number of outstanding ExtendLogin calls. onLoginResponse resets it to zero before raising
	/// the status event, so only extensions taken by listeners during that event delay the login
	/// callback.
	/// </summary>
	private int _loginExtensionCount;
	/// <summary>
	/// Login callback held back while extensions are outstanding. EndLoginExtension invokes it once
	/// and then clears it.
	/// </summary>
	private System.Action _onLoginExtensionsEnded;

	/// <summary>
	/// Inspector-set canned response: _request is compared with a request's fileName, _formData
	/// must match the request's fields, and _data's text is returned by getFakeData.
	/// </summary>
	[System.Serializable]
	public class FakeData
	{
		public string _request;
		public FakeFormData[] _formData;
		public TextAsset _data;
	}

	[System.Serializable]
	public class FakeFormData
	{
		public string _id;
		public string _value;
	}
	
	public FakeData[] _fakeData;
	/// <summary>
	/// Inspector flag; nothing here reads it, and getFakeData does its lookup regardless.
	/// </summary>
	public bool _doUseFakeDataWhereAvalible;
	
	public static DatabaseManager Instance
	{
		get
		{
			return _instance;
		}
	}

	public bool _pIsLoggedIn
	{
		get
		{
			return _isLoggedIn;
		}
	}
	
	/// <summary>
	/// True only for a logged-in user whose login response reported newUser as anything other than
	/// "true".
	/// </summary>
	public bool _pIsReturningUser
	{
		get
		{
			return ( _isLoggedIn && (!_isNewUser) );
		}
	}
	
	/// <summary>
	/// False while any listener still holds a login extension, even though the session is already
	/// marked logged in.
	/// </summary>
	public bool _pIsLoggedInAndReady
	{
		get
		{
			return (_isLoggedIn && _loginExtensionCount==0);
		}
	}
	
	/// <summary>
	/// Login refuses to start while this is true, so a token fetch and a login never overlap.
	/// </summary>
	public bool _pIsBusy
	{
		get
		{
			return (_isGettingAuthToken || _isLoggingIn);
			
		}
	}
	
	void Awake()
	{
		_instance = this; // needs early init
		DontDestroyOnLoad(gameObject);
		if(_initialiseOnAwake)
		{
			// Passes an empty callback because nothing waits on this start-up attempt; login fails
			// fast and calls it if Facebook user info is not yet available.
			getAuthToken(true, delegate(){});
		}
	}

	/// <summary>
	/// Clears the singleton so Instance returns null after the object is destroyed.
	/// </summary>
	void OnDestroy()
	{
		_instance = null;
	}
	
	/// <summary>
	/// Reaches the logged-in state by fetching a token first when none is held, then logging in.
	/// Every exit path invokes the callback exactly once through the null-safe wrapper, including
	/// the already-logged-in and busy cases.
	/// </summary>
	private void Login(System.Action onLoginResult)
	{
		System.Action onLoginResultSafe = delegate()
		{
			if(onLoginResult!=null)
			{
				onLoginResult();
			}
		};
		
		if(_isLoggedIn)
		{
			onLoginResultSafe();
			return;
		}
		
		if(_pIsBusy)
		{
			Debug.LogError(LOG_TAG + "Cannot log in because busy!", gameObject);
			onLoginResultSafe();
			return;
		}
		
		// A held token is reused; getAuthToken(true, ...) fetches one and chains into login only
		// if the fetch succeeded.
		if(!_hasAuthToken)
		{
			getAuthToken(true, onLoginResultSafe);
		}
		else
		{
			login(onLoginResultSafe);
		}
	}
	
	/// <summary>
	/// Ensures a Facebook session, then logs into the game server. onFbResult runs first, once
	/// Facebook is done, whether or not Facebook login succeeded; onLoginResult runs at the end of
	/// every path, including when no Facebook facade exists.
	/// </summary>
	public void FacebookLogin(System.Action onFbResult, System.Action onLoginResult)
	{
		System.Action onLoginResultSafe = delegate()
		{
			if(onLoginResult!=null)
			{
				onLoginResult();
			}
		};
		
		if(Facades<FacebookFacade>.Instance==null)
		{
			Debug.LogWarning(LOG_TAG + "Cannot log in because no Facebook facade!", gameObject);
			onLoginResultSafe();
			return;
		}
		
		// Checks the Facebook login state after the Facebook step, so a cancelled or failed
		// Facebook login ends with only the login callback and no server request.
		System.Action onFbResultInt = delegate()
		{
			if(onFbResult!=null)
			{
				onFbResult();
			}
			
			if(Facades<FacebookFacade>.Instance._pIsLoggedIn)
			{
				Login(onLoginResult);
			}
			else
			{
				onLoginResultSafe();
			}
		};
		
		// An existing Facebook session still refreshes user info and then friends, in that order,
		// so the name, id and friend list sent to the server are current.
		if(Facades<FacebookFacade>.Instance._pIsLoggedIn)
		{
			Facades<FacebookFacade>.Instance.RefreshUserInfo( delegate()
			{
				Facades<FacebookFacade>.Instance.RefreshFriends( onFbResultInt );
			});
		}
		else
		{
			Facades<FacebookFacade>.Instance.Login( onFbResultInt, true, true );
		}
	}
	
	/// <summary>
	/// Raises LOGOUT_EXPLICIT only if the user was logged in, then also ends the Facebook session
	/// when a facade exists. The auth token is kept.
	/// </summary>
	public void FacebookLogout()
	{
		logout(ELoginStatusChange.LOGOUT_EXPLICIT);
		if(Facades<FacebookFacade>.Instance!=null)
		{
			Facades<FacebookFacade>.Instance.Logout();
		}
	}
	
	/// <summary>
	/// Meant to be called by login-status listeners during the LOGIN_NEW or LOGIN_RETURNING event
	/// to delay the caller's login callback. Each call needs a matching EndLoginExtension.
	/// </summary>
	public void ExtendLogin()
	{
		_loginExtensionCount++;
	}
	
	public void EndLoginExtension()
	{
		if(_loginExtensionCount<=0)
		{
			Debug.LogError(LOG_TAG + "Unbalanced log-in extensions!");
			return;
		}
		
		_loginExtensionCount--;
		// The deferred callback runs only when the last extension ends. For example, two
		// ExtendLogin calls need two EndLoginExtension calls, and the callback fires on the
		// second.
		if(_loginExtensionCount==0 && _onLoginExtensionsEnded!=null)
		{
			_onLoginExtensionsEnded();
			_onLoginExtensionsEnded = null;
		}
	}
	
	/// <summary>
	/// Requests a page of the friends leaderboard starting at a numeric index. Like the other
	/// request methods, it logs and returns without calling either callback when not logged in or
	/// when currentIndex is negative.
	/// </summary>
	public void makeFriendsScoresRequest(int currentIndex, int length, DatabaseRequest.DResultCallback onSuccessCallback, DatabaseRequest.DResultCallback onFailCallback) 
	{
		if (!_isLoggedIn)
		{
			Debug.LogError(LOG_TAG + "Cannot get friends scores because not logged in!", gameObject);
			return;
		}

		if(currentIndex<0)
		{
			Debug.LogError(LOG_TAG + "Invalid index: " + currentIndex);
			return;
		}
		
		DownloadRequest newRequest = new DownloadRequest();
		newRequest.requestUrl = DATA_BASE_URL;

		newRequest.formData.Add(new FormDataEntry(COMMAND_KEY, FRIENDS_SCORES_COMMAND, true));
		newRequest.formData.Add(new FormDataEntry(START_KEY, currentIndex.ToString(), true));
		newRequest.formData.Add(new FormDataEntry(FRIENDS_KEY, getFriendsListCSV(), false));
		newRequest.formData.Add(new FormDataEntry(NAME_KEY, Facades<FacebookFacade>.Instance._pUserName, true));
		newRequest.formData.Add(new FormDataEntry(NUM_KEY, length.ToString(), true));
		newRequest.formData.Add(new FormDataEntry(MISSION_KEY, GameDefines.GlobalDefines._pCurrentMissionIndex.ToString(), true));
		newRequest.doLocalDownload = false;

		newRequest.formData.Add(new FormDataEntry(TOKEN_KEY, _authToken, true));
		newRequest.formData.Add(new FormDataEntry(DO_ENCRYPTION_KEY, _useEncryption.ToString(), false));

		// The fail delegate captures newRequest so the failure log can name its command.
		new DatabaseRequest(newRequest, onSuccessCallback, delegate(List<FormDataEntry[]> response)
		{
			OnFailedLoggedInRequest(newRequest, response, onFailCallback);
		}, _useEncryption);
	}
	
	/// <summary>
	/// Same leaderboard request as above, but the start field is one of the three position
	/// constants, and the user's Facebook id is added so the server can locate the player's own
	/// score.
	/// </summary>
	public void makeFriendsScoresRequest(EMyScorePosition myScorePos, int length, DatabaseRequest.DResultCallback onSuccessCallback, DatabaseRequest.DResultCallback onFailCallback)
	{
		if (!_isLoggedIn)
		{
			Debug.LogError(LOG_TAG + "Cannot get friends scores because not logged in!", gameObject);
			return;
		}
		
		DownloadRequest newRequest = new DownloadRequest();
		newRequest.requestUrl = DATA_BASE_URL;

		newRequest.formData.Add(new FormDataEntry(COMMAND_KEY, FRIENDS_SCORES_COMMAND, true));
		newRequest.formData.Add(new FormDataEntry(FACEBOOK_KEY, Facades<FacebookFacade>.Instance._pUserId, true));
		switch (myScorePos)
		{
			case EMyScorePosition.TOP:
		    	newRequest.formData.Add(new FormDataEntry(START_KEY, START_INDEX_MY_SCORE_TOP, true));
				break;
			case EMyScorePosition.MIDDLE:
				newRequest.formData.Add(new FormDataEntry(START_KEY, START_INDEX_MY_SCORE_MIDDLE, true));
				break;
			case EMyScorePosition.BOTTOM:
				newRequest.formData.Add(new FormDataEntry(START_KEY, START_INDEX_MY_SCORE_BOTTOM, true));
				break;
		}
		


		newRequest.formData.Add(new FormDataEntry(FRIENDS_KEY, getFriendsListCSV(), false));
		newRequest.formData.Add(new FormDataEntry(NAME_KEY, Facades<FacebookFacade>.Instance._pUserName, true));
		newRequest.formData.Add(new FormDataEntry(NUM_KEY, length.ToString(), true));
		newRequest.formData.Add(new FormDataEntry(MISSION_KEY, GameDefines.GlobalDefines._pCurrentMissionIndex.ToString(), true));
		newRequest.doLocalDownload = false;

		newRequest.formData.Add(new FormDataEntry(TOKEN_KEY, _authToken, true));
		newRequest.formData.Add(new FormDataEntry(DO_ENCRYPTION_KEY, _useEncryption.ToString(), false));

		new DatabaseRequest(newRequest, onSuccessCallback, delegate(List<FormDataEntry[]> response)
		{
			OnFailedLoggedInRequest(newRequest, response, onFailCallback);
		}, _useEncryption);
	}

	/// <summary>
	/// Asks for the score to beat among the user's friends for the current mission. The friend list
	/// includes the user's own id.
	/// </summary>
	public void makeScoreToBeatRequest(DatabaseRequest.DResultCallback onSuccessCallback, DatabaseRequest.DResultCallback onFailCallback) 
	{
		if (!_isLoggedIn)
		{
			Debug.LogError(LOG_TAG + "Cannot get score to beat because not logged in!", gameObject);
			return;
		}
		
		DownloadRequest newRequest = new DownloadRequest();
		newRequest.requestUrl = DATA_BASE_URL;

		newRequest.formData.Add(new FormDataEntry(COMMAND_KEY, SCORE_TO_BEAT_COMMAND, true));
		newRequest.formData.Add(new FormDataEntry(FACEBOOK_KEY, Facades<FacebookFacade>.Instance._pUserId, true));
		newRequest.formData.Add(new FormDataEntry(FRIENDS_KEY, getFriendsListCSV(), false));
		newRequest.formData.Add(new FormDataEntry(MISSION_KEY, GameDefines.GlobalDefines._pCurrentMissionIndex.ToString(), true));
		newRequest.doLocalDownload = false;

		newRequest.formData.Add(new FormDataEntry(TOKEN_KEY, _authToken, true));
		newRequest.formData.Add(new FormDataEntry(DO_ENCRYPTION_KEY, _useEncryption.ToString(), false));

		new DatabaseRequest(newRequest, onSuccessCallback, delegate(List<FormDataEntry[]> response)
		{
			OnFailedLoggedInRequest(newRequest, response, onFailCallback);
		}, _useEncryption);
	}
	
	/// <summary>
	/// Appends the user's own id to the friend CSV, adding a comma only when the list is not empty.
	/// For example, "a,b" with user "c" gives "a,b,c", and an empty list gives "c".
	/// </summary>
	private string getFriendsListCSV()
	{
		string friendsListCSV = Facades<FacebookFacade>.Instance._pFriendsListCsv;
		if (friendsListCSV.Length > 0)
			friendsListCSV += ",";
		friendsListCSV += Facades<FacebookFacade>.Instance._pUserId;
		return friendsListCSV;
	}

	/// <summary>
	/// Unlike the score requests, this sends the friend CSV without the user's own id and sends no
	/// Facebook id field.
	/// </summary>
	public void makeFriendsProgressRequest(DatabaseRequest.DResultCallback onSuccessCallback, DatabaseRequest.DResultCallback onFailCallback) 
	{
		if (!_isLoggedIn)
		{
			Debug.LogError(LOG_TAG + "Cannot get friends progress because not logged in!", gameObject);
			return;
		}

		DownloadRequest newRequest = new DownloadRequest();
		newRequest.requestUrl = DATA_BASE_URL;

		newRequest.formData.Add(new FormDataEntry(COMMAND_KEY, FRIENDS_PROGRESS_COMMAND, true));
		newRequest.formData.Add(new FormDataEntry(FRIENDS_KEY, Facades<FacebookFacade>.Instance._pFriendsListCsv, false));
		newRequest.doLocalDownload = false;

		newRequest.formData.Add(new FormDataEntry(TOKEN_KEY, _authToken, true));
		newRequest.formData.Add(new FormDataEntry(DO_ENCRYPTION_KEY, _useEncryption.ToString(), false));

		new DatabaseRequest(newRequest, onSuccessCallback, delegate(List<FormDataEntry[]> response)
		{
			OnFailedLoggedInRequest(newRequest, response, onFailCallback);
		}, _useEncryption);
	}

	
	//------------------------
	// private methods
	//------------------------

	private void login(System.Action onLoginResult)
	{
		// Sends the saveUser request that starts a session. Each guard calls the callback and
		// returns, so callers are always notified. onLoginResponse finishes the work.
		if(_isLoggingIn)
		{
			Debug.LogError(LOG_TAG + "Already logging in!", gameObject);
			onLoginResult();
			return;
		}
		
		if(!_hasAuthToken)
		{
			Debug.LogError(LOG_TAG + "Cannot log in because no auth token!", gameObject);
			onLoginResult();
			return;
		}
		
		if(Facades<FacebookFacade>.Instance==null)
		{
			Debug.LogError(LOG_TAG + "Cannot log in because no Facebook facade!", gameObject);
			onLoginResult();
			return;
		}
		
		if(!Facades<FacebookFacade>.Instance._pIsUserInfoValid)
		{
			Debug.LogError(LOG_TAG + "Cannot log in because no Facebook user info!", gameObject);
			onLoginResult();
			return;
		}
		
		// Clears any current session first, raising LOGOUT_PRE_LOGIN if one existed, so listeners
		// never see two logins without a logout in between.
		logout(ELoginStatusChange.LOGOUT_PRE_LOGIN);
		
		_isLoggingIn = true;
		
		Debug.Log("Logging in user ["+Facades<FacebookFacade>.Instance._pUserId+"]");
		DownloadRequest loginRequest = new DownloadRequest();
		loginRequest.requestUrl = DATA_BASE_URL;

		//Build data request
		loginRequest.formData.Add(new FormDataEntry(COMMAND_KEY, SAVE_USER_COMMAND, true));
		loginRequest.formData.Add(new FormDataEntry(FACEBOOK_KEY, Facades<FacebookFacade>.Instance._pUserId, true));
		loginRequest.formData.Add(new FormDataEntry(NAME_KEY, Facades<FacebookFacade>.Instance._pUserName, true));
		loginRequest.formData.Add(new FormDataEntry(TOKEN_KEY, _authToken, true));
		loginRequest.formData.Add(new FormDataEntry(DO_ENCRYPTION_KEY, _useEncryption.ToString(), false));

		DatabaseRequest.DResultCallback onLoginCallback = delegate(List<FormDataEntry[]> response)
		{
			onLoginResponse(response, onLoginResult);
		};

		// The same handler is used for both success and failure; onLoginResponse tells the cases
		// apart by inspecting the response.
		new DatabaseRequest(loginRequest, onLoginCallback, onLoginCallback, _useEncryption);
	}
	
	/// <summary>
	/// Clearing _isLoggingIn here makes onLoginResponse ignore a login reply that arrives after a
	/// logout.
	/// </summary>
	private void logout(ELoginStatusChange logoutType)
	{
		bool oldStatus = _isLoggedIn;
		
		_isLoggedIn = false;
		_isLoggingIn = false;
		
		// The event fires only on a real change from logged in to logged out, so logging out twice
		// raises it once.
		if(oldStatus && _onLoginStatusChanged!=null)
		{
			_onLoginStatusChanged(logoutType, null);
		}
	}

	/// <summary>
	/// The only request method that reports the not-logged-in case to its caller: it returns false
	/// there and true once the request has been sent.
	/// </summary>
	public bool saveUserData(int level, int xp, int cowbells, int premium, int progression, string data, DatabaseRequest.DResultCallback onSuccessCallback, DatabaseRequest.DResultCallback onFailCallback )
	{
		// don't upload user data unless logged in
		if (!_isLoggedIn)
		{
			Debug.LogError(LOG_TAG + "Cannot save user data because not logged in!", gameObject);
			return false;
		}
		
		DownloadRequest newRequest = new DownloadRequest();
		newRequest.requestUrl = DATA_BASE_URL;

		newRequest.formData.Add(new FormDataEntry(COMMAND_KEY, SAVE_USER_COMMAND, true));
		newRequest.formData.Add(new FormDataEntry(FACEBOOK_KEY, Facades<FacebookFacade>.Instance._pUserId, true));
		newRequest.formData.Add(new FormDataEntry(NAME_KEY, Facades<FacebookFacade>.Instance._pUserName, true));
		newRequest.formData.Add(new FormDataEntry(LEVEL_KEY, level.ToString(), true));
		newRequest.formData.Add(new FormDataEntry(XP_KEY, xp.ToString(), true));
		newRequest.formData.Add(new FormDataEntry(COWBELLS_KEY, cowbells.ToString(), true ));
        newRequest.formData.Add(new FormDataEntry(PREMIUM_KEY, premium.ToString(), true));
		newRequest.formData.Add(new FormDataEntry(PROGRESSION_KEY, progression.ToString(), true));
		newRequest.formData.Add(new FormDataEntry(DATA_KEY, data, true));
		newRequest.formData.Add(new FormDataEntry(TOKEN_KEY, _authToken, true));
		newRequest.formData.Add(new FormDataEntry(DO_ENCRYPTION_KEY, _useEncryption.ToString(), false));

		new DatabaseRequest(newRequest, onSuccessCallback, delegate(List<FormDataEntry[]> response)
		{
			OnFailedLoggedInRequest(newRequest, response, onFailCallback);
		}, _useEncryption);

		return true;
	}
	
	
	/// <summary>
	/// Saves the score for the mission currently selected in GameDefines.
	/// </summary>
	public void saveHiscore(int score, string data, DatabaseRequest.DResultCallback onSuccess, DatabaseRequest.DResultCallback onFail) 
	{
		saveMission(GameDefines.GlobalDefines._pCurrentMissionIndex, score, data, onSuccess, onFail);
	}

	/// <summary>
	/// Sends saveHiscore with the score, extra data and mission index. When not logged in it
	/// returns silently without calling either callback.
	/// </summary>
	public void saveMission(int missionIndex, int score, string data, DatabaseRequest.DResultCallback onSuccess, DatabaseRequest.DResultCallback onFail) 
	{
		if (!_isLoggedIn)
		{
			Debug.LogError(LOG_TAG + "Cannot save mission because not logged in!", gameObject);
			return;
		}
		
		Debug.Log("DatabaseManager:saveMission");
		
		DownloadRequest newRequest = new DownloadRequest();
		newRequest.requestUrl = DATA_BASE_URL;

		newRequest.formData.Add(new FormDataEntry(COMMAND_KEY, SAVE_HISCORE_COMMAND, true));
		newRequest.formData.Add(new FormDataEntry(FACEBOOK_KEY, Facades<FacebookFacade>.Instance._pUserId, true));
		newRequest.formData.Add(new FormDataEntry(SCORE_KEY, score.ToString(), true));
		newRequest.formData.Add(new FormDataEntry(DATA_KEY, data, true));
		newRequest.formData.Add(new FormDataEntry(MISSION_KEY, missionIndex.ToString(), true));
		newRequest.formData.Add(new FormDataEntry(TOKEN_KEY, _authToken, true));
		newRequest.formData.Add(new FormDataEntry(DO_ENCRYPTION_KEY, _useEncryption.ToString(), false));

		new DatabaseRequest(newRequest, onSuccess, delegate(List<FormDataEntry[]> response)
		{
			OnFailedLoggedInRequest(newRequest, response, onFail);
		}, _useEncryption);
	}
	
	/// <summary>
	/// Fetches the user's stored record. A negative missionIndex leaves the mission field out of
	/// the request. Both callbacks are wrapped so null is allowed for either.
	/// </summary>
	public void getMissionData(DatabaseRequest.DResultCallback onSuccess, DatabaseRequest.DResultCallback onFail, int missionIndex)
	{
		 if (!_isLoggedIn)
		{
			Debug.LogError(LOG_TAG + "Cannot get mission data because not logged in!", gameObject);
			return;
		}
		
		Debug.Log("DatabaseManager:getMissionData");
		
		DatabaseRequest.DResultCallback onSuccessInt = delegate(List<FormDataEntry[]> response)
		{
			if(onSuccess!=null)
			{
				onSuccess(response);
			}
		};
		
		DatabaseRequest.DResultCallback onFailInt = delegate(List<FormDataEntry[]> response)
		{
			if(onFail!=null)
			{
				onFail(response);
			}
		};

		DownloadRequest newRequest = new DownloadRequest();
		newRequest.requestUrl = DATA_BASE_URL;

		newRequest.formData.Add(new FormDataEntry(COMMAND_KEY, GET_USER_COMMAND, true));
		newRequest.formData.Add(new FormDataEntry(FACEBOOK_KEY, Facades<FacebookFacade>.Instance._pUserId, true));
		if (missionIndex >= 0)
			newRequest.formData.Add(new FormDataEntry(MISSION_KEY, missionIndex.ToString(), true));
		
		newRequest.formData.Add(new FormDataEntry(TOKEN_KEY, _authToken, true));
		newRequest.formData.Add(new FormDataEntry(DO_ENCRYPTION_KEY, _useEncryption.ToString(), false));


		new DatabaseRequest(newRequest, onSuccessInt, delegate(List<FormDataEntry[]> response)
		{
			OnFailedLoggedInRequest(newRequest, response, onFailInt);
		}, _useEncryption);
	}
	
	/// <summary>
	/// Linear search through every array of the response in order, skipping null entries, and
	/// returns the value of the first entry whose key matches. Returns null when responses is null
	/// or the key is absent.
	/// </summary>
	public static string findIdIn(List<FormDataEntry[]> responses, string idToFind)
	{
        if (responses == null)
        {
            return null;
        }

		int numResponses = responses.Count;
		for (int index = 0; index < numResponses; index++)
		{
			int numFormData = responses[index].Length;
			for (int formDataIndex = 0; formDataIndex < numFormData; formDataIndex++)
			{
				if (responses[index][formDataIndex] != null)
				{
					if (responses[index][formDataIndex].key == idToFind)
					{
						return responses[index][formDataIndex].value;
					}
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Requests a new auth token with the init command. _hasAuthToken is cleared for the duration
	/// of the request, so a fetch that fails leaves the manager without a token even if one was
	/// held before.
	/// </summary>
	private void getAuthToken(System.Action onResult)
	{
		if(_isGettingAuthToken)
		{
			Debug.LogError(LOG_TAG + "Already getting auth token!", gameObject);
			return;
		}
		
		_isGettingAuthToken = true;
		_hasAuthToken = false;
		
		DownloadRequest initialiseRequest = new DownloadRequest();
		initialiseRequest.requestUrl = AUTH_TOKEN_URL;

		initialiseRequest.formData.Add(new FormDataEntry(COMMAND_KEY, NEW_AUTH_TOKEN_COMMAND, true));
		initialiseRequest.formData.Add(new FormDataEntry(DO_ENCRYPTION_KEY, _useEncryption.ToString(), false));
		
		// Records the result before running onResult, so the callback can read _hasAuthToken
		// straight away.
		DatabaseRequest.DResultCallback onResultCallback = delegate(List<FormDataEntry[]> response)
		{
			onGetAuthTokenComplete(response);
			
			if(onResult!=null)
			{
				onResult();
			}
		};
		
		new DatabaseRequest(initialiseRequest, onResultCallback, onResultCallback, _useEncryption);
	}
	
	/// <summary>
	/// Chains the token fetch into login when isAttemptLogin is true. If the fetch yields no token,
	/// onLoginResult is called directly.
	/// </summary>
	private void getAuthToken(bool isAttemptLogin, System.Action onLoginResult)
	{
		getAuthToken(
			delegate()
			{
				if(isAttemptLogin)
				{
					if(_hasAuthToken)
					{
						login(onLoginResult);
					}
					else
					{
						onLoginResult();
					}
				}
			}
		);
	}
	
	/// <summary>
	/// Clears _isGettingAuthToken on every path. The token and _hasAuthToken are set only when the
	/// response holds a non-empty id value.
	/// </summary>
	void onGetAuthTokenComplete ( List<FormDataEntry[]> authTokenResponse )
	{
		if(authTokenResponse == null)
		{
			Debug.LogError("Error downloading authentication token");
			_isGettingAuthToken = false;
			return;
		}

        string tempToken = findIdIn(authTokenResponse, AUTH_TOKEN_RESPONSE_KEY);
		if(string.IsNullOrEmpty(tempToken))
		{
			Debug.LogError("Error downloading authentication token");
			_isGettingAuthToken = false;
			return;
		}
		
		_authToken = tempToken;
		_isGettingAuthToken = false;
		_hasAuthToken = true;
	}
	
	/// <summary>
	/// Turns the saveUser reply into session state. Every path calls onLoginResult once, either at
	/// once or later through EndLoginExtension.
	/// </summary>
	void onLoginResponse ( List<FormDataEntry[]> response, System.Action onLoginResult )
	{
		// A logout while the request was in flight cleared _isLoggingIn, so a late reply is
		// dropped and the session is not restored.
		if(!_isLoggingIn)
		{
			onLoginResult();
			return;
		}
		
		if(response == null)
		{
			Debug.LogError("Error on save user request");
			_isLoggingIn = false;
			onLoginResult();
			return;
		}

		// A reply counts as a failure when it has an error value or no name. It also fails when
		// any of newUser, premium, cowbells, xp, level or facebookId is missing.
		string tempError = DatabaseManager.findIdIn(response, ERROR_RESPONSE_KEY);
		LoginResponseData loginResponseData = new DatabaseManager.LoginResponseData(response);

		if(!string.IsNullOrEmpty(tempError) || loginResponseData._name==null)
		{
			Debug.LogError("Error retrieving user [" + (tempError??"name was NULL") + "]");
			_isLoggingIn = false;
			onLoginResult();
			return;
		}
		else if (loginResponseData._newUser == null || loginResponseData._premium == null || loginResponseData._cowbells == null || loginResponseData._xp == null || loginResponseData._level == null || loginResponseData._facebookID == null)
		{
			Debug.LogError("Bad response from save user call to database");
			
            _isLoggingIn = false;
			onLoginResult();
			return;
		}

		// The session state is set before the event so listeners see _pIsLoggedIn and
		// _pIsReturningUser already updated.
		_isLoggedIn = true;
		_isLoggingIn = false;
		_isNewUser = loginResponseData._newUser.Value;
		// Reset here so extensions left over from earlier logins cannot hold back this callback;
		// only ExtendLogin calls made by listeners during the event below count.
		_loginExtensionCount = 0;

        if(_onLoginStatusChanged!=null)
		{
			_onLoginStatusChanged( (_isNewUser?ELoginStatusChange.LOGIN_NEW:ELoginStatusChange.LOGIN_RETURNING), loginResponseData );
		}
		
		Debug.Log("Retrieved user info for ["+loginResponseData._name+"]");
		
		// If a listener extended the login, the callback is stored and runs when the last
		// EndLoginExtension brings the count back to zero.
		if(_loginExtensionCount==0)
		{
			onLoginResult();
		}
		else
		{
			_onLoginExtensionsEnded = onLoginResult;
		}
	}
	
	/// <summary>
	/// Returns the text of the first configured entry whose _request equals the request's fileName
	/// and whose form fields match, or an empty string when none matches.
	/// </summary>
	public string getFakeData(DownloadRequest request)
	{
		int fakeDataLength = _fakeData.Length;
		int fakeLoop = 0;
		while (fakeLoop < fakeDataLength)
		{
			if (_fakeData[fakeLoop]._request == request.fileName && compareArguments(request,_fakeData[fakeLoop]))
			{
				return _fakeData[fakeLoop]._data.ToString();
			}
			fakeLoop++;
		}
		Debug.Log("DatabaseManager: No fake data for [" + request.fileName + "] with form data ["+request.formData.ToArray()+"]");
		return string.Empty;
	}
	
	/// <summary>
	/// Matches when both sides have no fields, and fails when only one side has fields. Otherwise
	/// every request field must appear in the fake data with the same value; extra fake fields are
	/// ignored.
	/// </summary>
	private bool compareArguments(DownloadRequest request, FakeData fakeData)
	{
		if(request==null || fakeData==null)
		{
			return (false);
		}
		
		bool hasFrmData = request.formData != null && request.formData.Count > 0;
		bool hasFakeData = fakeData._formData != null && fakeData._formData.Length > 0;
		
		if(!hasFrmData && !hasFakeData)
		{
			return(true);
		}
		else if(hasFrmData != hasFakeData)
		{
			return(false);
		}
		
		for(int i=0; i<request.formData.Count; i++)
		{
			bool foundMatch = false;
			
			for(int j=0; j<fakeData._formData.Length; j++)
			{
				// The first fake entry with the same key decides the result. For example, a
				// request with doE=True fails at once against a fake entry doE=False, even if a
				// later fake entry has doE=True.
				if(request.formData[i].key == fakeData._formData[j]._id)
				{
					if(request.formData[i].value == fakeData._formData[j]._value)
					{
						foundMatch = true;
						break;
					}
					else
					{
						return(false);
					}
				}
			}
			if(!foundMatch)
			{
				return(false);
			}
		}
		
		return(true);
	}
	
	/// <summary>
	/// Shared failure path for requests sent while logged in. It logs the request's command, raises
	/// the static failure event, and only then calls the caller's fail callback with the response.
	/// </summary>
	private void OnFailedLoggedInRequest(DownloadRequest request, List<FormDataEntry[]> response, DatabaseRequest.DResultCallback onFailCallback)
	{
		Debug.LogError(LOG_TAG + "Failed database request [" + (request!=null?request.FindFormData(COMMAND_KEY,"no command"):"null") + "] while logged in!");
		
		if(_onFailedLoggedInRequest!=null)
		{
			_onFailedLoggedInRequest();
		}
		
		if(onFailCallback!=null)
		{
			onFailCallback(response);
		}
	}
}
