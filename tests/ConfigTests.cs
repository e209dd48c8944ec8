/*
 * Checks that configuration is read from JSON and from the default config. The mower config is fed
 * a JSON object, checked field by field, and then written back out. Player levels and ground
 * materials are read through their singletons. The mower config here is the shared facade's
 * instance, so the values read stay in place for later tests in the "Scene" collection.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Xunit;

[Collection("Scene")]
public class ConfigTests
{
	readonly SceneFixture _scene;
	public ConfigTests(SceneFixture scene) { _scene = scene; }

	[Fact]
	public void MowerConfigReadsGroupsAndNestedPathsAndWritesThemBack()
	{
		MowerConfig config = Facades<MowerFacade>.Instance._pMowerConfig;
		List<string> log = new List<string>();
		System.Action<string> handler = Debug.LogHandler;
		// Log lines are collected so the warning about the unknown key "noSuchKey" can be
		// asserted. The finally block puts the previous handler back even if ReadConfig throws.
		Debug.LogHandler = log.Add;
		try
		{
			config.ReadConfig(JsonMapper.ToObject("{\"dynamics\":{\"maxSpeedMph\":9.5,\"turnSample\":{\"speed\":8,\"radius\":2.5},\"noSuchKey\":1},"
				+ "\"blade\":{\"defaultCollisionRadius\":1.25},\"tail\":{\"maxNodes\":4,\"mowerAnchorOffset\":{\"y\":0.75}}}"));
		}
		finally
		{
			Debug.LogHandler = handler;
		}

		Assert.Equal(9.5f, config._dynamics._maxSpeedMph);
		// The nested object turnSample {speed 8, radius 2.5} becomes the single Vector2 field (8,
		// 2.5), so JSON keys need not match field names.
		Assert.Equal(new Vector2(8f, 2.5f), config._dynamics._turnSpeedRadiusSample);
		Assert.Equal(1.25f, config._blade._defaultCollisionRadius);
		Assert.Equal(4, config._tail._maxNodes);
		Assert.Equal(0.75f, config._tail._mowerAnchorOffset.y);
		Assert.Contains(log, line => line.Contains("warning") && line.Contains("noSuchKey"));

		// The write-back must give the values just read and leave out the unknown key, so only
		// known fields are written.
		JsonData written = Facades<MowerFacade>.Instance.WriteMowerConfig(false);
		Assert.Equal(9.5, (double)written["dynamics"]["maxSpeedMph"]);
		Assert.Equal(2.5, (double)written["dynamics"]["turnSample"]["radius"]);
		Assert.Equal(4, (int)written["tail"]["maxNodes"]);
		Assert.DoesNotContain("noSuchKey", written["dynamics"].Keys);
	}

	[Fact]
	public void PlayerLevelsAreReadFromTheDefaultConfig()
	{
		PlayerLevelsDataManager levels = PlayerLevelsDataManager._pInstance;

		// Six levels are defined; asking for id 6, equal to the count, gives null rather than
		// throwing.
		Assert.Equal(6, levels._pLevelsCount);
		PlayerLevelData level = levels.GetLevelData(3);
		Assert.Equal(3, level._pLevelId);
		Assert.Equal(3000, level._pXpRequired);
		Assert.Equal(1.8f, level._pVortexRadius);
		Assert.Null(levels.GetLevelData(6));
	}

	[Fact]
	public void GroundMaterialsAnswerById()
	{
		GardenMaterialManager materials = GardenMaterialManager.Instance;

		Assert.Equal(0.8f, materials.GetMaterial(GardenMaterialId.Mud).Friction);
		Assert.Equal(2.0f, materials.GetMaterial(GardenMaterialId.StickyMud).Drag);
		// Default has no material entry, so it gives null, while the colour lookup for Null falls
		// back to grey.
		Assert.Null(materials.GetMaterial(GardenMaterialId.Default));
		Assert.Equal(new Color(0.2f, 0.7f, 0.2f, 1f), materials.GetMaterialColour(GardenMaterialId.Grass));
		Assert.Equal(Color.grey, materials.GetMaterialColour(GardenMaterialId.Null));
	}
}
