/*
 * A float rectangle with derived edges, centre, uniform scaling and hit tests, used for UI layout
 * that is later multiplied by a scale factor.
 */
using Microsoft.Xna.Framework;

namespace SharedClasses
{
	public struct Rectanglef
	{
		public static Rectanglef Empty = new Rectanglef(0, 0, 0, 0);
		public float X { get; set; }
		public float Y { get; set; }
		public float Width { get; set; }
		public float Height { get; set; }

		public float Left { get { return X; } }
		public float Right { get { return X + Width; } }
		public float Top { get { return Y; } }
		public float Bottom { get { return Y + Height; } }

		public Vector2 Location { get { return new Vector2(X, Y); } }
		public Vector2 Center { get { return new Vector2(X + Width / 2, Y + Height / 2); } }

		/// <summary>
		/// The this() call initialises every field first, which lets the constructor assign the
		/// auto-properties of the struct.
		/// </summary>
		public Rectanglef(float x, float y, float width, float height) : this()
		{
			this.X = x;
			this.Y = y;
			this.Width = width;
			this.Height = height;
		}

		/// <summary>
		/// Position is multiplied as well as size, so the rectangle scales about (0, 0), not about
		/// its own corner.
		/// </summary>
		public Rectanglef Scale(float scale)
		{
			return new Rectanglef(X * scale, Y * scale, Width * scale, Height * scale);
		}

		public bool Contains(Vector2 point)
		{
			// Half-open test: the left and top edges count as inside, the right and bottom edges
			// do not.
			return X <= point.X && point.X < Right && Y <= point.Y && point.Y < Bottom;
		}

		public bool Contains(Rectanglef rect)
		{
			return X <= rect.X && rect.Right <= Right && Y <= rect.Y && rect.Bottom <= Bottom;
		}

		public bool Intersects(Rectanglef rect)
		{
			// Strict comparisons mean rectangles that only share an edge do not intersect.
			return rect.Left < Right && Left < rect.Right && rect.Top < Bottom && Top < rect.Bottom;
		}
	}
}
