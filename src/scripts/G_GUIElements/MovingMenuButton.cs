/*
 * Sets a bordered element's width by Mathf.Lerp between _WidthFrom and _WidthTo, with the fraction
 * clamped to 0–1, and maps the current width back to that fraction.
 */
using UnityEngine;


public class MovingMenuButton : TDialogComponent
{
	public float _WidthFrom;
	public float _WidthTo;
	
	public BorderedGUI _BorderGUI;
	
	//----------------------------------------------
	public virtual void SetWidth(float fPercent)
	{
		_BorderGUI.Szerokosc = Mathf.Lerp(_WidthFrom, _WidthTo, fPercent);
	}
	
	public virtual float GetWidth()
	{
		return _BorderGUI.Szerokosc;
	}	

	public virtual float GetWidthPercent()
	{
		return (_BorderGUI.Szerokosc - _WidthFrom) / (_WidthTo - _WidthFrom);
	}
}
