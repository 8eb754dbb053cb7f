using UnityEngine;

public class IKTargetJump : MonoBehaviour 
{
	public Transform		_Target;			// parent Target
	public float			_Speed;				// normalized anim speed
	public float			_MinDistance;		// minimal distance to target to jump

	public AnimationCurve _FlatCurve;
	public AnimationCurve _UpCurve;

	public AudioSource		_StompSound;
	public ParticleSystem	_StompFX;

	public float			_MinPitch;
	public float			_MaxPitch;

	Vector3				m_vInitialPosition;
	Vector3				m_vTargetPosition;
	Vector3				m_vRandomOffset;
	Vector3				m_vRef;
	float				m_fPhase				= 0.0f;
	Transform			m_CoTransform;

	void	Start()
	{
		m_CoTransform = transform;

		// will not follow parent
		m_CoTransform.parent = null;

		enabled = false;
	}

	void	Update()
	{
		// lenght = target - initial
		// flatPos = flatCurve( lenght )
		// upPos = upCurve( lenght )

		m_fPhase += Time.deltaTime * _Speed;

		// update position, with up and forward factors
		m_CoTransform.position = Vector3.Lerp( m_vInitialPosition, _Target.position + m_vRandomOffset, _FlatCurve.Evaluate( m_fPhase ) ) + Vector3.up *  _UpCurve.Evaluate( m_fPhase );

		// anim is done
		if( m_fPhase >= 1 )
		{
			TSingleton<CameraFX>.singleton.CallSmallShake();

			if(_StompSound)
			{
				_StompSound.pitch = Random.Range( _MinPitch, _MaxPitch );
				_StompSound.Play();
			}

			if( _StompFX )
			{
				_StompFX.transform.position = m_CoTransform.position;
				_StompFX.Play();
			}

			enabled = false;
		}
	}

	public void	TestPosition()
	{
		// get current distance to target, if distance is bigger than mindistance target initial position
		if( enabled )
			return;

		Vector3		vDiff = transform.position - _Target.position;

		if( Mathf.Abs( vDiff.x ) > _MinDistance || Mathf.Abs( vDiff.y ) > _MinDistance || Mathf.Abs( vDiff.z ) > _MinDistance )
		{
			// enable update
			m_vInitialPosition	= m_CoTransform.position;
			m_vRandomOffset.y	= 0;
			m_fPhase			= 0;
			enabled = true;
		}
	}
}
