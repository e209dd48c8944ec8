namespace GameDefines
{
	/// <summary>
	/// One-mission game changers: more grass, more score, more time.
	/// </summary>
	public enum EGameChangerType
	{
		GRASS,
		SCORE,
		TIME
	}
}
