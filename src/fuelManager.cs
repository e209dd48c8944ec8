using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The milk-bottle fuel: maxFuel slots. PlayerPrefs hold it, read whenever asked: the full slots
/// (DatabaseManager.FUELINVENTORY_KEY) and, for each slot refilling, when it is full again
/// (DatabaseManager.FUELSTAMPS_KEY: UTC ticks, comma separated). Refilling goes by the real clock,
/// so it goes on while the game is closed. The full slots come first: slot i is full while i is
/// below the fuel count, and the refilling slots follow, soonest full first.
/// </summary>
public class fuelManager : MonoBehaviour
{
	private static fuelManager _instance = null;
	public static fuelManager Instance { get { return _instance; } }

	/// <summary>
	/// Number of fuel slots (milk bottles).
	/// </summary>
	public int maxFuel = 5;

	/// <summary>
	/// Seconds that a used slot takes to fill again.
	/// </summary>
	public float _regenerationTime = 1800f;

	/// <summary>
	/// The fuel count when the resource bar was last refreshed for it.
	/// </summary>
	private int _refreshedFuelCount = -1;

	private void Awake()
	{
		_instance = this;
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// Any change of the fuel (a slot used, bought or full again) shows on the resource bar.
	/// </summary>
	private void Update()
	{
		int fuel = getFuelCount();
		if (fuel != _refreshedFuelCount && Screen_ResourceBar.Instance != null)
		{
			_refreshedFuelCount = fuel;
			Screen_ResourceBar.Instance.Refresh();
		}
	}

	/// <summary>
	/// Number of full slots.
	/// </summary>
	public int getFuelCount()
	{
		return loadFuel(new List<DateTime>());
	}

	public bool isRegenerating(int slot)
	{
		List<DateTime> refills = new List<DateTime>();
		int fuel = loadFuel(refills);
		return slot >= fuel && slot < fuel + refills.Count;
	}

	/// <summary>
	/// The refilling slot that is full soonest; -1 when none is refilling.
	/// </summary>
	public int findLeastTimeLeftSlot()
	{
		List<DateTime> refills = new List<DateTime>();
		int fuel = loadFuel(refills);
		return refills.Count > 0 ? fuel : -1;
	}

	/// <summary>
	/// Time until the slot is full: x = hours, y = minutes; zero for a full slot.
	/// </summary>
	public Vector2 getFuelTime(int slot)
	{
		List<DateTime> refills = new List<DateTime>();
		int index = slot - loadFuel(refills);
		if (index < 0 || index >= refills.Count)
		{
			return Vector2.zero;
		}
		TimeSpan left = refills[index] - DateTime.UtcNow;
		return new Vector2((int)left.TotalHours, left.Minutes);
	}

	/// <summary>
	/// Fills the refilling slot that is full soonest.
	/// </summary>
	public void addFuel()
	{
		List<DateTime> refills = new List<DateTime>();
		int fuel = loadFuel(refills);
		if (refills.Count > 0)
		{
			refills.RemoveAt(0);
			saveFuel(fuel + 1, refills);
		}
	}

	/// <summary>
	/// Uses a full slot, which starts refilling; nothing when no slot is full.
	/// </summary>
	public void useFuel()
	{
		List<DateTime> refills = new List<DateTime>();
		int fuel = loadFuel(refills);
		if (fuel > 0)
		{
			refills.Add(DateTime.UtcNow.AddSeconds(_regenerationTime));
			saveFuel(fuel - 1, refills);
		}
	}

	/// <summary>
	/// The saved full slots (all of them when nothing is saved), with the refilling ones whose time has
	/// passed; the refill times of the others go into refills, soonest first.
	/// </summary>
	private int loadFuel(List<DateTime> refills)
	{
		string prePend = GameDefines.GlobalDefines._prePend;
		int fuel = PlayerPrefsFacade.GetInt(prePend + DatabaseManager.FUELINVENTORY_KEY, maxFuel);
		foreach (string stamp in PlayerPrefsFacade.GetString(prePend + DatabaseManager.FUELSTAMPS_KEY).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			DateTime refill = new DateTime(long.Parse(stamp), DateTimeKind.Utc);
			if (refill > DateTime.UtcNow)
			{
				refills.Add(refill);
			}
			else
			{
				fuel++;
			}
		}
		refills.Sort();
		return fuel;
	}

	private void saveFuel(int fuel, List<DateTime> refills)
	{
		string prePend = GameDefines.GlobalDefines._prePend;
		PlayerPrefsFacade.SetInt(prePend + DatabaseManager.FUELINVENTORY_KEY, fuel);
		PlayerPrefsFacade.SetString(prePend + DatabaseManager.FUELSTAMPS_KEY, string.Join(",", refills.ConvertAll(refill => refill.Ticks.ToString()).ToArray()));
	}
}
