/*
 * Flashes a model's renderers with a colour that fades out over time. Static renderers get cloned
 * materials that use a flash shader, and these clones are swapped in while flashing. Animated
 * renderers keep their own material instances and only have their shader switched, with the
 * original shader remembered for each renderer. LateUpdate drives _FlashColor from the remaining
 * duration and restores everything when the time runs out. OnDestroy restores the originals as
 * well.
 */
using UnityEngine;

public class FlashHit : MonoBehaviour
{
    private bool flash = false;
    private float set_timer;

    private float flash_duration = 0;

    public UnityEngine.Renderer[] target_renderers;
    public UnityEngine.Renderer[] animated_renderers;

    private Color flash_color;
    private Color flash_fade_color;

    private Material[] org_materials;
    private Material[] animated_materials;

    private Material[] flash_materials;

    private FlashReplacementShader[] m_AnimatedReplacementShaders;

    /// <summary>
    /// Static, so each shader is looked up by name once and then shared by all instances.
    /// </summary>
    private static Shader m_shaderBRDFFlash;
    private static Shader m_shaderBRDFFlashAdd;

    private void Awake()
    {
        if (!m_shaderBRDFFlash)
        {
            m_shaderBRDFFlash = Shader.Find("BRDF/FLASH/Bumped Specular");
        }
        if (!m_shaderBRDFFlashAdd)
        {
            m_shaderBRDFFlashAdd = Shader.Find("BRDF/FLASH/Bumped Specular (Additive)");
        }

        int count = target_renderers.Length;

        org_materials = new Material[count];
        flash_materials = new Material[count];

        for (int i = 0; i < count; ++i)
        {
            // The shared original is kept for restoring later, and the flash shader is set on a
            // clone, so the shared asset itself is not changed here.
            org_materials[i] = target_renderers[i].sharedMaterial;
            flash_materials[i] = Instantiate(org_materials[i]) as Material;

            Shader shader = m_shaderBRDFFlash;

            // Any shader whose name contains "add", in any letter case, gets the additive flash
            // variant.
            if (org_materials[i].shader.name.ToLower().Contains("add"))
            {
                shader = m_shaderBRDFFlashAdd;
            }

            flash_materials[i].shader = shader;
        }

        count = animated_renderers.Length;

        animated_materials = new Material[count];
        m_AnimatedReplacementShaders = new FlashReplacementShader[count];

        for(int i = 0; i < count; ++i)
        {
            // Reading .material gives this renderer its own instance, so the later shader swaps
            // affect only this renderer.
            animated_materials[i] = animated_renderers[i].material;

            Shader shader = m_shaderBRDFFlash;

            if (animated_materials[i].shader.name.ToLower().Contains("add"))
            {
                shader = m_shaderBRDFFlashAdd;
            }

            m_AnimatedReplacementShaders[i] = new FlashReplacementShader();
            m_AnimatedReplacementShaders[i]._BaseShader = animated_materials[i].shader;
            m_AnimatedReplacementShaders[i]._FlashShader = shader;
        }
    }

    private void Start()
    {
        flash_color = TSingleton<GlobalGameData>.singleton._FlashTargetColor;
        flash_fade_color = TSingleton<GlobalGameData>.singleton._FlashFadeColor;
    }

    private void LateUpdate()
    {
        if (flash_duration > 0)
        {
            const float speed = 4f;

            // The remaining time times 4 sets both colour and brightness. At 0.3 s left, time is
            // 1.2, giving pure flash_color at full brightness. At 0.125 s left, time is 0.5,
            // giving pure flash_fade_color scaled by 0.25.
            float time = flash_duration * speed;

            float interp = Mathf.InverseLerp((0.5f), (1.2f), time);

            time = Mathf.Clamp01(time);
            time *= time;

            Color col = Color.Lerp(flash_fade_color, flash_color, interp) * time;

            for (int i = 0; i != flash_materials.Length; ++i)
            {
                flash_materials[i].SetColor("_FlashColor", col * time);
            }

            for (int i = 0; i != animated_materials.Length; ++i)
            {
                animated_materials[i].SetColor("_FlashColor", col * time);
            }

            flash_duration -= Time.deltaTime;

            if (flash_duration <= float.Epsilon)
            {
                SetToNormal();
            }
        }
    }

    private void SetToFlash()
    {
        // The guard stops repeated flashes from reassigning materials in the middle of a flash.
        if(!flash)
        {
            for(int i = 0; i != flash_materials.Length; ++i)
            {
				target_renderers[i].material = flash_materials[i];
            }

            for (int i = 0; i != animated_renderers.Length; ++i)
            {
                animated_renderers[i].material.shader = m_AnimatedReplacementShaders[i]._FlashShader;
            }

            flash = true;
        }
    }

    private void SetToNormal()
    {
        for (int i = 0; i != org_materials.Length; ++i)
        {
            // Renderers destroyed since Awake are skipped.
            if (target_renderers[i])
            {
                target_renderers[i].material = null;
                target_renderers[i].sharedMaterial = org_materials[i];
            }
        }

        for (int i = 0; i != animated_renderers.Length; ++i)
        {
            if (animated_renderers[i])
            {
                animated_renderers[i].material.shader = m_AnimatedReplacementShaders[i]._BaseShader;
            }
        }

        flash = false;
    }

    public void FlashOnce(float time)
    {
        set_timer = time;
        // A short flash tops the duration up to 0.3 s only when 0.15 s or less remains, so rapid
        // hits don't keep extending it.
        if (flash_duration <= 0.15f)
        {
            flash_duration = 0.3f;
        }

        SetToFlash();
    }

    public void FlashPeriod(float time, float duration)
    {
		// Clearing the flag makes SetToFlash reapply materials and shaders even if a flash is
		// already running.
		flash = false;
        set_timer = time;
        flash_duration = duration;

        SetToFlash();
    }

    private void OnDestroy()
    {
        flash_duration = 0;

        SetToNormal();
    }

    /// <summary>
    /// Pairs an animated renderer's original shader with the flash shader chosen for it.
    /// </summary>
    public class FlashReplacementShader
    {
        public Shader _BaseShader;
        public Shader _FlashShader;
    }
}
