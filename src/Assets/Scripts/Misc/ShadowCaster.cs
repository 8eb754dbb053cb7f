using UnityEngine;

// Marks a mesh that casts a shadow: ShadowProjector collects the ShadowCasters under its _ShadowCastParents.
public class ShadowCaster : MonoBehaviour
{
}
