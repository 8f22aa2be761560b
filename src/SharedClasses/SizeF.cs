/*
 * Carries a float width and height. The three-argument constructor multiplies both by one scale,
 * and ToString prints them as {Width:w x Height:h}.
 */
namespace SharedClasses
{
	public struct Sizef
	{
		public static Sizef Empty = new Sizef(0, 0);
		public float Width { get; set; }
		public float Height { get; set; }

		public Sizef(float width, float height) : this()
		{
			this.Width = width;
			this.Height = height;
		}

		public Sizef(float width, float height, float scale) : this()
		{
			this.Width = width * scale;
			this.Height = height * scale;
		}

		public override string ToString()
		{
			return string.Format("{{Width:{0} x Height:{1}}}", this.Width, this.Height);
		}
	}
}
