/*
 * Developer pause menu: each button handler passes one fixed route name to Navigate, covering
 * back, level and mission selection, mission cancel and the debug menu.
 */
using GameDefines;
using UnityEngine;

public class Screen_DevPauseMenu : ScreenBase
{
	//------------------------------------------------------------
	//******** HUD
	//------------------------------------------------------------
	public void OnBackPressed()
	{
		Navigate("<<");
	}
	
	public void OnLevelSelectPressed()
	{
		Navigate("SelectLevel");
	}

	public void OnGameSelectPressed()
	{
		Navigate("SelectMission");
	}

	public void OnGameCancelPressed()
	{
		Navigate("CancelMission");
	}

	public void OnDebugMenuPressed()
	{
		Navigate("DebugMenu");
	}
}
