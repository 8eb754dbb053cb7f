/*
 * Singleton holding a static clip dictionary, debug clip names and clips, and a dummy clip.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : TSingleton<AudioManager>
{
	private static Dictionary<string, AudioClip> _AudioClipsDict;

	public string[] _DebugClipNames;

	public AudioClip[] _DebugClips;

	public AudioClip _DummyClip;
}
