/*
 * Player mega bomb fired only by its button. Each press spends one bomb from the saved count and
 * spawns a growing wave at the player with the level's speed, damage and range. When no bombs
 * remain, it plays the empty sound instead. LateUpdate does nothing and TargetFound returns false,
 * so nothing fires automatically, and Fire only counts a shot.
 */
using UnityEngine;

public class Weapon_MegaBomb : WeaponPlayer
{
	[System.Serializable]
	public class WeaponLevel_MegaBomb : WeaponLevel
	{
		public float _Range;	//how far can bullet go
		public float _Speed;	//bullet growth speed
	}
	
    private AudioSource m_SfxEmptySlots;
    public WeaponLevel_MegaBomb[] _WeaponLevels;

    public static event System.Action<int> EventMegaBombActivated;


	private WeaponLevel_MegaBomb CurrentWeaponLevel
	{
		get { return (WeaponLevel_MegaBomb)m_CurrentWeaponLevel;}
	}

	
	protected override void Awake()
	{
		base.Awake();
        m_CurrentWeaponLevel = new WeaponLevel_MegaBomb();
        // The component's audio source serves as the empty-stock sound.
        m_SfxEmptySlots = audio;
        
        BonusMegaBomb.EventMegaBombCollected += EvMegaBombCollected;
        // The button is unhooked on game completion, on game over and on destroy.
        DialogGamePanel.EventBtnMegaBombPressed += EvBtnMegaBombPressed;
	}

    protected override void OnDestroy()
    {
        BonusMegaBomb.EventMegaBombCollected -= EvMegaBombCollected;
        DialogGamePanel.EventBtnMegaBombPressed -= EvBtnMegaBombPressed;
        base.OnDestroy();
    }

    protected override void LateUpdate()
    { }


	public override void SetLevel(int level)
	{
		// With no level entries, the level is left unchanged.
		if(_WeaponLevels.Length > 0)
		{

			m_nMaxWeaponLevel = UpgradeManager._MaxUpgradeMegaBombLvl;
			base.SetLevel(level);
			
			float t = m_nCurrentWeaponUpgradeT;
			
			WeaponLevel_MegaBomb BaseWeaponLevel = _WeaponLevels[m_nBaseWeaponLevelIdx];
			WeaponBullet BaseWeaponBullet = BaseWeaponLevel._Prefabs[m_nSelectedPrefabIdx];
			m_coBulletPrefab = BaseWeaponBullet._Prefab;
			
			WeaponLevel_MegaBomb CurrentWL = _WeaponLevels[m_nCurrentWeaponLevelIdx];
			WeaponLevel_MegaBomb NextWL = _WeaponLevels[m_nNextWeaponLevelIdx];
			// Each stat is blended between the current and next entries; for example, damage 10
			// and 20 at t 0.25 gives 12.5.
			CurrentWeaponLevel._Damage = Mathf.Lerp(CurrentWL._Damage, NextWL._Damage, t);
			CurrentWeaponLevel._Range = Mathf.Lerp(CurrentWL._Range, NextWL._Range, t);
			CurrentWeaponLevel._Speed = Mathf.Lerp(CurrentWL._Speed, NextWL._Speed, t);
		}
	}
	
	protected override int GetMaxLevel()
	{
		return _WeaponLevels.Length;
	}
	
	protected override void EvGameCompleted()
	{
		DialogGamePanel.EventBtnMegaBombPressed -= EvBtnMegaBombPressed;
		base.EvGameCompleted();
	}
	
	protected override void EvGameOver()
	{
		DialogGamePanel.EventBtnMegaBombPressed -= EvBtnMegaBombPressed;
		base.EvGameOver();
	}
	
	
	void EvMegaBombCollected(BonusMegaBomb coMegaBomb)
	{
	}
	
	void EvBtnMegaBombPressed(int nTouchID, Player player)
	{
		if(_Player == player)
		{
            if (SaveGame.CollectedNumMegaBomb > 0)
            {
                m_SfxEmptySlots.enabled = false;
                OnFire();
                GameStatistics.MegaBombsFired++;
                SaveGame.CollectedNumMegaBomb--;
                // Spawned from the prefab's game object and read back as a BulletWave, then placed
                // at the player's position.
                BulletWave coBullet = (Instantiate(m_coBulletPrefab.gameObject) as GameObject).GetComponent<BulletWave>();
                coBullet.GrowthSpeed = CurrentWeaponLevel._Speed;
                coBullet.transform.position = _Player.Position;
                coBullet.ActivateBullet();
                coBullet.Damage = CurrentWeaponLevel._Damage;
                coBullet.Range = CurrentWeaponLevel._Range;

                // Listeners receive the count after spending; for example, 3 bombs becomes 2.
                if (EventMegaBombActivated != null)
                    EventMegaBombActivated(SaveGame.CollectedNumMegaBomb);
            }
            else
            {
                // Re-enabled here after a successful press disabled it.
                m_SfxEmptySlots.enabled = true;
                m_SfxEmptySlots.Play();
            }
		}
	}
	
	public override void Fire()
	{
		// Only updates the stage's shot counter; no bullet is created.
		Stage.singleton._Stats_ShotsFired ++;
	}
	
	protected override bool TargetFound()
	{
		return false;
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void DebugUpdate()
	{
		if(Input.GetKeyDown(KeyCode.B))
		{
			// Editor-only shortcut that fills the upgrade level and the stock to their maxima,
			// then presses the button.
			SaveGame.UpgradeLevelMegaBomb = UpgradeManager._MaxUpgradeMegaBombLvl;
			SaveGame.CollectedNumMegaBomb = GlobalGameData.singleton._MaxNumCollectedMegaBomb;
            EvBtnMegaBombPressed(0, Player.singleton);
		}
	}
	
} //class Weapon_MegaBomb
