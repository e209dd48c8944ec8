/*
 * Base class for one goal inside a mission. Configuration arrives as JSON values through the
 * ITarget path interface and is stored in serialized fields. PostConfig then resolves the trigger
 * item, the GUI icon and the dependency goals. For each run, InitializeGoal resets state, and
 * UpdateGoal runs every frame. It first calls CheckActivateGoal, which gates the start on start
 * time, time limit and dependencies, then activates the goal directly or through a trigger item.
 * Once the goal is active, the subclass On* hooks update it, CheckAchieved evaluates completion,
 * and timed goals count down. Messages go to the current MissionSession, and a waiting timer stops
 * the same message type from being requested again while one is still pending.
 */
using UnityEngine;
using System.Collections.Generic;
using static ConfigData;

using JsonData = LitJson.JsonData;

public abstract class MissionGoal : ScriptableObject , ITarget {
	//////////////////////////////////////////////////////////////////
	// Constants //
	///////////////

	const float DEFAULT_SUPPORT_PERIOD = 10f;
	/// <summary>
	/// Seconds that a pending message request blocks a new request of the same type. After that,
	/// UpdateWaitingForMessage drops the wait.
	/// </summary>
	const float WAITING_FOR_MESSAGE_TIME_MAX = 10f;

	/// <summary>
	/// Placeholder tags that ShareMessageReplaceStandardTags substitutes in share messages.
	/// </summary>
	const string SHARE_MESSAGE_PLAYER_NAME_TAG = "[PLAYERNAME]";
	const string SHARE_MESSAGE_MISSION_NAME_TAG = "[MISSIONNAME]";
	const string SHARE_MESSAGE_APP_NAME_TAG = "[APPNAME]";

	//////////////////////////////////////////////////////////////////
	// Config //
	////////////

    // Override by subclasses to return a unique goal type ID.
    public abstract EMissionGoal _pType { get; }
    
    // The parent mission definition.
    [SerializeField] private MissionDefinition _missionDef = null;
    /// <summary>
    /// Set by CreateInstance before OnCreateGoal runs. It is used to resolve dependency goals, to
    /// check the out-of-context flag and to supply the mission name for share text.
    /// </summary>
    protected MissionDefinition _pMissionDef { get { return _missionDef; } }

    // Unique ID within the mission.
    [SerializeField] private int _uid;
    public int _pUid { get { return _uid; } }

    // If false, all other goals can be achieved while this one isn't (optional goal).
    [SerializeField] private bool _isRequiredForWin;
    public bool _pIsRequiredForWin { get { return _isRequiredForWin; } }

    // If true, ASAP mode ends as soon as this is completed, even if not required for win.
    [SerializeField] private bool _isRequiredForEndAsap = false;
    public bool _pIsRequiredForEndAsap { get { return _isRequiredForEndAsap; } }

    // Enable these to let the goal attempt to display optional messages (e.g. "SOS, beacon still working")
    [SerializeField] private bool _isShowBrief = false;
    public bool _pIsShowBrief { get { return _isShowBrief; } }
    [SerializeField] private bool _isShowMessage = false;
    /// <summary>
    /// Backed by _isShowMessage, which is set by both the "showMessage" and the "showWarning"
    /// config keys.
    /// </summary>
    public bool _pIsShowWarning { get { return _isShowMessage; } }
    [SerializeField] private bool _isShowSupport = false;
    public bool _pIsShowSupport { get { return _isShowSupport; } }
    /// <summary>
    /// True when warning or support messages are enabled. PrepareGoal registers a session message
    /// slot only when this holds.
    /// </summary>
    public bool _pIsShowMessage { get { return _pIsShowWarning || _pIsShowSupport; } }
    [SerializeField] private bool _isShowResult = false;
    public bool _pIsShowResult { get { return _isShowResult; } }
    /// <summary>
    /// Custom text fields hold localisation keys. When LocalisationFacade returns null, the raw
    /// string is shown as it is.
    /// </summary>
    [SerializeField] private string _customBrief = null;
    [SerializeField] private string _customMessageWarning = null;
    [SerializeField] private string _customMessageSupport = null;
    [SerializeField] private string _customResultSuccess = null;
    [SerializeField] private string _customResultFail = null;
    [SerializeField] private string _customShareMessage = null;
	
    // Goals that need to be fulfilled (or not fulfilled) before this goal can begin.
    [SerializeField] private List<Dependency> _dependencies = null;
	/// <summary>
	/// Refreshed by CheckActivateGoal. It is true while the goal is active or while its start
	/// conditions currently hold.
	/// </summary>
	private bool _isAttemptable = false;
	public bool _pIsAttemptable { get { return _isAttemptable; } }
    public bool _pHasDependencies { get { return _dependencies != null && _dependencies.Count > 0; } }

    // Specific time when the goal should be allowed to become achievable.
    [SerializeField] private float _startTime = 0f;
    /// <summary>
    /// A positive start time blocks the start until the session's elapsed time reaches it.
    /// </summary>
    public bool _pIsDelayedGoal { get { return _startTime > 0f; } }
    public float _pStartTime { get { return _startTime; } }

    // Time limit on the goal.
    [SerializeField] private float _timeLimit = 0f;
    /// <summary>
    /// A positive limit makes the goal timed. It cannot start while the session has less time
    /// remaining than the limit, and its own timer counts down once it is active.
    /// </summary>
    public bool _pIsTimedGoal { get { return _timeLimit > 0f; } }
    public float _pTimeLimit { get { return _timeLimit; } }

    // Item that triggers the goal once collected.
    [SerializeField] private string _triggerItemId = null;
    /// <summary>
    /// Resolved from _triggerItemId in OnPostConfig. When it is present, meeting the start
    /// conditions only enables the item, and the goal activates once the item is collected.
    /// </summary>
    [SerializeField] private CollectableItem _triggerItem = null;
    public bool _pHasTrigger { get { return _triggerItem != null; } }
    /// <summary>
    /// Becomes true once CheckActivateGoal has enabled the item's object and it is active in the
    /// hierarchy.
    /// </summary>
    public bool _pIsTriggerActive { get { return _triggerItem != null && _triggerItem.gameObject.activeInHierarchy; } }
    public CollectableItem _pTriggerItem { get { return _triggerItem; } }

