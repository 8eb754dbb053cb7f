/*
 * Vertical picker that stacks TextMesh items under a root and scrolls the root so the chosen item
 * sits at the centre. Each frame the root lerps toward its destination. Each item's alpha, scale
 * and colour follow its vertical distance from the centre through two curves, and the alpha is
 * also registered with the fade dialog as that item's maximum alpha. A right indicator follows the
 * selected item's text width. SetItems rebuilds the items from strings; Value scrolls smoothly,
 * while SetValueNow jumps.
 */
using System.Collections.Generic;
using UnityEngine;

public class VerticalSliderStringsConsole : MonoBehaviour
{
	public DialogFadeInOut _FadeInOut;

	public Transform _Root;

	public TextMesh[] _Items;

	public AnimationCurve _FadeCurve;

	public AnimationCurve _CharacterSizeCurve;

	public Vector3 _MinCharacterScale;

	public Vector3 _MaxCharacterScale;

	public Transform _IndicatorLeft;

	public Transform _IndicatorRight;

	public float _IndicatorRightOffset;

	public GameObject _PrefabItem;

	public float _FadeDistance = 10f;

	public float _LerpSpeed = 10f;

	public Color _ColorItemSelected = Color.white;

	public Color _ColorItemNotSelected = Color.white;

	protected int m_nValue;

	protected int m_nPrevValue;

	/// <summary>
	/// This is the negated position of the selected item, so moving the root here centres that
	/// item.
	/// </summary>
	protected Vector3 m_vDestPos = Vector3.zero;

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
		// Showing from hidden snaps to the current value first, and showing while already visible
		// resumes Update. Hiding applies the final item alphas and stops Update before the fade
		// starts.
		set
		{
			if (_FadeInOut != null)
			{
				if (value)
				{
					if (!_FadeInOut.Visible)
					{
						SetValueNow(Value);
					}
					else
					{
						base.enabled = true;
					}
				}
				else
				{
					float t = 1f;
					for (int i = 0; i < _Items.Length; i++)
					{
						t = Mathf.Clamp01(Mathf.Abs((_Items[i].transform.localPosition + _Root.localPosition).y / _FadeDistance));
						SetItemAlpha(t, _Items[i]);
					}
					base.enabled = false;
				}
				_FadeInOut.Visible = value;
			}
			else
			{
				base.enabled = value;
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
			if (!bVisible)
			{
				base.enabled = false;
			}
		}
	}

	public int Value
	{
		get
		{
			return m_nValue;
		}
		set
		{
			// Changes are ignored while a fade dialog exists but is not active. The value is
			// clamped to the item range; with five items, 7 becomes 4.
			if (!(_FadeInOut != null) || _FadeInOut.IsActive)
			{
				value = Mathf.Clamp(value, 0, _Items.Length - 1);
				if (m_nValue != value)
				{
					m_nPrevValue = m_nValue;
					m_nValue = value;
					SetCurrentValue(m_nValue);
					base.enabled = true;
				}
			}
		}
	}

	public int MaxValue
	{
		get
		{
			return _Items.Length - 1;
		}
	}

	/// <summary>
	/// Subscribes so that when the fade dialog finishes showing, the item alphas are reset and
	/// recomputed.
	/// </summary>
	private void Awake()
	{
		base.enabled = false;
		_FadeInOut._EvEndShowing += EvEndShowing;
	}

	private void Update()
	{
		_Root.localPosition = Vector3.Lerp(_Root.localPosition, m_vDestPos, _LerpSpeed * Time.deltaTime);
		UpdateFade();
	}

	public virtual void SetValueNow(int nValue)
	{
		if (_Items.Length > 0)
		{
			nValue = Mathf.Clamp(nValue, 0, _Items.Length - 1);
			m_nPrevValue = nValue;
			m_nValue = nValue;
			// For example, an item at local y = -24 puts the root at y = 24.
			m_vDestPos = _Items[m_nValue].transform.localPosition * -1f;
			_Root.localPosition = m_vDestPos;
			for (int i = 0; i < _Items.Length; i++)
			{
				// t is the item's distance from the centre divided by _FadeDistance, clamped to
				// 0..1. It is 0 at the centre; with a fade distance of 10, an item 12 units away
				// gives 1.2, which clamps to 1.
				float t = Mathf.Clamp01(Mathf.Abs((_Items[i].transform.localPosition + _Root.localPosition).y / _FadeDistance));
				SetItemMaxAlpha(t, _Items[i]);
			}
			// The indicator sits after the text width scaled by _MaxCharacterScale plus the
			// offset, and is set only when the text has a positive width.
			if (_IndicatorRight != null && ((UnityEngine.Component)_Items[m_nValue]).renderer.bounds.size.x > 0f)
			{
				_IndicatorRight.transform.localPosition = _IndicatorLeft.transform.localPosition + new Vector3(((UnityEngine.Component)_Items[m_nValue]).renderer.bounds.size.x * _MaxCharacterScale.x + _IndicatorRightOffset, 0f, 0f);
			}
		}
		base.enabled = false;
	}

