/*
 * A screen with no behaviour beyond what ScreenBase provides.
 */
using UnityEngine;

public class Screen_Blank : ScreenBase 
{
}
