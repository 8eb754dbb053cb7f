/*
 * Timed removal of a mission-completed effect. HideAndDestroy clears playOnAwake on child particle
 * systems and starts Update. After _DelayHideTime seconds, Update begins the fade-out, and the
 * fade-end event destroys the GameObject.
 */
using UnityEngine;

public class FxMissionCompleted : MonoBehaviour {
    public DialogFadeInOut _FadeInOut; ///< Controls visuals */

    float m_fTime;

    /** Time shown after particles are finished. */
    public float _DelayHideTime = 2;

    void Awake() {
        _FadeInOut._EvEndHiding += EvHidingCompleted;

        // Starting disabled keeps the timer from running before HideAndDestroy.
        enabled = false;
    }

    void Update() {
        m_fTime += Time.deltaTime;
        if (m_fTime >= _DelayHideTime) {
            _FadeInOut.Visible = false;
            enabled = false;
        }
    }

    void EvHidingCompleted() {
        Destroy(gameObject);
    }

    public void HideAndDestroy() {
        ParticleSystem[] coParticleSystems = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < coParticleSystems.Length; i++) {
            coParticleSystems[i].playOnAwake = false;
        }

        enabled = true;
    }
}
