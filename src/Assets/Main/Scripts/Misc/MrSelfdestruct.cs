/*
 * Removes its object after KillDelay seconds, either destroying it or, with disableOnly,
 * deactivating it. This happens on Start when destroyOnStart is set and on disable when
 * destroyOnDisable is set.
 */
using UnityEngine;using System.Collections;public class MrSelfdestruct:MonoBehaviour{public bool destroyOnDisable;public bool destroyOnStart = true;public bool disableOnly;public float KillDelay;
	
	void Start ()
	{
        CancelInvoke ("Deactivate");

        if (destroyOnStart) {
            DestroyMe();
        }
	}
	
	void OnDisable ()
	{
        if (gameObject && destroyOnDisable) {
            DestroyMe();
        }
	}
	
	void Anihilate ()
	{
        DestroyMe();
	}

    void DestroyMe() {
        if (disableOnly)
        {
            Invoke("Deactivate", KillDelay);
        }
        else {
            Destroy(gameObject, KillDelay);
        }
    }

    void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
