/*
 * Immediate-mode debug buttons, each making one online service call. The calls check login state,
 * report a score of 100, reset achievements, award one achievement, log the IP country, load the
 * player's small avatar onto _Avatar, and log the cloud storage quota. Results go to the log or to
 * the renderer's material.
 */
using UnityEngine;
using Steamworks;


public class SteamTest : MonoBehaviour {

    public Renderer _Avatar;

    private void OnGUI()
    {
        if (GUI.Button(new Rect(10, 10, 100, 50), "Is Logged"))
        {
            print ( "is Logged -> " + IDGameCenterWrapper.singleton.IsLoggedIn );
        }
        if (GUI.Button(new Rect(10, 70, 100, 50), "Report Score"))
        {
            IDGameCenterWrapper.singleton.ReportScore(100, "GlobalHS", false);
        }
        if (GUI.Button(new Rect(10, 130, 100, 50), "Clear Ach"))
        {
            IDGameCenterWrapper.singleton.ResetAchievements();
        }
        if (GUI.Button(new Rect(10, 190, 100, 50), "Award Ach"))
        {
            IDGameCenterWrapper.singleton.ReportAchievement("SFA_00");
        }
        if (GUI.Button(new Rect(10, 250, 100, 50), "Country"))
        {
            Debug.Log("Country = " + SteamUtils.GetIPCountry ());
        }
        if (GUI.Button(new Rect(110, 10, 100, 50), "Avatar"))
        {
            // The buffer assumes a 32 by 32 avatar at 4 bytes per RGBA pixel, which is 4096 bytes
            // and exactly the size the RGBA32 texture below expects.
            int size = 32 * 32 * 4;
            byte[] data = new byte[size];
            if (SteamUtils.GetImageRGBA(SteamFriends.GetSmallFriendAvatar(SteamUser.GetSteamID()), data, size))
            {
                Texture2D av = new Texture2D(32, 32, TextureFormat.RGBA32, false);
                av.LoadRawTextureData(data);
                av.Apply();
                _Avatar.material.mainTexture = av;   
            }
        }
        if (GUI.Button(new Rect(110, 70, 100, 50), "Cloud"))
        {
            int avail=0, total=0;
            bool r = SteamRemoteStorage.GetQuota(out total, out avail);
            // Logs the total quota first, then the available amount.
            Debug.Log ( "Quota = " + total + " -> " + avail );;
        }
    }


}
