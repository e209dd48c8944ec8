/*
 * Drives the front end through the shared scene fixture's text commands: tap, link, wait, pick and
 * show. The tests search the printed output or read the flow's current location. Each test starts
 * from ToTitle, but currencies, fuel, PlayerPrefs and static flags carry over between tests. So
 * the tests either measure against values read at the start or first spend a balance to zero.
 * Settings a test changes, such as time scale, regeneration time, colours, flags and the left
 * boost, are put back before it ends.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using GameDefines;
using UnityEngine;
using Xunit;

/// <summary>The front end from the title: splash, background, title buttons, resource bar, fuel, daily reward, credits, pop-ups, developer menus.</summary>
[Collection("Scene")]
public class FrontEndTests
{
	readonly SceneFixture _scene;
	public FrontEndTests(SceneFixture scene) { _scene = scene; }

	/// <summary>
	/// A dotted flow path such as "FrontEndFlow.Title".
	/// </summary>
	static string Location { get { return Facades<FlowFacade>.Instance.CurrentLocation; } }
	static playerProgressionFacade Progression { get { return playerProgressionFacade.Instance; } }
	static fuelManager Fuel { get { return fuelManager.Instance; } }
	/// <summary>
	/// First throws if no game object has that name.
	/// </summary>
	static GameObject Named(string name) { return EngineLoop.AllGameObjects.First(g => g.name == name); }

	void ToTitle() { _scene.ToTitle(); }

	/// <summary>
	/// Awards the negative of the current balance, so the balance ends at zero; for example 42 cow
	/// bells gives an award of -42. Any currency other than COW_BELLS is read from the premium
	/// balance.
	/// </summary>
	static void SpendAll(Currencies currency)
	{
		Progression.awardCurrency(-(currency == Currencies.COW_BELLS ? Progression._pPlayerCowBells : Progression._pPlayerPremiumCurrency), currency);
	}

	[Fact]
	public void TheSplashContinuesToTheTitleAndTheBackgroundScrollsInPausedTime()
	{
		ToTitle();
		// The splash is reached by going from the title through the config and dev screens to the
		// main flow.
		_scene.Run("tap Screen_Title.OnConfigPressed");
		_scene.Run("link Dev");
		string splash = _scene.Run("tap Screen_Dev.OnMainFlowPressed") + _scene.Run("show");
		Assert.Contains("location: Splash", splash);
		Assert.Contains("screen Screen_Splash2", splash);
		_scene.Run("wait 1");
		Assert.Equal("FrontEndFlow.Title", Location);

		UITexture grass = Named("GrassTexture").GetComponent<UITexture>();
		Rect before = grass.uvRect;
		// Time is stopped while the scene waits, so a changed uv offset shows that the grass
		// scrolls on unscaled time. The time scale goes back to 1 before the asserts, so a failure
		// cannot leave later tests frozen.
		Time.timeScale = 0f;
		_scene.Run("wait 1");
		Time.timeScale = 1f;
		Assert.NotEqual(before.x, grass.uvRect.x);
		Assert.NotEqual(before.y, grass.uvRect.y);
	}

	[Fact]
	public void EachTitleButtonReachesItsLocation()
	{
		ToTitle();
		_scene.Run("tap Screen_Title.OnStartPressed");
		Assert.Equal("FrontEndFlow.Map", Location);
		ToTitle();
		_scene.Run("tap Screen_Title.OnConfigPressed");
		Assert.Equal("FrontEndFlow.Config", Location);
		ToTitle();
		_scene.Run("link Tutorial");
		Assert.Equal("FrontEndFlow.TutorialStrip.Page0", Location);
		ToTitle();

		// With no connection the login fails and shows the no-internet pop-up. Its OK button
		// closes it within half a second.
		string login = _scene.Run("tap Screen_Title.OnFacebookLoginPressed") + _scene.Run("wait 1") + _scene.Run("show");
		Assert.Contains("screen Screen_NoInternetPopUp", login);
		Assert.Contains("label _messageLabel: Couldn't log in.", login);
		Assert.DoesNotContain("screen Screen_NoInternetPopUp", _scene.Run("tap Screen_NoInternetPopUp.OnOkPressed") + _scene.Run("wait 0.5") + _scene.Run("show"));
		// These two buttons are only required not to print an error.
		string social = _scene.Run("tap Screen_Title.OnGooglePlayServicesLoginPressed") + _scene.Run("tap Screen_Title.OnTwitterPressed");
		Assert.DoesNotContain("error", social);
	}

	[Fact]
	public void TheResourceBarFollowsAnAwardOfEachCurrency()
	{
		ToTitle();
		// Balances are read first because earlier tests change the shared progression; the labels
		// must show old plus 7 and old plus 3.
		int cowbells = Progression._pPlayerCowBells, moolah = Progression._pPlayerPremiumCurrency;
		Progression.awardCurrency(7, Currencies.COW_BELLS);
		Progression.awardCurrency(3, Currencies.POUND_NOTES);
		string shown = _scene.Run("show");
		Assert.Contains("label _cowBellsValueLabel: " + (cowbells + 7), shown);
		Assert.Contains("label _poundNotesValueLabel: " + (moolah + 3), shown);
	}

	[Fact]
	public void FuelIsBoughtWithMoolahOnlyWhenThereIsEnoughAndAUsedSlotRegenerates()
	{
		ToTitle();
		// With premium currency at zero and one slot used, the bottle whose index equals the
		// remaining count is drawn empty.
		SpendAll(Currencies.POUND_NOTES);
		Fuel.useFuel();
		int fuel = Fuel.getFuelCount();
		Assert.Contains("_milkBottles" + fuel + "/_milkEmpty: milkEmpty", _scene.Run("wait 0.1") + _scene.Run("show"));
		_scene.Run("tap Screen_ResourceBar.OnFuelPressed");
		Assert.Equal("FrontEndFlow.FuelInventory", Location);
		// Without enough moolah, Buy goes to the shop and the fuel count does not change.
		_scene.Run("tap Screen_FuelInventory.OnBuyPressed");
		Assert.Equal("FrontEndFlow.Shop", Location);
		Assert.Equal(fuel, Fuel.getFuelCount());

		ToTitle();
		// An award of 80 onto a zero balance leaves 5 after one purchase, so one fuel costs 75
		// here, and the flow goes back to the title.
		Progression.awardCurrency(80, Currencies.POUND_NOTES);
		_scene.Run("tap Screen_ResourceBar.OnFuelPressed");
		_scene.Run("tap Screen_FuelInventory.OnBuyPressed");
		Assert.Equal("FrontEndFlow.Title", Location);
		Assert.Equal(fuel + 1, Fuel.getFuelCount());
		Assert.Equal(5, Progression._pPlayerPremiumCurrency);

		// The regeneration time is 0.2 seconds only while useFuel runs. The slot still regenerates
		// within the 300 ms real-time sleep after the value is restored, so the slot keeps the
		// time that applied when it was used.
		float regeneration = Fuel._regenerationTime;
		Fuel._regenerationTime = 0.2f;
		Fuel.useFuel();
		Fuel._regenerationTime = regeneration;
		// After use the count is back to fuel, so slot index fuel is the one regenerating.
		Assert.True(Fuel.isRegenerating(fuel));
		Thread.Sleep(300);
		Assert.False(Fuel.isRegenerating(fuel));
		Assert.Equal(fuel + 1, Fuel.getFuelCount());
	}

	[Fact]
	public void OnlyACompletedVideoRefillsAFuelSlot()
	{
		ToTitle();
		Fuel.useFuel();
		int fuel = Fuel.getFuelCount();
		_scene.Run("tap Screen_ResourceBar.OnFuelPressed");
		_scene.Run("tap Screen_FuelInventory.OnVideoPressed");
		_scene.Run("wait 5");
		// Closing the video after 5 of its seconds must leave the flow in the fuel inventory and
		// give no fuel.
		Tapjoy.TapjoyConnection.CloseVideo();
		_scene.Run("wait 0.5");
		Assert.Equal("FrontEndFlow.FuelInventory", Location);
		Assert.Equal(fuel, Fuel.getFuelCount());

		_scene.Run("tap Screen_FuelInventory.OnVideoPressed");
		// Invariant formatting keeps a dot as the decimal point, so the wait command parses under
		// any culture.
		_scene.Run("wait " + (Tapjoy.TapjoyConnection.VIDEO_LENGTH + 1f).ToString(CultureInfo.InvariantCulture));
		Assert.Equal("FrontEndFlow.Title", Location);
		Assert.Equal(fuel + 1, Fuel.getFuelCount());
	}

	/// <summary>The daily reward's saved date as an earlier session on that day would have left it.</summary>
	static void CollectedDaysAgo(int days)
	{
		// The key is the global prefix plus "rewardDate", and the date is written as invariant
		// yyyy-MM-dd, so it reads back the same under any culture.
		PlayerPrefs.SetString(GlobalDefines._prePend + "rewardDate", DateTime.Today.AddDays(-days).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
	}

	[Fact]
	public void ADailyRewardIsCollectedOnceADayAndTheNextDayPaysTheNextSlot()
	{
		ToTitle();
		// Slot amounts come from the screen, so the asserts do not depend on the configured
		// rewards.
		Screen_DailyReward.slotInfo[] slots = Named("Screen_DailyReward").GetComponent<Screen_DailyReward>()._rewardSlots;
		SpendAll(Currencies.COW_BELLS);
		// A last collection two days back opens the daily reward at the title, and skipping still
		// pays slot 0 onto the zeroed balance.
		CollectedDaysAgo(2);
		_scene.Run("wait 1");
		Assert.Equal("FrontEndFlow.DailyReward", Location);
		_scene.Run("tap Screen_DailyReward.OnSkipPressed");
		_scene.Run("wait 1");
		Assert.Equal("FrontEndFlow.Title", Location);
		Assert.Equal(slots[0]._rewardAmount, Progression._pPlayerCowBells);

		// One day back marks day 2 with a tick and pays slot 1 on top of slot 0.
		CollectedDaysAgo(1);
		_scene.Run("wait 1");
		Assert.Contains("sprite Day2Tick: tick", _scene.Run("show"));
		Assert.Equal("FrontEndFlow.DailyReward", Location);
		_scene.Run("tap Screen_DailyReward.OnSkipPressed");
		_scene.Run("wait 1");
		Assert.Equal("FrontEndFlow.Title", Location);
		Assert.Equal(slots[0]._rewardAmount + slots[1]._rewardAmount, Progression._pPlayerCowBells);
	}

	[Fact]
	public void TheCreditsShowEachLogoGroupThenCompleteBackToTheTitle()
	{
		ToTitle();
		_scene.Run("link Credits");
		_scene.Run("wait 1");
		string first = _scene.Run("show");
		// At 1 second only the studio logo group shows; at 4 seconds only the Unity group shows;
		// by 7 seconds the flow is back at the title.
		Assert.Contains("texture CreditsLogoStudio: alpha 1", first);
		Assert.DoesNotContain("CreditsLogoUnity", first);
		_scene.Run("wait 3");
		string second = _scene.Run("show");
		Assert.Contains("texture CreditsLogoUnity: alpha 1", second);
		Assert.DoesNotContain("CreditsLogoStudio", second);
		_scene.Run("wait 3");
		Assert.Equal("FrontEndFlow.Title", Location);
	}

	[Fact]
	public void TheCreditsShownAgainStartOverAndComplete()
	{
		ToTitle();
		_scene.Run("link Credits");
		_scene.Run("wait 7");
		// The credits are opened again after finishing; they must start over at the studio group
		// and again complete within 7 seconds.
		_scene.Run("link Credits");
		_scene.Run("wait 1");
		Assert.Contains("texture CreditsLogoStudio: alpha 1", _scene.Run("show"));
		_scene.Run("wait 6");
		Assert.Equal("FrontEndFlow.Title", Location);
	}

	[Fact]
	public void TheVideoLocationsMoviePlaysForItsLengthAndCompletesToTheTitleAndATapEndsItEarly()
	{
		ToTitle();
		_scene.Run("link Video");
		_scene.Run("wait 0.5");
		Assert.Contains("texture _fullScreenTex", _scene.Run("show"));
		// At 4.5 seconds the movie is still playing; by 5.5 seconds it has completed to the title.
		// A tap one second into the second viewing ends it within 0.1 seconds.
		_scene.Run("wait 4");
		Assert.Equal("FrontEndFlow.Video", Location);
		_scene.Run("wait 1");
		Assert.Equal("FrontEndFlow.Title", Location);

		_scene.Run("link Video");
		_scene.Run("wait 1");
		_scene.Run("tap Screen_FullScreenMovie.OnPressed");
		_scene.Run("wait 0.1");
		Assert.Equal("FrontEndFlow.Title", Location);
	}

	[Fact]
	public void LeavingTheVideoLocationBeforeItsScreensSettleDropsItsMovie()
	{
		ToTitle();
		_scene.Run("link Video");
		// The "<<" link leaves the location at once. The movie's later end must not try to follow
		// a Complete link from the location it has left.
		_scene.Run("link <<");
		Assert.DoesNotContain("No link 'Complete'", _scene.Run("wait 6"));
		Assert.Equal("FrontEndFlow.Title", Location);
	}

	[Fact]
	public void TheTitlesColourCopiersCopyTheirButtonsChangedColour()
	{
		ToTitle();
		UISprite button = Named("StartButton").GetComponent<UISprite>();
		button.color = new Color(1f, 0.5f, 0f, 1f);
		// The short wait lets the copiers pick up the new colour. The button goes back to white
		// before the asserts, so later tests see the normal colour.
		string shown = _scene.Run("wait 0.1") + _scene.Run("show");
		button.color = Color.white;
		Assert.Contains("colour StartButton/StartShadow: (1, 0.5, 0, 1)", shown);
		Assert.Contains("colour StartButton/StartLabel: (1, 0.5, 0, 1)", shown);
		Assert.Contains("colour StartButton/StartIcon: (1, 0.5, 0, 1)", shown);
	}

	[Fact]
	public void TheEmptyPopUpsShowAndDismissByTheirFlowLinks()
	{
		ToTitle();
		_scene.Run("tap Screen_Title.OnStartPressed");
		// The UnlockHouse link shows its pop-up over the map, and Dismiss returns to the map.
		Assert.Contains("screen Screen_UnlockHousePopUp", _scene.Run("link UnlockHouse") + _scene.Run("show"));
		_scene.Run("link Dismiss");
		Assert.Equal("FrontEndFlow.Map", Location);
	}

	[Fact]
	public void ABoolBarTogglesItsFlagAndTheDropDownsEquipBoosts()
	{
		ToTitle();
		_scene.Run("tap Screen_Title.OnConfigPressed");
		_scene.Run("tap Screen_DevDebug.OnDebugOptionsPressed");
		// The bool bar shows its texture only while the flag is true; the second tap sets the flag
		// back for later tests.
		Assert.Contains("texture BoolBarCollectableItemsUpdate/_boolTexture", _scene.Run("show"));
		_scene.Run("tap BoolBarCollectableItemsUpdate.OnPress");
		Assert.False(CollectableItem._pDoUpdates);
		Assert.DoesNotContain("BoolBarCollectableItemsUpdate/_boolTexture", _scene.Run("show"));
		_scene.Run("tap BoolBarCollectableItemsUpdate.OnPress");
		Assert.True(CollectableItem._pDoUpdates);

		// The left boost is saved because GlobalDefines is static and shared; the drop-downs set
		// MAGNET and its upgrade level 3.
		EBoostType left = GlobalDefines._pBoostLeft;
		_scene.Run("tap Screen_DevDebugOptions.OnBackPressed");
		_scene.Run("tap Screen_DevDebug.OnBoostOptionsPressed");
		_scene.Run("pick _dropDownBoostLeft MAGNET");
		_scene.Run("pick _dropDownLevelLeft 3");
		Assert.Equal(EBoostType.MAGNET, GlobalDefines._pBoostLeft);
		Assert.Equal(3, ManagerBoost._pInstance.GetBoostUpgradeLevel(EBoostType.MAGNET));
		GlobalDefines._pBoostLeft = left;
	}
}
