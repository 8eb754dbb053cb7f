/*
 * Jitters the object at random intervals of _TimeMin to _TimeMax seconds. Each time it is placed
 * up to _Distance away on world X and Y from its start position. Offsets are taken from that fixed
 * start, so they never add up, and each Shake schedules the next one.
 */
using UnityEngine;

public class LogoGlowShake : MonoBehaviour
{
    public float _TimeMin;
    public float _TimeMax;

    public float _Distance;

    private Transform m_CoTransform;
    private Vector3 m_vOriginalPosition;

    //---------------------------------------------------------------------------------------------
    void Start()
    {
	    m_CoTransform = transform;
	    m_vOriginalPosition = m_CoTransform.position;

	    Invoke( "Shake", Random.Range( _TimeMin, _TimeMax ) );
    }
    //---------------------------------------------------------------------------------------------
    void Shake()
    {
	    m_CoTransform.position = m_vOriginalPosition + Vector3.up * Random.Range( -_Distance, _Distance ) + 
							     Vector3.right * Random.Range( -_Distance, _Distance );

	    Invoke( "Shake", Random.Range( _TimeMin, _TimeMax ) );
    }
}
