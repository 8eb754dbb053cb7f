/*
 * Turns the object about its vertical axis to face _Target, which defaults to the main camera.
 * Aiming at a point raised or lowered to the object's own height keeps it upright.
 */
using UnityEngine;

public class MenuLogoBillboard : MonoBehaviour
{
    public Transform _Target;

    private Transform m_CoTransform;

    //------------------------------------------------------------
    void Start()
    {
	    m_CoTransform = transform;

	    if( _Target == null )
	    {
		    _Target = Camera.main.transform;
	    }
    }
    //------------------------------------------------------------
    void Update()
    {
	    if( _Target == null )
		    return;

	    Vector3 pos = _Target.position;
	    pos.y = m_CoTransform.position.y;

	    m_CoTransform.LookAt( pos, Vector3.up );
    }
}
