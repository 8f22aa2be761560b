/*
 * Runs a full-screen highlights-and-shadows editor for one image. LoadContent wraps the source
 * texture in a mask-painting view and adds the sliders, buttons and switches as separate game
 * components, laid out in unscaled units; it then scales this component's own rectangles by
 * PlatformSpec.Scale. While the Highlights or Shadows slider is dragged, the mask view is hidden
 * and this component's Draw shows a live preview through the highlights/shadows effect and the
 * painted mask. When Update sees the drag end, the effect is baked into the render target the mask
 * view was built with. The function switch sets the mask view's paint mode and opens or closes a
 * settings panel of brush sliders and mask buttons. Ok saves the result through the mask view and
 * Cancel does not; both start close animations that end in Unload.
 */
using System;
using XnaUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input.Touch;
using XNAAnimation;
using SharedClasses;

namespace XnaUI
{
    /// <summary>
    /// Holds the editor's state and its child components. The children are added to Game.Components
    /// by LoadContent and draw on their own: controls at DrawOrder 3, the mask view at 1 and this
    /// component at 0, so its preview is drawn beneath the controls.
    /// </summary>
    public class HighlightsShadowsComp : DrawableGameComponent
    {
        SpriteBatch SBatch;
        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }
        public bool IsDisposing { get; private set; }
        UIButtonView BtnReset;
        UISwitchView SwitchFuncButtons;
        UISliderView 
        SliderHardness, 
        SliderBrushSize, 
        SliderBrushAlpha,
        SliderHighlights,
        SliderShadows;
        UISwitchButtonView SwitchMaskButtons;
        UIImageMaskView ImageMaskView;
        UITextModBigIcon TextView;

        /// <summary>
        /// Function-switch index (0 Move, 1 Apply, 2 Wipe) that a touch on the image returns to
        /// when it leaves the settings panel. Selecting Settings (3) does not overwrite it.
        /// </summary>
        int LastSelectedIndex = 0;
        /// <summary>
        /// Set while a Highlights/Shadows drag is previewed on the static texture. Draw then paints
        /// the two-line readout built by PrepareDrawValues.
        /// </summary>
        bool IsDrawValues = false;

        /// <summary>
        /// Duration in seconds for the open, settings-open and prompt-bounce animations. The close
        /// animations use a local 0.4 instead.
        /// </summary>
        float Duralation = 1f; // Animation
        /// <summary>
        /// Last values pushed to the effect or the brush. Update compares them with the sliders
        /// every frame and calls the change handlers only when they differ. Highlights and shadows
        /// start at 1, the midpoint of their 0-to-2 sliders, which is also the value Reset and
        /// Clean return to.
        /// </summary>
        float HardnessValue = 0f;
        float HighlightsValue = 1;
        float ShadowsValue = 1;
        /// <summary>
        /// Starts as a 0-to-1 fraction and is remapped in LoadContent into the brush-size slider's
        /// range of minBrushSize to 1.
        /// </summary>
        float BrushSizeValue = 0.65f;
        int BrushAlphaValue = 5;
        /// <summary>
        /// Picks static or dynamic behaviour of the mask view. It decides the starting tool,
        /// whether the mask buttons appear and how a Highlights/Shadows drag is previewed.
        /// </summary>
        bool IsStaticTexture = true;
        public float CornerRadius = PlatformSpec.ItemsCornerRadius;

        /// <summary>
        /// The same Text2DEff object is passed to the mask view's constructor, and ApplyEffect
        /// redraws its contents in place. Rt2dBgClip is the blurred background strip that
        /// DrawEffect draws over the control area during a preview.
        /// </summary>
        RenderTarget2D Text2DEff, Rt2dBgClip;
        /// <summary>
        /// Text2DSource is the image being edited. Text2dPoint is a 1x1 texture used as the effect
        /// mask in ApplyEffect and, stretched, as the fill for the readout background.
        /// </summary>
        Texture2D Text2DSource, Text2dPoint;
        Effect EffHighLightsAndShadows; // for draw 
        SpriteFont Font;
        /// <summary>
        /// Drives the looping "start from here" prompt. Each time it finishes, its handler restarts
        /// it as a timer and bounces the prompt, until the cycle counter passes its maximum.
        /// </summary>
        FloatAnimation StartFromHereAnimation;
        /// <summary>
        /// Start delay, in seconds, for the component animations started in this class.
        /// </summary>
        float Delay = 0;
        /// <summary>
        /// Centre of the scaled ItemsRectf; its X centres the value readout.
        /// </summary>
        Vector2 Center;
        /// <summary>
        /// Latest touch snapshot copied from LoaddedEffects. Update reads it only when the shared
        /// index changes.
        /// </summary>
        TouchCollection TCollection;
        string StringLczHighlights;
        string StringLczShadows;
        /// <summary>
        /// Readout text and its measurements. FullTextSize is the unscaled measured size and
        /// TextScale fits it to twice the on-screen text height. textSize is the scaled size that
        /// sets the background band's height, and TextSizeOrigin is half the unscaled size.
        /// </summary>
        string DrawValues;
        Vector2 FullTextSize;
        float TextScale;
        Vector2 textSize;
        Vector2 TextSizeOrigin;
        /// <summary>
        /// Counts finished prompt cycles. Once it exceeds StartFromHereDialogShowMax the prompt
        /// fades out; Clean resets it to 0.
        /// </summary>
        int StartFromHereDialogShowIndex=0;
        int StartFromHereDialogShowMax = 50;

        /// <summary>
        /// With IsDemo set, the Ok button is skipped and the prompt is not started by LoadContent.
        /// Clean sets IsDemoFinished when running as a demo.
        /// </summary>
        public bool IsDemoFinished = false;
        public bool IsDemo = false;

