/*
 * A virtual on-screen joystick. Enable moves the base to the touch point and subscribes to
 * GameInput touch events for that touch ID. As the touch moves, the thumb follows it but is kept
 * within Radius, and the offset, scaled to the unit circle, is broadcast through
 * EventInputChanged. On release the output returns to zero, the event fires once more and the
 * subscriptions are dropped. Position() applies DeadZone only when polled.
 */
using UnityEngine;

public class EasyJoystick : MonoBehaviour {
    public Camera GuiCamera;
    public float DeadZone;
    public Transform Thumb;
    public Renderer BackgroundRenderer;
    public Renderer ThumbRenderer;
    public bool EmulateWithInputAxes;
    // UI
    public TButton _Btn;

    public float Radius = 1f;

    static public event System.Action<Vector3> EventInputChanged;

    Transform m_CoTransform;
    Vector3 m_vTouchPosition;
    Vector2 m_vOutputPosition;
    int m_nTouchId = -1;

    void Awake() {
        m_CoTransform = transform;
        _Btn.Visible = false;
        // Radius is scaled once by the world x scale, so Radius 1 with lossyScale.x 0.5 clamps the
        // thumb at 0.5 world units.
        Radius *= m_CoTransform.lossyScale.x;
    }

    void OnDestroy() {
        UnregisterInputs();
    }

    public Vector2 Position() {
        // Offsets with magnitude at or below DeadZone read as zero, and the result never exceeds
        // magnitude 1 because the thumb is clamped to Radius.
        return m_vOutputPosition.magnitude > DeadZone ? m_vOutputPosition : Vector2.zero;
    }

    void OnDrawGizmos() {
        Gizmos.DrawWireSphere (transform.position, Radius * transform.lossyScale.x);
    }

    public void Enable(int nTouchID) {
        _Btn.Visible = true;
        RegisterInputs();
        EvTouchDown(nTouchID);
    }

    public void Disable() {
        _Btn.Visible = false;
        UnregisterInputs ();
    }

    void EvTouchDown(int nTouchID) {
        m_nTouchId = nTouchID;
        m_CoTransform.position = GuiCamera.ScreenToWorldPoint(new Vector3(GameInput.GetPosition(nTouchID).x, GameInput.GetPosition(nTouchID).y, m_CoTransform.position.z));
        Thumb.position = new Vector3(m_CoTransform.position.x, m_CoTransform.position.y, Thumb.position.z);
    }

    void EvTouchPressed(int nTouchID) {
        if (m_nTouchId == nTouchID) {
            m_vTouchPosition = GuiCamera.ScreenToWorldPoint(new Vector3(GameInput.GetPosition(m_nTouchId).x, GameInput.GetPosition(m_nTouchId).y, m_CoTransform.position.z));
            // Squared distances avoid a square root. Outside the circle, the thumb sits on the rim
            // along the touch direction.
            if ((m_vTouchPosition - m_CoTransform.position).sqrMagnitude < Radius*Radius) {
                Thumb.position = new Vector3(m_vTouchPosition.x, m_vTouchPosition.y, Thumb.position.z);
            } else {
                Thumb.position = m_CoTransform.position + (m_vTouchPosition - m_CoTransform.position).normalized*Radius;
            }
            // Dividing by Radius maps the offset into [-1, 1]: a thumb 0.25 to the right with
            // Radius 0.5 gives x = 0.5.
            m_vOutputPosition.x = (Thumb.position.x - m_CoTransform.position.x)/Radius;
            m_vOutputPosition.y = (Thumb.position.y - m_CoTransform.position.y)/Radius;
            if (EventInputChanged != null) {
                EventInputChanged(m_vOutputPosition);
            }
        }
    }

    void EvTouchUp(int nTouchID) {
        if (m_nTouchId == nTouchID) {
            m_vOutputPosition = Vector2.zero;
            Thumb.position = m_CoTransform.position;
            m_nTouchId = -1;
            if (EventInputChanged != null) {
                EventInputChanged(m_vOutputPosition);
            }

            UnregisterInputs();
            _Btn.Visible = false;
        }
    }

    void RegisterInputs() {
        // Removing the handlers first keeps repeated Enable calls from subscribing twice.
        UnregisterInputs();
        GameInput.EventTouchPressed += EvTouchPressed;
        GameInput.EventTouchUp += EvTouchUp;
    }

    public void UnregisterInputs() {
        GameInput.EventTouchPressed -= EvTouchPressed;
        GameInput.EventTouchUp -= EvTouchUp;
    }
}
