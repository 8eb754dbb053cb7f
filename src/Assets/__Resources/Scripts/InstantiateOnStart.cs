/*
 * Spawns one copy of a prefab as a child of this object at start, and draws an editor marker
 * showing this object's position and local axes.
 */
using UnityEngine;

public class InstantiateOnStart : MonoBehaviour 
{
	public GameObject _Prefab;
	public bool		_OverrideLocalScale = false;
	public bool		_OverridePosition = true;
	public bool		_OverrideRotation = true;

	void Start () 
	{
		// Each override flag picks this object's world position or rotation; otherwise the prefab
		// asset's own values are used.
		Transform	tObject = (Instantiate( _Prefab, ( _OverridePosition ? transform.position : _Prefab.transform.position ), ( _OverrideRotation ? transform.rotation : _Prefab.transform.rotation ) ) as GameObject).transform;
		tObject.parent = transform;
		// Parenting keeps the copy's world scale, so resetting local scale makes it follow this
		// object's scale instead.
		if( _OverrideLocalScale ) tObject.localScale = Vector3.one;
	}

	void			OnDrawGizmos()
	{
		Gizmos.color = Color.cyan;

		Gizmos.DrawWireSphere( transform.position , 0.125f );
		Gizmos.DrawLine( transform.position, transform.TransformPoint( 0, 0, 0.5f ) );

		Gizmos.color = Color.blue;

		// Blue, green and red ticks at the line's tip mark local forward, up and right.
		Gizmos.DrawLine( transform.TransformPoint( 0, 0, 0.5f ), transform.TransformPoint( 0, 0, 0.625f ) );

		Gizmos.color = Color.green;

		Gizmos.DrawLine( transform.TransformPoint( 0, 0, 0.5f ), transform.TransformPoint( 0, 0.125f, 0.5f ) );

		Gizmos.color = Color.red;

		Gizmos.DrawLine( transform.TransformPoint( 0, 0, 0.5f ), transform.TransformPoint( 0.125f, 0, 0.5f ) );
	}
}
