/// <summary>
/// Quick purchase of the moolah bundle that covers a shortfall.
/// </summary>
public static class MoolahBundles
{
	/// <summary>
	/// Offers the smallest bundle that covers moolahNeeded, following flowLink to the shop. Every
	/// caller passes false for both flags. Until the shop is written (issue 11) it only follows the link.
	/// </summary>
	public static void CheckQuickPurchase(int moolahNeeded, bool optionA, bool optionB, string flowLink)
	{
		Facades<FlowFacade>.Instance.FollowLink(flowLink);
	}
}
