/*
 * Fades every AudioSource under this object to silence over a given time when Skip is called, then
 * stops them and puts their volumes back so they can play again at the old level.
 */
using UnityEngine;

public class CutsceneSkipHelper : MonoBehaviour
{
	private AudioSource[] m_vAudioSources = null;
	private float[] m_vStartVolumes = null;
	private float m_fFadeTime = 0.0f;
	private float m_fTimer = 0.0f;
	private bool m_bSkipping = false;

	public void Skip(float fFadeTime)
	{
		m_vAudioSources = GetComponentsInChildren<AudioSource>();
		m_vStartVolumes = new float[m_vAudioSources.Length];

		for (int a = 0; a < m_vAudioSources.Length; ++a)
		{
			m_vStartVolumes[a] = m_vAudioSources[a].volume;
		}

		m_fFadeTime = fFadeTime;
		m_fTimer = 0.0f;
		m_bSkipping = true;

		// A zero or negative time ends the skip at once, which also keeps Update from dividing by
		// it.
		if (m_fFadeTime <= 0.0f)
		{
			EndSkip();
		}
	}

	void Update()
	{
		if (!m_bSkipping)
		{
			return;
		}

		// Unscaled time lets the fade finish while the game's time scale is zero.
		m_fTimer += Time.unscaledDeltaTime;
		float fPercent = Mathf.Clamp01(m_fTimer / m_fFadeTime);

		for (int a = 0; a < m_vAudioSources.Length; ++a)
		{
			if (m_vAudioSources[a] != null)
			{
				m_vAudioSources[a].volume = m_vStartVolumes[a] * (1.0f - fPercent);
			}
		}

		if (fPercent >= 1.0f)
		{
			EndSkip();
		}
	}

	private void EndSkip()
	{
		m_bSkipping = false;

		for (int a = 0; a < m_vAudioSources.Length; ++a)
		{
			if (m_vAudioSources[a] != null)
			{
				m_vAudioSources[a].Stop();
				m_vAudioSources[a].volume = m_vStartVolumes[a];
			}
		}
	}
}
