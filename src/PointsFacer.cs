using MirevexEngine;
using UnityEngine;

/// <summary>
/// Pooled score digits that face the camera and then fly to the HUD score. The spawner despawns it
/// once _isFinished is set.
/// </summary>
public class PointsFacer : MonoBehaviour, ObjectSpawner.ISpawnObject, ManagerPoints.IPointsFX
{
	private const string ANIM_NAME = "pointsBounce";
	private const float ANIM_TIME_TO_START_ZOOMTOHUD = 0.5f;
	private const float ZOOM_ARRIVAL_DIST = 0.1f;

	#region ObjectSpawner.ISpawnObject implementation

	void ObjectSpawner.ISpawnObject.OnSpawned()
	{
		// State is cleared on every spawn because pooled instances are reused.
		TurnOffAllNumbers();
		_isFinished = false;
		
		_pointsValue = 0;
		_pointsMultiplier = 0;
		_comboId = -1;
		
		if ( Facades<MowerFacade>.Instance != null )
		{
			_velocity = Facades<MowerFacade>.Instance._pMowerVelocity;
			// The mower velocity is stored flattened onto the ground plane. Nothing here reads it
			// back.
			_velocity.y = 0;
		}
	}
	
	void ObjectSpawner.ISpawnObject.OnDespawn()
	{
		// Remove fom the activeFX list in the core managerPoints
		ManagerPoints.OnPointsFXDestroy(this);
	}
	
	bool ObjectSpawner.ISpawnObject._pIsWantDespawn
	{
		get { return _isFinished; }
	}
	#endregion
	
	#region IPointsFX implementation

	void ManagerPoints.IPointsFX.ShowPoints(ManagerPoints.EPointsFXType type, int points, int multiplier, int comboId, Vector3 pos)
	{
		transform.position = pos;
		ShowScore(points, type == ManagerPoints.EPointsFXType.SPECIAL);
		
		_pointsValue = points;
		_pointsMultiplier = multiplier;
		_comboId = comboId;
	}
	
	ManagerPoints.IPointsSource ManagerPoints.IPointsFX._pSource
	{
		get { return _parent; }
		set { _parent = value; }
	}
	#endregion
	
	public Animation _animationRef = null;	
	public Mesh[] _digitMeshes;
	public MeshFilter[] _digitInstances;
	
	public float _digitSpacing;
	public Material _defaultMaterial;
	public Material _specialMaterial;
	
	private Renderer[] _digitRenderer = null;
	
	private Camera _cameraToReferenceAgainst = null;
	
	public static readonly float ZOOM_TIME = 2.0f;
	public static readonly float ZOOM_TIME_COMBO_ENDED = 0.2f;
	
	private ManagerPoints.IPointsSource _parent = null;
	
	private int _comboId = -1;
	
	private int _pointsValue = 0;
	private int _pointsMultiplier = 0;
	private bool _isSpecial = false;
	
	private bool _isFinished = false;
	
	private bool _zoomToHud = false;
	private float _zoomTimer = 0;
	
	//re-use vectors
	private Vector3 _posHudDestWorld = Vector3.zero;
	private Vector3 _posOurStartVp = Vector3.zero;
	private Vector3 _dummyVec = Vector3.zero;
	
	private Vector3 _velocity;
	
	private int _pDigitCountMax { get { return _digitInstances.Length; } }	// the max digits we support
	
	private void Awake()
	{
		InitDigitRenderers();
		TurnOffAllNumbers();
	}
	
	
	private void Start () 
	{	
	}
	
	
	private void OnDestroy()
	{
		// Remove fom the activeFX list in the core managerPoints
		ManagerPoints.OnPointsFXDestroy(this);
	}
	
	
	private void Update()
	{
		// Paranoia
		if(_isFinished)
		{
			return;
		}
		
		if ( _cameraToReferenceAgainst == null && Facades<MowerFacade>.Instance != null )
		{
			_cameraToReferenceAgainst = Facades<MowerFacade>.Instance._pUnityCamera;
		}
		if ( _cameraToReferenceAgainst == null )
		{
			return;
		}
		
		// snap rotation to camera
		transform.forward = -_cameraToReferenceAgainst.transform.forward;
		
		
		if ( _zoomToHud )
			UpdateZoomToHud();
	}
	
