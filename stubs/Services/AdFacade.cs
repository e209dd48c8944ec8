// Stand-in for the ads facade: interstitials are cached and shown by placement; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class AdFacade : MonoBehaviour
{
	public static AdFacade Instance { get; private set; }

	private readonly HashSet<string> _cached = new HashSet<string>();

	public bool _pDoesSupportInterstitial { get { return true; } }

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

	public void cacheInterstitial(string placement)
	{
		_cached.Add(placement);
	}

	/// <summary>Shows the placement's cached interstitial (using it up); an uncached placement shows nothing.</summary>
	public void showInterstitial(string placement)
	{
		if (!_cached.Remove(placement))
		{
			Debug.LogWarning("[AdFacade] No interstitial cached for '" + placement + "'");
		}
	}
}
