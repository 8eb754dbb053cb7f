/*
 * Moves the gameplay camera rig forward along world Z at a smoothed scroll speed. It follows the
 * player sideways, or on bonus stages yaws the rig and zooms the field of view from the player's
 * screen height. Awake caches the main camera, copies its projection to two companion cameras,
 * captures frustum planes once and subscribes to stage, player, intro and resolution events, which
 * OnDestroy removes. Most event handlers only set targets (speed, smooth time, FOV) that Update
 * then approaches with SmoothDamp. Update also refreshes the box, fast_pos and InverseRotation
 * that the visibility and screen-clamping queries read.
 */
using System;
using UnityEngine;

public class GameCamera : MonoBehaviour
{
	public static GameCamera singleton;

	public float Speed;
    public float _GameOverSpeed;
	public float _GameOverSmoothTime = 1;
	public float _IntroSmoothTime = 3;
	public float _SpeedUpMultiplier = 2;
	public float _SpeedUpSmoothTime = 0.25f;

	/// <summary>
	/// Comes from the difficulty level in EvStartGame and scales m_fCurrentSpeed in both
	/// CurrentSpeed and scrollSpeed, but not the speed-up term.
	/// </summary>
	private float m_fSpeedMultiplier = 1;
    private float m_fCurrentSpeed;
	/// <summary>
	/// Eased toward m_fTargetScrollSpeedUp over _SpeedUpSmoothTime and added unscaled in
	/// CurrentSpeed; EvGameOver zeroes the target.
	/// </summary>
	private float m_fScrollSpeedUp;
	private float m_fTargetScrollSpeedUp;
	private float m_fSpeedUpAccel;
    private float m_fAccel;
	private float m_fTargetSpeed;
	private float m_fSmoothTime = 1;
    private float m_fFovChangeSmoothTime = 0.5f;

    /// <summary>
    /// Rebuilt every normal-play Update as the rig position (x forced to 0) plus offset, minus or
    /// plus range; read by IsInsideBox and IsBehindPlayer.
    /// </summary>
    private Vector3 m_vBoxMin;
    private Vector3 m_vBoxMax;

    public Vector3 offset = new Vector3(0, 0, 2);
    public Vector3 range = new Vector3(7.5f, 2.5f, 6);

    private Vector2 m_vScreenSize;
    private Vector3 m_vPrevPosition;
    private Vector3 m_vPrzyklejonaPosition;

    public float _BonusRotationSpeed = 20;
    public float _BonusRotationMargin = 0.25f;
    public float _BonusMinFovMultiplier = 0.7f;
    private float m_fStartFOV;
    private float m_fTargetFOV;
    private float m_fFovChangeVelocity;

    public float LevelWidth;

    public Camera _BulletsCamera;
    public Camera _CubeFontsCamera;
    public Transform _Pivot;

	public Vector3 _StartCloudsOffset;
	public GameObject _StartChmuryPrefab;

    [HideInInspector] public int fast_pos;

    /// <summary>
    /// Captured once in Awake relative to the rig's z at that moment (frustrumOffset);
    /// IsInsideFrustrum shifts the tested point rather than recomputing the planes.
    /// </summary>
    private Plane[] frustrumPlanes;
    private Plane[] wideFrustrumPlanes;
    private float frustrumOffset;

    private Camera mainCamera;
    private Plane mainPlane;
    private static Transform mainCameraTransform;

    public static Vector3 scrollSpeed = Vector3.zero;
    /// <summary>
    /// Static and reset to 0 in each Awake, so GetFastPosOffset and GetFastPosWaterOffset return 0
    /// except in scenes whose name contains "Stage_9".
    /// </summary>
    private static float m_fFastPosAlpha = 0;

    private GameObject m_WaveDir;
    private GameObject m_BackgroundDir;
    private GameObject m_TerrainDir;

    /// <summary>
    /// With step 0 fast_pos stays 0; with step 1 it is the rig z rounded to an int.
    /// </summary>
    private float m_fFastPosStep;

    private Transform m_COTransform;
    private Quaternion m_qInverseRotation;

	public static event Action<bool> EventGameCameraEnabled;

