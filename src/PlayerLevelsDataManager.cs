/*
 * Loads the player level list from the default JSON config, keeps it as PlayerLevelData objects
 * and serves them by level ID. startInitialising runs Initialize, which starts the ConfigFiles
 * component cached from the same GameObject and hands this object to ConfigData.ReadConfig. During
 * that read, SetArrayLength recreates the 'levels' array and GetTarget routes each indexed
 * 'levels' path to its element, which fills its own fields. RefreshDict then indexes the elements
 * by ID. The object survives scene loads and is registered as the singleton while enabled. When a
 * later read ends at the root path, OnEndConfig rebuilds the index and notifies the mower facade
 * and the boost manager.
 */
using System;
using System.Collections.Generic;
using MirevexEngine;
using LitJson;
using UnityEngine;

public class PlayerLevelsDataManager : InitialisationObject, ConfigData.ITarget
{
	private const string LOG_TAG = "[PlayerLevelsDataManager] ";
	private const string CONFIG_ID = "PlayerLevels";
	private const int MIN_LEVEL_ID = 0;

	// Singleton
	private static Singleton<PlayerLevelsDataManager> _singleton;
	/// <summary>
	/// Set in OnEnable and unset in OnDisable.
	/// </summary>
	public static PlayerLevelsDataManager _pInstance { get { return _singleton._pInstance; } }

	// Public
	public int _pLevelsCount { get { return _levelDataDict != null ? _levelDataDict.Count : 0; } }

	// Private
	private ConfigFiles _configFiles;

	[SerializeField]
	private PlayerLevelData[] _levelData;
	/// <summary>
	/// Index of _levelData by level ID, rebuilt by RefreshDict. It is null until then, which
	/// GetLevelData and _pLevelsCount treat as empty.
	/// </summary>
	private Dictionary<int, PlayerLevelData> _levelDataDict;

	private bool _isInitialized;

	#region ConfigData.ITarget Methods

	void ConfigData.ITarget.SetValue( ConfigData.IPath path, JsonData valueData )
	{
	}

	JsonData ConfigData.ITarget.GetValue( ConfigData.IPath path )
	{
		return null;
	}

	void ConfigData.ITarget.SetArrayLength( ConfigData.IPath path, int length )
	{
		switch( path._pFullPath )
		{
			case "levels":
				if( _levelData != null )
				{
					// Destroys the previous level objects before creating fresh ones.
					// _levelDataDict still points at the old objects until RefreshDict runs.
					foreach( PlayerLevelData levelData in _levelData ) Destroy( levelData );
				}
				_levelData = new PlayerLevelData[length];
				for( int i = 0; i < length; i++ )
				{
					_levelData[i] = ScriptableObject.CreateInstance<PlayerLevelData>();
				}
				break;
			default:
				Debug.LogWarning( LOG_TAG + "Unexpected data path: " + path._pFullPath, this );
				break;
		}
	}

	int ConfigData.ITarget.GetArrayLength( ConfigData.IPath path )
	{
		int length = 0;

		switch( path._pFullPath )
		{
			case "levels":
				length = _levelData != null ? _levelData.Length : 0;
				break;
			default:
				Debug.LogWarning( LOG_TAG + "Unexpected data path: " + path._pFullPath, this );
				break;
		}

		return length;
	}

	void ConfigData.ITarget.BeginRead( ConfigData.IPath path )
	{
	}

	void ConfigData.ITarget.EndRead( ConfigData.IPath path )
	{
		// An empty full path marks the end of the whole document rather than of a nested object.
		if( path._pFullPath == string.Empty )
		{
			OnEndConfig();
		}
	}

	ConfigData.ITarget ConfigData.ITarget.GetTarget( ConfigData.IPath path )
	{
		ConfigData.ITarget target = this;

		// 'levels' array of Level objects
		if( path._pElements.Count == 2 && path._pElements[0] == "levels" )
		{
			// Only a two-element path starting with 'levels' and indexed on its second element is
			// routed to a level object. For example, index 3 with five levels returns the fourth
			// element. Every other path targets this manager.
			if( path._pIndices[1].HasValue )
			{
				if( _levelData != null )
				{
					int levelIndex = path._pIndices[1].Value;
					// An out-of-range index or a null array makes the caller receive a null
					// target.
					if( levelIndex >= 0 && levelIndex < _levelData.Length )
					{
						target = _levelData[levelIndex];
					}
					else
					{
						Debug.LogWarning( LOG_TAG + "Level index (" + levelIndex + ") out of range (0.." + _levelData.Length + ")", this );
						target = null;
					}
				}
				else
				{
					Debug.LogWarning( LOG_TAG + "Null level data array", this );
					target = null;
				}
			}
		}

		return target;
	}
	#endregion

