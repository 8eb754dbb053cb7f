using System.Collections.Generic;
using UnityEngine;
using Xunit;

// J12, J13: flying the ship and its weapons.
public class ShipTests
{
	public ShipTests()
	{
		TestRun.Reset();
		SaveGame.ResetSave();
		GameSettings.SelectedStage = 1;
	}

	// J12: with the mouse (taken again after a gamepad) the ship flies to the pointer's point on the main plane,
	// banks on the spring (RK4) while it moves, and the camera slides after it.
	[Fact]
	public void TheShipFollowsTheMouseBanksAndTheCameraFollows()
	{
		Levels.BuildStage();
		GameCamera coCamera = Levels.BuildGameCamera();
		coCamera.LevelWidth = 2.0f;
		new GameObject("GameInput").AddComponent<GameInput>();
		GameInput.IsActive = true;		// as the menus leave it
		Engine.SetJoystickNames("Gamepad A");
		ConsoleDialogBuilder.PushAxis("<Gamepad1_PC> Fire", 1.0f);		// gamepad 2 used in the menus
		// The mouse click after the gamepad press takes the mouse back as the control.
		Engine.SetMouseButton(0, true);
		Engine.Step(0.05f);
		Engine.SetMouseButton(0, false);
		Engine.Step(0.05f);
		Player coShip = Levels.BuildShip<Player>(coCamera, Levels.BuildBulletPrefab(), 1.0f);
		Engine.SetMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.3f, 0.0f));

		StageBuilder.SendShipIn();
		Engine.Run(2.5f, 0.05f);
		Assert.True(coShip.IsFlying);
		float fCameraX = coCamera.LocalPosition.x;
		Assert.InRange(coShip.Position.y, -0.01f, 0.01f);		// down on the main plane

		// the pointer goes right: the ship banks on its way there
		Engine.SetMousePosition(new Vector3(Screen.width * 0.8f, Screen.height * 0.3f, 0.0f));
		float fMaxBank = 0.0f;
		for (int i = 0; i < 40; i++)
		{
			Engine.Step(0.05f);
			// DeltaAngle maps 350 degrees to -10, so the absolute value catches a bank to either
			// side.
			fMaxBank = Mathf.Max(fMaxBank, Mathf.Abs(Mathf.DeltaAngle(0.0f, coShip.ShipModel.localEulerAngles.z)));
		}
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		// This intersects the ray with the plane y = 0: t = -origin.y / direction.y. For example,
		// origin y 10 and direction y -0.5 give t = 20.
		Vector3 vPointer = ray.origin + ray.direction * (-ray.origin.y / ray.direction.y);
		Assert.InRange(coShip.Position.x, vPointer.x - 0.05f, vPointer.x + 0.05f);
		Assert.True(fMaxBank > 5.0f);
		Assert.True(coCamera.LocalPosition.x > fCameraX + 0.1f);

		// settled: level again
		Engine.Run(3.0f, 0.05f);
		Assert.InRange(Mathf.DeltaAngle(0.0f, coShip.ShipModel.localEulerAngles.z), -1.0f, 1.0f);
	}

	// J13: the single shot fires at its rate while the ship flies; a bullet that meets an enemy (the trigger
	// between the bullet's collider and the enemy's body) damages it with the weapon's damage and is gone;
	// the last hit destroys the enemy and gives its points.
	[Fact]
	public void TheShipsBulletsHitAnEnemyAheadAndDestroyIt()
	{
		Stage coStage = Levels.BuildStage();
		GameCamera coCamera = Levels.BuildGameCamera();
		// The last argument, 3.0, is the bullets' damage used in the health check below.
		Levels.BuildShip<Player>(coCamera, Levels.BuildBulletPrefab(), 3.0f);
		Engine.SetMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.2f, 0.0f));
		StageBuilder.SendShipIn();
		Engine.Run(1.5f, 0.05f);
		Assert.Equal(0, coStage._Stats_ShotsFired);		// no weapons while flying in

		Engine.Run(2.0f, 0.05f);
		Assert.True(coStage._Stats_ShotsFired >= 3);
		Vector3 vShip = Player.singleton.Position;

		Enemy coEnemy = StageBuilder.MakeEnemy<Enemy>(10.0f, 100);
		// Unity sends trigger events only when one of the two colliders has a Rigidbody.
		coEnemy.gameObject.AddComponent<Rigidbody>();
		coEnemy.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.0f, 1.0f, 0.5f);
		// The enemy sits 2.5 ahead of the ship in z, in its line of fire.
		coEnemy.transform.position = vShip + new Vector3(0.0f, 0.0f, 2.5f);
		List<float> healths = new List<float>();
		coEnemy.EventEnemyHealthChanged += (h, max) => healths.Add(h);

		Engine.Run(0.6f, 0.05f);
		Assert.NotEmpty(healths);
		// Each hit takes 3 from 10. For example, two hits leave 10 - 3 x 2 = 4.
		Assert.Equal(10.0f - 3.0f * healths.Count, healths[healths.Count - 1], 3);
		// every bullet that hit is gone: none is beyond the enemy
		foreach (BulletSimple coBullet in Object.FindObjectsOfType<BulletSimple>())
		{
			Assert.True(coBullet.transform.position.z < coEnemy.transform.position.z);
		}

		Engine.Run(1.0f, 0.05f);
		Assert.True(coEnemy == null);
		Assert.Equal(100, coStage.Points);
		Assert.Equal(1, coStage._Stats_UnitsDestroyed);
	}
}