	// XP worth of completing this goal as a main mission goal.
	[SerializeField] int _xpWorth = 500;
	public int _pXpWorth { get { return _xpWorth; } }
	// Score points worth of completing this goal - only applicable with CHALLENGE_MODE_POINTS.
    [SerializeField] int _pointsWorth = 0;
    public int _pPointsWorth { get { return _pointsWorth; } }

	// Gui Icon resource to display for this goal.
    [SerializeField] string _guiIconId = null;
    /// <summary>
    /// Resource name looked up from _guiIconId in OnPostConfig. It stays null or empty when the
    /// lookup fails, which makes _pHasGuiIcon false.
    /// </summary>
    [SerializeField] string _guiIconName = null;
	[SerializeField] Color _guiColour;
	public bool _pHasGuiIcon { get { return _guiIconName != null && _guiIconName.Length > 0; } }
	public string _pGuiIconName { get { return _guiIconName; } }
	public Color _pGuiColour { get { return _guiColour; } }
	
    /// <summary>
    /// Seconds before the first support message after activation. Zero or less means a random delay
    /// between 0 and _supportPeriod.
    /// </summary>
    [SerializeField] private float _supportDelay = 0f;
	/// <summary>
	/// Seconds that _OnMessageShown puts on the support timer after a message is shown, before the
	/// next support message may be requested.
	/// </summary>
	[SerializeField] float _supportPeriod = DEFAULT_SUPPORT_PERIOD;
    
	//////////////////////////////////////////////////////////////////
	// Raw state properties //
	//////////////////////////

	protected string _pLogTag { get { return "[MissionGoal:" + _uid + "(" + _pType + ")] "; } }

    /// <summary>
    /// Null when there is no MissionManager. PrepareGoal, ShowMessageSafe, CheckDependencies and
    /// UpdateTimedGoal use it directly, so they expect a current session.
    /// </summary>
    protected MissionSession _pSession {
		get {
			return MissionManager._pInstance == null ? null : MissionManager._pInstance._pCurrentSession;
		}
	}
	
    // ID returned from the session when we registered this goal for message display.
	protected int _messageId = -1;

	private int _focusGuiId;

	// Time until the next support message may be shown.
	private float _supportTimer = 0f;

	// Message we've asked the session to show and are still waiting on.
	private EMessageType _waitingForMessageType = EMessageType.NO_MESSAGE;
	/// <summary>
	/// Counts down only while _waitingForMessageType holds a type. At zero the wait is cleared.
	/// </summary>
	private float _waitingForMessageTimer = 0f;
    
    
    //////////////////////////////////////////////////////////////////
    // Derived state properties //
    //////////////////////////////
    
    // True if this goal is currently active and undone.
    private bool _isActive = false;
    public bool _pIsActive { get { return _isActive; } }
    
    // True if this goal has been active at some point.
    private bool _isAttempted = false;
    public bool _pIsAttempted { get { return _isAttempted; } }
    
    // True if this goal has been active and subsequently completed.
    private bool _isAchieved = false;
    public bool _pIsAchieved { get { return _isAchieved; } }

    // True if the goal will currently let itself be activated.
    private bool _isAchievable = false;
    public bool _pIsAchievable { get { return _isAchievable; } }

    // Current progress of the goal, assuming it's been activated.
    private float _currProgress = 0f;
    public float _pCurrentProgress { get { return _currProgress; } }

    // Time remaining on the goal.
    private float _timer = 0f;
    public float _pGoalTimer { get { return _timer; } }
    /// <summary>
    /// A timed goal reports its own countdown. Otherwise it reports the session's remaining time,
    /// or 0 when there is no session.
    /// </summary>
    protected float _pTimeRemaining { get { return _pIsTimedGoal ? _pGoalTimer : (_pSession == null ? 0f : _pSession._pTimeRemaining); } }

	// Extra-curricular variable.
	bool _isWantNavigation = false;
	/// <summary>
	/// Subclasses set this. CleanUpGoal and DeactivateGoal reset it to false.
	/// </summary>
	public bool _pIsWantNavigation {
		get { return _isWantNavigation; }
		protected set { _isWantNavigation = value; }
	}

    public int _pScore { get { return this._pointsWorth; } }

    //////////////////////////////////////////////////////////////////
    // Public methods //
    ////////////////////

    public static MissionGoalT CreateInstance<MissionGoalT> (MissionDefinition missionDef) where MissionGoalT : MissionGoal {
		// The mission is assigned before OnCreateGoal, so the hook can already use _pMissionDef.
		MissionGoalT instance = ScriptableObject.CreateInstance<MissionGoalT>();
        instance._missionDef = missionDef;
        instance.OnCreateGoal();
        return instance;
    }

    /// <summary>
    /// Expects all config values to have been read. InitDependencies looks up each dependency's
    /// goal id through the mission definition, so ids only resolve to goals the definition can find
    /// at this point.
    /// </summary>
    public void PostConfig() {
        OnPostConfig();
        InitDependencies();
    }
    
	/// <summary>
	/// Resets the run state, and the goal timer starts at the full limit. _isAchievable,
	/// _isAttemptable, the support timer and the message wait state are not touched here.
	/// </summary>
	public void InitializeGoal() {
		_isActive = false;
		_isAttempted = false;
		_isAchieved = false;
		_currProgress = 0f;
        _timer = _timeLimit;
	}
	
