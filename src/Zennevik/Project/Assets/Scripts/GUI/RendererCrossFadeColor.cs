/*
 * Pulses a renderer's material color between _StartColor and _EndColor along _AnimCurve, going
 * forward and then back over _FadeTime each way. It uses unscaled time, so a zero time scale does
 * not stop it.
 */
using UnityEngine;

public class RendererCrossFadeColor : MonoBehaviour
{
	public AnimationCurve _AnimCurve;

	public Renderer _Renderer;
	public float _FadeTime = 0.25f;
	public Color _StartColor = Color.white;
	public Color _EndColor = Color.white;

	private bool m_bEnabled;
	private float m_fDir = 1f, m_fTimer;

	void Awake()
	{
		enabled = false;
	}

	/// <summary>
	/// If disabled mid-animation, it resets the timer and restores the curve's start color.
	/// </summary>
	void OnDisable()
	{
		if(m_bEnabled)
		{
			m_bEnabled = false;
			enabled = false;
			m_fDir = 1f;
			m_fTimer = 0f;
			_Renderer.material.SetColorKeepAlpha(Color.Lerp(_StartColor, _EndColor, _AnimCurve.Evaluate(0f)));
		}
	}

	void Update()
	{
		m_fTimer += Time.unscaledDeltaTime * m_fDir;
		if(m_fTimer >= _FadeTime)
		{
			m_fDir *= -1f;
			m_fTimer = _FadeTime;
		}
		else if(m_fTimer <= 0f)
		{
			m_fDir *= -1f;
			m_fTimer = 0f;
			// StopAnim only clears the flag, so the current cycle finishes and Update disables
			// itself here, ending on the start color.
			enabled = m_bEnabled;
		}
		_Renderer.material.SetColorKeepAlpha(Color.Lerp(_StartColor, _EndColor, _AnimCurve.Evaluate(m_fTimer/_FadeTime)));
	}

	public void StartAnim()
	{
		m_bEnabled = true;
		enabled = true;
	}

	public void StopAnim()
	{
		m_bEnabled = false;
	}

	public void StopAnimNow()
	{
		m_bEnabled = false;
		enabled = false;
		m_fDir = 1f;
		m_fTimer = 0f;
		_Renderer.material.SetColorKeepAlpha(Color.Lerp(_StartColor, _EndColor, _AnimCurve.Evaluate(0f)));
	}
}