	public void UpdateZoomToHud()
	{
		if ( _cameraToReferenceAgainst == null )
	{
		return;
	}
		
		_zoomTimer -= Time.deltaTime;
		
		//destroy crush if combo ended
		if(_comboId >= 0
			&& ManagerPoints._pExists 
			&& ManagerPoints._pInstance.HasComboEnded(_comboId))
		{
			// An ended combo shortens any remaining flight to 0.2 s. The combo is consumed so this
			// happens only once.
			if ( _zoomTimer > ZOOM_TIME_COMBO_ENDED )
			{
				_zoomTimer = ZOOM_TIME_COMBO_ENDED;
				if ( _animationRef != null ) _animationRef.Stop();
			}
			
			//consume combo!
			_comboId = -1;
		}
		
		if ( _zoomTimer <= 0 )
		{
			_isFinished = true;
		}
		else 
		{
			// if not yet arrived at hud	(NOTE: dont use the _posHudDest for this because user may resize window mid-animation)
			_posHudDestWorld = GameDefines.GlobalDefines._pPositionHudScoreWorld;
			//dirty work around to prevent popping when moving.... reset back to where it was last time
			transform.position = _cameraToReferenceAgainst.ViewportToWorldPoint(_posOurStartVp);		
			
			_dummyVec = _posHudDestWorld - transform.position;
			float originalDist = _dummyVec.magnitude;
			// Covering deltaTime / remaining time of the gap each frame makes arrival fall on the
			// timer's end. If a frame's step would bring the digits within 0.1 of the HUD, they
			// finish at once.
			float zoomScalar = Time.deltaTime / _zoomTimer;
			
			// dont go over 1.0
			if ( zoomScalar > 1.0f )
				zoomScalar = 1.0f;
			
			float zoomScalarInWorldDist = zoomScalar * originalDist;
			
			//dont overshoot
			if ( originalDist - zoomScalarInWorldDist <= ZOOM_ARRIVAL_DIST	)
			{
				_isFinished = true;
			}
			else
			{
				transform.position += zoomScalar * _dummyVec;			
				//we have to redo the viewport coords each time
				_posOurStartVp = _cameraToReferenceAgainst.WorldToViewportPoint(transform.position);
				
				// Scale down the animated object until gone
				if ( _animationRef != null && !_animationRef.isPlaying )
				{
					if (_comboId < 0)
					{
						_animationRef.gameObject.transform.localPosition -= zoomScalar*_animationRef.gameObject.transform.localPosition;
						_animationRef.gameObject.transform.localEulerAngles -= zoomScalar*_animationRef.gameObject.transform.localEulerAngles;
						_animationRef.gameObject.transform.localScale -= zoomScalar*_animationRef.gameObject.transform.localScale;
					}
				}
			}
		}
		// Now check if its finished to process score
		if ( _isFinished )
		{
			// Only combo-linked points are added here. The combo id is cleared once its combo
			// ends, so those points are then not added by this object.
			if (_comboId >= 0)
			{
				Screen_HUD._pScoreTotal += _pointsValue * _pointsMultiplier;
			}
			
			//flash the hud
			if ( _isSpecial )
			{
				Screen_HUD.FlashScore();
			}
			
			_zoomToHud = false;			
			TurnOffAllNumbers();

			if ( _animationRef != null ) _animationRef.Rewind();
		}
	}
	
	public void PlaySound(string soundName)
	{
		if ( SFXTriggerManager.Instance == null ) return;

		var source = SFXTriggerManager.Instance.Fire( soundName , null );
		source.pitch = Random.Range(0.95f,1.25f);
	}
	
	public void ShowScore(int score, bool isSpecial)
	{		
		_isSpecial = isSpecial;
		
		score = Mathf.Abs(score);
		
		// Shows at most three digits, or fewer if fewer instances exist. For example, 1234 shows
		// its last three digits, 234.
		int digits = ( score < 10 ? 1 : score < 100 ? 2 : 3 );
		int digitMax = _pDigitCountMax;
		// Hide additional
		if ( digits > digitMax ) digits = digitMax;
		if ( digits <= 0 ) return;
		
		for ( int i = digitMax - 1; i >= digits; i-- )
		{
			if ( _digitInstances[i] == null ) continue;
			_digitInstances[i].sharedMesh = null; 
		}
		
		int remainingScore = score;
		
		// Start setting them from itens
		float width = 0;
		// Fills digits from the last slot backwards with ones, tens and hundreds, so slot 0 holds
		// the most significant digit.
		for ( int i = digits - 1; i >= 0; i--, remainingScore/=10)
		{
                       
                       // Set the materials if avail
                       if (_digitRenderer[i] != null)
                       {
                               _digitRenderer[i].sharedMaterial = isSpecial ? _specialMaterial : _defaultMaterial;
                       }
                       
			if ( _digitInstances[i] == null ) continue;
			// Set the mesh
			int digit = remainingScore%10;
			_digitInstances[i].sharedMesh = _digitMeshes[digit];
			// Shouldnt ever hapen, meshes ... should be assigned
			if ( _digitInstances[i].sharedMesh == null ) continue;
			width += _digitInstances[i].sharedMesh.bounds.size.x;
		}
		
		width += ((float)(digits-1))*_digitSpacing;
		
		Vector3 localPos = Vector3.zero;
		// Digits are laid out centred, from +width/2 downward, with each one offset by half its
		// mesh width.
		localPos.x = 0.5f*width;		
		for ( int i = 0; i < digits; i++ )
		{
			if ( _digitInstances[i] == null ) continue;
			if ( _digitInstances[i].sharedMesh == null ) continue;
			// Adjust for the bounds.... the bounds follow the pivot around and tell us how wide the floating decimal point
			// really is
			localPos.x -= _digitInstances[i].sharedMesh.bounds.size.x*0.5f;
			_digitInstances[i].gameObject.transform.localPosition = localPos;
			localPos.x -= _digitInstances[i].sharedMesh.bounds.size.x*0.5f + _digitSpacing;
		}

		// Start the animation...
		if ( _animationRef != null ) _animationRef.Play();
		
		// Setup the zoom to hud
		_zoomTimer = ZOOM_TIME;
		_zoomToHud = true;
		
		// Soft translation
		if(Facades<MowerFacade>.Instance != null && Facades<MowerFacade>.Instance._pUnityCamera != null)
		{
			// Easiness
			_posOurStartVp = Facades<MowerFacade>.Instance._pUnityCamera.WorldToViewportPoint(transform.position);
		}
	}

	private void TurnOffAllNumbers()
	{
		int digitMax = _pDigitCountMax;
		for ( int i = 0; i < digitMax; i++ )
		{
			if ( _digitInstances[i] == null ) continue;
			_digitInstances[i].sharedMesh = null;
		}
	}
	
	// Setting up _digitRenderer
	private void InitDigitRenderers()
	{
		// Iterate and assign
		_digitRenderer = new Renderer[_digitInstances.Length];
		for(int i = 0; i < _digitInstances.Length; i++)
		{
			if(_digitInstances[i] == null)
			{
				continue;
			}

			_digitRenderer[i] = _digitInstances[i].gameObject.renderer;
		}
	}
}
