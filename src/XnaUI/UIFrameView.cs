/*
 * Shows a panel made of two prerendered layers: a full-size background and an inset items area
 * with corners and a border. LoadContent and ReSize work out both rectangles, scale them by
 * PlatformSpec.Scale, create one render target for each and paint them once. Draw then only copies
 * the two targets to the screen. Padding, colours, CornerRadius and BorderThickness are read only
 * while painting, so changing them later has no visible effect until ReSize runs.
 * SetMatrixAnimation starts a scale-and-slide transition that Update advances. When the transition
 * ends, it can hide the panel or unload it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedClasses;

using Vector2Animation = XNAAnimation.Vector2Animation;
using FloatAnimation = XNAAnimation.FloatAnimation;
using AnimationFunction = XNAAnimation.AnimationFunction;
using Elastic = XNAAnimation.Elastic;

namespace XnaUI {
    public class UIFrameView : DrawableGameComponent {

        #region Variable...
        private SpriteBatch SBatch;
        private RenderTarget2D RT2dControl;
        private RenderTarget2D RT2dItemsBg;
        private Texture2D Text2dPoint;
        /// <summary>
        /// Screen positions of the two targets, cached from the scaled rectangles and used by Draw.
        /// </summary>
        private Vector2 Rectf_Location, ItemsRectf_Location;

        public Margin Padding;
        public float BorderThickness;
        public float CornerRadius;

        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;
        /// <summary>
        /// Set once a close-and-dispose animation starts, after which new animations are refused
        /// and base.Update is skipped.
        /// </summary>
        public bool IsDisposing { get; private set; }


        public Color BgColor;
        public Color ItemsBgColor;
        public Color BorderColor;

        public float Duralation;
        public float Delay;


        /// <summary>
        /// Stored unscaled by the constructor; LoadContent and ReSize replace it with the value
        /// scaled by PlatformSpec.Scale.
        /// </summary>
        public Rectanglef Rectf { get; private set; } // Control Rect
        public Rectanglef ItemsRectf { get; private set; } // ItemsContainer Rect


        private Vector2Animation TransformAnimation;
        private FloatAnimation ScaleAnimation;


        private int TCollectionIndex = -1;

        #endregion

        #region Contructor, LoadContent ...        
        public UIFrameView(Game game, Rectanglef rect) : base(game) {
            Rectf = rect;
        }

        public override void Initialize() {
            base.Initialize();
        }

        protected override void LoadContent() {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1); Text2dPoint.SetData<int>(new int[] { -1 });

            // Here padding is removed before scaling: Rectf (10,20,200,100), padding 5 on every
            // side and Scale 2 give (15,25,190,90), which becomes (30,50,380,180).
            ItemsRectf = new Rectanglef(
                Padding.Left + Rectf.X,
                Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right),
                Rectf.Height - (Padding.Top + Padding.Bottom)
            );

            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);
            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            // Each target is painted once here, and the back buffer is restored afterwards by
            // setting the render target to null.
            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();

            GraphicsDevice.SetRenderTarget(RT2dItemsBg);
            DrawItemsBg();
            GraphicsDevice.SetRenderTarget(null);


            base.LoadContent();
        }

        public void ReSize(Rectanglef rectf) {
            // Unlike LoadContent, this scales the rectangle first and then removes the padding
            // from the scaled values.
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = new Rectanglef(
               Padding.Left + Rectf.X,
               Padding.Top + Rectf.Y,
               Rectf.Width - (Padding.Left + Padding.Right),
               Rectf.Height - (Padding.Top + Padding.Bottom)
            );
            // The old targets are disposed before new ones of the new size are made, so ReSize
            // needs LoadContent to have run.
            RT2dControl.Dispose(); RT2dControl = null;
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);

            RT2dItemsBg.Dispose(); RT2dItemsBg = null;
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);
            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();

            GraphicsDevice.SetRenderTarget(RT2dItemsBg);
            DrawItemsBg();
            GraphicsDevice.SetRenderTarget(null);
        }

        public Rectanglef GetRectf() {
            // Divides by PlatformSpec.Scale to give the rectangle back in unscaled layout units.
            return new Rectanglef(
                  Rectf.X / PlatformSpec.Scale,
                  Rectf.Y / PlatformSpec.Scale,
                  Rectf.Width / PlatformSpec.Scale,
                  Rectf.Height / PlatformSpec.Scale);
        }
        #endregion

        #region Animation...
        private void ComponentOpenAnimation() {
            var sAnimFunc = Elastic.EaseOut; var tAnimFunc = Elastic.EaseOut;
            // The panel grows from scale 0 to 1 while sliding up from an offset equal to the
            // distance between its top and the bottom of the real screen.
            SetMatrixAnimation(sAnimFunc, tAnimFunc, 0f, 1, new Vector2(0, (PlatformSpec.RealResolution.Height - Rectf.Y)), Vector2.Zero, Duralation, Delay);

        }

        public void ComponentCloseAnimation() {
            var _Duralation = 0.4f;
            var sAnimFunc = Elastic.EaseOut; var tAnimFunc = Elastic.EaseIn;
            // Runs a fixed 0.4 s close that shrinks the panel to 0.9 and slides it down off the
            // bottom, then hides and unloads it.
            SetMatrixAnimation(sAnimFunc, tAnimFunc, 1f, 0.9f, Vector2.Zero, new Vector2(0, (PlatformSpec.RealResolution.Height - Rectf.Y)), _Duralation, Delay, true, true);

        }

        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false) {
            // Once a disposing animation has started, any later request is ignored.
            if (IsDisposing) return;
            if (isDispose) IsDisposing = true;
            // Enabling the panel makes sure Update runs so the animation can advance, even when
            // the panel was hidden before.
            Enabled = true; Visible = true;
            this.TransformAnimation = new Vector2Animation();
            this.ScaleAnimation = new FloatAnimation();

            this.IsHide = isHide; this.IsDispose = isDispose;

            IsComponentAnimation = true;
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }



        private bool IsHide;
        private bool IsDispose;
        /// <summary>
        /// Both animation objects must already exist, which SetMatrixAnimation ensures before
        /// IsComponentAnimation is set.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime) {

            if (TransformAnimation.IsAnimation) {
                float scale = 0;
                if (ScaleAnimation.IsAnimation) {
                    scale = ScaleAnimation.Update(gameTime);
                }
                // A scale of 0 means the scale animation has stopped or returned 0; in that case
                // only the slide is applied.
                if (scale != 0) {
                    var t = TransformAnimation.Update(gameTime);
                    // Moves the panel's top centre to the origin, scales it, moves it back and
                    // then adds the slide, so scaling pivots on the top edge's midpoint.
                    MatrixComponentAnimation =
                      Matrix.CreateTranslation(new Vector3(-(Rectf.X + (Rectf.Width / 2)), -Rectf.Y, 0)) *
                      Matrix.CreateScale(new Vector3(scale, scale, 1)) *
                      Matrix.CreateTranslation(new Vector3((Rectf.X + (Rectf.Width / 2)), Rectf.Y, 0)) *
                      Matrix.CreateTranslation(new Vector3(t.X, t.Y, 0));
                } else {
                    var t = TransformAnimation.Update(gameTime);
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(t, 1));
                }
            } else {
                // The transition has ended: the panel drops back to the untransformed draw, then
                // hides or unloads as requested.
                IsComponentAnimation = false;
                if (IsHide) {
                    Enabled = false;
                    Visible = false;
                }
                if (IsDispose) Unload();
            }
        }





        #endregion

        #region Update, Draw...
        public override void Update(GameTime gameTime) {
            // The animation runs before the IsDisposing check, so a close animation keeps playing
            // while the panel is disposing.
            if (IsComponentAnimation) ComponentAnimation(gameTime);
            if (IsDisposing) return;
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime) {
            if (!Enabled) return;
            if (IsComponentAnimation) {
                // While animating, every sprite in the batch is drawn through
                // MatrixComponentAnimation.
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            } else {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, null);
            }
            SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
            SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Color.White);
            SBatch.End();
            base.Draw(gameTime);
        }

        private void DrawBg() {
            // Clears whichever render target is set, so the whole control target becomes BgColor.
            GraphicsDevice.Clear(BgColor);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.End();
        }

        private void DrawItemsBg() {
            // The target is passed by ref, so the helper may replace RT2dItemsBg.
            XnaHelper.DrawItemsBg(ref RT2dItemsBg, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, BorderThickness, ItemsBgColor, BorderColor);
        }
        #endregion

        #region unLoadContent, Dispose ...
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }

        protected override void UnloadContent() {
            base.UnloadContent();
        }

        /// <summary>
        /// LoadContent must have run first, and this can run only once, because it sets the targets
        /// and the texture to null after disposing them.
        /// </summary>
        public void Unload() {


            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);
            // The animations exist only if SetMatrixAnimation was called, hence the null checks.
            if (TransformAnimation != null) TransformAnimation.Unload();
            if (ScaleAnimation != null) ScaleAnimation.Unload();

            RT2dControl.Dispose(); RT2dControl = null;
            RT2dItemsBg.Dispose(); RT2dItemsBg = null;
            Text2dPoint.Dispose(); Text2dPoint = null;


            base.Dispose();
        }
        #endregion

        #region Property...
        protected override void OnVisibleChanged(object sender, EventArgs args) {
            base.OnVisibleChanged(sender, args);
        }

        protected override void OnEnabledChanged(object sender, EventArgs args) {
            base.OnEnabledChanged(sender, args);
        }
        #endregion
    }
}
