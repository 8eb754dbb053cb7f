using UnityEngine;

public class SystemVersion : MonoBehaviour {
	
	public float _SystemVersion = 1.11f;
	
	void Awake () {
		// previously saved system version
		float SystemVers = PlayerPrefsWrapper.GetFloat("SystemVers",_SystemVersion);
		
		// if upgrading from an older system version
		if (SystemVers < 1.11f )
		{
			// based on the current "ShowTutorial" status
			switch (PlayerPrefsWrapper.GetInt("ShowTutorial",2)) 
			{
				case 0: // no tutorials
					PlayerPrefsWrapper.SetInt("TutFirstPlay", 0);
					PlayerPrefsWrapper.SetInt("TutHangar", 0);
				break;

				case 1: // "play the hangar tutorial" only
					PlayerPrefsWrapper.SetInt("TutFirstPlay", 0);
					PlayerPrefsWrapper.SetInt("TutHangar", 1);
				break;

				case 2: // "play the first level tutorial" and "play the hangar tutorial"
					PlayerPrefsWrapper.SetInt("TutFirstPlay", 1);
					PlayerPrefsWrapper.SetInt("TutHangar", 1);
				break;

				default: // no tutorials
					PlayerPrefsWrapper.SetInt("TutFirstPlay", 0);
					PlayerPrefsWrapper.SetInt("TutHangar", 0);
				break;
			}
		}
		
		PlayerPrefsWrapper.SetFloat("SystemVers",_SystemVersion);
	}
}
