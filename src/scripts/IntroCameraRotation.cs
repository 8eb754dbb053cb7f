/*
 * Lets the player tilt the intro camera by dragging with the left mouse button, and eases the tilt
 * back when the button is released. Intro events control it: input is read only between
 * EventIntroStarted and EventIntroFlyInto, and EventIntroFlightFinished switches the component
 * off. Each LateUpdate multiplies the step held in m_qRotation onto the local rotation, so the
 * step adds to whatever else set the rotation that frame.
 */
using UnityEngine;

public class IntroCameraRotation : MonoBehaviour
{
    //------------------------------------------------------------------------------
    private	Transform m_coTransform;
    private bool m_bEnabled;
    private bool m_bGrabbed;
    private Vector3		m_vGrabPosition = Vector3.zero;
    /// <summary>
    /// Rotation step added each frame. Identity adds no tilt.
    /// </summary>
    private Quaternion	m_qRotation = Quaternion.identity;
    //------------------------------------------------------------------------------
    void Awake() 
    {
	    m_coTransform 					= transform;
	    Intro.EventIntroStarted 		+= EvIntroStarted;
	    Intro.EventIntroFlightFinished 	+= EvIntroFlightFinished;
        Intro.EventIntroFlyInto 		+= EventIntroFlyInto;
    }
    //------------------------------------------------------------------------------
    void OnDestroy()
    {
	    Intro.EventIntroStarted -= EvIntroStarted;
	    Intro.EventIntroFlightFinished -= EvIntroFlightFinished;
        Intro.EventIntroFlyInto -= EventIntroFlyInto;
    }
    //------------------------------------------------------------------------------
    void LateUpdate()
    {
	    if( m_bEnabled )
	    {
		    if( Input.GetMouseButtonDown( 0 ) )
		    {
			    m_vGrabPosition = Input.mousePosition;
			    m_bGrabbed = true;
		    }
		    else if( Input.GetMouseButtonUp( 0 ) )
		    {
			    m_bGrabbed = false;
		    }
		    else if( Input.GetMouseButton( 0 ) )
		    {
			    // The offset is measured from the press point, not from the previous frame, so
			    // holding the mouse still away from that point keeps the same target tilt.
			    // Example: dragging right by half of ScreenManager.Width gives x = -0.5 and a roll
			    // of -7.5 degrees. Dragging up by the full height gives y = 1 and a pitch of -6
			    // degrees.
			    Vector3		vGrabDir = Input.mousePosition - m_vGrabPosition;

			    vGrabDir.x = -( vGrabDir.x / ScreenManager.Width );
			    vGrabDir.y = ( vGrabDir.y / ScreenManager.Height );

			    Quaternion	qTargetRotation = Quaternion.Euler( -vGrabDir.y * 6.0f, 0.0f, vGrabDir.x * 15.0f );
			    m_qRotation		= Quaternion.Slerp( m_qRotation, qTargetRotation, Time.deltaTime * 2.0f );
		    }
	    }

	    // This also runs after EventIntroFlyInto clears m_bEnabled, so any leftover step fades
	    // toward identity by about Time.deltaTime * 2 per frame.
	    if( !m_bGrabbed )
	    {
		    m_qRotation		= Quaternion.Slerp( m_qRotation, Quaternion.identity, Time.deltaTime * 2.0f );
	    }

	    // apply rotation
	    m_coTransform.localRotation  = m_qRotation * m_coTransform.localRotation;
    }
    //------------------------------------------------------------------------------
    void EvIntroStarted()
    {
	    m_bEnabled = true;
    }
    //------------------------------------------------------------------------------
    void EvIntroFlightFinished()
    {
	    this.enabled = false;
	    m_bGrabbed = false;
    }
    //------------------------------------------------------------------------------
    void EventIntroFlyInto()
    {
	    m_bEnabled = false;
	    m_bGrabbed = false;
    }
}
