/*
 * Thin wrappers over Unity's Debug logging whose calls are dropped by the compiler wherever
 * ENABLE_LOGS, or for asserts UNITY_EDITOR, is not defined at the call site.
 */
#define ENABLE_LOGS
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;


public class IDebug
{
	#region NORMAL LOG
	[Conditional("ENABLE_LOGS")]
	public static void log(string strText)
	{
		Debug.Log(strText);
	}
	#region debug_logs
	[Conditional("ENABLE_LOGS")]
	public static void log(string strFormat,params object[] paramList)
	{
		// String.Format throws FormatException if the placeholders outnumber paramList.
		Debug.Log(String.Format(strFormat,paramList));
	}
	#endregion
	[Conditional("ENABLE_LOGS")]
	public static void warn(string strFormat,params object[] paramList)
	{
		Debug.LogWarning(String.Format(strFormat,paramList));
	}
	[Conditional("ENABLE_LOGS")]
	public static void error(string strFormat,params object[] paramList)
	{
		Debug.LogError(String.Format(strFormat,paramList));
	}
	#endregion
	
	#region asserts
	[Conditional("UNITY_EDITOR"), Conditional("ENABLE_LOGS")]
	public static void assert(bool bCondition)
	{
	}
	
	[Conditional("UNITY_EDITOR"), Conditional("ENABLE_LOGS")]
	public static void assert(bool bCondition, string strAssetString)
	{
	}
	
	/// <summary>
	/// Only this overload checks the condition; on failure it logs an error and, if asked, pauses
	/// the editor via Debug.Break.
	/// </summary>
	[Conditional("UNITY_EDITOR"), Conditional("ENABLE_LOGS")]
	public static void assert(bool bCondition, string strAssetString, bool bPauseOnFail)
	{
		if(bCondition == false)
		{
			Debug.LogError("assert failed! " + strAssetString);
			
			if(bPauseOnFail)
			{
				Debug.Break();
			}
		}
	}
	#endregion
}
