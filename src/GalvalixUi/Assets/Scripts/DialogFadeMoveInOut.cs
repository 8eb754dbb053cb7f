/*
 * Fades and slides a dialog between two local positions. One animation curve drives both the
 * movement and the alpha of the listed mesh renderers, text meshes and sprite renderers. Setting
 * Visible moves a small state machine into fade-in or fade-out, and Update then advances a shared
 * timer each frame until the state becomes active or hidden, raising the matching end event. Each
 * faded component is wrapped in a ColorData entry that caches its color and an alpha cap. Awake
 * builds those entries from the serialized arrays, and AddGameObject and RemoveGameObject rebuild
 * the array at runtime.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogFadeMoveInOut : DialogInOut
{
	/// <summary>
	/// Update acts only on FADE_IN_GLOW, ACTIVE_GLOW and FADE_OUT_GLOW; in HIDE_GLOW nothing runs
	/// and the game object has been deactivated.
	/// </summary>
	protected enum EState
	{
		HIDE_GLOW,
		FADE_IN_GLOW,
		ACTIVE_GLOW,
		FADE_OUT_GLOW
	}

	public float _FadeInOutTime = 0.5f;

	public Vector3 _PositionFrom;

	public Vector3 _PositionTo;

	public AnimationCurve _Animation;

	public string _ColorID = "_Color";

	public Renderer[] _Renderers;

	public TextMesh[] _TextRenderers;

	public SpriteRenderer[] _SpriteRenderers;

	/// <summary>
	/// Starts as ACTIVE_GLOW, matching Awake setting the timer to the full fade time.
	/// </summary>
	protected DialogFadeMoveInOut.EState m_eState = DialogFadeMoveInOut.EState.ACTIVE_GLOW;

	/// <summary>
	/// Seconds into the fade, kept between 0 and _FadeInOutTime; fade-in counts up and fade-out
	/// counts down, so reversing mid-fade continues from the current point instead of restarting.
	/// </summary>
	private float m_fTimer;

	/// <summary>
	/// Reset to zero whenever Visible is set true and when a fade-in completes.
	/// </summary>
	protected float m_fActiveTimer;

	/// <summary>
	/// One entry per faded component, ordered renderers, then text meshes, then sprite renderers;
	/// the int overload of SetMaxAlpha indexes into this order.
	/// </summary>
	private DialogFadeMoveInOut.ColorData[] m_vColorData;

	/// <summary>
	/// Computed once in Awake, so later changes to _PositionFrom or _PositionTo do not affect the
	/// path.
	/// </summary>
	protected Vector3 m_vDir;

	protected Transform m_COTransform;

	/// <summary>
	/// Reads false when hidden or when the object is inactive, and true during both fades. Setting
	/// true activates the object and starts a fade-in only from hidden or fading out; setting false
	/// starts a fade-out only from active or fading in.
	/// </summary>
	public override bool Visible
	{
		get
		{
			return this.m_eState != DialogFadeMoveInOut.EState.HIDE_GLOW && base.gameObject.activeSelf;
		}
		set
		{
			if (value)
			{
				base.gameObject.SetActive(true);
				this.m_fActiveTimer = 0f;
				if (this.m_eState == DialogFadeMoveInOut.EState.HIDE_GLOW || this.m_eState == DialogFadeMoveInOut.EState.FADE_OUT_GLOW)
				{
					this.m_eState = DialogFadeMoveInOut.EState.FADE_IN_GLOW;
				}
			}
			else if (this.m_eState == DialogFadeMoveInOut.EState.ACTIVE_GLOW || this.m_eState == DialogFadeMoveInOut.EState.FADE_IN_GLOW)
			{
				this.m_eState = DialogFadeMoveInOut.EState.FADE_OUT_GLOW;
			}
		}
	}

	public override bool IsActive
	{
		get
		{
			return this.m_eState == DialogFadeMoveInOut.EState.ACTIVE_GLOW;
		}
	}

	/// <summary>
	/// Fraction of the fade done, for example a timer of 0.2 with a 0.5 fade time gives 0.4.
	/// </summary>
	public float CurrentTime
	{
		get
		{
			return this.m_fTimer / this._FadeInOutTime;
		}
	}

	public float Alpha
	{
		get
		{
			return this._Animation.Evaluate(this.CurrentTime);
		}
	}

	protected override void Awake()
	{
		this.m_COTransform = base.transform;
		this.m_vDir = this._PositionTo - this._PositionFrom;
		this.m_vColorData = new DialogFadeMoveInOut.ColorData[this._Renderers.Length + this._TextRenderers.Length + this._SpriteRenderers.Length];
		for (int i = 0; i < this._Renderers.Length; i++)
		{
			this.m_vColorData[i] = new DialogFadeMoveInOut.ColorData(this._Renderers[i], this._ColorID);
		}
		for (int j = 0; j < this._TextRenderers.Length; j++)
		{
			this.m_vColorData[this._Renderers.Length + j] = new DialogFadeMoveInOut.ColorData(this._TextRenderers[j]);
		}
		for (int k = 0; k < this._SpriteRenderers.Length; k++)
		{
			this.m_vColorData[this._Renderers.Length + this._TextRenderers.Length + k] = new DialogFadeMoveInOut.ColorData(this._SpriteRenderers[k]);
		}
		// A full timer matches the initial ACTIVE_GLOW state, so the first hide fades out from the
		// fully shown pose.
		this.m_fTimer = this._FadeInOutTime;
		base.Awake();
	}

	private void Update()
	{
		switch (this.m_eState)
		{
		case DialogFadeMoveInOut.EState.FADE_IN_GLOW:
			this.UpdateFadeInGlow();
			break;
		case DialogFadeMoveInOut.EState.ACTIVE_GLOW:
			this.UpdateActive();
			break;
		case DialogFadeMoveInOut.EState.FADE_OUT_GLOW:
			this.UpdateFadeOutGlow();
			break;
		}
	}

	private void UpdateFadeOutGlow()
	{
		// Unscaled time keeps fades running while Time.timeScale is 0.
		this.m_fTimer -= Time.unscaledDeltaTime;
		if (this.m_fTimer > 0f)
		{
			this.SetBlend(this.m_fTimer / this._FadeInOutTime);
		}
		else
		{
			this.m_fTimer = 0f;
			this.SetBlend(0f);
			this.m_eState = DialogFadeMoveInOut.EState.HIDE_GLOW;
			base.gameObject.SetActive(false);
			if (this._EvEndHiding != null)
			{
				this._EvEndHiding();
			}
		}
	}

	private void UpdateFadeInGlow()
	{
		// Mirrors the fade-out step, counting up to _FadeInOutTime and then raising _EvEndShowing.
		this.m_fTimer += Time.unscaledDeltaTime;
		if (this.m_fTimer < this._FadeInOutTime)
		{
			this.SetBlend(this.m_fTimer / this._FadeInOutTime);
		}
		else
		{
			this.m_fTimer = this._FadeInOutTime;
			this.SetBlend(1f);
			this.m_eState = DialogFadeMoveInOut.EState.ACTIVE_GLOW;
			this.m_fActiveTimer = 0f;
			if (this._EvEndShowing != null)
			{
				this._EvEndShowing();
			}
		}
	}

	protected virtual void UpdateActive()
	{
	}

	/// <summary>
	/// The eased curve value for fBlend drives both position and alpha. For example, if the curve
	/// gives 0.5, the transform sits halfway along m_vDir and each entry receives alpha 0.5 before
	/// its own max-alpha scaling. Only the alpha of the color passed on is used, because
	/// ColorData.SetColor re-reads RGB from the component.
	/// </summary>
	private void SetBlend(float fBlend)
	{
		this.m_COTransform.localPosition = this._PositionFrom + this.m_vDir * this._Animation.Evaluate(fBlend);
		float a = this._Animation.Evaluate(fBlend);
		for (int i = 0; i < this.m_vColorData.Length; i++)
		{
			DialogFadeMoveInOut.ColorData colorData = this.m_vColorData[i];
			Color color = colorData.Color;
			color.a = a;
			colorData.SetColor(this._ColorID, color);
		}
	}

	/// <summary>
	/// Jumps straight to the end state of a fade without running it and without raising either end
	/// event.
	/// </summary>
	public override void SetVisible(bool bVisible)
	{
		if (bVisible)
		{
			this.SetBlend(this._Animation.Evaluate(1f));
			this.m_eState = DialogFadeMoveInOut.EState.ACTIVE_GLOW;
			base.gameObject.SetActive(true);
			this.m_fTimer = this._FadeInOutTime;
		}
		else
		{
			this.SetBlend(0f);
			this.m_eState = DialogFadeMoveInOut.EState.HIDE_GLOW;
			base.gameObject.SetActive(false);
			this.m_fTimer = 0f;
		}
	}

	public override void ResetComponent()
	{
		this.SetVisible(false);
	}

	/// <summary>
	/// Only the first matching entry is changed. The new cap reaches the component at the next
	/// SetBlend or SetColor, since the MaxAlpha setter only lowers the cached alpha.
	/// </summary>
	public void SetMaxAlpha(Renderer coRenderer, float fMaxAlpha)
	{
		for (int i = 0; i < this.m_vColorData.Length; i++)
		{
			if (this.m_vColorData[i].CORenderer == coRenderer)
			{
				this.m_vColorData[i].MaxAlpha = fMaxAlpha;
				break;
			}
		}
	}

	/// <summary>
	/// Indices at or past the array length are ignored; see m_vColorData for the ordering.
	/// </summary>
	public void SetMaxAlpha(int nIndex, float fMaxAlpha)
	{
		if (nIndex < this.m_vColorData.Length)
		{
			this.m_vColorData[nIndex].MaxAlpha = fMaxAlpha;
		}
	}

	public void SetMaxAlpha(TextMesh coTextMesh, float fMaxAlpha)
	{
		for (int i = 0; i < this.m_vColorData.Length; i++)
		{
			if (this.m_vColorData[i].COTextMesh == coTextMesh)
			{
				this.m_vColorData[i].MaxAlpha = fMaxAlpha;
				break;
			}
		}
	}

	/// <summary>
	/// Only the alpha of vColor takes effect, scaled by the entry's max alpha; the RGB stays
	/// whatever the component already has.
	/// </summary>
	public void SetColor(Renderer coRenderer, Color vColor)
	{
		for (int i = 0; i < this.m_vColorData.Length; i++)
		{
			if (this.m_vColorData[i].CORenderer == coRenderer)
			{
				this.m_vColorData[i].SetColor(this._ColorID, vColor);
				break;
			}
		}
	}

	public void SetColor(Renderer coRenderer, Color vColor, float fMaxAlpha)
	{
		for (int i = 0; i < this.m_vColorData.Length; i++)
		{
			if (this.m_vColorData[i].CORenderer == coRenderer)
			{
				this.m_vColorData[i].MaxAlpha = fMaxAlpha;
				this.m_vColorData[i].SetColor(this._ColorID, vColor);
				break;
			}
		}
	}

	public void SetColor(TextMesh coTextMesh, Color vColor)
	{
		for (int i = 0; i < this.m_vColorData.Length; i++)
		{
			if (this.m_vColorData[i].COTextMesh == coTextMesh)
			{
				this.m_vColorData[i].SetColor(this._ColorID, vColor);
				break;
			}
		}
	}

	public void SetColor(TextMesh coTextMesh, Color vColor, float fMaxAlpha)
	{
		for (int i = 0; i < this.m_vColorData.Length; i++)
		{
			if (this.m_vColorData[i].COTextMesh == coTextMesh)
			{
				this.m_vColorData[i].MaxAlpha = fMaxAlpha;
				this.m_vColorData[i].SetColor(this._ColorID, vColor);
				break;
			}
		}
	}

	/// <summary>
	/// Wraps every mesh renderer, text mesh and sprite renderer under go, inactive ones included,
	/// and appends them to the faded set. The current blend is then reapplied so the new parts
	/// match the dialog's state. Entries are not checked for duplicates, so adding the same object
	/// twice wraps its components twice.
	/// </summary>
	public void AddGameObject(GameObject go)
	{
		List<Renderer> list = new List<Renderer>();
		List<TextMesh> list2 = new List<TextMesh>();
		List<SpriteRenderer> list3 = new List<SpriteRenderer>();
		list.AddRange(go.GetComponentsInChildren<MeshRenderer>(true));
		list2.AddRange(go.GetComponentsInChildren<TextMesh>(true));
		list3.AddRange(go.GetComponentsInChildren<SpriteRenderer>(true));
		for (int i = 0; i < list2.Count; i++)
		{
			// A TextMesh draws through a MeshRenderer, which the renderer query also returns;
			// removing it leaves that component wrapped once, as a text mesh.
			list.Remove(list2[i].GetComponent<Renderer>());
		}
		for (int j = 0; j < list3.Count; j++)
		{
			list.Remove(list3[j].GetComponent<Renderer>());
		}
		// Walking backwards keeps RemoveAt from skipping the element that shifts into the freed
		// slot.
		for (int k = list.Count - 1; k >= 0; k--)
		{
			if (!list[k].sharedMaterial || (!list[k].sharedMaterial.HasProperty(this._ColorID) && list[k].sharedMaterial.HasProperty("_Color") && list[k].sharedMaterial.HasProperty("_TintColor")))
			{
				MonoBehaviour.print("material " + list[k].name + " nie ma materialu z colorem o ID " + this._ColorID);
				list.RemoveAt(k);
			}
		}
		List<DialogFadeMoveInOut.ColorData> list4 = new List<DialogFadeMoveInOut.ColorData>(this.m_vColorData);
		for (int l = 0; l < list.Count; l++)
		{
			list4.Add(new DialogFadeMoveInOut.ColorData(list[l], this._ColorID));
		}
		for (int m = 0; m < list2.Count; m++)
		{
			list4.Add(new DialogFadeMoveInOut.ColorData(list2[m]));
		}
		for (int n = 0; n < list3.Count; n++)
		{
			list4.Add(new DialogFadeMoveInOut.ColorData(list3[n]));
		}
		this.m_vColorData = list4.ToArray();
		this.SetBlend(this.Alpha);
	}

	/// <summary>
	/// Collects components the same way as AddGameObject and deletes every entry that wraps one of
	/// them, duplicates included. No blend is reapplied, so removed components keep their last
	/// color.
	/// </summary>
	public void RemoveGameObject(GameObject go)
	{
		List<Renderer> list = new List<Renderer>();
		List<TextMesh> list2 = new List<TextMesh>();
		List<SpriteRenderer> list3 = new List<SpriteRenderer>();
		list.AddRange(go.GetComponentsInChildren<MeshRenderer>(true));
		list2.AddRange(go.GetComponentsInChildren<TextMesh>(true));
		list3.AddRange(go.GetComponentsInChildren<SpriteRenderer>(true));
		for (int i = 0; i < list2.Count; i++)
		{
			list.Remove(list2[i].GetComponent<Renderer>());
		}
		for (int j = 0; j < list3.Count; j++)
		{
			list.Remove(list3[j].GetComponent<Renderer>());
		}
		for (int k = list.Count - 1; k >= 0; k--)
		{
			if (!list[k].sharedMaterial || (!list[k].sharedMaterial.HasProperty(this._ColorID) && list[k].sharedMaterial.HasProperty("_Color") && list[k].sharedMaterial.HasProperty("_TintColor")))
			{
				MonoBehaviour.print("material " + list[k].name + " nie ma materialu z colorem o ID " + this._ColorID);
				list.RemoveAt(k);
			}
		}
		List<DialogFadeMoveInOut.ColorData> list4 = new List<DialogFadeMoveInOut.ColorData>(this.m_vColorData);
		for (int l = 0; l < list.Count; l++)
		{
			for (int m = list4.Count - 1; m >= 0; m--)
			{
				if (list4[m].CORenderer == list[l])
				{
					list4.RemoveAt(m);
				}
			}
		}
		for (int n = 0; n < list2.Count; n++)
		{
			for (int num = list4.Count - 1; num >= 0; num--)
			{
				if (list4[num].COTextMesh == list2[n])
				{
					list4.RemoveAt(num);
				}
			}
		}
		for (int num2 = 0; num2 < list3.Count; num2++)
		{
			for (int num3 = list4.Count - 1; num3 >= 0; num3--)
			{
				if (list4[num3].COSpriteRenderer == list3[num2])
				{
					list4.RemoveAt(num3);
				}
			}
		}
		this.m_vColorData = list4.ToArray();
	}

	/// <summary>
	/// Sets the timer to the fade's endpoint and runs one step, which completes the transition and
	/// raises its end event; active and hidden states are left as they are.
	/// </summary>
	public override void FastForward()
	{
		switch (this.m_eState)
		{
		case DialogFadeMoveInOut.EState.FADE_IN_GLOW:
			this.m_fTimer = this._FadeInOutTime;
			this.UpdateFadeInGlow();
			break;
		case DialogFadeMoveInOut.EState.FADE_OUT_GLOW:
			this.m_fTimer = 0f;
			this.UpdateFadeOutGlow();
			break;
		}
	}

	public override float FadeTime
	{
		get
		{
			return this._FadeInOutTime;
		}
		// Rescales the timer to keep the fade's progress, for example 0.25 of a 0.5 fade becomes
		// 0.5 of a new 1.0 fade.
		set
		{
			this.m_fTimer = this.m_fTimer / this._FadeInOutTime * value;
			this._FadeInOutTime = value;
		}
	}

	public void PrintRendererData(Renderer coRenderer)
	{
		for (int i = 0; i < this.m_vColorData.Length; i++)
		{
			if (this.m_vColorData[i].CORenderer == coRenderer)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Editor menu action that fills the serialized arrays from children; Awake builds its entries
	/// from these arrays, so it must have run before play.
	/// </summary>
	[ContextMenu("Find Renderers")]
	public void FindRenderers()
	{
		List<Renderer> list = new List<Renderer>();
		list.AddRange(base.gameObject.GetComponentsInChildren<MeshRenderer>(true));
		this._TextRenderers = base.gameObject.GetComponentsInChildren<TextMesh>(true);
		this._SpriteRenderers = base.gameObject.GetComponentsInChildren<SpriteRenderer>(true);
		for (int i = 0; i < this._TextRenderers.Length; i++)
		{
			list.Remove(this._TextRenderers[i].GetComponent<Renderer>());
		}
		for (int j = 0; j < this._SpriteRenderers.Length; j++)
		{
			list.Remove(this._SpriteRenderers[j].GetComponent<Renderer>());
		}
		for (int k = list.Count - 1; k >= 0; k--)
		{
			if (!list[k].sharedMaterial || (!list[k].sharedMaterial.HasProperty(this._ColorID) && list[k].sharedMaterial.HasProperty("_Color") && list[k].sharedMaterial.HasProperty("_TintColor")))
			{
				MonoBehaviour.print("material " + list[k].name + " nie ma materialu z colorem o ID " + this._ColorID);
				list.RemoveAt(k);
			}
		}
		this._Renderers = list.ToArray();
	}

	/// <summary>
	/// Wraps exactly one renderer, text mesh or sprite renderer, with its last written color and an
	/// alpha cap that scales every alpha written through SetColor.
	/// </summary>
	private class ColorData
	{
		private Color m_vColor;

		private Renderer m_CORenderer;

		private TextMesh m_COTextMesh;

		private SpriteRenderer m_COSpriteRenderer;

		private float m_fMaxAlpha = 1f;

		/// <summary>
		/// The cap starts at the material's own alpha, so a fully faded-in dialog restores that
		/// alpha, for example 0.6 rather than 1. The sprite constructor does the same, while the
		/// text constructor leaves the cap at 1.
		/// </summary>
		public ColorData(Renderer coRenderer, string strColorID)
		{
			this.m_CORenderer = coRenderer;
			this.m_vColor = this.GetMaterialColor(this.m_CORenderer, strColorID);
			this.MaxAlpha = this.m_vColor.a;
		}

		public ColorData(TextMesh coText)
		{
			this.m_COTextMesh = coText;
			this.m_vColor = this.m_COTextMesh.color;
		}

		public ColorData(SpriteRenderer coSprite)
		{
			this.m_COSpriteRenderer = coSprite;
			this.m_vColor = this.m_COSpriteRenderer.color;
			this.MaxAlpha = this.m_vColor.a;
		}

		public Color Color
		{
			get
			{
				return this.m_vColor;
			}
		}

		public float MaxAlpha
		{
			get
			{
				return this.m_fMaxAlpha;
			}
			set
			{
				this.m_fMaxAlpha = value;
				if (this.m_vColor.a > this.m_fMaxAlpha)
				{
					this.m_vColor.a = this.m_fMaxAlpha;
				}
			}
		}

		public float Alpha
		{
			// Clamps the cached alpha to the cap without writing it to the component.
			set
			{
				if (value <= this.m_fMaxAlpha)
				{
					this.m_vColor.a = value;
				}
				else
				{
					this.m_vColor.a = this.m_fMaxAlpha;
				}
			}
		}

		public TextMesh COTextMesh
		{
			get
			{
				return this.m_COTextMesh;
			}
		}

		public Renderer CORenderer
		{
			get
			{
				return this.m_CORenderer;
			}
		}

		public SpriteRenderer COSpriteRenderer
		{
			get
			{
				return this.m_COSpriteRenderer;
			}
		}

		/// <summary>
		/// Scales the requested alpha by the cap, for example 0.5 with a cap of 0.6 gives 0.3. It
		/// then writes that alpha onto the component's current color, using the first wrapped
		/// component that still exists.
		/// </summary>
		public void SetColor(string strColorID, Color vColor)
		{
			vColor.a *= this.m_fMaxAlpha;
			if (this.m_CORenderer)
			{
				this.m_vColor = this.GetMaterialColor(this.m_CORenderer, strColorID);
				this.m_vColor.a = vColor.a;
				this.SetMaterialColor(this.m_CORenderer, this.m_vColor, strColorID);
			}
			else if (this.m_COTextMesh)
			{
				this.m_vColor = this.m_COTextMesh.color;
				this.m_vColor.a = vColor.a;
				this.m_COTextMesh.color = this.m_vColor;
			}
			else if (this.m_COSpriteRenderer)
			{
				this.m_vColor = this.m_COSpriteRenderer.color;
				this.m_vColor.a = vColor.a;
				this.m_COSpriteRenderer.color = this.m_vColor;
			}
		}

		/// <summary>
		/// Tries the requested property, then _Color, then _TintColor, and writes nothing if none
		/// exist. Reading coRenderer.material gives the renderer its own material instance, so
		/// shared materials are not tinted.
		/// </summary>
		public void SetMaterialColor(Renderer coRenderer, Color coColor, string strColorID)
		{
			Material material = coRenderer.material;
			if (material.HasProperty(strColorID))
			{
				material.SetColor(strColorID, coColor);
			}
			else if (strColorID != "_Color" && material.HasProperty("_Color"))
			{
				material.color = coColor;
			}
			else if (strColorID != "_TintColor" && material.HasProperty("_TintColor"))
			{
				material.SetColor("_TintColor", coColor);
			}
		}

		/// <summary>
		/// Uses the same fallback order as SetMaterialColor, returning white when no color property
		/// is found.
		/// </summary>
		public Color GetMaterialColor(Renderer coRenderer, string strColorID)
		{
			Material material = coRenderer.material;
			if (material.HasProperty(strColorID))
			{
				return material.GetColor(strColorID);
			}
			if (strColorID != "_Color" && material.HasProperty("_Color"))
			{
				return material.color;
			}
			if (strColorID != "_TintColor" && material.HasProperty("_TintColor"))
			{
				return material.GetColor("_TintColor");
			}
			return Color.white;
		}
	}
}
