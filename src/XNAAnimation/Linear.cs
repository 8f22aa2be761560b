namespace XNAAnimation {
	public static class Linear {
		/// <summary>
		/// d must be nonzero; t = d/4 gives b + c/4.
		/// </summary>
		public static readonly AnimationFunction EaseNone = (t, b, c, d) => {
			return c * t / d + b;
		};
	}
}
