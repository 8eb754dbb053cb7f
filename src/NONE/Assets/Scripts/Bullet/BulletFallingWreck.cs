/*
 * When this trigger touches an object tagged EnvObj whose rigidbody carries a live Enemy, it deals
 * 1000 damage at that enemy's position and raises EventDestroyedEnvObj.
 */
using UnityEngine;
using System;

public class BulletFallingWreck : MonoBehaviour {

    public static event Action<Enemy> EventDestroyedEnvObj;

	void OnTriggerEnter(Collider other) {
		if (other.gameObject.CompareTag("EnvObj")) {
			// Assumes the tagged collider has an attached rigidbody.
			var enemy = other.attachedRigidbody.GetComponent<Enemy>();
			if (enemy != null && !enemy.IsDestroyed) {
				enemy.TakeDamage(1000, enemy.Position);
                if (EventDestroyedEnvObj != null)
                    EventDestroyedEnvObj(enemy);
			}
		}
	}
}
