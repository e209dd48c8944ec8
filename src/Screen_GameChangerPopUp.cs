using System;
using UnityEngine;
using GameDefines;

/// <summary>
/// Pop-up offering a game changer for sale: its name, what it does and its moolah cost, with buy
/// and cancel buttons. GameChangers sets it up and shows it; the resource bar's and navigation
/// overlay's buttons are off while it shows.
/// </summary>
public class Screen_GameChangerPopUp : ProjectScreenBase
{
	public GameObject _backgroundRoot;
	public UILabel _titleLabel;
	public UILabel _descriptionLabel;
	public UILabel _costLabel;
	public UIButton _buyButton;

	private static Screen_GameChangerPopUp _instance;
	public static Screen_GameChangerPopUp Instance { get { return _instance; } }

	private Action _onBuy;
	private Action _onCancel;

	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		_instance = this;
	}

	/// <summary>
	/// Shows the offer of the game changer for moolahCost, without the background when
	/// hideBackground; once the pop-up has gone, onBuy or onCancel follows the player's answer.
	/// </summary>
	public void setupPanel(EGameChangerType type, int moolahCost, bool hideBackground, Action onBuy, Action onCancel)
	{
		_onBuy = onBuy;
		_onCancel = onCancel;

		_titleLabel.text = LocalisationFacade.Instance.GetString("GameChangers.Name." + type);
		_descriptionLabel.text = LocalisationFacade.Instance.GetString("GameChangers.Description." + type);
		_costLabel.text = moolahCost.ToString();
		_backgroundRoot.SetActive(!hideBackground);

		Screen_ResourceBar.Instance.disableButtons(this);
		Screen_NavigationOverlay.Instance.disableButtons(this);
		Facades<ScreenFacade>.Instance.ManualShowScreen(this);
	}

	public void OnBuyPressed()
	{
		PlaySoundGUINext();
		HidePanel();
		_onBuy();
	}

	public void OnCancelPressed()
	{
		PlaySoundGUIBack();
		HidePanel();
		_onCancel();
	}

	/// <summary>
	/// Lets the buy button be pressed (the tutorial's game changer step).
	/// </summary>
	public void enableBuyButton()
	{
		_buyButton.isEnabled = true;
	}

	private void HidePanel()
	{
		Screen_ResourceBar.Instance.enableButtons(this);
		Screen_NavigationOverlay.Instance.enableButtons(this);
		Facades<ScreenFacade>.Instance.ManualExitScreen(this);
	}
}
