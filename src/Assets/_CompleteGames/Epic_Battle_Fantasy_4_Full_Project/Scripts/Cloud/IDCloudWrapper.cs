/*
 * Static front for cloud storage. Every property and method forwards unchanged to
 * IDCloudWrapperSteam, so IDCloudManager only ever talks to this class. The manager stages values
 * with the Set methods, sends them with Save, fetches with Load, and receives the fetched entries
 * through ConsumeCloudData.
 */
using UnityEngine;
using System.Collections.Generic;

public class IDCloudWrapper
{
	public static bool HasDataForCloud
	{
		get { return IDCloudWrapperSteam.HasDataForCloud; }
	}
	
	public static bool HasDataFromCloud
	{
		get { return IDCloudWrapperSteam.HasDataFromCloud; } 
	}
	
	public static bool CloudEnabled
	{
		get { return IDCloudWrapperSteam.CloudEnabled; }
		// Both CloudEnabled and CloudAvailable are read and written on the backend, with no state
		// kept here.
		set { IDCloudWrapperSteam.CloudEnabled = value; }
	}
	
	public static bool CloudAvailable
	{
		get { return IDCloudWrapperSteam.CloudAvailable; }
		set { IDCloudWrapperSteam.CloudAvailable = value; }
	}
	
	public static void Init()
	{
		IDCloudWrapperSteam.Init();
	}
	
	public static void Save()
	{
		IDCloudWrapperSteam.Save();
	}
	
	public static void Load()
	{
		IDCloudWrapperSteam.Load();
	}
	
	public static bool HasKeyForCloud(string strKey)
	{
		return IDCloudWrapperSteam.HasKeyForCloud(strKey);
	}
	
	public static void SetIntForCloud(string strKey, int nVal)
	{
		IDCloudWrapperSteam.SetIntForCloud(strKey, nVal);
	}
	
	public static int GetIntForCloud(string strKey, int nDefaultVal = 0)
	{
		return IDCloudWrapperSteam.GetIntForCloud(strKey, nDefaultVal);
	}
	
	public static void SetFloatForCloud(string strKey, float fVal)
	{
		IDCloudWrapperSteam.SetFloatForCloud(strKey, fVal);
	}

	/// <summary>
	/// Named GetFloat here, but it forwards to GetFloatForCloud.
	/// </summary>
	public static float GetFloat(string strKey, float fDefaultVal = 0.0f)
	{		
		return IDCloudWrapperSteam.GetFloatForCloud(strKey, fDefaultVal);
	}

	public static void SetStringForCloud(string strKey, string strVal)
	{
		IDCloudWrapperSteam.SetStringForCloud(strKey, strVal);
	}

	public static string GetStringForCloud(string strKey, string strDefaultVal)
	{
		return IDCloudWrapperSteam.GetStringForCloud(strKey, strDefaultVal);
	}

	public static void RemoveKeyForCloud(string strKey)
	{
		IDCloudWrapperSteam.RemoveKeyForCloud(strKey);
	}
	
	/// <summary>
	/// Passes the backend's dictionary straight through; IDCloudManager checks the result for null
	/// before using it.
	/// </summary>
	public static void ConsumeCloudData(out Dictionary<string, object> vData)
	{
		IDCloudWrapperSteam.ConsumeCloudData(out vData);
	}
	
	public static void ClearCloud()
	{
		IDCloudWrapperSteam.ClearCloud();
	}
	
	public static void ClearDownloadedData()
	{
		IDCloudWrapperSteam.ClearDownloadedData();
	}
	
	public static void PrintKeysForCloud()
	{
		IDCloudWrapperSteam.PrintKeysForCloud();
	}
}
