/*
 * Defines a mission goal that succeeds when the session finishes with at least a configured amount
 * of time still remaining. The "target" config key sets that threshold. Success, achievability and
 * the result texts all compare the session's remaining time against it. Progress is
 * all-or-nothing, and the goal raises no warnings, messages or progression stats.
 */
using UnityEngine;
using EnumUtils;
using static ConfigData;
using LitJson;

public class MissionGoal_Time : MissionGoal
{
    [SerializeField]
    private float _timeRemainingTarget;

    public MissionGoal_Time()
	{}

    public float _pTimeRemainingTarget
    {
        get { return _timeRemainingTarget; }
    }

    public override EMissionGoal _pType
    {
        get { return EMissionGoal.Time; }
    }

    protected override void
    OnPrepareGoal()
    {}

    protected override void
    OnUpdateGoal(float dt)
    {}

    protected override float
    OnCheckProgress()
    {
        // Progress goes from 0 to 1 only when the goal is achieved, which needs a finished
        // session.
        return OnCheckAchieved()? 1 : 0;
    }

    protected override bool
    OnCheckAchieved()
    {
        // The session must be finished, so a high remaining time mid-session does not count yet;
        // e.g. with target 30, having 45 seconds left at the end succeeds.
        return _pSession != null && _pSession._pIsFinished && _pSession._pTimeRemaining >= _timeRemainingTarget;
    }

    protected override bool
    OnCheckAchievable()
    {
        // Unlike OnCheckAchieved this ignores whether the session has finished, so it stays true
        // until remaining time drops below the target.
        return _pSession._pTimeRemaining >= _timeRemainingTarget;
    }

    protected override void
    OnCleanUpGoal()
    {}

    protected override void
    OnGetTitleText(out string text)
    {
        text = LocalisationFacade.Instance.GetString("Goals.DefaultTimeTitle");
    }

    protected override void
    OnGetBriefText(out string text)
    {
        text = LocalisationFacade.Instance.GetString("Goals.DefaultTimeBrief");
        string time = _timeRemainingTarget.ToString("F0");
        text = text.Replace("[TIME]", time);
    }

    protected override void
    OnGetResultText(out string text)
    {
        // There are three outcomes. An achieved goal reports the remaining time. A failure with
        // time left reports it as a partial fail, e.g. 20s left against a 30s target. No time left
        // gives the full-fail text, which has no placeholder.
        float timeRemaining = _pSession._pTimeRemaining;
        if (_pIsAchieved) {
            text = LocalisationFacade.Instance.GetString("Goals.DefaultTimeAchieved");
            // F0 rounds to whole seconds, so 44.6 shows as 45.
            string time = timeRemaining.ToString("F0");
            text = text.Replace("[TIME]", time);
        } else if (timeRemaining > 0) {
            text = LocalisationFacade.Instance.GetString("Goals.DefaultTimePartialFail");
            string time = timeRemaining.ToString("F0");
            text = text.Replace("[TIME]", time);
        } else {
            text = LocalisationFacade.Instance.GetString("Goals.DefaultTimeFullFail");
        }
    }

    protected override void
    OnGetShareMesssage(out string text)
    {
        // The share message reports the remaining time rather than the target, and is null when
        // the goal was not achieved.
        float timeRemaining = _pSession._pTimeRemaining;
        if (_pIsAchieved) {
            text = LocalisationFacade.Instance.GetString("Share.Message.TimeGoal");
            string time = timeRemaining.ToString("F0");
            text = text.Replace("[TIME]", time);
        } else {
            text = null;
        }
    }

    protected override bool
    OnGetNavigationPos(Vector3 mowerPos, Vector3 mowerVel, out Vector3 navPos)
    {
        navPos = Vector3.zero;
        return false;
    }

    protected override void
    OnGetMessageText(EMessageType type, out string text)
    {
        text = string.Empty;
    }

    protected override bool
    OnCheckWarning()
    {
        return false;
    }

    protected override void
    OnMessageShown()
    {}

    protected override void
    OnUpdateProgressionStats()
    {
    }

    protected override bool
    SetConfigValue(IPath path, JsonData valueData)
    {
        bool found = true;
        // Only "target" is handled here, and found stays true for it whatever ReadFloat reports;
        // any other key defers to the base class.
        switch (path._pFullPath) {
            case "target":
                ConfigData.ReadFloat(valueData, value => _timeRemainingTarget = value,
                                     msg => Debug.LogWarning("Failed to read time-remaining target: " + msg));
                break;
            default:
                found = false;
                break;
        }

        if (!found) {
            found = base.SetConfigValue(path, valueData);
        }
        
        return found;
    }

    protected override JsonData
    GetConfigValue(IPath path)
    {
        JsonData valueData = null;

        switch (path._pFullPath) {
            case "target":
                valueData = new JsonData(_timeRemainingTarget);
                break;
            default:
                break;
        }

        // Keys not handled here are delegated to the base class.
        if (valueData == null) {
            valueData = base.GetConfigValue(path);
        }

        return valueData;
    }

    protected override void
    OnCreateGoal()
    {}
}
