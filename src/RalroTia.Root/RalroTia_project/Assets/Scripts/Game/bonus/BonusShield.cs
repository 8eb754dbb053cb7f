/*
 * A shield pickup. If the player's shield is already full, collecting it instead plays an
 * alternate sound and awards _Points with a popup. Then it runs the base collection and raises
 * EventShieldCollected with the player.
 */
using System;
using UnityEngine;

public class BonusShield : Bonus
{
    public static event Action<BonusShield, Player> EventShieldCollected;
    public GameObject _PrefabSfxOnCollectedMax;
    public int Shields;
    public int _Points;

    protected override void EvCollected(Player player)
    {
        // A full shield means Shield01 is 1 or more.
        if (player.Shield01() >= 1f)
        {
            // Swapped before base.EvCollected, which is where the sound is played.
            _PrefabSfxOnCollected = _PrefabSfxOnCollectedMax;
            TSingleton<Stage>.singleton.Points += _Points;
            BonusManager.singleton.ShowPoints(transform.position, _Points);
        }
        base.EvCollected(player);

        if (EventShieldCollected != null)
            EventShieldCollected(this, player);
    }

    public override bool isPrimaryWeapon()
    {
        return false;
    }
}
