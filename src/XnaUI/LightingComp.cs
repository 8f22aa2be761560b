/*
 * Runs a light-leak editor over a texture. The image fills an upper area, and below it sit three
 * sliders for radius, opacity and hue, with OK and Cancel buttons. Dragging on the image moves the
 * light's center, and pinching zooms the view. Update reads touches and slider values, stores them
 * and raises two dirty flags. Draw reads those flags once touch and slider movement stop, renders
 * the shader result into RT2dEff and composes the visible area into RT2dControl; while a finger or
 * slider is moving, Draw runs the shader live each frame instead. OK copies RT2dEff back into the
 * source texture, and the closing fade ends in Unload, which removes the component and disposes
 * its textures and targets.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using XNAAnimation;

namespace XnaUI
{
    public class LightingComp : DrawableGameComponent
    {
        //Components------------------------------------------------
        SpriteBatch SBatch;

        /// <summary>
        /// The child controls are added to Game.Components in LoadComponents and draw themselves.
        /// This class only wires their events, reads their values and runs their open and close
        /// animations.
        /// </summary>
        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }
        UIButtonView BtnBeforeAfter;
        UIButtonView BtnHidePoints;
        UISliderView SliderRadius;
        UISliderView SliderOpacity;
        UISliderView SliderHue;
        //----------------------------------------------------------

        RenderTarget2D RT2dControl;
        /// <summary>
        /// Holds the shader output at the source texture's own resolution. UpdateEffect rebuilds it
        /// and SaveResult copies it into the source. RT2dControl, declared above, caches the
        /// composed image area (zoomed image plus indicator) at the size of ImageBgRectf, and Draw
        /// shows it when nothing is moving.
        /// </summary>
        RenderTarget2D RT2dEff;

        /// <summary>
        /// Frame marker drawn at the light's center; it is also the icon of BtnHidePoints.
        /// </summary>
        Texture2D Rt2dIndicator;
        /// <summary>
        /// The slice of the blurred background that lies below the image area. Draw lays it over
        /// the live shader path so a zoomed-in image cannot spill over the control strip.
        /// </summary>
        RenderTarget2D Rt2dBgClip;

        /// <summary>
        /// Set by FadeCloseAnimation or by a dispose animation. Once true, Update stops after
        /// advancing animations and SetMatrixAnimation ignores new calls.
        /// </summary>
        public bool IsDisposing { get; private set; }

        bool _IsDontTouch;
        /// <summary>
        /// Ekran üzerinde işlem yaptığınız herhangi bir sonsuz döngü gibi farklı bölümler için kullanın
        /// </summary>
        public bool IsDontTouch
        {
            get { return _IsDontTouch; }
            set
            {
                _IsDontTouch = value;
                if (_IsDontTouch)
                {
                    // Turning this on drops any current capture, so Draw leaves the live path and
                    // runs its pending re-renders. While it stays true, Update returns before
                    // reading any touch.
                    IsTouchCaptured = false;
                }
            }
        }

        /// <summary>
        /// Represents whether the view receive Touch Input and gesture
        /// </summary>
        public bool IsTouchCaptured { get; private set; }


        /// <summary>
        /// Starts in the unscaled units passed to the constructor and is multiplied by
        /// PlatformSpec.Scale at the end of LoadComponents and in ReSize. GetRectf divides it back.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }

        /// <summary>
        /// Per-axis ratios of the image area to the source size. CheckDrawableArea compares
        /// SpriteScale with them to decide whether the image is narrower or wider than the area on
        /// each axis.
        /// </summary>
        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        /// <summary>
        /// Size of the source in pixels when drawn at MinScale, used to center it in
        /// UpdateImageScale.
        /// </summary>
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }
        /// <summary>
        /// Zoom factor of the latest pinch frame. It is reset to 1 when the scale is clamped, so
        /// the later multiplication leaves the clamped value unchanged.
        /// </summary>
        public float ScaleFactor { get; private set; }
        /// <summary>
        /// Pixels per source texel, applied to both the live draw and the draw into RT2dControl.
        /// </summary>
        public float SpriteScale { get; private set; }

        /// <summary>
        /// Dirty flags. Handlers and Update only set them, and Draw clears each one when it
        /// re-renders RT2dEff or RT2dControl.
        /// </summary>
        public bool IsUpdateEffectInDraw { get; private set; }
        public bool IsUpdateLayoutInDraw { get; private set; }



        /// <summary>
        /// Duration given to every child open animation.
        /// </summary>
        float Duralation = 1;
        /// <summary>
        /// Current value of FAnimationForFade. It goes from 1 to 0 when opening and from 0 to 1
        /// when closing, and FAnimationForFade_Finished reads it to tell the two apart.
        /// </summary>
        float Fade = 1;
        /// <summary>
        /// Light center in source-texture pixels, kept within [0, Width] × [0, Height] by
        /// HandleInput.
        /// </summary>
        Vector2 IndicatorPos = Vector2.Zero;
        /// <summary>
        /// The three effect values mirror the sliders. Their defaults match the sliders' starting
        /// values and the values Clean selects.
        /// </summary>
        float RadiusValue = 2.4f;
        float OpacityValue = 0.8f;
        float HueValue = 0.4f;

        /// <summary>
        /// Starts at -1 so Update processes the first touch collection it sees.
        /// </summary>
        int TCollectionIndex = -1;

        /// <summary>
        /// Must be set before LoadContent, because ItemsRectf and the whole layout are derived from
        /// it there.
        /// </summary>
        public Margin Padding = new();
        /// <summary>
        /// Built each animation frame by ComponentAnimation and applied by BeginSBatch while
        /// IsComponentAnimation is true.
        /// </summary>
        public Matrix MatrixComponentAnimation;

        public bool IsComponentAnimation;
        /// <summary>
        /// Read once, at the end of LoadContent.
        /// </summary>
        public bool IsInitWithFadeAnimation;

        Texture2D Text2DSource;
        Texture2D Text2DFade;
        Texture2D Text2DPoint;

        Effect EffSun;
        Effect EffFade;
        /// <summary>
        /// When true, Unload also disposes the source texture that was passed to the constructor.
        /// </summary>
        public bool IsDisposeSourceAfterUnload = false;
        /// <summary>
        /// Clear color of RT2dControl, which shows wherever the image does not cover the area.
        /// </summary>
        public Color ControlBgColor;
        public Color BgColor;

        /// <summary>
        /// MinScale is the fit-to-area scale and the lowest pinch scale. The upper limit is
        /// MinScale * MaxScale, so with MinScale 0.5 and MaxScale 4 zoom stops at 2.
        /// </summary>
        public float MinScale;
        public float MaxScale;

        SpriteFont Font;

        /// <summary>
        /// Cached corners of the scaled rectangles, so Draw does not rebuild them every frame.
        /// </summary>
        Vector2 Rectf_Location;
        Vector2 ItemsRectf_Location;

        Sizef WindowSize;

        Vector2 ScreenCenter;
        /// <summary>
        /// Screen position of Rt2dBgClip: x = 0 and y = the bottom edge of the image area in
        /// pixels.
        /// </summary>
        Vector2 BgPos;

        Vector2 OriginSource;

        /// <summary>
        /// Created fresh by each SetMatrixAnimation call; ComponentAnimation reads both while
        /// IsComponentAnimation is true.
        /// </summary>
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;
        /// <summary>
        /// Runs only while ReSize is animated; Update feeds each of its values into a non-animated
        /// ReSize.
        /// </summary>
        Vector4Animation V4AnimationForResize;
        FloatAnimation FAnimationForFade;

        /// <summary>
        /// Length of the fade in and out. It has to be set before FadeOpenAnimation or
        /// FadeCloseAnimation runs.
        /// </summary>
        public float FadeAnimDuralation;

        /// <summary>
        /// Copied from SetMatrixAnimation's arguments and applied when the transform animation
        /// ends.
        /// </summary>
        bool IsHide;
        bool IsDispose;
        public bool IsDemoFinished;
        /// <summary>
        /// In demo mode the OK button is never animated in, and on close it is unloaded at once.
        /// </summary>
        public bool IsDemo;

        string StringLczRadius;
        string StringLczOpacity;
        string StringLczHue;

        /// <summary>
        /// Text shown last. It is measured again only when the text changes.
        /// </summary>
        string DrawValues;

        Vector2 FullTextSize;
        float TextScale;
        Vector2 TextSize;
        Vector2 TextSizeOrigin;
        /// <summary>
        /// Top of the slider stack in unscaled units. It stays fixed after LoadComponents, so
        /// ImageBgRectf's bottom edge stays put on ReSize.
        /// </summary>
        float ComponentsStartY;
        Vector2 Center;

        /// <summary>
        /// Scale that brings the larger side of the indicator image to
        /// PlatformSpec.ScaleSFrameSize.
        /// </summary>
        float IndicatorScale; 
        /// <summary>
        /// True only while a slider is held, which shows the values overlay in Draw.
        /// </summary>
        bool IsDrawValues;
        /// <summary>
        /// Stays true from the first frame with two touches until every finger is lifted. While
        /// set, a one-finger drag does not move the indicator.
        /// </summary>
        bool IsMultiTouchStarted;

        TouchCollection TCollection;
        TouchLocation TouchLoc;
        TouchLocation PrevLoc;

        /// <summary>
        /// Delay given to every child animation; this class leaves it at 0.
        /// </summary>
        float Delay;

        /// <summary>
        /// Top-left of the zoomed image inside the image area, in pixels relative to the area.
        /// </summary>
        Vector2 SpritePos;

        /// <summary>
        /// Image area in screen pixels. A new touch that starts outside it is ignored.
        /// </summary>
        Rectanglef ImageBgRectf;

        /// <summary>
        /// Recomputed each Update; any of them true keeps Draw on the live shader path.
        /// </summary>
        bool SliderMoving;
        bool SliderRadiusMove;
        bool SliderOpacityMove;
        bool SliderHueMove;

        //*******************************************************************************************
        //*******************************************************************************************
        //---------------------------------- LightingComp ---------------------------------------
        //*******************************************************************************************
        //*******************************************************************************************
        public LightingComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            // Only stores the rectangle and the texture, with everything else built in
            // LoadContent. Padding, IsDemo, IsInitWithFadeAnimation and FadeAnimDuralation can
            // therefore still be set after construction.
            Rectf = rect;
            Text2DSource = text2DSource;
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        protected override void LoadContent()
        {
            // Must come before LoadBgClip, which draws with this batch.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            Font = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);

            // A one-pixel texture that DrawRect stretches into a filled rectangle tinted by the
            // color passed to Draw.
            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DPoint.SetData(new int[1] { -1 });
            // Passed to the fade effect as its TextureTransform parameter.
            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DFade.SetData(new int[1] { 0 });



            EffSun = LoaddedEffects.Sun;

            OriginSource = new Vector2(Text2DSource.Width / 2f, Text2DSource.Height / 2f);


            // Loaded before LoadComponents because BtnHidePoints uses this texture as its icon.
            XnaHelper.LoadTexture(out Rt2dIndicator, "Content/ScaleFrame/ScaleFrame.png", true, false, false, false, true, false);
            IndicatorScale = PlatformSpec.ScaleSFrameSize / Math.Max(Rt2dIndicator.Width, Rt2dIndicator.Height);

            // Produces the scaled ItemsRectf and the unscaled ComponentsStartY that the next steps
            // depend on.
            LoadComponents();

            // The image area runs from the top of ItemsRectf down to one margin above the slider
            // stack. For example, with Scale 2, ComponentsStartY 800, a margin of 10 and a scaled
            // Rectf.Y of 0, its height is (800 - 10) * 2 - 0 = 1580 pixels.
            ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y,
                Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);

            // RT2dControl matches the visible area, while RT2dEff keeps the source resolution so
            // SaveResult can copy it back one texel per pixel.
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);
            RT2dEff = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height, RenderTargetUsage.DiscardContents);

            // Runs after LoadComponents, because the clip height comes from ComponentsStartY.
            LoadBgClip();


            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);
            Vector2 WindowSizeVector2 = new Vector2(WindowSize.Width, WindowSize.Height);

            // Center of the image area in screen pixels.
            ScreenCenter = new Vector2((ImageBgRectf.Width) / 2 + ImageBgRectf.X,
                                         (ImageBgRectf.Height) / 2 + ImageBgRectf.Y);

            float Width = PlatformSpec.RealResolution.Width;

            // Fits the whole image into the area, centered, and sets the starting zoom to
            // MinScale.
            UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf, true);

            IndicatorPos = Vector2.Zero;

            FAnimationForFade = new();
            FAnimationForFade.Finished += FAnimationForFade_Finished;

            V4AnimationForResize = new();

            // Both flags start true so the first eligible Draw renders RT2dEff and then
            // RT2dControl.
            IsUpdateEffectInDraw = true;
            IsUpdateLayoutInDraw = true;

            if (IsInitWithFadeAnimation)
            {
                FadeOpenAnimation();
            }

            base.LoadContent();
        }
        void LoadComponents()
        {
            // Inner rectangle after padding, still in unscaled units. The slider and button layout
            // below uses these units, and the rectangles are scaled only at the end.
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X,
                            Padding.Top + Rectf.Y,
                            Rectf.Width - (Padding.Left + Padding.Right),
                            Rectf.Height - (Padding.Top + Padding.Bottom));


            float w = PlatformSpec.PanelHeight;
            // Sliders are about 71% of the panel width; a panel 1000 wide gives sliders of roughly
            // 714.
            float wSlider = (Rectf.Width / 1.4f);
            float hSlider = PlatformSpec.SliderHeight;

            float m = PlatformSpec.ItemsMargin;
            float r = PlatformSpec.ItemsCornerRadius;

            // Leaves room for three slider rows and four margins at the bottom. With a margin of
            // 10 and a slider height of 40, the stack starts 160 above the bottom of ItemsRectf.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - ((m * 4 + hSlider * 3));

            float iy = ComponentsStartY;

            // The Cancel button shares the first slider row and is shifted left of ItemsRectf.X by
            // half its width times the corner radius.
            Rectanglef rectf = new(ItemsRectf.X + (-w / 2 * r),
                                                       iy,
                                                       w,
                                                       w);

            CancelButton = new(Game, rectf, SwitchModes.Single, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.Icon, "")
            {
                IsBackButton = true,
                CornerRadius = r,
                BorderThickness = 1f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.15f,
                IconCenterIsCornerRadius = true,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };

            // Both buttons start disabled and hidden, and ComponentOpenAnimation at the end of
            // this method animates them in. In demo mode the OK button is skipped there, so it
            // keeps this state.
            CancelButton.Initialize();
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            // Child draw orders start above this component's default of 0, so in XNA they draw
            // after it and appear on top of the image.
            CancelButton.DrawOrder = 101;

            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;

            // The OK button is flush with the right edge of ItemsRectf on the same row.
            rectf = new(ItemsRectf.X +
                                           (ItemsRectf.Width) - (w),
                            iy,
                            w,
                            w);

            OkButton = new UIButtonView(Game, rectf, SwitchModes.Single, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.Icon, "")
            {
                CornerRadius = r,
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


            // Each slider is centered horizontally. The first one shares its row with the two
            // buttons, and each later one moves down by one slider height plus one margin.
            rectf = new(ItemsRectf.X + ItemsRectf.Width / 2 - wSlider / 2,
                            iy,
                            wSlider,
                            hSlider);

            // Radius slider ranges from 1 to 3.
            SliderRadius = new UISliderView(Game, rectf, 1, 3, RadiusValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Radius"),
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
                CenterTextColor= PlatformSpec.UISliderTextColor,
            };

            SliderRadius.Initialize();

            SliderRadius.DrawOrder = 104;

            Game.Components.Add(SliderRadius);
            // All three sliders share the same capture handlers, which only toggle the values
            // overlay; value changes are read in Update.
            SliderRadius.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderRadius.TouchCaptureFinished += Slider_TouchCaptureFinished;

            iy += hSlider + PlatformSpec.ItemsMargin;
            rectf = new(ItemsRectf.X + ItemsRectf.Width / 2 - wSlider / 2,
                           iy,
                           wSlider,
                           hSlider);

            // Opacity slider ranges from 0 to 1.
            SliderOpacity = new UISliderView(Game, rectf, 0, 1, OpacityValue)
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

            SliderOpacity.Initialize();

            SliderOpacity.DrawOrder = 105;

            Game.Components.Add(SliderOpacity);
            SliderOpacity.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderOpacity.TouchCaptureFinished += Slider_TouchCaptureFinished;


            iy += hSlider + PlatformSpec.ItemsMargin;

            rectf = new(ItemsRectf.X + ItemsRectf.Width / 2 - wSlider / 2,
                           iy,
                           wSlider,
                           hSlider);

            // Hue slider ranges from 0 to 1 and is the only one with IsHuePaint set.
            SliderHue = new UISliderView(Game, rectf, 0, 1, HueValue)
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
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor,
            };

            SliderHue.Initialize();

            SliderHue.DrawOrder = 106;

            Game.Components.Add(SliderHue);
            SliderHue.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderHue.TouchCaptureFinished += Slider_TouchCaptureFinished;



            //top---------------------------------------------------
            rectf = new(Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin),
                            Rectf.Y + PlatformSpec.ItemsMargin,
                            PlatformSpec.BeforeAfterButtonSize, PlatformSpec.BeforeAfterButtonSize);

            // Before/after button, one margin in from the top-right corner. While it is held,
            // UpdateLayout draws the untouched source instead of RT2dEff.
            BtnBeforeAfter = new UIButtonView(Game, rectf, SwitchModes.Single, "Content/ComponentIcons/BeforeAfter.png", null, ButtonContentModes.Icon, "")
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
            // Both capture events only mark the layout dirty, so RT2dControl switches between the
            // effect and the source on press and on release.
            BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCaptureStarted;
            BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCaptureFinished;
            BtnBeforeAfter.DrawOrder = 300;


            // Hide-points button, stacked one button size and one margin below the before/after
            // button.
            rectf = new(Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin),
                            Rectf.Y + PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin * 2,
                            PlatformSpec.BeforeAfterButtonSize, PlatformSpec.BeforeAfterButtonSize);

            BtnHidePoints = new UIButtonView(Game, rectf, Rt2dIndicator, "")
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
            BtnHidePoints.Initialize();

            Game.Components.Add(BtnHidePoints);
            // While this button is held, UpdateLayout and Draw skip the indicator.
            BtnHidePoints.TouchCaptureStarted += BtnHidePoints_TouchCaptureStarted;
            BtnHidePoints.TouchCaptureFinished += BtnHidePoints_TouchCaptureFinished;
            BtnHidePoints.DrawOrder = 301;


            // Scaling happens only after every child has been given its unscaled rectangle. From
            // here on Rectf and ItemsRectf are in screen pixels.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);


            StringLczRadius = Strings.GetString("Radius");
            StringLczOpacity = Strings.GetString("Opacity");
            // The hue label is trimmed and its line breaks removed so each value takes exactly one
            // of the three lines in the overlay.
            StringLczHue = Strings.GetString("HueSlider").Trim().Replace("\n", "");

            // Horizontal center of the overlay text, in pixels.
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);

            ComponentOpenAnimation();
        }
        private void LoadBgClip()
        {
            // Bottom edge of the image area in pixels, which is also the top of the clip.
            float Height = (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale;

            float w = PlatformSpec.RealResolution.Width;
            float h = PlatformSpec.RealResolution.Height - Height;

            // Stretch factors that make the blurred background cover the whole screen.
            Vector2 BgScale = new Vector2(PlatformSpec.RealResolution.Width / BGComp.Text2dBlur.Width,
                                          PlatformSpec.RealResolution.Height / BGComp.Text2dBlur.Height);


            // Drawing at -BgPos shifts the stretched background up, so only the part below the
            // image area lands in the smaller target.
            BgPos = new Vector2(0, Height);


            Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)w, (int)h, RenderTargetUsage.DiscardContents);
            GraphicsDevice.SetRenderTarget(Rt2dBgClip);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(sortMode: SpriteSortMode.Immediate, transformMatrix: null, blendState: PlatformSpec.BlendState);

            SBatch.Draw(BGComp.Text2dBlur, -BgPos, null, Color.White,
                                        0,
                                        Vector2.Zero, BgScale,
                                        SpriteEffects.None, 0);

            SBatch.End();

            // Restores the back buffer before the next frame draws.
            GraphicsDevice.SetRenderTarget(null);
        }
        void ComponentOpenAnimation()
        {
            // Each control slides up from the bottom of the screen, starting at an offset of
            // screen height minus its own top, while its scale grows from 0 to 1 with an elastic
            // ease-out.
            if (!IsDemo)
                OkButton.SetMatrixAnimation(animFuncScale: Elastic.EaseOut,
                                       animFuncTransform: Elastic.EaseOut,
                                       sFrom: 0, sTo: 1,
                                       tFrom: new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                                       tTo: Vector2.Zero,
                                       Duralation, Delay);


            CancelButton.SetMatrixAnimation(animFuncScale: Elastic.EaseOut,
                                       animFuncTransform: Elastic.EaseOut,
                                       sFrom: 0, sTo: 1,
                                       tFrom: new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                                       tTo: Vector2.Zero,
                                       Duralation, Delay);

            SliderHue.SetMatrixAnimation(animFuncScale: Elastic.EaseOut,
                                       animFuncTransform: Elastic.EaseOut,
                                       sFrom: 0, sTo: 1,
                                       tFrom: new Vector2(0, PlatformSpec.RealResolution.Height - SliderHue.Rectf.Y),
                                       tTo: Vector2.Zero,
                                       Duralation, Delay);

            SliderOpacity.SetMatrixAnimation(animFuncScale: Elastic.EaseOut,
                                       animFuncTransform: Elastic.EaseOut,
                                       sFrom: 0, sTo: 1,
                                       tFrom: new Vector2(0, PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y),
                                       tTo: Vector2.Zero,
                                       Duralation, Delay);

            SliderRadius.SetMatrixAnimation(animFuncScale: Elastic.EaseOut,
                                       animFuncTransform: Elastic.EaseOut,
                                       sFrom: 0, sTo: 1,
                                       tFrom: new Vector2(0, PlatformSpec.RealResolution.Height - SliderRadius.Rectf.Y),
                                       tTo: Vector2.Zero,
                                       Duralation, Delay);

        }
        /// <summary>
        /// component animation
        /// </summary>
        public void ComponentCloseAnimation()
        {
            // Closing is shorter than opening, and each control slides back below the screen while
            // shrinking to 0.8.
            float CloseDuralation = 0.4f;
            if (!IsDemo)
                OkButton.SetMatrixAnimation(animFuncScale: Elastic.EaseOut,
                                       animFuncTransform: Elastic.EaseIn,
                                       sFrom: 1, sTo: 0.8f,
                                       tFrom: Vector2.Zero,
                                       tTo: new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                                       CloseDuralation, Delay, true, true);
            else
                OkButton.Unload();

            CancelButton.SetMatrixAnimation(animFuncScale: Elastic.EaseOut,
                                            animFuncTransform: Elastic.EaseIn,
                                            sFrom: 1, sTo: 0.8f,
                                            tFrom: Vector2.Zero,
                                            tTo: new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                                            CloseDuralation, Delay, true, true);

            SliderHue.SetMatrixAnimation(animFuncScale: Elastic.EaseOut,
                                      animFuncTransform: Elastic.EaseIn,
                                      sFrom: 1, sTo: 0.8f,
                                      tFrom: Vector2.Zero,
                                      tTo: new Vector2(0, PlatformSpec.RealResolution.Height - SliderHue.Rectf.Y),
                                      CloseDuralation, Delay, true, true);

            SliderOpacity.SetMatrixAnimation(animFuncScale: Elastic.EaseOut,
                                      animFuncTransform: Elastic.EaseIn,
                                      sFrom: 1, sTo: 0.8f,
                                      tFrom: Vector2.Zero,
                                      tTo: new Vector2(0, PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y),
                                      CloseDuralation, Delay, true, true);

            SliderRadius.SetMatrixAnimation(animFuncScale: Elastic.EaseOut,
                                      animFuncTransform: Elastic.EaseIn,
                                      sFrom: 1, sTo: 0.8f,
                                      tFrom: Vector2.Zero,
                                      tTo: new Vector2(0, PlatformSpec.RealResolution.Height - SliderRadius.Rectf.Y),
                                      CloseDuralation, Delay, true, true);

            // The top buttons have no exit animation and are unloaded at once.
            BtnBeforeAfter.Unload();
            BtnHidePoints.Unload();

            // Starts the fade to 1, which sets IsDisposing and ends in Unload through
            // FAnimationForFade_Finished.
            FadeCloseAnimation();
        }


        private void BtnBeforeAfter_TouchCaptureStarted(object? sender, EventArgs e)
        {
            // Only marks the layout dirty; Draw re-renders RT2dControl on the next frame where no
            // touch or slider is active.
            IsUpdateLayoutInDraw = true;
        }

        private void BtnBeforeAfter_TouchCaptureFinished(object? sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        private void BtnHidePoints_TouchCaptureStarted(object? sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }
        private void BtnHidePoints_TouchCaptureFinished(object? sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        private void Slider_TouchCaptureFinished(object? sender, EventArgs e)
        {
            // Hides the values overlay once no slider is held.
            IsDrawValues = false;
        }

        private void Slider_TouchCaptureStarted(object? sender, EventArgs e)
        {
            IsDrawValues = true;
        }

        public void Clean()
        {
            // In demo mode, resetting also marks the demo as finished.
            if (IsDemo)
            {
                IsDemoFinished = true;
            }
            float DefValue = 2.4f;
            float ValueOpacity = 0.8f;
            float ValueHue = 0.4f;
            // The fields RadiusValue, OpacityValue and HueValue are not set here. They follow the
            // sliders only once Update sees a slider captured or animating.
            SliderRadius.SelectValue(DefValue, true);
            SliderOpacity.SelectValue(ValueOpacity, true);
            SliderHue.SelectValue(ValueHue, true);
            // Moves the light back to the top-left corner of the source.
            IndicatorPos = Vector2.Zero;

            IsUpdateEffectInDraw = true;
            IsUpdateLayoutInDraw = true;
        }


        private void CancelButton_Clicked(object? sender, EventArgs e)
        {
            // Unsubscribing first means a second click during the close animation cannot start
            // another close.
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }
        private void OkButton_Clicked(object? sender, EventArgs e)
        {
            // Runs before the close starts, while RT2dEff still exists; Unload disposes it later.
            SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
        }
        /// <summary>
        /// Takes a rectangle in unscaled units, the same units GetRectf returns. The non-animated
        /// path rebuilds the layout at once, and the animated path only starts
        /// V4AnimationForResize, which calls back into the non-animated path every Update.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
        {
            if (!animated)
            {
                Rectf = rectf.Scale(PlatformSpec.Scale);

                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X,
                                Padding.Top + Rectf.Y,
                                Rectf.Width - (Padding.Left + Padding.Right),
                                Rectf.Height - (Padding.Top + Padding.Bottom));

                // The cached composition target is recreated at the new area size. RT2dEff keeps
                // the source size and is not touched.
                RT2dControl.Dispose();

                RT2dControl = null;
                // ComponentsStartY keeps its value from LoadComponents, so only the area's top
                // edge and width follow the new rectangle.
                ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y,
                    Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);

                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;

                SpriteScale = SpriteScale;

                // Refits the image with update left true, so any zoom and pan are reset to the
                // centered fit.
                UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);
                IsUpdateLayoutInDraw = true;
            }
            else
            {
                // Interpolates linearly over 0.5 from the current unscaled rectangle to the
                // target.
                var oRect = GetRectf();
                V4AnimationForResize.Init(new Vector4(oRect.X, oRect.Y, oRect.Width, oRect.Height),
                                          new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height),
                                          Linear.EaseNone, 0.5f);
            }

        }
        public void FadeOpenAnimation()
        {
            Visible = true;
            Enabled = true;
            // Fade runs from 1 down to 0, and Draw shows RT2dControl through the fade effect until
            // it finishes.
            FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation);
        }
        public void FadeCloseAnimation()
        {
            Enabled = true;
            // From here on Update only advances animations and SetMatrixAnimation ignores calls.
            IsDisposing = true;
            FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation);
        }
        private void FAnimationForFade_Finished(object? sender, EventArgs e)
        {
            // An opening fade finishes near 0 and a closing one near 1, so only the end of a close
            // passes the 0.5 test and unloads.
            if (Fade > 0.5f)
            {
                Unload();
            }
        }
        public Rectanglef GetRectf()
        {
            // Inverse of the scaling in LoadComponents and ReSize: with Scale 2, a scaled width of
            // 1600 returns 800.
            return new Rectanglef(
                             Rectf.X / PlatformSpec.Scale,
                             Rectf.Y / PlatformSpec.Scale,
                             Rectf.Width / PlatformSpec.Scale,
                             Rectf.Height / PlatformSpec.Scale);
        }
        /// <summary>
        /// if <see cref="isHide"/> true, show is closed after animation completed
        /// </summary>
        /// <param name="isDispose"> if true, the show is disposed</param>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            // Ignored while a close is running so nothing can bring the component back.
            if (IsDisposing) //there is a close animation
                return;

            if (isDispose == true)
                IsDisposing = true;

            Enabled = true;
            Visible = true;

            // New animation objects are made on each call, and Unload checks for null because they
            // exist only after the first call.
            TransformAnimation = new();
            ScaleAnimation = new();

            IsHide = isHide;

            IsDispose = isDispose;

            IsComponentAnimation = true;
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, delay: delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, delay: delay);
        }
        void ComponentAnimation(GameTime gameTime)
        {
            // While the transform animation runs, the matrix is rebuilt every frame. After it
            // ends, the hide and dispose requests stored by SetMatrixAnimation take effect.
            if (TransformAnimation.IsAnimation) // animation
            {
                float scale = 0;
                if (ScaleAnimation.IsAnimation)
                {
                    scale = ScaleAnimation.Update(gameTime);
                }

                // A scale of 0 occurs when the scale animation is not running, and then only the
                // translation is applied.
                if (scale != 0)
                {
                    var t = TransformAnimation.Update(gameTime);

                    // Scales about the top-center of Rectf, then adds the animated offset. For
                    // Rectf at x 100, width 800 and y 0, the pivot is (500, 0), so at scale 0.5 a
                    // point at (900, 200) lands at (700, 100) before the offset.
                    MatrixComponentAnimation =
                                                  Matrix.CreateTranslation(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)
                                              * Matrix.CreateScale(scale, scale, 1)
                                              * Matrix.CreateTranslation(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)
                                              * Matrix.CreateTranslation(t.X, t.Y, 0);
                }
                else
                {
                    MatrixComponentAnimation =
                                                Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
                }
            }
            else //after animation
            {
                IsComponentAnimation = false;

                if (IsHide)
                {
                    Enabled = false;
                    Visible = false;
                }
                if (IsDispose)
                {
                    // The dispose request ends in Unload, which removes this component from the
                    // game.
                    Unload();
                }
            }
        }

        /// <summary>
        /// Advances the component and fade animations first, then stops while disposing. After that
        /// it applies any resize animation, copies changed slider values, and finally handles touch
        /// only when a new touch collection has been published.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (IsComponentAnimation)
                ComponentAnimation(gameTime);

            if (FAnimationForFade.IsAnimation)
            {
                Fade = FAnimationForFade.Update(gameTime);
            }

            if (IsDisposing)
            {
                return;
            }
            if (V4AnimationForResize.IsAnimation)
            {
                Vector4 value = V4AnimationForResize.Update(gameTime);
                ReSize(new Rectanglef(value.X, value.Y, value.Z, value.W));
            }

            // A slider counts as moving while held or while its thumb is still animating, so
            // values keep flowing after release until the thumb settles.
            SliderRadiusMove = (SliderRadius.IsTouchCaptured || SliderRadius.TAnimation.IsAnimation);
            SliderOpacityMove = (SliderOpacity.IsTouchCaptured || SliderOpacity.TAnimation.IsAnimation);
            SliderHueMove = (SliderHue.IsTouchCaptured || SliderHue.TAnimation.IsAnimation);
            SliderMoving = SliderRadiusMove || SliderOpacityMove || SliderHueMove;

            // Values are copied only while their slider is moving, and only when they differ,
            // which keeps the dirty flags from being raised every frame.
            if (SliderRadiusMove)
                if (RadiusValue != SliderRadius.Value)
                    SliderRadiusChanged();

            if (SliderOpacityMove)
                if (OpacityValue != SliderOpacity.Value)
                    SliderOpacityChanged();

            if (SliderHueMove)
                if (HueValue != SliderHue.Value)
                    SliderHueChanged();

            // Touch handling runs only once per new collection index. A frame with no new
            // collection returns here and skips base.Update.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }

            TCollection = LoaddedEffects.TCollection;

            // Capture and multi-touch state reset only when no finger is down. One frame with two
            // fingers makes multi-touch sticky until then.
            if (TCollection.Count == 0)
            {
                IsTouchCaptured = false;
                IsMultiTouchStarted = false;
            }
            else if (TCollection.Count > 1)
            {
                IsMultiTouchStarted = true;
            }

            if (TCollection.Count == 0 || IsDontTouch)
            {
                return;
            }

            // Touches that land on the before/after or hide-points buttons belong to those
            // buttons.
            if (BtnBeforeAfter.IsTouchCaptured || BtnHidePoints.IsTouchCaptured)
            {
                return;
            }

            if (!IsTouchCaptured) // Basılı halde İşlem yaparken, bir başka Dokunmanın etkisinde kalmaz.
            {
                // Only a touch that starts inside the image area is taken. Once captured, it is
                // followed even outside the area.
                if (!ImageBgRectf.Contains(TCollection[0].Position))
                {
                    return;
                }
            }


            TouchLoc = TCollection[0];

            PrevLoc = new();
            bool m_isPrevLocation = TouchLoc.TryGetPreviousLocation(out PrevLoc);

            // A release counts only for a touch that was captured.
            bool Released = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;

            // A move needs a previous location, a capture and a previous state of Moved or
            // Pressed.
            bool Moved = m_isPrevLocation && !Released && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Moved ||
                                                                               PrevLoc.State == TouchLocationState.Pressed);

            // A touch with no previous location is a new press. It captures input and hides the
            // top buttons so they do not cover the image while editing.
            if (m_isPrevLocation == false)
            {
                BtnBeforeAfter.Visible = false;
                BtnBeforeAfter.Enabled = false;
                BtnHidePoints.Visible = false;
                BtnHidePoints.Enabled = false;

                IsTouchCaptured = true;
            }

            // On release the top buttons come back and the capture ends. With the capture gone,
            // Draw's deferred re-renders can run.
            if (Released)
            {
                BtnBeforeAfter.Visible = true;
                BtnBeforeAfter.Enabled = true;

                BtnHidePoints.Visible = true;
                BtnHidePoints.Enabled = true;

                IsTouchCaptured = false;
            }

            if (Moved || IsMultiTouchStarted)
            {
                // Multi-touch is passed on even without a captured move, so a pinch can still
                // zoom.
                HandleInput();
            }

            // Reached only on frames that pass the touch checks above.
            base.Update(gameTime);
        }
        private void SliderHueChanged()
        {
            HueValue = SliderHue.Value;
            // A new hue needs both a new shader render and a new composition.
            IsUpdateEffectInDraw = true;
            IsUpdateLayoutInDraw = true;
        }

        private void SliderOpacityChanged()
        {
            OpacityValue = SliderOpacity.Value;
            IsUpdateEffectInDraw = true;
            IsUpdateLayoutInDraw = true;
        }

        private void SliderRadiusChanged()
        {
            RadiusValue = SliderRadius.Value;
            IsUpdateEffectInDraw = true;
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Counts the touches in the Moved state. Two means a pinch and one means a drag, and any
        /// other count does nothing. A pinch zooms and pans the view, while a drag moves the
        /// light's center.
        /// </summary>
        void HandleInput()
        {
            TouchCollection touches = LoaddedEffects.TCollection;
            TouchLocation prevLoc1;
            TouchLocation prevLoc2;

            Vector2 t1Pos = Vector2.Zero;
            Vector2 t2Pos = Vector2.Zero;
            Vector2 t1PrevPos = Vector2.Zero;
            Vector2 t2PrevPos = Vector2.Zero;

            bool Moved = false;

            GestureType gestureType = new();


            int sCount = 0;

            for (int i = 0; i < touches.Count; i++)
            {
                if (touches[i].State == TouchLocationState.Moved)
                {
                    sCount++;
                }
            }

            if (sCount == 2) //Pinch&Zoom
            {
                // The non-short-circuit & calls both TryGetPreviousLocation methods, so both out
                // values are always assigned.
                if (touches[0].TryGetPreviousLocation(out prevLoc1) & touches[1].TryGetPreviousLocation(out prevLoc2))
                {
                    t1Pos = touches[0].Position;
                    t2Pos = touches[1].Position;

                    // These hold each finger's movement since the previous frame, not earlier
                    // positions.
                    t1PrevPos = t1Pos - prevLoc1.Position;
                    t2PrevPos = t2Pos - prevLoc2.Position;
                    Moved = true;

                    gestureType = GestureType.Pinch;
                }
            }
            else if (sCount == 1) //Move
            {
                if (touches[0].TryGetPreviousLocation(out prevLoc1))
                {
                    t1Pos = touches[0].Position;
                    t1PrevPos = t1Pos - prevLoc1.Position;
                    Moved = true;

                    gestureType = GestureType.FreeDrag;
                }
            }


            if (Moved)
            {
                /// Scaling
                if (IsMultiTouchStarted && gestureType == GestureType.Pinch)
                {

                    float scale = SpriteScale;


                    // Shifts positions so the pinch is measured relative to the component's
                    // top-left.
                    Vector2 sOrigin = new Vector2(-Rectf.X, -Rectf.Y);
                    ScaleFactor = PinchZoom.GetScaleFactor(t1Pos + sOrigin, t2Pos + sOrigin, t1PrevPos, t2PrevPos);

                    // Clamps the zoom to [MinScale, MinScale * MaxScale]. Setting ScaleFactor to 1
                    // makes the later multiplication keep the clamped value, and the pan delta is
                    // then computed for no zoom.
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

                    Vector2 TranslationDelta = PinchZoom.GetTranslationDelta(t1Pos + sOrigin,
                                                                             t2Pos + sOrigin,
                                                                             t1PrevPos, t2PrevPos,
                                                                             SpritePos,
                                                                             ScaleFactor);
                    SpriteScale *= ScaleFactor;



                    SpritePos += TranslationDelta;
                }
                else if (!IsMultiTouchStarted && gestureType == GestureType.FreeDrag)
                {
                    // Screen movement is divided by the zoom to get texels. A 30-pixel drag at
                    // scale 0.5 moves the light 60 texels.
                    Vector2 Delta = t1PrevPos / SpriteScale;

                    IndicatorPos += Delta;
                    if (IndicatorPos.X < 0)
                        IndicatorPos.X = 0;

                    if (IndicatorPos.Y < 0)
                        IndicatorPos.Y = 0;

                    if (IndicatorPos.X > Text2DSource.Width)
                        IndicatorPos.X = Text2DSource.Width;

                    if (IndicatorPos.Y > Text2DSource.Height)
                        IndicatorPos.Y = Text2DSource.Height;


                    // Both renders are deferred: Draw holds them until the finger lifts and shows
                    // the shader live meanwhile.
                    IsUpdateEffectInDraw = true;
                    IsUpdateLayoutInDraw = true;

                    // The indicator moves, not the image, so the pan check below is skipped.
                    return;
                }

                // Runs after a pinch to keep the zoomed image in place.
                CheckDrawableArea();
            }
        }
        /// <summary>
        /// On each axis, an image smaller than the area is kept fully inside it, and a larger image
        /// is kept covering the area with no gap. For example, with an area 1000 wide, an image
        /// 1200 wide at x = -300 ends at 900, so it moves right by 100 to x = -200.
        /// </summary>
        void CheckDrawableArea()
        {
            float sx_End = SpritePos.X + Text2DSource.Width * SpriteScale;
            if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth)
                SpritePos.X = 0;
            else if (sx_End > ImageBgRectf.Width && SpriteScale <= FullScreenScaleWidth)
                SpritePos.X += (ImageBgRectf.Width) - sx_End;
            else if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth)
                SpritePos.X = 0;
            else if (sx_End < ImageBgRectf.Width && SpriteScale > FullScreenScaleWidth)
                SpritePos.X += (ImageBgRectf.Width) - sx_End;

            float sy_End = SpritePos.Y + Text2DSource.Height * SpriteScale;
            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)
                SpritePos.Y = 0;
            else if (sy_End > ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight)
                SpritePos.Y += (ImageBgRectf.Height) - sy_End;
            else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight)
                SpritePos.Y = 0;
            else if (sy_End < ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight)
                SpritePos.Y += (ImageBgRectf.Height) - sy_End;

            // Panning changes only the composition, not the shader output.
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Maps the current touch from screen pixels to source texels by removing the component and
        /// image offsets and dividing by the zoom. With Rectf.X 0, SpritePos.X 100 and scale 0.5, a
        /// touch at x 300 gives texel 400.
        /// </summary>
        Vector2 GetSpriteTouchPos()
        {
            float scale = SpriteScale;
            float Size = 1;

            Vector2 scaleFactor = new Vector2(1, 1) / scale * Size;

            return new Vector2((TouchLoc.Position.X - Rectf.X - SpritePos.X) * scaleFactor.X,
                               (TouchLoc.Position.Y - Rectf.Y - SpritePos.Y) * scaleFactor.Y);
        }
        /// <summary>
        /// MinScale is the smaller of the two axis ratios, so the whole image fits. A 2000×1000
        /// image in a 1000×800 area gives 0.5, a drawn size of 1000×500 and a centering offset of
        /// (0, 150). With update false the zoom is kept but the position is still re-centered.
        /// </summary>
        void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
        {

            float imgWidth = imageSize.Width;
            float imgHeight = imageSize.Height;

            float rectWidth = rectf.Width;
            float rectHeight = rectf.Height;


            MinScale = 0;

            MinScale = Math.Min(rectWidth / imgWidth, rectHeight / imgHeight);

            FullScreenScaleWidth = rectWidth / imgWidth;
            FullScreenScaleHeight = rectHeight / imgHeight;
            FullScreenScaledWidth = MinScale * imgWidth;
            FullScreenScaledHeight = MinScale * imgHeight;

            if (update)
                SpriteScale = MinScale;

            SpritePos = new Vector2((rectWidth - FullScreenScaledWidth) / 2,
                                   (rectHeight - FullScreenScaledHeight) / 2);
        }

        //*******************************************************************************************
        //*******************************************************************************************
        //----------------------------------Draw----------------------------------------------------
        //*******************************************************************************************
        //*******************************************************************************************
        public override void Draw(GameTime gameTime)
        {
            // A disabled component draws nothing, not even its fade.
            if (!Enabled) return;

            // Both expensive re-renders wait until no touch is captured and no slider is moving.
            // Until then the flags stay set and the live path below is used.
            if (IsUpdateEffectInDraw && !IsTouchCaptured && !SliderMoving)
            {
                IsUpdateEffectInDraw = false;
                UpdateEffect();
            }
            if (IsUpdateLayoutInDraw && !IsTouchCaptured && !SliderMoving)
            {
                IsUpdateLayoutInDraw = false;
                UpdateLayout();
            }

            // Opens the batch with the component animation matrix, if one is running. Each branch
            // below ends it.
            BeginSBatch();

            // While fading, only the cached composition is drawn, through the fade effect at the
            // current progress, and the overlay is skipped.
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
                SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White,
                                            0,
                                            Vector2.Zero, 1,
                                            SpriteEffects.None, 0);
                SBatch.End();

                base.Draw(gameTime);
                return;
            }
            // Live path: the shader runs directly on the source at the current zoom, so movement
            // shows without re-rendering either target each frame.
            if (IsTouchCaptured || SliderMoving)
            {
                EffSun.Parameters["lightLeakPosition"].SetValue(IndicatorPos / new Vector2(Text2DSource.Width, Text2DSource.Height));
                EffSun.Parameters["lightLeakOpacity"].SetValue(OpacityValue);
                EffSun.Parameters["hue"].SetValue(HueValue);
                EffSun.Parameters["lightLeakRadius"].SetValue(RadiusValue);
                EffSun.CurrentTechnique.Passes[0].Apply();
                SBatch.Draw(Text2DSource, SpritePos + Rectf_Location, null, Color.White,
                                            0,
                                            Vector2.Zero, SpriteScale,
                                            SpriteEffects.None, 0);
                SBatch.End();

                SBatch.Begin(sortMode: SpriteSortMode.Immediate, transformMatrix: null, blendState: PlatformSpec.BlendState);

                // The background slice covers whatever of the live image extends below the image
                // area.
                SBatch.Draw(Rt2dBgClip, BgPos, null, Color.White,
                                            0,
                                            Vector2.Zero, Vector2.One,
                                            SpriteEffects.None, 0);

                // The indicator goes to its texel position times the zoom, plus the image and
                // component offsets, centered on its own middle.
                if (!BtnBeforeAfter.IsTouchCaptured && !BtnHidePoints.IsTouchCaptured)
                {
                    SBatch.Draw(Rt2dIndicator, SpritePos + Rectf_Location + IndicatorPos * SpriteScale, null, Color.White,
                                                0,
                                                new Vector2(Rt2dIndicator.Width / 2f, Rt2dIndicator.Height / 2f), IndicatorScale,
                                                SpriteEffects.None, 0);
                }
            }
            else
            {
                // Idle path: a single draw of the cached composition.
                SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White,
                                            0,
                                            Vector2.Zero, 1,
                                            SpriteEffects.None, 0);
            }

            SBatch.End();


            if (IsDrawValues)
            {
                // Each value is shown as an integer with a leading space: radius 2.4 shows as 240,
                // opacity 0.8 as 80, and hue 0.4 as 102 (0.4 * 255 rounded).
                string value = StringLczRadius + (RadiusValue * 100).ToString(" 0")
                             + "\n" +
                             StringLczOpacity + (OpacityValue * 100).ToString(" 0")
                             + "\n" +
                             StringLczHue + (HueValue * 255).ToString(" 0");

                if (value != DrawValues)
                {
                    DrawValues = value;

                    float MaxSatirSayisi = 3f;

                    FullTextSize = Font.MeasureString(DrawValues);

                    // Scales the three measured lines to three times OnScreenTextHeight. A text 90
                    // high with a line height of 20 gets scale 60 / 90, about 0.67.
                    TextScale = PlatformSpec.OnScreenTextHeight * MaxSatirSayisi / FullTextSize.Y;

                    TextSize = FullTextSize * TextScale;
                    TextSizeOrigin = FullTextSize / 2;
                }

                // A full-width band behind the text at the top of the image area.
                DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), new Vector2(PlatformSpec.RealResolution.Width, TextSize.Y));


                // The text starts 5 scaled units below the top and is centered on Center.X.
                DrawText(DrawValues, new Vector2(Center.X, ItemsRectf.Y + 5 * PlatformSpec.Scale),
                                                  PlatformSpec.OnScreenTextHeight * 2,
                                                  TextScale,
                                                  TextSizeOrigin);
            }

            base.Draw(gameTime);
        }

        private void BeginSBatch()
        {
            // The matrix is used only while the component animation runs, so a stale matrix is
            // never applied after it ends.
            if (IsComponentAnimation)
            {
                SBatch.Begin(sortMode: SpriteSortMode.Immediate, transformMatrix: MatrixComponentAnimation, blendState: PlatformSpec.BlendState);
            }
            else
            {
                SBatch.Begin(sortMode: SpriteSortMode.Immediate, transformMatrix: null, blendState: PlatformSpec.BlendState);
            }
        }

        void DrawRect(Vector2 pos, Vector2 size)
        {

            float w = size.X;
            float h = size.Y;
            // The band is 10 scaled units taller than the text, giving room below it.
            Vector2 size2 = new Vector2(w, h + 10 * PlatformSpec.Scale);


            SBatch.Begin(sortMode: SpriteSortMode.Immediate, transformMatrix: null, blendState: PlatformSpec.BlendState);

            SBatch.Draw(Text2DPoint, pos, null, PlatformSpec.OnScreenTextBgColor,
                                        0,
                                        Vector2.Zero, size2,
                                        SpriteEffects.None, 0);
            SBatch.End();

        }
        void DrawText(string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
        {


            SBatch.Begin(sortMode: SpriteSortMode.Immediate, transformMatrix: null, blendState: PlatformSpec.BlendState);
            // The origin is half the measured width and zero in height, so the text is centered
            // horizontally on pos and hangs down from its y.
            SBatch.DrawString(Font, value,
                               pos,
                               PlatformSpec.OnScreenTextColor,
                               0,
                               new Vector2(textOrigin.X, 0),
                               textScale,
                               SpriteEffects.None,
                               1);

            SBatch.End();
        }

        void UpdateEffect()
        {
            // Renders the whole source through the light shader into RT2dEff at full resolution,
            // independent of zoom.
            int Width = RT2dEff.Width;
            int Height = RT2dEff.Height;


            GraphicsDevice.SetRenderTarget(RT2dEff);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(sortMode: SpriteSortMode.Immediate, transformMatrix: null, blendState: PlatformSpec.BlendState);

            // The light position is given in 0..1 texture coordinates: an indicator at (500, 250)
            // on a 1000×500 source sends (0.5, 0.5).
            EffSun.Parameters["lightLeakPosition"].SetValue(IndicatorPos / new Vector2(Text2DSource.Width, Text2DSource.Height));
            EffSun.Parameters["lightLeakOpacity"].SetValue(OpacityValue);
            EffSun.Parameters["hue"].SetValue(HueValue);
            EffSun.Parameters["lightLeakRadius"].SetValue(RadiusValue);

            EffSun.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(Text2DSource, new Rectangle(0, 0, Width, Height), Color.White);

            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
        }

        void UpdateLayout()
        {
            // Composes the image area into RT2dControl in area-relative pixels, using the same
            // offsets and zoom as the live path but without Rectf_Location.
            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);

            SBatch.Begin(sortMode: SpriteSortMode.Immediate, transformMatrix: null, blendState: PlatformSpec.BlendState);

            // Holding the before/after button shows the untouched source in place of the effect.
            if (!BtnBeforeAfter.IsTouchCaptured)
            {
                SBatch.Draw(RT2dEff, SpritePos, null, Color.White,
                                            0,
                                            Vector2.Zero, SpriteScale,
                                            SpriteEffects.None, 0);
            }
            else
            {
                SBatch.Draw(Text2DSource, SpritePos, null, Color.White,
                                            0,
                                            Vector2.Zero, SpriteScale,
                                            SpriteEffects.None, 0);
            }
            SBatch.End();


            // The indicator is left out while either top button is held.
            if (!BtnBeforeAfter.IsTouchCaptured && !BtnHidePoints.IsTouchCaptured)
            {
                SBatch.Begin(sortMode: SpriteSortMode.Immediate, transformMatrix: null, blendState: PlatformSpec.BlendState);

                SBatch.Draw(Rt2dIndicator, SpritePos + IndicatorPos * SpriteScale, null, Color.White,
                                            0,
                                            new Vector2(Rt2dIndicator.Width / 2f, Rt2dIndicator.Height / 2f), IndicatorScale,
                                            SpriteEffects.None, 0);

                SBatch.End();
            }

            // Restores the back buffer so the next draws go to the screen.
            GraphicsDevice.SetRenderTarget(null);

        }



        public void SaveResult()
        {
            // Overwrites the source with RT2dEff. The source passed to the constructor must really
            // be a RenderTarget2D, otherwise the cast throws InvalidCastException.
            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(sortMode: SpriteSortMode.Immediate, transformMatrix: null, blendState: PlatformSpec.BlendState);

            SBatch.Draw(RT2dEff, Vector2.Zero, Color.White);
            SBatch.End();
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
        /// Final teardown. It runs at the end of the closing fade, or when a dispose animation
        /// finishes. It removes the component from the game, stops its animations, and disposes the
        /// targets and helper textures.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;

            // Removing this component from the game stops further Update and Draw calls.
            Game.Components.Remove(this);


            FAnimationForFade.Unload();


            V4AnimationForResize.Unload();
            if (TransformAnimation != null)
                TransformAnimation.Unload();
            if (ScaleAnimation != null)
                ScaleAnimation.Unload();
            // The source texture is disposed only when the caller asked for it through
            // IsDisposeSourceAfterUnload.
            if (IsDisposeSourceAfterUnload)
            {
                Text2DSource.Dispose();
                Text2DSource = null;
            }

            RT2dControl.Dispose();
            RT2dControl = null;

            RT2dEff.Dispose();
            RT2dEff = null;

            // The background clip is null-checked before disposal, unlike the two render targets
            // above.
            if (Rt2dBgClip != null)
            {
                Rt2dBgClip.Dispose();
                Rt2dBgClip = null;
            }

            Text2DPoint.Dispose();
            Text2DPoint = null;

            Text2DFade.Dispose();
            Text2DFade = null;

            // Disposes the component itself through DrawableGameComponent.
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
