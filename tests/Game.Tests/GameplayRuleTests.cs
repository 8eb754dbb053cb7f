using System.Linq;
using UnityEngine;
using Xunit;

// The rules that the flight rests on (J12, J13, J15, J17, J19, J31): the ship's health and its shields, bonuses,
// the weapons' levels, failed missions and the co-op revive.
public class GameplayRuleTests
{
	/// <summary>
	/// Static settings and the save outlive a test, so each test starts from stage 1, normal,
	/// default difficulty and a single ship.
	/// </summary>
	public GameplayRuleTests()
	{
		TestRun.Reset();
		SaveGame.ResetSave();
		GameSettings.SelectedStage = 1;
		GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
		GameSettings.SelectedDifficulty = EGameDifficulty.Default;
		GameSettings.CooperativeMode = false;
	}

	// A stage's level: the stage, the game camera with its fx (a lost ship shakes it) and the bonus manager with
	// the points popup and the single-shot bonus that a lost ship drops.
	internal static Stage MakeLevel()
	{
		Stage coStage = Levels.BuildStage();
		Levels.BuildGameCamera();
		Levels.BuildBonusManager();
		return coStage;
	}

	// A bonus that lies still where it is put (go: a prefab, or an object of the scene at its place).
	static T AddBonus<T>(GameObject go) where T : Bonus
	{
		go.AddComponent<SphereCollider>().radius = 0.2f;
		T coBonus = go.AddComponent<T>();
		coBonus.Spread = 0.0f;
		return coBonus;
	}

