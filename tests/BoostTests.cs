/*
 * Drives the game scene through the fixture's text commands ("tap Object.Method", "wait seconds",
 * "show") and then checks the flow location, the boost manager, the player's progression and the
 * dumped screen text. ToBrief, Play and EquipLeft chain together: each test starts at the map,
 * opens a mission brief, may visit the shed, and then enters play. The waits between taps cover
 * screen transitions and the countdown before play. Each test sets the currency it needs relative
 * to the current balance instead of assuming a starting amount.
 */
using System.Text.RegularExpressions;
using GameDefines;
using UnityEngine;
using Xunit;

/// <summary>Boosts in the shed and in play, the HUD's goal timer and the game changers, from the map as a player taps them.</summary>
[Collection("Scene")]
public class BoostTests
{
	readonly SceneFixture _scene;
	public BoostTests(SceneFixture scene) { _scene = scene; }

	static string Location { get { return Facades<FlowFacade>.Instance.CurrentLocation; } }
	static playerProgressionFacade Progression { get { return playerProgressionFacade.Instance; } }
	static ManagerBoost Boosts { get { return ManagerBoost._pInstance; } }

	/// <summary>
	/// Only the first out value, the top speed, is used; the acceleration values are discarded.
	/// </summary>
	static float TopSpeedMph
	{
		get
		{
			float topSpeed, accelSpeed, accelTime;
			Facades<MowerFacade>.Instance.GetMowerPerformance(out topSpeed, out accelSpeed, out accelTime);
			return topSpeed;
		}
	}

	/// <summary>From wherever the flow stands to mission N's brief.</summary>
	void ToBrief(int mission)
	{
		_scene.ToMap();
		_scene.Run("tap MissionButton" + mission + ".OnSelect");
		_scene.Run("tap Screen_Map.OnNextPressed");
		_scene.Run("wait 1");
		Assert.Equal("FrontEndFlow.Brief", Location);
	}

	/// <summary>From the brief to play, once the countdown is over.</summary>
	void Play()
	{
		_scene.Run("tap Screen_Brief.OnPressedPlay");
		_scene.Run("wait 1");
		_scene.Run("tap Screen_GameLoading.OnPressedPlay");
		_scene.Run("wait 1");
		_scene.PageStory();
		_scene.Run("wait 7");
		Assert.Equal("FrontEndFlow.InGame.Play", Location);
	}

	/// <summary>In the shed from the brief, the boost tapped after the first player slot goes into that slot.</summary>
	string EquipLeft(int boostButton)
	{
		_scene.Run("tap Screen_Brief.OnBoostsPressed");
		_scene.Run("wait 1");
		Assert.Equal("FrontEndFlow.BoostSelect", Location);
		_scene.Run("tap Screen_BoostSelect.onPlayerSlot01Pressed");
		_scene.Run("tap Screen_BoostSelect.OnSlot" + boostButton + "Pressed");
		return _scene.Run("show");
	}

	[Fact]
	public void ASpeedBoostRaisesTopSpeedForItsDurationThenCoolsDownAndIsRefusedWhileCooling()
	{
		ToBrief(1);
		EquipLeft(3);
		_scene.Run("tap Screen_BoostSelect.OnPressedBack");
		Progression.awardCurrency(2, Currencies.COW_BELLS);
		int cowbells = Progression._pPlayerCowBells, cost;
		bool isPremium;
		// The cost is read before play, so the later balance check expects exactly this amount to
		// be taken by one tap; isPremium is not checked.
		Boosts.CanAffordBoostUsage(EBoostType.SPEED, out isPremium, out cost);
		Play();
		float topSpeed = TopSpeedMph;

		_scene.Run("tap BoostButtonLeft.OnButtonPressed");
		Assert.True(Boosts.IsBoostActive(EBoostType.SPEED));
		// Requires more than a 20% rise; for example, from 10 mph the boosted value must exceed
		// 12.
		Assert.True(TopSpeedMph > 1.2f * topSpeed);
		Assert.Equal(cowbells - cost, Progression._pPlayerCowBells);

		// Seven seconds must be longer than the boost's run yet within its cooldown, since the
		// test checks both inactive and still cooling.
		_scene.Run("wait 7");
		Assert.False(Boosts.IsBoostActive(EBoostType.SPEED));
		Assert.Equal(topSpeed, TopSpeedMph);
		Assert.True(Boosts.IsBoostCoolingDown(EBoostType.SPEED));
		// "(fill " in the screen dump is taken as the button's cooldown fill.
		Assert.Contains("(fill ", _scene.Run("show"));

		int cowbellsCooling = Progression._pPlayerCowBells;
		_scene.Run("tap BoostButtonLeft.OnButtonPressed");
		Assert.False(Boosts.IsBoostActive(EBoostType.SPEED));
		Assert.Equal(cowbellsCooling, Progression._pPlayerCowBells);
	}

