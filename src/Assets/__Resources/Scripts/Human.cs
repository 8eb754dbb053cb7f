/*
 * Runs a rescuable human. Each frame it hides the human or drops it, based on its position against
 * the camera's fast position. It then picks the nearest live player and fills a progress ring
 * while that player stays inside collectRadius. When the timer runs out, the human is pulled along
 * a shrinking line to the player, and OnCollected fires events, statistics and points before the
 * object is destroyed. SetState and SetBubble choose a sprite-sheet speech bubble, and the pivot
 * turns toward the player. Bubble and tracking run only from CollectHuman, so they update only
 * while a live player is tracked.
 */
using UnityEngine;
using System.Collections.Generic;

public class Human : MonoBehaviour 
{
	[System.Serializable]
	public class GradientKey 
	{
		public float time;
		public Color color;
	}

	public enum eCollectHumanState
	{
		None,
		Idle,
		Collecting,
		Angry,
		OutOfRange
	}

	[System.Serializable]
	public class BubbleAnim
	{
		public eCollectHumanState _State;
		public int _Index;
		public float _Speed = 5.0f;
	}

	/// <summary>
	/// Seconds ranges sampled with Random.Range in Start, where x is the minimum and y the maximum.
	/// </summary>
	public Vector2	_TextBubbleDelayMinMax		= new Vector2( 4f, 6f );
	public Vector2	_TextBubbleVisibilityTimeMinMax = new Vector2( 4f, 5f );
	public float	_TextBubbleFadeOutSpeed		= 1f;
	public float	_TextBubbleFadeInScaleSpeed = 1f;
	public float	_TextBubbleSwitchScaleSpeed = 1f;
	/// <summary>
	/// Once the bubble timer passes a value drawn from this range, and the human is less than one
	/// unit ahead of the player in z, the Angry state is forced.
	/// </summary>
	public Vector2	_TextBubbleAgryTimeMinMax	= new Vector2( 8f, 10f );

	/// <summary>
	/// Per-human yaw speed in degrees and smoothing time for turning toward the player, both drawn
	/// once in Start.
	/// </summary>
	public Vector2	_TrackingAngularSpdMinMax	= new Vector2( 160f, 180f );
	public Vector2	_TrackingSmoothTimeMinMax	= new Vector2( 0.4f, 0.6f );

	/// <summary>
	/// Static events shared by every Human; listeners receive the human that was collected,
	/// collected as VIP, or left behind the camera.
	/// </summary>
	public	static	System.Action<Human> onCollectedEvent;
	public	static	System.Action<Human> EventCollectedVip;
	public	static	System.Action<Human> EventHumanLost;
	public	static	System.Action<Human> EventVIPLost;

	/// <summary>
	/// Start scales collectRadius and collectTime by the card modifiers, so the inspector holds
	/// base values; e.g. 2 seconds with a 0.5 speed modifier gives 1 second of standing in range.
	/// </summary>
	public float collectRadius = 3.0f;
	public float collectTime = 2.0f;
	public int Points = 0;

	/// <summary>
	/// When false, each rescue also increments the stage's rescued counter.
	/// </summary>
	public bool ignoreStats = true;

	public GameObject CollectFxPrefab = null;

	public Transform	_RotationPivot;
	public Transform	_Human;
	public Transform TextBubble;
	public Gradient _TextBubbleFadeOut;
	public AnimationCurve _TextBubbleFadeInScale;
	public AnimationCurve _TextBubbleSwitchScale;
	public BubbleAnim[] _TextBubbleStoryAnim;

	public Transform Shadow;
	public GameObject ring;
	public ProgressRing progressRing;
	public GUILineRenderer lineRenderer;
	public AudioClip sfxOutOfRange;
	public AudioClip sfxProgressStart;
	public GradientKey[] gradient;

	public Animation humanAnimation;

