/*
 * Shows the brief's game name and goal text whenever the screen appears, and has buttons that
 * navigate back or continue.
 */
using GameDefines;
using UnityEngine;

public class Screen_DevBrief : ScreenBase
{
	//------------------------------------------------------------
	//******** inspector
	//------------------------------------------------------------
	public UILabel _titleText = null;
	public UILabel _descriptionText = null;
		
		
	//------------------------------------------------------------
	//******** methods
	//------------------------------------------------------------
	protected override void OnShowScreen()
	{
		base.OnShowScreen();
		
		// Neither label is checked for null, so both must be assigned for this to run.
		_titleText.text = GlobalDefines._pBriefGameName;
		_descriptionText.text = GlobalDefines._pBriefGoalDest;
	}
	
	
	//------------------------------------------------------------
	//******** events
	//------------------------------------------------------------
	public void OnBackPressed()
	{
		Navigate("<<");
	}
	
	public void OnStartPressed()
	{
		Navigate("Continue");
	}
}