	static T MakeBonus<T>(Vector3 vPosition) where T : Bonus
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.position = vPosition;
		return AddBonus<T>(go);
	}

	// The ship sent in and flying (weapons on after 2 s).
	static Player FlyShipIn(Player coShip)
	{
		// The pointer sits mid-screen, a fifth up from the bottom. The 3 s run outlasts the 2 s
		// before the weapons turn on.
		Engine.SetMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.2f, 0.0f));
		StageBuilder.SendShipIn();
		Engine.Run(3.0f, 0.05f);
		Assert.True(coShip.IsFlying);
		return coShip;
	}

	// A hostile bullet lying at vPosition.
	static void MakeHostileBullet(Vector3 vPosition, float fDamage)
	{
		GameObject go = new GameObject("HostileBullet");
		// Built inactive and enabled only once ttl and damage are set, so whatever the bullet does
		// on enabling already sees them.
		go.SetActive(false);
		go.transform.position = vPosition;
		go.AddComponent<SphereCollider>().radius = 0.1f;
		BulletSimple coBullet = go.AddComponent<BulletSimple>();
		coBullet.ttl = 5.0f;
		coBullet.Damage = fDamage;
		go.SetActive(true);
	}

	// The shield's upgrade sets the ship's health; hits count only once the ship flies, the energy shield keeps it
	// whole while it is on (but for its penetration), and the hit that takes the rest destroys the ship: game over.
	[Fact]
	public void HitsLowerTheShipsHealthButNotUnderTheEnergyShieldAndTheLastEndsTheGame()
	{
		Stage coStage = MakeLevel();
		// Gives a health of 15 here, against 11 with no upgrade (next test).
		SaveGame.UpgradeLevelShield = 4;		// half the way to twice the base
		SaveGame.UpgradeLevelEnergyShield = 0;
		Player coShip = Levels.BuildShip<Player>(GameCamera.singleton, Levels.BuildBulletPrefab(), 1.0f);
		int nTookDamage = 0;
		System.Action<Player> onDamage = p => nTookDamage++;
		Player.EventShipTookDamage += onDamage;
		try
		{
			StageBuilder.SendShipIn();
			Assert.Equal(15.0f, coShip.Shield);
			// Damage taken while the ship is still flying in is ignored.
			coShip.TakeDamage(5.0f, coShip.Position);		// flying in
			Assert.Equal(15.0f, coShip.Shield);

			FlyShipIn(coShip);
			// Put on the ship, so a single 0.05 s step lands the hit: 15 - 4 = 11, and the bullet
			// is used up.
			MakeHostileBullet(coShip.Position, 4.0f);
			Engine.Step(0.05f);
			Assert.Equal(11.0f, coShip.Shield);
			Assert.Equal(1, nTookDamage);
			Assert.True(coStage._Stats_ShipTookDamage);		// no untouched bonus
			Assert.DoesNotContain(Object.FindObjectsOfType<BulletSimple>(), b => b.name == "HostileBullet");

			Object.FindObjectOfType<ShipEquipment_EnergyShield>().ActivateOnce();
			coShip.TakeDamage(5.0f, coShip.Position);
			Assert.Equal(11.0f, coShip.Shield);
			// Only the penetrating share passes the energy shield: 4 * 0.5 = 2, so 11 drops to 9.
			coShip.TakeDamage(4.0f, coShip.Position, 0.5f);
			Assert.Equal(9.0f, coShip.Shield);

			Engine.Run(3.2f, 0.05f);		// the energy shield is off (3 s at its first level)
			coShip.TakeDamage(8.0f, coShip.Position);
			// 9 - 8 = 1 keeps the game running. The next point takes the last of the health and
			// ends it.
			Assert.Equal(1.0f, coShip.Shield);
			Assert.True(coStage.isGameActive());
			coShip.TakeDamage(1.0f, coShip.Position);
			Assert.True(coStage.isGameOver());
			Assert.False(coShip.gameObject.activeSelf);
		}
		finally
		{
			// The event is static, so the handler must be removed or it would keep counting in
			// later tests.
			Player.EventShipTookDamage -= onDamage;
		}
	}

	// A shield bonus repairs a damaged ship by its shields, no further than the ship's health; taken by a whole ship it
	// gives its points instead.
	[Fact]
	public void AShieldBonusRepairsTheShipOrGivesItsPointsWhenTheShipIsWhole()
	{
		Stage coStage = MakeLevel();
		coStage._EnableWeapons = false;
		Player coShip = FlyShipIn(Levels.BuildShip<Player>(GameCamera.singleton, Levels.BuildBulletPrefab(), 1.0f));
		// 11 - 6 = 5.
		coShip.TakeDamage(6.0f, coShip.Position);
		Assert.Equal(5.0f, coShip.Shield);

		float[] shields = new float[3];
		for (int i = 0; i < shields.Length; i++)
		{
			BonusShield coBonus = MakeBonus<BonusShield>(coShip.Position);
			coBonus.Shields = 4;
			coBonus._Points = 300;
			Engine.Run(0.1f, 0.05f);
			// A destroyed Unity object compares equal to null, so this shows the bonus was taken.
			Assert.True(coBonus == null);
			shields[i] = coShip.Shield;
		}
		// 5 + 4 = 9, then 9 + 4 = 13 capped at 11. The third bonus meets a whole ship and gives
		// its 300 points instead, which are the only points scored.
		Assert.Equal(new[] { 9.0f, 11.0f, 11.0f }, shields);
		Assert.Equal(300, coStage.Points);
	}

	// An energy shield bonus gives a ship without one its energy shield, with the charge collected.
	[Fact]
	public void AnEnergyShieldBonusGivesTheShipItsEnergyShield()
	{
		MakeLevel()._EnableWeapons = false;
		Player coShip = FlyShipIn(Levels.BuildShip<Player>(GameCamera.singleton, Levels.BuildBulletPrefab(), 1.0f));
		Assert.Null(Object.FindObjectOfType<ShipEquipment_EnergyShield>());

		MakeBonus<BonusEnergyShield>(coShip.Position);
		Engine.Run(0.1f, 0.05f);
		Assert.Equal(1, SaveGame.CollectedNumEnergyShield);
		Object.FindObjectOfType<ShipEquipment_EnergyShield>().ActivateOnce();
		coShip.TakeDamage(5.0f, coShip.Position);
		// Under the active energy shield, a 5-point hit leaves the ship at full health.
		Assert.Equal(coShip.CurrentMaxShield, coShip.Shield);
	}

	// The single shot's upgrade level picks its bullet and its damage (the level's share of the way to the next weapon
	// level); each single-shot bonus shortens the time between shots, up to the last upgrade; a lost ship drops the
	// upgrades it collected as bonuses.
	[Fact]
	public void TheSingleShotsLevelPicksItsBulletAndItsBonusesRaiseTheRateUntilTheShipIsLost()
	{
		Stage coStage = MakeLevel();
		SaveGame.UpgradeLevelSingleShot = 1;
		Player coShip = FlyShipIn(Levels.BuildShip<Player>(GameCamera.singleton, Levels.BuildBulletPrefab(), 2.0f));
		int nShots = coStage._Stats_ShotsFired;
		Engine.Run(2.0f, 0.05f);
		int nSlowShots = coStage._Stats_ShotsFired - nShots;
		// A range rather than one count, to absorb the 0.05 s stepping.
		Assert.InRange(nSlowShots, 7, 9);
		BulletSimple[] bullets = Object.FindObjectsOfType<BulletSimple>();
		Assert.NotEmpty(bullets);
		Assert.All(bullets, b => Assert.StartsWith("PlayerBullet1", b.name));
		Assert.All(bullets, b => Assert.Equal(2.2f, b.Damage, 3));		// 2 + (4 - 2) / 10

		Assert.Equal(0, coShip.GetSingleShotFireRate());
		// One bonus more than the 10 upgrades, to show the rate stops at the last.
		for (int i = 0; i < 11; i++)
		{
			MakeBonus<BonusSingleShot>(coShip.Position);
		}
		Engine.Step(0.05f);
		Assert.Equal(10, coShip.GetSingleShotFireRate());		// the last of the 10 upgrades
		nShots = coStage._Stats_ShotsFired;
		Engine.Run(2.0f, 0.05f);
		// At the last upgrade the ship fires about twice as often as at the start.
		Assert.InRange(coStage._Stats_ShotsFired - nShots, 2 * nSlowShots - 3, 2 * nSlowShots + 1);

		Assert.Empty(Object.FindObjectsOfType<BonusSingleShot>());
		coShip.TakeDamage(100.0f, coShip.Position);
		Assert.True(coStage.isGameOver());
		// All 11 bonuses were taken, but the lost ship drops one per upgrade held: 10.
		Assert.Equal(10, Object.FindObjectsOfType<BonusSingleShot>().Length);
	}

	// The missions are judged when the stage is completed: a hit fails "take no damage", a human left behind fails
	// "save all humans", too few stars fail "collect 50% of the stars" (a third passes 30%); a mission done before stays done.
	[Fact]
	public void MissionsFailWhenTheShipIsHitAHumanIsLeftOrTooFewStarsAreCollected()
	{
		Stage coStage = MakeLevel();
		coStage._EnableWeapons = false;
		GameObject go = new GameObject("MissionsManager");
		// Inactive until the missions are set, so the manager's start-up sees them.
		go.SetActive(false);
		MissionsManager coMissions = go.AddComponent<MissionsManager>();
		TMission[] missions =
		{
			Levels.Inactive("NoDamageDone", null).AddComponent<MissionTakeNoDamage>(),
			Levels.Inactive("NoDamage", null).AddComponent<MissionTakeNoDamage>(),
			Levels.Inactive("SaveHumans", null).AddComponent<MissionSaveAllHumans>(),
			Levels.Inactive("Stars30", null).AddComponent<MissionCollectStarsPercent>(),
			Levels.Inactive("Stars50", null).AddComponent<MissionCollectStarsPercent>()
		};
		((MissionCollectStarsPercent)missions[3])._PercentStarsToComplete = 30;
		((MissionCollectStarsPercent)missions[4])._PercentStarsToComplete = 50;
		coMissions._GameMissions = new MissionsManager.LevelMissionsContainer[] { new MissionsManager.LevelMissionsContainer { _Missions = missions } };
		go.SetActive(true);
		string strDone = MissionsManager.GetNameForMission(1, 0, EGameDifficulty.Default, GameSettings.EStageType.NORMAL);
		// Mission 0 is saved as done beforehand. It must stay done despite the hit and not count
		// as just completed.
		PlayerPrefsWrapper.SetInt(strDone, 1);

		Player coShip = Levels.BuildShip<Player>(GameCamera.singleton, Levels.BuildBulletPrefab(), 1.0f);
		Engine.SetMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.2f, 0.0f));
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		// Where the pointer's ray meets the plane y = 0: t = -origin.y / direction.y.
		Vector3 vPointer = ray.origin + ray.direction * (-ray.origin.y / ray.direction.y);
		Human coNear = HumanTests.MakeHuman(vPointer + new Vector3(0.0f, 0.0f, 3.0f));		// where the stage's scroll takes the ship
		// Four units to the side, off the ship's path, so only 1 of the 2 humans is rescued.
		HumanTests.MakeHuman(vPointer + new Vector3(4.0f, 0.0f, 0.0f));
		Boss coBoss = StageBuilder.MakeBoss(100);
		FlyShipIn(coShip);
		// The one star collected is then a third of the stage's stars, about 33%: enough for 30%,
		// not for 50%.
		coStage.AddExtraStageStars(3);
		Assert.Equal(2, coStage._Stats_HumansTotal);

		MakeBonus<BonusStar>(coShip.Position).Type = eBonusType.Star;
		Engine.Run(1.0f, 0.05f);
		Assert.True(coNear == null);
		Assert.Equal(1, coStage._Stats_HumanRescued);
		Assert.Equal(1, coStage._Stats_StarsCollected);
		// A single point of damage is enough to fail "take no damage".
		coShip.TakeDamage(1.0f, coShip.Position);

		// The boss's loss completes the stage, and the missions are judged within the next 1.2 s.
		coBoss.TakeDamage(1.0f, Vector3.zero);
		Engine.Run(1.2f, 0.1f);
		Assert.Equal(new[] { true, false, false, true, false }, coMissions._Missions.Select(m => m.Completed).ToArray());
		// Only the 30% stars mission is newly done. Mission 0 was done before this run.
		Assert.Equal(new[] { false, false, false, true, false }, coMissions._Missions.Select(m => m.JustCompleted).ToArray());
		Assert.Equal(1, PlayerPrefsWrapper.GetInt(strDone, 0));
		// A failed mission leaves no saved completion.
		Assert.Equal(0, PlayerPrefsWrapper.GetInt(MissionsManager.GetNameForMission(1, 1, EGameDifficulty.Default, GameSettings.EStageType.NORMAL), 0));
	}

	// In co-op a lost ship comes back after the revive delay while the other flies, whole and safe from hits for the
	// revive time (with the ghost card it flies on as a ghost until then); the game is over only when both are lost,
	// and then neither comes back.
	[Fact]
	public void InCoopALostShipComesBackWhileTheOtherFliesAndBothLostEndTheGame()
	{
		PlayerPrefsWrapper.SetIntSecure("CCard7", 1);
		Stage coStage = MakeLevel();
		coStage._ReviveDelay = 1.0f;
		// Short delay and revive time keep the runs below brief.
		coStage._ReviveTime = 1.0f;
		Player coFirst = Levels.BuildShip<Player>(GameCamera.singleton, Levels.BuildBulletPrefab(), 1.0f);
		Levels.BuildStageShips(coStage);
		try
		{
			FlyShipIn(coFirst);
			GameSettings.CooperativeMode = true;		// what the co-op dialog does when a second pad joins
			coStage.EvCreateSecondPlayer(2);
			Player coSecond = Player.secondPlayer;
			Engine.Run(3.0f, 0.05f);
			Assert.True(coSecond.IsFlying);

			coSecond.TakeDamage(100.0f, coSecond.Position);
			Assert.True(coSecond.IsDestroyed);
			Assert.False(coSecond.gameObject.activeSelf);
			Assert.True(coStage.isGameActive());
			PlayerGhost coGhost = Object.FindObjectOfType<PlayerGhost>();
			// The ghost keeps the lost ship's controller index, 2, as passed when the second ship
			// was created.
			Assert.Equal(2, coGhost.ControllerIdx);
			// 1.1 s passes the 1 s revive delay.
			Engine.Run(1.1f, 0.05f);
			Assert.True(coGhost == null);
			Assert.True(coSecond.gameObject.activeSelf);
			Assert.Equal(Player.EState.REVIVING, coSecond.FlyingState);
			Assert.Equal(coSecond.CurrentMaxShield, coSecond.Shield);
			// While reviving, even a 100-point hit leaves the ship whole.
			coSecond.TakeDamage(100.0f, coSecond.Position);
			Engine.Run(1.0f, 0.05f);
			Assert.True(coSecond.IsFlying);
			Assert.Equal(coSecond.CurrentMaxShield, coSecond.Shield);

			coFirst.TakeDamage(100.0f, coFirst.Position);
			Assert.True(coStage.isGameActive());
			coSecond.TakeDamage(100.0f, coSecond.Position);
			Assert.True(coStage.isGameOver());
			// Longer than the revive delay, so neither ship coming back is a real outcome and not
			// just a matter of timing.
			Engine.Run(2.0f, 0.05f);
			Assert.False(coFirst.gameObject.activeSelf);
			Assert.False(coSecond.gameObject.activeSelf);
		}
		finally
		{
			// Co-op is a static setting, so it is switched back off even when an assert fails.
			GameSettings.CooperativeMode = false;
		}
	}
}
