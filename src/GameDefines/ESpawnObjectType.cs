namespace GameDefines
{
	/// <summary>
	/// Pooled objects the object spawner can create. NULL spawns nothing; names are also the
	/// strings garden item effects use (GlobalDefines.GetSpawnObjectTypeFromString).
	/// </summary>
	public enum ESpawnObjectType
	{
		NULL,
		POINTS_FX,
		TAIL_BOOST_ITEMS,
		FENCE_DEBRIS,
		PUB_TABLE_DEBRIS,
		RUBBLE_DEBRIS,
		CRICKET_DEBRIS,
		SAUSAGE_DEBRIS
	}
}
