/*
 * Drives the mower's grass spray effect from grass-collected events: each event sets a target
 * flow, FixedUpdate eases the current flow toward that target, and LateUpdate turns the current
 * flow into the spray root's x rotation and the visibility of its renderers.
 */
using UnityEngine;

public class MowerGrassFX : MonoBehaviour
{
	public GameObject _sprayRoot;
	private Renderer[] _sprayRenderers;
	
	public float _flowUpTime;
	public float _flowDownTime;

	private float _currFlow;
	private float _wantFlow;

	void Awake()
	{
		if (_sprayRoot != null)
		{
			_sprayRenderers = _sprayRoot.GetComponentsInChildren<Renderer>();
		}
	}
	
	void OnEnable()
	{
		GameplayEvents._pGrassCollected._pCallbacks += OnGrassCollected;
	}
	
	void OnDisable()
	{
		GameplayEvents._pGrassCollected._pCallbacks -= OnGrassCollected;
	}
	
	void FixedUpdate()
	{
		float dt = Time.fixedDeltaTime;
		_UpdateCurrFlow(dt);
	}
	
	void LateUpdate()
	{
		_SetSprayAngle();
		_SetSprayVisible();
	}
	
	void _SetWantFlow()
	{
		if (Facades<MowerFacade>.Instance != null && Facades<MowerFacade>.Instance._pMowerGroundMaterial == GardenMaterialId.Grass)
		{
			_wantFlow = 1f;
		}
		else
		{
			_wantFlow = 0f;
		}
	}
	
	void _UpdateCurrFlow(float dt)
	{
		float changeNeeded = _wantFlow - _currFlow;
		
		// Steps toward the target by at most dt divided by the up or down time; e.g. dt 0.02 with
		// _flowUpTime 0.5 allows 0.04 per step, so 0 to 1 takes 25 steps. A time of zero or less
		// makes the change instant.
		if (changeNeeded > 0)
		{
			if (_flowUpTime > 0)
			{
				float possibleChange = dt / _flowUpTime;
				if (changeNeeded > possibleChange)
					changeNeeded = possibleChange;
			}
		}
		else if (changeNeeded < 0)
		{
			if (_flowDownTime > 0)
			{
				float possibleChange = dt / _flowDownTime;
				if (changeNeeded < -possibleChange)
					changeNeeded = -possibleChange;
			}
		}
		
		_currFlow += changeNeeded;
	}
	
	void _SetSprayAngle()
	{
		if (_sprayRoot != null)
		{
			Vector3 angles = _sprayRoot.transform.localEulerAngles;
			angles.x = MathHelper.Lerp(0f, -90f, 1f, 0f, _currFlow);
			_sprayRoot.transform.localEulerAngles = angles;
		}
	}
	
	void _SetSprayVisible()
	{
		if (_sprayRenderers != null)
		{
			bool visible = _currFlow > 0f;
			foreach(Renderer r in _sprayRenderers)
			{
				r.enabled = visible;
			}
		}
	}


	public void OnGrassCollected(float grassCollected, float dt)
	{
		if (GrassManager.Instance != null)
		{
			float t = MathHelper.Lerp(0f, 0f, 3f, 1f, grassCollected / dt);
			t = Mathf.Clamp(t, 0f, 1f);
			
			// Eases out: a clamped t of 0.5 gives (1 - 0.5)^2 = 0.25, so the target flow becomes
			// 0.75.
			t = 1f - t;
			t *= t;
			_wantFlow = 1f - t;
		}
	}
}
