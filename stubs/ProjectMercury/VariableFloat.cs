// Stand-in for the Mercury particle engine (ProjectMercury), written from its callers: a release setting, a value
// with a variation to either side.
using System;
using Microsoft.Xna.Framework;

namespace ProjectMercury
{
	public class VariableFloat
	{
		internal static readonly Random Random = new Random();

		public float Value;
		public float Variation;

		internal static float RandomSigned() => Random.NextSingle() * 2f - 1f;

		internal float Sample() => Value + Variation * RandomSigned();
	}

	public class VariableFloat3
	{
		public Vector3 Value;
		public Vector3 Variation;

		internal Vector3 Sample() => Value + Variation * new Vector3(VariableFloat.RandomSigned(), VariableFloat.RandomSigned(), VariableFloat.RandomSigned());
	}
}
