namespace GameDefines
{
	/// <summary>
	/// Kinds of object that drop pickups.
	/// </summary>
	public enum EPickupDropperType
	{
		DESTRUCTIBLE
	}
}
