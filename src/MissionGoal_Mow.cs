/*
 * Requires the player to collect a set percentage of the session's collectable grass. Progress and
 * achievement read the session's collected percentage directly. Each update samples how fast that
 * percentage grows, so OnCheckWarning can warn when the current pace will not reach the target in
 * the time left, or when collecting has stopped.
 */
using UnityEngine;

public class MissionGoal_Mow : MissionGoal
{
    // serialize
    [SerializeField]
    private float _grassCollectedTarget;

    // runtime
    private float _collectionRate;
    /// <summary>
    /// Set when a new sample is taken and cleared by OnCheckWarning, so each sample is judged once.
    /// </summary>
    private bool _isCollectionRateDirty;
    private float _samplePeriod = 10f;
    private float _sampleTimer;
    /// <summary>
    /// Collected percentage at the start of the current window; it begins at 0, so the first sample
    /// measures from zero.
    /// </summary>
    private float _sampleCollected;

    /// <summary>
    /// Converts the percentage target to an absolute amount: 80 percent of 5000 collectable grass
    /// is 4000.
    /// </summary>
    public float _pGrassCollectedTarget { get { return 0.01f * _grassCollectedTarget * _pSession._pTotalCollectableGrass; } }

    /*
     * [G] Public Methods
     */
    public override EMissionGoal _pType { get { return EMissionGoal.Mow; } }

    protected override void
    OnPrepareGoal()
    {
        // The HUD receives the absolute amount, not the percentage.
        Screen_HUD._pMaxGrass = _pGrassCollectedTarget;
    }

    protected override void
    OnUpdateGoal(
        float dt)
    {
        UpdateCollectionRate(dt);
    }

    protected override float
    OnCheckProgress()
    {
        // Fraction of the target reached: 40 percent collected against an 80 percent target gives
        // 0.5.
        return _pSession != null ? (_pSession._pGrassCollectedPercent / _grassCollectedTarget) : 0f;
    }

    protected override bool
    OnCheckAchieved()
    {
        return _pSession != null && _pSession._pGrassCollectedPercent >= _grassCollectedTarget;
    }

    protected override bool
    OnCheckAchievable()
    {
        // currently can always be achieved
        return true;
    }

    protected override void
    OnCleanUpGoal()
    {
    }

    protected override void
    OnGetTitleText(
        out string text)
    {
        text = LocalisationFacade.Instance.GetString("Goals.DefaultMowTitle");
    }

    protected override void
    OnGetBriefText(
        out string text)
    {
        text = LocalisationFacade.Instance.GetString("Goals.DefaultMowBrief");
    }

    protected override void
    OnGetResultText(
        out string text)
    {
        // goal is achieved so show success text
        if (_pIsAchieved)
        {
            text = LocalisationFacade.Instance.GetString("Goals.DefaultMowAchieved");
        }
        else
        {
            // some
            if (_pSession != null)
            {
                // Shows the share of the target reached, truncated to a whole number: 0.5 becomes
                // "50%".
                float collected = 100f * (_pSession._pGrassCollectedPercent / _grassCollectedTarget);
                text = ((int)collected).ToString() + "%";
            }
            // none
            else
            {
                text = LocalisationFacade.Instance.GetString("Goals.DefaultMowFailed");
            }
        }
    }

    protected override bool
    OnGetNavigationPos(
        Vector3 mowerPos,
        Vector3 mowerVel,
        out Vector3 navPos)
    {
        navPos = Vector3.zero;
        return false;
    }

    protected override void
    OnGetShareMesssage(
        out string text)
    {
        if (_pIsAchieved)
        {
            text = LocalisationFacade.Instance.GetString("Share.Message.MowGoal");
        }
        else
        {
            text = null;
        }
    }

    protected override void
    OnGetMessageText(
        EMessageType type,
        out string text)
    {
        // A warning with a positive rate means collection is too slow; every other case, including
        // a stopped rate, uses the stop message.
        if (type == EMessageType.WARNING &&
            _collectionRate > 0f)
        {
            text = LocalisationFacade.Instance.GetString("Goals.DefaultMowSlowMessage");
        }
        else
        {
            text = LocalisationFacade.Instance.GetString("Goals.DefaultMowStopMessage");
        }
    }

    protected override bool
    OnCheckWarning()
    {
        bool warningResult = false;
        if (_isCollectionRateDirty)
        {
            if (_collectionRate > 0f)
            {
                float collected = _pSession._pGrassCollectedPercent;
                float collectionRemaining = _grassCollectedTarget - collected;
                // With target 80, 50 collected and a rate of 1 per second, 30 seconds are needed,
                // and the goal warns if fewer remain.
                float collectTime = collectionRemaining / _collectionRate;
                float timeRemainingUntilFail = _pTimeRemaining;
                if (collectTime > timeRemainingUntilFail)
                {
                    warningResult = true;
                }
            }
            else
            {
                // No grass collected during the last window always warns.
                warningResult = true;
            }
            _isCollectionRateDirty = false;
        }

        return warningResult;
    }

    protected override void
    OnMessageShown()
    {
    }

    protected override void
    OnUpdateProgressionStats()
    {
        playerProgressionFacade progressionHandler = playerProgressionFacade.Instance;

        if (progressionHandler == null)
        {
            return;
        }

        // The collected percentage is truncated to an integer before it is reported.
        progressionHandler.setMowedGoal(
            (int) _pSession._pGrassCollectedPercent,
            OnCheckAchieved(),
            _pUid,
            _pIsTimedGoal,
            _pGoalTimer);
    }

    protected override bool
    SetConfigValue(
        ConfigData.IPath path,
        LitJson.JsonData valueData)
    {
        bool setValue = true;
        switch (path._pFullPath)
        {
        case "target":
            ConfigData.ReadFloat(
                valueData,
                (float value) => { _grassCollectedTarget = value; },
                (string msg) => { Debug.LogWarning("Failed to read game collection target: " + msg); });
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
        case "target":
            jsonData = new LitJson.JsonData(_grassCollectedTarget);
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

    /*
     * [G] Internal
     */
    protected override void
    OnCreateGoal()
    {
    }

    private void
    UpdateCollectionRate(
        float dt)
    {
        _sampleTimer += dt;

        // record collection rate and reset timers
        if (_sampleTimer >= _samplePeriod)
        {
            float collected = _pSession._pGrassCollectedPercent;
            // The rate is averaged over the time actually elapsed: going from 20 to 35 percent
            // over 10 seconds gives 1.5 per second.
            _collectionRate = (collected - _sampleCollected) / _sampleTimer;
            _isCollectionRateDirty = true;
            _sampleTimer = 0f;
            _sampleCollected = collected;
        }
    }
}
