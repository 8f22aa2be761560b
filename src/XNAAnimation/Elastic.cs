/*
 * Elastic easings that oscillate around the start or target with exponentially growing or
 * shrinking amplitude. Each returns exactly b at t 0 and b + c once t reaches d, skipping the sine
 * there. The period p is 0.3 of the duration (0.45 for in-out), and s = p/4 sets the phase.
 */
using System;

namespace XNAAnimation {
	public static class Elastic {
		public static readonly AnimationFunction EaseIn = (t, b, c, d) => {
			if (t == 0) {
				return b;
			}
			t /= d;
			if (t >= 1) {
				return b + c;
			}
			float p = d * .3f;
			float s = p / 4;
			t -= 1;
			return -(c * (float)Math.Pow(2, 10 * t) * (float)Math.Sin((t * d - s) * (2 * Math.PI) / p)) + b;
		};

		public static readonly AnimationFunction EaseOut = (t, b, c, d) => {
			if (t == 0) {
				return b;
			}
			t /= d;
			if (t >= 1) {
				return b + c;
			}
			float p = d * .3f;
			float s = p / 4;
			return c * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t * d - s) * (2 * Math.PI) / p) + c + b;
		};

		public static readonly AnimationFunction EaseInOut = (t, b, c, d) => {
			if (t == 0) {
				return b;
			}
			// In-out measures t in half durations, so 0..1 is the first half and 2 is the end.
			t /= d / 2;
			if (t >= 2) {
				return b + c;
			}
			float p = d * (.3f * 1.5f);
			float s = p / 4;
			t -= 1;
			if (t < 0) {
				return -.5f * (c * (float)Math.Pow(2, 10 * t) * (float)Math.Sin((t * d - s) * (2 * Math.PI) / p)) + b;
			}
			return c * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t * d - s) * (2 * Math.PI) / p) * .5f + c + b;
		};
	}
}