        /// <summary>
        /// Last LoaddedEffects.TCollectionIndex handled by Update, which skips the touch check
        /// while the two match.
        /// </summary>
        int TCollectionIndex = -1;
        private bool _IsDontTouch = false;
        /// <summary>
        /// Copied into the mask view's setting of the same name during LoadContent, so it has to be
        /// set before LoadContent runs.
        /// </summary>
        public bool IsDisposeSourceAfterUnload = false;
        /// <summary>
        /// When true, Update ignores touches in the check that leaves the settings panel.
        /// </summary>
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
        /// Insets subtracted from Rectf to give ItemsRectf, in the same unscaled units. Set them
        /// before LoadContent or ReSize.
        /// </summary>
        public Margin Padding;
        /// <summary>
        /// Both rectangles are in unscaled layout units while LoadContent or ReSize builds the
        /// children. Afterwards they are multiplied by PlatformSpec.Scale, and GetRectf divides the
        /// scale back out.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        /// <summary>
        /// Top of the bottom control block, in unscaled units. The function row, the two effect
        /// sliders below it and the settings stack above it are all placed from this Y.
        /// </summary>
        float ComponentsStartY;
        /// <summary>
        /// True while a Highlights/Shadows change is being previewed. Draw then renders the effect
        /// itself, and Update watches for the frame on which to bake it.
        /// </summary>
        public bool IsApplyEffectInDraw { get; private set; }
        #region ComponentAnimatio
        /// <summary>
        /// Top-left of the blurred background strip in screen pixels. It is used both to render
        /// Rt2dBgClip and to draw it.
        /// </summary>
        Vector2 BgPos;
        /// <summary>
        /// State for this component's own scale-and-slide animation. SetMatrixAnimation fills the
        /// animations and flags, and ComponentAnimation turns them into MatrixComponentAnimation.
        /// When the animation ends, ComponentAnimation hides the component and/or calls Unload,
        /// according to IsHide and IsDispose.
        /// </summary>
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;
        bool IsHide;
        bool IsDispose;
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;
        #endregion
        /// <summary>
        /// Set when a Highlights/Shadows drag begins and cleared when the result is baked. This
        /// makes the reveal of the function switch and the dismissal of the prompt happen only
        /// after a real drag.
        /// </summary>
        bool SliderTouchCaptureStart = false;
        
