using UnityEngine;
using System;
using System.Collections.Generic;
using MirevexEngine;
using LitJson;

// This class is responsible for showing movies outside of movies that are on Figures screens.
// Play movies through the PlayMovie(movieName) function and pass in the movie name that is in the movies array below.
public class FullScreenMovieFacade : InitialisationObject, ConfigData.ITarget, ILocationHandler
{
	/// <summary>
	/// Receives the movie texture and decides when playback should stop; PlayMovie refuses to start
	/// and completes immediately while no handler has been set.
	/// </summary>
	public interface IMovieTextureHandler
	{
		void OnSetMovieTexture(MovieTexture tex);
		void OnBeginPlayback();
		void OnEndPlayback();
		bool _pIsWantEndPlayback { get; }
	}


	private const string LOG_TAG = "[FullScreenMovieFacade] ";

	/// <summary>
	/// Frames to wait before calling onComplete when playback could not start, so the caller never
	/// gets its callback inside its own PlayMovie call.
	/// </summary>
	private const int ON_COMPLETE_FRAME_DELAY = 1;
	/// <summary>
	/// Frames to wait after screens stop tweening before the movie starts.
	/// </summary>
	private const int PLAY_MOVIE_FRAME_DELAY = 2;


	public Color _backgroundColour = Color.black;
	public EMovieControlMode _controlMode = EMovieControlMode.FULL;
	public EMovieScalingMode _scalingMode = EMovieScalingMode.ASPECT_FIT;

	public TextAsset _config;

	[SerializeField]
	private MovieInfo[] _movies;
	private MovieInfo[] _configMovies;

	private Dictionary<string, MovieInfo> _movieDict;

	private JobCounter _downloadJobCounter;


	private FrameDelayedActions _delayedActions = new FrameDelayedActions();
	private Action _onScreensStoppedTweening;
	private bool _isPlayingMovie;
	private Action _onComplete;

	// Streaming audio.
    private bool _didMuteAudio;

	private MovieTexture _currMovieTexture;
	private AudioSource _movieTextureAudio;
	private bool _isPlayingMovieTexture;
	private static IMovieTextureHandler _movieTextureHandler = null;


	#region InitialisationObject implementation

	/// <summary>
	/// Order matters: the config must be read before the dictionary is built, and the dictionary
	/// must exist before downloads are queued. Initialising finishes only once every download has
	/// either succeeded or failed.
	/// </summary>
	public override void startInitialising()
	{
		_currentState = InitialisationState.INITIALISING;

		ReadConfig();
		CreateDict();
		DownloadMovies(() =>
			{
				_currentState = InitialisationState.FINISHED;
			});
	}

	#endregion


	#region ConfigData.ITarget implementation

	void ConfigData.ITarget.SetValue(ConfigData.IPath path, JsonData valueData)
	{
	}

	JsonData ConfigData.ITarget.GetValue(ConfigData.IPath path)
	{
		return null;
	}

	/// <summary>
	/// Every element is created up front because GetTarget hands out the existing element for each
	/// index and never creates one.
	/// </summary>
	void ConfigData.ITarget.SetArrayLength(ConfigData.IPath path, int length)
	{
		switch (path._pFullPath)
		{
			case "movies":
				{
					_configMovies = new MovieInfo[length];
					for (int index = 0; index < length; ++index)
					{
						// N.B. Create here as iterating over the elements, i.e. the boxes, not the array.
						_configMovies[index] = new MovieInfo();
					}
				}
				break;
		}
	}

	int ConfigData.ITarget.GetArrayLength(ConfigData.IPath path)
	{
		int length = 0;
		switch (path._pFullPath)
		{
			case "movies":
				length = (_configMovies != null) ? _configMovies.Length : 0;
				break;
		}

		return length;
	}

	void ConfigData.ITarget.BeginRead(ConfigData.IPath path)
	{

	}

	void ConfigData.ITarget.EndRead(ConfigData.IPath path)
	{

	}

