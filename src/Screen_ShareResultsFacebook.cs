/*
 * Builds share text for the current mission and lets the player share, invite or cancel; each
 * choice reports to Screen_GameOver and follows the Continue link. On show it reads the link,
 * title, image URL and caption from localisation, builds the summary, displays it and refreshes
 * the rewards on both buttons. A win uses the trophy, high-score or achieved-goal message, in that
 * order of priority, and a loss uses a fixed template; standard tags are then replaced.
 */
using UnityEngine;
using System;
using System.Text;
using MirevexEngine;

public class Screen_ShareResultsFacebook : ProjectScreenBase
{
	// --- Public members ---
	
	public UILabel _detailLabel;
	public FacebookShareButton _shareButton;
	public FacebookInviteButton _inviteButton;
	public UIButton _continueButton;
	public UIGrid _buttonGrid;

	// --- Privates ---
	
	String _linkURL;
	String _titleText;
	String _imageURL;
	String _imageCaptionText;
	String _summaryText;
	
	// --- Mehtods ---
	
	public void OnCancelPressed()
	{
		PlaySoundGUINext();
		Screen_GameOver.OnShareAction( false );
		Facades<FlowFacade>.Instance.FollowLink( "Continue" );
	}
	
	public void OnSharePressed()
	{
		PlaySoundGUINext();
		
		if (_shareButton != null)
		{
			// These fields are filled in OnShowScreen, so a share reflects the text from the
			// latest show.
			_shareButton.DoShare( _titleText, _imageCaptionText, _summaryText, _linkURL, _imageURL );
		}
		
		// The action is reported as shared even when no share button is assigned.
		Screen_GameOver.OnShareAction( true );
		Facades<FlowFacade>.Instance.FollowLink( "Continue" );
	}
	
	public void OnInvitePressed()
	{
		PlaySoundGUINext();
		
		if (_inviteButton != null)
		{
			_inviteButton.DoInvite( _titleText );
		}
		
		Screen_GameOver.OnShareAction( true );
		Facades<FlowFacade>.Instance.FollowLink( "Continue" );
	}
	
	// --- Privates ---
	
	protected override void OnShowScreen ()
	{
		base.OnShowScreen ();
		
		_linkURL = LocalisationFacade.Instance.GetString( "Share.Link" );			
		_titleText = LocalisationFacade.Instance.GetString( "Share.Title" );			
		_imageURL = LocalisationFacade.Instance.GetString( "Share.ImageURL" );			
		_imageCaptionText = LocalisationFacade.Instance.GetString( "Share.ImageCaption" );			
		
		SetShareMessage();
		
		_detailLabel.text = _summaryText;
		
		RefreshRewards();
	}
	
	private void RefreshRewards()
	{
		if( _shareButton != null )
		{
			_shareButton.RefreshReward();
		}
		
		if( _inviteButton != null )
		{
			_inviteButton.RefreshReward();
		}		
	}
	
	private void SetShareMessage()
	{
		// Starting empty means any early return leaves the detail label blank rather than holding
		// stale text.
		_summaryText = string.Empty;
		
		if (MissionManager._pInstance == null)
		{
			return;
		}
		
		MissionSession missionSession = MissionManager._pInstance._pCurrentSession;
		
		if (missionSession == null)
		{
			return;
		}
		
		if (missionSession._pHasWon)
		{
			String message = null;
			
			if (Screen_GameOver._pIsTrophyAchieved)
			{
				message = LocalisationFacade.Instance.GetString("Share.Message.ProTrophy");
			}
			else if (Screen_GameOver._pIsHighScoreAchieved)
			{
				message = LocalisationFacade.Instance.GetString("Share.Message.HighScore");
				String score = ManagerPoints._pInstance._pTotalMissionScore.ToString("F0");
				message = message.Replace("[SCORE]", score);
			}
			else
			{
				// Every achieved goal that has a share message overwrites message, so the last
				// such goal in iteration order wins.
				missionSession.ForEachGoal(delegate(MissionGoal g) {
					string goalMessage;
					if (g._pIsAchieved && g.GetShareMessage(out goalMessage))
					{
						// try get proper message
						message = goalMessage;
					}					
				}, false);
			}
			
			// Without usable text the summary stays empty and no tags are replaced.
			if (message == null || message.Length == 0)
			{
				Debug.LogWarning ("[Screen_ShareResultsFacebook] No share text!");
				return;
			}
			
			MissionGoal.ShareMessageReplaceStandardTags( ref message, missionSession._pMissionDef );
			_summaryText = message;
		}
		else
		{
			// A loss uses a fixed template whose tags are filled by the standard tag replacement.
			_summaryText = "[PLAYERNAME] failed [MISSIONNAME] in [APPNAME]!";
			MissionGoal.ShareMessageReplaceStandardTags( ref _summaryText, missionSession._pMissionDef );
		}
	}
}
