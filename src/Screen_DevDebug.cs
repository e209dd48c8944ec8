/// <summary>
/// Developer debug hub whose buttons navigate back or on to the debug option and boost option
/// screens.
/// </summary>
public class Screen_DevDebug : ScreenBase
{
	public void OnBackPressed()
	{
		Navigate("<<");
	}
	
	public void OnDebugOptionsPressed()
	{
		Navigate("DebugOptions");
	}
	
	public void OnBoostOptionsPressed()
	{
		Navigate("BoostOptions");
	}
}
