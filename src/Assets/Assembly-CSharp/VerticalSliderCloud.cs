/*
 * Adds two icons to the string slider, one for value 0 and one for value 1. The icon matching the
 * current value gets the selected colour and the other gets the not-selected colour, both when
 * jumping with SetValueNow and when changing through Value; any other value leaves both not
 * selected.
 */
using UnityEngine;

public class VerticalSliderCloud : VerticalSliderStringsConsole
{
	public Renderer _IconCloudOn;

	public Renderer _IconCloudOff;

	public Color _ColorIconSelected = Color.white;

	public Color _ColorIconNotSelected = Color.white;

	public override void SetValueNow(int nValue)
	{
		base.SetValueNow(nValue);
		_IconCloudOn.material.SetColorKeepAlpha((m_nValue != 0) ? _ColorIconNotSelected : _ColorIconSelected);
		_IconCloudOff.material.SetColorKeepAlpha((m_nValue != 1) ? _ColorIconNotSelected : _ColorIconSelected);
	}

	protected override void SetCurrentValue(int nValue)
	{
		base.SetCurrentValue(nValue);
		_IconCloudOn.material.SetColorKeepAlpha((m_nValue != 0) ? _ColorIconNotSelected : _ColorIconSelected);
		_IconCloudOff.material.SetColorKeepAlpha((m_nValue != 1) ? _ColorIconNotSelected : _ColorIconSelected);
	}
}
