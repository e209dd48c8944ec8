/// <summary>
/// Unit conversions shared by the mower code.
/// </summary>
public static class MowerConstants
{
	/// <summary>
	/// One mile per hour in metres per second (1609.344 m / 3600 s).
	/// </summary>
	public const float MPH_TO_METERS_PER_SEC = 0.44704f;
}
