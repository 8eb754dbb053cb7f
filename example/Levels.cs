using UnityEngine;

// The levels as the engine would load them from their scenes: each builder creates the level's objects
// and sets their fields (art is blank), then wakes them. Objects whose Awake reads fields are built inactive.
public static class Levels
{
	public const int DialogLayer = 8;

	// The first level: the splash (TitleScreen) and the managers that it and the next levels use.
	public static void BuildStart()
	{
		GameObject goSystem = new GameObject("SystemManager");
		goSystem.AddComponent<SystemManager>();
		goSystem.AddComponent<SystemVersion>();

		new GameObject("GameInput").AddComponent<GameInput>();

		GameObject goQuality = Inactive("QualityManager", null);
		QualityManager coQuality = goQuality.AddComponent<QualityManager>();
		coQuality._AutodetectSetup = new QualityAutodetectSetup[0];
		// The options go into static tables once a process: a second start level (tests) finds them there.
		coQuality._QualityOptions = new QualityOption[QualityManager._Selected == null ? 6 : 0];
		for (int i = 0; i < coQuality._QualityOptions.Length; ++i)
		{
			coQuality._QualityOptions[i] = new QualityOption();
			coQuality._QualityOptions[i]._QualityLevel = (CustomQualityLevel)i;
			coQuality._QualityOptions[i]._EditorQualityLevel = (EditorQualityLevel)i;
		}
		goQuality.SetActive(true);

		new GameObject("ScreenManager").AddComponent<ScreenManager>();

		BuildGUICamera();

		GameObject goFade = Inactive("FadeScreen", null);
		FadeScreen coFade = goFade.AddComponent<FadeScreen>();
		coFade._Camera = goFade.AddComponent<Camera>();
		coFade._DialogInOut = Fade(Child("FadeInOut", goFade.transform));
		coFade._TextLoadingFade = Fade(Child("TextLoading", goFade.transform));
		coFade._TextLoadingFade._HideOnAction = DialogInOut.EHideType.ON_AWAKE;
		GameObject goNews = Inactive("DialogNews", goFade.transform);
		coFade._DialogNews = goNews.AddComponent<DialogNews>();
		coFade._DialogNews._Components = new TDialogComponent[0];
		goFade.SetActive(true);

		GameObject goLoading = Inactive("LevelLoadingScreen", null);
		LevelLoadingScreen coLoading = goLoading.AddComponent<LevelLoadingScreen>();
		coLoading._LoadingCamera = goLoading.AddComponent<Camera>();
		coLoading._BgrFade = Fade(Child("BgrFade", goLoading.transform));
		coLoading._DialogStatistics = Child("Statistics", goLoading.transform);
		coLoading._LoadingStuff = Child("LoadingStuff", goLoading.transform);
		coLoading._LoadingIcon = Child("LoadingIcon", goLoading.transform).AddComponent<LoadingIcon>();
		coLoading._LoadingIcon._Icon = Child("Icon", coLoading._LoadingIcon.transform).AddComponent<MeshRenderer>();
		coLoading._LoadingIcon.scaleAnim = Curve();
		goLoading.SetActive(true);

		GameObject goTitle = Inactive("TitleScreen", null);
		TitleScreen coTitle = goTitle.AddComponent<TitleScreen>();
		coTitle._AnimSplashFadeInOut = Curve();
		coTitle.bkgFadeAnim = Curve();
		coTitle.bkgRenderer = Child("Background", goTitle.transform).AddComponent<MeshRenderer>();
		coTitle.logoRenderer = Child("Logo", goTitle.transform).AddComponent<MeshRenderer>();
		coTitle.logoIdRenderer = Child("LogoId", goTitle.transform).AddComponent<GUITexture>();
		coTitle.copyrightRenderer = Child("Copyright", goTitle.transform).AddComponent<TextMesh>().renderer;
		goTitle.SetActive(true);
	}

