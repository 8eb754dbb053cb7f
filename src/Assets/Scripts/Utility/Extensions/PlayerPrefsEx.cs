/*
 * Stores vectors and booleans in PlayerPrefs using its float and int slots.
 */
using System;
using UnityEngine;

public static class PlayerPrefsExtension
{
    public static void SetVector( string strPrefName, Vector3 vVec )
    {
        // Each component gets its own key, e.g. the name Cam writes CamX, CamY and CamZ; missing
        // keys read back as 0.
        PlayerPrefs.SetFloat( strPrefName+"X", vVec.x );
        PlayerPrefs.SetFloat( strPrefName+"Y", vVec.y );
        PlayerPrefs.SetFloat( strPrefName+"Z", vVec.z );
    }
    public static Vector3 GetVector( string strPrefName )
    {
        return new Vector3() 
        { 
            x = PlayerPrefs.GetFloat( strPrefName+"X"), 
            y = PlayerPrefs.GetFloat( strPrefName+"Y"), 
            z = PlayerPrefs.GetFloat( strPrefName+"Z")
        };
    }
    public static void SetBoolean( string strPrefName, bool bValue )
    {
        // True is saved as 1 and false as 0; reading treats any nonzero int as true and a missing
        // key as false.
        PlayerPrefs.SetInt( strPrefName, Convert.ToInt32(bValue) );
    }
    public static bool GetBoolean( string strPrefName)
    {
        return Convert.ToBoolean( PlayerPrefs.GetInt( strPrefName,0) );
    }
}
