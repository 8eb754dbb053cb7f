/*
 * Color helpers for TextMesh: SetColor, GetColor and SetAlphaKeepColor work on the renderer's
 * material color, while SetColorKeepAlpha works on TextMesh.color, so its alpha comes from that
 * property and not from the material.
 */
using UnityEngine;

public static class TextMeshExtension
{
    public static void SetColor( this TextMesh coTextMesh, Color vColor)
    {
        coTextMesh.renderer.material.color = vColor;
    }
    public static Color GetColor( this TextMesh coTextMesh )
    {
        return coTextMesh.renderer.material.color;
    }
    public static void SetColorKeepAlpha( this TextMesh coTextMesh, Color vColor )
    {
        vColor.a = coTextMesh.color.a;
        coTextMesh.color = vColor;
    }
    public static void SetAlphaKeepColor( this TextMesh coTextMesh, float fAlpha)
    {
        Color vColor = coTextMesh.renderer.material.color;
        vColor.a = fAlpha;
        coTextMesh.renderer.material.color = vColor;
    }
}
