// Stand-in for the game-services facade (Game Center / Google Play Games): sign-in always succeeds, and the
// leaderboards keep the player's best score each, in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameServicesFacade : MonoBehaviour
{
	public static GameServicesFacade Instance { get; private set; }

	public bool _pIsSignedIn { get; private set; }
	public bool _pIsSigningIn { get; private set; }

	private readonly Dictionary<string, int> _bestScores = new Dictionary<string, int>();

	protected virtual void Awake()
	{
		Instance = this;
	}

	protected virtual void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void signIn()
	{
		signIn(null);
	}

	/// <summary>Signs the player in, then onResult runs.</summary>
	public void signIn(Action onResult)
	{
		_pIsSignedIn = true;
		_pIsSigningIn = false;
		Debug.Log("[GameServicesFacade] Signed in");
		if (onResult != null)
		{
			onResult();
		}
	}

	public void signOut(Action onResult)
	{
		_pIsSignedIn = false;
		if (onResult != null)
		{
			onResult();
		}
	}

	/// <summary>Keeps the score on the leaderboard when it is the player's best there.</summary>
	public void reportScore(string leaderboardId, int score)
	{
		int best;
		if (!_bestScores.TryGetValue(leaderboardId, out best) || score > best)
		{
			_bestScores[leaderboardId] = score;
		}
		Debug.Log("[GameServicesFacade] Score " + score + " on " + leaderboardId);
	}

	/// <summary>Shows the leaderboard: the player's best score there.</summary>
	public void showLeaderboardUI(string leaderboardId)
	{
		if (!_pIsSignedIn)
		{
			Debug.LogWarning("[GameServicesFacade] Not signed in: no leaderboard to show");
			return;
		}
		int best;
		Debug.Log("[GameServicesFacade] Leaderboard " + leaderboardId + ": " + (_bestScores.TryGetValue(leaderboardId, out best) ? "best " + best : "no score"));
	}

	/// <summary>Shows the service's achievements; nothing to show while signed out.</summary>
	public void showAchievementUI()
	{
		if (!_pIsSignedIn)
		{
			Debug.LogWarning("[GameServicesFacade] Not signed in: no achievements to show");
		}
	}
}
