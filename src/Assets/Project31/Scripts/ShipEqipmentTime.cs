using UnityEngine;

// The production timer of a ship's equipment (UpgradeManager's _*Production).
public class ShipEqipmentTime : MonoBehaviour
{
}
