// Stand-in for the studio's downloadable-content facade (DLCFacade, AssetType): no content server is reachable,
// so every download answers failed.
using System;
using UnityEngine;

public enum AssetType
{
	VIDEO
}

public class DLCFacade : MonoBehaviour
{
	protected virtual void Awake()
	{
		Facades<DLCFacade>.Register(this);
	}

	/// <summary>Downloads an asset by name; here onFail gets the request (its fileName is the asset name) before this returns.</summary>
	public void downloadAsset(string assetName, AssetType type, Action<DownloadRequest> onSuccess, Action<DownloadRequest> onFail)
	{
		DownloadRequest request = new DownloadRequest();
		request.fileName = assetName;
		if (onFail != null)
		{
			onFail(request);
		}
	}
}
