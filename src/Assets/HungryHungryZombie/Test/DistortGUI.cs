/*
 * Full-screen image effect that draws a tinted, scrolling line texture, distorted by a second
 * texture, over the camera image. A render texture matching the source size and a hidden material
 * are created on demand and destroyed when the component is disabled.
 */
using UnityEngine;

public class DistortGUI : MonoBehaviour
{
    public Shader _Shader                   = null;
    public float _LineScale                 = 4.0f;
    public float _LineSpeed                 = 0.50f;
    public Texture _LineTexture             = null;
    public Color _LineTintColor;
    [Range(-0.1f,0.1f)]
    public float _LineDistortMultiplier     = 0.01f;
    public Texture _LineDistortTexture      = null;
    
    private RenderTexture m_RenderTexture;
    private Material m_Material;
    private float m_fDistorStartTime        = 0.0f;
    
    private Material material
    {
        get
        {
            if (!m_Material)
            {
                m_Material = new Material(_Shader);
                m_Material.hideFlags = HideFlags.HideAndDontSave;
            }
            
            return m_Material;
        }
    }

    void Start()
    {
        // Stays disabled without a shader or image-effect support, so OnRenderImage never runs.
        if (!_Shader || !SystemInfo.supportsImageEffects)
        {
            this.enabled = false;
        }
    }
    
    void OnEnable()
    {
        m_fDistorStartTime = Time.realtimeSinceStartup;
    }

    void OnDisable()
    {
        if (m_RenderTexture)
        {
            DestroyImmediate(m_RenderTexture);
        }
        
        if (m_Material)
        {
            DestroyImmediate(m_Material);
        }
    }
    
    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        // The intermediate texture is reallocated whenever the source size changes, then seeded
        // with the current frame.
        if (m_RenderTexture == null || (m_RenderTexture.width != src.width) || (m_RenderTexture.height != src.height))
        {
            if(m_RenderTexture)
            {
                DestroyImmediate(m_RenderTexture);
            }
            
            m_RenderTexture = new RenderTexture(src.width, src.height, 0, RenderTextureFormat.ARGB32);
            
            m_RenderTexture.Create();
            m_RenderTexture.hideFlags = HideFlags.HideAndDontSave;
            Graphics.Blit(src, m_RenderTexture);
        }

        material.SetTexture("_MainTex", m_RenderTexture);
        material.SetTexture("_LineTex", _LineTexture);
        material.SetTexture("_DistortTex", _LineDistortTexture);
        material.SetFloat("_DistortMult", _LineDistortMultiplier);
        material.SetTextureScale("_LineTex", new Vector2(1.0f, _LineScale));
        // Scrolling restarts on each enable and wraps every scale + 1 units. With scale 4 and
        // speed 0.5 the pattern repeats every 10 s, and after 3 s the offset is 1 - 1.5 = -0.5.
        material.SetTextureOffset("_LineTex", new Vector2(0,1.0f - Mathf.Repeat((Time.realtimeSinceStartup - m_fDistorStartTime) * _LineSpeed, _LineScale + 1.0f)));
        material.color = _LineTintColor;
        
        // Renders through the material into the intermediate texture, then copies that texture to
        // the destination.
        Graphics.Blit(src, m_RenderTexture, material);
        Graphics.Blit(m_RenderTexture, dst);
    }
}
