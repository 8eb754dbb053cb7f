/*
 * Selector icon of the home base: it tints its renderer between two colours for selection and
 * shows or hides a new-item marker. Both init methods ignore their argument and only clear the
 * selection.
 */
using UnityEngine;

public class StageIconHomeBase : MonoBehaviour
{
	public GameObject	_IconNewItemAvailable;
	public Renderer		_Renderer;
	public Color		_ColorSelected		= Color.white;
	public Color		_ColorNotSelected	= Color.white;

	public bool IconNewItemAvailableVisible
	{
		set
		{
			if (_IconNewItemAvailable != null)
			{
				_IconNewItemAvailable.SetActive(value);
			}
		}
	}

	public bool Selected
	{
		set
		{
			if (_Renderer != null)
			{
				_Renderer.material.SetColorKeepAlpha(value ? _ColorSelected : _ColorNotSelected);
			}
		}
	}

	/** The home base has no stage data: both get null. */
	public void Init(StageDataConsole coStageData)
	{
		Selected = false;
	}

	public void InitState(StageDataConsole coStageData)
	{
		Selected = false;
	}
}
