using System.IO;
using UnityEngine;
using Xunit;

// Dialogs (J02), the debug console (J29) and the tutorials (J32), driven through GameInput, the
// game's input layer, as the engine feeds it mouse and keyboard input.
public class DialogTests
{
	private Camera m_coCamera;
	private DialogManager m_coManager;

	public DialogTests()
	{
		TestRun.Reset();
		// A save folder of this test's own, so nothing an earlier test saved reaches it.
		Engine.PersistentDataPath = Path.Combine(TestRun.Folder, "g4-dialog-tests-" + System.Guid.NewGuid().ToString("N"));
		GameInput.IsActive = true;
		GameInput.LockDialogManagerInput = false;

		// The GUI camera at the origin, looking along +z.
		m_coCamera = new GameObject("GUICamera").AddComponent<Camera>();

		GameObject goManager = new GameObject("DialogManager");
		// Inactive until its camera and prefabs are set, so it wakes up with them in place.
		goManager.SetActive(false);
		m_coManager = goManager.AddComponent<DialogManager>();
		m_coManager._Camera = m_coCamera;
		// No prefabs: the only dialogs are those the tests add.
		m_coManager._DialogPrefab = new GameObject[0];
		goManager.SetActive(true);

		StageTests.MakeFadeScreen();

		new GameObject("GameInput").AddComponent<GameInput>();
	}

	// A dialog on the dialogs' layer, 20 units in front of the camera, with its buttons 10 units in front of it.
	private T CreateDialog<T>(string strName, params string[] vButtons) where T : TDialog
	{
		GameObject goDialog = new GameObject(strName);
		goDialog.SetActive(false);
		goDialog.layer = m_coManager._DialogLayer;
		BoxCollider coBackground = goDialog.AddComponent<BoxCollider>();
		coBackground.size = new Vector3(1000.0f, 1000.0f, 0.1f);
		goDialog.transform.position = new Vector3(0.0f, 0.0f, 20.0f);

		T coDialog = goDialog.AddComponent<T>();
		coDialog._Components = new TDialogComponent[vButtons.Length];

		for (int a = 0; a < vButtons.Length; ++a)
		{
			GameObject goButton = new GameObject(vButtons[a]);
			goButton.transform.parent = goDialog.transform;
			goButton.transform.position = ButtonPosition(a);
			BoxCollider coCollider = goButton.AddComponent<BoxCollider>();
			coCollider.size = new Vector3(1.0f, 1.0f, 0.1f);
			TButton coButton = goButton.AddComponent<TButton>();
			coButton._Collider = coCollider;
			coDialog._Components[a] = coButton;
		}

		goDialog.SetActive(true);
		m_coManager.AddDialog(coDialog);
		return coDialog;
	}

	private static Vector3 ButtonPosition(int nIndex)
	{
		// Button 0 is at y = 3, button 1 at 0, button 2 at -3: 3 units apart, wider than their
		// 1-unit colliders, so no two overlap.
		return new Vector3(0.0f, 3.0f - 3.0f * nIndex, 10.0f);
	}

	private Vector3 ScreenPointOfButton(int nIndex)
	{
		return m_coCamera.WorldToScreenPoint(ButtonPosition(nIndex));
	}

	/// <summary>
	/// Press, move and release each take a frame of their own, so the game sees a press at vDown
	/// and a release at vUp.
	/// </summary>
	private static void Click(Vector3 vDown, Vector3 vUp)
	{
		Engine.SetMousePosition(vDown);
		Engine.SetMouseButton(0, true);
		Engine.Step(0.02f);
		Engine.SetMousePosition(vUp);
		Engine.Step(0.02f);
		Engine.SetMouseButton(0, false);
		Engine.Step(0.02f);
	}

	/// <summary>
	/// Down for one frame, then up, so the key counts as one press.
	/// </summary>
	private static void PressKey(KeyCode eKey)
	{
		Engine.SetKey(eKey, true);
		Engine.Step(0.02f);
		Engine.SetKey(eKey, false);
		Engine.Step(0.02f);
	}

