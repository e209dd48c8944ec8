/*
 * Requires the mower to end the session with at least a set amount of health. Achievement is
 * judged only once the session has finished, while achievability compares the mower's current
 * health with the target. Whenever health is below the target, the goal reports itself as not
 * achievable. The brief shows the target as a percentage of the mission's start health, and the
 * result shows the mower's normalised health as a percentage.
 */
using UnityEngine;

public class MissionGoal_Health : MissionGoal
{
    // serialize
    [SerializeField]
    private float _healthRemainingTarget;

    public override EMissionGoal _pType { get { return EMissionGoal.Health; } }

    protected override void
    OnPrepareGoal()
    {
    }

    protected override void
    OnUpdateGoal(
        float dt)
    {
    }

    protected override float
    OnCheckProgress()
    {
        return OnCheckAchieved() ? 1f : 0f;
    }

    protected override bool
    OnCheckAchieved()
    {
        // Before the session finishes this is always false, however much health the mower has.
        return _pSession != null &&
               _pSession._pIsFinished &&
               Facades<MowerFacade>.Instance._pMowerHealth >= _healthRemainingTarget;
    }

    protected override bool
    OnCheckAchievable()
    {
        // Checked against live health, so it can turn false partway through the session.
        return Facades<MowerFacade>.Instance._pMowerHealth >= _healthRemainingTarget;
    }

    protected override void
    OnCleanUpGoal()
    {
    }

    protected override void
    OnGetTitleText(
        out string text)
    {
        text = LocalisationFacade.Instance.GetString("Goals.DefaultHealthTitle");
    }

    protected override void
    OnGetBriefText(
        out string text)
    {
        // Shows the target as a whole percentage of the start health: a target of 30 with a start
        // health of 120 gives 25, shown as "25".
        float healthRemainingTarget = (100f * _healthRemainingTarget) / _pMissionDef._pStartHealth;
        string healthRemainingTargetString = healthRemainingTarget.ToString("F0");
        string briefText = LocalisationFacade.Instance.GetString("Goals.DefaultHealthBrief");
        briefText = briefText.Replace("[HEALTH]", healthRemainingTargetString);
        text = briefText;
    }

    protected override void
    OnGetResultText(
        out string text)
    {
        // Normalised health times 100, so 0.42 is shown as "42".
        float healthRemaining = (100f * Facades<MowerFacade>.Instance._pMowerHealthNormalized);

        // goal is achieved so show success text
        if (_pIsAchieved)
        {
            string healthRemainingString = healthRemaining.ToString("F0");
            string resultText = LocalisationFacade.Instance.GetString("Goals.DefaultHealthAchieved");
            resultText = resultText.Replace("[HEALTH]", healthRemainingString);
            text = resultText;
        }
        else
        {
            // some
            if (healthRemaining > 0f)
            {
                string healthRemainingString = healthRemaining.ToString("F0");
                string resultText = LocalisationFacade.Instance.GetString("Goals.DefaultHealthPartialFail");
                resultText = resultText.Replace("[HEALTH]", healthRemainingString);
                text = resultText;
            }
            // none
            else
            {
                text = LocalisationFacade.Instance.GetString("Goals.DefaultHealthFullFail");
            }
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
        navPos = Vector3.zero;
        return false;
    }

    protected override void
    OnGetMessageText(
        EMessageType type,
        out string text)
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
    {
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
        case "target":
            ConfigData.ReadFloat(
                valueData,
                (float value) => { _healthRemainingTarget = value; },
                (string msg) => { Debug.LogWarning("Failed to read collection target: " + msg); });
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
            jsonData = new LitJson.JsonData(_healthRemainingTarget);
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

    public float getHealthAmount()
    {
        // Returns the absolute health target, not the percentage shown in the brief.
        return _healthRemainingTarget;
    }

    /*
     * [G] Internal
     */
    protected override void
    OnCreateGoal()
    {
    }
}
