/*
 * Shows a texture in a clipped area with animated rotate and flip controls, and lets the user
 * confirm or cancel; on confirm it bakes the rotation and flip into the texture. LoadContent first
 * builds the buttons in LoadComponents, then sizes the image area from the button row, renders a
 * background strip and fits the image with UpdateImageScale. Picking an item in the switch buttons
 * starts rotation, flip, scale and offset animations that Update advances each frame. Update also
 * raises IsUpdateLayoutInDraw, which Draw turns into one frame drawn straight to the screen
 * followed by one frame rendered into a cached target. Ok calls SaveResult before the close
 * animation, and both Ok and Cancel detach their handlers first; when the closing fade finishes,
 * Unload releases the owned textures and removes the component.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using XNAAnimation;
using SharedClasses;

namespace XnaUI
{

    /// <summary>
    /// Owns the image view, its background strip and the before/after button; the Ok, Cancel and
    /// switch buttons are added to Game.Components as separate components and driven through their
    /// own matrix animations.
    /// </summary>
    public class RotateComp : DrawableGameComponent
    {
        /// <summary>
        /// Length used for each rotate, flip, scale and offset animation started in this class.
        /// </summary>
        private float AnimationDuralation = 0.5f;
        private SpriteBatch SBatch;
        /// <summary>
        /// RT2dControl caches the rendered image area and is recreated on ReSize; Rt2dBgClip holds
        /// the blurred background strip that lies below the image area.
        /// </summary>
        private RenderTarget2D RT2dControl, Rt2dBgClip;
        private Texture2D Text2DSource, Text2DFade, Text2DPoint;
        private UIButtonView BtnBeforeAfter;
        private UISwitchButtonView SwitchModeButtons;
        private Effect EffFade, EffFlip;
        /// <summary>
        /// Rectf_Location is copied on load and on resize; Draw uses it as the screen position of
        /// the cached render target.
        /// </summary>
        private Vector2 Rectf_Location, ItemsRectf_Location, OriginSource;
        /// <summary>
        /// Interpolated flip amount passed to the flip shader while a flip animates; x stands for
        /// horizontal and y for vertical, each with a target of 0 or 1.
        /// </summary>
        private Vector2 Flip = Vector2.Zero;
        /// <summary>
        /// Duralation is the length of the opening button animation; Fade is the fade progress read
        /// by the fade effect and by FAnimationForFade_Finished.
        /// </summary>
        private float Duralation = 1.0f, Fade = 1.0f;

        private TouchCollection TCollection;
        /// <summary>
        /// Last value seen of LoaddedEffects.TCollectionIndex; Update handles touch only when the
        /// shared index has changed, so one touch snapshot is processed only once.
        /// </summary>
        private int TCollectionIndex = -1;

        private TouchLocation TouchLoc, PrevLoc;

        /// <summary>
        /// FAnimationRotate.To holds the target angle in degrees and grows by ±90 per tap;
        /// SaveResult and the before/after visibility test read To rather than the animated
        /// Rotation.
        /// </summary>
        private FloatAnimation FAnimationRotate, FAnimationScale;
        private Vector2Animation V2AnimationFlip, V2AnimationAddPos;

        /// <summary>
        /// Size of the texture as it was at load; OriginSource is its centre and is the pivot for
        /// every rotated draw.
        /// </summary>
        private Sizef SourceSize;
        /// <summary>
        /// Target flip state, set at once on a tap while Flip animates toward it.
        /// </summary>
        private SpriteEffects SpriteEffect;
        private float Rotation;
        /// <summary>
        /// AddScale multiplies SpriteScale so that the rotated bounding box fits the image area;
        /// AddPos is the matching offset that keeps the image centred.
        /// </summary>
        private float AddScale;
        private Vector2 AddPos;
        private float Delay;

        private Vector2 SpritePos;

        /// <summary>
        /// Image area in pixels: it starts at the top of the items rectangle and ends just above
        /// the button row.
        /// </summary>
        private Rectanglef ImageBgRectf;
        /// <summary>
        /// Top of the button row in unscaled units; it is set once in LoadComponents and ReSize
        /// does not change it.
        /// </summary>
        private float ComponentsStartY;
        /// <summary>
        /// Set once more than one touch is seen and cleared only when all touches are lifted.
        /// </summary>
        private bool IsMultiTouchStarted;

        private Vector4Animation V4AnimationForResize;
        private FloatAnimation FAnimationForFade;
        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }

        public bool IsDemoFinished, IsDemo;

        public bool IsDisposing { get; private set; }

        bool _IsDontTouch;
        /// <summary>
        /// Setting this to true also drops any current touch capture.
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

                if (_IsDontTouch)
                {
                    IsTouchCaptured = false;
                }
            }
        }

        public bool IsTouchCaptured { get; private set; }

        public Margin Padding;

        /// <summary>
        /// Holds the pixel-scaled rectangle once LoadComponents has run; the constructor argument
        /// is unscaled, and GetRectf converts back.
        /// </summary>
        public Rectanglef Rectf { get; private set; }

        public Rectanglef ItemsRectf { get; private set; }

        /// <summary>
        /// Scale at which the image width, or height, exactly fills the image area; the two Scaled
        /// values are the image dimensions at MinScale.
        /// </summary>
        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }

        /// <summary>
        /// Factor of the last pinch step, reset to 1 when a pinch hits the scale limits.
        /// </summary>
        public float ScaleFactor { get; private set; }

        /// <summary>
        /// Used as the SpriteBatch transform in Draw while IsComponentAnimation is true.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;
        public bool IsInitWithFadeAnimation;

        /// <summary>
        /// When true, Unload disposes the source texture; SaveResult clears it after it swaps in a
        /// new render target.
        /// </summary>
        public bool IsDisposeSourceAfterUnload;

        /// <summary>
        /// Static event raised by SaveResult when a 90° or 270° result swaps the texture's width
        /// and height.
        /// </summary>
        public static event EventHandler<ImageSizeChangedEventArgs> ImageSizeChanged;

        public float SpriteScale { get; private set; }

        public Color ControlBgColor;

        public Color BgColor;

        public bool IsUpdateLayoutInDraw { get; private set; }

        /// <summary>
        /// MinScale is the fit scale; pinch zoom keeps SpriteScale between MinScale and MinScale *
        /// MaxScale.
        /// </summary>
        public float MinScale, MaxScale;

        public float FadeAnimDuralation;

        Sizef WindowSize;

        Vector2 ScreenCenter;

        /// <summary>
        /// Only the texture reference is stored; when SaveResult replaces the texture, the caller's
        /// variable still holds the old one, and the new texture reaches the caller only through
        /// ImageSizeChanged.
        /// </summary>
        public RotateComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
        }

        /// <summary>
        /// Screen position of the background strip: x 0, y at the bottom edge of the image area.
        /// </summary>
        Vector2 BgPos;
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;
        /// <summary>
        /// Set by SetMatrixAnimation and read by ComponentAnimation once the transform finishes.
        /// </summary>
        bool IsHide, IsDispose;
        /// <summary>
        /// Together they form a two-frame cycle in Draw: first IsDrawLayout draws straight to the
        /// screen, then IsRenderRequired renders into RT2dControl.
        /// </summary>
        bool IsRenderRequired, IsDrawLayout;

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// The order matters: LoadComponents sets ItemsRectf and ComponentsStartY, scales Rectf and
        /// creates SwitchModeButtons, and all of these are used below. UpdateImageScale must also
        /// set MinScale before UpdateAddScale can divide by it.
        /// </summary>
        protected override void LoadContent()
        {
            // The SpriteBatch must already be registered in Game.Services, because LoadBgClip
            // draws with it a few steps later.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DPoint.SetData(new[] { unchecked((int)0xFFFFFFFF) });

            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DFade.SetData(new[] { unchecked((int)0x00000000) });

            SourceSize = new Sizef(Text2DSource.Width, Text2DSource.Height);
            OriginSource = new Vector2(SourceSize.Width / 2, SourceSize.Height / 2);

            LoadComponents();

            // The height is the scaled top of the button row minus the margin, less the scaled
            // Rectf.Y. For example, with ComponentsStartY 700, a margin of 10, Scale 2 and Rectf.Y
            // 100, the height is 690 * 2 - 100 = 1280.
            ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, ((ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale) - Rectf.Y);
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);

            EffFade = LoaddedEffects.TransitionFadeCircle;
            // FuzzyAmount is set only once here; Draw updates only Progress and TextureTransform.
            EffFade.Parameters["FuzzyAmount"].SetValue(1.0f);

            EffFlip = LoaddedEffects.Flip;

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);

            ScreenCenter = new Vector2(ImageBgRectf.Width / 2 + ImageBgRectf.X, ImageBgRectf.Height / 2 + ImageBgRectf.Y);

            UpdateImageScale(SourceSize, ImageBgRectf);

            // AddScale 1 and AddPos zero mean no correction for rotation.
            AddScale = 1;
            AddPos = Vector2.Zero;

            FAnimationForFade = new FloatAnimation();
            // A single handler serves both fade directions and tells them apart by the final Fade
            // value.
            FAnimationForFade.Finished += FAnimationForFade_Finished;

            V4AnimationForResize = new Vector4Animation();

            FAnimationRotate = new FloatAnimation();
            FAnimationScale = new FloatAnimation();
            V2AnimationFlip = new Vector2Animation();

            V2AnimationAddPos = new Vector2Animation();

            SwitchModeButtons.ItemSelected += SwitchModeButtons_ItemSelected;
   
            LoadBgClip();

            // Forces the first Draw to run the two-frame layout cycle.
            IsUpdateLayoutInDraw = true;

            if (IsInitWithFadeAnimation)
            {
                FadeOpenAnimation();
            }
            base.LoadContent();
        }

        /// <summary>
        /// Draws the blurred background, stretched to the full resolution and shifted up by
        /// TopMarginY, into a target that covers only the part of the screen below the image area.
        /// UpdateLayout later draws this strip over anything that spills past the area.
        /// </summary>
        void LoadBgClip()
        {
            var TopMarginY = (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale;
            var width = PlatformSpec.RealResolution.Width;
            var height = PlatformSpec.RealResolution.Height - TopMarginY;

            var BgScale = new Vector2(PlatformSpec.RealResolution.Width / BGComp.Text2dBlur.Width, PlatformSpec.RealResolution.Height / BGComp.Text2dBlur.Height);


            BgPos = new Vector2(0, TopMarginY);

            Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)width, (int)height);

            GraphicsDevice.SetRenderTarget(Rt2dBgClip);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);
            // The negative BgPos shifts the source up, so the target's top row matches screen row
            // TopMarginY.
            SBatch.Draw(BGComp.Text2dBlur, -BgPos, null, Color.White, 0f, Vector2.Zero, BgScale, SpriteEffects.None, 0);
            SBatch.End();

            // Restores the back buffer before LoadContent goes on.
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Works in unscaled units: the button rectangles are built from the unscaled ItemsRectf
        /// and Rectf, and only at the end are Rectf and ItemsRectf converted to pixels.
        /// </summary>
        void LoadComponents()
        {
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            var ButtonSize = PlatformSpec.PanelHeight;
            var CloseButtonSize = PlatformSpec.PanelHeight;

            var margin = PlatformSpec.ItemsMargin;

            var cornerRadius = PlatformSpec.ItemsCornerRadius;

            // Top of the button row. For example, with ItemsRectf at Y 0 and height 800, a margin
            // of 10 and a button size of 60, it is 800 - 70 = 730.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (margin + CloseButtonSize);

            // The Cancel button sits at the left edge, moved left by half its size times the
            // corner radius.
            var CancelButtonRectf = new Rectanglef(ItemsRectf.X + (-CloseButtonSize / 2) * cornerRadius, ComponentsStartY, CloseButtonSize, CloseButtonSize);
            CancelButton = new UIButtonView(Game, CancelButtonRectf, SwitchModes.Icon, "Content/ComponentIcons/Cancel.png")
            {
                IsBackButton = true,
                CornerRadius = cornerRadius,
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
            // Created disabled and hidden; DrawOrder 101 to 103 puts these buttons above the
            // image.
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            CancelButton.DrawOrder = 101;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;

            var OkButtonRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - CloseButtonSize, ComponentsStartY, CloseButtonSize, CloseButtonSize);
            OkButton = new UIButtonView(Game, OkButtonRectf, SwitchModes.Icon, "Content/ComponentIcons/Ok.png")
            {
                CornerRadius = cornerRadius,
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
            OkButton.DrawOrder = 102;
            Game.Components.Add(OkButton);
            OkButton.Clicked += OkButton_Clicked;



            // The list order fixes the indices handled in SwitchModeButtons_ItemSelected: 0 left,
            // 1 right, 2 horizontal flip, 3 vertical flip. iconsTitle is parallel to it.
            var itemsTitle = new System.Collections.Generic.List<string>()
            {
                Strings.GetString("Left"),
                Strings.GetString("Right"),
                Strings.GetString("Horizontal"),
                Strings.GetString("Vertical")
            };


            var iconsTitle = new System.Collections.Generic.List<string>()
            {
                "Content/ComponentIcons/Left.png",
                "Content/ComponentIcons/Right.png",
                "Content/ComponentIcons/FlipH.png",
                "Content/ComponentIcons/FlipV.png"
            };

            // One button width per item, centred horizontally in the items area.
            var SliderWidth = itemsTitle.Count * ButtonSize;

            var SwitchModeButtonsRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderWidth / 2, ComponentsStartY, SliderWidth, ButtonSize);
            SwitchModeButtons = new UISwitchButtonView(Game, SwitchModeButtonsRectf, itemsTitle, iconsTitle)
            {
                BorderThickness = 1 * PlatformSpec.Scale,
                CornerRadius = 0.7f,
                ThumbScale = 1f,
              
                TextScaleHeightRatio = 0.18f,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.TextAndIcon,
                BorderMode = BorderModes.All,
              
                UnselectItemAfterMouseCaptureFinished = true,

                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                TextColor = PlatformSpec.UITextColor
            };

            SwitchModeButtons.Initialize();
            SwitchModeButtons.DrawOrder = 103;
            Game.Components.Add(SwitchModeButtons);

            // Placed in the top-right corner of the still-unscaled Rectf, inset by the item
            // margin.
            var BtnBeforeAfterRectf = new Rectanglef(Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin), Rectf.Y + PlatformSpec.ItemsMargin, PlatformSpec.BeforeAfterButtonSize, PlatformSpec.BeforeAfterButtonSize);
            BtnBeforeAfter = new UIButtonView(Game, BtnBeforeAfterRectf, SwitchModes.Icon, "Content/ComponentIcons/BeforeAfter.png")
            {

                CornerRadius = 1,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,


                IconCenterIsCornerRadius = false,

                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };

            BtnBeforeAfter.Initialize();

            Game.Components.Add(BtnBeforeAfter);

            // Both the start and the end of a capture only request a redraw; while the button is
            // held, UpdateLayout draws the untransformed original.
            BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCaptureStarted;
            BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCaptureFinished;

            BtnBeforeAfter.DrawOrder = 300;
            BtnBeforeAfter.Visible = false;
            BtnBeforeAfter.Enabled = false;

            // From here on Rectf and ItemsRectf are in pixels, as LoadContent expects.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            ComponentOpenAnimation();
        }

        /// <summary>
        /// Each button starts at scale 0, moved down by the screen height minus its own Y, and
        /// grows into place with an elastic ease; Ok is skipped in demo mode.
        /// </summary>
        void ComponentOpenAnimation()
        {
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SwitchModeButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchModeButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        /// Reverses the opening animation with the hide and dispose flags set, so the buttons
        /// remove themselves. In demo mode Ok is unloaded at once. It also unloads the before/after
        /// button and starts the closing fade of this component.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            var duralation = 0.4f;

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), duralation, Delay, true, true);
            }
            else
            {
                OkButton.Unload();
            }
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), duralation, Delay, true, true);
            SwitchModeButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchModeButtons.Rectf.Y), duralation, Delay, true, true);

            BtnBeforeAfter.Unload();

            FadeCloseAnimation();
        }

        void SwitchModeButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            var NewValue = Vector2.Zero;

            switch (e.Index)
            {
                case 0://Rotate Left
                    // The target comes from To, not Rotation, so quick taps add up. After one
                    // Right tap To is 90; a second Right tap during the animation runs from the
                    // current angle to 180.
                    FAnimationRotate.Init(Rotation, FAnimationRotate.To - 90f, Linear.EaseNone, AnimationDuralation);
                    break;
                case 1://Rotate Right
                    FAnimationRotate.Init(Rotation, FAnimationRotate.To + 90f, Linear.EaseNone, AnimationDuralation);
                    break;
                case 2://Flip Horizontal
                    // Toggles only the horizontal bit of SpriteEffect and keeps the vertical bit;
                    // NewValue mirrors the result, with x for horizontal and y for vertical.
                    if (SpriteEffect == SpriteEffects.None)
                    {
                        SpriteEffect = SpriteEffects.FlipHorizontally;
                        NewValue = new Vector2(1, 0);
                    }
                    else if (SpriteEffect == SpriteEffects.FlipHorizontally)
                    {
                        SpriteEffect = SpriteEffects.None;
                        NewValue = new Vector2(0, 0);
                    }
                    else if (SpriteEffect == SpriteEffects.FlipVertically)
                    {
                        SpriteEffect = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
                        NewValue = new Vector2(1, 1);
                    }
                    else if (SpriteEffect == (SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically))
                    {
                        SpriteEffect = SpriteEffects.FlipVertically;
                        NewValue = new Vector2(0, 1);
                    }
                    // Starts from the current Flip, so a tap during a flip continues from the
                    // value reached so far.
                    V2AnimationFlip.Init(Flip, NewValue, Linear.EaseNone, AnimationDuralation);
                    break;
                case 3://Flip Vertical
                    if (SpriteEffect == SpriteEffects.None)
                    {
                        SpriteEffect = SpriteEffects.FlipVertically;
                        NewValue = new Vector2(0, 1);
                    }
                    else if (SpriteEffect == SpriteEffects.FlipVertically)
                    {
                        SpriteEffect = SpriteEffects.None;
                        NewValue = new Vector2(0, 0);
                    }
                    else if (SpriteEffect == SpriteEffects.FlipHorizontally)
                    {
                        SpriteEffect = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
                        NewValue = new Vector2(1, 1);
                    }
                    else if (SpriteEffect == (SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically))
                    {
                        SpriteEffect = SpriteEffects.FlipHorizontally;
                        NewValue = new Vector2(1, 0);
                    }
                    V2AnimationFlip.Init(Flip, NewValue, Linear.EaseNone, AnimationDuralation);
                    break;
            }

            // Size of the bounding box of the image rotated to the target angle. For a 400x300
            // image at 90° it is 300x400; at 45° it is about 494x494.
            var radians = MathHelper.ToRadians(FAnimationRotate.To);
            var width = (int)(Math.Abs(Math.Sin(radians) * SourceSize.Height) + Math.Abs(Math.Cos(radians) * SourceSize.Width));
            var height = (int)(Math.Abs(Math.Sin(radians) * SourceSize.Width) + Math.Abs(Math.Cos(radians) * SourceSize.Height));

            var size = new Sizef(width, height);

            UpdateAddScale(size, ImageBgRectf);

            // Hides before/after when the result equals the original: no flip at a multiple of
            // 360°, or both flips at an odd multiple of 180°, since flipping on both axes equals a
            // half turn. SaveResult uses the same test.
            if ((Math.Abs(FAnimationRotate.To) % 360 != 0 && Math.Abs(FAnimationRotate.To) % 180 == 0 && SpriteEffect == (SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically)) || (SpriteEffect == SpriteEffects.None && Math.Abs(FAnimationRotate.To) % 360 == 0))
            {
                BtnBeforeAfter.Visible = false;
                BtnBeforeAfter.Enabled = false;
            }
            else
            {
                BtnBeforeAfter.Visible = true;
                BtnBeforeAfter.Enabled = true;
            }
        }

        void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Animates back to no rotation and no flip, and resets the scale compensation; in demo
        /// mode it also marks the demo as finished.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;
            }

            FAnimationRotate.Init(Rotation, 0, Linear.EaseNone, AnimationDuralation);
            V2AnimationFlip.Init(Flip, Vector2.Zero, Linear.EaseNone, AnimationDuralation);

            var size = new Sizef(SourceSize.Width, SourceSize.Height);
            UpdateAddScale(size, ImageBgRectf);
            // SpriteEffect is reset right away, while the flip shader shows the animation back to
            // zero.
            SpriteEffect = SpriteEffects.None;

            BtnBeforeAfter.Visible = false;
            BtnBeforeAfter.Enabled = false;
        }

        void CancelButton_Clicked(object sender, EventArgs e)
        {

            // Both handlers are detached, so once closing has started no second tap on Ok or
            // Cancel acts.
            OkButton.Clicked -= OkButton_Clicked;
            CancelButton.Clicked -= CancelButton_Clicked;

            ComponentCloseAnimation();
        }

        void OkButton_Clicked(object sender, EventArgs e)
        {
            // The texture is baked before the close animation begins.
            SaveResult();

            OkButton.Clicked -= OkButton_Clicked;
            CancelButton.Clicked -= CancelButton_Clicked;


            ComponentCloseAnimation();
        }

        /// <summary>
        /// Without animation, it rebuilds the rectangles from the unscaled input, recreates the
        /// render target and refits the image, so any pinch zoom is lost. With animation, it
        /// interpolates between unscaled rectangles, and Update calls the non-animated path every
        /// frame.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
        {
            if (!animated)
            {
                Rectf = rectf.Scale(PlatformSpec.Scale);
                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
                RT2dControl.Dispose();
                RT2dControl = null;
                ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, ((ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale) - Rectf.Y);
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);

                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;

                UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);
                IsUpdateLayoutInDraw = true;
            }
            else
            {
                // GetRectf gives the current rectangle unscaled, so both ends of the animation use
                // the same units.
                var cRectf = GetRectf();

                V4AnimationForResize.Init(new Vector4(cRectf.X, cRectf.Y, cRectf.Width, cRectf.Height), new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height), Linear.EaseNone, 0.5f);
            }
        }

        public void FadeOpenAnimation()
        {
            Visible = true;
            Enabled = true;

            // Fade runs from 1 to 0 as the component appears.
            FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation);
        }

        public void FadeCloseAnimation()
        {
            this.Enabled = true;
            // IsDisposing makes Update stop right after advancing the fade, so touch and edits are
            // ignored while closing.
            IsDisposing = true;
            FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation);
        }

        void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            // A close fade ends at 1 and an open fade ends at 0, so only a finished close unloads.
            if (Fade > 0.5f)
            {
                Unload();
            }
        }

        public Rectanglef GetRectf()
        {
            return new Rectanglef(this.Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Ignored once the component is disposing. Each call creates new animation objects, and
        /// isDispose marks the component as disposing at once.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing)
            {
                return;
            }

            if (isDispose)
                IsDisposing = true;

            base.Enabled = true;
            base.Visible = true;

            TransformAnimation = new Vector2Animation();
            ScaleAnimation = new FloatAnimation();

            IsHide = isHide;
            IsDispose = isDispose;

            IsComponentAnimation = true;

            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, delay: delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, delay: delay);
        }

        /// <summary>
        /// While the transform runs, it builds a matrix that scales about the top centre of Rectf
        /// and then translates. For Rectf at X 0, width 200 and Y 100, the pivot is (100, 100).
        /// When the scale animation is no longer running, scale stays 0 and only the translation is
        /// used. When the transform ends, it applies the hide and dispose flags.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float scale = 0;
                if (ScaleAnimation.IsAnimation)
                {
                    scale = ScaleAnimation.Update(gameTime);
                }

                if (scale != 0)
                {
                    var pos = TransformAnimation.Update(gameTime);

                    var matA = Matrix.CreateTranslation(new Vector3(-(this.Rectf.X + this.Rectf.Width / 2), -this.Rectf.Y, 0));
                    var matB = Matrix.CreateScale(new Vector3(scale, scale, 1));
                    var matC = Matrix.CreateTranslation(new Vector3((this.Rectf.X + this.Rectf.Width / 2), this.Rectf.Y, 0));
                    var matD = Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, 0));

                    MatrixComponentAnimation = matA * matB * matC * matD;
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
                    this.Enabled = false;
                    this.Visible = false;
                }

                if (IsDispose)
                {
                    Unload();
                }
            }
        }

        /// <summary>
        /// Order of work: component matrix and fade first, then an early return while disposing,
        /// then the resize, scale, offset, rotation and flip animations, and finally touch, but
        /// only for a new shared touch snapshot.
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
                var animValue = V4AnimationForResize.Update(gameTime);

                ReSize(new Rectanglef(animValue.X, animValue.Y, animValue.Z, animValue.W));
            }

            if (FAnimationScale.IsAnimation)
            {
                AddScale = FAnimationScale.Update(gameTime);
            }

            if (V2AnimationAddPos.IsAnimation)
            {
                AddPos = V2AnimationAddPos.Update(gameTime);
            }

            if (FAnimationRotate.IsAnimation)
            {
                Rotation = FAnimationRotate.Update(gameTime);
                IsUpdateLayoutInDraw = true;
            }
            if (V2AnimationFlip.IsAnimation)
            {
                Flip = V2AnimationFlip.Update(gameTime);
                IsUpdateLayoutInDraw = true;
            }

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
            else
            {
                if (TCollection.Count > 1)
                    IsMultiTouchStarted = true;
            }

            // Ignored when there is no touch, touch is blocked, the before/after button is held,
            // or an uncaptured first touch starts outside the image area.
            if (TCollection.Count == 0 || IsDontTouch || BtnBeforeAfter.IsTouchCaptured || (!IsTouchCaptured && !ImageBgRectf.Contains(TCollection[0].Position)))
            {
                return;
            }

            TouchLoc = TCollection[0];

            PrevLoc = default(TouchLocation);
            // PrevLocBool is true when the touch has no previous location, that is, on a fresh
            // press, which captures the touch below. IsMouseDown is true when a captured touch is
            // released, which ends the capture.
            var PrevLocBool = !TouchLoc.TryGetPreviousLocation(out PrevLoc);

            var IsMouseDown = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;
            var IsMouseUp = !PrevLocBool && !IsMouseDown && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == TouchLocationState.Moved);

            if (PrevLocBool)
            {
                IsTouchCaptured = true;
            }

            if (IsMouseDown)
            {
                IsTouchCaptured = false;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Reads the shared touches directly. Two moving touches that both have previous positions
        /// make a pinch, and one makes a drag; a touch counts only if it is in the Moved state.
        /// </summary>
        void HandleInput()
        {
            var TCollectionTemp = LoaddedEffects.TCollection;

            TouchLocation drag, drag2;

            var pos = Vector2.Zero;
            var pos2 = Vector2.Zero;

            var delta = Vector2.Zero;
            var delta2 = Vector2.Zero;

            var status = false;
            GestureType gestureType = GestureType.None;

            var touchCount = 0;

            for (var i = 0; i < TCollectionTemp.Count; i++)
            {
                if (TCollectionTemp[i].State == TouchLocationState.Moved)
                {
                    touchCount += 1;
                }
            }

            if (touchCount == 2)
            {
                var dragStatus = TCollectionTemp[0].TryGetPreviousLocation(out drag);
                var drag2Status = TCollectionTemp[1].TryGetPreviousLocation(out drag2);

                if (dragStatus && drag2Status)
                {
                    pos = TCollectionTemp[0].Position;
                    pos2 = TCollectionTemp[1].Position;
                    delta = pos - drag.Position;
                    delta2 = pos2 - drag2.Position;

                    status = true;
                    gestureType = GestureType.Pinch;
                }
            }
            else
            {
                if (touchCount == 1)
                {
                    var dragStatus = TCollectionTemp[0].TryGetPreviousLocation(out drag);
                    if (dragStatus)
                    {
                        pos = TCollectionTemp[0].Position;
                        delta = pos - drag.Position;
                        status = true;
                        gestureType = GestureType.FreeDrag;
                    }
                }
            }

            if (status)
            {
                // Clamps before applying. With MinScale 0.5 and MaxScale 4 the upper limit is 2: a
                // SpriteScale of 1.9 with a factor of 1.1 gives 2.09, so the scale is set to 2 and
                // the factor to 1, and the translation is then computed for no further zoom.
                if (IsMultiTouchStarted && gestureType == GestureType.Pinch)
                {
                    var obj = new Vector2(-Rectf.X, -Rectf.Y);
                    ScaleFactor = PinchZoom.GetScaleFactor(pos + obj, pos2 + obj, delta, delta2);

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

                    var translationDelta = PinchZoom.GetTranslationDelta(pos + obj, pos2 + obj, delta, delta2, SpritePos, ScaleFactor);
                    SpriteScale *= ScaleFactor;
                    SpritePos += translationDelta;
                }
                else if (gestureType == GestureType.FreeDrag)
                {
                    // After a multi-touch, a single-finger drag is ignored until all fingers lift,
                    // so lifting one finger of a pinch does not make the image jump.
                    if (!IsMultiTouchStarted)
                        SpritePos += delta;
                }

                CheckDrawableArea();
            }
        }

        /// <summary>
        /// Per axis, only the first matching rule applies. If the image is no larger than the area,
        /// it is kept inside; if it is larger, gaps at the edges are closed. For example, with an
        /// area 800 wide, an image 1000 wide at scale 1 and X -300, the right edge is at 700, so X
        /// moves to -200.
        /// </summary>
        void CheckDrawableArea()
        {
            var SpriteToX = SpritePos.X + Text2DSource.Width * SpriteScale;

            if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos = new Vector2(0, SpritePos.Y);
            }
            else if (SpriteToX > ImageBgRectf.Width && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos += new Vector2(ImageBgRectf.Width - SpriteToX, 0);
            }
            else if (SpritePos.X > 0f && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos = new Vector2(0, SpritePos.Y);
            }
            else if (SpriteToX < ImageBgRectf.Width && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos += new Vector2(ImageBgRectf.Width - SpriteToX, 0);
            }


            var SpriteToY = SpritePos.Y + Text2DSource.Height * SpriteScale;

            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos = new Vector2(SpritePos.X, 0);
            }
            else if (SpriteToY > ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos += new Vector2(0, ImageBgRectf.Height - SpriteToY);
            }
            else if (SpritePos.Y > 0f && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos = new Vector2(SpritePos.X, 0);
            }
            else if (SpriteToY < ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos += new Vector2(0, ImageBgRectf.Height - SpriteToY);
            }

            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Maps the current touch to image pixel coordinates by removing the area and sprite
        /// offsets and dividing by SpriteScale. With Rectf.X 0, SpritePos.X 100, a touch at 300 and
        /// scale 2, the result is 100.
        /// </summary>
        Vector2 GetSpriteTouchPos()
        {
            var ScaleX = this.SpriteScale;
            var ScaleY = 1f;

            var scale = new Vector2(1, 1) / ScaleX * ScaleY;
            return new Vector2((this.TouchLoc.Position.X - this.Rectf.X - this.SpritePos.X) * scale.X, (this.TouchLoc.Position.Y - this.Rectf.Y - this.SpritePos.Y) * scale.Y);
        }


        /// <summary>
        /// Fits the image inside the area and centres it. A 1000x500 image in an 800x600 area gives
        /// MinScale min(0.8, 1.2) = 0.8, a scaled size of 800x400 and a position of (0, 100). With
        /// update false the scale is kept, but the position still centres the fitted size.
        /// </summary>
        void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
        {
            var width = imageSize.Width;
            var height = imageSize.Height;
            var rectfWidth = rectf.Width;
            var rectfHeight = rectf.Height;

            this.MinScale = 0;
            this.MinScale = Math.Min((float)rectfWidth / width, (float)rectfHeight / height);
            this.FullScreenScaleWidth = (float)rectfWidth / width;
            this.FullScreenScaleHeight = (float)rectfHeight / height;
            this.FullScreenScaledWidth = MinScale * width;
            this.FullScreenScaledHeight = MinScale * height;

            if (update)
            {
                SpriteScale = MinScale;
            }

            SpritePos = new Vector2((rectfWidth - FullScreenScaledWidth) / 2, (rectfHeight - FullScreenScaledHeight) / 2);
        }

        /// <summary>
        /// ModValue is the fit scale of the given size divided by the fit scale of the original,
        /// and the offset keeps the centre in place. Example: a 400x300 source in an 800x600 area
        /// has MinScale 2; at 90° the box is 300x400, so min(2.67, 1.5) / 2 = 0.75, and with
        /// SpriteScale 2 the offset is (50, 37.5) * 2 = (100, 75).
        /// </summary>
        void UpdateAddScale(Sizef imageSize, Rectanglef rectf)
        {
            var width = imageSize.Width;
            var height = imageSize.Height;
            var rectfWidth = rectf.Width;
            var rectfHeight = rectf.Height;

            var ModValue = Math.Min(rectfWidth / width, rectfHeight / height);
            ModValue /= MinScale;
            var xyOffset = new Vector2((SourceSize.Width - (SourceSize.Width * ModValue)) / 2, (SourceSize.Height - (SourceSize.Height * ModValue)) / 2);

            // Both animations start from the current values, so a tap during an animation
            // continues smoothly.
            V2AnimationAddPos.Init(AddPos, xyOffset * SpriteScale, Linear.EaseNone, AnimationDuralation);
            FAnimationScale.Init(AddScale, ModValue, Linear.EaseNone, AnimationDuralation);
        }

        public override void Draw(GameTime gameTime)
        {
            // A component that is visible but disabled draws nothing.
            if (!this.Enabled)
            {
                return;
            }

            if (IsUpdateLayoutInDraw)
            {
                IsRenderRequired = true;
                IsDrawLayout = true;
                IsUpdateLayoutInDraw = false;
            }
            else if (IsRenderRequired)
            {
                IsDrawLayout = false;
                IsRenderRequired = false;

                UpdateLayout(true);
            }

            if (IsDrawLayout)
            {
                UpdateLayout();
            }

            if (IsComponentAnimation == true)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, transformMatrix: MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            }


            // Immediate sort mode lets this applied pass affect the draw that follows; the fade
            // shader is used only while a fade runs.
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
            }

            // On a direct-draw frame, UpdateLayout has already drawn to the screen, so the cache
            // is skipped.
            if (!IsDrawLayout)
                SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);

            SBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws either into RT2dControl at the origin over ControlBgColor, or straight to the
        /// screen shifted by Rectf_Location; on the screen path the background strip is drawn
        /// afterwards to cover any overflow below the area.
        /// </summary>
        void UpdateLayout(bool inRenderTarget = false)
        {
            var drawSpritePos = SpritePos;

            if (inRenderTarget)
            {
                GraphicsDevice.SetRenderTarget(RT2dControl);
                GraphicsDevice.Clear(ControlBgColor);
            }
            else
            {
                drawSpritePos += Rectf_Location;
            }

            var TotalScale = SpriteScale * AddScale;

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            // While before/after is held, it draws the original unrotated and unflipped at
            // SpriteScale, without AddPos or AddScale.
            if (!BtnBeforeAfter.IsTouchCaptured)
            {
                if (V2AnimationFlip.IsAnimation)
                {
                    // During a flip animation the shader mirrors by the interpolated Flip, and
                    // SpriteEffects stays None. Adding OriginSource * TotalScale to the position
                    // makes rotation turn about the image centre, with the top-left corner at
                    // drawSpritePos + AddPos when there is no rotation.
                    EffFlip.Parameters["FlipVH"].SetValue(Flip);
                    EffFlip.CurrentTechnique.Passes[0].Apply();
                    SBatch.Draw(Text2DSource, (drawSpritePos + AddPos) + OriginSource * TotalScale, null, Color.White, MathHelper.ToRadians(Rotation), OriginSource, TotalScale, SpriteEffects.None, 0);
                }
                else
                {
                    SBatch.Draw(Text2DSource, (drawSpritePos + AddPos) + OriginSource * TotalScale, null, Color.White, MathHelper.ToRadians(Rotation), OriginSource, TotalScale, SpriteEffect, 0);
                }
            }
            else
            {
                SBatch.Draw(Text2DSource, drawSpritePos + OriginSource * SpriteScale, null, Color.White, 0f, OriginSource, SpriteScale, SpriteEffects.None, 0);
            }

            SBatch.End();

            if (inRenderTarget)
            {
                GraphicsDevice.SetRenderTarget(null);
            }
            else
            {

                SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);
                SBatch.Draw(Rt2dBgClip, BgPos, null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                SBatch.End();
            }
        }

        /// <summary>
        /// Returns without change when the result equals the original. For 0° or 180° it renders
        /// into a same-size temporary target and copies that back, which requires Text2DSource to
        /// be a RenderTarget2D or the cast throws. For 90° or 270° it replaces the texture with a
        /// target of swapped size.
        /// </summary>
        public void SaveResult()
        {
            if ((Math.Abs(FAnimationRotate.To) % 360 != 0 && Math.Abs(FAnimationRotate.To) % 180 == 0 && SpriteEffect == (SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically)) || (SpriteEffect == SpriteEffects.None && Math.Abs(FAnimationRotate.To) % 360 == 0))
            {
                return;
            }

            var size = SourceSize;

            // To only ever changes in ±90 steps, so this quotient is a whole number; for example
            // To -270 gives 3, which is odd, so the size is swapped.
            if ((Math.Abs(FAnimationRotate.To) / 90) % 2 == 0)
            {
                var RT2dTemp = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)size.Width, (int)size.Height, RenderTargetUsage.DiscardContents);
                GraphicsDevice.SetRenderTarget(RT2dTemp);
                GraphicsDevice.Clear(Color.Transparent);

                SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);
                SBatch.Draw(Text2DSource, OriginSource, null, Color.White, MathHelper.ToRadians(FAnimationRotate.To), OriginSource, 1, SpriteEffect, 0);
                SBatch.End();
                GraphicsDevice.SetRenderTarget(null);

                // The temporary target is needed because a texture cannot be drawn into itself.
                GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
                GraphicsDevice.Clear(Color.Transparent);

                SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);
                SBatch.Draw(RT2dTemp, Vector2.Zero, Color.White);
                SBatch.End();
                GraphicsDevice.SetRenderTarget(null);

                RT2dTemp.Dispose();
                RT2dTemp = null;
            }
            else
            {
                // Example: a 400x300 source gives a 300x400 target, drawn at (150, 200) with
                // origin (200, 150), so the rotated image fills it exactly.
                size = new Sizef(SourceSize.Height, SourceSize.Width);

                var RT2dResult = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)size.Width, (int)size.Height, RenderTargetUsage.DiscardContents);
                GraphicsDevice.SetRenderTarget(RT2dResult);
                GraphicsDevice.Clear(Color.Transparent);

                SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);
                SBatch.Draw(Text2DSource, new Vector2(size.Width / 2, size.Height / 2), null, Color.White, MathHelper.ToRadians(FAnimationRotate.To), OriginSource, 1, SpriteEffect, 0);
                SBatch.End();
                GraphicsDevice.SetRenderTarget(null);

                Text2DSource.Dispose();
                Text2DSource = null;
                Text2DSource = RT2dResult;
                // The new texture goes to the caller through ImageSizeChanged, so Unload must not
                // dispose it.
                IsDisposeSourceAfterUnload = false;


                if (ImageSizeChanged != null)
                    ImageSizeChanged(this, new ImageSizeChangedEventArgs() { Text2dResult = Text2DSource });
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void UnloadContent()
        {

            base.UnloadContent();
        }

        void ClearAllDelegatesOfTheEventHandler()
        {
        }

        /// <summary>
        /// Disables the component, removes it from the game, unloads every animation and disposes
        /// the textures this class created; the source texture is disposed only when
        /// IsDisposeSourceAfterUnload is set. Dispose comes last.
        /// </summary>
        public void Unload()
        {
            base.Enabled = false;
            base.Visible = false;

            Game.Components.Remove(this);

            ClearAllDelegatesOfTheEventHandler();

            FAnimationForFade.Unload();

            V4AnimationForResize.Unload();
            FAnimationRotate.Unload();
            FAnimationScale.Unload();
            V2AnimationFlip.Unload();
            V2AnimationAddPos.Unload();

            // TransformAnimation and ScaleAnimation exist only after SetMatrixAnimation, hence the
            // null checks.
            if (TransformAnimation != null) TransformAnimation.Unload();


            if (ScaleAnimation != null) ScaleAnimation.Unload();

            if (IsDisposeSourceAfterUnload)
            {
                Text2DSource.Dispose();
                Text2DSource = null;
            }

            RT2dControl.Dispose();
            RT2dControl = null;

            Text2DPoint.Dispose();
            Text2DPoint = null;

            Text2DFade.Dispose();
            Text2DFade = null;

            if (Rt2dBgClip != null)
            {
                Rt2dBgClip.Dispose();
                Rt2dBgClip = null;
            }

            this.Dispose();
        }

        protected override void OnVisibleChanged(object sender, System.EventArgs args)
        {
            base.OnVisibleChanged(sender, args);
        }

        protected override void OnEnabledChanged(object sender, System.EventArgs args)
        {
            base.OnEnabledChanged(sender, args);
        }
    }
}
