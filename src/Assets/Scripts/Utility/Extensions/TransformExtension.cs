/*
 * Depth-first search by name: at each level a direct child match wins, otherwise each child's
 * subtree is searched in order; returns the first match, or null when none exists.
 */
using UnityEngine;

public static class TransformExtension 
{
    public static Transform FindChildRecursively( this Transform coTransform, string strChildName )
    {
        Transform coChildTransform = coTransform.FindChild(strChildName);
        if (coChildTransform)
        {
            return coChildTransform;
        }
        for (int n = 0; n < coTransform.childCount; n++)
        {
            coChildTransform = FindChildRecursively(coTransform.GetChild(n), strChildName);
            if (coChildTransform)
            {
                return coChildTransform;
            }
        }
        return null;
    }
}
