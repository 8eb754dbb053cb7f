using System.IO;
using UnityEngine;
using Xunit;

// Languages (J05): LocalizationManager loads the texts that ship under src/**/Resources/Languages,
// and the text meshes follow a language change.
public class LocalizationTests
{
	public LocalizationTests()
	{
		TestRun.Reset();
		// Each run gets its own data folder, so no language saved by another test is read back.
		Engine.PersistentDataPath = Path.Combine(TestRun.Folder, "g4-localization-tests-" + System.Guid.NewGuid().ToString("N"));
	}

	private static LocalizationManager CreateManager()
	{
		return new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
	}

	// J05
	[Fact]
	public void J05_TextMeshShowsItsTextAndRereadsItOnLanguageChange()
	{
		LocalizationManager coManager = CreateManager();

		// The scene gives the Cyrillic font; a font asset's material carries the font's texture.
		LocalizationManager.LanguageData coRussian = new LocalizationManager.LanguageData();
		coRussian._Language = LocalizationManager.ELanguageID.RUSSIAN;
		coRussian._Font = new Font();
		coRussian._Font.material.mainTexture = new Texture2D(1, 1);
		coManager._LanguagesData = new LocalizationManager.LanguageData[] { coRussian };

		GameObject goText = new GameObject("StageLabel");
		goText.SetActive(false);
		TextMesh coMesh = goText.AddComponent<TextMesh>();
		coMesh.font = new Font();
		coMesh.font.material.mainTexture = new Texture2D(1, 1);
		LocalizationTextMesh coText = goText.AddComponent<LocalizationTextMesh>();
		coText._TextMesh = coMesh;
		coText._TextID = "ID_M_026";
		goText.SetActive(true);
		Engine.Step(0.02f);

		Assert.Equal(LocalizationManager.ELanguageID.ENGLISH, coManager.SelectedLanguage);
		Assert.Equal("Stage", coMesh.text);

		// Cleared, so the next assert shows the language change wrote the text again.
		coMesh.text = string.Empty;
		coManager.LoadLanguage(LocalizationManager.ELanguageID.RUSSIAN);

		Assert.Equal(LocalizationManager.ELanguageID.RUSSIAN, coManager.SelectedLanguage);
		Assert.Equal("Stage", coMesh.text);
		Assert.Same(coRussian._Font, coMesh.font);
		// The choice is saved as the language's int value.
		Assert.Equal((int)LocalizationManager.ELanguageID.RUSSIAN, PlayerPrefs.GetInt("SelectedLanguage", 0));

		// A language the game does not know falls back to English.
		coManager.LoadLanguage(LocalizationManager.ELanguageID.UNKNOWN);
		Assert.Equal(LocalizationManager.ELanguageID.ENGLISH, coManager.SelectedLanguage);
	}

	// The file's "\n" is a new line and a place holder stays for the code to fill in; an unknown id is shown
	// as itself, an empty one as nothing.
	[Fact]
	public void TextsAreReadFromTheFileAndUnknownIdIsShownAsItself()
	{
		LocalizationManager coManager = CreateManager();

		Assert.Contains("\n", coManager.GetText("ID_GM_017"));
		Assert.Equal("Collect 5 medals to fly this stage", string.Format(coManager.GetText("ID_M_028"), 5));
		Assert.Equal("ID_NOT_THERE", coManager.GetText("ID_NOT_THERE"));
		Assert.Equal(string.Empty, coManager.GetText(string.Empty));
		Assert.Equal(string.Empty, coManager.GetText(null));
	}
}
