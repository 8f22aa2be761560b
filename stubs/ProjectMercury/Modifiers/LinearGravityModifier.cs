// Stand-in for the Mercury particle engine (ProjectMercury), written from its callers: accelerates particles by Gravity
// (pixels per second² for a 1500 pixel wide image, like the release speeds).
using Microsoft.Xna.Framework;
using ProjectMercury.Emitters;

namespace ProjectMercury.Modifiers
{
	public class LinearGravityModifier : Modifier
	{
		public Vector2 Gravity;

		public override void Process(float elapsedSeconds, ref Particle particle)
		{
			particle.Velocity += Gravity * Emitter.VelocityRatio * elapsedSeconds;
		}
	}
}
