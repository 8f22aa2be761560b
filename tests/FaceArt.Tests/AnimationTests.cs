/*
 * Steps a Vector2Animation from (0, 800) to zero over 0.5 seconds, one 1/60-second frame per
 * Update, then checks the first frame, the Finished event and the frame count.
 */
using System;
using Microsoft.Xna.Framework;
using XNAAnimation;
using Xunit;

namespace FaceArt.Tests
{
	public class AnimationTests
	{
		[Fact]
		public void SlideRunsFromStartToEndAndFinishes()
		{
			// the menus slide in this way: Init, then Update(gameTime) every frame until Finished
			var f = Elastic.EaseOut;
			var slide = new Vector2Animation();
			bool finished = false;
			slide.Finished += (s, e) => finished = true;
			slide.Init(new Vector2(0, 800), Vector2.Zero, f, 0.5f, false, false, 0);

			var frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));
			var first = slide.Update(frame);
			Assert.True(first.Y > 0 && first.Y < 800);
			Vector2 position = first;
			int frames = 1;
			while (slide.IsAnimation && frames < 100)
			{
				position = slide.Update(frame);
				frames++;
			}
			Assert.True(finished);
			Assert.Equal(Vector2.Zero, position);
			// 0.5 seconds at 60 frames a second is 30 frames; the loop's cap of 100 stops an
			// animation that never ends from hanging the test.
			Assert.InRange(frames, 30, 32);
		}
	}
}
