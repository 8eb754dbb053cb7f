// Stands in for the Unity engine: AnimationCurve and Keyframe.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A key of a curve: a value at a time, with the slopes that the curve has arriving at it and leaving it.</summary>
	public struct Keyframe
	{
		private float m_fTime;
		private float m_fValue;
		private float m_fInTangent;
		private float m_fOutTangent;

		public Keyframe(float time, float value)
		{
			m_fTime = time;
			m_fValue = value;
			m_fInTangent = 0f;
			m_fOutTangent = 0f;
		}

		public float time { get { return m_fTime; } }
		public float value { get { return m_fValue; } }
		public float inTangent { get { return m_fInTangent; } set { m_fInTangent = value; } }
		public float outTangent { get { return m_fOutTangent; } set { m_fOutTangent = value; } }
	}

	/// <summary>
	/// A curve through keys sorted by time: cubic Hermite between two keys (from the out-slope of the first and the
	/// in-slope of the second; an infinite slope holds the first value), held at the first and last values outside them.
	/// </summary>
	public class AnimationCurve
	{
		private List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve()
		{
		}

		/// <summary>A copy of the keys; setting replaces them all (sorted by time).</summary>
		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set
			{
				m_Keys = new List<Keyframe>(value ?? new Keyframe[0]);
				m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		/// <summary>Adds the key in time order; -1 when a key already has that time.</summary>
		public int AddKey(Keyframe key)
		{
			int nIndex = 0;
			while (nIndex < m_Keys.Count && m_Keys[nIndex].time < key.time)
			{
				nIndex++;
			}
			if (nIndex < m_Keys.Count && m_Keys[nIndex].time == key.time)
			{
				return -1;
			}
			m_Keys.Insert(nIndex, key);
			return nIndex;
		}

		/// <summary>Adds a key at time with the value and smooths its tangents; -1 when a key already has that time.</summary>
		public int AddKey(float time, float value)
		{
			int nIndex = AddKey(new Keyframe(time, value));
			if (nIndex >= 0)
			{
				SmoothTangents(nIndex, 0f);
			}
			return nIndex;
		}

		/// <summary>
		/// Gives the key one slope in and out: a blend of the slopes to its neighbours, leaning toward the one
		/// before it as weight goes to 1 and toward the one after it as weight goes to -1 (0: their average).
		/// The first and last keys take the slope to their only neighbour.
		/// </summary>
		public void SmoothTangents(int index, float weight)
		{
			int nCount = m_Keys.Count;
			if (index < 0 || index >= nCount || nCount < 2)
			{
				return;
			}
			float fSlope;
			if (index == 0)
			{
				fSlope = Slope(m_Keys[0], m_Keys[1]);
			}
			else if (index == nCount - 1)
			{
				fSlope = Slope(m_Keys[index - 1], m_Keys[index]);
			}
			else
			{
				float fBefore = Slope(m_Keys[index - 1], m_Keys[index]);
				float fAfter = Slope(m_Keys[index], m_Keys[index + 1]);
				fSlope = (1f + weight) * 0.5f * fBefore + (1f - weight) * 0.5f * fAfter;
			}
			Keyframe coKey = m_Keys[index];
			coKey.inTangent = fSlope;
			coKey.outTangent = fSlope;
			m_Keys[index] = coKey;
		}

		private static float Slope(Keyframe coFrom, Keyframe coTo)
		{
			float fDx = coTo.time - coFrom.time;
			if (Math.Abs(fDx) < 1e-12f)
			{
				return 0f;
			}
			return (coTo.value - coFrom.value) / fDx;
		}

		public float Evaluate(float time)
		{
			int nCount = m_Keys.Count;
			if (nCount == 0)
			{
				return 0f;
			}
			if (nCount == 1 || time <= m_Keys[0].time)
			{
				return m_Keys[0].value;
			}
			if (time >= m_Keys[nCount - 1].time)
			{
				return m_Keys[nCount - 1].value;
			}
			int nRight = 1;
			while (m_Keys[nRight].time < time)
			{
				nRight++;
			}
			Keyframe coFrom = m_Keys[nRight - 1];
			Keyframe coTo = m_Keys[nRight];
			float fDx = coTo.time - coFrom.time;
			if (fDx <= 0f)
			{
				return coTo.value;
			}
			if (float.IsInfinity(coFrom.outTangent) || float.IsInfinity(coTo.inTangent))
			{
				return coFrom.value;
			}
			float t = (time - coFrom.time) / fDx;
			float fT2 = t * t;
			float fT3 = fT2 * t;
			float fM0 = coFrom.outTangent * fDx;
			float fM1 = coTo.inTangent * fDx;
			float fH00 = 2f * fT3 - 3f * fT2 + 1f;
			float fH10 = fT3 - 2f * fT2 + t;
			float fH01 = -2f * fT3 + 3f * fT2;
			float fH11 = fT3 - fT2;
			return fH00 * coFrom.value + fH10 * fM0 + fH01 * coTo.value + fH11 * fM1;
		}
	}
}