	/// <summary>
	/// Achieved goals are left alone. Otherwise the method refreshes _isAchievable and
	/// _isAttemptable. An inactive goal is then activated, has its uncollected trigger item
	/// enabled, or has its trigger hidden when the start is blocked. isDuringGameplay is passed on
	/// to decide whether the brief and the activation event fire.
	/// </summary>
	public void CheckActivateGoal(bool isDuringGameplay) {
        if(_isAchieved) {
            return;
        }

        bool canStart, canFinish;
		CheckDependencies(out canStart, out canFinish);

        _isAchievable = OnCheckAchievable();
		// An already active goal still counts as attemptable, even if its start conditions no
		// longer hold, for example when session time has dropped below the limit.
		_isAttemptable = _isActive || canStart;

		if(_isActive) {
			return;
		}
		
        if(canStart) {
            // Enable our trigger item if we have one.
            if(_triggerItem != null && !_triggerItem._pIsCollected) {
                _triggerItem.gameObject.SetActive(true);
            } else {
                ActivateGoal(isDuringGameplay);
            }
        } else {
            // Disable our trigger item if we have one, as we can't start regardless.
            if(_triggerItem != null) {
                _triggerItem.gameObject.SetActive(false);
            }
        }
	}
	
	public void UpdateGoal(float dt) {
        // Activation is checked first, so a goal that becomes startable this frame is also updated
        // and checked for achievement in the same frame.
        CheckActivateGoal(true);
		if(!_isActive) {
			return;
		}
		
		OnUpdateGoal(dt);
		CheckAchieved();

        if(_pIsTimedGoal) {
            UpdateTimedGoal(dt);
        }

        // The support countdown only runs when support messages are enabled. ShowMessage treats
        // zero or less as ready.
        if(_isShowSupport && _supportTimer > 0f) {
            _supportTimer -= dt;
        }

        UpdateWaitingForMessage(dt);
	}

    /// <summary>
    /// Final achievement check, typically made when the run ends. It does nothing for inactive
    /// goals.
    /// </summary>
    public void FinalizeGoal() {
        CheckAchieved();
    }

	/// <summary>
	/// Resets the trigger item and calls the subclass clean-up. DeactivateGoal calls this after
	/// marking the goal inactive.
	/// </summary>
	public void CleanUpGoal() {
        this._pIsWantNavigation = false;
        if(_triggerItem != null) {
            _triggerItem.Reset();
        }
        OnCleanUpGoal();
	}
    
    public string GetTitleText() {
        string text = string.Empty;
        OnGetTitleText(out text);
        return text;
    }

	public string GetBriefText() {
        string text = string.Empty;
		// A non-empty custom brief, localised or falling back to its key, takes priority over the
		// subclass text.
		if(_customBrief != null && _customBrief.Length > 0) {
            string localisedText = LocalisationFacade.Instance.GetString(_customBrief);
            text = (localisedText == null) ? _customBrief : localisedText;
        } else {
            OnGetBriefText(out text);
        }
        return text;
	}
	
	public string GetResultText() {
        string text = string.Empty;
        // The custom success or fail text is chosen by _pIsAchieved. If the matching custom string
        // is empty, the subclass text is used even when the other custom string is set.
        if(_customResultSuccess != null && _customResultSuccess.Length > 0 && _pIsAchieved) {
            string localisedText = LocalisationFacade.Instance.GetString(_customResultSuccess);
            text = (localisedText == null) ? _customResultSuccess : localisedText;
        } else if(_customResultFail != null && _customResultFail.Length > 0 && !_pIsAchieved) {
            string localisedText = LocalisationFacade.Instance.GetString(_customResultFail);
            text = (localisedText == null) ? _customResultFail : localisedText;
        } else {
            OnGetResultText(out text);
        }
        return text;
	}
	
	public bool GetShareMessage(out string messageText) {
		messageText = string.Empty;
		
		// A custom share message makes the method return true whatever its localised text turns
		// out to be. Only the subclass path can return false, and it does so on null or empty
		// text.
		if(_customShareMessage != null && _customShareMessage.Length > 0) {
            string localisedText = LocalisationFacade.Instance.GetString(_customShareMessage);
            messageText = (localisedText == null) ? _customShareMessage : localisedText;
		}
		else {
			OnGetShareMesssage(out messageText);
			if(messageText == null || messageText == string.Empty) {
				return false;
			}
		}
		
        ShareMessageReplaceStandardTags(ref messageText, _missionDef);
		return true;
	}
	
	/// <summary>
	/// The player name tag is replaced only when the facade has valid user info; otherwise it stays
	/// in the text. The mission name has its spaces removed, so "Green Park" becomes "GreenPark".
	/// The app name comes from the build variable APP_NAME, with a built-in default.
	/// </summary>
	public static void ShareMessageReplaceStandardTags(ref string messageText, MissionDefinition missionDef) {
		if(Facades<FacebookFacade>.Instance != null && Facades<FacebookFacade>.Instance._pIsUserInfoValid) {
            messageText = messageText.Replace(SHARE_MESSAGE_PLAYER_NAME_TAG, Facades<FacebookFacade>.Instance._pUserName);
		}
		if(missionDef != null) {
            messageText = messageText.Replace(SHARE_MESSAGE_MISSION_NAME_TAG, missionDef._pMissionName.Replace(" ", string.Empty));
		}
		messageText = messageText.Replace(SHARE_MESSAGE_APP_NAME_TAG, AnvilBuildInfo.GetVar("APP_NAME", "Mower"));
	}
	
	public bool GetNavigationPos(out Vector3 navPos) {
		// Without the facade there is no vehicle position, so no navigation target is given.
		if(Facades<MowerFacade>.Instance == null) {
			navPos = Vector3.zero;
			return false;
		}
		return OnGetNavigationPos(Facades<MowerFacade>.Instance._pMowerPosition, Facades<MowerFacade>.Instance._pMowerVelocity, out navPos);
    }
    
