/*
 * Scales the object uniformly along _Animation over normalized time from 0 to 1, advanced at
 * _Speed per second and multiplied by a base scale that Scale can replace. The component disables
 * itself once the curve reaches its end.
 */
using UnityEngine;

public class BulletScaleAnimation : MonoBehaviour
{
    public AnimationCurve _Animation;
    float m_fTimer = 0.0f;
    Transform m_CoTransform;
    public float _Speed = 1.0f;
    public float _BaseScale = 1.0f;
    float m_fScale = 1.0f;

    public float Scale
    {
        // For example, Scale = 2 with a _BaseScale of 1.5 gives a multiplier of 3, used from the
        // next Update.
        set { m_fScale = value * _BaseScale; }
    }

    // Use this for initialization
    void Awake()
    {
        m_CoTransform = transform;
        m_fScale = _BaseScale;
        // This first value is the raw curve value at time 0, not multiplied by the base scale.
        SetScale(_Animation.Evaluate(0.0f));
    }

    // Update is called once per frame
    void Update()
    {
        m_fTimer += _Speed * Time.deltaTime;
        // The clamp holds the final frame at the curve's end. For example, a _Speed of 2 reaches 1
        // after half a second.
        float fScale = _Animation.Evaluate(Mathf.Clamp01(m_fTimer));
        SetScale(fScale * m_fScale);

        if (m_fTimer >= 1.0f)
            enabled = false;
    }

    void SetScale(float fScale)
    {
        m_CoTransform.localScale = Vector3.one * fScale;
    }
}
