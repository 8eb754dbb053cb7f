/*
 * Wave weapon that never fires on its own; Detonate plays its sound and spawns one hidden,
 * player-flagged bullet at the emitter carrying the weapon's damage.
 */
using UnityEngine;

public class Weapon_HostileWave : WeaponHostile
{
	protected override void LateUpdate()
	{
		//do nothing
	}
	
	public override void Fire()
	{
		//do nothing
	}
	
	public override void Detonate()
	{
		if(audio)
			audio.Play();
		
		Bullet coBullet = (Bullet)Instantiate(_BulletPrefab, m_COTransform.position, Quaternion.identity);
		
		if(coBullet != null)
		{
			coBullet.gameObject.hideFlags = HideFlags.HideAndDontSave;
			coBullet.projectedByPlayer = true;
			coBullet.Damage = _BulletDamage;
		}
	}
} //class Weapon_HostileWave
