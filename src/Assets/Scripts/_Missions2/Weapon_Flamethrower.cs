/*
 * Declares a player weapon that adds nothing to WeaponPlayer's behaviour.
 */
using UnityEngine;

public class Weapon_Flamethrower : WeaponPlayer
{
}
