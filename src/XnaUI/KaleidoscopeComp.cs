/*
 * Runs a kaleidoscope edit on a photo texture. Six sliders feed LoaddedEffects.KaleidoscopeEffect,
 * and the result shows in a preview area above the controls, panned with one finger and
 * pinch-zoomed with two; holding the before/after button shows the untouched photo, and OK writes
 * the effect back into the source. LoadContent builds buttons, sliders, render targets and the
 * panel background; Update copies slider values into Values and sets dirty flags; Draw re-renders
 * into render targets only while no slider moves and draws the shader live otherwise. Closing
 * slides the controls away and fades out, and the fade's Finished handler calls Unload.
 */
namespace XnaUI
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input.Touch;
    using SharedClasses;
    using XNAAnimation;

    /// <summary>
    /// Kaleidoscope tool: the photo folded into mirrored wedges through LoaddedEffects.KaleidoscopeEffect.
    /// </summary>
    public class KaleidoscopeComp : DrawableGameComponent
    {
        SpriteBatch SBatch;

        UIButtonView BtnBeforeAfter, BtnReset;

        /// <summary>
        /// Segments, Rotate, Zoom (left column), Latitude, Longitude, Bulge (right column)
        /// </summary>
        UISliderView[] Sliders;

        /// <summary>
        /// Parallel tables indexed like Sliders giving each control's name, range and default:
        /// index 0 is Segments, 2 to 16, default 6.
        /// </summary>
        static readonly string[] SliderNames = { "Segments", "Rotate", "Zoom", "Latitude", "Longitude", "Bulge" };
        static readonly float[] SliderMins = { 2, 0, 0.1f, -90, 0, 0 };
        static readonly float[] SliderMaxs = { 16, 360, 1, 90, 360, 1 };
        static readonly float[] DefaultValues = { 6, 0, 1, 0, 180, 0 };
        /// <summary>
        /// A copy, so Values can change while DefaultValues keeps the reset values Clean uses.
        /// </summary>
        float[] Values = (float[])DefaultValues.Clone();

        /// <summary>
        /// RT2dControl has the preview area's size and holds the framed preview; RT2dEff has the
        /// source's size and holds the full-resolution effect; Rt2dBgClip holds the panel
        /// background below the preview.
        /// </summary>
        RenderTarget2D RT2dControl, RT2dEff, Rt2dBgClip;

        /// <summary>
        /// Text2DFade is a single pixel set to 0, passed to the fade shader as TextureTransform.
        /// </summary>
        Texture2D Text2DSource, Text2DFade;

        Effect EffKaleidoscope, EffFade;

        /// <summary>
        /// Rectf_Location is the scaled top-left of the component; BgPos is where the background
        /// clip is drawn, at the preview area's bottom.
        /// </summary>
        Vector2 Rectf_Location, BgPos;

        TouchCollection TCollection;
        /// <summary>
        /// Touch input is read only on frames where LoaddedEffects.TCollectionIndex differs from
        /// this stored value.
        /// </summary>
        int TCollectionIndex = -1;
        float Delay = 0;
        float Duralation = 1.0f;
        /// <summary>
        /// Fade progress for the fade shader: the open animation runs it 1 to 0 and the close
        /// animation 0 to 1.
        /// </summary>
        float Fade = 1.0f;
        /// <summary>
        /// Top-left of the scaled photo inside the preview area, in pixels.
        /// </summary>
        Vector2 SpritePos;
        /// <summary>
        /// Preview area in scaled pixels: full component width, down to one margin above the
        /// controls.
        /// </summary>
        Rectanglef ImageBgRectf;
        /// <summary>
        /// Top of the control block, in unscaled units.
        /// </summary>
        float ComponentsStartY;
        bool IsMultiTouchStarted;
        bool IsTouchCaptured;
        bool SliderMoving;
        /// <summary>
        /// Dirty flags acted on in Draw: effect means RT2dEff must be re-rendered, layout means
        /// RT2dControl must be redrawn.
        /// </summary>
        bool IsUpdateEffectInDraw, IsUpdateLayoutInDraw;

        /// <summary>
        /// Scales at which the photo exactly fills the preview's width or height; SpriteScale is
        /// the current zoom.
        /// </summary>
        float FullScreenScaleWidth, FullScreenScaleHeight, SpriteScale;

        FloatAnimation FAnimationForFade;

        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }
        public bool IsDisposing { get; private set; }
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }

        /// <summary>
        /// In a demo the OK button is neither animated in nor kept on close, and Clean sets
        /// IsDemoFinished.
        /// </summary>
        public bool IsDemoFinished, IsDemo;
        /// <summary>
        /// Must be set before LoadContent runs, which DrawableGameComponent.Initialize triggers.
        /// </summary>
        public bool IsInitWithFadeAnimation;
        public bool IsDisposeSourceAfterUnload;
        public Color ControlBgColor;
        public Color BgColor;
        /// <summary>
        /// MinScale is overwritten in LoadContent by the fit-inside scale; zoom stays within
        /// MinScale .. MinScale * MaxScale, so 0.5 and 4 allow 0.5 to 2.
        /// </summary>
        public float MinScale;
        public float MaxScale;
        /// <summary>
        /// Seconds for both the open and close fade; needed before LoadContent when
        /// IsInitWithFadeAnimation is set.
        /// </summary>
        public float FadeAnimDuralation;

        /// <summary>
        /// Keeps the passed texture reference; SaveResult later draws into it as a RenderTarget2D
        /// and Unload may dispose it.
        /// </summary>
        public KaleidoscopeComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadComponents must run before ImageBgRectf is computed, because it sets
        /// ComponentsStartY and scales Rectf and ItemsRectf.
        /// </summary>
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DFade.SetData(new int[] {0});
            EffKaleidoscope = LoaddedEffects.KaleidoscopeEffect;
            LoadComponents();
            // The height mixes the unscaled ComponentsStartY, times Scale, with the already scaled
            // Rectf.Y: ComponentsStartY 500, margin 10, Scale 2 and Rectf.Y 0 give 980.
            ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, ((ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale) - Rectf.Y);
            // The preview target matches the preview area, while RT2dEff keeps the source's own
            // resolution so the saved result keeps every pixel.
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height);
            RT2dEff = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height);
            LoadBgClip();
            EffFade = LoaddedEffects.TransitionFadeCircle;
            // Set once here; only Progress and TextureTransform change per frame.
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);
            Rectf_Location = Rectf.Location;
            // UpdateImageScale needs ImageBgRectf, so it comes after that is set.
            UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);
            FAnimationForFade = new FloatAnimation();
            FAnimationForFade.Finished += FAnimationForFade_Finished;
            IsUpdateEffectInDraw = true;
            IsUpdateLayoutInDraw = true;

            if (IsInitWithFadeAnimation)
                FadeOpenAnimation();

            base.LoadContent();
        }

        /// <summary>
        /// Child rectangles are laid out in unscaled units; Rectf and ItemsRectf are multiplied by
        /// PlatformSpec.Scale only at the end, so the rest of the class works in pixels. The
        /// control block sits four margins and three slider rows above the bottom: Y 0, height 600,
        /// margin 10 and row 40 give 600 - (40 + 120) = 440.
        /// </summary>
        void LoadComponents()
        {
            float btnSize = PlatformSpec.PanelHeight;
            float itemHeight = PlatformSpec.SliderHeight;
            float itemMargin = PlatformSpec.ItemsMargin;
            float itemsCorner = PlatformSpec.ItemsCornerRadius;
            ItemsRectf = Rectf;
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - ((itemMargin * 4) + (itemHeight * 3));
            Rectanglef cr = new Rectanglef(ItemsRectf.X + (-(btnSize / 2f) * itemsCorner), ComponentsStartY, btnSize, btnSize);
            CancelButton = new UIButtonView(Game, cr, SwitchModes.Active, @"Content/ComponentIcons/Cancel.png")
            {
                IsBackButton = true,
                CornerRadius = itemsCorner,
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
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            CancelButton.DrawOrder = 101;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;
            Rectanglef ok = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - btnSize, ComponentsStartY, btnSize, btnSize);
            OkButton = new UIButtonView(Game, ok, SwitchModes.Active, @"Content/ComponentIcons/Ok.png")
            {
                CornerRadius = itemsCorner,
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

            // two columns of three sliders between the cancel and ok buttons
            float itemWidth = (ok.X - (cr.X + cr.Width + itemMargin * 3)) / 2f;
            // Centres the two slider columns plus four margins; each column is half of what
            // remains between Cancel's right edge and OK's left edge after three margins.
            float itemX = ItemsRectf.X + (ItemsRectf.Width / 2f) - (((itemWidth * 2) + (itemMargin * 4)) / 2f);
            Sliders = new UISliderView[SliderNames.Length];
            for (int i = 0; i < Sliders.Length; i++)
            {
                // i / 3 picks the column and i % 3 the row, so 0-2 fill the left column and 3-5
                // the right: i = 4 (Longitude) is the right column's middle row.
                Rectanglef rct = new Rectanglef(itemX + (i / 3) * (itemMargin + itemWidth), ComponentsStartY + (i % 3) * (itemMargin + itemHeight), itemWidth, itemHeight);
                // Only Segments (index 0) shows whole numbers; SetEffectParameters also rounds it.
                Sliders[i] = new UISliderView(Game, rct, SliderMins[i], SliderMaxs[i], Values[i])
                {
                    FloatingPoint = i != 0,
                    IsCalcValueInAnimation = true,
                    CenterText = Strings.GetString(SliderNames[i]),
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
                Sliders[i].Initialize();
                Sliders[i].DrawOrder = 104 + i;
                Game.Components.Add(Sliders[i]);
                // Releasing any slider reveals the reset button.
                Sliders[i].TouchCaptureFinished += Slider_TouchCaptureFinished;
            }
            float btnSize1 = btnSize * 0.8f;
            // Placed right of the second column, its bottom on the third row's bottom edge:
            // ComponentsStartY + 3 rows + 2 margins - its own size.
            Rectanglef btn = new Rectanglef(itemX + 2 * (itemWidth + itemMargin), ComponentsStartY + 3 * itemHeight + 2 * itemMargin - btnSize1, btnSize1, btnSize1);
            BtnReset = new UIButtonView(Game, btn, SwitchModes.Active, @"Content/ComponentIcons/Reset.png")
            {
                BlockMultiTouchDuralation = 0.4f,
                CornerRadius = itemsCorner,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            BtnReset.Initialize();
            BtnReset.DrawOrder = 103;
            Game.Components.Add(BtnReset);
            BtnReset.Visible = false;
            BtnReset.Enabled = false;
            BtnReset.Clicked += BtnReset_Clicked;
            // Top-right corner of the still unscaled Rectf, one margin in from both edges.
            Rectanglef rctBA = new Rectanglef(Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin),
                                              Rectf.Y + PlatformSpec.ItemsMargin,
                                              PlatformSpec.BeforeAfterButtonSize,
                                              PlatformSpec.BeforeAfterButtonSize);
            BtnBeforeAfter = new UIButtonView(Game, rctBA, SwitchModes.Active, @"Content/ComponentIcons/BeforeAfter.png")
            {
                CornerRadius = 1,
                BorderThickness = 1 * PlatformSpec.Scale,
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
            // Pressing and releasing both request a preview redraw, and UpdateLayout shows the
            // original photo while the button is held.
            BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCapture;
            BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCapture;
            BtnBeforeAfter.DrawOrder = 300;

            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            ComponentOpenAnimation();
        }

        /// <summary>
        /// Copies the strip of BGComp.Text2dBlur below the preview area, stretched to screen
        /// resolution, into Rt2dBgClip so Draw can cover a live preview's overflow. A 1080x1920
        /// screen and a 540x960 blur give scale (2, 2); with the preview bottom at 980 the target
        /// is 1080x940 and the blur is drawn 980 pixels up.
        /// </summary>
        void LoadBgClip()
        {
            float height = (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale;
            Vector2 textureSize = new Vector2(PlatformSpec.RealResolution.Width / (BGComp.Text2dBlur.Width * 1.0f), PlatformSpec.RealResolution.Height / (BGComp.Text2dBlur.Height * 1.0f));
            BgPos = new Vector2(0, height);
            Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)PlatformSpec.RealResolution.Width, (int)(PlatformSpec.RealResolution.Height - height));
            GraphicsDevice.SetRenderTarget(Rt2dBgClip);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(BGComp.Text2dBlur, -BgPos, null, Color.White, 0, Vector2.Zero, textureSize, SpriteEffects.None, 0);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Each control slides up from the bottom edge of the screen to its place while scaling 0
        /// to 1 with elastic easing; in a demo the OK button is left out.
        /// </summary>
        void ComponentOpenAnimation()
        {
            if (!IsDemo)
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            foreach (UISliderView slider in Sliders)
                slider.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - slider.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        ///Component close animation
        /// </summary>
        public void ComponentCloseAnimation()
        {
            // Close duration in seconds for every sliding control.
            var d = 0.4f;
            if (!IsDemo)
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), d, Delay, true, true);
            else
                OkButton.Unload();
            // The reset button animates out only when it is showing; otherwise it is unloaded at
            // once, as are the before/after button and, in a demo, OK.
            if (BtnReset.Enabled)
                BtnReset.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnReset.Rectf.Y), d, Delay, true, true);
            else
                BtnReset.Unload();
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), d, Delay, true, true);
            foreach (UISliderView slider in Sliders)
                slider.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - slider.Rectf.Y), d, Delay, true, true);
            BtnBeforeAfter.Unload();

            // The fade's Finished handler unloads this component when it ends.
            FadeCloseAnimation();
        }

        void BtnBeforeAfter_TouchCapture(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        void Slider_TouchCaptureFinished(object sender, EventArgs e)
        {
            BtnReset.Visible = true;
            BtnReset.Enabled = true;
        }

        void BtnReset_Clicked(object sender, EventArgs e)
        {
            BtnReset.Visible = false;
            BtnReset.Enabled = false;
            Clean();
        }

        /// <summary>
        /// Resets each slider to its default; the new slider values reach Values in the next
        /// Update, and the flags force a redraw once sliders settle.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
                IsDemoFinished = true;
            for (int i = 0; i < Sliders.Length; i++)
                Sliders[i].SelectValue(DefaultValues[i], true);
            IsUpdateEffectInDraw = true;
            IsUpdateLayoutInDraw = true;
        }

        void CancelButton_Clicked(object sender, EventArgs e)
        {
            // Both click handlers are detached first, so a second tap on either button cannot
            // start another close.
            OkButton.Clicked -= OkButton_Clicked;
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }

        void OkButton_Clicked(object sender, EventArgs e)
        {
            // The result is written into the source before the controls close.
            SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }

        public void FadeOpenAnimation()
        {
            Visible = true;
            Enabled = true;
            FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation);
        }

        public void FadeCloseAnimation()
        {
            Enabled = true;
            // IsDisposing makes Update skip slider and touch handling while the fade runs.
            IsDisposing = true;
            FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation);
        }

        void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            // Fade is stored from Update's return only after that call, so here it still holds the
            // previous frame's value: near 1 at the end of a close, near 0 after an open, which
            // this threshold tells apart.
            if (Fade > 0.5f)
                Unload();
        }

        public override void Update(GameTime gameTime)
        {
            // The fade advances even while disposing, so the close fade can finish.
            if (FAnimationForFade.IsAnimation)
                Fade = FAnimationForFade.Update(gameTime);
            if (IsDisposing)
                return;
            SliderMoving = false;
            for (int i = 0; i < Sliders.Length; i++)
            {
                // SliderMoving stays true while any slider is held or still animating to a value,
                // which postpones render-target updates in Draw.
                SliderMoving |= Sliders[i].IsTouchCaptured || Sliders[i].TAnimation.IsAnimation;
                if (Values[i] != Sliders[i].Value)
                {
                    Values[i] = Sliders[i].Value;
                    IsUpdateEffectInDraw = true;
                    IsUpdateLayoutInDraw = true;
                }
            }
            // Touch input is handled once per new touch snapshot; other frames stop here.
            if (LoaddedEffects.TCollectionIndex != TCollectionIndex)
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            else
                return;
            TCollection = LoaddedEffects.TCollection;
            // Multi-touch mode lasts from the moment two fingers are down until every finger is
            // lifted.
            if (TCollection.Count == 0)
            {
                IsTouchCaptured = false;
                IsMultiTouchStarted = false;
            }
            else if (TCollection.Count > 1)
            {
                IsMultiTouchStarted = true;
            }
            // No touch, a held before/after button, or a new touch outside the preview area ends
            // input handling for this frame.
            if (TCollection.Count == 0 || BtnBeforeAfter.IsTouchCaptured || (!IsTouchCaptured && !ImageBgRectf.Contains(TCollection[0].Position)))
                return;
            TouchLocation touchLoc = TCollection[0];
            TouchLocation prevLoc;
            // isPr is true for a touch with no previous location, which starts a capture; isFirst
            // is true for a release while captured, which ends it; isRetain marks a captured touch
            // whose previous state was moved or pressed.
            bool isPr = !touchLoc.TryGetPreviousLocation(out prevLoc);
            bool isFirst = touchLoc.State == TouchLocationState.Released && IsTouchCaptured;
            bool isRetain = !isPr && !isFirst && IsTouchCaptured && (prevLoc.State == TouchLocationState.Moved || prevLoc.State == TouchLocationState.Pressed);
            if (isPr)
                IsTouchCaptured = true;
            if (isFirst)
                IsTouchCaptured = false;
            // Panning and zooming follow a captured drag or any multi-touch gesture.
            if (isRetain || IsMultiTouchStarted)
                HandleInput();

            // base.Update is reached only when none of the early returns above fire.
            base.Update(gameTime);
        }

        /// <summary>
        /// pinch zoom and pan of the preview
        /// </summary>
        void HandleInput()
        {
            TouchCollection tcol = LoaddedEffects.TCollection;
            TouchLocation tLoc, tLocPrev;
            // Only touches in the Moved state count: two start a pinch, one pans, anything else
            // leaves the picture alone.
            int pointerDown = 0;
            for (var i = 0; i < tcol.Count; i++)
                if (tcol[i].State == TouchLocationState.Moved)
                    pointerDown++;
            // The single & evaluates both TryGetPreviousLocation calls, so both out variables are
            // assigned; tLoc and tLocPrev are the previous positions of the first and second
            // touch.
            if (pointerDown == 2 && IsMultiTouchStarted && tcol[0].TryGetPreviousLocation(out tLoc) & tcol[1].TryGetPreviousLocation(out tLocPrev))
            {
                Vector2 pos = tcol[0].Position, pos1 = tcol[1].Position;
                Vector2 delta = pos - tLoc.Position, delta1 = pos1 - tLocPrev.Position;
                // Touch positions are moved into component coordinates by subtracting Rectf's
                // location.
                Vector2 getPos = new Vector2(-Rectf.X, -Rectf.Y);
                float scaleFactor = PinchZoom.GetScaleFactor(pos + getPos, pos1 + getPos, delta, delta1);
                // When the zoom would leave MinScale .. MinScale * MaxScale it is pinned to the
                // limit and scaleFactor set to 1, so the translation below adds no zoom offset.
                if (SpriteScale * scaleFactor < MinScale)
                {
                    SpriteScale = MinScale;
                    scaleFactor = 1;
                }
                else if (SpriteScale * scaleFactor > MinScale * MaxScale)
                {
                    SpriteScale = MinScale * MaxScale;
                    scaleFactor = 1;
                }
                SpritePos += PinchZoom.GetTranslationDelta(pos + getPos, pos1 + getPos, delta, delta1, SpritePos, scaleFactor);
                SpriteScale *= scaleFactor;
            }
            else if (pointerDown == 1 && !IsMultiTouchStarted && tcol[0].TryGetPreviousLocation(out tLoc))
            {
                // One-finger pan is used only while no multi-touch gesture has happened since the
                // last full release.
                SpritePos += tcol[0].Position - tLoc.Position;
            }
            else
                return;
            // Runs only after a pinch or pan actually moved the picture.
            CheckDrawableArea();
        }

        void CheckDrawableArea()
        {
            // Each axis is clamped on its own, since the photo can be narrower than the view but
            // taller.
            SpritePos.X = CheckAxis(SpritePos.X, Text2DSource.Width * SpriteScale, ImageBgRectf.Width, SpriteScale <= FullScreenScaleWidth);
            SpritePos.Y = CheckAxis(SpritePos.Y, Text2DSource.Height * SpriteScale, ImageBgRectf.Height, SpriteScale <= FullScreenScaleHeight);
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// a picture smaller than the view stays inside it, a bigger one covers it
        /// </summary>
        static float CheckAxis(float pos, float size, float viewSize, bool isSmaller)
        {
            // A smaller image stays inside, a larger one must cover: view 1000 and size 600 keep
            // pos in 0..400; size 1500 keeps it in -500..0; a size equal to the view pins pos to
            // 0.
            if (isSmaller)
                return Math.Min(Math.Max(pos, 0), viewSize - size);
            return Math.Max(Math.Min(pos, 0), viewSize - size);
        }

        void UpdateImageScale(Sizef imageSize, Rectanglef rectf)
        {
            // Fit-inside scale, centred: area 1000x800 and image 2000x1000 give MinScale min(0.5,
            // 0.8) = 0.5, a 1000x500 picture and SpritePos (0, 150).
            MinScale = Math.Min(rectf.Width / imageSize.Width, rectf.Height / imageSize.Height);
            FullScreenScaleWidth = rectf.Width / imageSize.Width;
            FullScreenScaleHeight = rectf.Height / imageSize.Height;
            SpriteScale = MinScale;
            SpritePos = new Vector2((rectf.Width - (MinScale * imageSize.Width)) / 2f, (rectf.Height - (MinScale * imageSize.Height)) / 2f);
        }

        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
                return;
            // Render targets are refreshed only while no slider moves; meanwhile the dirty flags
            // wait and the shader is drawn live instead.
            if (IsUpdateEffectInDraw && !SliderMoving)
            {
                IsUpdateEffectInDraw = false;
                UpdateEffect();
            }
            if (IsUpdateLayoutInDraw && !SliderMoving)
            {
                IsUpdateLayoutInDraw = false;
                UpdateLayout();
            }
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            // During a fade the cached preview is drawn through the fade shader instead of the
            // live kaleidoscope.
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
                SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
            }
            else if (SliderMoving)
            {
                // live preview straight to the screen while a slider moves, the panel background over its overflow
                SetEffectParameters();
                SBatch.Draw(Text2DSource, SpritePos + Rectf_Location, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);
                SBatch.End();
                // Restarting the batch restores SpriteBatch's own shader, so the background clip
                // is drawn without the kaleidoscope.
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                SBatch.Draw(Rt2dBgClip, BgPos, Color.White);
            }
            else
                SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
            SBatch.End();
            base.Draw(gameTime);
        }

        void SetEffectParameters()
        {
            // Segments is rounded because the slider reports a float; wrap is always 0.
            EffKaleidoscope.Parameters["segments"].SetValue((float)Math.Round(Values[0]));
            EffKaleidoscope.Parameters["rotate"].SetValue(Values[1]);
            EffKaleidoscope.Parameters["zoom"].SetValue(Values[2]);
            EffKaleidoscope.Parameters["latitude"].SetValue(Values[3]);
            EffKaleidoscope.Parameters["longitude"].SetValue(Values[4]);
            EffKaleidoscope.Parameters["bulge"].SetValue(Values[5]);
            EffKaleidoscope.Parameters["wrap"].SetValue(0f);
            // Applied inside an Immediate batch, so the pass takes effect for the next Draw call.
            EffKaleidoscope.CurrentTechnique.Passes[0].Apply();
        }

        void UpdateEffect()
        {
            GraphicsDevice.SetRenderTarget(RT2dEff);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SetEffectParameters();
            // The source fills RT2dEff at its own resolution.
            SBatch.Draw(Text2DSource, new Rectangle(0, 0, RT2dEff.Width, RT2dEff.Height), Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        void UpdateLayout()
        {
            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            // While the before/after button is held the untouched source replaces RT2dEff, at the
            // current pan and zoom.
            SBatch.Draw(BtnBeforeAfter.IsTouchCaptured ? Text2DSource : RT2dEff, SpritePos, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// the effect into the photo (MainComp's render target)
        /// </summary>
        public void SaveResult()
        {
            // The effect is re-rendered first so the result matches the current Values even if
            // Draw has not caught up.
            UpdateEffect();
            // The source must be a RenderTarget2D or this cast throws; RT2dEff is drawn instead of
            // the source, since the source is the target being written.
            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(RT2dEff, Vector2.Zero, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Removes this component from the game and disposes its own render targets and fade
        /// texture; the source is disposed only when IsDisposeSourceAfterUnload is set.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);
            FAnimationForFade.Unload();
            if (IsDisposeSourceAfterUnload)
            {
                Text2DSource.Dispose();
                Text2DSource = null;
            }
            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dEff.Dispose();
            RT2dEff = null;
            Rt2dBgClip.Dispose();
            Rt2dBgClip = null;
            Text2DFade.Dispose();
            Text2DFade = null;
            Dispose();
        }
    }
}