	/// <summary>
	/// Two points reused every frame for the player-to-human line, stored relative to this object's
	/// position.
	/// </summary>
	Vector3 lineOffset = new Vector3(0f, 0f, 0.1f);
	List<GUILineRenderer.GUILinePoint> linePoints = new List<GUILineRenderer.GUILinePoint>();
	/// <summary>
	/// After collection lineLenght shrinks toward zero through SmoothDamp, with lineVelocity as its
	/// damping state.
	/// </summary>
	float lineLenght = 0;
	float lineVelocity = 0;
	/// <summary>
	/// collectTimer counts down from collectTime while in range; outOfRangeTimer runs from 0.5 to 0
	/// while the ring blinks after leaving.
	/// </summary>
	float collectTimer = 0;
	float outOfRangeTimer = 0f;
	bool collected = false;
	bool inRange = false;

	/// <summary>
	/// Distance passed to IsBehindPlayer; Start keeps 4 only when the selected stage is 9 and uses
	/// 2 otherwise.
	/// </summary>
	float	m_fVisibilityRange	= 4.0f;

	Transform	m_COTransform	= null;
	AudioSource m_COAudio		= null;
	Renderer	m_rendRingAnim	= null;
	Renderer	m_rendRing		= null;
	Renderer	m_rendLine		= null;
	LineRenderer m_lineRescue	= null;

	/// <summary>
	/// SetBubble copies m_NextState into m_State, either at once when forced or when
	/// m_fStateChangeTimer runs out.
	/// </summary>
	eCollectHumanState	m_State			= eCollectHumanState.Idle;
	eCollectHumanState	m_NextState		= eCollectHumanState.None;
	float				m_fStateChangeTimer	= 0;

	/// <summary>
	/// Bubble clock in seconds: below -1 the bubble is hidden, from -1 it scales in, and past
	/// m_fTextBubbleVisibilityTime it fades out; collection sets it to 100 to force the fade.
	/// </summary>
	float	m_fTextBubbleTimer			= 0;
	public	Material[]				randomMaterials;
	public	Renderer				replaceInRenderer;
	Vector3							m_vTextBubbleStartScale;
	float							m_fTextBubbleVisibilityTime	= 0f;
	float							m_fTextBubbleAngryTime		= 0f;
	AnimationCurve					m_TextBubbleAnim;
	float							m_fTextBubbleAnimSpeed		= 0f;
	/// <summary>
	/// Sprite-sheet row chosen from the state's BubbleAnim, plus the looping column frame in [0,4)
	/// and its speed.
	/// </summary>
	int								m_nBubbleStoryAnimIdx		= 0;
	float							m_fBubbleStoryAnimFrame		= 0f;
	float							m_fBubbleStoryAnimSpeed		= 5.0f;
	bool							m_bTrackPlayer				= false;
	float				m_fAngularSpeed			= 180;
	float				m_fSmoothTime			= 1;
	/// <summary>
	/// Yaw rate in degrees per second produced by SmoothDampAngle and applied to the pivot.
	/// </summary>
	float				m_fAngularVelocity		= 0;

	/// <summary>
	/// Player currently tracked; it is cleared when destroyed or farther than collectRadius, then
	/// chosen again.
	/// </summary>
	Player				m_coPlayerInRange		= null;

