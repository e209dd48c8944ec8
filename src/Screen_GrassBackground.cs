/*
 * Empty ScreenBase subclass; all its behavior comes from ScreenBase.
 */
using UnityEngine;

public class Screen_GrassBackground : ScreenBase
{
}