	public Vector3 PivotPosition
	{
		get { return _Pivot.position; }
	}

	public Vector3 Position
	{
		get { return m_COTransform.position; }
		set { m_COTransform.position = value; }
	}

	public Vector3 LocalPosition
	{
		get { return m_COTransform.localPosition; }
		set { m_COTransform.localPosition = value; }
	}

	public Vector3 PositionPrzyklejona
	{
		get { return m_vPrzyklejonaPosition; }
	}

	public Quaternion Rotation
	{
		get { return m_COTransform.rotation; }
	}

    public Quaternion InverseRotation
    {
        get { return m_qInverseRotation; }
    }

	public static Vector3 CameraPosition
	{
		get { return mainCameraTransform.position; }
		set { mainCameraTransform.position = value; }
	}

    public Camera MainCamera
    {
        get { return mainCamera; }
    }

    public Transform MainCameraTransform
    {
        get { return mainCameraTransform; }
    }

	public float ScrollSpeedUp
	{
		get { return m_fTargetScrollSpeedUp; }
		set { m_fTargetScrollSpeedUp = value; }
	}

    /// <summary>
    /// Example: base 5, multiplier 1.2, speed-up 0.5 gives 5 * 1.2 + 0.5 = 6.5 units per second.
    /// </summary>
    private float CurrentSpeed 
	{
		get { return m_fCurrentSpeed * m_fSpeedMultiplier + m_fScrollSpeedUp; }
	}

