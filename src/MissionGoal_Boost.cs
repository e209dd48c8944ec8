/*
 * Tracks whether the player triggers one configured boost during a mission goal. The config key
 * "type" is read into a string id, and OnPostConfig turns that id into the boost enum.
 * OnPrepareGoal zeroes the use counter and subscribes to the boost-triggered event. Each matching
 * trigger increments the counter, and the goal counts as achieved once the counter is above zero.
 * OnCleanUpGoal removes the subscription, so it must follow every prepare. The text methods fill
 * localised templates by swapping the "[BOOST]" token for the boost's localised name.
 */
using UnityEngine;
using static ConfigData;
using GameDefines;


public class MissionGoal_Boost : MissionGoal
{
    //-------------------------------------------------------------------------
    // Config params

    [SerializeField] string _boostTypeId;
    /// <summary>
    /// OnPostConfig overwrites this only when _boostTypeId is non-empty; otherwise the serialized
    /// value stays.
    /// </summary>
    [SerializeField] GameDefines.EBoostType _boostType;

    //-------------------------------------------------------------------------
    // Run-time params

    int _useCount;


    //-------------------------------------------------------------------------


    public GameDefines.EBoostType _pBoostType { get { return _boostType; } }
    /// <summary>
    /// One matching trigger is enough, so a count of 1 and a count of 3 both achieve the goal.
    /// </summary>
    bool _pIsAchievedUseBoost { get { return _useCount > 0; } }

    //-------------------------------------------------------------------------
    // MissionGoal overrides

    public override EMissionGoal _pType { get { return EMissionGoal.Boost; } }

    protected override void OnPrepareGoal()
    {
        // The counter is zeroed so that uses from an earlier run are not counted again.
        _useCount = 0;

      // The handler is added once per prepare and removed in OnCleanUpGoal.
      GameplayEvents._pBoostTriggered._pCallbacks += OnBoostTriggered;
    }

    protected override void OnUpdateGoal(float dt)
    {

    }

    protected override float OnCheckProgress()
    {
        // Progress is all-or-nothing: 0 until the first matching use, then 1.
        return OnCheckAchieved() ? 1f : 0f;
    }

    protected override bool OnCheckAchieved()
    {
        return _pIsAchievedUseBoost;
    }

    /// <summary>
    /// For example, if only the right-hand slot holds the configured boost, the goal is still
    /// achievable.
    /// </summary>
    protected override bool OnCheckAchievable()
    {
        // we need the mission boost to be in the list
        return (GameDefines.GlobalDefines._pBoostLeft == _boostType || GameDefines.GlobalDefines._pBoostRight == _boostType ||
            GameDefines.GlobalDefines._pBoostRight2 == _boostType);
    }

    protected override void OnCleanUpGoal()
    {
        // After this, triggers no longer reach the counter, so the achieved state stays as it was.
        GameplayEvents._pBoostTriggered._pCallbacks -= OnBoostTriggered;
      
    }

    protected override void OnGetTitleText(out string text)
    {
        text = LocalisationFacade.Instance.GetString("Goals.DefaultBoostTitle");
    }

    protected override void OnGetBriefText(out string text)
    {
        // we only have one boost at a time for this mission goal
        string boostDisplayName;
        boostDisplayName = GameDefines.GlobalDefines.GetLocalisedBoostName(_boostType);
        string brief = LocalisationFacade.Instance.GetString("Goals.DefaultBoostBrief");
        // string.Replace leaves the template unchanged if it has no "[BOOST]" token.
        brief = brief.Replace("[BOOST]", boostDisplayName);

        text = brief;
    }

    protected override void OnGetResultText(out string text)
    {
        string boostDisplayName = GameDefines.GlobalDefines.GetLocalisedBoostName(_boostType);

        // This branches on the base achieved flag rather than reading _useCount directly.
        if (_pIsAchieved)
        {
            string resultText = LocalisationFacade.Instance.GetString("Goals.DefaultBoostAchieved");
            resultText = resultText.Replace("[BOOST]", boostDisplayName);
            text = resultText;
        }
        else
        {
            string resultText = LocalisationFacade.Instance.GetString("Goals.DefaultBoostFailed");
            resultText = resultText.Replace("[BOOST]", boostDisplayName);
            text = resultText;
        }
    }