	[Fact]
	public void ABoostIsRefusedWithoutItsCowbellsAndOneRunningWhenTheMissionEndsIsUndone()
	{
		ToBrief(1);
		EquipLeft(3);
		_scene.Run("tap Screen_BoostSelect.OnPressedBack");
		// Awarding minus the current balance leaves exactly zero cowbells.
		Progression.awardCurrency(-Progression._pPlayerCowBells, Currencies.COW_BELLS);
		Play();
		float topSpeed = TopSpeedMph;
		_scene.Run("tap BoostButtonLeft.OnButtonPressed");
		Assert.False(Boosts.IsBoostActive(EBoostType.SPEED));

		Progression.awardCurrency(1, Currencies.COW_BELLS);
		MissionSession session = MissionManager._pInstance._pCurrentSession;
		// Waits until one second of the session remains. Invariant culture keeps a dot as the
		// decimal separator in the command whatever the locale.
		_scene.Run("wait " + (session._pTimeRemaining - 1f).ToString(System.Globalization.CultureInfo.InvariantCulture));
		_scene.Run("tap BoostButtonLeft.OnButtonPressed");
		Assert.True(Boosts.IsBoostActive(EBoostType.SPEED));
		// Two more seconds pass the session's end, which must stop the boost and restore the
		// recorded top speed.
		_scene.Run("wait 2");
		Assert.True(session._pIsFinished);
		Assert.False(Boosts.IsBoostActive(EBoostType.SPEED));
		Assert.Equal(topSpeed, TopSpeedMph);
		_scene.Run("wait 10");
	}

	[Fact]
	public void TheGoalTimerCountsATimedGoalDownOnTheHud()
	{
		ToBrief(1);
		// If getMissionStats(1) is not unlocked, mission 1 is played and left to run for 30
		// seconds before the test turns to mission 2's brief.
		if (!Progression.getMissionStats(1)._unlocked)
		{
			Play();
			_scene.Run("wait 30");
			ToBrief(1);
		}
		ToBrief(2);
		Play();
		// Only a display of the form 00:SS matches; at a minute or more the group is empty and
		// int.Parse throws.
		Regex timer = new Regex("_goalTimerNav/_timer: 00:(\\d\\d)");
		int first = int.Parse(timer.Match(_scene.Run("show")).Groups[1].Value);
		_scene.Run("wait 3");
		int later = int.Parse(timer.Match(_scene.Run("show")).Groups[1].Value);
		// A 3-second wait may show a difference of 2 to 4, allowing one second of rounding either
		// way.
		Assert.InRange(first - later, 2, 4);
	}

	[Fact]
	public void EquippingInTheShedFillsTheSlotAndAnUpgradeSpendsCowbellsOnlyWhenAffordable()
	{
		ToBrief(1);
		string shed = EquipLeft(5);
		Assert.Equal(EBoostType.DAMAGE, GlobalDefines._pBoostLeft);
		Assert.Contains("_slot01_icon: boostIcons_DamageBlast", shed);

		int level = Boosts.GetBoostUpgradeLevel(EBoostType.DAMAGE);
		int cost = (int)Boosts.GetBoostCostUpgradeGameCurrency(EBoostType.DAMAGE);
		// Leaves the balance one short of the cost; for example, cost 50 and balance 80 gives an
		// award of -31, leaving 49.
		Progression.awardCurrency(cost - 1 - Progression._pPlayerCowBells, Currencies.COW_BELLS);
		_scene.Run("tap Screen_BoostSelect.OnUpgrade05Pressed");
		Assert.Contains("screen Screen_CowBellPopUp", _scene.Run("show"));
		Assert.Equal(level, Boosts.GetBoostUpgradeLevel(EBoostType.DAMAGE));
		Assert.Equal(cost - 1, Progression._pPlayerCowBells);
		_scene.Run("tap Screen_CowBellPopUp.OnDontUseMoolahPressed");

		// The balance now equals the cost exactly, so the upgrade spends it down to zero.
		Progression.awardCurrency(1, Currencies.COW_BELLS);
		_scene.Run("tap Screen_BoostSelect.OnUpgrade05Pressed");
		Assert.Equal(level + 1, Boosts.GetBoostUpgradeLevel(EBoostType.DAMAGE));
		Assert.Equal(0, Progression._pPlayerCowBells);
		// The level is saved under the key _prePend + "boost" + the enum's integer value.
		Assert.Equal(level + 1, PlayerPrefs.GetInt(GlobalDefines._prePend + "boost" + (int)EBoostType.DAMAGE));

		_scene.Run("tap Screen_BoostSelect.OnPressedBack");
		Assert.Contains("_boostIconRefs0: boostIcons_DamageBlast", _scene.Run("show"));
	}

	[Fact]
	public void TheTimeGameChangerUsesAConsumableAndExtendsTheSession()
	{
		ToBrief(1);
		// Pound notes equal to the cost are added so the purchase can go through; the balance must
		// then drop by exactly that cost.
		Progression.awardCurrency(GameChangers.MOOLAH_COST, Currencies.POUND_NOTES);
		int moolah = Progression._pPlayerPremiumCurrency;
		_scene.Run("tap Screen_Brief.OnChanger03Pressed");
		_scene.Run("tap Screen_GameChangerPopUp.OnBuyPressed");
		Assert.Equal(moolah - GameChangers.MOOLAH_COST, Progression._pPlayerPremiumCurrency);
		Assert.True(Progression._pConsumables._slots[2]);

		_scene.Run("tap Screen_Brief.OnPressedPlay");
		_scene.Run("wait 1");
		_scene.Run("tap Screen_GameLoading.OnPressedPlay");
		MissionSession session = MissionManager._pInstance._pCurrentSession;
		// The value is read straight after loading with no wait, so it must still equal 1.25 times
		// the limit. For example, a 60-second limit gives 75. Using the changer must also clear
		// consumable slot 2.
		Assert.Equal(1.25f * session._pMissionDef._pTimeLimit, session._pTimeRemaining);
		Assert.False(Progression._pConsumables._slots[2]);
	}
}
