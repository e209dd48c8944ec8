/*
 * Developer screen for picking the left and right boost types and setting each one's upgrade level
 * through four popup lists. Awake fills the boost lists from EBoostType values 0 to 8 and the
 * level lists with "1" to "10". OnShowScreen loads all four popups from GlobalDefines and
 * ManagerBoost. A boost change writes the new type back to GlobalDefines and marks that side's
 * level dirty, and Update then reloads that side's level popup. A level change is parsed and sent
 * straight to ManagerBoost.
 */
using GameDefines;
using UnityEngine;
using System.Collections.Generic;

public class Screen_DevBoostOptions : ScreenBase
{

	//------------------------------------------------------------
	//******** public
	//------------------------------------------------------------
	public UIPopupList _dropDownBoostLeft = null;
	/// <summary>
	/// Any of these popups may be left unassigned, and every method checks each one for null before
	/// using it.
	/// </summary>
	public UIPopupList _dropDownBoostRight = null;
	public UIPopupList _dropDownLevelLeft = null;
	public UIPopupList _dropDownLevelRight = null;
		
		
	//------------------------------------------------------------
	//******** internal
	//------------------------------------------------------------
	private List<string> _boostStrings = null;
	/// <summary>
	/// Built once in Awake and given to both the left and right popups of the same kind.
	/// </summary>
	private List<string> _levelStrings = null;
	
	/// <summary>
	/// Both flags start true, so the first Update calls load each side's level once; the
	/// OnChangeBoost handlers set them again.
	/// </summary>
	private bool _levelDirtyLeft = true;
	private bool _levelDirtyRight = true;
	

	//------------------------------------------------------------
	//******** methods
	//------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();
		
		
		//******* boosts
		_boostStrings = new List<string>(9);
		// The loop relies on EBoostType values 0 to 8; casting an int with no named member gives
		// its number as the text.
		for(int i = 0; i < 9; ++i)
		{
			_boostStrings.Insert(i, ((GameDefines.EBoostType)i).ToString());
		}
		if(_dropDownBoostLeft != null)
			_dropDownBoostLeft.items = _boostStrings;
		if(_dropDownBoostRight != null)
			_dropDownBoostRight.items = _boostStrings;
		
		
		//******* levels
		_levelStrings = new List<string>(10);
		for(int i = 1; i <= 10; ++i)
		{
			// Inserting at i - 1 appends, so the list runs "1" to "10" and each entry's text is
			// the level itself.
			_levelStrings.Insert(i - 1, i.ToString());
		}
		if(_dropDownLevelLeft != null)
			_dropDownLevelLeft.items = _levelStrings;
		if(_dropDownLevelRight != null)
			_dropDownLevelRight.items = _levelStrings;
	}
	
	
	protected override void Update()
	{
		base.Update();
		
		// The else means only one side is refreshed per frame: if both flags are set, left updates
		// this frame and right the next.
		if(_levelDirtyLeft)
		{
			_levelDirtyLeft = false;
			
			if(_dropDownLevelLeft != null)
			{
				_dropDownLevelLeft.value = ManagerBoost._pInstance.GetBoostUpgradeLevel(GlobalDefines._pBoostLeft).ToString();
			}
		}
		else if(_levelDirtyRight)
		{
			_levelDirtyRight = false;
			
			if(_dropDownLevelRight != null)
			{
				_dropDownLevelRight.value = ManagerBoost._pInstance.GetBoostUpgradeLevel(GlobalDefines._pBoostRight).ToString();
			}
		}
	}
	
	
	//------------------------------------------------------------
	//******** events
	//------------------------------------------------------------
	public void OnPressedBack()
	{
		Navigate("<<");
	}
	
	
	//--------
	public void OnPressedPlay()
	{
		Navigate("InGame");
	}
	
	
	//--------
	public void OnChangeBoostLeft()
	{
		if(_dropDownBoostLeft == null)
			return;
		
		// The popup text goes back to an enum here, and the dirty flag lets Update show the
		// upgrade level of the newly chosen boost.
		GlobalDefines._pBoostLeft = GameDefines.GlobalDefines.GetBoostTypeFromString(_dropDownBoostLeft.value);
		
		_levelDirtyLeft = true;
	}
	
	
	//--------
	public void OnChangeBoostRight()
	{
		if(_dropDownBoostRight == null)
			return;
		
		GlobalDefines._pBoostRight = GameDefines.GlobalDefines.GetBoostTypeFromString(_dropDownBoostRight.value);
		
		_levelDirtyRight = true;
	}
	
	
	//--------
	public void OnChangeLevelLeft()
	{
		if(_dropDownLevelLeft == null)
			return;
		
		// int.Parse throws if the text is not an integer; the items come from _levelStrings, so
		// they are "1" to "10".
		ManagerBoost._pInstance.SetBoostUpgradeLevel(GlobalDefines._pBoostLeft, int.Parse(_dropDownLevelLeft.value));
	}
	
	
	//--------
	public void OnChangeLevelRight()
	{
		if(_dropDownLevelRight == null)
			return;
		
		ManagerBoost._pInstance.SetBoostUpgradeLevel(GlobalDefines._pBoostRight, int.Parse(_dropDownLevelRight.value));
	}
	
	
	//------------------------------------------------------------
	//******** HUD
	//------------------------------------------------------------
	protected override void OnShowScreen()
	{
		// The values are read again on each show, so changes made elsewhere appear here; the dirty
		// flags are left as they are.
		base.OnShowScreen();
		
		if(_dropDownBoostLeft != null)
		{
			_dropDownBoostLeft.value = GlobalDefines._pBoostLeft.ToString();
		}
		if(_dropDownBoostRight != null)
		{
			_dropDownBoostRight.value = GlobalDefines._pBoostRight.ToString();
		}
		if(_dropDownLevelLeft != null)
		{
			_dropDownLevelLeft.value = ManagerBoost._pInstance.GetBoostUpgradeLevel(GlobalDefines._pBoostLeft).ToString();
		}
		if(_dropDownLevelRight != null)
		{
			_dropDownLevelRight.value = ManagerBoost._pInstance.GetBoostUpgradeLevel(GlobalDefines._pBoostRight).ToString();
		}
	}
}
