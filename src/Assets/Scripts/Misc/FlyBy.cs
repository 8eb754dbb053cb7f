/*
 * Plays a fly-by sound placed under an enemy. After _FadeOutDelay seconds, it fades the volume to
 * zero over _FadeOutTime through SfxFade and then destroys its own GameObject. If the enemy
 * escapes first, the sound object is re-parented to the enemy's parent, which detaches it from the
 * enemy.
 */
using UnityEngine;

[RequireComponent(typeof(SfxFade))]
[RequireComponent(typeof(AudioSource))]
public class FlyBy : MonoBehaviour
{
    public float _FadeOutDelay = 3.0f;
    public float _FadeOutTime = 3.0f;

    private Enemy m_ParentEnemy;
    private SfxFade m_Fade;
    private float m_Pitch;

    private void Awake()
    {
        // A parent transform is required here; the Enemy component on it is optional.
        m_ParentEnemy = (transform.parent.gameObject).GetComponent<Enemy>();
        if (m_ParentEnemy != null)
        {
            m_ParentEnemy.EventEnemyEscaped += EvEnemyEscaped;
        }

        m_Fade = gameObject.GetComponent<SfxFade>();
        m_Pitch = audio.pitch;

        StartCoroutine(DelayFadeOut());
    }


    private void OnDestroy()
    {
        if (m_ParentEnemy != null)
        {
            m_ParentEnemy.EventEnemyEscaped -= EvEnemyEscaped;
        }
    }

    private System.Collections.IEnumerator DelayFadeOut()
    {
        yield return new WaitForSeconds(_FadeOutDelay);
        FadeOut();  
    }


    private void FadeOut()
    {
        if (m_Fade)
        {
            m_Fade._TargetVolume = 0f;
            m_Fade._Time = _FadeOutTime;
            // The target pitch is the pitch read in Awake, so the fade keeps the pitch at that
            // value.
            m_Fade._TargetPitch = m_Pitch;
            m_Fade.Fade();

            // Subscribed after the fade starts; EvFadeFinished unsubscribes before it destroys the
            // object.
            m_Fade.EventFadeFinished += EvFadeFinished;
        }
    }

    private void EvEnemyEscaped()
    {
        if (m_ParentEnemy != null)
        {
            transform.parent = m_ParentEnemy.transform.parent;
        }
    }

    private void EvFadeFinished()
    {
        m_Fade.EventFadeFinished -= EvFadeFinished;

        Destroy(gameObject);
    }

}
