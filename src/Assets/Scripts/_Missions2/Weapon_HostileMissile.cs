/*
 * Runs the base fire logic, plays an incoming warning sound, and launches one missile from the
 * position cached in LateUpdate. The missile flies along the weapon's facing, or a fixed 180° yaw,
 * and its launch speed is recorded on it.
 */
using UnityEngine;

public class Weapon_HostileMissile : WeaponHostile
{
	public AudioSource incomingAudio;

	public override void Fire()
	{
		base.Fire();
		
		if(incomingAudio)
			incomingAudio.Play();

        Quaternion q = m_COTransform.rotation;
        if (!inheritRotation)	q = Quaternion.Euler(0, 180.0f, 0);

		// The velocity is the facing direction times the stage-scaled bullet speed.
		BulletMissile bullet = (BulletMissile)CreateBullet(m_vPosition, q * Vector3.forward*_BulletSpeed);
		if (bullet != null)
		{		
			bullet.startSpeed = _BulletSpeed;
		}
	}
}
