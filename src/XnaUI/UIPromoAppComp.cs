/*
 * Shows a promo panel: a title, a rule under it, a promo image and a download button, each added
 * to the game as its own component. LoadContent calls LoadComponents, which lays the children out
 * top to bottom in unscaled units, scales this panel's rectangles by PlatformSpec.Scale and starts
 * an elastic slide-up open animation for the panel and all four children. It then prerenders the
 * panel background and the rounded items background into two render targets, which Draw blits each
 * frame, moved by the animation matrix while one runs. Update advances the animation, then handles
 * each new shared touch snapshot from LoaddedEffects once, capturing a touch that starts inside
 * ItemsRectf. Clicking download calls PlatformSpec.GotoPromoApp and starts a close animation that
 * hides the panel and ends in Unload.
 */
using SharedClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using XNAAnimation;

namespace XnaUI
{
    public class UIPromoAppComp : DrawableGameComponent
    {
        #region  main

        /// <summary>
        /// Taken from Game.Services in LoadContent, so a SpriteBatch must be registered before
        /// then; Unload does not dispose it.
        /// </summary>
        private SpriteBatch SBatch;
        /// <summary>
        /// RT2dControl is sized to Rectf and RT2dItemsBg to ItemsRectf, both in scaled pixels;
        /// LoadContent and ReSize render them and Unload disposes them.
        /// </summary>
        private RenderTarget2D RT2dControl, RT2dItemsBg;

        /// <summary>
        /// A 1x1 texture filled with all bits set, created in LoadContent and disposed in Unload.
        /// </summary>
        private Texture2D Text2dPoint;

        /// <summary>
        /// Turns true once a close animation with dispose starts; after that SetMatrixAnimation
        /// returns at once and Update does nothing past the animation step.
        /// </summary>
        public bool IsDisposing { get; private set; } = false;


        private UIButtonView BtnDownload;
        private UIText TextViewTitle;
        private UILine LineBottomTitle;
        private UIImageView ImgPromo;

        #endregion

        #region  sizing,  positioning,  animating

        /// <summary>
        /// Read in unscaled pixels by LoadComponents, so it must be set before LoadContent runs.
        /// </summary>
        public Margin Padding = new Margin(0, 0, 0, 0); // [padding] px
        /// <summary>
        /// Given to DrawItemsBg as it is, and divided by Scale in LoadComponents to inset the title
        /// rule.
        /// </summary>
        public float BorderThickness = 0f;

        public float CornerRadius = 15f; // px

        /// <summary>
        /// Built by ComponentAnimation each frame and used by Draw only while IsComponentAnimation
        /// is true.
        /// </summary>
        public Matrix MatrixComponentAnimation = Matrix.Identity;
        public bool IsComponentAnimation = false;

        private bool _IsDontTouch = false;
        /// <summary>
        /// Setting this to true also drops any current capture, so a held touch does not carry over
        /// when touches are enabled again.
        /// </summary>
        public bool IsDontTouch
        {
            get { return _IsDontTouch; }
            set
            {
                _IsDontTouch = value;
                if (_IsDontTouch) { IsTouchCaptured = false; }
            }
        }

        public Color BgColor = Color.Black;
        public Color ItemsBgColor = Color.Black;
        public Color BorderColor = Color.Black;

        /// <summary>
        /// Destinations used by Draw, copied when the render targets are rendered in LoadContent
        /// and ReSize.
        /// </summary>
        private Vector2 Rectf_Location, ItemsRectf_Location;
        /// <summary>
        /// Open animation length in seconds; the close animation uses a fixed 0.4 s, and both use
        /// Delay.
        /// </summary>
        public float Duralation = 0.6f; // sec
        public float Delay = 0f; // Delay in seconds

        private Vector2Animation TransformAnimation;
        private FloatAnimation ScaleAnimation;
        /// <summary>
        /// Set by SetMatrixAnimation to choose what ComponentAnimation does when the animation
        /// ends: hide, or hide and unload.
        /// </summary>
        private bool IsHide = false;
        private bool IsDispose = false;
        #endregion

        #region  touches

        private TouchCollection TCollection;
        private TouchLocation TouchLoc, PrevLoc;

        public bool IsTouchCaptured { get; private set; } = false;
        /// <summary>
        /// Copy of LoaddedEffects.TCollectionIndex, so each shared touch snapshot is handled once;
        /// it starts at -1, so the first snapshot is handled unless the shared index is also -1.
        /// </summary>
        private int TCollectionIndex = -1;

        #endregion

        #region  rect f

