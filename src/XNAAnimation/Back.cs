/*
 * Back ease-in-out: overshoots slightly at both ends, with time counted in halves of the duration.
 */
namespace XNAAnimation {
	public static class Back {
		public static readonly AnimationFunction EaseInOut = (t, b, c, d) => {
			float s = 1.70158f * 1.525f;
			t /= d / 2;
			if (t < 1) {
				return c / 2 * (t * t * ((s + 1) * t - s)) + b;
			}
			t -= 2;
			return c / 2 * (t * t * ((s + 1) * t + s) + 2) + b;
		};
	}
}
