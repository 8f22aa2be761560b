/*
 * Lets the user lay a body texture over an editable source image and bake the result back into
 * that image. The user can move it, warp it in perspective with four corner handles, paint a mask
 * that decides where it shows, and tune brightness, contrast and opacity. LoadContent builds the
 * child controls and render targets, then LoadBlendTexture creates the first body and its hidden
 * mask painter. Update polls the sliders, the list and the shared touch snapshot, and only raises
 * IsUpdateBlendImageInDraw or IsUpdateLayoutInDraw. Draw consumes those flags: it renders the
 * warped body, then the adjusted body layer at source resolution, then the overlay of source and
 * layer into RT2dControl, which is what reaches the screen. The OK path calls SaveResult before
 * the close animations, and the close fade ends in Unload.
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
    /// Own Rectf is in scaled screen units once LoadComponents has run, while the rectangle given
    /// to the constructor and to ReSize is in unscaled units; GetRectf converts back.
    /// </summary>
    public class BodyComp : DrawableGameComponent
    {
        /// <summary>
        /// Shared SpriteBatch taken from Game.Services; every draw here begins and ends its own
        /// batch in Immediate mode, so an effect pass applied just before a Draw call takes effect
        /// for that call.
        /// </summary>
        private SpriteBatch SBatch;
        /// <summary>
        /// Composited view of the image area: the source, the blended body and, in warp mode, the
        /// handle frame. It has the size of ImageBgRectf and is recreated on a non-animated ReSize.
        /// </summary>
        private RenderTarget2D RT2dControl;

        /// <summary>
        /// Body texture after the perspective warp, with the same pixel size as the body texture;
        /// it is recreated whenever the body changes.
        /// </summary>
        private RenderTarget2D RT2dBodyWarp;
        /// <summary>
        /// Body layer at the source image's resolution after brightness, contrast, opacity and
        /// mask, passed to the overlay pass as blendTexture both on screen and in SaveResult.
        /// </summary>
        private RenderTarget2D RT2dBlendBodyWarp;

        /// <summary>
        /// Render-target copy of the loaded body file made by CreateBody; it becomes the texture of
        /// SelectedText2d.
        /// </summary>
        private RenderTarget2D SelectedText2d_Texture;
        /// <summary>
        /// Image being edited. Every composite draws it as the base, and SaveResult overwrites it,
        /// which requires it to be a RenderTarget2D.
        /// </summary>
        private Texture2D Text2DSource;
        /// <summary>
        /// One-pixel texture set to zero, bound as the fade shader's transition texture.
        /// </summary>
        private Texture2D Text2DFade;
        /// <summary>
        /// One-pixel texture stretched for lines, panels, the brush ring and outline-effect quads,
        /// and bound as the overlay mask.
        /// </summary>
        private Texture2D Text2DPoint;


        /// <summary>
        /// Hidden, manually updated mask painter sized to PaintViewSize; its RT2dPaintBackup is the
        /// mask given to the brightness/contrast shader. It is replaced each time the body changes,
        /// which starts the mask over.
        /// </summary>
        private UIPaintView PaintView;
        /// <summary>
        /// While this button is held, UpdateLayout skips the body layer and the overlay pass, so
        /// the untouched source is shown.
        /// </summary>
        private UIButtonView BtnBeforeAfter;

        /// <summary>
        /// Five-way function switch: 0 Move, 1 Warp, 2 Apply, 3 Wipe, 4 Settings, turned into
        /// PaintMode by SwitchFuncButtons_ItemSelected.
        /// </summary>
        private UISwitchView SwitchFuncButtons;
        private UISliderView SliderHardness;
        private UISliderView SliderBrushSize;
        private UISliderView SliderBrushAlpha;

        private UISliderView SliderOpacity;
        private UISliderView SliderBrightness;
        private UISliderView SliderContrast;
        private UIListView_TextureList ListViewBodies;

        /// <summary>
        /// Invert, Clear and Fill actions on the mask, part of the settings panel stacked above the
        /// function switch.
        /// </summary>
        private UISwitchButtonView SwitchMaskButtons;


        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }

        /// <summary>
        /// The body being placed. Its Position is relative to SpritePos in RT2dControl pixels and
        /// its Scale is its on-screen scale; UpdateLayout divides both by SpriteScale to draw it at
        /// source resolution.
        /// </summary>
        private SharedClasses.Text2d SelectedText2d;
        /// <summary>
        /// Corner handles. They share the body's Position and Rotation; their Origin places them at
        /// the frame corners, and each AddPosition holds that corner's warp offset, which
        /// SetWarpParams turns into shader corners.
        /// </summary>
        private Text2d Text2DLT_ScaleArrow;
        private Text2d Text2DRT_ScaleArrow;
        private Text2d Text2DLB_ScaleArrow;
        private Text2d Text2DRB_ScaleArrow;
        /// <summary>
        /// One-pixel proxy placed at the touch point so PerPixelCollision can hit-test handles and
        /// map touches into body texture pixels.
        /// </summary>
        private Text2d text2d_Mouse;

        /// <summary>
        /// Shared effects from LoaddedEffects; a parameter set here keeps its value until changed,
        /// so each draw sets what it needs just before applying a pass.
        /// </summary>
        private Effect EffFade;
        private Effect EffRectangleOutLine;
        private Effect EffCircleOutline;
        private Effect EffBrightnessContrast;
        private Effect EffWarp;
        private Effect EffOverlay;


        /// <summary>
        /// Cached locations of Rectf and ItemsRectf in scaled units, refreshed in ReSize;
        /// RT2dControl is drawn at Rectf_Location.
        /// </summary>
        private Vector2 Rectf_Location;
        private Vector2 ItemsRectf_Location;
        private Vector2 OriginSource;



        string StringLczBrightness;
        string StringLczContrast;
        string StringLczOpacity;
        string StringLczBrushSize;
        string StringLczHardness;
        string StringLczAlpha;
        /// <summary>
        /// Text of the three-line value panel, built by PrepareDrawValuesForAdjust or
        /// PrepareDrawValuesForBrush.
        /// </summary>
        string DrawValues;

        /// <summary>
        /// FullTextSize is the unscaled measured size of DrawValues, TextScale fits its three lines
        /// to three on-screen text heights, and TextSizeOrigin is half the unscaled size, of which
        /// only X is used for centering.
        /// </summary>
        Vector2 FullTextSize;
        float TextScale;
        Vector2 TextSize;
        Vector2 TextSizeOrigin;

        private SpriteFont Font;
        /// <summary>
        /// Latest touch snapshot from LoaddedEffects; TouchLoc is its first touch and PrevLoc that
        /// touch's previous state.
        /// </summary>
        private TouchCollection TCollection;
        private TouchLocation TouchLoc;
        private TouchLocation PrevLoc;
        /// <summary>
        /// Dirty flags set by input and slider handlers and cleared in Draw: the first re-renders
        /// the warped body, the second recomposes RT2dControl.
        /// </summary>
        public bool IsUpdateBlendImageInDraw { get; private set; }
        public bool IsUpdateLayoutInDraw { get; private set; }
        /// <summary>
        /// Paths of the body textures, indexed by the list view's selection.
        /// </summary>
        string[] BodyPaths;


        Vector2 LastMin;
        private Sizef WindowSize;
        private Vector2 ScreenCenter;
        /// <summary>
        /// Body matrix with its scale multiplied by WarpScale, built by CalcWarpMatrix and used to
        /// map touches onto the enlarged warp render.
        /// </summary>
        Matrix WarpMatrix;
        float BrightnessValue;
        /// <summary>
        /// Factor by which RT2dBodyWarp is drawn larger than the body so that corners dragged
        /// outward still fit; 1 means no outward warp. SetWarpParams sets it.
        /// </summary>
        private float WarpScale = 1f;
        /// <summary>
        /// Contrast .4 here, opacity .45 and brightness 0 are the same values Clean restores
        /// through the sliders.
        /// </summary>
        private float ContrastValue = .4f;
        private int LineThickness;
        private float HardnessValue;
        private float MaxBrushSizeRatio = 4f;
        /// <summary>
        /// Length of the open animations. Delay is private and never assigned in this class, so it
        /// stays 0 for every open and close animation.
        /// </summary>
        private float Duralation = 1f;
        /// <summary>
        /// Index of the body loaded first, then the last list selection seen; Update compares it
        /// with the list to detect a new choice.
        /// </summary>
        private int ListViewSelectedIndex = 2;
        float Delay;

        /// <summary>
        /// Top-left of the scaled source inside RT2dControl; panning and pinching change it and
        /// CheckDrawableArea clamps it.
        /// </summary>
        private Vector2 SpritePos;

        /// <summary>
        /// Brush footprint in body-texture pixels including WarpScale; its half size,
        /// BrushCursorSizeOrigin, widens the area where strokes are accepted.
        /// </summary>
        Sizef BrushCursorSize;
        Sizef BrushCursorSizeOrigin;
        /// <summary>
        /// Lower bound of the brush size slider; the upper bound is 1.
        /// </summary>
        private float BrushSizeMin = .05f;
        private float BrushSizeValue = .5f;
        /// <summary>
        /// Brush opacity from the alpha slider, 1 to 100; the brush preview also adds it to 155 for
        /// its alpha.
        /// </summary>
        private int BrushAlphaValue = 3;
        private float OpacityValue = .45f;
        /// <summary>
        /// Longest side allowed for the mask. It is lowered to the body's longest side when both
        /// body sides are smaller, and the lowered value carries over to later bodies.
        /// </summary>
        float PaintViewMaxSize = PlatformSpec.PaintViewMaxSize;
        /// <summary>
        /// Selected function index copied from SwitchFuncButtons; 4 means the settings panel is
        /// open.
        /// </summary>
        private int SwitchButtonIndex = 0;
        /// <summary>
        /// Image area above the control stack, in scaled screen pixels. New touches must start
        /// inside it, and RT2dControl has its size.
        /// </summary>
        private Rectanglef ImageBgRectf;
        /// <summary>
        /// Mask size in pixels. PaintViewScale is body width over mask width, 2 when a 2048-wide
        /// body gets a 1024-wide mask.
        /// </summary>
        private Sizef PaintViewSize;
        private float PaintViewScale;
        /// <summary>
        /// Top of the bottom control stack in unscaled units; the settings panel is stacked upward
        /// from it and ImageBgRectf ends one margin above it.
        /// </summary>
        private float ComponentsStartY;

        /// <summary>
        /// IsDrawValues shows the adjustment value panel while an adjust slider is held;
        /// IsShowBrushSize shows the brush preview while a settings slider is held.
        /// </summary>
        private bool IsDrawValues = false;
        private bool IsShowBrushSize = false;
        private bool IsShowBrushSizeValue = true;

        /// <summary>
        /// Scales that fit the source's width or height to the image area, and the source's size at
        /// the smaller of the two; UpdateImageScale sets them.
        /// </summary>
        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }
        /// <summary>
        /// ScaleFactor is the factor of the last pinch frame; SpriteScale is the current zoom of
        /// the source inside RT2dControl.
        /// </summary>
        public float ScaleFactor { get; private set; }
        public float SpriteScale { get; private set; }

        /// <summary>
        /// Mask-view rectangle size in scaled pixels per body pixel, passed with each drag call to
        /// PaintView.
        /// </summary>
        private Vector2 PaintViewRectScale;

        private PaintModes PaintMode = PaintModes.Move;
        /// <summary>
        /// ScaleFrameColor converted to a 0 to 1 vector for the outline shaders.
        /// </summary>
        private Vector3 ScaleFrameColorV3;

        private float StartAngle;
        private float StartDistance;
        private float StartDiagonal;

        private float wAspectRatio;
        private float hAspectRatio;
        /// <summary>
        /// Fade progress copied from FAnimationForFade while it runs. Opening runs 1 to 0 and
        /// closing 0 to 1, so a value above .5 when the fade ends means it was the close.
        /// </summary>
        private float Fade = 1f;

        /// <summary>
        /// Set once a second finger lands and kept until every finger lifts; while set,
        /// single-finger painting, handle dragging and panning are off.
        /// </summary>
        private bool IsMultiTouchStarted = false;


        /// <summary>
        /// What the current warp-mode drag moves: one corner handle, the body, or nothing.
        /// </summary>
        DragModes DragMode = DragModes.Null;

        /// <summary>
        /// Slide and scale animations of this component itself, created afresh in
        /// SetMatrixAnimation and read by ComponentAnimation.
        /// </summary>
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;

        /// <summary>
        /// Drives an animated ReSize; its X, Y, Z and W are the rectangle's X, Y, width and height
        /// in unscaled units.
        /// </summary>
        private Vector4Animation V4AnimationForResize;
        Vector2 StartScale = Vector2.Zero;
        Vector2 StartPos = Vector2.Zero;
        bool IsHide;
        bool IsDispose;

        FloatAnimation FAnimationForFade;

        /// <summary>
        /// Frame style DrawText2d uses when it draws a border.
        /// </summary>
        public FrameTypes FrameType = FrameTypes.Circle;
        /// <summary>
        /// Function index restored when a touch above the settings panel closes it.
        /// </summary>
        private int LastSelectedIndex;

        /// <summary>
        /// IsDemo leaves the OK button out of the open animation and unloads it at once on close;
        /// Clean marks the demo finished.
        /// </summary>
        public bool IsDemoFinished = false;

        public bool IsDemo = false;

        /// <summary>
        /// Blocks touch handling; setting it to true also drops the current capture, so a gesture
        /// in progress ends.
        /// </summary>
        private bool _IsDontTouch = false;
        public bool IsDontTouch
        {
            set
            {
                _IsDontTouch = value;
                if (_IsDontTouch)
                {
                    IsTouchCaptured = false;
                }
            }

            get
            {
                return _IsDontTouch;
            }
        }

        public bool IsShowBrushCursor = true;
        /// <summary>
        /// Id of the last processed touch snapshot, starting at -1 so the first snapshot is taken;
        /// touch handling runs only when LoaddedEffects advances it.
        /// </summary>
        private int TCollectionIndex = -1;

        /// <summary>
        /// Set once closing has started; after that Update only advances animations, and
        /// SetMatrixAnimation ignores further requests.
        /// </summary>
        public bool IsDisposing { get; private set; }



        /// <summary>
        /// Degrees to radians: 90 gives about 1.5708.
        /// </summary>
        public float ConvertToRadian(float degree)
        {
            return degree * (float)(Math.PI / 180);
        }


        /// <summary>
        /// True for the modes in which a single touch strokes the mask.
        /// </summary>
        private bool IsPaintModePaint
        {
            get
            {
                return PaintMode == PaintModes.Paint
                    || PaintMode == PaintModes.PaintMore
                    || PaintMode == PaintModes.Eraser;
            }
        }



        /// <summary>
        /// True from the press of a touch that began in the image area until its release or until
        /// no finger remains, which lets a drag continue outside the area.
        /// </summary>
        public bool IsTouchCaptured { get; private set; } = false;
        /// <summary>
        /// Keeps the rectangle in unscaled units, and LoadComponents scales Rectf later. The source
        /// is only read from the ref argument, and it must be a RenderTarget2D for SaveResult to
        /// work.
        /// </summary>
        public BodyComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            this.Rectf = rect;
            this.Text2DSource = text2DSource;
        }
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Rectf minus Padding. Padding has to be set before LoadContent, since LoadComponents
        /// reads it there.
        /// </summary>
        public Rectanglef ItemsRectf { get; private set; }
        public Margin Padding;


        /// <summary>
        /// Order matters here. The effects and RT2dBlendBodyWarp exist before LoadComponents, which
        /// sets ItemsRectf and ComponentsStartY and scales Rectf. ImageBgRectf and RT2dControl are
        /// built from those, and UpdateImageScale needs ImageBgRectf. LoadBlendTexture runs last
        /// because it needs BodyPaths, the function switch and the fitted sizes.
        /// </summary>
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));


            Font = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);


            // FrameDistance 0 makes the handle frame coincide with the body's edges.
            FrameDistance = 0;

            StringLczBrushSize = Strings.GetString("Brush Size");
            StringLczHardness = Strings.GetString("Hardness");
            StringLczAlpha = Strings.GetString("Opacity");

            StringLczBrightness = Strings.GetString("Brightness");
            StringLczContrast = Strings.GetString("Contrast");
            StringLczOpacity = Strings.GetString("Opacity");

            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // Source-sized, so the body layer lines up pixel for pixel with the source in the
            // overlay pass.
            RT2dBlendBodyWarp = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height,
                RenderTargetUsage.DiscardContents);

            // Fills the single pixel with all bits set.
            Text2DPoint.SetData(new[] { -1 });

            EffWarp = LoaddedEffects.PerspectiveEffect;
            EffOverlay = LoaddedEffects.BlendingModes;
            OriginSource = new Vector2(Text2DSource.Width / 2f, Text2DSource.Height / 2f);
            // Width in pixels of the lines joining the handles.
            LineThickness = (int)PlatformSpec.GetScaledSizeIfDemo(1.5f);
            LoadComponents();

            // Image area: from ItemsRectf's top-left across the full Rectf width, down to one
            // margin above the control stack. ComponentsStartY is unscaled, hence the multiply by
            // Scale, while Rectf is already scaled.
            ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width,
                (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);

            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height,
                RenderTargetUsage.DiscardContents);

            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DFade.SetData(new[] { 0 });

            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);

            // Copied once here, so ScaleFrameColor must be set before LoadContent to affect the
            // outline shaders.
            ScaleFrameColorV3 = new Vector3(ScaleFrameColor.R / 255f, ScaleFrameColor.G / 255f, ScaleFrameColor.B / 255f);

            EffCircleOutline = LoaddedEffects.CircleOutline;
            EffCircleOutline.Parameters["Thickness"].SetValue(.04f);
            EffCircleOutline.Parameters["Zoom"].SetValue(1.0f);
            EffCircleOutline.Parameters["Alpha"].SetValue(1f);
            EffCircleOutline.Parameters["Color"].SetValue(ScaleFrameColorV3);

            EffRectangleOutLine = LoaddedEffects.RectangleOutLine;
            EffRectangleOutLine.Parameters["feather"].SetValue(.003f);
            EffRectangleOutLine.Parameters["Color"].SetValue(ScaleFrameColorV3);
            EffBrightnessContrast = LoaddedEffects.BrightnessContrast;


            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
            WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);
            var s = WindowSize;

            // Center of the image area in scaled screen pixels; the body starts here and the brush
            // preview is drawn here.
            ScreenCenter = new Vector2(ImageBgRectf.Width / 2f + ImageBgRectf.X, ImageBgRectf.Height / 2f + ImageBgRectf.Y);


            var rw = PlatformSpec.RealResolution.Width;
            LastMin = new Vector2((s.Width - (Text2DSource.Width * SpriteScale)) / 2, (s.Height - (Text2DSource.Height * SpriteScale)) / 2);

            // Fits the source to the image area and centers it, setting SpriteScale, SpritePos and
            // MinScale, which every later position depends on.
            UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);


            var wcH = PlatformSpec.ScaleFrameSize;

            // All four handles use the same image; UpdateScaleArrowPosition later sets their
            // origins to the four corners.
            Text2DLT_ScaleArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", wcH,
                ScreenCenter, 0, 1, 1);

            Text2DRT_ScaleArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", wcH,
                ScreenCenter, 0, 1, 1);

            Text2DLB_ScaleArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", wcH,
                ScreenCenter, 0, 1, 1);

            Text2DRB_ScaleArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", wcH,
                ScreenCenter, 0, 1, 1);

            text2d_Mouse = XnaHelper.CreateText2d("Content/ComponentIcons/1x1.png", wcH,
                new Vector2(0, 0), 0, 1, 1);

            // The fade's Finished event decides whether the component unloads.
            FAnimationForFade = new FloatAnimation();
            FAnimationForFade.Finished += FAnimationForFade_Finished;

            V4AnimationForResize = new Vector4Animation();
            // Loads the default body at index 2 and creates the mask painter; the OK and Cancel
            // buttons are wired after that.
            LoadBlendTexture(ListViewSelectedIndex);
            CancelButton.Clicked += CancelButton_Clicked;
            OkButton.Clicked += OkButton_Clicked;

            base.LoadContent();
        }


        /// <summary>
        /// Swaps the body for BodyPaths[index] while keeping the old body's position, rotation and
        /// on-screen longest side. The corner offsets are left as they are, so the same warp shape
        /// applies to the new body. WarpScale is 1 until the next SetWarpParams. A new PaintView
        /// replaces the old one, so the mask starts over, with a black brush in Remove mode.
        /// </summary>
        public void UpdateSelectedTexture(int index)
        {
            var oldPos = SelectedText2d.Position;
            var oldRot = SelectedText2d.Rotation;
            // Longest side on screen, used as the size of the new Text2d: a 500x1000 body at scale
            // .4 gives 400.
            var oldMax = Math.Max(SelectedText2d.Texture2D.Width, SelectedText2d.Texture2D.Height) * SelectedText2d.Scale.X;

            WarpScale = 1f;


            if (SelectedText2d != null)
            {
                SelectedText2d.Unload();
                SelectedText2d = null;

            }


            Texture2D TextTemp = null;
            // Temporary texture that CreateBody copies into a render target; it is disposed right
            // after.
            XnaHelper.LoadTexture(out TextTemp, BodyPaths[index], true, false, false, false, true);

            CreateBody(TextTemp);

            TextTemp.Dispose();
            TextTemp = null;


            // Min size is a twentieth of the fitted source's shorter side; max size is the full
            // shorter side.
            SelectedText2d = XnaHelper.CreateText2d(SelectedText2d_Texture, oldMax, oldPos, 0,
                Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20f,
                Math.Min(FullScreenScaledWidth, FullScreenScaledHeight));

            SelectedText2d.Rotation = oldRot;
            if (RT2dBodyWarp != null)
            {
                RT2dBodyWarp.Dispose();
                RT2dBodyWarp = null;
            }

            // Same size as the new body, so the warp pass draws it one to one.
            RT2dBodyWarp = XnaHelper.CreateRenderTarget(GraphicsDevice, SelectedText2d.Texture2D.Width,
                SelectedText2d.Texture2D.Height,
                RenderTargetUsage.DiscardContents);

            if (PaintView != null)
            {
                PaintView.Unload();
                PaintView = null;
            }

            var text2d = SelectedText2d.Texture2D;
            var w = text2d.Width;
            var h = text2d.Height;
            var hAr = 0f;



            // Example: a 600x900 body with a 1024 cap lowers the cap to 900 and gets a 600x900
            // mask; a 2048x1024 body keeps 1024 and gets a 1024x512 mask.
            if (w < PaintViewMaxSize && h < PaintViewMaxSize)
            {
                PaintViewMaxSize = Math.Max(w, h);
            }

            if (h > w)
            {
                hAr = h / (float)w;
                PaintViewSize = new Sizef(PaintViewMaxSize / hAr, PaintViewMaxSize);
            }
            else
            {
                hAr = w / (float)h;
                PaintViewSize = new Sizef(PaintViewMaxSize, PaintViewMaxSize / hAr);
            }


            PaintViewScale = w / (float)PaintViewSize.Width;


            // Mask-view rectangle 150 units wide with the body's aspect ratio; the view itself
            // stays hidden.
            Rectanglef rectf = new Rectanglef(6, 6, 150, 150 * (h / (float)w));

            PaintViewRectScale = new Vector2(rectf.Width * PlatformSpec.Scale / (float)w, rectf.Height * PlatformSpec.Scale / (float)h);

            // BrushScale is mask pixels per body pixel, the inverse of PaintViewScale.
            PaintView = new UIPaintView(Game, rectf, PaintViewSize)
            {
                BrushScale = PaintViewSize.Width / (float)SelectedText2d.Texture2D.Width,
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
            PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Remove);

            // The next Draw re-renders the warp for the new body and recomposes the view.
            IsUpdateBlendImageInDraw = true;
            SwitchFuncButtons.SetSelectedIndex(1);

            BtnBeforeAfter.Visible = true;
            BtnBeforeAfter.Enabled = true;
            IsUpdateLayoutInDraw = true;



        }



        /// <summary>
        /// Copies a loaded texture into a new render target of the same size, cleared to
        /// transparent first, and stores it in SelectedText2d_Texture; afterwards the device is
        /// back on the back buffer.
        /// </summary>
        private void CreateBody(Texture2D text2d)
        {

            SelectedText2d_Texture = XnaHelper.CreateRenderTarget(GraphicsDevice, text2d.Width, text2d.Height,
                RenderTargetUsage.DiscardContents);

            GraphicsDevice.SetRenderTarget(SelectedText2d_Texture);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate,
                PlatformSpec.BlendState,
                null, null,
                null);

            SBatch.Draw(text2d, Vector2.Zero,
                null,
                Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// First-time body setup. It creates the body centered in the image area, with its longest
        /// side at half the fitted shorter side. It then allocates RT2dBodyWarp and the mask
        /// painter, subscribes to the function switch, and runs that handler for index 1 so
        /// PaintMode starts as WarpLayer. Only LoadContent calls it; later changes go through
        /// UpdateSelectedTexture.
        /// </summary>
        private void LoadBlendTexture(int index)
        {
            Texture2D testTextureTemp = null;
            XnaHelper.LoadTexture(out testTextureTemp, BodyPaths[ index], true, false, false, false, true);




            CreateBody(testTextureTemp);

            testTextureTemp.Dispose();
            testTextureTemp = null;

            var maxS = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 2f;
            // Image-area center made local to RT2dControl and then relative to the source's
            // top-left, which is how body positions are stored.
            var pos = -Rectf_Location + ScreenCenter - SpritePos;
            SelectedText2d = XnaHelper.CreateText2d(SelectedText2d_Texture, maxS, pos, 0,
                Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20f,
                Math.Min(FullScreenScaledWidth, FullScreenScaledHeight));


            RT2dBodyWarp = XnaHelper.CreateRenderTarget(GraphicsDevice, SelectedText2d.Texture2D.Width,
                SelectedText2d.Texture2D.Height, RenderTargetUsage.DiscardContents);

            var text2d = SelectedText2d.Texture2D;
            var w = text2d.Width;
            var h = text2d.Height;
            var hAr = 0f;



            if (w < PaintViewMaxSize && h < PaintViewMaxSize)
            {
                PaintViewMaxSize = Math.Max(w, h);
            }

            if (h > w)
            {
                hAr = h / (float)w;
                PaintViewSize = new Sizef(PaintViewMaxSize / hAr, PaintViewMaxSize);
            }
            else
            {
                hAr = w / (float)h;
                PaintViewSize = new Sizef(PaintViewMaxSize, PaintViewMaxSize / hAr);
            }


            PaintViewScale = w / (float)PaintViewSize.Width;


            Rectanglef rectf = new Rectanglef(6, 6, 150, 150 * (h / (float)w));

            PaintViewRectScale = new Vector2(rectf.Width * PlatformSpec.Scale / (float)w, rectf.Height * PlatformSpec.Scale / (float)h);

            PaintView = new UIPaintView(Game, rectf, PaintViewSize)
            {
                BrushScale = PaintViewSize.Width / (float)SelectedText2d.Texture2D.Width,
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
            // The brush starts in Add mode with BrushColor as set so far; the handler call below
            // leaves the brush alone for index 1.
            PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Add);
            IsUpdateBlendImageInDraw = true;

            SwitchFuncButtons.SetSelectedIndex(1);


            BtnBeforeAfter.Visible = true;
            BtnBeforeAfter.Enabled = true;
            IsUpdateLayoutInDraw = true;


            // Runs only when the caller set IsInitWithFadeAnimation before LoadContent.
            if (IsInitWithFadeAnimation)
            {
                FadeOpenAnimation();
            }

            // Subscribed after the switch already shows index 1. The handler is then called
            // directly with index 1 and last index 0, so PaintMode and LastSelectedIndex match the
            // switch.
            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;
            SwitchFuncButtons_ItemSelected(null, new ItemSelectedEventArgs() { Index = 1, LastIndex = 0 });
        }


        public bool IsDisposeSourceAfterUnload = false;
        /// <summary>
        /// Builds every child control in unscaled units and adds each to Game.Components with its
        /// own DrawOrder. Below ComponentsStartY go the function switch flanked by Cancel and OK,
        /// the opacity, brightness and contrast sliders, and the body list. Above it go the
        /// settings panel's brush opacity, hardness, brush size and mask buttons. It ends by
        /// scaling Rectf and ItemsRectf, starting the open animation and disabling the settings
        /// controls.
        /// </summary>
        private void LoadComponents()
        {
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            var ITEM_SIZE = PlatformSpec.PanelHeight;
            var ITEM_H_SIZE = PlatformSpec.SliderHeight;
            var ITEM_MARGIN = PlatformSpec.ItemsMargin;
            var itemSize = PlatformSpec.PanelHeight * 1.5f;
            var itemR = PlatformSpec.ItemsCornerRadius;
            // Example: with ItemsRectf from 0 to 1000, margin 10, panel 60, slider 40 and list
            // item 90, this gives 680; the sliders start at 750, 800 and 850, and the list starts
            // at 900 and ends at 990.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (ITEM_MARGIN * 5 + ITEM_SIZE + ITEM_H_SIZE * 3 + itemSize);


            // Cancel sits at the left of the switch row, shifted left by half an item times the
            // corner radius.
            var entryCancelRectf = new Rectanglef(ItemsRectf.X + -ITEM_SIZE / 2 * itemR, ComponentsStartY, ITEM_SIZE, ITEM_SIZE);
            CancelButton = new UIButtonView(Game, entryCancelRectf, SwitchModes.TextAndIcon, "Content/ComponentIcons/Cancel.png",
                null, ButtonContentModes.IconOnly, "")
            {
                IsBackButton = true,
                CornerRadius = itemR,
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
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            CancelButton.DrawOrder = 101;  
            Game.Components.Add(CancelButton);

            var entryOkRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - ITEM_SIZE, ComponentsStartY, ITEM_SIZE, ITEM_SIZE);
            OkButton = new UIButtonView(Game, entryOkRectf, SwitchModes.TextAndIcon, "Content/ComponentIcons/Ok.png",
                null, ButtonContentModes.IconOnly, "")
            {
                CornerRadius = itemR,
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


            var funcModeR = Strings.GetString("Move");

            var switchFunctions = new List<string>
            {
                funcModeR,
                Strings.GetString("Warp"),
                Strings.GetString("Apply"),
                Strings.GetString("Wipe"),
                Strings.GetString("Settings"),

            };

            var switchFunctionImages = new List<String>
            {
                "Content/ComponentIcons/MultiTouch.png",
                "Content/ComponentIcons/Warp.png",
                "Content/ComponentIcons/Apply.png",
                "Content/ComponentIcons/Wipe.png",
                "Content/ComponentIcons/CompSettings.png",


            };

            // Switch width is one panel height per function, five in all; the sliders and settings
            // controls reuse this width.
            var pw = switchFunctions.Count * ITEM_SIZE;

            var entrySFMRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - pw / 2, ComponentsStartY, pw, ITEM_SIZE);
            SwitchFuncButtons = new UISwitchView(Game, entrySFMRectf, switchFunctions,
                    switchFunctionImages, 0)
            {
                BorderThickness = 1 * PlatformSpec.Scale,
                CornerRadius = .7f,
                ThumbScale = .97f,
                TextScaleHeightRatio = .18f,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.TextAndIcon,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };


            SwitchFuncButtons.Initialize();
            SwitchFuncButtons.DrawOrder = 103;
            Game.Components.Add(SwitchFuncButtons);
            var pw2 = pw;

            var entryOpacityRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - pw2 / 2, ComponentsStartY +
               ITEM_SIZE + PlatformSpec.ItemsMargin, pw2, ITEM_H_SIZE);

            // Opacity slider between .2 and .5. The value panel shows it doubled as a percentage,
            // so .45 reads as 90.
            SliderOpacity = new UISliderView(Game, entryOpacityRectf, .2f, .5f, OpacityValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Opacity"),
                CornerRadius = 1,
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
            // Adjust sliders show the value panel while they are held.
            SliderOpacity.TouchCaptureStarted += SliderAdjust_TouchCaptureStarted;
            SliderOpacity.TouchCaptureFinished += SliderAdjust_TouchCaptureFinished;

            var entryBrightnessRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - pw2 / 2, ComponentsStartY +
                ITEM_SIZE + PlatformSpec.ItemsMargin * 2 + ITEM_H_SIZE, pw2, ITEM_H_SIZE);

            // Brightness slider between 0 and .3; UpdateLayout subtracts .3 before passing it to
            // the shader.
            SliderBrightness = new UISliderView(Game, entryBrightnessRectf, 0, .3f, BrightnessValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Brightness"),
                CornerRadius = 1,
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

            SliderBrightness.Initialize();
            SliderBrightness.DrawOrder = 104;
            Game.Components.Add(SliderBrightness);
            SliderBrightness.TouchCaptureStarted += SliderAdjust_TouchCaptureStarted;
            SliderBrightness.TouchCaptureFinished += SliderAdjust_TouchCaptureFinished;

            var entryContrastRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - pw2 / 2, ComponentsStartY +
                 ITEM_SIZE + PlatformSpec.ItemsMargin * 3 + ITEM_H_SIZE * 2, pw2, ITEM_H_SIZE);

            // Contrast slider between -.5 and .5, starting at .4.
            SliderContrast = new UISliderView(Game, entryContrastRectf, -.5f, .5f, ContrastValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Contrast"),
                CornerRadius = 1,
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

            SliderContrast.Initialize();
            SliderContrast.DrawOrder = 104;
            Game.Components.Add(SliderContrast);

            SliderContrast.TouchCaptureStarted += SliderAdjust_TouchCaptureStarted;
            SliderContrast.TouchCaptureFinished += SliderAdjust_TouchCaptureFinished;


            var entryContrastRectf2 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - ItemsRectf.Width / 2, ComponentsStartY +
                ITEM_SIZE + PlatformSpec.ItemsMargin * 4 + ITEM_H_SIZE * 3, ItemsRectf.Width, itemSize);


            // One body per file; the list labels them with the numbers 1 to N.
            BodyPaths = PlatformSpec.GetFiles("Content/Textures/Body/Flatten", true);


            string[] texts = new string[BodyPaths.Length];


            for (int i = 0; i < texts.Length; i++)
            {
                texts[i] = (i + 1).ToString();
            }

            List<Texture2D> text2ds = new List<Texture2D>();
            // row (6) divides the sheet's width and col (3) its height, so the thumbnail sheet is
            // a 6 by 3 grid, of which only the first 17 cells are taken, left to right then top to
            // bottom.
            var row = 6;
            var col = 3;
            var count = 17;

            Texture2D temptext = null;
            XnaHelper.LoadTexture(out temptext, "Content/Textures/Body/thumb.jpg", false, false, false, false, true);

            int w = temptext.Width / row;
            int h = temptext.Height / col;

            var pre = 0;
            for (int y = 0; y < col; y++)
            {
                for (int x = 0; x < row; x++)
                {
                    // Once 17 cells are taken, this break ends the inner loop and the outer loop's
                    // next pass breaks at once, so no further cells are cut.
                    if (pre == count)
                        break;

                    var rt = XnaHelper.CreateRenderTarget(GraphicsDevice, w, h, RenderTargetUsage.DiscardContents);

                    GraphicsDevice.SetRenderTarget(rt);
                    GraphicsDevice.Clear(Color.Transparent);

                    SBatch.Begin(SpriteSortMode.Immediate,
                        PlatformSpec.BlendState,
                        null, null,
                        null);

                    // Drawing the whole sheet shifted by the cell's offset leaves just that cell
                    // inside the w by h target.
                    SBatch.Draw(temptext, new Vector2(-x * w, -y * h), Color.White);

                    SBatch.End();
                    text2ds.Add(rt);
                    pre++;
                }
            }


            // Restores the back buffer once, after all cells.
            GraphicsDevice.SetRenderTarget(null);

            temptext.Dispose();
            temptext = null;


            // ListViewSelectedIndex (2) is preselected so that it matches the body
            // LoadBlendTexture loads.
            ListViewBodies = new UIListView_TextureList(Game, entryContrastRectf2, texts, text2ds, ListViewSelectedIndex)
            {
                FullText = "9999999",
                AnimationBlurEffect = PlatformSpec.AnimationBlurEffect,
                IsUnselectItemIsPointOutSide = false,

                TextCenter = 1.35f,
                IconCenter = 2f,
                IconScale = .925f,
                BorderThickness = 0 * PlatformSpec.Scale,
                ItemsCornerRadius = 0,
                MaxDuralation = .5f,
                ItemLeftMargin = ITEM_MARGIN * (1.25f * PlatformSpec.Scale),
                ItemSize = new Sizef(itemSize * PlatformSpec.Scale,
                itemSize * PlatformSpec.Scale),


                ItemBorderMode = ItemBorderModes.Item,
                SliderSelectMode = SliderSelectModes.Near,
                SliderTransformMode = SliderTransformModes.Zero,

                ItemBgColor = PlatformSpec.UIBorderColor,
                ItemSelectedBgColor = PlatformSpec.UIThumbColor,
                ControlBgColor = Color.Transparent,
                TextColor = PlatformSpec.UIThumbColorDark,
                DrawOrder = 105


            };

            ListViewBodies.Initialize();
            Game.Components.Add(ListViewBodies);

            var newMargin = PlatformSpec.ItemsMargin;

            // The settings panel stacks upward from ComponentsStartY. With the numbers of the
            // layout example, brush opacity sits at 630, hardness at 580, brush size at 530 and
            // the mask buttons at 460.
            var entryBrushAlphaRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - pw2 / 2, ComponentsStartY - ITEM_H_SIZE - newMargin, pw2, ITEM_H_SIZE);


            // Brush opacity slider from 1 to 100; its value is cast to int when applied.
            SliderBrushAlpha = new UISliderView(Game, entryBrushAlphaRectf, 1, 100, BrushAlphaValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Opacity"),
                CornerRadius = 1,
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
            // Settings sliders show the brush preview while held, instead of the value panel.
            SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;

            // Each step adds one margin plus the height of the control just placed.
            newMargin += PlatformSpec.ItemsMargin + ITEM_H_SIZE;

            var entryHardnessRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - pw2 / 2, ComponentsStartY - ITEM_H_SIZE - newMargin, pw2, ITEM_H_SIZE);



            SliderHardness = new UISliderView(Game, entryHardnessRectf, 0, 1, HardnessValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Hardness"),
                CornerRadius = 1,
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

            newMargin += PlatformSpec.ItemsMargin + ITEM_H_SIZE;



            var entryBrushSizeRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - pw2 / 2, ComponentsStartY - ITEM_H_SIZE - newMargin, pw2, ITEM_H_SIZE);

            SliderBrushSize = new UISliderView(Game, entryBrushSizeRectf, BrushSizeMin, 1, BrushSizeValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Brush Size"),
                CornerRadius = 1,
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

            newMargin += PlatformSpec.ItemsMargin + ITEM_SIZE;


            var entrySwitchMaskButtonsRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - pw2 / 2,
              ComponentsStartY - ITEM_H_SIZE - newMargin, pw2, ITEM_SIZE);

            var invertModeR = Strings.GetString("Invert");

            var switchMaskFunctionsTexts = new List<string>
            {
                invertModeR,
                Strings.GetString("Clear"),
                Strings.GetString("Fill"),

            };

            var switchMaskFunctionsImages = new List<String>
            {
                "Content/ComponentIcons/Invert.png",
                "Content/ComponentIcons/Clear.png",
                "Content/ComponentIcons/Fill.png",
            };

            // Presses on these buttons are handled in SwitchMaskButtons_ItemSelected.
            SwitchMaskButtons = new UISwitchButtonView(Game, entrySwitchMaskButtonsRectf, switchMaskFunctionsTexts,
               switchMaskFunctionsImages, -1)
            {
                BorderThickness = 1 * PlatformSpec.Scale,
                CornerRadius = .7f,
                ThumbScale = 1f,
                TextScaleHeightRatio = .18f,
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

            var pSize = PlatformSpec.BeforeAfterButtonSize;
            // Top-right corner of Rectf, one margin in from both edges.
            var entryBeforeAfterRectf = new Rectanglef(Rectf.X + Rectf.Width - (pSize + PlatformSpec.ItemsMargin),
                Rectf.Y + PlatformSpec.ItemsMargin, pSize, pSize);

            BtnBeforeAfter = new UIButtonView(Game, entryBeforeAfterRectf, SwitchModes.TextAndIcon,
                "Content/ComponentIcons/BeforeAfter.png", null,
                ButtonContentModes.IconOnly, "")
            {
                CornerRadius = 1f,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = .25f,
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


            // Stays hidden and disabled until a body exists; LoadBlendTexture and
            // UpdateSelectedTexture turn it on.
            BtnBeforeAfter.Enabled = false;
            BtnBeforeAfter.Visible = false;
            BtnBeforeAfter.DrawOrder = 300;

            // From here on Rectf and ItemsRectf are in scaled units, while the child rectangles
            // above were given unscaled ones.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            ComponentOpenAnimation();

            // Settings controls start disabled.
            SwitchMaskButtons.Enabled = false;
            SliderBrushSize.Enabled = false;
            SliderHardness.Enabled = false;
            SliderBrushAlpha.Enabled = false;


        }


        /// <summary>
        /// Slides each main control up from just below the screen with elastic easing; the start
        /// offset is the screen height minus the control's top. OK is left out in demo mode.
        /// </summary>
        void ComponentOpenAnimation()
        {
            //SwitchButtons
            SwitchFuncButtons.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseOut,
                0,
                1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y),
                Vector2.Zero,
                Duralation,
                Delay);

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

            //Sliders
            SliderOpacity.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseOut,
                0,
                1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y),
                Vector2.Zero,
                Duralation,
                Delay);
            SliderBrightness.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseOut,
                0,
                1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrightness.Rectf.Y),
                Vector2.Zero,
                Duralation,
                Delay);
            SliderContrast.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseOut,
                0,
                1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderContrast.Rectf.Y),
                Vector2.Zero,
                Duralation,
                Delay);

            //List
            ListViewBodies.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseOut,
                0,
                1,
                new Vector2(0, PlatformSpec.RealResolution.Height - ListViewBodies.Rectf.Y),
                Vector2.Zero,
                Duralation,
                Delay);

        }


        /// <summary>
        /// Reverses the open animation in .4 seconds, shrinking to .8 while sliding down, with hide
        /// and dispose requested for each child. Some controls are unloaded at once instead of
        /// animated: OK in demo mode, the before/after button when there is no body, and the
        /// settings controls unless function 4 is selected. It ends by starting this component's
        /// fade-out.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            var d = .4f;

            //SwitchButtons  
            SwitchFuncButtons.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseIn,
                 1,
                 .8f,
                 Vector2.Zero,
                 new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y),
                 d,
                 Delay,
                 true,
                 true);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(
                 Elastic.EaseOut,
                 Elastic.EaseIn,
                  1,
                  .8f,
                  Vector2.Zero,
                  new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                  d,
                  Delay,
                  true,
                  true);
            }
            else
            {
                OkButton.Unload();
            }
            CancelButton.SetMatrixAnimation(
             Elastic.EaseOut,
             Elastic.EaseIn,
              1,
              .8f,
              Vector2.Zero,
              new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
              d,
              Delay,
              true,
              true);


            //Sliders
            SliderOpacity.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseIn,
                 1,
                 .8f,
                 Vector2.Zero,
                 new Vector2(0, PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y),
                 d,
                 Delay,
                 true,
                 true);
            SliderBrightness.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseIn,
                 1,
                 .8f,
                 Vector2.Zero,
                 new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrightness.Rectf.Y),
                 d,
                 Delay,
                 true,
                 true);
            SliderContrast.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseIn,
                 1,
                 .8f,
                 Vector2.Zero,
                 new Vector2(0, PlatformSpec.RealResolution.Height - SliderContrast.Rectf.Y),
                 d,
                 Delay,
                 true,
                 true);

            //List
            ListViewBodies.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseIn,
                 1,
                 .8f,
                 Vector2.Zero,
                 new Vector2(0, PlatformSpec.RealResolution.Height - ListViewBodies.Rectf.Y),
                 d,
                 Delay,
                 true,
                 true);


            if (SelectedText2d != null)
            {
                BtnBeforeAfter.SetMatrixAnimation(
                    Elastic.EaseOut,
                    Elastic.EaseIn,
                     1,
                     .8f,
                     Vector2.Zero,
                     new Vector2(0, PlatformSpec.RealResolution.Height - ListViewBodies.Rectf.Y),
                     d,
                     Delay,
                     true,
                     true);
            }
            else
            {
                BtnBeforeAfter.Unload();
            }


            // The settings panel is on screen only in function 4.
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
        /// Same slide-in as ComponentOpenAnimation, applied to the four settings controls.
        /// </summary>
        void SettingOpenAnimation()
        {
            SliderBrushSize.SetMatrixAnimation(
               Elastic.EaseOut,
               Elastic.EaseOut,
               0,
               1,
               new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y),
               Vector2.Zero,
               Duralation,
               Delay);

            SliderHardness.SetMatrixAnimation(
             Elastic.EaseOut,
             Elastic.EaseOut,
             0,
             1,
             new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y),
             Vector2.Zero,
             Duralation,
             Delay);

            SliderBrushAlpha.SetMatrixAnimation(
               Elastic.EaseOut,
               Elastic.EaseOut,
               0,
               1,
               new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y),
               Vector2.Zero,
               Duralation,
               Delay);

            SwitchMaskButtons.SetMatrixAnimation(
               Elastic.EaseOut,
               Elastic.EaseOut,
               0,
               1,
               new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y),
               Vector2.Zero,
               Duralation,
               Delay);
        }


        /// <summary>
        /// Slides the settings controls away and hides them; with isDispose they are also disposed,
        /// as when the whole component closes.
        /// </summary>
        void SettingCloseAnimation(bool isDispose = false)
        {
            var d = .4f;
            SliderBrushSize.SetMatrixAnimation(
             Elastic.EaseOut,
             Elastic.EaseIn,
              1,
              .6f,
              Vector2.Zero,
              new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y),
               d,
               Delay,
               true,
               isDispose);

            SliderHardness.SetMatrixAnimation(
            Elastic.EaseOut,
            Elastic.EaseIn,
             1,
             .6f,
             Vector2.Zero,
             new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y),
             d,
                Delay,
               true,
               isDispose);

            SliderBrushAlpha.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseIn,
                 1,
                 .6f,
                 Vector2.Zero,
                 new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y),
                 d,
               Delay,
               true,
               isDispose
               );

            SwitchMaskButtons.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseIn,
                 1,
                 .6f,
                 Vector2.Zero,
                 new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y),
                 d,
               Delay,
               true,
               isDispose);
        }


        /// <summary>
        /// Pressing or releasing before/after forces a recompose, so UpdateLayout switches between
        /// the source alone and the blended result.
        /// </summary>
        private void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        private void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }


        /// <summary>
        /// Shows the value panel while brightness, contrast or opacity is dragged.
        /// </summary>
        private void SliderAdjust_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsDrawValues = true;
            PrepareDrawValuesForAdjust();

        }

        private void SliderAdjust_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsDrawValues = false;

        }

        /// <summary>
        /// Settings sliders toggle the brush preview instead of the value panel.
        /// </summary>
        private void Slider_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsShowBrushSize = false;

        }

        private void Slider_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsShowBrushSize = true;
            PrepareDrawValuesForBrush();

        }

        /// <summary>
        /// Example: brightness .15, contrast .4 and opacity .45 give lines ending in 15, 40 and 90.
        /// Opacity is doubled so that its .5 maximum reads 100, and TextScale makes the three lines
        /// three OnScreenTextHeights tall.
        /// </summary>
        void PrepareDrawValuesForAdjust()
        {
            DrawValues = StringLczBrightness + (BrightnessValue * 100).ToString(" 0") + "\n" +
                      StringLczContrast + (ContrastValue * 100).ToString(" 0") + "\n" +
                      StringLczOpacity + (OpacityValue * 2 * 100).ToString(" 0");

            var cnt = 3;

            FullTextSize = Font.MeasureString(DrawValues);
            TextScale = PlatformSpec.OnScreenTextHeight * cnt / FullTextSize.Y;
            TextSize = FullTextSize * TextScale;
            TextSizeOrigin = FullTextSize / 2f;
        }


        /// <summary>
        /// Brush size is shown in body pixels from BrushCursorSize, hardness as a percentage and
        /// brush opacity as its raw 1 to 100 value.
        /// </summary>
        void PrepareDrawValuesForBrush()
        {
            DrawValues = StringLczBrushSize + BrushCursorSize.Width.ToString(" 0. px") + "\n" +
                      StringLczHardness + (PaintView.Hardness * 100).ToString(" 0") + "\n" +
                      StringLczAlpha + BrushAlphaValue.ToString(" 0");

            var cnt = 3;

            FullTextSize = Font.MeasureString(DrawValues);
            TextScale = PlatformSpec.OnScreenTextHeight * cnt / FullTextSize.Y;
            TextSize = FullTextSize * TextScale;
            TextSizeOrigin = FullTextSize / 2f;
        }

        /// <summary>
        /// Dividing by WarpScale offsets the warped body being drawn WarpScale times larger, so
        /// strokes keep their on-screen size: brush .5 with WarpScale 1.25 is sent as .4.
        /// </summary>
        void SliderBrushSizeChanged()
        {
            PrepareDrawValuesForBrush();

            BrushSizeValue = SliderBrushSize.Value;

            PaintView.UpdateBrush(HardnessValue, BrushSizeValue / WarpScale);
        }

        /// <summary>
        /// Reapplies the current brush color with the new opacity.
        /// </summary>
        void SliderBrushAlphaChanged()
        {
            PrepareDrawValuesForBrush();

            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Null);
        }
        void SliderHardnessChanged()
        {
            PrepareDrawValuesForBrush();

            HardnessValue = SliderHardness.Value;
            PaintView.UpdateBrush(HardnessValue, BrushSizeValue / WarpScale);
        }

        /// <summary>
        /// Called from Update when either slider moves; it reads both values, so one call covers
        /// both.
        /// </summary>
        void SliderBrightnessContrastChanged()
        {
            BrightnessValue = SliderBrightness.Value;
            ContrastValue = SliderContrast.Value;
            IsUpdateLayoutInDraw = true;
            PrepareDrawValuesForAdjust();


        }

        void SliderOpacityChanged()
        {
            OpacityValue = SliderOpacity.Value;
            IsUpdateLayoutInDraw = true;
            PrepareDrawValuesForAdjust();
        }

        void ListViewTextures_SelectedIndexChanged()
        {
            UpdateSelectedTexture(ListViewBodies.SelectedIndex);
        }
        /// <summary>
        /// Mask actions: invert, clear to black, fill with white. Clear and fill also change the
        /// function that closing Settings returns to, to 1 and 2 respectively, unless that function
        /// was Move.
        /// </summary>
        private void SwitchMaskButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            switch (e.Index)
            {
                case 0: //invert

                    PaintView.Invert();
                    IsUpdateLayoutInDraw = true;

                    break;
                case 1://clear

                    PaintView.Clear(Color.Black);
                    IsUpdateLayoutInDraw = true;

                    if (LastSelectedIndex != 0)
                    {
                        LastSelectedIndex = 1;

                    }
                    break;
                case 2://fill


                    PaintView.Clear(Color.White);
                    IsUpdateLayoutInDraw = true;

                    if (LastSelectedIndex != 0)
                    {
                        LastSelectedIndex = 2;

                    }
                    break;

            }
        }

        /// <summary>
        /// Maps the function switch to PaintMode. Apply paints with a white brush in Add mode, and
        /// Wipe with a black one in Remove mode. Settings keeps LastSelectedIndex so the previous
        /// function can be restored. Leaving Settings slides the panel away without disposing it.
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
                case 0: //Move Mode

                    PaintMode = PaintModes.Move;
                    LastSelectedIndex = 0;

                    break;
                case 1: //Warp Layer


                    PaintMode = PaintModes.WarpLayer;
                    LastSelectedIndex = 1;
                    break;
                case 2: //Paint


                    PaintMode = PaintModes.Paint;
                    BrushColor = Color.White;
                    PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Add);
                    LastSelectedIndex = 2;
                    break;
                case 3: //Eraser

                    BrushColor = Color.Black;
                    PaintView.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValue, BrushModes.Remove);
                    PaintMode = PaintModes.Eraser;
                    LastSelectedIndex = 3;
                    break;
                case 4: //Settings

                    PaintMode = PaintModes.Settings;
                    SettingOpenAnimation();
                    break;
            }

            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Gets WarpMatrix by multiplying the body's scale by WarpScale, letting the Text2d rebuild
        /// its matrix, then restoring scale and matrix. This matches how UpdateLayout draws
        /// RT2dBodyWarp, so touches map onto the warped image. It also resends the brush size
        /// divided by WarpScale.
        /// </summary>
        void CalcWarpMatrix()
        {
            var originMatrix = SelectedText2d.Matrix;
            var originScale = SelectedText2d.Scale;
            SelectedText2d.Scale *= WarpScale;
            SelectedText2d.UpdateLayout();
            WarpMatrix = SelectedText2d.Matrix;
            SelectedText2d.Matrix = originMatrix;
            SelectedText2d.Scale = originScale;
            PaintView.UpdateBrush(HardnessValue, BrushSizeValue / WarpScale);

        }

        /// <summary>
        /// While this button is held, touch on the image is blocked.
        /// </summary>
        private void InvertButton_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsDontTouch = false;
        }

        private void InvertButton_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsDontTouch = true;
        }

        /// <summary>
        /// Resets everything to the starting state. The body is centered with rotation 0 and its
        /// longest side at half the fitted shorter side. Corner offsets are zeroed, function 1 is
        /// selected and the mask is filled white. The sliders go back to .45, 0 and .4. The warp is
        /// re-rendered immediately rather than on the next Draw.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;
            }

            var maxS = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 2f;
            var pos = -Rectf_Location + ScreenCenter - SpritePos;
            SelectedText2d.Position = pos;
            SelectedText2d.Rotation = 0;
            // Example: a fitted shorter side of 800 gives maxS 400, so a 500x1000 body gets scale
            // .4.
            var scale = maxS / Math.Max(SelectedText2d.Texture2D.Width, SelectedText2d.Texture2D.Height);
            SelectedText2d.Scale = new Vector2(scale, scale);

            Text2DLT_ScaleArrow.AddPosition = Vector2.Zero;
            Text2DRT_ScaleArrow.AddPosition = Vector2.Zero;
            Text2DLB_ScaleArrow.AddPosition = Vector2.Zero;
            Text2DRB_ScaleArrow.AddPosition = Vector2.Zero;
            UpdateScaleArrowPosition();



            SwitchFuncButtons.SetSelectedIndex(1);

            PaintView.Clear(Color.White);

            SliderOpacity.SelectValue(.45f, true);
            SliderBrightness.SelectValue(0, true);
            SliderContrast.SelectValue(.4f, true);

            UpdateWarpImage();
            IsUpdateLayoutInDraw = true;

        }


        /// <summary>
        /// Unsubscribes first, so a second click during the close animation does nothing here.
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
            if(SwitchFuncButtons.SelectedIndex==4)
            {
                SettingCloseAnimation(); 
            }
        }
        /// <summary>
        /// SaveResult runs before anything closes, while the render targets still exist.
        /// </summary>
        private void OkButton_Clicked(object sender, EventArgs e)
        {

            SaveResult();

            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation();
            }
        }

        public Rectanglef Rectf { get; private set; }

        /// <summary>
        /// Without animation, rebuilds the rectangles and RT2dControl for the new unscaled
        /// rectangle, then refits and recenters the source. Body and handles are rescaled by the
        /// zoom ratio and the view is recomposed; ComponentsStartY and the child controls keep
        /// their positions. With animation, it only starts V4AnimationForResize, and Update then
        /// applies the non-animated path each frame until it ends.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
        {

            if (!animated)
            {
                Rectf = rectf.Scale(PlatformSpec.Scale);
                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));


                ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width,
                    (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);

                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height,
                    RenderTargetUsage.DiscardContents);

                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;
                var lastScale = SpriteScale;
                UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf, true);

                // After a resize the max size is the shorter side divided by 1.2, tighter than the
                // full shorter side used at creation.
                SelectedText2d.MinSize = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20f;
                SelectedText2d.MaxSize = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 1.2f;



                // UpdateImageScale reset SpriteScale to the fit scale, so body and handles follow
                // by the ratio of old to new.
                if (SpriteScale != lastScale)
                {
                    ApplyZoom(lastScale, SpriteScale);
                }

                UpdateLayout();

            }
            else
            {
                var curRectf = GetRectf();
                V4AnimationForResize.Init(new Vector4(curRectf.X, curRectf.Y, curRectf.Width, curRectf.Height),
                    new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height), Linear.EaseNone, .5f);

            }


        }

        /// <summary>
        /// Fades from 1 to 0; when it ends, FAnimationForFade_Finished sees a low value and keeps
        /// the component.
        /// </summary>
        public void FadeOpenAnimation()
        {
            Visible = true;
            Enabled = true;
            FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation);
        }

        /// <summary>
        /// Length of both fades, passed to FAnimationForFade; it stays 0 unless the caller sets it.
        /// </summary>
        public float FadeAnimDuralation;
        /// <summary>
        /// Marks the component as closing, which stops input in Update, and fades from 0 to 1; when
        /// it ends, the Finished handler unloads the component.
        /// </summary>
        public void FadeCloseAnimation()
        { 
            Enabled = true;
            Enabled = true;
            IsDisposing = true;
            FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation);
        }


        /// <summary>
        /// Fade above .5 at the end means the close fade ran.
        /// </summary>
        private void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            if (Fade > .5f)
            {
                Unload();
            }
        }

        /// <summary>
        /// Rectf converted back to the unscaled units that ReSize takes.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale,
                  Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Applied to the SpriteBatch in Draw while IsComponentAnimation is set.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation = false;
        /// <summary>
        /// Read by LoadBlendTexture, so it must be set before LoadContent.
        /// </summary>
        public bool IsInitWithFadeAnimation = false;



        public Color ControlBgColor;
        public Color BgColor;
        public Color BrushColor;
        public Color ScaleArrowColor;
        public Color ScaleFrameColor;
        /// <summary>
        /// MinScale is overwritten by UpdateImageScale with the fit scale; MaxScale is used as a
        /// multiple of it in the pinch clamp.
        /// </summary>
        public float MinScale;
        public float MaxScale;
        public float FrameDistance;


        /// <summary>
        /// Starts this component's own slide and scale. It is ignored once closing, and with
        /// isDispose it marks closing, so no later request can replace it. isHide and isDispose
        /// take effect in ComponentAnimation when the translation ends.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc,
            float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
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

            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, delay: delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, delay: delay);

        }

        /// <summary>
        /// Builds MatrixComponentAnimation for Draw. With a non-zero scale, the view is scaled
        /// about the top center of Rectf and then translated; when the scale animation is not
        /// running, the scale is taken as 0 and only the translation is used. Once the translation
        /// ends, the component is hidden, unloaded or both, as requested.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float wScale = 0;
                if (ScaleAnimation.IsAnimation)
                {
                    wScale = ScaleAnimation.Update(gameTime);
                }
                if (wScale != 0)
                {
                    var tv2 = TransformAnimation.Update(gameTime);

                    // Example: with Rectf at (100,200), width 400 and scale .5, the point
                    // (300,200) stays put and (500,300) moves to (400,250) before the translation
                    // is added.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2f), -(Rectf.Y), 0))
                        * Matrix.CreateScale(new Vector3(wScale, wScale, 1))
                        * Matrix.CreateTranslation(new Vector3(Rectf.X + (Rectf.Width / 2f), Rectf.Y, 0))
                        * Matrix.CreateTranslation(new Vector3(tv2.X, tv2.Y, 0));
                }
                else
                {
                    MatrixComponentAnimation = Matrix.CreateTranslation(
                        new Vector3(TransformAnimation.Update(gameTime), 1));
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
        /// Order: animations and fade; stop if closing; adjust sliders; resize animation; brush
        /// cursor; body list; settings sliders; then touch, only when a new snapshot is available.
        /// Handlers set dirty flags and leave rendering to Draw.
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
                return;



            // Only one of brightness, contrast and opacity is handled per frame. A value is taken
            // while its slider is held or still animating, and only when it differs from the
            // stored one.
            if ((SliderBrightness.IsTouchCaptured || SliderBrightness.TAnimation.IsAnimation)
                && BrightnessValue != SliderBrightness.Value)
            {
                SliderBrightnessContrastChanged();
            }
            else if ((SliderContrast.IsTouchCaptured || SliderContrast.TAnimation.IsAnimation)
                && ContrastValue != SliderContrast.Value)
            {
                SliderBrightnessContrastChanged();
            }
            else if (SliderOpacity.IsTouchCaptured || SliderOpacity.TAnimation.IsAnimation)
            {
                if (OpacityValue != SliderOpacity.Value)
                {
                    SliderOpacityChanged();
                }
            }



            // Each frame of a resize animation applies the interpolated rectangle at once.
            if (V4AnimationForResize.IsAnimation)
            {
                var v4 = V4AnimationForResize.Update(gameTime);
                ReSize(new Rectanglef(v4.X, v4.Y, v4.Z, v4.W));
            }



            // PaintView flags brush size changes, and the cursor size is recomputed before the
            // ring is drawn.
            if (IsShowBrushCursor && PaintView.IsBrushSizeChanged)
            {
                CreateBrushCursor();
            }

            // A new list selection swaps the body.
            if (ListViewBodies.SelectedIndex != ListViewSelectedIndex)
            {
                ListViewSelectedIndex = ListViewBodies.SelectedIndex;
                ListViewTextures_SelectedIndexChanged();
            }

            // Settings sliders are checked independently, and each applies only when its value
            // changed.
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


            // Touch handling runs once per new snapshot; with an unchanged id the method returns
            // here, skipping base.Update as well.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }


            TCollection = LoaddedEffects.TCollection;


            // In settings, a touch above the mask buttons returns to the previous function, except
            // while a settings slider is dragged or touch is blocked.
            if (!IsShowBrushSize && !IsDontTouch && TCollection.Count > 0 && SwitchButtonIndex == 4) //settings
            {
                if (TCollection[0].Position.Y < SwitchMaskButtons.Rectf.Y - PlatformSpec.ItemsMargin)
                {
                    SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
                }

            }




            // No fingers resets capture, multitouch and drag; a second finger sets multitouch for
            // the rest of the gesture.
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

            // Input is ignored when blocked, while before/after is held, or when an uncaptured
            // touch lies outside the image area; a captured touch is followed anywhere.
            if (TCollection.Count == 0 || IsDontTouch || BtnBeforeAfter.IsTouchCaptured
                || (!IsTouchCaptured && !ImageBgRectf.Contains(TCollection[0].Position)))
            {
                return;
            }

            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();

            // A touch with no previous location is in its first frame. A release counts only for a
            // captured touch, and a move needs a capture and a previous state of pressed or moved.
            var touchLocPressed = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
            var touchLocReleased = TouchLoc.State == TouchLocationState.Released
                && (IsTouchCaptured);
            var touchLocMoved = !touchLocPressed && !touchLocReleased &&
                            IsTouchCaptured &&
                            (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == TouchLocationState.Moved);


            if (touchLocPressed)
            {
                IsTouchCaptured = true;
            }
            if (touchLocReleased)
            {
                DragMode = DragModes.Null;
                IsTouchCaptured = false;

            }


            bool isPointerOnSelectedImage = false;
            // Painting uses the first finger only. The touch is made relative to the source's
            // top-left and mapped through WarpMatrix into body texture pixels, which are passed to
            // PaintView with PaintViewRectScale.
            if (SelectedText2d != null && !IsMultiTouchStarted && IsPaintModePaint)
            {
                if (touchLocReleased)
                {
                    text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X,
                        TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);

                    var pos2 = PerPixelCollision.GetTouchPos(text2d_Mouse, SelectedText2d, WarpMatrix);
                    PaintView.DragCompleted(pos2, PaintViewRectScale);
                }

                if (touchLocPressed && IsPaintModePaint)
                {
                    // WarpMatrix is rebuilt when the stroke starts, so the mapping follows the
                    // current warp.
                    CalcWarpMatrix();
                    text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X,
                        TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);
                    isPointerOnSelectedImage = true;
                    DragMode = DragModes.Texture;

                    var pos = PerPixelCollision.GetTouchPos(text2d_Mouse, SelectedText2d, WarpMatrix);

                    PaintView.DragStarted(pos, PaintViewRectScale);
                }
            }

            // In warp mode a press picks what the drag moves, and moves keep the touch proxy at
            // the finger.
            if (PaintMode == PaintModes.WarpLayer && SelectedText2d != null && !IsMultiTouchStarted)
            {
                if (touchLocPressed)
                {
                    DragStartedForScale();
                }
                else if (TCollection.Count < 2 & touchLocMoved)
                {
                    text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X,
                        TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);
                }


            }


            // & binds tighter than ||, so a captured move alone reaches HandleInput, while the
            // other branch needs multitouch in a listed mode and isPointerOnSelectedImage
            // together.
            if (touchLocMoved || (IsMultiTouchStarted && (PaintMode == PaintModes.Move ||
                PaintMode == PaintModes.WarpLayer ||
                PaintMode == PaintModes.Paint)) &
                 isPointerOnSelectedImage)
            {
                HandleInput();
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Hit-tests the touch proxy against the LB, LT, RB and RT handles, then the warped body.
        /// The first hit wins, so a handle lying over the body takes the drag; with no hit DragMode
        /// is Null and the drag does nothing.
        /// </summary>
        private void CheckDragModeForScale()
        {
            CalcWarpMatrix();
            if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, Text2DLB_ScaleArrow, false))
            {
                DragMode = DragModes.LB;
            }
            else if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, Text2DLT_ScaleArrow, false))
            {
                DragMode = DragModes.LT;
            }
            else if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, Text2DRB_ScaleArrow, false))
            {
                DragMode = DragModes.RB;
            }
            else if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, Text2DRT_ScaleArrow, false))
            {
                DragMode = DragModes.RT;
            }
            else if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, SelectedText2d, WarpMatrix))
            {
                DragMode = DragModes.Texture;
            }
            else DragMode = DragModes.Null;
        }



        /// <summary>
        /// Turns the moved touches of this snapshot into a gesture. Two moving fingers pinch-zoom
        /// the whole view. One moving finger pans, drags a handle or the body, or paints, depending
        /// on the mode. Touches that did not move are not counted.
        /// </summary>
        void HandleInput()
        {

            var collection = LoaddedEffects.TCollection;

            var currentPosition = Vector2.Zero;
            var previousPosition = Vector2.Zero;
            var curpos = Vector2.Zero;
            var curpre = Vector2.Zero;
            var isGesture = false;
            GestureType gestureType = GestureType.None;


            var movingTouchCount = 0;

            for (int i = 0; i < collection.Count; i++)
            {
                if (collection[i].State == TouchLocationState.Moved)
                {
                    movingTouchCount++;
                }
            }

            if (movingTouchCount == 2)
            {
                TouchLocation prevLocA, prevLocB;
                bool b = collection[0].TryGetPreviousLocation(out prevLocA);
                bool c = collection[1].TryGetPreviousLocation(out prevLocB);

                if (b && c)
                {
                    curpos = collection[0].Position;
                    curpre = collection[1].Position;

                    // Each finger's movement since the last snapshot; curpos and curpre hold the
                    // two current positions.
                    currentPosition = curpos - prevLocA.Position;
                    previousPosition = curpre - prevLocB.Position;
                    isGesture = true;
                    gestureType = GestureType.Pinch;
                }
            }
            else if (movingTouchCount == 1)
            {
                TouchLocation prevLocA;

                if (collection[0].TryGetPreviousLocation(out prevLocA))
                {
                    curpos = collection[0].Position;
                    currentPosition = curpos - prevLocA.Position;
                    isGesture = true;
                    gestureType = GestureType.FreeDrag;
                }

            }

            if (isGesture)
            {
                switch (gestureType)
                {
                    case GestureType.FreeDrag:
                        if (PaintMode == PaintModes.Move && !IsMultiTouchStarted)
                        {
                            SpritePos += currentPosition;
                        }
                        else
                        {

                            if (SelectedText2d != null && !IsMultiTouchStarted && PaintMode == PaintModes.WarpLayer)
                            {
                                // Rotates the screen delta by the body's inverse rotation and
                                // divides it by body and handle scale, giving AddPosition units;
                                // subtracting it makes the corner follow the finger.
                                var pos = new Vector2(currentPosition.X * (float)Math.Cos(SelectedText2d.Rotation)
                                    + currentPosition.Y * (float)Math.Sin(SelectedText2d.Rotation),
                                    currentPosition.X * (float)Math.Sin(-SelectedText2d.Rotation)
                                    + currentPosition.Y * (float)Math.Cos(SelectedText2d.Rotation))
                                    / SelectedText2d.Scale / Text2DLT_ScaleArrow.Scale;

                                switch (DragMode)
                                {

                                    case DragModes.Texture:
                                        // The body moves by the raw screen delta, since its
                                        // Position is in RT2dControl pixels relative to SpritePos.
                                        SelectedText2d.Position += currentPosition;
                                        break;
                                    case DragModes.LT:
                                        Text2DLT_ScaleArrow.AddPosition -= pos;
                                        break;
                                    case DragModes.RT:
                                        Text2DRT_ScaleArrow.AddPosition -= pos;
                                        break;
                                    case DragModes.LB:
                                        Text2DLB_ScaleArrow.AddPosition -= pos;
                                        break;
                                    case DragModes.RB:
                                        Text2DRB_ScaleArrow.AddPosition -= pos;
                                        break;

                                }
                                // Returns before CheckDrawableArea, since the source itself has
                                // not moved.
                                IsUpdateBlendImageInDraw = true;
                                IsUpdateLayoutInDraw = true;
                                return;
                            }
                            else if (IsPaintModePaint && !IsMultiTouchStarted)
                            {
                                text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X,
                                          TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);

                                var pos = PerPixelCollision.GetTouchPos(text2d_Mouse, SelectedText2d, WarpMatrix);
                                // Strokes are accepted up to half a brush beyond each body edge,
                                // so the edges can be painted.
                                if (pos.X > -BrushCursorSizeOrigin.Width &&
                                    pos.Y > -BrushCursorSizeOrigin.Height
                                    && pos.X < SelectedText2d.Texture2D.Width + BrushCursorSizeOrigin.Width &&
                                    pos.Y < SelectedText2d.Texture2D.Height + BrushCursorSizeOrigin.Height)
                                {
                                    PaintView.Drag(pos, PaintViewRectScale);
                                }

                                return;

                            }

                        }

                        break;

                    case GestureType.Pinch:
                        var curScale = SelectedText2d.Scale;

                        var off = new Vector2(-Rectf.X, -Rectf.Y);

                        float prevScale = SpriteScale;
                        // This frame's scale factor, from the two fingers' positions relative to
                        // Rectf and their moves.
                        ScaleFactor = PinchZoom.GetScaleFactor
                            (curpos + off, curpre + off,
                            currentPosition, previousPosition);

                        // Zoom is kept between the fit scale and MinScale times MaxScale: with
                        // MinScale .5 and MaxScale 4 that is .5 to 2. At a bound SpriteScale is
                        // set to it and the factor becomes 1.
                        if (SpriteScale * ScaleFactor < MinScale)
                        {
                            SpriteScale = MinScale;
                            ScaleFactor = 1f;
                        }
                        else if (SpriteScale * ScaleFactor > MinScale * MaxScale)
                        {
                            SpriteScale = MinScale * MaxScale;
                            ScaleFactor = 1;
                        }


                        var translateDelta = PinchZoom.GetTranslationDelta
                            (curpos + off, curpre + off,
                              currentPosition, previousPosition, SpritePos, ScaleFactor);





                        // Body and handles follow through ApplyZoom, then the pinch translation
                        // moves the source.
                        SpriteScale *= ScaleFactor;


                        if (SpriteScale != prevScale)
                        {
                            ApplyZoom(prevScale, SpriteScale);
                        }


                        SpritePos += translateDelta;

                        break;
                }
                CheckDrawableArea();


            }

        }
        /// <summary>
        /// Keeps the source in view on each axis. While the zoom fits that axis, the image is kept
        /// inside the area; once larger, it must cover the area. Example with an area 1000 wide and
        /// an image 2000 wide: at .4 it is 800 wide and X 300 becomes 200; at 1 it is 2000 wide, X
        /// 50 becomes 0 and X -1200 becomes -1000.
        /// </summary>
        void CheckDrawableArea()
        {
            var posr = SpritePos.X + Text2DSource.Width * SpriteScale;

            if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X = 0f;
            }
            else if (posr > ImageBgRectf.Width && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X += ImageBgRectf.Width - posr;
            }
            else if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X = 0f;
            }
            else if (posr < ImageBgRectf.Width && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X += (ImageBgRectf.Width) - posr;
            }

            var posb = SpritePos.Y + (Text2DSource.Height) * SpriteScale;

            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y = 0f;
            }
            else if (posb > ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y += ImageBgRectf.Height - posb;
            }
            else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y = 0f;
            }
            else if (posb < ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y += (ImageBgRectf.Height) - posb;
            }
            IsUpdateLayoutInDraw = true;
        }
        /// <summary>
        /// Brush footprint in body pixels is brush texture size times brush size times WarpScale: a
        /// 128 brush at .5 with WarpScale 1 gives 64.
        /// </summary>
        void CreateBrushCursor()
        {
            BrushCursorSize = new Sizef(PaintView.Text2DBrush.Width * PaintView.BrushSize * WarpScale,
                PaintView.Text2DBrush.Height * PaintView.BrushSize * WarpScale);
            BrushCursorSizeOrigin = new Sizef(BrushCursorSize.Width / 2, BrushCursorSize.Height / 2);

            PaintView.IsBrushSizeChanged = false;
        }

        /// <summary>
        /// Draws the body at source scale into a temporary target of renderSize, then restores the
        /// back buffer and disposes the target.
        /// </summary>
        void RenderItems(Sizef renderSize)
        {
            RenderTarget2D rt2d = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)renderSize.Width, (int)renderSize.Height,
                RenderTargetUsage.DiscardContents);

            var sprScale = SpriteScale;

            var scalematrix = new Vector2(1, 1) / sprScale * 1;

            GraphicsDevice.SetRenderTarget(rt2d);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate,
               PlatformSpec.BlendState,
                null, null,
                null);

            SBatch.Draw(SelectedText2d.Texture2D, SelectedText2d.Position * scalematrix, null, Color.White, SelectedText2d.Rotation,
                SelectedText2d.Origin, SelectedText2d.Scale * scalematrix, SelectedText2d.IsFlip
                ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1f);
            SBatch.End();


            GraphicsDevice.SetRenderTarget(null);
            rt2d.Dispose();
            rt2d = null;

        }
        /// <summary>
        /// Places the touch proxy relative to the source's top-left, then decides the drag target.
        /// </summary>
        void DragStartedForScale()
        {
            text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X,
             TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);
            CheckDragModeForScale();
        }

        /// <summary>
        /// Multiplies body scale and positions by scaleNew over scaleOld. Positions are relative to
        /// SpritePos, so the zoom acts about the source's top-left; going from .5 to 1 doubles the
        /// body's scale and position.
        /// </summary>
        public void ApplyZoom(float scaleOld, float scaleNew)
        {
            var wRatio = 1 / scaleOld * scaleNew;

            SelectedText2d.Scale *= wRatio;
            SelectedText2d.Position *= wRatio;

            Text2DLT_ScaleArrow.Position *= wRatio;
            Text2DRT_ScaleArrow.Position *= wRatio;
            Text2DLB_ScaleArrow.Position *= wRatio;
            Text2DRB_ScaleArrow.Position *= wRatio;
        }


        /// <summary>
        /// Fits the source into rectf; MinScale is the smaller of the width and height ratios.
        /// Example: 2000x1000 in 1000x800 gives ratios .5 and .8, MinScale .5, a 1000x500 image and
        /// SpritePos (0,150). SpritePos is recentered even when update is false.
        /// </summary>
        private void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
        {
            var w = imageSize.Width;
            var h = imageSize.Height;
            var w2 = rectf.Width;
            var h2 = rectf.Height;

            MinScale = 0;

            MinScale = Math.Min((float)w2 / (float)w, (float)h2 / (float)h);
            FullScreenScaleWidth = (float)w2 / (float)w;
            FullScreenScaleHeight = (float)h2 / (float)h;

            FullScreenScaledWidth = MinScale * w;
            FullScreenScaledHeight = MinScale * h;

            if (update)
            {
                SpriteScale = MinScale;
            }

            SpritePos = new Vector2((w2 - FullScreenScaledWidth) / 2,
            (h2 - FullScreenScaledHeight) / 2);
        }

        /// <summary>
        /// Consumes the dirty flags, then draws RT2dControl under the component matrix and, while
        /// fading, the fade effect. It then adds the brush ring, brush preview and value panel in
        /// screen space.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            if (!Enabled)
                return;


            // Warp comes first, because UpdateLayout reads RT2dBodyWarp.
            if (IsUpdateBlendImageInDraw)
            {
                IsUpdateBlendImageInDraw = false;
                UpdateWarpImage();
            }
            // A mask change recomposes the view; if IsUpdateLayoutInDraw is also set, it stays set
            // and causes a second recompose on the next frame.
            if (PaintView.IsTex2dPaintChangedForManuallyUpdate)
            {
                PaintView.IsTex2dPaintChangedForManuallyUpdate = false;
                UpdateLayout();
            }
            else
            if (IsUpdateLayoutInDraw)
            {
                IsUpdateLayoutInDraw = false;
                UpdateLayout();
            }

            if (IsComponentAnimation)
            {
                SBatch.Begin(SpriteSortMode.Immediate,
                PlatformSpec.BlendState,
                null, null,
                null, null, MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate,
                PlatformSpec.BlendState,
                null, null,
                null);
            }


            // The fade pass is applied only while fading; otherwise RT2dControl is drawn plainly.
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
            }


            SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White, 0, Vector2.Zero, 1f,
                SpriteEffects.None, 0f);


            SBatch.End();

            // Brush ring at the finger while a single-finger stroke is captured; BrushCursorSize
            // times body scale gives its screen size.
            if (IsShowBrushCursor && !IsMultiTouchStarted
                && IsTouchCaptured && IsPaintModePaint)
            {
                SBatch.Begin(SpriteSortMode.Immediate,
            PlatformSpec.BlendState,
            null, null,
            null);
                // Dividing 5 by the on-screen diameter makes the ring's relative thickness shrink
                // as the cursor grows.
                EffCircleOutline.Parameters["Thickness"].SetValue(5 / (BrushCursorSize.Width * SelectedText2d.Scale.X));
                EffCircleOutline.CurrentTechnique.Passes[0].Apply();


                SBatch.Draw(Text2DPoint, TouchLoc.Position, null, Color.White, 0, new Vector2(.5f, .5f),
                    new Vector2(BrushCursorSize.Width * SelectedText2d.Scale.X,
                    BrushCursorSize.Height * SelectedText2d.Scale.Y), SpriteEffects.None, 0f);



                SBatch.End();


            }



            // Brush preview at the image-area center, at body scale times WarpScale, with alpha
            // 155 plus brush opacity, so 156 to 255; the panel behind it is the brush size plus
            // margins.
            if (IsShowBrushSize)
            {
                var w = PaintView.Text2DBrush.Width * SelectedText2d.Scale.X;
                var h = PaintView.Text2DBrush.Height * SelectedText2d.Scale.Y;
                Vector2 textPos = new Vector2(w + 10 * PlatformSpec.Scale, h + 10 * PlatformSpec.Scale);
                DrawRoundedRectOnCenter(textPos, .3f);

                if (IsShowBrushSizeValue)
                {
                    DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), new Vector2(PlatformSpec.RealResolution.Width, TextSize.Y));
                    DrawText(DrawValues, new Vector2(ScreenCenter.X, ItemsRectf.Y + 5 * PlatformSpec.Scale),
                        PlatformSpec.OnScreenTextHeight * 2, TextScale, TextSizeOrigin);
                }
                var itemC = new Vector2(PaintView.Text2DBrush.Width / 2f, PaintView.Text2DBrush.Height / 2f);

                SBatch.Begin(SpriteSortMode.Immediate,
           PlatformSpec.BlendState,
           null, null,
           null);

                SBatch.Draw(PaintView.Text2DBrush, ScreenCenter, null, Color.FromNonPremultiplied(255, 255, 255, 155 + BrushAlphaValue),
                    0, itemC,
                    SelectedText2d.Scale * WarpScale, SpriteEffects.None, 0f);
                SBatch.End();



            }


            if (IsDrawValues)
            {
                DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), new Vector2(PlatformSpec.RealResolution.Width, TextSize.Y));
                DrawText(DrawValues, new Vector2(ScreenCenter.X, ItemsRectf.Y + 5 * PlatformSpec.Scale),
                    PlatformSpec.OnScreenTextHeight * 2,
                    TextScale, TextSizeOrigin);
            }





            base.Draw(gameTime);
        }

        /// <summary>
        /// Stretches the rounded-rectangle texture to size plus 10 times Scale on each axis,
        /// centered on ScreenCenter.
        /// </summary>
        void DrawRoundedRectOnCenter(Vector2 size, float cornerRadius)
        {


            float rectangleWidth = size.X;
            float rectangleHeight = size.Y;

            Vector2 sizeHalf = new Vector2(rectangleWidth + 10 * PlatformSpec.Scale, rectangleHeight + 10 * PlatformSpec.Scale);

            SBatch.Begin(SpriteSortMode.Immediate,
                PlatformSpec.BlendState,
                null, null,
                null);

            SBatch.Draw(LoaddedEffects.Text2dRoundedRect, new Rectangle(
                (int)(ScreenCenter.X - sizeHalf.X / 2),
                (int)(ScreenCenter.Y - sizeHalf.Y / 2),
                (int)sizeHalf.X, (int)sizeHalf.Y), PlatformSpec.OnScreenTextBgColor);

            SBatch.End();
        }


        /// <summary>
        /// Stretches the pixel from pos to size, 10 times Scale taller than asked, in the on-screen
        /// text background color.
        /// </summary>
        void DrawRect(Vector2 pos, Vector2 size)
        {


            float rectangleWidth = size.X;
            float rectangleHeight = size.Y;

            Vector2 sizeHalf = new Vector2(rectangleWidth, rectangleHeight + 10 * PlatformSpec.Scale);

            SBatch.Begin(SpriteSortMode.Immediate,
               PlatformSpec.BlendState,
                null, null,
                null);

            SBatch.Draw(Text2DPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0,
                Vector2.Zero, sizeHalf, SpriteEffects.None, 0f);

            SBatch.End();
        }


        /// <summary>
        /// Only the X of textOrigin is used, so the text is centered horizontally on pos and hangs
        /// down from it.
        /// </summary>
        void DrawText(string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
        {
            SBatch.Begin(SpriteSortMode.Immediate,
              PlatformSpec.BlendState, null, null,
              null);


            SBatch.DrawString(Font, value, pos,
                PlatformSpec.OnScreenTextColor, 0, new Vector2(textOrigin.X, 0f), textScale,
                SpriteEffects.None, 1);

            SBatch.End();
        }



        /// <summary>
        /// Draws a Text2d offset by SpritePos into the current target. With border, it draws a
        /// pixel quad of the texture's on-screen size plus FrameDistance through the chosen outline
        /// effect instead of the texture.
        /// </summary>
        private void DrawText2d(Text2d text2d, Color color, bool border = true)
        {
            if (border)
            {
                var u = text2d.Texture2D.Width * text2d.Scale.X + FrameDistance;
                var v = text2d.Texture2D.Height * text2d.Scale.Y + FrameDistance;

                var scaleV = new Vector2(u, v);

                SBatch.Begin(SpriteSortMode.Immediate,
                PlatformSpec.BlendState,
                null, null,
                null);

                switch (FrameType)
                {
                    case FrameTypes.Rectangle:

                        EffRectangleOutLine.Parameters["aspectRatio"].SetValue(u / v);
                        EffRectangleOutLine.Parameters["feather"].SetValue(1 / Math.Max(u, v));

                        EffRectangleOutLine.CurrentTechnique.Passes[0].Apply();
                        break;
                    case FrameTypes.Circle:
                        // Thickness is 7 over the longer side of the quad.
                        EffCircleOutline.Parameters["Thickness"].SetValue(7 / Math.Max(u, v));
                        EffCircleOutline.CurrentTechnique.Passes[0].Apply();
                        break;
                }



                SBatch.Draw(Text2DPoint, text2d.Position + new Vector2(SpritePos.X, SpritePos.Y), null, Color.White,
                    text2d.Rotation,
                    new Vector2(.5f, .5f), scaleV,
                    text2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                    1f);
                SBatch.End();

            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate,
               PlatformSpec.BlendState,
               null, null,
               null);
                SBatch.Draw(text2d.Texture2D, text2d.Position + new Vector2(SpritePos.X, SpritePos.Y), null, color,
                   text2d.Rotation,
                   text2d.Origin, text2d.Scale,
                   text2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                   1f);
                SBatch.End();
            }


        }


        /// <summary>
        /// Places the four handles at the corners of the body's frame plus their AddPosition
        /// offsets. All share the body's Position and Rotation, so they turn with it. Each Origin,
        /// in handle-texture pixels, is its corner offset plus AddPosition times body scale.
        /// </summary>
        void UpdateScaleArrowPosition()
        {


            var txt = SelectedText2d;

            var u = txt.Texture2D.Width * txt.Scale.X + FrameDistance;
            var v = txt.Texture2D.Height * txt.Scale.Y + FrameDistance;

            var scaleV = new Vector2(u, v);
            Vector2 bgSizeH = new Vector2(scaleV.X / 2f, scaleV.Y / 2f);

            Vector2 cRct = new Vector2(Text2DLT_ScaleArrow.Texture2D.Width / 2f, Text2DLT_ScaleArrow.Texture2D.Height / 2f);

            // cR is half the frame in handle-texture pixels plus half a handle; since the Origin
            // is subtracted when drawing, it puts LT at the top-left corner, and the other corners
            // are derived from it.
            Vector2 cR = bgSizeH / Text2DLT_ScaleArrow.Scale + cRct;

            Vector2 itPR = new Vector2(-(cR.X - Text2DRT_ScaleArrow.Texture2D.Width), cR.Y);

            Vector2 itPB = new Vector2(cR.X, -itPR.Y + Text2DLB_ScaleArrow.Texture2D.Height);

            Vector2 itPRB = new Vector2(itPR.X, itPB.Y);
            Vector2 cRct2 = new Vector2(Text2DLT_ScaleArrow.Texture2D.Width / 2f, Text2DLT_ScaleArrow.Texture2D.Height / 2f);

            Vector2 itPL = new Vector2(cR.X, cRct2.Y);

            Vector2 itPT = new Vector2(cRct2.X, itPB.Y);



            Text2DLT_ScaleArrow.Position = txt.Position;
            Text2DLT_ScaleArrow.Origin = Text2DLT_ScaleArrow.AddPosition * txt.Scale + cR;
            Text2DLT_ScaleArrow.Rotation = txt.Rotation;


            Text2DRT_ScaleArrow.Position = txt.Position;
            Text2DRT_ScaleArrow.Origin = Text2DRT_ScaleArrow.AddPosition * txt.Scale + itPR;
            Text2DRT_ScaleArrow.Rotation = txt.Rotation;


            Text2DLB_ScaleArrow.Position = txt.Position;
            Text2DLB_ScaleArrow.Origin = Text2DLB_ScaleArrow.AddPosition * txt.Scale + itPB;
            Text2DLB_ScaleArrow.Rotation = txt.Rotation;

            Text2DRB_ScaleArrow.Position = txt.Position;
            Text2DRB_ScaleArrow.Origin = Text2DRB_ScaleArrow.AddPosition * txt.Scale + itPRB;
            Text2DRB_ScaleArrow.Rotation = txt.Rotation;


        }



        /// <summary>
        /// Renders the body through the perspective effect into RT2dBodyWarp one to one; drawing at
        /// Origin with origin Origin puts it at (0,0). SetWarpParams runs first, so WarpScale and
        /// the corners are current.
        /// </summary>
        private void UpdateWarpImage()
        {
            GraphicsDevice.SetRenderTarget(RT2dBodyWarp);
            GraphicsDevice.Clear(Color.Transparent);
            SetWarpParams();

            SBatch.Begin(SpriteSortMode.Immediate,
                PlatformSpec.BlendState,
                null, null,
                null);

            EffWarp.CurrentTechnique.Passes[0].Apply();

            SBatch.Draw(SelectedText2d.Texture2D, SelectedText2d.Origin, null, Color.White, 0, SelectedText2d.Origin, 1,
                SpriteEffects.None, 0f);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

        }


        /// <summary>
        /// Turns the handle offsets into shader corners. Dividing by texture size over handle scale
        /// makes each offset a fraction of the body's on-screen size: a 400 px wide body with LT
        /// dragged 40 px left gives LT.X .1.
        /// </summary>
        private void SetWarpParams()
        {
            var imgScale = Text2DLT_ScaleArrow.Scale;

            var rectf = new Vector2(SelectedText2d.Texture2D.Width, SelectedText2d.Texture2D.Height) / imgScale -
                new Vector2(FrameDistance, FrameDistance);

            var LT = Text2DLT_ScaleArrow.AddPosition / rectf;
            var RT = Text2DRT_ScaleArrow.AddPosition / rectf;
            var LB = Text2DLB_ScaleArrow.AddPosition / rectf;
            var RB = Text2DRB_ScaleArrow.AddPosition / rectf;
            // Signs are chosen so that outward moves are positive; swMax is the largest outward
            // fraction, or 0 when every corner moved inward.
            var sw = new float[] { LT.X, LT.Y, -RT.X, RT.Y, LB.X, -LB.Y, -RB.X, -RB.Y };
            var swMax = 0f;
            for (int i = 0; i < sw.Length; i++)
            {
                if (sw[i] > swMax)
                    swMax = sw[i];
            }
            // Room on both sides for the farthest corner: swMax .1 gives WarpScale 1.2, so
            // UpdateLayout draws the warp 20 percent larger.
            WarpScale = swMax * 2 + 1;
            // Each corner is its unit-square corner shifted by its fraction.
            var rtVP = -LT;
            var rtVP1 = new Vector2(1, 0) - new Vector2(RT.X, RT.Y);
            var rtVP2 = new Vector2(0, 1) - new Vector2(LB.X, LB.Y);
            var rtVP3 = new Vector2(1, 1) - RB;
            EffWarp.Parameters["Values_0"].SetValue(rtVP);
            EffWarp.Parameters["Values_1"].SetValue(rtVP1);
            EffWarp.Parameters["Values_2"].SetValue(rtVP2);
            EffWarp.Parameters["Values_3"].SetValue(rtVP3);

            EffWarp.Parameters["Scale"].SetValue(swMax);

        }

        /// <summary>
        /// Recomposes RT2dControl in two passes. With a body and before/after released, it first
        /// draws the warped body at source resolution into RT2dBlendBodyWarp through the
        /// brightness/contrast shader, with the painted mask. It then draws the source at SpritePos
        /// and SpriteScale into RT2dControl, through overlay pass 7 with that layer only when there
        /// is a body. In warp mode it adds the handle frame and handles.
        /// </summary>
        private void UpdateLayout()
        {
            var isTxt = SelectedText2d != null && !BtnBeforeAfter.IsTouchCaptured;

            if (isTxt)
            {

                GraphicsDevice.SetRenderTarget(RT2dBlendBodyWarp);




                // Mid-grey clear for the parts of the layer outside the body.
                GraphicsDevice.Clear(Color.FromNonPremultiplied(127, 127, 127, 255));

                SBatch.Begin(SpriteSortMode.Immediate,
                  PlatformSpec.BlendState,
                    null, null,
                    null);


                // The brightness slider's 0 to .3 becomes -.3 to 0 here, so the default 0 sends
                // -.3.
                EffBrightnessContrast.Parameters["Brightness"].SetValue(BrightnessValue - .3f);
                EffBrightnessContrast.Parameters["Contrast"].SetValue(ContrastValue);
                EffBrightnessContrast.Parameters["Opacity"].SetValue(OpacityValue);
                EffBrightnessContrast.Parameters["inputTextureMask"]
                    .SetValue(PaintView.RT2dPaintBackup);
                EffBrightnessContrast.CurrentTechnique.Passes[0].Apply();
                // Dividing by SpriteScale turns screen-relative body position and scale into
                // source pixels, and WarpScale brings the warp render to its intended size.
                var scalematrix = new Vector2(1, 1) / SpriteScale;



                SBatch.Draw(RT2dBodyWarp, SelectedText2d.Position * scalematrix, null, Color.White, SelectedText2d.Rotation,
                SelectedText2d.Origin, SelectedText2d.Scale * scalematrix * WarpScale,
                SelectedText2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);


                SBatch.End();
            }

            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);

            SBatch.Begin(SpriteSortMode.Immediate,
              PlatformSpec.BlendState,
                null, null,
                null);


            EffOverlay.Parameters["maskTexture"].SetValue(Text2DPoint);
            EffOverlay.Parameters["blendTexture"].SetValue(RT2dBlendBodyWarp);
            EffOverlay.Parameters["intensity"].SetValue(1f);
            if (isTxt)
            {
                EffOverlay.CurrentTechnique.Passes[7].Apply();

            }


            SBatch.Draw(Text2DSource, SpritePos,
                               null,
                               Color.White, 0, Vector2.Zero, SpriteScale,
                               SpriteEffects.None, 0f);

            SBatch.End();

            // Frame lines are drawn before the handles, so the handles sit on top.
            if (isTxt && PaintMode == PaintModes.WarpLayer)
            {
                UpdateScaleArrowPosition();
                DrawLine(Text2DLT_ScaleArrow, Text2DRT_ScaleArrow);
                DrawLine(Text2DLT_ScaleArrow, Text2DLB_ScaleArrow);
                DrawLine(Text2DLB_ScaleArrow, Text2DRB_ScaleArrow);
                DrawLine(Text2DRT_ScaleArrow, Text2DRB_ScaleArrow);
                DrawText2d(Text2DLT_ScaleArrow, ScaleArrowColor, false);
                DrawText2d(Text2DRT_ScaleArrow, ScaleArrowColor, false);
                DrawText2d(Text2DLB_ScaleArrow, ScaleArrowColor, false);
                DrawText2d(Text2DRB_ScaleArrow, ScaleArrowColor, false);
            }

            GraphicsDevice.SetRenderTarget(null);


        }

        /// <summary>
        /// Draws a line between the corner points of two handles. Each handle's Origin minus half
        /// its texture, times its scale, is rotated by the body rotation and subtracted from
        /// Position plus SpritePos. The stretched pixel gets the distance as length, LineThickness
        /// as height and atan2 of the difference as angle.
        /// </summary>
        private void DrawLine(Text2d Text2DFrom, Text2d Text2DTo)
        {

            var imgRotation = -SelectedText2d.Rotation;

            Vector2 cRct = new Vector2(Text2DFrom.Texture2D.Width / 2f, Text2DFrom.Texture2D.Height / 2f);
            Vector2 v1 = (Text2DFrom.Origin - cRct) * Text2DFrom.Scale;

            var v1P = new Vector2(v1.X * (float)Math.Cos(imgRotation) + v1.Y * (float)Math.Sin(imgRotation),
                v1.X * (float)Math.Sin(-imgRotation) + v1.Y * (float)Math.Cos(imgRotation));

            var v2 = Text2DFrom.Position + SpritePos - v1P;


            Vector2 vTerm = (Text2DTo.Origin - cRct) * Text2DTo.Scale;

            var vTermP = new Vector2(vTerm.X * (float)Math.Cos(imgRotation) + vTerm.Y * (float)Math.Sin(imgRotation),
                vTerm.X * (float)Math.Sin(-imgRotation) + vTerm.Y * (float)Math.Cos(imgRotation));

            var v2Term = Text2DTo.Position + SpritePos - vTermP;

            SBatch.Begin(SpriteSortMode.Immediate,
              PlatformSpec.BlendState,
              null, null,
              null);

            Vector2 diff = v2Term - v2;
            SBatch.Draw(
                                       Text2DPoint,
                                       new Rectangle((int)v2.X, (int)v2.Y, (int)diff.Length(), LineThickness),
                                       null,
                                       PlatformSpec.ScaleFrameColor,
                                       (float)Math.Atan2(diff.Y, diff.X),
                                       Vector2.Zero,
                                       SpriteEffects.None,
                                       0f);



            SBatch.End();


        }


        /// <summary>
        /// Bakes the result into the source at full resolution. Overlay pass 7 draws the source
        /// plus RT2dBlendBodyWarp into a temporary target with point sampling, then that target is
        /// copied into Text2DSource. The temporary target is needed because a texture cannot be
        /// sampled while it is the render target. The cast throws if Text2DSource is not a
        /// RenderTarget2D.
        /// </summary>
        public void SaveResult()
        {
            var rt = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height,
                 RenderTargetUsage.DiscardContents);

            var scalematrix = new Vector2(1, 1) / SpriteScale;

            GraphicsDevice.SetRenderTarget(rt);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate,
                PlatformSpec.BlendState, SamplerState.PointClamp,
                null, null, null);


            EffOverlay.Parameters["maskTexture"].SetValue(Text2DPoint);
            EffOverlay.Parameters["blendTexture"].SetValue(RT2dBlendBodyWarp);
            EffOverlay.Parameters["intensity"].SetValue(1f);
            EffOverlay.CurrentTechnique.Passes[7].Apply();

            SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);


            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate,
                PlatformSpec.BlendState,
                null, null,
                null);

            SBatch.Draw(rt, Vector2.Zero, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            rt.Dispose();
            rt = null;

        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }


        /// <summary>
        /// GPU resources are released in Unload rather than here.
        /// </summary>
        protected override void UnloadContent()
        {

            base.UnloadContent();
        }

        /// <summary>
        /// Releases what this component created and removes it from the game. Body resources are
        /// freed only when a body exists, and the source only with IsDisposeSourceAfterUnload.
        /// Child controls are not touched here; ComponentCloseAnimation handles them. It runs when
        /// the close fade or a disposing component animation ends.
        /// </summary>
        public void Unload()
        {

            Enabled = false;
            Visible = false;

            // Removing it from Components first stops further Update and Draw calls on the targets
            // about to be freed.
            Game.Components.Remove(this);
            FAnimationForFade.Unload();
            V4AnimationForResize.Unload();
            TransformAnimation?.Unload();
            ScaleAnimation?.Unload();
            if (SelectedText2d != null)
            {
                PaintView.Unload();
                RT2dBodyWarp.Dispose();
                RT2dBodyWarp = null;
                SelectedText2d.Unload();

            }

            RT2dControl.Dispose();
            RT2dControl = null;

            RT2dBlendBodyWarp.Dispose();
            RT2dBlendBodyWarp = null;

            Text2DPoint.Dispose();
            Text2DPoint = null;

            if (IsDisposeSourceAfterUnload)
            {
                Text2DSource.Dispose();
                Text2DSource = null;
            }



            Text2DFade.Dispose();
            Text2DFade = null;


            Text2DLT_ScaleArrow.Unload();
            Text2DLT_ScaleArrow = null;
            Text2DRT_ScaleArrow.Unload();
            Text2DRT_ScaleArrow = null;
            Text2DLB_ScaleArrow.Unload();
            Text2DLB_ScaleArrow = null;
            Text2DRB_ScaleArrow.Unload();
            Text2DRB_ScaleArrow = null;


            text2d_Mouse.Unload();
            text2d_Mouse = null;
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
