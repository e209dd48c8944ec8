/*
 * Scores a mission goal against a points target read from the "target" config key. Progress and
 * success compare ManagerPoints' total gameplay score with that target. Each update adds frame
 * time to a sampling window and, every ten seconds, turns the score gained into a scoring rate.
 * OnCheckWarning reads that rate once per new sample to decide whether the player is falling
 * behind, and OnGetMessageText picks the slow or stopped text from the same rate. Result, share
 * and progression-stat output report either the target or the actual score, depending on whether
 * the goal was achieved.
 */
using UnityEngine;
using EnumUtils;
using static ConfigData;
using LitJson;

public class MissionGoal_Points : MissionGoal
{
    [SerializeField]
    private float _pointsTarget;
    /// <summary>
    /// Points per second over the last completed sample window; zero means no points were gained in
    /// that window.
    /// </summary>
    private float _scoringRate;
    /// <summary>
    /// Set when a new rate sample is taken and cleared by OnCheckWarning, so each sample is checked
    /// for a warning at most once.
    /// </summary>
    private bool _isScoringRateDirty;
    private float _sampleTimer;
    private float _sampleScored;
    /// <summary>
    /// Length of a sampling window in seconds; the rate is recomputed only after this much time has
    /// built up.
    /// </summary>
    private float _samplePeriod = 10;

    public MissionGoal_Points()
	{}

    public override EMissionGoal _pType
    {
        get { return EMissionGoal.Points; }
    }

    protected override void
    OnPrepareGoal()
    {}

    protected override void
    OnUpdateGoal(float dt)
    {
        UpdateScoringRate(dt);
    }

    protected override float
    OnCheckProgress()
    {
        // Ratio of score to target, e.g. 1500 of 2000 gives 0.75; it is not clamped, so a score
        // past the target gives a value above 1.
        return (_pSession == null)? 0 : (ManagerPoints._pInstance._pTotalGameplayScore / _pointsTarget);
    }

    protected override bool
    OnCheckAchieved()
    {
        return _pSession != null && ManagerPoints._pInstance._pTotalGameplayScore >= _pointsTarget;
    }

    protected override bool
    OnCheckAchievable()
    {
        return true;
    }

    protected override void
    OnCleanUpGoal()
    {}

    protected override void
    OnGetTitleText(out string text)
    {
        text = LocalisationFacade.Instance.GetString("Goals.DefaultPointsTitle");
    }

    protected override void
    OnGetBriefText(out string text)
    {
        text = LocalisationFacade.Instance.GetString("Goals.DefaultPointsBrief");
        string points = _pointsTarget.ToString("F0");
        text = text.Replace("[POINTS]", points);
    }

    protected override void
    OnGetResultText(out string text)
    {
        if (_pIsAchieved) {
            text = LocalisationFacade.Instance.GetString("Goals.DefaultPointsAchieved");
            string points = _pointsTarget.ToString("F0");
            text = text.Replace("[POINTS]", points);
        } else {
            text = LocalisationFacade.Instance.GetString("Goals.DefaultPointsFailed");
            string scored = ManagerPoints._pInstance._pTotalGameplayScore.ToString("F0");
            // On failure the placeholder is filled with the actual score, not the target.
            text = text.Replace("[POINTS]", scored);
        }
    }

    protected override void
    OnGetShareMesssage(out string text)
    {
        if (_pIsAchieved) {

            float points = ManagerPoints._pInstance._pTotalGameplayScore;
            text = LocalisationFacade.Instance.GetString("Share.Message.PointsGoal");
            string score = points.ToString("F0");
            text = text.Replace("[SCORE]", score);
        }
        else {
            // A failed goal has no share message, so callers receive null.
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
        // A warning with a positive rate means the player is scoring, but too slowly; a zero rate
        // or any other message type gets the stopped text.
        if (type == EMessageType.WARNING && _scoringRate > 0) {
            text = LocalisationFacade.Instance.GetString("Goals.DefaultScoreSlowMessage");
        } else {
            text = LocalisationFacade.Instance.GetString("Goals.DefaultScoreStopMessage");
        }
    }

    protected override bool
    OnCheckWarning()
    {
        bool isWarning = false;

        // The check runs only once per new rate sample, so between samples this returns false even
        // if the player is behind.
        if (_isScoringRateDirty) {
            if (_scoringRate > 0) {
                float scored = ManagerPoints._pInstance._pTotalGameplayScore;
                // Seconds still needed at the current rate, e.g. target 2000, score 800 and rate
                // 30 give 40s, so 35s remaining raises a warning; once the target is passed this
                // value is negative and never warns.
                float timeToGet = (_pointsTarget - scored) / _scoringRate;
                float timeRemaining = _pTimeRemaining;
                if (timeToGet > timeRemaining) {
                    isWarning = true;
                }
            } else {
                // Gaining no points over a whole window always warns.
                isWarning = true;
            }

            _isScoringRateDirty = false;
        }

        return isWarning;
    }

    protected override void
    OnMessageShown()
    {}

    protected override void
    OnUpdateProgressionStats()
    {
        playerProgressionFacade facade = playerProgressionFacade.Instance;
        if (facade == null) {
            return;
        }

        // The score is truncated to an int for the progression record.
        facade.setPoints(
            (int)ManagerPoints._pInstance._pTotalGameplayScore, // score
            OnCheckAchieved(), // succeded
            _pUid, // goalid
            _pIsTimedGoal, // isGameplayGoal
            _pGoalTimer); // usedtime
    }

    protected override bool
    SetConfigValue(IPath path, JsonData valueData)
    {
        bool found = true;
        // Only "target" is handled here, and found stays true for it whatever ReadFloat reports;
        // other keys fall through to the base class.
        switch (path._pFullPath) {
            case "target":
                ConfigData.ReadFloat(valueData, value => _pointsTarget = value,
                                     msg => Debug.LogWarning("Failed to read game scoring target: " + msg));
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
                valueData = new JsonData(_pointsTarget);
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
	
    public float
    getPointsAmount()
	{
		return _pointsTarget;
	}
	
    protected override void
    OnCreateGoal()
    {}

    private void
    UpdateScoringRate(float dt)
    {
        _sampleTimer += dt;
        if (_sampleTimer >= _samplePeriod) {
            float scored = ManagerPoints._pInstance._pTotalGameplayScore;
            // The rate divides by the actual time accumulated, which can slightly exceed the
            // period: 300 points over 10.02s gives about 29.94 points per second.
            _scoringRate = (scored - _sampleScored) / _sampleTimer;
            _isScoringRateDirty = true;
            // Resetting after each sample keeps windows from overlapping, and the score snapshot
            // becomes the next window's baseline.
            _sampleTimer = 0;
            _sampleScored = scored;
        }
    }
}
