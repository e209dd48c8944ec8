// Stand-in for the studio's downloadable-content facade (DLCFacade, AssetType) and its content server: the server's
// content is the data file Services/DLCContent.json beside the program ({"videos": {"name": {"duration": seconds}}});
// a video listed there downloads as a blank movie of that length (the engine stand-in plays nothing), any other fails.
using System;
using System.IO;
using LitJson;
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

	/// <summary>Downloads an asset by name; onSuccess (with the video as the request's movie texture) or onFail gets the
	/// request (its fileName is the asset name) before this returns.</summary>
	public void downloadAsset(string assetName, AssetType type, Action<DownloadRequest> onSuccess, Action<DownloadRequest> onFail)
	{
		DownloadRequest request = new DownloadRequest();
		request.fileName = assetName;
		JsonData content = JsonMapper.ToObject(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Services", "DLCContent.json")));
		JsonData video = content["videos"].TryGet(assetName);
		if (video == null)
		{
			if (onFail != null) onFail(request);
			return;
		}
		request._pMovieTexture = new MovieTexture(float.Parse(video["duration"].ToString(), System.Globalization.CultureInfo.InvariantCulture), null);
		if (onSuccess != null) onSuccess(request);
	}
}
