using UnityEngine;

public class ButtonStartGame : TButton
{
	public enum EState			//estados posibles del boton: activo, desactivado y no disponible
	{
		ACTIVE = 0,
		DISABLED,
		NOT_AVAILABLE,
	}

	public TextMesh _Ships;			//texto para el numero de naves
	public TextMesh _Start;			//texto que sale de fondo 
	public Renderer _IconNumShips;	//icono del numero de naves
	public Renderer _RendererDisabledCircle;	//circulo de fondo cuando el boton esta desactivado o ya no esta disponible
	public Color _ColorCircleNotAvailable = Color.white;
	public Color _ColorCircleDisabled = Color.white;
	public Color _ColorZeroPlanes = Color.white;
	public Color _ColorMoreThanZeroPlanes = Color.white;
	public Color _ColorTimerAvailable = Color.white;
	public Color _ColorNotAvailable = Color.white;
	public ParticleSystem[] _SfxClearOnDisable;				//particulas que se paran al desactivar el boton y se limpian al deshabilitarlo

	private EState m_eState;

	//si es disponible, cambia el color a disabledcircle, si no, lo pone a notavailablecircle
	bool Available
	{
		set
		{
			if(value) 
			{
				_RendererDisabledCircle.material.SetColorKeepAlpha(_ColorCircleDisabled);
			}
			else 
			{
				_RendererDisabledCircle.material.SetColorKeepAlpha(_ColorCircleNotAvailable);
			}
		}
	}

	//para cambiar el estado a uno de sus colores
	public EState State 
	{
		get { return m_eState; }
		set
		{
			m_eState = value;
			switch(m_eState)
			{
				case EState.ACTIVE:			SetActive();			break;
				case EState.DISABLED:		SetDisabled();			break;
				case EState.NOT_AVAILABLE:	SetNotAvailable();		break;
			}
		}
	}

	//pasa el boton a activo
	void SetActive()
	{
		Enabled = true;
		Available = true;
		_Ships.SetColorKeepAlpha(_ColorMoreThanZeroPlanes);
		_Start.SetColorKeepAlpha(_ColorMoreThanZeroPlanes);
		_IconNumShips.material.SetColorKeepAlpha(_ColorMoreThanZeroPlanes);
	}

	//pasa el boton a desactivado
	void SetDisabled()
	{
		Enabled = false;
		Available = true;
		_Ships.SetColorKeepAlpha(_ColorZeroPlanes);
		_Start.SetColorKeepAlpha(_ColorZeroPlanes);
		_IconNumShips.material.SetColorKeepAlpha(_ColorZeroPlanes);
	}

	//pasa el boton a no disponible
	void SetNotAvailable()
	{
		Enabled = false;
		Available = false;
		_Ships.SetColorKeepAlpha(_ColorNotAvailable);
		_Start.SetColorKeepAlpha(_ColorNotAvailable);
		_IconNumShips.material.SetColorKeepAlpha(_ColorNotAvailable);
	}

	//gestiona si el boton esta activo o no
	public override bool Enabled 
	{
		get { return base.Enabled; }
		set
		{
			base.Enabled = value;
			if(value)
			{
				for(int i = 0; i < _SfxClearOnDisable.Length; ++i)
				{
					if(_SfxClearOnDisable[i].isPlaying == false)
					{
						_SfxClearOnDisable[i].Play();
					}
				}
			}
			else
			{
				for(int i = 0; i < _SfxClearOnDisable.Length; ++i)
				{
					if(_SfxClearOnDisable[i].isPlaying == true)
					{
						_SfxClearOnDisable[i].Stop();
					}
				}
			}
		}
	}

	//botones inactivos
	override protected void OnDisable()
	{
		base.OnDisable();
		for(int i = 0; i < _SfxClearOnDisable.Length; ++i)
		{
			if(_SfxClearOnDisable[i] != null)
			{
				_SfxClearOnDisable[i].Clear();
			}
		}
	}
}
