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
	/// Told how the playing video ended; null while none plays.
	/// </summary>
	private Action<bool> _onVideoComplete = null;

	public bool _pIsConnected { get { return Tapjoy.TapjoyConnection.IsConnected; } }
	public bool _pIsDirectPlayVideoAvalible { get { return _pIsConnected && Tapjoy.TapjoyConnection.IsDirectPlayVideoReady; } }

	private void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// Passes on the end of the playing video: completed, or closed early.
	/// </summary>
	private void Update()
	{
		if (_onVideoComplete != null && !Tapjoy.TapjoyConnection.IsVideoPlaying)
		{
			Action<bool> onComplete = _onVideoComplete;
			_onVideoComplete = null;
			onComplete(Tapjoy.TapjoyConnection.IsVideoCompleted);
		}
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// Opens Tapjoy's offerwall; Tapjoy pays what its offers earn.
	/// </summary>
	public void showOfferwall()
	{
		Tapjoy.TapjoyConnection.ShowOffers();
	}

	/// <summary>
	/// Plays a video ad; onComplete(true) when it finished without errors.
	/// </summary>
	public void showDirectPlayVideoAd(Action<bool> onComplete)
	{
		_onVideoComplete = onComplete;
		Tapjoy.TapjoyConnection.ShowDirectPlayVideo();
	}
}
