/*
 * Cubic ease-out: t is shifted into -1..0, ending at b + c.
 */
namespace XNAAnimation {
	public static class Cubic {
		public static readonly AnimationFunction EaseOut = (t, b, c, d) => {
			t = t / d - 1;
			return c * (t * t * t + 1) + b;
		};
	}
}
