/*
 * Draws a blurred, brightness-scaled copy of the scene behind dialogs by sending the camera image
 * through hidden cameras and render textures. A child grab camera renders the scene into a texture
 * slightly larger than the screen, and a mask camera renders `_DofMaskLayer` objects into a small
 * mask. Each LateUpdate downsizes the grab, blurs it in two passes and runs a postprocess pass
 * that uses the mask. The results go to a quarter-size texture, which an orthographic quad camera
 * draws over the view. The effect is shown and hidden by activating the whole GameObject from
 * dialog events, and screen resolution changes rebuild the textures.
 */
using System;

using UnityEngine;

[RequireComponent(typeof(Camera))]
public class DofFX : MonoBehaviour
{
    /// <summary>
    /// Start and EvResolutionChanged check only `_BlurShader` and `_OverlayShader`; each shader is
    /// turned into a material by the lazy properties below.
    /// </summary>
    public Shader _OverlayShader;
    public Shader _PostprocessShader;
    public Shader _BlurShader;
    public Shader _Blur2Shader;
    /// <summary>
    /// Used as the mask camera's culling mask, so only objects on these layers appear in
    /// `m_BlurMaskTexture`.
    /// </summary>
    public LayerMask _DofMaskLayer;
    /// <summary>
    /// Bound to the overlay material only when its shader declares a `_DitherTex` property.
    /// </summary>
    public Texture2D _DitheringMatrixTexture;

    [Range(0, 1f)]
    public float _AmbientBrightness = 0.6f;

    public bool _AlwaysActive = true;

    /// <summary>
    /// Stays null until InitializeCamerasAndTextures runs, and LateUpdate skips all work while it
    /// is null.
    /// </summary>
    private RenderTexture m_SrcTexture;
    private RenderTexture m_DstTexture;
    private RenderTexture m_BlurMaskTexture;
    private Material m_OverlayMaterial;
    private Material m_PostprocessMaterial;
    private Material m_BlurMaterial;
    private Material m_Blur2Material;
    private Transform m_Target;
    private Vector2 m_vTargetPosition;
    private Camera m_GrabCamera;
    private Camera m_OverlayCamera;
    private Camera m_BlurMaskCamera;

    /// <summary>
    /// Name passed to DialogManager in Start to find the pause dialog whose show and hide events
    /// toggle the effect.
    /// </summary>
    private string m_strDialogPauseName = "DialogQuitGame";
    private TDialog m_PauseDialog;

    /// <summary>
    /// Unity's overloaded bool test also treats a destroyed material as missing, so the getter
    /// rebuilds it on next access; OnDestroy frees the backing fields directly.
    /// </summary>
    private Material overlayMaterial
    {
        get
        {
            if (!m_OverlayMaterial)
            {
                m_OverlayMaterial = new Material(_OverlayShader);
            }

            return m_OverlayMaterial;
        }
    }

    private Material postprocessMaterial
    {
        get
        {
            if (!m_PostprocessMaterial)
            {
                m_PostprocessMaterial = new Material(_PostprocessShader);
            }

            return m_PostprocessMaterial;
        }
    }

    private Material blurMaterial
    {
        get
        {
            if (!m_BlurMaterial)
            {
                m_BlurMaterial = new Material(_BlurShader);
            }

            return m_BlurMaterial;
        }
    }

