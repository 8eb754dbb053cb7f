/*
 * Shows lifetime play statistics gathered from GameStatistics and secured player prefs, along with
 * a clock line. RefreshStats fills every text once in Start and again when the options console
 * resets progress, while Update rebuilds the clock every frame. Back or Escape plays the back
 * sound and fades; once the fade covers, the dialog hides, fades back and opens the main menu.
 */
using UnityEngine;
 
public class DialogStats : TDialog
{
	public TextMesh _CurrentDate;
	public TextMesh _UnitsDestroyed;
	public TextMesh _ChainRecord;
	public TextMesh _BulletsFired;
	public TextMesh _Efficiency;
	public TextMesh _PlanesLost;
	public TextMesh _TotalDistance;
	public TextMesh _TournamentMaxDistance;
	public TextMesh _StarsCollected;
	public TextMesh _SurvivorsRescued;
	public TextMesh _SurvivorsleftBehind;
	public TextMesh _VipsRescued;
	public TextMesh _FriendsRescued;

	protected override void Start()
	{
		base.Start();
		Visible = false;
		
		// Gives gamepad focus to the back button, the only button this dialog handles.
		SetGamePadSetFocus(GetDialogComponent("BtnBack"));
		RefreshStats();

		DialogOptionsConsole.EventResetProgress += EvResetProgress;
	}
	
	public override void OnDestroy()
	{
		DialogOptionsConsole.EventResetProgress -= EvResetProgress;
		base.OnDestroy();
	}

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		switch(coDialogComponent.name){
			case "BtnBack": EvBtnBackPressed(); break;
			default:break;
		}
	}

	void RefreshStats()
	{
		string sUnitsName = " " + GameSettings.SystemUnitsName;
		float fUnitsMultiplier = GameSettings.SystemUnitsMultiplier;
	
		int nPlanesLostCounter = 0;

		// Planes lost sums the failed counts for stages 1 to 9 under four difficulty names, such
		// as Stats_Stage_3_Hard_Failed. Missing keys count as 0.
		for(int i = 1; i <= 9; i++)
		{
			nPlanesLostCounter += PlayerPrefsWrapper.GetIntSecure("Stats_Stage_"+i+"_Default_Failed", 0);
			nPlanesLostCounter += PlayerPrefsWrapper.GetIntSecure("Stats_Stage_"+i+"_Hard_Failed", 0);
			nPlanesLostCounter += PlayerPrefsWrapper.GetIntSecure("Stats_Stage_"+i+"_Insane_Failed", 0);
			nPlanesLostCounter += PlayerPrefsWrapper.GetIntSecure("Stats_Stage_"+i+"_Nightmare_Failed", 0);
		}

		float fEfficiency = 0;
		// Guards against dividing by zero, and Clamp01 caps the ratio: 45 of 60 units gives 0.75
		// and shows 75.00%.
		if(GameStatistics.UnitsTotal > 0)
		{
			fEfficiency = Mathf.Clamp01(((float)GameStatistics.UnitsDestroyed)/((float)GameStatistics.UnitsTotal))*100;
		}
		
		float fTotalDistance = (GameStatistics.CoopTotalDistance + GameStatistics.NormalTotalDistance + GameStatistics.TournamentTotalDistance)*fUnitsMultiplier;
		// Above 10 units the distance is floored to an integer, otherwise it shows two decimals.
		// For example, 123.7 shows 123, 7.456 shows 7.46, and exactly 10 shows 10.00.
		string sTotalDistance = (fTotalDistance > 10)?Mathf.FloorToInt(fTotalDistance).ToString():fTotalDistance.ToString("F2");

		float fTournamentTotalDistance = (GameStatistics.TournamentLongestDistance)*fUnitsMultiplier;
		string sTournamentTotalDistance = (fTournamentTotalDistance > 10)?Mathf.FloorToInt(fTournamentTotalDistance).ToString():fTournamentTotalDistance.ToString("F2");

		_UnitsDestroyed.text = GameStatistics.UnitsDestroyed.ToString();
		_ChainRecord.text = GameStatistics.ChainMaxUnitsDestroyed.ToString();
		_BulletsFired.text = GameStatistics.BulletsFired.ToString();
		_Efficiency.text =  fEfficiency.ToString("F2") + "%";
		_PlanesLost.text = nPlanesLostCounter.ToString();
		_TotalDistance.text = sTotalDistance + sUnitsName;
		_TournamentMaxDistance.text = sTournamentTotalDistance + sUnitsName;
		_StarsCollected.text = GameStatistics.StarsTotalCollected.ToString();
		_SurvivorsRescued.text = GameStatistics.HumansRescued.ToString();
		// Survivors left behind is derived as total humans minus those rescued.
		_SurvivorsleftBehind.text = (GameStatistics.HumansTotal - GameStatistics.HumansRescued).ToString();
		_VipsRescued.text = GameStatistics.VIPsTotal.ToString();
		_FriendsRescued.text = GameStatistics.FriendsRescued.ToString();
	}

	void EvBtnBackPressed()
	{
		TSingleton<DialogManager>.singleton.PlayDefaultSfxBtnBackPressed();
		// The handler is attached before the fade starts and detaches itself when called.
		FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}
	
	public void EvFadeScreenEndShowing()
	{
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		Visible = false;
		TSingleton<FadeScreen>.singleton.Visible = false;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogMainMenu");
	}

	void EvResetProgress()
	{
		RefreshStats();
	}

	override public void EvKeyESCPressed()
	{
		EvBtnBackPressed();
	}

	void InitDate()
	{
		System.DateTime coNow = System.DateTime.Now;
		// Day, month, hour and minute are zero-padded to two digits and the year is left as is,
		// giving day.month.year hour:minute.
		_CurrentDate.text = coNow.Day.ToString("D2") + "." + coNow.Month.ToString("D2") + "." + coNow.Year +" "+ coNow.Hour.ToString("D2") + ":" + coNow.Minute.ToString("D2");
	}

	void Update()
	{
		InitDate();
	}

}
