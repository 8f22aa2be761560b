// Stand-in for the Mercury particle engine (ProjectMercury), written from its callers: the opacity swings between
// MaximumOpacity and MinimumOpacity, Frequency times a second, from the particle's release.
using System;
using Microsoft.Xna.Framework;

namespace ProjectMercury.Modifiers
{
	public class OpacityOscillator : Modifier
	{
		public float Frequency;
		public float MinimumOpacity;
		public float MaximumOpacity;

		public override void Process(float elapsedSeconds, ref Particle particle)
		{
			float wave = 0.5f + 0.5f * MathF.Cos(MathHelper.TwoPi * Frequency * particle.Seconds);
			particle.Opacity = MathHelper.Lerp(MinimumOpacity, MaximumOpacity, wave);
		}
	}
}
