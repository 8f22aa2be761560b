/*
 * Runs a channel-mixer editing panel in an XNA/MonoGame game. Three ruler sliders set the red,
 * green and blue shift parameters of a shared shader, and the shift is applied to an image through
 * a paintable mask held by a UIImageMaskView. LoadContent creates every child control, adds each
 * one to Game.Components, wires its events and lays them out from ComponentsStartY in unscaled
 * units, then scales its own rectangles by PlatformSpec.Scale. While a ruler is active, the
 * component hides the mask view and draws the effect itself each frame from the view's result
 * backup. When the ruler is released, it bakes the effect into the Text2DEff render target that it
 * shares with the view. A function switch chooses move, paint, erase or a settings page with brush
 * sliders and mask buttons, and matrix animations slide the controls in on open and out on close,
 * where they are disposed along with the component.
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
    /// The component owns the child controls it creates in LoadContent; ComponentCloseAnimation
    /// either animates them out with disposal or unloads them directly, so a host only has to start
    /// the close or call Unload.
    /// </summary>
    public class ChannelMixerComp : DrawableGameComponent
    {
        #region Vars

        /// <summary>
        /// SpriteBatch shared through Game.Services and fetched in LoadContent; it is used by the
        /// effect passes, the background clip and DrawRect, so LoadContent must run before any of
        /// them.
        /// </summary>
        SpriteBatch SBatch;
        /// <summary>
        /// Duration in seconds for every open animation and for the repeated hint bounce; the close
        /// animations use their own 0.4 second value instead.
        /// </summary>
        float Duralation = 1;

        UIButtonView BtnReset;
        UISwitchView SwitchFuncButtons;
        UISliderView SliderHardness, SliderBrushSize, SliderBrushAlpha;
        UIRulerSliderModLineColor RulerSliderRed, RulerSliderGreen, RulerSliderBlue;
        UISwitchButtonView SwitchMaskButtons;
        /// <summary>
        /// Shows the source image, holds the painted mask and exposes the result backup, pan
        /// position and zoom that DrawEffect and CalcSourceRect read while a ruler is dragged.
        /// </summary>
        UIImageMaskView ImageMaskView;
        /// <summary>
        /// Hint label placed just above the red ruler and shown until the rulers are first used or
        /// its cycle limit is reached.
        /// </summary>
        UITextModBigIcon TextView;

        /// <summary>
        /// Clicked is wired in LoadContent, and each handler removes itself on the first click, so
        /// the close sequence starts only once.
        /// </summary>
        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }

        // Values
        RenderTarget2D Text2DEff, Rt2dBgClip;
        /// <summary>
        /// Source image received by reference in the constructor; it is passed on by ref to the
        /// mask view and read once in LoadContent to size Text2DEff.
        /// </summary>
        Texture2D Text2DSource; 
        /// <summary>
        /// 1x1 texture whose single pixel is the int -1, which packs to 255 in every channel, so it
        /// is opaque white; it serves as a full-coverage mask in ApplyEffect and is stretched into
        /// a solid rectangle in DrawRect.
        /// </summary>
        Texture2D Text2dPoint;
        /// <summary>
        /// Effect instance taken from LoaddedEffects; its RedShift, GreenShift, BlueShift and
        /// inputTextureMask parameters are overwritten here, and those values stay on that shared
        /// object between draws.
        /// </summary>
        Effect EffChannelMixer;
        /// <summary>
        /// Drives the "start from here" hint loop; its Finished handler counts the cycles and
        /// restarts the loop until the count passes StartFromHereDialogShowMax.
        /// </summary>
        XNAAnimation.FloatAnimation StartFromHereAnimation;
        /// <summary>
        /// Nothing in this class assigns it, so it stays 0 and every animation started with it
        /// begins at once.
        /// </summary>
        float Delay;

        /// <summary>
        /// Function-switch index to return to (0 move, 1 paint, 2 eraser) when a touch lands above
        /// the settings page; the Clear and Fill mask buttons can also set it to 1 or 2.
        /// </summary>
        int LastSelectedIndex;
        /// <summary>
        /// Ruler ranges: each timeline lists the integers from Start up to End minus one, so
        /// -100..101 gives 201 labels and an initial index of (101 + 100) / 2 = 100 with integer
        /// division.
        /// </summary>
        int rulerRStart = -100;
        int rulerGStart = -100;
        int rulerBStart = -100;
        int rulerREnd = 101;
        int rulerGEnd = 101;
        int rulerBEnd = 101;
        /// <summary>
        /// Last ruler values pushed into the shader; Update compares them with the live slider
        /// values to decide whether to push again.
        /// </summary>
        float RedValue = 0;
        float GreenValue = 0;
        float BlueValue = 0;
        /// <summary>
        /// Starts as a fraction in 0..1; LoadContent remaps it into the brush-size slider's range,
        /// which begins at ratio0.
        /// </summary>
        float BrushSizeValue = 0.6f;
        /// <summary>
        /// Brush opacity on the 1..100 scale of the opacity slider, stored as an integer.
        /// </summary>
        int BrushAlphaValue = 7;
        float HardnessValue = 0f;
        /// <summary>
        /// Selects the static-image mode: Eraser as the default tool, mask buttons enabled and no
        /// preview on touch. When false, those choices flip, and each ruler grab also turns on the
        /// preview and clears the mask to black.
        /// </summary>
        bool IsStaticTexture = true;
        /// <summary>
        /// While true, Draw renders the mixer live every frame instead of leaving the mask view to
        /// show the baked result.
        /// </summary>
        public bool IsApplyEffectInDraw { get; private set; }
        /// <summary>
        /// Centre of the scaled item area, recomputed after each layout pass.
        /// </summary>
        Vector2 Center;

        /// <summary>
        /// Latest touch snapshot, copied from LoaddedEffects only when its frame index changes.
        /// </summary>
        TouchCollection TCollection;
        /// <summary>
        /// Corner radius factor for the buttons; it also shifts the cancel button left by half a
        /// panel height times this value.
        /// </summary>
        public float CornerRadius = PlatformSpec.ItemsCornerRadius;
        /// <summary>
        /// Set by Clean when the demo mode is on; IsDemo itself hides the hint and skips the OK
        /// button's animations.
        /// </summary>
        public bool IsDemoFinished;
        public bool IsDemo;
        /// <summary>
        /// Set once a disposing animation starts; after that, SetMatrixAnimation ignores calls, and
        /// Update returns right after advancing the animations.
        /// </summary>
        public bool IsDisposing { get; private set; }
        bool _IsDontTouch = false;
        /// <summary>
        /// When true, Update ignores touches for the gesture that leaves the settings page.
        /// </summary>
        public bool IsDontTouch
        {
            get { return _IsDontTouch; }
            set
            {
                // Only stores the flag; the touch check in Update reads it on each new touch
                // frame.
                _IsDontTouch = value;
            }
        }
        /// <summary>
        /// Handed to the mask view in LoadContent, so it must be set before the component loads to
        /// have any effect.
        /// </summary>
        public bool IsDisposeSourceAfterUnload;

        /// <summary>
        /// Inner insets in unscaled units, removed from the incoming rectangle to give ItemsRectf;
        /// they must be set before LoadContent or ReSize.
        /// </summary>
        public Margin Padding;
        /// <summary>
        /// Unscaled Y where the bottom block (one panel row plus three rulers) starts; the image
        /// area ends one margin above it, and LoadBgClip converts it to pixels itself.
        /// </summary>
        float ComponentsStartY;

        // Settings
        int StartFromHereDialogShowMax = 50;
        /// <summary>
        /// Number of finished hint cycles, compared with StartFromHereDialogShowMax of 50; Clean
        /// resets it to 0.
        /// </summary>
        int StartFromHereDialogShowIndex = 0;
        /// <summary>
        /// Last touch frame index processed from LoaddedEffects; it starts at -1 so the first frame
        /// seen always counts as new.
        /// </summary>
        int TCollectionIndex = -1;

        /// <summary>
        /// Screen-space top-left of the background strip; its Y is where the image area ends in
        /// pixels.
        /// </summary>
        Vector2 BgPos;
                #endregion

        #region Props

        /// <summary>
        /// Given in unscaled units and multiplied by PlatformSpec.Scale at the end of LoadContent
        /// and ReSize, so code running after layout sees pixels.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        /// <summary>
        /// Rectf minus Padding; like Rectf, it holds unscaled values during layout and scaled
        /// values afterwards.
        /// </summary>
        public Rectanglef ItemsRectf { get; private set; }

        #endregion

        #region Constractors
        /// <summary>
        /// Only stores the rectangle and the source texture; all controls and render targets are
        /// made in LoadContent, which needs the graphics device and services. DrawOrder 0 keeps
        /// this component's own drawing below the children, which use 1 and higher.
        /// </summary>
        public ChannelMixerComp(Game game, Rectanglef rect, ref Texture2D text2DSource)
            : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
            DrawOrder = 0;
        }


        #endregion

        #region Methods
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Converts Rectf back to unscaled units by dividing each field by PlatformSpec.Scale; with
        /// Scale 2, a scaled width of 800 returns 400. After LoadContent this undoes the scaling
        /// done at the end of layout.
        /// </summary>
        public Rectanglef GetRectf()
        {
            float rectfX = Rectf.X / PlatformSpec.Scale;
            float rectfY = Rectf.Y / PlatformSpec.Scale;
            float querScaleX = Rectf.Width / PlatformSpec.Scale;
            float querScaleY = Rectf.Height / PlatformSpec.Scale;
            return new Rectanglef(rectfX, rectfY, querScaleX, querScaleY);
        }

        /// <summary>
        /// Builds every control in unscaled units and scales only Rectf and ItemsRectf at the end.
        /// The order matters, because ComponentsStartY and the control rectangles must exist before
        /// LoadBgClip and the open animation read them.
        /// </summary>
        protected override void LoadContent()
        {
            // The service must be registered as a SpriteBatch, or this cast fails.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData(new int[] { -1 });
            EffChannelMixer = LoaddedEffects.ChannelMixer;
            // Zeroing all three shifts makes the first ApplyEffect below copy the source with no
            // colour change.
            EffChannelMixer.Parameters["RedShift"].SetValue(0f);
            EffChannelMixer.Parameters["GreenShift"].SetValue(0f);
            EffChannelMixer.Parameters["BlueShift"].SetValue(0f);
            // Padding is removed from each side; for example, a rect width of 500 with Left 10 and
            // Right 10 gives an item width of 480.
            ItemsRectf = new Rectanglef ( Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right),
                Rectf.Height - (Padding.Top + Padding.Bottom));

            float panelHeight = PlatformSpec.PanelHeight;
            float sliderHeight = panelHeight * 0.65f;
            float margin = PlatformSpec.ItemsMargin;
            // Reserves space at the bottom for one panel row, three ruler rows and four margins;
            // with an item bottom of 1000, a panel of 80 (slider 52) and a margin of 10, this
            // gives 1000 - (80 + 156 + 40) = 724.
            ComponentsStartY = (ItemsRectf.Y + ItemsRectf.Height) - (panelHeight + sliderHeight * 3 + margin * 4);
            // The target is sized to the source, so the baked result has the source's pixel size;
            // ApplyEffect fills it once right away using the zero shifts.
            Text2DEff = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height);
            ApplyEffect(ref Text2DSource);

            // The image area fills from the top of the items down to one margin above
            // ComponentsStartY.
            Rectanglef rect = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, ItemsRectf.Width, 
                ComponentsStartY - ItemsRectf.Y - PlatformSpec.ItemsMargin);

            float maxBrushSizeRatio = 6;
            // Text2DEff is passed into two ref slots, so the view and this class share the single
            // render target that ApplyEffect writes into.
            ImageMaskView = new UIImageMaskView(Game, rect, ref Text2DSource, ref Text2DEff, ref Text2DEff,
                IsStaticTexture ? Color.White : Color.Black, HardnessValue, BrushSizeValue)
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
            // Initialize runs before PaintView is read below, so the brush sizes can be queried.
            ImageMaskView.Initialize();
            ImageMaskView.DrawOrder = 1;
            // Touch stays blocked on the image until the first ruler drag finishes and
            // RulerSlider_TouchCaptureFinished clears the flag.
            ImageMaskView.IsDontTouch = true; // Is enabled after touch capture
            // Brush size at the largest ratio the view allows.
            float size1 = ImageMaskView.PaintView.GetBrushSize(maxBrushSizeRatio);
            float siae2 = 100;
            // Brush size at ratio siae2 (100), compared with size1 to find the smallest useful
            // slider value.
            float size2 = ImageMaskView.PaintView.GetBrushSize(siae2);
            // The 0.6 default is moved into the range ratio0..1; for example, ratio0 = 0.2 gives
            // 0.2 + 0.8 * 0.6 = 0.68.
            float ratio0 = size2 / size1;
            float ratio1 = 1 - ratio0;
            BrushSizeValue = ratio0 + ratio1 * BrushSizeValue;

            // Placed on the bottom row at ComponentsStartY, with its x pulled left by half a panel
            // height times the corner radius factor.
            Rectanglef rectf = new Rectanglef(ItemsRectf.X + -panelHeight / 2 * CornerRadius, ComponentsStartY, panelHeight, panelHeight);
            CancelButton = new UIButtonView(Game, rectf,
                SwitchModes.Icon, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.Horizontal, "")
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

            // OK sits at the right end of the same row, flush with the item area's right edge.
            rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight,
                ComponentsStartY, panelHeight, panelHeight);
            OkButton = new UIButtonView(Game, rectf,
                SwitchModes.Icon, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.Horizontal, "")
            {
                CornerRadius = CornerRadius,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            OkButton.Initialize();
            OkButton.DrawOrder = 3;
            OkButton.Enabled = false;
            OkButton.Visible = false;
            Game.Components.Add(OkButton);
            OkButton.Clicked += OkButton_Clicked;

            List<string> text = new List<string>()
                { Strings.GetString("Move"), Strings.GetString("Apply"),
                    Strings.GetString("Wipe"), Strings.GetString("Settings") };
            List<string> icon = new List<string>() { "Content/ComponentIcons/MultiTouch.png",
                "Content/ComponentIcons/Apply.png", "Content/ComponentIcons/Wipe.png",
                "Content/ComponentIcons/CompSettings.png" };
            // The row width grows with the number of items; four items with a panel height of 80
            // give 320, centred on the item area.
            float sliderWidth = text.Count * panelHeight;
            rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2,
                ComponentsStartY, sliderWidth, panelHeight);
            // Eraser for static textures and Paint otherwise; the same index is replayed through
            // the handler at the end of LoadContent to set the paint mode.
            int defaultIndex = (IsStaticTexture ? 2 : 1);
            SwitchFuncButtons = new UISwitchView(Game, rectf, text, icon, defaultIndex)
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
                ThumbColor = PlatformSpec.UIThumbColor
            };
            SwitchFuncButtons.Initialize();
            SwitchFuncButtons.DrawOrder = 3;
            Game.Components.Add(SwitchFuncButtons);
            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;
            // The switch stays hidden and disabled until the first ruler drag finishes, when
            // RulerSlider_TouchCaptureFinished animates it in.
            SwitchFuncButtons.Enabled = false;
            SwitchFuncButtons.Visible = false;

            // Sliders
            float sliderHeight2 = PlatformSpec.SliderHeight;
            float sliderMargin = PlatformSpec.ItemsMargin;
            // Rulers get a fixed base width of 200 passed through
            // PlatformSpec.GetScaledSizeIfDemo, unlike the settings sliders, which take the
            // function switch's width.
            float sliderWidth3 = PlatformSpec.GetScaledSizeIfDemo(200);
            // The first ruler sits one margin below the switch row, and each later ruler steps
            // down by sliderHeight plus a margin, matching the space reserved in ComponentsStartY.
            float y2 = ComponentsStartY + panelHeight + PlatformSpec.ItemsMargin;
            rectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2 - sliderWidth3 / 2),
                y2, sliderWidth3, sliderHeight);
            List<string> timeLine = new List<string>();
            // Labels from -100 to 100, giving 201 entries.
            for (int i = rulerRStart; i < rulerREnd; i++)
                timeLine.Add((i).ToString());
            // The last argument is the starting index, 100, which is the middle of the 201 labels.
            RulerSliderRed = new UIRulerSliderModLineColor(Game, rectf,
                timeLine,
                "Content/ComponentIcons/Red1.png", "Content/ComponentIcons/Red2.png",
                            (Math.Abs(rulerREnd) + Math.Abs(rulerRStart)) / 2)
            {
                FullText = "1",
                TextCenter = 1f,
                BorderThickness = 1 * PlatformSpec.Scale,
                CornerRadius = 0.7f,
                MaxDuralation = 0.5f,
                LoadingAnimMaxDuralation = 0.7f,
                IconMargin = 8 * PlatformSpec.Scale,
                RulerLineWidth = 1 * PlatformSpec.Scale,
                IconScale = 0.7f,
                ItemLeftMargin = 0 * PlatformSpec.Scale,
                ItemSize = new Sizef(rectf.Width / 31.5f, rectf.Height/1.65f, PlatformSpec.Scale),
                SliderSelectMode = SliderSelectModes.OnlyAnimationNear,
                GradientColor = Color.Black,
                BorderColor = PlatformSpec.UIBorderColor,
                ControlBgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                RgbMod = 0,
                CenterIndicatorColor = Color.Red,
            };
            RulerSliderRed.Initialize();
            RulerSliderRed.DrawOrder = 3;
            // All three rulers share this start handler; no release event is wired for them, so
            // Update detects when they are let go.
            RulerSliderRed.TouchCaptureStarted += RulerSlider_TouchCaptureStarted;
            Game.Components.Add(RulerSliderRed);


            StartFromHereAnimation = new FloatAnimation();
            bool isVisible = true;
            float fadeAnimDuralation = 0.5f;
            float delay = 0f;
            // The hint is 200 fit-scaled units wide, with its height taken from a fixed
            // width-to-height ratio, and it sits half a margin above the red ruler.
            float maxIconWidth = 200 * PlatformSpec.AddFitScale;
            float oneIconHeight = maxIconWidth / 6.5494f;
            Rectanglef textViewRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - maxIconWidth / 2,
                y2 - oneIconHeight - PlatformSpec.ItemsMargin / 2, maxIconWidth, oneIconHeight);


            TextView = new UITextModBigIcon(Game, textViewRect, SwitchModes.TextAndIcon,
                "Content/ComponentIcons/StartHereDialog2.png", ButtonContentModes.Vertical,
                Strings.GetString("StartFromHere"))
            {
                IsInitWithFadeAnimation = isVisible,
                FadeAnimDuralation = fadeAnimDuralation,
                FadeAnimDelay = delay,
                CornerRadius = 0.5f,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.65f,
                MaxIconHeightRatio = 1,
                MaxIconWidthRatio = 1,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = Color.Transparent,
                BorderColor = Color.Transparent
            };
            TextView.DrawOrder = 100;
            TextView.Initialize();
            TextView.DrawOrder = 3;
            Game.Components.Add(TextView);
            // In demo mode the hint is hidden and its animation is never started, so its Finished
            // handler never runs until Clean starts it.
            if (IsDemo)
                TextView.Visible = false;
            else
                StartFromHereAnimation.Init(0, 1,
                Elastic.EaseInOut, 2, false, false, 0);
            // The handler is attached in both modes, so the loop also works after Clean starts it
            // in demo mode.
            StartFromHereAnimation.Finished += StartFromHereAnimation_Finished;

            // The green ruler uses the red ruler's x and steps down one row.
            y2 += sliderMargin + sliderHeight;
            rectf = new Rectanglef(rectf.X, y2, sliderWidth3, sliderHeight);
            List<string> timeLine2 = new List<string>();
            // The green timeline is built from the red range; it matches the green fields only
            // while the two ranges have the same values.
            for (int i = rulerRStart; i < rulerREnd; i++)
                timeLine2.Add((i).ToString());
            RulerSliderGreen = new UIRulerSliderModLineColor(Game, rectf,
                timeLine2,
                "Content/ComponentIcons/Green1.png", "Content/ComponentIcons/Green2.png",
                            (Math.Abs(rulerGEnd) + Math.Abs(rulerGStart)) / 2)
            {
                FullText = "1",
                TextCenter = 1f,
                BorderThickness = 1 * PlatformSpec.Scale,
                CornerRadius = 0.7f,
                MaxDuralation = 0.5f,
                LoadingAnimMaxDuralation = 0.7f,
                IconMargin = 8 * PlatformSpec.Scale,
                RulerLineWidth = 1 * PlatformSpec.Scale,
                IconScale = 0.7f,
                ItemLeftMargin = 0 * PlatformSpec.Scale,
                ItemSize = new Sizef(rectf.Width / 31.5f, rectf.Height/1.65f, PlatformSpec.Scale),
                SliderSelectMode = SliderSelectModes.OnlyAnimationNear,
                GradientColor = Color.Black,
                BorderColor = PlatformSpec.UIBorderColor,
                ControlBgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                RgbMod = 1,
                CenterIndicatorColor = Color.Red,
            };
            RulerSliderGreen.Initialize();
            RulerSliderGreen.DrawOrder = 3;
            Game.Components.Add(RulerSliderGreen);
            RulerSliderGreen.TouchCaptureStarted += RulerSlider_TouchCaptureStarted;

            // The blue ruler goes one more row down, which is the last row reserved by
            // ComponentsStartY.
            y2 += sliderMargin + sliderHeight;
            rectf = new Rectanglef(rectf.X, y2, sliderWidth3, sliderHeight);
            List<string> timeLine3 = new List<string>();
            for (int i = rulerBStart; i < rulerBEnd; i++)
                timeLine3.Add((i).ToString());
            RulerSliderBlue = new UIRulerSliderModLineColor(Game, rectf,
                timeLine3,
                "Content/ComponentIcons/Blue1.png", "Content/ComponentIcons/Blue2.png",
                            (Math.Abs(rulerBEnd) + Math.Abs(rulerBStart)) / 2)
            {
                FullText = "1",
                TextCenter = 1f,
                BorderThickness = 1 * PlatformSpec.Scale,
                CornerRadius = 0.7f,
                MaxDuralation = 0.5f,
                LoadingAnimMaxDuralation = 0.7f,
                IconMargin = 8 * PlatformSpec.Scale,
                RulerLineWidth = 1 * PlatformSpec.Scale,
                IconScale = 0.7f,
                ItemLeftMargin = 0 * PlatformSpec.Scale,
                ItemSize = new Sizef(rectf.Width / 31.5f, rectf.Height/1.65f, PlatformSpec.Scale),
                SliderSelectMode = SliderSelectModes.OnlyAnimationNear,
                GradientColor = Color.Black,
                BorderColor = PlatformSpec.UIBorderColor,
                ControlBgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                RgbMod = 2,
                CenterIndicatorColor = Color.Red,
            };
            RulerSliderBlue.Initialize();
            RulerSliderBlue.DrawOrder = 3;
            Game.Components.Add(RulerSliderBlue);
            RulerSliderBlue.TouchCaptureStarted += RulerSlider_TouchCaptureStarted;

            float fontBtnResetWidth = sliderHeight;
            // The reset button is a square as tall as a ruler, placed one margin inside the
            // bottom-left corner of the items.
            rectf = new Rectanglef(ItemsRectf.X + margin, 
                ItemsRectf.Y + ItemsRectf.Height - (fontBtnResetWidth + margin), fontBtnResetWidth, fontBtnResetWidth);
            BtnReset = new UIButtonView(Game, rectf,
                SwitchModes.Icon, "Content/ComponentIcons/Reset.png", null, ButtonContentModes.Horizontal, "")
            {
                BlockMultiTouchDuralation = 0.16f,
                CornerRadius = 1,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor           
            };
            BtnReset.Initialize();
            BtnReset.DrawOrder = 3;
            BtnReset.DrawOrder = 103;
            Game.Components.Add(BtnReset);
            BtnReset.Clicked += BtnReset_Clicked;

            // === BrushAlpha ===
            sliderMargin = PlatformSpec.ItemsMargin;
            // The settings controls take the function switch's width and stack upward from above
            // ComponentsStartY: opacity first, then hardness, then brush size, then the mask
            // button row.
            sliderWidth3 = sliderWidth;
            rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth3 / 2,
                ComponentsStartY - sliderHeight2 - sliderMargin,
                sliderWidth3, sliderHeight2);
            // Range 1..100, starting at the stored alpha of 7.
            SliderBrushAlpha = new UISliderView(Game, rectf,
                1, 100, BrushAlphaValue)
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
            // Capture start and finish switch the brush preview on the mask view on and off while
            // a settings slider is held.
            SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;

            // === Hardness ===
            sliderMargin += PlatformSpec.ItemsMargin + sliderHeight2;
            // Each settings row moves one slider height plus a margin higher than the previous
            // one.
            sliderWidth3 = sliderWidth;
            rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth3 / 2,
                ComponentsStartY - sliderHeight2 - sliderMargin,
                sliderWidth3, sliderHeight2);
            SliderHardness = new UISliderView(Game, rectf,
                0, 1f, HardnessValue)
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

            // === BrushSize ===
            sliderMargin += PlatformSpec.ItemsMargin + sliderHeight2;
            sliderWidth3 = sliderWidth;
            rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth3 / 2,
                ComponentsStartY - sliderHeight2 - sliderMargin,
                sliderWidth3, sliderHeight2);
            // The lower bound ratio0 keeps the slider from going below the brush size at ratio
            // 100; with ratio0 = 0.2, the slider spans 0.2..1.
            SliderBrushSize = new UISliderView(Game, rectf,
                ratio0, 1, BrushSizeValue)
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
            // Pushes the remapped size and the hardness, so the view's brush matches the sliders
            // from the start.
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);


            // The mask row is a panel height tall, so its offset adds panelHeight instead of a
            // slider height.
            sliderMargin += PlatformSpec.ItemsMargin + panelHeight;
            sliderWidth3 = sliderWidth;
            rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth3 / 2,
                ComponentsStartY - sliderHeight2 - sliderMargin,
                sliderWidth3, panelHeight);
            List<string> text2 = new List<string> { Strings.GetString("Invert"),
                Strings.GetString("Clear"), Strings.GetString("Fill") };
            List<string> icons2 = new List<string> { "Content/ComponentIcons/Invert.png",
                "Content/ComponentIcons/Clear.png", "Content/ComponentIcons/Fill.png"};
            // Start index -1 leaves nothing selected; UnselectItemAfterMouseCaptureFinished makes
            // each press act as a one-shot button.
            SwitchMaskButtons = new UISwitchButtonView(Game, rectf, text2, icons2, -1)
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
            SwitchMaskButtons.DrawOrder = 3;
            Game.Components.Add(SwitchMaskButtons);
            SwitchMaskButtons.ItemSelected += SwitchMaskButtons_ItemSelected;
            if (!IsStaticTexture)
            {
                SwitchMaskButtons.Enabled = false;
                SwitchMaskButtons.Visible = false;
            }

            // From here on, Rectf and ItemsRectf are in scaled pixels while ComponentsStartY stays
            // unscaled.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);
            LoadBgClip();
            ComponentOpenAnimation();
            // The settings controls stay disabled until the settings tab opens them.
            SwitchMaskButtons.Enabled = false;
            SliderBrushSize.Enabled = false;
            SliderHardness.Enabled = false;
            SliderBrushAlpha.Enabled = false;
            // Replays the default selection with LastIndex -1, which sets the paint mode and
            // LastSelectedIndex without running the settings close animation.
            SwitchFuncButtons_ItemSelected(null,
                new ItemSelectedEventArgs() { Index = defaultIndex, LastIndex = -1 });
            base.LoadContent();
        }

        /// <summary>
        /// Copies the part of the blurred background that lies below the image area into its own
        /// render target, so DrawEffect can cover anything the live effect draws over the control
        /// block.
        /// </summary>
        private void LoadBgClip()
        {
            // For example, ComponentsStartY 724, margin 10 and Scale 2 give an image bottom at
            // 1428 pixels.
            float imageHeight = (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale;

            float width = PlatformSpec.RealResolution.Width;
            float height = PlatformSpec.RealResolution.Height - imageHeight;
            // The scale stretches the blur texture to the full real resolution, so the strip
            // matches the full-screen blurred background at the same pixels.
            Vector2 bgScale = new(PlatformSpec.RealResolution.Width / BGComp.Text2dBlur.Width,
                PlatformSpec.RealResolution.Height / BGComp.Text2dBlur.Height);
            BgPos = new(0, imageHeight);

            Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)width, (int)height);
            GraphicsDevice.SetRenderTarget(Rt2dBgClip);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);
            // Drawing at -BgPos shifts the stretched blur up, so only the strip from imageHeight
            // downward lands in the target; on a screen 1920 pixels high with imageHeight 1428,
            // the strip is 492 pixels.
            SBatch.Draw(BGComp.Text2dBlur, -BgPos,
                null, Color.White, 0f, Vector2.Zero, bgScale, SpriteEffects.None, 0f);
            SBatch.End();
            // Restores the back buffer so later drawing goes to the screen.
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Counts each finished hint cycle; once the count passes 50 (after the 51st cycle), the
        /// label fades out and the loop stops.
        /// </summary>
        private void StartFromHereAnimation_Finished(object sender, EventArgs e)
        {
            StartFromHereDialogShowIndex++;
            if (StartFromHereDialogShowIndex > StartFromHereDialogShowMax)
            {
                TextView.FadeCloseAnimation();
                return;
            }
            // Later cycles run for 4 seconds with linear easing, and each one bounces the label up
            // from one label height below back into place.
            StartFromHereAnimation.Init(0, 1, Linear.EaseNone, 4, false, false, 0);
            TextView.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                0.95f, 1, new Vector2(0, TextView.Rectf.Height), Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        /// Lays the controls out again for a new unscaled rectangle. The top row is placed at
        /// ItemsRectf.Y and the settings controls are stacked above it with the same steps as
        /// LoadContent; the rulers, the reset button and the mask view keep their current
        /// rectangles.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            ItemsRectf = new Rectanglef(Padding.Left + rectf.X, Padding.Top + rectf.Y,
                rectf.Width - (Padding.Left + Padding.Right),
                rectf.Height - (Padding.Top + Padding.Bottom));

            float panelHeight = PlatformSpec.PanelHeight;

            // 1(Cancel Button) ----------------------------------------------------
            Rectanglef rectf2 = new Rectanglef(ItemsRectf.X + -panelHeight / 2 * CornerRadius, ItemsRectf.Y,
                panelHeight, panelHeight);
            CancelButton.ReSize(rectf2);


            // 2(Ok Button) --------------------------------------------------------
            Rectanglef rectf0 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight, ItemsRectf.Y,
                panelHeight, panelHeight);
            OkButton.ReSize(rectf0);

            // 3(Buttons) ----------------------------------------------------------
            float sliderWidth = SwitchFuncButtons.LstTextItems.Count * panelHeight;
            Rectanglef rectf1 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth / 2, ItemsRectf.Y,
                sliderWidth, panelHeight);
            SwitchFuncButtons.ReSize(rectf1);

            // 4() Sliders ----------------------------------------------------------
            float sliderHeight2 = PlatformSpec.SliderHeight;
            float sliderMargin = PlatformSpec.ItemsMargin;
            float sliderWidth3 = sliderWidth;
            Rectanglef rectf2a = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth3 / 2,
                ItemsRectf.Y - sliderHeight2 - sliderMargin,
                sliderWidth3, sliderHeight2);
            SliderBrushAlpha.ReSize(rectf2a, false);

            // === BrushHardness ===
            sliderMargin += PlatformSpec.ItemsMargin + sliderHeight2;
            sliderWidth3 = sliderWidth;
            Rectanglef rectf2b = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth3 / 2,
                ItemsRectf.Y - sliderHeight2 - sliderMargin,
                sliderWidth3, sliderHeight2);
            SliderHardness.ReSize(rectf2b, false);

            // === BrushSize ===
            sliderMargin += PlatformSpec.ItemsMargin + sliderHeight2;
            sliderWidth3 = sliderWidth;
            Rectanglef rectf2c = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth3 / 2,
                ItemsRectf.Y - sliderHeight2 - sliderMargin,
                sliderWidth3, sliderHeight2);
            SliderBrushSize.ReSize(rectf2c, false);

            // === Tool Mode Selection ===
            sliderMargin += PlatformSpec.ItemsMargin + panelHeight;
            sliderWidth3 = sliderWidth;
            Rectanglef rectf2d = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderWidth3 / 2,
                ItemsRectf.Y - sliderHeight2 - sliderMargin,
                sliderWidth3, panelHeight);
            SwitchMaskButtons.ReSize(rectf2d);

            // Scaled last, as in LoadContent, because the child rectangles above need unscaled
            // values.
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);
        }

        /// <summary>
        /// Starts a combined scale and slide animation for the whole component. ComponentAnimation
        /// advances it from Update and, if isHide or isDispose is set, hides or unloads the
        /// component once the slide ends.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc,
            float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay,
            bool isHide = false, bool isDispose = false)
        {
            // Once a disposing animation has started, later calls are ignored, so the unload
            // cannot be replaced by another animation.
            if (IsDisposing) return;
            if (isDispose)
                IsDisposing = true;
            Enabled = true;
            Visible = true;
            TransformAnimation = new Vector2Animation();
            ScaleAnimation = new FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;
            // This flag is what makes Update call ComponentAnimation each frame.
            IsComponentAnimation = true;
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }

        private void ComponentAnimation(GameTime gameTime)
        {
            // The slide animation decides when the whole animation is over; the scale animation
            // may finish earlier.
            if (TransformAnimation.IsAnimation)
            {
                float scale = 0;
                if (ScaleAnimation.IsAnimation)
                    scale = ScaleAnimation.Update(gameTime);
                // A scale of 0 here means the scale animation has already ended, so only the
                // translation is kept.
                if (scale != 0)
                {
                    Vector2 translation = TransformAnimation.Update(gameTime);
                    // Moves the top-centre of Rectf to the origin, scales, moves it back and then
                    // applies the slide; with Rectf at (100, 200) and width 400, the scale pivots
                    // on (300, 200).
                    MatrixComponentAnimation =
                        Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
                        Matrix.CreateScale(new Vector3(scale, scale, 1)) *
                        Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) *
                        Matrix.CreateTranslation(new Vector3(translation, 0));
                }
                else
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
            }
            else
            {
                // Clearing the flag stops Update from calling this method again.
                IsComponentAnimation = false;
                if (IsHide)
                {
                    Enabled = false;
                    Visible = false;
                }
                // Unload removes and disposes the component, so nothing may use it after this
                // point.
                if (IsDispose)
                    Unload();
            }
        }

        /// <summary>
        /// Показывает все UIElements на панели
        /// </summary>
        private void ComponentOpenAnimation()
        {
            // Each control rises from the bottom of the screen (an offset of the real height minus
            // its Y) while its scale grows from 0 to 1; the OK button is left out in demo mode.
            if (!IsDemo)
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                    0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            BtnReset.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnReset.Rectf.Y), Vector2.Zero, Duralation, Delay);
            RulerSliderRed.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderRed.Rectf.Y), Vector2.Zero, Duralation, Delay);
            RulerSliderGreen.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderGreen.Rectf.Y), Vector2.Zero, Duralation, Delay);
            RulerSliderBlue.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderBlue.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }


        /// <summary>
        /// Closes the panel. Enabled controls slide down and shrink to 0.8 while marked to hide and
        /// dispose, disabled ones are unloaded at once, and the component finally runs the same
        /// disposing animation on itself.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float duralation = 0.4f;
            if (TextView.Enabled)
                TextView.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                    1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - TextView.Rectf.Y), duralation, Delay, true, true);
            else
                TextView.Unload();
            if (SwitchFuncButtons.Enabled)
                SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                    1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), duralation, Delay, true, true);
            else
                SwitchFuncButtons.Unload();

            if (!IsDemo)
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                    1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), duralation, Delay, true, true);
            else
                OkButton.Unload();
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), duralation, Delay, true, true);
            BtnReset.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnReset.Rectf.Y), duralation, Delay, true, true);
            RulerSliderRed.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderRed.Rectf.Y), duralation, Delay, true, true);
            RulerSliderGreen.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderGreen.Rectf.Y), duralation, Delay, true, true);
            RulerSliderBlue.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderBlue.Rectf.Y), duralation, Delay, true, true);

            // The mask view handles its own fade-out.
            ImageMaskView.FadeCloseAnimation();
            // Index 3 is the settings tab; only then are its controls showing and worth animating
            // out with disposal, and otherwise they are unloaded directly.
            if (SwitchFuncButtons.SelectedIndex == 3)
                SettingCloseAnimation(true);
            else
            {
                SliderBrushSize.Unload();
                SliderHardness.Unload();
                SliderBrushAlpha.Unload();
                SwitchMaskButtons.Unload();
            }

            SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), duralation, Delay, true, true);
        }

        /// <summary>
        /// Slides the four settings controls up into place with the same open animation used by the
        /// main controls.
        /// </summary>
        private void SettingOpenAnimation()
        {
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        /// isDispose defaults to false when the user only leaves the settings tab, so the controls
        /// are hidden but kept for reopening.
        /// </summary>
        private void SettingCloseAnimation(bool isDispose = false)
        {
            float duralation2 = 0.4f;
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), duralation2, Delay, true, isDispose);
            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), duralation2, Delay, true, isDispose);
            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), duralation2, Delay, true, isDispose);
            SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y), duralation2, Delay, true, isDispose);
        }


        /// <summary>
        /// Each frame: advance the component and hint animations, stop if disposing, feed ruler and
        /// settings slider changes into the shader and brush, and then react to a new touch frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (IsComponentAnimation)
                ComponentAnimation(gameTime);
            if (StartFromHereAnimation.IsAnimation)
                StartFromHereAnimation.Update(gameTime);
            if (IsDisposing) return;

            // A ruler counts as active while it is held or while its TAnimation is still moving
            // the value after release.
            bool isSliderTouchCaptured = RulerSliderRed.IsTouchCaptured || RulerSliderRed.TAnimation.IsAnimation;
            bool isSliderTouchCaptured2 = RulerSliderGreen.IsTouchCaptured || RulerSliderGreen.TAnimation.IsAnimation;
            bool isSliderTouchCaptured3 = RulerSliderBlue.IsTouchCaptured || RulerSliderBlue.TAnimation.IsAnimation;
            bool isRightValue = RedValue != RulerSliderRed.Value;
            bool isRightValue2 = GreenValue != RulerSliderGreen.Value;
            bool isRightValue3 = BlueValue != RulerSliderBlue.Value;
            // New values are pushed only when something is active and at least one ruler differs
            // from the last pushed value.
            if ((IsApplyEffectInDraw || isSliderTouchCaptured || isSliderTouchCaptured2 || isSliderTouchCaptured3) && (isRightValue || isRightValue2 || isRightValue3))
            {
                RulerSlidersValueChanged();
            }
            else if (IsApplyEffectInDraw && !RulerSliderRed.IsTouchCaptured
                && !RulerSliderGreen.IsTouchCaptured && !RulerSliderBlue.IsTouchCaptured)
            {
                // Reached when live drawing is on, no ruler is held, and no pushed value differs.
                // Because the rulers have no release event wired, the release is handled here: the
                // effect is baked and live drawing is turned off.
                RulerSlider_TouchCaptureFinished(null, null);
            }

            bool isSliderTouchCaptured5 = SliderBrushSize.IsTouchCaptured || SliderBrushSize.TAnimation.IsAnimation;
            // Brush size follows the slider while it is held or still animating, but only when its
            // value changed.
            if (isSliderTouchCaptured5)
            {
                if (BrushSizeValue != SliderBrushSize.Value)
                {
                    SliderBrushSizeChanged();
                }
            }
            bool isSliderTouchCaptured6 = SliderBrushAlpha.IsTouchCaptured || SliderBrushAlpha.TAnimation.IsAnimation;
            if (isSliderTouchCaptured6)
            {
                if (BrushAlphaValue != SliderBrushAlpha.Value)
                {
                    SliderBrushAlphaChanged();
                }
            }
            bool isSliderTouchCaptured8 = SliderHardness.IsTouchCaptured || SliderHardness.TAnimation.IsAnimation;
            if (isSliderTouchCaptured8)
            {
                if (HardnessValue != SliderHardness.Value)
                {
                    SliderHardnessChanged();
                }
            }

            // Touches are handled once per new frame index from LoaddedEffects; otherwise the
            // early return skips the rest of Update.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            else return;
            TCollection = LoaddedEffects.TCollection;
            // On the settings tab, a touch above the mask button row leaves the settings page by
            // reselecting the last tool on the function switch.
            if (!ImageMaskView.IsShowBrushSize && !IsDontTouch && TCollection.Count > 0
                && ImageMaskView.PaintMode == PaintModes.Settings)
            {
                if (TCollection[0].Position.Y < SwitchMaskButtons.Rectf.Y - PlatformSpec.ItemsMargin)
                {
                    SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
                    return;
                }
            }
        }

        /// <summary>
        /// Switches to live drawing. For a non-static texture, it turns on the preview, refreshes
        /// the result and clears the mask to black. It then fixes the source rectangle from the
        /// view's pan and zoom and hides the view, so only DrawEffect shows the image.
        /// </summary>
        private void RulerSlider_TouchCaptureStarted(object sender, EventArgs e)
        {
            if (!ImageMaskView.IsStaticTexture)
            {
                ImageMaskView.IsShowPreview = true;
                ImageMaskView.UpdateResult();
                ImageMaskView.ClearMask(Color.Black);
            }
            // Computed once per grab, so the visible window stays fixed during the drag.
            CalcSourceRect();
            IsApplyEffectInDraw = true;
            ImageMaskView.Enabled = false;
            ImageMaskView.Visible = false;
            // Marks that a grab started, so the first-use reveal and the hint stop in the finish
            // handler run only after a real start.
            SliderTouchCaptureStart = true;
        }

        bool SliderTouchCaptureStart;
        /// <summary>
        /// Ends live drawing. After the first completed grab, it reveals the function switch and
        /// unblocks the mask view, and it stops the hint. It then renders the mixer once into
        /// Text2DEff from the result backup and shows the view again.
        /// </summary>
        private void RulerSlider_TouchCaptureFinished(object sender, EventArgs e)
        {
            // A switch that is both hidden and disabled means this is the first completed ruler
            // use.
            if (!SwitchFuncButtons.Visible && !SwitchFuncButtons.Enabled && SliderTouchCaptureStart)
            {
                ImageMaskView.IsDontTouch = false;
                SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                                0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }

            if (StartFromHereAnimation.IsAnimation && SliderTouchCaptureStart)
            {
                StartFromHereAnimation.Stop();
                TextView.FadeCloseAnimation();
            }
            SliderTouchCaptureStart = false;
            IsApplyEffectInDraw = false;
            ImageMaskView.Enabled = true;
            ImageMaskView.Visible = true;
            // Bakes the current shifts into the shared render target with the full-coverage mask.
            ApplyEffect(ref ImageMaskView.Text2DResultBackup);
            if (ImageMaskView.IsStaticTexture)
                ImageMaskView.IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Converts each ruler value to a shader shift and records it. With the ranges -100..101,
        /// the offset is -100 + 200 / 2 = 0, so a value of 25 gives a shift of 0.25.
        /// </summary>
        private void RulerSlidersValueChanged()
        {
            ImageMaskView.ShowBeforeAfterButton();
            float val1 = rulerRStart + (rulerREnd - rulerRStart - 1) / 2f + RulerSliderRed.Value;
            float val2 = rulerGStart + (rulerGEnd - rulerGStart - 1) / 2f + RulerSliderGreen.Value;
            float val3 = rulerBStart + (rulerBEnd - rulerBStart - 1) / 2f + RulerSliderBlue.Value;
            EffChannelMixer.Parameters["RedShift"].SetValue(val1 * 0.01f);
            EffChannelMixer.Parameters["GreenShift"].SetValue(val2 * 0.01f);
            EffChannelMixer.Parameters["BlueShift"].SetValue(val3 * 0.01f);

            RedValue = RulerSliderRed.Value;
            GreenValue = RulerSliderGreen.Value;
            BlueValue = RulerSliderBlue.Value;
            IsApplyEffectInDraw = true;
        }

        /// <summary>
        /// Same conversion as RulerSlidersValueChanged, for the red channel only.
        /// </summary>
        private void RulerSliderRedChanged()
        {
            ImageMaskView.ShowBeforeAfterButton();
            float val = rulerRStart + (rulerREnd - rulerRStart - 1) / 2f + RulerSliderRed.Value;
            EffChannelMixer.Parameters["RedShift"].SetValue(val * 0.01f);
            RedValue = RulerSliderRed.Value;
            IsApplyEffectInDraw = true;
        }

        private void RulerSliderGreenChanged()
        {
            ImageMaskView.ShowBeforeAfterButton();
            float val = rulerGStart + (rulerGEnd - rulerGStart - 1) / 2f + RulerSliderGreen.Value;
            EffChannelMixer.Parameters["GreenShift"].SetValue(val * 0.01f);
            GreenValue = RulerSliderGreen.Value;
            IsApplyEffectInDraw = true;
        }

        private void RulerSliderBlueChanged()
        {
            ImageMaskView.ShowBeforeAfterButton();
            float val = rulerBStart + (rulerBEnd - rulerBStart - 1) / 2f + RulerSliderBlue.Value;
            EffChannelMixer.Parameters["BlueShift"].SetValue(val * 0.01f);
            BlueValue = RulerSliderBlue.Value;
            IsApplyEffectInDraw = true;
        }

        private void Slider_TouchCaptureFinished(object sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = false;
        }

        private void Slider_TouchCaptureStarted(object sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = true;
        }

        /// <summary>
        /// Stores the new size and resends it together with the current hardness, since UpdateBrush
        /// takes both.
        /// </summary>
        private void SliderBrushSizeChanged()
        {
            BrushSizeValue = SliderBrushSize.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        private void SliderBrushAlphaChanged()
        {
            // The cast truncates, so a slider value of 7.9 becomes 7.
            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            ImageMaskView.SetBrushAlpha(BrushAlphaValue);
        }

        private void SliderHardnessChanged()
        {
            HardnessValue = SliderHardness.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        /// <summary>
        /// One-shot mask actions. Clear and Fill also pick the tool to return to (Paint after
        /// clearing to black, Eraser after filling with white), unless Move was the last tool.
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

        /// <summary>
        /// Maps the function switch to a paint mode. Leaving index 3 closes the settings page
        /// without disposal, and choosing index 3 opens the settings controls.
        /// </summary>
        private void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            if (e.Index != 3 && e.LastIndex == 3)
                SettingCloseAnimation();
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
                // Settings leaves LastSelectedIndex unchanged, so the gesture in Update returns to
                // the tool used before.
                case 3:
                    ImageMaskView.PaintMode = PaintModes.Settings;
                    SettingOpenAnimation();
                    break;
            }
        }

        /// <summary>
        /// Starts live drawing as if a ruler were grabbed and zeroes the stored values so Update
        /// sees a difference. It then animates all rulers to index 100, the middle of the timeline,
        /// and the release branch in Update bakes the result once they settle.
        /// </summary>
        private void BtnReset_Clicked(object sender, EventArgs e)
        {
            RulerSlider_TouchCaptureStarted(null, null);
            RedValue = GreenValue = BlueValue = 0;
            RulerSliderRed.SelectValue(100, true);
            RulerSliderBlue.SelectValue(100, true);
            RulerSliderGreen.SelectValue(100, true);
        }

        /// <summary>
        /// Returns the panel to its starting hint state: a white result, rulers at the middle
        /// without animation, the function switch hidden, and the hint shown with its counter reset
        /// and its first elastic cycle restarted.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
                IsDemoFinished = true;
            ImageMaskView.ClearResult(Color.White);
            RulerSliderRed.SelectValue(100, false);
            RulerSliderBlue.SelectValue(100, false);
            RulerSliderGreen.SelectValue(100, false);
            SwitchFuncButtons.Enabled = false;
            SwitchFuncButtons.Visible = false;
            TextView.Visible = true;
            TextView.Enabled = true;
            StartFromHereDialogShowIndex = 0;
            StartFromHereAnimation.Init(0, 1, Elastic.EaseInOut, 2, false, false, 0);
        }

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            if (!IsStaticTexture)
                ImageMaskView.ClearResult(Color.Black);
            // The handler removes itself so a second tap cannot start the close twice.
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
            if (SwitchFuncButtons.SelectedIndex == 4)
                SettingCloseAnimation();
        }

        private void OkButton_Clicked(object sender, EventArgs e)
        {
            // Saves the mask view's result before the close animation starts disposing the
            // controls.
            ImageMaskView.SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
            if (SwitchFuncButtons.SelectedIndex == 4)
                SettingCloseAnimation();
        }

        public override void Draw(GameTime gameTime)
        {
            // The live effect is drawn before base.Draw, only while a ruler is active or settling.
            if (IsApplyEffectInDraw) DrawEffect();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws a solid rectangle by stretching the 1x1 texture to the given size plus 10 scaled
        /// units of height.
        /// </summary>
        private void DrawRect(Vector2 pos, Vector2 size)
        {
            float width = size.X;
            float height = size.Y;
            Vector2 rectSize = new Vector2(width, height + 10 * PlatformSpec.Scale);
            SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);
            SBatch.Draw(Text2dPoint, pos,
                    null, PlatformSpec.OnScreenTextBgColor, 0f, Vector2.Zero, rectSize, SpriteEffects.None, 0f);
            SBatch.End();
        }

        /// <summary>
        /// Renders text2d through the mixer at its own size into Text2DEff, with the white 1x1
        /// texture as the mask so the shift applies everywhere. Immediate mode keeps the pass
        /// applied after Begin active for the draw that follows.
        /// </summary>
        private void ApplyEffect(ref Texture2D text2d)
        {
            GraphicsDevice.SetRenderTarget(Text2DEff);
            // The white clear fills any part of the target that the source does not cover.
            GraphicsDevice.Clear(Color.White);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            EffChannelMixer.Parameters["inputTextureMask"].SetValue(Text2dPoint);
            EffChannelMixer.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(text2d, Vector2.Zero,
                    Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }   

        /// <summary>
        /// Draws the visible window of the result backup at the view's position and zoom, first
        /// plain and then through the mixer with the painted mask. It then covers the lower strip
        /// with the saved background clip.
        /// </summary>
        private void DrawEffect()
        {
            Texture2D text2d = ImageMaskView.Text2DResultBackup;
            SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);
            SBatch.Draw(text2d, SpritePos + Rectf.Location,
                        new Rectangle?(SourceRect), Color.White, 0f, Vector2.Zero, ImageMaskView.SpriteScale, SpriteEffects.None, 0f);
            SBatch.End();

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            // RT2dPaintBackup as the mask limits the colour shift to the painted areas of the
            // image.
            EffChannelMixer.Parameters["inputTextureMask"].SetValue(ImageMaskView.PaintView.RT2dPaintBackup);
            EffChannelMixer.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(text2d, SpritePos + Rectf.Location,
                        new Rectangle?(SourceRect), Color.White, 0f, Vector2.Zero, ImageMaskView.SpriteScale, SpriteEffects.None, 0f);
            SBatch.End();

            // BackGround
            SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);
            // Drawn last, so any image overhang onto the control block is hidden.
            SBatch.Draw(Rt2dBgClip, BgPos,
                null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
            SBatch.End();
        }


        /// <summary>
        /// Works out which texel window of the backup is on screen. With a pan of (-50, 20) and a
        /// scale of 2, posX = 25 and posY = 0, so SourceRect starts at (25, 0), and SpritePos
        /// clamps to (0, 20).
        /// </summary>
        private void CalcSourceRect()
        {
            Texture2D text2d = ImageMaskView.Text2DResultBackup;
            float posX = ImageMaskView.SpritePos.X > 0 ? 0 : -ImageMaskView.SpritePos.X / ImageMaskView.SpriteScale;
            float posY = ImageMaskView.SpritePos.Y > 0 ? 0 : -ImageMaskView.SpritePos.Y / ImageMaskView.SpriteScale;

            float width = Rectf.Width / ImageMaskView.SpriteScale;
            float height = Rectf.Height / ImageMaskView.SpriteScale;
            // Clamped so the window never extends past the texture.
            if (width > text2d.Width) width = text2d.Width;
            if (height > text2d.Height) height = text2d.Height;

            int posX2 = (int)Math.Round(posX);
            int posY2 = (int)Math.Round(posY);
            // The rounding remainder is added to SpritePos; for example, posX 25.3 rounds to 25
            // and adds -0.3 to SpritePos.X.
            float diffToCleanX = posX2 - posX;
            float diffToCleanY = posY2 - posY;

            SourceRect = new Rectangle(posX2, posY2, (int)Math.Round(width), (int)Math.Round(height));
            SpritePos = new Vector2(ImageMaskView.SpritePos.X < 0 ? 0 : ImageMaskView.SpritePos.X,
                ImageMaskView.SpritePos.Y < 0 ? 0 : ImageMaskView.SpritePos.Y);

            SpritePos += new Vector2(diffToCleanX, diffToCleanY);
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
        /// Takes the component out of the game and releases what it created. The transform and
        /// scale animations are null until SetMatrixAnimation has run, hence the checks.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);
            if (TransformAnimation != null) TransformAnimation.Unload();
            if (ScaleAnimation != null) ScaleAnimation.Unload();

            StartFromHereAnimation.Unload();

            // Disposed without a null check, so Unload must run after LoadContent and only once.
            Text2dPoint.Dispose();
            Text2dPoint = null;
            if (Rt2dBgClip != null)
            {
                Rt2dBgClip.Dispose();
                Rt2dBgClip = null;
            }
            // Disposes the component itself after the textures are released.
            base.Dispose();
        }

        /// <summary>
        /// Transform built by ComponentAnimation from the scale and slide animations.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation = false;
        /// <summary>
        /// Flags copied from SetMatrixAnimation that tell ComponentAnimation to hide or unload the
        /// component when the slide ends.
        /// </summary>
        bool IsHide = false, IsDispose = false;
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;
        /// <summary>
        /// Screen position and texel window computed by CalcSourceRect and drawn by DrawEffect.
        /// </summary>
        Vector2 SpritePos;
        Rectangle SourceRect;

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
