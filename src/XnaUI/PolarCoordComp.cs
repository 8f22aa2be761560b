/*
 * Edits one source texture with a polar-coordinate shader that six sliders control, and lets the
 * user pan and pinch-zoom the result inside an image area above the slider panel. LoadContent
 * builds the controls, render targets and a copy of the source whose left and right edges are
 * blended. Update copies slider values into fields and handles touch, setting the
 * IsUpdateEffectInDraw and IsUpdateLayoutInDraw flags. Draw then re-renders the shader output into
 * RT2dEff and the panned and zoomed view into RT2dControl, or draws the shader straight to the
 * screen while a slider moves. Ok copies RT2dEff back into the source. Closing ends in Unload,
 * which releases the GPU resources.
 */
namespace XnaUI
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input.Touch;
    using SharedClasses;
    using XNAAnimation;

    public partial class PolarCoordComp : DrawableGameComponent
    {
        /// <summary>
        /// Shared batch taken from the game's services in LoadContent. Every drawing method begins
        /// and ends its own batch on it.
        /// </summary>
        SpriteBatch SBatch;

        /// <summary>
        /// BtnReset stays hidden until a slider drag ends. While BtnBeforeAfter is held, the layout
        /// shows the untouched source.
        /// </summary>
        UIButtonView BtnBeforeAfter, BtnReset;

        /// <summary>
        /// Each slider feeds one shader parameter. Update compares each slider's value with its
        /// matching *Value field every frame.
        /// </summary>
        UISliderView SliderBulge, SliderWrap, SliderLongitude, SliderLatitude, SliderZoom, SliderRotate;

        /// <summary>
        /// RT2dControl is the size of ImageBgRectf and holds the panned and zoomed view that is
        /// drawn at rest. RT2dEff has the source's size and holds the full-resolution shader
        /// output.
        /// </summary>
        RenderTarget2D RT2dControl, RT2dEff;

        /// <summary>
        /// Copy of the source whose outer columns are replaced with a horizontally blurred strip,
        /// so the right-to-left edge join is softened. The shader always reads this copy, never the
        /// raw source.
        /// </summary>
        RenderTarget2D RT2dBlurImage;
        /// <summary>
        /// Screen-wide slice of the blurred background, running from the bottom of the image area
        /// to the bottom of the screen. It is drawn over the panel during live slider previews.
        /// </summary>
        RenderTarget2D Rt2dBgClip;

        /// <summary>
        /// Text2DPoint and Text2DFade are 1x1 textures. Text2DPoint has all bits set and is
        /// stretched and tinted by DrawRect. Text2DFade is all zero and is fed to the fade
        /// transition effect.
        /// </summary>
        Texture2D Text2DSource, Text2DFade, Text2DPoint;

        /// <summary>
        /// EffPolar takes the rotate, latitude, zoom, wrap, longitude and bulge parameters. EffFade
        /// takes the Progress value that the fade animation drives.
        /// </summary>
        Effect EffPolar, EffFade;

        SpriteFont Font;

        /// <summary>
        /// Cached screen-pixel top-left corners of Rectf and ItemsRectf. They are refreshed
        /// whenever those rectangles are rebuilt.
        /// </summary>
        Vector2 Rectf_Location, ItemsRectf_Location;

        /// <summary>
        /// Centre of the source texture in its own pixels.
        /// </summary>
        Vector2 OriginSource;

        /// <summary>
        /// Localized slider labels, looked up once so the value overlay does not look them up every
        /// frame.
        /// </summary>
        string StringLczBulge, StringLczWrap, StringLczLongitude, StringLczLatitude, StringLczZoom, StringLczRotate;
        /// <summary>
        /// Overlay text from the previous frame. The font is measured again only when this string
        /// changes.
        /// </summary>
        string DrawValues;
        Vector2 FullTextSize;
        /// <summary>
        /// Factor that scales the measured text height to PlatformSpec.OnScreenTextHeight.
        /// </summary>
        float TextScale;
        Vector2 TextSize, TextSizeOrigin;
        /// <summary>
        /// Screen-pixel centre of ItemsRectf. The value overlay is centred horizontally on its X.
        /// </summary>
        Vector2 Center;

        /// <summary>
        /// Latest touch snapshot, copied from LoaddedEffects only when its index changes.
        /// </summary>
        TouchCollection TCollection;

        TouchLocation TouchLoc, PrevLoc;
        /// <summary>
        /// Delay and duration, in seconds, of the opening slide-in of the controls.
        /// </summary>
        float Delay = 0;
        float Duralation = 1.0f;
        /// <summary>
        /// Index of the last processed touch snapshot. It starts at -1 so that the first snapshot
        /// from LoaddedEffects is always processed.
        /// </summary>
        int TCollectionIndex = -1;
        /// <summary>
        /// Top-left offset of the scaled image inside the image area, in screen pixels relative to
        /// Rectf's corner. Panning, pinching and CheckDrawableArea adjust it.
        /// </summary>
        Vector2 SpritePos;
        /// <summary>
        /// Image area in screen pixels. It starts at ItemsRectf's corner, is as wide as Rectf, and
        /// reaches down to one margin above the slider panel.
        /// </summary>
        Rectanglef ImageBgRectf;
        public UIButtonView CancelButton {get; private set;}

        public UIButtonView OkButton {get; private set;}

        /// <summary>
        /// Set as soon as closing starts. From then on Update skips sliders and touch, and
        /// SetMatrixAnimation ignores new requests.
        /// </summary>
        public bool IsDisposing {get; private set;}

        /// <summary>
        /// Top of the slider panel in unscaled layout units. Every use multiplies it by
        /// PlatformSpec.Scale.
        /// </summary>
        float ComponentsStartY;

        /// <summary>
        /// True from the start to the end of a slider drag. While true, Draw paints the label and
        /// value overlay.
        /// </summary>
        bool IsDrawValues;

        /// <summary>
        /// for double tap/pinch zoom
        /// </summary>
        bool IsMultiTouchStarted;

        /// <summary>
        /// Setting this to true also drops any current image capture, so a drag in progress stops
        /// at once.
        /// </summary>
        public bool IsDontTouch {
            get { return _IsDontTouch; }
            set
              {
              _IsDontTouch = value;
              if (_IsDontTouch)
                   IsTouchCaptured = false;
              }
        }
        bool _IsDontTouch;

        /// <summary>
        /// True while a touch that began inside the image area is being tracked, from its press
        /// until its release.
        /// </summary>
        public bool IsTouchCaptured {get; private set;}


        /// <summary>
        /// Set unscaled by the constructor, then converted to screen pixels in LoadComponents and
        /// ReSize.
        /// </summary>
        public Rectanglef Rectf {get; private set;}
        public Rectanglef ItemsRectf {get; private set;}

        /// <summary>
        /// The first two are the scales that make the source exactly fill the image area's width or
        /// height. The last two are the source's size at MinScale.
        /// </summary>
        public float FullScreenScaleWidth {get; private set;}
        public float FullScreenScaleHeight {get; private set;}
        public float FullScreenScaledWidth {get; private set;}
        public float FullScreenScaledHeight {get; private set;}
        /// <summary>
        /// Per-event pinch multiplier. It is forced to 1 when the scale is clamped.
        /// </summary>
        public float ScaleFactor {get; private set;}
        /// <summary>
        /// Current display scale of the source inside the image area.
        /// </summary>
        public float SpriteScale {get; private set;}
        /// <summary>
        /// Dirty flags that Draw consumes. The effect flag re-renders RT2dEff, and the layout flag
        /// re-renders RT2dControl from RT2dEff.
        /// </summary>
        public bool IsUpdateEffectInDraw {get; private set;}
        public bool IsUpdateLayoutInDraw {get; private set;}
        /// <summary>
        /// drop area
        /// </summary>
        public Margin Padding;

        /// <summary>
        /// Initial shader parameters. They must match the defaults that Clean restores, or a reset
        /// would not return to the opening look.
        /// </summary>
        float BulgeValue;
        float WrapValue = 1.0f;
        float LongitudeValue = 360;
        float LatitudeValue = -90;
        float ZoomValue = 0.25f;
        float RotateValue = 180;

        /// <summary>
        /// Interpolates x, y, width and height in unscaled units. Each step is applied through
        /// ReSize.
        /// </summary>
        Vector4Animation V4AnimationForResize;
        /// <summary>
        /// Drives Fade from 1 to 0 when opening and from 0 to 1 when closing. Its Finished handler
        /// unloads the component only after closing.
        /// </summary>
        FloatAnimation FAnimationForFade;
        /// <summary>
        /// In demo mode the Ok button never slides in, and Clean marks the demo as finished.
        /// </summary>
        public bool IsDemoFinished, IsDemo;

        /// <summary>
        /// Whole-component transform that BeginSBatch uses while IsComponentAnimation is true.
        /// ComponentAnimation rebuilds it every frame.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;
        public bool IsInitWithFadeAnimation;
        /// <summary>
        /// When true, Unload also disposes the texture passed to the constructor.
        /// </summary>
        public bool IsDisposeSourceAfterUnload;
        /// <summary>
        /// Clear colour for RT2dControl, seen around the image wherever it does not cover the area.
        /// </summary>
        public Color ControlBgColor;
        public Color BgColor;

        /// <summary>
        /// Fit-to-area scale that UpdateImageScale computes. It is also the lower pinch limit.
        /// </summary>
        public float MinScale;

        /// <summary>
        /// Multiplier on MinScale. The upper pinch limit is MinScale * MaxScale.
        /// </summary>
        public float MaxScale;

        public float FadeAnimDuralation;
        /// <summary>
        /// Fade progress. It starts at 1, and Draw only passes it to EffFade while the fade
        /// animation runs.
        /// </summary>
        float Fade = 1.0f;
        Sizef WindowSize;
        Vector2 ScreenCenter;

        /// <summary>
        /// Screen position of Rt2dBgClip, with X 0 and Y at the bottom of the image area.
        /// </summary>
        Vector2 BgPos;

        /// <summary>
        /// Created anew by each SetMatrixAnimation call, so they are null until the first call.
        /// Unload checks them for null for that reason.
        /// </summary>
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;
        /// <summary>
        /// Actions that ComponentAnimation takes once the transform animation ends: hide, and
        /// unload.
        /// </summary>
        bool IsHide;
        bool IsDispose;
        /// <summary>
        /// True while any slider is held or its thumb is still animating. Draw then previews the
        /// shader live and defers both render-target updates.
        /// </summary>
        bool SliderMoving;
        bool SliderRotateMove, SliderLatitudeMove, SliderZoomMove, SliderWrapMove, SliderLongitudeMove, SliderBulgeMove;


        /// <summary>
        /// The rectangle is in unscaled layout units, the same units GetRectf returns. The texture
        /// is only stored here; SaveResult later draws into it as a render target.
        /// </summary>
        public PolarCoordComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// The order matters. LoadComponents must run first because it sets ItemsRectf and
        /// ComponentsStartY and scales Rectf. ImageBgRectf, RT2dControl, the background clip and
        /// the image fit all depend on those values.
        /// </summary>
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Font = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);
            // A 1x1 texture filled with -1, which sets every bit. DrawRect stretches it into a
            // solid bar of any tint.
            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DPoint.SetData(new int[] {-1});
            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DFade.SetData(new int[] {0});
            EffPolar = LoaddedEffects.PolarEffect;
            OriginSource = new Vector2(Text2DSource.Width / 2.0f, Text2DSource.Height / 2.0f);
            LoadComponents();
            // Height example: ComponentsStartY 500, ItemsMargin 10, Scale 2 and Rectf.Y 40 give
            // (490 * 2) - 40 = 940 pixels. Rectf.Y is already scaled at this point.
            ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, ((ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale) - Rectf.Y);
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height);
            // Same size as the source, so SaveResult can copy the effect output back one to one.
            RT2dEff = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height);
            LoadBgClip();
            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);
            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
            WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);
            _ = WindowSize;
            ScreenCenter = new Vector2((ImageBgRectf.Width / 2) + ImageBgRectf.X, (ImageBgRectf.Height / 2) + ImageBgRectf.Y);
            _ = PlatformSpec.RealResolution.Width;
            // Fits the image in the new area, then sets SpriteScale to the fit scale and centres
            // the image.
            UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);
            FAnimationForFade = new FloatAnimation();
            FAnimationForFade.Finished += FAnimationForFade_Finished;
            V4AnimationForResize = new Vector4Animation();
            CreateBlurSource();
            // Both flags start true so the first Draw renders the effect and the layout before
            // anything is shown.
            IsUpdateEffectInDraw = true;
            IsUpdateLayoutInDraw = true;

            if (IsInitWithFadeAnimation)
                 FadeOpenAnimation();

            base.LoadContent();
        }

        /// <summary>
        /// Builds RT2dBlurImage in three passes so that the source's right-to-left join is blurred.
        /// Example with a source 1000 pixels wide: the strip is 35 pixels. Columns 965 to 999 are
        /// drawn into the strip's left half and columns 0 to 34 into its right half. The strip is
        /// blurred. Its right half is pasted back over columns 0 to 34 and its left half over
        /// columns 965 to 999.
        /// </summary>
        void CreateBlurSource()
        {
            int width = (int)(Text2DSource.Width * 0.035f);
            // Keeps the strip at least 5 pixels wide, so very narrow sources still get a blend.
            if (width < 5)
                width = 5;
            RenderTarget2D RTSource = XnaHelper.CreateRenderTarget(GraphicsDevice, width * 2, Text2DSource.Height);
            RT2dBlurImage = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height);
            GraphicsDevice.SetRenderTarget(RTSource);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            // Moves the source left by its width minus half the strip, so its rightmost columns
            // land in the strip's left half.
            SBatch.Draw(Text2DSource, new Vector2(-Text2DSource.Width + RTSource.Width / 2.0f, 0), Color.White);
            SBatch.Draw(Text2DSource, new Vector2(RTSource.Width / 2.0f, 0), Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
            RenderTarget2D RTblured = XnaHelper.CreateRenderTarget(GraphicsDevice, RTSource.Width, RTSource.Height);
            Effect e = LoaddedEffects.MBlur;
            GraphicsDevice.SetRenderTarget(RTblured);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            // Horizontal-only blur direction, so the blend runs across the join and not along it.
            e.Parameters["dir"].SetValue(new Vector2(-0.01f, 0));
            e.Parameters["radius"].SetValue(1f);
            e.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(RTSource, Vector2.Zero, Color.White);
            SBatch.End();
            // The source is drawn whole first. The two blurred halves are then drawn on top at its
            // left and right edges.
            GraphicsDevice.SetRenderTarget(RT2dBlurImage);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
            SBatch.Draw(RTblured, new Vector2(-RTSource.Width / 2.0f, 0), Color.White);
            SBatch.Draw(RTblured, new Vector2(Text2DSource.Width - (RTSource.Width / 2.0f), 0), Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
            // The temporary strip targets are released here. Only RT2dBlurImage is kept.
            RTblured.Dispose();
            RTblured = null;
            RTSource.Dispose();
            RTSource = null;
        }

        /// <summary>
        /// Lays out the panel in unscaled units: Cancel at the left, Ok at the right, and between
        /// them two columns of three sliders. Row pitch is itemHeight + itemMargin, starting at
        /// ComponentsStartY. The reset and before/after buttons are placed last. Rectf and
        /// ItemsRectf are scaled only after every child rectangle is built.
        /// </summary>
        void LoadComponents()
        {
            float btnSize = PlatformSpec.PanelHeight;
            float itemHeight = PlatformSpec.SliderHeight;
            float itemMargin = PlatformSpec.ItemsMargin;
            float itemsCorner = PlatformSpec.ItemsCornerRadius;
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X,
                                        Padding.Top + Rectf.Y,
                                        Rectf.Width - (Padding.Left + Padding.Right),
                                        Rectf.Height - (Padding.Top + Padding.Bottom));
            // The panel holds three rows and four margins at the bottom of ItemsRectf. Example:
            // bottom 800, margin 10, height 50 gives 800 - (40 + 150) = 610.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (((itemMargin * 4) + (itemHeight * 3)));
            float startY = ComponentsStartY;
            // The Cancel rectangle starts left of ItemsRectf by half its size times the corner
            // radius.
            Rectanglef cr = new Rectanglef(ItemsRectf.X + (-(btnSize / 2f) * itemsCorner), startY, btnSize, btnSize);
            CancelButton = new UIButtonView(
                Game,
                cr ,
                SwitchModes.Active,
                @"Content/ComponentIcons/Cancel.png")
            {
                IsBackButton = true,
                CornerRadius = itemsCorner,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.15f,
                IconCenterIsCornerRadius = true,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            CancelButton.Initialize();
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            CancelButton.DrawOrder = 101;
            // Children are added to Game.Components as separate components. A higher DrawOrder
            // makes them draw after this one, so they appear on top.
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;
            Rectanglef ok = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - btnSize, startY, btnSize, btnSize);
            OkButton = new UIButtonView(
                Game,
                ok ,
                SwitchModes.Active,
                @"Content/ComponentIcons/Ok.png")
            {
                CornerRadius = itemsCorner,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            OkButton.Initialize();
            OkButton.Enabled = false;
            OkButton.Visible = false;
            OkButton.DrawOrder = 102;
            Game.Components.Add(OkButton);
            OkButton.Clicked += OkButton_Clicked;
            // Each slider column gets half of the gap between Cancel's right edge and Ok's left
            // edge, less three margins. Example: Cancel ends at 60, Ok starts at 500, margin 10
            // gives (500 - 90) / 2 = 205.
            float itemWidth = (ok.X - (cr.X + cr.Width + itemMargin * 3)) / 2f;
            // Centres the block of two columns plus four margins horizontally in ItemsRectf.
            float itemX = ItemsRectf.X + (ItemsRectf.Width / 2f) - (((itemWidth * 2) + (itemMargin * 4)) / 2f);
            startY = ComponentsStartY;
            Rectanglef rct00 = new Rectanglef(itemX, startY, itemWidth, itemHeight);
            startY += itemMargin + itemHeight;
            Rectanglef rct01 = new Rectanglef(itemX, startY, itemWidth, itemHeight);
            startY += itemMargin + itemHeight;
            Rectanglef rct02 = new Rectanglef(itemX, startY, itemWidth, itemHeight);
            itemX += itemMargin + itemWidth;
            startY = ComponentsStartY;
            Rectanglef rct10 = new Rectanglef(itemX, startY, itemWidth, itemHeight);
            startY += itemMargin + itemHeight;
            Rectanglef rct11 = new Rectanglef(itemX, startY, itemWidth, itemHeight);
            startY += itemMargin + itemHeight;
            Rectanglef rct12 = new Rectanglef(itemX, startY, itemWidth, itemHeight);
            // The left column holds Rotate, Zoom and Longitude, and the right column Latitude,
            // Wrap and Bulge. The two numbers before each initial value are that slider's range
            // ends, and for Rotate the larger comes first.
            SliderRotate = new UISliderView(
                Game,
                rct00,
                360,
                0,
                RotateValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Rotate"),
                CornerRadius = 1,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1 * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor,
            };
            SliderRotate.Initialize();
            SliderRotate.DrawOrder = 104;
            Game.Components.Add(SliderRotate);
            // All six sliders share these handlers. A drag start shows the value overlay, and a
            // drag end hides it and shows BtnReset.
            SliderRotate.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderRotate.TouchCaptureFinished += Slider_TouchCaptureFinished;
            SliderLatitude = new UISliderView(
                Game,
                rct10,
                -90,
                90,
                LatitudeValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Latitude"),
                CornerRadius = 1,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1 * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor,
            };
            SliderLatitude.Initialize();
            SliderLatitude.DrawOrder = 105;
            Game.Components.Add(SliderLatitude);
            SliderLatitude.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderLatitude.TouchCaptureFinished += Slider_TouchCaptureFinished;
            SliderZoom = new UISliderView(
                Game,
                rct01,
                0.1f,
                1,
                ZoomValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Zoom"),
                CornerRadius = 1,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1 * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor,
            };
            SliderZoom.Initialize();
            SliderZoom.DrawOrder = 104;
            Game.Components.Add(SliderZoom);
            SliderZoom.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderZoom.TouchCaptureFinished += Slider_TouchCaptureFinished;
            SliderWrap = new UISliderView(
                Game,
                rct11,
                -2,
                2,
                WrapValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Wrap"),
                CornerRadius = 1,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1 * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor,
            };
            SliderWrap.Initialize();
            SliderWrap.DrawOrder = 105;
            Game.Components.Add(SliderWrap);
            SliderWrap.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderWrap.TouchCaptureFinished += Slider_TouchCaptureFinished;
            SliderLongitude = new UISliderView(
                Game,
                rct02,
                0,
                360,
                LongitudeValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Longitude"),
                CornerRadius = 1,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1 * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor,
            };
            SliderLongitude.Initialize();
            SliderLongitude.DrawOrder = 106;
            Game.Components.Add(SliderLongitude);
            SliderLongitude.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderLongitude.TouchCaptureFinished += Slider_TouchCaptureFinished;
            SliderBulge = new UISliderView(
                Game,
                rct12,
                0,
                1,
                BulgeValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Bulge"),
                CornerRadius = 1,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1 * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor,
            };
            SliderBulge.Initialize();
            SliderBulge.DrawOrder = 106;
            Game.Components.Add(SliderBulge);
            SliderBulge.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBulge.TouchCaptureFinished += Slider_TouchCaptureFinished;
            float btnSize1 = btnSize * 0.8f;
            // 80% of a button's size, placed one margin right of the Bulge slider and aligned to
            // its bottom edge.
            Rectanglef btn = new Rectanglef(rct12.X + itemWidth + itemMargin, rct12.Y + itemHeight - btnSize1, btnSize1, btnSize1);
            BtnReset = new UIButtonView(
                Game,
                btn ,
                SwitchModes.Active,
                @"Content/ComponentIcons/Reset.png")
            {
                BlockMultiTouchDuralation = 0.4f,
                CornerRadius = itemsCorner,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            BtnReset.Initialize();
            BtnReset.DrawOrder = 103;
            Game.Components.Add(BtnReset);
            // Hidden until the first slider drag ends, since there is nothing to reset before
            // then.
            BtnReset.Visible = false;
            BtnReset.Enabled = false;
            BtnReset.Clicked += BtnReset_Clicked;
            // Top-right corner of Rectf, inset by one margin, in unscaled units.
            Rectanglef rct131 = new Rectanglef(Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin),
                                               Rectf.Y + PlatformSpec.ItemsMargin,
                                               PlatformSpec.BeforeAfterButtonSize,
                                               PlatformSpec.BeforeAfterButtonSize);
            BtnBeforeAfter = new UIButtonView(
                Game,
                rct131,
                SwitchModes.Active,
                @"Content/ComponentIcons/BeforeAfter.png")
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
            BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCaptureStarted;
            BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCaptureFinished;
            BtnBeforeAfter.DrawOrder = 300;

            // From here on Rectf and ItemsRectf are in screen pixels. ComponentsStartY stays
            // unscaled, which is why other code multiplies it by PlatformSpec.Scale.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            StringLczRotate = Strings.GetString("Rotate");
            StringLczLatitude = Strings.GetString("Latitude");
            StringLczZoom = Strings.GetString("Zoom");
            StringLczWrap = Strings.GetString("Wrap");
            StringLczLongitude = Strings.GetString("Longitude");
            StringLczBulge = Strings.GetString("Bulge");
            Center = new Vector2(ItemsRectf.X + (ItemsRectf.Width / 2), ItemsRectf.Y + (ItemsRectf.Height / 2));
            ComponentOpenAnimation();
        }

        /// <summary>
        /// Captures the part of BGComp.Text2dBlur that lies under the slider panel once that
        /// texture is stretched to the full screen resolution. The texture is drawn scaled to the
        /// screen and moved up by BgPos, so the screen row at the image area's bottom lands on row
        /// 0 of the clip.
        /// </summary>
        void LoadBgClip()
        {
            float height = (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale;
            float width = PlatformSpec.RealResolution.Width;
            float height1 = PlatformSpec.RealResolution.Height - height;
            // Per-axis factors that stretch the background texture to the real screen resolution.
            Vector2 TextureSize = new Vector2(PlatformSpec.RealResolution.Width / (BGComp.Text2dBlur.Width * 1.0f), PlatformSpec.RealResolution.Height / (BGComp.Text2dBlur.Height * 1.0f));
            BgPos = new Vector2(0, height);
            Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)width, (int)height1);
            GraphicsDevice.SetRenderTarget(Rt2dBgClip);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(
                BGComp.Text2dBlur,
                -BgPos,
                null,
                Color.White,
                0,
                Vector2.Zero,
                TextureSize,
                SpriteEffects.None,
                0);
                SBatch.End();
                GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Each control starts moved down by the distance from its top to the bottom of the screen,
        /// so it begins just off-screen. It springs up to its laid-out place while growing from
        /// scale 0 to 1. In demo mode Ok is left out, and it stays hidden and disabled.
        /// </summary>
        void ComponentOpenAnimation()
        {
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(
                    Elastic.EaseOut,
                    Elastic.EaseOut,
                    0,
                    1,
                    new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                    Vector2.Zero,
                    Duralation,
                    Delay);
            }

            CancelButton.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseOut,
                0,
                1,
                new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                Vector2.Zero,
                Duralation,
                Delay);
            SliderRotate.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseOut,
                0,
                1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderRotate.Rectf.Y),
                Vector2.Zero,
                Duralation,
                Delay);
            SliderLatitude.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseOut,
                0,
                1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderLatitude.Rectf.Y),
                Vector2.Zero,
                Duralation,
                Delay);
            SliderZoom.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseOut,
                0,
                1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderZoom.Rectf.Y),
                Vector2.Zero,
                Duralation,
                Delay);
            SliderWrap.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseOut,
                0,
                1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderWrap.Rectf.Y),
                Vector2.Zero,
                Duralation,
                Delay);
            SliderLongitude.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseOut,
                0,
                1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderLongitude.Rectf.Y),
                Vector2.Zero,
                Duralation,
                Delay);
            SliderBulge.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseOut,
                0,
                1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderBulge.Rectf.Y),
                Vector2.Zero,
                Duralation,
                Delay);
        }
        /// <summary>
        ///Component close animation
        /// </summary>
        public void ComponentCloseAnimation()
        {
            // Each control shrinks from 1 to 0.8 while dropping back below the screen over 0.4
            // seconds. The trailing true arguments request hiding and unloading once the animation
            // finishes.
            var d = 0.4f;
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(
                    Elastic.EaseOut,
                    Elastic.EaseIn,
                    1,
                    0.8f,
                    Vector2.Zero,
                    new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                    d,
                    Delay,
                    true,
                    true);
            }
            else
                OkButton.Unload();
            // A reset button that is still hidden is unloaded at once, since there is nothing on
            // screen to animate.
            if (BtnReset.Enabled)
            {
                BtnReset.SetMatrixAnimation(
                    Elastic.EaseOut,
                    Elastic.EaseIn,
                    1,
                    0.8f,
                    Vector2.Zero,
                    new Vector2(0, PlatformSpec.RealResolution.Height - BtnReset.Rectf.Y),
                    d,
                    Delay,
                    true,
                    true);
            }
            else
            {
                BtnReset.Unload();
            }

            CancelButton.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseIn,
                1,
                0.8f,
                Vector2.Zero,
                new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                d,
                Delay,
                true,
                true);
            SliderRotate.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseIn,
                1,
                0.8f,
                Vector2.Zero,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderRotate.Rectf.Y),
                d,
                Delay,
                true,
                true);
            SliderLatitude.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseIn,
                1,
                0.8f,
                Vector2.Zero,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderLatitude.Rectf.Y),
                d,
                Delay,
                true,
                true);
            SliderZoom.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseIn,
                1,
                0.8f,
                Vector2.Zero,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderZoom.Rectf.Y),
                d,
                Delay,
                true,
                true);
            SliderWrap.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseIn,
                1,
                0.8f,
                Vector2.Zero,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderWrap.Rectf.Y),
                d,
                Delay,
                true,
                true);
            SliderLongitude.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseIn,
                1,
                0.8f,
                Vector2.Zero,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderLongitude.Rectf.Y),
                d,
                Delay,
                true,
                true);
            SliderBulge.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseIn,
                1,
                0.8f,
                Vector2.Zero,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderBulge.Rectf.Y),
                d,
                Delay,
                true,
                true);
            // The before/after button is removed at once. It then cannot be held during the close,
            // which would redraw the layout with the source.
            BtnBeforeAfter.Unload();

            // Fades this component out at the same time. The fade's Finished handler then calls
            // Unload.
            FadeCloseAnimation();
        }

        void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {
            // Both edges of a press redraw the layout. UpdateLayout checks
            // BtnBeforeAfter.IsTouchCaptured to choose between the original and the edited image.
            IsUpdateLayoutInDraw = true;
        }

        void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// BtnReset appears only after a drag ends, once the values may differ from the defaults.
        /// </summary>
        void Slider_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsDrawValues = false;
            BtnReset.Visible = true;
            BtnReset.Enabled = true;
        }

        void Slider_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsDrawValues = true;
        }

        void BtnReset_Clicked(object sender, EventArgs e)
        {
            BtnReset.Visible = false;
            BtnReset.Enabled = false;
            Clean();
        }

        /// <summary>
        /// Sends every slider back to the same defaults as the field initializers. The *Value
        /// fields are not touched here: the next Update sees that they differ from the sliders'
        /// values and copies them over.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
                IsDemoFinished = true;
            float angle = 180;
            float angle2 = -90;
            float zoom = 0.25f;
            float wrap = 1.0f;
            float longit = 360;
            float bulge = 0;
            SliderRotate.SelectValue(angle, true);
            SliderLatitude.SelectValue(angle2, true);
            SliderZoom.SelectValue(zoom, true);
            SliderWrap.SelectValue(wrap, true);
            SliderLongitude.SelectValue(longit, true);
            SliderBulge.SelectValue(bulge, true);
            IsUpdateEffectInDraw = true;
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Unsubscribes first, so a repeated click during the close animation cannot start the
        /// close sequence again.
        /// </summary>
        void CancelButton_Clicked(object sender, EventArgs e)
        {
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }

        void OkButton_Clicked(object sender, EventArgs e)
        {
            // Must come before closing, because Unload disposes RT2dEff, which SaveResult copies
            // from.
            SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
        }

        /// <summary>
        /// Takes an unscaled rectangle. The immediate path rebuilds the layout at once. The
        /// animated path only starts V4AnimationForResize, and Update then calls the immediate path
        /// every frame with the interpolated rectangle. Any resize resets pan and zoom to the fit
        /// scale, because UpdateImageScale is called with update left true.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
        {
            if (!animated)
            {
                Rectf = rectf.Scale(PlatformSpec.Scale);
                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X,
                                Padding.Top + Rectf.Y,
                                Rectf.Width - (Padding.Left + Padding.Right),
                                Rectf.Height - (Padding.Top + Padding.Bottom));
                // RT2dControl has to match the new image area, so it is recreated. RT2dEff keeps
                // the source's size and needs no change.
                RT2dControl.Dispose();
                RT2dControl = null;
                // ComponentsStartY is not recomputed, so the panel keeps its place and only the
                // image area's top, left and width follow the new rectangle.
                ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, ((ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale) - Rectf.Y);
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height);
                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;
                var scale = SpriteScale;
                UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);
                IsUpdateLayoutInDraw = true;
            }
            else
            {
                // Starts from the current rectangle in unscaled units, the same units as the
                // target.
                var rect = GetRectf();
                V4AnimationForResize.Init(new Vector4(rect.X, rect.Y, rect.Width, rect.Height),
                                          new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height),
                                          Linear.EaseNone,
                                          0.5f);
            }
        }

        /// <summary>
        /// Runs Fade from 1 to 0, and enables and shows the component so Draw plays the fade.
        /// </summary>
        public void FadeOpenAnimation()
        {
            Visible = true;
            Enabled = true;
            FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation);
        }

        /// <summary>
        /// Sets IsDisposing so Update stops handling sliders and touch. Enabled stays true so Draw
        /// keeps running the fade to the end.
        /// </summary>
        public void FadeCloseAnimation()
        {
            Enabled = true;
            IsDisposing = true;
            FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation);
        }

        /// <summary>
        /// Closing drives Fade toward 1 and opening toward 0, so this midpoint test tells which
        /// fade finished. Only the closing fade unloads.
        /// </summary>
        void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            if (Fade > 0.5f)
                Unload();
        }
        /// <summary>
        /// Rect Return back based on android sizes
        /// </summary>
        public Rectanglef GetRectf()
        {
            // Divides the screen-pixel Rectf by PlatformSpec.Scale to get the units that the
            // constructor and ReSize take. Example: with Scale 2, (100, 40, 800, 600) becomes (50,
            // 20, 400, 300).
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }
        /// <summary>
        /// Sets the animation.
        /// Scale and translate of global matrix for opening/closing animation(do not use for UpdateAnimation)
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo,
                                                  float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            // Once disposing has started, no later animation can replace the closing one. Passing
            // isDispose sets that flag at once, so this call is the last one accepted.
            if (IsDisposing)
                return;
            if (isDispose)
                IsDisposing = true;
            base.Enabled = true;
            base.Visible = true;
            TransformAnimation = new Vector2Animation();
            ScaleAnimation = new FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;
            IsComponentAnimation = true;
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }

        /// <summary>
        /// Each frame builds a matrix that scales about the top-centre of Rectf and then adds the
        /// animated offset. Example: with Rectf at (0, 100) and width 800 and scale 0.5, the point
        /// (400, 100) stays put and (0, 100) moves to (200, 100). When the offset animation ends,
        /// the flag clears and the requested hide or unload happens.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {

            if (TransformAnimation.IsAnimation)
            {
                float scale = 0;
                if (ScaleAnimation.IsAnimation)
                    scale = ScaleAnimation.Update(gameTime);
                // A scale of 0 happens when the scale animation has stopped or sits at 0. Only the
                // offset is applied then, which avoids a matrix that would collapse everything to
                // a point.
                if (scale != 0)
                {
                    Vector2 pos = TransformAnimation.Update(gameTime);
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + (Rectf.Width / 2.0f)), -Rectf.Y, 0))
                                * Matrix.CreateScale(new Vector3(scale, scale, 1)) * Matrix.CreateTranslation(new Vector3(Rectf.X + (Rectf.Width / 2.0f), Rectf.Y, 0))
                                    * Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, 0));
                }
                else
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
            }
            else
            {
                IsComponentAnimation = false;
                if (IsHide)
                {
                    base.Enabled = false;
                    base.Visible = false;
                }
                if (IsDispose)
                    Unload();
            }
        }

        /// <summary>
        /// Animations and fade always advance, even while closing. Slider and touch work is skipped
        /// once disposing. Touch is handled only when LoaddedEffects publishes a new snapshot
        /// index. The early returns also skip base.Update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (IsComponentAnimation)
                ComponentAnimation(gameTime);
            if (FAnimationForFade.IsAnimation)
                Fade = FAnimationForFade.Update(gameTime);
            if (IsDisposing)
                return;
            if (V4AnimationForResize.IsAnimation)
            {
                Vector4 v4 = V4AnimationForResize.Update(gameTime);
                ReSize(new Rectanglef(v4.X, v4.Y, v4.Z, v4.W));
            }
            // A slider counts as moving while held or while its thumb animation runs, so live
            // preview continues until the thumb settles.
            SliderRotateMove = SliderRotate.IsTouchCaptured || SliderRotate.TAnimation.IsAnimation;
            SliderLatitudeMove = SliderLatitude.IsTouchCaptured || SliderLatitude.TAnimation.IsAnimation;
            SliderZoomMove = SliderZoom.IsTouchCaptured || SliderZoom.TAnimation.IsAnimation;
            SliderWrapMove = SliderWrap.IsTouchCaptured || SliderWrap.TAnimation.IsAnimation;
            SliderLongitudeMove = SliderLongitude.IsTouchCaptured || SliderLongitude.TAnimation.IsAnimation;
            SliderBulgeMove = SliderBulge.IsTouchCaptured || SliderBulge.TAnimation.IsAnimation;
            SliderMoving = (SliderRotateMove) || (SliderLatitudeMove) || (SliderZoomMove) || (SliderWrapMove) || (SliderLongitudeMove) || (SliderBulgeMove);

            // Exact float comparison. Any change, however small, is copied into the field and
            // marks the effect and layout dirty.
            if (RotateValue != SliderRotate.Value)
            {
                SliderRotateChanged();
            }
            if (LatitudeValue != SliderLatitude.Value)
            {
                SliderLatitudeChanged();
            }
            if (ZoomValue != SliderZoom.Value)
            {
                SliderZoomChanged();
            }
            if (WrapValue != SliderWrap.Value)
            {
                SliderWrapChanged();
            }
            if (LongitudeValue != SliderLongitude.Value)
            {
                SliderLongitudeChanged();
            }
            if (BulgeValue != SliderBulge.Value)
            {
                SliderBulgeChanged();
            }
            // Each snapshot is handled once, however many frames pass before LoaddedEffects
            // publishes the next one.
            if (LoaddedEffects.TCollectionIndex != TCollectionIndex)
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            else
                return;
            TCollection = LoaddedEffects.TCollection;
            // Lifting every finger ends both the capture and multi-touch mode. Multi-touch mode
            // then lasts until all fingers are up, so a pinch cannot turn into a drag.
            if (TCollection.Count == 0)
            {
                IsTouchCaptured = false;
                IsMultiTouchStarted = false;
            }
            else if (TCollection.Count > 1)
            {
                IsMultiTouchStarted = true;
            }
            // Ignores input when nothing is touching, when input is blocked, while before/after is
            // held, or when a new first touch lands outside the image area.
            if (TCollection.Count == 0 || IsDontTouch || BtnBeforeAfter.IsTouchCaptured || (!IsTouchCaptured && !ImageBgRectf.Contains(TCollection[0].Position)))
                return;
            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();
            // No previous location means a fresh press. That starts a capture and hides the
            // before/after button until release.
            bool isPr = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
            // A release seen while captured ends the capture and brings the before/after button
            // back.
            bool isFirst = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured ? true : false;
            // A drag continues only for a captured touch that has a previous location in the
            // Pressed or Moved state.
            bool isRetain = !isPr && !isFirst && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Moved || PrevLoc.State == TouchLocationState.Pressed);
            if (isPr)
            {
                BtnBeforeAfter.Visible = false;
                BtnBeforeAfter.Enabled = false;
                IsTouchCaptured = true;
            }
            if (isFirst)
            {
                BtnBeforeAfter.Visible = true;
                BtnBeforeAfter.Enabled = true;
                IsTouchCaptured = false;
            }
            if (isRetain || IsMultiTouchStarted)
                HandleInput();

            base.Update(gameTime);
        }

        /// <summary>
        /// The six *Changed methods copy the slider's value into its field and mark both the effect
        /// and layout dirty. Draw defers both re-renders until no slider is moving.
        /// </summary>
        void SliderRotateChanged()
        {
            RotateValue = SliderRotate.Value;
             IsUpdateEffectInDraw = true;
        IsUpdateLayoutInDraw = true;
        }

        void SliderLatitudeChanged()
        {
            LatitudeValue = SliderLatitude.Value;
             IsUpdateEffectInDraw = true;
        IsUpdateLayoutInDraw = true;
        }

        void SliderZoomChanged()
        {
            ZoomValue = SliderZoom.Value;
             IsUpdateEffectInDraw = true;
        IsUpdateLayoutInDraw = true;
        }

        void SliderWrapChanged()
        {
            WrapValue = SliderWrap.Value;
             IsUpdateEffectInDraw = true;
        IsUpdateLayoutInDraw = true;
        }

        void SliderLongitudeChanged()
        {
            LongitudeValue = SliderLongitude.Value;
             IsUpdateEffectInDraw = true;
        IsUpdateLayoutInDraw = true;
        }

        void SliderBulgeChanged()
        {
            BulgeValue = SliderBulge.Value;
             IsUpdateEffectInDraw = true;
        IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Counts the touches in the Moved state. Two moved touches, both with previous locations,
        /// make a pinch. One makes a drag of the first touch. The result then changes SpriteScale
        /// and SpritePos and is clamped by CheckDrawableArea.
        /// </summary>
        void HandleInput()
        {
            TouchCollection tcol = LoaddedEffects.TCollection;
            TouchLocation tLoc, tLocPrev;
            var pos = Vector2.Zero;
            var pos1 = Vector2.Zero;
            var delta = Vector2.Zero;
            var delta1 = Vector2.Zero;
            bool ok = false;
            var gt = GestureType.None;
            int pointerDown = 0;
            for (var i = 0; i < tcol.Count; i++)
                if (tcol[i].State == TouchLocationState.Moved)
                    pointerDown++;
            if (pointerDown == 2)
            {

                var b1 = tcol[0].TryGetPreviousLocation(out tLoc);
                var b2 = tcol[1].TryGetPreviousLocation(out tLocPrev);
                if (b1 & b2)
                {
                    pos = tcol[0].Position;
                    pos1 = tcol[1].Position;
                    delta = pos - tLoc.Position;
                    delta1 = pos1 - tLocPrev.Position;
                    ok = true;
                    gt = GestureType.Pinch;
                }
            }
            else if (pointerDown == 1)
            {
                if (tcol[0].TryGetPreviousLocation(out tLoc))
                {
                    pos = tcol[0].Position;
                    delta = pos - tLoc.Position;
                    ok = true;
                    gt = GestureType.FreeDrag;
                }
            }
            if (ok == true)
            {
                // Pinches apply only in multi-touch mode, and drags only outside it. After a
                // pinch, one remaining finger does not pan until every finger is lifted.
                if (IsMultiTouchStarted && gt == GestureType.Pinch)
                {
                    float scale = SpriteScale;
                    // Moves the touch points into coordinates relative to Rectf's corner, the same
                    // space as SpritePos.
                    Vector2 getPos = new Vector2(-Rectf.X, -Rectf.Y);
                    ScaleFactor = PinchZoom.GetScaleFactor(pos + getPos, pos1 + getPos, delta, delta1);

                    // Clamps to the range MinScale to MinScale * MaxScale. Example: MinScale 0.5,
                    // MaxScale 4, SpriteScale 1.8, factor 1.2 gives 2.16, over the limit 2, so the
                    // scale becomes 2 and the factor 1.
                    if (SpriteScale * ScaleFactor < MinScale)
                    {
                        SpriteScale = MinScale;
                        ScaleFactor = 1;
                    }
                    else if (SpriteScale * ScaleFactor > MinScale * MaxScale)
                    {
                        SpriteScale = MinScale * MaxScale;
                        ScaleFactor = 1;
                    }
                    // Uses the clamped factor, so a clamped pinch only pans by whatever the helper
                    // returns for a factor of 1.
                    var delta4transl = PinchZoom.GetTranslationDelta(pos + getPos, pos1 + getPos, delta, delta1, SpritePos, ScaleFactor);
                    SpriteScale *= ScaleFactor;
                    SpritePos += delta4transl;
                }
                else if (!IsMultiTouchStarted && gt == GestureType.FreeDrag)
                {
                    SpritePos += delta;
                }

                CheckDrawableArea();
            }
        }

        /// <summary>
        /// Clamps each axis separately. An image no larger than the area must stay fully inside it.
        /// A larger image must keep the area covered. Example: area 800 wide, image 500 wide, X 350
        /// puts the right edge at 850, so X becomes 300. With the image 1000 wide and X at -300,
        /// the right edge is at 700, so X becomes -200.
        /// </summary>
        void CheckDrawableArea()
        {
            float spriteOriginX = SpritePos.X;
            float spriteOriginX1 = spriteOriginX + (Text2DSource.Width * SpriteScale);
            if (spriteOriginX < 0 && SpriteScale <= FullScreenScaleWidth)
                SpritePos.X = 0;
            else if (spriteOriginX1 > ImageBgRectf.Width && SpriteScale <= FullScreenScaleWidth)
                SpritePos.X += ImageBgRectf.Width - spriteOriginX1;
            else if (spriteOriginX > 0 && SpriteScale > FullScreenScaleWidth)
                SpritePos.X = 0;
            else if (spriteOriginX1 < ImageBgRectf.Width && SpriteScale > FullScreenScaleWidth)
                SpritePos.X += ImageBgRectf.Width - spriteOriginX1;


            float spriteOriginY = SpritePos.Y;
            float spriteOriginY1 = spriteOriginY + (Text2DSource.Height * SpriteScale);
            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)
                SpritePos.Y = 0;
            else if (spriteOriginY1 > ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight)
                SpritePos.Y += ImageBgRectf.Height - spriteOriginY1;
            else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight)
                SpritePos.Y = 0;
            else if (spriteOriginY1 < ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight)
                SpritePos.Y += ImageBgRectf.Height - spriteOriginY1;
            // Any clamp, or none, changes the view, so the layout is marked for redraw.
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Maps the current touch to source pixels by removing Rectf's corner and the pan offset,
        /// then dividing by the scale. Example: touch (300, 200), corner (0, 100), SpritePos (50,
        /// 20), scale 0.5 gives (500, 160).
        /// </summary>
        Vector2 GetSpriteTouchPos()
        {
            float scale = SpriteScale;
            float realScale = 1;
            Vector2 factor = new Vector2(1, 1) / scale * realScale;
            return new Vector2((TouchLoc.Position.X - Rectf.X - SpritePos.X) * factor.X, (TouchLoc.Position.Y - Rectf.Y - SpritePos.Y) * factor.Y);
        }

        /// <summary>
        /// Fits the image inside the area and centres it. Example: an area of 800x600 and an image
        /// of 1000x500 give ratios 0.8 and 1.2, so MinScale is 0.8, the fitted size is 800x400 and
        /// SpritePos is (0, 100). With update false the current scale is kept, but the image is
        /// still centred for the fitted size.
        /// </summary>
        void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
        {
            float size0 = imageSize.Width;
            float size1 = imageSize.Height;
            float width0 = rectf.Width;
            float height0 = rectf.Height;
            // The second line always overwrites this zero, so MinScale is simply the smaller of
            // the two ratios.
            MinScale = 0;
            MinScale = Math.Min(width0 / size0, height0 / size1);
            FullScreenScaleWidth = width0 / size0;
            FullScreenScaleHeight = height0 / size1;
            FullScreenScaledWidth = (MinScale * size0);
            FullScreenScaledHeight = (MinScale * size1);
            if (update)
                SpriteScale = MinScale;
            SpritePos = new Vector2((width0 - FullScreenScaledWidth) / 2f, (height0 - FullScreenScaledHeight) / 2f);
        }

        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
                return;
            // The full-resolution effect pass is skipped while the image or a slider is being
            // touched. The dirty flag stays set, so the pass runs on the first calm frame.
            if (IsUpdateEffectInDraw && !IsTouchCaptured && !SliderMoving)
            {
                IsUpdateEffectInDraw = false;
                UpdateEffect();
            }
            if (IsUpdateLayoutInDraw && !SliderMoving)
            {
                IsUpdateLayoutInDraw = false;
                UpdateLayout();
            }
            BeginSBatch();
            // While fading, only the cached view is drawn, through the transition effect with the
            // current Fade progress. The value overlay is skipped.
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
                SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                SBatch.End();
                base.Draw(gameTime);
                return;
            }
            // Live preview: the shader runs straight on the blurred source at the current pan and
            // scale, with no render-target round trip each frame. The batch then restarts without
            // the effect, and the background clip covers anything drawn over the panel.
            if (SliderMoving)
            {
                EffPolar.Parameters["rotate"].SetValue(RotateValue);
                EffPolar.Parameters["latitude"].SetValue(LatitudeValue);
                EffPolar.Parameters["zoom"].SetValue(ZoomValue);
                EffPolar.Parameters["wrap"].SetValue(WrapValue);
                EffPolar.Parameters["longitude"].SetValue(LongitudeValue);
                EffPolar.Parameters["bulge"].SetValue(BulgeValue);
                EffPolar.CurrentTechnique.Passes[0].Apply();
 
                SBatch.Draw(RT2dBlurImage, SpritePos + Rectf_Location, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);
                SBatch.End();
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                SBatch.Draw(
                    Rt2dBgClip,
                    BgPos,
                    null,
                    Color.White,
                    0,
                    Vector2.Zero,
                    Vector2.One,
                    SpriteEffects.None,
                    0);
            }
            else
                SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            SBatch.End();
            // Shows the first held slider in a fixed order. Zoom, Wrap and Bulge are shown times
            // 100. Example: Zoom 0.256 is formatted with " 0" as " 26" after the label.
            if (IsDrawValues)
            {
                string id = "";
                string value = "";
                if (SliderRotate.IsTouchCaptured)
                {
                    id = StringLczRotate;
                    value = RotateValue.ToString(" 0");
                }
                else if (SliderLatitude.IsTouchCaptured)
                {
                    id = StringLczLatitude;
                    value = LatitudeValue.ToString(" 0");
                }
                else if (SliderZoom.IsTouchCaptured)
                {
                    id = StringLczZoom;
                    value = (ZoomValue * 100).ToString(" 0");
                }
                else if (SliderWrap.IsTouchCaptured)
                {
                    id = StringLczWrap;
                    value = (WrapValue * 100).ToString(" 0");
                }
                else if (SliderLongitude.IsTouchCaptured)
                {
                    id = StringLczLongitude;
                    value = LongitudeValue.ToString(" 0");
                }
                else if (SliderBulge.IsTouchCaptured)
                {
                    id = StringLczBulge;
                    value = (BulgeValue * 100).ToString(" 0");
                }

                string str = id + value;
                if (str != DrawValues)
                {
                    DrawValues = str;
                    // The text is scaled so that its measured height equals
                    // PlatformSpec.OnScreenTextHeight, and TextSizeOrigin is half the unscaled
                    // size for centring.
                    var textHeight = 1;
                    FullTextSize = Font.MeasureString(DrawValues);
                    TextScale = PlatformSpec.OnScreenTextHeight * textHeight / FullTextSize.Y;
                    TextSize = FullTextSize * TextScale;
                    TextSizeOrigin = FullTextSize / 2;
                }

                // A full-screen-width bar at the top of ItemsRectf, 10 scaled pixels taller than
                // the text, forms the overlay background.
                DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), (new Vector2(PlatformSpec.RealResolution.Width, TextSize.Y)));
                DrawText(DrawValues, new Vector2(Center.X, ItemsRectf.Y + (5 * PlatformSpec.Scale)), PlatformSpec.OnScreenTextHeight * 2, TextScale, TextSizeOrigin);
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// Applies the open or close transform only while it runs, so the image area moves together
        /// with the animated controls.
        /// </summary>
        void BeginSBatch()
        {
            if (IsComponentAnimation)
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            else
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
        }

        /// <summary>
        /// Stretches the 1x1 texture by the size vector as a scale, padding the height by 10 scaled
        /// pixels.
        /// </summary>
        void DrawRect(Vector2 pos, Vector2 size)
        {
            var W = size.X;
            var H = size.Y;
            Vector2 s = new Vector2(W, H + (10 * PlatformSpec.Scale));
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2DPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0, Vector2.Zero, s, SpriteEffects.None, 0);
            SBatch.End();
        }

        void DrawText(string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
        {
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            // The origin X is half the text's unscaled width, so the text is centred horizontally
            // on pos.
            SBatch.DrawString(Font, value, pos, PlatformSpec.OnScreenTextColor, 0, new Vector2(textOrigin.X, 0), textScale, SpriteEffects.None, 1);
            SBatch.End();
        }

        /// <summary>
        /// Renders the whole blurred source through the shader at its own size into RT2dEff, with
        /// the same parameters as the live preview. The render target is reset to the back buffer
        /// afterwards.
        /// </summary>
        void UpdateEffect()
        {
            int width = RT2dEff.Width, height = RT2dEff.Height;
            GraphicsDevice.SetRenderTarget(RT2dEff);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            EffPolar.Parameters["rotate"].SetValue(RotateValue);
            EffPolar.Parameters["latitude"].SetValue(LatitudeValue);
            EffPolar.Parameters["zoom"].SetValue(ZoomValue);
            EffPolar.Parameters["wrap"].SetValue(WrapValue);
            EffPolar.Parameters["longitude"].SetValue(LongitudeValue);
            EffPolar.Parameters["bulge"].SetValue(BulgeValue);
            EffPolar.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(RT2dBlurImage, new Rectangle(0, 0, width, height), Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Redraws the image area into RT2dControl, whose coordinates are relative to the area, at
        /// the current pan and scale. It draws the untouched source while before/after is held and
        /// the shader output otherwise.
        /// </summary>
        void UpdateLayout()
        {
            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            if (!BtnBeforeAfter.IsTouchCaptured)
                SBatch.Draw(RT2dEff, SpritePos, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);
            else
                SBatch.Draw(Text2DSource, SpritePos, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// The texture passed to the constructor must really be a RenderTarget2D, or this cast
        /// throws. It is cleared and overwritten with RT2dEff as last rendered.
        /// </summary>
        public void SaveResult()
        {
            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(RT2dEff, Vector2.Zero, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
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
        /// Removes the component from the game, then stops its animations and frees its textures
        /// and render targets. The source is freed only when IsDisposeSourceAfterUnload is set. The
        /// child controls are not touched here.
        /// </summary>
        public void Unload()
        {
            base.Enabled = false;
            base.Visible = false;
            Game.Components.Remove(this);
            FAnimationForFade.Unload();
            V4AnimationForResize.Unload();
            if (TransformAnimation != null)
                TransformAnimation.Unload();
            if (ScaleAnimation != null)
                ScaleAnimation.Unload();
            if (IsDisposeSourceAfterUnload)
            {
                Text2DSource.Dispose();
                Text2DSource = null;
            }
            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dEff.Dispose();
            RT2dEff = null;
            RT2dBlurImage.Dispose();
            RT2dBlurImage = null;
            if (Rt2dBgClip != null)
            {
                Rt2dBgClip.Dispose();
                Rt2dBgClip = null;
            }
            Text2DPoint.Dispose();
            Text2DPoint = null;
            Text2DFade.Dispose();
            Text2DFade = null;
            base.Dispose();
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
