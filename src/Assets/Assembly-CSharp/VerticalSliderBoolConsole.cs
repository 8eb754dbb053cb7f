/*
 * Moves an indicator between two local positions to show an on/off value, easing toward the target
 * each frame. Setting Value enables the component so Update can animate. SetValueNow jumps
 * straight to the target and disables the component. Visibility goes through the fade dialog when
 * one is assigned, otherwise through the GameObject.
 */
using UnityEngine;

public class VerticalSliderBoolConsole : MonoBehaviour
{
	public DialogInOut _FadeInOut;

	public Vector3 _MinLocalPos;

	public Vector3 _MaxLocalPos;

	public Transform _Indicator;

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

	public bool Value
	{
		get
		{
			return m_fValue > 0f;
		}
		set
		{
			m_fValue = ((!value) ? 0 : 1);
			base.enabled = true;
		}
	}

	private void Awake()
	{
		base.enabled = false;
	}

	private void Update()
	{
		// Update never disables itself, so after Value is set it keeps lerping until SetValueNow
		// runs or the component is disabled elsewhere.
		m_fCurrentValue = Mathf.Lerp(m_fCurrentValue, m_fValue, _LerpSpeed * Time.deltaTime);
		SetCurrentValue(m_fCurrentValue);
	}

	public void SetValueNow(bool bValue)
	{
		m_fValue = ((!bValue) ? 0 : 1);
		SetCurrentValue(m_fValue);
		base.enabled = false;
	}

	private void SetCurrentValue(float fValue)
	{
		m_fCurrentValue = fValue;
		_Indicator.localPosition = Vector3.Lerp(_MinLocalPos, _MaxLocalPos, m_fCurrentValue);
	}
}
