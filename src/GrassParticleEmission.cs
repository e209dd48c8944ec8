/*
 * Reparents itself under an optional attach transform on Awake, and on each frame turns particle
 * emission on only while the mower's wheel speed is at least the threshold.
 */
using UnityEngine;

public class GrassParticleEmission : MonoBehaviour {
	public Transform parentAttachTransform;
	public MowerDynamics mower;

	public float emissionWheelSpeedThreshold = 4f;

	private ParticleSystem _particleSystem;

	private void Awake() {
		if (parentAttachTransform != null)
		{
			transform.parent = parentAttachTransform;
		}
		
		_particleSystem = GetComponent<ParticleSystem>();
	}

	private void Update() {
		if (mower == null)
			return;
		
		if (_particleSystem == null)
			return;

		_particleSystem.enableEmission = mower._pWheelSpeed >= emissionWheelSpeedThreshold;
	}
}
