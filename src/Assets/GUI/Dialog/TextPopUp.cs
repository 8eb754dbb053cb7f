/*
 * Shows a text popup, hides it again _TimeActive seconds after its show animation finishes, and
 * destroys its GameObject once hiding ends. Start makes it visible and hooks both DialogInOut
 * events.
 */
using UnityEngine;
using System.Collections;

public class TextPopUp : MonoBehaviour
{
	public DialogInOut	_DialogInOut;
	public TextMesh		_Text;
	public float		_TimeActive = 2.0f;
	
	public void SetText(string strText)
	{
		_Text.text = strText;
	}
	
	// Use this for initialization
	void Start ()
	{
		_DialogInOut.Visible = true;
		_DialogInOut._EvEndShowing += EvEndShowing;
		_DialogInOut._EvEndHiding += EvEndHiding;
	}
	
	void EvEndShowing()
	{
		StartCoroutine(UpdateActive());
	}
	
	IEnumerator UpdateActive()
	{
		// WaitForSeconds runs on scaled time, so a time scale of zero holds the popup on screen.
		yield return new WaitForSeconds(_TimeActive);
		_DialogInOut.Visible = false;
	}
	
	void EvEndHiding()
	{
		Destroy(gameObject);
    }
}
