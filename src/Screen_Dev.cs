/*
 * Routes dev menu presses to the main flow or level select.
 */
using UnityEngine;

public class Screen_Dev : ScreenBase
{
    public void OnMainFlowPressed()
    {
        Navigate("StartGameFlow");
    }

    public void OnDevLevelSelectPressed()
    {
        Navigate("LevelSelect");
    }
}
