/*
 * Blurs a source image and blends the blurred copy with the sharp original through a mask. The
 * mask is either painted by hand on a hidden UIPaintView (mode 0, "Full") or generated by a
 * tilt-shift shader from two draggable points (mode 1, "Shape"). LoadContent picks a working
 * resolution (PaintSize), builds the child controls and the paint view, and attaches the switch
 * handlers. Update polls slider values and the shared touch snapshot in LoaddedEffects, then
 * raises dirty flags. Draw consumes those flags in a fixed order (blur, tilt-shift mask, layout
 * into RT2dControl) before presenting the preview. Ok renders the composite back into the source
 * texture; the closing fade ends in Unload, which removes the component and disposes its render
 * targets.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using XNAAnimation;

namespace XnaUI
{
    /// <summary>
    /// Owns the preview, blur and mask render targets plus the paint view; the child buttons,
    /// switches and sliders are added to Game.Components on their own and are animated out or
    /// unloaded by ComponentCloseAnimation.
    /// </summary>
    public class DefocusComp : DrawableGameComponent
    {
        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }

        private SpriteBatch SBatch;
        /// <summary>
        /// Preview target sized to ImageBgRectf (screen pixels); UpdateLayout redraws it and ReSize
        /// recreates it at the new size.
        /// </summary>
        private RenderTarget2D RT2dControl;
        /// <summary>
        /// Blurred copy of the source at PaintSize resolution, filled by UpdateEffect and read by
        /// both UpdateLayout and SaveResult.
        /// </summary>
        private RenderTarget2D RT2dBlurImage;
        /// <summary>
        /// Tilt-shift mask at PaintSize resolution, regenerated by UpdateTiltShiftMask whenever the
        /// points or the width/feather values change.
        /// </summary>
        private RenderTarget2D Rt2dMask;
        /// <summary>
        /// Marker image drawn over both tilt-shift points in UpdateLayout; it is also the icon of
        /// BtnHidePoints.
        /// </summary>
        private Texture2D Rt2dTShiftIndicator;
        private Texture2D Text2DSource;
        private Texture2D Text2DFade;
        /// <summary>
        /// 1×1 texture stretched to any rectangle so a pixel shader (tilt-shift mask, circle
        /// outline) or a solid backdrop can be drawn over that area.
        /// </summary>
        private Texture2D Text2DPoint;
        private Effect EffMask;
        private Effect EffTiltShiftMask;
        private UIPaintView PaintView;
        private UIButtonView BtnBeforeAfter;
        private UIButtonView BtnHidePoints;
        private UISwitchView SwitchFuncButtons;
        private UISliderView SliderHardness;
        private UISliderView SliderBrushSize;
        private UISliderView SliderBrushAlpha;
        private UISwitchView SwitchModeButtons;
        private UIRulerSlider RulerSliderWidth;
        private UIRulerSlider RulerSliderFeather;
        private Effect EffFade;
        private Effect EffCircleOutline;
        private SpriteFont Font;
        /// <summary>
        /// Cached top-left of the scaled Rectf; Draw places RT2dControl here, and ReSize refreshes
        /// it.
        /// </summary>
        private Vector2 Rectf_Location;
        private Vector2 ItemsRectf_Location;
        private Vector2 OriginSource;
        private string StringLczBrushSize;
        private string StringLczHardness;
        private string StringLczAlpha;
        private string DrawValues;
        private Vector2 FullTextSize;
        private float TextScale;
        private Vector2 TextSize;
        private Vector2 TextSizeOrigin;
        private TouchCollection TCollection;
        /// <summary>
        /// First touch of the current snapshot, shared between Update, HandleInput,
        /// GetSpriteTouchPos and the brush cursor in Draw.
        /// </summary>
        private TouchLocation TouchLoc;
        private TouchLocation PrevLoc;
        /// <summary>
        /// Set when a touch begins so that the first Shape-mode drag of that touch measures which
        /// tilt-shift point is nearer; cleared once measured.
        /// </summary>
        private bool IsCalcDistance;
        /// <summary>
        /// Screen distances from the touch-down position to StartPos and EndPos; the smaller one
        /// decides which point the whole drag moves.
        /// </summary>
        private float DistanceStart;
        private float DistanceEnd;

        public float ConvertToRadian(float degree)
        {
            return degree * ((float)Math.PI / 180.0f);
        }

        /// <summary>
        /// Divisor for GetBrushSize that gives the largest brush; a larger divisor gives a smaller
        /// brush, so the largest brush uses the smaller number (6) and the smallest brush uses 100.
        /// </summary>
        private float MaxBrushSizeRatio = 6;
        private float MinBrushSizeRatio = 100;
        /// <summary>
        /// Ruler label ranges are half-open: 5 to 101 yields the 96 labels "5" to "100".
        /// </summary>
        private int rulerWidthStart = 5;
        private int rulerWidthEnd = 101;
        private int rulerFeatherStart = 5;
        private int rulerFeatherEnd = 101;
        /// <summary>
        /// Initial selection passed to each ruler slider; Clean selects these values again to reset
        /// the tilt-shift shape.
        /// </summary>
        private int RulerWidthInitValue = 25;
        private int RulerFeatherInitValue = 5;
        /// <summary>
        /// Working resolution of the mask and blur targets: the source aspect ratio with its longer
        /// side capped at PaintViewMaxSize.
        /// </summary>
        private Sizef PaintSize;
        private float HardnessValue;
        /// <summary>
        /// Starts as a 0..1 fraction; LoadComponents remaps it into the brush slider range
        /// [MinBrushSize, 1] before the paint view is created.
        /// </summary>
        private float BrushSizeValue = 0.65f;
        /// <summary>
        /// Brush opacity from 1 to 100, taken from SliderBrushAlpha and passed to
        /// PaintView.SetBrushColor.
        /// </summary>
        private int BrushAlphaValue = 10;
        /// <summary>
        /// Hold the last raw ruler values; Update compares against them to detect a change. The
        /// initial 0.3/0.15 are also written straight into the shader as width and feather.
        /// </summary>
        private float WidthValue = 0.3f;
        private float FeatherValue = 0.15f;
        private float Duralation = 1f;
        private float Delay;
        private Vector2 SpritePos;
        private Sizef BrushCursorSize;
        private Sizef BrushCursorSizeOrigin;
        /// <summary>
        /// Indices into SwitchFuncButtons (0 Move, 1 Apply, 2 Wipe, 3 Settings) and
        /// SwitchModeButtons (0 Full, 1 Shape); the defaults are Wipe and Shape.
        /// </summary>
        private int SwitchFuncButtonIndex = 2;
        private int SwitchModesIndex = 1;
        private Rectanglef ImageBgRectf;
        /// <summary>
        /// Source pixels per PaintSize pixel; used to convert the paint view brush size into source
        /// pixels for the cursor and preview.
        /// </summary>
        private float PaintViewScale;
        private float PaintViewMaxSize = PlatformSpec.PaintViewMaxSize;
        /// <summary>
        /// Per-axis factor from source pixels to the paint view's on-screen rectangle, passed along
        /// with every drag call to PaintView.
        /// </summary>
        private Vector2 PaintViewRectScale;
        /// <summary>
        /// Unscaled Y of the upper control row; the preview area ImageBgRectf ends one margin above
        /// it.
        /// </summary>
        private float ComponentsStartY;
        private Vector3 ScaleFrameColorV3;
        private bool IsShowBrushSize;
        private PaintModes PaintMode;

        private bool IsMultiTouchStarted;
        private Sizef WindowSize;
        private Vector2 ScreenCenter;
        /// <summary>
        /// Last tool index other than Settings (0, 1 or 2); restored when the user leaves Settings
        /// by tapping the image or switching to Shape mode.
        /// </summary>
        private int LastSelectedIndex;

        private Vector4Animation V4AnimationForResize;
        private Vector2Animation TransformAnimation;
        /// <summary>
        /// Drives this component's own slide/scale animation, started by SetMatrixAnimation and
        /// advanced in ComponentAnimation.
        /// </summary>
        private FloatAnimation ScaleAnimation;

        private FloatAnimation FAnimationForFade;
        /// <summary>
        /// Progress of the fade shader: the open fade runs 1 to 0 and the close fade runs 0 to 1,
        /// which is how FAnimationForFade_Finished tells them apart.
        /// </summary>
        private float Fade = 1f;
        /// <summary>
        /// Tilt-shift points in source-pixel coordinates, clamped to the image bounds by
        /// HandleInput.
        /// </summary>
        private Vector2 StartPos = Vector2.Zero;
        private Vector2 EndPos = Vector2.Zero;
        public bool IsDemoFinished;
        public bool IsDemo;
        /// <summary>
        /// Actions applied when the component animation ends: hide (disable and make invisible)
        /// and/or Unload.
        /// </summary>
        private bool IsHide, IsDispose;

        private bool _IsDontTouch;
        public Margin Padding;
        /// <summary>
        /// Transform passed to SpriteBatch.Begin while IsComponentAnimation is true: pivot scale
        /// about the top-centre of Rectf, then translate.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;

        /// <summary>
        /// Public settings read during LoadContent, so they must be assigned before the component
        /// is loaded; MinScale is overwritten by UpdateImageScale, and MaxScale acts as a
        /// multiplier of MinScale in the pinch clamp.
        /// </summary>
        public bool IsInitWithFadeAnimation;
        public bool IsDisposeSourceAfterUnload;
        public Color ControlBgColor, BgColor, BrushColor, ScaleFrameColor;
        public float MinScale, MaxScale;
        public float FadeAnimDuralation;

        #region public Properties
        public bool IsDisposing { get; private set; }

        private bool IsPaintModeMove
        {
            get { return PaintMode == PaintModes.Move || PaintMode == PaintModes.MoveLayer ? true : false; }
        }
        /// <summary>
        /// Paint, PaintMore and Eraser all count as painting: touches are forwarded to the paint
        /// view and the brush cursor is drawn.
        /// </summary>
        private bool IsPaintModePaint
        {
            get { return PaintMode == PaintModes.Paint || PaintMode == PaintModes.PaintMore || PaintMode == PaintModes.Eraser; }
        }

        /// <summary>
        /// Turning this on also drops any current capture, so a finger already down stops driving
        /// the image until it lifts and a new touch starts.
        /// </summary>
        public bool IsDontTouch
        {
            get
            {
                return _IsDontTouch;
            }
            set
            {
                _IsDontTouch = value;
                if (_IsDontTouch)
                {
                    IsTouchCaptured = false;
                }
            }
        }
        public bool IsTouchCaptured { get; private set; }
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }
        /// <summary>
        /// Zoom factor of the last pinch step, reset to 1 when the zoom limit is hit.
        /// </summary>
        public float ScaleFactor { get; private set; }
        /// <summary>
        /// Screen pixels per source pixel for the preview; starts at the fit scale and changes only
        /// through pinch or a refit.
        /// </summary>
        public float SpriteScale { get; private set; }
        /// <summary>
        /// Dirty flags consumed once per frame by Draw, which runs the matching render pass and
        /// clears the flag.
        /// </summary>
        public bool IsUpdateLayoutInDraw { get; private set; }
        public bool IsUpdateTiltShiftMaskInDraw { get; private set; }

        public bool IsUpdateEffectInDraw { get; private set; }
        #endregion

        private bool IsShowBrushSizeValue = true;
        public bool IsShowBrushCursor = true;

        /// <summary>
        /// Stores the unscaled rectangle and the source texture and defers all setup to
        /// LoadContent. SaveResult later casts the source to RenderTarget2D and renders into it, so
        /// a plain Texture2D would make Ok throw InvalidCastException.
        /// </summary>
        public DefocusComp(Game game, Rectanglef rect, ref Texture2D text2DSource)
            : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
        }
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Last seen LoaddedEffects.TCollectionIndex; Update handles touch only when the shared
        /// index changes, so each touch snapshot is processed once.
        /// </summary>
        int TCollectionIndex = -1;
        /// <summary>
        /// The order matters: PaintSize must exist before LoadComponents (GetBrushSize reads it),
        /// LoadComponents must run before ImageBgRectf (it sets ItemsRectf and ComponentsStartY),
        /// and the paint view must exist before the switch selections call into it.
        /// </summary>
        protected override void LoadContent()
        {
            // Create spritebatch
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Font = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);

            StringLczBrushSize = Strings.GetString("Brush Size");
            StringLczHardness = Strings.GetString("Hardness");
            StringLczAlpha = Strings.GetString("Opacity");

            // Load textures Text2DPoint for TiltShift
            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // A 1×1 pixel with every bit set, tinted with Color.White wherever it is stretched as
            // a quad.
            Text2DPoint.SetData(new int[] { -1 });

            // Load textures Text2DFade for Image Fade
            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // All-zero 1×1 texture passed to the fade shader as TextureTransform.
            Text2DFade.SetData(new int[] { 0 });

            // Load effects
            EffMask = LoaddedEffects.Mask;
            EffTiltShiftMask = LoaddedEffects.TiltShift;

            OriginSource = new Vector2(Text2DSource.Width / 2f, Text2DSource.Height / 2f);
        
            XnaHelper.LoadTexture(out Rt2dTShiftIndicator, "Content/ScaleFrame/ScaleFrame.png", true, false, false, false, true, false);

            // Calc for PaintView temporary size
            float X = Text2DSource.Width;
            float Y = Text2DSource.Height;
            float Ratio = 0;

            // if X or Y is smaller than PaintViewMaxSize, PaintViewMaxSize = X or Y. no stretch image
            if (X < PaintViewMaxSize && Y < PaintViewMaxSize)
            {
                PaintViewMaxSize = (float)Math.Max(X, Y);
            }

            // The longer side takes the cap and the shorter side keeps the aspect ratio: with a
            // cap of 1000, a 4000×3000 source gives Ratio 1.333 and PaintSize 1000×750.
            if (Y > X)
            {
                Ratio = (float)Y / X;
                PaintSize = new Sizef(PaintViewMaxSize / Ratio, PaintViewMaxSize);
            }
            else
            {
                Ratio = (float)X / Y;
                PaintSize = new Sizef(PaintViewMaxSize, PaintViewMaxSize / Ratio);
            }

            LoadComponents();

            // At this point Rectf and ItemsRectf have been scaled by LoadComponents while
            // ComponentsStartY is still unscaled, so it is scaled here; the preview spans from the
            // top of the items area to one margin above the control rows.
            ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);

            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);

            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);

            ScaleFrameColorV3 = new Vector3(1f, 1f, 1f);
            EffCircleOutline = LoaddedEffects.CircleOutline;
            EffCircleOutline.Parameters["Thickness"].SetValue(0.04f);
            EffCircleOutline.Parameters["Zoom"].SetValue(1f);
            EffCircleOutline.Parameters["Alpha"].SetValue(1f);
            EffCircleOutline.Parameters["Color"].SetValue(ScaleFrameColorV3);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);
            float Width = ImageBgRectf.Width;
            float Height = ImageBgRectf.Height;
            // Centre of the preview area in screen coordinates; the brush-size preview and its
            // backdrop are drawn around it.
            ScreenCenter = new Vector2(Width / 2 + ImageBgRectf.X, Height / 2 + ImageBgRectf.Y);

            // Fits the whole image into the preview area and centres it, which sets SpriteScale
            // and SpritePos.
            UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);
            float Offset = Math.Min(Text2DSource.Width, Text2DSource.Height) / 8f;
            StartPos = new Vector2(Offset, Offset);
            EndPos = new Vector2(X - Offset, Y - Offset);

            // Both points finally start at the image centre, the same state Clean restores;
            // UpdateTiltShiftMask nudges an equal pair apart before rendering.
            StartPos = EndPos = new Vector2(X / 2, Y / 2);

            FAnimationForFade = new FloatAnimation();
            FAnimationForFade.Finished += FAnimationForFade_Finished;

            V4AnimationForResize = new Vector4Animation();

            LoadPaintViewTexture();

            // Handlers are attached before the default indices are applied, so the selections made
            // on the next lines can reach them.
            SwitchModeButtons.ItemSelected += SwitchModeButtons_ItemSelected;
            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;

            SwitchFuncButtons.SetSelectedIndex(SwitchFuncButtonIndex);
            SwitchModeButtons.SetSelectedIndex(SwitchModesIndex);

            if (IsInitWithFadeAnimation)
            {
                // Otherwise the component is drawn at once with no fade shader, because Draw
                // applies EffFade only while the fade animation runs.
                FadeOpenAnimation();
            }

            base.LoadContent();
        }
        /// <summary>
        /// ratio0 is PaintSize over the source width, so dividing PaintSize by it recovers the
        /// source size; the result is the mean source side divided by ratio. For a 4000×3000
        /// source, ratio 6 gives 583.3 and ratio 100 gives 35.
        /// </summary>
        public float GetBrushSize(float ratio)
        {
            float ratio0 = PaintSize.Width / Text2DSource.Width;
            return (PaintSize.Width / ratio0 + PaintSize.Height / ratio0) / 2 / ratio;
        }
        /// <summary>
        /// Creates the off-screen paint view that stores the hand-painted mask at PaintSize, along
        /// with the blur and mask targets of the same size.
        /// </summary>
        private void LoadPaintViewTexture()
        {
            float X = Text2DSource.Width;
            float Y = Text2DSource.Height;
            PaintViewScale = (float)X / PaintSize.Width;
            // The paint view's own rectangle is a fixed 150 units wide with the source aspect
            // ratio; it is never shown, but PaintViewRectScale is derived from it.
            Rectanglef PaintViewRectf = new Rectanglef(250f, 3f, 150, 150 * ((float)Y / X));
            // On-screen paint view pixels per source pixel per axis: a 3000-pixel-wide source at
            // Scale 2 gives 150·2/3000 = 0.1.
            PaintViewRectScale = new Vector2((float)PaintViewRectf.Width * PlatformSpec.Scale / X, (float)PaintViewRectf.Height * PlatformSpec.Scale / Y);

            PaintView = new UIPaintView(Game, PaintViewRectf, PaintSize)
            {
                BrushScale = 1f,
                IsManuallyUpdate = true,
                IsInitWithFadeAnimation = false,
                Text2DPaint = null,
                BgColor = Color.Black,
                ControlBgColor = Color.Black,
                MinScale = 1f,
                MaxScale = PlatformSpec.MaxScale,
                Hardness = HardnessValue,
                BrushSize = BrushSizeValue,
                MaxBrushSizeRatio = MaxBrushSizeRatio,
                FadeAnimDuralation = 1,
            };

            PaintView.DrawOrder = 100;
            // The paint view is registered with the game and initialized here, but kept invisible;
            // only its RT2dPaintBackup is used, as the mask in Full mode.
            Game.Components.Add(PaintView);
            PaintView.Initialize();

            PaintView.IsVisible = false;

            BrushColor = Color.White;
            // White in Add mode is the initial brush; the Apply tool later switches to black in
            // Remove mode, and Wipe switches back.
            PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Add);

            Rt2dMask = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)PaintSize.Width, (int)PaintSize.Height, RenderTargetUsage.DiscardContents);
            RT2dBlurImage = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)PaintSize.Width, (int)PaintSize.Height, RenderTargetUsage.DiscardContents);
            // Forces the first Draw to build the blurred image and the tilt-shift mask before
            // composing the preview.
            IsUpdateEffectInDraw = true;
            IsUpdateTiltShiftMaskInDraw = true;
        }
        /// <summary>
        /// Lays out every control in unscaled units from the bottom of the items area upward; Rectf
        /// and ItemsRectf are converted to screen pixels only at the end.
        /// </summary>
        private void LoadComponents()
        {
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            float Width = PlatformSpec.PanelHeight;
            float Height = PlatformSpec.SliderHeight;
            float Margin = PlatformSpec.ItemsMargin;
            float CornerRadius = PlatformSpec.ItemsCornerRadius;

            // Reserves two control rows of height PanelHeight and three margins at the bottom:
            // with a height of 80, a margin of 10 and items ending at 1000, the rows start at 1000
            // − (30 + 160) = 810.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (Margin * 3 + Width * 2);

            #region CancelButton
            var CRectf = new Rectanglef(ItemsRectf.X + (-Width / 2 * CornerRadius), ComponentsStartY, Width, Width);
            CancelButton = new UIButtonView(Game, CRectf, SwitchModes.IconAndText, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.Bottom)
            {
                IsBackButton = true,
                CornerRadius = CornerRadius,
                BorderThickness = (float)(1 * PlatformSpec.Scale),
                TextScaleHeightRatio = 0.15f,
                IconCenterIsCornerRadius = true,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            CancelButton.Initialize();
            // The button starts hidden and disabled; ComponentOpenAnimation animates it in, and
            // the demo skips that animation for the Ok button.
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            CancelButton.DrawOrder = 101;
            Game.Components.Add(CancelButton);

            // CancelButton_Clicked unsubscribes itself, so this subscription is good for one
            // click.
            CancelButton.Clicked += CancelButton_Clicked;
            #endregion

            #region OkButton
            var ORectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - Width, ComponentsStartY, Width, Width);
            OkButton = new UIButtonView(Game, ORectf, SwitchModes.IconAndText, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.Bottom)
            {
                CornerRadius = CornerRadius,
                BorderThickness = (float)(1 * PlatformSpec.Scale),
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
            #endregion
            //-------------------------------------------------------------------------------------------------------------
            #region FuncSwitch
            List<string> ItemTexts = new List<string>
            {
                Strings.GetString("Move"),
                Strings.GetString("Apply"),
                Strings.GetString("Wipe"),
                Strings.GetString("Settings")
            };

            List<string> IconNames = new List<string>
            {
                "Content/ComponentIcons/MultiTouch.png",
                "Content/ComponentIcons/Apply.png",
                "Content/ComponentIcons/Wipe.png",
                "Content/ComponentIcons/CompSettings.png"
            };

            // One square cell of PanelHeight per item, centred horizontally in the upper row.
            float SWidth = ItemTexts.Count * Width;
            var FSRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SWidth / 2, ComponentsStartY, SWidth, Width);
            SwitchFuncButtons = new UISwitchView(Game, FSRectf, ItemTexts, IconNames, -1)
            {
                BorderThickness = (float)(1 * PlatformSpec.Scale),
                CornerRadius = 0.7f,
                ThumbScale = 0.97f,
                TextScaleHeightRatio = 0.18f,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.TextAndIcon,
                TextColor = PlatformSpec.UITextColor,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            SwitchFuncButtons.Initialize();
            SwitchFuncButtons.DrawOrder = 103;
            Game.Components.Add(SwitchFuncButtons);

            #endregion

            //-------------------------------------------------------------------------------------------------------------
            #region RulerSliderWidth

            float WidthR = (ORectf.X - (CRectf.X + CRectf.Width + (Margin * 3))) / 2;

            var RSWRectf = new Rectanglef(CRectf.X + CRectf.Width + Margin, ComponentsStartY, WidthR, Width);
            List<string> TextsW = new List<string>();
            // Builds the labels "5" to "100" for the ruler; RulerSliderWidthChanged turns the
            // slider value back into the shader width.
            for (int i = rulerWidthStart; i < rulerWidthEnd; i++)
            {
                TextsW.Add(i.ToString());
            }

            RulerSliderWidth = new UIRulerSlider(Game, RSWRectf, TextsW, "Content/ComponentIcons/Feather_1.png", "Content/ComponentIcons/Feather_2.png", RulerWidthInitValue)
            {
                FullText = "1",
                TextCenter = 1f,
                BorderThickness = (float)(1 * PlatformSpec.Scale),
                CornerRadius = 0.7f,
                MaxDuralation = 1.5f,
                LoadingAnimMaxDuralation = 0.7f,
                IconMargin = (float)(8 * PlatformSpec.Scale),
                RulerLineWidth = (float)(1 * PlatformSpec.Scale),
                IconScale = 0.7f,
                ItemLeftMargin = 0 * PlatformSpec.Scale,
                Padding = new Margin(0, 0f, 3, 3, PlatformSpec.Scale),
                ItemSize = new Sizef(RSWRectf.Width / 31.5f, RSWRectf.Height / 1.65f, PlatformSpec.Scale),
                SliderSelectMode = SliderSelectModes.OnlyAnimationNear,
                GradientColor = Color.Black,
                BorderColor = PlatformSpec.UIBorderColor,
                ControlBgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                RulerColor = PlatformSpec.UITextColor,
                CenterIndicatorColor = Color.Red
            };
            RulerSliderWidth.Initialize();
            Game.Components.Add(RulerSliderWidth);

            #endregion
            //-------------------------------------------------------------------------------------------------------------
            #region RulerSliderFeather
            var RSFRectf = new Rectanglef(RSWRectf.X + RSWRectf.Width + Margin, ComponentsStartY, WidthR, Width);
            List<string> TextsF = new List<string>();
            for (int i = rulerFeatherStart; i < rulerFeatherEnd; i++)
            {
                TextsF.Add(i.ToString());
            }

            RulerSliderFeather = new UIRulerSlider(Game, RSFRectf, TextsF, "Content/ComponentIcons/Feather_3.png", "Content/ComponentIcons/Feather_4.png", RulerFeatherInitValue)
            {
                FullText = "1",
                TextCenter = 1f,
                BorderThickness = (float)(1 * PlatformSpec.Scale),
                CornerRadius = 0.7f,
                MaxDuralation = 1.5f,
                LoadingAnimMaxDuralation = 0.7f,
                IconMargin = (float)(8 * PlatformSpec.Scale),
                RulerLineWidth = (float)(1 * PlatformSpec.Scale),
                IconScale = 0.7f,
                ItemLeftMargin = 0 * PlatformSpec.Scale,
                Padding = new Margin(0f, 0f, 3, 3, PlatformSpec.Scale),
                ItemSize = new Sizef(RSWRectf.Width / 31.5f, RSWRectf.Height / 1.65f, PlatformSpec.Scale),
                SliderSelectMode = SliderSelectModes.OnlyAnimationNear,
                GradientColor = Color.Black,
                BorderColor = PlatformSpec.UIBorderColor,
                ControlBgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                RulerColor = PlatformSpec.UITextColor,
                CenterIndicatorColor = Color.Red
            };
            RulerSliderFeather.Initialize();
            Game.Components.Add(RulerSliderFeather);
            #endregion

            //-------------------------------------------------------------------------------------------------------------
            #region SharedVariables
            float Width0 = SWidth;
            // Y of the lower control row, where the mode switch sits just below the upper row.
            float TY = ComponentsStartY + Width + PlatformSpec.ItemsMargin;
            #endregion

            #region SwitchModeButtons (Paint or TiltShift selection)
            // Index 0 (Full) uses the painted mask and index 1 (Shape) uses the tilt-shift mask,
            // as read in UpdateLayout, SaveResult and the touch code.
            List<string> ItemTexts0 = new List<string>
            {
                Strings.GetString("Full"),
                Strings.GetString("Shape")
            };

            List<string> IconNames0 = new List<string>
            {
                "Content/ComponentIcons/Full.png",
                "Content/ComponentIcons/Shape.png"
            };

            SWidth = ItemTexts0.Count * Width;
            var SMRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SWidth / 2, TY, SWidth, Width);
            SwitchModeButtons = new UISwitchView(Game, SMRectf, ItemTexts0, IconNames0, -1)
            {
                BorderThickness = (float)(1 * PlatformSpec.Scale),
                CornerRadius = 0.7f,
                ThumbScale = 0.97f,
                TextScaleHeightRatio = 0.18f,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.TextAndIcon,
                TextColor = PlatformSpec.UITextColor,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor

            };
            SwitchModeButtons.Initialize();
            SwitchModeButtons.DrawOrder = 105;
            Game.Components.Add(SwitchModeButtons);

            #endregion

            #region SliderBrushAlpha
            // TY is reused as an offset upward from the control rows: opacity sits just above
            // them, hardness one slider above that, brush size above hardness.
            TY = PlatformSpec.ItemsMargin;
            var RHRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - Width0 / 2, ComponentsStartY - Height - TY, Width0, Height);

            // Opacity range 1 to 100; Draw adds this value to a base alpha of 155 for the brush
            // preview.
            SliderBrushAlpha = new UISliderView(Game, RHRectf, 1, 100, BrushAlphaValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Opacity"),
                CornerRadius = 1f,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = (float)(1 * PlatformSpec.Scale),
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor,
            };
            SliderBrushAlpha.Initialize();
            SliderBrushAlpha.DrawOrder = 106;
            Game.Components.Add(SliderBrushAlpha);
            SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;
            #endregion
            //-------------------------------------------------------------------------------------------------------------

            #region SliderHardness
            TY += PlatformSpec.ItemsMargin + Height;
            var RHRectf1 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - Width0 / 2, ComponentsStartY - Height - TY, Width0, Height);
            // Hardness range 0 to 1, starting at HardnessValue (0 by default).
            SliderHardness = new UISliderView(Game, RHRectf1, 0, 1, HardnessValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Hardness"),
                CornerRadius = 1f,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = (float)(1 * PlatformSpec.Scale),
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor,
            };
            SliderHardness.Initialize();
            SliderHardness.DrawOrder = 107;
            Game.Components.Add(SliderHardness);
            SliderHardness.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderHardness.TouchCaptureFinished += Slider_TouchCaptureFinished;
            #endregion

            //-------------------------------------------------------------------------------------------------------------
            #region SliderBrushSize
            TY += PlatformSpec.ItemsMargin + Height;
            // MinBrushSize is GetBrushSize(100)/GetBrushSize(6) = 6/100 = 0.06 for any image,
            // because both calls share the same mean side.
            float BrushSize = GetBrushSize(MaxBrushSizeRatio);
            float MinBrushSize = GetBrushSize(MinBrushSizeRatio) / BrushSize;
            // Maps the 0..1 default into [0.06, 1]: 0.06 + 0.94 × 0.65 ≈ 0.671, which is both the
            // slider start and the brush size given to the paint view.
            BrushSizeValue = MinBrushSize + (1 - MinBrushSize) * BrushSizeValue;
            var RHRectf2 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - Width0 / 2, ComponentsStartY - Height - TY, Width0, Height);
            SliderBrushSize = new UISliderView(Game, RHRectf2, MinBrushSize, 1, BrushSizeValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Brush Size"),
                CornerRadius = 1f,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = (float)(1 * PlatformSpec.Scale),
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor,
            };
            SliderBrushSize.Initialize();
            SliderBrushSize.DrawOrder = 108;
            Game.Components.Add(SliderBrushSize);
            SliderBrushSize.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushSize.TouchCaptureFinished += Slider_TouchCaptureFinished;
            #endregion
            //-------------------------------------------------------------------------------------------------------------

            #region BeforeAfterButton

            TY += PlatformSpec.ItemsMargin + Width;
            // Square button at the top-right corner of the component; holding it shows the
            // unmasked source (see UpdateLayout).
            var BArectf = new Rectanglef(Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin),
                                         Rectf.Y + PlatformSpec.ItemsMargin,
                                         PlatformSpec.BeforeAfterButtonSize,
                                         PlatformSpec.BeforeAfterButtonSize);
            BtnBeforeAfter = new UIButtonView(Game, BArectf, SwitchModes.IconAndText, "Content/ComponentIcons/BeforeAfter.png", null, ButtonContentModes.Bottom)
            {
                CornerRadius = 1,
                BorderThickness = (float)(1 * PlatformSpec.Scale),
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            BtnBeforeAfter.Initialize();
            Game.Components.Add(BtnBeforeAfter);

            BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCaptureStarted;
            BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCaptureFinished;

            BtnBeforeAfter.DrawOrder = 300;
            #endregion

            #region BtnHidePoints
            // Placed one button size plus a margin below the before/after button.
            var HPrectf = new Rectanglef(Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin),
                                         Rectf.Y + PlatformSpec.BeforeAfterButtonSize + (PlatformSpec.ItemsMargin * 2),
                                         PlatformSpec.BeforeAfterButtonSize,
                                         PlatformSpec.BeforeAfterButtonSize);

            BtnHidePoints = new UIButtonView(Game, HPrectf, Rt2dTShiftIndicator, "")
            {
                CornerRadius = 1,
                BorderThickness = (float)(1 * PlatformSpec.Scale),
                TextScaleHeightRatio = 0.25f,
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
            #endregion

            // From here on, Rectf and ItemsRectf are in screen pixels; GetRectf divides by Scale
            // to get back unscaled values.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            ComponentOpenAnimation();

            EffTiltShiftMask.Parameters["lineColor"].SetValue(new Vector3(1, 1, 1));

            // Starting shader values; the first ruler change overwrites them with the mapping in
            // RulerSliderWidthChanged and RulerSliderFeatherChanged.
            EffTiltShiftMask.Parameters["width"].SetValue(WidthValue);
            EffTiltShiftMask.Parameters["feather"].SetValue(FeatherValue);
            // The brush sliders stay inactive until Settings is chosen and SettingOpenAnimation
            // slides them in.
            SliderBrushSize.Enabled = false;
            SliderHardness.Enabled = false;
            SliderBrushAlpha.Enabled = false;
        }
        /// <summary>
        /// Each control slides up from the bottom of the screen (offset screen height − its Y, down
        /// to zero) while scaling from 0 to 1. Only the controls of the current mode are animated
        /// in, and Ok is left out in demo mode.
        /// </summary>
        private void ComponentOpenAnimation()
        {
            if (SwitchModesIndex == 0)
            {
                SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }
            else
            {
                RulerSliderWidth.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderWidth.Rectf.Y), Vector2.Zero, Duralation, Delay);
                RulerSliderFeather.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderFeather.Rectf.Y), Vector2.Zero, Duralation, Delay);

                BtnHidePoints.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnHidePoints.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }

            if (IsDemo == false)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);

            //switch paint modes component animation
            SwitchModeButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchModeButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }
        /// <summary>
        /// Animates the visible group down and out with dispose set, and unloads the hidden group
        /// at once; it ends with the closing fade, whose end calls Unload on this component.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            var ECD = 0.4f;
            if (SwitchModeButtons.SelectedIndex == 0)
            {
                SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), ECD, Delay, true, true);
                // In Settings the brush sliders are visible, so they get the dispose animation
                // instead of an immediate unload.
                if (SwitchFuncButtons.SelectedIndex == 3)
                {
                    SettingCloseAnimation(true);
                }
                else
                {
                    SliderBrushSize.Unload();
                    SliderHardness.Unload();
                    SliderBrushAlpha.Unload();
                }
                RulerSliderWidth.Unload();
                RulerSliderFeather.Unload();

                BtnHidePoints.Unload();
            }
            else
            {
                RulerSliderWidth.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderWidth.Rectf.Y), ECD, Delay, true, true);
                RulerSliderFeather.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderFeather.Rectf.Y), ECD, Delay, true, true);
                BtnHidePoints.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnHidePoints.Rectf.Y), ECD, Delay, true, true);

                SwitchFuncButtons.Unload();
                SliderBrushSize.Unload();
                SliderHardness.Unload();
                SliderBrushAlpha.Unload();
            }

            if (IsDemo == false)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), ECD, Delay, true, true);
            }
            else
            {
                OkButton.Unload();
            }
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), ECD, Delay, true, true);

            SwitchModeButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchModeButtons.Rectf.Y), ECD, Delay, true, true);

            BtnBeforeAfter.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnBeforeAfter.Rectf.Y), ECD, Delay, true, true);

            FadeCloseAnimation();
        }
        /// <summary>
        /// Slides the three brush sliders up from the screen bottom; they stay disabled from
        /// LoadComponents until this runs.
        /// </summary>
        private void SettingOpenAnimation()
        {
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        /// Without isDispose the sliders are only hidden, so Settings can be opened again;
        /// ComponentCloseAnimation passes true to remove them.
        /// </summary>
        private void SettingCloseAnimation(bool isDispose = false)
        {
            var ECD = 0.4f;

            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), ECD, Delay, true, isDispose);
            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), ECD, Delay, true, isDispose);
            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), ECD, Delay, true, isDispose);
        }

        /// <summary>
        /// Pressing or releasing either overlay button only asks for a relayout; UpdateLayout reads
        /// their capture state to skip the mask or the point markers.
        /// </summary>
        private void BtnHidePoints_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        private void BtnHidePoints_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }
        private void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }
        private void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Ends the brush preview overlay; while it shows, Update does not close Settings on a
        /// touch above the sliders.
        /// </summary>
        private void Slider_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsShowBrushSize = false;
        }

        private void Slider_TouchCaptureStarted(object sender, EventArgs e)
        {
            PrepareDrawValues();
            IsShowBrushSize = true;
        }
        /// <summary>
        /// Builds the three-line readout of brush size, hardness and opacity. TextScale makes the
        /// block's total height three times OnScreenTextHeight: a block measured at 90 with a text
        /// height of 20 gives 60/90 ≈ 0.667.
        /// </summary>
        private void PrepareDrawValues()
        {
            DrawValues = StringLczBrushSize + BrushCursorSize.Width.ToString(" 0. px") + "\n" + StringLczHardness + (PaintView.Hardness * 100).ToString(" 0") + "\n" + StringLczAlpha + BrushAlphaValue.ToString(" 0");
            float TextScaleHeight = 3f;

            FullTextSize = Font.MeasureString(DrawValues);

            TextScale = PlatformSpec.OnScreenTextHeight * TextScaleHeight / FullTextSize.Y;
            TextSize = FullTextSize * TextScale;
            // Half of the unscaled size; DrawText uses only its X so each line is centred
            // horizontally on the anchor.
            TextSizeOrigin = FullTextSize / 2;
        }

        /// <summary>
        /// 5 + (101 − 5 − 1)/2 = 52.5 is added to the slider value, so a value of 0 gives a shader
        /// width of 0.525 and −20 gives 0.325; the raw value is kept for change detection.
        /// </summary>
        private void RulerSliderWidthChanged()
        {
            float Value = rulerWidthStart + (rulerWidthEnd - rulerWidthStart - 1) / 2f + RulerSliderWidth.Value;
            EffTiltShiftMask.Parameters["width"].SetValue(Value / 100f);
            WidthValue = RulerSliderWidth.Value;
            IsUpdateTiltShiftMaskInDraw = true;
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Same mapping as the width ruler: feather = (52.5 + slider value)/100.
        /// </summary>
        private void RulerSliderFeatherChanged()
        {
            float Value = rulerFeatherStart + (rulerFeatherEnd - rulerFeatherStart - 1) / 2f + RulerSliderFeather.Value;
            EffTiltShiftMask.Parameters["feather"].SetValue(Value / 100f);
            FeatherValue = RulerSliderFeather.Value;
            IsUpdateTiltShiftMaskInDraw = true;
            IsUpdateLayoutInDraw = true;
        }

        private void SliderBrushSizeChanged()
        {
            PrepareDrawValues();
            BrushSizeValue = SliderBrushSize.Value;
            // UpdateBrush takes both values, so size and hardness always travel together.
            PaintView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        private void SliderBrushAlphaChanged()
        {
            PrepareDrawValues();
            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            // BrushModes.Null passes the new opacity while the Add/Remove mode chosen by the tool
            // switch is left as a separate setting.
            PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Null);
        }

        private void SliderHardnessChanged()
        {
            PrepareDrawValues();
            HardnessValue = SliderHardness.Value;
            PaintView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        /// <summary>
        /// Shape mode shows the point toggle, leaves Settings for the last tool, slides the rulers
        /// in and hides the function row; Full mode does the reverse.
        /// </summary>
        private void SwitchModeButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            SwitchModesIndex = e.Index;
            if (SwitchModesIndex == 1)
            {
                BtnHidePoints.Visible = true;
                BtnHidePoints.Enabled = true;

                // Settings is not available in Shape mode, so the brush sliders are closed by
                // restoring the last tool.
                if (SwitchFuncButtons.SelectedIndex == 3)
                {
                    SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
                }

                RulerSliderWidth.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderWidth.Rectf.Y), Vector2.Zero, Duralation, Delay);
                RulerSliderFeather.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderFeather.Rectf.Y), Vector2.Zero, Duralation, Delay);
                SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseIn, Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Duralation / 2, Delay, true);
            }
            else
            {
                BtnHidePoints.Visible = false;
                BtnHidePoints.Enabled = false;

                RulerSliderFeather.SetMatrixAnimation(Elastic.EaseIn, Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderFeather.Rectf.Y), Duralation / 2, Delay, true);
                RulerSliderWidth.SetMatrixAnimation(Elastic.EaseIn, Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderWidth.Rectf.Y), Duralation / 2, Delay, true);

                SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }
            IsUpdateLayoutInDraw = true;
        }

        private void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            SwitchFuncButtonIndex = e.Index;

            // Moving from Settings to any tool hides the brush sliders without disposing them.
            if (e.Index != 3 && e.LastIndex == 3)
            {
                SettingCloseAnimation();
            }

            switch (e.Index)
            {
                // Move pans the preview; pinch zoom works in every tool because multi-touch is
                // handled separately in HandleInput.
                case 0:
                    PaintMode = PaintModes.Move;
                    LastSelectedIndex = 0;
                    break;

                case 1:
                    BrushColor = Color.Black;
                    PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Remove);
                    PaintMode = PaintModes.Eraser;
                    LastSelectedIndex = 1;
                    break;

                case 2:
                    PaintMode = PaintModes.Paint;
                    BrushColor = Color.White;
                    PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Add);
                    LastSelectedIndex = 2;
                    break;

                case 3:
                    //Setting

                    PaintMode = PaintModes.Settings;

                    SettingOpenAnimation();
                    break;
                default:
                    break;
            }

            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Resets the tilt-shift points to the image centre, the rulers to their initial values,
        /// and the painted mask to black, then asks Draw to rebuild the mask and preview.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;
            }

            float X = Text2DSource.Width;
            float Y = Text2DSource.Height;
            StartPos = EndPos = new Vector2(X / 2, Y / 2);
            RulerSliderWidth.SelectValue(RulerWidthInitValue, true);
            RulerSliderFeather.SelectValue(RulerFeatherInitValue, true);

            PaintView.Clear(Color.Black);

            IsUpdateTiltShiftMaskInDraw = true;
            IsUpdateLayoutInDraw = true;
        }

        #region ButtonCommands
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            // Unsubscribing first makes further taps during the close animation do nothing.
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation();
            }
        }

        private void OkButton_Clicked(object sender, EventArgs e)
        {
            // The composite is saved before the close starts, while the blur and mask targets
            // still exist; Unload disposes them later.
            SaveResult();

            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation();
            }
        }
        #endregion
        /// <summary>
        /// Maps the points from source pixels to mask pixels, then into a square of side MaxSize
        /// centred on the mask, and gives the shader normalized coordinates. For a 1000×750 mask,
        /// Center is (0, 125), the image centre (500, 375) becomes (500, 500) and is sent as (0.5,
        /// 0.5).
        /// </summary>
        public void UpdateTiltShiftMask()
        {
            Vector2 StartPosNew = StartPos;
            Vector2 EndPosNew = EndPos;
            if (StartPosNew == EndPosNew)
            {
                // fix for SF2 shader bug
                EndPosNew += new Vector2(3, 3);
            }
            var SourceSize = new Sizef(Text2DSource.Width, Text2DSource.Height);
            var RtSize = new Sizef(Rt2dMask.Width, Rt2dMask.Height);

            // Source-to-mask factor: a 4000-pixel-wide source with a 1000-pixel-wide mask gives
            // 0.25.
            var Ratio = RtSize.Width / SourceSize.Width;
            StartPosNew *= Ratio;
            EndPosNew *= Ratio;

            float MaxSize = Math.Max(Rt2dMask.Width, Rt2dMask.Height);


            var Center = new Vector2((MaxSize - Rt2dMask.Width) / 2, (MaxSize - Rt2dMask.Height) / 2);
            StartPosNew += Center;
            EndPosNew += Center;

            GraphicsDevice.SetRenderTarget(Rt2dMask);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            EffTiltShiftMask.Parameters["point1"].SetValue(new Vector2(StartPosNew.X / MaxSize, StartPosNew.Y / MaxSize));
            EffTiltShiftMask.Parameters["point2"].SetValue(new Vector2(EndPosNew.X / MaxSize, EndPosNew.Y / MaxSize));
            EffTiltShiftMask.CurrentTechnique.Passes[0].Apply();
            // The quad covers the whole square but is shifted up by Center, so square rows 125 to
            // 875 land on the 750-row mask in the example above.
            SBatch.Draw(Text2DPoint, new Rectangle(-(int)Center.X, -(int)Center.Y, (int)MaxSize, (int)MaxSize), Color.White);


            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Takes an unscaled rectangle. Without animation it rebuilds the rectangles and the
        /// preview target and refits the image, which resets zoom and pan. With animation it tweens
        /// from the current rectangle over 0.5 s, and Update calls the non-animated branch each
        /// frame.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
        {
            if (animated == false)
            {
                Rectf = rectf.Scale(PlatformSpec.Scale);
                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

                // ComponentsStartY is not recomputed here, so the bottom of the preview stays tied
                // to the control rows laid out in LoadContent.
                ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);
                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);
                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;

                UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);
                IsUpdateLayoutInDraw = true;
            }
            else
            {
                var Rectf0 = GetRectf();
                V4AnimationForResize.Init(new Vector4(Rectf0.X, Rectf0.Y, Rectf0.Width, Rectf0.Height), new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height), Linear.EaseNone, 0.5f);
            }
        }

        /// <summary>
        /// Enables the component and runs the fade shader from 1 to 0.
        /// </summary>
        public void FadeOpenAnimation()
        {
            Visible = true;
            Enabled = true;
            FAnimationForFade.Init(1f, 0F, Linear.EaseNone, FadeAnimDuralation);
        }
        public void FadeCloseAnimation()
        {
            Enabled = true;
            // IsDisposing stops Update from handling input and makes SetMatrixAnimation ignore
            // further requests while the fade runs.
            IsDisposing = true;
            FAnimationForFade.Init(0f, 1F, Linear.EaseNone, FadeAnimDuralation);
        }
        private void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            // Only the closing fade ends above 0.5 (it runs to 1), so the opening fade never
            // triggers Unload.
            if (Fade > 0.5f)
            {
                Unload();
            }
        }
        /// <summary>
        /// Inverse of the Scale conversion applied in LoadComponents, giving a rectangle ReSize
        /// accepts.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }
        /// <summary>
        /// Starts a scale and a translation animation with the same duration and delay;
        /// ComponentAnimation applies them and runs the hide and dispose actions when the
        /// translation ends.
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

            TransformAnimation = new Vector2Animation();
            ScaleAnimation = new FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;
            IsComponentAnimation = true;
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }

        /// <summary>
        /// Scales about the top-centre of Rectf: it moves that point to the origin, scales, moves
        /// it back, then adds the animated offset. Once the scale animation is over, ScaleValue
        /// stays 0 and only the translation is applied.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float ScaleValue = 0;
                if (ScaleAnimation.IsAnimation)
                {
                    ScaleValue = ScaleAnimation.Update(gameTime);
                }

                if (ScaleValue != 0)
                {
                    Vector2 TranslationValue = TransformAnimation.Update(gameTime);
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) * Matrix.CreateScale(new Vector3(ScaleValue, ScaleValue, 1)) * Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) * Matrix.CreateTranslation(new Vector3(TranslationValue.X, TranslationValue.Y, 0));
                }
                else
                {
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
        /// The component and fade animations keep running while disposing so the close can finish;
        /// everything after that is skipped once IsDisposing is set.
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
                var Vector4Value = V4AnimationForResize.Update(gameTime);
                // Each frame applies the interpolated rectangle through the non-animated ReSize
                // path.
                ReSize(new Rectanglef(Vector4Value.X, Vector4Value.Y, Vector4Value.Z, Vector4Value.W));
            }

            // Repaints the preview after the paint view reports a change to its painted texture,
            // and clears that report.
            if (PaintView.IsTex2dPaintChangedForManuallyUpdate)
            {
                PaintView.IsTex2dPaintChangedForManuallyUpdate = false;
                IsUpdateLayoutInDraw = true;
            }
            if (IsShowBrushCursor)
            {
                if (PaintView.IsBrushSizeChanged)
                {
                    CreateBrushCursor();
                }
            }

            // Values are polled while a ruler or slider is held or still settling in its own
            // animation, so changes from both dragging and snapping are picked up.
            bool IsRulerSliderWidthCapturedOrAnim = RulerSliderWidth.IsTouchCaptured || RulerSliderWidth.TAnimation.IsAnimation;
            bool IsRulerSliderFeatherCapturedOrAnim = RulerSliderFeather.IsTouchCaptured || RulerSliderFeather.TAnimation.IsAnimation;

            if (IsRulerSliderWidthCapturedOrAnim)
            {
                if (WidthValue != RulerSliderWidth.Value)
                {
                    RulerSliderWidthChanged();
                }
            }

            if (IsRulerSliderFeatherCapturedOrAnim)
            {

                if (FeatherValue != RulerSliderFeather.Value)
                {
                    RulerSliderFeatherChanged();
                }
            }

            if (SliderBrushSize.IsTouchCaptured || SliderBrushSize.TAnimation.IsAnimation)
            {
                if (BrushSizeValue != SliderBrushSize.Value)
                {
                    SliderBrushSizeChanged();
                }
            }
            if (SliderBrushAlpha.IsTouchCaptured || SliderBrushAlpha.TAnimation.IsAnimation)
            {
                if (BrushAlphaValue != SliderBrushAlpha.Value)
                {
                    SliderBrushAlphaChanged();
                }
            }
            if (SliderHardness.IsTouchCaptured || SliderHardness.TAnimation.IsAnimation)
            {
                if (HardnessValue != SliderHardness.Value)
                {
                    SliderHardnessChanged();
                }
            }

            // Touch is handled only when the shared snapshot index has advanced; otherwise Update
            // returns here without calling base.Update.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }

            TCollection = LoaddedEffects.TCollection;

            // In Settings, a new touch above the brush size slider restores the last tool, closing
            // the sliders, unless a slider drag is showing the brush preview.
            if (IsShowBrushSize == false && IsDontTouch == false && TCollection.Count > 0)
            {
                if (SwitchFuncButtonIndex == 3)
                {
                    if (TCollection[0].Position.Y < SliderBrushSize.Rectf.Y - PlatformSpec.ItemsMargin)
                    {
                        SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
                    }
                }
            }
            // IsMultiTouchStarted stays set until every finger lifts, so painting and point
            // dragging stay off for the rest of a gesture that ever used two fingers.
            if (TCollection.Count == 0)
            {
                IsTouchCaptured = false;
                IsMultiTouchStarted = false;
            }
            else if (TCollection.Count > 1)
            {
                IsMultiTouchStarted = true;
            }
            // A touch must begin inside the preview to be captured; once captured it is followed
            // even outside, and holding either overlay button blocks image input.
            if (TCollection.Count == 0
                || IsDontTouch
                || BtnBeforeAfter.IsTouchCaptured
                || BtnHidePoints.IsTouchCaptured
                || (IsTouchCaptured == false
                    && ImageBgRectf.Contains(TCollection[0].Position) == false))
            {
                return;
            }
            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();

            // A touch with no previous location is a new one.
            var IsTouchBegan = TouchLoc.TryGetPreviousLocation(out PrevLoc) == false;
            var IsTouchReleased = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;
            // A move is counted only after a captured touch whose previous state was Pressed or
            // Moved.
            var IsTouchMoving = IsTouchBegan == false && IsTouchReleased == false && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == TouchLocationState.Moved);

            // The overlay buttons are hidden while a finger is on the image and come back on
            // release.
            if (IsTouchBegan)
            {
                BtnBeforeAfter.Visible = false;
                BtnBeforeAfter.Enabled = false;

    
                BtnHidePoints.Visible = false;
                BtnHidePoints.Enabled = false;

                IsTouchCaptured = true;
                IsCalcDistance = true;

            }
            if (IsTouchReleased)
            {
                BtnBeforeAfter.Visible = true;
                BtnBeforeAfter.Enabled = true;

                BtnHidePoints.Visible = true;
                BtnHidePoints.Enabled = true;

                IsTouchCaptured = false;
            }
            bool IsCalcLayout = false;

            // Paint strokes start and end only for a single finger in Full mode with a paint tool;
            // the stroke points between them go through HandleInput.
            if (IsMultiTouchStarted == false && IsTouchMoving == false && SwitchModeButtons.SelectedIndex == 0 && IsPaintModePaint)
            {
                if (IsTouchReleased)
                {
                    var SpriteTouchPos = GetSpriteTouchPos();
                    PaintView.DragCompleted(SpriteTouchPos, PaintViewRectScale);
                    IsUpdateLayoutInDraw = true;
                }
                if (IsTouchBegan)
                {
                    // A new stroke also calls HandleInput this frame, even though the touch is not
                    // yet moving.
                    IsCalcLayout = true;
                    var SpriteTouchPos = GetSpriteTouchPos();
                    PaintView.DragStarted(SpriteTouchPos, PaintViewRectScale);
                }
            }
            if (SwitchModeButtons.SelectedIndex == 0)
            {
                // In Full mode the image responds to single-finger moves (except in Settings), to
                // multi-touch, and to a new stroke; in Shape mode only to moves and multi-touch.
                if ((IsTouchMoving && PaintMode != PaintModes.Settings) || IsMultiTouchStarted || IsCalcLayout)
                {
                    HandleInput();
                }
            }
            else
            {
                if (IsTouchMoving || IsMultiTouchStarted)
                {
                    HandleInput();
                }
            }
            base.Update(gameTime);
        }

        #region Touch Events
        /// <summary>
        /// Counts touches in the Moved state: two give a pinch, one gives a free drag of the first
        /// touch, and any other count returns without changes. Pan and zoom end in
        /// CheckDrawableArea, while paint and point drags return earlier.
        /// </summary>
        private void HandleInput()
        {
            var TCollection2 = LoaddedEffects.TCollection;
            TouchLocation Prev;
            TouchLocation Prev1;
            Vector2 Pos1 = Vector2.Zero;
            Vector2 Pos2 = Vector2.Zero;
            Vector2 PosDist1 = Vector2.Zero;
            Vector2 PosDist2 = Vector2.Zero;
            bool IsMoveS = false;
            GestureType GType = GestureType.None;
            int PressedCount = 0;
            for (int i = 0; i < TCollection2.Count; i++)
            {
                if (TCollection2[i].State == TouchLocationState.Moved)
                {
                    PressedCount++;
                }
            }
            // pinch-to-zoom
            if (PressedCount == 2)
            {
                var GetPrevLcation1 = TCollection2[0].TryGetPreviousLocation(out Prev);
                var GetPrevLcation2 = TCollection2[1].TryGetPreviousLocation(out Prev1);
                if (GetPrevLcation1 && GetPrevLcation2)
                {
                    // get the current points
                    Pos1 = TCollection2[0].Position;
                    Pos2 = TCollection2[1].Position;

                    // get the distance moved between the two pointes
                    PosDist1 = Pos1 - Prev.Position;
                    PosDist2 = Pos2 - Prev1.Position;

                    IsMoveS = true;

                    GType = GestureType.Pinch;
                }
            }
            else if (PressedCount == 1)
            {
                if (TCollection2[0].TryGetPreviousLocation(out Prev) == true)
                {
                    Pos1 = TCollection2[0].Position;
                    PosDist1 = Pos1 - Prev.Position;
                    IsMoveS = true;

                    GType = GestureType.FreeDrag;

                }
            }

            if (IsMoveS == false)
            {
                return;
            }
            // Pan and zoom apply in Full mode or during any multi-touch; a single-finger drag in
            // Shape mode moves a tilt-shift point.
            if (SwitchModeButtons.SelectedIndex == 0 || IsMultiTouchStarted)
            {
                switch (GType)
                {
                    case GestureType.FreeDrag:
                        if (PaintMode == PaintModes.Move && IsMultiTouchStarted == false)
                        {
                            SpritePos += PosDist1;
                        }
                        else if (IsPaintModePaint && IsMultiTouchStarted == false)
                        {
                            // Stroke points outside the items area are not sent, but the preview
                            // is still redrawn; the early return skips the pan bounds check.
                            if (ItemsRectf.Contains(TouchLoc.Position))
                            {
                                var SpriteTouchPos = GetSpriteTouchPos();
                                PaintView.Drag(SpriteTouchPos, PaintViewRectScale);
                            }
                            IsUpdateLayoutInDraw = true;
                            return;
                        }
                        break;
                    case GestureType.Pinch:

                        // Converts screen positions to coordinates relative to the component
                        // origin, the same space as SpritePos.
                        var ScreenPadding = new Vector2(-Rectf.X, -Rectf.Y);

                        ScaleFactor = PinchZoom.GetScaleFactor(Pos1 + ScreenPadding, Pos2 + ScreenPadding, PosDist1, PosDist2);

                        // Zoom is limited to [MinScale, MinScale·MaxScale]; with a fit scale of
                        // 0.25 and MaxScale 8 the range is 0.25 to 2. At a limit, ScaleFactor
                        // becomes 1 so the translation step only pans.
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

                        var TranslationDela = PinchZoom.GetTranslationDelta(Pos1 + ScreenPadding, Pos2 + ScreenPadding, PosDist1, PosDist2, SpritePos, ScaleFactor);

                        SpriteScale *= ScaleFactor;

                        SpritePos += TranslationDela;

                        break;
                    default:
                        break;
                }
            }
            else
            {
                if (GType == GestureType.FreeDrag && (IsMultiTouchStarted == false))
                {
                    // The nearer point is picked once per touch, from the first move position, and
                    // keeps being dragged even if the finger passes the other point.
                    if (IsCalcDistance)
                    {
                        IsCalcDistance = false;
                        var SpritePosCorner = SpritePos + new Vector2(Rectf.X, Rectf.Y);
                        DistanceStart = Vector2.Distance(Pos1, SpritePosCorner + (StartPos * SpriteScale));
                        DistanceEnd = Vector2.Distance(Pos1, SpritePosCorner + (EndPos * SpriteScale));
                    }
                    // Converts the screen delta to source pixels: at SpriteScale 0.5 a 10-pixel
                    // finger move shifts the point by 20 source pixels.
                    var SharedPos = PosDist1 / SpriteScale;

                    if (DistanceStart < DistanceEnd)
                    {
                        StartPos += SharedPos;

                        // Points stay within [0, width] × [0, height] of the source.
                        if (StartPos.X < 0) StartPos.X = 0;
                        if (StartPos.Y < 0) StartPos.Y = 0;
                        if (StartPos.X > Text2DSource.Width) StartPos.X = Text2DSource.Width;
                        if (StartPos.Y > Text2DSource.Height) StartPos.Y = Text2DSource.Height;
                    }
                    else
                    {
                        EndPos += SharedPos;
                        if (EndPos.X < 0) EndPos.X = 0;
                        if (EndPos.Y < 0) EndPos.Y = 0;
                        if (EndPos.X > Text2DSource.Width) EndPos.X = Text2DSource.Width;
                        if (EndPos.Y > Text2DSource.Height) EndPos.Y = Text2DSource.Height;
                    }

                    // Both the mask and the preview are rebuilt on the next Draw; the return skips
                    // the pan bounds check.
                    IsUpdateTiltShiftMaskInDraw = true;
                    IsUpdateLayoutInDraw = true;
                    return;
                }
            }
            CheckDrawableArea();

        }

        /// <summary>
        /// For each axis, an image smaller than the area (scale at or below that axis's fit scale)
        /// is kept fully inside it, and a larger image may not leave a gap at either edge. For
        /// example: area 1000, image 2000 wide at scale 1, X −1200 gives a right edge at 800, so X
        /// moves by 200 to −1000.
        /// </summary>
        private void CheckDrawableArea()
        {
            #region X Axis logic
            var MaxX = SpritePos.X + Text2DSource.Width * SpriteScale;
            if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (MaxX > ImageBgRectf.Width && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X += ((float)ImageBgRectf.Width - MaxX);
            }
            else if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (MaxX < ImageBgRectf.Width && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X += ((float)ImageBgRectf.Width - MaxX);
            }
            #endregion

            #region Y Axis logic
            var MaxY = SpritePos.Y + Text2DSource.Height * SpriteScale;
            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (MaxY > ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y += ((float)ImageBgRectf.Height - MaxY);
            }
            else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (MaxY < ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y += ((float)ImageBgRectf.Height - MaxY);
            }
            #endregion

            IsUpdateLayoutInDraw = true;
        }
        #endregion

        /// <summary>
        /// Converts the current touch from screen to source pixels: (touch − Rectf origin −
        /// SpritePos) / SpriteScale. At SpriteScale 0.25, a touch 100 pixels right of the image's
        /// left edge maps to source X 400.
        /// </summary>
        private Vector2 GetSpriteTouchPos()
        {
            var PaintScale = SpriteScale;
            var TextureBgScaleFix = 1;
            var Multiplier = new Vector2(1 / PaintScale, 1 / PaintScale) * TextureBgScaleFix;
            return new Vector2((TouchLoc.Position.X - Rectf.X - SpritePos.X) * Multiplier.X, (TouchLoc.Position.Y - Rectf.Y - SpritePos.Y) * Multiplier.Y);
        }

        /// <summary>
        /// Cursor size in paint view pixels (brush texture × BrushSize); Draw multiplies by
        /// PaintViewScale and SpriteScale to get screen size. Clearing the flag makes Update
        /// recompute it only after the next brush change.
        /// </summary>
        private void CreateBrushCursor()
        {
            BrushCursorSize = new Sizef(PaintView.Text2DBrush.Width * PaintView.BrushSize, PaintView.Text2DBrush.Height * PaintView.BrushSize);

            BrushCursorSizeOrigin = new Sizef(BrushCursorSize.Width / 2, BrushCursorSize.Height / 2);

            PaintView.IsBrushSizeChanged = false;
        }

        /// <summary>
        /// Fits the image inside the rectangle and centres it: for an area of 1000×800 and a
        /// 4000×3000 image, the ratios are 0.25 and 0.267, so MinScale is 0.25, the scaled size
        /// 1000×750 and SpritePos (0, 25).
        /// </summary>
        private void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
        {
            float Width = imageSize.Width;
            float Height = imageSize.Height;
            float ReWidth = rectf.Width;
            float ReHeight = rectf.Height;

            MinScale = 0;

            MinScale = Math.Min((float)ReWidth / Width, (float)ReHeight / Height);

            FullScreenScaleWidth = (float)ReWidth / Width;
            FullScreenScaleHeight = (float)ReHeight / Height;
            FullScreenScaledWidth = MinScale * Width;
            FullScreenScaledHeight = MinScale * Height;

            if (update)
            {
                SpriteScale = MinScale;
            }
            SpritePos = new Vector2((ReWidth - FullScreenScaledWidth) / 2, (ReHeight - FullScreenScaledHeight) / 2);
        }

        /// <summary>
        /// Runs the pending passes in dependency order (blur, mask, then layout that reads both),
        /// then presents RT2dControl with the animation matrix and, while fading, the fade shader.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if(Enabled == false)
            {
                return;
            }

            if (IsUpdateEffectInDraw)
            {
                IsUpdateEffectInDraw = false;
                UpdateEffect();
            }
            if (IsUpdateTiltShiftMaskInDraw)
            {
                IsUpdateTiltShiftMaskInDraw = false;

                UpdateTiltShiftMask();
            }
            if (IsUpdateLayoutInDraw)
            {
                IsUpdateLayoutInDraw = false;

                UpdateLayout();
            }
            if (IsComponentAnimation)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            }
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
            }
            SBatch.Draw(RT2dControl, new Vector2(Rectf_Location.X, Rectf_Location.Y), Color.White);
            SBatch.End();

            if (SwitchModesIndex == 0)
            {
                if(IsShowBrushCursor)
                {
                    if (IsMultiTouchStarted == false)
                    {
                        if (IsTouchCaptured)
                        {
                            if (IsPaintModePaint)
                            {
                                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                                // Keeps the ring about 5 screen pixels thick whatever its size: a
                                // 100-pixel cursor gets a thickness of 0.05.
                                EffCircleOutline.Parameters["Thickness"].SetValue(5f / (BrushCursorSize.Width * PaintViewScale * SpriteScale));
                                EffCircleOutline.CurrentTechnique.Passes[0].Apply();

                                // Scales the 1×1 texture to the cursor diameter with origin (0.5,
                                // 0.5), so the ring is centred on the finger.
                                SBatch.Draw(Text2DPoint, TouchLoc.Position, null, Color.White, 0, new Vector2(0.5f, 0.5f), new Vector2(BrushCursorSize.Width * PaintViewScale * SpriteScale, BrushCursorSize.Height * PaintViewScale * SpriteScale), SpriteEffects.None, 0f);
                                SBatch.End();
                            }
                        }
                    }
                }
            }

            // Shown while a brush slider is held: a backdrop and the brush texture at true
            // on-screen size at the preview centre, plus an optional readout bar.
            if (IsShowBrushSize)
            {
                float RtWidth = PaintView.Text2DBrush.Width * PaintViewScale * SpriteScale;
                float RtHeight = PaintView.Text2DBrush.Height * PaintViewScale * SpriteScale;


                // Ten scaled pixels are added here and DrawRoundedRectOnCenter adds ten more, so
                // the backdrop ends up 20·Scale larger than the brush.
                var Size = new Vector2(RtWidth + 10 * PlatformSpec.Scale, RtHeight + 10 * PlatformSpec.Scale);
                DrawRoundedRectOnCenter(Size, 0.3f);

                if (IsShowBrushSizeValue)
                {
                    DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), new Vector2(PlatformSpec.RealResolution.Width, TextSize.Y));
                    DrawText(DrawValues, new Vector2(ScreenCenter.X, ItemsRectf.Y + 5 * PlatformSpec.Scale), PlatformSpec.OnScreenTextHeight * 2, TextScale, TextSizeOrigin);
                }

                var BrushRenterPos = new Vector2(PaintView.Text2DBrush.Width / 2f, PaintView.Text2DBrush.Height / 2f);

                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                // Opacity 1 to 100 becomes alpha 156 to 255, so even the faintest brush stays
                // visible in the preview.
                SBatch.Draw(PaintView.Text2DBrush, ScreenCenter, null, Color.FromNonPremultiplied(255, 255, 255, 155 + BrushAlphaValue), 0, BrushRenterPos, PaintViewScale * SpriteScale, SpriteEffects.None, 0f);
                SBatch.End();
            }



            base.Draw(gameTime);
        }
        private void DrawRoundedRectOnCenter(Vector2 size, float cornerRadius)
        {
            float Width = size.X;
            float Height = size.Y;
            var Size = new Vector2(Width + 10 * PlatformSpec.Scale, Height + 10 * PlatformSpec.Scale);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(LoaddedEffects.Text2dRoundedRect, new Rectangle((int)(ScreenCenter.X - Size.X / 2), (int)(ScreenCenter.Y - Size.Y / 2), (int)Size.X, (int)Size.Y), PlatformSpec.OnScreenTextBgColor);
            SBatch.End();
        }

        private void DrawRect(Vector2 pos, Vector2 size)
        {
            float Width = size.X;
            float Height = size.Y;
            var RectScale = new Vector2(Width, Height + 10 * PlatformSpec.Scale);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            SBatch.Draw(Text2DPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0, new Vector2(0, 0), RectScale, SpriteEffects.None, 0f);

            SBatch.End();
        }


        private void DrawText(string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
        {
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.DrawString(Font, value, pos, PlatformSpec.OnScreenTextColor, 0, new Vector2(textOrigin.X, 0), textScale, SpriteEffects.None, 1f);
            SBatch.End();
        }

        /// <summary>
        /// Copies the source scaled into the PaintSize target, then blurs it in two passes:
        /// horizontal into a temporary target, vertical back into RT2dBlurImage. For 1000×750 the
        /// offsets are 0.0133 along X and 0.01 along Y.
        /// </summary>
        private void UpdateEffect()
        {
            GraphicsDevice.SetRenderTarget(RT2dBlurImage);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2DSource, new Rectangle(0, 0, RT2dBlurImage.Width, RT2dBlurImage.Height), Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
            int Width = RT2dBlurImage.Width;
            int Height = RT2dBlurImage.Height;

            float yOffset = 0.01f;
            float xOffset = 0.01f;
            if (Width > Height)
            {
                xOffset = yOffset * ((float)Width / (float)Height);
            }
            else
            {
                yOffset = xOffset * ((float)Height / (float)Width);
            }

            // A fresh temporary target is needed because a pass cannot sample the target it
            // renders into; it is disposed at the end of each call.
            var Rt2dTemp = XnaHelper.CreateRenderTarget(GraphicsDevice, Width, Height, RenderTargetUsage.DiscardContents);
            GraphicsDevice.SetRenderTarget(Rt2dTemp);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            LoaddedEffects.TriangleBlur.Parameters["delta"].SetValue(new Vector2(xOffset, 0));
            LoaddedEffects.TriangleBlur.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(RT2dBlurImage, new Vector2(0, 0), Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            GraphicsDevice.SetRenderTarget(RT2dBlurImage);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            LoaddedEffects.TriangleBlur.Parameters["delta"].SetValue(new Vector2(0, yOffset));
            LoaddedEffects.TriangleBlur.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(Rt2dTemp, new Vector2(0, 0), Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            Rt2dTemp.Dispose();
            Rt2dTemp = null;
        }
        /// <summary>
        /// Draws the blurred image, then the sharp source through the mask effect on top of it, and
        /// in Shape mode the two point markers.
        /// </summary>
        private void UpdateLayout()
        {
            var SourceSize = new Sizef(Text2DSource.Width, Text2DSource.Height);
            var RtSize = new Sizef(Rt2dMask.Width, Rt2dMask.Height);

            var ScaleX = SpriteScale;
            var RatioMi = RtSize.Width / SourceSize.Width;

            // The blur is at PaintSize resolution, so it is scaled by SpriteScale divided by the
            // PaintSize ratio to cover the same screen area: a 4000 source, 1000 PaintSize and
            // SpriteScale 0.25 give 1.
            var RatioT = ScaleX / RatioMi;

            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(RT2dBlurImage, SpritePos, null, Color.White, 0, Vector2.Zero, RatioT, SpriteEffects.None, 0f);
            SBatch.End();

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            if(SwitchModeButtons.SelectedIndex == 0)
            {
                EffMask.Parameters["inputTexture"].SetValue(PaintView.RT2dPaintBackup);
            }
            else
            {
                EffMask.Parameters["inputTexture"].SetValue(Rt2dMask);
            }

            // While the before/after button is held the mask is not applied, so the plain source
            // covers the blur and the original is shown.
            if (BtnBeforeAfter.IsTouchCaptured == false)
            {
                EffMask.CurrentTechnique.Passes[0].Apply();
            }

            SBatch.Draw(Text2DSource, SpritePos, null, Color.White, 0, Vector2.Zero, ScaleX, SpriteEffects.None, 0f);

            SBatch.End();

            if(SwitchModeButtons.SelectedIndex == 1)
            {
                // Markers are hidden while either overlay button is held, letting the user view
                // the effect without them.
                if (BtnBeforeAfter.IsTouchCaptured == false && BtnHidePoints.IsTouchCaptured == false)
                {
                    SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                    // Scales the marker so its longer side equals ScaleSFrameSize, whatever the
                    // marker image size.
                    var ScaleValue = PlatformSpec.ScaleSFrameSize / (Math.Max(Rt2dTShiftIndicator.Width, Rt2dTShiftIndicator.Height));
                    var OriginValue = new Vector2(Rt2dTShiftIndicator.Width / 2f, Rt2dTShiftIndicator.Height / 2f);
                    SBatch.Draw(Rt2dTShiftIndicator, SpritePos + (StartPos * SpriteScale), null, Color.White, 0, OriginValue, ScaleValue, SpriteEffects.None, 0f);
                    SBatch.Draw(Rt2dTShiftIndicator, SpritePos + (EndPos * SpriteScale), null, Color.White, 0, OriginValue, ScaleValue, SpriteEffects.None, 0f);
                    SBatch.End();
                }
            }

            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Renders the same composite as UpdateLayout, but at full source resolution with the blur
        /// stretched up, into a temporary target, then copies it into the source texture. The copy
        /// step is needed because a pass cannot read from the texture it renders into.
        /// </summary>
        public void SaveResult()
        {
            var SourceSize = new Sizef(Text2DSource.Width, Text2DSource.Height);

            var Rt2dResult = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)SourceSize.Width, (int)SourceSize.Height, RenderTargetUsage.DiscardContents);

            GraphicsDevice.SetRenderTarget(Rt2dResult);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(RT2dBlurImage, new Rectangle(0, 0, (int)SourceSize.Width, (int)SourceSize.Height), Color.White);
            SBatch.End();

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            if (SwitchModeButtons.SelectedIndex == 0)
            {
                EffMask.Parameters["inputTexture"].SetValue(PaintView.RT2dPaintBackup);
            }
            else
            {
                EffMask.Parameters["inputTexture"].SetValue(Rt2dMask);

            }
            EffMask.CurrentTechnique.Passes[0].Apply();

            SBatch.Draw(Text2DSource, new Rectangle(0, 0, (int)SourceSize.Width, (int)SourceSize.Height), Color.White);
            SBatch.End();


            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Rt2dResult, new Vector2(0, 0), Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);

            Rt2dResult.Dispose();
            Rt2dResult = null;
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
        /// Removes the component from the game, stops its animations, disposes the paint view,
        /// render targets and helper textures, and disposes the source only when
        /// IsDisposeSourceAfterUnload is set. The child controls are not touched here;
        /// ComponentCloseAnimation unloads them.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;

            Game.Components.Remove(this);    
            FAnimationForFade.Unload();
            V4AnimationForResize.Unload();

            if (TransformAnimation != null)
            {
                TransformAnimation.Unload();
            }
            if (ScaleAnimation != null)
            {
                ScaleAnimation.Unload();
            }

            if (IsDisposeSourceAfterUnload)
            {
                Text2DSource.Dispose();
                Text2DSource = null;
            }

            // The paint view is unloaded before the targets are released; its RT2dPaintBackup was
            // the Full-mode mask.
            PaintView.Unload();
            PaintView = null;

            RT2dControl.Dispose();
            RT2dControl = null;

            RT2dBlurImage.Dispose();
            RT2dBlurImage = null;

            Rt2dMask.Dispose();
            Rt2dMask = null;

            Text2DPoint.Dispose();
            Text2DPoint = null;

            Text2DFade.Dispose();
            Text2DFade = null;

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
    }
}
