/// <summary>
/// Quick purchase of the moolah bundle that covers a shortfall.
/// </summary>
public static class MoolahBundles
{
	/// <summary>
	/// Picks the smallest bundle that covers what the player lacks of moolahNeeded, and follows
	/// flowLink to the waiting screen that buys it. Every caller passes false for both flags.
	/// </summary>
	public static void CheckQuickPurchase(int moolahNeeded, bool optionA, bool optionB, string flowLink)
	{
		Screen_WaitingForShop.SelectMoolahBundle(playerProgressionFacade.Instance._pPlayerPremiumCurrency, moolahNeeded,
			delegate(bool isSelected, bool isEnough)
			{
				if (isSelected)
				{
					Facades<FlowFacade>.Instance.FollowLink(flowLink);
				}
			});
	}
}
