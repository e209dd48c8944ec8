using UnityEngine;

public class FacebookShareButton : FacebookActionButton
{
	private const string LOG_TAG = "[FacebookShareButton] ";

	#region Public
	/// <summary>
	/// Reports the share and refreshes the badge on every call, even when no Facebook facade exists
	/// to share through.
	/// </summary>
	public void DoShare(string name, string caption, string summary, string url, string image)
	{
		// We do not know for sure whether the user finishes sharing (we do not receive
		// a callback for this), so assume they do (and receive the reward).
		if (Facades<FacebookFacade>.Instance != null)
		{
			Facades<FacebookFacade>.Instance.Share(name, caption, summary, url, image);
		}
		
		if (playerProgressionFacade.Instance != null)
		{
			playerProgressionFacade.Instance.OnFacebookShare();
		}
		OnActionDone();
	}
	#endregion

	#region Private Overrides
	protected override void OnRefreshReward()
	{
		if (playerProgressionFacade.Instance != null)
		{
			Currencies currency;
			playerProgressionFacade.Instance.GetFacebookShareReward(out _rewardValue, out currency);
			// Only POUND_NOTES shows the moolah icon; any other currency shows the cowbell icon.
			_isRewardMoolah = (currency == Currencies.POUND_NOTES);
		}
	}
	#endregion
}
