/*
 * Runs timed production counters for eight ship upgrades and persists them across sessions and app
 * pauses. Each upgrade has an UpgradeData that accumulates real elapsed time and fires its
 * completion callback when that time reaches the production time. The manager routes each
 * completion to a per-upgrade handler, which raises the saved upgrade level and then a static
 * event. Start restores saved counters before the first Update, so production that finished while
 * the app was closed completes immediately. Pausing updates and then saves every counter; resuming
 * loads them and then updates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeManager : TSingleton<UpgradeManager>
{
    /// <summary>
    /// Production-time settings per upgrade, handed to each UpgradeData in Awake and kept there as
    /// m_coProductionTime.
    /// </summary>
    public ShipEqipmentTime _ShieldProduction;
    public ShipEqipmentTime _SingleShotProduction;
    public ShipEqipmentTime _DoubleShotProduction;
    public ShipEqipmentTime _MagnetProduction;
    public ShipEqipmentTime _MissileProduction;
    public ShipEqipmentTime _LaserProduction;
    public ShipEqipmentTime _EnergyShieldProduction;
    public ShipEqipmentTime _MegaBombProduction;

    /// <summary>
    /// Upper bounds for the level clamp in the completion handlers below; a level already at its
    /// maximum stays there.
    /// </summary>
    public static int _MaxUpgradeShieldLvl = 10;
    public static int _MaxUpgradeSingleShotLvl = 10;
    public static int _MaxUpgradeDoubleShotLvl = 10;
    public static int _MaxUpgradeMagnetLvl = 10;
    public static int _MaxUpgradeMissileLvl = 10;
    public static int _MaxUpgradeLaserLvl = 10;
    public static int _MaxUpgradeEnergyShieldLvl = 10;
    public static int _MaxUpgradeMegaBombLvl = 10;

    private UpgradeData m_Shield;
    private UpgradeData m_SingleShot;
    private UpgradeData m_DoubleShot;
    private UpgradeData m_Magnet;
    private UpgradeData m_Missile;
    private UpgradeData m_Laser;
    private UpgradeData m_EnergyShield;
    private UpgradeData m_MegaBomb;

    /// <summary>
    /// Keyed by the same names given to each UpgradeData; the key is also the prefix of every
    /// PlayerPrefs entry that SaveCounter and LoadCounter use, for example "ShieldCounterEnabled".
    /// </summary>
    private Dictionary<string, UpgradeData> m_vAllUpgrades = new Dictionary<string, UpgradeData>();

    /// <summary>
    /// Static events raised after the matching saved upgrade level has been raised, so listeners
    /// read the new level.
    /// </summary>
    public static event Action EventShieldCompleted;
    public static event Action EventSingleShotCompleted;
    public static event Action EventDoubleShotCompleted;
    public static event Action EventMagnetCompleted;
    public static event Action EventMissileCompleted;
    public static event Action EventLaserCompleted;
    public static event Action EventEnergyShieldCompleted;
    public static event Action EventMegaBombCompleted;

    /// <summary>
    /// Toggles Unity's per-frame Update on this component. Update runs before the flag changes, so
    /// elapsed time and any completion are handled while the old state still holds.
    /// </summary>
    public bool EnableCounter
    {
        get { return this.enabled; }
        set
        {
            if (this.enabled != value)
            {
                Update();
                this.enabled = value;
            }
        }
    }

    public float GetProductionTimeLeft01(string strUpgradeName)
    {
        return 0.0f;
    }

    public float GetProductionTimeLeft(string strUpgradeName)
    {
        return 0.0f;
    }

    public int GetCostUpgradeNow(string strUpgradeName)
    {
        return 0;
    }

    public string GetTextProductionTimeLeft(string strUpgradeName)
    {
        return string.Empty;
    }

    /// <summary>
    /// Every name-based lookup returns false, or does nothing, for a name that is not one of the
    /// eight keys.
    /// </summary>
    public bool IsUpgradeCounterEnabled(string strUpgradeName)
    {
        if (m_vAllUpgrades.ContainsKey(strUpgradeName))
        {
            return m_vAllUpgrades[strUpgradeName].m_bCounterEnabled;
        }
        return false;
    }

    public bool IsUpgradeCompleted(string strUpgradeName)
    {
        if (m_vAllUpgrades.ContainsKey(strUpgradeName))
        {
            return m_vAllUpgrades[strUpgradeName].m_bCounterCompleted;
        }
        return false;
    }

    public void SetUpgradeCompleted(string strUpgradeName, bool bCompleted)
    {
        if (m_vAllUpgrades.ContainsKey(strUpgradeName))
        {
            m_vAllUpgrades[strUpgradeName].m_bCounterCompleted = bCompleted;
        }
    }

    public void SpeedUpProduction(string strUpgradeName)
    {
        if (m_vAllUpgrades.ContainsKey(strUpgradeName))
        {
            m_vAllUpgrades[strUpgradeName].SpeedUpProduction();
        }
    }

    #region MonoBehaviour

    /// <summary>
    /// Only the instance that holds the singleton builds the upgrade table and subscribes to
    /// events; any other instance leaves its table empty, so its lookups find nothing.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (TSingleton<UpgradeManager>.singleton == this)
        {
            m_Shield = new UpgradeData(_ShieldProduction, "Shield", EvCounterCompleted);
            m_SingleShot = new UpgradeData(_SingleShotProduction, "SingleShot", EvCounterCompleted);
            m_DoubleShot = new UpgradeData(_DoubleShotProduction, "DoubleShot", EvCounterCompleted);
            m_Magnet = new UpgradeData(_MagnetProduction, "Magnet", EvCounterCompleted);
            m_Missile = new UpgradeData(_MissileProduction, "Missile", EvCounterCompleted);
            m_Laser = new UpgradeData(_LaserProduction, "Laser", EvCounterCompleted);
            m_EnergyShield = new UpgradeData(_EnergyShieldProduction, "EnergyShield", EvCounterCompleted);
            m_MegaBomb = new UpgradeData(_MegaBombProduction, "MegaBomb", EvCounterCompleted);

            m_vAllUpgrades.Add("Shield", m_Shield);
            m_vAllUpgrades.Add("SingleShot", m_SingleShot);
            m_vAllUpgrades.Add("DoubleShot", m_DoubleShot);
            m_vAllUpgrades.Add("Magnet", m_Magnet);
            m_vAllUpgrades.Add("Missile", m_Missile);
            m_vAllUpgrades.Add("Laser", m_Laser);
            m_vAllUpgrades.Add("EnergyShield", m_EnergyShield);
            m_vAllUpgrades.Add("MegaBomb", m_MegaBomb);

            DialogPauseMenu.EventQuitStage += EvQuitStage;
            DialogPauseMenu.EventRestartStage += EvRestartStage;
            LevelLoadingScreen.EventStartNewGame += EnStartStage;
            DialogUpgradeShop.EventBtnClosePressed += EvDialogUpgradeBtnClosePressed;
            CardUpgradeSpeedUp.EventCollected += EvCollectedCardSpeedUpUpgrade;

            SaveGame.Init();
        }
    }

    /// <summary>
    /// Order matters: speed-up values are reset first, LoadAll then restores saved counters and
    /// adds the time that passed while the app was closed, and Update then fires any completions
    /// that are now due.
    /// </summary>
    private void Start()
    {
        InitSpeedUpCards();
        LoadAll();
        Update();
    }

    /// <summary>
    /// Unsubscribes only on the singleton, matching the subscriptions that Awake made.
    /// </summary>
    protected override void OnDestroy()
    {
        if (TSingleton<UpgradeManager>.singleton == this)
        {
            DialogPauseMenu.EventQuitStage -= EvQuitStage;
            DialogPauseMenu.EventRestartStage -= EvRestartStage;
            LevelLoadingScreen.EventStartNewGame -= EnStartStage;
            DialogUpgradeShop.EventBtnClosePressed -= EvDialogUpgradeBtnClosePressed;
            CardUpgradeSpeedUp.EventCollected -= EvCollectedCardSpeedUpUpgrade;
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Pausing runs Update before SaveAll so that completions are fired and the saved time is
    /// current. Resuming runs LoadAll first, which adds the wall-clock time since the saved exit
    /// stamp and resets the real-time baseline, and Update afterwards.
    /// </summary>
    private void OnApplicationPause(bool bPause)
    {
        if (bPause)
        {
            Update();
            SaveAll();
        }
        else
        {
            LoadAll();
            Update();
        }
    }

    /// <summary>
    /// Quitting takes the pause path, so counters are updated and saved once more.
    /// </summary>
    private void OnApplicationQuit()
    {
        OnApplicationPause(true);
    }

    /// <summary>
    /// An upgrade whose counter completes in this pass has already raised its completion event, and
    /// it is saved right away so the cleared enabled flag persists.
    /// </summary>
    private void Update()
    {
        Dictionary<string, UpgradeData>.Enumerator i = m_vAllUpgrades.GetEnumerator();
        while (i.MoveNext())
        {
            if (i.Current.Value.Update() == true)
            {
                i.Current.Value.SaveCounter(i.Current.Key);
            }
        }
    }

    /// <summary>
    /// Maps the name given to UpgradeData back to its handler; a name not listed does nothing.
    /// </summary>
    private void EvCounterCompleted(string strUpgradeName)
    {
        switch (strUpgradeName)
        {
            case "Shield":
                EvShieldCompleted();
                break;
            case "SingleShot":
                EvSingleShotCompleted();
                break;
            case "DoubleShot":
                EvDoubleShotCompleted();
                break;
            case "Magnet":
                EvMagnetCompleted();
                break;
            case "Missile":
                EvMissileCompleted();
                break;
            case "Laser":
                EvLaserCompleted();
                break;
            case "EnergyShield":
                EvEnergyShieldCompleted();
                break;
            case "MegaBomb":
                EvMegaBombCompleted();
                break;
        }
    }


    #endregion

    #region Upgrades Completed

    public void EvShieldCompleted()
    {
        // Adds one level, clamped to [-1, max]. For example, level 10 with a maximum of 10 stays
        // 10, and the event is still raised.
        SaveGame.UpgradeLevelShield = Mathf.Clamp(SaveGame.UpgradeLevelShield + 1, -1, _MaxUpgradeShieldLvl);

        if (SaveGame.UpgradeLevelShield > 0)
        {
            // Sets a flag that EvDialogUpgradeBtnClosePressed clears when the upgrade shop is
            // closed.
            PlayerPrefsWrapper.SetInt("QuadShieldJC", 1);
        }

        if (EventShieldCompleted != null)
            EventShieldCompleted();
    }
    public void EvSingleShotCompleted()
    {
        SaveGame.UpgradeLevelSingleShot = Mathf.Clamp(SaveGame.UpgradeLevelSingleShot + 1, -1, _MaxUpgradeShieldLvl);

        if (SaveGame.UpgradeLevelSingleShot > 0)
        {
            PlayerPrefsWrapper.SetInt("QuadSingleShotJC", 1);
        }

        if (EventSingleShotCompleted != null)
            EventSingleShotCompleted();
    }
    public void EvDoubleShotCompleted()
    {
        SaveGame.UpgradeLevelDoubleShot = Mathf.Clamp(SaveGame.UpgradeLevelDoubleShot + 1, -1, _MaxUpgradeDoubleShotLvl);

        if (SaveGame.UpgradeLevelDoubleShot > 0)
        {
            PlayerPrefsWrapper.SetInt("QuadDoubleShotJC", 1);
        }

        if (EventDoubleShotCompleted != null)
            EventDoubleShotCompleted();
    }
    public void EvMagnetCompleted()
    {
        SaveGame.UpgradeLevelMagnet = Mathf.Clamp(SaveGame.UpgradeLevelMagnet + 1, -1, _MaxUpgradeMagnetLvl);

        if (SaveGame.UpgradeLevelMagnet > 0)
        {
            PlayerPrefsWrapper.SetInt("QuadMagnetJC", 1);
        }

        if (EventMagnetCompleted != null)
            EventMagnetCompleted();
    }
    public void EvMissileCompleted()
    {
        SaveGame.UpgradeLevelMissile = Mathf.Clamp(SaveGame.UpgradeLevelMissile + 1, -1, _MaxUpgradeMissileLvl);

        if (SaveGame.UpgradeLevelMissile > 0)
        {
            PlayerPrefsWrapper.SetInt("QuadMissileJC", 1);
        }

        if (EventMissileCompleted != null)
            EventMissileCompleted();
    }
    public void EvLaserCompleted()
    {
        SaveGame.UpgradeLevelLaser = Mathf.Clamp(SaveGame.UpgradeLevelLaser + 1, -1, _MaxUpgradeLaserLvl);

        if (SaveGame.UpgradeLevelLaser > 0)
        {
            PlayerPrefsWrapper.SetInt("QuadLaserJC", 1);
        }

        if (EventLaserCompleted != null)
            EventLaserCompleted();
    }
    public void EvEnergyShieldCompleted()
    {
        SaveGame.UpgradeLevelEnergyShield = Mathf.Clamp(SaveGame.UpgradeLevelEnergyShield + 1, -1, _MaxUpgradeEnergyShieldLvl);

        if (SaveGame.UpgradeLevelEnergyShield > 0)
        {
            PlayerPrefsWrapper.SetInt("QuadEnergyShieldJC", 1);
        }

        if (EventEnergyShieldCompleted != null)
            EventEnergyShieldCompleted();
    }
    public void EvMegaBombCompleted()
    {
        SaveGame.UpgradeLevelMegaBomb = Mathf.Clamp(SaveGame.UpgradeLevelMegaBomb + 1, -1, _MaxUpgradeMegaBombLvl);

        if (SaveGame.UpgradeLevelMegaBomb > 0)
        {
            PlayerPrefsWrapper.SetInt("QuadMegaBombJC", 1);
        }

        if (EventMegaBombCompleted != null)
            EventMegaBombCompleted();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Starting production saves every counter at once, so the new enabled state survives a crash
    /// or kill before the next pause.
    /// </summary>
    public void StartUpgrade(string strName, int nLevelUpgrade, int nMaxLevelUpgrade)
    {
        if (m_vAllUpgrades.ContainsKey(strName))
        {
            m_vAllUpgrades[strName].StartProduction(nLevelUpgrade, nMaxLevelUpgrade);
            SaveAll();
        }
    }

    /// <summary>
    /// Unlike StartUpgrade, this does not save; the stopped state is written at the next SaveAll.
    /// </summary>
    public void StopUpgrade(string strName)
    {
        if (m_vAllUpgrades.ContainsKey(strName))
        {
            m_vAllUpgrades[strName].StopProduction();
        }
    }

    /// <summary>
    /// Stops every counter without saving or changing the completed flags.
    /// </summary>
    public void Reset()
    {
        Dictionary<string, UpgradeData>.Enumerator i = m_vAllUpgrades.GetEnumerator();
        while (i.MoveNext())
        {
            i.Current.Value.StopProduction();
        }
    }

    void SaveAll()
    {
        Dictionary<string, UpgradeData>.Enumerator i = m_vAllUpgrades.GetEnumerator();
        while (i.MoveNext())
        {
            i.Current.Value.SaveCounter(i.Current.Key);
        }
    }

    void LoadAll()
    {
        Dictionary<string, UpgradeData>.Enumerator i = m_vAllUpgrades.GetEnumerator();
        while (i.MoveNext())
        {
            i.Current.Value.LoadCounter(i.Current.Key);
        }
    }

    void EvRestartStage()
    {
        Update();
    }

    void EvQuitStage()
    {
        Update();
    }

    void EnStartStage()
    {
        Update();
    }

    /// <summary>
    /// Clears every flag that the completion handlers set.
    /// </summary>
    void EvDialogUpgradeBtnClosePressed()
    {
        PlayerPrefsWrapper.SetInt("QuadShieldJC", 0);
        PlayerPrefsWrapper.SetInt("QuadSingleShotJC", 0);
        PlayerPrefsWrapper.SetInt("QuadDoubleShotJC", 0);
        PlayerPrefsWrapper.SetInt("QuadMagnetJC", 0);
        PlayerPrefsWrapper.SetInt("QuadMissileJC", 0);
        PlayerPrefsWrapper.SetInt("QuadLaserJC", 0);
        PlayerPrefsWrapper.SetInt("QuadEnergyShieldJC", 0);
        PlayerPrefsWrapper.SetInt("QuadMegaBombJC", 0);
    }

    public int GetShortestProductionTime()
    {
        return 0;
    }

    /// <summary>
    /// Indexes the table directly, so a name that is not a key throws KeyNotFoundException rather
    /// than being ignored.
    /// </summary>
    public void EvCloudDataChanged(string strUpgradeName)
    {
        m_vAllUpgrades[strUpgradeName].StopProduction();
    }


    /// <summary>
    /// Sets every upgrade's speed-up value to 1.0; collecting a speed-up card runs this same reset.
    /// </summary>
    private void InitSpeedUpCards()
    {
        float fSpeedUpVal = 1.0f;

        Dictionary<string, UpgradeData>.Enumerator i = m_vAllUpgrades.GetEnumerator();
        while (i.MoveNext())
        {
            i.Current.Value.CardsUpgradeSpeedUpValue = fSpeedUpVal;
        }
    }

    private void EvCollectedCardSpeedUpUpgrade()
    {
        InitSpeedUpCards();
    }

    #endregion

    #region Data classes

    /// <summary>
    /// Counter state for one upgrade. m_fProductionTime of -1 means no production is running, and
    /// m_fTimePassed is counted in real seconds.
    /// </summary>
    private class UpgradeData
    {
        #region Fields

        public event Action<string> EventCounterCompleted;

        public bool m_bCounterEnabled;
        public bool m_bCounterCompleted;
        public float m_fTimePassed;
        public float m_fLastRecordedTime;

        public ShipEqipmentTime m_coProductionTime;
        private float m_fProductionTime;
        private float m_fProductionCost;

        private string m_strUpgradeName;

        private float m_fCardsUpgradeSpeedUpValue = 1.0f;
       
        #endregion

        #region Accessors

        public float CardsUpgradeSpeedUpValue
        {
            get { return m_fCardsUpgradeSpeedUpValue; }
            set { m_fCardsUpgradeSpeedUpValue = value; }
        }

        #endregion

        #region Methods

        public UpgradeData(ShipEqipmentTime coProductionTime, string strUpgradeName, Action<string> counterCompleted)
        {
            m_coProductionTime = coProductionTime;
            m_strUpgradeName = strUpgradeName;

            // The callback receives m_strUpgradeName, which UpgradeManager.EvCounterCompleted
            // switches on.
            if (counterCompleted != null)
                EventCounterCompleted += counterCompleted;
        }

        public bool Update()
        {
            if (m_bCounterEnabled == true)
            {
                return CheckCompleted(); ;
            }
            return false;
        }

        /// <summary>
        /// Adds the real time since the last check to m_fTimePassed, using
        /// Time.realtimeSinceStartup, which keeps counting while the game runs even if timeScale is
        /// changed. On completion the counter is disabled, marked completed and its production time
        /// set to -1 before the event fires, so later checks return false.
        /// </summary>
        public bool CheckCompleted()
        {
            if (m_bCounterEnabled == true && m_fProductionTime >= 0.0f)
            {
                m_fTimePassed += Time.realtimeSinceStartup - m_fLastRecordedTime;
                m_fLastRecordedTime = Time.realtimeSinceStartup;

                if (m_fTimePassed >= m_fProductionTime)
                {
                    m_fTimePassed = 0.0f;
                    m_bCounterEnabled = false;
                    m_bCounterCompleted = true;
                    m_fProductionTime = -1;

                    if (EventCounterCompleted != null)
                        EventCounterCompleted(m_strUpgradeName);

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Below the maximum level, the counter starts with a production time of 0, so the next
        /// CheckCompleted finds time passed &gt;= 0 and completes. At or above the maximum, no
        /// production runs. Either way the completed flag is cleared.
        /// </summary>
        public void StartProduction(int nUpgradeLvl, int nMaxUpgradeLvl)
        {
            if(nUpgradeLvl < nMaxUpgradeLvl)
            {
                m_fProductionTime = 0;
                m_fProductionCost = 0;
                m_fLastRecordedTime = Time.realtimeSinceStartup;
                m_bCounterEnabled = true;
            }
            else
            {
                m_fProductionTime = -1;
                m_fProductionCost = 0;
                m_bCounterEnabled = false;
            }    

            m_fTimePassed = 0.0f;

            m_bCounterCompleted = false;
        }

        public void StopProduction()
        {
            m_fProductionTime = -1;
            m_fProductionCost = 0;
            m_fTimePassed = 0.0f;
            m_bCounterEnabled = false;
        }

        /// <summary>
        /// Setting time passed equal to the production time makes the CheckCompleted call below
        /// complete the counter at once; a disabled counter is left alone.
        /// </summary>
        public void SpeedUpProduction()
        {
            if (m_bCounterEnabled == true)
            {
                m_fTimePassed = m_fProductionTime;
                m_fLastRecordedTime = Time.realtimeSinceStartup;
                CheckCompleted();
            }
        }

        public int GetProductionTimeLeft()
        {
            return 0;
        }

        public float GetProductionTimeLeft01()
        {
            return 0.0f;
        }

        public int GetCostUpgradeNow()
        {
            return 0;
        }

        public string GetTextProductionTimeLeft()
        {
            return string.Empty;
        }

        /// <summary>
        /// Time, production and cost values and the exit timestamp are written only while the
        /// counter runs; for a stopped counter, stale values stay stored but LoadCounter ignores
        /// them.
        /// </summary>
        public void SaveCounter(string strCounterName)
        {
            PlayerPrefsWrapper.SetIntSecure(strCounterName + "CounterEnabled", (m_bCounterEnabled == true) ? 1 : 0);
            PlayerPrefsWrapper.SetIntSecure(strCounterName + "CounterCompleted", (m_bCounterCompleted == true) ? 1 : 0);

            if (m_bCounterEnabled == true)
            {
                PlayerPrefsWrapper.SetFloatSecure(strCounterName + "CounterTime", m_fTimePassed);
                PlayerPrefsWrapper.SetFloatSecure(strCounterName + "CounterProduction", m_fProductionTime);
                PlayerPrefsWrapper.SetFloatSecure(strCounterName + "CounterCost", m_fProductionCost);

                Util.SaveTime(strCounterName + "CounterExit", System.DateTime.Now);
            }
        }

        /// <summary>
        /// For a running counter, the wall-clock seconds between the saved exit time and now are
        /// added to time passed. If that total exceeds the production time, the production time is
        /// raised to match, so the next check completes it. Example: 30 s passed, 60 s production
        /// and 45 s away gives 75 &gt;= 75, and the counter completes on the next Update.
        /// </summary>
        public void LoadCounter(string strCounterName)
        {
            m_bCounterEnabled = PlayerPrefsWrapper.GetIntSecure(strCounterName + "CounterEnabled", 0) == 1;

            m_bCounterCompleted = PlayerPrefsWrapper.GetIntSecure(strCounterName + "CounterCompleted", 0) == 1;

            if (m_bCounterEnabled == true)
            {
                m_fTimePassed = PlayerPrefsWrapper.GetFloatSecure(strCounterName + "CounterTime", 0);
                m_fProductionTime = PlayerPrefsWrapper.GetFloatSecure(strCounterName + "CounterProduction", -1);
                m_fProductionCost = PlayerPrefsWrapper.GetFloatSecure(strCounterName + "CounterCost", 0);
                m_fTimePassed += (float)Util.GetPassedTime(Util.LoadTime(strCounterName + "CounterExit"), System.DateTime.Now).TotalSeconds;

                // Resets the real-time baseline so CheckCompleted does not add the pause gap a
                // second time on top of the wall-clock gap.
                m_fLastRecordedTime = Time.realtimeSinceStartup;

                if (m_fProductionTime < m_fTimePassed)
                {
                    m_fProductionTime = m_fTimePassed;
                }
            }
        }

        /// <summary>
        /// Rounds up to whole seconds and folds hours into minutes. Example: 3725.2 becomes 3726 s,
        /// which is 1 h 2 min 6 s and shows as "62:06".
        /// </summary>
        public string FormatTime(float fSeconds)
        {
            int seconds = Mathf.CeilToInt(fSeconds);
            TimeSpan t = new TimeSpan(0, 0, seconds);

            string sRes = (t.Minutes + 60 * t.Hours).ToString("D2") + ":" + t.Seconds.ToString("D2");

            return sRes;
        }

        #endregion
    }
    #endregion
}
