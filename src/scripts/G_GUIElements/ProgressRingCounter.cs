/*
 * Counts a number and sweeps a ring texture from a start value to an end value in real time, at
 * one unit per second. StartCounter sets the range, resets the timer and enables the component.
 * Update advances the counter until the end, then snaps to the final state, disables itself and
 * raises EventCounterCompleted. Visibility goes through DialogInOut when one is assigned, and
 * otherwise through the GameObject.
 */
using UnityEngine;

public class ProgressRingCounter : MonoBehaviour
{
	public DialogInOut _ComponentInOut;

	public Renderer _ProgressRing;

	public TextMesh _Counter;
	
	public event System.Action EventCounterCompleted;
	
	float m_fStartCounterVal = 0f;
	float m_fEndCounterVal = 1f;
	float m_fTimer = 0f;
	/// <summary>
	/// Duration in seconds, equal to the distance between the two values.
	/// </summary>
	float m_fDelta = 1f;

	bool m_bCounterVisible = true;
//=============================================
	public virtual bool Visible
	{
		get
		{
		    if (_ComponentInOut)
			{
				return _ComponentInOut.Visible;	
			}	
			else
			{
				return gameObject.activeInHierarchy;
			}
		}
		
		set
		{
		    if (_ComponentInOut)
			{
				_ComponentInOut.Visible = value;
			}	
			else
			{
				gameObject.SetActive(value);
			}
		}
	}
	
	public void SetVisible(bool bVisble)
	{
	    if (_ComponentInOut)
		{
			_ComponentInOut.SetVisible(bVisble);
		}	
		else
		{
			gameObject.SetActive(bVisble);
		}
	}	
	
//=============================================
	void Awake()
	{
		// Kept disabled so that Update runs only after StartCounter.
		enabled = false;
	}

	void Update()
	{
		// Unscaled time keeps the counter moving when the time scale is 0.
		m_fTimer += Time.unscaledDeltaTime;
		
		
		if (m_fTimer <= m_fDelta)
		{
			float fPerc = m_fTimer / m_fDelta;
			
			
			if (m_bCounterVisible)
			{
				// CeilToInt rounds values up while counting: 0→10 at 2.5 s shows 3.
				_Counter.text = Mathf.CeilToInt(Mathf.Lerp(m_fStartCounterVal, m_fEndCounterVal, fPerc)).ToString();
			}

			if (m_fEndCounterVal > m_fStartCounterVal)
			{
				// The offset runs from -0.5 to 0.5 when counting up and from 0.5 to -0.5 when
				// counting down.
				_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + fPerc, 0f));
			}
			else
			{
				_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(0.5f - fPerc, 0f));
			}
		}
		else
		{
			m_fTimer = m_fDelta;
			
			
			if (m_bCounterVisible)
			{
				_Counter.text = Mathf.RoundToInt(m_fEndCounterVal).ToString();
			}

			if (m_fEndCounterVal > m_fStartCounterVal)
			{
				_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(0.5f, 0f));
			}
			else
			{
				_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.5f, 0f));
			}
			
			
			enabled = false;

			if (EventCounterCompleted != null)
			{
				EventCounterCompleted();
			}	
		}
	}

	public void StartCounter(float fFrom, float fTo, bool bShowCounter = true)
	{
		m_bCounterVisible = bShowCounter;
		_Counter.gameObject.SetActive(m_bCounterVisible);

		m_fStartCounterVal = fFrom;
		m_fEndCounterVal = fTo;
		m_fTimer = 0f;
		
		// 3→8 takes 5 s; when from equals to, the first frame with nonzero time goes straight to
		// completion.
		m_fDelta = Mathf.Abs(fTo - fFrom);
	
		_Counter.text = Mathf.RoundToInt(m_fStartCounterVal).ToString();


		if (m_fEndCounterVal > m_fStartCounterVal)
		{
			_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.5f, 0f));
		}
		else
		{
			_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(0.5f, 0f));
		}
		
		enabled = true;
	}

	public void StopCounter()
	{
		enabled = false;
	}

	/// <summary>
	/// Restores the start display and stops without raising EventCounterCompleted.
	/// </summary>
	public void ResetCounter()
	{
		if (m_fEndCounterVal > m_fStartCounterVal)
		{
			_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.5f, 0f));
		}
		else
		{
			_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(0.5f, 0f));
		}		
		
		_Counter.text = Mathf.RoundToInt(m_fStartCounterVal).ToString();		
		m_fTimer = 0f;
		enabled = false;
	}
}
