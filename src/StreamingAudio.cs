/*
 * Plays a movie's audio track in sync with it: PlayAudio loads the clip and waits, and LateUpdate
 * starts the sound only after the movie reports it is playing.
 */
using UnityEngine;

public class StreamingAudio : MonoBehaviour {
	
	private bool _playAudio;
	private int _skippedFrame;

	MovieTexture _movie;
	
	void Awake(){
		gameObject.AddComponent<AudioSource>();
		audio.bypassEffects = true;
		_playAudio = false;
		
		DontDestroyOnLoad(gameObject);
	}
	
	public void PlayAudio(MovieTexture movie,float volume = 1){
		if(movie == null || movie.audioClip == null)return;
		audio.volume = volume;
		audio.clip = movie.audioClip;
		_playAudio= true;
		_movie =movie;
		_skippedFrame = 0;
	}
	
	public void StopAudio(){
		_skippedFrame = 0;
		_playAudio = false;
		audio.Stop();
	}
	
	void LateUpdate(){
		if(_playAudio && _movie.isPlaying){
			// Setting 2 and decrementing in the same call leaves 1, so audio.Play runs on the next
			// LateUpdate, one frame after playback is first seen.
			_skippedFrame = 2;
			_playAudio = false;
		}
		
		if(_skippedFrame > 0){
			_skippedFrame--;
			if(_skippedFrame == 0){
				audio.Play();
			}
		}
	}
}
