/*
 * Tutorial overlay for the upgrade shop. Show fades it in, and once fade-in ends a coroutine waits
 * _DelayShowingBtnA seconds, then reveals _BtnA, whose end-of-showing event turns on the press
 * effect. Hide does nothing until _BtnA is visible; then it fades out, plays the button sound and
 * hides the button.
 */
using UnityEngine;
using System.Collections;

public class DialogUpgradeShopConsoleTutorial : MonoBehaviour 
{
	public DialogFadeInOut _FadeInOut = null;
	public TDialogComponent _BtnA = null;
	public GameObject _TutFxPressBtnA = null;
	public float _DelayShowingBtnA = 1.0f;
	
	void Awake()
	{
		_BtnA.EvComponentEndShowing += EvEndShowingBtnA;
		
		_FadeInOut._EvEndShowing += EvEndShowing;
	}
	
	public bool Visible
	{
		get
		{
			return _FadeInOut.Visible;
		}
	}
	
	public void Show()
	{
		_FadeInOut.Visible = true;
	}
	
	public void Hide()
	{
		if(_BtnA.Visible)
		{
			_FadeInOut.Visible = false;
			_TutFxPressBtnA.SetActive(false);
			_BtnA.audio.Play();
			_BtnA.Visible = false;
		}
	}
	
	private void EvEndShowing()
	{
		StartCoroutine(DelayShowBtnA());
	}
	
	private void EvEndShowingBtnA(string strName)
	{
		_TutFxPressBtnA.SetActive(true);
	}
	
	private IEnumerator DelayShowBtnA()
	{
		yield return new WaitForSeconds(_DelayShowingBtnA);
		
		print("DelayShowBtnA");
		
		_BtnA.Visible = true;
	}
}
