/*
 * Fades a dialog's mesh renderers, text meshes and sprite renderers in and out by driving their
 * alpha from an animation curve, timed with unscaled time. Awake wraps each assigned component in
 * a ColorData entry that holds its color and an alpha cap. SetBlend maps 0–1 progress through the
 * curve and pushes the result to every entry. Setting Visible only changes state, and Update then
 * moves the timer. A finished fade-out deactivates the GameObject and raises _EvEndHiding, and a
 * finished fade-in raises _EvEndShowing. DialogFadeInOutActiveTime starts a fade-out by itself
 * once the dialog has stayed fully shown for a set time.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogFadeInOut : DialogInOut
{
	/// <summary>
	/// Maps fade progress (0 to 1) to an alpha multiplier, so the curve's shape sets the easing of
	/// both fades.
	/// </summary>
	public AnimationCurve _Animation;
    public Renderer[] _Renderers;
    public TextMesh[] _TextRenderers;
    public SpriteRenderer[] _SpriteRenderers;
    /// <summary>
    /// Elapsed fade time, kept between 0 and _FadeInOutTime. Fade-in counts up and fade-out counts
    /// down, so reversing mid-fade continues from the current point.
    /// </summary>
    private float m_fTimer;
    public float _FadeInOutTime = 0.5f;
    /// <summary>
    /// Shader property read and written on mesh renderer materials; ColorData falls back to _Color,
    /// then _TintColor, when it is absent.
    /// </summary>
    public string _ColorID = "_Color";
    /// <summary>
    /// Starts fully shown, which matches Awake setting m_fTimer to _FadeInOutTime.
    /// </summary>
    protected EState m_eState = EState.ACTIVE_GLOW;

	/// <summary>
	/// Visible means Fade in
	/// </summary>
	public override bool Visible
	{
		get
		{
			// A dialog that is still fading out counts as visible; only HIDE_GLOW or an inactive
			// GameObject report false.
			return m_eState != EState.HIDE_GLOW && gameObject.activeSelf; 
		}
		set
		{
			if (value == true)
			{
				// Activation comes first because Unity only calls Update on active objects, and
				// the fade-in is driven from Update.
				gameObject.SetActive(true);
                m_fActiveTimer = 0;
				// Coming from FADE_OUT_GLOW keeps m_fTimer, so alpha rises from where the fade-out
				// stopped. Showing while already shown or fading in changes no state but still
				// restarts the active timer.
				if (m_eState == EState.HIDE_GLOW || m_eState == EState.FADE_OUT_GLOW)
				{
					m_eState = EState.FADE_IN_GLOW;
				}

			}
			else
			{
				// Hiding while hidden or already fading out does nothing, so _EvEndHiding is not
				// raised twice.
				if (m_eState == EState.ACTIVE_GLOW  || m_eState == EState.FADE_IN_GLOW)
				{
					m_eState = EState.FADE_OUT_GLOW;
				}
			}
		}
	}

    public override bool IsActive
    {
        get
        {
            // Fading in either direction counts as not active.
            return m_eState == EState.ACTIVE_GLOW;
        }
    }

	/// <summary>
	/// Wraps one target component, and only that component's reference is set. SetColor acts on the
	/// first non-null reference in the order renderer, text mesh, sprite.
	/// </summary>
	class ColorData
	{
		private Color m_vColor;
        private Renderer m_CORenderer;
        private TextMesh m_COTextMesh;
        private SpriteRenderer m_COSpriteRenderer;
        /// <summary>
        /// Upper bound for this entry's alpha. The renderer and sprite constructors use the
        /// component's original alpha, so a sprite authored at 0.6 never fades above 0.6.
        /// </summary>
        private float m_fMaxAlpha = 1.0f;

        public  ColorData(Renderer coRenderer, string strColorID)
		{			
			m_CORenderer = coRenderer;
            m_vColor = GetMaterialColor(m_CORenderer, strColorID);
            MaxAlpha = m_vColor.a;
		}
		
		/// <summary>
		/// Unlike the other constructors, this one leaves the cap at 1.
		/// </summary>
		public ColorData(TextMesh coText)
		{
			m_COTextMesh = coText;
			m_vColor = m_COTextMesh.GetColor();
		}
		
        public ColorData(SpriteRenderer coSprite)
        {
            m_COSpriteRenderer = coSprite;
            m_vColor = m_COSpriteRenderer.color;
            MaxAlpha = m_vColor.a;
        }

		public Color Color
		{
			get{return m_vColor;}
		}

        public float MaxAlpha
        {
            get { return m_fMaxAlpha; }
            set 
            { 
				m_fMaxAlpha = value; 

				// Lowering the cap also clamps the cached color; the component itself only changes
				// at the next SetColor.
				if (m_vColor.a > m_fMaxAlpha)
					m_vColor.a = m_fMaxAlpha;
			}
        }
		
        public float Alpha
		{
			set
			{ 
                // The value is a fraction of the cap: with cap 0.6, a value of 0.5 stores 0.3, and
                // any value above 1 stores the cap.
                if ((value * m_fMaxAlpha) <= m_fMaxAlpha)
                    m_vColor.a = (value * m_fMaxAlpha); 
                else
                    m_vColor.a = m_fMaxAlpha;
            }
        }
		
		public TextMesh COTextMesh
		{
			get {return m_COTextMesh;}
		}
		
		public Renderer CORenderer
		{
			get {return m_CORenderer;}
		}
		
        public SpriteRenderer COSpriteRenderer
        {
            get { return m_COSpriteRenderer; }
        }
		
		/// <summary>
		/// Only the alpha of vColor is used, after clamping to the cap. RGB is re-read from the
		/// component, so a caller's RGB is discarded.
		/// </summary>
		public void SetColor(string strColorID, Color vColor)
		{
            if (vColor.a > m_fMaxAlpha)
                vColor.a = m_fMaxAlpha;

			if(m_CORenderer)
			{
                m_vColor = GetMaterialColor(m_CORenderer, strColorID);
				m_vColor.a = vColor.a;
                SetMaterialColor(m_CORenderer, m_vColor, strColorID);
            }
			else if(m_COTextMesh)
			{
				m_vColor = m_COTextMesh.GetColor();
				m_vColor.a = vColor.a;
                m_COTextMesh.SetColor(m_vColor);
            }
            else if (m_COSpriteRenderer)
            {
                m_vColor = m_COSpriteRenderer.color;
                m_vColor.a = vColor.a;
                m_COSpriteRenderer.color = m_vColor;
            }
		}

        public void SetMaterialColor(Renderer coRenderer, Color coColor, string strColorID)
        {
            // Renderer.material gives this renderer its own material instance, so the change does
            // not reach other renderers that share the material.
            Material material = coRenderer.material;

            if (material.HasProperty(strColorID))
            {
                material.SetColor(strColorID, coColor);
            }
            else
            {
                // The != checks avoid retrying the ID already tested. If the material has none of
                // the properties, nothing is written.
                if (strColorID != "_Color" && material.HasProperty("_Color"))
                {
                    material.color = coColor;
                }
                else if (strColorID != "_TintColor" && material.HasProperty("_TintColor"))
                {
                    material.SetColor("_TintColor", coColor);
                }
            }
        }

        public Color GetMaterialColor(Renderer coRenderer, string strColorID)
        {
            Material material = coRenderer.material;

            if (material.HasProperty(strColorID))
            {
                return material.GetColor(strColorID);
            }
            else
            {
                if (strColorID != "_Color" && material.HasProperty("_Color"))
                {
                    return material.color;
                }
                else if (strColorID != "_TintColor" && material.HasProperty("_TintColor"))
                {
                    return material.GetColor("_TintColor");
                }
                else
                    return Color.white;
            }
        }
	}



	protected override void Awake()
	{
        // Entries are ordered renderers, then text meshes, then sprites, and SetMaxAlpha(int)
        // relies on this order. With 2 renderers and 1 text mesh, the text mesh is index 2.
        m_vColorData = new ColorData[_Renderers.Length + _TextRenderers.Length + _SpriteRenderers.Length];

		for(int i = 0; i < _Renderers.Length; i++)
		{
			m_vColorData[i] = new ColorData(_Renderers[i], _ColorID);
		}
		
		for(int i = 0; i < _TextRenderers.Length; i++)
		{
			m_vColorData[_Renderers.Length + i] = new ColorData(_TextRenderers[i]);
		}

        for (int i = 0; i < _SpriteRenderers.Length; i++)
        {
            m_vColorData[_Renderers.Length + _TextRenderers.Length + i] = new ColorData(_SpriteRenderers[i]);
        }
		// No blend is applied here, so components keep their authored alpha until the first fade
		// or SetVisible.
		m_fTimer = _FadeInOutTime;
        base.Awake();

	}

	void Update()
	{
        switch (m_eState)
        {
            case EState.HIDE_GLOW:
                break;
            case EState.FADE_IN_GLOW:
                UpdateFadeInGlow();
                break;
            case EState.ACTIVE_GLOW:
                UpdateActive();
                break;
            case EState.FADE_OUT_GLOW:
                UpdateFadeOutGlow();
                break;
        }
	}

    void UpdateFadeOutGlow()
    {
        // Unscaled time keeps fades running while Time.timeScale is 0.
        m_fTimer -= Time.unscaledDeltaTime;

        if (m_fTimer > 0)
        {
            // With a 0.5 s fade and 0.2 s left, progress 0.4 goes to the curve.
            SetBlend(m_fTimer / _FadeInOutTime);
        }
        else
        {
            m_fTimer = 0;
            SetBlend(0);
            m_eState = EState.HIDE_GLOW;
            // Deactivating stops further Update calls until Visible is set to true again.
            gameObject.SetActive(false);

            if(_EvEndHiding != null)
                _EvEndHiding();
        }
    }

    void UpdateFadeInGlow()
    {
        m_fTimer += Time.unscaledDeltaTime;

        if (m_fTimer < _FadeInOutTime)
        {
            SetBlend(m_fTimer / _FadeInOutTime);
        }
        else
        {
            m_fTimer = _FadeInOutTime;
            SetBlend(1);
            m_eState = EState.ACTIVE_GLOW;
            // The active timer restarts on arrival, so the auto-hide countdown measures full
            // visibility only.
            m_fActiveTimer = 0;
            if(_EvEndShowing != null)
                _EvEndShowing();
        }
    }

    /// <summary>
    /// Called every frame while fully shown; empty here, overridden below.
    /// </summary>
    protected virtual void UpdateActive()
    {
    }

	void SetBlend(float fBlend)
	{
		// Each entry scales the curve value by its cap. SetColor is passed the entry's own color,
		// so only alpha changes on the component.
		float fPercent = _Animation.Evaluate(fBlend);
        for (int i = 0; i < m_vColorData.Length; i++)
		{
            m_vColorData[i].Alpha = fPercent;
            m_vColorData[i].SetColor(_ColorID, m_vColorData[i].Color);
		}
	}

	public override void SetVisible(bool bVisible)
	{
		if (bVisible)
		{
			// Snaps without fading or raising events. Setting the timer to match the state means a
			// later fade starts from the correct end.
			SetBlend(_Animation.Evaluate(1));
			m_eState = EState.ACTIVE_GLOW;
			gameObject.SetActive(true);
			
			m_fTimer = _FadeInOutTime;
		}
		else
		{
			SetBlend(0);
			m_eState = EState.HIDE_GLOW;
			gameObject.SetActive(false);
			
			m_fTimer = 0;
		}
	}

    public override void ResetComponent()
    {
        SetVisible(false);
    }
    
    /// <summary>
    /// Only the first entry with this renderer changes. The new cap reaches the component at the
    /// next SetBlend or SetColor.
    /// </summary>
    public void SetMaxAlpha(Renderer coRenderer, float fMaxAlpha)
    {
        for (int i = 0; i < m_vColorData.Length; i++)
        {
            if (m_vColorData[i].CORenderer == coRenderer)
            {
                m_vColorData[i].MaxAlpha = fMaxAlpha;
                return;
            }
        }
    }

    public void SetMaxAlpha(int nIndex, float fMaxAlpha)
    {
        // Indices past the end are ignored.
        if (nIndex < m_vColorData.Length)
        {
            m_vColorData[nIndex].MaxAlpha = fMaxAlpha;
        }
    }

    public void SetMaxAlpha(TextMesh coTextMesh, float fMaxAlpha)
    {
        for (int i = 0; i < m_vColorData.Length; i++)
        {
            if (m_vColorData[i].COTextMesh == coTextMesh)
            {
                m_vColorData[i].MaxAlpha = fMaxAlpha;
                break;
            }
        }
    }

	public void SetColor(Renderer coRenderer, Color vColor)
	{
        for (int i = 0; i < m_vColorData.Length; i++)
		{
            if (m_vColorData[i].CORenderer == coRenderer)
            {
				m_vColorData[i].SetColor(_ColorID, vColor);
				return;
            }
		}
	}

    /// <summary>
    /// The cap is set before SetColor so the new alpha is clamped to it.
    /// </summary>
    public void SetColor(Renderer coRenderer, Color vColor, float fMaxAlpha)
    {
        for (int i = 0; i < m_vColorData.Length; i++)
        {
            if (m_vColorData[i].CORenderer == coRenderer)
            {
                m_vColorData[i].MaxAlpha = fMaxAlpha;
                m_vColorData[i].SetColor(_ColorID, vColor);
                return;
            }
        }
    }

	public void SetColor(TextMesh coTextMesh, Color vColor)
	{
        for (int i = 0; i < m_vColorData.Length; i++)
		{
            if (m_vColorData[i].COTextMesh == coTextMesh)
            {
				m_vColorData[i].SetColor(_ColorID, vColor);
                return;
            }
		}
	}

    public void SetColor(TextMesh coTextMesh, Color vColor, float fMaxAlpha)
    {
        for (int i = 0; i < m_vColorData.Length; i++)
        {
            if (m_vColorData[i].COTextMesh == coTextMesh)
            {
                m_vColorData[i].MaxAlpha = fMaxAlpha;
                m_vColorData[i].SetColor(_ColorID, vColor);
                return;
            }
        }
    }
    
    /// <summary>
    /// Collects components under go, including inactive ones. Only MeshRenderer is collected, and
    /// text mesh and sprite renderers are removed from that list so each component gets one entry.
    /// </summary>
    public void AddGameObject(GameObject go)
    {
        List<Renderer> vRenderers = new List<Renderer>();
        List<TextMesh> vTextRenderers = new List<TextMesh>();
        List<SpriteRenderer> vSpriteRenderers = new List<SpriteRenderer>();

        vRenderers.AddRange(go.GetComponentsInChildren<MeshRenderer>(true));
        vTextRenderers.AddRange(go.GetComponentsInChildren<TextMesh>(true));
        vSpriteRenderers.AddRange(go.GetComponentsInChildren<SpriteRenderer>(true));

        for (int i = 0; i < vTextRenderers.Count; i++)
            vRenderers.Remove(vTextRenderers[i].renderer);

        for (int i = 0; i < vSpriteRenderers.Count; i++)
            vRenderers.Remove(vSpriteRenderers[i].renderer);

        for (int i = vRenderers.Count - 1; i >= 0; i--)
        {
            // Drops renderers with no shared material, or whose material lacks _ColorID but has
            // both _Color and _TintColor, and logs the renderer's name.
            if (!vRenderers[i].sharedMaterial || (!vRenderers[i].sharedMaterial.HasProperty(_ColorID) && vRenderers[i].sharedMaterial.HasProperty("_Color") && vRenderers[i].sharedMaterial.HasProperty("_TintColor")))
            {
                print("material " + vRenderers[i].name + " nie ma materialu z colorem o ID "  + _ColorID);
                vRenderers.RemoveAt(i); 
            }
        }

        // Nothing checks for duplicates, so adding the same object twice gives two entries. The
        // serialized arrays are not updated.
        List<ColorData> vColorData = new List<ColorData>(m_vColorData);

        for (int i = 0; i < vRenderers.Count; i++)
        {
            vColorData.Add(new ColorData(vRenderers[i], _ColorID));
        }

        for (int i = 0; i < vTextRenderers.Count; i++)
        {
            vColorData.Add(new ColorData(vTextRenderers[i]));
        }

        for (int i = 0; i < vSpriteRenderers.Count; i++)
        {
            vColorData.Add(new ColorData(vSpriteRenderers[i]));
        }

        m_vColorData = vColorData.ToArray();
        // Applies a blend right away so the new parts do not keep their authored alpha until the
        // next fade frame.
        SetBlend(Alpha);
    }

    public void AddTextMesh(TextMesh coTextMesh)
    {
        List<ColorData> vColorData = new List<ColorData>(m_vColorData);
        vColorData.Add(new ColorData(coTextMesh));
        m_vColorData = vColorData.ToArray();

        // Unlike AddGameObject, this also appends to _TextRenderers.
        List<TextMesh> vTextRenderers = new List<TextMesh>(_TextRenderers);
        vTextRenderers.Add(coTextMesh);
        _TextRenderers = vTextRenderers.ToArray();
        SetBlend(Alpha);
    }

    /// <summary>
    /// Uses the same collection and filtering as AddGameObject, then removes every matching entry.
    /// Removed components keep whatever alpha they last had.
    /// </summary>
    public void RemoveGameObject(GameObject go)
    {
        List<Renderer> vRenderers = new List<Renderer>();
        List<TextMesh> vTextRenderers = new List<TextMesh>();
        List<SpriteRenderer> vSpriteRenderers = new List<SpriteRenderer>();

        vRenderers.AddRange(go.GetComponentsInChildren<MeshRenderer>(true));
        vTextRenderers.AddRange(go.GetComponentsInChildren<TextMesh>(true));
        vSpriteRenderers.AddRange(go.GetComponentsInChildren<SpriteRenderer>(true));

        for (int i = 0; i < vTextRenderers.Count; i++ )
            vRenderers.Remove(vTextRenderers[i].renderer);

        for (int i = 0; i < vSpriteRenderers.Count; i++)
            vRenderers.Remove(vSpriteRenderers[i].renderer);


        for (int i = vRenderers.Count - 1; i >= 0; i--)
        {
            if (!vRenderers[i].sharedMaterial || (!vRenderers[i].sharedMaterial.HasProperty(_ColorID) && vRenderers[i].sharedMaterial.HasProperty("_Color") && vRenderers[i].sharedMaterial.HasProperty("_TintColor")))
            {
                print("material " + vRenderers[i].name + " nie ma materialu z colorem o ID " + _ColorID);
                vRenderers.RemoveAt(i);
            }
        }

        List<ColorData> vColorData = new List<ColorData>(m_vColorData);

        for (int i = 0; i < vRenderers.Count; i++)
        {
            for (int j = vColorData.Count - 1; j >= 0; j--)
            {
                if (vColorData[j].CORenderer == vRenderers[i])
                {
                    vColorData.RemoveAt(j);
                }
            }
        }

        for (int i = 0; i < vTextRenderers.Count; i++)
        {
            for (int j = vColorData.Count - 1; j >= 0; j--)
            {
                if (vColorData[j].COTextMesh == vTextRenderers[i])
                {
                    vColorData.RemoveAt(j);
                }
            }
        }

        for (int i = 0; i < vSpriteRenderers.Count; i++)
        {
            for (int j = vColorData.Count - 1; j >= 0; j--)
            {
                if (vColorData[j].COSpriteRenderer == vSpriteRenderers[i])
                {
                    vColorData.RemoveAt(j);
                }
            }
        }
        m_vColorData = vColorData.ToArray();
    }
    /// <summary>
    /// Removes at most one entry, searching from the end; _TextRenderers is left unchanged.
    /// </summary>
    public void RemoveTextMesh(TextMesh coTextMesh)
    {
        List<ColorData> vColorData = new List<ColorData>(m_vColorData);

        for (int j = vColorData.Count - 1; j >= 0; j--)
        {
            if (vColorData[j].COTextMesh == coTextMesh)
            {
                vColorData.RemoveAt(j);
                break;
                
            }
        }
        m_vColorData = vColorData.ToArray();
    }

	/// <summary>
	/// Moves the timer to the end of the current fade and runs one step, so the state change,
	/// deactivation and end event happen at once.
	/// </summary>
	public override void FastForward()
	{
        switch (m_eState)
        {
            case EState.HIDE_GLOW:
                break;
            case EState.FADE_IN_GLOW:
                m_fTimer = _FadeInOutTime;
                UpdateFadeInGlow();
                break;
            case EState.ACTIVE_GLOW:
                break;
            case EState.FADE_OUT_GLOW:
                m_fTimer = 0;
                UpdateFadeOutGlow();
                break;
        }
	}

    public override float FadeTime
    {
        get
        {
            return _FadeInOutTime;
        }
        set
        {
            // Rescales the timer to keep the same progress: 0.25 s into a 0.5 s fade becomes 0.5 s
            // of a new 1.0 s fade.
            m_fTimer = m_fTimer / _FadeInOutTime * value;
            _FadeInOutTime = value;

        }
    }

    public void PrintRendererData(Renderer coRenderer)
    {
        for (int i = 0; i < m_vColorData.Length; i++)
		{
            if (m_vColorData[i].CORenderer == coRenderer)
            {
				return;
            }
		}
    }

   

    protected enum EState
    {
        HIDE_GLOW,
        FADE_IN_GLOW,
        ACTIVE_GLOW,
        FADE_OUT_GLOW
    }

    /// <summary>
    /// Fade progress in the range 0 to 1.
    /// </summary>
    public float CurrentTime
    {
        get
        {
            return m_fTimer / _FadeInOutTime;
        }
    }

    /// <summary>
    /// Curve value at the current progress.
    /// </summary>
    public float Alpha
    {
        get
        {
            return _Animation.Evaluate(CurrentTime);
        }
    }

    private ColorData[] m_vColorData;

    /// <summary>
    /// Time spent fully shown; reset when Visible is set to true and when a fade-in ends, and
    /// advanced only by the subclass.
    /// </summary>
    protected float m_fActiveTimer;

    /// <summary>
    /// Editor context-menu command that fills the serialized arrays from all children, using the
    /// same filtering as AddGameObject.
    /// </summary>
    [ContextMenu("Find Renderers")]
    public void FindRenderers()
    {
        List<Renderer> vRenderers = new List<Renderer>();
        vRenderers.AddRange(gameObject.GetComponentsInChildren<MeshRenderer>(true));

        _TextRenderers = gameObject.GetComponentsInChildren<TextMesh>(true);
        _SpriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>(true);

        for (int i = 0; i < _TextRenderers.Length; i++)
            vRenderers.Remove(_TextRenderers[i].renderer);

        for (int i = 0; i < _SpriteRenderers.Length; i++)
            vRenderers.Remove(_SpriteRenderers[i].renderer);

        for (int i = vRenderers.Count-1; i >=0; i--)
        {
            if (!vRenderers[i].sharedMaterial || (!vRenderers[i].sharedMaterial.HasProperty(_ColorID) && vRenderers[i].sharedMaterial.HasProperty("_Color") && vRenderers[i].sharedMaterial.HasProperty("_TintColor")))
            {
                print("material " + vRenderers[i].name + " nie ma materialu z colorem o ID " + _ColorID);
                vRenderers.RemoveAt(i);
            }
        }

        _Renderers = vRenderers.ToArray();
    }

}

public class DialogFadeInOutActiveTime : DialogFadeInOut
{
    public float _ActiveTime = 1;
    /// <summary>
    /// Working copy of _ActiveTime, so callers can change one showing's duration through
    /// CurrentActiveTime without altering the serialized value.
    /// </summary>
    private float m_fCurrentActiveTime = 1;

    protected override void Awake()
    {
        m_fCurrentActiveTime = _ActiveTime;
        base.Awake();
    }

    override protected void UpdateActive()
    {
        m_fActiveTimer += Time.unscaledDeltaTime;
        // With a duration of 1, the fade-out starts after 1 s of unscaled time. The state then
        // leaves ACTIVE_GLOW, so this method stops being called.
        if (m_fActiveTimer >= m_fCurrentActiveTime)
        {
            Visible = false;
        }
    }

    public float CurrentActiveTime
    {
        get
        {
            return m_fCurrentActiveTime;
        }
        set
        {
            // Takes effect on the running countdown, since the accumulated timer is compared
            // against it every frame.
            m_fCurrentActiveTime = value;
        }
    }
}
