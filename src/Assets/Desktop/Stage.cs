/*
 * Runs one stage of play as a singleton: it listens to static events from dialogs, players, bosses
 * and bonuses, and moves its state from waiting to playing and then to completed, game over or
 * quit, announcing each step through its own static delegates. Score is kept with a multiplier
 * chain: multiplier points stay pending until UsePornoPoints banks them, which raises the level
 * that scales AddPoints. When play starts, the stage counts what it holds (units, stars, humans)
 * and then adds up what the player destroys and collects, so the totals and the collected counts
 * can be compared.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Stage : TSingleton<Stage>
{
	public enum eStageState
	{
		WaitingForStart,
		Game,
		DelayedGameCompleted,
		GameCompleted,
		GameOver,
		Quit
	}

	// Plain delegates, not events: StageIntro raises some of them itself.
	public static Action EventStartGame;
	public static Action EventGameOver;
	public static Action EventGameCompleted;
	public static Action EventDelayedGameCompletedStarted;
	public static Action EventQuitGame;
	public static Action EventBossDestroyed;
	public static Action EventEndlessLap;
	public static Action EventSecondPlayerConnected;
	public static Action<int, int, int, int> EventPornoPointsChanged;	// level's first points, current points, next level's points, level

	public static bool _IntroStage;

	public bool _BonusStage;
	public bool _EnableWeapons = true;
	public float _BulletsSpeedMultipier = 1.0f;
	public float _DurabilityMultiplierNormal = 1.0f;
	public float _GameCompletedDelay = 3.0f;
	public float _ReviveDelay = 3.0f;
	public float _ReviveTime = 2.0f;
	public PlayerCoop _SecondPlayerPrefab;
	public PlayerWingman _WingmanPrefab;			// the wingman cards' ships
	public Vector3 _WingmanOffset = new Vector3(1.0f, 0.0f, -0.5f);	// the right wingman's from the ship; the left one's mirrored
	public PlayerGhost _GhostPrefab;				// the ghost card's: a lost co-op ship flies on as a ghost until it is revived
	public int[] _PornoPointsLevels = new int[] { 0, 10, 25, 50, 100 };	// points that open each multiplier level
	public GameObject _SfxPornoPointsLost;

	// Statistics of the stage
	[HideInInspector] public int _Stats_UnitsTotal;
	[HideInInspector] public int _Stats_UnitsDestroyed;
	[HideInInspector] public int _Stats_WavesDestroyed;
	[HideInInspector] public int _Stats_HumansTotal;
	[HideInInspector] public int _Stats_HumanRescued;
	[HideInInspector] public int _Stats_StarsTotal;
	[HideInInspector] public int _Stats_StarsCollected;
	[HideInInspector] public int _Stats_ShotsFired;
	[HideInInspector] public int _Stats_ShotsMissed;
	[HideInInspector] public bool _Stats_ShipTookDamage;
	[HideInInspector] public float _Stats_AccuracyTime;		// seconds flown with the multiplier chain kept (level above the first)

	/// <summary>
	/// Only EvStartGame leaves WaitingForStart; every other handler checks this state first, so a
	/// late event after game over, completion or quit does nothing.
	/// </summary>
	protected eStageState stage_state = eStageState.WaitingForStart;

	private int m_nPoints;
	private int m_nPornoPoints;
	private int m_nNewPornoPoints;
	private int m_nPornoLevel;
	private List<Bonus> m_Bonuses = new List<Bonus>();
	private List<Enemy> m_EnemyUnits = new List<Enemy>();

	public int Points
	{
		get { return m_nPoints; }
		set { m_nPoints = value; }
	}

	public float DurabitiltyMultiplier
	{
		get { return _DurabilityMultiplierNormal; }
	}

	protected virtual string PlayerShipName
	{
		get { return "PlayerShips/PlayerShip" + (GameSettings.SelectedShip + 1); }
	}

	#region MonoBehaviour
	/// <summary>
	/// Each static subscription here has a matching removal in OnDestroy; without it the static
	/// events would keep calling a destroyed stage after the level changes.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		DialogEquipShip.EventStartStagePressed += EvStartGame;
		DialogPauseMenu.EventQuitStage += EvQuitGame;
		DialogGamePanel.EventBtnNextPressed += EvQuitGame;
		Player.EventPlayerDestroyed += EvPlayerDestroyed;
		Player.EventShipTookDamage += EvShipTookDamage;
		Boss.EventBossKilled += EvBossKilled;
		BonusStar.EventStarCollected += EvStarCollected;
		Bonus.EventCreated += EvBonusCreated;
		Bonus.EventDestroyed += EvBonusDestroyed;

		// A ship already in the scene is kept; otherwise one is loaded by the selected index, so
		// SelectedShip 0 loads "PlayerShips/PlayerShip1".
		if (Player.singleton == null)
		{
			GameObject goShip = Resources.Load(PlayerShipName) as GameObject;
			if (goShip != null)
				Instantiate(goShip);
		}
	}

	protected override void OnDestroy()
	{
		DialogEquipShip.EventStartStagePressed -= EvStartGame;
		DialogPauseMenu.EventQuitStage -= EvQuitGame;
		DialogGamePanel.EventBtnNextPressed -= EvQuitGame;
		Player.EventPlayerDestroyed -= EvPlayerDestroyed;
		Player.EventShipTookDamage -= EvShipTookDamage;
		Boss.EventBossKilled -= EvBossKilled;
		BonusStar.EventStarCollected -= EvStarCollected;
		Bonus.EventCreated -= EvBonusCreated;
		Bonus.EventDestroyed -= EvBonusDestroyed;

		base.OnDestroy();
	}

	void Update()
	{
		if (stage_state != eStageState.Game)
			return;

		// Accuracy time grows only while playing with the chain above the first level;
		// ResetPornoPoints setting the level back to 0 stops it.
		if (m_nPornoLevel > 0)
			_Stats_AccuracyTime += Time.deltaTime;
	}
	#endregion

	#region State
	public bool isStarted()
	{
		return stage_state != eStageState.WaitingForStart;
	}

	public bool isGameActive()
	{
		return stage_state == eStageState.Game;
	}

	public bool isGameOver()
	{
		return stage_state == eStageState.GameOver;
	}

	public bool isGameCompleted()
	{
		return stage_state == eStageState.DelayedGameCompleted || stage_state == eStageState.GameCompleted;
	}

	/// <summary>
	/// Can run only once per stage, because any state other than WaitingForStart counts as started.
	/// </summary>
	private void EvStartGame()
	{
		if (isStarted())
			return;

		stage_state = eStageState.Game;

		// Totals are counted here, before any wave spawns, so that later stats have a base to
		// compare with.
		CountStageTotals();
		GameStatistics.IncStartStage();
		ResetPornoPoints(false);

		if (TSingleton<MissionsManager>.IsSingletonCreated)
			TSingleton<MissionsManager>.singleton.StartAllMissions();

		// The left wingman uses the offset with x negated; for example the default (1, 0, -0.5)
		// gives (-1, 0, -0.5).
		if (_WingmanPrefab != null && TSingleton<CardsManager>.singleton.HasLeftWingman)
			((PlayerWingman)Instantiate(_WingmanPrefab)).Init(new Vector3(-_WingmanOffset.x, _WingmanOffset.y, _WingmanOffset.z), Player.singleton);
		if (_WingmanPrefab != null && TSingleton<CardsManager>.singleton.HasRightWingman)
			((PlayerWingman)Instantiate(_WingmanPrefab)).Init(_WingmanOffset, Player.singleton);

		if (EventStartGame != null)
			EventStartGame();
	}

	public virtual void EvGameOver()
	{
		if (!isGameActive())
			return;

		CancelInvoke();
		stage_state = eStageState.GameOver;

		GameStatistics.IncStageFailed();
		++GameStatistics.StagesFailed;
		GameStatistics.AllShipsLost(true);

		if (EventGameOver != null)
			EventGameOver();
	}

	/// <summary>
	/// Called only by name through Invoke from EvBossKilled, so renaming it breaks completion
	/// silently.
	/// </summary>
	private void GameCompleted()
	{
		stage_state = eStageState.GameCompleted;

		GameStatistics.IncStageCompleted();
		++GameStatistics.StagesCompleted;

		// The stage selector unlocks the next stage once this one is completed (StageDataNormalConsole).
		if (!GameSettings.IsSelectedTournamentStage)
			PlayerPrefsWrapper.SetInt(GameSettings.GetStageStatusPrefix(GameSettings.SelectedStageType) + GameSettings.SelectedStage + "Status", (int)StageDataConsole.EStageStatus.COMPLETED);

		if (EventGameCompleted != null)
			EventGameCompleted();
	}

	/// <summary>
	/// CancelInvoke and StopAllCoroutines drop a pending GameCompleted and any revive in progress;
	/// timeScale is restored because quitting can come from the pause menu.
	/// </summary>
	private void EvQuitGame()
	{
		if (stage_state == eStageState.Quit)
			return;

		CancelInvoke();
		StopAllCoroutines();
		stage_state = eStageState.Quit;
		Time.timeScale = 1.0f;		// quit from the paused game

		if (EventQuitGame != null)
			EventQuitGame();
	}

	public void EndlessLoop()
	{
		if (EventEndlessLap != null)
			EventEndlessLap();
	}

	private void EvPlayerDestroyed(Player player)
	{
		if (!isGameActive())
			return;

		// A missing player counts as destroyed, so in single play losing the only ship ends the
		// game, while in co-op the game ends only when both ships are down.
		bool bFirstDestroyed = Player.singleton == null || Player.singleton.IsDestroyed;
		bool bSecondDestroyed = Player.secondPlayer == null || Player.secondPlayer.IsDestroyed;

		if (bFirstDestroyed && bSecondDestroyed)
			EvGameOver();
		else
			StartCoroutine(RevivePlayer(player));
	}

	private IEnumerator RevivePlayer(Player player)
	{
		// The ghost exists only while the revive delay runs and is destroyed after it.
		PlayerGhost coGhost = TSingleton<CardsManager>.singleton.HasCoopModeGhostEnabled ? (PlayerGhost)Instantiate(_GhostPrefab) : null;
		if (coGhost != null)
			coGhost.Init(player);

		yield return new WaitForSeconds(_ReviveDelay);

		if (coGhost != null)
			Destroy(coGhost.gameObject);

		// The stage may have ended, or the ship may already be back, during the wait, so both are
		// checked again before reviving.
		if (isGameActive() && player != null && player.IsDestroyed)
		{
			player.gameObject.SetActive(true);
			player.StartCoroutine(player.ReviveShip(0.0f, _ReviveTime));
		}
	}

	private void EvBossKilled(Boss boss)
	{
		if (!isGameActive())
			return;

		if (EventBossDestroyed != null)
			EventBossDestroyed();

		// The boss kill ends play at once, but the stage counts as completed only after
		// _GameCompletedDelay seconds.
		stage_state = eStageState.DelayedGameCompleted;

		if (EventDelayedGameCompletedStarted != null)
			EventDelayedGameCompletedStarted();

		Invoke("GameCompleted", _GameCompletedDelay);
	}

	public void EvCreateSecondPlayer(int nGamePadId)
	{
		// Only one second player can join; later pad connections are ignored.
		if (Player.secondPlayer != null || _SecondPlayerPrefab == null)
			return;

		PlayerCoop coPlayer = (PlayerCoop)Instantiate(_SecondPlayerPrefab);
		coPlayer.ControllerIdx = nGamePadId;

		if (EventSecondPlayerConnected != null)
			EventSecondPlayerConnected();
	}
	#endregion

	#region Score
	public void AddPoints(int nPoints)
	{
		float fMultiplier = TSingleton<GlobalGameData>.IsSingletonCreated ? TSingleton<GlobalGameData>.singleton.GetScoreMultiplier(GameSettings.SelectedDifficulty) : 1.0f;
		// The chain level adds one to the multiplier; for example 10 points at level 1 with a
		// difficulty multiplier of 1.5 give 10 × 2 × 1.5 = 30.
		m_nPoints += Mathf.RoundToInt(nPoints * (m_nPornoLevel + 1) * fMultiplier);
	}

	/// <summary>
	/// Points a second of a stage without shooting (WaveLooper).
	/// </summary>
	public void UpdateTimePoints(int nPoints)
	{
		AddPoints(nPoints);
	}

	/// <summary>
	/// Stars that the stage gives besides its units' (rescued VIPs, friends' wrecks).
	/// </summary>
	public void AddExtraStageStars(int nStars)
	{
		_Stats_StarsTotal += nStars;
	}

	/// <summary>
	/// Multiplier points wait until a whole wave is destroyed (UsePornoPoints); a unit that escapes loses them.
	/// </summary>
	public virtual void AddPornoPoints(int nNewPoints)
	{
		m_nNewPornoPoints += nNewPoints;
	}

	public void UsePornoPoints()
	{
		if (m_nNewPornoPoints <= 0)
			return;

		m_nPornoPoints += m_nNewPornoPoints;
		m_nNewPornoPoints = 0;

		// The level rises past every threshold that is reached; with levels {0, 10, 25, 50, 100},
		// 12 banked points take level 0 to 1 but not to 2, and the loop stops at the last index.
		while (m_nPornoLevel < _PornoPointsLevels.Length - 1 && m_nPornoPoints >= _PornoPointsLevels[m_nPornoLevel + 1])
			++m_nPornoLevel;

		// Set to the current chain total each time points are banked.
		GameStatistics.ChainMaxUnitsDestroyed = m_nPornoPoints;

		LaunchPornoPointsChanged();
	}

	public virtual void ResetPornoPoints(bool bPlaySfx = false)
	{
		// The loss sound plays only when a chain actually existed, banked or pending.
		bool bHadPoints = m_nPornoPoints > 0 || m_nNewPornoPoints > 0;

		m_nPornoPoints = 0;
		m_nNewPornoPoints = 0;
		m_nPornoLevel = 0;

		if (bPlaySfx && bHadPoints && _SfxPornoPointsLost != null && TSingleton<SfxManager>.IsSingletonCreated)
			TSingleton<SfxManager>.singleton.Play(_SfxPornoPointsLost);

		LaunchPornoPointsChanged();
	}

	/// <summary>
	/// Level 0 is shown as "x1", which matches the level + 1 factor used in AddPoints.
	/// </summary>
	public string getPornoName(int nLevel)
	{
		return "x" + (nLevel + 1);
	}

	private void LaunchPornoPointsChanged()
	{
		if (EventPornoPointsChanged == null)
			return;

		// The bar spans from the current level's threshold to the next one; at level 1 it reports
		// 10, current, 25. At the top level the lower index is held at nLast - 1 and the current
		// points are capped, so level 4 reports 50, up to 100, 100.
		int nLast = _PornoPointsLevels.Length - 1;
		int nMin = _PornoPointsLevels[Mathf.Min(m_nPornoLevel, nLast - 1)];
		int nMax = _PornoPointsLevels[Mathf.Min(m_nPornoLevel + 1, nLast)];

		EventPornoPointsChanged(nMin, Mathf.Min(m_nPornoPoints, nMax), nMax, m_nPornoLevel);
	}
	#endregion

	#region Statistics
	private void CountStageTotals()
	{
		_Stats_UnitsTotal = 0;
		_Stats_StarsTotal = 0;

		Wave[] waves = FindObjectsOfType<Wave>();
		foreach (Wave wave in waves)
		{
			_Stats_UnitsTotal += wave.EnemiesNo;

			// A wave's stars are the prefab's count times the number of units it spawns; a wave
			// without an Enemy prefab adds only its units.
			Enemy coPrefab = wave.EnemyPrefab != null ? wave.EnemyPrefab.GetComponent<Enemy>() : null;
			if (coPrefab != null)
				_Stats_StarsTotal += coPrefab.GetStarsNo() * wave.EnemiesNo;
			if (coPrefab is Boss)		// a boss also drops stars as its health goes down
				_Stats_StarsTotal += ((Boss)coPrefab).GetHealthStartNo() * wave.EnemiesNo;
		}

		foreach (StarsGenerator generator in FindObjectsOfType<StarsGenerator>())
			_Stats_StarsTotal += generator.GetStartNo();

		// units placed in the stage (the waves spawn theirs later)
		foreach (Enemy enemy in FindObjectsOfType<Enemy>())
		{
			if (!enemy.ignoreStats)
			{
				++_Stats_UnitsTotal;
				_Stats_StarsTotal += enemy.GetStarsNo();
			}
		}

		_Stats_HumansTotal = 0;
		foreach (Human human in FindObjectsOfType<Human>())
		{
			if (!human.ignoreStats)		// as Human counts the rescued ones
				++_Stats_HumansTotal;
		}

		// Added to the running total across stages, not replaced.
		GameStatistics.UnitsTotal += _Stats_UnitsTotal;
	}

	private void EvShipTookDamage(Player player)
	{
		_Stats_ShipTookDamage = true;
	}

	// A big star is worth 5 (BonusManager.EmitStarsBold), as the totals count; the stars are the player's at once.
	private void EvStarCollected(BonusStar star)
	{
		// Every other star type counts as 1.
		int nStars = star.Type == eBonusType.Star2x ? 5 : 1;
		_Stats_StarsCollected += nStars;
		SaveGame.CurrentNumCollectedStars += nStars;
		GameStatistics.StarsTotalCollected += nStars;
	}
	#endregion

	#region Lists
	public Player[] GetPlayers()
	{
		// When a second player exists, the array always has two entries.
		if (Player.secondPlayer != null)
			return new Player[] { Player.singleton, Player.secondPlayer };

		if (Player.singleton != null)
			return new Player[] { Player.singleton };

		return new Player[0];
	}

	public List<Bonus> GetBonusList()
	{
		// Returns the live list, so callers see bonuses being added and removed later.
		return m_Bonuses;
	}

	public List<Enemy> GetEnemyUnitsList()
	{
		// The same list is cleared and filled again on each call, so a list kept from an earlier
		// call changes too.
		m_EnemyUnits.Clear();

		foreach (Enemy enemy in FindObjectsOfType<Enemy>())
		{
			if (!enemy.IsDestroyed)
				m_EnemyUnits.Add(enemy);
		}

		return m_EnemyUnits;
	}

	private void EvBonusCreated(Bonus bonus)
	{
		m_Bonuses.Add(bonus);
	}

	private void EvBonusDestroyed(Bonus bonus)
	{
		m_Bonuses.Remove(bonus);
	}
	#endregion
}
