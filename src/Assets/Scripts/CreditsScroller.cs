/*
 * Scrolls a credits object upward at _ScrollSpeed units per second of scaled time and loops it
 * back to its starting height once it passes _MaxPosY, with a fade controlling visibility.
 */
using UnityEngine;

public class CreditsScroller : MonoBehaviour
{
	public DialogFadeInOut _Fade;
	public GameObject _Scroll;
	public float _ScrollSpeed = 1.0f;
	public float _MaxPosY = 1.0f;
	public Vector3 _StartShowingPos;

	private Vector3 m_vInitScrollPos;
	private Transform m_COTransform;

	public bool Visible
	{
		set
		{
			// Only a change from hidden to visible jumps the scroll to _StartShowingPos;
			// SetVisible below never repositions.
			if(value && _Fade.Visible == false)
			{
				m_COTransform.localPosition = _StartShowingPos;
			}

			_Fade.Visible = value;
		}
	}

	public void SetVisible(bool bVisible)
	{
		_Fade.SetVisible(bVisible);
	}
	
	void Awake()
	{
		m_COTransform = _Scroll.transform;
		m_vInitScrollPos = m_COTransform.localPosition;
	}
	
	void Update()
	{
		Move(_ScrollSpeed * Time.deltaTime);
	}
	
	public void Move(float fDelta) 
	{ 
		m_COTransform.localPosition += Vector3.up*fDelta;
		
		if(m_COTransform.localPosition.y > _MaxPosY)
		{
			m_COTransform.localPosition = m_vInitScrollPos;
		}
        else if(m_COTransform.localPosition.y < m_vInitScrollPos.y)
		{
			// A negative delta that drops below the start also snaps back to it.
			m_COTransform.localPosition = m_vInitScrollPos;
		}
	}
}
