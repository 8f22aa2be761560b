// Stand-in for the Mercury particle engine (ProjectMercury), written from its callers: releases particles along a
// line through the trigger point, straight out from the line (Rectilinear) or in any direction.
using System;
using Microsoft.Xna.Framework;

namespace ProjectMercury.Emitters
{
	public class LineEmitter : Emitter
	{
		public float Length;
		public float Angle;
		public bool Rectilinear;
		public bool EmitBothWays;

		protected override void GenerateOffsetAndForce(out Vector2 offset, out Vector2 force)
		{
			var along = new Vector2(MathF.Cos(Angle), MathF.Sin(Angle));
			offset = along * (VariableFloat.Random.NextSingle() - 0.5f) * Length;

			if (Rectilinear)
			{
				// the side of the line that faces up for Angle 0; the other side too if EmitBothWays
				force = new Vector2(along.Y, -along.X);
				if (EmitBothWays && VariableFloat.Random.Next(2) == 0) force = -force;
			}
			else
				force = RandomDirection();
		}
	}
}
