/*
 * Switches a particle system's emission through its enableEmission property.
 */
using UnityEngine;

public static class ParticlesHelper
{
	public static void SetEmissionEnabled(ParticleSystem particles, bool enabled)
	{
		particles.enableEmission = enabled;
	}
}
