/*
 * Fades an AudioSource's volume and pitch along _FadeCurve, always scaling volume by
 * GameSettings.SfxVolume. Awake records the unscaled volume and subscribes to game events that
 * each start a half-second fade to silence at pitch 1. Any Fade call sets the start and target
 * values and enables the component, so Update runs only while a fade is in progress. When the fade
 * ends, Update disables the component and raises EventFadeFinished. m_fInitVolume holds the
 * unscaled volume shared by Update and the settings handler.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SfxFade : MonoBehaviour
{
	public AnimationCurve	_FadeCurve;

	public bool				_FadeOnAwake;
	public float			_TargetVolume;
	public float			_TargetPitch;
	public float			_Time;

	private AudioSource		m_CoAudio;

	private Vector2			m_vVolumeChange;
	private Vector2			m_vPitchChange;
	private float			m_fChangeTime;
	private float			m_fTimer;

	private float			m_fInitVolume = 1f;

	public event System.Action	EventFadeFinished;

	void Awake()
	{
		m_CoAudio = audio;
		m_fInitVolume = m_CoAudio.volume;
		m_CoAudio.volume = m_fInitVolume * GameSettings.SfxVolume;

		GameSettings.EventSfxMaxVolumeChanged += EvSfxMaxVolumeChanged;

		DialogGamePanel.EventBtnNextPressed += EvFadeOut;
		StageIntro.EventIntroGameOver += EvFadeOut;

		Stage.EventGameOver += EvFadeOut;
		Stage.EventQuitGame += EvFadeOut;

		if (_FadeOnAwake)
		{
			Fade(_TargetVolume, _TargetPitch, _Time);

		}
		else
		{
			enabled = false;
		}
	}

	public void Fade()
	{
		Fade(_TargetVolume, _TargetPitch, _Time);
	}

	public void Fade(float volume, float pitch, float time)
	{
		// The start volume is recovered by undoing the settings scale; if SfxVolume is 0, the
		// stored unscaled volume is used so nothing divides by zero.
		m_vVolumeChange = new Vector2(GameSettings.SfxVolume > 0f ? m_CoAudio.volume / GameSettings.SfxVolume : m_fInitVolume, volume);
		m_vPitchChange = new Vector2(m_CoAudio.pitch, pitch);
		m_fChangeTime = time;
		m_fTimer = 0;
		enabled = true;
	}

	public void FadeArray(float[] args)
	{
		// Expects volume, pitch and time in that order; fewer than three elements throws.
		Fade(args[0], args[1], args[2]);
	}

	void Update()
	{
		// The timer is normalized to 0..1 of the fade duration and can step past 1 on the final
		// frame.
		m_fTimer += Time.deltaTime / m_fChangeTime;
		m_fInitVolume = Mathf.Lerp(m_vVolumeChange.x, m_vVolumeChange.y, _FadeCurve.Evaluate(m_fTimer));
		m_CoAudio.volume = m_fInitVolume * GameSettings.SfxVolume;
		m_CoAudio.pitch = Mathf.Lerp(m_vPitchChange.x, m_vPitchChange.y, _FadeCurve.Evaluate(m_fTimer));

		if (m_fTimer > 1)
		{
			enabled = false;

			if (EventFadeFinished != null)
				EventFadeFinished();
		}
	}

	void OnDestroy()
	{
		GameSettings.EventSfxMaxVolumeChanged -= EvSfxMaxVolumeChanged;

		DialogGamePanel.EventBtnNextPressed -= EvFadeOut;
		StageIntro.EventIntroGameOver -= EvFadeOut;

		Stage.EventQuitGame -= EvFadeOut;
		Stage.EventGameOver -= EvFadeOut;
	}

	void EvSfxMaxVolumeChanged(float fMaxVolume)
	{
		// The unscaled volume is kept, so a settings change takes effect immediately, even
		// mid-fade.
		m_CoAudio.volume = m_fInitVolume * fMaxVolume;
	}

	void EvFadeOut()
	{
		Fade(0, 1f, 0.5f);
	}
}
