/*
 * Launches one missile from every fire pivot along that pivot's own rotation. Speed, lifetime and
 * turn rate are each randomised by ±10% before Init.
 */
using UnityEngine;

public class Weapon_HostileMissileMulti : WeaponHostile
{
	public AudioSource incomingAudio;

	public override void Fire()
	{
		base.Fire();
		
		if(incomingAudio)
			incomingAudio.Play();

        Quaternion q = m_COTransform.rotation;
        if (!inheritRotation)	q = Quaternion.Euler(0, 180.0f, 0);

		BulletMissile bullet;
		foreach(Transform t in _FirePivots){
			bullet = (BulletMissile)CreateBullet(t.position, t.rotation * Vector3.forward*_BulletSpeed);
			if (bullet != null)
			{		
				bullet.startSpeed = _BulletSpeed * Random.Range(0.9f, 1.1f);
				bullet.ttl *= Random.Range(0.9f, 1.1f);
				bullet.startDRot *= Random.Range(0.9f, 1.1f);
				bullet.Init();
			}
		}
	}
	/// <summary>
	/// Left empty so the weapon stays put instead of hopping between pivots after each shot.
	/// </summary>
	protected override void SetFirePivot(int nIdx)
	{
	}
}
