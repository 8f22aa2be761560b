/*
 * Builds a levels-adjustment screen. It adds child UI controls to the game, computes per-channel
 * histograms of a source texture to draw behind a three-thumb range slider, and turns that
 * slider's start, center and end values into parameters for a levels shader. LoadContent lays out
 * and creates the children, the first Update builds the histograms, and each later Update copies
 * slider movement into the per-channel Values array. While the range slider is held, Draw previews
 * the effect through the paint mask over the image view, and on release ApplyEffect bakes the
 * result into Text2DEff. Close animations end in Unload, which removes the component and frees its
 * textures.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SharedClasses;
using System.Linq;
using Microsoft.Xna.Framework.Input.Touch;
using XNAAnimation;

namespace XnaUI
{
    /// <summary>
    /// The constructor gives this component draw order 0 and the image view gets 1, while most
    /// child controls use 3 or more. The effect preview that this component draws while the range
    /// slider is held therefore sits under the controls.
    /// </summary>
    public class LevelsComp : DrawableGameComponent
    {
        //------------------------------------------------        
        private SpriteBatch SBatch;
        /// <summary>
        /// A 1x1 texture that is scaled up to draw histogram bars and the dark strip behind the
        /// value text. ApplyEffect also passes it as the whole-image mask.
        /// </summary>
        private Texture2D Text2dPoint;
        //------------------------------------------------
        private UISwitchView SwitchFuncButtons;
        /// <summary>
        /// Brush settings sliders. They are shown only while the Settings tool (index 3) is
        /// selected, and their values go to ImageMaskView.UpdateBrush and SetBrushAlpha.
        /// </summary>
        private UISliderView SliderHardness;
        private UISliderView SliderBrushSize;
        private UISliderView SliderBrushAlpha;
        /// <summary>
        /// Slider with start, center and end thumbs for the selected channel, with that channel's
        /// histogram render target as its background graph.
        /// </summary>
        private UIRangeSliderView RangeSlider;
        private UISwitchButtonView SwitchMaskButtons;
        /// <summary>
        /// Chooses which Values entry the range slider edits: 0 is R, 1 is G, 2 is B and 3 is the
        /// combined RGB channel.
        /// </summary>
        private UISwitchButtonViewVerticle UISwitchRgb;
        private UIImageMaskView ImageMaskView;
        private UITextModBigIcon TextView;
        /// <summary>
        /// Cancel and Ok both start the close animation. Ok saves the image view's result first,
        /// and Cancel clears it to white when the texture is not static.
        /// </summary>
        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }
        private UIButtonView BtnReset;
        //---------------------------
        private RenderTarget2D Rt2dScale;
        /// <summary>
        /// Holds the strip of the blurred background that lies below the controls line. DrawEffect
        /// draws it last, at BgPos.
        /// </summary>
        private RenderTarget2D Rt2dBgClip;

        /// <summary>
        /// Holds the baked result. It starts as a plain copy of the source, ApplyEffect redraws it
        /// through the levels shader, and it is handed by ref to ImageMaskView.
        /// </summary>
        private RenderTarget2D Text2DEff;
        /// <summary>
        /// Holds the unmodified input. It feeds the histogram, the baked effect and the image view.
        /// </summary>
        private Texture2D Text2DSource;
        private Texture2D Text2dBlurPoint;

        /// <summary>
        /// One chart per Values index, each the size of the range slider. LoadContent fills them
        /// with a solid color, and the first Update redraws them with histogram bars.
        /// </summary>
        private RenderTarget2D Rt2DChartR;
        private RenderTarget2D Rt2DChartG;
        private RenderTarget2D Rt2DChartB;
        private RenderTarget2D Rt2DChartRGB;
        /// <summary>
        /// Levels shader. It is configured by UpdateEffectParams and used both for the live preview
        /// in DrawEffect and for the bake in ApplyEffect.
        /// </summary>
        private Effect EffLevels;
        private SpriteFont Font;
        /// <summary>
        /// Delay and duration in seconds for the open animations and the hint bounce. The close
        /// methods use their own local duration of 0.4 instead.
        /// </summary>
        private float Delay = 0, Duralation = 1;
        private Vector2 FullTextSize;
        private float TextScale;
        private Vector2 TextSize;
        private Vector2 TextSizeOrigin;
        //------------------------------------------------
        private float BrushSizeMinRatioForDemo = 40f;
        /// <summary>
        /// Ratios passed to PaintView.GetBrushSize to find the brush size slider's lower bound. The
        /// demo ratio of 40 gives a different minimum from the normal 100.
        /// </summary>
        private float BrushSizeMinRatio = 100f;
        /// <summary>
        /// Set at start so that the first Update builds the histograms once and then clears the
        /// flag.
        /// </summary>
        private bool IsHistogramCalc = true;
        /// <summary>
        /// Starts as a 0-1 fraction. LoadContent remaps it into the brush size slider's [SliderMin,
        /// 1] range before the slider is created.
        /// </summary>
        private float BrushSizeValue = 0.6f;
        private int BrushAlphaValue = 5;
        /// <summary>
        /// Chooses between two behaviours. When true, the mask starts white, Eraser is the first
        /// tool and the Invert/Clear/Fill buttons exist. When false, range slider drags show a
        /// preview and clear the mask to black.
        /// </summary>
        private bool IsStaticTexture = true;

        /// <summary>
        /// Localized labels that PrepareDrawValues puts in front of each of the three numbers in
        /// the on-screen value text.
        /// </summary>
        private string StringLczStart, StringLczCenter, StringLczEnd;
        private string DrawValues;
        private FloatAnimation StartFromHereAnimation;
        /// <summary>
        /// Index into Values, and also the chart shown in the range slider. It starts at 0 (R).
        /// </summary>
        private int SelectedRgbChannel;
        /// <summary>
        /// Last tool chosen among Move, Paint and Eraser (0-2). Update restores it when a touch
        /// lands above the settings panel, and the Clear and Fill buttons can change it to 1 or 2.
        /// </summary>
        private int LastSelectedIndex;
        private bool IsDrawValues;
        /// <summary>
        /// Per-channel (start, center, end) values on a 0-100 scale, indexed 0 R, 1 G, 2 B and 3
        /// RGB. The triple 0/50/100 is the default that LoadContent, reset and Clean restore.
        /// </summary>
        private Tuple<float, float, float>[] Values;
        private float HardnessValue = 0;
        private Vector2 Center;
        private TouchCollection TCollection;
        public bool IsDemoFinished = false;
        public bool IsDemo = false;
        /// <summary>
        /// When true, Update skips its touch check that returns from the settings panel to the last
        /// tool.
        /// </summary>
        private bool _IsDontTouch = false;
        public bool IsDontTouch
        {
            get
            {
                return _IsDontTouch;
            }
            set
            {
                _IsDontTouch = value;
            }
        }
        /// <summary>
        /// Holds scaled pixels once LoadContent or ReSize has run. GetRectf divides it back by
        /// PlatformSpec.Scale.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        public Margin Padding = new Margin();
        public float CornerRadius = PlatformSpec.ItemsCornerRadius;

        /// <summary>
        /// True while the range slider is being dragged or animated. Draw then renders the live
        /// shader preview, and Update uses the flag to detect when to bake.
        /// </summary>
        public bool IsApplyEffectInDraw { get; private set; }
        /// <summary>
        /// Set once a closing SetMatrixAnimation call passes isDispose. After that, further
        /// animation requests are ignored and Update stops handling input.
        /// </summary>
        public bool IsDisposing { get; private set; }
        public bool IsDisposeSourceAfterUnload = false;
        /// <summary>
        /// Top of the bottom control row, in unscaled units. The image view ends a margin above it,
        /// the range slider sits below the button row, and the settings controls stack upward from
        /// it.
        /// </summary>
        private float ComponentsStartY;
        private Vector2 BgPos;
        /// <summary>
        /// Counts finished bounces of the "start from here" hint. After more than
        /// StartFromHereDialogShowMax of them, the hint fades out.
        /// </summary>
        private int StartFromHereDialogShowIndex;
        private int StartFromHereDialogShowMax = 50;
        //------------------------------------------------        
        private float ChartMaxValue;
        /// <summary>
        /// Pixel size of each chart render target. It is copied from the range slider's width and
        /// height.
        /// </summary>
        private float ChartMaxValueWidth;
        private float ChartMaxValueHeight;
        List<Vector2> PathPointsR, PathPointsG, PathPointsB, PathPointsRGB;
        /// <summary>
        /// Remembered from SetMatrixAnimation. When the component animation ends, they decide
        /// whether to hide the component and whether to call Unload.
        /// </summary>
        private bool IsHide, IsDispose;
        /// <summary>
        /// Transform built each frame by ComponentAnimation. It is public, so its use lies outside
        /// this file.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        private Vector2Animation TransformAnimation;
        private FloatAnimation ScaleAnimation;
        public bool IsComponentAnimation;
        /// <summary>
        /// Last touch frame index seen from LoaddedEffects. Starting at -1 makes the first Update
        /// treat the current frame as new.
        /// </summary>
        private int TCollectionIndex=-1;
        /// <summary>
        /// Set when a range slider drag starts. It makes the first release slide in the tool
        /// buttons and stop the hint, and it is cleared after each release.
        /// </summary>
        private bool SliderTouchCaptureStart;

        /// <summary>
        /// Only stores the rectangle and the source texture; every resource and child control is
        /// created in LoadContent. The ref argument is read once here, so if the caller later
        /// reassigns its variable, this component does not see it.
        /// </summary>
        public LevelsComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            this.Rectf = rect;
            this.Text2DSource = text2DSource;
            DrawOrder = 0;
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        /// <summary>
        /// Returns Rectf in unscaled units, the inverse of the Scale call at the end of LoadContent
        /// and ReSize.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }
        /// <summary>
        /// The order of steps matters. Text2DEff must exist before ImageMaskView is built,
        /// ImageMaskView before the brush size range is computed, and every child before
        /// ComponentOpenAnimation and the closing SwitchFuncButtons_ItemSelected call, which all
        /// use them.
        /// </summary>
        protected override void LoadContent()
        {
            // All four channels start at start 0, center 50 and end 100. UpdateEffectParams maps
            // this triple to minimum 0, middle 1.0 and maximum 1.
            Values = new Tuple<float, float, float>[] {
                new Tuple<float, float, float>(0, 50, 100),//r
                new Tuple<float, float, float>(0, 50, 100),//g
                new Tuple<float, float, float>(0, 50, 100),//b
                new Tuple<float, float, float>(0, 50, 100),//RGB
            };
            StringLczStart = Strings.GetString("Start");
            StringLczCenter = Strings.GetString("Center");
            StringLczEnd = Strings.GetString("End");
            Font = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            XnaHelper.LoadTexture(out Text2dBlurPoint, "Content/ComponentIcons/dot.png");
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // An int of -1 has every bit set, so the single pixel is opaque white in every
            // channel.
            Text2dPoint.SetData(new int[] { -1 });
            // The layout below is computed in unscaled units. Rectf and ItemsRectf are multiplied
            // by PlatformSpec.Scale only near the end of this method.
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X,
                Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right),
                Rectf.Height - (Padding.Top + Padding.Bottom));
            float IconSize = PlatformSpec.PanelHeight;
            float SliderSize = PlatformSpec.GetScaledSizeIfDemo(100);
            float SliderWidth = Rectf.Width / 1.4f;
            //------------------------------------------------
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (PlatformSpec.PanelHeight + SliderSize + (PlatformSpec.ItemsMargin * 2));
            ChartMaxValueWidth = SliderWidth;
            ChartMaxValueHeight = SliderSize;
            // The charts match the range slider's size, so their bars fill its background pixel
            // for pixel before any scaling the slider itself applies.
            Rt2DChartR = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ChartMaxValueWidth, (int)ChartMaxValueHeight);
            Rt2DChartG = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ChartMaxValueWidth, (int)ChartMaxValueHeight);
            Rt2DChartB = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ChartMaxValueWidth, (int)ChartMaxValueHeight);
            Rt2DChartRGB = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ChartMaxValueWidth, (int)ChartMaxValueHeight);
            // Each chart gets a solid fill as a placeholder. CalcAndPrepareHistogram clears and
            // redraws all four on the first Update.
            GraphicsDevice.SetRenderTarget(Rt2DChartR);
            GraphicsDevice.Clear(Color.Red);
            GraphicsDevice.SetRenderTarget(Rt2DChartG);
            GraphicsDevice.Clear(Color.Green);
            GraphicsDevice.SetRenderTarget(Rt2DChartB);
            GraphicsDevice.Clear(Color.Blue);
            GraphicsDevice.SetRenderTarget(Rt2DChartRGB);
            GraphicsDevice.Clear(Color.White);
            GraphicsDevice.SetRenderTarget(null);
            EffLevels = LoaddedEffects.Levels;
            // Text2DEff is the same size as the source and starts as an unmodified copy drawn over
            // white. The image view therefore shows the original until the first bake.
            Text2DEff = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height);
            GraphicsDevice.SetRenderTarget(Text2DEff);
            GraphicsDevice.Clear(Color.White);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
            // Fills DrawValues and the text metrics for the initial channel. This needs Font and
            // Values, both set earlier in this method.
            PrepareDrawValues();
            // The image view takes the full width and ends one margin above the control row.
            Rectanglef ImageMaskViewRectf = new Rectanglef(
                ItemsRectf.X,
                ItemsRectf.Y,
                ItemsRectf.Width,
                ComponentsStartY - ItemsRectf.Y - PlatformSpec.ItemsMargin);
            // Passed to the image view and to GetBrushSize below, where it gives the largest
            // brush, which the slider treats as 1.
            float MaxBrushSizeRatio = 6f;
            ImageMaskView = new UIImageMaskView(Game, ImageMaskViewRectf, ref Text2DSource, ref Text2DEff, ref Text2DEff, IsStaticTexture ? Color.White : Color.Black, HardnessValue, BrushSizeValue)
            {
                IsShowBrushSizeAfterLoaded = false,
                IsDisposeSourceAfterUnload = IsDisposeSourceAfterUnload,
                IsPaintViewVisible = false,
                IsStaticTexture = IsStaticTexture,
                IsShowBrushSizeValue = true,
                IsInitWithFadeAnimation = true,
                BgColor = Color.Transparent,
                ControlBgColor = Color.Transparent,
                BrushColor = Color.Black,
                MinScale = 1f,
                MaxScale = PlatformSpec.MaxScale,
                FadeAnimDuralation = 1f,
                IsShowBrushCursor = true,
                IsShowBrushSize = false,
                IsShowPreview = false,
                IsShowPreviewOnTouch = !IsStaticTexture,
                PaintViewMaxSize = PlatformSpec.PaintViewMaxSize,
                MaxBrushSizeRatio = MaxBrushSizeRatio,
                BrushAlpha = BrushAlphaValue
            };
                Game.Components.Add(ImageMaskView);
            ImageMaskView.Initialize();
            ImageMaskView.DrawOrder = 1;
            // The image view ignores touches until the first range slider release clears this flag
            // in RangeSlider_TouchCaptureFinished.
            ImageMaskView.IsDontTouch = true;

            // The brush size slider is normalized to the largest brush (ratio 6). Its minimum is
            // the size at ratio 100, or 40 in demo mode, divided by that largest size.
            float Min = ImageMaskView.PaintView.GetBrushSize(MaxBrushSizeRatio);
            float BrushSizeMin = IsDemo ? BrushSizeMinRatioForDemo : BrushSizeMinRatio;
            float SliderMin = ImageMaskView.PaintView.GetBrushSize(BrushSizeMin)/Min;
            // Maps the stored 0-1 fraction onto [SliderMin, 1]. For example, if SliderMin were
            // 0.1, the default 0.6 would become 0.1 + 0.9 * 0.6 = 0.64.
            BrushSizeValue = SliderMin+((1-SliderMin) * BrushSizeValue) ;
            //-------------------------------                                                
            Rectanglef CancelButtonRectf = new Rectanglef(
                ItemsRectf.X + (-(IconSize / 2)
                    * CornerRadius),
                 ComponentsStartY,
                IconSize, IconSize);
            // The cancel button sits at the left of the control row and is shifted left by half an
            // icon times CornerRadius.
            CancelButton = new UIButtonView(Game, CancelButtonRectf,
                SwitchModes.IconOnly,
                "Content/ComponentIcons/Cancel.png",
                null,
                ButtonContentModes.Horizontal,
                "")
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
            // Cancel and Ok start disabled and hidden here. ComponentOpenAnimation later starts
            // their slide-in animations.
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;

            Rectanglef OkButtonRectf = new Rectanglef(
                 ItemsRectf.X + ItemsRectf.Width - IconSize,
                 ComponentsStartY,
                IconSize, IconSize);
            OkButton = new UIButtonView(Game, OkButtonRectf,
                SwitchModes.IconOnly,
                "Content/ComponentIcons/Ok.png",
                null,
                ButtonContentModes.Horizontal,
                "")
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
            //-------------------------------
            List<string> LstItems = new List<string>();
            LstItems.Add(Strings.GetString("Move"));
            LstItems.Add(Strings.GetString("Apply"));
            LstItems.Add(Strings.GetString("Wipe"));
            LstItems.Add(Strings.GetString("Settings"));
            List<string> LstIcons = new List<string>();
            LstIcons.Add("Content/ComponentIcons/MultiTouch.png");
            LstIcons.Add("Content/ComponentIcons/Apply.png");
            LstIcons.Add("Content/ComponentIcons/Wipe.png");
            LstIcons.Add("Content/ComponentIcons/CompSettings.png");
            // The tool switch is four icons wide, one per item, and is centered in the items area.
            // The settings sliders reuse this width as ItemsWidth.
            float SwitchFuncButtonsWidth = LstItems.Count * IconSize;
            Rectanglef SwitchFuncButtonsRectf = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2 - SwitchFuncButtonsWidth / 2,
                ComponentsStartY,
                SwitchFuncButtonsWidth,
                IconSize);
            // Tool indices are 0 Move, 1 Paint, 2 Eraser and 3 Settings. A static texture starts
            // with the eraser and any other texture starts with paint.
            int SelectedIndex = IsStaticTexture ? 2 : 1;
            SwitchFuncButtons = new UISwitchView(Game, SwitchFuncButtonsRectf, LstItems, LstIcons, SelectedIndex)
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
            // The tool switch stays hidden until the first range slider release slides it in.
            SwitchFuncButtons.Enabled = false;
            SwitchFuncButtons.Visible = false;
            float ItemsWidth = SwitchFuncButtonsWidth;
            float ItemsHeigth = PlatformSpec.SliderHeight;
            // The range slider row starts one icon row and one margin below ComponentsStartY.
            float YOffset = ComponentsStartY + IconSize + PlatformSpec.ItemsMargin;
            Rectanglef RangeSliderRectf = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2,
                YOffset,
                SliderWidth,
                SliderSize);
            RangeSlider = new UIRangeSliderView(Game, RangeSliderRectf, 50, 0, 100)
            {
                Text2dGraph = Rt2DChartR,
                SpriteEffectGraph = SpriteEffects.FlipVertically,
                BorderThickness = 1 * PlatformSpec.Scale,
                ThumbLineThickness = 1 * PlatformSpec.Scale,
                ThumbScaleG = 1f,
                MaxDuralation = 0.5f,
                BorderColor = PlatformSpec.UIThumbColorDark,
                ThumbColor = PlatformSpec.UIThumbColorDark,
                SelectedThumbColor = PlatformSpec.UIThumbColor,
                BgColor = Color.Transparent,
                GradientColor = Color.Black                
            };
            RangeSlider.Initialize();
            RangeSlider.DrawOrder = 3;
            Game.Components.Add(RangeSlider);
            // Only the start of a drag is subscribed. Changes and the end of a drag are found by
            // polling the slider in Update.
            RangeSlider.TouchCaptureStarted += RangeSlider_TouchCaptureStarted;
            //------------------------------------------------------------------------------

            StartFromHereAnimation = new FloatAnimation();
            // Local settings for the hint's fade-in, copied into its initializer below.
            bool IsInitWithFadeAnimation = true;
            float FadeAnimDuralation = 0.5f;
            float FadeAnimDelay = 0;
            float ImageW = 200f * PlatformSpec.AddFitScale;
            // The hint is centered horizontally and placed half a margin above the range slider
            // row.
            float ImageH = ImageW / 6.5494f;
            Rectanglef TextViewRectf = new Rectanglef(
            ItemsRectf.X + ItemsRectf.Width / 2 - ImageW / 2,
            YOffset - ImageH - (PlatformSpec.ItemsMargin/2),
            ImageW,
            ImageH);
            TextView = new UITextModBigIcon(Game, TextViewRectf,
                SwitchModes.TextAndIcon,
                "Content/ComponentIcons/StartHereDialog2.png",
                ButtonContentModes.Vertical,
                Strings.GetString("StartFromHere"))
            {
                IsInitWithFadeAnimation = IsInitWithFadeAnimation,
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
            // Only the second DrawOrder assignment lasts, so the hint draws at order 3.
            TextView.DrawOrder = 3;
            Game.Components.Add(TextView);
            // Demo mode hides the hint and never starts its bounce timer. Otherwise a 2-second
            // timer starts, and its Finished event drives the repeated bounces.
            if (IsDemo)
            {
                TextView.Visible = false;
            }
            else { StartFromHereAnimation.Init(0, 1, Elastic.EaseInOut, 2, false, false); }
            StartFromHereAnimation.Finished += StartFromHereAnimation_Finished;
            //------------------      
            List<string> LstValueNames = new List<string>();
            LstValueNames.Add("R");
            LstValueNames.Add("G");
            LstValueNames.Add("B");
            LstValueNames.Add("RGB");
            List<string> LstValueIcons = new List<string>();
            LstValueIcons.Add("Content/ComponentIcons/Red.png");
            LstValueIcons.Add("Content/ComponentIcons/Green.png");
            LstValueIcons.Add("Content/ComponentIcons/Blue.png");
            LstValueIcons.Add("Content/ComponentIcons/RGB.png");
            // The channel switch sits one margin to the right of the range slider. It has the
            // slider's height and a width of the slider height divided by 4.5.
            Rectanglef UiSwitchRgbRectf = new Rectanglef(
                RangeSliderRectf.X + RangeSliderRectf.Width + PlatformSpec.ItemsMargin,
                YOffset,
                SliderSize / 4.5f,
                SliderSize);
            UISwitchRgb = new UISwitchButtonViewVerticle(Game, UiSwitchRgbRectf,
                LstValueNames,
                LstValueIcons,
                SelectedRgbChannel)
            {
                BorderThickness = 2 * PlatformSpec.Scale,
                CornerRadius = 1f,
                ThumbScale = 0.98f,
                TextScaleHeightRatio = 0.35f,
                BorderMode = BorderModes.Single,
                RoundCornerMode = RoundCornerModes.Both,
                SwitchMode = SwitchModes.Text,
                TextColor = PlatformSpec.UITextColor,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColorDark,
            };
            UISwitchRgb.Initialize();
            UISwitchRgb.DrawOrder = 3;
            UISwitchRgb.ItemSelected += UISwitchRgb_ItemSelected;
            Game.Components.Add(UISwitchRgb);
            //------------------      
            //------------------                          
            //-------------------------------
            float BtnResetSize = IconSize / 1.5f;
            // The reset button is two thirds of an icon in size and sits one margin in from the
            // bottom-left corner of the items area.
            Rectanglef BtnResetRectf = new Rectanglef(
                ItemsRectf.X + PlatformSpec.ItemsMargin,
                ItemsRectf.Y + ItemsRectf.Height - PlatformSpec.ItemsMargin - BtnResetSize,
                BtnResetSize,
                BtnResetSize);
            BtnReset = new UIButtonView(Game, BtnResetRectf,
                SwitchModes.IconOnly,
                "Content/ComponentIcons/Reset.png",
                null,
                ButtonContentModes.Horizontal,
                "")
            {
                BlockMultiTouchDuralation = 0.3f,
                CornerRadius = 1f,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            BtnReset.Initialize();
            BtnReset.DrawOrder = 3;
            // The second assignment is the one that lasts, so the reset button draws at 103, above
            // the other controls at 3.
            BtnReset.DrawOrder = 103;
            Game.Components.Add(BtnReset);
            BtnReset.Clicked += BtnReset_Clicked;
            //------------------                          
            YOffset = PlatformSpec.ItemsMargin;
            Rectanglef SliderBrushAlphaRectf = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2 - ItemsWidth / 2,
                ComponentsStartY - ItemsHeigth - YOffset,
                ItemsWidth,
                ItemsHeigth);
            // The opacity slider runs from 1 to 100. SliderBrushAlphaChanged truncates its value
            // to an int before use.
            SliderBrushAlpha = new UISliderView(Game, SliderBrushAlphaRectf,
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
                CenterTextColor= PlatformSpec.UISliderTextColor
            };
            SliderBrushAlpha.Initialize();
            SliderBrushAlpha.DrawOrder = 3;
            Game.Components.Add(SliderBrushAlpha);
            SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;
            //------------------
            YOffset += PlatformSpec.ItemsMargin + ItemsHeigth;
            Rectanglef SliderHardnessRectf = new Rectanglef(
            ItemsRectf.X + ItemsRectf.Width / 2 - ItemsWidth / 2,
            ComponentsStartY - ItemsHeigth - YOffset,
            ItemsWidth,
            ItemsHeigth);
            // The hardness slider runs from 0 to 1 and starts at HardnessValue, which is 0.
            SliderHardness = new UISliderView(Game, SliderHardnessRectf,
                0, 1, HardnessValue)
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
            //------------------
            YOffset += PlatformSpec.ItemsMargin + ItemsHeigth;
            Rectanglef SliderBrushSizeRectf = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2 - ItemsWidth / 2,
                ComponentsStartY - ItemsHeigth - YOffset,
                ItemsWidth,
                ItemsHeigth);
            // The brush size slider's lower bound is the SliderMin computed above, and it starts
            // at the remapped BrushSizeValue.
            SliderBrushSize = new UISliderView(Game, SliderBrushSizeRectf,
                SliderMin, 1, BrushSizeValue)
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
            // Sends the remapped brush size to the image view, so the brush matches the slider
            // before any drag.
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
            //------------------
            YOffset += PlatformSpec.ItemsMargin + IconSize;
            Rectanglef SwitchMaskButtonsRectf = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2 - ItemsWidth / 2,
                ComponentsStartY - ItemsHeigth - YOffset,
                ItemsWidth,
                IconSize);
            List<string> LstItems2 = new List<string>();
            LstItems2.Add(Strings.GetString("Invert"));
            LstItems2.Add(Strings.GetString("Clear"));
            LstItems2.Add(Strings.GetString("Fill"));
            List<string> LstIcons2 = new List<string>();
            LstIcons2.Add("Content/ComponentIcons/Invert.png");
            LstIcons2.Add("Content/ComponentIcons/Clear.png");
            LstIcons2.Add("Content/ComponentIcons/Fill.png");
            // Passing -1 starts with nothing selected. The switch also unselects after a touch
            // ends, so each item acts as a one-shot command.
            SwitchMaskButtons = new UISwitchButtonView(Game, SwitchMaskButtonsRectf, LstItems2, LstIcons2, -1)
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
            // The Invert, Clear and Fill buttons are only offered for a static texture.
            if (!IsStaticTexture)
            {
                SwitchMaskButtons.Enabled = false;
                SwitchMaskButtons.Visible = false;
            }
            //------------------

            Rectf = Rectf.Scale(PlatformSpec.Scale);
            // From here on, Rectf and ItemsRectf are in scaled pixels. Center is taken from the
            // scaled rectangle.
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);
            // Needs ComponentsStartY, so it must follow the layout above.
            LoadBgClip();
            ComponentOpenAnimation();
            // The settings controls stay disabled until the Settings tool is chosen.
            // SwitchFuncButtons_ItemSelected then runs their open animation.
            SwitchMaskButtons.Enabled = false;
            SliderBrushSize.Enabled = false;
            SliderHardness.Enabled = false;
            SliderBrushAlpha.Enabled = false;
            // Calls the handler by hand with LastIndex -1, so the starting tool's PaintMode is
            // applied without closing the settings panel.
            SwitchFuncButtons_ItemSelected(null, new ItemSelectedEventArgs { Index = SelectedIndex, LastIndex = -1 });

            base.LoadContent();
        }
        /// <summary>
        /// Renders into Rt2dBgClip the part of the screen-stretched blurred background that lies
        /// below the control line. DrawEffect paints it over its preview so the preview stays above
        /// the controls.
        /// </summary>
        private void LoadBgClip()
        {
            // ComponentsStartY is unscaled and is converted here. For example, 620 minus a margin
            // of 10, times Scale 2, gives 1220 screen pixels.
            float ControlsYOffset = (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale;
            float Width = PlatformSpec.RealResolution.Width;
            float Height = PlatformSpec.RealResolution.Height - ControlsYOffset;
            Vector2 Scale = new Vector2(
                PlatformSpec.RealResolution.Width / BGComp.Text2dBlur.Width,
                PlatformSpec.RealResolution.Height / BGComp.Text2dBlur.Height);
            // The clip target is only as tall as the screen below BgPos.Y. Drawing the background
            // at -BgPos moves that lower band to the target's origin.
            BgPos = new Vector2(0, ControlsYOffset);
            Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Width, (int)Height);
            GraphicsDevice.SetRenderTarget(Rt2dBgClip);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            // Scale stretches the blurred texture to the full real resolution, so the band lines
            // up with where the background is drawn on screen.
            SBatch.Draw(BGComp.Text2dBlur,
                -BgPos,
                null,
                Color.White,
                0f,
                Vector2.Zero,
                Scale,
                SpriteEffects.None,
                0.0f);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }
        /// <summary>
        /// Runs after each hint timer ends. It restarts a 4-second linear timer and bounces the
        /// hint, until the count passes StartFromHereDialogShowMax.
        /// </summary>
        private void StartFromHereAnimation_Finished(object sender, EventArgs e)
        {
            // With a maximum of 50, the 51st finished timer fades the hint out and stops the loop.
            StartFromHereDialogShowIndex++;
            if (StartFromHereDialogShowIndex > StartFromHereDialogShowMax)
            {
                TextView.FadeCloseAnimation();
                return;
            }
            // Later rounds use a linear 4-second timer, where the first round used an elastic
            // 2-second one.
            StartFromHereAnimation.Init(0, 1, Linear.EaseNone, 4, false, false);
            TextView.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.95f, 1f, new Vector2(0, TextView.Rectf.Height), Vector2.Zero, Duralation, Delay);
        }
        /// <summary>
        /// Called once from Update, on the first frame, while IsHistogramCalc is still set.
        /// </summary>
        private void CreateHistogram()
        {
            CalcAndPrepareHistogram();
        }
        /// <summary>
        /// Downscales the source, reads its pixels back, counts 256-bin histograms for R, G, B and
        /// weighted luminance, then smooths each one and draws it into its chart target.
        /// </summary>
        private void CalcAndPrepareHistogram()
        {
            DrawScale();
            int[] ArrHistogramR = new int[256];
            int[] ArrHistogramG = new int[256];
            int[] ArrHistogramB = new int[256];
            int[] ArrHistogramRGB = new int[256];
            float ValueRGB = 0;
            // The buffer size assumes four bytes per pixel, in R, G, B, A order, which matches a
            // Color surface format.
            byte[] Data = new byte[Rt2dScale.Width * Rt2dScale.Height * 4]; // 4 bytes per pixel (RGBA)
            Rt2dScale.GetData(Data);

            // Calculate Histogram
            float Red = 0.299f;
            float Green = 0.587f;
            float Blue = 0.114f;

            // The RGB histogram uses the common luma weights 0.299, 0.587 and 0.114. ChartMaxValue
            // tracks the tallest R, G or B bin seen so far; the RGB bins are not part of it.
            for (int i = 0; i < Data.Length; i += 4)
            {
                ArrHistogramR[Data[i]]++;
                ArrHistogramG[Data[i + 1]]++;
                ArrHistogramB[Data[i + 2]]++;
                ValueRGB = Red * Data[i] + Green * Data[i + 1] + Blue * Data[i + 2];
                // The three weights add up to 1, so ValueRGB stays in 0-255 and the byte cast does
                // not wrap. For example, (255, 255, 255) gives 255.
                ArrHistogramRGB[(byte)ValueRGB]++;
                // Update Max
                if (ArrHistogramR[Data[i]] > ChartMaxValue)
                {
                    ChartMaxValue = ArrHistogramR[Data[i]];
                }
                if (ArrHistogramG[Data[i + 1]] > ChartMaxValue)
                {
                    ChartMaxValue = ArrHistogramG[Data[i + 1]];
                }
                if (ArrHistogramB[Data[i + 2]] > ChartMaxValue)
                {
                    ChartMaxValue = ArrHistogramB[Data[i + 2]];
                }
            }
            // Capping at 3000 stops one huge bin from flattening the rest. Bars above the cap
            // become taller than the chart and are cut off at its edge.
            if (ChartMaxValue > 3000)
            {
                ChartMaxValue = 3000;
            }
            // Bars are drawn hanging from the top of each target, and the vertical flip makes them
            // rise from the bottom inside the slider.
            RangeSlider.SpriteEffectGraph = SpriteEffects.FlipVertically;
            // CalcPointsFast smooths each histogram first and turns bin i into a point at x = i *
            // chart width / 256.
            PathPointsR = CalcPointsFast(ArrHistogramR);
            PathPointsG = CalcPointsFast(ArrHistogramG);
            PathPointsB = CalcPointsFast(ArrHistogramB);
            PathPointsRGB = CalcPointsFast(ArrHistogramRGB);
            // The RGB chart is drawn in gray so it is told apart from the three single-channel
            // charts.
            DrawHistogram(ref Rt2DChartR, PathPointsR, Color.Red);
            DrawHistogram(ref Rt2DChartG, PathPointsG, Color.Green);
            DrawHistogram(ref Rt2DChartB, PathPointsB, Color.Blue);
            DrawHistogram(ref Rt2DChartRGB, PathPointsRGB, Color.Gray);
        }
        /// <summary>
        /// Draws the source into a 200-pixel-wide target with the source's aspect ratio, which
        /// keeps the CPU readback small.
        /// </summary>
        private void DrawScale()
        {
            // The target is created once and reused on later calls. Unload disposes it.
            if (Rt2dScale == null)
            {
                int RtWidth = 200;
                // For example, a 1000x750 source gives 200 x (200 * 0.75) = 200x150, which is
                // 30,000 pixels to count.
                Rt2dScale = XnaHelper.CreateRenderTarget(GraphicsDevice, RtWidth, (int)(RtWidth * ((float)Text2DSource.Height / (float)Text2DSource.Width)));
            }
            GraphicsDevice.SetRenderTarget(Rt2dScale);
            // Clearing to white before alpha-blending means transparent source pixels are counted
            // as white.
            GraphicsDevice.Clear(Color.White);
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            SBatch.Draw(Text2DSource, new Rectangle(0, 0, Rt2dScale.Width, Rt2dScale.Height), Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }
        /// <summary>
        /// Draws one 1-pixel-wide bar per point. Each bar's height is the bin value scaled so that
        /// ChartMaxValue fills the chart height.
        /// </summary>
        private void DrawHistogram(ref RenderTarget2D Rt2DChart, List<Vector2> pointList, Color color)
        {
            GraphicsDevice.SetRenderTarget(Rt2DChart);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            // For example, a chart 100 pixels tall with a maximum of 3000 gives ScaleY of about
            // 0.0333, so a bin of 1500 draws a bar 50 pixels tall.
            float ScaleY = ChartMaxValueHeight / ChartMaxValue;
            foreach (var item in pointList)
            {
                // X is truncated to an int, so on a chart narrower than 256 pixels several bins
                // land on the same column.
                SBatch.Draw(Text2dPoint, new Rectangle((int)item.X, 0, 1, (int)(item.Y * ScaleY)), color);
            }
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }
        /// <summary>
        /// Builds a denser curve by sampling PointOnCurve between neighbouring interior bins. The
        /// number of samples for each bin comes from the integer distance between two points built
        /// from bins x-1 and x.
        /// </summary>
        private List<Vector2> CalcPoints(int[] arr)
        {
            List<Vector2> LstPoint = new List<Vector2>();
            float ScaleX = ChartMaxValueWidth / arr.Length;
            int Len = 0;
            for (int x = 2; x < arr.Length - 1; x++)
            {
                Len = (int)Vector2.Distance(
                    new Vector2(x - 1 * ScaleX, arr[x - 1]),
                    new Vector2(x * ScaleX, arr[x]));
                for (int subStep = 0; subStep < Len; subStep++)
                {
                    LstPoint.Add(PointOnCurve(
                        new Vector2((x - 2) * ScaleX, arr[x - 2]),
                        new Vector2((x - 1) * ScaleX, arr[x - 1]),
                        new Vector2(x * ScaleX, arr[x]),
                        new Vector2((x + 1) * ScaleX, arr[x + 1]),
                        (1f / Len) * subStep));
                }
            }
            return LstPoint;
        }

        /// <summary>
        /// Evaluates a Catmull-Rom segment between p1 and p2, using p0 and p3 as neighbours. At t =
        /// 0 it returns p1 and at t = 1 it returns p2.
        /// </summary>
        public Vector2 PointOnCurve(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
        {
            Vector2 ret = new Vector2();
            float t2 = t * t;
            float t3 = t2 * t;
            // X and Y use the same cubic polynomial in t, with coefficients built from the four
            // control points.
            ret.X = 0.5f * ((2.0f * p1.X) +
                (-p0.X + p2.X) * t +
                (2.0f * p0.X - 5.0f * p1.X + 4 * p2.X - p3.X) * t2 +
                (-p0.X + 3.0f * p1.X - 3.0f * p2.X + p3.X) * t3);
            ret.Y = 0.5f * ((2.0f * p1.Y) +
                (-p0.Y + p2.Y) * t +
                (2.0f * p0.Y - 5.0f * p1.Y + 4 * p2.Y - p3.Y) * t2 +
                (-p0.Y + 3.0f * p1.Y - 3.0f * p2.Y + p3.Y) * t3);
            return ret;
        }
        /// <summary>
        /// Returns one point per smoothed bin, with no interpolation. DrawHistogram draws each
        /// point as a bar.
        /// </summary>
        List<Vector2> CalcPointsFast(int[] arr)
        {
            arr = SmoothHistogram(arr);
            List<Vector2> LstPoint = new List<Vector2>();
            // For example, a 400-pixel chart gives ScaleX = 400 / 256 = 1.5625, so bin 255 lands
            // at x = 398.4375.
            float ScaleX = ChartMaxValueWidth / arr.Length;
            for (int x = 0; x < arr.Length; x++)
            {
                LstPoint.Add(new Vector2(x * ScaleX, arr[x]));
            }
            return LstPoint;
        }
        /// <summary>
        /// Applies a 0.25/0.5/0.25 average to every interior bin. The first and last bins are left
        /// at zero in the result.
        /// </summary>
        private int[] SmoothHistogram(int[] originalValues)
        {
            // A new array is filled, so every average reads only the original counts and never
            // already-smoothed neighbours.
            int[] smoothedValues = new int[originalValues.Length];
            // Define a simple 3-point smoothing kernel
            double[] kernel = { 0.25, 0.5, 0.25 };
            // Apply the kernel to smooth the histogram
            for (int i = 1; i < originalValues.Length - 1; i++)
            {
                // For example, neighbours 4, 8 and 0 give 1 + 4 + 0 = 5.
                double smoothedValue = 0;
                for (int j = 0; j < kernel.Length; j++)
                {
                    smoothedValue += originalValues[i - 1 + j] * kernel[j];
                }
                // The cast truncates, so for example 2.75 becomes 2.
                smoothedValues[i] = (int)smoothedValue;
            }
            return smoothedValues;
        }
        /// <summary>
        /// Re-lays out the top row of buttons and the settings stack against a new unscaled
        /// rectangle. The range slider, channel switch, reset button and image view are not moved
        /// here.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {

            // Unlike LoadContent, the button row here sits at the top of the items area, and the
            // settings stack grows upward from that top edge.
            ItemsRectf = new Rectanglef(
                Padding.Left + rectf.X,
                Padding.Top + rectf.Y,
                rectf.Width - (Padding.Left + Padding.Right),
                rectf.Height - (Padding.Top + Padding.Bottom));

            // IconSize is read again from PlatformSpec, so a changed panel height is picked up
            // here.
            float IconSize = PlatformSpec.PanelHeight;
            //*************************
            Rectanglef CancelButtonRectf = new Rectanglef(
                ItemsRectf.X + (-(IconSize / 2)
                    * CornerRadius),
                ItemsRectf.Y,
                IconSize, IconSize);
            // Uses the same left shift as in LoadContent: half an icon times CornerRadius.
            CancelButton.ReSize(CancelButtonRectf);
            //*************************
            Rectanglef OkButtonRectf = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width - IconSize,
                ItemsRectf.Y,
                IconSize, IconSize);
            OkButton.ReSize(OkButtonRectf);

            // The width comes from the switch's own item count, which is four as built in
            // LoadContent.
            float SwitchFuncButtonsWidth = SwitchFuncButtons.LstTextItems.Count * IconSize;
            Rectanglef SwitchFuncButtonsRectf = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2 - SwitchFuncButtonsWidth / 2,
                ItemsRectf.Y,
                SwitchFuncButtonsWidth,
                IconSize);
            SwitchFuncButtons.ReSize(SwitchFuncButtonsRectf);
            //*************************
            float ItemsWidth = SwitchFuncButtonsWidth;
            float ItemsHeigth = PlatformSpec.SliderHeight;
            // Same upward stacking as in LoadContent. Each step adds a margin and a row height,
            // and the last step adds a margin and an icon height.
            float YOffset = PlatformSpec.ItemsMargin;
            Rectanglef SliderBrushAlphaRectf = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2 - ItemsWidth / 2,
                ItemsRectf.Y - ItemsHeigth - YOffset,
                ItemsWidth,
                ItemsHeigth);
            SliderBrushAlpha.ReSize(SliderBrushAlphaRectf, false);
            //------------------
            YOffset += PlatformSpec.ItemsMargin + ItemsHeigth;
            Rectanglef SliderHardnessRectf = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2 - ItemsWidth / 2,
                ItemsRectf.Y - ItemsHeigth - YOffset,
                ItemsWidth,
                ItemsHeigth);
            SliderHardness.ReSize(SliderHardnessRectf, false);
            //------------------
            YOffset += PlatformSpec.ItemsMargin + ItemsHeigth;
            Rectanglef SliderBrushSizeRectf = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2 - ItemsWidth / 2,
                ItemsRectf.Y - ItemsHeigth - YOffset,
                ItemsWidth,
                ItemsHeigth);
            SliderBrushSize.ReSize(SliderBrushSizeRectf, false);
            //------------------
            YOffset += PlatformSpec.ItemsMargin + IconSize;
            Rectanglef SwitchMaskButtonsRectf = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2 - ItemsWidth / 2,
                ItemsRectf.Y - ItemsHeigth - YOffset,
                ItemsWidth,
                IconSize);
            SwitchMaskButtons.ReSize(SwitchMaskButtonsRectf);

            // The rectangles are scaled last, matching LoadContent, so Rectf and ItemsRectf are in
            // screen pixels again.
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);
        }


        /// <summary>
        /// Starts a scale and translate animation for this component. If isHide is set, the
        /// component is hidden at the end, and if isDispose is set, Unload is called at the end.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            // Once a disposing animation has started, later calls do nothing, so a second close
            // cannot restart or cancel it.
            if (IsDisposing)
                return;
            // IsDisposing is set straight away rather than at the end, so Update stops handling
            // input while the close animation plays.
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
        /// Advances the component animation and rebuilds MatrixComponentAnimation. It must be
        /// called every frame while IsComponentAnimation is true.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {

            // The end of the translation animation decides when the whole component animation is
            // finished.
            if (TransformAnimation.IsAnimation)
            {
                float Scale = 0;
                if (ScaleAnimation.IsAnimation)
                {
                    Scale = ScaleAnimation.Update(gameTime);
                }
                // Scale is 0 when the scale animation is no longer running or when its value is 0.
                // In that case only the translation is applied.
                if (Scale != 0)
                {
                    Vector2 TLate = TransformAnimation.Update(gameTime);
                    // Moves the top-center of Rectf to the origin, scales there, moves it back,
                    // then adds the animated offset. The control therefore grows or shrinks about
                    // its top-center.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
                        Matrix.CreateScale(new Vector3(Scale, Scale, 1)) *
                        Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) * Matrix.CreateTranslation(new Vector3(TLate.X, TLate.Y, 0));
                }
                else
                {
                    // Translation only. The vector's z is 1.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
                }
            }
            else
            {
                // At the end, the hide and dispose flags chosen in SetMatrixAnimation are applied.
                // Dispose runs through Unload, which removes this component from the game.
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
        /// <summary>
        /// Starts the slide-up for the channel switch, range slider, buttons and this component.
        /// Each one starts lower by its distance to the bottom of the screen and grows from scale 0
        /// to 1.
        /// </summary>
        private void ComponentOpenAnimation()
        {
            // In demo mode the Ok button is left out of the open animation.
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            UISwitchRgb.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - UISwitchRgb.Rectf.Y), Vector2.Zero, Duralation, Delay);
            RangeSlider.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - RangeSlider.Rectf.Y), Vector2.Zero, Duralation, Delay);
            BtnReset.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - BtnReset.Rectf.Y), Vector2.Zero, Duralation, Delay);

            // This component's own animation uses the same offset rule as the children.
            SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), Vector2.Zero, Duralation, Delay);

        }
        /// <summary>
        /// Slides every control down to the bottom edge while shrinking it to 0.8, and disposes
        /// each one when its animation ends. Controls that are not enabled are unloaded at once
        /// instead of animated.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            // Shortens the close animation, because this local hides the 1-second Duralation
            // field.
            float Duralation = 0.4f;

            // The hint may already be hidden, for example after its fade-out. A disabled hint is
            // unloaded directly.
            if (TextView.Enabled)
            {
                TextView.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - TextView.Rectf.Y), Duralation, Delay, true, true);
            }
            else
            {
                TextView.Unload();
            }

            if (SwitchFuncButtons.Enabled)
            {
                SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Duralation, Delay, true, true);
            }
            else
            {
                SwitchFuncButtons.Unload();
            }
           
            // In demo mode the Ok button was never animated in, so it is unloaded right away.
            if (IsDemo)
            {
                OkButton.Unload();
            }
            else
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Duralation, Delay, true, true);
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Duralation, Delay, true, true);

            BtnReset.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnReset.Rectf.Y), Duralation, Delay, true, true);

            RangeSlider.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - RangeSlider.Rectf.Y), Duralation, Delay, true, true);
            UISwitchRgb.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - UISwitchRgb.Rectf.Y), Duralation, Delay, true, true);
            ImageMaskView.FadeCloseAnimation();

            // If the Settings tool is active, the settings controls animate out and dispose.
            // Otherwise they are hidden, so they are unloaded immediately.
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

            // Runs last with isDispose, so IsDisposing is set and this component unloads itself
            // when its own animation ends.
            SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), Duralation, Delay, true, true);
        }
        /// <summary>
        /// Slides the four settings controls up from the bottom edge. It is called when the
        /// Settings tool is selected.
        /// </summary>
        private void SettingOpenAnimation()
        {
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }
        /// <summary>
        /// Slides the settings controls down and hides them. With isDispose they are also unloaded,
        /// which ComponentCloseAnimation uses.
        /// </summary>
        private void SettingCloseAnimation(bool isDispose = false)
        {
            float Duralation = 0.4f;
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Duralation, Delay, true, isDispose);
            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), Duralation, Delay, true, isDispose);
            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Duralation, Delay, true, isDispose);
            SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y), Duralation, Delay, true, isDispose);
        }
        /// <summary>
        /// Order per frame: advance the animations, stop if disposing, build the histogram once,
        /// sync the sliders into state, then check touches only on a new touch frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Runs before the IsDisposing check, so the close animation still advances and can
            // reach Unload.
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }
            // The hint timer is advanced here, and its Finished event drives the bounce loop.
            if (StartFromHereAnimation.IsAnimation)
            {
                StartFromHereAnimation.Update(gameTime);
            }
            // After a disposing close has started, no slider, histogram or touch handling runs.
            if (IsDisposing)
                return;

            // The histogram needs GraphicsDevice and SpriteBatch readback, so it runs on the first
            // Update rather than in LoadContent.
            if (IsHistogramCalc)
            {
                IsHistogramCalc = false;
                CreateHistogram();
            }
            //------------------------------------------------
            if ((RangeSlider.IsTouchCaptured || RangeSlider.V4TAnimation.IsAnimation)
                && (RangeSlider.ValueMin != Values[SelectedRgbChannel].Item1
                    || RangeSlider.ValueCenter != Values[SelectedRgbChannel].Item2
                    || RangeSlider.ValueMax != Values[SelectedRgbChannel].Item3))
            {
                // Reached when the range slider is held or animating and its thumbs differ from
                // the stored triple for the selected channel. The triple is copied and the live
                // preview is switched on.
                RangeSliderValueChanged();
            }
            else if (IsApplyEffectInDraw && !RangeSlider.IsTouchCaptured)
            {
                // Reached once the thumbs stop changing while the preview is on and the slider is
                // not held, for example after a reset animation. The release handler then bakes
                // the result.
                RangeSlider_TouchCaptureFinished(null, null);
            }
            // Each brush slider is polled while it is held or animating, and it pushes its value
            // only when that value differs from the stored one.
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
            // LoaddedEffects.TCollectionIndex changes once per new touch frame. If it has not
            // changed, the rest of Update is skipped, so the same touches are never handled twice.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }
            // Reads the shared touch collection. Only its first touch is checked below.
            TCollection = LoaddedEffects.TCollection;
            // Only applies in Settings mode, when no brush preview is shown, touches are allowed
            // and at least one touch is present.
            if (!ImageMaskView.IsShowBrushSize
                && !IsDontTouch
                && TCollection.Count > 0
                && ImageMaskView.PaintMode == PaintModes.Settings)
            {
                // A touch above the topmost settings row, the mask buttons minus a margin, leaves
                // Settings and goes back to the last tool among Move, Paint and Eraser.
                if (TCollection[0].Position.Y < SwitchMaskButtons.Rectf.Y - PlatformSpec.ItemsMargin)
                {
                    SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
                }
            }


        }

        /// <summary>
        /// Switches the range slider to another channel. It animates the thumbs to that channel's
        /// stored triple and swaps the background chart, passing both the new and the previous
        /// chart.
        /// </summary>
        private void UISwitchRgb_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            //------------------------------------------------
            SelectedRgbChannel = e.Index;
            // An index outside 0-3 leaves the matching texture null.
            Texture2D Newtext = null;
            // Passed as the previous chart, which SetValueAnimated receives alongside the new one.
            Texture2D Lasttext = null;
            switch (e.Index)
            {
                case 0:
                    Newtext = Rt2DChartR;
                    break;
                case 1:
                    Newtext = Rt2DChartG;
                    break;
                case 2:
                    Newtext = Rt2DChartB;
                    break;
                case 3:
                    Newtext = Rt2DChartRGB;
                    break;
                default:
                    break;
            }
            //------------------------------------------------
            switch (e.LastIndex)
            {
                case 0:
                    Lasttext = Rt2DChartR;
                    break;
                case 1:
                    Lasttext = Rt2DChartG;
                    break;
                case 2:
                    Lasttext = Rt2DChartB;
                    break;
                case 3:
                    Lasttext = Rt2DChartRGB;
                    break;
                default:
                    break;
            }
            //------------------------------------------------
            RangeSlider.SetValueAnimated
                (
                Values[SelectedRgbChannel].Item1,
                Values[SelectedRgbChannel].Item2,
                Values[SelectedRgbChannel].Item3,
                Newtext,
                Lasttext
                );
        }

        /// <summary>
        /// Starts a drag. For a non-static texture it turns on the preview, commits the current
        /// result and clears the mask to black; for a static one it turns on the value text.
        /// </summary>
        private void RangeSlider_TouchCaptureStarted(object sender, EventArgs e)
        {
            if (!ImageMaskView.IsStaticTexture)
            {
                ImageMaskView.IsShowPreview = true;
                ImageMaskView.UpdateResult();
                ImageMaskView.ClearMask(Color.Black);
            }
            else
            {
                IsDrawValues = true;
            }
            // The source rectangle and position are computed once per drag, from the image view's
            // current pan and zoom, and DrawEffect reuses them.
            CalcSourceRect();
            // The image view is hidden during the drag, so what shows is this component's
            // DrawEffect output.
            IsApplyEffectInDraw = true;
            ImageMaskView.Enabled = false;
            ImageMaskView.Visible = false;
            SliderTouchCaptureStart = true;
        }
        /// <summary>
        /// Ends a drag, or finishes a reset. It is called by Update rather than by a slider event.
        /// </summary>
        private void RangeSlider_TouchCaptureFinished(object sender, EventArgs e)
        {
            // On the first release the tool switch is still hidden and disabled. The image view
            // then starts taking touches and the tool switch slides in.
            if (!SwitchFuncButtons.Visible
                && !SwitchFuncButtons.Enabled
                && SliderTouchCaptureStart)
            {
                ImageMaskView.IsDontTouch = false;
                SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }
            // Releasing after a real drag stops the hint loop and fades the hint out.
            if (StartFromHereAnimation.IsAnimation && SliderTouchCaptureStart)
            {
                StartFromHereAnimation.Stop();
                TextView.FadeCloseAnimation();
            }
            // Cleared here so that later releases, including those triggered by reset, do not
            // repeat the first-release steps.
            SliderTouchCaptureStart = false;
            ImageMaskView.ShowBeforeAfterButton();
            // For a non-static texture, the tool is switched to Paint after each release, and the
            // preview is turned off.
            if (!ImageMaskView.IsStaticTexture)
            {
                SwitchFuncButtons.SetSelectedIndex(1);
                ImageMaskView.IsShowPreview = false;
            }
            IsDrawValues = false;
            IsApplyEffectInDraw = false;
            ImageMaskView.Enabled = true;
            ImageMaskView.Visible = true;
            // Bakes the current Values into Text2DEff before the image view is shown again.
            ApplyEffect();
            // For a static texture, the image view is asked to refresh its layout on its next
            // draw.
            if (ImageMaskView.IsStaticTexture)
            {
                ImageMaskView.IsUpdateLayoutInDraw = true;
            }
        }
        /// <summary>
        /// The brush size preview is shown only while one of the three brush sliders is held.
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
        /// Stores the slider value and pushes both brush parameters, because UpdateBrush takes
        /// hardness and size together.
        /// </summary>
        private void SliderBrushSizeChanged()
        {
            BrushSizeValue = SliderBrushSize.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }
        /// <summary>
        /// Stores the new triple for the selected channel and turns on the live preview. Draw
        /// renders it and UpdateEffectParams reads it.
        /// </summary>
        private void RangeSliderValueChanged()
        {
            Values[SelectedRgbChannel] = new Tuple<float, float, float>(RangeSlider.ValueMin, RangeSlider.ValueCenter, RangeSlider.ValueMax);
            IsApplyEffectInDraw = true;
        }
        private void SliderBrushAlphaChanged()
        {
            // Truncates toward zero, so for example 37.9 becomes 37.
            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            ImageMaskView.SetBrushAlpha(BrushAlphaValue);
        }
        /// <summary>
        /// Same as the brush size handler, but changes the hardness half of the UpdateBrush pair.
        /// </summary>
        private void SliderHardnessChanged()
        {
            HardnessValue = SliderHardness.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }
        /// <summary>
        /// Handles the one-shot mask commands: 0 inverts the mask, 1 clears it to black and 2 fills
        /// it with white.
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
                    // If the last tool was not Move, clearing makes Paint the tool to return to
                    // and filling makes Eraser that tool. Move is kept when it was last.
                    if (LastSelectedIndex != 0)
                        LastSelectedIndex = 1;
                    break;
                case 2:
                    ImageMaskView.ClearMask(Color.White);
                    if (LastSelectedIndex != 0)
                        LastSelectedIndex = 2;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Applies a tool choice to the image view's PaintMode. Leaving index 3 closes the settings
        /// panel without disposing it.
        /// </summary>
        private void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            // Close only when moving away from Settings. The settings controls are hidden but kept
            // for the next time they are opened.
            if (e.Index != 3 && e.LastIndex == 3)
            {
                SettingCloseAnimation(false);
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
                case 3:
                    ImageMaskView.PaintMode = PaintModes.Settings;
                    SettingOpenAnimation();
                    break;
            }
        }
        /// <summary>
        /// Resets every channel to 0/50/100 and animates the range slider back while keeping its
        /// current chart. The effect then re-bakes on a later Update.
        /// </summary>
        private void BtnReset_Clicked(object sender, EventArgs e)
        {
            Values = new Tuple<float, float, float>[] {
            new Tuple<float, float, float>(0, 50, 100),//r
            new Tuple<float, float, float>(0, 50, 100),//g
            new Tuple<float, float, float>(0, 50, 100),//b
            new Tuple<float, float, float>(0, 50, 100),//RGB
                };
            // The same chart is passed as both the new and the previous one, so only the thumbs
            // move.
            RangeSlider.SetValueAnimated
             (
             Values[SelectedRgbChannel].Item1,
             Values[SelectedRgbChannel].Item2,
             Values[SelectedRgbChannel].Item3,
             RangeSlider.Text2dGraph,
             RangeSlider.Text2dGraph
             );
            // Setting this flag without a held slider makes Update route to the release handler
            // once the slider's values settle, and that handler bakes the reset.
            IsApplyEffectInDraw = true;
        }
        /// <summary>
        /// Returns the screen to its opening state. It resets the levels, re-bakes, clears the
        /// image view's result to white, hides the tool switch and restarts the hint loop.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;
                // Demo mode lowers the brush size slider's minimum by the ratio between the two
                // settings. For example, BrushSizeMinRatio 100 and BrushSizeMinRatioForDemo 40
                // give a divisor of 2.5.
                SliderBrushSize.ReInit(SliderBrushSize.Min / (BrushSizeMinRatio / BrushSizeMinRatioForDemo), 1, BrushSizeValue);
                SliderBrushSize.Enabled = false;
                SliderBrushSize.Visible = false;
            }
            //------------------------------------------------
            //------------------------------------------------
            Values = new Tuple<float, float, float>[] {
            new Tuple<float, float, float>(0, 50, 100),//r
            new Tuple<float, float, float>(0, 50, 100),//g
            new Tuple<float, float, float>(0, 50, 100),//b
            new Tuple<float, float, float>(0, 50, 100),//RGB
                };
            // Animates the thumbs back to the neutral values on the current chart.
            RangeSlider.SetValueAnimated
                (
                Values[SelectedRgbChannel].Item1,
                Values[SelectedRgbChannel].Item2,
                Values[SelectedRgbChannel].Item3,
                RangeSlider.Text2dGraph,
                RangeSlider.Text2dGraph
                );
            // Bakes the reset values straight away rather than waiting for Update.
            ApplyEffect();
            ImageMaskView.ClearResult(Color.White);
            ImageMaskView.IsUpdateLayoutInDraw = true;
            // The tool switch is hidden again, so the next range slider release repeats the
            // first-release steps.
            SwitchFuncButtons.Enabled = false;
            SwitchFuncButtons.Visible = false;
            TextView.Visible = true;
            TextView.Enabled = true;
            // Resetting the counter lets the hint bounce up to StartFromHereDialogShowMax times
            // again.
            StartFromHereDialogShowIndex = 0;
            StartFromHereAnimation.Init(0, 1, Elastic.EaseInOut, 2, false, false);
        }

        /// <summary>
        /// Cancel path. For a non-static texture it clears the image view's result to white before
        /// the close animation starts.
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            if (!IsStaticTexture)
                ImageMaskView.ClearResult(Color.White);
            // The handler unsubscribes itself, so a second click during the close animation does
            // nothing.
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation(false);
            }
        }
        /// <summary>
        /// Ok path. It saves the image view's result, unsubscribes, and runs the same close
        /// animation as Cancel.
        /// </summary>
        private void OkButton_Clicked(object sender, EventArgs e)
        {
            // Saving happens before the close starts, while the image view is still loaded.
            ImageMaskView.SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation(false);
            }

        }
        /// <summary>
        /// Draws the live shader preview while a range slider change is pending, then the value
        /// strip for a static texture, then any base drawing.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            //------------------------
            if (IsApplyEffectInDraw)
            {
                // DrawEffect draws directly to the screen, under the child controls because of
                // this component's draw order 0.
                DrawEffect();
            }
            //------------------------
            if (IsDrawValues)
            {
                // The strip spans the full screen width from the items area's left edge and is as
                // tall as the three scaled text lines.
                DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), new Vector2(PlatformSpec.RealResolution.Width, TextSize.Y));
                DrawText(DrawValues, new Vector2(Center.X, ItemsRectf.Y + 5 * PlatformSpec.Scale), PlatformSpec.OnScreenTextHeight * 2, TextScale, TextSizeOrigin);
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// Fills a rectangle by scaling the 1x1 point texture to the given size plus 10 scaled
        /// pixels of height.
        /// </summary>
        private void DrawRect(Vector2 pos, Vector2 size)
        {
            float Width = size.X;
            float Height = size.Y;

            // The extra height gives room below the last line of text.
            Vector2 RectSize = new Vector2(
                Width,
                Height + (10 * PlatformSpec.Scale)
                );
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(
                Text2dPoint,
                pos,
                null,
                PlatformSpec.OnScreenTextBgColor,
                0f,
                Vector2.Zero,
                RectSize,
                SpriteEffects.None,
                0.0f);
            SBatch.End();
        }
        /// <summary>
        /// Draws text in its own batch, centered on pos.X by using half the measured width as the
        /// origin, with its top edge at pos.Y.
        /// </summary>
        private void DrawText(string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
        {
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            // The origin comes from the unscaled measurement and is then multiplied by textScale
            // along with the glyphs, so centring still holds.
            SBatch.DrawString(Font,
                value,
                pos,
                PlatformSpec.OnScreenTextColor,
                0,
                new Vector2(textOrigin.X, 0), textScale, SpriteEffects.None, 1);
            SBatch.End();
        }
        /// <summary>
        /// Bakes the current Values into Text2DEff by drawing the full source through the levels
        /// shader off-screen.
        /// </summary>
        private void ApplyEffect()
        {
            // Apply your effect to the render target
            GraphicsDevice.SetRenderTarget(Text2DEff);
            // Cleared to white first, so transparent source pixels come out white, as in the
            // initial copy.
            GraphicsDevice.Clear(Color.White);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            UpdateEffectParams();
            // The 1x1 white point is given as the mask, unlike the preview, which uses the paint
            // mask.
            EffLevels.Parameters["inputTextureMask"].SetValue(Text2dPoint);
            EffLevels.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
        }
        /// <summary>
        /// Screen offset and source rectangle, both set by CalcSourceRect at the start of a drag
        /// and used by DrawEffect for each frame of the preview.
        /// </summary>
        Vector2 SpritePos;
        Rectangle SourceRect;
        /// <summary>
        /// Draws three batches to the screen: the image view's backup result, the same area through
        /// the levels shader with the paint mask, and then the background clip over the area below
        /// the controls line.
        /// </summary>
        private void DrawEffect()
        {
            // Both passes read the same backup texture, so the shaded pass is blended over an
            // unshaded copy of the same pixels.
            Texture2D Test2dResultBefore = ImageMaskView.Text2DResultBackup;
            //---------------
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            // Position, source rectangle and scale match what the image view shows, so the preview
            // lines up with the hidden view.
            SBatch.Draw(Test2dResultBefore,
                SpritePos + Rectf.Location,
                SourceRect,
                Color.White,
                0f,
                Vector2.Zero,
                ImageMaskView.SpriteScale,
                SpriteEffects.None,
                0.0f);
            SBatch.End();
            //---------------
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            // Parameters are refreshed each frame, so the preview follows the thumbs.
            UpdateEffectParams();
            // The painted mask is passed to the shader here, whereas a bake uses the all-white
            // point texture.
            EffLevels.Parameters["inputTextureMask"].SetValue(ImageMaskView.PaintView.RT2dPaintBackup);
            EffLevels.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(Test2dResultBefore,
                SpritePos + Rectf.Location,
                SourceRect,
                Color.White,
                0f,
                Vector2.Zero,
                ImageMaskView.SpriteScale,
                SpriteEffects.None,
                0.0f);
            SBatch.End();
            //---------------
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            // Drawn last so that any part of the preview reaching below the controls line is
            // covered by the matching background.
            SBatch.Draw(Rt2dBgClip,
                BgPos,
                null,
                Color.White,
                0f,
                Vector2.Zero,
                Vector2.One,
                SpriteEffects.None,
                0.0f);
            SBatch.End();
        }
        /// <summary>
        /// Turns the image view's pan and zoom into the visible source rectangle and its on-screen
        /// offset. The source pixel position is rounded, and the rounding difference is added back
        /// to the offset.
        /// </summary>
        private void CalcSourceRect()
        {
            Texture2D Test2dResultBefore = ImageMaskView.Text2DResultBackup;
            // A negative sprite position means the image is panned off the left or top. The first
            // visible source pixel is that overflow divided by the scale. For example, -50 at
            // scale 2 gives 25.
            float ResStartX = ImageMaskView.SpritePos.X > 0 ? 0 : -ImageMaskView.SpritePos.X / ImageMaskView.SpriteScale;
            float ResStartY = ImageMaskView.SpritePos.Y > 0 ? 0 : -ImageMaskView.SpritePos.Y / ImageMaskView.SpriteScale;
            // The visible width in source pixels is the component width divided by the scale, and
            // it is capped at the texture size below.
            float ResWidth = Rectf.Width / ImageMaskView.SpriteScale;
            float ResHeight = Rectf.Height / ImageMaskView.SpriteScale;
            if (ResWidth > Test2dResultBefore.Width)
            {
                ResWidth = Test2dResultBefore.Width;
            }
            if (ResHeight > Test2dResultBefore.Height)
            {
                ResHeight = Test2dResultBefore.Height;
            }
            // Rounding the start, for example 25.3 to 25, gives diffX = -0.3, which is then added
            // to SpritePos.
            int x = (int)System.Math.Round(ResStartX);
            int y = (int)System.Math.Round(ResStartY);
            float diffX = x - ResStartX;
            float diffY = y - ResStartY;
            SourceRect = new Rectangle(x, y, (int)System.Math.Round(ResWidth), (int)System.Math.Round(ResHeight));
            // When the image is panned off an edge, drawing starts at 0 on that axis. Otherwise it
            // starts at the image view's own offset.
            SpritePos = new Vector2(ImageMaskView.SpritePos.X < 0 ? 0 : ImageMaskView.SpritePos.X, ImageMaskView.SpritePos.Y < 0 ? 0 : ImageMaskView.SpritePos.Y);
            SpritePos += new Vector2(diffX, diffY);
        }
        /// <summary>
        /// Converts all four Values triples into shader parameters. It also refreshes DrawValues,
        /// so the text matches what is applied.
        /// </summary>
        private void UpdateEffectParams()
        {
            //------------------------------------------------
            PrepareDrawValues();
            //------------------------------------------------
            float MiddleValueR = Math.Abs(Values[0].Item2 - 100);
            // The center value is measured from the top. For example, center 50 gives |50 - 100| =
            // 50.
            float MiddleValueG = Math.Abs(Values[1].Item2 - 100);
            float MiddleValueB = Math.Abs(Values[2].Item2 - 100);
            float MiddleValueRGB = Math.Abs(Values[3].Item2 - 100);
            // Start and end are divided by 100, so for example 20 becomes 0.2.
            EffLevels.Parameters["levelMinimumR"].SetValue(Values[0].Item1 / 100);
            // A measured value of 50 or less maps to value * 0.02, and above 50 maps to 1 + (value
            // - 50) * 0.18. For example, center 50 gives 1.0, center 80 gives 0.4, center 20 gives
            // 6.4 and center 0 gives 10.
            EffLevels.Parameters["levelMiddleR"].SetValue(MiddleValueR > 50 ? 1 + ((MiddleValueR - 50) * 0.18f) : MiddleValueR * 0.02f);
            EffLevels.Parameters["levelMaximumR"].SetValue(Values[0].Item3 / 100);
            EffLevels.Parameters["levelMinimumG"].SetValue(Values[1].Item1 / 100);
            EffLevels.Parameters["levelMiddleG"].SetValue(MiddleValueG > 50 ? 1 + ((MiddleValueG - 50) * 0.18f) : MiddleValueG * 0.02f);
            EffLevels.Parameters["levelMaximumG"].SetValue(Values[1].Item3 / 100);
            EffLevels.Parameters["levelMinimumB"].SetValue(Values[2].Item1 / 100);
            EffLevels.Parameters["levelMiddleB"].SetValue(MiddleValueB > 50 ? 1 + ((MiddleValueB - 50) * 0.18f) : MiddleValueB * 0.02f);
            EffLevels.Parameters["levelMaximumB"].SetValue(Values[2].Item3 / 100);
            EffLevels.Parameters["levelMinimumRGB"].SetValue(Values[3].Item1 / 100);
            EffLevels.Parameters["levelMiddleRGB"].SetValue(MiddleValueRGB > 50 ? 1 + ((MiddleValueRGB - 50) * 0.18f) : MiddleValueRGB * 0.02f);
            EffLevels.Parameters["levelMaximumRGB"].SetValue(Values[3].Item3 / 100);
            EffLevels.Parameters["minOutput"].SetValue(0f);
            EffLevels.Parameters["maxOutput"].SetValue(1f);
        }
        /// <summary>
        /// Builds three lines of text for the selected channel, giving start and end on a 0-255
        /// scale and the middle as its mapped value, and measures the text for drawing.
        /// </summary>
        private void PrepareDrawValues()
        {
            // Reads only the selected channel, so the text follows the channel switch.
            float Minimum = Values[SelectedRgbChannel].Item1;
            // Converts the 0-100 value to 0-255. For example, 20 becomes 51.00.
            Minimum *= 255f / 100;
            float Middle = Math.Abs(Values[SelectedRgbChannel].Item2 - 100);
            Middle = Middle > 50 ? 1 + ((Middle - 50) * 0.18f) : Middle * 0.02f;
            float Maximum = Values[SelectedRgbChannel].Item3;
            Maximum *= 255f / 100;
            // The format string " 0.00" puts a space and two decimals after each label, for
            // example "Start 51.00".
            DrawValues = StringLczStart + Minimum.ToString(" 0.00") +
                "\n" + StringLczCenter + Middle.ToString(" 0.00") +
                "\n" + StringLczEnd + Maximum.ToString(" 0.00");
            float Count = 3;
            FullTextSize = Font.MeasureString(DrawValues);
            // The three lines are scaled so that together they are three times OnScreenTextHeight
            // tall.
            TextScale = PlatformSpec.OnScreenTextHeight * Count / FullTextSize.Y;
            TextSize = FullTextSize * TextScale;
            // Half the unscaled size, which DrawText uses to center the text horizontally.
            TextSizeOrigin = FullTextSize / 2;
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
        /// Removes this component from the game, stops its animations and disposes the textures it
        /// created. It runs when a disposing close animation ends.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            // Once removed, the component no longer receives Update or Draw calls.
            Game.Components.Remove(this);
            if (TransformAnimation != null)
                TransformAnimation.Unload();
            if (ScaleAnimation != null)
                ScaleAnimation.Unload();

            StartFromHereAnimation.Unload();
            // Rt2dScale is created by DrawScale on the first Update, so this assumes at least one
            // Update has run.
            Rt2dScale.Dispose();
            Rt2dScale = null;
            Text2dPoint.Dispose();
            Text2dPoint = null;

            Text2dBlurPoint.Dispose();
            Text2dBlurPoint = null;

            Rt2DChartR.Dispose();
            Rt2DChartR = null;
            Rt2DChartG.Dispose();
            Rt2DChartG = null;
            Rt2DChartB.Dispose();
            Rt2DChartB = null;
            Rt2DChartRGB.Dispose();
            Rt2DChartRGB = null;
            if (Rt2dBgClip != null)
            {
                Rt2dBgClip.Dispose();
                Rt2dBgClip = null;
            }
            // Calls the GameComponent's public Dispose after the textures are freed.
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
