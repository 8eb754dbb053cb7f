/*
 * A scene-wide singleton that maps bonus types to player weapon types and to prefabs. It answers
 * enemy kills with a points popup and a spray of pooled star pickups. It also decides whether a
 * requested bonus appears. Awake fills both dictionaries from the inspector prefabs, and
 * OnEnable/OnDisable attach and detach the kill handler on Enemy.onKilledEvent. Weapon bonuses
 * must pass one random roll against the player weapon's upgrade probability. A pass calls
 * resetUpgradeProbability and a miss calls incrementUpgradeProbability. Tournament stages multiply
 * the chance by 0.1.
 */
using System.Collections.Generic;
using UnityEngine;

public class BonusManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last BonusManager to wake wins.
    /// </summary>
    public static BonusManager singleton;

    public GameObject WeaponMissilePrefab;
    public GameObject WeaponLaserPrefab;
    public GameObject WeaponMegaBombPrefab;
    public GameObject ShieldPrefab;
    public GameObject LifePrefab;
    public GameObject MagnetPrefab;
    public GameObject EnergyShieldPrefab;
    public GameObject WeaponSingleShootPrefab;
    public GameObject WeaponDoubleShotPrefab;
    public GameObject StarPrefab;
    public GameObject Star2Prefab;
    public GameObject StarNoPointsPrefab;
    public GameObject Star2NoPointsPrefab;
    public GameObject PointsPopupPrefab;
    public GameObject Card;
    public GameObject _SfxBonusAppears;
    public GameObject _BonusMarkerPrefab;

    [HideInInspector]
    public bool weapon_bonuses_on_screen;
    /// <summary>
    /// Only the types listed here go through the weapon upgrade roll in canPutBonus and putBonus.
    /// </summary>
    public Dictionary<eBonusType, eWeaponType> bonus2weapon = new Dictionary<eBonusType, eWeaponType>();
    /// <summary>
    /// Forced variants share the prefab of their normal type. A null inspector field leaves a null
    /// entry, which putBonus reports with a warning.
    /// </summary>
    public Dictionary<eBonusType, GameObject> bonus2prefab = new Dictionary<eBonusType, GameObject>();


    void Awake()
    {
        singleton = this;
        bonus2weapon.Add(eBonusType.WeaponSingleShoot, eWeaponType.SingleShot);
        bonus2weapon.Add(eBonusType.WeaponDoubleShoot, eWeaponType.DoubleShot);
        bonus2weapon.Add(eBonusType.WeaponLaser, eWeaponType.Laser);

        bonus2prefab.Add(eBonusType.WeaponSingleShoot, WeaponSingleShootPrefab);
        bonus2prefab.Add(eBonusType.WeaponDoubleShoot, WeaponDoubleShotPrefab);
        bonus2prefab.Add(eBonusType.WeaponMissile, WeaponMissilePrefab);
        bonus2prefab.Add(eBonusType.WeaponLaser, WeaponLaserPrefab);
        bonus2prefab.Add(eBonusType.WeaponLaserForced, WeaponLaserPrefab);
        bonus2prefab.Add(eBonusType.MegaBomb, WeaponMegaBombPrefab);
        bonus2prefab.Add(eBonusType.Shield, ShieldPrefab);
        bonus2prefab.Add(eBonusType.ShieldForced, ShieldPrefab);
        bonus2prefab.Add(eBonusType.Magnet, MagnetPrefab);
        bonus2prefab.Add(eBonusType.EnergyShield, EnergyShieldPrefab);
        bonus2prefab.Add(eBonusType.Star, StarPrefab);
        bonus2prefab.Add(eBonusType.Points, PointsPopupPrefab);
        bonus2prefab.Add(eBonusType.Card, Card);
    }

    void OnEnable()
    {
        Enemy.onKilledEvent += OnEnemyKilled;
    }

    void OnDisable()
    {
        Enemy.onKilledEvent -= OnEnemyKilled;
    }

    public void ShowPoints(Vector3 vPosition, int nPoints)
    {
        // Zero or negative points show nothing. The popup is instantiated directly rather than
        // taken from the pool.
        if (nPoints > 0)
        {
            GameObject _popupObject = (GameObject)Instantiate(PointsPopupPrefab, vPosition, Quaternion.identity);
            Popup popup = _popupObject.GetComponent<Popup>();

            if (popup != null)
            {
                popup.setValue(nPoints);
            }
        }
    }

    public void OnTournamentHumanRescued(Human human)
    {
        // Clamped to the screen so the popup stays visible.
        Vector3 vPos = GameCamera.singleton.ClampScreenPosition(human.transform.position);
        ShowPoints(vPos, human.Points);
    }

    private void OnEnemyKilled(Enemy enemies)
    {
        Vector3 vPos = GameCamera.singleton.ClampScreenPosition(enemies.getRealPos());
        ShowPoints(vPos, enemies.points);

        // Above 10 stars uses the mixed emitter; for example, 11 goes through EmitStarsBold and 10
        // through EmitStars.
        if (enemies.GetStarsNo() > 10)
        {
            EmitStarsBold(vPos, enemies.GetStarsNo(), enemies.bonusStarsSpread);
        }
        else
        {
            EmitStars(vPos, enemies.GetStarsNo(), enemies.bonusStarsSpread);
        }
    }

    public void EmitStarsBold(Vector3 position, int no, float spread, bool bPoints = true)
    {
        // Stars spawn on the y = 0 plane whatever the height of the source.
        position.y = 0;
        while (no > 0)
        {
            int starperiod = 0;
            // Each pass while at least 5 remain picks the big star with 25% chance (a 50% roll,
            // then Range(0,2) of 0 or 1). Under 5, only single stars are used. For example, 12 can
            // become 7 after one big star, then 2, then two singles.
            if (no >= 5)
            {
                if (UnityEngine.Random.value > 0.5f)
                    starperiod = UnityEngine.Random.Range(0, 2);
            }
            else
                starperiod = 0;


            GameObject star = null;
            if (starperiod == 0)
            {
                star = PoolManager.Create(bPoints ? StarPrefab.gameObject : StarNoPointsPrefab.gameObject, position, Quaternion.identity, PoolManager.ePoolObjectType.Bonus);
                // Every pass removes at least one, even if Create returns null, so the loop always
                // ends; a count of zero or below spawns nothing.
                --no;
            }
            else
            {
                star = PoolManager.Create(bPoints ? Star2Prefab.gameObject : Star2NoPointsPrefab.gameObject, position, Quaternion.identity, PoolManager.ePoolObjectType.Bonus);
                no -= 5;
            }

            if (star)
            {
                Bonus bonus = star.GetComponent<Bonus>();
                // Spread must be set before the star's Start runs Init, which reads it.
                if (bonus)
                    bonus.Spread = spread;
            }
        }
    }

    public void EmitStars(Vector3 position, int no, float spread, bool bPoints = true)
    {
        position.y = 0;
        // Spawns exactly no single-value stars, each given the same spread.
        for (int i = 0; i != no; ++i)
        {
            GameObject star = PoolManager.Create(bPoints ? StarPrefab.gameObject : StarNoPointsPrefab.gameObject, position, Quaternion.identity, PoolManager.ePoolObjectType.Bonus);
            Bonus bonus = star.GetComponent<Bonus>();
            if (bonus)
                bonus.Spread = spread;
        }
    }

    private void OnCollectedEvent(GameObject bonus_object)
    {
    }

    private void DebugUpgrade(GameObject upgrade)
    {
    }

    public bool canPutBonus(eBonusType bonus)
    {
        bool result = false;
        // One roll decides the outcome. Calling this changes the weapon's stored probability
        // whether or not it returns true.
        float probabilities = UnityEngine.Random.value;

        WeaponPlayer weapon = null;
        // Types without a weapon mapping, or without a matching player weapon, return false.
        if (bonus2weapon.ContainsKey(bonus))
            weapon = Player.singleton.GetWeaponOfType(this.bonus2weapon[bonus]);

        float modifier = 1f;
        // With a weapon probability of 0.3, a tournament stage leaves a 0.03 chance.
        if (GameSettings.IsSelectedTournamentStage)
            modifier = 0.1f;

        if (weapon != null)
        {
            // A maxed weapon never passes, but its probability still gets incremented.
            if (!weapon.isMaxUpgrade() && probabilities < weapon.getUpgradeProbability() * modifier)
            {
                result = true;
                weapon.resetUpgradeProbability();
            }
            else
            {
                weapon.incrementUpgradeProbability();
            }
        }

        return result;
    }

    public void putBonus(eBonusType bonus, Vector3 position, bool after_dead = false, float OverrideWygaszaniaPredkosci = 1f, bool bForced = false)
    {
        float probabilities = UnityEngine.Random.value;

        // Clamped before spawning so the bonus appears on screen.
        position = GameCamera.singleton.ClampScreenPosition(position);

        float modifier = 1f;
        if (GameSettings.IsSelectedTournamentStage)
            modifier = 0.1f;

        // Only plain Shield is gated here. With a shield probability of 0.5 on a tournament stage,
        // only rolls under 0.05 spawn; ShieldForced skips the gate.
        if (bonus == eBonusType.Shield && probabilities >= TSingleton<GlobalGameData>.singleton._ShieldPowerupProbability * modifier)
            return;

        WeaponPlayer weapon = null;
        // Non-weapon types spawn directly without an upgrade roll. Types missing from both
        // dictionaries spawn nothing and give no warning.
        if (!bonus2weapon.ContainsKey(bonus))
        {
            GameObject prefab;
            if (bonus2prefab.TryGetValue(bonus, out prefab))
            {
                if (prefab)
                {
                    // Bonuses dropped after death appear silently.
                    if (!after_dead)
                        SfxManager.singleton.Play(_SfxBonusAppears);
                    GameObject powerup = (GameObject)Instantiate(prefab, position, Quaternion.identity);

                    Bonus powerUpScript = powerup.GetComponent<Bonus>();
                    if (powerUpScript != null)
                    {
                        // The caller's damping value replaces the prefab's drift rate on the new
                        // bonus.
                        powerUpScript.WygaszaniePredkosci = OverrideWygaszaniaPredkosci;
                    }
                }
                else
                {
                    Debug.LogWarning("Powerup prefab not found: " + bonus.ToString());
                }
            }

            return;
        }

        weapon = Player.singleton.GetWeaponOfType(this.bonus2weapon[bonus]);

        if (weapon == null)
        {
            Debug.LogWarning("Weapon upgrade not found: " + bonus.ToString());
            return;
        }

        // A bonus dropped after death, or a forced one, spawns even when the weapon is maxed or
        // the roll fails.
        if ((!weapon.isMaxUpgrade() && probabilities < weapon.getUpgradeProbability() * modifier) || (after_dead || bForced))
        {
            // Any spawn resets the probability, including forced ones.
            weapon.resetUpgradeProbability();

            GameObject prefab;
            if (bonus2prefab.TryGetValue(bonus, out prefab))
            {
                if (prefab)
                {
                    if (!after_dead)
                        SfxManager.singleton.Play(_SfxBonusAppears);
                    GameObject powerup = (GameObject)Instantiate(prefab, position, Quaternion.identity);

                    Bonus powerUpScript = powerup.GetComponent<Bonus>();
                    if (powerUpScript != null)
                    {
                        powerUpScript.WygaszaniePredkosci = OverrideWygaszaniaPredkosci;
                    }
                }
                else
                {
                    Debug.LogWarning("Powerup prefab not found: " + bonus.ToString());
                }
            }
            else
            {
                Debug.LogWarning("Unknown weapon bonus: " + bonus.ToString());
            }
        }
        else
        {
            if (weapon)
                weapon.incrementUpgradeProbability();
        }
    }
}
