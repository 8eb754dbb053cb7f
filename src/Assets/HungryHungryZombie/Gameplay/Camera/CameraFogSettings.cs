/*
 * Gives this camera its own fog setting by swapping RenderSettings.fog before it renders and
 * restoring it afterward.
 */
using UnityEngine;

public class CameraFogSettings : MonoBehaviour {

    public bool _FogEnabled = false;

    private bool m_bRevertFogState;

    private void OnPreRender()
    {
        m_bRevertFogState    = RenderSettings.fog;
        RenderSettings.fog   = _FogEnabled;
    }

    private void OnPostRender()
    {
        RenderSettings.fog   = m_bRevertFogState;
    }
}
