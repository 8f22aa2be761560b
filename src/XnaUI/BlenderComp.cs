/*
 * Overlays a second image on a source texture and blends it through a shader whose pass is picked
 * by the chosen blending mode, modulated by a painted mask and an opacity value. The user can
 * move, scale and rotate the overlay, paint or erase the mask, and pan or pinch-zoom the view; OK
 * writes the composite back into the source. LoadContent builds the child controls, sizes the
 * image area, and obtains the overlay from a demo path, a passed texture or the platform picker,
 * after which LoadBlendTexture creates the hidden UIPaintView whose RT2dPaintBackup is the mask.
 * Update polls the child controls and the shared touch snapshot and turns touches into edits,
 * raising IsUpdateBlendImageInDraw and IsUpdateLayoutInDraw. Draw acts on those flags,
 * re-rendering RT2dSourceClip and RT2dControl before putting the control image, brush cursor and
 * brush preview on screen. Closing runs slide-out and fade animations, and Unload releases the
 * textures and removes the component.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using SharedClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using XNAAnimation;
using Color = Microsoft.Xna.Framework.Color;

using Rectangle = Microsoft.Xna.Framework.Rectangle;
using static SharedClasses.XnaHelper;
using static SharedClasses.PerPixelCollision;
using PointToPoint = SharedClasses.PointToPoint;

namespace XnaUI
{
    /// <summary>
    /// SaveResult casts the source texture to RenderTarget2D, so a source passed to the constructor
    /// must be a render target if the result is to be saved. Public fields read during LoadContent
    /// (Padding, ScaleFrameColor, IsDemo, IsInitWithFadeAnimation, FadeAnimDuralation) must be set
    /// before the component is initialized, or their defaults are used.
    /// </summary>
    public class BlenderComp : DrawableGameComponent
    {
        #region Fields 

        /// <summary>
        /// Fetched from Game.Services in LoadContent; every drawing path calls Begin and End on it,
        /// so a SpriteBatch must be registered as a service before this component loads.
        /// </summary>
        private SpriteBatch SBatch;
        /// <summary>
        /// Off-screen picture of the image area (source, blended overlay and, in MoveLayer mode,
        /// the frame and arrows), sized to ImageBgRectf; rebuilt by ReSize and drawn at
        /// Rectf_Location in Draw.
        /// </summary>
        private RenderTarget2D RT2dControl;
        /// <summary>
        /// Same pixel size as the overlay texture; UpdateBlendImage fills it with the part of the
        /// source lying under the overlay, counter-rotated and rescaled into the overlay's own
        /// texture space, so the blend shader can pair source and overlay pixels one to one.
        /// </summary>
        private RenderTarget2D RT2dSourceClip;

        /// <summary>
        /// The image being edited; SaveResult renders the composite into it, and Unload disposes it
        /// only when IsDisposeSourceAfterUnload is set.
        /// </summary>
        private Texture2D Text2DSource;
        /// <summary>
        /// Optional overlay given to the second constructor; LoadContent uses it when not in demo
        /// mode, and CreateBlendTexture disposes it when it has to be enlarged.
        /// </summary>
        private Texture2D Text2DBlend;
        /// <summary>
        /// One-pixel texture filled with 0, passed to the fade shader as TextureTransform while the
        /// fade animation runs.
        /// </summary>
        private Texture2D Text2DFade;
        /// <summary>
        /// One-pixel texture filled with -1 and stretched through the scale argument of Draw to
        /// paint solid bars, shader outlines and the brush cursor.
        /// </summary>
        private Texture2D Text2DPoint;

        /// <summary>
        /// Effect whose passes are indexed by the byte value of BlendingModes; UpdateLayout and
        /// SaveResult set maskTexture, blendTexture and intensity before applying a pass.
        /// </summary>
        private Effect EffBlend;
        /// <summary>
        /// Created only in LoadBlendTexture, so it is null until an overlay has been loaded; it
        /// stays invisible and is updated manually, and its RT2dPaintBackup target serves as the
        /// mask for the blend shader.
        /// </summary>
        private UIPaintView PaintView;
        private UIButtonView BtnBeforeAfter;
        /// <summary>
        /// Function switch with five entries in this order: Move, Move Blend, Apply, Wipe,
        /// Settings; SwitchFuncButtons_ItemSelected maps indices 0 to 4 onto PaintModes in the same
        /// order.
        /// </summary>
        private UISwitchView SwitchFuncButtons;
        /// <summary>
        /// Items are the names of BlendingModes in declaration order, so the selected index can be
        /// cast straight to the enum and used as the shader pass index.
        /// </summary>
        private UIListView_Texture ListViewBlendingModes;
        private UISliderView SliderHardness;
        private UISliderView SliderBrushSize;
        private UISliderView SliderBrushAlpha;
        private UISliderView SliderOpacity;
        /// <summary>
        /// Shows one thumbnail per file in MaskPaths; choosing an item loads that mask into the
        /// paint view and the list is unselected again right away.
        /// </summary>
        private UIListView_TextureList ListViewMask;
        /// <summary>
        /// Three one-shot buttons, Invert, Clear and Fill, handled in
        /// SwitchMaskButtons_ItemSelected; they start disabled and are shown only with the Settings
        /// page.
        /// </summary>
        private UISwitchButtonView SwitchMaskButtons;

        /// <summary>
        /// The four corner arrows share the overlay's position and rotation and differ only by
        /// their Origin, which UpdateArrowPosition sets so each lands on its own corner of the
        /// frame.
        /// </summary>
        private Text2d Text2DLTArrow;
        private Text2d Text2DRTArrow;
        private Text2d Text2DLBArrow;
        private Text2d Text2DRBArrow;
        /// <summary>
        /// One-pixel probe moved to the touch point in overlay space (screen position minus Rectf
        /// and SpritePos); CheckDragMode tests it against the overlay and arrows, and the paint
        /// path passes it to GetTouchPos.
        /// </summary>
        private Text2d text2d_Mouse;

        /// <summary>
        /// Fade effect; LoadContent fixes FuzzyAmount at 1, and Draw sets Progress from Fade on
        /// every frame while the fade animation runs.
        /// </summary>
        private Effect EffFade;
        /// <summary>
        /// Circle outline effect shared by the brush cursor and the circular frame; its Thickness
        /// is reset before each use because the two callers need different values.
        /// </summary>
        private Effect EffCircleOutline;
        private Effect EffRectangleOutLine;

        /// <summary>
        /// Last mask index seen by Update; starting at -1 matches the mask list's initial
        /// selection, so no mask is loaded until the user picks one.
        /// </summary>
        private int ListViewSelectedIndex = -1;
        /// <summary>
        /// Cached location of the scaled Rectf; the control render target is drawn here, and
        /// overlay placement subtracts it to turn screen points into render-target points.
        /// </summary>
        private Vector2 Rectf_Location;
        private Vector2 ItemsRectf_Location;
        /// <summary>
        /// Centre of the source texture, used as its rotation origin when the source is drawn
        /// counter-rotated into RT2dSourceClip and when it is drawn centred in SaveResult.
        /// </summary>
        private Vector2 OriginSource;
        /// <summary>
        /// Localized labels filled in LoadContent and joined into DrawValues by PrepareDrawValues.
        /// </summary>
        private string StringLczBrushSize;
        private string StringLczHardness;
        private string StringLczAlpha;
        /// <summary>
        /// Three-line text with brush size, hardness and alpha shown above the image while a brush
        /// slider is held; FullTextSize is its unscaled measure, TextScale the factor that fits it
        /// into three text lines.
        /// </summary>
        private string DrawValues;
        private Vector2 FullTextSize;
        private float TextScale;
        private Vector2 TextSize;
        private Vector2 TextSizeOrigin;

        private SpriteFont Font;

        /// <summary>
        /// Latest touch snapshot copied from LoadaddedEffects in Update; TouchLoc is its first
        /// touch and PrevLoc that touch's previous sample, both read later by DragStarted,
        /// FrameScaleRotate and HandleInput.
        /// </summary>
        private TouchCollection TCollection;
        private TouchLocation TouchLoc;
        private TouchLocation PrevLoc;
        /// <summary>
        /// Lower bound of the brush size slider, whose range is BrushSizeMin to 1; BrushSizeValue
        /// starts at 0.85 and is passed to the paint view with UpdateBrush.
        /// </summary>
        private float BrushSizeMin = 0.05f;
        /// <summary>
        /// Passed once to the paint view when it is created; this class does not read it anywhere
        /// else.
        /// </summary>
        private float MaxBrushSizeRatio = 6;
        private float BrushSizeValue = 0.85f;
        private float HardnessValue;
        /// <summary>
        /// Brush alpha kept as an integer from the 1 to 100 slider (fractions are cut off); it is
        /// passed to SetBrushColor and added to 155 to set the alpha of the brush preview.
        /// </summary>
        private int BrushAlphaValue = 3;
        /// <summary>
        /// Blend intensity handed to the shader; its slider runs from 0.3 to 1 and Clean puts it
        /// back to 1.
        /// </summary>
        private float OpacityValue = 1;
        /// <summary>
        /// Duration and delay for the slide-in animations of the controls and of the Settings page;
        /// the closing animations use a fixed 0.4 instead.
        /// </summary>
        private float Duralation = 1;
        private float Delay = 0;
        /// <summary>
        /// Upper bound on the longer side of the paint view; LoadBlendTexture lowers it to the
        /// overlay's longer side when both overlay sides are smaller, so the mask never has more
        /// pixels than the overlay.
        /// </summary>
        private float PaintViewMaxSize = PlatformSpec.PaintViewMaxSize;
        /// <summary>
        /// Top-left of the zoomed source inside the image area, in render-target pixels; panning
        /// and pinching move it, CheckDrawableArea clamps it, and overlay positions are stored
        /// relative to it.
        /// </summary>
        private Vector2 SpritePos;
        /// <summary>
        /// Brush texture size times PaintView.BrushSize, in overlay texture pixels; the origin half
        /// is the slack HandleInput allows outside the texture so strokes can reach the edges.
        /// </summary>
        private Sizef BrushCursorSize;
        private Sizef BrushCursorSizeOrigin;
        /// <summary>
        /// Mirror of the function switch's current index, read by Update to tell whether the
        /// Settings page (index 4) is open.
        /// </summary>
        private int SwitchButtonIndex;
        /// <summary>
        /// Image area in screen pixels: it starts at ItemsRectf's top-left, spans Rectf's width and
        /// ends just above the bottom control block; touches outside it are ignored unless a drag
        /// is already captured.
        /// </summary>
        private Rectanglef ImageBgRectf;
        private Sizef PaintViewSize;
        private float PaintViewScale;
        /// <summary>
        /// Ratio between the paint view's preview rectangle and the overlay texture on each axis;
        /// passed with every DragStarted, Drag and DragCompleted call to the paint view.
        /// </summary>
        private Vector2 PaintViewRectScale;
        /// <summary>
        /// Y at which the bottom control block starts, in unscaled units; it stays unscaled after
        /// Rectf is scaled, which is why ImageBgRectf multiplies it by PlatformSpec.Scale.
        /// </summary>
        private float ComponentsStartY;
        /// <summary>
        /// Mask files found under the mask folder; the order matches the thumbnail order, so
        /// ListViewMask.SelectedIndex indexes it directly.
        /// </summary>
        private string[] MaskPaths;
        /// <summary>
        /// Current value of the fade animation: opening runs it from 1 to 0, closing from 0 to 1,
        /// and FAnimationForFade_Finished reads it to tell which one ended.
        /// </summary>
        private float Fade = 1;
        private bool IsDrawValues;
        /// <summary>
        /// True while a brush slider is held; Draw then shows the brush preview and values, and
        /// Update does not switch back from the Settings page.
        /// </summary>
        private bool IsShowBrushSize;
        private BlendingModes BlendingMode;
        private PaintModes PaintMode;
        /// <summary>
        /// ScaleFrameColor converted to 0..1 channels, because the outline shaders take their
        /// colour as a Vector3.
        /// </summary>
        private Vector3 ScaleFrameColorV3;
        /// <summary>
        /// Set from the touch point when a MoveLayer drag starts: Texture or a corner means scale
        /// and rotate, Null means move the overlay; it goes back to Null on release or when all
        /// fingers lift.
        /// </summary>
        private DragModes DragMode = DragModes.Null;
        /// <summary>
        /// Overlay scale and screen-space centre recorded when a MoveLayer drag starts;
        /// FrameScaleRotate measures the gesture against them instead of adding up per-frame
        /// deltas.
        /// </summary>
        private Vector2 StartScale = Vector2.Zero;
        private Vector2 StartPos = Vector2.Zero;
        /// <summary>
        /// Angle of the start touch minus the overlay's current rotation in degrees, so the angle
        /// difference in FrameScaleRotate lands on top of the existing rotation instead of
        /// resetting it.
        /// </summary>
        private float StartAngle;
        private float StartDistance;
        /// <summary>
        /// Texture width divided by its diagonal, which turns a change of distance along the
        /// diagonal into a change of width; for a 300 by 400 texture it is 300 / 500 = 0.6.
        /// </summary>
        private float StartDiagonal;
        /// <summary>
        /// Displayed height over displayed width of the overlay at drag start (hAspectRatio is the
        /// inverse); FrameScaleRotate derives the new height from the new width with it to keep
        /// proportions.
        /// </summary>
        private float wAspectRatio;
        private float hAspectRatio;
        /// <summary>
        /// Set as soon as two touches are seen and cleared only when every finger has lifted, so a
        /// leftover single finger after a pinch does not pan, drag or paint.
        /// </summary>
        private bool IsMultiTouchStarted;
        /// <summary>
        /// Drives an animated ReSize: Update reads a rectangle from it each frame and calls ReSize
        /// with animated false.
        /// </summary>
        private Vector4Animation V4AnimationForResize;
        private FloatAnimation FAnimationForFade;

        /// <summary>
        /// IsDemo loads a built-in overlay instead of opening the picker, keeps the OK button from
        /// sliding in and unloads it on close; Clean sets IsDemoFinished when in demo mode.
        /// </summary>
        public bool IsDemoFinished;
        public bool IsDemo;

        #endregion

        #region Properties

        /// <summary>
        /// Static event raised when the picker returns with no image, just before this component
        /// closes itself through the cancel path.
        /// </summary>
        public static event EventHandler GotoFunctionMenu = null;

        /// <summary>
        /// Chooses which outline shader DrawText2d uses for the overlay frame.
        /// </summary>
        public FrameTypes FrameType = FrameTypes.Circle;

        /// <summary>
        /// Once set, Update still runs the component and fade animations but skips input, and
        /// SetMatrixAnimation ignores further requests.
        /// </summary>
        public bool IsDisposing { get; private set; } = false;

        private bool _IsDontTouch = false;
        /// <summary>
        /// Setting it to true also releases touch capture so a drag in progress stops right away;
        /// while it is true Update skips all touch handling.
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
        ///  ワインドウのマージンです。
        /// </summary>
        public Margin Padding;

        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }
        public bool IsTouchCaptured { get; private set; } = false;
        /// <summary>
        /// Rectf and ItemsRectf hold unscaled units until the end of LoadComponents, and
        /// PlatformSpec.Scale pixels after it; GetRectf converts back to the unscaled form.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }

        /// <summary>
        /// Built each frame by ComponentAnimation and passed to SpriteBatch.Begin in Draw while
        /// IsComponentAnimation is true.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation = false;
        /// <summary>
        /// Read when the overlay finishes loading: if set, the fade-in animation starts at that
        /// point.
        /// </summary>
        public bool IsInitWithFadeAnimation = false;
        public bool IsDisposeSourceAfterUnload;

        /// <summary>
        /// Per-axis scale that would fit the source into the image area; MinScale is the smaller of
        /// the two, and the Scaled values are the source size at MinScale.
        /// </summary>
        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }
        /// <summary>
        /// Factor of the most recent pinch step, set to 1 when clamping pins the zoom.
        /// </summary>
        public float ScaleFactor { get; private set; }
        /// <summary>
        /// Current zoom of the source; source pixels times SpriteScale gives render-target pixels.
        /// </summary>
        public float SpriteScale { get; private set; }
        /// <summary>
        /// Clear colour of RT2dControl, visible wherever the zoomed source does not cover the image
        /// area.
        /// </summary>
        public Color ControlBgColor;
        public Color BgColor;
        public Color BrushColor;
        public Color ScaleArrowColor;
        public Color ScaleFrameColor;
        /// <summary>
        /// Fit scale recomputed by UpdateImageScale; pinch zoom is kept between MinScale and
        /// MinScale times MaxScale, so MaxScale acts as a multiplier.
        /// </summary>
        public float MinScale = 0;
        public float MaxScale;
        /// <summary>
        /// Extra pixels added to the overlay size when drawing its frame and placing the corner
        /// arrows.
        /// </summary>
        public float FrameDistance = 0;
        public float FadeAnimDuralation;
        public bool IsShowBrushCursor = true;
        /// <summary>
        /// Requests consumed by the next Draw: one re-renders RT2dSourceClip, the other re-renders
        /// RT2dControl.
        /// </summary>
        public bool IsUpdateBlendImageInDraw { get; private set; }
        public bool IsUpdateLayoutInDraw { get; private set; }

        /// <summary>
        /// Move pans the whole view and MoveLayer drags the overlay; both count as move modes here.
        /// </summary>
        private bool IsPaintModeMove => PaintMode == PaintModes.Move || PaintMode == PaintModes.MoveLayer;
        /// <summary>
        /// Paint, PaintMore and Eraser all route touches to the paint view's stroke calls.
        /// </summary>
        private bool IsPaintModePaint => PaintMode == PaintModes.Paint || PaintMode == PaintModes.PaintMore || PaintMode == PaintModes.Eraser;

        #endregion

        #region Object LifeCycle

        /// <summary>
        /// The rectangle is in unscaled units and is scaled during LoadContent; the texture is only
        /// stored, and no overlay is given, so the overlay will come from the demo path or the
        /// picker.
        /// </summary>
        public BlenderComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
        }

        public BlenderComp(Game game, Rectanglef rect, ref Texture2D text2DSource, ref Texture2D text2DBlend) : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
            Text2DBlend = text2DBlend;
        }

        // Initialize MonoGame
        public override void Initialize()
        {
            // DrawableGameComponent.Initialize calls LoadContent, which builds all controls and
            // textures.
            base.Initialize();

        }

        // Load contents.
        protected override void LoadContent()
        {
            // Everything after this line draws with this batch, so it must be fetched first.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            Font = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);

            StringLczBrushSize = Strings.GetString("Brush Size");
            StringLczHardness = Strings.GetString("Hardness");
            StringLczAlpha = Strings.GetString("Opacity");

            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DPoint.SetData(new int[] { -1 });

            EffBlend = LoaddedEffects.BlendingModes;

            // Centre of the source, used to rotate it about its middle in UpdateBlendImage and
            // SaveResult.
            OriginSource = new Vector2(Text2DSource.Width / 2f, Text2DSource.Height / 2f);

            // Must run before ImageBgRectf is computed: it sets ItemsRectf and ComponentsStartY
            // and scales Rectf to device pixels.
            LoadComponents();

            // Height is the scaled top of the control block, less a margin, minus the already
            // scaled Rectf.Y; with ComponentsStartY 500, margin 10, Scale 2 and Rectf.Y 40 it is
            // (490 * 2) - 40 = 940.
            ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);

            // The control render target gets the image area's pixel size, truncated to integers.
            RT2dControl = CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);

            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DFade.SetData(new int[1] { 0 });
            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);

            // ScaleFrameColor is read here, so it must be assigned before the component loads.
            ScaleFrameColorV3 = new Vector3(ScaleFrameColor.R / 255.0f, ScaleFrameColor.G / 255.0f, ScaleFrameColor.B / 255.0f);
            EffCircleOutline = LoaddedEffects.CircleOutline;
            EffCircleOutline.Parameters["Thickness"].SetValue(0.04f);
            EffCircleOutline.Parameters["Zoom"].SetValue(1f);
            EffCircleOutline.Parameters["Alpha"].SetValue(1f);
            EffCircleOutline.Parameters["Color"].SetValue(ScaleFrameColorV3);

            EffRectangleOutLine = LoaddedEffects.RectangleOutLine;
            EffRectangleOutLine.Parameters["feather"].SetValue(0.003f);
            EffRectangleOutLine.Parameters["Color"].SetValue(ScaleFrameColorV3);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
            WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);
            Sizef winSize = WindowSize;
            // Centre of the image area in screen pixels; new overlays are centred on it, and the
            // brush preview and value text are drawn around it.
            ScreenCenter = new Vector2(ImageBgRectf.Width / 2 + ImageBgRectf.X, ImageBgRectf.Height / 2 + ImageBgRectf.Y);

            LastMin = new Vector2((winSize.Width - Text2DSource.Width * SpriteScale) / 2, (winSize.Height - Text2DSource.Height * SpriteScale) / 2);

            // Sets SpriteScale to the fit scale and centres SpritePos; it must come before the
            // overlay is created, which is sized from the FullScreenScaled values.
            UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);

            float toneSize = PlatformSpec.ScaleFrameSize;
            // All four arrows start from the same texture and position; UpdateArrowPosition later
            // gives each its own origin.
            Text2DLTArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", toneSize, ScreenCenter, 0, 1, 1);
            Text2DRTArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", toneSize, ScreenCenter, 0, 1, 1);
            Text2DLBArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", toneSize, ScreenCenter, 0, 1, 1);
            Text2DRBArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", toneSize, ScreenCenter, 0, 1, 1);

            text2d_Mouse = XnaHelper.CreateText2d("Content/ComponentIcons/1x1.png", toneSize, new Vector2(0, 0), 0, 1, 1);

            // The animation objects must exist before the first Update, which reads
            // FAnimationForFade.IsAnimation and V4AnimationForResize.IsAnimation without null
            // checks.
            FAnimationForFade = new FloatAnimation();
            FAnimationForFade.Finished += FAnimationForFade_Finished;
            V4AnimationForResize = new Vector4Animation();

            // The component stays hidden and disabled until the picker returns an image or the
            // fade-in animation starts.
            Enabled = false;
            Visible = false;
            CancelButton.Clicked += CancelButton_Clicked;
            OkButton.Clicked += OkButton_Clicked;

            // Overlay source in priority order: the demo image, then a texture from the
            // constructor, then the platform picker, whose result arrives later through
            // Platform_ImageSelected.
            if (IsDemo) 
            {
                LoadBlendTexture("Content/Textures/DemoImages/304.jpg");
            }
            else if(Text2DBlend != null)
            {
                LoadBlendTexture(Text2DBlend);
            }
            else
            {
                PlatformSpec.ImageSelected += Platform_ImageSelected;
                PlatformSpec.LoadImageFromLibrary(true);
            }
            base.LoadContent();
        }

        private void Platform_ImageSelected(object sender, ImageSelectedEventArgs e)
        {
            // Enabled is set before the checks, so Update and Draw run on every path through this
            // handler.
            Enabled = true;

            // An open-with selection is left alone here.
            if (e.IsOpenWith)
                return;
            // A null texture means no image was chosen: the function menu is asked to show and the
            // component closes itself as if Cancel had been pressed.
            if (e.Text2d != null)
            {
                LoadBlendTexture(e.Text2d);
            }
            else
            {
                GotoFunctionMenu?.Invoke(this, null);
                CancelButton_Clicked(null, null);
            }
        }

        private void LoadBlendTexture(string path)
        {
            // The overlay target size is half the shorter side of the fitted source; its location
            // converts ScreenCenter into coordinates relative to the source's top-left by removing
            // Rectf's location and SpritePos. The last two arguments bound the overlay size
            // between 1/20 of the shorter and twice the longer fitted side.
            float sizeRatio = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 2;
            Vector2 location = -Rectf_Location + ScreenCenter - SpritePos;
            SelectedText2d = XnaHelper.CreateText2d(path, sizeRatio, location, 0, Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20, Math.Max(FullScreenScaledWidth, FullScreenScaledHeight) * 2);

            LoadBlendTexture();
        }
        /// <summary>
        /// Returns the texture unchanged unless its longer side is shorter than the source's
        /// shorter side; then it is redrawn enlarged into a new render target and the input texture
        /// is disposed, so callers must use only the returned texture.
        /// </summary>
        private Texture2D CreateBlendTexture(Texture2D text2d)
        {
            float aspectRatio = (float)text2d.Width / (float)text2d.Height;
            float minSize = Math.Min(Text2DSource.Width, Text2DSource.Height);//ブレンド画像が小さい場合に拡大するための基準サイズです。
            // With a 1200 by 800 source the reference is 800; a 400 by 300 overlay is landscape,
            // so width becomes 800 and height 800 / (4/3) = 600, drawn at scale 2. Square images
            // take the else branch and end up minSize on both sides.
            if (Math.Max(text2d.Width, text2d.Height) < minSize)
            {
                float width = 0;
                float height = 0;
                if (text2d.Width > text2d.Height)
                {
                    width = minSize;
                    height = width / aspectRatio;
                }
                else
                {
                    height = minSize;
                    width = height * aspectRatio;
                }
                RenderTarget2D rt2d = CreateRenderTarget(GraphicsDevice, (int)width, (int)height, RenderTargetUsage.DiscardContents);

                float sc = width / text2d.Width;
                GraphicsDevice.SetRenderTarget(rt2d);
                GraphicsDevice.Clear(Color.Transparent);
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                SBatch.Draw(text2d, Vector2.Zero, null, Color.White, 0, Vector2.Zero, sc, SpriteEffects.None, 0);
                SBatch.End();
                GraphicsDevice.SetRenderTarget(null);

                // Ownership passes here: the input is disposed, and when it is Text2DBlend that
                // field now refers to a disposed texture.
                text2d.Dispose();
                text2d = null;
                return rt2d;
            }
            return text2d;
        }
        private void LoadBlendTexture(Texture2D text2d)
        {
            // Small overlays are enlarged first so the overlay is never cut from fewer pixels than
            // the source's shorter side.
            text2d = CreateBlendTexture(text2d);

            //サイズ、位置を調整します。
            float sizeRatio = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 2;
            Vector2 location = -Rectf_Location + ScreenCenter - SpritePos;

            // Placement and size bounds match the path-based overload, so both entry points give
            // the same starting layout.
            SelectedText2d = XnaHelper.CreateText2d(text2d, sizeRatio, location, 0, Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20, Math.Max(FullScreenScaledWidth, FullScreenScaledHeight) * 2);

            LoadBlendTexture();
        }
        /// <summary>
        /// Runs once an overlay exists: it sizes RT2dSourceClip, creates and configures the paint
        /// view that holds the mask, shows the before/after button, and puts the UI into Move Blend
        /// mode.
        /// </summary>
        private void LoadBlendTexture()
        {
            //ブレンドテクスチャ用の調整用レンダーターゲットです。作成します。
            RT2dSourceClip = CreateRenderTarget(GraphicsDevice, SelectedText2d.Texture2D.Width, SelectedText2d.Texture2D.Height, RenderTargetUsage.DiscardContents);

            Texture2D src = SelectedText2d.Texture2D;
            float width = src.Width;
            float height = src.Height;
            float scale = 1;
            // Example: a 600 by 400 overlay with a limit of 1024 lowers the limit to 600, giving a
            // 600 by 400 paint view (600 / 1.5 for the shorter side) and PaintViewScale 1.
            if (width < PaintViewMaxSize && height < PaintViewMaxSize)
            {
                PaintViewMaxSize = Math.Max(width, height);
            }

            if (height > width)
            {
                scale = height / width;
                PaintViewSize = new Sizef(PaintViewMaxSize / scale, PaintViewMaxSize);
            }
            else
            {
                scale = width / height;
                PaintViewSize = new Sizef(PaintViewMaxSize, PaintViewMaxSize / scale);
            }
            PaintViewScale = (float)width / PaintViewSize.Width;

            // Small preview rectangle that keeps the overlay's aspect; a 600 by 400 overlay gives
            // 150 by 100, so PaintViewRectScale becomes (150 * Scale / 600, 100 * Scale / 400).
            Rectanglef rect = new Rectanglef(6, 6, 150, 150 * (height / width));
            PaintViewRectScale = new Vector2(rect.Width * PlatformSpec.Scale / width, rect.Height * PlatformSpec.Scale / height);
            // BrushScale relates paint-view pixels to overlay pixels; IsManuallyUpdate and the
            // hidden state leave all display to this component, which samples RT2dPaintBackup.
            PaintView = new UIPaintView(Game, rect, PaintViewSize)
            {
                BrushScale = PaintViewSize.Width / SelectedText2d.Texture2D.Width,
                IsManuallyUpdate = true,
                IsInitWithFadeAnimation = false,
                Text2DPaint = null,
                BgColor = Color.White,
                ControlBgColor = Color.White,
                MinScale = 1,
                MaxScale = PlatformSpec.MaxScale,
                Hardness = HardnessValue,
                BrushSize = BrushSizeValue,
                MaxBrushSizeRatio = MaxBrushSizeRatio,
                FadeAnimDuralation = 1,

            };
            PaintView.DrawOrder = 100;
            Game.Components.Add(PaintView);
            PaintView.Initialize();
            PaintView.IsVisible = false;
            BrushColor = Color.Black;
            // The brush starts black in Remove mode, matching the Wipe function, until a function
            // selection changes it.
            PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Remove);


            // Asks the next Draw to fill RT2dSourceClip from the source before the first composite
            // is drawn.
            IsUpdateBlendImageInDraw = true;

            SwitchFuncButtons.SetSelectedIndex(1);

            BtnBeforeAfter.Visible = true;
            BtnBeforeAfter.Enabled = true;
            IsUpdateLayoutInDraw = true;

            if (IsInitWithFadeAnimation)
            {
                FadeOpenAnimation();
            }
            // The handler is attached only now because it calls into PaintView, which did not
            // exist earlier; it is then called directly so PaintMode becomes MoveLayer without
            // waiting for a user event.
            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;
            SwitchFuncButtons_ItemSelected(null, new ItemSelectedEventArgs
            {
                Index = 1,
                LastIndex = 0
            });
        }
        /// <summary>
        /// Lays out every child control in unscaled units relative to ItemsRectf and
        /// ComponentsStartY, adds each to Game.Components with a rising DrawOrder, and finally
        /// scales Rectf and ItemsRectf to device pixels.
        /// </summary>
        private void LoadComponents()
        {
            ItemsRectf = new Rectanglef(
                Padding.Left + Rectf.X,
                Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right),
                Rectf.Height - (Padding.Top + Padding.Bottom));

            float panelHeight = PlatformSpec.PanelHeight;
            float sliderHeight = PlatformSpec.SliderHeight;
            float itemsMargin = PlatformSpec.ItemsMargin;
            float itemsCornerRadius = PlatformSpec.ItemsCornerRadius;

            // Bottom block height, from the bottom of ItemsRectf upward: four margins, the
            // function switch, the opacity slider, the blend list at two thirds of a slider
            // height, and the mask list at three quarters of a panel height.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height -
            (itemsMargin * 4 + panelHeight + sliderHeight + sliderHeight / 1.5f + panelHeight * 1.5f / 2);

            #region .. 0.左と右上に配置する Cancel と Ok ボタンを作成します。..

            // The cancel button is shifted left of ItemsRectf by half a panel height times the
            // corner radius.
            Rectanglef cancelButtonRectf = new Rectanglef(ItemsRectf.X + -panelHeight / 2 * itemsCornerRadius, ComponentsStartY, panelHeight, panelHeight);

            CancelButton = new UIButtonView(Game, cancelButtonRectf, SwitchModes.TextAndIcon, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.Icon, "")
            {
                IsBackButton = true,
                CornerRadius = itemsCornerRadius,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.15f,
                IconCenterIsCornerRadius = true,

                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            CancelButton.Initialize();
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            // Both buttons start disabled and hidden; ComponentOpenAnimation brings them in, and
            // the OK button is left out in demo mode.
            CancelButton.DrawOrder = 101;
            Game.Components.Add(CancelButton);

            Rectanglef okButtonRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight, ComponentsStartY, panelHeight, panelHeight);
            OkButton = new UIButtonView(Game, okButtonRectf, SwitchModes.TextAndIcon, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.Icon, "")
            {
                CornerRadius = itemsCornerRadius,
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

            #endregion

            #region .. 1.機能切り換えようのスイッチを作成します。..
            string lcz_Move = Strings.GetString("Move");
            List<string> switchTexts = new List<string>
            {
                lcz_Move,
                lcz_Move+ " " + Strings.GetString("Blend"),

                Strings.GetString("Apply"),
                Strings.GetString("Wipe"),
                Strings.GetString("Settings"),
            };
            List<string> paths = new List<string>
            {
               "Content/ComponentIcons/MultiTouch.png",
               "Content/ComponentIcons/MultiTouch.png",

               "Content/ComponentIcons/Apply.png",
               "Content/ComponentIcons/Wipe.png",
               "Content/ComponentIcons/CompSettings.png",
            };

            // Each of the five function entries gets one panel height of width; the sliders reuse
            // this width so the columns line up.
            float switchWidth = switchTexts.Count * panelHeight;

            Rectanglef functionButtonsRectf = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2 - switchWidth / 2,
                ComponentsStartY, switchWidth, panelHeight);

            SwitchFuncButtons = new UISwitchView(Game, functionButtonsRectf, switchTexts, paths, 0)
            {
                BorderThickness = 1 * PlatformSpec.Scale,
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

            #region .. 2.透明度スライダーを作成します。..

            float sliderWidth = switchWidth;
            // The opacity slider sits one margin below the function switch.
            float opacitySliderPosY = ComponentsStartY + panelHeight + PlatformSpec.ItemsMargin;
            Rectanglef opasitySliderRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2, opacitySliderPosY, sliderWidth, sliderHeight);

            SliderOpacity = new UISliderView(Game, opasitySliderRectf, 0.3f, 1, OpacityValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Opacity"),
                CornerRadius = 1f,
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
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderOpacity.Initialize();
            SliderOpacity.DrawOrder = 104;
            Game.Components.Add(SliderOpacity);
            SliderOpacity.TouchCaptureStarted += SliderOpacity_TouchCaptureStarted;
            SliderOpacity.TouchCaptureFinished += SliderOpacity_TouchCaptureFinished;
            #endregion

            #region .. 3.ブレンディングリストビュー・マスクリストビューを作成します。..

            float listViewPosY = opacitySliderPosY + sliderHeight + PlatformSpec.ItemsMargin;

            List<string> ListViewTexts = new List<string>();

            // Built from enum names so list order and enum order stay the same.
            foreach (var item in Enum.GetNames(typeof(BlendingModes)))
            {
                ListViewTexts.Add(item.ToString());
            }
            float itemsMarginLeft = 0;
            float itemHeight = sliderHeight * 0.6667f;
            // itemsMarginLeft is 0 here, so the item width is panelHeight * 1.192.
            float itemWidth = (panelHeight + itemsMarginLeft * 5) * 1.192f;
            Rectanglef rlistViewBlendRectf =
                new Rectanglef(ItemsRectf.X, listViewPosY, ItemsRectf.Width, itemHeight);
            ListViewBlendingModes = new UIListView_Texture(Game, rlistViewBlendRectf, ListViewTexts, null, 0)
            {
                FullText = " LinearDodge ",
                AnimationBlurEffect = PlatformSpec.AnimationBlurEffect,
                IsUnselectItemIsPointOutSide = false,
                TextCenter = 2,
                IconCenter = 2,
                IconScale = 1,
                BorderThickness = 0 * PlatformSpec.Scale,
                ItemsCornerRadius = 0.5f,
                MaxDuralation = 0.5f,
                ItemLeftMargin = 2 * PlatformSpec.Scale,
                ItemSize = new Sizef(itemWidth * PlatformSpec.Scale, itemHeight * PlatformSpec.Scale),
                ItemBorderMode = ItemBorderModes.Item,
                SliderSelectMode = SliderSelectModes.Manual,
                SliderTransformMode = SliderTransformModes.Zero,

                ItemBgColor = PlatformSpec.UIItemsBgColor,
                ItemSelectedBgColor = PlatformSpec.UIThumbColor,
                ControlBgColor = Color.Transparent,
                TextColor = Color.FromNonPremultiplied(77, 77, 77, 255),
                DrawOrder = 105
            };
            ListViewBlendingModes.Initialize();
            Game.Components.Add(ListViewBlendingModes);

            // The mask list sits one margin below the blend mode list.
            listViewPosY += rlistViewBlendRectf.Height + PlatformSpec.ItemsMargin;

            float listViewMaskWidth = ItemsRectf.Width;

            itemWidth = panelHeight * 1.5f / 2;
            itemHeight = panelHeight * 1.5f / 2;

            Rectanglef complexListViewRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - listViewMaskWidth / 2, listViewPosY, listViewMaskWidth, itemHeight);
            // Mask files, one per thumbnail cell; the grid below assumes their order matches the
            // cells of the thumbnail sheet.
            MaskPaths = PlatformSpec.GetFiles("Content/Textures/Mask/Flatten", true);

            List<Texture2D> text2ds = new List<Texture2D>();

            // The sheet is cut into an 8 by 6 grid of equal cells, read row by row; for 20 masks
            // rows 0 and 1 give 16 cells and row 2 gives 4, after which every inner loop stops at
            // once.
            int xframe = 8;
            int yframe = 6;
            int thumbCount = MaskPaths.Length;
            Texture2D thumbs = null;
            LoadTexture(out thumbs, "Content/Textures/Mask/thumb.png");

            int thumbWidth = thumbs.Width / xframe;
            int thumbHeight = thumbs.Height / yframe;
            int thumbsCounter = 0;
            for (int y = 0; y < yframe; y++)
            {
                for (int x = 0; x < xframe; x++)
                {
                    if (thumbsCounter == thumbCount)
                    {
                        break;
                    }
                    RenderTarget2D rt2d = XnaHelper.CreateRenderTarget(GraphicsDevice, thumbWidth, thumbHeight, RenderTargetUsage.DiscardContents);
                    GraphicsDevice.SetRenderTarget(rt2d);
                    GraphicsDevice.Clear(Color.Transparent);

                    SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                    // Drawing the whole sheet shifted by minus the cell offset into a cell-sized
                    // target keeps only that cell.
                    SBatch.Draw(thumbs, new Vector2(-x * thumbWidth, -y * thumbHeight), Color.White);
                    SBatch.End();

                    text2ds.Add(rt2d);
                    thumbsCounter++;
                }
            }
            // The default target is restored only after the loop, and the sheet is disposed once
            // every cell has been copied.
            GraphicsDevice.SetRenderTarget(null);
            thumbs.Dispose();
            thumbs = null;

            // One empty title per mask, so the mask list shows thumbnails only.
            string[] theme = new string[MaskPaths.Length];
            for (int i = 0; i < theme.Length; i++)
            {
                theme[i] = "";
            }

            ListViewMask = new UIListView_TextureList(Game, complexListViewRectf, theme, text2ds, -1)
            {

                FullText = "Light Leaks 999999",
                AnimationBlurEffect = PlatformSpec.AnimationBlurEffect,
                IsUnselectItemIsPointOutSide = false,
                TextCenter = 1,
                IconCenter = 2,
                IconScale = 1,
                BorderThickness = 0 * PlatformSpec.Scale,
                ItemsCornerRadius = 0f,
                MaxDuralation = 0.5f,
                ItemLeftMargin = itemsMargin * 1.25f * PlatformSpec.Scale,
                ItemSize = new Sizef(itemWidth * PlatformSpec.Scale, itemHeight * PlatformSpec.Scale),
                ItemBorderMode = ItemBorderModes.Item,
                SliderSelectMode = SliderSelectModes.Near,
                SliderTransformMode = SliderTransformModes.Zero,

                ItemBgColor = Color.Transparent,
                ItemSelectedBgColor = PlatformSpec.UIThumbColor,
                ControlBgColor = PlatformSpec.UIItemsBgColor,
                TextColor = Color.Transparent,
                DrawOrder = 105
            };

            ListViewMask.Initialize();
            Game.Components.Add(ListViewMask);

            #endregion

            #region .. 3.ブラシの設定のUI..

            // The settings controls stack upward from just above ComponentsStartY: alpha nearest
            // the bottom block, then hardness, then size, then the mask buttons; listViewPosY now
            // holds the growing upward offset.
            float itemsMargin2 = PlatformSpec.ItemsMargin;
            listViewPosY = itemsMargin2;
            Rectanglef brushSliderAlphaRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2, ComponentsStartY - sliderHeight - listViewPosY, sliderWidth, sliderHeight);

            // Range 1 to 100; the value is cut to an integer when read back in
            // SliderBrushAlphaChanged.
            SliderBrushAlpha = new UISliderView(Game, brushSliderAlphaRectf, 1, 100, BrushAlphaValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Opacity"),
                CornerRadius = 1f,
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
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderBrushAlpha.Initialize();
            SliderBrushAlpha.DrawOrder = 106;
            Game.Components.Add(SliderBrushAlpha);
            // The three brush sliders share one pair of handlers that show the brush preview while
            // any of them is held.
            SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;


            //ブラシのハードネス
            listViewPosY += PlatformSpec.ItemsMargin + sliderHeight;
            Rectanglef brushSliderBlurRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2, ComponentsStartY - sliderHeight - listViewPosY, sliderWidth, sliderHeight);

            SliderHardness = new UISliderView(Game, brushSliderBlurRectf, 0, 1, HardnessValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Hardness"),
                CornerRadius = 1f,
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
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderHardness.Initialize();
            SliderHardness.DrawOrder = 107;
            Game.Components.Add(SliderHardness);
            SliderHardness.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderHardness.TouchCaptureFinished += Slider_TouchCaptureFinished;

            //ブラシのサイズ
            listViewPosY += PlatformSpec.ItemsMargin + sliderHeight;
            Rectanglef brushSliderSizeRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2, ComponentsStartY - sliderHeight - listViewPosY, sliderWidth, sliderHeight);

            SliderBrushSize = new UISliderView(Game, brushSliderSizeRectf, BrushSizeMin, 1, BrushSizeValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Brush Size"),
                CornerRadius = 1f,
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
                CenterTextColor = PlatformSpec.UISliderTextColor
            };

            SliderBrushSize.Initialize();
            SliderBrushSize.DrawOrder = 108;
            Game.Components.Add(SliderBrushSize);
            SliderBrushSize.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushSize.TouchCaptureFinished += Slider_TouchCaptureFinished;

            // The mask button row is one panel height tall and sits one margin above the size
            // slider.
            listViewPosY += PlatformSpec.ItemsMargin + panelHeight;
            Rectanglef clearButtonsRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2, ComponentsStartY - sliderHeight - listViewPosY, sliderWidth, panelHeight);

            List<string> clearTextTexts = new List<string>
            {
                Strings.GetString("Invert"),
                Strings.GetString("Clear"),
                Strings.GetString("Fill"),
            };
            List<string> clearPaths = new List<string>
            {
                "Content/ComponentIcons/Invert.png",
                "Content/ComponentIcons/Clear.png",
                "Content/ComponentIcons/Fill.png",
            };
            SwitchMaskButtons = new UISwitchButtonView(Game, clearButtonsRectf, clearTextTexts, clearPaths, -1)
            {
                BorderThickness = 1 * PlatformSpec.Scale,
                CornerRadius = 0.7f,
                ThumbScale = 1f,
                TextScaleHeightRatio = 0.18f,

                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.TextAndIcon,
                BorderMode = BorderModes.Single,
                UnselectItemAfterMouseCaptureFinished = true,

                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                TextColor = PlatformSpec.UITextColor
            };
            SwitchMaskButtons.Initialize();
            SwitchMaskButtons.DrawOrder = 109;
            Game.Components.Add(SwitchMaskButtons);

            SwitchMaskButtons.ItemSelected += SwitchMaskButtons_ItemSelected;

            #endregion

            #region .. 002-1.ビフォー/アフター用ボタンを作成します。..
            // Top-right corner of Rectf, still unscaled at this point; holding the button hides
            // the blended overlay so the original shows.
            Rectanglef beforeAfterButtonRectf = new Rectanglef(
                Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin),
                Rectf.Y + PlatformSpec.ItemsMargin,
                PlatformSpec.BeforeAfterButtonSize,
                PlatformSpec.BeforeAfterButtonSize);

            BtnBeforeAfter = new UIButtonView(Game, beforeAfterButtonRectf, SwitchModes.TextAndIcon, "Content/ComponentIcons/BeforeAfter.png", null, ButtonContentModes.Icon, "")
            {
                CornerRadius = 1f,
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
            BtnBeforeAfter.Enabled = false;
            BtnBeforeAfter.Visible = false;
            BtnBeforeAfter.DrawOrder = 300;
            #endregion

            // From here on Rectf and ItemsRectf are in device pixels, while every child control
            // above was laid out in unscaled units.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            ComponentOpenAnimation();

            // The settings controls stay disabled until the Settings function opens them with
            // SettingOpenAnimation.
            SwitchMaskButtons.Enabled = false;
            SliderBrushSize.Enabled = false;
            SliderHardness.Enabled = false;
            SliderBrushAlpha.Enabled = false;
        }

        /// <summary>
        /// Each control slides up from below the screen (offset equals screen height minus its Y)
        /// to its place while its scale grows from 0 to 1 with an elastic ease.
        /// </summary>
        private void ComponentOpenAnimation()
        {
            SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);

            if (!IsDemo)
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);

            SliderOpacity.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y), Vector2.Zero, Duralation, Delay);
            ListViewBlendingModes.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - ListViewBlendingModes.Rectf.Y), Vector2.Zero, Duralation, Delay);
            ListViewMask.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - ListViewMask.Rectf.Y), Vector2.Zero, Duralation, Delay);

        }

        /// <summary>
        /// Reverses the open animation in a fixed 0.4 seconds with hide and dispose set, so each
        /// control removes itself when done; controls never animated in (the demo OK button, a
        /// before/after button without overlay, settings controls with the page closed) are
        /// unloaded directly. The component then fades out and unloads itself when the fade ends.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float dr = 0.4f;
            SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), dr, Delay, true, true);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), dr, Delay, true, true);
            }
            else
            {
                OkButton.Unload();
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), dr, Delay, true, true);
            SliderOpacity.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y), dr, Delay, true, true);
            ListViewBlendingModes.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - ListViewBlendingModes.Rectf.Y), dr, Delay, true, true);
            ListViewMask.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - ListViewMask.Rectf.Y), dr, Delay, true, true);
            if (SelectedText2d != null)
            {
                BtnBeforeAfter.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - ListViewMask.Rectf.Y), dr, Delay, true, true);
            }
            else
            {
                BtnBeforeAfter.Unload();
            }
            // With the Settings page open its controls slide out and dispose; otherwise they are
            // unloaded at once.
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation(true);
            }
            else
            {
                SliderBrushSize.Unload();
                SliderHardness.Unload();
                SliderBrushAlpha.Unload();
                SwitchMaskButtons.Unload();
            }
            FadeCloseAnimation();
        }

        /// <summary>
        /// Same slide-in as the main controls; called each time the Settings function is chosen.
        /// </summary>
        private void SettingOpenAnimation()
        {
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);

        }
        /// <summary>
        /// Leaving Settings normally only hides these controls (isDispose false) so the page can
        /// open again; passing true removes them for good.
        /// </summary>
        private void SettingCloseAnimation(bool isDispose = false)
        {
            float dr = 0.4f;
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), dr, Delay, true, isDispose);
            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), dr, Delay, true, isDispose);
            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), dr, Delay, true, isDispose);
            SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y), dr, Delay, true, isDispose);
        }

        /// <summary>
        /// UpdateLayout leaves out the blended overlay while the button is held, so redrawing on
        /// press and on release flips between before and after.
        /// </summary>
        private void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        private void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        private void SliderOpacity_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsDrawValues = true;
        }
        private void SliderOpacity_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsDrawValues = false;
        }

        private void Slider_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsShowBrushSize = false;
        }

        private void Slider_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsShowBrushSize = true;
            PrepareDrawValues();
        }

        /// <summary>
        /// Hardness is shown as a percentage and alpha as an integer; the scale makes the three
        /// lines as tall as three on-screen text lines, so a measured height of 90 with text height
        /// 20 gives 60 / 90 = 0.667.
        /// </summary>
        private void PrepareDrawValues()
        {
            DrawValues = StringLczBrushSize + BrushCursorSize.Width.ToString(" 0. px") + "\n"
               + StringLczHardness + (PaintView.Hardness * 100).ToString(" 0") + "\n"
               + StringLczAlpha + BrushAlphaValue.ToString(" 0");

            float diPos = 3f;
            FullTextSize = Font.MeasureString(DrawValues);
            TextScale = (PlatformSpec.OnScreenTextHeight * diPos) / FullTextSize.Y;
            TextSize = FullTextSize * TextScale;
            // Half the unscaled size; DrawText uses only its X, which centres the text
            // horizontally on the given point.
            TextSizeOrigin = FullTextSize / 2;
        }

        /// <summary>
        /// PrepareDrawValues runs before the new size is stored, so the values text is built from
        /// the current brush state.
        /// </summary>
        private void SliderBrushSizeChanged()
        {
            PrepareDrawValues();
            BrushSizeValue = SliderBrushSize.Value;
            PaintView.UpdateBrush(HardnessValue, BrushSizeValue);
        }
        private void SliderBrushAlphaChanged()
        {
            PrepareDrawValues();
            // The float value is cut, so 42.7 becomes 42; Update compares this integer with the
            // float slider value on the next poll.
            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Null);
        }
        private void SliderHardnessChanged()
        {
            PrepareDrawValues();
            HardnessValue = SliderHardness.Value;
            PaintView.UpdateBrush(HardnessValue, BrushSizeValue);
        }
        private void SliderOpacityChanged()
        {
            OpacityValue = SliderOpacity.Value;
            IsUpdateLayoutInDraw = true;
        }
        /// <summary>
        /// Replaces the whole mask with the chosen mask image: the mask target is cleared to black
        /// and the image is drawn centred and scaled to fit, so uncovered bands stay black. A 1000
        /// by 1000 mask on a 600 by 400 target scales by 0.4 to 400 by 400, leaving 100 pixels of
        /// black on each side.
        /// </summary>
        private void ListViewTextures_SelectedIndexChanged()
        {
            Texture2D tex2d = null;
            // Unselecting the list afterwards makes Update see -1 as a change and call here again;
            // this guard turns that call into a no-op.
            if (ListViewMask.SelectedIndex == -1) return;
            XnaHelper.LoadTexture(out tex2d, MaskPaths[ListViewMask.SelectedIndex]);

            //PaintViewのマスクテクスチャを作成するのでRenderTargetの描画内容は消します。
            GraphicsDevice.SetRenderTarget(PaintView.RT2dPaintBackup);
            GraphicsDevice.Clear(Color.Black);

            float texWidth = tex2d.Width;
            float texHeight = tex2d.Height;

            float paintWidth = PaintView.RT2dPaintBackup.Width;
            float paintHeight = PaintView.RT2dPaintBackup.Height;
            float paintScale = Math.Min(paintWidth / texWidth, paintHeight / texHeight);

            Vector2 drawPos = new Vector2(paintWidth / 2, paintHeight / 2);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(tex2d, drawPos, null, Color.White, 0, new Vector2(tex2d.Width / 2f, tex2d.Height / 2f), paintScale, SpriteEffects.None, 0);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            // The loaded file texture is disposed; only its copy in the mask target remains.
            tex2d.Dispose();
            tex2d = null;

            IsUpdateLayoutInDraw = true;
            // Clearing the selection lets the same mask be chosen again later.
            ListViewMask.UnSelect();
        }

        private void ListViewBlendingModes_SelectedIndexChanged()
        {
            // The cast through byte matches the (byte) comparison Update uses to spot a changed
            // selection.
            BlendingMode = (BlendingModes)(byte)ListViewBlendingModes.SelectedIndex;
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Invert, Clear to black and Fill with white act directly on the mask. Clear and Fill also
        /// change the function that Update returns to from Settings, to Move Blend and Apply
        /// respectively, except when Move was the function in use.
        /// </summary>
        private void SwitchMaskButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            switch (e.Index)
            {
                case 0:
                    PaintView.Invert();
                    IsUpdateLayoutInDraw = true;
                    break;
                case 1:
                    PaintView.Clear(Color.Black);
                    IsUpdateLayoutInDraw = true;
                    if (LastSelectedIndex != 0)
                    {
                        LastSelectedIndex = 1;
                    }
                    break;
                case 2:
                    PaintView.Clear(Color.White);
                    IsUpdateLayoutInDraw = true;
                    if (LastSelectedIndex != 0)
                    {
                        LastSelectedIndex = 2;
                    }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Function index that Update restores when the user touches above the Settings page;
        /// Settings itself never writes it, so it keeps the function used before Settings opened.
        /// </summary>
        private int LastSelectedIndex = 0;

        /// <summary>
        /// Maps switch indices to paint modes: 0 Move, 1 MoveLayer, 2 Paint with a white brush in
        /// Add mode, 3 Eraser with a black brush in Remove mode, 4 Settings. Leaving index 4 first
        /// slides the Settings page out.
        /// </summary>
        private void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            SwitchButtonIndex = e.Index;
            if (e.Index != 4 && e.LastIndex == 4)
            {
                SettingCloseAnimation();
            }
            switch (e.Index)
            {
                case 0:
                    {
                        PaintMode = PaintModes.Move;
                        LastSelectedIndex = 0;
                        break;
                    }
                case 1:
                    {
                        PaintMode = PaintModes.MoveLayer;
                        LastSelectedIndex = 1;
                        break;
                    }
                case 2:
                    {
                        PaintMode = PaintModes.Paint;
                        BrushColor = Color.White;
                        PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Add);
                        LastSelectedIndex = 2;
                        break;
                    }
                case 3:
                    {
                        BrushColor = Color.Black;
                        PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Remove);

                        PaintMode = PaintModes.Eraser;
                        LastSelectedIndex = 3;
                        break;
                    }
                case 4:
                    {
                        PaintMode = PaintModes.Settings;
                        SettingOpenAnimation();
                        break;
                    }
            }
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// The overlay being positioned and blended; null until an overlay is loaded, and Unload
        /// releases it together with the paint view and RT2dSourceClip.
        /// </summary>
        private Text2d SelectedText2d;
        Vector2 LastMin;
        Sizef WindowSize;
        /// <summary>
        /// Centre of the image area in screen pixels, set in LoadContent.
        /// </summary>
        Vector2 ScreenCenter;

        /// <summary>
        /// Resets the edit to its starting state: the overlay is re-centred, unrotated and scaled
        /// so its longer side equals half the fitted source's shorter side; the mask is filled
        /// white; blend mode, opacity and function go back to their first settings.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;
            }

            float sizeRatio = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 2;
            Vector2 location = -Rectf_Location + ScreenCenter - SpritePos;
            SelectedText2d.Position = location;
            SelectedText2d.Rotation = 0;
            // Example: a fitted source of 800 by 600 gives sizeRatio 300, so a 1200 by 900 overlay
            // gets scale 0.25 and shows at 300 by 225.
            float clipScale = sizeRatio / Math.Max(SelectedText2d.Texture2D.Width, SelectedText2d.Texture2D.Height);
            SelectedText2d.Scale = new Vector2(clipScale, clipScale);
            UpdateArrowPosition();

            SwitchFuncButtons.SetSelectedIndex(1);
            ListViewBlendingModes.SelectValue(0, true);
            ListViewMask.SelectValue(-1, 0.1f);
            PaintView.Clear(Color.White);
            SliderOpacity.SelectValue(1, true);
            UpdateBlendImage();
            IsUpdateLayoutInDraw = true;              
        }

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            // Detaching first keeps a second click during the close animation from starting the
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
            // Saving must happen before the close animations, which end in Unload and release the
            // paint view and render targets that SaveResult reads.
            SaveResult();

            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation();
            }
        }

        /// <summary>
        /// Swaps the overlay's texture for the scale-frame image while keeping its position,
        /// rotation and displayed size; the new scale is the smaller of the two size ratios, so a
        /// different aspect fits inside the old bounds.
        /// </summary>
        public void UpdateSelectedTexture()
        {
            Vector2 position = SelectedText2d.Position;
            float rotation = SelectedText2d.Rotation;
            Sizef size = new Sizef(SelectedText2d.Texture2D.Width * SelectedText2d.Scale.X, SelectedText2d.Texture2D.Height * SelectedText2d.Scale.Y);
            SelectedText2d.Unload();
            SelectedText2d = null;


            SelectedText2d = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", 1f, position, 0,
                   Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20, Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 1.2f);

            SelectedText2d.Rotation = rotation;
            float aspectRatio = Math.Min(size.Width / SelectedText2d.Texture2D.Width, size.Height / SelectedText2d.Texture2D.Height);
            Vector2 scaleNew = new Vector2(aspectRatio, aspectRatio);
            SelectedText2d.Scale = scaleNew;
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Without animation the rectangle (unscaled units) is applied at once: image area and
        /// control target are rebuilt, the source is refitted and re-centred, and the overlay and
        /// arrows are rescaled by the change in fit scale. With animation a 0.5 second tween from
        /// the current rectangle is started, and Update feeds each step back here.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
        {
            if (!animated)
            {
                Rectf = rectf.Scale(PlatformSpec.Scale);
                ItemsRectf = new Rectanglef(
                    Padding.Left + Rectf.X,
                    Padding.Top + Rectf.Y,
                    Rectf.Width - (Padding.Left + Padding.Right),
                    Rectf.Height - (Padding.Top + Padding.Bottom));


                // The control target must match the new image area, so the old one is disposed and
                // a new one created.
                RT2dControl.Dispose();
                RT2dControl = null;
                ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);
                RT2dControl = CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);

                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;

                float lastSpriteScale = SpriteScale;
                UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);

                SelectedText2d.MinSize = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20;
                SelectedText2d.MaxSize = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 1.2f;

                // Example: a fit scale going from 0.5 to 0.75 multiplies overlay position, overlay
                // scale and arrow positions by 1.5, keeping the overlay on the same part of the
                // source.
                if (SpriteScale != lastSpriteScale)
                {
                    ApplyZoom(lastSpriteScale, SpriteScale);
                }

                //それでは、ビットマップを準備し、新しいフレームの境界で再描画します
                UpdateLayout();
            }
            else
            {
                Rectanglef lastRectf = GetRectf();
                V4AnimationForResize.Init(new Vector4(lastRectf.X, lastRectf.Y, lastRectf.Width, lastRectf.Height), new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height), Linear.EaseNone, 0.5f);
            }
        }

        public void FadeOpenAnimation()
        {
            // Fade runs from 1 to 0 while the component becomes visible and starts taking input.
            Visible = true;
            Enabled = true;
            FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation);
        }

        public void FadeCloseAnimation()
        {
            Enabled = true;
            Enabled = true;
            // Marking the component as disposing makes Update stop handling input while the fade
            // runs; the fade's end then triggers Unload.
            IsDisposing = true;
            FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation);
        }

        private void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            // After a closing fade Fade is near 1 and the component unloads; after an opening fade
            // it is near 0 and nothing happens.
            if (Fade > 0.5f)
            {
                Unload();
            }
        }

        /// <summary>
        /// Divides by PlatformSpec.Scale to return Rectf in the unscaled units ReSize expects, used
        /// as the start of an animated resize.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(
                Rectf.X / PlatformSpec.Scale,
                Rectf.Y / PlatformSpec.Scale,
                Rectf.Width / PlatformSpec.Scale,
                Rectf.Height / PlatformSpec.Scale);
        }


        public float ConvertToRadian(float degree)
        {
            // The constant is pi / 180, so 90 degrees gives about 1.5708 radians.
            return degree * 0.017453292f;
        }

        /// <summary>
        /// While the slide animation runs, a scale value above zero gives a matrix that scales
        /// about the top centre of Rectf and then adds the slide offset; a zero value gives
        /// translation only. When the animation ends, the hide and dispose flags decide whether the
        /// component hides or unloads.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float f = 0;
                if (ScaleAnimation.IsAnimation)
                    f = ScaleAnimation.Update(gameTime);
                if (f != 0)
                {
                    Vector2 v = TransformAnimation.Update(gameTime);
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
                    Matrix.CreateScale(new Vector3(f, f, 1)) *
                    Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) *
                    Matrix.CreateTranslation(new Vector3(v.X, v.Y, 0));
                }
                else
                {
                    Vector2 fth = TransformAnimation.Update(gameTime);
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(fth, 1));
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

        private Vector2Animation TransformAnimation;
        private FloatAnimation ScaleAnimation;

        private bool IsHide;
        private bool IsDispose;

        /// <summary>
        /// Ignored once the component is disposing; a call with isDispose sets that state itself,
        /// so later calls are ignored too. Each call creates new animation objects, and the
        /// component becomes enabled and visible for the animation.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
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
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }

        /// <summary>
        /// ゲーム情報の更新、計算、取得をします。
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // Component and fade animations advance before the disposing check, so closing
            // animations can finish after input handling has stopped.
            if (IsComponentAnimation)
                ComponentAnimation(gameTime);
            if (FAnimationForFade.IsAnimation)
            {
                Fade = FAnimationForFade.Update(gameTime);
            }
            if (IsDisposing) return;
            if (V4AnimationForResize.IsAnimation)
            {
                Vector4 v = V4AnimationForResize.Update(gameTime);
                ReSize(new Rectanglef(v.X, v.Y, v.Z, v.W));
            }
            // The cursor size is rebuilt only when the paint view reports a brush change.
            if (IsShowBrushCursor && PaintView != null && PaintView.IsBrushSizeChanged)
            {
                CreateBrushCursor();
            }

            // Mask selections are detected by polling rather than events: any change, including
            // the return to -1 after UnSelect, reaches the handler once.
            if (ListViewMask.SelectedIndex != ListViewSelectedIndex)
            {
                ListViewSelectedIndex = ListViewMask.SelectedIndex;
                ListViewTextures_SelectedIndexChanged();
            }

            if (ListViewBlendingModes.SelectedIndex != (byte)BlendingMode)
            {
                ListViewBlendingModes_SelectedIndexChanged();
            }
            // Each slider is polled only while held or still animating, and only a value that
            // differs from the cached one is applied.
            if ((SliderOpacity.IsTouchCaptured || SliderOpacity.TAnimation.IsAnimation))
            {
                if (OpacityValue != SliderOpacity.Value)
                {
                    SliderOpacityChanged();
                }
            }
            if ((SliderBrushSize.IsTouchCaptured || SliderBrushSize.TAnimation.IsAnimation))
            {
                if (BrushSizeValue != SliderBrushSize.Value)
                {
                    SliderBrushSizeChanged();
                }
            }
            if ((SliderBrushAlpha.IsTouchCaptured || SliderBrushAlpha.TAnimation.IsAnimation))
            {
                if (BrushAlphaValue != SliderBrushAlpha.Value)
                {
                    SliderBrushAlphaChanged();
                }
            }
            if ((SliderHardness.IsTouchCaptured || SliderHardness.TAnimation.IsAnimation))
            {
                if (HardnessValue != SliderHardness.Value)
                {
                    SliderHardnessChanged();
                }
            }

            // The touch snapshot is handled only when LoaddedEffects holds a new one; otherwise
            // the method returns here, skipping touch handling and base.Update. The -1 start makes
            // the first snapshot always count.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            else
                return;

            TCollection = LoaddedEffects.TCollection;

            //マスク用のスライダーなどが表示されている画面から切り替わった場合にLastSelectedIndexを実行するため
            if (!IsShowBrushSize && !IsDontTouch && TCollection.Count > 0 && SwitchButtonIndex == 4)
            {
                if (TCollection[0].Position.Y < SwitchMaskButtons.Rectf.Y - PlatformSpec.ItemsMargin)
                {
                    SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
                }
            }

            // All fingers up ends capture, multi-touch and any drag; two or more touches mark a
            // multi-touch gesture until then.
            if (TCollection.Count == 0)
            {
                IsTouchCaptured = false;
                IsMultiTouchStarted = false;
                DragMode = DragModes.Null;
            }
            else if (TCollection.Count > 1)
            {
                IsMultiTouchStarted = true;
            }
            if (!IsDontTouch)
            {
                if (TCollection.Count > 0 && !BtnBeforeAfter.IsTouchCaptured)
                {
                    // A touch starting outside the image area is ignored, but once captured the
                    // drag goes on even when the finger leaves the area.
                    if (IsTouchCaptured || ImageBgRectf.Contains(TCollection[0].Position))
                    {
                        TouchLoc = TCollection[0];
                        PrevLoc = new TouchLocation();
                        // A touch with no previous sample is a new press; a release counts only
                        // for a captured touch, and a move needs capture plus a previous sample
                        // that was pressed or moved.
                        bool Pressed = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
                        bool Released = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;
                        bool Moved = !Pressed && !Released && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Moved || PrevLoc.State == TouchLocationState.Pressed);

                        if (Pressed)
                        {
                            IsTouchCaptured = true;
                        }

                        if (Released)
                        {
                            DragMode = DragModes.Null;
                            IsTouchCaptured = false;
                        }

                        bool IsInputCheck = false;

                        if (SelectedText2d != null && !IsMultiTouchStarted && IsPaintModePaint)
                        {
                            if (Released)
                            {
                                // On release the finger's point, moved into overlay space, ends
                                // the paint view's stroke.
                                text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X, TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);
                                Vector2 touchPos = GetTouchPos(text2d_Mouse, SelectedText2d);
                                PaintView.DragCompleted(touchPos, PaintViewRectScale);
                            }
                            // A press starts a stroke and sets IsInputCheck, which can let
                            // HandleInput run on this same frame when multi-touch is active.
                            if (Pressed && IsPaintModePaint)
                            {
                                text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X, TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);
                                IsInputCheck = true;
                                DragMode = DragModes.Texture;
                                Vector2 touchPos = GetTouchPos(text2d_Mouse, SelectedText2d);
                                PaintView.DragStarted(touchPos, PaintViewRectScale);
                            }
                        }
                        else if (SelectedText2d != null && !IsMultiTouchStarted && PaintMode == PaintModes.MoveLayer)
                        {
                            // In MoveLayer a press records the start state and picks the drag
                            // mode; later moves only update the probe position, and HandleInput
                            // does the work.
                            if (Pressed)
                            {
                                DragStarted();
                            }
                            else if (TCollection.Count < 2 && PaintMode == PaintModes.MoveLayer && Moved)
                            {
                                text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X, TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);
                            }
                        }

                        // Because && binds tighter than ||, this reads Moved ||
                        // (IsMultiTouchStarted && a move or Paint mode && IsInputCheck); without a
                        // move the second part can hold only on the press frame in Paint mode.
                        if (Moved || IsMultiTouchStarted && (PaintMode == PaintModes.Move || PaintMode == PaintModes.MoveLayer || PaintMode == PaintModes.Paint) && IsInputCheck)
                        {
                            HandleInput();
                        }
                    }
                }
            }

            base.Update(gameTime);

        }

        /// <summary>
        /// Records everything FrameScaleRotate measures against: start scale, the overlay centre in
        /// screen coordinates, angle and distance to the touch, the width to diagonal ratio and the
        /// displayed aspect ratios; then picks the drag mode from the touch point.
        /// </summary>
        private void DragStarted()
        {
            StartScale = SelectedText2d.Scale;
            // Overlay positions are relative to the source's top-left inside Rectf, so Rectf and
            // SpritePos are added to get screen coordinates.
            StartPos = SelectedText2d.Position + new Vector2(Rectf.X + SpritePos.X, Rectf.Y + SpritePos.Y);
            PointToPoint toTouch = new PointToPoint(StartPos, TouchLoc.Position);
            PointToPoint centerAngle = new PointToPoint(toTouch.GetPointReverse(toTouch.Distance), TouchLoc.Position);
            StartAngle = centerAngle.Degree - XnaHelper.ConvertToDegree(SelectedText2d.Rotation);
            StartDiagonal = SelectedText2d.Texture2D.Width / (float)Math.Sqrt(
                SelectedText2d.Texture2D.Width * SelectedText2d.Texture2D.Width +
                SelectedText2d.Texture2D.Height * SelectedText2d.Texture2D.Height);

            StartDistance = centerAngle.Distance;
            wAspectRatio = SelectedText2d.Rect.Height * SelectedText2d.Scale.Y / (SelectedText2d.Rect.Width * SelectedText2d.Scale.X);
            hAspectRatio = SelectedText2d.Rect.Width * SelectedText2d.Scale.X / (SelectedText2d.Rect.Height * SelectedText2d.Scale.Y);

            text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X, TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);

            CheckDragMode();

        }

        /// <summary>
        /// Hit tests run in a fixed priority: overlay body, then lower-left, upper-left,
        /// lower-right and upper-right arrows; a touch hitting none gives Null, which in
        /// HandleInput moves the overlay.
        /// </summary>
        private void CheckDragMode()
        {
            if (IntersectWithMouse(text2d_Mouse, SelectedText2d, false))
            {
                DragMode = DragModes.Texture;
            }
            else if (IntersectWithMouse(text2d_Mouse, Text2DLBArrow, false))
            {
                DragMode = DragModes.LB;
            }
            else if (IntersectWithMouse(text2d_Mouse, Text2DLTArrow, false))
            {
                DragMode = DragModes.LT;
            }
            else if (IntersectWithMouse(text2d_Mouse, Text2DRBArrow, false))
            {
                DragMode = DragModes.RB;
            }
            else if (IntersectWithMouse(text2d_Mouse, Text2DRTArrow, false))
            {
                DragMode = DragModes.RT;
            }
            else
            {
                DragMode = DragModes.Null;
            }
        }

        /// <summary>
        /// Only touches in the Moved state count: exactly two give a pinch from both touches'
        /// deltas, exactly one gives a drag, and any other count does nothing. A pinch zooms the
        /// view in any mode, while a drag pans, moves or scales the overlay, or paints, depending
        /// on PaintMode.
        /// </summary>
        private void HandleInput()
        {
            TouchCollection collection = LoaddedEffects.TCollection;
            TouchLocation prevLocation, prevLocation2;
            Vector2 curPosition = Vector2.Zero;
            Vector2 curPosition2 = Vector2.Zero;
            Vector2 pos1 = Vector2.Zero;
            Vector2 pos2 = Vector2.Zero;
            bool checkManipulations = false;
            GestureType gesture = GestureType.None;
            int pressedCount = 0;
            for (int i = 0; i < collection.Count; i++)
            {
                if (collection[i].State == TouchLocationState.Moved)
                {
                    pressedCount++;
                }
            }
            //デバイスでタッチサーフェスに触れている場合、下の追加ブロックが実行されます。
            if (pressedCount == 2)
            {
                bool prevSucc = collection[0].TryGetPreviousLocation(out prevLocation);
                bool prevSucc2 = collection[1].TryGetPreviousLocation(out prevLocation2);
                if (prevSucc && prevSucc2)
                {
                    curPosition = collection[0].Position;
                    curPosition2 = collection[1].Position;
                    pos1 = curPosition - prevLocation.Position;
                    pos2 = curPosition2 - prevLocation2.Position;
                    checkManipulations = true;
                    gesture = GestureType.Pinch;
                }
            }
            else if (pressedCount == 1)
            {
                if (collection[0].TryGetPreviousLocation(out prevLocation))
                {
                    curPosition = collection[0].Position;
                    pos1 = curPosition - prevLocation.Position;
                    checkManipulations = true;
                    gesture = GestureType.FreeDrag;
                }
            }

            if (checkManipulations)
            {
                switch (gesture)
                {
                    case GestureType.FreeDrag:
                        {
                            // Move mode pans the view by the finger delta; CheckDrawableArea then
                            // keeps the image from leaving the area.
                            if (PaintMode == PaintModes.Move && !IsMultiTouchStarted)
                            {
                                SpritePos += pos1;
                            }

                            else if (SelectedText2d != null && !IsMultiTouchStarted && PaintMode == PaintModes.MoveLayer)
                            {
                                switch (DragMode)
                                {
                                    // Null moves the overlay by the finger delta, while a press on
                                    // the overlay or an arrow scales and rotates it against the
                                    // recorded start state.
                                    case DragModes.Null:
                                        {
                                            SelectedText2d.Position += pos1;
                                            break;
                                        }
                                    case DragModes.Texture:
                                    case DragModes.LB:
                                    case DragModes.LT:
                                    case DragModes.RB:
                                    case DragModes.RT:
                                    case DragModes.LC:
                                    case DragModes.RC:
                                        {
                                            FrameScaleRotate();
                                            break;
                                        }
                                    default: break;
                                }

                                IsUpdateBlendImageInDraw = true;
                                IsUpdateLayoutInDraw = true;
                                // Returns early, so an overlay move skips CheckDrawableArea; the
                                // flags make the next Draw rebuild both the source clip and the
                                // layout.
                                return;
                            }
                            else if (IsPaintModePaint && !IsMultiTouchStarted)
                            {
                                text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X, TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);

                                Vector2 touchPos = GetTouchPos(text2d_Mouse, SelectedText2d);

                                // Strokes are accepted up to half the brush cursor size beyond
                                // each texture edge, so the brush can still reach the edges.
                                if (touchPos.X > -BrushCursorSizeOrigin.Width && touchPos.Y > -BrushCursorSizeOrigin.Height &&
                            touchPos.X < SelectedText2d.Texture2D.Width + BrushCursorSizeOrigin.Width && touchPos.Y < SelectedText2d.Texture2D.Height + BrushCursorSizeOrigin.Height)
                                    PaintView.Drag(touchPos, PaintViewRectScale);
                                return;
                            }
                            break;
                        }
                    case GestureType.Pinch:
                        {
                            // ScaleFactor is this frame's pinch ratio; touch points are shifted by
                            // -Rectf into render-target coordinates before use.
                            float lastSpriteScale = SpriteScale;
                            Vector2 ajustPos = new Vector2(-Rectf.X, -Rectf.Y);
                            ScaleFactor = PinchZoom.GetScaleFactor(curPosition + ajustPos, curPosition2 + ajustPos, pos1, pos2);

                            //タッチしたままでも拡大率が範囲外にならないようにします。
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

                            Vector2 translation = PinchZoom.GetTranslationDelta(curPosition + ajustPos, curPosition2 + ajustPos, pos1, pos2, SpritePos, ScaleFactor);
                            SpriteScale *= ScaleFactor;
                            // Compared with the scale before clamping, so a clamp that changes
                            // SpriteScale still rescales the overlay through ApplyZoom.
                            if (SpriteScale != lastSpriteScale)
                            {
                                ApplyZoom(lastSpriteScale, SpriteScale);
                            }
                            SpritePos += translation;
                            break;
                        }
                }
                CheckDrawableArea();
            }
        }

        /// <summary>
        /// Per axis, an image no larger than the area (scale at most the fit scale for that axis)
        /// is kept fully inside it; a larger image is kept covering it with no gap. Example: area
        /// width 1000, image width 1600 at X = -700 leaves its right edge at 900, so X moves by 100
        /// to -600.
        /// </summary>
        private void CheckDrawableArea()
        {
            float width = SpritePos.X + Text2DSource.Width * SpriteScale;

            if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth)  //Fits perfectly
                SpritePos.X = 0;
            else if (width > ImageBgRectf.Width && SpriteScale <= FullScreenScaleWidth)
                SpritePos.X += ImageBgRectf.Width - width;
            else if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth)          //Fits perfectly
                SpritePos.X = 0;
            else if (width < ImageBgRectf.Width && SpriteScale > FullScreenScaleWidth)
                SpritePos.X += ImageBgRectf.Width - width;

            float height = SpritePos.Y + Text2DSource.Height * SpriteScale;

            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)         //Fits perfectly
                SpritePos.Y = 0;
            else if (height > ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight)
                SpritePos.Y += ImageBgRectf.Height - height;
            else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight)         //Fits perfectly
                SpritePos.Y = 0;
            else if (height < ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight)
                SpritePos.Y += ImageBgRectf.Height - height;
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Cursor size is the brush texture times the brush size factor; the flag is reset so it is
        /// rebuilt only after the next change.
        /// </summary>
        private void CreateBrushCursor()
        {
            BrushCursorSize = new Sizef(PaintView.Text2DBrush.Width * PaintView.BrushSize, PaintView.Text2DBrush.Height * PaintView.BrushSize);
            BrushCursorSizeOrigin = new Sizef(BrushCursorSize.Width / 2, BrushCursorSize.Height / 2);
            PaintView.IsBrushSizeChanged = false;
        }

        private void RenderItems(Sizef renderSize)
        {
            RenderTarget2D rt2d = CreateRenderTarget(GraphicsDevice, (int)renderSize.Width, (int)renderSize.Height, RenderTargetUsage.DiscardContents);

            float scale = SpriteScale;
            float screenRatio = 1;
            // The inverse zoom takes overlay position and scale from screen pixels to source
            // pixels; at zoom 0.25 everything is multiplied by 4.
            Vector2 highQualityScale = new Vector2(1, 1) / scale * screenRatio;

            GraphicsDevice.SetRenderTarget(rt2d);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(SelectedText2d.Texture2D, SelectedText2d.Position * highQualityScale, null,
                                   Color.White, SelectedText2d.Rotation, SelectedText2d.Origin, SelectedText2d.Scale * highQualityScale,
                                   SelectedText2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
            rt2d.Dispose();
            rt2d = null;
        }

        /// <summary>
        /// Rotation is the current touch angle minus StartAngle; the change in touch distance times
        /// StartDiagonal is added to the start width, and height follows from wAspectRatio.
        /// Example: width 400 at start scale 0.5 gives 200; 50 more pixels of distance with ratio
        /// 0.8 adds 40, for a width of 240 and scale 0.6.
        /// </summary>
        private void FrameScaleRotate()
        {
            PointToPoint toTouch = new PointToPoint(StartPos, TouchLoc.Position);
            PointToPoint centerAngle = new PointToPoint(toTouch.GetPointReverse(toTouch.Distance), TouchLoc.Position);

            float angle = centerAngle.Degree - StartAngle;

            float pressedDistance = centerAngle.Distance - StartDistance;
            float diagonal = pressedDistance * StartDiagonal;

            float width = 0;
            float height = 0;

            // The overlay's size limits are multiplied by how far the view is zoomed past its fit
            // scale, so the limits stay the same relative to the source.
            float scale = SpriteScale / MinScale;

            float d2 = SelectedText2d.Rect.Width * StartScale.X + diagonal;
            width = d2;
            height = width * wAspectRatio;

            float minSize = SelectedText2d.MinSize * scale;
            float maxSize = SelectedText2d.MaxSize * scale;

            float aspectWidth = width / SelectedText2d.Rect.Width;
            float aspectHeight = height / SelectedText2d.Rect.Height;
            float limitSize = Math.Max(width, height);
            // A size outside the limits is still accepted when it moves back toward them (growing
            // below the minimum, shrinking above the maximum), so an overlay outside the range is
            // never stuck; rotation is applied either way.
            if (limitSize >= minSize || aspectWidth > SelectedText2d.Scale.X || aspectHeight > SelectedText2d.Scale.Y)
            {
                if (limitSize <= maxSize || aspectWidth < SelectedText2d.Scale.X || aspectHeight < SelectedText2d.Scale.Y)
                {
                    SelectedText2d.Scale = new Vector2(aspectWidth, aspectHeight);
                }
            }
            SelectedText2d.Rotation = ConvertToRadian(angle);
            IsUpdateLayoutInDraw = true;
        }
        /// <summary>
        /// Overlay and arrow positions are relative to the source's top-left, so multiplying them
        /// and the overlay scale by new over old zoom keeps the overlay on the same source pixels.
        /// </summary>
        public void ApplyZoom(float scaleOld, float scaleNew)
        {
            Vector2 ratio = new Vector2(1, 1) / scaleOld * scaleNew;

            SelectedText2d.Scale *= ratio;
            SelectedText2d.Position *= ratio;

            Text2DLTArrow.Position *= ratio;
            Text2DRTArrow.Position *= ratio;
            Text2DLBArrow.Position *= ratio;
            Text2DRBArrow.Position *= ratio;
        }

        /// <summary>
        /// Example: a 1000 by 800 area and a 2000 by 1000 image give per-axis scales 0.5 and 0.8,
        /// MinScale 0.5, a fitted size of 1000 by 500 and SpritePos (0, 150), centring the image
        /// vertically.
        /// </summary>
        private void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
        {
            float imageWidth = imageSize.Width;
            float imageHeight = imageSize.Height;
            float rectWidth = rectf.Width;
            float rectHeight = rectf.Height;
            MinScale = 0;
            MinScale = Math.Min((float)rectWidth / imageWidth, (float)rectHeight / imageHeight);
            FullScreenScaleWidth = (float)rectWidth / imageWidth;
            FullScreenScaleHeight = (float)rectHeight / imageHeight;
            FullScreenScaledWidth = MinScale * imageWidth;
            FullScreenScaledHeight = MinScale * imageHeight;

            if (update)
            {
                SpriteScale = MinScale;
            }
            SpritePos = new Vector2((rectWidth - FullScreenScaledWidth) / 2, (rectHeight - FullScreenScaledHeight) / 2);
        }

        /// <summary>
        /// ゲーム情報を描画します。
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // Drawing is skipped while disabled, which also leaves pending redraw flags until the
            // component is enabled again.
            if (!Enabled)
                return;

            // RT2dSourceClip is rebuilt before the layout because UpdateLayout draws from it.
            if (IsUpdateBlendImageInDraw)
            {
                IsUpdateBlendImageInDraw = false;
                UpdateBlendImage();
            }

            // Because of the else, when the paint view changed and the layout flag is also set,
            // the flag survives and the layout is redrawn again on the next frame.
            if (PaintView.IsTex2dPaintChangedForManuallyUpdate)
            {
                PaintView.IsTex2dPaintChangedForManuallyUpdate = false;
                UpdateLayout();
            }
            else if (IsUpdateLayoutInDraw)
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
            // While fading, the fade shader is applied to the control image drawn below.
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
            }

            SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);


            SBatch.End();
            // The brush cursor is a circle outline at the finger, sized to the brush as displayed
            // at the overlay's scale; its thickness is 5 pixels divided by that diameter because
            // the shader works in relative units.
            if (IsShowBrushCursor && !IsMultiTouchStarted && IsTouchCaptured && IsPaintModePaint)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                EffCircleOutline.Parameters["Thickness"].SetValue(5f / (BrushCursorSize.Width * SelectedText2d.Scale.X));
                EffCircleOutline.CurrentTechnique.Passes[0].Apply();

                SBatch.Draw(Text2DPoint, TouchLoc.Position, null, Color.White, 0, new Vector2(0.5f, 0.5f), new Vector2(BrushCursorSize.Width * SelectedText2d.Scale.X, BrushCursorSize.Height * SelectedText2d.Scale.Y), SpriteEffects.None, 0);
                SBatch.End();
            }
            // While a brush slider is held: a rounded backdrop, a band with the values text across
            // the top, and the brush texture at ScreenCenter with alpha 155 plus BrushAlphaValue,
            // so 156 to 255 for the slider's range.
            if (IsShowBrushSize)
            {
                float brushTextureWidth = PaintView.Text2DBrush.Width * SelectedText2d.Scale.X;
                float brushTextureHeight = PaintView.Text2DBrush.Height * SelectedText2d.Scale.Y;

                Vector2 rectSize = new Vector2(brushTextureWidth + 10 * PlatformSpec.Scale, brushTextureHeight + 10 * PlatformSpec.Scale);
                DrawRoundedRectOnCenter(rectSize, 0.3f);

                if (IsShowBrushSizeValue)
                {
                    DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), new Vector2(PlatformSpec.RealResolution.Width, TextSize.Y));
                    DrawText(DrawValues, new Vector2(ScreenCenter.X, ItemsRectf.Y + 5 * PlatformSpec.Scale), PlatformSpec.OnScreenTextHeight * 2, TextScale, TextSizeOrigin);
                }

                Vector2 origin = new Vector2(PaintView.Text2DBrush.Width / 2f, PaintView.Text2DBrush.Height / 2f);
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                SBatch.Draw(PaintView.Text2DBrush, ScreenCenter, null, Color.FromNonPremultiplied(255, 255, 255, 155 + BrushAlphaValue), 0, origin, SelectedText2d.Scale, SpriteEffects.None, 0);
                SBatch.End();
            }


            base.Draw(gameTime);
        }


        /// <summary>
        /// Pads the given size by another 10 * Scale before centring it on ScreenCenter, so with
        /// the caller's padding the backdrop is 20 * Scale larger than the brush.
        /// </summary>
        private void DrawRoundedRectOnCenter(Vector2 size, float cornerRadius)
        {
            float width = size.X;
            float height = size.Y;

            Vector2 max = new Vector2(width + 10 * PlatformSpec.Scale, height + 10 * PlatformSpec.Scale);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            SBatch.Draw(LoaddedEffects.Text2dRoundedRect, new Rectangle(
                (int)(ScreenCenter.X - max.X / 2),
                (int)(ScreenCenter.Y - max.Y / 2),
                (int)max.X, (int)max.Y), PlatformSpec.OnScreenTextBgColor);

            SBatch.End();
        }

        /// <summary>
        /// Stretches the one-pixel texture to the given width and to the height plus 10 * Scale,
        /// starting at pos.
        /// </summary>
        private void DrawRect(Vector2 pos, Vector2 size)
        {
            float width = size.X;
            float height = size.Y;
            Vector2 max = new Vector2(width, height + 10 * PlatformSpec.Scale);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            SBatch.Draw(Text2DPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0, Vector2.Zero, max, SpriteEffects.None, 0);

            SBatch.End();
        }


        /// <summary>
        /// Only the X of the origin is used, so the text is centred horizontally on pos and hangs
        /// down from its Y.
        /// </summary>
        private void DrawText(string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
        {
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            SBatch.DrawString(Font, value, pos,
                          PlatformSpec.OnScreenTextColor, 0, new Vector2(textOrigin.X, 0), textScale, SpriteEffects.None, 1);

            SBatch.End();
        }

        private int TCollectionIndex = -1;
        private bool IsShowBrushSizeValue = true;

        /// <summary>
        /// With border the frame is drawn as a stretched one-pixel quad, with origin (0.5, 0.5) so
        /// it rotates about the overlay centre, through the outline shader chosen by FrameType;
        /// without border the texture itself is drawn in the given colour. Both add SpritePos
        /// because positions are relative to the source.
        /// </summary>
        private void DrawText2d(Text2d text2d, Color color, bool border = true)
        {
            if (border)
            {
                float width = text2d.Texture2D.Width * text2d.Scale.X + FrameDistance;
                float height = text2d.Texture2D.Height * text2d.Scale.Y + FrameDistance;
                Vector2 max = new Vector2(width, height);
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                switch (FrameType)
                {
                    case FrameTypes.Rectangle:
                        EffRectangleOutLine.Parameters["aspectRatio"].SetValue(width / height);
                        EffRectangleOutLine.Parameters["feather"].SetValue(1 / Math.Max(width, height));
                        EffRectangleOutLine.CurrentTechnique.Passes[0].Apply();
                        break;
                    case FrameTypes.Circle:
                        // Dividing a fixed 7 by the larger frame side keeps the circle outline
                        // about the same pixel width whatever the frame size.
                        EffCircleOutline.Parameters["Thickness"].SetValue(7 / Math.Max(width, height));
                        EffCircleOutline.CurrentTechnique.Passes[0].Apply();
                        break;
                }

                SBatch.Draw(Text2DPoint, text2d.Position + new Vector2(SpritePos.X, SpritePos.Y), null, Color.White, text2d.Rotation, new Vector2(0.5f, 0.5f), max, (text2d.IsFlip) ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1f);
                SBatch.End();
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                SBatch.Draw(text2d.Texture2D, text2d.Position + new Vector2(SpritePos.X, SpritePos.Y),
                               null, color, text2d.Rotation, text2d.Origin, text2d.Scale, (text2d.IsFlip) ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1f);

                SBatch.End();
            }

        }

        /// <summary>
        /// Each arrow is drawn at the overlay's centre with the overlay's rotation, and its Origin
        /// pushes it out to one frame corner, so the arrows follow rotation without any
        /// trigonometry. The top-left origin is half the frame size divided by the arrow scale plus
        /// the arrow's centre; the other corners mirror it using the arrow texture's width and
        /// height.
        /// </summary>
        private void UpdateArrowPosition()
        {
            var owner = SelectedText2d;
            float width = owner.Texture2D.Width * owner.Scale.X + FrameDistance;
            float height = owner.Texture2D.Height * owner.Scale.Y + FrameDistance;
            Vector2 max = new Vector2(width, height);
            Vector2 centerBtm = max / 2;
            Vector2 originArrow = new Vector2(Text2DLTArrow.Texture2D.Width / 2, Text2DLTArrow.Texture2D.Height / 2);
            Vector2 topLeft = centerBtm / Text2DLTArrow.Scale + originArrow;

            Vector2 topRight = new Vector2(-(topLeft.X - Text2DRTArrow.Texture2D.Width), topLeft.Y);
            Vector2 bottomLeft = new Vector2(topLeft.X, -topRight.Y + Text2DLBArrow.Texture2D.Height);
            Vector2 bottomRight = new Vector2(topRight.X, bottomLeft.Y);

            Vector2 origin = new Vector2(Text2DLTArrow.Texture2D.Width / 2, Text2DLTArrow.Texture2D.Height / 2);
            Vector2 top = new Vector2(topLeft.X, origin.Y);
            Vector2 left = new Vector2(origin.X, bottomLeft.Y);

            Text2DLTArrow.Position = owner.Position;
            Text2DLTArrow.Origin = topLeft;
            Text2DLTArrow.Rotation = owner.Rotation;

            Text2DRTArrow.Position = owner.Position;
            Text2DRTArrow.Origin = topRight;
            Text2DRTArrow.Rotation = owner.Rotation;

            Text2DLBArrow.Position = owner.Position;
            Text2DLBArrow.Origin = bottomLeft;
            Text2DLBArrow.Rotation = owner.Rotation;

            Text2DRBArrow.Position = owner.Position;
            Text2DRBArrow.Origin = bottomRight;
            Text2DRBArrow.Rotation = owner.Rotation;
        }

        /// <summary>
        /// Rebuilds RT2dSourceClip: the source is drawn counter-rotated by the overlay rotation and
        /// scaled by SpriteScale over the overlay scale, so each texel lines up with the overlay
        /// texel above it.
        /// </summary>
        private void UpdateBlendImage()
        {
            GraphicsDevice.SetRenderTarget(RT2dSourceClip);
            GraphicsDevice.Clear(Color.Transparent);
            float ratioS = SpriteScale / SelectedText2d.Scale.X;

            Vector2 filePos = SelectedText2d.Position + new Vector2(Rectf.X + SpritePos.X, Rectf.Y + SpritePos.Y);
            Vector2 center = new Vector2(Rectf.X + SpritePos.X + Text2DSource.Width * SpriteScale / 2, Rectf.Y + SpritePos.Y + Text2DSource.Height * SpriteScale / 2);
            PointToPoint toD = new PointToPoint(center, filePos);
            // The vector from the source centre to the overlay centre is rotated by minus the
            // overlay rotation; adding half the displayed overlay size and dividing by the overlay
            // scale then moves the source centre into overlay texture pixels.
            Vector2 rotDeg = toD.GetPointAngle(toD.Distance, toD.Rad - SelectedText2d.Rotation);
            Vector2 bgTextPos = center - rotDeg + new Vector2(SelectedText2d.Rect.Width * SelectedText2d.Scale.X / 2, SelectedText2d.Rect.Height * SelectedText2d.Scale.Y / 2);

            SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);

            SBatch.Draw(Text2DSource, bgTextPos / SelectedText2d.Scale, null,
                              Color.White, -SelectedText2d.Rotation, OriginSource, ratioS,
                              SpriteEffects.None, 0);

            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        //isInRenderTarget=trueの場合はBlendComp.RT2dControlの中へ更新した描画物をレンダリングします。
        private void UpdateLayout(bool isInRenderTarget = true)
        {
            if (isInRenderTarget)
            {
                GraphicsDevice.SetRenderTarget(RT2dControl);
                GraphicsDevice.Clear(ControlBgColor);
            }

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            SBatch.Draw(Text2DSource, SpritePos, null,
                                   Color.White, 0, Vector2.Zero, SpriteScale,
                                   SpriteEffects.None, 0);
            SBatch.End();

            //選択されていれば描画します。
            if (SelectedText2d != null)
            {
                // While the before/after button is held, only the source is drawn.
                if (!BtnBeforeAfter.IsTouchCaptured)
                {
                    SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

                    // The sprite drawn is the source clip, while the shader also reads the overlay
                    // and the mask, so the pass picked by BlendingMode mixes source and overlay
                    // per texel, scaled by opacity and mask.
                    EffBlend.Parameters["maskTexture"].SetValue(PaintView.RT2dPaintBackup);
                    EffBlend.Parameters["blendTexture"].SetValue(SelectedText2d.Texture2D);
                    EffBlend.Parameters["intensity"].SetValue(OpacityValue);
                    int blendIndex = (byte)BlendingMode;
                    EffBlend.CurrentTechnique.Passes[blendIndex].Apply();

                    SBatch.Draw(RT2dSourceClip, SelectedText2d.Position + new Vector2(SpritePos.X, SpritePos.Y),
                                   null, Color.White, SelectedText2d.Rotation, SelectedText2d.Origin, SelectedText2d.Scale,
                                   SpriteEffects.None, 0);
                    SBatch.End();

                    // Frame and corner arrows appear only in MoveLayer mode, and the arrows are
                    // repositioned first so they match the current transform.
                    if (PaintMode == PaintModes.MoveLayer)
                    {
                        UpdateArrowPosition();

                        DrawText2d(SelectedText2d, Color.White, true);
                        DrawText2d(Text2DLTArrow, ScaleArrowColor, false);
                        DrawText2d(Text2DRTArrow, ScaleArrowColor, false);
                        DrawText2d(Text2DLBArrow, ScaleArrowColor, false);
                        DrawText2d(Text2DRBArrow, ScaleArrowColor, false);
                    }
                }
            }

            if (isInRenderTarget)
            {
                GraphicsDevice.SetRenderTarget(null);
            }
        }

        // Save the resulting image.
        public void SaveResult()
        {
            // The output is at full source resolution; dst equals src, so ratioW is 1 and the
            // inverse zoom turns screen placement into source pixels. Example: at zoom 0.5, an
            // overlay at (100, 50) with scale 0.4 is drawn at (200, 100) with scale 0.8.
            Sizef srcSize = new Sizef(Text2DSource.Width, Text2DSource.Height);
            Sizef dstSize = new Sizef(Text2DSource.Width, Text2DSource.Height);
            RenderTarget2D rt2d = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)dstSize.Width, (int)dstSize.Height, RenderTargetUsage.DiscardContents);

            float localSpriteScale = SpriteScale;
            float ratioW = dstSize.Width / srcSize.Width;
            Vector2 highQualityScale = new Vector2(1, 1) / localSpriteScale * ratioW;


            GraphicsDevice.SetRenderTarget(rt2d);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            // Drawing centred with OriginSource at ratio 1 puts the source exactly at the target's
            // top-left.
            SBatch.Draw(Text2DSource, new Vector2(dstSize.Width / 2, dstSize.Height / 2), null,
                               Color.White, 0, OriginSource, ratioW,
                               SpriteEffects.None, 0);


            EffBlend.Parameters["maskTexture"].SetValue(PaintView.RT2dPaintBackup);
            EffBlend.Parameters["blendTexture"].SetValue(SelectedText2d.Texture2D);
            EffBlend.Parameters["intensity"].SetValue(OpacityValue);
            int blendIndex = (byte)BlendingMode;
            EffBlend.CurrentTechnique.Passes[blendIndex].Apply();

            SBatch.Draw(RT2dSourceClip, SelectedText2d.Position * highQualityScale, null,
                                  Color.White, SelectedText2d.Rotation, SelectedText2d.Origin, SelectedText2d.Scale * highQualityScale,
                                  (SelectedText2d.IsFlip) ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);

            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            // The composite goes to a separate target first because the source is sampled while it
            // is drawn; only then is it copied into the source, which the cast requires to be a
            // render target.
            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(rt2d, Vector2.Zero, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
            rt2d.Dispose();
            rt2d = null;
        }

        #region Unload
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// Stops Update and Draw by removing the component first, then releases animations, the
        /// picker subscription, the paint view, render targets, one-pixel textures and arrow
        /// sprites. Overlay resources exist only when an overlay was loaded, and the source is
        /// disposed only when IsDisposeSourceAfterUnload is set.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);
            FAnimationForFade.Unload();
            V4AnimationForResize.Unload();
            if (TransformAnimation != null)
                TransformAnimation.Unload();
            if (ScaleAnimation != null)
                ScaleAnimation.Unload();

            // Removing a handler that was never added (for example when the overlay came from the
            // constructor) leaves the event unchanged.
            if (!IsDemo)
            {
                PlatformSpec.ImageSelected -= Platform_ImageSelected;

            }
            if (SelectedText2d != null)
            {
                PaintView.Unload();
                RT2dSourceClip.Dispose();
                RT2dSourceClip = null;
                SelectedText2d.Unload();
                SelectedText2d = null;
            }
            RT2dControl.Dispose();
            RT2dControl = null;

            Text2DPoint.Dispose();
            Text2DPoint = null;

            if (IsDisposeSourceAfterUnload)
            {
                Text2DSource.Dispose();
                Text2DSource = null;
            }

            Text2DFade.Dispose();
            Text2DFade = null;

            Text2DLTArrow.Unload();
            Text2DRTArrow.Unload();
            Text2DLBArrow.Unload();
            Text2DRBArrow.Unload();
            text2d_Mouse.Unload();

            Text2DLTArrow = null;
            Text2DRTArrow = null;
            Text2DLBArrow = null;
            Text2DRBArrow = null;
            text2d_Mouse = null;

            // Ends with the base Dispose, so the component is not meant to be used again after
            // this call.
            base.Dispose();
        }
        #endregion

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
