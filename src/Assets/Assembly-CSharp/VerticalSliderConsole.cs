/*
 * Shows a value from 0 to 1 as an indicator position between two local points and as a scrolled
 * value-bar texture, easing toward the target. Easing uses unscaled time, so the slider still
 * animates when the time scale is zero. Setting Value enables Update, and SetValueNow jumps and
 * disables it.
 */
using UnityEngine;

public class VerticalSliderConsole : MonoBehaviour
{
	public DialogInOut _FadeInOut;

	public Vector3 _MinLocalPos;

	public Vector3 _MaxLocalPos;

	public Transform _Indicator;

	public Renderer _RendererValueBar;

	public float _LerpSpeed = 10f;

	private float m_fCurrentValue;

	private float m_fValue;

	public bool Visible
	{
		get
		{
			if (_FadeInOut != null)
			{
				return _FadeInOut.Visible;
			}
			return base.gameObject.activeSelf;
		}
		set
		{
			if (_FadeInOut != null)
			{
				_FadeInOut.Visible = value;
			}
			else
			{
				base.gameObject.SetActive(value);
			}
		}
	}

	public void SetVisible(bool bVisible)
	{
		if (_FadeInOut != null)
		{
			_FadeInOut.SetVisible(bVisible);
		}
		else
		{
			base.gameObject.SetActive(bVisible);
		}
	}

	public float Value
	{
		get
		{
			return m_fValue;
		}
		set
		{
			// The value is clamped to 0..1, and only a changed value re-enables Update.
			value = Mathf.Clamp01(value);
			if (m_fValue != value)
			{
				m_fValue = value;
				base.enabled = true;
			}
		}
	}

	private void Awake()
	{
		base.enabled = false;
	}

	private void Update()
	{
		m_fCurrentValue = Mathf.Lerp(m_fCurrentValue, m_fValue, _LerpSpeed * Time.unscaledDeltaTime);
		SetCurrentValue(m_fCurrentValue);
	}

	public void SetValueNow(float fValue)
	{
		fValue = Mathf.Clamp01(fValue);
		m_fValue = fValue;
		SetCurrentValue(fValue);
		base.enabled = false;
	}

	private void SetCurrentValue(float fValue)
	{
		m_fCurrentValue = fValue;
		_Indicator.localPosition = Vector3.Lerp(_MinLocalPos, _MaxLocalPos, m_fCurrentValue);
		// The bar texture scrolls vertically by half the value; a value of 1 gives an offset of
		// -0.5.
		_RendererValueBar.material.mainTextureOffset = new Vector2(0f, -0.5f * m_fCurrentValue);
	}
}
