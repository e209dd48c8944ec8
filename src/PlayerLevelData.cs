/*
 * Holds one player level's settings as a ScriptableObject and lets the ConfigData reader set and
 * get them by path name. SetValue matches the path's full string, parses the JSON with the
 * matching typed reader, and logs a warning on a read failure or an unknown path. GetValue wraps
 * the current field back into JsonData. The mower attribute scale is stored as a multiplier: it is
 * read from a percent, written back as a percent, and can later be rescaled by
 * ConvertMowerAttributeScale. GetTarget returns the object itself and the array and read-bracket
 * calls do nothing, so every path under a level resolves to these fields.
 */
using LitJson;
using UnityEngine;

public class PlayerLevelData : ScriptableObject, ConfigData.ITarget
{
	private const string LOG_TAG = "[PlayerLevelData] ";

	// Public 
	public int _pLevelId { get { return _levelId; } }
	public int _pXpRequired { get { return _xpRequired; } }
	public int _pBaseBoostSlots { get { return _baseBoostSlots; } }
	public bool _pIsExtraBoostSlotAllowed { get { return _isExtraBoostSlotAllowed; } }
	public float _pVortexRadius { get { return _vortexRadius; } }
	public float _pMowerAttributeScale { get { return _mowerAttributeScale; } }
	
	// Editor fields
	[SerializeField]
	private int _levelId;
	[SerializeField]
	private int _xpRequired;
	[SerializeField]
	private int _baseBoostSlots;
	[SerializeField]
	private bool _isExtraBoostSlotAllowed;
	[SerializeField]
	private float _vortexRadius;
	[SerializeField]
	private float _mowerAttributeScale;

	#region ConfigData.ITarget implementation

	/// <summary>
	/// The path's full string selects the field. Each failure callback only logs, so a value that
	/// fails to parse leaves its field unchanged.
	/// </summary>
	void ConfigData.ITarget.SetValue( ConfigData.IPath path, JsonData valueData )
	{
		switch( path._pFullPath )
		{
			case "levelId":
				ConfigData.ReadInt( valueData,
					( int value ) => { _levelId = value; },
					( string msg ) => { Debug.LogWarning( LOG_TAG + "Failed to read level ID: " + msg ); }
				);
				break;
			case "xpRequired":
				ConfigData.ReadInt( valueData,
					( int value ) => { _xpRequired = value; },
					( string msg ) => { Debug.LogWarning( LOG_TAG + "Failed to read XP required: " + msg ); }
				);
				break;
			case "boostSlots":
				ConfigData.ReadInt( valueData,
					( int value ) => { _baseBoostSlots = value; },
					( string msg ) => { Debug.LogWarning( LOG_TAG + "Failed to read base boost slot count: " + msg ); }
				);
				break;
			case "extraBoostSlot":
				ConfigData.ReadBool( valueData,
					( bool value ) => { _isExtraBoostSlotAllowed = value; },
					( string msg ) => { Debug.LogWarning( LOG_TAG + "Failed to read extra boost slot setting: " + msg ); }
				);
				break;
			case "vortexRadius":
				ConfigData.ReadFloat( valueData,
					( float value ) => { _vortexRadius = value; },
					( string msg ) => { Debug.LogWarning( LOG_TAG + "Failed to read vortex radius: " + msg ); }
				);
				break;
			// A config value of 150 is stored as a multiplier of 1.5.
			case "mowerAttributeScale":
				ConfigData.ReadFloat(valueData,
					(float value) => { _mowerAttributeScale = 0.01f * value; }, // convert percent to multiplier
					(string msg) => { Debug.LogWarning(LOG_TAG + "Failed to read mower attribute scale: " + msg); }
				);
				break;
			default:
				// Unknown keys are reported and ignored, so one bad key does not stop the other
				// fields from loading.
				Debug.LogWarning( LOG_TAG + "Unexpected data path: " + path._pFullPath );
				break;
		}
	}

	JsonData ConfigData.ITarget.GetValue( ConfigData.IPath path )
	{
		// Stays null for an unknown path, so the caller receives null after the warning.
		JsonData valueData = null;

		switch( path._pFullPath )
		{
			case "levelId":
				valueData = new JsonData( _levelId );
				break;
			case "xpRequired":
				valueData = new JsonData( _xpRequired );
				break;
			case "boostSlots":
				valueData = new JsonData( _baseBoostSlots );
				break;
			case "extraBoostSlot":
				valueData = new JsonData( _isExtraBoostSlotAllowed );
				break;
			case "vortexRadius":
				valueData = new JsonData( _vortexRadius );
				break;
			case "mowerAttributeScale":
				// A multiplier of 1.5 is written as 150, the reverse of the conversion in
				// SetValue.
				valueData = new JsonData(100.0f * _mowerAttributeScale); // convert multipler back to percent
				break;
			default:
				Debug.LogWarning(LOG_TAG + "Unexpected data path: " + path._pFullPath);
				break;
		}

		return valueData;
	}

	/// <summary>
	/// A level holds no arrays, so this does nothing and GetArrayLength reports zero.
	/// </summary>
	void ConfigData.ITarget.SetArrayLength( ConfigData.IPath path, int length )
	{
	}

	int ConfigData.ITarget.GetArrayLength( ConfigData.IPath path )
	{
		return 0;
	}

	void ConfigData.ITarget.BeginRead( ConfigData.IPath path )
	{
	}

	void ConfigData.ITarget.EndRead( ConfigData.IPath path )
	{
	}

	/// <summary>
	/// Returning itself keeps every nested path on this level's own SetValue and GetValue.
	/// </summary>
	ConfigData.ITarget ConfigData.ITarget.GetTarget( ConfigData.IPath path )
	{
		return this;
	}
	
	#endregion

	/// <summary>
	/// Divides the stored multiplier by minValue, making it relative to that value. For example,
	/// 1.5 divided by 1.2 gives 1.25. Each call divides again, and a zero minValue gives infinity
	/// or NaN by float division.
	/// </summary>
	public void ConvertMowerAttributeScale(float minValue)
	{
		_mowerAttributeScale /= minValue;
	}
}
