/*
 * Loads avatar frames from Resources by path, e.g. stage 2 frame 3 reads Avatars/Evil/Bad_2_3; a
 * missing texture yields null.
 */
using UnityEngine;

public class Avatars : MonoBehaviour
{
    public static Texture2D GetGrilAvatar(int frame)
    {
        Texture2D returnTexture = Resources.Load<Texture2D>( "Avatars/Girl/Girl_" + frame);
        return returnTexture;
    }

    public static Texture2D GetEvilAvatar(int stage, int frame)
    {
        Texture2D returnTexture = Resources.Load<Texture2D>("Avatars/Evil/Bad_"+stage+"_"+frame);
        return returnTexture;
    }
}
