/*
 * Acts as the movie texture handler for FullScreenMovieFacade and registers itself when the screen
 * registers. The facade hands over a movie texture, which is shown on _fullScreenTex and cleared
 * when playback ends. A press sets a flag that the facade reads through _pIsWantEndPlayback, and
 * the flag is reset when playback begins.
 */
#region usings
using UnityEngine;
#endregion

public class Screen_FullScreenMovie : ProjectScreenBase, FullScreenMovieFacade.IMovieTextureHandler
{
	#region editor hookups

	public UITexture _fullScreenTex;

	#endregion

	#region private data

	/// <summary>
	/// Set by OnPressed and reset by OnBeginPlayback, so a press only affects the current playback.
	/// </summary>
	private bool _isWantEndPlayback = false;

	#endregion

	#region IMovieTextureHandler functions

	void FullScreenMovieFacade.IMovieTextureHandler.OnSetMovieTexture(MovieTexture tex)
	{
		if (_fullScreenTex != null)
		{
			_fullScreenTex.mainTexture = tex;
		}
	}

	void FullScreenMovieFacade.IMovieTextureHandler.OnBeginPlayback()
	{
		_isWantEndPlayback = false;
	}

	void FullScreenMovieFacade.IMovieTextureHandler.OnEndPlayback()
	{
		if (_fullScreenTex != null)
		{
			_fullScreenTex.mainTexture = null;
		}
	}

	bool FullScreenMovieFacade.IMovieTextureHandler._pIsWantEndPlayback { get { return _isWantEndPlayback; } }

	#endregion

	#region variable functions

	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();

		FullScreenMovieFacade._pMovieTextureHandler = this;
	}

	public void OnPressed()
	{
		_isWantEndPlayback = true;
	}

	#endregion
}