    public bool ShowMessage() {
        EMessageType messageType = EMessageType.NO_MESSAGE;
        // A warning takes precedence over a support message. Support is only chosen once its timer
        // has run out.
        bool doShowWarning = this._pIsShowWarning && OnCheckWarning();

        if(doShowWarning) {
            messageType = EMessageType.WARNING;
        } else if(_pIsShowSupport && _supportTimer <= 0f) {
            messageType = EMessageType.SUPPORT;
        }

        // A request is skipped while one of the same type is still pending, but messageType stays
        // set, so the method still returns true.
        if(messageType != EMessageType.NO_MESSAGE && !IsWaitingForMessage(messageType)) {
            string messageText = string.Empty;
            if(messageType == EMessageType.WARNING && _customMessageWarning != null && _customMessageWarning.Length > 0) {
                string localisedText = LocalisationFacade.Instance.GetString(_customMessageWarning);
                messageText = (localisedText == null) ? _customMessageWarning : localisedText;
            } else if(messageType == EMessageType.SUPPORT && _customMessageSupport != null && _customMessageSupport.Length > 0) {
                string localisedText = LocalisationFacade.Instance.GetString(_customMessageSupport);
                messageText = (localisedText == null) ? _customMessageSupport : localisedText;
            } else {
                OnGetMessageText(messageType, out messageText);
            }

            if(messageText != null && messageText.Length > 0) {
                // Warnings from goals required for the win use WARNING1, and warnings from
                // optional goals use WARNING2. Support messages use the SUPPORT HUD type.
                Screen_HUD.EMessageType hudMessageType;
                if(messageType == EMessageType.WARNING) {
                    if (_pIsRequiredForWin) {
                        hudMessageType = Screen_HUD.EMessageType.WARNING1;
                    } else {
                        hudMessageType = Screen_HUD.EMessageType.WARNING2;
                    }
                } else {
                    hudMessageType = Screen_HUD.EMessageType.SUPPORT;
                }
                ShowMessageSafe(messageText, messageType, hudMessageType);
            } else {
                // Empty text means nothing was requested, so the method reports false.
                messageType = EMessageType.NO_MESSAGE;
            }
        }

        // True when a message was requested now or one of the same type is still pending.
        return messageType != EMessageType.NO_MESSAGE;
    }
    
    
    //////////////////////////////////////////////////////////////////
    // ITarget implementation //
    ////////////////////////////
    
    void ITarget.SetValue(IPath path, JsonData valueData) {
        // Unknown keys log a warning instead of failing the load.
        if(!SetConfigValue(path, valueData)) {
            Debug.LogWarning("Unhandled game config data: " + path._pFullPath);
        }
    }
    
    JsonData ITarget.GetValue(IPath path) {
        JsonData result = GetConfigValue(path);
        if(result == null) {
            Debug.LogWarning("Unhandled game config data: " + path._pFullPath);
        }
        return result;
    }
    
    void ITarget.SetArrayLength(IPath path, int length) {
        if(!SetConfigArrayLength(path, length)) {
            Debug.LogWarning("Unhandled game config data: " + path._pFullPath);
        }
    }
    
    int ITarget.GetArrayLength(IPath path) {
        int length = GetConfigArrayLength(path);
        // A negative length marks an unhandled path. It is reported and treated as 0.
        if(length < 0) {
            Debug.LogWarning("Unhandled game config data: " + path._pFullPath);
            length = 0;
        }
        return length;
    }
    
    void ITarget.BeginRead(IPath path) {
        BeginReadConfigData(path);
    }
    
    void ITarget.EndRead(IPath path) {
        EndReadConfigData(path);
    }
    
    ITarget ITarget.GetTarget(IPath path) {
        // Goals handle all their nested paths themselves, so every path targets this object.
        return this;
    }
    
    //////////////////////////////////////////////////////////////////
    // Protected methods //
    ///////////////////////
    