// J15: bonuses.
public class BonusTests
{
	public BonusTests()
	{
		TestRun.Reset();
		SaveGame.ResetSave();
		GameSettings.SelectedStage = 1;
	}

	// A destroyed enemy's stars pop out (the bonus manager); the ship's magnet pulls those in its radius
	// to the ship, which collects them on contact: the stage counts them.
	// J15
	[Fact]
	public void TheMagnetPullsTheStarsOfAKilledEnemyToTheShipWhichCollectsThem()
	{
		Stage coStage = Levels.BuildStage();
		// Weapons are off, so the enemy dies only from the TakeDamage call.
		coStage._EnableWeapons = false;
		GameCamera coCamera = Levels.BuildGameCamera();
		Levels.BuildBonusManager();
		// The highest upgrade level is the maximum minus one.
		SaveGame.UpgradeLevelMagnet = UpgradeManager._MaxUpgradeMagnetLvl - 1;		// its widest radius
		Player coShip = Levels.BuildShip<Player>(coCamera, Levels.BuildBulletPrefab(), 1.0f);
		Engine.SetMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.2f, 0.0f));
		StageBuilder.SendShipIn();
		Engine.Run(3.0f, 0.05f);

		Enemy coEnemy = StageBuilder.MakeEnemy<Enemy>(1.0f, 0);
		coEnemy.stars = 3;
		coEnemy.bonusStarsSpread = 0.5f;
		coEnemy.transform.position = coShip.Position + new Vector3(2.0f, 0.0f, 0.0f);		// beside the ship, off its way
		Engine.Step(0.05f);
		coEnemy.TakeDamage(1.0f);
		// The stars pop out a frame after the kill.
		Engine.Step(0.05f);
		Assert.Equal(3, Object.FindObjectsOfType<BonusStar>().Length);
		Assert.Equal(0, coStage._Stats_StarsCollected);

		Engine.Run(2.0f, 0.05f);
		Assert.Equal(3, coStage._Stats_StarsCollected);
		Assert.Equal(3, SaveGame.CurrentNumCollectedStars);		// the hangar's stars
		Assert.Empty(Object.FindObjectsOfType<BonusStar>());
		Assert.Empty(coStage.GetBonusList());
	}
}