	/// <summary>
	/// Only a two-element path like movies[i] is routed to that movie's entry; anything else, or an
	/// index outside the array, falls back to this object.
	/// </summary>
	ConfigData.ITarget ConfigData.ITarget.GetTarget(ConfigData.IPath path)
	{
		ConfigData.ITarget target = this;
		if (path._pElements.Count == 2) // Array element?
		{
			if (path._pIndices[1] != null)
			{
				int index = (int)path._pIndices[1];
				if (index >= 0)
				{
					switch (path._pElements[0])
					{
						case "movies":
							{
								if (_configMovies == null)
								{
									break;
								}

								if (index >= _configMovies.Length)
								{
									break;
								}

								target = _configMovies[index];
							}
							break;
					}
				}
			}
		}

		return target;
	}

	#endregion


	#region ILocationHandler implementation

	/// <summary>
	/// Link data is read after the current location's data, so a movie name or completion link on
	/// the link overrides the location's. Playback is only queued here and starts in Update once no
	/// screen is tweening.
	/// </summary>
	void ILocationHandler.ChangeLocation(string previous, ref string current, string linkName, JsonData linkData, JsonData currentLocationData)
	{
		FlowData flowData = new FlowData();

		JsonData flow = currentLocationData.TryGet("movie");
		if (flow != null)
		{
			flowData.ReadJson(flow);
		}

		flow = linkData.TryGet("movie");
		if (flow != null)
		{
			flowData.ReadJson(flow);
		}

		// Only one pending movie is kept; a second location change before the screens settle
		// replaces the first, or drops it when the new location has no movie.
		_onScreensStoppedTweening = null;
		if ((flowData._movieName != null) && (flowData._movieName.Length > 0))
		{
			_onScreensStoppedTweening = () =>
			{
				_delayedActions.AddAction(() =>
				{
					string movieName = flowData._movieName;
					string onCompleteLink = flowData._onCompleteLink;

					if (Facades<TrackingFacade>.Instance != null)
					{
						Facades<TrackingFacade>.Instance.LogMetric(movieName, "Video", true);
					}

					PlayMovie(movieName,
						() =>
						{
							if (Facades<TrackingFacade>.Instance != null)
							{
								Facades<TrackingFacade>.Instance.StopTimerMetric("Video: " + movieName);
							}

							if (!string.IsNullOrEmpty(onCompleteLink))
							{
								Facades<FlowFacade>.Instance.FollowLink(onCompleteLink);
							}
						});
				}, PLAY_MOVIE_FRAME_DELAY);
			};
		}
	}

	/// <summary>
	/// Fixed priority among location handlers, as FlowFacade orders them.
	/// </summary>
	int ILocationHandler.locationChangePriority { get { return 102; } }

	#endregion


	[Serializable]
	private class MovieInfo : ConfigData.TargetBase
	{
		public string _movieName;
		public string _assetPath;
		public string _downloadName;
		public MovieTexture _movieTexture;

		public MovieInfo()
		{
		}

		protected override void SetConfigValue(ConfigData.IPath path, JsonData valueData)
		{
			switch (path._pFullPath)
			{
				case "movieName":
					{
						ConfigData.ReadString(valueData,
							(string value) =>
							{
								_movieName = value;
							},
							(string msg) =>
							{
								Debug.LogWarning(LOG_TAG + msg);
							});
					}
					break;

				case "assetPath":
					{
						ConfigData.ReadString(valueData,
							(string value) =>
							{
								_assetPath = value;
							},
							(string msg) =>
							{
								Debug.LogWarning(LOG_TAG + msg);
							});
					}
					break;

				case "downloadName":
					{
						ConfigData.ReadString(valueData,
							(string value) =>
							{
								_downloadName = value;
							},
							(string msg) =>
							{
								Debug.LogWarning(LOG_TAG + msg);
							});
					}
					break;
			}
		}

		public override string ToString()
		{
			return string.Format(
				"MovieInfo {{ movieName: {0}, assetPath: {1} }}",
				_movieName,
				_assetPath);
		}
	}
	
	private class FlowData : ConfigData.TargetBase
	{
		public string _movieName;
		public string _onCompleteLink;

		public FlowData()
		{
		}

