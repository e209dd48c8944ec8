/*
 * Declares a screen type with no members beyond those of ScreenBase.
 */
using UnityEngine;

public class Screen_UnlockHousePopUp : ScreenBase
{
}
