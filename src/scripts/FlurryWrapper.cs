/*
 * Static analytics calls for sessions, events, timed events, ad keywords and user ID; every body
 * is empty, so each call does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlurryWrapper {
	public static void adsClearKeywords() {
	}
	public static void startSession(string strKeyiOS, string strKeyAndroid, bool bInitializeAds) {
	}
	public static void logEvent(string eventName, bool isTimed) {
	}
	public static void logEvent(string eventName, Dictionary<string,string> parameters, bool isTimed) {
	}
	public static void endTimedEvent(string eventName) {
	}
	public static void endTimedEvent(string eventName, Dictionary<string,string> parameters) {
	}

	public static void SetUserID(string userID) {
	}
}
