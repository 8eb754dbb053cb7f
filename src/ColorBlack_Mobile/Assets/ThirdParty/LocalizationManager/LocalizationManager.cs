/*
 * Loads tables of ID-to-text pairs from text resources under Languages/, starting with the saved
 * language, and keeps the accepted instance across scene loads. The English table is read on the
 * first load and kept as the fallback, so GetText tries the selected table, then English, then
 * returns the ID itself. LoadLanguage saves the choice and raises EventNewLanguageLoaded so
 * listeners can refresh. Per-language fonts come from _LanguagesData, and texture texts come from
 * Resources with an English fallback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LocalizationManager : TSingleton<LocalizationManager>
{
	public enum ELanguageID
	{
		UNKNOWN = 0,
		ENGLISH,
		RUSSIAN,
		JAPANESE,
		KOREAN,
		CHINESE_SIMPLIFIED,
		VIETNAMESE,
		INDONESIAN,
	}

	// The font that a language needs (set in the scene; without one the text meshes take Arial).
	[Serializable]
	public class LanguageData
	{
		public ELanguageID _Language;
		public Font _Font;
	}

	private const string LANGUAGES_PATH = "Languages/";
	private const string PREF_SELECTED_LANGUAGE = "SelectedLanguage";

	public LanguageData[] _LanguagesData = new LanguageData[0];

	public static event Action<ELanguageID> EventNewLanguageLoaded;

	private ELanguageID m_eSelectedLanguage = ELanguageID.UNKNOWN;
	private Dictionary<string, string> m_vTexts = new Dictionary<string, string>();
	private Dictionary<string, string> m_vDefaultTexts = null;

	public ELanguageID SelectedLanguage
	{
		get
		{
			return m_eSelectedLanguage;
		}
	}

	// The Asian fonts are big bitmaps that are drawn filtered; the others keep their pixels.
	public static bool FilterFonts
	{
		get
		{
			// Reads the singleton, so it must exist before this property is used.
			switch (singleton.m_eSelectedLanguage)
			{
				case ELanguageID.JAPANESE:
				case ELanguageID.KOREAN:
				case ELanguageID.CHINESE_SIMPLIFIED:
				case ELanguageID.VIETNAMESE:
					return true;
			}

			return false;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		// A duplicate instance stops here and neither persists nor loads texts.
		if (this != singleton)
		{
			return;
		}

		DontDestroyOnLoad(gameObject);

		// With no saved choice English is loaded; the stored int is cast back, and LoadLanguage
		// checks it.
		LoadLanguage((ELanguageID)PlayerPrefsWrapper.GetInt(PREF_SELECTED_LANGUAGE, (int)ELanguageID.ENGLISH));
	}

	public void LoadLanguage(ELanguageID eLanguage)
	{
		// A saved value that is no longer a member, such as 99, or UNKNOWN, falls back to English.
		if (eLanguage == ELanguageID.UNKNOWN || !Enum.IsDefined(typeof(ELanguageID), eLanguage))
		{
			eLanguage = ELanguageID.ENGLISH;
		}

		// English is read only once and then stays as the fallback for every later language.
		if (m_vDefaultTexts == null)
		{
			m_vDefaultTexts = ReadTexts(ELanguageID.ENGLISH);
		}

		// For English both fields point to the same dictionary, so the fallback lookup in GetText
		// finds the same texts.
		m_vTexts = (eLanguage == ELanguageID.ENGLISH) ? m_vDefaultTexts : ReadTexts(eLanguage);
		m_eSelectedLanguage = eLanguage;

		// Saving here makes the next start load this language in Awake.
		PlayerPrefsWrapper.SetInt(PREF_SELECTED_LANGUAGE, (int)m_eSelectedLanguage);

		if (EventNewLanguageLoaded != null)
		{
			EventNewLanguageLoaded(m_eSelectedLanguage);
		}
	}

	public string GetText(string strID)
	{
		if (string.IsNullOrEmpty(strID))
		{
			return string.Empty;
		}

		string strText;

		if (m_vTexts.TryGetValue(strID, out strText))
		{
			return strText;
		}

		// A key missing from the selected language shows the English text.
		if (m_vDefaultTexts != null && m_vDefaultTexts.TryGetValue(strID, out strText))
		{
			return strText;
		}

		Debug.LogWarning("LocalizationManager: no text for " + strID);
		// Returning the ID itself makes a missing text visible on screen.
		return strID;
	}

	public LanguageData GetFontData(ELanguageID eLanguage)
	{
		for (int a = 0; a < _LanguagesData.Length; ++a)
		{
			if (_LanguagesData[a] != null && _LanguagesData[a]._Language == eLanguage)
			{
				return _LanguagesData[a];
			}
		}

		// With no entry for the language the result has a null _Font, never null itself.
		LanguageData coData = new LanguageData();
		coData._Language = eLanguage;
		return coData;
	}

	// A texture with text drawn on it: "Languages/<Language>/<id>", English when the language has none.
	public Texture GetTextureText(string strID)
	{
		Texture coTexture = Resources.Load<Texture>(LANGUAGES_PATH + GetLanguageName(m_eSelectedLanguage) + "/" + strID);

		// An English miss is not tried twice.
		if (coTexture == null && m_eSelectedLanguage != ELanguageID.ENGLISH)
		{
			coTexture = Resources.Load<Texture>(LANGUAGES_PATH + GetLanguageName(ELanguageID.ENGLISH) + "/" + strID);
		}

		return coTexture;
	}

	private static string GetLanguageName(ELanguageID eLanguage)
	{
		switch (eLanguage)
		{
			case ELanguageID.RUSSIAN:				return "Russian";
			case ELanguageID.JAPANESE:				return "Japanese";
			case ELanguageID.KOREAN:				return "Korean";
			case ELanguageID.CHINESE_SIMPLIFIED:	return "ChineseSimplified";
			case ELanguageID.VIETNAMESE:			return "Vietnamese";
			case ELanguageID.INDONESIAN:			return "Indonesian";
		}

		// UNKNOWN and any value with no case map to the English resources.
		return "English";
	}

	// "ID=text" lines; empty lines and lines starting with '#' are skipped; "\n" is a new line.
	private static Dictionary<string, string> ReadTexts(ELanguageID eLanguage)
	{
		Dictionary<string, string> vTexts = new Dictionary<string, string>();
		TextAsset coAsset = Resources.Load<TextAsset>(LANGUAGES_PATH + GetLanguageName(eLanguage));

		if (coAsset == null || string.IsNullOrEmpty(coAsset.text))
		{
			Debug.LogWarning("LocalizationManager: no texts for " + eLanguage);
			return vTexts;
		}

		string[] vLines = coAsset.text.Split('\n');

		for (int a = 0; a < vLines.Length; ++a)
		{
			// Removing '\r' lets files with Windows line ends parse the same.
			string strLine = vLines[a].TrimEnd('\r');

			if (strLine.Length == 0 || strLine[0] == '#')
			{
				continue;
			}

			int nSeparator = strLine.IndexOf('=');

			// Skips lines with no '=' and lines whose ID would be empty, such as "=text".
			if (nSeparator <= 0)
			{
				continue;
			}

			// Only the ID is trimmed: "TITLE = Hi" gives the ID "TITLE" and the text " Hi" with
			// its space; a later line with the same ID replaces the earlier one.
			string strID = strLine.Substring(0, nSeparator).Trim();
			vTexts[strID] = strLine.Substring(nSeparator + 1).Replace("\\n", "\n");
		}

		return vTexts;
	}
}
