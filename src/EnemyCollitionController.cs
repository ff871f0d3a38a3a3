/*
 * Adds an enemy ball's reaction when the player hits it. The contact impulses are summed first.
 * With the resistance switch on, the enemy gets an impulse back toward the player at half its
 * resistance percent. With the player-force switch on, it gets a force away from the player that
 * grows with the player's force upgrade, cut by the full resistance percent.
 */
using System;
using UnityEngine;

public class EnemyCollitionController : MonoBehaviour {

	public PlayerController playerController;

	public InflationUtils inflationUtils;

	public void SetInflationUtils(InflationUtils inflationUtils) {
		this.inflationUtils = inflationUtils;
	}

	void OnCollisionEnter2D(Collision2D collision) {
        if (collision.gameObject.tag != Constants.TagPlayer) {
            return;
        }

        float collitionForce = 0.0f;
        foreach(ContactPoint2D cp in collision.contacts) {
            collitionForce += cp.normalImpulse;
        }

		if (UpdatesAndInflationConstants.USE_ENEMY_RESISTANCE) {
			// For example, resistance 40 with a summed impulse of 10 gives 20 percent, so an
			// impulse of -2, clamped to plus or minus 10.
			this.AddResistence(collision, inflationUtils.GetEnemyResistance() * 1/2, collitionForce);
		}

		if (UpdatesAndInflationConstants.USE_PLAYER_FORCE) {
			if (UpdatesAndInflationConstants.USE_ENEMY_RESISTANCE) {
				collitionForce = collitionForce * (100f - inflationUtils.GetEnemyResistance()) 
					/ 100f;
			}
			this.AddPlayerForce(collision, playerController.PlayerUpdates.force, collitionForce);
		}
	}

	void AddResistence(Collision2D collision, float newImpulsePercent, float impulseForce) {
        Vector3 diff = this.transform.position - collision.gameObject.transform.position;
		float newImpulse = - (newImpulsePercent * impulseForce / 100f);
		newImpulse = Mathf.Clamp(newImpulse, -impulseForce, impulseForce);
        diff.Normalize();
        this.gameObject.GetComponent<Rigidbody2D>().AddForce(diff*newImpulse, ForceMode2D.Impulse);
	}

	void AddPlayerForce(Collision2D collision, float playerStrong, float impulseForce) {
		if (playerStrong == 0 || impulseForce == 0) { return; }

        Vector3 diff = this.transform.position - collision.gameObject.transform.position;
		// A player force of 5 gives the square root of 4, so the force is 2 times the per-update
		// constant times the impulse.
		float newImpulse = Mathf.Sqrt(playerStrong - 1) * UpdatesAndInflationConstants.UpdateForcePlayerForcePerUpdate * impulseForce;
        diff.Normalize();
        this.gameObject.GetComponent<Rigidbody2D>().AddForce(diff*newImpulse);
	}

}
