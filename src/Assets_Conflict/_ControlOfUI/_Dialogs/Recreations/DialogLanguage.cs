/*
 * Language picker that tints each entry's text with _TextSelected or _TextNotSelected. Start reads
 * the current language from LocalizationManager and hides the dialog, and each later show tints
 * the remembered language. Any button press un-tints the old choice, then loads and tints the
 * language whose _Button name matches the pressed component. It then fades the screen and opens
 * DialogOptions once the fade has covered it.
 */
using System;
using UnityEngine;

public class DialogLanguage : TDialog
{
	public Color _TextSelected;

	public Color _TextNotSelected;

	public DialogLanguage.LanguageData[] _Languages;

	private LocalizationManager.ELanguageID m_eSelectedLanguage = LocalizationManager.ELanguageID.ENGLISH;

	public DialogLanguage()
	{
	}

	public override bool Visible
	{
		get
		{
			return base.Visible;
		}
		set
		{
			base.Visible = value;
			if (value)
			{
				SelectLanguage(m_eSelectedLanguage);
			}
		}
	}

	public override void Awake()
	{
		base.Awake();
		for (int i = 0; i < _Languages.Length; i++)
		{
			_Languages[i]._Button.color = _TextNotSelected;
		}
	}

	protected override void Start()
	{
		base.Start();
		m_eSelectedLanguage = TSingleton<LocalizationManager>.singleton.SelectedLanguage;
		Visible = false;
	}

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		EvBtnLanguagePressed(coDialogComponent);
	}

	private void EvBtnLanguagePressed(TDialogComponent coDialogComponent)
	{
		// The old choice is un-tinted before the lookup. If no entry matches the pressed name, no
		// language is loaded and m_eSelectedLanguage stays the same, but the fade to the options
		// still runs.
		UnselectLanguage(m_eSelectedLanguage);
		int i = 0;
		while (i < _Languages.Length)
		{
			if (_Languages[i]._Button.name != coDialogComponent.name)
			{
				i++;
			}
			else
			{
				TSingleton<LocalizationManager>.singleton.LoadLanguage(_Languages[i]._Language);
				m_eSelectedLanguage = _Languages[i]._Language;
				SelectLanguage(m_eSelectedLanguage);
				break;
			}
		}
		FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	private void SelectLanguage(LocalizationManager.ELanguageID eLanguage)
	{
		for (int i = 0; i < _Languages.Length; i++)
		{
			// Only the first entry with this language ID is tinted, so any later duplicate keeps
			// its color.
			if (_Languages[i]._Language == eLanguage)
			{
				_Languages[i]._Button.color = _TextSelected;
				break;
			}
		}
	}

	private void UnselectLanguage(LocalizationManager.ELanguageID eLanguage)
	{
		for (int i = 0; i < _Languages.Length; i++)
		{
			if (_Languages[i]._Language == eLanguage)
			{
				_Languages[i]._Button.color = _TextNotSelected;
				break;
			}
		}
	}

	public void EvFadeScreenEndShowing()
	{
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		Visible = false;
		TSingleton<FadeScreen>.singleton.Visible = false;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogOptions");
	}

	[Serializable]
	public class LanguageData
	{
		public TextMesh _Button;

		public LocalizationManager.ELanguageID _Language;

		public LanguageData()
		{
		}
	}
}
