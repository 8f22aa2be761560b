/*
 * Holds the clone editor's state and sets it up. The constructor only stores the bounds and the
 * source texture, and all graphics work waits for LoadContent. LoadContent copies the source into
 * two full-size render targets and makes single-pixel textures. It takes shared effects, fits a
 * paint size to the image's aspect ratio under a size cap, and lays out the controls. Last, it
 * creates two hidden UIPaintView components, a white eraser mask and a transparent clone mask, and
 * registers them with the game. The IsCloneStarted and IsDontTouch setters have side effects that
 * other code depends on.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using SharedClasses;
using XNAAnimation;

namespace XnaUI
{
    public partial class CloneComp : DrawableGameComponent
    {
        /// <summary>
        /// Taken from the game's services in LoadContent and shared with the rest of the game
        /// rather than created here.
        /// </summary>
        private SpriteBatch SBatch;
        /// <summary>
        /// Full-size copies of the source, drawn once in CloneTextures.
        /// </summary>
        private RenderTarget2D RT2dSourceBackup;
        private RenderTarget2D RT2dControl;
        private RenderTarget2D RT2dEff;
        /// <summary>
        /// Patch targets, recreated at new sizes each time a patch is made in Update.
        /// </summary>
        private RenderTarget2D Rt2dBlendResult;
        private RenderTarget2D Rt2dBlendClip;
        private RenderTarget2D RT2dSourceBlurMini;
        private RenderTarget2D Rt2dBlendBlurMini;
        private RenderTarget2D Rt2dPyramidMap;
        private RenderTarget2D Rt2dPass0_Mini;
        private RenderTarget2D Rt2dPass1_Mini;
        private RenderTarget2D Rt2dPass0_Mask;
        private RenderTarget2D Rt2dMask;

        private Texture2D Text2dCenterIndicator;
        /// <summary>
        /// The image handed to the constructor; its size drives the paint size, the scales and the
        /// clamping of the clone box.
        /// </summary>
        private Texture2D Text2DSource;
        private Texture2D Text2DFade;
        private Texture2D Text2DPoint_White;
        private Texture2D Text2DPoint_Black;

        /// <summary>
        /// The eraser view keeps a white background with a Remove brush, and the clone view a
        /// transparent background with an Add brush.
        /// </summary>
        private UIPaintView PaintViewEraser;
        private UIPaintView PaintViewClone;
        private UIButtonView BtnBeforeAfter;
        private UIButtonView BtnHideOutLine;

        private UISwitchView SwitchFuncButtons;
        private UISwitchView SwitchCloneStyle;
        private UISliderView SliderBrushSize;
        private UIButtonView BtnFlipH;
        private UIButtonView BtnFlipV;
        private UIButtonView BtnBack;
        private UIButtonView BtnNext;
        private UIButtonView BtnReset;
        private UISliderView SliderContrast;
        private UISliderView SliderBrightness;
        private UISliderView SliderOpacity;
        private UISliderView SliderFeather;

        private Text2d SelectedText2d;
        private Text2d Text2DLTArrow;
        private Text2d Text2DRTArrow;
        private Text2d Text2DLBArrow;
        private Text2d Text2DRBArrow;
        private Text2d text2d_Mouse;

        private Effect EffFade;
        private Effect EffBrightnessAndContrast;
        private Effect EffMask;
        private Effect EffSeamlessClone;
        private Effect EffCircleOutline;

        private SpriteFont Font;

        private Vector2 Vector_Half = new Vector2(0.5f, 0.5f);
        private Vector2 Rectf_Location;
        private Vector2 ItemsRectf_Location;
        private Vector2 MaskOrigin = Vector2.Zero;

        private Vector2 OriginSource;
        private Vector2 SizeSource;

        /// <summary>
        /// Passed to GetBrushSize in Clean as the largest and the smallest brush ratio.
        /// </summary>
        private float MaxBrushSizeRatio = 10f;
        private float MinBrushSizeRatio = 100f;
        private bool IsCheckDistance = true;
        private bool IsShowBrushSizeValue = true;
        private string StringLczBrushSize;
        private string StringLczOpacity;
        private string StringLczBrightness;
        private string StringLczContrast;
        private string StringLczFeather;

        private TouchCollection TCollection;
        private TouchLocation TouchLoc;
        private TouchLocation PrevLoc;

        private float OpacityValue = 1f;
        /// <summary>
        /// Normalized brush-size slider value; Clean moves the slider back to its start position,
        /// which is computed from BrushSizeStartValue.
        /// </summary>
        private float BrushSizeValue = 0.35f;
        private float BrushSizeStartValue = 0.2f;
        /// <summary>
        /// Alpha passed to SetBrushColor along with the byte colour channels, one value for clone
        /// strokes and one for eraser strokes.
        /// </summary>
        private int BrushAlphaValueForClone = 255;
        private int BrushAlphaValueForEraser = 2;
        private float FeatherValue = 0.05f;
        private float DefaultFeatherValue = 0.05f;
        private float Duralation = 1f;
        /// <summary>
        /// 0 moves, 1 paints the clone mask, and 2 erases; LoadContent applies the initial value to
        /// the switch.
        /// </summary>
        private int SwitchFuncButtonIndex = 1;
        /// <summary>
        /// Lowered in LoadContent to the image's longer side when both sides are under the cap.
        /// </summary>
        private float PaintViewMaxSize = PlatformSpec.PaintViewMaxSize;
        private float Fade = 1f;

        private CloneModes CloneMode;

        private Vector2 CloneSourcePos = Vector2.Zero;
        private Vector2 BlurTextureOrigin = Vector2.Zero;
        private Vector2 MaskTextureOrigin = Vector2.Zero;

        /// <summary>
        /// Odd whole-number sizes of the patch clip, kept as floats, together with the ratios of
        /// the blur and mask targets to that clip.
        /// </summary>
        private float ClipWidth;
        private float BlurClipScale;
        private float MaskClipScale;
        private float ClipHeight;

        private Sizef PaintSize;
        private Vector3 ScaleFrameColorV3Clone; //Allow transparent color when using CircleOutline shader.
        private Vector3 ScaleFrameColorV3Eraser;
        private bool IsTouchInsade;
        private bool IsFlipV;
        private bool IsFlipH;
        private bool IsDrawFeather;
        private bool IsColorAdjustment;
        private bool IsDrawOpacity;
        private bool IsDrawBrightness;
        private bool IsDrawContrast;

        private Color CenterIndicatorColor;
        private Color BrushColor;

        private Vector2 CenterIndicatorOrigin;
        private float CenterIndicatorScale;
        private float TouchSize;
        private Vector2 SelectedText2d_StartScale;
        private Vector2 SelectedText2d_StartPos;
        private float SelectedText2d_StartRotation;
        private float DistanceSource;
        private float DistanceTarget;

        private bool IsImageModified = false;
        private bool IsPyramidCreated = false;

        private float BrightnessValue;
        private float ContrastValue;
        private float HardnessValueForClone;
        private float HardnessValue;

        private float Delay;
        private Vector2 SpritePos;
        private Sizef BrushCursorSize;
        private Sizef BrushCursorSizeOrigin;

        private Rectanglef ImageBgRectf;

        /// <summary>
        /// Source width divided by paint width; it converts between source pixels and paint-view
        /// pixels.
        /// </summary>
        private float PaintViewScale;
        private Vector2 PaintViewRectScale;

        private float ComponentsStartY;
        private bool IsDrawBrushSize;

        private PaintModes PaintMode;
        private bool _isCloneStarted = false;
        private bool IsMultiTouchStarted;
        public bool IsShowBrushCursor = true;
        /// <summary>
        /// Starts at −1, so the first shared index seen counts as new.
        /// </summary>
        private int TCollectionIndex = -1;
        private Vector2 StartScale = Vector2.Zero;
        private Vector2 StartPos = Vector2.Zero;
        private DragModes DragMode = DragModes.Null;
        /// <summary>
        /// Bounds of the current stroke, reset to the touch point on each press.
        /// </summary>
        private Vector2 MinPos = Vector2.Zero;
        private Vector2 MaxPos = Vector2.Zero;
        private float StartAngle;
        private float StartDistance;
        private float StartDiagonal;
        private float wAspectRatio;
        private float hAspectRatio;
        /// <summary>
        /// Acts only on a real change. Becoming true shows the before/after button and the clone
        /// controls and asks for a layout refresh; becoming false hides the clone controls.
        /// </summary>
        private bool IsCloneStarted
        {
            get { return _isCloneStarted; }
            set
            {
                if (value != _isCloneStarted)
                {
                    _isCloneStarted = value;
                    if (_isCloneStarted)
                    {
                        BtnBeforeAfter.Visible = true;
                        BtnBeforeAfter.Enabled = true;
                        ShowCloneComponents();
                        IsUpdateLayoutInDraw = true;
                    }
                    else
                    {
                        HideCloneComponents();
                    }
                }
            }
        }
        private bool IsPaintModeMove
        {
            get { return PaintMode == PaintModes.Null || PaintMode == PaintModes.MoveLayer; }
        }
        /// <summary>
        /// Update draws strokes only while this is true.
        /// </summary>
        private bool IsPaintModePaint
        {
            get
            {
                return PaintMode == PaintModes.Paint || PaintMode == PaintModes.PaintMore || PaintMode == PaintModes.Eraser;
            }
        }

        /// <summary>
        /// Set by SetMatrixAnimation when disposal is asked for; once it is set, Update stops after
        /// the fade.
        /// </summary>
        public bool IsDisposing { get; private set; }

        public Margin Padding;

        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation = false;
        public bool IsInitWithFadeAnimation = false;
        public bool IsDisposeSourceAfterUnload = false;
        public Color ControlBgColor;
        public Color BgColor;
        public Color ScaleFrameColor;
        public float MinScale;
        public float MaxScale;
        public float FadeAnimDuralation;
        public float FrameDistance;

        private Sizef WindowSize;
        private Vector2 ScreenCenter;
        private Vector2Animation TransformAnimation;
        private FloatAnimation ScaleAnimation;
        private Vector4Animation V4AnimationForResize;
        private FloatAnimation FAnimationForFade;
        private bool IsHide = false;
        private bool IsDispose = false;
        public bool IsDemoFinished = false;
        public bool IsDemo = false;
        private bool _IsDontTouch;
        /// <summary>
        /// Setting it to true also drops any touch capture; while it is set, Update ignores
        /// touches.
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

        public bool IsTouchCaptured { get; private set; }
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }
        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }
        public float ScaleFactor { get; private set; }
        public float SpriteScale { get; private set; }
        public bool IsUpdateMaskInDraw { get; private set; }
        public bool IsUpdateLayoutInDraw { get; private set; }

        /// <summary>
        /// Stores only; nothing touches the graphics device until LoadContent runs.
        /// </summary>
        public CloneComp(Game game, Rectanglef rect, ref Texture2D text2DSource)
            : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
        }

        /// <summary>
        /// Needs SBatch to be set already. Both copies are drawn at 1:1 from the origin, and the
        /// back buffer is restored at the end.
        /// </summary>
        private void CloneTextures()
        {
            RT2dSourceBackup = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height);
            RT2dEff = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height);

            GraphicsDevice.SetRenderTarget(RT2dSourceBackup);
            GraphicsDevice.Clear(Color.Transparent); //No Reset. result becomes transparent 
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(RT2dEff);
            GraphicsDevice.Clear(Color.Transparent); //No Reset. result becomes transparent 
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// For example, 180 gives π.
        /// </summary>
        public float ConvertToRadian(float degree)
        {
            return degree * ((float)Math.PI / 180f);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // SBatch has to be fetched before CloneTextures, which draws with it.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Font = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);
            StringLczBrushSize = Strings.GetString("Brush Size");
            StringLczOpacity = Strings.GetString("Opacity");
            StringLczBrightness = Strings.GetString("Brightness");
            StringLczContrast = Strings.GetString("Contrast");
            StringLczFeather = Strings.GetString("Feather");

            // Clone
            CloneTextures();

            //---------------------------------------------------------- Create or load Textures
            Text2DPoint_White = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // PackedValue is a uint, so an unchecked cast reinterprets it for SetData<int>.
            // Text2DFade is filled with 0, so all of its channels are zero.
            Text2DPoint_White.SetData<int>(new int[] { unchecked((int)Color.White.PackedValue) });

            Text2DPoint_Black = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DPoint_Black.SetData<int>(new int[] { unchecked((int)Color.Black.PackedValue) });

            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DFade.SetData<int>(new int[] { 0 });

            //---------------------------------------------------------- Loading Effects
            EffMask = LoaddedEffects.Mask;
            EffSeamlessClone = LoaddedEffects.PoissonBlendEffect;
            EffBrightnessAndContrast = LoaddedEffects.BrightnessContrast;

            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);

            //---------------------------------------------------------- Circle Outline Effect
            ScaleFrameColorV3Clone = new Vector3((float)ScaleFrameColor.R / 255f, (float)ScaleFrameColor.G / 255f, (float)ScaleFrameColor.B / 255f);
            ScaleFrameColorV3Eraser = new Vector3((float)PlatformSpec.ScaleFrameColor.R / 255f, (float)PlatformSpec.ScaleFrameColor.G / 255f, (float)PlatformSpec.ScaleFrameColor.B / 255f);
            EffCircleOutline = LoaddedEffects.CircleOutline;
            EffCircleOutline.Parameters["Thickness"].SetValue(0.04f);
            EffCircleOutline.Parameters["Zoom"].SetValue(1f);
            EffCircleOutline.Parameters["Alpha"].SetValue(1f);
            EffCircleOutline.Parameters["Color"].SetValue(ScaleFrameColorV3Clone);

            //---------------------------------------------------------- Scale Frame

            OriginSource = new Vector2((float)Text2DSource.Width / 2f, (float)Text2DSource.Height / 2f);
            SizeSource = new Vector2(Text2DSource.Width, Text2DSource.Height);

            XnaHelper.LoadTexture(out Text2dCenterIndicator, "Content/ScaleFrame/Center.png", true, false, false, false, true, false);
            CenterIndicatorOrigin = new Vector2((float)Text2dCenterIndicator.Width / 2f, (float)Text2dCenterIndicator.Height / 2f);
            // The centre indicator is drawn 20 units wide, scaled by PlatformSpec.Scale.
            float csize = 20f * PlatformSpec.Scale;
            CenterIndicatorScale = csize / (float)Text2dCenterIndicator.Width;
            CenterIndicatorColor = Color.FromNonPremultiplied(255, 255, 255, 200);
            
            float scale = 0f;
            float w = (float)Text2DSource.Width;
            float h = (float)Text2DSource.Height;
            // An image smaller than the cap on both sides sets the cap to its own longer side, so
            // the paint views are never larger than the image.
            if (w < PaintViewMaxSize && h < PaintViewMaxSize)
            {
                PaintViewMaxSize = (float)Math.Max(w, h);
            }

            // The longer side takes the cap and the shorter side keeps the aspect ratio. For
            // example, 2000×1000 with a cap of 1024 gives a scale of 2 and a PaintSize of
            // 1024×512.
            if (h > w)
            {
                scale = (float)h / (float)w;
                PaintSize = new Sizef(PaintViewMaxSize / scale, PaintViewMaxSize);
            }
            else
            {
                scale = (float)w / (float)h;
                PaintSize = new Sizef(PaintViewMaxSize, PaintViewMaxSize / scale);
            }

            LoadComponents();

            // The image area runs from the items' top-left corner down to the start of the
            // controls less a margin, with the controls' offset scaled by PlatformSpec.Scale.
            ImageBgRectf = new Rectanglef(ItemsRectf.X
                , ItemsRectf.Y
                , Rectf.Width
                , (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);
            
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);
            ScreenCenter = new Vector2(ImageBgRectf.Width / 2 + ImageBgRectf.X, ImageBgRectf.Height / 2 + ImageBgRectf.Y);
            UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf, true);
            // The starting patch position is an eighth of the source's shorter side along both
            // axes.
            float min = (float)Math.Min(Text2DSource.Width, Text2DSource.Height) / 8f;
            CloneSourcePos = new Vector2(min, min);
            FAnimationForFade = new FloatAnimation();
            FAnimationForFade.Finished += new EventHandler(FAnimationForFade_Finished);
            V4AnimationForResize = new Vector4Animation();

            // With the 2000×1000 example, this is 2000 / 1024 ≈ 1.95.
            PaintViewScale = (float)w / PaintSize.Width;
            // Both views are 150 units wide, with a height that keeps the image's aspect ratio, so
            // one PaintViewRectScale maps source pixels onto either view's rectangle.
            Rectanglef rect = new Rectanglef(250f, 3f, 150f, 150f * (h / w));
            PaintViewRectScale = new Vector2((float)rect.Width * PlatformSpec.Scale / w, (float)rect.Height * PlatformSpec.Scale / h);
            PaintViewEraser = new UIPaintView(Game, rect, PaintSize)
            {
                BrushScale = 1f,
                IsManuallyUpdate = true,
                IsInitWithFadeAnimation = false,
                Text2DPaint = null,
                BgColor = Color.White,
                ControlBgColor = Color.Purple,
                MinScale = 1f,
                MaxScale = PlatformSpec.MaxScale,
                Hardness = HardnessValue,
                BrushSize = BrushSizeValue,
                MaxBrushSizeRatio = MaxBrushSizeRatio,
                FadeAnimDuralation = 1.0f
            };
            // Each view is added to Game.Components so the game drives it, initialized straight
            // away and hidden; the clone view's DrawOrder of 101 draws it after the eraser.
            PaintViewEraser.DrawOrder = 100;
            Game.Components.Add(PaintViewEraser);
            PaintViewEraser.Initialize();
            PaintViewEraser.IsVisible = false;
            PaintViewEraser.SetBrushColor(0, 0, 0, BrushAlphaValueForEraser, BrushModes.Remove);

            rect = new Rectanglef(3f, 3f, 150f, 150f * (h / w));
            PaintViewClone = new UIPaintView(Game, rect, PaintSize)
            {
                BrushScale = 1f,
                IsManuallyUpdate = true,
                IsInitWithFadeAnimation = false,
                Text2DPaint = null,
                BgColor = Color.Transparent,
                ControlBgColor = Color.Transparent,
                MinScale = 1f,
                MaxScale = PlatformSpec.MaxScale,
                Hardness = HardnessValueForClone,
                BrushSize = BrushSizeValue,
                MaxBrushSizeRatio = MaxBrushSizeRatio,
                FadeAnimDuralation = 1.0f
            };
            PaintViewClone.DrawOrder = 101;
            Game.Components.Add(PaintViewClone);
            PaintViewClone.Initialize();
            PaintViewClone.IsVisible = false;
            BrushColor = Color.White;
            PaintViewClone.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValueForClone, BrushModes.Add);

            //Switch
            SwitchFuncButtons.ItemSelected += new EventHandler<ItemSelectedEventArgs>(SwitchFuncButtons_ItemSelected);
            SwitchFuncButtons.SetSelectedIndex(SwitchFuncButtonIndex);
            
            // text2ds
            LoadText2ds();
            // The opening fade runs only if IsInitWithFadeAnimation was set before the content
            // loads.
            if (IsInitWithFadeAnimation)
            {
                FadeOpenAnimation();
            }
            base.LoadContent();
        }
    }
}
