/*
 * Adds sound helpers to ScreenBase. GUI sounds play at once through SFXTriggerManager, while
 * delayed sounds are queued and counted down on real time in Update. Static helpers set label
 * text, optionally looked up by a localisation path.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System;
using System.Collections.Generic;

/** 
 * Main screen base for the project.
 */
public class ProjectScreenBase : ScreenBase
{
    private class SoundPlayDelay
    {
        public string soundName;
        public float currentTime;
    }

    private List<SoundPlayDelay> delayedSounds = new List<SoundPlayDelay>();

    protected override void Update()
    {
        base.Update();

        // The count is read once. After one sound fires and is removed the method returns, so at
        // most one delayed sound plays per frame and entries after it are not counted down that
        // frame.
        for (int i = delayedSounds.Count, n = 0; n < i; n++)
        {
            delayedSounds[n].currentTime -= RealTime.deltaTime;
            
            if (delayedSounds[n].currentTime <= 0)
            {
                SFXTriggerManager.Instance.Fire2d(delayedSounds[n].soundName);
                delayedSounds.Remove(delayedSounds[n]);
                return;
            }
        }
    }

    public void PlaySoundGUINext()
    {
        if (SFXTriggerManager.Instance == null)
            return;

        Debug.Log("GUI NEXT");

        SFXTriggerManager.Instance.Fire2d("Gui_Press");
    }

    public void PlaySoundGUIBack()
    {
        if (SFXTriggerManager.Instance == null)
            return;

        SFXTriggerManager.Instance.Fire2d("Gui_Back");
    }

    public void PlaySound(string soundName, float delay = 0)
    {
        if (SFXTriggerManager.Instance == null)
            return;

        // Only exactly zero plays at once; any other value, including a negative one, is queued
        // and fires on a later Update.
        if (delay == 0)
        {
            SFXTriggerManager.Instance.Fire2d(soundName);
        }
        else
        {
            SoundPlayDelay dispatch = new SoundPlayDelay();
            dispatch.currentTime = delay;
            dispatch.soundName = soundName;
            delayedSounds.Add(dispatch);
        }
    }

	public static void SetLocalText(UILabel obj, string path)
	{
		SetText(obj, LocalisationFacade.Instance.GetString(path));
	}

	public static void SetText(UILabel obj, string text)
	{
		// Null labels are ignored, so SetLocalText still performs the lookup but sets nothing.
		if (obj != null)
		{
			obj.text = text;
		}
	}
}
