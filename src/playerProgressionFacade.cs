using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's save: level and XP, cowbells and moolah, tutorial stage, per-mission goal
/// stats, rewards and social flags. Level, XP and currencies are kept in PlayerPrefs (keys
/// prefixed with GlobalDefines._prePend); a new player starts at level 0 with nothing.
/// </summary>
public class playerProgressionFacade : MonoBehaviour, IPlayerLevelSource
{
	private const string LEVEL_KEY = "level";
	private const string XP_KEY = "xp";
	private const string COWBELLS_KEY = "cowbells";
	private const string PREMIUM_KEY = "premium";

	// --- Nested types ---

	/// <summary>
	/// Saved results of one mission.
	/// </summary>
	public class MissionStats
	{
		public bool _unlocked;
		public bool _proMedal;
		public float _highScore;
		public List<boostStats> _boostGoals = new List<boostStats>();
		public List<collectStats> _collectedGoals = new List<collectStats>();
		public List<comboStats> _comboGoals = new List<comboStats>();
		public List<destroyStats> _destroyedGoals = new List<destroyStats>();
		public List<mowStats> _mowGoals = new List<mowStats>();
		public List<pointsStats> _pointGoals = new List<pointsStats>();
	}

	/// <summary>
	/// Saved state of one goal, by goal uid; one class per goal kind.
	/// </summary>
	public class boostStats { public int _uid; public bool _achieved; }
	public class collectStats { public int _uid; public bool _achieved; }
	public class comboStats { public int _uid; public bool _achieved; }
	public class destroyStats { public int _uid; public bool _achieved; }
	public class mowStats { public int _uid; public bool _achieved; }
	public class pointsStats { public int _uid; public bool _achieved; }

	// --- Singleton ---

	private static playerProgressionFacade _instance = null;
	public static playerProgressionFacade Instance { get { return _instance; } }

	// --- State ---

	private int _playerLevel;
	private int _playerXP;
	private int _playerCowBells;
	private int _playerPremiumCurrency;
	private int _tutorialLevel;
	private int _moolahRewardedForLogin;
	private bool _hasLiked;
	private bool _hasFollowed;

	public int _pPlayerLevel { get { return _playerLevel; } }
	public int _pPlayerXP { get { return _playerXP; } }
	public int _pPlayerCowBells { get { return _playerCowBells; } }
	public int _pPlayerPremiumCurrency { get { return _playerPremiumCurrency; } }
	public int _pTutorialLevel { get { return _tutorialLevel; } set { _tutorialLevel = value; } }
	/// <summary>
	/// Moolah given for the last login (0 when none).
	/// </summary>
	public int _pMoolahRewardedForLogin { get { return _moolahRewardedForLogin; } }
	public bool _pHasLiked { get { return _hasLiked; } }
	public bool _pHasFollowed { get { return _hasFollowed; } }

	/// <summary>
	/// Best score saved for the current mission.
	/// </summary>
	public float _pCurrentMissionHighScore
	{
		get { throw new NotImplementedException(); }
	}

	/// <summary>
	/// The mission session being played.
	/// </summary>
	public MissionSession _pSession
	{
		get { throw new NotImplementedException(); }
	}

	// --- Unity methods ---

