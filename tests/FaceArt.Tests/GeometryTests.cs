/*
 * Checks that GetRotatedSize keeps a 200 by 100 size as it is unturned and gives a square box at
 * 45 degrees.
 */
using System;
using Microsoft.Xna.Framework;
using SharedClasses;
using Xunit;

namespace FaceArt.Tests
{
	public class GeometryTests
	{
		[Fact]
		public void RotatedSizeHoldsTheTurnedPhoto()
		{
			// RotateComp and StraightenComp size the turned photo with this
			var size = PointToPoint.GetRotatedSize(200, 100, 0);
			Assert.Equal(200, size.Width);
			Assert.Equal(100, size.Height);

			var half = PointToPoint.GetRotatedSize(200, 100, MathHelper.PiOver4);
			// (200 + 100) / √2 ≈ 212.13, so both sides come to 213.
			Assert.Equal((float)Math.Ceiling(300 / Math.Sqrt(2)), half.Width);
			Assert.Equal(half.Width, half.Height);
		}
	}
}
