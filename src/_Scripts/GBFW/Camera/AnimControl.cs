/*
 * Starts a legacy Animation after a delay, optionally on a clip picked at random. While waiting,
 * the clip is held on its first frame at speed 0. Update counts the delay down, either always or
 * only once the Stage singleton reports it has started. StartAnim then plays at a randomized speed
 * and disables the component so Update stops. When _FireEvents is set, it raises start and end
 * events, with the end event scheduled through Invoke. FastForward and StopAnimation adjust or
 * cancel that schedule.
 */
using UnityEngine;

public class AnimControl : MonoBehaviour
{
	//-----------------------------------------------------------------------
	private void Awake()
	{
		// Playback is started only by this component, never by Unity on load.
		animation.playAutomatically = false;
	}

	//-----------------------------------------------------------------------
	private void Start()
	{
		m_fDelay = delay;
		if( _RandomAnimClips != null && _RandomAnimClips.Length > 0 )
		{
			// The integer Range excludes its upper bound, so the index is always a valid slot.
			int nID = UnityEngine.Random.Range( 0, _RandomAnimClips.Length );
			animation.clip = _RandomAnimClips[ nID ];
		}
		if( m_fDelay > 0f )
		{
			SetSpeed( 0f );
			animation.Play( PlayMode.StopAll );
			// Sample applies the first-frame pose immediately, so nothing pops in before the delay
			// ends.
			animation.Sample();
		}
		else
		{
			StartAnim();
		}
	}


	//-----------------------------------------------------------------------
	private void Update()
	{
		if( m_fDelay > 0f )
		{
			if( ignorePause || TSingleton<Stage>.singleton.isStarted() )
			{
				m_fDelay -= Time.deltaTime;
				if( m_fDelay <= 0f )
				{
					StartAnim();
				}
			}
		}
	}

	//-----------------------------------------------------------------------
	public void SetSpeed(float s)
	{
		foreach(AnimationState state in animation )
		{
			// Every call rewinds every state to its start, not just the speed.
			state.normalizedTime = 0;
			state.speed = s;
		}
	}

	//-----------------------------------------------------------------------
	private void StartAnim()
	{
		if( animation )
		{
			animation.Play();

			// Example: speed 1 and speedRandom 0.2 give a speed between 0.8 and 1.2.
			SetSpeed( speed + UnityEngine.Random.Range( -speedRandom, speedRandom ) );

			enabled = false;

			if( _FireEvents)
			{
				if( EventStartAnimation != null )
					EventStartAnimation();

				Invoke("EvEndAnimation", animation.clip.length / speed );
			}
		}
	}
	
	//-----------------------------------------------------------------------
	public event System.Action EventEndAnimation;
	public event System.Action EventStartAnimation;
	public float delay;
	public bool ignorePause = true;
	public float speed = 1;
	public float speedRandom;
	private float m_fDelay;
	
	public bool _FireEvents;

	public bool _CanFastForward = true;

	public AnimationClip[] _RandomAnimClips;

	public void FastForward( float fFastForwardSpeed )
	{
		if( _CanFastForward )
		{
			delay = 0;
			// A tiny positive remainder makes a pending delay end on the next counted Update.
			m_fDelay = 0.0001f;
			speed *= fFastForwardSpeed;
			
			if( animation && animation.isPlaying && !enabled)
			{
				animation[animation.clip.name].speed = speed;
				CancelInvoke("EvEndAnimation");
				// Example: a 4 s clip at time 1 with speed now 2 fires the end event after 1.5 s.
				Invoke("EvEndAnimation", (animation.clip.length - animation[animation.clip.name].time) / speed );
			}
		}
	}

	//-----------------------------------------------------------------------
	private void EvEndAnimation()
	{
		if( EventEndAnimation != null )
			EventEndAnimation();
	}
	
	//-----------------------------------------------------------------------
    public void StopAnimation()
    {
		if( animation )
        {
			// Cancelling first keeps a scheduled end event from firing after the stop.
			CancelInvoke("EvEndAnimation");

			enabled = false;
			
			animation.Stop();
        }
    }
}
