/*
 * Tracks a goal of destroying a set percentage of the combined health of a group of garden items.
 * OnPostConfig gathers the items by id. OnPrepareGoal resets them and sums their maximum health.
 * Each OnUpdateGoal then re-sums their current health and samples how fast it falls. Progress,
 * achievement, result text and progression stats all convert between that health total and a
 * destruction percentage through DestructionToHealth and HealthToDestruction, which depend on the
 * total set in OnPrepareGoal. Warnings compare the sampled rate with the time left.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MissionGoal_Destroy : MissionGoal
{
    // serialize
    [SerializeField]
    private float _destructionTarget;
    [SerializeField]
    private string _targetName;
    [SerializeField]
    private string _targetItemsId;
    [SerializeField]
    private List<GardenItem> _targetItems;

    // runtime
    private float _totalInitHealth;
    /// <summary>
    /// Combined health at which the goal is met; for example, 25 percent destruction of a 200 total
    /// gives 150.
    /// </summary>
    private float _targetHealth;
    private float _currHealth;
    /// <summary>
    /// Change in combined health per second over the last sample window; negative while items are
    /// being damaged, zero or positive when they are not.
    /// </summary>
    private float _destructionRate;
    /// <summary>
    /// Set when a new rate sample is taken and cleared by OnCheckWarning, so each sample drives at
    /// most one warning check.
    /// </summary>
    private bool _isDestructionRateDirty;
    private float _samplePeriod = 10f;
    private float _sampleTimer;
    private float _sampleHealth;
    /// <summary>
    /// Handle returned by RegisterDynamicCounter; UpdateItemHealth only writes to the counter while
    /// the handle is zero or above.
    /// </summary>
    private int _progressGuiId;

    public override EMissionGoal _pType { get { return EMissionGoal.Destroy; } }

    protected override void
    OnPrepareGoal()
    {
        _totalInitHealth = 0f;
        if (_targetItems != null)
        {
            for (int i = 0; i < _targetItems.Count; ++i)
            {
                // A null item is logged and skipped, so it adds nothing to the starting total.
                if (_targetItems[i] == null ||
                    _targetItems[i].gameObject == null)
                {
                    Debug.LogError("[GameplayGoal] null item in target items");
                    continue;
                }
                // Each valid item is reset and reactivated before its maximum health is added, so
                // the total treats every listed item as a full target.
                _targetItems[i].Reset();
                _targetItems[i].gameObject.SetActive(true);
                _totalInitHealth += _targetItems[i]._pHealthMax;
            }
        }

        // The target and the sample base both come from the fresh total, so these lines must
        // follow the loop. Starting _sampleHealth at the full total makes the first rate sample
        // measure from the goal's start.
        _targetHealth = DestructionToHealth(_destructionTarget);
        _currHealth = _totalInitHealth;
        _sampleTimer = 0f;
        _sampleHealth = _currHealth;

        // The counter runs from 0 up to the destruction target percentage and is moved by
        // UpdateItemHealth.
        _progressGuiId = _pSession.RegisterDynamicCounter(
            _targetName,
            _pGuiIconName,
            _pGuiColour,
            0f,
            _destructionTarget,
            true);
    }

    protected override void
    OnUpdateGoal(
        float dt)
    {
        // Health is refreshed first so that a rate sample taken in the same frame sees this
        // frame's value.
        UpdateItemHealth();
        UpdateDestructionRate(dt);
    }

    protected override float
    OnCheckProgress()
    {
        if (_pSession != null)
        {
            // Fraction of the way from full health to the target: with total 200, target 150 and
            // current 175 this gives (-25)/(-50) = 0.5. It passes 1 if more than the target is
            // destroyed.
            return (_currHealth - _totalInitHealth) / (_targetHealth - _totalInitHealth);
        }
        return 0f;
    }

    protected override bool
    OnCheckAchieved()
    {
        // Met once the combined health is at or below the target level, e.g. 150 or less in the
        // example above.
        return _currHealth <= _targetHealth;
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
        if (_targetItems != null)
        {
            for (int i = 0; i < _targetItems.Count; ++i)
            {
                // A null entry is skipped, as when preparing, so the items after it are still reset.
                if (_targetItems[i] == null)
                {
                    continue;
                }
                _targetItems[i].Reset();
            }
        }
    }

    protected override void
    OnGetTitleText(
        out string text)
    {
        string titleText = LocalisationFacade.Instance.GetString("Goals.DefaultDestroyTitle");
        string itemsName = LocalisationFacade.Instance.GetString(_targetName);
        titleText = titleText.Replace("[TARGET]", itemsName);
        text = titleText;
    }

    protected override void
    OnGetBriefText(
        out string text)
    {
        string briefText = LocalisationFacade.Instance.GetString("Goals.DefaultDestroyBrief");
        string itemsName = LocalisationFacade.Instance.GetString(_targetName);
        briefText = briefText.Replace("[TARGET]", itemsName);
        text = briefText;
    }

    protected override void
    OnGetResultText(
        out string text)
    {
        // Converts the remaining health back to a percentage, e.g. 180 of 200 gives 10; a value
        // above zero picks the partial-fail text below.
        float destruction = HealthToDestruction(_currHealth);

        // goal is achieved so show success text
        if (_pIsAchieved)
        {
            string resultText = LocalisationFacade.Instance.GetString("Goals.DefaultDestroyAchieved");
            string itemsName = LocalisationFacade.Instance.GetString(_targetName);
            resultText = resultText.Replace("[TARGET]", itemsName);
            text = resultText;
        }
        else
        {
            // some
            if (destruction > 0f)
            {
                string resultText = LocalisationFacade.Instance.GetString("Goals.DefaultDestroyPartialFail");
                string itemsName = LocalisationFacade.Instance.GetString(_targetName);
                resultText = resultText.Replace("[TARGET]", itemsName);
                text = resultText;
            }
            // none
            else
            {
                string resultText = LocalisationFacade.Instance.GetString("Goals.DefaultDestroyPartialFullFail");
                string itemsName = LocalisationFacade.Instance.GetString(_targetName);
                resultText = resultText.Replace("[TARGET]", itemsName);
                text = resultText;
            }
        }
    }

    protected override void
    OnGetShareMesssage(
        out string text)
    {
        if (_pIsAchieved)
        {
            string shareMessage = LocalisationFacade.Instance.GetString("Share.Message.DestroyGoal");
            string itemsName = LocalisationFacade.Instance.GetString(_targetName);
            shareMessage = shareMessage.Replace("[TARGETNAME]", itemsName);
            text = shareMessage;
        }
        else
        {
            text = null;
        }
    }

    protected override bool
    OnGetNavigationPos(
        Vector3 mowerPos,
        Vector3 mowerVel,
        out Vector3 navPos)
    {
        // Only items that still have health are considered, so destroyed ones are never navigated
        // to; false means none are left.
        GardenItem hittableItem = FindClosestObject<GardenItem>(
            _targetItems,
            mowerPos,
            delegate (GardenItem o) {
                return o._pHealth > 0f;
            });

        if (hittableItem != null)
        {
            navPos = hittableItem.transform.position;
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
        // A warning with a negative rate means items are being damaged, but too slowly; every
        // other case, including a zero or positive rate, uses the stop message.
        if (type == EMessageType.WARNING &&
            _destructionRate < 0f)
        {
            string messageText = LocalisationFacade.Instance.GetString("Goals.DefaultDestroySlowMessage");
            string itemsName = LocalisationFacade.Instance.GetString(_targetName);
            messageText = messageText.Replace("[TARGET]", itemsName);
            text = messageText;
        }
        else
        {
            string messageText = LocalisationFacade.Instance.GetString("Goals.DefaultDestroyStopMessage");
            string itemsName = LocalisationFacade.Instance.GetString(_targetName);
            messageText = messageText.Replace("[TARGET]", itemsName);
            text = messageText;
        }
    }

    protected override bool
    OnCheckWarning()
    {
        bool warningResult = false;
        if (_isDestructionRateDirty)
        {
            if (_destructionRate < 0f)
            {
                // Both values are negative while the target is unmet, so the quotient is the
                // positive time still needed: with target 150, current 180 and rate -2 per second,
                // destroyTime is 15 seconds, and the goal warns if less time remains.
                float healthRemaining = _targetHealth - _currHealth;
                float destroyTime = healthRemaining / _destructionRate;
                float timeRemainingUntilFail = _pTimeRemaining;
                if (destroyTime > timeRemainingUntilFail)
                {
                    warningResult = true;
                }
            }
            else
            {
                // No damage during the last window (rate zero or rising) always warns.
                warningResult = true;
            }
            _isDestructionRateDirty = false;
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

        // Reports the destroyed percentage, the goal id, whether the goal is achieved right now,
        // and the timer settings.
        progressionHandler.setCurrentDestroyed(
            HealthToDestruction(_currHealth),
            _pUid,
            OnCheckAchieved(),
            _pIsTimedGoal,
            _pGoalTimer);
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
        // A matched key returns true whichever ReadFloat or ReadString callback runs; unmatched
        // keys go to the base class.
        switch (path._pFullPath)
        {
        case "destructionTarget":
            ConfigData.ReadFloat(
                valueData,
                (float value) => { _destructionTarget = value; },
                (string msg) => { Debug.LogWarning("Failed to read destruction target: " + msg); });
            break;

        case "targetItemsName":
            ConfigData.ReadString(
                valueData,
                (string value) => { _targetName = value; },
                (string msg) => { Debug.LogWarning("Failed to read target items name: " + msg); });
            break;

        case "targetItems":
            ConfigData.ReadString(
                valueData,
                (string value) => { _targetItemsId = value; },
                (string msg) => { Debug.LogWarning("Failed to read target items id: " + msg); });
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
        case "destructionTarget":
            jsonData = new LitJson.JsonData(_destructionTarget);
            break;

        case "targetItemsName":
            jsonData = new LitJson.JsonData(_targetName);
            break;

        case "targetItems":
            jsonData = new LitJson.JsonData(_targetItemsId);
            break;

        default:
            break;
        }
        // Keys not handled here are looked up in the base class.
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

        // Items are looked up only when the mission runs in its own context; otherwise
        // _targetItems keeps its serialized list. The filter keeps matches inside the mission's
        // local area, or every match when there is no mission definition.
        if (!_pMissionDef._pIsOutOfContext)
        {
            _targetItems = new List<GardenItem>();
            if (_targetItemsId != null &&
                _targetItemsId.Length > 0)
            {
                FindObjects(
                    _targetItems,
                    _targetItemsId,
                    delegate (GardenItem item)
                    {
                        return _pMissionDef == null ||
                               _pMissionDef.IsLocalAreaObject(item.gameObject);
                    });
            }
        }
    }

    /*
     * [G] External
     */
    public string
    getItemName()
    {
        return _targetName;
    }

    /*
     * [G] Internal
     */
    protected override void
    OnCreateGoal()
    {
        // Defaults set when the goal is created; the name is also used as a localisation key in
        // the texts.
        _targetName = "items";
        _samplePeriod = 10f;
    }

    private float
    DestructionToHealth(
        float destruction)
    {
        // Inverse of HealthToDestruction: 25 percent destroyed of a 200 total leaves 0.75 × 200 =
        // 150.
        return ((100f - destruction) / 100f) * _totalInitHealth;
    }

    private float
    HealthToDestruction(
        float health)
    {
        // 150 of 200 remaining gives 100 − 75 = 25 percent destroyed.
        return 100f - ((100f * health) / _totalInitHealth);
    }

    private void
    UpdateItemHealth()
    {
        float currHealth = ComputeItemHealth();
        // The counter is only written when the total changes, and it is no longer moved after the
        // goal is achieved.
        if (_currHealth != currHealth)
        {
            _currHealth = currHealth;

            // show onscreen track
            if (_progressGuiId >= 0 &&
                !_pIsAchieved)
            {
                _pSession.SetDynamicCounter(_progressGuiId, HealthToDestruction(_currHealth));
            }
        }
    }

    private float
    ComputeItemHealth()
    {
        if (_targetItems == null)
        {
            return 0f;
        }

        // Null entries and a missing list add nothing, so only live items count toward the current
        // total.
        float total = 0f;
        for (int i = 0; i < _targetItems.Count; ++i)
        {
            if (_targetItems[i] == null)
            {
                continue;
            }
            total += _targetItems[i]._pHealth;
        }
        return total;
    }

    private void
    UpdateDestructionRate(
        float dt)
    {
        _sampleTimer += dt;

        // record destruction rate and reset timers
        if (_sampleTimer >= _samplePeriod)
        {
            // The rate is averaged over the time actually elapsed, which can run past
            // _samplePeriod by part of a frame: a drop from 200 to 180 over 10 seconds gives -2
            // per second.
            _destructionRate = (_currHealth - _sampleHealth) / _sampleTimer;
            _isDestructionRateDirty = true;
            _sampleTimer = 0f;
            _sampleHealth = _currHealth;
        }
    }
}
