namespace XNAAnimation {
	public static class Quadratic {
		/// <summary>
		/// Reaches 75% of the change at half time: t = d/2 gives b + 0.75c.
		/// </summary>
		public static readonly AnimationFunction EaseOut = (t, b, c, d) => {
			t /= d;
			return -c * t * (t - 2) + b;
		};
	}
}
