/*
 * Extends the expanding wave with a card-based damage multiplier and a count of the enemies it
 * destroys. That count is reported through EventWaveFinished when its lifetime ends.
 */
using System;

using UnityEngine;

public class MegaBombWave : BulletWave
{
    public static event Action<int> EventWaveFinished;

    private int     m_nNumEnemiesDestroyed;

    public override void ActivateBullet()
    {
        base.ActivateBullet();
        // Must follow base.ActivateBullet, which resets Damage to _DamageOnEnter.
        Damage *= TSingleton<CardsManager>.singleton.MegabombForceModificator;
    }

    protected override void EvWaveFinished()
    {
        base.EvWaveFinished();

        if (EventWaveFinished != null)
        {
            EventWaveFinished(m_nNumEnemiesDestroyed);
        }
    }

    protected override void OnTriggerEnter(Collider other)
    {
        Rigidbody   rb = other.attachedRigidbody;

        if (rb)
        {
            Enemy enemy = rb.GetComponent<Enemy>();
            // Already destroyed enemies are skipped, so they are not hit or counted again.
            if (enemy != null && enemy.isVisible && !enemy.IsDestroyed && !m_IgnoreEnemies.Contains(enemy))
            {
                enemy.TakeDamage(Damage);

                if (enemy.IsDestroyed)
                {
                    LanuchEventBulletWaveEnemyDestroyed(enemy);
                    GameStatistics.MegaBombUnitsDestroyed++;
                    m_nNumEnemiesDestroyed++;
                }
            }
        }
    }
}