// J17: missions of a stage.
public class MissionTests
{
	public MissionTests()
	{
		TestRun.Reset();
		SaveGame.ResetSave();
		GameSettings.SelectedStage = 1;
		// The stage, type and difficulty pick the missions and the prefs key checked below.
		GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
		GameSettings.SelectedDifficulty = EGameDifficulty.Default;
	}

	// The stage's four missions (the start's) start with the stage; when it is completed with every unit destroyed, the
	// "destroy 90%" mission, the fourth, is completed, said and kept for the stage selector; the stars' (none) is not.
	// J17
	[Fact]
	public void TheDestroyMissionIsCompletedWhenTheStageEndsWithItsUnitsDestroyed()
	{
		Stage coStage = Levels.BuildStage();
		MissionsManager coMissions = Levels.BuildMissionsManager();

		Enemy coTower = StageBuilder.MakeEnemy<Enemy>(1.0f, 10);
		Boss coBoss = StageBuilder.MakeBoss(100);
		List<TMission> completed = new List<TMission>();
		System.Action<TMission> onCompleted = m => completed.Add(m);
		TMission.EventMissionCompleted += onCompleted;
		try
		{
			StageBuilder.SendShipIn();
			Assert.Equal(4, coMissions._Missions.Length);
			// Index 3 is the fourth mission, "destroy 90%".
			TMission coDestroy = coMissions._Missions[3];
			Assert.IsType<MissionDestroyObjectsPercent>(coDestroy);
			Assert.False(coDestroy.Completed);

			coTower.TakeDamage(1.0f);
			Engine.Step(0.1f);
			// The boss's hit also takes the point it was hit at.
			coBoss.TakeDamage(1.0f, Vector3.zero);
			Engine.Run(1.2f, 0.1f);

			Assert.True(coStage.isGameCompleted());
			Assert.True(coDestroy.Completed);
			Assert.Contains(coDestroy, completed);
			Assert.False(coMissions._Missions[2].Completed);
			// The key is built from stage 1, mission index 3, the difficulty and the stage type.
			Assert.Equal(2, PlayerPrefsWrapper.GetInt(MissionsManager.GetNameForMission(1, 3, EGameDifficulty.Default, GameSettings.EStageType.NORMAL), 0));
		}
		finally
		{
			TMission.EventMissionCompleted -= onCompleted;
		}
	}
}

// J18: the in-game panels: the enemy's health panel.
public class PanelTests
{
	public PanelTests()
	{
		TestRun.Reset();
		SaveGame.ResetSave();
	}

	// The panel over an enemy shows its health in percent when it is hit, then 0% when it is destroyed,
	// fades out and goes.
	// J18
	[Fact]
	public void TheEnemyPanelShowsTheEnemysHealthAndGoesWithIt()
	{
		Levels.BuildStage();
		StageBuilder.SendShipIn();
		Enemy coEnemy = StageBuilder.MakeEnemy<Enemy>(10.0f, 100);

		GameObject go = new GameObject("EnemyPanel");
		go.SetActive(false);
		go.transform.parent = coEnemy.transform;
		EnemyPanel coPanel = go.AddComponent<EnemyPanel>();
		coPanel._Enemy = coEnemy;
		coPanel._EnemyTransform = coEnemy.transform;
		GameObject goFade = new GameObject("Fade");
		goFade.SetActive(false);
		goFade.transform.parent = go.transform;
		coPanel._FadeInOut = goFade.AddComponent<DialogFadeInOut>();
		// The curve is linear from 0 to 1 over 1 s, so the fade ends within the 1 s run below.
		coPanel._FadeInOut._Animation = new AnimationCurve { keys = new[] { new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 1.0f) } };
		coPanel._FadeInOut._Renderers = new Renderer[0];
		coPanel._FadeInOut._TextRenderers = new TextMesh[0];
		coPanel._FadeInOut._SpriteRenderers = new SpriteRenderer[0];
		coPanel._TextHealthPercent = new GameObject("Text").AddComponent<TextMesh>();
		coPanel._TextHealthPercent.transform.parent = go.transform;
		GameObject goLine = new GameObject("Line");
		goLine.transform.parent = go.transform;
		goLine.AddComponent<MeshFilter>();
		coPanel._LineToShip = goLine.AddComponent<GUILineRenderer>();
		coPanel._RendererHealthBar = new GameObject("Bar").AddComponent<MeshRenderer>();
		coPanel._RendererHealthBar.transform.parent = go.transform;
		go.SetActive(true);
		Engine.Step(0.1f);
		Assert.False(coPanel.Visible);

