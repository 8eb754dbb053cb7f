/*
 * Extension methods for AudioSource: start a clip, or lower the volume to zero over a duration as
 * a coroutine and then run an optional callback.
 */
using UnityEngine;
using System.Collections;

public static class AudioSourceExtensions
{
	public static void playClip( this AudioSource audioSource, AudioClip clip)
	{
		audioSource.clip = clip;
		audioSource.Play();
	}

    public static IEnumerator fadeOutClip( this AudioSource audioSource, float fDuration, AudioClip clip, System.Action onComplete )
    {
        audioSource.playClip(clip);

        float startVolume = audioSource.volume;
	
        while (audioSource.volume > 0)
        {
            // The step is sized from the starting volume, e.g. 0.8 over 2 seconds drops 0.4 per
            // second; a source already at zero skips the loop and calls onComplete at once.
            audioSource.volume -= Time.deltaTime * startVolume / fDuration;
            yield return null;
        }

        if( onComplete != null)
            onComplete();

    }
    public static IEnumerator fadeOut( this AudioSource audioSource, float fDuration, System.Action onComplete = null )
    {
        float startVolume = audioSource.volume;
	
        while (audioSource.volume > 0)
        {
            audioSource.volume -= Time.deltaTime * startVolume / fDuration;
            yield return null;
        }

        if (onComplete != null)
            onComplete();

    }
}
