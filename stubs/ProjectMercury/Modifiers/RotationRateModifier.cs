// Stand-in for the Mercury particle engine (ProjectMercury), written from its callers: spins particles at a rate going
// from InitialRate to FinalRate (radians per second) over their life.
using Microsoft.Xna.Framework;

namespace ProjectMercury.Modifiers
{
	public class RotationRateModifier : Modifier
	{
		public float InitialRate;
		public float FinalRate;

		public override void Process(float elapsedSeconds, ref Particle particle)
		{
			particle.Rotation += MathHelper.Lerp(InitialRate, FinalRate, particle.Age) * elapsedSeconds;
		}
	}
}
