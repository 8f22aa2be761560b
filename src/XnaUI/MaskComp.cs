/*
 * Fits a mask shape over a source image and recolours everything outside it. The area behind and
 * around the image is filled with a hue colour, a blurred copy of the image is tinted with that
 * colour at a chosen opacity, and the source is drawn on top through a mask effect fed by
 * Rt2dMask. LoadContent builds the child controls, a hidden paint view that holds hand-painted
 * strokes, and the render targets. Update polls the sliders, the mask list and the shared touch
 * snapshot, and turns gestures into pan, pinch, layer move/scale/rotate or paint strokes; these
 * only raise IsUpdateMaskInDraw and IsUpdateLayoutInDraw. Draw then rebuilds Rt2dMask and the
 * cached composite RT2dControl before putting it on screen. OK bakes the same composite into the
 * source at full resolution, and both OK and Cancel run close animations that end in Unload.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using System;
using System.Collections.Generic;
using XNAAnimation;

namespace XnaUI
{
    public class MaskComp : DrawableGameComponent
    {
        /// <summary>
        /// Shared SpriteBatch from Game.Services. Every Begin in this class uses Immediate sort
        /// mode, so an effect pass applied after Begin affects the Draw calls that follow it.
        /// </summary>
        SpriteBatch SBatch;

        /// <summary>
        /// Cached composite of the whole image area, sized to ImageBgRectf. UpdateLayout redraws it
        /// and Draw only blits it, so it must be recreated whenever ImageBgRectf changes size, as
        /// ReSize does.
        /// </summary>
        RenderTarget2D RT2dControl;

        /// <summary>
        /// Source image scaled to PaintSize and blurred once by UpdateEffect; UpdateLayout and
        /// SaveResult draw it tinted with SelectedColor at OpacityValue alpha.
        /// </summary>
        RenderTarget2D RT2dBlurImage;
        /// <summary>
        /// PaintSize-sized target holding the painted strokes with the selected mask shape drawn
        /// over them, rebuilt by UpdateMask and passed to EffMask as inputTexture.
        /// </summary>
        RenderTarget2D Rt2dMask;

        /// <summary>
        /// SaveResult renders the final composite back into this texture, which only works when the
        /// object passed in is really a RenderTarget2D.
        /// </summary>
        Texture2D Text2DSource;
        /// <summary>
        /// Optional mask from the second constructor; it becomes the first layer, and a clone of it
        /// becomes item 0 of ListViewMask, shifting every path index by one.
        /// </summary>
        Texture2D MaskTexture;

        /// <summary>
        /// Single-pixel texture handed to the fade shader as TextureTransform.
        /// </summary>
        Texture2D Text2DFade;
        /// <summary>
        /// Opaque white 1×1 texture, stretched for solid fills and as the quad the outline shaders
        /// draw on.
        /// </summary>
        Texture2D Text2DPoint;

        Effect EffMask;

        UIPaintView PaintView;

        UIButtonView BtnBeforeAfter;

        UISwitchView SwitchFuncButtons;

        UISliderView SliderHardness;
        UISliderView SliderBrushSize;
        UISliderView SliderBrushAlpha;

        UISliderView SliderOpacity;
        UISliderView SliderHue;

        UIListView_TextureList ListViewMask;

        Text2d Text2DLTArrow;
        Text2d Text2DRTArrow;
        Text2d Text2DLBArrow;
        Text2d Text2DRBArrow;

        Text2d text2d_Mouse;

        Effect EffFade;

        Effect EffCircleOutline;
        Effect EffRectangleOutLine;

        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }

        /// <summary>
        /// Groups the modes in which a single finger pans the image or moves the layer rather than
        /// painting.
        /// </summary>
        bool IsPaintModeMove { get { return PaintMode == PaintModes.Null || PaintMode == PaintModes.MoveLayer; } }
        /// <summary>
        /// The three modes in which single-finger touches are sent to PaintView as strokes.
        /// </summary>
        bool IsPaintModePaint { get { return PaintMode == PaintModes.Paint || PaintMode == PaintModes.PaintMore || PaintMode == PaintModes.Eraser; } }

        public bool IsDisposing { get; private set; }

        #region M O V E  V A R I A B L E S

        SpriteFont Font;

        Vector2 Rectf_Location;
        Vector2 ItemsRectf_Location;

        Vector2 OriginSource;

        string StringLczBrushSize, StringLczHardness, StringLczAlpha;

        string DrawValues;

        Vector2 FullTextSize;
        float TextScale;
        Vector2 TextSize;
        Vector2 TextSizeOrigin;

        /// <summary>
        /// GetBrushSize divides by these ratios, so the "Max" ratio of 10 yields the larger brush
        /// and 200 the smaller one; LoadComponents turns their quotient into the brush-size
        /// slider's lower bound.
        /// </summary>
        float MaxBrushSizeRatio = 10f;
        float MinBrushSizeRatio = 200f;

        /// <summary>
        /// Starts as a 0..1 fraction and is remapped in LoadComponents into the slider range
        /// [minSize, 1].
        /// </summary>
        float BrushSizeValue = .45f;
        /// <summary>
        /// Brush opacity on the 1..100 settings slider; Draw also adds it to 155 for the brush
        /// preview alpha.
        /// </summary>
        int BrushAlphaValue = 15;
        /// <summary>
        /// Alpha byte (0..255) of the tinted blurred copy drawn in UpdateLayout and SaveResult.
        /// </summary>
        float OpacityValue = 200;
        /// <summary>
        /// Hue in degrees (0..360) from which SelectedColor is derived.
        /// </summary>
        float HueValue = 180;
        /// <summary>
        /// Upper limit for PaintSize's longest side; CalcPaintSize lowers this field to the
        /// source's longest side when the source is smaller in both dimensions.
        /// </summary>
        float PaintViewMaxSize = PlatformSpec.PaintViewMaxSize;

        /// <summary>
        /// Duralation is the length of the open animations. Fade holds the fade shader's progress:
        /// FAnimationForFade drives it from 1 to 0 on open and from 0 to 1 on close, and its end
        /// value tells the finish handler which of the two ran.
        /// </summary>
        float Duralation = 1f, Fade = 1f;

        bool IsDontTouch_;
        /// <summary>
        /// When true, Update stops before all touch handling, including the settings auto-close
        /// check.
        /// </summary>
        public bool IsDontTouch
        {
            get
            {
                return IsDontTouch_;
            }
            // Setting true also drops IsTouchCaptured, so a gesture in progress is abandoned
            // instead of being resumed when touch is allowed again.
            set
            {
                IsDontTouch_ = value;
                if (IsDontTouch_)
                {
                    IsTouchCaptured = false;
                }
            }
        }
        /// <summary>
        /// True from the first frame of a touch that began inside ImageBgRectf until it is released
        /// or all fingers lift; while true, the touch keeps being processed even after it leaves
        /// ImageBgRectf.
        /// </summary>
        public bool IsTouchCaptured { get; private set; }

        /// <summary>
        /// Copy of the snapshot published in LoaddedEffects; TouchLoc is its first touch and
        /// PrevLoc that touch's previous state.
        /// </summary>
        TouchCollection TCollection;
        TouchLocation TouchLoc;
        TouchLocation PrevLoc;

        /// <summary>
        /// Decided once per layer drag by CheckDragMode; StartScale and StartPos record the layer
        /// at drag start for FrameScaleRotate.
        /// </summary>
        DragModes DragMode = DragModes.Null;
        Vector2 StartScale = Vector2.Zero;
        Vector2 StartPos = Vector2.Zero;

        /// <summary>
        /// Resolution of the paint view, Rt2dMask and RT2dBlurImage; keeps the source aspect ratio
        /// with the longest side equal to PaintViewMaxSize.
        /// </summary>
        Sizef PaintSize;

        /// <summary>
        /// Holds unscaled units until the end of LoadComponents multiplies it by
        /// PlatformSpec.Scale; from then on it is in screen pixels.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        /// <summary>
        /// Rectf shrunk by Padding on every side; scaled at the same point as Rectf.
        /// </summary>
        public Rectanglef ItemsRectf { get; private set; }

        public Margin Padding;

        /// <summary>
        /// Scales that make the source exactly as wide, or exactly as tall, as ImageBgRectf;
        /// CheckDrawableArea compares SpriteScale with them to choose between centring and
        /// edge-clamping.
        /// </summary>
        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        /// <summary>
        /// Size of the source at MinScale, i.e. when fitted into ImageBgRectf; layer sizes and
        /// limits are derived from it.
        /// </summary>
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }

        /// <summary>
        /// Factor applied by the most recent pinch step; 1 when the step was clamped.
        /// </summary>
        public float ScaleFactor { get; private set; }
        /// <summary>
        /// Current zoom from source pixels to screen pixels, kept between MinScale and MinScale *
        /// MaxScale by the pinch code.
        /// </summary>
        public float SpriteScale { get; private set; }

        /// <summary>
        /// Deferred-render flags raised from Update and event handlers; Draw clears each one and
        /// runs UpdateMask or UpdateLayout once, however many times it was raised during the frame.
        /// </summary>
        public bool IsUpdateMaskInDraw { get; private set; }
        public bool IsUpdateLayoutInDraw { get; private set; }

        /// <summary>
        /// Mask files found in Content/Textures/Mask/Flatten; path i is paired with thumbnail cell
        /// i, one further along when MaskTexture is present.
        /// </summary>
        string[] MaskPaths;

        /// <summary>
        /// Starts at 0 and feeds both PaintView.Hardness and the 0..1 hardness slider.
        /// </summary>
        float HardnessValue;

        /// <summary>
        /// Stays at its default of 0 in this class, so every control animation starts without
        /// delay.
        /// </summary>
        float Delay;

        /// <summary>
        /// Chooses which outline shader DrawText2d puts around the selected layer.
        /// </summary>
        public FrameTypes FrameType = FrameTypes.Circle;

        /// <summary>
        /// Degrees to radians; 90 gives about 1.5708.
        /// </summary>
        public float ConvertToRadian(float degree)
        {
            return degree * (float)(Math.PI / 180);
        }

        #endregion M O V E  V A R I A B L E S

        #region P A I N T  V A R I A B L E S

        /// <summary>
        /// Fully saturated, full-value colour at HueValue; fills the area behind the image and
        /// tints the blurred copy.
        /// </summary>
        Color SelectedColor;

        /// <summary>
        /// Top-left of the scaled source inside RT2dControl, not on screen; layer and arrow
        /// positions are stored relative to it.
        /// </summary>
        Vector2 SpritePos;

        /// <summary>
        /// Brush texture size times PaintView.BrushSize, in paint-view pixels; recomputed by
        /// CreateBrushCursor when PaintView reports a size change.
        /// </summary>
        Sizef BrushCursorSize;
        Sizef BrushCursorSizeOrigin;

        /// <summary>
        /// Last index chosen on SwitchFuncButtons; 4 means the settings sliders are open.
        /// </summary>
        int SwitchButtonIndex = 0;

        public bool IsShowBrushCursor = true;

        /// <summary>
        /// Area above the control rows where the image is shown: top-left at ItemsRectf's corner,
        /// Rectf's width, and height down to one margin above the switch row.
        /// </summary>
        Rectanglef ImageBgRectf;

        Sizef PaintViewSize;

        /// <summary>
        /// Source pixels per paint-view pixel; for a 4000-wide source with a 2000-wide PaintSize it
        /// is 2, and it is 1 when the source fits within PaintViewMaxSize.
        /// </summary>
        float PaintViewScale;
        /// <summary>
        /// Per-axis factor passed to PaintView with every stroke point.
        /// </summary>
        Vector2 PaintViewRectScale;

        /// <summary>
        /// Top of the switch row in unscaled units; every comparison with screen coordinates
        /// multiplies it by PlatformSpec.Scale first.
        /// </summary>
        float ComponentsStartY;

        /// <summary>
        /// Index of the last touch snapshot processed; Update handles touches only when
        /// LoaddedEffects.TCollectionIndex differs, so each snapshot is processed once even if
        /// Update runs more often.
        /// </summary>
        int TCollectionIndex = -1;

        bool IsDrawValues;
        /// <summary>
        /// True while one of the three settings sliders is held; Draw then shows the brush preview,
        /// with the value text panel when IsShowBrushSizeValue is set.
        /// </summary>
        bool IsShowBrushSize;
        bool IsShowBrushSizeValue = true;

        BlendingModes BlendingMode;
        /// <summary>
        /// Current tool, set by SwitchFuncButtons_ItemSelected; Update and HandleInput branch on
        /// it.
        /// </summary>
        PaintModes PaintMode;

        #endregion P A I N T  V A R I A B L E S

        #region F R A M E  S C A L E  R O T A T E _P A I N T  V A R I A B L E S

        /// <summary>
        /// ScaleFrameColor as 0..1 RGB for the outline shaders; computed once in LoadContent, so
        /// ScaleFrameColor must be set before the component loads.
        /// </summary>
        Vector3 ScaleFrameColorV3;

        /// <summary>
        /// Captured in DragStarted: the touch angle minus the layer's rotation, the touch distance
        /// from the layer centre, and the texture's width-to-diagonal ratio.
        /// </summary>
        float StartAngle;
        float StartDistance;
        float StartDiagonal;

        /// <summary>
        /// On-screen height/width of the layer at drag start; FrameScaleRotate multiplies the new
        /// width by it so the layer keeps its aspect ratio. hAspectRatio is the inverse.
        /// </summary>
        float wAspectRatio;
        float hAspectRatio;

        /// <summary>
        /// Set once more than one finger is seen and cleared only when all fingers lift, so the end
        /// of a pinch does not turn into a paint stroke or layer drag.
        /// </summary>
        bool IsMultiTouchStarted = false;

        #endregion F R A M E  S C A L E  R O T A T E _P A I N T  V A R I A B L E S

        #region C O M P O N E N T  A N I M A T I O N  V A R I A B L E S

        /// <summary>
        /// Interpolates X, Y, width and height (unscaled units) for ReSize with animated set;
        /// Update applies one step per frame.
        /// </summary>
        Vector4Animation V4AnimationForResize;

        FloatAnimation FAnimationForFade;

        public bool IsDemoFinished = false;
        public bool IsDemo = false;

        /// <summary>
        /// Transform passed to SpriteBatch.Begin in Draw while IsComponentAnimation is set.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation = false;

        /// <summary>
        /// Read in LoadContent, so it must be set before the component loads.
        /// IsDisposeSourceAfterUnload makes Unload dispose Text2DSource; otherwise the caller keeps
        /// ownership of it.
        /// </summary>
        public bool IsInitWithFadeAnimation = false;
        public bool IsDisposeSourceAfterUnload = false;

        /// <summary>
        /// Clear colour of RT2dControl, visible around the image.
        /// </summary>
        public Color ControlBgColor;
        public Color BgColor;

        /// <summary>
        /// Black when strokes use BrushModes.Remove, white for BrushModes.Add; ScaleArrowColor
        /// tints the corner arrows.
        /// </summary>
        public Color BrushColor;
        public Color ScaleArrowColor;

        public Color ScaleFrameColor;

        /// <summary>
        /// MinScale is overwritten by UpdateImageScale with the fit scale; MaxScale acts as a
        /// multiplier, so with MinScale 0.5 and MaxScale 4 a pinch can zoom up to 2.
        /// </summary>
        public float MinScale;
        public float MaxScale;

        /// <summary>
        /// Extra pixels added to the layer's width and height for its outline and for placing the
        /// corner arrows.
        /// </summary>
        public float FrameDistance;

        public float FadeAnimDuralation;

        /// <summary>
        /// Current mask layer; its Position is relative to SpritePos, in RT2dControl pixels.
        /// </summary>
        Text2d SelectedText2d;

        Vector2 LastMin;
        Sizef WindowSize;
        Vector2 ScreenCenter;

        /// <summary>
        /// Last list selection seen by Update, which detects changes by comparing rather than by an
        /// event; LastSelectedIndex is the tool to return to when settings are closed by touching
        /// the image.
        /// </summary>
        int ListViewSelectedIndex = -1;
        int LastSelectedIndex = 0;

        /// <summary>
        /// Created fresh by SetMatrixAnimation and null before its first call, hence the null
        /// checks in Unload; IsHide and IsDispose say what happens when they finish.
        /// </summary>
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;
        bool IsHide = false;
        bool IsDispose = false;

        #endregion C O M P O N E N T  A N I M A T I O N  V A R I A B L E S

        /// <summary>
        /// rect is in unscaled units; nothing is created until LoadContent runs.
        /// </summary>
        public MaskComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
        }
        /// <summary>
        /// Also supplies an initial mask, used as the first layer and as list item 0.
        /// </summary>
        public MaskComp(Game game, Rectanglef rect, ref Texture2D text2DSource, ref Texture2D text2DMask) : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
            MaskTexture = text2DMask;
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        /// <summary>
        /// Order matters: CalcPaintSize before LoadComponents (brush limits use PaintSize),
        /// LoadComponents before ImageBgRectf (needs ComponentsStartY and the scaled Rectf),
        /// UpdateImageScale before LoadMaskTexture (needs the fit sizes and SpritePos), and
        /// LoadMaskTexture before UpdateEffect (it creates RT2dBlurImage).
        /// </summary>
        protected override void LoadContent()
        {
            // The SpriteBatch must already be registered; a missing service leaves SBatch null.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            Font = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);

            StringLczBrushSize = Strings.GetString("Brush Size");
            StringLczHardness = Strings.GetString("Hardness");
            StringLczAlpha = Strings.GetString("Opacity");

            // -1 as an int sets all four bytes to 255, giving an opaque white pixel.
            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DPoint.SetData(new int[] { -1 });

            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DFade.SetData(new int[] { 00 });

            EffMask = LoaddedEffects.Mask;

            // Centre of the source in its own pixels.
            OriginSource = new Vector2(Text2DSource.Width / 2f, Text2DSource.Height / 2f);

            CalcPaintSize();

            LoadComponents();

            // Rectf is already scaled here but ComponentsStartY is not; with ComponentsStartY 500,
            // margin 10, Scale 2 and Rectf.Y 40 the height is (490 × 2) − 40 = 940.
            ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y,
                Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);
            // DiscardContents is acceptable because UpdateLayout clears and fully redraws this
            // target every time it sets it.
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);

            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1.0f);

            ScaleFrameColorV3 = new Vector3(ScaleFrameColor.R / 255f, ScaleFrameColor.G / 255f, ScaleFrameColor.B / 255f);

            EffCircleOutline = LoaddedEffects.CircleOutline;
            EffCircleOutline.Parameters["Thickness"].SetValue(0.04f);
            EffCircleOutline.Parameters["Zoom"].SetValue(1.0f);
            EffCircleOutline.Parameters["Alpha"].SetValue(1f);
            EffCircleOutline.Parameters["Color"].SetValue(ScaleFrameColorV3);

            EffRectangleOutLine = LoaddedEffects.RectangleOutLine;
            EffRectangleOutLine.Parameters["feather"].SetValue(0.003f);
            EffRectangleOutLine.Parameters["Color"].SetValue(ScaleFrameColorV3);

            // Locations cached for Draw and refreshed by ReSize.
            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);
            var localWins = WindowSize;

            // Centre of the image area in screen pixels; the brush preview and its value text are
            // centred on it.
            ScreenCenter = new Vector2(ImageBgRectf.Width / 2 + ImageBgRectf.X, ImageBgRectf.Height / 2 + ImageBgRectf.Y);
            int w = (int)PlatformSpec.RealResolution.Width;
            LastMin = new Vector2((localWins.Width - Text2DSource.Width * SpriteScale) / 2,
                (localWins.Height - Text2DSource.Height * SpriteScale) / 2);

            // Fits the source into ImageBgRectf and centres it, also setting SpriteScale to
            // MinScale.
            UpdateImageScale(new Sizef((float)Text2DSource.Width, (float)Text2DSource.Height), ImageBgRectf);
            float FrameArrowScale = PlatformSpec.ScaleFrameSize;
            // The four arrows share one texture; UpdateArrowPosition overwrites their positions,
            // origins and rotations on each layout.
            Text2DLTArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", FrameArrowScale, ScreenCenter, 0, 1, 1);
            Text2DRTArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", FrameArrowScale, ScreenCenter, 0, 1, 1);
            Text2DLBArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", FrameArrowScale, ScreenCenter, 0, 1, 1);
            Text2DRBArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", FrameArrowScale, ScreenCenter, 0, 1, 1);
            // A 1×1 probe moved to the touch point so CheckDragMode can hit-test the layer and
            // arrows per pixel.
            text2d_Mouse = XnaHelper.CreateText2d("Content/ComponentIcons/1x1.png", FrameArrowScale, new Vector2(0, 0), 0, 1, 1);

            FAnimationForFade = new FloatAnimation();
            // The same handler runs after opening and closing; it tells them apart by Fade.
            FAnimationForFade.Finished += FAnimationForFade_Finished;
            V4AnimationForResize = new Vector4Animation();

            UpdateSelectedColor();

            // Passing null picks MaskPaths[0] as the first layer.
            LoadMaskTexture(MaskTexture);
            // Blurs the source once; opacity and hue changes later only retint this result.
            UpdateEffect();

            // The handler is attached before SetSelectedIndex(1) so the initial selection can
            // reach it.
            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;
            SwitchFuncButtons.SetSelectedIndex(1);

            if (MaskTexture != null)
            {
                // Seeds the last-seen index with the list's own selection so Update does not treat
                // it as a user change and replace the supplied layer.
                ListViewSelectedIndex = ListViewMask.SelectedIndex;
            }

            if (IsInitWithFadeAnimation)
            {
                FadeOpenAnimation();
            }

            base.LoadContent();
        }
        void UpdateSelectedColor()
        {
            // Saturation and value fixed at 1, so only the hue slider affects the colour.
            SelectedColor = Extensions.ColorFromHSV(HueValue, 1, 1);
        }

        /// <summary>
        /// PaintSize keeps the source aspect, so PaintSize.Width / wih equals the source width and
        /// PaintSize.Height / wih the source height; the result is the source's mean side divided
        /// by ratio. For 1000×600, ratio 10 gives 80 and ratio 200 gives 4.
        /// </summary>
        public float GetBrushSize(float ratio)
        {
            float wih = PaintSize.Width / Text2DSource.Width;
            return ((PaintSize.Width / (wih)) + PaintSize.Height / (wih)) / 2 / ratio;
        }

        #region L O A D  C O N T E N T

        /// <summary>
        /// Creates the first mask layer, the hidden PaintView that records strokes, and the
        /// PaintSize render targets, then flags the mask for rebuilding.
        /// </summary>
        void LoadMaskTexture(Texture2D maskTexture = null)
        {
            // The new layer's longest side is half the shorter side of the fitted image.
            float ww = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 2f;
            // Centre of the image area expressed relative to SpritePos: area 1000×800 with
            // SpritePos (0,150) gives (500,250), the centre of the fitted image.
            Vector2 corr = new Vector2(Rectf.Width / 2, (ComponentsStartY * PlatformSpec.Scale - Rectf.Y) / 2) - SpritePos;
            if (maskTexture == null)
            {
                // The last two arguments are the same minimum and maximum size rule used in both
                // branches and in UpdateSelectedTexture.
                SelectedText2d = XnaHelper.CreateText2d(MaskPaths[0],
                    ww,
                    corr,
                    0f, Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20f, Math.Max(FullScreenScaledWidth, FullScreenScaledHeight) * 2f);
            }
            else
            {
                SelectedText2d = XnaHelper.CreateText2d(maskTexture,
                    ww,
                    corr,
                    0f, Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20f, Math.Max(FullScreenScaledWidth, FullScreenScaledHeight) * 2f);
            }
            float _width = Text2DSource.Width;
            float _height = Text2DSource.Height;
            PaintViewScale = (float)_width / PaintSize.Width;
            // Small fixed rectangle for PaintView whose height keeps the source aspect; the view
            // is made invisible below and only its paint texture is read.
            Rectanglef localRectf = new Rectanglef(250f, 3f, 150f, 150 * (_height / _width));
            // For a 4000-wide source and Scale 2 the X factor is 150 × 2 / 4000 = 0.075.
            PaintViewRectScale = new Vector2(localRectf.Width * PlatformSpec.Scale / _width, localRectf.Height * PlatformSpec.Scale / _height);

            PaintView = new UIPaintView(Game, localRectf, PaintSize)
            {
                BrushScale = 1,
                IsManuallyUpdate = true,
                IsInitWithFadeAnimation = false,
                Text2DPaint = null,
                BgColor = Color.Black,
                ControlBgColor = Color.Black,
                MinScale = 1,
                MaxScale = PlatformSpec.MaxScale,
                Hardness = HardnessValue,
                BrushSize = BrushSizeValue,
                MaxBrushSizeRatio = MaxBrushSizeRatio,
                FadeAnimDuralation = 1f,
            };

            // Added to Game.Components and initialized here, since it is created after LoadContent
            // has started.
            PaintView.DrawOrder = 100;
            Game.Components.Add(PaintView);
            PaintView.Initialize();

            PaintView.IsVisible = false;

            // Starts with a black Remove brush, the same setting as switch index 2.
            BrushColor = Color.Black;
            PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Remove);

            // Mask and blur targets share PaintSize, so their pixels line up one to one in
            // UpdateLayout.
            Rt2dMask = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)PaintSize.Width, (int)PaintSize.Height, RenderTargetUsage.DiscardContents);
            RT2dBlurImage = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)PaintSize.Width, (int)PaintSize.Height, RenderTargetUsage.DiscardContents);

            // The first Draw builds the mask from the new layer and the empty strokes.
            IsUpdateMaskInDraw = true;

            // The before/after button, created hidden in LoadComponents, is shown once a layer
            // exists.
            BtnBeforeAfter.Visible = true;
            BtnBeforeAfter.Enabled = true;
        }

        /// <summary>
        /// Chooses PaintSize from the source aspect. A 400×800 source under the limit lowers
        /// PaintViewMaxSize to 800, wih is 2, and PaintSize becomes 400×800; larger sources are
        /// scaled down so the longest side equals the limit.
        /// </summary>
        void CalcPaintSize()
        {
            float _width = Text2DSource.Width;
            float _height = Text2DSource.Height;

            float wih = 0f;

            // This rewrites the field, so later reads of PaintViewMaxSize see the lowered value.
            if ((_width < PaintViewMaxSize) && (_height < PaintViewMaxSize)) { PaintViewMaxSize = Math.Max(_width, _height); }

            if (_height > _width)
            {
                wih = _height / _width;
                PaintSize = new Sizef(PaintViewMaxSize / wih, PaintViewMaxSize);
            }
            else
            {
                wih = _width / _height;
                PaintSize = new Sizef(PaintViewMaxSize, PaintViewMaxSize / wih);
            }
        }

        /// <summary>
        /// Builds every child control in unscaled units: the switch row at ComponentsStartY with
        /// opacity slider, hue slider and mask list below it, and the settings sliders stacked
        /// upward above it. Rectf and ItemsRectf are scaled only at the end.
        /// </summary>
        void LoadComponents()
        {
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            float ButtonSize = PlatformSpec.PanelHeight;
            float sliderHeight = PlatformSpec.SliderHeight;
            float ItemsMargin = PlatformSpec.ItemsMargin;
            float CornerRadius = PlatformSpec.ItemsCornerRadius;

            // Reserves four margins, the switch, two sliders and the list row; bottom 1000, margin
            // 10, button 60, slider 40 gives 1000 − (40 + 60 + 40 + 40 + 45) = 775.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (ItemsMargin * 4 + ButtonSize + sliderHeight + sliderHeight + ButtonSize * 1.5f / 2);

            // The X is pulled left of ItemsRectf by ButtonSize / 2 × CornerRadius.
            Rectanglef cancelRectf = new Rectanglef(ItemsRectf.X + -ButtonSize / 2 * CornerRadius, ComponentsStartY, ButtonSize, ButtonSize);
            CancelButton = new UIButtonView(Game, cancelRectf, SwitchModes.Icon, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.ScaledIcon)
            {
                IsBackButton = true,
                CornerRadius = CornerRadius,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = .15f,
                IconCenterIsCornerRadius = true,

                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            CancelButton.Initialize();
            // Cancel starts hidden and disabled; ComponentOpenAnimation animates it in.
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            CancelButton.DrawOrder = 101;
            Game.Components.Add(CancelButton);

            // The handler detaches itself on the first click.
            CancelButton.Clicked += CancelButton_Clicked;

            Rectanglef okRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - ButtonSize, ComponentsStartY, ButtonSize, ButtonSize);
            OkButton = new UIButtonView(Game, okRectf, SwitchModes.Icon, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.ScaledIcon)
            {
                CornerRadius = CornerRadius,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = .25f,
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


            string move = Strings.GetString("Move");
            // The order of these texts and icons fixes the indices 0..4 that
            // SwitchFuncButtons_ItemSelected switches on.
            List<string> texts = new List<string> { move, move + " " + Strings.GetString("Mask"), Strings.GetString("Apply"), Strings.GetString("Wipe"), Strings.GetString("Settings") };
            List<string> icons = new List<string>
            {
             "Content/ComponentIcons/MultiTouch.png",
             "Content/ComponentIcons/MultiTouch.png",
             "Content/ComponentIcons/Apply.png",
             "Content/ComponentIcons/Wipe.png",
             "Content/ComponentIcons/CompSettings.png",
            };
            // One ButtonSize per item, centred; the sliders reuse this width.
            float sw = texts.Count * ButtonSize;
            Rectanglef switchRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sw / 2, ComponentsStartY, sw, ButtonSize);
            int index = 0;
            SwitchFuncButtons = new UISwitchView(Game, switchRectf,
            texts, icons, index)
            {
                BorderThickness = 1 * PlatformSpec.Scale,
                CornerRadius = .7f,
                ThumbScale = .97f,
                TextScaleHeightRatio = .18f,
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

            float sliderWidth = sw;
            // The opacity slider sits one margin below the switch row and the hue slider one
            // further row down.
            float sliderPos_Y = ComponentsStartY + ButtonSize + ItemsMargin;
            Rectanglef sliderOpacity_Rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2, sliderPos_Y,
                sliderWidth, sliderHeight);
            // The 0..255 range matches the alpha byte it feeds.
            SliderOpacity = new UISliderView(Game, sliderOpacity_Rectf, 0, 255, OpacityValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Opacity"),
                CornerRadius = 1f,
                ThumbScaleB = .95f,
                MaxDuralation = .2f,
                BorderThickness = 1 * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,

                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderOpacity.Initialize();
            SliderOpacity.DrawOrder = 104;
            Game.Components.Add(SliderOpacity);

            SliderOpacity.TouchCaptureStarted += SliderOpacity_TouchCaptureStarted;
            SliderOpacity.TouchCaptureFinished += SliderOpacity_TouchCaptureFinished;

            sliderPos_Y += sliderHeight + ItemsMargin;

            Rectanglef sliderHue_Rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2, sliderPos_Y,
                sliderWidth, sliderHeight);
            SliderHue = new UISliderView(Game, sliderHue_Rectf, 0, 360, HueValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("HueSlider"),
                CornerRadius = 1f,
                ThumbScaleB = .95f,
                MaxDuralation = .2f,
                BorderThickness = 1 * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = true,

                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderHue.Initialize();
            SliderHue.DrawOrder = 105;
            Game.Components.Add(SliderHue);

            SliderHue.TouchCaptureStarted += SliderHue_TouchCaptureStarted;
            SliderHue.TouchCaptureFinished += SliderHue_TouchCaptureFinished;

            sliderPos_Y += sliderHeight + ItemsMargin;

            float ListViewMaskWidth = ItemsRectf.Width;
            // List items are 0.75 × ButtonSize square, the same height reserved in
            // ComponentsStartY.
            float itemW = ButtonSize * 1.5f / 2;
            float itemH = ButtonSize * 1.5f / 2;

            Rectanglef ListViewMaskRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - ListViewMaskWidth / 2, sliderPos_Y,
                ListViewMaskWidth, itemH);

            // Cell ti of the thumbnail sheet, counted row by row, pairs by position with
            // MaskPaths[ti], so the sheet layout must follow the file order.
            MaskPaths = PlatformSpec.GetFiles("Content/Textures/Mask/Flatten");
            List<Texture2D> textures = new List<Texture2D>();
            int countX = 8;
            int countY = 6;
            int countMax = MaskPaths.Length;
            Texture2D maskImage = null;
            XnaHelper.LoadTexture(out maskImage, "Content/Textures/Mask/thumb.png");
            // The sheet is an 8×6 grid; an 800×600 sheet gives 100×100 cells.
            int ww = maskImage.Width / (countX);
            int hh = maskImage.Height / (countY);

            if (MaskTexture != null)
            {
                float wh = (float)MaskTexture.Width / (float)MaskTexture.Height;
                Texture2D fm = null;
                // The list gets its own clone of the supplied mask as item 0, ahead of all
                // thumbnails.
                XnaHelper.FastClone(MaskTexture, ref fm, true);
                textures.Add(fm);
            }

            int ti = 0;
            for (int j = 0; j < countY; j++)
            {
                for (int k = 0; k < countX; k++)
                {
                    // The break leaves only the inner loop, but every later row breaks at once, so
                    // at most 48 cells are cut and never more than there are paths.
                    if (ti == countMax)
                    {
                        break;
                    }
                    // The sheet is drawn shifted by (−k × ww, −j × hh) so cell (k, j) lands at the
                    // origin and the cell-sized target clips the rest; cell (2,1) of a 100×100
                    // grid is drawn at (−200,−100).
                    RenderTarget2D RT2dMask = XnaHelper.CreateRenderTarget(GraphicsDevice,
                         ww, hh, RenderTargetUsage.DiscardContents);
                    GraphicsDevice.SetRenderTarget(RT2dMask);
                    GraphicsDevice.Clear(Color.Transparent);
                    SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                    SBatch.Draw(maskImage,
                         new Vector2(-k * (ww), -j * (hh)),
                        Color.White);
                    SBatch.End();
                    textures.Add(RT2dMask);
                    ti++;
                }
            }
            // Restores the back buffer; the sheet is disposed because every cell now lives in its
            // own target.
            GraphicsDevice.SetRenderTarget(null);
            maskImage.Dispose();
            maskImage = null;
            // Empty labels, so items show only their thumbnails.
            string[] masksTN = new string[MaskPaths.Length];
            for (int i = 0; i < masksTN.Length; i++)
            {
                masksTN[i] = "";
            }
            ListViewMask = new UIListView_TextureList(Game, ListViewMaskRectf, masksTN, textures)
            {
                FullText = "Light Leaks 999999",
                AnimationBlurEffect = PlatformSpec.AnimationBlurEffect,
                IsUnselectItemIsPointOutSide = false,

                TextCenter = 1,
                IconCenter = 2,
                IconScale = 1,
                BorderThickness = 0 * PlatformSpec.Scale,
                ItemsCornerRadius = 0,
                MaxDuralation = .5f,
                ItemLeftMargin = ItemsMargin * (1.25f * PlatformSpec.Scale),
                ItemSize = new Sizef(itemW * PlatformSpec.Scale, itemH * PlatformSpec.Scale),

                ItemBorderMode = ItemBorderModes.Item,
                SliderSelectMode = SliderSelectModes.Manual,
                SliderTransformMode = SliderTransformModes.Zero,

                ItemBgColor = Color.Transparent,
                ItemSelectedBgColor = PlatformSpec.UIThumbColor,
                ControlBgColor = PlatformSpec.UIItemsBgColor,
                TextColor = Color.Transparent,
                DrawOrder = 105
            };
            ListViewMask.Initialize();
            Game.Components.Add(ListViewMask);

            float MiddleItemSliderY = PlatformSpec.ItemsMargin;

            // The settings sliders stack upward from one margin above the switch row: brush
            // opacity nearest, hardness above it, brush size on top.
            Rectanglef sliderBrushAlpha_Rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2, ComponentsStartY - sliderHeight - MiddleItemSliderY,
                sliderWidth, sliderHeight);
            SliderBrushAlpha = new UISliderView(Game, sliderBrushAlpha_Rectf, 1, 100, BrushAlphaValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Opacity"),
                CornerRadius = 1f,
                ThumbScaleB = .95f,
                MaxDuralation = .2f,
                BorderThickness = 1 * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,

                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderBrushAlpha.Initialize();
            SliderBrushAlpha.DrawOrder = 106;
            Game.Components.Add(SliderBrushAlpha);

            SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;

            MiddleItemSliderY += PlatformSpec.ItemsMargin + sliderHeight;

            Rectanglef sliderHardness_Rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2, ComponentsStartY - sliderHeight - MiddleItemSliderY,
                sliderWidth, sliderHeight);
            SliderHardness = new UISliderView(Game, sliderHardness_Rectf, 0f, 1, HardnessValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Hardness"),
                CornerRadius = 1f,
                ThumbScaleB = .95f,
                MaxDuralation = .2f,
                BorderThickness = 1 * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,

                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderHardness.Initialize();
            SliderHardness.DrawOrder = 107;
            Game.Components.Add(SliderHardness);

            SliderHardness.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderHardness.TouchCaptureFinished += Slider_TouchCaptureFinished;

            MiddleItemSliderY += PlatformSpec.ItemsMargin + sliderHeight;

            float maxSize = GetBrushSize(MaxBrushSizeRatio);
            // The slider's lower bound is the small brush as a fraction of the large one; with the
            // 80 and 4 from 1000×600, minSize is 0.05.
            float minSize = GetBrushSize(MinBrushSizeRatio) / maxSize;

            // Maps the 0..1 default into [minSize, 1]: 0.05 + 0.95 × 0.45 = 0.4775.
            BrushSizeValue = minSize + (1 - minSize) * BrushSizeValue;

            Rectanglef sliderBrushSize_Rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2, ComponentsStartY - sliderHeight - MiddleItemSliderY,
                sliderWidth, sliderHeight);
            SliderBrushSize = new UISliderView(Game, sliderBrushSize_Rectf, minSize, 1, BrushSizeValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Brush Size"),
                CornerRadius = 1f,
                ThumbScaleB = .95f,
                MaxDuralation = .2f,
                BorderThickness = 1 * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,

                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderBrushSize.Initialize();
            SliderBrushSize.DrawOrder = 108;
            Game.Components.Add(SliderBrushSize);

            SliderBrushSize.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushSize.TouchCaptureFinished += Slider_TouchCaptureFinished;

            MiddleItemSliderY += PlatformSpec.ItemsMargin + ButtonSize;

            // Top-right corner of Rectf inset by one margin, still in unscaled units.
            Rectanglef BtnBeforeAfterRect = new Rectanglef(Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin),
                Rectf.Y + PlatformSpec.ItemsMargin, PlatformSpec.BeforeAfterButtonSize, PlatformSpec.BeforeAfterButtonSize);
            BtnBeforeAfter = new UIButtonView(Game, BtnBeforeAfterRect, SwitchModes.Icon, "Content/ComponentIcons/BeforeAfter.png", null, ButtonContentModes.ScaledIcon)
            {
                CornerRadius = 1f,
                BorderThickness = 1 * PlatformSpec.Scale,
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

            BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCaptureStarted;
            BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCaptureFinished;

            // Hidden until LoadMaskTexture shows it.
            BtnBeforeAfter.Enabled = false;
            BtnBeforeAfter.Visible = false;
            BtnBeforeAfter.DrawOrder = 300;

            // Everything above used unscaled coordinates; from here Rectf and ItemsRectf are
            // screen pixels, which ImageBgRectf and all touch tests rely on.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            ComponentOpenAnimation();
            // The settings sliders stay disabled until settings are opened from the switch.
            SliderBrushSize.Enabled = false;
            SliderHardness.Enabled = false;
            SliderBrushAlpha.Enabled = false;
        }

        #endregion L O A D  C O N T E N T

        #region C O M P O N E N T S _ A N I M A T I O N

        /// <summary>
        /// Each control starts offset down by screen height minus its Y, just below the bottom
        /// edge, and springs to its place while scaling from 0 to 1. The OK button is skipped in
        /// demo mode.
        /// </summary>
        void ComponentOpenAnimation()
        {
            SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, (PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y)), Vector2.Zero, Duralation, Delay);
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                    new Vector2(0, (PlatformSpec.RealResolution.Height - OkButton.Rectf.Y)), Vector2.Zero, Duralation, Delay);
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, (PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y)), Vector2.Zero, Duralation, Delay);

            SliderOpacity.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, (PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y)), Vector2.Zero, Duralation, Delay);
            SliderHue.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, (PlatformSpec.RealResolution.Height - SliderHue.Rectf.Y)), Vector2.Zero, Duralation, Delay);
            ListViewMask.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, (PlatformSpec.RealResolution.Height - ListViewMask.Rectf.Y)), Vector2.Zero, Duralation, Delay);

        }

        /// <summary>
        /// Reverses the open animation down to 0.8 scale with hide and dispose set, so each control
        /// removes itself when done; this component then fades out and unloads from the fade
        /// handler.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float dd = .4f;
            SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, .8f,
                Vector2.Zero, new Vector2(0, (PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y)), dd, Delay, true, true);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, .8f,
                    Vector2.Zero, new Vector2(0, (PlatformSpec.RealResolution.Height - OkButton.Rectf.Y)), dd, Delay, true, true);
            }
            else
            {
                // In demo mode OK was never animated in, so it is unloaded at once.
                OkButton.Unload();
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, .8f,
                Vector2.Zero, new Vector2(0, (PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y)), dd, Delay, true, true);

            SliderOpacity.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, .8f,
                Vector2.Zero, new Vector2(0, (PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y)), dd, Delay, true, true);
            SliderHue.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, .8f,
                Vector2.Zero, new Vector2(0, (PlatformSpec.RealResolution.Height - SliderHue.Rectf.Y)), dd, Delay, true, true);

            ListViewMask.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, .8f,
                Vector2.Zero, new Vector2(0, (PlatformSpec.RealResolution.Height - ListViewMask.Rectf.Y)), dd, Delay, true, true);

            // The before/after button is animated out only when a layer exists, otherwise unloaded
            // immediately.
            if (SelectedText2d != null)
            {
                BtnBeforeAfter.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, .8f,
                    Vector2.Zero, new Vector2(0, (PlatformSpec.RealResolution.Height - ListViewMask.Rectf.Y)), dd, Delay, true, true);
            }
            else
            {
                BtnBeforeAfter.Unload();
            }
            // The settings sliders are on screen only at index 4; otherwise they are unloaded
            // directly without animation.
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation(true);
            }
            else
            {
                SliderBrushSize.Unload();
                SliderHardness.Unload();
                SliderBrushAlpha.Unload();
            }

            FadeCloseAnimation();
        }

        /// <summary>
        /// Opens the three settings sliders with the same slide-up as the main controls.
        /// </summary>
        void SettingOpenAnimation()
        {
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, (PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y)), Vector2.Zero, Duralation, Delay);
            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, (PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y)), Vector2.Zero, Duralation, Delay);
            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, (PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y)), Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        /// isDispose is false when settings close because another tool was chosen, so the sliders
        /// can open again; ComponentCloseAnimation passes true.
        /// </summary>
        void SettingCloseAnimation(bool isDispose = false)
        {
            float dd = .4f;
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, .6f,
                Vector2.Zero, new Vector2(0, (PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y)), dd, Delay, true, isDispose);
            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, .6f,
                Vector2.Zero, new Vector2(0, (PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y)), dd, Delay, true, isDispose);
            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, .6f,
                Vector2.Zero, new Vector2(0, (PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y)), dd, Delay, true, isDispose);
        }

        #endregion C O M P O N E N T S _ A N I M A T I O N

        #region E V E N T S

        /// <summary>
        /// UpdateLayout skips the mask effect and frame while this button is held, so the layout is
        /// redrawn on press and on release.
        /// </summary>
        private void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }
        private void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }
        private void SliderHue_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsDrawValues = true;
        }
        private void SliderHue_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsDrawValues = false;
        }
        private void SliderOpacity_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsDrawValues = true;
        }

        private void SliderOpacity_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsDrawValues = false;
        }

        #region S L I D E R _F U N C T I O N S

        /// <summary>
        /// Shared by the three settings sliders: the brush preview shows only while one of them is
        /// held.
        /// </summary>
        void Slider_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsShowBrushSize = false;
        }

        void Slider_TouchCaptureStarted(object sender, EventArgs e)
        {
            // Text and sizes are prepared before the flag is set so the first preview frame has
            // valid values.
            PrepareDrawValues();
            IsShowBrushSize = true;
        }
        /// <summary>
        /// Builds three lines of brush size in pixels, hardness as a percentage (0.35 shows " 35")
        /// and brush opacity.
        /// </summary>
        void PrepareDrawValues()
        {
            DrawValues = (
             StringLczBrushSize
             + BrushCursorSize.Width.ToString(" 0. px")
             + "\n"
             + StringLczHardness
                + (PaintView.Hardness * 100).ToString(" 0")
            + "\n"
            + StringLczAlpha
                    + BrushAlphaValue.ToString(" 0")
            );

            float scale = 3;
            FullTextSize = Font.MeasureString(DrawValues);
            // Scales the whole block to three times the on-screen text height; if it measures 90
            // units tall at text height 20, TextScale is 60 / 90 ≈ 0.67.
            TextScale = (PlatformSpec.OnScreenTextHeight * scale) / FullTextSize.Y;
            TextSize = FullTextSize * TextScale;
            // Origin stays in unscaled font units because DrawString applies it before scaling.
            TextSizeOrigin = FullTextSize / 2f;
        }
        void SliderBrushSizeChanged()
        {
            PrepareDrawValues();

            BrushSizeValue = SliderBrushSize.Value;
            // UpdateBrush takes hardness and size together, so both current values are passed.
            PaintView.UpdateBrush(HardnessValue, BrushSizeValue);

        }

        void SliderBrushAlphaChanged()
        {
            PrepareDrawValues();

            // The float slider value is truncated; 37.8 becomes 37.
            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Null);

        }

        void SliderHardnessChanged()
        {
            PrepareDrawValues();

            HardnessValue = SliderHardness.Value;
            PaintView.UpdateBrush(HardnessValue, BrushSizeValue);

        }

        /// <summary>
        /// Opacity and hue only affect the composite, not the mask, so only the layout is redrawn.
        /// </summary>
        void SliderOpacityChanged()
        {
            OpacityValue = SliderOpacity.Value;
            IsUpdateLayoutInDraw = true;
        }
        void SliderHueChanged()
        {
            HueValue = SliderHue.Value;
            UpdateSelectedColor();
            IsUpdateLayoutInDraw = true;
        }
        #endregion S L I D E R _F U N C T I O N S
        /// <summary>
        /// Translates a list index into a layer. With MaskTexture present, item 0 is the supplied
        /// mask and item 3 maps to MaskPaths[2]; without it, item 3 is MaskPaths[3].
        /// </summary>
        void ListViewTextures_SelectedIndexChanged()
        {
            int selectedIndex = ListViewMask.SelectedIndex;

            // A cleared selection is ignored.
            if (selectedIndex == -1) { return; }
            if (MaskTexture != null)
            {
                if (selectedIndex == 0)
                {
                    // Returns before UnSelect, so the supplied mask stays selected in the list.
                    UpdateSelectedTexture(MaskTexture); IsUpdateLayoutInDraw = true; return;
                }
                else
                {
                    selectedIndex -= 1;
                }
            }

            UpdateSelectedTexture(MaskPaths[selectedIndex]);
            IsUpdateLayoutInDraw = true;

            ListViewMask.UnSelect();
        }

        /// <summary>
        /// Applies a tool from the switch: sets PaintMode and, for the stroke tools, PaintView's
        /// brush colour and mode, and remembers the tool for returning from settings.
        /// </summary>
        void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {

            SwitchButtonIndex = e.Index;

            if (e.Index != 4)
            {
                // Leaving settings animates the sliders out without disposing them.
                if (e.LastIndex == 4)
                {
                    SettingCloseAnimation();
                }
            }

            switch (e.Index)
            {
                // Index 0 pans the image; index 1 moves, scales and rotates the layer.
                case 0: PaintMode = PaintModes.Move; LastSelectedIndex = 0; break;
                case 1: PaintMode = PaintModes.MoveLayer; LastSelectedIndex = 1; break;
                // Index 2 paints black in Remove mode (PaintModes.Eraser); index 3 paints white in
                // Add mode (PaintModes.Paint).
                case 2:
                    BrushColor = Color.Black;
                    PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Remove);
                    PaintMode = PaintModes.Eraser;
                    LastSelectedIndex = 2;
                    break;
                case 3: PaintMode = PaintModes.Paint; BrushColor = Color.White; PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Add); LastSelectedIndex = 3; break;
                // LastSelectedIndex is not updated, so touching the image above the sliders
                // returns to the previous tool.
                case 4: PaintMode = PaintModes.Settings; SettingOpenAnimation(); break;
            }
            IsUpdateLayoutInDraw = true;
        }
        /// <summary>
        /// Resets the view: refits the image, recentres the layer with no rotation, selects list
        /// item 0 and the layer tool, and resets the sliders; in demo mode it also marks the demo
        /// finished.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;
            }

            UpdateImageScale(new Sizef((float)Text2DSource.Width, (float)Text2DSource.Height), ImageBgRectf);

            float ww = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 2f;
            Vector2 corr = new Vector2(Rectf.Width / 2, (ComponentsStartY * PlatformSpec.Scale - Rectf.Y) / 2) - SpritePos;

            SelectedText2d.Position = corr;
            SelectedText2d.Rotation = 0;
            // Scales the layer so its longest texture side equals ww.
            float e = ww / Math.Max(SelectedText2d.Texture2D.Width, SelectedText2d.Texture2D.Height);
            SelectedText2d.Scale = new Vector2(e, e);

            ListViewMask.SelectValue(0, .4f);
            SwitchFuncButtons.SetSelectedIndex(1);
            SliderBrushAlpha.SelectValue(200, true);
            SliderHue.SelectValue(180, true);

            IsUpdateLayoutInDraw = true;
        }
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            // Detaching first keeps repeated taps during the close animation from running the
            // close again.
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation();
            }
        }
        private void OkButton_Clicked(object sender, EventArgs e)
        {
            // The result is saved before closing, while every render target still exists.
            SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation();
            }

        }
        #endregion E V E N T S

        #region S E L E C T  M A S K

        /// <summary>
        /// Swaps the layer's texture for the mask at path, keeping its position, rotation and
        /// on-screen size.
        /// </summary>
        public void UpdateSelectedTexture(string path)
        {

            Vector2 oldP = SelectedText2d.Position;
            float oldR = SelectedText2d.Rotation;
            // On-screen longest side of the old layer; a 512-pixel texture at scale 0.5 gives 256,
            // which the new layer is sized to.
            float size = (float)Math.Max(SelectedText2d.Texture2D.Width, SelectedText2d.Texture2D.Height) * SelectedText2d.Scale.X;
            // The old layer is not unloaded while it shows the supplied MaskTexture, so that
            // texture stays available for list item 0.
            if (SelectedText2d.Texture2D != MaskTexture)
            {
                SelectedText2d.Unload();
                SelectedText2d = null;
            }
            SelectedText2d = XnaHelper.CreateText2d(path, size,
                oldP, 0, Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20f, Math.Max(FullScreenScaledWidth, FullScreenScaledHeight) * 2f);
            SelectedText2d.Rotation = oldR;
            IsUpdateMaskInDraw = true;
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Same swap for a texture object; the old layer is always unloaded here.
        /// </summary>
        public void UpdateSelectedTexture(Texture2D text2d)
        {
            Vector2 oldP = SelectedText2d.Position;
            float oldR = SelectedText2d.Rotation;
            float size = (float)Math.Max(SelectedText2d.Texture2D.Width, SelectedText2d.Texture2D.Height) * SelectedText2d.Scale.X;
            SelectedText2d.Unload();
            SelectedText2d = null;
            SelectedText2d = XnaHelper.CreateText2d(text2d, size,
                oldP, 0, Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20f, Math.Max(FullScreenScaledWidth, FullScreenScaledHeight) * 2f);
            SelectedText2d.Rotation = oldR;
            IsUpdateMaskInDraw = true;
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Applies a new unscaled rectangle at once, or animates toward it.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
        {
            if (!animated)
            {
                Rectf = rectf.Scale(PlatformSpec.Scale);
                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
                // ImageBgRectf is rebuilt from the new Rectf, and RT2dControl is recreated to
                // match its size.
                ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);
                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);
                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;
                // The old zoom is kept so ApplyZoom can rescale the layer from the old fit to the
                // new one.
                float scale = SpriteScale;
                UpdateImageScale(new Sizef((float)Text2DSource.Width, (float)Text2DSource.Height), ImageBgRectf);

                // The layer's size limits follow the new fit; the maximum here is the shorter
                // fitted side divided by 1.2.
                SelectedText2d.MinSize = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20f;
                SelectedText2d.MaxSize = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 1.2f;
                if (SpriteScale != scale)
                {
                    ApplyZoom(scale, SpriteScale);
                }
                IsUpdateLayoutInDraw = true;
            }
            else
            {
                // Starts from the current rectangle in unscaled units; Update feeds each
                // interpolated rectangle back into this method with animated false.
                Rectanglef oldrRectangleF = GetRectf();
                V4AnimationForResize.Init(new Vector4(oldrRectangleF.X, oldrRectangleF.Y, oldrRectangleF.Width, oldrRectangleF.Height),
                    new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height), Linear.EaseNone, .5f, false, false);
            }
        }

        #endregion S E L E C T  M A S K

        #region F A D E  A N I M A T I O N

        /// <summary>
        /// Shows and enables the component and runs the fade shader's progress from 1 to 0.
        /// </summary>
        public void FadeOpenAnimation()
        {
            Visible = true;
            Enabled = true;
            FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation, false, false);
        }

        /// <summary>
        /// Marks the component as disposing, which stops input handling in Update, and runs the
        /// fade from 0 to 1.
        /// </summary>
        public void FadeCloseAnimation()
        {
            Enabled = true;
            IsDisposing = true;
            FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation, false, false);
        }

        void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            // Fade ends near 0 after opening and near 1 after closing, so only a finished close
            // unloads.
            if (Fade > 0.5f)
            {
                Unload();
            }
        }

        #endregion F A D E  A N I M A T I O N

        #region C O M P O N E N T  A N I M A T I O N

        /// <summary>
        /// Undoes the PlatformSpec.Scale factor, giving Rectf in the unscaled units ReSize expects.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale,
                 Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Animates the whole component like its child controls; ignored once disposing, and
        /// isDispose both marks disposing and makes the finished animation call Unload.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo,
            Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing) { return; }
            if (isDispose) { IsDisposing = true; }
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
        /// Each frame builds the transform: move the top-centre of Rectf to the origin, scale, move
        /// back, then apply the sliding offset. When the animations end it applies the hide and
        /// dispose options.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float scale = 0;
                if (ScaleAnimation.IsAnimation)
                {
                    scale = ScaleAnimation.Update(gameTime);
                }

                // With the scale animation not running, scale stays 0 and only the translation is
                // used, since a zero scale would collapse the drawing.
                if (scale != 0)
                {
                    var tr = TransformAnimation.Update(gameTime);
                    MatrixComponentAnimation =
                            Matrix.CreateTranslation
                            (new Vector3(-(Rectf.X + Rectf.Width / 2), -(Rectf.Y), 0)) *
                            Matrix.CreateScale
                            (new Vector3(scale, scale, 1)) *
                            Matrix.CreateTranslation
                            (new Vector3((Rectf.X + Rectf.Width / 2), (Rectf.Y), 0)) *
                            Matrix.CreateTranslation
                            (new Vector3(tr.X, tr.Y, 0));
                }
                else
                {
                    MatrixComponentAnimation =
                       Matrix.CreateTranslation
                       (new Vector3(TransformAnimation.Update(gameTime), 1));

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
                    Unload();
            }
        }

        #endregion C O M P O N E N T  A N I M A T I O N

        #region U P D A T E
        /// <summary>
        /// Runs animations, then, unless closing, polls resize, PaintView, list and sliders, and
        /// processes each new touch snapshot once to drive strokes, layer drags and gestures.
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

            // While closing, the animations above keep running but nothing else is handled.
            if (IsDisposing) { return; }
            if (V4AnimationForResize.IsAnimation)
            {
                Vector4 v = V4AnimationForResize.Update(gameTime);
                ReSize(new Rectanglef(v.X, v.Y, v.Z, v.W), false);
            }
            // PaintView reports changed strokes through a flag that must be reset here, or the
            // layout would be redrawn every frame.
            if (PaintView.IsTex2dPaintChangedForManuallyUpdate)
            {
                PaintView.IsTex2dPaintChangedForManuallyUpdate = false;
                IsUpdateLayoutInDraw = true;
            }

            if (IsShowBrushCursor && PaintView.IsBrushSizeChanged)
            {
                CreateBrushCursor();
            }

            // List selection is detected by polling rather than by an event.
            if (ListViewMask.SelectedIndex != ListViewSelectedIndex)
            {
                ListViewSelectedIndex = ListViewMask.SelectedIndex;
                ListViewTextures_SelectedIndexChanged();
            }
            // Each slider is read only while held or while its thumb animation runs, and only when
            // the value differs from the stored one.
            bool b0 = SliderOpacity.IsTouchCaptured || SliderOpacity.TAnimation.IsAnimation;
            bool b1 = SliderHue.IsTouchCaptured || SliderHue.TAnimation.IsAnimation;
            if (b0)
            {
                if (OpacityValue != SliderOpacity.Value)
                {
                    SliderOpacityChanged();
                }
            }
            if (b1)
            {
                if (HueValue != SliderHue.Value)
                {
                    SliderHueChanged();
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

            // Everything below runs once per touch snapshot.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }

            TCollection = LoaddedEffects.TCollection;

            if (!IsShowBrushSize && !IsDontTouch)
            {
                // With settings open, a touch above the brush-size slider closes settings and
                // returns to the previous tool.
                if (TCollection.Count > 0 && SwitchButtonIndex == 4)
                {
                    if (TCollection[0].Position.Y < SliderBrushSize.Rectf.Y - PlatformSpec.ItemsMargin)
                    {
                        SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
                    }
                }

            }
            if (TCollection.Count == 0)
            {
                IsTouchCaptured = false;

                IsMultiTouchStarted = false;
            }
            else if (TCollection.Count > 1)
            {
                IsMultiTouchStarted = true;
            }

            // Stops when there are no touches, touch is blocked, the before/after button is held,
            // or a new touch starts outside the image area.
            if (TCollection.Count == 0 || IsDontTouch || BtnBeforeAfter.IsTouchCaptured || (!IsTouchCaptured && !ImageBgRectf.Contains(TCollection[0].Position))) return;
            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();
            // b_0 marks the first frame of a touch (no previous location), b_1 the release of a
            // captured touch, b_2 a continuing move of a captured touch.
            bool b_0 = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
            bool b_1 = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;
            bool b_2 = !b_0 && !b_1 && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Moved || PrevLoc.State == TouchLocationState.Pressed);

            if (b_0)
            {
                IsTouchCaptured = true;
            }
            if (b_1)
            {
                IsTouchCaptured = false;
            }

            bool isDragStarted = false;
            // A single-finger stroke begins on b_0 and ends on b_1; the end also rebuilds the mask
            // and layout from PaintView's strokes.
            if (!IsMultiTouchStarted && IsPaintModePaint)
            {
                if (b_1)
                {
                    Vector2 newLoc = GetSpriteTouchPos();
                    PaintView.DragCompleted(newLoc, PaintViewRectScale);
                    IsUpdateMaskInDraw = true;
                    IsUpdateLayoutInDraw = true;
                }
                if (b_0)
                {
                    isDragStarted = true;
                    Vector2 newLoc = GetSpriteTouchPos();
                    PaintView.DragStarted(newLoc, PaintViewRectScale);
                }
            }

            // In layer mode a new touch picks the drag mode; later moves only update the hit-test
            // probe.
            if (SelectedText2d != null && !IsMultiTouchStarted && PaintMode == PaintModes.MoveLayer)
            {
                if (b_0)
                {
                    DragStarted();
                }

                else if (TCollection.Count < 2 && PaintMode == PaintModes.MoveLayer)
                {
                    if (b_2)
                    {
                        text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X, TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);
                    }
                }
            }
            if (b_2 || (IsMultiTouchStarted && (PaintMode == PaintModes.Null || PaintMode == PaintModes.MoveLayer || PaintMode == PaintModes.Paint) && isDragStarted))
            {
                HandleInput();
            }

            base.Update(gameTime);
        }

        #region S C A L E  F R A M E  D R A G & F U N C T I O N S

        /// <summary>
        /// Records the layer's scale, screen-space centre, angle and distance to the touch so
        /// FrameScaleRotate can work relative to the drag start, then picks the drag mode.
        /// </summary>
        void DragStarted()
        {
            StartScale = SelectedText2d.Scale;
            StartPos = SelectedText2d.Position + new Vector2(Rectf.X + SpritePos.X, Rectf.Y + SpritePos.Y);
            PointToPoint p_p = new PointToPoint(StartPos, TouchLoc.Position);
            PointToPoint touchPP_Prev = new PointToPoint(p_p.GetPointReverse(p_p.Distance), TouchLoc.Position);
            StartAngle = touchPP_Prev.Degree - XnaHelper.ConvertToDegree(SelectedText2d.Rotation);
            // Texture width over its diagonal; a 300×400 texture gives 300 / 500 = 0.6.
            StartDiagonal = (float)SelectedText2d.Texture2D.Width / (float)Math.Sqrt(SelectedText2d.Texture2D.Width * SelectedText2d.Texture2D.Width + SelectedText2d.Texture2D.Height * SelectedText2d.Texture2D.Height);
            StartDistance = touchPP_Prev.Distance;

            wAspectRatio = (SelectedText2d.Rect.Height * SelectedText2d.Scale.Y) / (SelectedText2d.Rect.Width * SelectedText2d.Scale.X);
            hAspectRatio = (SelectedText2d.Rect.Width * SelectedText2d.Scale.X) / (SelectedText2d.Rect.Height * SelectedText2d.Scale.Y);

            text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X, TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);
            CheckDragMode();
        }

        /// <summary>
        /// Hits are tested in priority order: the layer itself, then the corner arrows; a miss
        /// leaves DragModes.Null, which moves the layer.
        /// </summary>
        void CheckDragMode()
        {
            if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, SelectedText2d, false))
            {
                DragMode = DragModes.Texture;
            }
            else if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, Text2DLBArrow, false))
            {
                DragMode = DragModes.LB;
            }
            else if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, Text2DLTArrow, false))
            {
                DragMode = DragModes.LT;
            }
            else if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, Text2DRBArrow, false))
            {
                DragMode = DragModes.RB;
            }
            else if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, Text2DRTArrow, false))
            {
                DragMode = DragModes.RT;
            }
            else
            {
                DragMode = DragModes.Null;
            }
        }

        /// <summary>
        /// Classifies the snapshot by the number of moving fingers: one finger is a drag, two a
        /// pinch, and the matching action is applied before the image position is clamped.
        /// </summary>
        void HandleInput()
        {
            TouchCollection tcollection = LoaddedEffects.TCollection;
            TouchLocation prev, prev2;
            Vector2 touch1 = Vector2.Zero;
            Vector2 touch2 = Vector2.Zero;
            Vector2 oldTouch1 = Vector2.Zero;
            Vector2 oldTouch2 = Vector2.Zero;
            bool gesturePerformed = false;
            GestureType gT = default(GestureType);
            int pressedFinger_count = 0;
            // Only fingers in the Moved state count, so a resting finger does not turn a drag into
            // a pinch.
            for (int i = 0; i < tcollection.Count; i++)
            {
                if (tcollection[i].State == TouchLocationState.Moved) { pressedFinger_count += 1; }
            }

            if (pressedFinger_count == 2)
            {
                bool p1 = tcollection[0].TryGetPreviousLocation(out prev);
                bool p2 = tcollection[1].TryGetPreviousLocation(out prev2);
                if (p1 & p2)
                {
                    touch1 = tcollection[0].Position;
                    touch2 = tcollection[1].Position;
                    // Despite their names, oldTouch1 and oldTouch2 hold per-frame movement deltas,
                    // not positions.
                    oldTouch1 = touch1 - prev.Position;
                    oldTouch2 = touch2 - prev2.Position;
                    gesturePerformed = true;
                    gT = GestureType.Pinch;
                }
            }
            else if (pressedFinger_count == 1)
            {
                bool p1 = tcollection[0].TryGetPreviousLocation(out prev);
                if (p1)
                {
                    touch1 = tcollection[0].Position;
                    oldTouch1 = touch1 - prev.Position;
                    gesturePerformed = true;
                    gT = GestureType.FreeDrag;
                }
            }

            if (gesturePerformed)
            {
                switch (gT)
                {
                    case GestureType.FreeDrag:

                        if ((PaintMode == PaintModes.Null || PaintMode == PaintModes.Move) && !IsMultiTouchStarted)
                        {
                            // Move mode pans the image by the finger's movement.
                            SpritePos += oldTouch1;
                        }
                        else
                        {
                            if (SelectedText2d != null && !IsMultiTouchStarted && PaintMode == PaintModes.MoveLayer)
                            {
                                switch (DragMode)
                                {
                                    case DragModes.Null:
                                        SelectedText2d.Position += oldTouch1;
                                        break;
                                    case DragModes.Texture:
                                    case DragModes.LB:
                                    case DragModes.RB:
                                    case DragModes.LT:
                                    case DragModes.RT:
                                        FrameScaleRotate();
                                        break;
                                    default:
                                        break;
                                }

                                IsUpdateMaskInDraw = true;
                                IsUpdateLayoutInDraw = true;

                                // Layer and paint drags return early, skipping the image clamping
                                // below.
                                return;
                            }
                            else if (IsPaintModePaint && !IsMultiTouchStarted)
                            {
                                // Stroke points are sent only while the finger is inside the items
                                // area.
                                if (ItemsRectf.Contains(TouchLoc.Position))
                                {
                                    PaintView.Drag(GetSpriteTouchPos(), PaintViewRectScale);
                                }
                                IsUpdateMaskInDraw = true;
                                IsUpdateLayoutInDraw = true;

                                return;
                            }

                        }
                        break;
                    case GestureType.Pinch:
                        float oldScaleFactor = SpriteScale;
                        Vector2 _Xp = new Vector2(-Rectf.X, -Rectf.Y);
                        Vector2 selectedScale = SelectedText2d.Scale;
                        ScaleFactor = PinchZoom.GetScaleFactor(touch1 + _Xp, touch2 + _Xp, oldTouch1, oldTouch2);
                        // Clamps the zoom: with MinScale 0.5 and MaxScale 4, a step that would
                        // reach 2.4 sets SpriteScale to 2 and the factor to 1.
                        if ((SpriteScale * ScaleFactor) < MinScale)
                        {
                            SpriteScale = MinScale;
                            ScaleFactor = 1;
                        }
                        else if ((SpriteScale * ScaleFactor) > (MinScale * MaxScale))
                        {
                            SpriteScale = (MinScale * MaxScale);
                            ScaleFactor = 1;
                        }
                        Vector2 posCorr = PinchZoom.GetTranslationDelta(touch1 + _Xp, touch2 + _Xp, oldTouch1, oldTouch2, SpritePos, ScaleFactor);
                        SpriteScale *= ScaleFactor;
                        if (SpriteScale != oldScaleFactor)
                        {
                            // The layer is rescaled with the image so it stays on the same part of
                            // the picture.
                            ApplyZoom(oldScaleFactor, SpriteScale);
                        }
                        SpritePos += posCorr;
                        break;
                }

                CheckDrawableArea();
            }
        }

        /// <summary>
        /// Keeps the image in place horizontally and vertically. An image smaller than the area on
        /// an axis is held inside it; a larger one must cover it. For a 600-wide area and a
        /// 900-wide scaled image at X = 50, X becomes 0; at X = −400 the right end is 500, so X
        /// moves by 100 to −300.
        /// </summary>
        void CheckDrawableArea()
        {
            float rightEnd = SpritePos.X + (Text2DSource.Width * SpriteScale);

            if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (rightEnd > ImageBgRectf.Width && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X += ImageBgRectf.Width - rightEnd;
            }
            else if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (rightEnd < ImageBgRectf.Width && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X += ImageBgRectf.Width - rightEnd;
            }

            float topEnd = SpritePos.Y + (Text2DSource.Height * SpriteScale);

            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (topEnd > ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y += ImageBgRectf.Height - topEnd;
            }
            else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (topEnd < ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y += ImageBgRectf.Height - topEnd;
            }

            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Turns the touch into source pixel coordinates: (touch − Rectf corner − SpritePos) /
        /// SpriteScale; touch X 300, Rectf.X 0, SpritePos.X 100 and scale 0.5 give 400.
        /// </summary>
        Vector2 GetSpriteTouchPos()
        {
            float currentScale = SpriteScale;
            float imageDrawingScale = 1;
            Vector2 scaledDown = new Vector2(1, 1) / currentScale * imageDrawingScale;

            return new Vector2((TouchLoc.Position.X - Rectf.X - SpritePos.X) * scaledDown.X,
                (TouchLoc.Position.Y - Rectf.Y - SpritePos.Y) * scaledDown.Y);
        }
        /// <summary>
        /// Recomputes the cursor size and clears PaintView's flag so it runs once per change.
        /// </summary>
        void CreateBrushCursor()
        {
            BrushCursorSize = new Sizef(PaintView.Text2DBrush.Width * PaintView.BrushSize, PaintView.Text2DBrush.Height * PaintView.BrushSize);
            BrushCursorSizeOrigin = new Sizef(BrushCursorSize.Width / 2, BrushCursorSize.Height / 2);
            PaintView.IsBrushSizeChanged = false;
        }

        /// <summary>
        /// Rotates the layer by the change in touch angle and grows its width by the change in
        /// touch distance times StartDiagonal, keeping aspect: from 200 pixels wide, 50 pixels
        /// further out at 0.6 gives 230. The scale is kept unchanged when it would pass the limits
        /// in the same direction.
        /// </summary>
        void FrameScaleRotate()
        {
            PointToPoint p_p = new PointToPoint(StartPos, TouchLoc.Position);
            PointToPoint touchPP_Prev = new PointToPoint(p_p.GetPointReverse(p_p.Distance), TouchLoc.Position);

            float raster = touchPP_Prev.Degree - StartAngle;
            float add = (touchPP_Prev.Distance - StartDistance) * StartDiagonal;
            float diffX = 0f;

            // Size limits are stated at the fitted zoom, so they are multiplied by the current
            // zoom ratio.
            float r = SpriteScale / MinScale;
            float fixedW = (SelectedText2d.Rect.Width * StartScale.X) + add;
            diffX = fixedW * wAspectRatio;

            float minSize = SelectedText2d.MinSize * r;
            float maxSize = SelectedText2d.MaxSize * r;
            float newScaleX = fixedW / SelectedText2d.Rect.Width;
            float newScaleY = (diffX) / SelectedText2d.Rect.Height;
            int type = 0;

            var scaledRect = (Math.Max(fixedW, diffX));

            if (scaledRect < minSize && newScaleX <= SelectedText2d.Scale.X && newScaleY <= SelectedText2d.Scale.Y)
            {
                type = 1;
            }
            if (scaledRect > maxSize && newScaleX >= SelectedText2d.Scale.X && newScaleY >= SelectedText2d.Scale.Y)
            {
                type = 3;
            }

            switch (type)
            {
                case 0:
                    SelectedText2d.Scale = new Vector2(newScaleX, newScaleY);
                    break;
                case 1:
                    // Minimum reached,
                    break;
                case 3:
                    // Max reached,
                    break;
            }

            // Rotation is applied even when the scale was held at a limit.
            SelectedText2d.Rotation = ConvertToRadian(raster);
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Multiplies the layer's scale and position, and the arrow positions, by new / old zoom;
        /// going from 0.5 to 1 doubles all of them.
        /// </summary>
        public void ApplyZoom(float scaleOld, float scaleNew)
        {
            Vector2 corr = new Vector2(1, 1) / scaleOld * scaleNew;
            SelectedText2d.Scale *= corr;
            SelectedText2d.Position *= corr;
            Text2DLTArrow.Position *= corr;
            Text2DRTArrow.Position *= corr;
            Text2DLBArrow.Position *= corr;
            Text2DRBArrow.Position *= corr;
        }

        /// <summary>
        /// Fits the image into rectf: 2000×1000 in 1000×800 gives width scale 0.5, height scale
        /// 0.8, MinScale 0.5, fitted size 1000×500 and SpritePos (0,150). SpritePos is always
        /// recentred; SpriteScale only when update is true.
        /// </summary>
        void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
        {
            float imageWidth = imageSize.Width;
            float imageHeight = imageSize.Height;
            float rectfWidth = rectf.Width;
            float rectfHeight = rectf.Height;

            MinScale = 0;

            MinScale = Math.Min(rectfWidth / imageWidth, rectfHeight / imageHeight);
            FullScreenScaleWidth = (float)rectfWidth / imageWidth;
            FullScreenScaleHeight = (float)rectfHeight / imageHeight;

            FullScreenScaledWidth = MinScale * imageWidth;
            FullScreenScaledHeight = MinScale * imageHeight;

            if (update)
            {
                SpriteScale = MinScale;
            }
            SpritePos = new Vector2((rectfWidth - FullScreenScaledWidth) / 2, (rectfHeight - FullScreenScaledHeight) / 2);
        }

        #endregion S C A L E  F R A M E  D R A G & F U N C T I O N S

        #endregion U P D A T E

        #region D R A W

        /// <summary>
        /// Rebuilds the mask and composite if flagged, blits the composite, optionally through the
        /// fade shader, then draws the brush cursor ring and the brush preview on top.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (IsUpdateMaskInDraw)
            {
                IsUpdateMaskInDraw = false;
                UpdateMask();
            }
            if (IsUpdateLayoutInDraw)
            {
                IsUpdateLayoutInDraw = false;
                UpdateLayout();
            }
            // The caches are rebuilt even when disabled, but nothing is drawn.
            if (!Enabled) return;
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

            SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White);
            SBatch.End();

            if (IsShowBrushCursor)
            {
                if (!IsMultiTouchStarted)
                {
                    if (IsTouchCaptured)
                    {
                        if (IsPaintModePaint)
                        {
                            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                            // Thickness is relative to the ring's size, giving a line of about 5
                            // screen pixels at any brush size.
                            EffCircleOutline.Parameters["Thickness"].SetValue((5f) / (BrushCursorSize.Width * PaintViewScale * SpriteScale));
                            EffCircleOutline.CurrentTechnique.Passes[0].Apply();
                            SBatch.Draw(Text2DPoint, TouchLoc.Position, null, Color.White, 0f, new Vector2(0.5f, 0.5f),
                                new Vector2(BrushCursorSize.Width * PaintViewScale * SpriteScale, BrushCursorSize.Height * PaintViewScale * SpriteScale), SpriteEffects.None, 0f);
                            SBatch.End();
                        }
                    }
                }
            }

            if (IsShowBrushSize)
            {
                // Brush size in screen pixels: paint-view pixels × PaintViewScale × SpriteScale.
                float bw = PaintView.Text2DBrush.Width * PaintViewScale * SpriteScale;
                float bh = PaintView.Text2DBrush.Height * PaintViewScale * SpriteScale;
                Vector2 overscale = new Vector2(bw + 10 * PlatformSpec.Scale, bh + 10 * PlatformSpec.Scale);
                DrawRoundedRectOnCenter(overscale, .3f);
                if (IsShowBrushSizeValue)
                {
                    DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), new Vector2(PlatformSpec.RealResolution.Width, TextSize.Y));
                    DrawText(DrawValues,
                        new Vector2(ScreenCenter.X, ItemsRectf.Y + 5 * PlatformSpec.Scale),
                        PlatformSpec.OnScreenTextHeight * 2,
                        TextScale,
                        TextSizeOrigin);
                }

                Vector2 origin = new Vector2(PaintView.Text2DBrush.Width / 2f, PaintView.Text2DBrush.Height / 2f);
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                // The preview alpha is 155 + BrushAlphaValue, so the slider's 1..100 maps to
                // 156..255.
                SBatch.Draw(PaintView.Text2DBrush, ScreenCenter, null,
                    Color.FromNonPremultiplied(255, 255, 255, 155 + BrushAlphaValue), 0f, origin, PaintViewScale * SpriteScale, SpriteEffects.None, 0);
                SBatch.End();
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Adds another 10 × Scale to the given size, so the panel extends 20 × Scale past the
        /// brush in total.
        /// </summary>
        void DrawRoundedRectOnCenter(Vector2 size, float cornerRadius)
        {
            float width = size.X;
            float height = size.Y;
            Vector2 bgrectf_size = new Vector2(width + 10 * PlatformSpec.Scale, height + 10 * PlatformSpec.Scale);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(LoaddedEffects.Text2dRoundedRect,
              new Rectangle((int)(ScreenCenter.X - bgrectf_size.X / 2), (int)(ScreenCenter.Y - bgrectf_size.Y / 2), (int)bgrectf_size.X, (int)bgrectf_size.Y),
              PlatformSpec.OnScreenTextBgColor);
            SBatch.End();
        }

        /// <summary>
        /// Stretches the white pixel into a band of the given width, 10 × Scale taller than the
        /// text.
        /// </summary>
        void DrawRect(Vector2 pos, Vector2 size)
        {
            float width = size.X;
            float height = size.Y;

            Vector2 bgrectf_size = new Vector2(width, height + 10 * PlatformSpec.Scale);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2DPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0, Vector2.Zero, bgrectf_size, SpriteEffects.None, 0f);

            SBatch.End();
        }

        /// <summary>
        /// Centres the text horizontally on pos, with its top edge at pos.
        /// </summary>
        void DrawText(string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
        {
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.DrawString(Font, value, pos, PlatformSpec.OnScreenTextColor, 0f,
             new Vector2(textOrigin.X, 0), textScale, SpriteEffects.None, 1f);
            SBatch.End();
        }
        /// <summary>
        /// With border, stretches the white pixel to the layer's scaled size plus FrameDistance and
        /// draws it through the outline shader that FrameType selects; otherwise draws the texture
        /// itself. Both add SpritePos because Text2d positions are relative to the image.
        /// </summary>
        void DrawText2d(Text2d text2d, Color color, bool border = true)
        {
            if (border)
            {
                float w = text2d.Texture2D.Width * text2d.Scale.X + FrameDistance;
                float h = text2d.Texture2D.Height * text2d.Scale.Y + FrameDistance;
                Vector2 rScale = new Vector2(w, h);
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                switch (FrameType)
                {
                    case FrameTypes.Rectangle:
                        EffRectangleOutLine.Parameters["aspectRatio"].SetValue(w / h);
                        // Thickness and feather are relative to the quad's longest side, so 7 /
                        // max gives about 7 pixels and 1 / max about 1 pixel.
                        EffRectangleOutLine.Parameters["feather"].SetValue(1f / Math.Max(w, h));
                        EffRectangleOutLine.CurrentTechnique.Passes[0].Apply();
                        break;
                    case FrameTypes.Circle:
                        EffCircleOutline.Parameters["Thickness"].SetValue((7f) / Math.Max(w, h));
                        EffCircleOutline.CurrentTechnique.Passes[0].Apply();
                        break;
                    default:
                        break;
                }
                SBatch.Draw(Text2DPoint,
                          text2d.Position + new Vector2(SpritePos.X, SpritePos.Y), null, Color.White,
                          text2d.Rotation, new Vector2(.5f, .5f), rScale, text2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);

                SBatch.End();
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                SBatch.Draw(text2d.Texture2D,
                      text2d.Position + new Vector2(SpritePos.X, SpritePos.Y), null, color,
                      text2d.Rotation, text2d.Origin, text2d.Scale, text2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
                SBatch.End();
            }
        }

        /// <summary>
        /// Places the four arrows at the layer's position and rotation and moves each to its corner
        /// purely through its origin, so the arrows rotate about the layer centre with it.
        /// </summary>
        void UpdateArrowPosition()
        {
            Text2d selectedText2d = SelectedText2d;
            float w = selectedText2d.Texture2D.Width * selectedText2d.Scale.X + FrameDistance;
            float h = selectedText2d.Texture2D.Height * selectedText2d.Scale.Y + FrameDistance;

            Vector2 newHalfScale = new Vector2(w, h);
            /* Origin When Scale Is 1 */
            Vector2 origin = new Vector2(Text2DLTArrow.Texture2D.Width / 2, Text2DLTArrow.Texture2D.Height / 2);
            // Origins are in unscaled texture pixels, so the frame size is divided by the arrow
            // scale; the other corners mirror this one using the arrow texture's width and height.
            Vector2 LTorigin = newHalfScale / Text2DLTArrow.Scale + origin;
            Vector2 RTorigin = new Vector2(-(LTorigin.X - Text2DRTArrow.Texture2D.Width), LTorigin.Y);
            Vector2 LBorigin = new Vector2(LTorigin.X, -RTorigin.Y + Text2DLBArrow.Texture2D.Height);
            Vector2 RBorigin = new Vector2(RTorigin.X, LBorigin.Y);

            Vector2 RTOldOrigin = new Vector2(Text2DLTArrow.Texture2D.Width / 2, Text2DLTArrow.Texture2D.Height / 2);
            Vector2 LBOldOrigin = new Vector2(LTorigin.X, RTOldOrigin.Y);

            /* Text2D Settings */

            Text2DLTArrow.Position = selectedText2d.Position;
            Text2DLTArrow.Origin = LTorigin;
            Text2DLTArrow.Rotation = selectedText2d.Rotation;
            Text2DRTArrow.Position = selectedText2d.Position;
            Text2DRTArrow.Origin = RTorigin;
            Text2DRTArrow.Rotation = selectedText2d.Rotation;
            Text2DLBArrow.Position = selectedText2d.Position;
            Text2DLBArrow.Origin = LBorigin;
            Text2DLBArrow.Rotation = selectedText2d.Rotation;
            Text2DRBArrow.Position = selectedText2d.Position;
            Text2DRBArrow.Origin = RBorigin;
            Text2DRBArrow.Rotation = selectedText2d.Rotation;

        }

        /// <summary>
        /// Draws the source into RT2dBlurImage at PaintSize, then blurs it in two passes:
        /// horizontally into a temporary target and vertically back.
        /// </summary>
        void UpdateEffect()
        {
            GraphicsDevice.SetRenderTarget(RT2dBlurImage);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2DSource, new Rectangle(0, 0, RT2dBlurImage.Width, RT2dBlurImage.Height), Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);


            int width = RT2dBlurImage.Width;
            int height = RT2dBlurImage.Height;

            float newDeltaX = .05f;
            float newDeltaY = .05f;
            // The delta on the shorter axis is scaled by the aspect ratio; for 2000×1000 deltaX
            // stays 0.05 and deltaY becomes 0.1.
            if (width > height)
            {
                newDeltaY = newDeltaX * ((float)width / (float)height);
            }
            else
            {
                newDeltaX = newDeltaY * ((float)height / (float)width);
            }
            RenderTarget2D rtArtTmpArt1 = XnaHelper.CreateRenderTarget(GraphicsDevice, width, height, RenderTargetUsage.DiscardContents);

            GraphicsDevice.SetRenderTarget(rtArtTmpArt1);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            LoaddedEffects.TriangleBlur.Parameters["delta"].SetValue(new Vector2(newDeltaX, 0.0f));
            LoaddedEffects.TriangleBlur.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(RT2dBlurImage, Vector2.Zero, null, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            GraphicsDevice.SetRenderTarget(RT2dBlurImage);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            LoaddedEffects.TriangleBlur.Parameters["delta"].SetValue(new Vector2(0.0f, newDeltaY));
            LoaddedEffects.TriangleBlur.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(rtArtTmpArt1, Vector2.Zero, null, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
            rtArtTmpArt1.Dispose();
            rtArtTmpArt1 = null;
        }

        /// <summary>
        /// Clears the mask to black, copies PaintView's painted strokes, then draws the layer over
        /// them at mask resolution.
        /// </summary>
        void UpdateMask()
        {
            Sizef srcSize = new Sizef(Text2DSource.Width, Text2DSource.Height);
            Sizef maskSize = new Sizef(Rt2dMask.Width, Rt2dMask.Height);

            float offsetScale0 = SpriteScale;
            float offsetScale1 = maskSize.Width / srcSize.Width;


            // Converts image-relative screen pixels into mask pixels: SpriteScale 0.25 with a
            // 2000-pixel mask over a 4000-pixel source gives factor 2, so a layer at (100,50) is
            // drawn at (200,100).
            Vector2 ScaledDown = new Vector2(1, 1) / offsetScale0 * offsetScale1;

            GraphicsDevice.SetRenderTarget(Rt2dMask);
            GraphicsDevice.Clear(Color.Black);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(PaintView.RT2dPaintBackup,
                 Vector2.Zero,
                Color.White);
            SBatch.Draw(SelectedText2d.Texture2D, SelectedText2d.Position * ScaledDown,
                null, Color.White, SelectedText2d.Rotation, SelectedText2d.Origin, SelectedText2d.Scale * ScaledDown,
                SelectedText2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1f);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Rebuilds RT2dControl: background colour, a SelectedColor rectangle under the image, the
        /// tinted blurred copy, then the source through the mask effect, and, in layer mode, the
        /// layer frame and arrows.
        /// </summary>
        void UpdateLayout()
        {
            Sizef srcSize = new Sizef(Text2DSource.Width, Text2DSource.Height);
            Sizef maskSize = new Sizef(Rt2dMask.Width, Rt2dMask.Height);

            float offsetScale0 = SpriteScale;
            float offsetScale1 = maskSize.Width / srcSize.Width;
            // Maps PaintSize pixels to screen pixels: with source 4000, mask 2000 and SpriteScale
            // 0.25 it is 0.5, so the 2000-pixel targets cover the same 1000 pixels as the source.
            float offsetScale2 = SpriteScale / offsetScale1;

            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            SBatch.Draw(Text2DPoint, SpritePos,
            null, SelectedColor, 0, Vector2.Zero, new Vector2(Rt2dMask.Width * offsetScale2, Rt2dMask.Height * offsetScale2), SpriteEffects.None, 0f);

            SBatch.Draw(RT2dBlurImage, SpritePos,
                null,
                Color.FromNonPremultiplied(SelectedColor.R, SelectedColor.G, SelectedColor.B, (int)OpacityValue), 0f,
                Vector2.Zero,
                offsetScale2,
                SpriteEffects.None,
                0f
                );
            SBatch.End();

            if (SelectedText2d != null)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                EffMask.Parameters["inputTexture"].SetValue(Rt2dMask);
                // Holding the before/after button draws the source without the mask effect.
                if (!BtnBeforeAfter.IsTouchCaptured)
                {
                    EffMask.CurrentTechnique.Passes[0].Apply();
                }


                SBatch.Draw(Text2DSource, SpritePos, null, Color.White, 0f, Vector2.Zero, SpriteScale,
            SpriteEffects.None, 0f);
                SBatch.End();

                if (PaintMode == PaintModes.MoveLayer)
                {
                    if (!BtnBeforeAfter.IsTouchCaptured)
                    {
                        UpdateArrowPosition();
                        DrawText2d(SelectedText2d, Color.White);
                        DrawText2d(Text2DLTArrow, ScaleArrowColor, false);
                        DrawText2d(Text2DRTArrow, ScaleArrowColor, false);
                        DrawText2d(Text2DLBArrow, ScaleArrowColor, false);
                        DrawText2d(Text2DRBArrow, ScaleArrowColor, false);
                    }
                }
            }

            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Renders the same composite as UpdateLayout at full source resolution, always with the
        /// mask effect, then copies it back over Text2DSource.
        /// </summary>
        public void SaveResult()
        {
            Sizef srcsize = new Sizef(Text2DSource.Width, Text2DSource.Height);
            RenderTarget2D rt0 = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)srcsize.Width, (int)srcsize.Height, RenderTargetUsage.DiscardContents);

            GraphicsDevice.SetRenderTarget(rt0);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            SBatch.Draw(Text2DPoint, new Rectangle(0, 0, rt0.Width, rt0.Height), SelectedColor);

            SBatch.Draw(RT2dBlurImage, new Rectangle(0, 0, rt0.Width, rt0.Height), Color.FromNonPremultiplied(SelectedColor.R, SelectedColor.G, SelectedColor.B, (int)OpacityValue));


            SBatch.End();

            if (SelectedText2d != null)
            {

                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                EffMask.Parameters["inputTexture"].SetValue(Rt2dMask);
                EffMask.CurrentTechnique.Passes[0].Apply();



                SBatch.Draw(Text2DSource, new Rectangle(0, 0, rt0.Width, rt0.Height),
                  Color.White);
                SBatch.End();
            }

            // Cast requirement: Text2DSource must be a RenderTarget2D for this call to work.
            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(rt0, Vector2.Zero, Color.White);

            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
            rt0.Dispose();
            rt0 = null;
        }

        #endregion D R A W

        #region D I S P O S E  A N D  U N L O A D  C O N T E N T

        protected override void Dispose(bool disposing)
        {

            base.Dispose(disposing);
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// Removes the component from the game and frees its animations, PaintView, render targets,
        /// textures and Text2d objects; the source is disposed only when IsDisposeSourceAfterUnload
        /// is set.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;

            Game.Components.Remove(this);
            FAnimationForFade.Unload();
            V4AnimationForResize.Unload();

            if (TransformAnimation != null) TransformAnimation.Unload();
            if (ScaleAnimation != null) ScaleAnimation.Unload();
            PaintView.Unload();

            RT2dControl.Dispose();
            RT2dControl = null;

            RT2dBlurImage.Dispose();
            RT2dBlurImage = null;

            Text2DPoint.Dispose();
            Text2DPoint = null;

            Rt2dMask.Dispose();
            Rt2dMask = null;

            if (IsDisposeSourceAfterUnload)
            {
                Text2DSource.Dispose();
                Text2DSource = null;
            }


            Text2DFade.Dispose();
            Text2DFade = null;

            Text2DLTArrow.Unload();
            Text2DLTArrow = null;


            Text2DRTArrow.Unload();
            Text2DRTArrow = null;


            Text2DLBArrow.Unload();
            Text2DLBArrow = null;


            Text2DRBArrow.Unload();
            Text2DRBArrow = null;


            text2d_Mouse.Unload();
            text2d_Mouse = null;

            if (MaskTexture != null)
            {
                // The supplied mask is disposed here only when the current layer no longer shows
                // it, so the layer is never left pointing at a disposed texture.
                if (SelectedText2d.Texture2D != MaskTexture)
                {
                    MaskTexture.Dispose();
                    MaskTexture = null;
                }
            }

            if (SelectedText2d != null)
            {
                SelectedText2d.Unload();
                SelectedText2d = null;
            }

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
        #endregion D I S P O S E  A N D  U N L O A D  C O N T E N T
    }
}