		// 7.5 of 10 leaves 2.5, which shows as 25%.
		coEnemy.TakeDamage(7.5f);
		Assert.True(coPanel.Visible);
		Assert.Equal("25%", coPanel._TextHealthPercent.text);

		// 5 more is past the 2.5 left, and the panel shows 0%.
		coEnemy.TakeDamage(5.0f);
		Engine.Step(0.1f);		// the unit goes at the end of the frame
		Assert.Equal("0%", coPanel._TextHealthPercent.text);
		Engine.Run(1.0f, 0.1f);		// faded out
		Assert.True(coPanel == null);
	}
}

// J34: camera and visual effects.
public class FxTests
{
	public FxTests()
	{
		TestRun.Reset();
		SaveGame.ResetSave();
		GameSettings.SelectedStage = 1;
	}

	// A destroyed enemy's explosion (its destroy fx) throws its trails, shakes the camera (CameraFX) and goes
	// after its time; the camera comes back to its place when the shake is over.
	// J34
	[Fact]
	public void AnEnemysExplosionThrowsTrailsAndShakesTheCameraForAWhile()
	{
		Levels.BuildStage();
		GameCamera coCamera = Levels.BuildGameCamera();
		Levels.BuildShip<Player>(coCamera, Levels.BuildBulletPrefab(), 1.0f);

		GameObject goTrail = Resources.Load<GameObject>("G5b/ExplodeTrail");
		// The trails live 0.2 s, well inside the 1 s run.
		goTrail.AddComponent<ParticleSystem>().startLifetime = 0.2f;
		goTrail.AddComponent<ExplodeTrail>();
		GameObject goExplosion = Resources.Load<GameObject>("G5b/Explosion");
		ExplodeFX coExplode = goExplosion.AddComponent<ExplodeFX>();
		coExplode._TrailFX = goTrail.GetComponent<ExplodeTrail>();
		// The test expects exactly 3 trails with these bounds.
		coExplode._MinTrails = 3;
		coExplode._MaxTrails = 4;
		// The explosion removes itself after 0.5 s, inside the 1 s run.
		coExplode._SelfDestructTime = 0.5f;
		goExplosion.AddComponent<CameraShakeOnEnable>();

		StageBuilder.SendShipIn();
		Enemy coEnemy = StageBuilder.MakeEnemy<Enemy>(1.0f, 10);
		coEnemy.onDestroyFx = goExplosion;
		Engine.Step(0.05f);
		Transform coMain = Camera.main.transform;
		Vector3 vRest = coMain.localPosition;

		coEnemy.TakeDamage(1.0f);
		Engine.Step(0.05f);
		Assert.Single(Object.FindObjectsOfType<ExplodeFX>());
		Assert.Equal(3, Object.FindObjectsOfType<ExplodeTrail>().Length);
		Assert.True((coMain.localPosition - vRest).magnitude > 0.05f);

		Engine.Run(1.0f, 0.05f);
		Assert.Empty(Object.FindObjectsOfType<ExplodeFX>());
		// The camera must come back exactly to where it was, not only near it.
		Assert.Equal(vRest, coMain.localPosition);
	}
}

// J31: co-op.
public class CoopTests
{
	public CoopTests()
	{
		TestRun.Reset();
		SaveGame.ResetSave();
		GameSettings.SelectedStage = 1;
		GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
		GameSettings.CooperativeMode = false;
	}

