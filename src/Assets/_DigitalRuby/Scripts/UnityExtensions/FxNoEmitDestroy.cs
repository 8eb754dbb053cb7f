/*
 * Destroys an effect object once all its particle systems and its optional audio source have
 * stopped. Each Update polls them, and when none is playing the component disables itself. If a
 * fade dialog is set, it is hidden, and its end-of-hiding event raises EventFxDestroyed and
 * destroys the object. Otherwise the event is raised at once and the object is destroyed one frame
 * later.
 */
using System.Collections;

using UnityEngine;

public class FxNoEmitDestroy : MonoBehaviour
{
    public ParticleSystem[] _Fx;
    public AudioSource _AudioSource;

    public event System.Action EventFxDestroyed;

    public DialogFadeInOut _FadeInOut;

	// Use this for initialization
    void Awake()
    {
        if (_FadeInOut)
        {
            _FadeInOut._EvEndHiding += EvEndHiding;
        }
    }

	// Update is called once per frame
	void Update ()
    {
        CheckEmitting();
	}

    private void CheckEmitting()
    {
        for (int i = 0; i < _Fx.Length; ++i)
        {
            if (_Fx[i].isPlaying == true)
            {
                return;
            }
        }

        if (_AudioSource != null && _AudioSource.isPlaying == true)
        {
            return;
        }

        enabled = false;

        if (_FadeInOut)
        {
            _FadeInOut.Visible = false;
        }
        else
        {
            if (EventFxDestroyed != null)
            {
                EventFxDestroyed();
            }

            // The coroutine keeps running although the component is disabled, because disabling a
            // MonoBehaviour does not stop its coroutines.
            StartCoroutine(DestroyFx());
        }
    }

    private void EvEndHiding()
    {
        if (EventFxDestroyed != null)
        {
            EventFxDestroyed();
        }

        Destroy(gameObject);
	}

    private IEnumerator DestroyFx()
    {
        yield return null;

        Destroy(gameObject);
    }

    [ContextMenu("Find FX")]
    public void FindFx()
    {
        _Fx = GetComponentsInChildren<ParticleSystem>(true);
    }
}
