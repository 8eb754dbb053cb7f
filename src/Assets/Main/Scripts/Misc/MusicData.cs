using UnityEngine;
using System;

// A song of the menus and how loud it plays (times the music volume of the options).
[Serializable]
public class MusicData
{
	public AudioClip _Clip;
	public float _Volume = 1.0f;
}