	// A second gamepad is plugged in while the co-op dialog is up at the stage's start; its Enter (on a PC pad
	// the "Fire" button of its axis set) joins a second player: the stage's co-op ship takes that gamepad, flies
	// in beside the first and flies with it. Another pad's Enter then joins no one. The first ship flies with the
	// wingmen of its cards.
	// J31
	[Fact]
	public void ASecondPlayerJoinsInFlightWithItsOwnGamepad()
	{
		// Secure prefs, read by the stage ships when they are built.
		PlayerPrefsWrapper.SetIntSecure("CCard2", 1);		// the wingman cards
		PlayerPrefsWrapper.SetIntSecure("CCard3", 1);
		Stage coStage = Levels.BuildStage();
		Player coFirst = Levels.BuildShip<Player>(Levels.BuildGameCamera(), Levels.BuildBulletPrefab(), 1.0f);
		Levels.BuildStageShips(coStage);
		DialogManager coManager = ConsoleDialogBuilder.MakeManager();		// its input on, as the fade screen leaves it
		GameObject goDialog = new GameObject("DialogStartCoop");
		goDialog.SetActive(false);
		DialogStartCoop coDialog = goDialog.AddComponent<DialogStartCoop>();
		coDialog._Components = new TDialogComponent[0];
		coDialog._IconsRoot = Levels.Child("Icons", goDialog.transform);
		coDialog._Player2PressA = Levels.Child("Player2PressA", coDialog._IconsRoot.transform);
		coDialog._Player2Disconnected = Levels.Child("Player2Disconnected", coDialog._IconsRoot.transform);
		goDialog.SetActive(true);
		coManager.AddDialog(coDialog);
		GameInput.LockDefaultGamePad(true);		// as the fade screen does when it loads the stage
		Engine.SetJoystickNames("Gamepad A", "Gamepad B");		// gamepads 2 and 3 beside the keyboard's 1
		Engine.Step(0.05f);

		int nConnected = 0;
		System.Action onConnected = () => nConnected++;
		Stage.EventSecondPlayerConnected += onConnected;
		try
		{
			coDialog.Visible = true;		// what it does when the fade screen's Next is pressed
			StageBuilder.SendShipIn();
			Engine.Run(2.5f, 0.05f);		// the first flies; the dialog hides 3 s after the start
			Assert.True(coFirst.IsFlying);
			ConsoleDialogBuilder.PushAxis("<Gamepad1_PC> Fire", 1.0f);		// gamepad 2's Enter
			ConsoleDialogBuilder.PushAxis("<Gamepad2_PC> Fire", 1.0f);		// one second player only
			// The second Enter must not raise the event again.
			Assert.Equal(1, nConnected);
			Player coSecond = Player.secondPlayer;
			Assert.NotNull(coSecond);
			// Controller index 2 is the gamepad whose Fire was pressed.
			Assert.Equal(2, coSecond.ControllerIdx);
			Assert.Equal(new[] { coFirst, coSecond }, coStage.GetPlayers());

			Engine.Run(3.5f, 0.05f);
			Assert.True(coSecond.IsFlying);
			Assert.True(coFirst.IsFlying);
			Assert.Equal(GameSettings.EControlType.JOYSTICK, coSecond.ControllerType);
			Assert.Equal(0.0f, coSecond.Position.y, 2);
			PlayerWingman[] wingmen = Object.FindObjectsOfType<PlayerWingman>();
			Assert.Equal(2, wingmen.Length);		// one on each side of the first
			// The wingmen sit symmetrically: their midpoint is the first ship's x, and 2 apart
			// means 1 to each side.
			Assert.Equal(coFirst.Position.x, (wingmen[0].Position.x + wingmen[1].Position.x) * 0.5f, 1);
			Assert.Equal(2.0f, Mathf.Abs(wingmen[0].Position.x - wingmen[1].Position.x), 1);
			Assert.Equal(Player.EState.WINGMAN_FLYING, wingmen[0].FlyingState);
		}
		finally
		{
			Stage.EventSecondPlayerConnected -= onConnected;
			// CooperativeMode and the pad lock are static, so they are put back for the next
			// tests.
			GameSettings.CooperativeMode = false;
			GameInput.LockDefaultGamePad(false);
		}
	}
}

