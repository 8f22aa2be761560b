using Microsoft.Xna.Framework;
using SharedClasses;
using Xunit;

namespace FaceArt.Tests
{
	public class CoreTypesTests
	{
		[Fact]
		public void TapHitsButtonRectOnlyInside()
		{
			// every control hit-tests a touch with its scaled Rectf.Contains
			var rectf = new Rectanglef(10, 20, 100, 40).Scale(2);
			Assert.True(rectf.Contains(new Vector2(20, 40)));
			Assert.True(rectf.Contains(new Vector2(219.9f, 119.9f)));
			// The right edge x = 220 is outside; the left and top edges are inside.
			Assert.False(rectf.Contains(new Vector2(220, 60)));
			// The point y = 39.9 lies just above the top edge y = 40.
			Assert.False(rectf.Contains(new Vector2(100, 39.9f)));
			Assert.Equal(new Vector2(120, 80), rectf.Center);
		}

		[Fact]
		public void RectsIntersectOnlyWhenTheyOverlap()
		{
			// PerPixelCollision tests the bounding rects of two stickers first
			var a = new Rectanglef(0, 0, 10, 10);
			Assert.True(a.Intersects(new Rectanglef(9, 9, 5, 5)));
			// This rect starts at a's right edge, x = 10, so it only touches a.
			Assert.False(a.Intersects(new Rectanglef(10, 0, 5, 5)));
			Assert.True(a.Contains(new Rectanglef(0, 0, 10, 10)));
			// This rect reaches x = 11, past a's right edge.
			Assert.False(a.Contains(new Rectanglef(1, 1, 10, 2)));
		}

		[Fact]
		public void PaletteColourRoundTrips()
		{
			// the solid-colour palettes store ColorFromHSV as ints and read them back as RGB bytes and HSB
			int c = Extensions.ColorFromHSV(120, 1, 1).Color_ToInt();
			Assert.Equal(new Color(0, 255, 0), c.ToColor());
			Assert.Equal(new byte[] { 0, 255, 0 }, c.ToByteArray());
			// The hue comes back as a fraction of a turn: 120 / 360 = 1/3.
			Assert.Equal(new float[] { 1 / 3f, 1, 1 }, c.ToColor().ToHsb());
		}
	}
}
