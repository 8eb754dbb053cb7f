using UnityEngine;
using System.Collections.Generic;					// Since we'll be using lists

public class Weapon_TrippleShot : WeaponPlayer 
{
}
