/*
 * Splash screen that follows Continue once its screen tween has finished.
 */
using UnityEngine;

public class Screen_Splash2 : ScreenBase
{

	protected override void Update ()
	{
		base.Update ();
		
		if( _pCurrentTweenType == ScreenTweenType.None ) 
		{
			Navigate( "Continue", false );
		}
	}
}
