/*
 * Lets the user correct an image's perspective. Four corner handles, in source-pixel space, define
 * a quad, and the source is drawn warped so that its rectangle fills that quad. The result is then
 * cropped to the largest axis-aligned rectangle inside the four corners. Update reads the shared
 * touch collection to drag the nearest corner or to pinch-zoom the view, and it only raises flags;
 * Draw then re-renders the warp into RT2dEff and the view into RT2dControl, so the GPU work runs
 * once per frame. LoadContent must run before Update or Draw, because it creates the buttons,
 * render targets and animations they use. Pressing OK copies the crop into a new texture that
 * replaces the source and is announced through the static ImageSizeChanged event; closing slides
 * the buttons out, fades the view and ends in Unload.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using XNAAnimation;
using SharedClasses;

namespace XnaUI
{
    /// <summary>
    /// A drawable game component that builds its own buttons in LoadComponents, adds them to
    /// Game.Components and wires their events. Its open and close animations are driven from here.
    /// </summary>
    public class PerspectiveComp : DrawableGameComponent
    {
        /// <summary>
        /// Fetched from Game.Services in LoadContent, so this SpriteBatch is shared with the rest
        /// of the game. Every Begin here is closed with End before the render target changes.
        /// </summary>
        private SpriteBatch SBatch;

        /// <summary>
        /// Cached picture of the editing view (image plus handles), sized to ImageBgRectf. Draw
        /// refills it only on the first quiet frame after a layout change.
        /// </summary>
        private RenderTarget2D RT2dControl;
        /// <summary>
        /// Source-sized target that holds the warped source plus the shading outside the crop.
        /// UpdateEffect() rebuilds it, and both UpdateLayout and SaveResult read it.
        /// </summary>
        private RenderTarget2D RT2dEff;
        /// <summary>
        /// Blurred app background, cut to the screen area below the image region. It is rendered
        /// once in LoadBgClip.
        /// </summary>
        private RenderTarget2D Rt2dBgClip;
        /// <summary>
        /// Corner handle image, which also serves as the icon of BtnHidePoints.
        /// </summary>
        private Texture2D Rt2dIndicator;
        private Texture2D Text2DSource;
        /// <summary>
        /// One-pixel transparent texture handed to the fade effect as its transition texture.
        /// </summary>
        private Texture2D Text2DFade;
        /// <summary>
        /// One-pixel opaque white texture, tinted and stretched through the scale argument to draw
        /// solid rectangles.
        /// </summary>
        private Texture2D Text2DPoint;

        private UIButtonView BtnReset;
        private UIButtonView BtnBeforeAfter;
        private UIButtonView BtnHidePoints;
        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }

        private Effect EffFade;

        /// <summary>
        /// Cached locations of the scaled rectangles. They are refreshed whenever Rectf changes, so
        /// hit tests and draws use screen pixels.
        /// </summary>
        private Vector2 Rectf_Location;
        private Vector2 ItemsRectf_Location;
        private Vector2 OriginSource;

        private TouchCollection TCollection;
        /// <summary>
        /// TouchLoc is the first touch of the collection being handled. PrevLoc receives its
        /// previous state.
        /// </summary>
        private TouchLocation TouchLoc, PrevLoc;
        /// <summary>
        /// Starts at -1. Update handles a touch collection only when
        /// LoaddedEffects.TCollectionIndex differs from the value stored here, so each published
        /// collection is processed once.
        /// </summary>
        private int TCollectionIndex = -1;

        /// <summary>
        /// Inset of the default corners from the source edges, which UpdateEffect() adds back
        /// outward. ResetPerspectiveCoord sets it to 0.
        /// </summary>
        private float IndicatorMargin;

        /// <summary>
        /// Inner crop rectangle in source pixels. UpdateEffect() derives it from the four corners
        /// and clamps it to the source bounds.
        /// </summary>
        private Vector2 CropStart;
        private Vector2 CropEnd;
        /// <summary>
        /// AddScale shrinks the drawn image (to 0.9 or 0.78) so that handles can be dragged past
        /// its edges. AddPos is the screen offset that keeps the shrunk image centered.
        /// </summary>
        private float AddScale;
        private Vector2 AddPos;

        private float Duralation = 1f;
        private float Delay;

        private float PaintViewMaxSize = PlatformSpec.PaintViewMaxSize;
        /// <summary>
        /// Top-left of the sprite inside the image area, in pixels relative to the control.
        /// UpdateImageScale sets it; pinch and CheckDrawableArea move it.
        /// </summary>
        private Vector2 SpritePos;
        /// <summary>
        /// Fade progress: open runs it from 1 to 0, and close runs it from 0 to 1 before unloading.
        /// </summary>
        private float Fade = 1f;

        /// <summary>
        /// Screen area that shows the image, from the top of ItemsRectf down to one margin above
        /// the button row. A first touch outside it is ignored.
        /// </summary>
        private Rectanglef ImageBgRectf;
        /// <summary>
        /// Top of the bottom button row in unscaled units. It is therefore multiplied by
        /// PlatformSpec.Scale wherever it is combined with the scaled rectangles.
        /// </summary>
        private float ComponentsStartY;

        /// <summary>
        /// Corner handles in Text2DSource pixel coordinates. HandleInput lets them leave the source
        /// only by the margin that AddScale frees up.
        /// </summary>
        private Vector2 TopLeftPos = Vector2.Zero;
        private Vector2 TopRightPos = Vector2.Zero;
        private Vector2 BottomLeft = Vector2.Zero;
        private Vector2 BottomRight = Vector2.Zero;
        private Color SelectedColor = Color.Black;

        /// <summary>
        /// Set as soon as two or more touches are down, and cleared only on a frame with no
        /// touches. While it is set, one-finger drags do not move corners.
        /// </summary>
        private bool IsMultiTouchStarted;

        /// <summary>
        /// Shade painted around the crop. UpdateLayout picks red when the crop is too small and
        /// dark grey otherwise, and the next UpdateEffect() run uses it.
        /// </summary>
        private Color GridColor;

        private Vector4Animation V4AnimationForResize;
        private FloatAnimation FAnimationForFade;

        public bool IsDemoFinished;
        public bool IsDisposing { get; private set; }
        public bool IsDemo;
        private bool _IsDontTouch;
        /// <summary>
        /// Turning this on drops any current capture, so a drag in progress stops at once. Turning
        /// it off leaves the capture state as it is.
        /// </summary>
        public bool IsDontTouch
        {
            get { return _IsDontTouch; }
            set
            {
                _IsDontTouch = value;
                if (_IsDontTouch)
                {
                    IsTouchCaptured = false;
                }
            }
        }
        /// <summary>
        /// True from a first touch inside ImageBgRectf until release or a touch-free frame. While
        /// it is true, touches outside that area are still handled.
        /// </summary>
        public bool IsTouchCaptured { get; private set; }
        /// <summary>
        /// Static, so every subscriber hears the results of every instance. SaveResult raises it
        /// with the new texture.
        /// </summary>
        public static event EventHandler<ImageSizeChangedEventArgs> ImageSizeChanged;
        /// <summary>
        /// Control bounds in screen pixels, that is, already multiplied by PlatformSpec.Scale.
        /// GetRectf converts them back to unscaled units.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        public Margin Padding;
        /// <summary>
        /// SpriteBatch transform that Draw uses while IsComponentAnimation is true.
        /// ComponentAnimation rebuilds it on each Update.
        /// </summary>
        public Matrix MatrixComponentAnimation = Matrix.Identity;
        public bool IsComponentAnimation = false;
        public bool IsInitWithFadeAnimation = false;
        /// <summary>
        /// When true, Unload disposes Text2DSource as well. SaveResult clears it because the result
        /// texture is handed to ImageSizeChanged subscribers.
        /// </summary>
        public bool IsDisposeSourceAfterUnload = false;

        public Color ControlBgColor = Color.Transparent;
        public Color BgColor = new Color(175, 175, 175, 50);

        /// <summary>
        /// Fit scale set by UpdateImageScale. Pinch zoom keeps SpriteScale between MinScale and
        /// MinScale × MaxScale, for example 0.4 to 2.0 with MaxScale 5.
        /// </summary>
        public float MinScale;
        public float MaxScale = 5;
        /// <summary>
        /// Scales at which the image width or height exactly fills the image area.
        /// CheckDrawableArea compares SpriteScale with these per axis; the Scaled pair is the image
        /// size at the fit scale.
        /// </summary>
        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }
        /// <summary>
        /// Factor of the last pinch step. It is reset to 1 when the zoom hits a limit.
        /// </summary>
        public float ScaleFactor { get; private set; }
        public float SpriteScale { get; private set; }

        public float FadeAnimDuralation = 0.4f;

        private Sizef WindowSize;
        private Vector2 ScreenCenter;
        private Vector2 BgPos;
        /// <summary>
        /// Static outcome of the last OK press, shared by all instances.
        /// </summary>
        public static bool IsSuccess;

        /// <summary>
        /// Both are created anew by each SetMatrixAnimation call, so they stay null until the first
        /// call; Unload checks for that.
        /// </summary>
        private Vector2Animation TransformAnimation;
        private FloatAnimation ScaleAnimation;

        /// <summary>
        /// Actions that ComponentAnimation takes once the transform animation ends.
        /// </summary>
        private bool IsHide;
        private bool IsDispose;

        /// <summary>
        /// Draw-cycle flags. IsUpdateLayoutInDraw asks for a redraw, IsDrawLayout draws the layout
        /// straight to the screen this frame, and IsRenderRequired makes the next quiet frame bake
        /// it into RT2dControl.
        /// </summary>
        public bool IsUpdateLayoutInDraw { get; private set; }
        private bool IsRenderRequired;
        private bool IsDrawLayout;

        /// <summary>
        /// Set by UpdateEffect(bool) so that the costly warp render runs once, in the next Draw.
        /// IsShowCrop picks the shading style for that run.
        /// </summary>
        public bool IsUpdateEffectInDraw { get; private set; }
        private bool IsShowCrop = true;

        /// <summary>
        /// The rect is in unscaled units until LoadComponents scales it. Only the texture value is
        /// stored; a later replacement is reported through ImageSizeChanged, not through the ref
        /// argument.
        /// </summary>
        public PerspectiveComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
        }

        /// <summary>
        /// Converts degrees to radians by multiplying by π/180, so 90 gives about 1.5708.
        /// </summary>
        public float ConvertToRadian(float degree)
        {
            return degree * (float)Math.PI / 180f;
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            // The int -1 sets all four bytes to 255, which gives an opaque white pixel.
            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DPoint.SetData(new int[1] { -1 });

            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // The int 0 gives a fully transparent black pixel.
            Text2DFade.SetData(new int[1] { 0 });

            OriginSource = new Vector2(Text2DSource.Width / 2f, Text2DSource.Height / 2f);

            XnaHelper.LoadTexture(out Rt2dIndicator, "Content/ScaleFrame/ScaleFrame.png");
            // LoadComponents must run before the lines below. It sets ItemsRectf and
            // ComponentsStartY and converts Rectf to screen pixels.
            LoadComponents();

            // For example, ComponentsStartY 700, ItemsMargin 10, Scale 2 and Rectf.Y 0 give an
            // image area (700 − 10) × 2 − 0 = 1380 pixels high.
            ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);
            // RT2dControl matches the image area, so the cached view can be drawn 1:1.
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);

            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);
            ScreenCenter = new Vector2((ImageBgRectf.Width / 2) + ImageBgRectf.X, (ImageBgRectf.Height / 2) + ImageBgRectf.Y);
            // Sets MinScale, the full-screen scales, SpriteScale and SpritePos so that the source
            // fits the image area and is centered in it.
            UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);

            // Update Source Size
            float width = Text2DSource.Width;
            float height = Text2DSource.Height;
            // The drawn image is shrunk to 90% and centered. For example, with width 1000 and
            // SpriteScale 0.5, AddPos.X = (1000 − 900) / 2 × 0.5 = 25 screen pixels.
            AddScale = 0.9f;
            AddPos = new Vector2((width - width * AddScale) / 2f, (height - height * AddScale) / 2f);
            AddPos *= SpriteScale;

            // Control-relative position of the shrunk image's top-right corner. If it lies right
            // of BtnBeforeAfter's left edge and above BtnHidePoints' bottom, the image reaches
            // into that button column, so it is shrunk further to 0.78 and AddPos is recomputed.
            Vector2 CheckAreaPos = SpritePos + AddPos + (new Vector2(width, 0) * (SpriteScale * AddScale));
            if(CheckAreaPos.X > BtnBeforeAfter.Rectf.X && CheckAreaPos.Y < BtnHidePoints.Rectf.Y + BtnHidePoints.Rectf.Height)
            {
                AddScale = 0.78f;
                AddPos = new Vector2((width - width * AddScale) / 2f, (height - height * AddScale) / 2f);
                AddPos *= SpriteScale;
            }

            // The handles start on the source corners.
            ResetPerspectiveCoord();

            FAnimationForFade = new FloatAnimation();
            // The Finished handler unloads the component only after a closing fade.
            FAnimationForFade.Finished += FAnimationForFade_Finished;

            V4AnimationForResize = new Vector4Animation();

            // Source-sized, so corner and crop coordinates map 1:1 onto its pixels.
            RT2dEff = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height, RenderTargetUsage.DiscardContents);

            // Queues the first warp render, with crop shading, for the next Draw.
            UpdateEffect(true);

            // Renders immediately, so SBatch and the graphics device must already be available
            // here.
            LoadBgClip();

            IsUpdateLayoutInDraw = true;
            // The component can open either directly or with a fade.
            if (IsInitWithFadeAnimation)
            {
                FadeOpenAnimation();
            }

            base.LoadContent();
        }
        /// <summary>
        /// Renders the blurred background, stretched to the whole screen and shifted up by the
        /// bottom of the image area, into a target that covers only the screen below that line.
        /// UpdateLayout draws it back at BgPos.
        /// </summary>
        private void LoadBgClip()
        {
            float topbarheight = (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale;
            int width = (int)PlatformSpec.RealResolution.Width;
            int height = (int)(PlatformSpec.RealResolution.Height - topbarheight);
            // Per-axis factor that stretches Text2dBlur to the real resolution, for example 1080 /
            // 540 = 2 on X.
            Vector2 bgRatio = new Vector2(PlatformSpec.RealResolution.Width / BGComp.Text2dBlur.Width, PlatformSpec.RealResolution.Height / BGComp.Text2dBlur.Height);
            BgPos = new Vector2(0, topbarheight);

            Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice, width, height, RenderTargetUsage.DiscardContents);
            GraphicsDevice.SetRenderTarget(Rt2dBgClip);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: PlatformSpec.BlendState);
            // Drawing at -BgPos pulls the part below topbarheight up to the top of the target.
            SBatch.Draw(BGComp.Text2dBlur, -BgPos, null, Color.White, 0, Vector2.Zero, bgRatio, SpriteEffects.None, 0);
            SBatch.End();
            // Restores the back buffer so that later draws go to the screen.
            GraphicsDevice.SetRenderTarget(null);
        }
        /// <summary>
        /// Puts the handles back on the source corners, for example (0,0), (W,0), (0,H) and (W,H)
        /// with a margin of 0. Callers must queue UpdateEffect afterwards so that the image
        /// follows.
        /// </summary>
        private void ResetPerspectiveCoord()
        {
            // Update Source Size
            float width = Text2DSource.Width;
            float height = Text2DSource.Height;
            IndicatorMargin = 0;
            TopLeftPos = new Vector2(IndicatorMargin, IndicatorMargin);
            TopRightPos = new Vector2(width - IndicatorMargin, IndicatorMargin);
            BottomLeft = new Vector2(IndicatorMargin, height - IndicatorMargin);
            BottomRight = new Vector2(width - IndicatorMargin, height - IndicatorMargin);
        }
        private void LoadComponents()
        {
            // Content area inside Padding, still in unscaled units at this point.
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            float margin = PlatformSpec.ItemsMargin, itemsheight = PlatformSpec.PanelHeight, cornerradius = PlatformSpec.ItemsCornerRadius;
            // The button row sits one margin plus one panel height above the bottom of the content
            // area.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (margin + itemsheight);

            // The Cancel button sits at the left, pushed left by half the item height times the
            // corner-radius value.
            Rectanglef CancelRectf = new Rectanglef(ItemsRectf.X + -itemsheight / 2 * cornerradius, ComponentsStartY, itemsheight, itemsheight);
            CancelButton = new UIButtonView(Game, CancelRectf, SwitchModes.Press, "Content/ComponentIcons/Cancel.png")
            {
                IsBackButton = true,
                CornerRadius = cornerradius,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.15f,
                IconCenterIsCornerRadius = true,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            // Ok and Cancel start hidden and disabled. UpdateLayout shows Ok only when the crop is
            // large enough and this is not a demo.
            CancelButton.Initialize();
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            CancelButton.DrawOrder = 101;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;

            // The Ok button is aligned to the right edge of the content area.
            Rectanglef OkRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - itemsheight, ComponentsStartY, itemsheight, itemsheight);
            OkButton = new UIButtonView(Game, OkRectf, SwitchModes.Press, "Content/ComponentIcons/Ok.png")
            {
                CornerRadius = cornerradius,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            OkButton.Initialize();
            OkButton.Enabled = false;
            OkButton.Visible = false;
            OkButton.DrawOrder = 102;
            Game.Components.Add(OkButton);
            OkButton.Clicked += OkButton_Clicked;

            // The Reset button is centered horizontally on the content area.
            Rectanglef ResetRectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (itemsheight / 2), ComponentsStartY, itemsheight, itemsheight);
            BtnReset = new UIButtonView(Game, ResetRectf, SwitchModes.Press, "Content/ComponentIcons/Reset.png")
            {
                BlockMultiTouchDuralation = 0.25f,
                CornerRadius = cornerradius,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            BtnReset.Initialize();
            BtnReset.DrawOrder = 103;
            Game.Components.Add(BtnReset);
            BtnReset.Clicked += BtnReset_Clicked;

            // Placed in the top-right corner of Rectf, one margin in from both edges.
            Rectanglef RadioBtnRectf = new Rectanglef(Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin), Rectf.Y + PlatformSpec.ItemsMargin, PlatformSpec.BeforeAfterButtonSize, PlatformSpec.BeforeAfterButtonSize);
            BtnBeforeAfter = new UIButtonView(Game, RadioBtnRectf, SwitchModes.Press, "Content/ComponentIcons/BeforeAfter.png")
            {
                CornerRadius = 1,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            BtnBeforeAfter.Initialize();
            Game.Components.Add(BtnBeforeAfter);
            // Holding BeforeAfter shows the unwarped source and hides the handles. The capture
            // events only request a redraw, because UpdateLayout reads IsTouchCaptured directly.
            BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCaptureStarted;
            BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCaptureFinished;
            BtnBeforeAfter.DrawOrder = 300;

            // Placed one button size plus one margin below BeforeAfter, in the same column.
            Rectanglef ShowHideRectf = new Rectanglef(Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin), Rectf.Y + PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin * 2, PlatformSpec.BeforeAfterButtonSize, PlatformSpec.BeforeAfterButtonSize);
            BtnHidePoints = new UIButtonView(Game, ShowHideRectf, Rt2dIndicator)
            {
                CornerRadius = 1,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            BtnHidePoints.Initialize();
            Game.Components.Add(BtnHidePoints);
            // Holding this button hides the handles, so each capture change needs a redraw.
            BtnHidePoints.TouchCaptureStarted += BtnHidePoints_TouchCaptureStarted;
            BtnHidePoints.TouchCaptureFinished += BtnHidePoints_TouchCaptureFinished;
            BtnHidePoints.DrawOrder = 301;

            // The buttons were placed in unscaled units; from here on Rectf and ItemsRectf are in
            // screen pixels.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            ComponentOpenAnimation();
        }
        /// <summary>
        /// Each button starts at scale 0, pushed down by the distance from its top to the screen
        /// bottom, and springs to its place and full size with elastic easing. Ok is left out in
        /// demo mode.
        /// </summary>
        private void ComponentOpenAnimation()
        {
            BtnHidePoints.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnHidePoints.Rectf.Y), Vector2.Zero, Duralation, Delay);
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            BtnReset.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }
        /// <summary>
        /// Reverses the open animation over 0.4 s: each button shrinks to 0.8 while dropping off
        /// screen, with the hide and dispose flags set. In demo mode Ok is unloaded at once. The
        /// method then fades this component out, and that fade ends in Unload.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float duralation = 0.4f;

            BtnHidePoints.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnHidePoints.Rectf.Y), duralation, Delay, true, true);
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), duralation, Delay, true, true);
            }
            else
            {
                OkButton.Unload();
            }
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), duralation, Delay, true, true);
            BtnBeforeAfter.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnBeforeAfter.Rectf.Y), duralation, Delay, true, true);
            BtnReset.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnReset.Rectf.Y), duralation, Delay, true, true);
            FadeCloseAnimation();
        }
        /// <summary>
        /// These capture handlers only change what UpdateLayout draws, so they just request a
        /// layout redraw.
        /// </summary>
        private void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }
        private void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }
        private void BtnHidePoints_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }
        private void BtnHidePoints_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }
        /// <summary>
        /// Restores the default corners, queues a warp with crop shading and requests a redraw.
        /// </summary>
        private void BtnReset_Clicked(object sender, EventArgs e)
        {
            ResetPerspectiveCoord();
            UpdateEffect(true);
            IsUpdateLayoutInDraw = true;
        }
        /// <summary>
        /// Public form of the reset that also marks a demo as finished.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;
            }
            ResetPerspectiveCoord();
            UpdateEffect(true);
            IsUpdateLayoutInDraw = true;
        }
        /// <summary>
        /// Unsubscribes first, so further clicks during the close animation do nothing.
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }
        /// <summary>
        /// On success the source has already been replaced, the handler is removed and the
        /// component closes. On failure (a crop under 100 pixels on a side) the corners are reset
        /// and a localized message is shown.
        /// </summary>
        private void OkButton_Clicked(object sender, EventArgs e)
        {
            IsSuccess = SaveResult();

            if (IsSuccess)
            {
                OkButton.Clicked -= OkButton_Clicked;
                ComponentCloseAnimation();
            }
            else
            {
                BtnReset_Clicked(null, null);
                PlatformSpec.ShowMessageDialog("", Strings.GetString("PerspectiveFailed"), 2);
            }
        }
        /// <summary>
        /// rectf is in unscaled units, like the constructor's. Without animation the method
        /// rebuilds the rectangles, recreates RT2dControl at the new size and refits the image,
        /// which resets zoom and pan. With animation it only starts a 0.5 s linear tween from the
        /// current bounds; Update then feeds each in-between rectangle back through the
        /// non-animated path.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
        {
            if (!animated)
            {
                Rectf = rectf.Scale(PlatformSpec.Scale);
                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

                // The bottom of the image area still follows the ComponentsStartY computed in
                // LoadComponents.
                ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);
                // The old target is disposed before a new one is made at the new size.
                RT2dControl.Dispose(); RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);

                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;

                // Update Scale
                UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);
                IsUpdateLayoutInDraw = true;
            }
            else
            {
                Rectanglef prev = GetRectf();
                V4AnimationForResize.Init(new Vector4(prev.X, prev.Y, prev.Width, prev.Height), new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height), Linear.EaseNone, 0.5f);
            }
        }
        /// <summary>
        /// Makes the component visible and active, then runs the fade from 1 to 0.
        /// </summary>
        public void FadeOpenAnimation()
        {
            Visible = true;
            Enabled = true;
            FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation);
        }
        /// <summary>
        /// IsDisposing makes Update skip input and resize handling and blocks later
        /// SetMatrixAnimation calls. The fade keeps running because Update advances it before that
        /// check.
        /// </summary>
        public void FadeCloseAnimation()
        {
            Enabled = true;
            IsDisposing = true;
            FAnimationForFade.Init(0f, 1f, Linear.EaseNone, FadeAnimDuralation);
        }

        /// <summary>
        /// Only the closing fade runs toward 1, so a Fade above 0.5 here means the close has
        /// finished.
        /// </summary>
        private void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            if (Fade > 0.5f)
            {
                Unload();
            }
        }
        /// <summary>
        /// Undoes PlatformSpec.Scale; for example, with Scale 2 an X of 100 becomes 50.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }
        /// <summary>
        /// Ignored once the component is disposing. Otherwise it starts fresh scale and translation
        /// animations over the same duration and delay, and Update then drives them through
        /// ComponentAnimation.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing)
            {
                return;
            }
            if (isDispose)
            {
                IsDisposing = true;
            }
            Enabled = true;
            Visible = true;

            TransformAnimation = new Vector2Animation(); ScaleAnimation = new FloatAnimation();
            IsHide = isHide; IsDispose = isDispose; IsComponentAnimation = true;
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, delay: delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, delay: delay);
        }
        /// <summary>
        /// Advances the animations and builds the Draw transform. When the translation ends, it
        /// clears the animation flag and then hides or unloads according to the flags stored by
        /// SetMatrixAnimation.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float currentScale = 0;
                if (ScaleAnimation.IsAnimation) { currentScale = ScaleAnimation.Update(gameTime); }
                if (currentScale != 0)
                {
                    Vector2 CurrentPosition = TransformAnimation.Update(gameTime);
                    // Moves the top-center of Rectf to the origin, scales, moves it back and then
                    // applies the offset, so the control grows or shrinks around its top-center
                    // point.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + (Rectf.Width / 2)), -Rectf.Y, 0)) *
                        Matrix.CreateScale(new Vector3(currentScale, currentScale, 1)) *
                        Matrix.CreateTranslation(new Vector3((Rectf.X + (Rectf.Width / 2)), Rectf.Y, 0)) *
                        Matrix.CreateTranslation(new Vector3(CurrentPosition.X, CurrentPosition.Y, 0));
                }
                else
                {
                    // With no scale value, the matrix is a plain translation by the current
                    // offset.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
                }
            }
            else
            {
                IsComponentAnimation = false;
                if (IsHide)
                {
                    Enabled = false;
                    Visible = false;
                }
                if (IsDispose)
                {
                    Unload();
                }
            }
        }
        /// <summary>
        /// The animations advance first, so a close can still finish while IsDisposing blocks the
        /// rest of Update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }

            if (FAnimationForFade.IsAnimation)
            {
                Fade = FAnimationForFade.Update(gameTime);
            }
            if (IsDisposing)
            {
                return;
            }

            if (V4AnimationForResize.IsAnimation)
            {
                // Each tween step goes through the non-animated ReSize, which rebuilds the layout
                // and the control target.
                Vector4 vector4 = V4AnimationForResize.Update(gameTime);
                ReSize(new Rectanglef(vector4.X, vector4.Y, vector4.Z, vector4.W));
            }

            // Nothing more runs unless LoaddedEffects has published a new touch collection since
            // the last frame.
            if (LoaddedEffects.TCollectionIndex != TCollectionIndex) { TCollectionIndex = LoaddedEffects.TCollectionIndex; }
            else { return; }

            TCollection = LoaddedEffects.TCollection;
            // An empty collection ends both the capture and multi-touch mode. More than one touch
            // starts multi-touch mode, which then lasts until all fingers lift.
            if (TCollection.Count == 0)
            {
                IsTouchCaptured = false;
                IsMultiTouchStarted = false;
            }
            else if (TCollection.Count > 1)
            {
                IsMultiTouchStarted = true;
            }

            // Touches are ignored while touch is blocked or either top-right button is held. A
            // first touch outside the image area is also ignored unless a capture is already
            // running.
            if (TCollection.Count == 0 || IsDontTouch || BtnBeforeAfter.IsTouchCaptured || BtnHidePoints.IsTouchCaptured || (!IsTouchCaptured && !ImageBgRectf.Contains(TCollection[0].Position)))
            {
                return;
            }

            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();

            // A touch with no previous location is a new press.
            bool firstTouch = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
            // A release counts only for a touch this component captured.
            bool releasedTouch = ((TouchLoc.State == TouchLocationState.Released) && IsTouchCaptured);

            // Moving means a captured touch whose previous state was Pressed or Moved.
            bool moving = (!firstTouch && !releasedTouch & IsTouchCaptured && (PrevLoc.State == TouchLocationState.Moved || PrevLoc.State == TouchLocationState.Pressed));

            // The top-right buttons are hidden while the user works on the image.
            if (firstTouch)
            {
                BtnBeforeAfter.Visible = false; BtnBeforeAfter.Enabled = false;
                BtnHidePoints.Visible = false; BtnHidePoints.Enabled = false;
                IsTouchCaptured = true;
            }
            // On release the buttons come back, and the warp is queued again with crop shading.
            if (releasedTouch)
            {
                BtnBeforeAfter.Visible = true; BtnBeforeAfter.Enabled = true;
                BtnHidePoints.Visible = true; BtnHidePoints.Enabled = true;
                IsTouchCaptured = false;
                UpdateEffect(true);
                IsUpdateLayoutInDraw = true;
            }

            // Pinch input is handled as soon as multi-touch has started, even before a captured
            // move.
            if (moving || IsMultiTouchStarted)
            {
                HandleInput();
            }
            base.Update(gameTime);
        }
        /// <summary>
        /// Turns the current touches into either a two-finger pinch, which zooms and pans, or a
        /// one-finger drag, which moves the corner nearest the finger. Both read positions and
        /// deltas from the previous touch states.
        /// </summary>
        private void HandleInput()
        {
            TouchCollection collection = LoaddedEffects.TCollection;

            TouchLocation prevLoc_1, prevLoc_2;
            Vector2 curLoc_1 = Vector2.Zero, curLoc_2 = Vector2.Zero, delta1 = Vector2.Zero, delta2 = Vector2.Zero;
            bool isInside = false;
            GestureType gestureType = GestureType.None;
            int pressedCount = 0;
            // Only touches in the Moved state count toward picking the gesture.
            for (int i = 0; i < collection.Count; i++)
            {
                if (collection[i].State == TouchLocationState.Moved)
                {
                    pressedCount++;
                }
            }

            if (pressedCount == 2)
            {
                // Both touches need a previous location to give a delta.
                bool prevLoc = collection[0].TryGetPreviousLocation(out prevLoc_1), prevLoc2 = collection[1].TryGetPreviousLocation(out prevLoc_2);
                if (prevLoc & prevLoc2)
                {
                    curLoc_1 = collection[0].Position; curLoc_2 = collection[1].Position;
                    delta1 = curLoc_1 - prevLoc_1.Position; delta2 = curLoc_2 - prevLoc_2.Position;
                    isInside = true; gestureType = GestureType.Pinch;
                }
            }
            else if (pressedCount == 1)
            {
                // A single moving touch is read from the first entry of the collection.
                if (collection[0].TryGetPreviousLocation(out prevLoc_1))
                {
                    curLoc_1 = collection[0].Position;
                    delta1 = curLoc_1 - prevLoc_1.Position;
                    isInside = true; gestureType = GestureType.FreeDrag;
                }
            }
            if (isInside)
            {
                if (IsMultiTouchStarted && gestureType == GestureType.Pinch) // scale
                {
                    // Touch points are shifted into control-relative coordinates, the same space
                    // as SpritePos.
                    Vector2 rectfPosTransform = new Vector2(-Rectf.X, -Rectf.Y);

                    ScaleFactor = PinchZoom.GetScaleFactor(curLoc_1 + rectfPosTransform, curLoc_2 + rectfPosTransform, delta1, delta2);
                    // The zoom is clamped by snapping the scale to the limit and using a factor of
                    // 1. For example, SpriteScale 0.45 × 0.8 = 0.36 < MinScale 0.4, so SpriteScale
                    // becomes 0.4.
                    if (SpriteScale * ScaleFactor < MinScale)
                    {
                        SpriteScale = MinScale; ScaleFactor = 1;
                    }
                    else if (SpriteScale * ScaleFactor > MinScale * MaxScale)
                    {
                        SpriteScale = MinScale * MaxScale; ScaleFactor = 1;
                    }

                    // PinchZoom computes how far the sprite must move so that the pinch center
                    // stays in place under the new scale.
                    Vector2 posChanged = PinchZoom.GetTranslationDelta(curLoc_1 + rectfPosTransform, curLoc_2 + rectfPosTransform, delta1, delta2, SpritePos, ScaleFactor);
                    SpriteScale *= ScaleFactor;
                    SpritePos += posChanged;
                }
                else if (gestureType == GestureType.FreeDrag && !IsMultiTouchStarted) // move the point
                {
                    // Screen distance from the finger to each handle, using the sprite position
                    // and scale.
                    float distance_1 = Microsoft.Xna.Framework.Vector2.Distance(curLoc_1, Rectf_Location + SpritePos + TopLeftPos * SpriteScale);
                    float distance_2 = Microsoft.Xna.Framework.Vector2.Distance(curLoc_1, Rectf_Location + SpritePos + TopRightPos * SpriteScale);
                    float distance_3 = Microsoft.Xna.Framework.Vector2.Distance(curLoc_1, Rectf_Location + SpritePos + BottomLeft * SpriteScale);
                    float distance_4 = Microsoft.Xna.Framework.Vector2.Distance(curLoc_1, Rectf_Location + SpritePos + BottomRight * SpriteScale);

                    // Half the space freed by AddScale, in source pixels. For example, width 1000
                    // and AddScale 0.9 give 50, so X may range from −50 to 1050.
                    Vector2 AddLocFixSizeForScaleOut = new Vector2(Text2DSource.Width - Text2DSource.Width * AddScale, Text2DSource.Height - Text2DSource.Height * AddScale) / 2;
                    // Divides the screen delta by SpriteScale to get source pixels; for example,
                    // 10 pixels at scale 0.5 is 20 source pixels.
                    Vector2 posChanged = delta1 / SpriteScale;
                    // Only a strictly nearest corner is chosen; any tie falls through to
                    // BottomRight.
                    if (distance_1 < distance_2 && distance_1 < distance_3 && distance_1 < distance_4)
                    {
                        TopLeftPos += posChanged;
                        if (TopLeftPos.X < -AddLocFixSizeForScaleOut.X)
                        {
                            TopLeftPos.X = -AddLocFixSizeForScaleOut.X;
                        }
                        if (TopLeftPos.Y < -AddLocFixSizeForScaleOut.Y)
                        {
                            TopLeftPos.Y = -AddLocFixSizeForScaleOut.Y;
                        }
                        if (TopLeftPos.X > Text2DSource.Width + AddLocFixSizeForScaleOut.X)
                        {
                            TopLeftPos.X = Text2DSource.Width + AddLocFixSizeForScaleOut.X;
                        }
                        if (TopLeftPos.Y > Text2DSource.Height + AddLocFixSizeForScaleOut.Y)
                        {
                            TopLeftPos.Y = Text2DSource.Height + AddLocFixSizeForScaleOut.Y;
                        }
                    }
                    else if (distance_2 < distance_1 && distance_2 < distance_3 && distance_2 < distance_4)
                    {
                        TopRightPos += posChanged;
                        if (TopRightPos.X < -AddLocFixSizeForScaleOut.X)
                        {
                            TopRightPos.X = -AddLocFixSizeForScaleOut.X;
                        }
                        if (TopRightPos.Y < -AddLocFixSizeForScaleOut.Y)
                        {
                            TopRightPos.Y = -AddLocFixSizeForScaleOut.Y;
                        }
                        if (TopRightPos.X > Text2DSource.Width + AddLocFixSizeForScaleOut.X)
                        {
                            TopRightPos.X = Text2DSource.Width + AddLocFixSizeForScaleOut.X;
                        }
                        if (TopRightPos.Y > Text2DSource.Height + AddLocFixSizeForScaleOut.Y)
                        {
                            TopRightPos.Y = Text2DSource.Height + AddLocFixSizeForScaleOut.Y;
                        }
                    }
                    else if (distance_3 < distance_1 && distance_3 < distance_2 && distance_3 < distance_4)
                    {
                        BottomLeft += posChanged;
                        if (BottomLeft.X < -AddLocFixSizeForScaleOut.X)
                        {
                            BottomLeft.X = -AddLocFixSizeForScaleOut.X;
                        }
                        if (BottomLeft.Y < -AddLocFixSizeForScaleOut.Y)
                        {
                            BottomLeft.Y = -AddLocFixSizeForScaleOut.Y;
                        }
                        if (BottomLeft.X > Text2DSource.Width + AddLocFixSizeForScaleOut.X)
                        {
                            BottomLeft.X = Text2DSource.Width + AddLocFixSizeForScaleOut.X;
                        }
                        if (BottomLeft.Y > Text2DSource.Height + AddLocFixSizeForScaleOut.Y)
                        {
                            BottomLeft.Y = Text2DSource.Height + AddLocFixSizeForScaleOut.Y;
                        }
                    }
                    else
                    {
                        BottomRight += posChanged;
                        if (BottomRight.X < -AddLocFixSizeForScaleOut.X)
                        {
                            BottomRight.X = -AddLocFixSizeForScaleOut.X;
                        }
                        if (BottomRight.Y < -AddLocFixSizeForScaleOut.Y)
                        {
                            BottomRight.Y = -AddLocFixSizeForScaleOut.Y;
                        }
                        if (BottomRight.X > Text2DSource.Width + AddLocFixSizeForScaleOut.X)
                        {
                            BottomRight.X = Text2DSource.Width + AddLocFixSizeForScaleOut.X;
                        }
                        if (BottomRight.Y > Text2DSource.Height + AddLocFixSizeForScaleOut.Y)
                        {
                            BottomRight.Y = Text2DSource.Height + AddLocFixSizeForScaleOut.Y;
                        }
                    }
                    // While dragging, the warp is queued without crop bands, so the whole area
                    // outside the quad is shaded; release restores the bands.
                    UpdateEffect(false);
                    IsUpdateLayoutInDraw = true;
                    // Returns early so that a corner drag never repositions the sprite.
                    return;
                }
                // After a pinch, the sprite is pulled back within the image area.
                CheckDrawableArea();
            }
        }
        /// <summary>
        /// Keeps the sprite in view per axis. An image that fits at the current scale is kept
        /// inside the area, and a larger image is kept covering it with no gap at either edge.
        /// </summary>
        private void CheckDrawableArea()
        {
            // Right edge of the scaled sprite. For example, with area width 800, image width 1000
            // at scale 1 and SpritePos.X −300, the right edge is 700 < 800, so X moves by 100 to
            // −200.
            float posX = SpritePos.X + Text2DSource.Width * SpriteScale;
            if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (posX > ImageBgRectf.Width && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X += (ImageBgRectf.Width) - posX;
            }
            else if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (posX < (ImageBgRectf.Width) && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X += (ImageBgRectf.Width) - posX;
            }

            // The same rules apply vertically, using the height and FullScreenScaleHeight.
            float posY = SpritePos.Y + Text2DSource.Height * SpriteScale;
            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (posY > ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y += (ImageBgRectf.Height) - posY;
            }
            else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (posY < ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y += (ImageBgRectf.Height) - posY;
            }
            IsUpdateLayoutInDraw = true;
        }
        /// <summary>
        /// Maps the current touch into source pixels by subtracting the control and sprite offsets
        /// and dividing by SpriteScale. For example, touch X 300, Rectf.X 0, SpritePos.X 100 and
        /// scale 0.5 give 400.
        /// </summary>
        private Vector2 GetSpriteTouchPos()
        {
            float denRat = SpriteScale;
            float curRat = 1;
            Vector2 aspectRatio = new Vector2(1, 1) / denRat * curRat;
            return new Vector2((TouchLoc.Position.X - Rectf.X - SpritePos.X) * aspectRatio.X, (TouchLoc.Position.Y - Rectf.Y - SpritePos.Y) * aspectRatio.Y);
        }
        /// <summary>
        /// Fits the image inside the given area. For example, a 2000×1000 image in 800×600 gives
        /// width ratio 0.4 and height ratio 0.6, so the fit scale is 0.4, the scaled size is
        /// 800×400 and SpritePos is (0, 100).
        /// </summary>
        private void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
        {
            // FreeScreenScale can be more or less than ScaleWidth/ScaleHeight
            float imageWidth = imageSize.Width;
            float imageHeight = imageSize.Height;
            float containerWidth = rectf.Width;
            float containerHeight = rectf.Height;

            float freeScreenScale = MathHelper.Min((float)containerWidth / imageWidth, (float)containerHeight / imageHeight);
            MinScale = freeScreenScale;

            FullScreenScaleWidth = (float)containerWidth / imageWidth;
            FullScreenScaleHeight = (float)containerHeight / imageHeight;

            FullScreenScaledWidth = freeScreenScale * imageWidth;
            FullScreenScaledHeight = freeScreenScale * imageHeight;

            if (update)
            {
                SpriteScale = freeScreenScale;
            }

            // The sprite is recentered even when update is false.
            SpritePos = new Vector2((containerWidth - FullScreenScaledWidth) / 2, (containerHeight - FullScreenScaledHeight) / 2);
        }
        /// <summary>
        /// Nothing is drawn while the component is disabled. Queued warp and layout work is done
        /// here so that it runs once per frame.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
            {
                return;
            }

            // The warp render switches render targets, so it runs before any drawing to the
            // screen.
            if (IsUpdateEffectInDraw)
            {
                IsUpdateEffectInDraw = false;
                UpdateEffect();
            }
            // On a frame with changes, the layout is drawn straight to the screen. On the next
            // quiet frame it is baked into RT2dControl once, and later frames just draw that
            // texture.
            if (IsUpdateLayoutInDraw)
            {
                IsRenderRequired = true;
                IsDrawLayout = true;

                IsUpdateLayoutInDraw = false;
            }
            else if (IsRenderRequired)
            {
                IsDrawLayout = false;
                IsRenderRequired = false;

                UpdateLayout(true);
            }
            if (IsDrawLayout)
            {
                UpdateLayout(false);
            }

            
            // While buttons animate, the cached view follows the same transform.
            if (IsComponentAnimation)
            {
                SBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: PlatformSpec.BlendState, transformMatrix: MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: PlatformSpec.BlendState);
            }

            // Passes the fade progress and transition texture to the effect and applies its first
            // pass while a fade is running.
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
            }
            if (!IsDrawLayout)
            {
                // The cached view is drawn only when the layout was not drawn directly this frame.
                SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White, 0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0f);
            }
            SBatch.End();

            base.Draw(gameTime);
        }
        /// <summary>
        /// Draws a filled rectangle in the on-screen text background color at pos, 10 × Scale
        /// pixels taller than size, in a batch of its own.
        /// </summary>
        private void DrawRect(Vector2 pos, Vector2 size)
        {
            float X, Y;
            X = size.X;
            Y = size.Y;
            Vector2 scale = new Vector2(X, Y + 10 * PlatformSpec.Scale);

            SBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: PlatformSpec.BlendState);
            SBatch.Draw(Text2DPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            SBatch.End();
        }
        /// <summary>
        /// Convenience overload that unpacks the four corner vectors in top-left, top-right,
        /// bottom-left, bottom-right order.
        /// </summary>
        private Matrix RectToQuad(Rectangle rect, Vector2 topLeft, Vector2 topRight, Vector2 bottomLeft, Vector2 bottomRight)
        {
            return RectToQuad(rect, topLeft.X, topLeft.Y, topRight.X, topRight.Y, bottomLeft.X, bottomLeft.Y, bottomRight.X, bottomRight.Y);
        }
        /// <summary>
        /// Builds a projective matrix that maps the rectangle onto the quad given by the corner
        /// coordinates (top-left, top-right, bottom-left, bottom-right). Every term is divided by i
        /// so that the matrix is normalized.
        /// </summary>
        private Matrix RectToQuad(Rectangle rect, float x1a, float y1a, float x2a, float y2a, float x3a, float y3a, float x4a, float y4a)
        {
            // x2 and y2 are the rectangle's width and height, not a second corner.
            float x1 = rect.X, y1 = rect.Y, x2 = rect.Width, y2 = rect.Height;
            float y21 = y2a - y1a, y32 = y3a - y2a, y43 = y4a - y3a, y14 = y1a - y4a, y31 = y3a - y1a, y42 = y4a - y2a;
            float a = -y2 * (x2a * x3a * y14 + x2a * x4a * y31 - x1a * x4a * y32 + x1a * x3a * y42);
            float b = x2 * (x2a * x3a * y14 + x3a * x4a * y21 + x1a * x4a * y32 + x1a * x2a * y43);
            float c = y2 * x1 * (x2a * x3a * y14 + x2a * x4a * y31 - x1a * x4a * y32 + x1a * x3a * y42) - y2 * x2 * x1a * (x4a * y32 - x3a * y42 + x2a * y43) - x2 * y1 * (x2a * x3a * y14 + x3a * x4a * y21 + x1a * x4a * y32 + x1a * x2a * y43);
            float d = -y2 * (x4a * y21 * y3a - x2a * y1a * y43 - x3a * y21 * y4a + x1a * y2a * y43);
            float e = x2 * (x4a * y2a * y31 - x3a * y1a * y42 - x2a * y31 * y4a + x1a * y3a * y42);
            float f = -(x2 * (x4a * (y1 * y2a * y31 + y2 * y1a * y32) - x3a * (y2 + y1) * y1a * y42 + y2 * x2a * y1a * y43 + x2a * y1 * (y1a - y3a) * y4a + x1a * y1 * y3a * (-y2a + y4a)) - y2 * x1 * (x4a * y21 * y3a - x2a * y1a * y43 + x3a * (y1a - y2a) * y4a + x1a * y2a * (-y3a + y4a)));
            float g = y2 * (x3a * y21 - x4a * y21 + (-x1a + x2a) * y43);
            float h = x2 * (-x2a * y31 + x4a * y31 + (x1a - x3a) * y42);
            float i = x2 * y1 * (x2a * y31 - x4a * y31 - x1a * y42 + x3a * y42) + y2 * (x1 * (-(x3a * y21) + x4a * y21 + x1a * y43 - x2a * y43) + x2 * (-(x3a * y2a) + x4a * y2a + x2a * y3a - x4a * y3a - x2a * y4a + x3a * y4a));
            double j = 0.0001;
            // If the magnitude of i is below 0.0001, it is replaced by ±0.0001 to avoid dividing
            // by almost nothing; an exact zero becomes −0.0001.
            if (Math.Abs(i) < j)
            {
                i = (float)(j * (i > 0 ? 1 : -1));
            }
            // The fourth column carries g and h, so the w component varies across the sprite and
            // the perspective divide bends the rectangle into the quad.
            return new Matrix(a / i, d / i, 0, g / i, b / i, e / i, 0, h / i, 0, 0, 1, 0, c / i, f / i, 0, 1);
        }
        /// <summary>
        /// Renders the source, warped onto the corner quad, into RT2dEff and shades everything
        /// outside the crop or the quad. It also recomputes CropStart and CropEnd, which
        /// UpdateLayout and SaveResult rely on.
        /// </summary>
        private void UpdateEffect()
        {
            bool showCrop = IsShowCrop;

            bool isShowGrid = false;
            // Each corner is pushed outward by IndicatorMargin.
            Vector2 ptl = TopLeftPos + new Vector2(-IndicatorMargin, -IndicatorMargin);
            Vector2 ptr = TopRightPos + new Vector2(IndicatorMargin, -IndicatorMargin);
            Vector2 pbl = BottomLeft + new Vector2(-IndicatorMargin, IndicatorMargin);
            Vector2 pbr = BottomRight + new Vector2(IndicatorMargin, IndicatorMargin);

            Matrix quadTransform = RectToQuad(new Rectangle(0, 0, Text2DSource.Width, Text2DSource.Height), ptl, ptr, pbl, pbr);
            // The crop is the largest axis-aligned rectangle inside the corners. For example, TL
            // (50,40), TR (950,20), BL (30,900) and BR (980,960) give a start of (50,40) and an
            // end of (950,900).
            CropStart = new Vector2(Math.Max(ptl.X, pbl.X), Math.Max(ptl.Y, ptr.Y));
            CropEnd = new Vector2(Math.Min(ptr.X, pbr.X), Math.Min(pbl.Y, pbr.Y));

            // The crop is clamped to the source bounds, so SaveResult never reads outside RT2dEff.
            if (CropStart.X < 0) { CropStart.X = 0; }
            if (CropStart.Y < 0) { CropStart.Y = 0; }
            if (CropEnd.X > Text2DSource.Width) { CropEnd.X = Text2DSource.Width; }
            if (CropEnd.Y > Text2DSource.Height) { CropEnd.Y = Text2DSource.Height; }

            // RT2dEff
            GraphicsDevice.SetRenderTarget(RT2dEff);
            // With crop bands, the background stays clear; without them, everything outside the
            // warped quad shows GridColor.
            if (showCrop)
            {
                GraphicsDevice.Clear(Color.Transparent);
            }
            else
            {
                GraphicsDevice.Clear(GridColor);
            }

            // The quad transform deforms the source rectangle onto the handles' quad.
            SBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: PlatformSpec.BlendState, transformMatrix: quadTransform);
            SBatch.Draw(Text2DSource, Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.01f);

            if (!showCrop && isShowGrid)
            {
                float gridColumn = 3;
                float gridRow = 3;

                Sizef sizeDst = new Sizef(RT2dEff.Width, RT2dEff.Height);

                if (sizeDst.Width > sizeDst.Height)
                {
                    gridColumn = gridRow * (sizeDst.Width / sizeDst.Height);
                }
                else
                {
                    gridRow = gridColumn / (sizeDst.Width / sizeDst.Height);
                }
                float wMargin = 1.4f / (SpriteScale * AddScale);
                Sizef column = new Sizef((sizeDst.Width - wMargin) / (gridColumn), (sizeDst.Height - wMargin) / (gridRow));
                for (float i = 1; i < gridColumn; i++)
                {
                    SBatch.Draw(Text2DPoint, new Vector2(i * column.Width, 0), null, GridColor, 0, Vector2.Zero, new Vector2(wMargin, sizeDst.Height), SpriteEffects.None, 0);
                }
                for (float i = 1; i < gridRow; i++)
                {
                    SBatch.Draw(Text2DPoint, new Vector2(0, i * column.Height), null, GridColor, 0, Vector2.Zero, new Vector2(sizeDst.Width, wMargin), SpriteEffects.None, 0);
                }
            }
            SBatch.End();
            // Four bands cover everything outside the crop without overlapping: full-height strips
            // left and right, then top and bottom strips between them.
            if (showCrop)
            {
                SBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: PlatformSpec.BlendState);
                SBatch.Draw(Text2DPoint, Vector2.Zero, null, GridColor, 0, Vector2.Zero, new Vector2(CropStart.X, Text2DSource.Height), SpriteEffects.None, 0);
                SBatch.Draw(Text2DPoint, new Vector2(CropEnd.X, 0), null, GridColor, 0, Vector2.Zero, new Vector2(Text2DSource.Width - CropEnd.X, Text2DSource.Height), SpriteEffects.None, 0);
                SBatch.Draw(Text2DPoint, new Vector2(CropStart.X, 0), null, GridColor, 0, Vector2.Zero, new Vector2(CropEnd.X - CropStart.X, CropStart.Y), SpriteEffects.None, 0);
                SBatch.Draw(Text2DPoint, new Vector2(CropStart.X, CropEnd.Y), null, GridColor, 0, Vector2.Zero, new Vector2(CropEnd.X - CropStart.X, Text2DSource.Height - CropEnd.Y), SpriteEffects.None, 0);
                SBatch.End();
            }

            GraphicsDevice.SetRenderTarget(null);
        }
        /// <summary>
        /// Only queues work. Draw runs the render, so several calls in one frame cost a single
        /// render.
        /// </summary>
        private void UpdateEffect(bool showCrop)
        {
            IsUpdateEffectInDraw = true;
            IsShowCrop = showCrop;
        }
        /// <summary>
        /// Updates the Ok state and shade color from the crop size, then draws the image and the
        /// handles, either into RT2dControl or straight to the screen.
        /// </summary>
        private void UpdateLayout(bool inRenderTarget)
        {
            // A crop under PlatformSpec.MinSize on either axis hides Ok and turns the shading red.
            if (CropEnd.X - CropStart.X < PlatformSpec.MinSize || CropEnd.Y - CropStart.Y < PlatformSpec.MinSize)
            {
                OkButton.Visible = false; OkButton.Enabled = false;
                GridColor = Color.FromNonPremultiplied(255, 0, 0, 200);
            }
            else
            {
                GridColor = Color.FromNonPremultiplied(0, 0, 0, 200);
                if (!IsDemo)
                {
                    OkButton.Visible = true; OkButton.Enabled = true;
                }
            }
            

            // Inside RT2dControl positions are relative to the control; drawn directly to the
            // screen, they are shifted by the control's location.
            Vector2 pointPos = SpritePos + AddPos;
            if (inRenderTarget)
            {
                GraphicsDevice.SetRenderTarget(RT2dControl);
                GraphicsDevice.Clear(ControlBgColor);
            }
            else
            {
                pointPos += Rectf_Location;
            }

            SBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: PlatformSpec.BlendState);
            // While BeforeAfter is held, the untouched source is shown instead of the warp, at the
            // same place and scale.
            if (!BtnBeforeAfter.IsTouchCaptured)
            {
                SBatch.Draw(RT2dEff, pointPos, null, Color.White, 0, Vector2.Zero, SpriteScale * AddScale, SpriteEffects.None, 0);
            }
            else
            {
                SBatch.Draw(Text2DSource, pointPos, null, Color.White, 0, Vector2.Zero, SpriteScale * AddScale, SpriteEffects.None, 0);
            }
            SBatch.End();
            // The handles are hidden while either top-right button is held.
            if (!BtnBeforeAfter.IsTouchCaptured && ! BtnHidePoints.IsTouchCaptured)
            {
                SBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: PlatformSpec.BlendState);
                // Scales the handle so that its larger side is 1.8 × ScaleSFrameSize. For example,
                // a 64-pixel texture and a size of 40 give a scale of 1.125, or 72 pixels.
                float IndicatorSFrameSize = PlatformSpec.ScaleSFrameSize * 1.8f /Math.Max(Rt2dIndicator.Width, Rt2dIndicator.Height);
                // Each handle is centered on its corner, mapped to the screen with the same scale
                // as the image.
                SBatch.Draw(Rt2dIndicator, pointPos + TopLeftPos * (SpriteScale * AddScale), null, Color.White, 0, new Vector2(Rt2dIndicator.Width / 2f, Rt2dIndicator.Height / 2f), IndicatorSFrameSize, SpriteEffects.None, 0);
                SBatch.Draw(Rt2dIndicator, pointPos + TopRightPos * (SpriteScale * AddScale), null, Color.White, 0, new Vector2(Rt2dIndicator.Width / 2f, Rt2dIndicator.Height / 2f), IndicatorSFrameSize, SpriteEffects.None, 0);
                SBatch.Draw(Rt2dIndicator, pointPos + BottomLeft * (SpriteScale * AddScale), null, Color.White, 0, new Vector2(Rt2dIndicator.Width / 2f, Rt2dIndicator.Height / 2f), IndicatorSFrameSize, SpriteEffects.None, 0);
                SBatch.Draw(Rt2dIndicator, pointPos + BottomRight * (SpriteScale * AddScale), null, Color.White, 0, new Vector2(Rt2dIndicator.Width / 2f, Rt2dIndicator.Height / 2f), IndicatorSFrameSize, SpriteEffects.None, 0);
                SBatch.End();
            }

            if (inRenderTarget)
            {
                GraphicsDevice.SetRenderTarget(null);
            }
            else
            {
                // On the direct path, the background clip is drawn again at its fixed screen
                // position.
                SBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: PlatformSpec.BlendState);
                SBatch.Draw(Rt2dBgClip, BgPos, null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                SBatch.End();
            }
        }
        /// <summary>
        /// Copies the crop rectangle out of RT2dEff into a new texture that replaces the source,
        /// then raises ImageSizeChanged with it. Returns false without changing anything if either
        /// side of the crop is under 100 pixels.
        /// </summary>
        public bool SaveResult()
        {
            Sizef resultSize = new Sizef(CropEnd.X - CropStart.X, CropEnd.Y - CropStart.Y);
            if (resultSize.Width < 100 || resultSize.Height < 100)
            {
                return false;
            }
            // For example, a crop from (50,40) to (950,900) gives a 900×860 target.
            RenderTarget2D target = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)resultSize.Width, (int)resultSize.Height, RenderTargetUsage.DiscardContents);

            Matrix quadTransform = Matrix.Identity;

            GraphicsDevice.SetRenderTarget(target);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(sortMode: SpriteSortMode.Deferred, blendState: PlatformSpec.BlendState, transformMatrix: quadTransform);
            // Drawing at −CropStart moves the crop's top-left to the target origin, and pixels
            // outside the target are cut off.
            SBatch.Draw(RT2dEff, -CropStart, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            // The old source is released, because the new target takes its place.
            Text2DSource.Dispose();
            Text2DSource = null;

            Text2DSource = target;
            // The new texture is handed to subscribers, so Unload must not dispose it.
            IsDisposeSourceAfterUnload = false;
            ImageSizeChanged?.Invoke(this, new ImageSizeChangedEventArgs() { Text2dResult = Text2DSource });
            return true;
        }
        protected override void Dispose(bool disposing) { base.Dispose(disposing); }
        protected override void UnloadContent() { base.UnloadContent(); }
        private void ClearAllDelegatesOfTheEventHandler()
        {
        }
        /// <summary>
        /// Removes the component from the game and releases its animations and textures;
        /// Text2DSource is released only when IsDisposeSourceAfterUnload is set. It ends by
        /// disposing the component itself.
        /// </summary>
        public void Unload()
        {
            Enabled = false; Visible = false;
            Game.Components.Remove(this);

            FAnimationForFade.Unload();
            V4AnimationForResize.Unload(); 
            // The matrix animations exist only if SetMatrixAnimation has run.
            if(TransformAnimation != null)
            {
                TransformAnimation.Unload();
            }
            if(ScaleAnimation != null)
            {
                ScaleAnimation.Unload();
            }

            ClearAllDelegatesOfTheEventHandler();

            if (IsDisposeSourceAfterUnload)
            {
                Text2DSource.Dispose(); Text2DSource = null;
            }
            RT2dControl.Dispose(); RT2dControl = null;
            RT2dEff.Dispose(); RT2dEff = null;

            // Checked for null because Unload may run before LoadBgClip has created it.
            if(Rt2dBgClip != null)
            {
                Rt2dBgClip.Dispose(); Rt2dBgClip = null;
            }
            Text2DPoint.Dispose(); Text2DPoint = null;
            Text2DFade.Dispose(); Text2DFade = null;

            Dispose();
        }
        protected override void OnVisibleChanged(object sender, EventArgs args) { base.OnVisibleChanged(sender, args); }
        protected override void OnEnabledChanged(object sender, EventArgs args) { base.OnEnabledChanged(sender, args); }
    }
}
