using System;
using System.Collections.Generic;
using LitJson;
using MirevexEngine;
using UnityEngine;
using GameDefines;

/// <summary>
/// The boosts: per-boost config (names, costs, required level), upgrade and unlock state, and
/// firing, running and cooling down boosts in a mission.
/// The config is the ConfigFiles default config (Boosts.json): an object per boost, keyed by its
/// EBoostType name, with levelRequired, unlockCost (premium currency), usageCost (game currency)
/// and, by upgrade level, lists upgradeCost (game currency, from that level to the next),
/// duration and coolDown (seconds) and effect; a list shorter than MAX_UPGRADE_LEVEL repeats its
/// last value. The effect of each boost, for its duration:
/// MAGNET: magnet radius (m, pulling at MAGNET_FORCE); SHIELD_MOWER: share of hit damage the mower
/// takes; SPEED: times the top speed (and acceleration sample speed); TIGHT_TURN: times the turn
/// sample speed (tighter turns at speed); DAMAGE: times the mower, tail and blade impacts; RADIUS:
/// times the vortex radius; REVERSE_TIME: seconds added to the mission clock (kept); BAR_HEALTH:
/// times the mower's maximum health (health rises with it); TAIL: times the tail container size,
/// and the tail is filled; POWER_PLAY: none (no mower setter is its own; the shed never equips it
/// and the web demo never charges it).
/// An upgrade level of 0 is a boost never bought: it is unlocked only once the player's level
/// reaches its level required, and then counts as level 1.
/// </summary>
public class ManagerBoost : InitialisationObject, ConfigData.ITarget
{
	private const int MAX_UPGRADE_LEVEL = 10;
	private const float MAGNET_FORCE = 10f;
	private const int NUM_BOOSTS = (int)EBoostType.NUM_BOOST_TYPES;

	// Singleton
	private static Singleton<ManagerBoost> _singleton = new Singleton<ManagerBoost>();
	public static ManagerBoost _pInstance { get { return _singleton._pInstance; } }
	public static bool _pExists { get { return _singleton._pExists; } }

	/// <summary>
	/// Raised when a boost becomes unlocked.
	/// </summary>
	public event Action<EBoostType> _pOnBoostUnlocked;

	/// <summary>
	/// Config values by path without index ("SPEED.duration"); a single value is a list of one.
	/// </summary>
	private readonly Dictionary<string, float[]> _config = new Dictionary<string, float[]>();
	private readonly int[] _upgradeLevels = new int[NUM_BOOSTS];
	private readonly float[] _activeTimeLeft = new float[NUM_BOOSTS];
	private readonly float[] _coolDownTimeLeft = new float[NUM_BOOSTS];
	/// <summary>
	/// Per active boost: puts back the mower values from before it (null: nothing to put back).
	/// </summary>
	private readonly Action[] _undoEffects = new Action[NUM_BOOSTS];
	/// <summary>
	/// The session the boosts run in; they stop when it finishes or changes (a level left or
	/// reloaded).
	/// </summary>
	private MissionSession _session;
	/// <summary>
	/// In the web demo, WebDemo keeps the cowbells and charges a boost's use itself.
	/// </summary>
	private bool _isWebDemo;

	#region ConfigData.ITarget Methods

	void ConfigData.ITarget.SetValue(ConfigData.IPath path, JsonData valueData)
	{
		int last = path._pElements.Count - 1;
		ConfigData.ReadFloat(valueData, (float value) =>
		{
			if (path._pIndices[last].HasValue)
			{
				_config[path.Subpath(0, last)._pFullPath][path._pIndices[last].Value] = value;
			}
			else
			{
				_config[path._pFullPath] = new float[] { value };
			}
		});
	}

	JsonData ConfigData.ITarget.GetValue(ConfigData.IPath path)
	{
		return null;
	}

	void ConfigData.ITarget.SetArrayLength(ConfigData.IPath path, int length)
	{
		_config[path._pFullPath] = new float[length];
	}

	int ConfigData.ITarget.GetArrayLength(ConfigData.IPath path)
	{
		return 0;
	}

	void ConfigData.ITarget.BeginRead(ConfigData.IPath path)
	{
	}

	void ConfigData.ITarget.EndRead(ConfigData.IPath path)
	{
	}

	ConfigData.ITarget ConfigData.ITarget.GetTarget(ConfigData.IPath path)
	{
		return this;
	}

	#endregion

	// Unity methods

	protected override void Awake()
	{
		base.Awake();
		_singleton.Set(this);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		_singleton.Unset(this);
	}

