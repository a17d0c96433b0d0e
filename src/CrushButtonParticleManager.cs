/*
 * Play restarts each particle system: Stop and Clear come before Play, so earlier particles vanish
 * and the effect starts from an empty state.
 */
using UnityEngine;
public class CrushButtonParticleManager : MonoBehaviour
{
	public ParticleSystem[] particles;
	public void Play()
	{
		for (int i = 0; i < this.particles.Length; i++)
		{
			this.PlayParticle(this.particles[i]);
		}
	}
	public void Stop()
	{
		for (int i = 0; i < this.particles.Length; i++)
		{
			this.StopParticle(this.particles[i]);
		}
	}
	private void PlayParticle(ParticleSystem particle)
	{
		particle.Stop();
		particle.Clear();
		particle.Play();
	}
	private void StopParticle(ParticleSystem particle)
	{
		particle.Stop();
	}
}
