using UnityEngine;
using Xunit;

// J14: an enemy's weapon fires bullets at its rate with its damage, and stops when the game is over.
public class WeaponTests
{
	public WeaponTests()
	{
		Engine.Reset();
	}

	[Fact]
	public void AnEnemysWeaponFiresBulletsDownTheScreenUntilTheGameIsOver()
	{
		Stage coStage = StageBuilder.MakeStage();
		GameCamera coCamera = StageBuilder.MakeCamera();

		GameObject goBullet = new GameObject("Bullet");
		goBullet.SetActive(false);
		BulletSimple coBulletPrefab = goBullet.AddComponent<BulletSimple>();
		coBulletPrefab.ttl = 10.0f;

		GameObject goEnemy = new GameObject("Cannon");
		goEnemy.SetActive(false);
		Enemy coEnemy = goEnemy.AddComponent<Enemy>();
		coEnemy.speed = 0.0f;
		GameObject goWeapon = new GameObject("Weapon");
		goWeapon.transform.parent = goEnemy.transform;
		Weapon_HostileSingleShot coWeapon = goWeapon.AddComponent<Weapon_HostileSingleShot>();
		coWeapon._BulletPrefab = coBulletPrefab;
		coWeapon._BulletSpeed = 4.0f;
		coWeapon._BulletDamage = 3.0f;
		coWeapon._FirePivots = new Transform[0];
		coWeapon.inheritRotation = false;
		coEnemy.weaponSlots = new Enemy.WeaponSlot[] { new Enemy.WeaponSlot { pivot = goWeapon.transform, weapon = coWeapon, fireRate = 0.5f } };
		goEnemy.transform.position = new Vector3(0.0f, 0.0f, 1.0f);
		Assert.True(coCamera.IsInsideFrustrum(goEnemy.transform.position));
		goEnemy.SetActive(true);

		StageBuilder.SendShipIn();
		Engine.Run(1.05f, 0.1f);

		BulletSimple[] bullets = Object.FindObjectsOfType<BulletSimple>();
		Assert.Equal(2, bullets.Length);
		foreach (BulletSimple coBullet in bullets)
		{
			Assert.False(coBullet.projectedByPlayer);
			Assert.Equal(3.0f, coBullet.Damage);
			Assert.True(coBullet.transform.position.z < 1.0f);		// down the screen, towards the ship
		}

		// the ship is lost: the weapon stops
		coStage.EvGameOver();
		Assert.False(coWeapon.enabled);
		int nBullets = Object.FindObjectsOfType<BulletSimple>().Length;
		Engine.Run(1.0f, 0.1f);
		Assert.True(Object.FindObjectsOfType<BulletSimple>().Length <= nBullets);
	}
}
