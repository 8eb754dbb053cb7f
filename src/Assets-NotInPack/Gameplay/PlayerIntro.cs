/*
 * Player ship for the intro sequence, using fixed upgrade levels instead of saved ones. The
 * intro's fly-in event builds a 3000-point shield and a magnet, then enables updates. Gamepad
 * button events from the assigned pad switch the primary weapons on and off. On start it assigns a
 * gamepad if none is set and calls _DelayedFlyingStart after 0.5 s. On game over it marks the
 * intro as played and resets the selected ship.
 */
using UnityEngine;

public class PlayerIntro : Player {

	/// <summary>
	/// Levels are in upgrade units; a level of zero or less (MegaBomb defaults to 0, Missile to -1)
	/// leaves that weapon inactive in InitWeaponsAndShield.
	/// </summary>
	private int m_nIntroUpgradeLevelMegaBomb;
	private int m_nIntroUpgradeLevelSingleShotFrequency = 7;
	private int m_nIntroUpgradeLevelDoubleShotFrequency = 8;
	private int m_nIntroUpgradeLevelMissileShotFrequency = -1;
	private int m_nIntroUpgradeLevelMagnet = 5;
	
	protected override void Awake()
	{
		base.Awake();
		// EvStartGame treats a negative index as unassigned and forces a gamepad.
		ControllerIdx = -1;
		GameInput.EventGamePadButtonPressed += EvGamePadButtonPressed;
		GameInput.EventGamePadButtonReleased += EvGamePadButtonReleased;
		Intro.EventIntroFlyInto += EvIntroFlyInto;
		m_vFlyingIntoOffset.z = 0;
		GameInput.LockDefaultGamePad(false);
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		GameInput.EventGamePadButtonPressed -= EvGamePadButtonPressed;
		GameInput.EventGamePadButtonReleased -= EvGamePadButtonReleased;
		Intro.EventIntroFlyInto -= EvIntroFlyInto;
	}
	
	protected override void InitShipEquipment()
	{
		m_fCurrentMaxShield = m_fCurrentShield = 3000f;
		// Create new magnet
		if (_MagnetPrefab)
		{
			if (m_COMagnet)
				Destroy(m_COMagnet.gameObject); // destroy mag
			m_COMagnet = (Instantiate(_MagnetPrefab) as GameObject).GetComponent<ShipEquipment_Magnet>();
			m_COMagnet.transform.parent = m_COTransform;
			m_COMagnet.transform.localPosition = Vector3.zero;			
			m_COMagnet.SetUpgradeLvl(m_nIntroUpgradeLevelMagnet);
			m_COMagnet.Activate();
		}
	}
	
	protected override void InitWeaponsAndShield()
	{
		m_fCurrentSpeed = _BaseSpeed * TSingleton<GlobalGameData>.singleton._MinMaxSpeedMultipier.y;
		
		// Activate available weapons and set levels
		weapons_dictionary[eWeaponType.Missile].gameObject.SetActive(m_nIntroUpgradeLevelMissileShotFrequency > 0);
		weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(m_nIntroUpgradeLevelSingleShotFrequency > 0);
		weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(m_nIntroUpgradeLevelDoubleShotFrequency > 0);
		weapons_dictionary[eWeaponType.MegaBomb].gameObject.SetActive(m_nIntroUpgradeLevelMegaBomb > 0);
		// Power is the level as a fraction of _MaxUpgradeVal; e.g. level 7 with a max of 10 gives
		// 0.7.
		weapons_dictionary[eWeaponType.SingleShot].setPower((float)m_nIntroUpgradeLevelSingleShotFrequency / TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
		weapons_dictionary[eWeaponType.DoubleShot].setPower((float)m_nIntroUpgradeLevelDoubleShotFrequency / TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
		weapons_dictionary[eWeaponType.Missile].setPower((float)m_nIntroUpgradeLevelMissileShotFrequency / TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
		
		// max fire rates
		weapons_dictionary[eWeaponType.SingleShot].FireRateUpgradeLevel = 10;
		weapons_dictionary[eWeaponType.DoubleShot].FireRateUpgradeLevel = 10;
	}	
	
	private void EvIntroFlyInto()
	{
		_EnergyShieldPrefab = null; // disable shield animation

		// Setup equipement for player
		InitShipEquipment(); // Setup shield and magnet
		enabled = true; // start update
		current_velocity = Vector3.zero;
	}	
	
	protected override void EvStartGame()
	{
		// Weapons start off; the A and R2 button handlers turn them on.
		EnablePrimaryWeapons(false);
		if (ControllerIdx < 0)
		{
			// Forces pad 2 when more than one gamepad is connected, else pad 1.
			GameInput.ForceGamepad(GameInput.GamePadsNum > 1 ? 2 : 1);
		}
		RegisterInput();
		GameInput.IsActive = true;
		Invoke("_DelayedFlyingStart", 0.5f);
	}
	
	protected override void EvInputVectorChanged(float fHorizontal, float fVertical, bool bMoved, int nGamePadId)
	{
		base.EvInputVectorChanged(fHorizontal, fVertical, bMoved, nGamePadId);
	}
	
	private void EvGamePadButtonPressed(GamePad.EGamePadButton eButton, int nGamePadId)
	{
		// Manual fire only: presses from other pads, or any press while autofire is on, are
		// ignored.
		if ((nGamePadId == ControllerIdx) && !IsAutofire)
		{
			if (eButton == GamePad.EGamePadButton.ButtonA ||
				eButton == GamePad.EGamePadButton.ButtonR2)
			{
			    EnablePrimaryWeapons(true);
			}
		}
	}
	
	private void EvGamePadButtonReleased(GamePad.EGamePadButton eButton, int nGamePadId)
	{
		if ((nGamePadId == ControllerIdx) && !IsAutofire)
		{
			if (eButton == GamePad.EGamePadButton.ButtonA ||
				eButton == GamePad.EGamePadButton.ButtonR2)
			{   
				// A and R2 both fire, so weapons stop only once neither is held; e.g. releasing A
				// while R2 is down keeps firing.
				if (!GameInput.GetGamePadKey(GamePad.EGamePadButton.ButtonA, nGamePadId) && 
				    !GameInput.GetGamePadKey(GamePad.EGamePadButton.ButtonR2, nGamePadId))
				{
					EnablePrimaryWeapons(false);
				}
			}
		}
	}
	
	protected override void EvGameOver()
	{
		// The button handlers are removed first, so no later press can turn the weapons back on
		// after they are switched off below.
		GameInput.EventGamePadButtonPressed -= EvGamePadButtonPressed;
		GameInput.EventGamePadButtonReleased -= EvGamePadButtonReleased;
		EnablePrimaryWeapons(false);
		SaveGame.IsIntroPlayed = true; // valid now
		GameSettings.SelectedShip = 0;
		CleanupCollectedUpgrades();
		base.EvGameOver();
	}
}
