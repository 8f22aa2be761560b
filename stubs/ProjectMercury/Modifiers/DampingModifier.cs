// Stand-in for the Mercury particle engine (ProjectMercury), written from its callers: slows particles down by
// DampingCoefficient per second (a negative coefficient speeds them up).
using System;

namespace ProjectMercury.Modifiers
{
	public class DampingModifier : Modifier
	{
		public float DampingCoefficient;

		public override void Process(float elapsedSeconds, ref Particle particle)
		{
			particle.Velocity *= MathF.Exp(-DampingCoefficient * elapsedSeconds);
		}
	}
}
