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
    /// This is an editing component that builds a blurred copy of the source and an HDR image from
    /// both. It hosts a mask paint view with Move, Apply, Wipe and Settings modes, three brush
    /// sliders, and OK and Cancel buttons. Every child is added to Game.Components by this class.
    /// </summary>
    public class HdrComp : DrawableGameComponent
    {
        //Duralation of the animation
        private float Duralation = 1;

        //Sprite batch for drawing
        private SpriteBatch SBatch;

        //Main switch button for functions and settings
       private UISwitchView SwitchFuncButtons;

        //Help ui for brush hardness change
        private UISliderView SliderHardness;

        //Help ui for brush size change
        private UISliderView SliderBrushSize;

        //Help ui for brush alpha change
        private UISliderView SliderBrushAlpha;

        //Cancel button that close the component and do not change the result in the view
        public UIButtonView CancelButton { get; private set; }

        //Ok button that close the component and do  change the result in the view
        public UIButtonView OkButton { get; private set; }

        //Paint View that paint mask and return the final image and mask
        private UIImageMaskView ImageMaskView;

        //Point texture2d for drawing lines
        private Texture2D Text2dPoint;

        //Source image with transparet mask
        private Texture2D Text2DSource;

        //Blur image that used for draw to paint view background
        private RenderTarget2D RT2dBlurImage;

        //Delay for the start of the animation
        private float Delay;

        //Last selected index of switch button
        private int LastSelectedIndex;

        //Hardness value of the brush 
        private float HardnessValue = 0f;

        //Brush size min ratio for bitmap resolution in demo Mode
        private float BrushSizeMinRatioForDemo = 40;

        //Brush size min ratio for bitmap resolution
        private float BrushSizeMinRatio = 100;

        //Brush size value of the brush 
        private float BrushSizeValue = 0.8f;

        //Brush Alpha value of the brush 
        private int BrushAlphaValue = 5;
       
        //Center of the items of component
        private Vector2 Center;

        //Touch collection that contains all the touches of the app on phone 
        private TouchCollection TCollection;

        //Is demo mode finished
        public bool IsDemoFinished = false;

        //Is demo mode
        public bool IsDemo = false;

        //Is a component is dont touch
        private bool _IsDontTouch = false;

        //Is a component is dont touch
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
        //Corner Radius of primitives
        public float CornerRadius = PlatformSpec.ItemsCornerRadius;

        //Padding of the component
        public Margin Padding;

        //Rectangle of the component 
        public Rectanglef Rectf { get; private set; }

        //Rectangle of the items that in component as a panel
        public Rectanglef ItemsRectf { get; private set; }

        //Is dispose the source image and mask after unload
        public bool IsDisposeSourceAfterUnload = false;

        //Matrix animation
        private Vector2Animation TransformAnimation;

        //Matrix animation
        private FloatAnimation ScaleAnimation;

        //Is component hided
        private bool IsHide;

        //Is component disposed
        private bool IsDispose;

        //Is component is disposing
        public bool IsDisposing { get; private set; }

        //Matrix for animation
        public Matrix MatrixComponentAnimation;

        //Is component animation, animation for scale and transform  animation should be finished 
        public bool IsComponentAnimation;

        //Last handled touch collection index
        private int TCollectionIndex = -1;

        /// <summary>
        /// Create an object for HdrComp class
        /// </summary>
        /// <param name="game">SharedGame class for adding component to game components</param>
        /// <param name="rect">Rectangle of the ui component</param>
        public HdrComp(Game game, Rectanglef rect ,ref Texture2D text2DSource) : base(game)
        {
            Rectf = rect;

            Text2DSource = text2DSource;
        }

        /// <summary>
        /// Initialize of the component
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Return a rectangle for the position of the component
        /// </summary>
        public Rectanglef GetRectf()
        {
            // This undoes the PlatformSpec.Scale applied in LoadContent and ReSize. With Scale 2,
            // an X of 200 returns 100.
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Load content of the component
        /// </summary>
        protected override void LoadContent()
        {
            //Get sharedclass for spritebatch
            SBatch = ((SpriteBatch)this.Game.Services.GetService(typeof(SpriteBatch)));

            //Create point texture
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // As an int, -1 has all 32 bits set, which makes this a single opaque white pixel.
            Text2dPoint.SetData(new int[] { -1 });

            //Create blur render target that used for background of the paint view
            float SourceRatio = (float)Text2DSource.Width / Text2DSource.Height;

            // The width is fixed at 600 and the height keeps the source aspect ratio. A 1200x800
            // source gives 600x400.
            Sizef Size = new Sizef(600, 600 / SourceRatio);

            RT2dBlurImage = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Size.Width, (int)Size.Height, RenderTargetUsage.DiscardContents);

            //Create blur image
            CreateBlurImage();

            // This rectangle is still in unscaled units here, and it stays that way until after
            // the children are created.
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            //Set the panel height of the component
            float ItemsHeight = PlatformSpec.PanelHeight;

            //Standard position of the buttons 
            float BtnsPosY = ItemsRectf.Y + ItemsRectf.Height - (PlatformSpec.PanelHeight + PlatformSpec.ItemsMargin);

            //Create hdr image with blur image
            RenderTarget2D RT2dHdrImage = XnaHelper.CreateRenderTarget(base.GraphicsDevice, Text2DSource.Width, Text2DSource.Height, RenderTargetUsage.DiscardContents);

            base.GraphicsDevice.SetRenderTarget(RT2dHdrImage);

            base.GraphicsDevice.Clear(Color.Transparent);

            // Immediate sort mode draws each sprite at once, so the effect pass applied below
            // stays active for the Draw call.
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);

            // The blur texture has to be set before Apply, because Apply commits the parameters.
            LoaddedEffects.Hdr.Parameters["blurTexture"].SetValue(RT2dBlurImage);

            LoaddedEffects.Hdr.CurrentTechnique.Passes[0].Apply();

            SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);

            SBatch.End();

            // Restoring the back buffer is needed before anything else draws to the screen.
            base.GraphicsDevice.SetRenderTarget(null);

            // Create image mask view component
            Rectanglef ImageMaskRect = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, ItemsRectf.Width, BtnsPosY - ItemsRectf.Y - PlatformSpec.ItemsMargin);

            float MaxBrushSizeRatio = 6.0f;

            ImageMaskView = new UIImageMaskView(Game, ImageMaskRect, ref Text2DSource, ref RT2dHdrImage, ref RT2dHdrImage, Color.Black, HardnessValue, BrushSizeValue)
            {
                IsShowBrushSizeAfterLoaded = (!IsDemo),
                IsDisposeSourceAfterUnload = IsDisposeSourceAfterUnload,
                IsPaintViewVisible = false,
                IsStaticTexture = true,
                IsShowBrushSizeValue = true,
                IsInitWithFadeAnimation = true,
                BgColor = Color.Blue,
                ControlBgColor = Color.Transparent,
                BrushColor = Color.White,
                MinScale = 1.0f,
                MaxScale = PlatformSpec.MaxScale,
                FadeAnimDuralation = 0.5f,
                IsShowBrushCursor = true,
                IsShowBrushSize = false,
                IsShowPreview = false,
                IsShowPreviewOnTouch = false,
                PaintViewMaxSize = PlatformSpec.PaintViewMaxSize,
                MaxBrushSizeRatio = MaxBrushSizeRatio,
                BrushAlpha = BrushAlphaValue
            };

            Game.Components.Add(ImageMaskView);

            ImageMaskView.Initialize();

            //Calcualte brush size min ratio
            float MaxBrushSize = ImageMaskView.PaintView.GetBrushSize(MaxBrushSizeRatio);

            // The brush size slider runs from BrushSizeMinRatioCalc to 1. That lower bound is the
            // brush size at the min ratio divided by the brush size at MaxBrushSizeRatio. Demo
            // mode uses the ratio 40 instead of 100.
            float MinBrushSizeRatio = IsDemo ? BrushSizeMinRatioForDemo : BrushSizeMinRatio;

            float MinBrushSize = ImageMaskView.PaintView.GetBrushSize(MinBrushSizeRatio);

            float BrushSizeMinRatioCalc = MinBrushSize / MaxBrushSize;

            // This maps the stored 0..1 value into [min, 1]. With a min of 0.1 and the default
            // 0.8, the result is 0.1 + 0.9 * 0.8 = 0.82. It must run before SliderBrushSize is
            // created, because that slider is given this value.
            BrushSizeValue = BrushSizeMinRatioCalc + ((1.0f - BrushSizeMinRatioCalc) * BrushSizeValue);

            //Create button cancel 
            Rectanglef BtnCancelRect = new Rectanglef(ItemsRectf.X + (-ItemsHeight / 2f * CornerRadius), BtnsPosY, ItemsHeight, ItemsHeight);
            CancelButton = new UIButtonView(Game, BtnCancelRect, SwitchModes.IconOnly, "Content/ComponentIcons/Cancel.png")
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
                ThumbColor = PlatformSpec.UIThumbColor
            };

            CancelButton.Initialize();
            // The button starts disabled and hidden. In demo mode no open animation is started for
            // the OK button.
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;

            //Create button ok 
            Rectanglef BtnOkRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - ItemsHeight, BtnsPosY, ItemsHeight, ItemsHeight);
            OkButton = new UIButtonView(Game, BtnOkRect, SwitchModes.IconOnly, "Content/ComponentIcons/Ok.png")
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
            OkButton.Enabled = false;
            OkButton.Visible = false;
            Game.Components.Add(OkButton);
            OkButton.Clicked += OkButton_Clicked;


            //Create the items for switch button
            List<string> TextItems = new List<string>();

            // The order fixes the indices used by SwitchFuncButtons_ItemSelected and
            // ComponentCloseAnimation: 0 Move, 1 Paint, 2 Eraser, 3 Settings. The icons below must
            // follow the same order.
            TextItems.Add(Strings.GetString("Move"));
            TextItems.Add(Strings.GetString("Apply"));
            TextItems.Add(Strings.GetString("Wipe"));
            TextItems.Add(Strings.GetString("Settings"));

            List<string> ImageItems = new List<string>();
            ImageItems.Add("Content/ComponentIcons/MultiTouch.png");
            ImageItems.Add("Content/ComponentIcons/Apply.png");
            ImageItems.Add("Content/ComponentIcons/Wipe.png");
            ImageItems.Add("Content/ComponentIcons/CompSettings.png");

            //Calc sizes for switch buttons
            float SwitchWidth = TextItems.Count * ItemsHeight;

            // The switch is centered horizontally and is one ItemsHeight wide per item; the
            // sliders use the same width.
            Rectanglef SwitchRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SwitchWidth / 2, BtnsPosY, SwitchWidth, ItemsHeight);
            SwitchFuncButtons = new UISwitchView(Game, SwitchRect, TextItems, ImageItems, 1)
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
            Game.Components.Add(SwitchFuncButtons);
            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;

            //Settings items created
            float SliderSize = SwitchWidth;
            float SliderHeight = PlatformSpec.SliderHeight;
            float SliderMargin = PlatformSpec.ItemsMargin;

            //Create slider for brush alpha
            Rectanglef SBrushSizeRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderSize / 2, BtnsPosY - SliderHeight - SliderMargin, SliderSize, SliderHeight);
            // The opacity range is 1 to 100, and the value is truncated to an int when it is
            // applied.
            SliderBrushAlpha = new UISliderView(Game, SBrushSizeRect, 1, 100, BrushAlphaValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Opacity"),
                CornerRadius = 1f,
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
            Game.Components.Add(SliderBrushAlpha);
            SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;

            //Create slider for hardness
            SliderMargin += PlatformSpec.ItemsMargin + SliderHeight;
            // Each slider is placed one SliderHeight plus ItemsMargin higher than the last. Alpha
            // sits lowest, above the buttons, then hardness, then brush size at the top.
            Rectanglef SHardnessRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderSize / 2, BtnsPosY - SliderHeight - SliderMargin, SliderSize, SliderHeight);
            SliderHardness = new UISliderView(Game, SHardnessRect, 0f, 1f, HardnessValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Hardness"),
                CornerRadius = 1f,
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
            Game.Components.Add(SliderHardness);
            SliderHardness.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderHardness.TouchCaptureFinished += Slider_TouchCaptureFinished;

            //Create slider for brush size
            SliderMargin += PlatformSpec.ItemsMargin + SliderHeight;
            Rectanglef SBrushRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderSize / 2, BtnsPosY - SliderHeight - SliderMargin, SliderSize, SliderHeight);
            // The slider minimum is the computed ratio, so the brush cannot be set below the min
            // brush size.
            SliderBrushSize = new UISliderView(Game, SBrushRect, BrushSizeMinRatioCalc, 1f, BrushSizeValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Brush Size"),
                CornerRadius = 1f,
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
            Game.Components.Add(SliderBrushSize);
            SliderBrushSize.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushSize.TouchCaptureFinished += Slider_TouchCaptureFinished;

            //Update image brush after calculations
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);

            //Calc relative rectangle to screen resolution
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            // Rectf and ItemsRectf are scaled to screen resolution only after every child has been
            // laid out with unscaled rectangles. GetRectf divides the scale back out.
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            //Calc relative rectangle to screen resolution
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);

            //Open animation of the components
            ComponentOpenAnimation();

            //Disable big sliders
            SliderBrushSize.Enabled = false;
            // The sliders start disabled. Selecting index 1 below does not start the settings open
            // animation.
            SliderHardness.Enabled = false;
            SliderBrushAlpha.Enabled = false;
            // The handler is called directly to start in Paint mode. A LastIndex of -1 ensures no
            // settings close animation is started.
            SwitchFuncButtons_ItemSelected(null, new ItemSelectedEventArgs() { Index = 1, LastIndex = -1 });

            base.LoadContent();
        }

        /// <summary>
        /// ReSize the items of the control with a new rect
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            // Unlike LoadContent, the button row is placed at ItemsRectf.Y, and the sliders stack
            // upward from above that row.
            ItemsRectf = new Rectanglef(Padding.Left + rectf.X, Padding.Top + rectf.Y, rectf.Width - (Padding.Left + Padding.Right), rectf.Height - (Padding.Top + Padding.Bottom));

            //Set the panel height of the component
            float ItemsHeight = PlatformSpec.PanelHeight;

            //Resize button cancel 
            Rectanglef BtnCancelRect = new Rectanglef(ItemsRectf.X + (-ItemsHeight / 2f * CornerRadius), ItemsRectf.Y, ItemsHeight, ItemsHeight);
            CancelButton.ReSize(BtnCancelRect);

            //Resize button ok
            Rectanglef BtnOkRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - ItemsHeight, ItemsRectf.Y, ItemsHeight, ItemsHeight);
            OkButton.ReSize(BtnOkRect);

            //Calc sizes for switch buttons
            float SwitchWidth = SwitchFuncButtons.LstTextItems.Count * ItemsHeight;

            Rectanglef SwitchRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SwitchWidth / 2, ItemsRectf.Y, SwitchWidth, ItemsHeight);
            SwitchFuncButtons.ReSize(SwitchRect);

            //Settings items created
            float SliderSize = SwitchWidth;
            float SliderHeight = PlatformSpec.SliderHeight;
            float SliderMargin = PlatformSpec.ItemsMargin;


            //Resize slider for brush alpha
            Rectanglef SBrushSizeRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderSize / 2, ItemsRectf.Y - SliderHeight - SliderMargin, SliderSize, SliderHeight);
            SliderBrushAlpha.ReSize(SBrushSizeRect, false);

            //Resize slider for hardness
            SliderMargin += PlatformSpec.ItemsMargin + SliderHeight;
            Rectanglef SHardnessRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderSize / 2, ItemsRectf.Y - SliderHeight - SliderMargin, SliderSize, SliderHeight);
            SliderHardness.ReSize(SHardnessRect, false);

            SliderMargin += PlatformSpec.ItemsMargin + SliderHeight;
            Rectanglef SBrushRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderSize / 2, ItemsRectf.Y - SliderHeight - SliderMargin, SliderSize, SliderHeight);
            SliderBrushSize.ReSize(SBrushRect, false);

            //Calc relative rectangle to screen resolution
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            //Calc relative rectangle to screen resolution
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);

        }

        /// <summary>
        /// Set matrix for Component animation, and delay for the start of the animation 
        /// </summary>
        /// <param name="sAnimFunc">Animation function of scale</param>
        /// <param name="tAnimFunc">Animation function of translate</param>
        /// <param name="sFrom">Value from for scale</param>
        /// <param name="sTo">Value to for scale</param>
        /// <param name="tFrom">Vector from for translate</param>
        /// <param name="tTo">Vector to for translate</param>
        /// <param name="duralation">Animation Duralation</param>
        /// <param name="delay">Delay in second</param>
        /// <param name="isHide">Hide the component at the end of animation</param>
        /// <param name="isDispose">Dispose the component at the end of animation</param>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            //If component is disposing ,Not do any animation
            if (IsDisposing)
            {
                // Once a disposing animation has started, further animation requests are ignored,
                // so the close cannot be interrupted or restarted. IsDisposing is never reset.
                return;
            }

            //Set disposing one time
            if (isDispose)
            {
                IsDisposing = true;
            }

            //Fore visible and enable the component
            this.Enabled = true;
            // The component is forced enabled and visible so that a hide animation is still
            // updated and drawn until it ends.
            this.Visible = true;

            //Initialize animations
            TransformAnimation = new Vector2Animation();
            ScaleAnimation = new FloatAnimation();

            //Component is hided at the end of animaton?
            IsHide = isHide;

            //Component is disposed at the end of animaton?
            IsDispose = isDispose;

            //Set is component animation
            IsComponentAnimation = true;

            //Initialize animations and start animations
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            // Scale and transform share the same duration and delay. ComponentAnimation only
            // checks the transform animation to decide when both are done.
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }

        /// <summary>
        /// Handle component matrix animation
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            //Check if one type of animation is active then is component animation
            if (TransformAnimation.IsAnimation)
            {
                //Update scale ainimation
                float ScaleV = 0;
                // ScaleV stays 0 when the scale animation has ended, and a scale value of exactly
                // 0 also takes the translation-only branch. Otherwise the matrix scales around the
                // top-center of Rectf: translate to the origin, scale, translate back, then add
                // the animated offset. For example, Rectf X=100, Width=200, Y=50 gives a pivot at
                // (200, 50).
                if (ScaleAnimation.IsAnimation)
                {
                    ScaleV = ScaleAnimation.Update(gameTime);
                }

                //If is scalae 
                if (ScaleV != 0)
                {
                    //Update transform animaton
                    Vector2 PosV = TransformAnimation.Update(gameTime);

                    //Create animation matrix
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) * Matrix.CreateScale(new Vector3(ScaleV, ScaleV, 1)) * Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) * Matrix.CreateTranslation(new Vector3(PosV.X, PosV.Y, 0));
                }
                else
                {
                    // The z of 1 only moves depth and has no effect on 2D sprite x/y.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
                }
            }
            else
            {
                //When animations is finished do last frame
                IsComponentAnimation = false;

                //Hide the component that set in setanimPos function
                if (IsHide)
                {
                    // Hiding is applied first; if disposal was also requested, Unload then removes
                    // the component from Game.Components.
                    this.Enabled = false;
                    this.Visible = false;
                }
                //Dispose the component that set in setanimPos function
                if (IsDispose)
                {
                    Unload();
                }
            }
        }

        /// <summary>
        /// Open animation of the components
        /// </summary>
        private void ComponentOpenAnimation()
        {
            // The open animation starts each item with an offset of screen height minus its Y,
            // which puts it at the bottom edge of the screen. It rises to its place while scaling
            // from 0 to 1.
            SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        /// Close animation of the components
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float CloseDura = 0.4f;

            SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), CloseDura, Delay, true, true);
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), CloseDura, Delay, true, true);
            }
            else
            {
                // In demo mode the OK button never got an open animation, so it is unloaded at
                // once instead of animated out.
                OkButton.Unload();
            }
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0f, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), CloseDura, Delay, true, true);
            ImageMaskView.FadeCloseAnimation();

            // Index 3 means the sliders are on screen, so they animate out and dispose at the end.
            // Otherwise they are unloaded immediately.
            if (SwitchFuncButtons.SelectedIndex==3)
            {
                SettingCloseAnimation(true);
            }
            else
            {
                SliderBrushSize.Unload();
                SliderHardness.Unload();
                SliderBrushAlpha.Unload();
            }

            // The component animates itself out too, and ComponentAnimation calls Unload once this
            // finishes.
            SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), CloseDura, Delay, true, true);
        }

        /// <summary>
        /// Setting animation open
        /// </summary>
        private void SettingOpenAnimation()
        {
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        /// Setting animation close
        /// </summary>
        /// <param name="isDispose">dispose the objects in the end of animation</param>
        private void SettingCloseAnimation(bool isDispose = false)
        {
            float CloseDura = 0.4f;
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), CloseDura, Delay, true, isDispose);
            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), CloseDura, Delay, true, isDispose);
            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), CloseDura, Delay, true, isDispose);
        }

        /// <summary>
        /// Update the component components
        /// </summary>
        /// <param name="gameTime">A snapshot of the timing values for a game.</param>
        public override void Update(GameTime gameTime)
        {
            // The animation is stepped before the IsDisposing check, so the close animation keeps
            // running until Unload.
            base.Update(gameTime);

            //component update animation 
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }

            //If is disposing do not handle ipod/hdr comp updates
            if (IsDisposing)
            {
                return;
            }

            //Check slider brush size
            if (SliderBrushSize.IsTouchCaptured || SliderBrushSize.TAnimation.IsAnimation)
            {
                if (BrushSizeValue != SliderBrushSize.Value)
                {
                    SliderBrushSizeChanged();
                }
            }

            //Check slider brush alpha
            if (SliderBrushAlpha.IsTouchCaptured || SliderBrushAlpha.TAnimation.IsAnimation)
            {
                if (BrushAlphaValue != SliderBrushAlpha.Value)
                {
                    SliderBrushAlphaChanged();
                }
            }

            //Check slider hardness
            if (SliderHardness.IsTouchCaptured || SliderHardness.TAnimation.IsAnimation)
            {
                if (HardnessValue != SliderHardness.Value)
                {
                    SliderHardnessChanged();
                }
            }

            // Touches are handled once per new TCollectionIndex, and a frame with the same index
            // returns here. Slider polling above this point still runs every frame.
            if (TCollectionIndex != SharedClasses.LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = SharedClasses.LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }

            TCollection = SharedClasses.LoaddedEffects.TCollection;
            // Only the first touch is considered, and only in Settings mode, and not while a
            // slider drag shows the brush size. A touch above the topmost slider returns to the
            // last drawing mode.
            if (!ImageMaskView.IsShowBrushSize && !IsDontTouch && (TCollection.Count > 0) && ImageMaskView.PaintMode == PaintModes.Settings)
            {
                // SliderBrushSize is the topmost slider of the stack, so its Y is the upper edge
                // of the settings area.
                if (TCollection[0].Position.Y < (SliderBrushSize.Rectf.Y - PlatformSpec.ItemsMargin))
                {
                    SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
                }
            }
           
        }

        /// <summary>
        /// Slider end touch capture event
        /// </summary>
        private void Slider_TouchCaptureFinished(object sender, System.EventArgs e)
        {
            // While a slider is dragged, the paint view shows the brush size, and this hides it
            // again when the drag ends.
            ImageMaskView.IsShowBrushSize = false;
        }

        /// <summary>
        /// Slider start touch capture event
        /// </summary>
        private void Slider_TouchCaptureStarted(object sender, System.EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = true;
        }

        /// <summary>
        /// Slider brushsize value changed
        /// </summary>
        private void SliderBrushSizeChanged()
        {
            //Set brush paint view
            BrushSizeValue = SliderBrushSize.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        /// <summary>
        /// Slider brushalpha value changed
        /// </summary>
        private void SliderBrushAlphaChanged()
        {
            //Set brush paint view
            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            // The slider value is a float and the alpha is stored as an int. For example, 37.8
            // becomes 37.
            ImageMaskView.SetBrushAlpha(BrushAlphaValue);
        }

        /// <summary>
        /// Slider hardness value changed
        /// </summary>
        private void SliderHardnessChanged()
        {
            //Set brush paint view
            HardnessValue = SliderHardness.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }


        /// <summary>
        /// SwitchButton event handler for select of the item
        /// </summary>
        private void SwitchMaskButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        { 
           switch (e.Index)
            {
                case 0:
                    {
                        ImageMaskView.InvertMask();
                        break;
                    }
                case 1:
                    {
                        ImageMaskView.ClearMask(Color.Black);
                        if (LastSelectedIndex != 0)
                        {
                           LastSelectedIndex = 1;
                        }
                        break;
                    }
                case 2:
                    {
                        ImageMaskView.ClearMask(Color.White);
                        if (LastSelectedIndex != 0)
                        {
                           LastSelectedIndex = 2;
                        }
                        break;
                    }
            }

     
        }

        /// <summary>
        /// SwitchButton event handler for select of the item
        /// </summary>
        private void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            //Settings components animations
            if (e.Index != 3)
            {
                // Leaving Settings only hides the sliders, without disposing them, so they can be
                // opened again.
                if (e.LastIndex==3)
                {
                    SettingCloseAnimation();
                }
            }

            //Set the paint view values
            switch (e.Index)
            {
                case 0:
                    {
                        ImageMaskView.PaintMode = PaintModes.Move;
                        LastSelectedIndex = 0;
                        break;
                    }
                case 1:
                    {
                        ImageMaskView.PaintMode = PaintModes.Paint;
                        LastSelectedIndex = 1;
                        break;
                    }
                case 2:
                    {
                        ImageMaskView.PaintMode = PaintModes.Eraser;
                        LastSelectedIndex = 2;
                        break;
                    }
                case 3:
                    {
                        // LastSelectedIndex is not changed for Settings, so leaving Settings by a
                        // touch restores the previous Move, Paint or Eraser mode.
                        ImageMaskView.PaintMode = PaintModes.Settings;
                        SettingOpenAnimation();
                        break;
                    }
            }
        }

        /// <summary>
        /// Clean the result and remove brush change height
        /// </summary>
        public void Clean()
        { 
           if (IsDemo)
            {
                IsDemoFinished = true;

                // Dividing by 100 / 40 = 2.5 lowers the slider minimum. For example, a min of 0.5
                // becomes 0.2. The slider is then hidden and disabled.
                float NewMin = SliderBrushSize.Min / (BrushSizeMinRatio / BrushSizeMinRatioForDemo);
                SliderBrushSize.ReInit(NewMin, 1.0f, BrushSizeValue);
                SliderBrushSize.Enabled = false;
                SliderBrushSize.Visible = false;
            }
            ImageMaskView.ClearResult(Color.Black);
            ImageMaskView.IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Cancel button click event handler for cancel component
        /// </summary>
        private void CancelButton_Clicked(object sender, System.EventArgs e)
        {
           ImageMaskView.ClearResult(Color.Black);
            // Unsubscribing stops a second tap during the close animation from starting another
            // close.
            CancelButton.Clicked -= CancelButton_Clicked;

            ComponentCloseAnimation();
        }

        /// <summary>
        /// OK button click event handler for ok component
        /// </summary>
        private void OkButton_Clicked(object sender, System.EventArgs e)
        {
            // The result is saved before the close animation starts disposing the children.
            ImageMaskView.SaveResult();

            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
         }


        /// <summary>
        /// Draw the customizeble rapid ui components
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        /// <summary>
        /// Create a blurred copy of the source image
        /// </summary>
        private void CreateBlurImage()
        {
            //Save image in render target
            GraphicsDevice.SetRenderTarget(RT2dBlurImage);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);

            //Draw source image in render target
            SBatch.Draw(Text2DSource, new Rectangle(0, 0, (int)RT2dBlurImage.Width, (int)RT2dBlurImage.Height), Color.White);

            SBatch.End();

            //Remove render target
            GraphicsDevice.SetRenderTarget(null);

            int Width = (int)RT2dBlurImage.Width;
            int Height = (int)RT2dBlurImage.Height;

            float hBlurAmount = 0.015f;
            float vBlurAmount = 0.015f;

            if (Width > Height)
            {
                vBlurAmount = (float)hBlurAmount * ((float)Width / Height);
            }
            else
            {
                hBlurAmount = (float)vBlurAmount * ((float)Height / Width);
            }

            //Save image in render target
            RenderTarget2D BlurredLeft = XnaHelper.CreateRenderTarget(GraphicsDevice, Width, Height, RenderTargetUsage.DiscardContents);
            // This is a separable blur in two passes: horizontal into a temporary target, then
            // vertical back into RT2dBlurImage. The temporary target is needed because
            // RT2dBlurImage is the input of the first pass and the output of the second, and a
            // texture cannot be sampled while it is the bound render target.
            GraphicsDevice.SetRenderTarget(BlurredLeft);
            GraphicsDevice.Clear(Color.Transparent);

            //Blur left to right
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null);
            LoaddedEffects.TriangleBlur.Parameters["delta"].SetValue(new Vector2(hBlurAmount, 0));
            LoaddedEffects.TriangleBlur.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(RT2dBlurImage, Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1.0f, 0, 0); //draw base 
            SBatch.End();

            //Remove render target
            GraphicsDevice.SetRenderTarget(null);

            //Blur top to bottom,
            GraphicsDevice.SetRenderTarget(RT2dBlurImage);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null);
            LoaddedEffects.TriangleBlur.Parameters["delta"].SetValue(new Vector2(0, vBlurAmount));
            LoaddedEffects.TriangleBlur.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(BlurredLeft, Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1.0f, 0, 0); //draw base 
            SBatch.End();

            //Remove render target
            GraphicsDevice.SetRenderTarget(null);

            // The temporary target is only needed between the two passes, so it is disposed here.
            BlurredLeft.Dispose();
            BlurredLeft = null;
        }

        /// <summary>
        /// Dispose the object that used in this class
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Unload the resources
        /// </summary>
        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// Unload the object that used in this class
        /// </summary>
        public void Unload()
        {
            this.Enabled = false;
            this.Visible = false;
            // Removing the component from Game.Components stops further Update and Draw calls.
            this.Game.Components.Remove(this);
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
            RT2dBlurImage.Dispose();
            RT2dBlurImage = null;

            this.Dispose();
        }

        /// <summary>
        /// OnvisibleChanged
        /// </summary>
        protected override void OnVisibleChanged(object sender, System.EventArgs args)
        {
            base.OnVisibleChanged(sender, args);
        }

        /// <summary>
        /// Override for enableChanged to handle when the component are just enable
        /// </summary>
        protected override void OnEnabledChanged(object sender, System.EventArgs args)
        {
            base.OnEnabledChanged(sender, args);

        }

    }
}
