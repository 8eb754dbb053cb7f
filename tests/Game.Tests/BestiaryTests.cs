using System.Linq;
using UnityEngine;
using Xunit;

// J27: the bestiary shows a collected card and flips it to its back; cards not collected stay face up and locked.
public class BestiaryTests
{
	public BestiaryTests()
	{
		TestRun.Reset();
		SaveGame.ResetSave();
	}

	// J27
	[Fact]
	public void ACollectedCardFlipsToItsBack()
	{
		new GameObject("Localization").AddComponent<LocalizationManager>();
		// One copy of card 18 counts as collected; the card below is set with that collection.
		PlayerPrefsWrapper.SetIntSecure("CCard18", 1);
		CardsManager coManager = Levels.BuildCardsManager();

		BestiaryCard coCard = Levels.BuildBestiaryCard(null);

		Transform coCamera = new GameObject("Camera").transform;
		coCamera.position = new Vector3(0.0f, 0.0f, -10.0f);
		coCard.SetCard(coManager.GetCollectedCards(18), false, 18, coCamera);
		Assert.Equal("18", coCard._CardID.text);
		Assert.False(coCard.IsRewersVisible);

		// Flip is true when a turn starts and false while one is still turning.
		Assert.True(coCard.Flip());
		Assert.False(coCard.Flip());
		// One second in 0.05 s steps lets the turn end, after which a flip is accepted again.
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
		// Two copies still make one collected card, so CCard3 and CCard5 are the collected ones.
		PlayerPrefsWrapper.SetIntSecure("CCard5", 2);
		Levels.BuildCardsManager();
		DialogManager coManager = ConsoleDialogBuilder.MakeManager();
		coManager._Camera3D = new GameObject("Camera3D").AddComponent<Camera>();
		coManager._Camera3D.transform.position = new Vector3(0.0f, 0.0f, -10.0f);

		DialogBestiary coDialog = Levels.BuildBestiaryDialog(null);
		coManager.AddDialog(coDialog);
		Engine.Step(0.05f);
		coManager.ShowDialog("DialogBestiary");
		Engine.Run(0.5f, 0.05f);

		Assert.Equal(3, Object.FindObjectsOfType<BtnSelectCard>().Length);
		BestiaryCard[] vCards = Enumerable.Range(1, 22).Select(n => coDialog._CardsGridPivot.transform.Find("CCard" + n).GetComponent<BestiaryCard>()).ToArray();

		ConsoleDialogBuilder.PressKey(KeyCode.Return);
		Engine.Run(1.5f, 0.05f);
		// vCards is zero-based: card n is vCards[n - 1].
		Assert.Equal(new[] { 3, 5 }, Enumerable.Range(1, 22).Where(n => vCards[n - 1].IsRewersVisible));
		Assert.False(vCards[3].Flip());		// CCard4, not collected

		ConsoleDialogBuilder.PushAxis("<Keyboard> Horizontal", 1.0f);
		Engine.Run(0.5f, 0.05f);
		Assert.Equal(new[] { 3, 5 }, Enumerable.Range(1, 22).Where(n => vCards[n - 1].gameObject.activeSelf));
	}
}
