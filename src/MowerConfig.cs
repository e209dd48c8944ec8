/*
 * Holds a mower's tuning values on a Unity component in three serializable groups (Dynamics,
 * Blade, Tail) and maps them to and from LitJson data by path. ReadConfig passes JSON to
 * ConfigData.ReadConfig with this component as the target. The ITarget.SetValue method routes on
 * the first path element ("dynamics", "blade" or "tail") to a per-group setter, which matches the
 * rest of the path as one dotted string. GetValue follows the same route for reading values back,
 * and WriteConfig uses it only after a schema has been injected through _pConfigSchemaData. A path
 * that matches no key goes to a nested wallCollisionParams handler or is logged as unexpected.
 */
using UnityEngine;
using LitJson;

public class MowerConfig : MonoBehaviour, ConfigData.ISchemas, ConfigData.ITarget
{
	/// <summary>
	/// Motion and collision tuning for the mower body, reached under the "dynamics" path prefix.
	/// </summary>
	[System.Serializable]
	public class Dynamics
	{
		/// <summary>
		/// _mass, _wheelBase and _steerFullLockTime have no key in SetDynamicsConfigValue, so they
		/// keep their serialized values whatever the config data holds.
		/// </summary>
		public float _mass;
		public float _wheelBase;
		public float _maxSpeedMph;
		public float _maxReverseSpeedMph;
		/// <summary>
		/// Each of these Vector2 samples packs a (speed, time) pair: index 0 is written by the
		/// ".speed" key and index 1 by the ".time" key.
		/// </summary>
		public Vector2 _accelFromStopSpeedTimeSample;
		public Vector2 _brakeToStopSpeedTimeSample;
		public Vector2 _coastToStopSpeedTimeSample;
		public float _forwardReverseDelayTime;
		/// <summary>
		/// Packs (speed, radius): index 0 comes from "turnSample.speed" and index 1 from
		/// "turnSample.radius". Both values also feed _pFrictionScaleCoeff.
		/// </summary>
		public Vector2 _turnSpeedRadiusSample;
		public float _minTurnRadius;
		public Vector2 _turnAccelSpeedTimeSample;
		public Vector2 _turnDecelSpeedTimeSample;
		public float _brakeTurnExtra;
		public float _steerFullLockTime;
		public float _frictionScale;
		public float _startSlipSpeed;
		public float _stopSlipSpeed;
		public float _onGroundTolerance;
		/// <summary>
		/// Created in the constructor so that "wallCollisionParams" paths always have an object to
		/// forward to.
		/// </summary>
		public MirevexPhysics.RollingParticle.WallCollisionParams _wallCollisionParams;
		public float _wallCollisionTorqueArmLengthFull;
		public float _wallCollisionTorqueArmLengthMin;
		public float _groundBumpTorqueArmLength;
		public float _wheelBumpImpulseScale;
		public float _tailBumpImpulseScale;

		/// <summary>
		/// Friction is stored only as _frictionScale. This coefficient is recomputed from it and
		/// the turn sample on each access, so changing either turn sample value changes the
		/// coefficient without touching _frictionScale.
		/// </summary>
		public float _pFrictionScaleCoeff
		{
			get
			{
				// Worked example: with speed 10, radius 5 and _frictionScale 2, the result is 2 *
				// 5 / (10 * 10) = 0.1. A zero sample speed makes this float division give infinity
				// or NaN.
				return _frictionScale * _turnSpeedRadiusSample[1] / (_turnSpeedRadiusSample[0] * _turnSpeedRadiusSample[0]);
			}
			set
			{
				// This is the inverse of the getter: setting 0.1 with speed 10 and radius 5 stores
				// 0.1 * 100 / 5 = 2. A zero sample radius makes this division give infinity or
				// NaN.
				_frictionScale = value * _turnSpeedRadiusSample[0] * _turnSpeedRadiusSample[0] / _turnSpeedRadiusSample[1];
			}
		}
		
		/// <summary>
		/// Allocates the nested wall collision parameters, which the plain field defaults do not
		/// provide.
		/// </summary>
		public Dynamics()
		{
			_wallCollisionParams = new MirevexPhysics.RollingParticle.WallCollisionParams();
		}
	}

	/// <summary>
	/// Blade collision and vortex tuning, reached under the "blade" path prefix. Every field here
	/// has a key of the same name without the underscore.
	/// </summary>
	[System.Serializable]
	public class Blade
	{
		public float _defaultCollisionRadius;
		public float _defaultCollisionSpeedRadialMph;
		public float _defaultCollisionSpeedTangentMph;
		public float _defaultVortexSpeedUpdraftMph;
		public float _defaultVortexUpdraftRadius;
		public float _defaultVortexHeight;
		public float _collisionMassCoeff;
	}
	
