/*
 * Laser beam: while enemies stay inside its trigger, it damages each visible, undestroyed one
 * every physics step and counts the kills. Animation events drive it: TurnOn resets the count,
 * shows the object, starts the sound and plays the show clip; TurnOff plays the return clip;
 * Deactivate stops the sound, hides it and raises EventLaserDeactivated.
 */
using System;
using UnityEngine;

public class BulletLaser : Bullet
{
	private float laserDamage;
	public float volume;
	public ParticleSystem[] emitters;

    public static event Action<BulletLaser> EventLaserDeactivated;

    SfxStage m_sfxBeam;

	int m_nNumKilledEnemies;
	public int NumKilledEnemies { get { return m_nNumKilledEnemies; } }

	protected override void Awake() {
		base.Awake();

		m_sfxBeam = gameObject.GetComponent<SfxStage>();
	}

	protected override void Start () {
		base.Start();
		
		foreach (ParticleSystem a in emitters)
		{
			a.enableEmission = false;
		}
		
		// Start runs once per object, so the card modifier is applied once, not on each TurnOn.
		Damage *= TSingleton<CardsManager>.singleton.LaserForceModificator;
		
	}

	protected override void Update () {
		base.Update();
		m_sfxBeam.SetVolume(volume);
		// OnTriggerStay runs per physics step, so damage is per step: Damage 50 with a 0.02 step
		// gives 1.
		laserDamage = Damage * Time.fixedDeltaTime;
	}

	void OnTriggerStay(Collider other) {
		if(other.attachedRigidbody)
		{
			var enemy = other.attachedRigidbody.GetComponent<Enemy>();
			if(enemy != null && enemy.isVisible && !enemy.IsDestroyed) {
                enemy.TakeDamage(laserDamage);
				
				// Checked after TakeDamage, so only the step that destroys the enemy counts it.
				if(enemy.IsDestroyed) {
					GameStatistics.LaserUnitsDestroyed ++;
					++m_nNumKilledEnemies;
				}
			}
		}
	}

	#region Animation events

	public void TurnOn() {
		m_nNumKilledEnemies = 0;

		gameObject.SetActive(true);
		m_sfxBeam.Play(null, 1f, 1f);
        animation.Play("LaserShow");
    }

	public void TurnOff() {
		if(animation)
		{
			animation.Play("LaserGoHome");
		}
	}

	void EnableEmitter( int index)
	{
		emitters[index].enableEmission = true;
	}

	void DisableEmitter( int index)
	{
		emitters[index].enableEmission = false;
	}

	void Deactivate() {
		m_sfxBeam.Stop();
		gameObject.SetActive(false);

        if (EventLaserDeactivated != null)
            EventLaserDeactivated(this);
	}

	#endregion
}
