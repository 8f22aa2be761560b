// Stand-in for the Mercury particle engine (ProjectMercury), written from its callers: turns the particles' colour round
// the colour wheel by HueShift degrees a second (a turn about the grey axis).
using Microsoft.Xna.Framework;

namespace ProjectMercury.Modifiers
{
	public class HueShiftModifier : Modifier
	{
		static readonly Vector3 GreyAxis = Vector3.Normalize(Vector3.One);

		public float HueShift;

		public override void Process(float elapsedSeconds, ref Particle particle)
		{
			var turn = Quaternion.CreateFromAxisAngle(GreyAxis, MathHelper.ToRadians(HueShift * elapsedSeconds));
			particle.Colour = Vector3.Transform(particle.Colour, turn);
		}
	}
}
