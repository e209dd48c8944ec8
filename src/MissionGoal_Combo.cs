/*
 * Marks a mission goal as achieved when a single score combo reaches a configured count. A
 * combo-started event begins tracking and resets a timer, which OnUpdateGoal advances each tick. A
 * combo-finished event records the best count, sets the achieved flag if the count meets the
 * target, and adds count-per-second to a running mean. OnCheckWarning uses that mean to predict
 * whether the live combo can still reach the target in the remaining time. Event subscriptions are
 * added in OnPrepareGoal and removed in OnCleanUpGoal.
 */
using UnityEngine;
using static ConfigData;



public class MissionGoal_Combo : MissionGoal
{
    /// <summary>
    /// Combos shorter than this count are left out of the rate mean.
    /// </summary>
    const int COMBO_COUNT_MIN = 4;


    //-------------------------------------------------------------------------
    // Config params

    [SerializeField] int _comboTarget;

    //-------------------------------------------------------------------------
    // Run-time params

    bool _isTrackingCombo;
    /// <summary>
    /// This timer is the elapsed time of the combo currently being tracked and only advances while
    /// tracking is on.
    /// </summary>
    float _comboTimer;
    /// <summary>
    /// The best count is reported in the result and share texts instead of the target.
    /// </summary>
    int _comboBest;
    float _comboRate;
    /// <summary>
    /// This float holds the number of samples behind _comboRate and acts as the divisor of the
    /// incremental mean.
    /// </summary>
    float _comboRateCount;
    bool _isAchievedComboTarget;
    bool _isComboRateDirty;



    //-------------------------------------------------------------------------
    // MissionGoal overrides

    public override EMissionGoal _pType { get { return EMissionGoal.Combo; } }

    /// <summary>
    /// _isTrackingCombo and _isComboRateDirty are reset here too, so a combo left open from an
    /// earlier run does not carry over.
    /// </summary>
    protected override void OnPrepareGoal()
    {
        _isTrackingCombo = false;
        _isComboRateDirty = false;
        _comboBest = 0;
        _comboRate = 0f;
        _comboRateCount = 0f;
        _isAchievedComboTarget = false;

        // Both handlers are needed: the start handler opens tracking and the finish handler reads
        // it.
        GameplayEvents._pScoreComboStarted._pCallbacks += OnComboStarted;
        GameplayEvents._pScoreComboFinished._pCallbacks += OnComboFinished;
    }


    protected override void OnUpdateGoal(float dt)
    {
        UpdateComboTracking(dt);
    }

    protected override float OnCheckProgress()
    {
        return OnCheckAchieved() ? 1f : 0f;
    }

    protected override bool OnCheckAchieved()
    {
        return _isAchievedComboTarget;
    }

    protected override bool OnCheckAchievable()
    {
        // This goal always reports itself as achievable.
        return true;
    }

    protected override void OnCleanUpGoal()
    {
        GameplayEvents._pScoreComboStarted._pCallbacks -= OnComboStarted;
        GameplayEvents._pScoreComboFinished._pCallbacks -= OnComboFinished;
    }

    protected override void OnGetTitleText(out string text)
    {
        text = LocalisationFacade.Instance.GetString("Goals.DefaultComboTitle");
    }

    protected override void OnGetBriefText(out string text)
    {

        string comboText = LocalisationFacade.Instance.GetString("Goals.DefaultComboBrief");
        // replacing key in text
        string targetString = _comboTarget.ToString();
        // The brief shows the configured target, while the result texts show the best combo
        // reached.
        comboText = comboText.Replace("[TARGET]", targetString);
        text = comboText;
    }

    protected override void OnGetResultText(out string text)
    {

        if (_pIsAchieved)
        {
            string comboText = LocalisationFacade.Instance.GetString("Goals.DefaultComboAchieved");
            // replacing key in text
            string targetString = _comboBest.ToString();
            comboText = comboText.Replace("[TARGET]", targetString);
            text = comboText;
        }
        else
        {
            string comboText = LocalisationFacade.Instance.GetString("Goals.DefaultComboFailed");
            // replacing key in text
            string targetString = _comboBest.ToString();
            comboText = comboText.Replace("[TARGET]", targetString);
            text = comboText;
        }
    }

