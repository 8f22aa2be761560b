/*
 * Runs a whitening editor: the whitening is painted through a mask on an image and then either
 * saved or thrown away. LoadContent builds a look-up-table whitening of the source into Text2DEff
 * and hands both textures to a UIImageMaskView for painting. It adds a four-way tool switch, a
 * whiten-level slider, OK and Cancel buttons, and three brush sliders that show only in the
 * Settings tool. Update reads slider values into the fields and the mask view, and leaves Settings
 * when a touch lands above the brush sliders. While the whiten slider is held, Draw shows a live
 * preview with the effect. Closing animates every child away, and the component unloads itself
 * once its own animation ends.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using XNAAnimation;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;

namespace XnaUI
{
    /// <summary>
    /// The instance owns its child controls. It adds each one to Game.Components itself and
    /// animates them in and out together with its own matrix animation.
    /// </summary>
    public class WhitenComp : DrawableGameComponent
    {
        SpriteBatch SBatch;
        UISwitchView SwitchFuncButtons;
        UISliderView SliderHardness;
        UISliderView SliderBrushSize;
        UISliderView SliderBrushAlpha;
        UISliderView SliderWhitenLevel;

        /// <summary>
        /// Length of the opening slide-in animation, passed to every child's SetMatrixAnimation
        /// when it opens.
        /// </summary>
        float Duralation = 1f;
        /// <summary>
        /// Chooses the look-up-texture path in ApplyEffect. When false, the fixed Whiten shader
        /// runs without the intensity or mask parameters.
        /// </summary>
        bool IsLookUpEffect = true;
        /// <summary>
        /// A 1×1 texture that LoadContent fills with one opaque white pixel. It is stretched to
        /// draw the text banner and serves as an all-covering mask for ApplyEffect.
        /// </summary>
        Texture2D Text2dPoint;
        Texture2D Text2DSource;
        Texture2D LookUpTexture;
        /// <summary>
        /// Whitened copy of the full source image, sized like Text2DSource. It is passed by
        /// reference to the mask view as its effect texture.
        /// </summary>
        RenderTarget2D Text2DEff;
        /// <summary>
        /// Cached strip of the blurred background that covers the control panel area. It is drawn
        /// last in DrawEffect so the live preview never shows through the panel.
        /// </summary>
        RenderTarget2D Rt2dBgClip;
        SpriteFont Font;
        float Delay;
        bool IsApplyEffectInDraw;
        bool IsDrawValues;
        int LastSelectedIndex;
        /// <summary>
        /// Intensity sent to the look-up shader. It is bounded by the whiten slider's range of 0.2
        /// to 1, and its default is 0.5.
        /// </summary>
        private float WhitenLevelValue = 0.5f;
        /// <summary>
        /// Starts as a 0–1 fraction. LoadContent remaps it into the range minRatio..1 before it
        /// reaches the slider and the brush.
        /// </summary>
        private float BrushSizeValue = 0.7f;
        /// <summary>
        /// Brush opacity on the alpha slider's 1–100 scale, stored as an integer.
        /// </summary>
        private int BrushAlphaValue = 10;
        private float HardnessValue;
        Vector2 Center;
        string StringLczWhiten;
        string DrawValues;
        Vector2 FullTextSize;
        float TextScale;
        Vector2 textSize;
        TouchCollection TCollection;
        /// <summary>
        /// Set from the constructor in unscaled units. At the end of LoadContent and ReSize it is
        /// multiplied by PlatformSpec.Scale, so after loading it holds screen pixels.
        /// </summary>
        public SharedClasses.Rectanglef Rectf { get; private set; }
        /// <summary>
        /// Rectf shrunk by Padding on every side. Child controls are laid out from its unscaled
        /// value, and it is then scaled just like Rectf.
        /// </summary>
        public SharedClasses.Rectanglef ItemsRectf { get; private set; }
        public bool IsDemoFinished;
        public bool IsDemo;
        bool _IsDontTouch;
        public bool IsDontTouch
        { get { return _IsDontTouch; } set { _IsDontTouch = value; } }
        public Margin Padding;
        public float CornerRadius = PlatformSpec.ItemsCornerRadius;

        /// <summary>
        /// Copied into the mask view when it is created. Set it before LoadContent runs, or it has
        /// no effect.
        /// </summary>
        public bool IsDisposeSourceAfterUnload;
        /// <summary>
        /// Unscaled Y of the top of the bottom control strip. The tool switch and OK/Cancel row sit
        /// here, and the Settings sliders stack upward from it.
        /// </summary>
        float ComponentsStartY;
        /// <summary>
        /// Screen position of the top-left corner of Rt2dBgClip: x is 0, and y is ComponentsStartY
        /// minus the margin, in scaled pixels.
        /// </summary>
        Vector2 BgPos;

        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }
        public bool IsDisposing { get; private set; }
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;
        bool IsHide;
        bool IsDispose;
        /// <summary>
        /// Transform for this component's close animation, rebuilt every frame by
        /// ComponentAnimation while IsComponentAnimation is true.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;
        Vector2 TextSizeOrigin;
        Vector2 SpritePos;
        /// <summary>
        /// Region of the mask view's backup texture that is visible on screen, in texture pixels.
        /// CalcSourceRect computes it when a whiten drag starts, and DrawEffect uses it.
        /// </summary>
        Rectangle SourceRect;
        UIImageMaskView ImageMaskView;
        /// <summary>
        /// Only the texture reference is stored here. Nothing is loaded or built until LoadContent,
        /// and LoadContent needs a Game service of type SpriteBatch.
        /// </summary>
        public WhitenComp(Game game, SharedClasses.Rectanglef rect, ref Texture2D text2DSource)
            : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
        }
        /// <summary>
        /// Last touch-frame counter that Update saw. It starts at -1 so the first Update always
        /// differs and reads touches.
        /// </summary>
        int TCollectionIndex = -1;
        public override void Initialize() 
        {
            base.Initialize();
        }

        /// <summary>
        /// Converts the scaled Rectf back to layout units. For example, with Scale 2 a stored width
        /// of 1080 gives 540.
        /// </summary>
        public SharedClasses.Rectanglef GetRectf()
        {
            return new SharedClasses.Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale,
                Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }
        protected override void LoadContent()
        {
            // LoadContent has to build everything in order. Effect textures come first, then the
            // mask view that uses them, then the controls laid out from ComponentsStartY, and the
            // rectangles are scaled only at the end, so children receive unscaled coordinates.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Font = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);
            StringLczWhiten = Strings.GetString("WhitenLevel");
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // As a packed Color, -1 has every bit set, which is opaque white.
            Text2dPoint.SetData(new int[] { -1 });
            ItemsRectf = new SharedClasses.Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            float BtnHeight = PlatformSpec.PanelHeight;
            float SliderHeight = PlatformSpec.SliderHeight;
            // Leaves room at the bottom for one button row, one slider and two margins. The whiten
            // slider fits below the buttons in that room.
            ComponentsStartY = (ItemsRectf.Y + ItemsRectf.Height) - (PlatformSpec.PanelHeight + SliderHeight + PlatformSpec.ItemsMargin * 2);

            /* Shared Resources */
            XnaHelper.LoadTexture(out LookUpTexture, "Content/ColorAdjustment/LookUpWhiten.png", false, false, false, false, true, false);
            // The render target must exist before ApplyEffect draws into it. It must also exist
            // before the mask view is given a reference to it.
            Text2DEff = XnaHelper.CreateRenderTarget(GraphicsDevice,
                Text2DSource.Width, Text2DSource.Height);
            ApplyEffect(ref Text2DSource);
           

            /*
             * UIImageMaskView
             */
            SharedClasses.Rectanglef ImageMaskViewRectf = new SharedClasses.Rectanglef(
                ItemsRectf.X, ItemsRectf.Y,
                ItemsRectf.Width, ComponentsStartY - ItemsRectf.Y - PlatformSpec.ItemsMargin);

            // Brush-size ratio that the mask view starts with. Below, it is compared with the size
            // at ratio 100 to find the lowest point of the brush slider.
            float maxBrushSizeRatio = 50;
            // Text2DEff is passed twice, as the effect texture and as a second texture argument.
            // The mask starts cleared to black, with the brush hardness and size taken from the
            // current fields.
            ImageMaskView = new UIImageMaskView(Game, ImageMaskViewRectf,
                ref Text2DSource, ref Text2DEff, ref Text2DEff, Color.Black, HardnessValue, BrushSizeValue)
            {
                IsShowBrushSizeAfterLoaded = !IsDemo,
                IsDisposeSourceAfterUnload = IsDisposeSourceAfterUnload,
                IsPaintViewVisible = false,
                IsStaticTexture = true,
                IsShowBrushSizeValue = true,
                IsInitWithFadeAnimation = true,
                BgColor = Color.Blue,
                ControlBgColor = Color.Transparent,
                BrushColor = Color.White,
                MinScale = 1,
                MaxScale = PlatformSpec.MaxScale, /* Big Scale If Used New Show Image Logic */
                FadeAnimDuralation = 0.5f,
                IsShowBrushCursor = true,
                IsShowBrushSize = false,
                IsShowPreview = false,
                IsShowPreviewOnTouch = false,
                PaintViewMaxSize = PlatformSpec.PaintViewMaxSize,
                MaxBrushSizeRatio = maxBrushSizeRatio,
                BrushAlpha = BrushAlphaValue,
            };
            // GameComponent 
            Game.Components.Add(ImageMaskView);
            // DrawableGameComponent --> Initialize()
            ImageMaskView.Initialize();
            ImageMaskView.DrawOrder = 1;
            // The mask view has to be initialized first, because its PaintView supplies these
            // brush sizes.
            float OriginBrushSize = ImageMaskView.PaintView.GetBrushSize(maxBrushSizeRatio);
            float minBrushSizeRatio = 100;
            float minBrushSize = ImageMaskView.PaintView.GetBrushSize(minBrushSizeRatio);
            float minRatio = minBrushSize / OriginBrushSize;
            // Maps the 0–1 default into minRatio..1. For example, if minRatio is 0.4, the default
            // 0.7 becomes 0.4 + 0.6 × 0.7 = 0.82.
            BrushSizeValue = minRatio + (1 - minRatio) * BrushSizeValue;
            /*
             * Cancel
             */
            SharedClasses.Rectanglef CancelButtonRectf = new SharedClasses.Rectanglef(
                ItemsRectf.X + -BtnHeight / 2 * CornerRadius, ComponentsStartY, BtnHeight, BtnHeight);
            // Sits at the left edge, shifted left by half a button times CornerRadius. It is
            // marked as the back button.
            CancelButton = new UIButtonView(Game, CancelButtonRectf, SwitchModes.TextAndIcon,
               "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.IconOnly)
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
            // Both buttons start disabled and hidden. Their own matrix animations, started in
            // ComponentOpenAnimation, are what bring them on screen.
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            Game.Components.Add(CancelButton);
            // The handler is removed again on the first click, so a second tap cannot start the
            // close a second time.
            CancelButton.Clicked += CancelButton_Clicked;

            /* OK */
            SharedClasses.Rectanglef OkButtonRectf = new SharedClasses.Rectanglef(
                ItemsRectf.X + ItemsRectf.Width - BtnHeight, ComponentsStartY, BtnHeight, BtnHeight);
            OkButton = new UIButtonView(Game, OkButtonRectf, SwitchModes.TextAndIcon,
                "Content/ComponentIcons/Ok.png", null, ButtonContentModes.IconOnly)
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
            /*
            * UiSwitch Buttons
            */
            float ypos = ComponentsStartY;
            List<string> lstTextItems = new List<string>();
            lstTextItems.Add(Strings.GetString("Move"));
            lstTextItems.Add(Strings.GetString("Whiten"));
            lstTextItems.Add(Strings.GetString("Eraser"));
            lstTextItems.Add(Strings.GetString("Settings"));
            List<string> lstImgItems = new List<string>()
            {
                "Content/ComponentIcons/MultiTouch.png",
                "Content/ComponentIcons/Whiten.png" ,
                "Content/ComponentIcons/Eraser.png" ,
                "Content/ComponentIcons/CompSettings.png" ,
            };
            // Four tools, each one button wide. For example, with PanelHeight 100 the switch is
            // 400 wide and centered in ItemsRectf; the sliders reuse this width.
            float FullWidth = lstTextItems.Count * BtnHeight;
            Rectanglef FunctionButtonsRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - FullWidth / 2, ComponentsStartY,
                FullWidth, BtnHeight);
            //last parameter is initialSelectedIndex
            SwitchFuncButtons = new UISwitchView(Game, FunctionButtonsRectf, lstTextItems, lstImgItems, 1)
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

            // Switch items 0 to 3 map to Move, Paint, Eraser and Settings in
            // SwitchFuncButtons_ItemSelected. The initial selection is 1, Paint.
            SwitchFuncButtons.Initialize();
            SwitchFuncButtons.DrawOrder = 3;
            Game.Components.Add(SwitchFuncButtons);
            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;

            /*
             * Slider WhitenLevelValue
             */
            float SliderWidth = FullWidth;
            // Places the whiten slider one button height and one margin below the switch row,
            // filling the space reserved by ComponentsStartY.
            ypos += BtnHeight + PlatformSpec.ItemsMargin;
            Rectanglef WhitenLevelSliderRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2, ypos,
                SliderWidth, SliderHeight);
            // Whiten intensity runs from 0.2 to 1. Update copies its value into WhitenLevelValue
            // only while the slider is touched or its thumb is animating.
            SliderWhitenLevel = new UISliderView(Game, WhitenLevelSliderRectf, 0.2f, 1, WhitenLevelValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("WhitenLevel"),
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
            SliderWhitenLevel.Initialize();
            SliderWhitenLevel.DrawOrder = 3;
            Game.Components.Add(SliderWhitenLevel);
            SliderWhitenLevel.TouchCaptureStarted += SliderWhitenLevel_TouchCaptureStarted;
            SliderWhitenLevel.TouchCaptureFinished += SliderWhitenLevel_TouchCaptureFinished;

            /*
           * Slider BrushAlphaValue
           */
            ypos = PlatformSpec.ItemsMargin;
            // The three Settings sliders stack upward from ComponentsStartY. Opacity is nearest
            // the switch, then Hardness, and Brush Size is on top; Update treats Brush Size's top
            // as the upper edge of Settings.
            Rectanglef BrushAlphaSliderRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2, 
                ComponentsStartY - SliderHeight - ypos,
                SliderWidth, SliderHeight);
            // Opacity runs from 1 to 100 and is stored truncated to an integer in BrushAlphaValue.
            SliderBrushAlpha = new UISliderView(Game, BrushAlphaSliderRectf, 1, 100, BrushAlphaValue)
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
            // The three brush sliders share these handlers. The handlers turn on the brush-size
            // display of the mask view while a slider is held.
            SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;
            /*
           * Slider HardnessValue
           */
            ypos += PlatformSpec.ItemsMargin + SliderHeight;
            Rectanglef HardnessSliderRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2,
                ComponentsStartY - SliderHeight - ypos,
                SliderWidth, SliderHeight);
            SliderHardness = new UISliderView(Game, HardnessSliderRectf, 0, 1, HardnessValue)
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

            /*
           * Slider BrushSizeValue
           */
            ypos += PlatformSpec.ItemsMargin + SliderHeight;
            Rectanglef BrushSizeSliderRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2,
                ComponentsStartY - SliderHeight - ypos,
                SliderWidth, SliderHeight);
            // The lower bound is minRatio, so this slider uses the same remapped scale as
            // BrushSizeValue.
            SliderBrushSize = new UISliderView(Game, BrushSizeSliderRectf, minRatio, 1, BrushSizeValue)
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

            // Pushes the remapped brush size to the mask view. Its constructor received the value
            // before the remap.
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);

            /* 
             * Scale Layouts
             */
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            // From here on, Rectf, ItemsRectf and Center are in screen pixels. ComponentsStartY
            // stays unscaled, so LoadBgClip scales it itself.
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);

            // The background strip has to be captured after layout, because its top is taken from
            // ComponentsStartY.
            LoadBgClip();

            ComponentOpenAnimation();
            // The Settings sliders start disabled, and their own animations are not started.
            // SettingOpenAnimation shows them when the Settings tool is chosen.
            SliderBrushSize.Enabled = false;
            SliderHardness.Enabled = false;
            SliderBrushAlpha.Enabled = false;
            // Applies the starting Paint tool directly, matching the switch's initial index of 1.
            // LastIndex -1 keeps the Settings close branch from running.
            SwitchFuncButtons_ItemSelected(null, new ItemSelectedEventArgs() { Index = 1, LastIndex = -1 });

            base.LoadContent();
        }
        /// <summary>
        /// Renders only the part of the blurred background that lies below the control strip's top
        /// into Rt2dBgClip. The render target is then unbound again.
        /// </summary>
        void LoadBgClip()
        {
            // ComponentsStartY is in layout units, so it is scaled here to match the real screen
            // resolution.
            var FromTop = (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale;
            var FullWidth = PlatformSpec.RealResolution.Width;
            var Height = PlatformSpec.RealResolution.Height - FromTop;
            // Scale factors that stretch the blur texture across the whole screen resolution.
            Vector2 ImageFullsize = new Vector2(PlatformSpec.RealResolution.Width / BGComp.Text2dBlur.Width,
                PlatformSpec.RealResolution.Height / BGComp.Text2dBlur.Height);
            BgPos = new Vector2(0, FromTop);
            Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)FullWidth, (int)Height);
            GraphicsDevice.SetRenderTarget(Rt2dBgClip);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            // Drawing at -BgPos shifts the full-screen background upward. Only the rows below
            // FromTop land inside the render target.
            SBatch.Draw(BGComp.Text2dBlur, -BgPos, null, Color.White, 0, Vector2.Zero, ImageFullsize, SpriteEffects.None, 0);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }
      

        /// <summary>
        /// Moves the buttons, the switch and the three Settings sliders for a new rectangle. The
        /// control row sits at the top of the padded rect, and the Settings sliders stack above it.
        /// </summary>
        public void ReSize(SharedClasses.Rectanglef rectf)
        {
            ItemsRectf = new SharedClasses.Rectanglef(Padding.Left + rectf.X, Padding.Top + rectf.Y,
                rectf.Width - (Padding.Left + Padding.Right), rectf.Height - (Padding.Top + Padding.Bottom));
            float BtnHeight = PlatformSpec.PanelHeight;

            SharedClasses.Rectanglef CancelButtonRectf = new SharedClasses.Rectanglef(
              ItemsRectf.X + -BtnHeight / 2 * CornerRadius, ItemsRectf.Y, BtnHeight, BtnHeight);
            CancelButton.ReSize(CancelButtonRectf);

            SharedClasses.Rectanglef OkButtonRectf = new SharedClasses.Rectanglef(
                ItemsRectf.X + ItemsRectf.Width - BtnHeight, ItemsRectf.Y, BtnHeight, BtnHeight);
            OkButton.ReSize(OkButtonRectf);

            // Keeps the switch as wide as its item count times the button height, so it stays
            // centered the same way as in LoadContent.
            float FullWidth = SwitchFuncButtons.LstTextItems.Count*BtnHeight;
            Rectanglef FunctionButtonsRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - FullWidth / 2, ItemsRectf.Y,
                FullWidth, BtnHeight);
            SwitchFuncButtons.ReSize(FunctionButtonsRectf);

            /*
            * Slider BrushAlphaValue
            */
            float SliderWidth = FullWidth;
            float SliderHeight = PlatformSpec.SliderHeight;
            // Each slider goes one slider height and one margin above the one before it, starting
            // one margin above ItemsRectf.Y.
            float ypos = PlatformSpec.ItemsMargin;
            Rectanglef BrushAlphaSliderRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2,
                ItemsRectf.Y - SliderHeight - ypos,
                SliderWidth, SliderHeight);
            SliderBrushAlpha.ReSize(BrushAlphaSliderRectf, false);
            /*
              * Slider HardnessValue
              */
            ypos += PlatformSpec.ItemsMargin + SliderHeight;
            Rectanglef HardnessSliderRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2,
                ItemsRectf.Y - SliderHeight - ypos,
                SliderWidth, SliderHeight);
            SliderHardness.ReSize(HardnessSliderRectf, false);
            /*
           * Slider BrushSizeValue
           */
            ypos += PlatformSpec.ItemsMargin + SliderHeight;
            Rectanglef BrushSizeSliderRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2,
                ItemsRectf.Y - SliderHeight - ypos,
                SliderWidth, SliderHeight);
            SliderBrushSize.ReSize(BrushSizeSliderRectf, false);

            /* 
         * Scale Layouts
         */
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);
        }

        /// <summary>
        /// Starts a scale animation and a translation animation with the same duration and delay.
        /// Once a disposing animation has started, later calls return early, so a close cannot be
        /// replaced.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc,
               float sFrom, float sTo, Vector2 tFrom, Vector2 tTo,
               float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing)
                return;
            if (isDispose)
                IsDisposing = true;

            // The component is made active even for a hide animation, so Update keeps advancing
            // the animation until it finishes.
            Enabled = true;
            Visible = true;

            TransformAnimation = new XNAAnimation.Vector2Animation();
            ScaleAnimation = new XNAAnimation.FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;
            IsComponentAnimation = true;
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }
        /// <summary>
        /// Called from Update while IsComponentAnimation is set. It advances the animations and
        /// rebuilds MatrixComponentAnimation, and when the translation ends it applies the hide and
        /// dispose flags.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float scale = 0;
                // scale stays 0 once the scale animation has finished. Later frames then fall to
                // the translation-only branch.
                if(ScaleAnimation.IsAnimation)
                    scale = ScaleAnimation.Update(gameTime);
                if (scale != 0) // scaleing
                {
                    var t = TransformAnimation.Update(gameTime);
                    // Moves the top-center of Rectf to the origin, scales there, moves it back,
                    // then adds the animated offset. With scale 0.8 the panel shrinks toward its
                    // top-center while it slides down.
                    MatrixComponentAnimation =
                         Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2),
                                                              -Rectf.Y, 0)) *
                         Matrix.CreateScale(new Vector3(scale, scale, 1)) *
                         Matrix.CreateTranslation(new Vector3((Rectf.X + Rectf.Width / 2),
                                                             Rectf.Y, 0)) *
                          Matrix.CreateTranslation(new Vector3(t.X, t.Y, 0));
                }
                else // translation
                {
                    // The Vector2 offset is widened with a z of 1.
                    MatrixComponentAnimation =
                        Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
                }
            }
            else
            {
                // The translation animation decides when the whole animation is over. The scale
                // animation is not checked here.
                IsComponentAnimation = false;
                if (IsHide)
                {
                    Enabled = false;
                    Visible = false;
                }
                // A dispose animation ends by removing the component and releasing its textures in
                // Unload.
                if (IsDispose)
                    Unload();
            }
        }

        /// <summary>
        /// Each control starts at scale 0 and offset (0, screen height − its Y), which puts its top
        /// at the bottom edge. It grows and rises to its place. In demo mode the OK button is not
        /// animated, so it stays hidden.
        /// </summary>
        void ComponentOpenAnimation()
        {
            //Func
            SwitchFuncButtons.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut,
                0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero,
                Duralation, Delay, false, false);
            //Slider
            SliderWhitenLevel.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut,
                0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderWhitenLevel.Rectf.Y), Vector2.Zero,
                Duralation, Delay, false, false);
            //Ok Button
            if (!IsDemo)
            OkButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut,
                    0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero,
                    Duralation, Delay, false, false);
            //Cancel Button
            CancelButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut,
                0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero,
                Duralation, Delay, false, false);
        }
        /// <summary>
        /// Hides and disposes every child, then this component itself. For example, with a screen
        /// height of 1920 and a control at Y 1500, the control slides down by 420 while it scales
        /// from 1 to 0.8.
        /// </summary>
        public void ComponentCloseAnimation() // For Parent
        {
            // Closing runs for 0.4, compared with Duralation of 1 for opening.
            float closeSpeed = 0.4f;
            //Func
            SwitchFuncButtons.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn,
                1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), closeSpeed,
                Delay, true, true);
            //Slider
            SliderWhitenLevel.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn,
                1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderWhitenLevel.Rectf.Y), closeSpeed,
                Delay, true, true);
            //Ok Button
            if (!IsDemo)
                OkButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn,
                     1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), closeSpeed,
                     Delay, true, true);
            else
                OkButton.Unload();
            //Cancel Button
            CancelButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn,
                   1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), closeSpeed,
                   Delay, true, true);
            // ImageMask
            ImageMaskView.FadeCloseAnimation();
            // Settings
            if (SwitchFuncButtons.SelectedIndex == 3)
            {
                // The Settings sliders are visible only in Settings, so only then do they animate
                // out, with dispose set.
                SettingCloseAnimation(true);
            }
            else
            {
                // Outside Settings the brush sliders are hidden, so they are unloaded immediately.
                SliderBrushSize.Unload();
                SliderHardness.Unload();
                SliderBrushAlpha.Unload();
            }
            // parent
            SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn,
                1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), closeSpeed,
                Delay, true, true);
        }
        /// <summary>
        /// Slides the three brush sliders up from below the screen, the same way
        /// ComponentOpenAnimation moves the main controls.
        /// </summary>
        void SettingOpenAnimation()
        {
            SliderBrushSize.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut,
                0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero,
                Duralation, Delay, false, false);
            SliderHardness.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut,
                0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), Vector2.Zero,
                Duralation, Delay, false, false);
            SliderBrushAlpha.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut,
                0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Vector2.Zero,
                Duralation, Delay, false, false);

        }
        /// <summary>
        /// Hides the brush sliders by shrinking them to 0.6 while they drop below the screen. They
        /// are disposed only when closing the whole component asks for it.
        /// </summary>
        void SettingCloseAnimation(bool isDispose = false)
        {
            float closeSpeed = 0.4f;
            SliderBrushSize.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn,
                1f, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), closeSpeed,
                Delay, true, isDispose);
            SliderHardness.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn,
                1f, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), closeSpeed,
                Delay, true, isDispose);
            SliderBrushAlpha.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn,
                1f, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), closeSpeed,
                Delay, true, isDispose);

        }

        /// <summary>
        /// Runs the close animation before the IsDisposing return, so the animation keeps moving
        /// after input handling stops.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (IsComponentAnimation)
                ComponentAnimation(gameTime);
            if (IsDisposing)
                return;
            #region whiteLevel
            // Values are read only while the slider is held or its thumb is easing. At other times
            // the fields keep the values they already hold.
            if (SliderWhitenLevel.IsTouchCaptured || SliderWhitenLevel.TAnimation.IsAnimation)
            {
                if (WhitenLevelValue != SliderWhitenLevel.Value)
                    SliderWhitenLevelChanged();
            }
            #endregion

            #region brushSize
            if (SliderBrushSize.IsTouchCaptured || SliderBrushSize.TAnimation.IsAnimation)
            {
                if (BrushSizeValue != SliderBrushSize.Value)
                    SliderBrushSizeChanged();
            }
            #endregion

            #region opacity
            if (SliderBrushAlpha.IsTouchCaptured || SliderBrushAlpha.TAnimation.IsAnimation)
            {
                // BrushAlphaValue keeps only the integer part. A fractional value such as 10.4
                // never equals it, so SetBrushAlpha is called again on each update while the
                // slider is active.
                if (BrushAlphaValue != SliderBrushAlpha.Value)
                    SliderBrushAlphaChanged();
            }
            #endregion
            #region hardness
            if (SliderHardness.IsTouchCaptured || SliderHardness.TAnimation.IsAnimation)
            {
                if (HardnessValue != SliderHardness.Value)
                    SliderHardnessChanged();
            }
            #endregion

            // Touch handling runs at most once for each new LoaddedEffects.TCollectionIndex, so
            // the same touch frame is not handled twice.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else // Touch Collection Are Tempary and Must Be Calc Every Frame and not in Every Updates
            {
                return;
            }

            TCollection = LoaddedEffects.TCollection;
            // Only in Settings mode, while no slider is showing the brush size, and when touches
            // are allowed.
            if (!ImageMaskView.IsShowBrushSize && !IsDontTouch && TCollection.Count > 0 &&
                ImageMaskView.PaintMode == PaintModes.Settings)
            {
                // A touch above the brush-size slider, the top of the Settings stack, leaves
                // Settings. It goes back to the tool in use before Settings was chosen.
                if (TCollection[0].Position.Y < SliderBrushSize.Rectf.Y - PlatformSpec.ItemsMargin)
                {
                    SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
                    return;
                }
            }
        }

        /// <summary>
        /// Sets IsApplyEffectInDraw so the next Draw renders the preview with the new intensity,
        /// and refreshes the banner text.
        /// </summary>
        private void SliderWhitenLevelChanged()
        {
            IsApplyEffectInDraw = true;
            WhitenLevelValue = SliderWhitenLevel.Value;
            PrepareDrawValues();
        }
        void PrepareDrawValues()
        {
            // The custom format puts a space before the rounded percentage. For example, 0.5 gives
            // " 50" after the localized label.
            DrawValues = StringLczWhiten + (WhitenLevelValue * 100).ToString(" 0");
            float imageScale = 1;
            FullTextSize = Font.MeasureString(DrawValues);
            // Scales the measured string so it is OnScreenTextHeight pixels tall. For example, a
            // height of 40 for a glyph height of 80 gives 0.5.
            TextScale = PlatformSpec.OnScreenTextHeight * imageScale / FullTextSize.Y;
            textSize = FullTextSize * TextScale;
            // Only the X of this half-size is used as the draw origin, so the text is centered on
            // Center.X and hangs down from its top.
            TextSizeOrigin = FullTextSize / 2;
        }
        #region Slider Brush Events

        /// <summary>
        /// While any brush slider is held, the mask view shows the brush size. Letting go hides it
        /// again.
        /// </summary>
        private void Slider_TouchCaptureFinished(object sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = false;
        }
        private void Slider_TouchCaptureStarted(object sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = true;
        }
        #endregion

        #region SliderWhitenLevel_Events
        /// <summary>
        /// When the drag ends, the live preview stops and the mask view is shown again.
        /// </summary>
        private void SliderWhitenLevel_TouchCaptureFinished(object sender, EventArgs e)
        {
            if (!ImageMaskView.IsStaticTexture)
            {
                SwitchFuncButtons.SetSelectedIndex(1);
                ImageMaskView.IsShowPreview = false;
            }

            IsDrawValues = false;
            IsApplyEffectInDraw = false;
            ImageMaskView.Enabled = true;
            ImageMaskView.Visible = true;
            // Redraws Text2DEff from the source with the final WhitenLevelValue. That is the
            // texture the mask view was constructed with.
            ApplyEffect(ref ImageMaskView.Text2DResultBackup);
            // With a static texture, the mask view is told to rebuild its layout so the new effect
            // shows.
            if (ImageMaskView.IsStaticTexture)
                ImageMaskView.IsUpdateLayout = true;
        }
        /// <summary>
        /// Hides the mask view, and from then on Draw renders the preview itself using DrawEffect.
        /// </summary>
        private void SliderWhitenLevel_TouchCaptureStarted(object sender, EventArgs e)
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

            // The crop is computed once, at the start of the drag. The mask view is hidden while
            // the drag lasts, so its position does not change.
            CalcSourceRect();

            IsApplyEffectInDraw = true;
            ImageMaskView.Enabled = false;
            ImageMaskView.Visible = false;
        }
        #endregion

        /// <summary>
        /// Hardness and size go to the mask view together, so a change to either one keeps the
        /// other.
        /// </summary>
        private void SliderBrushSizeChanged()
        {
            BrushSizeValue = SliderBrushSize.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }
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
        /// Handles items that invert the mask, clear it to black, or clear it to white. When
        /// LastSelectedIndex is 0 it stays 0, so Move is still remembered.
        /// </summary>
        void SwitchMaskButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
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
        /// Moves the mask view between the Move, Paint, Eraser and Settings modes.
        /// </summary>
        void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            // When leaving Settings, its sliders drop away but are not disposed, so they can open
            // again.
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
                case 3:
                    // LastSelectedIndex is left as it is here. It keeps the tool that Update
                    // returns to when the user taps above the Settings sliders.
                    ImageMaskView.PaintMode = PaintModes.Settings;
                    SettingOpenAnimation();
                    break;
            }
        }

        /// <summary>
        /// Resets the painted result to black and asks the mask view to rebuild its layout on the
        /// next draw. In demo mode it also marks the demo as finished.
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
        /// Discards the painted result, then closes the whole component.
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            ImageMaskView.ClearResult(Color.Black);
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }

        private void OkButton_Clicked(object sender, EventArgs e)
        {
            // Commits the painted result before the close animation starts.
            ImageMaskView.SaveResult();
            OkButton.Clicked -= OkButton_Clicked;

            ComponentCloseAnimation();
        }

        /// <summary>
        /// The preview is drawn before the banner, so the banner text stays on top. base.Draw comes
        /// last.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (IsApplyEffectInDraw)
                DrawEffect();
            if (IsDrawValues)
            {
                // The banner spans the full screen width from ItemsRectf's left edge, with the
                // height of the scaled text.
                DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y),
                    new Vector2(PlatformSpec.RealResolution.Width, textSize.Y));
                DrawText(DrawValues, new Vector2(Center.X, ItemsRectf.Y + 5 * PlatformSpec.Scale),
                    PlatformSpec.OnScreenTextHeight * 2, TextScale, TextSizeOrigin);
            }
            base.Draw(gameTime);
        }
        void DrawRect(Vector2 pos, Vector2 size)
        {
            // Whole Screen
            float FullWidth = size.X;
            float Height = size.Y;
            // The 1×1 white texture is scaled into a filled rectangle 10 scaled pixels taller than
            // the text.
            Vector2 textureSizeScale = new Vector2(FullWidth, Height + 10 * PlatformSpec.Scale);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2dPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0, Vector2.Zero, textureSizeScale, SpriteEffects.None, 0);
            SBatch.End();
        }
        void DrawText(string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
        {
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            // The layer depth is 1. Immediate mode draws in call order anyway, so the depth does
            // not decide order here.
            SBatch.DrawString(Font, value, pos,
                PlatformSpec.OnScreenTextColor, 0f, new Vector2(textOrigin.X, 0), textScale,
                SpriteEffects.None, 1f);
            SBatch.End();
        }
        /// <summary>
        /// Renders Text2DSource into Text2DEff. It clears the target first so nothing of the last
        /// result is left, then switches back to the back buffer.
        /// </summary>
        void ApplyEffect(ref Texture2D text2d)
        {
            GraphicsDevice.SetRenderTarget(Text2DEff);
            GraphicsDevice.Clear(Color.Transparent);
            if (!IsLookUpEffect)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                LoaddedEffects.Whiten.CurrentTechnique.Passes[0].Apply();
                SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
                SBatch.End();
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                // The look-up texture maps colors, intensity is the current whiten level, and the
                // 1×1 white Text2dPoint is the mask.
                LoaddedEffects.LookupEffect.Parameters["LookUpTexture"].SetValue(LookUpTexture);
                LoaddedEffects.LookupEffect.Parameters["intensity"].SetValue(WhitenLevelValue);
                LoaddedEffects.LookupEffect.Parameters["inputTextureMask"].SetValue(Text2dPoint);
                LoaddedEffects.LookupEffect.CurrentTechnique.Passes[0].Apply();
                SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
                SBatch.End();
            }
            GraphicsDevice.SetRenderTarget(null);
        }
        /// <summary>
        /// Finds which part of the backup texture is visible on screen and where it starts.
        /// Negative sprite offsets become texture crops, and positive offsets stay screen offsets.
        /// </summary>
        void CalcSourceRect()
        {

            var text2d = ImageMaskView.Text2DResultBackup;
            // A sprite pushed left or up by p pixels at scale s starts the crop at p / s. For
            // example, X −200 at scale 2 gives posX 100.
            float posX = ImageMaskView.SpritePos.X > 0 ? 0 : -ImageMaskView.SpritePos.X / ImageMaskView.SpriteScale;
            float posY = ImageMaskView.SpritePos.Y > 0 ? 0 : -ImageMaskView.SpritePos.Y / ImageMaskView.SpriteScale;

            // The visible width in texture pixels is capped at the texture width. For example,
            // with width 1080 at scale 2 the result is 540, and a 500-wide texture caps it at 500.
            float w = Rectf.Width / ImageMaskView.SpriteScale;
            float h = Rectf.Height / ImageMaskView.SpriteScale;
            if (w > text2d.Width) w = text2d.Width;
            if (h > text2d.Height) h = text2d.Height;
            // Math.Round rounds halves to even. For example, posX 100.5 becomes 100, and dx is
            // then −0.5.
            int px = (int)Math.Round(posX);
            int py = (int)Math.Round(posY);
            float dx = px - posX;
            float dy = py - posY;

            SourceRect = new Rectangle(px, py, (int)Math.Round(w), (int)Math.Round(h));
            // The sprite position is clamped to 0 or more, and the rounding remainder is then
            // added back.
            SpritePos = new Vector2(ImageMaskView.SpritePos.X < 0 ? 0 : ImageMaskView.SpritePos.X,
                ImageMaskView.SpritePos.Y < 0 ? 0 : ImageMaskView.SpritePos.Y);
            SpritePos += new Vector2(dx, dy);

        }
        /// <summary>
        /// The preview is built in three passes: the uncropped original, then the same crop through
        /// the look-up effect masked by the painted strokes, then the background strip over the
        /// control area.
        /// </summary>
        void DrawEffect()
        {
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            var Text2dOrig = ImageMaskView.Text2DResultBackup;
            // Draws the plain image first, so areas outside the paint mask show the original.
            SBatch.Draw(Text2dOrig, SpritePos + Rectf.Location, SourceRect, Color.White, 0,
                Vector2.Zero, ImageMaskView.SpriteScale, SpriteEffects.None, 0);
            SBatch.End();
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            LoaddedEffects.LookupEffect.Parameters["LookUpTexture"].SetValue(LookUpTexture);
            LoaddedEffects.LookupEffect.Parameters["intensity"].SetValue(WhitenLevelValue);
            // The painted mask limits the whitening to where the user has painted.
            LoaddedEffects.LookupEffect.Parameters["inputTextureMask"].SetValue(ImageMaskView.PaintView.RT2dPaintBackup);
            LoaddedEffects.LookupEffect.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(Text2dOrig, SpritePos + Rectf.Location, SourceRect, Color.White, 0,
                Vector2.Zero, ImageMaskView.SpriteScale, SpriteEffects.None, 0);
            SBatch.End();

            // The background strip covers any part of the scaled preview that reaches below the
            // control strip's top.
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Rt2dBgClip, BgPos, null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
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
        /// Takes this component out of the game and disposes the textures it created. It runs when
        /// a disposing close animation ends.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            // Removed before Dispose, so the component is not updated or drawn again.
            Game.Components.Remove(this);
            if (TransformAnimation != null)
                TransformAnimation.Unload();
            if (ScaleAnimation != null)
                ScaleAnimation.Unload();

            Text2dPoint.Dispose();
            Text2dPoint = null;
            LookUpTexture.Dispose();
            LookUpTexture = null;
            // Rt2dBgClip is checked for null here; Text2dPoint and LookUpTexture are not.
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

    }
}