// J33: the intro stage.
public class IntroTests
{
	public IntroTests()
	{
		TestRun.Reset();
		SaveGame.ResetSave();
		SaveGame.IsIntroPlayed = false;
		GameSettings.SelectedStage = 0;
	}

	// The intro's animation hides the ship, flies it in and starts the game; the scripted loss of the ship
	// ends the intro: its fade-out plays, the intro counts as played and leaving it selects the first stage.
	// J33
	[Fact]
	public void TheIntroFliesTheShipInThenItsEndMarksTheIntroPlayed()
	{
		GameObject goStage = new GameObject("StageIntro");
		goStage.SetActive(false);
		StageIntro coStage = goStage.AddComponent<StageIntro>();
		goStage.SetActive(true);
		GameCamera coCamera = Levels.BuildGameCamera();
		PlayerIntro coShip = Levels.BuildShip<PlayerIntro>(coCamera, Levels.BuildBulletPrefab(), 1.0f);

		GameObject goIntro = new GameObject("Intro");
		goIntro.SetActive(false);
		goIntro.AddComponent<Animator>();
		Intro coIntro = goIntro.AddComponent<Intro>();
		coIntro._FadeAnimator = new GameObject("Fade").AddComponent<Animator>();
		coIntro._Activate = Levels.Inactive("AfterIntro", null);
		goIntro.SetActive(true);
		Assert.True(Stage._IntroStage);
		int nStarted = 0;
		System.Action onStart = () => nStarted++;
		Stage.EventStartGame += onStart;
		try
		{
			// the intro's animation events
			Engine.Step(0.1f);
			// RequireReceiver turns a missing handler into an error instead of a silent no-op.
			goIntro.SendMessage("onIntroStarted", SendMessageOptions.RequireReceiver);
			Assert.False(coShip.gameObject.activeSelf);
			Engine.Run(1.0f, 0.1f);
			goIntro.SendMessage("onIntroFlyInto", SendMessageOptions.RequireReceiver);
			Assert.True(coShip.gameObject.activeSelf);
			goIntro.SendMessage("onIntroFinished", SendMessageOptions.RequireReceiver);
			Assert.True(coStage.isGameActive());
			// The start event comes later, from the stage, and not from onIntroFinished.
			Assert.Equal(0, nStarted);

			Engine.Run(7.0f, 0.1f);
			Assert.Equal(1, nStarted);
			Assert.True(coShip.IsFlying);
			Assert.False(SaveGame.IsIntroPlayed);

			// This is the scripted loss that ends the intro.
			coStage.EvGameOver();
			Assert.True(SaveGame.IsIntroPlayed);
			Assert.True(coIntro._Activate.activeSelf);
			Assert.False(coShip.gameObject.activeSelf);

			Object.Destroy(goIntro);
			Object.Destroy(goStage);
			Engine.Step(0.1f);
			Assert.False(Stage._IntroStage);
			Assert.Equal(1, GameSettings.SelectedStage);
		}
		finally
		{
			Stage.EventStartGame -= onStart;
		}
	}
}

// J16: rescue humans.
public class HumanTests
{
	public HumanTests()
	{
		TestRun.Reset();
		SaveGame.ResetSave();
		GameSettings.SelectedStage = 1;
	}

	/// <summary>
	/// GetComponent comes first because some T, such as Transform, is always present and cannot be
	/// added again.
	/// </summary>
	static Renderer Part<T>(GameObject goParent, string strName, out T coPart) where T : Component
	{
		GameObject go = new GameObject(strName);
		go.transform.parent = goParent.transform;
		go.transform.localPosition = Vector3.zero;
		Renderer coRenderer = go.AddComponent<MeshRenderer>();
		coPart = go.GetComponent<T>() ?? go.AddComponent<T>();
		return coRenderer;
	}

