// Stand-in for the Mercury particle engine (ProjectMercury), written from its callers: draws an effect over the
// image shown on screen at offset and scale, clipped to the part of the image (sourceRect, image pixels) in view.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedClasses;

namespace ProjectMercury.Renderers
{
	public partial class SpriteBatchRenderer
	{
		public void RenderEffect(ParticleEffect effect, SpriteBatch spriteBatch, Vector2 offset, float scale, Rectanglef sourceRect)
		{
			var clip = new Rectangle((int)(offset.X + sourceRect.X * scale), (int)(offset.Y + sourceRect.Y * scale),
				(int)MathF.Ceiling(sourceRect.Width * scale), (int)MathF.Ceiling(sourceRect.Height * scale));
			Render(effect, spriteBatch, offset, scale, clip);
		}
	}
}
