/*
 * Drives a translucent shield mesh through per-vertex alpha. Trigger hits raise alpha around the
 * contact point, Update lowers it back toward _IdleAlpha, and Fadeout dissolves the whole field
 * through the material's _DissolveAmount. A small state enum picks which of these Update runs, and
 * IDLE runs neither.
 */
using UnityEngine;

public class ForceField : MonoBehaviour
{
    public float _FadingSpeed = 0.01f;
    public float _IdleAlpha = 0.1f;

    public float _HitPower = 20f;
    public float _HitRadius = 3f;
    public float _FadeoutTime = 1f;

    public ParticleSystem _ParticleHitFX;
    public MeshFilter _Mesh;
    private Transform m_MeshTransform;

    private EFieldState m_eState = EFieldState.IDLE;

    public Renderer _Renderer;
    public Collider _Collider;
    public AudioSource _Sound;

    private float m_fFadeoutPhase = 0.0f;




    private void Start()
    {
        // Cached for Hit, which uses it to convert mesh vertices into world space.
        m_MeshTransform = _Mesh.transform;
        SetAlpha(_IdleAlpha);
    }

    private void OnTriggerEnter(Collider other)
    {
        _ParticleHitFX.transform.position = other.transform.position;
        _ParticleHitFX.Emit(1);
        Hit(other.transform.position, _HitPower, _HitRadius);
    }


    public void Fadeout()
    {
        _Collider.enabled = false;
        // Every vertex goes to full alpha before the dissolve starts, and the disabled collider
        // stops any further trigger hits.
        SetAlpha(1f);

        m_fFadeoutPhase = 0f;
        m_eState = EFieldState.FADING;
        _Sound.Play();
    }


    void Update()
    {
        if (m_eState == EFieldState.UPDATING)
        {
            UpdateMesh();
        }
        else if (m_eState == EFieldState.FADING)
        {
            UpdateMaterial();
        }
    }

    void UpdateMaterial()
    {
        // The phase goes from 0 to 1 over _FadeoutTime seconds. With 1 second at 60 fps, it grows
        // by about 0.0167 per frame.
        m_fFadeoutPhase += Time.deltaTime / _FadeoutTime;

        _Renderer.material.SetFloat("_DissolveAmount", m_fFadeoutPhase);

        if (m_fFadeoutPhase >= 1f)
        {
            m_eState = EFieldState.IDLE;
            // Turning the component off stops Update altogether once the dissolve completes.
            enabled = false;
        }

    }

    void FixedUpdate()
    {
        transform.position = transform.position;
    }
    
    private void Hit(Vector3 position, float power, float radius)
    {
        Vector3[] vertices = _Mesh.mesh.vertices;

        Color[] vertexColor = _Mesh.mesh.colors;

        for (int i = 0; i < vertices.Length; i++)
        {
            // The squared distance is tested against radius. With radius 3, a vertex 1.5 units
            // away gives 2.25, so its alpha rises by 20 * ((3 - 2.25) / 3)^3 ≈ 0.31.
            float vertexDistanceToHit = (position - m_MeshTransform.TransformPoint(vertices[i])).sqrMagnitude;

            if (vertexDistanceToHit < radius)
            {
                // Any vertex in range switches the field to UPDATING, so UpdateMesh starts the
                // decay on the next frame.
                m_eState = EFieldState.UPDATING;
                vertexColor[i].a += power * Mathf.Pow((radius - vertexDistanceToHit) / radius, 3);
            }
        }

        _Mesh.mesh.colors = vertexColor;
    }

    private void SetAlpha(float fAlpha)
    {
        Color[] vertexColor = _Mesh.mesh.colors;

        for (int i = 0; i < vertexColor.Length; i++)
        {
            vertexColor[i].a = fAlpha;
        }

        _Mesh.mesh.colors = vertexColor;
    }

    void UpdateMesh()
    {
        // Assumes IDLE first. The state stays UPDATING only while some vertex is still above
        // _IdleAlpha, so the decay stops by itself.
        m_eState = EFieldState.IDLE;
        Color[] vertexColor = _Mesh.mesh.colors;

        for (int i = 0; i < vertexColor.Length; i++)
        {
            if (vertexColor[i].a > _IdleAlpha)
            {
                m_eState = EFieldState.UPDATING;
                vertexColor[i].a -= _FadingSpeed * Time.deltaTime;
            }
        }

        _Mesh.mesh.colors = vertexColor;
    }

    enum EFieldState
    {
        IDLE, UPDATING, FADING
    }
}