	void Start()
	{
		if ( randomMaterials != null && randomMaterials.Length > 0 && replaceInRenderer ) {
			replaceInRenderer.material = randomMaterials[ Random.Range( 0, randomMaterials.Length ) ];
		}

		collectRadius		*= TSingleton<CardsManager>.singleton.ShipRescueRangeModificator;
		collectTime			*= TSingleton<CardsManager>.singleton.ShipRescueSpeedModificator;
		collectTimer		= collectTime;
		m_COTransform		= transform;
		m_rendRingAnim		= progressRing.renderer;
		
		if (ring)
		{
			m_rendRing		= ring.renderer;
			ring.transform.rotation = ring.transform.localRotation;
		}

		m_rendLine			= lineRenderer.renderer;
		lineRenderer.transform.rotation = Quaternion.identity;
		m_lineRescue		= lineRenderer.GetComponent<LineRenderer>();

		m_COAudio			= audio;
		// Placeholders for the two line ends; CollectHuman overwrites their positions before each
		// SetPoints call.
		linePoints.Add(new GUILineRenderer.GUILinePoint(Vector3.zero, 1));
		linePoints.Add(new GUILineRenderer.GUILinePoint(Vector3.zero, 1));

		ShowRing(false);

		// event subscriptions
		Stage.EventStartGame		+= EvStartGame;
		// Stage events are static, so these handlers are removed again in OnDestroy.
		Stage.EventGameCompleted	+= EvMissionEnd;
		Stage.EventGameOver			+= EvMissionEnd;

		if( GameSettings.SelectedStage != 9 )
			m_fVisibilityRange = 2.0f;

		// bubble events
		m_fTextBubbleTimer			= -Random.Range( _TextBubbleDelayMinMax.x, _TextBubbleDelayMinMax.y ) - 1f;
		m_fTextBubbleVisibilityTime = Random.Range( _TextBubbleVisibilityTimeMinMax.x, _TextBubbleVisibilityTimeMinMax.y );
		m_fTextBubbleAngryTime		= Random.Range( _TextBubbleAgryTimeMinMax.x, _TextBubbleAgryTimeMinMax.y );
        TextBubble.renderer.enabled = false;
		m_vTextBubbleStartScale		= TextBubble.localScale;

		// tracking
		m_bTrackPlayer				= true;
		// Forcing Idle runs SetBubble now, so the bubble row and the fade-in curve are set before
		// the first frame.
		SetState( eCollectHumanState.Idle, true );

		// random tracking parameters
		m_fAngularSpeed		= Random.Range( _TrackingAngularSpdMinMax.x, _TrackingAngularSpdMinMax.y );
		m_fSmoothTime		= Random.Range( _TrackingSmoothTimeMinMax.x, _TrackingSmoothTimeMinMax.y );

		// The fast position is computed after setup; OnEnable repeats it whenever the object is
		// re-enabled.
		UpdateFastPos();
	}

	void OnEnable()
	{
		UpdateFastPos();
	}

	void OnDestroy()
	{
		Stage.EventStartGame		-= EvStartGame;
		Stage.EventGameCompleted	-= EvMissionEnd;
		Stage.EventGameOver			-= EvMissionEnd;
	}

	/// <summary>
	/// Blinks the ring during the out-of-range countdown. outOfRangeTimer falls from 0.5 to 0, so
	/// the frequency goes from 40 to 50; e.g. at 0.5, sin(0.5*40) is about 0.91, so the ring shows.
	/// </summary>
	void PulseRing()
	{
		float pulseFreq = Mathf.Lerp(50f, 30f, outOfRangeTimer);
		bool show = (Mathf.Sin(outOfRangeTimer * pulseFreq) >= 0f);
		ShowRing(show);
	}

	/// <summary>
	/// Toggles the progress ring, the optional static ring and the line together.
	/// </summary>
	public virtual void ShowRing(bool show)
	{
		m_rendRingAnim.enabled = show;
		
		if (m_rendRing)
			m_rendRing.enabled = show;

		m_rendLine.enabled = show;
	}

	/// <summary>
	/// Fast-position slot of this human, compared every frame with the camera's slot.
	/// </summary>
	int			m_nFastPos	= 0;
	public bool VIP = false;
	
