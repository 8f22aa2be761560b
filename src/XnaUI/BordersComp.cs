/*
 * Runs an image border editor: the source image is drawn through a rounded-rectangle mask over a
 * background that is either a solid color or a tiled, hue-shifted pattern. Child sliders, a
 * pattern list, a color picker with a canvas eyedropper and a before/after button are created in
 * LoadComponents, and Update polls their values each frame. When a value changes, Update raises
 * the pattern, effect or layout flags, and Draw consumes them in that order to rebuild
 * Rt2dPattern, Rt2dMask and the on-screen composite RT2dControl. Pinch and drag gestures change
 * SpriteScale and SpritePos. OK writes a full-resolution composite back into the source texture.
 * Closing runs slide-out and fade animations that end in Unload.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using XNAAnimation;

using SharedClasses;

namespace XnaUI
{
    public class BordersComp : DrawableGameComponent
    {
        private SpriteBatch SBatch;
        /// <summary>
        /// Holds the on-screen composite at the pixel size of ImageBgRectf; Draw blits it, and the
        /// eyedropper reads pixels back from it.
        /// </summary>
        private RenderTarget2D RT2dControl;
        /// <summary>
        /// Holds the rounded-rectangle mask at reduced resolution (see PrepareMask); the mask
        /// effect gets it as "inputTexture".
        /// </summary>
        private RenderTarget2D Rt2dMask;
        /// <summary>
        /// Holds the tiled pattern at the source image's full size; it is created lazily on the
        /// first UpdatePattern.
        /// </summary>
        private RenderTarget2D Rt2dPattern;
        private Texture2D Text2DSource;
        private Texture2D Text2DFade;
        /// <summary>
        /// A 1x1 white pixel, stretched and tinted to draw solid rectangles.
        /// </summary>
        private Texture2D Text2DPoint;
        private Texture2D Text2DPattern;
        private Effect EffMask;
        private Effect EffTiltShiftMask;
        private UIButtonView BtnBeforeAfter;
        private UIListView_TextureList ListViewTextures;
        private ColorPickerComp ColorPicker;
        private UISliderView SliderThickness, SliderRoundness, SliderHue, SliderZoom;
        private Effect EffFade;
        private SpriteFont Font;
        private Vector2 Rectf_Location;
        private Vector2 ItemsRectf_Location;
        private Vector2 OriginSource;
        private string StringLczHue, StringLczZoom, StringLczThickness, StringLczRoundness;
        private string DrawValues;
        private Vector2 FullTextSize;
        private float TextScale;
        private Vector2 TextSize;
        private Vector2 TextSizeOrigin;
        private TouchCollection TCollection;
        private TouchLocation TouchLoc;
        private TouchLocation PrevLoc;
        /// <summary>
        /// When false, Update ignores SliderHue. After a new pattern is picked, it stays false
        /// until a slider touch starts, so the values the hue slider passes through while it
        /// animates back to zero are not read.
        /// </summary>
        private bool HueAdjustmentStarted = true;
        private bool IsReadColor = false;
        private float HueValue = 0;
        private int ListViewSelectedIndex = 0;
        private Vector2 Center;
        private bool IsDrawValues = false;
        /// <summary>
        /// These three defaults match the values Clean resets the sliders to.
        /// </summary>
        private float ZoomValue = 3;
        private float ThicknessValue = 0.20f;
        private float RoundnessValue = 0.25f;
        private float Duralation = 1f;
        private float Delay = 0f;
        /// <summary>
        /// This value is overwritten in PrepareMask before it is used.
        /// </summary>
        private float PaintViewMaxSize = PlatformSpec.PaintViewMaxSize;
        /// <summary>
        /// Progress of the fade transition. The open fade runs it from 1 to 0 and the close fade
        /// from 0 to 1; FAnimationForFade_Finished uses this to tell which one ended.
        /// </summary>
        private float Fade = 1f;
        /// <summary>
        /// Top-left of the scaled image inside the image area, in screen pixels relative to Rectf's
        /// location.
        /// </summary>
        private Vector2 SpritePos;
        private string[] BorderPaths;
        private Rectanglef ImageBgRectf;
        private Color SelectedColor = Color.Black;
        /// <summary>
        /// Top of the controls block in unscaled units; it is multiplied by PlatformSpec.Scale
        /// wherever it bounds the image area.
        /// </summary>
        private float ComponentsStartY;
        /// <summary>
        /// Starts at -1 so the first Update that sees any touch frame index handles it instead of
        /// returning early.
        /// </summary>
        private int TCollectionIndex = -1;
        /// <summary>
        /// Set when two or more touches appear, and cleared only when every finger is lifted, so a
        /// finger left over from a pinch does not start panning.
        /// </summary>
        private bool IsMultiTouchStarted = false;
        private Vector4Animation V4AnimationForResize;
        private FloatAnimation FAnimationForFade;
        public bool IsDemoFinished = false;
        public bool IsDemo = false;
        private bool _IsDontTouch = false;
        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }
        public bool IsDisposing { get; private set; }
        /// <summary>
        /// Setting this to true also drops any touch capture in progress, so an interrupted drag
        /// does not resume when touching is allowed again.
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
        public Margin Padding = new Margin();
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }
        public float ScaleFactor { get; private set; }
        public float SpriteScale { get; private set; }
        public bool IsUpdateLayoutInDraw { get; private set; }
        public bool IsUpdatePatternInDraw { get; private set; }
        public bool IsUpdateEffectInDraw { get; private set; }
        /// <summary>
        /// Example: 90 degrees gives about 1.5708.
        /// </summary>
        public float ConvertToRadian(float degree)
        {
            return (float)(Math.PI / 180) * degree;
        }
        /// <summary>
        /// The transform used by Draw while a slide/scale animation runs; ComponentAnimation
        /// rebuilds it each frame.
        /// </summary>
        public Matrix MatrixComponentAnimation = new Matrix();
        public bool IsComponentAnimation = false;
        public bool IsInitWithFadeAnimation;
        public bool IsDisposeSourceAfterUnload;
        public bool IsShowValues;
        public Color ControlBgColor;
        public Color BgColor;
        /// <summary>
        /// MinScale is the fit-to-area scale computed by UpdateImageScale. MaxScale is a multiple
        /// of it: with MinScale 0.8 and MaxScale 4, pinching stops at 3.2.
        /// </summary>
        public float MinScale;
        public float MaxScale;
        /// <summary>
        /// Read by both fade methods. It stays 0 unless a caller assigns it before the fade starts.
        /// </summary>
        public float FadeAnimDuralation;

        private Sizef WindowSize;
        private Vector2 ScreenCenter;
        private Vector2Animation TransformAnimation;
        private FloatAnimation ScaleAnimation;
        private bool IsHide = false;
        private bool IsDispose = false;

        /// <summary>
        /// The rectangle is in unscaled units; LoadComponents converts Rectf to screen pixels. The
        /// texture is only stored here, and all GPU work waits until LoadContent.
        /// </summary>
        public BordersComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // A SpriteBatch must be registered as a game service before this component loads.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            Font = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);
            StringLczHue = SharedClasses.Strings.GetString("HueSlider").Trim();
            StringLczZoom = SharedClasses.Strings.GetString("Zoom");
            StringLczThickness = SharedClasses.Strings.GetString("Thickness");
            StringLczRoundness = SharedClasses.Strings.GetString("Roundness");

            // An int of -1 has every bit set, which packs to opaque white; the 0 below packs to
            // fully transparent black.
            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DPoint.SetData(new int[] { -1 });

            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DFade.SetData(new int[] { 0 });

            EffMask = LoaddedEffects.Mask;
            EffTiltShiftMask = LoaddedEffects.TiltShift;

            // Computed here but not read elsewhere in this class.
            OriginSource = new Vector2(Text2DSource.Width / 2f, Text2DSource.Height / 2f);

            // Must run before ImageBgRectf is built: it sets ComponentsStartY and scales
            // ItemsRectf and Rectf to screen pixels.
            LoadComponents();

            // The image area spans from the top of the items area down to one margin above the
            // controls block. ComponentsStartY is converted to pixels here before Rectf.Y is
            // subtracted.
            ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, ((ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale) - Rectf.Y);
            
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);

            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
            WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);
            var ww = PlatformSpec.RealResolution.Width;
            // Center of the image area in screen pixels.
            ScreenCenter = new Vector2(ImageBgRectf.Width / 2 + ImageBgRectf.X, ImageBgRectf.Height / 2 + ImageBgRectf.Y);

            // Fits the image to the area and centers it before any mask or layout is drawn.
            UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);

            FAnimationForFade = new FloatAnimation();
            FAnimationForFade.Finished += FAnimationForFade_Finished;

            V4AnimationForResize = new Vector4Animation();

            // PrepareMask needs the source size, and it sets the effect flag; UpdateEffect is
            // called right away anyway so the mask exists before the first Draw.
            PrepareMask();
            UpdateEffect();
            if (IsInitWithFadeAnimation)
            {
                FadeOpenAnimation();
            }

            base.LoadContent();
        }

        /// <summary>
        /// Sizes the mask target to the source aspect ratio, capped at 500 pixels on the longer
        /// side. Example: a 1200x800 source gives ratio 1.5 and a 500x333 mask. A 300x200 source is
        /// under the cap, so the cap becomes 300 and the mask matches the source at 300x200.
        /// </summary>
        private void PrepareMask()
        {
            float width = Text2DSource.Width, height = Text2DSource.Height, ratio = 0;
            PaintViewMaxSize = 500f;
            if (width < PaintViewMaxSize && height < PaintViewMaxSize)
            {
                PaintViewMaxSize = Math.Max(width, height);
            }
            Sizef msz;
            if (height > width)
            {
                ratio = height / width;
                msz = new Sizef(PaintViewMaxSize / ratio, PaintViewMaxSize);
            }
            else
            {
                ratio = width / height;
                msz = new Sizef(PaintViewMaxSize, PaintViewMaxSize / ratio);
            }
            Rt2dMask = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)msz.Width, (int)msz.Height, RenderTargetUsage.DiscardContents);
            IsUpdateEffectInDraw = true;
        }

        /// <summary>
        /// Builds every child control in unscaled units from Padding and PlatformSpec metrics, adds
        /// each to Game.Components with its draw order and events, and only at the end scales Rectf
        /// and ItemsRectf to pixels.
        /// </summary>
        private void LoadComponents()
        {
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            float panelHeight = PlatformSpec.PanelHeight,
                sliderHeight = PlatformSpec.SliderHeight,
                ytouchPadding = PlatformSpec.PanelHeight,
                itemsMargin = PlatformSpec.ItemsMargin,
                cornerRadius = PlatformSpec.ItemsCornerRadius,
                componentsWidth = sliderHeight * 2 + itemsMargin;

            // The controls block sits at the bottom of the items area: one row of buttons and
            // pattern list of panelHeight, then the two slider rows, with two margins.
            ComponentsStartY = (ItemsRectf.Y + ItemsRectf.Height) - (itemsMargin * 2 + panelHeight + componentsWidth);

            // The cancel button's X is pulled left by half a panel height times the corner radius.
            var r1 = new Rectanglef(ItemsRectf.X + ((-panelHeight / 2) * cornerRadius), ComponentsStartY, panelHeight, panelHeight);
            CancelButton = new UIButtonView(Game, r1, SwitchModes.Button, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.Text, "")
            {
                IsBackButton = true,
                CornerRadius = cornerRadius,
                BorderThickness = 1f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.15f,
                IconCenterIsCornerRadius = true,

                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            // Both buttons start disabled and hidden; ComponentOpenAnimation then starts their
            // slide-in.
            CancelButton.Initialize();
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            // XNA draws components in ascending DrawOrder. The buttons (101/102) and sliders (104)
            // draw before the list (205), the color picker (206/207) and the before/after button
            // (300).
            CancelButton.DrawOrder = 101;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;


            var r2 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight, ComponentsStartY, panelHeight, panelHeight);
            OkButton = new UIButtonView(Game, r2, SwitchModes.Button, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.Text, "")
            {
                CornerRadius = cornerRadius,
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
            OkButton.DrawOrder = 102;
            Game.Components.Add(OkButton);
            OkButton.Clicked += OkButton_Clicked;

            // The pattern list fills the gap between the cancel and OK buttons less two margins,
            // or the full items width when IsAddDemoScale is set.
            float componentsWidth1 = (PlatformSpec.IsAddDemoScale ? ItemsRectf.Width : r2.X - (r1.X + r1.Width)) - itemsMargin * 2,
                listViewHeight = panelHeight,
                itemHeight = panelHeight;

            ListViewSelectedIndex = 0;
            // List index 0 means solid color mode. BorderPaths is indexed with the list index only
            // when it is not 0, so entry 0 is never loaded as a pattern.
            BorderPaths = PlatformSpec.GetFiles("Content/Textures/Pattern/Flatten", true);
            var patterns = new List<Texture2D>();
            // The thumbnail atlas is a grid of 7 columns by 5 rows.
            int itemW = 7, itemH = 5;

            int itemCount = BorderPaths.Length;
            Texture2D pattH = null;
            XnaHelper.LoadTexture(out pattH, "Content/Textures/Pattern/thumb.png");
            // Each cell is a whole-number fraction of the atlas; integer division drops any
            // remainder pixels on the right and bottom edges.
            int w = pattH.Width / itemW, h = pattH.Height / itemH, index = 0;
            for (int i = 0; i < itemH; i++)
            {
                for (int j = 0; j < itemW; j++)
                {
                    // The break leaves only the inner loop, but every later row breaks at once
                    // too, so exactly min(itemCount, 35) thumbnails are cut.
                    if (index == itemCount)
                    {
                        break;
                    }
                    RenderTarget2D tex = XnaHelper.CreateRenderTarget(GraphicsDevice, w, h, RenderTargetUsage.DiscardContents);
                    GraphicsDevice.SetRenderTarget(tex);

                    GraphicsDevice.Clear(Color.Transparent);

                    SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                    // Drawing the whole atlas shifted by minus the cell offset puts cell (i, j) at
                    // the origin of the small target, and everything outside it is clipped.
                    SBatch.Draw(pattH, new Vector2(-j * w, -i * h), Color.White);
                    SBatch.End();

                    patterns.Add(tex);
                    index++;
                }
            }
            // The default back buffer is restored before the atlas is disposed, so later drawing
            // does not land in the last thumbnail target.
            GraphicsDevice.SetRenderTarget(null);
            pattH.Dispose(); pattH = null;

            string[] names = new string[BorderPaths.Length];
            // Item captions are empty, and the text color below is transparent, so only the
            // thumbnails show.
            for (int i = 0; i < names.Length; i++) names[i] = "";

            var r3 = new Rectanglef(r1.X + r1.Width + itemsMargin, ComponentsStartY, componentsWidth1, listViewHeight);
            ListViewTextures = new UIListView_TextureList(Game, r3, names, patterns, ListViewSelectedIndex)
            {
                FullText = "9999 9999 999999",
                AnimationBlurEffect = PlatformSpec.AnimationBlurEffect,

                IsUnselectItemIsPointOutSide = false,

                TextCenter = 1f,
                IconCenter = 2f,
                IconScale = 0.9f,

                BorderThickness = 0f * PlatformSpec.Scale,
                ItemsCornerRadius = 0,

                MaxDuralation = 0.5f,
                ItemLeftMargin = itemsMargin * 1.25f * PlatformSpec.Scale,
                ItemSize = new Sizef(itemHeight * PlatformSpec.Scale, listViewHeight * PlatformSpec.Scale),

                ItemBorderMode = ItemBorderModes.Item,
                SliderSelectMode = SliderSelectModes.Manual,
                SliderTransformMode = SliderTransformModes.Zero,

                ItemBgColor = PlatformSpec.UIGrayColorOpacity,
                ItemSelectedBgColor = PlatformSpec.UIThumbColor,
 
                ControlBgColor = Color.Transparent,
                TextColor = Color.Transparent,
            };
            ListViewTextures.Initialize();
            ListViewTextures.DrawOrder = 205;
            Game.Components.Add(ListViewTextures);


            // The first slider row starts one margin below the button and list row.
            var r1y = ComponentsStartY + r3.Height + itemsMargin;

            // The color picker and the hue and zoom sliders take the left half of the items area,
            // and the thickness and roundness sliders take the right half, separated by margins.
            var colorPickerWidth = ItemsRectf.Width / 2 - (itemsMargin) * 1.5f;
            var r4 = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - itemsMargin - colorPickerWidth, r1y, colorPickerWidth, componentsWidth);
            ColorPicker = new ColorPickerComp(Game, r4)
            {
                IsShowValues = PlatformSpec.IsDesktop || (!IsDemo && PlatformSpec.IsBigScreen),
            };
            ColorPicker.Initialize();
            ColorPicker.ColorPickerView.DrawOrder = 207;
            ColorPicker.DrawOrder = 206;

            Game.Components.Add(ColorPicker);
            // Starts the picker at hue 100 with zero saturation and brightness.
            ColorPicker.SelectColor(100, 0, 0);
            ColorPicker.TouchCaptureStarted += ColorPicker_TouchCaptureStarted;
            ColorPicker.TouchCaptureFinished += ColorPicker_TouchCaptureFinished;

            var r5 = new Rectanglef(r4.X, r1y, colorPickerWidth, sliderHeight);
            // The hue and zoom sliders share the color picker's left column; only one of the two
            // sets is shown, depending on the list mode.
            SliderHue = new UISliderView(Game, r5, 0f, 1, HueValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = SharedClasses.Strings.GetString("HueSlider"),
                CornerRadius = 1f,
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
                CenterTextColor = PlatformSpec.UISliderTextColor,
            };
            SliderHue.Initialize();
            SliderHue.DrawOrder = 104;
            SliderHue.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderHue.TouchCaptureFinished += Slider_TouchCaptureFinished;
            Game.Components.Add(SliderHue);

            var r6 = new Rectanglef(r4.X, r1y + sliderHeight + itemsMargin, colorPickerWidth, sliderHeight);
            // Zoom ranges from 2 to 20 tiles across the shorter side of the pattern (see
            // UpdatePattern).
            SliderZoom = new UISliderView(Game, r6, 2, 20, ZoomValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = SharedClasses.Strings.GetString("Zoom"),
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
            SliderZoom.Initialize();
            SliderZoom.DrawOrder = 104;
            SliderZoom.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderZoom.TouchCaptureFinished += Slider_TouchCaptureFinished;
            Game.Components.Add(SliderZoom);


            var r7 = new Rectanglef(r4.X + r4.Width + itemsMargin, r1y, colorPickerWidth, sliderHeight);
            SliderThickness = new UISliderView(Game, r7, 0f, 1, ThicknessValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = SharedClasses.Strings.GetString("Thickness"),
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
            SliderThickness.Initialize();
            SliderThickness.DrawOrder = 104;
            SliderThickness.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderThickness.TouchCaptureFinished += Slider_TouchCaptureFinished;
            Game.Components.Add(SliderThickness);

            // Roundness goes in the second right-hand row, below thickness.
            r1y += sliderHeight + itemsMargin;
            var r8 = new Rectanglef(r4.X + r4.Width + itemsMargin, r1y, colorPickerWidth, sliderHeight);
            SliderRoundness = new UISliderView(Game, r8, 0, 1, RoundnessValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = SharedClasses.Strings.GetString("Roundness"),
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
            SliderRoundness.Initialize();
            SliderRoundness.DrawOrder = 104;
            SliderRoundness.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderRoundness.TouchCaptureFinished += Slider_TouchCaptureFinished;
            Game.Components.Add(SliderRoundness);


            // Anchored to the top-right corner of Rectf, inset by one margin.
            var r9 = new Rectanglef(Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin), Rectf.Y + PlatformSpec.ItemsMargin, PlatformSpec.BeforeAfterButtonSize, PlatformSpec.BeforeAfterButtonSize);
            BtnBeforeAfter = new UIButtonView(Game, r9, SwitchModes.Button, "Content/ComponentIcons/BeforeAfter.png", null, ButtonContentModes.Text, "")
            {
                CornerRadius = 1f,
                BorderThickness = 1f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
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
            BtnBeforeAfter.DrawOrder = 300;

            // From here on Rectf and ItemsRectf are in screen pixels; GetRectf divides the scale
            // back out.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);

            // ListViewSelectedIndex was reset to 0 above, so the code starts in solid color mode,
            // with the hue and zoom sliders disabled and hidden.
            if (ListViewSelectedIndex != 0)
            {
                ColorPicker.Enabled = false;
                ColorPicker.Visible = false;

                ColorPicker.SliderHue.Enabled = false;
                ColorPicker.SliderHue.Visible = false;

                ColorPicker.ColorPickerView.Enabled = false;
                ColorPicker.ColorPickerView.Visible = false;
            }
            else
            {
                SliderHue.Enabled = false;
                SliderHue.Visible = false;

                SliderZoom.Enabled = false;
                SliderZoom.Visible = false;
            }
            ComponentOpenAnimation();
        }

        /// <summary>
        /// Slides each visible control up from below the screen. The start offset is the screen
        /// height minus the control's top, and scale grows from 0 to 1 with elastic easing. In a
        /// demo the OK button is not animated in, and only the mode's controls (color picker, or
        /// hue and zoom sliders) are included.
        /// </summary>
        private void ComponentOpenAnimation()
        {
            SliderThickness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0,  1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderThickness.Rectf.Y), Vector2.Zero, Duralation, Delay);

            SliderRoundness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderRoundness.Rectf.Y), Vector2.Zero, Duralation, Delay);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);

            if (ListViewSelectedIndex == 0)
            {
                ColorPicker.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - ColorPicker.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }
            else
            {
                SliderZoom.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderZoom.Rectf.Y), Vector2.Zero, Duralation, Delay);
                SliderHue.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHue.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }

            ListViewTextures.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - ListViewTextures.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        /// Plays the reverse of the open animation in 0.4 s: each control shrinks to 0.8 and slides
        /// below the screen with its hide and dispose flags set. Controls not shown in the current
        /// mode, and the demo OK button that never slid in, are unloaded directly. The component's
        /// own fade-out then starts.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float dt = 0.4f;

            SliderThickness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderThickness.Rectf.Y), dt, Delay, true, true);
            SliderRoundness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderRoundness.Rectf.Y), dt, Delay, true, true);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), dt, Delay, true, true);
            }
            else
            {
                OkButton.Unload();
            }
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), dt, Delay, true, true);

            BtnBeforeAfter.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnBeforeAfter.Rectf.Y), dt, Delay, true, true);

            if (ListViewSelectedIndex == 0)
            {
                ColorPicker.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - ColorPicker.Rectf.Y), dt, Delay, true, true);

                SliderHue.Unload();
                SliderZoom.Unload();
            }
            else
            {
                SliderZoom.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderZoom.Rectf.Y), dt, Delay, true, true);
                SliderHue.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHue.Rectf.Y), dt, Delay, true, true);

                ColorPicker.Unload();
            }
            ListViewTextures.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - ListViewTextures.Rectf.Y), dt, Delay, true, true);

            FadeCloseAnimation();
        }

        /// <summary>
        /// While the picker's eyedropper drag is active, Update samples the composite under the
        /// first touch and feeds it to the picker.
        /// </summary>
        private void ColorPicker_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsReadColor = true;
        }

        private void ColorPicker_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsReadColor = false;
            ColorPicker.ColorPickerView.IsReadColorFromOutSide = false;
        }

        /// <summary>
        /// Runs from Update when the list index differs from the cached one. changeMode is true
        /// only when switching between solid color (index 0) and a pattern, since two patterns
        /// share the same controls. A new pattern resets the hue to 0, replaces Text2DPattern from
        /// BorderPaths and asks Draw to retile.
        /// </summary>
        private void ListViewTextures_SelectedIndexChanged()
        {
            bool changeMode = ListViewSelectedIndex == 0 || ListViewTextures.SelectedIndex == 0;
            ListViewSelectedIndex = ListViewTextures.SelectedIndex;
            if (ListViewTextures.SelectedIndex != 0)
            {
                HueAdjustmentStarted = false;
                HueValue = 0;
                SliderHue.SelectValue(0, true);
                if (Text2DPattern != null)
                {
                    Text2DPattern.Dispose();
                    Text2DPattern = null;
                }
                XnaHelper.LoadTexture(out Text2DPattern, BorderPaths[ListViewSelectedIndex]);
                IsUpdatePatternInDraw = true;
            }
            if (changeMode)
            {
                if (ListViewSelectedIndex == 0)
                {
                    ColorPicker.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - ColorPicker.Rectf.Y), Vector2.Zero, Duralation, Delay);

                    // Leaving pattern mode: the color picker slides in while the hue and zoom
                    // sliders slide out at half duration with the hide flag but no dispose, so
                    // they can come back.
                    SliderZoom.SetMatrixAnimation(Linear.EaseNone, Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderZoom.Rectf.Y), Duralation/ 2, Delay, true);

                    SliderHue.SetMatrixAnimation(Linear.EaseNone, Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHue.Rectf.Y), Duralation / 2, Delay, true);
                }
                else
                {
                    SliderZoom.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderZoom.Rectf.Y), Vector2.Zero, Duralation, Delay);

                    SliderHue.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHue.Rectf.Y), Vector2.Zero, Duralation, Delay);
                    
                    ColorPicker.SetMatrixAnimation(Linear.EaseNone, Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - ColorPicker.Rectf.Y), Duralation / 2, Delay, true);
                }
            }

            // The composite always needs redrawing, because the background source switched or
            // changed.
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// The value overlay shows only while a slider is held, and the before/after button is
        /// hidden meanwhile. The flag also re-enables hue tracking after a pattern change.
        /// </summary>
        private void Slider_TouchCaptureStarted(object sender, EventArgs e)
        {
            HueAdjustmentStarted = true;
            IsDrawValues = true;
            BtnBeforeAfter.Visible = false;
            BtnBeforeAfter.Enabled = false;
        }

        private void Slider_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsDrawValues = false;
            BtnBeforeAfter.Visible = true;
            BtnBeforeAfter.Enabled = true;
        }

        /// <summary>
        /// Holding the button skips the mask effect in UpdateLayout, so both edges of the hold
        /// redraw the composite.
        /// </summary>
        private void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        private void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Animates every slider back to its default and returns the list to solid color mode. The
        /// next Update then sees the index change and switches the controls. In a demo it also
        /// marks the demo finished.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;
            }
            float hueValue = 0;
            float zoomValue = 3;
            float thicknessValue = 0.2f;
            float roundnessValue = 0.25f;
            SliderHue.SelectValue(hueValue, true);
            SliderZoom.SelectValue(zoomValue, true);
            SliderThickness.SelectValue(thicknessValue, true);
            SliderRoundness.SelectValue(roundnessValue, true);
            ListViewTextures.SelectValue(0);
        }

        /// <summary>
        /// The handler unsubscribes itself, so a second click during the close animation does not
        /// start another close.
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }

        private void OkButton_Clicked(object sender, EventArgs e)
        {
            // The result is written into the source texture before the close animation starts.
            SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
        }

        /// <summary>
        /// Takes a rectangle in unscaled units. Without animation it rebuilds the pixel rectangles
        /// and the composite target, refits the image and redraws immediately. With animation it
        /// tweens from the current unscaled rectangle to the new one over 0.5 s, and Update calls
        /// back here each frame without animation. ComponentsStartY is not recomputed, so the image
        /// area's bottom edge stays where the controls were laid out.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
        {
            if (!animated)
            {
                Rectf = rectf.Scale(PlatformSpec.Scale);
                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
                ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, ((ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale) - Rectf.Y);

                // The composite target must match the new image area size, so it is recreated; the
                // old one is disposed first.
                RT2dControl.Dispose(); RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);


                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;
                float ffff = SpriteScale;
                // UpdateImageScale resets the zoom to fit and recenters the image.
                UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);

                UpdateLayout();
            }
            else
            {
                var r = GetRectf();
                V4AnimationForResize.Init(new Vector4(r.X, r.Y, r.Width, r.Height), new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height), Linear.EaseNone, 0.5f);
            }
        }

        public void FadeOpenAnimation()
        {
            Visible = true; Enabled = true;
            // Runs Fade from 1 to 0; with no duration assigned, FadeAnimDuralation is 0.
            FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation);
        }
        /// <summary>
        /// Marks the component as disposing, which stops Update's input handling and makes later
        /// SetMatrixAnimation calls return at once, then runs Fade from 0 to 1.
        /// </summary>
        public void FadeCloseAnimation()
        {
            Enabled = true;
            IsDisposing = true;
            FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation);
        }
        private void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            // Only a finished close fade leaves Fade near 1; the open fade ends near 0 and keeps
            // the component alive.
            if (Fade > 0.5f)
            {
                Unload();
            }
        }
        /// <summary>
        /// Converts the pixel Rectf back to unscaled units, the same units ReSize accepts.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Starts a slide/scale transition for this component. sFrom and sTo are scales, tFrom and
        /// tTo are translations, and both share the same duration and delay. When it finishes,
        /// isHide disables and hides the component, and isDispose unloads it. Once disposing,
        /// further calls are ignored.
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
            Enabled = true; Visible = true;

            TransformAnimation = new Vector2Animation();
            ScaleAnimation = new FloatAnimation();

            IsHide = isHide;
            IsDispose = isDispose;
            IsComponentAnimation = true;
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }

        /// <summary>
        /// While the translation runs, each frame gets a new matrix. If the scale animation reports
        /// a nonzero scale, the image scales about the top-center of Rectf and is then translated.
        /// Otherwise the matrix is translation only. When the translation ends, the hide and
        /// dispose requests are carried out.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                var scale = 0f;
                if (ScaleAnimation.IsAnimation)
                {
                    scale = ScaleAnimation.Update(gameTime);
                }
                if (scale != 0)
                {
                    Vector2 vv = TransformAnimation.Update(gameTime);
                    // Moving the top-center to the origin, scaling, then moving it back keeps that
                    // point fixed while the rest grows or shrinks around it.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -(Rectf.Y), 0))
                        * Matrix.CreateScale(new Vector3(scale, scale, 1))
                        * Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0))
                        * Matrix.CreateTranslation(new Vector3(vv.X, vv.Y, 0));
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
        /// Per frame: advance animations and the fade; stop here while disposing; service the
        /// eyedropper; step any resize tween; pull changed values from the controls into fields and
        /// dirty flags; then handle image touches only when the shared touch frame index has
        /// changed.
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
            {
                return;
            }

            // During an eyedropper drag, the color under the first touch is pushed into the picker
            // while the picker's own touch is blocked. When the touch ends, normal picker input
            // resumes and the final color is applied.
            if (IsReadColor)
            {
                if (LoaddedEffects.TCollection.Count > 0)
                {
                    ColorPicker.ColorPickerView.ThumbOutsidePos = LoaddedEffects.TCollection[0].Position;

                    var selectedColor = GetColorFromCanvas();
                    if (selectedColor.HasValue)
                    {
                        ColorPicker.ColorPickerView.IsReadColorFromOutSide = true;
                        ColorPicker.ColorPickerView.IsDontTouch = true;
                        var hsb = ((Color)selectedColor).ToHsb();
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
                    IsReadColor = false;
                    ColorPicker.ColorPickerView.IsReadColorFromOutSide = false;
                    ColorPicker.ColorPickerView.IsDontTouch = true;
                    ColorPicker.ColorPickerView.IsDontTouch = false;

                    SelectedColor = ColorPicker.SelectedColor;
                    IsUpdateEffectInDraw = true;
                    IsUpdateLayoutInDraw = true;
                }
            }

            if (V4AnimationForResize.IsAnimation)
            {
                Vector4 v4 = V4AnimationForResize.Update(gameTime);
                ReSize(new Rectanglef(v4.X, v4.Y, v4.Z, v4.W));
            }


            // Hue and zoom affect only the pattern, so they are tracked only in pattern mode, and
            // both changes retile the pattern before relayout.
            if (ListViewSelectedIndex != 0 && HueAdjustmentStarted)
            {
                if (HueValue != SliderHue.Value)
                {
                    HueValue = SliderHue.Value;
                    IsUpdatePatternInDraw = true;
                    IsUpdateLayoutInDraw = true;
                }
            }

            if (ListViewSelectedIndex != 0)
            {
                if (ZoomValue != SliderZoom.Value)
                {
                    ZoomValue = SliderZoom.Value;
                    IsUpdatePatternInDraw = true;
                    IsUpdateLayoutInDraw = true;
                }
            }

            if (ListViewSelectedIndex != ListViewTextures.SelectedIndex)
            {
                ListViewTextures_SelectedIndexChanged();
            }

            // Thickness and roundness are read only while the slider is held or still animating,
            // which covers the value changes Clean starts with SelectValue.
            if (SliderThickness.IsTouchCaptured || SliderThickness.TAnimation.IsAnimation)
            {
                if (ThicknessValue != SliderThickness.Value)
                {
                    ThicknessValue = SliderThickness.Value;
                    IsUpdateEffectInDraw = true;
                    IsUpdateLayoutInDraw = true;
                }
            }

            if (SliderRoundness.IsTouchCaptured || SliderRoundness.TAnimation.IsAnimation)
            {
                if (RoundnessValue != SliderRoundness.Value)
                {
                    RoundnessValue = SliderRoundness.Value;
                    IsUpdateEffectInDraw = true;
                    IsUpdateLayoutInDraw = true;
                }
            }

            if (SelectedColor != ColorPicker.SelectedColor)
            {
                SelectedColor = ColorPicker.SelectedColor;
                IsUpdateEffectInDraw = true;
                IsUpdateLayoutInDraw = true;
            }

            // LoaddedEffects appears to publish a new TCollectionIndex per touch snapshot; if it
            // has not changed, the rest of the method returns early, so the same snapshot is not
            // handled twice.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }

            TCollection = LoaddedEffects.TCollection;

            if (TCollection.Count == 0)
            {
                IsTouchCaptured = false;
                IsMultiTouchStarted = false;
            }
            else if (TCollection.Count > 1)
            {
                IsMultiTouchStarted = true;
            }

            // A touch is ignored unless it is already captured or begins inside the image area. A
            // touch is also ignored while the before/after button is held or touching is disabled.
            if (TCollection.Count == 0 || IsDontTouch || BtnBeforeAfter.IsTouchCaptured || (!IsTouchCaptured && !ImageBgRectf.Contains(TCollection[0].Position)))
            {
                return;
            }
            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();
            // A touch with no previous location is the first frame of a press, which starts the
            // capture and hides the before/after button until release.
            bool startTouch = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
            bool touchReleased = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;
            // Movement counts only after the capture started on an earlier frame and the previous
            // state was pressed or moved.
            bool isTouchMoved = (!startTouch && !touchReleased && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == TouchLocationState.Moved));
            if (startTouch)
            {
                BtnBeforeAfter.Visible = false;
                BtnBeforeAfter.Enabled = false;
                IsTouchCaptured = true;
            }
            if (touchReleased)
            {
                BtnBeforeAfter.Visible = true;
                BtnBeforeAfter.Enabled = true;
                IsTouchCaptured = false;
            }

            if (isTouchMoved || IsMultiTouchStarted)
            {
                HandleInput();
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Converts the first touch to RT2dControl pixel coordinates by subtracting the composite's
        /// draw position, then reads that single pixel from the GPU. Convert.ToInt32 rounds halves
        /// to even. A point outside the target returns null, and the caller then leaves the picker
        /// unchanged.
        /// </summary>
        public Color? GetColorFromCanvas()
        {
            Vector2 p = new Vector2(LoaddedEffects.TCollection[0].Position.X - Rectf_Location.X, LoaddedEffects.TCollection[0].Position.Y - Rectf_Location.Y);
            int x = Convert.ToInt32(p.X), y = Convert.ToInt32(p.Y);
            if (x >= 0 && x <= RT2dControl.Width - 1 && y >= 0 && y <= RT2dControl.Height - 1)
            {
                Rectangle r = new Rectangle(x, y, 1, 1);
                Color[] retrievedColor = new Color[1];
                RT2dControl.GetData(0, r, retrievedColor, 0, 1);
                return retrievedColor[0];
            }
            return null;
        }

        /// <summary>
        /// Only touches in the Moved state count. Two moving touches with known previous positions
        /// form a pinch, and one forms a drag, with per-finger deltas taken from the previous
        /// locations. A pinch applies only in multi-touch mode and a drag only outside it, and
        /// either result is then clamped by CheckDrawableArea.
        /// </summary>
        private void HandleInput()
        {
            var touchCollection = LoaddedEffects.TCollection;
            TouchLocation tl0, tl1;
            Vector2 p0 = Vector2.Zero, p1 = Vector2.Zero, v0 = Vector2.Zero, v1 = Vector2.Zero;
            bool canTap = false;
            GestureType lastGest = GestureType.None;

            int touchedCount = 0;
            for (int i = 0; i < touchCollection.Count; i++)
            {
                if (touchCollection[i].State == TouchLocationState.Moved)
                {
                    touchedCount++;
                }
            }


            if (touchedCount == 2 && touchCollection[0].TryGetPreviousLocation(out tl0) && touchCollection[1].TryGetPreviousLocation(out tl1))
            {
                p0 = touchCollection[0].Position;
                p1 = touchCollection[1].Position;

                v0 = p0 - tl0.Position;
                v1 = p1 - tl1.Position;
                canTap = true;
                lastGest = GestureType.Pinch;
            }
            else if (touchedCount == 1 && touchCollection[0].TryGetPreviousLocation(out tl0))
            {
                p0 = touchCollection[0].Position;
                v0 = p0 - tl0.Position;
                canTap = true;
                lastGest = GestureType.HorizontalDrag;
            }

            if (canTap)
            {
                if (IsMultiTouchStarted && lastGest == GestureType.Pinch)
                {
                    float spriteScale = SpriteScale;
                    // PinchZoom works in coordinates local to Rectf, the same space SpritePos
                    // uses.
                    Vector2 pCorrection = new Vector2(-Rectf.X, -Rectf.Y);
                    ScaleFactor = PinchZoom.GetScaleFactor(p0 + pCorrection, p1 + pCorrection, v0, v1);
                    // Clamps the zoom to between MinScale and MinScale*MaxScale. At a limit the
                    // scale is pinned and the factor set to 1, so the translation below moves the
                    // image without scaling it.
                    if (SpriteScale * ScaleFactor < MinScale)
                    {
                        SpriteScale = MinScale;
                        ScaleFactor = 1;
                    }
                    else if (SpriteScale * ScaleFactor > MinScale * MaxScale)
                    {
                        SpriteScale = MinScale * MaxScale;
                        ScaleFactor = 1;
                    }

                    Vector2 delta = PinchZoom.GetTranslationDelta(p0 + pCorrection, p1 + pCorrection, v0, v1, SpritePos, ScaleFactor);
                    SpriteScale *= ScaleFactor;
                    SpritePos += delta;
                }
                else if (!IsMultiTouchStarted && lastGest == GestureType.HorizontalDrag)
                {
                    SpritePos += v0;
                }

                CheckDrawableArea();
            }
        }

        /// <summary>
        /// Per axis: if the scaled image fits inside the area (scale at or below the full-area
        /// scale for that axis), it is kept fully inside. If it is larger, its edges may not pull
        /// inside the area. Example: area width 800, scale 1.6 on a 1000-wide image gives right = X
        /// + 1600; with X = -900, right is 700 &lt; 800, so X moves by +100 to -800.
        /// </summary>
        private void CheckDrawableArea()
        {
            float right = SpritePos.X + Text2DSource.Width * SpriteScale;
            if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (right > ImageBgRectf.Width && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X += ImageBgRectf.Width - right;
            }
            else if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (right < ImageBgRectf.Width && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X += ImageBgRectf.Width - right;
            }

            float bottom = SpritePos.Y + Text2DSource.Height * SpriteScale;
            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (bottom > ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y += ImageBgRectf.Height - bottom;
            }
            else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (bottom < ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y += ImageBgRectf.Height - bottom;
            }

            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Maps the current touch to source image pixels: (touch - Rectf origin - SpritePos) /
        /// SpriteScale. Example: touch X 300, Rectf.X 100, SpritePos.X 0, scale 0.5 gives X 400.
        /// </summary>
        private Vector2 GetSpriteTouchPos()
        {
            var zoom = SpriteScale;
            float zoomLevel = 1;
            Vector2 zoomOrigin = new Vector2(1f, 1f) * (1f / zoom) * zoomLevel;
            return new Vector2((TouchLoc.Position.X - Rectf.X - SpritePos.X) * zoomOrigin.X, (TouchLoc.Position.Y - Rectf.Y - SpritePos.Y) * zoomOrigin.Y);
        }

        /// <summary>
        /// MinScale is the larger scale that still fits the whole image. Example: a 1000x500 image
        /// in an 800x600 area gives width scale 0.8, height scale 1.2, MinScale 0.8, a fitted size
        /// of 800x400 and a centered SpritePos of (0, 100). The position is recentered even when
        /// update is false and the scale is kept.
        /// </summary>
        private void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
        {
            float imageWidth = imageSize.Width;
            float imageHeight = imageSize.Height;

            float touchRectfWidth = (float)rectf.Width;
            float touchRectfHeight = (float)rectf.Height;
            MinScale = 0;
            MinScale = Math.Min((float)touchRectfWidth / imageWidth, (float)touchRectfHeight / imageHeight);

            FullScreenScaleWidth = (float)touchRectfWidth / imageWidth;
            FullScreenScaleHeight = (float)touchRectfHeight / imageHeight;
            FullScreenScaledWidth = this.MinScale * imageWidth;
            FullScreenScaledHeight = this.MinScale * imageHeight;
            if (update)
            {
                this.SpriteScale = this.MinScale;
            }
            this.SpritePos = new Vector2((touchRectfWidth - FullScreenScaledWidth) / 2, (touchRectfHeight - FullScreenScaledHeight) / 2);
        }

        /// <summary>
        /// Skips drawing when the component is disabled, not just hidden. The pattern and mask are
        /// rebuilt before the layout, because UpdateLayout composites both; the finished composite
        /// is then blitted, optionally through the fade effect.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
            {
                return;
            }

            if (IsUpdatePatternInDraw)
            {
                IsUpdatePatternInDraw = false;
                UpdatePattern();
            }

            if (IsUpdateEffectInDraw)
            {
                IsUpdateEffectInDraw = false;
                UpdateEffect();
            }

            if (IsUpdateLayoutInDraw)
            {
                IsUpdateLayoutInDraw = false;
                UpdateLayout();
            }

            // The component transform applies only to the composite blit, not to the value overlay
            // drawn below.
            if (IsComponentAnimation)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, null);
            }


            // Immediate sort mode applies the pass to the draw that follows.
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
            }

            SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White);

            SBatch.End();

            if (IsShowValues)
            {
                if (IsDrawValues)
                {
                    string values = "";

                    // The value overlay is scaled so its text block is two on-screen lines tall.
                    var lineCount = 2f;
                    if (ListViewSelectedIndex != 0)
                    {
                        // The readouts are rescaled for display: hue 0-1 shows as 0-360, thickness
                        // 0-1 as 0-25, zoom 2-20 as 8.0-80.0, and roundness 0-1 as 0-100. Example:
                        // defaults give thickness 5, zoom 12.0 and roundness 25.
                        values = StringLczHue.Replace("\n", " ") + "  " +
                            (HueValue * 360).ToString("0") + "   " + SharedClasses.Strings.GetString("Thickness") + " %" +
                            (ThicknessValue * 25).ToString("0") + "\n" +
                            StringLczZoom + " %" +
                            (ZoomValue / 25 * 100).ToString("0.0") + "   " + SharedClasses.Strings.GetString("Roundness") + " %" + (RoundnessValue * 100).ToString("0");
                    }
                    else
                    {
                        values = StringLczThickness + " %" +
                            (ThicknessValue * 25).ToString("0") + "\n" +
                            StringLczRoundness + " %" +
                            (RoundnessValue * 100).ToString("0");
                    }

                    // The string is measured and scaled again only when the text changes.
                    if (values != DrawValues)
                    {
                        DrawValues = values;
                        FullTextSize = Font.MeasureString(DrawValues);
                        TextScale = (PlatformSpec.OnScreenTextHeight * lineCount) / FullTextSize.Y;
                        TextSize = FullTextSize * TextScale;
                        TextSizeOrigin = FullTextSize / 2;
                    }

                    // The background bar spans the screen width from the items area's left edge,
                    // 10 scaled pixels taller than the text.
                    DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), new Vector2(PlatformSpec.RealResolution.Width, TextSize.Y));
                    DrawText(DrawValues, new Vector2(Center.X, ItemsRectf.Y + (5 * PlatformSpec.Scale)), PlatformSpec.OnScreenTextHeight * 2, TextScale, TextSizeOrigin);
                }
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Stretches the white pixel to the given size, plus 10 scaled pixels of height, tinted
        /// with the on-screen text background color.
        /// </summary>
        private void DrawRect(Vector2 pos, Vector2 size)
        {
            float width = size.X, height = size.Y;
            Vector2 rect = new Vector2(width, height + 10 * PlatformSpec.Scale);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2DPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0, Vector2.Zero, rect, SpriteEffects.None, 0);
            SBatch.End();
        }

        private void DrawText(string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
        {
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            // The origin's X is half the unscaled text width and its Y is 0, so the text is
            // centered on pos horizontally and hangs down from it.
            SBatch.DrawString(Font, value, pos, PlatformSpec.OnScreenTextColor, 0, new Vector2(textOrigin.X, 0), textScale, SpriteEffects.None, 1);
            SBatch.End();
        }

        /// <summary>
        /// Redraws the mask into Rt2dMask. The border width is a quarter of the thickness times the
        /// mask's shorter side. Example: a 500x333 mask at thickness 0.2 gives 333 x 0.05, about
        /// 16.7 pixels.
        /// </summary>
        private void UpdateEffect()
        {
            int w = Rt2dMask.Width, h = Rt2dMask.Height;
            GraphicsDevice.SetRenderTarget(Rt2dMask);

            //construct mask
            GraphicsDevice.Clear(Color.Black);
            XnaHelper.DrawRoundedRect(new Sizef(w, h), (float)Math.Min(w, h) * (ThicknessValue * 0.25f), RoundnessValue);

            //reset render target
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Tiles the hue-shifted pattern across a source-sized target. ZoomValue sets the tile
        /// count along the shorter side, and the longer side gets proportionally more so tiles stay
        /// square. Example: 1200x800 at zoom 3 gives 4.5 by 3 tiles of about 266.7 pixels. The
        /// loops run i over 0 to 4, so a fifth column is partly clipped at the edge.
        /// </summary>
        private void UpdatePattern()
        {

            if (Rt2dPattern == null)
            {
                Rt2dPattern = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height, RenderTargetUsage.DiscardContents);
            }
            GraphicsDevice.SetRenderTarget(Rt2dPattern);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            float zoomWidth = ZoomValue, zoomHeight = ZoomValue;
            Sizef psize = new Sizef(Rt2dPattern.Width, Rt2dPattern.Height);
            if (psize.Width > psize.Height)
            {
                zoomWidth = zoomHeight * (psize.Width / psize.Height);
            }
            else
            {
                zoomHeight = zoomWidth / (psize.Width / psize.Height);
            }

            Sizef texturePatternTileSize = new Sizef(psize.Width / zoomWidth, psize.Height / zoomHeight);
            Vector2 textureScale = new Vector2(texturePatternTileSize.Width / Text2DPattern.Width, texturePatternTileSize.Height / Text2DPattern.Height);

            // The hue slider value (0-1) goes to the effect in degrees.
            LoaddedEffects.Hue.Parameters["hue"].SetValue(HueValue * 360);
            LoaddedEffects.Hue.CurrentTechnique.Passes[0].Apply();
            for (float i = 0; i < zoomWidth; i++)
            {
                for (float j = 0; j < zoomHeight; j++)
                {
                    SBatch.Draw(Text2DPattern, new Vector2(i * texturePatternTileSize.Width, j * texturePatternTileSize.Height), null, Color.White, 0, Vector2.Zero, textureScale, SpriteEffects.None, 0);
                }
            }

            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Redraws the on-screen composite: first the background (a solid color rectangle or the
        /// pattern) at the image's screen position and size, then the source through the mask
        /// effect. While before/after is held, the effect is skipped and the unmasked source shows.
        /// </summary>
        private void UpdateLayout()
        {
            Sizef imageSize = new Sizef(Text2DSource.Width, Text2DSource.Height);
            Sizef maskSize = new Sizef(Rt2dMask.Width, Rt2dMask.Height);
            float SpriteScale1 = SpriteScale;
            // The solid rectangle is sized from the mask dimensions. Dividing SpriteScale by the
            // mask-to-image ratio makes it cover exactly the scaled image. Example: image 1200,
            // mask 500, scale 0.5 gives m about 0.4167, s 1.2 and a width of 600.
            float m = maskSize.Width / imageSize.Width;
            float s = SpriteScale / m;

            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            if (ListViewSelectedIndex == 0)
            {
                SBatch.Draw(Text2DPoint, SpritePos, null, SelectedColor, 0, Vector2.Zero, new Vector2(maskSize.Width * s, maskSize.Height * s), SpriteEffects.None, 0);
            }
            else
            {
                SBatch.Draw(Rt2dPattern, SpritePos, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);
            }

            SBatch.End();

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            EffMask.Parameters["inputTexture"].SetValue(Rt2dMask);
            if (!BtnBeforeAfter.IsTouchCaptured)
            {
                EffMask.CurrentTechnique.Passes[0].Apply();
            }
            SBatch.Draw(Text2DSource, SpritePos, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);

            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
        }
        /// <summary>
        /// Rebuilds the result at full source resolution: a clear to the selected color, the
        /// pattern over it in pattern mode, then the masked source. The source is still sampled
        /// during the composite, so the result goes to a temporary target and is copied back
        /// afterward. The cast requires Text2DSource to be a RenderTarget2D; any other texture
        /// throws InvalidCastException.
        /// </summary>
        public void SaveResult()
        {
            Sizef imageSize = new Sizef(Text2DSource.Width, Text2DSource.Height);
            RenderTarget2D Rt2dResult = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)imageSize.Width, (int)imageSize.Height, RenderTargetUsage.DiscardContents);

            GraphicsDevice.SetRenderTarget(Rt2dResult);
            GraphicsDevice.Clear(SelectedColor);

            if (ListViewSelectedIndex != 0)
            {

                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                SBatch.Draw(Rt2dPattern, new Rectangle(0, 0, (int)imageSize.Width, (int)imageSize.Height), Color.White);
                SBatch.End();
            }

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            EffMask.Parameters["inputTexture"].SetValue(Rt2dMask);
            EffMask.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(Text2DSource, new Rectangle(0, 0, (int)imageSize.Width, (int)imageSize.Height), Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Rt2dResult, Vector2.Zero, Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);

            Rt2dResult.Dispose(); Rt2dResult = null;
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
        /// Removes the component from the game and disposes its animations and textures. The source
        /// is disposed only when IsDisposeSourceAfterUnload is set, since it belongs to the caller.
        /// The child controls are not removed here; ComponentCloseAnimation handles them.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);
            FAnimationForFade.Unload();
            V4AnimationForResize.Unload();
            if (TransformAnimation != null)
            {
                TransformAnimation.Unload();
            }
            if (ScaleAnimation != null)
            {
                ScaleAnimation.Unload();
            }

            if (IsDisposeSourceAfterUnload)
            {
                Text2DSource.Dispose();
                Text2DSource = null;
            }
            RT2dControl.Dispose(); RT2dControl = null;
            Rt2dMask.Dispose(); Rt2dMask = null;
            if (Text2DPattern != null)
            {
                Text2DPattern.Dispose();
                Text2DPattern = null;
            }
            if (Rt2dPattern != null)
            {
                Rt2dPattern.Dispose();
                Rt2dPattern = null;
            }
            Text2DPoint.Dispose(); Text2DPoint = null;
            Text2DFade.Dispose(); Text2DFade = null;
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
