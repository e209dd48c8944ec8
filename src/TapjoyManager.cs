using System;
using UnityEngine;

/// <summary>
/// The game's side of Tapjoy: the offerwall and direct-play video ads that give free moolah or
/// fuel.
/// </summary>
public class TapjoyManager : MonoBehaviour
{
	private static TapjoyManager _instance = null;
	public static TapjoyManager Instance { get { return _instance; } }

	/// <summary>
	/// Set when Tapjoy reports a direct-play video ready to show.
	/// </summary>
	private bool _isDirectPlayVideoReady = false;

	public bool _pIsConnected { get { return Tapjoy.TapjoyConnection.IsConnected; } }
	public bool _pIsDirectPlayVideoAvalible { get { return _pIsConnected && _isDirectPlayVideoReady; } }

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

	public void showOfferwall()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Plays a video ad; onComplete(true) when it finished without errors.
	/// </summary>
	public void showDirectPlayVideoAd(Action<bool> onComplete)
	{
		throw new NotImplementedException();
	}
}
