/*
 * Runs an interactive stretch editor as a game component. LoadContent builds two buttons, two
 * sliders ranging from 0.5 to 2 and a two-line UIStretchView, and each Update compares the line
 * positions and slider values with the last ones it saw. A line move first bakes any stretch made
 * so far into a new working texture, then maps the lines to rows of that texture; a slider change
 * only rescales the preview. Draw re-renders the cached preview target only when it is flagged,
 * and blits it under a fade effect while opening or closing. OK renders the final size, replaces
 * the source and raises ImageSizeChanged; Cancel only closes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAAnimation;
using SharedClasses;

namespace XnaUI
{
    /// <summary>
    /// Stretch tool: the band of the photo between the two lines of the UIStretchView is stretched vertically,
    /// the whole photo horizontally; OK changes the photo's size (ImageSizeChanged).
    /// </summary>
    public class StretchComp : DrawableGameComponent
    {
        private SpriteBatch SBatch;
        /// <summary>
        /// Cached picture of the image area. UpdateLayout rebuilds it only when
        /// IsUpdateLayoutInDraw is set, and Draw blits it every frame.
        /// </summary>
        private RenderTarget2D RT2dControl;
        /// <summary>
        /// Text2DSource is the texture handed to the constructor, and after SaveResult it is the
        /// result. Text2DFade is a one-pixel texture passed to the fade effect.
        /// </summary>
        private Texture2D Text2DSource, Text2DFade;
        /// <summary>
        /// the photo the band is cut from: the source, or the stretch baked in when the lines moved
        /// </summary>
        private Texture2D Text2DWork;
        private UIButtonView BtnBeforeAfter;
        private UIStretchView StretchView;
        private UISliderView SliderVertical, SliderHorizontal;
        private Effect EffFade;
        private Vector2 Rectf_Location;
        /// <summary>
        /// Duralation is the open slide time for the controls. Fade holds the latest fade animation
        /// value and starts at 1. Delay is not assigned in this class, so it stays 0.
        /// </summary>
        private float Duralation = 1.0f, Fade = 1.0f, Delay;

        /// <summary>
        /// Stretch factors last applied to the preview, where 1 means unchanged. Update compares
        /// them with the sliders every frame.
        /// </summary>
        private float VerticalValue = 1, HorizontalValue = 1;
        /// <summary>
        /// the band in Text2DWork's rows
        /// </summary>
        private float BandTop, BandBottom;
        /// <summary>
        /// These start as NaN so that the first Update sees a change, because NaN never equals any
        /// float, and computes the band. Clean resets them to NaN for the same reason.
        /// </summary>
        private float LastLineTop = float.NaN, LastLineBottom = float.NaN;

        /// <summary>
        /// Offset and scale of the result inside RT2dControl, set by UpdateImageScale. LinesMoved
        /// applies them in reverse to turn screen rows into texture rows.
        /// </summary>
        private Vector2 SpritePos;
        private float SpriteScale;
        /// <summary>
        /// Image area in scaled units, from the top of the items down to one margin above the
        /// controls. Its size is RT2dControl's size.
        /// </summary>
        private Rectanglef ImageBgRectf;
        /// <summary>
        /// Top of the control row in unscaled units, set by LoadComponents.
        /// </summary>
        private float ComponentsStartY;
        private FloatAnimation FAnimationForFade;
        /// <summary>
        /// Set by every change that alters the preview. Draw clears it and calls UpdateLayout once.
        /// </summary>
        private bool IsUpdateLayoutInDraw;

        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }

        /// <summary>
        /// IsDemo must be set before LoadContent, because it keeps the OK button from animating in
        /// and makes Clean mark the demo finished.
        /// </summary>
        public bool IsDemoFinished, IsDemo;
        public bool IsDisposing { get; private set; }
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        public bool IsInitWithFadeAnimation;
        /// <summary>
        /// When true, Unload also disposes Text2DSource. SaveResult clears it once an
        /// ImageSizeChanged handler has received the result.
        /// </summary>
        public bool IsDisposeSourceAfterUnload;

        /// <summary>
        /// The event is static, so its handlers receive results from every instance.
        /// </summary>
        public static event EventHandler<ImageSizeChangedEventArgs> ImageSizeChanged;

        public Color ControlBgColor;
        /// <summary>
        /// LineColor is copied into the StretchView during LoadContent, so it must be set before
        /// then; later changes do not reach the lines.
        /// </summary>
        public Color LineColor;
        /// <summary>
        /// MinScale is overwritten by every UpdateImageScale with the current fit scale.
        /// </summary>
        public float MinScale, MaxScale;
        /// <summary>
        /// Read by both fade animations, including the one LoadContent may start, so it must be set
        /// before the component loads.
        /// </summary>
        public float FadeAnimDuralation;

        /// <summary>
        /// The constructor only stores the rectangle and the texture; nothing is scaled or created
        /// until LoadContent. Work and source start as the same object, which is how the rest of
        /// the class tells that nothing has been baked.
        /// </summary>
        public StretchComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
            Text2DWork = text2DSource;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DFade.SetData(new[] { unchecked((int)0x00000000) });

            // LoadComponents must run first, because it sets ComponentsStartY and rescales Rectf
            // and ItemsRectf, which the image area below is built from.
            LoadComponents();

            // The height runs from the scaled top to one margin above the controls. For example,
            // with Scale 2, ComponentsStartY 500, margin 10 and a scaled Rectf.Y of 0, the height
            // is (500 - 10) * 2 = 980.
            ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, ((ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale) - Rectf.Y);
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.PreserveContents);

            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1.0f);

            Rectf_Location = Rectf.Location;

            // Needs ImageBgRectf. BandTop and BandBottom are still 0 here, so the result size is
            // simply Text2DWork's size.
            UpdateImageScale();

            FAnimationForFade = new FloatAnimation();
            FAnimationForFade.Finished += FAnimationForFade_Finished;

            IsUpdateLayoutInDraw = true;

            // FadeOpenAnimation uses FAnimationForFade, so it can only start after that object is
            // created above.
            if (IsInitWithFadeAnimation)
            {
                FadeOpenAnimation();
            }
            base.LoadContent();
        }

        void LoadComponents()
        {
            ItemsRectf = Rectf;

            var ButtonSize = PlatformSpec.PanelHeight;
            var sliderHeight = PlatformSpec.SliderHeight;
            var margin = PlatformSpec.ItemsMargin;
            var cornerRadius = PlatformSpec.ItemsCornerRadius;

            // Reserves room for the taller of the two control layouts. With margin 10, button 60
            // and slider 30, max(70, 90) = 90, so the controls start 90 above the bottom of the
            // items.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - Math.Max(margin + ButtonSize, (margin * 3) + (sliderHeight * 2));

            var CancelButtonRectf = new Rectanglef(ItemsRectf.X + (-ButtonSize / 2) * cornerRadius, ComponentsStartY, ButtonSize, ButtonSize);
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
            // The buttons start disabled and hidden; ComponentOpenAnimation later animates them
            // into place.
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            CancelButton.DrawOrder = 101;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;

            var OkButtonRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - ButtonSize, ComponentsStartY, ButtonSize, ButtonSize);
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

            // The sliders fill the gap between the two buttons, one margin from each, and sit one
            // slider height plus one margin apart vertically.
            var sliderX = CancelButtonRectf.X + CancelButtonRectf.Width + margin;
            var sliderWidth = OkButtonRectf.X - margin - sliderX;
            SliderVertical = CreateSlider(new Rectanglef(sliderX, ComponentsStartY, sliderWidth, sliderHeight), "Vertical", VerticalValue);
            SliderHorizontal = CreateSlider(new Rectanglef(sliderX, ComponentsStartY + sliderHeight + margin, sliderWidth, sliderHeight), "Horizontal", HorizontalValue);

            // the two lines that choose the band, over the picture
            StretchView = new UIStretchView(Game, new Rectanglef(ItemsRectf.X, ItemsRectf.Y, ItemsRectf.Width, ComponentsStartY - PlatformSpec.ItemsMargin - ItemsRectf.Y))
            {
                ThumbSize = sliderHeight * PlatformSpec.Scale,
                LineHeight = 2 * PlatformSpec.Scale,
                BgColor = Color.Transparent,
                ThumbColor = LineColor
            };
            StretchView.Initialize();
            // These draw orders put the buttons (101, 102) under the sliders (104), the lines
            // (110) above them and the before/after button (300) on top. This component keeps the
            // default order, so it draws before its children.
            StretchView.DrawOrder = 110;
            Game.Components.Add(StretchView);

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
            // Both the start and the end of a press mark the preview dirty, so UpdateLayout
            // switches between the original and the stretched picture.
            BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCapture;
            BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCapture;
            BtnBeforeAfter.DrawOrder = 300;

            // The children were laid out in unscaled units. From here on, Rectf and ItemsRectf
            // hold their Scale(PlatformSpec.Scale) versions, which LoadContent uses for the image
            // area and the draw location.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            ComponentOpenAnimation();
        }

        UISliderView CreateSlider(Rectanglef rectf, string name, float value)
        {
            // Each slider value is a factor from 0.5 to 2, applied by GetResultSize and
            // DrawStretched.
            var slider = new UISliderView(Game, rectf, 0.5f, 2f, value)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString(name),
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
            slider.Initialize();
            slider.DrawOrder = 104;
            Game.Components.Add(slider);
            return slider;
        }

        /// <summary>
        /// Each control starts offset downward by the screen height minus its own Y and eases back
        /// to zero offset. In demo mode the OK button is left out, so it stays hidden and disabled.
        /// </summary>
        void ComponentOpenAnimation()
        {
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SliderVertical.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderVertical.Rectf.Y), Vector2.Zero, Duralation, Delay);
            SliderHorizontal.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHorizontal.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        /// Animates the controls out over 0.4 seconds, unloads the lines and the before/after
        /// button at once, then starts the fade whose end unloads this component.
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
                // During a demo the OK button was never animated in, so it is unloaded directly.
                OkButton.Unload();
            }
            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), duralation, Delay, true, true);
            SliderVertical.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderVertical.Rectf.Y), duralation, Delay, true, true);
            SliderHorizontal.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHorizontal.Rectf.Y), duralation, Delay, true, true);

            StretchView.Unload();
            BtnBeforeAfter.Unload();

            FadeCloseAnimation();
        }

        void BtnBeforeAfter_TouchCapture(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Returns to the unedited source: drops any baked texture, sets the sliders and factors
        /// back to 1, and clears the remembered line positions so the next Update recomputes the
        /// band. UpdateImageScale can run with a stale band here because, with VerticalValue at 1,
        /// the band adds nothing to the size.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;
            }
            if (Text2DWork != Text2DSource)
            {
                Text2DWork.Dispose();
                Text2DWork = Text2DSource;
            }
            SliderVertical.SelectValue(1, false);
            SliderHorizontal.SelectValue(1, false);
            VerticalValue = HorizontalValue = 1;
            LastLineTop = LastLineBottom = float.NaN;
            UpdateImageScale();
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Both handlers are removed first so that a second tap on either button cannot start
        /// another close.
        /// </summary>
        void CancelButton_Clicked(object sender, EventArgs e)
        {
            OkButton.Clicked -= OkButton_Clicked;
            CancelButton.Clicked -= CancelButton_Clicked;

            ComponentCloseAnimation();
        }

        void OkButton_Clicked(object sender, EventArgs e)
        {
            // The result is rendered before closing starts, because Unload at the end of the fade
            // disposes the textures SaveResult reads.
            SaveResult();

            OkButton.Clicked -= OkButton_Clicked;
            CancelButton.Clicked -= CancelButton_Clicked;

            ComponentCloseAnimation();
        }

        /// <summary>
        /// Fade runs from 1 to 0. The component is also enabled here, because Draw returns early
        /// while disabled.
        /// </summary>
        public void FadeOpenAnimation()
        {
            Visible = true;
            Enabled = true;
            FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation);
        }

        /// <summary>
        /// Fade runs from 0 to 1. Enabled is forced on so Draw keeps drawing the fade, and
        /// IsDisposing stops Update from reacting to the lines or sliders.
        /// </summary>
        public void FadeCloseAnimation()
        {
            Enabled = true;
            IsDisposing = true;
            FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation);
        }

        void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            // A close drives Fade toward 1 and an open drives it toward 0, so this threshold
            // unloads the component only after a close.
            if (Fade > 0.5f)
            {
                Unload();
            }
        }

        public override void Update(GameTime gameTime)
        {
            // The fade advances even while disposing, so the close fade can run to its end.
            if (FAnimationForFade.IsAnimation)
            {
                Fade = FAnimationForFade.Update(gameTime);
            }

            if (IsDisposing)
            {
                return;
            }

            // The lines are checked before the sliders so that a bake uses the factors currently
            // shown, not slider values that changed this frame.
            if (StretchView.TransformYTop != LastLineTop || StretchView.TransformYBottom != LastLineBottom)
            {
                LinesMoved();
            }

            // A slider change only rescales. For example, band rows 300 to 500 on an 800-row
            // texture with Vertical 1.5 give a result 800 + 200 * 0.5 = 900 rows tall.
            if (VerticalValue != SliderVertical.Value || HorizontalValue != SliderHorizontal.Value)
            {
                VerticalValue = SliderVertical.Value;
                HorizontalValue = SliderHorizontal.Value;
                UpdateImageScale();
                IsUpdateLayoutInDraw = true;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// The lines choose a new band of the picture as it is shown now: the stretch made so far is baked in first.
        /// </summary>
        void LinesMoved()
        {
            // Baking keeps the picture the user sees. The old band, stretched, is rendered into a
            // new texture of the result size, and only then are the new line positions mapped into
            // that texture's rows.
            if (VerticalValue != 1 || HorizontalValue != 1)
            {
                var size = GetResultSize();
                var RT2dBaked = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)size.Width, (int)size.Height, RenderTargetUsage.PreserveContents);
                RenderStretched(RT2dBaked);
                // A previous bake is disposed here, but the source never is.
                if (Text2DWork != Text2DSource)
                {
                    Text2DWork.Dispose();
                }
                Text2DWork = RT2dBaked;

                // The bake now contains the stretch, so the factors go back to 1 and the fit is
                // recomputed for the new size before the lines are mapped with it.
                SliderVertical.SelectValue(1, false);
                SliderHorizontal.SelectValue(1, false);
                VerticalValue = HorizontalValue = 1;
                UpdateImageScale();
            }

            LastLineTop = StretchView.TransformYTop;
            LastLineBottom = StretchView.TransformYBottom;

            var lineTop = StretchView.ItemsRectf.Y + LastLineTop + StretchView.SizeText2dArrow.Height;
            var lineBottom = StretchView.ItemsRectf.Y + LastLineBottom;
            // Converts a screen row to a texture row: subtract the component top and the picture
            // offset, then divide by the scale. With Rectf.Y 0, SpritePos.Y 20, scale 0.5 and a
            // line at 120, the row is (120 - 20) / 0.5 = 200. BandBottom's lower clamp is BandTop,
            // so the band can never be inverted.
            BandTop = MathHelper.Clamp((lineTop - Rectf.Y - SpritePos.Y) / SpriteScale, 0, Text2DWork.Height);
            BandBottom = MathHelper.Clamp((lineBottom - Rectf.Y - SpritePos.Y) / SpriteScale, BandTop, Text2DWork.Height);
            IsUpdateLayoutInDraw = true;
        }

        Sizef GetResultSize()
        {
            // The whole width is scaled, and the height grows only by the band's extra rows. A
            // 1000 x 800 texture with band 300 to 500, Horizontal 0.5 and Vertical 2 gives 500 x
            // (800 + 200 * 1) = 500 x 1000.
            return new Sizef((float)Math.Round(Text2DWork.Width * HorizontalValue),
                             (float)Math.Round(Text2DWork.Height + (BandBottom - BandTop) * (VerticalValue - 1)));
        }

        /// <summary>
        /// the picture fits the view whole
        /// </summary>
        void UpdateImageScale()
        {
            // The scale is the smaller of the two ratios, so the whole result fits, and the
            // leftover space is split equally. A 1000 x 500 result in a 500 x 500 area gets scale
            // 0.5 and is drawn 500 x 250 at (0, 125).
            var size = GetResultSize();
            SpriteScale = MinScale = Math.Min(ImageBgRectf.Width / size.Width, ImageBgRectf.Height / size.Height);
            SpritePos = new Vector2((ImageBgRectf.Width - size.Width * SpriteScale) / 2, (ImageBgRectf.Height - size.Height * SpriteScale) / 2);
        }

        /// <summary>
        /// Text2DWork at pos and scale: rows above the band as they are, the band stretched vertically, the rows below
        /// after it; all of them stretched horizontally.
        /// </summary>
        void DrawStretched(Vector2 pos, float scale)
        {
            var width = Text2DWork.Width;
            // The band edges are truncated to whole rows for the source rectangles.
            var top = (int)BandTop;
            var bottom = (int)BandBottom;
            var bandHeight = (bottom - top) * VerticalValue;
            var scaleX = HorizontalValue * scale;

            // LinearClamp keeps filtering at the edges of each strip from sampling the opposite
            // side of the texture.
            SBatch.Begin(SpriteSortMode.Deferred, PlatformSpec.BlendState, SamplerState.LinearClamp);
            SBatch.Draw(Text2DWork, pos, new Rectangle(0, 0, width, top), Color.White, 0, Vector2.Zero, new Vector2(scaleX, scale), SpriteEffects.None, 0);
            SBatch.Draw(Text2DWork, pos + new Vector2(0, top * scale), new Rectangle(0, top, width, bottom - top), Color.White, 0, Vector2.Zero, new Vector2(scaleX, VerticalValue * scale), SpriteEffects.None, 0);
            // Each strip starts where the previous one ends on screen. With top 100, bottom 200,
            // Vertical 1.5, scale 0.5 and pos.Y 20, the band starts at 70 and is 75 tall, and the
            // lower strip starts at 20 + (100 + 150) * 0.5 = 145.
            SBatch.Draw(Text2DWork, pos + new Vector2(0, (top + bandHeight) * scale), new Rectangle(0, bottom, width, Text2DWork.Height - bottom), Color.White, 0, Vector2.Zero, new Vector2(scaleX, scale), SpriteEffects.None, 0);
            SBatch.End();
        }

        /// <summary>
        /// Draws at scale 1 from the origin, so each texel maps to one target pixel. The target is
        /// cleared to transparent first, and the device is handed back to the back buffer
        /// afterwards.
        /// </summary>
        void RenderStretched(RenderTarget2D target)
        {
            GraphicsDevice.SetRenderTarget(target);
            GraphicsDevice.Clear(Color.Transparent);
            DrawStretched(Vector2.Zero, 1);
            GraphicsDevice.SetRenderTarget(null);
        }

        public override void Draw(GameTime gameTime)
        {
            // Only Enabled gates drawing, so a disabled component draws nothing even if Visible is
            // set.
            if (!Enabled)
            {
                return;
            }

            if (IsUpdateLayoutInDraw)
            {
                IsUpdateLayoutInDraw = false;
                UpdateLayout();
            }

            // Immediate mode lets the effect pass applied after Begin affect the draw that
            // follows.
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
            }
            // Drawn at the scaled Rectf location captured in LoadContent.
            SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
            SBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws in RT2dControl's own coordinates, so SpritePos is relative to the image area, not
        /// the screen.
        /// </summary>
        void UpdateLayout()
        {
            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);

            if (!BtnBeforeAfter.IsTouchCaptured)
            {
                DrawStretched(SpritePos, SpriteScale);
            }
            else
            {
                // While the before/after button is held, the untouched source is fitted and
                // centred the same way, ignoring bakes and slider values.
                var scale = Math.Min(ImageBgRectf.Width / Text2DSource.Width, ImageBgRectf.Height / Text2DSource.Height);
                SBatch.Begin(SpriteSortMode.Deferred, PlatformSpec.BlendState);
                SBatch.Draw(Text2DSource, new Vector2(ImageBgRectf.Width - Text2DSource.Width * scale, ImageBgRectf.Height - Text2DSource.Height * scale) / 2, null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                SBatch.End();
            }

            GraphicsDevice.SetRenderTarget(null);
        }

        public void SaveResult()
        {
            // Nothing is rendered when no bake exists and both factors are 1.
            if (Text2DWork == Text2DSource && VerticalValue == 1 && HorizontalValue == 1)
            {
                return;
            }

            var size = GetResultSize();
            var RT2dResult = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)size.Width, (int)size.Height, RenderTargetUsage.PreserveContents);
            RenderStretched(RT2dResult);

            if (Text2DWork != Text2DSource)
            {
                Text2DWork.Dispose();
            }
            // The texture handed to the constructor is disposed here, so the caller must not keep
            // using it after OK. Source and work then share the result.
            Text2DSource.Dispose();
            Text2DSource = null;
            Text2DSource = Text2DWork = RT2dResult;

            if (ImageSizeChanged != null)
            {
                // A handler now holds the result texture, so Unload must not dispose it. With no
                // handler, the flag keeps its current value.
                IsDisposeSourceAfterUnload = false;
                ImageSizeChanged(this, new ImageSizeChangedEventArgs() { Text2dResult = Text2DSource });
            }
        }

        /// <summary>
        /// Removes the component, then disposes the work texture only when it is separate from the
        /// source, the source only when IsDisposeSourceAfterUnload is set, and the render target
        /// and fade texture unconditionally.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;

            Game.Components.Remove(this);

            FAnimationForFade.Unload();

            if (Text2DWork != Text2DSource)
            {
                Text2DWork.Dispose();
            }
            Text2DWork = null;
            if (IsDisposeSourceAfterUnload)
            {
                Text2DSource.Dispose();
                Text2DSource = null;
            }

            RT2dControl.Dispose();
            RT2dControl = null;

            Text2DFade.Dispose();
            Text2DFade = null;

            Dispose();
        }
    }
}
