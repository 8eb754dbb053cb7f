/*
 * Plays a sound either through its own AudioSource, scaled by the global music or effects volume
 * from GameSettings, or, when no AudioSource is attached, through SfxManager using _SfxPrefab at
 * this position. Awake subscribes to the matching volume event and OnDestroy removes it.
 */
using UnityEngine;

public class SfxStage : MonoBehaviour
{
    public bool _PlayOnAwake;
    public bool _IsJingle;
    public GameObject _SfxPrefab;
    private AudioSource m_CoAudio;
    /// <summary>
    /// Authored AudioSource volume, kept so each global volume change rescales from it instead of
    /// compounding.
    /// </summary>
    private float m_fInitVolume = 1;
    /// <summary>
    /// Authored volume times the global level; Play and SetVolume multiply their argument by it,
    /// e.g. 0.5 with 0.8 gives 0.4.
    /// </summary>
    private float m_fVolume = 1;
	// Use this for initialization
	void Awake ()
    {
        m_CoAudio = audio;
        if(m_CoAudio)
        {
            m_fInitVolume = m_CoAudio.volume;
            if(_IsJingle)
            {
                m_CoAudio.volume = m_fVolume = m_fInitVolume*GameSettings.MusicVolume;
                GameSettings.EventMusicMaxVolumeChanged += EvSfxMaxVolumeChanged;
            }
            else
            {

                m_CoAudio.volume = m_fVolume = m_fInitVolume* GameSettings.SfxVolume;
                GameSettings.EventSfxMaxVolumeChanged += EvSfxMaxVolumeChanged;
            }
        }
	}
    void Start()
    {
        if(_PlayOnAwake)
        {
            if( (m_CoAudio && m_CoAudio.enabled) || _SfxPrefab )
            {
                Play();
            }
        }
    }
    void OnDestroy()
    {
        if(_IsJingle)
        {
            GameSettings.EventMusicMaxVolumeChanged -= EvSfxMaxVolumeChanged;  
        }
        else
        {
            GameSettings.EventSfxMaxVolumeChanged -= EvSfxMaxVolumeChanged;  
        }
    }

    public void Play(AudioClip clip = null, float volume=1, float pitch=1)
    {
        if(m_CoAudio)
        {
            if(clip)
            {
                m_CoAudio.clip = clip;
            }
            m_CoAudio.volume = volume * m_fVolume;
            m_CoAudio.pitch = pitch;
            if(m_CoAudio.enabled)
            {
                m_CoAudio.Play();
            }
        }
        else if( _SfxPrefab )
        {
            SfxManager.singleton.Play(_SfxPrefab,transform.position);
        }
    }
    public void Stop()
    {
       m_CoAudio.Stop();
    }
    public void SetVolume( float volume )
    {
       m_CoAudio.volume = volume * m_fVolume;
    }
    private void EvSfxMaxVolumeChanged(float fMaxVolume)
    {
        // Resets to the base level, so a multiplier passed earlier to Play or SetVolume is dropped
        // until the next call.
        m_CoAudio.volume = m_fVolume = m_fInitVolume*fMaxVolume;
    }
    [ContextMenu("Fix Play On Awake")]
    private void FixPlayOnAwake()
    {
        // Editor menu action that moves the AudioSource's own playOnAwake into _PlayOnAwake, so
        // Start plays it through Play.
        _PlayOnAwake |= audio.playOnAwake;
        audio.playOnAwake = false;
    }
}