	protected virtual void SetCurrentValue(int nValue)
	{
		m_vDestPos = _Items[nValue].transform.localPosition * -1f;
	}

	private void UpdateFade()
	{
		float t = 0f;
		for (int i = 0; i < _Items.Length; i++)
		{
			t = Mathf.Clamp01(Mathf.Abs((_Items[i].transform.localPosition + _Root.localPosition).y / _FadeDistance));
			SetItemAlpha(t, _Items[i]);
		}
		if (!(_IndicatorRight != null))
		{
			return;
		}
		// Here the width is divided by the item's current scale, and the indicator eases with a
		// factor taken from the size curve at the selected item's distance.
		t = Mathf.Clamp01(Mathf.Abs((_Items[m_nValue].transform.localPosition + _Root.localPosition).y / _FadeDistance));
		_IndicatorRight.transform.localPosition = Vector3.Lerp(_IndicatorRight.transform.localPosition, _IndicatorLeft.transform.localPosition + new Vector3(((UnityEngine.Component)_Items[m_nValue]).renderer.bounds.size.x / _Items[m_nValue].transform.localScale.x + _IndicatorRightOffset, 0f, 0f), _CharacterSizeCurve.Evaluate(t));
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawWireCube(base.transform.position, new Vector3(_FadeDistance, _FadeDistance, 1f));
	}

	/// <summary>
	/// Max alpha is raised to 1 first, so UpdateFade can set the alpha that matches each item's
	/// position.
	/// </summary>
	private void EvEndShowing()
	{
		for (int i = 0; i < _Items.Length; i++)
		{
			_FadeInOut.SetMaxAlpha(_Items[i], 1f);
		}
		UpdateFade();
	}

	/// <summary>
	/// Sets the visible alpha and the dialog's max alpha. SetItemMaxAlpha below sets only the max
	/// and leaves the current alpha to the fade dialog.
	/// </summary>
	protected virtual void SetItemAlpha(float fPercent, TextMesh coTextMesh)
	{
		float a = _FadeCurve.Evaluate(fPercent);
		coTextMesh.SetAlphaKeepColor(a);
		_FadeInOut.SetMaxAlpha(coTextMesh, a);
		((UnityEngine.Component)coTextMesh).transform.localScale = Vector3.Lerp(_MinCharacterScale, _MaxCharacterScale, _CharacterSizeCurve.Evaluate(fPercent));
		coTextMesh.SetColorKeepAlpha(Color.Lerp(_ColorItemNotSelected, _ColorItemSelected, _CharacterSizeCurve.Evaluate(fPercent)));
	}

	protected virtual void SetItemMaxAlpha(float fPercent, TextMesh coTextMesh)
	{
		float a = _FadeCurve.Evaluate(fPercent);
		_FadeInOut.SetMaxAlpha(coTextMesh, a);
		((UnityEngine.Component)coTextMesh).transform.localScale = Vector3.Lerp(_MinCharacterScale, _MaxCharacterScale, _CharacterSizeCurve.Evaluate(fPercent));
		coTextMesh.SetColorKeepAlpha(Color.Lerp(_ColorItemNotSelected, _ColorItemSelected, _CharacterSizeCurve.Evaluate(fPercent)));
	}

	/// <summary>
	/// Works only when a prefab is assigned. Old items are removed from the fade dialog and
	/// destroyed; then one item per string is made at y = -12 * i, keeping the prefab's x and z
	/// (the third item sits at y = -24). The new items are registered at the end. The value and
	/// root position are left as they were.
	/// </summary>
	public virtual void SetItems(string[] tItems)
	{
		if (_PrefabItem != null)
		{
			for (int num = _Items.Length - 1; num >= 0; num--)
			{
				_FadeInOut.RemoveTextMesh(_Items[num]);
				Object.Destroy(((Component)_Items[num]).gameObject);
			}
			List<TextMesh> list = new List<TextMesh>();
			for (int i = 0; i < tItems.Length; i++)
			{
				GameObject gameObject = Object.Instantiate(_PrefabItem) as GameObject;
				gameObject.transform.SetParent(_Root, false);
				gameObject.transform.localPosition = new Vector3(_PrefabItem.transform.position.x, -12 * i, _PrefabItem.transform.position.z);
				TextMesh component = gameObject.GetComponent<TextMesh>();
				component.text = tItems[i];
				list.Add(component);
			}
			_Items = list.ToArray();
			for (int j = 0; j < _Items.Length; j++)
			{
				_FadeInOut.AddTextMesh(_Items[j]);
			}
		}
	}
}
