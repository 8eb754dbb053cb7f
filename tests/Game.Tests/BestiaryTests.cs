using System.Linq;
using UnityEngine;
using Xunit;

// J27: the bestiary shows a collected card and flips it to its back; cards not collected stay face up and locked.
public class BestiaryTests
{
	public BestiaryTests()
	{
		Engine.Reset();
		SaveGame.ResetSave();
	}

	// A part of the card: a scene object, or a part of the card's prefab (an asset out of the scene).
	private static GameObject Part(string strName, Transform coParent, bool bPrefab)
	{
		GameObject go = bPrefab ? Resources.Load<GameObject>("G5b/BestiaryPart" + strName) : new GameObject(strName);
		go.transform.parent = coParent;
		return go;
	}

	// A card's button in the bestiary's row of buttons: its number and bordered background.
	private static BtnSelectCard MakeButton(GameObject go)
	{
		BtnSelectCard coButton = go.AddComponent<BtnSelectCard>();
		coButton._Name = go.AddComponent<TextMesh>();
		coButton._BorderGUI = Levels.Child("Border", go.transform).AddComponent<BorderedGUI>();
		coButton._WidthFrom = 1.0f;
		coButton._WidthTo = 2.0f;
		return coButton;
	}

	// A bestiary card with its parts (blank art), face up.
	private static BestiaryCard MakeCard(bool bPrefab)
	{
		GameObject go = bPrefab ? Resources.Load<GameObject>("G5b/BestiaryCard") : new GameObject("BestiaryCard");
		go.SetActive(false);
		BestiaryCard coCard = go.AddComponent<BestiaryCard>();
		coCard._Root = Part("Root", go.transform, bPrefab);
		coCard._Number = Part("Number", go.transform, bPrefab).AddComponent<TextMesh>();
		coCard._Label = Part("Label", go.transform, bPrefab).AddComponent<TextMesh>();
		coCard._Label.font = new Font();
		coCard._Label.gameObject.AddComponent<LocalizationTextMesh>();
		coCard._CardID = Part("CardID", go.transform, bPrefab).AddComponent<TextMesh>();
		coCard._Rewers = Part("Rewers", go.transform, bPrefab);
		coCard._Rewers.SetActive(false);
		coCard._EmptyCard = Part("Empty", go.transform, bPrefab).AddComponent<SpriteRenderer>();
		coCard._Background = Part("Background", go.transform, bPrefab).AddComponent<SpriteRenderer>();
		coCard._Card = Part("Card", go.transform, bPrefab).AddComponent<SpriteRenderer>();
		coCard._CardRewers = Part("CardRewers", go.transform, bPrefab).AddComponent<SpriteRenderer>();
		coCard._Icon = Part("Icon", go.transform, bPrefab).AddComponent<SpriteRenderer>();
		coCard._Trails = new Renderer[] { Part("Trail", go.transform, bPrefab).AddComponent<MeshRenderer>() };
		go.SetActive(true);
		return coCard;
	}

	// J27
	[Fact]
	public void ACollectedCardFlipsToItsBack()
	{
		new GameObject("Localization").AddComponent<LocalizationManager>();
		CardsManager coManager = HangarTests.MakeCardsManager(1);
		coManager._AllCards[0]._IconID = 1;
		coManager._CardIconss = new Sprite[1];

		BestiaryCard coCard = MakeCard(false);

		Transform coCamera = new GameObject("Camera").transform;
		coCamera.position = new Vector3(0.0f, 0.0f, -10.0f);
		coCard.SetCard(coManager.GetCollectedCards(18), false, 18, coCamera);
		Assert.Equal("18", coCard._CardID.text);
		Assert.False(coCard.IsRewersVisible);

		Assert.True(coCard.Flip());
		Assert.False(coCard.Flip());
		Engine.Run(1.0f, 0.05f);

		Assert.True(coCard.IsRewersVisible);
		Assert.True(coCard.Flip());
	}

	// The bestiary lays out its 22 cards: only the collected ones get a button; "flip all" (Enter on "all")
	// turns only the collected cards; a card's button shows the row of collected cards, without the others.
	[Fact]
	public void OnlyCollectedCardsGetAButtonFlipAndShowInTheRow()
	{
		new GameObject("Localization").AddComponent<LocalizationManager>();
		PlayerPrefsWrapper.SetIntSecure("CCard3", 1);
		PlayerPrefsWrapper.SetIntSecure("CCard5", 2);
		CardsManager coCards = ShipBuilder.MakeCardsManager();
		coCards._CardIconss = new Sprite[1];
		foreach (TCard coCard in coCards._AllCards)
		{
			coCard._IconID = 1;
		}
		DialogManager coManager = ConsoleDialogBuilder.MakeManager();
		coManager._Camera3D = new GameObject("Camera3D").AddComponent<Camera>();
		coManager._Camera3D.transform.position = new Vector3(0.0f, 0.0f, -10.0f);

		GameObject go = new GameObject("DialogBestiary");
		go.SetActive(false);
		DialogBestiary coDialog = go.AddComponent<DialogBestiary>();
		coDialog._ButtonsMover = Levels.Mover("Buttons", go.transform);
		coDialog._CardsGridPivot = Levels.Child("Grid", go.transform);
		coDialog._CardsCollectedPivot = Levels.Child("Collected", go.transform);
		coDialog._CardsCollectedMask = Levels.Child("Mask", go.transform);
		coDialog._FaderPlane = Levels.Child("Fader", go.transform).AddComponent<MeshRenderer>();
		coDialog._VignetteMask = Levels.Child("Vignette", go.transform).AddComponent<MeshRenderer>();
		coDialog._CardsOrder = Enumerable.Range(1, 22).ToArray();
		coDialog._CardPrefab = MakeCard(true).gameObject;
		coDialog._ButtonCardPrefab = MakeButton(Resources.Load<GameObject>("G5b/BestiaryButton")).gameObject;
		coDialog._Components = new TDialogComponent[] { MakeButton(Levels.Child("Btn_Card_All", go.transform)) };
		go.SetActive(true);
		coManager.AddDialog(coDialog);
		Engine.Step(0.05f);
		coManager.ShowDialog("DialogBestiary");
		Engine.Run(0.5f, 0.05f);

		Assert.Equal(3, Object.FindObjectsOfType<BtnSelectCard>().Length);
		BestiaryCard[] vCards = Enumerable.Range(1, 22).Select(n => coDialog._CardsGridPivot.transform.Find("CCard" + n).GetComponent<BestiaryCard>()).ToArray();

		ConsoleDialogBuilder.PressKey(KeyCode.Return);
		Engine.Run(1.5f, 0.05f);
		Assert.Equal(new[] { 3, 5 }, Enumerable.Range(1, 22).Where(n => vCards[n - 1].IsRewersVisible));
		Assert.False(vCards[3].Flip());		// CCard4, not collected

		ConsoleDialogBuilder.PushAxis("<Keyboard> Horizontal", 1.0f);
		Engine.Run(0.5f, 0.05f);
		Assert.Equal(new[] { 3, 5 }, Enumerable.Range(1, 22).Where(n => vCards[n - 1].gameObject.activeSelf));
	}
}
