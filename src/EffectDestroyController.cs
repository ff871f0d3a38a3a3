/*
 * Destroys its object once its own particle system stops, calling Destroy only once.
 */
using UnityEngine;

public class EffectDestroyController : MonoBehaviour {

	bool destroyed;
	ParticleSystem particleSystem;

	void Start () {
		this.particleSystem = gameObject.GetComponent<ParticleSystem>();
	}
	
	void Update () {
		if(this.particleSystem.isStopped && !destroyed) {
			destroyed = true;
			Destroy(gameObject);
		}
	}
}
