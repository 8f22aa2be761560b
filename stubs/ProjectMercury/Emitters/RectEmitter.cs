// Stand-in for the Mercury particle engine (ProjectMercury), written from its callers: releases particles inside a
// rectangle centred on the trigger point (or on its border if Frame), turned by Rotation, in any direction.
using Microsoft.Xna.Framework;

namespace ProjectMercury.Emitters
{
	public class RectEmitter : Emitter
	{
		public float Width;
		public float Height;
		public float Rotation;
		public bool Frame;

		protected override void GenerateOffsetAndForce(out Vector2 offset, out Vector2 force)
		{
			var random = VariableFloat.Random;
			var point = new Vector2((random.NextSingle() - 0.5f) * Width, (random.NextSingle() - 0.5f) * Height);
			if (Frame)
			{
				// move the point onto a side, each side as likely as its length
				if (random.NextSingle() * (Width + Height) < Width) point.Y = (random.Next(2) - 0.5f) * Height;
				else point.X = (random.Next(2) - 0.5f) * Width;
			}
			offset = Vector2.Transform(point, Matrix.CreateRotationZ(Rotation));
			force = RandomDirection();
		}
	}
}
