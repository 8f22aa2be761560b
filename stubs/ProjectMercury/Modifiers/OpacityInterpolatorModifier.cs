// Stand-in for the Mercury particle engine (ProjectMercury), written from its callers: sets the opacity from InitialOpacity
// through MiddleOpacity (at MiddlePosition of the life) to FinalOpacity.
namespace ProjectMercury.Modifiers
{
	public class OpacityInterpolatorModifier : Modifier
	{
		public float InitialOpacity;
		public float MiddleOpacity;
		public float MiddlePosition;
		public float FinalOpacity;

		public override void Process(float elapsedSeconds, ref Particle particle)
		{
			particle.Opacity = ScaleInterpolatorModifier.Interpolate(InitialOpacity, MiddleOpacity, FinalOpacity, MiddlePosition, particle.Age);
		}
	}
}
