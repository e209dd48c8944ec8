/*
 * Developer screen of toggle bars, each tied to one DebugGameButton.Id, that switches engine and
 * gameplay debug flags. Awake gathers every Screen_BoolBar under this object and publishes the
 * instance through the static Instance, which OnDestroy clears. flipBool finds the bar for an id,
 * inverts the value stored on the bar and passes it to setBool. setBool records that value on the
 * bar and writes it to the matching flag on GardenInfo, the mower facade or a static setting.
 * GetDesiredToggleState reads the same flags back, giving false when the owner is missing.
 */
using UnityEngine;

public class Screen_DevDebugOptions : ScreenBase
{
	//------------------------------------------------------------
	//******** internal
	//------------------------------------------------------------
	public Screen_BoolBar[] _boolBars = null;
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance is null before this screen wakes and
	/// after it is destroyed; callers must handle that case.
	/// </summary>
	private static Screen_DevDebugOptions _instance = null;
	public static Screen_DevDebugOptions Instance
	{
		get
		{
			return _instance;
		}
	}


	//------------------------------------------------------------
	//******** methods
	//------------------------------------------------------------
	private void OnDestroy()
	{
		// Clears the static reference so Instance stops returning a destroyed screen.
		_instance = null;
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		// Passing true also finds bars on inactive children, and the result replaces whatever
		// array was assigned in the inspector.
		_boolBars = gameObject.GetComponentsInChildren<Screen_BoolBar>(true);
		
		_instance = this;
	}
	
	
	//------------------------------------------------------------
	//******** HUD
	//------------------------------------------------------------
	public void OnBackPressed()
	{
		Navigate("<<");
	}
	
	protected override void OnShowScreen()
	{
		base.OnShowScreen();

		// Each bar resets when the screen shows; null entries are skipped.
		for(int i = 0; i < _boolBars.Length; ++i)
		{
			if(_boolBars[i] == null)
				continue;
			
			_boolBars[i].Reset();
		}
	}
	
