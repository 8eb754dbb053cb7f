/*
 * Captures PNG screenshots at _SizeMultiplier times screen resolution, named _PathBase plus a
 * running counter. It takes one per key press after rotating an optional pivot, or one every
 * _Interval seconds while the key is held.
 */
using UnityEngine;

public class LargeScreenshotMaker : MonoBehaviour 
{
	public string	_PathBase = "Screenshot";
	public int		_SizeMultiplier = 1;
	
	public KeyCode	_Key;
	public bool		_MultipleScreenshots;
	public float	_Interval;
	public Transform _Pivot;
	public Vector3	_Rotation;

	int				m_nCounter;
	float			m_fTimer;
	
	void Update ()
	{
		if (_MultipleScreenshots)
		{
			if (Input.GetKey(_Key))
			{
				m_fTimer += Time.deltaTime;
				if (m_fTimer >= _Interval)
				{
					m_fTimer = 0;
					Application.CaptureScreenshot(_PathBase + m_nCounter.ToString() + ".png", _SizeMultiplier);	
					m_nCounter++;
				}
			}
		}
		else
		{

			if (Input.GetKeyDown(_Key))
			{
				if (_Pivot)
				{
					_Pivot.Rotate(_Rotation);
				}
				
				Application.CaptureScreenshot(_PathBase + m_nCounter.ToString() + ".png", _SizeMultiplier);	
				m_nCounter++;
			}
		}
	}
}
