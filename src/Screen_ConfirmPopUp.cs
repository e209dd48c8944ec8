/*
 * Declares a screen type that adds only an empty constructor to ScreenBase.
 */
using UnityEngine;

public class Screen_ConfirmPopUp : ScreenBase
{
	public Screen_ConfirmPopUp()
	{
	}
}
