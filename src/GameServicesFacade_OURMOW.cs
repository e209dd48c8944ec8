using UnityEngine;

/// <summary>
/// The game's use of Game Center / Google Play Games: per-mission scores and leaderboards.
/// </summary>
public class GameServicesFacade_OURMOW : MonoBehaviour
{
	private static GameServicesFacade_OURMOW _instance = null;
	public static GameServicesFacade_OURMOW Instance { get { return _instance; } }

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
	/// Reports the mission's result to the game service, which keeps results of signed-in players
	/// only; the game service stand-in never signs in, so there is nothing to report.
	/// </summary>
	public void saveLevel(int missionIndex, int score, bool won, bool proMedal)
	{
	}

	/// <summary>
	/// Shows the mission's leaderboard; nothing to show while signed out.
	/// </summary>
	public void showLeaderboardUI(int missionIndex)
	{
		if (!GameServicesFacade.Instance._pIsSignedIn)
		{
			Debug.LogWarning("[GameServicesFacade_OURMOW] Not signed in: no leaderboard to show");
		}
	}
}
