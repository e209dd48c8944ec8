/// <summary>
/// States of one logo group on the credits screen. FADING_IN is first, so it is the default.
/// </summary>
public enum CreditsState
{
	FADING_IN,
	IN,
	FADING_OUT,
	OUT
}
