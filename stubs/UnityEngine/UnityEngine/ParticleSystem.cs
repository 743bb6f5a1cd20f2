// Stand-in for the engine's ParticleSystem: draws nothing. It keeps the particles the game emits,
// up to its maximum; Simulate moves them along their velocity and ages them, and they die when
// their lifetime runs out.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        const float DefaultLifetime = 5f;

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public Color32 startColor { get; set; }
            public float startSize { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
        }

        public struct EmitParams
        {
            internal bool m_colorSet;
            internal bool m_sizeSet;
            Color32 m_startColor;
            float m_startSize;

            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }

            public float startSize
            {
                get { return m_startSize; }
                set
                {
                    m_startSize = value;
                    m_sizeSet = true;
                }
            }

            public Color32 startColor
            {
                get { return m_startColor; }
                set
                {
                    m_startColor = value;
                    m_colorSet = true;
                }
            }
        }

        // A view of the system's main settings, as the engine gives it: setting through a copy
        // changes the system.
        public struct MainModule
        {
            readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem system)
            {
                m_system = system;
            }

            public int maxParticles
            {
                get { return m_system.m_maxParticles; }
                set { m_system.m_maxParticles = value; }
            }
        }

        readonly List<Particle> m_particles = new List<Particle>();
        int m_maxParticles = 1000;

        public MainModule main => new MainModule(this);

        // Particles move only when the game calls Simulate, so these start and stop nothing.
        public void Play()
        {
        }

        public void Pause()
        {
        }

        public void Stop()
        {
        }

        public void Clear()
        {
            m_particles.Clear();
        }

        public void Emit(EmitParams emitParams, int count)
        {
            for (int i = 0; i < count && m_particles.Count < m_maxParticles; i++)
            {
                Particle p = new Particle();
                p.position = emitParams.position;
                p.velocity = emitParams.velocity;
                p.startColor = emitParams.m_colorSet ? emitParams.startColor : new Color32(255, 255, 255, 255);
                p.startSize = emitParams.m_sizeSet ? emitParams.startSize : 1f;
                p.startLifetime = DefaultLifetime;
                p.remainingLifetime = DefaultLifetime;
                m_particles.Add(p);
            }
        }

        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            if (restart)
                m_particles.Clear();
            for (int i = m_particles.Count - 1; i >= 0; i--)
            {
                Particle p = m_particles[i];
                p.remainingLifetime -= t;
                if (p.remainingLifetime <= 0f)
                {
                    m_particles.RemoveAt(i);
                    continue;
                }
                p.position += p.velocity * t;
                m_particles[i] = p;
            }
        }

        public int GetParticles(Particle[] particles)
        {
            int count = System.Math.Min(particles.Length, m_particles.Count);
            m_particles.CopyTo(0, particles, 0, count);
            return count;
        }

        // As in the engine, a particle set with no lifetime left is removed.
        public void SetParticles(Particle[] particles, int size)
        {
            m_particles.Clear();
            for (int i = 0; i < size && i < particles.Length; i++)
            {
                if (particles[i].remainingLifetime > 0f)
                    m_particles.Add(particles[i]);
            }
        }
    }
}
