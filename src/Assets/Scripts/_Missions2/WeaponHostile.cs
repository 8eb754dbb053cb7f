/*
 * Runs an enemy gun on a fire timer. Awake hides the bullet prefabs and swaps in the low-quality
 * prefab when the selected quality setting asks for it. Start scales bullet speed by the stage
 * multiplier and, when there are several fire pivots and an FX sequence, clones that sequence onto
 * every pivot. Each LateUpdate adds frame time until the fire rate is reached, then, for a player
 * weapon or an on-screen one, either restarts the active pivot's FX sequence or fires directly.
 * Fire plays a randomised sound and moves the weapon onto the next pivot, so successive shots
 * cycle through the pivots.
 */
using System;
using UnityEngine;

public class WeaponHostile : Weapon
{
	public Bullet _BulletPrefab;
	public Bullet _BulletPrefabLowQuality; // if LQ mode enabled, these bullets are spawned

	public float _BulletSpeed;
	public float _BulletDamage;

	public GameObject _SfxFire;
	
	/// <summary>
	/// Played by OnFire, through a legacy Animation if it has one, otherwise through an Animator's
	/// "Fire" state.
	/// </summary>
	[NonSerialized] public GameObject animOnFire;
	[NonSerialized] public IDT_FxSequencer _FireFxSequence;
	
	/// <summary>
	/// Start and LateUpdate read Length unconditionally, so this must be assigned, even if empty,
	/// before Start runs.
	/// </summary>
	[HideInInspector] public Transform[] _FirePivots;
	/// <summary>
	/// Index into both _FirePivots and m_FireSequencers; SetFirePivot wraps it back to 0 past the
	/// last pivot.
	/// </summary>
	private int m_nActivePivot = 0;
    /// <summary>
    /// One cloned sequencer per pivot, created in Start only when there is more than one pivot and
    /// _FireFxSequence is set.
    /// </summary>
    private IDT_FxSequencer[] m_FireSequencers;

	/// <summary>
	/// Position snapshot taken at the start of each LateUpdate; Weapon_HostileMissile spawns from
	/// it.
	/// </summary>
	protected Vector3 m_vPosition;
	/// <summary>
	/// Bullet speed after the stage multiplier; Weapon_HostileMissile2 replaces it with its
	/// missile's end speed.
	/// </summary>
	protected float   m_fDefaultSpeed = 1.0f;

	public float DefaultSpeed	{
		get	{
			return m_fDefaultSpeed;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		if(_BulletPrefab)
		{
			// hide in game, will be active on instantion
			_BulletPrefab.gameObject.SetActive(false);
			m_coBulletPrefab = _BulletPrefab; // make script backward compatible..
			// check if there's low quality prefab
			if(_BulletPrefabLowQuality != null)
			{
				// The low-quality prefab is hidden as well, whichever prefab ends up selected.
				_BulletPrefabLowQuality.gameObject.SetActive(false);
				// if device is low quality and low quality version is specified, use it instead
				if( QualityManager._Selected != null
				 && QualityManager._Selected._LowQualityBullets)
				{
					m_coBulletPrefab = _BulletPrefabLowQuality;
				}
			}
		}
	}
	
	protected override void Start ()
	{
		base.Start();
		
		// Applied once per instance in Start, e.g. speed 10 with multiplier 1.5 becomes 15.
		_BulletSpeed *= TSingleton<Stage>.singleton._BulletsSpeedMultipier;
		m_fDefaultSpeed = _BulletSpeed;

		if(_FirePivots.Length>1 && _FireFxSequence!=null)
		{
			// spawn secondary FX
			m_FireSequencers = new IDT_FxSequencer[_FirePivots.Length];
            for(int i=0;i<m_FireSequencers.Length;i++)
            {
                // Each clone sits at its pivot's origin with identity local rotation, so it
                // follows that pivot.
                m_FireSequencers[i] = (IDT_FxSequencer)UnityEngine.Object.Instantiate(_FireFxSequence);
                m_FireSequencers[i].transform.parent = _FirePivots[i];
                m_FireSequencers[i].transform.localPosition = Vector3.zero;
                m_FireSequencers[i].transform.localRotation = Quaternion.identity;
                m_FireSequencers[i].gameObject.SetActive(true);
            }
            // The source sequence is deactivated so only the per-pivot clones show.
            _FireFxSequence.gameObject.SetActive(false);
            SetFirePivot(0);
        }
	}	
	// Update is called once per frame
	protected override void LateUpdate ()
	{		
		m_vPosition = m_COTransform.position;
			
		m_fFireTime += Time.deltaTime;
		if (m_fFireTime >= m_fFireRate)
		{
			// The timer resets to zero rather than subtracting the rate, so overshoot is dropped:
			// rate 0.5 with time 0.52 gives the next shot about 0.5 s later.
			m_fFireTime = 0.0f;
			
			// The timer has already been reset, so an off-screen enemy skips this shot and waits a
			// full period again.
			if(IsPlayerWeapon() || GameCamera.singleton.IsInsideFrustrum(m_COTransform.position))
			{
				if(_FireFxSequence)
				{
					// With several pivots this relies on m_FireSequencers, which Start only built
					// if _FireFxSequence was set at that time.
					if(_FirePivots.Length>1)
						m_FireSequencers[m_nActivePivot].ResetSequence();
					else
                        _FireFxSequence.ResetSequence();
				}
				else
				{
					Fire();
					OnFire();
				}
			}
		}
	}
	public override void Fire()
	{
        base.Fire();
		FireSfx();
		
		// Advances to the next pivot with wrap-around, e.g. with 3 pivots, index 2 goes to 3,
		// which becomes 0.
		SetFirePivot(m_nActivePivot+1);
	}
	protected void FireSfx()
	{
		if (_SfxFire)
		{
			// Pitch and volume are drawn from ranges held by the base class.
			var pitch = UnityEngine.Random.Range(m_vSfxPitchMinMax.x, m_vSfxPitchMinMax.y);
			var vol = UnityEngine.Random.Range(m_vSfxVolumeMinMax.x, m_vSfxVolumeMinMax.y);
			TSingleton<SfxManager>.singleton.Play(_SfxFire,vol,pitch);
		}
	}
	protected virtual void SetFirePivot(int nIdx)
	{
		// With zero or one pivot nothing moves, and m_nActivePivot keeps its value.
		if(_FirePivots.Length>1){
			if(nIdx>=_FirePivots.Length)
				nIdx = 0;
			
			m_nActivePivot = nIdx;
			Transform tPivot = _FirePivots[nIdx];
			// The weapon is reparented onto the pivot and centred on it; its local rotation is
			// left unchanged.
			m_COTransform.parent 		 	= tPivot;
			m_COTransform.localPosition 	= Vector3.zero;
		}
	}

	public override float GetBulletDamage()
	{
		// The inspector damage scaled by the base class's damage multiplier.
		return _BulletDamage * m_fDamageMultipier;
    }

    protected override void OnFire()
    {
		if (animOnFire)
		{
			if (animOnFire.animation != null)
				animOnFire.animation.Play();
			else	if (animOnFire.GetComponent<Animator>() != null)
				animOnFire.GetComponent<Animator>().Play("Fire");
		}
    }
}