	/// <summary>
	/// Tuning for the chain of tail nodes, reached under the "tail" path prefix. Several keys here
	/// differ from their field names, so check the switch before renaming anything.
	/// </summary>
	[System.Serializable]
	public class Tail
	{
		/// <summary>
		/// Read with ReadInt and written from an int, unlike most fields in this class, which are
		/// floats.
		/// </summary>
		public int _maxNodes;
		/// <summary>
		/// Each axis is set separately through the keys "mowerAnchorOffset.x", ".y" and ".z", which
		/// map to indices 0, 1 and 2.
		/// </summary>
		public Vector3 _mowerAnchorOffset;
		public float _nodeCollisionRadius;
		public float _nodeCollisionMassMultiplier;
		public float _nodeLength;
		public float _nodeWidth;
		public float _nodeHeight;
		public float _firstNodeMaxAngleDegrees;
		public float _nodeMaxAngleDegrees;
		public float _nodeSteerAngleMultiplier;
		public float _nodePosSmoothRate;
		public float _nodeFriction;
		public float _nodeSize;
		public float _maxNodeSizeGradient;
		public float _nodeUpConstraintSpring;
		public float _nodeUpConstraintDamping;
		public float _nodeUpConstraintSpeedMph;
		public float _zeroGravityNodeSpeedMph;
		public float _wobbleAngleDegrees;
		public float _wobblePeriod;
		public float _maxWobbleNodeSpeedMph;
		public int _maxWaves;
		public float _waveSpeed;
		public float _waveDecayRate;
		/// <summary>
		/// This instance belongs to the tail and is separate from the one in Dynamics. Each is
		/// reached through its own group prefix.
		/// </summary>
		public MirevexPhysics.RollingParticle.WallCollisionParams _wallCollisionParams;
		public float _gravitySize;
		public float _itemEjectLambda;
		public float _sampleCollisionImpulseSize;
		public float _sampleCollisionEjectSize;
		
		/// <summary>
		/// Allocates the tail's own wall collision parameters so its nested config paths have a
		/// target.
		/// </summary>
		public Tail()
		{
			_wallCollisionParams = new MirevexPhysics.RollingParticle.WallCollisionParams();
		}
	}

	/// <summary>
	/// Serialized in the inspector and replaced in Awake only when null.
	/// </summary>
	[SerializeField]
	public Dynamics _dynamics;

	[SerializeField]
	public Blade _blade;

	[SerializeField]
	public Tail _tail;

	// ISchemas
	LitJson.JsonData ConfigData.ISchemas._pMainSchema
	{
		get
		{
			// Returns whatever was injected through _pConfigSchemaData, which is null until that
			// setter has run.
			return _configSchemaData;
		}
	}
	LitJson.JsonData ConfigData.ISchemas.GetSubSchema(string schemaId)
	{
		// No sub-schemas are provided; every schema lookup apart from the main one yields null.
		return null;
	}
	

	private LitJson.JsonData _configSchemaData;
	private string _configSchemaName;
	
	// PUBLIC METHODS

	public LitJson.JsonData _pConfigSchemaData
	{
		// Write-only. WriteConfig returns null until this has been given a non-null value.
		set
		{
			_configSchemaData = value;
		}
	}
	
	public string _pConfigSchemaName
	{
		set
		{
			_configSchemaName = value;
		}
	}

	/// <summary>
	/// Makes sure all three groups exist, so config reads after Awake reach real objects. The
	/// per-group setters still check for null in case they run earlier.
	/// </summary>
	void Awake()
	{
		if (_dynamics == null)
		{
			_dynamics = new Dynamics();
		}

		if (_blade == null)
		{
			_blade = new Blade();
		}
		
		if (_tail == null)
		{
			_tail = new Tail();
		}
	}

	public void ReadConfig(LitJson.JsonData configData)
	{
		// A null document is ignored, leaving all current values unchanged.
		if (configData == null)
		{
			return;
		}
		
		// read data into config
		ConfigData.ReadConfig(this, configData);
	}
	
	/// <summary>
	/// Builds JSON from the current values, passing this component both as the schema source and as
	/// the value target.
	/// </summary>
	public LitJson.JsonData WriteConfig()
	{
		// No schema means there is nothing to write against, so the caller gets null instead of an
		// empty document.
		if (_configSchemaData == null)
		{
			return null;
		}
		
		// write config data
		LitJson.JsonData configData = ConfigData.WriteConfig(this, this);
		
		return configData;
	}

