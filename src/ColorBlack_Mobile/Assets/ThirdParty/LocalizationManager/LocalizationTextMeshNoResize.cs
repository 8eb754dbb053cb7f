/*
 * Applies the same per-language font, material, size and line spacing as LocalizationTextMesh,
 * without fitting the text into a box. characterSize comes only from the base size. It subscribes
 * in OnEnable and unsubscribes in OnDisable and OnDestroy, so a disabled object misses language
 * events. On re-enable it catches up by applying the manager's selected language, and the Text
 * setter assigns without any resize.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh), typeof(MeshRenderer))]
public class LocalizationTextMeshNoResize : MonoBehaviour 
{
	public TextMesh			_TextMesh = null;
	public string			_TextID;

    private float           m_fBaseCharacterSize;
    public bool UpdateTextOnLanguageChange = true;

    public bool _DontChangeLineSpacing = false;

	protected Renderer 						m_CORenderer = null;
	protected Texture 						m_CODefaultFontTexture = null;
	protected Font 							m_CODefaultFont = null;
    protected string                        m_strTextureBaseName = string.Empty;
    protected string                        m_strFontBaseName = string.Empty;

    public virtual string Text
    {
        get { return _TextMesh.text; }
        set
        {
			_TextMesh.text = value;
        }
    }
	
	protected LocalizationManager.ELanguageID 		m_eCurrLanguage = LocalizationManager.ELanguageID.UNKNOWN;

	void Awake()
	{
		if (_TextMesh == null)
		{
			_TextMesh = gameObject.GetComponent<TextMesh>();
		}		
		
		m_CORenderer = _TextMesh.renderer;
		m_CODefaultFont = _TextMesh.font;
        m_CODefaultFontTexture = m_CORenderer.material.GetTexture("_MainTex");
        // Keeps each name minus its last three characters.
        m_strTextureBaseName = m_CODefaultFontTexture.name.Substring(0, m_CODefaultFontTexture.name.Length - 3);
        m_strFontBaseName = m_CODefaultFont.name.Substring(0, m_CODefaultFont.name.Length - 3);
        m_fBaseCharacterSize = _TextMesh.characterSize;
	}

	void OnEnable()
	{
		// Removing first keeps a single handler even if OnEnable runs without a matching
		// OnDisable, since removing an absent delegate does nothing.
		LocalizationManager.EventNewLanguageLoaded -= EvNewLanguageLoaded;
		LocalizationManager.EventNewLanguageLoaded += EvNewLanguageLoaded;

        // When the manager does not exist yet, only the subscription is made, and the later load
        // event applies the language.
        if (TSingleton<LocalizationManager>.IsSingletonCreated)
        {
            EvNewLanguageLoaded(TSingleton<LocalizationManager>.singleton.SelectedLanguage);
        }
	}

    void OnDisable()
    {
        LocalizationManager.EventNewLanguageLoaded -= EvNewLanguageLoaded;
    }
	
	void OnDestroy()
	{
		LocalizationManager.EventNewLanguageLoaded -= EvNewLanguageLoaded;
    }

    protected void EvNewLanguageLoaded(LocalizationManager.ELanguageID eLanguageID)
	{
        // m_eCurrLanguage survives disabling, so re-enabling under the same language does not
        // reload the font or text.
        if (m_eCurrLanguage != eLanguageID)
        {
            m_eCurrLanguage = eLanguageID;
            UpdateFontAndMaterial(eLanguageID);
            UpdateText();
        }
	}

    
    /// <summary>
    /// Same table as LocalizationTextMesh but without AsianCharacterSizeDelta or a size cap.
    /// Example: base 1.0 gives 0.1 for Chinese, Japanese, Korean and Vietnamese, and 1.0 for
    /// Russian and the default.
    /// </summary>
    public virtual void UpdateFontAndMaterial(LocalizationManager.ELanguageID eLanguageID)
    {
		switch( eLanguageID )
		{
        case LocalizationManager.ELanguageID.CHINESE_SIMPLIFIED:
            InitFont(eLanguageID, "_CN");
            _TextMesh.fontSize = 80;
            _TextMesh.lineSpacing = 1.0f;
            _TextMesh.characterSize = m_fBaseCharacterSize * 0.1f;
            _TextMesh.renderer.material.mainTexture.filterMode = FilterMode.Bilinear;
			break;
		case LocalizationManager.ELanguageID.JAPANESE:
			InitFont(eLanguageID, "_JP");
            _TextMesh.lineSpacing = 1.0f;
            _TextMesh.fontSize = 80;
            _TextMesh.characterSize = m_fBaseCharacterSize * 0.1f;
			break;
		case LocalizationManager.ELanguageID.KOREAN:
			InitFont(eLanguageID, "_KR");
            _TextMesh.fontSize = 80;
            _TextMesh.lineSpacing = 1.0f;
            _TextMesh.characterSize = m_fBaseCharacterSize * 0.1f;
			break;
		case LocalizationManager.ELanguageID.VIETNAMESE:
			InitFont(eLanguageID, "_VI");
            _TextMesh.lineSpacing = 0.71f;
            _TextMesh.fontSize = 80;
            _TextMesh.characterSize = m_fBaseCharacterSize * 0.1f;
			break;

        case LocalizationManager.ELanguageID.RUSSIAN:
            InitFont(eLanguageID, "_RU");
            _TextMesh.lineSpacing = 1.21f;
            _TextMesh.fontSize = 7;
            _TextMesh.characterSize = m_fBaseCharacterSize * 1.0f;
			break;

		default:
			_TextMesh.font = m_CODefaultFont;
            // The tint is carried across the material swap.
            Color color = _TextMesh.renderer.material.color;
            _TextMesh.renderer.material = m_CODefaultFont.material;
            _TextMesh.renderer.material.color = color;
            _TextMesh.lineSpacing = 1.0f;
            _TextMesh.fontSize = 8;
            _TextMesh.characterSize = m_fBaseCharacterSize * 1.0f;
			break;
		}

        if (_DontChangeLineSpacing)
        {
            _TextMesh.lineSpacing = 1.0f;
        }
    }

    protected void InitFont(LocalizationManager.ELanguageID eLanguageID, string strPrefix)
    {
        LocalizationManager.LanguageData LanguageData = null;

        // Falls back to the built-in Arial font when the LanguageData has no font.
        LanguageData = TSingleton<LocalizationManager>.singleton.GetFontData(eLanguageID);

		if( LanguageData._Font != null )
		{
			_TextMesh.font = LanguageData._Font;
            Color textColor = _TextMesh.renderer.material.color;
            _TextMesh.renderer.material = LanguageData._Font.material;
            _TextMesh.renderer.material.color = textColor;
			_TextMesh.renderer.material.mainTexture.filterMode = FilterMode.Point;
		}
		else
		{
			Font myFont = (Resources.GetBuiltinResource (typeof(Font), "Arial.ttf") as Font);
			_TextMesh.font = myFont;   
            Color textColor = _TextMesh.renderer.material.color;
            _TextMesh.renderer.material = myFont.material;
            _TextMesh.renderer.material.color = textColor;
			_TextMesh.renderer.material.mainTexture.filterMode = FilterMode.Point;
		}
    }
    
    /// <summary>
    /// Text is replaced only while UpdateTextOnLanguageChange is on, and nothing is resized
    /// afterwards.
    /// </summary>
    protected virtual void UpdateText()
    {
        if(! UpdateTextOnLanguageChange )
            return;

        this._TextMesh.text = TSingleton<LocalizationManager>.singleton.GetText(this._TextID); 
    }
}