	private void Awake()
	{
		_instance = this;
		LoadPlayerData();
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	// --- Level and XP ---

	/// <summary>
	/// How far xp (the player's XP total) is through the given level, 0..1, from the XP each level
	/// requires in the player levels config. 1 at the last level; 0 when the level is unknown.
	/// </summary>
	public static float GetPlayerXPFraction(int level, int xp)
	{
		if (PlayerLevelsDataManager._pInstance == null)
		{
			return 0f;
		}

		PlayerLevelData current = PlayerLevelsDataManager._pInstance.GetLevelData(level);
		if (current == null)
		{
			return 0f;
		}

		PlayerLevelData next = PlayerLevelsDataManager._pInstance.GetLevelData(level + 1);
		int span = next != null ? next._pXpRequired - current._pXpRequired : 0;
		if (span <= 0)
		{
			return 1f;
		}

		return Mathf.Clamp01((float)(xp - current._pXpRequired) / span);
	}

	/// <summary>
	/// Adds XP; true when the player went up a level.
	/// </summary>
	public bool playerGainXP(int xp)
	{
		throw new NotImplementedException();
	}

	// --- Currencies ---

	/// <summary>
	/// Adds amount of the currency; a negative amount spends.
	/// </summary>
	public void awardCurrency(int amount, Currencies currency)
	{
		switch (currency)
		{
			case Currencies.COW_BELLS:
				_playerCowBells += amount;
				break;
			case Currencies.POUND_NOTES:
				_playerPremiumCurrency += amount;
				break;
		}
	}

	public void OnSuccessfulPurchase(string productId)
	{
		throw new NotImplementedException();
	}

	// --- Saving ---

	/// <summary>
	/// Writes level, XP and currencies to PlayerPrefs.
	/// </summary>
	public void SavePlayerData()
	{
		string prePend = GameDefines.GlobalDefines._prePend;
		PlayerPrefsFacade.SetInt(prePend + LEVEL_KEY, _playerLevel);
		PlayerPrefsFacade.SetInt(prePend + XP_KEY, _playerXP);
		PlayerPrefsFacade.SetInt(prePend + COWBELLS_KEY, _playerCowBells);
		PlayerPrefsFacade.SetInt(prePend + PREMIUM_KEY, _playerPremiumCurrency);
	}

	public void SavePlayerDataOnline()
	{
		throw new NotImplementedException();
	}

	public void SaveCurrentMission(bool achievedProMedal)
	{
		throw new NotImplementedException();
	}

	public void SaveAllMissionDataOnline(Action onComplete)
	{
		throw new NotImplementedException();
	}

	public void setBoostInventory(int boostType, int level)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Reads level, XP, currencies and the tutorial stage from PlayerPrefs (0 when absent).
	/// </summary>
	private void LoadPlayerData()
	{
		string prePend = GameDefines.GlobalDefines._prePend;
		_playerLevel = PlayerPrefsFacade.GetInt(prePend + LEVEL_KEY, 0);
		_playerXP = PlayerPrefsFacade.GetInt(prePend + XP_KEY, 0);
		_playerCowBells = PlayerPrefsFacade.GetInt(prePend + COWBELLS_KEY, 0);
		_playerPremiumCurrency = PlayerPrefsFacade.GetInt(prePend + PREMIUM_KEY, 0);
		_tutorialLevel = PlayerPrefsFacade.GetInt(prePend + TutorialManager.TUTORIAL_LEVEL, 0);
	}

	// --- Mission stats ---

	public MissionStats getMissionStats(int progressionIndex)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Saved stats of a mission; may be null.
	/// </summary>
	public MissionStats getSavedMissionSessionStats(int missionIndex, bool create)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Saved stats of the current mission; may be null.
	/// </summary>
	public MissionStats getSavedMissionSessionStats()
	{
		throw new NotImplementedException();
	}

	public bool IsAchieved(MissionGoal goal, int progressionIndex)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Whether the goal's XP reward has already been given.
	/// </summary>
	public bool GetRewarded(int goalId, EMissionGoal goalType)
	{
		throw new NotImplementedException();
	}

	public void SetRewarded(int goalId, EMissionGoal goalType)
	{
		throw new NotImplementedException();
	}

	public void setBoost(bool achieved, int uid, bool isTimed, float timer)
	{
		throw new NotImplementedException();
	}

	public void setCurrentCollected(int collected, int uid, bool achieved, bool isTimed, float timer)
	{
		throw new NotImplementedException();
	}

	public void setCombo(int bestCombo, bool achieved, int uid, bool isTimed, float timer)
	{
		throw new NotImplementedException();
	}

	public void setCurrentDestroyed(float destroyedPercent, int uid, bool achieved, bool isTimed, float timer)
	{
		throw new NotImplementedException();
	}

	public void setMowedGoal(int mowedPercent, bool achieved, int uid, bool isTimed, float timer)
	{
		throw new NotImplementedException();
	}

	public void setPoints(int score, bool achieved, int uid, bool isTimed, float usedTime)
	{
		throw new NotImplementedException();
	}

	// --- Social ---

	public void OnFacebookLike()
	{
		throw new NotImplementedException();
	}

	public void OnTwitterFollow()
	{
		throw new NotImplementedException();
	}

	public void OnFacebookInvite()
	{
		throw new NotImplementedException();
	}

	public void OnFacebookShare()
	{
		throw new NotImplementedException();
	}

	public void GetFacebookInviteReward(out int amount, out Currencies currency)
	{
		throw new NotImplementedException();
	}

	public void GetFacebookShareReward(out int amount, out Currencies currency)
	{
		throw new NotImplementedException();
	}
}
