/*
 * Skip clears the garage door's show flag, when an instance exists, then navigates Complete.
 */
using UnityEngine;

public class Screen_Video : ScreenBase
{
	// --- Methods ---
    
	public void onSkipPressed()
	{
		if( Screen_GarageDoor.Instance != null )
		{
			Screen_GarageDoor.Instance._doShow = false;
		}
		Navigate("Complete", false);
	}
}
