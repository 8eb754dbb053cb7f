/*
 * Places active items in a row leftwards from item 0, each offset by its own text width, then
 * raises EventAlignCompleted; this runs one frame after enabling and one frame after each new
 * language load.
 */
using System;
using System.Collections;
using UnityEngine;

public class AlignConsoleButtons : MonoBehaviour 
{
	[System.Serializable]
	public class TextMeshData
	{
		public Transform	_Root;
		public TextMesh		_TextMesh;
		public float		_ExtraSpace = 10;
	}
	
	public event Action			EventAlignCompleted;
	
	public TextMeshData[]		_Items;
	
	private void OnEnable()
	{
		StartCoroutine( DelayAlign() );
		
		LocalizationManager.EventNewLanguageLoaded += EvNewLanguageLoaded;
	}
	
	private void OnDisable()
	{
		LocalizationManager.EventNewLanguageLoaded -= EvNewLanguageLoaded;
	}
	
	private void OnDestroy()
	{
		LocalizationManager.EventNewLanguageLoaded -= EvNewLanguageLoaded;
	}
	
	public IEnumerator DelayAlign()
	{
		yield return null;
		
		Align();
	}
	
	public void Align()
	{
		int 	nLastActiveId	= 0;
		float 	fTextWidh 		= 0;
		
		for (int i = 1; i < _Items.Length; ++i) 
		{
			if (_Items [i]._Root.gameObject.activeSelf) 
			{
				fTextWidh = _Items[i]._TextMesh.renderer.bounds.size.x;
				// The offset runs along the previous active item's negative right axis by item i's
				// width plus its extra space: previous at 0, width 40 and extra 10 give -50.
				// Inactive items are skipped and keep their positions.
				_Items [i]._Root.localPosition = _Items [nLastActiveId]._Root.localPosition + _Items [nLastActiveId]._Root.right * (-fTextWidh - _Items[i]._ExtraSpace);
				nLastActiveId = i;
			}
		}
		
		if( EventAlignCompleted != null )
		{
			EventAlignCompleted();
		}
	}
	
	private void EvNewLanguageLoaded( LocalizationManager.ELanguageID eLanguageID )
	{
		StartCoroutine( DelayAlign() );
	}
}
