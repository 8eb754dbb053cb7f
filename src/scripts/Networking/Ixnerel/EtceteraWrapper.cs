/*
 * Static helpers for alerts, notifications, review prompts, activity views, photo saving and
 * email, most with empty bodies. The four-argument AskForReview only logs its inputs, and
 * IsAppInNotificationCenter returns false. The country code comes from Steam's IP lookup, and
 * IsMetricSystem treats every country as metric except the US.
 */
using System;
using UnityEngine;

public static class EtceteraWrapper {
	const string m_strUrbanAirshipAppKey = "[Removed] - URBAN AIRSHIP APP KEY";
	const string m_strUrbanAirshipSecretKey = "[Removed] - URBAN AIRSHIP SECRET KEY";

	public static void ShowAlertWithTitleMessageAndButtons( string title, string message, string[] buttons ) {
	}
	public static void AddAlertDelegate(Action<string> delegateFunction) {
	}
	public static void RemoveAlertDelegate(Action<string> delegateFunction) {
	}
	
	public static void SaveImageToPhotoAlbum(string strFilePath, string strFileName, string strAlbumName) {
	}

	public static void RegisterAgainToUrbanAirShip() {

	}
	
	public static void RegisterToUrbanAirShip() {
	}
	
	public static bool IsAppInNotificationCenter() {
		return false;
	}
	
	public static void AskForReview(int nLaunchAppCount, float fHoursUntilFirstPrompt, float fHoursBetweenPrompts, string strTitle, string strMessage, string striTunesAppId, bool bIsAmazonAppStore)
	{
	}
	public static void AskForReview(string strTitle, string strMessage, string striTunesAppId, bool bIsAmazonAppStore)
	{
		Debug.Log(string.Format("AskForReviewNow Title = {0} Message = {1} URL = {2} IsAmazonAppStore = {3}", strTitle, strMessage, striTunesAppId, bIsAmazonAppStore));
	}

	public static void ShowActivityView(string strMessage, string strTitle = "") {
	}
	public static void HideActivityView() {
	}

	public static string GetCountryCode() {
		return Steamworks.SteamUtils.GetIPCountry();
	}

	public static bool IsMetricSystem() {
		// The country is looked up only once SteamManager reports it is initialised, and otherwise
		// the default true is returned.
		if(SteamManager.Initialized) {
			string strIpCountry = GetCountryCode();
			// A code of "US" gives false, while "GB" or any other code gives true.
			if(strIpCountry == "US") { // Android is using iso 3166-1 aplha 3. (eg. USA) See Android Locale
				return false;
			}
		}

		return true;
	}
	public static void ShowEmailComposer(string toAddress, string subject, string text, bool isHTML) {
	}
}
