// Stand-in for the Mercury particle engine (ProjectMercury), written from its callers: releases particles from the
// trigger point within ConeAngle around Direction (radians, 0 = right).
using System;
using Microsoft.Xna.Framework;

namespace ProjectMercury.Emitters
{
	public class ConeEmitter : Emitter
	{
		public float Direction;
		public float ConeAngle;

		protected override void GenerateOffsetAndForce(out Vector2 offset, out Vector2 force)
		{
			float angle = Direction + ConeAngle * (VariableFloat.Random.NextSingle() - 0.5f);
			offset = Vector2.Zero;
			force = new Vector2(MathF.Cos(angle), MathF.Sin(angle));
		}
	}
}
