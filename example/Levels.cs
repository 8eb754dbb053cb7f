using UnityEngine;

// The levels as the engine would load them from their scenes: each builder creates the level's objects
// and sets their fields (art is blank), then wakes them. Objects whose Awake reads fields are built inactive.
public static class Levels
{
	public const int DialogLayer = 8;
	// the distance between two stages on the stage selector's map
	const float StageSpacing = 2.0f;

	// The first level: the splash (TitleScreen) and the managers that it and the next levels use. The sign-in, statistics,
	// server's features, news and the cards are on (or under) the system manager's object, which is kept across levels.
	public static void BuildStart()
	{
		GameObject goSystem = new GameObject("SystemManager");
		goSystem.AddComponent<SystemManager>();
		goSystem.AddComponent<SystemVersion>();
		goSystem.AddComponent<IDSocial>();
		goSystem.AddComponent<IDFacebookWrapper>();
		goSystem.AddComponent<GameStatistics>();
		goSystem.AddComponent<NetConfig>();
		goSystem.AddComponent<GameNews>();
		BuildCardsManager().transform.parent = goSystem.transform;
		HerokuStatistics coStatistics = new GameObject("HerokuStatistics").AddComponent<HerokuStatistics>();
		coStatistics.AliasL = coStatistics.AliasR = coStatistics.Title = string.Empty;		// a scene keeps its strings empty, not null
		new GameObject("Tournament").AddComponent<Tournament>();
		new GameObject("PushNotifications").AddComponent<PushNotifications>();

		new GameObject("GameInput").AddComponent<GameInput>();
		new GameObject("LocalizationManager").AddComponent<LocalizationManager>();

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

		GameObject goScreen = new GameObject("ScreenManager");
		goScreen.AddComponent<Camera>();
		goScreen.AddComponent<ScreenManager>();

		BuildGUICamera();

		BuildFadeScreen();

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

	// The fade screen (kept across levels) with its loading text, the news that it shows while a stage loads and the
	// Next button that it waits for.
	public static FadeScreen BuildFadeScreen()
	{
		GameObject goFade = Inactive("FadeScreen", null);
		FadeScreen coFade = goFade.AddComponent<FadeScreen>();
		coFade._Camera = goFade.AddComponent<Camera>();
		goFade.AddComponent<AudioSource>();
		coFade._DialogInOut = Fade(Child("FadeInOut", goFade.transform));
		coFade._TextLoadingFade = Fade(Child("TextLoading", goFade.transform));
		coFade._TextLoadingFade._HideOnAction = DialogInOut.EHideType.ON_AWAKE;
		DialogFadeInOut coNext = Fade(Child("ButtonNext", goFade.transform));
		coNext._HideOnAction = DialogInOut.EHideType.ON_AWAKE;
		coFade._ButtonNext = coNext;
		coFade._BtnNextBlinking = coNext.gameObject.AddComponent<BlinkRenderer>();
		coFade._BtnNextBlinking._Renderer = new Renderer[0];
		coFade._BtnNextBlinking._TextRenderer = new TextMesh[0];
		coFade._DialogNews = BuildNewsDialog(goFade.transform);
		goFade.SetActive(true);
		return coFade;
	}

	// The news: a friend's statistics against the player's, a friend's news, a friend's plane to rescue, or a hint.
	static DialogNews BuildNewsDialog(Transform coParent)
	{
		DialogNews coNews = Inactive("DialogNews", coParent).AddComponent<DialogNews>();
		Transform coRoot = coNews.transform;
		coNews._Components = new TDialogComponent[0];
		coNews._StatsRoot = Child("Stats", coRoot);
		Transform coStats = coNews._StatsRoot.transform;
		coNews._BarL = Child("BarL", coStats);
		coNews._BarR = Child("BarR", coStats);
		coNews._AvatarPivotL = Child("AvatarPivotL", coStats);
		coNews._AvatarPivotR = Child("AvatarPivotR", coStats);
		coNews._AvatarL = Quad("AvatarL", coStats).gameObject;
		coNews._AvatarR = Quad("AvatarR", coStats).gameObject;
		coNews._AliasL = Text("AliasL", coStats);
		coNews._AliasR = Text("AliasR", coStats);
		coNews._ValueL = Text("ValueL", coStats);
		coNews._ValueR = Text("ValueR", coStats);
		coNews._IconL = Quad("IconL", coStats).gameObject;
		coNews._IconR = Quad("IconR", coStats).gameObject;
		coNews._Title = Text("Title", coStats);
		coNews._Icons = new Texture2D[4];
		coNews._NewsRoot = Child("News", coRoot);
		coNews._NewsAvatar = Quad("Avatar", coNews._NewsRoot.transform).gameObject;
		coNews._NewsBossAvatar = Quad("BossAvatar", coNews._NewsRoot.transform).gameObject;
		coNews._NewsAlias = Text("Alias", coNews._NewsRoot.transform);
		coNews._NewsText_Stage = Text("Stage", coNews._NewsRoot.transform);
		coNews._NewsText_ShipLost = Text("ShipLost", coNews._NewsRoot.transform);
		coNews._ExtraPlaneRoot = Child("ExtraPlane", coRoot);
		coNews._ExtraPlaneAvatar = Quad("Avatar", coNews._ExtraPlaneRoot.transform).gameObject;
		coNews._ExtraPlaneAlias = Text("Alias", coNews._ExtraPlaneRoot.transform);
		coNews._HintsRoot = Child("Hints", coRoot);
		coNews._HintTexts = Text("Text", coNews._HintsRoot.transform);
		coNews._TutorialoweHintsy = new string[] { "ID_HINT_01", "ID_HINT_02", "ID_HINT_03", "ID_HINT_04" };
		coNews._PozostaleHintsy = new string[] { "ID_HINT_05", "ID_HINT_06", "ID_HINT_07", "ID_HINT_08", "ID_HINT_09", "ID_HINT_10", "ID_HINT_11", "ID_HINT_12" };
		return coNews;
	}

	// The main menu: its camera, music and the dialog manager with the PC main menu dialog and the dialogs that it opens
	// (Cards, the bestiary, only once a card is collected); the cameras' manager, whose help camera Help,
	// Options and Stats switch to while they are open.
	public static void BuildMainMenu()
	{
		GameObject goMusic = Inactive("MainMenuMusicManager", null);
		MainMenuMusicManager coMusic = goMusic.AddComponent<MainMenuMusicManager>();
		coMusic._Songs = new MusicData[] { new MusicData() };
		coMusic._Songs[0]._Clip = new AudioClip();
		goMusic.SetActive(true);

		// The dialogs' prefabs are kept out of the level, under an inactive holder.
		Transform coPrefabs = Inactive("Prefabs", null).transform;
		DialogMainMenuConsole coMenu = Dialog<DialogMainMenuConsole>("DialogMainMenu", coPrefabs);
		coMenu._ButtonsMover = Mover("Buttons", coMenu.transform);
		coMenu._ButtonsMoverConfirm = Mover("Confirm", coMenu.transform);
		Hidden(coMenu._ButtonsMoverConfirm.gameObject);
		string[] vNames = { "Btn_MainMenu_ExitGame", "Btn_MainMenu_Options", "Btn_MainMenu_Leaderboard", "Btn_MainMenu_Start", "Btn_MainMenu_Gplus", "Btn_MainMenu_Cards", "Btn_MainMenu_Stats", "Btn_MainMenu_Help", "Btn_MainMenu_No", "Btn_MainMenu_Yes" };
		coMenu._Components = new TDialogComponent[vNames.Length];
		for (int i = 0; i < vNames.Length; ++i)
		{
			Transform coMover = (i < 8 ? coMenu._ButtonsMover : coMenu._ButtonsMoverConfirm).transform;
			coMenu._Components[i] = (vNames[i] == "Btn_MainMenu_Cards") ? Button<BtnSelectOptionCards>(vNames[i], coMover) : Button<BtnSelectOption>(vNames[i], coMover);
		}
		coMenu.gameObject.SetActive(true);

		DialogHelp coHelp = Dialog<DialogHelp>("DialogHelp", coPrefabs);
		coHelp._Components = new TDialogComponent[] { BackButton(coHelp.transform) };
		coHelp.gameObject.SetActive(true);

		DialogManager coManager = BuildDialogManager(coMenu, BuildOptionsDialog(coPrefabs), coHelp, BuildStatsDialog(coPrefabs), BuildLeaderboardsDialog(coPrefabs), BuildBestiaryDialog(coPrefabs));
		coManager._Camera3D = Child("Camera3D", coManager.transform).AddComponent<Camera>();

		MainMenuCamerasManager coCameras = new GameObject("MainMenuCamerasManager").AddComponent<MainMenuCamerasManager>();
		coCameras._DefaultCamera = Child("MainCamera", coCameras.transform);
		coCameras._DefaultCamera.AddComponent<Camera>();
		coCameras._HelpCamera = Inactive("HelpCamera", coCameras.transform);
		coCameras._HelpCamera.AddComponent<Camera>();
	}

	// The options dialog as the main menu holds it: its options on one mover, each with its list, volume or scrolled
	// credits, "no" and "yes" on the other.
	public static DialogOptionsConsole BuildOptionsDialog(Transform coParent)
	{
		DialogOptionsConsole coOptions = Dialog<DialogOptionsConsole>("DialogOptions", coParent);
		Transform coRoot = coOptions.transform;
		coOptions._ButtonsMover = Mover("Buttons", coRoot);
		coOptions._ButtonsMoverConfirm = Mover("Confirm", coRoot);
		Hidden(coOptions._ButtonsMoverConfirm.gameObject);
		coOptions._ProgressRingYesNo = Child("ProgressRing", coRoot).AddComponent<ProgressRingCounter>();
		coOptions._ProgressRingYesNo._ProgressRing = Quad("Ring", coOptions._ProgressRingYesNo.transform);
		coOptions._ProgressRingYesNo._Counter = Text("Counter", coOptions._ProgressRingYesNo.transform);
		coOptions._BtnYesNoQuestion = Text("Question", coRoot);
		coOptions._BtnCloud = Button<BtnSelectOptionCloud>("Btn_Options_Cloud", coRoot);
		coOptions._BtnCloud._EnabledSlider = ItemsSlider(coOptions._BtnCloud.transform, "On", "Off");
		BtnSelectOptionMouse coMouse = Button<BtnSelectOptionMouse>("Btn_Options_Mouse", coRoot);
		coMouse._EnabledSlider = ItemsSlider(coMouse.transform, "On", "Off");
		coOptions._BtnResolutions = Button<BtnSelectOptionResolution>("Btn_Options_Resolution", coRoot);
		coOptions._BtnResolutions._ItemSlider = ItemsSlider(coOptions._BtnResolutions.transform);
		coOptions._BtnResolutions._ItemSlider._PrefabItem = Text("Item", Inactive("Prefabs", coOptions._BtnResolutions.transform).transform).gameObject;
		BtnSelectOptionQuality coQuality = Button<BtnSelectOptionQuality>("Btn_Options_Quality", coRoot);
		coQuality._ItemSlider = ItemsSlider(coQuality.transform, "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic");
		BtnSelectOptionLanguage coLanguage = Button<BtnSelectOptionLanguage>("Btn_Options_Language", coRoot);
		coLanguage._ItemSlider = ItemsSlider(coLanguage.transform, "English", "Russian", "Japanese", "Korean", "Chinese", "Vietnamese", "Indonesian");
		coLanguage._FontMaterial = new Font().material;
		BtnSelectOptionSfx coSfx = Button<BtnSelectOptionSfx>("Btn_Options_Sfx", coRoot);
		coSfx._VolumeSlider = VolumeSlider(coSfx.transform);
		BtnSelectOptionMusic coMusic = Button<BtnSelectOptionMusic>("Btn_Options_Music", coRoot);
		coMusic._VolumeSlider = VolumeSlider(coMusic.transform);
		BtnSelectOptionCredits coCredits = Button<BtnSelectOptionCredits>("Btn_Options_Credits", coRoot);
		// The credits' text rolls up 20 units from the button, then starts again.
		CreditsScroller coScroller = Child("Credits", coCredits.transform).AddComponent<CreditsScroller>();
		coScroller._Fade = Fade(coScroller.gameObject);
		TextMesh coCreditsText = Text("Text", coScroller.transform);
		coCreditsText.text = "Credits";
		coScroller._Fade._TextRenderers = new TextMesh[] { coCreditsText };
		coScroller._Scroll = coCreditsText.gameObject;
		coScroller._MaxPosY = 20.0f;
		coCredits._CreditsSctroller = coScroller;
		coOptions._Components = new TDialogComponent[]
		{
			coOptions._BtnCloud,
			coMouse,
			coOptions._BtnResolutions,
			coQuality,
			coLanguage,
			coSfx,
			coMusic,
			coCredits,
			Button<BtnSelectOption>("Btn_Options_Reset_Progress", coRoot),
			Button<BtnSelectOption>("Btn_Options_No", coRoot),
			Button<BtnSelectOption>("Btn_Options_Yes", coRoot),
		};
		coOptions.gameObject.SetActive(true);
		return coOptions;
	}

	// A list of text items to pick from (on/off, quality, language, resolution), fading in while its option is selected:
	// the items 12 apart, one under another (as the slider lays out the items it is given), on a root that it moves.
	static VerticalSliderStringsConsole ItemsSlider(Transform coParent, params string[] vItems)
	{
		GameObject go = Child("Items", coParent);
		VerticalSliderStringsConsole coSlider = go.AddComponent<VerticalSliderStringsConsole>();
		coSlider._FadeInOut = Fade(go);
		coSlider._Root = Child("Root", go.transform).transform;
		AnimationCurve coNear = new AnimationCurve();		// full on the selected item, none from a step away
		coNear.AddKey(0.0f, 1.0f);
		coNear.AddKey(1.0f, 0.0f);
		coSlider._FadeCurve = coSlider._CharacterSizeCurve = coNear;
		coSlider._MinCharacterScale = coSlider._MaxCharacterScale = Vector3.one;
		coSlider._Items = new TextMesh[vItems.Length];
		for (int i = 0; i < vItems.Length; ++i)
		{
			coSlider._Items[i] = Text(vItems[i], coSlider._Root);
			coSlider._Items[i].text = vItems[i];
			coSlider._Items[i].transform.localPosition = new Vector3(0.0f, -12.0f * i, 0.0f);
		}
		coSlider._FadeInOut._TextRenderers = coSlider._Items;
		return coSlider;
	}

	// A volume: its indicator between the ends and the bar that it fills.
	static VerticalSliderConsole VolumeSlider(Transform coParent)
	{
		VerticalSliderConsole coSlider = Child("VolumeSlider", coParent).AddComponent<VerticalSliderConsole>();
		coSlider._Indicator = Child("Indicator", coSlider.transform).transform;
		coSlider._RendererValueBar = coSlider.gameObject.AddComponent<MeshRenderer>();
		return coSlider;
	}

	// The player's statistics, each figure a text.
	static DialogStats BuildStatsDialog(Transform coParent)
	{
		DialogStats coStats = Dialog<DialogStats>("DialogStats", coParent);
		Transform coRoot = coStats.transform;
		coStats._CurrentDate = Text("CurrentDate", coRoot);
		coStats._UnitsDestroyed = Text("UnitsDestroyed", coRoot);
		coStats._ChainRecord = Text("ChainRecord", coRoot);
		coStats._BulletsFired = Text("BulletsFired", coRoot);
		coStats._Efficiency = Text("Efficiency", coRoot);
		coStats._PlanesLost = Text("PlanesLost", coRoot);
		coStats._TotalDistance = Text("TotalDistance", coRoot);
		coStats._TournamentMaxDistance = Text("TournamentMaxDistance", coRoot);
		coStats._StarsCollected = Text("StarsCollected", coRoot);
		coStats._SurvivorsRescued = Text("SurvivorsRescued", coRoot);
		coStats._SurvivorsleftBehind = Text("SurvivorsleftBehind", coRoot);
		coStats._VipsRescued = Text("VipsRescued", coRoot);
		coStats._FriendsRescued = Text("FriendsRescued", coRoot);
		coStats._Components = new TDialogComponent[] { BackButton(coRoot) };
		coStats.gameObject.SetActive(true);
		return coStats;
	}

	// The leaderboards: the global one and the tournament's global, local and friends' ones, each on its button.
	static DialogLeaderboards BuildLeaderboardsDialog(Transform coParent)
	{
		DialogLeaderboards coDialog = Dialog<DialogLeaderboards>("DialogLeaderboards", coParent);
		Transform coRoot = coDialog.transform;
		coDialog._BtnLogIn = Child("BtnLogIn", coRoot);
		coDialog._BtnLogOut = Child("BtnLogOut", coRoot);
		coDialog._DialogSocials = Fade(Child("Socials", coRoot));
		coDialog._ButtonsMover = Mover("Buttons", coRoot);
		LeaderboardControlerGlobal coGlobal = Leaderboard<LeaderboardControlerGlobal>("LeaderboardGlobal", coRoot);
		coGlobal._SocialGlobalScore = Text("GlobalScore", coGlobal.transform);
		coGlobal._FriendPrefab = FriendSlot(Inactive("Prefabs", coRoot).transform);
		coGlobal._AllItems = coGlobal._Scroll.transform;
		LeaderboardControlerTGlobal coTGlobal = Leaderboard<LeaderboardControlerTGlobal>("LeaderboardTournamentGlobal", coRoot);
		coTGlobal._FriendPrefab = coGlobal._FriendPrefab;
		coTGlobal._AllItems = coTGlobal._Scroll.transform;
		LeaderboardControlerTLocal coTLocal = Leaderboard<LeaderboardControlerTLocal>("LeaderboardTournamentLocal", coRoot);
		coTLocal._FriendPrefab = coGlobal._FriendPrefab;
		coTLocal._AllItems = coTLocal._Scroll.transform;
		LeaderboardControlerTFriends coTFriends = Leaderboard<LeaderboardControlerTFriends>("LeaderboardTournamentFriends", coRoot);
		coTFriends._FriendPrefab = coGlobal._FriendPrefab;
		coTFriends._AllItems = coTFriends._Scroll.transform;
		coDialog._LeaderboardGlobal = coGlobal;
		coDialog._LeaderboardGlobalTournament = coTGlobal;
		coDialog._LeaderboardLocalTournament = coTLocal;
		coDialog._LeaderboardFriendsTournament = coTFriends;
		LeaderboardControler[] vBoards = { coGlobal, coTGlobal, coTLocal, coTFriends };
		string[] vNames = { "Btn_Global", "Btn_Tournament_Global", "Btn_Tournament_Local", "Btn_Tournament_Friends" };
		coDialog._Components = new TDialogComponent[vNames.Length];
		for (int i = 0; i < vNames.Length; ++i)
		{
			BtnSelectLeaderboard coButton = Button<BtnSelectLeaderboard>(vNames[i], coDialog._ButtonsMover.transform);
			coButton._LeaderboardControler = vBoards[i];
			coDialog._Components[i] = coButton;
		}
		coDialog.gameObject.SetActive(true);
		return coDialog;
	}

	// A leaderboard: its status text, fade and the scroller of its entries.
	public static T Leaderboard<T>(string strName, Transform coParent) where T : LeaderboardControler
	{
		GameObject go = Child(strName, coParent);
		T coBoard = go.AddComponent<T>();
		coBoard._Status = Text("Status", go.transform);
		coBoard._Fade = Fade(Child("Fade", go.transform));
		coBoard._Scroll = Child("Scroll", go.transform).AddComponent<DialogCOScrollerOpt>();
		coBoard._Scroll._Slider = new DialogCOScrollerOpt.SliderData();
		coBoard._Scroll._Items = new Transform[0];
		return coBoard;
	}

	// A leaderboard's entry: a friend's avatar, name, score and place.
	public static GameObject FriendSlot(Transform coParent)
	{
		GameObject goSlot = Child("FriendSlot", coParent);
		GUIFriend coSlot = goSlot.AddComponent<GUIFriend>();
		coSlot._BgrColors = new Color[0];
		coSlot._AvatarBgr = Child("AvatarBgr", goSlot.transform);
		coSlot._FriendName = Text("Name", goSlot.transform);
		coSlot._FriendScore = Text("Score", goSlot.transform);
		coSlot._FriendIndex = Text("Index", goSlot.transform);
		return goSlot;
	}

	// The bestiary: the cards in a grid and in a row of the collected ones, a button for each collected card (the
	// prefabs of a card and of its button are kept in the dialog, inactive).
	public static DialogBestiary BuildBestiaryDialog(Transform coParent)
	{
		DialogBestiary coDialog = Dialog<DialogBestiary>("DialogBestiary", coParent);
		Transform coRoot = coDialog.transform;
		coDialog._ButtonsMover = Mover("Buttons", coRoot);
		coDialog._CardsGridPivot = Child("CardsGrid", coRoot);
		coDialog._CardsCollectedPivot = Child("CardsCollected", coRoot);
		coDialog._CardsCollectedMask = Child("CardsCollectedMask", coRoot);
		Transform coPrefabs = Inactive("Prefabs", coRoot).transform;
		coDialog._CardPrefab = BuildBestiaryCard(coPrefabs).gameObject;
		coDialog._ButtonCardPrefab = CardButton<BtnSelectCard>("BtnCard", coPrefabs).gameObject;
		coDialog._FaderPlane = Quad("FaderPlane", coRoot);
		coDialog._VignetteMask = Quad("VignetteMask", coRoot);
		coDialog._CardsOrder = new int[22];
		for (int i = 0; i < coDialog._CardsOrder.Length; ++i)
		{
			coDialog._CardsOrder[i] = i + 1;
		}
		coDialog._BtnSelectAllCards = CardButton<BtnSelectCardAll>("Btn_Card_All", coDialog._ButtonsMover.transform);
		coDialog._Components = new TDialogComponent[] { coDialog._BtnSelectAllCards };
		coDialog.gameObject.SetActive(true);
		return coDialog;
	}

	// A card's button in the bestiary's row of buttons: its number and bordered background.
	static T CardButton<T>(string strName, Transform coParent) where T : BtnSelectCard
	{
		GameObject go = Child(strName, coParent);
		T coButton = go.AddComponent<T>();
		coButton._Name = go.AddComponent<TextMesh>();
		Border(coButton);
		return coButton;
	}

	// A bestiary card with its parts (blank art), face up.
	public static BestiaryCard BuildBestiaryCard(Transform coParent)
	{
		GameObject go = Inactive("BestiaryCard", coParent);
		BestiaryCard coCard = go.AddComponent<BestiaryCard>();
		coCard._Root = Child("Root", go.transform);
		coCard._Number = Text("Number", go.transform);
		coCard._Label = Text("Label", go.transform);
		coCard._Label.font = new Font();
		coCard._Label.gameObject.AddComponent<LocalizationTextMesh>();
		coCard._CardID = Text("CardID", go.transform);
		coCard._Rewers = Child("Rewers", go.transform);
		coCard._Rewers.SetActive(false);
		coCard._EmptyCard = Child("Empty", go.transform).AddComponent<SpriteRenderer>();
		coCard._Background = Child("Background", go.transform).AddComponent<SpriteRenderer>();
		coCard._Card = Child("Card", go.transform).AddComponent<SpriteRenderer>();
		coCard._CardRewers = Child("CardRewers", go.transform).AddComponent<SpriteRenderer>();
		coCard._Icon = Child("Icon", go.transform).AddComponent<SpriteRenderer>();
		coCard._Trails = new Renderer[] { Quad("Trail", go.transform) };
		go.SetActive(true);
		return coCard;
	}

	// The stage selector: the stage select dialog (the home base and the nine stages), the difficulty of the stage
	// chosen and the hangar.
	public static void BuildStageSelector()
	{
		BuildGlobalGameData();
		BuildMissionsManager();
		new GameObject("UpgradeManager").AddComponent<UpgradeManager>();

		Transform coPrefabs = Inactive("Prefabs", null).transform;
		DialogSelectStageConsole coSelect = Dialog<DialogSelectStageConsole>("DialogSelectStageConsole", coPrefabs);
		// the map: the home base and the stages in a row, each at its icon's place, moved by the mover (and dragged over
		// its strip) so that the focused one comes to the middle
		StagesMover coMover = Child("StagesMover", coSelect.transform).AddComponent<StagesMover>();
		coMover.gameObject.AddComponent<BoxCollider>().size = new Vector3(100.0f, 2.0f, 0.1f);
		coMover._Root = Child("Map", coSelect.transform).transform;
		coMover._MinMaxPosX = new Vector2(-StageSpacing * GlobalGameData.TOTAL_NUM_STAGES, 0.0f);
		coSelect._StagesMover = coMover;
		GameObject goHomeBase = Child("HomeBase", coMover._Root);
		coSelect._BtnHomeBase = goHomeBase.AddComponent<BtnSelectHomeBase>();
		StageButton(coSelect._BtnHomeBase);
		coSelect._BtnHomeBase._StageIcon = Child("Icon", goHomeBase.transform).AddComponent<StageIconHomeBase>();
		Place(coSelect._BtnHomeBase, coSelect._BtnHomeBase._StageIcon, 0.0f);
		coSelect._BtnHomeBase._TextCurrentNumStarts = Text("Stars", goHomeBase.transform);
		coSelect._BtnHomeBase._IconStar = Quad("Star", goHomeBase.transform).transform;
		coSelect._BtnHomeBase._TutFxPressBtnX = Child("TutFxPressBtnX", goHomeBase.transform);
		coSelect._BtnHomeBase._TutFxPressBtnA = Child("TutFxPressBtnA", goHomeBase.transform);
		coSelect._BtnStages = new BtnSelectStage[GlobalGameData.TOTAL_NUM_STAGES];
		for (int i = 0; i < coSelect._BtnStages.Length; ++i)
		{
			coSelect._BtnStages[i] = BuildStageButton(i + 1, coMover._Root);
		}
		TDialogComponent[] vRow = new TDialogComponent[coSelect._BtnStages.Length + 1];
		vRow[0] = coSelect._BtnHomeBase;
		coSelect._BtnStages.CopyTo(vRow, 1);
		PadRow(vRow);
		coSelect._Components = new TDialogComponent[vRow.Length + 1];
		vRow.CopyTo(coSelect._Components, 0);
		coSelect._Components[vRow.Length] = coMover;
		coSelect.gameObject.SetActive(true);

		BuildDialogManager(coSelect, BuildDifficultyDialog(coPrefabs), BuildUpgradeShopDialog(coPrefabs));
	}

	// A stage's button in the stage selector: its name, hi-score, icon (locked, unlocked or completed, with its medals) and
	// the gamepad's hints.
	public static BtnSelectStageNormal BuildStageButton(int nStageNr, Transform coParent)
	{
		GameObject go = Inactive("Stage" + nStageNr, coParent);
		BtnSelectStageNormal coBtn = go.AddComponent<BtnSelectStageNormal>();
		StageButton(coBtn);
		coBtn._HiScore = Text("HiScore", go.transform);
		coBtn._StageData = Child("Data", go.transform).AddComponent<StageDataNormalConsole>();
		coBtn._StageIcon = Child("Icon", go.transform).AddComponent<StageIconNormal>();
		Place(coBtn, coBtn._StageIcon, StageSpacing * nStageNr);
		coBtn._StageIcon._IconLocked = Child("Locked", coBtn._StageIcon.transform);
		coBtn._StageIcon._IconUnlocked = Child("Unlocked", coBtn._StageIcon.transform);
		coBtn._StageIcon._IconCompleted = Child("Completed", coBtn._StageIcon.transform);
		// the stage's medals of all difficulties, a mark for each difficulty unlocked and the effects of a medal won
		// and of a difficulty unlocked
		StageIconNormal.IconMissions coMissions = coBtn._StageIcon._IconMissions;
		coMissions._TextNumMedals = Text("NumMedals", coBtn._StageIcon.transform);
		coMissions._Difficulties = new GameObject[4];
		for (int d = 0; d < coMissions._Difficulties.Length; ++d)
		{
			coMissions._Difficulties[d] = Inactive("Difficulty" + d, coBtn._StageIcon.transform);
		}
		coMissions._FxMedalJustCompleted = Inactive("FxMedal", coBtn._StageIcon.transform);
		coMissions._FxDifficultyJustUnlocked = Inactive("FxDifficulty", coBtn._StageIcon.transform);
		go.SetActive(true);
		return coBtn;
	}

	// A stage button's place on the map: its icon there, its click taken over the icon only.
	static void Place(BtnSelectStage coBtn, Component coIcon, float fX)
	{
		coIcon.transform.localPosition = new Vector3(fX, 0.0f, 0.0f);
		coBtn.gameObject.AddComponent<BoxCollider>().center = coIcon.transform.localPosition;
	}

	// What every button of the stage selector has: its name and the gamepad's hints, aligned.
	static void StageButton(BtnSelectStage coBtn)
	{
		Transform coRoot = coBtn.transform;
		coBtn._Name = Text("Name", coRoot);
		Border(coBtn);
		coBtn._BtnA = Child("BtnA", coRoot).AddComponent<DialogGamePadButton>();
		coBtn._BtnA._Text = Text("TextA", coBtn._BtnA.transform);
		coBtn._BtnX = Child("BtnX", coRoot).AddComponent<DialogGamePadButton>();
		coBtn._AlignConsoleButtons = Child("Align", coRoot).AddComponent<AlignConsoleButtons>();
		coBtn._AlignConsoleButtons._Items = new AlignConsoleButtons.TextMeshData[0];
	}

	// The gamepad's left and right go along the buttons, in their order.
	static void PadRow(TDialogComponent[] vButtons)
	{
		for (int i = 1; i < vButtons.Length; ++i)
		{
			vButtons[i - 1]._PadData._OnPressedRight = new TDialogComponent[] { vButtons[i] };
			vButtons[i]._PadData._OnPressedLeft = new TDialogComponent[] { vButtons[i - 1] };
		}
	}

	// The difficulty dialog, hidden until a stage is chosen: Default, Hard, Insane and Nightmare in a row, each with its
	// collider and a medal dot for each of its missions, and the selected stage's data, its panel and the difficulties'
	// icons.
	public static DialogSelectDifficultyConsole BuildDifficultyDialog(Transform coParent)
	{
		DialogSelectDifficultyConsole coDialog = Dialog<DialogSelectDifficultyConsole>("DialogSelectDifficultyConsole", coParent);
		coDialog._DialogInOut = Hidden(coDialog.gameObject);
		coDialog._StageData = Child("StageData", coDialog.transform).AddComponent<StageDataNormalConsole>();
		Material[] vDots = { Blank("DotCompleted"), Blank("DotCompletedNotSelected"), Blank("DotNotCompleted"), Blank("DotNotCompletedNotSelected") };
		string[] vNames = { "Btn_Default", "Btn_Hard", "Btn_Insane", "Btn_Nightmare" };
		coDialog._BtnDifficulties = new BtnSelectDifficulty[vNames.Length];
		for (int i = 0; i < vNames.Length; ++i)
		{
			BtnSelectDifficulty coBtn = Child(vNames[i], coDialog.transform).AddComponent<BtnSelectDifficulty>();
			coBtn.transform.localPosition = new Vector3(2.0f * i - 3.0f, -2.0f, 0.0f);
			ButtonCollider(coBtn.gameObject);
			coBtn._Name = coBtn.gameObject.AddComponent<TextMesh>();
			coBtn._FadeMedalsDots = Fade(Child("Medals", coBtn.transform));
			coBtn._DotsMedals = new BtnSelectDifficulty.MedalDotsData[4];
			for (int m = 0; m < coBtn._DotsMedals.Length; ++m)
			{
				coBtn._DotsMedals[m] = new BtnSelectDifficulty.MedalDotsData { _Renderer = Quad("Dot" + m, coBtn._FadeMedalsDots.transform),
					_MaterialDotCompleted = vDots[0], _MaterialDotCompletedNotSelected = vDots[1], _MaterialDotNotCompleted = vDots[2], _MaterialDotNotCompletedNotSelected = vDots[3] };
			}
			coDialog._BtnDifficulties[i] = coBtn;
		}

		// the panel: the stage's name and hi-score and, for each difficulty, its four missions (the focused one's shown), each
		// with its description and its icon
		DialogDifficultyPanel coPanel = Child("Panel", coDialog.transform).AddComponent<DialogDifficultyPanel>();
		coPanel._TextSelectedStage = Text("Stage", coPanel.transform);
		coPanel._TextStageHiScore = Text("HiScore", coPanel.transform);
		coPanel._DefaultIconNotCompleted = Blank("MissionNotCompleted");
		for (int d = 0; d < coPanel._Missions.Length; ++d)
		{
			DialogDifficultyPanel.MissionsData coMissions = new DialogDifficultyPanel.MissionsData();
			coMissions._Fade = Hidden(Child("Missions" + d, coPanel.transform));
			coMissions._Fade._HideOnAction = DialogInOut.EHideType.ON_AWAKE;
			for (int m = 0; m < coMissions._Missions.Length; ++m)
			{
				coMissions._Missions[m] = new DialogDifficultyPanel.MissionSettings { _Icon = Quad("Icon" + m, coMissions._Fade.transform),
					_MissionDescription = Text("Description" + m, coMissions._Fade.transform) };
			}
			coPanel._Missions[d] = coMissions;
		}
		coDialog._DifficultyPanel = coPanel;

		// the difficulties' icons in a row, the focused one moved to the middle: its points and stars multipliers, its info and
		// the dot of its missions
		DialogDifficultyIconMover coIcons = Child("Icons", coDialog.transform).AddComponent<DialogDifficultyIconMover>();
		coIcons._MaterialSelectedCompleted = vDots[0];
		coIcons._MaterialNotSelectedCompleted = vDots[1];
		coIcons._MaterialSelectedNotCompleted = vDots[2];
		coIcons._MaterialNotSelectedNotCompleted = vDots[3];
		coIcons._Icons = new DialogDifficultyIconMover.DifficultyData[vNames.Length];
		for (int d = 0; d < coIcons._Icons.Length; ++d)
		{
			Transform coIcon = Child("Icon" + d, coIcons.transform).transform;
			coIcon.localPosition = new Vector3(2.0f * d, 0.0f, 0.0f);
			coIcons._Icons[d] = new DialogDifficultyIconMover.DifficultyData { _Root = coIcon, _TextPtsMultiplier = Text("Points", coIcon),
				_TextStarsMultiplier = Text("Stars", coIcon), _Dot = Quad("Dot", coIcon), _InfoInOut = Fade(Child("Info", coIcon)) };
		}
		coDialog._DifficultyIconMover = coIcons;
		coDialog._Components = coDialog._BtnDifficulties;
		PadRow(coDialog._Components);
		coDialog.gameObject.SetActive(true);
		return coDialog;
	}

	// The hangar: the eight upgrades on its mover, the price of the selected one, the stars, the sound of a refused
	// purchase and the tutorial, hidden until the game shows it.
	static DialogUpgradeShopConsole BuildUpgradeShopDialog(Transform coParent)
	{
		DialogUpgradeShopConsole coShop = Dialog<DialogUpgradeShopConsole>("DialogUpgradeShopConsole", coParent);
		Transform coRoot = coShop.transform;
		coShop.gameObject.AddComponent<AudioSource>();
		coShop._ButtonsMover = Mover("Buttons", coRoot);
		string[] vNames = { "1_shield", "2_single_shot", "3_double_shot", "4_magnet", "5_missile", "6_laser", "7_energy_shield", "8_mega_bomb" };
		BtnBuyUpgrade[] vButtons = new BtnBuyUpgrade[vNames.Length];
		for (int i = 0; i < vNames.Length; ++i)
		{
			vButtons[i] = UpgradeButton(vNames[i], coShop._ButtonsMover.transform);
		}
		coShop._BtnUpgradeShield = vButtons[0];
		coShop._BtnUpgradeSingleShot = vButtons[1];
		coShop._BtnUpgradeDoubleShot = vButtons[2];
		coShop._BtnUpgradeMagnet = vButtons[3];
		coShop._BtnUpgradeMissile = vButtons[4];
		coShop._BtnUpgradeLaser = vButtons[5];
		coShop._BtnUpgradeEnergyShield = vButtons[6];
		coShop._BtnUpgradeMegaBomb = vButtons[7];
		coShop._TextPrice = Text("Price", coRoot);
		coShop._PriceStatesColor = coShop._TextPrice.gameObject.AddComponent<UpgradeStatesColor>();
		coShop._RendererPriceStar = Quad("PriceStar", coRoot);
		coShop._TextUpradeMax = Child("Max", coRoot);
		coShop._TextCurrentStars = Text("Stars", coRoot);
		coShop._BlinkBtnA = Child("BlinkBtnA", coRoot);
		coShop._Tutorial = Child("Tutorial", coRoot).AddComponent<DialogUpgradeShopConsoleTutorial>();
		coShop._Tutorial._FadeInOut = Hidden(coShop._Tutorial.gameObject);
		coShop._Tutorial._TutFxPressBtnA = Inactive("TutFxPressBtnA", coShop._Tutorial.transform);
		TButton coBtnB = Child("Btn_B", coRoot).AddComponent<TButton>();
		coBtnB.gameObject.AddComponent<AudioSource>();
		coShop._Tutorial._BtnA = coBtnB;
		coShop._Components = new TDialogComponent[vButtons.Length + 1];
		vButtons.CopyTo(coShop._Components, 0);
		coShop._Components[vButtons.Length] = coBtnB;
		coShop.gameObject.SetActive(true);
		return coShop;
	}

	// An upgrade's button in the hangar: its collider, price, name, background, slots and the ship's part that it upgrades.
	static BtnBuyUpgrade UpgradeButton(string strName, Transform coParent)
	{
		GameObject go = Child(strName, coParent);
		ButtonCollider(go);
		BtnBuyUpgrade coBtn = go.AddComponent<BtnBuyUpgrade>();
		coBtn._UpgradeData = go.AddComponent<UpgradeData>();
		coBtn._UpgradeData._EquipmentPrice = go.AddComponent<ShipEqipmentPrice>();
		coBtn._UpgradeData._EquipmentPrice._LvlUpgradePrice = new int[] { 100, 200, 300 };
		coBtn._Name = go.AddComponent<TextMesh>();
		coBtn._NameStatesColor = go.AddComponent<UpgradeStatesColor>();
		coBtn._Bgr = Quad("Bgr", go.transform);
		coBtn._BgrStatesColor = coBtn._NameStatesColor;
		coBtn._ShipEquipment = Child("ShipEquipment", go.transform).AddComponent<GEShipEquipment>();
		coBtn._ShipEquipment._Blinker = coBtn._ShipEquipment.gameObject.AddComponent<BlinkGameObject>();
		coBtn._ShipEquipment._Blinker._GameObjects = new GameObject[0];
		coBtn._UpgradeDetails = Child("Details", go.transform).AddComponent<UpgradeShopDetails>();
		coBtn._UpgradeDetails._Slots = new Renderer[0];
		coBtn._SfxEquip = go.AddComponent<AudioSource>();
		coBtn._SfxBuy = coBtn._SfxEquip;
		coBtn._BarSelectMover = Child("Bar", go.transform).AddComponent<DialogMoveFromTo>();
		coBtn._BtnConfirm = Text("Confirm", go.transform);
		coBtn._BtnConfirmRoot = coBtn._BtnConfirm.gameObject;
		coBtn._AlignButtons = coBtn._BtnConfirmRoot.AddComponent<AlignConsoleButtons>();
		coBtn._AlignButtons._Items = new AlignConsoleButtons.TextMeshData[0];
		Border(coBtn);
		coBtn._UpgradeSlots = new BtnBuyUpgrade.UpgradeSlot[3];
		for (int i = 0; i < coBtn._UpgradeSlots.Length; i++)
		{
			coBtn._UpgradeSlots[i] = new BtnBuyUpgrade.UpgradeSlot();
			coBtn._UpgradeSlots[i]._Renderer = Quad("Slot" + i, go.transform);
			coBtn._UpgradeSlots[i]._Root = coBtn._UpgradeSlots[i]._Renderer.gameObject;
		}
		return coBtn;
	}

	// A stage (one level for every stage; art is blank): the stage with its other ships, its camera and the ship under
	// it, the friends' wrecks, a wave of units, then the boss, whose end completes the stage, and the dialogs: the equip
	// dialog that the fade screen's Next opens, the in-game panel, the pause menu, and after the panel's Next (the ship
	// lost or the stage completed) the game over, the summary and the friends' ranking.
	public static void BuildStageLevel()
	{
		Stage coStage = BuildStage();
		BuildShip<Player>(BuildGameCamera(), BuildBulletPrefab(), 1.0f);
		BuildStageShips(coStage);
		BuildWrecksManager();
		BuildBonusManager();

		// the hit effects (none, art is blank) that a lost wingman plays
		GameObject goFx = Inactive("FXManager", null);
		FXManager coFx = goFx.AddComponent<FXManager>();
		coFx._BulletHitEffects = new FXManager.FxNode[0];
		coFx._FxPrefabs = new GameObject[0];
		goFx.SetActive(true);

		BuildMissionsManager();
		BuildMusicManager();

		// the wave 20 ahead: a unit every half second flies its path in, takes three hits, fires down the screen and drops
		// a star
		Transform coPrefabs = Inactive("Prefabs", null).transform;
		Wave coWave = BuildWave(5, 100);
		coWave.Trajectory = Resources.Load<TextAsset>("Trajectories/Wave");
		coWave.SpawnTime = 0.5f;
		coWave.EnemyPrefab = Child("Enemy", coPrefabs);
		coWave.EnemyPrefab.layer = GameSettings.EnemyLayer;
		coWave.EnemyPrefab.AddComponent<SphereCollider>().radius = 0.3f;
		coWave.EnemyPrefab.AddComponent<Rigidbody>();
		Enemy coEnemy = coWave.EnemyPrefab.AddComponent<Enemy>();
		coEnemy.health = 3.0f;
		coEnemy.speed = 3.0f;
		coEnemy.stars = 1;
		Weapon_HostileSingleShot coWeapon = Child("Weapon", coWave.EnemyPrefab.transform).AddComponent<Weapon_HostileSingleShot>();
		coWeapon._BulletPrefab = Child("EnemyBullet", coPrefabs).AddComponent<BulletSimple>();
		coWeapon._BulletPrefab._ColliderRadius = 0.1f;
		coWeapon._BulletPrefab.ttl = 0.0f;
		coWeapon._BulletSpeed = 4.0f;
		coWeapon._BulletDamage = 1.0f;
		coWeapon._FirePivots = new Transform[0];
		coWeapon.inheritRotation = false;
		coEnemy.weaponSlots = new Enemy.WeaponSlot[] { new Enemy.WeaponSlot { pivot = coWeapon.transform, weapon = coWeapon, fireRate = 1.5f } };
		coWave.transform.position = new Vector3(0.0f, 0.0f, 20.0f);
		coWave.gameObject.SetActive(true);

		// the boss's wave 28 ahead, past the wave: the boss flies its way in down the middle to the top of the screen
		Wave coBossWave = BuildWave(1, 1000);
		coBossWave.Trajectory = Resources.Load<TextAsset>("Trajectories/BossIn");
		coBossWave.EnemyPrefab = BuildBoss(coPrefabs).gameObject;
		coBossWave.transform.position = new Vector3(0.0f, 0.0f, 28.0f);
		coBossWave.gameObject.SetActive(true);

		BuildDialogManager(BuildGamePanel(coPrefabs), BuildEquipDialog(coPrefabs), BuildPauseMenu(coPrefabs), BuildGameOverDialog(coPrefabs),
			BuildSummaryDialog(coPrefabs), BuildFriendsRankDialog(coPrefabs));
	}

	// The missions manager with each stage's four missions as prefabs, a medal each: no damage taken, every human rescued,
	// 90% of the stars collected and 90% of the units destroyed, each with its description and its medal's icon.
	public static MissionsManager BuildMissionsManager()
	{
		GameObject goMissions = Inactive("MissionsManager", null);
		MissionsManager coMissions = goMissions.AddComponent<MissionsManager>();
		MissionCollectStarsPercent coStars = NewObject("MissionCollectStarsPercent", true).AddComponent<MissionCollectStarsPercent>();
		coStars._PercentStarsToComplete = 90;
		MissionDestroyObjectsPercent coUnits = NewObject("MissionDestroyObjectsPercent", true).AddComponent<MissionDestroyObjectsPercent>();
		coUnits._PercentToComplete = 90;
		TMission[] vMissions =
		{
			NewObject("MissionTakeNoDamage", true).AddComponent<MissionTakeNoDamage>(),
			NewObject("MissionSaveAllHumans", true).AddComponent<MissionSaveAllHumans>(),
			coStars,
			coUnits
		};
		string[] vTexts = { "ID_MISSION_NO_DAMAGE", "ID_MISSION_ALL_HUMANS", "ID_MISSION_STARS", "ID_MISSION_UNITS" };
		for (int i = 0; i < vMissions.Length; ++i)
		{
			vMissions[i]._TextDescriptionID = vTexts[i];
			vMissions[i]._MaterialIconMissionCompleted = Blank(vTexts[i]);
		}
		coMissions._GameMissions = new MissionsManager.LevelMissionsContainer[GlobalGameData.TOTAL_NUM_STAGES];
		for (int i = 0; i < coMissions._GameMissions.Length; ++i)
		{
			coMissions._GameMissions[i] = new MissionsManager.LevelMissionsContainer { _Missions = vMissions };
		}
		goMissions.SetActive(true);
		return coMissions;
	}

	// The boss as its prefab holds it (under coPrefabs): its body, which takes hits once its tower (slot 0) is destroyed,
	// sways over the middle (Trajectories/Boss) and drops stars as it is hit and when it is destroyed; the ship's gun at
	// its first level clears the tower in a second and the body in four.
	public static Boss BuildBoss(Transform coPrefabs)
	{
		GameObject go = Child("Boss", coPrefabs);
		go.layer = GameSettings.EnemyLayer;
		go.AddComponent<SphereCollider>().radius = 1.0f;
		go.AddComponent<Rigidbody>();
		Boss coBoss = go.AddComponent<Boss>();
		coBoss.health = 16.0f;
		coBoss.points = 5000;
		coBoss.stars = 20;
		coBoss.speed = 1.0f;
		coBoss.TrajektorieRuchu = new TextAsset[] { Resources.Load<TextAsset>("Trajectories/Boss") };

		GameObject goTower = Child("Tower", go.transform);
		goTower.layer = GameSettings.EnemyLayer;
		goTower.AddComponent<SphereCollider>().radius = 0.5f;
		goTower.AddComponent<Rigidbody>();
		Enemy coTower = goTower.AddComponent<Enemy>();
		coTower.health = 4.0f;
		coTower.points = 500;
		coTower.speed = 0.0f;
		coBoss.towerSlots = new Boss.TowerSlot[] { new Boss.TowerSlot { pivot = goTower.transform, stageIdx = 0 } };
		return coBoss;
	}

	// The stage's music and its boss's theme (blank clips), the music faded in over a second to 0.8 of the music volume.
	public static MusicManager BuildMusicManager()
	{
		GameObject go = Inactive("MusicManager", null);
		go.AddComponent<AudioSource>();
		MusicManager coMusic = go.AddComponent<MusicManager>();
		coMusic._Music = new AudioClip();
		coMusic._BossTheme = new AudioClip();
		coMusic._Volume = 0.8f;
		go.SetActive(true);
		return coMusic;
	}

	// The stage, completed a second after its boss is killed.
	public static Stage BuildStage()
	{
		GameObject go = Inactive("Stage", null);
		Stage coStage = go.AddComponent<Stage>();
		coStage._GameCompletedDelay = 1.0f;
		go.SetActive(true);
		return coStage;
	}

	// The stage's other ships, as prefabs: the co-op player's, the wingmen's (cards) and the ghost's (card).
	public static void BuildStageShips(Stage coStage)
	{
		coStage._SecondPlayerPrefab = BuildShip<PlayerCoop>(null, BuildBulletPrefab(), 1.0f);
		coStage._WingmanPrefab = BuildShip<PlayerWingman>(null, BuildBulletPrefab(), 1.0f);
		coStage._GhostPrefab = BuildShip<PlayerGhost>(null, BuildBulletPrefab(), 1.0f);
	}

	// The bonus manager with the points popup, the stars (one or five worth) that a unit or the boss drops and that a
	// friend's wreck pays, the single-shot bonus that a lost ship drops and the card that a unit drops; and the sfx
	// manager with the stars' sound.
	public static BonusManager BuildBonusManager()
	{
		GameObject goSfx = Inactive("SfxManager", null);
		SfxManager coSfx = goSfx.AddComponent<SfxManager>();
		GameObject goSfxStar = NewObject("SfxStar", true);
		goSfxStar.AddComponent<AudioSource>();
		coSfx._SfxPrefabs = new SfxManager.SfxData[] { new SfxManager.SfxData { _PrefabSfx = goSfxStar } };
		goSfx.SetActive(true);

		GameObject go = Inactive("BonusManager", null);
		BonusManager coManager = go.AddComponent<BonusManager>();
		coManager.PointsPopupPrefab = Resources.Load<GameObject>("G5b/PointsPopup");
		coManager.StarPrefab = StarBonus("Star", eBonusType.Star, goSfxStar);
		coManager.Star2Prefab = StarBonus("Star2", eBonusType.Star2x, goSfxStar);
		coManager.StarNoPointsPrefab = StarBonus("StarNoPoints", eBonusType.Star, goSfxStar);
		coManager.Star2NoPointsPrefab = StarBonus("Star2NoPoints", eBonusType.Star2x, goSfxStar);
		coManager.WeaponSingleShootPrefab = NewObject("BonusSingleShot", true);
		coManager.WeaponSingleShootPrefab.AddComponent<SphereCollider>().radius = 0.2f;
		coManager.WeaponSingleShootPrefab.AddComponent<BonusSingleShot>().Spread = 0.0f;
		coManager.Card = NewObject("BonusCard", true);
		coManager.Card.AddComponent<SphereCollider>().radius = 0.3f;
		BonusCard coCard = coManager.Card.AddComponent<BonusCard>();
		coCard.Type = eBonusType.Card;
		coCard.Spread = 0.0f;
		go.SetActive(true);
		return coManager;
	}

	// A star (one or five worth) as its prefab holds it, collected with the stars' sound.
	static GameObject StarBonus(string strName, eBonusType eType, GameObject goSfx)
	{
		GameObject go = NewObject(strName, true);
		go.AddComponent<SphereCollider>().radius = 0.2f;
		BonusStar coStar = go.AddComponent<BonusStar>();
		coStar.Type = eType;
		coStar._PrefabSfxOnCollected = goSfx;
		return go;
	}

	// The wrecks manager with its FriendWreck prefab: a friend's lost ship, picked up by flying over it for half a second.
	public static WrecksManager BuildWrecksManager()
	{
		GameObject goWreck = NewObject("FriendWreck", true);
		goWreck.AddComponent<AudioSource>().clip = new AudioClip();
		FriendWreck coPrefab = goWreck.AddComponent<FriendWreck>();
		coPrefab._RendererAvatar = goWreck.AddComponent<MeshRenderer>();
		coPrefab._Ring = goWreck;
		coPrefab.progressRing = goWreck.AddComponent<ProgressRing>();
		coPrefab.collectTime = 0.5f;

		WrecksManager coManager = new GameObject("WrecksManager").AddComponent<WrecksManager>();
		coManager._FriendWreckPrefab = coPrefab;
		return coManager;
	}

	// The game camera with its three cameras, looking down on the main plane and scrolling up the stage, its fx (the
	// shakes, small to huge) and the game's data.
	public static GameCamera BuildGameCamera()
	{
		BuildGlobalGameData();

		GameObject go = Inactive("GameCamera", null);
		GameCamera coCamera = go.AddComponent<GameCamera>();
		coCamera.Speed = 1.0f;
		CameraFX coFX = go.AddComponent<CameraFX>();
		coFX.shakeDefinitions = new CameraFX.CameraFX_ShakeDef[4];
		for (int i = 0; i < coFX.shakeDefinitions.Length; i++)
		{
			coFX.shakeDefinitions[i] = new CameraFX.CameraFX_ShakeDef { type = (CameraFX.ShakeType)(i + 1), time = 0.25f * (i + 1), amplitude = 0.15f * (i + 1), speed = 20.0f };
		}

		GameObject goMain = Child("Main Camera", go.transform);
		goMain.tag = "MainCamera";
		goMain.AddComponent<Camera>();
		goMain.transform.localPosition = new Vector3(0.0f, 14.0f, -6.0f);
		goMain.transform.localRotation = Quaternion.Euler(65.0f, 0.0f, 0.0f);

		coCamera._BulletsCamera = new GameObject("BulletsCamera").AddComponent<Camera>();
		coCamera._CubeFontsCamera = new GameObject("CubeFontsCamera").AddComponent<Camera>();
		go.SetActive(true);
		return coCamera;
	}

	// A wave of units (inactive until its units are given).
	public static Wave BuildWave(int nEnemies, int nPoints)
	{
		Wave coWave = Inactive("Wave", null).AddComponent<Wave>();
		coWave.EnemiesNo = nEnemies;
		coWave.points = nPoints;
		return coWave;
	}

	// A player bullet: a BulletSimple with a small sphere collider.
	public static BulletSimple BuildBulletPrefab()
	{
		GameObject go = Inactive("PlayerBullet", null);
		go.AddComponent<SphereCollider>().radius = 0.1f;
		BulletSimple coBullet = go.AddComponent<BulletSimple>();
		coBullet.ttl = 0.0f;
		return coBullet;
	}

	// The player's ship as its prefab holds it: the ship's collider and body, the flash, the model, the engine's
	// particles, the five weapon slots (each weapon with its levels and bullets), the energy shield, the shield that
	// holds its health (10 at its base) and the magnet. It flies under
	// the game camera (the stage's pivot); its single shot fires coBullet, each gun does fDamage at its first level. As a
	// prefab (coCamera null) it stays out of the scene until the game instantiates it.
	public static T BuildShip<T>(GameCamera coCamera, BulletSimple coBullet, float fDamage) where T : Player
	{
		bool bPrefab = coCamera == null;
		// the start's cards manager, or the stage's own when it is built without the start
		if (!TSingleton<CardsManager>.IsSingletonCreated)
		{
			BuildCardsManager();
		}

		GameObject go = NewObject("PlayerShip", bPrefab);
		go.tag = "Player";
		if (!bPrefab)
		{
			go.SetActive(false);
			go.transform.parent = coCamera.transform;
			go.transform.localPosition = new Vector3(0.0f, 5.0f, -0.25f);
		}

		SphereCollider coCollider = go.AddComponent<SphereCollider>();
		coCollider.radius = 0.32f;
		go.AddComponent<Rigidbody>();
		FlashHit coFlash = go.AddComponent<FlashHit>();
		coFlash.target_renderers = new Renderer[0];
		coFlash.animated_renderers = new Renderer[0];

		T coShip = go.AddComponent<T>();
		coShip._ShipCollider = coCollider;
		coShip._BaseSpeed = 6.0f;
		coShip.ShipModel = ShipPart(go, "Model", Vector3.zero, bPrefab);
		coShip.EngineFx = ShipPart(go, "EngineFx", Vector3.zero, bPrefab).gameObject.AddComponent<ParticleSystem>();
		coShip.KillPrefab = Inactive("Kill", null);

		Weapon_SingleShot coSingle = WeaponPrefab<Weapon_SingleShot>(eWeaponType.SingleShot);
		coSingle._UpgradeProbabilityCurve = new AnimationCurve();
		coSingle._WeaponLevels = WeaponLevels(coBullet, fDamage,
			new Weapon_SingleShot.WeaponLevel_SingleShot { _FireRate = 0.25f, _Speed = 10.0f },
			new Weapon_SingleShot.WeaponLevel_SingleShot { _FireRate = 0.25f, _Speed = 10.0f });
		for (int n = 1; n < coSingle._WeaponLevels[0]._Prefabs.Length; n++)		// each upgrade fires its own bullet
		{
			coSingle._WeaponLevels[0]._Prefabs[n]._Prefab = BuildBulletPrefab();
			coSingle._WeaponLevels[0]._Prefabs[n]._Prefab.name += n;
		}
		Weapon_Laser coLaser = WeaponPrefab<Weapon_Laser>(eWeaponType.Laser);
		coLaser._WeaponLevels = WeaponLevels(BuildLaserPrefab(), fDamage, new Weapon_Laser.WeaponLevel_Laser(), new Weapon_Laser.WeaponLevel_Laser());
		Weapon_DoubleShot coDouble = WeaponPrefab<Weapon_DoubleShot>(eWeaponType.DoubleShot);
		coDouble._WeaponLevels = WeaponLevels(BuildBulletPrefab(), fDamage,
			new Weapon_DoubleShot.WeaponLevel_DobleShot { _FireRate = 0.25f, _Speed = 10.0f },
			new Weapon_DoubleShot.WeaponLevel_DobleShot { _FireRate = 0.25f, _Speed = 10.0f });
		GameObject goMissile = NewObject("PlayerMissile", true);
		goMissile.AddComponent<SphereCollider>().radius = 0.1f;
		Weapon_Missile coMissile = WeaponPrefab<Weapon_Missile>(eWeaponType.Missile);
		coMissile._WeaponLevels = WeaponLevels(goMissile.AddComponent<BulletMissile>(), fDamage,
			new Weapon_Missile.WeaponLevel_Missile { _FireRate = 1.0f, _StartSpeed = 4.0f, _EndSpeed = 10.0f },
			new Weapon_Missile.WeaponLevel_Missile { _FireRate = 1.0f, _StartSpeed = 4.0f, _EndSpeed = 10.0f });
		GameObject goWave = NewObject("MegaBombWave", true);
		goWave.AddComponent<SphereCollider>().radius = 0.5f;
		Weapon_MegaBomb coBomb = WeaponPrefab<Weapon_MegaBomb>(eWeaponType.MegaBomb);
		coBomb._WeaponLevels = WeaponLevels(goWave.AddComponent<BulletWave>(), fDamage,
			new Weapon_MegaBomb.WeaponLevel_MegaBomb { _Range = 10.0f, _Speed = 10.0f },
			new Weapon_MegaBomb.WeaponLevel_MegaBomb { _Range = 10.0f, _Speed = 10.0f });
		coShip._EnergyShieldPrefab = NewObject("EnergyShield", true);
		coShip._EnergyShieldPrefab.AddComponent<ShipEquipment_EnergyShield>();
		coShip._ShieldPrefab = NewObject("Shield", true);
		coShip._ShieldPrefab.AddComponent<ShipEquipment_Shield>()._BaseEnergy = 10.0f;
		coShip._MagnetPrefab = NewObject("Magnet", true);
		coShip._MagnetPrefab.AddComponent<ShipEquipment_Magnet>();

		// the gun's muzzle is at the ship's nose, ahead of its collider
		WeaponPlayer[] weapons = { coSingle, coLaser, coDouble, coMissile, coBomb };
		coShip.WeaponSlots = new Player.PlayerWeaponSlot[weapons.Length];
		for (int i = 0; i < weapons.Length; i++)
		{
			coShip.WeaponSlots[i] = new Player.PlayerWeaponSlot { _WeaponPrefab = weapons[i], _Pivot = ShipPart(go, "Pivot" + i, new Vector3(0.0f, 0.0f, 0.6f), bPrefab) };
		}

		if (!bPrefab)
		{
			go.SetActive(true);
		}
		return coShip;
	}

	// A ship's weapon, with its sound.
	static T WeaponPrefab<T>(eWeaponType eType) where T : WeaponPlayer
	{
		T coWeapon = NewObject(typeof(T).Name, true).AddComponent<T>();
		coWeapon.gameObject.AddComponent<AudioSource>();
		coWeapon.type = eType;
		return coWeapon;
	}

	// A weapon's levels: the first fires coPrefab at each level that the hangar sells (the weapon and its three
	// upgrades), each upgrade a tenth of the way to the damage of the next level, twice the first's.
	static T[] WeaponLevels<T>(Bullet coPrefab, float fDamage, params T[] vLevels) where T : WeaponPlayer.WeaponLevel
	{
		for (int i = 0; i < vLevels.Length; i++)
		{
			vLevels[i]._Damage = fDamage * (i + 1);
			vLevels[i]._Prefabs = new WeaponPlayer.WeaponBullet[4];
			for (int n = 0; n < vLevels[i]._Prefabs.Length; n++)
			{
				vLevels[i]._Prefabs[n] = new WeaponPlayer.WeaponBullet { _Prefab = coPrefab };
			}
		}
		return vLevels;
	}

	// The laser's beam: its sound, its animation and a collider along the beam, ahead of the ship.
	static BulletLaser BuildLaserPrefab()
	{
		GameObject go = NewObject("PlayerLaser", true);
		go.AddComponent<AudioSource>();
		go.AddComponent<SfxStage>();
		go.AddComponent<Animation>();
		BoxCollider coBeam = go.AddComponent<BoxCollider>();
		coBeam.center = new Vector3(0.0f, 0.0f, 10.0f);
		coBeam.size = new Vector3(0.5f, 1.0f, 20.0f);
		BulletLaser coLaser = go.AddComponent<BulletLaser>();
		coLaser.ttl = 0.0f;
		coLaser.emitters = new ParticleSystem[0];
		return coLaser;
	}

	static int s_nAssets;

	// A scene object, or an asset outside the scene (a prefab's part).
	static GameObject NewObject(string strName, bool bPrefab)
	{
		return bPrefab ? Resources.Load<GameObject>("G5b/" + strName + (++s_nAssets)) : new GameObject(strName);
	}

	static Transform ShipPart(GameObject goParent, string strName, Vector3 vLocalPosition, bool bPrefab)
	{
		GameObject go = NewObject(strName, bPrefab);
		go.transform.parent = goParent.transform;
		go.transform.localPosition = vLocalPosition;
		return go.transform;
	}

	// The in-game panel: the multiplier and time bomb bars, the stars, a set of power-up buttons on each side of the
	// ship, the fire rate, the missions' icons and the pause and next buttons, the next one hidden until the game ends.
	static DialogGamePanel BuildGamePanel(Transform coParent)
	{
		DialogGamePanel coPanel = Dialog<DialogGamePanel>("DialogGamePanel", coParent);
		Transform coRoot = coPanel.transform;
		coPanel._BtnNext = Inactive("BtnCollect", coRoot).AddComponent<TButton>();
		coPanel._BtnNext.gameObject.AddComponent<BoxCollider>();
		coPanel._BtnPause = Child("BtnPause", coRoot).AddComponent<TButton>();
		coPanel._IconBtnNext = Hidden(Child("IconBtnNext", coRoot));
		GameObject goCollect = Child("AnimBtnCollect", coRoot);
		goCollect.AddComponent<Animation>();
		coPanel._AnimBtnCollect = goCollect.AddComponent<AnimControl>();
		coPanel._CoinsMultiplierX2 = Child("CoinsMultiplierX2", coRoot);
		coPanel._RootCollectedStars = Child("CollectedStars", coRoot);
		coPanel._TextNumStarsCollected = Text("NumStarsCollected", coPanel._RootCollectedStars.transform);
		coPanel._CollectedStars = Text("Stars", coPanel._RootCollectedStars.transform);
		coPanel._StarCollectedPivot = coPanel._CollectedStars.transform;
		coPanel._PornoBar = Child("PornoBar", coRoot);
		coPanel._PornoLevel = Text("Level", coPanel._PornoBar.transform);
		coPanel._PornoPointsProgressBar = Child("Progress", coPanel._PornoBar.transform).AddComponent<IDT_MeshQuad>();
		coPanel._PornoPointsCompleted = coPanel._PornoBar.AddComponent<Animation>();
		coPanel._TimeBombBar = Child("TimeBombBar", coRoot);
		coPanel._TimeBombProgressBar = Child("Progress", coPanel._TimeBombBar.transform).AddComponent<IDT_MeshQuad>();
		coPanel._TimeBombCounter = Text("Counter", coPanel._TimeBombBar.transform);
		coPanel._LaserSlotActive = Quad("Slot", coRoot).material;
		coPanel._LaserSlotNotActive = coPanel._LaserSlotActive;
		coPanel._EnergyShieldSlotActive = coPanel._LaserSlotActive;
		coPanel._EnergyShieldSlotNotActive = coPanel._LaserSlotActive;
		coPanel._MegaBombSlotActive = coPanel._LaserSlotActive;
		coPanel._MegaBombSlotNotActive = coPanel._LaserSlotActive;
		coPanel._FadePause = Hidden(Child("FadePause", coRoot));
		coPanel._FadeFirerate = Hidden(Child("FadeFirerate", coRoot));
		coPanel._FireRateSlots = new DialogGamePanel.FirerateData[0];
		coPanel._PowerUpBtnsSet = new DialogGamePanel.PowerUpBtnsSet[] { PowerUpButtons("PowerUpsRight", coRoot), PowerUpButtons("PowerUpsLeft", coRoot) };
		coPanel._IconsRoot = Child("StatusIcons", coRoot);
		coPanel._StatusIconsFadeIn = Hidden(coPanel._IconsRoot);
		coPanel._StatusIcon70Stars = StatusIcon("70Stars", coPanel._IconsRoot.transform);
		coPanel._StatusIconPerfectStars = StatusIcon("PerfectStars", coPanel._IconsRoot.transform);
		coPanel._StatusIcon70Kills = StatusIcon("70Kills", coPanel._IconsRoot.transform);
		coPanel._StatusIconPerfectKills = StatusIcon("PerfectKills", coPanel._IconsRoot.transform);
		coPanel._StatusIconPerfectRescue = StatusIcon("PerfectRescue", coPanel._IconsRoot.transform);
		coPanel._StatusIconUntouch = StatusIcon("Untouch", coPanel._IconsRoot.transform);
		coPanel._RemoteIcons = Child("RemoteIcons", coRoot);
		coPanel._RemoteIconsFade = Hidden(coPanel._RemoteIcons);
		coPanel._RemoteIconLaser = Child("Laser", coPanel._RemoteIcons.transform);
		coPanel._RemoteIconMegaBomb = Child("MegaBomb", coPanel._RemoteIcons.transform);
		coPanel._RemoteIconEnergyShield = Child("EnergyShield", coPanel._RemoteIcons.transform);
		coPanel._Components = new TDialogComponent[] { coPanel._BtnNext, coPanel._BtnPause };
		coPanel.gameObject.SetActive(true);
		return coPanel;
	}

	// The power-ups' buttons beside the ship (laser, mega bomb, energy shield) with the ship's health.
	static DialogGamePanel.PowerUpBtnsSet PowerUpButtons(string strName, Transform coParent)
	{
		DialogGamePanel.PowerUpBtnsSet coSet = new DialogGamePanel.PowerUpBtnsSet();
		coSet._PowerUpBtnsRoot = Child(strName, coParent).transform;
		coSet._BtnLaser = PowerUpButton("BtnLaser", coSet._PowerUpBtnsRoot, out coSet._RendererBtnLaser, out coSet._RendererBtnLaserCircle, out coSet._FadeLaser);
		coSet._BtnMegaBomb = PowerUpButton("BtnMagaBomb", coSet._PowerUpBtnsRoot, out coSet._RendererBtnMegaBomb, out coSet._RendererBtnMegaBombCircle, out coSet._FadeMegaBomb);
		coSet._BtnEnergyShield = PowerUpButton("BtnEnergyShield", coSet._PowerUpBtnsRoot, out coSet._RendererBtnEnergyShield, out coSet._RendererBtnEnergyShieldCircle, out coSet._FadeEnergyShield);
		coSet._ShipInfo = Hidden(Child("ShipInfo", coSet._PowerUpBtnsRoot));
		coSet._ShipInfoHealthPercent = Text("HealthPercent", coSet._ShipInfo.transform);
		coSet._LaserSlots = new Renderer[0];
		coSet._EnergyShieldSlots = new Renderer[0];
		coSet._MegaBombSlots = new Renderer[0];
		return coSet;
	}

	static TButton PowerUpButton(string strName, Transform coParent, out Renderer coIcon, out Renderer coCircle, out DialogFadeInOut coFade)
	{
		GameObject go = Child(strName, coParent);
		coIcon = Quad("Icon", go.transform);
		coCircle = Quad("Circle", go.transform);
		coFade = Hidden(go);
		return go.AddComponent<TButton>();
	}

	static DialogGamePanel.StatusIcon StatusIcon(string strName, Transform coParent)
	{
		DialogGamePanel.StatusIcon coIcon = new DialogGamePanel.StatusIcon();
		coIcon._Root = Child(strName, coParent);
		coIcon._Failed = Child("Failed", coIcon._Root.transform);
		return coIcon;
	}

	// The equip dialog: the start button and the three power-ups (shield, laser, megabomb, 30/40/50 stars each), each with
	// its collider, on its mover, and the power-ups' demos.
	public static DialogEquipShip BuildEquipDialog(Transform coParent)
	{
		DialogEquipShip coDialog = Dialog<DialogEquipShip>("DialogEquipShip", coParent);
		Transform coRoot = coDialog.transform;
		coDialog.gameObject.AddComponent<AudioSource>();
		coDialog._ButtonsMover = Mover("Buttons", coRoot);
		GameObject goStart = Child("Btn_Start", coRoot);
		ButtonCollider(goStart);
		coDialog._BtnStart = goStart.AddComponent<BtnSelectEquipStart>();
		coDialog._BtnStart._Name = goStart.AddComponent<TextMesh>();
		Border(coDialog._BtnStart);
		coDialog._BtnStart._BtnConfirm = Child("Confirm", goStart.transform);
		coDialog._BtnBuyEnergyShield = PowerUp("Btn_EShield", coRoot);
		coDialog._BtnBuyLaser = PowerUp("Btn_Laser", coRoot);
		coDialog._BtnBuyMegaBomb = PowerUp("Btn_Mega_Bomb", coRoot);
		coDialog._Components = new TDialogComponent[] { coDialog._BtnStart, coDialog._BtnBuyEnergyShield, coDialog._BtnBuyLaser, coDialog._BtnBuyMegaBomb };

		GameObject goDemo = Inactive("Demo", coRoot);
		coDialog._EnergyShieldDemo = goDemo.AddComponent<DialogScaleInOut>();
		coDialog._LaserDemo = goDemo.AddComponent<BulletLaserDemo>();
		coDialog._LaserDemo.emitters = new ParticleSystem[0];
		goDemo.AddComponent<AudioSource>();
		coDialog._LaserDemo._SfxBeam = goDemo.AddComponent<SfxStage>();
		coDialog._LaserDemo._SfxSTurnOn = coDialog._LaserDemo._SfxBeam;
		goDemo.AddComponent<Animation>();
		coDialog._MegabombDemo = NewObject("MegabombDemo", true);
		coDialog._MegabombDemo.AddComponent<MegabombWaveDemo>().GrowthSpeed = 10.0f;
		coDialog._SfxStartStage = Inactive("SfxStartStage", null);
		coDialog._SfxMenuSelect = Inactive("SfxMenuSelect", null);
		coDialog.gameObject.SetActive(true);
		return coDialog;
	}

	// A power-up's button: its collider, slots, name, price with its star, "MAX", lock, the bar under it and the confirm hint.
	public static BtnBuyPowerUp PowerUp(string strName, Transform coParent)
	{
		GameObject go = Inactive(strName, coParent);
		ButtonCollider(go);
		BtnBuyPowerUp coBtn = go.AddComponent<BtnBuyPowerUp>();
		coBtn._PriceData = go.AddComponent<ShipEqipmentPrice>();
		coBtn._PriceData._InterpolateValues = false;
		coBtn._PriceData._LvlUpgradePrice = new int[] { 30, 40, 50 };
		coBtn._MaterialUpgradeSlotNotSelectedOn = go.AddComponent<MeshRenderer>().material;
		coBtn._MaterialUpgradeSlotNotSelectedOff = coBtn._MaterialUpgradeSlotNotSelectedOn;
		coBtn._MaterialUpgradeSlotSelectedOn = coBtn._MaterialUpgradeSlotNotSelectedOn;
		coBtn._MaterialUpgradeSlotSelectedOff = coBtn._MaterialUpgradeSlotNotSelectedOn;
		coBtn._ParentFadeInOut = Fade(go);
		coBtn._UpgradeSlots = new BtnBuyPowerUp.UpgradeSlot[3];
		for (int i = 0; i < coBtn._UpgradeSlots.Length; i++)
		{
			coBtn._UpgradeSlots[i] = new BtnBuyPowerUp.UpgradeSlot();
			coBtn._UpgradeSlots[i]._Root = Child("Slot" + i, go.transform);
			coBtn._UpgradeSlots[i]._Renderer = coBtn._UpgradeSlots[i]._Root.AddComponent<MeshRenderer>();
		}
		coBtn._Name = go.AddComponent<TextMesh>();
		coBtn._NameStatesColor = go.AddComponent<UpgradeStatesColor>();
		coBtn._Bgr = Quad("Bgr", go.transform);
		coBtn._BgrStatesColor = coBtn._NameStatesColor;
		coBtn._TextPrice = Text("Price", go.transform);
		Quad("Star", coBtn._TextPrice.transform);
		coBtn._TextPriceColor = coBtn._NameStatesColor;
		coBtn._TextMax = Child("Max", go.transform);
		coBtn._IconLocked = Child("Locked", go.transform);
		Border(coBtn);
		coBtn._BarSelectMover = Child("Bar", go.transform).AddComponent<DialogMoveFromTo>();
		coBtn._BtnConfirmRoot = Child("Confirm", go.transform);
		coBtn._AlignButtons = coBtn._BtnConfirmRoot.AddComponent<AlignConsoleButtons>();
		coBtn._AlignButtons._Items = new AlignConsoleButtons.TextMeshData[0];
		go.SetActive(true);
		return coBtn;
	}

	// The stage level's pause menu ("DialogQuitGame") with its option buttons and the exit's yes/no, and the stage's details.
	public static DialogPauseMenu BuildPauseMenu(Transform coParent)
	{
		DialogPauseMenu coPause = Dialog<DialogPauseMenu>("DialogQuitGame", coParent);
		Transform coRoot = coPause.transform;
		coPause._ButtonsMover = Mover("Buttons", coRoot);
		coPause._ButtonsMoverConfirm = Mover("Confirm", coRoot);
		Hidden(coPause._ButtonsMoverConfirm.gameObject);
		// a line for each mission: its description and its medal's icon, green once it is won
		coPause._ColorMissionCompleted = Color.green;
		coPause._ColorMissionNotCompleted = Color.white;
		coPause._MissionsDetails = new DialogPauseMenu.MissionData[4];
		for (int i = 0; i < coPause._MissionsDetails.Length; ++i)
		{
			coPause._MissionsDetails[i] = new DialogPauseMenu.MissionData();
			coPause._MissionsDetails[i]._Description = Text("Mission" + i, coRoot);
			coPause._MissionsDetails[i]._StatusIcon = Quad("Icon", coPause._MissionsDetails[i]._Description.transform);
		}
		coPause._DetailsStageName = Text("StageName", coRoot);
		coPause._DetailsDifficultyMultiplier = Text("DifficultyMultiplier", coRoot);
		coPause._DifficultyData_Default = Child("Default", coRoot);
		coPause._DifficultyData_Hard = Child("Hard", coRoot);
		coPause._DifficultyData_Insine = Child("Insane", coRoot);
		coPause._DifficultyData_Nightmare = Child("Nightmare", coRoot);
		coPause._HiScore = Text("HiScore", coRoot);
		string[] vNames = { "Btn_Pause_Sfx", "Btn_Pause_Music", "Btn_Pause_Exit", "Btn_Pause_No", "Btn_Pause_Yes" };
		coPause._Components = new TDialogComponent[vNames.Length];
		for (int a = 0; a < vNames.Length; ++a)
		{
			coPause._Components[a] = Button<BtnSelectOption>(vNames[a], (a < 3 ? coPause._ButtonsMover : coPause._ButtonsMoverConfirm).transform);
		}
		coPause.gameObject.SetActive(true);
		return coPause;
	}

	// The game over, shown when the in-game panel's Next is pressed: its dark background; once shown it opens the summary.
	public static DialogGameOver BuildGameOverDialog(Transform coParent)
	{
		DialogGameOver coDialog = Dialog<DialogGameOver>("DialogGameOver", coParent);
		coDialog._DialogInOut = Hidden(coDialog.gameObject);
		coDialog._FadeOutBgr = Inactive("FadeOutBgr", coDialog.transform);
		coDialog._Components = new TDialogComponent[0];
		coDialog.gameObject.SetActive(true);
		return coDialog;
	}

	// The stage's summary ("DialogSummaryStage"): the stage's number, the statistics that count up one after another,
	// each with its bonus when perfect, the multiplier and the total score with the new hi-score.
	public static DialogStageSummaryConsole BuildSummaryDialog(Transform coParent)
	{
		DialogStageSummaryConsole coDialog = Dialog<DialogStageSummaryConsole>("DialogSummaryStage", coParent);
		Transform coRoot = coDialog.transform;
		coDialog._SelectedStage = Text("SelectedStage", coRoot);
		StageSummaryStatAnimBaseScore coBase = Child("BaseScore", coRoot).AddComponent<StageSummaryStatAnimBaseScore>();
		coBase._TextBaseScore = Text("Score", coBase.transform);
		coDialog._StatAnimBaseScore = coBase;
		// no stage counts survivors, and the start's waves never lift the multiplier to its first level (no chain time):
		// the survivors, accuracy and speed only hide
		StageSummaryStatAnimSurvivors coSurvivors = Child("Survivors", coRoot).AddComponent<StageSummaryStatAnimSurvivors>();
		coSurvivors._FadePerfect = FadeMove(Child("Perfect", coSurvivors.transform));
		coDialog._StatAnimSurvivors = coSurvivors;
		// a stage finished without a hit: its ring fills, with its sound, and the bonus shows
		StageSummaryStatAnimUntouched coUntouched = Child("Untouched", coRoot).AddComponent<StageSummaryStatAnimUntouched>();
		coUntouched.gameObject.AddComponent<AudioSource>();
		coUntouched._Root = coUntouched.gameObject;
		coUntouched._RootProgressRingNotMax = Child("RingNotMax", coUntouched.transform);
		coUntouched._RootProgressRingMax = Child("RingMax", coUntouched.transform);
		coUntouched._RendererProgressRing = Quad("Ring", coUntouched.transform);
		coUntouched._RendererIcon = Quad("Icon", coUntouched.transform);
		coUntouched._FadePerfect = FadeMove(Child("Perfect", coUntouched.transform));
		coUntouched._TextPerfectExtraPoints = SoundText("ExtraPoints", coUntouched._FadePerfect.transform);
		coDialog._StatAnimUntouched = coUntouched;
		StageSummaryStatAnimAccuracy coAccuracy = Child("Accuracy", coRoot).AddComponent<StageSummaryStatAnimAccuracy>();
		coAccuracy._MoveIn = Child("MoveIn", coAccuracy.transform).AddComponent<DialogMoveFromTo>();
		coAccuracy._MoveIn._Anim = Curve();
		coAccuracy._FadePerfect = FadeMove(Child("Perfect", coAccuracy.transform));
		coDialog._StatAnimAccuracy = coAccuracy;
		StageSummaryStatAnimSpeed coSpeed = Child("Speed", coRoot).AddComponent<StageSummaryStatAnimSpeed>();
		coSpeed._MoveIn = Child("MoveIn", coSpeed.transform).AddComponent<DialogMoveFromTo>();
		coSpeed._MoveIn._Anim = Curve();
		coSpeed._FadePerfect = FadeMove(Child("Perfect", coSpeed.transform));
		coDialog._StatAnimSpeed = coSpeed;
		StageSummaryStatAnimDestruction coDestruction = Child("Destruction", coRoot).AddComponent<StageSummaryStatAnimDestruction>();
		coDestruction._TextPercent = SoundText("Percent", coDestruction.transform);
		coDestruction._RootProgressRingNotMax = Child("RingNotMax", coDestruction.transform);
		coDestruction._RootProgressRingMax = Child("RingMax", coDestruction.transform);
		coDestruction._RendererProgressRing = Quad("Ring", coDestruction.transform);
		coDestruction._RendererIcon = Quad("Icon", coDestruction.transform);
		coDestruction._FadePerfect = FadeMove(Child("Perfect", coDestruction.transform));
		coDestruction._TextPerfectExtraPoints = SoundText("ExtraPoints", coDestruction._FadePerfect.transform);
		coDialog._StatAnimDestruction = coDestruction;
		StageSummaryStatAnimStars coStars = Child("Stars", coRoot).AddComponent<StageSummaryStatAnimStars>();
		coStars._TextPercent = SoundText("Percent", coStars.transform);
		coStars._RootProgressRingNotMax = Child("RingNotMax", coStars.transform);
		coStars._RootProgressRingMax = Child("RingMax", coStars.transform);
		coStars._RendererProgressRing = Quad("Ring", coStars.transform);
		coStars._RendererIcon = Quad("Icon", coStars.transform);
		coStars._FadePerfect = FadeMove(Child("Perfect", coStars.transform));
		coStars._TextPerfectExtraPoints = SoundText("ExtraPoints", coStars._FadePerfect.transform);
		coDialog._StatAnimStars = coStars;
		// the difficulty's icon for each difficulty, and a medal for each mission (hidden until it is counted) with its
		// sound and the effect of a mission won in this stage
		StageSummaryStatAnimMultiplier coMultiplier = Child("Multiplier", coRoot).AddComponent<StageSummaryStatAnimMultiplier>();
		coMultiplier._IconDifficulty = Quad("Difficulty", coMultiplier.transform);
		coMultiplier._IconDifficulty.gameObject.AddComponent<AudioSource>();
		Material coIcon = coMultiplier._IconDifficulty.material;
		coMultiplier._DifficultyIcons = new Material[] { coIcon, coIcon, coIcon, coIcon };
		coMultiplier._MissionsCompletedIcon = new GameObject[4];
		for (int i = 0; i < coMultiplier._MissionsCompletedIcon.Length; ++i)
		{
			coMultiplier._MissionsCompletedIcon[i] = Inactive("Medal" + i, coMultiplier.transform);
			coMultiplier._MissionsCompletedIcon[i].AddComponent<MeshRenderer>();
			coMultiplier._MissionsCompletedIcon[i].AddComponent<AudioSource>();
		}
		GameObject goMedalFx = NewObject("FxMissionCompleted", true);
		goMedalFx.AddComponent<FxMissionCompleted>()._FadeInOut = Fade(goMedalFx);
		coMultiplier._FxMissionJustCompleted = goMedalFx;
		coMultiplier._TextMultiplier = Text("Multiplier", coMultiplier.transform);
		coDialog._StatAnimScoreMulti = coMultiplier;
		coDialog._TotalScore = Child("TotalScore", coRoot).AddComponent<StageSummaryStatAnimTotalScore>();
		coDialog._TotalScore._AnimCounter = Curve();
		coDialog._TotalScore._TextTotalScore = SoundText("Score", coDialog._TotalScore.transform);
		coDialog._TotalScore._TextNewHiScore = Text("NewHiScore", coDialog._TotalScore.transform);
		coDialog._TotalScore._FxNewHiScore = Inactive("FxNewHiScore", coDialog._TotalScore.transform);
		coDialog._TotalScore._AnimMultipier = coMultiplier;
		coDialog._Components = new TDialogComponent[0];
		coDialog.gameObject.SetActive(true);
		return coDialog;
	}

	// The friends' ranking after the summary ("DialogStageFriendsRank"): the friends' slots on its scroller, the status
	// line, the sign-in offer with the player's score, and Next (Btn_A), which goes back to the stage selector.
	public static DialogStageFriendsRank BuildFriendsRankDialog(Transform coParent)
	{
		DialogStageFriendsRank coDialog = Dialog<DialogStageFriendsRank>("DialogStageFriendsRank", coParent);
		Transform coRoot = coDialog.transform;
		coDialog._Scroll = Child("Scroll", coRoot).AddComponent<DialogCOScrollerOpt>();
		coDialog._Scroll._Slider = new DialogCOScrollerOpt.SliderData();
		coDialog._Scroll._Items = new Transform[0];
		coDialog._AllItems = coDialog._Scroll.transform;
		GUIFriend coSlot = FriendSlot(Inactive("Prefabs", coRoot).transform).GetComponent<GUIFriend>();
		coSlot._AvatarRenderer = Quad("Avatar", coSlot.transform);
		coDialog._FriendPrefab = coSlot.gameObject;
		coDialog._AnimTimeFocus = Curve();
		coDialog._Info = new DialogStageFriendsRank.StatusInfo();
		coDialog._Info._FadeInOut = Fade(Child("Info", coRoot));
		coDialog._Info._Info = coDialog._Info._FadeInOut.gameObject.AddComponent<TextMesh>();
		coDialog._DialogSocials = Fade(Child("Socials", coRoot));
		coDialog._DialogSocialsScore = Text("Score", coDialog._DialogSocials.transform);
		coDialog._BtnLogInToGPlus = Child("BtnLogIn", coRoot);
		GameObject goNext = Child("Btn_A", coRoot);
		goNext.AddComponent<BoxCollider>();
		coDialog._Components = new TDialogComponent[] { goNext.AddComponent<TButton>() };
		coDialog.gameObject.SetActive(true);
		return coDialog;
	}

	// The game's data: the difficulty levels and the stages' settings.
	public static GlobalGameData BuildGlobalGameData()
	{
		GlobalGameData coData = new GameObject("GlobalGameData").AddComponent<GlobalGameData>();
		coData.difficultyNormal = new DifficultyLevel();
		coData.difficultyHard = new DifficultyLevel();
		coData.difficultyInsane = new DifficultyLevel();
		coData.difficultyNightmare = new DifficultyLevel();
		return coData;
	}

	// The cards manager with the game's 24 cards (each of its class, with its bonus) and their icons, each card on every
	// stage with a chance on each difficulty; the icon that flies up when a card is collected and the card shown,
	// turning, when it is won.
	public static CardsManager BuildCardsManager()
	{
		GameObject go = Inactive("CardsManager", null);
		CardsManager coManager = go.AddComponent<CardsManager>();
		coManager._PrefabMovingCollectedCard = NewObject("MovingCollectedCard", true);
		coManager._PrefabShowingCollectedCard = NewObject("ShowingCollectedCard", true);
		CollectedCardIntro coIntro = coManager._PrefabShowingCollectedCard.AddComponent<CollectedCardIntro>();
		coIntro._Camera = ShipPart(coIntro.gameObject, "Camera", Vector3.zero, true).gameObject.AddComponent<Camera>();
		coIntro._MovingObject = ShipPart(coIntro.gameObject, "Moving", Vector3.zero, true);
		CollectedCardRotator coRotator = ShipPart(coIntro._MovingObject.gameObject, "Rotator", Vector3.zero, true).gameObject.AddComponent<CollectedCardRotator>();
		coRotator._RotatedObject = coRotator.transform;
		string[] vParts = { "Card", "Icon", "Number", "Label", "Trail" };
		GameObject[] vPartObjects = new GameObject[vParts.Length];
		for (int i = 0; i < vParts.Length; i++)
		{
			vPartObjects[i] = ShipPart(coRotator.gameObject, vParts[i], Vector3.zero, true).gameObject;
			vPartObjects[i].AddComponent<MeshRenderer>();
		}
		coRotator._Card = vPartObjects[0];
		coRotator._Icon = vPartObjects[1];
		coRotator._Number = vPartObjects[2].AddComponent<TextMesh>();
		coRotator._Label = vPartObjects[3].AddComponent<TextMesh>();
		coRotator._Label.font = new Font();
		coRotator._Label.gameObject.AddComponent<LocalizationTextMesh>();
		coRotator._Trails = new Renderer[] { vPartObjects[4].renderer };

		// each card's class by its number, as the manager reads them (cards 2, 3 and 7 to 9 have none of their own)
		System.Type[] vClasses =
		{
			typeof(CardExtraLuck), typeof(TCard), typeof(TCard), typeof(CardMissileExtraFrequency), typeof(CardShipExtraRescueSpeed),
			typeof(CardEShieldLucky), typeof(TCard), typeof(TCard), typeof(TCard), typeof(CardExtraFirerate), typeof(CardExtraFirerate),
			typeof(CardStarDoubler), typeof(CardMissileExtraForce), typeof(CardLaserExtraForce), typeof(CardMegabombExtraForce),
			typeof(CardEShieldExtraTime), typeof(CardShipExtraRescueRange), typeof(CardUpgradeLowerPrice), typeof(CardHealthRegenSpeed),
			typeof(CardExtraShield), typeof(CardExtraLaser), typeof(CardExtraMegabomb), typeof(CardShipExtraSpeed), typeof(CardShipExtraTexture)
		};
		coManager._CardIconss = new Sprite[24];
		coManager._AllCards = new TCard[24];
		for (int i = 0; i < 24; i++)
		{
			coManager._CardIconss[i] = new Sprite();
			TCard coCard = (TCard)Child("CCard" + (i + 1), go.transform).AddComponent(vClasses[i]);
			coCard._CardID = "CCard" + (i + 1);
			coCard._CardNumber = i + 1;
			coCard._IconID = i + 1;
			coCard._AvailableAtStage = new bool[GlobalGameData.TOTAL_NUM_STAGES];
			System.Array.Fill(coCard._AvailableAtStage, true);
			coCard._AvailableAtTournament = new bool[0];
			coCard._ProbNormal = 0.1f;
			coCard._ProbHard = 0.15f;
			coCard._ProbInsine = 0.2f;
			coCard._ProbNightmare = 0.25f;
			coManager._AllCards[i] = coCard;
		}
		go.SetActive(true);
		return coManager;
	}

	// A level's GUI camera and the dialog manager over it, which makes the level's dialogs from their prefabs, 10 units
	// in front of the camera, each a little in front of the ones before it, so that a click goes to the one on top.
	public static DialogManager BuildDialogManager(params TDialog[] vPrefabs)
	{
		GUICamera coGUICamera = BuildGUICamera();

		GameObject goManager = Inactive("DialogManager", null);
		DialogManager coManager = goManager.AddComponent<DialogManager>();
		coManager._Camera = coGUICamera._GUICamera;
		coManager._DialogLayer = DialogLayer;
		coManager._DefaultAudioSource = goManager.AddComponent<AudioSource>();
		coManager._DialogPrefab = new GameObject[vPrefabs.Length];
		for (int i = 0; i < vPrefabs.Length; ++i)
		{
			coManager._DialogPrefab[i] = vPrefabs[i].gameObject;
			vPrefabs[i].transform.position = new Vector3(0.0f, 0.0f, 10.0f - 0.1f * i);
		}
		goManager.SetActive(true);
		return coManager;
	}

	// A level's GUI camera, orthographic (the GUICamera gives its size), at the origin looking along +z.
	public static GUICamera BuildGUICamera()
	{
		GameObject goCamera = Inactive("GUICamera", null);
		GUICamera coGUICamera = goCamera.AddComponent<GUICamera>();
		coGUICamera._GUICamera = goCamera.AddComponent<Camera>();
		coGUICamera._GUICamera.orthographic = true;
		goCamera.SetActive(true);
		return coGUICamera;
	}

	// A dialog's root (inactive until its fields are set) on the dialogs' layer, with the background that takes its clicks.
	static T Dialog<T>(string strName, Transform coParent) where T : TDialog
	{
		GameObject go = Inactive(strName, coParent);
		go.layer = DialogLayer;
		go.AddComponent<BoxCollider>().size = new Vector3(100.0f, 100.0f, 0.1f);
		return go.AddComponent<T>();
	}

	public static TButtonsMover Mover(string strName, Transform coParent)
	{
		TButtonsMover coMover = Child(strName, coParent).AddComponent<TButtonsMover>();
		coMover._AnimMoveButton = Curve();
		return coMover;
	}

	// A menu button: its collider, name text, bordered background and the confirm hint beside it.
	public static T Button<T>(string strName, Transform coParent) where T : BtnSelectOption
	{
		GameObject goButton = Child(strName, coParent);
		ButtonCollider(goButton);
		T coButton = goButton.AddComponent<T>();
		coButton._Name = goButton.AddComponent<TextMesh>();
		Border(coButton);
		coButton._BtnConfirm = Child("Confirm", goButton.transform);
		return coButton;
	}

	// A button's collider: as wide as the button, not the selected one.
	static void ButtonCollider(GameObject go)
	{
		go.AddComponent<BoxCollider>().size = new Vector3(1.0f, 1.0f, 0.1f);
	}

	// A moving button's bordered background: as wide as the button, twice when it is selected.
	static void Border(MovingMenuButton coButton)
	{
		coButton._BorderGUI = Child("Border", coButton.transform).AddComponent<BorderedGUI>();
		coButton._WidthFrom = 1.0f;
		coButton._WidthTo = 2.0f;
	}

	// A dialog's back button.
	static TButton BackButton(Transform coParent)
	{
		GameObject go = Child("BtnBack", coParent);
		go.AddComponent<BoxCollider>();
		return go.AddComponent<TButton>();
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

	// A fade that starts hidden, until the game shows it.
	static DialogFadeInOut Hidden(GameObject go)
	{
		DialogFadeInOut coFade = Fade(go);
		coFade._HideOnAction = DialogInOut.EHideType.ON_START;
		return coFade;
	}

	// A fade that also moves, hidden until the game shows it.
	static DialogFadeMoveInOut FadeMove(GameObject go)
	{
		DialogFadeMoveInOut coFade = go.AddComponent<DialogFadeMoveInOut>();
		coFade._Animation = Curve();
		coFade._Renderers = new Renderer[0];
		coFade._TextRenderers = new TextMesh[0];
		coFade._SpriteRenderers = new SpriteRenderer[0];
		coFade._HideOnAction = DialogInOut.EHideType.ON_START;
		return coFade;
	}

	public static AnimationCurve Curve()
	{
		AnimationCurve coCurve = new AnimationCurve();
		coCurve.AddKey(0.0f, 0.0f);
		coCurve.AddKey(1.0f, 1.0f);
		return coCurve;
	}

	public static GameObject Inactive(string strName, Transform coParent)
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

	static TextMesh Text(string strName, Transform coParent)
	{
		return Child(strName, coParent).AddComponent<TextMesh>();
	}

	// A text with the sound that plays while it counts.
	static TextMesh SoundText(string strName, Transform coParent)
	{
		TextMesh coText = Text(strName, coParent);
		coText.gameObject.AddComponent<AudioSource>();
		return coText;
	}

	// A material of blank art, named for what it shows.
	static Material Blank(string strName)
	{
		Material coMaterial = new Material(Shader.Find("Unlit/Transparent"));
		coMaterial.name = strName;
		return coMaterial;
	}

	// A part drawn by a renderer (blank).
	static Renderer Quad(string strName, Transform coParent)
	{
		return Child(strName, coParent).AddComponent<MeshRenderer>();
	}
}
