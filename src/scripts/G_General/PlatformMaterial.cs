/*
 * Holds one Inspector-assigned material for each of the iOS, Android and Amazon targets.
 */
using UnityEngine;

public class PlatformMaterial : MonoBehaviour
{
    #region Members
    public Material _iOS;
    public Material _Android;
    public Material _Amazon;
    #endregion

    #region MonoBehaviour
    void Awake()
    {
       
    }
    #endregion
}