	/// <summary>
	/// Linear search for the first non-null bar whose _barType matches. It returns null if no bar
	/// matches or the array is empty, and if two bars share an id only the first is ever found.
	/// </summary>
	private Screen_BoolBar getBoolBar(DebugGameButton.Id button)
	{
		if(_boolBars.Length == 0)
			return null;
		
		for(int i = 0; i < _boolBars.Length; ++i)
		{
			if(_boolBars[i] == null || _boolBars[i]._barType != button)
				continue;
			
			return _boolBars[i];
		}
		
		return null;
	}
	
	
	/// <summary>
	/// The flip inverts the bar's stored _currentValue, not the live flag. For example, a bar
	/// holding true leads to setBool(bar, false), which turns the flag off. An id with no bar does
	/// nothing.
	/// </summary>
	public void flipBool(DebugGameButton.Id button)
	{
		Screen_BoolBar boolBar = getBoolBar (button);
		if(boolBar == null)
			return;
		
		setBool(boolBar, !boolBar._currentValue);
	}
	
	
	/// <summary>
	/// Overload by id: it looks up the bar and forwards to it, so an id with no bar does nothing.
	/// </summary>
	private void setBool(DebugGameButton.Id button, bool value)
	{
		setBool (getBoolBar(button), value);
	}

	
	private void setBool(Screen_BoolBar boolBar, bool value)
	{
		if(boolBar == null)
			return;

		// The bar stores the value before the switch, so it shows the requested state even when
		// the flag's owner is null and nothing is written.
		boolBar._currentValue = value;

        // Flags on GardenInfo or the mower facade are written only when that instance exists;
        // static flags are written directly. An id with no case changes only the bar.
        switch (boolBar._barType)
        {
            case DebugGameButton.Id.STATIC_COLLISION:
                if (GardenInfo.Instance != null)
                    GardenInfo.Instance.IsStaticCollisionEnabled = value;
                break;

            case DebugGameButton.Id.LARGE_DYNAMIC_COLLISION:
                if (GardenInfo.Instance != null)
                    GardenInfo.Instance.IsLargeDynamicCollisionEnabled = value;
                break;

            case DebugGameButton.Id.SMALL_DYNAMIC_COLLISION:
                if (GardenInfo.Instance != null)
                    GardenInfo.Instance.IsSmallDynamicCollisionEnabled = value;
                break;

            case DebugGameButton.Id.TAIL_COLLECTION:
                if (Facades<MowerFacade>.Instance != null)
                    Facades<MowerFacade>.Instance._pIsMowerTailItemCollectionEnabled = value;
                break;

            case DebugGameButton.Id.TAIL_EJECTION:
                if (Facades<MowerFacade>.Instance != null)
                    Facades<MowerFacade>.Instance._pIsTailEjectionEnabled = value;
                break;

            case DebugGameButton.Id.GRASS_UPDATE:
                GrassManager.DoUpdates = value;
                break;

            case DebugGameButton.Id.COLLISION_PROFILER:
                CollisionProfiler.IsEnabled = value;
                break;

            case DebugGameButton.Id.SHOW_PROFILER:
                MirevexEngine.MainProfiler._pInstance._pIsEnabled = value;
                break;

            case DebugGameButton.Id.COLLISION_TEST:
                if (GardenInfo.Instance != null)
                    GardenInfo.Instance.IsCollisionTestEnabled = value;
                break;

            case DebugGameButton.Id.CONTACT_CULLING:
                if (GardenInfo.Instance != null)
                    GardenInfo.Instance.IsContactOcclusionCullingEnabled = value;
                break;

            case DebugGameButton.Id.AUTO_DRIVE:
                if (Facades<MowerFacade>.Instance != null)
                    Facades<MowerFacade>.Instance._pIsMowerAutoDriveEnabled = value;
                break;

            case DebugGameButton.Id.SHOW_HIERARCHY:
                DebugHierarchyViewer.IsEnabled = value;
                break;

            case DebugGameButton.Id.DYNAMIC_ITEMS_UPDATE:
                GardenItemDynamics.IsEnabled = value;
                break;

            case DebugGameButton.Id.COLLECTABLE_ITEMS_UPDATE:
                CollectableItem._pDoUpdates = value;
                break;

            case DebugGameButton.Id.TEST_TOGGLE:
                GardenItemDynamics.IsForceFastFindGroundMaterial = value;
                break;

            case DebugGameButton.Id.MOWER_SHAKE:
                if (Facades<MowerFacade>.Instance != null)
                    Facades<MowerFacade>.Instance._pIsMowerShaking = value;
                break;

            case DebugGameButton.Id.MOWER_FLICK:
                if (Facades<MowerFacade>.Instance != null)
                    Facades<MowerFacade>.Instance._pIsMowerFlickEnabled = value;
                break;
        }
	}
	
	
	/// <summary>
	/// Static, so it can be called without this screen existing. It returns false both for a flag
	/// that is off and for one whose owner is missing or whose id has no case.
	/// </summary>
	public static bool GetDesiredToggleState (DebugGameButton.Id button)
	{
		bool returnValue = false;
		
		switch (button)
		{
		case DebugGameButton.Id.STATIC_COLLISION:
			if (GardenInfo.Instance != null)
				returnValue = GardenInfo.Instance.IsStaticCollisionEnabled;
			break;

		case DebugGameButton.Id.LARGE_DYNAMIC_COLLISION:
			if (GardenInfo.Instance != null)
				returnValue = GardenInfo.Instance.IsLargeDynamicCollisionEnabled;
			break;
			
		case DebugGameButton.Id.SMALL_DYNAMIC_COLLISION:
			if (GardenInfo.Instance != null)
				returnValue = GardenInfo.Instance.IsSmallDynamicCollisionEnabled;
			break;
			
		case DebugGameButton.Id.TAIL_COLLECTION:
			if (Facades<MowerFacade>.Instance != null)
				returnValue = Facades<MowerFacade>.Instance._pIsMowerTailItemCollectionEnabled;
			break;
			
		case DebugGameButton.Id.TAIL_EJECTION:
			if (Facades<MowerFacade>.Instance != null)
				returnValue = Facades<MowerFacade>.Instance._pIsTailEjectionEnabled;
			break;
			
		case DebugGameButton.Id.GRASS_UPDATE:
			returnValue = GrassManager.DoUpdates;
			break;
			
		case DebugGameButton.Id.COLLISION_PROFILER:
			returnValue = CollisionProfiler.IsEnabled;
			break;

		case DebugGameButton.Id.SHOW_PROFILER:
			returnValue = MirevexEngine.MainProfiler._pInstance._pIsEnabled;
			break;
			
		case DebugGameButton.Id.COLLISION_TEST:
			if (GardenInfo.Instance != null)
				returnValue = GardenInfo.Instance.IsCollisionTestEnabled;
			break;
			
		case DebugGameButton.Id.CONTACT_CULLING:
			if (GardenInfo.Instance != null)
				returnValue = GardenInfo.Instance.IsContactOcclusionCullingEnabled;
			break;

		case DebugGameButton.Id.AUTO_DRIVE:
			if (Facades<MowerFacade>.Instance != null)
				returnValue = Facades<MowerFacade>.Instance._pIsMowerAutoDriveEnabled;
			break;
			
		case DebugGameButton.Id.SHOW_HIERARCHY:
			returnValue = DebugHierarchyViewer.IsEnabled;
			break;
			
		case DebugGameButton.Id.DYNAMIC_ITEMS_UPDATE:
			returnValue = GardenItemDynamics.IsEnabled;
			break;
			
		case DebugGameButton.Id.COLLECTABLE_ITEMS_UPDATE:
			returnValue = CollectableItem._pDoUpdates;
			break;
			
		case DebugGameButton.Id.TEST_TOGGLE:
			returnValue = GardenItemDynamics.IsForceFastFindGroundMaterial;
			break;
			
		case DebugGameButton.Id.MOWER_SHAKE:
			if (Facades<MowerFacade>.Instance != null)
				returnValue = Facades<MowerFacade>.Instance._pIsMowerShaking;
			break;
			
		case DebugGameButton.Id.MOWER_FLICK:
			if (Facades<MowerFacade>.Instance != null)
				returnValue = Facades<MowerFacade>.Instance._pIsMowerFlickEnabled;
			break;
		}
		
		return returnValue;
	}
}
