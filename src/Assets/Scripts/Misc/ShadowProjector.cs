/*
 * Renders chosen meshes from this object's camera into a render texture, blurs that image into a
 * shadow texture, then draws receiver meshes a second time with a material that projects the
 * shadow texture onto them. Update queues casters and receivers for the camera on the dynamic
 * shadows layer and calls Render by hand; OnRenderImage runs the two-pass blur and sets
 * m_bImageReady; LateUpdate then draws the receivers on the default layer for every camera.
 * UpdateProjection builds the matrices that both passes use, and FindCasters builds the per-object
 * material lists. In play mode a projector that is not animated disables itself after Awake and
 * only runs again through Activate, and IsActive also stops all work while the game camera is out
 * of range.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ShadowProjector : MonoBehaviour
{
    /// <summary>
    /// One tracked mesh: _Material draws it into the shadow camera, and _Material2 (set only for
    /// receivers) draws the projected shadow in LateUpdate.
    /// </summary>
    public class ShadowObject
    {
        public MeshFilter _MeshFilter;
        public Mesh _Mesh;
        public Transform _Transform;
        public GameObject _GameObject;
        public Renderer _Renderer;
        public Material _Material;
        public Material _Material2;
    }

    // Inspector variables
    public Light _MainLight;
    /// <summary>
    /// When true, Update copies _MainLight's rotation onto this transform after rendering, so the
    /// projection follows it on the next UpdateProjection call.
    /// </summary>
    public bool _MainLightOrientation = false;

    public GameObject[] _ShadowCastParents;
    public MeshFilter[] _ShadowReceivers;
    /// <summary>
    /// In play mode Awake activates these only when the projector is not animated, and keeps a
    /// blob's renderer on only if the blob was already active.
    /// </summary>
    public GameObject[] _BlobShadows;

    public Shader _ShadowCastShader;
    public Shader _ShadowReceiverShader;
    public Shader _ShadowClearShader;
    public Shader _ShadowBlurShader;

    public Color _ShadowColor;

    // Inspector parameters
    public int _Resolution = 128;
    /// <summary>
    /// Depth range of the falloff texture, measured from the near plane; with 10, a point at near +
    /// 10 maps to falloff coordinate 1.
    /// </summary>
    public float _FalloffDistance = 10f;

    [Range(0f, 5f)]
    public float _Softness = 1f;

    // Falloff
    public Texture2D _FalloffTexture;

    /// <summary>
    /// When true, the matrices are rebuilt every Update and the component stays enabled.
    /// </summary>
    public bool _AnimatedProjector = false;

    // Privates
    private List<ShadowObject> m_ShadowCasters = new List<ShadowObject>();
    private List<ShadowObject> m_ShadowReceivers = new List<ShadowObject>();

    private Material m_ShadowBlurMaterial;
    private Material m_ShadowCastMaterial;
    private Material m_ShadowReceiverMaterial;
    private Material m_ShadowClearMaterial;

    private RenderTexture m_ShadowTexture;
    private RenderTexture m_RenderTexture;

    /// <summary>
    /// Maps receiver object space to shadow texture coordinates; set by UpdateProjection.
    /// </summary>
    private Matrix4x4 m_mtxProjection;
    /// <summary>
    /// Maps caster object space to the falloff coordinate; only rebuilt when _FalloffTexture is
    /// set, otherwise it keeps its previous value.
    /// </summary>
    private Matrix4x4 m_mtxClipping;

    /// <summary>
    /// Set once the matrices have been built; until then IsActive lets Update run.
    /// </summary>
    private bool m_bInitialized = false;
    private bool m_bActivated = false;
    /// <summary>
    /// Stays false until the first blur finishes, so LateUpdate never projects an empty shadow
    /// texture.
    /// </summary>
    private bool m_bImageReady = false;

    /// <summary>
    /// Result of DistanceToFastPos for this projector's z, compared in IsActive with the game
    /// camera's fast_pos.
    /// </summary>
    private int m_nFastPos = 0;

    #region Properties

    private Material ShadowBlurMaterial
    {
        get
        {
            // Created on first use and hidden from saving; stays null while no blur shader is
            // assigned.
            if (!m_ShadowBlurMaterial && _ShadowBlurShader)
            {
                m_ShadowBlurMaterial = new Material(_ShadowBlurShader);
                m_ShadowBlurMaterial.hideFlags = HideFlags.HideAndDontSave;
            }

            return m_ShadowBlurMaterial;
        }
    }

    private Transform m_CoTransform = null;
    private Transform CoTransform
    {
        get
        {
            if (!m_CoTransform)
            {
                m_CoTransform = transform;
            }

            return m_CoTransform;
        }
    }

    private Camera m_CoCamera = null;
    private Camera CoCamera
    {
        get
        {
            if (!m_CoCamera)
            {
                // The projector needs a Camera on the same object, because every pass renders
                // through it.
                m_CoCamera = camera;
            }

            return m_CoCamera;
        }
    }

    private int ShadowResolution
    {
        get
        {
            // Keeps the texture size between 2 and 1024, so 4096 becomes 1024 and 0 becomes 2.
            return Mathf.Clamp(_Resolution, 2, 1024); 
        }
    }

    #endregion


    #region Unity Methods

    void Awake()
    {
        // Outside play mode Awake does nothing, and the first Update does the setup because
        // m_bInitialized is still false.
        if (Application.isPlaying)
        {
            // When the selected quality turns shadows off, the whole projector object is removed.
            if (QualityManager._Selected != null && !QualityManager._Selected._RenderShadows)
            {
                Destroy(gameObject);
                return;
            }

            if (QualityManager._Selected != null)
            {
                _Resolution = QualityManager._Selected._ShadowsResolution;
            }

            FindCasters();

            if (GameCamera.singleton)
            {
                m_nFastPos = GameCamera.singleton.DistanceToFastPos(CoTransform.position.z);
            }

            foreach (GameObject blob in _BlobShadows)
            {
                if (blob)
                {
                    // The &= only ever switches the renderer off, never on.
                    blob.renderer.enabled &= blob.gameObject.activeSelf;
                    blob.SetActive(!_AnimatedProjector);
                }
            }

            // A static projector disables itself here after one projection setup, and runs Update
            // again only after Activate.
            enabled = _AnimatedProjector;

            UpdateProjection();

            m_bInitialized = true;
            m_ShadowCastMaterial = new Material(_ShadowCastShader);
            m_ShadowReceiverMaterial = new Material(_ShadowReceiverShader);
            m_ShadowClearMaterial = new Material(_ShadowClearShader);
        }
    }

    /// <summary>
    /// Recomputes m_nFastPos from the current z each time the component is enabled, such as after
    /// Activate.
    /// </summary>
    void OnEnable()
    {
        if (GameCamera.singleton)
        {
            m_nFastPos = GameCamera.singleton.DistanceToFastPos(CoTransform.position.z);
        }
    }

    /// <summary>
    /// Releases both textures, the shared materials and every per-object material.
    /// </summary>
    void OnDestroy()
    {
        DestroyObject(m_RenderTexture);
        DestroyObject(m_ShadowTexture);
        DestroyObject(m_ShadowBlurMaterial);
        DestroyObject(m_ShadowCastMaterial);
        DestroyObject(m_ShadowReceiverMaterial);
        DestroyObject(m_ShadowClearMaterial);

        if (m_ShadowCasters != null)
        {
            ClearObjects(ref m_ShadowCasters);
        }

        if (m_ShadowReceivers != null)
        {
            ClearObjects(ref m_ShadowReceivers);
        }
    }

    void DestroyObject(Object obj)
    {
        if (obj != null)
        {
            Destroy(obj);
        }
    }

    bool IsActive()
    {
        bool bActive = false;

        if (Application.isPlaying)
        {
            // Work runs only while fast_pos - m_nFastPos is between -20 and 10; with m_nFastPos
            // 50, fast_pos 30 to 60 passes and 29 or 61 fails. Inside that range a projector works
            // before its first setup, when animated, or after Activate.
            int nDistance = GameCamera.singleton.fast_pos - m_nFastPos;

            if (nDistance < -20 || nDistance > 10)
            {
                bActive = false;
            }
            else
            {
                bActive = !m_bInitialized || _AnimatedProjector || m_bActivated;
            }
        }
        else
        {
            bActive = true;
        }

        return bActive;
    }

    void Update()
    {
        if (!IsActive())
        {
            return;
        }

        // The matrices are rebuilt in the editor, for animated projectors and on the first active
        // frame.
        if (!Application.isPlaying || _AnimatedProjector || !m_bInitialized)
        {
            UpdateProjection();
            m_bInitialized = true;
        }

        CreateTextures();

        int layer = GameSettings.DynamicShadowsLayer;

        foreach (ShadowObject pShadowObject in m_ShadowCasters)
        {
            if (pShadowObject._GameObject &&
                pShadowObject._GameObject.activeSelf &&
                pShadowObject._GameObject.activeInHierarchy)
            {
                Matrix4x4 mrotTemp = Matrix4x4.TRS(pShadowObject._Transform.position,
                                                   pShadowObject._Transform.rotation,
                                                   pShadowObject._Transform.lossyScale);

                // Multiplying by the object-to-world matrix lets the cast shader turn object-space
                // vertices straight into the falloff coordinate.
                pShadowObject._Material.SetMatrix("_ShadowClip", m_mtxClipping * mrotTemp);

                // Passing CoCamera in DrawMesh keeps these draws out of every other camera.
                DrawMesh(pShadowObject, layer);
            }
        }

        // Receivers are drawn into the shadow image with the clear-shader material, so they also
        // appear in the camera image.
        foreach (ShadowObject pShadowObject in m_ShadowReceivers)
        {
            if (pShadowObject._GameObject &&
                pShadowObject._GameObject.activeSelf &&
                pShadowObject._GameObject.activeInHierarchy)
            {
                DrawMesh(pShadowObject, layer);
            }
        }

        // The camera was disabled in UpdateProjection, so it renders only here, and this render
        // triggers OnRenderImage.
        CoCamera.Render();

        if (_MainLightOrientation)
        {
            FixOrientation();
        }
    }

    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        // OFFSETS and OFFSET_1 get the same one-texel step scaled by _Softness.
        ShadowBlurMaterial.SetFloat("OFFSETS", 1.0f * _Softness / ShadowResolution);
        ShadowBlurMaterial.SetFloat("OFFSET_1", 1.0f * _Softness / ShadowResolution);
        ShadowBlurMaterial.SetFloat("OFFSET_2", 2.0f * _Softness / ShadowResolution);
        ShadowBlurMaterial.SetFloat("OFFSET_3", 3.0f * _Softness / ShadowResolution);

        // Colours subtract per channel, alpha included: a shadow colour of (0.3, 0.3, 0.3, 1)
        // gives (0.7, 0.7, 0.7, 0).
        ShadowBlurMaterial.color = Color.white - _ShadowColor;

        // Pass 0 blurs from src into this temporary texture and pass 1 blurs it into
        // m_ShadowTexture; src is then copied unchanged to dst.
        RenderTexture desRT = RenderTexture.GetTemporary(ShadowResolution, ShadowResolution);

        m_ShadowTexture.DiscardContents();

        Graphics.Blit(src, desRT, ShadowBlurMaterial, 0);

        Graphics.Blit(desRT, m_ShadowTexture, ShadowBlurMaterial, 1);

        Graphics.Blit(src, dst);

        RenderTexture.ReleaseTemporary(desRT);

        m_bImageReady = true;
    }

    /// <summary>
    /// Draws each receiver again with the projected shadow, for all cameras, once a blurred image
    /// exists.
    /// </summary>
    void LateUpdate()
    {
        if (!IsActive() || !m_bImageReady)
        {
            return;
        }

        int layer = GameSettings.DefaultLayer;

        foreach (ShadowObject pShadowObject in m_ShadowReceivers)
        {
            if (pShadowObject._GameObject &&
                pShadowObject._GameObject.activeSelf &&
                pShadowObject._GameObject.activeInHierarchy)
            {
                Transform pTransform = pShadowObject._Transform;

                Matrix4x4 mRot = Matrix4x4.TRS(pTransform.position,
                                               pTransform.rotation,
                                               pTransform.lossyScale);

                pShadowObject._Material2.SetMatrix("_ShadowProj", m_mtxProjection * mRot);
                // Assigned every frame because CreateTextures can replace m_ShadowTexture, and
                // CreateObject may have stored a texture that was still null.
                pShadowObject._Material2.mainTexture = m_ShadowTexture;

                Graphics.DrawMesh(pShadowObject._Mesh, mRot, pShadowObject._Material2, layer);
            }
        }
    }

    #endregion


    #region Private Methods

    void DrawMesh(ShadowObject shadowObject, int layer)
    {
        // Object-to-world uses lossyScale, so scaled and rotated meshes land where their renderers
        // draw them.
        if (shadowObject._GameObject &&
            shadowObject._GameObject.activeSelf &&
            shadowObject._GameObject.activeInHierarchy)
        {
            Transform pTransform = shadowObject._Transform;

            Matrix4x4 mRot = Matrix4x4.TRS(pTransform.position,
                                           pTransform.rotation,
                                           pTransform.lossyScale);


            Graphics.DrawMesh(shadowObject._Mesh, mRot, shadowObject._Material, layer, CoCamera);
        }
    }

    /// <summary>
    /// The camera is disabled so it renders only when Update calls Render, uses a square aspect to
    /// match the texture, and clears to transparent black so only drawn meshes leave marks.
    /// </summary>
    void UpdateProjection()
    {
        Color pColor = Color.black;
        pColor.a = 0f;

        CoCamera.enabled = false;

        CoCamera.renderingPath = RenderingPath.VertexLit;
        CoCamera.aspect = 1.0f;
        CoCamera.clearFlags = CameraClearFlags.SolidColor;
        CoCamera.backgroundColor = pColor;

        Matrix4x4 cameraMatrix;

        if (CoCamera.isOrthoGraphic)
        {
            float f = CoCamera.orthographicSize * 0.5f;

            cameraMatrix = Matrix4x4.Ortho(-f * CoCamera.fieldOfView, f * CoCamera.fieldOfView, -f, f, CoCamera.nearClipPlane, CoCamera.farClipPlane);
        }
        else
        {
            cameraMatrix = Matrix4x4.Perspective(CoCamera.fieldOfView, CoCamera.aspect, CoCamera.nearClipPlane, CoCamera.farClipPlane);
        }

        // The inverse of the projector's transform takes world points into its local space.
        var matRot = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);

        var matWorldToCamera = matRot.inverse;
        // Matrix4x4.Perspective expects view space facing -z, while the projector faces +z, so z
        // is flipped.
        var matCameraFlip = Matrix4x4.Scale(new Vector3(1, 1, -1));

        var matScale = Matrix4x4.Scale(new Vector3(0.5f, 0.5f, 1));
        var matTranslate = Matrix4x4.TRS(new Vector3(0.5f, 0.5f, 0.0f), Quaternion.identity, Vector3.one);

        // Applied right to left: world to projector space, x and y halved, z flipped, projected,
        // then offset by 0.5 times w. After the perspective divide, clip-space -1..1 becomes
        // texture space 0..1, so the view centre gives 0.5 and the right edge gives 1.
        m_mtxProjection = matTranslate * cameraMatrix * matCameraFlip * matScale * matWorldToCamera;

        //Falloff part
        if (_FalloffTexture)
        {
            float projectionScale = 1f / _FalloffDistance;

            matScale = Matrix4x4.Scale(Vector3.one * projectionScale);
            // Subtracts the near plane on every axis so depth is counted from the near plane.
            matTranslate = Matrix4x4.TRS(Vector3.one * -CoCamera.nearClipPlane, Quaternion.identity, Vector3.one);

            matCameraFlip = Matrix4x4.identity;
            // Replaces the first row with (0, 0, 1, 0), so the output x is the scaled depth; with
            // near 0.3 and falloff 10, depth 5.3 gives x = 0.5.
            matCameraFlip[0, 0] = 0;
            matCameraFlip[0, 1] = 0;
            matCameraFlip[0, 2] = 1;

            m_mtxClipping = matCameraFlip * matScale * matTranslate * matWorldToCamera;
        }
    }

    /// <summary>
    /// Textures are replaced when missing or when the clamped resolution changes; only the width is
    /// checked because both are square.
    /// </summary>
    void CreateTextures()
    {
        if (!m_RenderTexture || m_RenderTexture.width != ShadowResolution)
        {
            // A 16-bit depth buffer lets the camera sort caster meshes; the blur target at 418
            // needs none.
            m_RenderTexture = new RenderTexture(ShadowResolution, ShadowResolution, 16, RenderTextureFormat.ARGB32);
            m_RenderTexture.Create();
            m_RenderTexture.hideFlags = HideFlags.HideAndDontSave;

            // The camera's target is updated only when the render texture is replaced.
            CoCamera.targetTexture = m_RenderTexture;
        }

        if (!m_ShadowTexture ||  m_ShadowTexture.width != ShadowResolution)
        {
            m_ShadowTexture = new RenderTexture(ShadowResolution, ShadowResolution, 0, RenderTextureFormat.ARGB32);
            m_ShadowTexture.hideFlags = HideFlags.HideAndDontSave;
            m_ShadowTexture.Create();
        }
    }

    [ContextMenu("Main Light Orientation")]
    void FixOrientation()
    {
        if (_MainLight)
        {
            transform.rotation = _MainLight.transform.rotation;
        }
    }

    [ContextMenu("Find Shadow Casters")]
    void FindCasters()
    {
        // Each list is rebuilt only when its inspector array exists; otherwise it keeps its
        // previous entries.
        if (_ShadowCastParents != null)
        {
            ClearObjects(ref m_ShadowCasters);

            foreach (GameObject pShadowParent in _ShadowCastParents)
            {
                // Includes inactive children; a caster counts only when it has both a ShadowCaster
                // and a MeshFilter.
                ShadowCaster[] aShadowabjects = pShadowParent.GetComponentsInChildren<ShadowCaster>(true);

                for (int nCont = 0; nCont < aShadowabjects.Length; ++nCont)
                {
                    MeshFilter pMeshFilter = aShadowabjects[nCont].GetComponent<MeshFilter>();

                    if (pMeshFilter)
                    {
                        m_ShadowCasters.Add(CreateObject(pMeshFilter, _ShadowCastShader, null));
                    }
                }
            }
        }

        if (_ShadowReceivers != null)
        {
            ClearObjects(ref m_ShadowReceivers);

            foreach (MeshFilter pMeshFilter in _ShadowReceivers)
            {
                if (pMeshFilter)
                {
                    // Receivers use the clear shader for the camera pass and the receiver shader
                    // for the projected pass.
                    m_ShadowReceivers.Add(CreateObject(pMeshFilter, _ShadowClearShader, _ShadowReceiverShader));
                }
            }
        }
    }

    ShadowObject CreateObject(MeshFilter mesh_filter, Shader shader, Shader shader2)
    {
        ShadowObject pShadowObject = new ShadowObject();

        pShadowObject._Mesh = mesh_filter.sharedMesh;
        pShadowObject._Transform = mesh_filter.transform;
        pShadowObject._GameObject = mesh_filter.gameObject;
        pShadowObject._MeshFilter = mesh_filter;
        pShadowObject._Renderer = mesh_filter.renderer;

        pShadowObject._Material = new Material(shader);
        pShadowObject._Material.hideFlags = HideFlags.HideAndDontSave;
        // The falloff texture goes on the camera-pass material for casters and receivers alike.
        pShadowObject._Material.mainTexture = _FalloffTexture;

        if (shader2)
        {
            pShadowObject._Material2 = new Material(shader2);
            pShadowObject._Material2.hideFlags = HideFlags.HideAndDontSave;
            pShadowObject._Material2.mainTexture = m_ShadowTexture;
        }

        return pShadowObject;
    }

    /// <summary>
    /// Destroys each entry's materials before emptying the list, so rebuilding the lists leaves no
    /// stray materials.
    /// </summary>
    void ClearObjects(ref List<ShadowObject> objects)
    {
        foreach (ShadowObject pObject in objects)
        {
            if (pObject != null)
            {
                DestroyObject(pObject._Material);
                DestroyObject(pObject._Material2);
            }
        }

        objects.Clear();
    }

    /// <summary>
    /// Turns Update back on and passes the IsActive check for a static projector that is already
    /// initialized.
    /// </summary>
    void Activate()
    {
        enabled = true;
        m_bActivated = true;
    }

    /// <summary>
    /// Leaves the component enabled, but IsActive then fails for a static, initialized projector.
    /// </summary>
    void Deactivate()
    {
        m_bActivated = false;
    }

    [ContextMenu("Set Ambient Color as Shadow")]
    void AmbientAsShadowColor()
    {
        _ShadowColor = RenderSettings.ambientLight;
    }

    #endregion

    #region Debug

    /// <summary>
    /// Yellow shows the full camera frustum and red shows the falloff range from the near plane to
    /// near + _FalloffDistance; scale is left out of the gizmo matrix.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.matrix = Matrix4x4.TRS(CoTransform.position, CoTransform.rotation, Vector3.one);

        // Sets the camera's aspect as a side effect, matching the square aspect UpdateProjection
        // uses.
        CoCamera.aspect = 1f;

        Gizmos.DrawFrustum(Vector3.zero, CoCamera.fieldOfView, CoCamera.farClipPlane, CoCamera.nearClipPlane, CoCamera.aspect);
        
        Gizmos.color = Color.red;
        Gizmos.DrawFrustum(Vector3.zero, CoCamera.fieldOfView, CoCamera.nearClipPlane, CoCamera.nearClipPlane + _FalloffDistance, CoCamera.aspect);
    }

    #endregion
}
