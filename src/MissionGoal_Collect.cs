using System;
using System.Collections.Generic;
using static ConfigData;
using UnityEngine;
using GameDefines;


/// <summary>
/// Implements a mission goal where you need to collect a number of items.
/// </summary>
public class MissionGoal_Collect : MissionGoal
{
    //-------------------------------------------------------------------------
    // Config params

    [SerializeField] int _collectionTarget;
    [SerializeField] string _targetName;
    [SerializeField] string _targetItemsId;
    [SerializeField] bool _isCollectInOrder;

    [SerializeField] List<CollectableItem> _targetItems;
    [SerializeField] List<GameDefines.EPickupType> _targetPickups;

    //-------------------------------------------------------------------------
    // Run-time params

    int _wantCollected;
    int _currCollected;

    float _collectionRate;
    bool _isCollectionRateDirty;
    float _samplePeriod;
    float _sampleTimer;
    int _sampleCollected;

    int _targetIndex;
    int _progressGuiId;

    //-------------------------------------------------------------------------


    int _pTargetItemsCount { get { return _targetItems != null ? _targetItems.Count : 0; } }
    int _pTargetPickupsCount { get { return _targetPickups != null ? _targetPickups.Count : 0; } }
    /// <summary>
    /// A positive configured target wins; zero or a negative value falls back to the number of
    /// target items, e.g. 0 with 5 items means collect all 5.
    /// </summary>
    int _pCollectionTarget { get { return _collectionTarget > 0 ? _collectionTarget : _pTargetItemsCount; } }
    

    //-------------------------------------------------------------------------
    // MissionGoal overrides


    public override EMissionGoal _pType { get { return EMissionGoal.Collect; } }
   


    /// <summary>
    /// Items are reset and shown before counting starts; in ordered mode only the first item is
    /// activated so the rest appear one by one.
    /// </summary>
    protected override void OnPrepareGoal()
    {
        if (_targetItems != null)
        {
            for (int k = 0; k < _targetItems.Count; k++)
            {
                if (_targetItems[k] == null)
                {
                    Debug.LogError("[GameplayGoal] null item in target items");
                    continue;
                }

                // If the trigger item is among the target items we don't want to
                // reset it (because we want to count it).
                if (_pHasTrigger && _pTriggerItem == _targetItems[k])
                {
                    continue;
                }


                _targetItems[k].Reset();
                // Unordered: every item active. Ordered: only index 0 active, e.g. items 1..n stay
                // hidden until their predecessor is taken.
                _targetItems[k].gameObject.SetActive(!_isCollectInOrder || k == 0);
            }
        }

        // Captured once here, so later config changes do not move the target mid-run.
        _wantCollected = _pCollectionTarget;
        _currCollected = 0;
        _sampleTimer = 0f;
        // The sample baseline starts at zero so the first rate sample measures only collections
        // made in this run.
        _sampleCollected = _currCollected;

        if (_isCollectInOrder)
        {
            _targetIndex = 0;
            _pIsWantNavigation = true;
        }
        else
        {
            _targetIndex = -1;
        }

        _progressGuiId = _pSession.RegisterDynamicCounter(_targetName, _pGuiIconName, _pGuiColour, 0f, _wantCollected,false);

        // The trigger item is counted immediately, before subscribing, so it is not missed; this
        // is why it was skipped in the reset loop above.
        if (_pHasTrigger)
        {
            OnItemCollected(_pTriggerItem);
        }

        GameplayEvents._pPickupCollected._pCallbacks += OnItemCollected;

        // we try to use this method of counting the pickups because if we count them after they have been collected
        // there are lots of reasons to trigger a double counter for the same pickup, for example
        // if entering in air is ok for the goal and the pickups haven't been destroyed
        // or some error with the GC or physics of touch when mower fly-through the pickup
        GameplayEvents._pPickupEnteredVortex._pCallbacks += OnItemEnterVortex;
    }


    protected override void OnUpdateGoal(float dt)
    {
        UpdateCollectionRate(dt);
    }



    /// <summary>
    /// If _wantCollected is zero (no target and no items) the division gives NaN or infinity.
    /// </summary>
    protected override float OnCheckProgress()
    {
        // check we have a session (Engine.instance not null?)
        return _pSession != null ? (float)_currCollected / _wantCollected : 0.0f;
    }