    protected override void OnGetShareMesssage(out string text)
    {
        //share text has to contain goal as at least a keyword otherwise liverty checker will not allow
        if (_pIsAchieved)
        {
            string resultText = LocalisationFacade.Instance.GetString("Share.Message.ComboGoal");
            string comboString = _comboBest.ToString();
            // we're using another keyword in the string - to display in text propper name not just one-worded target name
            // replacing key in text
            resultText = resultText.Replace("[COMBO]", comboString);
            text = resultText;
        }
        else
        {
            text = null;
        }
    }

    protected override bool OnGetNavigationPos(Vector3 mowerPos, Vector3 mowerVel, out Vector3 navPos)
    {
        navPos = Vector3.zero;
        return false;
    }

    protected override void OnGetMessageText(MissionGoal.EMessageType type, out string text)
    {
        text = LocalisationFacade.Instance.GetString("Goals.DefaultComboMessage");
    }

    protected override bool OnCheckWarning()
    {
        // Only if we really want to show a warning.
        bool result = false;

        // There is no warning until at least one combo of the minimum length has produced a rate.
        if (_isComboRateDirty && _comboRate > 0f)
        {
            float required = (float)_comboTarget;
            float actual = (float)ManagerPoints._pInstance._pCurrentComboCount;

            // For example, with a target of 20, a live count of 8 and a rate of 2 per second, 6
            // seconds are needed; if only 5 remain, a warning is raised.
            float neededTime = (required - actual) / _comboRate;
            float availableTime = _pTimeRemaining;
            if (neededTime > availableTime)
            {
                result = true;
            }
        }

        return result;
    }

    protected override void OnMessageShown()
    {
        
    }

    protected override void OnUpdateProgressionStats()
    {
        playerProgressionFacade progress = playerProgressionFacade.Instance;

        if (progress == null)
        {
            return;
        }

        progress.setCombo(_comboBest,_pIsAchieved,_pUid, _pIsTimedGoal, _pGoalTimer);
        
    }

    protected override bool SetConfigValue(IPath path, LitJson.JsonData valueData)
    {
        bool assigned = true;

        switch (path._pFullPath)
        {
            case "target":
                ReadInt(valueData, value => { _comboTarget = value; },
                    msg => { Debug.LogWarning("Failed to read goal target: " + msg); });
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
            case "target":
                valueData = new LitJson.JsonData(_comboTarget);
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


    //-------------------------------------------------------------------------
    // MissionGoal->IMissionItem

    protected override void OnCreateGoal()
    {

    }


    //-------------------------------------------------------------------------
    // Event handling

    void OnComboStarted()
    {
        // A second start while tracking is ignored, so the first start time is kept.
        if (_isTrackingCombo)
        {
            Debug.LogWarning(_pLogTag + "Already tracking combo!");
            return;
        }

        // Once achieved, new combos are not tracked, so the best count and the rate stop changing.
        if (_isAchievedComboTarget)
        {
            return;
        }

        _comboTimer = 0f;
        _isTrackingCombo = true;
    }


    void OnComboFinished(int comboCount, float comboScore)
    {
        // A finish with no tracked start is ignored.
        if (!_isTrackingCombo)
        {
            return;
        }

        // Update best combo count.
        if (comboCount > _comboBest)
        {
            _comboBest = comboCount;
        }

        // The target must be met within a single combo; for example, a target of 10 is met by a
        // combo of 12 but not by two combos of 6.
        if (comboCount >= _comboTarget)
        {
            _isAchievedComboTarget = true;
        }

        // The rate is computed from the time since the tracked start, before tracking is switched
        // off.
        UpdateComboRate(comboCount, _comboTimer);
        _isTrackingCombo = false;
    }


    //-------------------------------------------------------------------------
    // Combo prediction

    void UpdateComboTracking(float dt)
    {
        if (!_isTrackingCombo)
        {
            return;
        }

        _comboTimer += dt;
    }

    void UpdateComboRate(int comboCount, float comboTime)
    {
        // comboTime could be zero if the combo finished without any update tick in between; such a
        // combo gives no rate.
        if (comboCount < COMBO_COUNT_MIN || comboTime <= 0f)
        {
            return;
        }

        // For example, 8 hits over 4 seconds gives 2 per second.
        float comboRate = comboCount / comboTime;

        // Incremental mean.
        float newRate = (_comboRate * _comboRateCount + comboRate);
        _comboRateCount += 1f;
        // For example, a mean of 2 over one sample followed by a new rate of 4 gives (2*1+4)/2 =
        // 3.
        _comboRate = newRate / _comboRateCount;

        // This marks that OnCheckWarning now has a rate it can use.
        _isComboRateDirty = true;
    }
}
