/*
 * Counts a detonation timer down from _DetonationTime once the stage starts, and stops it on game
 * over, completion, quit or delayed completion. Updates are issued in half-second steps, and each
 * step raises EventTimeUpdated with the remaining fraction, the seconds left and the colour. Past
 * the alarm threshold the colour switches and the alarm sequence starts once, while the music fade
 * event fires once at its own threshold. At zero the timer stops and the detonation sequence is
 * activated.
 */
using UnityEngine;

public class TimeBomb : MonoBehaviour
{
	public static event System.Action<float, float, Color, bool> EventTimeUpdated;
	public static event System.Action EventAlarmActivated;
	public static event System.Action<float> EventMusicFadeOut;

	public float _DetonationTime = 120.0f;
	public float _AlarmTime = 10.0f;

	public float _MusicFadeOutTime = 12.0f;
	public float _MusicFadeOutLength = 4.0f;

	public GameObject _AlarmSequence;	
	public GameObject _DetonationSequence;
	
	public Color _FontColor = Color.white;
	public Color _AlarmFontColor = Color.red;
	
	float m_fPreviousTime = 0;

	float m_fTimerDelta = 0.5f;
	float m_fTimer = -1.0f;
	
	bool m_bEnabled = false;
	bool m_bAlarm = false;
	bool m_bFadeMusic = false;
	
	Color m_Color;
	
	AudioSource m_CoAudio = null;

	void Awake()
	{
		Stage.EventStartGame += EvStartGame;
		Stage.EventGameOver += EvGameOver;
		Stage.EventGameCompleted += EvGameCompleted;
		Stage.EventQuitGame += EvQuitGame;
		Stage.EventDelayedGameCompletedStarted += EvDelayedGameCompletedStarted;

		m_Color = _FontColor;
		
		m_CoAudio = audio;
	}
	
	void OnDestroy()
	{
		Stage.EventStartGame -= EvStartGame;
		Stage.EventGameOver -= EvGameOver;
		Stage.EventGameCompleted -= EvGameCompleted;
		Stage.EventQuitGame -= EvQuitGame;
		Stage.EventDelayedGameCompletedStarted -= EvDelayedGameCompletedStarted;
	}

	void Update () 
	{
		if(m_bEnabled)
		{
			// Compared after the decrement to tell whether this step crossed a whole second.
			int nPreviousSecond = Mathf.FloorToInt(m_fTimer);
			
			m_fTimer -= Time.deltaTime;
			
			if(m_fPreviousTime - m_fTimer >= m_fTimerDelta)
			{
				// Snaps the last reported time to the nearest half-second, for example 119.48
				// becomes 119.5, so steps do not drift with frame times.
				m_fPreviousTime = Mathf.RoundToInt(m_fTimer / m_fTimerDelta) * m_fTimerDelta;
				
				// Before the alarm, every step counts as a second change. During the alarm, the
				// tick sound plays only on steps that stay within the same second.
				bool bSecondChanged = Mathf.FloorToInt(m_fTimer) < nPreviousSecond || m_bAlarm == false;

				if(bSecondChanged == false)
				{
					m_CoAudio.Play();
				}
				
				if(m_fTimer <= 0.0f)
				{
					m_fPreviousTime = m_fTimer = 0.0f;
					
					ActivateTimer(false);
					
					_DetonationSequence.SetActive(true);
				}
				
				if(m_bAlarm == false)
				{
					if(m_fTimer <= _AlarmTime)
					{					
						m_Color = _AlarmFontColor;
						
						m_bAlarm = true;
						
						if(_AlarmSequence) 
						{
							if(EventAlarmActivated != null) EventAlarmActivated();
							
							_AlarmSequence.SetActive(true);
						}
					}
				}
				
				if(m_bFadeMusic == false)
				{
					if(m_fTimer <= _MusicFadeOutTime)
					{
						m_bFadeMusic = true;
						
						if(EventMusicFadeOut != null) EventMusicFadeOut(_MusicFadeOutLength);
					}
				}
				
				float fTime = Mathf.Clamp01(m_fTimer / _DetonationTime);
				
				if(EventTimeUpdated != null) EventTimeUpdated(fTime, m_fTimer, m_Color, bSecondChanged);
			}
		}
	}

	void ActivateTimer(bool bActivate)
	{
		m_bEnabled = bActivate;
	}

	void EvStartGame()
	{
		// Both times start equal, so the first step update comes half a second into the countdown.
		m_fPreviousTime = m_fTimer = _DetonationTime;
		
		float fTime = Mathf.Clamp01(m_fTimer / _DetonationTime);
		
		if(EventTimeUpdated != null) EventTimeUpdated(fTime, m_fTimer, m_Color, true);
		
		ActivateTimer(true);
	}
	
	void EvGameOver()
	{
		ActivateTimer(false);
	}
	
	void EvGameCompleted()
	{
		ActivateTimer(false);
	}
	
	void EvQuitGame()
	{
		ActivateTimer(false);
	}

	void EvDelayedGameCompletedStarted()
	{
		ActivateTimer(false);
	}
}
