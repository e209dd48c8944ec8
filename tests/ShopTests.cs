/*
 * Tests the shop through the shared scene. ToShop opens it from the title's resource bar, and Buy
 * taps a bundle, then the waiting screen's success button, then prints the result.
 * JalrarixUnibillerAdapter.TestStore is told in advance how to answer the next purchase; with no
 * answer set, purchases fail. Balances are compared with values read just before, since moolah
 * carries over between tests.
 */
using System.Globalization;
using Xunit;

/// <summary>The shop: bundles bought through the billing stand-in, quick purchase, and free moolah.</summary>
[Collection("Scene")]
public class ShopTests
{
	readonly SceneFixture _scene;
	public ShopTests(SceneFixture scene) { _scene = scene; }

	static string Location { get { return Facades<FlowFacade>.Instance.CurrentLocation; } }
	static playerProgressionFacade Progression { get { return playerProgressionFacade.Instance; } }

	string ToShop()
	{
		_scene.ToTitle();
		_scene.Run("tap Screen_ResourceBar.OnMoreMoolarPressed");
		return _scene.Run("wait 0.5") + _scene.Run("show");
	}

	string Buy(string button)
	{
		// The success tap is refused while _testSuccess is hidden, so the outcome comes from the
		// store's answer. The short wait lets the result screen appear before show.
		return _scene.Run("tap Screen_InGameShop." + button) + _scene.Run("tap Screen_WaitingForShop.OnPurchaseSucceededPressed")
			+ _scene.Run("wait 0.5") + _scene.Run("show");
	}

	[Fact]
	public void ABundleBoughtFromTheProgramFailsAndOnlyATestsPaidAnswerAwardsItsMoolah()
	{
		string shop = ToShop();
		Assert.Contains("label ShopPanel2/_title: 50 Moolah", shop);
		Assert.Contains("label ShopPanel2/_price: £3.99", shop);
		int moolah = Progression._pPlayerPremiumCurrency;

		string failed = Buy("OnBuy2Pressed");
		Assert.Contains("refused: _testSuccess is hidden", failed);
		Assert.Contains("label _resultLabel: The purchase didn't go through.", failed);
		Assert.Equal(moolah, Progression._pPlayerPremiumCurrency);
		_scene.Run("tap Screen_PurchaseSuccessFail.OnOkPressed");
		Assert.Equal("FrontEndFlow.Shop", Location);

		// A cancelled purchase returns straight to the shop without awarding anything.
		JalrarixUnibillerAdapter.TestStore.AnswerNextPurchase(Jalrarix.StoreAnswer.CANCELLED);
		Buy("OnBuy2Pressed");
		Assert.Equal("FrontEndFlow.Shop", Location);

		// Only a PAID answer awards the bundle's 50 moolah, matching its shop title.
		JalrarixUnibillerAdapter.TestStore.AnswerNextPurchase(Jalrarix.StoreAnswer.PAID);
		Assert.Contains("label _resultLabel: Thank you!", Buy("OnBuy2Pressed"));
		Assert.Equal(moolah + 50, Progression._pPlayerPremiumCurrency);
	}

	[Fact]
	public void AQuickPurchaseForMoreMoolahThanThePlayerHasBuysTheSmallestBundleThatCoversIt()
	{
		_scene.ToTitle();
		// Sets the balance to exactly 20 whatever it was, e.g. awarding -15 when the player has
		// 35.
		Progression.awardCurrency(20 - Progression._pPlayerPremiumCurrency, Currencies.POUND_NOTES);
		_scene.Run("tap Screen_Title.OnStartPressed");
		_scene.Run("tap MissionButton1.OnSelect");
		_scene.Run("tap Screen_Map.OnNextPressed");
		_scene.Run("wait 1");
		_scene.Run("tap Screen_Brief.OnBoostsPressed");
		_scene.Run("wait 1");

		// Unlocking the slot with too little moolah starts a quick purchase of MOOLAH2. With no
		// answer set it fails, and OK then returns to boost select with the balance still 20.
		string quick = _scene.Run("tap Screen_BoostSelect.onUnlockSlot02Pressed") + _scene.Run("wait 0.5");
		Assert.Contains("[Unibill] Purchase MOOLAH2: FAILED", quick);
		Assert.Equal("FrontEndFlow.Shop.PurchaseResult", Location);
		_scene.Run("tap Screen_PurchaseSuccessFail.OnOkPressed");
		Assert.Equal("FrontEndFlow.BoostSelect", Location);
		Assert.Equal(20, Progression._pPlayerPremiumCurrency);
		// Returns to the title so the next test starts from a known screen.
		_scene.ToTitle();
	}

	[Fact]
	public void OnlyACompletedRewardedVideoPaysAndLikePaysOnce()
	{
		ToShop();
		_scene.Run("tap Screen_InGameShop.OnFreePressed");
		_scene.Run("wait 0.5");
		int moolah = Progression._pPlayerPremiumCurrency;

		_scene.Run("tap Screen_FreeMoolah.OnVideoPressed");
		_scene.Run("wait 5");
		// Closing the video before it ends must pay nothing.
		Tapjoy.TapjoyConnection.CloseVideo();
		_scene.Run("wait 0.5");
		Assert.Equal(moolah, Progression._pPlayerPremiumCurrency);

		_scene.Run("tap Screen_FreeMoolah.OnVideoPressed");
		// Waiting one second past VIDEO_LENGTH lets the video complete. The invariant culture
		// keeps the decimal point a dot in the wait command.
		string video = _scene.Run("wait " + (Tapjoy.TapjoyConnection.VIDEO_LENGTH + 1f).ToString(CultureInfo.InvariantCulture)) + _scene.Run("show");
		Assert.Contains("label _rewardLabel: You've been given 5 Moolah!", video);
		Assert.Equal(moolah + 5, Progression._pPlayerPremiumCurrency);
		_scene.Run("tap Screen_RewardReceivedPopUp.OnOkPressed");

		_scene.Run("tap Screen_FreeMoolah.OnFacebookPressed");
		Assert.True(Progression._pHasLiked);
		// The like pays 30 on top of the video's 5, and _pHasLiked records it.
		Assert.Equal(moolah + 35, Progression._pPlayerPremiumCurrency);
		_scene.Run("tap Screen_RewardReceivedPopUp.OnOkPressed");
		_scene.ToTitle();
		// Liking again from the title leaves the balance unchanged.
		_scene.Run("tap Screen_Title.OnFacebookPressed");
		_scene.Run("tap Screen_RewardReceivedPopUp.OnOkPressed");
		Assert.Equal(moolah + 35, Progression._pPlayerPremiumCurrency);
	}
}
