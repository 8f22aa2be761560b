/*
 * Builds and runs a two-step touch editor for painting particle effects over a source texture. A
 * UIImageParticleMaskView fills most of the area, and child controls in a strip along the bottom
 * drive it. LoadContent creates every child, adds it to Game.Components and lays it out from Rectf
 * and Padding in unscaled units; only after that are Rectf and ItemsRectf scaled by
 * PlatformSpec.Scale. The first step offers effect buttons, Cancel and Next, with a particle-scale
 * slider below them. Next swaps these for Previous, a Move/Wipe/Settings switch and, outside demo
 * mode, Ok, and choosing Settings raises three brush sliders. Update runs this component's own
 * matrix animation, pushes changed slider values into the mask view and reads shared touches from
 * LoaddedEffects; Ok or Cancel starts ComponentCloseAnimation, which ends in Unload.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using XNAAnimation;

namespace XnaUI
{
    /// <summary>
    /// LoadContent reads Particles, LastSelectedIndex, Padding, the ParticleScale fields,
    /// IsSaveParticleTouchUp and IsDisposeSourceAfterUnload once, so they must be set between
    /// construction and LoadContent. Changing them afterwards does not reach the child views.
    /// </summary>
    public class ParticleComp : DrawableGameComponent
    {
        SpriteBatch SBatch;

        UIButtonView BtnNext;
        UIButtonView BtnPrevious;
        UISwitchView SwitchFuncButtons;
        UISliderView SliderParticleScale;
        UISliderView SliderHardness;
        UISliderView SliderBrushSize;
        UISliderView SliderBrushAlpha;

        UISwitchButtonView SwitchBrushButtons;

        /// <summary>
        /// Every editing change ends up here: slider values, the selected effect, the paint mode,
        /// and the save and clear calls.
        /// </summary>
        UIImageParticleMaskView ImageParticleMaskView;

        /// <summary>
        /// A 1x1 texture created in LoadContent and disposed in Unload.
        /// </summary>
        Texture2D Text2dPoint;
        Texture2D Text2DSource;
        /// <summary>
        /// Folder names under Content/LiveBrushes/. Each entry gives one brush button its Thumb.png
        /// icon and is the effect name passed to the mask view. LoadContent reads
        /// Particles[LastSelectedIndex], so a null or empty array throws there.
        /// </summary>
        public string[] Particles;
        /// <summary>
        /// Index into Particles of the current effect. The default of 0 is also the brush button
        /// selected at startup.
        /// </summary>
        int LastSelectedIndex;

        /// <summary>
        /// Duration and delay of the open and settings slide-in animations. The close, next and
        /// back sequences use their own local values instead.
        /// </summary>
        float Duralation = 1f;
        float Delay;

        /// <summary>
        /// Lower bound of the brush-size slider, whose upper bound is 1.
        /// </summary>
        float SliderMinBrushSize = 0.15f;
        float BrushSizeValue = 0.8f;
        float HardnessValue;
        /// <summary>
        /// Opacity on the 1..100 slider scale. It is stored as an int, so slider values are
        /// truncated when copied in.
        /// </summary>
        int BrushAlphaValue = 1;

        public UIButtonView CancelButton { get; private set; }
        /// <summary>
        /// Besides rounding, this value shifts the Cancel button left by half a panel height times
        /// itself.
        /// </summary>
        public float CornerRadius = SharedClasses.PlatformSpec.ItemsCornerRadius;
        Vector2 Center;

        TouchCollection TCollection;
        /// <summary>
        /// Starts at -1 so the first Update always picks up the shared touch collection.
        /// </summary>
        int TCollectionIndex = -1;

        public bool IsDemoFinished;
        public bool IsDisposing { get; private set; }
        public bool IsDemo;

        bool _IsDontTouch;
        /// <summary>
        /// When true, Update skips the touch-based exit from Settings mode.
        /// </summary>
        public bool IsDontTouch
        {
            get { return _IsDontTouch; }
            set { _IsDontTouch = value; }
        }
        /// <summary>
        /// When true, Previous saves the mask view result and clears its particles before going
        /// back.
        /// </summary>
        public bool IsSaveResultAfterBack;
        /// <summary>
        /// ParticleMinScale, ParticleMaxScale and ParticleScaleValue become the particle-scale
        /// slider's range and start value. ParticleScaleValue then tracks the slider.
        /// </summary>
        public float ParticleMaxScale;
        public float ParticleMinScale;
        public float ParticleScaleValue;
        public bool IsSaveParticleTouchUp;

        /// <summary>
        /// Holds unscaled units from the constructor until the end of LoadContent or ReSize, and
        /// scaled units after that.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }

        public bool IsSettingsVisible { get; private set; }
        /// <summary>
        /// Inset of ItemsRectf inside Rectf. It is applied before scaling.
        /// </summary>
        public Margin Padding;
        public bool IsDisposeSourceAfterUnload;

        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;

        /// <summary>
        /// IsHide and IsDispose record what ComponentAnimation does once the current transform
        /// animation ends: hide, unload, or both.
        /// </summary>
        bool IsHide;
        bool IsDispose;
        /// <summary>
        /// Rebuilt every frame while the animation runs. It pivots the scale on Rectf's top-centre
        /// point.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        /// <summary>
        /// Set true only by SetMatrixAnimation within this class. This guarantees both animation
        /// objects exist whenever ComponentAnimation runs.
        /// </summary>
        public bool IsComponentAnimation;

        /// <summary>
        /// Creates a ParticleComponent
        /// </summary>
        public ParticleComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            // The rect is unscaled here. LoadContent scales it after the child layout is done.
            this.Rectf = rect;
            // Only the texture reference is copied. Later, this field, not the caller's variable,
            // is what gets passed by ref to UIImageParticleMaskView.
            Text2DSource = text2DSource;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Divides Rectf back by PlatformSpec.Scale. After LoadContent this returns the unscaled
        /// rect given to the constructor or to ReSize; for example, with Scale 2 a scaled X of 200
        /// comes back as 100.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X/PlatformSpec.Scale, Rectf.Y/PlatformSpec.Scale,
               Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        protected override void LoadContent()
        {
            // A SpriteBatch must already be registered in Game.Services.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // An int of -1 sets every bit of the single 32-bit texel.
            Text2dPoint.SetData(new int[] { -1 });

            // All layout from here on uses unscaled units; the result is scaled at the end of
            // LoadContent.
            ItemsRectf = new Rectanglef(
                  Padding.Left + Rectf.X,
                  Padding.Top + Rectf.Y,
                  Rectf.Width - (Padding.Left + Padding.Right),
                  Rectf.Height - (Padding.Top + Padding.Bottom));

            float panelHeight = PlatformSpec.PanelHeight;
            float itemsMargin = PlatformSpec.ItemsMargin;

            float sliderWidth = SharedClasses.PlatformSpec.GetScaledSizeIfDemo(160);
            float sliderMargin = itemsMargin;
            float sliderHeight = PlatformSpec.SliderHeight;

            // Top of the bottom strip, which holds the button row, a margin, the particle-scale
            // slider and another margin. For example, with Y 0, Height 800, panel 80, slider 40
            // and margin 10: tempY = 800 - 140 = 660, and the slider spans 750..790.
            float tempY = ItemsRectf.Y + ItemsRectf.Height - (PlatformSpec.PanelHeight + sliderHeight + itemsMargin * 2);

            //Particle Scale slider
            var rectSliderParticleScale = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2f - sliderWidth / 2f, tempY + panelHeight + itemsMargin, sliderWidth, sliderHeight);
            // Its range and start value come from the public ParticleMinScale, ParticleMaxScale
            // and ParticleScaleValue fields. Update polls its value each frame instead of
            // subscribing to an event.
            SliderParticleScale = new UISliderView(Game, rectSliderParticleScale,
                    ParticleMinScale, ParticleMaxScale, ParticleScaleValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("ParticleSize"),
                CornerRadius = 1f,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1f * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor= Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor,
            };
            SliderParticleScale.Initialize();
            Game.Components.Add(SliderParticleScale);

            //ImageParticleView
            float panelMargin = (tempY - ItemsRectf.Y) - itemsMargin;
            // The mask view fills everything above the strip, less one margin; with the numbers
            // above, its height is 660 - 0 - 10 = 650.
            Rectanglef rectImageParticleMaskView = new Rectanglef(
                ItemsRectf.X, ItemsRectf.Y, ItemsRectf.Width, panelMargin);
            // Receives the current effect name and the initial scale, hardness and brush size, so
            // these fields must hold their starting values before this call.
            ImageParticleMaskView = new UIImageParticleMaskView(Game, rectImageParticleMaskView,
                ref Text2DSource, Particles[LastSelectedIndex], ParticleScaleValue, IsSaveParticleTouchUp, HardnessValue, BrushSizeValue)
            {
                IsDisposeSourceAfterUnload = IsDisposeSourceAfterUnload,
                IsPaintViewVisible = false,
                IsShowBrushSizeValue = true,
                IsInitWithFadeAnimation = true,
                BgColor = Color.Blue,
                ControlBgColor = Color.Transparent,
                MinScale = 1,
                MaxScale = SharedClasses.PlatformSpec.MaxScale,
                FadeAnimDuralation = 0.5f,
                IsShowBrushCursor = true,
                IsShowBrushSize = false,
                IsShowPreview = false,
                IsShowPreviewOnTouch = false,
                PaintViewMaxSize = PlatformSpec.PaintViewMaxSize,
                BrushAlpha = BrushAlphaValue,
            };
            Game.Components.Add(ImageParticleMaskView);
            ImageParticleMaskView.Initialize();

            //UIButton Cancel
            var rectCancel = new Rectanglef(
                ItemsRectf.X - (panelHeight / 2) * CornerRadius,
                tempY,
                panelHeight, panelHeight);
            // The Cancel button shares its rectangle with Previous, and Ok shares its rectangle
            // with Next. Only one of each pair is shown at a time, and the Next and Back
            // animations switch between them.
            CancelButton = new UIButtonView(Game, rectCancel, SwitchModes.IconOnly, "Content/ComponentIcons/Cancel.png")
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
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            CancelButton.Initialize();
            // Cancel starts hidden and disabled. ComponentOpenAnimation, at the end of
            // LoadContent, starts its slide-in.
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;

            BtnPrevious = new UIButtonView(Game, rectCancel, SwitchModes.IconOnly, "Content/ComponentIcons/Previous.png")
            {
                IsBackButton = true,
                BlockMultiTouchDuralation = 0.5f,
                CornerRadius = CornerRadius,
                BorderThickness = 1f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.15f,
                IconCenterIsCornerRadius = true,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIBackButtonColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            BtnPrevious.Initialize();
            Game.Components.Add(BtnPrevious);
            BtnPrevious.Clicked += BtnPrevious_Clicked;
            BtnPrevious.Visible = false;
            BtnPrevious.Enabled = false;

            //UIButton Ok
            var rectOk = new Rectanglef(
                 ItemsRectf.X + ItemsRectf.Width - panelHeight,
                 tempY,
                 panelHeight, panelHeight);
            // Ok belongs to the second step, so it stays hidden until NextAnimation, and
            // NextAnimation never shows it in demo mode.
            OkButton = new UIButtonView(Game, rectOk, SwitchModes.IconOnly, "Content/ComponentIcons/Ok.png", null,
                ButtonContentModes.IconOnly)
            {
                CornerRadius = CornerRadius,
                BorderThickness = 1f * PlatformSpec.Scale,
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
            Game.Components.Add(OkButton);
            OkButton.Clicked += OkButton_Clicked;

            OkButton.Visible = false;
            OkButton.Enabled = false;

            // Next is the only button that enters the second step. Its handler also applies the
            // current function switch index to the mask view.
            BtnNext = new UIButtonView(Game, rectOk, SwitchModes.IconOnly, "Content/ComponentIcons/Next.png")
            {
                BlockMultiTouchDuralation = 0.5f,
                CornerRadius = CornerRadius,
                BorderThickness = 1f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UINextButtonColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            BtnNext.Initialize();
            Game.Components.Add(BtnNext);
            BtnNext.Clicked += BtnNext_Clicked;

            //SwitchFuncButtons
            var textList = new List<string>()
                { Strings.GetString("Move"), Strings.GetString("Wipe"),  Strings.GetString("Settings") };
            var iconsList = new List<string>()
                 { "Content/ComponentIcons/MultiTouch.png","Content/ComponentIcons/Wipe.png",
                     "Content/ComponentIcons/CompSettings.png"};
            float topButtonsWidth = textList.Count * panelHeight;
            var rectswitchFuncButtons = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2f - topButtonsWidth / 2, tempY,
              topButtonsWidth, panelHeight);

            // The switch starts on Wipe, index 1, so entering the second step puts the mask view
            // in Eraser mode.
            int selectedIndex = 1;
            // Index order matters: 0 is Move, 1 is Wipe and 2 is Settings.
            // SwitchFuncButtons_ItemSelected, BtnPrevious_Clicked and Update rely on these
            // numbers.
            SwitchFuncButtons = new UISwitchView(Game, rectswitchFuncButtons, textList, iconsList, selectedIndex)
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
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            SwitchFuncButtons.Initialize();
            Game.Components.Add(SwitchFuncButtons);
            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;
            SwitchFuncButtons.Visible = false;
            SwitchFuncButtons.Enabled = false;

            #region SwitchBrushButtons

            // Each brush button gets an empty caption; only Particles.Length matters here.
            List<string> buttonsText = new List<string>();
            for (int i = 0; i < Particles.Length; i++)
            {
                buttonsText.Add("");
            }

            // The row is as wide as all square buttons plus the gaps between them. For example, 8
            // particles with panel 80 and margin 10 give 640 + 70 = 710.
            float brushButtonsWidth = buttonsText.Count * panelHeight + (buttonsText.Count - 1) * itemsMargin;
            // Room between the right edge of Cancel plus a margin and the left edge of Ok, less
            // one more margin.
            float brushButtonsFreeSpace = rectOk.X - (rectCancel.X + rectCancel.Width + itemsMargin * 2);

            float brushButtonsX = ItemsRectf.X + (ItemsRectf.Width / 2) - (brushButtonsWidth / 2);
            float brushButtonsY = tempY;
            float brushButtonsH = panelHeight;

            // If the row does not fit, it is squeezed into the free space. Each button's height
            // shrinks to freeSpace / count and the row is centred vertically in the panel row; for
            // example, free space 500 over 8 buttons gives a height of 62.5 and a Y of tempY +
            // 8.75.
            if (brushButtonsWidth > brushButtonsFreeSpace)
            {
                brushButtonsWidth = brushButtonsFreeSpace;
                brushButtonsH = brushButtonsFreeSpace / buttonsText.Count;
                brushButtonsX = rectCancel.X + rectCancel.Width + itemsMargin;
                brushButtonsY = tempY + (panelHeight - brushButtonsH) / 2;
            }

            var rectBrushbuttons = new Rectanglef(brushButtonsX, brushButtonsY, brushButtonsWidth, brushButtonsH);

            List<string> iconsPath = new List<string>();

            string pathStart = "Content/LiveBrushes/";
            for (int i = 0; i < buttonsText.Count; i++)
            {
                iconsPath.Add(pathStart + Particles[i] + "/Thumb.png");
            }

            // The initially highlighted button matches the effect the mask view was created with.
            int selIndex = LastSelectedIndex;
            SwitchBrushButtons = new UISwitchButtonView(Game, rectBrushbuttons, buttonsText, iconsPath, selIndex)
            {
                BorderThickness = 2 * PlatformSpec.Scale,
                CornerRadius = 1f,
                ThumbScale = 1.08f,
                MaxIconScale = 0.85f,
                TextScaleHeightRatio = 0.1f,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.TextAndIcon,
                BorderMode = BorderModes.Single,
                UnselectItemAfterMouseCaptureFinished = false,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIThumbColorDark,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColorDark,
                TextColor = PlatformSpec.UITextColor
            };
            SwitchBrushButtons.Initialize();
            Game.Components.Add(SwitchBrushButtons);
            SwitchBrushButtons.ItemSelected += SwitchBrushButtons_ItemSelected;

            #endregion

            #region SliderBrushAlpha

            // The three settings sliders are stacked upward from just above the button row:
            // opacity lowest, then hardness, then brush size on top.
            tempY -= (sliderHeight + sliderMargin);

            //SliderBrushAlpha
            var rectSliderBrushAlpha = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2f - sliderWidth / 2f, tempY, sliderWidth, sliderHeight);
            // The opacity range is 1..100, and the value is truncated to an int when it is read.
            SliderBrushAlpha = new UISliderView(Game, rectSliderBrushAlpha,
                   1, 100, BrushAlphaValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Opacity"),
                CornerRadius = 1f,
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
                CenterTextColor = PlatformSpec.UISliderTextColor,
            };
            SliderBrushAlpha.Initialize();
            Game.Components.Add(SliderBrushAlpha);
            // While any settings slider is dragged, the mask view is told to show the brush size.
            // Update also uses that flag to ignore touches.
            SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;

            #endregion

            #region sliderHardness

            tempY -= (sliderMargin + sliderHeight);

            var rectSlider = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2f - sliderWidth / 2f, tempY, sliderWidth, sliderHeight);
            SliderHardness = new UISliderView(Game, rectSlider,
                   0f, 1f, HardnessValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Hardness"),
                CornerRadius = 1f,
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
                CenterTextColor = PlatformSpec.UISliderTextColor,
            };
            SliderHardness.Initialize();
            Game.Components.Add(SliderHardness);
            SliderHardness.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderHardness.TouchCaptureFinished += Slider_TouchCaptureFinished;
            #endregion

            #region SliderBrushSize

            tempY -= (sliderMargin + sliderHeight);

            //sliderBrushSize
            var rectSliderbrushSize = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2f - sliderWidth / 2f, tempY, sliderWidth, sliderHeight);
            // The brush size range runs from SliderMinBrushSize (0.15) to 1.
            SliderBrushSize = new UISliderView(Game, rectSliderbrushSize,
                   SliderMinBrushSize, 1, BrushSizeValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Brush Size"),
                CornerRadius = 1f,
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
                CenterTextColor = PlatformSpec.UISliderTextColor,
            };
            SliderBrushSize.Initialize();
            Game.Components.Add(SliderBrushSize);
            SliderBrushSize.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushSize.TouchCaptureFinished += Slider_TouchCaptureFinished;
            #endregion

            //To ScaledRect
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            // Rectf and ItemsRectf are scaled only after every child rect has been built from
            // their unscaled values.
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);

            // Only the effect buttons, Next and Cancel slide in here; the other controls keep
            // their construction-time visibility.
            ComponentOpenAnimation();
            // The settings sliders stay disabled until SettingOpenAnimation is called.
            SliderBrushSize.Enabled = false;
            SliderHardness.Enabled = false;
            SliderBrushAlpha.Enabled = false;
            base.LoadContent();
        }

        /// <summary>
        /// Takes an unscaled rect and lays out Cancel, Ok, the function switch and the settings
        /// sliders again. Unlike LoadContent, the button row goes at the top of ItemsRectf here.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            ItemsRectf = new Rectanglef(
                 Padding.Left + rectf.X,
                 Padding.Top + rectf.Y,
                 rectf.Width - (Padding.Left + Padding.Right),
                 rectf.Height - (Padding.Top + Padding.Bottom));

            float panelHeight = PlatformSpec.PanelHeight;
            // The same horizontal rules as LoadContent apply, but Y is ItemsRectf.Y rather than
            // the bottom strip.
            var rectCancel = new Rectanglef(
                ItemsRectf.X - (panelHeight / 2) * CornerRadius,
                ItemsRectf.Y,
                panelHeight, panelHeight);
            CancelButton.ReSize(rectCancel);

            var rectOk = new Rectanglef(
                 ItemsRectf.X + ItemsRectf.Width - panelHeight,
                 ItemsRectf.Y,
                 panelHeight, panelHeight);
            OkButton.ReSize(rectOk);

            // The settings sliders are resized to the width of the function switch, which is three
            // panel heights.
            float topButtonsWidth = SwitchFuncButtons.LstTextItems.Count * panelHeight;
            var rectswitchFuncButtons = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2f - topButtonsWidth / 2, ItemsRectf.Y,
              topButtonsWidth, panelHeight);
            SwitchFuncButtons.ReSize(rectswitchFuncButtons);

            float sliderWidth = topButtonsWidth;
            float sliderHeight = PlatformSpec.SliderHeight;
            float sliderMargin = PlatformSpec.ItemsMargin;

            var rectbrushAlpha = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2f - sliderWidth / 2f,
                ItemsRectf.Y - sliderHeight - sliderMargin, sliderWidth, sliderHeight);
            SliderBrushAlpha.ReSize(rectbrushAlpha, false);

            // sliderMargin grows by one slider plus one margin per step. With Y 500, height 40 and
            // margin 10: opacity sits at 450, hardness at 400 and brush size at 350.
            sliderMargin += (PlatformSpec.ItemsMargin + sliderHeight);
            var rectHardness = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2f - sliderWidth / 2f,
                ItemsRectf.Y - sliderHeight - sliderMargin, sliderWidth, sliderHeight);
            SliderHardness.ReSize(rectHardness, false);

            sliderMargin += (PlatformSpec.ItemsMargin + sliderHeight);
            var rectBrushSize = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2f - sliderWidth / 2f,
                ItemsRectf.Y - sliderHeight - sliderMargin, sliderWidth, sliderHeight);
            SliderBrushSize.ReSize(rectBrushSize, false);

            // Scaling is applied last, as in LoadContent, so the child rects above are computed in
            // unscaled units.
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);
        }

        public UIButtonView OkButton { get; private set; }

        #region Animation 
        /// <summary>
        /// Starts a simultaneous scale and slide animation of this component. The scale pivots on
        /// Rectf's top-centre, and the slide is a translation added afterwards.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo,
           Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            // Once a disposing animation has started, any later request is ignored, so the close
            // sequence cannot be replaced.
            if (IsDisposing)
            {
                return;
            }

            // IsDisposing is never reset, so after this the component always ends in Unload.
            if (isDispose)
            {
                IsDisposing = true;
            }

            // Enabling the component keeps Update running, so ComponentAnimation can advance the
            // animation.
            Enabled = true;
            Visible = true;
            // Fresh animation objects replace any previous ones, so a call made during a running
            // animation restarts from the new values.
            TransformAnimation = new Vector2Animation();
            ScaleAnimation = new FloatAnimation();

            IsHide = isHide;
            IsDispose = isDispose;

            IsComponentAnimation = true;
            // Both animations share the same duration and delay, so they finish together.
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }

        /// <summary>
        /// Called from Update each frame while IsComponentAnimation is set. It turns the current
        /// animation values into MatrixComponentAnimation, and it also runs the end-of-animation
        /// actions.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                // The scale stays 0 when the scale animation is no longer running. That selects
                // the translation-only branch below.
                float scale = 0;
                if (ScaleAnimation.IsAnimation)
                {
                    scale = ScaleAnimation.Update(gameTime);
                }

                // Translate Rectf's top-centre to the origin, scale, move it back, then apply the
                // slide. With X 100, W 200, Y 50 and scale 0.8, the corner (100, 50) maps to (120,
                // 50) before the slide.
                if (scale != 0)
                {
                    var trans = TransformAnimation.Update(gameTime);

                    MatrixComponentAnimation =
                          Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
                          Matrix.CreateScale(new Vector3(scale, scale, 1)) *
                          Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) *
                          Matrix.CreateTranslation(new Vector3(trans.X, trans.Y, 0));
                }
                else
                {
                    // Only the translation is used here, with z set to 1; no scaling is applied.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
                }
            }
            else
            {
                // Runs once after the transform animation ends. It first clears the flag, so this
                // branch runs once per animation.
                IsComponentAnimation = false;
                if (IsHide)
                {
                    Enabled = false;
                    Visible = false;
                }

                // Unload removes the component from Game.Components. That is how a close sequence
                // removes the editor.
                if (IsDispose)
                {
                    Unload();
                }
            }
        }


        /// <summary>
        /// Each control starts scaled to 0 and pushed down by the screen height minus its own top,
        /// which places its top edge at the bottom of the screen. It then springs up to its
        /// laid-out place.
        /// </summary>
        void ComponentOpenAnimation()
        {

            SwitchBrushButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchBrushButtons.Rectf.Y), Vector2.Zero,
                 Duralation, Delay, false, false);

            BtnNext.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnNext.Rectf.Y), Vector2.Zero,
                 Duralation, Delay, false, false);

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero,
                 Duralation, Delay, false, false);
        }

        /// <summary>
        /// Closes the editor. SwitchFuncButtons.Visible tells which step's controls are showing.
        /// Those controls slide down and are disposed, while the other step's controls are unloaded
        /// at once.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float duralation = 0.4f;
            // The second step is showing, so its controls animate out.
            if (SwitchFuncButtons.Visible)
            {
                SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f,
                    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y),
                    duralation, Delay, true, true);

                // In demo mode Ok was never animated in, so it is unloaded directly.
                if (!IsDemo)
                {
                    OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f,
                        Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                        duralation, Delay, true, true);
                }
                else
                {
                    OkButton.Unload();
                }

                BtnPrevious.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f,
                    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnPrevious.Rectf.Y),
                    duralation, Delay, true, true);

                // Sliders that are closed through SettingCloseAnimation(true) unload at the end of
                // their animation; in the other branch they are unloaded at once.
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

                // These first-step controls are hidden during the second step, so they are removed
                // without animation.
                SwitchBrushButtons.Unload();
                SliderParticleScale.Unload();
                BtnNext.Unload();
                CancelButton.Unload();
            }
            else
            {
                // The first step is showing, so its four controls animate out with dispose set.
                SwitchBrushButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f,
                    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchBrushButtons.Rectf.Y),
                    duralation, Delay, true, true);
                SliderParticleScale.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f,
                    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderParticleScale.Rectf.Y),
                    duralation, Delay, true, true);
                BtnNext.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f,
                    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnNext.Rectf.Y),
                    duralation, Delay, true, true);
                CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f,
                    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                    duralation, Delay, true, true);

                // The second-step controls and the sliders are not on screen in this branch, so
                // they are unloaded at once.
                SwitchFuncButtons.Unload();
                OkButton.Unload();
                BtnPrevious.Unload();
                SliderBrushSize.Unload();
                SliderHardness.Unload();
                SliderBrushAlpha.Unload();
            }

            ImageParticleMaskView.FadeCloseAnimation();

            // The editor itself slides down and shrinks to 0.8 over 0.4 s. Since isDispose is
            // true, ComponentAnimation calls Unload when it finishes.
            SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f,
                    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y),
                    duralation, Delay, true, true);
        }


        /// <summary>
        /// Raises the three brush sliders from below the screen, using Duralation and Delay.
        /// </summary>
        void SettingOpenAnimation()
        {
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero,
                 Duralation, Delay, false, false);

            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                  0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), Vector2.Zero,
                  Duralation, Delay, false, false);

            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Vector2.Zero,
                 Duralation, Delay, false, false);
        }

        /// <summary>
        /// Slides the sliders down and hides them. They are disposed only when isDispose is true,
        /// which happens on the close path; switching modes keeps them for reuse.
        /// </summary>
        void SettingCloseAnimation(bool isDispose = false)
        {
            float duralation = 0.4f;

            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f,
                    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y),
                    duralation, Delay, true, isDispose);

            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f,
                    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y),
                    duralation, Delay, true, isDispose);

            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f,
                    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y),
                    duralation, Delay, true, isDispose);
        }

        /// <summary>
        /// Moves to the second step. Outgoing controls leave over 0.4 s with no delay and are
        /// hidden but kept.
        /// </summary>
        void NextAnimation()
        {
            float duralation = 0.4f;
            // Incoming controls wait 0.3 s, so they rise while the outgoing ones are in their last
            // 0.1 s.
            float delay = 0.3f;

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f,
                    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                    duralation, 0, true, false);

            SwitchBrushButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f,
                   Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchBrushButtons.Rectf.Y),
                   duralation, 0, true, false);

            BtnNext.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f,
                   Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnNext.Rectf.Y),
                   duralation, 0, true, false);

            // Previous and the function switch come up from the bottom into the place of Cancel
            // and the brush row.
            BtnPrevious.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                   new Vector2(0, PlatformSpec.RealResolution.Height - BtnPrevious.Rectf.Y), Vector2.Zero,
                   duralation, delay, false, false);

            SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                   new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero,
                   duralation, delay, false, false);

            // In demo mode Ok is never shown, so the second step offers only Previous.
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                    new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero,
                    duralation, delay, false, false);
            }
        }

        /// <summary>
        /// The mirror of NextAnimation: second-step controls leave without delay, and the
        /// first-step controls return after 0.3 s.
        /// </summary>
        void BackAnimation()
        {
            float duralation = 0.4f;
            float delay = 0.3f;

            BtnPrevious.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f,
                   Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnPrevious.Rectf.Y),
                   duralation, 0, true, false);

            SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f,
                  Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y),
                  duralation, 0, true, false);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f,
                    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                    duralation, 0, true, false);
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                  new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero,
                  duralation, delay, false, false);

            SwitchBrushButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                  new Vector2(0, PlatformSpec.RealResolution.Height - SwitchBrushButtons.Rectf.Y), Vector2.Zero,
                  duralation, delay, false, false);

            BtnNext.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                  new Vector2(0, PlatformSpec.RealResolution.Height - BtnNext.Rectf.Y), Vector2.Zero,
                  duralation, delay, false, false);
        }

        #endregion

        /// <summary>
        /// The order matters. The matrix animation advances before the IsDisposing check, so a
        /// close animation still finishes after input handling has stopped.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // IsComponentAnimation is true only while SetMatrixAnimation's animations are in
            // progress.
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }

            // Once closing starts, slider and touch handling stop for good.
            if (IsDisposing)
            {
                return;
            }

            // A slider change is pushed only while the slider is dragged or still animating its
            // thumb, and only when its value differs from the cached one.
            if (SliderParticleScale.IsTouchCaptured ||
                 SliderParticleScale.TAnimation.IsAnimation)
            {
                if (ParticleScaleValue != SliderParticleScale.Value)
                {
                    SliderParticleScaleChanged();
                }
            }

            if (SliderBrushSize.IsTouchCaptured ||
                    SliderBrushSize.TAnimation.IsAnimation)
            {
                if (BrushSizeValue != SliderBrushSize.Value)
                {
                    SliderBrushSizeChanged();
                }
            }

            if (SliderBrushAlpha.IsTouchCaptured ||
                   SliderBrushAlpha.TAnimation.IsAnimation)
            {
                // The int cache is compared with the float slider value. A value of 37.6, for
                // example, is stored as 37.
                if (BrushAlphaValue != SliderBrushAlpha.Value)
                {
                    SliderBrushAlphaChanged();
                }
            }

            if (SliderHardness.IsTouchCaptured ||
                 SliderHardness.TAnimation.IsAnimation)
            {
                if (HardnessValue != SliderHardness.Value)
                {
                    SliderHardnessChanged();
                }
            }


            // A touch collection is handled once for each new LoaddedEffects.TCollectionIndex, so
            // the same touches are not processed twice.
            if (TCollectionIndex == LoaddedEffects.TCollectionIndex)
            {
                return;
            }
            TCollectionIndex = LoaddedEffects.TCollectionIndex;
            TCollection = LoaddedEffects.TCollection;

            // Touches are ignored while a settings slider is being dragged, since that shows the
            // brush size, or while IsDontTouch is set.
            if (!ImageParticleMaskView.IsShowBrushSize && !IsDontTouch)
            {
                if (TCollection.Count > 0
                    && ImageParticleMaskView.PaintMode == PaintModes.Settings)
                {
                    // In Settings mode, a touch above the top settings slider less one margin,
                    // which is the brush-size slider, switches the function switch to Wipe.
                    if (TCollection[0].Position.Y < SliderBrushSize.Rectf.Y - PlatformSpec.ItemsMargin)
                    {
                        SwitchFuncButtons.SetSelectedIndex(1);
                    }
                }
            }
        }

        #region Update Events

        /// <summary>
        /// These two handlers are shared by the three settings sliders. They show the brush-size
        /// preview only while a drag is in progress.
        /// </summary>
        void Slider_TouchCaptureFinished(object sender, EventArgs e)
        {
            ImageParticleMaskView.IsShowBrushSize = false;
        }

        void Slider_TouchCaptureStarted(object sender, EventArgs e)
        {
            ImageParticleMaskView.IsShowBrushSize = true;
        }

        /// <summary>
        /// Caches the new scale first so that Update's comparison stops firing, then passes it on
        /// to the mask view.
        /// </summary>
        void SliderParticleScaleChanged()
        {
            ParticleScaleValue = SliderParticleScale.Value;
            ImageParticleMaskView.UpdateParticleScale(ParticleScaleValue);
        }

        /// <summary>
        /// Brush size and hardness are always sent together, so each change also resends the other
        /// cached value.
        /// </summary>
        void SliderBrushSizeChanged()
        {
            BrushSizeValue = SliderBrushSize.Value;
            ImageParticleMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        void SliderBrushAlphaChanged()
        {
            // The cast truncates the slider value; the mask view receives whole values from 1 to
            // 100.
            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            ImageParticleMaskView.SetBrushAlpha(BrushAlphaValue);
        }

        void SliderHardnessChanged()
        {
            HardnessValue = SliderHardness.Value;
            ImageParticleMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        /// <summary>
        /// Changes the effect only when the index differs from LastSelectedIndex, so reselecting
        /// the current button does nothing.
        /// </summary>
        void SwitchBrushButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            int selectedIndex = e.Index;

            if (selectedIndex != LastSelectedIndex)
            {
                LastSelectedIndex = selectedIndex;
                ImageParticleMaskView.ChangeParticleEffect(Particles[selectedIndex]);
            }
        }

        /// <summary>
        /// Applies a function switch choice to the mask view. Leaving Settings hides the sliders
        /// without disposing them.
        /// </summary>
        void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            // LastIndex 2 means Settings was the previous choice.
            if (e.Index != 2 && e.LastIndex == 2)
            {
                SettingCloseAnimation();
            }

            // Any index other than 0, 1 or 2 leaves the paint mode unchanged.
            switch (e.Index)
            {
                case 0:
                    ImageParticleMaskView.PaintMode = PaintModes.Move;
                    break;
                case 1:
                    ImageParticleMaskView.PaintMode = PaintModes.Eraser;
                    break;
                case 2:
                    ImageParticleMaskView.PaintMode = PaintModes.Settings;
                    SettingOpenAnimation();
                    break;
            }
        }

        /// <summary>
        /// Enters the second step and then reapplies the current switch index. This is needed
        /// because Previous set the mask view to Paint mode.
        /// </summary>
        void BtnNext_Clicked(object sender, EventArgs e)
        {
            NextAnimation();

            // No LastIndex is set here, so the Settings-close branch in the handler does not run
            // from this call.
            SwitchFuncButtons_ItemSelected(this, new ItemSelectedEventArgs() { Index = SwitchFuncButtons.SelectedIndex });
        }

        /// <summary>
        /// Returns to the first step. The mask view goes back to Paint mode with its mask cleared
        /// to white.
        /// </summary>
        void BtnPrevious_Clicked(object sender, EventArgs e)
        {
            // Moves the switch off Settings, index 2, to Wipe before leaving.
            if (SwitchFuncButtons.SelectedIndex == 2)
            {
                SwitchFuncButtons.SetSelectedIndex(1);
            }

            // Saving happens before the particles are cleared; otherwise the save would lose them.
            if (IsSaveResultAfterBack)
            {
                ImageParticleMaskView.SaveResult();
                ImageParticleMaskView.ClearParticles();
            }

            ImageParticleMaskView.PaintMode = PaintModes.Paint;
            ImageParticleMaskView.ClearMask(Color.White);

            BackAnimation();

            bool isForce = false;
            // A system back key arrives as SystemBackKeyPressed. When it asks for a forced exit,
            // Cancel is also fired after the back step, which closes the editor.
            var sysEvArgs = e as SystemBackKeyPressed;
            if (sysEvArgs != null)
            {
                isForce = sysEvArgs.IsForceExit;
            }
            if (isForce)
            {
                CancelButton.FireButtonClicked(false);
            }
        }

        /// <summary>
        /// Discards the result and particles and resets to the first effect. In demo mode it also
        /// marks the demo as finished.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;
            }

            ImageParticleMaskView.ClearResult();
            ImageParticleMaskView.ClearParticles();

            int index = 0;
            var old = SwitchBrushButtons.SelectedIndex;
            SwitchBrushButtons.SetSelectedIndex(index);
            // The handler is called directly so the effect change happens even if SetSelectedIndex
            // raises no event. If LastSelectedIndex is already 0, the handler changes nothing.
            SwitchBrushButtons_ItemSelected(this, new ItemSelectedEventArgs() { Index = index, LastIndex = old });
        }

        /// <summary>
        /// Cancel discards the result before closing, while Ok saves it.
        /// </summary>
        void CancelButton_Clicked(object sender, EventArgs e)
        {
            ImageParticleMaskView.ClearResult();
            // Unsubscribing means later Cancel clicks during the close animation do not start a
            // second close.
            CancelButton.Clicked -= CancelButton_Clicked;

            ComponentCloseAnimation();
        }

        /// <summary>
        /// Ok saves the mask view result before closing.
        /// </summary>
        void OkButton_Clicked(object sender, EventArgs e)
        {
            ImageParticleMaskView.SaveResult();
            // Unsubscribing means later Ok clicks during the close animation do not start a second
            // close.
            OkButton.Clicked -= OkButton_Clicked;

            ComponentCloseAnimation();
        }
        #endregion

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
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
        /// This is the final teardown, reached from ComponentAnimation once a disposing animation
        /// ends. It expects Text2dPoint to exist, so it can run only once after LoadContent.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            // Removing the component from Game.Components stops further Update and Draw calls from
            // the game.
            Game.Components.Remove(this);

            if (TransformAnimation != null)
            {
                TransformAnimation.Unload();
            }

            if (ScaleAnimation != null)
            {
                ScaleAnimation.Unload();
            }

            // The 1x1 texture created in LoadContent is released here.
            Text2dPoint.Dispose();
            Text2dPoint = null;

            // The component is disposed after it has been removed from the game.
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
