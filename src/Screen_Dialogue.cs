/*
 * Declares an empty dialogue screen and a serializable holder for one atlas.
 */
using UnityEngine;
using System;

public class Screen_Dialogue : ScreenBase
{
	public Screen_Dialogue()
	{
	}
}

[Serializable]
public class DialogueManagerAtlasList
{
	public UIAtlas atlasRef;
}