        /// <summary>
        /// The constructor stores an unscaled rectangle here; LoadComponents and ReSize replace it
        /// with the scaled one, and GetRectf converts back.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }

        #endregion

        public UIPromoAppComp(Game game, Rectanglef rect) : base(game)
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
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData(new[] { (int)-1 });

            // Must come before the render targets are made, because LoadComponents computes
            // ItemsRectf and scales both rectangles that size them.
            LoadComponents();
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            // Each target is bound while it is drawn, then null binds the back buffer again.
            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();

            GraphicsDevice.SetRenderTarget(RT2dItemsBg);
            DrawItemsBg();

            GraphicsDevice.SetRenderTarget(null);

            base.LoadContent();
        }

        private void LoadComponents()
        {
            // Unscaled inset area; for example Rectf (0,0,400,600) with padding 10 on every side
            // gives (10,10,380,580).
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            float topBar = PlatformSpec.PanelHeight;
            float butHeight = PlatformSpec.SliderHeight;
            float mgn = PlatformSpec.ItemsMargin;
            float lnH = PlatformSpec.LineHeight;

            float maxTopY = (ItemsRectf.Y + mgn);
            // Image height is what is left after five margins, one rule and two button heights;
            // with height 580, mgn 10, lnH 2 and butHeight 50 that is 580 - (50 + 2 + 100) = 428.
            float maxHeight = (ItemsRectf.Height - ((mgn * 5) + lnH + butHeight + butHeight));

            var v00rectf = new Rectanglef(ItemsRectf.X, maxTopY, ItemsRectf.Width, butHeight);
            TextViewTitle = new UIText(Game, v00rectf, SwitchModes.Text, null, ButtonContentModes.Horizontal, PlatformSpec.PromoAppName)
            {
                CornerRadius = 0.5f,
                BorderThickness = (1f * PlatformSpec.Scale),
                TextScaleHeightRatio = 0.85f,
                MaxIconHeightRatio = 0.5f,

                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = Color.Transparent,
                BorderColor = Color.Transparent,
            };
            TextViewTitle.Initialize();
            // Rising DrawOrder values 101 to 104 draw the children in layout order, so later ones
            // sit above earlier ones.
            TextViewTitle.DrawOrder = 101;
            Game.Components.Add(TextViewTitle);
            // maxTopY is the running top edge; each child moves it down by its own height, plus a
            // margin after the rule and the image.
            maxTopY += v00rectf.Height;

            // Dividing by Scale turns the border width into layout units, so the rule is inset by
            // one border width on each side.
            float borderW = BorderThickness / PlatformSpec.Scale;
            var v02rectf = new Rectanglef((ItemsRectf.X + borderW), maxTopY, (ItemsRectf.Width - borderW * 2), lnH);
            LineBottomTitle = new UILine(this.Game, v02rectf)
            {
                CornerRadius = 0,
                BorderColor = Color.Transparent,
                LineColor = PlatformSpec.UITextColor,
                BgColor = Color.Transparent,
            };
            LineBottomTitle.Initialize();
            LineBottomTitle.DrawOrder = 102;
            Game.Components.Add(LineBottomTitle);
            maxTopY += v02rectf.Height + mgn;

            Texture2D ftex2 = null;
            // The same texture goes in as both arguments; IsDisposeSourceAfterUnload lets the
            // image view dispose it when it unloads.
            XnaHelper.LoadTexture(out ftex2, "Content/ComponentIcons/Promo.png", true, false, false, false, true, false);

            var v05rectf = new Rectanglef(ItemsRectf.X, maxTopY, ItemsRectf.Width, maxHeight);
            ImgPromo = new UIImageView(this.Game, v05rectf, ref ftex2, ref ftex2)
            {
                IsDisposeSourceAfterUnload = true,
                IsInitWithFadeAnimation = true,
                FadeAnimDuralation = 1f,

                BgColor = Color.Transparent,
                MinScaleMultiply = 1f,
                MaxScale = 1f,
            };
            ImgPromo.Initialize();
            ImgPromo.DrawOrder = 103;
            Game.Components.Add(ImgPromo);
            maxTopY += v05rectf.Height + mgn;

            // Centers a button three top bars wide; with ItemsRectf.X 10, Width 380 and topBar 40
            // it starts at 10 + 190 - 60 = 140 and is 120 wide.
            var v06rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - topBar * 1.5f, maxTopY, topBar * 3f, butHeight);
            BtnDownload = new UIButtonView(Game, v06rectf, SwitchModes.Button, "", null, ButtonContentModes.Horizontal, Strings.GetString("Download"))
            {
                CornerRadius = 0f,
                BorderThickness = (1f * PlatformSpec.Scale),
                TextScaleHeightRatio = 0.65f,
                IconCenterIsCornerRadius = false,

                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            BtnDownload.Initialize();
            BtnDownload.DrawOrder = 104;
            Game.Components.Add(BtnDownload);
            BtnDownload.Clicked += BtnDownload_Clicked;

            // Scaling happens after the children are laid out, so they get unscaled rectangles
            // while this panel's rectangles, and the open animation's offsets, are in scaled
            // pixels.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            ComponentOpenAnimation();
        }