	// A human to rescue (rescue range 2, rescue time 1 s, 500 points) standing on the ground, 2.5 below vPosition on
	// the ship's plane.
	internal static Human MakeHuman(Vector3 vPosition)
	{
		GameObject go = new GameObject("Human");
		go.SetActive(false);
		// The human stands 2.5 below vPosition, on the ground under the ship's plane.
		go.transform.position = vPosition - new Vector3(0.0f, 2.5f, 0.0f);
		go.AddComponent<AudioSource>();
		Human coHuman = go.AddComponent<Human>();
		coHuman.collectRadius = 2.0f;
		coHuman.collectTime = 1.0f;
		coHuman.Points = 500;
		coHuman.ignoreStats = false;
		Transform tr;
		Part(go, "Human", out tr).gameObject.AddComponent<Animation>();
		coHuman._Human = tr;
		Part(go, "Pivot", out coHuman._RotationPivot);
		Part(go, "Bubble", out coHuman.TextBubble);
		Part(go, "Ring", out tr);
		coHuman.ring = tr.gameObject;
		Part(go, "Progress", out coHuman.progressRing);
		Part(go, "Line", out coHuman.lineRenderer).gameObject.AddComponent<MeshFilter>();
		// The ring goes from red to green as the rescue progresses.
		coHuman.gradient = new Human.GradientKey[] { new Human.GradientKey { time = 0.0f, color = Color.red }, new Human.GradientKey { time = 1.0f, color = Color.green } };
		coHuman._TextBubbleFadeInScale = new AnimationCurve();
		coHuman._TextBubbleSwitchScale = new AnimationCurve();
		coHuman._TextBubbleFadeOut = new Gradient();
		coHuman._TextBubbleStoryAnim = new Human.BubbleAnim[0];
		coHuman._IdleAnimNames = new string[0];
		go.SetActive(true);
		return coHuman;
	}

	// A human near the ship is rescued while the ship stays in its range: the progress ring fills for the
	// rescue time, then the human is pulled up to the ship and counts for the stage.
	// J16
	[Fact]
	public void AHumanInTheShipsRangeIsRescuedAsTheRingFills()
	{
		Stage coStage = Levels.BuildStage();
		coStage._EnableWeapons = false;
		GameCamera coCamera = Levels.BuildGameCamera();
		GameObject goBonus = new GameObject("BonusManager");
		goBonus.SetActive(false);
		goBonus.AddComponent<BonusManager>().PointsPopupPrefab = Resources.Load<GameObject>("G5b/PointsPopup");
		goBonus.SetActive(true);
		Player coShip = Levels.BuildShip<Player>(coCamera, Levels.BuildBulletPrefab(), 1.0f);
		Engine.SetMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.2f, 0.0f));
		StageBuilder.SendShipIn();
		Engine.Run(3.0f, 0.05f);

		// The offset in x and z is sqrt(1 x 1 + 0.5 x 0.5), about 1.12, inside collectRadius 2.
		Human coHuman = MakeHuman(coShip.Position + new Vector3(1.0f, 0.0f, 0.5f));
		Material coRing = coHuman.progressRing.renderer.material;

		// the ring's texture slides from -0.5 (empty) to 0.5 (full)
		Engine.Run(0.25f, 0.05f);
		Assert.InRange(coRing.GetTextureOffset("_MainTex").x, -0.4f, -0.1f);
		Engine.Run(0.5f, 0.05f);
		Assert.InRange(coRing.GetTextureOffset("_MainTex").x, 0.1f, 0.4f);
		Assert.Equal(0, coStage._Stats_HumanRescued);

		// The full run covers the rest of the rescue and the pull up to the ship.
		Engine.Run(1.0f, 0.05f);
		Assert.True(coHuman == null);
		Assert.Equal(1, coStage._Stats_HumanRescued);
		Assert.Equal(500, coStage.Points);
	}
}
