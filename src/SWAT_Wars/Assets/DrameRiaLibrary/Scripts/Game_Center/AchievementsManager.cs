using UnityEngine;

// The game's achievements: Reset (when the player resets the progress) clears them on the game
// service as well; the progress kept on the device goes with the reset PlayerPrefs.
public class AchievementsManager : TSingleton<AchievementsManager>
{
	public void Reset()
	{
		if (TSingleton<IDGameCenterWrapper>.IsSingletonCreated)
		{
			TSingleton<IDGameCenterWrapper>.singleton.ResetAchievements();
		}
	}
}