	public override void startInitialising()
	{
		ConfigFiles configFiles = GetComponent<ConfigFiles>();
		configFiles.Initialise();
		ConfigData.ReadConfig(this, configFiles._pDefaultConfigData);
		_isWebDemo = FindObjectOfType(typeof(WebDemo)) != null;
		_currentState = InitialisationState.FINISHED;
	}

	/// <summary>
	/// Boosts run and cool down only while the mission plays; they stop when it is over.
	/// </summary>
	private void Update()
	{
		MissionSession session = MissionManager._pInstance != null ? MissionManager._pInstance._pCurrentSession : null;
		if (session != _session || (session != null && session._pIsFinished))
		{
			StopAllBoosts();
			_session = session;
		}
		if (session == null || !session._pIsPlaying)
		{
			return;
		}

		for (int i = 0; i < NUM_BOOSTS; i++)
		{
			if (_activeTimeLeft[i] > 0f)
			{
				_activeTimeLeft[i] -= Time.deltaTime;
				if (_activeTimeLeft[i] <= 0f)
				{
					FinishBoost((EBoostType)i);
				}
			}
			else if (_coolDownTimeLeft[i] > 0f)
			{
				_coolDownTimeLeft[i] = Mathf.Max(0f, _coolDownTimeLeft[i] - Time.deltaTime);
			}
		}
	}

	// Config

	public string GetBoostName(EBoostType boostType)
	{
		return GlobalDefines.GetLocalisedBoostName(boostType);
	}

	public string GetBoostDescription(EBoostType boostType)
	{
		return LocalisationFacade.Instance.GetString("Boosts.Description." + boostType);
	}

	public int GetLevelRequired(EBoostType boostType)
	{
		return (int)GetConfigValue(boostType, "levelRequired", 1);
	}

	public float GetBoostCostUnlockPremiumCurrency(EBoostType boostType)
	{
		return GetConfigValue(boostType, "unlockCost", 1);
	}

	/// <summary>
	/// The cost of the next upgrade, from the boost's current level.
	/// </summary>
	public float GetBoostCostUpgradeGameCurrency(EBoostType boostType)
	{
		return GetConfigValue(boostType, "upgradeCost", GetBoostUpgradeLevel(boostType));
	}

	/// <summary>
	/// Nothing of the boosts comes from the player levels config: the mower facade has stopped
	/// the running boosts before it configured the mower again.
	/// </summary>
	public void OnPlayerLevelsDataChanged()
	{
	}

	// Upgrade and unlock state

	/// <summary>
	/// Sets every boost's upgrade level from boostLevel(boost index) (0: never bought).
	/// </summary>
	public void SetupBoostsForPlayer(Func<int, int> boostLevel)
	{
		for (int i = 0; i < NUM_BOOSTS; i++)
		{
			_upgradeLevels[i] = boostLevel(i);
		}
	}

	/// <summary>
	/// 1 to MAX_UPGRADE_LEVEL for an unlocked boost, 0 for a locked one or an empty slot.
	/// </summary>
	public int GetBoostUpgradeLevel(EBoostType boostType)
	{
		if (boostType == EBoostType.NUM_BOOST_TYPES)
		{
			return 0;
		}
		int level = _upgradeLevels[(int)boostType];
		return level == 0 && IsBoostUnlocked(boostType) ? 1 : level;
	}

	public void SetBoostUpgradeLevel(EBoostType boostType, int level)
	{
		if (boostType == EBoostType.NUM_BOOST_TYPES)
		{
			return;
		}
		_upgradeLevels[(int)boostType] = level;
	}

	public void IncrementBoostUpgradeLevel(EBoostType boostType)
	{
		_upgradeLevels[(int)boostType] = Mathf.Min(GetBoostUpgradeLevel(boostType) + 1, MAX_UPGRADE_LEVEL);
	}

	/// <summary>
	/// Bought, or the player's level has reached the boost's level required.
	/// </summary>
	public bool IsBoostUnlocked(EBoostType boostType)
	{
		return _upgradeLevels[(int)boostType] > 0 || playerProgressionFacade.Instance._pPlayerLevel >= GetLevelRequired(boostType);
	}

	/// <summary>
	/// The boost is bought at level 1. The caller charges the currency.
	/// </summary>
	public void UnlockBoost(EBoostType boostType, bool usedPremiumCurrency)
	{
		_upgradeLevels[(int)boostType] = Mathf.Max(_upgradeLevels[(int)boostType], 1);
		if (_pOnBoostUnlocked != null)
		{
			_pOnBoostUnlocked(boostType);
		}
	}

