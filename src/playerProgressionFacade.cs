using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The player's save: level and XP, cowbells and moolah, tutorial stage, per-mission goal
/// stats, rewards and social flags. Level, XP and currencies are kept in PlayerPrefs (keys
/// prefixed with GlobalDefines._prePend); a new player starts at level 0 with nothing. Each mission's
/// stats are kept under "mission" + its progression index as MissionStats JSON, and each goal whose
/// XP was given under "rewarded" + mission index + "." + goal uid + "." + goal kind.
/// </summary>
public class playerProgressionFacade : MonoBehaviour, IPlayerLevelSource
{
	private const string LEVEL_KEY = "level";
	private const string XP_KEY = "xp";
	private const string COWBELLS_KEY = "cowbells";
	private const string PREMIUM_KEY = "premium";
	private const string MISSION_KEY = "mission";
	private const string REWARDED_KEY = "rewarded";
	private const string BOOST_KEY = "boost";
	private const string LIKED_KEY = "liked";
	private const string FOLLOWED_KEY = "followed";
	private const string SHARED_KEY = "shared";
	private const string INVITED_KEY = "invited";
	private const string LOGIN_REWARDED_KEY = "loginRewarded";
	/// <summary>
	/// Moolah paid once each for the Facebook like, the Twitter follow (the title and
	/// Screen_FreeMoolah show a reward of 30), the first login, a share and an invite.
	/// </summary>
	private const int SOCIAL_REWARD = 30;

	// --- Nested types ---

