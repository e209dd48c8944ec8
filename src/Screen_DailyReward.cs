/*
 * Shows daily reward slots as locked or ticked and pays out the reward for the current day. Awake
 * locks every slot and writes its amount. OnShowScreen reads the elapsed time and reward day from
 * DailyRewardFacade and resets progress after a gap of two or more days or past day five. It then
 * ticks and unlocks the first dayCount slots. OnSkipPressed records the collection, awards that
 * day's slot in its own currency, saves, and navigates to "Complete".
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Screen_DailyReward : ScreenBase
{
    public slotInfo[] _rewardSlots;

    protected override void Awake ()
    {
        base.Awake ();

        for (int i=0; i<_rewardSlots.Length; i++)
        {
            if (_rewardSlots[i]._tickIcon != null)
                _rewardSlots[i]._tickIcon.gameObject.SetActive(false);
            
            if (_rewardSlots[i]._lockIcon != null)
                _rewardSlots[i]._lockIcon.gameObject.SetActive(true);
            
            _rewardSlots[i]._amountText.text = _rewardSlots[i]._rewardAmount.ToString();
        }
    }

    private DailyRewardFacade _drf;

    [System.Serializable]
    public class slotInfo
    {
        public UISprite _tickIcon;
        public UISprite _lockIcon;
        public UILabel _amountText;
        public int _rewardAmount;
        public Currencies _currency;

        /// <summary>
        /// New slots default to zero cow bells until set in the inspector.
        /// </summary>
        public slotInfo()
        {
            _currency = Currencies.COW_BELLS;
            _rewardAmount = 0;
        }
    }

    protected override void OnShowScreen()
    {
        _drf = DailyRewardFacade.Instance;

        if (_drf == null)
        {
            Debug.LogWarning ("NO daily reward facade found");
            return;
        }

        TimeSpan elapsedtime = _drf.getElaspedTime();

        // A gap of two or more whole days resets progress; only the first slot is ticked and its
        // lock is left showing.
        if (elapsedtime.Days >= 2)
        {
            if (_rewardSlots[0]._tickIcon != null)
                _rewardSlots[0]._tickIcon.gameObject.SetActive(true);
    
            Debug.LogWarning ("reseting daily reward progress");
            _drf.resetRewards(false);
            return;
        }

        int dayCount = _drf.getRewardDay();

        if (dayCount > 5)
        {
            _drf.resetRewards(false);
            Debug.LogWarning ("all rewards collected <> reseting");
        }

        // Read again because the reset above changes the day.
        dayCount = _drf.getRewardDay();

        if (dayCount <= 0)
        {
            dayCount = 0;

            if (_rewardSlots[0]._tickIcon != null)
                _rewardSlots[0]._tickIcon.gameObject.SetActive(true);
            
            if (_rewardSlots[0]._lockIcon != null)
                _rewardSlots[0]._lockIcon.gameObject.SetActive(false);

            return;
        }

        if (Facades<TrackingFacade>.Instance != null)
        {
            var properties = new Dictionary<string, string>
            {
                {"Days", dayCount.ToString()}
            };
            Facades<TrackingFacade>.Instance.LogParameterMetric(
                "DailyReward", properties);
        }

        // The day count is how many slots are done; e.g. 3 ticks and unlocks slots 0, 1 and 2.
        for (int i=0; i<dayCount; i++)
        {
            if (_rewardSlots[i]._tickIcon != null)
                _rewardSlots[i]._tickIcon.gameObject.SetActive(true);
            
            if (_rewardSlots[i]._lockIcon != null)
                _rewardSlots[i]._lockIcon.gameObject.SetActive(false);
        }
    }

    public void OnSkipPressed()
    {
        _drf.rewardCollected();

        int dayCount = _drf.getRewardDay();

        // The day is 1-based here, so day 1 maps to slot 0; a day of 0 also stays on slot 0.
        if (dayCount > 0)
            dayCount--;

        int reward = _rewardSlots[dayCount]._rewardAmount;

        playerProgressionFacade ppf = playerProgressionFacade.Instance;

        if (ppf == null)
        {
            Debug.LogWarning("player progresssion facade NULL");
        }

        ppf.awardCurrency(reward, _rewardSlots[dayCount]._currency);

        ppf.SavePlayerData();

        Navigate ("Complete");
    }
}