    protected override bool OnCheckAchieved()
    {
        return _currCollected >= _wantCollected;
    }

    /// <summary>
    /// Either enough placed items exist, or pickup types are targeted, whose supply is not counted
    /// here.
    /// </summary>
    protected override bool OnCheckAchievable()
    {
        // we need enough pickups
        return _pTargetItemsCount >= _wantCollected || _pTargetPickupsCount > 0;
    }

    protected override void OnCleanUpGoal()
    {
        // Unsubscribe from events.
        GameplayEvents._pPickupCollected._pCallbacks -= OnItemCollected;
        GameplayEvents._pPickupEnteredVortex._pCallbacks -= OnItemEnterVortex;

        // Reset items
        if (_targetItems != null)
        {
            for (int k = 0; k < _targetItems.Count; k++)
            {
                if (_targetItems[k] == null)
                {
                    // A null entry is skipped, so the items after it are still reset.
                    continue;
                }

                _targetItems[k].Reset();
            }
        }
    }

    // only for localisable one
    protected override void OnGetTitleText(out string text)
    {
        string collectText = LocalisationFacade.Instance.GetString("Goals.DefaultCollectTitle");
        string targetText = LocalisationFacade.Instance.GetString(_targetName);
        // replacing key in text
        collectText = collectText.Replace("[TARGET]", targetText);
        text = collectText;
    }

    protected override void OnGetBriefText(out string text)
    {
        string collectText = LocalisationFacade.Instance.GetString("Goals.DefaultCollectBrief");
        // replacing key in text
        string targetText = LocalisationFacade.Instance.GetString(_targetName);
        collectText = collectText.Replace("[TARGET]", targetText);
        text = collectText;

    }

    protected override void OnGetResultText(out string text)
    {
        if (_pIsAchieved)
        {
            string resultText = LocalisationFacade.Instance.GetString("Goals.DefaultCollectAchieved");
            // replacing key in text
            string targetText = LocalisationFacade.Instance.GetString(_targetName);
            resultText = resultText.Replace("[TARGET]", targetText);
            text = resultText;
        }
        else if ( _currCollected > 0 )
        {
            string resultText = LocalisationFacade.Instance.GetString("Goals.DefaultCollectPartialFail");
            // replacing key in text
            string targetText = LocalisationFacade.Instance.GetString(_targetName);
            resultText = resultText.Replace("[TARGET]", targetText);
            text = resultText;
        }
        else
        {
            // no items in target -- then we use Failed with no counter
            string resultText = LocalisationFacade.Instance.GetString("Goals.DefaultCollectFullFail");
            // replacing key in text
            string targetText = LocalisationFacade.Instance.GetString(_targetName);
            resultText = resultText.Replace("[TARGET]", targetText);
            text = resultText;
        }
    }

    protected override void OnGetShareMesssage(out string text)
    {
        //share text has to contain goal as at least a keyword otherwise liverty checker will not allow
        if (_pIsAchieved)
        {
            string resultText = LocalisationFacade.Instance.GetString("Share.Message.CollectGoal");
            // we're using another keyword in the string - to display in text propper name not just one-worded target name
            // replacing key in text
            string targetNameLocalised = LocalisationFacade.Instance.GetString(_targetName);
            resultText = resultText.Replace("[TARGETNAME]", targetNameLocalised);
            text = resultText;
        }
        else
        {
            text = null;
        }
    }

    /// <summary>
    /// Ordered mode points at the current index even if that item is null, which yields no
    /// position; otherwise the nearest uncollected item is chosen.
    /// </summary>
    protected override bool OnGetNavigationPos(Vector3 mowerPos, Vector3 mowerVel, out Vector3 navPos)
    {
        bool result;

        CollectableItem item = null;

        // If we're collecting using order, we should always navigate to the current
        // item (i.e. the one at the current index).
        if (_isCollectInOrder
            && _targetItems != null
            && _targetIndex >= 0 && _targetIndex < _targetItems.Count)
        {
            item = _targetItems[_targetIndex];
        }
        else
        {
            // We've got no item yet, or the item needs collecting.
            item = this.FindClosestObject(_targetItems, mowerPos, o => !o._pIsCollected);
        }

        if (item != null)
        {
            navPos = item.transform.position;
            result = true;
        }
        else
        {
            navPos = Vector3.zero;
            result = false;
        }

        return result;
    }

