/*
 * Blends one ZALNORIA_UniversalShifter entry's shift speed from its current value to _TargetShift
 * over _BlendTime seconds, shaped by _BlendCurve, then disables itself.
 */
using UnityEngine;

public class ShiftChangeOverTime : MonoBehaviour
{
	public ZALNORIA_UniversalShifter	_Shifter;
	public	int				_ShiftDataIndex;
	public Vector2			_TargetShift;
	public float			_BlendTime;
	public AnimationCurve	_BlendCurve;

	private Vector2			m_vOriginalShift;
	private float			m_fTimer;

	public void ShiftChange()
	{
		m_vOriginalShift = _Shifter._Shifts[_ShiftDataIndex]._ShiftSpeed;
		m_fTimer = 0;
		_Shifter.enabled = true;
		enabled = true;
	}

	public void ShiftChangeArgs(float[] args)
	{
		// args holds x, y, then blend time in seconds.
		_TargetShift = new Vector2(args[0], args[1]);
		_BlendTime = args[2];

		ShiftChange();
	}

	// Update is called once per frame
	void Update()
	{
		// Normalized timer: a 2 s blend at 60 fps adds about 0.0083 per frame; Lerp clamps the
		// curve value to 0..1.
		m_fTimer += Time.deltaTime / _BlendTime;
		_Shifter._Shifts[_ShiftDataIndex]._ShiftSpeed = Vector2.Lerp(m_vOriginalShift, _TargetShift, _BlendCurve.Evaluate(m_fTimer));

		if (m_fTimer > 1)
		{
			enabled = false;
		}
	}
}
