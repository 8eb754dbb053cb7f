using UnityEngine;

[ExecuteInEditMode]
public class IKSolver : MonoBehaviour 
{
	public Transform _Target;
	public Transform _Joint0;
	public Transform _Joint1;
	public Transform _Joint2;

	public float	_Length1;
	public float	_Length2;

	public bool		_Edit = false;

	void	Update()
	{
		if( !_Edit )
			return;

		Vector3 vOrigin		= _Joint0.position;
		Vector3 vTarget		= _Target.position;

		// first rotate on Y towards the target
		_Joint0.eulerAngles	= Vector3.up * ( Mathf.Atan2( vOrigin.x - vTarget.x, vOrigin.z - vTarget.z) * Mathf.Rad2Deg );

		// calculate the angle between A and C( direct )
		float	b			= ( vTarget - _Joint1.position ).sqrMagnitude;
		float	angleA		= Mathf.Acos( (_Length2 * _Length2 - _Length1 * _Length1 - b) / ( -2 * _Length1 * Mathf.Sqrt( b ) ) ) * Mathf.Rad2Deg;
		
		// calculate the angle of BC
		float	angleC		= Mathf.Acos( (b - _Length1 * _Length1 - _Length2 * _Length2) / ( -2 * _Length1 * _Length2 ) ) * Mathf.Rad2Deg;

		// calc angle of local X rotated down
		Vector3 vTargetDir	= _Joint1.position - vTarget;
		float	fLocalXOffset = Mathf.Asin( vTargetDir.y / vTargetDir.magnitude ) * Mathf.Rad2Deg;

		if( float.IsNaN( angleA ) || float.IsNaN( angleC ) || float.IsNaN( fLocalXOffset ) )
		{
			return;
		}

		// rotate Knee
		_Joint1.localEulerAngles = Vector3.right * ( angleA - fLocalXOffset );
		_Joint2.localEulerAngles = Vector3.right * angleC;
	}
}
