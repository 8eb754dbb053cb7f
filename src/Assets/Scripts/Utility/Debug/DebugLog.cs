using UnityEngine;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;


/// <summary>
/// Important: Put some scripts you want use debug log and define in file CSharp-DebugLog.cs in special folder near 'Assets'
/// WARNING: If you want stop debug only - rename file name add 'x' : 'CSharp-DebugLogx'
/// </summary>

[System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct)]
public class DebugLogAttribute : System.Attribute 
{
}


public static class MonoBehaviourExtension
{
	[System.Diagnostics.Conditional("ENABLE_LOGS")]
	public static void log(this MonoBehaviour monoObject, string strFormat,params object[] paramList)
	{
		if (System.Attribute.IsDefined(monoObject.GetType(), typeof(DebugLogAttribute)))
		{
			Debug.Log(String.Format(strFormat,paramList));
		}
	}
}
