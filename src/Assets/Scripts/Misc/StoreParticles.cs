/*
 * Saves the particles of the ParticleSystem on the same object into a serializable array, and
 * restores them when the object wakes. From the editor context menu, Random Emit clears the system
 * and emits a fresh batch, and Store copies up to 100 live particles into particles, field by
 * field. On Awake, any stored entries are turned back into particles, looping is switched off and
 * the particles are injected, so the system starts from the saved state.
 */
using UnityEngine;

public class StoreParticles : MonoBehaviour
{
    [System.Serializable]
    public class ParticleSave
    {
        public float               	angularVelocity;
        public Color32 	            color;
        public float               	lifetime;
        public Vector3             	position;
        public uint                	randomSeed;
        public float               	rotation;
        public float               	size;
        public float               	startLifetime;
        public Vector3             	velocity;
    }

    public ParticleSave[] particles;

    void Awake()
    {
        // An unset or empty array leaves the system untouched, so it runs with its own emission
        // settings.
        if (particles != null && particles.Length > 0)
        {
            int particlesCount = particles.Length;

            ParticleSystem.Particle[] gpParticles = new ParticleSystem.Particle[particlesCount];

            for (int i = 0; i < particlesCount; ++i)
            {
                ParticleSave sparticle = particles[i];

                gpParticles[i] = new ParticleSystem.Particle();
                gpParticles[i].angularVelocity = sparticle.angularVelocity;
                gpParticles[i].color = sparticle.color;
                gpParticles[i].lifetime = sparticle.lifetime;
                gpParticles[i].position = sparticle.position;
                gpParticles[i].randomSeed = sparticle.randomSeed;
                gpParticles[i].rotation = sparticle.rotation;
                gpParticles[i].size = sparticle.size;
                gpParticles[i].startLifetime = sparticle.startLifetime;
                gpParticles[i].velocity = sparticle.velocity;
            }

            particleSystem.loop = false;
            particleSystem.SetParticles(gpParticles, particlesCount);
        }
    }

    [ContextMenu("Random Emit")]
    void Emit()
    {
        particleSystem.SetParticles(new ParticleSystem.Particle[0], 0);
        particleSystem.Emit(1000);
    }

    [ContextMenu("Store")]
    void Store()
    {
        // The fixed buffer caps the snapshot. After Random Emit's 1000 particles, GetParticles
        // copies at most 100 and returns that count, so particles gets at most 100 entries.
        ParticleSystem.Particle[] gpParticles = new ParticleSystem.Particle[100];
        int nNumber = particleSystem.GetParticles(gpParticles);

        particles = new ParticleSave[nNumber];

        for (int i = 0; i < nNumber; ++i)
        {
            ParticleSystem.Particle pparticle = gpParticles[i];

            particles[i] = new ParticleSave();
            particles[i].angularVelocity = pparticle.angularVelocity;
            particles[i].color = pparticle.color;
            particles[i].lifetime = pparticle.lifetime;
            particles[i].position = pparticle.position;
            particles[i].randomSeed = pparticle.randomSeed;
            particles[i].rotation = pparticle.rotation;
            particles[i].size = pparticle.size;
            particles[i].startLifetime = pparticle.startLifetime;
            particles[i].velocity = pparticle.velocity;
        }
    }
}
