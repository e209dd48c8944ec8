/*
 * Models a destructible garden object whose health falls from mowing overlap, collisions or
 * touches, depending on its damage receive type. Every health change is normalised against max
 * health and tested against damage levels sorted by threshold. Crossed levels run effects that
 * toggle objects, swap meshes, play sounds, spawn objects, emit particles or mark points
 * thresholds. Collider callbacks come in through GardenCollider.IOwner and go on to damage, sound,
 * tail collection, dynamics or death. Initialize must run before use, through the managed init
 * target or OnSpawned; it snapshots transform state that Reset and OnDespawn restore.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GardenItem : ActorBaseProject, MirevexEngine.ObjectSpawner.ISpawnObject, SoundEffectAtPos.IPlayer, ManagerPoints.IPointsSource, PickupManager.IPickupDropper, GardenCollider.IOwner
{
	//	types --
	[Serializable]
	public class DamageLevel : IComparable<DamageLevel>
	{
		//	types --
		public enum EffectType
		{
			/// <summary>
			/// An effect of type Null, like any type not handled, falls to the default case in
			/// ProcessDamageLevelEffect and does nothing.
			/// </summary>
			Null,
			Activate,
			Deactivate,
			ChangeMesh,
			ResetHealth,
			PlaySound,
			Points,
			SpawnObject,
			EmitParticles,
			ActivateColliders,
			DeactivateColliders,
		}

		/// <summary>
		/// Each field is read according to _type: _object is an optional target, _mesh and
		/// _animation serve Activate, Deactivate and ChangeMesh, _argument names a sound, spawn
		/// type or particle type, and _argument2 is an optional hex colour for particles.
		/// </summary>
		[Serializable]
		public class Effect
		{
			//	params --
			public EffectType _type;

			public GameObject _object;
			public Mesh _mesh;
			public Animation _animation;
			public string _argument;
			public string _argument2;
		}

		//	params --
		public float _health;
		/// <summary>
		/// _health is a fraction of max health: below 0 it is a threshold on the size of one
		/// change, from 0 up to 1 it fires when health falls past it, and 1 or more fires when
		/// health grows to it.
		/// </summary>
		public Effect[] _effects;
		
		//	IComparable --
		int IComparable<DamageLevel>.CompareTo(DamageLevel other)
		{
			// Negating the comparison sorts levels in descending order, so after SortDamageLevels
			// a set like 1.2, -0.3, 0.5 becomes 1.2, 0.5, -0.3, and ProcessHealthChange visits
			// them in that order.
			return -_health.CompareTo(other._health);
		}
	}

	public enum EDamageReceiveType
	{
		/// <summary>
		/// None and Hedge take no damage from the overlap, touch or collision handlers here, and
		/// InitHealthNow leaves their max health equal to _strength.
		/// </summary>
		None,
		Mowing,
		Collision,
		Touch,
		Hedge,
	}


	//	delegates --
	public delegate void DOnRestoreState(GardenItem item);
	/// <summary>
	/// The collision, overlap and touch events are raised after this item's own damage and sound
	/// handling for the same contact.
	/// </summary>
	public delegate void DOnCollision(GardenItem item, float hitMass, float hitSpeed, Vector2 hitDir, Vector2 hitPos, MirevexPhysics.Collider2d otherCollider);
	public delegate void DOnOverlap(GardenItem item, float dt, MirevexPhysics.Collider2d otherCollider);
	public delegate void DOnTouch(GardenItem item, MirevexPhysics.Collider2d otherCollider);

	//	events --
	public event DOnRestoreState _pOnRestoreStateEvent;
	public event DOnCollision _pOnCollisionEvent;
	public event DOnOverlap _pOnOverlapEvent;
	public event DOnTouch _pOnTouchEvent;

	//	constants --
	private const int DamageTypeTail = 5;
	
	//	params --
	public EDamageReceiveType _damageReceiveType;
	/// <summary>
	/// _strength is the base from which InitHealthNow derives max health, scaled differently per
	/// damage receive type.
	/// </summary>
	public float _strength;
	public DamageLevel[] _damageLevels;
	private float _collisionAudioVolumeMax = 1.0f;
	public string _collisionSfx;
	private AudioSource _collisionAudio;

	/// <summary>
	/// _pointsWorth and _pointsTailBonus are per-life budgets; the two remaining counters are
	/// refilled from them by ResetPoints and drawn down by AwardDamagePoints.
	/// </summary>
	public int _pointsWorth = 1;
	public int _pointsTailBonus = 1;
	private int _pointsRemaining;
	private int _pointsRemainingTailBonus;

	/// <summary>
	/// Null means no Points effect fired during the current hit; otherwise it holds the crossed
	/// level's threshold, which AwardDamagePoints turns into a partial payout.
	/// </summary>
	private float? _currDamagePointsHealth;
	/// <summary>
	/// The damage type comes from the other collider and is compared with DamageTypeTail to decide
	/// whether tail bonus points are paid.
	/// </summary>
	private int _currDamageType;
	private Vector3 _currDamagePos;

	public int _gameCurrencyWorth;
	public int _premiumCurrencyWorth;

	//	cache --
	private MeshFilter _meshFilter;
	private MowerTailItem _tailItem;

	private List<GardenCollider> _colliders;

	private GardenItemDynamics _dynamics;

	public bool _isDying;
	private BlinkDeathEffect _deathEffect;

	/// <summary>
	/// Restore fields stay unused until SetRestoreState first runs, so _RestoreState does nothing
	/// on an item that has never been snapshotted.
	/// </summary>
	private bool _isRestoreStateValid;
	private bool _restoreActive;
	private Transform _restoreParent;
	private Vector3 _restorePos;
	private Quaternion _restoreRot;

	/// <summary>
	/// The target is created in the constructor and routes the init system's initialize and reset
	/// calls to Initialize and Reset.
	/// </summary>
	private MirevexEngine.ManagedInitTarget _managedInitTarget;
	private ManagerPoints.IPointsFX _pointsFX;


	//	IOwner --
	int GardenCollider.IOwner._pColliderCount
	{
		get {
			// A count of 0 is reported until Compose has filled _colliders.
			return _colliders != null ? _colliders.Count : 0;
		}
	}
	GardenCollider GardenCollider.IOwner.GetCollider(int index)
	{
		if (_colliders == null) {
			return null;
		}

		// An out-of-range index yields null instead of throwing.
		if (index < 0 || index >= _colliders.Count) {
			return null;
		}
		return _colliders[index];
	}
	bool GardenCollider.IOwner.OnCollisionDetected(
		MirevexPhysics.Collider2d myCollider, 
		MirevexPhysics.Collider2d otherCollider, 
		MirevexPhysics.Collision2d.Result result)
	{
		// The returned flag tells the caller whether this item's collider is still enabled after
		// the hit was handled.
		return OnCollisionDetected(myCollider, otherCollider, result);
	}
	void GardenCollider.IOwner.OnTriggerOverlapped(MirevexPhysics.Collider2d myTrigger, MirevexPhysics.Collider2d otherCollider, float dt)
	{
		OnOverlap(dt, otherCollider);
	}
	void GardenCollider.IOwner.OnTouched(MirevexPhysics.Collider2d myCollider, MirevexPhysics.Collider2d otherCollider)
	{
		OnTouched(otherCollider);
	}


	//	IPointsSource --
	int ManagerPoints.IPointsSource.GetDamagePoints(bool isFinalPoints, out int damageTypeOut)
	{
		// The damage type recorded by the last TakeDamage is passed out before points are
		// computed, so the tail bonus check in AwardDamagePoints sees the same type.
		damageTypeOut = _currDamageType;
		return AwardDamagePoints(isFinalPoints);
	}
	Vector3 ManagerPoints.IPointsSource._pPosition
	{
		get {
			Vector3 pos = _currDamagePos;
			// The point of the last hit is dropped onto the ground plane so points effects appear
			// at ground height.
			pos.y = GardenInfo.Instance.GroundHeight;
			return pos;
		}
	}
	ManagerPoints.IPointsFX ManagerPoints.IPointsSource._pPointsFX
	{
		get { return _pointsFX; }
		set { _pointsFX = value; }
	}


	//	IPickupDropper --
	GameDefines.EPickupDropperType PickupManager.IPickupDropper._pType
	{
		get { return GameDefines.EPickupDropperType.DESTRUCTIBLE; }
	}
	int PickupManager.IPickupDropper.GetDropCount(GameDefines.EPickupType pickupType)
	{
		switch (pickupType) {
		case GameDefines.EPickupType.GAME_CURRENCY:
			return _gameCurrencyWorth;
		case GameDefines.EPickupType.PREMIUM_CURRENCY:
			return _premiumCurrencyWorth;
		}
		// Pickup types other than the two currencies drop nothing.
		return 0;
	}
	Vector3 PickupManager.IPickupDropper._pSingleDropPoint
	{
		get {
			Vector3 pos = transform.position;
			pos.y = GardenInfo.Instance.GroundHeight;
			return pos;
		}
	}
	MirevexEngine.ObjectSpawner.ISpawnPoints PickupManager.IPickupDropper._pMultiDropPoints
	{
		// No multi-drop points are offered; drops use the single drop point only.
		get { return null; }
	}

	//	ISpawnObject --
	void MirevexEngine.ObjectSpawner.ISpawnObject.OnSpawned()
	{
		// A pooled object that was already initialized takes its current placement as the new
		// restore snapshot and then resets; the first spawn runs the full Initialize, which
		// snapshots as well.
		if (_managedInitTarget._pIsInitialized) {
			SetRestoreState();
			Reset();
		}
		else {
			Initialize();
		}
	}
	void MirevexEngine.ObjectSpawner.ISpawnObject.OnDespawn()
	{
		_RestoreState();
	}
	bool MirevexEngine.ObjectSpawner.ISpawnObject._pIsWantDespawn
	{
		// The spawner is asked to despawn the item once its GameObject is inactive, for example
		// after a Deactivate effect with no target or StartDeath without a death effect.
		get { return !gameObject.activeSelf; }
	}

	//	ISoundEffectAtPosPlayer --
	bool SoundEffectAtPos.IPlayer._pIsWantStop {
		// Collision sounds are never asked to stop early by this item.
		get { return false; }
	}


	//	accessors --
	public EDamageReceiveType _pDamageReceiveType
	{
		get { return _damageReceiveType; }
	}
	public override float _pHealth
	{
		get { return base._pHealth; }
		set {
			// The value is read back after assignment so the comparison uses what the base
			// actually stored; effects run only on a real change.
			float oldHealth = _pHealth;
			base._pHealth = value;
			if (_pHealth != oldHealth) {
				ProcessHealthChange(oldHealth, _pHealth);
			}
		}
	}
	
	public IList<GardenCollider> _pColliders
	{
		get { return _colliders; }
	}

	public bool _pHasDynamics
	{
		get { return _dynamics != null; }
	}
	private bool _pIsDynamicsEnabled
	{
		get { return _dynamics != null && _dynamics.enabled; }
	}

	public bool _pIsDying
	{
		get { return _isDying; }
	}

	//	construction --
	public GardenItem()
	{
		// Initialize and Reset are handed to the managed init system as this item's initialize and
		// reset callbacks.
		_managedInitTarget = new MirevexEngine.ManagedInitTarget(this, null, Initialize, Reset, null);
	}


	//	monobehaviour --
	protected override void Awake()
	{
		base.Awake();
		FindDynamics();
		if (_dynamics != null) {
			// Dynamics begin in the enabled state the component asks for; the death effect stays
			// off until StartDeath.
			_dynamics.enabled = _dynamics.IsStartEnabled;
		}
		_deathEffect = GetComponent<BlinkDeathEffect>();
		if (_deathEffect != null) {
			_deathEffect.enabled = false;
		}
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		_managedInitTarget.OnDestroy();
	}

	private void Compose()
	{
		_meshFilter = GetComponent<MeshFilter>();
		_tailItem = GetComponent<MowerTailItem>();
		_colliders = GardenCollider.FindOwnedColliders(gameObject, true);
	}

	public void Initialize()
	{
		Compose();
		// Child init targets under this object are initialized, with the filter skipping those
		// whose parent script is this item, so this item's own target is not re-entered.
		MirevexEngine.ManagedInitTarget.FindAndInitialize(MirevexEngine.EManagedInitType.FULL, this.gameObject, true, true,
			t => (t._pParentScript != (MonoBehaviour) this));
		// Compose must come first so colliders, mesh filter and tail item exist; SetRestoreState
		// comes last so the snapshot reflects the fully initialized colliders.
		InitColliders();
		InitDynamics();
		InitHealth();
		InitPoints();
		SortDamageLevels();

		SetRestoreState();
		_managedInitTarget._pIsInitialized = true;
	}

	private static Dictionary<string, float> _soundAntiPhase = new Dictionary<string, float>();


	private void InitColliders()
	{
		if (_colliders == null) {
			return;
		}

		//	set colliders to report touches if this is a 'touch' type
		for (int i = 0; i < _colliders.Count; i++) {
			// Only Touch items ask their colliders to report touches, which is what drives
			// OnTouched.
			if (_damageReceiveType == EDamageReceiveType.Touch) {
				_colliders[i]._pIsCheckTouches = true;
			}
		}

		GardenCollider.InitializeColliders(_colliders);
	}

	private void FindDynamics()
	{
		if (_dynamics != null) {
			return;
		}

		_dynamics = GetComponent<GardenItemDynamics>();
	}
	private void InitDynamics()
	{
		FindDynamics();
		if (_dynamics != null) {
			_dynamics.Initialize();
		}
	}

	private void InitHealth()
	{
		// The chained assignment sets max health before health, so both start at _strength until
		// InitHealthNow rescales them.
		_pHealth = _pHealthMax = _strength;

		if (Facades<MowerFacade>.Instance == null) {
			Debug.LogError("[GardenItem] Cannot initialize health correctly because Mower Facade does not exist (yet)", this.gameObject);
			return;
		}

		if (Facades<MowerFacade>.Instance._pIsMowerCreated)
		{
			InitHealthNow();
		}
		else
		{
			// Before the mower exists, health stays at _strength and is rescaled once the
			// mower-created event fires.
			Facades<MowerFacade>.Instance._pOnMowerCreated += () => {
				InitHealthNow();
			};
		}
	}
	private void InitHealthNow()
	{
		if (Facades<MowerFacade>.Instance == null) {
			Debug.LogError("[GardenItem] Cannot initialize health correctly because Mower Facade does not exist (yet)", this.gameObject);
			return;
		}

		switch (_damageReceiveType) {
		case EDamageReceiveType.Mowing:
			// OnOverlap passes dt as the damage amount, so max health here is an amount of overlap
			// time: strength 2, length 1.5 and max speed 3 give 1.0.
			_pHealthMax = _strength * Facades<MowerFacade>.Instance._pMowerLength / Facades<MowerFacade>.Instance._pMowerMaxSpeed;
			break;
		
		case EDamageReceiveType.Collision:
			// OnCollision passes hitMass * hitSpeed as damage, so max health is a momentum:
			// strength 0.5, mass 10 and max speed 4 give 20.
			_pHealthMax = _strength * Facades<MowerFacade>.Instance._pMowerMass * Facades<MowerFacade>.Instance._pMowerMaxSpeed;
			break;
		
		case EDamageReceiveType.Touch:
			// Each touch deals 1.0, so strength 3 gives 2.999 and the third touch leaves health at
			// -0.001, strictly below zero.
			_pHealthMax = _strength - 0.001f;
			break;
		
		default:
			//	keep strength untouched
			break;
		}
		_pHealth = _pHealthMax;
	}

	private void InitPoints()
	{
		ResetPoints();
	}

	private void SortDamageLevels()
	{
		// The array must be non-null; sorting uses DamageLevel's descending comparison.
		System.Array.Sort(_damageLevels);
	}

	private void DebugDumpDamageLevels()
	{
		foreach (var level in _damageLevels) {
			Debug.Log("[GardenItem] damageLevel[" + level._health + "]:", this.gameObject);
			foreach (var effect in level._effects) {
				Debug.Log("[GardenItem] ..effect: " + effect._type.ToString(), this.gameObject);
			}
		}
	}

	private void ProcessHealthChange(float oldHealth, float newHealth)
	{
		// Health is turned into fractions: with max 20, going from 20 to 8 gives old 1.0, new 0.4
		// and delta -0.6.
		oldHealth /= _pHealthMax;
		newHealth /= _pHealthMax;
		float delta = newHealth - oldHealth;

		// In that example a -0.5 level fires because -0.6 < -0.5, a 0.5 level fires because 1.0 >
		// 0.5 >= 0.4, a 0.25 level does not, and a 1.0 growth level does not because health fell.
		foreach (var level in _damageLevels) {
			if (level._health < 0.0f) {
				//	negative health indicates damage; if it's reached or exceeded, run the effects
				if (delta < level._health) {
					ProcessDamageLevel(level);
				}
			}
			else if (level._health < 1.0f) {
				//	mid-health indicates damage; if it's reached or exceeded, run the effects
				if ((oldHealth > level._health) && (level._health >= newHealth)) {
					ProcessDamageLevel(level);
				}
			}
			else if ((oldHealth < level._health) && (level._health <= newHealth)) {
				//	health over 1 indicates growth; if it's reached or exceeded, run the effects
				//	note: this doesn't continue to trigger if health continues to grow
				ProcessDamageLevel(level);
			}
		}
	}
	private void ProcessDamageLevel(DamageLevel level)
	{
		// Effects run in array order, and a ResetHealth effect re-enters ProcessHealthChange
		// through the health setter before later effects run.
		foreach (var effect in level._effects) {
			ProcessDamageLevelEffect(level, effect);
		}
	}
	private void ProcessDamageLevelEffect(DamageLevel level, DamageLevel.Effect effect)
	{
		switch (effect._type) {
		case DamageLevel.EffectType.Activate:
			// Activate targets the given object, mesh or animation; only when none of them applies
			// is the item's own GameObject activated. A mesh needs this item's MeshFilter.
			bool doActivateObject = true;
			if (effect._object != null) {
				effect._object.SetActive(true);
				doActivateObject = false;
			}
			if (effect._mesh != null && _meshFilter != null) {
				_meshFilter.sharedMesh = effect._mesh;
				doActivateObject = false;
			}
			if (effect._animation != null) {
				effect._animation.Play();
				doActivateObject = false;
			}
			if (doActivateObject) {
				this.gameObject.SetActive(true);
			}
			break;

		case DamageLevel.EffectType.Deactivate:
			bool doDeactivateObject = true;
			if (effect._object != null) {
				effect._object.SetActive(false);
				doDeactivateObject = false;
			}
			// The mesh is cleared only if it is the one currently shown, so an unrelated mesh is
			// left in place.
			if (effect._mesh != null && _meshFilter != null && _meshFilter.sharedMesh == effect._mesh) {
				_meshFilter.sharedMesh = null;
				doDeactivateObject = false;
			}
			if (effect._animation != null) {
				effect._animation.Stop();
				doDeactivateObject = false;
			}
			if (doDeactivateObject) {
				this.gameObject.SetActive(false);
			}
			break;

		case DamageLevel.EffectType.ChangeMesh:
			// ChangeMesh writes to the target object's MeshFilter when _object is set, otherwise
			// to this item's, and a null _mesh clears it.
			MeshFilter objectMeshFilter = _meshFilter;
			if (effect._object != null) {
				objectMeshFilter = effect._object.GetComponent<MeshFilter>();
			}
			if (objectMeshFilter != null) {
				objectMeshFilter.sharedMesh = effect._mesh;
			}
			break;

		case DamageLevel.EffectType.ResetHealth:
			// Raising health back to max counts as growth, so levels at 1.0 fire again: from 0.2
			// to 1.0, a 1.0 level passes 0.2 < 1.0 <= 1.0.
			ResetHealth();
			break;

		case DamageLevel.EffectType.PlaySound:
			if (SFXTriggerManager.Instance != null) {
				// The sound plays on the effect's object when one is given, otherwise on this
				// item.
				SFXTriggerManager.Instance.Fire(effect._argument, 
					effect._object != null ? effect._object : this.gameObject);
			}
			break;

		case DamageLevel.EffectType.Points:
			// Only the threshold is recorded here; points are paid later, when ManagerPoints calls
			// GetDamagePoints.
			_currDamagePointsHealth = level._health;
			break;

		case DamageLevel.EffectType.SpawnObject:
			// An unknown spawn type name or a missing spawn facade logs a warning and spawns
			// nothing.
			GameDefines.ESpawnObjectType spawnObjectType = GameDefines.GlobalDefines.GetSpawnObjectTypeFromString(effect._argument);
			if (spawnObjectType != GameDefines.ESpawnObjectType.NULL && Facades<MirevexEngine.ObjectSpawnFacade>.Instance != null) {
				Transform objectTransform = effect._object != null ? effect._object.transform : transform;
				Facades<MirevexEngine.ObjectSpawnFacade>.Instance.Spawn(spawnObjectType, objectTransform.position);
			}
			else {
				Debug.LogWarning("[GardenItem] Can't spawn object type: " + effect._argument, this.gameObject);
			}
			break;

		case DamageLevel.EffectType.EmitParticles:
			GameDefines.EParticlesType particleType = GameDefines.GlobalDefines.GetParticlesTypeFromString(effect._argument);
			Color particleColor = Color.white;
			// The colour defaults to white unless _argument2 holds a hex string.
			if ((effect._argument2 != null) && (effect._argument2.Length > 0)) {
				particleColor = Utils.HexToColor(effect._argument2);
			}
			if (particleType != GameDefines.EParticlesType.NULL && Facades<ParticlesFacade>.Instance != null) {
				Transform objectTransform = effect._object != null ? effect._object.transform : transform;
				Facades<ParticlesFacade>.Instance.Emit(particleType, objectTransform.position, particleColor);
			}
			else {
				Debug.LogWarning("[GardenItem] Can't emit particles type: " + effect._argument, this.gameObject);
			}
			break;

		case DamageLevel.EffectType.ActivateColliders:
			if (_colliders != null) {
				for (int i = 0; i < _colliders.Count; i++) {
					if (_colliders[i] == null) {
						continue;
					}
					// A collider on the item's own object is toggled as a component so the item
					// itself stays active; colliders elsewhere are toggled through their
					// GameObject.
					if (_colliders[i].gameObject == this.gameObject) {
						_colliders[i].enabled = true;
					}
					else {
						_colliders[i].gameObject.SetActive(true);
					}
				}
			}
			break;

		case DamageLevel.EffectType.DeactivateColliders:
			if (_colliders != null) {
				for (int i = 0; i < _colliders.Count; i++) {
					if (_colliders[i] == null) {
						continue;
					}
					if (_colliders[i].gameObject == this.gameObject) {
						_colliders[i].enabled = false;
					}
					else {
						_colliders[i].gameObject.SetActive(false);
					}
				}
			}
			break;

		default:
			break;
		}
	}

	private void OnOverlap(float dt, MirevexPhysics.Collider2d otherCollider)
	{
		// Mowing damage needs remaining health and a positive frame time; the sound gets zero mass
		// and speed with momentum volume off.
		if (_pHealth > 0.0f && dt > 0.0f) {
			if (_damageReceiveType == EDamageReceiveType.Mowing) {
				TakeDamage(dt, transform.position, Vector3.zero, otherCollider);
				DoCollisionSounds(0.0f, 0.0f, transform.position, false);
			}
		}

		if (_pOnOverlapEvent != null) {
			_pOnOverlapEvent(this, dt, otherCollider);
		}
	}
	private void OnTouched(MirevexPhysics.Collider2d otherCollider)
	{
		// Each touch on a Touch item deals exactly 1.0 damage.
		if (_pHealth > 0.0f) {
			if (_damageReceiveType == EDamageReceiveType.Touch) {
				TakeDamage(1.0f, transform.position, Vector3.zero, otherCollider);
			}
		}

		if (_pOnTouchEvent != null) {
			_pOnTouchEvent(this, otherCollider);
		}
	}

	protected override void OnDamage(float amount, Vector3 pos, Vector3 normal, int damagerActorId, int damageType)
	{
		base.OnDamage(amount, pos, normal, damagerActorId, damageType);
		
		// The base damage handling runs first, then the gameplay event is broadcast with the same
		// amount and type.
		GameplayEvents._pGardenItemDamaged.OnEvent(this, amount, damageType);
	}

	protected override void OnDeath()
	{
		base.OnDeath();
		
		GameplayEvents._pGardenItemDestroyed.OnEvent(this);
	}

	/// <summary>
	/// Left empty on purpose: the item is not returned anywhere.
	/// </summary>
	public override void ReturnActor()
	{
		//	nothing to return
	}

	public void TakeDamage(float amount, Vector3 pos, Vector3 normal, MirevexPhysics.Collider2d otherCollider)
	{
		// A global switch in GardenInfo turns off all damage taken through this entry point.
		if (GardenInfo.Instance != null && GardenInfo.Instance._pIsDamageDisabled) {
			return;
		}

		// The hit context is stored before the base call because the health setter can fire a
		// Points effect; clearing the threshold first means only levels crossed by this hit count.
		_currDamageType = GameDefines.DamageTypeUtil.GetDamageTypeFromCollider(otherCollider);
		_currDamagePos = pos;
		_currDamagePointsHealth = null;

		// -1 is passed as the damager actor id.
		TakeDamage(amount, pos, normal, -1, false, _currDamageType);
	}

	private void OnCollision(float hitMass, float hitSpeed, Vector2 hitDir, Vector2 hitPos, MirevexPhysics.Collider2d otherCollider)
	{
		// GardenInfo.Instance is used here without a null check, so it must exist while collisions
		// are processed.
		Vector3 scenePos = GardenInfo.Instance.CollisionToScenePoint(hitPos);
		if (_pHealth > 0.0f && _damageReceiveType == EDamageReceiveType.Collision) {
			Vector3 sceneDir = GardenInfo.Instance.CollisionToSceneDirection(hitDir);
			TakeDamage(hitMass * hitSpeed, scenePos, sceneDir, otherCollider);
		}

		bool doCollisionSound = true;
		bool isMowerBlade = Facades<MowerFacade>.Instance.IsMowerBladeCollider(otherCollider);
		// While damage is disabled, blade hits make no sound; other hits still do.
		if (GardenInfo.Instance._pIsDamageDisabled && isMowerBlade) {
			doCollisionSound = false;
		}

		//	play sound based on momentum
		if (doCollisionSound) {
			float hitMassEff = hitMass;
			// Without dynamics, the mass passed in belongs to the blade, so the mower's mass is
			// used for sound volume instead.
			if (!_pIsDynamicsEnabled && isMowerBlade) {
				//	if this item does not use dynamics, this means the hit mass was the mower blade's rather than its,
				//	so set it to the mower's mass
				hitMassEff = Facades<MowerFacade>.Instance._pMowerMass;
			}
			DoCollisionSounds(hitMassEff, hitSpeed, scenePos);
		}

		if (_pOnCollisionEvent != null) {
			_pOnCollisionEvent(this, hitMass, hitSpeed, hitDir, hitPos, otherCollider);
		}
		
		// Once health is gone, a mower hit tries tail collection first; if that fails and dynamics
		// are not running, the item is launched when it has dynamics and starts dying when it does
		// not.
		if (gameObject.activeInHierarchy && _pHealth <= 0.0f) {
			if (Facades<MowerFacade>.Instance != null &&
				Facades<MowerFacade>.Instance.IsMowerCollider(otherCollider) && _tailItem != null)
			{
				if (!_tailItem._pIsCollected) {
					bool isTailItemCollected = false;
					if (!_tailItem._pWasEjected) {
						// Items that were ejected from the tail, or hit while tail collection is
						// disabled, are never collected again.
						if (Facades<MowerFacade>.Instance._pIsMowerTailItemCollectionEnabled) {
							isTailItemCollected = Facades<MowerFacade>.Instance.CollectTailItem(_tailItem);
						}
					}
					if (isTailItemCollected) {
						DisableAllColliders();
					}
					else if (!_pIsDynamicsEnabled) {
						DisableAllColliders();
						if (_pHasDynamics) {
							// The launch velocity is the hit speed along the hit direction, with
							// no spin.
							StartDynamics2d(hitSpeed * hitDir, 0.0f);
						}
						else {
							StartDeath();
						}
					}
				}
			}
			else if (_pHasDynamics && !_pIsDynamicsEnabled) {
				// A dead item hit by anything other than the mower is knocked away if it has
				// dynamics that are not yet running.
				DisableAllColliders();
				StartDynamics2d(hitSpeed * hitDir, 0.0f);
			}
		}
	}

	public void DoCollisionSounds(float hitMass, float hitSpeed, Vector3 hitPos, bool wantMomentumVolume = true)
	{
		if (_collisionSfx == null) {
			return;
		}
		if (_collisionSfx.Length == 0) {
			return;
		}

		SoundEffectAtPos.Play(this, _collisionSfx, hitPos, (SoundEffectAtPos sfxInst, bool isNewInst) => {
			// A new sound instance starts silent; a running one keeps its current volume whenever
			// the momentum-based value would be lower.
			float volume = isNewInst ? 0.0f : sfxInst._pVolume;
			if (wantMomentumVolume) {
				float maxMomentum = 0.0f;
				if (Facades<MowerFacade>.Instance != null) {
					// Momentum volume is measured against the mower's mass times its base max
					// speed; with no facade the volume is left alone.
					maxMomentum = Facades<MowerFacade>.Instance._pMowerMass * Facades<MowerFacade>.Instance._pMowerMaxSpeedBase;
				}
				if (maxMomentum > 0.0f) {
					float newVolume = MathHelper.Lerp(0.0f, 0.0f, maxMomentum, sfxInst._pVolumeMax, hitMass * hitSpeed);
					if (newVolume < volume) {
						newVolume = volume;
					}
					sfxInst._pVolume = newVolume;
				}
			}
		}, false);
	}


	public bool OnCollisionDetected(MirevexPhysics.Collider2d myCollider, MirevexPhysics.Collider2d otherCollider, MirevexPhysics.Collision2d.Result result)
	{
		// Contacts default to enabled, and the flag changes only after a counted hit.
		bool isEnabled = true;
		float hitMass = 0;
		float hitSpeed = 0;
		float impactMult = 1.0f;

		Vector2 hitDir = Vector2.zero;
		Vector2 hitPos = result._pAveragePosition;
		bool useSpecifiedVelocity = false;
		// The other collider's owner type decides the hit mass and impact multiplier; any other
		// owner leaves mass at 0, so the contact is ignored.
		if (otherCollider.IsOwnerType<MowerDynamics>()) {
			hitMass = otherCollider.OwnerAsType<MowerDynamics>().Mass;
			impactMult = Facades<MowerFacade>.Instance._pMowerImpactMultiplier;
		}
		else if (otherCollider.IsOwnerType<MowerTailNode>()) {
			hitMass = otherCollider.OwnerAsType<MowerTailNode>()._pCollisionMass;
			impactMult = Facades<MowerFacade>.Instance._pTailImpactMultiplier;
		}
		else if (otherCollider.IsOwnerType<MowerBlade>()) {
			MowerBlade blade = otherCollider.OwnerAsType<MowerBlade>();
			hitMass = blade._pCollisionMass;
			impactMult = Facades<MowerFacade>.Instance._pBladeImpactMultiplier;
			//	blade's velocity is not completely reliable because it's attached to the mower, so use its vortex velocity
			Vector2 bladeVelocity = blade.GetVortexVelocity2d(hitPos);
			hitSpeed = bladeVelocity.magnitude;
			hitDir = bladeVelocity.normalized;
			useSpecifiedVelocity = true;
		}
		else if (otherCollider.IsOwnerType<GardenItemDynamics>()) {
			hitMass = otherCollider.OwnerAsType<GardenItemDynamics>().Mass;
		}

		if (hitMass > 0) {
			if (myCollider.IsSolid) {
				if (!useSpecifiedVelocity) {
					// Relative velocity is projected onto the contact normal, and only a positive
					// projection counts as a hit.
					Vector2 hitVel = otherCollider.Velocity - myCollider.Velocity;
					hitSpeed = Vector2.Dot(hitVel, result._normal);
					hitDir = result._normal;
				}
				if (hitSpeed > 0) {
					OnCollision(impactMult * hitMass, hitSpeed, hitDir, hitPos, otherCollider);
					// OnCollision may have disabled colliders, so the owner's enabled state is
					// read again afterwards.
					isEnabled = myCollider.Owner.IsEnabled;
				}
			}
		}
		
		return isEnabled;
	}


	/// <summary>
	/// Left empty: the item does not track a look-at position.
	/// </summary>
	protected override void UpdateLookAtPos()
	{
	}


	private void DisableAllColliders()
	{
		if (_colliders != null) {
			foreach (GardenCollider collider in _colliders) {
				// A collider on the item's own object is switched off alone, so the item stays active.
				if (collider.gameObject == gameObject) {
					collider.enabled = false;
				}
				else {
					collider.gameObject.SetActive(false);
				}
			}
		}
		// Dynamics are switched off with the colliders so a collected or launched item stops
		// taking part in physics.
		if (_dynamics != null) {
			_dynamics.enabled = false;
		}
	}

	public void StartDynamics(Vector3 linVel, Vector3 angVel)
	{
		if (_dynamics != null) {
			_dynamics.Velocity = linVel;
			_dynamics.AngularVelocity = angVel;
			_dynamics.enabled = true;
		}
	}

	public void StartDynamics2d(Vector2 linVel, float rotSpeed)
	{
		if (GardenInfo.Instance != null) {
			// Does nothing when GardenInfo is missing, since 2D vectors cannot be converted to
			// scene space without it.
			StartDynamics(GardenInfo.Instance.CollisionToSceneDirection(linVel),
        		GardenInfo.Instance.CollisionToSceneEulerAngles(rotSpeed));
		}
	}

	public void Reset()
	{
		// Placement and active state are restored first, then health, which may fire growth
		// effects, then points, then the dying state is cleared.
		_RestoreState();
		ResetHealth();
		ResetPoints();
		
		_isDying = false;
		if (_deathEffect != null) {
			_deathEffect.enabled = false;			//	blinking effect
		}
	}

	private void ResetHealth()
	{
		_pHealth = _pHealthMax;
	}
	private void ResetPoints()
	{
		_pointsRemaining = _pointsWorth;
		_pointsRemainingTailBonus = _pointsTailBonus;
	}

	private int AwardDamagePoints(bool isDeath)
	{
		int damagePoints = 0;
		int damageTailPoints = 0;

		//	if at death, award whatever needs to be awarded
		if (isDeath) {
			// At death the whole remaining balance is paid out, plus the remaining tail bonus only
			// for tail damage.
			damagePoints = _pointsRemaining;
			if (_currDamageType == DamageTypeTail) {
				damageTailPoints = _pointsRemainingTailBonus;
			}
		}
		else {
			//	if using health triggers, compute how much to award based on health
			if (_currDamagePointsHealth != null) {
				// Worth 10, remaining 10, threshold 0.5 pays 10 - 5 = 5; a later 0.25 pays 5 - 2 =
				// 3 (2.5 truncates to 2); death pays the last 2, 10 in all.
				damagePoints = _pointsRemaining - (int)(_currDamagePointsHealth.Value * _pointsWorth);
				if (damagePoints < 0) {
					Debug.LogWarning("[GardenItem] Already awarded more points than expected!", this.gameObject);
					damagePoints = 0;
				}
				if (_currDamageType == DamageTypeTail) {
					damageTailPoints = _pointsRemainingTailBonus - (int)(_currDamagePointsHealth.Value * _pointsTailBonus);
					if (damageTailPoints < 0) {
						Debug.LogWarning("[GardenItem] Already awarded more tail points than expected!", this.gameObject);
						damageTailPoints = 0;
					}
				}
			}
		}

		//	update the remaining point amounts
		_pointsRemaining -= damagePoints;
		_pointsRemainingTailBonus -= damageTailPoints;

		//	return the points we're awarding
		return damagePoints + damageTailPoints;
	}

	public void StartDeath()
	{
		// With a death effect the item blinks, stops dynamics and is marked dying; without one it
		// is deactivated at once, which makes the spawner want to despawn it.
		if (!_isDying) {
			if (_deathEffect != null) {
				//	fire-and-forget it this time, since these little things are never going to be exported until the end of the mission
				if (!_deathEffect.enabled) {
					_deathEffect.enabled = true;
				}
				if (_dynamics != null) {
					_dynamics.enabled = false;
				}
				_isDying = true;
			}
			else {
				gameObject.SetActive(false);
			}
		}
	}

	private void SetRestoreState()
	{
		// The snapshot covers active state, parent, world position, rotation and each collider's
		// own restore state.
		_isRestoreStateValid = true;
		_restoreActive = gameObject.activeSelf;
		_restoreParent = transform.parent;
		_restorePos = transform.position;
		_restoreRot = transform.rotation;
		if (_colliders != null) {
			foreach (GardenCollider collider in _colliders) {
				collider.SetRestoreState();
			}
		}
	}
	private void _RestoreState()
	{
		// Restoring runs only after a snapshot exists; the transform, active state, colliders,
		// dynamics and tail item are restored before listeners are notified.
		if (_isRestoreStateValid) {
			transform.parent = _restoreParent;
			transform.position = _restorePos;
			transform.rotation = _restoreRot;
			gameObject.SetActive(_restoreActive);
			if (_colliders != null) {
				foreach (GardenCollider collider in _colliders) {
					collider.RestoreState();
				}
			}
			if (_dynamics != null) {
				_dynamics.OnRestoreState();
			}
			if (_tailItem != null) {
				_tailItem.OnRestoreState();
			}

			if (_pOnRestoreStateEvent != null) {
				_pOnRestoreStateEvent(this);
			}
		}
	}
}
