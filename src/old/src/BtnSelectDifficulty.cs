/*
 * Menu button for picking a level's difficulty. Its border and name colors depend on two things:
 * whether every mission is completed, and whether the button is selected. A row of medal dots, one
 * per mission, gets its material the same way. Init caches the completion data and ends by
 * deselecting, so it should run before any selection change. Selecting the button fades the dot
 * group in, and SetVisible drives that fade too. A gamepad press plays this button's clip, or the
 * dialog manager's default clip if none is set.
 */
using System;
using UnityEngine;


/// <summary>
/// Clase para seleccionar la dificultad a la hora de que el player quiera jugar a un nivel
/// </summary>
public class BtnSelectDifficulty : MovingMenuButton
{
	/// <summary>
	/// One dot holds a renderer and four materials; SetSelected picks one from the cached
	/// completion flag and the selection.
	/// </summary>
	[Serializable]
	public class MedalDotsData
	{
		public Renderer			_Renderer;

		public Material			_MaterialDotCompleted;
		public Material			_MaterialDotCompletedNotSelected;
		public Material			_MaterialDotNotCompleted;
		public Material			_MaterialDotNotCompletedNotSelected;

		/// <summary>
		/// Set by Init; before Init it is false, so the dot shows the not-completed materials.
		/// </summary>
		bool					m_bIsCompleted;

		public void Init( bool bCompleted )
		{
			m_bIsCompleted = bCompleted;
			_Renderer.material = m_bIsCompleted ? _MaterialDotCompletedNotSelected : _MaterialDotNotCompletedNotSelected;
		}


		public void SetSelected( bool bSelected )
		{
			if ( bSelected )
			{
				_Renderer.material = m_bIsCompleted ? _MaterialDotCompleted : _MaterialDotNotCompleted;
			}
			else
			{
				_Renderer.material = m_bIsCompleted ? _MaterialDotCompletedNotSelected : _MaterialDotNotCompletedNotSelected;
			}
		}
	}

	/***********/
	/* ATTRIBS */
	/***********/
	public Color _ColorNotCompletedNotSelected = Color.white;
	public Color _ColorNotCompletedSelected = Color.white;
	public Color _ColorCompletedNotSelected = Color.white;
	public Color _ColorCompletedSelected = Color.white;

	public Color _ColorNameNotCompletedNotSelected = Color.white;
	public Color _ColorNameNotCompletedSelected = Color.white;
	public Color _ColorNameCompletedNotSelected = Color.white;
	public Color _ColorNameCompletedSelected = Color.white;

	public TextMesh			_Name;
	public DialogInOut		_FadeMedalsDots;

	public AudioClip		_SfxGamePadBtnDown;

	public MedalDotsData[]	_DotsMedals;

	private bool			m_bAllMissionsCompleted;

	protected bool		m_bIsSelected;
	/// <summary>
	/// Para saber si está seleccionado o no
	/// </summary>
	public override bool IsSelected {
		get { return m_bIsSelected; }
		set { SetSelected( value ); }
	}

	/// <summary>
	/// Init
	/// </summary>
	public virtual void Init( int nSelectedStageNr, StageDataConsole.MissionsData cMissionsData )
	{
		// Cached so later SetSelected calls can pick the completed or not-completed color pair.
		m_bAllMissionsCompleted = cMissionsData.AllCompleted;

		for ( int i = 0; i < _DotsMedals.Length; i++ )
		{
			// Dot i follows mission i; it counts as completed when either IsCompleted or
			// IsJustCompleted reports true.
			_DotsMedals[i].Init( cMissionsData.IsCompleted( i ) || cMissionsData.IsJustCompleted( i ) );
		}

		// Applies the not-selected look to border, name and dots at once.
		SetSelected( false );
	}

	/// <summary>
	/// Selecionamos el stage mediante este botón
	/// Cambiamos el color del texto
	/// </summary>
	protected virtual void SetSelected( bool bSelected )
	{
		m_bIsSelected = bSelected;
		// The border is optional. When all missions are done and the button is selected, the
		// border takes _ColorCompletedSelected and the name takes _ColorNameCompletedSelected.
		if ( _BorderGUI != null )
		{
			if ( m_bAllMissionsCompleted )
			{
				_BorderGUI.renderer.material.SetColor( m_bIsSelected ? _ColorCompletedSelected : _ColorCompletedNotSelected );
			}
			else
			{
				_BorderGUI.renderer.material.SetColor( m_bIsSelected ? _ColorNotCompletedSelected : _ColorNotCompletedNotSelected );
			}
		}

		if ( m_bAllMissionsCompleted )
		{
			_Name.color = m_bIsSelected ? _ColorNameCompletedSelected : _ColorNameCompletedNotSelected;
		}
		else
		{
			_Name.color = m_bIsSelected ? _ColorNameNotCompletedSelected : _ColorNameNotCompletedNotSelected;
		}

		// The dot group is shown only while the button is selected.
		_FadeMedalsDots.Visible = m_bIsSelected;

		for ( int i = 0; i < _DotsMedals.Length; i++ )
		{
			_DotsMedals[i].SetSelected( m_bIsSelected );
		}
	}

	public override void SetVisible( bool bVisible )
	{
		base.SetVisible( bVisible );
		_FadeMedalsDots.SetVisible( bVisible );
	}

	public override void EvGamePadBtnDown( System.Action<TDialogComponent, int, Camera> performAction )
	{
		base.EvGamePadBtnDown( performAction );

		if ( audio != null )
		{
			// Nothing plays when the object has no AudioSource.
			audio.playClip( _SfxGamePadBtnDown != null ? _SfxGamePadBtnDown : TSingleton<DialogManager>.singleton._DefaultSfxOnTouchDown );
		}
	}
}
