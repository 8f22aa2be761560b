/*
 * Builds a red-eye correction screen. The source image is drawn once through a lookup shader into
 * a render target. A mask view receives both the source and that filtered copy. LoadContent
 * creates and registers the mask view, Cancel and OK buttons, a four-item tool switch and three
 * settings sliders, then starts their opening animations. Update polls the sliders and pushes
 * changed hardness, size and opacity into the mask view; while the settings tool is active, a
 * touch above the sliders returns to the previous tool. OK saves the mask result and Cancel clears
 * it, and both start a close animation that ends by unloading this component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using SharedClasses;
using XNAAnimation;
namespace XnaUI
{
    /// <summary>
    /// Layout rectangles come in unscaled units and are multiplied by PlatformSpec.Scale only after
    /// the child controls are placed, so Rectf and ItemsRectf hold scaled values once LoadContent
    /// or ReSize has finished.
    /// </summary>
    public class RedEyeComp : DrawableGameComponent
    {
        SpriteBatch SBatch;
        /// <summary>
        /// Items 0 to 3 map to the Move, Paint, Eraser and Settings paint modes in
        /// SwitchFuncButtons_ItemSelected.
        /// </summary>
        UISwitchView SwitchFuncButtons;
        /// <summary>
        /// Stacked above the switch from bottom to top in the order opacity, hardness, brush size;
        /// they start disabled and are only animated in while the settings item is selected.
        /// </summary>
        UISliderView SliderHardness, SliderBrushSize, SliderBrushAlpha;
        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }

        UIImageMaskView ImageMaskView;
        /// <summary>
        /// One-pixel texture; the Int32 -1 has every bit set, which makes the pixel opaque white.
        /// It is passed to the lookup shader as its mask input.
        /// </summary>
        Texture2D Text2dPoint;
        Texture2D Text2DSource, Text2DLookUp;
        /// <summary>
        /// Duration and delay of every opening animation; the closing animations use a fixed 0.4
        /// instead but share Delay.
        /// </summary>
        float Duralation = 1;
        float Delay = 0;
        public bool IsDisposing { get; private set; }
        /// <summary>
        /// Last tool chosen among indices 0 to 2. Selecting settings leaves it unchanged, so Update
        /// can switch back to it.
        /// </summary>
        int LastSelectedIndex = 0;
        /// <summary>
        /// Cached slider values; Update compares them with the sliders so the mask view is only
        /// updated when a value really changes.
        /// </summary>
        float HardnessValue = 0;
        /// <summary>
        /// Remapped in LoadContent onto the brush size slider's range before first use.
        /// </summary>
        float BrushSizeValue = 0.75f;
        /// <summary>
        /// Integer division, so 127 / 18 gives 7, the starting opacity on a slider that runs from 1
        /// to 100.
        /// </summary>
        int BrushAlphaValue = 127 / 18;
        /// <summary>
        /// Center of ItemsRectf in scaled units, recomputed by each layout pass.
        /// </summary>
        Vector2 Center;
        TouchCollection TCollection;
        /// <summary>
        /// IsDemo has to be set before LoadContent: it turns off the brush size preview and skips
        /// the OK button's opening animation. Clean sets IsDemoFinished.
        /// </summary>
        public bool IsDemoFinished = false;
        public bool IsDemo = false;
        /// <summary>
        /// While true, a touch outside the sliders does not leave settings mode.
        /// </summary>
        private bool _IsDontTouch = false;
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
        /// Read in LoadContent and ReSize to shrink the given rectangle into ItemsRectf, so set it
        /// before either runs.
        /// </summary>
        public Margin Padding = Margin.Empty;
        /// <summary>
        /// Also scales the Cancel button's leftward offset from ItemsRectf.X.
        /// </summary>
        public float CornerRadius = PlatformSpec.ItemsCornerRadius;
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }

        /// <summary>
        /// Copied to the mask view only when it is created; later changes have no effect there.
        /// </summary>
        public bool IsDisposeSourceAfterUnload = false;
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;
        /// <summary>
        /// IsHide and IsDispose decide what ComponentAnimation does once TransformAnimation has
        /// ended.
        /// </summary>
        bool IsHide;
        bool IsDispose;
        /// <summary>
        /// Rebuilt on every frame of the component animation and left at its last value when the
        /// animation ends.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation = false;
        /// <summary>
        /// Last processed value of LoaddedEffects.TCollectionIndex; an unchanged value means the
        /// current touches were already handled.
        /// </summary>
        int TCollectionIndex = -1;

        /// <summary>
        /// Only stores the rectangle (unscaled) and the texture reference; all child controls and
        /// textures are created in LoadContent.
        /// </summary>
        public RedEyeComp(Game game, Rectanglef rect, ref Texture2D text2DSource)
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
        /// Undoes the scaling applied in LoadContent or ReSize, e.g. with Scale 2 a scaled X of 200
        /// is returned as 100.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return (new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale));
        }
        protected override void LoadContent()
        {
            // A SpriteBatch must be registered as a game service first; otherwise SBatch is null
            // and the Begin call below throws.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData(new Int32[] { -1 });
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - Padding.Left - Padding.Right, Rectf.Height - Padding.Top - Padding.Bottom);


            float panelHeight = PlatformSpec.PanelHeight;
            // Top of the bottom panel row: e.g. ItemsRectf Y 0 and height 800 with a panel height
            // of 80 and margin 10 gives 710.
            float panelY = ItemsRectf.Y + ItemsRectf.Height - PlatformSpec.PanelHeight - PlatformSpec.ItemsMargin;

            string lookUpPath = "Content/ColorAdjustment/LookUpRedEye.png";
            XnaHelper.LoadTexture(out Text2DLookUp, lookUpPath);
            // Same size as the source; it receives the filtered copy, is handed to the mask view
            // and is not kept or disposed by this class.
            RenderTarget2D Text2DSrcFilterPrepared = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height);

            GraphicsDevice.SetRenderTarget(Text2DSrcFilterPrepared);
            GraphicsDevice.Clear(Color.Transparent);
            // Immediate sort mode makes the effect pass applied after Begin take effect for the
            // Draw that follows; the target was cleared to transparent first.
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            LoaddedEffects.LookupEffect.Parameters["LookUpTexture"].SetValue(Text2DLookUp);
            LoaddedEffects.LookupEffect.Parameters["inputTextureMask"].SetValue(Text2dPoint);
            LoaddedEffects.LookupEffect.Parameters["intensity"].SetValue(1f);
            LoaddedEffects.LookupEffect.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
            SBatch.End();
            // Rendering goes back to the back buffer before any other drawing.
            GraphicsDevice.SetRenderTarget(null);

            // The mask view fills ItemsRectf from its top down to one margin above the panel row.
            Rectanglef viewRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, ItemsRectf.Width, panelY - ItemsRectf.Y - PlatformSpec.ItemsMargin);
            float targetBrushSize = 50;
            // Created with the unmapped brush size 0.75; the mapped value is pushed later through
            // UpdateBrush.
            ImageMaskView = new UIImageMaskView(Game, viewRectf, ref Text2DSource, ref Text2DSrcFilterPrepared, ref Text2DSrcFilterPrepared, Color.Black, HardnessValue, BrushSizeValue)
            {
                IsShowBrushSizeAfterLoaded = !IsDemo,
                IsDisposeSourceAfterUnload = this.IsDisposeSourceAfterUnload,
                IsPaintViewVisible = false,
                IsStaticTexture = true,
                IsShowBrushSizeValue = true,
                IsInitWithFadeAnimation = true,
                BgColor = Color.Blue,
                ControlBgColor = Color.Transparent,
                BrushColor = Color.White,
                MinScale = 1f,
                MaxScale = PlatformSpec.MaxScale,
                FadeAnimDuralation = 0.5f,
                IsShowBrushCursor = true,
                IsShowBrushSize = false,
                IsShowPreview = false,
                IsShowPreviewOnTouch = false,
                PaintViewMaxSize = PlatformSpec.PaintViewMaxSize,
                MaxBrushSizeRatio = targetBrushSize,
                BrushAlpha = BrushAlphaValue
            };
            Game.Components.Add(ImageMaskView);
            // The view has to be initialized here because its PaintView is queried for brush sizes
            // just below.
            ImageMaskView.Initialize();


            float defaultBrushPixelSize = ImageMaskView.PaintView.GetBrushSize(targetBrushSize);
            float tarBrushPixelSize = 240;
            // Ratio of the brush size for 240 to the size for the default of 50. BrushSizeValue is
            // then mapped from 0..1 onto tBrushSizeRatio..1: for a ratio of 0.4, 0.75 becomes 0.4
            // + 0.6 × 0.75 = 0.85.
            float tBrushSizeRatio = ImageMaskView.PaintView.GetBrushSize(tarBrushPixelSize) / defaultBrushPixelSize;
            BrushSizeValue = tBrushSizeRatio + (1 - tBrushSizeRatio) * BrushSizeValue;

            // The Cancel button sits left of ItemsRectf.X by half the panel height times
            // CornerRadius, e.g. 80 / 2 × 0.5 = 20.
            Rectanglef rectFCanclebtn = new Rectanglef(ItemsRectf.X + ((-panelHeight / 2) * CornerRadius), panelY, panelHeight, panelHeight);

            CancelButton = new UIButtonView(Game, rectFCanclebtn, SwitchModes.Icon, "Content/ComponentIcons/Cancel.png", null)
            {
                IsBackButton = true,
                CornerRadius = this.CornerRadius,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.15f,
                IconCenterIsCornerRadius = true,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };

            // Both buttons start disabled and hidden until ComponentOpenAnimation animates them;
            // in demo mode this class never animates the OK button.
            CancelButton.Initialize();
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            Game.Components.Add(CancelButton);
            // Unsubscribed in the handler, so only the first click reacts.
            CancelButton.Clicked += CancelButton_Clicked;


            Rectanglef rectFOkbtn = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight, panelY, panelHeight, panelHeight);
            OkButton = new UIButtonView(Game, rectFOkbtn, SwitchModes.Icon, "Content/ComponentIcons/Ok.png", null)
            {
                CornerRadius = this.CornerRadius,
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

            // Labels and icon paths must stay in the same order; their count sets the switch
            // width.
            List<string> tStrings = new List<string>() { Strings.GetString("Move"), Strings.GetString("Apply"), Strings.GetString("Wipe"), Strings.GetString("Settings") };
            List<string> subStrings = new List<string>() { "Content/ComponentIcons/MultiTouch.png", "Content/ComponentIcons/Apply.png", "Content/ComponentIcons/Wipe.png", "Content/ComponentIcons/CompSettings.png" };
            // Each item is one panel height wide, e.g. 4 × 80 = 320, centered horizontally in
            // ItemsRectf.
            float w = tStrings.Count * panelHeight;
            Rectanglef rectFSwitchBtns = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - w / 2, panelY, w, panelHeight);
            // Index 1 selects the paint tool on start.
            int sDefaultIndex = 1;


            SwitchFuncButtons = new UISwitchView(Game, rectFSwitchBtns, tStrings, subStrings, sDefaultIndex)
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

            // Sliders share the switch width and center. Each increase of sm lifts the next slider
            // by one slider height plus one margin.
            float sw = w;
            float sh = PlatformSpec.SliderHeight;
            float sm = PlatformSpec.ItemsMargin;
            Rectanglef rectFBrushAlpha = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sw / 2, panelY - sh - sm, sw, sh);
            SliderBrushAlpha = new UISliderView(Game, rectFBrushAlpha, 1, 100, BrushAlphaValue)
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
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderBrushAlpha.Initialize();
            Game.Components.Add(SliderBrushAlpha);
            // While a slider is touched, the mask view shows its brush preview; Update also relies
            // on this flag not to leave settings mode during a drag.
            SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;

            sm += PlatformSpec.ItemsMargin + sh;
            Rectanglef rectFHardness = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sw / 2, panelY - sh - sm, sw, sh);
            SliderHardness = new UISliderView(Game, rectFHardness, 0, 1, HardnessValue)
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
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderHardness.Initialize();
            Game.Components.Add(SliderHardness);
            SliderHardness.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderHardness.TouchCaptureFinished += Slider_TouchCaptureFinished;

            sm += PlatformSpec.ItemsMargin + sh;
            Rectanglef rectFBrushSize = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sw / 2, panelY - sh - sm, sw, sh);
            // The minimum is the mapped ratio, so the slider cannot produce a brush smaller than
            // the size computed for 240.
            SliderBrushSize = new UISliderView(Game, rectFBrushSize, tBrushSizeRatio, 1, BrushSizeValue)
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
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderBrushSize.Initialize();
            Game.Components.Add(SliderBrushSize);
            SliderBrushSize.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushSize.TouchCaptureFinished += Slider_TouchCaptureFinished;



            // Pushes the remapped brush size into the view.
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);

            // Converts the layout to scaled units only after every child has been placed with
            // unscaled rectangles.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);
            ComponentOpenAnimation();
            // Sliders stay disabled until the settings item is chosen.
            SliderBrushSize.Enabled = false;
            SliderHardness.Enabled = false;
            SliderBrushAlpha.Enabled = false;
            // Simulated selection with LastIndex -1 sets paint mode without starting the settings
            // close animation.
            SwitchFuncButtons_ItemSelected(null, new ItemSelectedEventArgs() { Index = sDefaultIndex, LastIndex = -1 });
            base.LoadContent();
        }

        /// <summary>
        /// Rebuilds the child layout from a new unscaled rectangle. Here the panel row is placed at
        /// the top edge of the given rectangle and the sliders are stacked above that edge; the
        /// mask view is not resized.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            ItemsRectf = new Rectanglef(Padding.Left + rectf.X, Padding.Top + rectf.Y, rectf.Width - Padding.Left - Padding.Right, rectf.Height - Padding.Top - Padding.Bottom);
            float panelHeight = PlatformSpec.PanelHeight;
            Rectanglef rectFCanclebtn = new Rectanglef(ItemsRectf.X + ((-panelHeight / 2) * CornerRadius), ItemsRectf.Y, panelHeight, panelHeight);
            CancelButton.ReSize(rectFCanclebtn);
            Rectanglef rectFOkbtn = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - panelHeight, ItemsRectf.Y, panelHeight, panelHeight);
            OkButton.ReSize(rectFOkbtn);
            // Width follows the switch's current item count.
            float w = SwitchFuncButtons.LstTextItems.Count * panelHeight;
            Rectanglef rectFSwitchBtns = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - w / 2, ItemsRectf.Y, w, panelHeight);
            SwitchFuncButtons.ReSize(rectFSwitchBtns);


            float sw = w;
            float sh = PlatformSpec.SliderHeight;
            float sm = PlatformSpec.ItemsMargin;
            Rectanglef rectFBrushAlpha = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sw / 2, ItemsRectf.Y - sh - sm, sw, sh);
            SliderBrushAlpha.ReSize(rectFBrushAlpha, false);
            sm += PlatformSpec.ItemsMargin + sh;
            Rectanglef rectFHardness = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sw / 2, ItemsRectf.Y - sh - sm, sw, sh);
            SliderHardness.ReSize(rectFHardness, false);
            sm += PlatformSpec.ItemsMargin + sh;
            Rectanglef rectFBrushSize = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - sw / 2, ItemsRectf.Y - sh - sm, sw, sh);
            SliderBrushSize.ReSize(rectFBrushSize, false);


            // Like LoadContent, stores the scaled forms only after the children are placed.
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2, ItemsRectf.Y + ItemsRectf.Height / 2);
        }
        /// <summary>
        /// Starts scale and translation animations for this component. With isDispose the component
        /// is marked as disposing and is unloaded when the translation animation ends.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            // Once a disposing close has started, later animation requests are ignored.
            if (IsDisposing)
                return;
            if (isDispose)
                this.IsDisposing = true;
            // Enabled is needed so Update keeps calling ComponentAnimation.
            this.Enabled = true;
            this.Visible = true;
            TransformAnimation = new Vector2Animation();
            ScaleAnimation = new FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;
            this.IsComponentAnimation = true;
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }
        /// <summary>
        /// Advances both animations each frame and builds MatrixComponentAnimation; when the
        /// translation animation has ended it applies IsHide and IsDispose.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float scale = 0;
                if (ScaleAnimation.IsAnimation)
                    scale = ScaleAnimation.Update(gameTime);
                // A scale of 0 means the scale animation has stopped, and only the translation is
                // used.
                if (scale != 0)
                {
                    Vector2 pos = TransformAnimation.Update(gameTime);
                    // Moves the top-center of Rectf to the origin, scales, moves it back and adds
                    // the animated offset, so the content shrinks toward its top-center: with X 0,
                    // width 400 and Y 100, the point (200, 100) stays fixed.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -(Rectf.Y), 0f)) * Matrix.CreateScale(new Vector3(scale, scale, 1)) * Matrix.CreateTranslation(new Vector3(Rectf.X + (Rectf.Width) / 2, Rectf.Y, 0)) * Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, 0));
                }
                else
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1f));

            }
            else
            {
                IsComponentAnimation = false;
                if (IsHide)
                { this.Enabled = false; this.Visible = false; }
                if (IsDispose)
                {
                    // Ends the dispose-close sequence by removing this component.
                    this.Unload();
                }
            }
        }
        /// <summary>
        /// Each control starts offset by the screen height minus its own Y, i.e. with its top edge
        /// at the bottom of the screen, and bounces up while scaling from 0 to 1.
        /// </summary>
        void ComponentOpenAnimation()
        {
            SwitchFuncButtons.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseOut, 0f, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y),
                 new Vector2(0, 0), Duralation, Delay);
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseOut, 0f, 1, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                     new Vector2(0, 0), Duralation, Delay);
            }
            CancelButton.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseOut, 0f, 1, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                 new Vector2(0, 0), Duralation, Delay);

        }
        /// <summary>
        /// Slides and shrinks every control off the bottom of the screen over 0.4 and disposes
        /// them, then does the same for this component.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float dDuralation = 0.4f;
            SwitchFuncButtons.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseIn, 1, 0.8f, new Vector2(0, 0),
                new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), dDuralation, Delay, true, true);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseIn, 1, 0.8f, new Vector2(0, 0),
                new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), dDuralation, Delay, true, true);
            }
            else
            { OkButton.Unload(); }
            CancelButton.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseIn, 1, 0.8f, new Vector2(0, 0),
                new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), dDuralation, Delay, true, true);

            ImageMaskView.FadeCloseAnimation();
            // Sliders are only on screen in settings mode; otherwise they are unloaded directly
            // instead of animated.
            if (SwitchFuncButtons.SelectedIndex == 3)
            {
                SettingCloseAnimation(true);
            }
            else
            {
                SliderBrushSize.Unload();
                SliderHardness.Unload();
                SliderBrushAlpha.Unload();
            }
            // Marks this component as disposing, which stops slider polling in Update; Unload runs
            // when the animation ends.
            SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseIn, 1, 0.8f, new Vector2(0, 0),
                new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), dDuralation, Delay, true, true);
        }
        void SettingOpenAnimation()
        {
            SliderBrushSize.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseOut, 0f, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y),
                new Vector2(0, 0), Duralation, Delay);
            SliderHardness.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseOut, 0f, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y),
                new Vector2(0, 0), Duralation, Delay);
            SliderBrushAlpha.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseOut, 0f, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y),
                new Vector2(0, 0), Duralation, Delay);
        }
        /// <summary>
        /// With the default isDispose false the sliders are only hidden and can be shown again by
        /// SettingOpenAnimation.
        /// </summary>
        void SettingCloseAnimation(bool isDispose = false)
        {
            float dDuralation = 0.4f;
            SliderBrushSize.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseIn, 1f, 0.6f, new Vector2(0, 0),
                                new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), dDuralation, Delay, true, isDispose);
            SliderHardness.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseIn, 1f, 0.6f, new Vector2(0, 0),
                    new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), dDuralation, Delay, true, isDispose);
            SliderBrushAlpha.SetMatrixAnimation((AnimationFunction)Elastic.EaseOut, (AnimationFunction)Elastic.EaseIn, 1f, 0.6f, new Vector2(0, 0),
                                new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), dDuralation, Delay, true, isDispose);
        }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // The component animation keeps running even after disposing has started.
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }
            if (IsDisposing == true)
            {
                return;
            }
            // Slider values are polled instead of handled through events; a thumb that is still
            // animating after release also counts as a change.
            if (SliderBrushSize.IsTouchCaptured||SliderBrushSize.TAnimation.IsAnimation)
            {
                if (BrushSizeValue != SliderBrushSize.Value)
                    SliderBrushSizeChanged();
            }
            if (SliderBrushAlpha.IsTouchCaptured || SliderBrushAlpha.TAnimation.IsAnimation)
            { 
                if (BrushAlphaValue != SliderBrushAlpha.Value)
                    SliderBrushAlphaChanged();
            }
            if (SliderHardness.IsTouchCaptured || SliderHardness.TAnimation.IsAnimation)
            { 
                if (HardnessValue != SliderHardness.Value)
                    SliderHardnessChanged();
            }
            // Touches are only handled once per new touch frame from LoaddedEffects; otherwise
            // Update returns here.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            { return; }
            TCollection = LoaddedEffects.TCollection;
            // Only in settings mode, with no brush preview shown and touches allowed, does a touch
            // leave the settings.
            if (ImageMaskView.IsShowBrushSize == false && IsDontTouch == false && TCollection.Count > 0 && ImageMaskView.PaintMode == PaintModes.Settings)
            {
                // Brush size is the top slider, so a touch more than a margin above it lies
                // outside every slider and switches back to the last tool.
                if (TCollection[0].Position.Y < SliderBrushSize.Rectf.Y - PlatformSpec.ItemsMargin)
                {
                    SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
                    return;
                }
            }
        }
        private void Slider_TouchCaptureFinished(object sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = false;
        }

        private void Slider_TouchCaptureStarted(object sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = true;
        }
        void SliderBrushSizeChanged()
        {
            BrushSizeValue = SliderBrushSize.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }
        void SliderBrushAlphaChanged()
        {
            // The float value is truncated, e.g. 42.9 becomes 42.
            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            ImageMaskView.SetBrushAlpha(BrushAlphaValue);
        }
        void SliderHardnessChanged()
        {
            HardnessValue = SliderHardness.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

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
        /// Leaving settings hides the sliders before the new mode is applied; entering settings
        /// keeps LastSelectedIndex unchanged.
        /// </summary>
        void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            if (e.Index != 3 && e.LastIndex == 3)
            {
                SettingCloseAnimation();
            }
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
        /// Resets the mask result to black and asks the mask view to redo its layout on its next
        /// draw; in demo mode it also flags the demo as finished.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            { this.IsDemoFinished = true; }
            ImageMaskView.ClearResult(Color.Black);
            ImageMaskView.IsUpdateLayoutInDraw = true;
        }
        /// <summary>
        /// Discards the result before starting the close sequence.
        /// </summary>
        void CancelButton_Clicked(object sender, EventArgs e)
        {
            ImageMaskView.ClearResult(Color.Black);
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }
        /// <summary>
        /// Saves the mask result before starting the close sequence.
        /// </summary>
        void OkButton_Clicked(object sender, EventArgs e)
        {
            ImageMaskView.SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
        }
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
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
        /// Removes this component from the game and releases its animations and the point and
        /// lookup textures. The source texture and the filtered render target are not disposed
        /// here.
        /// </summary>
        public void Unload()
        {
            this.Enabled = false;
            this.Visible = false;
            Game.Components.Remove(this);
            if (TransformAnimation != null)
                TransformAnimation.Unload();
            if (ScaleAnimation != null)
                ScaleAnimation.Unload();
            Text2dPoint.Dispose(); Text2dPoint = null;
            Text2DLookUp.Dispose(); Text2DLookUp = null;
            this.Dispose();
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