    protected override void OnGetMessageText(MissionGoal.EMessageType type, out string text)
    {
        // A warning with a positive rate means "too slow"; a zero rate or any other message type
        // uses the "stopped" text.
        if (type == EMessageType.WARNING && _collectionRate > 0f)
        {
            string collectText = LocalisationFacade.Instance.GetString("Goals.DefaultCollectSlowMessage");
            // we're using another keyword in the string - to display in text propper name not just one-worded target name
            string targetNameLocalised = LocalisationFacade.Instance.GetString(_targetName);
            // replacing key in text
            collectText = collectText.Replace("[TARGET]", targetNameLocalised);
            text = collectText;
        }
        else
        {
            string collectText = LocalisationFacade.Instance.GetString("Goals.DefaultCollectStopMessage");
            // we're using another keyword in the string - to display in text propper name not just one-worded target name
            string targetNameLocalised = LocalisationFacade.Instance.GetString(_targetName);
            // replacing key in text
            collectText = collectText.Replace("[TARGET]", targetNameLocalised);
            text = collectText;
        }
    }

    /// <summary>
    /// Evaluated at most once per sample period: the dirty flag is cleared here, so repeated calls
    /// between samples return false.
    /// </summary>
    protected override bool OnCheckWarning()
    {
        bool result = false;

        if (_isCollectionRateDirty)
        {
            if (_collectionRate > 0f)
            {
                // Remaining items divided by the current rate, e.g. 6 left at 0.2 per second needs
                // 30s; warn if less time remains.
                float needTime = (_wantCollected - _currCollected) / _collectionRate;
                float wantTime = _pTimeRemaining;
                if (needTime > wantTime)
                {
                    result = true;
                }
            }
            else
            {
                // No collections in the last sample period always counts as falling behind.
                result = true;
            }

            _isCollectionRateDirty = false;
        }

        return result;
    }

    protected override void OnMessageShown()
    {
        if (_isCollectInOrder && _pIsActive)
        {
            _pIsWantNavigation = true;
        }
    }

    protected override void OnUpdateProgressionStats()
    {
        playerProgressionFacade progress = playerProgressionFacade.Instance;

        if (progress == null)
        {
            Debug.LogError("playerprogressionfacade = NULL");
            return;
        }

        progress.setCurrentCollected(_currCollected, _pUid, OnCheckAchieved(), _pIsTimedGoal, _pGoalTimer);
    }

