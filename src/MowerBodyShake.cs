using UnityEngine;

/// <summary>
/// Visual shake of the mower body (on the body prefab). The switch is static, so it holds for every
/// mower and persists while no mower exists.
/// </summary>
public class MowerBodyShake : MonoBehaviour
{
	private static bool _isShakeEnabled = true;

	public static bool _pIsShakeEnabled
	{
		get { return _isShakeEnabled; }
		set { _isShakeEnabled = value; }
	}
}