    protected virtual bool SetConfigValue(IPath path, JsonData valueData) {
        // Keys are matched on the full path. Subclasses override this, call the base, and handle
        // the single-element paths that the base leaves unhandled, which return false. result
        // becomes true as soon as a key matches, even if the value then fails to parse; a parse
        // failure only logs.
        bool result = false;
        switch(path._pFullPath) {
        case "goalId":
            ConfigData.ReadInt(valueData, value => _uid = value, msg => Debug.LogWarning("Failed to read goal id: " + msg));
            result = true;
            break;
        case "requiredForWin":
            ConfigData.ReadBool(valueData, value => _isRequiredForWin = value, msg => Debug.LogWarning("Failed to read goal 'required for win' setting: " + msg));
            result = true;
            break;
        case "requiredForEndAsap":
            ConfigData.ReadBool(valueData, value => _isRequiredForEndAsap = value, msg => Debug.LogWarning("Failed to read goal 'required for end ASAP' setting: " + msg));
            result = true;
            break;
        case "showBrief":
            ConfigData.ReadBool(valueData, value => _isShowBrief = value, msg => Debug.LogWarning("Failed to read goal 'show brief' setting: " + msg));
            result = true;
            break;
        case "showMessage":
        // Two keys alias the same field, as do "prompt" and "warningMessage" below. GetConfigValue
        // only writes back "showWarning" and "warningMessage".
        case "showWarning":
            ConfigData.ReadBool(valueData, value => _isShowMessage = value, msg => Debug.LogWarning("Failed to read goal 'show warning' setting: " + msg));
            result = true;
            break;
        case "showSupport":
            ConfigData.ReadBool(valueData, value => _isShowSupport = value, msg => Debug.LogWarning("Failed to read goal 'show support' setting: " + msg));
            result = true;
            break;
        case "showResult":
            ConfigData.ReadBool(valueData, value => _isShowResult = value, msg => Debug.LogWarning("Failed to read goal 'show result' setting: " + msg));
            result = true;
            break;
        case "brief":
            ConfigData.ReadString(valueData, value => _customBrief = value, msg => Debug.LogWarning("Failed to read goal brief: " + msg));
            result = true;
            break;
        case "prompt":
        case "warningMessage":
            ConfigData.ReadString(valueData, value => _customMessageWarning = value, msg => Debug.LogWarning("Failed to read goal warning message: " + msg));
            result = true;
            break;
        case "supportMessage":
            ConfigData.ReadString(valueData, value => _customMessageSupport = value, msg => Debug.LogWarning("Failed to read goal support message: " + msg));
            result = true;
            break;
        case "successMessage":
            ConfigData.ReadString(valueData, value => _customResultSuccess = value, msg => Debug.LogWarning("Failed to read goal success message: " + msg));
            result = true;
            break;
        case "failMessage":
            ConfigData.ReadString(valueData, value => _customResultFail = value, msg => Debug.LogWarning("Failed to read goal fail message: " + msg));
            result = true;
            break;
        case "shareMessage":
            ConfigData.ReadString(valueData, value => _customShareMessage = value, msg => Debug.LogWarning("Failed to read goal share message: " + msg));
            result = true;
            break;
        case "startTime":
            ConfigData.ReadFloat(valueData, value => _startTime = value, msg => Debug.LogWarning("Failed to read goal start time: " + msg));
            result = true;
            break;
        case "timeLimit":
            ConfigData.ReadFloat(valueData, value => _timeLimit = value, msg => Debug.LogWarning("Failed to read goal time limit: " + msg));
            result = true;
            break;
        case "triggerItem":
            ConfigData.ReadString(valueData, value => _triggerItemId = value, msg => Debug.LogWarning("Failed to read goal trigger item: " + msg));
            result = true;
            break;
        case "xpWorth":
            ConfigData.ReadInt(valueData, value => _xpWorth = value, msg => Debug.LogWarning("Failed to read goal XP worth: " + msg));
            result = true;
            break;
        case "pointsWorth":
            ConfigData.ReadInt(valueData, value => _pointsWorth = value, msg => Debug.LogWarning("Failed to read goal points worth: " + msg));
            result = true;
            break;
        case "guiIcon":
            ConfigData.ReadString(valueData, value => _guiIconId = value, msg => Debug.LogWarning("Failed to read gui icon id: " + msg));
            result = true;
            break;
        case "guiColour":
            // The colour is read from a hex string. GetConfigValue writes it back through
            // Utils.ColorToHex.
            ConfigData.ReadString(valueData, value => _guiColour = Utils.HexToColor(value), msg => Debug.LogWarning("Failed to read gui colour: " + msg));
            result = true;
            break;
        case "supportDelay":
            ConfigData.ReadFloat(valueData, value => _supportDelay = value, msg => Debug.LogWarning("Failed to read game support delay: " + msg));
            result = true;
            break;
        case "supportPeriod":
            ConfigData.ReadFloat(valueData, value => _supportPeriod = value, msg => Debug.LogWarning("Failed to read game support period: " + msg));
            result = true;
            break;
        default:
            // Unknown single-element paths are left for subclass overrides.
            if(path._pElements.Count == 1) {
                // Override me.
            } else {
                switch(path._pElements[0]) {
                case "dependencies":
                    // Expects exactly three path elements with an index on the second. The third
                    // element names the dependency field.
                    if(path._pElements.Count == 3 && path._pIndices[1].HasValue) {
                        int depIndex = path._pIndices[1].Value;
                        // The entry must already exist, created by BeginReadConfigData. Otherwise
                        // the value is dropped and false is returned.
                        if(_dependencies != null && depIndex >= 0 && depIndex < _dependencies.Count && _dependencies[depIndex] != null) {
                            switch(path._pElements[2]) {
                            case "goalId":
                                ConfigData.ReadInt(valueData, value => _dependencies[depIndex]._goalId = value, msg => Debug.LogWarning("Failed to read goal dependency goal id: " + msg));
                                result = true;
                                break;
                            case "type":
                                // An unrecognised type string leaves FINISH_TO_START, which is
                                // ParseDependencyType's fallback.
                                ConfigData.ReadString(valueData, value => ParseDependencyType(value, out _dependencies[depIndex]._type), msg => Debug.LogWarning("Failed to read goal dependency type: " + msg));
                                result = true;
                                break;
                            }
                        }
                    }
                    break;
                }
            }
            break;
        }
        return result;
    }
    
    protected virtual JsonData GetConfigValue(IPath path) {
        // Mirrors SetConfigValue for writing config out. It returns null for unhandled paths,
        // which ITarget.GetValue logs.
        JsonData valueData = null;
        switch(path._pFullPath) {
		case "goalId":
			valueData = new JsonData(_uid);
			break;
        case "requiredForWin":
			valueData = new JsonData(_isRequiredForWin);
			break;
        case "requiredForEndAsap":
			valueData = new JsonData(_isRequiredForEndAsap);
			break;
        case "showBrief":
			valueData = new JsonData(_isShowBrief);
			break;
        case "showWarning":
			valueData = new JsonData(_isShowMessage);
			break;
        case "showSupport":
			valueData = new JsonData(_isShowSupport);
			break;
        case "showResult":
			valueData = new JsonData(_isShowResult);
			break;
        case "brief":
			valueData = new JsonData(_customBrief);
			break;
        case "warningMessage":
			valueData = new JsonData(_customMessageWarning);
			break;
        case "supportMessage":
			valueData = new JsonData(_customMessageSupport);
			break;
        case "successMessage":
			valueData = new JsonData(_customResultSuccess);
			break;
        case "failMessage":
			valueData = new JsonData(_customResultFail);
			break;
        case "shareMessage":
			valueData = new JsonData(_customShareMessage);
			break;
        case "startTime":
			valueData = new JsonData(_startTime);
			break;
        case "timeLimit":
			valueData = new JsonData(_timeLimit);
			break;
        case "triggerItem":
			valueData = new JsonData(_triggerItemId);
			break;
        case "xpWorth":
			valueData = new JsonData(_xpWorth);
			break;
        case "pointsWorth":
			valueData = new JsonData(_pointsWorth);
			break;
        case "guiIcon":
			valueData = new JsonData(_guiIconId);
			break;
        case "guiColour":
			valueData = new JsonData(Utils.ColorToHex(_guiColour, true));
			break;
        case "supportDelay":
			valueData = new JsonData(_supportDelay);
			break;
        case "supportPeriod":
			valueData = new JsonData(_supportPeriod);
			break;
        default:
            if(path._pElements.Count == 1) {
                // Override me.
            } else {
                switch(path._pElements[0]) {
                case "dependencies":
                    if(path._pElements.Count == 3 && path._pIndices[1].HasValue) {
                        int depIndex = path._pIndices[1].Value;
                        if(_dependencies != null && depIndex >= 0 && depIndex < _dependencies.Count && _dependencies[depIndex] != null) {
                            switch(path._pElements[2]) {
                            case "goalId":
                                valueData = new JsonData(_dependencies[depIndex]._goalId);
                                break;
                            case "type":
                                valueData = new JsonData(DependencyTypeToString(_dependencies[depIndex]._type));
                                break;
                            }
                        }
                    }
                    break;
                }
            }
            break;
        }
        return valueData;
    }

