/*
 * Runs a mask-painting editor over a source texture, built from child UI components added to
 * Game.Components. LoadContent renders two processed copies of the source: one through the
 * Pixellate effect and one through the Spray effect with a noise texture. Both are rendered at a
 * reduced size, scaled back up to full size and handed with the source to a UIImageMaskView. It
 * also lays out Cancel/Ok buttons, a five-item mode switch and three sliders shown only in
 * settings mode. Update pushes slider changes into the mask view and watches shared touches. Ok or
 * Cancel starts a close animation whose end calls Unload. Padding, IsDemo and
 * IsDisposeSourceAfterUnload are read in LoadContent, so set them before it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using XNAAnimation;
using System.Runtime.CompilerServices;
using SharedClasses;
using XnaUI;

namespace XnaUI
{
    /// <summary>
    /// Owns no drawing of its own; everything visible is a child component, and this class wires
    /// their events, layout and animations together.
    /// </summary>
    public class PixellateComp : DrawableGameComponent
    {
        /// <summary>
        /// Taken from Game.Services in LoadContent and shared with the rest of the game, so it is
        /// never disposed here.
        /// </summary>
        private SpriteBatch SBatch;

        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }
        /// <summary>
        /// Five items; index 4 is the settings mode that reveals the sliders, and indexes 0 to 3
        /// map to paint modes in SwitchFuncButtons_ItemSelected.
        /// </summary>
        private UISwitchView SwitchFuncButtons;
        private UISliderView SliderHardness;
        private UISliderView SliderBrushSize;
        private UISliderView SliderBrushAlpha;
        /// <summary>
        /// Receives the source plus the pixellated and sprayed full-size textures built in
        /// LoadContent.
        /// </summary>
        private UIImageMaskView ImageMaskView;
        /// <summary>
        /// Becomes true as soon as a disposing animation starts; from then on Update skips slider
        /// and touch handling and further SetMatrixAnimation calls return at once.
        /// </summary>
        public bool IsDisposing { get; private set; }
        /// <summary>
        /// 1x1 texture filled with the int -1 (all bits set); it is disposed in Unload.
        /// </summary>
        private Texture2D Text2dPoint;
        /// <summary>
        /// The caller's texture; this class never disposes it.
        /// </summary>
        private Texture2D Text2DSource;

        /// <summary>
        /// Duration for the open animations; close animations use a fixed 0.4 instead.
        /// </summary>
        private float Duralation = 1f;
        /// <summary>
        /// Never assigned in this class, so it keeps its default of 0 and every animation starts
        /// without delay.
        /// </summary>
        private float Delay;
        /// <summary>
        /// The last drawing mode (0 to 3); settings mode (4) does not overwrite it, so leaving
        /// settings by touch can return to it.
        /// </summary>
        private int LastSelectedIndex;
        /// <summary>
        /// Brush hardness in the 0..1 range of SliderHardness; starts at 0.
        /// </summary>
        private float HardnessValue;
        /// <summary>
        /// Starts as a 0..1 fraction; LoadContent remaps it into the brush size slider range
        /// [minBrushSize, 1].
        /// </summary>
        private float BrushSizeValue = 0.85f;
        /// <summary>
        /// Opacity in the 1..100 range of SliderBrushAlpha, kept as an int, so slider values are
        /// truncated.
        /// </summary>
        private int BrushAlphaValue = 100;
        /// <summary>
        /// Set only by Clean, and only when IsDemo is true.
        /// </summary>
        public bool IsDemoFinished;
        /// <summary>
        /// Backing field for IsDontTouch; when true, Update never leaves settings mode on a touch.
        /// </summary>
        private bool _IsDontTouch;
        /// <summary>
        /// In demo mode the brush size is not shown after loading, and the Ok button is neither
        /// animated in nor animated out; it is unloaded directly on close.
        /// </summary>
        public bool IsDemo;

        /// <summary>
        /// Passed in unscaled; after LoadContent or ReSize it holds the rectangle multiplied by
        /// PlatformSpec.Scale.
        /// </summary>
        public SharedClasses.Rectanglef Rectf { get; private set; }
        /// <summary>
        /// Rectf shrunk by Padding; like Rectf it switches to scaled coordinates at the end of
        /// layout.
        /// </summary>
        public SharedClasses.Rectanglef ItemsRectf { get; private set; }
        public SharedClasses.Margin Padding;
        /// <summary>
        /// Passed to both buttons and also used to shift the cancel button left by half a panel
        /// height times this value.
        /// </summary>
        public float CornerRadius = SharedClasses.PlatformSpec.ItemsCornerRadius;
        /// <summary>
        /// Forwarded unchanged to ImageMaskView when it is created in LoadContent.
        /// </summary>
        public bool IsDisposeSourceAfterUnload;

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
        /// Midpoint of the scaled ItemsRectf, recomputed whenever layout runs.
        /// </summary>
        Vector2 Center;
        private TouchCollection TCollection;
        /// <summary>
        /// The counter last seen on LoadedEffects; starting at -1 makes the first Update with a
        /// shared snapshot process touches.
        /// </summary>
        private int TCollectionIndex = -1;

        /// <summary>
        /// Created by SetMatrixAnimation and null until then, which is why Unload checks both
        /// animations before releasing them.
        /// </summary>
        private Vector2Animation TransformAnimation;
        private FloatAnimation ScaleAnimation;
        /// <summary>
        /// IsHide and IsDispose record what ComponentAnimation does once the transform animation
        /// ends.
        /// </summary>
        private bool IsHide;
        private bool IsDispose;
        /// <summary>
        /// Scale about the top-center of Rectf, followed by a translation; rebuilt each frame while
        /// the component animation runs.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;


        /// <summary>
        /// Only stores the rectangle and the source texture; the ref parameter is read but never
        /// reassigned, and all graphics work waits for LoadContent.
        /// </summary>
        public PixellateComp(Game game, SharedClasses.Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
        }

        /// <summary>
        /// Undoes the scaling applied in LoadContent. For example, a Rectf of (200,100,400,300)
        /// with Scale 2 returns (100,50,200,150). Before LoadContent it divides an unscaled
        /// rectangle.
        /// </summary>
        public SharedClasses.Rectanglef GetRectf()
        {
            return new SharedClasses.Rectanglef(Rectf.X / SharedClasses.PlatformSpec.Scale, Rectf.Y / SharedClasses.PlatformSpec.Scale, Rectf.Width / SharedClasses.PlatformSpec.Scale, Rectf.Height / SharedClasses.PlatformSpec.Scale);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Relies on a SpriteBatch registered as a game service before this component loads.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData(new int[] { -1 });

            // Inner layout area. For example, Rectf (0,0,480,800) with 10 left and right padding
            // and 20 top and bottom padding gives (10,20,460,760).
            ItemsRectf = new SharedClasses.Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            float panelH = SharedClasses.PlatformSpec.PanelHeight;
            // Top of the bottom row of buttons: the bottom of ItemsRectf minus one panel height
            // and one margin. For example, Y 20, height 760, panel 60 and margin 10 give 710.
            float itemsY = ItemsRectf.Y + ItemsRectf.Height - (SharedClasses.PlatformSpec.PanelHeight + SharedClasses.PlatformSpec.ItemsMargin);

            int w1 = Text2DSource.Width;
            int h1 = Text2DSource.Height;
            SharedClasses.Sizef scaleSize = SharedClasses.Sizef.Empty;
            float asptio = 1f;
            // Fits the longer side to 480 while keeping the aspect ratio, so the two effect passes
            // run on a smaller texture.
            float cropWH = 480f;
            if (h1 > w1)
            {
                // A 1000x2000 source gives a ratio of 2 and a 240x480 size. A square source goes
                // to the else branch and becomes 480x480.
                asptio = (float)h1 / w1;
                scaleSize = new SharedClasses.Sizef(cropWH / asptio, cropWH);
            }
            else
            {
                asptio = (float)w1 / h1;
                scaleSize = new SharedClasses.Sizef(cropWH, cropWH / asptio);
            }
            // Destination for the two effect passes at the reduced size.
            Microsoft.Xna.Framework.Rectangle dstRect = new Microsoft.Xna.Framework.Rectangle(0, 0, (int)scaleSize.Width, (int)scaleSize.Height);
            // Two working targets at the reduced size and two at source size. With DiscardContents
            // each target is cleared to white before drawing.
            RenderTarget2D scaleTexture = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)scaleSize.Width, (int)scaleSize.Height, RenderTargetUsage.DiscardContents);
            RenderTarget2D blockRenderTexture = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)scaleSize.Width, (int)scaleSize.Height, RenderTargetUsage.DiscardContents);
            RenderTarget2D saveTexture = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height, RenderTargetUsage.DiscardContents);
            RenderTarget2D sourceTexture = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height, RenderTargetUsage.DiscardContents);

            GraphicsDevice.SetRenderTarget(scaleTexture);
            GraphicsDevice.Clear(Color.White);
            // Immediate mode sends each Draw at once, so the effect pass applied just before Draw
            // is the one that shades the sprite.
            SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState);
            // Pixellate settings: 150 blocks, with a block size that is the reciprocal of the
            // block count, across a 0..1 range.
            LoaddedEffects.Pixellate.Parameters["BlockCount"].SetValue(150f);
            LoaddedEffects.Pixellate.Parameters["Min"].SetValue(0f);
            LoaddedEffects.Pixellate.Parameters["Max"].SetValue(1f);
            LoaddedEffects.Pixellate.Parameters["BlockSize"].SetValue(1f / 150f);
            LoaddedEffects.Pixellate.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(Text2DSource, dstRect, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            Texture2D noiseTexture = null;
            // The noise texture only feeds the Spray effect and is disposed right after that pass.
            SharedClasses.XnaHelper.LoadTexture(out noiseTexture, "Content/Textures/Other/Noise.png", false, false, false, false, true, false);

            // The Spray pass also draws the original source, not the pixellated result, into its
            // own reduced target.
            GraphicsDevice.SetRenderTarget(blockRenderTexture);
            GraphicsDevice.Clear(Color.White);
            SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState);
            LoaddedEffects.Spray.Parameters["NoiseTexture"].SetValue(noiseTexture);
            LoaddedEffects.Spray.Parameters["PixelX"].SetValue(1.5f);
            LoaddedEffects.Spray.Parameters["PixelY"].SetValue(1.5f);
            LoaddedEffects.Spray.Parameters["Freq"].SetValue(1f);
            // The effect is given the pixel size of the target it draws into.
            LoaddedEffects.Spray.Parameters["width"].SetValue((float)blockRenderTexture.Width);
            LoaddedEffects.Spray.Parameters["height"].SetValue((float)blockRenderTexture.Height);
            LoaddedEffects.Spray.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(Text2DSource, dstRect, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            noiseTexture.Dispose();
            noiseTexture = null;

            // Switching the destination to source size makes the next two draws scale the reduced
            // results back up to the original dimensions.
            dstRect = new Microsoft.Xna.Framework.Rectangle(0, 0, Text2DSource.Width, Text2DSource.Height);

            // saveTexture ends up holding the upscaled pixellated image.
            GraphicsDevice.SetRenderTarget(saveTexture);
            GraphicsDevice.Clear(Color.White);
            SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState);
            SBatch.Draw(scaleTexture, dstRect, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            // sourceTexture ends up holding the upscaled sprayed image.
            GraphicsDevice.SetRenderTarget(sourceTexture);
            GraphicsDevice.Clear(Color.White);
            SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState);
            SBatch.Draw(blockRenderTexture, dstRect, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            // Only the reduced working targets are freed here; the two full-size targets are
            // passed on to the mask view.
            scaleTexture.Dispose();
            scaleTexture = null;
            blockRenderTexture.Dispose();
            blockRenderTexture = null;

            // The mask view fills ItemsRectf from its top down to one margin above the bottom row.
            // For example, itemsY 710, Y 20 and margin 10 give a height of 680.
            SharedClasses.Rectanglef imaskRectf = new SharedClasses.Rectanglef(ItemsRectf.X, ItemsRectf.Y, ItemsRectf.Width, itemsY - ItemsRectf.Y - SharedClasses.PlatformSpec.ItemsMargin);

            float maxBrushSizeRatio = 6f;
            // The argument order matters: the source, then the pixellated texture, then the
            // sprayed texture.
            ImageMaskView = new UIImageMaskView(Game, imaskRectf, ref Text2DSource, ref saveTexture, ref sourceTexture, Color.Black, HardnessValue, BrushSizeValue)
            {
                IsShowBrushSizeAfterLoaded = !IsDemo,
                IsDisposeSourceAfterUnload = IsDisposeSourceAfterUnload,
                IsPaintViewVisible = false,
                IsStaticTexture = false,
                IsShowBrushSizeValue = true,
                IsInitWithFadeAnimation = true,
                BgColor = Color.Blue,
                ControlBgColor = Color.Transparent,
                BrushColor = Color.White,
                MinScale = 1f,
                MaxScale = SharedClasses.PlatformSpec.MaxScale,
                FadeAnimDuralation = 0.5f,
                IsShowBrushCursor = true,
                IsShowBrushSize = false,
                IsShowPreview = false,
                IsShowPreviewOnTouch = false,
                PaintViewMaxSize = SharedClasses.PlatformSpec.PaintViewMaxSize,
                MaxBrushSizeRatio = maxBrushSizeRatio,
                BrushAlpha = BrushAlphaValue
            };
            Game.Components.Add(ImageMaskView);
            // PaintView is read right after this line, so Initialize must run before the brush
            // size computation.
            ImageMaskView.Initialize();

            // Brush size at the maximum ratio; it serves as the divisor that turns the smallest
            // allowed brush into a fraction.
            float minInnerBrushHardness = ImageMaskView.PaintView.GetBrushSize(maxBrushSizeRatio);
            float minSizeInnerBrush = 50f;
            // For example, if GetBrushSize(6) is 100 and GetBrushSize(50) is 20, minBrushSize is
            // 0.2 and BrushSizeValue becomes 0.2 + 0.8 * 0.85 = 0.88.
            float minBrushSize = ImageMaskView.PaintView.GetBrushSize(minSizeInnerBrush) / minInnerBrushHardness;
            BrushSizeValue = minBrushSize + (1f - minBrushSize) * BrushSizeValue;

            // Left edge of the bottom row, pushed left by panelH / 2 * CornerRadius. For example,
            // a panel of 60 and radius 0.5 shift it by 15.
            SharedClasses.Rectanglef cancelRectf = new SharedClasses.Rectanglef(ItemsRectf.X + -panelH / 2f * CornerRadius, itemsY, panelH, panelH);
            CancelButton = new UIButtonView(Game, cancelRectf, SwitchModes.IconOnly, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.IconOnly, "")
            {
                IsBackButton = true,
                CornerRadius = CornerRadius,
                BorderThickness = 1f * SharedClasses.PlatformSpec.Scale,
                TextScaleHeightRatio = 0.15f,
                IconCenterIsCornerRadius = true,
                BgColor = Color.Transparent,
                TextColor = SharedClasses.PlatformSpec.UITextColor,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor
            };
            CancelButton.Initialize();
            // The buttons start disabled and hidden; the open animation brings them in.
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            Game.Components.Add(CancelButton);
            // The handler removes itself on click, so the close sequence runs only once.
            CancelButton.Clicked += CancelButton_Clicked;

            // Right-aligned square in the same bottom row.
            SharedClasses.Rectanglef okRectf = new SharedClasses.Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelH, itemsY, panelH, panelH);
            OkButton = new UIButtonView(Game, okRectf, SwitchModes.IconOnly, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.IconOnly, "")
            {
                CornerRadius = CornerRadius,
                BorderThickness = 1f * SharedClasses.PlatformSpec.Scale,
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
            Game.Components.Add(OkButton);
            OkButton.Clicked += OkButton_Clicked;

            // This order must match the cases in SwitchFuncButtons_ItemSelected: Move, Mozaic for
            // Paint, Spray for PaintMore, Eraser, then Settings.
            List<string> strings = new List<string> { SharedClasses.Strings.GetString("Move"), SharedClasses.Strings.GetString("Mozaic"), SharedClasses.Strings.GetString("Spray"), SharedClasses.Strings.GetString("Eraser"), SharedClasses.Strings.GetString("Settings") };
            List<string> iconpaths = new List<string> { "Content/ComponentIcons/MultiTouch.png", "Content/ComponentIcons/Mozaic.png", "Content/ComponentIcons/Spray.png", "Content/ComponentIcons/Eraser.png", "Content/ComponentIcons/CompSettings.png" };
            // One panel-height square per item, centered horizontally on the bottom row.
            float switchW = strings.Count * panelH;
            SharedClasses.Rectanglef switchRect = new SharedClasses.Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - switchW / 2, itemsY, switchW, panelH);
            // The editor opens in Mozaic (Paint) mode.
            int switchSelectedIndex = 1;


            SwitchFuncButtons = new UISwitchView(Game, switchRect, strings, iconpaths, switchSelectedIndex)
            {
                BorderThickness = 1f * SharedClasses.PlatformSpec.Scale,
                CornerRadius = .7f,
                ThumbScale = .97f,
                TextScaleHeightRatio = 0.18f,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.TextAndIcon,
                TextColor = SharedClasses.PlatformSpec.UITextColor,
                BgColor = Color.Transparent,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor
            };
            SwitchFuncButtons.Initialize();
            Game.Components.Add(SwitchFuncButtons);
            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;

            // The sliders match the switch width and stack upward from the bottom row.
            float sliderW = switchW;
            float sliderH = SharedClasses.PlatformSpec.SliderHeight;
            float sliderMargin = SharedClasses.PlatformSpec.ItemsMargin;

            // For example, with slider height 40 and margin 10, the alpha slider sits at
            // itemsY-50, hardness at itemsY-100 and brush size at itemsY-150.
            SharedClasses.Rectanglef sliderBrushAlphaRect = new SharedClasses.Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderW / 2, itemsY - sliderH - sliderMargin, sliderW, sliderH);
            SliderBrushAlpha = new UISliderView(Game, sliderBrushAlphaRect, 1f, 100f, (float)BrushAlphaValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = SharedClasses.Strings.GetString("Opacity"),
                CornerRadius = 1f,
                ThumbScaleB = .95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1f * SharedClasses.PlatformSpec.Scale,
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
            Game.Components.Add(SliderBrushAlpha);
            // All three sliders share these handlers, which show the brush size preview only while
            // a slider is being dragged.
            SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;

            // Each step adds one margin plus one slider height, so every next slider sits above
            // the previous one.
            sliderMargin += SharedClasses.PlatformSpec.ItemsMargin + sliderH;
            SharedClasses.Rectanglef sliderHardnessRect = new SharedClasses.Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderW / 2, itemsY - sliderH - sliderMargin, sliderW, sliderH);
            SliderHardness = new UISliderView(Game, sliderHardnessRect, 0f, 1f, HardnessValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = SharedClasses.Strings.GetString("Hardness"),
                CornerRadius = 1f,
                ThumbScaleB = .95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1f * SharedClasses.PlatformSpec.Scale,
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
            Game.Components.Add(SliderHardness);
            SliderHardness.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderHardness.TouchCaptureFinished += Slider_TouchCaptureFinished;

            sliderMargin += SharedClasses.PlatformSpec.ItemsMargin + sliderH;
            SharedClasses.Rectanglef sliderBrushSizeRect = new SharedClasses.Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderW / 2, itemsY - sliderH - sliderMargin, sliderW, sliderH);
            // The lower bound is the remapped minimum from above, so the slider cannot go below
            // the smallest brush.
            SliderBrushSize = new UISliderView(Game, sliderBrushSizeRect, minBrushSize, 1f, BrushSizeValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = SharedClasses.Strings.GetString("Brush Size"),
                CornerRadius = 1f,
                ThumbScaleB = .95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1f * SharedClasses.PlatformSpec.Scale,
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
            Game.Components.Add(SliderBrushSize);
            SliderBrushSize.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushSize.TouchCaptureFinished += Slider_TouchCaptureFinished;

            // Sends the initial hardness and the remapped size, because the mask view was built
            // with the unmapped fraction.
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);

            sliderMargin += SharedClasses.PlatformSpec.ItemsMargin + panelH;

            // The children were laid out in unscaled units; from here on Rectf and ItemsRectf hold
            // scaled coordinates.
            Rectf = Rectf.Scale(SharedClasses.PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(SharedClasses.PlatformSpec.Scale);

            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);

            ComponentOpenAnimation();

            // The sliders start disabled; only selecting index 4 animates them in.
            SliderBrushSize.Enabled = false;
            SliderHardness.Enabled = false;
            SliderBrushAlpha.Enabled = false;

            // Calls the handler directly to apply the initial Paint mode and set
            // LastSelectedIndex. A LastIndex of -1 keeps the settings close animation from
            // running.
            SwitchFuncButtons_ItemSelected(null, new SharedClasses.ItemSelectedEventArgs() { Index = switchSelectedIndex, LastIndex = -1 });

            base.LoadContent();
        }

        /// <summary>
        /// Expects an unscaled rectangle. Unlike LoadContent, it puts the button row at the top of
        /// the new items area, stacks the sliders above that row and leaves the mask view
        /// untouched.
        /// </summary>
        public void ReSize(SharedClasses.Rectanglef rectf)
        {
            ItemsRectf = new SharedClasses.Rectanglef(Padding.Left + rectf.X, Padding.Top + rectf.Y, rectf.Width - (Padding.Left + Padding.Right), rectf.Height - (Padding.Top + Padding.Bottom));

            float panelH = SharedClasses.PlatformSpec.PanelHeight;
            SharedClasses.Rectanglef cancelRectf = new SharedClasses.Rectanglef(ItemsRectf.X + -panelH / 2f * CornerRadius, ItemsRectf.Y, panelH, panelH);
            CancelButton.ReSize(cancelRectf);

            SharedClasses.Rectanglef okRectf = new SharedClasses.Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelH, ItemsRectf.Y, panelH, panelH);
            OkButton.ReSize(okRectf);

            // Recomputes the switch width from its own item count, which matches the five items
            // set up in LoadContent.
            float switchW = SwitchFuncButtons.LstTextItems.Count * panelH;
            SharedClasses.Rectanglef switchRect = new SharedClasses.Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - switchW / 2, ItemsRectf.Y, switchW, panelH);
            SwitchFuncButtons.ReSize(switchRect);

            float sliderW = switchW;
            float sliderH = SharedClasses.PlatformSpec.SliderHeight;
            float sliderMargin = SharedClasses.PlatformSpec.ItemsMargin;

            SharedClasses.Rectanglef sliderBrushAlphaRect = new SharedClasses.Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderW / 2, ItemsRectf.Y - sliderH - sliderMargin, sliderW, sliderH);
            SliderBrushAlpha.ReSize(sliderBrushAlphaRect, false);

            sliderMargin += SharedClasses.PlatformSpec.ItemsMargin + sliderH;
            SharedClasses.Rectanglef sliderHardnessRect = new SharedClasses.Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderW / 2, ItemsRectf.Y - sliderH - sliderMargin, sliderW, sliderH);
            SliderHardness.ReSize(sliderHardnessRect, false);

            sliderMargin += SharedClasses.PlatformSpec.ItemsMargin + sliderH;
            SharedClasses.Rectanglef sliderBrushSizeRect = new SharedClasses.Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sliderW / 2, ItemsRectf.Y - sliderH - sliderMargin, sliderW, sliderH);
            SliderBrushSize.ReSize(sliderBrushSizeRect, false);

            // Ends in scaled coordinates, as LoadContent does.
            Rectf = rectf.Scale(SharedClasses.PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(SharedClasses.PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);
        }

        /// <summary>
        /// Each call replaces both animations. Passing isDispose sets IsDisposing immediately, so
        /// Update stops touching the sliders before the animation ends, and later calls are
        /// ignored.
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
        /// Runs only while IsComponentAnimation is set; it keeps building the matrix until the
        /// transform animation stops.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float scale = 0;
                // When the scale animation has finished, scale stays 0 and the else branch applies
                // translation only.
                if (ScaleAnimation.IsAnimation)
                {
                    scale = ScaleAnimation.Update(gameTime);
                }
                if (scale != 0)
                {
                    Vector2 tr = TransformAnimation.Update(gameTime);
                    // Moves the top-center to the origin, scales, moves it back, then translates.
                    // For example, with Rectf X 0, width 480 and Y 100, the point (240,100) stays
                    // fixed at any scale.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) * Matrix.CreateScale(new Vector3(scale, scale, 1)) * Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) * Matrix.CreateTranslation(new Vector3(tr, 0));
                }
                else
                {
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
                }
            }
            else
            {
                // At the end, hide and/or unload as requested by SetMatrixAnimation; Unload
                // removes this component, so no later Update runs.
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
        /// Each control slides up from the bottom of the real resolution to its place while scaling
        /// from 0 to 1.
        /// </summary>
        private void ComponentOpenAnimation()
        {
            SwitchFuncButtons.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseOut, 0, 1, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseOut, 0, 1, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }
            CancelButton.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseOut, 0, 1, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        /// Every child slides down and shrinks to 0.8, then is hidden and disposed. This component
        /// starts the same animation with dispose, so its own Unload comes last, through
        /// ComponentAnimation.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float duralation = 0.4f;
            SwitchFuncButtons.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), duralation, Delay, true, true);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), duralation, Delay, true, true);
            }
            else
            {
                // In demo mode the Ok button was never animated in, so it is unloaded at once.
                OkButton.Unload();
            }

            CancelButton.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), duralation, Delay, true, true);

            ImageMaskView.FadeCloseAnimation();

            // The sliders are visible only in settings mode; otherwise they are unloaded
            // immediately without animation.
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation(true);
            }
            else
            {
                SliderBrushSize.Unload();
                SliderHardness.Unload();
                SliderBrushAlpha.Unload();
            }
            SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - Rectf.Y), duralation, Delay, true, true);
        }

        /// <summary>
        /// Reveals the three sliders with the same slide-up used for the main controls.
        /// </summary>
        private void SettingOpenAnimation()
        {
            SliderBrushSize.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseOut, 0, 1, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SliderHardness.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseOut, 0, 1, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SliderBrushAlpha.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseOut, 0, 1, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        /// Mode changes pass false so the sliders are only hidden and can be shown again; closing
        /// the editor passes true.
        /// </summary>
        private void SettingCloseAnimation(bool isDispose = false)
        {
            float duralation = 0.4f;
            SliderBrushSize.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), duralation, Delay, true, isDispose);
            SliderHardness.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), duralation, Delay, true, isDispose);
            SliderBrushAlpha.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), duralation, Delay, true, isDispose);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // The animation step runs before the IsDisposing check, so the close animation can
            // still finish and unload.
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }
            if (IsDisposing)
            {
                return;
            }

            // Polls a slider only while it is dragged or its thumb is animating, and pushes a
            // value only when it differs from the cached field.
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

            // Touch handling runs once per new shared touch snapshot, tracked by
            // LoadedEffects.TCollectionIndex; an unchanged index ends this Update.
            if (TCollectionIndex != SharedClasses.LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = SharedClasses.LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }
            TCollection = SharedClasses.LoaddedEffects.TCollection;

            // Skipped while a slider shows the brush size preview, or when IsDontTouch is set.
            if (!ImageMaskView.IsShowBrushSize && !IsDontTouch)
            {
                if (TCollection.Count > 0 && ImageMaskView.PaintMode == SharedClasses.PaintModes.Settings)
                {
                    // SliderBrushSize is the topmost slider, so a first touch above it, beyond one
                    // margin, counts as leaving settings and re-selects LastSelectedIndex.
                    if (TCollection[0].Position.Y < SliderBrushSize.Rectf.Y - SharedClasses.PlatformSpec.ItemsMargin)
                    {
                        SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
                    }
                }
            }
        }

        private void Slider_TouchCaptureFinished(object sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = false;
        }

        private void Slider_TouchCaptureStarted(object sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = true;
        }

        private void SliderBrushSizeChanged()
        {
            // UpdateBrush takes both values, so each change resends the current hardness as well.
            BrushSizeValue = SliderBrushSize.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        private void SliderBrushAlphaChanged()
        {
            // Truncates to int before passing the value on, matching the int field compared in
            // Update.
            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            ImageMaskView.SetBrushAlpha(BrushAlphaValue);
        }

        private void SliderHardnessChanged()
        {
            HardnessValue = SliderHardness.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        private void SwitchFuncButtons_ItemSelected(object sender, SharedClasses.ItemSelectedEventArgs e)
        {
            // Moving from settings to any other mode hides the sliders without disposing them.
            if (e.Index != 4)
            {
                if (e.LastIndex == 4)
                {
                    SettingCloseAnimation(false);
                }
            }
            switch (e.Index)
            {
                case 0:
                    ImageMaskView.PaintMode = SharedClasses.PaintModes.Move;
                    LastSelectedIndex = 0;
                    break;
                case 1:
                    ImageMaskView.PaintMode = SharedClasses.PaintModes.Paint;
                    LastSelectedIndex = 1;
                    break;
                case 2:
                    ImageMaskView.PaintMode = SharedClasses.PaintModes.PaintMore;
                    LastSelectedIndex = 2;
                    break;
                case 3:
                    ImageMaskView.PaintMode = SharedClasses.PaintModes.Eraser;
                    LastSelectedIndex = 3;
                    break;
                // LastSelectedIndex is left unchanged here, so it still points at the previous
                // drawing mode.
                case 4:
                    ImageMaskView.PaintMode = SharedClasses.PaintModes.Settings;
                    SettingOpenAnimation();
                    break;
            }
        }

        /// <summary>
        /// Clears the result to black and asks the mask view to update its layout in Draw; in demo
        /// mode it also marks the demo as finished.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;
            }
            ImageMaskView.ClearResult(Color.Black);
            ImageMaskView.IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Clears to black before closing, so no painting is carried out.
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            ImageMaskView.ClearResult(Color.Black);
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }

        /// <summary>
        /// Calls SaveResult on the mask view, detaches the handler so it fires once, then closes.
        /// </summary>
        private void OkButton_Clicked(object sender, EventArgs e)
        {
            ImageMaskView.SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
        }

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
        /// Removes this component, releases its animations and its 1x1 texture, then disposes
        /// itself. The source texture and the children are not disposed here.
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
            Text2dPoint.Dispose();
            Text2dPoint = null;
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
