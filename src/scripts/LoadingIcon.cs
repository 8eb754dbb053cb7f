/*
 * Animates a spinning loading icon that persists across scene loads and starts inactive.
 * Show(true) activates it and grows it along scaleAnim. Show(false) shrinks it linearly, and
 * Update deactivates the object once the timer drops below zero. While it is active, the Z
 * rotation advances by angularSpeed degrees per second.
 */
using UnityEngine;

public class LoadingIcon : MonoBehaviour
{
    public float startRotation = 0;
    public float angularSpeed = 1;
    public AnimationCurve scaleAnim;
    public float scaleAnimSpeed;
    public float scaleDownSpeed;

    public Renderer _Icon;
    public Renderer _IconBkg;

    private float   m_fSpeed;
    private float   angle;
    private float   animTimer;
    private Vector3 startScale;
    private Transform m_Transform;
    private bool    m_bHiding;

    //---------------------------------------------------------------------------------------------
    void Awake()
    {
	    DontDestroyOnLoad( gameObject );

	    angle = startRotation;
	    m_Transform = _Icon.transform;

	    m_fSpeed = scaleAnimSpeed;
	    startScale = m_Transform.localScale;
	    Enable( false );
    }
    //---------------------------------------------------------------------------------------------
    void Update()
    {
	    UpdateScale();

	    if( animTimer < 0.0f && m_bHiding )
	    {
		    Enable( false );
	    }
    }
    //---------------------------------------------------------------------------------------------
    void UpdateScale()
    {
	    float		l = 1.0f;

	    // A positive speed means showing, so the scale is read from the curve. A negative speed
	    // means hiding, and the timer itself is the scale. Example: with scaleDownSpeed 2 the
	    // timer runs from 1 to 0 in 0.5 s, shrinking the icon to nothing.
	    if( m_fSpeed > 0.0f )
	    {
		    l = scaleAnim.Evaluate( animTimer );
	    }
	    else
	    {
		    l = Mathf.Clamp01( animTimer );
	    }

	    m_Transform.localScale = startScale * l;

	    animTimer += m_fSpeed * Time.deltaTime;
	    angle     += angularSpeed * Time.deltaTime;

	    m_Transform.rotation = Quaternion.Euler( 0, 0, angle );
    }
    //---------------------------------------------------------------------------------------------
    public void Show( bool bShow )
    {
	    if( bShow )
	    {
		    animTimer = 0.0f;
		    m_fSpeed  = scaleAnimSpeed;

		    // Applies the curve's first value before activation, so the first visible frame
		    // already has that scale.
		    UpdateScale();
		    Enable( true );
	    }
	    else
	    {
		    // Hiding never activates the object, so calling it while the icon is inactive leaves
		    // it inactive.
		    animTimer = 1.0f;
		    m_fSpeed  = -scaleDownSpeed;
	    }

	    m_bHiding = !bShow;
    }
    //---------------------------------------------------------------------------------------------
    public void Enable( bool enable )
    {
	    gameObject.SetActive( enable );
    }
    //---------------------------------------------------------------------------------------------
    void EvIntroStarted()
    {	
	    Show( false );
    }
}
