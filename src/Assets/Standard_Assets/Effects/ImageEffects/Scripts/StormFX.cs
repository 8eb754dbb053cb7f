/*
 * Camera image effect that flashes a colored tint over the screen, timed as lightning with a
 * delayed thunder sound. Thunder schedules DelayedSfx after a random delay and calls Flash, which
 * stores the color, brightness and duration, resets the timer and enables the component. While the
 * component is enabled, Update advances the timer, sets the tint alpha from one of two curves and
 * disables the component once the duration ends. OnRenderImage draws the effect through a
 * downsampled helper texture. The material is created lazily and destroyed with the component.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Storm")]
[RequireComponent(typeof(Camera))]
public class StormFX : MonoBehaviour {

	public Shader _StormShader;

    public Color _FilterColor;

    [Range(0f, 1f)]
    public float _Brightness = 0.1f;
    public float _AnimationTime = 1f;
    public AnimationCurve _Animation;
    public AnimationCurve _Animation2;

    public GameObject[] _ThunderSfx;

    public Vector2 _ThunderSfxDelayMinMax = new Vector2(0.4f, 0.8f);
    public Vector2 _ThunderSfxPitchMinMax = new Vector2(0.8f, 1.2f);
    public Vector2 _ThunderSfxVolumeMinMax = new Vector2(0.8f, 1f);


    public bool _DebugMode = false;

    private RenderTexture m_RenderTexture;
    private Material m_StormMaterial;
    private float m_fTimer = 0f;
    private Color m_Color;
    private float m_fBrightness = 0f;
    private float m_fAnimationTime = 0f;


    Material material
    {
        get
        {
            if (!m_StormMaterial)
            {
                // Created on first use and hidden from scene saving; OnDestroy destroys it.
                m_StormMaterial = new Material(_StormShader);
                m_StormMaterial.hideFlags = HideFlags.HideAndDontSave;
            }

            return m_StormMaterial;
        }
    }

	void Start()
    {
        if (QualityManager._Selected == null)
        {
            Application.targetFrameRate = -1;
        }

		// Lacking a shader or image effect support, the component disables itself.
		if (!_StormShader || !SystemInfo.supportsImageEffects)
        {
			enabled = false;
			return;
		}
	}
	
	void OnDestroy()
    {
        // Stops a pending DelayedSfx from firing after the component is destroyed.
        CancelInvoke();

		if (m_RenderTexture)
        {
            Object.DestroyImmediate(m_RenderTexture);
		}

		if (m_StormMaterial )
        {
            Object.DestroyImmediate(m_StormMaterial);
		}
	}

    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        // Helper size divisor is 2, or 4 on screens above 250 dpi, so a 1920x1080 source gives a
        // 960x540 or 480x270 helper.
        int downamp = 2;

        if (Screen.dpi > 250)
        {
            downamp *= 2;
        }

        RenderTexture helper = RenderTexture.GetTemporary(src.width / downamp, src.height / downamp);

        material.SetTexture("_MainTex", helper);
        material.SetTexture("_BlurTex", helper);

        Graphics.Blit(src, helper, material, 0);

        Graphics.Blit(src, dst, material, 1);

        RenderTexture.ReleaseTemporary(helper);
    }

    [ContextMenu("Thunder")]
    public void Thunder()
    {
        // Passes when there is no Stage singleton or when the stage has started.
        if (!TSingleton<Stage>.singleton || TSingleton<Stage>.singleton.isStarted()) //To avoid calls due to warm-up
        {
            base.Invoke("DelayedSfx", Random.Range(_ThunderSfxDelayMinMax.x, _ThunderSfxDelayMinMax.y));
            Flash(_FilterColor, _Brightness, _AnimationTime);
        }
    }

    void DelayedSfx()
    {
        if (_ThunderSfx.Length > 0)
        {
            GameObject pSfx = _ThunderSfx[UnityEngine.Random.Range(0, _ThunderSfx.Length)];

            float fPitch = UnityEngine.Random.Range(_ThunderSfxPitchMinMax.x, _ThunderSfxPitchMinMax.y);
            float fVolume = UnityEngine.Random.Range(_ThunderSfxVolumeMinMax.x, _ThunderSfxVolumeMinMax.y);

            TSingleton<SfxManager>.singleton.PlayForced(pSfx, fPitch, fVolume);
        }
    }

    public void Flash(Color color, float brightness, float fAnimationTime)
    {
        m_Color = color;
        m_fBrightness = brightness;
        m_fTimer = 0f;
        m_fAnimationTime = fAnimationTime;

        material.SetFloat("_Brightness", m_fBrightness);
        material.color = m_Color;

        Enable(true);
    }

    void Update()
    {
        m_fTimer += Time.deltaTime;
        
        if (m_fTimer >= 0f)
        {
            float fRate = (m_fTimer / m_fAnimationTime);

            // Flashes shorter than 0.9 seconds use the second curve. For example, a duration of 1
            // and a timer of 0.5 give a rate of 0.5, sampled on _Animation.
            if (m_fAnimationTime < 0.9f)
            {
                m_Color.a = _Animation2.Evaluate(fRate);
            }
            else
            {
                m_Color.a = _Animation.Evaluate(fRate);
            }
            
            if (m_fTimer > m_fAnimationTime)
            {
               Enable(false);
            }
        }
        else
        {
            m_Color.a = 0f;
        }

        material.color = m_Color;
        // An alpha of 0.5 gives _Color2 of (0.5, 0.5, 0.5, 0.5).
        material.SetColor("_Color2", Color.white * m_Color.a);

        if (_DebugMode && Application.isPlaying)
        {
            UpdatedDebug();
        }
    }

    void UpdatedDebug()
    {
        // In debug mode, Enable keeps the component on, and Thunder's Flash resets the timer, so a
        // flash repeats about every two seconds in play mode.
        if (m_fTimer >= 2f)
        {
            Thunder();
        }
    }
	
    void Enable(bool enable)
    {
        enabled = (_DebugMode)? true : enable ;
    }
}
