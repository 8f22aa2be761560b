/*
 * Lets the user change the vibrance of a source image through a shader, and paint a mask that
 * limits where the change shows. The image sits above a panel of sliders and switches that slide
 * in from the bottom of the screen. LoadContent renders a first shaded copy, builds the mask view
 * and every control, adds them to the game, and replays the starting function choice. While the
 * vibrance slider moves, Update flags the preview and Draw paints the shaded image itself with the
 * mask view hidden; on release the shaded texture is rebuilt and the mask view comes back.
 * Settings sliders feed brush size, hardness and opacity to the mask view, and Ok or Cancel start
 * a close animation that ends in Unload.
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
    /// <summary>
    /// The constructor gives this component DrawOrder 0 and LoadContent gives the mask view 1 and
    /// the controls 3, so this component draws first and the controls land above whatever it draws.
    /// IsDemo and IsDisposeSourceAfterUnload are read in LoadContent, which the base Initialize
    /// runs, so they only take effect if set before the component is initialized.
    /// </summary>
    public class VibranceComp : DrawableGameComponent
    {
        #region Properties

        SpriteBatch SBatch;

        UISwitchView SwitchFuncButtons;
        UISliderView SliderHardness;
        UISliderView SliderBrushSize;
        UISliderView SliderBrushAlpha;
        UISliderView SliderVibrance;
        UISwitchButtonView SwitchMaskButtons;

        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }
        UIImageMaskView ImageMaskView;

        UITextModBigIcon TextView;
        /// <summary>
        /// Duration passed to each opening animation and to the hint bounce; the close animations
        /// shadow it with a local 0.4.
        /// </summary>
        float Duralation = 1;

        public bool IsDisposing { get; private set; }

        /// <summary>
        /// Target that the whole-image shaded copy is rendered into. It has the source's size and
        /// is the same object handed to the mask view as both of its effect textures, so each
        /// ApplyEffect repaints it in place.
        /// </summary>
        RenderTarget2D Text2DEff;
        /// <summary>
        /// Strip of BGComp.Text2dBlur below the control area, captured once by LoadBgClip and drawn
        /// over the live preview by DrawEffect.
        /// </summary>
        RenderTarget2D Rt2dBgClip;

        Texture2D Text2DSource;
        /// <summary>
        /// A 1×1 texture filled in LoadContent. It is stretched into the strip behind the value
        /// text, and ApplyEffect uses it as a one-texel mask, so the mask sample is the same at
        /// every pixel of the image.
        /// </summary>
        Texture2D Text2dPoint;

        Effect EffVibrance;
        /// <summary>
        /// True while Draw must paint the shaded preview itself. Touch start and each value change
        /// set it; SliderVibrance_TouchCaptureFinished clears it, and Update calls that handler
        /// once this is true and the slider is no longer held.
        /// </summary>
        public bool IsApplyEffectInDraw { get; private set; }
        SpriteFont Font;
        FloatAnimation StartFromHereAnimation;
        /// <summary>
        /// Ratio passed to PaintView.GetBrushSize for the smallest allowed brush: this one in demo
        /// mode, the next one otherwise. See the brush size mapping in LoadContent.
        /// </summary>
        float BrushSizeMinRatioForDemo = 40;
        float BrushSizeMinRatio = 100;
        float Delay;

        /// <summary>
        /// Brush size as a 0–1 position. LoadContent remaps it into the slider's [minSizeRatio, 1]
        /// range before the first UpdateBrush.
        /// </summary>
        float BrushSizeValue = 0.9f;
        /// <summary>
        /// Brush opacity on SliderBrushAlpha's 1–100 scale, kept as an int, so fractional slider
        /// values are cut off.
        /// </summary>
        int BrushAlphaValue = 5;
        /// <summary>
        /// Last drawing function chosen (0 Move, 1 Paint, 2 Eraser). Choosing Settings never
        /// overwrites it, so a touch above the settings panel can restore it.
        /// </summary>
        int LastSelectedIndex;
        bool IsDrawValues;
        /// <summary>
        /// Chooses between two mask workflows. When true, the mask buttons are shown, the settings
        /// panel closes at the mask buttons and the function switch starts on 2. When false, the
        /// mask view previews on touch, the mask buttons stay hidden and the switch starts on 1.
        /// </summary>
        bool IsStaticTexture = true;
        public float CornerRadius = PlatformSpec.ItemsCornerRadius;
        float VibranceValue;
        float HardnessValue;

        Vector2 Center;
        TouchCollection TCollection;
        /// <summary>
        /// Localized vibrance label, and the label-plus-percentage text drawn over the image while
        /// the slider is held.
        /// </summary>
        string StringLczVibrance, DrawValues;
        Vector2 FullTextSize;
        float TextScale;
        Vector2 textSize;
        Vector2 TextSizeOrigin;
        /// <summary>
        /// Screen Y above which a touch closes the settings panel: the top of the highest settings
        /// control minus one margin.
        /// </summary>
        float CloseSettingsY;
        public bool IsDemoFinished;
        public bool IsDemo;
        bool _IsDontTouch;
        /// <summary>
        /// When true, Update skips the touch check that closes the settings panel.
        /// </summary>
        public bool IsDontTouch
        {
            get => _IsDontTouch;
            set
            {
                _IsDontTouch = value;
            }
        }

        public bool IsDisposeSourceAfterUnload;
        /// <summary>
        /// Component bounds. They stay in the units given to the constructor until the end of
        /// LoadContent, then are multiplied by PlatformSpec.Scale; GetRectf divides them back.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        public Margin Padding = new Margin();

        /// <summary>
        /// Top of the bottom control row (function switch, Ok and Cancel), in unscaled units: the
        /// padded bottom minus one panel, one slider and two margins, which leaves room for the
        /// vibrance slider beneath. Example: bottom 1000, panel 60, slider 40, margin 10 gives 1000
        /// − 120 = 880.
        /// </summary>
        float ComponentsStartY;

        /// <summary>
        /// Top-left of Rt2dBgClip on screen, in scaled pixels; LoadBgClip also uses it as the
        /// upward shift when rendering the clip.
        /// </summary>
        Vector2 BgPos;

        /// <summary>
        /// The hint bounce restarts until StartFromHereDialogShowIndex passes this maximum. With
        /// 50, the hint fades on the 51st finished cycle.
        /// </summary>
        int StartFromHereDialogShowMax = 50;
        int StartFromHereDialogShowIndex;
        #endregion

        #region Init
        /// <summary>
        /// Last touch-frame counter read from LoaddedEffects. Update handles touches only when it
        /// changes, so each touch frame is handled once; −1 makes the first frame count.
        /// </summary>
        int TCollectionIndex = -1;
        /// <summary>
        /// Only stores the bounds and the source; everything else waits for LoadContent. The ref
        /// texture is copied into a field, so reassigning the caller's variable later is not seen
        /// here.
        /// </summary>
        public VibranceComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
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
        /// Returns Rectf in the caller's units by dividing each part by PlatformSpec.Scale. It
        /// matches the constructor's input only after LoadContent or ReSize has scaled Rectf.
        /// Example: Rectf.X 300 with Scale 1.5 gives 200.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale,
                Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Builds in dependency order. The font, 1×1 texture and effect target come before
        /// ApplyEffect, the mask view comes before the brush math that queries its PaintView, then
        /// the controls. Rectf is scaled last because every child rectangle here is computed in
        /// unscaled units.
        /// </summary>
        protected override void LoadContent()
        {
            //Load graphics

            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Font = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);

            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // Writing the int −1 sets every bit of the single texel.
            Text2dPoint.SetData(new[] { -1 });

            StringLczVibrance = Strings.GetString("Vibrance");
            // ItemsRectf is Rectf shrunk by Padding on each side; every layout value below is
            // measured inside it.
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right),
                Rectf.Height - (Padding.Top + Padding.Bottom));

            float SwitchFuncButtonsItemHeight = PlatformSpec.PanelHeight;

            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (PlatformSpec.PanelHeight +
                PlatformSpec.SliderHeight + PlatformSpec.ItemsMargin * 2);

            //Load Effects
            EffVibrance = LoaddedEffects.Vibrance;
            Text2DEff = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height);

            // First shaded copy at VibranceValue 0, so Text2DEff has content before the mask view
            // that shows it is built.
            ApplyEffect(ref Text2DSource);

            // The image area runs from the top of ItemsRectf down to one margin above the control
            // row.
            Rectanglef ImageRctf = new(ItemsRectf.X, ItemsRectf.Y, ItemsRectf.Width,
                ComponentsStartY - ItemsRectf.Y - PlatformSpec.ItemsMargin);

            float MaxBrushSizeRatio = 6;
            ImageMaskView = new UIImageMaskView(Game, ImageRctf, ref Text2DSource, ref Text2DEff,
                ref Text2DEff, IsStaticTexture ? Color.White : Color.Black, HardnessValue, BrushSizeValue)
            {
                IsShowBrushSizeAfterLoaded = false,
                IsDisposeSourceAfterUnload = this.IsDisposeSourceAfterUnload,
                IsPaintViewVisible = false,
                IsStaticTexture = IsStaticTexture,
                IsShowBrushSizeValue = true,
                IsInitWithFadeAnimation = true,
                BgColor = Color.Blue,
                ControlBgColor = Color.Transparent,
                BrushColor = Color.White,
                MinScale = 1,
                MaxScale = PlatformSpec.MaxScale,
                FadeAnimDuralation = 1,
                IsShowBrushCursor = true,
                IsShowBrushSize = false,
                IsShowPreview = false,
                IsShowPreviewOnTouch = !IsStaticTexture,
                PaintViewMaxSize = PlatformSpec.PaintViewMaxSize,
                MaxBrushSizeRatio = MaxBrushSizeRatio,
                BrushAlpha = BrushAlphaValue
            };
            // The mask view is added to the game before Initialize, and IsDontTouch is set so it
            // ignores touches until SliderVibrance_TouchCaptureFinished reveals the function
            // switch and clears it.
            Game.Components.Add(ImageMaskView);
            ImageMaskView.IsDontTouch = true;
            ImageMaskView.Initialize();
            ImageMaskView.DrawOrder = 1;
            // Brush size mapping. minSizeRatio is the brush at ratio 100 (40 in demo) divided by
            // the brush at ratio 6, and the 0–1 value is mapped into [minSizeRatio, 1]. Example:
            // if that quotient is 0.2, the default 0.9 becomes 0.2 + 0.8 × 0.9 = 0.92.
            // SliderBrushSize later uses the same bounds.
            float MinBrushSize = ImageMaskView.PaintView.GetBrushSize(MaxBrushSizeRatio);
            float AddedRatio = IsDemo ? BrushSizeMinRatioForDemo : BrushSizeMinRatio;
            float minSizeRatio = ImageMaskView.PaintView.GetBrushSize(AddedRatio) / MinBrushSize;
            float NormalizedBrushValue = minSizeRatio + (1 - minSizeRatio) * BrushSizeValue;
            BrushSizeValue = NormalizedBrushValue;

            //Buttons
            Rectanglef CancelButtonRectf = new(ItemsRectf.X + (-SwitchFuncButtonsItemHeight / 2) * CornerRadius,
                     ComponentsStartY, SwitchFuncButtonsItemHeight, SwitchFuncButtonsItemHeight);
            // Cancel sits at the left of the control row, pulled left by half its height times
            // CornerRadius; with height 60 and radius 0.5 that is 15 units. It starts disabled and
            // hidden, and ComponentOpenAnimation starts its slide-in.
            CancelButton = new UIButtonView(Game, CancelButtonRectf,
                 SwitchModes.Icon, "Content/ComponentIcons/Cancel.png", null,
                 ButtonContentModes.OnlyIconPaint18x18, "")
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
            // CancelButton_Clicked detaches this handler when it runs.
            CancelButton.Clicked += CancelButton_Clicked;

            // Ok is flush with the right edge of the padded area, on the same row as Cancel.
            Rectanglef OkButtonRectf = new(ItemsRectf.X + ItemsRectf.Width - (SwitchFuncButtonsItemHeight),
                ComponentsStartY, SwitchFuncButtonsItemHeight, SwitchFuncButtonsItemHeight);
            OkButton = new UIButtonView(Game, OkButtonRectf,
                 SwitchModes.Icon, "Content/ComponentIcons/Ok.png", null,
                 ButtonContentModes.OnlyIconPaint18x18, "")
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

            // Text and icons are matched by index, and this order must match the cases in
            // SwitchFuncButtons_ItemSelected.
            List<string> lstText = new()
            {
                Strings.GetString("Move"),
                Strings.GetString("Apply"),
                Strings.GetString("Wipe"),
                Strings.GetString("Settings")
            };

            List<string> lstIcons = new()
            {
               "Content/ComponentIcons/MultiTouch.png",
               "Content/ComponentIcons/Apply.png",
               "Content/ComponentIcons/Wipe.png",
               "Content/ComponentIcons/CompSettings.png"
            };

            // The switch is one panel wide per entry and centered; with four entries and panel 60
            // it is 240 wide. That width is also reused as every slider's width.
            float SwitchFuncWidth = lstText.Count * SwitchFuncButtonsItemHeight;
            Rectanglef SwitchButtonsRectf = new(ItemsRectf.X + ItemsRectf.Width / 2 - SwitchFuncWidth / 2,
                ComponentsStartY, SwitchFuncWidth, SwitchFuncButtonsItemHeight);
            // Starting function: 1 normally, 2 when IsStaticTexture. It is passed to the switch
            // and replayed into SwitchFuncButtons_ItemSelected at the end of LoadContent.
            int mode = 1;
            if (IsStaticTexture)
            {
                mode = 2;
            }

            SwitchFuncButtons = new UISwitchView(
                Game, SwitchButtonsRectf, lstText, lstIcons, mode)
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
            // The function switch stays disabled and hidden until the first vibrance release after
            // a touch slides it in.
            SwitchFuncButtons.Initialize();
            SwitchFuncButtons.DrawOrder = 3;
            Game.Components.Add(SwitchFuncButtons);
            SwitchFuncButtons.Enabled = false;
            SwitchFuncButtons.Visible = false;
            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;

            //Vibrance
            float SliderWidth = SwitchFuncWidth;
            float SliderHeight = PlatformSpec.SliderHeight;
            // The vibrance slider sits one panel plus one margin below ComponentsStartY, in the
            // space that ComponentsStartY reserved.
            float SliderY = ComponentsStartY + SwitchFuncButtonsItemHeight + PlatformSpec.ItemsMargin;
            Rectanglef SliderVibranceRectf = new(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2,
                SliderY, SliderWidth, SliderHeight);
            // Range 0–1, starting at VibranceValue. Only TouchCaptureStarted is subscribed; Update
            // polls both the value and the release.
            SliderVibrance = new UISliderView(Game, SliderVibranceRectf, 0, 1,
                VibranceValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Vibrance"),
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
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderVibrance.Initialize();
            SliderVibrance.DrawOrder = 3;
            Game.Components.Add(SliderVibrance);

            SliderVibrance.TouchCaptureStarted += SliderVibrance_TouchCaptureStarted;

            // This animation only times the hint; its Finished handler runs the bounce and the
            // restart.
            StartFromHereAnimation = new FloatAnimation();
            bool FadeInReverse = true;
            float FadeAnimDuralation = 0.5f;
            float FadeAnimDelay = 0;
            // The hint's width scales with PlatformSpec.AddFitScale and its height comes from the
            // width by a fixed divisor. It sits half a margin above the vibrance slider.
            float width = 200 * PlatformSpec.AddFitScale;
            float height = width / 6.5494f;

            Rectanglef TextRectf = new(ItemsRectf.X + ItemsRectf.Width / 2 - width / 2,
               SliderY - (height + PlatformSpec.ItemsMargin / 2), width, height);

            TextView = new UITextModBigIcon(Game, TextRectf, SwitchModes.TextAndIcon,
                "Content/ComponentIcons/StartHereDialog2.png", ButtonContentModes.Vertical, Strings.GetString("StartFromHere"))
            {
                IsInitWithFadeAnimation = FadeInReverse,
                FadeAnimDuralation = FadeAnimDuralation,
                FadeAnimDelay = FadeAnimDelay,
                CornerRadius = 0.5f,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.65f,
                MaxIconHeightRatio = 1,
                MaxIconWidthRatio = 1,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = Color.Transparent,
                BorderColor = Color.Transparent,
            };
            TextView.DrawOrder = 100;

            TextView.Initialize();
            TextView.DrawOrder = 3;
            Game.Components.Add(TextView);

            // In demo mode the hint is hidden and its timer does not start until Clean runs;
            // otherwise a 2-unit elastic run starts now.
            if (IsDemo)
            {
                TextView.Visible = false;
            }
            else
            {
                StartFromHereAnimation.Init(0, 1, Elastic.EaseInOut, 2, false, false, 0);
            }

            StartFromHereAnimation.Finished += StartFromHereAnimation_Finished;


            // Settings controls stack upward from ComponentsStartY. SliderY grows by one slider
            // plus one margin per row, and each row's top is ComponentsStartY − SliderHeight −
            // SliderY. Example with slider 40, margin 10, panel 60: Opacity at −50, Hardness at
            // −100, Brush Size at −150, then the mask buttons after a panel-sized step at −220,
            // ending one margin above Brush Size.
            SliderY = PlatformSpec.ItemsMargin;
            Rectanglef SliderBrushAlphaRectf = new(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2,
                ComponentsStartY - SliderHeight - SliderY, SliderWidth, SliderHeight);
            // Opacity runs from 1 to 100. Like the other two settings sliders, it shows the brush
            // size preview while held.
            SliderBrushAlpha = new UISliderView(Game, SliderBrushAlphaRectf, 1,
                100, BrushAlphaValue)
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
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderBrushAlpha.Initialize();
            SliderBrushAlpha.DrawOrder = 3;
            Game.Components.Add(SliderBrushAlpha);

            SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;

            SliderY += SliderHeight + PlatformSpec.ItemsMargin;
            Rectanglef SliderHardnessRectf = new(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2,
               ComponentsStartY - SliderHeight - SliderY, SliderWidth, SliderHeight);
            SliderHardness = new UISliderView(Game, SliderHardnessRectf, 0, 1,
                HardnessValue)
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
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderHardness.Initialize();
            SliderHardness.DrawOrder = 3;
            Game.Components.Add(SliderHardness);

            SliderHardness.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderHardness.TouchCaptureFinished += Slider_TouchCaptureFinished;

            SliderY += SliderHeight + PlatformSpec.ItemsMargin;
            Rectanglef SliderBrushSizeRectf = new(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2,
                ComponentsStartY - SliderHeight - SliderY, SliderWidth, SliderHeight);
            // The lower bound is minSizeRatio, so the slider cannot go below the smallest allowed
            // brush.
            SliderBrushSize = new UISliderView(Game, SliderBrushSizeRectf, minSizeRatio, 1, BrushSizeValue)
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
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderBrushSize.Initialize();
            SliderBrushSize.DrawOrder = 3;
            Game.Components.Add(SliderBrushSize);

            SliderBrushSize.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushSize.TouchCaptureFinished += Slider_TouchCaptureFinished;

            // Sends the remapped size and the starting hardness once, because the slider handlers
            // only fire when a value changes.
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);

            //SwitchMask
            SliderY += SwitchFuncButtonsItemHeight + PlatformSpec.ItemsMargin;
            Rectanglef SwitchMaskButtonsRectf = new(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2,
                ComponentsStartY - SliderHeight - SliderY, SliderWidth, SwitchFuncButtonsItemHeight);
            List<string> lstText1 = new()
            {
                Strings.GetString("Invert"),
                Strings.GetString("Clear"),
                Strings.GetString("Fill")
            };

            List<string> lstIcons1 = new()
            {
               "Content/ComponentIcons/Invert.png",
               "Content/ComponentIcons/Clear.png",
               "Content/ComponentIcons/Fill.png"
            };

            SwitchMaskButtons = new UISwitchButtonView(
                Game, SwitchMaskButtonsRectf, lstText1, lstIcons1, -1)
            {
                BorderThickness = 1 * PlatformSpec.Scale,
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
            SwitchMaskButtons.DrawOrder = 3;
            Game.Components.Add(SwitchMaskButtons);
            SwitchMaskButtons.ItemSelected += SwitchMaskButtons_ItemSelected;

            // Without a static texture the mask buttons stay hidden, so the settings panel ends at
            // the brush size slider instead.
            if (!IsStaticTexture)
            {
                SwitchMaskButtons.Enabled = false;
                SwitchMaskButtons.Visible = false;
                CloseSettingsY = SliderBrushSize.Rectf.Y - PlatformSpec.ItemsMargin;
            }
            else
                CloseSettingsY = SwitchMaskButtons.Rectf.Y - PlatformSpec.ItemsMargin;

            // Scaled only now, after every child rectangle above was built from unscaled values;
            // Center and the later drawing use the scaled bounds.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + (ItemsRectf.Width / 2), ItemsRectf.Y + (ItemsRectf.Height / 2));

            // LoadBgClip needs SBatch and the unscaled ComponentsStartY, which it scales itself.
            LoadBgClip();
            ComponentOpenAnimation();

            // Settings controls start disabled; SettingOpenAnimation brings them in when function
            // 3 is chosen.
            SwitchMaskButtons.Enabled = false;
            SliderBrushSize.Enabled = false;
            SliderHardness.Enabled = false;
            SliderBrushAlpha.Enabled = false;

            // Replays the starting selection with LastIndex −1, so the mask view gets its
            // PaintMode and LastSelectedIndex is set without running the settings close.
            SwitchFuncButtons_ItemSelected(null, new ItemSelectedEventArgs
            {
                Index = mode,
                LastIndex = -1
            });
            base.LoadContent();
        }

        /// <summary>
        /// Captures BGComp.Text2dBlur, scaled to the real resolution, for the screen area below one
        /// margin above the control row. Drawing it shifted up by BgPos puts screen Y = height at
        /// the target's origin. Example: ComponentsStartY 880, margin 10 and Scale 2 give a strip
        /// from 1740 to the screen bottom.
        /// </summary>
        void LoadBgClip()
        {
            float height = (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale;

            float w = PlatformSpec.RealResolution.Width;
            float h = PlatformSpec.RealResolution.Height - height;

            Vector2 scale = new Vector2(PlatformSpec.RealResolution.Width / BGComp.Text2dBlur.Width,
                PlatformSpec.RealResolution.Height / BGComp.Text2dBlur.Height);

            BgPos = new Vector2(0, height);

            Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)w, (int)h);

            GraphicsDevice.SetRenderTarget(Rt2dBgClip);

            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.FrontToBack, PlatformSpec.BlendState);
            SBatch.Draw(BGComp.Text2dBlur, -BgPos, null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            SBatch.End();

            // Restores the back buffer so later drawing in the frame does not land in the clip.
            GraphicsDevice.SetRenderTarget(null);

        }

        /// <summary>
        /// Each finished cycle raises the counter. Once past StartFromHereDialogShowMax the hint
        /// fades and the loop stops; otherwise a 4-unit linear timer restarts and the hint bounces
        /// up from one own height below, scaling from 0.95 to 1.
        /// </summary>
        void StartFromHereAnimation_Finished(object sender, EventArgs e)
        {
            StartFromHereDialogShowIndex++;
            if (StartFromHereDialogShowIndex > StartFromHereDialogShowMax)
            {
                TextView.FadeCloseAnimation();
                return;
            }
            StartFromHereAnimation.Init(0, 1, Linear.EaseNone, 4, false, false, 0);
            TextView.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.95f, 1,
                new Vector2(0, TextView.Rectf.Height), Vector2.Zero, Duralation, Delay);

        }
        #endregion

        #region Layout

        /// <summary>
        /// Lays out the controls again for new unscaled bounds. Unlike LoadContent, the padded top
        /// of rectf is the control row: buttons and function switch at ItemsRectf.Y, the vibrance
        /// slider one panel and margin below, and the settings stacked upward above with the same
        /// SliderY steps. The mask view and the background clip are left as they were, and Rectf
        /// and ItemsRectf are scaled at the end.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            ItemsRectf = new Rectanglef(Padding.Left + rectf.X, Padding.Top + rectf.Y,
                rectf.Width - (Padding.Left + Padding.Right),
                rectf.Height - (Padding.Top + Padding.Bottom));

            float SwitchFuncButtonsItemHeight = PlatformSpec.PanelHeight;

            Rectanglef CancelButtonRectf = new(ItemsRectf.X + (-SwitchFuncButtonsItemHeight / 2) * CornerRadius,
                     ItemsRectf.Y, SwitchFuncButtonsItemHeight, SwitchFuncButtonsItemHeight);

            CancelButton.ReSize(CancelButtonRectf);

            Rectanglef OkButtonRectf = new(ItemsRectf.X + ItemsRectf.Width - (SwitchFuncButtonsItemHeight),
                ItemsRectf.Y, SwitchFuncButtonsItemHeight, SwitchFuncButtonsItemHeight);

            OkButton.ReSize(OkButtonRectf);

            float SwitchFuncWidth = SwitchFuncButtons.LstTextItems.Count * SwitchFuncButtonsItemHeight;
            Rectanglef SwitchButtonsRectf = new(ItemsRectf.X + ItemsRectf.Width / 2 - SwitchFuncWidth / 2,
                ItemsRectf.Y, SwitchFuncWidth, SwitchFuncButtonsItemHeight);

            SwitchFuncButtons.ReSize(SwitchButtonsRectf);

            float SliderWidth = SwitchFuncWidth;
            float SliderHeight = PlatformSpec.SliderHeight;
            Rectanglef SliderVibranceRectf = new(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2,
                ItemsRectf.Y + SwitchFuncButtonsItemHeight + PlatformSpec.ItemsMargin, SliderWidth, SliderHeight);
            SliderVibrance.ReSize(SliderVibranceRectf, false);
            float SliderY = PlatformSpec.ItemsMargin;

            Rectanglef SliderBrushAlphaRectf = new(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2,
                ItemsRectf.Y - SliderHeight - SliderY, SliderWidth, SliderHeight);
            SliderBrushAlpha.ReSize(SliderBrushAlphaRectf, false);

            SliderY += SliderHeight + PlatformSpec.ItemsMargin;
            Rectanglef SliderHardnessRectf = new(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2,
               ItemsRectf.Y - SliderHeight - SliderY, SliderWidth, SliderHeight);
            SliderHardness.ReSize(SliderHardnessRectf, false);

            SliderY += SliderHeight + PlatformSpec.ItemsMargin;
            Rectanglef SliderBrushSizeRectf = new(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2,
                ItemsRectf.Y - SliderHeight - SliderY, SliderWidth, SliderHeight);
            SliderBrushSize.ReSize(SliderBrushSizeRectf, false);

            SliderY += SwitchFuncButtonsItemHeight + PlatformSpec.ItemsMargin;
            Rectanglef SwitchMaskButtonsRectf = new(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2,
               ItemsRectf.Y - SliderHeight - SliderY, SliderWidth, SwitchFuncButtonsItemHeight);
            SwitchMaskButtons.ReSize(SwitchMaskButtonsRectf);

            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + (ItemsRectf.Width / 2), ItemsRectf.Y + (ItemsRectf.Height / 2));
        }
        #endregion

        #region Animations

        /// <summary>
        /// Starts this component's own move and scale animation, which ComponentAnimation plays
        /// from Update; enabling the component keeps Update running. Once a dispose animation has
        /// started, later calls return at once, so nothing can replace the close. isHide hides the
        /// component at the end and isDispose calls Unload. Scale and move share the duration and
        /// delay.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo,
                      float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing)
                return;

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

        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;
        bool IsHide;
        bool IsDispose;
        /// <summary>
        /// Transform built each frame by ComponentAnimation, exposed for readers.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;
        /// <summary>
        /// Builds the frame's transform while TransformAnimation runs. With a nonzero scale it
        /// scales about the top-center of Rectf: move that point to the origin, scale, move it
        /// back, then add the offset v. A scale of 0, which includes the case where ScaleAnimation
        /// has already stopped, gives the offset alone. When the move ends, it clears
        /// IsComponentAnimation and applies the hide or dispose that SetMatrixAnimation asked for.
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
                    Vector2 v = TransformAnimation.Update(gameTime);
                    MatrixComponentAnimation =
                          Matrix.CreateTranslation(new Vector3(-(Rectf.X + (Rectf.Width / 2)),
                          -(Rectf.Y), 0)) *
                          Matrix.CreateScale(new Vector3(Scale, Scale, 1))
                          * Matrix.CreateTranslation(new Vector3(Rectf.X + (Rectf.Width / 2), Rectf.Y, 0))
                          * Matrix.CreateTranslation(new Vector3(v.X, v.Y, 0));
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
        /// Slides Ok (not in demo), Cancel and the vibrance slider up while scaling them from 0 to
        /// 1. The start offset, screen height minus each control's Y, puts its top at the screen
        /// bottom.
        /// </summary>
        void ComponentOpenAnimation()
        {
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                 Vector2.Zero, Duralation, Delay);
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                Vector2.Zero, Duralation, Delay);

            SliderVibrance.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderVibrance.Rectf.Y),
                Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        /// Closes everything. Each enabled child slides down and shrinks to 0.8 with hide and
        /// dispose; a child that is not enabled is unloaded at once. Settings controls animate out
        /// and are disposed if function 3 is open, and are unloaded directly otherwise. Last, the
        /// component starts its own close, which sets IsDisposing right away, so Update stops
        /// handling sliders and touches until Unload.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float Duralation = 0.4f;
            if (TextView.Enabled)
            {
                TextView.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
                                                   new Vector2(0, PlatformSpec.RealResolution.Height - TextView.Rectf.Y), Duralation, Delay, true, true);
            }
            else
            {
                TextView.Unload();
            }

            if (SwitchFuncButtons.Enabled)
            {
                SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
                                                   new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Duralation, Delay, true, true);
            }
            else
            {
                SwitchFuncButtons.Unload();
            }

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
                                                       new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Duralation, Delay, true, true);
            }
            else
            {
                OkButton.Unload();
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
                new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Duralation, Delay, true, true);

            SliderVibrance.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
                                               new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Duralation, Delay, true, true);

            ImageMaskView.FadeCloseAnimation();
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

            SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
                                    new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), Duralation, Delay, true, true);
        }

        /// <summary>
        /// Slides the settings sliders up from the screen bottom, scaling from 0 to 1; the mask
        /// buttons join only when IsStaticTexture.
        /// </summary>
        private void SettingOpenAnimation()
        {
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y),
                Vector2.Zero, Duralation, Delay);

            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y),
                Vector2.Zero, Duralation, Delay);

            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y),
                Vector2.Zero, Duralation, Delay);

            if (IsStaticTexture)
            {
                SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                    0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y),
                    Vector2.Zero, Duralation, Delay);
            }

        }

        /// <summary>
        /// Slides the settings controls down, shrinks them to 0.6 and hides them; with isDispose
        /// they are also disposed when the move ends. Without a static texture the mask buttons
        /// were never shown, so on dispose they are unloaded directly.
        /// </summary>
        private void SettingCloseAnimation(bool isDispose = false)
        {
            float Duralation = 0.4f;
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero,
                                                   new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y),
                                                   Duralation, Delay, true, isDispose);
            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero,
                                                   new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y),
                                                   Duralation, Delay, true, isDispose);
            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero,
                                                   new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y),
                                                   Duralation, Delay, true, isDispose);
            if (IsStaticTexture)
            {
                SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero,
                                                       new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y),
                                                       Duralation, Delay, true, isDispose);
            }
            else if (isDispose)
            {
                SwitchMaskButtons.Unload();
            }
        }
        #endregion

        #region Resource Management

        /// <summary>
        /// Runs the own animation and the hint timer first, then returns if disposing, so sliders
        /// and touches are ignored during the close. Each slider is read only while held or
        /// animating, and only when its value moved, so the mask view is not updated every frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (IsComponentAnimation)
                ComponentAnimation(gameTime);

            if (StartFromHereAnimation.IsAnimation)
            {
                StartFromHereAnimation.Update(gameTime);
            }

            if (IsDisposing)
            {
                return;
            }

            // A changed value turns on the preview. Otherwise, once the preview is on and the
            // slider is not held, the release handler runs; this polled branch is the only place
            // this class calls it, and it also fires after a slider move that no touch started.
            if ((SliderVibrance.IsTouchCaptured || SliderVibrance.TAnimation.IsAnimation)
                && VibranceValue != SliderVibrance.Value)
            {
                SliderVibranceChanged();
            }
            else if (IsApplyEffectInDraw && !SliderVibrance.IsTouchCaptured)
            {
                SliderVibrance_TouchCaptureFinished(null, null);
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
                // The int BrushAlphaValue is compared with the float value, so any fractional
                // slider value counts as a change.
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

            // Returns while the touch-frame counter is unchanged, so the touch check below runs
            // once per touch frame.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }

            TCollection = LoaddedEffects.TCollection;
            // While settings are open, no brush preview is showing and touches are not blocked, a
            // first touch point above CloseSettingsY reselects LastSelectedIndex to leave
            // settings.
            if (!ImageMaskView.IsShowBrushSize && !IsDontTouch && TCollection.Count > 0
                && ImageMaskView.PaintMode == PaintModes.Settings)
            {
                if (TCollection[0].Position.Y < CloseSettingsY)
                {
                    SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
                }
            }
        }

        /// <summary>
        /// Set only by a real touch on the vibrance slider. It tells the release handler whether to
        /// reveal the function switch and stop the hint, so a value change without a touch, as in
        /// Clean, does neither.
        /// </summary>
        bool SliderTouchCaptureStart;

        /// <summary>
        /// With a static texture it prepares the value text. Otherwise it shows the mask view's
        /// preview, refreshes its result and clears the mask black. Then it computes SourceRect for
        /// DrawEffect and hides the mask view so Draw can paint the shaded preview in its place.
        /// </summary>
        private void SliderVibrance_TouchCaptureStarted(object sender, EventArgs e)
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
        /// The first release after a touch unblocks the mask view and slides in the function
        /// switch. Every release then stops the hint if a touch started it, shows the mask view
        /// again and ends the preview. Without a static texture it also selects Paint (1).
        /// </summary>
        private void SliderVibrance_TouchCaptureFinished(object sender, EventArgs e)
        {
            if (!SwitchFuncButtons.Visible && !SwitchFuncButtons.Enabled && SliderTouchCaptureStart)
            {
                ImageMaskView.IsDontTouch = false;
                SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                    0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y),
                    Vector2.Zero, Duralation, Delay);
            }

            {
                if (StartFromHereAnimation.IsAnimation && SliderTouchCaptureStart)
                {
                    StartFromHereAnimation.Stop();
                    TextView.FadeCloseAnimation();
                }
                SliderTouchCaptureStart = false;
                ImageMaskView.ShowBeforeAfterButton();
                if (!ImageMaskView.IsStaticTexture)
                {
                    SwitchFuncButtons.SetSelectedIndex(1);
                    ImageMaskView.IsShowPreview = false;
                }
                IsDrawValues = false;

                IsApplyEffectInDraw = false;
                ImageMaskView.Enabled = true;

                ImageMaskView.Visible = true;

                // Rebuilds the whole-image shaded copy from the current result at the new
                // intensity, after the preview is switched off.
                ApplyEffect(ref ImageMaskView.Text2DResultBackup);

                if (ImageMaskView.IsStaticTexture)
                    ImageMaskView.IsUpdateLayoutInDraw = true;
            }

        }

        /// <summary>
        /// The brush size preview is shown while any of the three settings sliders is held;
        /// Update's settings-closing touch check is skipped meanwhile.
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
        /// Hardness and size are always sent together because UpdateBrush takes both.
        /// </summary>
        private void SliderBrushSizeChanged()
        {
            BrushSizeValue = SliderBrushSize.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        /// <summary>
        /// Only records the value and the text; the shading itself happens in Draw every frame
        /// while IsApplyEffectInDraw is set.
        /// </summary>
        private void SliderVibranceChanged()
        {
            VibranceValue = SliderVibrance.Value;

            PrepareDrawValues();
            IsApplyEffectInDraw = true;
        }

        /// <summary>
        /// Example: VibranceValue 0.456 gives 45.6, formatted with " 0" as " 46" and appended to
        /// the label. TextScale makes the text OnScreenTextHeight tall, so a measured height of 32
        /// with a target of 24 gives 0.75. DrawText uses only the X of TextSizeOrigin, which
        /// centers the text horizontally and keeps its top at the given Y.
        /// </summary>
        private void PrepareDrawValues()
        {
            DrawValues = StringLczVibrance + (VibranceValue * 100).ToString(" 0");

            float Scale = 1;

            FullTextSize = (Vector2)Font.MeasureString(DrawValues);
            TextScale = (PlatformSpec.OnScreenTextHeight * Scale) / FullTextSize.Y;
            textSize = FullTextSize * TextScale;
            TextSizeOrigin = FullTextSize / 2;
        }

        /// <summary>
        /// The cast truncates, so a slider value of 37.8 gives opacity 37.
        /// </summary>
        private void SliderBrushAlphaChanged()
        {
            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            ImageMaskView.SetBrushAlpha(BrushAlphaValue);
        }

        private void SliderHardnessChanged()
        {
            HardnessValue = SliderHardness.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        /// <summary>
        /// Invert, clear to black, or fill with white. Unless Move was the last function,
        /// LastSelectedIndex becomes Paint after a clear and Eraser after a fill, and leaving
        /// settings restores that function.
        /// </summary>
        private void SwitchMaskButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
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

        // First Index: 0 = Move; 1 = Paint; 2 = Eraser; 3 = Setting
        private void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            // Leaving Settings hides the settings controls without disposing them; the −1
            // LastIndex replayed by LoadContent never triggers this.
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
                // Settings leaves LastSelectedIndex alone, so the previous function can be
                // restored.
                case 3:
                    ImageMaskView.PaintMode = PaintModes.Settings;
                    SettingOpenAnimation();
                    break;
            }
        }

        /// <summary>
        /// Resets for a new attempt. In demo mode it divides the brush-size minimum by 100 / 40 =
        /// 2.5 (0.5 becomes 0.2) and hides that slider. It clears the result white and recomputes
        /// SourceRect before resetting vibrance to 0, so any preview drawn on the way back uses the
        /// current view. Finally it hides the function switch and restarts the hint with its
        /// counter at zero.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;
                SliderBrushSize.ReInit(SliderBrushSize.Min / (BrushSizeMinRatio / BrushSizeMinRatioForDemo), 1, BrushSizeValue);
                SliderBrushSize.Enabled = false;
                SliderBrushSize.Visible = false;
            }
            ImageMaskView.ClearResult(Color.White);

            CalcSourceRect();
            SliderVibrance.SelectValue(0, true);
            SwitchFuncButtons.Enabled = false;
            SwitchFuncButtons.Visible = false;
            TextView.Visible = true;
            TextView.Enabled = true;
            StartFromHereDialogShowIndex = 0;
            StartFromHereAnimation.Init(0, 1, Elastic.EaseInOut, 2, false, false, 0);

        }

        /// <summary>
        /// Without a static texture the result is cleared black before closing. The handler
        /// detaches itself, so a second tap cannot start another close.
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            if (!IsStaticTexture)
            {
                ImageMaskView.ClearResult(Color.Black);
            }
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation();
            }

        }

        /// <summary>
        /// Saves the mask view's result before starting the close.
        /// </summary>
        private void OkButton_Clicked(object sender, EventArgs e)
        {
            ImageMaskView.SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation();
            }

        }

        /// <summary>
        /// Paints the shaded preview while it is active. While the value text is on, it adds a
        /// full-width strip across the top of the image area with the text centered on it.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (IsApplyEffectInDraw)
            {
                DrawEffect();
            }

            if (IsDrawValues)
            {
                DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y),
                    new Vector2(PlatformSpec.RealResolution.Width, textSize.Y));

                DrawText(DrawValues, new Vector2(Center.X, ItemsRectf.Y + 5 * PlatformSpec.Scale), PlatformSpec.OnScreenTextHeight * 2,
                    TextScale, TextSizeOrigin);
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// Stretches the 1×1 texture into a rectangle of the given size, 10·Scale taller to pad
        /// below the text.
        /// </summary>
        void DrawRect(Vector2 pos, Vector2 size)
        {
            float width = size.X;
            float height = size.Y;
            Vector2 scale = new Vector2(width, height + 10 * PlatformSpec.Scale);
            SBatch.Begin(SpriteSortMode.FrontToBack, PlatformSpec.BlendState);
            SBatch.Draw(Text2dPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0, Vector2.Zero, scale,
                SpriteEffects.None, 0);
            SBatch.End();

        }
        /// <summary>
        /// Draws the text with its top at pos.Y, centered on pos.X by the X of textOrigin.
        /// </summary>
        void DrawText(string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
        {
            SBatch.Begin(SpriteSortMode.FrontToBack, PlatformSpec.BlendState);
            SBatch.DrawString(Font, value, pos, PlatformSpec.OnScreenTextColor, 0,
                new Vector2(textOrigin.X, 0),
                textScale, SpriteEffects.None, 1);
            SBatch.End();
        }

        #endregion

        #region Shader - Drawing

        /// <summary>
        /// Renders text2d through the vibrance shader into Text2DEff, cleared to white, using the
        /// 1×1 mask. Immediate sort mode draws at once, so the pass applied after Begin is still
        /// active for the draw. The back buffer is restored afterwards.
        /// </summary>
        void ApplyEffect(ref Texture2D text2d)
        {
            GraphicsDevice.SetRenderTarget(Text2DEff);
            GraphicsDevice.Clear(Color.White);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            {
                EffVibrance.Parameters["intensity"].SetValue(VibranceValue);
                EffVibrance.Parameters["inputTextureMask"].SetValue(Text2dPoint);
                EffVibrance.CurrentTechnique.Passes[0].Apply();

                SBatch.Draw(text2d, Vector2.Zero, Color.White);
            }
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        Vector2 SpritePos;
        Rectangle SourceRect;

        /// <summary>
        /// Draws three layers: the visible section of the mask view's result unchanged, the same
        /// section through the shader with the paint view's mask as input, then the background clip
        /// over the area below the control row's top margin. Position and source come from
        /// CalcSourceRect, and the scale comes from the mask view.
        /// </summary>
        void DrawEffect()
        {
            Texture2D tex2d = ImageMaskView.Text2DResultBackup;


            SBatch.Begin(SpriteSortMode.FrontToBack, PlatformSpec.BlendState);
            SBatch.Draw(tex2d, SpritePos + Rectf.Location,
                new Rectangle?(SourceRect),
                Color.White, 0, Vector2.Zero, ImageMaskView.SpriteScale,
                SpriteEffects.None, 0);
            SBatch.End();

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            EffVibrance.Parameters["intensity"].SetValue(VibranceValue);
            EffVibrance.Parameters["inputTextureMask"].SetValue(
                ImageMaskView.PaintView.RT2dPaintBackup);
            EffVibrance.CurrentTechnique.Passes[0].Apply();

            SBatch.Draw(tex2d, SpritePos + Rectf.Location,
                new Rectangle?(SourceRect),
                Color.White, 0, Vector2.Zero, ImageMaskView.SpriteScale,
                SpriteEffects.None, 0);
            SBatch.End();

            SBatch.Begin(SpriteSortMode.FrontToBack, PlatformSpec.BlendState);
            SBatch.Draw(Rt2dBgClip, BgPos, null,
                Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
            SBatch.End();
        }

        /// <summary>
        /// Turns the mask view's placement into the texel region of its result that is in view. A
        /// negative sprite offset means the image is panned past the edge: for example SpritePos.X
        /// −150 at scale 2 skips 75 texels and draws from X 0. Width is the view width over the
        /// scale, so 800 / 2 = 400, capped at the texture width.
        /// </summary>
        private void CalcSourceRect()
        {
            Texture2D tex2d = ImageMaskView.Text2DResultBackup;

            float left = ImageMaskView.SpritePos.X > 0 ? 0 : -ImageMaskView.SpritePos.X / ImageMaskView.SpriteScale;
            float top = ImageMaskView.SpritePos.Y > 0 ? 0 : -ImageMaskView.SpritePos.Y / ImageMaskView.SpriteScale;
            float width = Rectf.Width / ImageMaskView.SpriteScale;
            float height = Rectf.Height / ImageMaskView.SpriteScale;

            if (width > tex2d.Width)
            {
                width = tex2d.Width;
            }
            if (height > tex2d.Height)
            {
                height = tex2d.Height;
            }

            // Math.Round rounds halves to even, so 75.5 gives 76 and 74.5 gives 74. The rounding
            // difference is added back to SpritePos.
            int l = (int)Math.Round(left);
            int t = (int)Math.Round(top);
            float differenceX = l - left;
            float differenceY = t - top;

            SourceRect = new Rectangle((int)Math.Round(left), (int)Math.Round(top), (int)Math.Round(width), (int)Math.Round(height));

            SpritePos = new Vector2(ImageMaskView.SpritePos.X < 0 ? 0 : ImageMaskView.SpritePos.X,
                ImageMaskView.SpritePos.Y < 0 ? 0 : ImageMaskView.SpritePos.Y);

            SpritePos += new Vector2(differenceX, differenceY);

        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region Resources
        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// Removes the component from the game, stops its animations, and frees the two textures it
        /// created (the 1×1 texture and the background clip) before disposing. ComponentAnimation
        /// calls it when a dispose animation ends.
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
        #endregion
    }
}
