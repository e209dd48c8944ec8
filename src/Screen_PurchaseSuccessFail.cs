using UnityEngine;

/// <summary>
/// Result of a shop purchase: success or failure, optionally without the shop background.
/// </summary>
public class Screen_PurchaseSuccessFail : ProjectScreenBase
{
	/// <summary>
	/// Whether the purchase to show succeeded.
	/// </summary>
	public static bool WAS_SUCCESS = false;

	/// <summary>
	/// One-shot request to show the result without the background.
	/// </summary>
	public static bool _pIsRequestHideBackground { get; set; }

	public UILabel _resultLabel;
	public GameObject _backgroundRoot;

	protected override void OnShowScreen()
	{
		base.OnShowScreen();

		_resultLabel.text = LocalisationFacade.Instance.GetString(WAS_SUCCESS ? "PurchaseResult.Success" : "PurchaseResult.Failure");
		_backgroundRoot.SetActive(!_pIsRequestHideBackground);
		_pIsRequestHideBackground = false;
	}

	public void OnOkPressed()
	{
		PlaySoundGUINext();
		Navigate("Dismiss");
	}
}
