using UnityEngine;

/// <summary>
/// Reports this object's destruction to the mower facade, if one still exists.
/// </summary>
public class MowerFacadeNotifier : MonoBehaviour {

	void OnDestroy() {
		// Instance may be null if the garage has been unloaded.
		if (Facades<MowerFacade>.Instance != null) {
			Facades<MowerFacade>.Instance.OnGameObjectDestroyed(gameObject);
		}
		
	}
}
