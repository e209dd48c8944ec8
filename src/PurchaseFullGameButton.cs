using UnityEngine;

/// <summary>
/// The web demo's button that offers the full game in the Apple or the Google store.
/// </summary>
public class PurchaseFullGameButton : MonoBehaviour
{
	public bool _isApple;

	public void OnPressed()
	{
		WebDemo.OnPurchaseFullGame(_isApple);
	}
}
