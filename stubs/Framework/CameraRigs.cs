// Stand-in for the studio framework: camera rigs: SimpleOffsetCam (smoothed follow camera with shake), SpringAttach (spring follower), SplineCameraFacade (intro flights along a LinePath).
using UnityEngine;

/// <summary>
/// Follows _targetObject from _offset (in the target's space), or moves to _wantCameraPos when
/// _isUseWantCameraPos, smoothed at rate _pCameraPosSmooth (per second; 0 snaps), looking at the target.
/// </summary>
public class SimpleOffsetCam : MonoBehaviour
{
	public GameObject _targetObject;
	public Vector3 _offset = new Vector3(0f, 6f, -8f);
	public float _cameraPosSmooth = 4f;
	public bool _isUseWantCameraPos;
	public Vector3 _wantCameraPos;
	public float _shakeMagnitude = 0.2f;

	float _shakeTimeLeft;

	public Vector3 CameraPosition { get; private set; }
	public Camera UnityCamera { get { return GetComponent<Camera>(); } }

	protected virtual float _pCameraPosSmooth { get { return _cameraPosSmooth; } }

	protected void Awake()
	{
		CameraPosition = transform.position;
		OnAwake();
	}

	protected void LateUpdate()
	{
		float dt = Time.deltaTime;
		OnUpdate(dt);
		float smooth = _pCameraPosSmooth;
		CameraPosition = smooth <= 0f ? WantPosition() : Vector3.Lerp(CameraPosition, WantPosition(), 1f - Mathf.Exp(-smooth * dt));
		ApplyPose(dt);
	}

	public void SnapToTarget() { OnSnapToTarget(); }

	/// <summary>Shakes the camera by up to _shakeMagnitude for the duration.</summary>
	public void ShakeCamera(float duration) { _shakeTimeLeft = Mathf.Max(_shakeTimeLeft, duration); }

	protected virtual void OnAwake() { }
	protected virtual void OnUpdate(float dt) { }

	protected virtual void OnSnapToTarget()
	{
		CameraPosition = WantPosition();
		ApplyPose(0f);
	}

	Vector3 WantPosition()
	{
		if (_isUseWantCameraPos || _targetObject == null) return _isUseWantCameraPos ? _wantCameraPos : CameraPosition;
		return _targetObject.transform.position + _targetObject.transform.rotation * _offset;
	}

	void ApplyPose(float dt)
	{
		Vector3 shake = Vector3.zero;
		if (_shakeTimeLeft > 0f) {
			_shakeTimeLeft -= dt;
			shake = _shakeMagnitude * new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
		}
		transform.position = CameraPosition + shake;
		if (_targetObject != null) {
			Vector3 look = _targetObject.transform.position - CameraPosition;
			if (look.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(look, Vector3.up);
		}
	}
}

/// <summary>Keeps this object at its starting offset from _parent (in the parent's space) through a damped spring, turning with it.</summary>
public class SpringAttach : MonoBehaviour
{
	public GameObject _parent;
	public float _spring = 300f;
	public float _damping = 30f;

	Vector3 _localOffset, _velocity;
	Quaternion _localRotation = Quaternion.identity;
	GameObject _offsetParent;

	void LateUpdate()
	{
		if (_parent == null) return;
		Transform p = _parent.transform;
		if (_offsetParent != _parent) {
			_offsetParent = _parent;
			_localOffset = Quaternion.Inverse(p.rotation) * (transform.position - p.position);
			_localRotation = Quaternion.Inverse(p.rotation) * transform.rotation;
			_velocity = Vector3.zero;
		}
		float dt = Time.deltaTime;
		Vector3 want = p.position + p.rotation * _localOffset;
		_velocity += (_spring * (want - transform.position) - _damping * _velocity) * dt;
		transform.position += _velocity * dt;
		transform.rotation = p.rotation * _localRotation;
	}
}

/// <summary>
/// Intro camera flights: the current spline is the child LinePath named by its id; PlayIntroCam moves _camera
/// along its vertices over _duration seconds, looking ahead along the path.
/// </summary>
public class SplineCameraFacade : MonoBehaviour
{
	public static SplineCameraFacade Instance { get; private set; }

	public Camera _camera;
	public float _duration = 4f;

	LinePath _spline;
	float _time;
	bool _isPlaying;

	void Awake() { Instance = this; }

	void OnDestroy() { if (Instance == this) Instance = null; }

	public void SetCurrentSpline(string id)
	{
		_spline = System.Array.Find(GetComponentsInChildren<LinePath>(true), p => p.gameObject.name == id);
		if (_spline == null) Debug.LogWarning("[SplineCameraFacade] No spline " + id);
	}

	public void PlayIntroCam() { _time = 0f; _isPlaying = _spline != null; }

	public void StopIntroCam() { _isPlaying = false; }

	public bool IsFinished() { return !_isPlaying || _time >= _duration; }

	void Update()
	{
		if (!_isPlaying) return;
		_time += Time.deltaTime;
		System.Collections.Generic.List<Vector3> points = new System.Collections.Generic.List<Vector3>();
		foreach (LinePath.Vertex v in _spline.Vertices) points.Add(v.ScenePos);
		if (_camera == null || points.Count == 0) return;
		float s = Mathf.Clamp01(_time / Mathf.Max(_duration, 1e-3f)) * (points.Count - 1);
		int i = Mathf.Min((int)s, Mathf.Max(points.Count - 2, 0));
		Vector3 a = points[i], b = points[Mathf.Min(i + 1, points.Count - 1)];
		_camera.transform.position = Vector3.Lerp(a, b, s - i);
		if ((b - a).sqrMagnitude > 1e-8f) _camera.transform.rotation = Quaternion.LookRotation(b - a, Vector3.up);
	}
}