    protected virtual bool SetConfigArrayLength(IPath path, int length) {
        bool result = false;
        switch(path._pFullPath) {
        case "dependencies":
            // Replaces any existing list with a list of nulls of the given length.
            // BeginReadConfigData fills each slot as that element starts being read.
            _dependencies = new List<Dependency>(length);
            for(int i = 0; i < length; i++) {
                _dependencies.Add(null);
            }
            result = true;
            break;
        }
        return result;
    }
    
    protected virtual int GetConfigArrayLength(IPath path) {
        // -1 marks the path as unhandled for ITarget.GetArrayLength.
        int result = -1;
        switch(path._pFullPath) {
        case "dependencies":
            result = (_dependencies != null) ? _dependencies.Count : 0;
            break;
        }
        return result;
    }
    
    protected virtual void BeginReadConfigData(IPath path) {
        // Creates a fresh Dependency when reading of an element begins, so the array length must
        // have been set first. Out-of-range indices only log a warning.
        if(path._pElements.Count == 2) {
            switch(path._pElements[0]) {
            case "dependencies":
                if(path._pIndices[1].HasValue) {
                    int index = path._pIndices[1].Value;
                    if(_dependencies != null && index >= 0 && index < _dependencies.Count) {
                        _dependencies[index] = new Dependency();
                    } else {
                        Debug.LogWarning(_pLogTag + "Dependency index " + index + " out of range");
                    }
                }
                break;
            }
        }
    }

    protected virtual void EndReadConfigData(IPath path) {
    }
    
    protected virtual void OnPostConfig() {
        // The trigger lookup is skipped when the mission definition reports _pIsOutOfContext. The
        // icon lookup requires ExposedResources to exist.
        if(_triggerItemId != null && _triggerItemId.Length > 0 && !_pMissionDef._pIsOutOfContext) {
            _triggerItem = FindObject<CollectableItem>(_triggerItemId);
        }

        if(_guiIconId != null && _guiIconId.Length > 0 && ExposedResources._pInstance != null) {
            _guiIconName = ExposedResources._pInstance.FindResourceName(_guiIconId);
            if(_guiIconName == null || _guiIconName.Length == 0) {
                Debug.LogWarning(_pLogTag + "Failed to find gui icon resource '" + _guiIconId + "'");
            }
        }
    }

    protected T FindObject<T> (string objectGroupId, System.Predicate<T> filter = null) where T : Component {
		// Returns the first match in the object group, or null when there is none. Extra matches
		// only log a warning, and the first one is still returned.
		List<T> resultList = new List<T>();
		FindObjects<T>(resultList, objectGroupId, filter);
		if(resultList.Count == 0) {
			return null;
		} else {
            if(resultList.Count  > 1) {
                Debug.LogWarning(_pLogTag + "Expected 1 object, found " + resultList.Count);
            }
            if(resultList[0] == null) {
                Debug.LogWarning(_pLogTag + "Found null object");
            }
			return resultList[0];
		}
    }
    
    protected void FindObjects<T> (List<T> outObjects, string objectGroupId, System.Predicate<T> filter = null) where T : Component {
		if(outObjects == null) {
			return;
		}
		
		// An empty id yields no objects, while a null id is passed on to the manager unchanged.
		if(objectGroupId != null && objectGroupId.Length == 0) {
			return;
		}
		
		if(MissionManager._pInstance == null) {
            Debug.LogWarning(_pLogTag + "No MissionManager instance, so can't resolve object groups");
			return;
		}

		MissionManager._pInstance.GetObjectGroupComponents<T>(outObjects, objectGroupId, filter);
    }
    
    /// <summary>
    /// Linear scan by squared distance, which gives the same order as true distance without a
    /// square root. Null and excluded objects are skipped, ties keep the earlier object, and the
    /// result is null if nothing qualifies. For example, objects 3 and 4 units away give 9 and 16,
    /// so the first is chosen.
    /// </summary>
    protected T FindClosestObject<T> (IEnumerable<T> objList, Vector3 toPos, System.Func<T, bool> isIncludedCallback = null) where T : Component {
		if(objList == null) {
			return null;
		}
		
		T closestObject = null;
		float closestDistSqr = 0f;
		float thisDistSqr;
		foreach(T thisObj in objList) {
			if(thisObj == null) {
				continue;
			}
			
			if(isIncludedCallback != null && !isIncludedCallback(thisObj)) {
				continue;
			}
			
			thisDistSqr = (thisObj.transform.position - toPos).sqrMagnitude;
			// The null check seeds the search with the first qualifying object instead of an
			// initial maximum distance.
			if(closestObject == null || thisDistSqr < closestDistSqr) {
				closestObject = thisObj;
				closestDistSqr = thisDistSqr;
			}
		}
		
		return closestObject;
    }
    

