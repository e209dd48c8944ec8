/*
 * Loading screen that, when shown, sets the title from the brief's game name and puts the current
 * mission's goals into up to five bullet labels, hiding the unused ones. Its play button navigates
 * with "Continue".
 */
using GameDefines;
using UnityEngine;

public class Screen_GameLoading : ScreenBase
{
	//------------------------------------------------------------
	//******** inspector
	//------------------------------------------------------------
	public UILabel _titleText = null;
	public UILabel _bulletOneLabel = null;
	public UILabel _bulletTwoLabel = null;
	public UILabel _bulletThreeLabel = null;
	public UILabel _bulletFourLabel = null;
	public UILabel _bulletFiveLabel = null;
		
		
	//------------------------------------------------------------
	//******** internal
	//------------------------------------------------------------
	UILabel[] _labels = null;
	
	
	//------------------------------------------------------------
	//******** methods
	//------------------------------------------------------------
	private void ensureLabels()
	{
		if(_labels != null)
			return;
		
		// The order here maps goal indices 0 to 4 onto bullets one to five; the array is built
		// only once, on the first show.
		_labels = new UILabel[]
			{
			_bulletOneLabel,
			_bulletTwoLabel,
			_bulletThreeLabel,
			_bulletFourLabel,
			_bulletFiveLabel
			};
	}
	
	
	//------------------------------------------------------------
	//******** events
	//------------------------------------------------------------
	public void OnPressedPlay()
	{
		Navigate("Continue");
	}
	
	
	//------------------------------------------------------------
	//******** HUD
	//------------------------------------------------------------
	protected override void OnShowScreen()
	{
		base.OnShowScreen();

		if(_titleText != null)
			_titleText.text = GlobalDefines._pBriefGameName;

		ensureLabels();
		
		// Find active mission.
		if(GlobalDefines._pCurrentMission == null)
		{
			// With no current mission, every bullet is hidden. The labels are used without null
			// checks, so all five must be assigned.
			for(int i = 0; i < _labels.Length; ++i)
			{
				_labels[i].gameObject.SetActive(false);
			}
			
			return;
		}
		
		int goalsCount = GlobalDefines._pCurrentMission._pGoalList.Count;
		for(int i = 0; i < _labels.Length; ++i)
		{
			// With 3 goals, bullets 0 to 2 are shown with the goals' brief text and bullets 3 and
			// 4 are hidden; goals beyond the fifth never appear.
			bool active = goalsCount > i;
			
			_labels[i].gameObject.SetActive(active);
			if(!active)
				continue;
			
			_labels[i].text = GlobalDefines._pCurrentMission._pGoalList[i].GetBriefText();
		}
	}
}
