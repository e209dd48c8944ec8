using UnityEngine;

/// <summary>
/// The navigation bar over the front-end screens, with shed, map and boost buttons that the
/// tutorial hides, shows, locks and points at. Each request is kept per context, so a button stays
/// hidden or locked while any context still asks for it.
/// </summary>
public class Screen_NavigationOverlay : ProjectScreenBase
{
	private enum ETab
	{
		SHED,
		BOOST
	}

	public GameObject _shedButtonRef;
	public GameObject _mapButtonRef;
	public GameObject _boostButtonRef;
	public GameObject _mapTutorialPointer;
	public GameObject _boostTutorialPointer;

	private ScreenButton _shedButtonInt;
	private ScreenButton _mapButtonInt;
	private ScreenButton _boostButtonInt;

	private ScreenButton _shedButton { get { return GetButton(_shedButtonRef, ref _shedButtonInt); } }
	private ScreenButton _mapButton { get { return GetButton(_mapButtonRef, ref _mapButtonInt); } }
	private ScreenButton _boostButton { get { return GetButton(_boostButtonRef, ref _boostButtonInt); } }

	/// <summary>
	/// The tab marked as the current one.
	/// </summary>
	private ETab _currentTab = ETab.SHED;

	private static Screen_NavigationOverlay _instance;
	public static Screen_NavigationOverlay Instance { get { return _instance; } }

	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		_instance = this;
	}

	// --- Current tab ---

	public void setShed()
	{
		_currentTab = ETab.SHED;
	}

	public void SetBoost()
	{
		_currentTab = ETab.BOOST;
	}

	// --- All buttons ---

	public void showButtons(object context)
	{
		RequestHide(_shedButton, false, context);
		RequestHide(_mapButton, false, context);
		RequestHide(_boostButton, false, context);
	}

	public void hideButtons(object context)
	{
		RequestHide(_shedButton, true, context);
		RequestHide(_mapButton, true, context);
		RequestHide(_boostButton, true, context);
	}

	public void enableButtons(object context)
	{
		RequestDisable(_shedButton, false, context);
		RequestDisable(_mapButton, false, context);
		RequestDisable(_boostButton, false, context);
	}

	public void disableButtons(object context)
	{
		RequestDisable(_shedButton, true, context);
		RequestDisable(_mapButton, true, context);
		RequestDisable(_boostButton, true, context);
	}

	// --- Single buttons ---

	public void showShedButton(object context)
	{
		RequestHide(_shedButton, false, context);
	}

	public void showMapButton(object context)
	{
		RequestHide(_mapButton, false, context);
	}

	public void showBoostButton(object context)
	{
		RequestHide(_boostButton, false, context);
	}

	public void hideBoostButton(object context)
	{
		RequestHide(_boostButton, true, context);
	}

	public void enableMap(object context)
	{
		RequestDisable(_mapButton, false, context);
	}

	public void enableBoost(object context)
	{
		RequestDisable(_boostButton, false, context);
	}

	// --- Tutorial pointers ---

	public void showMapTutorialPointer()
	{
		SetActive(_mapTutorialPointer, true);
	}

	public void hideMapTutorialPointer()
	{
		SetActive(_mapTutorialPointer, false);
	}

	public void showBoostTutorialPointer()
	{
		SetActive(_boostTutorialPointer, true);
	}

	// --- Helpers ---

	/// <summary>
	/// The button's ScreenButton, added on first use.
	/// </summary>
	private static ScreenButton GetButton(GameObject buttonRef, ref ScreenButton button)
	{
		if (button == null && buttonRef != null)
		{
			button = buttonRef.EnsureComponent<ScreenButton>();
		}
		return button;
	}

	private static void RequestHide(ScreenButton button, bool hide, object context)
	{
		if (button != null)
		{
			button.RequestHide(hide, context);
		}
	}

	private static void RequestDisable(ScreenButton button, bool disable, object context)
	{
		if (button != null)
		{
			button.RequestDisableInput(disable, context);
		}
	}

	private static void SetActive(GameObject gameObject, bool active)
	{
		if (gameObject != null)
		{
			gameObject.SetActive(active);
		}
	}
}
