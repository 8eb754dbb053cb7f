/*
 * Draws letterbox bars by shrinking the viewports of the crop cameras and letting a background
 * camera fill the rest of the screen with the margin color. Start creates that camera and, when
 * active on start, shows full bars. With a positive _MarginFadeSpeed, Launch then runs the timer
 * down to zero. After that the bars are removed and the main camera clears to a solid color again.
 */
using UnityEngine;

public class LetterboxFX : MonoBehaviour
{
    public float _MarginSize = 0.1f;
    public Color _MarginColor = Color.black;
    public float _MarginFadeSpeed = 1f;
    public Camera[] _CropCameras;
    public AnimationCurve _MarginFadeAnim;
    public bool _ActiveOnStart;

    private Camera m_ClearCamera;
    private Rect m_NormalizedRect;
    private float m_fTimer;
    private float m_fFadeSpeed;

    void Start()
    {
        m_NormalizedRect = new Rect(0, 0, 1, 1);
        GameObject go = new GameObject("Clear Camera", typeof(Camera));
        go.transform.parent = transform;
        m_ClearCamera = go.GetComponent<Camera>();
        m_ClearCamera.clearFlags = CameraClearFlags.SolidColor;
        m_ClearCamera.backgroundColor = _MarginColor;
        // The lowest depth renders first, and a culling mask of 0 draws no objects, so this camera
        // only clears the screen to the margin color.
        m_ClearCamera.depth = -10f;
        m_ClearCamera.cullingMask = 0;
        enabled = false;
        
        Enable(_ActiveOnStart);
        
        if (_ActiveOnStart)
        {
            m_fTimer = 1f;
            UpdateSize();
        }
    }

    private void Enable(bool bEnable)
    {
        m_ClearCamera.enabled = bEnable;
        Camera.main.clearFlags = (bEnable) ? CameraClearFlags.Nothing : CameraClearFlags.SolidColor;
    }

    public void Launch()
    {
        Camera.main.clearFlags = CameraClearFlags.Nothing;
        m_ClearCamera.enabled = true;
        m_fFadeSpeed = -_MarginFadeSpeed;
        UpdateSize();
        enabled = true;
    }
    
    void Update()
    {
        m_fTimer += m_fFadeSpeed * Time.deltaTime;
        
        if (m_fFadeSpeed > 0f)
        {
            if (m_fTimer >= 1f)
            {
                m_fTimer = 1f;
                enabled = false;
            }
        }
        else if (m_fTimer <= 0f)
        {
            m_fTimer = 0f;
            Enable(false);
            enabled = false;
        }
        
        UpdateSize();
    }
    
    private void UpdateSize()
    {
        float margin = _MarginSize * _MarginFadeAnim.Evaluate(m_fTimer);
        
        foreach (Camera cam in _CropCameras)
        {
            // The bars are equal at top and bottom. For example, a margin of 0.1 gives a rect of
            // height 0.9 starting at y 0.05.
            m_NormalizedRect.height = 1f - margin;
            m_NormalizedRect.y = margin * 0.5f;
            cam.rect = m_NormalizedRect;
        }
    }
}
