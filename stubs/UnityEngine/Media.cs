// Stand-in for Unity's engine: audio, movies, particles and animation that keep their state (playing, clip, volume...) and play nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Playback clock shared by the media stand-ins: a play lasts its length of unscaled time; length &lt;= 0 ends on the next frame.</summary>
	internal struct PlayClock
	{
		bool _on; float _start; int _frame;
		public void Start() { _on = true; _start = Time.realtimeSinceStartup; _frame = Time.frameCount; }
		public void Stop() { _on = false; }
		public float Elapsed { get { return _on ? Time.realtimeSinceStartup - _start : 0f; } }
		public bool Running(float length, bool loop) { return _on && (loop || Time.frameCount == _frame || Elapsed < length); }
	}

	public sealed class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; } = 44100;
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { return new AudioClip { name = name, samples = lengthSamples, frequency = frequency }; }
	}

	public class AudioSource : Behaviour
	{
		PlayClock _clock;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool bypassEffects { get; set; }
		public bool isPlaying { get { return clip != null && _clock.Running(clip.length / Math.Max(0.01f, Math.Abs(pitch)), loop); } }
		public void Play() { if (clip != null && isActiveAndEnabled) _clock.Start(); }
		public void Stop() { _clock.Stop(); }
	}

	public sealed class MovieTexture : Texture
	{
		PlayClock _clock;
		/// <summary>Stand-in constructor for the DLC stand-in: a blank movie of the given length, with its sound track.</summary>
		public MovieTexture(float duration, AudioClip audioClip) { this.duration = duration; this.audioClip = audioClip; }
		public AudioClip audioClip { get; private set; }
		public float duration { get; private set; }
		public bool loop { get; }
		public bool isReadyToPlay { get { return true; } }
		public bool isPlaying { get { return _clock.Running(duration, loop); } }
		public void Play() { if (!isPlaying) _clock.Start(); }
		public void Stop() { _clock.Stop(); }
	}

	/// <summary>Plays (as a looping system) until stopped; Emit counts the particles asked for.</summary>
	public class ParticleSystem : Component
	{
		bool _playing;
		public bool enableEmission { get; set; } = true;
		public Color startColor { get; set; } = Color.white;
		public int particleCount { get; private set; }
		public bool isPlaying { get { return _playing; } }
		public void Play() { _playing = true; }
		public void Stop() { _playing = false; }
		public void Emit(int count) { particleCount += Math.Max(0, count); }
	}

	public enum WrapMode { Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

	public sealed class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; }
	}

	public class Animation : Behaviour
	{
		/// <summary>The clips that the scene gives the component, played by their names.</summary>
		[SerializeField] AnimationClip[] _animations = new AnimationClip[0];
		PlayClock _clock; AnimationClip _playing;
		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; }
		bool Loops(AnimationClip c) { var w = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode; return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever; }
		public bool isPlaying { get { return _playing != null && _clock.Running(_playing.length, Loops(_playing)); } }
		public bool Play() { return Start(clip); }
		public bool Play(string animation) { return Start(System.Array.Find(_animations, c => c.name == animation)); }
		bool Start(AnimationClip c) { if (c == null || !isActiveAndEnabled) return false; _playing = c; _clock.Start(); return true; }
		public void Stop() { _playing = null; _clock.Stop(); }
		public void Rewind() { if (_playing != null) _clock.Start(); }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> _params = new Dictionary<string, object>();
		public void SetBool(string name, bool value) { _params[name] = value; }
	}
}
