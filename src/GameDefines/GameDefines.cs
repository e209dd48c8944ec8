/*
 * Holds small game data types: a lookup from a hit collider to a damage type code, per-level mower
 * tuning, per-zone scene and mission data, and a zone and mission pair. DamageTypeUtil asks the
 * mower facade which part of the mower a collider belongs to.
 */
namespace GameDefines
{
	public class DamageTypeUtil
	{
        // build a damage type from the hit collider
        public static int GetDamageTypeFromCollider(MirevexPhysics.Collider2d collider)
        {
            // The code stays 3 when there is no mower facade or the collider belongs to no mower
            // part. The checks run in the order body, tail, blade, so a collider matched by more
            // than one part gets the first match.
            int damageType = 3;

            if (Facades<MowerFacade>.Instance != null)
            {
                if (Facades<MowerFacade>.Instance.IsMowerBodyCollider(collider))
                {
                    damageType = 4;
                }
                else if (Facades<MowerFacade>.Instance.IsMowerTailCollider(collider))
                {
                    damageType = 5;
                }
                else if (Facades<MowerFacade>.Instance.IsMowerBladeCollider(collider))
                {
                    damageType = 6;
                }
            }

            return damageType;
        }
	}

    public class LevelData
    {
        public int _xpRequiredToReachLevel;
        public int _boostSlots;
        public bool _thirdBoostAvailable;
        public float _mowerVortexRadius;
        public float _mowerPerformance;

        /// <summary>
        /// Copies each argument into its field unchanged; no value is checked.
        /// </summary>
        public LevelData (int xp, int slots, bool thirdBoost, float vortex, float performance)
        {
            _xpRequiredToReachLevel = xp;
            _boostSlots = slots;
            _thirdBoostAvailable = thirdBoost;
            _mowerVortexRadius = vortex;
            _mowerPerformance = performance;
        }
    }

    public class ZoneData
    {
        public bool _initialised = false;
        /// <summary>
        /// Index and mission count start at the same fixed value, with _initialised false, until
        /// zone data is filled in.
        /// </summary>
        public int _zoneIndex = 9898989;
        public int _numMissions = 9898989;

        public string _nameScene = GlobalDefines._cInvalidString;
        public string _nameDataFile = GlobalDefines._cInvalidString;

        public System.Collections.Generic.List<string> _namesMissions = null;
        public System.Collections.Generic.List<int> _missionsIDs = null;

        public LitJson.JsonData _zoneJson = null;
        public LitJson.JsonData _missionJson = null;

        public System.Collections.Generic.List<MissionDefinition> _missionDefs = null;

        public int GetMissionIndex(int missionId)
        {
            // Returns the position of the first matching id, or -1 when the list is null or has no
            // match. For example, ids [12, 7, 30] and missionId 7 give 1.
            return _missionsIDs != null ? _missionsIDs.FindIndex(id => id == missionId) : -1;
        }
    }

    // helper
    public class ZoneMissionPair
    {
        public int zoneIndex;
        public int missionId;
    }
}
