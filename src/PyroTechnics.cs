/*
 * Publishes the most recently awoken instance as a static singleton and caches a GrassManager from
 * its own GameObject.
 */
using UnityEngine;

public class PyroTechnics : MonoBehaviour
{	
	private static PyroTechnics _instance;
	public static PyroTechnics _pInstance { get { return _instance; } }
	
	public ParticleSystem[] pooledParticles;
	public float cameraShakeDuration = 0.1f ;
	private int _currentParticle;
	
	private GrassManager _grassManager = null;
	
	private void Awake()
	{
		_instance = this;
		
		//init
		_grassManager = GetComponent<GrassManager>();
	}
}
