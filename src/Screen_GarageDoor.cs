using UnityEngine;

/// <summary>
/// The garage door that opens on the shed after the intro video.
/// </summary>
public class Screen_GarageDoor : ProjectScreenBase
{
	/// <summary>
	/// Cleared when the intro video is skipped, so the door is not shown.
	/// </summary>
	public bool _doShow = true;

	private static Screen_GarageDoor _instance;
	public static Screen_GarageDoor Instance { get { return _instance; } }

	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		_instance = this;
	}
}