	public virtual void Update()
	{
		// Positive when the camera is ahead of the human. Below -12 the human is hidden and
		// skipped; above 5 it is tested for being left behind; from -12 to 5 it is shown.
		int fastPositionDifference = (GameCamera.singleton.fast_pos - m_nFastPos);
		
		// first check if the human is too far behind
		if (fastPositionDifference < -12)
		{
			ShowHuman(false);
			return;
		}
		
		// if the human is close enough, make sure it's visible
		if (fastPositionDifference > 5)
		{
			// Left behind: fire the VIP or the normal lost event, hide the human, and disable this
			// component so Update stops.
			if (GameCamera.singleton.IsBehindPlayer(_Human.position, m_fVisibilityRange))
			{
				if (VIP)
				{
					if (EventVIPLost != null) 
						EventVIPLost(this);
				}
				else
				{
					if (EventHumanLost != null)
						EventHumanLost(this);
				}
				ShowHuman(false);
				enabled = false;
				return;
			}
		}
		else
		{
			ShowHuman(true);
		}
		
		// Visibility is handled before this check, so humans can appear or be lost before the
		// stage starts or after game over.
		if (!TSingleton<Stage>.singleton.isStarted() || TSingleton<Stage>.singleton.isGameOver())
			return;

		// touch becomes true only when the search below picks a player in this frame.
		bool touch = false;

		if (m_coPlayerInRange != null)
		{
			if (m_coPlayerInRange.IsDestroyed || Vector3.Distance(_Human.position, m_coPlayerInRange.Position) > collectRadius)
				m_coPlayerInRange = null;
		}

		if (m_coPlayerInRange == null)
		{
			// With one player, it is picked if alive. With two, the first is taken only when it is
			// both nearer and alive; otherwise only the second is considered, and it is taken if
			// alive.
			if (Player.secondPlayer == null)
			{
				if (!Player.singleton.IsDestroyed)
				{
					m_coPlayerInRange = Player.singleton;
					touch = true;
				}
			}
			else
			{
				if (Vector3.Distance(_Human.position, Player.singleton.Position) < Vector3.Distance(_Human.position, Player.secondPlayer.Position) && !Player.singleton.IsDestroyed)
				{
					// maybe the first player
					m_coPlayerInRange = Player.singleton;
					touch = true;
				}
				else if (!Player.secondPlayer.IsDestroyed)
				{
					// maybe the second player
					m_coPlayerInRange = Player.secondPlayer;
					touch = true;
				}
			}
		}

		CollectHuman(m_coPlayerInRange);

		// When no player was chosen in this frame, a visible line or a running pulse is reset
		// through HideLine.
		if (!touch)
		{
			if ((m_rendLine.enabled) || (outOfRangeTimer > 0f))
				HideLine();
		}
	}

