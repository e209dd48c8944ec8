using System;
using LitJson;
using UnityEngine;

namespace GameDefines
{
	/// <summary>
	/// Game-wide state and lookups: the equipped boosts, the current zone and mission, the
	/// PlayerPrefs key prefix, and string-to-enum lookups for config data.
	/// </summary>
	public static class GlobalDefines
	{
		/// <summary>
		/// Marks a string field that has not been filled in yet.
		/// </summary>
		public const string _cInvalidString = "INVALID";

		// --- Saved data ---

		/// <summary>
		/// Prefix of every PlayerPrefs key the game writes.
		/// </summary>
		public static string _prePend { get; private set; } = string.Empty;

		/// <summary>
		/// Moolah in each shop bundle, ascending; product "MOOLAH" + (i + 1) awards SHOPMOOLAH[i].
		/// </summary>
		public static int[] SHOPMOOLAH
		{
			get { throw new NotImplementedException(); }
		}

		// --- Equipped boosts (NUM_BOOST_TYPES = empty slot) ---

		public static EBoostType _pBoostLeft { get; set; } = EBoostType.NUM_BOOST_TYPES;
		public static EBoostType _pBoostRight { get; set; } = EBoostType.NUM_BOOST_TYPES;
		public static EBoostType _pBoostRight2 { get; set; } = EBoostType.NUM_BOOST_TYPES;

		// --- Flags ---

		public static bool SHOW_LEVEL_SELECT_AD = false;
		public static bool IS_MUTE { get; set; }

		// --- Current zone and mission ---

		public static int _pCurrentZoneIndex { get; private set; }
		public static int _pCurrentMissionId { get; private set; }
		public static int _pCurrentMissionIndex { get; private set; }
		/// <summary>
		/// Mission configs of the current zone (a JSON array).
		/// </summary>
		public static JsonData _pCurrentMissionData { get; private set; }
		public static MissionDefinition _pCurrentMission { get; private set; }
		/// <summary>
		/// Set when the zone data failed to load; null when it loaded.
		/// </summary>
		public static string _pZoneDataError { get; private set; }

		public static string _pBriefGameName { get; private set; }
		public static string _pBriefGoalDest { get; private set; }

		/// <summary>
		/// World position that score pop-ups fly to (the HUD score).
		/// </summary>
		public static Vector3 _pPositionHudScoreWorld { get; set; }

		// --- Zones and missions ---

		/// <summary>
		/// Builds the zone list from the zone data files.
		/// </summary>
		public static void SetUpZoneData()
		{
			throw new NotImplementedException();
		}

		public static ZoneData GetZoneData(int zoneIndex)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Zone and mission id of the mission at this place in the play order.
		/// </summary>
		public static ZoneMissionPair GetZoneAndMissionAtProgressionOrderIndex(int progressionIndex)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Makes the mission at this progression index the current one.
		/// </summary>
		public static void SetCurrentMission(int progressionIndex)
		{
			throw new NotImplementedException();
		}

		// --- NPC players ---

		public static bool IsNpcFacebookId(string facebookId)
		{
			throw new NotImplementedException();
		}

		public static void SetNpcProfilePic(UITexture texture, string facebookId, UIAtlas npcAtlas)
		{
			throw new NotImplementedException();
		}

		// --- Lookups ---

		public static string GetLocalisedBoostName(EBoostType boostType)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Boost type by its enum name; NUM_BOOST_TYPES (no boost) when unknown.
		/// </summary>
		public static EBoostType GetBoostTypeFromString(string name)
		{
			return _boostTypeFromString.Lookup(name);
		}

		/// <summary>
		/// Spawn object type by its enum name; NULL when unknown.
		/// </summary>
		public static ESpawnObjectType GetSpawnObjectTypeFromString(string name)
		{
			return _spawnObjectTypeFromString.Lookup(name);
		}

		/// <summary>
		/// Particles type by its enum name; NULL when unknown.
		/// </summary>
		public static EParticlesType GetParticlesTypeFromString(string name)
		{
			return _particlesTypeFromString.Lookup(name);
		}

		private static EnumUtils.FromStringMap<EBoostType> _boostTypeFromString =
			new EnumUtils.FromStringMap<EBoostType>(EBoostType.NUM_BOOST_TYPES);
		private static EnumUtils.FromStringMap<ESpawnObjectType> _spawnObjectTypeFromString =
			new EnumUtils.FromStringMap<ESpawnObjectType>(ESpawnObjectType.NULL);
		private static EnumUtils.FromStringMap<EParticlesType> _particlesTypeFromString =
			new EnumUtils.FromStringMap<EParticlesType>(EParticlesType.NULL);
	}
}
