namespace GameDefines
{
	/// <summary>
	/// Boosts the player can slot and fire. The order is fixed: slot buttons 1..9 and the icon name
	/// table index it directly (RADIUS is 5). NUM_BOOST_TYPES counts them and marks "no boost".
	/// </summary>
	public enum EBoostType
	{
		MAGNET,
		SHIELD_MOWER,
		SPEED,
		TIGHT_TURN,
		DAMAGE,
		RADIUS,
		REVERSE_TIME,
		BAR_HEALTH,
		TAIL,
		POWER_PLAY,
		NUM_BOOST_TYPES
	}
}
