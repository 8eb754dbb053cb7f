/*
 * Holds the debug console's layout state. It survives scene loads and sizes its margins and panel
 * rectangle in screen fractions, from the screen size and a scale factor.
 */
using UnityEngine;
using Prime31;

public class DebugConsole : MonoBehaviour
{
    public bool _ShowFPS = false;
	public bool _ShowTimer = false;
	
    private bool m_bShowConsole = false;
	private bool m_bHide = false;
    private DebugConsoleScreen m_ActiveScreen = DebugConsoleScreen.Off;
    
    private float m_fWidth;
    private float m_fHeight;
    private float m_fAspect;
	private Vector2 m_vMargin;
	private Vector2 m_vOffset;
    private float m_fScale = 1.0f;
    private Rect m_Rect;
    
    private float m_fm_nFPSTimer = 0.0f;
    private float m_fCurrentFrames = 0.0f;
    private int m_nFPS = 0;

	private Camera m_coMainCamera;
	private float m_fUnpauseTimeScale = 1.0f;

    void Start()
    {
        m_bShowConsole = false;
		m_bHide = false;
        DontDestroyOnLoad(this);
        
        m_ActiveScreen = DebugConsoleScreen.Off;
        
        m_fWidth = ScreenManager.Width;
        m_fHeight = ScreenManager.Height;
        m_fAspect = m_fWidth / m_fHeight;
        SetScale(0);
    }
    
    private void SetScale(float fScale)
    {
        // Zero or a negative value requests the automatic scale, which changes only on dense,
        // narrow screens: dpi 320 with width under 1024 gives 320 / 200 * 0.75 = 1.2. Otherwise
        // the previous scale is kept.
        if (fScale <= float.Epsilon)
        {
            if (Screen.dpi > 200 && m_fWidth < 1024)
            {
                m_fScale = Screen.dpi / 200;
                m_fScale *= 0.75f;
            }
        }
        else 
        {
            m_fScale = fScale;
        }
        
        m_vMargin = Vector2.one * 0.02f * m_fScale;
        // The horizontal margin is multiplied by the aspect ratio, so 0.02 becomes about 0.036 at
        // 16:9.
        m_vMargin.x = m_vMargin.y * m_fAspect;
        m_vOffset = new Vector2(0.12f * m_fScale, 0.05f * m_fScale);
        
        m_Rect = new Rect(m_vMargin.x, m_vMargin.y, 0.1f * m_fScale, 0.5f * m_fScale);
    }
    
}
