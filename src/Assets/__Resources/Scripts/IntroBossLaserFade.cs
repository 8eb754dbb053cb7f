/*
 * Drives the laser sound's volume as the animated _Volume times the global sfx volume, each frame
 * while animating. On intro game over it stops the animation and sequencer and hands the sound to
 * SfxFade; volume setting changes apply immediately.
 */
using UnityEngine;

public class IntroBossLaserFade : MonoBehaviour 
{
	float					m_fGlobalVolume;
	bool					m_bAnimVolume = false;

	[HideInInspector]
	public	float			_Volume;

	AudioSource				m_coAudio;

	/// <summary>
	/// Fetched lazily on first use and then cached.
	/// </summary>
	AudioSource				CoAudio
	{
		get 
		{
			if(!m_coAudio)
				m_coAudio = audio;

			return m_coAudio;
		}
	}

	void		Start()
	{
		StageIntro.EventIntroGameOver += EvGameOver;

		GameSettings.EventSfxMaxVolumeChanged += EvSfxMaxVolumeChanged;
		m_fGlobalVolume = GameSettings.SfxVolume;
		m_bAnimVolume = true;
	}

	void		OnDestroy()
	{
		StageIntro.EventIntroGameOver -= EvGameOver;

		GameSettings.EventSfxMaxVolumeChanged -= EvSfxMaxVolumeChanged;
	}
	
	void Update () 
	{
		if(m_bAnimVolume && CoAudio)
			CoAudio.volume = _Volume * m_fGlobalVolume;
	}

	void EvGameOver()
	{
		// Clearing the flag stops Update from overriding the volume that SfxFade is fading.
		m_bAnimVolume = false;
		animation.Stop();
		GetComponent<IDT_FxSequencer>().CancelInvoke();
		GetComponent<IDT_FxSequencer>().enabled = false;

		GetComponent<SfxFade>().Fade(0, 1, 2);
	}

	void EvSfxMaxVolumeChanged(float fMaxVolume)
	{
		m_fGlobalVolume = fMaxVolume;
		CoAudio.volume = _Volume * fMaxVolume;
	}

}
