/*
 * Holds four float edge offsets and combines them edge by edge. The scaling constructor and the *
 * and / operators apply one factor to all four edges, and + sums two margins.
 */
namespace SharedClasses
{
	public struct Margin
	{
		public static Margin Empty = new Margin(0, 0, 0, 0);
		public float Left { get; set; }
		public float Right { get; set; }
		public float Top { get; set; }
		public float Bottom { get; set; }

		/// <summary>
		/// Arguments run left, right, top, bottom, not clockwise.
		/// </summary>
		public Margin(float left, float right, float top, float bottom) : this()
		{
			Left = left;
			Right = right;
			Top = top;
			Bottom = bottom;
		}

		public Margin(float left, float right, float top, float bottom, float scale) : this()
		{
			this.Left = left * scale;
			this.Right = right * scale;
			this.Top = top * scale;
			this.Bottom = bottom * scale;
		}

		public static Margin operator *(Margin margin, float scale)
		{
			return new Margin(margin.Left * scale, margin.Right * scale, margin.Top * scale, margin.Bottom * scale);
		}

		public static Margin operator +(Margin margin, Margin add)
		{
			return new Margin(margin.Left + add.Left, margin.Right + add.Right, margin.Top + add.Top, margin.Bottom + add.Bottom);
		}

		/// <summary>
		/// This is float division, so a zero scale gives infinity or NaN rather than an exception.
		/// </summary>
		public static Margin operator /(Margin margin, float scale)
		{
			return new Margin(margin.Left / scale, margin.Right / scale, margin.Top / scale, margin.Bottom / scale);
		}
	}
}
