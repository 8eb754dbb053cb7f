/*
 * Launches one EMP missile per shot along the weapon's facing, with an optional ammo limit.
 */
using UnityEngine;

public class Weapon_HostileMissileEMP : WeaponHostile
{
	public AudioSource incomingAudio;
    /// <summary>
    /// Zero or less means unlimited. A positive value counts down, and the component disables
    /// itself at zero, e.g. 2 allows two shots.
    /// </summary>
    public int _Ammo = -1;

	public override void Fire()
	{
		base.Fire();
		
		if(incomingAudio)
			incomingAudio.Play();

        Quaternion q = m_COTransform.rotation;

        if (!inheritRotation)	q = Quaternion.Euler(0, 180.0f, 0);

        BulletMissileEMP bullet = (BulletMissileEMP)CreateBullet(m_COTransform.position, q * Vector3.forward*_BulletSpeed);
		if (bullet != null)
		{		
			bullet.startSpeed = _BulletSpeed;
		}

        if (_Ammo>0)
        {
            if (--_Ammo<=0)
            {
                enabled = false;
            }
        }
	}
}
