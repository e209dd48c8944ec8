/*
 * Makes the mower reach a configured checkpoint; the goal is met as soon as the checkpoint reports
 * a hit. Each update estimates how long the drive to it would take at the mower's top speed and
 * raises a warning when that no longer fits in the remaining time minus a configurable margin.
 * Once the warning message has been shown, the goal asks for navigation toward the checkpoint.
 * OnPostConfig resolves the checkpoint from its id. Without a checkpoint, the goal cannot be
 * achieved and gives no navigation position.
 */
using UnityEngine;

public class MissionGoal_Exit : MissionGoal
{
    // serialize
    [SerializeField]
    private string _exitPointId;
    [SerializeField]
    private MowerCheckpoint _exitPoint;
    /// <summary>
    /// Multiplier applied to the straight-line distance before it is turned into a drive time;
    /// defaults to 1.
    /// </summary>
    [SerializeField]
    private float _exitDistanceScale;
    /// <summary>
    /// Seconds taken off the remaining time before comparing, so the warning fires that much
    /// earlier; defaults to 0.
    /// </summary>
    [SerializeField]
    private float _exitWarningTime;

    // runtime
    private bool _isWantWarning;
    /// <summary>
    /// Set by OnMessageShown and only cleared again by OnPrepareGoal.
    /// </summary>
    private bool _isMessageShown;

    public override EMissionGoal _pType { get { return EMissionGoal.Exit; } }

    protected override void
    OnPrepareGoal()
    {
        if (_exitPoint != null)
        {
            _exitPoint.gameObject.SetActive(true);
            _exitPoint.Reset();
            // The flags are only reset when a checkpoint exists.
            _isWantWarning = false;
            _isMessageShown = false;
        }
    }

    protected override void
    OnUpdateGoal(
        float dt)
    {
        UpdateWarning(dt);
        // Navigation is requested only after the warning has been displayed at least once.
        _pIsWantNavigation = _isMessageShown;
    }

    protected override float
    OnCheckProgress()
    {
        // Progress is all or nothing: 0 until the checkpoint is hit, then 1.
        return OnCheckAchieved() ? 1f : 0f;
    }

    protected override bool
    OnCheckAchieved()
    {
        return _exitPoint != null &&
               _exitPoint.IsHit;
    }

    protected override bool
    OnCheckAchievable()
    {
        return true;
    }

    protected override void
    OnCleanUpGoal()
    {
        if (_exitPoint != null)
        {
            // The checkpoint is hidden once the goal ends, and OnPrepareGoal shows it again.
            _exitPoint.gameObject.SetActive(false);
        }
    }

    protected override void
    OnGetTitleText(
        out string text)
    {
        text = LocalisationFacade.Instance.GetString("Goals.DefaultExitTitle");
    }

    protected override void
    OnGetBriefText(
        out string text)
    {
        text = LocalisationFacade.Instance.GetString("Goals.DefaultExitBrief");
    }

    protected override void
    OnGetResultText(
        out string text)
    {
        // goal is achieved so show success text
        if (_pIsAchieved)
        {
            text = LocalisationFacade.Instance.GetString("Goals.DefaultExitAchieved");
        }
        else
        {
            text = LocalisationFacade.Instance.GetString("Goals.DefaultExitFailed");
        }
    }

    protected override void
    OnGetShareMesssage(
        out string text)
    {
        text = null;
    }

    protected override bool
    OnGetNavigationPos(
        Vector3 mowerPos,
        Vector3 mowerVel,
        out Vector3 navPos)
    {
        if (_exitPoint != null)
        {
            navPos = _exitPoint.transform.position;
            return true;
        }
        navPos = Vector3.zero;
        return false;
    }

    protected override void
    OnGetMessageText(
        EMessageType type,
        out string text)
    {
        if (type == EMessageType.WARNING)
        {
            text = LocalisationFacade.Instance.GetString("Goals.DefaultExitMessage");
        }
        else
        {
            // Non-warning message types get an empty string.
            text = string.Empty;
        }
    }

    protected override bool
    OnCheckWarning()
    {
        return _isWantWarning;
    }

    protected override void
    OnMessageShown()
    {
        _isMessageShown = true;
    }

    protected override void
    OnUpdateProgressionStats()
    {
    }

    /*
     * [G] Setters and Getters
     */
    protected override bool
    SetConfigValue(
        ConfigData.IPath path,
        LitJson.JsonData valueData)
    {
        bool setValue = true;
        switch (path._pFullPath)
        {
        case "exitPoint":
            ConfigData.ReadString(
                valueData,
                (string value) => { _exitPointId = value; },
                (string msg) => { Debug.LogWarning("Failed to read game exit point: " + msg); });
            break;

        case "exitDistanceScale":
            ConfigData.ReadFloat(
                valueData,
                (float value) => { _exitDistanceScale = value; },
                (string msg) => { Debug.LogWarning("Failed to read game exit distance scale: " + msg); });
            break;

        case "exitWarningTime":
            ConfigData.ReadFloat(
                valueData,
                (float value) => { _exitWarningTime = value; },
                (string msg) => { Debug.LogWarning("Failed to read game exit warning time: " + msg); });
            break;

        default:
            setValue = false;
            break;
        }
        if (!setValue)
        {
            setValue = base.SetConfigValue(path, valueData);
        }
        return setValue;
    }

    protected override LitJson.JsonData
    GetConfigValue(
        ConfigData.IPath path)
    {
        LitJson.JsonData jsonData = null;
        switch (path._pFullPath)
        {
        case "exitPoint":
            jsonData = new LitJson.JsonData(_exitPointId);
            break;

        case "exitDistanceScale":
            jsonData = new LitJson.JsonData(_exitDistanceScale);
            break;

        case "exitWarningTime":
            jsonData = new LitJson.JsonData(_exitWarningTime);
            break;

        default:
            break;
        }
        if (jsonData == null)
        {
            jsonData = base.GetConfigValue(path);
        }
        return jsonData;
    }

    protected override void
    OnPostConfig()
    {
        base.OnPostConfig();

        if (_exitPointId != null &&
            _exitPointId.Length > 0 &&
            !_pMissionDef._pIsOutOfContext)
        {
            // No filter is passed, so the checkpoint is not restricted to the mission's local
            // area.
            _exitPoint = FindObject<MowerCheckpoint>(_exitPointId, null);
        }
    }

    /*
     * [G] Internal
     */
    protected override void
    OnCreateGoal()
    {
        _exitPointId = null;
        _exitDistanceScale = 1f;
        _exitWarningTime = 0f;
    }

    private void
    UpdateWarning(
        float dt)
    {
        if (_exitPoint == null)
        {
            return;
        }

        // check if expected drive time to reach goal exit is greater than remaining time
        if (Facades<MowerFacade>.Instance == null)
        {
            return;
        }

        // With scale 1.5 and a 40 unit gap the distance is 60; at a top speed of 10 that is 6
        // seconds. With 20 seconds left and a 15 second margin, only 5 remain, so the goal wants a
        // warning.
        float distance = _exitDistanceScale * (_exitPoint.transform.position - Facades<MowerFacade>.Instance._pMowerPosition).magnitude;
        float dist_time = distance / Facades<MowerFacade>.Instance._pMowerMaxSpeed;
        float time = _pTimeRemaining - _exitWarningTime;
        _isWantWarning = dist_time > time;
    }
}