	// Unity methods

	protected override void Awake()
	{
		// Kept across scene loads, and Compose then caches the ConfigFiles component.
		DontDestroyOnLoad( gameObject );

		base.Awake();

		Compose();
	}

	private void OnEnable()
	{
		_singleton.Set( this );
	}

	private void OnDisable()
	{
	 	_singleton.Unset( this );
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if( _isInitialized )
		{
			Deinitialize();
		}
	}

	public override void startInitialising()
	{
		Initialize();
		// Marked finished straight away because Initialize completes synchronously.
		_currentState = InitialisationState.FINISHED;
	}

	public PlayerLevelData GetLevelData( int levelId )
	{
		if( _levelDataDict == null )
		{
			return null;
		}

		// An unknown ID returns null instead of throwing.
		if( !_levelDataDict.ContainsKey( levelId ) )
		{
			return null;
		}

		return _levelDataDict[levelId];
	}

	// Private methods

	private void Compose()
	{
		// Components
		_configFiles  = GetComponent<ConfigFiles>();
	}

	private void Decompose()
	{
		_configFiles = null;
	}

	private void Initialize()
	{
		// Components
		if( _configFiles != null )
		{
			_configFiles.Initialise();
		}

		ReadConfig();
		RefreshDict();

		_isInitialized = true;
	}

	private void Deinitialize()
	{
		if( !_isInitialized )
		{
			return;
		}
	}

	private void OnEndConfig()
	{
		// During the first ReadConfig this flag is still false, so nothing happens here and
		// Initialize calls RefreshDict itself. Only later reads rebuild the index and send change
		// notifications.
		if( _isInitialized )
		{
			RefreshDict();

			if( Facades<MowerFacade>.Instance != null )
			{
				Facades<MowerFacade>.Instance.OnPlayerLevelsDataChanged();
			}

			if( ManagerBoost._pExists )
			{
				ManagerBoost._pInstance.OnPlayerLevelsDataChanged();
			}
		}
	}

	/// <summary>
	/// Finds the level with ID 0 and divides every level's multiplier by that level's value, so
	/// level 0 ends at 1.0. For example, 1.2 and 1.8 become 1.0 and 1.5.
	/// </summary>
	private void ConvertMowerAttributeScales()
	{
		if(_levelData == null)
			return;

		PlayerLevelData minData = Array.Find<PlayerLevelData>(_levelData,
			(PlayerLevelData d) => { return d._pLevelId == MIN_LEVEL_ID; });

		if(minData == null)
		{
			Debug.LogWarning(LOG_TAG + "Failed to find data for level "  + MIN_LEVEL_ID, gameObject);
			return;
		}

		// Read before the loop because level 0's own entry is divided too. Reading it inside the
		// loop would change the divisor for later entries.
		float minValue = minData._pMowerAttributeScale;

		for(int i = 0; i < _levelData.Length; i++)
		{
			if(_levelData[i] == null)
				continue;

			_levelData[i].ConvertMowerAttributeScale(minValue);
		}
	}

	private void RefreshDict()
	{
		int levelCount = _levelData != null ? _levelData.Length : 0;
		// Rebuilt from scratch and skips null entries. Dictionary.Add throws ArgumentException if
		// two levels share an ID.
		_levelDataDict = new Dictionary<int, PlayerLevelData>( levelCount );

		for( int i = 0; i < levelCount; i++ )
		{
			if( _levelData[i] == null )
			{
				continue;
			}

			_levelDataDict.Add( _levelData[i]._pLevelId, _levelData[i] );
		}
	}

	private void ReadConfig()
	{
		if( _configFiles == null )
		{
			return;
		}

		// Without a ConfigFiles component or default config, nothing is read and the serialized
		// levels stay as they are.
		if( _configFiles._pDefaultConfigData == null )
		{
			return;
		}

		JsonData json = _configFiles._pDefaultConfigData;
		ConfigData.ReadConfig( this, json );
	}
}
