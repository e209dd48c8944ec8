using UnityEngine;

public class FacebookInviteButton : FacebookActionButton
{
	private const string LOG_TAG = "[FacebookInviteButton] ";

	#region Public
	/// <summary>
	/// Reports the invite and refreshes the badge on every call, even when no Facebook facade
	/// exists to send it.
	/// </summary>
	public void DoInvite(string message)
	{
		// We do not know *for sure* when an invitation would get initiated (we do not
		// receive a callback when invitations are actually sent), so assume every
		// invitation is initiated (and receive the reward...).
		if (Facades<FacebookFacade>.Instance != null)
		{
			Facades<FacebookFacade>.Instance.Invite(LocalisationFacade.Instance.GetString("facebook.invite.title"), message);
		}
		
		if (playerProgressionFacade.Instance != null)
		{
			playerProgressionFacade.Instance.OnFacebookInvite();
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
			// Both out values are written here; if the facade is missing they keep their previous
			// values and the badge is unchanged.
			playerProgressionFacade.Instance.GetFacebookInviteReward(out _rewardValue, out currency);
			// Only POUND_NOTES shows the moolah icon; any other currency falls back to the cowbell
			// icon.
			_isRewardMoolah = (currency == Currencies.POUND_NOTES);
		}
	}
	#endregion
}
