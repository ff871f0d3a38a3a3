/*
 * Destroys its object once the GoldExplode child's particle system stops; the flag ensures Destroy
 * runs once.
 */
using UnityEngine;

public class EffectCoinDestroyController : MonoBehaviour {

	bool destroyed;
	ParticleSystem particleSystem;

	void Start () {
		this.particleSystem = gameObject.transform.Find("GoldExplode").GetComponent<ParticleSystem>();
	}
	
	void Update () {
		if(this.particleSystem.isStopped && !destroyed) {
			destroyed = true;
			Destroy(gameObject);
		}
	}
}
