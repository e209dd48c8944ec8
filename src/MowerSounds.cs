using UnityEngine;
using System.Collections.Generic;

public class MowerSounds : MonoBehaviour
{
	// CONSTANTS
	private const string LOG_TAG = "[MowerSounds] ";

	private const float SPEED_ZERO_TOLERANCE = 0.01f;

	enum EGroundMaterial
	{
		NULL,
		GRASS,
		ROAD,
		MUD
	}
	
	/// <summary>
	/// Each GardenMaterialId read in UpdateTyreSounds must have an entry here, or the indexer
	/// throws KeyNotFoundException. Gravel and sticky mud share the mud sound.
	/// </summary>
	private static Dictionary<GardenMaterialId, EGroundMaterial> _groundMaterialMap = new Dictionary<GardenMaterialId, EGroundMaterial>()
	{
		{GardenMaterialId.Null, EGroundMaterial.NULL},
		{GardenMaterialId.Grass, EGroundMaterial.GRASS},
		{GardenMaterialId.Mud, EGroundMaterial.MUD},
		{GardenMaterialId.Gravel, EGroundMaterial.MUD},
		{GardenMaterialId.Paving, EGroundMaterial.ROAD},
		{GardenMaterialId.StickyMud, EGroundMaterial.MUD},
	};
	
	// INSPECTOR SETTINGS
	// The top speed (in mph) that the mower's engine will go
	public float _maxSpeedMph = 40f;

	// Sound clips to play
	public string _idleClip			= "";
	public string _runClip 			= "";
	
	public string _roadClip 		= "";
	public string _mudClip 			= "";
	
	public string _squealClip 		= "";
	
	// Engine incline with speed
	public float _runPitchAtZero 		= 0f;
	public float _runPitchAtMaxSpeed 	= 1f;
	
	// Ground rumble engine will only make sound when mower is going faster than this
	public float _minTyreVolumeSpeedMph = 2f;
	public float _maxTyreVolumeSpeedMph = 5f;
	

	// RUNTIME
	private AudioSource 	_engineAudio;
	private AudioSource 	_tyreGroundAudio;
	private AudioSource 	_tyreSquealAudio;
	
	private MowerDynamics	_dynamics;
	
	// Volume cache (for convenience)
	private float _roadMaxVolume;
	private float _mudMaxVolume;
	
	// Currently playing ground rumble max volume
	private float _currMaxVolume;
	
	// Flag - currently playing idle sound or not
	private bool _isPlayingIdle;
	
	// Currently playing ground material sound
	private EGroundMaterial _groundMaterial;
	
	// Is sound currently muted
	private bool _isMuted;

	// CONSTRUCTION
	private void Awake()
	{
		Construct();
		Initialize();

		// Mute is only read here and on pause changes, so a mute toggled elsewhere while unpaused
		// is not picked up until the next pause event.
		_isMuted = SoundManager.IsMuted();
		MissionSession._onIsPaused += onIsPausedChanged;
	}
	
	private void OnDestroy()
	{		
		MissionSession._onIsPaused -= onIsPausedChanged;
	}

	private void LateUpdate()
	{
		OnUpdate(Time.deltaTime);
	}
	
	private void Construct()
	{
		// These are three separate sources, so engine, ground rumble and squeal can play together.
		_engineAudio = gameObject.AddComponent<AudioSource>();
		_tyreGroundAudio = gameObject.AddComponent<AudioSource>();
		_tyreSquealAudio = gameObject.AddComponent<AudioSource>();
		_dynamics = gameObject.GetComponent<MowerDynamics>();
	}
	
	private void Initialize()
	{	
		_roadMaxVolume = GetClipSettingsVolume(_roadClip);
		_mudMaxVolume = GetClipSettingsVolume(_mudClip);
	}
	
	// Get the max volume for a sound clip as set in settings
	private float GetClipSettingsVolume(string clipName)
	{
		if (clipName == null) return 0f;
		if (clipName.Length == 0) return 0f;
		
		
		if (SFXTriggerManager.Instance == null) return 0f;
		
		SFXTriggerManager.TriggerSettings triggerSettings = SFXTriggerManager.Instance.GetTriggerSettings(clipName, "default");
		
		if (triggerSettings == null) return 0f;
		
		return triggerSettings._volume;
	}

	// UPDATE
	private void OnUpdate(float dt)
	{
		if (_dynamics == null) return;
		
		UpdateEngineSounds(dt);
		UpdateTyreSounds(dt);
	}

