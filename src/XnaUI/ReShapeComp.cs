/*
 * Interactive image editor for a render-target image with four modes: pan, warp by dragging, bloat
 * or pinch a region, and swirl a region. It also offers pinch-zoom, undo, a before/after view, and
 * slide-in/fade animations. Update reads touch input, converts screen positions to source-pixel
 * coordinates, and turns them into shader parameters and deferred-render flags. Draw consumes
 * those flags first. It renders the source through a shader into RT2dEff, copies the result back
 * into the source on commit, and composes the visible area into RT2dControl. During a gesture or
 * open effect session, Draw instead shades the clipped source straight to the screen each frame.
 * Committed edits are kept as UndoValue entries and replayed from an untouched backup to undo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using SharedClasses;
using XNAAnimation;

namespace XnaUI
{
    /// <summary>
    /// Runs as a DrawableGameComponent and adds its own buttons, switch and sliders to
    /// Game.Components. It leaves the game through Unload, reached when the close fade or a
    /// disposing matrix animation ends. The constructor's source texture must really be a
    /// RenderTarget2D, because StartOver, the effect commits and SaveResult cast it and draw into
    /// it.
    /// </summary>
    public class ReShapeComp : DrawableGameComponent
    {
        #region Variables

        SpriteBatch SBatch;

        /// <summary>
        /// Composed picture of the image area, sized to ImageBgRectf. UpdateLayout redraws it, and
        /// Draw blits it at Rectf_Location whenever no live preview is running.
        /// </summary>
        RenderTarget2D RT2dControl;
        /// <summary>
        /// Working result at source resolution. Every effect render writes the shaded source here,
        /// and a commit copies it back into Text2DSource so the next edit builds on it.
        /// </summary>
        RenderTarget2D RT2dEff;
        /// <summary>
        /// Copy of the source as it was at construction. StartOver, undo replay and the
        /// before/after view read it, and nothing draws into it after CloneTextures.
        /// </summary>
        RenderTarget2D RT2dSourceBackup;
        Texture2D Rt2dIndicator;
        /// <summary>
        /// Blurred background strip from the toolbar top to the screen bottom. The live-preview
        /// paths draw it at BgPos after the image, so the toolbar area is repainted over the scaled
        /// image.
        /// </summary>
        RenderTarget2D Rt2dBgClip;

        Texture2D Text2DSource = null;
        Texture2D Text2DFade;
        Texture2D Text2DPoint;
        /// <summary>
        /// Selection frame for bloat and swirl. Its Position is stored relative to SpritePos, so it
        /// follows pans and has SpritePos added back when drawn. Its scaled size sets the effect
        /// radius in SetPinchSwirlEffectValues.
        /// </summary>
        Text2d SelectedText2d;
        Text2d Text2DLTArrow;
        Text2d Text2DRTArrow;
        Text2d Text2DLBArrow;
        Text2d Text2DRBArrow;
        Text2d text2d_Mouse;

        Effect EffLine;
        Effect EffWarp;
        Effect EffPinchBloat;
        Effect EffSwirl;
        Effect EffFade;
        Effect EffCircleOutline;

        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }
        UIButtonView BtnBeforeAfter;
        UIButtonView BtnUndo;
        UIButtonView BtnEffOk;
        UIButtonView BtnEffCancel;

        UISwitchView SwitchFuncButtons;

        UIRulerSlider RulerSliderPinch;
        UIRulerSlider RulerSliderSwirl;

        /// <summary>
        /// Length of the slide-in animations; the slide-out animations in
        /// ShowPinchAndSwirlComponents and HidePinchAndSwirlComponents use half of it.
        /// </summary>
        float Duralation = 1;
        float IndicatorScale;
        Vector2 IndicatorOrigin;

        /// <summary>
        /// Active mode, in the order of the switch titles: 0 move, 1 reshape, 2 bloat, 3 swirl. The
        /// branches in Update, HandleInput, the effect buttons and the show/hide methods all key
        /// off these numbers, so the title order must not change without them.
        /// </summary>
        int SwitchFuncButtonIndex = 1;

        /// <summary>
        /// Rectf.Location and ItemsRectf.Location cached after the layout has been scaled to
        /// pixels; Draw and the preview methods place everything relative to these.
        /// </summary>
        Vector2 Rectf_Location;
        Vector2 ItemsRectf_Location;

        Vector2 OriginSource;
        /// <summary>
        /// Committed edits in the order they were made. ApplyUndo drops the last one and replays
        /// the rest over the restored backup.
        /// </summary>
        List<UndoValue> LstUndoValues = new List<UndoValue>();
        /// <summary>
        /// Entry being filled for the next commit. SetPinchSwirlEffectValues writes the shader
        /// values into it, and a commit adds it to the list and replaces it with a fresh instance
        /// so later writes do not alter the stored entry.
        /// </summary>
        UndoValue UndoValues = new UndoValue();

        TouchCollection TCollection;
        TouchLocation TouchLoc;
        TouchLocation PrevLoc;
        DragModes DragMode = DragModes.Null;
        Sizef WindowSize;
        Vector2 ScreenCenter;
        /// <summary>
        /// Longest allowed warp drag in source pixels. LoadContent sets it to a fifth of the
        /// shorter source side.
        /// </summary>
        float MaxRange;
        /// <summary>
        /// Extra zoom applied on top of SpriteScale. LoadContent sets it to 1, which makes AddPos
        /// zero, but every screen/source conversion still multiplies and offsets by both.
        /// </summary>
        float AddScale;
        Vector2 AddPos;
        float Delay;
        float Fade = 1;
        Vector2 SpritePos;
        Rectanglef ImageBgRectf;
        /// <summary>
        /// In reshape mode StartPos and EndPos are the warp anchor and target in source pixels. In
        /// bloat and swirl modes DragStarted overwrites StartPos with a screen position that
        /// FrameScaleRotate measures drags from.
        /// </summary>
        Vector2 StartPos = Vector2.Zero;
        Vector2 EndPos = Vector2.Zero;
        Vector2 StartScale = Vector2.Zero;
        /// <summary>
        /// Top of the toolbar row in unscaled layout units. It is multiplied by PlatformSpec.Scale
        /// wherever it is combined with the pixel rectangles.
        /// </summary>
        float ComponentsStartY;

        /// <summary>
        /// Ruler values remembered per mode, so that switching back to bloat or swirl restores the
        /// slider position. Clean resets PinchValue to PinchStartValue.
        /// </summary>
        float PinchStartValue = 25;
        float PinchValue = 25;
        float SwirlValue = 25;


        Sizef SourceSize;

        /// <summary>
        /// Number of the last touch snapshot taken from LoaddedEffects. Update reads input only
        /// when that number changes, so each snapshot is handled once even if Update runs more
        /// often.
        /// </summary>
        int TCollectionIndex = -1;

        /// <summary>
        /// IsMultiTouchStarted is cleared as soon as no finger is down.
        /// IsMultiTouchStartedCurrentTouchSesion is cleared only when a captured touch ends, so
        /// lifting the last finger of a pinch-zoom does not also drop a bloat or swirl selection.
        /// </summary>
        bool IsMultiTouchStarted;
        bool _isPinchStarted;
        bool _isSwirlStarted;

        XNAAnimation.Vector4Animation V4AnimationForResize;
        XNAAnimation.FloatAnimation FAnimationForFade;

        /// <summary>
        /// In demo mode the OK button never slides in, and the cancel button stays out of the
        /// effect panel swaps until IsDemoFinished is set (Clean sets it).
        /// </summary>
        public bool IsDemoFinished;
        public bool IsDemo;

        /// <summary>
        /// Transform applied to this component's own SpriteBatch while IsComponentAnimation is
        /// true; ComponentAnimation rebuilds it on each Update.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;
        /// <summary>
        /// When true, Unload also disposes the source texture; otherwise the caller keeps ownership
        /// of it.
        /// </summary>
        public bool IsDisposeSourceAfterUnload;
        public Color ControlBgColor;
        public Color BgColor;
        public Color ScaleArrowColor;
        public Color ScaleFrameColor;
        /// <summary>
        /// UpdateImageScale overwrites MinScale with the fit-to-area scale. MaxScale is a
        /// multiplier on it, so pinch zoom is held within MinScale to MinScale * MaxScale.
        /// </summary>
        public float MinScale;
        public float MaxScale;
        /// <summary>
        /// Extra size added around the scaled selection when placing the corner arrows and the
        /// outline box.
        /// </summary>
        public float FrameDistance;

        Vector2 BgPos;
        XNAAnimation.Vector2Animation TransformAnimation;
        XNAAnimation.FloatAnimation ScaleAnimation;
        /// <summary>
        /// Set by SetMatrixAnimation and acted on by ComponentAnimation once the transform
        /// animation stops.
        /// </summary>
        bool IsHide;
        bool IsDispose;
        bool IsMultiTouchStartedCurrentTouchSesion;

        /// <summary>
        /// The setter acts only on a real change, so repeated assignments are harmless. Turning it
        /// on shows the before/after button, swaps the toolbar for the slider panel and starts the
        /// per-frame pinch preview. Turning it off swaps the panel back but leaves the preview flag
        /// to the caller.
        /// </summary>
        bool IsPinchStarted
        {
            get { return _isPinchStarted; }
            set
            {
                if (value != _isPinchStarted)
                {
                    _isPinchStarted = value;
                    if (_isPinchStarted == true)
                    {
                        BtnBeforeAfter.Visible = true;
                        BtnBeforeAfter.Enabled = true;
                        ShowPinchAndSwirlComponents();
                        IsFastRenderPinchEffectInDraw = true;
                    }
                    else
                    {
                        HidePinchAndSwirlComponents();
                    }
                }
            }
        }
        /// <summary>
        /// Same behaviour as IsPinchStarted, but it starts the swirl preview instead.
        /// </summary>
        bool IsSwirlStarted
        {
            get { return _isSwirlStarted; }
            set
            {
                if (value != _isSwirlStarted)
                {
                    _isSwirlStarted = value;
                    if (_isSwirlStarted == true)
                    {
                        BtnBeforeAfter.Visible = true;
                        BtnBeforeAfter.Enabled = true;
                        ShowPinchAndSwirlComponents();
                        IsFastRenderSwirlEffectInDraw = true;
                    }
                    else
                    {
                        HidePinchAndSwirlComponents();
                    }
                }
            }
        }

        #endregion

        #region Get Set Properties

        public bool IsDisposing { get; private set; }
        private bool _IsDontTouch;

        /// <summary>
        /// Setting it to true also drops any touch capture. While it is true, Update ignores
        /// touches.
        /// </summary>
        public bool IsDontTouch
        {
            get { return _IsDontTouch; }
            set
            {
                _IsDontTouch = value;
                if (_IsDontTouch == true)
                {
                    IsTouchCaptured = false;
                }
            }
        }

        /// <summary>
        /// True from a touch that starts inside the image area until that touch is released. While
        /// it is true, later frames of the touch are handled even if the finger leaves the area.
        /// </summary>
        public bool IsTouchCaptured { get; private set; }

        public Rectanglef Rectf { get; private set; }

        public Rectanglef ItemsRectf { get; private set; }

        /// <summary>
        /// Scale at which the image exactly fills the area's width (height for the next property).
        /// CheckDrawableArea compares SpriteScale with these values to decide whether to keep the
        /// image inside the area or keep the area covered.
        /// </summary>
        public float FullScreenScaleWidth { get; private set; }

        public float FullScreenScaleHeight { get; private set; }

        /// <summary>
        /// Image size in pixels at the fit scale MinScale.
        /// </summary>
        public float FullScreenScaledWidth { get; private set; }

        public float FullScreenScaledHeight { get; private set; }

        /// <summary>
        /// Last pinch-zoom factor, forced to 1 whenever the zoom limit was hit.
        /// </summary>
        public float ScaleFactor { get; private set; }

        public float SpriteScale { get; private set; }

        /// <summary>
        /// These flags are set by input and button handlers. Draw runs and clears each one before
        /// drawing, because the work they trigger switches render targets.
        /// </summary>
        public bool IsUpdatePinchEffectInDraw { get; private set; }

        public bool IsUpdateSwirlEffectInDraw { get; private set; }

        public bool IsUpdateLayoutInDraw { get; private set; }

        public bool IsUpdateWarpEffectInDraw { get; private set; }

        public bool IsStartOverInDraw { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// rect is in unscaled layout units; LoadComponents later scales it by PlatformSpec.Scale.
        /// The source must already hold the image, because CloneTextures copies it right away.
        /// </summary>
        public ReShapeComp(Game game, Rectanglef rect, ref Texture2D text2DSource)
            : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
            CloneTextures();
        }
        /// <summary>
        /// Runs before LoadContent has fetched this component's SBatch, so it draws with the shared
        /// LoaddedEffects device and batch. Both copies start identical to the source.
        /// </summary>
        private void CloneTextures()
        {
            RT2dSourceBackup = XnaHelper.CreateRenderTarget(LoaddedEffects.GraphicsDevice, Text2DSource.Width, Text2DSource.Height);
            RT2dEff = XnaHelper.CreateRenderTarget(LoaddedEffects.GraphicsDevice, Text2DSource.Width, Text2DSource.Height);

            LoaddedEffects.GraphicsDevice.SetRenderTarget(RT2dSourceBackup);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);
            LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            LoaddedEffects.SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
            LoaddedEffects.SBatch.End();

            LoaddedEffects.GraphicsDevice.SetRenderTarget(RT2dEff);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);
            LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            LoaddedEffects.SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
            LoaddedEffects.SBatch.End();

            // Restores the back buffer so that later drawing reaches the screen again.
            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        #endregion

        #region Load Base Resources

        /// <summary>
        /// Order matters here. LoadComponents must run before ImageBgRectf is computed, because it
        /// sets ItemsRectf and ComponentsStartY. ImageBgRectf must exist before RT2dControl,
        /// ScreenCenter and the fit scale. Padding, ScaleFrameColor, IsDemo and
        /// IsInitWithFadeAnimation must be set before this runs.
        /// </summary>
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            #region Render Targets Rectanglular

            //1x1 Point Texture
            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DPoint.SetData(new int[] { unchecked((int)0xFFFFFFFF) });

            //1x1 Transparent Texture
            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DFade.SetData(new int[] { 0 });

            // The fade effect is driven in Draw through its Progress parameter, with Text2DFade as
            // the transition texture.
            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1.0f);

            // The line effect draws the warp guide line in the live reshape preview; its points
            // are overwritten every preview frame.
            EffLine = LoaddedEffects.TiltShift;
            EffLine.Parameters["lineColor"].SetValue(PlatformSpec.UIThumbColor.ToVector3());
            EffLine.Parameters["width"].SetValue(0f);
            EffLine.Parameters["point1"].SetValue(Vector2.Zero);
            EffLine.Parameters["point2"].SetValue(Vector2.One);

            EffWarp = LoaddedEffects.ReShape;

            EffCircleOutline = LoaddedEffects.CircleOutline;

            #endregion

            #region Source Texture and Render Target

            // The thickness is a start value; DrawText2d recomputes it from the border size on
            // each outlined draw.
            EffCircleOutline.Parameters["Thickness"].SetValue(0.04f);
            EffCircleOutline.Parameters["Zoom"].SetValue(1.0f);
            EffCircleOutline.Parameters["Alpha"].SetValue(1.0f);

            // ScaleFrameColor is read only here, so changes made after LoadContent do not reach
            // the outline color.
            Vector3 colorOutline = new Vector3(ScaleFrameColor.R / 255f, ScaleFrameColor.G / 255f, ScaleFrameColor.B / 255f);
            EffCircleOutline.Parameters["Color"].SetValue(colorOutline);

            EffPinchBloat = LoaddedEffects.Pinch_Bloat;

            EffSwirl = LoaddedEffects.Swirl;

            OriginSource = new Vector2(Text2DSource.Width / 2f, Text2DSource.Height / 2f);

            XnaHelper.LoadTexture(out Rt2dIndicator, "Content/ScaleFrame/ScaleFrame.png");
            // Divides PlatformSpec.ScaleSFrameSize by the larger side of the indicator texture, so
            // the drawn marker size does not depend on the texture's resolution.
            IndicatorScale = PlatformSpec.ScaleSFrameSize / Math.Max(Rt2dIndicator.Width, Rt2dIndicator.Height);
            IndicatorOrigin = new Vector2(Rt2dIndicator.Width / 2f, Rt2dIndicator.Height / 2f);

            // Example: a 1000x800 source gives 800 / 5 = 160, so a warp target can sit at most 160
            // source pixels from its anchor.
            MaxRange = Math.Min(Text2DSource.Width, Text2DSource.Height) / 5f;

            #endregion

            LoadComponents();

            // The image area runs from the padded top down to one margin above the toolbar.
            // ItemsRectf and Rectf are already in pixels here, while ComponentsStartY is not, so
            // only it is scaled. Example: Scale 2, toolbar row at 700, margin 10, Rectf.Y 0 gives
            // a height of (700 - 10) * 2 = 1380.
            ImageBgRectf = new Rectanglef((float)ItemsRectf.X, (float)ItemsRectf.Y, Rectf.Width, (float)(((ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale) - Rectf.Y));

            // Sized to the image area rather than the whole control, so the toolbar row is not
            // part of the composed picture.
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height);

            LoadBgClip();

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
            WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);
            ScreenCenter = new Vector2((float)(ImageBgRectf.Width / 2f + ImageBgRectf.X), (float)(ImageBgRectf.Height / 2f + ImageBgRectf.Y));

            SourceSize = new Sizef(Text2DSource.Width, Text2DSource.Height);

            // Sets MinScale, the full-screen scales, SpriteScale and a centred SpritePos for the
            // whole source.
            UpdateImageScale(SourceSize, ImageBgRectf);

            AddScale = 1;
            // With AddScale at 1 both terms are SourceSize minus itself, so AddPos starts at zero.
            AddPos = new Vector2((SourceSize.Width - SourceSize.Width * AddScale) / 2f, (SourceSize.Height - SourceSize.Height * AddScale) / 2f);
            AddPos *= SpriteScale;

            // Only the end of the close fade leads to Unload; see FAnimationForFade_Finished.
            FAnimationForFade = new XNAAnimation.FloatAnimation();
            FAnimationForFade.Finished += FAnimationForFade_Finished;

            V4AnimationForResize = new XNAAnimation.Vector4Animation();

            LoadText2ds();

            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;
            // Starts in reshape mode, index 1, which is also the field's initial value.
            SwitchFuncButtons.SetSelectedIndex(SwitchFuncButtonIndex);


            // Computed once here so that the first live preview already has a valid clip
            // rectangle.
            CalcSourceRect();

            if (IsInitWithFadeAnimation == true)
                FadeOpenAnimation();

            base.LoadContent();
        }

        /// <summary>
        /// Builds the toolbar in unscaled units, registers every control with the game, then scales
        /// Rectf and ItemsRectf to pixels. The effect buttons, rulers, undo and before/after
        /// controls start hidden and disabled until an edit or effect session shows them.
        /// </summary>
        void LoadComponents()
        {
            //Padding
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            float ItemHeight = PlatformSpec.PanelHeight;
            float ItemsMargin = PlatformSpec.ItemsMargin;
            float ItemCornerRadius = PlatformSpec.ItemsCornerRadius;

            // The toolbar row sits one item height plus two margins above the padded bottom.
            // Example: padded bottom 800, margin 10, item height 60 gives 800 - (20 + 60) = 720.
            ComponentsStartY = (ItemsRectf.Y + ItemsRectf.Height) - ((ItemsMargin * 2f) + ItemHeight);

            // The cancel button is pulled left by half its height times the corner radius.
            var btncancelrect = new Rectanglef(ItemsRectf.X + -ItemHeight / 2f * ItemCornerRadius, ComponentsStartY, ItemHeight, ItemHeight);

            CancelButton = new UIButtonView(Game, btncancelrect, SwitchModes.IconOnly, "Content/ComponentIcons/Cancel.png")
            {
                IsBackButton = true,
                CornerRadius = ItemCornerRadius,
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
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            // The draw orders put all controls above this component; the before/after button, at
            // 300, is drawn above all of them.
            CancelButton.DrawOrder = 101;
            Game.Components.Add(CancelButton);

            CancelButton.Clicked += CancelButton_Clicked;

            var btnokRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - ItemHeight, ComponentsStartY, ItemHeight, ItemHeight);

            OkButton = new UIButtonView(Game, btnokRect, SwitchModes.IconOnly, "Content/ComponentIcons/Ok.png")
            {
                CornerRadius = ItemCornerRadius,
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
            OkButton.Enabled = false;
            OkButton.Visible = false;
            OkButton.DrawOrder = 102;
            Game.Components.Add(OkButton);

            OkButton.Clicked += OkButton_Clicked;



            List<string> titles = new List<string> {
            Strings.GetString("Move"),
            Strings.GetString("ReShape"),
            Strings.GetString("Bloat"),
            Strings.GetString("Swirl"),};
            List<string> titlesicons = new List<string> {
            "Content/ComponentIcons/MultiTouch.png",
            "Content/ComponentIcons/ReShape.png",
            "Content/ComponentIcons/Bloat.png",
            "Content/ComponentIcons/Swirl_1.png",};
            // One item height of switch width per mode title.
            float SwitchWidth = titles.Count * ItemHeight;

            // Centres the switch together with the undo button: the group width is the switch plus
            // one item height plus two margins.
            var switchrect = new Rectanglef(ItemsRectf.X + (float)(ItemsRectf.Width / 2f) - (SwitchWidth + ItemHeight + (ItemsMargin * 2f)) / 2f, ComponentsStartY, SwitchWidth, ItemHeight);
            SwitchFuncButtons = new UISwitchView(Game, switchrect, titles, titlesicons)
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
            SwitchFuncButtons.DrawOrder = 103;
            Game.Components.Add(SwitchFuncButtons);


            // UndoWidth is half of the gap between the switch's right edge and the OK button, so
            // the undo button is centred in that gap.
            float UndoPos = switchrect.X + switchrect.Width, UndoWidth = (btnokRect.X - UndoPos) / 2f;
            var btnundorect = new Rectanglef(UndoPos + (UndoWidth - ItemHeight / 2f), ComponentsStartY, ItemHeight, ItemHeight);
            BtnUndo = new UIButtonView(Game, btnundorect, SwitchModes.IconOnly, "Content/ComponentIcons/Undo.png", null, ButtonContentModes.Normal, Strings.GetString("Undo"))
            {
                BlockMultiTouchDuralation = 0.05f,
                CornerRadius = ItemCornerRadius,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            BtnUndo.Initialize();
            BtnUndo.DrawOrder = 102;
            Game.Components.Add(BtnUndo);

            BtnUndo.Clicked += UndoButton_Clicked;

            BtnUndo.Visible = false;
            BtnUndo.Enabled = false;

            // The rulers span from the switch's left edge to the undo button's left edge, filling
            // the same space in the toolbar.
            float SliderWidth = btnundorect.X - switchrect.X;
            var rulerrect = new Rectanglef(ItemsRectf.X + (float)(ItemsRectf.Width / 2f) - (SliderWidth + ItemHeight * 2f + (ItemsMargin * 2f)) / 2f, ComponentsStartY, SliderWidth, ItemHeight);
            List<string> rulerlabels = new List<string>();
            // Labels -100 through 100 give 201 entries, so an entry's index is its value plus 100.
            for (int i = -100; i < 101; i++)
                rulerlabels.Add(i.ToString());

            // The starting index 100 + PinchStartValue lands on the label for PinchStartValue
            // (index 125 for the default 25). SwitchFuncButtons_ItemSelected restores positions
            // with the same plus-100 offset.
            RulerSliderPinch = new UIRulerSlider(Game, rulerrect, rulerlabels, "Content/ComponentIcons/Pinch.png", "Content/ComponentIcons/Bloat.png", 100 + (int)PinchStartValue)
            {
                FullText = "1",
                TextCenter = 1,
                BorderThickness = 1 * PlatformSpec.Scale,
                CornerRadius = 0.7f,
                MaxDuralation = 1.5f,
                LoadingAnimMaxDuralation = 0.7f,
                IconMargin = 8 * PlatformSpec.Scale,
                RulerLineWidth = 1 * PlatformSpec.Scale,
                IconScale = 0.7f,
                ItemLeftMargin = 0 * PlatformSpec.Scale,
                Padding = new Margin(0, 0, 3, 3, PlatformSpec.Scale),
                ItemSize = new Sizef(rulerrect.Width / 31.5f, rulerrect.Height / 1.65f, PlatformSpec.Scale),
                SliderSelectMode = SliderSelectModes.OnlyAnimationNear,
                GradientColor = Color.Black,
                BorderColor = PlatformSpec.UIBorderColor,
                ControlBgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                RulerColor = PlatformSpec.UITextColor,
                CenterIndicatorColor = Color.Red,
            };
            RulerSliderPinch.Initialize();
            RulerSliderPinch.DrawOrder = 106;
            Game.Components.Add(RulerSliderPinch);

            RulerSliderPinch.Visible = false;
            RulerSliderPinch.Enabled = false;

            // Same rectangle as the pinch ruler. The two rulers overlap and only the one for the
            // active mode is slid in.
            rulerrect = new Rectanglef(ItemsRectf.X + (float)(ItemsRectf.Width / 2f) - (SliderWidth + ItemHeight * 2f + (ItemsMargin * 2f)) / 2f, ComponentsStartY, SliderWidth, ItemHeight);
            // Index 150 corresponds to the label 50.
            RulerSliderSwirl = new UIRulerSlider(Game, rulerrect, rulerlabels, "Content/ComponentIcons/Swirl_1.png", "Content/ComponentIcons/Swirl_2.png", 150)
            {
                FullText = "1",
                TextCenter = 1,
                BorderThickness = 1 * PlatformSpec.Scale,
                CornerRadius = 0.7f,
                MaxDuralation = 1.5f,
                LoadingAnimMaxDuralation = 0.7f,
                IconMargin = 8 * PlatformSpec.Scale,
                RulerLineWidth = 1 * PlatformSpec.Scale,
                IconScale = 0.7f,
                ItemLeftMargin = 0 * PlatformSpec.Scale,
                Padding = new Margin(0, 0, 3, 3, PlatformSpec.Scale),
                ItemSize = new Sizef(rulerrect.Width / 31.5f, rulerrect.Height / 1.65f, PlatformSpec.Scale),
                SliderSelectMode = SliderSelectModes.OnlyAnimationNear,
                GradientColor = Color.Black,
                BorderColor = PlatformSpec.UIBorderColor,
                ControlBgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                RulerColor = PlatformSpec.UITextColor,
                CenterIndicatorColor = Color.Red,
            };
            RulerSliderSwirl.Initialize();
            RulerSliderSwirl.DrawOrder = 107;
            Game.Components.Add(RulerSliderSwirl);

            RulerSliderSwirl.Visible = false;
            RulerSliderSwirl.Enabled = false;

            // The effect cancel and OK buttons sit just right of the ruler, one margin apart.
            var btneffcancelrect = new Rectanglef(rulerrect.X + rulerrect.Width + ItemsMargin, ComponentsStartY, ItemHeight, ItemHeight);
            BtnEffCancel = new UIButtonView(Game, btneffcancelrect, SwitchModes.IconOnly, "Content/ComponentIcons/Cancel.png")
            {
                IsBackButton = true,
                BlockMultiTouchDuralation = 0.3f,
                CornerRadius = 1,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIBackButtonColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            BtnEffCancel.Initialize();
            BtnEffCancel.DrawOrder = 104;
            Game.Components.Add(BtnEffCancel);

            BtnEffCancel.Clicked += BtnEffCancel_Clicked;

            BtnEffCancel.Visible = false;
            BtnEffCancel.Enabled = false;

            var btneffokrect = new Rectanglef(btneffcancelrect.X + btneffcancelrect.Width + ItemsMargin, ComponentsStartY, ItemHeight, ItemHeight);
            BtnEffOk = new UIButtonView(Game, btneffokrect, SwitchModes.IconOnly, "Content/ComponentIcons/Ok.png")
            {
                BlockMultiTouchDuralation = 0.3f,
                CornerRadius = 1,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UINextButtonColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            BtnEffOk.Initialize();
            BtnEffOk.DrawOrder = 105;
            Game.Components.Add(BtnEffOk);

            BtnEffOk.Clicked += BtnEffOk_Clicked;

            BtnEffOk.Visible = false;
            BtnEffOk.Enabled = false;

            // Top-right corner of the control, one margin in from the edge. Rectf is still
            // unscaled at this point.
            var beforeafterrect = new Rectanglef(Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin), Rectf.Y + PlatformSpec.ItemsMargin, PlatformSpec.BeforeAfterButtonSize, PlatformSpec.BeforeAfterButtonSize);
            BtnBeforeAfter = new UIButtonView(Game, beforeafterrect, SwitchModes.IconOnly, "Content/ComponentIcons/BeforeAfter.png")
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

            BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCaptureStarted;
            BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCaptureFinished;

            BtnBeforeAfter.DrawOrder = 300;
            BtnBeforeAfter.Visible = false;
            BtnBeforeAfter.Enabled = false;

            // Makes the first Draw compose RT2dControl.
            IsUpdateLayoutInDraw = true;

            // From here on Rectf and ItemsRectf are in pixels; GetRectf divides back to layout
            // units.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            // Runs during LoadContent, so IsDemo must already be set for the OK button to be
            // skipped.
            ComponentOpenAnimation();
        }

        /// <summary>
        /// Renders the part of the blurred background that lies under the toolbar, from the toolbar
        /// top in pixels to the bottom of the screen.
        /// </summary>
        void LoadBgClip()
        {
            // The top is rounded up so the strip starts on a whole pixel row, matching its integer
            // render-target height.
            float startY = (float)Math.Ceiling((ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale);

            float bgsizewidth = PlatformSpec.RealResolution.Width;
            float bgsizeheight = PlatformSpec.RealResolution.Height - startY;
            // Stretches the blurred texture to the full screen resolution.
            Vector2 bgscale = new Vector2(PlatformSpec.RealResolution.Width / BGComp.Text2dBlur.Width, PlatformSpec.RealResolution.Height / BGComp.Text2dBlur.Height);

            BgPos = new Vector2(0, startY);

            Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)bgsizewidth, (int)bgsizeheight);

            GraphicsDevice.SetRenderTarget(Rt2dBgClip);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            // Drawing at -BgPos shifts the stretched background up, so the target holds only the
            // rows from startY downward. Drawing the target back at BgPos lines it up with the
            // full-screen background.
            SBatch.Draw(BGComp.Text2dBlur, -BgPos, null, Color.White, 0, Vector2.Zero, bgscale, SpriteEffects.None, 0);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        void LoadText2ds()
        {
            float scale = PlatformSpec.ScaleFrameSize;

            Text2DLTArrow = XnaHelper.CreateText2d("Content/ScaleFrame/LT_1.png", scale, ScreenCenter);
            Text2DRTArrow = XnaHelper.CreateText2d("Content/ScaleFrame/RT_1.png", scale, ScreenCenter);

            Text2DLBArrow = XnaHelper.CreateText2d("Content/ScaleFrame/LB_1.png", scale, ScreenCenter);
            Text2DRBArrow = XnaHelper.CreateText2d("Content/ScaleFrame/RB_1.png", scale, ScreenCenter);

            text2d_Mouse = XnaHelper.CreateText2d("Content/ComponentIcons/1x1.png", scale, new Vector2(0, 0));



            #region Load Demo Text2d


            // Example: a fitted image of 800x600 gives w = 600 and a frame size of 150. The
            // further arguments are 600 / 20 = 30 and 800 / 2 = 400.
            float w = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight);
            var h = w / 4f;

            Vector2 Position = ScreenCenter;

            SelectedText2d = XnaHelper.CreateText2d("Content/ComponentIcons/1x1.png", h, Position, 0, Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20f, Math.Max(FullScreenScaledWidth, FullScreenScaledHeight) / 2f);

            #endregion
        }

        /// <summary>
        /// Slides the switch, OK and cancel up from the bottom edge of the screen while scaling
        /// them from 0 to 1.
        /// </summary>
        void ComponentOpenAnimation()
        {
            SwitchFuncButtons.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);
            if (IsDemo == false)
            {
                OkButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }
            CancelButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }
        /// <summary>
        /// Slides the toolbar out and fades this component out. Controls that are not visible at
        /// this point are unloaded at once instead of being animated. The matrix animations pass
        /// isDispose, so each control removes itself when its slide ends, and the close fade then
        /// unloads this component.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float duralation = 0.4f;

            SwitchFuncButtons.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), duralation, Delay, true, true);
            if (IsDemo == false)
            {
                OkButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), duralation, Delay, true, true);
            }
            else
            {
                OkButton.Unload();
            }
            CancelButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), duralation, Delay, true, true);
            // The undo and before/after buttons are on screen only when edits exist, so only then
            // do they get a slide-out.
            if (LstUndoValues.Count > 0)
            {
                BtnBeforeAfter.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnBeforeAfter.Rectf.Y), duralation, Delay, true, true);
                BtnUndo.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnUndo.Rectf.Y), duralation, Delay, true, true);
            }
            else
            {
                BtnBeforeAfter.Unload();
                BtnUndo.Unload();
            }
            BtnEffOk.Unload();
            BtnEffCancel.Unload();
            RulerSliderPinch.Unload();
            RulerSliderSwirl.Unload();

            FadeCloseAnimation();
        }

        /// <summary>
        /// Swaps the main toolbar for the effect panel: OK, cancel, undo and the switch slide down
        /// and hide without being disposed. The ruler for the active mode and the effect OK/cancel
        /// buttons slide up.
        /// </summary>
        void ShowPinchAndSwirlComponents()
        {
            if (IsDemo == false)
            {
                OkButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Duralation / 2f, Delay, true, false);
            }
            if (IsDemo == false || IsDemoFinished == true)
            {
                CancelButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Duralation / 2f, Delay, true, false);
            }
            if (LstUndoValues.Count > 0)
            {
                BtnUndo.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnUndo.Rectf.Y), Duralation / 2f, Delay, true, false);
            }
            SwitchFuncButtons.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Duralation / 2f, Delay, true, false);

            // Only modes 2 and 3 have a ruler; any other mode shows just the effect buttons.
            if (SwitchFuncButtonIndex == 2)
                RulerSliderPinch.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderPinch.Rectf.Y), Vector2.Zero, Duralation, Delay);
            else if (SwitchFuncButtonIndex == 3)
                RulerSliderSwirl.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderSwirl.Rectf.Y), Vector2.Zero, Duralation, Delay);

            BtnEffOk.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnEffOk.Rectf.Y), Vector2.Zero, Duralation, Delay);
            BtnEffCancel.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnEffCancel.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }
        /// <summary>
        /// Reverses ShowPinchAndSwirlComponents: the ruler and effect buttons slide out, and the
        /// switch, undo (when there is history), cancel and OK slide back in under the same demo
        /// rules.
        /// </summary>
        void HidePinchAndSwirlComponents()
        {
            if (SwitchFuncButtonIndex == 2)
                RulerSliderPinch.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderPinch.Rectf.Y), Duralation / 2f, Delay, true, false);
            else if (SwitchFuncButtonIndex == 3)
                RulerSliderSwirl.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderSwirl.Rectf.Y), Duralation / 2f, Delay, true, false);

            BtnEffOk.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnEffOk.Rectf.Y), Duralation / 2f, Delay, true, false);
            BtnEffCancel.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnEffCancel.Rectf.Y), Duralation / 2f, Delay, true, false);

            SwitchFuncButtons.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);
            if (LstUndoValues.Count > 0)
            {
                BtnUndo.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnUndo.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }

            if (IsDemo == false || IsDemoFinished == true)
            {
                CancelButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }
            if (IsDemo == false)
            {
                OkButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }
        }
        #endregion

        /// <summary>
        /// Commits the open bloat or swirl. The preview flags are dropped first so that Draw takes
        /// the plain path, and the deferred update renders the effect, records an undo entry and
        /// copies the result into the source. Clearing the started flags then swaps the panel back.
        /// </summary>
        private void BtnEffOk_Clicked(object sender, EventArgs e)
        {
            IsFastRenderPinchEffectInDraw = false;
            IsFastRenderSwirlEffectInDraw = false;

            RulerSliderPinch.TAnimation.Stop();
            RulerSliderSwirl.TAnimation.Stop();
            // The arguments mean updateEffect = true, clear = false, addtoUndoList = true: render
            // with the shader, store the entry, then copy into the source.
            if (SwitchFuncButtonIndex == 2)
            {
                UpdatePinchEffect(true, false, true);
                IsPinchStarted = false;
                IsSwirlStarted = false;

                IsUpdateLayoutInDraw = true;
            }
            else if (SwitchFuncButtonIndex == 3)
            {
                UpdateSwirlEffect(true, false, true);
                IsPinchStarted = false;
                IsSwirlStarted = false;

                IsUpdateLayoutInDraw = true;
            }

        }
        /// <summary>
        /// Discards the open bloat or swirl. With clear set, the deferred update renders the source
        /// without the shader, adds no undo entry and rewrites the source with itself. The undo and
        /// before/after buttons are then matched to the history that remains.
        /// </summary>
        private void BtnEffCancel_Clicked(object sender, EventArgs e)
        {
            IsFastRenderPinchEffectInDraw = false;
            IsFastRenderSwirlEffectInDraw = false;

            RulerSliderPinch.TAnimation.Stop();
            RulerSliderSwirl.TAnimation.Stop();
            if (SwitchFuncButtonIndex == 2)
            {
                // The arguments mean updateEffect = true, clear = true, addtoUndoList = true: no
                // shader and no undo entry.
                UpdatePinchEffect(true, true, true);
                IsPinchStarted = false;
                IsSwirlStarted = false;

                IsUpdateLayoutInDraw = true;

            }
            else if (SwitchFuncButtonIndex == 3)
            {
                UpdateSwirlEffect(true, true, true);
                IsSwirlStarted = false;
                IsSwirlStarted = false;

                IsUpdateLayoutInDraw = true;
            }
            if (LstUndoValues.Count > 0)
            {
                BtnBeforeAfter.Visible = true;
                BtnBeforeAfter.Enabled = true;
                BtnUndo.Visible = true;
                BtnUndo.Enabled = true;
            }
            else
            {
                BtnBeforeAfter.Visible = false;
                BtnBeforeAfter.Enabled = false;
                BtnUndo.Visible = false;
                BtnUndo.Enabled = false;
            }
            bool isForceExit = false;
            // A back-key event that asks to force an exit also cancels the whole component, not
            // just the effect.
            SystemBackKeyPressed args = e as SystemBackKeyPressed;
            if (args != null)
                isForceExit = args.IsForceExit;

            if (isForceExit == true)
                CancelButton.FireButtonClicked(false);
        }
        /// <summary>
        /// Undoes the last edit, then shows the undo and before/after buttons only if history
        /// remains, and asks Draw to recompose.
        /// </summary>
        private void UndoButton_Clicked(object sender, EventArgs e)
        {
            if (LstUndoValues.Count > 0)
                ApplyUndo();

            if (LstUndoValues.Count > 0)
            {
                BtnBeforeAfter.Visible = true;
                BtnBeforeAfter.Enabled = true;
                BtnUndo.Visible = true;
                BtnUndo.Enabled = true;
            }
            else
            {
                BtnBeforeAfter.Visible = false;
                BtnBeforeAfter.Enabled = false;
                BtnUndo.Visible = false;
                BtnUndo.Enabled = false;
            }

            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Rebuilds the image from scratch: restores the source from the backup, drops the last
        /// entry, and re-renders each remaining entry in order. Each replay renders immediately
        /// rather than through the Draw flags, and copies its result back so the next entry builds
        /// on it. Replays never add undo entries. StartPos and EndPos are left holding the last
        /// replayed warp.
        /// </summary>
        private void ApplyUndo()
        {
            StartOver();
            LstUndoValues.RemoveAt(LstUndoValues.Count - 1);
            foreach (var v in LstUndoValues)
            {
                if (v.FuncSwitchIndex == 1)
                {
                    StartPos = v.ReShapePoint_1;
                    EndPos = v.ReShapePoint_2;

                    // With updating on and undo recording off, the replay writes into the source
                    // without adding a duplicate entry.
                    IsWarpEffectUpdate = true;
                    IsWarpEffectAddtoUndoList = false;
                    UpdateWarpEffect();
                }
                else if (v.FuncSwitchIndex == 2)
                {
                    // Bloat and swirl entries restore the exact shader values recorded at commit,
                    // instead of recomputing them from the current selection.
                    EffPinchBloat.Parameters["Center"].SetValue(v.Center);
                    EffPinchBloat.Parameters["Strength"].SetValue(v.Strength);
                    EffPinchBloat.Parameters["Radius"].SetValue(v.Radius);
                    EffPinchBloat.Parameters["WAspectRatio"].SetValue(v.WAspectRatio);
                    EffPinchBloat.Parameters["HAspectRatio"].SetValue(v.HAspectRatio);

                    IsPinchEffectUpdate = true;
                    IsPinchEffectClear = false;
                    IsPinchEffectAddtoUndoList = false;
                    UpdatePinchEffect();
                }
                else if (v.FuncSwitchIndex == 3)
                {
                    EffSwirl.Parameters["Center"].SetValue(v.Center);
                    EffSwirl.Parameters["Strength"].SetValue(v.Strength);
                    EffSwirl.Parameters["Radius"].SetValue(v.Radius);
                    EffSwirl.Parameters["WAspectRatio"].SetValue(v.WAspectRatio);
                    EffSwirl.Parameters["HAspectRatio"].SetValue(v.HAspectRatio);

                    IsSwirlEffectUpdate = true;
                    IsSwirlEffectClear = false;
                    IsSwirlEffectAddtoUndoList = false;
                    UpdateSwirlEffect();
                }
            }
        }

        /// <summary>
        /// Resets the editing state from outside. It restores the source from the backup on the
        /// next Draw, clears history, resets the pinch value and returns to reshape mode. In demo
        /// mode it also marks the demo as finished, which lets the cancel button take part in the
        /// panel swaps.
        /// </summary>
        public void Clean()
        {
            if (IsDemo == true)
                IsDemoFinished = true;

            IsStartOverInDraw = true;

            LstUndoValues.Clear();
            BtnBeforeAfter.Visible = false;
            BtnBeforeAfter.Enabled = false;
            BtnUndo.Visible = false;
            BtnUndo.Enabled = false;

            IsUpdateLayoutInDraw = true;

            PinchValue = PinchStartValue;


            SwitchFuncButtons.SetSelectedIndex(1);
        }

        /// <summary>
        /// Restores the original image immediately, forgets all edits and starts the close
        /// animation. Unsubscribing keeps a second click during the slide-out from running this
        /// again.
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            StartOver();
            LstUndoValues.Clear();
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();


        }
        /// <summary>
        /// Writes the current result into the source before closing. Unsubscribing keeps a second
        /// click from repeating the save and close.
        /// </summary>
        private void OkButton_Clicked(object sender, EventArgs e)
        {
            SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();


        }

        /// <summary>
        /// While the before/after button is held, UpdateLayout draws the unedited image; requesting
        /// a relayout when the press starts and ends switches between the two views.
        /// </summary>
        private void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {
            if (IsFastRenderPinchEffectInDraw == false || IsFastRenderSwirlEffectInDraw == false || IsFastRenderWarpEffectInDraw == false)
            {
                IsUpdateLayoutInDraw = true;
            }
        }

        private void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
        {
            if (IsFastRenderPinchEffectInDraw == false || IsFastRenderSwirlEffectInDraw == false || IsFastRenderWarpEffectInDraw == false)
            {
                IsUpdateLayoutInDraw = true;
            }

            IsUpdateLayoutInDraw = true;
        }


        /// <summary>
        /// Derives the bloat and swirl shader parameters from the selection frame, sets them on
        /// both effects, and copies them into the pending undo entry. It runs on every live-preview
        /// frame and just before each deferred bloat or swirl render, so the entry always holds the
        /// latest values.
        /// </summary>
        private void SetPinchSwirlEffectValues()
        {
            Vector2 spritePos = GetSpriteTouchPos(SelectedText2d.Position);
            // The centre is normalised to the source size. Example: a selection at source pixel
            // (500, 400) on a 1000x800 source gives (0.5, 0.5).
            Vector2 center = new Vector2(spritePos.X / SourceSize.Width, spritePos.Y / SourceSize.Height);

            float strength = RulerSliderPinch.Value / 100f;
            float strength2 = RulerSliderSwirl.Value / 100f;
            float baseSize = Math.Min(Text2DSource.Width, Text2DSource.Height);

            // The frame's drawn size divided by the display scale gives its size in source pixels.
            Sizef radiusScale = new Sizef((SelectedText2d.Rect.Width * SelectedText2d.Scale.X / (SpriteScale * AddScale)), (SelectedText2d.Rect.Height * SelectedText2d.Scale.Y) / (SpriteScale * AddScale));
            float WAspectRatio = radiusScale.Width / radiusScale.Height;
            float HAspectRatio = (float)Text2DSource.Width / (float)Text2DSource.Height;

            float radius = 0;
            float radius1 = 0;

            // In both branches the result equals radiusScale.Height.
            if (radiusScale.Width < radiusScale.Height)
                radius = Math.Max(radiusScale.Width, radiusScale.Height);
            else
                radius = Math.Min(radiusScale.Width, radiusScale.Height);

            // Landscape sources divide by 1.5 times the source aspect ratio, others by 1.5.
            // Example: a 300-pixel height on a 1000x800 source gives 300 / (1.25 * 1.5) = 160.
            if (Text2DSource.Width > Text2DSource.Height)
                radius /= HAspectRatio * 1.5f;
            else
                radius /= 1.5f;

            // Normalised by the shorter source side; continuing the example, 160 / 800 = 0.2.
            radius1 = radius / baseSize;

            EffPinchBloat.Parameters["Center"].SetValue(center);
            EffPinchBloat.Parameters["Strength"].SetValue(strength);
            EffPinchBloat.Parameters["Radius"].SetValue(radius1);
            EffPinchBloat.Parameters["WAspectRatio"].SetValue(WAspectRatio);
            EffPinchBloat.Parameters["HAspectRatio"].SetValue(HAspectRatio);

            EffSwirl.Parameters["Center"].SetValue(center);
            EffSwirl.Parameters["Strength"].SetValue(strength2);
            EffSwirl.Parameters["Radius"].SetValue(radius1);
            EffSwirl.Parameters["WAspectRatio"].SetValue(WAspectRatio);
            EffSwirl.Parameters["HAspectRatio"].SetValue(HAspectRatio);

            UndoValues.Center = center;
            // The entry stores the strength of the ruler for the active mode.
            if (SwitchFuncButtonIndex == 2)
                UndoValues.Strength = strength;
            else
                UndoValues.Strength = strength2;
            UndoValues.Radius = radius1;
            UndoValues.WAspectRatio = WAspectRatio;
            UndoValues.HAspectRatio = HAspectRatio;
        }
        /// <summary>
        /// Stores the moving ruler's value in the slot for the active mode, so it is restored the
        /// next time that mode is selected.
        /// </summary>
        private void RulerSliderPinchChanged()
        {
            if (SwitchFuncButtonIndex == 2)
                PinchValue = RulerSliderPinch.Value;
            else if (SwitchFuncButtonIndex == 3)
                SwirlValue = RulerSliderSwirl.Value;
        }

        /// <summary>
        /// Remembers the selected mode and puts the matching ruler back at its saved value, using
        /// the plus-100 offset of the label list.
        /// </summary>
        void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            SwitchFuncButtonIndex = e.Index;
            switch (e.Index)
            {
                case 2:
                    RulerSliderPinch.SelectValue(PinchValue + 100);
                    break;
                case 3:
                    RulerSliderSwirl.SelectValue(SwirlValue + 100);
                    break;
            }
        }

        #region Extra In Out Animations

        /// <summary>
        /// rectf is in unscaled layout units. The immediate path rebuilds the pixel rectangles and
        /// RT2dControl, then refits the image, which resets the zoom and centres it. The animated
        /// path interpolates over 0.5 from the current rectangle, and Update calls the immediate
        /// path with each interpolated value.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
        {
            if (animated == false)
            {
                Rectf = rectf.Scale(PlatformSpec.Scale);
                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

                // ComponentsStartY is not recomputed, so the bottom of the image area stays at the
                // toolbar row laid out in LoadComponents.
                ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);
                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height);

                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;

                // Refitting sets SpriteScale back to MinScale and recentres SpritePos, so any zoom
                // or pan is lost.
                UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);

                IsUpdateLayoutInDraw = true;
            }
            else
            {
                // The animation starts from GetRectf, the current rectangle converted back to
                // layout units, so both ends are in the same units.
                Rectanglef temprect = GetRectf();
                V4AnimationForResize.Init(new Vector4(temprect.X, temprect.Y, temprect.Width, temprect.Height),
                    new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height), XNAAnimation.Linear.EaseNone, 0.5f);
            }
        }


        /// <summary>
        /// Runs Fade from 1 to 0. Draw shows RT2dControl through the fade effect until the
        /// animation stops.
        /// </summary>
        public void FadeOpenAnimation()
        {
            Visible = true;
            Enabled = true;

            FAnimationForFade.Init(1, 0, XNAAnimation.Linear.EaseNone, FadeAnimDuralation);
        }
        /// <summary>
        /// Marks the component as disposing, which makes Update stop handling input and
        /// SetMatrixAnimation ignore new requests. It then runs Fade from 0 to 1.
        /// </summary>
        public void FadeCloseAnimation()
        {
            Enabled = true;
            IsDisposing = true;

            FAnimationForFade.Init(0, 1, XNAAnimation.Linear.EaseNone, FadeAnimDuralation);
        }

        /// <summary>
        /// The open fade ends at 0 and the close fade at 1, so only the end of a close fade passes
        /// this test and unloads the component.
        /// </summary>
        private void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            if (Fade > 0.5f)
                Unload();
        }


        /// <summary>
        /// Converts the pixel rectangle back into the unscaled units that ReSize expects.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Inset of the items area from Rectf, in layout units. LoadComponents reads it, so it must
        /// be set before LoadContent.
        /// </summary>
        public Margin Padding;

        #region Component Open/Close Animations


        /// <summary>
        /// Starts a scale-and-slide animation of this component. Requests are ignored once
        /// disposing has begun, and a request with isDispose starts that state. Each call replaces
        /// the previous animations. Their end is handled in ComponentAnimation, which hides and/or
        /// unloads the component as requested.
        /// </summary>
        public void SetMatrixAnimation(XNAAnimation.AnimationFunction sAnimFunc, XNAAnimation.AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing == true)
                return;

            if (isDispose == true)
                IsDisposing = true;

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
        /// Advances the animations and rebuilds MatrixComponentAnimation. When the transform
        /// animation stops, it clears IsComponentAnimation and applies the pending hide or unload.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation == true)
            {
                float scale = 0;

                // Once the scale animation stops running, scale stays 0 and the else branch
                // applies the translation alone.
                if (ScaleAnimation.IsAnimation == true)
                    scale = ScaleAnimation.Update(gameTime);

                if (scale != 0)
                {
                    Vector2 tr = TransformAnimation.Update(gameTime);

                    // Scales about the top centre of Rectf, then adds the animated offset.
                    // Example: Rectf at X 0, Y 100, width 200, with scale 0.5, moves the point
                    // (200, 100) to (100, 0), then (50, 0), then back to (150, 100).
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2f), -Rectf.Y, 0)) *
                        Matrix.CreateScale(new Vector3(scale, scale, 1)) * Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2f, Rectf.Y, 0)) * Matrix.CreateTranslation(new Vector3(tr.X, tr.Y, 0));
                }
                else
                {
                    Vector2 v2 = TransformAnimation.Update(gameTime);

                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(v2, 1));
                }
            }
            else
            {
                IsComponentAnimation = false;

                if (IsHide == true)
                {
                    Enabled = false;
                    Visible = false;
                }

                if (IsDispose == true)
                    Unload();
            }
        }
        #endregion

        #endregion



        #region Update/Draw

        /// <summary>
        /// Advances the open/close and fade animations on every call, then stops if disposing.
        /// Otherwise it applies a running resize, syncs the ruler values, and handles each new
        /// touch snapshot. Touch start, end and movement are classified first, then dispatched to
        /// the active mode.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            #region Animations and GUI Updates

            if (IsComponentAnimation == true)
                ComponentAnimation(gameTime);

            if (FAnimationForFade.IsAnimation == true)
                Fade = FAnimationForFade.Update(gameTime);


            // After a close has started, only the animations keep running, so input can no longer
            // change the image.
            if (IsDisposing == true)
                return;


            #region Animations


            if (V4AnimationForResize.IsAnimation == true)
            {
                Vector4 rect = V4AnimationForResize.Update(gameTime);
                ReSize(new Rectanglef(rect.X, rect.Y, rect.Z, rect.W));
            }


            #endregion


            #region GUI


            // A ruler counts as changing while it is touched or still animating toward a value.
            bool isPinchTouchCaptured = RulerSliderPinch.IsTouchCaptured || RulerSliderPinch.TAnimation.IsAnimation;
            bool isSwirlTouchCaptured = RulerSliderSwirl.IsTouchCaptured || RulerSliderSwirl.TAnimation.IsAnimation;
            if ((isPinchTouchCaptured == true && PinchValue != RulerSliderPinch.Value) ||
                (isSwirlTouchCaptured == true && SwirlValue != RulerSliderSwirl.Value))
            {
                RulerSliderPinchChanged();
            }



            #endregion

            #region Input

            // Touch handling runs only when LoaddedEffects has published a new snapshot; otherwise
            // Update returns here.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
                TCollectionIndex = LoaddedEffects.TCollectionIndex;


            else
                return;

            TCollection = LoaddedEffects.TCollection;



            // With no finger down the capture ends. Two or more fingers set both multi-touch flags
            // for the rest of the gesture.
            if (TCollection.Count == 0)
            {
                IsTouchCaptured = false;
                IsMultiTouchStarted = false;
            }
            else if (TCollection.Count > 1)
            {
                IsMultiTouchStarted = true;
                IsMultiTouchStartedCurrentTouchSesion = true;
            }

            // Ignore the frame if nothing is touched, input is blocked, the before/after button is
            // held, or a new touch starts outside the image area. Once captured, a touch keeps
            // being handled outside the area.
            if (TCollection.Count == 0 || IsDontTouch == true || BtnBeforeAfter.IsTouchCaptured == true || (IsTouchCaptured == false && ImageBgRectf.Contains(TCollection[0].Position) == false))
                return;

            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();

            // A touch with no previous location is in its first frame. An end counts only for a
            // captured touch, and movement only for a captured touch whose previous state was
            // pressed or moved.
            bool TouchStarted = TouchLoc.TryGetPreviousLocation(out PrevLoc) == false;
            bool TouchEnded = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;


            bool TouchMoved = TouchStarted == false && TouchEnded == false && (IsTouchCaptured) &&
                (PrevLoc.State == TouchLocationState.Moved || PrevLoc.State == TouchLocationState.Pressed);


            if (TouchStarted == true)
            {
                // Sets the warp anchor and target to the touch point in source pixels, so a tap
                // without movement gives a zero-length warp.
                StartPos = EndPos = GetSpriteTouchPos();

                BtnBeforeAfter.Visible = false;
                BtnBeforeAfter.Enabled = false;


                IsTouchCaptured = true;
            }
            // At release the live warp preview stops, the before/after button comes back when
            // there is something to compare, and the mode decides what is committed. The view is
            // recomposed in every case.
            if (TouchEnded == true)
            {
                IsFastRenderWarpEffectInDraw = false;

                IsTouchCaptured = false;
                if (LstUndoValues.Count > 0 || IsPinchStarted == true || IsSwirlStarted == true)
                {
                    BtnBeforeAfter.Visible = true;
                    BtnBeforeAfter.Enabled = true;
                }

                if (SwitchFuncButtonIndex == 1)
                {
                    // A gesture that used two fingers collapses the warp to zero length and is
                    // neither committed nor recorded. A one-finger warp is both committed and
                    // recorded.
                    if (IsMultiTouchStarted == true)
                        EndPos = StartPos;

                    UpdateWarpEffect(!IsMultiTouchStarted, !IsMultiTouchStarted);
                }
                else if (IsMultiTouchStartedCurrentTouchSesion == false && IsPinchStarted == false && SwitchFuncButtonIndex == 2)
                {
                    // A single tap in bloat or swirl mode with no open session drops the frame at
                    // the tap, stored relative to SpritePos. It opens the session and schedules a
                    // preview render that does not yet touch the source or the history.
                    SelectedText2d.Position = TouchLoc.Position - SpritePos;
                    IsPinchStarted = true;
                    UpdatePinchEffect(false, false, true);
                }
                else if (IsMultiTouchStartedCurrentTouchSesion == false && IsSwirlStarted == false && SwitchFuncButtonIndex == 3)
                {
                    SelectedText2d.Position = TouchLoc.Position - SpritePos;
                    IsSwirlStarted = true;
                    UpdateSwirlEffect(false, false, true);
                }
                IsUpdateLayoutInDraw = true;
                IsMultiTouchStartedCurrentTouchSesion = false;
            }

            if (SwitchFuncButtonIndex == 2 || SwitchFuncButtonIndex == 3)
            {

                if (IsMultiTouchStarted == false)
                {
                    if (TouchStarted == true)
                        DragStarted();
                    else if (TCollection.Count < 2 & TouchMoved == true)
                    {
                        text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - SpritePos.X, TouchLoc.Position.Y - SpritePos.Y);
                    }
                }
            }


            // Moves are handled for every frame of a multi-touch gesture, even without a
            // single-finger move, so pinch-zoom keeps working.
            if (TouchMoved == true || IsMultiTouchStarted == true)
                HandleInput();




            #endregion

            #endregion

            base.Update(gameTime);
        }

        /// <summary>
        /// Records the frame's scale and the screen touch point as the reference for
        /// FrameScaleRotate, then decides which part of the frame is being dragged.
        /// </summary>
        private void DragStarted()
        {
            StartScale = SelectedText2d.Scale;

            StartPos = TouchLoc.Position;
            text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - SpritePos.X, TouchLoc.Position.Y - SpritePos.Y);

            CheckDragMode();
        }

        /// <summary>
        /// The frame body is tested before the corners, so a corner arrow is chosen only where it
        /// lies outside the body. A touch that hits nothing falls back to dragging the frame.
        /// </summary>
        private void CheckDragMode()
        {
            if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, SelectedText2d, false))
                DragMode = DragModes.Texture;
            else if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, Text2DLBArrow, false))
                DragMode = DragModes.LB;
            else if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, Text2DLTArrow, false))
                DragMode = DragModes.LT;
            else if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, Text2DRBArrow, false))
                DragMode = DragModes.RB;
            else if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, Text2DRTArrow, false))
                DragMode = DragModes.RT;
            else
                DragMode = DragModes.Texture;
        }

        /// <summary>
        /// Turns finger movement into zoom, pan, warp or frame edits. Two moving fingers with
        /// previous locations form a pinch; one forms a drag. Zoom and pan end in
        /// CheckDrawableArea. Warp and frame edits return early and only switch on the matching
        /// live preview.
        /// </summary>
        private void HandleInput()
        {
            var TCollection = LoaddedEffects.TCollection;

            bool methodAvaliable = false;
            GestureType gestureType = GestureType.None;

            int firstFingerCount = 0;
            // Counts only fingers in the Moved state, so a stationary second finger turns a pinch
            // into a one-finger drag count.
            for (int i = 0; i < TCollection.Count; i++)
            {
                if (TCollection[i].State == TouchLocationState.Moved)
                {
                    firstFingerCount++;
                }
            }

            TouchLocation prevPoint1 = new TouchLocation();
            TouchLocation prevPoint2 = new TouchLocation();

            Vector2 point1 = Vector2.Zero;
            Vector2 point2 = Vector2.Zero;

            Vector2 delta1 = Vector2.Zero;
            Vector2 delta2 = Vector2.Zero;

            if (firstFingerCount == 2) //pinch zoom
            {
                bool b1 = TCollection[0].TryGetPreviousLocation(out prevPoint1);
                bool b2 = TCollection[1].TryGetPreviousLocation(out prevPoint2);
                if (b1 == true && b2 == true)
                {
                    point1 = TCollection[0].Position;
                    point2 = TCollection[1].Position;

                    delta1 = point1 - prevPoint1.Position;
                    delta2 = point2 - prevPoint2.Position;

                    methodAvaliable = true;
                    gestureType = GestureType.Pinch;
                }
            }
            else if (firstFingerCount == 1)
            {
                bool b1 = TCollection[0].TryGetPreviousLocation(out prevPoint1);
                if (b1 == true)
                {
                    point1 = TCollection[0].Position;
                    delta1 = point1 - prevPoint1.Position;

                    methodAvaliable = true;
                    gestureType = GestureType.FreeDrag;
                }
            }

            if (methodAvaliable == true)
            {
                // Pinch-zoom works in every mode but only after multi-touch has started. Positions
                // are made relative to Rectf before computing the zoom.
                if (IsMultiTouchStarted == true && gestureType == GestureType.Pinch)//Pinch
                {
                    var pScale = SpriteScale;

                    Vector2 spriteRelativePos = new Vector2(-Rectf.X, -Rectf.Y);
                    ScaleFactor = PinchZoom.GetScaleFactor(point1 + spriteRelativePos, point2 + spriteRelativePos, delta1, delta2);

                    // When a limit is hit, the scale snaps to it and the factor becomes 1.
                    // Example: SpriteScale 0.6, MinScale 0.5 and a factor of 0.8 would give 0.48,
                    // so the scale snaps to 0.5.
                    if (SpriteScale * ScaleFactor < MinScale)
                    {
                        SpriteScale = MinScale;
                        ScaleFactor = 1;
                    }
                    else
                    {
                        if (SpriteScale * ScaleFactor > (MinScale * MaxScale))
                        {
                            SpriteScale = MinScale * MaxScale;
                            ScaleFactor = 1;
                        }
                    }

                    // The translation is computed with the factor after clamping, so a snapped
                    // zoom does not also shift the image as if it had zoomed.
                    Vector2 translationDelta = PinchZoom.GetTranslationDelta(point1 + spriteRelativePos, point2 + spriteRelativePos, delta1, delta2, SpritePos, ScaleFactor);
                    SpriteScale *= ScaleFactor;

                    if (SpriteScale != pScale)
                        ApplyZoom(pScale, SpriteScale);

                    // ApplyZoom has just scaled the frame by the zoom ratio. Outside a session
                    // this divides that size change back out when the factor was not clamped, so
                    // only the frame's position follows the zoom.
                    if (IsPinchStarted == false && IsSwirlStarted == false)
                        SelectedText2d.Scale /= ScaleFactor;

                    SpritePos += translationDelta;
                }
                else if (gestureType == GestureType.FreeDrag && IsMultiTouchStarted == false)//FreeDrag
                {

                    // Move mode pans the image by the raw finger delta; CheckDrawableArea then
                    // pulls it back into range.
                    if (SwitchFuncButtonIndex == 0)
                    {
                        #region SpritePos Move
                        SpritePos = SpritePos + delta1;
                        #endregion
                    }
                    else if (SwitchFuncButtonIndex == 1)
                    {
                        #region Effect Move
                        // The screen delta is converted to source pixels by dividing by the
                        // display scale. Example: at a scale of 0.5, a 10-pixel finger move shifts
                        // EndPos by 20.
                        float scale = (SpriteScale * AddScale);
                        Vector2 d = delta1 / scale;
                        EndPos += d;

                        PointToPoint p = new PointToPoint(StartPos, EndPos);
                        // Keeps the target within MaxRange of the anchor, along the same
                        // direction.
                        if (p.Distance > MaxRange)
                        {
                            EndPos = p.GetPointAngle(MaxRange, p.Rad);
                        }
                        IsFastRenderWarpEffectInDraw = true;
                        return;
                        #endregion
                    }
                    else if (IsPinchStarted == true || IsSwirlStarted == true)
                    {
                        #region SelectedText2d Rotate Scale

                        // In a bloat or swirl session the body drags the frame, and any corner
                        // resizes it through FrameScaleRotate.
                        switch (DragMode)
                        {
                            case DragModes.Texture:
                                SelectedText2d.Position = SelectedText2d.Position + delta1;
                                break;
                            case DragModes.LT:
                                FrameScaleRotate();
                                break;
                            case DragModes.RT:
                                FrameScaleRotate();
                                break;
                            case DragModes.LB:
                                FrameScaleRotate();
                                break;
                            case DragModes.RB:
                                FrameScaleRotate();
                                break;
                        }

                        if (SwitchFuncButtonIndex == 2)
                            IsFastRenderPinchEffectInDraw = true;
                        else if (SwitchFuncButtonIndex == 3)
                            IsFastRenderSwirlEffectInDraw = true;

                        return;
                        #endregion
                    }
                    else
                        return;
                }

                // Reached only by pinch-zoom and move-mode panning.
                CheckDrawableArea();

            }
        }

        /// <summary>
        /// Clamps SpritePos on each axis. If the image fits on that axis it is kept inside the
        /// area; if it is larger, the area is kept fully covered. Example: area width 1000, image
        /// 1600 wide (larger than fit). SpritePos.X 100 is reset to 0. SpritePos.X -700 leaves the
        /// right edge at 900, so X moves by 100 to -600.
        /// </summary>
        private void CheckDrawableArea()
        {
            float right = SpritePos.X + (Text2DSource.Width * SpriteScale);
            if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth) SpritePos.X = 0;
            else if (right > ImageBgRectf.Width && SpriteScale <= FullScreenScaleWidth) SpritePos.X += ImageBgRectf.Width - right;

            else if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth) SpritePos.X = 0;
            else if (right < ImageBgRectf.Width && SpriteScale > FullScreenScaleWidth) SpritePos.X += ImageBgRectf.Width - right;


            float bottom = SpritePos.Y + (Text2DSource.Height * SpriteScale);
            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight) SpritePos.Y = 0;
            else if (bottom > ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight) SpritePos.Y += ImageBgRectf.Height - bottom;

            else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight) SpritePos.Y = 0;
            else if (bottom < ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight) SpritePos.Y += ImageBgRectf.Height - bottom;

            CalcSourceRect();

            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Computes the part of the source that lands in the visible area, plus where to draw it,
        /// for the live previews that draw the source directly. Offsets are in source pixels: an
        /// image scrolled left by 300 screen pixels at scale 2 starts at source x 150.
        /// </summary>
        private void CalcSourceRect()
        {
            Texture2D sTexture = Text2DSource;

            float sx, sy, sw, sh;

            sx = SpritePos.X > 0 ? 0 : -SpritePos.X / SpriteScale;
            sy = SpritePos.Y > 0 ? 0 : -SpritePos.Y / SpriteScale;
            // The size comes from Rectf divided by the scale and is capped at the texture size.
            sw = Rectf.Width / SpriteScale;
            sh = Rectf.Height / SpriteScale;

            if (sw > sTexture.Width) sw = sTexture.Width;
            if (sh > sTexture.Height) sh = sTexture.Height;

            // The start is rounded to whole source pixels, and the rounding error is added to the
            // draw position. Example: sx 150.6 rounds to 151, and the correction of 0.4 is added
            // to SpritePosSourceRect.
            float sxCeiling = (int)Math.Round(sx), syCeiling = (int)Math.Round(sy);

            float sxCorrection = sxCeiling - sx, syCorrection = syCeiling - sy;


            SourceRect = new Rectangle((int)sxCeiling,
                (int)syCeiling,
                (int)Math.Round(sw), (int)Math.Round(sh));

            // The clipped image starts at the area edge when the image is scrolled past it, and
            // otherwise at SpritePos rounded up.
            SpritePosSourceRect = new Vector2(SpritePos.X < 0 ? 0 : (int)Math.Ceiling(SpritePos.X), SpritePos.Y < 0 ? 0 : (int)Math.Ceiling(SpritePos.Y));

            SpritePosSourceRect += new Vector2(sxCorrection, syCorrection);
        }

        /// <summary>
        /// Resizes the selection frame from a corner drag; only the scale changes. The size is
        /// measured from the frame's size and the touch point at drag start, and is clamped to
        /// limits that grow with the zoom.
        /// </summary>
        private void FrameScaleRotate()
        {
            // The frame is drawn centred on its position, so it grows on both sides. Doubling the
            // offset makes the dragged corner follow the finger. Example: dragging the
            // right-bottom corner by (20, 10) turns 100x100 into 140x120.
            var p = (TouchLoc.Position - StartPos) * 2f;
            float fullscaleWidth = SpriteScale / MinScale;

            float currentWidth = SelectedText2d.Rect.Width * StartScale.X;
            float currentHeight = SelectedText2d.Rect.Height * StartScale.Y;

            float newWidth = currentWidth;
            float newHeight = currentHeight;


            switch (DragMode)
            {
                case DragModes.LT:
                    newWidth = currentWidth + -p.X;
                    newHeight = currentHeight + -p.Y;
                    break;
                case DragModes.RT:
                    newWidth = currentWidth + p.X;
                    newHeight = currentHeight + -p.Y;
                    break;
                case DragModes.LB:
                    newWidth = currentWidth + -p.X;
                    newHeight = currentHeight + p.Y;
                    break;
                case DragModes.RB:
                    newWidth = currentWidth + p.X;
                    newHeight = currentHeight + p.Y;
                    break;
            }
            // The limits are multiplied by SpriteScale / MinScale, so at twice the fit zoom the
            // frame may be twice as small or large on screen.
            float minSize = SelectedText2d.MinSize * fullscaleWidth;
            float maxSize = SelectedText2d.MaxSize * fullscaleWidth;
            if (newWidth > maxSize)
                newWidth = maxSize;
            if (newWidth < minSize)
                newWidth = minSize;
            if (newHeight > maxSize)
                newHeight = maxSize;
            if (newHeight < minSize)
                newHeight = minSize;


            float newScaleX = newWidth / SelectedText2d.Rect.Width;
            float newScaleY = newHeight / SelectedText2d.Rect.Height;

            SelectedText2d.Scale = new Vector2(newScaleX, newScaleY);

            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Scales the frame and its position about Rectf's top-left by scaleNew / scaleOld.
        /// Example: old 1, new 2, origin (10, 10) and position (110, 60): the offset (100, 50)
        /// becomes (200, 100), giving (210, 110).
        /// </summary>
        public void ApplyZoom(float scaleOld, float scaleNew)
        {
            Vector2 scale = new Vector2(1, 1) / scaleOld * scaleNew;
            SelectedText2d.Scale *= scale;

            Vector2 origin = new Vector2(Rectf.X, Rectf.Y);
            Vector2 center = SelectedText2d.Position - origin;
            SelectedText2d.Position = center * scale + origin;
        }

        /// <summary>
        /// Converts the current touch to source pixels by removing Rectf, SpritePos and AddPos and
        /// dividing by the display scale. Example: touch (310, 210), Rectf at (10, 10), SpritePos
        /// (100, 0), scale 0.5 gives (200, 200) * 2 = (400, 400).
        /// </summary>
        private Vector2 GetSpriteTouchPos()
        {
            var scale = SpriteScale * AddScale;

            var old = new Vector2(1, 1) / scale;
            var ne = 1;
            var newScale = old * ne;
            return new Vector2((TouchLoc.Position.X - Rectf.X - SpritePos.X - AddPos.X) * newScale.X, (TouchLoc.Position.Y - Rectf.Y - SpritePos.Y - AddPos.Y) * newScale.Y);
        }

        /// <summary>
        /// Same conversion for a position already stored relative to SpritePos, such as the
        /// selection frame, so SpritePos is not subtracted again.
        /// </summary>
        private Vector2 GetSpriteTouchPos(Vector2 pos)
        {
            var scale = SpriteScale * AddScale;

            var old = new Vector2(1, 1) / scale;
            var ne = 1;
            var newScale = old * ne;

            return new Vector2((pos.X - Rectf.X - AddPos.X) * newScale.X, (pos.Y - Rectf.Y - AddPos.Y) * newScale.Y);
        }

        /// <summary>
        /// Fits the image inside rectf without cropping and centres it. Example: a 2000x1000 image
        /// in a 1000x800 area gives ratios 0.5 and 0.8, so MinScale is 0.5, the fitted size
        /// 1000x500 and SpritePos (0, 150).
        /// </summary>
        private void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
        {
            var textWidth = imageSize.Width;
            var textHeight = imageSize.Height;
            var rectWidth = rectf.Width;
            var rectHeight = rectf.Height;

            MinScale = 0;
            MinScale = Math.Min(rectWidth / textWidth, rectHeight / textHeight);

            FullScreenScaleWidth = rectWidth / textWidth;
            FullScreenScaleHeight = rectHeight / textHeight;

            FullScreenScaledWidth = MinScale * textWidth;
            FullScreenScaledHeight = MinScale * textHeight;

            if (update == true)
                SpriteScale = MinScale;

            // The position is recentred even when update is false and the scale is kept.
            SpritePos = new Vector2((rectWidth - FullScreenScaledWidth) / 2f, (rectHeight - FullScreenScaledHeight) / 2f);
        }

        /// <summary>
        /// Duration of the open and close fades. It must be set before LoadContent or
        /// FadeCloseAnimation for the fades to take time.
        /// </summary>
        public float FadeAnimDuralation = 0;

        /// <summary>
        /// Runs the deferred work first, because it switches render targets and must finish before
        /// this batch begins. The order is restore, warp, swirl, pinch, then layout. Exactly one
        /// drawing path follows, and each leaves the batch ended: the fade and plain paths end it
        /// here, the preview methods end it themselves.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (Enabled == false)
                return;

            // Restoring first means a warp, swirl or pinch queued in the same frame renders from
            // the restored source.
            if (IsStartOverInDraw == true)
            {
                IsStartOverInDraw = false;
                StartOver();
            }
            if (IsUpdateWarpEffectInDraw == true)
            {
                IsUpdateWarpEffectInDraw = false;
                UpdateWarpEffect();
            }
            if (IsUpdateSwirlEffectInDraw == true)
            {
                IsUpdateSwirlEffectInDraw = false;
                SetPinchSwirlEffectValues();
                UpdateSwirlEffect();
            }
            if (IsUpdatePinchEffectInDraw == true)
            {
                IsUpdatePinchEffectInDraw = false;
                SetPinchSwirlEffectValues();
                UpdatePinchEffect();
            }
            if (IsUpdateLayoutInDraw == true)
            {
                IsUpdateLayoutInDraw = false;
                UpdateLayout();
            }



            // The open and close slide applies to this component's picture through the batch
            // transform.
            if (IsComponentAnimation == true)
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            else
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);

            // During a fade the composed picture is drawn through the transition effect with the
            // current Fade progress.
            if (FAnimationForFade.IsAnimation == true)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
                SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White);
                SBatch.End();
            }
            else if (IsFastRenderWarpEffectInDraw == true)
            {
                // Live reshape preview while a warp drag is in progress.
                UpdateWarpEffectInDraw();
            }
            else if (IsFastRenderPinchEffectInDraw == true)
            {
                // The parameters are refreshed every frame so that the preview follows the frame
                // while it is dragged or resized.
                SetPinchSwirlEffectValues();
                UpdatePinchEffectInDraw();
            }
            else if (IsFastRenderSwirlEffectInDraw == true)
            {
                SetPinchSwirlEffectValues();
                UpdateSwirlEffectInDraw();
            }
            else
            {
                // Idle path: just the composed picture.
                SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White);
                SBatch.End();
            }

            base.Draw(gameTime);
        }


        /// <summary>
        /// Paints the background strip over the toolbar area, a one-pixel marker at the frame
        /// centre, and the four corner arrows around the selection. Each uses its own untransformed
        /// batch.
        /// </summary>
        void DrawText2ds()
        {
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            SBatch.Draw(Rt2dBgClip, BgPos, null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
            SBatch.Draw(Text2DPoint, SelectedText2d.Position + new Vector2(SpritePos.X, SpritePos.Y),
               null, Color.White, 0, new Vector2(.5f, .5f), new Vector2(1, 1) * PlatformSpec.Scale, SpriteEffects.None, 0);
            SBatch.End();

            UpdateArrowPosition();

            DrawText2d(Text2DLTArrow, ScaleArrowColor, false);
            DrawText2d(Text2DRTArrow, ScaleArrowColor, false);
            DrawText2d(Text2DLBArrow, ScaleArrowColor, false);
            DrawText2d(Text2DRBArrow, ScaleArrowColor, false);
        }

        /// <summary>
        /// Makes both the working target and the source equal to the original again. The edit
        /// history is left to the caller.
        /// </summary>
        private void StartOver()
        {
            GraphicsDevice.SetRenderTarget(RT2dEff);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            SBatch.Draw(RT2dSourceBackup, Vector2.Zero, Color.White);
            SBatch.End();

            // The cast requires the source to be a render target.
            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            SBatch.Draw(RT2dSourceBackup, Vector2.Zero, Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// When true, LoadContent starts with a fade-in; it must be set before LoadContent runs.
        /// </summary>
        public bool IsInitWithFadeAnimation;

        #region WarpEffect
        /// <summary>
        /// Draw position and source clip from CalcSourceRect, used by all live previews.
        /// </summary>
        Vector2 SpritePosSourceRect;
        Rectangle SourceRect;
        bool IsFastRenderWarpEffectInDraw;
        bool IsWarpEffectUpdate = false;
        bool IsWarpEffectAddtoUndoList = false;

        /// <summary>
        /// Per-frame warp preview. It draws the clipped source through the warp shader, ends that
        /// batch, then draws the background strip, a guide line from anchor to target, and markers
        /// at both ends in screen coordinates.
        /// </summary>
        private void UpdateWarpEffectInDraw()
        {
            Vector2 p1 = new Vector2(StartPos.X / SourceSize.Width, StartPos.Y / SourceSize.Height);
            Vector2 p2 = new Vector2(EndPos.X / SourceSize.Width, EndPos.Y / SourceSize.Height);

            EffWarp.Parameters["p1"].SetValue(p1);
            EffWarp.Parameters["p2"].SetValue(p2);

            float distance2 = Vector2.Distance(StartPos, EndPos);

            // Below 3 source pixels the shader is skipped, the same threshold UpdateWarpEffect
            // uses before it records an edit.
            if (distance2 >= 3)
                EffWarp.CurrentTechnique.Passes[0].Apply();


            SBatch.Draw(Text2DSource, SpritePosSourceRect + AddPos + Rectf_Location,
                    new Rectangle?(SourceRect), Color.White, 0, Vector2.Zero,
                    SpriteScale * AddScale, SpriteEffects.None, 0);

            SBatch.End();



            // The anchor and target are converted back to screen positions with the full SpritePos
            // rather than the clipped draw position.
            Vector2 pStart = SpritePos + Rectf_Location + AddPos + StartPos * (SpriteScale * AddScale);
            Vector2 pEnd = SpritePos + Rectf_Location + AddPos + EndPos * (SpriteScale * AddScale);



            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);

            SBatch.Draw(Rt2dBgClip, BgPos, null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);

            // The line is drawn on a square of twice the anchor-to-target distance, centred on the
            // anchor, with point1 at its centre. Example: anchor (100, 100), target (130, 140):
            // distance 50, side 100, offset (30, 40), so point2 is (0.8, 0.9).
            distance2 = Vector2.Distance(pStart, pEnd) * 2.0f;
            Sizef lSize2 = new Sizef(distance2, distance2);
            Vector2 lDiffVct2 = pEnd - pStart;
            Vector2 p = new Vector2(((float)lSize2.Width / 2f + lDiffVct2.X) / lSize2.Width, ((float)lSize2.Height / 2f + lDiffVct2.Y) / lSize2.Height);


            // An edge softness of 2 pixels expressed in quad units; for a side of 100 it is 0.02.
            EffLine.Parameters["feather"].SetValue(2f / lSize2.Width);
            EffLine.Parameters["point1"].SetValue(new Vector2(0.5f, 0.5f));
            EffLine.Parameters["point2"].SetValue(p);

            EffLine.CurrentTechnique.Passes[0].Apply();


            SBatch.Draw(Text2DPoint, pStart,
            null, Color.White, 0, new Vector2(.5f, .5f), new Vector2(lSize2.Width, lSize2.Height), SpriteEffects.None, 0);

            SBatch.End();


            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            // Markers are drawn in a separate batch after the line, so the line effect does not
            // apply to them.
            SBatch.Draw(Rt2dIndicator, pStart,
                null, Color.White, 0, IndicatorOrigin, IndicatorScale, SpriteEffects.None, 0);


            SBatch.Draw(Rt2dIndicator, pEnd,
            null, Color.White, 0, IndicatorOrigin, IndicatorScale, SpriteEffects.None, 0);
            SBatch.End();



        }

        /// <summary>
        /// Renders the source through the warp shader into RT2dEff, using the current anchor and
        /// target. When updating is requested, it can record an undo entry and copies the result
        /// into the source. Without updating, RT2dEff just holds a render while the source keeps
        /// its current state.
        /// </summary>
        private void UpdateWarpEffect()
        {
            // Local copies shadow the fields, so everything below reads the values as they were
            // when the render started.
            bool IsWarpEffectUpdate = this.IsWarpEffectUpdate;
            bool IsWarpEffectAddtoUndoList = this.IsWarpEffectAddtoUndoList;
            GraphicsDevice.SetRenderTarget(RT2dEff);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, SamplerState.PointClamp, null, null, null, null);

            Vector2 p1 = new Vector2(StartPos.X / SourceSize.Width, StartPos.Y / SourceSize.Height);
            Vector2 p2 = new Vector2(EndPos.X / SourceSize.Width, EndPos.Y / SourceSize.Height);

            EffWarp.Parameters["p1"].SetValue(p1);
            EffWarp.Parameters["p2"].SetValue(p2);

            // True when the anchor and target are less than 3 source pixels apart; such a warp is
            // drawn without the shader and never recorded.
            bool IsUpoReShapePointChanged = Vector2.Distance(StartPos, EndPos) < 3;

            if (IsUpoReShapePointChanged == false)
                EffWarp.CurrentTechnique.Passes[0].Apply();

            SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            // Only a real warp with recording requested adds an undo entry and shows the undo and
            // before/after buttons. Committing still copies RT2dEff into the source when nothing
            // is recorded.
            if (IsWarpEffectUpdate == true)
            {
                if (IsWarpEffectAddtoUndoList == true && IsUpoReShapePointChanged == false)
                {
                    BtnBeforeAfter.Visible = true;
                    BtnBeforeAfter.Enabled = true;
                    BtnUndo.Visible = true;
                    BtnUndo.Enabled = true;

                    UndoValues.FuncSwitchIndex = SwitchFuncButtonIndex;
                    UndoValues.ReShapePoint_1 = StartPos;
                    UndoValues.ReShapePoint_2 = EndPos;
                    LstUndoValues.Add(UndoValues);
                    UndoValues = new UndoValue();
                }

                // Writing back makes the next warp start from this result instead of the previous
                // state.
                GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
                GraphicsDevice.Clear(Color.Transparent);

                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, SamplerState.PointClamp, null, null, null, null);
                SBatch.Draw(RT2dEff, Vector2.Zero, Color.White);
                SBatch.End();

                GraphicsDevice.SetRenderTarget(null);
            }


        }
        /// <summary>
        /// Queues a warp render for the next Draw with the given commit and record options.
        /// </summary>
        private void UpdateWarpEffect(bool updateEffect, bool addtoUndoList)
        {
            IsUpdateWarpEffectInDraw = true;
            this.IsWarpEffectUpdate = updateEffect;
            this.IsWarpEffectAddtoUndoList = addtoUndoList;
        }

        #endregion

        #region Pinch Effect
        bool IsFastRenderPinchEffectInDraw;
        bool IsPinchEffectUpdate = false;
        bool IsPinchEffectClear = false;
        bool IsPinchEffectAddtoUndoList = false;

        /// <summary>
        /// Per-frame bloat preview. The shader is skipped while the before/after button is held so
        /// the source shows unchanged, and the selection frame is drawn on top.
        /// </summary>
        private void UpdatePinchEffectInDraw()
        {
            if (BtnBeforeAfter.IsTouchCaptured == false)
                EffPinchBloat.CurrentTechnique.Passes[0].Apply();

            SBatch.Draw(Text2DSource, SpritePosSourceRect + AddPos + Rectf_Location,
                        new Rectangle?(SourceRect), Color.White, 0, Vector2.Zero,
                        SpriteScale * AddScale, SpriteEffects.None, 0);

            SBatch.End();
            DrawText2ds();
        }

        /// <summary>
        /// Renders the source through the bloat shader into RT2dEff, or without it when clearing.
        /// When updating, it may record an entry and copies the result into the source. The shader
        /// parameters and the entry's values come from SetPinchSwirlEffectValues, which Draw calls
        /// just before this.
        /// </summary>
        private void UpdatePinchEffect()
        {
            bool IsPinchEffectUpdate = this.IsPinchEffectUpdate;
            bool IsPinchEffectClear = this.IsPinchEffectClear;
            bool IsPinchEffectAddtoUndoList = this.IsPinchEffectAddtoUndoList;
            GraphicsDevice.SetRenderTarget(RT2dEff);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, SamplerState.PointClamp, null, null, null, null);
            if (IsPinchEffectClear == false)
                EffPinchBloat.CurrentTechnique.Passes[0].Apply();

            SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            if (IsPinchEffectUpdate == true)
            {
                // A cleared render is never recorded, so cancelling an effect leaves the history
                // unchanged.
                if (IsPinchEffectAddtoUndoList == true && IsPinchEffectClear == false)
                {
                    BtnBeforeAfter.Visible = true;
                    BtnBeforeAfter.Enabled = true;
                    BtnUndo.Visible = true;
                    BtnUndo.Enabled = true;

                    UndoValues.FuncSwitchIndex = SwitchFuncButtonIndex;
                    LstUndoValues.Add(UndoValues);
                    UndoValues = new UndoValue();
                }

                GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
                GraphicsDevice.Clear(Color.Transparent);

                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, SamplerState.PointClamp, null, null, null, null);
                SBatch.Draw(RT2dEff, Vector2.Zero, Color.White);
                SBatch.End();

                GraphicsDevice.SetRenderTarget(null);
            }

        }
        /// <summary>
        /// Queues a bloat render for the next Draw with the given commit, clear and record options.
        /// </summary>
        private void UpdatePinchEffect(bool updateEffect, bool clear, bool addtoUndoList)
        {
            IsUpdatePinchEffectInDraw = true;
            this.IsPinchEffectUpdate = updateEffect;
            this.IsPinchEffectClear = clear;
            this.IsPinchEffectAddtoUndoList = addtoUndoList;
        }

        #endregion

        #region Swirl

        bool IsFastRenderSwirlEffectInDraw;
        bool IsSwirlEffectUpdate = false;
        bool IsSwirlEffectClear = false;
        bool IsSwirlEffectAddtoUndoList = false;
        /// <summary>
        /// Swirl counterpart of UpdatePinchEffectInDraw.
        /// </summary>
        private void UpdateSwirlEffectInDraw()
        {
            if (BtnBeforeAfter.IsTouchCaptured == false)
                EffSwirl.CurrentTechnique.Passes[0].Apply();

            SBatch.Draw(Text2DSource, SpritePosSourceRect + AddPos + Rectf_Location,
                        new Rectangle?(SourceRect), Color.White, 0, Vector2.Zero,
                        SpriteScale * AddScale, SpriteEffects.None, 0);

            SBatch.End();
            DrawText2ds();
        }

        /// <summary>
        /// Swirl counterpart of UpdatePinchEffect, with the same clear, record and commit
        /// behaviour.
        /// </summary>
        private void UpdateSwirlEffect()
        {
            bool IsSwirlEffectUpdate = this.IsSwirlEffectUpdate;
            bool IsSwirlEffectClear = this.IsSwirlEffectClear;
            bool IsSwirlEffectAddtoUndoList = this.IsSwirlEffectAddtoUndoList;
            GraphicsDevice.SetRenderTarget(RT2dEff);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, SamplerState.PointClamp, null, null, null, null);

            if (IsSwirlEffectClear == false)
                EffSwirl.CurrentTechnique.Passes[0].Apply();

            SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            if (IsSwirlEffectUpdate == true)
            {
                if (IsSwirlEffectAddtoUndoList == true && IsSwirlEffectClear == false)
                {
                    BtnBeforeAfter.Visible = true;
                    BtnBeforeAfter.Enabled = true;
                    BtnUndo.Visible = true;
                    BtnUndo.Enabled = true;

                    UndoValues.FuncSwitchIndex = SwitchFuncButtonIndex;
                    LstUndoValues.Add(UndoValues);
                    UndoValues = new UndoValue();
                }

                GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
                GraphicsDevice.Clear(Color.Transparent);

                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, SamplerState.PointClamp, null, null, null, null);
                SBatch.Draw(RT2dEff, Vector2.Zero, Color.White);
                SBatch.End();

                GraphicsDevice.SetRenderTarget(null);
            }
        }
        /// <summary>
        /// Queues a swirl render for the next Draw with the given commit, clear and record options.
        /// </summary>
        private void UpdateSwirlEffect(bool updateEffect, bool clear, bool addtoUndoList)
        {
            IsUpdateSwirlEffectInDraw = true;
            this.IsSwirlEffectUpdate = updateEffect;
            this.IsSwirlEffectClear = clear;
            this.IsSwirlEffectAddtoUndoList = addtoUndoList;
        }

        #endregion

        /// <summary>
        /// Composes the image area into RT2dControl at the current pan and zoom over
        /// ControlBgColor. It shows the edited result, unless the before/after button is held.
        /// </summary>
        private void UpdateLayout()
        {
            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);

            // Holding before/after during an effect session shows the source, which still lacks
            // the uncommitted effect. Outside a session it shows the original backup, so every
            // committed edit disappears.
            if (BtnBeforeAfter.IsTouchCaptured == false)
                SBatch.Draw(RT2dEff, SpritePos + AddPos, null, Color.White, 0, Vector2.Zero, SpriteScale * AddScale, SpriteEffects.None, 0);
            else if (IsPinchStarted == true || IsSwirlStarted == true)
                SBatch.Draw(Text2DSource, SpritePos + AddPos, null, Color.White, 0, Vector2.Zero, SpriteScale * AddScale, SpriteEffects.None, 0);
            else
                SBatch.Draw(RT2dSourceBackup, SpritePos + AddPos, null, Color.White, 0, Vector2.Zero, SpriteScale * AddScale, SpriteEffects.None, 0);

            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

        }

        /// <summary>
        /// With border set, draws an outline box around the sprite by stretching the one-pixel
        /// texture to the border size under the outline effect. Otherwise it draws the sprite
        /// itself. Both are offset by SpritePos, because frame positions are stored relative to it.
        /// </summary>
        private void DrawText2d(Text2d text2d, Color color, bool border = true)
        {
            if (border == true)
            {
                float borderWidth = (text2d.Texture2D.Width) * text2d.Scale.X + FrameDistance;
                float borderHeight = (text2d.Texture2D.Height) * text2d.Scale.Y + FrameDistance;
                Vector2 borderSize = new Vector2(borderWidth, borderHeight);

                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
                // Thickness is given as a fraction of the box, so 7 divided by the larger side
                // keeps the line about 7 pixels wide. Example: a 140-pixel box gives 0.05.
                EffCircleOutline.Parameters["Thickness"].SetValue(7 / Math.Max(borderWidth, borderHeight));
                EffCircleOutline.CurrentTechnique.Passes[0].Apply();
                SBatch.Draw(Text2DPoint, text2d.Position + new Vector2(SpritePos.X, SpritePos.Y),
                    null, Color.White, text2d.Rotation, new Vector2(.5f, .5f), borderSize,
                    text2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
                SBatch.End();
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
                SBatch.Draw(text2d.Texture2D, text2d.Position + new Vector2(SpritePos.X, SpritePos.Y),
                    null, color, text2d.Rotation, text2d.Origin, text2d.Scale, text2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
                SBatch.End();
            }
        }

        /// <summary>
        /// Places all four arrows at the selection's centre with its rotation and moves each to its
        /// corner through its Origin. The box is the scaled selection plus FrameDistance. Half of
        /// it, divided by the arrow scale into arrow-texture pixels and added to half the arrow
        /// texture, gives the top-left origin. The other corners mirror it against the texture
        /// width and height.
        /// </summary>
        private void UpdateArrowPosition()
        {
            Text2d v = SelectedText2d;
            var borderSize = new Vector2((v.Texture2D.Width) * v.Scale.X + FrameDistance, (v.Texture2D.Height) * v.Scale.Y + FrameDistance);

            var diff = new Vector2(borderSize.X / 2, borderSize.Y / 2);
            // Dividing by the arrow's scale is needed because Origin is in unscaled texture pixels
            // while the box is in screen pixels.
            var origin1 = diff / Text2DLTArrow.Scale + new Vector2(Text2DLTArrow.Texture2D.Width / 2, Text2DLTArrow.Texture2D.Height / 2);
            var origin2 = new Vector2(-(origin1.X - Text2DRTArrow.Texture2D.Width), origin1.Y);
            var origin3 = new Vector2(origin1.X, -origin2.Y + Text2DLBArrow.Texture2D.Height);
            var origin4 = new Vector2(origin2.X, origin3.Y);

            var swapV2 = new Vector2(Text2DLTArrow.Texture2D.Width / 2, Text2DLTArrow.Texture2D.Height / 2);

            var temp1 = new Vector2(origin1.X, swapV2.Y);
            var temp2 = new Vector2(swapV2.X, origin3.Y);

            Text2DLTArrow.Position = v.Position;
            Text2DLTArrow.Origin = origin1;
            Text2DLTArrow.Rotation = v.Rotation;
            Text2DRTArrow.Position = v.Position;
            Text2DRTArrow.Origin = origin2;
            Text2DRTArrow.Rotation = v.Rotation;
            Text2DLBArrow.Position = v.Position;
            Text2DLBArrow.Origin = origin3;
            Text2DLBArrow.Rotation = v.Rotation;
            Text2DRBArrow.Position = v.Position;
            Text2DRBArrow.Origin = origin4;
            Text2DRBArrow.Rotation = v.Rotation;

        }

        /// <summary>
        /// Makes the source hold whatever RT2dEff holds at this moment, which becomes the
        /// component's result.
        /// </summary>
        public void SaveResult()
        {
            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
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
        /// Removes the component from the game and releases its animations, render targets,
        /// textures and frame sprites. The source is disposed only when IsDisposeSourceAfterUnload
        /// is set. The buttons, switch and rulers are not touched here; ComponentCloseAnimation
        /// unloads them or lets them remove themselves.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);

            FAnimationForFade.Unload();
            V4AnimationForResize.Unload();
            if (TransformAnimation != null)
                TransformAnimation.Unload();
            if (ScaleAnimation != null)
                ScaleAnimation.Unload();

            if (IsDisposeSourceAfterUnload == true)
            {
                Text2DSource.Dispose();
                Text2DSource = null;
            }

            RT2dSourceBackup.Dispose();
            RT2dSourceBackup = null;
            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dEff.Dispose();
            RT2dEff = null;
            if (Rt2dBgClip != null)
            {
                Rt2dBgClip.Dispose();
                Rt2dBgClip = null;
            }

            Text2DPoint.Dispose();
            Text2DPoint = null;
            Text2DFade.Dispose();
            Text2DFade = null;
            Rt2dIndicator.Dispose();
            Rt2dIndicator = null;

            Text2DLTArrow.Unload();
            Text2DLTArrow = null;
            Text2DRTArrow.Unload();
            Text2DRTArrow = null;
            Text2DLBArrow.Unload();
            Text2DLBArrow = null;
            Text2DRBArrow.Unload();
            Text2DRBArrow = null;
            text2d_Mouse.Unload();
            text2d_Mouse = null;

            SelectedText2d.Unload();
            SelectedText2d = null;


            // Ends with the component's own disposal through the base class.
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
        #endregion

        /// <summary>
        /// One committed edit, enough to replay it after a restore. Mode 1 entries use the two
        /// reshape points in source pixels. Mode 2 and 3 entries use the shader values with a
        /// normalised centre and radius.
        /// </summary>
        private class UndoValue
        {
            /// <summary>
            /// Mode in which the edit was made; ApplyUndo chooses the replay from this value.
            /// </summary>
            public int FuncSwitchIndex { get; set; }

            /// <summary>
            /// Warp anchor and target in source pixels, filled only for reshape edits.
            /// </summary>
            public Vector2 ReShapePoint_1 { get; set; }
            public Vector2 ReShapePoint_2 { get; set; }


            /// <summary>
            /// Bloat and swirl shader values as set by SetPinchSwirlEffectValues; Strength belongs
            /// to the ruler of the edit's mode.
            /// </summary>
            public Vector2 Center { get; set; }
            public float Strength { get; set; }
            public float Radius { get; set; }
            public float WAspectRatio { get; set; }
            public float HAspectRatio { get; set; }


        }
    }
}