    //////////////////////////////////////////////////////////////////
    // Protected virtual methods //
    ///////////////////////////////
    
    protected abstract void OnCreateGoal();
    /// <summary>
    /// Hook order from this class: OnPrepareGoal on each activation, then on each active frame
    /// OnUpdateGoal followed by OnCheckAchieved and OnCheckProgress, and OnCleanUpGoal during
    /// clean-up.
    /// </summary>
    protected abstract void OnPrepareGoal();
    protected abstract void OnUpdateGoal(float dt);
    protected abstract float OnCheckProgress();
    protected abstract bool OnCheckAchieved();
    protected abstract bool OnCheckAchievable();
    protected abstract void OnCleanUpGoal();
    protected abstract void OnGetTitleText(out string text);
    protected abstract void OnGetBriefText(out string text);
    protected abstract void OnGetMessageText(EMessageType type, out string text);
    protected abstract void OnGetResultText(out string text);
    protected abstract void OnGetShareMesssage(out string text);
    protected abstract bool OnGetNavigationPos(Vector3 mowerPos, Vector3 mowerVel, out Vector3 navPos);
    protected abstract bool OnCheckWarning();
	protected abstract void OnMessageShown();
    protected abstract void OnUpdateProgressionStats();
    
    //////////////////////////////////////////////////////////////////
    // Private methods - types //
    /////////////////////////////
    
    [System.Serializable]
    private class Dependency {
        /// <summary>
        /// FINISH_TO_START needs the other goal achieved before this one starts. FINISH_TO_FINISH
        /// needs it achieved before this one counts as achieved. START_TO_START needs it active for
        /// this one to start. START_TO_FINISH needs it active for this one to finish.
        /// </summary>
        public enum EType {
            FINISH_TO_START,
            FINISH_TO_FINISH,
            START_TO_START,
            START_TO_FINISH
        }

        /// <summary>
        /// _goalId comes from config and defaults to -1. InitDependencies resolves it into _goal,
        /// and CheckDependencies ignores entries whose _goal is null.
        /// </summary>
        public int _goalId;
        public MissionGoal _goal;
        public EType _type;

        public Dependency() {
            _goalId = -1;
            _goal = null;
            _type = EType.FINISH_TO_START;
        }
    }
    
	/// <summary>
	/// Goal-level message kinds. ShowMessage maps them to Screen_HUD message types.
	/// </summary>
	protected enum EMessageType {
		NO_MESSAGE,
		SUPPORT,
		WARNING,
	}
	
    //////////////////////////////////////////////////////////////////
    // Private methods //
    /////////////////////

    private void PrepareGoal() {
        // Runs on every activation. The message slot is registered once and its id is kept for
        // later activations; with messages disabled the id is reset to -1.
        if(_pIsShowMessage) {
            if(_messageId < 0) {
                _messageId = _pSession.RegisterMessage(string.Empty, _OnMessageShown);
            }
            // With delay 0 and period 10, the first support message can come anywhere from 0 to 10
            // seconds. A delay of 5 gives exactly 5 seconds.
            _supportTimer = _supportDelay > 0f ? _supportDelay : Random.Range(0f, _supportPeriod);
        } else {
            _messageId = -1;
        }
        OnPrepareGoal();
    }
    
    private void ShowMessageSafe(string messageText, EMessageType messageType, Screen_HUD.EMessageType hudMessageType) {
		// The wait is recorded before calling the session. If the session rejects the request, the
		// wait is cleared so the same type can be requested again at once.
		_waitingForMessageType = messageType;
		_waitingForMessageTimer = WAITING_FOR_MESSAGE_TIME_MAX;
		if(!_pSession.ShowMessage(_messageId, messageText, hudMessageType)) {
			StopWaitingForMessage();
		}
	}
	
	private void UpdateWaitingForMessage(float dt) {
		if(_waitingForMessageType == EMessageType.NO_MESSAGE) {
			return;
		}
		
		// Expiry after WAITING_FOR_MESSAGE_TIME_MAX lets the same type be requested again, even if
		// the shown callback never arrives.
		if(_waitingForMessageTimer > 0f) {
			_waitingForMessageTimer -= dt;
		} else {
			StopWaitingForMessage();
		}
	}
	
	private bool IsWaitingForMessage(EMessageType messageType) {
		// Only a request of the same type is blocked. A request of the other type overwrites the
		// pending type.
		return _waitingForMessageTimer > 0f && _waitingForMessageType == messageType;
	}
	
	private void StopWaitingForMessage() {
		_waitingForMessageType = EMessageType.NO_MESSAGE;
		_waitingForMessageTimer = 0f;
    }
    
    /// <summary>
    /// Callback registered with the session in PrepareGoal. It clears the wait, restarts the
    /// support period and notifies the subclass.
    /// </summary>
    private void _OnMessageShown() {
		StopWaitingForMessage();
		_supportTimer = _supportPeriod;
		OnMessageShown();
	}
	
    private void ActivateGoal(bool isDuringGameplay) {
        // PrepareGoal runs before _isActive is set, so OnPrepareGoal still sees the goal as
        // inactive.
        if(_isActive) {
            return;
        }
        
        PrepareGoal();
        
        _isActive = true;
        _isAttempted = true;
        
        if(_pIsTimedGoal) {
            // The countdown restarts from the full limit on every activation.
            _timer = _timeLimit;
        }
        
        // Only show the initial goal message to the user if the game has begun.
        if(isDuringGameplay) {
            if(_isShowBrief) {
                string text = GetBriefText();
                // The brief is sent as a WARNING request, so it also blocks warning requests while
                // it is pending.
                ShowMessageSafe(text, EMessageType.WARNING, Screen_HUD.EMessageType.WARNING1);
            }
            GameplayEvents._pMissionGoalActivated.OnEvent(this);
        }
    }
    
