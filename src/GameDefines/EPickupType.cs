namespace GameDefines
{
	/// <summary>
	/// What a collectable pickup pays: cowbells (game currency) or moolah (premium currency).
	/// </summary>
	public enum EPickupType
	{
		NULL,
		GAME_CURRENCY,
		PREMIUM_CURRENCY
	}
}
