using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The daily login reward run, by the real date: a reward can be collected once on each date after
/// the last collection, and it pays the day of the run after the one last collected. Kept in
/// PlayerPrefs (keys prefixed with GlobalDefines._prePend) and read there at each call: "rewardDay"
/// the day of the run last collected (0 = none), "rewardDate" the date of that collection
/// (yyyy-MM-dd). The first launch saves its own date, so the first reward comes the next day.
/// </summary>
public class DailyRewardFacade : MonoBehaviour
{
	private const string DAY_KEY = "rewardDay";
	private const string DATE_KEY = "rewardDate";
	private const string DATE_FORMAT = "yyyy-MM-dd";

	private static DailyRewardFacade _instance = null;
	public static DailyRewardFacade Instance { get { return _instance; } }

	private void Awake()
	{
		_instance = this;

		if (PlayerPrefsFacade.GetString(GameDefines.GlobalDefines._prePend + DATE_KEY) == string.Empty)
		{
			SaveToday();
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
	/// Whole days from the date of the last collection (or of the first launch) to today.
	/// </summary>
	public TimeSpan getElaspedTime()
	{
		string saved = PlayerPrefsFacade.GetString(GameDefines.GlobalDefines._prePend + DATE_KEY);
		return DateTime.Today - DateTime.ParseExact(saved, DATE_FORMAT, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Whether today's reward is still to collect: the date has changed since the last collection.
	/// </summary>
	public bool canCollectReward()
	{
		return getElaspedTime().Days >= 1;
	}

	/// <summary>
	/// The day of the run that today pays (from 1): the day last collected, plus one while today's
	/// reward is still to collect.
	/// </summary>
	public int getRewardDay()
	{
		int day = PlayerPrefsFacade.GetInt(GameDefines.GlobalDefines._prePend + DAY_KEY);
		return canCollectReward() ? day + 1 : day;
	}

	/// <summary>
	/// Starts the run again: the next reward is day 1. Every caller passes false.
	/// </summary>
	public void resetRewards(bool option)
	{
		PlayerPrefsFacade.SetInt(GameDefines.GlobalDefines._prePend + DAY_KEY, 0);
	}

	/// <summary>
	/// Today's reward is collected: saves its day of the run and today's date.
	/// </summary>
	public void rewardCollected()
	{
		PlayerPrefsFacade.SetInt(GameDefines.GlobalDefines._prePend + DAY_KEY, getRewardDay());
		SaveToday();
	}

	private void SaveToday()
	{
		PlayerPrefsFacade.SetString(GameDefines.GlobalDefines._prePend + DATE_KEY, DateTime.Today.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
	}
}
