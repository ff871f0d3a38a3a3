/*
 * Handles every collision of the player ball, whatever it hits. The summed contact impulses drive
 * an optional push-back from the player's resistance upgrade. For objects with an EnemyController
 * only, they also drive an optional push away scaled by that enemy's force. Hits faster than 3
 * spawn a self-removing contact effect, haptics follow the other object's scale when vibration is
 * on, and the hit sound plays. DrawCharacter adds this component and sets its public fields.
 */
using UnityEngine;

public class PlayerCollitionController : MonoBehaviour {
	public GameObject effect;
    public ZentaBex.GameSettingService gameSettingService;

	[Range(-30, 30)]
	public float difficultMagnitude = 1;
	
	AudioSource collitionAudio; 
	public PlayerController playerController;

	void Start () {
 		collitionAudio = GameObject.Find("SfxCollition").GetComponent<AudioSource>();
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		float collitionForce = 0.0f;
	    foreach (ContactPoint2D cp in collision.contacts) {
	        collitionForce += cp.normalImpulse;
	    }

		if (UpdatesAndInflationConstants.USE_PLAYER_RESISTANCE) {
			AddResistence(collision, playerController.PlayerUpdates.resistence, collitionForce);
		}

		if (UpdatesAndInflationConstants.USE_ENEMY_FORCE) {
			if (collision.transform.GetComponent<EnemyController>() != null) {
				AddEnemyForce(
					collision, 
					collision.transform.GetComponent<EnemyController>().enemyForce, 
					collitionForce
				);
			}
		}

        // A relative speed above 3 spawns the effect at the first contact point. The added
        // EffectDestroyController removes it once its particles stop.
        if (collision.relativeVelocity.magnitude > 3) {
        	GameObject effectContactExplode = GameObject.Instantiate(effect);
        	effectContactExplode.transform.position = new Vector3(collision.GetContact(0).point.x, collision.GetContact(0).point.y, -0.6f);
        	effectContactExplode.AddComponent(typeof(EffectDestroyController));
        }

		if(this.gameSettingService.IsVibrationActive()) {
            GameObject enemy = collision.gameObject;
            if (enemy == null) {
                MoreMountains.NiceVibrations.MMVibrationManager.Haptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact, false); 
            } else {
                float enemyScale = enemy.transform.localScale.x;
                // A scale up to 0.3 gives a light impact, up to 0.5 a medium one and up to 1 a
                // heavy one. Larger or negative scales give no haptic.
                if( enemyScale >= 0f && enemyScale <= 0.3f ) { 
                    MoreMountains.NiceVibrations.MMVibrationManager.Haptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact, false);
                }
                if (enemyScale > 0.3f && enemyScale <= 0.5f  ) {
                    MoreMountains.NiceVibrations.MMVibrationManager.Haptic(MoreMountains.NiceVibrations.HapticTypes.MediumImpact, false);
                } 
                if (enemyScale > 0.5f && enemyScale <= 1f ) {
                    MoreMountains.NiceVibrations.MMVibrationManager.Haptic(MoreMountains.NiceVibrations.HapticTypes.HeavyImpact, false);
                }
            }
        }

        if (this.collitionAudio != null) { this.collitionAudio.PlayOneShot(this.collitionAudio.clip); }
    }

	void AddResistence(Collision2D collision, float playerResistence, float impulseForce) {
        Vector3 diff = this.transform.position - collision.gameObject.transform.position;
		// Uses the base-10 log of the resistance. A resistance of 100 gives 2, so the impulse is
		// minus 2 times the per-update constant times the impulse over 100, clamped to plus or
		// minus the impulse. A resistance of 1 gives none.
		float newForce = - (Mathf.Log10(playerResistence) * UpdatesAndInflationConstants.UpdateResistancePlayerPerUpdate * impulseForce 
			/ 100f);
		newForce = Mathf.Clamp(newForce, -impulseForce, impulseForce);
        diff.Normalize();
        this.gameObject.GetComponent<Rigidbody2D>().AddForce(diff*newForce, ForceMode2D.Impulse);
	}

	// Enemy Force Inflation
	void AddEnemyForce(Collision2D collision, float enemyStrong, float impulseForce) {
		if (enemyStrong == 0 || impulseForce == 0) { return; }

        Vector3 diff = this.transform.position - collision.gameObject.transform.position;
		// Works the same way as the enemy side. An enemy force of 5 gives 2 times the per-update
		// constant times the impulse, and a zero force or impulse returns early.
		float newForce = Mathf.Sqrt(enemyStrong - 1) * UpdatesAndInflationConstants.EnemyForcePerUpdate * impulseForce;
        diff.Normalize();
        this.gameObject.GetComponent<Rigidbody2D>().AddForce(diff*newForce);
	}

}