		public void ReadJson(JsonData flowJson)
		{
			ConfigData.ReadConfig(this, flowJson);
		}

		protected override void SetConfigValue(ConfigData.IPath path, JsonData valueData)
		{
			switch (path._pFullPath)
			{
				// An empty path means the "movie" value was a plain string, which is taken as the
				// movie name.
				case "":
				case "movieName":
					{
						ConfigData.ReadString(valueData,
							(string value) =>
							{
								_movieName = value;
							},
							(string msg) =>
							{
								Debug.LogWarning(LOG_TAG + msg);
							});
					}
					break;

				case "onCompleteLink":
					{
						ConfigData.ReadString(valueData,
							(string value) =>
							{
								_onCompleteLink = value;
							},
							(string msg) =>
							{
								Debug.LogWarning(LOG_TAG + msg);
							});
					}
					break;
			}
		}
	}

    /// <summary>
    /// Write-only and static, so a handler set before this facade exists is still used.
    /// </summary>
    public static IMovieTextureHandler _pMovieTextureHandler
    {
        set
        {
            _movieTextureHandler = value;
        }
    }

	protected override void Awake()
	{
		// The facade survives scene loads, so a movie can keep playing across a navigation.
		DontDestroyOnLoad(gameObject);
		base.Awake();

		_movieTextureAudio = this.EnsureComponent<AudioSource>(null);

		Facades<FullScreenMovieFacade>.Register(this);
		FlowFacade.AddLocationHandler(this);
	}

	protected override void OnDestroy()
	{
		if (Facades<FlowFacade>.Instance != null)
		{
			Facades<FlowFacade>.Instance.RemoveLocationChangeTarget(this);
		}

		Facades<FullScreenMovieFacade>.Register(null);
		base.OnDestroy();
	}

	/// <summary>
	/// Delayed actions run before the tween check, so an action queued this frame waits its full
	/// frame delay.
	/// </summary>
	private void Update()
	{
		_delayedActions.OnFrame();

		if (_onScreensStoppedTweening != null)
		{
			// Assumes a ScreenFacade instance is registered whenever a movie is pending.
			if (!Facades<ScreenFacade>.Instance._pIsAnyScreenTweening)
			{
				_onScreensStoppedTweening();
				_onScreensStoppedTweening = null;
			}
		}

		if (_isPlayingMovie)
		{
			UpdateMovieTexture();
		}
	}

	/// <summary>
	/// Every failure path still calls onComplete, so a caller waiting to follow a link is never
	/// left stuck.
	/// </summary>
	public void PlayMovie(string movieName, Action onComplete = null)
	{
		if (movieName == null)
		{
			Debug.LogError(LOG_TAG + "Null movie name");
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}

		if (movieName.Length == 0)
		{
			Debug.LogError(LOG_TAG + "Empty movie name");
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}

		if (_movieDict == null)
		{
			Debug.LogError(LOG_TAG + "No movie dict");
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}

		if (!_movieDict.ContainsKey(movieName))
		{
			Debug.LogError(LOG_TAG + "Movie '" + movieName + "' not in movie dict");
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}

		MovieInfo movie = _movieDict[movieName];
		PlayMovie(movie, onComplete);
	}

	private void ReadConfig()
	{
		JsonData rootData = JsonLoader.data(_config.name);
		if (rootData == null)
		{
			Debug.LogError(LOG_TAG + "No config data");
			return;
		}

		ConfigData.ReadConfig(this, rootData);
	}

