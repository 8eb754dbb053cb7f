/*
 * Base for console menu entries. It tracks whether the entry is selected and shows this by fading,
 * or by directly tinting, the name and background. It plays a sound with a random pitch when the
 * pad button goes down. Init must run first: it sets the fade colour ranges, starts deselected
 * and, unless _OverridePitch is set, takes the pitch range from DialogManager. Subclasses extend
 * SetSelected and SetVisible and call the base first, because they read m_bIsSelected after it is
 * stored.
 */
using System;
using UnityEngine;

public class BtnSelectOption : MovingMenuButton
{
    public TextMesh _Name;
    public DialogFadeColorInOut _NameColorFade;
    public DialogFadeColorInOut _BgrColorFade;
    public AudioClip _SfxGamePadBtnDown;
    public bool _OverridePitch;
    public GameObject _BtnConfirm;

    protected bool m_bIsSelected;

    public Color _ColorNotSelected = Color.white;
    public Color _ColorSelected = Color.white;
    public Color _ColorNameNotSelected = Color.white;
    public Color _ColorNameSelected = Color.white;
    public float _TimeFadeIn = 0.25f;
    public float _TimeFadeOut = 0.5f;
    public float _SfxVolume = 1.0f;
    public Vector2 _MinMaxPitch = Vector2.one;

    // Properties.
    public override bool IsActive { get { return true; } }
    /// <summary>
    /// Setting IsSelected goes through the virtual SetSelected, so subclass overrides run as well.
    /// </summary>
    public override bool IsSelected { get { return m_bIsSelected; } set { SetSelected(value); } }

    // Methods.

    public virtual void Init()
    {
        if (_NameColorFade != null)
        {
            _NameColorFade.SetFromTo(_ColorNameNotSelected, _ColorNameSelected);
            _NameColorFade.SetVisible(false);
        }
        if (_BgrColorFade != null)
        {
            _BgrColorFade.SetFromTo(_ColorNotSelected, _ColorSelected);
            _BgrColorFade.SetVisible(false);
        }

        // Runs after the fades are configured so that they start in their deselected state.
        SetSelected(false);

        if (!_OverridePitch)
        {
            _MinMaxPitch = TSingleton<DialogManager>.singleton._DefaultMinMaxPitch;
        }
    }

    protected virtual void SetSelected(bool bSelected)
    {
        m_bIsSelected = bSelected;

        if (_NameColorFade != null)
        {
            _NameColorFade.Visible = m_bIsSelected;
            // With the defaults, highlighting fades over 0.25 s and unhighlighting over 0.5 s.
            _NameColorFade.FadeTime = (m_bIsSelected ? _TimeFadeIn : _TimeFadeOut);
        }
        else
        {
            // Without a name fade, the colour switches at once.
            _Name.color = (m_bIsSelected ? _ColorNameSelected : _ColorNameNotSelected);
        }

        if (_BgrColorFade != null)
        {
            _BgrColorFade.Visible = m_bIsSelected;
            _BgrColorFade.FadeTime = (m_bIsSelected ? _TimeFadeIn : _TimeFadeOut);
        }
        else
        {
            // _BorderGUI is tinted only when there is no background fade, and only if it is
            // assigned.
            if (_BorderGUI != null)
            {
                _BorderGUI.renderer.material.SetColor(m_bIsSelected ? _ColorSelected : _ColorNotSelected);
            }
        }
    }

    // Overriden methods.

    public override void SetVisible(bool bVisible)
    {
        base.SetVisible(bVisible);

        if (_NameColorFade != null)
        {
            _NameColorFade.SetVisible(bVisible);
        }
        if (_BgrColorFade != null)
        {
            _BgrColorFade.SetVisible(bVisible);
        }
    }

    // Overriden inherited methods.

    public override void EvGamePadBtnDown(Action<TDialogComponent, int, Camera> performAction)
    {
        base.EvGamePadBtnDown(performAction);
        // Falls back to DialogManager's default touch sound when no clip is assigned.
        PlayAudio(_SfxGamePadBtnDown != null ? _SfxGamePadBtnDown : TSingleton<DialogManager>.singleton._DefaultSfxOnTouchDown);
    }

    // Utils.

    protected void PlayAudio(AudioClip clip)
    {
        // Uses this object's AudioSource if it has one, else DialogManager's shared one; nothing
        // plays if either the source or the clip is missing.
        AudioSource audioSource = audio != null ? audio : TSingleton<DialogManager>.singleton._DefaultAudioSource;
        if ((audioSource != null) && (clip != null))
        {
            audioSource.clip = clip;
            // Volume is scaled by the global SFX setting, e.g. 0.8 * 0.5 = 0.4.
            audioSource.volume = _SfxVolume * GameSettings.SfxVolume;
            // When min and max are equal, e.g. both 1, the pitch never varies.
            audioSource.pitch = UnityEngine.Random.Range(_MinMaxPitch.x, _MinMaxPitch.y);
            audioSource.Play();
        }
    }
}
