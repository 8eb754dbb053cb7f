/*
 * Drives effects on the main game camera: positional shakes, full-screen colour flashes through
 * the material's _FlashColor, a fading motion blur, easing toward a target camera while an object
 * is attached, and timed thunder and storm flashes. Static calls queue shake and flash objects
 * into static lists. Update advances each one by the frame time, sums the live ones over the
 * camera's base pose or into the flash colour, and drops the expired ones. Start must run before
 * anything is queued, because it creates those lists, builds the shake lookup and records the base
 * pose. Storm and thunder effects act only after the game-start event has fetched the StormFX
 * component.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraFX : TSingleton< CameraFX > {
	/// <summary>
	/// Tunable shake preset looked up by type in Shake. One random factor drawn from minMaxScale
	/// multiplies time, amplitude and speed. A positive radius fades the amplitude by distance from
	/// the player, while the default -1 leaves it unfaded.
	/// </summary>
	[System.Serializable]
	public class CameraFX_ShakeDef
	{
		public CameraFX.ShakeType type;
		public float time;
		public float amplitude;
		public float speed;
		public bool screenFlash;
		public float radius = -1;
		public Vector2 minMaxScale = new Vector2(0.75f, 1);
	}

	public Material cameraFxMaterial;

	// Mega bomb blast fx
	public Color _MegaBombBlastColor;
	[Range(0, 1)]
	public float _MegaBombBlastBrightness;
	public float _MegaBombBlastAnimTime   = 1;
    public Color _EnemyNukeBlastColor;
    [Range(0, 1)]
    public float _EnemyNukeBlastBrightness;
    public float _EnemyNukeBlastAnimTime   = 1;
	
	/// <summary>
	/// Set together by AttachObject. While attachedObject is non-null, Update eases the main camera
	/// toward targetCamera's pose and FOV, so targetCamera must be set as well.
	/// </summary>
	private static Camera targetCamera = null;
	private static Transform attachedObject = null;
	private Transform cameraTransform;

	public CameraFX_ShakeDef[] shakeDefinitions;
	private static Dictionary<ShakeType, CameraFX_ShakeDef> shakeDictionary;

	MotionBlur motionBlur;
	Camera mainCamera;
	/// <summary>
	/// Base pose captured in Start; shakes are laid over cameraOffset and cameraRotation, so the
	/// camera settles back onto them as the offsets decay.
	/// </summary>
	Vector3 startPosition;
	Quaternion cameraRotation;
    Vector3 cameraOffset;
	float fovVelocity;
	float shakeAmplitude;
	float shakeTime;
	float motionBlurAmount;
	float motionBlurTimer;
	float motionBlurTime;
    private float m_fThunderDelay;

    // Thunder
    private Vector2 m_vThundersMinMaxDelay = new Vector2(0.1f, 10.0f);
	// Storm
	private StormFX m_Storm;

	public enum ShakeType
	{
		None   = 0,
		Small  = 1,
		Medium = 2,
		Big    = 3,
		Huge   = 4,
		Thunder= 5,
	}

	protected override void Awake()
	{
		base.Awake();

		// Only the surviving singleton subscribes, and OnDestroy unsubscribes under the same
		// check, so the handler count stays balanced.
		if ( singleton == this )
		{
			Stage.EventStartGame += EvStartGame;

			// disable post-pro if HQ is disabled
			ColorCorrectionCurves colorCorrection = gameObject.GetComponent<ColorCorrectionCurves>();
			if ( colorCorrection != null )
			{
				// Without a QualityManager the correction stays on; otherwise it follows the
				// selected quality preset.
				if ( TSingleton<QualityManager>.singleton != null )
					colorCorrection.enabled = QualityManager._Selected._PostproColorCorrection;
				else
					colorCorrection.enabled	= true;
			}
		}
	}

	protected override void OnDestroy()
	{
		if ( singleton == this )
		{
			Stage.EventStartGame -= EvStartGame;
		}

		base.OnDestroy();
	}
	
	void Start() 
	{
		flashes = new List<CameraFX_Flash>();
		shakes = new List<CameraFX_Shake>();
		shakeDictionary = new Dictionary<ShakeType, CameraFX_ShakeDef>();
        
        for(int i = 0; i < shakeDefinitions.Length; i++)
        {
            CameraFX_ShakeDef shakeDef = shakeDefinitions[i];
            // Dictionary.Add throws on a repeated key, so each ShakeType may appear at most once
            // in shakeDefinitions.
            shakeDictionary.Add(shakeDef.type, shakeDef);
        }

		mainCamera = GameCamera.singleton.MainCamera;
		cameraTransform = mainCamera.transform;
		startPosition = GameCamera.singleton.Position;
		cameraOffset = cameraTransform.localPosition;
		cameraRotation = cameraTransform.localRotation;

		motionBlur = mainCamera.gameObject.GetComponent<MotionBlur>();
	}
		
	void StartSequence()
	{
		// Disables player weapons, turns the target camera off and copies its far clip plane to
		// the main camera.
		Player.singleton.EnableWeapons(false, false);
		
		if(targetCamera)
		{
			targetCamera.enabled = false;
			mainCamera.farClipPlane = targetCamera.farClipPlane;
		}
	}
	
	void MotionBlur(float[] param)
	{
		if(param.Length >= 2)
			MotionBlur(param[0], param[1]);
	}
	
	/// <summary>
	/// Restarts the blur at full amount. Update then scales it by the square of the remaining time
	/// fraction, so amount 1 over 2 s is 0.25 after 1 s, and disables the component at zero.
	/// </summary>
	void MotionBlur(float amount, float time)
	{
		motionBlurTimer = motionBlurTime = time;
		motionBlur.blurAmount = motionBlurAmount = amount;
		
		motionBlur.enabled = true;
	}

	public static void FlashLong()
	{
		Flash(Color.white, 5f);
	}

	public static void FlashMedium()
	{
		Flash(Color.white, 1f);
	}

	public static void FlashShort()
	{
		Flash(Color.white, 0.5f);
	}
		
	/// <summary>
	/// Example: amplitude 2 with scale 0.8 gives 1.6. With radius 10 and the point 4 units from the
	/// player (its height is replaced by the player's), rScale is 0.6 and amplitude becomes 0.96.
	/// Points beyond the radius get zero amplitude, but the shake and any flash are still queued.
	/// </summary>
	public static void Shake(ShakeType type, Vector3 pos)
	{
		if(type == ShakeType.None)
			return;
        CameraFX_ShakeDef definition;
        if(!shakeDictionary.TryGetValue(type, out definition))
		    return;
        
		float scale = Random.Range(definition.minMaxScale.x, definition.minMaxScale.y);
		float amplitude = definition.amplitude * scale;
        float speed = definition.speed * scale;
        float time = definition.time * scale;
        if(definition.radius > 0f)
        {
            pos.y = Player.singleton.Position.y;
            float dist = (pos - Player.singleton.Position).magnitude;
            float rScale = Mathf.Clamp01(1f - (dist / definition.radius));
            
            amplitude *= rScale;
        }
        
		ShakeCamera(amplitude, 0, time, 1, speed);
		
        if(definition.screenFlash)
			FlashShort();
	}

    public void CallSmallShake()
    {
        Shake(ShakeType.Small, Player.singleton.Position);
    }

    public void CallMediumShake()
    {
        Shake(ShakeType.Medium, Player.singleton.Position);
    }

    public void CallBigShake()
    {
        Shake(ShakeType.Big, Player.singleton.Position);
    }

    public void CallHugeShake()
    {
        Shake(ShakeType.Huge, Player.singleton.Position);
    }

	private static List<CameraFX_Shake> shakes;
	/// <summary>
	/// amplitude == 0		-> no effect
	/// angle == 0			-> no camera-roll effect
	/// time -> duration of the effect
	/// </summary>
	public static void ShakeCamera(float amplitude, float angle, float time, float smooth, float speed)
	{
		CameraFX_Shake shake = new CameraFX_Shake();
		shake.Init(amplitude, angle, time, smooth, speed);
		shakes.Add(shake);
	}

	/// <summary>
	/// param[0] is the duration, optionally followed by r, g, b, a. Fewer than five values falls
	/// back to white, and an empty array throws on param[0].
	/// </summary>
	void Flash(float[] param)
	{
		Color color = Color.white;
		if(param.Length >= 5)
			color = new Color(param[1], param[2], param[3], param[4]);
		Flash(color, param[0]);
	}

	void Flash(float time)
	{
		Flash(Color.white, time);
	}

	private static List<CameraFX_Flash> flashes;
	public static void Flash(Color color, float time)
	{
		CameraFX_Flash flash = new CameraFX_Flash();
		// Every flash uses the Slow curve, so its alpha falls with the square of the remaining
		// time.
		flash.Init(color, time, CameraFX_Flash.FlashType.Slow);
		flashes.Add(flash);
	}
	
	/// <summary>
	/// Passing null for obj stops the follow in Update and leaves the main camera where it was.
	/// </summary>
	public static void AttachObject(Transform obj, Camera cam)
	{
		attachedObject = obj;
		targetCamera = cam;
	}
	
	void Update() 
	{
		float dt = Time.deltaTime;
		
		// arenga smooth si estamos siguiendo un objeto (hook cable)
		if(attachedObject)
		{
			Vector3 objPos = attachedObject.position;
			objPos.y = startPosition.y;
			// Smoothing time in seconds. The Slerp steps use dt / att, about 0.056 per frame at 60
			// fps, so each frame closes a fixed fraction of the remaining gap.
			float att = 0.3f;
			
			// camera FOV
			mainCamera.fieldOfView = Mathf.SmoothDamp(mainCamera.fieldOfView, targetCamera.fieldOfView, ref fovVelocity, att);
			
			// camera position
			objPos = Vector3.Slerp(mainCamera.transform.position, targetCamera.transform.position, dt / att); 
			GameCamera.singleton.Position = objPos - cameraOffset;
			
			// camera rotation
			mainCamera.transform.rotation = Quaternion.Slerp(mainCamera.transform.rotation, targetCamera.transform.rotation, dt / att);
		}
		
		// Motion blur
		if(motionBlurTimer > 0)
		{
			motionBlurTimer -= dt;
			
			float att = motionBlurTimer / motionBlurTime;
			motionBlur.blurAmount = motionBlurAmount * att * att;

			if(motionBlurTimer <= 0)
				motionBlur.enabled = false;
		}
		
		// Shake
		if(shakes.Count > 0)
		{
			// Live shakes add their offsets and compose their rotations; the total is then laid
			// over the base pose.
			Vector3 offset = Vector3.zero;
			Quaternion rotation = Quaternion.identity;
			
			for(int i = 0; i < shakes.Count; i++)
			{
				CameraFX_Shake shake = shakes[i];
				shake.Update(dt);
				
				if(shake.IsEnabled)
				{
					offset += shake.Offset;
					rotation = shake.Rotation * rotation;
				}
				else
				{
					shakes.RemoveAt(i);
				}
				
				// camera position
				cameraTransform.localPosition =	cameraOffset + offset;
				// camera rotation
				cameraTransform.localRotation = rotation * cameraRotation;
			}
		}
		
		// Shader Flash
		if(cameraFxMaterial && flashes.Count > 0)
		{
			// Accumulation starts from zero alpha, and the sum is scaled by its own alpha. For
			// example, one white flash at alpha 0.5 gives (0.5, 0.5, 0.5, 0.25).
			Color cFactor = Color.black;
			cFactor.a = 0;
			for(int i = 0; i < flashes.Count; i++)
			{
				CameraFX_Flash flash = flashes[i];
				flash.Update(dt);
				
				if(flash.IsEnabled)
				{
					cFactor += flash.CurrentColor;
				}
				else
				{
					flashes.RemoveAt(i);
				}
				
				cameraFxMaterial.SetColor("_FlashColor", cFactor * cFactor.a);
			}
		}

        // Thunders
        if(m_bThundersEnabled == true)
        {
            m_fThunderDelay -= dt;
            if(m_fThunderDelay <= 0)
            {
                Thunder();
                m_fThunderDelay = Random.Range(m_vThundersMinMaxDelay.x, m_vThundersMinMaxDelay.y);
            }
        }
    }

    /// <summary>
    /// The camera shake follows 0.6 s after the storm's thunder. Neither happens until EvStartGame
    /// has found a StormFX.
    /// </summary>
    private void Thunder()
    {
        if(m_Storm != null)
        {
            // Do thunder visual effect delayed
            Invoke("ThunderShake", 0.6f);
            m_Storm.Thunder();
        }
    }

    private void AlarmFlash()
    {
        if (m_Storm != null)
        {
            m_Storm.Flash(Color.white, 0.3f, 0.5f);            
        }
    }

    private void EnableThunders(float [] delay)
    {
        m_vThundersMinMaxDelay.x = delay[0];
        m_vThundersMinMaxDelay.y = delay[1];
        EnableThunders(m_vThundersMinMaxDelay);
    }
	
    public void EnableThunders(Vector2 vThundersMinMaxDelay)
    {
        m_vThundersMinMaxDelay = vThundersMinMaxDelay;
        m_fThunderDelay = Random.Range(m_vThundersMinMaxDelay.x, m_vThundersMinMaxDelay.y);
        m_bThundersEnabled = true;
    }

    public void DisableThunders()
    {
        m_bThundersEnabled = false;
    }

    private void MegaBombBlast() // Mega bomb blast FX
    {
        if (m_Storm != null)
            m_Storm.Flash(_MegaBombBlastColor, _MegaBombBlastBrightness, _MegaBombBlastAnimTime);
    }

    private void EnemyNukeBlast()
    {
        if (m_Storm != null)
            m_Storm.Flash(_EnemyNukeBlastColor, _EnemyNukeBlastBrightness, _EnemyNukeBlastAnimTime);
    }
    
	private bool m_bThundersEnabled;
	
    private void ThunderShake()
    {
        Shake(ShakeType.Thunder, Player.singleton.Position);
    }

    private void EvStartGame()
    {
        // Get storm class
        m_Storm = GetComponent<StormFX>();
    }

	#region class Camera ShakeEffect
	/// <summary>
	/// One decaying shake. Update moves the offset around a circle in the XZ plane whose radius is
	/// amplitude times the squared remaining-time fraction, so amplitude 2 with half the time left
	/// gives radius 0.5.
	/// </summary>
	public class CameraFX_Shake
	{
		float timer;
		float amplitude;
		float angle;
		float speed;
		float time;
		Vector3 velocity;
		Vector3 offset;
		Quaternion rotation;
		
		public Vector3 Offset { get { return offset; } }
		public Quaternion Rotation { get { return rotation; } }
			
		public bool IsEnabled
		{
			get { return timer > 0f; }
		}
		
		public void Init(float amp, float a, float t, float s, float spd)
		{
			amplitude = amp;
			angle = a;
			time = timer = t;
			speed = spd;
			rotation = Quaternion.identity;
		}
		
		public void Update(float delta_time)
		{			
			timer -= delta_time;
			
			float att = Mathf.Max(timer / time, 0);
			att *= att;
			
			float si = att * speed * timer;
			
			if(amplitude > 0)
			{
				Vector3 pos = Vector3.zero;
				pos.x = Mathf.Cos(si) * amplitude * att;
				pos.z = Mathf.Sin(si) * amplitude * att;
				pos.y = 0;
				
				offset = pos;
			}
			
			// A nonzero angle tilts pitch and yaw. Because att is reset to 1, this tilt keeps full
			// strength for the whole duration.
			if(angle > float.Epsilon)
			{
				att = 1;
				rotation = Quaternion.Euler(
					Mathf.Cos(speed * timer) * angle * att, 
					Mathf.Sin(speed * timer) * angle * att, 0);
			}
		}	
	}
	#endregion

	#region class Camera FlashEffect
	/// <summary>
	/// One fading colour. Update keeps the RGB and scales the alpha by the remaining-time fraction
	/// raised to 1, 2 or 3 for Linear, Slow or Fast, so at half time Slow keeps 0.25 and Fast keeps
	/// 0.125.
	/// </summary>
	public class CameraFX_Flash
	{
		float timer;
		Color currentColor;
		Color color;
		float time;
		
		public Color CurrentColor { get { return currentColor; } }
        
		public enum FlashType
		{
			Linear,
			Slow,
			Fast,
		}
		
		FlashType flashType;
		
		public bool IsEnabled
		{
			get { return timer > 0f; }
		}
        
		public void Init(Color c, float t, FlashType type)
		{
			color = c;
			timer = time = t;
			flashType = type;
		}
		
		public void Update(float delta_time)
		{			
			timer -= delta_time;
					
			float att = Mathf.Max(timer / time, 0);
			if(flashType == FlashType.Fast)
				att = att * att * att;
			else if(flashType == FlashType.Slow)
				att *= att;
			
			currentColor = color;
			currentColor.a = color.a * att;
		}	
	}
	#endregion
}
