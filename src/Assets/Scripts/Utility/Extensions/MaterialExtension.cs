/*
 * Sets a material's tint through _Color when the shader has it, otherwise through _TintColor; the
 * KeepAlpha variant first copies the current alpha from that same property, so only RGB changes.
 */
using UnityEngine;

public static class MaterialExtension
{
    public static void SetColor( this Material coMaterial, Color coColor)
    {
        if(coMaterial.HasProperty("_Color"))
        {
            coMaterial.color = coColor;
        }
        else
        {
            coMaterial.SetColor( "_TintColor", coColor );
        }
    }
    public static void SetColorKeepAlpha( this Material coMaterial, Color coColor)
    {
        if(coMaterial.HasProperty("_Color"))
        {
            coColor.a = coMaterial.color.a;
            coMaterial.color = coColor;
        }
        else
        {
            coColor.a = coMaterial.GetColor("_TintColor").a;
            coMaterial.SetColor( "_TintColor", coColor );
        }
    }
}