    protected override bool SetConfigValue(IPath path, LitJson.JsonData valueData)
    {
        bool assigned = true;

        switch (path._pFullPath)
        {
            case "collectionTarget":
                ReadInt(valueData, value => { _collectionTarget = value; },
                    msg => { Debug.LogWarning("Failed to read collection target: " + msg); });
                break;
            case "targetItemsName":
                ReadString(valueData, value => { _targetName = value; },
                    msg => { Debug.LogWarning("Failed to read target items name: " + msg); });
                break;
            case "targetItems":
                ReadString(valueData, value => { _targetItemsId = value; },
                    msg => { Debug.LogWarning("Failed to read target items id: " + msg); });
                break;
            case "collectInOrder":
                ReadBool(valueData, value => { _isCollectInOrder = value; },
                    msg => { Debug.LogWarning("Failed to read 'collect in order' setting: " + msg); });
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
            case "collectionTarget":
                valueData = new LitJson.JsonData(_collectionTarget);
                break;
            case "targetItemsName":
                valueData = new LitJson.JsonData(_targetName);
                break;
            case "targetItems":
                valueData = new LitJson.JsonData(_targetItemsId);
                break;
            case "collectInOrder":
                valueData = new LitJson.JsonData(_isCollectInOrder);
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
        base.OnPostConfig();

        // do string->enum conversion
        if (!_pMissionDef._pIsOutOfContext)
        {
            ParseTargetItemsId();
        }
    }


    //-------------------------------------------------------------------------
    // GameplayGoal->IGameplayItem

    public int getCurrentCollected()
    {
        return _currCollected;
    }

    public string getItemName()
    {
        return _targetName;
    }

    protected override void OnCreateGoal()
    {
        _targetName = "items";
        _samplePeriod = 10f;
    }


    //-------------------------------------------------------------------------
    // Event handling

    void OnItemEnterVortex(CollectableItem item)
    {
        if (_isCollectInOrder)
        {
            CheckActivateNextItem(item);
        }
    }



    /// <summary>
    /// Advancing the order runs before the target check, so an ordered item still unlocks the next
    /// one even if it is not itself a target.
    /// </summary>
    void OnItemCollected(CollectableItem item)
    {
        if (_isCollectInOrder)
        {
            CheckActivateNextItem(item);
        }

        bool isTarget = false;

        if (_targetItems != null
            && _targetItems.Contains(item))
        {
            isTarget = true;
        }
        else if (_targetPickups != null
            && _targetPickups.Contains(item._pPickupType))
        {
            isTarget = true;
        }

        if (isTarget)
        {
            OnTargetCollected(item);
        }
    }

    /// <summary>
    /// Only the item at the current index advances the sequence; collecting anything else, or an
    /// item out of order, does nothing.
    /// </summary>
    void CheckActivateNextItem(CollectableItem eventItem)
    {
        if (!_isCollectInOrder
            || _targetItems == null
            || _targetIndex < 0 || _targetIndex >= _targetItems.Count
            || _targetItems[_targetIndex] != eventItem)
        {
            return;
        }

        _targetIndex++;

        // Past the last item the index equals Count and nothing more is activated; navigation then
        // targets no item.
        if (_targetIndex >= 0 && _targetIndex < _targetItems.Count
            && _targetItems[_targetIndex] != null)
        {
            _targetItems[_targetIndex].gameObject.SetActive(true);
            _pIsWantNavigation = true;
        }
    }

    void OnTargetCollected(CollectableItem item)
    {
        _currCollected++;

        // should make sense to display progress only when we have started the mission?
        if (_progressGuiId >= 0 && !_pIsAchieved)
        {
            _pSession.SetDynamicCounter(_progressGuiId, _currCollected);
        }
    }


    //-------------------------------------------------------------------------
    // Goal completion prediction



    void UpdateCollectionRate(float dt)
    {
        // Rate is items per second over the last full period, e.g. 3 items in 10s gives 0.3; the
        // baseline then moves to the current count.
        _sampleTimer += dt;

        if (_sampleTimer >= _samplePeriod)
        {
            _collectionRate = (_currCollected - _sampleCollected) / _sampleTimer;
            _isCollectionRateDirty = true;

            _sampleTimer = 0f;
            _sampleCollected = _currCollected;
        }
    }


    //-------------------------------------------------------------------------
    // Utility methods


    void ParseTargetItemsId()
    {
        // Reset targets
        _targetItems = new List<CollectableItem>();
        _targetPickups = new List<EPickupType>(8);

        if (_targetItemsId == null)
        {
            return;
        }

        // Comma-separated ids; entries starting with '#' name a pickup type, anything else
        // triggers an object search.
        string[] idsArray = _targetItemsId.Split(',');

        if (idsArray.Length == 0)
        {
            return;
        }

        for (int i = 0; i < idsArray.Length; i++)
        {
            string id = idsArray[i].Trim();

            if (id.Length == 0)
            {
                continue;
            }

            if (id.StartsWith("#"))
            {
                // Parse pickup type
                EPickupType type = ParsePickupType(id.Substring(1));
                if (type == EPickupType.NULL)
                {
                    Debug.LogWarning(_pLogTag + "Unrecognized pickup type: " + id);
                }
                else
                {
                    _targetPickups.Add(type);
                }
            }
            else
            {
                // Find targets.

                this.FindObjects(
                    this._targetItems,
                    id,
                    item => (_pMissionDef == null || _pMissionDef.IsLocalAreaObject(item.gameObject))
                );
            }
        }
    }

    /// <summary>
    /// Case-insensitive match; unknown names map to NULL, which the caller logs and drops.
    /// </summary>
    static EPickupType ParsePickupType(string typeStr)
    {
        if (typeStr.ToUpper() == "GAMECURRENCY")
        {
            return EPickupType.GAME_CURRENCY;
        }
        else if (typeStr.ToUpper() == "PREMIUMCURRENCY")
        {
            return EPickupType.PREMIUM_CURRENCY;
        }
        else
        {
            return EPickupType.NULL;
        }
    }


}
