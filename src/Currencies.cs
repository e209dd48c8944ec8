/// <summary>
/// The player's two currencies: cowbells (earned in play) and moolah (premium, POUND_NOTES).
/// </summary>
public enum Currencies
{
	COW_BELLS,
	POUND_NOTES
}
