/*
 * Runs a sharpen tool screen as an XNA drawable component. It builds a mask view over the source
 * image, along with buttons, sliders and a hint label, adds them all to Game.Components and drives
 * them from Update. Dragging the sharpen slider switches to a live preview drawn in Draw through
 * the sharpen shader and the painted mask. Releasing the slider re-renders the sharpened image
 * into Text2DEff through ApplyEffect. The tool switch sets the mask view's paint mode, and its
 * settings entry slides in brush size, hardness, opacity and mask buttons, whose values Update
 * pushes into the mask view. LoadContent must run before Update or Draw, and Ok or Cancel starts
 * close animations that end in Unload.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using System;
using System.Collections.Generic;
using XNAAnimation;


namespace XnaUI
{
    // Class SharpenComp
    public class SharpenComp : DrawableGameComponent
	{
       
        /// <summary>
        /// Shared sprite batch taken from Game.Services in LoadContent. Every drawing method here
        /// begins and ends its own batch on it.
        /// </summary>
        private SpriteBatch SBatch;
        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }
        private UISwitchView SwitchFuncButtons;
        private UISliderView SliderHardness;
        private UISliderView SliderBrushSize;
        private UISliderView SliderBrushAlpha;
        private UISliderView SliderSharpen;
        private UISwitchButtonView SwitchMaskButtons;
        private UIImageMaskView ImageMaskView;
        private UITextModBigIcon TextView;
        /// <summary>
        /// Render target the size of the source image, filled by ApplyEffect with the sharpened
        /// image and handed to ImageMaskView as both of its effect textures.
        /// </summary>
        private RenderTarget2D Text2DEff;
        /// <summary>
        /// Copy of the blurred background's lower strip, made by LoadBgClip and drawn last in
        /// DrawEffect over the area below the canvas.
        /// </summary>
        private RenderTarget2D Rt2dBgClip;
        private Texture2D Text2DSource;
        /// <summary>
        /// One-pixel texture, stretched as a fill in DrawRect and passed as the mask input in
        /// ApplyEffect.
        /// </summary>
        private Texture2D Text2dPoint;
        private Effect EffSharpen;
        private SpriteFont Font;
        /// <summary>
        /// Number of bounces the hint may repeat. StartFromHereAnimation_Finished fades the hint
        /// out once its counter passes this value, that is, on the 51st finish.
        /// </summary>
        private int StartFromHereDialogShowMax = 50;
        /// <summary>
        /// Timer that only paces the hint bounce. Each time it finishes,
        /// StartFromHereAnimation_Finished restarts it and replays TextView's bounce.
        /// </summary>
        private FloatAnimation StartFromHereAnimation;
        /// <summary>
        /// Delay and duration shared by the open animations and the hint bounce. The close
        /// animations use their own duration of 0.4.
        /// </summary>
        private float Delay = 0;
        private float Duralation = 1f;
        private float BrushSizeMinRatioForDemo=80; //MaxBrushSize/DemoMinBrushSize 
        private float BrushSizeMinRatio = 100;  //MaxBrushSize/PlatformSpec.BrushSizeMin 
        /// <summary>
        /// Upper end of SliderSharpen. SharpenValue is sent to the shader as curve_height, so it
        /// ranges from 0 to 2.
        /// </summary>
        private float SliderSharpenMaxValue = 2f;
        /// <summary>
        /// Starts as a 0..1 fraction. LoadContent remaps it into the slider range
        /// [sliderBrushSizeMin, 1] before it is first used.
        /// </summary>
        private float BrushSizeValue = 0.35f;
        /// <summary>
        /// Opacity on the 1..100 scale of SliderBrushAlpha. It is kept as an int, so slider values
        /// are truncated when copied here.
        /// </summary>
        private int BrushAlphaValue = 5;
        /// <summary>
        /// Picks between two branches throughout the class. This private field is set only here, so
        /// the static-texture branches are the ones that run.
        /// </summary>
        private bool IsStaticTexture = true;
        private Vector2 SourceSize;
        /// <summary>
        /// Last drawing tool picked (0 move, 1 paint, 2 eraser); a touch above the settings panel
        /// selects it again. It holds -1 until the initial selection in LoadContent sets it.
        /// </summary>
        private int LastSelectedIndex = -1;
        /// <summary>
        /// While true, Draw shows the localized sharpen label and percentage on a band at the top
        /// of the items area.
        /// </summary>
        private bool IsDrawValues;
        /// <summary>
        /// Cached slider values, compared each frame in Update with the live slider values to
        /// detect changes.
        /// </summary>
        private float SharpenValue;
        private float HardnessValue;
        public float CornerRadius = PlatformSpec.ItemsCornerRadius;
        private Vector2 Center;
        /// <summary>
        /// Touch snapshot from LoaddedEffects and the index of the last snapshot handled. Update
        /// handles touches only when the index changes, so each snapshot is seen once.
        /// </summary>
        private TouchCollection TCollection;
        private int TCollectionIndex = -1;
        /// <summary>
        /// Localized label prefix, cached in LoadContent for PrepareDrawValues.
        /// </summary>
        private string StringLczSharpen;
        /// <summary>
        /// Label text and its measured size, scale and origin, filled by PrepareDrawValues and read
        /// by Draw.
        /// </summary>
        private string DrawValues;
        private Vector2 FullTextSize;
        private float TextScale;
        private Vector2 textSize;
        private Vector2 TextSizeOrigin;
        /// <summary>
        /// Screen Y of the top of the settings panel, minus a margin. In settings mode, a touch
        /// above it returns to the last tool.
        /// </summary>
        private float CloseSettingsY;
        public bool IsDemoFinished;
        public bool IsDemo;
        private bool _IsDontTouch;
        public bool IsDisposeSourceAfterUnload = false;
        /// <summary>
        /// Rectf and ItemsRectf are in unscaled units while LoadContent lays out the controls. They
        /// are multiplied by PlatformSpec.Scale at its end, and GetRectf converts back.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        /// <summary>
        /// Inset from Rectf to ItemsRectf. It is read in LoadContent and ReSize, so it must be set
        /// before LoadContent runs.
        /// </summary>
        public Margin Padding;
        /// <summary>
        /// Top edge of the bottom row holding cancel, the tool switch and ok. The sharpen slider
        /// sits below this row, and the settings controls stack above it.
        /// </summary>
        private float ComponentsStartY;
        /// <summary>
        /// Screen position where Rt2dBgClip is drawn, also used as the offset when cutting it from
        /// the background.
        /// </summary>
        private Vector2 BgPos;
        private int StartFromHereDialogShowIndex = 0;
        /// <summary>
        /// Translation and scale animations for this component's own matrix, created by
        /// SetMatrixAnimation and stepped by ComponentAnimation.
        /// </summary>
        private Vector2Animation TransformAnimation;
        private FloatAnimation ScaleAnimation;
        /// <summary>
        /// Set by SetMatrixAnimation. When the animation ends, IsHide disables and hides the
        /// component, and IsDispose calls Unload.
        /// </summary>
        private bool IsHide;
        private bool IsDispose;
        /// <summary>
        /// Transform rebuilt each frame by ComponentAnimation while IsComponentAnimation is true.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation = false;
        /// <summary>
        /// True from the start of a sharpen drag until SliderSharpen_TouchCaptureFinished runs, so
        /// the first-release steps run once per drag.
        /// </summary>
        private bool SliderTouchCaptureStart;
        /// <summary>
        /// While true, Draw renders the live sharpen preview, and ImageMaskView stays hidden.
        /// </summary>
        public bool IsApplyEffectInDraw { get; private set; }
        /// <summary>
        /// Screen offset and source rectangle for the preview, computed by CalcSourceRect from the
        /// mask view's pan and zoom when a sharpen drag begins.
        /// </summary>
        private Vector2 SpritePos;
        private Rectangle SourceRect;
        /// <summary>
        /// Set when a disposing matrix animation starts. After that, SetMatrixAnimation ignores
        /// calls and Update skips all input handling.
        /// </summary>
        public bool IsDisposing { get; private set; }
        /// <summary>
        /// While true, a touch above the settings panel does not return to the last tool.
        /// </summary>
        public bool IsDontTouch
        {
            get { return _IsDontTouch; }
            set { _IsDontTouch = value; }
        }

        // Constructor
        public SharpenComp(Game game,Rectanglef rect,ref Texture2D text2DSource) : base(game)
        {
            // Only stores the area and the source. All controls and textures are built later in
            // LoadContent, which needs GraphicsDevice and the services.
            Rectf = rect;
            Text2DSource = text2DSource;
            // DrawOrder 0 draws this component before the mask view (1) and the controls (3), so
            // its preview lies beneath them.
            DrawOrder = 0;
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        public Rectanglef GetRectf()
        {
            // Undoes the scaling applied at the end of LoadContent or ReSize. For example, with
            // Scale 2, an X of 100 comes back as 50.
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Font = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);
            // Source size in pixels, later sent to the shader as texture_size.
            SourceSize = new Vector2(Text2DSource.Width, Text2DSource.Height);

            //生成1px贴图
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // Sets every bit of the single pixel, which gives opaque white, so DrawRect can tint
            // it to any color when stretching it.
            Text2dPoint.SetData(new[] { (int)-1 });


            //创建图形用户界面
            StringLczSharpen = Strings.GetString("Sharpen");
            // Insets Rectf by Padding. For example, X 0, width 1000 and left and right padding of
            // 20 give X 20 and width 960.
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            float panelHeight = PlatformSpec.PanelHeight;
            // The bottom of the items area minus one panel, one slider and two margins. For
            // example, bottom 1000, panel 60, slider 40 and margin 10 give 880, so the switch row
            // spans 880–940 and the slider 950–990.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (PlatformSpec.PanelHeight + PlatformSpec.SliderHeight + PlatformSpec.ItemsMargin * 2);


            //文字滤镜缓存
            EffSharpen = LoaddedEffects.Sharpen;
            // Text2DEff must exist before ApplyEffect. With SharpenValue still 0, this first pass
            // fills it from the source before the mask view receives it.
            Text2DEff = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height);
            ApplyEffect(ref Text2DSource);


            //图片蒙版
            int maxBrushSizeRatio = 6;
            // The mask view fills the items area from its top down to one margin above the bottom
            // row.
            Rectanglef rectImageMask = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, ItemsRectf.Width, ComponentsStartY - ItemsRectf.Y - PlatformSpec.ItemsMargin);
            ImageMaskView = new UIImageMaskView(Game, rectImageMask, ref Text2DSource, ref Text2DEff, ref Text2DEff, IsStaticTexture ? Color.White : Color.Black, HardnessValue, BrushSizeValue)
            {
                IsShowBrushSizeAfterLoaded = false,
                IsDisposeSourceAfterUnload = IsDisposeSourceAfterUnload,
                IsPaintViewVisible = false,
                IsStaticTexture = IsStaticTexture,
                IsShowBrushSizeValue = true,
                IsInitWithFadeAnimation = true,
                BgColor = Color.Blue,
                ControlBgColor = Color.Transparent,
                BrushColor = Color.White,
                MinScale = 1,
                MaxScale = PlatformSpec.MaxScale,
                FadeAnimDuralation = 1f,
                IsShowBrushCursor = true,
                IsShowBrushSize = false,
                IsShowPreview = false,
                IsShowPreviewOnTouch = !IsStaticTexture,
                PaintViewMaxSize = PlatformSpec.PaintViewMaxSize,
                MaxBrushSizeRatio = maxBrushSizeRatio,
                BrushAlpha = BrushAlphaValue,
            };
            // The mask view is its own game component. It starts with touch blocked, and the first
            // sharpen release clears IsDontTouch.
            Game.Components.Add(ImageMaskView);
            ImageMaskView.Initialize();
            ImageMaskView.DrawOrder = 1;
            ImageMaskView.IsDontTouch = true;


            // Lower bound of the brush size slider: the ratio of the smallest allowed brush (from
            // BrushSizeMinRatio, or the demo ratio) to the brush at ratio 6.
            float brushSizeMin = ImageMaskView.PaintView.GetBrushSize(maxBrushSizeRatio);
            float brushSizeMinRatio = IsDemo ? BrushSizeMinRatioForDemo : BrushSizeMinRatio;
            float brushSizeMinOrigin = ImageMaskView.PaintView.GetBrushSize(brushSizeMinRatio);
            float sliderBrushSizeMin = brushSizeMinOrigin / brushSizeMin;
            // Maps the 0..1 fraction into [bound, 1]. For example, a bound of 0.2 turns 0.35 into
            // 0.2 + 0.8 × 0.35 = 0.48.
            BrushSizeValue = sliderBrushSizeMin + (1 - sliderBrushSizeMin) * BrushSizeValue;


            //返回按钮
            Rectanglef cancelButtonRect = new Rectanglef(ItemsRectf.X + -panelHeight / 2 * CornerRadius, ComponentsStartY, panelHeight, panelHeight);
            // Cancel sits at the left edge, shifted left by half a panel height times
            // CornerRadius. It starts hidden and disabled until ComponentOpenAnimation slides it
            // in.
            CancelButton = new UIButtonView(Game, cancelButtonRect, SwitchModes.IconOnly, "Content/ComponentIcons/Cancel.png")
            {
                IsBackButton = true,
                CornerRadius = CornerRadius,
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
            CancelButton.DrawOrder = 3;
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;

            //完成按钮
            Rectanglef okButtonRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight, ComponentsStartY, panelHeight, panelHeight);
            // Ok sits flush with the right edge of the items area, hidden until
            // ComponentOpenAnimation. In demo mode it is never animated in.
            OkButton = new UIButtonView(Game, okButtonRect, SwitchModes.IconOnly, "Content/ComponentIcons/Ok.png")
            {
                CornerRadius = CornerRadius,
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
            OkButton.DrawOrder = 3;
            OkButton.Enabled = false;
            OkButton.Visible = false;
            Game.Components.Add(OkButton);
            OkButton.Clicked += OkButton_Clicked;



            //应用按钮
            List<string> text = new List<string>() { 
                    Strings.GetString("Move"), 
                    Strings.GetString("Apply"),  
                    Strings.GetString("Wipe"),
                    Strings.GetString("Settings"),
            };
            List<string> icons = new List<string>() { 
                    "Content/ComponentIcons/MultiTouch.png", 
                    "Content/ComponentIcons/Apply.png",
                    "Content/ComponentIcons/Wipe.png", 
                    "Content/ComponentIcons/CompSettings.png" 
            };
            // Four tools at one panel height each, centered horizontally. The sliders below reuse
            // this width.
            float funcWidth = text.Count * panelHeight;
            Rectanglef funcButtonRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - funcWidth / 2, ComponentsStartY, funcWidth, panelHeight);
            // In the switch handler, index 2 is the eraser and 1 is paint. With the static
            // texture, the screen opens in eraser mode.
            int selectedIndex = IsStaticTexture ? 2 : 1;
            SwitchFuncButtons = new UISwitchView(Game, funcButtonRect, text, icons, selectedIndex)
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
            SwitchFuncButtons.DrawOrder = 3;
            Game.Components.Add(SwitchFuncButtons);
            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;
            // The tool switch stays hidden until the first sharpen release slides it in.
            SwitchFuncButtons.Enabled = false;
            SwitchFuncButtons.Visible = false;

            //显示数值
            float sliderW = funcWidth;
            float sliderH = PlatformSpec.SliderHeight;
            // The sharpen slider sits one margin below the bottom row.
            float sliderTop = ComponentsStartY + panelHeight + PlatformSpec.ItemsMargin;
            Rectanglef sliderSymmetryRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderW / 2, sliderTop, sliderW, sliderH);
            // Only the start of a drag is handled by event. The release is detected in Update by
            // polling IsTouchCaptured.
            SliderSharpen = new UISliderView(Game, sliderSymmetryRect, 0, SliderSharpenMaxValue, SharpenValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Sharpen"),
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
            SliderSharpen.Initialize();
            SliderSharpen.DrawOrder = 3;
            Game.Components.Add(SliderSharpen);
            SliderSharpen.TouchCaptureStarted += SliderSharpen_TouchCaptureStarted;


            //从这里抹动开始

            StartFromHereAnimation = new FloatAnimation();
            bool isInitWithFadeAnimation = true;
            float fadeAnimDuralation = 0.5f;
            float fadeAnimDelay = 0;

            // The hint is 200 scaled units wide, and its height comes from the fixed aspect ratio:
            // at AddFitScale 1, 200 / 6.5494 ≈ 30.5. It sits half a margin above the sharpen
            // slider.
            float textW = 200 * PlatformSpec.AddFitScale; 
            float textRatio = 6.5494f; //AR = W / 图片长度
            float textH = textW / textRatio;

            Rectanglef textRect = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2 - textW / 2,
                sliderTop - textH - PlatformSpec.ItemsMargin / 2,
                textW,
                textH
                );

            TextView = new UITextModBigIcon(Game, textRect, SwitchModes.TextAndIcon,
                "Content/ComponentIcons/StartHereDialog2.png", ButtonContentModes.Vertical,
                Strings.GetString("StartFromHere"))
            {
                IsInitWithFadeAnimation = isInitWithFadeAnimation,
                FadeAnimDuralation = fadeAnimDuralation,
                FadeAnimDelay = fadeAnimDelay,
                CornerRadius = 0.5f,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.65f,
                MaxIconHeightRatio = 1f,
                MaxIconWidthRatio = 1f,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = Color.Transparent,
                BorderColor = Color.Transparent,
            };
            TextView.DrawOrder = 100;
            TextView.Initialize();
            TextView.DrawOrder = 3;
            Game.Components.Add(TextView);
            // In demo mode the hint is hidden and its timer never starts. Clean later shows the
            // hint and starts the timer.
            if (IsDemo)
            {
                TextView.Visible = false;
            }
            else
            {
                StartFromHereAnimation.Init(0, 1,
                    Elastic.EaseInOut, 2, false, false, 0);
            }
            StartFromHereAnimation.Finished += StartFromHereAnimation_Finished;


            //不透明度滑杆

            sliderTop = PlatformSpec.ItemsMargin;

            // Settings sliders stack upward from the bottom row: each top is ComponentsStartY
            // minus the slider height minus a growing offset. With margin 10 and slider height 40,
            // opacity sits at −50, hardness at −100 and brush size at −150.
            Rectanglef sliderPosRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderW / 2, ComponentsStartY - sliderH - sliderTop, sliderW, sliderH);
            SliderBrushAlpha = new UISliderView(Game, sliderPosRect, 1, 100, BrushAlphaValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Opacity"),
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
            SliderBrushAlpha.Initialize();
            SliderBrushAlpha.DrawOrder = 3;
            Game.Components.Add(SliderBrushAlpha);
            // While a settings slider is dragged, the mask view shows the brush size.
            SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;


            //柔硬滑杆

            sliderTop += PlatformSpec.ItemsMargin + sliderH;

            Rectanglef sliderHardnessRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderW / 2, ComponentsStartY - sliderH - sliderTop, sliderW, sliderH);
            SliderHardness = new UISliderView(Game, sliderHardnessRect, 0, 1, HardnessValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Hardness"),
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
            SliderHardness.Initialize();
            SliderHardness.DrawOrder = 3;
            Game.Components.Add(SliderHardness);
            SliderHardness.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderHardness.TouchCaptureFinished += Slider_TouchCaptureFinished;


            //笔刷滑杆
            sliderTop += PlatformSpec.ItemsMargin + sliderH;

            Rectanglef sliderBrushSizeRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderW / 2, ComponentsStartY - sliderH - sliderTop, sliderW, sliderH);
            // The minimum is sliderBrushSizeMin, so no brush smaller than the chosen ratio can be
            // picked.
            SliderBrushSize = new UISliderView(Game, sliderBrushSizeRect, sliderBrushSizeMin, 1, BrushSizeValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Brush Size"),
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
            SliderBrushSize.Initialize();
            SliderBrushSize.DrawOrder = 3;
            Game.Components.Add(SliderBrushSize);
            SliderBrushSize.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushSize.TouchCaptureFinished += Slider_TouchCaptureFinished;
            // Pushes the remapped brush size to the mask view before any drag happens.
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);


            //功能按钮

            sliderTop += PlatformSpec.ItemsMargin + panelHeight;
            // Mask buttons step up by one more margin plus a panel height. With panel 60 the top
            // is at −220, so their 60-high row ends 10 above the brush size slider.
            Rectanglef maskButtonRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderW / 2, ComponentsStartY - sliderH - sliderTop, sliderW, panelHeight);
            List<string> maskText = new List<string>() {
                    Strings.GetString("Invert"),
                    Strings.GetString("Clear"),
                    Strings.GetString("Fill"), };
            List<string> maskIconPaths = new List<string>() {
                    "Content/ComponentIcons/Invert.png",
                    "Content/ComponentIcons/Clear.png",
                    "Content/ComponentIcons/Fill.png", };
            // Start index −1 selects nothing. UnselectItemAfterMouseCaptureFinished makes the
            // items act as one-shot buttons.
            SwitchMaskButtons = new UISwitchButtonView(Game, maskButtonRect, maskText, maskIconPaths, -1)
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
                TextColor = PlatformSpec.UITextColor,
            };
            SwitchMaskButtons.Initialize();
            SwitchMaskButtons.DrawOrder = 3;
            Game.Components.Add(SwitchMaskButtons);
            SwitchMaskButtons.ItemSelected += SwitchMaskButtons_ItemSelected;
            // CloseSettingsY is the top of the highest visible settings control, minus a margin.
            if (!IsStaticTexture)
            {
                SwitchMaskButtons.Enabled = false;
                SwitchMaskButtons.Visible = false;
                CloseSettingsY = SliderBrushSize.Rectf.Y - PlatformSpec.ItemsMargin;
            }
            else
            {
                CloseSettingsY = SwitchMaskButtons.Rectf.Y - PlatformSpec.ItemsMargin;
            }

            //最后三步

            //scale
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            // Scaling comes after all child controls are placed, so their rectangles above are in
            // unscaled units. From here on, Rectf and ItemsRectf are in screen units.
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);

            // LoadBgClip reads ComponentsStartY, which is still unscaled, and converts it itself.
            LoadBgClip();
            ComponentOpenAnimation();



            // Settings controls stay disabled until the settings tool is chosen.
            SwitchMaskButtons.Enabled = false;
            SliderBrushSize.Enabled = false;
            SliderHardness.Enabled = false;
            SliderBrushAlpha.Enabled = false;



            // 适配UI
            SwitchFuncButtons_ItemSelected(null, new ItemSelectedEventArgs() { Index = selectedIndex, LastIndex = -1 });



            // Just before this, the switch handler is called directly with LastIndex −1. This
            // gives the mask view its starting paint mode and sets LastSelectedIndex without
            // closing the settings panel.
            base.LoadContent();
        }

        /// <summary>
        /// Renders the part of the blurred background below the canvas into Rt2dBgClip. For
        /// example, on a 1080×1920 screen with realHeight 1500, the clip is 1080×420, and the
        /// background drawn at −BgPos puts its lower strip into it.
        /// </summary>
        private void LoadBgClip()
        {
            float realHeight = (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale;
            float w = PlatformSpec.RealResolution.Width;
            float h = PlatformSpec.RealResolution.Height - realHeight;
            // Scale that stretches the blurred background to fill the screen.
            Vector2 sc = new Vector2(PlatformSpec.RealResolution.Width / BGComp.Text2dBlur.Width, PlatformSpec.RealResolution.Height / BGComp.Text2dBlur.Height);
            BgPos = new Vector2(0, realHeight);

            Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)w, (int)h);
            GraphicsDevice.SetRenderTarget(Rt2dBgClip);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Deferred, PlatformSpec.BlendState);
            SBatch.Draw(BGComp.Text2dBlur, -BgPos, null, Color.White, 0, Vector2.Zero, sc, SpriteEffects.None, 0);
            SBatch.End();
            // Restores the back buffer, so later drawing goes to the screen again.
            GraphicsDevice.SetRenderTarget(null);
        }


        /// <summary>
        /// Counts finished bounces. Past StartFromHereDialogShowMax the hint fades out; otherwise
        /// the timer restarts for a linear 4-unit run, and TextView bounces up from one hint height
        /// lower while growing from 0.95 to 1. The loop also ends when the first sharpen release
        /// stops the timer.
        /// </summary>
        private void StartFromHereAnimation_Finished(object sender, EventArgs e)
        {
            StartFromHereDialogShowIndex++;
            if (StartFromHereDialogShowIndex > StartFromHereDialogShowMax)
            {
                TextView.FadeCloseAnimation();
            }
            else
            {
                StartFromHereAnimation.Init(0, 1,
                Linear.EaseNone, 4, false, false, 0);

                TextView.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                    0.95f, 1f,
                    new Vector2(0, TextView.Rectf.Height), Vector2.Zero,
                    Duralation, Delay, false);
            }
        }


        /// <summary>
        /// Rebuilds ItemsRectf from a new unscaled rectangle and moves cancel, ok, the tool switch,
        /// the three settings sliders and the mask buttons. The bottom row goes to the top of
        /// ItemsRectf, and the settings controls stack above it with the same steps as LoadContent.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            //重新计算矩形
            ItemsRectf = new Rectanglef(Padding.Left + rectf.X, Padding.Top + rectf.Y, rectf.Width - (Padding.Left + Padding.Right), rectf.Height - (Padding.Top + Padding.Bottom));
            float panelHeight = PlatformSpec.PanelHeight;


            //同步组件

            //调整返回按钮矩形
            Rectanglef cancelButtonRect = new Rectanglef(ItemsRectf.X + -panelHeight / 2 * CornerRadius, ItemsRectf.Y, panelHeight, panelHeight);
            CancelButton.ReSize(cancelButtonRect);

            //调整完成按钮矩形
            Rectanglef okButtonRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight, ItemsRectf.Y, panelHeight, panelHeight);
            OkButton.ReSize(okButtonRect);

            //调整功能
            float funcWidth = SwitchFuncButtons.LstTextItems.Count * panelHeight;
            Rectanglef funcButtonRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - funcWidth / 2, ItemsRectf.Y, funcWidth, panelHeight);
            SwitchFuncButtons.ReSize(funcButtonRect);



            //调整
            float sliderW = funcWidth;
            float sliderH = PlatformSpec.SliderHeight;
            float sliderTop = PlatformSpec.ItemsMargin;

            //不透明度滑杆
            Rectanglef sliderPosRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderW / 2, ItemsRectf.Y - sliderH - sliderTop, sliderW, sliderH);
            SliderBrushAlpha.ReSize(sliderPosRect);

            //柔硬滑杆
            sliderTop += PlatformSpec.ItemsMargin + sliderH;

            Rectanglef sliderHardnessRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderW / 2, ItemsRectf.Y - sliderH - sliderTop, sliderW, sliderH);
            SliderHardness.ReSize(sliderHardnessRect);


            //笔刷滑杆
            sliderTop += PlatformSpec.ItemsMargin + sliderH;

            Rectanglef sliderBrushSizeRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderW / 2, ItemsRectf.Y - sliderH - sliderTop, sliderW, sliderH);
            SliderBrushSize.ReSize(sliderBrushSizeRect);

            //功能按钮

            sliderTop += PlatformSpec.ItemsMargin + panelHeight;
            Rectanglef maskButtonRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderW / 2, ItemsRectf.Y - sliderH - sliderTop, sliderW, panelHeight);
            SwitchMaskButtons.ReSize(maskButtonRect);


            //最后三步

            //scale
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            // Center is taken after scaling, so it is in screen units, as Draw expects.
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);
        }

        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            // Once a disposing animation has started, later calls return here, so a close
            // animation cannot be replaced.
            if (IsDisposing)
                return;
            if (isDispose)
                IsDisposing = true;

            // Enabling is needed because Update must run for the animation to advance.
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
        /// Steps this component's matrix. When the translation ends, the hide and dispose flags are
        /// applied.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float scale = 0;
                if (ScaleAnimation.IsAnimation)
                {
                    scale = ScaleAnimation.Update(gameTime);
                }
                if (scale != 0)
                {
                    Vector2 offset = TransformAnimation.Update(gameTime);
                    // Moves the top-center of Rectf to the origin, scales, moves it back, then
                    // adds the animated offset, so the scaling pivots on the middle of the top
                    // edge.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) * Matrix.CreateScale(new Vector3(scale, scale, 1)) * Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) * Matrix.CreateTranslation(new Vector3(offset.X, offset.Y, 0));
                }
                else
                {
                    // When the scale animation is no longer running, scale stays 0 and only the
                    // translation is used.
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
                    // Unload removes the component and releases its textures; this is how the
                    // close path ends.
                    Unload();
                }
            }
        }
        private void ComponentOpenAnimation()
        {
            // Each control starts offset by the screen height minus its top, which places it just
            // below the screen, at scale 0. It then eases to its place at scale 1.
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(
                        Elastic.EaseOut, Elastic.EaseOut,
                        0, 1,
                        new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero,
                        Duralation, Delay, false);
            }
            CancelButton.SetMatrixAnimation(
                        Elastic.EaseOut, Elastic.EaseOut,
                        0, 1,
                        new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero,
                        Duralation, Delay, false);

            SliderSharpen.SetMatrixAnimation(
                        Elastic.EaseOut, Elastic.EaseOut,
                        0, 1,
                        new Vector2(0, PlatformSpec.RealResolution.Height - SliderSharpen.Rectf.Y), Vector2.Zero,
                        Duralation, Delay, false);
        }
        public void ComponentCloseAnimation()
        {
            // Visible children shrink to 0.8 and slide below the screen with hide and dispose set;
            // disabled or skipped ones are unloaded at once.
            float duralation = 0.4f;
            float delay = this.Delay;
            if (TextView.Enabled)
            {
                TextView.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                    1f, 0.8f,
                    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - TextView.Rectf.Y),
                    duralation, delay, true, true);
            }
            else
            {
                TextView.Unload();
            }
            if (SwitchFuncButtons.Enabled)
            {
                SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                    1f, 0.8f,
                    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y),
                    duralation, delay, true, true);
            }
            else
            {
                SwitchFuncButtons.Unload();
            }

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                    1, 0.8f,
                    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                    duralation, delay, true, true);
            }
            else
            {
                OkButton.Unload();
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                1f, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                duralation, delay, true, true);


            SliderSharpen.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                1f, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                duralation, delay, true, true);

            // The mask view runs its own fade-out.
            ImageMaskView.FadeCloseAnimation();


            // Settings controls are animated out only when the settings tool is selected;
            // otherwise they are unloaded immediately.
            if (SwitchFuncButtons.SelectedIndex != 3)//设置
            {
                SliderBrushSize.Unload();
                SliderHardness.Unload();
                SliderBrushAlpha.Unload();
                SwitchMaskButtons.Unload();
            }
            else
            {
                SettingCloseAnimation(true);
            }

            // This component's own disposing animation goes last; when it ends, ComponentAnimation
            // calls Unload.
            SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                1f, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y),
                duralation, delay, true, true);
        }
        private void SettingOpenAnimation()
        {
            // Slides the three settings sliders up from below the screen, and the mask buttons too
            // when IsStaticTexture is set, the same way as ComponentOpenAnimation.
            SliderBrushSize.SetMatrixAnimation(
                Elastic.EaseOut, Elastic.EaseOut,
                0, 1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero,
                Duralation, Delay, false);

            SliderHardness.SetMatrixAnimation(
                Elastic.EaseOut, Elastic.EaseOut,
                0, 1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), Vector2.Zero,
                Duralation, Delay, false);

            SliderBrushAlpha.SetMatrixAnimation(
                Elastic.EaseOut, Elastic.EaseOut,
                0, 1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Vector2.Zero,
                Duralation, Delay, false);

            if (IsStaticTexture)
            {
                SwitchMaskButtons.SetMatrixAnimation(
                    Elastic.EaseOut, Elastic.EaseOut,
                    0, 1,
                    new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y), Vector2.Zero,
                    Duralation, Delay, false);
            }
        }
        private void SettingCloseAnimation(bool isDispose = false)
        {
            // Reverse of SettingOpenAnimation: shrinks to 0.6 and hides. With isDispose, the
            // controls are also unloaded at the end, which the close path uses.
            float duralation = 0.4f;


            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                 1f, 0.6f,
                 Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y),
                 duralation, Delay, true, isDispose);


            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                 1f, 0.6f,
                 Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y),
                 duralation, Delay, true, isDispose);

            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                 1f, 0.6f,
                 Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y),
                 duralation, Delay, true, isDispose);

            if (IsStaticTexture)
            {
                SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                     1f, 0.6f,
                     Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y),
                     duralation, Delay, true, isDispose);
            }
            else
            {
                // Without the static texture the mask buttons were never shown, so they are only
                // unloaded.
                if (isDispose)
                    SwitchMaskButtons.Unload();
            }
        }



        // Methods
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Animations advance before the IsDisposing check, so the close animation keeps
            // running after input handling stops.
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }
            if (StartFromHereAnimation.IsAnimation)
            {
                StartFromHereAnimation.Update(gameTime);
            }

            if (IsDisposing)
            {
                return;
            }

            //滑动滑杆
            if ((SliderSharpen.IsTouchCaptured || SliderSharpen.TAnimation.IsAnimation) && SharpenValue != SliderSharpen.Value)
            {
                // While the slider is dragged or still animating toward a new value, the preview
                // value and label are refreshed.
                SliderSharpenChanged();
            }
            else
            {
                // The sharpen release has no event handler here. This branch sees the preview
                // still on after the drag ended and runs the finish handler, which turns
                // IsApplyEffectInDraw off, so it runs once.
                if (IsApplyEffectInDraw && !SliderSharpen.IsTouchCaptured)
                {
                    SliderSharpen_TouchCaptureFinished(null, null);
                }
            }

            // Each settings slider is read only while dragged or animating, and only when its
            // value differs from the cached copy.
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
                    SliderHardnessChanged();
            }

            // A new touch snapshot is handled only when LoaddedEffects reports a new index;
            // repeated frames of the same snapshot return here.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }
            TCollection = LoaddedEffects.TCollection;
            // In settings mode, a touch above the panel goes back to the last drawing tool. The
            // brush preview must not be showing and touch must be allowed.
            if (!ImageMaskView.IsShowBrushSize && !IsDontTouch && TCollection.Count > 0 && ImageMaskView.PaintMode == PaintModes.Settings)
            {
                if (TCollection[0].Position.Y < CloseSettingsY)
                {
                    SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
                }
            }
        }

        //开始滑动时
        private void SliderSharpen_TouchCaptureStarted(object sender, EventArgs e)
        {
            // Switches to live preview. The static branch prepares the value label; the other
            // branch shows the mask view's preview over a mask cleared to black.
            if (ImageMaskView.IsStaticTexture)
            {
                PrepareDrawValues();
                IsDrawValues = true;
            }
            else
            {
                ImageMaskView.IsShowPreview = true;
                ImageMaskView.UpdateResult();
                ImageMaskView.ClearMask(Color.Black);
            }
            // DrawEffect reads SourceRect and SpritePos, so they are fixed here before the first
            // preview draw. Hiding the mask view leaves the preview visible.
            CalcSourceRect();
            IsApplyEffectInDraw = true;
            ImageMaskView.Enabled = false;
            ImageMaskView.Visible = false;
            SliderTouchCaptureStart = true;
        }
        //滑动完成时
        private void SliderSharpen_TouchCaptureFinished(object sender, EventArgs e)
        {
            // On the first release after a drag, the tool switch slides in and mask view touch is
            // allowed.
            if (!SwitchFuncButtons.Visible && !SwitchFuncButtons.Enabled && SliderTouchCaptureStart)
            {
                ImageMaskView.IsDontTouch = false;
                SwitchFuncButtons.SetMatrixAnimation(
                    Elastic.EaseOut, Elastic.EaseOut,
                    0, 1,
                    new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero,
                    Duralation, Delay, false);
            }
            // The hint loop stops and fades on that same first release.
            if (StartFromHereAnimation.IsAnimation && SliderTouchCaptureStart)
            {
                StartFromHereAnimation.Stop();
                TextView.FadeCloseAnimation();
            }
            // Cleared so the one-time steps above do not repeat on a later call.
            SliderTouchCaptureStart = false;
            ImageMaskView.ShowBeforeAfterButton();
            if (!ImageMaskView.IsStaticTexture)
            {
                SwitchFuncButtons.SetSelectedIndex(1);
                ImageMaskView.IsShowPreview = false;
            }
            IsDrawValues = false;
            // Turns the preview off, brings the mask view back and renders the sharpened result
            // into Text2DEff from the mask view's result backup with the new SharpenValue.
            IsApplyEffectInDraw = false;
            ImageMaskView.Enabled = true;
            ImageMaskView.Visible = true;
            ApplyEffect(ref ImageMaskView.Text2DResultBackup);


            // Asks the mask view to refresh its layout when it next draws.
            if (ImageMaskView.IsStaticTexture)
                ImageMaskView.IsUpdateLayoutInDraw = true;
        }
        /// <summary>
        /// Stops the brush size display started by Slider_TouchCaptureStarted.
        /// </summary>
        private void Slider_TouchCaptureFinished(object sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = false;
        }
        private void Slider_TouchCaptureStarted(object sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = true;
        }

        /// <summary>
        /// Hardness and size are always sent together through UpdateBrush, so each change handler
        /// passes both cached values.
        /// </summary>
        private void SliderBrushSizeChanged()
        {
            BrushSizeValue = SliderBrushSize.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }
        private void SliderSharpenChanged()
        {
            // Only caches the value and the label; the preview itself is drawn in Draw.
            SharpenValue = SliderSharpen.Value;
            PrepareDrawValues();
            IsApplyEffectInDraw = true;
        }

        /// <summary>
        /// Builds the label: SharpenValue 1.257 gives the localized name followed by " 126". It
        /// also scales the text to OnScreenTextHeight; for example, a measured height of 40 with
        /// OnScreenTextHeight 30 gives scale 0.75.
        /// </summary>
        private void PrepareDrawValues()
        {
            DrawValues = StringLczSharpen + (SharpenValue * 100).ToString(" 0");
            float onScreenTextHeight = 1;
            FullTextSize = Font.MeasureString(DrawValues);
            TextScale = PlatformSpec.OnScreenTextHeight * onScreenTextHeight / FullTextSize.Y;
            textSize = FullTextSize * TextScale;
            // The origin uses the unscaled size because DrawString applies the origin before
            // scaling.
            TextSizeOrigin = FullTextSize / 2;
        }

        private void SliderBrushAlphaChanged()
        {
            // The cast truncates, so 5.9 becomes 5.
            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            ImageMaskView.SetBrushAlpha(BrushAlphaValue);
        }
        private void SliderHardnessChanged()
        {
            HardnessValue = SliderHardness.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }



        /// <summary>
        /// Mask actions: invert, clear to black, or fill with white. Clear and fill also set the
        /// tool restored on leaving settings to paint or eraser, unless move was the last tool.
        /// </summary>
        private void SwitchMaskButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            switch (e.Index)
            {
                case 0://反转
                    ImageMaskView.InvertMask();
                    break;
                case 1://清理
                    ImageMaskView.ClearMask(Color.Black);
                    if (LastSelectedIndex != 0)
                        LastSelectedIndex = 1;
                    break;
                case 2://填满
                    ImageMaskView.ClearMask(Color.White);
                    if (LastSelectedIndex != 0)
                        LastSelectedIndex = 2;
                    break;
            }
        }
        private void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            // Leaving settings (last index 3) closes the settings panel without disposing it.
            if (e.Index != 3 && e.LastIndex == 3)
            {
                SettingCloseAnimation(false);
            }
            // Tools 0 to 2 set the paint mode and are remembered. Settings is not remembered, so a
            // touch above its panel can return to the tool used before.
            switch (e.Index)
            {
                case 0://移动
                    ImageMaskView.PaintMode = PaintModes.Move;
                    LastSelectedIndex = 0;
                    break;
                case 1://应用                    
                    ImageMaskView.PaintMode = PaintModes.Paint;
                    LastSelectedIndex = 1;
                    break;
                case 2://擦拭
                    ImageMaskView.PaintMode = PaintModes.Eraser;
                    LastSelectedIndex = 2;
                    break;
                case 3://设置
                    ImageMaskView.PaintMode = PaintModes.Settings;
                    SettingOpenAnimation();
                    break;
            }
        }

        public void Clean()
        {
            //清理
            if (IsDemo)
            {
                IsDemoFinished = true;
                // In demo mode, the brush size minimum moves from the demo ratio to the normal
                // one: Min / (100 / 80) = 0.8 × Min.
                SliderBrushSize.ReInit(SliderBrushSize.Min / (BrushSizeMinRatio / BrushSizeMinRatioForDemo), 1, BrushSizeValue);
                SliderBrushSize.Enabled = false;
                SliderBrushSize.Visible = false;
            }
            // Resets for another run: the result goes back to white, sharpen snaps to 0, the tool
            // switch hides, and the hint loop restarts from zero.
            ImageMaskView.ClearResult(Color.White);
            SliderSharpen.SelectValue(0, true);
            SwitchFuncButtons.Enabled = false;
            SwitchFuncButtons.Visible = false;
            TextView.Visible = true;
            TextView.Enabled = true;
            StartFromHereDialogShowIndex = 0;
            StartFromHereAnimation.Init(0, 1,
                Elastic.EaseInOut, 2, false, false, 0);
        }
       
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            // Without the static texture, the result is cleared to white before closing.
            if (!IsStaticTexture)
            {
                ImageMaskView.ClearResult(Color.White);
            }
            // The handler unsubscribes itself, so a second tap during the close animation does
            // nothing.
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation(false);
            }
        }
        private void OkButton_Clicked(object sender, EventArgs e)
        {
            // Saves the mask view's result first, then unsubscribes and closes the same way as
            // cancel.
            ImageMaskView.SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation(false);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // The preview and the value band are drawn before base.Draw and, with DrawOrder 0,
            // before the mask view and the controls.
            if (IsApplyEffectInDraw)
            {
                DrawEffect();
            }
            if (IsDrawValues)
            {
                // The band spans the screen width from the items' left edge, using the scaled text
                // height; DrawRect adds 10 scaled units of padding.
                DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), new Vector2(PlatformSpec.RealResolution.Width, textSize.Y));
                // With the origin at half the text width, the text is centered on Center.X and
                // starts 5 scaled units below the top.
                DrawText(DrawValues, new Vector2(Center.X, ItemsRectf.Y + 5 * PlatformSpec.Scale), PlatformSpec.OnScreenTextHeight * 2, TextScale, TextSizeOrigin);
            }
            base.Draw(gameTime);
        }


        /// <summary>
        /// Stretches Text2dPoint to the given size, tinted with the on-screen text background
        /// color.
        /// </summary>
        private void DrawRect(Vector2 pos, Vector2 size)
        {
            float w = size.X;
            float h = size.Y;
            Vector2 sc = new Vector2(w, h + 10 * PlatformSpec.Scale);
            SBatch.Begin(SpriteSortMode.Deferred, PlatformSpec.BlendState);
            SBatch.Draw(Text2dPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0, Vector2.Zero, sc, SpriteEffects.None, 0);
            SBatch.End();
        }
        private void DrawText(string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
        {
            SBatch.Begin(SpriteSortMode.Deferred, PlatformSpec.BlendState);
            SBatch.DrawString(Font, value, pos, PlatformSpec.OnScreenTextColor, 0, new Vector2(textOrigin.X, 0), textScale, SpriteEffects.None, 1);
            SBatch.End();
        }



        /// <summary>
        /// Renders text2d through the sharpen shader into Text2DEff, cleared to white first. It
        /// passes the source size, the current SharpenValue as curve_height and the one-pixel
        /// texture as the mask.
        /// </summary>
        private void ApplyEffect(ref Texture2D text2d)
        {
            GraphicsDevice.SetRenderTarget(Text2DEff);
            GraphicsDevice.Clear(Color.White);
            SBatch.Begin(SpriteSortMode.Deferred, PlatformSpec.BlendState);
            EffSharpen.Parameters["texture_size"].SetValue(SourceSize);
            EffSharpen.Parameters["curve_height"].SetValue(SharpenValue);
            EffSharpen.Parameters["inputTextureMask"].SetValue(Text2dPoint);
            EffSharpen.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(text2d, Vector2.Zero, Color.White);
            SBatch.End();
            // Restores the back buffer so the next frame draws to the screen.
            GraphicsDevice.SetRenderTarget(null);
        }
        /// <summary>
        /// Draws the live preview in three batches. First the unsharpened backup at the mask view's
        /// position and zoom, then the same image through the shader with the painted mask as
        /// input, then Rt2dBgClip over the area below the canvas.
        /// </summary>
        private void DrawEffect()
        {
            Texture2D text2dBackup = ImageMaskView.Text2DResultBackup;
            //backup
            SBatch.Begin(SpriteSortMode.Deferred, PlatformSpec.BlendState);
            SBatch.Draw(text2dBackup, SpritePos + Rectf.Location, SourceRect, Color.White, 0, Vector2.Zero, ImageMaskView.SpriteScale, SpriteEffects.None, 0);
            SBatch.End();

            //mask
            SBatch.Begin(SpriteSortMode.Deferred, PlatformSpec.BlendState);
            EffSharpen.Parameters["texture_size"].SetValue(SourceSize);
            EffSharpen.Parameters["curve_height"].SetValue(SharpenValue);
            EffSharpen.Parameters["inputTextureMask"].SetValue(ImageMaskView.PaintView.RT2dPaintBackup);
            EffSharpen.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(text2dBackup, SpritePos + Rectf.Location, SourceRect, Color.White, 0, Vector2.Zero, ImageMaskView.SpriteScale, SpriteEffects.None, 0);
            SBatch.End();

            //clip原图
            SBatch.Begin(SpriteSortMode.Deferred, PlatformSpec.BlendState);
            SBatch.Draw(Rt2dBgClip, BgPos, null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
            SBatch.End();
        }
        private void CalcSourceRect()
        {
            Texture2D text2dBackup = ImageMaskView.Text2DResultBackup;
            // A negative sprite position means the image is pushed off the left or top. That many
            // screen pixels divided by the scale are skipped in texture pixels. For example, (−50,
            // 20) at scale 2 gives source X 25 and Y 0.
            float soX = ImageMaskView.SpritePos.X > 0 ? 0 : -ImageMaskView.SpritePos.X / ImageMaskView.SpriteScale;
            float soY = ImageMaskView.SpritePos.Y > 0 ? 0 : -ImageMaskView.SpritePos.Y / ImageMaskView.SpriteScale;
            // The visible size is the view size over the scale, capped at the texture size. For
            // example, an 800-wide Rectf at scale 2 gives width 400.
            float soW = Rectf.Width / ImageMaskView.SpriteScale;
            float soH = Rectf.Height / ImageMaskView.SpriteScale;
            if (soW > text2dBackup.Width)
            {
                soW = text2dBackup.Width;
            }
            if (soH > text2dBackup.Height)
            {
                soH = text2dBackup.Height;
            }
            int soXint = (int)Math.Round(soX);
            int soYint = (int)Math.Round(soY);
            // The rounding difference, for example 25 − 25.3 = −0.3, is added to SpritePos below.
            float soXRsub = soXint - soX;
            float soYRsub = soYint - soY;

            SourceRect = new Rectangle(soXint, soYint, (int)Math.Round(soW), (int)Math.Round(soH));
            // Negative positions clamp to 0, since the part off-screen is now skipped through
            // SourceRect.
            SpritePos = new Vector2(ImageMaskView.SpritePos.X < 0 ? 0 : ImageMaskView.SpritePos.X, ImageMaskView.SpritePos.Y < 0 ? 0 : ImageMaskView.SpritePos.Y);
            SpritePos = SpritePos + new Vector2(soXRsub, soYRsub);
        }

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		protected override void UnloadContent()
		{
			base.UnloadContent();
		}

        public void Unload()
        {
            // Removes the component and releases its animations, the one-pixel texture and
            // Rt2dBgClip before disposing. Text2dPoint is disposed and nulled without a check, so
            // Unload must run only once; the IsDisposing guard in SetMatrixAnimation keeps the
            // close path from starting twice.
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);
            if (TransformAnimation != null)
                TransformAnimation.Unload();
            if (ScaleAnimation != null)
                ScaleAnimation.Unload();
            StartFromHereAnimation.Unload();
            Text2dPoint.Dispose();
            Text2dPoint = null;
            if (Rt2dBgClip != null)
            {
                Rt2dBgClip.Dispose();
                Rt2dBgClip = null;
            }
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