	/// <summary>
	/// Saved results of one mission: unlocked (the first always is, the next once it is won), pro
	/// medal and high score, and the goals achieved: one list per goal kind that reports its stats,
	/// and one for the kinds that report none (Exit, Health, Time).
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
		public List<goalStats> _otherGoals = new List<goalStats>();
	}

	/// <summary>
	/// Saved state of one goal, by goal uid; one class per goal kind.
	/// </summary>
	public class goalStats { public int _uid; public bool _achieved; }
	public class boostStats : goalStats { }
	public class collectStats : goalStats { }
	public class comboStats : goalStats { }
	public class destroyStats : goalStats { }
	public class mowStats : goalStats { }
	public class pointsStats : goalStats { }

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
	private bool _hasShared;
	private bool _hasInvited;
	private bool _isLoginRewarded;
	/// <summary>
	/// Mission stats read or made so far, by progression index.
	/// </summary>
	private Dictionary<int, MissionStats> _missionStats = new Dictionary<int, MissionStats>();
	private consumableInventory _consumables = new consumableInventory();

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
	/// The game changers applied to the next mission, saved.
	/// </summary>
	public consumableInventory _pConsumables { get { return _consumables; } }

	/// <summary>
	/// Best score saved for the current mission.
	/// </summary>
	public float _pCurrentMissionHighScore
	{
		get { return getSavedMissionSessionStats()._highScore; }
	}

	/// <summary>
	/// The mission session being played.
	/// </summary>
	public MissionSession _pSession
	{
		get { return MissionManager._pInstance == null ? null : MissionManager._pInstance._pCurrentSession; }
	}

	// --- Unity methods ---

	private void Awake()
	{
		_instance = this;
		LoadPlayerData();
		DatabaseManager._pOnLoginStatusChanged += OnLoginStatusChanged;
	}

	private void OnDestroy()
	{
		DatabaseManager._pOnLoginStatusChanged -= OnLoginStatusChanged;
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// One frame in, once every screen has registered (registering resets the boost screen's slots):
	/// ManagerBoost gets the saved boost levels (0 for one never bought) and saves each unlock from
	/// then on, the boost screen gets its saved slots, the slots the player's level gives are opened,
	/// and the tutorial loads its saved progress.
	/// </summary>
	private IEnumerator Start()
	{
		yield return null;

		ManagerBoost boosts = ManagerBoost._pInstance;
		boosts.SetupBoostsForPlayer(boostIndex => PlayerPrefsFacade.GetInt(GameDefines.GlobalDefines._prePend + BOOST_KEY + boostIndex, 0));
		boosts._pOnBoostUnlocked += boostType => setBoostInventory((int)boostType, boosts.GetBoostUpgradeLevel(boostType));
		Screen_BoostSelect.Instance.loadBoostsSlots();
		OpenBoostSlotsForLevel();
		TutorialManager.Instance.loadTutorialProgress();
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
	/// Adds XP and saves it; true when the player went up a level (to each level whose XP required
	/// the total reaches). A level up is passed on to Screen_BoostSelect before this returns, so the
	/// boost slot it unlocks is raised while the caller listens.
	/// </summary>
	public bool playerGainXP(int xp)
	{
		int oldLevel = _playerLevel;
		_playerXP += xp;

		PlayerLevelData next = PlayerLevelsDataManager._pInstance.GetLevelData(_playerLevel + 1);
		while (next != null && _playerXP >= next._pXpRequired)
		{
			_playerLevel++;
			next = PlayerLevelsDataManager._pInstance.GetLevelData(_playerLevel + 1);
		}

		SavePlayerData();

		if (_playerLevel == oldLevel)
		{
			return false;
		}

		if (ManagerBoost._pExists)
		{
			ManagerBoost._pInstance.OnPlayerLevelChanged(oldLevel);
		}
		if (Screen_BoostSelect.Instance != null)
		{
			Screen_BoostSelect.Instance.OnPlayerLevelChanged();
			OpenBoostSlotsForLevel();
		}
		return true;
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
		if (Screen_ResourceBar.Instance != null)
		{
			Screen_ResourceBar.Instance.Refresh();
		}
	}

	/// <summary>
	/// After any purchase: the shop has credited what it sold and saved it here, so the player's
	/// save goes to the game server too.
	/// </summary>
	public void OnSuccessfulPurchase(string productId)
	{
		SavePlayerDataOnline();
	}

	// --- Saving ---

	/// <summary>
	/// Writes level, XP, currencies and the social rewards paid to PlayerPrefs.
	/// </summary>
	public void SavePlayerData()
	{
		string prePend = GameDefines.GlobalDefines._prePend;
		PlayerPrefsFacade.SetInt(prePend + LEVEL_KEY, _playerLevel);
		PlayerPrefsFacade.SetInt(prePend + XP_KEY, _playerXP);
		PlayerPrefsFacade.SetInt(prePend + COWBELLS_KEY, _playerCowBells);
		PlayerPrefsFacade.SetInt(prePend + PREMIUM_KEY, _playerPremiumCurrency);
		PlayerPrefsFacade.SetInt(prePend + LIKED_KEY, _hasLiked ? 1 : 0);
		PlayerPrefsFacade.SetInt(prePend + FOLLOWED_KEY, _hasFollowed ? 1 : 0);
		PlayerPrefsFacade.SetInt(prePend + SHARED_KEY, _hasShared ? 1 : 0);
		PlayerPrefsFacade.SetInt(prePend + INVITED_KEY, _hasInvited ? 1 : 0);
		PlayerPrefsFacade.SetInt(prePend + LOGIN_REWARDED_KEY, _isLoginRewarded ? 1 : 0);
	}

	/// <summary>
	/// While logged in, sends level, XP, currencies, the furthest mission unlocked and the data
	/// (the game changers, boost slots and tutorial progress) to the game server.
	/// </summary>
	public void SavePlayerDataOnline()
	{
		if (DatabaseManager.Instance == null || !DatabaseManager.Instance._pIsLoggedIn)
		{
			return;
		}

		JsonData data = new JsonData();
		data[DatabaseManager.CHANGER_KEY] = JsonMapper.ToObject(_consumables.serializeConsumableInventory());
		data[DatabaseManager.BOOSTSLOTS_KEY] = JsonMapper.ToObject(Screen_BoostSelect.Instance.serializeSlots());
		data[DatabaseManager.TUTORIAL_KEY] = JsonMapper.ToObject(TutorialManager.Instance.serializeTutorialData());

		int progression = 0;
		MissionStats next;
		while ((next = getSavedMissionSessionStats(progression + 1, false)) != null && next._unlocked)
		{
			progression++;
		}

		DatabaseManager.Instance.saveUserData(_playerLevel, _playerXP, _playerCowBells, _playerPremiumCurrency, progression, data.ToJson(), null, null);
	}

	/// <summary>
	/// Saves the outcome of the session just played for the current mission: the pro medal once
	/// achieved, the best score, the goals of the kinds that report no stats (the others saved
	/// themselves when achieved, through the set* methods), and a won mission unlocks the next one.
	/// While logged in, the missions and the player go to the game server too.
	/// </summary>
	public void SaveCurrentMission(bool achievedProMedal)
	{
		int missionIndex = GameDefines.GlobalDefines._pCurrentMissionIndex;
		MissionStats stats = getSavedMissionSessionStats(missionIndex, true);
		_pSession.ForEachGoal(delegate(MissionGoal goal)
		{
			if (goal._pType == EMissionGoal.Exit || goal._pType == EMissionGoal.Health || goal._pType == EMissionGoal.Time)
			{
				SetGoalStats(stats._otherGoals, goal._pUid, goal._pIsAchieved);
			}
		}, false);
		stats._proMedal |= achievedProMedal;
		stats._highScore = Mathf.Max(stats._highScore, ManagerPoints._pInstance._pTotalMissionScore);
		SaveMissionStats(missionIndex);

		if (_pSession._pHasWon)
		{
			getSavedMissionSessionStats(missionIndex + 1, true)._unlocked = true;
			SaveMissionStats(missionIndex + 1);
			// Winning the mission that the tutorial stage teaches moves the tutorial on (stages 0 to
			// 2 are missions 0 to 2; the tutorial itself ends stage 3 on the map).
			if (_tutorialLevel == missionIndex && _tutorialLevel < 3)
			{
				_tutorialLevel++;
				TutorialManager.Instance.saveTutorialProgress(false);
			}
		}

		SaveAllMissionDataOnline(null);
		SavePlayerDataOnline();
	}

	/// <summary>
	/// While logged in, sends each unlocked mission's best score and stats to the game server;
	/// onComplete runs once the server has answered them all.
	/// </summary>
	public void SaveAllMissionDataOnline(Action onComplete)
	{
		JobCounter jobs = new JobCounter(delegate()
		{
			if (onComplete != null)
			{
				onComplete();
			}
		});
		jobs.BeginJob();
		if (DatabaseManager.Instance != null && DatabaseManager.Instance._pIsLoggedIn)
		{
			MissionStats stats;
			for (int i = 0; (stats = getSavedMissionSessionStats(i, false)) != null && stats._unlocked; i++)
			{
				jobs.BeginJob();
				DatabaseManager.Instance.saveMission(i, (int)stats._highScore, JsonMapper.ToJson(stats), response => jobs.EndJob(), response => jobs.EndJob());
			}
		}
		jobs.EndJob();
	}

	/// <summary>
	/// A login to the game server: a new player's save goes up to the server, and a returning
	/// player's comes down from it in place of the local one. The first login pays its reward.
	/// </summary>
	private void OnLoginStatusChanged(DatabaseManager.ELoginStatusChange changeType, DatabaseManager.LoginResponseData responseData)
	{
		_moolahRewardedForLogin = 0;
		if (changeType != DatabaseManager.ELoginStatusChange.LOGIN_NEW && changeType != DatabaseManager.ELoginStatusChange.LOGIN_RETURNING)
		{
			return;
		}

		if (changeType == DatabaseManager.ELoginStatusChange.LOGIN_RETURNING)
		{
			LoadPlayerDataOnline(responseData);
		}
		if (PayOnce(ref _isLoginRewarded))
		{
			_moolahRewardedForLogin = SOCIAL_REWARD;
		}
		if (changeType == DatabaseManager.ELoginStatusChange.LOGIN_NEW)
		{
			SaveAllMissionDataOnline(null);
		}
		SavePlayerDataOnline();
	}

	/// <summary>
	/// Takes the returning player's level, XP, currencies and data from the login, then (the login
	/// waiting for it) each mission's stats from the game server, and saves them locally.
	/// </summary>
	private void LoadPlayerDataOnline(DatabaseManager.LoginResponseData responseData)
	{
		_playerLevel = responseData._level.Value;
		_playerXP = responseData._xp.Value;
		_playerCowBells = responseData._cowbells.Value;
		_playerPremiumCurrency = responseData._premium.Value;
		SavePlayerData();
		if (!string.IsNullOrEmpty(responseData._data))
		{
			JsonData data = JsonMapper.ToObject(responseData._data);
			_consumables.parseSerialisedConsumableInventory(data[DatabaseManager.CHANGER_KEY]);
			_consumables.saveInventory(false);
			_consumables.loadInventory();
			Screen_BoostSelect.Instance.parseSerialisedSlots(data[DatabaseManager.BOOSTSLOTS_KEY]);
			Screen_BoostSelect.Instance.saveBoostsSlot(false);
			TutorialManager.Instance.parseSerializedTutorialData(data[DatabaseManager.TUTORIAL_KEY]);
			TutorialManager.Instance.saveTutorialProgress(false);
		}

		DatabaseManager.Instance.ExtendLogin();
		DatabaseManager.Instance.getMissionData(delegate(List<FormDataEntry[]> response)
		{
			foreach (FormDataEntry[] row in response)
			{
				List<FormDataEntry[]> rowOnly = new List<FormDataEntry[]> { row };
				string mission = DatabaseManager.findIdIn(rowOnly, DatabaseManager.MISSION_KEY);
				string stats = DatabaseManager.findIdIn(rowOnly, DatabaseManager.DATA_KEY);
				if (mission != null && !string.IsNullOrEmpty(stats))
				{
					_missionStats[int.Parse(mission)] = JsonMapper.ToObject<MissionStats>(stats);
					SaveMissionStats(int.Parse(mission));
				}
			}
			DatabaseManager.Instance.EndLoginExtension();
		}, response => DatabaseManager.Instance.EndLoginExtension(), -1);
	}

	/// <summary>
	/// Saves the boost's upgrade level (boostType is its EBoostType index); Start gives it back to
	/// ManagerBoost.
	/// </summary>
	public void setBoostInventory(int boostType, int level)
	{
		PlayerPrefsFacade.SetInt(GameDefines.GlobalDefines._prePend + BOOST_KEY + boostType, level);
	}

	/// <summary>
	/// Unlocks the boost slots after the first that the player's level gives: its base boost slots,
	/// and one more when it allows the extra slot.
	/// </summary>
	private void OpenBoostSlotsForLevel()
	{
		PlayerLevelData levelData = PlayerLevelsDataManager._pInstance.GetLevelData(_playerLevel);
		int slots = levelData._pBaseBoostSlots + (levelData._pIsExtraBoostSlotAllowed ? 1 : 0);
		for (int slot = 1; slot < slots; slot++)
		{
			if (!Screen_BoostSelect.Instance.IsBoostSlotUnlocked(slot))
			{
				Screen_BoostSelect.Instance.UnlockBoostSlot(slot, false);
			}
		}
	}

	/// <summary>
	/// Reads level, XP, currencies, the tutorial stage and the social rewards paid from PlayerPrefs (0 when
	/// absent), and the consumable inventory (empty when absent).
	/// </summary>
	private void LoadPlayerData()
	{
		string prePend = GameDefines.GlobalDefines._prePend;
		_playerLevel = PlayerPrefsFacade.GetInt(prePend + LEVEL_KEY, 0);
		_playerXP = PlayerPrefsFacade.GetInt(prePend + XP_KEY, 0);
		_playerCowBells = PlayerPrefsFacade.GetInt(prePend + COWBELLS_KEY, 0);
		_playerPremiumCurrency = PlayerPrefsFacade.GetInt(prePend + PREMIUM_KEY, 0);
		_tutorialLevel = PlayerPrefsFacade.GetInt(prePend + TutorialManager.TUTORIAL_LEVEL, 0);
		_hasLiked = PlayerPrefsFacade.GetInt(prePend + LIKED_KEY, 0) != 0;
		_hasFollowed = PlayerPrefsFacade.GetInt(prePend + FOLLOWED_KEY, 0) != 0;
		_hasShared = PlayerPrefsFacade.GetInt(prePend + SHARED_KEY, 0) != 0;
		_hasInvited = PlayerPrefsFacade.GetInt(prePend + INVITED_KEY, 0) != 0;
		_isLoginRewarded = PlayerPrefsFacade.GetInt(prePend + LOGIN_REWARDED_KEY, 0) != 0;
		_consumables.loadInventory();
	}

	// --- Mission stats ---

	/// <summary>
	/// The mission's stats, never null (a mission never saved has blank ones).
	/// </summary>
	public MissionStats getMissionStats(int progressionIndex)
	{
		return getSavedMissionSessionStats(progressionIndex, true);
	}

	/// <summary>
	/// Saved stats of a mission, read from PlayerPrefs on first use; when none are saved, new blank
	/// ones if create, else null.
	/// </summary>
	public MissionStats getSavedMissionSessionStats(int missionIndex, bool create)
	{
		MissionStats stats;
		if (_missionStats.TryGetValue(missionIndex, out stats))
		{
			return stats;
		}

		string json = PlayerPrefsFacade.GetString(GameDefines.GlobalDefines._prePend + MISSION_KEY + missionIndex);
		if (json != string.Empty)
		{
			stats = JsonMapper.ToObject<MissionStats>(json);
		}
		else if (create)
		{
			stats = new MissionStats();
			stats._unlocked = (missionIndex == 0);
		}
		else
		{
			return null;
		}

		_missionStats[missionIndex] = stats;
		return stats;
	}

	/// <summary>
	/// Stats of the current mission, never null.
	/// </summary>
	public MissionStats getSavedMissionSessionStats()
	{
		return getSavedMissionSessionStats(GameDefines.GlobalDefines._pCurrentMissionIndex, true);
	}

	/// <summary>
	/// Whether the goal was achieved in a play of the mission.
	/// </summary>
	public bool IsAchieved(MissionGoal goal, int progressionIndex)
	{
		MissionStats stats = getSavedMissionSessionStats(progressionIndex, false);
		if (stats == null)
		{
			return false;
		}

		switch (goal._pType)
		{
			case EMissionGoal.Boost: return IsAchieved(stats._boostGoals, goal._pUid);
			case EMissionGoal.Collect: return IsAchieved(stats._collectedGoals, goal._pUid);
			case EMissionGoal.Combo: return IsAchieved(stats._comboGoals, goal._pUid);
			case EMissionGoal.Destroy: return IsAchieved(stats._destroyedGoals, goal._pUid);
			case EMissionGoal.Mow: return IsAchieved(stats._mowGoals, goal._pUid);
			case EMissionGoal.Points: return IsAchieved(stats._pointGoals, goal._pUid);
		}
		return IsAchieved(stats._otherGoals, goal._pUid);
	}

	/// <summary>
	/// Whether the XP reward of the current mission's goal has already been given.
	/// </summary>
	public bool GetRewarded(int goalId, EMissionGoal goalType)
	{
		return PlayerPrefsFacade.GetInt(RewardedKey(goalId, goalType)) != 0;
	}

	public void SetRewarded(int goalId, EMissionGoal goalType)
	{
		PlayerPrefsFacade.SetInt(RewardedKey(goalId, goalType), 1);
	}

	// The goals of the current mission report here when achieved, and are saved at once.

	public void setBoost(bool achieved, int uid, bool isTimed, float timer)
	{
		SetGoalStats(getSavedMissionSessionStats()._boostGoals, uid, achieved);
	}

	public void setCurrentCollected(int collected, int uid, bool achieved, bool isTimed, float timer)
	{
		SetGoalStats(getSavedMissionSessionStats()._collectedGoals, uid, achieved);
	}

	public void setCombo(int bestCombo, bool achieved, int uid, bool isTimed, float timer)
	{
		SetGoalStats(getSavedMissionSessionStats()._comboGoals, uid, achieved);
	}

	public void setCurrentDestroyed(float destroyedPercent, int uid, bool achieved, bool isTimed, float timer)
	{
		SetGoalStats(getSavedMissionSessionStats()._destroyedGoals, uid, achieved);
	}

	public void setMowedGoal(int mowedPercent, bool achieved, int uid, bool isTimed, float timer)
	{
		SetGoalStats(getSavedMissionSessionStats()._mowGoals, uid, achieved);
	}

	public void setPoints(int score, bool achieved, int uid, bool isTimed, float usedTime)
	{
		SetGoalStats(getSavedMissionSessionStats()._pointGoals, uid, achieved);
	}

	private static bool IsAchieved(IEnumerable<goalStats> goals, int uid)
	{
		foreach (goalStats goal in goals)
		{
			if (goal._uid == uid)
			{
				return goal._achieved;
			}
		}
		return false;
	}

	/// <summary>
	/// Marks the current mission's goal achieved (once achieved it stays so) and saves the mission.
	/// </summary>
	private void SetGoalStats<T>(List<T> goals, int uid, bool achieved) where T : goalStats, new()
	{
		T goal = goals.Find(g => g._uid == uid);
		if (goal == null)
		{
			goal = new T();
			goal._uid = uid;
			goals.Add(goal);
		}
		goal._achieved |= achieved;
		SaveMissionStats(GameDefines.GlobalDefines._pCurrentMissionIndex);
	}

	private void SaveMissionStats(int missionIndex)
	{
		PlayerPrefsFacade.SetString(GameDefines.GlobalDefines._prePend + MISSION_KEY + missionIndex, JsonMapper.ToJson(_missionStats[missionIndex]));
	}

	private static string RewardedKey(int goalId, EMissionGoal goalType)
	{
		return GameDefines.GlobalDefines._prePend + REWARDED_KEY + GameDefines.GlobalDefines._pCurrentMissionIndex + "." + goalId + "." + goalType;
	}

	// --- Social ---

	/// <summary>
	/// Pays the social reward unless isPaid says it was paid before, and saves; true when paid.
	/// </summary>
	private bool PayOnce(ref bool isPaid)
	{
		bool isPaying = !isPaid;
		if (isPaying)
		{
			isPaid = true;
			awardCurrency(SOCIAL_REWARD, Currencies.POUND_NOTES);
		}
		SavePlayerData();
		return isPaying;
	}

	/// <summary>
	/// The Facebook page was opened to like it: pays the reward the first time only.
	/// </summary>
	public void OnFacebookLike()
	{
		PayOnce(ref _hasLiked);
	}

	/// <summary>
	/// The Twitter page was opened to follow it: pays the reward the first time only.
	/// </summary>
	public void OnTwitterFollow()
	{
		PayOnce(ref _hasFollowed);
	}

	/// <summary>
	/// Friends were invited: pays the reward the first time only.
	/// </summary>
	public void OnFacebookInvite()
	{
		PayOnce(ref _hasInvited);
	}

	/// <summary>
	/// A result was shared: pays the reward the first time only.
	/// </summary>
	public void OnFacebookShare()
	{
		PayOnce(ref _hasShared);
	}

	/// <summary>
	/// The reward an invite still pays, which the invite buttons show (0 once paid).
	/// </summary>
	public void GetFacebookInviteReward(out int amount, out Currencies currency)
	{
		amount = _hasInvited ? 0 : SOCIAL_REWARD;
		currency = Currencies.POUND_NOTES;
	}

	/// <summary>
	/// The reward a share still pays, which the share button shows (0 once paid).
	/// </summary>
	public void GetFacebookShareReward(out int amount, out Currencies currency)
	{
		amount = _hasShared ? 0 : SOCIAL_REWARD;
		currency = Currencies.POUND_NOTES;
	}
}
