using UnityEngine;

/// <summary>
/// The in-game shop (buy buttons, a free offer, OK), with the buttons and pointers the tutorial
/// locks and shows.
/// </summary>
public class Screen_InGameShop : ProjectScreenBase
{
	private static Screen_InGameShop _instance;
	public static Screen_InGameShop Instance { get { return _instance; } }

	/// <summary>
	/// One panel a moolah bundle: panel i sells product "MOOLAH" + (i + 1).
	/// </summary>
	public ShopPanel[] _shopPanels;

	/// <summary>
	/// The free moolah button, which the tutorial shows and hides.
	/// </summary>
	public UIButton _freeButton;
	public UIButton _okButton;
	public UISprite _freePointer;
	public UISprite _okPointer;

	private ScreenButton _freeButtonInt = null;
	private ScreenButton _okButtonInt = null;

	protected override void Awake()
	{
		base.Awake();

		_freeButtonInt = _freeButton.EnsureComponent<ScreenButton>();
		_okButtonInt = _okButton.EnsureComponent<ScreenButton>();
	}

	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		_instance = this;
	}

	protected override void OnShowScreen()
	{
		base.OnShowScreen();

		for (int i = 0; i < _shopPanels.Length; i++)
		{
			_shopPanels[i].SetShopData(Screen_WaitingForShop.PREFIX_CURRENCY_ID + (i + 1));
		}
		showFreeBtn();

		if (playerProgressionFacade.Instance._pTutorialLevel == 2 && TutorialManager.Instance._tut3ShopDone == 0)
		{
			TutorialManager.Instance.startTutorial("Tutorial3_shopScreen");
		}
	}

	public void OnBuy1Pressed() { Buy(0); }
	public void OnBuy2Pressed() { Buy(1); }
	public void OnBuy3Pressed() { Buy(2); }

	public void OnFreePressed()
	{
		// In the tutorial's shop step the free button also turns the story's page.
		if (playerProgressionFacade.Instance._pTutorialLevel == 2)
		{
			Screen_DialogueOverlay._pInstance.OnNextPressed();
		}

		PlaySoundGUINext();
		Navigate("FreeMoolah");
	}

	public void OnOkPressed()
	{
		PlaySoundGUIBack();
		Facades<FlowFacade>.Instance.GoBack();
	}

	/// <summary>
	/// The waiting screen buys the bundle at this index of SHOPMOOLAH.
	/// </summary>
	private void Buy(int bundleIndex)
	{
		PlaySoundGUINext();
		Screen_WaitingForShop.PURCHASE_INDEX = bundleIndex;
		Navigate("Purchase");
	}

	public void showFreeBtn() { _freeButtonInt.RequestHide(false, this); }
	public void hideFreeBtn() { _freeButtonInt.RequestHide(true, this); }
	public void enableFreeButton() { _freeButtonInt.RequestDisableInput(false, this); }
	public void disableFreeButton() { _freeButtonInt.RequestDisableInput(true, this); }

	public void disableBuyButtons()
	{
		foreach (ShopPanel panel in _shopPanels)
		{
			panel.SetButtonState(false);
		}
	}

	public void enableOk() { _okButtonInt.RequestDisableInput(false, this); }
	public void disableOk() { _okButtonInt.RequestDisableInput(true, this); }
	public void showFreePointer() { _freePointer.enabled = true; }
	public void showOkpointer() { _okPointer.enabled = true; }
}
