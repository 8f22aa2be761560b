/*
 * Builds a brightness/contrast editing screen as a DrawableGameComponent that owns a set of child
 * components: an image mask view, Ok/Cancel/Reset buttons, a four-mode switch, a mask-action
 * switch and five sliders. LoadContent creates each child, registers it in Game.Components, stacks
 * it above a bottom control block and starts the slide-in animations. Each frame, Update copies
 * moved slider values into fields. While a brightness or contrast slider is active, Draw shows a
 * live shader preview in place of the hidden mask view. When the drag ends, the effect is baked
 * into Text2DEff with ApplyEffect. Ok or Cancel animate every child out with dispose flags, and
 * the component's own close animation ends by calling Unload. LoadContent reads IsDemo, Padding
 * and IsDisposeSourceAfterUnload, so these must be set before the game loads content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedClasses;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using XNAAnimation;
using System.Runtime.CompilerServices;


namespace XnaUI
{
    /// <summary>
    /// Rectf arrives in unscaled layout units and is replaced by its PlatformSpec.Scale version at
    /// the end of LoadContent, so code that runs later sees pixel coordinates.
    /// </summary>
    public class BrightnessContrastComp : DrawableGameComponent
    {
        /// <summary>
        /// Taken from Game.Services in LoadContent, so a SpriteBatch service must be registered
        /// before this component loads.
        /// </summary>
        SpriteBatch SBatch;


        UIButtonView
            BtnReset;

        UISwitchView
            SwitchFuncButtons;


        UISliderView
            SliderHardness,
            SliderBrushSize,
            SliderBrushAlpha,
            SliderBrightness,
            SliderContrast;

        UISwitchButtonView
            SwitchMaskButtons;

        UITextModBigIcon
            TextView;

        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }

        /// <summary>
        /// Duralation is the length of every open animation. The two ratios are passed to
        /// PaintView.GetBrushSize to find the smallest brush: 50 in demo mode, 100 otherwise.
        /// BrushSizeValue starts as a 0..1 fraction and is remapped in LoadContent. Delay is never
        /// assigned, so every animation starts with no delay.
        /// </summary>
        float
            Duralation = 1f,
            BrushSizeMinRatioForDemo = 50,
            BrushSizeMinRatio = 100,
            BrushSizeValue = 0.5f,
            BrightnessValue,
            ContrastValue,
            HardnessValue,
            Delay;


        /// <summary>
        /// BrushAlphaValue is the brush opacity on the 1..100 slider scale. LastSelectedIndex
        /// remembers the last Move/Apply/Wipe mode so that a tap outside the settings can return to
        /// it. TCollectionIndex starts at -1 so the first Update always takes the shared touch
        /// collection.
        /// </summary>
        int
            BrushAlphaValue = 10,
            LastSelectedIndex,
            StartFromHereDialogShowIndex,
            TCollectionIndex = -1,
            StartFromHereDialogShowMax = 50;

        UIImageMaskView
            ImageMaskView;

        /// <summary>
        /// Text2DEff is sized to the source texture and holds the image with the effect applied.
        /// Rt2dBgClip holds the strip of blurred background that covers the area below the editor.
        /// </summary>
        RenderTarget2D
            Text2DEff,
            Rt2dBgClip;

        Vector2
            Center;

        TouchCollection TCollection;
        TouchLocation TouchLoc, PrevLoc;

        /// <summary>
        /// Text2dPoint is a 1x1 opaque white texture. It serves as the full mask in ApplyEffect and
        /// is stretched into a solid rectangle in DrawRect.
        /// </summary>
        Texture2D
            Text2DSource,
            Text2dPoint;

        Effect
            EffBrightnessContrast;

        SpriteFont
            Font;


        string
            StringLczBrightness,
            StringLczContrast;


        /// <summary>
        /// Overlay text and its layout, all computed together by PrepareDrawValues and read by
        /// Draw.
        /// </summary>
        string DrawValues;
        Vector2 FullTextSize;
        float TextScale;
        Vector2 textSize;
        Vector2 TextSizeOrigin;


        /// <summary>
        /// Used only as a timer for the "start from here" hint; its value is never read, and only
        /// its Finished event drives the repeats.
        /// </summary>
        FloatAnimation
            StartFromHereAnimation;


        /// <summary>
        /// Set only for a static texture while brightness or contrast is being dragged; it makes
        /// Draw paint the numeric values over the image.
        /// </summary>
        bool
            IsDrawValues;

        public bool IsDisposing { get; private set; }

        public bool
            IsDemoFinished,
            IsDemo;

        /// <summary>
        /// True selects the static-texture flow: eraser as the starting mode, mask action buttons
        /// shown, and the overlay text instead of the live result preview.
        /// </summary>
        bool IsStaticTexture = true;

        bool _IsDontTouch;
        /// <summary>
        /// When true, Update skips the check that closes settings on a tap above CloseSettingsY.
        /// </summary>
        public bool IsDontTouch
        {
            get { return _IsDontTouch; }
            set
            {
                _IsDontTouch = value;
            }
        }

        /// <summary>
        /// Copied into ImageMaskView when LoadContent runs; changing it later has no effect on the
        /// mask view.
        /// </summary>
        public bool IsDisposeSourceAfterUnload;

        public SharedClasses.Rectanglef Rectf { get; private set; }
        public SharedClasses.Rectanglef ItemsRectf { get; private set; }

        public SharedClasses.Margin Padding;

        public float CornerRadius = PlatformSpec.ItemsCornerRadius;

        /// <summary>
        /// Top of the bottom control block in unscaled units. LoadContent places every control
        /// relative to it, and LoadBgClip scales it to pixels.
        /// </summary>
        float
            ComponentsStartY;

        /// <summary>
        /// In settings mode, a first touch whose Y is above this line returns the switch to
        /// LastSelectedIndex.
        /// </summary>
        float CloseSettingsY;

        #region ======================== Component Animation =====================

        /// <summary>
        /// Pixel position where Rt2dBgClip is drawn; it is also the negative offset used when
        /// Rt2dBgClip is filled.
        /// </summary>
        Vector2 BgPos;

        /// <summary>
        /// Created again on each SetMatrixAnimation call. ComponentAnimation reads them only while
        /// IsComponentAnimation is true.
        /// </summary>
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;
        bool IsHide, IsDispose;

        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;

        #endregion

        /// <summary>
        /// Set by a brightness/contrast drag start and cleared in the finish handler. It ensures
        /// that the switch reveal and the hint stop run only after a real drag, and not after a
        /// value change from the reset button.
        /// </summary>
        bool SliderTouchCaptureStart;
        /// <summary>
        /// While true, Draw renders the live preview, and Update keeps polling the
        /// brightness/contrast sliders until it can call the finish handler.
        /// </summary>
        public bool IsApplyEffectInDraw { get; private set; }

        /// <summary>
        /// The texture is passed by ref but only its current reference is stored. DrawOrder 0 puts
        /// this component's Draw before children with higher DrawOrder values.
        /// </summary>
        public BrightnessContrastComp(Game game, Rectanglef rect, ref Texture2D text2DSource)
            : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
            DrawOrder = 0;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Undoes the scaling applied in LoadContent. With Scale 2, a stored Rectf.X of 200 returns
        /// 100.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale,
                Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Must run after the properties listed in the overview are set. Children are created in
        /// the order that their positions depend on: mask view first, then the bottom panel row,
        /// the brightness/contrast sliders, then the settings sliders stacked upward.
        /// </summary>
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Font = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);

            // SetData with the int -1 sets all four bytes to 0xFF, which gives one opaque white
            // pixel.
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData(new[] { -1 });

            StringLczBrightness = Strings.GetString("Brightness");
            StringLczContrast = Strings.GetString("Contrast");


            // Content area is Rectf minus Padding. Rectf (0,0,480,800) with 10 on every side gives
            // (10,10,460,780).
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X,
                Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right),
                Rectf.Height - (Padding.Top + Padding.Bottom));

            var panelHeight = PlatformSpec.PanelHeight;

            // Reserves one panel row and two slider rows plus three margins at the bottom of the
            // content area. With Y 10, height 780, PanelHeight 60, SliderHeight 40 and margin 8:
            // 790 - (60 + 80 + 24) = 626.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (PlatformSpec.PanelHeight + PlatformSpec.SliderHeight * 2 + PlatformSpec.ItemsMargin * 3);



            EffBrightnessContrast = LoaddedEffects.BrightnessContrast;
            EffBrightnessContrast.Parameters["Opacity"].SetValue(1f);

            // Text2DEff must exist before ApplyEffect and before the mask view, which receives it
            // by ref.
            Text2DEff = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height);

            // Brightness and contrast are still 0 here, so this fills Text2DEff with the source
            // passed through the shader at neutral settings.
            ApplyEffect(ref Text2DSource);


            // Mask view fills the content area down to one margin above the control block; in the
            // example above its height is 626 - 10 - 8 = 608.
            var ImageMaskViewRect = new Rectanglef(ItemsRectf.X, ItemsRectf.Y,
                ItemsRectf.Width, ComponentsStartY - ItemsRectf.Y - PlatformSpec.ItemsMargin);


            // The same ratio is given to the mask view as its maximum and to GetBrushSize below,
            // so the size slider's top value of 1 matches the mask view's largest brush.
            var maxBrushSizeRatio = 6f;

            // Text2DEff is passed in both texture slots after the source. The clear colour is
            // white for a static texture and black otherwise.
            ImageMaskView = new UIImageMaskView(Game, ImageMaskViewRect,
                ref Text2DSource, ref Text2DEff, ref Text2DEff,
                (IsStaticTexture ? Color.White : Color.Black),
                HardnessValue, BrushSizeValue)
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
                MinScale = 1f,
                MaxScale = PlatformSpec.MaxScale,
                FadeAnimDuralation = 1,

                IsShowBrushCursor = true,
                IsShowBrushSize = false,
                IsShowPreview = false,
                IsShowPreviewOnTouch = !IsStaticTexture,

                PaintViewMaxSize = PlatformSpec.PaintViewMaxSize,
                MaxBrushSizeRatio = maxBrushSizeRatio,
                BrushAlpha = BrushAlphaValue
            };

            Game.Components.Add(ImageMaskView);

            // Touches on the image stay blocked until the first brightness/contrast drag ends;
            // SliderBrightnessContrast_TouchCaptureFinished then sets this back to false.
            ImageMaskView.IsDontTouch = true;
            ImageMaskView.Initialize();

            ImageMaskView.DrawOrder = 1;


            // brushMinRadios is the smallest brush as a fraction of the largest. BrushSizeValue is
            // remapped from 0..1 onto brushMinRadios..1; with a ratio of 0.2, the initial 0.5
            // becomes 0.2 + 0.8 * 0.5 = 0.6.
            var maxValue = ImageMaskView.PaintView.GetBrushSize(maxBrushSizeRatio);
            var minRatio = (IsDemo ? BrushSizeMinRatioForDemo : BrushSizeMinRatio);

            var minValue = ImageMaskView.PaintView.GetBrushSize(minRatio);

            var brushMinRadios = minValue / maxValue;
            BrushSizeValue = brushMinRadios + (1 - brushMinRadios) * BrushSizeValue;


            // Shifted left by half a panel height times CornerRadius, so the button's rounded left
            // edge moves past the content edge.
            var CancelButtonRect = new Rectanglef(ItemsRectf.X + (-panelHeight / 2) * CornerRadius, ComponentsStartY,
                panelHeight, panelHeight);


            CancelButton = new UIButtonView(Game, CancelButtonRect, SwitchModes.IconOnly,
                "Content/ComponentIcons/Cancel.png", TextPath: null,
                ButtonContentModes.HorizontalCenter, "")
            {
                IsBackButton = true,
                CornerRadius = CornerRadius,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.15f,
                IconCenterIsCornerRadius = true,
                BgColor = Color.Transparent,
                TextColor = SharedClasses.PlatformSpec.UITextColor,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
            };

            CancelButton.Initialize();
            CancelButton.DrawOrder = 3;
            // Starts disabled and hidden; ComponentOpenAnimation at the end of LoadContent starts
            // its slide-in.
            CancelButton.Enabled = false;
            CancelButton.Visible = false;

            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;



            var OkButtonRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight,
                ComponentsStartY, panelHeight, panelHeight);

            OkButton = new UIButtonView(Game, OkButtonRect, SwitchModes.IconOnly,
                "Content/ComponentIcons/Ok.png", TextPath: null,
                 ButtonContentModes.HorizontalCenter, "")
            {
                CornerRadius = CornerRadius,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor
            };

            OkButton.Initialize();
            OkButton.Enabled = false;
            OkButton.Visible = false;
            OkButton.DrawOrder = 3;

            Game.Components.Add(OkButton);
            OkButton.Clicked += OkButton_Clicked;



            // Index order must match SwitchFuncButtons_ItemSelected: 0 Move, 1 Paint, 2 Eraser, 3
            // Settings.
            var SwitchFuncButtonsLst = new List<string>() { Strings.GetString("Move"), Strings.GetString("Apply"), Strings.GetString("Wipe"), Strings.GetString("Settings") };
            var SwitchFuncPathLst = new List<string>()
            {
               "Content/ComponentIcons/MultiTouch.png",
                "Content/ComponentIcons/Apply.png",
                 "Content/ComponentIcons/Wipe.png",
                "Content/ComponentIcons/CompSettings.png"
            };

            // One panel-height square per item, centred horizontally in the content area. The
            // sliders reuse this width.
            var SwitchFuncButtonsWidth = SwitchFuncButtonsLst.Count * panelHeight;

            var SwitchFuncButtonsRect = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (SwitchFuncButtonsWidth / 2), ComponentsStartY, SwitchFuncButtonsWidth, panelHeight);

            // A static texture starts in eraser mode (2); otherwise it starts in paint mode (1).
            var selectedIndex = (IsStaticTexture ? 2 : 1);

            SwitchFuncButtons = new UISwitchView(Game, SwitchFuncButtonsRect, SwitchFuncButtonsLst, SwitchFuncPathLst, selectedIndex)
            {
                BorderThickness = 1 * PlatformSpec.Scale,
                CornerRadius = 0.7f,
                ThumbScale = 0.97f,
                TextScaleHeightRatio = 0.18f,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.TextAndIcon,
                TextColor = SharedClasses.PlatformSpec.UITextColor,

                BgColor = Color.Transparent,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
            };

            SwitchFuncButtons.Initialize();
            SwitchFuncButtons.DrawOrder = 3;
            Game.Components.Add(SwitchFuncButtons);

            // Stays hidden until SliderBrightnessContrast_TouchCaptureFinished brings it in after
            // the first brightness/contrast drag.
            SwitchFuncButtons.Enabled = false;
            SwitchFuncButtons.Visible = false;

            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;




            var SliderWidth = SwitchFuncButtonsWidth;
            var SliderHeight = PlatformSpec.SliderHeight;
            // First slider row sits one panel row plus a margin below the control block top.
            var SliderStartY = ComponentsStartY + panelHeight + PlatformSpec.ItemsMargin;


            var SliderRectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (SliderWidth / 2),
                SliderStartY, SliderWidth, SliderHeight);


            // Brightness range is -0.75..0.75. PrepareDrawValues shows it multiplied by 100.
            SliderBrightness = new UISliderView(Game, SliderRectf, -0.75f, 0.75f, BrightnessValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Brightness"),
                CornerRadius = 1,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1 * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = Color.Transparent,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
                CenterTextColor = SharedClasses.PlatformSpec.UISliderTextColor
            };
            SliderBrightness.Initialize();
            SliderBrightness.DrawOrder = 3;
            Game.Components.Add(SliderBrightness);

            // Brightness and contrast share this start handler. No finish handler is subscribed;
            // Update detects the end of a drag and calls
            // SliderBrightnessContrast_TouchCaptureFinished itself.
            SliderBrightness.TouchCaptureStarted += SliderBrightnessContrast_TouchCaptureStarted;


            StartFromHereAnimation = new FloatAnimation();

            var gScale = PlatformSpec.AddFitScale;
            var TextRectWidth = 200 * gScale;
            var TextRectHeight = (TextRectWidth / 6.5494f);

            // Hint is centred and sits half a margin above the brightness slider.
            var TextRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - TextRectWidth / 2, SliderStartY - TextRectHeight - PlatformSpec.ItemsMargin / 2, TextRectWidth, TextRectHeight);

            TextView = new UITextModBigIcon(Game, TextRect, SwitchModes.TextAndIcon, "Content/ComponentIcons/StartHereDialog2.png", ButtonContentModes.Vertical, Strings.GetString("StartFromHere"))
            {
                IsInitWithFadeAnimation = true,
                FadeAnimDuralation = 0.5f,
                FadeAnimDelay = 0,
                CornerRadius = 0.5f,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.65f,
                MaxIconHeightRatio = 1,
                MaxIconWidthRatio = 1,
                BgColor = Color.Transparent,
                TextColor = SharedClasses.PlatformSpec.UITextColor,
                ItemsBgColor = Color.Transparent,
                BorderColor = Color.Transparent
            };

            TextView.DrawOrder = 100;
            TextView.Initialize();
            TextView.DrawOrder = 3;

            Game.Components.Add(TextView);


            // In demo mode the hint is hidden and its timer never starts. Otherwise a 2-second
            // first run starts, and each finish reschedules it in StartFromHereAnimation_Finished.
            if(IsDemo)
            {
                TextView.Visible = false;
            } 
            else
            {
                StartFromHereAnimation.Init(0, 1, Elastic.EaseInOut, 2, false, false, 0);
            }
         
            StartFromHereAnimation.Finished += StartFromHereAnimation_Finished;

            // Moves down one slider row for contrast.
            SliderStartY += PlatformSpec.ItemsMargin + SliderHeight;


            SliderRectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (SliderWidth / 2),
                SliderStartY, SliderWidth, SliderHeight);


            // Contrast range is -0.5..0.5.
            SliderContrast = new UISliderView(Game, SliderRectf, -0.5f, 0.5f, ContrastValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Contrast"),
                CornerRadius = 1,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1 * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = Color.Transparent,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
                CenterTextColor = SharedClasses.PlatformSpec.UISliderTextColor
            };
            SliderContrast.Initialize();
            SliderContrast.DrawOrder = 3;
            Game.Components.Add(SliderContrast);

            SliderContrast.TouchCaptureStarted += SliderBrightnessContrast_TouchCaptureStarted;



            var ResetBtnWidth = panelHeight * 0.65f;
            var ResetBtnHeight = ResetBtnWidth;

            var offset = PlatformSpec.ItemsMargin;
            // Square button 0.65 panel heights wide, inset by one margin from the bottom-left
            // corner of the content area.
            var ResetBtnRect = new Rectanglef(ItemsRectf.X + offset,
                ItemsRectf.Y + ItemsRectf.Height - (ResetBtnHeight + offset), ResetBtnWidth, ResetBtnHeight);


            BtnReset = new UIButtonView(Game, ResetBtnRect, SwitchModes.IconOnly,
                "Content/ComponentIcons/Reset.png", TextPath: null,
                 ButtonContentModes.HorizontalCenter, "")
            {
                BlockMultiTouchDuralation = 0.16f,
                CornerRadius = 1f,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = SharedClasses.PlatformSpec.UITextColor,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor
            };

            BtnReset.Initialize();
            BtnReset.DrawOrder = 3;
            BtnReset.DrawOrder = 103;

            Game.Components.Add(BtnReset);
            BtnReset.Clicked += BtnReset_Clicked;



            // Settings controls are stacked upward from ComponentsStartY. Each row's Y is
            // ComponentsStartY - SliderHeight - SliderStartY. With the example numbers: opacity
            // 626 - 40 - 8 = 578, hardness 626 - 40 - 56 = 530, brush size 626 - 40 - 104 = 482.
            SliderStartY = PlatformSpec.ItemsMargin;

            SliderRectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (SliderWidth / 2),
                ComponentsStartY - SliderHeight - SliderStartY, SliderWidth, SliderHeight);


            // Opacity runs 1..100 and is truncated to an int in SliderBrushAlphaChanged.
            SliderBrushAlpha = new UISliderView(Game, SliderRectf, 1, 100, BrushAlphaValue)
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
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
                CenterTextColor = SharedClasses.PlatformSpec.UISliderTextColor
            };
            SliderBrushAlpha.Initialize();
            SliderBrushAlpha.DrawOrder = 3;
            Game.Components.Add(SliderBrushAlpha);

            // Showing the brush size preview while dragging also makes Update skip its
            // tap-to-close-settings check.
            SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;



            SliderStartY += PlatformSpec.ItemsMargin + SliderHeight;

            SliderRectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (SliderWidth / 2),
                ComponentsStartY - SliderHeight - SliderStartY, SliderWidth, SliderHeight);


            // Hardness runs 0..1 and starts at 0, since HardnessValue has no initializer.
            SliderHardness = new UISliderView(Game, SliderRectf, 0, 1, HardnessValue)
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
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
                CenterTextColor = SharedClasses.PlatformSpec.UISliderTextColor
            };
            SliderHardness.Initialize();
            SliderHardness.DrawOrder = 3;
            Game.Components.Add(SliderHardness);

            SliderHardness.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderHardness.TouchCaptureFinished += Slider_TouchCaptureFinished;



            SliderStartY += PlatformSpec.ItemsMargin + SliderHeight;

            SliderRectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (SliderWidth / 2),
                ComponentsStartY - SliderHeight - SliderStartY, SliderWidth, SliderHeight);

            // Lower bound is the fraction computed above, so the slider can never pick a brush
            // smaller than the minimum ratio allows.
            SliderBrushSize = new UISliderView(Game, SliderRectf, brushMinRadios, 1, BrushSizeValue)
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
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
                CenterTextColor = SharedClasses.PlatformSpec.UISliderTextColor
            };
            SliderBrushSize.Initialize();
            SliderBrushSize.DrawOrder = 3;
            Game.Components.Add(SliderBrushSize);

            SliderBrushSize.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushSize.TouchCaptureFinished += Slider_TouchCaptureFinished;

            // Pushes the remapped size to the mask view, which was constructed with the unremapped
            // 0.5.
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);


            // The mask action row is a full panel high. Its Y still subtracts SliderHeight: 626 -
            // 40 - 172 = 414 in the example.
            SliderStartY += PlatformSpec.ItemsMargin + panelHeight;


            SliderRectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (SliderWidth / 2),
                ComponentsStartY - SliderHeight - SliderStartY, SliderWidth, panelHeight);


            var SwitchMaskLstBtns = new List<string>() { Strings.GetString("Invert"), Strings.GetString("Clear"), Strings.GetString("Fill") };
            var SwitchMaskLstBtnsPath = new List<string>()
            {
                "Content/ComponentIcons/Invert.png",
                "Content/ComponentIcons/Clear.png",
                "Content/ComponentIcons/Fill.png"
            };


            SwitchMaskButtons = new UISwitchButtonView(Game, SliderRectf, SwitchMaskLstBtns, SwitchMaskLstBtnsPath)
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
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
                TextColor = SharedClasses.PlatformSpec.UITextColor
            };
            SwitchMaskButtons.Initialize();
            SwitchMaskButtons.DrawOrder = 3;
            Game.Components.Add(SwitchMaskButtons);


            SwitchMaskButtons.ItemSelected += SwitchMaskButtons_ItemSelected;

            // CloseSettingsY is one margin above the topmost visible settings control: the mask
            // action row for a static texture, otherwise the brush size slider.
            if (!IsStaticTexture)
            {
                SwitchMaskButtons.Enabled = false;
                SwitchMaskButtons.Visible = false;


                CloseSettingsY = SliderBrushSize.Rectf.Y - PlatformSpec.ItemsMargin;
            }
            else
                CloseSettingsY = SwitchMaskButtons.Rectf.Y - PlatformSpec.ItemsMargin;


            // From here on, Rectf, ItemsRectf and Center are in pixels, while ComponentsStartY
            // remains in layout units.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + (ItemsRectf.Width / 2), ItemsRectf.Y + (ItemsRectf.Height / 2));

            // Must run after SBatch is set and before the first preview draw, which reads
            // Rt2dBgClip and BgPos.
            LoadBgClip();

            ComponentOpenAnimation();


            // Settings controls stay disabled until mode 3 is selected.
            SwitchMaskButtons.Enabled =
            SliderBrushSize.Enabled =
            SliderHardness.Enabled =
            SliderBrushAlpha.Enabled = false;

            // Called directly to apply the starting mode. LastIndex -1 ensures that
            // SettingCloseAnimation is not triggered, and the call sets PaintMode and
            // LastSelectedIndex.
            SwitchFuncButtons_ItemSelected(null, new ItemSelectedEventArgs()
            {
                Index = selectedIndex,
                LastIndex = -1
            });

            base.LoadContent();
        }



        /// <summary>
        /// Renders the part of BGComp's blurred background below the control block top into
        /// Rt2dBgClip, stretched to the full resolution. The texture is drawn shifted up by rectf,
        /// so only rows below that line land in the target. With ComponentsStartY 626, margin 8 and
        /// Scale 2, rectf = 1236; on a screen 1600 pixels high the target is 364 rows tall.
        /// </summary>
        void LoadBgClip()
        {
            var rectf = ((ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale);
            var rw = PlatformSpec.RealResolution.Width;
            var rh = PlatformSpec.RealResolution.Height - rectf;


            var ScaleXY = new Vector2(PlatformSpec.RealResolution.Width / BGComp.Text2dBlur.Width,
                PlatformSpec.RealResolution.Height / BGComp.Text2dBlur.Height);


            BgPos = new Vector2(0, rectf);

            Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)rw, (int)rh);
            GraphicsDevice.SetRenderTarget(Rt2dBgClip);
            GraphicsDevice.Clear(Color.Transparent);


            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            SBatch.Draw(BGComp.Text2dBlur, -BgPos, null, Color.White, 0f, Vector2.Zero,
                 ScaleXY, SpriteEffects.None, 0);

            SBatch.End();

            // Restores the back buffer so the next draws go to the screen.
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Counts hint repeats. After more than StartFromHereDialogShowMax finishes (the 51st), the
        /// hint fades out. Until then it schedules another 4-second wait and bounces the text in
        /// from one text-height below.
        /// </summary>
        private void StartFromHereAnimation_Finished(object sender, EventArgs e)
        {
            StartFromHereDialogShowIndex++;

            if(StartFromHereDialogShowIndex > StartFromHereDialogShowMax)
            {
                TextView.FadeCloseAnimation();
            }
            else
            {
                StartFromHereAnimation.Init(0, 1, Linear.EaseNone, 4, false, false, 0);
                TextView.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.95f, 1, new Vector2(0, TextView.Rectf.Height), Vector2.Zero, Duralation, Delay, false, false);
            } 
        }



        /// <summary>
        /// Lays out again relative to rectf, placing the bottom row at the top of the new content
        /// area and stacking the settings controls above it (at negative offsets from
        /// ItemsRectf.Y). Only the children named here move; the brightness/contrast sliders, reset
        /// button, hint and mask view keep the positions LoadContent gave them.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            ItemsRectf = new Rectanglef(Padding.Left + rectf.X, Padding.Top + rectf.Y,
                rectf.Width - (Padding.Left + Padding.Right), rectf.Height - (Padding.Top + Padding.Bottom));

            var panelHeight = PlatformSpec.PanelHeight;

            var CancelButtonRect = new Rectanglef(ItemsRectf.X + (-panelHeight / 2) * CornerRadius,
                ItemsRectf.Y, panelHeight, panelHeight);

            CancelButton.ReSize(CancelButtonRect);


            var OkButtonRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight,
                ItemsRectf.Y, panelHeight, panelHeight);
            OkButton.ReSize(OkButtonRect);



            var SwitchFuncButtonsWidth = SwitchFuncButtons.LstTextItems.Count * panelHeight;

            var SwitchFuncButtonsRect = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (SwitchFuncButtonsWidth / 2),
                ItemsRectf.Y, SwitchFuncButtonsWidth, panelHeight);

            SwitchFuncButtons.ReSize(SwitchFuncButtonsRect);



            var SliderWidth = SwitchFuncButtonsWidth;
            var SliderHeight = PlatformSpec.SliderHeight;

            float SliderStartY = PlatformSpec.ItemsMargin;


            var SliderRectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (SliderWidth / 2),
                ItemsRectf.Y - SliderHeight - SliderStartY, SliderWidth, SliderHeight);

            SliderBrushAlpha.ReSize(SliderRectf, false);


            SliderStartY += PlatformSpec.ItemsMargin + SliderHeight;

            SliderRectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (SliderWidth / 2),
                    ItemsRectf.Y - SliderHeight - SliderStartY, SliderWidth, SliderHeight);

            SliderHardness.ReSize(SliderRectf, false);




            SliderStartY += PlatformSpec.ItemsMargin + SliderHeight;

            SliderRectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (SliderWidth / 2),
               ItemsRectf.Y - SliderHeight - SliderStartY, SliderWidth, SliderHeight);

            SliderBrushSize.ReSize(SliderRectf, false);




            SliderStartY += PlatformSpec.ItemsMargin + panelHeight;

            SliderRectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (SliderWidth / 2),
                ItemsRectf.Y - SliderHeight - SliderStartY, SliderWidth, panelHeight);

            SwitchMaskButtons.ReSize(SliderRectf);


            // As in LoadContent, stored rectangles end up in pixels after the children have been
            // laid out in layout units.
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + (ItemsRectf.Width / 2), ItemsRectf.Y + (ItemsRectf.Height / 2));
        }

        #region ==================== Component Animation ===================

        /// <summary>
        /// Once a call with isDispose has started, later calls return at once, so a close animation
        /// cannot be replaced. Enabling the component ensures that Update runs ComponentAnimation.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing) return;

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
        /// While the translation runs, the matrix scales about the top-centre of Rectf and then
        /// adds the animated offset. With Rectf.X 0, width 400 and Y 100, the point (200,100) stays
        /// fixed under any scale. A Scale of 0, including after the scale animation has ended,
        /// falls back to translation only. When the translation ends, the flags saved by
        /// SetMatrixAnimation hide the component and then unload it.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float Scale = 0;
                if (ScaleAnimation.IsAnimation)
                {
                    Scale = ScaleAnimation.Update(gameTime);
                }

                if (Scale != 0)
                {
                    var TranslationValue = TransformAnimation.Update(gameTime);
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
                        Matrix.CreateScale(new Vector3(Scale, Scale, 1)) *
                        Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0))
                        * Matrix.CreateTranslation(new Vector3(TranslationValue.X, TranslationValue.Y, 0));
                }
                else
                {
                    // The Vector2 value becomes a Vector3 with z 1.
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
                    // Unload runs from inside Update; the IsDisposing check further on in Update
                    // then stops the rest of that frame's input handling.
                    Unload();
                }
            }
        }

        /// <summary>
        /// Each control scales 0→1 while sliding up from the screen bottom (offset = screen height
        /// - its Y) to its place. In demo mode the Ok button is not animated in.
        /// </summary>
        void ComponentOpenAnimation()
        {
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                     0,
                     1,
                     new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                     Vector2.Zero,
                     Duralation,
                     Delay,
                     false);
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                    0,
                    1,
                    new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                    Vector2.Zero,
                    Duralation,
                    Delay,
                    false);


            SliderBrightness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                    0,
                    1,
                    new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrightness.Rectf.Y),
                    Vector2.Zero,
                    Duralation,
                    Delay,
                    false);


            SliderContrast.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                    0,
                    1,
                    new Vector2(0, PlatformSpec.RealResolution.Height - SliderContrast.Rectf.Y),
                    Vector2.Zero,
                    Duralation,
                    Delay,
                    false);

            BtnReset.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                    0,
                    1,
                    new Vector2(0, PlatformSpec.RealResolution.Height - BtnReset.Rectf.Y),
                    Vector2.Zero,
                    Duralation,
                    Delay,
                    false);
        }

        /// <summary>
        /// Each shown control shrinks to 0.8 and slides to the screen bottom over 0.4 s with hide
        /// and dispose set, so each one unloads itself when its animation ends. Controls that are
        /// not enabled are unloaded at once instead.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            var closeDuralation = 0.4f;

            if (TextView.Enabled)
                TextView.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                       1f,
                       0.8f,
                       Vector2.Zero,
                       new Vector2(0, PlatformSpec.RealResolution.Height - TextView.Rectf.Y),
                       closeDuralation,
                       Delay,
                       true,
                       true);
            else
                TextView.Unload();



            if (SwitchFuncButtons.Enabled)
                SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                       1f,
                       0.8f,
                       Vector2.Zero,
                       new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y),
                       closeDuralation,
                       Delay,
                       true,
                       true);
            else
                SwitchFuncButtons.Unload();


            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                        1f,
                        0.8f,
                        Vector2.Zero,
                        new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                        closeDuralation,
                        Delay,
                        true,
                        true);
            }
            else
            {
                OkButton.Unload();
            }


            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                    1f,
                    0.8f,
                    Vector2.Zero,
                    new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                    closeDuralation,
                    Delay,
                    true,
                    true);


            BtnReset.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                    1f,
                    0.8f,
                    Vector2.Zero,
                    new Vector2(0, PlatformSpec.RealResolution.Height - BtnReset.Rectf.Y),
                    closeDuralation,
                    Delay,
                    true,
                    true);


            SliderBrightness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                    1f,
                    0.8f,
                    Vector2.Zero,
                    new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                    closeDuralation,
                    Delay,
                    true,
                    true);


            SliderContrast.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                   1f,
                   0.8f,
                   Vector2.Zero,
                   new Vector2(0, PlatformSpec.RealResolution.Height - SliderContrast.Rectf.Y),
                   closeDuralation,
                   Delay,
                   true,
                   true);


            ImageMaskView.FadeCloseAnimation();


            // Open settings controls get a disposing close animation. Otherwise they are hidden
            // and can be unloaded immediately.
            if (SwitchFuncButtons.SelectedIndex == 3)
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


            // Last step: this component's own close animation, whose end calls Unload.
            SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                    1f,
                    0.8f,
                    Vector2.Zero,
                    new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y),
                    closeDuralation,
                    Delay,
                    true,
                    true);
        }


        /// <summary>
        /// The mask action row animates in only for a static texture, matching its visibility set
        /// in LoadContent.
        /// </summary>
        void SettingOpenAnimation()
        {
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                0,
                1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y),
                Vector2.Zero,
                Duralation,
                Delay,
                false);


            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                    0,
                    1,
                    new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y),
                    Vector2.Zero,
                    Duralation,
                    Delay,
                    false);


            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                    0,
                    1,
                    new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y),
                    Vector2.Zero,
                    Duralation,
                    Delay,
                    false);

            if (IsStaticTexture)
            {
                SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                       0,
                       1,
                       new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y),
                       Vector2.Zero,
                       Duralation,
                       Delay,
                       false);
            }
        }

        /// <summary>
        /// Mode changes pass isDispose false, so the controls are only hidden. For a non-static
        /// texture the mask action row was never shown, so on dispose it is simply unloaded.
        /// </summary>
        void SettingCloseAnimation(bool isDispose = false)
        {
            var closeDuralation = 0.4f;

            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                    1f,
                    0.6f,
                    Vector2.Zero,
                    new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y),
                    closeDuralation,
                    Delay,
                    true,
                    isDispose);


            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                    1f,
                    0.6f,
                    Vector2.Zero,
                    new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y),
                    closeDuralation,
                    Delay,
                    true,
                    isDispose);


            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                    1f,
                    0.6f,
                    Vector2.Zero,
                    new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y),
                    closeDuralation,
                    Delay,
                    true,
                    isDispose);

            if (IsStaticTexture)
            {
                SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                       1f,
                       0.6f,
                       Vector2.Zero,
                       new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y),
                       closeDuralation,
                       Delay,
                       true,
                       isDispose);
            }
            else
            {
                // Only this branch handles the never-shown row; hiding it again is not needed.
                if (isDispose)
                    SwitchMaskButtons.Unload();
            }
        }
        #endregion






        /// <summary>
        /// Order matters. Animations advance first so that a finished close can unload the
        /// component. Slider polling runs before the touch check because that check returns early
        /// when no new touch frame exists.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (IsComponentAnimation)
                ComponentAnimation(gameTime);

            if (StartFromHereAnimation.IsAnimation)
                StartFromHereAnimation.Update(gameTime);



            if (IsDisposing) return;

            // A slider counts as active while held or while its value animation still runs.
            bool IsTouchCaptured = SliderBrightness.IsTouchCaptured || SliderBrightness.TAnimation.IsAnimation;
            bool IsTouchCaptured2 = SliderContrast.IsTouchCaptured || SliderContrast.TAnimation.IsAnimation;

            bool BrCheck = !(BrightnessValue == SliderBrightness.Value);
            bool CtCheck = !(ContrastValue == SliderContrast.Value);


            // `|` binds tighter than `&&`, so this reads: (preview active or either slider active)
            // and (either value changed). When a drag is released, the values may still animate
            // for a few frames and take the first branch; once they stop changing, the else branch
            // bakes the result.
            if (IsApplyEffectInDraw | IsTouchCaptured | IsTouchCaptured2 && (BrCheck | CtCheck))
            {
                SliderBrightnessContrastChanged();
            }
            else if (IsApplyEffectInDraw && !SliderBrightness.IsTouchCaptured && !SliderContrast.IsTouchCaptured)
            {
                SliderBrightnessContrast_TouchCaptureFinished(null, null);
            }


            // The brush sliders are polled only while active, so value changes made outside a drag
            // or animation are not copied.
            IsTouchCaptured = SliderBrushSize.IsTouchCaptured || SliderBrushSize.TAnimation.IsAnimation;
            if (IsTouchCaptured)
            {
                if (BrushSizeValue != SliderBrushSize.Value)
                {
                    SliderBrushSizeChanged();
                }
            }


            IsTouchCaptured = SliderBrushAlpha.IsTouchCaptured || SliderBrushAlpha.TAnimation.IsAnimation;
            if (IsTouchCaptured)
            {
                if (BrushAlphaValue != SliderBrushAlpha.Value)
                {
                    SliderBrushAlphaChanged();
                }
            }



            IsTouchCaptured = SliderHardness.IsTouchCaptured || SliderHardness.TAnimation.IsAnimation;
            if (IsTouchCaptured)
            {
                if (HardnessValue != SliderHardness.Value)
                {
                    SliderHardnessChanged();
                }
            }




            // LoaddedEffects.TCollectionIndex changes when a new touch frame is published; the
            // same frame is handled only once.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            else
                return;

            TCollection = LoaddedEffects.TCollection;

            // Ignored while a brush slider shows the size preview or while touches are blocked.
            // Only the first touch point is checked.
            if (!ImageMaskView.IsShowBrushSize && !IsDontTouch)
                if (TCollection.Count > 0)
                    if (ImageMaskView.PaintMode == PaintModes.Settings)
                        if (TCollection[0].Position.Y < CloseSettingsY)
                        {
                            SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
                        }
        }



        /// <summary>
        /// For a live (non-static) texture, the result preview is turned on, the result is
        /// refreshed, and the mask is cleared to black. For a static texture, only the value
        /// overlay is prepared. Either way, the mask view's current pan and zoom are captured for
        /// DrawEffect and the mask view is hidden so the preview replaces it.
        /// </summary>
        private void SliderBrightnessContrast_TouchCaptureStarted(Object sender, EventArgs e)
        {
            if (!ImageMaskView.IsStaticTexture)
            {
                ImageMaskView.IsShowPreview = true;
                ImageMaskView.UpdateResult();
                ImageMaskView.ClearMask(Color.Black);
            }
            else
            {
                PrepareDrawValues();
                IsDrawValues = true;
            }

            CalcSourceRect();

            IsApplyEffectInDraw = true;

            ImageMaskView.Enabled = false;
            ImageMaskView.Visible = false;

            SliderTouchCaptureStart = true;
        }

        /// <summary>
        /// Called from Update with null arguments, not as a slider event. The first time after a
        /// drag, it unblocks image touches and slides in the mode switch, and it stops the hint if
        /// that is still running.
        /// </summary>
        private void SliderBrightnessContrast_TouchCaptureFinished(Object sender, EventArgs e)
        {

            if (!SwitchFuncButtons.Visible && !SwitchFuncButtons.Enabled)
            {
                if (SliderTouchCaptureStart)
                {
                    ImageMaskView.IsDontTouch = false;

                    SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                        new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero, Duralation, Delay, false);
                }
            }


            if (StartFromHereAnimation.IsAnimation)
            {
                if (SliderTouchCaptureStart)
                {
                    StartFromHereAnimation.Stop();
                    TextView.FadeCloseAnimation();
                }
            }

            SliderTouchCaptureStart = false;

            ImageMaskView.ShowBeforeAfterButton();

            // In live mode, finishing an adjustment switches back to paint mode and turns the
            // result preview off.
            if (!ImageMaskView.IsStaticTexture)
            {
                SwitchFuncButtons.SetSelectedIndex(1);
                ImageMaskView.IsShowPreview = false;
            }



            IsDrawValues = false;
            IsApplyEffectInDraw = false;

            ImageMaskView.Enabled = true;
            ImageMaskView.Visible = true;

            // Bakes the current brightness/contrast into Text2DEff, the texture the mask view
            // received by ref in LoadContent.
            ApplyEffect(ref ImageMaskView.Text2DResultBackup);


            if (ImageMaskView.IsStaticTexture)
                ImageMaskView.IsUpdateLayout = true;
        }

        void Slider_TouchCaptureFinished(object sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = false;
        }


        void Slider_TouchCaptureStarted(object sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = true;
        }


        void SliderBrushSizeChanged()
        {
            BrushSizeValue = SliderBrushSize.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        /// <summary>
        /// Also reached from reset-button animations, so the preview is switched on here as well as
        /// in the start handler.
        /// </summary>
        void SliderBrightnessContrastChanged()
        {

            IsApplyEffectInDraw = true;

            BrightnessValue = SliderBrightness.Value;
            ContrastValue = SliderContrast.Value;

            PrepareDrawValues();
        }

        /// <summary>
        /// The format " 0" gives a leading space and a rounded whole number; brightness 0.25
        /// becomes " 25". TextScale fits both lines into twice OnScreenTextHeight: a measured
        /// height of 60 with a text height of 24 gives 0.8. TextSizeOrigin is half the unscaled
        /// size because the origin is applied before scaling.
        /// </summary>
        void PrepareDrawValues()
        {
            DrawValues = StringLczBrightness + (BrightnessValue * 100).ToString(" 0") + "\n" +
                                    StringLczContrast + (ContrastValue * 100).ToString(" 0");

            var r = 2f;

            FullTextSize = Font.MeasureString(DrawValues);
            TextScale = (PlatformSpec.OnScreenTextHeight * r) / FullTextSize.Y;

            textSize = FullTextSize * TextScale;
            TextSizeOrigin = FullTextSize / 2;
        }



        void SliderBrushAlphaChanged()
        {
            // Cast truncates: 37.8 becomes 37.
            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            ImageMaskView.SetBrushAlpha(BrushAlphaValue);
        }


        void SliderHardnessChanged()
        {
            HardnessValue = SliderHardness.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }


        /// <summary>
        /// 0 inverts the mask, 1 clears it to black, 2 fills it with white. After a clear or fill,
        /// LastSelectedIndex follows the action (1 or 2) unless the last mode was Move (0).
        /// </summary>
        void SwitchMaskButtons_ItemSelected(Object sender, SharedClasses.ItemSelectedEventArgs e)
        {
            switch (e.Index)
            {
                case 0:
                    ImageMaskView.InvertMask();
                    break;
                case 1:
                    ImageMaskView.ClearMask(Color.Black);
                    if (LastSelectedIndex != 0)
                        LastSelectedIndex = 1;
                    break;
                case 2:
                    ImageMaskView.ClearMask(Color.White);
                    if (LastSelectedIndex != 0)
                        LastSelectedIndex = 2;
                    break;
            }
        }

        void SwitchFuncButtons_ItemSelected(Object sender, SharedClasses.ItemSelectedEventArgs e)
        {
            // Leaving Settings hides its controls without disposing them so they can open again.
            if (e.Index != 3 && e.LastIndex == 3)
            {
                SettingCloseAnimation();
            }

            switch (e.Index)
            {
                case 0:
                    ImageMaskView.PaintMode = PaintModes.Move;
                    LastSelectedIndex = 0;
                    break;
                case 1:
                    ImageMaskView.PaintMode = PaintModes.Paint;
                    LastSelectedIndex = 1;
                    break;
                case 2:
                    ImageMaskView.PaintMode = PaintModes.Eraser;
                    LastSelectedIndex = 2;
                    break;
                // Settings does not update LastSelectedIndex, so Update can return to the mode
                // used before it.
                case 3:
                    ImageMaskView.PaintMode = PaintModes.Settings;
                    SettingOpenAnimation();
                    break;
            }
        }

        /// <summary>
        /// Animates both sliders to 0; Update sees the changing values and refreshes the preview
        /// and the fields.
        /// </summary>
        void BtnReset_Clicked(Object sender, EventArgs e)
        {
            SliderBrightness.SelectValue(0, true);
            SliderContrast.SelectValue(0, true);
        }

        /// <summary>
        /// Resets the editor for reuse: result cleared to white, brightness and contrast animated
        /// to 0, mode switch hidden, and the hint restarted from a count of 0. In demo mode the
        /// brush size slider's minimum is divided by BrushSizeMinRatio / BrushSizeMinRatioForDemo =
        /// 2, so 0.4 becomes 0.2, and that slider is hidden.
        /// </summary>
        public void Clean()
        {

            if (IsDemo)
            {
                IsDemoFinished = true;

                var min = SliderBrushSize.Min / (BrushSizeMinRatio / BrushSizeMinRatioForDemo);

                SliderBrushSize.ReInit(min, 1, BrushSizeValue);
                SliderBrushSize.Enabled = false;
                SliderBrushSize.Visible = false;
            }
           


            ImageMaskView.ClearResult(Color.White);

            SliderBrightness.SelectValue(0, true);
            SliderContrast.SelectValue(0, true);


            SwitchFuncButtons.Enabled = false;
            SwitchFuncButtons.Visible = false;

            TextView.Visible = true;
            TextView.Enabled = true;

            StartFromHereDialogShowIndex = 0;
            StartFromHereAnimation.Init(0, 1, Elastic.EaseInOut, 2, false, false, 0);
        }

        /// <summary>
        /// In live mode the result is cleared to black before closing. The handler unsubscribes
        /// itself so a second click cannot start another close.
        /// </summary>
        void CancelButton_Clicked(Object sender, EventArgs e)
        {
            if (!IsStaticTexture)
                ImageMaskView.ClearResult(Color.Black);

            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();

            if (SwitchFuncButtons.SelectedIndex == 4)
                SettingCloseAnimation();
        }

        /// <summary>
        /// The result is saved before the close animation begins. The handler unsubscribes so the
        /// save runs once.
        /// </summary>
        void OkButton_Clicked(Object sender, EventArgs e)
        {
            ImageMaskView.SaveResult();

            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();

            if (SwitchFuncButtons.SelectedIndex == 4)
                SettingCloseAnimation();
        }



        /// <summary>
        /// The preview and overlay draw before base.Draw; children with a higher DrawOrder draw
        /// after this component.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {


            if (IsApplyEffectInDraw)
                DrawEffect();

            if (IsDrawValues)
            {
                DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), new Vector2(PlatformSpec.RealResolution.Width, textSize.Y));
                DrawText(DrawValues, new Vector2(Center.X, ItemsRectf.Y + (5 * PlatformSpec.Scale)), PlatformSpec.OnScreenTextHeight * 2, TextScale, TextSizeOrigin);
            }


            base.Draw(gameTime);
        }



        /// <summary>
        /// Stretches the 1x1 texture by Size as its scale, adding 10*Scale of height below the
        /// text.
        /// </summary>
        void DrawRect(Vector2 pos, Vector2 size)
        {
            var w = size.X;
            var h = size.Y;

            var Size = new Vector2(w, h + 10 * PlatformSpec.Scale);
            var Pos = pos;

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            SBatch.Draw(Text2dPoint, Pos, null, PlatformSpec.OnScreenTextBgColor, 0f, Vector2.Zero,
                Size, SpriteEffects.None, 0);

            SBatch.End();
        }

        /// <summary>
        /// Origin X is half the text width and Y is 0, so the text is horizontally centred on pos.X
        /// with its top at pos.Y.
        /// </summary>
        void DrawText(string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
        {

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            SBatch.DrawString(Font, value, pos, PlatformSpec.OnScreenTextColor, 0f,
                new Vector2(textOrigin.X, 0), textScale, SpriteEffects.None, 1);


            SBatch.End();

        }

        /// <summary>
        /// Clears Text2DEff to white and draws text2d into it through the shader, using the
        /// all-white 1x1 texture as a full mask. In Immediate mode the pass applied after Begin
        /// stays active for the Draw call. The back buffer is restored afterwards.
        /// </summary>
        void ApplyEffect(ref Texture2D text2d)
        {
            GraphicsDevice.SetRenderTarget(Text2DEff);
            GraphicsDevice.Clear(Color.White);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            EffBrightnessContrast.Parameters["Brightness"].SetValue(BrightnessValue);
            EffBrightnessContrast.Parameters["Contrast"].SetValue(ContrastValue);
            EffBrightnessContrast.Parameters["inputTextureMask"].SetValue(Text2dPoint);
            EffBrightnessContrast.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(text2d, Vector2.Zero, Color.White);

            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
        }

        Vector2 SpritePos;
        Rectangle SourceRect;

        /// <summary>
        /// Finds the visible part of the result texture in texture pixels. A negative SpritePos
        /// (image panned past the left or top edge) becomes a start offset of -SpritePos/scale;
        /// width and height are Rectf divided by scale, capped at the texture size. For X -151 at
        /// scale 2: 75.5 rounds to 76, and the leftover 0.5 is added to the draw position. For
        /// width 960 at scale 2 on a 400-wide texture: 480 is capped to 400.
        /// </summary>
        void CalcSourceRect()
        {
            Texture2D text2d = ImageMaskView.Text2DResultBackup;

            var posX = (ImageMaskView.SpritePos.X > 0) ? 0 : -(ImageMaskView.SpritePos.X / ImageMaskView.SpriteScale);
            var posY = (ImageMaskView.SpritePos.Y > 0) ? 0 : -(ImageMaskView.SpritePos.Y / ImageMaskView.SpriteScale);
            var width = Rectf.Width / ImageMaskView.SpriteScale;
            var height = Rectf.Height / ImageMaskView.SpriteScale;

            if (width > text2d.Width)
            {
                width = text2d.Width;
            }

            if (height > text2d.Height)
            {
                height = text2d.Height;
            }

            var px = (int)Math.Round(posX);
            var py = (int)Math.Round(posY);

            var dx = px - posX;
            var dy = py - posY;

            SourceRect = new Rectangle(px, py,
                (int)Math.Round(width),
                (int)Math.Round(height));

            SpritePos = new Vector2((ImageMaskView.SpritePos.X < 0) ? 0 : ImageMaskView.SpritePos.X,
                (ImageMaskView.SpritePos.Y < 0) ? 0 : ImageMaskView.SpritePos.Y);
            SpritePos += new Vector2(dx, dy);
        }


        /// <summary>
        /// Draws three layers: the untouched backup, then the same region through the shader masked
        /// by PaintView.RT2dPaintBackup, then Rt2dBgClip over the lower area.
        /// </summary>
        void DrawEffect()
        {
            Texture2D text2d = ImageMaskView.Text2DResultBackup;

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(text2d, SpritePos + Rectf.Location, SourceRect, Color.White,
                0f, Vector2.Zero, ImageMaskView.SpriteScale, SpriteEffects.None, 0);
            SBatch.End();



            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            EffBrightnessContrast.Parameters["Brightness"].SetValue(BrightnessValue);
            EffBrightnessContrast.Parameters["Contrast"].SetValue(ContrastValue);
            EffBrightnessContrast.Parameters["inputTextureMask"].SetValue(ImageMaskView.PaintView.RT2dPaintBackup);
            EffBrightnessContrast.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(text2d, SpritePos + Rectf.Location, SourceRect, Color.White,
                0f, Vector2.Zero, ImageMaskView.SpriteScale, SpriteEffects.None, 0);
            SBatch.End();


            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Rt2dBgClip, BgPos, null, Color.White, 0f, Vector2.Zero,
                Vector2.One, SpriteEffects.None, 0);
            SBatch.End();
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
        /// Removing itself from Game.Components stops further Update and Draw calls. Children are
        /// not touched here; they rely on the dispose flags set in ComponentCloseAnimation.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;


            Game.Components.Remove(this);

            TransformAnimation?.Unload();
            ScaleAnimation?.Unload();



            StartFromHereAnimation.Unload();

            Text2dPoint.Dispose();
            Text2dPoint = null;

            if (Rt2dBgClip != null)
            {
                Rt2dBgClip.Dispose();
                Rt2dBgClip = null;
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
    }
}
