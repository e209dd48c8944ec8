using UnityEngine;

/// <summary>
/// What a tail node hangs from: the mower's tail (for the first node) or the node in front of it.
/// </summary>
public interface IMowerTailNodeAnchor
{
	Vector3 Position { get; }
	Quaternion Rotation { get; }
	Vector3 Up { get; }
	Vector3 Forward { get; }
	Vector3 Velocity { get; }
}
