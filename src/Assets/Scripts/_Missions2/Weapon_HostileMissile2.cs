/*
 * Launches two missiles at mirrored offsets on each side of the weapon, and reports the missile
 * prefab's end speed as its default speed.
 */
using UnityEngine;

public class Weapon_HostileMissile2 : WeaponHostile
{
	public float _Offset;
	
	protected override void Start()
	{
        base.Start();

		// The cast assumes the bullet prefab is a BulletMissile.
		BulletMissile bm = (BulletMissile)_BulletPrefab;
		if(bm)
			m_fDefaultSpeed = bm.endSpeed;
    }
    public override void Fire()
	{
        base.Fire();

        Quaternion q = m_COTransform.rotation;
        if (!inheritRotation)	q = Quaternion.Euler(0,180.0f,0);

        // Rotated by q, so the pair spreads along the firing frame's right axis at plus and minus
        // _Offset.
        var vOffset = Vector3.right * _Offset;

		BulletMissile bullet = (BulletMissile)CreateBullet(m_COTransform.position - q * vOffset, q * Vector3.forward * _BulletSpeed);
		if (bullet != null)
		{		
			bullet.startSpeed = _BulletSpeed;
		}
		bullet = (BulletMissile)CreateBullet(m_COTransform.position + q * vOffset,q* Vector3.forward*_BulletSpeed);
		if (bullet != null)
		{		
			bullet.startSpeed = _BulletSpeed;
		}
    }
}
