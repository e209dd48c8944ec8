/*
 * Keeps one lasting instance that tracks a cowbell currency balance, a single configured boost
 * type and level, and a local high-score table. Awake keeps the first instance, destroys any later
 * one, and subscribes to gameplay currency and boost events. startInitialising then sets up zone
 * data and the default player name, loads saved scores from PlayerPrefsFacade and configures
 * boosts. Most state lives in static fields, and the _p accessors read inspector values from the
 * instance, falling back to defaults when there is none. Scores pass through RefreshScores, which
 * filters, sorts and trims them, before being read, written or merged with NPC scores for display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebDemo : InitialisationObject
{
	/// <summary>
	/// Serializable so the NPC score list can be edited in the inspector.
	/// </summary>
	[Serializable]
	public class ScoreEntry
	{
		public int _score;

		public string _name;

		public string _fbid;

		public ScoreEntry(int score, string name, string fbid)
		{
			_score = score;
			_name = name;
			_fbid = fbid;
		}
	}

	/// <summary>
	/// GetHighScores calls this once per shown row with the row index, the shared rank and the
	/// entry fields.
	/// </summary>
	public delegate void DGetHighScoresAction(int index, int pos, int score, string name, string fbid);

	private const string LOG_TAG = "[WebDemoInitialiser] ";

	private const string SAVE_KEY_SCORE_COUNT = "sc";

	private const string SAVE_KEY_SCORE_VALUE = "sv";

	private const string SAVE_KEY_SCORE_NAME = "sn";

	private const string APPSTORE_REGION_LOCALISATION_MACRO = "[APPSTOREREGION]";

	private const string APPSTORE_REGION_BOOT_PARAM = "APPSTOREREGION";

	/// <summary>
	/// The first instance to wake; until it exists the static accessors below return their fallback
	/// values.
	/// </summary>
	private static WebDemo _instance = null;

	[SerializeField]
	private int _initCowbellCount;

	[SerializeField]
	private int _maxSavedScores = 10;

	[SerializeField]
	private List<ScoreEntry> _npcScores;

	[SerializeField]
	private string _playerFbid;

	[SerializeField]
	private GameDefines.EBoostType _boostType;

	[SerializeField]
	private int _boostLevel;

	private static int _cowbellCount;

	private static List<ScoreEntry> _savedScores;

	private static List<ScoreEntry> _highScores;

	private static string _defaultPlayerName;

	private static string _lastPlayerName;

	private static int _pInitCowbellCount => (_instance == null) ? 0 : _instance._initCowbellCount;

	private static int _pMaxSavedScores => (_instance == null) ? 0 : _instance._maxSavedScores;

	private static List<ScoreEntry> _pNpcScores => (_instance == null) ? null : _instance._npcScores;

	/// <summary>
	/// Prefers the name from the last successful SaveScore over the localised default.
	/// </summary>
	public static string _pDefaultPlayerName => (!string.IsNullOrEmpty(_lastPlayerName)) ? _lastPlayerName : _defaultPlayerName;

	private static string _pPlayerFbid => (_instance == null) ? null : _instance._playerFbid;

	private static GameDefines.EBoostType _pBoostType => (_instance == null) ? GameDefines.EBoostType.NUM_BOOST_TYPES : _instance._boostType;

	private static int _pBoostLevel => (_instance == null) ? 1 : _instance._boostLevel;

	public static int _pPlayerCowBells
	{
		get
		{
			return _cowbellCount;
		}
		set
		{
			_cowbellCount = value;
		}
	}

	/// <summary>
	/// A later copy destroys itself and returns before subscribing, so the static handlers are
	/// added only once and awards are not counted twice.
	/// </summary>
	protected override void Awake()
	{
		if (_instance != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		_instance = this;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		base.Awake();
		GameplayEvents._pGameCurrencyAwarded._pCallbacks += OnGameCurrencyAwarded;
		GameplayEvents._pBoostTriggered._pCallbacks += OnBoostTriggered;
	}

	public override void startInitialising()
	{
		Initialise();
		// Initialise runs synchronously, so the state can be set to FINISHED straight after it.
		_currentState = InitialisationState.FINISHED;
	}

	public static void OnShowBriefScreen()
	{
		GameDefines.GlobalDefines.SetCurrentMission(0);
		GameDefines.GlobalDefines._pBoostLeft = _pBoostType;
	}

	public static void OnInitMission()
	{
		GameDefines.GlobalDefines._pBoostLeft = _pBoostType;
		// Each mission start resets the balance to the inspector start value.
		_cowbellCount = _pInitCowbellCount;
	}

	public static void AwardCurrency(int amount, Currencies currency)
	{
		if (currency == Currencies.COW_BELLS)
		{
			// Negative amounts spend cowbells, and the balance is clamped at zero; for example 5 +
			// (-8) gives 0.
			_cowbellCount += amount;
			if (_cowbellCount < 0)
			{
				_cowbellCount = 0;
			}
		}
	}

	public static void SaveScore(int score, string name)
	{
		if (score <= 0)
		{
			Debug.LogError(LOG_TAG + "invalid score: " + score);
			return;
		}
		if (string.IsNullOrEmpty(name))
		{
			Debug.LogError(LOG_TAG + "invalid name: " + name);
			return;
		}
		if (_savedScores == null)
		{
			_savedScores = new List<ScoreEntry>(1);
		}
		// The list is filtered, sorted and trimmed before it is persisted, so with the default
		// maximum of 10 a score lower than all ten stored ones is dropped at once.
		_savedScores.Add(new ScoreEntry(score, name, _pPlayerFbid));
		RefreshSavedScores();
		WriteSavedScores();
		// Set only after a valid save, so it then becomes _pDefaultPlayerName.
		_lastPlayerName = name;
	}

	public static bool GetTopSavedScore(out int score, out string name)
	{
		// Refreshing first makes index 0 the highest stored score.
		RefreshSavedScores();
		score = -1;
		name = null;
		if (_savedScores == null)
		{
			return false;
		}
		if (_savedScores.Count == 0)
		{
			return false;
		}
		if (_savedScores[0] == null)
		{
			return false;
		}
		score = _savedScores[0]._score;
		name = _savedScores[0]._name;
		return true;
	}

	public static void GetHighScores(int maxCount, DGetHighScoresAction action)
	{
		RefreshHighScores(maxCount);
		if (_highScores == null)
		{
			return;
		}
		if (action == null)
		{
			return;
		}
		// Equal scores share a rank because pos only moves to i + 1 when the score changes; scores
		// 50, 50, 30 give positions 1, 1, 3.
		int pos = 1;
		int lastScore = -1;
		int count = _highScores.Count;
		if (count > maxCount)
		{
			count = maxCount;
		}
		for (int i = 0; i < count; i++)
		{
			if (_highScores[i] == null)
			{
				continue;
			}
			if (_highScores[i]._score != lastScore)
			{
				pos = i + 1;
				lastScore = _highScores[i]._score;
			}
			action(i, pos, _highScores[i]._score, _highScores[i]._name, _highScores[i]._fbid);
		}
	}

	public static int GetBoostLevel(GameDefines.EBoostType boostType)
	{
		// Only the configured boost type gets the configured level, and every other type gets 1,
		// while the setup callback in Initialise gives the others 0.
		if (boostType == _pBoostType)
		{
			return _pBoostLevel;
		}
		return 1;
	}

	public static void OnPurchaseFullGame(bool isApple)
	{
		// These are used when there is no LocalisationFacade instance.
		string url = "www.mirevex.example";
		string title = "_blank";
		if (LocalisationFacade.Instance != null)
		{
			if (isApple)
			{
				url = LocalisationFacade.Instance.GetString("PurchaseGame.AppleUrl");
				// The token is replaced with the APPSTOREREGION boot parameter only when that
				// parameter is set; otherwise the URL is left as it is.
				if (!string.IsNullOrEmpty(url) && url.Contains(APPSTORE_REGION_LOCALISATION_MACRO))
				{
					string bootParam = Extensions.GetBootParam(APPSTORE_REGION_BOOT_PARAM);
					if (!string.IsNullOrEmpty(bootParam))
					{
						url = url.Replace(APPSTORE_REGION_LOCALISATION_MACRO, bootParam);
					}
				}
			}
			else
			{
				url = LocalisationFacade.Instance.GetString("PurchaseGame.GoogleUrl");
			}
			title = LocalisationFacade.Instance.GetString("PurchaseGame.Title");
		}
		if (!string.IsNullOrEmpty(url))
		{
			// Both strings are placed inside single-quoted JavaScript literals, so they are
			// escaped to keep a quote or line break from ending the literal.
			Application.ExternalEval("window.open( '" + EscapeJsString(url) + "', '" + EscapeJsString(title) + "' )");
		}
	}

	private static string EscapeJsString(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return value;
		}
		// Backslashes are doubled first so the backslashes added after them are not doubled again;
		// for example it's becomes it\'s.
		return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
	}

	private static void Initialise()
	{
		GameDefines.GlobalDefines.SetUpZoneData();
		// Unlike OnPurchaseFullGame, this call does not check LocalisationFacade.Instance for
		// null.
		_defaultPlayerName = LocalisationFacade.Instance.GetString("SaveScore.DefaultName");
		ReadSavedScores();
		// Maps each boost index to a level: the configured boost gets _pBoostLevel, all others 0.
		ManagerBoost._pInstance.SetupBoostsForPlayer((int boostIndex) => (boostIndex != (int)_pBoostType) ? 0 : _pBoostLevel);
	}

	private static void OnGameCurrencyAwarded(int amount)
	{
		// Unlike AwardCurrency, this adds the amount without clamping at zero.
		_cowbellCount += amount;
	}

	private static void OnBoostTriggered(GameDefines.EBoostType boostType, bool wasCoolingDown, bool isUseCurrency)
	{
		// POWER_PLAY and boosts not paid with currency cost nothing here; otherwise cowbells are
		// deducted only when the boost is affordable and needs no premium currency.
		if (boostType != GameDefines.EBoostType.POWER_PLAY && isUseCurrency)
		{
			bool isRequiresPremiumCurrency = false;
			int costAmount = 0;
			bool canAfford = ManagerBoost._pInstance.CanAffordBoostUsage(boostType, wasCoolingDown, out isRequiresPremiumCurrency, out costAmount);
			if (canAfford && !isRequiresPremiumCurrency)
			{
				AwardCurrency(-costAmount, Currencies.COW_BELLS);
			}
			else
			{
				Debug.LogError("[WebDemo] OnBoostTriggered: canAfford=" + canAfford + ", isRequiresPremiumCurrency=" + isRequiresPremiumCurrency);
			}
		}
	}

	private static void RefreshScores(List<ScoreEntry> scores, int maxScores)
	{
		if (scores == null)
		{
			return;
		}
		int i = 0;
		while (i < scores.Count)
		{
			// After a removal i does not move on, so the element that shifts into place is checked
			// next.
			if (scores[i] == null || scores[i]._score <= 0 || string.IsNullOrEmpty(scores[i]._name))
			{
				scores.RemoveAt(i);
				continue;
			}
			i++;
		}
		// Sorts by descending score; List.Sort is not stable, so equal scores may swap order.
		scores.Sort((ScoreEntry a, ScoreEntry b) => b._score - a._score);
		if (scores.Count > maxScores)
		{
			// Keeps the first maxScores entries, so 12 entries with a maximum of 10 lose the two
			// lowest; a maximum of 0, as when there is no instance, empties the list.
			scores.RemoveRange(maxScores, scores.Count - maxScores);
		}
	}

	private static void RefreshSavedScores()
	{
		RefreshScores(_savedScores, _pMaxSavedScores);
	}

	private static void ReadSavedScores()
	{
		// The count is stored under sc, and each entry under sv or sn followed by its index, such
		// as sv0 and sn0.
		int count = PlayerPrefsFacade.GetInt(SAVE_KEY_SCORE_COUNT);
		if (count < 0)
		{
			Debug.LogError(LOG_TAG + "Read negative score count: " + count);
			count = 0;
		}
		_savedScores = new List<ScoreEntry>(count);
		for (int i = 0; i < count; i++)
		{
			// A bad entry is logged and skipped, so the rest of the table still loads.
			int score = PlayerPrefsFacade.GetInt(SAVE_KEY_SCORE_VALUE + i);
			if (score <= 0)
			{
				Debug.LogError(LOG_TAG + "Read invalid score: " + score + ", i=" + i);
				continue;
			}
			string name = PlayerPrefsFacade.GetString(SAVE_KEY_SCORE_NAME + i);
			if (string.IsNullOrEmpty(name))
			{
				Debug.LogError(LOG_TAG + "Read invalid name: " + name + ", i=" + i);
			}
			else
			{
				// Only score and name are stored, so each loaded entry takes the current inspector
				// fbid.
				_savedScores.Add(new ScoreEntry(score, name, _pPlayerFbid));
			}
		}
		RefreshSavedScores();
	}

	private static void WriteSavedScores()
	{
		RefreshSavedScores();
		if (_savedScores == null)
		{
			return;
		}
		// The refresh has already run, so count is at most _pMaxSavedScores.
		int count = _savedScores.Count;
		PlayerPrefsFacade.SetInt(SAVE_KEY_SCORE_COUNT, count);
		for (int i = 0; i < count; i++)
		{
			if (_savedScores[i] != null && _savedScores[i]._score > 0 && !string.IsNullOrEmpty(_savedScores[i]._name))
			{
				PlayerPrefsFacade.SetInt(SAVE_KEY_SCORE_VALUE + i, _savedScores[i]._score);
				PlayerPrefsFacade.SetString(SAVE_KEY_SCORE_NAME + i, _savedScores[i]._name);
			}
		}
	}

	private static void RefreshHighScores(int maxCount)
	{
		// Rebuilt from copies on every call, so trimming to maxCount leaves _savedScores and the
		// NPC list unchanged.
		_highScores = new List<ScoreEntry>();
		Action<List<ScoreEntry>> action = delegate(List<ScoreEntry> list)
		{
			if (list != null)
			{
				int count = list.Count;
				for (int i = 0; i < count; i++)
				{
					if (list[i] != null)
					{
						_highScores.Add(new ScoreEntry(list[i]._score, list[i]._name, list[i]._fbid));
					}
				}
			}
		};
		action(_savedScores);
		// Inspector NPC scores are merged with the saved ones and then ranked and trimmed
		// together.
		action(_pNpcScores);
		RefreshScores(_highScores, maxCount);
	}
}
