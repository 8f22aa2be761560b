// Stand-in for the Mercury particle engine (ProjectMercury), written from its callers: spins particles at RotationRate
// (radians per second); on each update a particle reverses its spin with a chance of 1 in MaxInvertRate.
using ProjectMercury.Emitters;

namespace ProjectMercury.Modifiers
{
	public class RotationModifier : Modifier
	{
		public float RotationRate;
		public int MaxInvertRate;

		public override void Process(float elapsedSeconds, ref Particle particle)
		{
			if (VariableFloat.Random.Next(MaxInvertRate) == 0) particle.Spin = -particle.Spin;
			particle.Rotation += RotationRate * particle.Spin * elapsedSeconds;
		}
	}
}
