using UnityEngine;
using Xunit;

// J18: the in-game panels' rules: the ship's health panel and the power-up info.
public class GamePanelTests
{
	public GamePanelTests()
	{
		TestRun.Reset();
		SaveGame.ResetSave();
		GameSettings.SelectedStage = 1;
	}

	// The panel beside the ship as the ship's prefab holds it (blank art).
	private static ShipPanel MakeShipPanel(Player coShip)
	{
		GameObject go = new GameObject("ShipPanel");
		// Inactive until every field is set, so the panel's Awake runs with all of them in place.
		go.SetActive(false);
		ShipPanel coPanel = go.AddComponent<ShipPanel>();
		coPanel._Player = coShip;
		coPanel._FadeInOut = Levels.Fade(Levels.Child("Fade", go.transform));
		coPanel._TextHealthPercent = Levels.Child("Text", go.transform).AddComponent<TextMesh>();
		GameObject goLine = Levels.Child("Line", go.transform);
		goLine.AddComponent<MeshFilter>();
		coPanel._LineToShip = goLine.AddComponent<GUILineRenderer>();
		coPanel._ColorHealthWarning = Color.red;
		coPanel._AnimHealthWarning = go.AddComponent<Animation>();
		coPanel._RendererTextHealth = coPanel._TextHealthPercent.renderer;
		coPanel._RendererIconHealth = Levels.Child("Icon", go.transform).AddComponent<MeshRenderer>();
		coPanel._SfxHealthLow = new GameObject("SfxHealthLow");
		coPanel._SfxHealthLowLoop = go.AddComponent<AudioSource>();
		coPanel._SfxHealthLowLoop.clip = new AudioClip();
		go.SetActive(true);
		return coPanel;
	}

	// A hit shows the ship's health: a healthy ship's panel hides again after its active time, one at half its
	// health or less stays up, and at a quarter or less it warns (colour, the low-health loop). Below 99% the
	// percent is rounded up, above it down: a hit ship never shows 100%.
	[Fact]
	public void TheShipPanelHidesWhileHealthyAndStaysAndWarnsWhenLow()
	{
		Levels.BuildStage();
		Player coShip = Levels.BuildShip<Player>(Levels.BuildGameCamera(), Levels.BuildBulletPrefab(), 1.0f);
		GameObject goSfx = new GameObject("SfxManager");
		goSfx.SetActive(false);
		goSfx.AddComponent<SfxManager>()._SfxPrefabs = new SfxManager.SfxData[0];
		goSfx.SetActive(true);
		ShipPanel coPanel = MakeShipPanel(coShip);
		// The text's colour before any warning, checked again once the shield is full.
		Color vTextColor = coPanel._TextHealthPercent.color;
		StageBuilder.SendShipIn();
		Engine.Run(3.0f, 0.05f);
		Assert.True(coShip.IsFlying);
		float fMax = coShip.CurrentMaxShield;

		// Half a percent of damage leaves 99.5%. That is above 99%, so it rounds down to "99%" and
		// never shows 100%.
		coShip.TakeDamage(fMax * 0.005f, coShip.Position);
		Assert.True(coPanel.Visible);
		Assert.Equal("99%", coPanel._TextHealthPercent.text);
		Engine.Run(2.5f, 0.05f);
		Assert.False(coPanel.Visible);

		// This leaves the shield 0.01 under 40% of the maximum, which rounds up to "40%". At half
		// or less the panel stays up.
		coShip.TakeDamage(coShip.Shield - fMax * 0.4f + 0.01f, coShip.Position);
		Assert.Equal("40%", coPanel._TextHealthPercent.text);
		Engine.Run(2.5f, 0.05f);
		Assert.True(coPanel.Visible);
		Assert.False(coPanel._SfxHealthLowLoop.isPlaying);

		// The shield is just under 20%, rounded up to "20%". That is a quarter or less, so the
		// text turns the warning colour and the low-health loop plays.
		coShip.TakeDamage(coShip.Shield - fMax * 0.2f + 0.01f, coShip.Position);
		Assert.Equal("20%", coPanel._TextHealthPercent.text);
		Assert.Equal(Color.red, coPanel._TextHealthPercent.color);
		Assert.True(coPanel._SfxHealthLowLoop.isPlaying);
		Engine.Run(2.5f, 0.05f);
		Assert.True(coPanel.Visible);

		// a shield picked up lifts the warning
		coShip.Shield = fMax;
		Assert.Equal("100%", coPanel._TextHealthPercent.text);
		Assert.Equal(vTextColor, coPanel._TextHealthPercent.color);
		Assert.False(coPanel._SfxHealthLowLoop.isPlaying);
	}
}
