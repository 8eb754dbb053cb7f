using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Enemies (J14): durability, damage, destruction with points, waves, escapes and their weapons.
public class EnemyTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this resets the shared static run and save
	/// state before every test.
	/// </summary>
	public EnemyTests()
	{
		TestRun.Reset();
		SaveGame.ResetSave();
	}

	// J14
	[Fact]
	public void AnEnemyTakesDamageWithTheStagesDurabilityAndGivesItsPointsWhenDestroyed()
	{
		Stage coStage = Levels.BuildStage();
		// Max health is the unit's base times this multiplier: 10 x 2.0 = 20.
		coStage._DurabilityMultiplierNormal = 2.0f;
		StageBuilder.SendShipIn();

		Enemy coEnemy = StageBuilder.MakeEnemy<Enemy>(10.0f, 150);
		// The multiplier is applied on the first frame, so MaxHealth is read only after this step.
		Engine.Step(0.1f);
		Assert.Equal(20.0f, coEnemy.MaxHealth);

		List<float> healths = new List<float>();
		List<Enemy> killed = new List<Enemy>();
		List<Enemy> destroyed = new List<Enemy>();
		coEnemy.EventEnemyHealthChanged += (h, max) => healths.Add(h);
		coEnemy.EventEnemyDestroyed += e => destroyed.Add(e);
		System.Action<Enemy> onKilled = e => killed.Add(e);
		// The event is static, so the handler is removed in the finally block; a later test's
		// kills would otherwise land in this list.
		Enemy.onKilledEvent += onKilled;
		try
		{
			// The first hit of 15 of 20 leaves 5, and no points are given yet.
			coEnemy.TakeDamage(15.0f);
			Assert.False(coEnemy.IsDestroyed);
			Assert.Equal(0, coStage.Points);

			// The second hit of 15 ends at 0, not -10, as the recorded healths show.
			coEnemy.TakeDamage(15.0f);
			Assert.True(coEnemy.IsDestroyed);
			Assert.Equal(new[] { 5.0f, 0.0f }, healths);
			Assert.Equal(new[] { coEnemy }, killed);
			Assert.Equal(150, coStage.Points);
			Assert.Equal(1, coStage._Stats_UnitsDestroyed);

			// no more damage, no second kill
			coEnemy.TakeDamage(15.0f);
			Assert.Single(killed);

			// the unit is removed at the end of the frame
			Engine.Step(0.1f);
			Assert.Equal(new[] { coEnemy }, destroyed);
			// The comparison uses Unity's overloaded equality, which is true once the object is
			// destroyed.
			Assert.True(coEnemy == null);
		}
		finally
		{
			Enemy.onKilledEvent -= onKilled;
		}
	}

	[Fact]
	public void AWaveDestroyedByTheEnergyShieldGivesItsPointsAndTellsIt()
	{
		Stage coStage = Levels.BuildStage();
		StageBuilder.SendShipIn();
		Wave coWave = Levels.BuildWave(2, 1000);

		Enemy[] units = new Enemy[2];
		for (int i = 0; i < units.Length; i++)
		{
			// Each unit has 1 health and is worth 10 points.
			units[i] = StageBuilder.MakeEnemy<Enemy>(1.0f, 10);
			units[i].RegisterParentWave(coWave);
		}
		Engine.Step(0.1f);

		int nShieldWaves = 0;
		System.Action onShield = () => nShieldWaves++;
		Wave.EventWaveDestroyedByEnergyShield += onShield;
		try
		{
			// what the ship does when it rams a unit with its energy shield on
			foreach (Enemy coEnemy in units)
			{
				// The damage is far above the 1 health, so every unit dies. The flag is set after
				// the hit, the way the ship sets it when ramming.
				coEnemy.TakeDamage(10000.0f);
				if (coEnemy.IsDestroyed)
					coEnemy.IsDestroyedByEnergyShield = true;
			}
			// The wave is judged on the next frame, not at the last kill.
			Assert.False(coWave.isWaveDestroyed());

			Engine.Step(0.1f);
			Assert.True(coWave.isWaveDestroyed());
			Assert.Equal(1, nShieldWaves);
			Assert.Equal(1, coStage._Stats_WavesDestroyed);
			// 2 x 10 for the units, then the wave's 1000
			Assert.Equal(20 + 1000, coStage.Points);
		}
		finally
		{
			Wave.EventWaveDestroyedByEnergyShield -= onShield;
		}
	}

	[Fact]
	public void AUnitThatFliesItsTrajectoryOutEscapesAndBreaksTheChain()
	{
		Stage coStage = Levels.BuildStage();
		Levels.BuildGameCamera();
		StageBuilder.SendShipIn();
		Wave coWave = Levels.BuildWave(2, 1000);
		coWave.PrzyklejonaDoEkranu = false;		// the path does not scroll with the camera

		Enemy coEnemy = StageBuilder.MakeEnemy<Enemy>(1.0f, 10);
		coEnemy.speed = 10.0f;
		coEnemy.RegisterParentWave(coWave);
		// The path is (0,0), (0,2), (2,2) in x and z, 4 long. At speed 10 each 0.1 s step covers
		// 1, so three steps reach (1,2), and the 0.2 s step goes past the end at 5 of 4.
		coEnemy.RegisterTrajectory(new Trajektoria("# x z\n0 0\n0 2\n2 2", Vector3.zero, Vector3.one));
		Assert.Equal(Vector3.zero, coEnemy.Position);

		List<Enemy> escaped = new List<Enemy>();
		System.Action<Enemy> onEscaped = e => escaped.Add(e);
		Enemy.onEnemyEscaped += onEscaped;
		try
		{
			// These 3 pending chain points must never reach Points when the unit escapes.
			coStage.AddPornoPoints(3);

			Engine.Step(0.1f);		// 1 of the path's 4
			Assert.Equal(new Vector3(0.0f, 0.0f, 1.0f), coEnemy.Position);
			Assert.Empty(escaped);

			Engine.Step(0.1f);
			Engine.Step(0.1f);
			Assert.Equal(new Vector3(1.0f, 0.0f, 2.0f), coEnemy.Position);

			Engine.Step(0.2f);
			Assert.Equal(new[] { coEnemy }, escaped);
			Assert.Equal(0, coStage.Points);

			// the points of the chain are lost
			coStage.UsePornoPoints();
			coStage.AddPoints(10);
			Assert.Equal(10, coStage.Points);
		}
		finally
		{
			Enemy.onEnemyEscaped -= onEscaped;
		}
	}

	// A boss's body takes no hits while its towers stand; a tower that the ship rams down is gone at once, with nothing
	// logged, and the body takes the hits.
	[Fact]
	public void ADestroyedTowerIsGoneAndTheBossTakesTheHits()
	{
		Levels.BuildStage();
		Levels.BuildBonusManager();
		Player coShip = Levels.BuildShip<Player>(Levels.BuildGameCamera(), Levels.BuildBulletPrefab(), 1.0f);
		StageBuilder.SendShipIn();
		// The 3 s let the ship finish flying in before the boss appears.
		Engine.Run(3.0f, 0.05f);
		// The boss is built under an inactive parent and copied out, so only the copy runs.
		Boss coBoss = (Boss)Object.Instantiate(Levels.BuildBoss(Levels.Inactive("Prefabs", null).transform));
		Enemy coTower = coBoss.towerSlots[0].pivot.GetComponent<Enemy>();
		List<Enemy> destroyed = new List<Enemy>();
		coTower.EventEnemyDestroyed += e => destroyed.Add(e);
		Engine.Step(0.05f);
		Assert.False(coBoss.rigidbody.detectCollisions);

		string strLog = TestRun.Log(() =>
		{
			// Each step puts the boss onto the ship to ram the tower. The loop gives up after 10
			// steps and ends early once the tower is destroyed.
			for (int i = 0; i < 10 && destroyed.Count == 0; ++i)
			{
				coBoss.transform.position = coShip.Position;
				Engine.Step(0.05f);
			}
		});
		Assert.Equal(new[] { coTower }, destroyed);
		Assert.True(coBoss.rigidbody.detectCollisions);
		Assert.DoesNotContain("Exception", strLog);
		Engine.Step(0.05f);
		Assert.True(coTower == null);
	}

	// An enemy's weapon fires bullets at its rate with its damage, and stops when the game is over.
	[Fact]
	public void AnEnemysWeaponFiresBulletsDownTheScreenUntilTheGameIsOver()
	{
		Stage coStage = Levels.BuildStage();
		GameCamera coCamera = Levels.BuildGameCamera();

		GameObject goBullet = new GameObject("Bullet");
		goBullet.SetActive(false);
		BulletSimple coBulletPrefab = goBullet.AddComponent<BulletSimple>();
		// A ttl of 10 keeps bullets alive past the 1.05 s run, so none expire before they are
		// counted.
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
		// With this slot's fireRate of 0.5, the 1.05 s run must give exactly two bullets. The
		// extra 0.05 s keeps the shot due at 1.0 s inside the run despite float steps.
		coEnemy.weaponSlots = new Enemy.WeaponSlot[] { new Enemy.WeaponSlot { pivot = goWeapon.transform, weapon = coWeapon, fireRate = 0.5f } };
		goEnemy.transform.position = new Vector3(0.0f, 0.0f, 1.0f);
		// The enemy must be in view for this test, so this is checked before it is activated.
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
		// Bullets may leave or expire after game over, but no new ones may appear.
		Assert.True(Object.FindObjectsOfType<BulletSimple>().Length <= nBullets);
	}
}
