/*
 * Builds and runs a hue-recolour editor as one game component that owns its child controls.
 * LoadContent renders the source texture through the Hue shader into a render target, gives both
 * to a UIImageMaskView for mask painting, then lays out buttons, a mode switch, a hue slider,
 * three brush sliders and a mask-action row as separate game components and wires their events.
 * Update polls the sliders each frame and pushes changes into the shader or the mask view. Ok or
 * Cancel start ComponentCloseAnimation, which animates the children out; when this component's own
 * dispose animation ends, ComponentAnimation calls Unload.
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
    // A DrawableGameComponent implements IUpdateable and IDrawable
    public class ReColorComp : DrawableGameComponent
    {
        /// <summary>
        /// Fetched from Game.Services in LoadContent rather than created here; every Begin/End pair
        /// in this class uses it.
        /// </summary>
        SpriteBatch SBatch;
        /// <summary>
        /// Four-item mode switch; its index 0..3 maps to PaintModes Move, Paint, Eraser and
        /// Settings in SwitchFuncButtons_ItemSelected, and its width sets the width of every
        /// slider.
        /// </summary>
        UISwitchView SwitchFuncButtons;
        /// <summary>
        /// Range 0..1; its value is copied into HardnessValue and passed to
        /// ImageMaskView.UpdateBrush together with BrushSizeValue.
        /// </summary>
        UISliderView SliderHardness;
        /// <summary>
        /// Range runs from minBrushSizeValueRatio (computed in LoadContent) to 1, so the thumb can
        /// never ask for a brush smaller than the minimum ratio allows.
        /// </summary>
        UISliderView SliderBrushSize;
        /// <summary>
        /// Range 1..100; its value is truncated to an int before being sent to the mask view.
        /// </summary>
        UISliderView SliderBrushAlpha;
        /// <summary>
        /// Range 0..360; while it is dragged or animating, its value is copied into HueValue and
        /// written to the Hue shader's "hue" parameter.
        /// </summary>
        UISliderView SliderHue;
        /// <summary>
        /// Invert, Clear and Fill actions on the mask; enabled and animated in only in the
        /// IsStaticTexture case.
        /// </summary>
        UISwitchButtonView SwitchMaskButtons;
        /// <summary>
        /// Created disabled and hidden; its Clicked handler unsubscribes itself, so only the first
        /// click runs ComponentCloseAnimation.
        /// </summary>
        public UIButtonView CancelButton { get; private set; }
        /// <summary>
        /// Skipped by the opening animation in demo mode and unloaded directly on close in that
        /// case; its Clicked handler also unsubscribes itself on first use.
        /// </summary>
        public UIButtonView OkButton { get; private set; }
        /// <summary>
        /// Painting surface; it receives the source texture and the hue-processed render target,
        /// and its Text2DResultBackup is what ApplyEffect re-renders after a hue change.
        /// </summary>
        UIImageMaskView ImageMaskView;

        /// <summary>
        /// Hint shown just above the hue slider; its pulsing is timed by StartFromHereAnimation and
        /// it fades out after the first hue release or after the restart limit.
        /// </summary>
        UITextModBigIcon TextView;

        /// <summary>
        /// Same size as the source texture; ApplyEffect writes the hue-shifted image into it, so
        /// any texture passed to ApplyEffect is drawn at 0,0 into this size.
        /// </summary>
        RenderTarget2D Text2DEff;
        Texture2D Text2DSource;
        /// <summary>
        /// A 1x1 texture whose single texel has all bits set; DrawRoundedRect stretches and tints
        /// it to paint a solid band.
        /// </summary>
        Texture2D Text2dPoint;

        SpriteFont Font;
        /// <summary>
        /// Used only as a timer: its value is never read, but each Finished event either restarts
        /// it or ends the hint.
        /// </summary>
        FloatAnimation StartFromHereAnimation;
        /// <summary>
        /// Duration in seconds for the opening and settings-open animations; the close animations
        /// use 0.4 s instead.
        /// </summary>
        float Duralation = 1f;
        /// <summary>
        /// Never assigned in this class, so every animation here starts with a 0 delay.
        /// </summary>
        float Delay;

        /// <summary>
        /// Passed to PaintView.GetBrushSize instead of BrushSizeMinRatio when IsDemo is true; Clean
        /// uses the ratio of the two (100 / 80 = 1.25) to lower the slider minimum.
        /// </summary>
        float BrushSizeMinRatioForDemo = 80f;
        float BrushSizeMinRatio = 100f;

        /// <summary>
        /// Localized "HueSlider" label that PrepareDrawValues puts in front of the number.
        /// </summary>
        string StringLczHue;
        string DrawValues;
        /// <summary>
        /// FullTextSize is the unscaled measurement, TextSize the scaled one; TextSizeOrigin is
        /// half of the unscaled size because SpriteBatch applies the origin before scaling.
        /// </summary>
        Vector2 FullTextSize;
        float TextScale;
        Vector2 TextSize;
        Vector2 TextSizeOrigin;

        /// <summary>
        /// Touches with a Y above this line close the settings panel while in Settings mode; it is
        /// the top of the topmost settings control minus one margin, taken before the layout is
        /// scaled.
        /// </summary>
        float CloseSettingsY;

        /// <summary>
        /// Starts as a 0..1 fraction and is remapped in LoadContent into the slider's [min, 1]
        /// range; after that it always holds the slider's value.
        /// </summary>
        float BrushSizeValue = 0.3f;
        /// <summary>
        /// Int copy of the opacity slider; Update compares it with the float slider value.
        /// </summary>
        int BrushAlphaValue = 5;

        /// <summary>
        /// Also offsets the Cancel button left by half the panel height times this value.
        /// </summary>
        public float CornerRadius = PlatformSpec.ItemsCornerRadius;

        /// <summary>
        /// Last drawing mode (0 Move, 1 Paint, 2 Eraser) chosen on the switch; Settings (3) never
        /// overwrites it, so leaving Settings by tapping above CloseSettingsY restores it. Clear
        /// and Fill can change it to 1 or 2.
        /// </summary>
        int LastSelectedIndex;

        /// <summary>
        /// True while the hue readout band must be drawn; set only on the IsStaticTexture path of
        /// SliderHue_TouchCaptureStarted.
        /// </summary>
        bool IsDrawValues;

        /// <summary>
        /// Set when a hue drag starts on a non-static texture; Update uses it to notice that the
        /// drag is over and call SliderHue_TouchCaptureFinished once, which clears it again.
        /// </summary>
        bool IsApplyEffectInDraw;

        /// <summary>
        /// Mirrors the hue slider (0..360); ApplyEffect reads it directly when re-rendering the
        /// effect.
        /// </summary>
        float HueValue;
        float HardnessValue;

        /// <summary>
        /// Once set by a dispose animation, further SetMatrixAnimation calls return early and
        /// Update stops after advancing the animations.
        /// </summary>
        public bool IsDisposing { get; private set; }

        /// <summary>
        /// Selects between the two behaviours handled throughout the class: with it set, hue
        /// changes show a numeric readout and the mask buttons are offered; without it, hue changes
        /// preview on the mask view and painting resumes in Paint mode.
        /// </summary>
        bool IsStaticTexture;

        /// <summary>
        /// When true, Update skips the tap-outside check that closes the settings panel.
        /// </summary>
        public bool IsDontTouch
        {
            get { return _IsDontTouch; }
            set { _IsDontTouch = value; }
        }

        /// <summary>
        /// Centre of the scaled ItemsRectf; Draw uses its X to centre the hue readout.
        /// </summary>
        Vector2 Center;
        TouchCollection TCollection;

        /// <summary>
        /// Holds unscaled values until the end of LoadContent or ReSize, then scaled ones; GetRectf
        /// converts back.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        /// <summary>
        /// Rectf shrunk by Padding; all child rectangles are laid out inside it before it is
        /// scaled.
        /// </summary>
        public Rectanglef ItemsRectf { get; private set; }

        public bool IsDemoFinished = false;

        /// <summary>
        /// Must be set before LoadContent: it picks the minimum brush ratio, hides the hint and
        /// skips the Ok button's entry animation.
        /// </summary>
        public bool IsDemo = false;

        bool _IsDontTouch;

        /// <summary>
        /// Must be set before LoadContent or ReSize, which both subtract it from the given
        /// rectangle.
        /// </summary>
        public Margin Padding;


        /// <summary>
        /// Read once in LoadContent and forwarded to the mask view; changing it later has no effect
        /// here.
        /// </summary>
        public bool IsDisposeSourceAfterUnload = false;

        /// <summary>
        /// Number of hint restarts before the hint fades; StartFromHereDialogShowIndex counts
        /// finished runs and Clean resets it to 0.
        /// </summary>
        int StartFromHereDialogShowMax = 50;
        int StartFromHereDialogShowIndex;

        /// <summary>
        /// Only stores the rectangle and the texture reference; every child, the render target and
        /// the layout are built later in LoadContent.
        /// </summary>
        public ReColorComp(Game game, Rectanglef rect, ref Texture2D text2DSource)
            : base(game)
        {
            this.Rectf = rect;
            this.Text2DSource = text2DSource;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Divides each field of the scaled Rectf by PlatformSpec.Scale; with Scale 2 and Rectf
        /// 0,0,800,600 the result is 0,0,400,300. Before LoadContent runs Rectf is still unscaled,
        /// so the result would be divided once too often.
        /// </summary>
        public Rectanglef GetRectf() { return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale); }

        ///<summary>LoadContent will be called once per game and is the place to load
        ///all of your content.</summary>
        protected override void LoadContent()
        {
            // A SpriteBatch must already be registered in Game.Services; if none is, the cast
            // gives null and the first Begin call fails.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Font = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);

            StringLczHue = Strings.GetString("HueSlider");
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // SetData with one int fills the single texel; its colour comes from the tint passed
            // to SBatch.Draw.
            Text2dPoint.SetData(new int[] { -1 });

            // For Rectf 0,0,480,800 and a padding of 10 on every side this gives 10,10,460,780.
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            float panelHeight = PlatformSpec.PanelHeight;
            float sliderHeight = PlatformSpec.SliderHeight;
            // Kontroller Widget'ı durumda iken fotoğrafi küçültür. Bu alanı bu offset kadar bırak.
            float compStartY = ItemsRectf.Y + ItemsRectf.Height - (panelHeight + sliderHeight + PlatformSpec.ItemsMargin * 2);

            // The render target has to exist before ApplyEffect renders into it; with HueValue
            // still 0 the first pass renders the source at hue 0.
            Text2DEff = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height);
            ApplyEffect(ref Text2DSource);

            // Fills ItemsRectf from its top down to one margin above compStartY; with the numbers
            // above the height is 670 - 10 - 10 = 650.
            Rectanglef maskViewRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, ItemsRectf.Width, compStartY - ItemsRectf.Y - PlatformSpec.ItemsMargin);

            // Largest brush ratio; the same value goes to the mask view and to GetBrushSize so
            // both agree on the maximum brush.
            float maxBrushSizeRatio = 8;
            // Text2DEff is passed by ref for two parameters, so both refer to the same render
            // target.
            ImageMaskView = new UIImageMaskView(Game, maskViewRectf, ref Text2DSource, ref Text2DEff, ref Text2DEff,
                IsStaticTexture ? Color.White : Color.Black, HardnessValue, BrushSizeValue)
            {
                IsShowBrushSizeAfterLoaded = false,
                PreviewShader = LoaddedEffects.Hue,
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
                IsShowPreviewOnTouch = false,
                PaintViewMaxSize = PlatformSpec.PaintViewMaxSize,
                MaxBrushSizeRatio = maxBrushSizeRatio,
                BrushAlpha = BrushAlphaValue
            };

            Game.Components.Add(ImageMaskView);
            // The mask view is initialized here, before PaintView.GetBrushSize is called below.
            ImageMaskView.Initialize(); // Need for SetBrush Size

            // Stays untouchable until SliderHue_TouchCaptureFinished first reveals the function
            // buttons.
            ImageMaskView.IsDontTouch = true;

            float maxBrushSize = ImageMaskView.PaintView.GetBrushSize(maxBrushSizeRatio);

            // *Dikkat* Orijinal boyutunu ayarla ve diğerini buna göre hesapla!!! *Attention* Set Original size and calculate the other accordingly!!!
            float brushSizeMinRatio = IsDemo ? BrushSizeMinRatioForDemo : BrushSizeMinRatio;
            float minBrushSize = ImageMaskView.PaintView.GetBrushSize(brushSizeMinRatio);
            // Minimum brush expressed as a fraction of the maximum brush; it becomes the
            // brush-size slider's minimum.
            float minBrushSizeValueRatio = minBrushSize / maxBrushSize;
            // Maps the 0..1 start value into [min, 1]: with a minimum brush of 5 and a maximum of
            // 50 the ratio is 0.1, and 0.3 becomes 0.1 + 0.9 × 0.3 = 0.37.
            BrushSizeValue = minBrushSizeValueRatio + (1 - minBrushSizeValueRatio) * BrushSizeValue;

            // With panelHeight 60 and CornerRadius 0.5 the button starts 15 units left of
            // ItemsRectf.X, so part of it lies outside the item area.
            Rectanglef cancelBtnRectf = new Rectanglef(ItemsRectf.X + (-panelHeight / 2) * CornerRadius, compStartY, panelHeight, panelHeight);
            CancelButton = new UIButtonView(Game, cancelBtnRectf, SwitchModes.Icon, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.CenterCornerRadius, "")
            {
                IsBackButton = true,
                CornerRadius = CornerRadius,
                BorderThickness = 1f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.15f,
                IconCenterIsCornerRadius = true,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            // Initialized before being added and then switched off; ComponentOpenAnimation starts
            // its entry animation.
            CancelButton.Initialize();
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;

            // Right-aligned in the same row as the Cancel button and the function switch.
            Rectanglef okButtonRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight, compStartY, panelHeight, panelHeight);
            OkButton = new UIButtonView(Game, okButtonRectf, SwitchModes.Icon, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.CenterCornerRadius, "")
            {
                CornerRadius = CornerRadius,
                BorderThickness = 1f * PlatformSpec.Scale,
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
            Game.Components.Add(OkButton);
            OkButton.Clicked += OkButton_Clicked;

            // --------------------------------------------------------------
            List<string> buttonLst = new List<string>();
            // Labels and icons are parallel lists: item i uses label i and icon i, and the order
            // must match the cases in SwitchFuncButtons_ItemSelected.
            buttonLst.Add(Strings.GetString("Move"));
            buttonLst.Add(Strings.GetString("Apply"));
            buttonLst.Add(Strings.GetString("Wipe"));
            buttonLst.Add(Strings.GetString("Settings"));
            List<string> buttonIcons = new List<string>();
            buttonIcons.Add("Content/ComponentIcons/MultiTouch.png");
            buttonIcons.Add("Content/ComponentIcons/Apply.png");
            buttonIcons.Add("Content/ComponentIcons/Wipe.png");
            buttonIcons.Add("Content/ComponentIcons/CompSettings.png");
            // Four items at panelHeight 60 give 240; the sliders and the mask row reuse this
            // width.
            float funcButtonsWidth = buttonLst.Count * panelHeight;
            Rectanglef funcButtonsRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - funcButtonsWidth / 2, compStartY, funcButtonsWidth, panelHeight);
            // Eraser (2) for a static texture, Paint (1) otherwise; the same index is fed to the
            // ItemSelected handler at the end of LoadContent.
            int defautlIndex = IsStaticTexture ? 2 : 1;
            SwitchFuncButtons = new UISwitchView(Game, funcButtonsRectf, buttonLst, buttonIcons, defautlIndex)
            {
                BorderThickness = 1f * PlatformSpec.Scale,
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
            SwitchFuncButtons.Initialize();
            Game.Components.Add(SwitchFuncButtons);
            // The switch is hidden until the first hue release, so drawing modes become reachable
            // only after a hue has been picked.
            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;
            SwitchFuncButtons.Enabled = false;
            SwitchFuncButtons.Visible = false;

            // ---------------------------- SLIDERS ----------------------------
            float sliderStartY = compStartY + panelHeight + PlatformSpec.ItemsMargin;
            {
                float sliderWidth = funcButtonsWidth;
                // Hue
                Rectanglef hueRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2, sliderStartY, sliderWidth, sliderHeight);
                SliderHue = new UISliderView(Game, hueRect,
                    0,
                    360,
                    HueValue)
                {
                    FloatingPoint = true,
                    IsCalcValueInAnimation = true,
                    CenterText = Strings.GetString("HueSlider"),
                    CornerRadius = 1,
                    ThumbScaleB = 0.95f,
                    MaxDuralation = 0.2f,
                    BorderThickness = 1f * PlatformSpec.Scale,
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
                Game.Components.Add(SliderHue);
                // Only the start event is subscribed; the end of a hue drag is detected by polling
                // in Update through IsApplyEffectInDraw.
                SliderHue.TouchCaptureStarted += SliderHue_TouchCaptureStarted;
            }

            {
                // Created even in demo mode because Update and Unload use it unconditionally.
                StartFromHereAnimation = new FloatAnimation();

                bool initWithFadeAnimation = true;
                float activeLength = 0.5f; // seconds - not acitve end
                float delayAfterOpenMainView = 0;

                float iconWidth = 200 * PlatformSpec.AddFitScale;
                // Height follows from the width by a fixed divisor; a width of 200 gives about
                // 30.5.
                float iconHeight = iconWidth / 6.5494f;
                // Centred horizontally and placed half a margin above the hue slider.
                Rectanglef textViewRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - iconWidth / 2, sliderStartY - iconHeight - PlatformSpec.ItemsMargin / 2, iconWidth, iconHeight);
                TextView = new UITextModBigIcon(Game, textViewRectf, SwitchModes.TextAndIcon, "Content/ComponentIcons/StartHereDialog2.png", ButtonContentModes.Vertical, Strings.GetString("StartFromHere"))
                {
                    IsInitWithFadeAnimation = initWithFadeAnimation,
                    FadeAnimDuralation = activeLength,
                    FadeAnimDelay = delayAfterOpenMainView,
                    CornerRadius = 0.5f,
                    BorderThickness = 1f * PlatformSpec.Scale,
                    TextScaleHeightRatio = 0.65f,
                    MaxIconHeightRatio = 1.0f,
                    MaxIconWidthRatio = 1.0f,
                    BgColor = Color.Transparent,
                    TextColor = PlatformSpec.UITextColor,
                    ItemsBgColor = Color.Transparent,
                    BorderColor = Color.Transparent
                };
                // Components are drawn in ascending DrawOrder, so the hint is drawn after
                // components with a lower DrawOrder.
                TextView.DrawOrder = 100;
                TextView.Initialize();
                Game.Components.Add(TextView);
                // In demo mode the hint is hidden and the timer is never started, so no Finished
                // event arrives until Clean starts it.
                if (IsDemo)
                {
                    TextView.Visible = false;
                }
                else
                {
                    // A 2-second run; its Finished event starts the restart cycle in
                    // StartFromHereAnimation_Finished.
                    StartFromHereAnimation.Init(0, 1, Elastic.EaseInOut, 2, false, false, 0);
                }
                StartFromHereAnimation.Finished += StartFromHereAnimation_Finished;
            }

            {
                // Brush Alpha
                float sliderWidth = funcButtonsWidth;
                // The settings controls are stacked upward from the function row: with compStartY
                // 670, slider 40 and margin 10 the opacity slider is at 670 - 40 - 10 = 620.
                float sliderPosY = PlatformSpec.ItemsMargin;
                Rectanglef brushAlphaRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2, compStartY - sliderHeight - sliderPosY, sliderWidth, sliderHeight);
                SliderBrushAlpha = new UISliderView(Game, brushAlphaRectf,
                    1,
                    100,
                    BrushAlphaValue)
                {
                    FloatingPoint = true,
                    IsCalcValueInAnimation = true,
                    CenterText = Strings.GetString("Opacity"),
                    CornerRadius = 1,
                    ThumbScaleB = 0.95f,
                    MaxDuralation = 0.2f,
                    BorderThickness = 1f * PlatformSpec.Scale,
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
                Game.Components.Add(SliderBrushAlpha);
                SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
                SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;
            }

            {
                // Hardness
                float sliderWidth = funcButtonsWidth;
                // Hardness sits one slider and one margin higher: 670 - 40 - 60 = 570 with the
                // same numbers.
                float sliderPosY = sliderHeight + PlatformSpec.ItemsMargin * 2;
                Rectanglef brushHardnessRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2, compStartY - sliderHeight - sliderPosY, sliderWidth, sliderHeight);
                SliderHardness = new UISliderView(Game, brushHardnessRectf,
                    0,
                    1,
                    HardnessValue)
                {
                    FloatingPoint = true,
                    IsCalcValueInAnimation = true,
                    CenterText = Strings.GetString("Hardness"),
                    CornerRadius = 1,
                    ThumbScaleB = 0.95f,
                    MaxDuralation = 0.2f,
                    BorderThickness = 1f * PlatformSpec.Scale,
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
                Game.Components.Add(SliderHardness);
                SliderHardness.TouchCaptureStarted += Slider_TouchCaptureStarted;
                SliderHardness.TouchCaptureFinished += Slider_TouchCaptureFinished;
            }

            {
                // Brush Size
                float sliderWidth = funcButtonsWidth;
                // Brush size sits above hardness: 670 - 40 - 110 = 520.
                float sliderPosY = sliderHeight * 2 + PlatformSpec.ItemsMargin * 3;
                Rectanglef brushSizeRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2, compStartY - sliderHeight - sliderPosY, sliderWidth, sliderHeight);
                SliderBrushSize = new UISliderView(Game, brushSizeRectf,
                    minBrushSizeValueRatio,
                    1,
                    BrushSizeValue)
                {
                    FloatingPoint = true,
                    IsCalcValueInAnimation = true,
                    CenterText = Strings.GetString("Brush Size"),
                    CornerRadius = 1,
                    ThumbScaleB = 0.95f,
                    MaxDuralation = 0.2f,
                    BorderThickness = 1f * PlatformSpec.Scale,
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
                Game.Components.Add(SliderBrushSize);
                SliderBrushSize.TouchCaptureStarted += Slider_TouchCaptureStarted;
                SliderBrushSize.TouchCaptureFinished += Slider_TouchCaptureFinished;
                // Set initial paintview and brush size
                ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
            }

            {
                float sliderWidth = funcButtonsWidth;
                // The mask row is a panel tall and ends one margin above the brush-size slider:
                // 670 - 40 - 180 = 450, spanning 450..510 below the slider at 520.
                float sliderPosY = sliderHeight * 2 + panelHeight + PlatformSpec.ItemsMargin * 4;
                Rectanglef maskButtonsRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2, compStartY - sliderHeight - sliderPosY, sliderWidth, panelHeight);
                List<string> maskbuttonLst = new List<string>();
                maskbuttonLst.Add(Strings.GetString("Invert"));
                maskbuttonLst.Add(Strings.GetString("Clear"));
                maskbuttonLst.Add(Strings.GetString("Fill"));
                List<string> maskbuttonIcons = new List<string>();
                maskbuttonIcons.Add("Content/ComponentIcons/Invert.png");
                maskbuttonIcons.Add("Content/ComponentIcons/Clear.png");
                maskbuttonIcons.Add("Content/ComponentIcons/Fill.png");
                SwitchMaskButtons = new UISwitchButtonView(Game, maskButtonsRect, maskbuttonLst, maskbuttonIcons, -1)
                {
                    BorderThickness = 1f * PlatformSpec.Scale,
                    CornerRadius = 0.7f,
                    ThumbScale = 1,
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
                Game.Components.Add(SwitchMaskButtons);
                // Mask actions do not change the paint mode; see SwitchMaskButtons_ItemSelected.
                SwitchMaskButtons.ItemSelected += SwitchMaskButtons_ItemSelected;

                if (IsStaticTexture)
                {
                    // The mask row is the topmost settings control when it is in use, so the close
                    // line is just above it.
                    CloseSettingsY = SwitchMaskButtons.Rectf.Y - PlatformSpec.ItemsMargin;
                }
                else
                {
                    // Without a static texture the mask row is never shown, so the brush-size
                    // slider is the top of the settings panel.
                    SwitchMaskButtons.Enabled = false;
                    SwitchMaskButtons.Visible = false;
                    CloseSettingsY = SliderBrushSize.Rectf.Y - PlatformSpec.ItemsMargin;
                }
            }
            // ------------- All Settings Scaled -------------
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);

            // ------------- Main Animation -------------
            ComponentOpenAnimation();

            // Start from here
            SwitchMaskButtons.Enabled = false;
            // The settings controls start disabled; SettingOpenAnimation brings them in when
            // Settings is chosen.
            SliderBrushSize.Enabled = false;
            SliderHardness.Enabled = false;
            SliderBrushAlpha.Enabled = false;
            // Calls the handler directly with LastIndex -1 so the mask view's paint mode and
            // LastSelectedIndex match the switch's initial index without the settings-close branch
            // running.
            SwitchFuncButtons_ItemSelected(null, new ItemSelectedEventArgs
            {
                Index = defautlIndex,
                LastIndex = -1
            });

            base.LoadContent();
        }

        /// <summary>
        /// Each finished run increments the counter; runs 1 to 50 restart a 4-second linear run and
        /// bounce the hint up from one hint-height below, and the 51st finish fades it out, about 2
        /// + 50 × 4 = 202 s after the first start.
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
                StartFromHereAnimation.Init(0, 1, Linear.EaseNone, 4, false, false, 0);
                // Scale goes from 0.95 to 1 while the hint moves from its own height below back to
                // its place, over Duralation seconds.
                TextView.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.95f, 1, new Vector2(0, TextView.Rectf.Height), Vector2.Zero, Duralation, Delay, false, false);
            }
        }

        /// <summary>
        /// Repositions the controls for a new unscaled rectangle, placing the Cancel, Ok and
        /// function row at the top of ItemsRectf and stacking the settings controls upward from
        /// there; the hue slider, hint and mask view keep their rectangles, and CloseSettingsY is
        /// not recomputed.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            ItemsRectf = new Rectanglef(Padding.Left + rectf.X, Padding.Top + rectf.Y, rectf.Width - (Padding.Left + Padding.Right), rectf.Height - (Padding.Top + Padding.Bottom));

            float panelHeight = PlatformSpec.PanelHeight;

            Rectanglef cancelBtnRectf = new Rectanglef(ItemsRectf.X + (-panelHeight / 2) * CornerRadius, ItemsRectf.Y, panelHeight, panelHeight);
            CancelButton.ReSize(cancelBtnRectf);

            Rectanglef okButtonRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight, ItemsRectf.Y, panelHeight, panelHeight);
            OkButton.ReSize(okButtonRectf);

            // --------------------------------------------------------------
            float funcButtonsWidth = SwitchFuncButtons.LstTextItems.Count * panelHeight;
            Rectanglef funcButtonsRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - funcButtonsWidth / 2, ItemsRectf.Y, funcButtonsWidth, panelHeight);
            SwitchFuncButtons.ReSize(funcButtonsRectf);

            {
                // ---------------------------- SLIDERS ----------------------------
                {
                    float sliderWidth = funcButtonsWidth;
                    float sliderHeight = PlatformSpec.SliderHeight;
                    float sliderPosY = PlatformSpec.ItemsMargin;
                    // The same upward stacking as in LoadContent, measured from ItemsRectf.Y
                    // instead of compStartY.
                    Rectanglef brushAlphaRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2, ItemsRectf.Y - sliderHeight - sliderPosY, sliderWidth, sliderHeight);
                    SliderBrushAlpha.ReSize(brushAlphaRectf, false);
                }

                {
                    // Hardness
                    float sliderWidth = funcButtonsWidth;
                    float sliderHeight = PlatformSpec.SliderHeight;
                    float sliderPosY = PlatformSpec.ItemsMargin * 2 + sliderHeight;
                    Rectanglef brushHardnessRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2, ItemsRectf.Y - sliderHeight - sliderPosY, sliderWidth, sliderHeight);
                    SliderHardness.ReSize(brushHardnessRectf, false);
                }

                {
                    // Brush Size
                    float sliderWidth = funcButtonsWidth;
                    float sliderHeight = PlatformSpec.SliderHeight;
                    float sliderPosY = PlatformSpec.ItemsMargin * 3 + sliderHeight * 2;
                    Rectanglef brushSizeRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2, ItemsRectf.Y - sliderHeight - sliderPosY, sliderWidth, sliderHeight);
                    SliderBrushSize.ReSize(brushSizeRectf, false);
                }

                {
                    // mask buttons
                    float sliderWidth = funcButtonsWidth;
                    float sliderHeight = PlatformSpec.SliderHeight;
                    float sliderPosY = PlatformSpec.ItemsMargin * 4 + sliderHeight * 2 + panelHeight;
                    Rectanglef maskButtonsRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2, ItemsRectf.Y - sliderHeight - sliderPosY, sliderWidth, panelHeight);
                    SwitchMaskButtons.ReSize(maskButtonsRect);
                }
            }

            // ------------- All Settings Scaled -------------
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);
        }

        /// <summary>
        /// Starts this component's own scale-and-move animation, which Update advances through
        /// ComponentAnimation. With isHide the component is disabled and hidden when it ends, and
        /// with isDispose it is unloaded and any later call is ignored. The component is enabled
        /// and made visible first so Update keeps running the animation.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc,
            float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay,
            bool isHide = false, bool isDispose = false)
        {
            // Eğer sönüyorsa çık - If try to close again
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
            // Fresh animation objects on each call, so a new call replaces any animation still
            // running.
            TransformAnimation = new Vector2Animation();
            ScaleAnimation = new FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;
            IsComponentAnimation = true;
            // Both parts share duration and delay; ComponentAnimation decides the end from
            // TransformAnimation alone.
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }

        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;

        bool IsHide;
        bool IsDispose;

        /// <summary>
        /// Recomputed each frame while IsComponentAnimation is true; Draw in this class does not
        /// apply it.
        /// </summary>
        public Matrix MatrixComponentAnimation;

        public bool IsComponentAnimation;

        /// <summary>
        /// While the move runs, scale s (0 once ScaleAnimation has stopped) and offset t build the
        /// matrix: move the top-centre of Rectf to the origin, scale by s, move back, then offset
        /// by t. With Rectf 0,0,400,300 and s 0.8 the top-centre (200,0) stays put and the point
        /// (0,300) goes to (40,240). When the move ends the hide and dispose flags are honoured.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            {
                if (TransformAnimation.IsAnimation)
                {
                    float s = 0;
                    if (ScaleAnimation.IsAnimation)
                    {
                        s = ScaleAnimation.Update(gameTime);
                    }
                    if (s != 0)
                    {
                        Vector2 t = TransformAnimation.Update(gameTime);
                        MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
                            Matrix.CreateScale(new Vector3(s, s, 1)) *
                            Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) *
                            Matrix.CreateTranslation(new Vector3(t.X, t.Y, 0));
                    }
                    else
                    {
                        // With s equal to 0 only the translation is applied, with a Z of 1.
                        MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
                    }
                }
                else
                {
                    IsComponentAnimation = false;
                    if (IsHide)
                    {
                        // Gizlenmek için dış ortamdan çağrıldı - Closed from outside
                        Enabled = false;
                        Visible = false;
                    }
                    if (IsDispose)
                    {
                        // Unload removes this component from Game.Components and disposes it, so
                        // it must come last in this frame's work.
                        Unload();
                    }
                }
            }
        }

        // Ana Sayfaya girerken
        void ComponentOpenAnimation()
        {
            // The Ok button is never animated in demo mode, so it stays hidden and disabled as
            // created.
            if (IsDemo == false)
            {
                // Scale 0 to 1 while moving from RealResolution.Height - Rectf.Y below to 0; for a
                // screen height of 800 and a button at 670 it starts 130 lower, at the bottom
                // edge.
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
            }
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
            SliderHue.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHue.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
        }

        // Ana Sayfaya Geri Dönerken
        public void ComponentCloseAnimation()
        {
            // Each child that is showing slides down and shrinks to 0.8 over 0.4 s with hide and
            // dispose set; one that is not enabled is unloaded at once instead.
            float activeTime = 0.4f;
            if (TextView.Enabled)
            {
                TextView.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - TextView.Rectf.Y), activeTime, Delay, true, true);
            }
            else
            {
                TextView.Unload();
            }
            if (SwitchFuncButtons.Enabled)
            {
                SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), activeTime, Delay, true, true);
            }
            else
            {
                SwitchFuncButtons.Unload();
            }
            if (IsDemo == false)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), activeTime, Delay, true, true);
            }
            else
            {
                OkButton.Unload();
            }
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), activeTime, Delay, true, true);
            SliderHue.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHue.Rectf.Y), activeTime, Delay, true, true);

            // The mask view gets its own fade-out rather than the slide animation.
            ImageMaskView.FadeCloseAnimation();

            // In Settings mode the settings controls are on screen and get a disposing close
            // animation; otherwise they are unloaded immediately.
            if (SwitchFuncButtons.SelectedIndex == 3)
            {
                // Settings
                SettingCloseAnimation(true);
            }
            else
            {
                SliderBrushSize.Unload();
                SliderHardness.Unload();
                SliderBrushAlpha.Unload();
                SwitchMaskButtons.Unload();
            }
            // This component's own close animation also disposes, so ComponentAnimation calls
            // Unload once it ends.
            SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), activeTime, Delay, true, true);
        }

        void SettingOpenAnimation()
        {
            // Slides each settings slider up from the bottom edge while scaling 0 to 1 over
            // Duralation seconds; the mask row joins only for a static texture.
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
            if (IsStaticTexture)
            {
                SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
            }
        }

        /// <summary>
        /// Slides the settings controls down over 0.4 s while shrinking them to 0.6 and hiding
        /// them; with isDispose they are also disposed. A mask row that was never shown (non-static
        /// case) is only unloaded when disposing.
        /// </summary>
        private void SettingCloseAnimation(bool isDispose = false)
        {
            float activeTime = 0.4f;
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), activeTime, Delay, true, isDispose);
            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), activeTime, Delay, true, isDispose);
            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), activeTime, Delay, true, isDispose);
            if (IsStaticTexture)
            {
                SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y), activeTime, Delay, true, isDispose);
            }
            else
            {
                if (isDispose)
                {
                    SwitchMaskButtons.Unload();
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Animations advance before the IsDisposing check so a closing component keeps
            // animating until ComponentAnimation unloads it.
            base.Update(gameTime);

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
                // Durma - Animasyon yaparken
                return;
            }

            // A hue change is taken while the thumb is held or still animating; only when neither
            // applies does the else branch finish a drag started on a non-static texture, so the
            // effect is applied once the thumb has settled.
            if ((SliderHue.IsTouchCaptured || SliderHue.TAnimation.IsAnimation) && HueValue != SliderHue.Value)
            {
                SliderHueChanged();
            }
            else
            {
                // Eğer manuel olarak deger değiştirdiyse - You changed the value manually
                if (IsApplyEffectInDraw && !SliderHue.IsTouchCaptured)
                {
                    SliderHue_TouchCaptureFinished(null, null);
                }
            }
            // Brush size, opacity and hardness are forwarded only while their slider is held or
            // animating and the value differs from the stored copy.
            if (SliderBrushSize.IsTouchCaptured || SliderBrushSize.TAnimation.IsAnimation)
            {
                if (BrushSizeValue != SliderBrushSize.Value)
                {
                    SliderBrushSizeChanged();
                }
            }
            if (SliderBrushAlpha.IsTouchCaptured || SliderBrushAlpha.TAnimation.IsAnimation)
            {
                // The int copy is compared with the float slider value, so at 5.4 it differs from
                // the stored 5 every frame and SetBrushAlpha is sent 5 again each frame while the
                // slider is active.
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

            // Touches are handled only when LoaddedEffects publishes a new snapshot index;
            // otherwise Update returns here.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }
            TCollection = LoaddedEffects.TCollection;
            // Closing on a tap outside needs Settings mode, no brush-size preview showing,
            // IsDontTouch off and at least one touch.
            if (ImageMaskView.IsShowBrushSize == false && IsDontTouch == false && TCollection.Count > 0 && ImageMaskView.PaintMode == PaintModes.Settings)
            {
                // Only the first touch is checked; Y grows downward, so this is a touch above the
                // settings panel.
                if (TCollection[0].Position.Y < CloseSettingsY)
                {
                    // Reselecting the last drawing mode leaves Settings through the switch.
                    SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
                }
            }
        }

        /// <summary>
        /// Starts at -1 so the first snapshot whose index differs is processed.
        /// </summary>
        int TCollectionIndex = -1;

        /// <summary>
        /// Without a static texture, the mask view shows a live preview, bakes its result with
        /// UpdateResult and then clears the mask to black; UpdateResult must come before ClearMask
        /// so it still sees the old mask. With a static texture only the numeric readout is
        /// prepared and shown.
        /// </summary>
        private void SliderHue_TouchCaptureStarted(object sender, EventArgs e)
        {
            if (ImageMaskView.IsStaticTexture == false)
            {
                IsApplyEffectInDraw = true;
                ImageMaskView.IsShowPreview = true;
                ImageMaskView.UpdateResult();
                ImageMaskView.ClearMask(Color.Black);
            }
            else
            {
                PrepareDrawValues();
                IsDrawValues = true;
            }
        }

        /// <summary>
        /// Also reached from Update when a non-static hue drag ends. On the first release it
        /// reveals the function switch and allows mask touches; while the hint timer still runs it
        /// stops it, fades the hint and, outside demo mode, shows the brush size for 1.5 s. It then
        /// re-renders the hue effect from the mask view's result backup.
        /// </summary>
        private void SliderHue_TouchCaptureFinished(object sender, EventArgs e)
        {
            if (SwitchFuncButtons.Visible == false && SwitchFuncButtons.Enabled == false)
            {
                ImageMaskView.IsDontTouch = false;
                SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
            }
            if (StartFromHereAnimation.IsAnimation)
            {
                if (IsDemo == false)
                {
                    ImageMaskView.IsShowBrushSize = true;
                    ImageMaskView.IsShowBrushSizeValue = true;
                    ImageMaskView.FAnimationForShowBrushSize.Init(0, 1, Linear.EaseNone, 1.5f, false, false, 0);
                }
                StartFromHereAnimation.Stop();
                TextView.FadeCloseAnimation();
            }
            if (ImageMaskView.IsStaticTexture == false)
            {
                // Painting resumes in Paint mode (index 1) after each hue change on a non-static
                // texture.
                SwitchFuncButtons.SetSelectedIndex(1);
                ImageMaskView.IsShowPreview = false;
            }
            IsDrawValues = false;
            IsApplyEffectInDraw = false;
            ApplyEffect(ref ImageMaskView.Text2DResultBackup);
            if (ImageMaskView.IsStaticTexture)
            {
                ImageMaskView.IsUpdateLayoutInDraw = true;
            }
        }
        /// <summary>
        /// Together with Slider_TouchCaptureStarted this shows the brush-size indicator only while
        /// a brush slider is held.
        /// </summary>
        private void Slider_TouchCaptureFinished(object sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = false;
        }

        private void Slider_TouchCaptureStarted(object sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = true;
        }

        void SliderBrushSizeChanged()
        {
            // The current hardness is sent with the size because UpdateBrush takes both.
            BrushSizeValue = SliderBrushSize.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        /// <summary>
        /// The shader parameter is set here for the live preview; ApplyEffect sets it again from
        /// HueValue when it renders.
        /// </summary>
        void SliderHueChanged()
        {
            HueValue = SliderHue.Value;
            // http://msdn.microsoft.com/en-us/library/dd648298.aspx
            LoaddedEffects.Hue.Parameters["hue"].SetValue(HueValue);

            PrepareDrawValues();
        }

        /// <summary>
        /// Builds the label plus HueValue × 100 in the " 0" format: HueValue 12.34 gives the label
        /// followed by " 1234". TextScale makes the drawn height equal OnScreenTextHeight: a
        /// measured height of 40 and a target of 20 give 0.5.
        /// </summary>
        void PrepareDrawValues()
        {
            DrawValues = StringLczHue + (HueValue * 100).ToString(" 0");
            FullTextSize = Font.MeasureString(DrawValues);
            TextScale = PlatformSpec.OnScreenTextHeight / FullTextSize.Y;
            TextSize = FullTextSize * TextScale;
            TextSizeOrigin = FullTextSize / 2;
        }

        void SliderBrushAlphaChanged()
        {
            // The cast truncates, so 37.9 becomes 37.
            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            ImageMaskView.SetBrushAlpha(BrushAlphaValue);
        }

        void SliderHardnessChanged()
        {
            HardnessValue = SliderHardness.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        /// <summary>
        /// Invert flips the mask, Clear fills it with black and Fill with white. Unless the last
        /// drawing mode was Move (0), Clear makes it Paint (1) and Fill makes it Eraser (2), so
        /// leaving Settings afterwards returns to that mode.
        /// </summary>
        private void SwitchMaskButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            switch (e.Index)
            {
                case 0: // Invert
                    ImageMaskView.InvertMask();
                    break;
                case 1: // Clear
                    ImageMaskView.ClearMask(Color.Black);
                    if (LastSelectedIndex != 0) LastSelectedIndex = 1;
                    break;
                case 2: // Fill
                    ImageMaskView.ClearMask(Color.White);
                    if (LastSelectedIndex != 0) LastSelectedIndex = 2;
                    break;
            }
        }

        /// <summary>
        /// Leaving Settings (LastIndex 3) first hides the settings controls without disposing them.
        /// Settings does not update LastSelectedIndex, so the previous drawing mode is kept for the
        /// tap-outside return in Update.
        /// </summary>
        private void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            if (e.Index != 3 && e.LastIndex == 3)
            {
                SettingCloseAnimation();
            }
            switch (e.Index)
            {
                case 0: // Move
                    ImageMaskView.PaintMode = PaintModes.Move;
                    LastSelectedIndex = 0;
                    break;
                case 1: // Paint
                    ImageMaskView.PaintMode = PaintModes.Paint;
                    LastSelectedIndex = 1;
                    break;
                case 2: // Eraser
                    ImageMaskView.PaintMode = PaintModes.Eraser;
                    LastSelectedIndex = 2;
                    break;
                case 3: // Settings
                    ImageMaskView.PaintMode = PaintModes.Settings;
                    SettingOpenAnimation();
                    break;
            }
        }

        /// <summary>
        /// Resets the editor for another round: hue back to 0, result cleared to white and
        /// re-rendered, function switch hidden again, and the hint shown with its restart count and
        /// timer restarted.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;
                // In demo mode the brush-size minimum is divided by 100 / 80 = 1.25, so a minimum
                // of 0.1 becomes 0.08.
                SliderBrushSize.ReInit(SliderBrushSize.Min / (BrushSizeMinRatio / BrushSizeMinRatioForDemo), 1, BrushSizeValue);
                SliderBrushSize.Enabled = false;
                SliderBrushSize.Visible = false;
            }
            ImageMaskView.ClearResult(Color.White);
            SliderHue.SelectValue(0, true);
            // ApplyEffect reads HueValue directly, so setting it here makes the re-render below
            // use hue 0.
            HueValue = 0;
            ImageMaskView.ClearResult(Color.White);
            ApplyEffect(ref ImageMaskView.Text2DResultBackup);
            ImageMaskView.IsUpdateLayoutInDraw = true;

            // Hidden and disabled so the next hue release reveals the switch again through
            // SliderHue_TouchCaptureFinished.
            SwitchFuncButtons.Enabled = false;
            SwitchFuncButtons.Visible = false;

            TextView.Visible = true;
            TextView.Enabled = true;
            StartFromHereDialogShowIndex = 0;
            StartFromHereAnimation.Init(0, 1, Elastic.EaseInOut, 2, false, false, 0);
        }

        void CancelButton_Clicked(object sender, EventArgs e)
        {
            // Without a static texture the result is cleared to white before closing, and nothing
            // is saved.
            if (IsStaticTexture == false)
            {
                ImageMaskView.ClearResult(Color.White);
            }
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }

        void OkButton_Clicked(object sender, EventArgs e)
        {
            // The result is saved before the close animation starts.
            ImageMaskView.SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
        }

        ///<summary>This is called when the game should draw itself.</summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Draw(GameTime gameTime)
        {
            // Only the hue readout is drawn here; the child controls draw themselves as separate
            // components.
            if (IsDrawValues)
            {
                // A band across the full screen width, as tall as the scaled text plus 10 scaled
                // units.
                DrawRoundedRect(Vector2.Zero, new Vector2(PlatformSpec.RealResolution.Width, TextSize.Y));
                // Centred on Center.X and placed 5 scaled units below the top of ItemsRectf.
                DrawText(DrawValues, new Vector2(Center.X, ItemsRectf.Y + 5 * PlatformSpec.Scale), PlatformSpec.OnScreenTextHeight * 2, TextScale, TextSizeOrigin);
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws a plain rectangle: the 1x1 texture is scaled by the size vector and tinted with
        /// OnScreenTextBgColor.
        /// </summary>
        private void DrawRoundedRect(Vector2 pos, Vector2 size)
        {
            var mHeight = size.Y;
            var mWidth = size.X;

            Vector2 Sizee = new Vector2((float)mWidth, (float)mHeight + 10 * PlatformSpec.Scale);

            SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);
            SBatch.Draw(Text2dPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0, Vector2.Zero, Sizee, SpriteEffects.None, 0);
            SBatch.End();
        }

        private void DrawText(string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
        {
            SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);
            // Only the X of the origin is used, so the text is centred on pos.X and hangs down
            // from pos.Y.
            SBatch.DrawString(Font, value, pos, PlatformSpec.OnScreenTextColor, 0, new Vector2(textOrigin.X, 0), textScale, SpriteEffects.None, 1);
            SBatch.End();
        }

        /// <summary>
        /// Renders the given texture through the Hue shader at HueValue into Text2DEff over a white
        /// clear, then restores the back buffer. Immediate sort mode makes the pass applied after
        /// Begin take effect for this draw. The ref parameter is never reassigned.
        /// </summary>
        private void ApplyEffect(ref Texture2D text2d)
        {
            // ------------------ HUE ------------------
            GraphicsDevice.SetRenderTarget(Text2DEff);
            GraphicsDevice.Clear(Color.White);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            LoaddedEffects.Hue.Parameters["hue"].SetValue(HueValue);
            LoaddedEffects.Hue.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(text2d, Vector2.Zero, Color.White);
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
        /// Reached from ComponentAnimation when a dispose animation ends. The two matrix animations
        /// exist only after SetMatrixAnimation has run, hence the null checks;
        /// StartFromHereAnimation and Text2dPoint are created in LoadContent, which must have run
        /// first.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);

            if (TransformAnimation != null)
            {
                TransformAnimation.Unload();
            }
            if (ScaleAnimation != null)
            {
                ScaleAnimation.Unload();
            }
            StartFromHereAnimation.Unload();
            // Text2dPoint is set to null after disposal, so any later Draw of the readout band
            // would fail.
            Text2dPoint.Dispose();
            Text2dPoint = null;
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
