/*
 * Stores a slider value and the value it replaced, and lets subclasses raise the change event.
 */
using UnityEngine;

public class TSlider : TDialogComponent
{
	protected float m_fValue = -1.0f;
	protected float m_fPrevValue = -1.0f;
	
	public event System.Action<float> EventValueChanged;
	
	public virtual float Value
	{
		get
		{
			return m_fValue;
		}
		set
		{
			// Equal assignments are skipped, so PrevValue keeps the value from the last real
			// change.
			if(value != m_fValue)
			{
				m_fPrevValue = m_fValue;
				m_fValue = value;
			}
		}
	}
	
	public virtual float PrevValue
	{
		get
		{
			return m_fPrevValue;
		}
		set
		{
			m_fPrevValue = value;
		}
	}
	
	/// <summary>
	/// The Value setter doesn't call this.
	/// </summary>
	protected void FireEventValueChanged()
	{
		if(EventValueChanged != null)
			EventValueChanged(m_fValue);
	}
}