	// J02
	[Fact]
	public void J02_ShowHideMovesTheFocusAndBackKeyGoesToTheFocusedDialog()
	{
		CreateDialog<DialogHelp>("DialogHelp", "BtnBack");
		CreateDialog<TDialog>("DialogOther");
		Engine.Step(0.02f);

		m_coManager.ShowDialog("DialogOther");
		m_coManager.ShowDialog("DialogHelp");
		Assert.True(m_coManager.HasFocus("DialogHelp"));
		Assert.True(m_coManager.IsDialogVisible("DialogHelp"));

		// Escape: the focused help dialog goes back; it fades the screen in, and when the fade
		// has covered the screen it hides itself and the focus returns to the other dialog.
		FadeScreen coFade = TSingleton<FadeScreen>.singleton;
		// Switched off here so that its being switched on shows the fade has started.
		coFade._Camera.enabled = false;
		PressKey(KeyCode.Escape);
		Assert.True(coFade._Camera.enabled);

		// Ends the fade by hand, as when it has covered the screen.
		coFade._DialogInOut._EvEndShowing();
		Assert.False(m_coManager.IsDialogVisible("DialogHelp"));
		Assert.True(m_coManager.HasFocus("DialogOther"));
	}

	// A click is a press and a release on an enabled button: a release a few pixels off it (a tap, but not on this
	// control) or far off (a drag) is none, nor is a click on a disabled button. Input locked to the dialogs reaches
	// the dialog but not the game; inactive input reaches no dialog but still skips.
	[Fact]
	public void AClickNeedsAnEnabledButtonUnderThePressAndTheReleaseAndInputForTheDialogs()
	{
		DialogStartMenu coMenu = CreateDialog<DialogStartMenu>("DialogStartMenu", "BtnExit");
		Engine.Step(0.02f);
		m_coManager.ShowDialog("DialogStartMenu");

		TButton coButton = (TButton)coMenu.GetDialogComponent("BtnExit");
		((BoxCollider)coButton._Collider).size = new Vector3(0.1f, 0.1f, 0.1f);
		Vector3 vButton = ScreenPointOfButton(0);
		Click(vButton, vButton + new Vector3(12.0f, 0.0f, 0.0f));
		Click(vButton, vButton + new Vector3(0.0f, -200.0f, 0.0f));
		// Pressing BtnExit asks the engine to quit, so a click that counted would set
		// QuitRequested.
		Assert.False(Engine.QuitRequested);

		coButton.Enabled = false;
		Click(vButton, vButton);
		Assert.False(Engine.QuitRequested);
		coButton.Enabled = true;

		int nSkips = 0;
		int nTouches = 0;
		System.Action<bool> evSkip = (bMouse) => ++nSkips;
		System.Action<int> evTouchUp = (nID) => ++nTouches;
		GameInput.EventSkipPressed += evSkip;
		GameInput.EventTouchUp += evTouchUp;

		try
		{
			GameInput.IsActive = false;
			Click(vButton, vButton);
			// The skip is counted though no dialog got the click: no quit.
			Assert.Equal(1, nSkips);
			Assert.False(Engine.QuitRequested);
			GameInput.IsActive = true;

			// Earlier clicks were counted as touches; only those from here on matter.
			nTouches = 0;
			GameInput.LockDialogManagerInput = true;
			Click(vButton, vButton);
			Assert.True(Engine.QuitRequested);
			// The locked click reached the menu (quit) but no touch-up reached the game.
			Assert.Equal(0, nTouches);

			GameInput.LockDialogManagerInput = false;
			Click(vButton, vButton);
			Assert.Equal(1, nTouches);
		}
		finally
		{
			GameInput.EventSkipPressed -= evSkip;
			GameInput.EventTouchUp -= evTouchUp;
			GameInput.IsActive = true;
			GameInput.LockDialogManagerInput = false;
		}
	}

