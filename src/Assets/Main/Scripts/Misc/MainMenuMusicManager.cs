/*
 * Plays one looping menu song through the object's AudioSource and fades its volume between
 * silence and full over _FadeTime seconds of unscaled time, so the fade goes on while the time
 * scale is zero. The volume is the song's volume times the global music volume times the fade
 * level, and it is applied again whenever the global setting changes. A finished fade out pauses
 * the source rather than stopping it, so FadeIn() resumes the song where it left off. Only the
 * registered singleton sets itself up.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MainMenuMusicManager : TSingleton<MainMenuMusicManager>
{
	public MusicData[] _Songs = new MusicData[0];
	public float _FadeTime = 1.0f;

	private AudioSource m_coAudio;
	private MusicData m_coSong = null;
	private float m_fLevel = 0.0f;
	private float m_fTargetLevel = 0.0f;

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

		GameSettings.EventMusicMaxVolumeChanged += EvMusicMaxVolumeChanged;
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

		// Example: _FadeTime 0.5 gives a speed of 2, so a 0.02 s frame moves the level by 0.04. A
		// _FadeTime of zero or less reaches the target in one frame.
		float fSpeed = _FadeTime > 0.0f ? 1.0f / _FadeTime : float.MaxValue;
		float fStep = fSpeed * Time.unscaledDeltaTime;
		m_fLevel = (m_fLevel < m_fTargetLevel) ? Mathf.Min(m_fLevel + fStep, m_fTargetLevel) : Mathf.Max(m_fLevel - fStep, m_fTargetLevel);
		ApplyVolume();

		if (m_fLevel <= 0.0f && m_fTargetLevel <= 0.0f)
		{
			m_coAudio.Pause();
		}
	}

	public void FadeIn(MusicData coSong)
	{
		if (coSong == null || coSong._Clip == null)
		{
			return;
		}

		// A new song restarts from silence; asking again for the current song keeps its level and
		// position.
		if (m_coSong != coSong || m_coAudio.clip != coSong._Clip)
		{
			m_coSong = coSong;
			m_coAudio.Stop();
			m_coAudio.clip = coSong._Clip;
			m_fLevel = 0.0f;
		}

		FadeIn();
	}

	// Brings the current song back (after a fade out or a pause of the application).
	public void FadeIn()
	{
		if (m_coSong == null)
		{
			return;
		}

		m_fTargetLevel = 1.0f;
		ApplyVolume();

		if (!m_coAudio.isPlaying)
		{
			m_coAudio.Play();
		}
	}

	public void FadeOut()
	{
		m_fTargetLevel = 0.0f;
	}

	private void ApplyVolume()
	{
		float fSongVolume = m_coSong != null ? m_coSong._Volume : 1.0f;
		m_coAudio.volume = fSongVolume * GameSettings.MusicVolume * m_fLevel;
	}

	private void EvMusicMaxVolumeChanged(float fMaxVolume)
	{
		ApplyVolume();
	}
}
