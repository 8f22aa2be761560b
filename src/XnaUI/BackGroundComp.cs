/*
 * Draws a full-screen background from a blurred image. LoadContent fetches the SpriteBatch from
 * the game services and loads the image into a static field that BgMarginComp also reads, so it
 * must run before that component builds its clip. Each Draw clears the device to dark grey and
 * stretches the image over a rectangle the size of the real resolution. UpdateSourceRect resizes
 * that rectangle after a resolution change, and Unload detaches the component and releases the
 * shared image.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedClasses;




namespace XnaUI
{
    public class BGComp : DrawableGameComponent
    {
        public BGComp(Microsoft.Xna.Framework.Game game)
            : base(game)
        {}

        public override void Initialize()
        {
            base.Initialize();
        }
        SpriteBatch SBatch;
        /// <summary>
        /// Static so BgMarginComp can use it as the source of its masked clip; it is null until
        /// LoadContent runs and again after Unload.
        /// </summary>
        public static Texture2D Text2dBlur = null;
        Rectangle SourceRect;
        int TCollectionIndex = -1;
        protected override void LoadContent()
        {

            SBatch = (SpriteBatch)base.Game.Services.GetService(typeof(SpriteBatch));
            XnaHelper.LoadTexture(out Text2dBlur, "Content/BlurBg.png");
            // The image is stretched to this rectangle, so its own pixel size does not affect the
            // drawn size.
            SourceRect = new Rectangle(0, 0, (int)PlatformSpec.RealResolution.Width,
                                (int)PlatformSpec.RealResolution.Height);
            base.LoadContent();
        }


        /// <summary>
        /// Call after RealResolution changes; otherwise the image keeps being stretched to the old
        /// size.
        /// </summary>
        public void  UpdateSourceRect()
        {
            SourceRect = new Rectangle(0, 0, (int)PlatformSpec.RealResolution.Width,
                    (int)PlatformSpec.RealResolution.Height);
            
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
            // Any transparency in the image blends over this grey.
            GraphicsDevice.Clear(Color.FromNonPremultiplied(50, 50, 50,255));
            
            SBatch.Draw(Text2dBlur, SourceRect,
                Microsoft.Xna.Framework.Color.White);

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
        /// Disposes and nulls the shared static image, so BgMarginComp.ReInit must not run after
        /// this, since LoadBgClip reads Text2dBlur.Width.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);

            Text2dBlur.Dispose();
            Text2dBlur = null;
            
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