	// The main menu: its camera, music and the dialog manager with the PC main menu dialog.
	public static void BuildMainMenu()
	{
		GUICamera coGUICamera = BuildGUICamera();

		GameObject goMusic = Inactive("MainMenuMusicManager", null);
		MainMenuMusicManager coMusic = goMusic.AddComponent<MainMenuMusicManager>();
		coMusic._Songs = new MusicData[] { new MusicData() };
		coMusic._Songs[0]._Clip = new AudioClip();
		goMusic.SetActive(true);

		// The dialogs' prefabs are kept out of the level, under an inactive holder.
		GameObject goPrefabs = Inactive("Prefabs", null);
		GameObject goDialog = Child("DialogMainMenu", goPrefabs.transform);
		goDialog.layer = DialogLayer;
		goDialog.AddComponent<BoxCollider>().size = new Vector3(100.0f, 100.0f, 0.1f);
		DialogMainMenuConsole coMenu = goDialog.AddComponent<DialogMainMenuConsole>();
		coMenu._ButtonsMover = Mover("Buttons", goDialog.transform);
		coMenu._ButtonsMoverConfirm = Mover("Confirm", goDialog.transform);
		Fade(coMenu._ButtonsMoverConfirm.gameObject)._HideOnAction = DialogInOut.EHideType.ON_AWAKE;
		string[] vNames = { "Btn_MainMenu_ExitGame", "Btn_MainMenu_Options", "Btn_MainMenu_Leaderboard", "Btn_MainMenu_Start", "Btn_MainMenu_Gplus", "Btn_MainMenu_Cards", "Btn_MainMenu_Stats", "Btn_MainMenu_Help", "Btn_MainMenu_No", "Btn_MainMenu_Yes" };
		coMenu._Components = new TDialogComponent[vNames.Length];
		for (int i = 0; i < vNames.Length; ++i)
		{
			coMenu._Components[i] = Button(vNames[i], (i < 8 ? coMenu._ButtonsMover : coMenu._ButtonsMoverConfirm).transform);
		}
		goDialog.transform.position = new Vector3(0.0f, 0.0f, 10.0f);

		GameObject goManager = Inactive("DialogManager", null);
		DialogManager coManager = goManager.AddComponent<DialogManager>();
		coManager._Camera = coGUICamera._GUICamera;
		coManager._DialogLayer = DialogLayer;
		coManager._DefaultAudioSource = goManager.AddComponent<AudioSource>();
		coManager._DialogPrefab = new GameObject[] { goDialog };
		goManager.SetActive(true);
	}

	// A level's GUI camera, at the origin looking along +z.
	public static GUICamera BuildGUICamera()
	{
		GameObject goCamera = Inactive("GUICamera", null);
		GUICamera coGUICamera = goCamera.AddComponent<GUICamera>();
		coGUICamera._GUICamera = goCamera.AddComponent<Camera>();
		goCamera.SetActive(true);
		return coGUICamera;
	}

	public static TButtonsMover Mover(string strName, Transform coParent)
	{
		TButtonsMover coMover = Child(strName, coParent).AddComponent<TButtonsMover>();
		coMover._AnimMoveButton = Curve();
		return coMover;
	}

	// A menu button: its collider, name text and bordered background.
	static BtnSelectOption Button(string strName, Transform coParent)
	{
		GameObject goButton = Child(strName, coParent);
		goButton.AddComponent<BoxCollider>().size = new Vector3(2.0f, 1.0f, 0.1f);
		BtnSelectOption coButton = goButton.AddComponent<BtnSelectOption>();
		coButton._Name = goButton.AddComponent<TextMesh>();
		coButton._BorderGUI = Child("Border", goButton.transform).AddComponent<BorderedGUI>();
		coButton._WidthFrom = 1.0f;
		coButton._WidthTo = 2.0f;
		return coButton;
	}

	public static DialogFadeInOut Fade(GameObject go)
	{
		DialogFadeInOut coFade = go.AddComponent<DialogFadeInOut>();
		coFade._Animation = Curve();
		coFade._Renderers = new Renderer[0];
		coFade._TextRenderers = new TextMesh[0];
		coFade._SpriteRenderers = new SpriteRenderer[0];
		return coFade;
	}

	public static AnimationCurve Curve()
	{
		AnimationCurve coCurve = new AnimationCurve();
		coCurve.AddKey(0.0f, 0.0f);
		coCurve.AddKey(1.0f, 1.0f);
		return coCurve;
	}

	static GameObject Inactive(string strName, Transform coParent)
	{
		GameObject go = Child(strName, coParent);
		go.SetActive(false);
		return go;
	}

	public static GameObject Child(string strName, Transform coParent)
	{
		GameObject go = new GameObject(strName);
		go.transform.parent = coParent;
		return go;
	}
}
