using System;
using UnityEngine;


/// <summary>
/// Clase para seleccionar un equipment para el match
/// </summary>
public class BtnSelectEquipStart : MovingMenuButton
{
	/***********/
	/* ATTRIBS */
	/***********/

	public Color _ColorNotSelected		= Color.white;
	public Color _ColorSelected			= Color.white;
	public Color _ColorNameNotSelected	= Color.white;
	public Color _ColorNameSelected		= Color.white;

	public TextMesh			_Name;
	public DialogFadeColorInOut _NameColorFade;
	public DialogFadeColorInOut _BgrColorFade;
	public float			_TimeFadeIn = 0.25f;
	public float			_TimeFadeOut = 0.5f;

	public AudioClip		_SfxGamePadBtnDown;

	public float			_SfxVolume = 1.0f;
	public bool				_OverridePitch;
	public Vector2			_MinMaxPitch = Vector2.one;

	public GameObject		_BtnConfirm;

	/// <summary>
	/// Este botón siempre están disponibles
	/// </summary>
	public override bool IsActive
	{
		get { return true; }
	}

	protected bool m_bIsSelected;
	/// <summary>
	/// Para saber si está seleccionado o no
	/// </summary>
	public override bool IsSelected
	{
		get { return m_bIsSelected; }
		set { SetSelected( value ); }
	}

	/// <summary>
	/// Init
	/// </summary>
	public virtual void Init()
	{
		if ( _NameColorFade != null )
		{
			_NameColorFade.SetFromTo( _ColorNameNotSelected, _ColorNameSelected );
			_NameColorFade.SetVisible( false );
		}

		if ( _BgrColorFade != null )
		{
			_BgrColorFade.SetFromTo( _ColorNotSelected, _ColorSelected );
			_BgrColorFade.SetVisible( false );
		}

		SetSelected( false );

		if ( !_OverridePitch )
		{
			_MinMaxPitch = TSingleton<DialogManager>.singleton._DefaultMinMaxPitch;
		}
	}

	/// <summary>
	/// Selecionamos el equipment mediante este botón
	/// Cambiamos el color del texto
	/// </summary>
	protected virtual void SetSelected( bool bSelected )
	{
		m_bIsSelected = bSelected;

		if ( _NameColorFade != null )
		{
			_NameColorFade.Visible = m_bIsSelected;
			_NameColorFade.FadeTime = m_bIsSelected ? _TimeFadeIn : _TimeFadeOut;
		}
		else
		{
			_Name.color = m_bIsSelected ? _ColorNameSelected : _ColorNameNotSelected;
		}

		if ( _BgrColorFade != null )
		{
			_BgrColorFade.Visible = m_bIsSelected;
			_BgrColorFade.FadeTime = m_bIsSelected ? _TimeFadeIn : _TimeFadeOut;
		}
		else if ( _BorderGUI != null )
		{
			_BorderGUI.renderer.material.SetColor( m_bIsSelected ? _ColorSelected : _ColorNotSelected );
		}

		_BtnConfirm.SetActive( bSelected );
	}

	public override void SetVisible( bool bVisible )
	{
		base.SetVisible( bVisible );
		// Si este botón tiene el fade
		if ( _NameColorFade != null )
		{
			_NameColorFade.SetVisible( bVisible );
		}
		// Si este botón tiene el fade
		if ( _BgrColorFade != null )
		{
			_BgrColorFade.SetVisible( bVisible );
		}
	}

	public override void EvGamePadBtnDown( System.Action<TDialogComponent, int, Camera> performAction )
	{
	}

	protected void PlayAudio( AudioClip clip )
	{
		// AUDIO SOURCE
		AudioSource poAudio = audio;
		if ( poAudio == null )
		{
			poAudio = TSingleton<DialogManager>.singleton._DefaultAudioSource;
		}

		// AUDIO CLIP
		// Si tenemos AudioSource
		if ( poAudio && clip )
		{
			poAudio.clip = clip;
			poAudio.volume = _SfxVolume * GameSettings.SfxVolume;
			poAudio.pitch = UnityEngine.Random.Range( _MinMaxPitch.x , _MinMaxPitch.y );
			poAudio.Play();
		}
	}
}