	void Awake()
    {
        if (GameSettings.IsSelectedBonusStage)
        {
            m_fFastPosStep = 0;
            fast_pos = 0;
        }
        else
        {
            m_fFastPosStep = 1;
            fast_pos = -100;
        }
        
        m_fFastPosAlpha = 0;

        m_WaveDir = GameObject.Find("Wave");
        m_BackgroundDir = GameObject.Find("Bkg");
        m_TerrainDir = GameObject.Find("Terrain");

        m_fCurrentSpeed = m_fTargetSpeed = Speed;

        // Taken from the scene name and separate from GameSettings.IsSelectedBonusStage and
        // Stage._BonusStage; it decides whether the level width and box depth are rescaled.
        bool bonus = Application.loadedLevelName.ToLower().Contains("bonus");

        singleton = this;
        m_COTransform = transform;
        if(!_Pivot)
            _Pivot = m_COTransform;
        
        m_qInverseRotation = Quaternion.Inverse(m_COTransform.rotation);

        mainCamera = Camera.main;
		mainCameraTransform = mainCamera.transform;
		mainPlane = new Plane(Vector3.up, Vector3.zero);

        mainCamera.farClipPlane = 40;
        mainCamera.fieldOfView = 35;

        Vector3 mbp = mainCameraTransform.localPosition;
        mbp.y = 14.4604f;
        mainCameraTransform.localPosition = mbp;

        Vector3 lcp = mainCameraTransform.position;
        float scaleFactor = 0.75f / (Screen.width / (float)Screen.height);
        
        // Both companion cameras must be assigned; they take the same projection so their layers
        // line up with the main view.
        _BulletsCamera.fieldOfView = mainCamera.fieldOfView;
        _BulletsCamera.nearClipPlane = mainCamera.nearClipPlane;
        _BulletsCamera.farClipPlane = mainCamera.farClipPlane;

        _CubeFontsCamera.fieldOfView = mainCamera.fieldOfView;
        _CubeFontsCamera.nearClipPlane = mainCamera.nearClipPlane;
        _CubeFontsCamera.farClipPlane = mainCamera.farClipPlane;

        m_fStartFOV = mainCamera.fieldOfView;
        m_fTargetFOV = m_fStartFOV;

        lcp.y += (scaleFactor - 1) * 5;
        mainCameraTransform.position = lcp;

        if(!bonus)
        {
            LevelWidth *= scaleFactor * scaleFactor;
            range.z *= scaleFactor;
        }

        m_vScreenSize = new Vector2(ScreenManager.Width, ScreenManager.Height);

        // Outside stage 0 Update stays off until EvStartGame re-enables the component.
        enabled = (GameSettings.SelectedStage == 0) || (Application.loadedLevelName == "Stage_0");

        // Splits Unity's six planes by orientation. Planes facing mostly along Z fill
        // frustrumPlanes, and the first two also fill wideFrustrumPlanes. Planes facing mostly
        // along X are added with distance raised by 1, so points one unit beyond them still count
        // as inside. At most four planes are kept.
        Plane[] frustrum = GeometryUtility.CalculateFrustumPlanes(mainCamera);
        frustrumPlanes = new Plane[4];
        wideFrustrumPlanes = new Plane[2];
        
        int index = 0;
        int wide_index = 0;
        foreach (Plane plane in frustrum)
        {
            float dot = Vector3.Dot(plane.normal, Vector3.forward);
            if(Mathf.Abs(dot) > 0.5f && index < 4)
            {
                frustrumPlanes[index++] = plane;
                if(wide_index < 2)
                    wideFrustrumPlanes[wide_index++] = plane;
            }
            else
            {
                dot = Vector3.Dot(plane.normal, Vector3.right);
                if(Mathf.Abs(dot) > 0.5f && index < 4)
                {
                    frustrumPlanes[index] = plane;
                    frustrumPlanes[index].distance += 1;
                    ++index;
                }
            }
        }

        // A ray along +Z from z = -100 meets the two wide planes; the Raycast return values are
        // ignored.
        Ray R = new Ray(new Vector3(0, 0, -100), Vector3.forward);
        float dist1 = 0, dist2 = 0;

        wideFrustrumPlanes[0].Raycast(R, out dist1);
        wideFrustrumPlanes[1].Raycast(R, out dist2);

        if(!bonus)
        {
            // The box depth becomes half the gap between the hits, and its centre the midpoint.
            // Example: hits at 95 and 115 give range.z = 10 and dist1 = 95 - 100 + 10 = 5, so
            // offset.z places the box centre at world z 5 relative to the rig.
            range.z = (dist2 - dist1) * 0.5f;
            dist1 += -100 + range.z;

            offset.z = dist1 - Position.z;
        }

        frustrumOffset = m_COTransform.position.z;

        Stage.EventStartGame += EvStartGame;
		Stage.EventGameOver += EvGameOver;
        Stage.EventGameCompleted += EvGameOver;
        Stage.EventQuitGame += EvQuitGame;

		Player.EventEndAnimFlyIntoStage += EvEndAnimFlyIntoStage;
        
        Intro.EventIntroStarted += EvIntroStarted;
		Intro.EventIntroFlightFinished += EvIntroFlightFinished;
		Intro.EventIntroFlyInto += EvIntroFlyInto;

        ScreenManager.ResolutionChangedEvent += EvResolutionChanged;
        
        // Parented to the rig so it travels with it, placed at _StartCloudsOffset with world
        // identity rotation.
        if(_StartChmuryPrefab)
        {
			GameObject go = (GameObject)Instantiate(_StartChmuryPrefab);
			go.transform.parent = transform;
			go.transform.localPosition = _StartCloudsOffset;
			go.transform.rotation = Quaternion.identity;
        }

		// The alpha is element [2,1] of a rotation built from the main camera's rotation and half
		// its FOV.
		if(Application.loadedLevelName.Contains("Stage_9"))
		{
            Quaternion roll = Quaternion.Euler(90, 0, 0) * Quaternion.Inverse(Camera.main.transform.rotation) * Quaternion.Euler(Camera.main.fieldOfView * 0.5f, 0, 0);  
            Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, roll, new Vector3(1, 1, 1));
			m_fFastPosAlpha = matrix[2, 1];
		}
	}

    int camera_licznik = 0;
    void Grab()
    {
        // Counter 7 yields "grab_0007.png", captured at twice the screen resolution.
        string filename = "grab_" + camera_licznik.ToString("0000") + ".png";
        camera_licznik++;
        Application.CaptureScreenshot(filename, 2);
    }
    
    /// <summary>
    /// The events are static, so without these removals a destroyed camera would keep receiving
    /// calls.
    /// </summary>
    void OnDestroy()
    {
        Stage.EventStartGame -= EvStartGame;
        Stage.EventGameOver -= EvGameOver;
        Stage.EventGameCompleted -= EvGameOver;
        Stage.EventQuitGame -= EvQuitGame;

        Player.EventEndAnimFlyIntoStage -= EvEndAnimFlyIntoStage;

        Intro.EventIntroStarted -= EvIntroStarted;
        Intro.EventIntroFlightFinished -= EvIntroFlightFinished;
		Intro.EventIntroFlyInto -= EvIntroFlyInto;

        ScreenManager.ResolutionChangedEvent -= EvResolutionChanged;
    }

    void Update()
    {
        // Viewport coordinates run 0 to 1: x from the left edge, y from the bottom.
        Vector3 v = mainCamera.WorldToViewportPoint(Player.singleton.Position);
        float normalizedX = v.x;

        float normalizedY = v.y;

        float dt = Time.deltaTime;
		if (TSingleton<Stage>.singleton._BonusStage)
		{
		    // Lerp clamps y to 0..1. Example: start 35, multiplier 0.7, y 0.5 gives 35 * 0.85 =
		    // 29.75.
		    m_fTargetFOV = m_fStartFOV * Mathf.Lerp(
                1,
                _BonusMinFovMultiplier,
                normalizedY
            );

            float currentFOV = mainCamera.fieldOfView;
		    currentFOV = Mathf.SmoothDamp(
    				currentFOV,
                    m_fTargetFOV,
    				ref m_fFovChangeVelocity,
    				m_fFovChangeSmoothTime
            );

		    _BulletsCamera.fieldOfView = currentFOV;
			mainCamera.fieldOfView = currentFOV;
		}
		else if(Mathf.Abs(m_fTargetFOV - m_fStartFOV) > 0.01f || Mathf.Abs(m_fTargetFOV - mainCamera.fieldOfView) > 0.01f)
        {
            float currentFOV = mainCamera.fieldOfView;
			// Smooth times at or below 0.01 snap straight to the target instead of easing.
			if(m_fFovChangeSmoothTime > 0.01f)
			{
				currentFOV = Mathf.SmoothDamp(
    				currentFOV,
    				m_fTargetFOV,
    				ref m_fFovChangeVelocity,
    				m_fFovChangeSmoothTime
                );
			}
			else
			{
			    currentFOV = m_fTargetFOV;	
			}
			
		    _BulletsCamera.fieldOfView = currentFOV;
			mainCamera.fieldOfView = currentFOV;
        }

        // Before the stage starts, or during a bonus fly-in, this code doesn't move the rig. It
        // only measures the rig's motion, tracks the player horizontally and returns early,
        // skipping the box, speed smoothing and FOV reset.
        if(!TSingleton<Stage>.singleton.isStarted()
		  || (TSingleton<Stage>.singleton._BonusStage && Player.singleton.IsFlyingInto))
        {
            if(dt > float.Epsilon)
            {
				// Dividing by the multiplier stores a pre-multiplier speed. Only readings strictly
				// between 5 and 6 are kept: 0.11 units in 0.02 s at multiplier 1 gives 5.5 and is
				// kept, while 0.1 gives exactly 5 and is rejected.
				float speed = (Position.z - m_vPrevPosition.z) / (m_fSpeedMultiplier * dt);
				if(speed > 5 && speed < 6)
				{
					m_fCurrentSpeed = speed;
                }
            }

            m_vPrevPosition = Position;

            fast_pos = DistanceToFastPos(Position.z);

            // On game over this position keeps advancing at CurrentSpeed while the rig itself
            // isn't moved here.
            if(TSingleton<Stage>.singleton.isGameOver())
				m_vPrzyklejonaPosition += Vector3.forward * (CurrentSpeed * dt);

			Vector3 pos = LocalPosition;
			// Scaling by FlyingIntoNormalizedTime keeps x near 0 early in the fly-in and reaches
			// full tracking as it completes.
			if(!TSingleton<Stage>.singleton._BonusStage)
				pos.x = Mathf.Lerp(-LevelWidth, LevelWidth, normalizedX) 
					* Player.singleton.FlyingIntoNormalizedTime;

			LocalPosition = pos;
            return;
        }

		// Move forward
		Position += Vector3.forward * (CurrentSpeed * dt);

        // In normal play it simply mirrors the rig position.
        m_vPrzyklejonaPosition = Position;
		Vector3 p = LocalPosition;

        fast_pos = DistanceToFastPos(Position.z);
        
        if(WrecksManager.singleton)
        {
            WrecksManager.singleton.AddDistance(CurrentSpeed * dt);
        }
        
        // Static, so other code reads it without a reference; it leaves out the speed-up term.
        scrollSpeed = Vector3.forward * m_fCurrentSpeed * m_fSpeedMultiplier;
        
        // Compute local X
		if(TSingleton<Stage>.singleton._BonusStage)
		{
            // Maps x 0..1 to +1..-1 with a dead zone of _BonusRotationMargin. Example: x 0.1 gives
            // 0.8, rescaled to (0.8 - 0.25) / 0.75 ≈ 0.73, and at speed 20 that yaws about 14.7
            // degrees per second around the rig's own up axis.
            float rotationSpeed = (-normalizedX * 2 + 1);
            if(Mathf.Abs(rotationSpeed) > _BonusRotationMargin)
            {
                float rotSign = Mathf.Sign(rotationSpeed);
                rotationSpeed = (Mathf.Abs(rotationSpeed) - _BonusRotationMargin) / (1 - _BonusRotationMargin);
			    float rotation = rotSign * rotationSpeed * dt;
			    rotation *= _BonusRotationSpeed;
			                        
			    Quaternion rot = Quaternion.Euler(0, rotation, 0);
			    m_COTransform.rotation = m_COTransform.rotation * rot;
			}
		}
		else
		{
			// Example: LevelWidth 4 and player x 0.75 give local x = 2.
			p.x = Mathf.Lerp(-LevelWidth, LevelWidth, normalizedX);
		}

		LocalPosition = p;

        // Speed modifiers
        m_fCurrentSpeed = Mathf.SmoothDamp(m_fCurrentSpeed, m_fTargetSpeed, ref m_fAccel, m_fSmoothTime);
        // Both speeds ease toward their targets, so events that change a target produce gradual
        // changes.
        m_fScrollSpeedUp = Mathf.SmoothDamp(m_fScrollSpeedUp, m_fTargetScrollSpeedUp, ref m_fSpeedUpAccel, _SpeedUpSmoothTime);

		// Zeroing x keeps the box centred on the level axis instead of following the sideways
		// tracking.
		Vector3 offsetCenter = m_COTransform.position;
		offsetCenter.x = 0;
		m_vBoxMin = offsetCenter + offset - range;
        m_vBoxMax = offsetCenter + offset + range;

		// Refreshed after any bonus yaw so InverseRotation matches this frame.
		m_qInverseRotation = Quaternion.Inverse(m_COTransform.rotation);

        m_fTargetFOV = m_fStartFOV;
    }

    /// <summary>
    /// Example: z 12.6 gives 13 with step 1, and always 0 with step 0.
    /// </summary>
    public int DistanceToFastPos(float distance)
    {
        return Mathf.RoundToInt(distance * m_fFastPosStep);
    }

    /// <summary>
    /// Always true on bonus stages and false before Awake has built the planes. The point is
    /// shifted back by the rig's travel since Awake. It fails if it lies more than radius outside
    /// any plane. The wide option tests only the two Z-facing planes.
    /// </summary>
    public bool IsInsideFrustrum(Vector3 point, float radius = 0.0f, bool wide = false)
    {
		if(TSingleton<Stage>.singleton._BonusStage)
			return true;

        if(frustrumPlanes == null || wideFrustrumPlanes == null)
            return false;
        
        bool result = true;

        float dist = m_COTransform.position.z - frustrumOffset;
        point.z -= dist;

        Plane[] planes = frustrumPlanes;
        if(wide)
            planes = wideFrustrumPlanes;

        foreach(Plane plane in planes)
        {
            if(plane.GetDistanceToPoint(point) < -radius)
            {
                result = false;
                break;
            }
        }

        return result;
    }

    public bool IsInsideBox(Vector3 point)
    {
        // Ignores y; the bounds are inclusive.
        if(point.z > m_vBoxMax.z || point.z < m_vBoxMin.z || point.x < m_vBoxMin.x || point.x > m_vBoxMax.x)
            return false;

        return true;
    }

    public bool IsInsideBox(Vector3 point, float radius)
    {
        if(point.z > m_vBoxMax.z + radius || point.z < m_vBoxMin.z - radius || point.x < m_vBoxMin.x - radius || point.x > m_vBoxMax.x + radius)
            return false;

        return true;
    }

    /// <summary>
    /// Only z is compared: a point counts as behind once it is more than radius before the box's
    /// near edge.
    /// </summary>
    public bool IsBehindPlayer(Vector3 point, float radius)
    {
        if(point.z < m_vBoxMin.z - radius)
            return true;

        return false;
    }

    /// <summary>
    /// Slides pos along the line from the camera until y = 0. Example: camera (0,10,0) and pos
    /// (2,5,4) give dir (-2,5,-4) and the result (4,0,8). At camera height dir.y is 0 and the
    /// division yields non-finite values.
    /// </summary>
    public Vector3 GetMainPlanePosition(Vector3 pos)
    {
        Vector3 dir = mainCameraTransform.position - pos;
        Vector3 point = new Vector3( 
            pos.x - pos.y / dir.y * dir.x,
            0,
            pos.z - pos.y / dir.y * dir.z
        );

        return point;
    }

    public static float GetFastPosWaterOffset(Vector3 pos)
    {
        // Only points below y = -5.9 are offset, by their depth under that level times the alpha.
        if(pos.y < -5.9f)
            return (pos.y + 5.9f) * m_fFastPosAlpha;

        return 0;
    }

    public static float GetFastPosOffset(Vector3 pos)
    {
        if(pos.y < 0)
            return pos.y * m_fFastPosAlpha;

        return 0;
    }

    public Vector3 ClampScreenPosition(Vector3 pos)
    {
        // The default 0.02 becomes 0.05 after the overload adds 0.03.
        return ClampScreenPosition(pos, 0.02f);
    }

    /// <summary>
    /// Projects pos to the ground plane, converts it to screen space and clamps it, then converts
    /// back. Horizontal bounds come from ResizeViewport and vertical ones from the screen height.
    /// The screen z from WorldToScreenPoint keeps the same depth. Example: margin 0.05 and height
    /// 1000 limit y to 50..950.
    /// </summary>
    public Vector3 ClampScreenPosition(Vector3 pos, float margin)
    {
        margin += 0.03f;

        Vector3 dir = mainCameraTransform.position - pos;
        Vector3 point = new Vector3( 
            pos.x - pos.y / dir.y * dir.x,
            0,
            pos.z - pos.y / dir.y * dir.z
        );

        Vector3 screenPos = mainCamera.WorldToScreenPoint(point);
        float borderMargin = ResizeViewport.Width * margin;
        screenPos.x = Mathf.Clamp(screenPos.x, ResizeViewport.Left + borderMargin, ResizeViewport.Right - borderMargin);
        screenPos.y = Mathf.Clamp(screenPos.y, ScreenManager.Height * margin, ScreenManager.Height * (1 - margin));

        point = mainCamera.ScreenToWorldPoint(screenPos);

        return point;
    }

    /// <summary>
    /// Reverses x velocity near a side edge only when it points outward, and reverses z near the
    /// bottom edge only when z is negative. It uses m_vScreenSize, which EvResolutionChanged keeps
    /// current.
    /// </summary>
    public Vector3 FixPopupVelocity(Vector3 position, Vector3 velocity, float margin)
    {
        Vector3 fixedVelocity = velocity;

        Vector3 screenPos = mainCamera.WorldToScreenPoint(position);

        if((screenPos.x <= m_vScreenSize.x * margin && velocity.x < 0) || (screenPos.x >= m_vScreenSize.x * (1 - margin) && velocity.x > 0))
        {
            fixedVelocity.x *= -1;
        }

        if(screenPos.y <= m_vScreenSize.y * margin && velocity.z < 0)
        {
            fixedVelocity.z *= -1;
        }

        return fixedVelocity;
    }

	/// <summary>
	/// Expects at least two elements: the target speed, then the smooth time.
	/// </summary>
	private void SetScrollSpeed(float[] param)
	{
		SetScrollSpeed(param[0], param[1]);
	}

    private void SetScrollSpeed(float speed, float smoothTime = 1)
    {
        m_fTargetSpeed = speed;
		m_fSmoothTime = smoothTime;
    }

    public void AddScrollSpeed(float add)
    {
        m_fTargetSpeed += add;
        // The target is clamped to 0..2 after the addition.
        m_fTargetSpeed = Mathf.Clamp(m_fTargetSpeed, 0, 2);
    }

    /// <summary>
    /// Raises the event first, then toggles the three cameras and the scene roots found in Awake.
    /// Deactivating its own GameObject also stops Update.
    /// </summary>
    public void EnableCameras(bool bEnable = true, bool bCreateAudioListener = false)
    {
        if(EventGameCameraEnabled != null)
            EventGameCameraEnabled(bEnable);

        mainCamera.enabled = bEnable;
        _BulletsCamera.enabled = bEnable;
        _CubeFontsCamera.enabled = bEnable;

        if(m_WaveDir)
            m_WaveDir.SetActive(bEnable);
        if(m_BackgroundDir)
            m_BackgroundDir.SetActive(bEnable);
        if(m_TerrainDir)
            m_TerrainDir.SetActive(bEnable);

        gameObject.SetActive(bEnable);

        if(bCreateAudioListener)
        {
            TSingleton<GUICamera>.singleton.gameObject.AddComponent<AudioListener>();
        }
    }

	public void SetFov(float fTargetFOV, float fTime, float fSmoothTime)
	{
		float value = Mathf.Lerp(m_fStartFOV, fTargetFOV, fTime);
		// Only accepts a value no wider than the current target. Because Update resets the target
		// each frame, the narrowest request of a frame wins. Example: start 35, fTargetFOV 25,
		// fTime 0.5 gives 30, which is accepted while the target is still 35.
		if(value <= m_fTargetFOV + float.Epsilon)
		{
			m_fTargetFOV = value;
			m_fFovChangeSmoothTime = fSmoothTime;
		}
	}
	
    private void EvStartGame()
    {
        // Set game difficulty
        DifficultyLevel difficultyLevel = TSingleton<GlobalGameData>.singleton.GetDifficultyLevel(GameSettings.SelectedDifficulty);
        // This multiplier scales the scroll speed for the rest of the stage.
        m_fSpeedMultiplier = difficultyLevel.scrollMultiplier;
        
        enabled = true;
    }

    private void EvQuitGame()
    {
        // Also adds an AudioListener to the GUI camera so audio keeps a listener once this rig is
        // deactivated.
        EnableCameras(false, true);
        _BonusRotationSpeed = 0;
    }
    
    private void EvGameOver()
    {
        // Restores normal time, eases toward _GameOverSpeed over _GameOverSmoothTime, and stops
        // bonus yaw and the speed-up.
        Time.timeScale = 1;
		m_fTargetSpeed = _GameOverSpeed;
		m_fSmoothTime = _GameOverSmoothTime;
        _BonusRotationSpeed = 0;
        m_fTargetScrollSpeedUp = 0;
    }
    
    private void EvEndAnimFlyIntoStage()
    {
    }

    private void EvIntroStarted()
    {
    }

    private void EvIntroFlyInto()
    {
	}

    private void EvIntroFlightFinished()
    {
        // Later speed changes ease over _IntroSmoothTime, and the stage component is switched on.
        m_fSmoothTime = _IntroSmoothTime;
        TSingleton<Stage>.singleton.enabled = true;
    }

    private void EvResolutionChanged(int nWidth, int nHeight)
    {
        m_vScreenSize = new Vector2(nWidth, nHeight);
    }

    private void OnDrawGizmos()
    {
        if(m_COTransform != null)
        {
            Vector3 position = m_COTransform.position;
            position.x = 0;

            Gizmos.color = Color.yellow;
            // Draws the box from the live offset and range, so it can show inspector edits before
            // Update recomputes m_vBoxMin and m_vBoxMax.
            Gizmos.DrawWireCube(position + offset, range * 2);
        }
    }
}
