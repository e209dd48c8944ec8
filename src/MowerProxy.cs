/*
 * Marks where the mower should start: on enable it copies this transform and an optional level
 * override onto the mower facade and requests a mower, then holds the returned id until disable
 * releases it.
 */
using UnityEngine;

public class MowerProxy : MonoBehaviour
{
	private int? _mowerRequestId = null; // request id from mower facade - used to release mower when we're done.
	
	// Level of difficulty override.
	public int _playerLevelOverride = -1;

	
	private bool _pIsMowerRequested
	{
		get{return _mowerRequestId.HasValue;}
	}
	
	protected void Awake()
	{
		if (Facades<MowerFacade>.Instance == null)
		{
			MowerFacade.DebugCreateInstance();
		}
	}
	
	protected void OnEnable()
	{
		RequestMower();
	}
	
	protected void OnDisable()
	{
		ReleaseMower();
	}

	protected void Start()
	{
		// just in case layouts have failed, try to re-request again
		RequestMower();
	}
	

	private void RequestMower()
	{
		// Guarded so the calls from both OnEnable and Start make only one request; the facade
		// fills _mowerRequestId through ref, and an id still null afterwards counts as a failure.
		if (_pIsMowerRequested == false && Facades<MowerFacade>.Instance != null)
		{
			Facades<MowerFacade>.Instance._pMowerInitPos = transform.position;
			Facades<MowerFacade>.Instance._pMowerInitRot = transform.rotation;
			if (_playerLevelOverride >= 0)
			{
				Debug.LogWarning("[MowerProxy] Player level override = " + _playerLevelOverride, gameObject);
				Facades<MowerFacade>.Instance._pPlayerLevelOverride = _playerLevelOverride;
			}
			else
			{
				// A negative override clears any value an earlier request left on the facade.
				Facades<MowerFacade>.Instance._pPlayerLevelOverride = null;
			}

			Facades<MowerFacade>.Instance.RequestMower(ref _mowerRequestId);
				
			if (_pIsMowerRequested == false)
			{
				Debug.LogWarning("[MowerProxy] Failed to request mower", gameObject);
			}
		}
	}
	
	private void ReleaseMower()
	{
		if (_pIsMowerRequested && Facades<MowerFacade>.Instance != null)
		{
			Facades<MowerFacade>.Instance.ReleaseMower(ref _mowerRequestId);
			
			// An id that is still set means the facade did not release the mower.
			if (_pIsMowerRequested)
			{
				Debug.LogWarning("[MowerProxy] Failed to release mower", gameObject);
			}
		}
	}
}
