/*
 * Editor-side cloud backend that keeps all of its state in static fields. The Set methods stage
 * string values in a dictionary. Save encodes that dictionary as JSON and hands it to a new
 * IDCloudEditorBinding on a fresh GameObject, and Load uses the same kind of binding to fetch. The
 * static constructor hooks the binding's success and failure events, which clear the sending and
 * loading flags. While either flag is set, a new save or load will not start. A successful load
 * keeps the raw JSON until ConsumeCloudData decodes and clears it, and the enabled setting
 * persists in PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class IDCloudWrapperEditor
{
	/// <summary>
	/// These flags are set when a transfer starts and cleared only by the binding's event handlers
	/// or ClearDownloadedData.
	/// </summary>
	private static bool m_bIsSendingData = false;
	private static bool m_bIsLoadingData = false;

	private static bool m_bCloudEnabled = false;
	private static bool m_bCloudAvailable = true;
	
	private static Dictionary<string, string> m_vDataForCloud = new Dictionary<string, string>() 
	{
	};
	
	/// <summary>
	/// Raw JSON from the last load; an empty string means nothing is waiting to be consumed.
	/// </summary>
	private static string m_strDataFromCloud = string.Empty;
	
	/// <summary>
	/// Runs once, before the class is first used. It restores the enabled flag and subscribes the
	/// handlers to the binding's events.
	/// </summary>
	static IDCloudWrapperEditor()
	{
		m_bCloudEnabled = PlayerPrefs.GetInt("iCloudEnabled", 0) == 1; // PlayerPrefs serve for storing data "CloudEnabled/Disables" locally on machine
		
		IDCloudEditorBinding.EventSendingToCloudSuccess += EvSendingToCloudSuccess;
		IDCloudEditorBinding.EventSendingToCloudFailed += EvSendingToCloudFailed;

		IDCloudEditorBinding.EventLoadingFromCloudSuccess += EvLoadingFromCloudSuccess;
		IDCloudEditorBinding.EventLoadingFromCloudFailed += EvLoadingFromCloudFailed;
	}
	
	public static bool HasDataForCloud
	{
		get { return m_vDataForCloud.Count > 0; }
	}
	
	public static bool HasDataFromCloud
	{
		get { return !string.IsNullOrEmpty(m_strDataFromCloud); }
	}
	
	public static bool CloudEnabled
	{
		get { return m_bCloudEnabled; }
		set 
		{ 
			m_bCloudEnabled = value;

			if(value)
			{
				PlayerPrefs.SetInt("iCloudEnabled", 1);
			}
			else
			{
				PlayerPrefs.SetInt("iCloudEnabled", 0);
			}
		}
	}
	
	public static bool CloudAvailable
	{
		get { return m_bCloudAvailable; }
		// The setter discards its value, so this property keeps its initial value of true.
		set { }
	}
	
	public static void Init()
	{
	}
	
	public static void Save()
	{
		// Nothing is sent while the staging dictionary is empty or a transfer is already running.
		if(CloudEnabled && CloudAvailable && !m_bIsSendingData && !m_bIsLoadingData && m_vDataForCloud.Count > 0)
		{		
			m_bIsSendingData = true;
			
			GameObject vObject = new GameObject("CloudSender");
			IDCloudEditorBinding vCloudEditorBinding = vObject.AddComponent<IDCloudEditorBinding>();
			vCloudEditorBinding.SendToCloud(Prime31.Json.encode(m_vDataForCloud));
		}
	}
	
	public static void Load()
	{
		if(CloudEnabled && CloudAvailable && !m_bIsSendingData && !m_bIsLoadingData)
		{
			m_bIsLoadingData = true;
	
			GameObject vObject = new GameObject("CloudLoader");
			IDCloudEditorBinding vCloudEditorBinding = vObject.AddComponent<IDCloudEditorBinding>();
			vCloudEditorBinding.LoadFromCloud();
		}
	}
	
	public static bool HasKeyForCloud(string strKey)
	{
		return m_vDataForCloud.ContainsKey(strKey);
	}
	
	/// <summary>
	/// Values are stored as strings. An existing key is overwritten rather than added, because
	/// Dictionary.Add would throw on it.
	/// </summary>
	public static void SetIntForCloud(string strKey, int nVal)
	{
		if(m_vDataForCloud.ContainsKey(strKey))
		{
			m_vDataForCloud[strKey] = nVal.ToString();
		}
		else
		{
			m_vDataForCloud.Add(strKey, nVal.ToString());
		}
	}
	
	/// <summary>
	/// Returns the default when the key is missing or its text does not parse as an int.
	/// </summary>
	public static int GetIntForCloud(string strKey, int nDefaultVal = 0)
	{
		if(m_vDataForCloud.ContainsKey(strKey))
		{
			int nVal;
			
			if(Int32.TryParse(m_vDataForCloud[strKey], out nVal))
			{
				return nVal;
			}
			else
			{
				return nDefaultVal;
			}	
		}
		else
		{
			return nDefaultVal;
		}
	}
	
	/// <summary>
	/// float.ToString and float.TryParse both follow the current culture, so the text written here
	/// round-trips only under the same culture.
	/// </summary>
	public static void SetFloatForCloud(string strKey, float fVal)
	{
		if(m_vDataForCloud.ContainsKey(strKey))
		{
			m_vDataForCloud[strKey] = fVal.ToString();
		}
		else
		{
			m_vDataForCloud.Add(strKey, fVal.ToString());
		}
	}
	
	public static float GetFloatForCloud(string strKey, float fDefaultVal = 0.0f)
	{
		if(m_vDataForCloud.ContainsKey(strKey))
		{
			float fVal;
			
			if(float.TryParse(m_vDataForCloud[strKey], out fVal))
			{
				return fVal;
			}
			else
			{
				return fDefaultVal;
			}	
		}
		else
		{
			return fDefaultVal;
		}
	}

	/// <summary>
	/// Stores the text as given, replacing any value already staged under the key.
	/// </summary>
	public static void SetStringForCloud(string strKey, string strVal)
	{
		if(m_vDataForCloud.ContainsKey(strKey))
		{
			m_vDataForCloud[strKey] = strVal;
		}
		else
		{
			m_vDataForCloud.Add(strKey, strVal);
		}
	}

	public static string GetStringForCloud(string strKey, string strDefaultVal)
	{
		if(m_vDataForCloud.ContainsKey(strKey))
		{
			return m_vDataForCloud[strKey];
		}
		else
		{
			return strDefaultVal;
		}
	}

	public static void RemoveKeyForCloud(string strKey)
	{
		if(m_vDataForCloud.ContainsKey(strKey))
		{
			m_vDataForCloud.Remove(strKey);
		}
	}
	
	/// <summary>
	/// A decode failure is logged and leaves vData null. The stored text is cleared either way, so
	/// each download is handed out at most once.
	/// </summary>
	public static void ConsumeCloudData(out Dictionary<string, object> vData)
	{
		vData = null;
	
		if(!string.IsNullOrEmpty(m_strDataFromCloud))
		{
			try
			{
				vData = Prime31.Json.decode<Dictionary<string, object>>(m_strDataFromCloud);
			}
			catch(Exception e)
			{
				Debug.LogError("IDCloudWrapperEditor -> ConsumeCloudData FAILED -> " + e.Message);
			}
			
			m_strDataFromCloud = string.Empty;
		}
	}
	
	/// <summary>
	/// Clears the staged data and sends an empty JSON object, without checking the enabled,
	/// available or busy flags.
	/// </summary>
	public static void ClearCloud()
	{
		m_vDataForCloud.Clear();
		m_bIsSendingData = true;
		GameObject vObject = new GameObject("CloudSender");
		IDCloudEditorBinding vCloudEditorBinding = vObject.AddComponent<IDCloudEditorBinding>();
		vCloudEditorBinding.SendToCloud(Prime31.Json.encode(m_vDataForCloud));
	}
	
	/// <summary>
	/// Drops any downloaded JSON and releases the loading flag, so Load can start again.
	/// </summary>
	public static void ClearDownloadedData()
	{
		m_bIsLoadingData = false;
		m_strDataFromCloud = string.Empty;
	}
	
	public static void PrintKeysForCloud()
	{
		foreach(KeyValuePair<string, string> kvp in m_vDataForCloud)
		{
		}
	}
	
	private static void EvSendingToCloudSuccess()
	{
		m_bIsSendingData = false;
	}
	
	private static void EvSendingToCloudFailed(string strError)
	{
		m_bIsSendingData = false;
	}
	
	/// <summary>
	/// Keeps the payload only when a load is pending and the payload is non-empty; only in that
	/// case is the loading flag cleared.
	/// </summary>
	private static void EvLoadingFromCloudSuccess(string strJSon)
	{
		if(m_bIsLoadingData && !string.IsNullOrEmpty(strJSon))
		{
			m_strDataFromCloud = strJSon;
			
			m_bIsLoadingData = false;
		}
	}
	
	private static void EvLoadingFromCloudFailed(string strError)
	{
		m_bIsLoadingData = false;
	}
}
