/*
 * Provides an image-editing overlay: a solid colour layer sits under the source texture, and the
 * two are blended through a mask that a tilt-shift shader builds from two draggable points and
 * width and feather values. The result is shown inside a rectangle above a row of child controls.
 * LoadContent builds the child buttons, two ruler sliders and a colour picker, then creates three
 * render targets: the mask, the colour layer at mask resolution, and the on-screen composite.
 * Update polls the children and touch input and only raises dirty flags; Draw consumes those flags
 * in the order colour layer, mask, composite, because the composite samples the other two. OK
 * writes the full-resolution blend back into the source texture before the close animations run,
 * and Unload, reached when the closing fade or transform animation ends, releases the textures
 * this component created.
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
    /// Rectangles handed to the constructor and to ReSize are in unscaled layout units; once
    /// LoadComponents has run, Rectf and ItemsRectf hold PlatformSpec.Scale-multiplied values, and
    /// GetRectf converts back.
    /// </summary>
    public class VignetteComp : DrawableGameComponent
    {
        /// <summary>
        /// Both start hidden and disabled, are registered in Game.Components, and their Clicked
        /// handlers start the close sequence.
        /// </summary>
        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }

        /// <summary>
        /// Shared SpriteBatch taken from Game.Services in LoadContent; if no such service exists it
        /// stays null and the first draw call throws NullReferenceException.
        /// </summary>
        SpriteBatch SBatch;

        /// <summary>
        /// Composite shown on screen, sized to ImageBgRectf; recreated by every non-animated ReSize
        /// and read back pixel by pixel by GetColorFromCanvas.
        /// </summary>
        RenderTarget2D RT2dControl;
        /// <summary>
        /// Solid fill of SelectedColor at mask resolution, redrawn by UpdateEffect.
        /// </summary>
        RenderTarget2D RT2dEff;
        /// <summary>
        /// Output of the tilt-shift effect, sized by PrepareMask so its longer side is
        /// PaintViewMaxSize; passed to EffMask as inputTexture.
        /// </summary>
        RenderTarget2D Rt2dMask;

        /// <summary>
        /// Loaded from content and used both as the on-image point marker and as the icon of
        /// BtnHidePoints.
        /// </summary>
        Texture2D Rt2dTShiftIndicator;
        Texture2D Text2DSource;
        Texture2D Text2DFade;
        /// <summary>
        /// One opaque white pixel (every bit of -1 set), tinted by the draw colour to paint solid
        /// fills.
        /// </summary>
        Texture2D Text2DPoint;

        Effect EffMask, EffTiltShiftMask;
        Effect EffFade;

        UIButtonView BtnBeforeAfter;
        ColorPickerComp ColorPicker;
        UIButtonView BtnHidePoints;
        UIRulerSlider RulerSliderWidth;
        UIRulerSlider RulerSliderFeather;

        /// <summary>
        /// Bounds for the slider label lists; the start is inclusive and the end exclusive, so the
        /// width list holds 5 to 100 (96 entries) and the feather list 10 to 100 (91 entries).
        /// </summary>
        int rulerWidthStart = 5;
        int rulerWidthEnd = 101;
        int rulerFeatherStart = 10;
        int rulerFeatherEnd = 101;

        /// <summary>
        /// Multiplies by π/180, so 180 returns π and 90 returns about 1.5708.
        /// </summary>
        public float ConvertToRadian(float degree)
        {
            return (degree) * (float)(Math.PI / 180.0);
        }

        /// <summary>
        /// Last raw slider readings; Update compares them with the sliders to detect a change.
        /// Until the first change, LoadComponents hands these same 0.5 defaults straight to the
        /// shader.
        /// </summary>
        float WidthValue = 0.5f;
        float FeatherValue = 0.5f;

        /// <summary>
        /// Duration in seconds and delay of the children's opening slide-in; Delay defaults to 0.
        /// </summary>
        float Duralation = 1f;
        float Delay;

        /// <summary>
        /// IsDemo must be set before LoadContent, because LoadComponents reads it for the colour
        /// picker and the open and close animations read it to decide how OkButton is handled.
        /// Clean sets IsDemoFinished only in demo mode.
        /// </summary>
        public bool IsDemoFinished;
        public bool IsDemo;

        /// <summary>
        /// Starts at the platform maximum; PrepareMask lowers it to the image's longer side when
        /// both image sides are smaller.
        /// </summary>
        float PaintViewMaxSize = PlatformSpec.PaintViewMaxSize;

        /// <summary>
        /// Setting true also drops any touch capture, and while it is true Update returns before
        /// touches reach HandleInput.
        /// </summary>
        public bool IsDontTouch
        {
            get => _IsDontTouch;
            set
            {
                _IsDontTouch = value;
                if (_IsDontTouch) IsTouchCaptured = false;
            }
        }
        bool _IsDontTouch;

        /// <summary>
        /// Inner margin in unscaled units between Rectf and ItemsRectf; read by LoadComponents and
        /// ReSize.
        /// </summary>
        public Margin Padding = new Margin(30f, 30f, 30f, 30f);

        /// <summary>
        /// Set by ComponentAnimation and passed as the SpriteBatch transform in Draw while
        /// IsComponentAnimation is true.
        /// </summary>
        public Matrix MatrixComponentAnimation = Matrix.Identity;
        public bool IsComponentAnimation = false;
        
        /// <summary>
        /// Read once in LoadContent; when true the component opens with FadeOpenAnimation.
        /// </summary>
        public bool IsInitWithFadeAnimation = false;

        /// <summary>
        /// Becomes true through FadeCloseAnimation or a disposing SetMatrixAnimation; from then on
        /// Update only advances animations, and further SetMatrixAnimation calls are ignored.
        /// </summary>
        public bool IsDisposing { get; private set; } = false;
        /// <summary>
        /// When true, Unload also disposes the source texture passed to the constructor.
        /// </summary>
        public bool IsDisposeSourceAfterUnload = false;

        /// <summary>
        /// Progress handed to the fade shader: FadeOpenAnimation drives it from 1 to 0,
        /// FadeCloseAnimation from 0 to 1.
        /// </summary>
        float Fade = 1f;

        //Component Transform Animation Vars

        Sizef WindowSize;
        Vector2 ScreenCenter;

        /// <summary>
        /// Created anew by each SetMatrixAnimation call; null until the first call, which is why
        /// Unload checks before unloading them.
        /// </summary>
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;

        /// <summary>
        /// Flags from the last SetMatrixAnimation call, applied when the slide animation ends.
        /// </summary>
        bool IsHide;
        bool IsDispose;

        public Color ControlBgColor = Color.Transparent;
        public Color BgColor = Color.Transparent;

        /// <summary>
        /// True from a first touch inside ImageBgRectf until release; while true, the touch keeps
        /// being handled even after it leaves that area.
        /// </summary>
        public bool IsTouchCaptured { get; private set; }

        /// <summary>
        /// Tilt-shift control points in source-image pixels, clamped to the image bounds while
        /// dragged.
        /// </summary>
        Vector2 StartPos = Vector2.Zero;
        Vector2 EndPos = Vector2.Zero;
        /// <summary>
        /// Colour of the layer under the image; synchronised from ColorPicker.SelectedColor in
        /// Update.
        /// </summary>
        Color SelectedColor = Color.Black;

        /// <summary>
        /// Top-left of the scaled image within ImageBgRectf, kept in range by CheckDrawableArea.
        /// </summary>
        Vector2 SpritePos;
        /// <summary>
        /// Set once two or more touches are down and cleared only when all are lifted; while it is
        /// set, single-finger moves do not drag points.
        /// </summary>
        bool IsMultiTouchStarted;

        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }

        /// <summary>
        /// Scales at which the image exactly fills the width or the height of ImageBgRectf;
        /// CheckDrawableArea compares SpriteScale with them per axis.
        /// </summary>
        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        /// <summary>
        /// Image size at MinScale, the scale that fits the whole image inside.
        /// </summary>
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }

        /// <summary>
        /// Lower zoom bound set by UpdateImageScale; the upper bound is MinScale times MaxScale.
        /// </summary>
        public float MinScale;
        public float MaxScale = PlatformSpec.MaxScale;
        public float FadeAnimDuralation = 0.4f;


        /// <summary>
        /// Last pinch factor from PinchZoom, forced to 1 when SpriteScale hits a bound.
        /// </summary>
        public float ScaleFactor { get; private set; }
        public float SpriteScale { get; private set; }

        /// <summary>
        /// Dirty flags raised by input and state changes and cleared by Draw, which then rebuilds
        /// the matching render target.
        /// </summary>
        public bool IsUpdateLayoutInDraw { get; private set; }
        public bool IsUpdateEffectInDraw { get; private set; }
        public bool IsUpdateTiltShiftInDraw { get; private set; }

        /// <summary>
        /// Last seen LoaddedEffects.TCollectionIndex; starting at -1 lets the first Update handle
        /// touches.
        /// </summary>
        int TCollectionIndex = -1;

        /// <summary>
        /// Only stores the rectangle and the texture; all graphics resources are created in
        /// LoadContent.
        /// </summary>
        public VignetteComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            this.Rectf = rect;
            this.Text2DSource = text2DSource;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Needs Text2DSource and a SpriteBatch service. Children are laid out first, because the
        /// image area, the composite target and the image fit all depend on ComponentsStartY and
        /// the scaled rectangles.
        /// </summary>
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DPoint.SetData(new int[] { -1 });

            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1,1);
            Text2DFade.SetData(new int[] { 0 });

            EffMask = LoaddedEffects.Mask;
            EffTiltShiftMask = LoaddedEffects.TiltShift;

            OriginSource = new Vector2(Text2DSource.Width / 2f, Text2DSource.Height / 2f);
            XnaHelper.LoadTexture(out Rt2dTShiftIndicator, "Content/ScaleFrame/ScaleFrame.png");

            // Makes the marker's longer side ScaleSFrameSize pixels: a 64×32 texture with a size
            // of 48 gives 0.75.
            IndicatorScale = PlatformSpec.ScaleSFrameSize / Math.Max(Rt2dTShiftIndicator.Width, Rt2dTShiftIndicator.Height);
            IndicatorOrigin = new Vector2(Rt2dTShiftIndicator.Width / 2f, Rt2dTShiftIndicator.Height / 2f);


            LoadComponents();

            // The image area runs from the items origin down to one margin above the control row;
            // ComponentsStartY is unscaled, hence the multiplication by Scale.
            ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);

            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);


            // Screen positions where the composite is drawn; GetColorFromCanvas subtracts
            // Rectf_Location from touches.
            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);

            float w = (PlatformSpec.RealResolution.Width);
            ScreenCenter = new Vector2(ImageBgRectf.Width / 2f + ImageBgRectf.X, ImageBgRectf.Height / 2f + ImageBgRectf.Y);

            float width = PlatformSpec.RealResolution.Width;
            // Fits and centres the image inside ImageBgRectf, setting MinScale and the starting
            // SpriteScale.
            UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);

            InitPointPos();

            FAnimationForFade = new FloatAnimation();
            FAnimationForFade.Finished += FAnimationForFade_Finished;

            V4AnimationForResize = new Vector4Animation();

            // Creates the mask and colour-layer targets and raises their dirty flags, so the first
            // Draw fills them before composing.
            PrepareMask();

            IsUpdateEffectInDraw = true;

            if (IsInitWithFadeAnimation) { FadeOpenAnimation(); }

            base.LoadContent();
        }

        /// <summary>
        /// Places both points on the image's centre line at one third and two thirds of its longer
        /// side. For 600×900 they are (300,300) and (300,600); for 900×600 or a square image they
        /// lie on the horizontal centre line.
        /// </summary>
        void InitPointPos()
        {
            float x, y;
            if (Text2DSource.Height > Text2DSource.Width)
            {
                x = Text2DSource.Width / 2f;
                y = Text2DSource.Height / 3f;
                StartPos = new Vector2(x, y);
                EndPos = new Vector2(x, y * 2f);
            }
            else
            {
                x = Text2DSource.Width / 3f;
                y = Text2DSource.Height / 2f;
                StartPos = new Vector2(x, y);
                EndPos = new Vector2(x * 2f, y);
            }
        }

        /// <summary>
        /// Sizes the mask and colour layer to the image's aspect with the longer side at
        /// PaintViewMaxSize. An 800×600 image below the limit lowers it to 800 and gives 800×600; a
        /// 1200×3000 image with a limit of 1000 gives rate 2.5 and 400×1000. Casting to int drops
        /// fractions.
        /// </summary>
        void PrepareMask()
        {
            float w = Text2DSource.Width;
            float h = Text2DSource.Height;
            float rate = 0f;

            // The lowered value stays in the field for the life of the component.
            if (w < PaintViewMaxSize && h < PaintViewMaxSize)
            {
                PaintViewMaxSize = (float)Math.Max(w, h);
            }

            Sizef newMaskSize;

            if (h > w)
            {
                rate = h / w;
                newMaskSize = new Sizef(PaintViewMaxSize / rate, PaintViewMaxSize);
            }
            else
            {
                rate = w / h;
                newMaskSize = new Sizef(PaintViewMaxSize, PaintViewMaxSize / rate);
            }

            float maxSize = Math.Max(newMaskSize.Width, newMaskSize.Height);

            Rt2dMask = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)newMaskSize.Width, (int)newMaskSize.Height, RenderTargetUsage.DiscardContents);
            RT2dEff = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)newMaskSize.Width, (int)newMaskSize.Height, RenderTargetUsage.DiscardContents);

            IsUpdateEffectInDraw = true;
            IsUpdateTiltShiftInDraw = true;
        }

        /// <summary>
        /// Top of the control row in unscaled units, set by LoadComponents and reused by ReSize.
        /// </summary>
        float ComponentsStartY;

        /// <summary>
        /// Lays out the children in unscaled units, registers them with the game and wires their
        /// events, then scales this component's own rectangles.
        /// </summary>
        void LoadComponents()
        {
            // ItemsRectf is Rectf shrunk by Padding on each side.
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            var height = PlatformSpec.PanelHeight;
            var sliderHeight = PlatformSpec.SliderHeight;
            var colorViewHeight = PlatformSpec.PanelHeight;
            var margin = PlatformSpec.ItemsMargin;
            var cornerRadius = PlatformSpec.ItemsCornerRadius;

            // Colour picker height: the panel height, or 1.5 times that off desktop.
            var colorViewMult = height;

            if (!PlatformSpec.IsDesktop) colorViewMult *= 1.5f;
            // Reserves room at the bottom for two margins, the control row and the colour picker.
            ComponentsStartY =
                ItemsRectf.Y + ItemsRectf.Height - ((margin * 2f) + height + colorViewMult);

            // X is shifted left of ItemsRectf by half the button height times the corner radius.
            var cancelButtonRect =
                new Rectanglef(ItemsRectf.X + (-height / 2f) * cornerRadius,
                 ComponentsStartY, height, height);

            CancelButton = new UIButtonView(base.Game, cancelButtonRect,
                SwitchModes.TouchPoint, "Content/ComponentIcons/Cancel.png")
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
            CancelButton.Initialize();
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            CancelButton.DrawOrder = 101;
            // Adding to Game.Components makes the game call the child's Update and Draw every
            // frame.
            base.Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;

            var okButtonRect =
                new Rectanglef((ItemsRectf.X + ItemsRectf.Width) - height,
                 ComponentsStartY, height, height);

            OkButton = new UIButtonView(base.Game, okButtonRect,
                SwitchModes.TouchPoint, "Content/ComponentIcons/Ok.png")
            {
                CornerRadius = cornerRadius,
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
            OkButton.DrawOrder = 102;
            base.Game.Components.Add(OkButton);
            OkButton.Clicked += OkButton_Clicked;

            // Splits the gap between the two buttons into two equal sliders separated by three
            // margins. With the cancel button ending at 100, OK starting at 500 and a margin of
            // 10, each slider is (500 - 130) / 2 = 185 wide, spanning 110 to 295 and 305 to 490.
            var rulerSlidersW = (okButtonRect.X - (cancelButtonRect.X + cancelButtonRect.Width + (margin * 3f))) / 2f;

            var widthRulerSliderRect = new Rectanglef(cancelButtonRect.X + cancelButtonRect.Width + margin,
                ComponentsStartY, rulerSlidersW, height);

            List<string> list1 = new List<string>();
            // Labels are the integer strings of the range; the change handlers read the slider's
            // Value, not these strings.
            for (int i = rulerWidthStart; i < rulerWidthEnd; i++)
            {
                list1.Add(i.ToString());
            }

            RulerSliderWidth = new UIRulerSlider(base.Game, widthRulerSliderRect, list1, "Content/ComponentIcons/Feather_1.png", "Content/ComponentIcons/Feather_2.png",
                45)
            {
                FullText = "1",
                TextCenter = 1,
                BorderThickness = 1f * PlatformSpec.Scale,
                CornerRadius = 0.7f,
                MaxDuralation = 1.5f,
                LoadingAnimMaxDuralation = 0.7f,
                IconMargin = 8f*PlatformSpec.Scale,
                RulerLineWidth = 1f* PlatformSpec.Scale,
                IconScale = 0.7f,
                ItemLeftMargin = 0f * PlatformSpec.Scale,
                Padding = new Margin(0,0,3f,3f,PlatformSpec.Scale),
                ItemSize = new Sizef(widthRulerSliderRect.Width/ 31.5f, widthRulerSliderRect.Height / 1.65f,PlatformSpec.Scale),
                SliderSelectMode = SliderSelectModes.OnlyAnimationNear,
                GradientColor = Color.Black,
                BorderColor = PlatformSpec.UIBorderColor,
                ControlBgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                RulerColor = PlatformSpec.UITextColor,
                CenterIndicatorColor = Color.Red,
            };
            RulerSliderWidth.Initialize();
            base.Game.Components.Add(RulerSliderWidth);

            // Placed one margin to the right of the width slider, on the same row.
            var featherRulerSliderRect = new Rectanglef(widthRulerSliderRect.X + widthRulerSliderRect.Width + margin,
                ComponentsStartY, rulerSlidersW, height);

            List<string> list2 = new List<string>();
            for (int i = rulerFeatherStart; i < rulerFeatherEnd; i++)
            {
                list2.Add(i.ToString());
            }

            // ItemSize is taken from the width slider's rectangle, which has the same size as this
            // one.
            RulerSliderFeather = new UIRulerSlider(base.Game, featherRulerSliderRect, list2,
                "Content/ComponentIcons/Feather_3.png", "Content/ComponentIcons/Feather_4.png", 40)
            {
                FullText = "1",
                TextCenter = 1,
                BorderThickness = 1f * PlatformSpec.Scale,
                CornerRadius = 0.7f,
                MaxDuralation = 1.5f,
                LoadingAnimMaxDuralation = 0.7f,
                IconMargin = 8f * PlatformSpec.Scale,
                RulerLineWidth = 1f * PlatformSpec.Scale,
                IconScale = 0.7f,
                ItemLeftMargin = 0f * PlatformSpec.Scale,
                Padding = new Margin(0, 0, 3f, 3f,PlatformSpec.Scale),
                ItemSize = new Sizef(widthRulerSliderRect.Width / 31.5f, widthRulerSliderRect.Height / 1.65f, PlatformSpec.Scale),
                SliderSelectMode = SliderSelectModes.OnlyAnimationNear,
                GradientColor = Color.Black,
                BorderColor = PlatformSpec.UIBorderColor,
                ControlBgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                RulerColor = PlatformSpec.UITextColor,
                CenterIndicatorColor = Color.Red,
            };
            RulerSliderFeather.Initialize();
            base.Game.Components.Add(RulerSliderFeather);


            // One margin below the control row, centred horizontally in ItemsRectf.
            float colorPickerY = ComponentsStartY + height + PlatformSpec.ItemsMargin; ;
            var colorPickerW = PlatformSpec.GetScaledSizeIfDemo(200f);
            if (PlatformSpec.IsDesktop) colorPickerW = PlatformSpec.GetScaledSizeIfDemo(250f);

            var colorPickerRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2f - colorPickerW / 2f, colorPickerY,
                colorPickerW, colorViewMult);

            ColorPicker = new ColorPickerComp(Game, colorPickerRect)
            {
                IsShowValues = PlatformSpec.IsDesktop || (!IsDemo && PlatformSpec.IsBigScreen),
            };
            ColorPicker.DrawOrder = 105;
            ColorPicker.Initialize();
            Game.Components.Add(ColorPicker);
            // Initial selection, also restored by Clean.
            ColorPicker.SelectColor(100f, 0f, 0f);
            // Capture events switch Update into reading the picked colour from the composite under
            // the finger.
            ColorPicker.TouchCaptureStarted += ColorPicker_TouchCaptureStarted;
            ColorPicker.TouchCaptureFinished += ColorPicker_TouchCaptureFinished;


            // Square button in the top-right corner of Rectf, inset by one margin.
            var btnBeforeAfterRect = new Rectanglef(
                (Rectf.X + Rectf.Width) - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin),
                Rectf.Y + PlatformSpec.ItemsMargin, PlatformSpec.BeforeAfterButtonSize,
                PlatformSpec.BeforeAfterButtonSize);

            BtnBeforeAfter = new UIButtonView(base.Game, btnBeforeAfterRect,
              SwitchModes.TouchPoint, "Content/ComponentIcons/BeforeAfter.png")
            {
                CornerRadius = 1f,
                BorderThickness = 1f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };

            BtnBeforeAfter.Initialize();
            base.Game.Components.Add(BtnBeforeAfter);
            // While this button is held, UpdateLayout draws the source without the mask effect and
            // without markers; both capture edges request a redraw.
            BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCaptureStarted;
            BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCaptureFinished;
            BtnBeforeAfter.DrawOrder = 300;
            // Second square directly under the first, one margin apart.
            var btnBeforeAfterRect2 = new Rectanglef(
                (Rectf.X + Rectf.Width) - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin),
                Rectf.Y + PlatformSpec.BeforeAfterButtonSize + (PlatformSpec.ItemsMargin * 2f),
                PlatformSpec.BeforeAfterButtonSize,
                PlatformSpec.BeforeAfterButtonSize);

            BtnHidePoints = new UIButtonView(base.Game, btnBeforeAfterRect2, Rt2dTShiftIndicator, "")
            {
                CornerRadius = 1f,
                BorderThickness = 1f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };

            BtnHidePoints.Initialize();
            base.Game.Components.Add(BtnHidePoints);
            // While this button is held, the point markers are left out of the composite.
            BtnHidePoints.TouchCaptureStarted += BtnHidePoints_TouchCaptureStarted;
            BtnHidePoints.TouchCaptureFinished += BtnHidePoints_TouchCaptureFinished;
            BtnHidePoints.DrawOrder = 301;

            // Child rectangles above were computed in unscaled units; from here on Rectf and
            // ItemsRectf are in scaled units.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            ComponentOpenAnimation();

            // Initial shader values; later values come from the slider handlers, which map slider
            // readings onto this parameter scale.
            EffTiltShiftMask.Parameters["lineColor"].SetValue(new Vector3(1, 1, 1));
            EffTiltShiftMask.Parameters["width"].SetValue(WidthValue);
            EffTiltShiftMask.Parameters["feather"].SetValue(FeatherValue);
        }

        /// <summary>
        /// Each child grows from scale 0 to 1 while sliding up from an offset equal to the distance
        /// between its top and the screen's bottom, so it starts at the bottom edge. OkButton is
        /// left out in demo mode.
        /// </summary>
        void ComponentOpenAnimation()
        {
            RulerSliderWidth.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                new Vector2(0f, PlatformSpec.RealResolution.Height - RulerSliderWidth.Rectf.Y),
                Vector2.Zero, Duralation, Delay);

            RulerSliderFeather.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                new Vector2(0f, PlatformSpec.RealResolution.Height - RulerSliderFeather.Rectf.Y),
                Vector2.Zero, Duralation, Delay);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                                new Vector2(0f, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                                Vector2.Zero, Duralation, Delay);
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                            new Vector2(0f, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                            Vector2.Zero, Duralation, Delay);

            ColorPicker.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f,
                new Vector2(0f, PlatformSpec.RealResolution.Height - ColorPicker.Rectf.Y),
                Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        /// Shrinks each child to 0.8 while sliding it off the bottom in 0.4 s, hiding and disposing
        /// it when done, then fades this component out. In demo mode OkButton, which was not
        /// animated in, is unloaded at once.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float d = 0.4f;

            RulerSliderWidth.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f,
                Vector2.Zero,
                new Vector2(0f, PlatformSpec.RealResolution.Height - RulerSliderWidth.Rectf.Y),
                d, Delay, isHide: true, isDispose: true);

            RulerSliderFeather.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f,
                Vector2.Zero,
                new Vector2(0f, PlatformSpec.RealResolution.Height - RulerSliderFeather.Rectf.Y),
                d , Delay, isHide: true, isDispose: true);

            BtnHidePoints.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f,
                Vector2.Zero,
                new Vector2(0f, PlatformSpec.RealResolution.Height - BtnHidePoints.Rectf.Y),
                d, Delay, isHide: true, isDispose: true);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f,
                                Vector2.Zero,
                                new Vector2(0f, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                                d, Delay,
                                isHide: true, isDispose: true);
            }
            else
            {
                OkButton.Unload();
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f,
                            Vector2.Zero,
                            new Vector2(0f, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                            d, Delay,
                            isHide: true, isDispose: true);

            BtnBeforeAfter.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f,
                Vector2.Zero,
                new Vector2(0f, PlatformSpec.RealResolution.Height - BtnBeforeAfter.Rectf.Y),
                d, Delay,
                isHide: true, isDispose: true);

            ColorPicker.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f,
                Vector2.Zero,
                new Vector2(0f, PlatformSpec.RealResolution.Height - ColorPicker.Rectf.Y),
                d, Delay,
                isHide: true, isDispose: true);

             // FadeCloseAnimation marks this component as disposing, and the fade's Finished
             // handler unloads it.
             FadeCloseAnimation();
        }

        /// <summary>
        /// While the picker is captured, Update samples the composite under the first touch.
        /// </summary>
        private void ColorPicker_TouchCaptureStarted(object sender, System.EventArgs e)
        {
            IsReadColor = true;
        }

        private void ColorPicker_TouchCaptureFinished(object sender, System.EventArgs e)
        {
            IsReadColor = false;
            ColorPicker.ColorPickerView.IsReadColorFromOutSide = false;
        }

        private void BtnBeforeAfter_TouchCaptureStarted(object sender, System.EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        private void BtnBeforeAfter_TouchCaptureFinished(object sender, System.EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        private void BtnHidePoints_TouchCaptureStarted(object sender, System.EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        private void BtnHidePoints_TouchCaptureFinished(object sender, System.EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Maps the slider reading onto the shader scale by adding 5 + (101 - 5 - 1) / 2 = 52.5, so
        /// a reading of 0 sends 0.525 and a reading of 10 sends 0.625. WidthValue keeps the raw
        /// reading for change detection.
        /// </summary>
        void RulerSliderWidthChanged()
        {
            var finalValue = rulerWidthStart + (((rulerWidthEnd - rulerWidthStart - 1)) / 2f) + RulerSliderWidth.Value;
            EffTiltShiftMask.Parameters["width"].SetValue(finalValue / 100f);
            WidthValue = RulerSliderWidth.Value;
            IsUpdateTiltShiftInDraw = true;
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Same mapping for feather with a base of 10 + 45 = 55: a reading of -10 sends 0.45.
        /// </summary>
        void RulerSliderFeatherChanged()
        {
            var finalValue = rulerFeatherStart + (((rulerFeatherEnd - rulerFeatherStart - 1)) / 2f) + RulerSliderFeather.Value;
            EffTiltShiftMask.Parameters["feather"].SetValue(finalValue / 100f);
            FeatherValue = RulerSliderFeather.Value;
            IsUpdateTiltShiftInDraw = true;
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// A colour change only needs the colour layer and the composite rebuilt; the mask is
        /// unaffected.
        /// </summary>
        void SelectedColorChanged()
        {
            IsUpdateEffectInDraw = true;
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Restores the initial points and colour, and the same slider positions 45 and 40 that
        /// were given at construction.
        /// </summary>
        public void Clean()
        {
            if (IsDemo) IsDemoFinished = true;

            InitPointPos();
            ColorPicker.SelectColor(100f, 0f, 0f);

            RulerSliderWidth.SelectValue(45f, true);
            RulerSliderFeather.SelectValue(40f, true);
        }


        /// <summary>
        /// Unsubscribing first makes further clicks during the close animation do nothing; nothing
        /// is saved on this path.
        /// </summary>
        private void CancelButton_Clicked(object sender, System.EventArgs e)
        {
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }

        /// <summary>
        /// Writes the result into the source texture before the controls animate away;
        /// unsubscribing keeps a second click from saving again.
        /// </summary>
        private void OkButton_Clicked(object sender, System.EventArgs e)
        {
            SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
        }

        /// <summary>
        /// Renders the mask. The points are converted to mask pixels, centred inside a square whose
        /// side is the mask's longer side, and normalised to that square. For an 800×600 mask the
        /// square is 800 and the offset (0,100), so mask position (266.7,300) becomes (0.333,0.5).
        /// The white pixel is stretched over that square, shifted back by the same offset, so its
        /// texture coordinates match the normalised points.
        /// </summary>
        public void UpdateTiltShiftMask()
        {
            //update mask effect

            Vector2 p1 = StartPos;
            Vector2 p2 = EndPos;
            // Keeps the two points distinct, so the shader never receives identical points.
            if (p1 == p2) p2 += new Vector2(3, 3);

            Sizef imageSize = new Sizef(Text2DSource.Width, Text2DSource.Height);
            Sizef maskSize = new Sizef(Rt2dMask.Width, Rt2dMask.Height);
            float rate;
            // Mask and image share an aspect ratio, so the width ratio serves both axes.
            rate = (maskSize.Width / imageSize.Width);
            p1 *= rate;
            p2 *= rate;

            var maxSize = Math.Max(Rt2dMask.Width, Rt2dMask.Height);
            Vector2 center = new Vector2((maxSize - Rt2dMask.Width) / 2f, (maxSize - Rt2dMask.Height) / 2f);
            p1 += center;
            p2 += center;

            GraphicsDevice.SetRenderTarget(Rt2dMask);
            GraphicsDevice.Clear(Color.Transparent);

            // Immediate mode keeps the pass applied below in effect for the Draw that follows.
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            EffTiltShiftMask.Parameters["point1"].SetValue(new Vector2(p1.X / maxSize, p1.Y / maxSize));
            EffTiltShiftMask.Parameters["point2"].SetValue(new Vector2(p2.X / maxSize, p2.Y / maxSize));
            EffTiltShiftMask.CurrentTechnique.Passes[0].Apply();

            SBatch.Draw(Text2DPoint,
                new Rectangle(-(int)center.X, -(int)center.Y,(int)maxSize,(int)maxSize),
                Color.White);
            SBatch.End();
            // Restores the back buffer as the render target.
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Area of the composite above the control row; touches can start only inside it, and it
        /// sets the size of RT2dControl.
        /// </summary>
        Rectanglef ImageBgRectf;

        /// <summary>
        /// Without animation, rebuilds the rectangles and the composite target for the new size
        /// (given in unscaled units) and refits the image, which resets zoom and pan. With
        /// animation, it interpolates from the current rectangle to the target over 0.5 s, and
        /// Update calls this method without animation on every frame of it.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
        {
            if (!animated)
            {
                Rectf = rectf.Scale(PlatformSpec.Scale);

                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

                RT2dControl?.Dispose();
                RT2dControl = null;
                // ComponentsStartY is not recomputed here, so the bottom of the image area still
                // follows the row laid out at load.
                ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);
                // A new target is created on each call, including every frame of an animated
                // resize.
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height,
                RenderTargetUsage.DiscardContents);

                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;

                var scale = SpriteScale;
                UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);
                IsUpdateLayoutInDraw = true;
            }
            else
            {
                var prevRectf = GetRectf();

                V4AnimationForResize.Init(
                   new Vector4(prevRectf.X, prevRectf.Y, prevRectf.Width, prevRectf.Height),
                   new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height),
                   Linear.EaseNone, 0.5f);
            }
        }

        /// <summary>
        /// Shows and enables the component and drives Fade from 1 to 0.
        /// </summary>
        public void FadeOpenAnimation()
        {
            base.Visible = true;
            base.Enabled = true;
            FAnimationForFade.Init(1f, 0.0f, Linear.EaseNone, FadeAnimDuralation);
        }

        Vector4Animation V4AnimationForResize;

        /// <summary>
        /// Enables the component so Update keeps advancing the fade, marks it disposing, and drives
        /// Fade from 0 to 1; the Finished handler then unloads it.
        /// </summary>
        public void FadeCloseAnimation()
        {
            base.Enabled = true;
            this.IsDisposing = true;
            FAnimationForFade.Init(0.0f, 1f, Linear.EaseNone, FadeAnimDuralation);
        }
        FloatAnimation FAnimationForFade;

        /// <summary>
        /// Fade ends at 0 after opening and at 1 after closing, so only a finished closing fade
        /// unloads the component.
        /// </summary>
        void FAnimationForFade_Finished(object sender, System.EventArgs e)
        {
            if (Fade > 0.5f) Unload();
        }

        /// <summary>
        /// Undoes the PlatformSpec.Scale applied to Rectf, giving the unscaled units that ReSize
        /// accepts.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale,
                Rectf.Y / PlatformSpec.Scale,
                Rectf.Width / PlatformSpec.Scale,
                Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Starts this component's own scale-and-slide animation. Calls are ignored once it is
        /// disposing; passing isDispose marks it disposing at once, so Update stops handling input
        /// while the animation runs, and Unload follows when it ends.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc,
            float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay,
            bool isHide = false, bool isDispose = false)
        {
            if (this.IsDisposing) return;
            if (isDispose) this.IsDisposing = true;

            base.Enabled = true;
            base.Visible = true;
            TransformAnimation = new Vector2Animation();
            ScaleAnimation = new FloatAnimation();
            this.IsHide = isHide;
            this.IsDispose = isDispose;

            this.IsComponentAnimation = true;
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, delay: delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, delay: delay);
        }

        /// <summary>
        /// Scales about the top-centre of Rectf: that point is moved to the origin, scaled, moved
        /// back, and the slide offset is added. When the scale animation is not running the scale
        /// reads 0 and only the slide is applied. Once the slide ends, the flags from
        /// SetMatrixAnimation hide or unload the component.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float scale = 0f;
                if (ScaleAnimation.IsAnimation) scale = ScaleAnimation.Update(gameTime);

                if (scale != 0)
                {
                    var transformPos = TransformAnimation.Update(gameTime);

                    MatrixComponentAnimation = Matrix.CreateTranslation(-(Rectf.X + Rectf.Width / 2f), -Rectf.Y, 0) *
                    Matrix.CreateScale(scale, scale, 1f) *
                    Matrix.CreateTranslation(Rectf.X + Rectf.Width / 2f, Rectf.Y, 0) *
                    Matrix.CreateTranslation(transformPos.X, transformPos.Y, 0);
                }
                else
                {
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1f));
                }
            }
            else
            {
                IsComponentAnimation = false;
                if (IsHide)
                {
                    base.Enabled = false;
                    base.Visible = false;
                }
                if (IsDispose) Unload();
            }
        }

        /// <summary>
        /// Animations advance before the disposing check, so closing animations finish even though
        /// the rest of the method is skipped.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (IsComponentAnimation) ComponentAnimation(gameTime);
            if (FAnimationForFade.IsAnimation) Fade = FAnimationForFade.Update(gameTime);
            if (this.IsDisposing) return;

            // Eyedropper mode: while the picker is captured and a touch exists, the colour under
            // that touch is read from the composite and pushed into the picker. Outside the
            // composite the picker's outside-read and touch block are cleared. Once every touch is
            // lifted the mode ends and the picked colour is applied.
            if (IsReadColor)
            {
                if (LoaddedEffects.TCollection.Count > 0)
                {
                    ColorPicker.ColorPickerView.ThumbOutsidePos = LoaddedEffects.TCollection[0].Position;
                    var color = GetColorFromCanvas();
                    if (color != null)
                    {
                        ColorPicker.ColorPickerView.IsReadColorFromOutSide = true;
                        ColorPicker.ColorPickerView.IsDontTouch = true;
                        var hsb = ((Color)color).ToHsb();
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
                    SelectedColorChanged();
                }
            }

            // Each frame of an animated resize rebuilds the layout at the interpolated rectangle.
            if (V4AnimationForResize.IsAnimation)
            {
                var rectf = V4AnimationForResize.Update(gameTime);
                ReSize(new Rectanglef(rectf.X, rectf.Y, rectf.Z, rectf.W), false);
            }

            // Slider values are polled only while a slider is dragged or animating.
            var rulerWidthSChange = RulerSliderWidth.IsTouchCaptured || RulerSliderWidth.TAnimation.IsAnimation;
            var rulerFeatherSChange = RulerSliderFeather.IsTouchCaptured || RulerSliderFeather.TAnimation.IsAnimation;

            if (rulerWidthSChange && WidthValue != RulerSliderWidth.Value)
            {
                RulerSliderWidthChanged();
            }
            if (rulerFeatherSChange && FeatherValue != RulerSliderFeather.Value)
            {
                RulerSliderFeatherChanged();
            }
            if (SelectedColor != ColorPicker.SelectedColor)
            {
                SelectedColor = ColorPicker.SelectedColor;
                SelectedColorChanged();
            }

            // Touches are processed once per change of the shared collection index; when it has
            // not changed, the rest, including base.Update, is skipped.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex) TCollectionIndex = LoaddedEffects.TCollectionIndex;
            else return;

            TCollection = LoaddedEffects.TCollection;

            // Lifting every finger releases the capture and ends multi-touch mode.
            if (TCollection.Count == 0)
            {
                IsTouchCaptured = false;
                IsMultiTouchStarted = false;
            }
            else if (TCollection.Count > 1) IsMultiTouchStarted = true;

            // Ignores touch when none are down, input is blocked, an overlay button is held, or an
            // uncaptured touch starts outside the image area.
            if (TCollection.Count == 0
                || IsDontTouch
                || BtnBeforeAfter.IsTouchCaptured
                || BtnHidePoints.IsTouchCaptured
                || ((!this.IsTouchCaptured && !ImageBgRectf.Contains(TCollection[0].Position))
            )) return;

            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();
            // No previous location means the touch has just been pressed.
            bool isFirstTouch = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
            bool isTouchEnded = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;

            // Only continued, captured touches whose previous state was Pressed or Moved count as
            // pressed.
            bool isPressed = !isFirstTouch && !isTouchEnded && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Moved || PrevLoc.State == TouchLocationState.Pressed);

            // A new press captures the touch, hides the overlay buttons and has HandleInput choose
            // the nearer point on the next move.
            if (isFirstTouch)
            {
                BtnBeforeAfter.Visible = false;
                BtnBeforeAfter.Enabled = false;

                BtnHidePoints.Visible = false;
                BtnHidePoints.Enabled = false;

                IsTouchCaptured = true;
                IsCalcDistance = true;
            }
            if (isTouchEnded)
            {
                BtnBeforeAfter.Visible = true;
                BtnBeforeAfter.Enabled = true;

                BtnHidePoints.Visible = true;
                BtnHidePoints.Enabled = true;

                IsTouchCaptured = false;
            }
            // Multi-touch mode reaches HandleInput even without a captured single touch.
            if (isPressed || IsMultiTouchStarted) HandleInput();

            base.Update(gameTime);
        }

        bool IsReadColor = false;

        /// <summary>
        /// Converts the first touch into composite pixels relative to where the composite is drawn,
        /// rounds to the nearest integer, and reads that single pixel back from the GPU. Returns
        /// null outside the target; callers must make sure a touch exists.
        /// </summary>
        public Color? GetColorFromCanvas()
        {
            var touchPos = new Vector2(LoaddedEffects.TCollection[0].Position.X - Rectf_Location.X, LoaddedEffects.TCollection[0].Position.Y - Rectf_Location.Y);

            int x = Convert.ToInt32(touchPos.X);
            int y = Convert.ToInt32(touchPos.Y);

            if (x >= 0 && x <= RT2dControl.Width - 1 && y >= 0 && y <= RT2dControl.Height - 1)
            {
                Rectangle r = new Rectangle(x, y, 1, 1);
                Color[] retrievedColor = new Color[1];
                RT2dControl.GetData(0, r, retrievedColor, 0, 1);
                return retrievedColor[0];
            }
            else
            {
                return null;
            }
        }

        TouchCollection TCollection;
        TouchLocation TouchLoc, PrevLoc;
        /// <summary>
        /// Set on each new press so that a drag chooses its point once, from the distances at its
        /// first move.
        /// </summary>
        bool IsCalcDistance = false;
        float DistanceStart = 0, DistanceEnd = 0;

        /// <summary>
        /// Counts touches in the Moved state; two make a pinch and one a drag. The prevPosition
        /// values hold each touch's movement since its previous location, not the previous position
        /// itself.
        /// </summary>
        void HandleInput()
        {
            TouchCollection collection = LoaddedEffects.TCollection;

            Vector2 position1 = Vector2.Zero;
            Vector2 position2 = Vector2.Zero;
            Vector2 prevPosition1 = Vector2.Zero;
            Vector2 prevPosition2 = Vector2.Zero;

            bool IsReady = false;
            GestureType type = GestureType.None;

            int touchCount = 0;
            for (int l = 0; l < collection.Count; l++) { if (collection[l].State == TouchLocationState.Moved) { touchCount += 1; } }

            if (touchCount == 2)
            {
                bool isFirstT1Available = collection[0].TryGetPreviousLocation(out var prevT1);
                bool isFirstT2Available = collection[1].TryGetPreviousLocation(out var prevT2);

                if (isFirstT1Available && isFirstT2Available)
                {
                    position1 = collection[0].Position;
                    position2 = collection[1].Position;
                    prevPosition1 = position1 - prevT1.Position;
                    prevPosition2 = position2 - prevT2.Position;
                    IsReady = true;
                    type = GestureType.Pinch;
                }
            }
            else if (touchCount == 1)
            {
                if (collection[0].TryGetPreviousLocation(out var prevT1))
                {
                    position1 = collection[0].Position;
                    prevPosition1 = position1 - prevT1.Position;
                    IsReady = true;
                    type = GestureType.HorizontalDrag;
                }
            }

            if (IsReady == true)
            {
                // Pinch: the zoom is clamped to the range MinScale to MinScale times MaxScale.
                // With MinScale 0.5 and MaxScale 4 the upper bound is 2; at SpriteScale 1.8 a
                // factor of 1.2 would give 2.16, so SpriteScale becomes 2 and the factor 1.
                // PinchZoom's translation delta is computed with the final factor and added to
                // SpritePos.
                if (IsMultiTouchStarted && type == GestureType.Pinch)
                {
                    var spriteScale = SpriteScale;

                    // Touch positions are shifted by -Rectf.X and -Rectf.Y before PinchZoom sees
                    // them.
                    Vector2 origin = new Vector2(-Rectf.X, -Rectf.Y);

                    ScaleFactor = PinchZoom.GetScaleFactor(position1 + origin, position2 + origin, prevPosition1, prevPosition2);

                    if (SpriteScale * ScaleFactor < MinScale)
                    {
                        SpriteScale = MinScale;
                        ScaleFactor = 1f;
                    }
                    else if (SpriteScale * ScaleFactor > MinScale * MaxScale)
                    {
                        SpriteScale = MinScale * MaxScale;
                        ScaleFactor = 1f;
                    }

                    Vector2 delta = PinchZoom.GetTranslationDelta(position1 + origin, position2 + origin,
                                    prevPosition1, prevPosition2, SpritePos, ScaleFactor);

                    SpriteScale *= ScaleFactor;
                    SpritePos += delta;
                }
                else if (type == GestureType.HorizontalDrag && !IsMultiTouchStarted)
                {
                    // Distances are measured in screen space from the finger to each point's
                    // on-screen position.
                    if(IsCalcDistance)
                    {
                        IsCalcDistance = false;
                        var pos = (SpritePos + new Vector2(Rectf.X, Rectf.Y));
                        DistanceStart = Vector2.Distance(position1, pos + StartPos * SpriteScale);
                        DistanceEnd = Vector2.Distance(position1, pos  + EndPos * SpriteScale);
                    }

                    // Dividing the screen movement by SpriteScale gives image pixels: a 10-pixel
                    // move at scale 0.5 moves the point 20 image pixels.
                    Vector2 imageScaledDelta = prevPosition1 / SpriteScale;

                    // On a tie the end point moves.
                    if (DistanceStart < DistanceEnd)
                    {
                        StartPos += imageScaledDelta;

                        if (StartPos.X < 0f) StartPos.X = 0f;
                        if (StartPos.Y < 0f) StartPos.Y = 0f;

                        if (StartPos.X > Text2DSource.Width)
                            StartPos.X = Text2DSource.Width;

                        if (StartPos.Y > Text2DSource.Height)
                            StartPos.Y = Text2DSource.Height;

                    }
                    else
                    {
                        EndPos += imageScaledDelta;

                        if (EndPos.X < 0f) EndPos.X = 0f;
                        if (EndPos.Y < 0f) EndPos.Y = 0f;

                        if (EndPos.X > Text2DSource.Width)
                            EndPos.X = Text2DSource.Width;

                        if (EndPos.Y > Text2DSource.Height)
                            EndPos.Y = Text2DSource.Height;
                    }

                    IsUpdateTiltShiftInDraw = true;
                    IsUpdateLayoutInDraw = true;
                    // Returns before CheckDrawableArea, because a drag does not move the image.
                    return;
                }

                // Reached after a pinch, and also when a one-finger move happens while multi-touch
                // mode lasts.
                CheckDrawableArea();
            }
        }

        /// <summary>
        /// On each axis, an image no larger than the area is kept inside it, and a larger one is
        /// kept covering it. With an area 400 wide and an image 1000 wide, FullScreenScaleWidth is
        /// 0.4; at scale 0.6 the sprite is 600 wide, so X = 50 is reset to 0, and X = -300, which
        /// ends at 300, moves by 100 to -200.
        /// </summary>
        void CheckDrawableArea()
        {
            float SpriteWidth = Text2DSource.Width * SpriteScale;
            float SpriteXPosEnd = SpritePos.X + SpriteWidth;

            if (SpritePos.X < 0f && SpriteScale <= FullScreenScaleWidth) SpritePos.X = 0f;
            else if (SpriteXPosEnd > ImageBgRectf.Width && SpriteScale <= FullScreenScaleWidth) SpritePos.X += (ImageBgRectf.Width - SpriteXPosEnd);
            else if (SpritePos.X > 0f && SpriteScale > FullScreenScaleWidth) SpritePos.X = 0f;
            else if (SpriteXPosEnd < ImageBgRectf.Width && SpriteScale > FullScreenScaleWidth) SpritePos.X += ((float)ImageBgRectf.Width - SpriteXPosEnd);

            float SpriteHeight = Text2DSource.Height * SpriteScale;
            float SpriteYPosEnd = SpritePos.Y + SpriteHeight;

            if (SpritePos.Y < 0f && SpriteScale <= FullScreenScaleHeight) SpritePos.Y = 0f;
            else if (SpriteYPosEnd > ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight) SpritePos.Y += ((float)ImageBgRectf.Height - SpriteYPosEnd);
            else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight) SpritePos.Y = 0f;
            else if (SpriteYPosEnd < ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight) SpritePos.Y += ((float)ImageBgRectf.Height - SpriteYPosEnd);

            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Converts the current touch to source-image pixels by removing the component and image
        /// offsets and dividing by SpriteScale.
        /// </summary>
        Vector2 GetSpriteTouchPos()
        {
            float num = SpriteScale;
            float lavel = 1;
            Vector2 vector = new Vector2(1f, 1f) / num * lavel;

            return new Vector2((TouchLoc.Position.X - Rectf.X - SpritePos.X) * vector.X, (TouchLoc.Position.Y - Rectf.Y - SpritePos.Y) * vector.Y);
        }

        /// <summary>
        /// Fits the image inside the rectangle. With a 400×300 area and an 800×400 image the ratios
        /// are 0.5 and 0.75, so MinScale is 0.5, the scaled size is 400×200 and the image is
        /// centred at (0,50). With update false, SpriteScale is kept but the position is still
        /// recentred.
        /// </summary>
        void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
        {
            float imageWidth = imageSize.Width;
            float imageHeight = imageSize.Height;

            float rectWidth = rectf.Width;
            float rectHeight = rectf.Height;

            MinScale = 0f;
            MinScale = Math.Min((float)rectWidth / (float)imageWidth, (float)rectHeight / (float)imageHeight);

            FullScreenScaleWidth = (float)rectWidth / imageWidth;
            FullScreenScaleHeight = (float)rectHeight / imageHeight;

            FullScreenScaledWidth = MinScale * imageWidth;
            FullScreenScaledHeight = MinScale * imageHeight;

            if (update) SpriteScale = MinScale;

            SpritePos = new Vector2((rectWidth - FullScreenScaledWidth) / 2f, (rectHeight - FullScreenScaledHeight) / 2f);
        }

        Vector2 OriginSource;
        Vector2 Rectf_Location;
        Vector2 ItemsRectf_Location;

        float IndicatorScale;
        Vector2 IndicatorOrigin;

        /// <summary>
        /// Nothing is drawn while disabled. Dirty targets are rebuilt first, in the order colour
        /// layer, mask, composite, because the composite reads the other two.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!base.Enabled) return;

            if (IsUpdateEffectInDraw)
            {
                IsUpdateEffectInDraw = false;
                UpdateEffect();
            }

            if (IsUpdateTiltShiftInDraw)
            {
                IsUpdateTiltShiftInDraw = false;
                UpdateTiltShiftMask();
            }

            if (IsUpdateLayoutInDraw)
            {
                IsUpdateLayoutInDraw = false;
                UpdateLayout();
            }

            if (IsComponentAnimation) SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            else SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            // The fade shader is applied only while the fade runs; otherwise the composite is
            // drawn as it is.
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
            }

            // Drawn at Rectf_Location, the same origin GetColorFromCanvas subtracts from touches.
            SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White);

            SBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Fills a rectangle with the on-screen text background colour, 10 scaled pixels taller
        /// than the requested size.
        /// </summary>
        void DrawRect(Vector2 pos, Vector2 size)
        {
            var w = size.X;
            var h = size.Y;
            Vector2 scale = new Vector2(
                w, h + 10f * PlatformSpec.Scale);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2DPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0f, Vector2.Zero, scale, SpriteEffects.None,0);
            SBatch.End();
        }
        
        /// <summary>
        /// Fills the colour layer with SelectedColor by stretching the white pixel over the whole
        /// target.
        /// </summary>
        void UpdateEffect()
        {
            int width = RT2dEff.Width;
            int height = RT2dEff.Height;

            GraphicsDevice.SetRenderTarget(RT2dEff);
            GraphicsDevice.Clear(Color.Black);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2DPoint, new Rectangle(0, 0, width, height), SelectedColor);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Builds the composite in three passes: the colour layer at the image's on-screen size,
        /// the source drawn over it through the mask effect, and the two point markers. The colour
        /// layer is mask-sized, so its scale is SpriteScale divided by the mask-to-image ratio. A
        /// 400-wide mask for a 1200-wide image at SpriteScale 0.25 gives 0.25 / (1/3) = 0.75, which
        /// is 300 pixels, the same width as the image.
        /// </summary>
        void UpdateLayout()
        {
            Sizef imageSize = new Sizef(Text2DSource.Width, Text2DSource.Height);
            Sizef maskSize = new Sizef(Rt2dMask.Width, Rt2dMask.Height);
            float scale = SpriteScale;
            float rate = (maskSize.Width / imageSize.Width);
            float correctScale = (float)scale / rate;

            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);


            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(RT2dEff, SpritePos, null, Color.White, 0f, Vector2.Zero, correctScale, SpriteEffects.None, 0f);
            SBatch.End();

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            EffMask.Parameters["inputTexture"].SetValue(Rt2dMask);
            // Holding the before/after button skips the mask pass, so the source is shown
            // unmasked.
            if (!BtnBeforeAfter.IsTouchCaptured) EffMask.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(Text2DSource, SpritePos, null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0f);
            SBatch.End();

            // Markers are centred on each point and left out while either overlay button is held.
            if (!BtnBeforeAfter.IsTouchCaptured && !BtnHidePoints.IsTouchCaptured)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                SBatch.Draw(Rt2dTShiftIndicator, SpritePos + (StartPos * SpriteScale), null, Color.White, 0f, IndicatorOrigin, IndicatorScale, SpriteEffects.None, 0f);
                SBatch.Draw(Rt2dTShiftIndicator, SpritePos + (EndPos * SpriteScale), null, Color.White, 0f, IndicatorOrigin, IndicatorScale, SpriteEffects.None, 0f);
                SBatch.End();
            }

            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Renders the colour layer and the masked source at full image resolution into a temporary
        /// target, then copies that into the source texture; the temporary target exists because
        /// the source is being read while rendering. The source must be a RenderTarget2D, or the
        /// cast throws InvalidCastException. Markers and the before/after state play no part in the
        /// result.
        /// </summary>
        public void SaveResult()
        {
            Sizef imageSize = new Sizef(Text2DSource.Width, Text2DSource.Height);
            RenderTarget2D rt = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)imageSize.Width, (int)imageSize.Height, RenderTargetUsage.DiscardContents);
            GraphicsDevice.SetRenderTarget(rt);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(RT2dEff, new Rectangle(0, 0, (int)imageSize.Width, (int)imageSize.Height), Color.White);
            SBatch.End();

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            EffMask.Parameters["inputTexture"].SetValue(Rt2dMask);
            EffMask.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(Text2DSource, new Rectangle(0, 0, (int)imageSize.Width, (int)imageSize.Height), Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(rt, Vector2.Zero, Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
            rt.Dispose();
            rt = null;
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
        /// Removes the component from the game, stops its animations and disposes the textures it
        /// created; the source is disposed only when IsDisposeSourceAfterUnload is set.
        /// </summary>
        public void Unload()
        {
            base.Enabled = false;
            base.Visible = false;
            Game.Components.Remove(this);

            this.FAnimationForFade.Unload();
            this.V4AnimationForResize.Unload();

            if (TransformAnimation != null) TransformAnimation.Unload();
            if (ScaleAnimation != null) ScaleAnimation.Unload();

            if (IsDisposeSourceAfterUnload)
            {
                Text2DSource.Dispose();
                Text2DSource = null;
            }

            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dEff.Dispose();
            RT2dEff = null;
            Rt2dMask.Dispose();
            Rt2dMask = null;
            Text2DPoint.Dispose();
            Text2DPoint = null;

            Text2DFade.Dispose();
            Text2DFade = null;

            base.Dispose();
        }
        /// <summary>
        /// Both overrides only forward to the base class.
        /// </summary>
        protected override void OnVisibleChanged(object sender, EventArgs args) { base.OnVisibleChanged(sender, args); }
        protected override void OnEnabledChanged(object sender, EventArgs args) { base.OnEnabledChanged(sender, args); }
    }
}
