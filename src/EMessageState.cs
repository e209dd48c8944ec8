/// <summary>
/// States of the HUD message banner: waiting, sliding in, on screen, sliding out.
/// </summary>
public enum EMessageState
{
	WAITING_FOR_MESSAGE,
	MOVING_IN,
	IN,
	MOVING_OUT
}
