/*
 * Lets the user pick a rectangular crop of a texture on a touch screen and, on confirmation,
 * replaces the texture with the cropped pixels and raises static events with the result.
 * LoadContent builds child buttons and an aspect-ratio list as separate game components, fits the
 * image into the area above them and seeds four corner positions kept in texture pixel space.
 * Update handles each new shared touch snapshot once: a single finger drags whichever corner (or
 * the whole rectangle) was nearest when the drag began, and two fingers pinch-zoom and pan the
 * image. Draw renders the image, a darkened mask, a grid and corner marks live while something
 * changes, then caches them in a render target once input settles. Open and close are animated,
 * and closing ends in Unload, which disposes the render targets and generated textures.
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
    /// <summary>
    /// The buttons and list are added to Game.Components by LoadComponents rather than drawn from
    /// here, each with its own DrawOrder, and this class subscribes to their events.
    /// </summary>
    public class CropComp : DrawableGameComponent
    {
        SpriteBatch SBatch;
        /// <summary>
        /// Cached copy of the fully drawn crop view, sized to ImageBgRectf; Draw blits it on frames
        /// where nothing has changed since it was rendered.
        /// </summary>
        private RenderTarget2D RT2dControl;
        /// <summary>
        /// Strip of the blurred background below the image area, drawn over the image in direct
        /// drawing so a zoomed or moved image does not show under the bottom controls.
        /// </summary>
        private RenderTarget2D Rt2dBgClip;
        /// <summary>
        /// Text2DPoint is a 1 x 1 white pixel stretched and tinted for lines, masks and label
        /// boxes; Text2DFade is a 1 x 1 transparent pixel handed to the fade effect.
        /// </summary>
        private Texture2D Rt2dIndicator, Text2DSource, Text2DFade, Text2DPoint;
        private UIButtonView BtnInvert, BtnBeforeAfter, BtnHidePoints;
        private UIListView_Texture ListViewAspectModes;

        private Effect EffFade;
        private SpriteFont Font;
        private Vector2 Rectf_Location, ItemsRectf_Location, OriginSource;
        TouchCollection TCollection;
        private TouchLocation TouchLoc, PrevLoc;
        bool IsShowCrop;
        private AspectRatioViewModel AspectRatioModel;
        /// <summary>
        /// AspectRatio is the crop's height divided by its width (0 for free cropping), and
        /// HandleInput uses it to tie horizontal corner movement to vertical movement. The Distance
        /// fields are measured once per press and decide which handle a drag moves.
        /// </summary>
        float AspectRatio, MinCropSizePixels, DistanceTopLeft, DistanceTopRight, DistanceBottomLeft, DistanceBottomRight, DistanceCenter;
        /// <summary>
        /// Fade runs from 1 to 0 when opening and from 0 to 1 when closing;
        /// FAnimationForFade_Finished reads it to tell a finished close from a finished open.
        /// </summary>
        private float Duralation = 1f, PaintViewMaxSize = PlatformSpec.PaintViewMaxSize, Fade = 1f;
        /// <summary>
        /// The four crop corners in source texture pixels, independent of zoom, pan or screen size;
        /// HandleInput keeps them an axis-aligned rectangle by moving neighbouring corners
        /// together.
        /// </summary>
        private Vector2 MinCropSize, TopLeftPos = Vector2.Zero, TopRightPos = Vector2.Zero, BottomLeftPos = Vector2.Zero, BottomRightPos = Vector2.Zero;

        private Color SelectedColor = Color.Black;
        /// <summary>
        /// TCollectionIndex remembers the last touch snapshot number seen in LoaddedEffects, so
        /// each snapshot is processed once. SelectedAspectRatioIndex mirrors the list view's
        /// selection, and a mismatch is how Update detects a new pick.
        /// </summary>
        private int SelectedAspectRatioIndex = 0, TCollectionIndex = -1;
        /// <summary>
        /// Set on each new press so the first move of that press measures the handle distances.
        /// </summary>
        private bool IsCalcDistance = false;

        private float IndicatorMargin;
        private Color DarkColor = Color.FromNonPremultiplied(0, 0, 0, 180);
        private Color RedColor = Color.FromNonPremultiplied(200, 0, 0, 100);
        /// <summary>
        /// Integer texture-pixel bounds of the crop, clamped to the texture; SaveResult copies
        /// exactly this region.
        /// </summary>
        private Vector2 CropStart, CropEnd;
        /// <summary>
        /// Passed in unscaled units and multiplied by PlatformSpec.Scale at the end of
        /// LoadComponents; from then on it is in screen pixels, as is ItemsRectf.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }
        /// <summary>
        /// Setting it to true also drops a capture in progress, so a later release is not treated
        /// as the end of a drag; Update ignores touches while it is set.
        /// </summary>
        public bool IsDontTouch { get { return _IsDontTouch; } set { _IsDontTouch = value; if (_IsDontTouch) IsTouchCaptured = false; } }
        public bool IsTouchCaptured { get; private set; }
        public float ScaleFactor { get; private set; } //PinchZoom
        /// <summary>
        /// Screen pixels per texture pixel for the fitted image before AddScale is applied; pinch
        /// zoom keeps it between MinScale and MinScale * MaxScale.
        /// </summary>
        public float SpriteScale { get; private set; }
        /// <summary>
        /// Set whenever the view changes; Draw consumes it to draw the layout directly this frame
        /// and re-render the cached target on the next quiet frame.
        /// </summary>
        public bool IsUpdateLayoutInDraw { get; private set; }
        public Margin Padding;
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation = false, IsInitWithFadeAnimation = false, IsDisposeSourceAfterUnload = false;
        public Color ControlBgColor = Color.Transparent, BgColor = Color.Transparent;
        /// <summary>
        /// MinScale is the fit-to-area scale computed by UpdateImageScale; MaxScale is a multiplier
        /// on it rather than an absolute scale.
        /// </summary>
        public float MinScale, MaxScale, FadeAnimDuralation;
        Sizef CropSize, WindowSize;
        float SizePixel;
        Vector2 ScreenCenter, BgPos;
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;
        /// <summary>
        /// IsHide and IsDispose remember what ComponentAnimation must do once the transform
        /// animation ends. IsRenderRequired and IsDrawLayout hold Draw's two-frame cache state.
        /// IsMultiTouchStarted stays set from the first multi-finger snapshot until every finger
        /// lifts.
        /// </summary>
        bool IsHide, IsDispose, IsRenderRequired, IsDrawLayout, IsMultiTouchStarted;
        /// <summary>
        /// Area the image is fitted into: the component's width, from the top of ItemsRectf down to
        /// one margin above the bottom row of controls.
        /// </summary>
        Rectanglef ImageBgRectf;
        /// <summary>
        /// AddScale shrinks the fitted image further (0.95, or 0.78 when it would reach the
        /// top-right buttons), and AddPos re-centres it; both are applied on top of SpriteScale and
        /// SpritePos when drawing and when hit-testing corners. ComponentsStartY is the top of the
        /// bottom row in unscaled units.
        /// </summary>
        private float AddScale, ComponentsStartY;
        private Vector2 AddPos, SpritePos;
        float Delay = 0;
        #region Events
        /// <summary>
        /// Static, so subscribers receive results from every instance; SaveResult raises
        /// ImageCropped before ImageSizeChanged.
        /// </summary>
        public static event EventHandler<ImageCroppedEventArgs> ImageCropped;
        public static event EventHandler<ImageSizeChangedEventArgs> ImageSizeChanged;
        #endregion
        List<AspectRatioViewModel> ListAspectRatios;
        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }
        /// <summary>
        /// Once true, Update only advances animations and SetMatrixAnimation ignores new requests.
        /// </summary>
        public bool IsDisposing { get; private set; } = false;
        Vector4Animation V4AnimationForResize;
        private FloatAnimation FAnimationForFade;
        private Vector2 tl,tr,bl,br;
        public bool IsDemoFinished = false, IsDemo = false;
        private bool _IsDontTouch = false;

        /// <summary>
        /// Multiplies by pi/180; for example, 90 degrees gives about 1.5708.
        /// </summary>
        public float ConvertToRadian(float degree)
        {
            return degree * 0.017453292f;
        }

        /// <summary>
        /// Only Rectf, the source reference and the aspect list are set up here; everything that
        /// needs the graphics device waits for LoadContent. MinCropSizePixels is the minimum crop
        /// area in square pixels.
        /// </summary>
        public CropComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            this.Rectf = rect;
            this.Text2DSource = text2DSource;
            MinCropSize = PlatformSpec.MinCropSize;
            MinCropSizePixels = MinCropSize.X * MinCropSize.Y;
            // Each entry holds width/height and height/width. Free uses 0 for both, which
            // AdjustCropCoords reads as the whole image, and Orj uses the source's own
            // proportions. Entry order matches the list view's indices.
            ListAspectRatios = new List<AspectRatioViewModel>
        {
            new AspectRatioViewModel( 0f, 0f               , "Free"  ,false),
            new AspectRatioViewModel((float)text2DSource.Width / (float)text2DSource.Height,(float)text2DSource.Height / (float)text2DSource.Width ,"Orj"  ,true ),
            new AspectRatioViewModel( 1f, 1f               , "1:1"                                                                   ,false),
            new AspectRatioViewModel( 4f /  3f, 3f /  4f   , "4:3"  ,true),
            new AspectRatioViewModel( 6f / 4f, 4f / 6f     , "6:4"  ,true),
            new AspectRatioViewModel( 7f / 5f, 5f / 7f     , "7:5"  ,true),
            new AspectRatioViewModel( 10f / 8f, 8f / 10f   , "10:8" ,true),
            new AspectRatioViewModel( 15f / 9f, 9f / 15f   , "15:9" ,true),
            new AspectRatioViewModel( 16f / 9f, 9f / 16f   , "16:9" ,true),
            new AspectRatioViewModel( 21f / 9f, 9f / 21f   , "21:9" ,true),
            new AspectRatioViewModel(851f / 315f  , 315f / 851f  , "Fb"
                                        ,true)
        };

            // Index 0, so a new component starts in Free mode.
            AspectRatioModel = ListAspectRatios[SelectedAspectRatioIndex];
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        protected override void LoadContent()
        {
            // Expects a SpriteBatch to be registered as a game service before LoadContent runs.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // Packed -1 sets every channel byte to 255, giving an opaque white pixel that a tint
            // colour can turn into any colour.
            Text2DPoint.SetData(new int[] { -1 });
            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // All channels zero: a transparent pixel used as the fade effect's TextureTransform
            // input.
            Text2DFade.SetData(new int[] { 0 });

            OriginSource = new Vector2(Text2DSource.Width / 2f, Text2DSource.Height / 2f);
            XnaHelper.LoadTexture(out Rt2dIndicator, "Content/ScaleFrame/ScaleFrame.png", true, false, false, false, true, false);
            // Must run before the lines below, because it sets ComponentsStartY, ItemsRectf and
            // the button rectangles they read, and it rescales Rectf to pixels.
            LoadComponents();
            // ComponentsStartY is still in unscaled units, so it is scaled here while Rectf
            // already is. The height runs from Rectf's top to one margin above the controls.
            ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, ((ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale) - Rectf.Y);

            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height);
            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);
            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);
            ScreenCenter = new Vector2((ImageBgRectf.Width / 2) + ImageBgRectf.X, (ImageBgRectf.Height / 2) + ImageBgRectf.Y);
            // Fits the whole image into ImageBgRectf, setting MinScale, SpriteScale and the
            // centred SpritePos that AddPos is added to.
            UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);
            float tw = Text2DSource.Width;
            float th = Text2DSource.Height;
            AddScale = .95f;
            // Offset that keeps the 95% image centred within the fitted area: half of the trimmed
            // size, converted to screen pixels. For a 1000 px wide texture at SpriteScale 0.5 it
            // is (1000 - 950) / 2 * 0.5 = 12.5 px.
            AddPos = new Vector2((tw - (tw * AddScale)) / 2, (th - (th * AddScale)) / 2);
            AddPos *= SpriteScale;
            // Top-right corner of the shrunken image relative to the image area. If it lies right
            // of the before/after button's left edge and above the bottom of the hide-points
            // button, the image is shrunk further to 78%.
            var cb = SpritePos + AddPos + new Vector2(tw, 0) * (SpriteScale * AddScale);
            if (cb.X > BtnBeforeAfter.Rectf.X && cb.Y < BtnHidePoints.Rectf.Y + BtnHidePoints.Rectf.Height)
            {
                AddScale = .78f;
                AddPos = new Vector2((tw - (tw * AddScale)) / 2, (th - (th * AddScale)) / 2);
                AddPos *= SpriteScale;
            }
            // Seeds the corners for the Free entry, which is the whole texture.
            AdjustCropCoords(false);

            FAnimationForFade = new FloatAnimation();
            FAnimationForFade.Finished += FAnimationForFade_Finished;
            V4AnimationForResize = new Vector4Animation();

            // Computes CropStart, CropEnd and CropSize from the fresh corners; UpdateLayout
            // depends on them.
            UpdateEffect(true);
            IsUpdateLayoutInDraw = true;
            LoadBgClip();
            if (IsInitWithFadeAnimation) FadeOpenAnimation();
            base.LoadContent();
        }

        /// <summary>
        /// Renders the part of the blurred background below the image area into Rt2dBgClip,
        /// stretching the background to full screen resolution. Drawing at -BgPos moves that part's
        /// top to row 0 of the target, and UpdateLayout later draws the clip back at BgPos.
        /// BGComp.Text2dBlur must already be loaded.
        /// </summary>
        private void LoadBgClip()
        {
            float y = (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale;
            float w = PlatformSpec.RealResolution.Width;
            float h = PlatformSpec.RealResolution.Height - y;
            Vector2 scale = new Vector2(PlatformSpec.RealResolution.Width / BGComp.Text2dBlur.Width, PlatformSpec.RealResolution.Height / BGComp.Text2dBlur.Height);
            BgPos = new Vector2(0, y);
            Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)w, (int)h);
            GraphicsDevice.SetRenderTarget(Rt2dBgClip);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(sortMode: SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState);
            SBatch.Draw(BGComp.Text2dBlur, -BgPos, null, Color.White, 0f, Vector2.Zero, scale, SpriteEffects.None, 0);
            SBatch.End();
            // Restores the back buffer; leaving the target set would send later drawing into the
            // clip.
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Resets the corners to the largest rectangle with the current ratio that fits inside the
        /// texture, centred. With invert false the ratio is taken as height/width; with invert true
        /// it toggles between the entry's two values. Example: an 800 x 600 texture at 16:9 gives
        /// ratio 0.5625, w 800, h 450 and scale min(1, 1.33) = 1, so the corners run from (0, 75)
        /// to (800, 525).
        /// </summary>
        private void AdjustCropCoords(bool invert)
        {
            // The toggle compares the current value with the entry's width/height. For Free both
            // values are 0 and for 1:1 both are 1, so inverting those changes nothing.
            if (!invert)
                AspectRatio = AspectRatioModel.AspectRatioInverted;
            else
                AspectRatio = (AspectRatio == AspectRatioModel.AspectRatio) ? AspectRatioModel.AspectRatioInverted : AspectRatioModel.AspectRatio;

            float w = Text2DSource.Width;
            float h = w * AspectRatio;
            // Zero ratio means Free, and the full texture is used; without this branch h would be
            // 0 and the rectangle would collapse to zero height.
            if (AspectRatio == 0)
            {
                w = Text2DSource.Width;
                h = Text2DSource.Height;
            }
            float fw = Text2DSource.Width;
            float fh = Text2DSource.Height;
            // Scale that makes the w x h rectangle fit inside both texture sides.
            float scale = Math.Min(fw / w, fh / h);
            float rw = scale * w;
            float rh = scale * h;
            var start = new Vector2((fw - rw) / 2f, (fh - rh) / 2f);
            // The margin is reset to 0, so the corner indicators sit exactly on the crop edges.
            // UpdateEffect also applies this margin, so changing it here would shift the crop
            // bounds too.
            IndicatorMargin = 0;
            TopLeftPos = start + new Vector2(IndicatorMargin, IndicatorMargin);
            TopRightPos = start + new Vector2(rw - IndicatorMargin, IndicatorMargin);
            BottomLeftPos = start + new Vector2(IndicatorMargin, rh - IndicatorMargin);
            BottomRightPos = start + new Vector2(rw - IndicatorMargin, rh - IndicatorMargin);
        }
        /// <summary>
        /// Lays out the bottom row (cancel, aspect list, invert, OK) and the two stacked buttons in
        /// the top-right corner in unscaled units, adds each to Game.Components with its own
        /// DrawOrder and wires their events. Rectf and ItemsRectf are only converted to pixels at
        /// the end, after every child rectangle has been derived from them.
        /// </summary>
        private void LoadComponents()
        {
            ItemsRectf = new Rectanglef((Padding.Left + Rectf.X), (Padding.Top + Rectf.Y), Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            var itemHeight = PlatformSpec.PanelHeight;
            var itemsMargin = PlatformSpec.ItemsMargin;
            var itemsCornerRadius = PlatformSpec.ItemsCornerRadius;
            // Top of the bottom row: one item height plus a margin above the bottom of the padded
            // area.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (itemsMargin + itemHeight);
            var botRect = new Rectanglef(
                ItemsRectf.X + (-itemHeight / 2) * itemsCornerRadius,
                ComponentsStartY,
                itemHeight,
                itemHeight
            );
            CancelButton = new UIButtonView(Game, botRect, SwitchModes.Text, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.T14, "")
            {
                IsBackButton = true,
                CornerRadius = itemsCornerRadius,
                BorderThickness = (float)1 * PlatformSpec.Scale,
                TextScaleHeightRatio = .15f,
                IconCenterIsCornerRadius = true,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            CancelButton.Initialize();
            // Cancel and OK start hidden; UpdateLayout shows OK once the crop is large enough.
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            CancelButton.DrawOrder = 101;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;
            var okRect = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width - itemHeight,
                ComponentsStartY,
                itemHeight,
                itemHeight
            );
            OkButton = new UIButtonView(Game, okRect, SwitchModes.Text, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.T14, "")
            {
                CornerRadius = itemsCornerRadius,
                BorderThickness = (float)1 * PlatformSpec.Scale,
                TextScaleHeightRatio = .25f,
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
            Sizef panelSize = new Sizef(itemHeight * .7f, itemHeight);
            // Space between cancel and OK, minus the invert button's width and three margins: one
            // on each side of the list and one before OK.
            var listWidth = okRect.X - (botRect.X + botRect.Width) - (panelSize.Width + itemsMargin * 3);
            // Labels are added in the same order as ListAspectRatios, so the list's SelectedIndex
            // indexes that list directly.
            var ttt = new List<string>();
            for (int i = 0; i < ListAspectRatios.Count; i++)
            {
                ttt.Add(ListAspectRatios[i].Description);
            }
            var listOutRect = new Rectanglef((botRect.X + botRect.Width) + itemsMargin, ComponentsStartY, listWidth, itemHeight);
            ListViewAspectModes = new UIListView_Texture(Game, listOutRect, ttt, null)
            {
                FullText = " -Free- ",
                AnimationBlurEffect = PlatformSpec.AnimationBlurEffect,
                IsUnselectItemIsPointOutSide = false,
                TextCenter = 2F,
                IconCenter = 2F,
                IconScale = 1F,
                BorderThickness = 0F * PlatformSpec.Scale,
                ItemsCornerRadius = 0F,
                MaxDuralation = 0.5F,
                ItemLeftMargin = 2F * PlatformSpec.Scale,
                ItemSize = new Sizef(panelSize.Width * PlatformSpec.Scale, panelSize.Height * PlatformSpec.Scale),
                ItemBorderMode = ItemBorderModes.Item,
                SliderSelectMode = SliderSelectModes.Near,
                SliderTransformMode = SliderTransformModes.Zero,
                ItemBgColor = PlatformSpec.UIItemsBgColor,
                ItemSelectedBgColor = PlatformSpec.UIThumbColor,
                ControlBgColor = Color.Transparent,
                TextColor = Color.FromNonPremultiplied(77, 77, 77, 255)
            };
            ListViewAspectModes.Initialize();
            ListViewAspectModes.DrawOrder = 105;
            Game.Components.Add(ListViewAspectModes);

            var btnInvertRect = new Rectanglef(listOutRect.X + listOutRect.Width + itemsMargin, ComponentsStartY, panelSize.Width, itemHeight);
            BtnInvert = new UIButtonView(Game, btnInvertRect, SwitchModes.Text, "Content/ComponentIcons/AspectInvert.png", null, ButtonContentModes.T14, "")
            {

                BlockMultiTouchDuralation = 0.16F,
                CornerRadius = itemsCornerRadius,
                BorderThickness = (float)1 * PlatformSpec.Scale,
                TextScaleHeightRatio = .25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            BtnInvert.Initialize();
            BtnInvert.DrawOrder = 103;
            Game.Components.Add(BtnInvert);
            BtnInvert.Clicked += BtnInvert_Clicked;
            var botRectBA = new Rectanglef(
                    Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin),
                    Rectf.Y + PlatformSpec.ItemsMargin,
                    PlatformSpec.BeforeAfterButtonSize,
                    PlatformSpec.BeforeAfterButtonSize
                );
            BtnBeforeAfter = new UIButtonView(Game, botRectBA, SwitchModes.Text, "Content/ComponentIcons/BeforeAfter.png", null, ButtonContentModes.T14, "")
            {
                CornerRadius = 1f,
                BorderThickness = (float)1 * PlatformSpec.Scale,
                TextScaleHeightRatio = .25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            BtnBeforeAfter.Initialize();
            Game.Components.Add(BtnBeforeAfter);
            // Before/after and hide-points act while held rather than on click. Capture start and
            // end only request a redraw, and UpdateLayout reads their IsTouchCaptured state.
            BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCaptureStarted;
            BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCaptureFinished;
            BtnBeforeAfter.DrawOrder = 300;
            botRectBA = new Rectanglef(
                Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin),
                Rectf.Y + PlatformSpec.BeforeAfterButtonSize + (PlatformSpec.ItemsMargin * 2),
                PlatformSpec.BeforeAfterButtonSize,
                PlatformSpec.BeforeAfterButtonSize
            );
            BtnHidePoints = new UIButtonView(Game, botRectBA, Rt2dIndicator, "")
            {
                CornerRadius = 1f,
                BorderThickness = (float)1 * PlatformSpec.Scale,
                TextScaleHeightRatio = .25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            BtnHidePoints.Initialize();
            Game.Components.Add(BtnHidePoints);
            BtnHidePoints.TouchCaptureStarted += BtnHidePoints_TouchCaptureStarted;
            BtnHidePoints.TouchCaptureFinished += BtnHidePoints_TouchCaptureFinished;
            BtnHidePoints.DrawOrder = 301;

            // From here on Rectf and ItemsRectf are in screen pixels, while ComponentsStartY stays
            // unscaled.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            ComponentOpenAnimation();
        }

        /// <summary>
        /// Slides the bottom row and the hide-points button up from the bottom of the screen while
        /// scaling them from 0 to 1, all with the same duration and delay. In demo mode the OK
        /// button is left out, and the before/after button is not animated on open.
        /// </summary>
        private void ComponentOpenAnimation()
        {
            BtnHidePoints.SetMatrixAnimation(
                Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                new Vector2(0, PlatformSpec.RealResolution.Height - BtnHidePoints.Rectf.Y),
                new Vector2(0, 0), Duralation, Delay
            );
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(
                    Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                    new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                    new Vector2(0, 0), Duralation, Delay
                );
            }

            CancelButton.SetMatrixAnimation(
                Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                new Vector2(0, 0), Duralation, Delay
            );
            // The invert button sits on the cancel button's row, so the cancel button's Y gives
            // the same travel distance.
            BtnInvert.SetMatrixAnimation(
                Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                new Vector2(0, 0), Duralation, Delay
            );
            ListViewAspectModes.SetMatrixAnimation(
                Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                new Vector2(0, PlatformSpec.RealResolution.Height - ListViewAspectModes.Rectf.Y),
                new Vector2(0, 0), Duralation, Delay
            );
        }
        /// <summary>
        /// Reverses the opening: each child slides down off screen while shrinking to 0.8 over 0.4
        /// s, then hides and disposes itself as its isHide and isDispose flags ask. In demo mode
        /// OK, which never animated in, is unloaded at once. This component's own fade-out starts
        /// at the same time and ends in Unload.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float duralation = .4f;
            BtnHidePoints.SetMatrixAnimation(
                Elastic.EaseOut, Elastic.EaseIn, 1f, .8f,
                new Vector2(0, 0),
                new Vector2(0, PlatformSpec.RealResolution.Height - BtnHidePoints.Rectf.Y),
                duralation, Delay, isHide: true, isDispose: true
            );
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(
                    Elastic.EaseOut, Elastic.EaseIn, 1f, .8f,
                    new Vector2(0, 0),
                    new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                    duralation, Delay, isHide: true, isDispose: true
                );
            }
            else
                OkButton.Unload();
            CancelButton.SetMatrixAnimation(
                Elastic.EaseOut, Elastic.EaseIn, 1f, .8f,
                new Vector2(0, 0),
                new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                duralation, Delay, isHide: true, isDispose: true
            );
            BtnBeforeAfter.SetMatrixAnimation(
                Elastic.EaseOut, Elastic.EaseIn, 1f, .8f,
                new Vector2(0, 0),
                new Vector2(0, PlatformSpec.RealResolution.Height - BtnBeforeAfter.Rectf.Y),
                duralation, Delay, isHide: true, isDispose: true
            );
            BtnInvert.SetMatrixAnimation(
                Elastic.EaseOut, Elastic.EaseIn, 1f, .8f,
                new Vector2(0, 0),
                new Vector2(0, PlatformSpec.RealResolution.Height - BtnInvert.Rectf.Y),
                duralation, Delay, isHide: true, isDispose: true
            );
            ListViewAspectModes.StartUnLoadAnimation(true);
            FadeCloseAnimation();
        }

        /// <summary>
        /// Called from Update's polling, not from a list event. Changing the ratio discards the
        /// current crop and restarts from the centred default for the new ratio in height/width
        /// orientation, with the grid hidden.
        /// </summary>
        private void ListViewAspectModes_SelectedIndexChanged()
        {
            SelectedAspectRatioIndex = ListViewAspectModes.SelectedIndex;
            AspectRatioModel = ListAspectRatios[SelectedAspectRatioIndex];
            AdjustCropCoords(false);
            UpdateEffect(true);
            IsUpdateLayoutInDraw = true;
        }
        /// <summary>
        /// Pressing or releasing before/after only needs a redraw: UpdateLayout draws just the
        /// uncropped image while the button is held.
        /// </summary>
        private void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }
        private void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }
        /// <summary>
        /// While hide-points is held, UpdateLayout skips the corner markers; the redraw picks up
        /// the change.
        /// </summary>
        private void BtnHidePoints_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        private void BtnHidePoints_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Swaps the ratio's orientation and re-centres the crop; the previous corners are not
        /// kept.
        /// </summary>
        private void BtnInvert_Clicked(object sender, EventArgs e)
        {
            AdjustCropCoords(true);
            UpdateEffect(true);
            IsUpdateLayoutInDraw = true;
        }
        /// <summary>
        /// Asks the list to select value 0. If that changes its SelectedIndex, the next Update
        /// resets the crop through ListViewAspectModes_SelectedIndexChanged.
        /// </summary>
        public void Clean()
        {
            if (IsDemo) IsDemoFinished = true;
            ListViewAspectModes.SelectValue(0);
        }
        /// <summary>
        /// Handlers are detached before the close animation, so further taps during the 0.4 s
        /// slide-out cannot start a second close.
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            BtnInvert.Clicked -= BtnInvert_Clicked;
            OkButton.Clicked -= OkButton_Clicked;
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }
        private void OkButton_Clicked(object sender, EventArgs e)
        {
            // Saving comes first, so the cropped texture and its events exist before the children
            // start closing.
            SaveResult();
            BtnInvert.Clicked -= BtnInvert_Clicked;
            OkButton.Clicked -= OkButton_Clicked;
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }
        /// <summary>
        /// Takes the rectangle in unscaled units, the same units GetRectf returns. Without
        /// animation it rebuilds Rectf, ItemsRectf and ImageBgRectf, recreates the cache target at
        /// the new size, refits the image (dropping any zoom or pan) and draws once. The crop
        /// corners are in texture pixels and stay unchanged. ComponentsStartY is not recomputed, so
        /// the bottom of the image area stays where LoadContent put it. With animation it tweens
        /// the four values over 0.5 s, and Update runs the non-animated path every frame.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
        {
            if (!animated)
            {
                Rectf = rectf.Scale(PlatformSpec.Scale);
                ItemsRectf = new Rectanglef((Padding.Left + Rectf.X), (Padding.Top + Rectf.Y), Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
                ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);
                // The cache must match ImageBgRectf's size, so it is replaced rather than reused.
                RT2dControl.Dispose(); RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height);
                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;
                UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);
                UpdateLayout(false);
            }
            else
            {
                var current = GetRectf();
                V4AnimationForResize.Init(
                    new Vector4(current.X, current.Y, current.Width, current.Height), new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height), Linear.EaseNone, 0.5f
                );
            }
        }
        /// <summary>
        /// Runs Fade from 1 to 0, and re-enables the component, since Draw returns early while it
        /// is disabled.
        /// </summary>
        public void FadeOpenAnimation()
        {
            Visible = true;
            Enabled = true;
            FAnimationForFade.Init(1f, 0f, Linear.EaseNone, FadeAnimDuralation);
        }
        /// <summary>
        /// Marks the component as disposing, which stops input handling in Update, and runs Fade
        /// from 0 to 1; the finished handler then unloads.
        /// </summary>
        public void FadeCloseAnimation()
        {
            Enabled = true;
            IsDisposing = true;
            FAnimationForFade.Init(0f, 1f, Linear.EaseNone, FadeAnimDuralation);
        }

        /// <summary>
        /// Fade ends at 0 after opening and at 1 after closing, so the half-way test tells which
        /// one finished.
        /// </summary>
        private void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            if (Fade > .5f)
                Unload();
        }
        /// <summary>
        /// Divides each field by PlatformSpec.Scale, undoing the scaling done in LoadComponents and
        /// ReSize; ReSize's animated path starts from this value.
        /// </summary>
        public Rectanglef GetRectf() => new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        #region UI Animations
        /// <summary>
        /// Starts a scale animation and a translation animation that ComponentAnimation plays
        /// through MatrixComponentAnimation. It is ignored once disposing, so a close cannot be
        /// overridden, and a request with isDispose becomes the last one accepted.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo,
            float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing)
                return;
            if (isDispose)
                IsDisposing = true;
            Enabled = true;
            Visible = true;


            TransformAnimation = new Vector2Animation();
            ScaleAnimation = new FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;
            IsComponentAnimation = true;

            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, delay: delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, delay: delay);
        }
        /// <summary>
        /// Builds MatrixComponentAnimation each frame: translate so the top centre of Rectf is the
        /// origin, scale, translate back, then add the animated offset, so the component grows from
        /// its top centre while sliding. A scale value of 0, which also occurs when the scale
        /// animation has stopped, falls back to translation only. When the translation ends, it
        /// applies the stored hide and unload requests.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float cValue = 0;
                if (ScaleAnimation.IsAnimation)
                    cValue = ScaleAnimation.Update(gameTime);
                if (cValue != 0)
                {
                    Vector2 tValue = TransformAnimation.Update(gameTime);
                    MatrixComponentAnimation =
                        Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
                        Matrix.CreateScale(new Vector3(cValue, cValue, 1)) *
                        Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) *
                        Matrix.CreateTranslation(new Vector3(tValue.X, tValue.Y, 0));
                }
                else
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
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
                    Unload();
            }
        }

        #endregion
        /// <summary>
        /// Order matters: animations advance first so a closing component still animates, and
        /// everything else stops once IsDisposing is set. Touch work happens only when
        /// LoaddedEffects reports a new snapshot number. A press inside the image area captures the
        /// touch, hides the two corner buttons and switches on the grid. A release ends the capture
        /// and restores them. Moves and multi-finger input go to HandleInput.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (IsComponentAnimation) ComponentAnimation(gameTime);
            if (FAnimationForFade.IsAnimation) Fade = FAnimationForFade.Update(gameTime);
            if (IsDisposing) return;
            if (V4AnimationForResize.IsAnimation)
            {
                var vv = V4AnimationForResize.Update(gameTime);
                // Each frame of the resize tween goes through the non-animated path.
                ReSize(new Rectanglef(vv.X, vv.Y, vv.Z, vv.W), false);
            }
            if (ListViewAspectModes.SelectedIndex != SelectedAspectRatioIndex)
            {
                ListViewAspectModes_SelectedIndexChanged();
            }
            // Without a new touch snapshot the rest of Update is skipped, including base.Update.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            else return;
            TCollection = LoaddedEffects.TCollection;
            // No fingers ends any capture and multi-touch. More than one finger sets multi-touch,
            // which then lasts until every finger lifts, even after one is raised.
            if (TCollection.Count == 0)
            {
                IsTouchCaptured = false;
                IsMultiTouchStarted = false;
            }
            else if (TCollection.Count > 1)
                IsMultiTouchStarted = true;
            // A touch that starts outside the image area is ignored, but a captured finger may
            // move anywhere. While either corner button is held, the image ignores touches.
            if (TCollection.Count == 0 || IsDontTouch || BtnBeforeAfter.IsTouchCaptured || BtnHidePoints.IsTouchCaptured ||
                (!IsTouchCaptured && !ImageBgRectf.Contains(TCollection[0].Position)))
                return;
            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();
            // No previous location means the finger has just come down.
            bool opa = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
            // A release ends the gesture only if it began inside the image and was captured.
            bool haa = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;
            // A continuing press or move of a captured finger.
            bool haam = !opa && !haa && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == TouchLocationState.Moved);
            if (opa)
            {
                IsCalcDistance = true;
                BtnBeforeAfter.Visible = false;
                BtnBeforeAfter.Enabled=false;
                BtnHidePoints.Visible = false;
                BtnHidePoints.Enabled = false;
                IsTouchCaptured = true;
                // Passing false turns on the grid and size label for the duration of the drag.
                UpdateEffect(false);
                IsUpdateLayoutInDraw = true;
            }
            if (haa)
            {
                BtnBeforeAfter.Visible = true;
                BtnBeforeAfter.Enabled = true;
                BtnHidePoints.Visible = true;
                BtnHidePoints.Enabled = true;
                IsTouchCaptured = false;
                UpdateEffect(true);
                IsUpdateLayoutInDraw = true;
            }
            // Multi-touch reaches HandleInput even without a captured single move, so pinching
            // works from any snapshot.
            if (haam || IsMultiTouchStarted)
                HandleInput();
            base.Update(gameTime);
        }
        /// <summary>
        /// Counts fingers in the Moved state: two make a pinch, one makes a drag, and any other
        /// count does nothing. PrevPos1 and PrevPos2 hold the movement since the last snapshot
        /// (current minus previous position), not previous positions. A drag edits the crop corners
        /// and returns early; a pinch changes SpriteScale and SpritePos, and then CheckDrawableArea
        /// keeps the image against the edges.
        /// </summary>
        private void HandleInput()
        {
            TouchCollection CollTouch = LoaddedEffects.TCollection;
            TouchLocation Locationcurrent, Locationprevious;
            Vector2 CurPos1 = Vector2.Zero, CurPos2 = Vector2.Zero, PrevPos1 = Vector2.Zero, PrevPos2 = Vector2.Zero;
            bool isPinched = false;
            GestureType gestureType = GestureType.None;
            int pressedTouches = 0;
            for (int i = 0; i < CollTouch.Count; i++)
            {
                if (CollTouch[i].State == TouchLocationState.Moved)
                    pressedTouches++;
            }
            if (pressedTouches == 2)    //Pinch Zoom
            {
                bool tValue = CollTouch[0].TryGetPreviousLocation(out Locationcurrent);
                bool tValue2 = CollTouch[1].TryGetPreviousLocation(out Locationprevious);
                if (tValue && tValue2)
                {
                    CurPos1 = CollTouch[0].Position;
                    CurPos2 = CollTouch[1].Position;
                    PrevPos1 = CurPos1 - Locationcurrent.Position;
                    PrevPos2 = CurPos2 - Locationprevious.Position;
                    isPinched = true;
                    gestureType = GestureType.Pinch;
                }
            }
            else if (pressedTouches == 1) //Move
            {
                if (CollTouch[0].TryGetPreviousLocation(out Locationcurrent))
                {
                    CurPos1 = CollTouch[0].Position;
                    PrevPos1 = CurPos1 - Locationcurrent.Position;
                    isPinched = true;
                    gestureType = GestureType.FreeDrag;
                }
            }

            if (isPinched)
            {
                if (IsMultiTouchStarted && gestureType == GestureType.Pinch)
                {
                    // Touch positions become relative to the component; the movement vectors need
                    // no offset.
                    Vector2 offset = new Vector2(-Rectf.X, -Rectf.Y);
                    ScaleFactor = PinchZoom.GetScaleFactor(
                        CurPos1 + offset,
                        CurPos2 + offset,
                        PrevPos1,
                        PrevPos2);
                    // Clamping resets the factor to 1, so the translation below is computed as if
                    // there were no zoom. Example: MinScale 0.5 and MaxScale 4 cap SpriteScale at
                    // 2, so a factor that would reach 2.4 snaps SpriteScale to 2.
                    if (SpriteScale * ScaleFactor < MinScale)
                    {
                        SpriteScale = MinScale;
                        ScaleFactor = 1F;
                    }
                    else if ((SpriteScale * ScaleFactor) > MinScale * MaxScale)
                    {
                        SpriteScale = MinScale * MaxScale;
                        ScaleFactor = 1F;
                    }
                    Vector2 translationDelta = PinchZoom.GetTranslationDelta(
                        CurPos1 + offset,
                        CurPos2 + offset,
                        PrevPos1,
                        PrevPos2,
                        SpritePos,
                        ScaleFactor);
                    SpriteScale *= ScaleFactor;
                    SpritePos += translationDelta;
                }
                else if (gestureType == GestureType.FreeDrag && !IsMultiTouchStarted)
                {
                    // On-screen size of one texture pixel, matching how UpdateLayout draws the
                    // image.
                    var scale = SpriteScale * AddScale;
                    float touchMargin = .3f;
                    // Distances are taken once per press, at the first move, so the handle chosen
                    // then stays chosen for the whole drag.
                    if (IsCalcDistance)
                    {
                        IsCalcDistance = false;
                        // Screen position of the texture's top-left, as drawn by UpdateLayout's
                        // direct path.
                        var bouy = SpritePos + AddPos + Rectf_Location;
                        DistanceTopLeft = Vector2.Distance(CurPos1, bouy + TopLeftPos * scale);
                        DistanceTopRight = Vector2.Distance(CurPos1, bouy + TopRightPos * scale);
                        DistanceBottomLeft = Vector2.Distance(CurPos1, bouy + BottomLeftPos * scale);
                        DistanceBottomRight = Vector2.Distance(CurPos1, bouy + BottomRightPos * scale);
                        // Halving the centre distance favours moving the whole rectangle: a corner
                        // wins only when it is closer than half the centre distance and strictly
                        // closer than every other corner. Ties between corners also fall through
                        // to moving the whole rectangle.
                        DistanceCenter = Vector2.Distance(CurPos1, bouy + (TopLeftPos + ((BottomRightPos - TopLeftPos) / 2)) * scale) / 2f;
                    }
                    // Screen movement converted to texture pixels; at scale 0.5, a 10 x 20 px move
                    // becomes 20 x 40.
                    var moveVec = PrevPos1 / scale;
                    var freeAspect = AspectRatio == 0f;
                    if (DistanceTopLeft < DistanceTopRight && DistanceTopLeft < DistanceBottomLeft && DistanceTopLeft < DistanceBottomRight && DistanceTopLeft < DistanceCenter)
                    {
                        // With a fixed ratio the vertical movement drives both axes: dx = dy /
                        // (height/width). For 16:9 (ratio 0.5625), moving the top edge 9 px moves
                        // the left edge 16 px, keeping the proportions.
                        if (!freeAspect)
                        {
                            moveVec.X = moveVec.Y;
                            moveVec.X /= AspectRatio;
                        }
                        Vector2 topLeft = TopLeftPos + moveVec;
                        if (freeAspect)
                        {
                            if (topLeft.X < 0)
                                topLeft.X = 0;
                            if (topLeft.Y < 0)
                                topLeft.Y = 0;
                        }
                        else if (topLeft.X < 0 || topLeft.Y < 0)
                        {
                            // If the fixed-ratio move leaves the texture, a shorter step of
                            // moveVec * scale * 0.3 is tried (15% of it at scale 0.5). If that
                            // also leaves the texture the corner stays put, so it approaches the
                            // edge in small steps.
                            topLeft = TopLeftPos + (moveVec * scale * touchMargin);
                        }
                        if (topLeft.X >= 0 && topLeft.Y >= 0)
                        {
                            // Rejects a move that would make the crop too small (see
                            // IsApplyTransform). The neighbours sharing this corner's edges follow
                            // it, so the four points stay a rectangle.
                            if (IsApplyTransform(BottomRightPos - TopLeftPos, topLeft, new Vector2(BottomRightPos.X, BottomRightPos.Y)))
                            {
                                TopLeftPos = topLeft;
                                BottomLeftPos.X = TopLeftPos.X;
                                TopRightPos.Y = TopLeftPos.Y;
                            }
                        }
                    }
                    else if (DistanceTopRight < DistanceTopLeft && DistanceTopRight < DistanceBottomLeft && DistanceTopRight < DistanceBottomRight && DistanceTopRight < DistanceCenter)
                    {
                        if (!freeAspect)
                        {
                            // Moving the top edge down shrinks the crop, so the right edge must
                            // move left; hence the sign flip.
                            moveVec.X = -moveVec.Y;
                            moveVec.X /= AspectRatio;
                        }
                        Vector2 topRight = TopRightPos + moveVec;
                        if (freeAspect)
                        {
                            if (topRight.X > Text2DSource.Width)
                                topRight.X = Text2DSource.Width;
                            if (topRight.Y < 0)
                                topRight.Y = 0;
                        }
                        else if (topRight.X > Text2DSource.Width || topRight.Y < 0)
                        {
                            topRight = TopRightPos + (moveVec * scale * touchMargin);
                        }
                        if (topRight.X <= Text2DSource.Width && topRight.Y >= 0)
                        {
                            if (IsApplyTransform(BottomRightPos - TopLeftPos, new Vector2(TopLeftPos.X, topRight.Y), new Vector2(topRight.X, BottomRightPos.Y)))
                            {
                                TopRightPos = topRight;
                                BottomRightPos.X = TopRightPos.X;
                                TopLeftPos.Y = TopRightPos.Y;
                            }
                        }
                    }
                    else if (DistanceBottomLeft < DistanceTopLeft && DistanceBottomLeft < DistanceTopRight && DistanceBottomLeft < DistanceBottomRight && DistanceBottomLeft < DistanceCenter)
                    {
                        if (!freeAspect)
                        {
                            // Moving the bottom edge down grows the crop, so the left edge moves
                            // left; the sign is flipped as for top-right.
                            moveVec.X = -moveVec.Y;
                            moveVec.X /= AspectRatio;
                        }
                        Vector2 languid = BottomLeftPos + moveVec;
                        if (freeAspect)
                        {
                            if (languid.X < 0)
                                languid.X = 0;
                            if (languid.Y > Text2DSource.Height)
                                languid.Y = Text2DSource.Height;
                        }
                        else if (languid.X < 0 || languid.Y > Text2DSource.Height)
                        {
                            languid = BottomLeftPos + (moveVec * scale * touchMargin);
                        }
                        if (languid.X >= 0 && languid.Y <= Text2DSource.Height)
                        {
                            if (IsApplyTransform(BottomRightPos - TopLeftPos, new Vector2(languid.X, TopLeftPos.Y), new Vector2(BottomRightPos.X, languid.Y)))
                            {
                                BottomLeftPos = languid;
                                TopLeftPos.X = BottomLeftPos.X;
                                BottomRightPos.Y = BottomLeftPos.Y;
                            }
                        }
                    }
                    else if (DistanceBottomRight < DistanceTopLeft && DistanceBottomRight < DistanceTopRight && DistanceBottomRight < DistanceBottomLeft && DistanceBottomRight < DistanceCenter)
                    {
                        if (!freeAspect)
                        {
                            // Moving the bottom edge down grows the crop and the right edge moves
                            // right, so the sign matches the top-left case.
                            moveVec.X = moveVec.Y;
                            moveVec.X /= AspectRatio;
                        }
                        Vector2 bottomRight = BottomRightPos + moveVec;
                        if (freeAspect)
                        {
                            if (bottomRight.X > Text2DSource.Width)
                                bottomRight.X = Text2DSource.Width;
                            if (bottomRight.Y > Text2DSource.Height)
                                bottomRight.Y = Text2DSource.Height;
                        }
                        else if (bottomRight.X > Text2DSource.Width || bottomRight.Y > Text2DSource.Height)
                        {
                            bottomRight = BottomRightPos + (moveVec * scale * touchMargin);
                        }
                        if (bottomRight.X <= Text2DSource.Width && bottomRight.Y <= Text2DSource.Height)
                        {
                            if (IsApplyTransform(BottomRightPos - TopLeftPos, TopLeftPos, bottomRight))
                            {
                                BottomRightPos = bottomRight;
                                TopRightPos.X = BottomRightPos.X;
                                BottomLeftPos.Y = BottomRightPos.Y;
                            }
                        }
                    }
                    else
                    {
                        // No corner was nearest: translate the whole rectangle, then push it back
                        // inside the texture by clamping one corner and rebuilding the others from
                        // the unchanged size cSize.
                        var tl = TopLeftPos + (moveVec);
                        var tr = TopRightPos + (moveVec);
                        var bl = BottomLeftPos + (moveVec);
                        var br = BottomRightPos + (moveVec);
                        var cSize = BottomRightPos - TopLeftPos;
                        if (tl.X < 0 || tl.Y < 0)
                        {
                            if (tl.X < 0) tl.X = 0;
                            if (tl.Y < 0) tl.Y = 0;
                            tr.X = tl.X + cSize.X;
                            tr.Y = tl.Y;
                            bl.X = tl.X;
                            bl.Y = tl.Y + cSize.Y;
                            br.X = tl.X + cSize.X;
                            br.Y = tl.Y + cSize.Y;
                        }
                        // Checked after the top-left clamp; a rectangle no larger than the texture
                        // cannot break both limits at once.
                        if (br.X > Text2DSource.Width || br.Y > Text2DSource.Height)
                        {
                            if (br.X > Text2DSource.Width) br.X = Text2DSource.Width;
                            if (br.Y > Text2DSource.Height) br.Y = Text2DSource.Height;
                            tl.X = br.X - cSize.X;
                            tl.Y = br.Y - cSize.Y;
                            tr.X = tl.X + cSize.X;
                            tr.Y = tl.Y;
                            bl.X = tl.X;
                            bl.Y = tl.Y + cSize.Y;
                        }
                        TopLeftPos = tl;
                        TopRightPos = tr;
                        BottomLeftPos = bl;
                        BottomRightPos = br;
                    }
                    // The drag returns here, so CheckDrawableArea is not applied to it.
                    UpdateEffect(false);
                    IsUpdateLayoutInDraw = true;
                    return;
                }
                CheckDrawableArea();
            }
        }
        /// <summary>
        /// Keeps the zoomed image's edges in place on each axis. When the image fits (scale at or
        /// below the full-area scale for that axis) it may not leave the area; when it is larger,
        /// it may not leave a gap. Only the first matching case per axis applies. Example: area
        /// width 1000, texture width 800 at scale 1 (full-width scale 1.25) with SpritePos.X 300
        /// ends at 1100, so it is shifted left by 100 to 200.
        /// </summary>
        private void CheckDrawableArea()
        {
            float x = SpritePos.X + Text2DSource.Width * SpriteScale;
            if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth)
                SpritePos.X = 0;
            else if (x > ImageBgRectf.Width && SpriteScale <= FullScreenScaleWidth)
                SpritePos.X += ImageBgRectf.Width - x;
            else if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth)
                SpritePos.X = 0;
            else if (x < ImageBgRectf.Width && SpriteScale > FullScreenScaleWidth)
                SpritePos.X += ImageBgRectf.Width - x;
            float y = SpritePos.Y + Text2DSource.Height * SpriteScale;
            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)
                SpritePos.Y = 0;
            else if (y > ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight)
                SpritePos.Y += ImageBgRectf.Height - y;
            else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight)
                SpritePos.Y = 0;
            else if (y < ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight)
                SpritePos.Y += ImageBgRectf.Height - y;
            IsUpdateLayoutInDraw = true;
        }

        #region Crop
        /// <summary>
        /// Accepts a new rectangle if its area is at least half of MinCropSize's area or no smaller
        /// than the current area, so shrinking stops near the minimum but growing is always
        /// allowed. Example: MinCropSize 100 x 100 gives a floor of 5000 px². UpdateLayout
        /// separately hides OK when either side is below MinCropSize, so a crop between these
        /// limits is shown in red.
        /// </summary>
        bool IsApplyTransform(Vector2 lastSize, Vector2 start, Vector2 end)
        {
            Vector2 sizeStart = end - start;
            float size = sizeStart.X * sizeStart.Y;
            float lastSizefloat = lastSize.X * lastSize.Y;
            float minCropSizefloat = MinCropSize.X * MinCropSize.Y / 2;
            return size >= minCropSizefloat || size >= lastSizefloat;
        }
        /// <summary>
        /// Maps TouchLoc from screen to texture pixels by removing Rectf's origin and SpritePos and
        /// dividing by SpriteScale; ss is 1, so p is just 1 / SpriteScale on each axis.
        /// </summary>
        private Vector2 GetSpriteTouchPos()
        {
            var txs = SpriteScale;
            float ss = 1;
            Vector2 p = (new Vector2(1, 1) / txs) * ss;
            return new Vector2(
                (TouchLoc.Position.X - Rectf.X - SpritePos.X)* p.X,
                (TouchLoc.Position.Y - Rectf.Y - SpritePos.Y) * p.Y
                ); 
        }
        #endregion
        /// <summary>
        /// Fits the image inside rectf keeping its proportions, and centres it.
        /// FullScreenScaleWidth and FullScreenScaleHeight are the scales at which it exactly fills
        /// each side. Example: a 2000 x 1000 image in 1000 x 600 gives 0.5 and 0.6, MinScale 0.5, a
        /// 1000 x 500 result and SpritePos (0, 50). With update false SpriteScale keeps its value,
        /// but SpritePos is re-centred either way.
        /// </summary>
        private void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
        {
            float imageWidthf = imageSize.Width;
            float imageHeightf = imageSize.Height;
            float backWidthf = rectf.Width;
            float backHeightf = rectf.Height;
            MinScale = 0;
            MinScale = Math.Min(backWidthf / imageWidthf, backHeightf / imageHeightf);
            FullScreenScaleWidth = backWidthf / imageWidthf;
            FullScreenScaleHeight = backHeightf / imageHeightf;
            FullScreenScaledWidth = MinScale * imageWidthf;
            FullScreenScaledHeight = MinScale * imageHeightf;
            if (update)
                SpriteScale = MinScale;
            SpritePos = new Vector2((backWidthf - FullScreenScaledWidth) / 2, (backHeightf - FullScreenScaledHeight) / 2);
        }
        /// <summary>
        /// Caches in two steps. A frame with a pending change draws the layout directly and marks a
        /// render as due; the next frame without a change renders it once into RT2dControl; later
        /// frames just blit the target. Live drawing happens in UpdateLayout with its own batches,
        /// so the animation matrix and fade effect below only apply to the cached blit.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!Enabled) return;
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
                UpdateLayout(false);
            if (IsComponentAnimation)
                SBatch.Begin(sortMode: SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState, transformMatrix: MatrixComponentAnimation);
            else
                SBatch.Begin(sortMode: SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState);
            // Immediate sort mode sends each draw as it is issued, so the pass applied after Begin
            // shades the blit below.
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
            }
            if (!IsDrawLayout)
                SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
            SBatch.End();
            base.Draw(gameTime);
        }
        /// <summary>
        /// Derives the crop bounds from the corners: the innermost left/top and right/bottom edges,
        /// truncated to whole pixels. CropSize and SizePixel are computed before the clamp to the
        /// texture. Passing false switches UpdateLayout to the grid and size-label view. Example:
        /// corners from (10.7, 20.2) to (300.9, 200.5) give CropStart (10, 20), CropEnd (300, 200)
        /// and CropSize 290 x 180.
        /// </summary>
        private void UpdateEffect(bool showCrop)
        {
            IsShowCrop = showCrop;
            tl = TopLeftPos + new Vector2(-IndicatorMargin, -IndicatorMargin);
            tr = TopRightPos + new Vector2(IndicatorMargin, -IndicatorMargin);
            bl = BottomLeftPos + new Vector2(-IndicatorMargin, IndicatorMargin);
            br = BottomRightPos + new Vector2(IndicatorMargin, IndicatorMargin);
            CropStart = new Vector2((int)Math.Max(tl.X, bl.X), (int)Math.Max(tl.Y, tr.Y));
            CropEnd = new Vector2((int)Math.Min(tr.X, br.X), (int)Math.Min(bl.Y, br.Y));
            CropSize = new Sizef(CropEnd.X - CropStart.X, CropEnd.Y - CropStart.Y);
            SizePixel = CropSize.Width * CropSize.Height;
            #region Bounds
            if (CropStart.X < 0) CropStart.X = 0;
            if (CropStart.Y < 0) CropStart.Y = 0;
            if (CropEnd.X > Text2DSource.Width) CropEnd.X = Text2DSource.Width;
            if (CropEnd.Y > Text2DSource.Height) CropEnd.Y = Text2DSource.Height;
            #endregion

        }
        /// <summary>
        /// Draws the crop view: the scaled image, then either just that while before/after is held,
        /// or the grid and size label during a drag, the dark mask around the crop and the corner
        /// markers. With inRenderTarget it draws into RT2dControl at local coordinates; otherwise
        /// it draws straight to the current target, offset by Rectf_Location, and covers the
        /// controls row with Rt2dBgClip. It also shows or hides OK depending on whether the crop
        /// meets MinCropSize.
        /// </summary>
        private void UpdateLayout(bool inRenderTarget)
        {
            Vector2 botViewPos = SpritePos + AddPos;
            var botViewScale = SpriteScale * AddScale;
            if (inRenderTarget)
            {
                GraphicsDevice.SetRenderTarget(RT2dControl);
                GraphicsDevice.Clear(ControlBgColor);
            }
            else
                botViewPos += Rectf_Location;
            bool isShowCrop = IsShowCrop;
            // Either side under the minimum tints the mask red and hides OK; in demo mode OK is
            // never shown here.
            bool wrong = CropSize.Width < MinCropSize.X || CropSize.Height < MinCropSize.Y;
            Color dark = wrong ? RedColor : DarkColor;
            if (wrong)
            {
                OkButton.Visible = false;
                OkButton.Enabled = false;
            }
            else if (!IsDemo)
            {
                OkButton.Visible = true;
                OkButton.Enabled = true;
            }
            #region Line Dark
            SBatch.Begin(sortMode: SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState);
            SBatch.Draw(Text2DSource, botViewPos, null, Color.White, 0f, Vector2.Zero, botViewScale, SpriteEffects.None, 0);

            SBatch.End();
            // Holding before/after shows only the uncropped image; the render target is restored
            // before the early return.
            if (BtnBeforeAfter.IsTouchCaptured)
            {
                if (inRenderTarget)
                    GraphicsDevice.SetRenderTarget(null);
                return;
            }
            SBatch.Begin(sortMode: SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState);
            #region Grids
            if (!isShowCrop)
            {
                float horiCornerCount = 3;
                float vertiCornerCount = 3;
                // One screen pixel expressed in texture pixels, so each grid line is 1 px thick at
                // any zoom.
                float phase = 1f / botViewScale;
                float px = CropStart.X;
                float py =
                CropStart.Y;
            
                // Three cells per side, so four lines each way; the spacing subtracts the line
                // thickness so the last line ends inside the crop.
                Sizef s = new Sizef((CropSize.Width - phase) / horiCornerCount,(CropSize.Height - phase) / vertiCornerCount);
                for (float i = 0; i < horiCornerCount + 1; i++)
                {
                    SBatch.Draw(Text2DPoint, new Vector2(px + (i * s.Width), py) * botViewScale + botViewPos, null, dark, 0f,
                    Vector2.Zero, new Vector2(phase, CropSize.Height) * botViewScale, SpriteEffects.None, 0);
                }
                for (float i = 0; i < vertiCornerCount + 1; i++)
                {
                    SBatch.Draw(Text2DPoint, new Vector2(px, py + (i * s.Height)) * botViewScale + botViewPos, null, dark, 0f,
                    Vector2.Zero, new Vector2(CropSize.Width, phase) * botViewScale, SpriteEffects.None, 0);
                }
                string cropSize = CropSize.Width.ToString("0") + " x " + CropSize.Height.ToString("0");
                // Text height in texture units that comes out as PlatformSpec.OnScreenTextHeight
                // pixels after botViewScale.
                float onScreenScale = PlatformSpec.OnScreenTextHeight / botViewScale;
                const float BaseResolutionHeight = 50f;
                Font = LoaddedEffects.GetFont(BaseResolutionHeight);
                var measure = Font.MeasureString(cropSize);
                var orginal = measure / 2f;
                var scale = onScreenScale / measure.Y;
                var dim = measure * scale;
                var center = (CropStart + CropEnd) / 2f;
                // A label wider than the crop is shrunk to the crop's width.
                if (CropSize.Width < dim.X)
                {
                    scale = CropSize.Width / measure.X;
                    dim = measure * scale;
                }
                // Origin (0.5, 0.5) is the centre of the 1 x 1 texture, so the box is centred on
                // the crop behind the label.
                SBatch.Draw(Text2DPoint, center * botViewScale + botViewPos, null, dark, 0f,
                            new Vector2(.5f, .5f), new Vector2(dim.X, dim.Y) * botViewScale,
                            SpriteEffects.None, 0);
                SBatch.DrawString(Font, cropSize, center * botViewScale + botViewPos, PlatformSpec.UIThumbColor, 0f, orginal, scale * botViewScale, SpriteEffects.None, 1f);
            }
            #endregion
            SBatch.End();
            SBatch.Begin(sortMode: SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState);
            // Four mask strips: full-height strips left and right of the crop, then strips above
            // and below it between CropStart.X and CropEnd.X, so they never overlap.
            SBatch.Draw(Text2DPoint, botViewPos, null, dark, 0f, Vector2.Zero, new Vector2(CropStart.X, Text2DSource.Height) * botViewScale, SpriteEffects.None, 0);
            SBatch.Draw(Text2DPoint, new Vector2(CropEnd.X, 0) * botViewScale + botViewPos, null, dark, 0f, Vector2.Zero, new Vector2(Text2DSource.Width - CropEnd.X, Text2DSource.Height) * botViewScale, SpriteEffects.None, 0);
            SBatch.Draw(Text2DPoint, new Vector2(CropStart.X, 0) * botViewScale + botViewPos, null, dark, 0f, Vector2.Zero, new Vector2(CropEnd.X - CropStart.X, CropStart.Y) * botViewScale, SpriteEffects.None, 0);
            SBatch.Draw(Text2DPoint, new Vector2(CropStart.X, CropEnd.Y) * botViewScale + botViewPos, null, dark, 0f, Vector2.Zero, new Vector2(CropEnd.X - CropStart.X, Text2DSource.Height - CropEnd.Y) * botViewScale, SpriteEffects.None, 0);

            SBatch.End();

            if (!BtnBeforeAfter.IsTouchCaptured && !BtnHidePoints.IsTouchCaptured)
            {
                #region Corners
                SBatch.Begin(sortMode: SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState);
                // Sizes the marker so its longer side spans 1.8 x ScaleSFrameSize screen pixels,
                // centred on each corner.
                var scaleSFrameSize = PlatformSpec.ScaleSFrameSize * 1.8F / Math.Max(Rt2dIndicator.Height, Rt2dIndicator.Width);
                var originSFrameSize = new Vector2(Rt2dIndicator.Width / 2f, Rt2dIndicator.Height / 2f);
                SBatch.Draw(Rt2dIndicator, botViewPos + TopLeftPos * botViewScale, null, Color.White, 0f, originSFrameSize, scaleSFrameSize, SpriteEffects.None, 0);
                SBatch.Draw(Rt2dIndicator, botViewPos + TopRightPos * botViewScale, null, Color.White, 0f, originSFrameSize, scaleSFrameSize, SpriteEffects.None, 0);
                SBatch.Draw(Rt2dIndicator, botViewPos + BottomLeftPos * botViewScale, null, Color.White, 0f, originSFrameSize, scaleSFrameSize, SpriteEffects.None, 0);
                SBatch.Draw(Rt2dIndicator, botViewPos + BottomRightPos * botViewScale, null, Color.White, 0f, originSFrameSize, scaleSFrameSize, SpriteEffects.None, 0);

                SBatch.End();
                #endregion
            }
            if (inRenderTarget)
                GraphicsDevice.SetRenderTarget(null);
            else
            {
                SBatch.Begin(sortMode: SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState);
                // Covers the area under the bottom controls so a zoomed or moved image does not
                // show there.
                SBatch.Draw(Rt2dBgClip, BgPos, Color.White);
                SBatch.End();
            }
            #endregion
        }
        /// <summary>
        /// Copies the CropStart to CropEnd region of the source into a new render target by drawing
        /// the source at -CropStart with point sampling, giving a pixel-for-pixel copy. The old
        /// source is disposed and replaced, and IsDisposeSourceAfterUnload is cleared so Unload
        /// leaves the result handed to the event receivers alone. ImageCropped carries the old and
        /// new sizes and the crop rectangle; ImageSizeChanged follows with just the texture.
        /// </summary>
        public void SaveResult()
        {
            Sizef newSize = new Sizef(CropEnd.X - CropStart.X, CropEnd.Y - CropStart.Y);
            // The size is truncated to whole pixels; CropStart and CropEnd are already integral.
            RenderTarget2D newBackImage = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)newSize.Width, (int)newSize.Height);
            Sizef originalSize = new Sizef(Text2DSource.Width, Text2DSource.Height), resultSize = newSize;
            GraphicsDevice.SetRenderTarget(newBackImage);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(sortMode: SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState, samplerState: SamplerState.PointClamp);
            SBatch.Draw(Text2DSource, -CropStart, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
            Text2DSource.Dispose();
            Text2DSource = null;
            Text2DSource = newBackImage;
            IsDisposeSourceAfterUnload = false;
            ImageCropped?.Invoke(this, new ImageCroppedEventArgs()
            {
                Text2dResult = Text2DSource,
                OldSize = originalSize,
                NewSize = resultSize,
                CropRect = new Rectanglef(CropStart.X, CropStart.Y, CropEnd.X - CropStart.X, CropEnd.Y - CropStart.Y)
            });
            ImageSizeChanged?.Invoke(this, new ImageSizeChangedEventArgs()
            {
                Text2dResult = Text2DSource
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
        void ClearAllDelegatesOfTheEventHandler()
        {
        }
        /// <summary>
        /// Removes the component from the game, stops its animations and releases the cache and
        /// clip render targets and the two generated textures. The source is disposed only if
        /// IsDisposeSourceAfterUnload is set. It ends with base.Dispose.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);
            FAnimationForFade.Unload();
            V4AnimationForResize.Unload();
            TransformAnimation?.Unload();
            ScaleAnimation?.Unload();
            ClearAllDelegatesOfTheEventHandler();
            if (IsDisposeSourceAfterUnload)
            { Text2DSource.Dispose(); Text2DSource = null; }
            RT2dControl.Dispose();
            RT2dControl = null;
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
