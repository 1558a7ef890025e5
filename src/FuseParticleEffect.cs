/*
 * Runs a pooled particle effect. One second after InitEffect(Vector3), it stops emitting and pulls
 * its live particles toward the target point over about one second of unscaled time.
 */
using System.Collections;
using UnityEngine;

public class FuseParticleEffect : ReturnParticleSysToPool
{
	private Vector3 targetPosition;

	private ParticleSystem particleSystem;

	private WaitForSecondsRealtime waitTime;

	public void InitEffect(Vector3 targetPos)
	{
		// Built once from the frame delta at init and reused for every step.
		waitTime = new WaitForSecondsRealtime(Time.unscaledDeltaTime);
		targetPosition = targetPos;
		particleSystem = GetComponent<ParticleSystem>();
		InitEffect();
		StartCoroutine(Implode());
	}

	private IEnumerator Implode()
	{
		yield return new WaitForSeconds(1f);
		particleSystem.Stop();
		ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleSystem.particleCount];
		int count = particleSystem.GetParticles(particles);
		float elapsed = 0f;
		while (elapsed < 1f)
		{
			for (int i = 0; i < count; i++)
			{
				// Lerp with a growing t moves each particle by that fraction of its remaining gap,
				// e.g. at 0.5 it covers half, so the pull speeds up.
				particles[i].position = Vector3.Lerp(particles[i].position, targetPosition, elapsed);
			}
			particleSystem.SetParticles(particles, count);
			elapsed += Time.unscaledDeltaTime;
			yield return waitTime;
		}
	}
}
