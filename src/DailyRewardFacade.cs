using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The daily login reward streak: the day reached (0 = next collection is day 1) and when the last
/// reward was collected, kept in PlayerPrefs. The first launch starts the clock, and a reward can
/// be collected once a day has passed since the last collection.
/// </summary>
public class DailyRewardFacade : MonoBehaviour
{
	private const string DAY_KEY = "rewardDay";
	private const string TIME_KEY = "rewardTime";

	private static DailyRewardFacade _instance = null;
	public static DailyRewardFacade Instance { get { return _instance; } }

	private int _rewardDay;
	private DateTime _lastCollectTime;

	private void Awake()
	{
		_instance = this;

		string prePend = GameDefines.GlobalDefines._prePend;
		_rewardDay = PlayerPrefsFacade.GetInt(prePend + DAY_KEY, 0);

		long ticks;
		string savedTime = PlayerPrefsFacade.GetString(prePend + TIME_KEY);
		if (long.TryParse(savedTime, NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks))
		{
			_lastCollectTime = new DateTime(ticks, DateTimeKind.Utc);
		}
		else
		{
			_lastCollectTime = DateTime.UtcNow;
			Save();
		}
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// Time since the last collection (or the first launch).
	/// </summary>
	public TimeSpan getElaspedTime()
	{
		return DateTime.UtcNow - _lastCollectTime;
	}

	public bool canCollectReward()
	{
		return getElaspedTime().Days >= 1;
	}

	/// <summary>
	/// Number of rewards collected in the current streak.
	/// </summary>
	public int getRewardDay()
	{
		return _rewardDay;
	}

	/// <summary>
	/// Starts the streak again from day 1. Every caller passes false.
	/// </summary>
	public void resetRewards(bool option)
	{
		_rewardDay = 0;
		Save();
	}

	public void rewardCollected()
	{
		_rewardDay++;
		_lastCollectTime = DateTime.UtcNow;
		Save();
	}

	private void Save()
	{
		string prePend = GameDefines.GlobalDefines._prePend;
		PlayerPrefsFacade.SetInt(prePend + DAY_KEY, _rewardDay);
		PlayerPrefsFacade.SetString(prePend + TIME_KEY, _lastCollectTime.Ticks.ToString(CultureInfo.InvariantCulture));
	}
}
