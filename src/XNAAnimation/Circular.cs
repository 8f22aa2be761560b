/*
 * Circular ease-out: fast at first, flattening out at b + c.
 */
using System;

namespace XNAAnimation {
	public static class Circular {
		public static readonly AnimationFunction EaseOut = (t, b, c, d) => {
			t = t / d - 1;
			return c * (float)Math.Sqrt(1 - t * t) + b;
		};
	}
}
