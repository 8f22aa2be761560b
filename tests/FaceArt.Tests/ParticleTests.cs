using Microsoft.Xna.Framework;
using ProjectMercury;
using Xunit;

namespace FaceArt.Tests
{
	public class ParticleTests
	{
		[Fact]
		public void TriggeredEffectReleasesParticlesThatMoveAndDie()
		{
			// the particle brushes take their effects from Particles, as UIImageParticleMaskView does
			ParticleEffect effect = new Particles().GetParticle("Heart");
			effect.Initialise();
			effect.Trigger(new Vector2(100, 100));
			effect.Update(1f / 60);

			var emitter = effect[0];
			// Heart releases one particle per trigger.
			Assert.Equal(1, emitter.ActiveParticlesCount);
			Vector2 released = emitter.Particles[0].Position;

			// At 1 s + 1/60 s the particle is still within its Term, so it stays live and has
			// moved.
			effect.Update(1f);
			Assert.Equal(1, emitter.ActiveParticlesCount);
			Assert.NotEqual(released, emitter.Particles[0].Position);

			// The particle has now lived 5 s + 1/60 s in all, which is past the Term.
			effect.Update(4f); // past its Term of 5 seconds
			Assert.Equal(0, emitter.ActiveParticlesCount);
		}
	}
}