	// ITarget
	void ConfigData.ITarget.SetValue(ConfigData.IPath path, LitJson.JsonData valueData)
	{
		// An empty path cannot name a group, so it is dropped without logging.
		if (path._pElements.Count == 0)
		{
			return;
		}

		// Only the first element picks the group; Subpath(1) strips it, so "dynamics.maxSpeedMph"
		// reaches the dynamics setter as "maxSpeedMph". Any other first element is ignored
		// silently.
		switch (path._pElements[0])
		{
		case "dynamics":
			SetDynamicsConfigValue(path.Subpath(1), valueData);
			break;
		case "blade":
			SetBladeConfigValue(path.Subpath(1), valueData);
			break;
		case "tail":
			SetTailConfigValue(path.Subpath(1), valueData);
			break;
		}
	}
	
	LitJson.JsonData ConfigData.ITarget.GetValue(ConfigData.IPath path)
	{
		if (path._pElements.Count == 0)
		{
			return null;
		}

		LitJson.JsonData valueData = null;
		// Same routing as SetValue; an unknown group name leaves valueData null.
		switch (path._pElements[0])
		{
		case "dynamics":
			valueData = GetDynamicsConfigValue(path.Subpath(1));
			break;
		case "blade":
			valueData = GetBladeConfigValue(path.Subpath(1));
			break;
		case "tail":
			valueData = GetTailConfigValue(path.Subpath(1));
			break;
		}

		return valueData;
	}
	
	/// <summary>
	/// No value in this config is an array, so length requests are ignored.
	/// </summary>
	void ConfigData.ITarget.SetArrayLength(ConfigData.IPath path, int length)
	{
		// N/A
	}
	
	int ConfigData.ITarget.GetArrayLength(ConfigData.IPath path)
	{
		// Reports zero for every path, since nothing here is an array.
		return 0;
	}
	
	/// <summary>
	/// No per-read setup or teardown is needed, because values are assigned field by field as they
	/// arrive.
	/// </summary>
	void ConfigData.ITarget.BeginRead(ConfigData.IPath path)
	{
		// N/A
	}
	
	void ConfigData.ITarget.EndRead(ConfigData.IPath path)
	{
		// N/A
	}
	
	ConfigData.ITarget ConfigData.ITarget.GetTarget(ConfigData.IPath path)
	{
		// Every path resolves to this component; nested wall collision parameters are handled
		// inside the group setters instead of through separate targets.
		return this;
	}

	// PRIVATE METHODS
	
	private const string LOG_TAG = "[MowerConfig] ";
	
	/// <summary>
	/// Assigns one dynamics value. The path has already lost its "dynamics" prefix, and whole
	/// dotted keys are matched before any element-wise routing.
	/// </summary>
	private void SetDynamicsConfigValue(ConfigData.IPath path, LitJson.JsonData valueData)
	{
		if (_dynamics == null)
		{
			return;
		}
		
		// Passed to every ReadFloat call in this switch as its error callback. It logs the message
		// together with the subpath that was being read.
		System.Action<string> onError = delegate(string msg)
		{
			Debug.LogError(LOG_TAG + "Failed to read dynamics config data: msg='" + msg + "', path='" + path._pFullPath + "'", this.gameObject);
		};

		// The match is on the joined subpath, so a dotted key like "accelFromStopSample.speed" is
		// one case and not a nested lookup.
		switch (path._pFullPath)
		{
		case "maxSpeedMph":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._maxSpeedMph = value;
				},
				onError
				);
			break;

