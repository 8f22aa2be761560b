/*
 * Draws a margin frame over the blurred background. The clip is built once in LoadContent and
 * again in ReInit. LoadBgClip first renders a mask, a white Resolution-sized target with a black
 * rectangle inset by CompMargin. It then draws BGComp's blurred image through the Mask effect into
 * a cached render target. Draw only stretches that cached target over the real-resolution
 * rectangle. The build needs BGComp's image to be loaded first, plus the SpriteBatch service and
 * LoaddedEffects.Mask.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedClasses;



namespace XnaUI
{
    public class BgMarginComp : DrawableGameComponent
    {
        public BgMarginComp(Microsoft.Xna.Framework.Game game)
            : base(game)
        {}

        public override void Initialize()
        {
            base.Initialize();
        }


        SpriteBatch SBatch;

        /// <summary>
        /// One-pixel texture used as a solid fill and tinted to any colour when drawn.
        /// </summary>
        Texture2D Text2dPoint;
        RenderTarget2D Rt2dBgClip;
        Rectangle SourceRect;
        int TCollectionIndex = -1;
        protected override void LoadContent()
        {

            SBatch = (SpriteBatch)base.Game.Services.GetService(typeof(SpriteBatch));
 
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // -1 sets every bit, giving opaque white, so the Black tint in LoadBgClip yields pure
            // black.
            Text2dPoint.SetData(new int[] { -1 });

            SourceRect = new Rectangle((int)0, (int)0, (int)PlatformSpec.RealResolution.Width,
                (int)PlatformSpec.RealResolution.Height);
            LoadBgClip();
            base.LoadContent();
        }

        /// <summary>
        /// Call after a resolution or margin change; the old clip is released before a new one is
        /// built.
        /// </summary>
        public void ReInit()
        {
            SourceRect = new Rectangle(0, 0, (int)PlatformSpec.RealResolution.Width,
                    (int)PlatformSpec.RealResolution.Height);

            Rt2dBgClip.Dispose();
            Rt2dBgClip = null;

            LoadBgClip();
        }

        void LoadBgClip()
        {
            // The mask uses Resolution, while Draw stretches the finished clip to RealResolution.
            float ResW = PlatformSpec.Resolution.Width;
            float ResH = PlatformSpec.Resolution.Height;

            int x = (int)PlatformSpec.CompMargin.Left;
            int y = (int)PlatformSpec.CompMargin.Top;
            // For example, Resolution 1280x720 with every margin 20 gives an inner rectangle at
            // (20,20) sized 1240x680.
            int w = (int)(ResW - (PlatformSpec.CompMargin.Left +
                PlatformSpec.CompMargin.Right));
            int h = (int)(ResH - (PlatformSpec.CompMargin.Top +
                PlatformSpec.CompMargin.Bottom));

            RenderTarget2D Rt2d = XnaHelper.CreateRenderTarget(GraphicsDevice,
                (int)ResW, (int)ResH);


            // Mask pass: white everywhere, black inside the margins.
            GraphicsDevice.SetRenderTarget(Rt2d);
            GraphicsDevice.Clear(Color.White);

            SBatch.Begin(
                SpriteSortMode.Immediate,
                PlatformSpec.BlendState,
                null, null, null, null);
            SBatch.Draw(Text2dPoint, new Rectangle(x, y, w, h),
                Color.Black);
            SBatch.End();

            // Unbinding is needed before Rt2d can be sampled as a texture in the next pass.
            GraphicsDevice.SetRenderTarget(null);

            Effect effect = LoaddedEffects.Mask;
            
          
            
            // Sized to the blurred image rather than the screen, because the image is drawn at the
            // origin unscaled.
            Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice,
                    BGComp.Text2dBlur.Width, BGComp.Text2dBlur.Height);

            GraphicsDevice.SetRenderTarget(Rt2dBgClip);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(
                SpriteSortMode.Immediate,
                PlatformSpec.BlendState,
                null, null, null, null);


            // The mask is handed to the effect, which combines it with the blurred image being
            // drawn.
            effect.Parameters["inputTexture"].SetValue(Rt2d);


            // With Immediate sort mode, applying the pass after Begin keeps the effect active for
            // the following draw.
            effect.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(BGComp.Text2dBlur, Vector2.Zero,
                Color.White);

            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
            
                // The mask is needed only while building the clip.
                Rt2d.Dispose();
                Rt2d = null;
            



        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
                return;
            SBatch.Begin(
                SpriteSortMode.Immediate,
                BlendState.AlphaBlend,
                null, null, null, null);

            // Draws only the cached clip; nothing is re-masked per frame.
            SBatch.Draw(Rt2dBgClip, SourceRect,
                Color.White);
            
            SBatch.End();
            base.Draw(gameTime);
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        protected override void UnloadContent()
        {
            base.UnloadContent();

        }
        /// <summary>
        /// Releases only this component's own textures; BGComp's shared image is left for BGComp to
        /// dispose.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);

            Text2dPoint.Dispose();
            Text2dPoint = null;
            Rt2dBgClip.Dispose();
            Rt2dBgClip = null;

            Dispose();

        }

        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            base.OnVisibleChanged(sender, args);
        }

        protected override void OnEnabledChanged(object sender, EventArgs args)
        {
            base.OnEnabledChanged(sender, args);
        }
    }
}
