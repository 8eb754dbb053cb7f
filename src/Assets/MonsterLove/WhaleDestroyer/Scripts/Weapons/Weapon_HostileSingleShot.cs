using UnityEngine;

//this class launch one bullet at every step
public class Weapon_HostileSingleShot : WeaponHostile
{
	public override void Fire()
	{
		base.Fire();
		Vector3 v = Vector3.forward * _BulletSpeed;		//direction vector
        Quaternion r = m_COTransform.rotation;
        if (!inheritRotation)
        {
            r = Quaternion.Euler(0.0f, 180.0f, 0.0f);
        }
		v = r * v;
		
		CreateBullet(m_COTransform.position, v);
	}
} //class Weapon_HostileSingleShot
