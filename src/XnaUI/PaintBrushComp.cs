/*
 * Builds and runs a painting panel: a canvas view over a source texture, brush-picker buttons
 * grouped by category, sliders for size, hardness, opacity, hue and gray level, a color picker,
 * and OK and Cancel buttons, all added as separate game components. LoadContent lays the controls
 * out bottom-up in unscaled units, loads the first brush from its brush.ini, and then scales its
 * own rectangles by PlatformSpec.Scale. When the user switches brush or category, the current
 * settings are saved into the per-brush BrushValue table, the new brush is loaded, and its stored
 * settings are pushed back into the sliders and the brush. Update polls the captured sliders and
 * the color picker and applies their values to the live PaintBrush. Closing runs slide-out
 * animations that hide and unload each control and finally this component.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using XNAAnimation;

namespace XnaUI
{
    /// <summary>
    /// An XNA GameComponent for paint brush tools.
    /// </summary>
    public class PaintBrushComp : DrawableGameComponent
    {
        /// <summary>
        /// Taken from Game.Services in LoadContent, so a SpriteBatch service must be registered
        /// before this component loads; every draw helper here wraps its own Begin/End on it.
        /// </summary>
        SpriteBatch SBatch;

        /// <summary>
        /// The brush being painted with. It is replaced, and the old one disposed, every time the
        /// brush or category selection changes.
        /// </summary>
        UIPaintBrush PaintBrush;
        UISwitchButtonView SwitchBrushButtons;
        UISwitchView SwitchCategories;
        UISliderView SliderHardness;
        UISliderView SliderBrushSize;
        UISliderView SliderBrushAlpha;
        UISliderView SliderHue;
        UISliderView SliderGrayScale;
        ColorPickerComp ColorPicker;
        /// <summary>
        /// Canvas that shows Text2DSource and receives strokes; created once in LoadContent and
        /// reused across brush changes through UpdatePaintBrush.
        /// </summary>
        UIPaintBrushView PaintBrushView;
        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }

        /// <summary>
        /// One-pixel texture that DrawRect stretches and tints to paint the background band behind
        /// the on-screen hue and gray-level text.
        /// </summary>
        private Texture2D Text2dPoint;
        /// <summary>
        /// Source image handed to the canvas view; its size sets PaintScale and
        /// PaintBrushSourceSize in LoadContent.
        /// </summary>
        private Texture2D Text2DSource;

        private Texture2D Text2dHand, Text2dHandEff;
        /// <summary>
        /// Start delay passed to every open and close animation; it stays at zero here.
        /// </summary>
        private float Delay = 0;
        /// <summary>
        /// Timer for the brush-size preview: when it finishes, the handler hides the preview again,
        /// so a brush change shows the preview briefly.
        /// </summary>
        FloatAnimation ShowBrushSizeAnimation;

        /// <summary>
        /// Three points inside the visible sprite area for the how-to hand animation: start, curve
        /// control point and end of a quadratic curve.
        /// </summary>
        private Vector2 ClickAnimPos_1, ClickAnimPos_2, ClickAnimPos_3;
        private Vector2 ClickAnimTextureOrigin;
        private float ClickAnimTextureScale;
        private bool IsClickAnimation = false;
        /// <summary>
        /// Counts Draw calls, not seconds, so the hand animation lasts ClickAnimationDuralation
        /// frames (50) whatever the frame rate.
        /// </summary>
        private int ClickAnimationTimer;
        private int ClickAnimationDuralation = 50;
        ClickAnimationModes ClickAnimationMode;

        string StringLczHue, StringLczGrayScale;
        SpriteFont FontS;
        /// <summary>
        /// True while the color picker is touch-captured; Update then samples the canvas under the
        /// touch each frame.
        /// </summary>
        private bool IsReadColor;
        /// <summary>
        /// Set by the hue and gray-level sliders' touch-capture events; Draw shows a value banner
        /// while either is set, with hue taking priority.
        /// </summary>
        private bool IsShowHueValue, IsShowGrayScaleValue;

        /// <summary>
        /// Index of the selected category. It falls back to 0 when there is a single category,
        /// because SwitchCategories is only created for two or more.
        /// </summary>
        private int CategoryIndex
        {
            get
            {
                if (SwitchCategories == null)
                {
                    return 0;
                }
                return SwitchCategories.SelectedIndex;
            }
        }
        /// <summary>
        /// Category names in the dictionary's enumeration order; this index order is shared by
        /// LastSelectedIndex, the category switch items and BrushValues lookups.
        /// </summary>
        private string[] Categories;
        /// <summary>
        /// Saved settings per category, one slot per brush in the same order as Brushes; a slot
        /// stays null until that brush is first selected and saved.
        /// </summary>
        Dictionary<string, BrushValue[]> BrushValues;
        /// <summary>
        /// Snapshot of one brush's settings, filled from the live PaintBrush by SaveBrushValues and
        /// pushed back to the sliders and brush by LoadBrushValues.
        /// </summary>
        class BrushValue
        {
            public float HardnessValue;
            public int BrushAlphaValue;
            public float BrushSizeValue;
            public float HueValue;
            public float GrayScaleValue;
            public RGBColor RgbColor;
        }

        /// <summary>
        /// Category name mapped to brush folder names; each folder under RootPath must hold
        /// brush.ini and Thumb.png.
        /// </summary>
        private Dictionary<string, string[]> Brushes;
        private int TCollectionIndex = -1;

        /// <summary>
        /// Relative folder prefix joined with a brush folder name and "/brush.ini" or "/Thumb.png".
        /// </summary>
        private string RootPath = "Content/Brushes/";

        /// <summary>
        /// Selected brush index for each category, so returning to a category restores its last
        /// brush; all start at 0.
        /// </summary>
        private int[] LastSelectedIndex;
        /// <summary>
        /// Source texture size after the PaintScale reduction; every brush is loaded against this
        /// size.
        /// </summary>
        private Sizef PaintBrushSourceSize;
        private float HardnessValue;
        /// <summary>
        /// Current slider-backed values. BrushSizeValue is reset from each brush's size range
        /// before its first save, and HueValue and GrayScaleValue seed their sliders.
        /// </summary>
        private float BrushSizeValue = 0.5f, HueValue = 56.0f, GrayScaleValue = 240.0f;
        /// <summary>
        /// MinimumBrushSizeRatio is the size slider's lower bound. BrushStartScale is the loaded
        /// brush's own StartScale, kept so size changes scale from that base instead of
        /// compounding.
        /// </summary>
        private float MinimumBrushSizeRatio = 0.15f, BrushStartScale = 1;
        private int BrushAlphaValue = 255;
        /// <summary>
        /// Color shared by all brushes when IsSameColorForAll is set; updated when the color picker
        /// is released or when a touch read ends.
        /// </summary>
        private Color RgbColor;

        /// <summary>
        /// Center of the scaled items area, used to center the on-screen value text horizontally.
        /// </summary>
        private Vector2 Center;

        /// <summary>
        /// In demo mode, the how-to hand animation waits until IsDemoFinished is set, which Clean
        /// does.
        /// </summary>
        public bool IsDemoFinished;
        public bool IsDemo;

        private bool _IsDontTouch;

        /// <summary>
        /// Enables the hand animation that LoadBrushValues starts for every brush except the last
        /// one in a category.
        /// </summary>
        public bool IsShowHowToUseAnimation;

        /// <summary>
        /// These feature flags and the public layout fields below are read while LoadContent builds
        /// the controls, so they must be set before the component loads.
        /// </summary>
        public bool IsHardnessAdjustmentSupported = true;
        public bool IsColorAdjustmentSupported = true;
        public bool IsSameColorForAll;
        public bool IsSameAlphaForAll;
        public bool IsSameSizeForAll;
        public bool IsAlphaAdjustmentSupported;

        public Margin Padding;
        public float MinScale;
        public float MaxScale;

        public Color ControlBgColor;
        public Color BgColor;

        public bool IsInitWithFadeAnimation;
        public float FadeAnimDuralation;

        public bool IsDisposeSourceAfterUnload;

        /// <summary>
        /// Duration of the open slide-in animations; the close animations use their own shorter
        /// time.
        /// </summary>
        float Duralation = 1;
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;

        public float CornerRadius = PlatformSpec.ItemsCornerRadius;

        /// <summary>
        /// What ComponentAnimation does once this component's own matrix animation ends: hide it,
        /// unload it, or both.
        /// </summary>
        bool IsHide, IsDispose;
        System.Random RndHandAnim = new Random();

        /// <summary>
        /// Only stores the layout rectangle, the brush table and the source texture; no control
        /// exists until LoadContent runs.
        /// </summary>
        public PaintBrushComp(Game game, Rectanglef rect, Dictionary<string, string[]> brushes, ref Texture2D text2DSource)
            : base(game)
        {
            this.Rectf = rect;
            this.Brushes = brushes;
            this.Text2DSource = text2DSource;
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        /// <summary>
        /// After LoadContent, Rectf holds scaled pixels; dividing by PlatformSpec.Scale turns it
        /// back into the unscaled layout units the rectangle was given in.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }
        /// <summary>
        /// Set when a dispose animation starts. From then on, SetMatrixAnimation ignores new
        /// requests and Update skips input handling.
        /// </summary>
        public bool IsDisposing { get; private set; }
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
        /// Given in unscaled units and replaced by its scaled form at the end of LoadContent and
        /// ReSize.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }

        /// <summary>
        /// Order matters here: the layout is computed in unscaled units and each child gets its
        /// rectangle before Rectf and ItemsRectf are scaled at the end. The brush is loaded before
        /// the animations and value loading that query its capabilities.
        /// </summary>
        protected override void LoadContent()
        {
            StringLczHue = Strings.GetString("HueSlider");
            StringLczGrayScale = Strings.GetString("GrayScale");
            FontS = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);
            ShowBrushSizeAnimation = new FloatAnimation();
            ShowBrushSizeAnimation.Finished += ShowBrushSizeAnimation_Finished;

            // A missing SpriteBatch service makes this cast yield null, and later Draw calls would
            // then fail.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));


            BrushValues = new Dictionary<string, BrushValue[]>();

            // A dictionary's enumeration order fixes the category order used everywhere else.
            Categories = new string[Brushes.Count];

            int index = 0;
            foreach (KeyValuePair<string, string[]> item in Brushes)
            {
                Categories[index] = item.Key;
                index += 1;
            }

            LastSelectedIndex = new int[Categories.Length];

            for (int i = 0; i < Categories.Length; i++)
            {
                // One null slot per brush, so BrushValues[category][i] lines up with
                // Brushes[category][i].
                BrushValues.Add(Categories[i], new BrushValue[Brushes[Categories[i]].Length]);
            }

            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // -1 sets every bit of the single pixel; DrawRect tints it with a color.
            Text2dPoint.SetData(new[] { -1 });

            // Inner area in unscaled units: Rectf shrunk by Padding on each side.
            ItemsRectf = new Rectanglef(Padding.Left + this.Rectf.X, Padding.Top + this.Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            XnaHelper.LoadTexture(out Text2dHand, "Content/MenuCompnontsIcons/Hand_1.png");
            XnaHelper.LoadTexture(out Text2dHandEff, "Content/MenuCompnontsIcons/Hand_2.png");
            // Origin at the texture center, and a scale that draws the hand about 45 scaled pixels
            // wide whatever its file size.
            ClickAnimTextureOrigin = new Vector2(Text2dHand.Width / 2.0f, Text2dHand.Height / 2.0f);
            ClickAnimTextureScale = (45 * PlatformSpec.Scale) / Text2dHand.Width;

            float panelElementHeight = PlatformSpec.PanelHeight;

            float itemMargin = PlatformSpec.ItemsMargin;
            // The first category sets the initial brush-button count; a category change rebuilds
            // the row with that category's count.
            int itemCount = Brushes[Categories[0]].Length;
            float itemHeight = panelElementHeight * 0.775f;
            // Buttons are square; the row is their total width plus the gaps. Example: PanelHeight
            // 100 gives itemHeight 77.5, and 5 brushes with margin 10 need 5*77.5 + 4*10 = 427.5.
            float switchAreaWidth = itemCount * itemHeight + ((itemCount - 1) * itemMargin);

            var switchAreaWidthTmp = (ItemsRectf.Width - itemMargin * 2.0f);
            // When the row is wider than the area minus two margins, the buttons shrink to fit.
            // Example: 380 available with 5 brushes and margin 10 gives itemHeight (380 - 40) / 5
            // = 68.
            if (switchAreaWidth > switchAreaWidthTmp)
            {
                switchAreaWidth = switchAreaWidthTmp;
                itemHeight = (switchAreaWidthTmp - ((itemCount - 1) * itemMargin)) / itemCount;
            }

            float stepHeight = PlatformSpec.SliderHeight * 1.0f;

            // Base of three slider rows and two gaps. The category row adds one row, and a
            // disabled hardness or opacity slider removes one. Example: SliderHeight 40 and margin
            // 10 give 140, or 190 with categories.
            float bottomAreaHeight = stepHeight * 3 + (itemMargin * 2);

            if (Brushes.Count > 1)
            {
                bottomAreaHeight += stepHeight + itemMargin;

            }
            if (!IsHardnessAdjustmentSupported)
            {
                bottomAreaHeight -= stepHeight + itemMargin;
            }
            if (!IsAlphaAdjustmentSupported)
            {
                bottomAreaHeight -= stepHeight + itemMargin;
            }

            // Top of the control block: the slider area plus the brush-button row and two margins
            // sit at the bottom of the items area.
            float brushSwitchAreaY = ItemsRectf.Y + ItemsRectf.Height - (bottomAreaHeight + itemHeight + itemMargin * 2);

            float brushSwitchAreaY1 = ItemsRectf.Y + ItemsRectf.Height - (panelElementHeight + itemHeight + itemMargin * 2);
            // The lower Y of the two wins, so the block is at least a panel height tall even when
            // few slider rows remain.
            brushSwitchAreaY = Math.Min(brushSwitchAreaY, brushSwitchAreaY1);

            // The canvas takes everything above the control block, less one margin.
            Rectanglef paintViewRect = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, ItemsRectf.Width, (brushSwitchAreaY - ItemsRectf.Y) - PlatformSpec.ItemsMargin);

            float viewW, viewH, maxSize;
            viewW = Text2DSource.Width;
            viewH = Text2DSource.Height;
            maxSize = PlatformSpec.PaintViewBrushMaxSize;

            float xOranVisual = 1;
            // Textures smaller than PaintViewBrushMaxSize on both sides are used at full size;
            // otherwise the longer side is fitted to the maximum. Example: 2000x1000 with a
            // maximum of 1000 gives 1000x500, so the scale is 0.5.
            if (viewW < maxSize && viewH < maxSize)
            {
                xOranVisual = 1;
            }
            else
            {
                float gor = 0;
                Sizef sizet = Sizef.Empty;
                if (viewH > viewW)
                {
                    gor = viewH / viewW;
                    sizet = new Sizef(maxSize / gor, maxSize);

                }
                else
                {
                    gor = viewW / viewH;
                    sizet = new Sizef(maxSize, maxSize / gor);
                }
                xOranVisual = sizet.Width / ((float)viewW);
            }
            PaintBrushSourceSize = new Sizef(Text2DSource.Width * xOranVisual, Text2DSource.Height * xOranVisual);

            // The first category's first brush, since LastSelectedIndex is still all zeros at this
            // point.
            PaintBrush = PaintBrushes.GetFromIniFile(RootPath + Brushes[Categories[0]][LastSelectedIndex[0]] + "/brush.ini", PaintBrushSourceSize);
            PaintBrushView = new UIPaintBrushView(Game, ref Text2DSource, PaintBrush, paintViewRect)
            {
                PaintScale = xOranVisual,
                IsDisposeSourceAfterUnload = IsDisposeSourceAfterUnload,
                IsInitWithFadeAnimation = IsInitWithFadeAnimation,
                Text2DPaint = null,
                BgColor = this.BgColor,
                ControlBgColor = this.ControlBgColor,
                MinScale = MinScale,
                MaxScale = MaxScale,
                FadeAnimDuralation = FadeAnimDuralation
            };
            Game.Components.Add(PaintBrushView);
            PaintBrushView.Initialize();

            // The Cancel button is moved left by half its height times CornerRadius and sits level
            // with the top of the control block.
            Rectanglef cancelRectf = new Rectanglef(ItemsRectf.X - panelElementHeight / 2.0f * CornerRadius, brushSwitchAreaY, panelElementHeight, panelElementHeight);
            CancelButton = new UIButtonView(Game, cancelRectf, SwitchModes.Icon, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.Icon, "")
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
            CancelButton.Initialize();
            // Both buttons start hidden and disabled; ComponentOpenAnimation later starts their
            // slide-in, and in demo mode OK gets no animation.
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;

            Rectanglef okRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelElementHeight, brushSwitchAreaY, panelElementHeight, panelElementHeight);
            OkButton = new UIButtonView(Game, okRectf, SwitchModes.Icon, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.Icon, "")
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

            // Each of the two slider columns takes half the space between Cancel's right edge plus
            // three margins and OK's left edge.
            float switchWidth = (okRectf.X - (cancelRectf.X + cancelRectf.Width + itemMargin * 3)) / 2.0f;

            // Rows are placed from the bottom row upward; switchY moves up one row after each
            // control that takes one.
            float switchY = brushSwitchAreaY + bottomAreaHeight - stepHeight;
            float switchHeight = stepHeight * 2 + itemMargin;
            // When the panel is taller than two rows, the rows are pushed down to center them in
            // the panel height.
            if (panelElementHeight > switchHeight)
            {
                switchY += (panelElementHeight - switchHeight) / 2.0f;
            }

            float switchX = 0;
            // With color adjustment on, two columns plus gaps are centered; otherwise only the
            // left column is centered.
            if (IsColorAdjustmentSupported)
            {
                switchX = ItemsRectf.X + (ItemsRectf.Width / 2.0f) - ((switchWidth * 2) + (itemMargin * 4)) / 2.0f;
            }
            else
            {
                switchX = ItemsRectf.X + (ItemsRectf.Width / 2.0f) - (switchWidth) / 2.0f;
            }

            if (Brushes.Count > 1)
            {
                List<string> items = new List<string>();
                foreach (KeyValuePair<string, string[]> item in Brushes)
                {
                    // Category keys are also localization keys for the switch labels.
                    items.Add(Strings.GetString(item.Key));
                }

                // The category switch spans both columns along the bottom row.
                Rectanglef switchRect = new Rectanglef(switchX, switchY, switchWidth * 2 + itemMargin, stepHeight);
                float m = 0.4f;

                SwitchCategories = new UISwitchView(Game, switchRect, items, null, 0)
                {
                    BorderThickness = 1f * PlatformSpec.Scale,
                    CornerRadius = 0.7f,
                    ThumbScale = 0.97f,
                    TextScaleHeightRatio = m,
                    RoundCornerMode = RoundCornerModes.One,
                    SwitchMode = SwitchModes.Text,
                    TextColor = PlatformSpec.UITextColor,
                    BgColor = Color.Transparent,
                    BorderColor = PlatformSpec.UIBorderColor,
                    ItemsBgColor = PlatformSpec.UIItemsBgColor,
                    ThumbColor = PlatformSpec.UIThumbColor
                };
                SwitchCategories.Initialize();
                SwitchCategories.DrawOrder = 123;
                Game.Components.Add(SwitchCategories);
                SwitchCategories.ItemSelected += SwitchCategories_ItemSelected;

                switchY -= stepHeight + itemMargin;
            }

            if (IsAlphaAdjustmentSupported)
            {
                Rectanglef alphaR = new Rectanglef(switchX, switchY, switchWidth, stepHeight);

                // Opacity range 50 to 255. LoadBrushValues later replaces the range with the
                // brush's own alpha range.
                SliderBrushAlpha = new UISliderView(Game, alphaR, 50, 255, BrushAlphaValue)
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
                    CenterTextColor = PlatformSpec.UISliderTextColor
                };
                SliderBrushAlpha.Initialize();
                Game.Components.Add(SliderBrushAlpha);
                SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
                SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;
            }

            if (IsColorAdjustmentSupported)
            {
                // The hue and gray-level sliders share this right-column rectangle;
                // LoadBrushValues shows at most one of them, based on the brush's color mode.
                Rectanglef colorAdjR = new Rectanglef(switchX + switchWidth + itemMargin, switchY, switchWidth, stepHeight);
                SliderHue = new UISliderView(Game, colorAdjR, 0, 360, HueValue)
                {
                    FloatingPoint = true,
                    IsCalcValueInAnimation = true,
                    CenterText = Strings.GetString("HueSlider"),
                    CornerRadius = 1f,
                    ThumbScaleB = 0.95f,
                    MaxDuralation = 0.2f,
                    BorderThickness = 1f * PlatformSpec.Scale,
                    ThumbPosMode = ThumbPosModes.R2dHeight,
                    ThumbRenderMode = ThumbRenderModes.Shader,
                    IsHuePaint = true,
                    BgColor = Color.Transparent,
                    BorderColor = PlatformSpec.UIBorderColor,
                    ItemsBgColor = Color.White,
                    ThumbColor = PlatformSpec.UIThumbColor,
                    CenterTextColor = PlatformSpec.UISliderTextColor
                };
                SliderHue.Initialize();
                Game.Components.Add(SliderHue);
                SliderHue.TouchCaptureStarted += SliderHue_TouchCaptureStarted;
                SliderHue.TouchCaptureFinished += SliderHue_TouchCaptureFinished;

                SliderGrayScale = new UISliderView(Game, colorAdjR, 0, 255, GrayScaleValue)
                {
                    FloatingPoint = true,
                    IsCalcValueInAnimation = true,
                    CenterText = Strings.GetString("GrayScale"),
                    CornerRadius = 1f,
                    ThumbScaleB = 0.95f,
                    MaxDuralation = 0.2f,
                    BorderThickness = 1f * PlatformSpec.Scale,
                    ThumbPosMode = ThumbPosModes.R2dHeight,
                    ThumbRenderMode = ThumbRenderModes.Shader,
                    IsHuePaint = false,
                    IsGrayScalePaint = true,
                    BgColor = Color.Transparent,
                    BorderColor = PlatformSpec.UIBorderColor,
                    ItemsBgColor = Color.White,
                    ThumbColor = PlatformSpec.UIThumbColor,
                    CenterTextColor = PlatformSpec.UISliderTextColor
                };
                SliderGrayScale.Initialize();
                Game.Components.Add(SliderGrayScale);
                SliderGrayScale.TouchCaptureStarted += SliderGrayScale_TouchCaptureStarted;
                SliderGrayScale.TouchCaptureFinished += SliderGrayScale_TouchCaptureFinished;
            }

            if (IsHardnessAdjustmentSupported)
            {
                // Hardness moves up a row only when the opacity slider took the current row.
                if (IsAlphaAdjustmentSupported)
                {
                    switchY -= stepHeight + itemMargin;
                }

                Rectanglef hardnessR = new Rectanglef(switchX, switchY, switchWidth, stepHeight);
                SliderHardness = new UISliderView(Game, hardnessR, 0, 1, HardnessValue)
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
                    CenterTextColor = PlatformSpec.UISliderTextColor
                };
                SliderHardness.Initialize();
                Game.Components.Add(SliderHardness);
                SliderHardness.TouchCaptureStarted += Slider_TouchCaptureStarted;
                SliderHardness.TouchCaptureFinished += Slider_TouchCaptureFinished;
            }

            if (IsAlphaAdjustmentSupported)
            {
                switchY -= stepHeight + itemMargin;
            }

            Rectanglef brushSizeR = new Rectanglef(switchX, switchY, switchWidth, stepHeight);
            // The size slider starts at 0.15 to 1; LoadBrushValues then applies the brush's own
            // size range.
            SliderBrushSize = new UISliderView(Game, brushSizeR, MinimumBrushSizeRatio, 1, BrushSizeValue)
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
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderBrushSize.Initialize();
            Game.Components.Add(SliderBrushSize);
            SliderBrushSize.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushSize.TouchCaptureFinished += Slider_TouchCaptureFinished;

            switchY -= stepHeight + itemMargin;

            if (IsColorAdjustmentSupported)
            {
                float switchY_ = brushSwitchAreaY;
                if (panelElementHeight > switchHeight)
                {
                    switchY_ += (panelElementHeight - switchHeight) / 2.0f;
                }
                // The color picker fills the right column over the slider rows, less the category
                // row when that row exists.
                Rectanglef colorPickerR = new Rectanglef(switchX + switchWidth + itemMargin, switchY_, switchWidth, Brushes.Count > 1 ? (bottomAreaHeight - stepHeight - itemMargin) : bottomAreaHeight);
                ColorPicker = new ColorPickerComp(Game, colorPickerR)
                {
                    IsShowValues = PlatformSpec.IsDesktop || (!IsDemo && PlatformSpec.IsBigScreen)
                };
                ColorPicker.Initialize();
                ColorPicker.DrawOrder = 105;
                // The picker is visible only for brushes whose color mode is full color.
                if (PaintBrush.IsColorAdjustmentSupported && PaintBrush.ColorAdjustmentMode == ColorAdjustmentModes.Color)
                {
                    ColorPicker.Enabled = true;
                    ColorPicker.Visible = true;
                }
                else
                {
                    ColorPicker.Enabled = false;
                    ColorPicker.Visible = false;
                }
                Game.Components.Add(ColorPicker);
                // RgbColor has not been assigned yet at this point, so the picker starts from the
                // field's default value.
                float[] hsb = RgbColor.ToHsb();
                ColorPicker.SelectColor(hsb[0], hsb[1], hsb[2]);

                ColorPicker.TouchCaptureStarted += ColorPicker_TouchCaptureStarted;
                ColorPicker.TouchCaptureFinished += ColorPicker_TouchCaptureFinished;

            }
            List<string> thumbs = new List<string>();
            for (int i = 0; i < itemCount; i++)
            {
                // Buttons show only thumbnails, so each label is an empty string.
                thumbs.Add("");
            }

            float bSX = ItemsRectf.X + (ItemsRectf.Width / 2.0f) - (switchAreaWidth / 2.0f);
            // The brush-button row sits below the slider block, whose height is at least one panel
            // height.
            float bSY = brushSwitchAreaY + Math.Max(bottomAreaHeight, panelElementHeight) + itemMargin;
            Rectanglef brusSwitchR = new Rectanglef(bSX, bSY, switchAreaWidth, itemHeight);

            List<string> brushThumbs = new List<string>();
            for (int i = 0; i < thumbs.Count; i++)
            {
                string subPath = Brushes[Categories[0]][i];
                brushThumbs.Add(RootPath + subPath + "/Thumb.png");
            }

            SwitchBrushButtons = new UISwitchButtonView(Game, brusSwitchR, thumbs, brushThumbs, LastSelectedIndex[0])
            {
                BorderThickness = 2f * PlatformSpec.Scale,
                CornerRadius = 1f,
                ThumbScale = 1.08f,
                MaxIconScale = 0.85f,
                TextScaleHeightRatio = 0.1f,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.TextAndIcon,
                BorderMode = BorderModes.Single,
                UnselectItemAfterMouseCaptureFinished = false,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIItemsBgColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColorDark,
                TextColor = PlatformSpec.UITextColor
            };
            SwitchBrushButtons.Initialize();
            Game.Components.Add(SwitchBrushButtons);
            SwitchBrushButtons.ItemSelected += SwitchBrushButtons_ItemSelected;

            // From here on, Rectf and ItemsRectf are in scaled pixels; child controls were already
            // given unscaled rectangles.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2.0f, ItemsRectf.Y + ItemsRectf.Height / 2.0f);
            ComponentOpenAnimation();

            if (PaintBrush.IsSizeAdjustmentSupported)
            {
                // Default size for a brush with no saved values: 35% into its range. Example:
                // range 0.2 to 1.0 gives 0.2 + 0.8*0.35 = 0.48.
                BrushSizeValue = PaintBrush.SizeAdjustmentStart + (PaintBrush.SizeAdjustmentEnd - PaintBrush.SizeAdjustmentStart) * 0.35f;
            }
            else
            {
                BrushSizeValue = 1;
            }

            // Saving first fills the empty slot from the brush's defaults and this size; loading
            // then pushes those values into the sliders and brush.
            SaveBrushValues(LastSelectedIndex[CategoryIndex]);
            LoadBrushValues(LastSelectedIndex[CategoryIndex]);

            PaintBrushView.Clear(Color.Transparent);

            base.LoadContent();
        }

        /// <summary>
        /// Rebuilds the brush-button row for the newly chosen category, saves the old brush's
        /// settings and loads that category's last-selected brush.
        /// </summary>
        private void SwitchCategories_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            int lastIndex = e.LastIndex;
            int index = e.Index;
            // Detached so that building the new row cannot reach the brush handler, and
            // re-attached after the replacement is built.
            SwitchBrushButtons.ItemSelected -= SwitchBrushButtons_ItemSelected;

            // The switch is rebuilt in unscaled units, keeping the old row's Y, so both rectangles
            // are scaled back.
            Rectanglef itemsRectf = ItemsRectf.Scale(1f / PlatformSpec.Scale);
            float brushSwitchY = SwitchBrushButtons.Rectf.Scale(1f / PlatformSpec.Scale).Y;
            SwitchBrushButtons.Unload();

            float panelElementHeight = PlatformSpec.PanelHeight;
            float itemMargin = PlatformSpec.ItemsMargin;
            // Same fit-to-width sizing as in LoadContent, using the new category's brush count.
            int itemCount = Brushes[Categories[e.Index]].Length;
            float itemHeight = panelElementHeight * 0.775f;
            float brushSwitchAreaWidth = itemCount * itemHeight + ((itemCount - 1) * itemMargin);

            var brushSwitchAreaWidth1 = (itemsRectf.Width - itemMargin * 2.0f);
            if (brushSwitchAreaWidth > brushSwitchAreaWidth1)
            {
                brushSwitchAreaWidth = brushSwitchAreaWidth1;
                itemHeight = (brushSwitchAreaWidth1 - ((itemCount - 1) * itemMargin)) / itemCount;
            }

            List<string> thumbs = new List<string>();
            for (int i = 0; i < itemCount; i++)
            {
                thumbs.Add("");
            }

            float brusSwitchAreaX = itemsRectf.X + (itemsRectf.Width / 2.0f) - (brushSwitchAreaWidth / 2.0f);
            Rectanglef brusSwitchAreaR = new Rectanglef(brusSwitchAreaX, brushSwitchY, brushSwitchAreaWidth, itemHeight);


            List<string> brushThumbs = new List<string>();
            for (int i = 0; i < thumbs.Count; i++)
            {
                string subPath = Brushes[Categories[e.Index]][i];
                brushThumbs.Add(RootPath + subPath + "/Thumb.png");
            }

            SwitchBrushButtons = new UISwitchButtonView(Game, brusSwitchAreaR, thumbs, brushThumbs, LastSelectedIndex[index])
            {
                BorderThickness = 1f * PlatformSpec.Scale,
                CornerRadius = 1f,
                ThumbScale = 1,
                MaxIconScale = 0.85f,
                TextScaleHeightRatio = 0.1f,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.TextAndIcon,
                BorderMode = BorderModes.Single,
                UnselectItemAfterMouseCaptureFinished = false,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColorDark,
                TextColor = PlatformSpec.UITextColor
            };
            SwitchBrushButtons.Initialize();
            Game.Components.Add(SwitchBrushButtons);
            SwitchBrushButtons.ItemSelected += SwitchBrushButtons_ItemSelected;

            // Shows the size preview, which the timer's Finished handler hides after half a
            // second.
            ShowBrushSizeAnimation.Init(0, 2, Linear.EaseNone, 0.5f, false, false, 0);
            PaintBrushView.IsShowBrushSize = true;
            PaintBrushView.IsShowBrushSizeValue = true;
            BrushSizeValue = SliderBrushSize.Value;
            // The old category is passed explicitly because CategoryIndex already reads the
            // switch's new selection.
            SaveBrushValues(LastSelectedIndex[lastIndex], lastIndex);

            BrushValue[] brushValues = BrushValues[Categories[index]];
            string subPath1 = Brushes[Categories[index]][LastSelectedIndex[index]];

            if (PaintBrush != null)
            {
                PaintBrush.Dispose();
                PaintBrush = null;
            }

            PaintBrush = PaintBrushes.GetFromIniFile(RootPath + subPath1 + "/brush.ini", PaintBrushSourceSize);

            // First visit to this brush: seed its size from its own range and store a full
            // snapshot before loading.
            if (brushValues[LastSelectedIndex[index]] == null)
            {
                if (PaintBrush.IsSizeAdjustmentSupported)
                {
                    BrushSizeValue = PaintBrush.SizeAdjustmentStart + (PaintBrush.SizeAdjustmentEnd - PaintBrush.SizeAdjustmentStart) * 0.35f;
                }
                else
                {
                    BrushSizeValue = 1;
                }
                SaveBrushValues(LastSelectedIndex[index]);
            }

            // LoadBrushValues reads CategoryIndex, so it uses the new category's saved values.
            LoadBrushValues(LastSelectedIndex[index]);

            // The second argument tells the view whether the brush is the last one in its
            // category.
            PaintBrushView.UpdatePaintBrush(PaintBrush, LastSelectedIndex[index] == brushValues.Length - 1);
        }



        /// <summary>
        /// Recomputes the items area and moves only Cancel and OK, now placing them at the top of
        /// the new area; the sliders, switches and canvas keep their rectangles.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            this.ItemsRectf = new Rectanglef(Padding.Left + rectf.X, Padding.Top + rectf.Y, rectf.Width - (Padding.Left + Padding.Right), rectf.Height - (Padding.Top + Padding.Bottom));

            float panelElementHeight = PlatformSpec.PanelHeight;
            Rectanglef cancelRectf = new Rectanglef(ItemsRectf.X - panelElementHeight / 2.0f * CornerRadius, ItemsRectf.Y, panelElementHeight, panelElementHeight);
            CancelButton.ReSize(cancelRectf);

            Rectanglef okRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelElementHeight, ItemsRectf.Y, panelElementHeight, panelElementHeight);
            OkButton.ReSize(okRectf);

            // Scaling happens last, because the button rectangles above must stay in unscaled
            // units.
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2.0f, ItemsRectf.Y + ItemsRectf.Height / 2.0f);
        }
        #region ComponentAnimation
        public bool IsComponentAnimation = false;
        /// <summary>
        /// Rebuilt every frame by ComponentAnimation while this component's own open or close
        /// animation runs.
        /// </summary>
        public Matrix MatrixComponentAnimation;

        /// <summary>
        /// Starts paired scale and slide animations with the same duration and delay. isHide hides
        /// the component and isDispose unloads it when the slide ends; once a disposing animation
        /// has started, later calls are ignored.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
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
            TransformAnimation = new Vector2Animation();
            ScaleAnimation = new FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;
            IsComponentAnimation = true;
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }
        /// <summary>
        /// The slide drives the animation's life, and the scale only shapes it: when the slide
        /// ends, the hide and unload requests stored by SetMatrixAnimation are carried out.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                // When the scale animation is not running, scale stays 0 and only the translation
                // is applied.
                float scale = 0;
                if (ScaleAnimation.IsAnimation)
                {
                    scale = ScaleAnimation.Update(gameTime);
                }
                if (scale != 0)
                {
                    Vector2 pos = TransformAnimation.Update(gameTime);
                    // Scales around the top-center of Rectf: move that point to the origin, scale,
                    // move it back, then add the slide offset.
                    MatrixComponentAnimation =
                                Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2f), -Rectf.Y, 0f))
                                * (Matrix.CreateScale(new Vector3(scale, scale, 1)))
                                * Matrix.CreateTranslation(new Vector3((Rectf.X + Rectf.Width / 2f), Rectf.Y, 0f))
                                * Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, 0f));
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
                    this.Enabled = false;
                    this.Visible = false;
                }
                if (IsDispose)
                {
                    // Unload removes the component from the game and disposes it, so this is the
                    // last frame it animates.
                    this.Unload();
                }
            }

        }

        /// <summary>
        /// Slides in only the controls the loaded brush can use, each starting from the bottom edge
        /// of the screen, and grows it from scale 0 to 1 with an elastic ease.
        /// </summary>
        private void ComponentOpenAnimation()
        {
            if (SwitchCategories != null)
            {
                // The start offset is the distance from the control's top to the screen bottom, so
                // every control begins just off screen.
                SwitchCategories.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchCategories.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }

            if (IsHardnessAdjustmentSupported)
            {
                if (PaintBrush.IsHardnessAdjustmentSupported)
                {
                    SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), Vector2.Zero, Duralation, Delay);
                }
            }
            if (PaintBrush.IsSizeAdjustmentSupported)
            {
                SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }
            if (IsAlphaAdjustmentSupported)
            {
                if (PaintBrush.IsBrushAlphaAdjustmentSupported)
                {
                    SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Vector2.Zero, Duralation, Delay);
                }
            }

            if (IsColorAdjustmentSupported)
            {
                if (PaintBrush.IsColorAdjustmentSupported)
                {
                    if (PaintBrush.ColorAdjustmentMode == ColorAdjustmentModes.Color)
                    {

                        ColorPicker.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - ColorPicker.Rectf.Y), Vector2.Zero, Duralation, Delay);
                    }
                    else if (PaintBrush.ColorAdjustmentMode == ColorAdjustmentModes.Hue)
                    {
                        SliderHue.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHue.Rectf.Y), Vector2.Zero, Duralation, Delay);
                    }
                    else if (PaintBrush.ColorAdjustmentMode == ColorAdjustmentModes.GrayScale)
                    {
                        SliderGrayScale.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderGrayScale.Rectf.Y), Vector2.Zero, Duralation, Delay);
                    }
                }
            }

            SwitchBrushButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchBrushButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }
        /// <summary>
        /// Slides every control off the bottom of the screen in 0.4 s while shrinking it to 0.8,
        /// then hides and unloads it. Controls the current brush does not show are unloaded at
        /// once. This component is animated last and unloads itself when its own slide ends.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float t = 0.4f;
            if (SwitchCategories != null)
            {
                SwitchCategories.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchCategories.Rectf.Y), t, Delay, true, true);
            }
            SwitchBrushButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchBrushButtons.Rectf.Y), t, Delay, true, true);
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), t, Delay, true, true);
            }
            else
            {
                // In demo mode the OK button never slid in, so it is removed immediately.
                OkButton.Unload();
            }
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), t, Delay, true, true);

            PaintBrushView.FadeCloseAnimation();

            if (IsHardnessAdjustmentSupported)
            {
                if (PaintBrush.IsHardnessAdjustmentSupported)
                {
                    SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), t, Delay, true, true);
                }
                else
                {
                    SliderHardness.Unload();
                }
            }
            if (PaintBrush.IsSizeAdjustmentSupported)
            {
                SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), t, Delay, true, true);
            }
            else
            {
                SliderBrushSize.Unload();
            }
            if (IsAlphaAdjustmentSupported)
            {
                if (PaintBrush.IsBrushAlphaAdjustmentSupported)
                {
                    SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), t, Delay, true, true);
                }
                else
                {
                    SliderBrushAlpha.Unload();
                }
            }
            if (IsColorAdjustmentSupported)
            {
                if (PaintBrush.IsColorAdjustmentSupported)
                {
                    if (PaintBrush.ColorAdjustmentMode == ColorAdjustmentModes.Color)
                    {
                        ColorPicker.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - ColorPicker.Rectf.Y), t, Delay, true, true);
                        // Only the color control matching the brush's mode animates out; the other
                        // two are unloaded right away.
                        SliderHue.Unload();
                        SliderGrayScale.Unload();
                    }
                    else if (PaintBrush.ColorAdjustmentMode == ColorAdjustmentModes.Hue)
                    {
                        SliderHue.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHue.Rectf.Y), t, Delay, true, true);
                        ColorPicker.Unload();
                        SliderGrayScale.Unload();
                    }
                    else if (PaintBrush.ColorAdjustmentMode == ColorAdjustmentModes.GrayScale)
                    {
                        SliderGrayScale.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderGrayScale.Rectf.Y), t, Delay, true, true);
                        ColorPicker.Unload();
                        SliderHue.Unload();
                    }
                }
                else
                {
                    ColorPicker.Unload();
                    SliderHue.Unload();
                    SliderGrayScale.Unload();
                }
            }
            // The component's own slide carries isDispose, so ComponentAnimation calls Unload when
            // it finishes.
            this.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), t, Delay, true, true);
        }
        #endregion
        /// <summary>
        /// The animations advance even while disposing, so the close slide can finish; all input
        /// handling after that check is skipped.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }
            if (ShowBrushSizeAnimation.IsAnimation)
            {
                ShowBrushSizeAnimation.Update(gameTime);
            }

            if (IsDisposing)
            {
                return;
            }

            // While the picker is held, the first touch point drives the picker thumb and samples
            // the canvas under it. When the canvas returns a color, the picker takes that color
            // and is locked against its own touch handling.
            if (this.IsReadColor)
            {
                if (LoaddedEffects.TCollection.Count > 0)
                {
                    ColorPicker.ColorPickerView.ThumbOutsidePos = LoaddedEffects.TCollection[0].Position;

                    Color? color = PaintBrushView.GetColorFromCanvas();
                    if (color != null)
                    {
                        ColorPicker.ColorPickerView.IsReadColorFromOutSide = true;
                        ColorPicker.ColorPickerView.IsDontTouch = true;
                        float[] hsb = color.Value.ToHsb();
                        ColorPicker.SelectColor(hsb[0], hsb[1], hsb[2]);
                    }
                    else
                    {
                        ColorPicker.ColorPickerView.IsReadColorFromOutSide = false;
                        ColorPicker.ColorPickerView.IsDontTouch = false;
                    }
                }
                else
                {
                    // No touches remain: end reading, unlock the picker and apply its final color
                    // to the brush.
                    IsReadColor = false;
                    ColorPicker.ColorPickerView.IsReadColorFromOutSide = false;
                    ColorPicker.ColorPickerView.IsDontTouch = true;
                    ColorPicker.ColorPickerView.IsDontTouch = false;
                    RgbColor = ColorPicker.ColorPickerView.SelectedColor;
                    PaintBrush.SetColor(new RGBColor(RgbColor.R, RgbColor.G, RgbColor.B));
                }
            }
            // Sliders are polled rather than handled through value events: a change applies only
            // while the slider is touch-captured and its value differs from the stored one.
            if (SliderBrushSize.IsTouchCaptured)
            {
                if (BrushSizeValue != SliderBrushSize.Value)
                {
                    SliderBrushSizeChanged();
                }
            }
            if (IsAlphaAdjustmentSupported)
            {
                if (SliderBrushAlpha.IsTouchCaptured && BrushAlphaValue != SliderBrushAlpha.Value)
                {
                    SliderBrushAlphaChanged();
                }
            }
            if (IsHardnessAdjustmentSupported)
            {
                if (SliderHardness.IsTouchCaptured && HardnessValue != SliderHardness.Value)
                {
                    SliderHardnessChanged();
                }
            }
            if (IsColorAdjustmentSupported)
            {
                if (SliderHue.IsTouchCaptured && HueValue != SliderHue.Value)
                {
                    SliderHueChanged();
                }
                if (SliderGrayScale.IsTouchCaptured && GrayScaleValue != SliderGrayScale.Value)
                {
                    SliderGrayScaleChanged();
                }
            }
        }
        private void SliderGrayScale_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsShowGrayScaleValue = true;
        }
        private void SliderGrayScale_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsShowGrayScaleValue = false;
        }
        private void SliderHue_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsShowHueValue = true;
        }
        private void SliderHue_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsShowHueValue = false;
        }

        /// <summary>
        /// Size, hardness and opacity sliders share these handlers: dragging stops the hide timer
        /// and keeps the size preview on until release.
        /// </summary>
        private void Slider_TouchCaptureStarted(object sender, EventArgs e)
        {
            ShowBrushSizeAnimation.Stop();
            PaintBrushView.IsShowBrushSize = true;
            PaintBrushView.IsShowBrushSizeValue = true;

        }
        private void Slider_TouchCaptureFinished(object sender, EventArgs e)
        {
            PaintBrushView.IsShowBrushSize = false;
            PaintBrushView.IsShowBrushSizeValue = false;
        }
        private void ShowBrushSizeAnimation_Finished(object sender, EventArgs e)
        {
            PaintBrushView.IsShowBrushSize = false;
            PaintBrushView.IsShowBrushSizeValue = false;
        }
        /// <summary>
        /// Classic brushes are rebuilt at the new size and current hardness; other brushes scale
        /// their stored base StartScale. Example: base 2 with slider 0.5 gives StartScale 1.
        /// </summary>
        private void SliderBrushSizeChanged()
        {
            PaintBrushView.IsBrushSizeChanged = true;
            BrushSizeValue = SliderBrushSize.Value;
            if (PaintBrush.IsClassicBrush)
            {
                PaintBrush.UpdateBrush(PaintBrush.Hardness, BrushSizeValue);
            }
            else
            {
                PaintBrush.StartScale = BrushStartScale * BrushSizeValue;
            }
        }
        private void SliderBrushAlphaChanged()
        {
            // The cast truncates the slider's float, so 200.9 becomes 200.
            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            PaintBrush.SetAlpha(BrushAlphaValue);
        }
        private void SliderHardnessChanged()
        {
            HardnessValue = SliderHardness.Value;
            // Uses the slider's size value, since BrushSizeValue may lag behind the slider.
            PaintBrush.UpdateBrush(HardnessValue, SliderBrushSize.Value);
        }
        private void SliderGrayScaleChanged()
        {
            GrayScaleValue = SliderGrayScale.Value;
            // Truncated to an int and used for all three channels, so the brush color is a neutral
            // gray.
            int gray = (int)GrayScaleValue;
            PaintBrush.SetColor(new RGBColor(gray, gray, gray));
        }
        private void SliderHueChanged()
        {
            HueValue = SliderHue.Value;
            // The hue slider runs 0 to 360 and is converted at full saturation and brightness.
            PaintBrush.SetColor(ColorFromHsb(HueValue, 1f, 1.0f));
        }

        /// <summary>
        /// Standard HSV-to-RGB conversion with hue in degrees and saturation and value in 0..1,
        /// giving 0..255 channels. Example: hue 90, s 1, v 1 gives sector 1, f 0.5, q =
        /// round(127.5) = 128, so the result is (128, 255, 0).
        /// </summary>
        public RGBColor ColorFromHsb(float hue, float saturation, float value)
        {
            // Sector 0..5 of the color wheel. The modulo maps hue 360 back to sector 0, so 0 and
            // 360 both give red.
            int hi = Convert.ToInt32(Math.Floor(hue / 60)) % 6;
            double f = (hue / 60) - Math.Floor((double)hue / 60);

            // Convert.ToInt32 rounds halves to the nearest even integer.
            value = value * 255;
            int v = Convert.ToInt32(value);
            int p = Convert.ToInt32(value * (1 - saturation));
            int q = Convert.ToInt32(value * (1 - (f * saturation)));
            int t = Convert.ToInt32(value * (1 - (1 - f) * saturation));

            if (hi == 0)
            {
                return new RGBColor(v, t, p);
            }
            else if (hi == 1)
            {
                return new RGBColor(q, v, p);
            }
            else if (hi == 2)
            {
                return new RGBColor(p, v, t);
            }
            else if (hi == 3)
            {
                return new RGBColor(p, q, v);
            }
            else if (hi == 4)
            {
                return new RGBColor(t, p, v);
            }
            else
            {
                return new RGBColor(v, p, q);
            }
        }

        private void ColorPicker_TouchCaptureStarted(object sender, EventArgs e)
        {
            this.IsReadColor = true;
        }
        /// <summary>
        /// On release, the brush takes whatever color the picker ended on.
        /// </summary>
        private void ColorPicker_TouchCaptureFinished(object sender, EventArgs e)
        {
            this.IsReadColor = false;
            ColorPicker.ColorPickerView.IsReadColorFromOutSide = false;
            RgbColor = ColorPicker.ColorPickerView.SelectedColor;
            PaintBrush.SetColor(new RGBColor(RgbColor.R, RgbColor.G, RgbColor.B));
        }
        /// <summary>
        /// Acts only when a different brush is picked in the current category. It saves the old
        /// brush, records the new index, loads the new brush and restores or seeds its settings.
        /// </summary>
        private void SwitchBrushButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            int catIndex = CategoryIndex;
            int index = e.Index;

            if (index != LastSelectedIndex[catIndex])
            {
                ShowBrushSizeAnimation.Init(0, 2, Linear.EaseNone, 0.5f, false, false, 0);
                PaintBrushView.IsShowBrushSize = true;
                PaintBrushView.IsShowBrushSizeValue = true;
                BrushSizeValue = SliderBrushSize.Value;
                // Save before updating LastSelectedIndex, so the outgoing brush's slot gets the
                // outgoing settings.
                SaveBrushValues(LastSelectedIndex[catIndex]);
                LastSelectedIndex[catIndex] = index;

                BrushValue[] brushValues = BrushValues[Categories[catIndex]];
                string subPath = Brushes[Categories[catIndex]][index];

                if (PaintBrush != null)
                {
                    PaintBrush.Dispose();
                    PaintBrush = null;
                }

                PaintBrush = PaintBrushes.GetFromIniFile(RootPath + subPath + "/brush.ini", PaintBrushSourceSize);

                // First selection of this brush: seed its size from 35% of its own range and store
                // a snapshot of its defaults.
                if (brushValues[index] == null)
                {
                    if (PaintBrush.IsSizeAdjustmentSupported)
                    {
                        BrushSizeValue = PaintBrush.SizeAdjustmentStart + (PaintBrush.SizeAdjustmentEnd - PaintBrush.SizeAdjustmentStart) * 0.35f;
                    }
                    else
                    {
                        BrushSizeValue = 1;
                    }
                    SaveBrushValues(index);
                }

                LoadBrushValues(index);

                PaintBrushView.UpdatePaintBrush(PaintBrush, index == brushValues.Length - 1);
            }
        }

        /// <summary>
        /// Pushes the saved values for brush index in the current category into the sliders and the
        /// brush, and shows only the controls the brush supports. The slot must already be filled
        /// by SaveBrushValues, or bv is null and the per-brush branches fail.
        /// </summary>
        private void LoadBrushValues(int index)
        {
            BrushValue[] brushValues = BrushValues[Categories[CategoryIndex]];
            BrushValue bv = brushValues[index];

            // Captured from the freshly loaded brush, before any size is applied, so later size
            // changes scale from the brush's own start size.
            BrushStartScale = PaintBrush.StartScale;

            bool lastBrush = index == brushValues.Length - 1;

            if (IsShowHowToUseAnimation && (!lastBrush))
            {
                // The hand path is kept inside the part of the sprite visible in the canvas: x and
                // y are clamped at 0, and width and height are cut at the canvas edges.
                Rectanglef rectf = PaintBrushView.GetSpriteRectf();

                float x = rectf.X > 0 ? rectf.X : 0;
                float y = rectf.Y > 0 ? rectf.Y : 0;
                float w = rectf.Width;
                if ((x + w) > PaintBrushView.Rectf.Width)
                {
                    w = PaintBrushView.Rectf.Width - x;
                }
                float h = rectf.Height;
                if ((y + h) > PaintBrushView.Rectf.Height)
                {
                    h = PaintBrushView.Rectf.Height - y;
                }

                // The path runs left to right across the upper area: start at 1/6 of the width and
                // 1/3 of the height, control point at mid-width and 1/4 of the height, end at 5/6
                // of the width and 1/3 of the height.
                ClickAnimPos_1 = new Vector2(x + w / 6.0f, y + h / 3.0f);
                ClickAnimPos_2 = new Vector2(x + w / 2.0f, y + h / 4.0f);
                ClickAnimPos_3 = new Vector2(x + w / 1.2f, y + h / 3.0f);

                IsClickAnimation = true;
                ClickAnimationTimer = 0;
                ClickAnimationMode = PaintBrush.IsSwipeBrush() ? ClickAnimationModes.Swipe : ClickAnimationModes.Click;
            }

            if (IsAlphaAdjustmentSupported)
            {
                if (PaintBrush.IsBrushAlphaAdjustmentSupported)
                {
                    SliderBrushAlpha.Visible = true;
                    SliderBrushAlpha.Enabled = true;
                    // With IsSameAlphaForAll, the slider's position is carried over to the new
                    // brush's alpha range instead of using the brush's saved value.
                    if (IsSameAlphaForAll)
                    {
                        if (PaintBrush.BrushAlphaAdjustmentStart == SliderBrushAlpha.Min && PaintBrush.BrushAlphaAdjustmentEnd == SliderBrushAlpha.Max)
                        {
                            PaintBrush.SetAlpha(BrushAlphaValue);
                        }
                        else
                        {
                            // Maps the slider's relative position into the brush's range. Example:
                            // slider 50..255 at 152.5 gives ratio 2, so a brush range of 100..200
                            // yields 150. A value at the minimum makes the ratio infinite and
                            // yields the range start.
                            float ratio = (SliderBrushAlpha.Max - SliderBrushAlpha.Min) / (SliderBrushAlpha.Value - SliderBrushAlpha.Min);
                            float val = PaintBrush.BrushAlphaAdjustmentStart + (PaintBrush.BrushAlphaAdjustmentEnd - PaintBrush.BrushAlphaAdjustmentStart) / ratio;
                            SliderBrushAlpha.UpdateValues(PaintBrush.BrushAlphaAdjustmentStart, PaintBrush.BrushAlphaAdjustmentEnd, val);
                            PaintBrush.SetAlpha((int)val);
                        }
                    }
                    else
                    {
                        SliderBrushAlpha.UpdateValues(PaintBrush.BrushAlphaAdjustmentStart, PaintBrush.BrushAlphaAdjustmentEnd, bv.BrushAlphaValue);
                        PaintBrush.SetAlpha(bv.BrushAlphaValue);
                    }
                }
                else
                {
                    SliderBrushAlpha.Visible = false;
                    SliderBrushAlpha.Enabled = false;
                }
            }
            else
            {
                // With opacity disabled in this component, the brush's own alpha support is
                // switched off too.
                PaintBrush.IsBrushAlphaAdjustmentSupported = false;
            }
            if (IsHardnessAdjustmentSupported)
            {
                // Hardness is offered only for classic brushes that support it; otherwise the
                // slider is hidden.
                if (PaintBrush.IsHardnessAdjustmentSupported && PaintBrush.IsClassicBrush)
                {
                    SliderHardness.Visible = true;
                    SliderHardness.Enabled = true;
                    SliderHardness.UpdateValues(PaintBrush.HardnessAdjustmentStart, PaintBrush.HardnessAdjustmentEnd, bv.HardnessValue);
                    // The classic brush is rebuilt from the saved hardness and size together.
                    PaintBrush.UpdateBrush(bv.HardnessValue, bv.BrushSizeValue);
                }
                else
                {
                    SliderHardness.Visible = false;
                    SliderHardness.Enabled = false;
                }
            }
            else
            {
                PaintBrush.IsHardnessAdjustmentSupported = false;
            }
            if (PaintBrush.IsSizeAdjustmentSupported)
            {
                SliderBrushSize.Visible = true;
                SliderBrushSize.Enabled = true;
                if (PaintBrush.IsClassicBrush)
                {
                    if (IsSameSizeForAll)
                    {
                        // Same relative-position carry-over as for opacity, applied to the size
                        // range, so the brush stays at the same slider fraction.
                        float ratio = (SliderBrushSize.Max - SliderBrushSize.Min) / (SliderBrushSize.Value - SliderBrushSize.Min);
                        float val = PaintBrush.SizeAdjustmentStart + (PaintBrush.SizeAdjustmentEnd - PaintBrush.SizeAdjustmentStart) / ratio;
                        SliderBrushSize.UpdateValues(PaintBrush.SizeAdjustmentStart, PaintBrush.SizeAdjustmentEnd, val);
                        PaintBrush.UpdateBrush(bv.HardnessValue, val);
                    }
                    else
                    {
                        SliderBrushSize.UpdateValues(PaintBrush.SizeAdjustmentStart, PaintBrush.SizeAdjustmentEnd, bv.BrushSizeValue);
                        PaintBrush.UpdateBrush(bv.HardnessValue, bv.BrushSizeValue);
                    }
                }
                else
                {
                    if (IsSameSizeForAll)
                    {
                        float ratio = (SliderBrushSize.Max - SliderBrushSize.Min) / (SliderBrushSize.Value - SliderBrushSize.Min);
                        float val = PaintBrush.SizeAdjustmentStart + (PaintBrush.SizeAdjustmentEnd - PaintBrush.SizeAdjustmentStart) / ratio;
                        SliderBrushSize.UpdateValues(PaintBrush.SizeAdjustmentStart, PaintBrush.SizeAdjustmentEnd, val);
                        PaintBrush.StartScale = BrushStartScale * val;
                    }
                    else
                    {
                        SliderBrushSize.UpdateValues(PaintBrush.SizeAdjustmentStart, PaintBrush.SizeAdjustmentEnd, bv.BrushSizeValue);
                        // A non-classic brush is sized by multiplying its freshly loaded
                        // StartScale, which equals BrushStartScale, by the saved size.
                        PaintBrush.StartScale *= bv.BrushSizeValue;
                    }
                }
            }
            else
            {
                SliderBrushSize.Visible = false;
                SliderBrushSize.Enabled = false;
            }
            if (IsColorAdjustmentSupported)
            {
                if (PaintBrush.IsColorAdjustmentSupported)
                {
                    // Full color mode uses the picker and its built-in hue slider and hides the
                    // standalone hue and gray sliders; the other modes do the reverse.
                    if (PaintBrush.ColorAdjustmentMode == ColorAdjustmentModes.Color)
                    {
                        ColorPicker.Visible = true;
                        ColorPicker.Enabled = true;
                        ColorPicker.SliderHue.Visible = true;
                        ColorPicker.SliderHue.Enabled = true;
                        SliderHue.Visible = false;
                        SliderHue.Enabled = false;
                        SliderGrayScale.Visible = false;
                        SliderGrayScale.Enabled = false;

                        if (IsSameColorForAll)
                        {
                            // The shared color is RgbColor, which is set whenever the picker is
                            // released.
                            PaintBrush.SetColor(new RGBColor(RgbColor.R, RgbColor.G, RgbColor.B));
                        }
                        else
                        {
                            float[] hsb = bv.RgbColor.ToHsb();

                            ColorPicker.SelectColor(hsb[0], hsb[1], hsb[2]);
                            PaintBrush.SetColor(bv.RgbColor);
                        }
                    }
                    else if (PaintBrush.ColorAdjustmentMode == ColorAdjustmentModes.Hue)
                    {
                        if (IsSameColorForAll)
                        {
                            PaintBrush.SetColor(ColorFromHsb(HueValue, 1f, 1.0f));
                        }
                        else
                        {
                            // The hue slider is moved to the saved hue before the brush gets that
                            // hue at full saturation and brightness.
                            SliderHue.SelectValue(bv.HueValue, true);
                            PaintBrush.SetColor(ColorFromHsb(bv.HueValue, 1f, 1.0f));
                        }
                        ColorPicker.Visible = false;
                        ColorPicker.Enabled = false;
                        ColorPicker.SliderHue.Visible = false;
                        ColorPicker.SliderHue.Enabled = false;
                        SliderGrayScale.Visible = false;
                        SliderGrayScale.Enabled = false;
                        SliderHue.Visible = true;
                        SliderHue.Enabled = true;
                    }
                    else if (PaintBrush.ColorAdjustmentMode == ColorAdjustmentModes.GrayScale)
                    {
                        if (IsSameColorForAll)
                        {
                            PaintBrush.SetColor(new RGBColor((int)GrayScaleValue, (int)GrayScaleValue, (int)GrayScaleValue));
                        }
                        else
                        {
                            // The gray value is truncated to an int for all three channels, as in
                            // SliderGrayScaleChanged.
                            SliderGrayScale.SelectValue(bv.GrayScaleValue, true);
                            PaintBrush.SetColor(new RGBColor((int)bv.GrayScaleValue, (int)bv.GrayScaleValue, (int)bv.GrayScaleValue));
                        }
                        ColorPicker.Visible = false;
                        ColorPicker.Enabled = false;
                        ColorPicker.SliderHue.Visible = false;
                        ColorPicker.SliderHue.Enabled = false;
                        SliderHue.Visible = false;
                        SliderHue.Enabled = false;
                        SliderGrayScale.Visible = true;
                        SliderGrayScale.Enabled = true;
                    }
                }
                else
                {
                    ColorPicker.Visible = false;
                    ColorPicker.Enabled = false;
                    ColorPicker.SliderHue.Visible = false;
                    ColorPicker.SliderHue.Enabled = false;
                    SliderHue.Visible = false;
                    SliderHue.Enabled = false;
                    SliderGrayScale.Visible = false;
                    SliderGrayScale.Enabled = false;
                }
            }
            else
            {
                // With color adjustment off in this component, the brush's own color support is
                // switched off as well.
                PaintBrush.IsColorAdjustmentSupported = false;
            }
        }
        /// <summary>
        /// Replaces the slot for brush index in the given category, or in the current one when
        /// catIndex is -1. Alpha, hardness and color come from the live brush and size from
        /// BrushSizeValue, so callers refresh BrushSizeValue first.
        /// </summary>
        private void SaveBrushValues(int index, int catIndex = -1)
        {
            if (catIndex == -1)
            {
                catIndex = CategoryIndex;
            }
            // The gray level is taken from the red channel; the hue is the first ToHsb component
            // times 360.
            BrushValues[Categories[catIndex]][index] = new BrushValue()
            {
                BrushAlphaValue = PaintBrush.GetAlpha(),
                BrushSizeValue = BrushSizeValue,
                GrayScaleValue = PaintBrush.GetColor().R,
                HardnessValue = PaintBrush.Hardness,
                HueValue = PaintBrush.GetColor().ToHsb()[0] * 360,
                RgbColor = PaintBrush.GetColor()
            };
        }
        /// <summary>
        /// Resets to the first brush of the current category and clears the canvas. The selection
        /// handler is called directly with the new and previous indices; when brush 0 is already
        /// selected, it does nothing.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;
            }
            int index = 0;
            int lastIndex = SwitchBrushButtons.SelectedIndex;
            SwitchBrushButtons.SetSelectedIndex(index);
            SwitchBrushButtons_ItemSelected(this, new ItemSelectedEventArgs() { Index = index, LastIndex = lastIndex });
            PaintBrushView.Clear(Color.Transparent);
        }
        /// <summary>
        /// The handler removes itself first, so further clicks during the close animation cannot
        /// start it again.
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            CancelButton.Clicked -= CancelButton_Clicked;
            this.ComponentCloseAnimation();
        }
        private void OkButton_Clicked(object sender, EventArgs e)
        {
            // The canvas result is saved before the panel starts closing and unloading its
            // children.
            PaintBrushView.SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            this.ComponentCloseAnimation();
        }

        /// <summary>
        /// Point on a quadratic Bezier curve from P0 to P1 with control point C. Example: t = 0.5
        /// gives 0.25*P0 + 0.5*C + 0.25*P1, halfway along the curve but not at C itself.
        /// </summary>
        private Vector2 PointOnCurve(Vector2 P0, Vector2 P1, Vector2 C, float t)
        {
            float x = (1 - t) * (1 - t) * P0.X + 2 * (1 - t) * t * C.X + t * t * P1.X;
            float y = (1 - t) * (1 - t) * P0.Y + 2 * (1 - t) * t * C.Y + t * t * P1.Y;

            return new Vector2(x, y);
        }

        private enum ClickAnimationModes : byte { Swipe, Click }


        /// <summary>
        /// Draws the how-to hand animation and the hue or gray-level value banners on top of the
        /// panel, then lets the base draw its own children.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (IsShowHowToUseAnimation)
            {
                if (IsClickAnimation)
                {
                    // In demo mode the hand waits until Clean has marked the demo finished.
                    if (!IsDemo || IsDemoFinished)
                    {
                        ClickAnimationTimer++;
                        if (ClickAnimationTimer >= ClickAnimationDuralation)
                        {
                            IsClickAnimation = false;
                        }

                        SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState, null, null, null, null);


                        if (ClickAnimationMode == ClickAnimationModes.Swipe)
                        {
                            // Swipe mode glides the hand along the curve, with t growing from 0 to
                            // 1 over the 50 frames.
                            var pos = PointOnCurve(ClickAnimPos_1, ClickAnimPos_3, ClickAnimPos_2, 1f / ClickAnimationDuralation * ClickAnimationTimer);
                            SBatch.Draw(Text2dHand, pos, null, Color.White, 0, ClickAnimTextureOrigin, ClickAnimTextureScale, SpriteEffects.None, 0);
                        }
                        else
                        {
                            // Click mode jumps between three spots: the start for frames 0 to 17,
                            // the curve midpoint for frames 18 to 34, and the end after that.
                            float t = 0;
                            if (ClickAnimationTimer > 34)
                            {
                                t = 1;
                            }
                            else if (ClickAnimationTimer > 17)
                            {
                                t = 0.5f;
                            }
                            var pos = PointOnCurve(ClickAnimPos_1, ClickAnimPos_3, ClickAnimPos_2, t);
                            SBatch.Draw(Text2dHandEff, pos, null, Color.White, 0, ClickAnimTextureOrigin, ClickAnimTextureScale, SpriteEffects.None, 0);
                        }

                        SBatch.End();
                    }
                }
            }
            if (IsShowHueValue)
            {
                float scale = 1;
                // Newlines in the localized label are turned into spaces so the banner stays on
                // one line; the value is rounded to a whole number by the custom format.
                string str = StringLczHue.Replace("\n", " ") + HueValue.ToString(" 0. px");
                Vector2 textSize = FontS.MeasureString(str);
                // Scale factor that makes the text height equal to OnScreenTextHeight whatever the
                // font size.
                float onScreenTextScale = PlatformSpec.OnScreenTextHeight * scale / textSize.Y;
                Vector2 n = textSize * onScreenTextScale;
                Vector2 textOrigin = textSize / 2.0f;

                // The band starts at the items area's top-left and spans the full screen width at
                // the scaled text height.
                DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), new Vector2(PlatformSpec.RealResolution.Width, n.Y));
                DrawText(FontS, str, new Vector2(Center.X, ItemsRectf.Y + 5 * PlatformSpec.Scale), PlatformSpec.OnScreenTextHeight * 2, onScreenTextScale, textOrigin);
            }
            else if (IsShowGrayScaleValue)
            {
                float scale = 1;
                string str = StringLczGrayScale + GrayScaleValue.ToString(" 0. px");
                Vector2 textSize = FontS.MeasureString(str);
                float onScreenTextScale = PlatformSpec.OnScreenTextHeight * scale / textSize.Y;
                Vector2 n = textSize * onScreenTextScale;
                Vector2 textOrigin = textSize / 2.0f;

                DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), new Vector2(PlatformSpec.RealResolution.Width, n.Y));
                DrawText(FontS, str, new Vector2(Center.X, ItemsRectf.Y + 5 * PlatformSpec.Scale), PlatformSpec.OnScreenTextHeight * 2, onScreenTextScale, textOrigin);
            }
            base.Draw(gameTime);
        }
        /// <summary>
        /// Stretches the one-pixel texture to size, adding 10 scaled pixels of height as padding
        /// below the text.
        /// </summary>
        private void DrawRect(Vector2 pos, Vector2 size)
        {
            float x = size.X, y = size.Y;

            var size_ = new Vector2(x, y + 10 * PlatformSpec.Scale);
            SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState, null, null, null, null);
            SBatch.Draw(Text2dPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0, Vector2.Zero, size_, SpriteEffects.None, 0f);
            SBatch.End();
        }
        private void DrawText(SpriteFont Font, string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
        {
            SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState, null, null, null, null);
            // Only the X half of the origin is used, so the text is centered horizontally on pos
            // and hangs down from pos.Y.
            SBatch.DrawString(Font, value, pos, PlatformSpec.OnScreenTextColor, 0, new Vector2(textOrigin.X, 0f), textScale, SpriteEffects.None, 1f);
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
        /// Removes this component from the game and frees its own textures, animations and brush
        /// before disposing. Child controls are not touched here; ComponentCloseAnimation animates
        /// or unloads each of them.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);
            ShowBrushSizeAnimation.Unload();
            if (TransformAnimation != null)
            {
                TransformAnimation.Unload();
            }
            if (ScaleAnimation != null)
            {
                ScaleAnimation.Unload();
            }
            // These textures are created in LoadContent, so calling Unload before content is
            // loaded fails on null.
            Text2dPoint.Dispose();
            Text2dPoint = null;
            Text2dHand.Dispose();
            Text2dHand = null;
            Text2dHandEff.Dispose();
            Text2dHandEff = null;

            if (PaintBrush != null)
            {
                PaintBrush.Dispose();
                PaintBrush = null;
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
