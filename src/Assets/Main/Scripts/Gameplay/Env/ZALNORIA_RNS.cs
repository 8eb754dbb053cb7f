/*
 * Builds a path through the world positions of this object's children, in child order, once at
 * Awake. It samples that path by a 0..1 time spread over the summed chord lengths. Each segment is
 * a cubic Hermite curve whose tangents are node velocities scaled by the segment's length. Inner
 * velocities are unit directions; the end ones are derived from the neighbouring segment.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZALNORIA_RNS : MonoBehaviour
{
	/// <summary>
	/// Node i's distance is the chord length to node i + 1; the last node's distance is never set
	/// here.
	/// </summary>
	private List<RNSData> m_Nodes = new List<RNSData>();
	private float m_fMaxDistance;

	void Awake()
	{
		BuildSpline();
	}

	public Vector3 GetPosition(float fTime)
	{
		if (m_Nodes.Count == 0)
			return transform.position;

		if (m_Nodes.Count == 1 || m_fMaxDistance <= 0.0f)
			return m_Nodes[0].position;

		// Example: a total of 10 and a time of 0.35 give a distance of 3.5 along the chords.
		float fDistance = Mathf.Clamp01(fTime) * m_fMaxDistance;
		float fCurrent = 0.0f;
		int i = 0;
		// Stops at Count - 2 so that n1 always exists. Example: with segments of 4 and 6, a
		// distance of 3.5 stays in segment 0 with t = 0.875, and a distance of 5 moves to segment
		// 1 with t = 1/6.
		while (i < m_Nodes.Count - 2 && fCurrent + m_Nodes[i].distance < fDistance)
		{
			fCurrent += m_Nodes[i].distance;
			++i;
		}

		RNSData n0 = m_Nodes[i];
		RNSData n1 = m_Nodes[i + 1];
		float t = n0.distance > 0.0f ? Mathf.Clamp01((fDistance - fCurrent) / n0.distance) : 0.0f;

		// Both tangents are scaled by the same segment length, so the unit velocities become
		// tangents sized to this segment.
		return Hermite(n0.position, n0.velocity * n0.distance, n1.position, n1.velocity * n0.distance, t);
	}

	private void BuildSpline()
	{
		m_Nodes.Clear();
		m_fMaxDistance = 0.0f;

		Transform t = transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			RNSData node = new RNSData();
			node.position = t.GetChild(i).position;
			m_Nodes.Add(node);
		}

		for (int i = 0; i < m_Nodes.Count - 1; ++i)
		{
			m_Nodes[i].distance = Vector3.Distance(m_Nodes[i + 1].position, m_Nodes[i].position);
			m_fMaxDistance += m_Nodes[i].distance;
		}

		// inner nodes: the velocity halves the angle between the neighbours
		for (int i = 1; i < m_Nodes.Count - 1; ++i)
		{
			Vector3 vNext = (m_Nodes[i + 1].position - m_Nodes[i].position).normalized;
			Vector3 vPrev = (m_Nodes[i - 1].position - m_Nodes[i].position).normalized;
			m_Nodes[i].velocity = (vNext - vPrev).normalized;
		}

		// end nodes
		int last = m_Nodes.Count - 1;
		if (last >= 1)
		{
			// The inner velocities have to be set first, because each end velocity reads the
			// velocity of its neighbour.
			m_Nodes[0].velocity = StartVelocity(0);
			m_Nodes[last].velocity = EndVelocity(last);
		}
	}

	private Vector3 StartVelocity(int i)
	{
		if (m_Nodes[i].distance <= 0.0f)
			return Vector3.zero;

		// Three times the unit chord direction, minus the neighbour's velocity, halved.
		Vector3 v = 3.0f * (m_Nodes[i + 1].position - m_Nodes[i].position) / m_Nodes[i].distance;
		return (v - m_Nodes[i + 1].velocity) * 0.5f;
	}

	private Vector3 EndVelocity(int i)
	{
		if (m_Nodes[i - 1].distance <= 0.0f)
			return Vector3.zero;

		Vector3 v = 3.0f * (m_Nodes[i].position - m_Nodes[i - 1].position) / m_Nodes[i - 1].distance;
		return (v - m_Nodes[i - 1].velocity) * 0.5f;
	}

	private static Vector3 Hermite(Vector3 p0, Vector3 v0, Vector3 p1, Vector3 v1, float t)
	{
		float t2 = t * t;
		float t3 = t2 * t;

		return (2.0f * t3 - 3.0f * t2 + 1.0f) * p0
			+ (t3 - 2.0f * t2 + t) * v0
			+ (-2.0f * t3 + 3.0f * t2) * p1
			+ (t3 - t2) * v1;
	}
}
