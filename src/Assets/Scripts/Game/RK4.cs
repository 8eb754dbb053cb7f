/*
 * Moves a value toward a target like a damped spring, integrating the acceleration k·(target − x)
 * − b·v with a fourth-order Runge-Kutta step; call setTarget, then Update(dt) each frame, and read
 * getValue.
 */
using UnityEngine;

public class RK4
{
	public float k = 50.0f;	// spring stiffness
	public float b = 5.0f;	// damping

	private float m_fValue;
	private float m_fVelocity;
	private float m_fTarget;

	public void Reset(float fValue, float fVelocity)
	{
		m_fValue	= fValue;
		m_fVelocity	= fVelocity;
	}

	public void setTarget(float fTarget)
	{
		m_fTarget = fTarget;
	}

	public float getValue()
	{
		return m_fValue;
	}

	public void Update(float dt)
	{
		float x = m_fValue;
		float v = m_fVelocity;

		float k1x = v;
		float k1v = Acceleration(x, v);

		float k2x = v + 0.5f * dt * k1v;
		float k2v = Acceleration(x + 0.5f * dt * k1x, k2x);

		float k3x = v + 0.5f * dt * k2v;
		float k3v = Acceleration(x + 0.5f * dt * k2x, k3x);

		float k4x = v + dt * k3v;
		float k4v = Acceleration(x + dt * k3x, k4x);

		// The weights 1, 2, 2, 1 over 6 average the four slope estimates for both value and
		// velocity.
		m_fValue	= x + dt / 6.0f * (k1x + 2.0f * k2x + 2.0f * k3x + k4x);
		m_fVelocity	= v + dt / 6.0f * (k1v + 2.0f * k2v + 2.0f * k3v + k4v);
	}

	private float Acceleration(float x, float v)
	{
		return k * (m_fTarget - x) - b * v;
	}
}
