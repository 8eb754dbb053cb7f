/*
 * Counts as active exactly when its own GameObject is active, ignoring parents.
 */
using UnityEngine;


public class PowerUpButton : TButton
{
    public override bool IsActive
    {
        get
        {
            return gameObject.activeSelf;
        }
    }
}