        /// <summary>
        /// Only stores the unscaled layout rectangle and the image; all children and GPU resources
        /// are created in LoadContent. The ref parameter is only read, so reassigning the caller's
        /// variable later does not change Text2DSource.
        /// </summary>
        public HighlightsShadowsComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
            DrawOrder = 0;
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        /// <summary>
        /// Returns Rectf divided by PlatformSpec.Scale. After LoadContent or ReSize has scaled
        /// Rectf, this gives back the layout rectangle; for example, a width of 1080 at Scale 1.5
        /// gives 720.
        /// </summary>
        public Rectanglef GetRectf() { return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);  }

        /// <summary>
        /// Builds everything in order: shared resources, the mask view and the first effect result,
        /// the controls in unscaled coordinates, the scaling of this component's rectangles, the
        /// background strip, the open animation, and finally the paint mode for the starting switch
        /// index. ApplyEffect needs SBatch and Text2DEff to exist, and LoadBgClip needs the
        /// unscaled ComponentsStartY.
        /// </summary>
        protected override void LoadContent()
        {
            // The SpriteBatch comes from Game.Services, so it must be registered before this
            // component loads.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Font = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);
            // A single pixel with every bit set, i.e. opaque white. It is passed as the effect
            // mask in ApplyEffect in place of a painted mask.
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData(new[] { -1 });

            StringLczHighlights = Strings.GetString("Highlights");
            StringLczShadows = Strings.GetString("Shadows");

            // Content area: Rectf shrunk by Padding on each side. For example, Rectf 0,0,720,1280
            // with Padding 10 all round gives 10,10,700,1260.
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            float BtnSize = PlatformSpec.PanelHeight;
            // Reserves room at the bottom for one button row, two slider rows and three margins.
            // For example, bottom 1270, PanelHeight 60, SliderHeight 40 and ItemsMargin 10 give
            // 1270 - (60 + 80 + 30) = 1100.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (PlatformSpec.PanelHeight + PlatformSpec.SliderHeight * 2 + PlatformSpec.ItemsMargin * 3);

            #region CreateComponents
            #region paints
            EffHighLightsAndShadows = LoaddedEffects.HighLightAndShadowsEffect;
            // Same size as the source, so ApplyEffect can draw the image 1:1 into it.
            Text2DEff = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height);

            // Bakes the starting values (both 1) into Text2DEff before the mask view is created
            // with it.
            ApplyEffect(ref Text2DSource);
            
            // The mask view fills the content area down to one margin above the control block.
            Rectanglef maskrectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, ItemsRectf.Width, ComponentsStartY - ItemsRectf.Y - PlatformSpec.ItemsMargin);
            float maxBrushSizeRatio = 6;
            // Text2DEff is passed for two of the texture parameters. The colour argument is white
            // in static mode and black otherwise.
            ImageMaskView = new UIImageMaskView(Game, maskrectf, ref Text2DSource, ref Text2DEff, ref Text2DEff, (IsStaticTexture) ? Color.White : Color.Black, HardnessValue, BrushSizeValue)
            {
                IsShowBrushSizeAfterLoaded = false,
                IsDisposeSourceAfterUnload = IsDisposeSourceAfterUnload,
                IsPaintViewVisible = false,
                IsStaticTexture = IsStaticTexture, //false: Dynamic, true: Static(the first time touch retrived)
                IsShowBrushSizeValue = true,
                IsInitWithFadeAnimation = true, 
                BgColor = Color.Blue,
                ControlBgColor = Color.Transparent,
                BrushColor = Color.White,
                MinScale = 1,
                MaxScale = PlatformSpec.MaxScale,
                FadeAnimDuralation = 1f, 
                IsShowBrushCursor = true,
                IsShowBrushSize = false,
                IsShowPreview = false,
                IsShowPreviewOnTouch = !IsStaticTexture,
                PaintViewMaxSize = PlatformSpec.PaintViewMaxSize,
                MaxBrushSizeRatio = maxBrushSizeRatio,
                BrushAlpha = BrushAlphaValue,
            };
            Game.Components.Add(ImageMaskView);
            // Touch on the image stays off until the first Highlights/Shadows drag ends. The
            // finish handler then turns it on and reveals the function switch.
            ImageMaskView.IsDontTouch = true;
            ImageMaskView.Initialize();
            ImageMaskView.DrawOrder = 1;
            // minBrushSize is the brush size at ratio 100 divided by the brush size at the maximum
            // ratio of 6. It becomes the lower bound of the brush-size slider.
            float brushSize = ImageMaskView.PaintView.GetBrushSize(maxBrushSizeRatio);
            float maxbrushSize = 100;
            float minBrushSize = ImageMaskView.PaintView.GetBrushSize(maxbrushSize) / brushSize;
            // Maps the stored 0.65 fraction into minBrushSize..1; for example, a minimum of 0.1
            // gives 0.1 + 0.9 * 0.65 = 0.685. This value and the hardness are pushed into the
            // brush once the settings sliders exist.
            BrushSizeValue = minBrushSize + (1- minBrushSize) * BrushSizeValue;
            #endregion
            
            #region buttons
            // Cancel sits at the left edge, moved further left by half a button times
            // CornerRadius. With BtnSize 60 and radius 0.5 it starts 15 units left of
            // ItemsRectf.X.
            Rectanglef cancelRect = new Rectanglef(ItemsRectf.X + (-BtnSize / 2 * CornerRadius), ComponentsStartY, BtnSize, BtnSize);
            CancelButton = new UIButtonView(Game, cancelRect, SwitchModes.TextAndIcon, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.Vertical, "")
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
            // Ok, Cancel and the function switch start hidden and disabled. ComponentOpenAnimation
            // starts the slide-in for Ok and Cancel; the switch is animated in after the first
            // effect drag.
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;

            Rectanglef okRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - BtnSize, ComponentsStartY, BtnSize, BtnSize);
            OkButton = new UIButtonView(Game, okRect, SwitchModes.TextAndIcon, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.Vertical, "")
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

            // The item order fixes the indexes used throughout the class: 0 Move, 1 Apply (Paint),
            // 2 Wipe (Eraser), 3 Settings.
            List<string> strFuncList = new List<string>() { Strings.GetString("Move"), Strings.GetString("Apply"), Strings.GetString("Wipe"), Strings.GetString("Settings") };
            List<string> pathFuncIcon = new List<string>()
            {
                "Content/ComponentIcons/MultiTouch.png", "Content/ComponentIcons/Apply.png", "Content/ComponentIcons/Wipe.png",
                "Content/ComponentIcons/CompSettings.png"
            };
            // One button width per item. Every slider and the mask-button row reuse this width so
            // the block lines up; for example, 4 items at 60 gives a 240-wide block centred in the
            // content area.
            float switchWidth = strFuncList.Count * BtnSize;
            Rectanglef switchRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - switchWidth / 2, ComponentsStartY, switchWidth, BtnSize);
            // Static mode starts on Wipe (Eraser), otherwise on Apply (Paint).
            int selIndex = IsStaticTexture ? 2 : 1;
            SwitchFuncButtons = new UISwitchView(Game, switchRect, strFuncList, pathFuncIcon, selIndex)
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

            SwitchFuncButtons.Initialize();
            SwitchFuncButtons.DrawOrder = 3;
            Game.Components.Add(SwitchFuncButtons);
            SwitchFuncButtons.Enabled = false;
            SwitchFuncButtons.Visible = false;
            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;

            // Slider Highlights
            float SliderWidth = switchWidth;
            float SliderHeight = PlatformSpec.SliderHeight;
            // The Highlights slider sits one button row plus a margin below ComponentsStartY, and
            // Shadows sits one slider plus a margin below that.
            float SliderStartY = ComponentsStartY + BtnSize + PlatformSpec.ItemsMargin;
            Rectanglef rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2, SliderStartY, SliderWidth, SliderHeight);
            // Range 0 to 2 with 1 as the neutral start. Update reads Value every frame instead of
            // subscribing to a change event.
            SliderHighlights = new UISliderView(Game, rectf, 0, 2, HighlightsValue)
            {
                FloatingPoint = true, // default be false
                IsCalcValueInAnimation = true, // default be true:  for drawValues
                CenterText = Strings.GetString("Highlights"),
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
            SliderHighlights.Initialize();
            SliderHighlights.DrawOrder = 3;
            Game.Components.Add(SliderHighlights);
            // Both effect sliders share this start handler. There is no finish subscription;
            // Update detects the end of a drag by polling.
            SliderHighlights.TouchCaptureStarted += SliderHighlightsShadows_TouchCaptureStarted;

            StartFromHereAnimation = new FloatAnimation();
            bool isInitWithFadeAnimation = true;
            float fadeAnimDuralation = 0.5f;
            float fadeAnimDelay = 0;

            float btnHeight = 200f * PlatformSpec.AddFitScale;
            // The prompt is btnHeight wide and btnWidth (btnHeight / 6.5494) tall, centred, and
            // placed half a margin above the Highlights slider.
            float btnWidth = btnHeight / 6.5494f;

            
            Rectanglef tVRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - btnHeight / 2, SliderStartY-btnWidth-PlatformSpec.ItemsMargin/2, btnHeight, btnWidth);
            TextView = new UITextModBigIcon(Game, tVRect, SwitchModes.TextAndIcon, "Content/ComponentIcons/StartHereDialog2.png", ButtonContentModes.Vertical, Strings.GetString("StartFromHere"))
            {
                IsInitWithFadeAnimation = isInitWithFadeAnimation,
                FadeAnimDuralation = fadeAnimDuralation,
                FadeAnimDelay = fadeAnimDelay,
                CornerRadius = 0.5f,
                BorderThickness =1 * PlatformSpec.Scale,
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
            TextView.DrawOrder = 3;
            Game.Components.Add(TextView);
            // In demo mode the prompt is hidden and its animation is not started here. Otherwise a
            // 2-second elastic run starts the loop handled by StartFromHereAnimation_Finished.
            if(IsDemo) TextView.Visible = false;
            else StartFromHereAnimation.Init(0, 1, Elastic.EaseInOut, 2, false, false, 0);

            StartFromHereAnimation.Finished += StartFromHereAnimation_Finished;

            SliderStartY += (PlatformSpec.ItemsMargin + SliderHeight);
            Rectanglef rectfShadows = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2, SliderStartY, SliderWidth, SliderHeight);
            SliderShadows = new UISliderView(Game, rectfShadows, 0, 2, ShadowsValue)
            {
                FloatingPoint = true, // default be false
                IsCalcValueInAnimation = true, // default be true:  for drawValues
                CenterText = Strings.GetString("Shadows"),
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
            SliderShadows.Initialize();
            SliderShadows.DrawOrder = 3;
            Game.Components.Add(SliderShadows);
            SliderShadows.TouchCaptureStarted += SliderHighlightsShadows_TouchCaptureStarted;

            // The reset button is 65% of a panel row, placed one margin in from the bottom-left
            // corner of the content area.
            float resBtnSize = PlatformSpec.PanelHeight * 0.65f;
            float resBtnMargin = PlatformSpec.ItemsMargin;
            Rectanglef resetBtnRect = new Rectanglef(ItemsRectf.X + resBtnMargin, ItemsRectf.Y + ItemsRectf.Height - (resBtnSize + resBtnMargin), resBtnSize, resBtnSize);
            BtnReset = new UIButtonView(Game, resetBtnRect, SwitchModes.TextAndIcon, "Content/ComponentIcons/Reset.png", null, ButtonContentModes.Vertical, "")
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
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            BtnReset.Initialize();
            BtnReset.DrawOrder = 3;
            // The later assignment wins, so Reset draws at 103, above the order-3 controls.
            BtnReset.DrawOrder = 103;
            Game.Components.Add(BtnReset);
            BtnReset.Clicked += BtnReset_Clicked;

            // Settings
            SliderStartY = PlatformSpec.ItemsMargin;
            // SliderStartY now measures a distance above ComponentsStartY, and each settings row
            // sits at ComponentsStartY - SliderHeight - SliderStartY, so the rows stack upward.
            // With ComponentsStartY 1100, SliderHeight 40, ItemsMargin 10 and BtnSize 60, opacity
            // lands at Y 1050, hardness at 1000, size at 950 and the mask buttons at 880.
            Rectanglef rectBrushAlpha = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2, ComponentsStartY - SliderHeight - SliderStartY, SliderWidth, SliderHeight);
            SliderBrushAlpha = new UISliderView(Game, rectBrushAlpha, 1, 100, BrushAlphaValue)
            {
                FloatingPoint = true, // default be false
                IsCalcValueInAnimation = true, // default be true:  for drawValues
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
            // The settings sliders show the mask view's brush-size preview only while they are
            // being dragged.
            SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;

            SliderStartY += (PlatformSpec.ItemsMargin + SliderHeight);
            Rectanglef rectBrushHardness = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2, ComponentsStartY - SliderHeight - SliderStartY, SliderWidth, SliderHeight);
            SliderHardness = new UISliderView(Game, rectBrushHardness, 0, 1, HardnessValue)
            {
                FloatingPoint = true, // default be false
                IsCalcValueInAnimation = true, // default be true:  for drawValues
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

            SliderStartY += (PlatformSpec.ItemsMargin + SliderHeight);
            Rectanglef rectBrushSize = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2, ComponentsStartY - SliderHeight - SliderStartY, SliderWidth, SliderHeight);
            // The lower bound is minBrushSize from above, so the slider cannot go below the size
            // of the ratio-100 brush.
            SliderBrushSize = new UISliderView(Game, rectBrushSize, minBrushSize, 1, BrushSizeValue)
            {
                FloatingPoint = true, // default be false
                IsCalcValueInAnimation = true, // default be true:  for drawValues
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
            // UpdateBrush for Initialize Brush
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);

            // The mask-button row is a full button tall, so this step adds BtnSize instead of
            // SliderHeight.
            SliderStartY += (PlatformSpec.ItemsMargin + BtnSize);
            float switchBtnWidth = SliderWidth;
            Rectanglef switchBtnRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - switchBtnWidth / 2, ComponentsStartY - SliderHeight - SliderStartY, switchBtnWidth, BtnSize);
            List<string> strSwitchMaskBtn = new List<string>() { Strings.GetString("Invert"), Strings.GetString("Clear"), Strings.GetString("Fill") };
            List<string> pathSwitchMaskBtn = new List<string>()
            {
                "Content/ComponentIcons/Invert.png", "Content/ComponentIcons/Clear.png", "Content/ComponentIcons/Fill.png"
            };
            // Starts with no selection (-1) and drops its selection after each press, so Invert,
            // Clear and Fill behave as momentary buttons.
            SwitchMaskButtons = new UISwitchButtonView(Game, switchBtnRect, strSwitchMaskBtn, pathSwitchMaskBtn, -1)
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
                TextColor = PlatformSpec.UITextColor,
            };
            SwitchMaskButtons.Initialize();
            SwitchMaskButtons.DrawOrder = 3;
            Game.Components.Add(SwitchMaskButtons);
            SwitchMaskButtons.ItemSelected += SwitchMaskButtons_ItemSelected;

            // The mask buttons are offered only for the static texture.
            if (!IsStaticTexture)
            {
                SwitchMaskButtons.Enabled = false;
                SwitchMaskButtons.Visible = false;
            }
            #endregion

            #endregion

            #region Scale
            // Everything above was laid out in unscaled units. From here Rectf and ItemsRectf are
            // in device pixels, which CalcSourceRect and the drawing code rely on.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);
            #endregion
            // Renders the blurred strip once so every preview frame can reuse it. It has to run
            // after layout because it reads ComponentsStartY.
            LoadBgClip();
            ComponentOpenAnimation();
            // The settings controls are disabled now and animated in by SettingOpenAnimation when
            // Settings is chosen.
            SwitchMaskButtons.Enabled = false;
            SliderBrushSize.Enabled = false;
            SliderHardness.Enabled = false;
            SliderBrushAlpha.Enabled = false;
            // Calls the switch handler directly so the mask view's PaintMode and LastSelectedIndex
            // match selIndex. Passing LastIndex -1 keeps the handler from running the settings
            // close animation.
            SwitchFuncButtons_ItemSelected(null, new ItemSelectedEventArgs() { Index = selIndex, LastIndex = -1 });
            base.LoadContent();
        }

        /// <summary>
        /// Copies the part of the blurred app background that lies behind the control block, from
        /// one margin above ComponentsStartY to the bottom of the screen, into Rt2dBgClip. The blur
        /// texture is stretched to the real resolution and drawn at -BgPos, so the strip's first
        /// row is the background's row at marginTop. For example, a 1280-high screen with marginTop
        /// 1000 gives a 280-high strip.
        /// </summary>
        private void LoadBgClip()
        {
            float marginTop = (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale;
            float clipWidth = PlatformSpec.RealResolution.Width;
            float clipHeight = PlatformSpec.RealResolution.Height - marginTop;
            // Stretch factors that map the blur texture onto the full real resolution; for
            // example, a 360x640 blur on a 720x1280 screen gives 2,2.
            Vector2 scale = new Vector2((float)PlatformSpec.RealResolution.Width / BGComp.Text2dBlur.Width, (float)PlatformSpec.RealResolution.Height / BGComp.Text2dBlur.Height);
            BgPos = new Vector2(0, marginTop);
            Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)clipWidth, (int)clipHeight);
            GraphicsDevice.SetRenderTarget(Rt2dBgClip);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(BGComp.Text2dBlur, -BgPos, null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0f);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Runs each time the prompt timer ends. Once the counter exceeds
        /// StartFromHereDialogShowMax (the 51st finish with the default 50), the prompt fades and
        /// the loop stops. Otherwise a 4-second linear run restarts, and the prompt bounces up from
        /// one height below while growing from 0.95 to 1.
        /// </summary>
        private void StartFromHereAnimation_Finished(object sender, EventArgs e)
        {
            StartFromHereDialogShowIndex++;
            if(StartFromHereDialogShowIndex > StartFromHereDialogShowMax)
            {
                TextView.FadeCloseAnimation();
                return;
            }
            StartFromHereAnimation.Init(0, 1, Linear.EaseNone, 4, false, false, 0);

            TextView.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0.95f, 1f,
                new Vector2(0, TextView.Rectf.Height), Vector2.Zero, Duralation, Delay, false, false);
        }
        /// <summary>
        /// Repositions controls for a new rectangle given in unscaled units. Unlike LoadContent,
        /// Ok, Cancel and the function switch go at the top of the content area, and the settings
        /// rows stack upward from ItemsRectf.Y. Only these controls are moved here; Rectf and
        /// ItemsRectf are scaled at the end, as in LoadContent.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            ItemsRectf = new Rectanglef(Padding.Left + rectf.X, Padding.Top + rectf.Y, rectf.Width - (Padding.Left + Padding.Right), rectf.Height - (Padding.Top + Padding.Bottom));
            float BtnSize = PlatformSpec.PanelHeight;

            Rectanglef cancelRect = new Rectanglef(ItemsRectf.X + (-BtnSize / 2 * CornerRadius), ItemsRectf.Y, BtnSize, BtnSize);
            CancelButton.ReSize(cancelRect);

            Rectanglef okRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - BtnSize, ItemsRectf.Y, BtnSize, BtnSize);
            OkButton.ReSize(okRect);

            float switchWidth = (SwitchFuncButtons.LstTextItems.Count * BtnSize);
            Rectanglef switchRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - switchWidth / 2, ItemsRectf.Y, switchWidth, BtnSize);
            SwitchFuncButtons.ReSize(switchRect);

            float SliderWidth = switchWidth;
            float SliderHeight = PlatformSpec.SliderHeight;
            float SliderStartY = PlatformSpec.ItemsMargin;
            Rectanglef rectBrushAlpha = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2, ItemsRectf.Y - SliderHeight - SliderStartY, SliderWidth, SliderHeight);
            SliderBrushAlpha.ReSize(rectBrushAlpha, false);

            SliderStartY += (PlatformSpec.ItemsMargin + SliderHeight);
            Rectanglef rectBrushHardness = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2, ItemsRectf.Y - SliderHeight - SliderStartY, SliderWidth, SliderHeight);
            SliderHardness.ReSize(rectBrushHardness, false);

            SliderStartY += (PlatformSpec.ItemsMargin + SliderHeight);
            Rectanglef rectBrushSize = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2, ItemsRectf.Y - SliderHeight - SliderStartY, SliderWidth, SliderHeight);
            SliderBrushSize.ReSize(rectBrushSize, false);

            SliderStartY += (PlatformSpec.ItemsMargin + BtnSize);
            float switchBtnWidth = SliderWidth;
            Rectanglef switchBtnRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - switchBtnWidth / 2, ItemsRectf.Y - SliderHeight - SliderStartY, switchBtnWidth, BtnSize);
            SwitchMaskButtons.ReSize(switchBtnRect);

            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);
        }
        /// <summary>
        /// Starts this component's own scale and slide animation. The component is enabled and
        /// shown first so Update keeps advancing it. Once a call has passed isDispose, IsDisposing
        /// stays true and every later call returns at once, so a close cannot be reversed.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom,
            Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing) return;
            if (isDispose) IsDisposing = true;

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
        /// Called from Update only while IsComponentAnimation is set, so the animations exist.
        /// Scaling is about the top-centre of Rectf: move that point to the origin, scale, move it
        /// back, then add the animated offset. A scale of 0, either because the scale animation has
        /// ended or because it reached exactly 0, yields a translation-only matrix.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float scale = 0;
                if (ScaleAnimation.IsAnimation) scale = ScaleAnimation.Update(gameTime);
                if (scale != 0)
                {
                    Vector2 pos = TransformAnimation.Update(gameTime);
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
                           Matrix.CreateScale(new Vector3(scale, scale, 1)) *
                           Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) *
                           Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, 0));
                }
                else MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
            }
            else
            {
                // When the slide ends, the flags set by SetMatrixAnimation decide the outcome:
                // disable and hide, and/or Unload, which removes the component from the game.
                IsComponentAnimation = false;
                if (IsHide)
                {
                    Enabled = false;
                    Visible = false;
                }
                if (IsDispose) Unload();
            }
        }
        /// <summary>
        /// Each control starts shifted down by the screen height minus its own Y, so its top sits
        /// at the bottom edge of the screen. It then springs up to its laid-out place while scaling
        /// from 0 to 1. In demo mode Ok is left out.
        /// </summary>
        void ComponentOpenAnimation()
        {
            if (!IsDemo)
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                    new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);

            SliderHighlights.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderHighlights.Rectf.Y), Vector2.Zero, Duralation, Delay);

            SliderShadows.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderShadows.Rectf.Y), Vector2.Zero, Duralation, Delay);

            BtnReset.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, PlatformSpec.RealResolution.Height - BtnReset.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }
        /// <summary>
        /// Sends the controls down off the screen while shrinking them to 0.8 over 0.4 s, with the
        /// hide and dispose flags set. Children that are currently disabled are unloaded at once
        /// instead. The settings controls animate out only if Settings is the open tab; otherwise
        /// they are unloaded directly. Last, this component animates out with dispose, so
        /// ComponentAnimation calls Unload when it ends.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float duralation=0.4f;
            if(TextView.Enabled) TextView.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                            Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - TextView.Rectf.Y), duralation, Delay, true, true);
            else TextView.Unload();

            if(SwitchFuncButtons.Enabled)SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                            Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), duralation, Delay, true, true);
            else SwitchFuncButtons.Unload();

            SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                            Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), duralation, Delay, true, true);

            if (!IsDemo) OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                            Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), duralation, Delay, true, true);
            else OkButton.Unload();

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), duralation, Delay, true, true);

            BtnReset.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnReset.Rectf.Y), duralation, Delay, true, true);

            SliderHighlights.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), duralation, Delay, true, true);

            SliderShadows.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderShadows.Rectf.Y), duralation, Delay, true, true);

            // The mask view closes with its own fade instead of the slide.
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

            SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), duralation, Delay, true, true);
        }
        /// <summary>
        /// Slides the four settings controls up from the bottom of the screen with the same 0-to-1
        /// spring used on opening.
        /// </summary>
        void SettingOpenAnimation()
        {
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,  new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }
        /// <summary>
        /// Reverse of SettingOpenAnimation: shrink to 0.6 and slide down over 0.4 s, always hiding.
        /// isDispose is true only when the whole editor closes, so switching tabs keeps the
        /// controls for reuse.
        /// </summary>
        void SettingCloseAnimation(bool isDispose=false)
        {
            float duralation = 0.4f;
            SliderBrushSize.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), duralation, Delay, true, isDispose);
            SliderHardness.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), duralation, Delay, true, isDispose);
            SliderBrushAlpha.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), duralation, Delay, true, isDispose);
            SwitchMaskButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y), duralation, Delay, true, isDispose);
        }

        /// <summary>
        /// Per-frame work, in order: advance this component's animation and the prompt's, stop if
        /// closing, keep the effect preview in step with its sliders, push brush-setting changes,
        /// then handle each new touch snapshot once to leave the settings panel.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (IsComponentAnimation) ComponentAnimation(gameTime);
            if (StartFromHereAnimation.IsAnimation) StartFromHereAnimation.Update(gameTime);

            if (IsDisposing) return;

            // A slider counts as active while it is touched or while its thumb animation
            // (TAnimation) runs. Values that keep moving after release therefore still reach the
            // preview.
            bool isSliderHighlightCaptured = (SliderHighlights.IsTouchCaptured || (SliderHighlights.TAnimation.IsAnimation));
            bool isSliderShadowsCaptured = (SliderShadows.IsTouchCaptured || (SliderShadows.TAnimation.IsAnimation));
            bool HighlightsChanged = HighlightsValue != SliderHighlights.Value;
            bool ShadowsChanged = ShadowsValue != SliderShadows.Value;
            // The preview is refreshed only when a value actually changed. Entering this branch
            // sets IsApplyEffectInDraw, which keeps the preview path active on later frames.
            if ((IsApplyEffectInDraw || isSliderHighlightCaptured || isSliderShadowsCaptured) && (HighlightsChanged || ShadowsChanged))
            {
                SliderHighlightsShadowsChanged();
            }
            else if(IsApplyEffectInDraw && !SliderHighlights.IsTouchCaptured && !SliderShadows.IsTouchCaptured)
            {
               
                // A drag counts as finished on the first frame where preview mode is on, neither
                // slider is touched and no value changed. The finish handler is called directly
                // with null arguments, so it must not rely on sender or e.
                SliderHighlightsShadows_TouchCaptureFinished(null, null);
            }

            // The brush settings use the same active-and-changed test, but their values go
            // straight to the mask view with no preview mode.
            if (SliderBrushSize.IsTouchCaptured || (SliderBrushSize.TAnimation.IsAnimation))
            {
                if (BrushSizeValue != SliderBrushSize.Value) SliderBrushSizeChanged();
            }
            if (SliderBrushAlpha.IsTouchCaptured || (SliderBrushAlpha.TAnimation.IsAnimation))
            {
                if (BrushAlphaValue != SliderBrushAlpha.Value) SliderBrushAlphaChanged();
            }
            if (SliderHardness.IsTouchCaptured || (SliderHardness.TAnimation.IsAnimation))
            {
                if (HardnessValue != SliderHardness.Value) SliderHardnessChanged();
            }
            // Touches are examined only when LoaddedEffects publishes a new collection. The return
            // also skips everything below, so a touch is handled once instead of every frame.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex) TCollectionIndex = LoaddedEffects.TCollectionIndex;
            else return;

            TCollection = LoaddedEffects.TCollection;

            // Applies only in Settings mode, with no brush-size preview showing and touch allowed.
            if (!ImageMaskView.IsShowBrushSize && !IsDontTouch && TCollection.Count > 0 && ImageMaskView.PaintMode == PaintModes.Settings)
            {
                // A touch above the mask buttons (less a margin) lands on the image, so the switch
                // is set back to the last drawing tool.
                if (TCollection[0].Position.Y < SwitchMaskButtons.Rectf.Y - PlatformSpec.ItemsMargin)
                {
                    SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
                    return;
                }
            }
        }

        /// <summary>
        /// Enters preview mode when a Highlights or Shadows drag begins. The mask view is hidden
        /// and disabled, and this component draws the effect itself from Text2DResultBackup and the
        /// painted mask. In static mode the value readout is prepared and shown; otherwise the mask
        /// view's result is refreshed and its mask cleared to black first.
        /// </summary>
        private void SliderHighlightsShadows_TouchCaptureStarted(object sender, EventArgs e)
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
            // The mask view's pan and zoom are captured once here and are not recomputed during
            // the drag.
            CalcSourceRect();
            IsApplyEffectInDraw = true;
            ImageMaskView.Enabled = false;
            ImageMaskView.Visible = false;
            SliderTouchCaptureStart = true;
        }

        /// <summary>
        /// Leaves preview mode and bakes the result; Update reaches it by polling. After the first
        /// real drag it enables touch on the image and springs the function switch in, and it stops
        /// the prompt loop if that is still running. The mask view is then shown again, and
        /// Text2DEff is redrawn from its backup with the current values.
        /// </summary>
        private void SliderHighlightsShadows_TouchCaptureFinished(object sender, EventArgs e)
        {
            // The function switch is hidden and disabled only before the first drag, or after
            // Clean hides it again, so this reveal runs once per editing round.
            if (!SwitchFuncButtons.Visible && !SwitchFuncButtons.Enabled)
            {
                if(SliderTouchCaptureStart)
                {
                    ImageMaskView.IsDontTouch = false;
                    SwitchFuncButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y),
                   Vector2.Zero, Duralation, Delay, false, false);
                }
            }
            if(StartFromHereAnimation.IsAnimation && SliderTouchCaptureStart)
            {
                StartFromHereAnimation.Stop();
                TextView.FadeCloseAnimation();
            }
            SliderTouchCaptureStart = false;
            ImageMaskView.ShowBeforeAfterButton();
            if (!ImageMaskView.IsStaticTexture)
            {
                SwitchFuncButtons.SetSelectedIndex(1);
                ImageMaskView.IsShowPreview = false;
            }

            IsDrawValues = false;
            IsApplyEffectInDraw = false;
            ImageMaskView.Enabled = true;
            ImageMaskView.Visible = true;
            // Redraws Text2DEff from the mask view's backup with the final slider values, using
            // the point texture as the mask.
            ApplyEffect(ref ImageMaskView.Text2DResultBackup);
            if (ImageMaskView.IsStaticTexture) ImageMaskView.IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Hides the mask view's brush-size preview when a settings-slider drag ends.
        /// </summary>
        private void Slider_TouchCaptureFinished(object sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = false;
        }

        /// <summary>
        /// Shows the mask view's brush-size preview while a settings slider is dragged.
        /// </summary>
        private void Slider_TouchCaptureStarted(object sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = true;
        }

        /// <summary>
        /// Copies the brush-size slider value (already within minBrushSize..1) and reapplies it
        /// together with the current hardness.
        /// </summary>
        private void SliderBrushSizeChanged()
        {
            BrushSizeValue = SliderBrushSize.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        /// <summary>
        /// Records the new slider values for DrawEffect and rebuilds the readout text. The texture
        /// itself is not baked until the drag finishes.
        /// </summary>
        void SliderHighlightsShadowsChanged()
        {
            IsApplyEffectInDraw = true;
            HighlightsValue = SliderHighlights.Value;
            ShadowsValue = SliderShadows.Value;
            PrepareDrawValues();
            
        }
        /// <summary>
        /// Builds two lines, for example "Highlights 135" and "Shadows 80" from values 1.35 and
        /// 0.8; the " 0" format adds a space and rounds to a whole number. TextScale makes the
        /// block twice the on-screen text height: a measured height of 60 with OnScreenTextHeight
        /// 24 gives 48 / 60 = 0.8.
        /// </summary>
        void PrepareDrawValues()
        {
            DrawValues = $"{StringLczHighlights}{(HighlightsValue * 100).ToString(" 0")}" + "\n"
                + $"{StringLczShadows}{(ShadowsValue * 100).ToString(" 0")}";
            float maxHeight = 2;
            FullTextSize = Font.MeasureString(DrawValues);
            TextScale = (PlatformSpec.OnScreenTextHeight * maxHeight) / FullTextSize.Y;
            textSize = FullTextSize * TextScale;
            // DrawText uses only the X of this origin, which centres the text horizontally while
            // its top stays at the given Y.
            TextSizeOrigin = FullTextSize / 2;
        }

        /// <summary>
        /// The slider is floating point but the alpha is stored as an int, so 37.8 becomes 37.
        /// </summary>
        private void SliderBrushAlphaChanged()
        {
            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            ImageMaskView.SetBrushAlpha(BrushAlphaValue);
        }

        /// <summary>
        /// Hardness runs from 0 to 1 and is reapplied together with the current brush size.
        /// </summary>
        private void SliderHardnessChanged()
        {
            HardnessValue = (float)SliderHardness.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        /// <summary>
        /// Invert flips the mask, Clear fills it black and Fill fills it white. After Clear the
        /// tool to return to becomes Apply (1) and after Fill it becomes Wipe (2); if Move (0) was
        /// the last tool, it is kept.
        /// </summary>
        private void SwitchMaskButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            switch (e.Index)
            {
                case 0: ImageMaskView.InvertMask(); break;
                case 1:
                    ImageMaskView.ClearMask(Color.Black);
                    if (LastSelectedIndex != 0) LastSelectedIndex = 1;
                    break;
                case 2: 
                    ImageMaskView.ClearMask(Color.White);
                    if (LastSelectedIndex != 0) LastSelectedIndex = 2;
                    break;
            }
        }

        /// <summary>
        /// Maps the switch index to the mask view's PaintMode. Leaving Settings (3) for another tab
        /// first runs SettingCloseAnimation without dispose. Entering Settings opens the panel and
        /// leaves LastSelectedIndex unchanged, so Update can return to the previous tool.
        /// </summary>
        private void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            if(e.Index != 3 && e.LastIndex == 3) SettingCloseAnimation();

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
        /// Sets both effect sliders back to the neutral 1 with animation. Any resulting movement
        /// goes through Update's preview path like a drag.
        /// </summary>
        private void BtnReset_Clicked(object sender, EventArgs e)
        {
            SliderHighlights.SelectValue(1, true);
            SliderShadows.SelectValue(1, true);
        }
        /// <summary>
        /// Returns to the starting state for a new edit. The result is cleared to white and both
        /// sliders go back to 1. The function switch is hidden so the next drag reveals it again,
        /// and the prompt is shown with its counter reset and its 2-second elastic run restarted.
        /// </summary>
        public void Clean()
        {
            if(IsDemo)
                IsDemoFinished = true;
            ImageMaskView.ClearResult(Color.White);
            SliderHighlights.SelectValue(1, true);
            SliderShadows.SelectValue(1, true);
            SwitchFuncButtons.Enabled = false;
            SwitchFuncButtons.Visible = false;
            TextView.Visible = true;
            TextView.Enabled=true;
            StartFromHereDialogShowIndex = 0;
            StartFromHereAnimation.Init(0, 1, Elastic.EaseInOut, 2, false, false, 0);
        }
        /// <summary>
        /// Unsubscribes before closing so a second tap cannot start the close twice. Only dynamic
        /// mode clears the result here.
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            if (!IsStaticTexture) ImageMaskView.ClearResult(Color.White);
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation();
            }
        }
        /// <summary>
        /// Saves the mask view's result, then closes the same way Cancel does.
        /// </summary>
        private void OkButton_Clicked(object sender, EventArgs e)
        {
            ImageMaskView.SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation();
            }
        }

        /// <summary>
        /// In preview mode the effect is drawn beneath the order-3 controls. The readout's
        /// background band runs from the content area's left edge across the screen width and is
        /// textSize.Y tall.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (IsApplyEffectInDraw) DrawEffect();
            if (IsDrawValues)
            {
                // The background band is drawn before the text so the readout sits on top of it.
                DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), new Vector2(PlatformSpec.RealResolution.Width, textSize.Y));
                DrawText(DrawValues, new Vector2(Center.X, ItemsRectf.Y + 5 * PlatformSpec.Scale), PlatformSpec.OnScreenTextHeight * 2, TextScale, TextSizeOrigin);
            }
            base.Draw(gameTime);
        }
        /// <summary>
        /// Stretches the 1x1 point texture to the given size, adding 10 scaled units to the height,
        /// to form the readout background.
        /// </summary>
        void DrawRect(Vector2 pos, Vector2 size)
        {
            float sizeX = size.X, sizeY = size.Y;
            Vector2 bgSize = new Vector2(sizeX, sizeY + 10 * PlatformSpec.Scale);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2dPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0, Vector2.Zero, bgSize, SpriteEffects.None, 0);
            SBatch.End();
        }
        /// <summary>
        /// Draws the string scaled by textScale, with its horizontal centre at pos.X and its top at
        /// pos.Y.
        /// </summary>
        void DrawText(string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
        {
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.DrawString(Font, value, pos, PlatformSpec.OnScreenTextColor, 0, new Vector2(textOrigin.X, 0), textScale, SpriteEffects.None, 1);
            SBatch.End();
        }

        /// <summary>
        /// Renders text2d through the highlights/shadows effect into Text2DEff at 1:1, using the
        /// point texture as the mask and the stored slider values, then switches back to the back
        /// buffer. Text2DEff has the size of the original source.
        /// </summary>
        void ApplyEffect(ref Texture2D text2d)
        {
            GraphicsDevice.SetRenderTarget(Text2DEff);
            GraphicsDevice.Clear(Color.White); //default is Black:show Last result;
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            EffHighLightsAndShadows.Parameters["intensityShadow"].SetValue(ShadowsValue);
            EffHighLightsAndShadows.Parameters["intensityHighlights"].SetValue(HighlightsValue);
            EffHighLightsAndShadows.Parameters["inputTextureMask"].SetValue(Text2dPoint);
            EffHighLightsAndShadows.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(text2d, Vector2.Zero, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Region of Text2DResultBackup in texture pixels and its on-screen offset. CalcSourceRect
        /// computes them and DrawEffect uses them.
        /// </summary>
        Rectangle SourceRect;
        Vector2 SpritePos;
        /// <summary>
        /// Finds the part of the backup texture that is visible in the view. A positive SpritePos
        /// means the image starts inside the view, so the region starts at 0 and is drawn at
        /// SpritePos. A negative one means the image is panned out, so the region starts at
        /// -SpritePos / SpriteScale and is drawn at 0. Width and height are the view size in
        /// texture pixels, capped at the texture size; for example, SpritePos.X -300, scale 2 and
        /// view width 720 give X 150 and width 360.
        /// </summary>
        void CalcSourceRect()
        {
            Texture2D text2d = ImageMaskView.Text2DResultBackup;
            float X = ImageMaskView.SpritePos.X > 0 ? 0 : -ImageMaskView.SpritePos.X / ImageMaskView.SpriteScale;
            float Y = ImageMaskView.SpritePos.Y > 0 ? 0 : -ImageMaskView.SpritePos.Y / ImageMaskView.SpriteScale;
            float Width = Rectf.Width / ImageMaskView.SpriteScale;
            float Height = Rectf.Height / ImageMaskView.SpriteScale;
            if (Width > text2d.Width) Width = text2d.Width;
            if (Height > text2d.Height) Height = text2d.Height;

            // The region must be whole pixels, so the rounding remainder is added to SpritePos.
            // For example, X 150.4 rounds to 150, and 0.4 is subtracted from the position.
            int roundX = (int)System.Math.Round(X);
            int roundY = (int)System.Math.Round(Y);
            float disX = roundX - X;
            float disY = roundY - Y;
            SourceRect = new Rectangle(roundX, roundY, (int)System.Math.Round(Width), (int)System.Math.Round(Height));
            SpritePos = new Vector2(ImageMaskView.SpritePos.X < 0 ? 0: ImageMaskView.SpritePos.X, ImageMaskView.SpritePos.Y < 0 ? 0 : ImageMaskView.SpritePos.Y);
            SpritePos += new Vector2(disX, disY);
        }

        /// <summary>
        /// Draws three passes each frame. The first is the unprocessed image region, and the second
        /// is the same region through the effect with the paint view's mask. The third is the
        /// blurred background strip over the control area. The image passes are placed at
        /// Rectf.Location plus the offset from CalcSourceRect and use the mask view's SpriteScale.
        /// </summary>
        void DrawEffect()
        {
            Texture2D text2d = ImageMaskView.Text2DResultBackup;
            //Draw Image
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(text2d, SpritePos + Rectf.Location, SourceRect,
               Color.White, 0, Vector2.Zero, ImageMaskView.SpriteScale, SpriteEffects.None, 0f);
            SBatch.End();

            //Draw Effect
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            EffHighLightsAndShadows.Parameters["intensityShadow"].SetValue(ShadowsValue);
            EffHighLightsAndShadows.Parameters["intensityHighlights"].SetValue(HighlightsValue);
            EffHighLightsAndShadows.Parameters["inputTextureMask"].SetValue(ImageMaskView.PaintView.RT2dPaintBackup);
            EffHighLightsAndShadows.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(text2d, SpritePos + Rectf.Location, SourceRect,
               Color.White, 0, Vector2.Zero, ImageMaskView.SpriteScale, SpriteEffects.None, 0f);
            SBatch.End();

            //Draw Blur Bg
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Rt2dBgClip, BgPos, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0f);
            SBatch.End();
        }

        protected override void Dispose(bool disposing) { base.Dispose(disposing); }
        protected override void UnloadContent() { base.UnloadContent(); }
        /// <summary>
        /// Ends this component: it is removed from Game.Components, its animations are unloaded,
        /// and the point texture and background strip are disposed. ComponentAnimation reaches it
        /// when a dispose animation ends. Text2dPoint is disposed without a null check, so this
        /// should run only once, after LoadContent.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);
            if (TransformAnimation != null) TransformAnimation.Unload();
            if (ScaleAnimation != null) ScaleAnimation.Unload();
            StartFromHereAnimation.Unload();
            Text2dPoint.Dispose();
            Text2dPoint = null;
            if (Rt2dBgClip != null)
            {
                Rt2dBgClip.Dispose();
                Rt2dBgClip = null;
            }
            base.Dispose();
        }
        protected override void OnVisibleChanged(object sender, EventArgs args) { base.OnVisibleChanged(sender, args); }
        protected override void OnEnabledChanged(object sender, EventArgs args) { base.OnEnabledChanged(sender, args); }
    }
    
}
