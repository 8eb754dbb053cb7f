/*
 * Swaps a renderer's material while carrying the old tint's alpha into the new one's _Color or
 * _TintColor, whichever each shader has; nothing happens if either argument is null.
 */
using UnityEngine;

public static class RendererExtension
{
    public static void SetMaterialKeepAlpha( this Renderer coRenderer, Material coMaterial )
    {
        if( coRenderer && coMaterial )
        {
            string strColor;
            string strParameter;
            Color vColoredRendererColor;
            Color vNewColor;

            strColor = (coRenderer.material.HasProperty("_Color") ? "_Color" : "_TintColor");
            strParameter = (coMaterial.HasProperty("_Color") ? "_Color" : "_TintColor");

            // Read before the swap, since the old material is replaced once the new one is
            // assigned.
            vColoredRendererColor = coRenderer.material.GetColor( strColor );
			coRenderer.material = coMaterial;
			vNewColor= coRenderer.material.GetColor( strParameter );
            vNewColor.a = vColoredRendererColor.a;
			coRenderer.material.SetColor( strParameter, vNewColor );
        }
    }
}
