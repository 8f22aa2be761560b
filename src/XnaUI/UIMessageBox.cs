/*
 * Shows a text card that drops in from above the screen, pauses, then falls off the bottom and
 * reports that it is done. LoadContent paints the rounded background, border and text once into an
 * offscreen render target, so the text, colour, size and duration fields must be set before the
 * component loads. A movement animation and a rotation animation run side by side. Each one's
 * Finished handler starts its hide stage and then swaps or drops itself, and the end of the hide
 * movement raises Finished. Update advances both animations, and Draw copies the cached target to
 * the screen at the current position and angle.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using XNAAnimation;

namespace XnaUI
{
    public class UIMessageBox : DrawableGameComponent
    {
        private SpriteBatch SBatch;
        private RenderTarget2D RT2dControl;
        private Texture2D Text2dPoint;
        private Vector2 Rectf_Location;
        private TouchCollection TCollection;
        private int TCollectionIndex = -1;
        private TouchLocation TouchLoc;
        private TouchLocation PrevLoc;
        public event EventHandler Finished;
        public bool IsDisposing { get; private set; }
        private bool _IsDontTouch;
        public bool IsDontTouch 
        {
            get => _IsDontTouch;
            set
            {
                _IsDontTouch = value;
            }
        }
        /// <summary>
        /// Current top-left draw position, copied from TransformAnimation in Update; it keeps its
        /// last value once the animation stops.
        /// </summary>
        public Vector2 Transform { get; private set; }
        /// <summary>
        /// Current angle in radians. Draw passes a zero origin, so the card turns about its
        /// top-left corner.
        /// </summary>
        public float Rotation { get; private set; }
        public Rectanglef Rectf { get; private set; }
        public Vector2Animation TransformAnimation { get; private set; }
        public FloatAnimation RotationAnimation { get; private set; }
        /// <summary>
        /// Passed as the last Init argument of both hide animations, where the show animations pass
        /// 0, so it sets the pause before the hide stage.
        /// </summary>
        public float Delay;
        public float DuralationShow;
        public float DuralationHide;
        public float BorderThickness;
        public float CornerRadius;
        public string Text;
        public Color BgColor;
        public Color BorderColor;
        public Color TextColor;

        public UIMessageBox(Game game, Rectanglef rect) : base(game)
        {
            Rectf = rect;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            // Converts the rectangle to device pixels; from here on Rectf is scaled, and GetRectf
            // reverses this.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height, RenderTargetUsage.DiscardContents);
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // -1 sets every bit of the single pixel, which gives opaque white.
            Text2dPoint.SetData(new int[] { -1 });
            Rectf_Location = Rectf.Location;
            TransformAnimation = new Vector2Animation();
            RotationAnimation = new FloatAnimation();
            // Paints the card into the render target once; the default target must be restored
            // before normal drawing continues.
            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawItemsBg();
            GraphicsDevice.SetRenderTarget(null);
            // The show stage starts one card height above the top edge, so the card begins fully
            // off screen.
            var src = new Vector2(Rectf_Location.X, - Rectf.Height);
            var dest = Rectf_Location;
            TransformAnimation.Init(src, dest, Elastic.EaseOut, DuralationShow, false, false, 0);
            TransformAnimation.Finished += TransformAnimation_Finished;

            // Starts tilted 0.5 radians and settles to 0 over DuralationShow, the same time as the
            // movement, so both finish together.
            RotationAnimation.Init(0.5f, 0f, Elastic.EaseOut, DuralationShow, false, false, 0f);
            RotationAnimation.Finished += RotationAnimation_Finished;
            base.LoadContent();
        }

        private void TransformAnimation_Finished(object sender, EventArgs e)
        {
            var src = Rectf_Location; 
            var dest = new Vector2(Rectf_Location.X, PlatformSpec.RealResolution.Height);
            // Swaps handlers so the next completion, of the hide stage, raises Finished instead of
            // starting another hide; the target Y is the screen height, just below the bottom
            // edge.
            TransformAnimation.Finished -= TransformAnimation_Finished;
            TransformAnimation.Finished += TransformAnimation_AnimationFinished;
            TransformAnimation.Init(src, dest, Quadratic.EaseOut, DuralationHide, false, false, Delay);
        }
        private void TransformAnimation_AnimationFinished(object sender, EventArgs e)
        {
            TransformAnimation.Finished -= TransformAnimation_AnimationFinished;
            Finished?.Invoke(this, null);
        }
        private void RotationAnimation_Finished(object sender, EventArgs e)
        {
            // Unsubscribes first so the hide rotation, from 0 to 0.3 radians, runs once and does
            // not restart itself when it completes.
            RotationAnimation.Finished -= RotationAnimation_Finished;
            RotationAnimation.Init(0f, 0.3f, Quadratic.EaseOut, DuralationHide, false, false, Delay);
        }

        public Rectanglef GetRectf()
        {
            // Divides out PlatformSpec.Scale; for example, scale 2 and a loaded width of 400 give
            // 200, the units passed to the constructor.
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        public override void Update(GameTime gameTime)
        {
            // Animations advance only while they run, so Transform and Rotation keep their final
            // values afterwards.
            if (TransformAnimation.IsAnimation)
                Transform = TransformAnimation.Update(gameTime);

            if (RotationAnimation.IsAnimation)
                Rotation = RotationAnimation.Update(gameTime);
            if (IsDisposing)
            {
                return;
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
                return;

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(RT2dControl, Transform, null, Color.White, Rotation, Vector2.Zero, Vector2.One, SpriteEffects.None, 1);
            SBatch.End();

            base.Draw(gameTime);
        }

        private void DrawItemsBg()
        {
            XnaHelper.DrawItemsBg(ref RT2dControl, Rectf.Width, Rectf.Height, CornerRadius, BorderThickness, BgColor, BorderColor, () =>
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                // Font size is 80% of the height per line, so a height of 100 with two lines gives
                // 40. Text must not be null, because Split is called on it.
                var lines = Text.Split('\n').Length;
                var font = LoaddedEffects.GetFont(Rectf.Height / lines * 0.8f);
                var font_sz = font.MeasureString(Text);
                // Fits the measured width to 90% of the card: a card 400 wide and text 200 wide
                // give 2 × 0.9 = 1.8. Height is not checked here.
                var scale = Rectf.Width / font_sz.X;
                scale *= 0.9f;
                // Using half the measured size as the origin and the card centre as the position
                // centres the whole text block.
                var org = font_sz / 2;
                SBatch.DrawString(font, Text, new Vector2(Rectf.Width/2, Rectf.Height/2), TextColor, 0, org, scale, SpriteEffects.None, 1);
                SBatch.End();
            });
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
        /// Clear all the delegates in the same class trough its event handler
        /// </summary>
        private void ClearAllDelegatesOfTheEventHandler()
        {
            if (Finished != null)
            {
                var delegateList = Finished.GetInvocationList();
                // GetInvocationList returns an array snapshot, so removing handlers inside the
                // loop does not disturb the loop.
                for (var i = 0; i < delegateList.Length; i++)
                {
                    Finished -= delegateList[i] as EventHandler;
                }
            }
        }

        #region Public

        /// <summary>
        /// Tears the component down. LoadContent must have run first, because this disposes the
        /// render target and point texture directly.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);
            // Clears Finished so the component keeps no references to subscribers after teardown.
            ClearAllDelegatesOfTheEventHandler();
            if (TransformAnimation != null)
                TransformAnimation.Unload();
            if (RotationAnimation != null)
                RotationAnimation.Unload();
            RT2dControl.Dispose(); RT2dControl = null;
            Text2dPoint.Dispose(); Text2dPoint = null;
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