	[Fact]
	public void GamePadFocusSkipsDisabledButtonsAndEnterPressesTheSelectedOne()
	{
		DialogStartMenu coMenu = CreateDialog<DialogStartMenu>("DialogStartMenu", "BtnOptions", "BtnMoreGames", "BtnExit");
		Engine.Step(0.02f);
		m_coManager.ShowDialog("DialogStartMenu");

		TDialogComponent coOptions = coMenu.GetDialogComponent("BtnOptions");
		TDialogComponent coMoreGames = coMenu.GetDialogComponent("BtnMoreGames");
		TDialogComponent coExit = coMenu.GetDialogComponent("BtnExit");
		// Down from Options tries MoreGames and then Exit; MoreGames is disabled, so the focus
		// should land on Exit.
		coOptions._PadData._OnPressedDown = new TDialogComponent[] { coMoreGames, coExit };
		coMoreGames.Enabled = false;
		coMenu.SetGamePadSetFocus(coOptions);
		Assert.True(coOptions.IsSelected);

		// The keyboard is gamepad 1: its vertical axis pressed down is DPadDown.
		Engine.SetAxis("<Keyboard> Vertical", -1.0f);
		Engine.Step(0.02f);
		// Back to 0 so the axis counts as a single push.
		Engine.SetAxis("<Keyboard> Vertical", 0.0f);
		Engine.Step(0.02f);

		Assert.False(coOptions.IsSelected);
		Assert.False(coMoreGames.IsSelected);
		Assert.True(coExit.IsSelected);

		PressKey(KeyCode.Return);
		Assert.True(Engine.QuitRequested);

		// The intro forces a gamepad on its ship (which has none yet): the ship hears it even when it is the default one.
		int nForced = 0;
		System.Action<int> evForced = (nID) => nForced = nID;
		GameInput.EventDefaultGamePadChanged += evForced;
		GameInput.ForceGamepad(GameInput.DefaultGamePadID);
		GameInput.EventDefaultGamePadChanged -= evForced;
		// 1 is the keyboard's gamepad, the default one after TestRun.Reset.
		Assert.Equal(1, nForced);
	}

	// J29: the console's buttons give stars and complete the nine stages (and so open the nightmare difficulty);
	// Escape resumes: the screen fades and the console gives way to the help dialog.
	[Fact]
	public void J29_DebugConsoleButtonsGiveStarsAndUnlockAllAndEscapeResumes()
	{
		SaveGame.ResetSave();
		TDialog coHelp = new GameObject("DialogHelp").AddComponent<TDialog>();
		coHelp._Components = new TDialogComponent[0];
		m_coManager.AddDialog(coHelp);
		coHelp.Visible = false;
		// The console's sliders stay switched off: only their events are used here.
		DialogDebugConsole coConsole = CreateConsole("BtnStars", "BtnUnlockAll");
		Engine.Step(0.02f);
		m_coManager.ShowDialog("DialogDebugConsole");

		int nStars = SaveGame.CurrentNumCollectedStars;
		Click(ScreenPointOfButton(0), ScreenPointOfButton(0));
		// One click of BtnStars gives 10000 stars.
		Assert.Equal(nStars + 10000, SaveGame.CurrentNumCollectedStars);

		Assert.False(GameSettings.NightmareUnlocked);
		Click(ScreenPointOfButton(1), ScreenPointOfButton(1));
		for (int i = 1; i <= GlobalGameData.TOTAL_NUM_STAGES; i++)
		{
			Assert.Equal((int)StageDataConsole.EStageStatus.COMPLETED, PlayerPrefsWrapper.GetInt("Stage" + i + "Status", 0));
		}
		Assert.True(GameSettings.NightmareUnlocked);

		PressKey(KeyCode.Escape);
		// Three seconds for the fade to cover the screen and the console to give way.
		Engine.Run(3.0f, 0.05f);
		Assert.False(coConsole.Visible);
		Assert.True(coHelp.Visible);
		Assert.True(m_coManager.HasFocus("DialogHelp"));
	}

	private DialogDebugConsole CreateConsole(params string[] vButtons)
	{
		GameObject goDialog = new GameObject("DialogDebugConsole");
		goDialog.SetActive(false);
		goDialog.layer = m_coManager._DialogLayer;
		goDialog.AddComponent<BoxCollider>().size = new Vector3(1000.0f, 1000.0f, 0.1f);
		goDialog.transform.position = new Vector3(0.0f, 0.0f, 20.0f);

		DialogDebugConsole coConsole = goDialog.AddComponent<DialogDebugConsole>();
		coConsole._SliderQuality = CreateOffSlider();
		coConsole._SliderResolutionScale = CreateOffSlider();
		coConsole._SliderPostpro = CreateOffSlider();
		coConsole._SliderAntiAliasing = CreateOffSlider();

		coConsole._Components = new TDialogComponent[vButtons.Length];
		for (int a = 0; a < vButtons.Length; ++a)
		{
			GameObject goButton = new GameObject(vButtons[a]);
			goButton.transform.parent = goDialog.transform;
			goButton.transform.position = ButtonPosition(a);
			BoxCollider coCollider = goButton.AddComponent<BoxCollider>();
			coCollider.size = new Vector3(1.0f, 1.0f, 0.1f);
			TButton coButton = goButton.AddComponent<TButton>();
			coButton._Collider = coCollider;
			coConsole._Components[a] = coButton;
		}

		goDialog.SetActive(true);
		m_coManager.AddDialog(coConsole);
		return coConsole;
	}