		case "maxReverseSpeedMph":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._maxReverseSpeedMph = value;
				},
				onError
				);
			break;

		// The ".speed" and ".time" halves of each sample are separate keys, so a document can
		// update one half and leave the other as it was.
		case "accelFromStopSample.speed":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					// The Vector2 indexer writes into the field itself, because
					// _accelFromStopSpeedTimeSample is a field of a class instance and not a copy
					// returned by a property.
					_dynamics._accelFromStopSpeedTimeSample[0] = value;
				},
				onError
				);
			break;

		case "accelFromStopSample.time":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._accelFromStopSpeedTimeSample[1] = value;
				},
				onError
				);
			break;

		case "brakeToStopSample.speed":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._brakeToStopSpeedTimeSample[0] = value;
				},
				onError
				);
			break;

		case "brakeToStopSample.time":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._brakeToStopSpeedTimeSample[1] = value;
				},
				onError
				);
			break;

		case "coastToStopSample.speed":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._coastToStopSpeedTimeSample[0] = value;
				},
				onError
				);
			break;

		case "coastToStopSample.time":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._coastToStopSpeedTimeSample[1] = value;
				},
				onError
				);
			break;

		case "forwardReverseDelayTime":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._forwardReverseDelayTime = value;
				},
				onError
				);
			break;

		// Changing either turn sample value also changes the derived _pFrictionScaleCoeff, because
		// only _frictionScale is stored.
		case "turnSample.speed":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._turnSpeedRadiusSample[0] = value;
				},
				onError
				);
			break;

		case "turnSample.radius":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._turnSpeedRadiusSample[1] = value;
				},
				onError
				);
			break;

		case "minTurnRadius":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._minTurnRadius = value;
				},
				onError
				);
			break;

		case "turnAccelSample.speed":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._turnAccelSpeedTimeSample[0] = value;
				},
				onError
				);
			break;

		case "turnAccelSample.time":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._turnAccelSpeedTimeSample[1] = value;
				},
				onError
				);
			break;

		case "turnDecelSample.speed":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._turnDecelSpeedTimeSample[0] = value;
				},
				onError
				);
			break;

		case "turnDecelSample.time":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._turnDecelSpeedTimeSample[1] = value;
				},
				onError
				);
			break;

		case "brakeTurnExtra":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._brakeTurnExtra = value;
				},
				onError
				);
			break;
			
		case "startSlipSpeed":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._startSlipSpeed = value;
				},
				onError
				);
			break;
			
		case "stopSlipSpeed":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._stopSlipSpeed = value;
				},
				onError
				);
			break;
			
		// Sets the raw scale directly; the derived coefficient has no key of its own.
		case "frictionScale":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._frictionScale = value;
				},
				onError
				);
			break;
			
		case "onGroundTolerance":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._onGroundTolerance = value;
				},
				onError
				);
			break;

		case "wallCollisionTorqueArmLengthFull":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._wallCollisionTorqueArmLengthFull = value;
				},
				onError
				);
			break;

		case "wallCollisionTorqueArmLengthMin":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._wallCollisionTorqueArmLengthMin = value;
				},
				onError
				);
			break;
			
		case "groundBumpTorqueArmLength":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._groundBumpTorqueArmLength = value;
				},
				onError
				);
			break;

		case "wheelBumpImpulseScale":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._wheelBumpImpulseScale = value;
				},
				onError
				);
			break;

		case "tailBumpImpulseScale":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_dynamics._tailBumpImpulseScale = value;
				},
				onError
				);
			break;

		// Reached when the whole subpath matches no key. Only then is the first element checked
		// for a nested parameter block.
		default:
			// A subpath with no elements that lands here is skipped without a warning.
			if (path._pElements.Count > 0)
			{
				switch (path._pElements[0])
				{
				case "wallCollisionParams":
					if (_dynamics._wallCollisionParams != null)
					{
						// Forwards the remainder after "wallCollisionParams", so
						// "wallCollisionParams.<name>" reaches the nested object as "<name>".
						_dynamics._wallCollisionParams.SetConfigValue(path.Subpath(1), valueData);
					}
					break;

				default:
					Debug.LogWarning(LOG_TAG + "Unexpected dynamics config data: " + path._pFullPath, this.gameObject);
					break;
				}
			}
			break;
		}
	}

	/// <summary>
	/// Mirrors SetDynamicsConfigValue key for key and returns the current value wrapped as
	/// JsonData, or null when the key is unknown.
	/// </summary>
	private LitJson.JsonData GetDynamicsConfigValue(ConfigData.IPath path)
	{
		if (_dynamics == null)
		{
			return null;
		}

		LitJson.JsonData valueData = null;
		// These case strings must match the setter's exactly, or a value can be read in but not
		// written back out (or the reverse).
		switch (path._pFullPath)
		{
		case "maxSpeedMph":
			valueData = new LitJson.JsonData(_dynamics._maxSpeedMph);
			break;

		case "maxReverseSpeedMph":
			valueData = new LitJson.JsonData(_dynamics._maxReverseSpeedMph);
			break;

		case "accelFromStopSample.speed":
			// Index 0 of the sample is its speed half, matching the ".speed" setter key.
			valueData = new LitJson.JsonData(_dynamics._accelFromStopSpeedTimeSample[0]);
			break;

		case "accelFromStopSample.time":
			valueData = new LitJson.JsonData(_dynamics._accelFromStopSpeedTimeSample[1]);
			break;

		case "brakeToStopSample.speed":
			valueData = new LitJson.JsonData(_dynamics._brakeToStopSpeedTimeSample[0]);
			break;

		case "brakeToStopSample.time":
			valueData = new LitJson.JsonData(_dynamics._brakeToStopSpeedTimeSample[1]);
			break;

		case "coastToStopSample.speed":
			valueData = new LitJson.JsonData(_dynamics._coastToStopSpeedTimeSample[0]);
			break;

		case "coastToStopSample.time":
			valueData = new LitJson.JsonData(_dynamics._coastToStopSpeedTimeSample[1]);
			break;

		case "forwardReverseDelayTime":
			valueData = new LitJson.JsonData(_dynamics._forwardReverseDelayTime);
			break;

		case "turnSample.speed":
			valueData = new LitJson.JsonData(_dynamics._turnSpeedRadiusSample[0]);
			break;

		case "turnSample.radius":
			valueData = new LitJson.JsonData(_dynamics._turnSpeedRadiusSample[1]);
			break;

		case "minTurnRadius":
			valueData = new LitJson.JsonData(_dynamics._minTurnRadius);
			break;

		case "turnAccelSample.speed":
			valueData = new LitJson.JsonData(_dynamics._turnAccelSpeedTimeSample[0]);
			break;

		case "turnAccelSample.time":
			valueData = new LitJson.JsonData(_dynamics._turnAccelSpeedTimeSample[1]);
			break;

		case "turnDecelSample.speed":
			valueData = new LitJson.JsonData(_dynamics._turnDecelSpeedTimeSample[0]);
			break;

		case "turnDecelSample.time":
			valueData = new LitJson.JsonData(_dynamics._turnDecelSpeedTimeSample[1]);
			break;

		case "brakeTurnExtra":
			valueData = new LitJson.JsonData(_dynamics._brakeTurnExtra);
			break;
			
		case "startSlipSpeed":
			valueData = new LitJson.JsonData(_dynamics._startSlipSpeed);
			break;
			
		case "stopSlipSpeed":
			valueData = new LitJson.JsonData(_dynamics._stopSlipSpeed);
			break;
			
		case "frictionScale":
			valueData = new LitJson.JsonData(_dynamics._frictionScale);
			break;
			
		case "onGroundTolerance":
			valueData = new LitJson.JsonData(_dynamics._onGroundTolerance);
			break;

		case "wallCollisionTorqueArmLengthFull":
			valueData = new LitJson.JsonData(_dynamics._wallCollisionTorqueArmLengthFull);
			break;

		case "wallCollisionTorqueArmLengthMin":
			valueData = new LitJson.JsonData(_dynamics._wallCollisionTorqueArmLengthMin);
			break;

		case "groundBumpTorqueArmLength":
			valueData = new LitJson.JsonData(_dynamics._groundBumpTorqueArmLength);
			break;

		case "wheelBumpImpulseScale":
			valueData = new LitJson.JsonData(_dynamics._wheelBumpImpulseScale);
			break;

		case "tailBumpImpulseScale":
			valueData = new LitJson.JsonData(_dynamics._tailBumpImpulseScale);
			break;

		// Same fallback as the setter: the nested block is tried, and anything else is warned
		// about and yields null.
		default:
			if (path._pElements.Count > 0)
			{
				switch (path._pElements[0])
				{
				case "wallCollisionParams":
					if (_dynamics._wallCollisionParams != null)
					{
						valueData = _dynamics._wallCollisionParams.GetConfigValue(path.Subpath(1));
					}
					break;

				default:
					Debug.LogWarning(LOG_TAG + "Unexpected dynamics config data: " + path._pFullPath, this.gameObject);
					break;
				}
			}
			break;
		}

		// Null here means either an unknown key or a nested lookup that returned null.
		return valueData;
	}

	/// <summary>
	/// Assigns one blade value. Unlike the dynamics and tail groups, blade has no nested parameter
	/// block, so every unmatched path is logged.
	/// </summary>
	private void SetBladeConfigValue(ConfigData.IPath path, LitJson.JsonData valueData)
	{
		if (_blade == null)
		{
			return;
		}
		
		System.Action<string> onError = delegate(string msg)
		{
			Debug.LogError(LOG_TAG + "Failed to read blade config data: msg='" + msg + "', path='" + path._pFullPath + "'", this.gameObject);
		};

		// Each key is a field name with its leading underscore removed.
		switch (path._pFullPath)
		{
		case "defaultCollisionRadius":
			ConfigData.ReadFloat(
				valueData, 
				delegate(float value) 
				{
					_blade._defaultCollisionRadius = value;
				},
				onError
				);
			break;

		case "defaultCollisionSpeedRadialMph":
			ConfigData.ReadFloat(
				valueData, 
				delegate(float value) 
				{
					_blade._defaultCollisionSpeedRadialMph = value;
				},
				onError
				);
			break;

		case "defaultCollisionSpeedTangentMph":
			ConfigData.ReadFloat(
				valueData, 
				delegate(float value) 
				{
					_blade._defaultCollisionSpeedTangentMph = value;
				},
				onError
				);
			break;

		case "defaultVortexSpeedUpdraftMph":
			ConfigData.ReadFloat(
				valueData, 
				delegate(float value) 
				{
					_blade._defaultVortexSpeedUpdraftMph = value;
				},
				onError
				);
			break;

		case "defaultVortexUpdraftRadius":
			ConfigData.ReadFloat(
				valueData, 
				delegate(float value) 
				{
					_blade._defaultVortexUpdraftRadius = value;
				},
				onError
				);
			break;

		case "defaultVortexHeight":
			ConfigData.ReadFloat(
				valueData, 
				delegate(float value) 
				{
					_blade._defaultVortexHeight = value;
				},
				onError
				);
			break;

		case "collisionMassCoeff":
			ConfigData.ReadFloat(
				valueData, 
				delegate(float value) 
				{
					_blade._collisionMassCoeff = value;
				},
				onError
				);
			break;

		default:
			// Any unmatched subpath, including an empty one, produces a warning.
			Debug.LogWarning(LOG_TAG + "Unexpected blade config data: " + path._pFullPath);
			break;
		}
	}

	/// <summary>
	/// Mirrors SetBladeConfigValue and returns null after a warning for an unknown key.
	/// </summary>
	private LitJson.JsonData GetBladeConfigValue(ConfigData.IPath path)
	{
		if (_blade == null)
		{
			return null;
		}
		
		LitJson.JsonData valueData = null;
		switch (path._pFullPath)
		{
		case "defaultCollisionRadius":
			valueData = new LitJson.JsonData(_blade._defaultCollisionRadius);
			break;

		case "defaultCollisionSpeedRadialMph":
			valueData = new LitJson.JsonData(_blade._defaultCollisionSpeedRadialMph);
			break;

		case "defaultCollisionSpeedTangentMph":
			valueData = new LitJson.JsonData(_blade._defaultCollisionSpeedTangentMph);
			break;

		case "defaultVortexSpeedUpdraftMph":
			valueData = new LitJson.JsonData(_blade._defaultVortexSpeedUpdraftMph);
			break;

		case "defaultVortexUpdraftRadius":
			valueData = new LitJson.JsonData(_blade._defaultVortexUpdraftRadius);
			break;

		case "defaultVortexHeight":
			valueData = new LitJson.JsonData(_blade._defaultVortexHeight);
			break;

		case "collisionMassCoeff":
			valueData = new LitJson.JsonData(_blade._collisionMassCoeff);
			break;

		default:
			Debug.LogWarning(LOG_TAG + "Unexpected blade config data: " + path._pFullPath);
			break;
		}

		return valueData;
	}

	/// <summary>
	/// Assigns one tail value, with the same structure as the dynamics setter: dotted keys are
	/// matched whole, then "wallCollisionParams" is tried.
	/// </summary>
	private void SetTailConfigValue(ConfigData.IPath path, LitJson.JsonData valueData)
	{
		if (_tail == null)
		{
			return;
		}
		
		System.Action<string> onError = delegate(string msg)
		{
			Debug.LogError(LOG_TAG + "Failed to read tail config data: msg='" + msg + "', path='" + path._pFullPath + "'", this.gameObject);
		};

		switch (path._pFullPath)
		{
		case "maxNodes":
			// maxNodes is read as an int, so the error callback handles values that ReadInt
			// rejects.
			ConfigData.ReadInt(
				valueData,
				delegate(int value) 
				{
					_tail._maxNodes = value;
				},
				onError
				);
			break;

		case "mowerAnchorOffset.x":
			// Writes one component of the anchor offset in place; the other two axes keep their
			// values.
			ConfigData.ReadFloat(
				valueData, 
				delegate(float value) 
				{
					_tail._mowerAnchorOffset[0] = value;
				},
				onError
				);
			break;

		case "mowerAnchorOffset.y":
			ConfigData.ReadFloat(
				valueData, 
				delegate(float value) 
				{
					_tail._mowerAnchorOffset[1] = value;
				},
				onError
				);
			break;

		case "mowerAnchorOffset.z":
			ConfigData.ReadFloat(
				valueData, 
				delegate(float value) 
				{
					_tail._mowerAnchorOffset[2] = value;
				},
				onError
				);
			break;

		// The key "nodeRadius" sets _nodeCollisionRadius, and "nodeMassMultiplier" sets
		// _nodeCollisionMassMultiplier, so the JSON names differ from the field names.
		case "nodeRadius":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._nodeCollisionRadius = value;
				},
				onError
				);
			break;

		case "nodeMassMultiplier":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._nodeCollisionMassMultiplier = value;
				},
				onError
				);
			break;
			
		case "nodeLength":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._nodeLength = value;
				},
				onError
				);
			break;
			
		case "nodeWidth":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._nodeWidth = value;
				},
				onError
				);
			break;

		case "nodeHeight":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._nodeHeight = value;
				},
				onError
				);
			break;

		case "nodeMaxAngle":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._nodeMaxAngleDegrees = value;
				},
				onError
				);
			break;

		case "nodeSteerAngleMultiplier":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._nodeSteerAngleMultiplier = value;
				},
				onError
				);
			break;

		case "nodePosSmoothRate":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._nodePosSmoothRate = value;
				},
				onError
				);
			break;

		// Listed after the general node angle here but before it in the getter; the order of cases
		// has no effect.
		case "firstNodeMaxAngle":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._firstNodeMaxAngleDegrees = value;
				},
				onError
				);
			break;

		case "nodeFriction":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._nodeFriction = value;
				},
				onError
				);
			break;

		case "nodeSize":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._nodeSize = value;
				},
				onError
				);
			break;
			
		// The key "nodeSizeGradient" sets _maxNodeSizeGradient.
		case "nodeSizeGradient":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._maxNodeSizeGradient = value;
				},
				onError
				);
			break;
			
		// The "nodeHeightConstraint" keys set the _nodeUpConstraint fields: spring, damping and
		// speed (the speed field is in mph).
		case "nodeHeightConstraint.spring":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._nodeUpConstraintSpring = value;
				},
				onError
				);
			break;

		case "nodeHeightConstraint.damping":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._nodeUpConstraintDamping = value;
				},
				onError
				);
			break;

		case "nodeHeightConstraint.speed":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._nodeUpConstraintSpeedMph = value;
				},
				onError
				);
			break;

		// The key has no "Mph" suffix, but it fills _zeroGravityNodeSpeedMph.
		case "zeroGravityNodeSpeed":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._zeroGravityNodeSpeedMph = value;
				},
				onError
				);
			break;

		// The "nodeItemWobble" keys set the three wobble fields: the angle in degrees, the period,
		// and the maximum node speed in mph.
		case "nodeItemWobble.angle":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._wobbleAngleDegrees = value;
				},
				onError
				);
			break;

		case "nodeItemWobble.period":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._wobblePeriod = value;
				},
				onError
				);
			break;

		case "nodeItemWobble.maxNodeSpeed":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._maxWobbleNodeSpeedMph = value;
				},
				onError
				);
			break;

		case "maxWaves":
			// maxWaves is the other integer tail key; it is read with ReadInt like maxNodes.
			ConfigData.ReadInt(
				valueData,
				delegate(int value) 
				{
					_tail._maxWaves = value;
				},
				onError
				);
			break;

		case "waveSpeed":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._waveSpeed = value;
				},
				onError
				);
			break;

		case "waveDecayRate":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._waveDecayRate = value;
				},
				onError
				);
			break;

		// The key "gravity" sets _gravitySize.
		case "gravity":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._gravitySize = value;
				},
				onError
				);
			break;

		case "itemEjectLambda":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._itemEjectLambda = value;
				},
				onError
				);
			break;

		// The "collisionSample" keys set _sampleCollisionImpulseSize and
		// _sampleCollisionEjectSize.
		case "collisionSample.impulse":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._sampleCollisionImpulseSize = value;
				},
				onError
				);
			break;

		case "collisionSample.ejectSize":
			ConfigData.ReadFloat(
				valueData,
				delegate(float value) 
				{
					_tail._sampleCollisionEjectSize = value;
				},
				onError
				);
			break;

		default:
			if (path._pElements.Count > 0)
			{
				switch (path._pElements[0])
				{
				case "wallCollisionParams":
					if (_tail._wallCollisionParams != null)
					{
						// Goes to the tail's own wall collision parameters and not the dynamics
						// copy, so the same nested key can hold different values in each group.
						_tail._wallCollisionParams.SetConfigValue(path.Subpath(1), valueData);
					}
					break;

				default:
					Debug.LogWarning(LOG_TAG + "Unexpected tail config data: " + path._pFullPath, this.gameObject);
					break;
				}
			}
			break;
		}
	}

	/// <summary>
	/// Mirrors SetTailConfigValue, reading each field back under the same key that writes it.
	/// </summary>
	private LitJson.JsonData GetTailConfigValue(ConfigData.IPath path)
	{
		if (_tail == null)
		{
			return null;
		}
		
		LitJson.JsonData valueData = null;
		// Keep these cases in step with SetTailConfigValue, including the keys whose names differ
		// from their fields.
		switch (path._pFullPath)
		{
		case "maxNodes":
			// Wrapped from an int field, so it stays a whole number in the written data.
			valueData = new LitJson.JsonData(_tail._maxNodes);
			break;
			
		case "mowerAnchorOffset.x":
			// Index 0 of the Vector3 is the x axis, matching the "mowerAnchorOffset.x" setter key.
			valueData = new LitJson.JsonData(_tail._mowerAnchorOffset[0]);
			break;
			
		case "mowerAnchorOffset.y":
			valueData = new LitJson.JsonData(_tail._mowerAnchorOffset[1]);
			break;

		case "mowerAnchorOffset.z":
			valueData = new LitJson.JsonData(_tail._mowerAnchorOffset[2]);
			break;

		case "nodeRadius":
			valueData = new LitJson.JsonData(_tail._nodeCollisionRadius);
			break;
			
		case "nodeMassMultiplier":
			valueData = new LitJson.JsonData(_tail._nodeCollisionMassMultiplier);
			break;
			
		case "nodeLength":
			valueData = new LitJson.JsonData(_tail._nodeLength);
			break;
			
		case "nodeWidth":
			valueData = new LitJson.JsonData(_tail._nodeWidth);
			break;
			
		case "nodeHeight":
			valueData = new LitJson.JsonData(_tail._nodeHeight);
			break;
			
		case "firstNodeMaxAngle":
			valueData = new LitJson.JsonData(_tail._firstNodeMaxAngleDegrees);
			break;
			
		case "nodeMaxAngle":
			valueData = new LitJson.JsonData(_tail._nodeMaxAngleDegrees);
			break;
			
		case "nodeSteerAngleMultiplier":
			valueData = new LitJson.JsonData(_tail._nodeSteerAngleMultiplier);
			break;
			
		case "nodePosSmoothRate":
			valueData = new LitJson.JsonData(_tail._nodePosSmoothRate);
			break;
			
		case "nodeFriction":
			valueData = new LitJson.JsonData(_tail._nodeFriction);
			break;
			
		case "nodeSize":
			valueData = new LitJson.JsonData(_tail._nodeSize);
			break;
			
		case "nodeSizeGradient":
			valueData = new LitJson.JsonData(_tail._maxNodeSizeGradient);
			break;
			
		case "nodeHeightConstraint.spring":
			valueData = new LitJson.JsonData(_tail._nodeUpConstraintSpring);
			break;
			
		case "nodeHeightConstraint.damping":
			valueData = new LitJson.JsonData(_tail._nodeUpConstraintDamping);
			break;

		case "nodeHeightConstraint.speed":
			valueData = new LitJson.JsonData(_tail._nodeUpConstraintSpeedMph);
			break;

		case "zeroGravityNodeSpeed":
			valueData = new LitJson.JsonData(_tail._zeroGravityNodeSpeedMph);
			break;

		case "nodeItemWobble.angle":
			valueData = new LitJson.JsonData(_tail._wobbleAngleDegrees);
			break;

		case "nodeItemWobble.period":
			valueData = new LitJson.JsonData(_tail._wobblePeriod);
			break;

		case "nodeItemWobble.maxNodeSpeed":
			valueData = new LitJson.JsonData(_tail._maxWobbleNodeSpeedMph);
			break;

		case "maxWaves":
			valueData = new LitJson.JsonData(_tail._maxWaves);
			break;

		case "waveSpeed":
			valueData = new LitJson.JsonData(_tail._waveSpeed);
			break;
			
		case "waveDecayRate":
			valueData = new LitJson.JsonData(_tail._waveDecayRate);
			break;

		case "gravity":
			valueData = new LitJson.JsonData(_tail._gravitySize);
			break;

		case "itemEjectLambda":
			valueData = new LitJson.JsonData(_tail._itemEjectLambda);
			break;

		case "collisionSample.impulse":
			valueData = new LitJson.JsonData(_tail._sampleCollisionImpulseSize);
			break;

		case "collisionSample.ejectSize":
			valueData = new LitJson.JsonData(_tail._sampleCollisionEjectSize);
			break;

		default:
			// Nested parameters are read through the tail's own instance; anything else is warned
			// about and yields null.
			if (path._pElements.Count > 0)
			{
				switch (path._pElements[0])
				{
				case "wallCollisionParams":
					if (_tail._wallCollisionParams != null)
					{
						valueData = _tail._wallCollisionParams.GetConfigValue(path.Subpath(1));
					}
					break;

				default:
					Debug.LogWarning(LOG_TAG + "Unexpected tail config data: " + path._pFullPath, this.gameObject);
					break;
				}
			}
			break;
		}

		// Null for an unknown key or a missing nested result.
		return valueData;
	}
}
