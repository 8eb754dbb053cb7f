/*
 * A floating health readout for one enemy. It detaches from its parent and eases toward the enemy
 * each LateUpdate, while a line points from the panel toward the enemy. Health events update a
 * texture-offset bar and a percent text, show the panel, and schedule a delayed hide unless health
 * is at or below the always-show threshold. When the enemy is destroyed or its references vanish,
 * the panel hides with health at 0. The end of the fade then destroys the GameObject if
 * _DestroyAfterEnemyDestroyed is set.
 */
using UnityEngine;

public class EnemyPanel : MonoBehaviour {
    public Enemy _Enemy;
    public DialogFadeInOut _FadeInOut; ///< Enable/disable visuals. */
    public TextMesh _TextHealthPercent;
    public float _PositionLerp = 0.9f;
    /// @{ Health bar
    public GUILineRenderer _LineToShip;
    public Color _ColorHealthWarning;
    public float _MinHealthPercentToAlwaysShow = 50;
    public float _MinHealthPercentToBlink = 25;
    public float _ActiveTime = 2;
    public bool _DestroyAfterEnemyDestroyed = true;
    public Renderer _RendererHealthBar;
    /// @}

    Material m_COMaterialEnergyLeft; // Texture for the health bar.
    Color m_vColorInitHealthText;
    float m_fHealthPercent = 100;

    Transform m_COTransform; /// To improve performance, this object will not be a children. */
    Transform m_COTransformLineToShip; ///< Mimics this object's position. */

    /** Use this to locate the enemy. */
    public Transform _EnemyTransform;
    public Vector3 _LocalOffset = Vector3.zero;

    /// <summary>
    /// Point 0 stays at the origin and point 1 is rewritten every frame, so no list is built per
    /// frame.
    /// </summary>
    System.Collections.Generic.List<GUILineRenderer.GUILinePoint> m_LinePoints = new System.Collections.Generic.List<GUILineRenderer.GUILinePoint>(); ///< Cache for performance */

    public bool Visible {
        get {
            return(_FadeInOut.Visible);
        }
        set {
            // The panel snaps to the enemy only on a hidden-to-shown change, so the LateUpdate
            // lerp does not slide in from a stale position.
            if (value && !_FadeInOut.Visible) {
                // Very important to start where the enemy is.
                m_COTransform.position = _EnemyTransform.position + _LocalOffset;
            }
            _FadeInOut.Visible = value;
        }
    }

    void Awake() {
        m_COTransform = transform;
        m_COTransformLineToShip = _LineToShip.transform;
        // Unparenting makes the panel position depend only on the lerp, not on the enemy's own
        // motion.
        m_COTransform.parent = null;
        m_vColorInitHealthText = _TextHealthPercent.color;
        // Predefine items of the line to parent.
        m_LinePoints.Add(new GUILineRenderer.GUILinePoint(Vector3.zero, 1));
        m_LinePoints.Add(new GUILineRenderer.GUILinePoint(Vector3.zero, 1));
        m_COMaterialEnergyLeft = _RendererHealthBar.material;

        _Enemy.EventEnemyHealthChanged += EvHealthChanged;
        _Enemy.EventEnemyDestroyed += EvEnemyDestroyed;
        Stage.EventGameOver += EvGameOver;

        _FadeInOut._EvEndHiding += EvEndHiding;
    }

    void OnDestroy() {
        _Enemy.EventEnemyHealthChanged -= EvHealthChanged;
        _Enemy.EventEnemyDestroyed -= EvEnemyDestroyed;
        Stage.EventGameOver -= EvGameOver;
    }

    void LateUpdate() {
        if (_Enemy && _EnemyTransform) {
            // Update position to the enemy
            m_COTransform.position = Vector3.Lerp(m_COTransform.position, _EnemyTransform.position + _LocalOffset, _PositionLerp*Time.deltaTime);

            // Update the line to the enemy
            if (m_LinePoints.Count > 1) {
                Vector3 vDifference = _EnemyTransform.position - m_COTransformLineToShip.position;
                // Dropping y keeps the line on the horizontal plane.
                vDifference.y = 0;

                m_LinePoints[1].pos = vDifference;
                _LineToShip.SetPoints(m_LinePoints);
            }
        } else {
            // A missing enemy or transform counts as destruction, and EvEnemyDestroyed disables
            // this component, so this branch runs once.
            EvEnemyDestroyed(null);
        }
    }

    void EvHealthChanged(float fCurrentHealth, float fMaxHealth) {
        // Zero or negative health is ignored here, so the percent reaches 0 only through
        // EvEnemyDestroyed or EvGameOver.
        if (fCurrentHealth > 0 & fMaxHealth > 0) {
            float fPercent = fCurrentHealth / fMaxHealth;
            SetHealthBar(fPercent);
            Visible = true;
            m_fHealthPercent = fPercent*100;
            // Rounding up keeps a sliver of health from showing 0%: 0.3 of 100 gives "1%".
            _TextHealthPercent.text = Mathf.CeilToInt(m_fHealthPercent) + "%";
            // Just to make it more interesting...
            if (m_fHealthPercent <= _MinHealthPercentToBlink) {
                _TextHealthPercent.color = _ColorHealthWarning;
            } else {
                _TextHealthPercent.color = m_vColorInitHealthText;
            }
            // Unity is not efficient cancelling co-routine, so we need to do all this
            StopAllCoroutines();
            if (CanHide()) {
                StartCoroutine(DelayHide(_ActiveTime));
            }
        }
    }

    void OnEnable() {
    }

    void EvGameOver() {
        Visible = false;
        m_fHealthPercent = 0;
    }

    void EvEnemyDestroyed(Enemy enemy) {
        StopAllCoroutines();
        if (Visible) {
            Visible = false;
            m_fHealthPercent = 0;
            SetHealthBar(0);
            _TextHealthPercent.text = "0%";
        } else {
            // An already hidden panel gets no fade-end event, so the destroy check runs directly.
            EvEndHiding();
        }
        enabled = false;
    }

    System.Collections.IEnumerator DelayHide(float fTime) {
        if (fTime > 0) {
            yield return new WaitForSeconds(fTime);
        }
        // The check is repeated after the wait because EvGameOver can zero the health without
        // stopping this coroutine.
        if (m_fHealthPercent > _MinHealthPercentToAlwaysShow) {
            Visible = false;
        }
    }

    bool CanHide() {
        return(m_fHealthPercent > _MinHealthPercentToAlwaysShow);
    }

    void EvEndHiding() {
        if (m_fHealthPercent <= 0 && _DestroyAfterEnemyDestroyed) {
            Destroy(gameObject);
        }
    }

    void SetHealthBar(float fPercent) {
        // Offset equals fraction minus 0.5: full health gives 0.5 and empty gives -0.5, so the
        // texture moves one whole unit across the range.
        m_COMaterialEnergyLeft.mainTextureOffset = new Vector2(-0.5f + fPercent, 0);
    }

    void OnDrawGizmos() {
        if (_EnemyTransform) {
            Gizmos.DrawSphere(_EnemyTransform.position, 0.2f);
        }
    }
}
