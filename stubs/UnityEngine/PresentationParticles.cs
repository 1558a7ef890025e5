// Stand-in for the Unity engine: ParticleSystem, which keeps its playing state and the particles given to it, and simulates none.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear = 0,
		StopEmitting = 1
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			private Vector3 m_Position;

			public Vector3 position
			{
				get { return m_Position; }
				set { m_Position = value; }
			}
		}

		// Unity's module is a handle on its system: setting a copy's value changes the system.
		public struct EmissionModule
		{
			private readonly ParticleSystem m_ParticleSystem;

			internal EmissionModule(ParticleSystem particleSystem)
			{
				m_ParticleSystem = particleSystem;
			}

			public bool enabled
			{
				get { return m_ParticleSystem != null && m_ParticleSystem.m_EmissionEnabled; }
				set { if (m_ParticleSystem != null) m_ParticleSystem.m_EmissionEnabled = value; }
			}
		}

		private readonly List<Particle> m_Particles = new List<Particle>();
		private bool m_EmissionEnabled = true;
		private bool m_Playing;
		private bool m_Paused;

		public EmissionModule emission
		{
			get { return new EmissionModule(this); }
		}

		public bool isPlaying { get { return m_Playing; } }
		public bool isPaused { get { return m_Paused; } }
		public bool isStopped { get { return !m_Playing && !m_Paused && m_Particles.Count == 0; } }
		public bool isEmitting { get { return m_Playing && m_EmissionEnabled; } }
		public int particleCount { get { return m_Particles.Count; } }

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.m_Playing = true;
				ps.m_Paused = false;
			}
		}

		public void Pause() { Pause(true); }

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (!ps.m_Playing) continue;
				ps.m_Playing = false;
				ps.m_Paused = true;
			}
		}

		public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }

		public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.m_Playing = false;
				ps.m_Paused = false;
				if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.m_Particles.Clear();
			}
		}

		public void Clear() { Clear(true); }

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) ps.m_Particles.Clear();
		}

		// Adds count particles at the system's position.
		public void Emit(int count)
		{
			Particle p = new Particle();
			p.position = transform.position;
			for (int i = 0; i < count; i++) m_Particles.Add(p);
		}

		// Copies the live particles into the array, as many as fit; returns how many were copied.
		public int GetParticles(Particle[] particles)
		{
			if (particles == null) return 0;
			int n = Mathf.Min(particles.Length, m_Particles.Count);
			for (int i = 0; i < n; i++) particles[i] = m_Particles[i];
			return n;
		}

		// Replaces the live particles with the first size entries of the array.
		public void SetParticles(Particle[] particles, int size)
		{
			m_Particles.Clear();
			if (particles == null) return;
			int n = Mathf.Min(Mathf.Max(size, 0), particles.Length);
			for (int i = 0; i < n; i++) m_Particles.Add(particles[i]);
		}

		public void SetParticles(Particle[] particles)
		{
			SetParticles(particles, particles == null ? 0 : particles.Length);
		}

		private IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			if (!withChildren) return new ParticleSystem[] { this };
			return GetComponentsInChildren<ParticleSystem>(true);
		}
	}
}
