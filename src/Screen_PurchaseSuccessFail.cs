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
}
