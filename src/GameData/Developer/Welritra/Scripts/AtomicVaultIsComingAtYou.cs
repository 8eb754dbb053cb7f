/*
 * DetachVault launches the vault only if it sits high enough on screen. It places the target at
 * the main camera plus _TargetOffset and enables Update, which flies and spins the vault there and
 * then hides it. The camera shake message and the audio source start after their own delays.
 */
using UnityEngine;

public class AtomicVaultIsComingAtYou : MonoBehaviour
{
	public Transform _VaultPivot;

	public Transform _Target;

	public AnimationCurve _PositionCurve;

	public float _LinearSpeed;

	public float _MinScreenY;

	public float _SoundDelay;

	public float _ShakeDelay;

	public Vector3 _AngularSpeed;

	public Vector3 _TargetOffset;

	private Vector3 m_vOriginPosition;

	private Vector3 m_vTargetPosition;

	private float m_fTimer;

	private void Start()
	{
		base.enabled = false;
	}

	private void Update()
	{
		// The flight lasts 1/_LinearSpeed seconds. Slerp treats local positions as vectors from
		// the parent's origin, so the path arcs instead of running straight.
		m_fTimer += Time.deltaTime * _LinearSpeed;
		_VaultPivot.localPosition = Vector3.Slerp(m_vOriginPosition, _Target.localPosition, _PositionCurve.Evaluate(m_fTimer));
		_VaultPivot.Rotate(_AngularSpeed * Time.deltaTime);
		if (m_fTimer > 1f)
		{
			_VaultPivot.gameObject.SetActive(false);
			base.enabled = false;
		}
	}

	private void DetachVault()
	{
		// Screen y in pixels over screen height runs from 0 at the bottom to 1 at the top: 540 of
		// 1080 gives 0.5.
		float num = Camera.main.WorldToScreenPoint(_VaultPivot.position).y / (float)Screen.height;
		Debug.Log("Vault normalized screen position y = " + num);
		if (num > _MinScreenY)
		{
			m_fTimer = 0f;
			m_vOriginPosition = _VaultPivot.localPosition;
			_Target.position = GameObject.FindWithTag("MainCamera").transform.position + _TargetOffset;
			base.enabled = true;
			Invoke("CameraShakeCall", _ShakeDelay);
			Invoke("SoundPlay", _SoundDelay);
		}
	}

	private void CameraShakeCall()
	{
		GameObject.FindWithTag("MainCamera").SendMessage("CallBigShake", SendMessageOptions.DontRequireReceiver);
	}

	private void SoundPlay()
	{
		if ((bool)base.audio)
		{
			base.audio.Play();
		}
	}
}