    protected override void OnGetShareMesssage(out string text)
    {
        //share text has to contain goal as at least a keyword otherwise liverty checker will not allow
        if (_pIsAchieved)
        {
            string resultText = LocalisationFacade.Instance.GetString("Share.Message.BoostGoal");
            // displaying boost sentence instead of short word
            string boostDisplayName = GameDefines.GlobalDefines.GetLocalisedBoostName(_boostType);
            resultText = resultText.Replace("[BOOST]", boostDisplayName);
            text = resultText;
        }
        else
        {
            // A null share text is returned whenever the goal was not achieved.
            text = null;
        }
    }

    protected override bool OnGetNavigationPos(Vector3 mowerPos, Vector3 mowerVel, out Vector3 navPos)
    {
        // This goal has no world position to steer toward, so it returns false with a zero vector.
        navPos = Vector3.zero;
        return false;
    }

    protected override void OnGetMessageText(MissionGoal.EMessageType type, out string text)
    {
        string boostDisplayName = GameDefines.GlobalDefines.GetLocalisedBoostName(_boostType);
        // The same message is built for every message type.
        string message = LocalisationFacade.Instance.GetString("Goals.DefaultBoostMessage");
        message = message.Replace("[BOOST]", boostDisplayName);

        text = message;
    }

    protected override bool OnCheckWarning()
    {
        // This goal never raises a warning.
        return false;
    }

    protected override void OnMessageShown()
    {
       
    }

    protected override void OnUpdateProgressionStats()
    {
        playerProgressionFacade progress = playerProgressionFacade.Instance;

        if (progress == null)
        {
            // Without a progression facade, nothing is recorded.
            return;
        }

        progress.setBoost(_pIsAchieved,_pUid,_pIsTimedGoal,_pGoalTimer);
        
    }

    protected override bool SetConfigValue(IPath path, LitJson.JsonData valueData)
    {
        bool assigned = true;

        // Only "type" is handled here; every other path falls through to the base class.
        switch (path._pFullPath)
        {
            case "type":
                ReadString(valueData, value => { _boostTypeId = value; },
                    msg => { Debug.LogWarning("Failed to read goal boost type: " + msg); });
                break;
            default:
                assigned = false;
                break;
        }

        if (!assigned)
        {
            assigned = base.SetConfigValue(path, valueData);
        }

        return assigned;
    }

    protected override LitJson.JsonData GetConfigValue(IPath path)
    {
        LitJson.JsonData valueData = null;

        switch (path._pFullPath)
        {
            case "type":
                // The raw string id is returned rather than the enum, so reading back gives the
                // same value that was configured.
                valueData = new LitJson.JsonData(_boostTypeId);
                break;
            default:
                break;
        }

        if (valueData == null)
        {
            valueData = base.GetConfigValue(path);
        }

        return valueData;
    }


    protected override void OnPostConfig()
    {
        // The base post-config runs first, and then the id is converted.
        base.OnPostConfig();

        // do string->enum conversion
        if ( _boostTypeId != null && _boostTypeId.Length > 0)
        {
            _boostType = GlobalDefines.GetBoostTypeFromString(_boostTypeId);
        }

    }

    public string getBoostType()
    {
        // This returns the enum's name, not the configured id string.
        return _boostType.ToString();
    }

    public EBoostType getBoostTypeNumber()
    {
        return _boostType;
    }

    //-------------------------------------------------------------------------
    // MissionGoal->IMissionItem

    protected override void OnCreateGoal()
    {

    }

    void OnBoostTriggered(EBoostType boostType, bool wasCoolingDown,bool isUseCurrency)
    {
        // Only the boost type is compared; the cooldown and currency flags do not affect counting.
        if (boostType == _boostType)
        {
            _useCount++;
        }
    }
}
