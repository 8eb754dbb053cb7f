/*
 * Runs a credits screen whose scroll object rises on its own each frame and can also be dragged by
 * touch or mouse. Awake caches the scroll transform, and Start records its starting position,
 * which both the wrap-around in Update and the reset on showing rely on. The back button and ESC
 * share one path: it subscribes to the fade's end event and shows the fade. When the fade
 * finishes, the handler unsubscribes, hides this dialog and the fade, and opens DialogOptions.
 */
using UnityEngine;

public class DialogCredits : TDialog
{
    //====================================
    // Atributos
    //====================================    
    public GameObject   _Scroll;        //Parte de la pantalla que se mueve
    public float        _ScrollSpeed = 1.0f; //Velocidad en la que se mueve la parte deslizable
    /// <summary>
    /// Once the scroll's world y passes this value, Update snaps it back to the start, so the
    /// credits loop.
    /// </summary>
    public float        _MaxPosY = 1.0f;

    private bool        m_bDragEnabled;    //True si se puede mover con el dedo el scroll
    private Vector3     m_vInitScrollPos;  //Posiciòn inicial del scroll
    private Vector3     m_vPrevTouchPos;   //Touch anterior al actual, sirve para calcular la diferencia de posiciones
    private Transform   m_COTransform;

    //====================================
    // Propiedades
    //====================================   

    public override bool Visible { 
        get { return base.Visible; } 
        set 
        {
            base.Visible = value;
            // Showing the dialog restarts the credits from the top and drops any drag left from
            // before, using the position stored in Start.
            if (value)
            {
                m_bDragEnabled = false;
                m_COTransform.position = m_vInitScrollPos;
            }
        } 
    }

    //====================================
    // Metodos
    //====================================

    public override void Awake()
    {
        base.Awake();
        m_COTransform = _Scroll.transform;
    }

    override protected void Start()
    {
        base.Start();
        m_vInitScrollPos = m_COTransform.position;
        Visible = false;
        SetGamePadSetFocus(GetDialogComponent("BtnBack"));
    }

    private void Update()
    {
        // Moves _ScrollSpeed world units per second, whatever the frame rate; a drag adds to this
        // motion.
        m_COTransform.position += (Vector3.up * _ScrollSpeed) * Time.deltaTime;
        if (m_COTransform.position.y > _MaxPosY)
            m_COTransform.position = m_vInitScrollPos;
    }
    
    override protected void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
    {
        switch (coDialogComponent.name)
        {
            case "BtnBack":
                EvBtnBackPressed();
            break;
        }
    }

    public override bool EvMouseButtonDown(int nID, Vector3 vPos, Camera coCamera)
    {
        m_vPrevTouchPos = vPos;
        m_bDragEnabled = true;
        return base.EvMouseButtonDown(nID, vPos, coCamera);
    }

    public override void EvMouseButtonUp(int nID, Vector3 vPos, Camera coCamera)
    {
        m_bDragEnabled = false;
        base.EvMouseButtonUp(nID, vPos, coCamera);
    }

    public override void EvMouseButton(int nID, Vector3 vPos, Camera coCamera)
    {
        if (m_bDragEnabled)
        {
            // Only the y of the pointer's world-space movement is used. For example, a move of 0.5
            // up from the initial y of -3 puts the scroll at -2.5. A move that would go below the
            // initial y is clamped to it.
            Vector3 vDir = coCamera.ScreenToWorldPoint(vPos) - coCamera.ScreenToWorldPoint(m_vPrevTouchPos);
            Vector3 vP = m_COTransform.position + (Vector3.up * vDir.y);
            if (vP.y < m_vInitScrollPos.y)
                vP.y = m_vInitScrollPos.y;
            m_COTransform.position = vP;
            m_vPrevTouchPos = vPos;
        }
    }

    public override void EvKeyESCPressed()
    {
        EvBtnBackPressed();
    }

    private void EvBtnBackPressed()
    {
        // The handler removes itself when the fade ends, so it runs once for this press.
        FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
        TSingleton<FadeScreen>.singleton.Visible = true;
    }

    public void EvFadeScreenEndShowing()
    {
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
        Visible = false;
        TSingleton<FadeScreen>.singleton.Visible = false;
        TSingleton<DialogManager>.singleton.ShowDialog("DialogOptions");
    }
}
