/*
 * Runs a source texture through the loaded DodgeBurn shader into a render target and hosts a
 * UIImageMaskView in which the user moves, paints or erases a mask over that result. LoadContent
 * builds the child controls (mode switch, intensity ruler, three settings sliders, Ok and Cancel
 * buttons), adds them to Game.Components and wires their events. Each frame, Update polls the
 * sliders and the shared touch snapshot and pushes brush changes into the mask view, while
 * releasing the ruler reruns ApplyEffect on the mask view's backup result. Ok saves and Cancel
 * clears, then both start a close animation whose end calls Unload. Layout is computed in unscaled
 * units, and Rectf and ItemsRectf are switched to scaled units only after the children are placed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using XNAAnimation;
using Microsoft.Xna.Framework.Content;

namespace XnaUI
{
    public class DodgeBurnComp : DrawableGameComponent
    {
        /// <summary>
        /// Taken from Game.Services in LoadContent, so ApplyEffect and DrawRoundedRect cannot run
        /// before LoadContent.
        /// </summary>
        private SpriteBatch SBatch;

        private UISwitchView SwitchFuncButtons;
        private UISliderView SliderHardness;
        private UISliderView SliderBrushSize;
        private UISliderView SliderBrushAlpha;
        /// <summary>
        /// Its Value is read back as the shader intensity when the user releases the ruler.
        /// </summary>
        private UIRulerSlider RulerSliderIntensity;

        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }

        private UIImageMaskView ImageMaskView;

        public bool IsDisposing { get; private set; }

        /// <summary>
        /// When true, Update skips the rule that drops out of settings mode when the user touches
        /// above the slider stack.
        /// </summary>
        public bool IsDontTouch
        {
            get { return _IsDontTouch; }
            set { _IsDontTouch = value; }
        }

        /// <summary>
        /// Length of the open animations, in seconds; the close animations use a fixed 0.4 instead.
        /// </summary>
        private float Duralation = 1f;

        /// <summary>
        /// Passed to PaintView.GetBrushSize to get the smallest brush; demo mode uses the smaller
        /// value, and Clean relies on the ratio between the two (100 / 50 = 2).
        /// </summary>
        float BrushSizeMinRatioForDemo = 50f;
        float BrushSizeMinRatio = 100f;

        /// <summary>
        /// Shader intensity offset; ApplyEffect maps it to a 0..1 parameter, and its starting value
        /// of 5 also picks the ruler's start index.
        /// </summary>
        float IntensityValue = 5f;
        /// <summary>
        /// The ruler labels run from this start up to, but not including, the end, so -20..20 gives
        /// 41 labels.
        /// </summary>
        float rulerIntensityStart = -20;
        float rulerIntensityEnd = 21;

        /// <summary>
        /// Render target the same size as the source texture; ApplyEffect always draws into it, and
        /// the mask view receives it.
        /// </summary>
        RenderTarget2D Text2DEff;

        Texture2D? Text2DSource;
        /// <summary>
        /// A 1x1 white texture that DrawRoundedRect stretches into a filled box.
        /// </summary>
        Texture2D? Text2dPoint;

        /// <summary>
        /// Starts as a fraction of the slider range; LoadContent remaps it into [ratioBrushSize, 1]
        /// before it reaches the slider.
        /// </summary>
        float BrushSizeValue = .6f;
        /// <summary>
        /// Integer opacity on the 1..100 scale of SliderBrushAlpha.
        /// </summary>
        int BrushAlphaValue = 1;

        private Effect? EffBurn;

        public SharedClasses.Rectanglef Rectf { get; private set; }
        public SharedClasses.Rectanglef ItemsRectf { get; private set; }
        /// <summary>
        /// Also scales the left offset of the Cancel button, so it sits partly outside ItemsRectf.
        /// </summary>
        public float CornerRadius = SharedClasses.PlatformSpec.ItemsCornerRadius;
        // costum
        private float Delay;
        private string? StringLczHue;
        
        private string? DrawValues;
        private Vector2 FullTextSize, TextSize, TextSizeOrigin, Center;
        private float TextScale;

        /// <summary>
        /// Last value of the shared touch frame counter that Update handled; -1 makes sure the
        /// first frame counts as new.
        /// </summary>
        private int TCollectionIndex = -1;
        /// <summary>
        /// Mode to return to when settings mode is dismissed; only indices 0 to 2 are ever stored,
        /// never 3.
        /// </summary>
        private int LastSelectedIndex;
        private float HardnessValue = 0;

        /// <summary>
        /// Never set to true in this class, so setup takes the non-static branches: a black mask
        /// colour and paint mode first.
        /// </summary>
        private bool IsStaticTexture = false;

        TouchCollection TCollection;

        public bool IsDemoFinished;

        public bool IsDemo = false;
        bool _IsDontTouch = false;
        /// <summary>
        /// Read in LoadContent and ReSize, so it must be set before the component loads.
        /// </summary>
        public SharedClasses.Margin Padding = new SharedClasses.Margin();

        /// <summary>
        /// Forwarded to the mask view when LoadContent creates it; later changes have no effect.
        /// </summary>
        public bool IsDisposeSourceAfterUnload;

        // animation
        Vector2Animation TransformAnimation;
        /// <summary>
        /// Both animations are replaced on every SetMatrixAnimation call, and ComponentAnimation
        /// reads them together.
        /// </summary>
        FloatAnimation ScaleAnimation;

        /// <summary>
        /// IsHide and IsDispose record what ComponentAnimation should do once the current transform
        /// animation ends.
        /// </summary>
        bool IsHide, IsDispose;
        /// <summary>
        /// Transform built each animated frame: a scale about the top centre of Rectf followed by
        /// an offset.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation = false;

        /// <summary>
        /// The ref parameter is only read; the field keeps the same texture reference, and
        /// LoadContent later needs its Width and Height.
        /// </summary>
        public DodgeBurnComp(Game game, SharedClasses.Rectanglef rect, ref Texture2D? text2DSource)
        : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Rectf is stored in scaled units once LoadContent finishes, so dividing by
        /// PlatformSpec.Scale gives back the layout units the caller passed in.
        /// </summary>
        public SharedClasses.Rectanglef GetRectf()
        {
            // update for PlatformSpec.Scale
            return new SharedClasses.Rectanglef(Rectf.X / SharedClasses.PlatformSpec.Scale, Rectf.Y/SharedClasses.PlatformSpec.Scale, Rectf.Width / SharedClasses.PlatformSpec.Scale, Rectf.Height / SharedClasses.PlatformSpec.Scale);
        }

        /// <summary>
        /// Builds the whole panel. The order matters: the effect render target must exist before
        /// ApplyEffect; the mask view must be initialized before its PaintView is asked for brush
        /// sizes; and Rectf and ItemsRectf are scaled only after every child rectangle has been
        /// worked out in unscaled units.
        /// </summary>
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch?)Game.Services.GetService(typeof(SpriteBatch));

            EffBurn = SharedClasses.LoaddedEffects.DodgeBurn;

            StringLczHue = SharedClasses.Strings.GetString("HueSlider");

            Text2dPoint = SharedClasses.XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData(new[] { Color.White });

            // Inner area is the component rectangle shrunk by Padding on each side.
            ItemsRectf = new SharedClasses.Rectanglef(
                Padding.Left + Rectf.X, 
                Padding.Top + Rectf.Y, 
                Rectf.Width - (Padding.Left + Padding.Right), 
                Rectf.Height - (Padding.Top + Padding.Bottom));

            float itemHeight = SharedClasses.PlatformSpec.PanelHeight;
            // Top of the bottom control block, which holds two panel rows and two margins: the
            // mode switch and buttons on the first row, the intensity ruler on the second.
            float MainOfsetY = (ItemsRectf.Y + ItemsRectf.Height - (SharedClasses.PlatformSpec.PanelHeight * 2f + SharedClasses.PlatformSpec.ItemsMargin * 2f));

            // Copy start state
            Text2DEff = SharedClasses.XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height);


            // Fills Text2DEff with the effect applied at the starting IntensityValue.
            ApplyEffect(ref Text2DSource);

            // The image fills the inner area down to one margin above the control block.
            var imgView = new SharedClasses.Rectanglef(
                ItemsRectf.X,
                ItemsRectf.Y,
                ItemsRectf.Width,
                (MainOfsetY - ItemsRectf.Y) - SharedClasses.PlatformSpec.ItemsMargin);

            // Brush size ratio for the largest brush; the ratio of the smallest brush to this one
            // sets the lower end of the brush size slider.
            var maxBrushSizeRatio = 8f;

            ImageMaskView = new UIImageMaskView(
                Game,
                imgView,
                ref Text2DSource,
                ref Text2DEff,
                ref Text2DEff,
                IsStaticTexture ? Color.White : Color.Black,
                HardnessValue,
                BrushSizeValue)
            {
                IsShowBrushSizeAfterLoaded = !IsDemo,
                IsDisposeSourceAfterUnload = IsDisposeSourceAfterUnload,
                IsPaintViewVisible = false,
                IsStaticTexture = IsStaticTexture,
                IsShowBrushSizeValue = true,
                IsInitWithFadeAnimation = true,
                BgColor = Color.Transparent,
                ControlBgColor = Color.Transparent,
                BrushColor = Color.White,
                MinScale = 1f,
                MaxScale = SharedClasses.PlatformSpec.MaxScale,
                FadeAnimDuralation = 1f,
                IsShowBrushCursor = true,
                IsShowBrushSize = false,
                IsShowPreview = false,
                IsShowPreviewOnTouch = false,
                PaintViewMaxSize = SharedClasses.PlatformSpec.PaintViewMaxSize,
                MaxBrushSizeRatio = maxBrushSizeRatio,
                BrushAlpha = BrushAlphaValue,
            };
            Game.Components.Add(ImageMaskView);
            // Initialize is called here, rather than left to the component collection, because
            // PaintView is used right after.
            ImageMaskView.Initialize();

            var brushSize1 = ImageMaskView.PaintView.GetBrushSize(maxBrushSizeRatio);
            var brushSizeMinRatio = IsDemo ? BrushSizeMinRatioForDemo : BrushSizeMinRatio;
            var brushSize2 = ImageMaskView.PaintView.GetBrushSize(brushSizeMinRatio);

            // Fraction of the largest brush that the smallest brush makes up; it becomes the
            // minimum of SliderBrushSize.
            var ratioBrushSize = brushSize2 / brushSize1;

            // Maps the starting fraction onto [ratio, 1]; for example, with ratio 0.1 and
            // BrushSizeValue 0.6 the result is 0.1 + 0.9 * 0.6 = 0.64.
            BrushSizeValue = ratioBrushSize + (1f - ratioBrushSize) * BrushSizeValue;

            // The x position is moved left by half a panel height times CornerRadius, so the
            // rounded part of the button can hang past the left edge.
            var rectCancel = new SharedClasses.Rectanglef(ItemsRectf.X + -(itemHeight / 2f) * CornerRadius, MainOfsetY,
            itemHeight, itemHeight);

            CancelButton = new UIButtonView(Game, rectCancel, SwitchModes.Icon, "Content/ComponentIcons/Cancel.png")
            {
                IsBackButton = true,
                CornerRadius = CornerRadius,
                BorderThickness = 1f * SharedClasses.PlatformSpec.Scale,
                TextScaleHeightRatio = .15f,
                IconCenterIsCornerRadius = true,
                BgColor = Color.Transparent,
                TextColor = SharedClasses.PlatformSpec.UITextColor,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
            };
            CancelButton.Initialize();
            // Both buttons start disabled and hidden; the open animation started in
            // ComponentOpenAnimation brings them in.
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;

            // Right-aligned square on the same row as the Cancel button.
            var rectOk = new SharedClasses.Rectanglef(ItemsRectf.X + ItemsRectf.Width - itemHeight, MainOfsetY,
            itemHeight, itemHeight);

            

            OkButton = new UIButtonView(Game, rectOk, SwitchModes.Icon, "Content/ComponentIcons/Ok.png")
            {
                CornerRadius = CornerRadius,
                BorderThickness = 1f * SharedClasses.PlatformSpec.Scale,
                TextScaleHeightRatio = .25f,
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


            // switch buttons
            List<string> switchTextLst = new List<string>
            {
                SharedClasses.Strings.GetString("Move"),
                SharedClasses.Strings.GetString("Apply"),
                SharedClasses.Strings.GetString("Wipe"),
                SharedClasses.Strings.GetString("Settings"),
            };

            List<string> switchIconLst = new List<string>
            {
               "Content/ComponentIcons/MultiTouch.png",
               "Content/ComponentIcons/Apply.png",
               "Content/ComponentIcons/Wipe.png",
               "Content/ComponentIcons/CompSettings.png",
            };

            // One square cell per mode, so the switch is four panel heights wide and centred.
            float switchWidth = switchTextLst.Count * itemHeight;

            var offSetBt = ItemsRectf.X + ItemsRectf.Width / 2f;

            var switchViewRect = new SharedClasses.Rectanglef(
            offSetBt - switchWidth / 2f,
            MainOfsetY,
            switchWidth,
            itemHeight);

            var selectedIndex = 0;  // itemtouch
            // Index order matches the switch lists: 0 move, 1 paint (labelled Apply), 2 wipe, 3
            // settings.
            if (IsStaticTexture)
            {
                selectedIndex = 2; // wipe
            }
            else
            {
                selectedIndex = 1; // itemtouch
            }

            // SwitchFuncButtons
            SwitchFuncButtons = new UISwitchView(Game, switchViewRect, switchTextLst, switchIconLst, selectedIndex)
            {
                BorderThickness = 1f * SharedClasses.PlatformSpec.Scale,
                CornerRadius = .7f,
                ThumbScale = .97f,
                TextScaleHeightRatio = .18f,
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


            // shadow size
            float sizeValue = switchWidth;
            float itemsHeight = SharedClasses.PlatformSpec.SliderHeight;
            // Second row of the control block, one margin below the switch row.
            var offSetY = MainOfsetY + itemHeight + SharedClasses.PlatformSpec.ItemsMargin;


            var ratioRulerWidth = 1.5f;
            var rulerWidth = Rectf.Width / ratioRulerWidth;

            var rulerIncirectRect = new SharedClasses.Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2f - rulerWidth / 2f,
                offSetY, rulerWidth, itemHeight);

            var rulerItemsLst = new List<string>();
            // Builds the labels "-20" through "20" (41 items), so index 20 is the label "0".
            for (float i = rulerIntensityStart; i < rulerIntensityEnd; i++)
            {
                rulerItemsLst.Add(i.ToString());
            }

            // The start index is |start| + IntensityValue; with -20 and 5 that is index 25, whose
            // label is "5".
            RulerSliderIntensity = new UIRulerSlider(Game, rulerIncirectRect, rulerItemsLst, "Content/ComponentIcons/Burn_1.png", "Content/ComponentIcons/Burn_2.png", (int)(Math.Abs(rulerIntensityStart) + IntensityValue))
            {
                FullText = "1",
                TextCenter = 1,
                BorderThickness = 1f * SharedClasses.PlatformSpec.Scale,
                CornerRadius = .7f,
                MaxDuralation = .75f,
                LoadingAnimMaxDuralation = .7f,
                IconMargin = 8f * SharedClasses.PlatformSpec.Scale,
                RulerLineWidth = 1f * SharedClasses.PlatformSpec.Scale,
                IconScale = .75f,
                ItemLeftMargin = 0f * SharedClasses.PlatformSpec.Scale,
                Padding = new SharedClasses.Margin(0, 0, 3, 3, SharedClasses.PlatformSpec.Scale),
                ItemSize = new SharedClasses.Sizef(width: rulerIncirectRect.Width / 16.25f, height: rulerIncirectRect.Height / 1.65f, scale: SharedClasses.PlatformSpec.Scale),
                SliderSelectMode = SharedClasses.SliderSelectModes.OnlyAnimationNear,
                GradientColor = Color.Black,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ControlBgColor = Color.Transparent,
                TextColor = SharedClasses.PlatformSpec.UITextColor,
                RulerColor = SharedClasses.PlatformSpec.UITextColor,
                CenterIndicatorColor = Color.Red,
            };
            RulerSliderIntensity.Initialize();
            RulerSliderIntensity.TouchCaptureStarted += RulerSliderIntensity_TouchCaptureStarted;
            RulerSliderIntensity.TouchCaptureFinished += RulerSliderIntensity_TouchCaptureFinished;
            Game.Components.Add(RulerSliderIntensity);

            // From here on offSetY is the gap above MainOfsetY; each slider is stacked one slider
            // height plus one margin above the previous one.
            offSetY = SharedClasses.PlatformSpec.ItemsMargin;


            // Opacity slider sits just above the control block, with a range of 1 to 100.
            var rectAlpha = new SharedClasses.Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2f - (sizeValue) / 2f,
                MainOfsetY - itemsHeight - offSetY, sizeValue, itemsHeight);


            SliderBrushAlpha = new UISliderView(Game, rectAlpha, 1f, 100f, BrushAlphaValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = SharedClasses.Strings.GetString("Opacity"),
                CornerRadius = 1f,
                ThumbScaleB = 0.95f,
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
            SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;


            offSetY += SharedClasses.PlatformSpec.ItemsMargin + itemsHeight;


            // Hardness slider sits one step above the opacity slider, with a range of 0 to 1.
            var rectHardness = new SharedClasses.Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2f - (sizeValue) / 2f,
                MainOfsetY - itemsHeight - offSetY, sizeValue, itemsHeight);

            SliderHardness = new UISliderView(Game, rectHardness, 0f, 1f, HardnessValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = SharedClasses.Strings.GetString("Hardness"),
                CornerRadius = 1f,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1f * SharedClasses.PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = Color.Transparent,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
                CenterTextColor = SharedClasses.PlatformSpec.UISliderTextColor,
            };
            SliderHardness.Initialize();
            Game.Components.Add(SliderHardness);
            SliderHardness.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderHardness.TouchCaptureFinished += Slider_TouchCaptureFinished;


            offSetY += SharedClasses.PlatformSpec.ItemsMargin + itemsHeight;


            // Brush size slider is the top of the stack; Update uses its top edge to decide
            // whether a touch in settings mode lands above the sliders.
            var rectBrushSize = new SharedClasses.Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2f - (sizeValue) / 2f,
                MainOfsetY - itemsHeight - offSetY, sizeValue, itemsHeight);

            // The minimum is ratioBrushSize, so the slider can never go below the smallest brush
            // worked out above.
            SliderBrushSize = new UISliderView(Game, rectBrushSize, ratioBrushSize, 1f, BrushSizeValue)
            {

                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = SharedClasses.Strings.GetString("Brush Size"),
                CornerRadius = 1f,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1f * SharedClasses.PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = Color.Transparent,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
                CenterTextColor = SharedClasses.PlatformSpec.UISliderTextColor,
            };
            SliderBrushSize.Initialize();
            Game.Components.Add(SliderBrushSize);
            SliderBrushSize.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushSize.TouchCaptureFinished += Slider_TouchCaptureFinished;

            // Pushes the remapped brush size into the mask view so the cursor matches the slider
            // from the first frame.
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
            
            // From here on Rectf and ItemsRectf are in scaled units; Center and the animation
            // pivots use these scaled values.
            Rectf = Rectf.Scale(SharedClasses.PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(SharedClasses.PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2f, ItemsRectf.Y + ItemsRectf.Height / 2f);

            ComponentOpenAnimation();

            // Sliders stay disabled until settings mode opens them through their own animation.
            SliderBrushSize.Enabled = false;
            SliderHardness.Enabled = false;
            SliderBrushAlpha.Enabled = false;
            // switch buttons
            SwitchFuncButtons_ItemSelected(null, new SharedClasses.ItemSelectedEventArgs()
            {
                Index = selectedIndex,
                LastIndex = -1,
            });
            base.LoadContent();
        }

        /// <summary>
        /// Moves the buttons, switch and settings sliders to a new rectangle. Unlike LoadContent,
        /// the button and switch row is placed at the top of the new inner area and the sliders are
        /// stacked above it. The ruler and the mask view are not moved here.
        /// </summary>
        public void ReSize(SharedClasses.Rectanglef rectf)
        {
            ItemsRectf = new SharedClasses.Rectanglef(
                    Padding.Left + rectf.X,
                    Padding.Top + rectf.Y,
                    rectf.Width - (Padding.Left + Padding.Right),
                    rectf.Height - (Padding.Top + Padding.Bottom));

            var itemHeight = SharedClasses.PlatformSpec.PanelHeight;

            // Same left overhang as in LoadContent, scaled by CornerRadius.
            var rectCancel = new SharedClasses.Rectanglef(ItemsRectf.X + -(itemHeight/2f)*CornerRadius, ItemsRectf.Y,
            itemHeight, itemHeight);

            CancelButton.ReSize(rectCancel);

            var rectOk = new SharedClasses.Rectanglef(ItemsRectf.X + ItemsRectf.Width - itemHeight, ItemsRectf.Y,
            itemHeight, itemHeight);

            OkButton.ReSize(rectOk);

            // Width is taken from the live switch item count, so it matches LoadContent's
            // four-cell width.
            var switchWidth = SwitchFuncButtons.LstTextItems.Count * itemHeight;


            var rectBt = new SharedClasses.Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2f - switchWidth / 2f, ItemsRectf.Y,
            switchWidth, itemHeight);

            SwitchFuncButtons.ReSize(rectBt);




            // shadow size
            float sizeValue = switchWidth;
            float itemsHeight = SharedClasses.PlatformSpec.SliderHeight;

            float offSetY = SharedClasses.PlatformSpec.ItemsMargin;
            var rectAlpha = new SharedClasses.Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2f - (sizeValue) / 2f, ItemsRectf.Y - itemsHeight - offSetY, sizeValue, itemsHeight);

            // The false flag is passed the same way for all three sliders.
            SliderBrushAlpha.ReSize(rectAlpha, false);

            offSetY += SharedClasses.PlatformSpec.ItemsMargin + itemsHeight;
            var rectHardness = new SharedClasses.Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2f - (sizeValue) / 2f, ItemsRectf.Y - itemsHeight - offSetY, sizeValue, itemsHeight);

            SliderHardness.ReSize(rectHardness, false);

            offSetY += SharedClasses.PlatformSpec.ItemsMargin + itemsHeight;
            var rectBrushSize = new SharedClasses.Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2f - (sizeValue) / 2f,
                ItemsRectf.Y - itemsHeight - offSetY, sizeValue, itemsHeight);

            SliderBrushSize.ReSize(rectBrushSize, false);

            offSetY += SharedClasses.PlatformSpec.ItemsMargin + itemHeight;
            var rectPaintType = new SharedClasses.Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2f - (sizeValue) / 2f,
                ItemsRectf.Y - itemsHeight - offSetY, sizeValue, itemHeight);



            // The incoming rectangle is stored in scaled units, matching the state after
            // LoadContent.
            Rectf = rectf.Scale(SharedClasses.PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(SharedClasses.PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2f, ItemsRectf.Y + ItemsRectf.Height / 2f);
        }


        // animation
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

            // The component is made active so Update can drive the animation, even if it was
            // hidden earlier.
            Enabled = true;
            Visible = true;

            TransformAnimation = new Vector2Animation();
            ScaleAnimation = new FloatAnimation();

            IsHide = isHide;
            IsDispose = isDispose;

            IsComponentAnimation = true;

            // Scale and translation share the same duration and delay, so both finish together.
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);

        }

        /// <summary>
        /// Called from Update while IsComponentAnimation is set. Only the transform animation
        /// decides when the run ends; the scale animation is read just while the transform
        /// animation is still running.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                // Zero means no scale value this frame, which sends the code to the
                // translation-only branch below.
                float scaleValue = 0;

                if (ScaleAnimation.IsAnimation)
                {
                    scaleValue = ScaleAnimation.Update(gameTime);
                }



                if (scaleValue != 0)
                {
                    var position = TransformAnimation.Update(gameTime);

                    // Moves the top centre of Rectf to the origin, scales, moves it back, then
                    // adds the animated offset, so the component grows and shrinks about its top
                    // centre.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2f), -(Rectf.Y), 0)) *
                                      Matrix.CreateScale(new Vector3(scaleValue, scaleValue, 1)) *
                                      Matrix.CreateTranslation(new Vector3((Rectf.X + Rectf.Width / 2f), Rectf.Y, 0)) *
                                      Matrix.CreateTranslation(new Vector3(position.X, position.Y, 0));


                }
                else
                {
                    // Translation only; the Vector2 is extended with a z of 1.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
                }
            }
            else
            {
                // Runs when the transform animation has ended: hide if asked, then unload if the
                // animation was a dispose animation.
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
        /// Each control starts at scale 0, placed so its top edge is at the bottom of the screen
        /// (offset = screen height minus its y), and springs up to scale 1 at its own spot with an
        /// elastic ease.
        /// </summary>
        void ComponentOpenAnimation()
        {
            SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                0f, 1f, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);

            // In demo mode the Ok button is never animated in and stays hidden.
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                  0f, 1f, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
               0f, 1f, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);

            RulerSliderIntensity.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
               0f, 1f, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - RulerSliderIntensity.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        /// Shuts the panel down: each child shrinks to 0.8 and slides below the screen over 0.4
        /// seconds with hide and dispose set, the mask view fades out, and this component runs the
        /// same animation so ComponentAnimation calls Unload when it ends.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            var duralation = .4f;

            SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, .8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), duralation, Delay, true, true);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                    1f, .8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), duralation, Delay, true, true);
            }
            else
            {
                // In demo mode the Ok button was never shown, so it is unloaded right away instead
                // of animated.
                OkButton.Unload();
            }


            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                1f, .8f, Vector2.Zero, new Vector2(0,  SharedClasses.PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), duralation, Delay, true, true);

            RulerSliderIntensity.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, .8f, Vector2.Zero,
                new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - RulerSliderIntensity.Rectf.Y), duralation, Delay, true, true);


            ImageMaskView.FadeCloseAnimation();


            // When settings are open (index 3) the sliders are visible and are animated out with
            // dispose; otherwise they are unloaded at once.
            if (SwitchFuncButtons.SelectedIndex == 3)
                SettingCloseAnimation(true);
            else
            {
                SliderBrushSize.Unload();
                SliderHardness.Unload();
                SliderBrushAlpha.Unload();

            }

            SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, .8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - Rectf.Y), duralation, Delay, true, true);
        }

        /// <summary>
        /// Brings the three settings sliders in from below the screen with the same elastic open
        /// motion as the main controls.
        /// </summary>
        private void SettingOpenAnimation()
        {
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                0f, 1f, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero, Duralation, Delay);

            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                0f, 1f, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), Vector2.Zero, Duralation, Delay);

            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
               0f, 1f, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        /// Slides the sliders below the screen while shrinking them to 0.6 and hides them; with
        /// isDispose they also unload when the animation ends, which is how ComponentCloseAnimation
        /// uses it.
        /// </summary>
        private void SettingCloseAnimation(bool isDispose = false)
        {
            var duralation = .4f;

            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                1f, .6f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), duralation, Delay, true, isDispose);

            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                1f, .6f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), duralation, Delay, true, isDispose);

            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn,
                1f, .6f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), duralation, Delay, true, isDispose);
        }

        // main
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // The animation step runs before the IsDisposing check, so a close animation keeps
            // advancing until it calls Unload.
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }

            if (IsDisposing)
                return;


            // Each slider is checked only while it is held or still animating, and its handler
            // runs only if the value changed, which keeps the mask view from rebuilding the brush
            // every frame.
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


            // The touch snapshot is shared through LoadedEffects and tagged with a counter; the
            // rest of Update runs only when the counter has moved, so each touch frame is handled
            // once.
            if (TCollectionIndex != SharedClasses.LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = SharedClasses.LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }

            TCollection = SharedClasses.LoaddedEffects.TCollection;

            // In settings mode, a touch above the top slider (less one margin) returns the switch
            // to the last drawing mode. This is skipped while a slider is held (the brush size
            // preview is showing) or while IsDontTouch is set.
            if (!ImageMaskView.IsShowBrushSize && !IsDontTouch && TCollection.Count > 0 &&
                ImageMaskView.PaintMode == SharedClasses.PaintModes.Settings)
            {
                if (TCollection[0].Position.Y < SliderBrushSize.Rectf.Y - SharedClasses.PlatformSpec.ItemsMargin)
                {
                    SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
                    return;
                }
            }

        }

        /// <summary>
        /// When the user releases the ruler, sets the new intensity and redraws the effect. With
        /// start -20 and end 21 the offset terms cancel (-20 + 40 / 2 = 0), so IntensityValue
        /// becomes the ruler's Value.
        /// </summary>
        private void RulerSliderIntensity_TouchCaptureFinished(object? sender, EventArgs e)
        {

            IntensityValue = rulerIntensityStart + (rulerIntensityEnd - rulerIntensityStart - 1) / 2f + RulerSliderIntensity.Value;

            // For a non-static texture, the current mask is first committed to the result and then
            // cleared, so strokes made at the old intensity are kept before the effect layer
            // changes.
            if (!ImageMaskView.IsStaticTexture)
            {
                ImageMaskView.UpdateResult();
                ImageMaskView.ClearMask(Color.Black);
            }
            // Redraws Text2DEff from the mask view's backup result using the new IntensityValue.
            ApplyEffect(ref ImageMaskView.Text2DResultBackup);
            if (ImageMaskView.IsStaticTexture) ImageMaskView.IsUpdateLayoutInDraw = true;

        }

        private void RulerSliderIntensity_TouchCaptureStarted(object? sender, EventArgs e)
        {

        }

        /// <summary>
        /// The brush size preview on the image shows only while a settings slider is held.
        /// </summary>
        private void Slider_TouchCaptureFinished(object? sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = false;
        }

        private void Slider_TouchCaptureStarted(object? sender, EventArgs e)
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
            // The slider keeps a float value; it is cut to an int before being stored and sent to
            // the mask view.
            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            ImageMaskView.SetBrushAlpha(BrushAlphaValue);
        }

        private void SliderHardnessChanged()
        {
            HardnessValue = SliderHardness.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        /// <summary>
        /// Maps the switch index to a mask paint mode. Leaving index 3 hides the settings sliders
        /// without disposing them, so they can open again, and only modes 0 to 2 are recorded as
        /// the mode to return to.
        /// </summary>
        private void SwitchFuncButtons_ItemSelected(object? sender, SharedClasses.ItemSelectedEventArgs e)
        {
            if (e.Index != 3 && e.LastIndex == 3)
            {
                SettingCloseAnimation();
            }

            switch (e.Index)
            {
                case 0: // move mask
                    {

                        ImageMaskView.PaintMode = SharedClasses.PaintModes.Move;

                        LastSelectedIndex = 0;
                        break;
                    }
                case 1: // paint mask
                    {

                        ImageMaskView.PaintMode = SharedClasses.PaintModes.Paint;

                        LastSelectedIndex = 1;
                        break;
                    }
                case 2: // erase mask
                    {
                        ImageMaskView.PaintMode = SharedClasses.PaintModes.Eraser;

                        LastSelectedIndex = 2;
                        break;
                    }
                // The settings mode is not stored in LastSelectedIndex, so dismissing settings
                // goes back to the previous drawing mode.
                case 3: // pen settings
                    {
                        ImageMaskView.PaintMode = SharedClasses.PaintModes.Settings;

                        SettingOpenAnimation();

                        break;
                    }
            }
        }

        /// <summary>
        /// Resets the painted result to black and asks the mask view to refresh its layout. In demo
        /// mode it first marks the demo finished, halves the brush size minimum (BrushSizeMinRatio
        /// / BrushSizeMinRatioForDemo = 2, so a minimum of 0.1 becomes 0.05) and hides that slider.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;


                SliderBrushSize.ReInit(SliderBrushSize.Min / (BrushSizeMinRatio / BrushSizeMinRatioForDemo), 1f, BrushSizeValue);
                SliderBrushSize.Enabled = false;
                SliderBrushSize.Visible = false;
            }
            ImageMaskView.ClearResult(Color.Black);

            ImageMaskView.IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Throws away the painted result (unless the texture is static) and closes. The handler
        /// unhooks itself first so a second click during the close animation starts nothing.
        /// </summary>
        private void CancelButton_Clicked(object? sender, EventArgs e)
        {
            if (!IsStaticTexture)
            {
                ImageMaskView.ClearResult(Color.Black);
            }

            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }

        /// <summary>
        /// Commits the mask view's result, then unhooks itself and closes, the same way as Cancel.
        /// </summary>
        private void OkButton_Clicked(object? sender, EventArgs e)
        {
            ImageMaskView.SaveResult();

            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws a filled box by stretching the 1x1 white texture with the scale, which is taken as
        /// a size in pixels: size.X wide and size.Y plus 10 scaled pixels tall, in the on-screen
        /// text background colour.
        /// </summary>
        void DrawRoundedRect(Vector2 pos, Vector2 size)
        {
            var height = size.X;
            var width = size.Y;

            var scale = new Vector2(height, width + 10f * SharedClasses.PlatformSpec.Scale);

            SBatch.Begin(SpriteSortMode.BackToFront, SharedClasses.PlatformSpec.BlendState);
            SBatch.Draw(Text2dPoint, pos, null, SharedClasses.PlatformSpec.OnScreenTextBgColor, 0f,
                Vector2.Zero, scale, SpriteEffects.None, 0);
            SBatch.End();
        }

        /// <summary>
        /// Renders text2d into Text2DEff through the DodgeBurn effect. The intensity parameter is
        /// (50 - IntensityValue) / 100, so IntensityValue 5 gives 0.45, -20 gives 0.70 and 20 gives
        /// 0.30.
        /// </summary>
        void ApplyEffect(ref Texture2D text2d)
        {
            var iValue = 100 - (50 + IntensityValue);

            GraphicsDevice.SetRenderTarget(Text2DEff);

            // Cleared to white first, so any area the source texture does not cover stays white.
            GraphicsDevice.Clear(Color.White);
            // Immediate sort mode makes the pass applied below take effect for the next Draw call.
            SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState);

            EffBurn.Parameters["intensity"].SetValue(iValue * .01f);

            EffBurn.CurrentTechnique.Passes[0].Apply();

            SBatch.Draw(text2d, Vector2.Zero, Color.White);

            SBatch.End();
            // Drop the render target and get the result as a texture
            GraphicsDevice.SetRenderTarget(null);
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
        /// Final teardown, called when the dispose animation ends. It deactivates the component,
        /// removes it from Game.Components, releases its animations and the 1x1 texture, then
        /// disposes the component. The child controls are handled through their own animations or
        /// Unload calls in ComponentCloseAnimation, not here.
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

            // Text2dPoint is used without a null check, so this relies on Unload running only
            // once, after LoadContent.
            Text2dPoint.Dispose();
            Text2dPoint = null;

            base.Dispose();
        }

        protected override void OnVisibleChanged(object? sender, EventArgs args)
        {
            base.OnVisibleChanged(sender, args);
        }

        protected override void OnEnabledChanged(object? sender, EventArgs args)
        {
            base.OnEnabledChanged(sender, args);
        }
    }
}
