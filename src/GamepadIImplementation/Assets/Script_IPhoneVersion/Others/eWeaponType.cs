/// <summary>
/// Weapon kinds, with none at 0 and the eight others numbered 1 to 8.
/// </summary>
public enum eWeaponType
{
    none = 0,
    SingleShot,
    DoubleShot,
    TripleShot,
    Laser,
    Missile,
    Wave,
    Flamethrower,
    MegaBomb
}
