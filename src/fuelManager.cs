using System;
using UnityEngine;

/// <summary>
/// The milk-bottle fuel: maxFuel slots, each full or refilling until its refill time.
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
	/// When each refilling slot is full again; null while the slot is full.
	/// </summary>
	private DateTime?[] _refillTimesArray = new DateTime?[0];

	/// <summary>
	/// One refill time per slot, kept at maxFuel entries.
	/// </summary>
	private DateTime?[] _refillTimes
	{
		get
		{
			if (_refillTimesArray.Length != Math.Max(0, maxFuel))
			{
				Array.Resize(ref _refillTimesArray, Math.Max(0, maxFuel));
			}
			return _refillTimesArray;
		}
	}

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
	/// Number of full slots.
	/// </summary>
	public int getFuelCount()
	{
		int count = 0;
		for (int i = 0; i < _refillTimes.Length; i++)
		{
			if (!isRegenerating(i))
			{
				count++;
			}
		}
		return count;
	}

	public bool isRegenerating(int slot)
	{
		if (slot < 0 || slot >= _refillTimes.Length || !_refillTimes[slot].HasValue)
		{
			return false;
		}
		return _refillTimes[slot].Value > DateTime.UtcNow;
	}

	/// <summary>
	/// The refilling slot that is full soonest; -1 when none is refilling.
	/// </summary>
	public int findLeastTimeLeftSlot()
	{
		int best = -1;
		for (int i = 0; i < _refillTimes.Length; i++)
		{
			if (isRegenerating(i) && (best < 0 || _refillTimes[i].Value < _refillTimes[best].Value))
			{
				best = i;
			}
		}
		return best;
	}

	/// <summary>
	/// Time until the slot is full: x = hours, y = minutes; zero for a full slot.
	/// </summary>
	public Vector2 getFuelTime(int slot)
	{
		if (!isRegenerating(slot))
		{
			return Vector2.zero;
		}
		TimeSpan left = _refillTimes[slot].Value - DateTime.UtcNow;
		return new Vector2((int)left.TotalHours, left.Minutes);
	}

	/// <summary>
	/// Fills the refilling slot that is full soonest.
	/// </summary>
	public void addFuel()
	{
		int slot = findLeastTimeLeftSlot();
		if (slot >= 0)
		{
			_refillTimes[slot] = null;
		}
	}
}