	/// <summary>
	/// The player's level rose from previousLevel: each boost never bought whose level required it
	/// has now reached is unlocked.
	/// </summary>
	public void OnPlayerLevelChanged(int previousLevel)
	{
		for (int i = 0; i < NUM_BOOSTS; i++)
		{
			if (_upgradeLevels[i] == 0 && GetLevelRequired((EBoostType)i) > previousLevel && IsBoostUnlocked((EBoostType)i))
			{
				UnlockBoost((EBoostType)i, false);
			}
		}
	}

	// In mission

	/// <summary>
	/// An unlocked boost, neither running nor cooling down, while the mission plays.
	/// </summary>
	public bool CanBoostBeActivated(EBoostType boostType)
	{
		return IsBoostUnlocked(boostType) && !IsBoostActive(boostType) && !IsBoostCoolingDown(boostType)
			&& MissionManager._pInstance != null && MissionManager._pInstance._pIsMissionPlaying;
	}

	public bool CanAffordBoostUsage(EBoostType boostType, out bool requiresPremiumCurrency, out int cost)
	{
		return CanAffordBoostUsage(boostType, IsBoostCoolingDown(boostType), out requiresPremiumCurrency, out cost);
	}

	/// <summary>
	/// A use costs the boost's usage cost in game currency, cooling down or not.
	/// </summary>
	public bool CanAffordBoostUsage(EBoostType boostType, bool wasCoolingDown, out bool requiresPremiumCurrency, out int cost)
	{
		requiresPremiumCurrency = false;
		cost = (int)GetConfigValue(boostType, "usageCost", 1);
		int cowBells = _isWebDemo ? WebDemo._pPlayerCowBells : playerProgressionFacade.Instance._pPlayerCowBells;
		return cowBells >= cost;
	}

	/// <summary>
	/// Starts the boost; true when it started. Its use is charged (by WebDemo in the web demo,
	/// from the event's currency flag), its effect applied for its duration at its upgrade level.
	/// </summary>
	public bool TriggerBoost(EBoostType boostType, bool isTriggeredByInput)
	{
		bool requiresPremiumCurrency;
		int cost;
		if (!CanBoostBeActivated(boostType) || !CanAffordBoostUsage(boostType, out requiresPremiumCurrency, out cost))
		{
			return false;
		}

		if (!_isWebDemo)
		{
			playerProgressionFacade.Instance.awardCurrency(-cost, Currencies.COW_BELLS);
		}
		int level = GetBoostUpgradeLevel(boostType);
		_activeTimeLeft[(int)boostType] = GetConfigValue(boostType, "duration", level);
		_undoEffects[(int)boostType] = ApplyEffect(boostType, GetConfigValue(boostType, "effect", level));
		GameplayEvents._pBoostTriggered.OnEvent(boostType, isTriggeredByInput, cost > 0);
		return true;
	}

	public bool IsBoostActive(EBoostType boostType)
	{
		return _activeTimeLeft[(int)boostType] > 0f;
	}

	public bool IsBoostCoolingDown(EBoostType boostType)
	{
		return _coolDownTimeLeft[(int)boostType] > 0f;
	}

	/// <summary>
	/// Cool-down left, from 1 (just started) to 0 (ready).
	/// </summary>
	public float GetNormalizedCoolDownTimeRemaining(EBoostType boostType)
	{
		return _coolDownTimeLeft[(int)boostType] / GetConfigValue(boostType, "coolDown", GetBoostUpgradeLevel(boostType));
	}

	/// <summary>
	/// Ends the running boosts (their effects undone) and clears every cool-down.
	/// </summary>
	public void StopAllBoosts()
	{
		for (int i = 0; i < NUM_BOOSTS; i++)
		{
			if (IsBoostActive((EBoostType)i))
			{
				EndBoost((EBoostType)i);
			}
			_coolDownTimeLeft[i] = 0f;
		}
	}

	// Private

	private float GetConfigValue(EBoostType boostType, string key, int level)
	{
		float[] values = _config[boostType + "." + key];
		return values[Mathf.Clamp(level - 1, 0, values.Length - 1)];
	}

	private void FinishBoost(EBoostType boostType)
	{
		EndBoost(boostType);
		_coolDownTimeLeft[(int)boostType] = GetConfigValue(boostType, "coolDown", GetBoostUpgradeLevel(boostType));
	}

