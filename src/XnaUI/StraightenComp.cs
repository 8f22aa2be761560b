/*
 * Lets the user straighten a source texture by rotating it with a ruler slider, previewing it with
 * one-finger pan and two-finger pinch zoom, and on Ok writing the rotated image back into the
 * source texture. LoadContent builds the child controls (cancel, ok, ruler, reset and before/after
 * buttons), the render targets and the fit-to-area scale; LoadComponents must run before the image
 * area is measured, because it sets the controls row and scales the bounds. Update drives the
 * open, close, fade and resize animations, polls the ruler for changes, and handles a shared touch
 * snapshot only when its index changes. Handlers and gestures only raise the IsUpdateEffectInDraw
 * and IsUpdateLayoutInDraw flags; Draw consumes them, first re-rendering the rotated copy into
 * RT2dEff and then composing the view into RT2dControl. Cancel and Ok both end in
 * ComponentCloseAnimation, whose fade-out finishes with Unload, which disposes the owned textures
 * and removes the component from the game.
 */
namespace XnaUI
{
    #region using
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input.Touch;
    using Microsoft.Xna.Framework.Graphics;
    using SharedClasses;
    #endregion
    public class StraightenComp : Microsoft.Xna.Framework.DrawableGameComponent
    {
        //native
        private SpriteBatch SBatch;
        /// <summary>
        /// RT2dControl holds the composed view of the image area, RT2dEff holds the rotated copy at
        /// the source's own size, and Rt2dBgClip holds the slice of the blurred background below
        /// the image area.
        /// </summary>
        private RenderTarget2D RT2dControl, RT2dEff, Rt2dBgClip;
        private Texture2D Text2DSource, Text2DFade, Text2DPoint;
        private UIButtonView BtnBeforeAfter, BtnReset;
        private UIRulerSlider RulerSliderRotate;
        private Effect EffFade;
        /// <summary>
        /// Cached top-left corners of Rectf and ItemsRectf in scaled pixels, used as the screen
        /// offset of the composed view; ReSize refreshes them.
        /// </summary>
        private Vector2 Rectf_Location, ItemsRectf_Location, OriginSource;
        private TouchCollection TCollection;
        private TouchLocation TouchLoc, PrevLoc;
        private SharedClasses.Sizef SourceSize;
        /// <summary>
        /// RotationValue is the last ruler value that was handled; Update compares it with the
        /// ruler's current value to detect a change.
        /// </summary>
        private float RotationValue, AddScale, Delay;
        /// <summary>
        /// SpritePos is the image's offset inside the image area in scaled pixels, moved by drag
        /// and pinch and kept in range by CheckDrawableArea; AddPos is an extra offset tied to
        /// AddScale.
        /// </summary>
        private Vector2 AddPos, SpritePos;
        private SharedClasses.Sizef WindowSize;
        private Vector2 ScreenCenter;
        private SharedClasses.Rectanglef ImageBgRectf;
        /// <summary>
        /// The ruler shows labels from rulerRotationStart up to, but not including,
        /// rulerRotationEnd. Fade holds the current value of the fade animation, which runs from 1
        /// to 0 on open and from 0 to 1 on close.
        /// </summary>
        private float ComponentsStartY, rulerRotationStart = -10, rulerRotationEnd = 11, Duralation = 1, Fade = 1;
        /// <summary>
        /// Set as soon as more than one touch is seen and cleared only when the touch count drops
        /// to zero, so after a pinch a single finger cannot drag until every finger has lifted.
        /// </summary>
        private bool IsMultiTouchStarted;
        private XNAAnimation.Vector4Animation V4AnimationForResize;
        private XNAAnimation.FloatAnimation FAnimationForFade;
        /// <summary>
        /// A touch snapshot is processed only when the shared index differs from this value, so
        /// several Update calls on the same snapshot handle it once.
        /// </summary>
        private int TCollectionIndex = -1;
        //properties
        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }
        public bool IsDemoFinished = false, IsDemo = false;
        public bool IsDisposing { get; private set; }
        private bool _IsDontTouch = false;
        /// <summary>
        /// Turning this on also drops any current capture, so a gesture in progress stops moving
        /// the image at once.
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
        /// <summary>
        /// True from the first frame of a touch that starts inside the image area until that touch
        /// is released or touch input is blocked.
        /// </summary>
        public bool IsTouchCaptured { get; private set; }
        public SharedClasses.Rectanglef Rectf { get; private set; }
        public SharedClasses.Rectanglef ItemsRectf { get; private set; }
        /// <summary>
        /// Padding, IsDemo and IsInitWithFadeAnimation are read during LoadContent, so they take
        /// effect only if set before the component loads.
        /// </summary>
        public SharedClasses.Margin Padding;
        /// <summary>
        /// Transform applied to the whole sprite batch in Draw while IsComponentAnimation is set;
        /// ComponentAnimation rebuilds it every frame.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation = false;
        public bool IsInitWithFadeAnimation = false;
        /// <summary>
        /// Scales at which the image width, or height, exactly fills the image area;
        /// CheckDrawableArea uses them to choose between keeping the image inside the area and
        /// keeping the area covered.
        /// </summary>
        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }
        /// <summary>
        /// Multiplier from the latest pinch step; it is reset to 1 when the scale hits a limit.
        /// </summary>
        public float ScaleFactor { get; private set; }
        public float SpriteScale { get; private set; }
        /// <summary>
        /// Dirty flags raised by handlers and gestures and consumed in Draw: the first re-renders
        /// the rotated copy, the second recomposes the view.
        /// </summary>
        public bool IsUpdateEffectInDraw { get; private set; }
        public bool IsUpdateLayoutInDraw { get; private set; }
        /// <summary>
        /// When true, Unload also disposes the source texture passed to the constructor.
        /// </summary>
        public bool IsDisposeSourceAfterUnload = false;
        //public
        public Color ControlBgColor = XnaHelper.HexColor("#394D478F"),
        BgColor = XnaHelper.HexColor("#6C6D45A2");
        /// <summary>
        /// MinScale is overwritten by UpdateImageScale with the fit-to-area scale, and MaxScale
        /// acts as a multiplier of it: a fit scale of 0.4 allows zoom between 0.4 and 8.
        /// </summary>
        public float MinScale = 0.01f, MaxScale = 20f, FadeAnimDuralation = 0.4f;
        private Vector2 BgPos;
        private XNAAnimation.Vector2Animation TransformAnimation;
        private XNAAnimation.FloatAnimation ScaleAnimation;
        /// <summary>
        /// Set by SetMatrixAnimation and read when the transform animation ends, to hide the
        /// component and/or call Unload.
        /// </summary>
        private bool IsHide = false, IsDispose = false;
        /// <summary>
        /// Two-phase layout state: IsDrawLayout draws the view straight to the screen this frame,
        /// and IsRenderRequired caches it into RT2dControl on a later frame.
        /// </summary>
        private bool IsRenderRequired, IsDrawLayout;

        /// <summary>
        /// Only stores the arguments; all loading happens in LoadContent. The rectangle is in
        /// unscaled units, since LoadComponents later multiplies it by PlatformSpec.Scale.
        /// </summary>
        public StraightenComp(Microsoft.Xna.Framework.Game game, SharedClasses.Rectanglef rect, ref Texture2D text2DSource) : base(game)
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
            // A SpriteBatch must already be registered as a game service; every drawing method
            // here uses it.
            SBatch = (SpriteBatch)(base.Game.Services.GetService(typeof(SpriteBatch)));
            // A 1x1 texture filled with -1, all bits set, which is opaque white.
            Text2DPoint = SharedClasses.XnaHelper.CreateTexture2d(base.GraphicsDevice, 1, 1);
            Text2DPoint.SetData(new int[1] { -1 });

            // A 1x1 texture filled with 0, which is transparent black; Draw passes it to the fade
            // effect as its transform texture.
            Text2DFade = SharedClasses.XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DFade.SetData(new int[1] { 0 });

            SourceSize = new SharedClasses.Sizef(Text2DSource.Width, Text2DSource.Height);
            // The centre of the source is both the position and the origin when UpdateEffect draws
            // it, so the rotation pivots on the middle of the image.
            OriginSource = new Vector2(SourceSize.Width / 2f, SourceSize.Height / 2f);

            // Must come first: it sets ItemsRectf and ComponentsStartY and rescales Rectf, all of
            // which the image-area rectangle below depends on.
            LoadComponents();

            // The image area runs from the scaled top of the component down to one margin above
            // the controls row; ComponentsStartY is still unscaled, so it is multiplied here.
            ImageBgRectf = new SharedClasses.Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - (PlatformSpec.ItemsMargin)) * PlatformSpec.Scale - Rectf.Y);
            RT2dControl = SharedClasses.XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);
            // RT2dEff matches the source size so SaveResult can copy it back pixel for pixel.
            RT2dEff = SharedClasses.XnaHelper.CreateRenderTarget(GraphicsDevice, (int)SourceSize.Width, (int)SourceSize.Height, RenderTargetUsage.DiscardContents);
            EffFade = SharedClasses.LoaddedEffects.TransitionFadeCircle;
            // Only Progress and TextureTransform are changed later, in Draw, while the fade
            // animation runs.
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            WindowSize = new SharedClasses.Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);

            ScreenCenter = new Vector2((float)ImageBgRectf.Width / 2f + ImageBgRectf.X, (float)ImageBgRectf.Height / 2f + ImageBgRectf.Y);

            // Fits the image to the area and centres it: a 2000x1000 image in an 800x600 area gets
            // scale min(0.4, 0.6) = 0.4, a drawn size of 800x400 and SpritePos (0, 100).
            UpdateImageScale(new SharedClasses.Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf, true);
            float W = Text2DSource.Width, H = Text2DSource.Height;
            AddScale = 1;
            // Offset that would keep an image shrunk by AddScale centred; with AddScale 1, as set
            // here, both terms are (W - W) / 2 = 0, so AddPos is zero.
            AddPos = new Vector2((W - W * AddScale) / 2f, (H - H * AddScale) / 2f);
            AddPos = AddPos * SpriteScale;
            FAnimationForFade = new XNAAnimation.FloatAnimation();
            FAnimationForFade.Finished += FAnimationForFade_Finished;
            V4AnimationForResize = new XNAAnimation.Vector4Animation();

            // Needs ComponentsStartY, so it must follow LoadComponents.
            LoadBgClip();

            // Makes the first Draw render both the rotated copy and the view.
            IsUpdateEffectInDraw = true;
            IsUpdateLayoutInDraw = true;
            if (IsInitWithFadeAnimation) { FadeOpenAnimation(); }
            base.LoadContent();
        }
        private void LoadBgClip()
        {
            // Screen Y in scaled pixels where the controls row begins, one margin above the
            // controls; everything from here down is covered by the background clip.
            float ComponentsY = (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale;
            float W = PlatformSpec.RealResolution.Width;
            float H = PlatformSpec.RealResolution.Height - ComponentsY;
            // Stretches the blurred background texture to the full resolution, so the clip matches
            // what the background shows at the same screen spot.
            Vector2 Scale = new Vector2(PlatformSpec.RealResolution.Width / BGComp.Text2dBlur.Width, PlatformSpec.RealResolution.Height / BGComp.Text2dBlur.Height);
            BgPos = new Vector2(0, ComponentsY);

            Rt2dBgClip = SharedClasses.XnaHelper.CreateRenderTarget(GraphicsDevice, (int)W, (int)H, RenderTargetUsage.DiscardContents);
            GraphicsDevice.SetRenderTarget(Rt2dBgClip);
            GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            // Drawing at -BgPos shifts the background up, so the part below ComponentsY lands at
            // the render target's origin.
            SBatch.Draw(BGComp.Text2dBlur, -BgPos, null, Microsoft.Xna.Framework.Color.White, 0, Vector2.Zero, Scale, SpriteEffects.None, 0f);
            SBatch.End();

            // Restores the back buffer as the render target; later drawing depends on this.
            GraphicsDevice.SetRenderTarget(null);
        }

        private void LoadComponents()
        {
            // Built from the still-unscaled Rectf; the control rectangles below are therefore in
            // unscaled units too, and both bounds are scaled only at the end of this method.
            ItemsRectf = new SharedClasses.Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            float ComponentHeight = PlatformSpec.PanelHeight;
            float SilderHeight = PlatformSpec.SliderHeight;
            float ControlHeight = PlatformSpec.PanelHeight;
            float Margin = PlatformSpec.ItemsMargin;
            float CornerWidth = PlatformSpec.ItemsCornerRadius;
            // Side of the square reset button: 80 percent of the panel height.
            float SliderTotalWidth = ComponentHeight * 0.8f;
            // Top of the controls row, one control height plus a margin above the bottom of the
            // items area: Y 0, height 600, margin 10 and panel 60 give 530.
            ComponentsStartY = (ItemsRectf.Y + ItemsRectf.Height) - (Margin + ControlHeight);
            SharedClasses.Rectanglef CancelButtonRect = new SharedClasses.Rectanglef(ItemsRectf.X + (-ControlHeight / 2f) * CornerWidth, ComponentsStartY, ControlHeight, ControlHeight);
            CancelButton = new UIButtonView(base.Game, CancelButtonRect, SwitchModes.Press, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.OnlyIcon, "")
            {
                IsBackButton = true,
                CornerRadius = CornerWidth,
                BorderThickness = 1f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.15f,
                IconCenterIsCornerRadius = true,
                BgColor = Microsoft.Xna.Framework.Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            CancelButton.Initialize();
            // The buttons start hidden and disabled here; the open and close animations and the
            // rotation handlers change their state later.
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            CancelButton.DrawOrder = 101;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;

            SharedClasses.Rectanglef OkButtonRect = new SharedClasses.Rectanglef(ItemsRectf.X + ItemsRectf.Width - ControlHeight,
                ComponentsStartY, ControlHeight, ControlHeight);
            OkButton = new UIButtonView(base.Game, OkButtonRect, SwitchModes.Press, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.OnlyIcon, "")
            {
                CornerRadius = CornerWidth,
                BorderThickness = 1f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Microsoft.Xna.Framework.Color.Transparent,
                TextColor = Microsoft.Xna.Framework.Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            OkButton.Initialize();
            OkButton.Enabled = false;
            OkButton.Visible = false;
            OkButton.DrawOrder = 102;
            Game.Components.Add(OkButton);
            OkButton.Clicked += OkButton_Clicked;
            float RulerWidth = Rectf.Width / 2f;
            // Centres the ruler and the reset button as one block, leaving the gap between them
            // out of the width: the block is RulerWidth plus SliderTotalWidth wide.
            SharedClasses.Rectanglef RulerRect = new SharedClasses.Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2f - (RulerWidth + SliderTotalWidth) / 2f,
                ComponentsStartY, RulerWidth, ControlHeight);
            List<string> RotationTextList = new List<string>();
            SharedClasses.Rectanglef BtnResetRectf, BeforeAfterRectangle;

            // With the defaults this yields 21 labels, "-10" through "10".
            for (float i = rulerRotationStart; i < rulerRotationEnd; i++) { RotationTextList.Add(i.ToString()); }
            // The last argument is the magnitude of rulerRotationStart, 10 with the defaults;
            // BtnReset_Clicked selects the same value.
            RulerSliderRotate = new UIRulerSlider(Game, RulerRect, RotationTextList, "Content/ComponentIcons/Left.png", "Content/ComponentIcons/Right.png",
                (int)Math.Abs(rulerRotationStart))
            {
                FullText = "1",
                TextCenter = 1,
                BorderThickness = 1f * PlatformSpec.Scale,
                CornerRadius = 0.7f,
                MaxDuralation = 0.75f,
                LoadingAnimMaxDuralation = 0.7f,
                IconMargin = 8f * PlatformSpec.Scale,
                RulerLineWidth = 1f * PlatformSpec.Scale,
                IconScale = 0.4f,
                ItemLeftMargin = 0f * PlatformSpec.Scale,
                Padding = new SharedClasses.Margin(0, 0, 3, 3, PlatformSpec.Scale),
                ItemSize = new SharedClasses.Sizef(RulerRect.Width / (14f + 2.25f), RulerRect.Height / 1.65f, PlatformSpec.Scale),
                SliderSelectMode = SharedClasses.SliderSelectModes.OnlyAnimationNear,
                GradientColor = Microsoft.Xna.Framework.Color.Black,
                BorderColor = PlatformSpec.UIBorderColor,
                ControlBgColor = Microsoft.Xna.Framework.Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                RulerColor = PlatformSpec.UITextColor,
                CenterIndicatorColor = Microsoft.Xna.Framework.Color.Red
            };
            RulerSliderRotate.Initialize();
            RulerSliderRotate.DrawOrder = 102;
            Game.Components.Add(RulerSliderRotate);

            // The reset button sits one margin to the right of the ruler and 10 percent of the
            // control height lower, roughly centring the smaller square against the row.
            BtnResetRectf = new SharedClasses.Rectanglef(RulerRect.X + RulerRect.Width + Margin, ComponentsStartY + ControlHeight * 0.1f,
                SliderTotalWidth, SliderTotalWidth);
            BtnReset = new UIButtonView(Game, BtnResetRectf, SwitchModes.Press, "Content/ComponentIcons/Reset.png", null, ButtonContentModes.OnlyIcon, "")
            {
                BlockMultiTouchDuralation = 0.4f,
                CornerRadius = CornerWidth,
                BorderThickness = 1f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Microsoft.Xna.Framework.Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            BtnReset.Initialize();
            BtnReset.DrawOrder = 103;
            Game.Components.Add(BtnReset);
            // Reset and before/after stay hidden until the rotation becomes nonzero;
            // RulerSliderRotationChanged toggles them.
            BtnReset.Visible = false;
            BtnReset.Enabled = false;
            BtnReset.Clicked += BtnReset_Clicked;
            // The before/after button sits in the top-right corner of the component, one margin in
            // from the top and right edges.
            BeforeAfterRectangle = new SharedClasses.Rectanglef(Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin), 
                Rectf.Y + PlatformSpec.ItemsMargin, PlatformSpec.BeforeAfterButtonSize, PlatformSpec.BeforeAfterButtonSize);
            BtnBeforeAfter = new UIButtonView(Game, BeforeAfterRectangle, SwitchModes.Press, "Content/ComponentIcons/BeforeAfter.png", null, ButtonContentModes.OnlyIcon, "")
            {
                CornerRadius = 1f,
                BorderThickness = 1f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Microsoft.Xna.Framework.Color.Transparent,
                TextColor = Microsoft.Xna.Framework.Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            BtnBeforeAfter.Initialize();
            Game.Components.Add(BtnBeforeAfter);
            // Both capture events only mark the layout dirty; UpdateLayout reads the button's
            // IsTouchCaptured to draw the unrotated source while it is held.
            BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCaptureStarted;
            BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCaptureFinished;
            BtnBeforeAfter.Visible = false;
            BtnBeforeAfter.Enabled = false;
            BtnBeforeAfter.DrawOrder = 300;
            //Update all rectangles with the scale component
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            // Must run after the children exist, since it starts their animations.
            ComponentOpenAnimation();
        }

        /// <summary>
        /// Slides each child up from the bottom edge of the screen to its own place while scaling
        /// it from 0 to 1; in demo mode the Ok button is not animated in.
        /// </summary>
        private void ComponentOpenAnimation()
        {
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut,
                    0, 1, new Vector2(0f, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }
            CancelButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut,
                0, 1, new Vector2(0f, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            RulerSliderRotate.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut,
                0, 1, new Vector2(0f, PlatformSpec.RealResolution.Height - RulerSliderRotate.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }
        /// <summary>
        /// Reverses the opening: children slide down off screen while shrinking to 0.8, with hide
        /// and dispose requested, and this component starts its own fade-out. In demo mode Ok is
        /// unloaded at once, and a hidden reset button is unloaded instead of animated.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float duralation = 0.4f;
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn,
                    1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), duralation, Delay, true, true);
            }
            else { OkButton.Unload(); }
            CancelButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn,
                1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), duralation, Delay, true, true);
            RulerSliderRotate.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn,
                1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderRotate.Rectf.Y), duralation, Delay, true, true);
            if (BtnReset.Visible)
            {
                BtnReset.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn,
                    1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnReset.Rectf.Y), duralation, Delay, true, true);
            }
            else { BtnReset.Unload(); }
            // The before/after button is always unloaded immediately instead of animated.
            BtnBeforeAfter.Unload();
            FadeCloseAnimation();
        }

        /// <summary>
        /// Called from Update when the ruler value differs from RotationValue. With the defaults
        /// the offset is -10 + (11 + 10 - 1) / 2 = 0, so the angle equals the ruler's Value.
        /// </summary>
        private void RulerSliderRotationChanged()
        {
            RotationValue = RulerSliderRotate.Value;
            float value = rulerRotationStart +
                (rulerRotationEnd - (rulerRotationStart) - 1) / 2f + RulerSliderRotate.Value;
            // Angles within 0.02 of zero count as zero, so a near-zero ruler position hides the
            // reset and before/after buttons.
            if (value > -0.02 && value < 0.02)
            {
                value = 0;
            }
            if (value != 0)
            {
                BtnReset.Visible = true;
                BtnReset.Enabled = true;
                BtnBeforeAfter.Visible = true;
                BtnBeforeAfter.Enabled = true;
            }
            else
            {
                BtnReset.Visible = false;
                BtnReset.Enabled = false;
                BtnBeforeAfter.Visible = false;
                BtnBeforeAfter.Enabled = false;
            }
            // The rotated copy and the view are both rebuilt in the next Draw.
            IsUpdateEffectInDraw = true;
            IsUpdateLayoutInDraw = true;
        }
        /// <summary>
        /// Hides the reset and before/after buttons, moves the ruler back to the value also passed
        /// to its constructor, and marks both render passes dirty.
        /// </summary>
        private void BtnReset_Clicked(object sender, EventArgs e)
        {
            BtnReset.Visible = false;
            BtnReset.Enabled = false;
            BtnBeforeAfter.Visible = false;
            BtnBeforeAfter.Enabled = false;
            // With the defaults this selects 10.
            RulerSliderRotate.SelectValue(Math.Abs(rulerRotationStart));
            RotationValue = 0;
            IsUpdateEffectInDraw = true;
            IsUpdateLayoutInDraw = true;
        }
        private void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }
        private void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }
        /// <summary>
        /// Resets the rotation through the reset handler, which is called with null arguments it
        /// never reads; in demo mode it also flags the demo as finished.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;
            }
            BtnReset_Clicked(null, null);
        }
        /// <summary>
        /// Both handlers are detached first, so a second tap on either button cannot start the
        /// close sequence again.
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            OkButton.Clicked -= OkButton_Clicked;
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }
        /// <summary>
        /// SaveResult runs before the close animation starts, while RT2dEff still holds the rotated
        /// image; Unload later disposes that render target.
        /// </summary>
        private void OkButton_Clicked(object sender, EventArgs e)
        {
            SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }

        /// <summary>
        /// Takes a rectangle in unscaled units. Without animation it rebuilds the bounds, the view
        /// render target and the fit scale at once; with animation, Update calls this every frame
        /// with an interpolated rectangle.
        /// </summary>
        public void ReSize(SharedClasses.Rectanglef rectf, bool animated = false)
        {
            if (!animated)
            {
                Rectf = rectf.Scale(PlatformSpec.Scale);
                ItemsRectf = new SharedClasses.Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                    Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
                // The view render target depends on the image-area size, so it is disposed and
                // recreated each time.
                RT2dControl.Dispose();
                RT2dControl = null;
                // ComponentsStartY is not recomputed here, so the bottom of the image area still
                // follows the controls row laid out in LoadComponents.
                ImageBgRectf = new SharedClasses.Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - (PlatformSpec.ItemsMargin)) * PlatformSpec.Scale - Rectf.Y);
                RT2dControl = SharedClasses.XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);
                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;
                // The default update argument is true, so resizing also resets any zoom and pan to
                // the centred fit.
                UpdateImageScale(new SharedClasses.Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);
                IsUpdateLayoutInDraw = true;
            }
            else
            {
                // Interpolates linearly over 0.5 seconds from the current unscaled bounds to the
                // target; each step lands in the non-animated branch.
                var srcRect = GetRectf();
                V4AnimationForResize.Init(new Vector4(srcRect.X, srcRect.Y, srcRect.Width, srcRect.Height),
                    new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height), XNAAnimation.Linear.EaseNone, 0.5f);
            }
        }
        /// <summary>
        /// Fade runs from 1 to 0 for opening; the component is made visible and enabled so Update
        /// and Draw advance it.
        /// </summary>
        public void FadeOpenAnimation()
        {
            Visible = true;
            Enabled = true;
            FAnimationForFade.Init(1, 0, XNAAnimation.Linear.EaseNone, FadeAnimDuralation);
        }
        /// <summary>
        /// IsDisposing makes Update skip touch, slider and resize handling and blocks later
        /// SetMatrixAnimation calls; Enabled stays on so Draw keeps drawing the fade.
        /// </summary>
        public void FadeCloseAnimation()
        {
            Enabled = true;
            IsDisposing = true;
            FAnimationForFade.Init(0, 1, XNAAnimation.Linear.EaseNone, FadeAnimDuralation);
        }
        /// <summary>
        /// Fade ends near 0 after opening and near 1 after closing, so the 0.5 threshold unloads
        /// only after a close.
        /// </summary>
        private void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            if (Fade > 0.5f)
            {
                Unload();
            }
        }
        /// <summary>
        ///  NORMAL rect value divide with the PlatformSpec.Scale
        /// </summary>
        public SharedClasses.Rectanglef GetRectf()
        {
            // For example, with scale 2 a scaled Rectf of (200, 100, 1600, 1200) is returned as
            // (100, 50, 800, 600).
            return new SharedClasses.Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Animates this component's own scale and translation, starting after the given delay.
        /// Ignored once disposing has begun; with isDispose set it also marks the component as
        /// disposing, so later calls are ignored.
        /// </summary>
        public void SetMatrixAnimation(XNAAnimation.AnimationFunction sAnimFunc, XNAAnimation.AnimationFunction tAnimFunc,
            float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing) { return; }

            if (isDispose) { IsDisposing = true; }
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
        /// Rebuilds MatrixComponentAnimation each frame while the translation runs; once it ends,
        /// the component is hidden and/or unloaded as requested.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float ScaleValue = 0;
                if (ScaleAnimation.IsAnimation)
                {
                    ScaleValue = ScaleAnimation.Update(gameTime);
                }
                // ScaleValue stays 0 when the scale animation is not running, and then only the
                // translation is applied.
                if (ScaleValue != 0)
                {
                    var fromValue = TransformAnimation.Update(gameTime);
                    // Moves the top-centre of Rectf to the origin, scales, moves it back and adds
                    // the animated offset, so the scale pivots on the top-centre edge.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2f), -Rectf.Y, 0)) *
                        Matrix.CreateScale(new Vector3(ScaleValue, ScaleValue, 1f)) *
                        Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2f, Rectf.Y, 0)) *
                        Matrix.CreateTranslation(new Vector3(fromValue.X, fromValue.Y, 0f));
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
                if (IsDispose) { Unload(); }
            }
        }
        /// <summary>
        /// The animation steps run before the IsDisposing check, so the close and fade animations
        /// keep advancing while touch, slider and resize handling stop.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (IsComponentAnimation) { ComponentAnimation(gameTime); }
            if (FAnimationForFade.IsAnimation) { Fade = FAnimationForFade.Update(gameTime); }
            if (IsDisposing) { return; }

            if (V4AnimationForResize.IsAnimation)
            {
                var v4 = V4AnimationForResize.Update(gameTime);
                ReSize(new SharedClasses.Rectanglef(v4.X, v4.Y, v4.Z, v4.W));
            }

            // The ruler is polled only while it is being touched or animating, and only a changed
            // value triggers an update.
            if ((RulerSliderRotate.IsTouchCaptured || RulerSliderRotate.TAnimation.IsAnimation) && RotationValue != RulerSliderRotate.Value)
            {
                RulerSliderRotationChanged();
            }

            // A repeated snapshot index ends Update here, so each touch snapshot is handled once.
            if (TCollectionIndex != SharedClasses.LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = SharedClasses.LoaddedEffects.TCollectionIndex;
            }
            else { return; }
            TCollection = SharedClasses.LoaddedEffects.TCollection;
            // An empty snapshot ends any capture and clears the multi-touch state.
            if (TCollection.Count == 0)
            {
                IsTouchCaptured = false;
                IsMultiTouchStarted = false;
            }
            else if (TCollection.Count > 1) { IsMultiTouchStarted = true; }

            if (TCollection.Count != 0 && !IsDontTouch)
            {
                if (BtnBeforeAfter.IsTouchCaptured) { return; }
                // A new gesture is accepted only when its first touch falls inside the image area;
                // once captured, the touch may leave the area.
                if (IsTouchCaptured == false && !ImageBgRectf.Contains(TCollection[0].Position)) { return; }
                TouchLoc = TCollection[0];
                PrevLoc = new TouchLocation();
                // A touch with no previous location is a fresh press, which starts the capture.
                bool IsTouchCaptureStarted = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
                bool IsTouchCaptureFinished = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;
                // A move counts only for a captured touch that is neither starting nor ending and
                // whose previous state was Moved or Pressed.
                bool IsTouchCaptureMoved = !IsTouchCaptureStarted &&
                                            !IsTouchCaptureFinished &&
                                            IsTouchCaptured &&
                                            (PrevLoc.State == TouchLocationState.Moved || PrevLoc.State == TouchLocationState.Pressed);
                if (IsTouchCaptureStarted) { IsTouchCaptured = true; }
                if (IsTouchCaptureFinished) { IsTouchCaptured = false; }
                // Multi-touch reaches HandleInput even without a captured move, so a pinch is
                // handled on each new snapshot.
                if (IsTouchCaptureMoved || IsMultiTouchStarted) { HandleInput(); }
            }
            base.Update(gameTime);
        }
        /// <summary>
        /// Reads the shared touch snapshot, picks a gesture from the number of touches in the Moved
        /// state (two gives a pinch, one a drag), updates SpriteScale and SpritePos, and then
        /// clamps the position.
        /// </summary>
        private void HandleInput()
        {
            TouchCollection touches = SharedClasses.LoaddedEffects.TCollection;
            Vector2 currentPosition1 = Vector2.Zero;
            Vector2 currentPosition2 = Vector2.Zero;
            Vector2 delta1 = Vector2.Zero;
            Vector2 delta2 = Vector2.Zero;
            bool sucess = false;
            GestureType gestype = GestureType.None;
            int count = 0;
            for (int i = 0; i < touches.Count; i++)
            {
                TouchLocation item = touches[i];
                if (item.State == TouchLocationState.Moved) { count++; }
            }

            // Only the first two touches are read, whichever of them are moving, and both must
            // have a previous location.
            if (count == 2)
            {
                TouchLocation prevLocation1;
                bool ok1 = touches[0].TryGetPreviousLocation(out prevLocation1);

                TouchLocation prevLocation2;
                bool ok2 = touches[1].TryGetPreviousLocation(out prevLocation2);

                if (ok1 && ok2)
                {
                    currentPosition1 = touches[0].Position;
                    currentPosition2 = touches[1].Position;
                    delta1 = currentPosition1 - prevLocation1.Position;
                    delta2 = currentPosition2 - prevLocation2.Position;
                    sucess = true;
                    gestype = GestureType.Pinch;
                }
            }
            else if (count == 1)
            {
                TouchLocation prevLocation1;
                if (touches[0].TryGetPreviousLocation(out prevLocation1))
                {
                    currentPosition1 = touches[0].Position;
                    delta1 = currentPosition1 - prevLocation1.Position;
                    sucess = true;
                    gestype = GestureType.FreeDrag;
                }
            }

            if (sucess)
            {
                if (IsMultiTouchStarted && gestype == GestureType.Pinch)
                {
                    // Shifts touch points into the component's own coordinates before the pinch
                    // math.
                    Vector2 ImagePos = new Vector2(-Rectf.X, -Rectf.Y);

                    ScaleFactor = PinchZoom.GetScaleFactor(currentPosition1 + ImagePos, currentPosition2 + ImagePos, delta1, delta2);
                    // Pinch steps below the fit scale pin SpriteScale to MinScale and cancel the
                    // step: at scale 0.4 with MinScale 0.4, a factor of 0.9 gives 0.36, so the
                    // scale stays 0.4.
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
                    // The translation is computed with the possibly reset factor, then scale and
                    // position are applied together.
                    Vector2 TranslationFix = PinchZoom.GetTranslationDelta(currentPosition1 + ImagePos, currentPosition2 + ImagePos, delta1, delta2, SpritePos, ScaleFactor);
                    SpriteScale *= ScaleFactor;
                    SpritePos = SpritePos + TranslationFix;
                }
                else if (gestype == GestureType.FreeDrag && !IsMultiTouchStarted)
                {
                    // Dragging is ignored while IsMultiTouchStarted is set.
                    SpritePos = SpritePos + delta1;
                }
                // Every handled gesture ends with the position clamp, which also marks the layout
                // dirty.
                CheckDrawableArea();
            }
        }
        /// <summary>
        /// Clamps SpritePos on each axis. An image smaller than the area must stay inside it; a
        /// larger image must keep the area covered. Example: area width 800, drawn width 1600, X
        /// -900 gives a right edge of 700, so X moves by 100 to -800.
        /// </summary>
        private void CheckDrawableArea()
        {
            // Right edge of the drawn image in area coordinates.
            float Width = SpritePos.X + Text2DSource.Width * SpriteScale;
            if (SpritePos.X < 0f && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (Width > ImageBgRectf.Width && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X += ImageBgRectf.Width - Width;
            }
            else if (SpritePos.X > 0f && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (Width < ImageBgRectf.Width && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X += ImageBgRectf.Width - Width;
            }

            // Bottom edge of the drawn image; the same four cases repeat vertically.
            float Height = SpritePos.Y + Text2DSource.Height * SpriteScale;
            if (SpritePos.Y < 0f && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (Height > ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y += ImageBgRectf.Height - Height;
            }
            else if (SpritePos.Y > 0f && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (Height < ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y += ImageBgRectf.Height - Height;
            }
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Maps the current touch to source-texture pixels by removing the component and image
        /// offsets and dividing by the scale: touch (500, 300), Rectf at (0, 100), SpritePos (100,
        /// 50) and scale 0.5 give (800, 300).
        /// </summary>
        private Vector2 GetSpriteTouchPos()
        {
            float SpriteSclX = SpriteScale;
            float RectFScale = 1f;
            Vector2 TouchScale = new Vector2(1, 1) / SpriteSclX * RectFScale;
            return new Vector2((TouchLoc.Position.X - Rectf.X - SpritePos.X) * TouchScale.X,
                (TouchLoc.Position.Y - Rectf.Y - SpritePos.Y) * TouchScale.Y);//(touch - spritePos)/scale = touchLocation;
        }
        /// <summary>
        /// Computes the fit scale and the per-axis full-size scales for the given area, optionally
        /// applies the fit scale, and always re-centres the image.
        /// </summary>
        private void UpdateImageScale(SharedClasses.Sizef imageSize, SharedClasses.Rectanglef rectf, bool update = true)
        {
            float W = imageSize.Width, H = imageSize.Height;
            float rW = rectf.Width, rH = rectf.Height;
            // MinScale becomes the fit scale, which also moves the pinch limits in HandleInput.
            MinScale = 0;
            MinScale = Math.Min((float)rW / W, (float)rH / H);
            FullScreenScaleWidth = (float)rW / W;
            FullScreenScaleHeight = (float)rH / H;
            FullScreenScaledWidth = MinScale * W;
            FullScreenScaledHeight = MinScale * H;
            if (update) { SpriteScale = MinScale; }
            // Centres the image by its fitted size, even when update is false and SpriteScale
            // differs.
            SpritePos = new Vector2((rW - FullScreenScaledWidth) / 2f, (rH - FullScreenScaledHeight) / 2f);
        }
        /// <summary>
        /// Consumes the dirty flags, then draws RT2dControl, with the fade effect while the fade
        /// animation runs. Layout work happens before the Enabled check, so render targets are
        /// updated even when the component is disabled.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (IsUpdateEffectInDraw)
            {
                IsUpdateEffectInDraw = false;
                UpdateEffect();
            }
            if (IsUpdateLayoutInDraw)
            {
                // In the default mode the view is drawn straight to the screen this frame and
                // cached into RT2dControl on the next frame that has no new change, so continuous
                // gestures skip the extra render-target pass.
                if (!PlatformSpec.IsDrawOnlyRenderTarget)
                {
                    IsRenderRequired = true;
                    IsDrawLayout = true;
                    IsUpdateLayoutInDraw = false;
                }
                else
                {
                    // In this mode IsUpdateLayoutInDraw is not cleared, so RT2dControl is
                    // re-rendered on each Draw while the flag stays set.
                    IsDrawLayout = false;
                    IsRenderRequired = false;
                    UpdateLayout(true);
                }
            }
            else if (IsRenderRequired)
            {
                // Second phase of the default mode: caches the last layout into RT2dControl.
                IsDrawLayout = false;
                IsRenderRequired = false;
                UpdateLayout(true);
            }
            if (IsDrawLayout) { UpdateLayout(false); }
            if (!Enabled) { return; }

            // With Immediate sorting, the effect applied after Begin affects the following draw.
            if (IsComponentAnimation) { SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, transformMatrix: MatrixComponentAnimation); }
            else { SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState); }
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();   //apply the effect
            }
            // When the layout was drawn directly this frame, RT2dControl may be stale, so it is
            // not drawn.
            if (!IsDrawLayout)
            {
                SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White);
            }
            SBatch.End();
            base.Draw(gameTime);
        }
        /// <summary>
        /// Renders the source rotated about its centre into RT2dEff at the source size, cleared to
        /// ControlBgColor, scaled so the rotated image is enlarged to the larger ratio of its
        /// bounding box.
        /// </summary>
        private void UpdateEffect()
        {
            GraphicsDevice.SetRenderTarget(RT2dEff);
            GraphicsDevice.Clear(ControlBgColor);

            float value = rulerRotationStart +
                (rulerRotationEnd - (rulerRotationStart) - 1) / 2f + RulerSliderRotate.Value;
            // 0.017453292 is pi / 180, converting degrees to radians.
            float radians = value * 0.017453292f;
            // Bounding box of the rotated image: 100x100 at 45 degrees gives (int)(70.71 + 70.71)
            // = 141 on each side, so Scale is 1.41; at 0 degrees the box equals the source and
            // Scale is 1.
            int newWidth = (int)(Math.Abs(Math.Sin(radians) * SourceSize.Height) + Math.Abs(Math.Cos(radians) * SourceSize.Width));
            int newHeight = (int)(Math.Abs(Math.Sin(radians) * SourceSize.Width) + Math.Abs(Math.Cos(radians) * SourceSize.Height));
            float Scale = (float)Math.Max(newWidth / SourceSize.Width, newHeight / SourceSize.Height);
            SharedClasses.Sizef Size = new SharedClasses.Sizef(newWidth, newHeight);

            #region
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            // Whatever falls outside the source-sized target after rotating and scaling is
            // cropped.
            SBatch.Draw(Text2DSource, OriginSource, null, Color.White, value * 0.017453292f, OriginSource, Scale,
                SpriteEffects.None, 0f);
            SBatch.End();

            #endregion
            GraphicsDevice.SetRenderTarget(null);
        }
        /// <summary>
        /// Draws the rotated copy, or the unrotated source while the before/after button is held,
        /// at SpritePos + AddPos with SpriteScale * AddScale, either into RT2dControl or straight
        /// to the screen.
        /// </summary>
        private void UpdateLayout(bool inRenderTarget)
        {
            Vector2 FixVect = SpritePos + AddPos;
            if (inRenderTarget)
            {
                GraphicsDevice.SetRenderTarget(RT2dControl);
                GraphicsDevice.Clear(ControlBgColor);
            }
            else
            {
                // On screen the view needs the component's own offset, which RT2dControl gets when
                // Draw places it.
                FixVect += Rectf_Location;
            }
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            if (!BtnBeforeAfter.IsTouchCaptured) { SBatch.Draw(RT2dEff, FixVect, null, Color.White, 0f, Vector2.Zero, SpriteScale * AddScale, SpriteEffects.None, 0f); }
            else { SBatch.Draw(Text2DSource, FixVect, null, Color.White, 0f, Vector2.Zero, SpriteScale * AddScale, SpriteEffects.None, 0f); }
            SBatch.End();
            if (inRenderTarget)
            {
                GraphicsDevice.SetRenderTarget(null);
            }
            else
            {
                // When drawing straight to the screen, the background clip is laid over the
                // controls row, hiding any part of the image that spills below the image area.
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                SBatch.Draw(Rt2dBgClip, BgPos, null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                SBatch.End();
            }
        }

        /// <summary>
        /// Copies RT2dEff into the source texture. The source must really be a RenderTarget2D,
        /// since the cast throws otherwise, and both have the same size, so the copy is one to one.
        /// </summary>
        public void SaveResult()
        {
            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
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
        /// Disables and hides the component, removes it from the game, stops its animations and
        /// disposes the textures it created, plus the source when IsDisposeSourceAfterUnload is
        /// set. It assumes LoadContent has run, since the render targets are disposed without null
        /// checks.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            // Removing the component stops further Update and Draw calls from the game.
            Game.Components.Remove(this);
            FAnimationForFade.Unload();
            V4AnimationForResize.Unload();
            if (TransformAnimation != null) { TransformAnimation.Unload(); }
            if (ScaleAnimation != null) { ScaleAnimation.Unload(); }
            if (IsDisposeSourceAfterUnload) { Text2DSource.Dispose(); Text2DSource = null; }
            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dEff.Dispose();
            RT2dEff = null;
            if (Rt2dBgClip != null) { Rt2dBgClip.Dispose(); Rt2dBgClip = null; }
            Text2DPoint.Dispose();
            Text2DPoint = null;
            Text2DFade.Dispose();
            Text2DFade = null;
            // Calls the parameterless Dispose inherited from the base component.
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
