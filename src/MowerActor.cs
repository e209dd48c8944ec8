using UnityEngine;

/// <summary>
/// The mower as an actor (on the base prefab): health, shields and impact multipliers, and the
/// pickup collection and magnet state that boosts switch on.
/// </summary>
public class MowerActor : ActorBaseProject
{
	public float _collectionRadius;

	private float _mowerShieldLevel = 1f;
	private float _mowerImpactMultiplier = 1f;
	private float _tailShieldLevel = 1f;
	private float _tailImpactMultiplier = 1f;
	private float _bladeImpactMultiplier = 1f;
	private float _magnetRadius;
	private float _magnetForce;
	private bool _isGameplayActive;
	private MowerDynamics _dynamics;

	public float _pHealthNormalised
	{
		get { return _pHealth / _pHealthMax; }
	}

	/// <summary>
	/// Multiplies the damage the mower takes from hits.
	/// </summary>
	public float _pMowerShieldLevel
	{
		get { return _mowerShieldLevel; }
		set { _mowerShieldLevel = value; }
	}

	public float _pMowerImpactMultiplier
	{
		get { return _mowerImpactMultiplier; }
		set { _mowerImpactMultiplier = value; }
	}

	/// <summary>
	/// Multiplies the tail's collision impulses (ApplyTailShields).
	/// </summary>
	public float _pTailShieldLevel
	{
		get { return _tailShieldLevel; }
		set { _tailShieldLevel = value; }
	}

	public float _pTailImpactMultiplier
	{
		get { return _tailImpactMultiplier; }
		set { _tailImpactMultiplier = value; }
	}

	public float _pBladeImpactMultiplier
	{
		get { return _bladeImpactMultiplier; }
		set { _bladeImpactMultiplier = value; }
	}

	/// <summary>
	/// Pickups are collected only while gameplay is active.
	/// </summary>
	public bool _pIsCollecting
	{
		get { return _isGameplayActive; }
	}

	public float _pCollectionRadius
	{
		get { return _collectionRadius; }
		set { _collectionRadius = value; }
	}

	/// <summary>
	/// Pickups are pulled (into the vortex, and by the magnet) only while gameplay is active.
	/// </summary>
	public bool _pIsAttracting
	{
		get { return _isGameplayActive; }
	}

	/// <summary>
	/// The magnet's reach: nothing is pulled from outside the vortex without a magnet.
	/// </summary>
	public float _pAttractionRadius
	{
		get { return _magnetRadius; }
	}

	public float _pAttractionForce
	{
		get { return _magnetForce; }
	}

	public float _pMagnetRadius
	{
		get { return _magnetRadius; }
		set { _magnetRadius = value; }
	}

	public float _pMagnetForce
	{
		get { return _magnetForce; }
		set { _magnetForce = value; }
	}

	protected override void Awake()
	{
		base.Awake();
		_dynamics = GetComponent<MowerDynamics>();
	}

	private void Start()
	{
		Reset();
	}

	/// <summary>
	/// Full health: the current mission's start health, or the prefab's without a mission.
	/// </summary>
	public void Reset()
	{
		if (MissionManager._pInstance != null && MissionManager._pInstance._pCurrentSession != null)
		{
			_pHealthMax = MissionManager._pInstance._pCurrentSession._pMissionDef._pStartHealth;
		}
		_pHealth = _pHealthMax;
	}

	/// <summary>
	/// The player drives, and pickups are collected and pulled, only while gameplay is active.
	/// </summary>
	public void OnSetGameplayActive(bool isActive)
	{
		_isGameplayActive = isActive;
		_dynamics._pIsInputEnabled = isActive;
	}

	/// <summary>
	/// Called after the mower config has been pushed to the mower's parts. Nothing of the actor
	/// comes from the config.
	/// </summary>
	public void OnMowerConfigured()
	{
	}

	/// <summary>
	/// Returns what is left of a tail collision impulse after the tail shields.
	/// </summary>
	public float ApplyTailShields(float impulse)
	{
		return impulse * _tailShieldLevel;
	}

	/// <summary>
	/// The mower is the facade's own; there is nothing to give back.
	/// </summary>
	public override void ReturnActor()
	{
	}

	protected override void UpdateLookAtPos()
	{
	}
}
