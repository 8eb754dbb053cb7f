using UnityEngine;

public class ShipEqipmentTime : MonoBehaviour
{
    public int[] _LvlUpgradeTime;   ///< Production time in seconds of each upgrade level. */
}
