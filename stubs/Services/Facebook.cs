// Stand-in for the Facebook SDK (FB_api) and the studio's FacebookFacade: login, user info, friends, pictures, share and invite.
// Nothing goes on the network. The login dialog answers "not logged in" (the player cancels it) unless the player has
// given it an account (the host's account command) or a test sets FB_api.FacebookAccount._pDialogAccount.
// A profile picture is a blank placeholder texture.
using System;
using UnityEngine;

namespace FB_api
{
	/// <summary>A Facebook account as the SDK reports it after a login.</summary>
	public class FacebookAccount
	{
		public string _id;
		public string _name;
		/// <summary>The friends' ids, comma separated ("" for none).</summary>
		public string _friendsCsv = "";

		/// <summary>The account the login dialog accepts; null (the default) means the player does not log in.</summary>
		public static FacebookAccount _pDialogAccount;
	}
}

public class FacebookFacade : MonoBehaviour
{
	private FB_api.FacebookAccount _account;
	private bool _isUserInfoValid;
	private string _friendsCsv = "";

	public bool _pIsLoggedIn { get { return _account != null; } }
	public bool _pIsUserInfoValid { get { return _account != null && _isUserInfoValid; } }
	public string _pUserId { get { return _account != null ? _account._id : null; } }
	public string _pUserName { get { return _pIsUserInfoValid ? _account._name : null; } }
	/// <summary>The friends' ids fetched by the last RefreshFriends, comma separated ("" for none).</summary>
	public string _pFriendsListCsv { get { return _account != null ? _friendsCsv : ""; } }

	protected virtual void Awake()
	{
		Facades<FacebookFacade>.Register(this);
	}

	/// <summary>Opens the login dialog; onResult runs once it answers (check _pIsLoggedIn). User info and friends come
	/// with a login. The two options (the SDK's dialog settings) change nothing here.</summary>
	public void Login(Action onResult, bool option1, bool option2)
	{
		FB_api.FacebookAccount account = FB_api.FacebookAccount._pDialogAccount;
		if (account != null)
		{
			_account = account;
			_isUserInfoValid = true;
			_friendsCsv = account._friendsCsv ?? "";
			Debug.Log("[FacebookFacade] Logged in as " + account._id);
		}
		if (onResult != null)
		{
			onResult();
		}
	}

	public void Logout()
	{
		_account = null;
		_isUserInfoValid = false;
		_friendsCsv = "";
	}

	public void RefreshUserInfo(Action onResult)
	{
		_isUserInfoValid = (_account != null);
		if (onResult != null)
		{
			onResult();
		}
	}

	public void RefreshFriends(Action onResult)
	{
		_friendsCsv = _account != null ? (_account._friendsCsv ?? "") : "";
		if (onResult != null)
		{
			onResult();
		}
	}

	/// <summary>The player's own picture; null while logged out.</summary>
	public void GetProfilePic(string type, Action<Texture2D> onResult, Func<float, bool> onProgress)
	{
		if (onResult != null)
		{
			onResult(_pIsLoggedIn ? new Texture2D(50, 50) : null);
		}
	}

	/// <summary>A user's picture; null while logged out.</summary>
	public void GetProfilePic(string userId, string type, Action<Texture> onResult)
	{
		if (onResult != null)
		{
			onResult(_pIsLoggedIn ? new Texture2D(50, 50) : null);
		}
	}

	public void Share(string name, string caption, string summary, string url, string image)
	{
		if (_pIsLoggedIn)
		{
			Debug.Log("[FacebookFacade] Share: " + name + " / " + caption + " / " + summary + " / " + url + " / " + image);
		}
	}

	public void Invite(string title, string message)
	{
		if (_pIsLoggedIn)
		{
			Debug.Log("[FacebookFacade] Invite: " + title + " / " + message);
		}
	}
}