	/// <summary>
	/// Per-frame rescue step for the given player, advancing collection, the line, the bubble and
	/// the facing. Distance is measured from the human projected onto the camera's main plane and
	/// kept squared.
	/// </summary>
	void CollectHuman(Player player)
	{
		if ((player == null) || player.IsDestroyed)
			return;

		Vector3 playerPos = player.Position;
		Vector3 humanPos = _Human.position;
		float deltaTime = Time.deltaTime;
		Vector3 humanStaticPlane = GameCamera.singleton.GetMainPlanePosition(humanPos);
		float sqrDistance = (humanStaticPlane - playerPos).sqrMagnitude;

		if (collected)
		{
			// After collection the human is pulled along the player-to-human direction, the length
			// shrinking with a 0.1 s smooth time, and at 0.5 or less the rescue completes.
			lineLenght = Mathf.SmoothDamp(lineLenght, 0f, ref lineVelocity, 0.1f);
			Vector3 targetOffset = (humanPos - playerPos).normalized * lineLenght;
			_Human.position = playerPos + targetOffset;

			if (lineLenght <= 0.5f)
			{
				OnCollected();

				if (!ignoreStats)
					TSingleton<Stage>.singleton._Stats_HumanRescued++;

				TSingleton<Stage>.singleton.AddPoints(Points);

				Destroy(gameObject);
				// Disabling makes sure no further Update runs before the object is removed.
				enabled = false;
			}
		}
		else if (sqrDistance <= (collectRadius * collectRadius))
		{
			// norm is progress from 0 to 1; e.g. collectTime 2 and collectTimer 0.5 give 1 - 0.25
			// = 0.75. The gradient must hold at least one key.
			float norm = 1f - Mathf.Clamp01(collectTimer / collectTime);
			Color color = gradient[0].color;
			progressRing.SetProgress(norm);

			if (norm <= float.Epsilon)
			{
				// NOP
			}

			else if (norm >= 1f)
			{
				color = gradient[gradient.Length-1].color;
			}
			else
			{
				// evaluate the gradient at the current norm
				for (int ci=1; ci<gradient.Length; ++ci)
				{
					if (norm <= gradient[ci].time)
					{
						GradientKey key1 = gradient[ci-1];
						GradientKey key2 = gradient[ci];
                        float blend = Mathf.InverseLerp(key1.time, key2.time, norm);
                        color = Color.Lerp(key1.color, key2.color, blend);
						break;
					}
				}
			}
			
			m_rendRingAnim.material.color = color;
			
			collectTimer -= deltaTime;
			// Entering the radius starts the loop sound and the Collecting state once per entry.
			if (!inRange)
			{
				OnProgressStart();
			}
			inRange = true;

			ShowRing(true);
			// On completion the shadow and ring are hidden and the line is kept. The bubble timer
			// is set to 100 so the bubble fades out, and SetBubble ignores later states once
			// collected.
			if (collectTimer <= 0f)
			{
				collected = true;
				if (Shadow)
					Shadow.gameObject.SetActive(false);

				ShowRing(false);
				m_rendLine.enabled = true;

				lineLenght = (_Human.position - playerPos).magnitude;
				m_fTextBubbleTimer = 100f;
			}
		}
		else
		{
			// Leaving the radius pauses the loop and plays the out-of-range sound. It also
			// requests OutOfRange without forcing, so the state applies after the state delay.
			if (inRange)
			{
				inRange = false;
				outOfRangeTimer = 0.5f;
				m_COAudio.Pause();
				m_COAudio.PlayOneShot(sfxOutOfRange);
				SetState( eCollectHumanState.OutOfRange, false );
			}
			
			// The ring blinks for 0.5 s; when the countdown ends, HideLine resets progress, so
			// entering again starts from zero.
			if (outOfRangeTimer > 0f)
			{
				PulseRing();
				outOfRangeTimer -= deltaTime;
				if (outOfRangeTimer <= float.Epsilon)
				{
					HideLine();
				}
			}
		}

		if (m_rendLine.enabled)
		{
			// The line runs from the player, nudged in z by lineOffset, to the human's plane
			// position; both ends are stored relative to this object.
			Vector3 offPos = playerPos + lineOffset;
			Vector3 humPos = humanStaticPlane;
			linePoints[0].pos = offPos - m_COTransform.position;
			linePoints[1].pos = humPos - m_COTransform.position;
			lineRenderer.SetPoints(linePoints);
		}

		// Delayed state switch: counts down and calls SetBubble when it expires, if the requested
		// state differs.
		if( m_fStateChangeTimer > 0 )
		{
			m_fStateChangeTimer -= Time.deltaTime;
			if( m_NextState != m_State && m_fStateChangeTimer <= 0 )
			{
				SetBubble( m_NextState );
			}
		}
	
		m_fTextBubbleTimer += Time.deltaTime;

		if( m_fTextBubbleTimer > -1 )
		{
			// enable bubble renderer
			TextBubble.renderer.enabled = true;
			// The scale curve input rises from 0 at timer -1; e.g. with speed 2 the curve ends at
			// timer -0.5.
			float t = Mathf.Clamp01( ( m_fTextBubbleTimer + 1 ) * m_fTextBubbleAnimSpeed );
			TextBubble.transform.localScale = m_vTextBubbleStartScale * m_TextBubbleAnim.Evaluate( t );
		}

		// fade out
		if( m_fTextBubbleTimer > m_fTextBubbleVisibilityTime )
		{
			TextBubble.renderer.enabled = true;
			// Fade curve input; e.g. visibility 4.5 with fade speed 1 gives t = 0.5 at timer 5.
			float t = Mathf.Clamp01( ( m_fTextBubbleTimer - m_fTextBubbleVisibilityTime ) * _TextBubbleFadeOutSpeed );
			TextBubble.renderer.material.color = _TextBubbleFadeOut.Evaluate( t );
		}
		else
		{
			// Color.Lerp clamps its factor, so with timeScale 0.05 or more the color is set
			// straight to white.
			TextBubble.renderer.material.color = Color.Lerp( TextBubble.renderer.material.color, Color.white, 20 * Time.timeScale );
		}

		// loop story anim
		AnimBubble();

		if( m_fTextBubbleTimer > m_fTextBubbleAngryTime )
		{
			// Forcing Angry restarts the bubble timer at -1 through SetBubble while not collected.
			if( humanStaticPlane.z < player.Position.z + 1 )
			{
				// angry start

				SetState( eCollectHumanState.Angry, true );
			}
		}

		// tracking
		if( m_bTrackPlayer )
		{
			// Direction from player to human, flattened and turned into the pivot's local space; a
			// negative z is treated as the largest turn by forcing x to ±1.
			Vector3 vDir = (humanStaticPlane - playerPos);
			vDir.y = 0;
			vDir.Normalize();

			// transform dir from world to local
			vDir = Quaternion.Inverse( _RotationPivot.rotation ) * vDir;

			vDir.y = 0;
			vDir.Normalize();

			// find angle and define target angle
			if( vDir.z < 0 )
				vDir.x = Mathf.Sign( vDir.x );
			
			// A target yaw of m_fAngularSpeed times x, e.g. 170 * 0.5 = 85, feeds SmoothDampAngle
			// only for its velocity. Outside this branch the velocity keeps its last value, which
			// is applied below in degrees per second.
			if( vDir.z < 0 || Mathf.Abs( vDir.x ) > 0.3f )
			{
				float fAngle = m_fAngularSpeed * vDir.x;
				
				Mathf.SmoothDampAngle( 0, fAngle, ref m_fAngularVelocity, m_fSmoothTime );
			}
			
			if( Mathf.Abs( m_fAngularVelocity ) > float.Epsilon )
			{
				_RotationPivot.rotation = Quaternion.Euler( 0, m_fAngularVelocity * Time.deltaTime, 0 ) * _RotationPivot.rotation;
			}
		}

		// play idle anim every X seconds
		if( !_Human.animation.isPlaying && _IdleAnimNames.Length > 0 )
		{
			string sAnimName = _IdleAnimNames[ Random.Range( 0, _IdleAnimNames.Length ) ];
			_Human.animation.Play( sAnimName );
		}
	}

