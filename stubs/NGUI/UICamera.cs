// Stand-in for the NGUI UI toolkit: UICamera (the camera that UI events go through) and RealTime (time that ignores the time scale).
using System.Collections.Generic;
using UnityEngine;

/// <summary>Marks a camera as the UI's event camera.</summary>
public class UICamera : MonoBehaviour
{
	static readonly List<UICamera> _list = new List<UICamera>();

	/// <summary>The camera of the first enabled UICamera, or null.</summary>
	public static Camera mainCamera
	{
		get { foreach (UICamera c in _list) if (c != null && c.enabled) return c.GetComponent<Camera>(); return null; }
	}

	void Awake() { _list.Add(this); }
	void OnDestroy() { _list.Remove(this); }
}

/// <summary>Time that keeps running when the game is paused or slowed.</summary>
public static class RealTime
{
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
