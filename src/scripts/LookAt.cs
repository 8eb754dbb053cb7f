/*
 * Keeps the object aimed at _Target. Its up vector is the cross product of its current forward
 * axis and _Immovable's right axis, so _Immovable's orientation controls the roll.
 */
using UnityEngine;

public class LookAt : MonoBehaviour 
{
    public Transform _Target;

    //------------------------------------------------------------
    private Transform	m_CoTransform;
    public Transform _Immovable;
    //------------------------------------------------------------
    void Start()
    {
	    m_CoTransform = transform;
    }
    //------------------------------------------------------------
    void Update()
    {
	    m_CoTransform.LookAt( _Target, Vector3.Cross( m_CoTransform.forward, _Immovable.right ) );
    }
}
