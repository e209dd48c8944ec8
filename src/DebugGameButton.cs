/// <summary>
/// Debug toggles offered on the dev debug options screen, one per runtime switch.
/// </summary>
public static class DebugGameButton
{
	public enum Id
	{
		STATIC_COLLISION,
		LARGE_DYNAMIC_COLLISION,
		SMALL_DYNAMIC_COLLISION,
		TAIL_COLLECTION,
		TAIL_EJECTION,
		GRASS_UPDATE,
		COLLISION_PROFILER,
		SHOW_PROFILER,
		COLLISION_TEST,
		CONTACT_CULLING,
		AUTO_DRIVE,
		SHOW_HIERARCHY,
		DYNAMIC_ITEMS_UPDATE,
		COLLECTABLE_ITEMS_UPDATE,
		TEST_TOGGLE,
		MOWER_SHAKE,
		MOWER_FLICK
	}
}
