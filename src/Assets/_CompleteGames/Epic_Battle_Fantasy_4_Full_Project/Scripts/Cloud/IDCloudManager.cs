/*
 * Keeps a table of save keys and their value kinds, pushes the matching local values into the
 * cloud wrapper, and merges values pulled back from it. Awake builds the table once, on the
 * singleton. SendDataToCloud walks the table, routes each key to a Send method, then asks the
 * wrapper to save. Incoming data takes the reverse path: IDCloudWrapper.Load fetches it,
 * ConsumeCloudData takes the decoded dictionary, and HandleDecryptedKey dispatches each entry by
 * its registered kind. Most merges keep the larger of the cloud and local values. Upgrade,
 * hi-score and card keys and values travel in encrypted form.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class IDCloudManager : TSingleton<IDCloudManager>
{
	/// <summary>
	/// Kind of a registered key; it picks the Handle method in HandleDecryptedKey and the Send
	/// method in SendDataToCloud.
	/// </summary>
	protected enum EKeyType
	{
		INT = 0,
		SECURE_INT, 
		FLOAT,
		SECURE_FLOAT,
		UPGRADE,
		STAGE,
		MISSION,
		HI_SCORE,
		CARD
	}

	/// <summary>
	/// Maps each cloud key to its kind. Upgrade, hi-score and card keys are stored here encrypted,
	/// and their handlers decrypt them to get the local save name; other keys are used as they are.
	/// It starts with one plain int key, and Awake adds the rest.
	/// </summary>
	protected Dictionary<string, EKeyType> m_vKeys = new Dictionary<string, EKeyType>()
	{
		{ "StarsSpentInShop", EKeyType.INT }
	};

	public static event Action EventCloudEnabled;
	/// <summary>
	/// Raised with the decrypted card key, such as CCard5, when a cloud card count is higher than
	/// the local one.
	/// </summary>
	public static event Action<string> EventCardFromCloud;

	protected override void Awake()
	{
		base.Awake();
		
		// A second instance skips this setup, so its table keeps only the seeded key and the
		// wrapper is not initialised again.
		if(this == TSingleton<IDCloudManager>.singleton)
		{
			IDCloudWrapper.Init();
		
			// Stages 1 to 9 each get a status key, 16 mission keys (4 missions at 4 difficulties)
			// and one encrypted hi-score key. That is 18 per stage and 162 in all. Dictionary.Add
			// throws on a repeated key, so every generated name must be unique.
			for(int i=1; i<=9; ++i)
			{
				m_vKeys.Add("Stage" + i + "Status", EKeyType.STAGE);
				
				for(int j=0; j<4; ++j)
				{
					m_vKeys.Add(MissionsManager.GetNameForMission(i, j, EGameDifficulty.Default, GameSettings.EStageType.NORMAL), EKeyType.MISSION);
					m_vKeys.Add(MissionsManager.GetNameForMission(i, j, EGameDifficulty.Hard, GameSettings.EStageType.NORMAL), EKeyType.MISSION);
					m_vKeys.Add(MissionsManager.GetNameForMission(i, j, EGameDifficulty.Insane, GameSettings.EStageType.NORMAL), EKeyType.MISSION);
					m_vKeys.Add(MissionsManager.GetNameForMission(i, j, EGameDifficulty.Nightmare, GameSettings.EStageType.NORMAL), EKeyType.MISSION);
				}
				
				m_vKeys.Add(PlayerPrefsWrapper.Encrypt(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.NORMAL) + i + "_HiS"), EKeyType.HI_SCORE);
			}
			
			for(int i=1; i<=0; ++i)
			{
				m_vKeys.Add("StageB" + i + "Status", EKeyType.STAGE);
				
				for(int j=0; j<4; ++j)
				{
					m_vKeys.Add(MissionsManager.GetNameForMission(i, j, EGameDifficulty.Default, GameSettings.EStageType.BONUS), EKeyType.MISSION);
					m_vKeys.Add(MissionsManager.GetNameForMission(i, j, EGameDifficulty.Hard, GameSettings.EStageType.BONUS), EKeyType.MISSION);
					m_vKeys.Add(MissionsManager.GetNameForMission(i, j, EGameDifficulty.Insane, GameSettings.EStageType.BONUS), EKeyType.MISSION);
					m_vKeys.Add(MissionsManager.GetNameForMission(i, j, EGameDifficulty.Nightmare, GameSettings.EStageType.BONUS), EKeyType.MISSION);
				}
				
				m_vKeys.Add(PlayerPrefsWrapper.Encrypt(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.BONUS) + i + "_HiS"), EKeyType.HI_SCORE);
			}
		
			m_vKeys.Add(PlayerPrefsWrapper.Encrypt("UShield"), EKeyType.UPGRADE);
			m_vKeys.Add(PlayerPrefsWrapper.Encrypt("USingle"), EKeyType.UPGRADE);
			m_vKeys.Add(PlayerPrefsWrapper.Encrypt("UDouble"), EKeyType.UPGRADE);
			m_vKeys.Add(PlayerPrefsWrapper.Encrypt("UMissile"), EKeyType.UPGRADE);
			m_vKeys.Add(PlayerPrefsWrapper.Encrypt("ULaser"), EKeyType.UPGRADE);
			m_vKeys.Add(PlayerPrefsWrapper.Encrypt("UEShield"), EKeyType.UPGRADE);
			m_vKeys.Add(PlayerPrefsWrapper.Encrypt("UMagnet"), EKeyType.UPGRADE);
			m_vKeys.Add(PlayerPrefsWrapper.Encrypt("UMBomb"), EKeyType.UPGRADE);
		
			// i runs from 0 to 23, registering encrypted CCard1 through CCard24.
			for(int i=0; i<24; ++i)
			{
				m_vKeys.Add(PlayerPrefsWrapper.Encrypt("CCard" + (i+1)), EKeyType.CARD);
			}
		}
	}

	protected override void OnDestroy()
	{
		if(this == TSingleton<IDCloudManager>.singleton)
		{
		}
		
		base.OnDestroy();
	}

	/// <summary>
	/// Pausing pushes local values out. Resuming only requests a load; the downloaded values are
	/// applied later by ConsumeCloudData.
	/// </summary>
	private void OnApplicationPause(bool bPause)
	{
		if(bPause)
		{
			SendDataToCloud();
		}
		else
		{
			IDCloudWrapper.Load();
		}
	}

	/// <summary>
	/// Turns syncing on and requests a load before notifying listeners; the loaded data itself is
	/// applied only through ConsumeCloudData.
	/// </summary>
	public virtual void EnableCloud()
	{
		IDCloudWrapper.CloudEnabled = true;
		IDCloudWrapper.Load();
		FireEventCloudEnabled();
	}

	public virtual void DisableCloud()
	{
		IDCloudWrapper.CloudEnabled = false;
	}

	
	/// <summary>
	/// Applies downloaded data when the wrapper reports some. Each value is cast to string, so a
	/// non-string value throws InvalidCastException.
	/// </summary>
	public virtual void ConsumeCloudData()
	{
		if(IDCloudWrapper.HasDataFromCloud)
		{
			Dictionary<string, object> vData = null;
			IDCloudWrapper.ConsumeCloudData(out vData);

			if(vData != null)
			{
				foreach(KeyValuePair<string, object> kvp in vData)
				{
					HandleDecryptedKey(kvp.Key, (string)kvp.Value);
				}

				// If the restored data gives the shield upgrade any level above zero, the tutorial
				// flag is switched off.
				if(SaveGame.UpgradeLevelShield > 0)
				{
					SaveGame.ShowTutorial = 0;
				}
			}
		}
	}

	/// <summary>
	/// Dispatches one cloud entry by its registered kind. Keys missing from the table are logged as
	/// a warning and skipped.
	/// </summary>
	protected void HandleDecryptedKey(string strKey, string strValue)
	{
		if(m_vKeys.ContainsKey(strKey))
		{
			switch(m_vKeys[strKey])
			{
				case EKeyType.INT:
				{
					HandleInt(strKey, strValue);
				}break;
				
				case EKeyType.SECURE_INT:
				{
					HandleIntSecure(strKey, strValue);
				}break;
				
				case EKeyType.FLOAT:
				{
					HandleFloat(strKey, strValue);
				}break;
				
				case EKeyType.SECURE_FLOAT:
				{
					HandleFloatSecure(strKey, strValue);
				}break;

				case EKeyType.STAGE:
				{
					HandleStage(strKey, strValue);
				}break;

				case EKeyType.MISSION:
				{
					HandleMission(strKey, strValue);
				}break;

				case EKeyType.UPGRADE:
				{
					HandleUpgrade(strKey, strValue);
				}break;

				case EKeyType.HI_SCORE:
				{
					HandleHisScore(strKey, strValue);
				}break;

				case EKeyType.CARD:
				{
					HandleCard(strKey, strValue);
				}break;
			}
		}
		else
		{
			Debug.LogWarning("iCloud -> NIEZNANY KLUCZ: " + strKey + " -> TRZEBA SPRAWDZIC !! ");
		}
	}
	
	/// <summary>
	/// Keeps the larger value. For example, cloud 7 over local 5 writes 7 and returns true, while
	/// cloud 3 over local 5 writes nothing and returns false. A missing local value counts as 0.
	/// </summary>
	protected bool HandleInt(string strKey, string strValue)
	{
		int nValFromCloud = PlayerPrefsWrapper.ParseInt(strValue, 0);
		int nValFromLocal = PlayerPrefsWrapper.GetInt(strKey, 0);
		
		if(nValFromCloud > nValFromLocal)
		{
			PlayerPrefsWrapper.SetInt(strKey,  nValFromCloud);
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Same larger-wins rule as HandleInt, but it reads and writes through the secure int store.
	/// </summary>
	protected bool HandleIntSecure(string strKey, string strValue)
	{
		int nValFromCloud = PlayerPrefsWrapper.ParseInt(strValue, 0);
		int nValFromLocal = PlayerPrefsWrapper.GetIntSecure(strKey, 0);
		
		if(nValFromCloud > nValFromLocal)
		{
			PlayerPrefsWrapper.SetIntSecure(strKey,  nValFromCloud);
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Larger-wins merge for plain floats, with 0 as the default on both sides.
	/// </summary>
	protected bool HandleFloat(string strKey, string strValue)
	{
		float fValFromCloud = PlayerPrefsWrapper.ParseFloat(strValue, 0.0f);
		float fValFromLocal = PlayerPrefsWrapper.GetFloat(strKey, 0.0f);
		
		if(fValFromCloud > fValFromLocal)
		{
			PlayerPrefsWrapper.SetFloat(strKey,  fValFromCloud);
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Larger-wins merge for floats kept in the secure store.
	/// </summary>
	protected bool HandleFloatSecure(string strKey, string strValue)
	{
		float fValFromCloud = PlayerPrefsWrapper.ParseFloat(strValue, 0.0f);
		float fValFromLocal = PlayerPrefsWrapper.GetFloatSecure(strKey, 0.0f);
		
		if(fValFromCloud > fValFromLocal)
		{
			PlayerPrefsWrapper.SetFloatSecure(strKey,  fValFromCloud);
			
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Same larger-wins rule as HandleInt; it is virtual so a subclass can change how stage status
	/// merges.
	/// </summary>
	protected virtual bool HandleStage(string strKey, string strValue)
	{
		int nValFromCloud = PlayerPrefsWrapper.ParseInt(strValue, 0);
		int nValFromLocal = PlayerPrefsWrapper.GetInt(strKey, 0);
		
		if(nValFromCloud > nValFromLocal)
		{
			PlayerPrefsWrapper.SetInt(strKey,  nValFromCloud);

			
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Both the key and the value arrive encrypted. The key is decrypted to the local save name,
	/// and the value is decrypted before parsing; then the higher score is kept.
	/// </summary>
	protected virtual void HandleHisScore(string strKey, string strValue)
	{
		string strKeyName = PlayerPrefsWrapper.Decrypt(strKey);
	
		int nValFromCloud = PlayerPrefsWrapper.ParseInt(PlayerPrefsWrapper.Decrypt(strValue), 0);
		int nValFromLocal = PlayerPrefsWrapper.GetIntSecure(strKeyName, 0);
		
		if(nValFromCloud > nValFromLocal)
		{
			PlayerPrefsWrapper.SetIntSecure(strKeyName, nValFromCloud);
		}
	}

	/// <summary>
	/// The cloud value wins when the local value is 0 and the cloud value is positive, or whenever
	/// the cloud value is exactly 1. For example, local 0 and cloud 3 writes 3; local 2 and cloud 1
	/// writes 1; local 2 and cloud 3 keeps 2.
	/// </summary>
	protected virtual bool HandleMission(string strKey, string strValue)
	{
		int nValFromCloud = PlayerPrefsWrapper.ParseInt(strValue, 0);
		int nValFromLocal = PlayerPrefsWrapper.GetInt(strKey, 0);
		
		if((nValFromCloud > 0 && nValFromLocal == 0) ||
		   nValFromCloud == 1)
		{
			PlayerPrefsWrapper.SetInt(strKey, nValFromCloud);
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Both levels are clamped to the range -1 to 10, with -1 as the default. For example, cloud 15
	/// becomes 10 and beats local 4, so 10 is written through the SaveGame property that matches
	/// the decrypted name.
	/// </summary>
	protected virtual bool HandleUpgrade(string strKey, string strValue)
	{
		string strKeyName = PlayerPrefsWrapper.Decrypt(strKey);
	
		int nValFromCloud = Mathf.Clamp(PlayerPrefsWrapper.ParseInt(PlayerPrefsWrapper.Decrypt(strValue), -1), -1, 10);
		int nValFromLocal = Mathf.Clamp(PlayerPrefsWrapper.GetIntSecure(strKeyName, -1), -1, 10);
	
		if(nValFromCloud > nValFromLocal)
		{
			switch(strKeyName)
			{
				case "UShield":
					SaveGame.UpgradeLevelShield = nValFromCloud;
				break;
				
				case "USingle":
					SaveGame.UpgradeLevelSingleShot = nValFromCloud;
				break;
				
				case "UDouble":
					SaveGame.UpgradeLevelDoubleShot = nValFromCloud;
				break;
				
				case "UMissile":
					SaveGame.UpgradeLevelMissile = nValFromCloud;
				break;
				
				case "ULaser":
					SaveGame.UpgradeLevelLaser = nValFromCloud;
				break;
				
				case "UEShield":
					SaveGame.UpgradeLevelEnergyShield = nValFromCloud;
				break;
				
				case "UMagnet":
					SaveGame.UpgradeLevelMagnet = nValFromCloud;
				break;
				
				case "UMBomb":
					SaveGame.UpgradeLevelMegaBomb = nValFromCloud;
				break;
			}

			return true;
		}
		
		return false;
	}

	/// <summary>
	/// The card key and value are decrypted like an upgrade. EventCardFromCloud fires only when the
	/// stored count actually rises.
	/// </summary>
	protected void HandleCard(string strKey, string strValue)
	{
		string strKeyName = PlayerPrefsWrapper.Decrypt(strKey);
		
		int nValFromCloud = PlayerPrefsWrapper.ParseInt(PlayerPrefsWrapper.Decrypt(strValue), 0);
		int nValFromLocal = PlayerPrefsWrapper.GetIntSecure(strKeyName, 0);

		if(nValFromCloud > nValFromLocal)
		{
			PlayerPrefsWrapper.SetIntSecure(strKeyName, nValFromCloud);

			if(EventCardFromCloud != null)
			{
				EventCardFromCloud(PlayerPrefsWrapper.Decrypt(strKey));
			}
		}
	}
	
	/// <summary>
	/// Runs only while the cloud is both enabled and available. Every registered key is staged in
	/// the wrapper first, and a single Save then sends the whole batch.
	/// </summary>
	public void SendDataToCloud()
	{
		if(IDCloudWrapper.CloudEnabled && IDCloudWrapper.CloudAvailable)
		{
			foreach(KeyValuePair<string, EKeyType > kvp in m_vKeys)
			{
				switch(kvp.Value)
				{
					case EKeyType.INT:
					{
						SendInt(kvp.Key);
					}break;
					
					case EKeyType.FLOAT:
					{
						SendFloat(kvp.Key);
					}break;

					case EKeyType.STAGE:
					{
						SendStage(kvp.Key);
					}break;

					case EKeyType.MISSION:
					{
						SendMission(kvp.Key);
					}break;

					case EKeyType.UPGRADE:
					{
						SendUpgrade(kvp.Key);
					}break;

					case EKeyType.HI_SCORE:
					{
						SendHiScore(kvp.Key);
					}break;

					case EKeyType.CARD:
					{
						SendCard(kvp.Key);
					}break;
				}
			}
		
			IDCloudWrapper.Save();
		}
	}
	
	/// <summary>
	/// Reads PlayerPrefs directly and skips absent keys, so unset values are never uploaded as 0.
	/// </summary>
	protected void SendInt(string strKey)
	{
		if(PlayerPrefs.HasKey(strKey))
		{
			int nVal = PlayerPrefs.GetInt(strKey, 0);

			IDCloudWrapper.SetIntForCloud(strKey, nVal);
		}
	}
	
	/// <summary>
	/// Secure-store counterpart of SendInt; it also skips keys that are absent.
	/// </summary>
	protected void SendIntSecure(string strKey)
	{
		if(PlayerPrefsWrapper.HasKeySecure(strKey))
		{
			int nVal = PlayerPrefsWrapper.GetIntSecure(strKey, 0);
		
			IDCloudWrapper.SetIntForCloud(strKey, nVal);
		}
	}
	
	protected void SendFloat(string strKey)
	{
		if(PlayerPrefs.HasKey(strKey))
		{
			float fVal = PlayerPrefs.GetFloat(strKey, 0.0f);
		
			IDCloudWrapper.SetFloatForCloud(strKey, fVal);
		}
	}
	
	protected void SendFloatSecure(string strKey)
	{
		if(PlayerPrefsWrapper.HasKeySecure(strKey))
		{
			float fVal = PlayerPrefsWrapper.GetFloatSecure(strKey, 0.0f);
		
			IDCloudWrapper.SetFloatForCloud(strKey, fVal);
		}
	}

	/// <summary>
	/// Stage status is a plain int, so it goes out the same way as an INT key.
	/// </summary>
	protected void SendStage(string strKey)
	{
		SendInt(strKey);
	}

	/// <summary>
	/// Mission values are plain ints, sent through SendInt.
	/// </summary>
	protected void SendMission(string strKey)
	{
		SendInt(strKey);
	}

	/// <summary>
	/// Reads the level under the decrypted name and uploads it as an encrypted string, which is the
	/// form HandleUpgrade decrypts on the way back.
	/// </summary>
	protected void SendUpgrade(string strKey)
	{
		if(PlayerPrefsWrapper.HasKey(strKey))
		{
			string strKeyName = PlayerPrefsWrapper.Decrypt(strKey);
			
			int nVal = PlayerPrefsWrapper.GetIntSecure(strKeyName, 0);
			
			string strVal = nVal.ToString();
			
			IDCloudWrapper.SetStringForCloud(strKey, PlayerPrefsWrapper.Encrypt(strVal));
		}
	}

	/// <summary>
	/// Works like SendUpgrade, except that a missing score reads as -1.
	/// </summary>
	protected void SendHiScore(string strKey)
	{
		if(PlayerPrefsWrapper.HasKey(strKey))
		{
			string strKeyName = PlayerPrefsWrapper.Decrypt(strKey);
			
			int nVal = PlayerPrefsWrapper.GetIntSecure(strKeyName, -1);
			
			string strVal = nVal.ToString();
			
			IDCloudWrapper.SetStringForCloud(strKey, PlayerPrefsWrapper.Encrypt(strVal));
		}
	}

	/// <summary>
	/// Works like SendUpgrade, for card counts.
	/// </summary>
	protected void SendCard(string strKey)
	{
		if(PlayerPrefsWrapper.HasKey(strKey))
		{
			string strKeyName = PlayerPrefsWrapper.Decrypt(strKey);
			
			int nVal = PlayerPrefsWrapper.GetIntSecure(strKeyName, 0);
			
			string strVal = nVal.ToString();
			
			IDCloudWrapper.SetStringForCloud(strKey, PlayerPrefsWrapper.Encrypt(strVal));
		}
	}

	/// <summary>
	/// Removes the key from the staged upload; only the key argument is used.
	/// </summary>
	protected void DeleteInt(string strKey, int nValue)
	{
		IDCloudWrapper.RemoveKeyForCloud(strKey);
	}
	
	protected void DeleteFloat(string strKey, float fValue)
	{
		IDCloudWrapper.RemoveKeyForCloud(strKey);
	}

	/// <summary>
	/// The null check is needed because raising an event that has no subscribers would throw
	/// NullReferenceException.
	/// </summary>
	protected void FireEventCloudEnabled()
	{
		if(EventCloudEnabled != null)
		{
			EventCloudEnabled();
		}
	}

	/// <summary>
	/// Because of the Conditional attribute, calls to Log are compiled out unless
	/// DEBUG_CLOUD_ENABLED is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG_CLOUD_ENABLED")]
	protected void Log(string strLog)
	{
		Debug.Log(strLog);
	}
}
