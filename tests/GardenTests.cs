/*
 * Plays the first mission's garden through the scene fixture and checks driving, damage to garden
 * items, hedge cutting, the tail, mowing, combos, pickups, the vortex and mission end. Play walks
 * the flow from the map into in-game play each time, so each test gets a new level and mower.
 * Tests then place the mower directly through the facade or Place and run drive or wait commands.
 * Handlers added to the static GameplayEvents are removed in finally blocks, so they do not
 * outlive their test. Mission JSON that a test edits is put back the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MirevexEngine;
using UnityEngine;
using Xunit;

/// <summary>The mower on the first mission's garden, driven as a player drives it from the start.</summary>
[Collection("Scene")]
public class GardenTests
{
	readonly SceneFixture _scene;
	public GardenTests(SceneFixture scene) { _scene = scene; }

	static string Location { get { return Facades<FlowFacade>.Instance.CurrentLocation; } }
	static MowerFacade Mower { get { return Facades<MowerFacade>.Instance; } }

	/// <summary>
	/// Throws through First if no object has that name.
	/// </summary>
	static GameObject Find(string name) { return EngineLoop.AllGameObjects.First(g => g.name == name); }

	/// <summary>From wherever the flow stands, into play of the first mission: a new level and a new mower at its start.</summary>
	void Play()
	{
		// The one-second waits let each screen settle before the next tap; after the story is
		// paged, the seven-second wait covers the intro up to play.
		_scene.ToMap();
		foreach (string command in new[] { "tap MissionButton1.OnSelect", "tap Screen_Map.OnNextPressed", "wait 1", "tap Screen_Brief.OnPressedPlay", "wait 1", "tap Screen_GameLoading.OnPressedPlay", "wait 1" })
		{
			_scene.Run(command);
		}
		_scene.PageStory();
		_scene.Run("wait 7");
		Assert.Equal("FrontEndFlow.InGame.Play", Location);
	}

	[Fact]
	public void DrivingReachesNearTopSpeedSteeringTurnsAndAWallStops()
	{
		Play();
		Vector3 start = Mower._pMowerPosition;
		// Two seconds from the start must cover more than 4 units along z and reach 90 to 101
		// percent of the top speed.
		_scene.Run("drive 1 0 2");
		Assert.True(Mower._pMowerPosition.z - start.z > 4f);
		Assert.InRange(Mower._pMowerFlatSpeed, 0.9f * Mower._pMowerMaxSpeed, 1.01f * Mower._pMowerMaxSpeed);

		_scene.Run("drive 1 1 1");
		// A forward x above 0.7 means the mower has turned at least about 44 degrees towards +x.
		Assert.True(Mower._pMowerForward.x > 0.7f);

		// Driving straight on reaches the wall: x stops between 13 and 14.5 and speed drops below
		// 1.
		_scene.Run("drive 1 0 4");
		Assert.InRange(Mower._pMowerPosition.x, 13f, 14.5f);
		Assert.True(Mower._pMowerFlatSpeed < 1f);
	}

	[Fact]
	public void AHigherPlayerLevelGivesAHigherTopSpeed()
	{
		Play();
		float topSpeed = Mower._pMowerMaxSpeed;
		playerProgressionFacade progression = playerProgressionFacade.Instance;
		// Gains exactly the XP still missing for the next level; for example, 3000 required and
		// 2200 held gives 800. Play runs again so that a new mower is created after the level-up.
		progression.playerGainXP(PlayerLevelsDataManager._pInstance.GetLevelData(progression._pPlayerLevel + 1)._pXpRequired - progression._pPlayerXP);

		Play();
		Assert.True(Mower._pMowerMaxSpeed > topSpeed);
		_scene.Run("drive 1 0 2");
		Assert.True(Mower._pMowerFlatSpeed > topSpeed + 0.05f);
	}

	[Fact]
	public void AnItemDrivenIntoLosesHealthDiesAtZeroAndAResetRestoresIt()
	{
		Play();
		GardenItem fence = Find("Fence").GetComponent<GardenItem>();
		List<GardenItem> damaged = new List<GardenItem>(), destroyed = new List<GardenItem>();
		Action<GardenItem, float, int> onDamaged = (item, amount, type) => damaged.Add(item);
		Action<GardenItem> onDestroyed = item => destroyed.Add(item);
		GameplayEvents._pGardenItemDamaged._pCallbacks += onDamaged;
		GameplayEvents._pGardenItemDestroyed._pCallbacks += onDestroyed;
		try
		{
			// Short 0.1-second drives, capped at 50, stop at the first damage, so the fence is
			// caught part-damaged before the longer drive destroys it.
			for (int i = 0; i < 50 && fence._pHealth == fence._pHealthMax; i++) _scene.Run("drive 1 0 0.1");
			Assert.InRange(fence._pHealth, 0.01f, 0.99f * fence._pHealthMax);
			_scene.Run("drive 1 0 2");
			Assert.True(fence._pHealth <= 0f);
			Assert.False(fence.gameObject.activeSelf);
			Assert.Contains(fence, damaged);
			Assert.Contains(fence, destroyed);
			// Hitting the fence costs the mower health as well.
			Assert.True(Mower._pMowerHealth < Mower._pMowerHealthMax);
		}
		finally
		{
			GameplayEvents._pGardenItemDamaged._pCallbacks -= onDamaged;
			GameplayEvents._pGardenItemDestroyed._pCallbacks -= onDestroyed;
		}

		// A RESET over the garden must reactivate the fence and refill its health.
		ManagedInitTarget.FindAndInitialize(EManagedInitType.RESET, Find("Garden"), true, true, null);
		Assert.True(fence.gameObject.activeSelf);
		Assert.Equal(fence._pHealthMax, fence._pHealth);
	}

	[Fact]
	public void ATouchItemDiesAtOneTouchAndIsKnockedAwayAndAMowingItemWearsDownWhileTheBladeIsOverIt()
	{
		Play();
		GameObject gnome = Find("Gnome");
		Vector3 gnomeStart = gnome.transform.position;
		// From here a 1.5-second drive hits the gnome; a touch item dies from the one touch and is
		// moved more than half a unit.
		Mower._pMowerPosition = new Vector3(-5f, 0f, -2f);
		_scene.Run("drive 1 0 1.5");
		Assert.True(gnome.GetComponent<GardenItem>()._pHealth <= 0f);
		Assert.True((gnome.transform.position - gnomeStart).magnitude > 0.5f);

		GardenItem flowers = Find("Flowers").GetComponent<GardenItem>();
		// The mower is set over the flowers and does not drive. Health falls while the blade stays
		// there: part-worn after 0.1 seconds and gone by 0.4.
		Mower._pMowerPosition = new Vector3(-4f, 0f, -8.4f);
		_scene.Run("wait 0.1");
		Assert.InRange(flowers._pHealth, 0.01f, 0.99f * flowers._pHealthMax);
		_scene.Run("wait 0.3");
		Assert.True(flowers._pHealth <= 0f);
	}

	/// <summary>Into play, with a new object on the garden at (-8, 0, -4), three metres ahead of the mower placed at (-8, 0, -7).</summary>
	GameObject PlayWithNewObject(string name)
	{
		Play();
		GameObject added = new GameObject(name);
		// Parenting under Garden is what lets a RESET on the garden reach the new object.
		added.transform.parent = Find("Garden").transform;
		added.transform.position = new Vector3(-8f, 0f, -4f);
		Mower._pMowerPosition = new Vector3(-8f, 0f, -7f);
		return added;
	}

	[Fact]
	public void ADeadItemWithItsColliderOnItsOwnObjectIsKnockedAwayToo()
	{
		GameObject bucket = PlayWithNewObject("Bucket");
		GameObject body = new GameObject("BucketBody");
		body.transform.parent = bucket.transform;
		body.transform.localPosition = new Vector3(0f, 0.3f, 0f);
		body.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
		// The sphere ground collider sits on the child body, while the GardenCollider sits on the
		// bucket itself.
		GardenCollider3d ground = body.AddComponent<GardenCollider3d>();
		ground._shape = MirevexPhysics.ColliderShape.Sphere;
		bucket.AddComponent<GardenItemDynamics>()._groundCollider = ground;
		GardenItem item = bucket.AddComponent<GardenItem>();
		item._damageReceiveType = GardenItem.EDamageReceiveType.Touch;
		item._strength = 1f;
		// An empty damage-levels array gives the item no damage stages.
		item._damageLevels = new GardenItem.DamageLevel[0];
		GardenCollider collider = bucket.AddComponent<GardenCollider>();
		collider._pOwnerObject = bucket;
		collider._isCircular = true;
		// The components were added after the level's own initialisation, so a FULL init is run on
		// the new object.
		ManagedInitTarget.FindAndInitialize(EManagedInitType.FULL, bucket, true, true, null);

		_scene.Run("drive 1 0 1.5");
		Assert.True(item._pHealth <= 0f);
		// A dead item stays active and is knocked more than half a unit; only its collider is
		// disabled, and a RESET enables it again.
		Assert.True(bucket.activeSelf);
		Assert.True((bucket.transform.position - new Vector3(-8f, 0f, -4f)).magnitude > 0.5f);
		Assert.False(collider.enabled);

		ManagedInitTarget.FindAndInitialize(EManagedInitType.RESET, Find("Garden"), true, true, null);
		Assert.True(collider.enabled);
	}

	[Fact]
	public void ATailItemWhoseMeshStandsOnItsPivotRestsOnTheTailsFloor()
	{
		GameObject crate = PlayWithNewObject("Crate");
		// Bounds centred at y 0.5 with unit size put the mesh's bottom at the crate's pivot.
		crate.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(new Vector3(0f, 0.5f, 0f), Vector3.one) };
		crate.AddComponent<MeshRenderer>();
		GardenItem item = crate.AddComponent<GardenItem>();
		item._damageReceiveType = GardenItem.EDamageReceiveType.Collision;
		item._strength = 0.1f;
		item._damageLevels = new GardenItem.DamageLevel[0];
		MowerTailItem tailItem = crate.AddComponent<MowerTailItem>();
		tailItem._size = 2f;
		tailItem._mass = 5f;
		GameObject collider = new GameObject("CrateCollider");
		collider.transform.parent = crate.transform;
		collider.transform.localPosition = Vector3.zero;
		// The collider is on a child object but names the crate as its owner.
		collider.AddComponent<GardenCollider>()._pOwnerObject = crate;
		ManagedInitTarget.FindAndInitialize(EManagedInitType.FULL, crate, true, true, null);

		_scene.Run("drive 1 0 1");
		// Stopping for two seconds lets the collected crate settle in its tail node.
		_scene.Run("drive 0 0 2");
		Assert.True(tailItem._pIsCollected);
		float floor = crate.transform.parent.GetComponent<MowerTailNode>().NodeBounds.min.y;
		// The crate's local height must be within 0.1 of the node's floor, the minimum y of
		// NodeBounds.
		Assert.InRange(crate.transform.localPosition.y - floor, -0.1f, 0.1f);
	}

	[Fact]
	public void TheBladeThroughAHedgesMiddleLeavesTwoPiecesAndLowersItsHealth()
	{
		Play();
		GardenItem hedge = Find("Hedge").GetComponent<GardenItem>();
		Mower._pMowerPosition = new Vector3(0f, 0f, 0f);
		// From the origin the blade passes through the hedge's middle. Exactly one active
		// GeneratedHedge appears beside the original, the health drops part-way and the right end
		// is marked busted; a RESET clears that mark.
		_scene.Run("drive 1 0 1.5");
		Assert.Single(EngineLoop.AllGameObjects, g => g.name == "GeneratedHedge" && g.activeInHierarchy);
		Assert.InRange(hedge._pHealth, 0.01f, 0.99f * hedge._pHealthMax);
		Assert.True(hedge.GetComponent<Hedge>().rightEndBusted);

		ManagedInitTarget.FindAndInitialize(EManagedInitType.RESET, Find("Garden"), true, true, null);
		Assert.False(hedge.GetComponent<Hedge>().rightEndBusted);
	}

	[Fact]
	public void AHedgeWithoutAGardenItemIsCutToo()
	{
		GameObject bare = PlayWithNewObject("BareHedge");
		// Rotated 90 degrees, the six-unit hedge lies across the mower's path three units ahead.
		bare.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		bare.AddComponent<MeshFilter>();
		bare.AddComponent<MeshRenderer>();
		Hedge hedge = bare.AddComponent<Hedge>();
		hedge.hedgeLength = 6f;
		hedge.centerMeshRef = new Mesh();
		// Every end cap shares one empty mesh; Generate is called after init so the hedge has its
		// pieces before the cut.
		hedge.endcapLeftRef = hedge.endcapRightRef = hedge.endcapLeftBustedRef = hedge.endcapRightBustedRef = new Mesh();
		ManagedInitTarget.FindAndInitialize(EManagedInitType.FULL, bare, true, true, null);
		hedge.Generate();
		List<string> log = new List<string>();
		Action<string> handler = Debug.LogHandler;
		// The log is captured so the cut of a hedge with no GardenItem can be checked for
		// exception lines.
		Debug.LogHandler = log.Add;
		try
		{
			_scene.Run("drive 1 0 1.5");
		}
		finally
		{
			Debug.LogHandler = handler;
		}
		Assert.DoesNotContain(log, line => line.Contains("Exception"));
		Assert.True(hedge.rightEndBusted);
	}

	[Fact]
	public void TheMissionEndsWhenTheMowerHasNoHealthLeft()
	{
		Play();
		// With no health left, the flow must leave play within 0.1 seconds.
		Mower._pMowerHealth = 0f;
		_scene.Run("wait 0.1");
		Assert.NotEqual("FrontEndFlow.InGame.Play", Location);
	}

	[Fact]
	public void TheGjkViewDrawsTheClosestPointsOfItsTwoPaths()
	{
		Play();
		// The world command prints the drawn lines, and one of them must join the two closest
		// points, (-12, 0, 0) and (-10, 0, 0).
		Assert.Contains("line (-12.00, 0.00, 0.00) -> (-10.00, 0.00, 0.00)", _scene.Run("world"));
	}

	/// <summary>Puts the mower at a pose on the garden, as a checkpoint does.</summary>
	static void Place(Vector3 position, float yaw)
	{
		GameObject pose = new GameObject("Pose");
		pose.transform.position = position;
		// Yaw is in degrees about the vertical axis; -90 faces the mower towards -x.
		pose.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
		Mower._pMowerTransform = pose.transform;
		UnityEngine.Object.DestroyImmediate(pose);
	}

	[Fact]
	public void MowingAStripLowersTheGrassAndRaisesTheSessionsPercentMownGrassStaysMownAndAResetGrowsItBack()
	{
		Play();
		MissionSession session = MissionManager._pInstance._pCurrentSession;
		// Each pass resets the mower to its start and drives the same 1.5-second strip, returning
		// the rise in percent mown.
		Func<float> mowStrip = () =>
		{
			float percent = session._pGrassCollectedPercent;
			Mower.ResetMower();
			_scene.Run("drive 1 0 1.5");
			return session._pGrassCollectedPercent - percent;
		};
		float firstPass = mowStrip();
		// The first pass must gain over 5 percent, and a second pass over the same strip less than
		// a quarter of that. After ResetGrass, a pass gains at least as much as the first.
		Assert.True(firstPass > 5f);
		Assert.True(mowStrip() < firstPass / 4f);

		GrassManager.Instance.ResetGrass();
		Assert.True(mowStrip() >= firstPass);
	}

	[Fact]
	public void HitsWithinTheComboWindowMakeOneComboThatBanksTheirSumTimesTheMultiplier()
	{
		Play();
		List<float[]> combos = new List<float[]>();
		Action<int, float> onFinished = (count, total) => combos.Add(new float[] { count, total });
		GameplayEvents._pScoreComboFinished._pCallbacks += onFinished;
		try
		{
			// Facing -x from here, 1.8 seconds of driving hits the chair and the table, and the
			// 1.5-second stop lets the combo finish.
			Place(new Vector3(-3f, 0f, -11f), -90f);
			_scene.Run("drive 1 0 1.8");
			_scene.Run("drive 0 0 1.5");
		}
		finally
		{
			GameplayEvents._pScoreComboFinished._pCallbacks -= onFinished;
		}
		GardenItem chair = Find("GardenChair1").GetComponent<GardenItem>(), table = Find("GardenTable1").GetComponent<GardenItem>();
		Assert.True(chair._pHealth <= 0f && table._pHealth <= 0f);
		Assert.Single(combos);
		Assert.Equal(2, (int)combos[0][0]);
		// One combo of two hits banks (chair + table points) times 3. That equals the whole
		// gameplay score, so nothing else scored.
		Assert.Equal((chair._pointsWorth + table._pointsWorth) * 3f, combos[0][1]);
		Assert.Equal(combos[0][1], ManagerPoints._pInstance._pTotalGameplayScore);
	}

	[Fact]
	public void ADestroyedDropperDropsItsPickupsAndCollectingOneAwardsItsCurrency()
	{
		Play();
		// Dropped pickups are the active root objects that carry a CollectableItem.
		Func<CollectableItem[]> dropped = () => EngineLoop.AllGameObjects.Where(g => g.activeInHierarchy && g.transform.parent == null)
			.Select(g => g.GetComponent<CollectableItem>()).Where(c => c != null).ToArray();
		int cowbells = playerProgressionFacade.Instance._pPlayerCowBells, awarded = 0;
		Action<int> onAwarded = amount => awarded += amount;
		GameplayEvents._pGameCurrencyAwarded._pCallbacks += onAwarded;
		try
		{
			// Facing +z, one second of driving destroys the piggy bank, which must drop three
			// game-currency pickups and one premium pickup.
			Place(new Vector3(12f, 0f, -10f), 0f);
			_scene.Run("drive 1 0 1");
			Assert.True(Find("PiggyBank").GetComponent<GardenItem>()._pHealth <= 0f);
			Assert.Equal(3, dropped().Count(c => c._pPickupType == GameDefines.EPickupType.GAME_CURRENCY));
			Assert.Equal(1, dropped().Count(c => c._pPickupType == GameDefines.EPickupType.PREMIUM_CURRENCY));

			CollectableItem pickup = dropped().First(c => c._pPickupType == GameDefines.EPickupType.GAME_CURRENCY);
			// The mower stops for a second before chasing the pickup, at most 30 times every 0.1
			// seconds.
			_scene.Run("drive 0 0 1");
			// The mower follows the pickup, which the vortex may swing round it before it is collected.
			for (int i = 0; i < 30 && !pickup._pIsCollected && pickup.gameObject.activeSelf; i++)
			{
				Place(pickup.transform.position, 0f);
				_scene.Run("wait 0.1");
			}
			Assert.True(pickup._pIsCollected || !pickup.gameObject.activeSelf);
		}
		finally
		{
			GameplayEvents._pGameCurrencyAwarded._pCallbacks -= onAwarded;
		}
		Assert.True(awarded >= 1);
		// The cow bell balance must rise by exactly the amounts the award event reported.
		Assert.Equal(cowbells + awarded, playerProgressionFacade.Instance._pPlayerCowBells);
	}

	[Fact]
	public void APickupLeavingTheVortexGoesOnTheWayItWasOrbiting()
	{
		Play();
		Transform cowbell = Find("Cowbell1").transform;
		// The mower starts 1.3 units behind the cowbell. After 0.45 seconds the cowbell's movement
		// over the next 0.05 seconds gives the orbit direction.
		Place(cowbell.position + new Vector3(0f, 0f, -1.3f), 0f);
		_scene.Run("wait 0.45");
		Vector3 last = cowbell.position;
		_scene.Run("wait 0.05");
		Vector3 orbiting = cowbell.position - last;
		last = cowbell.position;
		_scene.Run("tap Screen_HUD.OnPausePressed");
		_scene.Run("wait 0.1");
		// Pausing is what makes the cowbell leave the vortex. Over the next 0.1 seconds it must
		// keep within 60 degrees of that direction (dot above 0.5).
		Assert.True(Vector3.Dot(orbiting.normalized, (cowbell.position - last).normalized) > 0.5f);
		_scene.Run("wait 1");
		// The pause menu's exit takes the flow out of play.
		_scene.Run("tap Screen_PauseMenu.OnExitPressed");
	}

	/// <summary>The height of the tail's first node, from the line that `world` draws from it to the mower.</summary>
	float FirstTailNodeHeight()
	{
		// Takes the first drawn line with a coordinate of 0.80 and parses the second comma field,
		// the first point's y. For example "line (1.00, 0.62, 3.00) -> ..." gives 0.62.
		string line = _scene.Run("world").Split('\n').First(l => l.StartsWith("line (") && l.Contains(", 0.80, "));
		return float.Parse(line.Split(',')[1], System.Globalization.CultureInfo.InvariantCulture);
	}

	[Fact]
	public void TheTailIsHeldUpToTheMowerAtRestAndLeftToTheGroundAtSpeed()
	{
		Play();
		// At rest the first node is held above 0.55; after two seconds of driving it hangs below.
		Assert.True(FirstTailNodeHeight() > 0.55f);
		_scene.Run("drive 1 0 2");
		Assert.True(FirstTailNodeHeight() < 0.55f);
	}

	[Fact]
	public void AListenerThatSubscribesAgainFromItsCallbackHearsTheNextMowerToo()
	{
		int heard = 0;
		Action listener = null;
		// On its first call the listener subscribes itself again, and it stops after the second
		// call. A count of exactly 2 means a subscription made during the event is heard at the
		// next mower's creation.
		listener = () => { if (++heard < 2) Mower._pOnMowerCreated += listener; };
		Mower._pOnMowerCreated += listener;
		Play();
		Play();
		Assert.Equal(2, heard);
	}

	[Fact]
	public void ACollectGoalFindsTheItemsOfEachGroupThatItNames()
	{
		// Adds a Collect goal with id 9, naming two item groups, to the first mission's shared
		// goal JSON. The finally block removes it through IList, since the zone data outlives the
		// test.
		LitJson.JsonData goals = GameDefines.GlobalDefines.GetZoneData(GameDefines.GlobalDefines._pCurrentZoneIndex)._missionJson[0]["goals"];
		goals.Add(LitJson.JsonMapper.ToObject("{\"Collect\":{\"goalId\":9,\"targetItems\":\"Cowbells,Gnomes\",\"collectionTarget\":10}}"));
		try
		{
			Play();
			Assert.True(MissionManager._pInstance._pCurrentSession._pMissionDef.FindGoal(9)._pIsAchievable);
		}
		finally
		{
			((System.Collections.IList)goals).RemoveAt(goals.Count - 1);
		}
	}

	[Fact]
	public void TheResultsOfAMissionThatShowsFewerThanFourGoalsComeToTheirButtons()
	{
		// Hiding the fourth goal's Health result leaves fewer than four goals shown. The 40-second
		// wait reaches the results, which must still come to their buttons.
		LitJson.JsonData health = GameDefines.GlobalDefines.GetZoneData(GameDefines.GlobalDefines._pCurrentZoneIndex)._missionJson[0]["goals"][3]["Health"];
		health["showResult"] = false;
		try
		{
			Play();
			string results = _scene.Run("wait 40");
			Assert.Equal("FrontEndFlow.InGame.Results", Location);
			Assert.Contains("ShowCompleteButtons", results);
		}
		finally
		{
			health["showResult"] = true;
		}
	}

	[Fact]
	public void ADeadItemDrivenIntoGoesIntoTheTailAndAHardWallHitEjectsIt()
	{
		Play();
		// The first MowerTail in the scene; the chair met facing -x must die and join its items.
		MowerTail tail = EngineLoop.AllGameObjects.Select(g => g.GetComponent<MowerTail>()).First(t => t != null);
		Place(new Vector3(-7f, 0f, -11f), -90f);
		_scene.Run("drive 1 0 0.6");
		GardenItem chair = Find("GardenChair1").GetComponent<GardenItem>();
		Assert.True(chair._pHealth <= 0f);
		Assert.Contains(chair.GetComponent<MowerTailItem>(), tail._items);

		int carried = tail._items.Count;
		// Facing -x from here, the mower hits the wall hard enough to stop below speed 1 and lose
		// tail items.
		Place(new Vector3(-13f, 0f, 5f), -90f);
		_scene.Run("drive 1 0 0.8");
		Assert.True(Mower._pMowerFlatSpeed < 1f);
		Assert.True(tail._items.Count < carried);
	}
}
