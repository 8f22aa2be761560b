// Stand-in for the Mercury particle engine (ProjectMercury), written from its callers: sets the size from InitialScale
// through MiddleScale (at MiddlePosition of the life) to FinalScale.
using Microsoft.Xna.Framework;

namespace ProjectMercury.Modifiers
{
	public class ScaleInterpolatorModifier : Modifier
	{
		public float InitialScale;
		public float MiddleScale;
		public float MiddlePosition;
		public float FinalScale;

		public override void Process(float elapsedSeconds, ref Particle particle)
		{
			particle.Scale = Interpolate(InitialScale, MiddleScale, FinalScale, MiddlePosition, particle.Age);
		}

		internal static float Interpolate(float initial, float middle, float final, float middlePosition, float age)
		{
			return age < middlePosition
				? MathHelper.Lerp(initial, middle, age / middlePosition)
				: MathHelper.Lerp(middle, final, (age - middlePosition) / (1f - middlePosition));
		}
	}
}
