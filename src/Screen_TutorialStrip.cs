/*
 * Shows the single tutorial page chosen by the flow argument page. It activates that page's
 * content, hides the other pages and localises the page's title and caption. Continue follows the
 * Next link.
 */
using System;
using UnityEngine;

public class Screen_TutorialStrip : ProjectScreenBase
{
	// --- Subclasses ---
	
	[System.Serializable]
	public class PageData
	{
		public string 		_titleText;
		public string 		_captionText;
		/// <summary>
		/// _titleText and _captionText are localisation keys passed to GetString, not display text.
		/// </summary>
		public UIWidget 	_content;
	};
	
	// --- Public members
	
	public PageData[] _pageData;
	public UILabel _titleLabel;
	public UILabel _captionLabel;
	
	// --- Methods ---

	protected override void OnShowScreen ()
	{
		base.OnShowScreen ();
		
		int pageIndex = 0;
		string pageStr = Facades<ScreenFacade>.Instance.GetShowScreenFlowArg( "page" );
		
		if( !string.IsNullOrEmpty( pageStr ) )
		{
			int page;
			
			// A page value that is not a number falls back to 0, while any integer is accepted,
			// including ones out of range.
			if( Int32.TryParse( pageStr, out page ) )
			{
				pageIndex = page;
			}
		}
		
		ShowPage( pageIndex );
	}
	
	private void ShowPage( int pageIndex )
	{
		if( _pageData == null )
		{
			return;
		}
		
		for(int i=0; i<_pageData.Length; ++i)
		{
			if( _pageData[i] == null )
			{
				continue;
			}
			
			if( _pageData[i]._content == null )
			{
				continue;
			}
			
			// Every content object is toggled, so an out-of-range index hides all pages.
			_pageData[i]._content.gameObject.SetActive( (i == pageIndex) );
		}
		
		// Labels update only for a valid index, and blank keys leave the previous text in place.
		if( 0 <= pageIndex && pageIndex < _pageData.Length && _pageData[pageIndex] != null )
		{
			if( _titleLabel != null &&
				_pageData[pageIndex]._titleText != null &&
				_pageData[pageIndex]._titleText.Length>0 &&
				Facades<LocalisationFacade>.Instance != null )
			{
				_titleLabel.text = Facades<LocalisationFacade>.Instance.GetString( _pageData[pageIndex]._titleText );
			}
			if( _captionLabel != null &&
				_pageData[pageIndex]._captionText != null &&
				_pageData[pageIndex]._captionText.Length>0 &&
				Facades<LocalisationFacade>.Instance != null )
			{
				_captionLabel.text = Facades<LocalisationFacade>.Instance.GetString( _pageData[pageIndex]._captionText );
			}
		}
	}
	
	public void OnContinuePressed()
	{
		PlaySoundGUINext();
		
		Facades<FlowFacade>.Instance.FollowLink( "Next" );
	}
}