	private void EndBoost(EBoostType boostType)
	{
		_activeTimeLeft[(int)boostType] = 0f;
		if (_undoEffects[(int)boostType] != null)
		{
			_undoEffects[(int)boostType]();
			_undoEffects[(int)boostType] = null;
		}
		GameplayEvents._pBoostFinished.OnEvent(boostType);
	}

	/// <summary>
	/// Applies the boost's effect to the mower (see the class summary); returns what undoes it.
	/// The values that the mower facade gives for the player's level are the base values.
	/// </summary>
	private Action ApplyEffect(EBoostType boostType, float effect)
	{
		MowerFacade mower = Facades<MowerFacade>.Instance;
		switch (boostType)
		{
			case EBoostType.MAGNET:
			{
				float radius = mower._pMagnetRadius;
				float force = mower._pMagnetForce;
				mower._pMagnetRadius = effect;
				mower._pMagnetForce = MAGNET_FORCE;
				return () => { mower._pMagnetRadius = radius; mower._pMagnetForce = force; };
			}
			case EBoostType.SHIELD_MOWER:
			{
				float shieldLevel = mower._pMowerShieldLevel;
				mower._pMowerShieldLevel = effect;
				return () => { mower._pMowerShieldLevel = shieldLevel; };
			}
			case EBoostType.SPEED:
			{
				float topSpeedMph, accelSampleSpeedMph, accelSampleTime, baseTopSpeedMph, baseAccelSampleSpeedMph, baseAccelSampleTime;
				mower.GetMowerPerformance(out topSpeedMph, out accelSampleSpeedMph, out accelSampleTime);
				mower.GetMowerPerformanceForPlayerLevel(out baseTopSpeedMph, out baseAccelSampleSpeedMph, out baseAccelSampleTime);
				mower.SetMowerPerformance(baseTopSpeedMph * effect, baseAccelSampleSpeedMph * effect, accelSampleTime);
				return () => { mower.SetMowerPerformance(topSpeedMph, accelSampleSpeedMph, accelSampleTime); };
			}
			case EBoostType.TIGHT_TURN:
			{
				float turnSampleSpeedMph, turnSampleRadius, baseTurnSampleSpeedMph, baseTurnSampleRadius;
				mower.GetMowerHandling(out turnSampleSpeedMph, out turnSampleRadius);
				mower.GetMowerHandlingForPlayerLevel(out baseTurnSampleSpeedMph, out baseTurnSampleRadius);
				mower.SetMowerHandling(baseTurnSampleSpeedMph * effect, turnSampleRadius);
				return () => { mower.SetMowerHandling(turnSampleSpeedMph, turnSampleRadius); };
			}
			case EBoostType.DAMAGE:
			{
				float mowerImpact = mower._pMowerImpactMultiplier;
				float tailImpact = mower._pTailImpactMultiplier;
				float bladeImpact = mower._pBladeImpactMultiplier;
				mower._pMowerImpactMultiplier = mower._pMowerImpactMultiplierForPlayerLevel * effect;
				mower._pTailImpactMultiplier = mower._pTailImpactMultiplierForPlayerLevel * effect;
				mower._pBladeImpactMultiplier = mower._pBladeImpactMultiplierForPlayerLevel * effect;
				return () => { mower._pMowerImpactMultiplier = mowerImpact; mower._pTailImpactMultiplier = tailImpact; mower._pBladeImpactMultiplier = bladeImpact; };
			}
			case EBoostType.RADIUS:
			{
				float vortexRadius = mower._pVortexRadius;
				mower._pVortexRadius = vortexRadius * effect;
				return () => { mower._pVortexRadius = vortexRadius; };
			}
			case EBoostType.REVERSE_TIME:
			{
				MissionManager._pInstance._pCurrentSession.ExtendTime(effect);
				return null;
			}
			case EBoostType.BAR_HEALTH:
			{
				float healthMax = mower._pMowerHealthMax;
				mower._pMowerHealthMax = healthMax * effect;
				mower._pMowerHealth += mower._pMowerHealthMax - healthMax;
				return () => { mower._pMowerHealthMax = healthMax; mower._pMowerHealth = Mathf.Min(mower._pMowerHealth, healthMax); };
			}
			case EBoostType.TAIL:
			{
				float containerSize = mower._pTailContainerSize;
				mower._pTailContainerSize = containerSize * effect;
				mower.FillTail();
				return () => { mower._pTailContainerSize = containerSize; };
			}
			default:
				return null;
		}
	}
}
