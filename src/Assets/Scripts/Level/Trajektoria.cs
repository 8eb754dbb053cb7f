/*
 * Turns text lines of points into a polyline, stores the cumulative length of each point along it,
 * and maps a normalized distance 0..1 to a position. Points are stored raw; the per-axis scale is
 * applied on every use, and the root is added only by GetPosition. DrawGizmos and
 * DrawGizmosSelected draw the path at a given position and place a preview object on it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class Trajektoria
{
    public enum eTrajectoryWrapMode
    {
        Once,
        Loop,
        PingPong
    }

    private List<Vector3> m_vPoints = new List<Vector3>();
    private float[] m_fDistances = new float[0];    // distance from the first point to each point
    private float m_fMaxDistance;
    private Vector3 m_vRootPosition;
    private Vector3 m_vScale;

    public Trajektoria(string strData, Vector3 vRootPosition, Vector3 vScale)
    {
        m_vRootPosition = vRootPosition;
        m_vScale = vScale;

        SwapTrajectoryData(strData);
    }

    /// <summary>
    /// Replaces all points and lengths; the root position and scale are kept.
    /// </summary>
    public void SwapTrajectoryData(string strData)
    {
        m_vPoints.Clear();

        string[] lines = strData.Split('\n');
        for (int i = 0; i < lines.Length; ++i)
        {
            // Trim also removes a trailing carriage return; blank lines and lines starting with #
            // are skipped.
            string line = lines[i].Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;

            // Comma is a separator, so numbers must use a dot, as the invariant-culture parse
            // expects.
            string[] values = line.Split(new char[] { ' ', '\t', ',', ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            float[] v = new float[values.Length];
            // A line with fewer than two numbers, or with any value that does not parse, is
            // dropped whole.
            bool bValid = values.Length >= 2;
            for (int n = 0; n < values.Length && bValid; ++n)
            {
                bValid = float.TryParse(values[n], NumberStyles.Float, CultureInfo.InvariantCulture, out v[n]);
            }

            if (!bValid)
                continue;

            // Two numbers are read as x and z on the ground plane; from three on, only the first
            // three count. Example: "1.5, 2" gives (1.5, 0, 2).
            if (v.Length >= 3)
                m_vPoints.Add(new Vector3(v[0], v[1], v[2]));
            else
                m_vPoints.Add(new Vector3(v[0], 0.0f, v[1]));
        }

        // Lengths are measured on scaled points, and index 0 stays 0. Example: points (0,0,0),
        // (3,0,4), (3,0,10) at scale 1 give 0, 5, 11.
        m_fDistances = new float[m_vPoints.Count];
        m_fMaxDistance = 0.0f;
        for (int i = 1; i < m_vPoints.Count; ++i)
        {
            m_fMaxDistance += Vector3.Distance(Vector3.Scale(m_vPoints[i - 1], m_vScale), Vector3.Scale(m_vPoints[i], m_vScale));
            m_fDistances[i] = m_fMaxDistance;
        }
    }

    public void setRootPosition(Vector3 vRootPosition)
    {
        m_vRootPosition = vRootPosition;
    }

    public float GetMaxDistance()
    {
        return m_fMaxDistance;
    }

    /// <summary>
    /// Position at the normalized distance fPos (0..1) along the trajectory.
    /// </summary>
    public Vector3 GetPosition(float fPos)
    {
        return m_vRootPosition + GetLocalPosition(fPos);
    }

    /// <summary>
    /// Angle (degrees around the Y axis) of the first segment of the trajectory.
    /// </summary>
    public float GetStartAngle()
    {
        if (m_vPoints.Count < 2)
            return 0.0f;

        Vector3 dir = Vector3.Scale(m_vPoints[1] - m_vPoints[0], m_vScale);
        return Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
    }

    private Vector3 GetLocalPosition(float fPos)
    {
        if (m_vPoints.Count == 0)
            return Vector3.zero;

        if (m_vPoints.Count == 1 || m_fMaxDistance <= 0.0f)
            return Vector3.Scale(m_vPoints[0], m_vScale);

        float fDistance = Mathf.Clamp01(fPos) * m_fMaxDistance;

        int i = 1;
        // Finds the first point whose length reaches the distance, stopping at the last point.
        // Continuing the example, 0.5 gives distance 5.5, i = 2 and t = 0.5 / 6, so the result is
        // (3, 0, 4.5).
        while (i < m_vPoints.Count - 1 && m_fDistances[i] < fDistance)
            ++i;

        float fSegment = m_fDistances[i] - m_fDistances[i - 1];
        // A zero-length segment from repeated points returns its start.
        float t = fSegment > 0.0f ? (fDistance - m_fDistances[i - 1]) / fSegment : 0.0f;

        return Vector3.Scale(Vector3.Lerp(m_vPoints[i - 1], m_vPoints[i], t), m_vScale);
    }

    public void DrawGizmos(Vector3 vPosition)
    {
        Gizmos.color = Color.yellow;
        for (int i = 1; i < m_vPoints.Count; ++i)
        {
            Gizmos.DrawLine(vPosition + Vector3.Scale(m_vPoints[i - 1], m_vScale), vPosition + Vector3.Scale(m_vPoints[i], m_vScale));
        }
    }

    public void DrawGizmosSelected(Vector3 vPosition, AnimationCurve przechyl, AnimationCurve wysokosc, float fPodglad, GameObject ghost, Transform ghostModel, bool bBlokujRotacje)
    {
        DrawGizmos(vPosition);

        // preview of the unit at the _Podglad point of the path
        Vector3 vPreview = vPosition + GetLocalPosition(fPodglad);
        if (wysokosc != null && wysokosc.keys.Length > 0)
            vPreview.y += wysokosc.Evaluate(fPodglad);

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(vPreview, 0.2f);

        if (ghost)
        {
            ghost.transform.position = vPreview;

            if (!bBlokujRotacje)
            {
                // At the end of the path the clamp makes both points equal, so the rotation is
                // left as it was.
                Vector3 vNext = vPosition + GetLocalPosition(fPodglad + 0.01f);
                Vector3 vDir = vNext - (vPosition + GetLocalPosition(fPodglad));
                vDir.y = 0.0f;
                if (vDir.sqrMagnitude > 0.0f)
                    ghost.transform.rotation = Quaternion.LookRotation(vDir.normalized);
            }

            if (ghostModel && przechyl != null && przechyl.keys.Length > 0)
                ghostModel.localRotation = Quaternion.AngleAxis(przechyl.Evaluate(fPodglad), Vector3.forward);
        }
    }
}