        /// <summary>
        /// Takes an unscaled rectangle, scales it, remakes and redraws both render targets, and
        /// leaves the children where they are.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);

            RT2dItemsBg.Dispose();
            RT2dItemsBg = null;
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();

            GraphicsDevice.SetRenderTarget(RT2dItemsBg);
            DrawItemsBg();

            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Undoes the scaling; at Scale 2 a stored (20,40,800,1200) comes back as (10,20,400,600).
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        private void ComponentOpenAnimation()
        {
            var sAnimFunc = Elastic.EaseOut;
            var tAnimFunc = Elastic.EaseOut;

            // Starts the panel pushed down by the distance from its top to the screen bottom and
            // at scale 0, then eases both back to rest; with Height 1920 and Rectf.Y 200 the start
            // offset is 1720.
            this.SetMatrixAnimation(sAnimFunc, tAnimFunc, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), Vector2.Zero, Duralation, Delay);

            // Each child is offset by its own distance to the screen bottom, with the same
            // duration and delay, so all parts arrive together.
            this.TextViewTitle.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - TextViewTitle.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
            this.LineBottomTitle.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - LineBottomTitle.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
            this.ImgPromo.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - ImgPromo.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false, false);
            this.BtnDownload.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - BtnDownload.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
        }

        public void ComponentCloseAnimation()
        {
            var time = 0.4f;
            var sAnimFunc = Elastic.EaseOut;
            var tAnimFunc = Elastic.EaseIn;

            // Shrinks to 0.9 while sliding down to the screen bottom; isHide and isDispose are
            // both true, so the end of this animation hides and unloads the panel.
            this.SetMatrixAnimation(sAnimFunc, tAnimFunc, 1.0f, 0.9f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), time, Delay, true, true);

            this.TextViewTitle.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1.0f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - TextViewTitle.Rectf.Y), time, Delay, true, true);
            this.LineBottomTitle.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - LineBottomTitle.Rectf.Y), time, Delay, true, true);
            this.ImgPromo.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - ImgPromo.Rectf.Y), time, Delay, true, true, false);
            this.BtnDownload.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnDownload.Rectf.Y), time, Delay, true, true);
        }

        // scale animation -------------------------------
        // sAnimFunc Bounce.EaseOut (if you need bounce effect) | Cubic.EaseInOut | Quad.EaseInOut
        // tAnimFunc Bounce.EaseOut (if you need bounce effect) | Cubic.EaseInOut | Quad.EaseInOut
        // -----------------------------------
        // static function available from: XNAAnimation.[...]
        // sFrom/sTo float, time second (600 ms = 0.6 f)
        public void SetMatrixAnimation(
            AnimationFunction sAnimFunc, AnimationFunction tAnimFunc,
            float sFrom, float sTo, Vector2 tFrom, Vector2 tTo,
            float duralation, float delay,
            bool isHide = false, bool isDispose = false)
        {
            // Once a disposing animation runs, later calls are ignored, so a close cannot be
            // replaced by another animation.
            if (IsDisposing) { return; }
            if (isDispose) { IsDisposing = true; }

            // Enables and shows the panel even if it was hidden, because Update and Draw have to
            // run for the animation to play.
            Enabled = true;
            Visible = true;
            TransformAnimation = new Vector2Animation();
            ScaleAnimation = new FloatAnimation();

            IsHide = isHide;
            IsDispose = isDispose;
            IsComponentAnimation = true;

            // Both animations share duration and delay, so scale and movement start and finish
            // together.
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }

        private void ComponentAnimation(GameTime gameTime)
        {
            // Only the translation decides when the whole animation has ended;
            // TransformAnimation.Update is called once per frame on either branch.
            if (TransformAnimation.IsAnimation)
            {
                float scale = 0f;
                if (ScaleAnimation.IsAnimation) { scale = ScaleAnimation.Update(gameTime); }

                // A scale of 0 comes either from a finished scale animation or from a scale value
                // of 0; in both cases only the translation is applied.
                if (scale != 0f)
                {
                    Vector2 transform = TransformAnimation.Update(gameTime);
                    // Scales about the top-center of Rectf, then adds the offset; with X 0, Width
                    // 400, Y 200 and scale 0.5, the corner (0,200) goes to (-200,0), then
                    // (-100,0), then (100,200).
                    this.MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
                                            Matrix.CreateScale(new Vector3(scale, scale, 1)) *
                                            Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) *
                                            Matrix.CreateTranslation(new Vector3(transform.X, transform.Y, 0));
                }
                else
                {
                    this.MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
                }
            }
            else
            {
                // Clearing the flag makes Draw fall back to an untransformed batch.
                this.IsComponentAnimation = false;

                if (IsHide)
                {
                    Enabled = false;
                    Visible = false;
                }

                if (IsDispose) { this.Unload(); }
            }
        }

        #region  touch

        public override void Update(GameTime gameTime)
        {
            // The animation step runs before the IsDisposing check, so a close animation can still
            // finish and reach Unload.
            if (IsComponentAnimation) { ComponentAnimation(gameTime); }
            if (IsDisposing) { return; }

            // When the shared index has not changed, this snapshot was already handled and the
            // rest of Update is skipped.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }

            TCollection = LoaddedEffects.TCollection;
            bool isPressed;
            // Only the first touch is read; a touch that is not already captured counts only if it
            // lies inside ItemsRectf.
            if ((TCollection.Count == 0) ||
                IsDontTouch ||
                ((!IsTouchCaptured) &&
                !ItemsRectf.Contains(TCollection[0].Position)))
            {
                return;
            }

            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();

            // A touch with no previous location is a new press and captures; a release while
            // captured drops the capture.
            bool FirstPressed = (!TouchLoc.TryGetPreviousLocation(out PrevLoc));
            isPressed = (TouchLoc.State == TouchLocationState.Released && IsTouchCaptured);

            if (FirstPressed)
            {
                IsTouchCaptured = true;
            }

            if (isPressed)
            {
                IsTouchCaptured = false;   //release<->capture, this logic known faster and fluently
            }

            // base.Update is reached only on frames whose touch was handled here.
            base.Update(gameTime);
        }

        private void BtnDownload_Clicked(object sender, EventArgs e)
        {
            // The handler removes itself, so later clicks during the close animation do not open
            // the promo app again.
            PlatformSpec.GotoPromoApp();

            BtnDownload.Clicked -= BtnDownload_Clicked;
            ComponentCloseAnimation();
        }

        #endregion

        #region  draw

        public override void Draw(GameTime gameTime)
        {
            // Unload clears Enabled, so a panel already unloaded is not drawn even if it is still
            // called.
            if (!Enabled) { return; }

            // The animation matrix moves the whole batch, so both background targets move as one.
            if (IsComponentAnimation) { SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation); }
            else { SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState); }

            // The panel background goes down first and the rounded items background is drawn on
            // top of it.
            SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
            SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Color.White);
            SBatch.End();

            base.Draw(gameTime);
        }

        private void DrawBg()
        {
            // Clears the render target that is currently bound to BgColor.
            GraphicsDevice.Clear(BgColor);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.End();
        }

        private void DrawItemsBg()
        {
            // Draws a rounded, bordered rectangle into RT2dItemsBg at its scaled size, using
            // CornerRadius and BorderThickness as they are.
            XnaHelper.DrawItemsBg(ref RT2dItemsBg, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, BorderThickness, ItemsBgColor, BorderColor);
        }

        #endregion

        #region dispose

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// Reached when a disposing animation ends; it removes the panel from Game.Components,
        /// unloads both animations and disposes the textures made here.
        /// </summary>
        public void Unload()
        {
            this.Enabled = false;
            this.Visible = false;
            Game.Components.Remove(this);

            if (TransformAnimation != null) { TransformAnimation.Unload(); }
            if (ScaleAnimation != null) { ScaleAnimation.Unload(); }

            RT2dControl.Dispose();
            RT2dControl = null;

            RT2dItemsBg.Dispose();
            RT2dItemsBg = null;

            Text2dPoint.Dispose();
            Text2dPoint = null;

            base.Dispose();
        }

        #endregion


        /// <summary>
        /// Visibility is changed by SetMatrixAnimation, by the end of a hiding animation and by
        /// Unload; this override adds nothing to the base.
        /// </summary>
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
