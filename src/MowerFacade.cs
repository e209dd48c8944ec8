/*
 * Keeps one persistent mower facade. It holds a MowerConfig loaded from JSON default data, creates
 * the mower from three Resources prefabs (base, body and camera) while any counted request is
 * open, and destroys it once every request is released. It also forwards getters and setters to
 * the behaviours found on those prefabs. Update drives creation and destruction only after
 * Initialize has loaded the schema and the default config, whether Initialize ran from Start or
 * from the initialisation system. Each creation, and each change to player level data, pushes the
 * config back into the behaviours and then scales them by the level's attribute scale. Scripts
 * that hold mower behaviours must report destroyed objects through OnGameObjectDestroyed so the
 * cached references are dropped.
 */
using System;
using System.Collections.Generic;
using MirevexPhysics;
using LitJson;
using UnityEngine;

/// <summary>
/// Scene object responsible for defining the interface to the Mower
/// </summary>
public class MowerFacade : InitialisationObject,
	ILocationHandler
{
	// Constants
	//
	private const string LOG_TAG = "[MowerFacade] ";

	// Static data
	//
	private static int? _mowerLayer;

	/// <summary>
	/// Looks the layer up once and caches it in the nullable field. LayerMask.NameToLayer returns
	/// -1 when no layer has that name, and that -1 is cached too.
	/// </summary>
	static public int _pMowerLayer {
		get {
			if(_mowerLayer.HasValue == false) {
				_mowerLayer = LayerMask.NameToLayer("Mower");
			}
			return _mowerLayer.Value;
		}
	}

	private static int? _bladeLayer;

	/// <summary>
	/// Same lazy cache as _pMowerLayer, but for the layer named "Vortex".
	/// </summary>
	static public int _pBladeLayer {
		get {
			if(_bladeLayer.HasValue == false) {
				_bladeLayer = LayerMask.NameToLayer("Vortex");
			}
			return _bladeLayer.Value;
		}
	}

	/// <summary>
	/// Static, and null means no override. When set, _pPlayerLevel returns it instead of the
	/// progression level until it is set back to null.
	/// </summary>
	private static int? _playerLevelOverride = null;

	// Public inspector properties
	//
	public string _mowerBasePrefab;
	/// <summary>
	/// These and _mowerBasePrefab are Resources paths loaded in CreateMower. A null or empty path
	/// makes creation log an error and stop at that step.
	/// </summary>
	public string _mowerBodyPrefab;
	public string _mowerCameraPrefab;
	/// <summary>
	/// Both are read once in Initialize. The schema's name and parsed text go to the MowerConfig,
	/// and the default config text is parsed into _defaultMowerConfigData.
	/// </summary>
	public TextAsset _mowerConfigSchema;
	public TextAsset _defaultMowerConfig;

	// Private data
	//
	private Vector3 _mowerInitPos;
	/// <summary>
	/// Set through _pMowerInitPos and _pMowerInitRot before creation. The base and body are spawned
	/// at this pose, while the camera uses its prefab's own pose.
	/// </summary>
	private Quaternion _mowerInitRot;
	/// <summary>
	/// The three spawned roots. _pIsMowerCreated is true while any of them is non-null, and
	/// OnGameObjectDestroyed clears each one together with the components cached from it.
	/// </summary>
	private GameObject _mowerBaseGobj;
	private GameObject _mowerBodyGobj;
	private GameObject _mowerCameraGobj;
	private MowerRimFX _mowerRimFX;
	private MowerConfig _mowerConfig;
	/// <summary>
	/// Components cached from the base object by CreateMower. The properties below return a
	/// fallback value whenever the component they use is null.
	/// </summary>
	private MowerActor _mowerActor;
	private MowerDynamics _mowerDynamics;
	private MowerTail _mowerTail;
	private MowerBlade _mowerBlade;
	private MowerSounds _mowerSounds;
	private MowerBodyShake _bodyShake;
	private SpringAttach _bodySpring;
	private MowerCamera _mowerCamera;
	/// <summary>
	/// Holds the MaxSpeed from the last OnMowerConfigured call. Later changes to the dynamics'
	/// MaxSpeed don't reach it until the next configuration.
	/// </summary>
	private float _mowerMaxSpeedBase;
	private bool _isInitialized;
	/// <summary>
	/// Open request IDs; the mower is kept while this list is non-empty. IDs come from
	/// _nextMowerRequestId, which only counts up, so a released ID is not handed out again.
	/// </summary>
	private List<int> _mowerRequests;
	private int _nextMowerRequestId;
	/// <summary>
	/// One-shot listeners, invoked and cleared near the end of CreateMower.
	/// </summary>
	private Action _onMowerCreated;
	/// <summary>
	/// Parsed default config, read back into _mowerConfig by every CreateMower so each new mower
	/// starts from the default data.
	/// </summary>
	private JsonData _defaultMowerConfigData;

	// Public properties
	//
	public event Action _pOnMowerCreated {
		// Explicit add and remove forward to the private delegate, which lets CreateMower drop
		// every subscriber at once by nulling the field.
		add {
			_onMowerCreated += value;
		}
		remove {
			_onMowerCreated -= value;
		}
	}

	public MowerConfig _pMowerConfig {
		get {
			return _mowerConfig;
		}
	}

	public Vector3 _pMowerInitPos {
		set {
			_mowerInitPos = value;
		}
	}

	public Quaternion _pMowerInitRot {
		set {
			_mowerInitRot = value;
		}
	}

	/// <summary>
	/// Write-only. Hands the transform to the dynamics, then snaps the camera to its target; each
	/// step is skipped when its component is missing or destroyed.
	/// </summary>
	public Transform _pMowerTransform {
		set {
			if(_mowerDynamics)
				_mowerDynamics.SetTransform(value);

			if(_mowerCamera)
				_mowerCamera.SnapToTarget();
		}
	}

	/// <summary>
	/// Post-increment: returns the current counter and then advances it, so the first request gets
	/// 0 and the next gets 1.
	/// </summary>
	private int _pNewMowerRequestId {
		get {
			return _nextMowerRequestId++;
		}
	}

	private bool _pIsMowerRequested {
		get {
			return _mowerRequests != null && _mowerRequests.Count > 0;
		}
	}

	/// <summary>
	/// Uses Unity's overloaded null check, so a root already destroyed counts as absent even if
	/// OnGameObjectDestroyed hasn't cleared the field.
	/// </summary>
	public bool _pIsMowerCreated {
		get {
			return _mowerBaseGobj != null ||
				   _mowerBodyGobj != null ||
				   _mowerCameraGobj != null;
		}
	}

	public Vector3 _pMowerPosition {
		get {
			if(_mowerDynamics == null)
				return Vector3.zero;

			return _mowerDynamics._pPosition;
		}
		set {
			if(_mowerDynamics != null)
				_mowerDynamics.SetPosition(value);
		}
	}

	public Vector3 _pMowerRight {
		get {
			if(_mowerDynamics == null)
				return Vector3.zero;

			return _mowerDynamics.transform.right;
		}
	}

	public Vector3 _pMowerForward {
		get {
			if(_mowerDynamics == null)
				return Vector3.zero;

			return _mowerDynamics.transform.forward;
		}
	}

	public Quaternion _pMowerRotation {
		get {
			if(_mowerDynamics == null)
				return Quaternion.identity;

			return _mowerDynamics.transform.rotation;
		}
		set {
			if(_mowerDynamics != null)
				_mowerDynamics.SetRotation(value);
		}
	}

	public MirevexPhysics.RigidBody3d _pMowerRigidBody3d {
		get {
			if(_mowerDynamics == null)
				return null;

			return _mowerDynamics._pRigidBody3d;
		}
	}

	public Vector3 _pMowerVelocity {
		get {
			if(_mowerDynamics == null)
				return Vector3.zero;

			return _mowerDynamics._pVelocity;
		}
	}

	public float _pMowerFlatSpeed {
		get {
			if(_mowerDynamics == null)
				return 0f;

			return _mowerDynamics._pFlatSpeed;
		}
	}

	public float _pMowerGroundHeight {
		get {
			if(_mowerDynamics == null)
				return 0f;

			return _mowerDynamics._pGroundHeight;
		}
	}

	/// <summary>
	/// Without dynamics this is a horizontal plane through the origin with its normal pointing up.
	/// </summary>
	public Plane _pMowerGroundPlane {
		get {
			if(_mowerDynamics == null)
				return new Plane(Vector3.up, 0f);

			return _mowerDynamics._pGroundPlane;
		}
	}

	public GardenMaterialId _pMowerGroundMaterial {
		get {
			if(_mowerDynamics == null)
				return GardenMaterialId.Null;

			return _mowerDynamics._pGroundMaterial;
		}
	}

	public float _pMowerMass {
		get {
			if(_mowerDynamics == null)
				return 0f;

			return _mowerDynamics.Mass;
		}
	}

	public float _pMowerLength {
		get {
			if(_mowerDynamics == null)
				return 0f;

			return _mowerDynamics.Length;
		}
	}

	public float _pMowerMaxSpeed {
		get {
			if(_mowerDynamics == null)
				return 0f;

			return _mowerDynamics.MaxSpeed;
		}
	}

	public float _pMowerMaxSpeedBase {
		get {
			return _mowerMaxSpeedBase;
		}
	}

	public bool _pMowerIsTryingToGoForward {
		get {
			if(_mowerDynamics == null)
				return false;

			return _mowerDynamics._pIsTryingToGoForward;
		}
	}

	public bool _pMowerIsTryingToReverse {
		get {
			if(_mowerDynamics == null)
				return false;

			return _mowerDynamics._pIsTryingToReverse;
		}
	}

	public float _pMowerSteering {
		get {
			if(_mowerDynamics == null)
				return 0f;

			return _mowerDynamics._pSteeringValue;
		}
	}

	public float _pCollisionRadius {
		get {
			if(_mowerDynamics == null)
				return 0f;

			return _mowerDynamics._pColliderRadius;
		}
	}

	/// <summary>
	/// Reads the same blade radius that _pVortexRadius reads and writes.
	/// </summary>
	public float _pMowingRadius {
		get {
			if(_mowerBlade == null)
				return 0f;

			return _mowerBlade._pCollisionRadius;
		}
	}

	/// <summary>
	/// The setter is how ConfigureMowerForPlayerLevel applies the level's vortex radius after the
	/// config push.
	/// </summary>
	public float _pVortexRadius {
		get {
			if(_mowerBlade == null)
				return 0f;

			return _mowerBlade._pCollisionRadius;
		}
		set {
			if(_mowerBlade == null)
				return;

			_mowerBlade._pCollisionRadius = value;
		}
	}

	public float _pVortexSpeedRadial {
		get {
			if(_mowerBlade == null)
				return 0f;

			return _mowerBlade._pCollisionSpeedRadial;
		}
	}

	public float _pVortexSpeedTangent {
		get {
			if(_mowerBlade == null)
				return 0f;

			return _mowerBlade._pCollisionSpeedTangent;
		}
	}

	public float _pMowerHealth {
		get {
			if(_mowerActor == null)
				return 0f;

			return _mowerActor._pHealth;
		}
		set {
			if(_mowerActor != null)
				_mowerActor._pHealth = value;
		}
	}

	public float _pMowerHealthNormalized {
		get {
			if(_mowerActor == null)
				return 0f;

			return _mowerActor._pHealthNormalised;
		}
	}

	public float _pMowerHealthMax {
		get {
			if(_mowerActor == null)
				return 0f;

			return _mowerActor._pHealthMax;
		}
		set {
			if(_mowerActor != null)
				_mowerActor._pHealthMax = value;
		}
	}

	/// <summary>
	/// Shield levels and impact multipliers fall back to 1 rather than 0 when there is no actor.
	/// </summary>
	public float _pMowerShieldLevel {
		get {
			if(_mowerActor == null)
				return 1f;

			return _mowerActor._pMowerShieldLevel;
		}
		set {
			if(_mowerActor != null)
				_mowerActor._pMowerShieldLevel = value;
		}
	}

	public float _pMowerImpactMultiplier {
		get {
			if(_mowerActor == null)
				return 1f;

			return _mowerActor._pMowerImpactMultiplier;
		}
		set {
			if(_mowerActor != null)
				_mowerActor._pMowerImpactMultiplier = value;
		}
	}

	/// <summary>
	/// Doesn't read the actor, so it can be queried before the mower exists. It returns the current
	/// level's attribute scale, or 1 when the levels manager or that level's data is missing.
	/// </summary>
	public float _pMowerImpactMultiplierForPlayerLevel {
		get {
			return GetImpactMultiplierForPlayerLevel(_pPlayerLevel);
		}
	}

	public bool _pIsMowerTailItemCollectionEnabled {
		get {
			if(_mowerTail == null)
				return false;

			return _mowerTail.IsItemCollectionEnabled;
		}
		set {
			if(_mowerTail != null)
				_mowerTail.IsItemCollectionEnabled = value;
		}
	}

	public bool _pIsTailEjectionEnabled {
		get {
			if(_mowerTail == null)
				return false;

			return _mowerTail._pIsItemEjectionEnabled;
		}
		set {
			if(_mowerTail != null)
				_mowerTail._pIsItemEjectionEnabled = value;
		}
	}

	public bool _pIsMowerAutoDriveEnabled {
		get {
			if(_mowerDynamics == null)
				return false;

			return _mowerDynamics.IsAutoDriveEnabled;
		}
		set {
			if(_mowerDynamics != null)
				_mowerDynamics.IsAutoDriveEnabled = value;
		}
	}

	/// <summary>
	/// Reads and writes a static on MowerDynamics. The setting therefore works with no mower and
	/// carries over to mowers created later.
	/// </summary>
	public bool _pIsMowerFlickEnabled {
		get {
			return MowerDynamics._pIsFlickEnabled;
		}
		set {
			MowerDynamics._pIsFlickEnabled = value;
		}
	}

	/// <summary>
	/// Also a static, on MowerBodyShake, so it likewise outlives any single mower.
	/// </summary>
	public bool _pIsMowerShaking {
		get {
			return MowerBodyShake._pIsShakeEnabled;
		}
		set {
			MowerBodyShake._pIsShakeEnabled = value;
		}
	}

	public bool _pIsMowerHandbrakeForcedOn {
		get {
			if(_mowerDynamics == null)
				return false;

			return _mowerDynamics._pIsForceHandbrake;
		}
		set {
			if(_mowerDynamics != null)
				_mowerDynamics._pIsForceHandbrake = value;
		}
	}

	public float _pTailShieldLevel {
		get {
			if(_mowerActor == null)
				return 1f;

			return _mowerActor._pTailShieldLevel;
		}
		set {
			if(_mowerActor != null)
				_mowerActor._pTailShieldLevel = value;
		}
	}

	public float _pTailImpactMultiplier {
		get {
			if(_mowerActor == null)
				return 1f;

			return _mowerActor._pTailImpactMultiplier;
		}
		set {
			if(_mowerActor != null)
				_mowerActor._pTailImpactMultiplier = value;
		}
	}

	/// <summary>
	/// Same value as _pMowerImpactMultiplierForPlayerLevel; all three level multipliers use the one
	/// attribute scale.
	/// </summary>
	public float _pTailImpactMultiplierForPlayerLevel {
		get {
			return GetImpactMultiplierForPlayerLevel(_pPlayerLevel);
		}
	}

	public float _pBladeImpactMultiplier {
		get {
			if(_mowerActor == null)
				return 1f;

			return _mowerActor._pBladeImpactMultiplier;
		}
		set {
			if(_mowerActor != null)
				_mowerActor._pBladeImpactMultiplier = value;
		}
	}

	public float _pBladeImpactMultiplierForPlayerLevel {
		get {
			return GetImpactMultiplierForPlayerLevel(_pPlayerLevel);
		}
	}

	public bool _pIsCollecting {
		get {
			if(_mowerActor == null)
				return false;

			return _mowerActor._pIsCollecting;
		}
	}

	public float _pCollectionRadius {
		get {
			if(_mowerActor == null)
				return 0f;

			return _mowerActor._pCollectionRadius;
		}
		set {
			if(_mowerActor != null)
				_mowerActor._pCollectionRadius = value;
		}
	}

	public bool _pIsAttracting {
		get {
			if(_mowerActor == null)
				return false;

			return _mowerActor._pIsAttracting;
		}
	}

	public float _pAttractionRadius {
		get {
			if(_mowerActor == null)
				return 0f;

			return _mowerActor._pAttractionRadius;
		}
	}

	public float _pAttractionForce {
		get {
			if(_mowerActor == null)
				return 0f;

			return _mowerActor._pAttractionForce;
		}
	}

	public float _pMagnetRadius {
		get {
			if(_mowerActor == null)
				return 0f;

			return _mowerActor._pMagnetRadius;
		}
		set {
			if(_mowerActor != null)
				_mowerActor._pMagnetRadius = value;
		}
	}

	public float _pMagnetForce {
		get {
			if(_mowerActor == null)
				return 0f;

			return _mowerActor._pMagnetForce;
		}
		set {
			if(_mowerActor != null)
				_mowerActor._pMagnetForce = value;
		}
	}

	public float _pTailContainerSize {
		get {
			if(_mowerTail == null)
				return 0f;

			return _mowerTail._pItemContainerSize;
		}
		set {
			if(_mowerTail != null)
				_mowerTail._pItemContainerSize = value;
		}
	}

	public float _pTailHalflife {
		get {
			if(_mowerTail == null)
				return 0f;

			return _mowerTail._pItemHalflife;
		}
		set {
			if(_mowerTail != null)
				_mowerTail._pItemHalflife = value;
		}
	}

	/// <summary>
	/// Looked up lazily on the body and then cached. It stays null until a body exists and has the
	/// component.
	/// </summary>
	public MowerRimFX _pRimFX {
		get {
			if(_mowerRimFX == null && _pMowerBody != null)
				_mowerRimFX = _pMowerBody.GetComponent<MowerRimFX>();

			return _mowerRimFX;
		}
	}

	public Vector3 _pCameraPosition {
		get {
			if(_mowerCamera == null)
				return Vector3.zero;

			return _mowerCamera.transform.position;
		}
	}

	public Camera _pUnityCamera {
		get {
			if(_mowerCamera == null)
				return null;

			return _mowerCamera.UnityCamera;
		}
	}

	public int? _pPlayerLevelOverride {
		set {
			_playerLevelOverride = value;
		}
	}

	// Public properties (convenience - readonly)
	public GameObject _pMowerBody {
		get {
			return _mowerBodyGobj;
		}
	}

	/// <summary>
	/// Priority order is the static override, then the progression facade's level, then 0.
	/// </summary>
	private int _pPlayerLevel {
		get {
			if(_playerLevelOverride.HasValue)
				return _playerLevelOverride.Value;

			if(playerProgressionFacade.Instance != null)
				return playerProgressionFacade.Instance._pPlayerLevel;

			return 0;
		}
	}

	/// <summary>
	/// Debug method to create instance
	/// </summary>
	public static void DebugCreateInstance()
	{
		// Loads a prefab named MowerFacade from Resources. The instance's Awake registers it only
		// if no facade exists yet.
		UnityEngine.Object debugInstance = GameObject.Instantiate(Resources.Load("MowerFacade"));
		Debug.LogWarning(LOG_TAG + "Created MowerFacade debug instance", debugInstance);
	}

	/// <summary>
	/// Unity MonoBehaviour method
	/// Called by Unity on first instantiation
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// Only one facade is kept. A second copy destroys its own game object before registering
		// or adding a config.
		if(Facades<MowerFacade>.Instance != null) {
			Debug.LogWarning(LOG_TAG + "Mower facade already exists, this instance will be destroyed");
			Destroy(gameObject);
			return;
		}

		// Survives scene loads, so the config, request list and listeners outlive scene changes.
		GameObject.DontDestroyOnLoad(gameObject);
		Facades<MowerFacade>.Register(this);

		// The config sits on the facade object, not on the mower. It therefore survives
		// DestroyMower and serves the config fallbacks when no mower exists.
		_mowerConfig = gameObject.AddComponent<MowerConfig>();
		_mowerRequests = new List<int>();
		_nextMowerRequestId = 0;
	}

	/// <summary>
	/// Unity MonoBehaviour method
	/// Called by Unity before first update
	/// </summary>
	private void Start()
	{
		// Self-initialises only when there is no initialisation system; otherwise it waits for
		// startInitialising.
		if(InitialisationFacade._pExists == false) {
			Initialize();
		}
	}

	/// <summary>
	/// Unity MonoBehaviour method
	/// Called by Unity every frame
	/// </summary>
	private void Update()
	{
		// Creation and destruction are held back until the default config has been loaded.
		if(_isInitialized) {
			CheckCreateDestroyMower();
		}
	}

	public override void startInitialising()
	{
		_currentState = InitialisationState.INITIALISING;
		// Initialize completes synchronously, so the next updateInitialisation poll reports
		// FINISHED.
		Initialize();
	}

	public override InitialisationState updateInitialisation()
	{
		if(_isInitialized)
			_currentState = InitialisationState.FINISHED;

		return _currentState;
	}

	/// <summary>
	/// Request the mower, with a new request ID
	/// </summary>
	public void RequestMower(ref int? mowerRequestId)
	{
		// The caller passes its own nullable field, which must be null and receives the new ID on
		// success. Example: two callers receive 0 and 1, and the mower is created on the next
		// Update. It survives the first ReleaseMower and is destroyed on the Update after the
		// second.
		if(mowerRequestId != null) {
			Debug.LogError(LOG_TAG + "Failed: request ID already set", gameObject);
			return;
		}

		if(_mowerRequests == null) {
			Debug.LogError(LOG_TAG + "Failed: no request list", gameObject);
			return;
		}

		mowerRequestId = _pNewMowerRequestId;
		_mowerRequests.Add(mowerRequestId.Value);
	}

	/// <summary>
	/// Release the mower from the specified request
	/// </summary>
	public void ReleaseMower(ref int? mowerRequestId)
	{
		// The caller's ID is cleared only after it is found and removed, so on any failure the
		// caller's field is left unchanged.
		if(mowerRequestId == null) {
			Debug.LogError(LOG_TAG + "Failed: request ID not set", gameObject);
			return;
		}

		if(_mowerRequests == null) {
			Debug.LogError(LOG_TAG + "Failed: no request list", gameObject);
			return;
		}

		if(_mowerRequests.Contains(mowerRequestId.Value) == false) {
			Debug.LogError(LOG_TAG + "Failed: request ID not in request list", gameObject);
			return;
		}

		_mowerRequests.Remove(mowerRequestId.Value);
		mowerRequestId = null;
	}

	/// <summary>
	/// Resets any mod state that should be refreshed every time a new game is played
	/// </summary>
	public void ResetMower()
	{
		// The three resets are independent; any missing component is skipped.
		if(_mowerDynamics != null) {
			_mowerDynamics.Reset();
		}

		if(_mowerTail != null) {
			_mowerTail.Reset();
		}

		if(_mowerActor != null) {
			_mowerActor.Reset();
		}
	}

	/// <summary>
	/// Called when the gameplay active state changes
	/// </summary>
	public void OnSetGameplayActive(bool isActive)
	{
		if(_mowerActor != null) {
			_mowerActor.OnSetGameplayActive(isActive);
		}
	}

	/// <summary>
	/// Make the camera shake
	/// </summary>
	public void ShakeCamera(float duration)
	{
		// Forwards without a null check, so a mower camera must exist when this is called.
		_mowerCamera.ShakeCamera(duration);
	}

	/// <summary>
	/// Try to add an item to the tail.
	/// Returns true if item successfully added
	/// </summary>
	public bool CollectTailItem(MowerTailItem item)
	{
		// Short-circuits to false when there is no tail, without calling AddItem.
		return _mowerTail != null && _mowerTail.AddItem(item);
	}

	/// <summary>
	/// Fill the tail with new tail items, at available positions
	/// </summary>
	public void FillTail()
	{
		if(_mowerTail != null)
			_mowerTail.FillTail();
	}

	/// <summary>
	/// Get mower performance parameters
	/// </summary>
	public void GetMowerPerformance(out float topSpeedMph, out float accelSampleSpeedMph, out float accelSampleTime)
	{
		// Prefers live dynamics values, which may include level scaling, and falls back to the
		// unscaled config. The last resort gives zero speeds with a sample time of 1. Index 0 of
		// each sample array is a speed; index 1 is a time here and a radius in the handling
		// sample.
		if(_mowerDynamics != null) {
			topSpeedMph = _mowerDynamics._maxSpeedMph;
			accelSampleSpeedMph = _mowerDynamics._accelFromStopSpeedTimeSample[0];
			accelSampleTime = _mowerDynamics._accelFromStopSpeedTimeSample[1];
		}
		else if(_mowerConfig != null) {
			topSpeedMph = _mowerConfig._dynamics._maxSpeedMph;
			accelSampleSpeedMph = _mowerConfig._dynamics._accelFromStopSpeedTimeSample[0];
			accelSampleTime = _mowerConfig._dynamics._accelFromStopSpeedTimeSample[1];
		}
		else {
			Debug.LogError(LOG_TAG + "No MowerDynamics instance", gameObject);
			topSpeedMph = 0f;
			accelSampleSpeedMph = 0f;
			accelSampleTime = 1f;
		}
	}

	/// <summary>
	/// Get mower performance parameters, for specific level
	/// </summary>
	public void GetMowerPerformanceForPlayerLevel(out float topSpeedMph, out float accelSampleSpeedMph, out float accelSampleTime)
	{
		// Calls the private overload with the current player level. That overload computes from
		// the config and level data, not from the live mower.
		GetMowerPerformanceForPlayerLevel(_pPlayerLevel, out topSpeedMph, out accelSampleSpeedMph, out accelSampleTime);
	}

	/// <summary>
	/// Set mower performance parameters
	/// </summary>
	public void SetMowerPerformance(float topSpeedMph, float accelSampleSpeedMph, float accelSampleTime)
	{
		// Writes only to live dynamics. Without them the values are dropped and the config is left
		// untouched.
		if(_mowerDynamics != null) {
			_mowerDynamics._maxSpeedMph = topSpeedMph;
			_mowerDynamics._accelFromStopSpeedTimeSample[0] = accelSampleSpeedMph;
			_mowerDynamics._accelFromStopSpeedTimeSample[1] = accelSampleTime;
		}
	}

	/// <summary>
	/// Get mower handling parameters
	/// </summary>
	public void GetMowerHandling(out float turnSampleSpeedMph, out float turnSampleRadius)
	{
		if(_mowerDynamics != null) {
			turnSampleSpeedMph = _mowerDynamics._turnSpeedRadiusSample[0];
			turnSampleRadius = _mowerDynamics._turnSpeedRadiusSample[1];
		}
		else if(_mowerConfig != null) {
			turnSampleSpeedMph = _mowerConfig._dynamics._turnSpeedRadiusSample[0];
			turnSampleRadius = _mowerConfig._dynamics._turnSpeedRadiusSample[1];
		}
		else {
			Debug.LogError(LOG_TAG + "No MowerDynamics instance", gameObject);
			turnSampleSpeedMph = 0f;
			turnSampleRadius = 0f;
		}
	}

	/// <summary>
	/// Get mower handling parameters, for specific level
	/// </summary>
	public void GetMowerHandlingForPlayerLevel(out float turnSampleSpeedMph, out float turnSampleRadius)
	{
		GetMowerHandlingForPlayerLevel(_pPlayerLevel, out turnSampleSpeedMph, out turnSampleRadius);
	}

	/// <summary>
	/// Set mower handling parameters
	/// </summary>
	public void SetMowerHandling(float turnSampleSpeedMph, float turnSampleRadius)
	{
		// Like SetMowerPerformance, this affects only the live dynamics, never the config.
		if(_mowerDynamics != null) {
			_mowerDynamics._turnSpeedRadiusSample[0] = turnSampleSpeedMph;
			_mowerDynamics._turnSpeedRadiusSample[1] = turnSampleRadius;
		}
	}

	public float CalculateFrictionScaleForTopSpeed(float topSpeedMph)
	{
		if(_mowerConfig == null)
			return 1f;

		// friction scale related to squared top speed
		return _mowerConfig._dynamics._frictionScale * (topSpeedMph * topSpeedMph / (_mowerConfig._dynamics._maxSpeedMph * _mowerConfig._dynamics._maxSpeedMph));
	}

	/// <summary>
	/// Must be called from OnDestroy() of any script that references mower behaviours
	/// </summary>
	public void OnGameObjectDestroyed(GameObject gobj)
	{
		// The three checks are separate, so a single call clears whichever roots match. Clearing
		// the base drops every component cached from it.
		if(gobj == _mowerBaseGobj) {
			_mowerActor = null;
			_mowerDynamics = null;
			_mowerTail = null;
			_mowerBlade = null;
			_mowerSounds = null;
			_mowerBaseGobj = null;
		}

		if(gobj == _mowerBodyGobj) {
			_bodySpring = null;
			_bodyShake = null;
			_mowerBodyGobj = null;
		}

		if(gobj == _mowerCameraGobj) {
			_mowerCamera = null;
			_mowerCameraGobj = null;
		}
	}

	/// <summary>
	/// Check for mower collider
	/// </summary>
	public bool IsMowerCollider(Collider2d collider)
	{
		if(collider == null)
			return false;

		// A collider counts as the mower's if it is owned by the dynamics (the body) or the blade,
		// or by any MowerTailNode.
		return (collider.Owner == _mowerDynamics) ||
			   (collider.Owner == _mowerBlade) ||
			   (collider.IsOwnerType<MowerTailNode>());
	}

	/// <summary>
	/// Check for mower collider
	/// </summary>
	public bool IsMowerBodyCollider(Collider2d collider)
	{
		if(collider == null)
			return false;

		return (collider.Owner == _mowerDynamics);
	}

	/// <summary>
	/// Check for mower collider
	/// </summary>
	public bool IsMowerTailCollider(Collider2d collider)
	{
		if(collider == null)
			return false;

		return collider.IsOwnerType<MowerTailNode>();
	}

	/// <summary>
	/// Check for mower collider
	/// </summary>
	public bool IsMowerBladeCollider(Collider2d collider)
	{
		if(collider == null)
			return false;

		return (collider.Owner == _mowerBlade);
	}

	/// <summary>
	/// Check whether collision between mower and other collider is allowed,
	///  based upon bounces, cooldown, etc.
	/// </summary>
	public bool IsCollisionEnabled(Collider2d mowerCollider, Collider2d otherCollider)
	{
		if(mowerCollider == null)
			return false;

		// Only body colliders are filtered, through the dynamics' own IsCollisionEnabled. Blade
		// and tail colliders always get true.
		bool isNotInvulnerable = true;
		if(mowerCollider.IsOwnerType<MowerDynamics>()) {
			isNotInvulnerable = mowerCollider.OwnerAsType<MowerDynamics>().IsCollisionEnabled(otherCollider);
		}

		return isNotInvulnerable;
	}

	/// <summary>
	/// Read mower configuration from JSON data
	/// </summary>
	public void ReadMowerConfig(JsonData configData, bool isPushToMower)
	{
		if(_mowerConfig == null)
			return;

		// Reading replaces the config's values. Pushing is optional, so data can be loaded without
		// touching a live mower, as CreateMower does before its behaviours are cached.
		if(configData == null)
			return;

		// load config from data
		_mowerConfig.ReadConfig(configData);

		// put data to instance
		if(isPushToMower) {
			PushMowerConfig();
		}
	}

	/// <summary>
	/// Write mower configuration to JSON data
	/// </summary>
	public JsonData WriteMowerConfig(bool isPullFromMower)
	{
		// get data from instance
		if(isPullFromMower) {
			// Pulling first copies live values from the dynamics, blade and tail into the config.
			// The written JSON then reflects the running mower, including any level scaling.
			PullMowerConfig();
		}

		if(_mowerConfig == null)
			return null;

		// save config to data
		return _mowerConfig.WriteConfig();
	}

	/// <summary>
	/// Predict mower position at time offset into future
	/// </summary>
	public bool PredictMowerPosition(float timeOffset, out UnityEngine.Vector3 pos)
	{
		if(_mowerDynamics == null) {
			pos = UnityEngine.Vector3.zero;
			return false;
		}

		// Negative offsets are rejected with a zero position and false, the same as a missing
		// mower.
		if(timeOffset < 0) {
			pos = UnityEngine.Vector3.zero;
			return false;
		}

		pos = _mowerDynamics.PredictPosition(timeOffset);
		return true;
	}

	/// <summary>
	/// Resets all mower data to default value(s) 
	/// </summary>
	public void ResetAllMowerDataToConfigDefault()
	{
		// Re-applies whatever _mowerConfig holds now. It neither re-reads _defaultMowerConfigData
		// nor re-applies level scaling.
		PushMowerConfig();
	}

	/// <summary>
	/// Called when player levels data changes
	/// </summary>
	public void OnPlayerLevelsDataChanged()
	{
		// stop and reset active boosts
		if(ManagerBoost._pExists == true) {
			// Boosts are stopped before ConfigureMowerForPlayerLevel, whose push and rescale
			// rewrite the dynamics, blade and tail values.
			ManagerBoost._pInstance.StopAllBoosts();
		}
		if(Screen_HUDMowBar._pInstance != null) {
			Screen_HUDMowBar._pInstance.StopBoosts();
		}

		// Does nothing to the mower if it isn't created; CreateMower applies the level itself.
		ConfigureMowerForPlayerLevel(_pPlayerLevel);
	}

	public Vector3 GetVortexVelocity3d(Vector3 point)
	{
		if(_mowerBlade == null)
			return Vector3.zero;

		return _mowerBlade.GetVortexVelocity3d(point);
	}

	void ILocationHandler.ChangeLocation(string previous, ref string current, string linkName, JsonData linkData, JsonData currentLocationData)
	{
	}

	int ILocationHandler.locationChangePriority {
		get {
			return -5;
		}
	}

	/// <summary>
	/// Custom initialisation method
	/// Called by Unity MonoBehaviour
	/// </summary>
	private void Initialize()
	{
		if(_mowerConfig != null && _mowerConfigSchema != null) {
			_mowerConfig._pConfigSchemaName = _mowerConfigSchema.name;
			_mowerConfig._pConfigSchemaData = _mowerConfigSchema.text.LoadJson();
		}

		// With no default asset the data stays null, and the ReadMowerConfig calls here and in
		// CreateMower return without changing the config.
		if(_defaultMowerConfig != null) {
			_defaultMowerConfigData = _defaultMowerConfig.text.LoadJson();
		}

		FlowFacade.AddLocationHandler(this);
		// Usually runs before any mower exists. The push then reaches no behaviours, and
		// OnMowerConfigured stores a base max speed of 0.
		ReadMowerConfig(_defaultMowerConfigData, true);
		// Set last, because both Update and updateInitialisation wait on this flag.
		_isInitialized = true;
	}

	/// <summary>
	/// Put data from the mower configuration to the mower behaviour(s)
	/// </summary>
	private void PushMowerConfig()
	{
		if(_mowerConfig == null)
			return;

		// The dynamics, blade and tail read the config in turn. OnMowerConfigured then refreshes
		// the base max speed and notifies the actor.
		if(_mowerDynamics != null) {
			_mowerDynamics.ReadConfig(_mowerConfig);
		}

		if(_mowerBlade != null) {
			_mowerBlade.ReadConfig(_mowerConfig);
		}

		if(_mowerTail != null) {
			_mowerTail.ReadConfig(_mowerConfig);
		}

		OnMowerConfigured();
	}

	/// <summary>
	/// Get data from the mower configuration from the mower behaviour(s)
	/// </summary>
	private void PullMowerConfig()
	{
		if(_mowerConfig == null)
			return;

		if(_mowerDynamics != null) {
			_mowerDynamics.WriteConfig(_mowerConfig);
		}

		if(_mowerBlade != null) {
			_mowerBlade.WriteConfig(_mowerConfig);
		}

		if(_mowerTail != null) {
			_mowerTail.WriteConfig(_mowerConfig);
		}
	}

	/// <summary>
	/// Called after mower config is set, or changes some way
	/// </summary>
	private void OnMowerConfigured()
	{
		// max speed base
		_mowerMaxSpeedBase = _pMowerMaxSpeed;

		if(_mowerActor != null) {
			_mowerActor.OnMowerConfigured();
		}
	}

	private void CreateMower()
	{
		// When called from CheckCreateDestroyMower nothing exists yet, so this returns
		// immediately.
		DestroyMower();

		// Resets the config to the default data without pushing. The push happens in
		// ConfigureMowerForPlayerLevel once the behaviours are cached.
		ReadMowerConfig(_defaultMowerConfigData, false);

		// Each missing prefab path logs and returns, leaving any earlier parts in place and
		// skipping level setup and the listeners. _pIsMowerCreated is then true, so Update won't
		// call CreateMower again while requests remain.
		if(_mowerBasePrefab == null || _mowerBasePrefab.Length == 0) {
			Debug.LogError(LOG_TAG + "No base prefab set");
			return;
		}
		_mowerBaseGobj = GameObject.Instantiate(Resources.Load(_mowerBasePrefab), _mowerInitPos, _mowerInitRot) as GameObject;

		if(_mowerBaseGobj != null) {
			// mower object
			_mowerActor = _mowerBaseGobj.GetComponent<MowerActor>();
			_mowerDynamics = _mowerBaseGobj.GetComponent<MowerDynamics>();
			_mowerTail = _mowerBaseGobj.GetComponent<MowerTail>();
			_mowerBlade = _mowerBaseGobj.GetComponent<MowerBlade>();
			_mowerSounds = _mowerBaseGobj.GetComponent<MowerSounds>();
		}

		if(_mowerBodyPrefab == null || _mowerBodyPrefab.Length == 0) {
			Debug.LogError(LOG_TAG + "No body prefab set");
			return;
		}
		_mowerBodyGobj = GameObject.Instantiate(Resources.Load(_mowerBodyPrefab), _mowerInitPos, _mowerInitRot) as GameObject;

		if(_mowerBodyGobj != null) {
			// mower body
			_bodyShake = _mowerBodyGobj.GetComponent<MowerBodyShake>();

			// spring attach
			_bodySpring = _mowerBodyGobj.GetComponent<SpringAttach>();
			// The body is a separate root spawned at the same pose, and its SpringAttach is given
			// the base object as parent.
			if(_bodySpring != null) {
				_bodySpring._parent = _mowerBaseGobj;
			}
		}

		if(_mowerCameraPrefab == null || _mowerCameraPrefab.Length == 0) {
			Debug.LogError(LOG_TAG + "No camera prefab set");
			return;
		}
		// The camera spawns at its prefab pose. CreateTarget runs before level setup and before
		// the listeners.
		_mowerCameraGobj = GameObject.Instantiate(Resources.Load(_mowerCameraPrefab)) as GameObject;

		if(_mowerCameraGobj != null) {
			_mowerCamera = _mowerCameraGobj.GetComponent<MowerCamera>();

			if(_mowerCamera != null) {
				_mowerCamera.CreateTarget();
			}
		}

		// Pushes the freshly loaded default config into the new behaviours and applies level
		// scaling, before any listener runs.
		ConfigureMowerForPlayerLevel(_pPlayerLevel);

		// Listeners fire once and are cleared. A subscriber wanting every creation must subscribe
		// again each time; the list is cleared before they run, so such a subscription is kept.
		if(_onMowerCreated != null) {
			Action onMowerCreated = _onMowerCreated;
			_onMowerCreated = null;
			onMowerCreated();
		}

		// Runs after the listeners and passes the new Unity camera, or null without one, to the
		// particles facade.
		if(Facades<ParticlesFacade>.Instance != null) {
			Facades<ParticlesFacade>.Instance._pKeepOnScreenCamera = _pUnityCamera;
		}
	}

	private void DestroyMower()
	{
		// Unity defers Destroy. The fields are left for OnGameObjectDestroyed and Unity's null
		// check to clear.
		if(_pIsMowerCreated == false)
			return;

		if(_mowerBaseGobj != null) {
			Destroy(_mowerBaseGobj);
		}

		if(_mowerBodyGobj != null) {
			Destroy(_mowerBodyGobj);
		}

		if(_mowerCameraGobj != null) {
			Destroy(_mowerCameraGobj);
		}
	}

	private void CheckCreateDestroyMower()
	{
		// Acts at most once per frame: it creates when the mower is requested but absent, and
		// destroys when it is present but unrequested.
		if(_pIsMowerRequested && !_pIsMowerCreated) {
			CreateMower();
		}
		else if(_pIsMowerCreated && !_pIsMowerRequested) {
			DestroyMower();
		}
	}

	private void ReadFlowData(JsonData flowData)
	{
		if(flowData == null || flowData.IsObject == false)
			return;

		flowData = flowData.TryGet("mower");
		if(flowData == null)
			return;
	}

	private void ConfigureMowerForPlayerLevel(int playerLevel)
	{
		// Needs a created mower. Without level data it stops after the push, leaving the unscaled
		// config values in place.
		if(_pIsMowerCreated == false)
			return;

		// reset data from config
		PushMowerConfig();

		// get player level data
		if(PlayerLevelsDataManager._pInstance == null)
			return;

		PlayerLevelData levelData = PlayerLevelsDataManager._pInstance.GetLevelData(playerLevel);
		if(levelData == null)
			return;

		// set vortex radius
		_pVortexRadius = levelData._pVortexRadius;

		// scale attributes
		float scale = levelData._pMowerAttributeScale;

		// Reads from the dynamics right after the push and scales only the speeds. Example: scale
		// 1.5 with a top speed of 20 mph and an accel sample of 10 mph in 4 s gives 30 mph and 15
		// mph in 4 s; the time is kept.
		float topSpeedMph, accelSampleSpeedMph, accelSampleTime;
		GetMowerPerformance(out topSpeedMph, out accelSampleSpeedMph, out accelSampleTime);
		topSpeedMph *= scale;
		accelSampleSpeedMph *= scale;
		SetMowerPerformance(topSpeedMph, accelSampleSpeedMph, accelSampleTime);

		float turnSampleSpeedMph, turnSampleRadius;
		// Only the turn sample speed scales; the turn radius is kept.
		GetMowerHandling(out turnSampleSpeedMph, out turnSampleRadius);
		turnSampleSpeedMph *= scale;
		SetMowerHandling(turnSampleSpeedMph, turnSampleRadius);

		// All three impact multipliers are set to the raw scale, replacing their current values
		// rather than multiplying them.
		_pMowerImpactMultiplier = scale;
		_pTailImpactMultiplier = scale;
		_pBladeImpactMultiplier = scale;

		// Unlike the multipliers, the halflife is multiplied onto the tail's current value, since
		// the getter reads it from the tail and the setter writes it back.
		_pTailHalflife *= scale;

		// Called again so _mowerMaxSpeedBase and the actor see the scaled values; the push above
		// already called it once with unscaled ones.
		OnMowerConfigured();
	}

	/// <summary>
	/// Computes what ConfigureMowerForPlayerLevel would set for the given level without needing a
	/// mower: config values with both speeds scaled and the time kept. Without a config it gives 0,
	/// 0 and 1; without level data, the unscaled config values.
	/// </summary>
	private void GetMowerPerformanceForPlayerLevel(int playerLevel, out float topSpeedMph, out float accelSampleSpeedMph, out float accelSampleTime)
	{
		if(_mowerConfig == null) {
			topSpeedMph = 0f;
			accelSampleSpeedMph = 0f;
			accelSampleTime = 1f;
			return;
		}

		// get base performance parameters from config
		topSpeedMph = _mowerConfig._dynamics._maxSpeedMph;
		accelSampleSpeedMph = _mowerConfig._dynamics._accelFromStopSpeedTimeSample[0];
		accelSampleTime = _mowerConfig._dynamics._accelFromStopSpeedTimeSample[1];

		// get player level data
		if(PlayerLevelsDataManager._pInstance == null)
			return;

		PlayerLevelData levelData = PlayerLevelsDataManager._pInstance.GetLevelData(playerLevel);
		if(levelData == null)
			return;

		// override with level-based parameters
		float scale = levelData._pMowerAttributeScale;
		topSpeedMph *= scale;
		accelSampleSpeedMph *= scale;
	}

	private void GetMowerHandlingForPlayerLevel(int playerLevel, out float turnSampleSpeedMph, out float turnSampleRadius)
	{
		// Same pattern for handling. The no-config fallback radius here is 1, while
		// GetMowerHandling's last fallback gives 0.
		if(_mowerConfig == null) {
			turnSampleSpeedMph = 0f;
			turnSampleRadius = 1f;
			return;
		}

		// get base performance parameters from config
		turnSampleSpeedMph = _mowerConfig._dynamics._turnSpeedRadiusSample[0];
		turnSampleRadius = _mowerConfig._dynamics._turnSpeedRadiusSample[1];

		// get player level data
		if(PlayerLevelsDataManager._pInstance == null)
			return;

		PlayerLevelData levelData = PlayerLevelsDataManager._pInstance.GetLevelData(playerLevel);
		if(levelData == null)
			return;

		// override with level-based parameters
		float scale = levelData._pMowerAttributeScale;
		turnSampleSpeedMph *= scale;
	}

	private float GetImpactMultiplierForPlayerLevel(int playerLevel)
	{
		// Falls back to 1, a neutral multiplier, when the levels manager or the level's data is
		// missing.
		if(PlayerLevelsDataManager._pInstance == null)
			return 1f;

		PlayerLevelData levelData = PlayerLevelsDataManager._pInstance.GetLevelData(playerLevel);
		if(levelData == null)
			return 1f;

		return levelData._pMowerAttributeScale;
	}
}