	/// <summary>
	/// Prefab entries go in first and config entries second, so a config entry with the same name
	/// replaces the prefab one. Entries that are null or have no name are skipped.
	/// </summary>
	private void CreateDict()
	{
		_movieDict = new Dictionary<string, MovieInfo>();

		// Will ignore movies with no movie name or that are duplicates.
		// N.B '_configMovies' will overwrite '_movies' as it comes from the cofig file, not a reference in a prefab.

		if (_movies != null)
		{
			for (int index = 0; index < _movies.Length; ++index)
			{
				if (_movies[index] == null)
				{
					// Invalid entry.
					continue;
				}

				if (_movies[index]._movieName == null)
				{
					// Entry with no id.
					continue;
				}

				if (_movies[index]._movieName.Length == 0)
				{
					// Entry with no id.
					continue;
				}

				_movieDict[_movies[index]._movieName] = _movies[index]; // Overwrite duplicates with last version of info.
			}
		}

		if (_configMovies != null)
		{
			for (int index = 0; index < _configMovies.Length; ++index)
			{
				if (_configMovies[index] == null)
				{
					// Invalid entry.
					continue;
				}

				if (_configMovies[index]._movieName == null)
				{
					// Entry with no id.
					continue;
				}

				if (_configMovies[index]._movieName.Length == 0)
				{
					// Entry with no id.
					continue;
				}

				_movieDict[_configMovies[index]._movieName] = _configMovies[index]; // Overwrite duplicates with last version of info.
			}
		}
	}

	/// <summary>
	/// The counter starts with an extra job that is ended only after the loop, so onComplete cannot
	/// fire before all downloads are queued. With nothing to download it fires during that final
	/// EndJob.
	/// </summary>
	private void DownloadMovies(Action onComplete)
	{
		if (_movieDict == null)
		{
			Debug.LogError(LOG_TAG + "No movie dict");
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}

		if (Facades<DLCFacade>.Instance == null)
		{
			Debug.LogError(LOG_TAG + "No DLC facade");
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}

		// Basically just download any that need it.

		_downloadJobCounter = new JobCounter(onComplete);
		_downloadJobCounter.BeginJob();

		// Movies.
		foreach (var kp in _movieDict)
		{
			// Begin downloading asset.
			MovieInfo movieInfo = kp.Value;
			if (movieInfo == null)
			{
				continue;
			}

			if (movieInfo._downloadName == null)
			{
				continue;
			}

			if (movieInfo._downloadName.Length == 0)
			{
				continue;
			}

			_downloadJobCounter.BeginJob();
			Facades<DLCFacade>.Instance.downloadAsset(movieInfo._downloadName, AssetType.VIDEO,
				(DownloadRequest request) =>
				{
					OnDownloadResult(movieInfo, request, true);
				},
				(DownloadRequest request) =>
				{
					OnDownloadResult(movieInfo, request, false);
				});
		}

		_downloadJobCounter.EndJob();
	}

	/// <summary>
	/// A failed download leaves the texture null, and later calls to PlayMovie for that movie
	/// complete straight away.
	/// </summary>
	private void OnDownloadResult(MovieInfo movieInfo, DownloadRequest request, bool success)
	{
		if (success)
		{
			movieInfo._movieTexture = request._pMovieTexture;
		}
		else
		{
			Debug.LogError(LOG_TAG + "Failed to download movie '" + movieInfo._downloadName + "'");
		}

		_downloadJobCounter.EndJob();
	}

	private void PlayMovie(MovieInfo movie, Action onComplete)
	{
		if (movie == null)
		{
			Debug.LogError(LOG_TAG + "Null movie");
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}

		if (movie._movieTexture == null)
		{
			Debug.LogError(LOG_TAG + "Null movie texture");
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}

		// In case next call doesn't switch isPlayingMovie = true
		_isPlayingMovie = false;
		BeginMovieTexture(movie._movieTexture);
		if (_isPlayingMovie)
 		{
			_onComplete = onComplete;
		}
		else if (onComplete != null)
		{
			_delayedActions.AddAction(onComplete, ON_COMPLETE_FRAME_DELAY);
		}
	}

	/// <summary>
	/// The flag makes this run once per playback, so onComplete fires at most once.
	/// </summary>
	private void EndPlayingMovie()
	{
		if (!_isPlayingMovie)
		{
			return;
		}

		_isPlayingMovie = false;

		if (_onComplete != null)
		{
			_onComplete();
			_onComplete = null;
		}
	}

