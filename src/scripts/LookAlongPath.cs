/*
 * Each frame, turns the object to face the direction it moved since the previous frame, using the
 * position saved at the end of the last Update.
 */
using UnityEngine;

public class LookAlongPath : MonoBehaviour 
{
    private Transform	m_CoTransform;
    private Vector3		m_vLastPos;
    
    //------------------------------------------------------------
    void Start()
    {
	    m_CoTransform = transform;
	    m_vLastPos = m_CoTransform.position;
    }
    //------------------------------------------------------------
    void Update()
    {
	    m_CoTransform.LookAt( m_CoTransform.position + ( m_CoTransform.position - m_vLastPos ) );
	    m_vLastPos = m_CoTransform.position;
    }
}
