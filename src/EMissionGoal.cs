/// <summary>
/// The kind of a mission goal; each MissionGoal subclass returns its own from _pType.
/// </summary>
public enum EMissionGoal
{
	Boost,
	Collect,
	Combo,
	Destroy,
	Exit,
	Health,
	Mow,
	Points,
	Time,
}
