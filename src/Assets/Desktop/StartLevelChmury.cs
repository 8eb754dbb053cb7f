/*
 * Scrolls each cloud layer toward negative z at speed times that layer's multiplier, wrapping it
 * back to start once it passes end, and plays a wind sound through a sibling SfxFade. When the
 * stage starts, wrapping stops, speed jumps to 12, the wind fades out and the object is destroyed
 * just after the fade ends. Going back to stage selection from the equip dialog fades the wind
 * quickly, and the dialog becoming visible plays the wind again.
 */
using UnityEngine;

public class StartLevelChmury : MonoBehaviour 
{
	public float speed;
	public float start;
	public float end;
	
	[System.Serializable]
	public class ChmuraLayer {
		public GameObject Chmura;
		public float speed_multiplier = 1;
	}

	public ChmuraLayer[] Warstwy;

	public float _FadeOutTargetVolume;
	public float _FadeOutTargetPitch;
	public float _FadeOutTime;

	SfxFade m_WindSfx;
	
	bool close = false;

	void Awake()
	{
		m_WindSfx = gameObject.GetComponent<SfxFade>();
        DialogEquipShip.EventBackToSelectStage += EvDialogEquipBackToSelectStage;
	}
	
	void OnEnable()
	{
		Stage.EventStartGame += EvStartGame;
		DialogEquipShip.EventDialogIsVisible += EvEquipDialogVisible;
	}
		
	void OnDisable ()
	{
		Stage.EventStartGame -= EvStartGame;
		DialogEquipShip.EventDialogIsVisible -= EvEquipDialogVisible;
        DialogEquipShip.EventBackToSelectStage -= EvDialogEquipBackToSelectStage;
	}

	void EvStartGame()
	{
		close = true;
		m_WindSfx.Fade(_FadeOutTargetVolume, _FadeOutTargetPitch, _FadeOutTime);
		speed = 12;
		Destroy(gameObject, _FadeOutTime + 0.1f);
		
		for (int i = 0; i != Warstwy.Length; i++)
		{
			// Layers with a multiplier below 1 are raised to 1, so every layer moves at least at
			// full speed while it leaves.
			Warstwy[i].speed_multiplier = Mathf.Max (Warstwy[i].speed_multiplier, 1);
		}
	}
	
	void EvEquipDialogVisible()
	{
		m_WindSfx.audio.Play ();

	}

	void Update () 
	{
		for (int i = 0; i != Warstwy.Length; i++)
		{
			Vector3 pos = Warstwy[i].Chmura.transform.transform.localPosition;
	        pos.z -= speed * Warstwy[i].speed_multiplier * Time.deltaTime; 
	        if (pos.z < end && !close)
	        {
	            pos.z = start;
	        }
			Warstwy[i].Chmura.transform.transform.localPosition = pos;
		}
	}

    void EvDialogEquipBackToSelectStage()
    {
        m_WindSfx.Fade(_FadeOutTargetVolume, _FadeOutTargetPitch, 0.25f);
    }
}