	/// <summary>
	/// Requests a bubble state. A timer under 0.1 restarts with a delay of 0.15 to 0.25 s. A
	/// running timer is kept, so after SetBubble's 0.5 s hold the request waits out the rest.
	/// bForce applies the state at once.
	/// </summary>
	void		SetState( eCollectHumanState eState, bool bForce = false )
	{
		m_NextState = eState;

		if( m_fStateChangeTimer < 0.1f )
		{
			m_fStateChangeTimer = Random.Range( 0.15f, 0.25f );
		}

		if( bForce )
		{
			SetBubble( m_NextState );
		}
	}

	/// <summary>
	/// Applies a state. The last matching BubbleAnim sets the sprite row and speed, with indices 1
	/// to 4 giving rows 3 down to 0; e.g. index 2 gives row 2. With no match the index stays 0,
	/// which deactivates the bubble.
	/// </summary>
	void		SetBubble( eCollectHumanState eState )
	{
		if( collected )
			return;

		int		nIndex = 0;

		foreach( BubbleAnim anim in _TextBubbleStoryAnim )
		{
			if( eState == anim._State )
			{
				nIndex = anim._Index;
				m_nBubbleStoryAnimIdx = 3 - Mathf.Clamp( nIndex - 1, 0, 4 );
				m_fBubbleStoryAnimSpeed = anim._Speed;
			}
		}

		m_State = m_NextState;
		m_fStateChangeTimer = 0.5f;

		// animate
		if( m_fTextBubbleTimer <= -1 || m_fTextBubbleTimer > m_fTextBubbleVisibilityTime + 1 )
		{
			m_TextBubbleAnim = _TextBubbleFadeInScale;
			m_fTextBubbleAnimSpeed = _TextBubbleFadeInScaleSpeed;
		}
		else if( m_fTextBubbleTimer >= 0 )
		{
			m_TextBubbleAnim = _TextBubbleSwitchScale;
			m_fTextBubbleAnimSpeed = _TextBubbleSwitchScaleSpeed;
		}

		// reset timer
		if( m_fTextBubbleTimer >= 0 )
		{
			m_fTextBubbleTimer = -1;
		}

		// if index == 0 turnoff bubble
		TextBubble.gameObject.SetActive( (nIndex != 0) );
	}