	// Update engine sounds based on mower dynamics
	// (idle/running switch and pitch based on speed)
	private void UpdateEngineSounds(float dt)
	{
		// Determine idle/running
		float spd = Mathf.Abs(_dynamics._pWheelSpeed);
		
		bool doIdle = false;
		
		if (spd <= SPEED_ZERO_TOLERANCE)
		{
			doIdle = true;
		}
		
		// Clips change only when switching between idle and running, so a looping clip is not
		// restarted every frame.
		if (doIdle && !_isPlayingIdle)
		{
			PlaySound(_engineAudio, _idleClip);
			_isPlayingIdle = true;
		}
		else if (_isPlayingIdle && !doIdle)
		{
			PlaySound(_engineAudio, _runClip);
			_isPlayingIdle = false;
		}

		// Update engine sound pitch
		if (_engineAudio != null && _engineAudio.isPlaying)
		{
			if (!_isPlayingIdle)
			{
				// Pitch is linear from 0 to the max speed in m/s and is capped at the top value.
				// With the defaults, 20 mph gives a pitch of 0.5.
				float pitch = MathHelper.Lerp(0f, _runPitchAtZero, _pMaxSpeed, _runPitchAtMaxSpeed, spd);
				
				if (pitch > _runPitchAtMaxSpeed)
					pitch = _runPitchAtMaxSpeed;
				
				_engineAudio.pitch = pitch;
			}
			
			_engineAudio.volume = _isMuted ? 0f : 1f;
		}
	}
	
	// Update ground rumble sound based on running speed and 
	// ground material
	private void UpdateTyreSounds(float dt)
	{
		GardenMaterialId mat = _dynamics._pGroundMaterial;
		
		EGroundMaterial groundMaterial = _groundMaterialMap[mat];
		
		// The ground clip is restarted only when the material category changes. NULL and GRASS
		// stop the rumble.
		if (_groundMaterial != groundMaterial)
		{
			_groundMaterial = groundMaterial;
			
			if (_groundMaterial == EGroundMaterial.ROAD)
			{
				PlaySound(_tyreGroundAudio, _roadClip);
				_currMaxVolume = _roadMaxVolume;
			}
			else if (_groundMaterial == EGroundMaterial.MUD)
			{
				PlaySound(_tyreGroundAudio, _mudClip);
				_currMaxVolume = _mudMaxVolume;
			}
			else
			{
				StopSound(_tyreGroundAudio);
				_currMaxVolume = 0;
			}
		}
		
		if (_tyreGroundAudio.isPlaying)
		{
			// Rumble volume rises from 0 at 2 mph (0.894 m/s) to the clip's settings volume at 5
			// mph (2.235 m/s), and is clamped at both ends.
			_tyreGroundAudio.volume = _isMuted ? 0f : Mathf.Clamp(MathHelper.Lerp(_pMinTyreVolumeSpeed, 0f, _pMaxTyreVolumeSpeed, _currMaxVolume, Mathf.Abs(_dynamics._pWheelSpeed)), 0f, _currMaxVolume);
		}

		bool isSquealing = _tyreSquealAudio != null && _tyreSquealAudio.isPlaying;
		// Squeal only plays while slipping on road.
		bool doSquealing = (_groundMaterial == EGroundMaterial.ROAD && _dynamics._pIsSlipping);
		if (doSquealing && isSquealing == false)
		{
			PlaySound(_tyreSquealAudio, _squealClip);
		}
		else if (isSquealing && doSquealing == false)
		{
			StopSound(_tyreSquealAudio);
		}
		
		if (_tyreSquealAudio.isPlaying)
		{
			_tyreSquealAudio.volume = _isMuted ? 0f : 1f;
		}
	}

	// Safely starts an audio clip playing
	private void PlaySound(AudioSource audio, string clip)
	{
		if (audio == null) return;
		if (clip == null) return;
		if (clip.Length == 0) return;

		if (SFXTriggerManager.Instance == null) return;
		
		SFXTriggerManager.Instance.Fire(clip, audio, true);
	}
	
	// Safely stops an audio clip from playing (on audio source)
	private void StopSound(AudioSource audio)
	{
		if (audio == null) return;
		
		audio.Stop();
	}
	
	/*- PROPERTIES -*/
	
	// SHORT CONVERSIONS MPH -> M/S ONLY
	private float _pMaxSpeed
	{
		// 0.44704 converts mph to m/s, so 40 mph is about 17.9 m/s.
		get { return _maxSpeedMph*MowerConstants.MPH_TO_METERS_PER_SEC; }
	}
	
	private float _pMinTyreVolumeSpeed
	{
		get { return _minTyreVolumeSpeedMph*MowerConstants.MPH_TO_METERS_PER_SEC; }
	}
	
	private float _pMaxTyreVolumeSpeed
	{
		get { return _maxTyreVolumeSpeedMph*MowerConstants.MPH_TO_METERS_PER_SEC; }
	}

	
	private void onIsPausedChanged(bool isPaused)
	{
		_isMuted = isPaused || SoundManager.IsMuted();
	}
}
