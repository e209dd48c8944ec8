using UnityEngine;

/// <summary>
/// Death effect of a garden item: GardenItem enables this component to start it (and keeps it
/// disabled otherwise).
/// </summary>
public class BlinkDeathEffect : MonoBehaviour
{
	void Update()
	{
		// The blink (and hiding the item when it ends) belongs to the garden job.
		throw new System.NotImplementedException();
	}
}
