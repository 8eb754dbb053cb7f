/*
 * Sets up a persistent system object: it disables background running, churns about 8 MB of
 * short-lived buffers, forces a collection, and adds the friends, Steam and cloud components. On
 * resume from pause it polls reachability, resends cached network data, and raises start and end
 * events around the wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SystemManager : MonoBehaviour
{
    //-----------------------------------
    public static event Action<ScreenOrientation> EventScreenOrientationChanged;

    //-----------------------------------
    public static event Action EventStartRefreshingInternetConnection;
    public static event Action<bool> EventEndRefreshingInternetConnection;

    //-----------------------------------
    private void Awake()
	{
		Application.runInBackground = false;

		const int kPreallocateMemoryMb = 8;
		{
			const int _MB_TO_BYTES = 1048576;
			const int _BYTES_TO_KB = 1024;

			// 8 * 1048576 / 1024 = 8192 arrays of 1024 bytes, 8 MB in total.
			const int kArraysCount = kPreallocateMemoryMb * _MB_TO_BYTES / _BYTES_TO_KB;

			object[] pPreallocateArrays = new object[kArraysCount];
			for (int i = 0; i < kArraysCount; i++)
			{
				pPreallocateArrays[i] = new byte[_BYTES_TO_KB];
			}
			// Dropping the only reference lets the GC.Collect below reclaim every array.
			pPreallocateArrays = null;
			
		}
		GC.Collect();
		
		gameObject.AddComponent<FriendsManager>();
		gameObject.AddComponent<IDGameCenterWrapperSteam>();
		gameObject.AddComponent<IDCloudManager>();

		DontDestroyOnLoad(this.gameObject);
    }

	private void Start()
	{
		if (QualityManager._Selected == null)
			Application.targetFrameRate = -1;
	}
	
	//-----------------------------------
    public static bool IsInternetConnection
	{
		get { return Application.internetReachability != NetworkReachability.NotReachable; }
	}

	//-----------------------------------
	public static bool IsMinOSVersion(float fMinOSVersion)
	{
		return false;
	}

	//-----------------------------------
	private void OnApplicationPause(bool bPause)
    {
		if (!bPause)
        {
			// Stops any earlier refresh still waiting, so two polling loops never overlap.
			StopAllCoroutines();
			StartCoroutine( RefreshInternetConnection() );
        }
    }

	//-----------------------------------
	private IEnumerator RefreshInternetConnection()
	{
		if (EventStartRefreshingInternetConnection != null)
			EventStartRefreshingInternetConnection();
		
		int numRefreshing = 0;
		// At most 10 waits of 0.3 s, about 3 seconds, before giving up; it skips the loop at once
		// if already connected.
		while (!IsInternetConnection && numRefreshing < 10)
		{
			yield return new WaitForSeconds(0.3f);
			numRefreshing++;
		}
		
		NetTransporter.ResendCachedData();

		if (EventEndRefreshingInternetConnection != null)
			EventEndRefreshingInternetConnection(IsInternetConnection);
	}
}
