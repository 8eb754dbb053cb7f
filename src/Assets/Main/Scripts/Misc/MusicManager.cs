/*
 * Plays the level music through the object's looping AudioSource, starting _Music in Start, and
 * fades the volume linearly over unscaled time. Every fade is set up by FadeTo, which picks a
 * speed that covers the remaining distance in the given time. Update steps toward the target and
 * stops the source once it reaches silence. The boss theme can wait in m_coNextClip and start,
 * fading in, when that fade out ends; FadeIn and FadeOut drop any waiting clip.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicManager : TSingleton<MusicManager>
{
	public AudioClip _Music;
	public AudioClip _BossTheme;
	public float _Volume = 1.0f;
	public float _FadeInTime = 1.0f;

	private AudioSource m_coAudio;
	private float m_fLevel = 0.0f;			// 0..1: where the fade is
	private float m_fTargetLevel = 0.0f;
	private float m_fFadeSpeed = 0.0f;
	private AudioClip m_coNextClip = null;	// played when the fade out ends
	private float m_fNextFadeInTime = 0.0f;

	protected override void Awake()
	{
		base.Awake();

		if (this != singleton)
		{
			return;
		}

		m_coAudio = audio;
		m_coAudio.loop = true;
		m_coAudio.playOnAwake = false;
		ApplyVolume();

		GameSettings.EventMusicMaxVolumeChanged += EvMusicMaxVolumeChanged;
	}

	void Start()
	{
		if (this == singleton && _Music != null)
		{
			FadeIn(_Music);
		}
	}

	protected override void OnDestroy()
	{
		if (this == singleton)
		{
			GameSettings.EventMusicMaxVolumeChanged -= EvMusicMaxVolumeChanged;
		}

		base.OnDestroy();
	}

	void Update()
	{
		if (m_fLevel == m_fTargetLevel)
		{
			return;
		}

		float fStep = m_fFadeSpeed * Time.unscaledDeltaTime;
		m_fLevel = (m_fLevel < m_fTargetLevel) ? Mathf.Min(m_fLevel + fStep, m_fTargetLevel) : Mathf.Max(m_fLevel - fStep, m_fTargetLevel);
		ApplyVolume();

		if (m_fLevel <= 0.0f && m_fTargetLevel <= 0.0f)
		{
			m_coAudio.Stop();

			if (m_coNextClip != null)
			{
				AudioClip coClip = m_coNextClip;
				m_coNextClip = null;
				// The clip is cleared before Play so that the next silence does not start it
				// again.
				Play(coClip, m_fNextFadeInTime);
			}
		}
	}

	public void FadeIn(AudioClip coClip)
	{
		m_coNextClip = null;
		Play(coClip, _FadeInTime);
	}

	public void FadeOut(float fTime)
	{
		m_coNextClip = null;
		FadeTo(0.0f, fTime);
	}

	// The boss theme: at once, or after the current music has faded out over fFadeTime.
	public void TurnOnBossTheme(float fFadeTime)
	{
		if (_BossTheme == null)
		{
			return;
		}

		// With no fade time, or with nothing playing, the theme starts at once at full level.
		if (fFadeTime <= 0.0f || !m_coAudio.isPlaying)
		{
			m_coNextClip = null;
			Play(_BossTheme, 0.0f);
		}
		else
		{
			FadeTo(0.0f, fFadeTime);
			m_coNextClip = _BossTheme;
			m_fNextFadeInTime = fFadeTime;
		}
	}

	private void Play(AudioClip coClip, float fFadeInTime)
	{
		if (coClip == null)
		{
			return;
		}

		m_coAudio.Stop();
		m_coAudio.clip = coClip;
		m_fLevel = 0.0f;
		ApplyVolume();
		m_coAudio.Play();

		FadeTo(1.0f, fFadeInTime);
	}

	private void FadeTo(float fLevel, float fTime)
	{
		m_fTargetLevel = fLevel;

		if (fTime <= 0.0f)
		{
			m_fLevel = fLevel;
			m_fFadeSpeed = 0.0f;
			ApplyVolume();

			if (m_fLevel <= 0.0f)
			{
				m_coAudio.Stop();
			}
		}
		else
		{
			// The speed comes from the current level. Example: from 0.6 to 0 over 2 s gives 0.3
			// per second, so the fade takes the given time whatever the starting level.
			m_fFadeSpeed = Mathf.Abs(m_fTargetLevel - m_fLevel) / fTime;
		}
	}

	private void ApplyVolume()
	{
		m_coAudio.volume = _Volume * GameSettings.MusicVolume * m_fLevel;
	}

	private void EvMusicMaxVolumeChanged(float fMaxVolume)
	{
		ApplyVolume();
	}
}
