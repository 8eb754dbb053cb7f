/*
 * Types a message into a text mesh one character at a time after the dialog fades in and an intro
 * animation plays, then blinks it, raises EventEndShowingMsg and hides it after a delay. Show
 * resets the state and keeps Update disabled. EvEndAnimation enables Update, which reveals
 * characters until the end of the message. The blinker's stop event then drives the delayed hide.
 */
using UnityEngine;
using System.Collections;

public class DialogSelectStageMsg : MonoBehaviour {
	public DialogFadeInOut _DialogFadeInOut;
	public float _TimeShowingText = 0.5f;
	public float _DelayToHideMsg = 2;
	public Animation _Anim;
	public TextMesh _Message;
	public BlinkGameObject _Blinking;
	
	bool m_bEnabled = true;

	int m_nCurrentIndex;

	float m_fTimeForOneLetter = 0.1f;
	/// <summary>
	/// These hold the start and end of the next markup tag, or -1 when none is known; Update
	/// appends that tag to partial text so the markup stays closed.
	/// </summary>
	int m_nStartFormattedIndex = -1;
	int m_nLastFormattedIndex = -1;
	float m_fTimer;

	string m_strMessageToShow;

	public event System.Action EventEndShowingMsg;

	public bool Enabled {
		get { return m_bEnabled; }
		set { m_bEnabled = value; }
	}

	public bool Visible {
		get { return _DialogFadeInOut.Visible; }
		set { 
			// Hiding cancels a pending DelayedHide and stops the blinker before the fade-out.
			if(!value)
			{
				_Blinking.EventStoppedBlinking -= EvEndBlinking;
				StopAllCoroutines();
				_Blinking.Stop();
			}
			_DialogFadeInOut.Visible = value;
		}
	}

	void Awake()
	{
		_DialogFadeInOut._EvEndShowing += EvEndShowing;
		_DialogFadeInOut._EvEndHiding += EvEndHiding;
	}

	void Update()
	{
		m_fTimer += Time.deltaTime;
		if(m_fTimer >= m_fTimeForOneLetter)
		{
			m_fTimer -= m_fTimeForOneLetter;
			// For "a<b>cd</b>", at index 1 this jumps to 4 and finds the tag at 6..9, so the text
			// shows "a<b>c</b>". The increment to 5 then equals start-1 and jumps to 9, so the
			// next tick shows everything.
			if(m_strMessageToShow[m_nCurrentIndex] == '<' && m_nCurrentIndex > m_nStartFormattedIndex)
			{
				m_nCurrentIndex = m_strMessageToShow.IndexOf('>',m_nCurrentIndex+1) + 1;
				m_nStartFormattedIndex = m_strMessageToShow.IndexOf('<',m_nCurrentIndex);
				m_nLastFormattedIndex = m_strMessageToShow.IndexOf('>',m_nStartFormattedIndex);
			}
			
			if(m_nCurrentIndex < m_nStartFormattedIndex )
			{
				_Message.text = m_strMessageToShow.Substring(0,m_nCurrentIndex+1) 
								+ m_strMessageToShow.Substring(m_nStartFormattedIndex,m_nLastFormattedIndex - m_nStartFormattedIndex + 1);
			}
			else
			{
				_Message.text = m_strMessageToShow.Substring(0,m_nCurrentIndex+1);
			}
			
			m_nCurrentIndex ++;
			if(m_nCurrentIndex == m_nStartFormattedIndex - 1)
			{
				m_nCurrentIndex = m_nLastFormattedIndex;
			}
			if(m_nCurrentIndex >= m_strMessageToShow.Length)
			{
				_Blinking.Start();
				enabled = false;
			}
		}
	}

	void Init()
	{
	}

	void EvEndShowing()
	{
		_Anim.Play();
	}

	void EvEndHiding()
	{
		_Blinking.EventStoppedBlinking -= EvEndBlinking;
	}

	public void EvEndAnimation()
	{
		enabled = true;
	}

	void EvEndBlinking()
	{
		StartCoroutine(DelayedHide());
		if(EventEndShowingMsg!=null)
		{
			EventEndShowingMsg();
		}
	}

	IEnumerator DelayedHide()
	{
		yield return new WaitForSeconds(_DelayToHideMsg);
		Visible = false;
	}

	public void Show(string strMessage)
	{
		if(m_bEnabled)
		{
			m_nStartFormattedIndex = -1;
			m_nLastFormattedIndex = -1;
			_Blinking.EventStoppedBlinking -= EvEndBlinking;
			_Blinking.Stop();
			_Blinking.EventStoppedBlinking += EvEndBlinking;
			
			Visible = true;
			_Anim.Rewind();
			gameObject.SampleAnimation(_Anim.clip,0.0f);
			m_nCurrentIndex = 0;
			_Message.text = string.Empty;
			m_strMessageToShow = strMessage;
			// This spreads _TimeShowingText over every character, tags included, so the whole
			// message takes about that long.
			m_fTimeForOneLetter = _TimeShowingText/m_strMessageToShow.Length;
			// Update stays off until EvEndAnimation. If the fade has already finished,
			// EvEndShowing starts the animation now.
			enabled = false;
			if(_DialogFadeInOut.IsActive)
			{
				EvEndShowing();
			}
		}
	}

	public void HideNow()
	{
		if(Visible)
		{
			StopAllCoroutines();
			_Blinking.EventStoppedBlinking -= EvEndBlinking;
			_Anim.Stop();
			_Blinking.Stop();
			enabled = false;
			_DialogFadeInOut.SetVisible(false);
		}
	}
}
