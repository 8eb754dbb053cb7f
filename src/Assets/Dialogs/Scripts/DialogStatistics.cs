/*
 * Holds a screen whose next button or Escape fades out, then hides it and loads the scene named by
 * the selected stage's file name before fading back.
 */
using UnityEngine;

public class DialogStatistics : TDialog
{	
	public TextMesh output;
	
	public override void Awake()
	{
		base.Awake();
	}

	public override bool Visible { 
		get { return base.Visible; } 
		set { 
			base.Visible = value;
			if(value)
			{
				OnActivate();
			}
		}		
	}

	void OnActivate()
	{

	}
	
	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		switch(coDialogComponent.name){
			case "BtnNext": EvBtnNextPressed(); break;
			default:break;
		}
	}
	
	override public void EvKeyESCPressed()
	{
		base.EvKeyESCPressed();
		EvBtnNextPressed();
	}
	
	void EvBtnNextPressed()
	{
		// Subscribing before starting the fade keeps the handler attached in time for the
		// end-of-showing event, and the handler removes itself.
		FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}
	
	public void EvFadeScreenEndShowing()
	{
		Visible = false;
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		Application.LoadLevel(GameSettings.SelectedStageFileName);
		TSingleton<FadeScreen>.singleton.Visible = false;
	}
}
