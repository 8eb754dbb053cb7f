using UnityEngine;
using Xunit;

// J27: the bestiary shows a collected card and flips it to its back.
public class BestiaryTests
{
	public BestiaryTests()
	{
		Engine.Reset();
		SaveGame.ResetSave();
	}

	private static TextMesh MakeText(string strName)
	{
		return new GameObject(strName).AddComponent<TextMesh>();
	}

	private static SpriteRenderer MakeSprite(string strName)
	{
		return new GameObject(strName).AddComponent<SpriteRenderer>();
	}

	// J27
	[Fact]
	public void ACollectedCardFlipsToItsBack()
	{
		new GameObject("Localization").AddComponent<LocalizationManager>();
		CardsManager coManager = HangarTests.MakeCardsManager(1);
		coManager._AllCards[0]._IconID = 1;
		coManager._CardIconss = new Sprite[1];

		GameObject go = new GameObject("BestiaryCard");
		go.SetActive(false);
		BestiaryCard coCard = go.AddComponent<BestiaryCard>();
		coCard._Root = new GameObject("Root");
		coCard._Root.transform.parent = go.transform;
		coCard._Number = MakeText("Number");
		coCard._Label = MakeText("Label");
		coCard._Label.gameObject.AddComponent<LocalizationTextMesh>();
		coCard._CardID = MakeText("CardID");
		coCard._Rewers = new GameObject("Rewers");
		coCard._Rewers.SetActive(false);
		coCard._EmptyCard = MakeSprite("Empty");
		coCard._Background = MakeSprite("Background");
		coCard._Card = MakeSprite("Card");
		coCard._CardRewers = MakeSprite("CardRewers");
		coCard._Icon = MakeSprite("Icon");
		coCard._Trails = new Renderer[0];
		go.SetActive(true);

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
}
