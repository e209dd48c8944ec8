using System;
using MirevexEngine;
using UnityEngine;
using GameDefines;

/// <summary>
/// The boosts: per-boost config (names, costs, required level), upgrade and unlock state, and
/// firing, running and cooling down boosts in a mission.
/// </summary>
public class ManagerBoost : MonoBehaviour
{
	// Singleton
	private static Singleton<ManagerBoost> _singleton = new Singleton<ManagerBoost>();
	public static ManagerBoost _pInstance { get { return _singleton._pInstance; } }
	public static bool _pExists { get { return _singleton._pExists; } }

	/// <summary>
	/// Raised when a boost becomes unlocked.
	/// </summary>
	public event Action<EBoostType> _pOnBoostUnlocked;

	// Unity methods

	private void Awake()
	{
		_singleton.Set(this);
	}

	private void OnDestroy()
	{
		_singleton.Unset(this);
	}

	// Config

	public string GetBoostName(EBoostType boostType)
	{
		throw new NotImplementedException();
	}

	public string GetBoostDescription(EBoostType boostType)
	{
		throw new NotImplementedException();
	}

	public int GetLevelRequired(EBoostType boostType)
	{
		throw new NotImplementedException();
	}

	public float GetBoostCostUnlockPremiumCurrency(EBoostType boostType)
	{
		throw new NotImplementedException();
	}

	public float GetBoostCostUpgradeGameCurrency(EBoostType boostType)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Re-reads the per-level boost values after the player levels config changed.
	/// </summary>
	public void OnPlayerLevelsDataChanged()
	{
		throw new NotImplementedException();
	}

	// Upgrade and unlock state

	/// <summary>
	/// Sets every boost's upgrade level from boostLevel(boost index).
	/// </summary>
	public void SetupBoostsForPlayer(Func<int, int> boostLevel)
	{
		throw new NotImplementedException();
	}

	public int GetBoostUpgradeLevel(EBoostType boostType)
	{
		throw new NotImplementedException();
	}

	public void SetBoostUpgradeLevel(EBoostType boostType, int level)
	{
		throw new NotImplementedException();
	}

	public void IncrementBoostUpgradeLevel(EBoostType boostType)
	{
		throw new NotImplementedException();
	}

	public bool IsBoostUnlocked(EBoostType boostType)
	{
		throw new NotImplementedException();
	}

	public void UnlockBoost(EBoostType boostType, bool usedPremiumCurrency)
	{
		throw new NotImplementedException();
	}

	// In mission

	public bool CanBoostBeActivated(EBoostType boostType)
	{
		throw new NotImplementedException();
	}

	public bool CanAffordBoostUsage(EBoostType boostType, out bool requiresPremiumCurrency, out int cost)
	{
		throw new NotImplementedException();
	}

	public bool CanAffordBoostUsage(EBoostType boostType, bool wasCoolingDown, out bool requiresPremiumCurrency, out int cost)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Starts the boost; true when it started.
	/// </summary>
	public bool TriggerBoost(EBoostType boostType, bool isTriggeredByInput)
	{
		throw new NotImplementedException();
	}

	public bool IsBoostActive(EBoostType boostType)
	{
		throw new NotImplementedException();
	}

	public bool IsBoostCoolingDown(EBoostType boostType)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Cool-down left, from 1 (just started) to 0 (ready).
	/// </summary>
	public float GetNormalizedCoolDownTimeRemaining(EBoostType boostType)
	{
		throw new NotImplementedException();
	}

	public void StopAllBoosts()
	{
		throw new NotImplementedException();
	}
}
