// Stand-in for the studio framework: sound triggers (SFXTriggerManager prints "[sfx] <trigger>"), SoundManager and the Core.Audio namespace.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Audio
{
	/// <summary>The game imports this namespace but uses nothing from it; a namespace needs a type to exist.</summary>
	internal static class NamespaceMarker { }
}

/// <summary>Global sound state: the music pitch; nothing mutes the sound.</summary>
public static class SoundManager
{
	public static float _pMusicPitch { get; private set; } = 1f;

	public static bool IsMuted() { return false; }

	public static void SetPitchMusic(float pitch) { _pMusicPitch = pitch; }
}

/// <summary>
/// Plays sound triggers by name: each fire prints "[sfx] trigger" and starts an AudioSource with the trigger's
/// clip and volume (a blank one-second clip when the trigger has no settings).
/// </summary>
public class SFXTriggerManager : MonoBehaviour
{
	[Serializable]
	public class TriggerSettings
	{
		public string _trigger;
		public string _variant = "default";
		public float _volume = 1f;
		public AudioClip _clip;
	}

	public static SFXTriggerManager Instance { get; private set; }

	public List<TriggerSettings> _triggers = new List<TriggerSettings>();
	readonly Dictionary<string, AudioSource> _sources = new Dictionary<string, AudioSource>();
	readonly Dictionary<string, AudioClip> _blankClips = new Dictionary<string, AudioClip>();

	void Awake() { Instance = this; }

	void OnDestroy() { if (Instance == this) Instance = null; }

	/// <summary>The settings for trigger and variant, or null when none are defined.</summary>
	public TriggerSettings GetTriggerSettings(string trigger, string variant)
	{
		return _triggers.Find(t => t != null && t._trigger == trigger && t._variant == variant);
	}

	/// <summary>Plays the trigger on the given source (the caller's own, e.g. a looping engine sound).</summary>
	public AudioSource Fire(string trigger, AudioSource source, bool loop = false)
	{
		if (source == null) return Fire(trigger, (GameObject)null);
		Play(trigger, source, loop);
		return source;
	}

	/// <summary>Plays the trigger at the object's position (or this manager's) on the trigger's own source.</summary>
	public AudioSource Fire(string trigger, GameObject at)
	{
		AudioSource source;
		if (!_sources.TryGetValue(trigger, out source) || source == null) {
			GameObject go = new GameObject("SFX " + trigger);
			go.transform.parent = transform;
			_sources[trigger] = source = go.AddComponent<AudioSource>();
		}
		source.transform.position = at != null ? at.transform.position : transform.position;
		Play(trigger, source, false);
		return source;
	}

	public AudioSource Fire2d(string trigger) { return Fire(trigger, (GameObject)null); }

	void Play(string trigger, AudioSource source, bool loop)
	{
		Console.WriteLine("[sfx] " + trigger);
		TriggerSettings settings = GetTriggerSettings(trigger, "default");
		AudioClip clip = settings != null ? settings._clip : null;
		if (clip == null && !_blankClips.TryGetValue(trigger, out clip)) _blankClips[trigger] = clip = AudioClip.Create(trigger, 44100, 1, 44100, false);
		source.clip = clip;
		source.volume = settings != null ? settings._volume : 1f;
		source.loop = loop;
		source.Play();
	}
}
