/*
 * Draws a shield mesh whose vertex alphas brighten around hits and decay back to an idle alpha. A
 * state field drives the work, and Update runs only while something is changing. The Visible
 * setter starts DialogInOut fades. That dialog's end events set the IDLE and NOT_ACTIVE states,
 * and the end of hiding is passed on through EventEndHiding. Player shield damage events reach the
 * mesh through Hit.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class EnergyMesh : MonoBehaviour
{
	//-- Enums
	//--
	enum EnergyMeshStates
	{
		NOT_ACTIVE,
		IDLE,
		UPDATING,
		FADE_IN,
		FADE_OUT,
	}
	
	//-- Public Variables
	//--
	public ParticleSystem	_FxActive;
	public Renderer			_EnergyLeftRenderer;
	public DialogInOut		_FadeInOut;
	
	//-- Public Interfaces
	//--
	public event System.Action	EventEndHiding;
	public bool Visible
	{
		set{
			if( value )
			{
				// Showing from NOT_ACTIVE first resets every vertex to the idle alpha. Showing
				// from FADE_OUT only reverses the fade, and other states ignore the request.
				if( m_eState == EnergyMeshStates.NOT_ACTIVE || m_eState == EnergyMeshStates.FADE_OUT )
				{
					if(m_eState == EnergyMeshStates.NOT_ACTIVE) {
						SetAlpha(_IdleAlpha);
					}
					
					m_eState = EnergyMeshStates.FADE_IN;
					enabled = true;
					_FadeInOut.Visible = true;
				}
			}
			else if( m_eState == EnergyMeshStates.UPDATING || m_eState == EnergyMeshStates.IDLE || m_eState == EnergyMeshStates.FADE_IN )
			{
				m_eState = EnergyMeshStates.FADE_OUT;
				enabled = true;
				_FadeInOut.Visible = false;
			}
		}
	}
	
	//-- 
	//--
	public float _FadingSpeed	= 0.01f;
	public float _IdleAlpha		= 0.1f;
	public float _HitPower		= 20.0f;
	public float _HitRadius		= 3.0f;
	
	//-- 
	//--
	MeshFilter		m_CoMeshFilter;
	Transform		m_CoTransform;
	EnergyMeshStates m_eState;

	//-- 
	//--
	void Awake()
	{
		m_CoTransform = transform;
		m_CoMeshFilter = GetComponent<MeshFilter>();
		Player.EventEnergyShieldPreventedDamage += EvPreventedDamage;
		_FadeInOut._EvEndHiding += EvEndHiding;
		_FadeInOut._EvEndShowing += EvEndShowing;
	}
	
	void OnDestroy(){
		Player.EventEnergyShieldPreventedDamage -= EvPreventedDamage;
	}
	
	//-- 
	//--
	void Update()
	{	
		// NOT_ACTIVE and IDLE disable the component, so Update stops until Visible or Hit enables
		// it again.
		switch( m_eState )
		{
			case EnergyMeshStates.NOT_ACTIVE:
				enabled = false;
				break;
				
			case EnergyMeshStates.IDLE:
				enabled = false;
				break;
				
			case EnergyMeshStates.UPDATING:
				UpdateUpdating();
				break;
				
			case EnergyMeshStates.FADE_IN:
				UpdateFadeIn();
				break;
				
			case EnergyMeshStates.FADE_OUT:
				UpdateFadeOut();
				break;
		}
	}
	
	void UpdateUpdating()
	{		
		// The state falls back to IDLE unless some vertex is still above the idle alpha. Vertices
		// above it lose _FadingSpeed per second.
		m_eState = EnergyMeshStates.IDLE;
		Color[] aColors = m_CoMeshFilter.mesh.colors;
		for( int i=0; i<aColors.Length; ++i )
		{
			if( aColors[i].a > _IdleAlpha )
			{
				m_eState = EnergyMeshStates.UPDATING;
				aColors[i].a -= _FadingSpeed * Time.deltaTime;
			}
		}
		m_CoMeshFilter.mesh.colors = aColors;
	}
	
	//--
	//--
	public void UpdateFadeIn()
	{
		// This decays vertices above the idle alpha and disables the component once none remain.
		// The state changes only when the dialog's end events fire.
		bool bActive = false;
		Color[] aColors = m_CoMeshFilter.mesh.colors;
		for( int i=0; i<aColors.Length; ++i )
		{
			if( aColors[i].a > _IdleAlpha )
			{
				bActive = true;
				aColors[i].a -= _FadingSpeed * Time.deltaTime;
			}
		}
		
		enabled = bActive;
	}
	
	//--
	//--
	public void UpdateFadeOut()
	{ 
		bool bActive = false;
		Color[] aColors = m_CoMeshFilter.mesh.colors;
		for( int i=0; i<aColors.Length; ++i )
		{
			if( aColors[i].a > _IdleAlpha )
			{
				bActive = true;
				aColors[i].a -= _FadingSpeed * Time.deltaTime;
			}
		}
		
		enabled = bActive;
	}
	
	//-- 
	//--
	public void Hit( Vector3 position, float power, float radius )
	{
		// Hits during fades or while hidden are ignored.
		if( m_eState == EnergyMeshStates.IDLE || m_eState == EnergyMeshStates.UPDATING )
		{
			Vector3[] aVertices = m_CoMeshFilter.mesh.vertices;
			Color[] aColors = m_CoMeshFilter.mesh.colors;
			for( int i=0; i<aVertices.Length; ++i )
			{
				//-- если растояние до удара меньше радиуса поражения, делаем вычисления цвета
				float distance = (position - m_CoTransform.TransformPoint( aVertices[i] )).sqrMagnitude;
				// distance holds the squared distance, so radius is compared in squared units.
				if( distance < radius )
				{
					m_eState = EnergyMeshStates.UPDATING;
					// The falloff is ((radius−d)/radius)^4. With power 20 and radius 3, d=0 adds
					// 20 and d=1.5 adds 1.25.
					aColors[i].a += power * Mathf.Pow( (radius - distance) / radius, 4 );
				}
			}
			m_CoMeshFilter.mesh.colors = aColors;
			enabled = true;
		}
	}
	
	//-- 
	//--
	void SetAlpha( float fAlpha )
	{
		Color[] aColors = m_CoMeshFilter.mesh.colors;
		for( int i=0; i<aColors.Length; ++i )
		{
			aColors[i].a = fAlpha;
		}
		m_CoMeshFilter.mesh.colors = aColors;
	}
	
	//--
	//--
	private void EvEndShowing()
	{
		// This is raised by DialogInOut when showing ends, which makes the mesh accept hits.
		m_eState = EnergyMeshStates.IDLE;
	}
	
	//--
	//--
	private void EvEndHiding()
	{
		m_eState = EnergyMeshStates.NOT_ACTIVE;
		if( EventEndHiding != null ) EventEndHiding();
	}
	
	//-- 
	//--
	private void EvPreventedDamage( ShipEquipment_EnergyShield coShield, Vector3 vDamagePos )
	{
		Hit( vDamagePos, _HitPower, _HitRadius );
	}
}
