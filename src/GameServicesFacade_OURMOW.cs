using UnityEngine;

/// <summary>
/// The game's use of Game Center / Google Play Games: per-mission scores and leaderboards.
/// </summary>
public class GameServicesFacade_OURMOW : MonoBehaviour
{
	/// <summary>
	/// Each mission's leaderboard is named this and its progression index.
	/// </summary>
	private const string LEADERBOARD_PREFIX = "mission";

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
	/// Reports the mission's result to the game service, which keeps the results of signed-in
	/// players only.
	/// </summary>
	public void saveLevel(int missionIndex, int score, bool won, bool proMedal)
	{
		if (!GameServicesFacade.Instance._pIsSignedIn)
		{
			return;
		}
		GameServicesFacade.Instance.reportScore(LEADERBOARD_PREFIX + missionIndex, score);
	}

	public void showLeaderboardUI(int missionIndex)
	{
		GameServicesFacade.Instance.showLeaderboardUI(LEADERBOARD_PREFIX + missionIndex);
	}
}
