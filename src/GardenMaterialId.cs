/// <summary>
/// Ground material of a garden area. Stored as a byte per cell quarter in GardenAreaMap, and read
/// by name from the ground materials config. Null (0) means no material data.
/// </summary>
public enum GardenMaterialId : byte
{
	Null = 0,
	Default,
	Grass,
	Mud,
	Gravel,
	Paving,
	StickyMud,
}
