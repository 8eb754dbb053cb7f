/*
 * Once in Awake, gives each listed clip of the attached Animation a random playback speed between
 * its min and max. A name that the component lacks gets an error log.
 */
using System;
using UnityEngine;

public class AnimationSpeedPerClip : MonoBehaviour
{
	[Serializable]
	public class ClipSpeed
	{
		public string _ClipName;

		public float _MinSpeed;

		public float _MaxSpeed;
	}

	public ClipSpeed[] _ClipSpeeds;

	private void Awake()
	{
		// Without an Animation component, no speeds are changed.
		if (base.animation == null)
		{
			return;
		}
		ClipSpeed[] clipSpeeds = _ClipSpeeds;
		foreach (ClipSpeed clipSpeed in clipSpeeds)
		{
			if (base.animation[clipSpeed._ClipName] != null)
			{
				base.animation[clipSpeed._ClipName].speed = UnityEngine.Random.Range(clipSpeed._MinSpeed, clipSpeed._MaxSpeed);
			}
			else
			{
				Debug.LogError("No clip [" + clipSpeed._ClipName + "] is attached to animation");
			}
		}
	}
}
