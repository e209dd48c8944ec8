using System.Collections.Generic;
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
		public static string _prePend { get; } = string.Empty;

		/// <summary>
		/// Moolah in each shop bundle, ascending; product "MOOLAH" + (i + 1) awards SHOPMOOLAH[i].
		/// </summary>
		public static readonly int[] SHOPMOOLAH = { 10, 50, 100 };

		// --- Equipped boosts (NUM_BOOST_TYPES = empty slot) ---

		private static EBoostType[] _boosts = { EBoostType.NUM_BOOST_TYPES, EBoostType.NUM_BOOST_TYPES, EBoostType.NUM_BOOST_TYPES };

		public static EBoostType _pBoostLeft { get { return _boosts[0]; } set { SetBoost(0, value); } }
		public static EBoostType _pBoostRight { get { return _boosts[1]; } set { SetBoost(1, value); } }
		public static EBoostType _pBoostRight2 { get { return _boosts[2]; } set { SetBoost(2, value); } }

		/// <summary>
		/// Equips the boost in the slot, and in the boost screen's slot of that index, where its slot
		/// icons and the brief's read it.
		/// </summary>
		private static void SetBoost(int slot, EBoostType boostType)
		{
			_boosts[slot] = boostType;
			if (Screen_BoostSelect.Instance != null)
			{
				Screen_BoostSelect.Instance.SetBoostType(slot, boostType);
			}
		}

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
		public static string _pZoneDataError { get; }

		public static string _pBriefGameName { get; private set; }
		public static string _pBriefGoalDest { get; private set; }

		/// <summary>
		/// World position that score pop-ups fly to (the HUD score).
		/// </summary>
		public static Vector3 _pPositionHudScoreWorld { get; }

		// --- Zones and missions ---

		/// <summary>
		/// Zone list file in Resources: a JSON array, one entry a zone in play order, each with its
		/// level ("scene"), its mission data file ("dataFile", a JSON array of mission configs) and
		/// the ids of those missions in play order ("missionIds", one per config, same order).
		/// </summary>
		private const string ZONES_DATA_FILE = "Zones";

		private static List<ZoneData> _zones = null;

		/// <summary>
		/// Builds the zone list from the zone data files: each zone's missions are read into
		/// definitions out of context (for the front-end screens).
		/// </summary>
		public static void SetUpZoneData()
		{
			JsonData zonesJson = JsonLoader.data(ZONES_DATA_FILE);
			_zones = new List<ZoneData>();
			for (int zoneIndex = 0; zoneIndex < zonesJson.Count; zoneIndex++)
			{
				ZoneData zone = new ZoneData();
				zone._zoneIndex = zoneIndex;
				zone._zoneJson = zonesJson[zoneIndex];
				zone._nameScene = (string)zone._zoneJson["scene"];
				zone._nameDataFile = (string)zone._zoneJson["dataFile"];
				zone._missionJson = JsonLoader.data(zone._nameDataFile);

				JsonData missionIds = zone._zoneJson["missionIds"];
				zone._numMissions = missionIds.Count;
				zone._missionsIDs = new List<int>();
				zone._namesMissions = new List<string>();
				zone._missionDefs = new List<MissionDefinition>();
				for (int i = 0; i < zone._numMissions; i++)
				{
					MissionDefinition missionDef = MissionDefinition.CreateInstance(zone._missionJson[i]);
					zone._missionsIDs.Add((int)missionIds[i]);
					zone._namesMissions.Add(missionDef._pMissionName);
					zone._missionDefs.Add(missionDef);
				}

				zone._initialised = true;
				_zones.Add(zone);
			}
		}

		/// <summary>
		/// The zone at this index (setting the zones up on first use), or null when there is none.
		/// </summary>
		public static ZoneData GetZoneData(int zoneIndex)
		{
			if (_zones == null)
			{
				SetUpZoneData();
			}
			return zoneIndex >= 0 && zoneIndex < _zones.Count ? _zones[zoneIndex] : null;
		}

		/// <summary>
		/// Zone and mission id of the mission at this place in the play order: the zones in order,
		/// each zone's missions in order. Past the last mission the zone has no data (missionId -1).
		/// </summary>
		public static ZoneMissionPair GetZoneAndMissionAtProgressionOrderIndex(int progressionIndex)
		{
			ZoneMissionPair zoneMission = new ZoneMissionPair();
			zoneMission.zoneIndex = 0;
			zoneMission.missionId = -1;

			ZoneData zone = GetZoneData(zoneMission.zoneIndex);
			while (zone != null && progressionIndex >= zone._numMissions)
			{
				progressionIndex -= zone._numMissions;
				zoneMission.zoneIndex++;
				zone = GetZoneData(zoneMission.zoneIndex);
			}

			if (zone != null)
			{
				zoneMission.missionId = zone._missionsIDs[progressionIndex];
			}
			return zoneMission;
		}

		/// <summary>
		/// Makes the mission at this progression index the current one: its zone, id, the zone's
		/// mission configs, its definition (out of context) and the brief's name and text.
		/// </summary>
		public static void SetCurrentMission(int progressionIndex)
		{
			ZoneMissionPair zoneMission = GetZoneAndMissionAtProgressionOrderIndex(progressionIndex);
			ZoneData zone = GetZoneData(zoneMission.zoneIndex);

			_pCurrentMissionIndex = progressionIndex;
			_pCurrentZoneIndex = zoneMission.zoneIndex;
			_pCurrentMissionId = zoneMission.missionId;
			_pCurrentMissionData = zone._missionJson;
			_pCurrentMission = zone._missionDefs[zone.GetMissionIndex(zoneMission.missionId)];
			_pBriefGameName = _pCurrentMission._pMissionName;
			_pBriefGoalDest = _pCurrentMission._pMissionBrief;
		}

		// --- NPC players ---

		/// <summary>
		/// The players that the game server puts among everybody's friends have ids that begin
		/// with this.
		/// </summary>
		public const string NPC_FACEBOOK_ID_PREFIX = "npc";

		public static bool IsNpcFacebookId(string facebookId)
		{
			return facebookId != null && facebookId.StartsWith(NPC_FACEBOOK_ID_PREFIX);
		}

		/// <summary>
		/// An NPC's picture is the NPC atlas's sprite named by its id: the texture shows that part
		/// of the atlas.
		/// </summary>
		public static void SetNpcProfilePic(UITexture texture, string facebookId, UIAtlas npcAtlas)
		{
			texture.mainTexture = npcAtlas.texture;
			UISpriteData sprite = npcAtlas.GetSprite(facebookId);
			if (sprite != null)
			{
				float width = npcAtlas.texture.width;
				float height = npcAtlas.texture.height;
				texture.uvRect = new Rect(sprite.x / width, 1f - (sprite.y + sprite.height) / height, sprite.width / width, sprite.height / height);
			}
		}

		// --- Lookups ---

		/// <summary>
		/// The boost's display name, from localisation key "Boosts.Name." + its enum name.
		/// </summary>
		public static string GetLocalisedBoostName(EBoostType boostType)
		{
			return LocalisationFacade.Instance.GetString("Boosts.Name." + boostType);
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
