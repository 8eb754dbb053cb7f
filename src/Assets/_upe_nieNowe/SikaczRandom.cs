/*
 * Randomizes the first clip's frame time between _MinTime and _MaxTime at Start, so copies animate
 * at different speeds.
 */
using UnityEngine;

public class SikaczRandom : MonoBehaviour {

	public float _MinTime;
	public float _MaxTime;

	// Use this for initialization
	void Start () {
		ZALNORIA_SpriteAnimations sa = GetComponent<ZALNORIA_SpriteAnimations>();
		if(sa != null)
		{
			sa._Clips[0]._FrameTime = Random.Range(_MinTime, _MaxTime);
		}
	}
}
