using UnityEngine;

public class CameraZoom : MonoBehaviour
{
    private Transform m_CoTransform;

    public float _DistanceScaleIfCrossed = 1.0f;

    public AnimationCurve   _ZoomAnimation;

    public float    _TargetFov;
    public float    _Range;
    public float    _ZoomFadeRange;
    public float    _SmoothTime;

    private Transform CoTransform
    {
        get
        {
            if (!m_CoTransform)
            {
                m_CoTransform = transform;
            }

            return m_CoTransform;
        }
    }

    private void Update()
    {
        int   zCurrGround = GameCamera.singleton.DistanceToFastPos(CoTransform.position.z);
        int   zDiff = GameCamera.singleton.fast_pos - zCurrGround;

        if (zDiff < 10 && zDiff > -12)
        {
            Vector3 v_cam_main_plane_pos = GameCamera.singleton.GetMainPlanePosition(CoTransform.position);
            float d = (Player.singleton.Position - v_cam_main_plane_pos).magnitude;

            //  Special handling for very close planes that will disappear due to their position
            //  The plane is considered close when its Z is greater than the player Z position
            float zDist = Player.singleton.Position.z - v_cam_main_plane_pos.z;
            float sDistance = zDist >= 0.0f ? _DistanceScaleIfCrossed : 1.0f;

            float t = 1.0f - Mathf.Clamp01(Mathf.InverseLerp(_Range, _ZoomFadeRange, sDistance * d));

            //Remap the t parameter using the animation curve
            t = _ZoomAnimation.Evaluate(t);

            GameCamera.singleton.SetFov(_TargetFov, t, _SmoothTime);
        }
    }

    private void OnDisable()
    {
        GameCamera.singleton.SetFov(_TargetFov, 0.0f, 0.5f);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(CoTransform.position, _Range);
    }
}
