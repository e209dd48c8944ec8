using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sound effect played at a scene position, shared per player: a new Play from the same player
/// may update the running instance instead of starting another.
/// </summary>
public class SoundEffectAtPos : MonoBehaviour
{
	/// <summary>
	/// The owner of positional sounds.
	/// </summary>
	public interface IPlayer
	{
		bool _pIsWantStop { get; }
	}

	private static readonly Dictionary<IPlayer, SoundEffectAtPos> _instances = new Dictionary<IPlayer, SoundEffectAtPos>();

	private IPlayer _player;
	private AudioSource _source;
	private float _volumeMax;

	public float _pVolume
	{
		get { return _source.volume; }
		set { _source.volume = value; }
	}

	/// <summary>
	/// The volume the sound trigger gives.
	/// </summary>
	public float _pVolumeMax
	{
		get { return _volumeMax; }
	}

	/// <summary>
	/// Plays sfx at pos for player; onUpdate gets the instance and whether it is new.
	/// </summary>
	public static void Play(IPlayer player, string sfx, Vector3 pos, Action<SoundEffectAtPos, bool> onUpdate, bool isLoop)
	{
		SoundEffectAtPos instance;
		bool isNew = !_instances.TryGetValue(player, out instance);
		if (isNew)
		{
			if (SFXTriggerManager.Instance == null) return;

			GameObject go = new GameObject("SoundEffectAtPos");
			instance = go.AddComponent<SoundEffectAtPos>();
			instance._player = player;
			instance._source = go.AddComponent<AudioSource>();
			SFXTriggerManager.Instance.Fire(sfx, instance._source, isLoop);
			instance._volumeMax = instance._source.volume;
			_instances[player] = instance;
		}
		instance.transform.position = pos;

		if (onUpdate != null) onUpdate(instance, isNew);
	}

	void Update()
	{
		if (!_source.isPlaying || _player._pIsWantStop)
		{
			_source.Stop();
			_instances.Remove(_player);
			Destroy(gameObject);
		}
	}
}
