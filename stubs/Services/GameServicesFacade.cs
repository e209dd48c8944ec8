// Stand-in for the game-services facade (Game Center / Google Play Games): sign-in always answers "not signed in".
using System;
using UnityEngine;

public class GameServicesFacade : MonoBehaviour
{
	public static GameServicesFacade Instance { get; private set; }

	public bool _pIsSignedIn { get; private set; }
	public bool _pIsSigningIn { get; private set; }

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

	/// <summary>No game service is reachable: the player stays signed out, then onResult runs.</summary>
	public void signIn(Action onResult)
	{
		_pIsSignedIn = false;
		_pIsSigningIn = false;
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

	/// <summary>Shows the service's achievements; nothing to show while signed out.</summary>
	public void showAchievementUI()
	{
		if (!_pIsSignedIn)
		{
			Debug.LogWarning("[GameServicesFacade] Not signed in: no achievements to show");
		}
	}
}
