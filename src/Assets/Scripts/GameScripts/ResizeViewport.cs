/*
 * Narrows the camera viewport to at most _MaxAspect, centred with side bars, whenever the screen
 * size changes, and publishes the visible range in pixels through the static Left, Right and
 * Width.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ResizeViewport : MonoBehaviour
{
	public float _MaxAspect = 4.0f / 3.0f;

	/// <summary>
	/// -1 means no live instance has sized a viewport; OnDestroy sets it back, and Left and Right
	/// then fall back to the full screen.
	/// </summary>
	private static float m_fLeft = -1.0f;
	private static float m_fRight = -1.0f;

	public static float Left
	{
		get
		{
			return m_fLeft >= 0.0f ? m_fLeft : 0.0f;
		}
	}

	public static float Right
	{
		get
		{
			return m_fRight >= 0.0f ? m_fRight : ScreenManager.Width;
		}
	}

	public static float Width
	{
		get
		{
			return Right - Left;
		}
	}

	private int m_nScreenWidth = -1;
	private int m_nScreenHeight = -1;

	void Awake()
	{
		Resize();
	}

	void Update()
	{
		if (m_nScreenWidth != ScreenManager.Width || m_nScreenHeight != ScreenManager.Height)
		{
			Resize();
		}
	}

	void OnDestroy()
	{
		m_fLeft = -1.0f;
		m_fRight = -1.0f;
	}

	private void Resize()
	{
		m_nScreenWidth = ScreenManager.Width;
		m_nScreenHeight = ScreenManager.Height;

		float fViewportWidth = 1.0f;

		if (m_nScreenHeight > 0 && _MaxAspect > 0.0f)
		{
			float fScreenAspect = (float)m_nScreenWidth / (float)m_nScreenHeight;
			fViewportWidth = Mathf.Min(1.0f, _MaxAspect / fScreenAspect);
		}

		// Example: 1920 by 1080 with 4:3 gives width 0.75 and left 0.125, so Left is 240 and Right
		// 1680.
		float fViewportLeft = (1.0f - fViewportWidth) * 0.5f;
		camera.rect = new Rect(fViewportLeft, 0.0f, fViewportWidth, 1.0f);

		m_fLeft = fViewportLeft * m_nScreenWidth;
		m_fRight = (fViewportLeft + fViewportWidth) * m_nScreenWidth;
	}
}
