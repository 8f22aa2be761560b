/*
 * Builds and runs a color splash editing screen. On load it renders the source texture through the
 * shared lookup effect into a render target, hands both textures to a UIImageMaskView for
 * painting, and lays out a bottom bar (cancel, tool switch, ok) with a hidden stack of settings
 * controls above it. Every child is added to Game.Components, so each updates and draws itself;
 * this class only wires their events, polls slider values every frame and passes them on to the
 * mask view. Ok saves and Cancel clears the mask result, then both run the close animation, and
 * the end of that animation calls Unload.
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
    /// Owns the child views and the shared brush state (size, hardness, alpha). LoadContent must
    /// run before Update, ReSize or the animation methods, because they all dereference the
    /// children it creates.
    /// </summary>
    public class ColorSplashComp : DrawableGameComponent
    {
        /// <summary>
        /// Length of every open animation; close animations use their own 0.4 second value.
        /// </summary>
        float Duralation = 1f;
        /// <summary>
        /// Ratio passed to PaintView.GetBrushSize for the smallest slider brush when IsDemo is
        /// true; BrushSizeMinRatio is used otherwise.
        /// </summary>
        float BrushSizeMinRatioForDemo = 35f;
        float BrushSizeMinRatio = 100f;
        /// <summary>
        /// Starts as a 0..1 fraction and is remapped in LoadContent onto the slider range
        /// brushSizeMin..1; afterwards it mirrors SliderBrushSize.Value.
        /// </summary>
        float BrushSizeValue = 0.9f;
        /// <summary>
        /// Initial brush opacity on the 1..100 scale of SliderBrushAlpha; it is kept as an int, so
        /// slider values are truncated when copied here.
        /// </summary>
        int BrushAlphaValue = 17;
        /// <summary>
        /// Used as the Cancel button's corner radius and as a factor that shifts that button left
        /// by half a panel times this value.
        /// </summary>
        public float CornerRadius = PlatformSpec.ItemsCornerRadius;

        SpriteBatch SBatch;

        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }
        UISwitchView SwitchFuncButtons;
        UISliderView SliderHardness;
        UISliderView SliderBrushSize;
        UISliderView SliderBrushAlpha;
        UISwitchButtonView SwitchMaskButtons;
        UIImageMaskView ImageMaskView;
        
        Texture2D Text2dPoint;
        Texture2D Text2DSource;
        Texture2D Text2DLookUp;
        public bool IsDisposing { get; private set; }
        public bool IsDemoFinished;
        public bool IsDemo;
        /// <summary>
        /// Start delay given to every open and close animation.
        /// </summary>
        float Delay = 0f;
        /// <summary>
        /// Last tool chosen on the switch (0 Move, 1 Paint, 2 Eraser). Settings never writes it, so
        /// a touch outside the settings stack or a return can restore the previous tool; -1 until
        /// the first selection.
        /// </summary>
        int LastSelectedIndex = -1;
        float HardnessValue = 0f;
        Vector2 Center;
        TouchCollection TCollection;
        /// <summary>
        /// Index of the last shared touch snapshot that was handled; Update compares it with
        /// LoaddedEffects.TCollectionIndex so each snapshot is processed once.
        /// </summary>
        int TCollectionIndex = -1;
        bool _IsDontTouch;
        /// <summary>
        /// When true, touches in Settings mode no longer close the settings stack by switching back
        /// to the last tool.
        /// </summary>
        public bool IsDontTouch
        {
            set { _IsDontTouch = value; }
            get { return _IsDontTouch; }
        }

        /// <summary>
        /// Holds the unscaled rectangle from the constructor until the end of LoadContent or
        /// ReSize, and the rectangle multiplied by PlatformSpec.Scale after that.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        public Margin Padding;
        public bool IsDisposeSourceAfterUnload;

        /// <summary>
        /// Only stores the rectangle and source texture; all children and textures are built in
        /// LoadContent, so Padding, IsDemo and IsDisposeSourceAfterUnload must be set before the
        /// component loads.
        /// </summary>
        public ColorSplashComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Undoes the PlatformSpec.Scale multiplication applied at the end of LoadContent: with
        /// Scale 2 and a stored X of 200, the returned X is 100.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        protected override void LoadContent()
        {
            // The SpriteBatch is shared through the game's service container, not created here.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // A single int of -1 has every bit set, so every channel of this 1x1 pixel is at its
            // maximum; the texture is used as the effect's input mask.
            Text2dPoint.SetData(new int[] { -1 });

            // All layout below uses unscaled units; Rectf and ItemsRectf are only scaled by
            // PlatformSpec.Scale at the end of this method.
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X,
                Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right),
                Rectf.Height - (Padding.Top + Padding.Bottom));
            var panelSize = PlatformSpec.PanelHeight;
            // Top of the bottom toolbar row: the bottom of the items area, less one panel height
            // and one margin. The image mask ends above it and the settings stack grows upward
            // from it.
            float imageMaskY = ItemsRectf.Y + ItemsRectf.Height - (PlatformSpec.PanelHeight + PlatformSpec.ItemsMargin);
           
            //Color Splash Effect
            //Load effect   
            XnaHelper.LoadTexture(out Text2DLookUp, "Content/ColorAdjustment/LookUpDesature.png");
            // Renders the source once through the lookup effect into a target of the same size.
            // Immediate sort mode makes the pass applied before Draw take effect for that draw,
            // and resetting the target to null sends later drawing back to the back buffer.
            RenderTarget2D text2Dsplash = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height);
            GraphicsDevice.SetRenderTarget(text2Dsplash);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            LoaddedEffects.LookupEffect.Parameters["LookUpTexture"].SetValue(Text2DLookUp);
            LoaddedEffects.LookupEffect.Parameters["intensity"].SetValue(1f);
            LoaddedEffects.LookupEffect.Parameters["inputTextureMask"].SetValue(Text2dPoint);
            LoaddedEffects.LookupEffect.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            // The mask view fills the items area from its top down to one margin above the toolbar
            // row.
            Rectanglef imageMaskRectf = new Rectanglef(ItemsRectf.X,
                ItemsRectf.Y,
                ItemsRectf.Width,
                imageMaskY - ItemsRectf.Y - PlatformSpec.ItemsMargin);
            float maxBrushSizeRatio = 6f;
            // The lookup result is passed for both the second and third texture arguments, beside
            // the unchanged source.
            ImageMaskView = new UIImageMaskView(Game, imageMaskRectf,
                ref Text2DSource, ref text2Dsplash, ref text2Dsplash, Color.Black, HardnessValue, BrushSizeValue)
            {
                IsShowBrushSizeAfterLoaded = (IsDemo == false),
                IsDisposeSourceAfterUnload = IsDisposeSourceAfterUnload,
                IsPaintViewVisible = false,
                IsStaticTexture = true,
                IsShowBrushSizeValue = true,
                IsInitWithFadeAnimation = true,
                BgColor = Color.Blue,
                ControlBgColor = Color.Transparent,
                BrushColor = Color.White,
                MinScale = 1f,
                MaxScale = PlatformSpec.MaxScale,
                FadeAnimDuralation = 0.5f,
                IsShowBrushCursor = true,
                IsShowBrushSize = false,
                IsShowPreview = false,
                IsShowPreviewOnTouch = false,
                PaintViewMaxSize = PlatformSpec.PaintViewMaxSize,
                MaxBrushSizeRatio = maxBrushSizeRatio,
                BrushAlpha = BrushAlphaValue
            };
            // The view is added to Game.Components and initialized at once, so GetBrushSize can be
            // called on its PaintView straight after.
            Game.Components.Add(ImageMaskView);
            ImageMaskView.Initialize();
            float maxBrushSize = ImageMaskView.PaintView.GetBrushSize(maxBrushSizeRatio);
            float sliderBrushSizeMinRatio = IsDemo == true ? BrushSizeMinRatioForDemo : BrushSizeMinRatio;
            float sliderBrushSizeMin = ImageMaskView.PaintView.GetBrushSize(sliderBrushSizeMinRatio);
            // Turns the smallest allowed brush into a fraction of the largest one, which becomes
            // the brush size slider's minimum. The starting value is then remapped into that
            // range: with brushSizeMin 0.2 and BrushSizeValue 0.9, the result is 0.2 + 0.8 * 0.9 =
            // 0.92.
            float brushSizeMin = sliderBrushSizeMin / maxBrushSize;
            BrushSizeValue = brushSizeMin + ((1f - brushSizeMin) * BrushSizeValue);

            // Sits at the left edge, shifted left by half a panel times CornerRadius: with a panel
            // of 80 and a CornerRadius of 0.5, the button starts 20 units left of ItemsRectf.X.
            Rectanglef cancelButtonRectf = new Rectanglef(ItemsRectf.X + (-(panelSize / 2f) * CornerRadius),
                imageMaskY,
                panelSize,
                panelSize);
            CancelButton = new UIButtonView(Game, cancelButtonRectf,
                SwitchModes.TextAndIcon, 
                "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.IconOnly, "")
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
            // Ok and Cancel start disabled and hidden; the open animation started in
            // ComponentOpenAnimation brings them in.
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;

            Rectanglef okButtonRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelSize,
                imageMaskY,
                panelSize,
                panelSize);
            OkButton = new UIButtonView(Game, okButtonRectf,
                SwitchModes.TextAndIcon,
                "Content/ComponentIcons/Ok.png", null, ButtonContentModes.IconOnly, "")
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

            List<string> switchFuncButtonsTexts = new List<string>()
            {
                Strings.GetString("Move"), Strings.GetString("Colorless"), Strings.GetString("Colorful"), Strings.GetString("Settings"),
            };
            List<string> switchFuncButtonsAssetNames = new List<string>()
            {
                "Content/ComponentIcons/MultiTouch.png", "Content/ComponentIcons/DeColor.png", "Content/ComponentIcons/ColorPaint.png", "Content/ComponentIcons/CompSettings.png"
            };
            // One panel-wide cell per label, so four labels and a panel of 80 give a bar 320 wide,
            // centred horizontally; the sliders reuse this width.
            var buttonWidth = switchFuncButtonsTexts.Count * panelSize;
            Rectanglef switchButtonsRectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2f) - (buttonWidth / 2f),
                imageMaskY,
                buttonWidth,
                panelSize);
            // The switch opens on index 1, which LoadContent later selects explicitly so the mask
            // view starts in Paint mode.
            int currentIndex = 1;
            SwitchFuncButtons = new UISwitchView(Game, switchButtonsRectf,
                switchFuncButtonsTexts, switchFuncButtonsAssetNames, currentIndex)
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
            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;

            var sliderWidth = buttonWidth;
            var sliderHeight = PlatformSpec.SliderHeight;
            var sliders2dMargin = PlatformSpec.ItemsMargin;
            // Settings rows stack upward from imageMaskY, each offset growing by a margin plus the
            // previous row's height. With a slider height of 40, a margin of 10 and a panel of 80,
            // alpha sits at imageMaskY-50, hardness at -100, brush size at -150 and the mask
            // buttons at -240, 80 tall, which leaves a 10 gap below them.
            Rectanglef sliderRectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2f) - (sliderWidth / 2f),
                imageMaskY - sliderHeight - sliders2dMargin,
                sliderWidth,
                sliderHeight);
            SliderBrushAlpha = new UISliderView(Game, sliderRectf, 1f, 100f, (float)BrushAlphaValue)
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
            // All three sliders share these handlers, which show the brush size preview while any
            // of them is being dragged.
            SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;

            sliders2dMargin += PlatformSpec.ItemsMargin + sliderHeight;
            Rectanglef sliderRectf2 = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2f) - (sliderWidth / 2f),
                imageMaskY - sliderHeight - sliders2dMargin,
                sliderWidth,
                sliderHeight);
            SliderHardness = new UISliderView(Game, sliderRectf2, 0f, 1f, HardnessValue)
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

            sliders2dMargin += PlatformSpec.ItemsMargin + sliderHeight;
            Rectanglef sliderRectf3 = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2f) - (sliderWidth / 2f),
                imageMaskY - sliderHeight - sliders2dMargin,
                sliderWidth,
                sliderHeight);
            SliderBrushSize = new UISliderView(Game, sliderRectf3, brushSizeMin, 1f, BrushSizeValue)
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
            // Pushes the remapped BrushSizeValue to the mask view, because the view was built with
            // the value before remapping.
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue); ;

            sliders2dMargin += PlatformSpec.ItemsMargin + panelSize;
            Rectanglef switchMaskButtonsRectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2f) - (sliderWidth / 2f),
                imageMaskY - sliderHeight - sliders2dMargin,
                sliderWidth,
                panelSize);
            List<string> switchColorButtonsTexts = new List<string>()
            {
                Strings.GetString("Invert"), Strings.GetString("Clear"), Strings.GetString("Fill"),
            };
            List<string> switchColorButtonsAssetNames = new List<string>()
            {
                "Content/ComponentIcons/Invert.png", "Content/ComponentIcons/Clear.png", "Content/ComponentIcons/Fill.png"
            };
            // Starts with no selection (-1); UnselectItemAfterMouseCaptureFinished lets the same
            // action be picked again on the next tap.
            SwitchMaskButtons = new UISwitchButtonView(Game, switchMaskButtonsRectf,
                switchColorButtonsTexts, switchColorButtonsAssetNames, -1)
            {
                BorderThickness = 1f * PlatformSpec.Scale,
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
            Game.Components.Add(SwitchMaskButtons);
            SwitchMaskButtons.ItemSelected += SwitchMaskButtons_ItemSelected;

            // Rectf and ItemsRectf switch to scaled units from here on; Center and the close
            // animation translation use these scaled values.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2f, ItemsRectf.Y + ItemsRectf.Height / 2f);

            ComponentOpenAnimation();

            //Disable all component
            SwitchMaskButtons.Enabled = false;
            SliderBrushSize.Enabled = false;
            SliderHardness.Enabled = false;
            SliderBrushAlpha.Enabled = false;

            // Calls the handler directly with no sender and LastIndex -1, which sets the mask view
            // to Paint mode and LastSelectedIndex to 1 without running the settings close
            // animation.
            SwitchFuncButtons_ItemSelected(null, new ItemSelectedEventArgs() { Index = currentIndex, LastIndex = -1 });

            base.LoadContent();
        }

        /// <summary>
        /// Repositions every child for a new rectangle. The toolbar row is placed at ItemsRectf.Y
        /// here, unlike LoadContent which uses imageMaskY, and the settings stack is offset upward
        /// from that row by the same margin-plus-height steps. The image mask view is not resized
        /// by this method.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            ItemsRectf = new Rectanglef(Padding.Left + rectf.X,
                Padding.Top + rectf.Y,
                rectf.Width - (Padding.Left + Padding.Right),
                rectf.Height - (Padding.Top + Padding.Bottom));
            var panelSize = PlatformSpec.PanelHeight;
            
            var cancelButtonRectf = new Rectanglef(ItemsRectf.X + (-(panelSize / 2f) * CornerRadius),
                ItemsRectf.Y,
                panelSize,
                panelSize);
            CancelButton.ReSize(cancelButtonRectf);

            var okButtonRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelSize,
                ItemsRectf.Y,
                panelSize,
                panelSize);
            OkButton.ReSize(okButtonRectf);

            // Width comes from the switch's own item count, so it matches the four-cell width
            // computed in LoadContent.
            var buttonWidth = SwitchFuncButtons.LstTextItems.Count * panelSize;
            var switchButtonsRectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2f) - (buttonWidth / 2f),
                ItemsRectf.Y,
                buttonWidth,
                panelSize);
            SwitchFuncButtons.ReSize(switchButtonsRectf);

            var sliderWidth = buttonWidth;
            var sliderHeight = PlatformSpec.SliderHeight;
            var sliders2dMargin = PlatformSpec.ItemsMargin;

            var sliderRectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2f) - (sliderWidth / 2f),
                ItemsRectf.Y - sliderHeight - sliders2dMargin,
                sliderWidth,
                sliderHeight);
            SliderBrushAlpha.ReSize(sliderRectf, false);

            sliders2dMargin += PlatformSpec.ItemsMargin  + sliderHeight;
            var sliderRectf2 = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2f) - (sliderWidth / 2f),
                ItemsRectf.Y - sliderHeight - sliders2dMargin,
                sliderWidth,
                sliderHeight);
            SliderHardness.ReSize(sliderRectf2, false);

            sliders2dMargin += PlatformSpec.ItemsMargin + sliderHeight;
            var sliderRectf3 = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2f) - (sliderWidth / 2f),
                ItemsRectf.Y - sliderHeight - sliders2dMargin,
                sliderWidth,
                sliderHeight);
            SliderBrushSize.ReSize(sliderRectf3, false);

            sliders2dMargin += PlatformSpec.ItemsMargin + panelSize;
            var switchMaskButtonsRectf = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2f) - (sliderWidth / 2f),
                ItemsRectf.Y - sliderHeight - sliders2dMargin,
                sliderWidth,
                panelSize);
            SwitchMaskButtons.ReSize(switchMaskButtonsRectf);

            // The new rectangle is stored scaled, matching the state LoadContent leaves behind.
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2f, ItemsRectf.Y + ItemsRectf.Height / 2f);
        }

        /// <summary>
        /// Starts a scale and translation animation for this component itself. Once a call with
        /// isDispose has been made, IsDisposing stays true and later calls return at once, so a
        /// closing component cannot be reopened. isHide and isDispose are applied by
        /// ComponentAnimation when the translation finishes.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc,
            float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing == true)
                return;

            if (isDispose == true)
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

        bool IsHide;
        bool IsDispose;
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;
        /// <summary>
        /// Runs each frame while IsComponentAnimation is set. While the translation runs it
        /// rebuilds MatrixComponentAnimation, scaling about the top centre of Rectf and then
        /// offsetting by the animated position. If the scale animation is not running, scale stays
        /// 0 and only the translation is used. When the translation ends it clears the flag, then
        /// hides and/or unloads as requested.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float scale = 0f;
                if (ScaleAnimation.IsAnimation == true)
                    scale = ScaleAnimation.Update(gameTime);

                if (scale != 0f)
                {
                    var pos = TransformAnimation.Update(gameTime);
                    // Moves the top centre of Rectf to the origin, scales there and moves it back,
                    // so the component shrinks or grows towards its top edge before the slide
                    // offset is added.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + (Rectf.Width / 2f)), -Rectf.Y, 0)) *
                        Matrix.CreateScale(new Vector3(scale, scale, 1f)) *
                        Matrix.CreateTranslation(new Vector3((Rectf.X + (Rectf.Width / 2f)), Rectf.Y, 0)) *
                        Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, 0));
                }
                else
                {
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1f));
                }
                return;
            }

            IsComponentAnimation = false;
            if (IsHide == true)
            {
                Enabled = false;
                Visible = false;
            }
            if (IsDispose == true)
                Unload();
        }

        /// <summary>
        /// Slides the switch and buttons up from the bottom of the screen while scaling them from 0
        /// to 1. In demo mode the Ok button is never animated in, so it stays hidden and disabled.
        /// </summary>
        void ComponentOpenAnimation()
        {
            //Switch
            SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                new Vector2(0f, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);

            if (IsDemo == false)
            {
                //Ok
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                    new Vector2(0f, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }

            //Cancel
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                new Vector2(0f, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        /// Slides everything down off the screen with isHide and isDispose set, so each child
        /// unloads itself when its animation ends. Children that are not animating are unloaded at
        /// once: the demo Ok button and, unless Settings is the open tool, the hidden settings
        /// controls. Last, it starts this component's own close, whose end calls Unload.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float duralation = .4f;
            //Switch
            SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, .8f,
                Vector2.Zero, new Vector2(0f, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), duralation, Delay, true, true);
            if (IsDemo == false)
            {
                //Ok
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, .8f,
                    Vector2.Zero, new Vector2(0f, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), duralation, Delay, true, true);
            }
            else
            {
                OkButton.Unload();
            }
            //Cancel
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, .8f,
                Vector2.Zero, new Vector2(0f, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), duralation, Delay, true, true);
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

            // Sets IsDisposing, so Update stops polling sliders and touches but keeps running
            // ComponentAnimation until the close finishes.
            SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, .8f,
                Vector2.Zero, new Vector2(0f, PlatformSpec.RealResolution.Height - Rectf.Y), duralation, Delay, true, true);
        }

        /// <summary>
        /// Slides the four settings controls in from the bottom of the screen with the same timing
        /// as the main open animation.
        /// </summary>
        void SettingOpenAnimation()
        {
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                new Vector2(0f, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero, Duralation, Delay);

            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                new Vector2(0f, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), Vector2.Zero, Duralation, Delay);

            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                new Vector2(0f, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Vector2.Zero, Duralation, Delay);

            SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                new Vector2(0f, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        /// Slides the settings controls down and hides them. With isDispose false they stay loaded,
        /// so Settings can be opened again; ComponentCloseAnimation passes true so they are also
        /// unloaded.
        /// </summary>
        void SettingCloseAnimation(bool isDispose = false)
        {
            float duralation = .4f;
            bool isHide = true;
            
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f,
                Vector2.Zero, new Vector2(0f, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), duralation, Delay, isHide, isDispose);

            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.6f,
                Vector2.Zero, new Vector2(0f, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), duralation, Delay, isHide, isDispose);

            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.6f,
                Vector2.Zero, new Vector2(0f, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), duralation, Delay, isHide, isDispose);

            SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.6f,
                Vector2.Zero, new Vector2(0f, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y), duralation, Delay, isHide, isDispose);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // The animation step runs before the IsDisposing return, so the close animation can
            // still reach Unload.
            if (IsComponentAnimation)
                ComponentAnimation(gameTime);

            if (IsDisposing == true)
                return;

            // Slider values are polled instead of handled through events, and only while a slider
            // is dragged or its thumb is still animating; a change is pushed only when the value
            // differs from the stored copy.
            if (SliderBrushSize.IsTouchCaptured || SliderBrushSize.TAnimation.IsAnimation)
            {
                if (BrushSizeValue != SliderBrushSize.Value)
                    SliderBrushSizeChanged();
            }
            if (SliderBrushAlpha.IsTouchCaptured || SliderBrushAlpha.TAnimation.IsAnimation)
            {
                if (BrushAlphaValue != SliderBrushAlpha.Value)
                    SliderBrushAlphaChanged();
            }
            if (SliderHardness.IsTouchCaptured || SliderHardness.TAnimation.IsAnimation)
            {
                if (HardnessValue != SliderHardness.Value)
                    SliderHardnessChanged();
            }

            // The touch check below runs only on frames where the shared touch snapshot index has
            // changed, so one touch is not handled again on later frames.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }
            TCollection = LoaddedEffects.TCollection;
            // In Settings mode, a first touch higher on the screen than one margin above the mask
            // buttons closes the settings stack by reselecting the last tool, unless the brush
            // size preview is showing or IsDontTouch is set.
            if (ImageMaskView.IsShowBrushSize == false && IsDontTouch == false && TCollection.Count > 0 && ImageMaskView.PaintMode == PaintModes.Settings)
            {
                if(TCollection[0].Position.Y < SwitchMaskButtons.Rectf.Y - PlatformSpec.ItemsMargin)
                {
                    SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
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
            BrushSizeValue = SliderBrushSize.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        private void SliderBrushAlphaChanged()
        {
            // The slider is continuous, so values are truncated to the int scale used by
            // SetBrushAlpha: 17.8 becomes 17.
            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            ImageMaskView.SetBrushAlpha(BrushAlphaValue);
        }

        private void SliderHardnessChanged()
        {
            HardnessValue = SliderHardness.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        /// <summary>
        /// Runs one-off mask actions. Clear and Fill also set the tool restored after Settings to 1
        /// or 2, unless the last tool was Move (0), which is kept.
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
                    if (LastSelectedIndex != 0)
                        LastSelectedIndex = 1;
                    break;
                case 2: // Full
                    ImageMaskView.ClearMask(Color.White);
                    if (LastSelectedIndex != 0)
                        LastSelectedIndex = 2;
                    break;
            }
        }

        private void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            // Leaving index 3 hides the settings controls without unloading them, before the new
            // tool's mode is applied.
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
                case 1: // Colorless
                    ImageMaskView.PaintMode = PaintModes.Paint;
                    LastSelectedIndex = 1;
                    break;
                case 2: // Colorful
                    ImageMaskView.PaintMode = PaintModes.Eraser;
                    LastSelectedIndex = 2;
                    break;
                // Does not update LastSelectedIndex, so the tool that was active before Settings
                // can be restored afterwards.
                case 3: // Settings
                    ImageMaskView.PaintMode = PaintModes.Settings;
                    SettingOpenAnimation();
                    break;
            }
        }

        /// <summary>
        /// Resets the view to a cleared result and back to Paint mode. In demo mode it also marks
        /// the demo as finished, hides the brush size slider and rescales its minimum by
        /// BrushSizeMinRatioForDemo / BrushSizeMinRatio: a minimum of 0.2 becomes 0.2 / (100 / 35)
        /// = 0.07.
        /// </summary>
        public void Clean()
        {
            if (IsDemo == true)
            {
                IsDemoFinished = true;
                SliderBrushSize.ReInit(SliderBrushSize.Min / (BrushSizeMinRatio / BrushSizeMinRatioForDemo), 1f, BrushSizeValue);
                SliderBrushSize.Enabled = false;
                SliderBrushSize.Visible = false;
            }
            ImageMaskView.ClearResult(Color.Black);
            ImageMaskView.IsUpdateLayoutInDraw = true;
            SwitchFuncButtons.SetSelectedIndex(1);
        }

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            ImageMaskView.ClearResult(Color.Black);
            // Unsubscribes before closing, so a second click during the close animation cannot
            // clear the result or start the close again.
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }

        private void OkButton_Clicked(object sender, EventArgs e)
        {
            ImageMaskView.SaveResult();
            // Unsubscribes after saving, so a second click during the close animation cannot save
            // again or restart the close.
            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
        }

        /// <summary>
        /// Draws nothing of its own; the children added to Game.Components draw themselves.
        /// </summary>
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
        /// Final teardown, reached at the end of the close animation. It removes this component
        /// from Game.Components, unloads its animations, and disposes the mask point and lookup
        /// textures it created. The source texture is not disposed here; ImageMaskView was given
        /// IsDisposeSourceAfterUnload for that.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            
            Game.Components.Remove(this);
            if (TransformAnimation != null)
                TransformAnimation.Unload();

            if (ScaleAnimation != null)
                ScaleAnimation.Unload();
            
            Text2dPoint.Dispose();
            Text2dPoint = null;
            Text2DLookUp.Dispose();
            Text2DLookUp = null;
            
            
            // Calls the public GameComponent.Dispose, which runs the Dispose(bool) override above.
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
