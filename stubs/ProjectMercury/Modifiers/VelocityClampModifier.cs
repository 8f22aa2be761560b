// Stand-in for the Mercury particle engine (ProjectMercury), written from its callers: keeps particles' speed at most
// MaximumVelocity (for a 1500 pixel wide image, like the release speeds).
using ProjectMercury.Emitters;

namespace ProjectMercury.Modifiers
{
	public class VelocityClampModifier : Modifier
	{
		public float MaximumVelocity;

		public override void Process(float elapsedSeconds, ref Particle particle)
		{
			float maximum = MaximumVelocity * Emitter.VelocityRatio;
			float speed = particle.Velocity.Length();
			if (speed > maximum) particle.Velocity *= maximum / speed;
		}
	}
}
