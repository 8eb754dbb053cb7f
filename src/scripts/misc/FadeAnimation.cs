/*
 * Fades the alpha of listed text meshes and renderers along an animation curve. FadeIn and FadeOut
 * pick the curve and speed, reset time and enable the component. Update then samples the curve
 * until time passes 1. Everything starts fully transparent in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class FadeAnimation : MonoBehaviour 
{
	//-- Public Variables
	//--
	public AnimationCurve	_FadeIn;
	public float			_FadeInSpeed;
	public AnimationCurve	_FadeOut;
	public float			_FadeOutSpeed;
	
	//--
	//--
	float					m_fTime;
	
	//-- Object to fade
	//--
	public Renderer[]		_FadeRenderers;
	public TextMesh[]		_FadeTextMesh;
	
	//--
	//--
	AnimationCurve			m_FadeAnim;
	float					m_fFadeSpeed;

	//-- 
	//--
	void Awake()
	{
		SetFadeAlpha( 0.0f );
	}

	
	//-- 
	//--
	void Update()
	{
		if( m_FadeAnim != null )
		{
			// Curve time runs from 0 to about 1. A speed of 2 finishes in half a second, and a
			// speed of 0 never ends.
			m_fTime += Time.deltaTime * m_fFadeSpeed;
			float fAlpha = m_FadeAnim.Evaluate( m_fTime );
			SetFadeAlpha( fAlpha );

			// The last sample may land slightly past 1, so curves should hold their end value
			// there.
			if( m_fTime > 1.0f ) enabled = false;
		}
	}
	
	//-- Helpers functions
	//--
	void SetFadeAlpha( float fAlpha )
	{
		foreach( TextMesh txMesh in _FadeTextMesh )
		{
			Color coColor = txMesh.color;
			coColor.a = fAlpha;
			txMesh.color = coColor;
		}
		
		foreach( Renderer coRenderer in _FadeRenderers )
		{
			// Renderer.material gives each renderer its own material instance, so fades do not
			// touch shared materials.
			Color coColor = coRenderer.material.color;
			coColor.a = fAlpha;
			coRenderer.material.color = coColor;
		}		
	}
	
	//--
	//--
	public void FadeIn()
	{
		m_FadeAnim = _FadeIn;
		m_fFadeSpeed = _FadeInSpeed;
		m_fTime = 0.0f;
		enabled = true;
	}
	
	//--
	//--
	public void FadeOut()
	{
		m_FadeAnim = _FadeOut;
		m_fFadeSpeed = _FadeOutSpeed;
		m_fTime = 0.0f;
		enabled = true;
	}
	
	//--
	//-- 
	[ContextMenu("Find Renderers")]
	public void FindRenderers()
	{
		List<Renderer> aRenderers = new List<Renderer>( );
		aRenderers.AddRange( gameObject.GetComponentsInChildren<MeshRenderer>( true ) );
		_FadeTextMesh = gameObject.GetComponentsInChildren<TextMesh>( true );

		for( int i=0; i<_FadeTextMesh.Length; ++i )
		{
			aRenderers.Remove( _FadeTextMesh[i].renderer );
		}

		for( int i=aRenderers.Count-1; i>=0; --i )
		{
			// && binds before ||. Renderers without a material, or whose material has both _Color
			// and _TintColor, are dropped.
			if( ! aRenderers[i].sharedMaterial || 
			    aRenderers[i].sharedMaterial.HasProperty("_Color") && aRenderers[i].sharedMaterial.HasProperty("_TintColor") )
			{
				aRenderers.RemoveAt( i );
			}
		}

		_FadeRenderers = aRenderers.ToArray();
	}
}
