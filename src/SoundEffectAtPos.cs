using System;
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

	public float _pVolume
	{
		get { throw new NotImplementedException(); }
		set { throw new NotImplementedException(); }
	}

	public float _pVolumeMax
	{
		get { throw new NotImplementedException(); }
	}

	/// <summary>
	/// Plays sfx at pos for player; onUpdate gets the instance and whether it is new.
	/// </summary>
	public static void Play(IPlayer player, string sfx, Vector3 pos, Action<SoundEffectAtPos, bool> onUpdate, bool isLoop)
	{
		throw new NotImplementedException();
	}
}
