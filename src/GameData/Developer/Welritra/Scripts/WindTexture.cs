/*
 * Scrolls two wave texture layers along the horizontal wind direction and passes their offsets and
 * scales to the linked Water in LateUpdate. Each layer's speed is its own base plus an extra
 * scroll speed. SetWavesScrollSpeed sets a target for that extra speed, and LateUpdate smooths
 * toward it. With _Follow on, the offsets also shift with this object's horizontal movement.
 */
using System;
using UnityEngine;

[AddComponentMenu("Util/WindTexture")]
public class WindTexture : MonoBehaviour
{
	public bool GlobalWind = true;

	public Vector3 CustomWind = Vector3.right;

	public float PredkoscWarstwy1 = 1f;

	public float PredkoscWarstwy2 = 1f;

	public Vector2 WaveScale1 = new Vector2(1f, 1f);

	public Vector2 WaveScale2 = new Vector2(0.4f, 0.45f);

	private Vector2 offset1;

	private Vector2 offset2;

	private Vector2 vecPredkoscWarstwy1;

	private Vector2 vecPredkoscWarstwy2;

	private Vector3 m_vWavesScrollSpeed = Vector3.one;

	private Vector3 m_vWavesTargetScrollSpeed = Vector3.one;

	private Vector3 m_vWavesAccel = Vector3.zero;

	public Vector2 Offset;

	public Water WodaMAC;

	public bool _Follow;

	public float _FollowFactor;

	private Transform m_CoTransform;

	private Vector3 m_vLastPos;

	private float m_fSmoothTime;

	private void Start()
	{
		m_CoTransform = base.transform;
		m_vLastPos = m_CoTransform.position;
		// Overrides the field initializers, so scrolling starts with zero extra speed.
		m_vWavesScrollSpeed = m_vWavesTargetScrollSpeed = Vector3.zero;
	}

	private void LateUpdate()
	{
		Vector3 customWind = CustomWind;
		// Height is ignored: (3,5,4) becomes (0.6,0,0.8). With layer speed 1 and no extra scroll,
		// the layer velocity is then (0.0006, 0.0008).
		customWind.y = 0f;
		customWind.Normalize();
		vecPredkoscWarstwy1.x = customWind.x * (m_vWavesScrollSpeed.x + PredkoscWarstwy1) * 0.001f;
		vecPredkoscWarstwy1.y = customWind.z * (m_vWavesScrollSpeed.z + PredkoscWarstwy1) * 0.001f;
		vecPredkoscWarstwy2.x = customWind.x * (m_vWavesScrollSpeed.x + PredkoscWarstwy2) * 0.001f;
		vecPredkoscWarstwy2.y = customWind.z * (m_vWavesScrollSpeed.z + PredkoscWarstwy2) * 0.001f;
		if ((bool)WodaMAC)
		{
			// Water receives the negated offsets from before this frame's advance, so it trails
			// the stored offsets by one frame.
			WodaMAC.m_WaveSpeed.x = 0f - offset1.x;
			WodaMAC.m_WaveSpeed.y = 0f - offset1.y;
			WodaMAC.m_WaveSpeed.z = 0f - offset2.x;
			WodaMAC.m_WaveSpeed.w = 0f - offset2.y;
			WodaMAC.m_WaveScale.x = WaveScale1.x;
			WodaMAC.m_WaveScale.y = WaveScale1.y;
			WodaMAC.m_WaveScale.z = WaveScale2.x;
			WodaMAC.m_WaveScale.w = WaveScale2.y;
		}
		offset1 += Vector2.Scale(WaveScale1, vecPredkoscWarstwy1 * Time.deltaTime);
		offset2 += Vector2.Scale(WaveScale2, vecPredkoscWarstwy2 * Time.deltaTime);
		if (_Follow)
		{
			// Adds the transform's x/z movement since the last followed frame, times
			// _FollowFactor.
			Vector2 vector = new Vector2((m_CoTransform.position - m_vLastPos).x * _FollowFactor, (m_CoTransform.position - m_vLastPos).z * _FollowFactor);
			offset1 += vector;
			offset2 += vector;
			m_vLastPos = m_CoTransform.position;
		}
		// IEEERemainder wraps each offset into −0.5..0.5, so 0.7 becomes −0.3 and the values stay
		// small.
		offset1.x = (float)Math.IEEERemainder(offset1.x, 1.0);
		offset1.y = (float)Math.IEEERemainder(offset1.y, 1.0);
		offset2.x = (float)Math.IEEERemainder(offset2.x, 1.0);
		offset2.y = (float)Math.IEEERemainder(offset2.y, 1.0);
		// The smooth time stays 0 until a third element reaches SetWavesScrollSpeed.
		m_vWavesScrollSpeed = Vector3.SmoothDamp(m_vWavesScrollSpeed, m_vWavesTargetScrollSpeed, ref m_vWavesAccel, m_fSmoothTime);
	}

	private void SetOffset(Vector2 offset)
	{
		Offset = offset;
	}

	public void SetWavesScrollSpeed(float[] speed)
	{
		// Needs at least the x and z speeds, so shorter arrays are ignored. The y speed is always
		// zero.
		if (speed.Length >= 2)
		{
			m_vWavesTargetScrollSpeed.x = speed[0];
			m_vWavesTargetScrollSpeed.y = 0f;
			m_vWavesTargetScrollSpeed.z = speed[1];
			if (speed.Length >= 3)
			{
				m_fSmoothTime = speed[2];
			}
		}
	}
}
