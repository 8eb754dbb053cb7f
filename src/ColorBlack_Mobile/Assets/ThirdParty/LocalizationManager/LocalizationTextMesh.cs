/*
 * Keeps a TextMesh in step with the LocalizationManager's language and fits the text into a box.
 * On each new language it swaps font, material, font size, line spacing and character size, loads
 * the string for _TextID, and scales characterSize so the rendered bounds fit inside _MaxSize,
 * capped at _MaxCharacterSize. Awake records the starting character size, font and renderer and
 * subscribes to EventNewLanguageLoaded. Start then applies the selected language. A resize
 * requested while the object is inactive waits in m_bUpdateScale until OnEnable, and OnDrawGizmos
 * draws the current bounds and the target box.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh), typeof(MeshRenderer))]
public class LocalizationTextMesh : MonoBehaviour 
{
	public TextMesh			_TextMesh = null;
	public string			_TextID;

	/// <summary>
	/// Character size from the scene, read once in Awake; every language branch derives from it
	/// rather than from the current characterSize, so switching languages back and forth does not
	/// compound the scaling.
	/// </summary>
	private float           m_fBaseCharacterSize;
    private float           m_fSelectedCharacterSize;
    /// <summary>
    /// Inspector cap as set at Awake; each language multiplies this, not the current
    /// _MaxCharacterSize, to get the active cap.
    /// </summary>
    private float           m_fBase_MaxCharacterSize;
    /// <summary>
    /// Subtracted after the 0.1 scaling for the 80-size font languages, e.g. base 1.0 and delta
    /// 0.02 give a characterSize of 0.08.
    /// </summary>
    public float            AsianCharacterSizeDelta;
    public float            _MaxCharacterSize = 1.0f;
	/// <summary>
	/// Width and height in world units that the rendered text is scaled to fit; z is not used by
	/// the fitting.
	/// </summary>
	public	Vector3 		_MaxSize = new Vector3(2,2,0);
    public bool             UpdateTextOnLanguageChange = true;

	/// <summary>
	/// Set when text changes while the GameObject is inactive, so that OnEnable runs the resize
	/// later.
	/// </summary>
	protected bool 							m_bUpdateScale = false;
	
	protected Renderer 						m_CORenderer = null;
	protected Texture 						m_CODefaultFontTexture = null;
	protected Font 							m_CODefaultFont = null;

    public bool _DontChangeLineSpacing = false;

    public virtual string Text
    {
        get { return _TextMesh.text; }
        // The setter resizes from the current characterSize, so a string longer than the box is
        // shrunk at once.
        set
        {
            _TextMesh.text = value;
            UpdateCharacterSize();
        }
    }
	
	/// <summary>
	/// UNKNOWN at start, so the first notification of any other language passes the change check in
	/// EvNewLanguageLoaded.
	/// </summary>
	protected LocalizationManager.ELanguageID 		m_eCurrLanguage = LocalizationManager.ELanguageID.UNKNOWN;

	void Awake()
	{
		if (_TextMesh == null)
		{
			_TextMesh = gameObject.GetComponent<TextMesh>();
		}		
		
		// These must be captured before any language branch replaces the font or material, because
		// the default branch restores m_CODefaultFont.
		m_CORenderer = _TextMesh.renderer;
		m_CODefaultFont = _TextMesh.font;
        m_CODefaultFontTexture = m_CORenderer.material.GetTexture("_MainTex");
        m_fBaseCharacterSize = _TextMesh.characterSize;
        m_fBase_MaxCharacterSize = _MaxCharacterSize;
		
		// The handler is removed only in OnDestroy, so a disabled object still receives language
		// changes.
		LocalizationManager.EventNewLanguageLoaded += EvNewLanguageLoaded;
	}

	void Start()
	{
		// Applies the language already selected, as no event may follow; this needs the
		// LocalizationManager singleton to exist by Start.
		EvNewLanguageLoaded( TSingleton< LocalizationManager >.singleton.SelectedLanguage );
	}
	
	void OnDestroy()
	{
		LocalizationManager.EventNewLanguageLoaded -= EvNewLanguageLoaded;
    }

    void OnEnable()
    {
        if (m_bUpdateScale)
        {
            m_bUpdateScale = false;
            UpdateCharacterSize();
        }
    }

    protected void EvNewLanguageLoaded(LocalizationManager.ELanguageID eLanguageID)
	{
        // A repeated notification for the same language does nothing, so font, text and size are
        // not rebuilt twice.
        if (m_eCurrLanguage != eLanguageID)
        {
            m_eCurrLanguage = eLanguageID;
            UpdateFontAndMaterial(eLanguageID);
            UpdateText();
        }
	}

    
    /// <summary>
    /// Each branch resets fontSize, lineSpacing, characterSize and _MaxCharacterSize from the base
    /// values. Example: base 1.0 and max 1.0 give 0.1 minus AsianCharacterSizeDelta and a cap of
    /// 0.1 for Chinese, Japanese, Korean and Vietnamese, but 1.0 and 1.0 for Russian and the
    /// default.
    /// </summary>
    public virtual void UpdateFontAndMaterial(LocalizationManager.ELanguageID eLanguageID)
    {
		switch( eLanguageID )
		{
        case LocalizationManager.ELanguageID.CHINESE_SIMPLIFIED:
            InitFont(eLanguageID, "_CN");
            _TextMesh.fontSize = 80;
            _TextMesh.lineSpacing = 1.0f;
            _TextMesh.characterSize = m_fBaseCharacterSize * 0.1f - AsianCharacterSizeDelta;
            _MaxCharacterSize = m_fBase_MaxCharacterSize * 0.1f;
            // Runs after InitFont has set Point filtering, so Chinese alone ends up with Bilinear.
            _TextMesh.renderer.material.mainTexture.filterMode = FilterMode.Bilinear;
			break;
		case LocalizationManager.ELanguageID.JAPANESE:
			InitFont(eLanguageID, "_JP");
            _TextMesh.fontSize = 80;
            _TextMesh.lineSpacing = 1.0f;
            _TextMesh.characterSize = m_fBaseCharacterSize * 0.1f - AsianCharacterSizeDelta;
            _MaxCharacterSize = m_fBase_MaxCharacterSize * 0.1f;
			break;
		case LocalizationManager.ELanguageID.KOREAN:
			InitFont(eLanguageID, "_KR");
            _TextMesh.fontSize = 80;
            _TextMesh.lineSpacing = 1.0f;
            _TextMesh.characterSize = m_fBaseCharacterSize * 0.1f - AsianCharacterSizeDelta;
            _MaxCharacterSize = m_fBase_MaxCharacterSize * 0.1f;
			break;
		case LocalizationManager.ELanguageID.VIETNAMESE:
			InitFont(eLanguageID, "_VI");
            _TextMesh.fontSize = 80;                                    
            _TextMesh.lineSpacing = 0.71f;
			_TextMesh.characterSize = m_fBaseCharacterSize * 0.1f - AsianCharacterSizeDelta;
            _MaxCharacterSize = m_fBase_MaxCharacterSize * 0.1f;
			break;

        case LocalizationManager.ELanguageID.RUSSIAN:
            InitFont(eLanguageID, "_RU");
            _TextMesh.fontSize = 7;
            _TextMesh.lineSpacing = 1.21f;
            _TextMesh.characterSize = m_fBaseCharacterSize * 1.0f;
            _MaxCharacterSize = m_fBase_MaxCharacterSize * 1.0f;
			break;

		default:
			_TextMesh.font = m_CODefaultFont;
            // The material swap would lose the tint, so the colour is saved first and copied onto
            // the new material.
            Color color = _TextMesh.renderer.material.color;
            _TextMesh.renderer.material = m_CODefaultFont.material;
            _TextMesh.renderer.material.color = color;
            _TextMesh.renderer.material.mainTexture.filterMode = FilterMode.Point;
            _TextMesh.fontSize = 8;
            _TextMesh.lineSpacing = 1.0f;
            _TextMesh.characterSize = m_fBaseCharacterSize * 1.0f;
            _MaxCharacterSize = m_fBase_MaxCharacterSize * 1.0f;
			break;
		}

        // Applied after the switch so it overrides whatever spacing the language branch chose.
        if (_DontChangeLineSpacing)
        {
            _TextMesh.lineSpacing = 1.0f;
        }
    }

    protected void InitFont(LocalizationManager.ELanguageID eLanguageID, string strPrefix)
    {
        LocalizationManager.LanguageData LanguageData = null;

        // Uses the LanguageData's font when it has one, and the built-in Arial font otherwise.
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
    /// With UpdateTextOnLanguageChange off, the text stays as set through Text or in the scene, and
    /// no resize follows.
    /// </summary>
    protected virtual void UpdateText()
    {
        if( !UpdateTextOnLanguageChange )
            return;

		this._TextMesh.text = TSingleton< LocalizationManager >.singleton.GetText( this._TextID );

        // An empty string clears any pending resize instead of fitting zero-size bounds.
        if (_TextMesh.text.Length > 0)
        {
            // activeSelf checks only this object's own flag, not its parents.
            if (gameObject.activeSelf)
            {
                UpdateCharacterSize();
            }
            else
            {
                m_bUpdateScale = true;
            }
        }
        else
        {
            m_bUpdateScale = false;
        }
    }
    
    /// <summary>
    /// Takes the smaller of the two axis ratios so both axes fit. Example: bounds 4×1 with _MaxSize
    /// 2×2 give min(0.5, 2) = 0.5, so a characterSize of 0.1 becomes 0.05. Bounds 1×0.5 give min(2,
    /// 4) = 2, so the text grows, but never past _MaxCharacterSize.
    /// </summary>
    public void UpdateCharacterSize()
    {
        // Bounds reflect the mesh at the current characterSize, so they must be read before it is
        // changed.
        Vector3 size = m_CORenderer.bounds.size;

        // A zero width or height skips scaling and avoids dividing by zero, but the pending flag
        // is still cleared.
        if (size.x > 0 && size.y > 0)
        {
            float scale = _MaxSize.x / size.x;

            if (scale > _MaxSize.y / size.y)
            {
                scale = _MaxSize.y / size.y;
            }

            _TextMesh.characterSize *= scale;

            if (_TextMesh.characterSize > _MaxCharacterSize)
            {
                _TextMesh.characterSize = _MaxCharacterSize;
            }
        }

        m_bUpdateScale = false;
    }

    void OnDrawGizmos()
    {
        if (_TextMesh)
        {
            Vector3 vBox;
            Vector3 vMax;

            vBox = _TextMesh.transform.position;
            vMax = _TextMesh.transform.position;

            // The transform position is the anchor point, so each case shifts both boxes by half
            // their sizes to place their centres; MiddleCenter needs no shift.
            switch (_TextMesh.anchor)
            {
                case TextAnchor.LowerLeft:
                    vBox.x += _TextMesh.renderer.bounds.size.x / 2;
                    vBox.y += _TextMesh.renderer.bounds.size.y / 2;
                    vMax.x += _MaxSize.x / 2;
                    vMax.y += _MaxSize.y / 2;
                    break;
                case TextAnchor.LowerCenter:
                    vBox.y += _TextMesh.renderer.bounds.size.y / 2;
                    vMax.y += _MaxSize.y / 2;
                    break;
                case TextAnchor.LowerRight:
                    vBox.x -= _TextMesh.renderer.bounds.size.x / 2;
                    vBox.y += _TextMesh.renderer.bounds.size.y / 2;
                    vMax.x -= _MaxSize.x / 2;
                    vMax.y += _MaxSize.y / 2;
                    break;
                case TextAnchor.MiddleLeft:
                    vBox.x += _TextMesh.renderer.bounds.size.x / 2;
                    vMax.x += _MaxSize.x / 2;
                    break;
                case TextAnchor.MiddleCenter:
                    break;
                case TextAnchor.MiddleRight:
                    vBox.x -= _TextMesh.renderer.bounds.size.x / 2;
                    vMax.x -= _MaxSize.x / 2;
                    break;
                case TextAnchor.UpperLeft:
                    vBox.x += _TextMesh.renderer.bounds.size.x / 2;
                    vBox.y -= _TextMesh.renderer.bounds.size.y / 2;
                    vMax.x += _MaxSize.x / 2;
                    vMax.y -= _MaxSize.y / 2;
                    break;
                case TextAnchor.UpperCenter:
                    vBox.y -= _TextMesh.renderer.bounds.size.y / 2;
                    vMax.y -= _MaxSize.y / 2;
                    break;
                case TextAnchor.UpperRight:
                    vBox.x -= _TextMesh.renderer.bounds.size.x / 2;
                    vBox.y -= _TextMesh.renderer.bounds.size.y / 2;
                    vMax.x -= _MaxSize.x / 2;
                    vMax.y -= _MaxSize.y / 2;
                    break;
            }

            Gizmos.color = Color.blue;
            Gizmos.DrawWireCube(vBox, _TextMesh.renderer.bounds.size);
            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(vMax, _MaxSize);
        }
    }
}
