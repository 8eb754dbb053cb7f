/*
 * Turns Beholder to face this object every frame, in the editor as well as in play. If the cached
 * transform is unset, Update fetches it again.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LookAtMe : MonoBehaviour
{
    public Transform Beholder;
    private Transform m_CoTransform;

    //--------------------------------------------------------------------
    // Use this for initialization
    void Start ()
    {
	    m_CoTransform = transform;
    }	
    //--------------------------------------------------------------------
    // Update is called once per frame
    void Update ()
    {
	    if( Beholder )
	    {

		    if( !m_CoTransform )
			    m_CoTransform = transform;

		    Beholder.LookAt( m_CoTransform );
	    }
    }
}
