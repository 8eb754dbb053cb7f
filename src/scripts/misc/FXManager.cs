/*
 * Holds a single instance that plays pooled particle effects and sounds for bullet hits, muzzle
 * fire and listed prefabs. Only the singleton instance builds the prefab pool and listens for
 * bonus collection. Every instance reads whether hit effects are enabled from the selected quality
 * setting. Hit and fire effects reuse one scene particle system per index, and EmitFX makes one
 * instance per prefab the first time it is needed.
 */
using UnityEngine;
using System.Collections.Generic;

public class FXManager : TSingleton<FXManager>
{
    #region Private note
	private Transform m_COTransform;
    #endregion

    public FxNode[] _BulletHitEffects;
    public ParticleSystem[] _BulletFireEffects;
    public GameObject[]	_FxPrefabs;
	
	/// <summary>
	/// Keys are the allowed prefabs, and each value is the single instance made from that prefab,
	/// or null until its first EmitFX.
	/// </summary>
	private Dictionary<GameObject,ParticleSystem>	m_vDictionaryFx	= new Dictionary<GameObject,ParticleSystem>();
	
    [System.Serializable]
    public class FxNode
    {
        public ParticleSystem _ParticleSystem;
        public GameObject[]      _SfxList;
    }

	private bool m_bEnableHitFx = true;

	//-- 
	//--
	protected override void Awake()
	{
		base.Awake();
		if( TSingleton<FXManager>.singleton == this )
		{
			m_COTransform = transform;
			
			for( int iFx=0; iFx<_FxPrefabs.Length; ++iFx )
			{
				// Dictionary.Add throws on a duplicate key, so each prefab may appear only once in
				// _FxPrefabs.
				m_vDictionaryFx.Add( _FxPrefabs[iFx], null );
			}
			
			//--
			//--
			Bonus.EventCollected += EvCollectedBonus;
		}
		
		//--
		//--
		if( QualityManager._Selected != null )
		{
			m_bEnableHitFx = QualityManager._Selected._EnableHitFx;
		}
	}
	
	protected override void OnDestroy()
	{
		if( TSingleton<FXManager>.singleton == this )
		{
			Bonus.EventCollected -= EvCollectedBonus;
		}
		base.OnDestroy();
	}

	public void PlaySfx(GameObject[] sfxList, Vector3 position)
	{
		if(sfxList != null && sfxList.Length > 0) 
		{
			// With one entry, it plays directly. Otherwise one entry is chosen uniformly from [0,
			// Length).
			if(sfxList.Length == 1) 
			{
				SfxManager.singleton.Play(sfxList[0], position);
			} 
			else 
			{
		    	int sfxIndex = Random.Range(0, sfxList.Length);
				SfxManager.singleton.Play(sfxList[sfxIndex], position);	
			}	
		}
	}

	public void HitFX(int fxIndex, Vector3 position)
	{
		// The index is checked only against the upper bound. The sound plays even when hit
		// particles are turned off.
		if(fxIndex < _BulletHitEffects.Length) 
		{
			if( m_bEnableHitFx )
			{
				ParticleSystem fx = _BulletHitEffects[fxIndex]._ParticleSystem;
				// Turning the object off and on restarts the shared system at the new spot, which
				// cuts off any earlier play.
				fx.gameObject.SetActive(false);
				fx.transform.position = position;
				fx.gameObject.SetActive(true);
				fx.Play();
			}
			PlaySfx( _BulletHitEffects[fxIndex]._SfxList, position);
		} 
	}

	public void HitFX(int fxIndex, Bullet bullet)
	{
		if(fxIndex < _BulletHitEffects.Length) 
		{
			if( m_bEnableHitFx )
			{
				ParticleSystem fx = _BulletHitEffects[fxIndex]._ParticleSystem;
				fx.gameObject.SetActive(false);
				fx.transform.position = bullet.transform.position;
				fx.transform.rotation = bullet.transform.rotation;
				fx.gameObject.SetActive(true);
				fx.Play();
			}
			PlaySfx(_BulletHitEffects[fxIndex]._SfxList, bullet.Position);
		} 
	}

	public void FireFX(int fxIndex, Vector3 position, Quaternion rotation)
	{
		// The quality flag for hit effects also turns off muzzle effects.
		if( m_bEnableHitFx )
		{
			if(fxIndex < _BulletFireEffects.Length) 
			{
				_BulletFireEffects[fxIndex].gameObject.SetActive(false);
				_BulletFireEffects[fxIndex].transform.position = position;
				_BulletFireEffects[fxIndex].transform.rotation = rotation;
				_BulletFireEffects[fxIndex].gameObject.SetActive(true);
				_BulletFireEffects[fxIndex].Play();
			}
		}
	}
	
	public void EmitFX( GameObject goPrefab, Vector3 position )
	{
		//-- Check in the array if prefix exists
		//--
		if( m_bEnableHitFx && goPrefab && m_vDictionaryFx.ContainsKey( goPrefab ) )
		{
			// Prefabs not listed in _FxPrefabs never play. The first use makes an instance,
			// parents it under the manager and keeps its first child particle system.
			if( !m_vDictionaryFx[goPrefab] )
			{
				m_vDictionaryFx[ goPrefab ] =
						(Instantiate( goPrefab ) as GameObject).GetComponentInChildren<ParticleSystem>();
				m_vDictionaryFx[ goPrefab ].transform.parent = m_COTransform;
			}
			m_vDictionaryFx[goPrefab].gameObject.SetActive( false );
			m_vDictionaryFx[goPrefab].transform.position = position;
			m_vDictionaryFx[goPrefab].gameObject.SetActive( true );
			m_vDictionaryFx[goPrefab].Play();
		}
	}
	
	//--
	//--
	private void EvCollectedBonus( Bonus coBonus )
	{
		if( coBonus._PrefabFxOnCollected )
		{
			EmitFX( coBonus._PrefabFxOnCollected, coBonus.Position );
		}
	}
	
	/// <summary>
	/// Objects with particle systems play them, or resume their emission. Turning off only stops
	/// emission, so live particles finish. Objects without particle systems are simply activated or
	/// deactivated.
	/// </summary>
	public static void SetFxEnabled( bool bEnabled, GameObject goFX )
	{
		if( goFX )
		{
			ParticleSystem[] aParticleSystems = goFX.GetComponentsInChildren<ParticleSystem>();
			if( aParticleSystems.Length > 0 )
			{
				if( bEnabled )
				{
					for( int iPS=0; iPS<aParticleSystems.Length; ++iPS )
					{
						if( ! aParticleSystems[iPS].isPlaying )
						{
							aParticleSystems[iPS].Play();
						}
						else
						{
							aParticleSystems[iPS].enableEmission = true;
						}
					}
				}
				else
				{
					for( int iPS=0; iPS<aParticleSystems.Length; ++iPS )
					{
						if( aParticleSystems[iPS].isPlaying )
						{
							aParticleSystems[iPS].enableEmission = false;
						}
					}
				}
			}
			else
			{
				goFX.SetActive( bEnabled );
			}
		}
	}
}