	private static SliderHorizontal CreateOffSlider()
	{
		GameObject goSlider = new GameObject("Slider");
		// Inactive, so the slider's own code never runs.
		goSlider.SetActive(false);
		return goSlider.AddComponent<SliderHorizontal>();
	}

	private static TutorialDialogTimer CreateTutorialTimer(float fSeconds)
	{
		GameObject goTimer = new GameObject("TutorialTimer");
		// Inactive until every field the timer uses is set.
		goTimer.SetActive(false);
		TutorialDialogTimer coTimer = goTimer.AddComponent<TutorialDialogTimer>();
		coTimer._TextMesh = new GameObject("Text").AddComponent<TextMesh>();
		coTimer._Info1 = new GameObject("Info1");
		coTimer._Info2 = new GameObject("Info2");
		coTimer._Info3 = new GameObject("Info3");
		coTimer._ProgressRing = new GameObject("Ring").AddComponent<MeshRenderer>();
		coTimer._SpeedUpBtn = new GameObject("SpeedUp").AddComponent<TButton>();
		coTimer._BlinkBtnSpeedUp = new GameObject("Blink");
		coTimer._Seconds = fSeconds;
		goTimer.SetActive(true);
		return coTimer;
	}

	// J32
	[Fact]
	public void J32_TutorialTimerSpeedsUpWithTheGamePad()
	{
		new GameObject("UpgradeManager").AddComponent<UpgradeManager>();
		bool bSpedUp = false;
		System.Action evSpedUp = () => bSpedUp = true;
		TutorialDialogTimer.EventBtnSpeedUpPressed += evSpedUp;

		try
		{
			TutorialDialogTimer coTimer = CreateTutorialTimer(30.0f);
			// Three seconds are past the 2 s after which the speed-up is offered.
			Engine.Run(3.0f, 0.1f);
			Assert.True(coTimer._Info2.activeSelf);

			// Enter on the keyboard, gamepad 1, speeds the timer up: it goes straight to 00:00.
			PressKey(KeyCode.Return);

			Assert.True(bSpedUp);
			Assert.True(coTimer._Info3.activeSelf);
			Assert.Equal("00:00", coTimer._TextMesh.text);
		}
		finally
		{
			TutorialDialogTimer.EventBtnSpeedUpPressed -= evSpedUp;
		}
	}

	// Left alone, the timer counts down, offers the speed-up after 2 s, and at zero finishes once and switches off;
	// a press of the pad's Enter just then does not finish it a second time.
	[Fact]
	public void TutorialTimerCountsDownToItsEnd()
	{
		int nFinished = 0;
		System.Action evFinished = () => nFinished++;
		TutorialDialogTimer.EventCounterFinished += evFinished;

		try
		{
			TutorialDialogTimer coTimer = CreateTutorialTimer(3.0f);
			Engine.Step(0.5f);
			Assert.Equal("00:03", coTimer._TextMesh.text);
			Assert.False(coTimer._Info2.activeSelf);

			// 2.7 s in all, past the 2 s mark: the speed-up is offered.
			Engine.Run(2.2f, 0.1f);
			Assert.True(coTimer._Info2.activeSelf);

			// 3.1 s in all, past the 3 s the timer was given: it has reached zero.
			Engine.Run(0.4f, 0.1f);
			Assert.True(coTimer._Info3.activeSelf);
			Assert.Equal("00:00", coTimer._TextMesh.text);

			PressKey(KeyCode.Return);
			// A press at the end and a second more must still leave one finish.
			Engine.Run(1.0f, 0.1f);
			Assert.Equal(1, nFinished);
			Assert.False(coTimer.enabled);
		}
		finally
		{
			TutorialDialogTimer.EventCounterFinished -= evFinished;
		}
	}
}