	private void BeginMovieTexture(MovieTexture movieTexture)
	{
		_isPlayingMovie = false;
		_isPlayingMovieTexture = false;

		if (movieTexture == null)
		{
			Debug.LogError(LOG_TAG + "No movie texture");
			return;
		}

		if (_movieTextureHandler == null)
		{
			Debug.LogError(LOG_TAG + "No movie texture handler set");
			return;
		}

		_currMovieTexture = movieTexture;
		// Audio is a separate AudioSource driven alongside the texture, so it must be stopped and
		// cleared at the end too.
		_movieTextureAudio.clip = movieTexture.audioClip;

		_movieTextureHandler.OnSetMovieTexture(movieTexture);
		// The texture may not be ready yet; Update keeps calling CheckPlayMovieTexture until it
		// starts.
		CheckPlayMovieTexture();
		_isPlayingMovie = true;
	}

	private void UpdateMovieTexture()
	{
		if (!_isPlayingMovie)
		{
			return;
		}

		CheckPlayMovieTexture();

		string context;
		if (IsWantEndMovieTexture(out context))
		{
			EndMovieTexture("Update: " + context);
		}
	}

	private void EndMovieTexture(string context)
	{
		// Assumes the handler is still set; it was required non-null when playback began.
		_movieTextureHandler.OnEndPlayback();

		if (_currMovieTexture != null)
		{
			_currMovieTexture.Stop();
			_currMovieTexture = null;
		}

		if (_movieTextureAudio != null)
		{
			_movieTextureAudio.Stop();
			_movieTextureAudio.clip = null;
		}

		_isPlayingMovieTexture = false;
		EndPlayingMovie();
	}

	private void CheckPlayMovieTexture()
	{
		if (_currMovieTexture == null)
		{
			return;
		}

		if (_isPlayingMovieTexture)
		{
			return;
		}

		if (_currMovieTexture.isReadyToPlay)
		{
			_movieTextureHandler.OnBeginPlayback();
			_currMovieTexture.Play();

			if (_movieTextureAudio != null)
			{
				_movieTextureAudio.Play();
			}

			_isPlayingMovieTexture = true;
		}
	}

	/// <summary>
	/// The "finished" check applies only after Play was called, so a movie still loading is not
	/// taken as over.
	/// </summary>
	private bool IsWantEndMovieTexture(out string context)
	{
		context = null;

		if (_currMovieTexture == null)
		{
			context = "No movie texture";
			return true;
		}

		if (_isPlayingMovieTexture)
		{
			// Note that the movie sets isPlaying false on completion, so we can detect it here.
			if (!_currMovieTexture.isPlaying)
			{
				context = "Movie finished";
				return true;
			}
		}

		if (_movieTextureHandler != null)
		{
			if (_movieTextureHandler._pIsWantEndPlayback)
			{
				context = "Movie handler";
				return true;
			}
		}

		return false;
	}

	private void CheckMuteAudio()
	{
		// _didMuteAudio is set only when this code muted the game itself, so RestoreAudio never
		// unmutes a mute the player chose.
		if (!GameDefines.GlobalDefines.IS_MUTE)
		{
			GameDefines.GlobalDefines.IS_MUTE = true;
			_didMuteAudio = GameDefines.GlobalDefines.IS_MUTE;
		}
	}

	private void RestoreAudio()
	{
		if (_didMuteAudio)
		{
			GameDefines.GlobalDefines.IS_MUTE = false;
		}
	}


	public enum EMovieControlMode
	{
		HIDDEN			= 0,	/// Do not show the controls at all.
		CANCEL_ON_INPUT = 1,	/// Hide the controls and immediately cancel the movie when the player touches the screen.
		MINIMAL			= 2,	/// Displays a translucent close button on top of the movie.
		FULL			= 3,	/// Displays a standard player controller on top of the movie including a close button.
	}
	
	public enum EMovieScalingMode
	{
		NONE		= 0,	/// No scaling in any form is applied when a movie is playing.
		FILL		= 1,	/// Movie is stretched to fill the entirety of the screen. Aspect ratio may be lost.
		ASPECT_FILL = 2,	/// Similar to '_pNativeScalingMode = FILL' but Unity ensures that the movies aspect ratio is preserved.
		ASPECT_FIT  = 3,	/// Scale the movie until it fits within the bounds of the screen. Bars will appear along the top and bottom as appropriate to ensure aspect ratio is preserved.
	}
}