    private Material blur2Material
    {
        get
        {
            if (!m_Blur2Material)
            {
                m_Blur2Material = new Material(_Blur2Shader);
            }

            return m_Blur2Material;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy; the handler rebuilds textures for the new
        // size.
        ScreenManager.ResolutionChangedEvent += EvResolutionChanged;
    }

    void Start()
    {
        // Register dialog events.
        DialogManager.EventDialogOpened += EventDialogOpened;

        // Find dialog
        m_PauseDialog = TSingleton<DialogManager>.singleton.GetDialog(m_strDialogPauseName);

        if (m_PauseDialog != null)
        {
            m_PauseDialog.EvDialogEndHiding += EventHide;
            m_PauseDialog.EvDialogEndShowing += EventShow;

            // Deactivates the GameObject, so the effect stays hidden until a dialog turns it on;
            // the rest of Start still runs.
            Enable(false);
        }

        // Unlimited by default.
        if (QualityManager._Selected == null)
        {
            // Per Unity, -1 lets the platform run at its default, uncapped rate.
            Application.targetFrameRate = -1;
        }

        if (!_BlurShader || !_OverlayShader || !SystemInfo.supportsImageEffects)
        {
            // A disabled component gets no LateUpdate, and no cameras or textures are ever
            // created.
            enabled = false;
            return;
        }

        InitializeCamerasAndTextures();
    }

    void OnDestroy()
    {
        ScreenManager.ResolutionChangedEvent -= EvResolutionChanged;
        DialogManager.EventDialogOpened -= EventDialogOpened;

        if (m_PauseDialog != null)
        {
            m_PauseDialog.EvDialogEndHiding -= EventHide;
            m_PauseDialog.EvDialogEndShowing -= EventShow;
        }

        DestroyObject(m_SrcTexture);
        DestroyObject(m_DstTexture);
        DestroyObject(m_BlurMaskTexture);
        DestroyObject(m_OverlayMaterial);
        DestroyObject(m_PostprocessMaterial);
        DestroyObject(m_BlurMaterial);
        DestroyObject(m_Blur2Material);
        DestroyObject(m_GrabCamera);
        DestroyObject(m_OverlayCamera);
        DestroyObject(m_BlurMaskCamera);
    }

    private void DestroyObject(UnityEngine.Object obj)
    {
        if (obj != null)
        {
            UnityEngine.Object.Destroy(obj);
        }
    }

    private void InitializeCamerasAndTextures()
    {
        int fxLayer = LayerMask.NameToLayer("FX");

        // Source texture must be on full-resolution
        float renderScale = 1.15f;
        // Renders 15% above screen size, e.g. 1920x1080 gives 2208x1242, with a 16-bit depth
        // buffer.
        int width = Mathf.RoundToInt(ScreenManager.Width * renderScale);
        int height = Mathf.RoundToInt(ScreenManager.Height * renderScale);
        m_SrcTexture = CreateTexture(ref m_SrcTexture, width, height, 16);

        // Destination texture can be on low-resolution
        renderScale *= 0.25f;
        width = ScreenManager.Width;
        height = ScreenManager.Height;
        // Quarter of the screen, e.g. 480x270 for 1920x1080, matching the size LateUpdate blurs
        // at.
        m_DstTexture = CreateTexture(ref m_DstTexture, width / 4, height / 4, 0);

        // Create mask texture
        m_BlurMaskTexture = CreateTexture(ref m_BlurMaskTexture, 128, 128, 0);

        // Create grab camera that grabs what this camera sees and the background color
        if (!m_GrabCamera)
        {
            // Disabled so it renders only when LateUpdate calls Render; it copies this camera's
            // view and culling and clears to transparent black.
            GameObject go = new GameObject("GrabCamera", typeof(Camera));
            Camera cam = go.camera;
            cam.fieldOfView = this.camera.fieldOfView;
            cam.nearClipPlane = this.camera.nearClipPlane;
            cam.farClipPlane = this.camera.farClipPlane;
            cam.cullingMask = this.camera.cullingMask;
            cam.clearFlags = CameraClearFlags.SolidColor;
            cam.backgroundColor = new Color(0, 0, 0, 0);
            cam.enabled = false;
            go.transform.parent = this.transform;
            cam.transform.localRotation = Quaternion.identity;
            cam.transform.localPosition = Vector3.zero;
            cam.targetTexture = m_SrcTexture;
            m_GrabCamera = cam;
            m_GrabCamera.transparencySortMode = TransparencySortMode.Orthographic;
        }
        else
        {
            m_GrabCamera.targetTexture = m_SrcTexture;
        }

        // Create overlay camera that will render the overlay quad
        if (!m_OverlayCamera)
        {
            // The quad and its camera share one GameObject: orthographic size 0.5 with aspect 1
            // makes the unit quad fill the view. The camera sees only the FX layer, draws after
            // this camera, and clears nothing, so it paints over the frame.
            GameObject go = GameObject.CreatePrimitive(PrimitiveType.Quad);
            go.AddComponent<Camera>();
            go.name = "FX";
            Destroy(go.collider);
            Camera cam = go.camera;
            cam.orthographic = true;
            cam.orthographicSize = 0.5f;
            go.layer = fxLayer;
            cam.cullingMask = (1 << fxLayer);
            cam.depth = this.camera.depth + 1;
            cam.clearFlags = CameraClearFlags.Nothing;
            cam.useOcclusionCulling = false;
            // Near plane -1 keeps the quad, which sits at the camera's own position, inside the
            // clip range.
            cam.nearClipPlane = -1.0f;
            cam.farClipPlane = 1.0f;
            cam.transform.parent = this.transform;
            cam.transform.localRotation = Quaternion.identity;
            cam.transform.localPosition = Vector3.zero;
            cam.renderer.material = overlayMaterial;
            cam.renderer.material.SetTexture("_BlurredTex", m_DstTexture);

            if (cam.renderer.material.HasProperty("_DitherTex"))
            {
                cam.renderer.material.SetTexture("_DitherTex", _DitheringMatrixTexture);
            }

            cam.renderer.material.mainTexture = m_SrcTexture;
            cam.aspect = 1f;
            m_OverlayCamera = cam;
            
            // The grab camera now draws the scene. If the main camera draws later, this camera
            // stays on but culls nothing; otherwise it is switched off.
            if (Camera.main != null)
            {
                if (Camera.main.depth > this.camera.depth)
                {
                    this.camera.cullingMask = 0;
                }
                else
                {
                    this.camera.enabled = false;
                }
            }
            else
            {
                this.camera.enabled = false;
            }
        }
        else
        {
            // Rebinds the textures, since CreateTexture may have replaced them on a size change.
            m_OverlayCamera.renderer.material.SetTexture("_BlurredTex", m_DstTexture);
            m_OverlayCamera.renderer.material.mainTexture = m_SrcTexture;
        }

        // Create DoF mask camera
        if (!m_BlurMaskCamera)
        {
            GameObject go = new GameObject("BlurMask", typeof(Camera));
            Camera cam = go.camera;
            cam.fieldOfView = this.camera.fieldOfView;
            cam.nearClipPlane = this.camera.nearClipPlane;
            cam.farClipPlane = this.camera.farClipPlane;
            cam.cullingMask = (int)_DofMaskLayer;
            cam.clearFlags = CameraClearFlags.SolidColor;
            cam.backgroundColor = new Color(0, 0, 0, 0);

            // Averages the screen aspect with 16:9, e.g. 4:3 gives (1.3333 + 1.7778) / 2 ≈ 1.5556.
            cam.aspect = (ScreenManager.Aspect + 1.7777778f) * 0.5f;

            go.transform.parent = this.transform;
            cam.transform.localRotation = Quaternion.identity;
            cam.transform.localPosition = Vector3.zero;
            cam.targetTexture = m_BlurMaskTexture;
            m_BlurMaskCamera = cam;
        }
        else
        {
            m_BlurMaskCamera.targetTexture = m_BlurMaskTexture;
        }

        // The mask binding is set once per initialisation, not per frame.
        postprocessMaterial.SetTexture("_MaskTex", m_BlurMaskTexture);
    }

    /// <summary>
    /// Returns the existing texture when its size matches, so a resolution event with the same size
    /// keeps everything. Otherwise it destroys the old texture and returns a new ARGB32 one.
    /// Callers store the result back into the field they passed.
    /// </summary>
    private RenderTexture CreateTexture(ref RenderTexture rt, int width, int height, int depth = 0)
    {
        RenderTexture newRT = rt;

        if (rt == null || rt.width != width || rt.height != height)
        {
            if (rt)
            {
                DestroyObject(rt);
            }

            newRT = new RenderTexture(width, height, depth, RenderTextureFormat.ARGB32);
            newRT.Create();
            newRT.hideFlags = HideFlags.DontSave;
        }

        return newRT;
    }

    void LateUpdate()
    {
        if (Application.isPlaying && m_SrcTexture)
        {
            // Fog is turned off only for the grab render and restored right after.
            bool fog = RenderSettings.fog;
            RenderSettings.fog = false;

            // Grab everything that the main camera sees
            m_GrabCamera.Render();

            RenderSettings.fog = fog;
            
            int w = ScreenManager.Width;
            int h = ScreenManager.Height;

            // Sized from the screen, not the larger source, so the first blit also scales
            // 2208x1242 down to 1920x1080.
            RenderTexture rt1 = RenderTexture.GetTemporary(w, h);
            RenderTexture rt2 = RenderTexture.GetTemporary(w / 2, h / 2);
            RenderTexture rt3 = RenderTexture.GetTemporary(w / 4, h / 4);

            w /= 4;
            h /= 4;

            float blurSpread = 1.0f;
            // Offsets are in UV units of the quarter texture, e.g. w = 480 gives 1/480, 2/480 and
            // 3/480; with blurSpread at 1 they are plain multiples of one texel.
            blur2Material.SetFloat("H_OFFSET_1", (1.0f / w) * blurSpread);
            blur2Material.SetFloat("H_OFFSET_2", (2.0f / w) * blurSpread);
            blur2Material.SetFloat("H_OFFSET_3", (3.0f / w));
            blur2Material.SetFloat("V_OFFSET_1", (1.0f / h) * blurSpread);
            blur2Material.SetFloat("V_OFFSET_2", (2.0f / h) * blurSpread);
            blur2Material.SetFloat("V_OFFSET_3", (3.0f / h));

            RenderTexture rt4 = RenderTexture.GetTemporary(w, h);
            RenderTexture rt5 = RenderTexture.GetTemporary(w, h);

            // Stage 1 is down-size only
            Graphics.Blit(m_SrcTexture, rt1);
            Graphics.Blit(rt1, rt2);
            Graphics.Blit(rt2, rt3);

            // Stage 2 does the blur
            Graphics.Blit(rt3, rt5, blur2Material, 0);
            Graphics.Blit(rt5, rt4, blur2Material, 1);

            // Stage 3 blends the blurry version with the sharp version according to the coverage mask
            postprocessMaterial.SetFloat("_Brightness", _AmbientBrightness);
            // The postprocess pass also samples `_MaskTex` bound during initialisation, and it
            // writes into the texture the overlay reads as `_BlurredTex`.
            Graphics.Blit(rt4, m_DstTexture, postprocessMaterial, 0);
            
            // Every temporary from this frame is released, so the pool does not grow from frame to
            // frame.
            RenderTexture.ReleaseTemporary(rt4);
            RenderTexture.ReleaseTemporary(rt5);
            
            RenderTexture.ReleaseTemporary(rt1);
            RenderTexture.ReleaseTemporary(rt2);
            RenderTexture.ReleaseTemporary(rt3);
        }
    }

    /// <summary>
    /// Sets the same texel offsets as LateUpdate from the given size, then runs pass 0 from src
    /// into dst.
    /// </summary>
    private void BlurPass(Material material, int width, int height, RenderTexture src, RenderTexture dst)
    {
        float blurSpread = 1.0f;

        material.SetFloat("H_OFFSET_1", (1.0f / width) * blurSpread);
        material.SetFloat("H_OFFSET_2", (2.0f / width) * blurSpread);
        material.SetFloat("H_OFFSET_3", (3.0f / width));
        material.SetFloat("V_OFFSET_1", (1.0f / height) * blurSpread);
        material.SetFloat("V_OFFSET_2", (2.0f / height) * blurSpread);
        material.SetFloat("V_OFFSET_3", (3.0f / height));
        Graphics.Blit(src, dst, material, 0);
    }

    private void Enable(bool bEnable)
    {
        // Affects the whole GameObject, including the child cameras and this component's
        // LateUpdate.
        gameObject.SetActive(bEnable);
    }

    private void EventShow(string strName)
    {
        Enable(true);
    }

    private void EventHide(string strName)
    {
        Enable(false);
    }

    private void EventDialogOpened(TDialog dialog)
    {
        if (dialog != null)
        {
            // Dialogs only turn the effect on here; it is turned off when the pause dialog
            // finishes hiding.
            if (dialog._ActivateDOF == true)
            {
                Enable(true);
            }
        }
    }

    private void EvResolutionChanged(int nWidth, int nHeight)
    {
        // The same guard as Start, so a component that never initialised does not build cameras on
        // a resize.
        if (!_BlurShader || !_OverlayShader || !SystemInfo.supportsImageEffects)
        {
            return;
        }

        InitializeCamerasAndTextures();
    }
}
