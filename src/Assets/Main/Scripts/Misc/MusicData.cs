/*
 * A music clip paired with its own volume factor, editable in the inspector.
 */
using UnityEngine;
using System;

[Serializable]
public class MusicData
{
	public AudioClip _Clip;
	public float _Volume = 1.0f;
}