	/// <summary>
	/// Loops a strip of four columns. The frame wraps in [0,4) and columns run 3, 2, 1, 0; e.g.
	/// frame 2.3 gives column 1 at offset x 0.25. The row offset is m_nBubbleStoryAnimIdx times
	/// 0.25.
	/// </summary>
	void		AnimBubble()
	{
		// m_nBubbleStoryAnimIdx, m_fBubbleStoryAnimFrame, m_fBubbleStoryAnimSpeed
		m_fBubbleStoryAnimFrame = Mathf.Repeat( m_fBubbleStoryAnimFrame + Time.deltaTime * m_fBubbleStoryAnimSpeed , 4 );
		// calc current frame x
		int		nFrameX = 3 - Mathf.Clamp( Mathf.FloorToInt( m_fBubbleStoryAnimFrame ), 0, 4 );
		
		TextBubble.renderer.material.SetTextureOffset("_MainTex", new Vector2( nFrameX * 0.25f, m_nBubbleStoryAnimIdx * 0.25f ) );
	}

	/// <summary>
	/// Converts the human's z, plus the water offset at its position, into the camera's integer
	/// fast-position scale; skipped when no camera exists.
	/// </summary>
	void	UpdateFastPos()
	{
		if (GameCamera.singleton)
		{
			float WaterOffset = GameCamera.GetFastPosWaterOffset(_Human.position);
			m_nFastPos = GameCamera.singleton.DistanceToFastPos(_Human.position.z + WaterOffset);
		}
	}

	/// <summary>
	/// Acts only on a change, so spawn statistics count each hidden-to-shown switch; because it
	/// starts visible, the first show is not counted.
	/// </summary>
	void	ShowHuman( bool bShow )
	{
		if (m_bHumanVisible != bShow)
		{
			m_bHumanVisible = bShow;
			_Human.gameObject.SetActive(m_bHumanVisible);
			ring.SetActive(m_bHumanVisible);

			if (bShow)
				GameStatistics.IncHumanSpawned(VIP);
		}
	}

	bool m_bHumanVisible = true;

	/// <summary>
	/// Resets collection: full timer, stopped audio, empty progress, hidden ring and line, and no
	/// pulse.
	/// </summary>
	void HideLine()
	{
		collectTimer = collectTime;
		m_COAudio.Stop();
		progressRing.SetProgress(0);
		ShowRing(false);
		outOfRangeTimer = 0f;
	}

	/// <summary>
	/// Spawns the effect at the human's plane position and reports the rescue. For a VIP, when
	/// Promocje exists, it awards (difficulty+1) * stage * 10 stars both as emitted and as stage
	/// stars; e.g. difficulty 1 on stage 3 gives 60.
	/// </summary>
	public virtual void OnCollected()
	{
		Vector3 humPos = _Human ? _Human.position : m_COTransform.position;
		humPos = GameCamera.singleton.GetMainPlanePosition(humPos);
		if (CollectFxPrefab != null)
			Instantiate(CollectFxPrefab, humPos, Quaternion.identity);

		BonusManager.singleton.OnTournamentHumanRescued(this);
		GameStatistics.IncHumanRescued(VIP);

		if (VIP && Promocje.singleton != null)
		{
			Promocje.singleton.VIPCollected();

			BonusManager.singleton.EmitStarsBold(humPos, ((int)GameSettings.SelectedDifficulty + 1) * GameSettings.SelectedStage * 10, 2f, false);
			TSingleton<Stage>.singleton.AddExtraStageStars(((int)GameSettings.SelectedDifficulty + 1) * GameSettings.SelectedStage * 10);

			if (EventCollectedVip != null)
				EventCollectedVip(this);
		}

		if (onCollectedEvent != null)
			onCollectedEvent(this);
	}

	void _VIPCollected()
	{
	}

	/// <summary>
	/// Called once on entering the collect radius: starts the looping clip, adds the optional start
	/// sound, and requests Collecting after the state delay.
	/// </summary>
	public virtual void	OnProgressStart()
	{
		m_COAudio.Play();
		if (sfxProgressStart)
			m_COAudio.PlayOneShot(sfxProgressStart);

		SetState( eCollectHumanState.Collecting, false );
	}

	//ANIMATION
	public string[]	_IdleAnimNames;

	public void	EvStartGame()
	{
	}
	
	/// <summary>
	/// At game end or game over, a collection in progress or a pulsing ring is reset and this
	/// component disabled; other humans stay enabled.
	/// </summary>
	void			EvMissionEnd()
	{
		if ((m_rendLine.enabled) || (outOfRangeTimer > 0f))
		{
			HideLine();
			enabled = false;
		}
	}
}
