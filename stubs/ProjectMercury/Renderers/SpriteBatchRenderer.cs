// Stand-in for the Mercury particle engine (ProjectMercury), written from its callers: draws an effect's live
// particles through a SpriteBatch, each emitter with its ParticleTextures and blend mode.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Emitters;

namespace ProjectMercury.Renderers
{
	public partial class SpriteBatchRenderer
	{
		// The textures and colours here are premultiplied by alpha.
		static readonly Dictionary<EmitterBlendMode, BlendState> BlendStates = new Dictionary<EmitterBlendMode, BlendState>
		{
			[EmitterBlendMode.Alpha] = BlendState.AlphaBlend,
			[EmitterBlendMode.Add] = new BlendState
			{
				ColorSourceBlend = Blend.One, AlphaSourceBlend = Blend.One,
				ColorDestinationBlend = Blend.One, AlphaDestinationBlend = Blend.One
			},
			[EmitterBlendMode.Screen] = new BlendState
			{
				ColorSourceBlend = Blend.One, AlphaSourceBlend = Blend.One,
				ColorDestinationBlend = Blend.InverseSourceColor, AlphaDestinationBlend = Blend.InverseSourceAlpha
			}
		};

		static readonly RasterizerState Clipped = new RasterizerState { CullMode = CullMode.None, ScissorTestEnable = true };

		// Pixels of particle size per unit of a particle's Scale.
		float Scale;

		public SpriteBatchRenderer(float scale)
		{
			Scale = scale;
		}

		public void UpdateScale(float scale)
		{
			Scale = scale;
		}

		// Draws the particles where they are (in the effect's own pixels), e.g. into the image's render target.
		public void RenderEffect(ParticleEffect effect, SpriteBatch spriteBatch)
		{
			Render(effect, spriteBatch, Vector2.Zero, 1f, null);
		}

		// Draws the particles moved by offset and scaled by scale, only inside clip (screen pixels) if given.
		void Render(ParticleEffect effect, SpriteBatch spriteBatch, Vector2 offset, float scale, Rectangle? clip)
		{
			foreach (Emitter emitter in effect)
			{
				if (emitter.ActiveParticlesCount == 0) continue;

				spriteBatch.Begin(SpriteSortMode.Deferred, BlendStates[emitter.BlendMode], null, null, clip.HasValue ? Clipped : null);
				if (clip.HasValue) spriteBatch.GraphicsDevice.ScissorRectangle = clip.Value;

				for (int i = 0; i < emitter.ActiveParticlesCount; i++)
				{
					ref Particle particle = ref emitter.Particles[i];
					Texture2D texture = emitter.ParticleTextures[particle.TextureIndex];
					spriteBatch.Draw(texture, offset + particle.Position * scale, null,
						new Color(particle.Colour) * particle.Opacity, particle.Rotation,
						new Vector2(texture.Width, texture.Height) / 2f, particle.Scale * Scale * scale / texture.Width,
						SpriteEffects.None, 0f);
				}

				spriteBatch.End();
			}
		}
	}
}