    private void DeactivateGoal(bool isDuringGameplay, bool isShowMessage) {
        // The result message is only shown when both the goal and the caller allow it.
        // UpdateTimedGoal passes false for achieved goals because CheckAchieved has already shown
        // their result.
        if(!_isActive) {
            return;
        }
        
        _isActive = false;
        
        if(isDuringGameplay) {
            if(_isShowResult && isShowMessage) {
                _pSession.ShowMessage(_messageId, GetResultText(), Screen_HUD.EMessageType.RESULT);
            }
            GameplayEvents._pMissionGoalDeactivated.OnEvent(this);
        }
        
        this._pIsWantNavigation = false;
        CleanUpGoal();
    }
    
    private void CheckAchieved() {
        // Achievement needs both OnCheckAchieved and the finish-side dependencies. The value is
        // recomputed on every call while the goal is active. The result message, stats update and
        // event fire only on the transition from not achieved to achieved.
        if(!_isActive) {
            return;
        }
            
        bool wasAchieved = _isAchieved;
        
        _isAchieved = OnCheckAchieved();
        _currProgress = OnCheckProgress();

        if(_isAchieved) {
            bool canStart, canFinish;
            CheckDependencies(out canStart, out canFinish);
            _isAchieved = canFinish;
        }

        if(_isAchieved && !wasAchieved) {
            if(_isShowResult) {
                _pSession.ShowMessage(_messageId, GetResultText(), Screen_HUD.EMessageType.RESULT);
            }
            OnUpdateProgressionStats();
            GameplayEvents._pMissionGoalAcheived.OnEvent(this);
        }
    }

    private void InitDependencies() {
        // Each non-null entry gets its goal looked up by id from the parent mission.
        if(_dependencies == null) {
            return;
        }

        for(int i = 0; i < _dependencies.Count; i++) {
            if(_dependencies[i] == null) {
                continue;
            }
            _dependencies[i]._goal = _missionDef.FindGoal(_dependencies[i]._goalId);
        }
    }

    private static bool ParseDependencyType(string typeStr, out Dependency.EType type) {
        // Matching ignores case, so "start_to_finish" gives START_TO_FINISH. Unknown text gives
        // FINISH_TO_START and returns false.
        string upperStr = typeStr.ToUpper();
        if(upperStr == "FINISH_TO_START") {
            type = Dependency.EType.FINISH_TO_START;
            return true;
        } else if(upperStr == "FINISH_TO_FINISH") {
            type = Dependency.EType.FINISH_TO_FINISH;
            return true;
        } else if(upperStr == "START_TO_START") {
            type = Dependency.EType.START_TO_START;
            return true;
        } else if(upperStr == "START_TO_FINISH") {
            type = Dependency.EType.START_TO_FINISH;
            return true;
        } else {
            type = Dependency.EType.FINISH_TO_START;
            return false;
        }
    }
    
    private static string DependencyTypeToString(Dependency.EType type) {
        switch(type) {
        case Dependency.EType.FINISH_TO_START:
            return "FINISH_TO_START";
        case Dependency.EType.FINISH_TO_FINISH:
            return "FINISH_TO_FINISH";
        case Dependency.EType.START_TO_START:
            return "START_TO_START";
        case Dependency.EType.START_TO_FINISH:
            return "START_TO_FINISH";
        default:
            return string.Empty;
        }
    }

    private void CheckDependencies(out bool canStart, out bool canFinish) {
        // The start is blocked by a pending start time, or by a time limit larger than the
        // session's remaining time. For example, a 60-second limit with 45 seconds left blocks the
        // start.
        canFinish = canStart = true;
        if(_pIsDelayedGoal && _pSession._pTimeElapsed < _startTime) {
            canStart = false;
        } else if(_pIsTimedGoal && _timeLimit > _pSession._pTimeRemaining) {
            canStart = false;
        }
        // An inactive goal that cannot start cannot finish either. An active goal keeps its finish
        // ability even when the start conditions lapse.
        if(!_isActive && !canStart) {
            canFinish = false;
        }

        if(_dependencies == null || _dependencies.Count == 0) {
            return;
        }

        // All dependencies must allow an action. The loop stops early once both the start and the
        // finish are blocked.
        for(int i = 0; i < _dependencies.Count && (canStart || canFinish); i++) {
            if(_dependencies[i] == null) {
                continue;
            }
            if(_dependencies[i]._goal == null) {
                continue;
            }
            if(_dependencies[i]._type == Dependency.EType.FINISH_TO_START && !_dependencies[i]._goal._pIsAchieved) {
                canStart = false;
            } else if(_dependencies[i]._type == Dependency.EType.FINISH_TO_FINISH && !_dependencies[i]._goal._pIsAchieved) {
                canFinish = false;
            } else if(_dependencies[i]._type == Dependency.EType.START_TO_START && !_dependencies[i]._goal._pIsActive) {
                canStart = false;
            } else if(_dependencies[i]._type == Dependency.EType.START_TO_FINISH && !_dependencies[i]._goal._pIsActive) {
                canFinish = false;
            }
        }
    }

    /// <summary>
    /// Only runs while the goal is active and the session is playing. An achieved goal is
    /// deactivated without a result message; expiry deactivates with one, and GetResultText then
    /// picks the fail text. For example, a timer of 0.01 with dt 0.02 drops to -0.01 and
    /// deactivates.
    /// </summary>
    private void UpdateTimedGoal(float dt) {
        if(!_isActive) {
            return;
        }
		if(!_pSession._pIsPlaying) {
			return;
		}

        if(_isAchieved) {
            DeactivateGoal(true, false);
            return;
        }
        // A timer already at zero or below is left alone and not decremented further.
        if(_timer <= 0f) {
            return;
        }
        
        _timer -= dt;
        if(_timer <= 0f) {
            DeactivateGoal(true, true);
        }
    }
}
