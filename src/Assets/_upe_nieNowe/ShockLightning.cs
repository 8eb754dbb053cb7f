/*
 * Draws one jittering three-point lightning bolt between two transforms with a LineRenderer. Init
 * sets the anchors and starts it; each LateUpdate moves the drifting midpoint and, every
 * _FrameTime seconds, steps to the next of four texture rows. Deactivate hides it 0.1 s later.
 */
using UnityEngine;

public class ShockLightning : MonoBehaviour
{
	public LineRenderer			_Line;
	public float				_FrameTime;
	public float				_FrameTimeDrift;
	public float				_MidPointDrift;
	public float				_MaxMidPointDrift = 1.0f;

	private Transform[]			m_Anchors;

	private int						m_nMaterialFrame;
	private float					m_fNextFrameShift;

	private Vector3					m_vCurrentMidPointOffset;
	private Vector3					m_vMidPointOffsetAdd;

	void Awake()
	{
		// Stays off until Init supplies the anchors LateUpdate reads.
		enabled = false;

		// Each bolt gets its own frame time: 0.1 with drift 0.2 becomes 0.08 to 0.12, so bolts
		// flicker out of step.
		_FrameTime = Random.Range(1.0f - _FrameTimeDrift, 1.0f + _FrameTimeDrift) * _FrameTime;
		m_nMaterialFrame = Random.Range(0, 4);

		m_vMidPointOffsetAdd = Random.insideUnitSphere * _MidPointDrift;
	}

	public void Init(Transform startPos, Transform endPos)
	{
		m_Anchors = new Transform[2] { startPos, endPos };

		_Line.SetVertexCount(3);
		enabled = true;
		_Line.enabled = true;

		m_fNextFrameShift = _FrameTime;
		
		m_vCurrentMidPointOffset = Vector3.zero;
	}

	void LateUpdate()
	{
		m_fNextFrameShift -= Time.deltaTime;
		m_vCurrentMidPointOffset += m_vMidPointOffsetAdd * Time.deltaTime;

		if (m_fNextFrameShift <= 0)
		{
			m_fNextFrameShift = _FrameTime;
			m_nMaterialFrame++;
			m_nMaterialFrame %= 4;
			_Line.material.SetTextureOffset("_MainTex", new Vector2(0, 0.25f * m_nMaterialFrame));

			// The drift limit is checked only on frame steps; past it the midpoint recentres and
			// picks a new direction.
			if (m_vCurrentMidPointOffset.magnitude > _MaxMidPointDrift)
			{
				m_vCurrentMidPointOffset = Vector3.zero;
				m_vMidPointOffsetAdd = Random.insideUnitSphere * _MidPointDrift;
			}
		}
		

		_Line.SetPosition(0, m_Anchors[0].position);
		_Line.SetPosition(1, Vector3.Lerp(m_Anchors[0].position, m_Anchors[1].position, 0.5f) + m_vCurrentMidPointOffset);
		_Line.SetPosition(2, m_Anchors[1].position);
	}

	public void Deactivate()
	{
		CancelInvoke();
		Invoke("TurnOff", 0.1f);
	}

	void TurnOff()
	{
		enabled = false;
		_Line.enabled = false;
	}
}
