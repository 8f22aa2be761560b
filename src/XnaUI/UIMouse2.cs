/*
 * Draws a semi-transparent marker at each touch point held in LoaddedEffects while a macro is
 * playing, so replayed input shows on screen. LoadContent loads the marker texture, centres its
 * origin and sizes it from PlatformSpec.ScaleFrameSize, and ReInit repeats that sizing. Update
 * only advances the shared static timer animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SharedClasses;
using XNAAnimation;

namespace XnaUI
{
    public class UIMouse2 : DrawableGameComponent
    {
        private SpriteBatch SBatch;

        private Texture2D Text2dTouch;
        /// <summary>
        /// Static, so every instance shares it; each LoadContent replaces it, and Update uses it,
        /// so loading must come before updating.
        /// </summary>
        public static FloatAnimation FAnimationForTimer;
        private float ThumbScale;
        private int TCollectionIndex = -1;
        /// <summary>
        /// White at alpha 150 out of 255; FromNonPremultiplied premultiplies the channels to suit
        /// the AlphaBlend state used in Draw.
        /// </summary>
        private Color ThumbColor = Color.FromNonPremultiplied(255, 255, 255, 150);
        private Vector2 ThumbOrigin;
        private bool IsShowTouches;
        private int WhellTimer;
        private bool ShowWhell;

        public UIMouse2(Game game) : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            FAnimationForTimer = new FloatAnimation();
            IsShowTouches = PlatformSpec.IsShowTouches;
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            XnaHelper.LoadTexture(out Text2dTouch, @"Content/ComponentIcons/ThumbPreviewColorPicker.png");
            ThumbOrigin = new Vector2(Text2dTouch.Width / 2f, Text2dTouch.Height / 2f);
            // Fits the texture's larger side to 75% of ScaleFrameSize; for example, a frame size
            // of 80 and a 64 by 64 texture give 60 / 64, about 0.94.
            ThumbScale = PlatformSpec.ScaleFrameSize * 0.75f / Math.Max(Text2dTouch.Width, Text2dTouch.Height);
            base.LoadContent();
        }


        public void ReInit()
        {
            // Recomputes origin and scale without reloading the texture, so a changed
            // ScaleFrameSize takes effect.
            ThumbOrigin = new Vector2(Text2dTouch.Width / 2f, Text2dTouch.Height / 2f);
            ThumbScale = PlatformSpec.ScaleFrameSize * 0.75f / Math.Max(Text2dTouch.Width, Text2dTouch.Height);
        }

        public override void Update(GameTime gameTime)
        {
            if (FAnimationForTimer.IsAnimation)
                FAnimationForTimer.Update(gameTime);

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
                return;

            #region Draw touches           
            Texture2D tex = null;
            tex = Text2dTouch;
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);


            // Markers appear only during macro playback; the centred origin puts each marker's
            // middle on its touch position.
            if (SharedClasses.LoaddedEffects.IsMacroPlaying)
                foreach (Microsoft.Xna.Framework.Input.Touch.TouchLocation t in SharedClasses.LoaddedEffects.TCollection)
                    SBatch.Draw(tex, t.Position, null, ThumbColor, 0, ThumbOrigin, ThumbScale, SpriteEffects.None, 0);
            #endregion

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

        #region Public

        public void Unload()
        {
            Enabled = false;
            Visible = false;
            // The component is removed from the game before the texture is freed, so no later Draw
            // reaches the nulled Text2dTouch.
            Game.Components.Remove(this);
            Text2dTouch.Dispose();
            Text2dTouch = null;
            this.Dispose();
        }

        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            base.OnVisibleChanged(sender, args);
        }

        protected override void OnEnabledChanged(object sender, EventArgs args)
        {
            base.OnEnabledChanged(sender, args);
        }



        #endregion
    }

}
