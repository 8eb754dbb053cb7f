using System.IO;
using UnityEngine;
using Xunit;

// Languages (J05): LocalizationManager loads the texts that ship under src/**/Resources/Languages,
// and the text meshes follow a language change.
public class LocalizationTests
{
	public LocalizationTests()
	{
		Engine.Reset();
		Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "g4-localization-tests-" + System.Guid.NewGuid().ToString("N"));
	}

	private static LocalizationManager CreateManager()
	{
		return new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
	}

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

		coMesh.text = string.Empty;
		coManager.LoadLanguage(LocalizationManager.ELanguageID.RUSSIAN);

		Assert.Equal(LocalizationManager.ELanguageID.RUSSIAN, coManager.SelectedLanguage);
		Assert.Equal("Stage", coMesh.text);
		Assert.Same(coRussian._Font, coMesh.font);
		Assert.Equal((int)LocalizationManager.ELanguageID.RUSSIAN, PlayerPrefs.GetInt("SelectedLanguage", 0));
	}

	[Fact]
	public void EveryIdThatTheCodeNamesHasAnEnglishText()
	{
		LocalizationManager coManager = CreateManager();

		string[] vIDs =
		{
			"ID_CONSOLE_AP1", "ID_CONSOLE_AP2", "ID_CONSOLE_TUTORIAL_SELECT", "ID_ERROR_PROMPT",
			"ID_GM_001", "ID_GM_017", "ID_GM_019", "ID_GM_028", "ID_GM_050", "ID_GM_056", "ID_GM_058",
			"ID_HINT_13", "ID_INVITE_EMAIL_BODY", "ID_INVITE_EMAIL_TITLE", "ID_M_008", "ID_M_026", "ID_M_028",
			"ID_M_058", "ID_M_059", "ID_M_071", "ID_M_072", "ID_M_073", "ID_M_074", "ID_M_076", "ID_M_077",
			"ID_M_078", "ID_M_082", "ID_M_083", "ID_M_088", "ID_M_090", "ID_M_093", "ID_NOT_LOGGED",
			"ID_PUSH_SCORE", "ID_PUSH_WRECK", "ID_RESTART_OK", "ID_STATS_DEATHS_STAGE", "ID_STATS_HUMAN_RESCUED",
			"ID_STATS_STARSPERHOUR", "ID_STATS_STARS_COLLECTED", "ID_STATS_UNITSPERHOUR", "ID_STATS_UNITS_DESTROYED",
			"ID_TESTPLAYER", "ID_TUTORIAL_HANGAR_POPUP",
		};

		foreach (string strID in vIDs)
		{
			string strText = coManager.GetText(strID);
			Assert.False(string.IsNullOrEmpty(strText) || strText == strID, strID);
		}

		// Texts that the code fills in keep their place holder; "\n" in the file is a new line.
		Assert.Equal("Collect 5 medals to fly this stage", string.Format(coManager.GetText("ID_M_028"), 5));
		Assert.Contains("\n", coManager.GetText("ID_GM_017"));
	}

	[Fact]
	public void UnknownIdIsShownAsItselfAndEmptyIdAsNothing()
	{
		LocalizationManager coManager = CreateManager();

		Assert.Equal("ID_NOT_THERE", coManager.GetText("ID_NOT_THERE"));
		Assert.Equal(string.Empty, coManager.GetText(string.Empty));
		Assert.Equal(string.Empty, coManager.GetText(null));
	}

	[Fact]
	public void SavedLanguageIsLoadedOnStartAndUnknownFallsBackToEnglish()
	{
		PlayerPrefs.SetInt("SelectedLanguage", (int)LocalizationManager.ELanguageID.KOREAN);
		LocalizationManager coManager = CreateManager();

		Assert.Equal(LocalizationManager.ELanguageID.KOREAN, coManager.SelectedLanguage);
		Assert.True(LocalizationManager.FilterFonts);
		Assert.Equal("Stage", coManager.GetText("ID_M_026"));

		LocalizationManager.ELanguageID eLoaded = LocalizationManager.ELanguageID.UNKNOWN;
		System.Action<LocalizationManager.ELanguageID> evLoaded = (eLanguage) => eLoaded = eLanguage;
		LocalizationManager.EventNewLanguageLoaded += evLoaded;

		try
		{
			coManager.LoadLanguage(LocalizationManager.ELanguageID.UNKNOWN);
			Assert.Equal(LocalizationManager.ELanguageID.ENGLISH, eLoaded);
			Assert.False(LocalizationManager.FilterFonts);
		}
		finally
		{
			LocalizationManager.EventNewLanguageLoaded -= evLoaded;
		}
	}
}
