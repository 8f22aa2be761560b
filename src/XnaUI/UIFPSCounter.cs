/*
 * Draws a one-line readout of frames per second, managed memory and the minutes left until
 * PlatformSpec.ExpirationDate. Draw counts frames, and Update turns that count into a rate once
 * per second of game time. LoadContent or ReInit must run before Draw, because they choose the
 * font, the text scale and the position.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;



namespace XnaUI {
    public class UIFPSCounter : DrawableGameComponent {



        private SpriteBatch SBatch;
        private SpriteFont Font;

        private float TextScale;
        private Color TextColor = Color.FromNonPremultiplied(0, 0, 200, 255);
        /// <summary>
        /// Game time gathered since the last rate sample.
        /// </summary>
        private TimeSpan elapsedTime = TimeSpan.Zero;
        private Vector2 TextPos = Vector2.Zero;

        /// <summary>
        /// Frames counted in the last finished one-second window; this is the value shown.
        /// </summary>
        private int frameRate;
        private int frameCounter;

        private int TCollectionIndex = -1;

        public UIFPSCounter(Game game) : base(game) {
           
        }

        public UIFPSCounter(Game game, float topMargin) : base(game) {
            // Only y is set, scaled from layout units by PlatformSpec.Scale, so x stays 0 and the
            // text sits at the left edge.
            TextPos = new Vector2(0, topMargin * SharedClasses.PlatformSpec.Scale);
        }


        public static string AdditionText = "        ";
        private double TotalMin;


        public override void Initialize() {
            base.Initialize();
        }

       protected override void LoadContent() {            
            // The SpriteBatch must already be registered as a game service, or Draw fails on a
            // null batch.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Font = SharedClasses.LoaddedEffects.GetFont(SharedClasses.PlatformSpec.OnScreenTextHeight);
            // The scale makes the sample line OnScreenTextHeight tall, whatever the font's own
            // size: a target of 24 with a measured height of 32 gives 0.75.
            TextScale = SharedClasses.PlatformSpec.OnScreenTextHeight / Font.MeasureString("FPS : 59.9 fps").Y;
            base.LoadContent();
        }

        public void ReInit(float topMargin) {
            Font = SharedClasses.LoaddedEffects.GetFont(SharedClasses.PlatformSpec.OnScreenTextHeight);
            TextScale = SharedClasses.PlatformSpec.OnScreenTextHeight / Font.MeasureString("FPS : 59.9 fps").Y;
            TextPos = new Vector2(0, topMargin * SharedClasses.PlatformSpec.Scale);
        }



        public override void Update(GameTime gameTime) {
            elapsedTime += gameTime.ElapsedGameTime;
            // The test is strictly greater than one second; with 1.016 s gathered, the 0.016 s
            // remainder carries into the next window.
            if (elapsedTime > TimeSpan.FromSeconds(1)) {
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime) {
            // Frames are counted before the Enabled check, so they are still counted while the
            // readout is disabled.
            frameCounter++;
            if (!Enabled) return;


            TotalMin = (SharedClasses.PlatformSpec.ExpirationDate - DateTime.UtcNow).TotalMinutes;

            // Memory is total managed bytes divided by 1048576, so 2,097,152 bytes shows as 2.00;
            // negative minutes show as 0.
            var str = string.Format("{0} fps: {1}    mem : {2:0.00}                  exDate : {3:0.00}", AdditionText, frameRate, (GC.GetTotalMemory(false) / 1048576f), (TotalMin > 0 ? TotalMin : 0));
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            SBatch.DrawString(Font, str, TextPos, TextColor, 0.0f, Vector2.Zero, TextScale, SpriteEffects.None, 0.0f);
            SBatch.End();
            base.Draw(gameTime);
        }

        protected override void Dispose(bool disposing) {           
            base.Dispose(disposing);
        }

        protected override void UnloadContent() {
            base.UnloadContent();
        }

        public void Unload() {
            Enabled = false;
            Visible = false;
            // Removing the counter from Game.Components stops the game from calling it before it
            // is disposed.
            Game.Components.Remove(this);
            base.Dispose();
        }



        #region Property.. ...
        protected override void OnVisibleChanged(object sender, EventArgs args) {
            base.OnVisibleChanged(sender, args);
        }

        protected override void OnEnabledChanged(object sender, EventArgs args) {
            base.OnEnabledChanged(sender, args);
        } 
        #endregion
    }
}
