/*
 * Lets the user warp a photo with two GPU effects, a body-curve reshape and a pinch/bloat, by
 * panning and zooming the image, tapping to place a selection frame, resizing it by its corner
 * handles and setting strength on a ruler slider. The image data lives in four textures:
 * Text2DSource, the untouched copy RT2dSourceBackup, the effect output RT2dEff, and the composed
 * view RT2dControl. Update reads touches and the sliders and only sets request flags. Draw then
 * does the render-target work in a fixed order: restore, bake an effect, then recompose the view.
 * Each committed edit stores its shader parameters in an undo list, and undo replays that list
 * onto a fresh copy of the backup. Closing runs slide-out and fade animations, then Unload frees
 * the textures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using XNAAnimation;

namespace XnaUI
{
    /// <summary>
    /// A game component whose Update and Draw the Game calls each frame. Its buttons, switches and
    /// rulers are separate components added to Game.Components, so they update and draw on their
    /// own, ordered by the DrawOrder values set in LoadComponents.
    /// </summary>
    public class BodyCurvesComp : DrawableGameComponent
    {
        /// <summary>
        /// One committed edit. FuncSwitchIndex chooses which shader ApplyUndo feeds it to: 1 is
        /// body curves, 2 is pinch/bloat. The two aspect-ratio slots are shared: pinch stores
        /// WAspectRatio/HAspectRatio in them and body curves stores
        /// ScaleAspectRatio/ImageAspectRatio. Rotation and Side are filled only for body curves.
        /// </summary>
        private class UndoValue
        {
            public int FuncSwitchIndex { get; set; }
            public Vector2 Center { get; set; }
            public float Strength { get; set; }
            public float Radius { get; set; }
            public float Rotation { get; set; }
            public float Side { get; set; }
            public float WAspectRatio_ScaleAspectRatio { get; set; }
            public float HAspectRatio_ImageAspectRatio { get; set; }
        }

        SpriteBatch SBatch;
        /// <summary>
        /// Composed view sized to ImageBgRectf. UpdateLayout redraws it and Draw blits it at
        /// Rectf_Location whenever no live preview is running.
        /// </summary>
        RenderTarget2D RT2dControl;
        /// <summary>
        /// Same size as the source. Holds the result of the last effect pass, which is either a
        /// preview or a baked edit. SaveResult copies it into the source.
        /// </summary>
        RenderTarget2D RT2dEff;
        /// <summary>
        /// Snapshot of the source taken in the constructor. StartOver restores from it, and the
        /// before/after button shows it when no frame is active.
        /// </summary>
        RenderTarget2D RT2dSourceBackup;
        /// <summary>
        /// Slice of the blurred app background covering the area below the image. DrawText2ds
        /// paints it over the bottom bar so the frame and handles never show through the controls.
        /// </summary>
        RenderTarget2D Rt2dBgClip;
        /// <summary>
        /// Must really be a RenderTarget2D. StartOver, the effect bake and SaveResult all cast it
        /// and render into it.
        /// </summary>
        Texture2D Text2DSource;
        Texture2D Text2DFade;
        /// <summary>
        /// 1x1 opaque white pixel. It is stretched by a sprite scale or by a shader to draw the
        /// frame outline, the indicator and the centre dot.
        /// </summary>
        Texture2D Text2DPoint;
        /// <summary>
        /// The selection frame. Its Position (screen coordinates minus SpritePos), Scale and
        /// Rotation define the effect centre and radius, and it drives the arrow handles.
        /// </summary>
        Text2d SelectedText2d;
        Text2d Text2DLTArrow;
        Text2d Text2DRTArrow;
        Text2d Text2DLBArrow;
        Text2d Text2DRBArrow;
        /// <summary>
        /// Hit-test probe. It is moved to the touch point (minus SpritePos) so CheckDragMode can
        /// run per-pixel collision against the frame and the four handles.
        /// </summary>
        Text2d text2d_Mouse;
        Effect EffPinchBloat;
        Effect EffBodyCurves;
        Effect EffBodyCurvesIndicator;
        Effect EffFade;
        Effect EffCircleOutline;
        UIButtonView BtnBeforeAfter;
        UIButtonView BtnUndo;
        UIButtonView BtnEffOk;
        UIButtonView BtnEffCancel;
        UISwitchView SwitchFuncButtons;
        UISwitchView SwitchBodyCurvesLeftRightButtons;
        UIRulerSlider RulerSliderPinch;
        UIRulerSlider RulerSliderBodyCurves;
        /// <summary>
        /// Snapshots of the scaled rectangles' corners, used as draw offsets for RT2dControl and
        /// the live previews.
        /// </summary>
        Vector2 Rectf_Location;
        Vector2 ItemsRectf_Location;
        Vector2 OriginSource;
        TouchCollection TCollection;
        TouchLocation TouchLoc;
        TouchLocation PrevLoc;
        Sizef WindowSize;
        Vector2 ScreenCenter;
        /// <summary>
        /// Upper limits for the frame size in each mode. They are set in LoadText2ds from the
        /// fitted image size, and FrameScaleRotate multiplies them by the current zoom.
        /// </summary>
        float PinchMaxSize;
        float BodyCurvesMaxSize;
        float MaxRange;
        /// <summary>
        /// Extra zoom on top of SpriteScale. LoadContent sets it to 1, which makes AddPos (W -
        /// W*1)/2 = 0, so both are currently neutral terms in every position formula.
        /// </summary>
        float AddScale;
        Vector2 AddPos;
        float Delay;
        /// <summary>
        /// Offset of the scaled image inside ImageBgRectf, in pixels local to RT2dControl. Pan,
        /// zoom and CheckDrawableArea move it.
        /// </summary>
        Vector2 SpritePos;
        /// <summary>
        /// The part of the control above the bottom bar where the image is shown. Touches that
        /// start outside it are ignored.
        /// </summary>
        Rectanglef ImageBgRectf;
        /// <summary>
        /// Unscaled Y where the two rows of bottom controls begin. ImageBgRectf and LoadBgClip
        /// multiply it by PlatformSpec.Scale.
        /// </summary>
        float ComponentsStartY;
        Sizef SourceSize;
        float StartDistance;
        float StartDiagonal;
        float StartAngle;
        /// <summary>
        /// True from the moment two or more touches are seen until every finger is lifted. While it
        /// is set, gestures zoom the image instead of editing the frame.
        /// </summary>
        bool IsMultiTouchStarted;
        /// <summary>
        /// Last body-curve ruler value seen by RulerSliderChanged. Its sign picks the indicator
        /// shader pass.
        /// </summary>
        float BodyCurvesValue;
        /// <summary>
        /// -1, 0 or 1 from the left/right switch. It is sent to both body-curve shaders as "side"
        /// and hides the handles on the opposite edge.
        /// </summary>
        float SideValue;
        bool _isPinchStarted;
        bool _isBodyCurvesStarted;
        Vector4Animation V4AnimationForResize;
        FloatAnimation FAnimationForFade;
        public bool IsDemoFinished;
        public bool IsDemo;
        bool _IsDontTouch;
        public Margin Padding;
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;
        public bool IsInitWithFadeAnimation;
        public bool IsDisposeSourceAfterUnload;
        public Color ControlBgColor;
        public Color BgColor;
        public Color ScaleArrowColor;
        public Color ScaleFrameColor;
        /// <summary>
        /// Fit-to-view scale, recomputed by UpdateImageScale. Zoom is clamped between MinScale and
        /// MinScale * MaxScale, so MaxScale acts as a multiplier, not an absolute scale.
        /// </summary>
        public float MinScale;
        public float MaxScale;
        /// <summary>
        /// Padding added around the frame size when placing the corner handles and outline.
        /// </summary>
        public float FrameDistance;
        /// <summary>
        /// Length of the fade transition, used for both the open and the close fade.
        /// </summary>
        public float FadeAnimDuralation;
        Vector2 BgPos;
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;
        bool IsHide;
        bool IsDispose;
        /// <summary>
        /// Stays true after a two-finger gesture until release is handled, so lifting the fingers
        /// after a zoom does not also place a new frame.
        /// </summary>
        bool IsMultiTouchStartedCurrentTouchSesion;
        /// <summary>
        /// The three fast-render flags switch Draw from blitting the cached RT2dControl to drawing
        /// the source straight to the screen through the live shader, plus the frame overlay.
        /// </summary>
        bool IsFastRenderWarpEffectInDraw;
        bool IsFastRenderPinchEffectInDraw;
        bool IsFastRenderBodyCurvesEffectInDraw;
        /// <summary>
        /// Set by CalcSourceRect. SourceRect is the visible part of the source in source pixels,
        /// and SpritePosSourceRect is where its top-left lands, including the sub-pixel correction.
        /// </summary>
        Vector2 SpritePosSourceRect;
        Rectangle SourceRect;
        /// <summary>
        /// Arguments queued by UpdatePinchEffect(bool, bool, bool). The parameterless
        /// UpdatePinchEffect reads them during Draw.
        /// </summary>
        bool IsPinchEffectUpdate;
        bool IsPinchEffectClear;
        bool IsPinchEffectAddtoUndoList;
        /// <summary>
        /// Animation clock for the body-curve indicator shader. It is reset when a new frame is
        /// placed.
        /// </summary>
        float curvesIndicatorITime;
        /// <summary>
        /// Body-curve counterpart of the queued pinch arguments.
        /// </summary>
        bool IsBodyCurvesEffectUpdate;
        bool IsBodyCurvesEffectClear;
        bool IsBodyCurvesEffectAddtoUndoList;

        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }

        /// <summary>
        /// The setter acts only when the value changes. true shows the before/after button, slides
        /// in the pinch ruler and apply/cancel buttons, and turns on the live pinch preview. false
        /// only slides them out, so callers must clear IsFastRenderPinchEffectInDraw themselves.
        /// </summary>
        private bool IsPinchStarted
        {
            get
            {
                return _isPinchStarted;
            }

            set
            {
                if (value != _isPinchStarted)
                {
                    _isPinchStarted = value;

                    if (_isPinchStarted)
                    {
                        BtnBeforeAfter.Visible = true;
                        BtnBeforeAfter.Enabled = true;

                        ShowPinchComponents();

                        IsFastRenderPinchEffectInDraw = true;
                    }
                    else
                    {
                        HidePinchComponents();
                    }
                }
            }
        }
        /// <summary>
        /// Same pattern as IsPinchStarted for the body-curve mode. Turning it on also brings in the
        /// left/right switch. Turning it off leaves IsFastRenderBodyCurvesEffectInDraw alone.
        /// </summary>
        private bool IsBodyCurvesStarted
        {
            get
            {
                return _isBodyCurvesStarted;
            }

            set
            {
                if (value != _isBodyCurvesStarted)
                {
                    _isBodyCurvesStarted = value;

                    if (_isBodyCurvesStarted)
                    {
                        BtnBeforeAfter.Visible = true;
                        BtnBeforeAfter.Enabled = true;

                        ShowBodyCurvesComponents();

                        IsFastRenderBodyCurvesEffectInDraw = true;
                    }
                    else
                    {
                        HideBodyCurvesComponents();
                    }
                }
            }
        }

        public bool IsDisposing { get; private set; }

        /// <summary>
        /// Setting it true also drops any touch capture, so the gesture in progress stops being
        /// followed. Update ignores touches while it is set.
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
        /// Set on the first contact inside ImageBgRectf. While it is true, later touch frames are
        /// processed even if the finger leaves that area.
        /// </summary>
        public bool IsTouchCaptured { get; private set; }

        /// <summary>
        /// After LoadContent these hold pixel values, because LoadComponents scales them by
        /// PlatformSpec.Scale. GetRectf converts back to unscaled units.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }

        /// <summary>
        /// Scale at which the image width (or height) exactly fills the view, and the image size at
        /// MinScale. CheckDrawableArea and the default frame sizes use them.
        /// </summary>
        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }

        public float ScaleFactor { get; private set; }
        public float SpriteScale { get; private set; }

        /// <summary>
        /// Requests consumed at the start of the next Draw, where switching render targets is done.
        /// </summary>
        public bool IsUpdatePinchEffectInDraw { get; private set; }
        public bool IsUpdateBodyCurvesEffectInDraw { get; private set; }

        public bool IsUpdateLayoutInDraw { get; private set; }
        public bool IsStartOverInDraw { get; private set; }

        /// <summary>
        /// Committed edits in order. UndoValues is the record currently being filled by the
        /// Set...EffectValues methods. It is added to the list and replaced by a new object when an
        /// edit is baked.
        /// </summary>
        List<UndoValue> LstUndoValues = new List<UndoValue>();
        UndoValue UndoValues = new UndoValue();

        /// <summary>
        /// Frame scale remembered per mode from the last apply or cancel. Vector2.Zero means none
        /// yet, so a default size is computed when a frame is placed.
        /// </summary>
        public Vector2 PinchScale = Vector2.Zero;
        public Vector2 BodyCurvesScale = Vector2.Zero;

        DragModes DragMode = DragModes.Null;
        float Duralation = 1f;
        /// <summary>
        /// Matches the order of the function switch: 0 Move, 1 Curve, 2 Bloat. It starts in Curve
        /// mode.
        /// </summary>
        int SwitchFuncButtonIndex = 1;

        /// <summary>
        /// Progress of the fade shader. Opening animates 1 to 0 and closing 0 to 1.
        /// FAnimationForFade_Finished unloads only when the value ends above 0.5, that is, after a
        /// close.
        /// </summary>
        float Fade = 1f;

        Vector2 StartPos = Vector2.Zero;
        Vector2 StartDistPos = Vector2.Zero;
        Vector2 EndPos = Vector2.Zero;
        Vector2 StartScale = Vector2.Zero;

        /// <summary>
        /// Initial ruler position for pinch. Ruler texts run -100..100, so index 100 + 25 = 125
        /// shows "25".
        /// </summary>
        float PinchStartValue = 25;
        float PinchValue = 25;

        public bool IsDemoRecording = true;

        /// <summary>
        /// Last LoaddedEffects.TCollectionIndex handled. Starting at -1 makes the first Update read
        /// touches, and later Updates with no new touch frame skip gesture handling.
        /// </summary>
        int TCollectionIndex = -1;

        /// <summary>
        /// rect is in unscaled units here and is scaled in LoadComponents. The textures are cloned
        /// right away so the backup captures the source as it was passed in.
        /// </summary>
        public BodyCurvesComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;

            CloneTextures();
        }
        /// <summary>
        /// Uses the shared LoaddedEffects device and sprite batch because it runs from the
        /// constructor, before this component has loaded content. Both targets receive an exact
        /// copy of the source, and the render target is reset to the back buffer at the end.
        /// </summary>
        void CloneTextures()
        {
            RT2dSourceBackup = XnaHelper.CreateRenderTarget(LoaddedEffects.GraphicsDevice, Text2DSource.Width, Text2DSource.Height);
            RT2dEff = XnaHelper.CreateRenderTarget(LoaddedEffects.GraphicsDevice, Text2DSource.Width, Text2DSource.Height);

            LoaddedEffects.GraphicsDevice.SetRenderTarget(RT2dSourceBackup);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);
            LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            LoaddedEffects.SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
            LoaddedEffects.SBatch.End();

            LoaddedEffects.GraphicsDevice.SetRenderTarget(RT2dEff);
            LoaddedEffects.GraphicsDevice.Clear(Color.Transparent);
            LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            LoaddedEffects.SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
            LoaddedEffects.SBatch.End();

            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // The sprite batch comes from the game services, so one must be registered before this
            // component loads.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // -1 packs to all four colour bytes at 255, an opaque white pixel. Text2DFade below
            // gets 0, a fully transparent one.
            Text2DPoint.SetData(new int[] { -1 });

            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DFade.SetData(new int[] { 0 });

            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);

            // The frame colour is converted to 0..1 floats for the outline shader. ScaleFrameColor
            // must be set before LoadContent runs or the shader gets its default value.
            Vector3 col = new Vector3(
                ScaleFrameColor.R / 255f,
                ScaleFrameColor.G / 255f,
                ScaleFrameColor.B / 255f);
            EffCircleOutline = LoaddedEffects.CircleOutline;
            EffCircleOutline.Parameters["Thickness"].SetValue(.04f);
            EffCircleOutline.Parameters["Zoom"].SetValue(1f);
            EffCircleOutline.Parameters["Alpha"].SetValue(1f);
            EffCircleOutline.Parameters["Color"].SetValue(col);

            EffPinchBloat = LoaddedEffects.Pinch_Bloat;

            EffBodyCurves = LoaddedEffects.BodyCurvesEffect;
            EffBodyCurvesIndicator = LoaddedEffects.BodyCurvesEffectIndicator;   

            OriginSource = new Vector2(Text2DSource.Width / 2f, Text2DSource.Height / 2f);
            MaxRange = (float)Math.Min((float)Text2DSource.Width, Text2DSource.Height) / 5f;

            // Must run before ImageBgRectf is built, since it sets ComponentsStartY and scales
            // Rectf and ItemsRectf to pixels. Example: ComponentsStartY 600, margin 10, Scale 2,
            // Rectf.Y 0 gives an image-area height of (600 - 10) * 2 - 0 = 1180.
            LoadComponents();
            ImageBgRectf = new Rectanglef(
                ItemsRectf.X,
                ItemsRectf.Y,
                Rectf.Width,
                (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);

            RT2dControl = XnaHelper.CreateRenderTarget(
                GraphicsDevice,
                (int)ImageBgRectf.Width,
                (int)ImageBgRectf.Height);        

            // Needs SBatch and ComponentsStartY, both set above.
            LoadBgClip();

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);

            ScreenCenter = new Vector2(
                ImageBgRectf.Width / 2f + ImageBgRectf.X,
                ImageBgRectf.Height / 2f + ImageBgRectf.Y);

            SourceSize = new Sizef(Text2DSource.Width, Text2DSource.Height);
            // Fits the image into the view. This sets MinScale, SpriteScale and a centred
            // SpritePos, which LoadText2ds and AddPos below depend on.
            UpdateImageScale(SourceSize, ImageBgRectf, true);

            AddScale = 1f;
            AddPos = new Vector2(
                (SourceSize.Width - SourceSize.Width * AddScale) / 2,
                (SourceSize.Height - SourceSize.Height * AddScale) / 2);
            AddPos *= SpriteScale;

            FAnimationForFade = new FloatAnimation();
            FAnimationForFade.Finished += FAnimationForFade_Finished;

            V4AnimationForResize = new Vector4Animation();

            // Runs after UpdateImageScale because the frame sizes and limits are fractions of
            // FullScreenScaledWidth/Height.
            LoadText2ds();

            // Handlers are attached before the initial selections, so if SetSelectedIndex raises
            // ItemSelected they see it. Side index 1 is the middle icon, which the handler maps to
            // SideValue 0.
            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;
            SwitchBodyCurvesLeftRightButtons.ItemSelected += SwitchBodyCurvesLeftRightButtons_ItemSelected;

            SwitchFuncButtons.SetSelectedIndex(SwitchFuncButtonIndex);
            SwitchBodyCurvesLeftRightButtons.SetSelectedIndex(1);

            CalcSourceRect();

            if (IsInitWithFadeAnimation)
            {
                FadeOpenAnimation();
            }

            base.LoadContent();
        }

        /// <summary>
        /// Builds all child controls in unscaled units, adds each to Game.Components with its own
        /// DrawOrder, and hides every control that belongs to an edit mode. At the end it converts
        /// Rectf and ItemsRectf to pixels and starts the slide-in.
        /// </summary>
        void LoadComponents()
        {
            ItemsRectf = new Rectanglef(
                Padding.Left + Rectf.X,
                Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right),
                Rectf.Height - (Padding.Top + Padding.Bottom));

            float buttonSize = PlatformSpec.PanelHeight;
            float itemsMargin = PlatformSpec.ItemsMargin;
            float cornerRadius = PlatformSpec.ItemsCornerRadius;

            // Leaves room for two rows of buttons plus two margins at the bottom. Example:
            // ItemsRectf bottom at 800, margin 10, button 60 gives 800 - (20 + 120) = 660.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (itemsMargin * 2 + buttonSize * 2);

            float iconExY = buttonSize - buttonSize / 2f * cornerRadius;

            // Shifted left by half a button times the corner radius, so the rounded cancel button
            // tucks against the left edge.
            Rectanglef cancelButtonRectf = new Rectanglef(
                ItemsRectf.X + -buttonSize / 2f * cornerRadius,
                ComponentsStartY,
                buttonSize,
                buttonSize);
            CancelButton = new UIButtonView(
                Game,
                cancelButtonRectf,
                SwitchModes.TextAndIcon, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.Icon_Center)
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
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            CancelButton.Initialize();
            // The main OK and Cancel start hidden. ComponentOpenAnimation enables them through
            // SetMatrixAnimation.
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            CancelButton.DrawOrder = 101;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;

            Rectanglef okButtonRectf = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width - buttonSize,
                ComponentsStartY,
                buttonSize,
                buttonSize);

            OkButton = new UIButtonView(
                Game,
                okButtonRectf,
                SwitchModes.TextAndIcon, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.Icon_Center)
            {
                CornerRadius = cornerRadius,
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

            List<string> switchTexts = new List<string>()
            {
                Strings.GetString("Move") ,
                Strings.GetString("Curve") ,
                Strings.GetString("Bloat") ,
            };
            List<string> switchIconFilePath = new List<string>()
            {
                "Content/ComponentIcons/MultiTouch.png",
                "Content/ComponentIcons/waist.png",
                "Content/ComponentIcons/breast.png",
            };
            // The three-item function switch is centred together with the undo button and two
            // margins, not on its own, which leaves room to its right for undo.
            float SwitchWidth = switchTexts.Count * buttonSize;
            Rectanglef funcSwitchButtonsRectf = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2f - (SwitchWidth + buttonSize + itemsMargin * 2) / 2,
                ComponentsStartY,
                SwitchWidth,
                buttonSize);
            SwitchFuncButtons = new UISwitchView(
                Game,
                funcSwitchButtonsRectf,
                switchTexts, switchIconFilePath, 0)
            {
                MaxIconScale = .6f,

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
            SwitchFuncButtons.DrawOrder = 103;
            Game.Components.Add(SwitchFuncButtons);

            float undoRightSideX = funcSwitchButtonsRectf.X + funcSwitchButtonsRectf.Width;

            // The undo button is centred in the gap between the switch's right edge and the OK
            // button.
            Rectanglef undoButtonRectf = new Rectanglef(
                undoRightSideX + ((okButtonRectf.X - undoRightSideX) / 2f - buttonSize / 2),
                ComponentsStartY,
                buttonSize,
                buttonSize);

            BtnUndo = new UIButtonView(
                Game,
                undoButtonRectf,
                SwitchModes.TextAndIcon,
                "Content/ComponentIcons/Undo.png", null, ButtonContentModes.Icon_Center, Strings.GetString("Undo"))
            {
                BlockMultiTouchDuralation = 0.05f,

                CornerRadius = cornerRadius,
                BorderThickness = 1 * PlatformSpec.Scale,

                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,

                BgColor = Color.Transparent,

                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            BtnUndo.Initialize();
            BtnUndo.DrawOrder = 102;
            Game.Components.Add(BtnUndo);
            BtnUndo.Clicked += UndoButton_Clicked;

            BtnUndo.Visible = false;
            BtnUndo.Enabled = false;

            // Icon-only three-way switch. Index 0, 1 and 2 map to SideValue -1, 0 and 1 in
            // SwitchBodyCurvesLeftRightButtons_ItemSelected.
            List<string> leftRightSwitchTexts = new List<string>()
            {
                "",
                "",
                ""
            };
            List<string> leftRightSwitchIcons = new List<string>()
            {
                "Content/ComponentIcons/hipL.png",
                "Content/ComponentIcons/waist.png",
                "Content/ComponentIcons/hipR.png"
            };

            float LeftRightSwitchWidth = (leftRightSwitchTexts.Count) * buttonSize;
            Rectanglef leftRightSwitchButtonsRectf = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2f - (LeftRightSwitchWidth) / 2,
                ComponentsStartY + buttonSize + itemsMargin,
                LeftRightSwitchWidth,
                buttonSize);
            SwitchBodyCurvesLeftRightButtons = new UISwitchView(
                Game,
                leftRightSwitchButtonsRectf,
                leftRightSwitchTexts, leftRightSwitchIcons, 0)
            {
                BorderThickness = 1 * PlatformSpec.Scale,
                MaxIconScale = .9f,
                IsShowOnlyIcon = true,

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
            SwitchBodyCurvesLeftRightButtons.Initialize();
            SwitchBodyCurvesLeftRightButtons.DrawOrder = 103;
            SwitchBodyCurvesLeftRightButtons.Visible = false;
            SwitchBodyCurvesLeftRightButtons.Enabled = false;
            Game.Components.Add(SwitchBodyCurvesLeftRightButtons);

            // The rulers fill the width left after the icon inset, one button and three margins.
            // That places them left of the apply/cancel column.
            float pinchSliderWidth = ItemsRectf.Width - (iconExY + buttonSize + itemsMargin * 3);

            Rectanglef rulerRectf = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width - (pinchSliderWidth + buttonSize + itemsMargin * 2),
                ComponentsStartY + buttonSize / 2,
                pinchSliderWidth, buttonSize);

            // 201 labels from -100 to 100, so a ruler index is the value plus 100. That is why
            // SelectValue(100) means 0 and PinchValue + 100 restores a pinch value.
            List<string> RulerTexts = new List<string>();
            for (int i = -100; i < 100 + 1; i++)
            {
                RulerTexts.Add(i.ToString());
            }

            RulerSliderPinch = new UIRulerSlider(
                Game,
                rulerRectf,
                RulerTexts,
                "Content/ComponentIcons/Pinch.png",
                "Content/ComponentIcons/Bloat.png",
                (int)(100 + PinchStartValue))
            {
                FullText = "1",
                TextCenter = 1f,
                BorderThickness = 1 * PlatformSpec.Scale,
                CornerRadius = 0.7f,

                MaxDuralation = 1.5f,
                LoadingAnimMaxDuralation = .7f,

                IconMargin = 8 * PlatformSpec.Scale,
                RulerLineWidth = 1 * PlatformSpec.Scale,

                IconScale = .7f,
                ItemLeftMargin = 0 * PlatformSpec.Scale,
                Padding = new Margin(0, 0, 3, 3, PlatformSpec.Scale),
                ItemSize = new Sizef(
                    rulerRectf.Width / 31.5f,
                    rulerRectf.Height / 1.5f / 1.1f,
                    PlatformSpec.Scale),

                SliderSelectMode = SliderSelectModes.OnlyAnimationNear,

                GradientColor = Color.Black,

                BorderColor = PlatformSpec.UIBorderColor,

                ControlBgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,

                RulerColor = PlatformSpec.UITextColor,
                CenterIndicatorColor = Color.Red
            };

            RulerSliderPinch.Initialize();
            RulerSliderPinch.DrawOrder = 106;
            Game.Components.Add(RulerSliderPinch);
            // The pinch ruler starts hidden. ShowPinchComponents slides it in when a frame is
            // placed in Bloat mode.
            RulerSliderPinch.Visible = false;
            RulerSliderPinch.Enabled = false;

            Rectanglef rulerRectfBodyCurves = new Rectanglef(
                rulerRectf.X,
                ComponentsStartY,
                rulerRectf.Width,
                rulerRectf.Height);

            // Shares the pinch ruler's X and width but sits on the first row. Initial index 150
            // shows "50".
            RulerSliderBodyCurves = new UIRulerSlider(
                Game,
                rulerRectfBodyCurves,
                RulerTexts,
                "Content/ComponentIcons/waistB.png",
                "Content/ComponentIcons/waistP.png",
                (int)(150))
            {
                FullText = "1",
                TextCenter = 1f,
                BorderThickness = 1 * PlatformSpec.Scale,
                CornerRadius = 0.7f,

                MaxDuralation = 1.5f,
                LoadingAnimMaxDuralation = .7f,

                IconMargin = 8 * PlatformSpec.Scale,
                RulerLineWidth = 1 * PlatformSpec.Scale,

                IconScale = .7f,
                ItemLeftMargin = 0 * PlatformSpec.Scale,
                Padding = new Margin(0, 0, 3, 3, PlatformSpec.Scale),
                ItemSize = new Sizef(
                    rulerRectf.Width / 31.5f,
                    rulerRectf.Height / 1.5f / 1.1f,
                    PlatformSpec.Scale),

                SliderSelectMode = SliderSelectModes.OnlyAnimationNear,

                GradientColor = Color.Black,

                BorderColor = PlatformSpec.UIBorderColor,

                ControlBgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,

                RulerColor = PlatformSpec.UITextColor,
                CenterIndicatorColor = Color.Red
            };

            RulerSliderBodyCurves.Initialize();
            RulerSliderBodyCurves.DrawOrder = 107;
            Game.Components.Add(RulerSliderBodyCurves);
            RulerSliderBodyCurves.Visible = false;
            RulerSliderBodyCurves.Enabled = false;

            // The effect's own cancel sits on the second row to the right of the rulers, and its
            // OK sits directly above on the first row.
            Rectanglef AppyCancelRectfBodyCurves = new Rectanglef(
                rulerRectfBodyCurves.X + rulerRectfBodyCurves.Width + itemsMargin,
                ComponentsStartY + itemsMargin + buttonSize,
                buttonSize,
                buttonSize);
            BtnEffCancel = new UIButtonView(
                Game,
                AppyCancelRectfBodyCurves,
                SwitchModes.TextAndIcon,
                "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.Icon_Center)
            {
                IsBackButton = true,
                BlockMultiTouchDuralation = 0.3f,

                CornerRadius = 1f,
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

            Rectanglef AppyOkRectfBodyCurves = new Rectanglef(
                AppyCancelRectfBodyCurves.X,
                ComponentsStartY,
                buttonSize,
                buttonSize);
            BtnEffOk = new UIButtonView(
                Game,
                AppyOkRectfBodyCurves,
                SwitchModes.TextAndIcon,
                "Content/ComponentIcons/Ok.png", null, ButtonContentModes.Icon_Center)
            {
                BlockMultiTouchDuralation = 0.3f,

                CornerRadius = 1f,
                BorderThickness = 1 * PlatformSpec.Scale,

                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,

                BgColor = Color.Transparent,

                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UINextButtonColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            BtnEffOk.Initialize();
            BtnEffOk.DrawOrder = 105;
            Game.Components.Add(BtnEffOk);
            BtnEffOk.Clicked += BtnEffOk_Clicked;
            BtnEffOk.Visible = false;
            BtnEffOk.Enabled = false;

            // Top-right corner of the whole control, one margin in from each edge.
            Rectanglef beforeAfterRectf = new Rectanglef(
                Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin),
                Rectf.Y + PlatformSpec.ItemsMargin,
                PlatformSpec.BeforeAfterButtonSize,
                PlatformSpec.BeforeAfterButtonSize);
            BtnBeforeAfter = new UIButtonView(
                Game,
                beforeAfterRectf,
                SwitchModes.TextAndIcon,
                "Content/ComponentIcons/BeforeAfter.png", null, ButtonContentModes.Icon_Center)
            {
                CornerRadius = 1f,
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
            // Only press and release are handled. UpdateLayout checks IsTouchCaptured to decide
            // which texture to show while the button is held.
            BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCaptureStarted;
            BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCaptureFinished;
            BtnBeforeAfter.DrawOrder = 300;
            BtnBeforeAfter.Visible = false;
            BtnBeforeAfter.Enabled = false;

            // The first Draw composes RT2dControl. After this, Rectf and ItemsRectf are in pixels.
            IsUpdateLayoutInDraw = true;
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            ComponentOpenAnimation();
        }
        /// <summary>
        /// The clip's top is rounded up to a whole pixel. The blurred background is stretched to
        /// full resolution and drawn shifted up by BgPos, so the clip holds exactly the region from
        /// bottomHeight to the bottom of the screen, ready to be drawn back at BgPos.
        /// </summary>
        void LoadBgClip()
        {
            float bottomHeight = (float)Math.Ceiling((ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale);
            float bgwidth = PlatformSpec.RealResolution.Width;
            float bgheight = PlatformSpec.RealResolution.Height - bottomHeight;

            Vector2 fsbgblur_scale = new Vector2(
                PlatformSpec.RealResolution.Width / BGComp.Text2dBlur.Width,
                PlatformSpec.RealResolution.Height / BGComp.Text2dBlur.Height);

            BgPos = new Vector2(0, bottomHeight);
            Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)bgwidth, (int)bgheight);

            GraphicsDevice.SetRenderTarget(Rt2dBgClip);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(BGComp.Text2dBlur, -BgPos, null, Color.White, 0f, Vector2.Zero, fsbgblur_scale, SpriteEffects.None, 0);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }
        /// <summary>
        /// The four corner handles and the hit probe start at the screen centre. Their real
        /// placement comes from UpdateArrowPosition and DragStarted.
        /// </summary>
        void LoadText2ds()
        {
            float scaleFrameSize = PlatformSpec.ScaleFrameSize;

            Text2DLTArrow = XnaHelper.CreateText2d(
                "Content/ScaleFrame/LT_1.png",
                scaleFrameSize,
                ScreenCenter, 0f, 1f, 1f);

            Text2DRTArrow = XnaHelper.CreateText2d(
                "Content/ScaleFrame/RT_1.png",
                scaleFrameSize,
                ScreenCenter, 0f, 1f, 1f);

            Text2DLBArrow = XnaHelper.CreateText2d(
                "Content/ScaleFrame/LB_1.png",
                scaleFrameSize,
                ScreenCenter, 0f, 1f, 1f);

            Text2DRBArrow = XnaHelper.CreateText2d(
                "Content/ScaleFrame/RB_1.png",
                scaleFrameSize,
                ScreenCenter, 0f, 1f, 1f);

            text2d_Mouse = XnaHelper.CreateText2d(
                "Content/ComponentIcons/1x1.png",
                scaleFrameSize,
                new Vector2(0, 0), 0f, 1f, 1f);

            // Both frame-size references come from the fitted image. The initial frame is a
            // quarter of the shorter fitted side.
            float temp = (float)Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 4;
            Vector2 pos = ScreenCenter;
            SelectedText2d = XnaHelper.CreateText2d(
                "Content/ComponentIcons/1x1.png",
                temp,
                pos, 0,
                (float)Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20,
                (float)Math.Max(FullScreenScaledWidth, FullScreenScaledHeight) / 2);

            // Pinch frames can grow to a third of the shorter fitted side, and body-curve frames
            // to two thirds of the longer one. These are at MinScale and are multiplied by the
            // zoom later.
            PinchMaxSize = (float)Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 3;
            BodyCurvesMaxSize = (float)Math.Max(FullScreenScaledWidth, FullScreenScaledHeight) / 1.5f;
        }

        /// <summary>
        /// Slides controls up from just below the screen (offset = screen height minus the
        /// control's top) while scaling from 0 to 1. The main OK button is skipped in demo mode.
        /// </summary>
        void ComponentOpenAnimation()
        {
            SwitchFuncButtons.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseOut,
                0.0f, 1f,
                new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero,
                Duralation, Delay, false, false);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(
                    Elastic.EaseOut,
                    Elastic.EaseOut,
                    0.0f, 1f,
                    new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero,
                    Duralation, Delay, false, false);
            }

                CancelButton.SetMatrixAnimation(
                    Elastic.EaseOut,
                    Elastic.EaseOut,
                    0.0f, 1f,
                    new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero,
                    Duralation, Delay, false, false);
        }
        /// <summary>
        /// Slides the visible bar controls down while shrinking them to 0.8 and disposes them when
        /// done. Controls that are hidden at this point are unloaded immediately. The fade-out then
        /// leads to Unload of this component.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float duralation = 0.4f;

            SwitchFuncButtons.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseIn,
                1, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y),
                duralation, Delay, true, true);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(
                      Elastic.EaseOut,
                      Elastic.EaseIn,
                      1, 0.8f,
                      Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                      duralation, Delay, true, true);
            }
            else
            {
                OkButton.Unload();
            }

                CancelButton.SetMatrixAnimation(
                      Elastic.EaseOut,
                      Elastic.EaseIn,
                      1, 0.8f,
                      Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                      duralation, Delay, true, true);

            // The before/after and undo buttons are visible only when the undo list has entries,
            // so only then are they animated out. Otherwise they are unloaded directly.
            if (LstUndoValues.Count > 0)
            {
                BtnBeforeAfter.SetMatrixAnimation(
                     Elastic.EaseOut,
                     Elastic.EaseIn,
                     1, 0.8f,
                     Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnBeforeAfter.Rectf.Y),
                     duralation, Delay, true, true);

                BtnUndo.SetMatrixAnimation(
                      Elastic.EaseOut,
                      Elastic.EaseIn,
                      1, 0.8f,
                      Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnUndo.Rectf.Y),
                      duralation, Delay, true, true);
            }
            else
            {
                BtnBeforeAfter.Unload();
                BtnUndo.Unload();
            }

            BtnEffOk.Unload();
            BtnEffCancel.Unload();

            RulerSliderPinch.Unload();
            RulerSliderBodyCurves.Unload();

            SwitchBodyCurvesLeftRightButtons.Unload();

            FadeCloseAnimation();

        }

        /// <summary>
        /// Swaps the bottom bars. The main bar slides down and hides without disposing, at half
        /// duration. The pinch ruler and its apply/cancel buttons slide up at full duration. In
        /// demo mode the main OK stays put, and Cancel moves only once the demo is finished.
        /// </summary>
        void ShowPinchComponents()
        {
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(
                  Elastic.EaseIn,
                  Elastic.EaseInOut,
                  1, 0.8f,
                  Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                  Duralation / 2, Delay, true, false);
            }

            if (!IsDemo || IsDemoFinished)
            {
            CancelButton.SetMatrixAnimation(
                 Elastic.EaseIn,
                 Elastic.EaseInOut,
                 1, 0.8f,
                 Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                 Duralation / 2, Delay, true, false);
            }

            if (LstUndoValues.Count > 0)
            {
                BtnUndo.SetMatrixAnimation(
                     Elastic.EaseIn,
                     Elastic.EaseInOut,
                     1, 0.8f,
                     Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnUndo.Rectf.Y),
                     Duralation / 2, Delay, true, false);
            }

            SwitchFuncButtons.SetMatrixAnimation(
                     Elastic.EaseIn,
                     Elastic.EaseInOut,
                     1, 0.8f,
                     Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y),
                     Duralation / 2, Delay, true, false);

            RulerSliderPinch.SetMatrixAnimation(
                 Elastic.EaseOut,
                 Elastic.EaseOut,
                 0, 1f,
                 new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderPinch.Rectf.Y), Vector2.Zero,
                 Duralation, Delay, false, false);

            BtnEffOk.SetMatrixAnimation(
                 Elastic.EaseOut,
                 Elastic.EaseOut,
                 0, 1f,
                 new Vector2(0, PlatformSpec.RealResolution.Height - BtnEffOk.Rectf.Y), Vector2.Zero,
                 Duralation, Delay, false, false);

            BtnEffCancel.SetMatrixAnimation(
                 Elastic.EaseOut,
                 Elastic.EaseOut,
                 0, 1f,
                 new Vector2(0, PlatformSpec.RealResolution.Height - BtnEffCancel.Rectf.Y), Vector2.Zero,
                 Duralation, Delay, false, false);
        }
        /// <summary>
        /// Reverse of ShowPinchComponents. The pinch controls slide down and hide, and the main bar
        /// comes back up. The demo and undo conditions match the show path, so the same controls
        /// come back.
        /// </summary>
        void HidePinchComponents()
        {
            RulerSliderPinch.SetMatrixAnimation(
                Elastic.EaseIn,
                Elastic.EaseInOut,
                1, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderPinch.Rectf.Y),
                Duralation / 2, Delay, true, false);

            BtnEffOk.SetMatrixAnimation(
                Elastic.EaseIn,
                Elastic.EaseInOut,
                1, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnEffOk.Rectf.Y),
                Duralation / 2, Delay, true, false);

            BtnEffCancel.SetMatrixAnimation(
                Elastic.EaseIn,
                Elastic.EaseInOut,
                1, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnEffCancel.Rectf.Y),
                Duralation / 2, Delay, true, false);

            SwitchFuncButtons.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseOut,
                0, 1f,
                new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero,
                Duralation, Delay, false, false);

            if (LstUndoValues.Count > 0)
            {
                BtnUndo.SetMatrixAnimation(
                     Elastic.EaseOut,
                     Elastic.EaseOut,
                     0, 1f,
                     new Vector2(0, PlatformSpec.RealResolution.Height - BtnUndo.Rectf.Y), Vector2.Zero,
                     Duralation, Delay, false, false);
            }

            if (!IsDemo || IsDemoFinished)
            {
                CancelButton.SetMatrixAnimation(
                    Elastic.EaseOut,
                    Elastic.EaseOut,
                    0, 1f,
                    new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero,
                    Duralation, Delay, false, false);
            }

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(
                    Elastic.EaseOut,
                    Elastic.EaseOut,
                    0, 1f,
                    new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero,
                    Duralation, Delay, false, false);
            }
        }

        /// <summary>
        /// Same swap as ShowPinchComponents for body curves, with the left/right side switch
        /// brought in beside the ruler.
        /// </summary>
        void ShowBodyCurvesComponents()
        {
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(
                    Elastic.EaseIn,
                    Elastic.EaseInOut,
                    1, 0.8f,
                    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                    Duralation / 2, Delay, true, false);
            }

            if (!IsDemo || IsDemoFinished)
            {
                CancelButton.SetMatrixAnimation(
                     Elastic.EaseIn,
                     Elastic.EaseInOut,
                     1, 0.8f,
                     Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                     Duralation / 2, Delay, true, false);
            }

            if (LstUndoValues.Count > 0)
            {
                BtnUndo.SetMatrixAnimation(
                     Elastic.EaseIn,
                     Elastic.EaseInOut,
                    1, 0.8f,
                    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnUndo.Rectf.Y),
                    Duralation / 2, Delay, true, false);
            }

            SwitchFuncButtons.SetMatrixAnimation(
                     Elastic.EaseIn,
                     Elastic.EaseInOut,
                    1, 0.8f,
                    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y),
                    Duralation / 2, Delay, true, false);

            RulerSliderBodyCurves.SetMatrixAnimation(
                 Elastic.EaseOut,
                 Elastic.EaseOut,
                 0, 1f,
                 new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderBodyCurves.Rectf.Y), Vector2.Zero,
                 Duralation, Delay, false, false);

            SwitchBodyCurvesLeftRightButtons.SetMatrixAnimation(
                 Elastic.EaseOut,
                 Elastic.EaseOut,
                 0, 1f,
                 new Vector2(0, PlatformSpec.RealResolution.Height - SwitchBodyCurvesLeftRightButtons.Rectf.Y), Vector2.Zero,
                 Duralation, Delay, false, false);

            BtnEffOk.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseOut,
                0, 1f,
                new Vector2(0, PlatformSpec.RealResolution.Height - BtnEffOk.Rectf.Y), Vector2.Zero,
                Duralation, Delay, false, false);
            BtnEffCancel.SetMatrixAnimation(
                Elastic.EaseOut,
                Elastic.EaseOut,
                0, 1f,
                new Vector2(0, PlatformSpec.RealResolution.Height - BtnEffCancel.Rectf.Y), Vector2.Zero,
                Duralation, Delay, false, false);
        }
        /// <summary>
        /// Reverse of ShowBodyCurvesComponents, including hiding the side switch.
        /// </summary>
        void HideBodyCurvesComponents()
        {
            RulerSliderBodyCurves.SetMatrixAnimation(
               Elastic.EaseIn,
               Elastic.EaseInOut,
               1, 0.8f,
               Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - RulerSliderBodyCurves.Rectf.Y),
               Duralation / 2, Delay, true, false);

            BtnEffOk.SetMatrixAnimation(
              Elastic.EaseIn,
              Elastic.EaseInOut,
              1, 0.8f,
              Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnEffOk.Rectf.Y),
              Duralation / 2, Delay, true, false);

            SwitchBodyCurvesLeftRightButtons.SetMatrixAnimation(
             Elastic.EaseIn,
             Elastic.EaseInOut,
             1, 0.8f,
             Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchBodyCurvesLeftRightButtons.Rectf.Y),
             Duralation / 2, Delay, true, false);

            BtnEffCancel.SetMatrixAnimation(
              Elastic.EaseIn,
              Elastic.EaseInOut,
              1, 0.8f,
              Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnEffCancel.Rectf.Y),
              Duralation / 2, Delay, true, false);

            SwitchFuncButtons.SetMatrixAnimation(
                    Elastic.EaseOut,
                    Elastic.EaseOut,
                    0, 1f,
                    new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero,
                    Duralation, Delay, false, false);

            if (LstUndoValues.Count > 0)
            {
                BtnUndo.SetMatrixAnimation(
                      Elastic.EaseOut,
                      Elastic.EaseOut,
                      0, 1f,
                      new Vector2(0, PlatformSpec.RealResolution.Height - BtnUndo.Rectf.Y), Vector2.Zero,
                      Duralation, Delay, false, false);
            }

            if (!IsDemo || IsDemoFinished)
            {
                CancelButton.SetMatrixAnimation(
                    Elastic.EaseOut,
                    Elastic.EaseOut,
                    0, 1f,
                    new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero,
                    Duralation, Delay, false, false);
            }

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(
                    Elastic.EaseOut,
                    Elastic.EaseOut,
                    0, 1f,
                    new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero,
                    Duralation, Delay, false, false);
            }
        }

        /// <summary>
        /// Commits the current frame. Stopping the ruler animations keeps Update from syncing
        /// further slider changes. The bake itself (update, no clear, add to undo) is only queued
        /// and runs in the next Draw. The frame scale is remembered so the next frame in this mode
        /// starts at the same size.
        /// </summary>
        void BtnEffOk_Clicked(object sender, EventArgs e)
        {
            IsFastRenderPinchEffectInDraw = false;
            IsFastRenderBodyCurvesEffectInDraw = false;

            RulerSliderPinch.TAnimation.Stop();
            RulerSliderBodyCurves.TAnimation.Stop();

            if (SwitchFuncButtonIndex == 1)//bodyCurves
            {
                UpdateBodyCurvesEffect(true, false, true);

                IsPinchStarted = false; IsBodyCurvesStarted = false;
                IsUpdateLayoutInDraw = true;

                BodyCurvesScale = SelectedText2d.Scale;
            }
            else if (SwitchFuncButtonIndex == 2)//bloatPinch
            {
                UpdatePinchEffect(true, false, true);

                IsPinchStarted = false; IsBodyCurvesStarted = false;
                IsUpdateLayoutInDraw = true;

                PinchScale = SelectedText2d.Scale;
            }
        }
        /// <summary>
        /// Discards the current frame. With clear set, the queued pass copies the source into
        /// RT2dEff without the shader, and the update step writes that back, leaving the committed
        /// image as it was. Nothing is added to the undo list, because recording requires clear to
        /// be false.
        /// </summary>
        void BtnEffCancel_Clicked(object sender, EventArgs e)
        {
            IsFastRenderPinchEffectInDraw = false;
            IsFastRenderBodyCurvesEffectInDraw = false;

            RulerSliderPinch.TAnimation.Stop();
            RulerSliderBodyCurves.TAnimation.Stop();

            if (SwitchFuncButtonIndex == 1)//bodyCurves
            {
                UpdateBodyCurvesEffect(true, true, true);

                IsBodyCurvesStarted = false; IsBodyCurvesStarted = false;
                IsUpdateLayoutInDraw = true;

                BodyCurvesScale = SelectedText2d.Scale;
            }
            else if (SwitchFuncButtonIndex == 2)//bloatPinch
            {
                UpdatePinchEffect(true, true, true);

                IsPinchStarted = false; IsBodyCurvesStarted = false;
                IsUpdateLayoutInDraw = true;

                PinchScale = SelectedText2d.Scale;
            }

            // Cancel does not add an edit, so the undo list alone decides whether before/after and
            // undo stay available.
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

            // A system back key with IsForceExit also cancels the whole component through the main
            // cancel button.
            bool forceExit = false;
            if (e is SystemBackKeyPressed)
            {
                forceExit = ((SystemBackKeyPressed)e).IsForceExit;
            }

            if (forceExit)
            {
                CancelButton.FireButtonClicked(false);
            }
        }

        /// <summary>
        /// Removes the last edit, then shows or hides before/after and undo according to what
        /// remains, and recomposes the view.
        /// </summary>
        void UndoButton_Clicked(object sender, EventArgs e)
        {
            if(LstUndoValues.Count > 0)
            {
                ApplyUndo();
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

            IsUpdateLayoutInDraw = true;
        }
        /// <summary>
        /// Rebuilds the image from scratch: restore the source from the backup, drop the newest
        /// record, then replay every remaining record in order. Each replay loads the record into
        /// its shader and bakes right away with update set and no undo recording, so every step
        /// becomes the base for the next, just as when the edits were first made.
        /// </summary>
        void ApplyUndo()
        {
            StartOver();
            LstUndoValues.RemoveAt(LstUndoValues.Count - 1);
            foreach (UndoValue UV in LstUndoValues)
            {
                if(UV.FuncSwitchIndex == 1)
                {
                    EffBodyCurves.Parameters["Center"].SetValue(UV.Center);
                    EffBodyCurves.Parameters["Strength"].SetValue(UV.Strength);
                    EffBodyCurves.Parameters["Radius"].SetValue(UV.Radius);
                    EffBodyCurves.Parameters["ScaleAspectRatio"].SetValue(UV.WAspectRatio_ScaleAspectRatio);
                    EffBodyCurves.Parameters["ImageAspectRatio"].SetValue(UV.HAspectRatio_ImageAspectRatio);
                    EffBodyCurves.Parameters["rotation"].SetValue(UV.Rotation);
                    EffBodyCurves.Parameters["side"].SetValue(UV.Side);

                    IsBodyCurvesEffectUpdate = true;
                    IsBodyCurvesEffectClear = false;
                    IsBodyCurvesEffectAddtoUndoList = false;
                    UpdateBodyCurvesEffect();
                }
                else if(UV.FuncSwitchIndex == 2)
                {
                    EffPinchBloat.Parameters["Center"].SetValue(UV.Center);
                    EffPinchBloat.Parameters["Strength"].SetValue(UV.Strength);
                    EffPinchBloat.Parameters["Radius"].SetValue(UV.Radius);
                    EffPinchBloat.Parameters["WAspectRatio"].SetValue(UV.WAspectRatio_ScaleAspectRatio);
                    EffPinchBloat.Parameters["HAspectRatio"].SetValue(UV.HAspectRatio_ImageAspectRatio);

                    IsPinchEffectUpdate = true;
                    IsPinchEffectClear = false;
                    IsPinchEffectAddtoUndoList = false;
                    UpdatePinchEffect();
                }
            }
        }

        /// <summary>
        /// Resets to the original image. The restore is queued for Draw, the undo history and its
        /// buttons are cleared, and Curve mode is reselected. In demo mode it also marks the demo
        /// as finished, which lets the main Cancel button animate again.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;
            }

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
        /// Restores the original image, then unsubscribes so a second click during the close
        /// animation does nothing more.
        /// </summary>
        void CancelButton_Clicked(object sender, EventArgs e)
        {
            StartOver();
            LstUndoValues.Clear();
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }

        /// <summary>
        /// Writes the current RT2dEff into the source, then closes. The handler is removed so it
        /// runs once.
        /// </summary>
        void OkButton_Clicked(object sender, EventArgs e)
        {
            SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
        }

        /// <summary>
        /// Any press or release of before/after recomposes the view. UpdateLayout picks the before
        /// image while the button is captured.
        /// </summary>
        void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {
            if (!IsFastRenderPinchEffectInDraw || !IsFastRenderBodyCurvesEffectInDraw || !IsFastRenderWarpEffectInDraw)
            {
                IsUpdateLayoutInDraw = true;
            }
        }
        void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
        {
            if (!IsFastRenderPinchEffectInDraw || !IsFastRenderBodyCurvesEffectInDraw || !IsFastRenderWarpEffectInDraw)
            {
                IsUpdateLayoutInDraw = true;
            }
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Converts the frame into pinch parameters. Centre: the frame position mapped to source
        /// pixels, then normalised. Example: SpriteScale 0.5, frame at (200,150) with Rectf at 0
        /// gives (400,300), and an 800x600 source gives (0.5,0.5). Strength is ruler value / 100,
        /// so -1..1.
        /// </summary>
        void SetPinchEffectValues()
        {
            Vector2 rtPos = GetSpriteTouchPos(SelectedText2d.Position);
            Vector2 center = new Vector2(rtPos.X / SourceSize.Width, rtPos.Y / SourceSize.Height);

            float strength = (RulerSliderPinch.Value / 100f);
            float minSize = (float)Math.Min(Text2DSource.Width, Text2DSource.Height);

            // Frame size in source pixels. The frame is scaled on screen, so dividing by the
            // display scale undoes the zoom.
            Sizef sz = new Sizef(
                SelectedText2d.Rect.Width * SelectedText2d.Scale.X / (SpriteScale * AddScale),
                SelectedText2d.Rect.Height * SelectedText2d.Scale.Y / (SpriteScale * AddScale));

            float WAspectRatio = sz.Width / sz.Height;
            float HAspectRatio = (float)Text2DSource.Width / (float)Text2DSource.Height;

            float temp1 = 0f;
            float temp2 = 0f;

            // Both branches yield sz.Height: when width < height the max is the height, otherwise
            // the min is the height.
            if (sz.Width < sz.Height)
            {
                temp1 = Math.Max((float)sz.Width, (float)sz.Height);
            }
            else
            {
                temp1 = Math.Min((float)sz.Width, (float)sz.Height);
            }
            // Example: 800x600 source (aspect 1.333), frame height 300 gives 300 / 2 = 150, and
            // 150 / 600 = 0.25 as the radius fraction of the shorter side. A portrait source
            // divides by 1.5 only.
            if (Text2DSource.Width > Text2DSource.Height)
            {
                temp1 /= HAspectRatio * 1.5f;
            }
            else
            {
                temp1 /= 1.5f;
            }

            temp2 = temp1 / minSize;

            EffPinchBloat.Parameters["Center"].SetValue(center);
            EffPinchBloat.Parameters["Strength"].SetValue(strength);
            EffPinchBloat.Parameters["Radius"].SetValue(temp2);
            EffPinchBloat.Parameters["WAspectRatio"].SetValue(WAspectRatio);
            EffPinchBloat.Parameters["HAspectRatio"].SetValue(HAspectRatio);

            // The same values go into the pending undo record, so a later bake stores exactly what
            // the shader received.
            UndoValues.Center = center;
            UndoValues.Strength = strength;
            UndoValues.Radius = temp2;
            UndoValues.WAspectRatio_ScaleAspectRatio = WAspectRatio;
            UndoValues.HAspectRatio_ImageAspectRatio = HAspectRatio;
        }
        /// <summary>
        /// Same centre and radius derivation as SetPinchEffectValues. Strength is doubled, so the
        /// body-curve ruler gives -2..2. The frame rotation and side are added, and both also go
        /// into the pending undo record.
        /// </summary>
        void SetBodyCurvesEffectValues()
        {
            Vector2 rtPos = GetSpriteTouchPos(SelectedText2d.Position);
            Vector2 center = new Vector2(rtPos.X / SourceSize.Width, rtPos.Y / SourceSize.Height);

            float strength = (RulerSliderBodyCurves.Value / 100f) * 2;
            float minSize = (float)Math.Min(Text2DSource.Width, Text2DSource.Height);

            Sizef sz = new Sizef(
                SelectedText2d.Rect.Width * SelectedText2d.Scale.X / (SpriteScale * AddScale),
                SelectedText2d.Rect.Height * SelectedText2d.Scale.Y / (SpriteScale * AddScale));

            float WAspectRatio = sz.Width / sz.Height;
            float HAspectRatio = (float)Text2DSource.Width / (float)Text2DSource.Height;

            float temp1 = 0f;
            float temp2 = 0f;

            if (sz.Width < sz.Height)
            {
                temp1 = Math.Max((float)sz.Width, (float)sz.Height);
            }
            else
            {
                temp1 = Math.Min((float)sz.Width, (float)sz.Height);
            }
            if (Text2DSource.Width > Text2DSource.Height)
            {
                temp1 /= HAspectRatio * 1.5f;
            }
            else
            {
                temp1 /= 1.5f;
            }

            temp2 = temp1 / minSize;

            EffBodyCurves.Parameters["Center"].SetValue(center);
            EffBodyCurves.Parameters["Strength"].SetValue(strength);
            EffBodyCurves.Parameters["Radius"].SetValue(temp2);
            EffBodyCurves.Parameters["ScaleAspectRatio"].SetValue(WAspectRatio);
            EffBodyCurves.Parameters["ImageAspectRatio"].SetValue(HAspectRatio);
            EffBodyCurves.Parameters["rotation"].SetValue(SelectedText2d.Rotation);
            EffBodyCurves.Parameters["side"].SetValue(SideValue);

            UndoValues.Center = center;
            UndoValues.Strength = strength;
            UndoValues.Radius = temp2;
            UndoValues.WAspectRatio_ScaleAspectRatio = WAspectRatio;
            UndoValues.HAspectRatio_ImageAspectRatio = HAspectRatio;
            UndoValues.Rotation = SelectedText2d.Rotation;
            UndoValues.Side = SideValue;

        }

        /// <summary>
        /// Copies the ruler of the active mode into its cached value. Update calls this only when
        /// the cached value differs, and BodyCurvesValue later picks the indicator pass.
        /// </summary>
        void RulerSliderChanged()
        {
            if (SwitchFuncButtonIndex == 1)
            {
                // body curves
                BodyCurvesValue = RulerSliderBodyCurves.Value;
            }
            else if (SwitchFuncButtonIndex == 2)
            {
                //pinch out / bloat
                PinchValue = RulerSliderPinch.Value;
            }
        }
        /// <summary>
        /// Index 2 resets the body-curve ruler to index 100, which is 0. Index 3 reselects the last
        /// pinch value on the pinch ruler. Indices 0 and 1 only record the mode.
        /// </summary>
        void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            SwitchFuncButtonIndex = e.Index;
            switch (e.Index)
            {
                case 0:
                    break;

                case 1:
                    break;

                case 2:
                    RulerSliderBodyCurves.SelectValue(100, false);
                    break;

                case 3:
                    RulerSliderPinch.SelectValue((float)PinchValue + 100, false);
                    break;
            }
        }

        /// <summary>
        /// Reads SelectedIndex from the switch rather than the event args. Any other index leaves
        /// SideValue unchanged.
        /// </summary>
        void SwitchBodyCurvesLeftRightButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            switch (SwitchBodyCurvesLeftRightButtons.SelectedIndex)
            {
                case 0:
                    SideValue = -1;
                    break;
                case 1:
                    SideValue = 0;
                    break;
                case 2:
                    SideValue = 1;
                    break;
            }
        }

        /// <summary>
        /// rectf is in unscaled units. Without animation it rescales, rebuilds the areas and
        /// RT2dControl, and refits the image, which resets zoom and pan. ComponentsStartY is not
        /// recomputed, so the bottom bar position stays the same. With animation, Update tweens
        /// from the current rect over 0.5 s and calls the unanimated path every frame.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
        {
            if (!animated)
            {
                Rectf = rectf.Scale(PlatformSpec.Scale);
                ItemsRectf = new Rectanglef(
                Padding.Left + Rectf.X,
                Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right),
                Rectf.Height - (Padding.Top + Padding.Bottom));

                ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);
                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(
                    GraphicsDevice,
                    (int)ImageBgRectf.Width,
                    (int)ImageBgRectf.Height);

                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;
            
                UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf, true);

                IsUpdateLayoutInDraw = true;
            }
            else
            {
                Rectanglef startRectf = GetRectf();

                V4AnimationForResize.Init(
                    new Vector4(
                        startRectf.X,
                        startRectf.Y,
                        startRectf.Width,
                        startRectf.Height),
                    new Vector4(
                        rectf.X,
                        rectf.Y,
                        rectf.Width,
                        rectf.Height),
                    Linear.EaseNone, 0.5f);
            }
        }
        /// <summary>
        /// Makes the component active and runs the fade from 1 to 0. Draw uses the fade shader
        /// until it finishes.
        /// </summary>
        public void FadeOpenAnimation()
        {
            Visible = true;
            Enabled = true;
            FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation, false, false, 0);
        }
        /// <summary>
        /// Setting IsDisposing stops Update's resize, slider and touch work and blocks further
        /// SetMatrixAnimation calls. The fade goes from 0 to 1 and its Finished handler unloads.
        /// </summary>
        public void FadeCloseAnimation()
        {
            Enabled = true;
            IsDisposing = true;
            FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation, false, false, 0);
        }
        /// <summary>
        /// Only a fade that ends near 1, which is a close, unloads. An open fade ends at 0 and is
        /// ignored.
        /// </summary>
        void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            if (Fade > 0.5f)
            {
                Unload();
            }
        }
        /// <summary>
        /// Inverse of the PlatformSpec.Scale applied in LoadComponents, so callers can pass the
        /// result back into ReSize.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(
                Rectf.X / PlatformSpec.Scale,
                Rectf.Y / PlatformSpec.Scale,
                Rectf.Width / PlatformSpec.Scale,
                Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Starts a scale-plus-slide animation of the whole control. It is ignored once disposing.
        /// isDispose marks the component as disposing right away and unloads it when the slide
        /// ends. isHide disables and hides it when the slide ends.
        /// </summary>
        public void SetMatrixAnimation(
            AnimationFunction sAnimFunc, AnimationFunction tAnimFunc,
            float sFrom, float sTo,
            Vector2 tFrom, Vector2 tTo,
            float duralation, float delay,
            bool isHide = false, bool isDispose = false)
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

            ScaleAnimation.Init(
                sFrom, sTo,
                sAnimFunc,
                duralation, false, false, delay);

            TransformAnimation.Init(
                tFrom, tTo,
                tAnimFunc,
                duralation, false, false, delay);
        }

        /// <summary>
        /// Builds the draw matrix each frame. With a non-zero scale, the control is scaled about
        /// the top-centre of Rectf and then slid. Example: Rectf (0,100,1000,…) at scale 0.8 keeps
        /// the point (500,100) fixed. A zero scale, which also happens once the scale animation
        /// ends, applies the slide alone.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float scale = 0f;
                if (ScaleAnimation.IsAnimation)
                {
                    scale = ScaleAnimation.Update(gameTime);
                }

                if (scale != 0)
                {
                    Vector2 pos = TransformAnimation.Update(gameTime);

                    MatrixComponentAnimation =
                        Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2f), -Rectf.Y, 0)) *
                        Matrix.CreateScale(new Vector3(scale, scale, 1)) *
                        Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2f, Rectf.Y, 0)) *
                        Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, 0));
                }
                else
                {
                    Vector2 x1 = TransformAnimation.Update(gameTime);
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(x1, 1));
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

                if (IsDispose)
                {
                    Unload();
                }
            }
        }

        /// <summary>
        /// Order matters. Animations advance even while disposing, and after that point nothing
        /// else runs. Touch handling runs only for a new touch frame from LoaddedEffects, and its
        /// early returns skip base.Update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }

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
                Vector4 v4 = V4AnimationForResize.Update(gameTime);
                ReSize(new Rectanglef(
                        v4.X,
                        v4.Y,
                        v4.Z,
                        v4.W), false);
            }

            // Syncs only while a ruler is being dragged or is still settling, and only when its
            // value differs from the cached one.
            if (RulerSliderPinch.IsTouchCaptured || RulerSliderPinch.TAnimation.IsAnimation)
            {
                if (PinchValue != RulerSliderPinch.Value)
                {
                    RulerSliderChanged();
                }
            }
            if (RulerSliderBodyCurves.IsTouchCaptured || RulerSliderBodyCurves.TAnimation.IsAnimation)
            {
                if (BodyCurvesValue != RulerSliderBodyCurves.Value)
                {
                    RulerSliderChanged();
                }
            }

            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            else
                return;

            TCollection = LoaddedEffects.TCollection;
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

            // Ignores the frame while no finger is down, while touch is locked, while before/after
            // is held, or when a new touch starts outside the image area.
            if (TCollection.Count == 0 || IsDontTouch || BtnBeforeAfter.IsTouchCaptured
                || (!IsTouchCaptured && !ImageBgRectf.Contains(TCollection[0].Position)))
                return;

            TouchLoc = TCollection[0];

            PrevLoc = new TouchLocation();

            // No previous location means this is a fresh contact. A release ends a capture. Only a
            // capture whose previous state was pressed or moved counts as a drag in progress.
            bool isDrag = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
            bool isDragFinish = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;
            bool isDragInProgress = !isDrag && !isDragFinish && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == TouchLocationState.Moved);

            // Before/after is hidden while a finger is on the image and reappears on release.
            if (isDrag)
            {
                StartDistPos = EndPos = GetSpriteTouchPos();

                BtnBeforeAfter.Visible = false;
                BtnBeforeAfter.Enabled = false;

                IsTouchCaptured = true;
            }
            // A single-finger release with no frame active places one. The frame is centred at the
            // release point, with the last used size or a default. Example for Curve mode: a
            // fitted size of 1000x600 gives 600 / 4 = 150 divided by the texture's larger side,
            // and the height is stretched 1.5 times. The preview pass is queued with update off,
            // so the source is not changed until apply.
            if (isDragFinish)
            {
                IsFastRenderWarpEffectInDraw = false;

                IsTouchCaptured = false;

                if (LstUndoValues.Count > 0 || IsPinchStarted || IsBodyCurvesStarted)
                {
                    BtnBeforeAfter.Visible = true;
                    BtnBeforeAfter.Enabled = true;
                }

                // A gesture that used two fingers never places a frame, even when the last finger
                // lifts alone.
                if (!IsMultiTouchStartedCurrentTouchSesion && !IsBodyCurvesStarted && SwitchFuncButtonIndex == 1)
                {
                    if (BodyCurvesScale == Vector2.Zero)
                    {
                        float temp = (float)Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 4 / (float)Math.Max(SelectedText2d.Texture2D.Width, SelectedText2d.Texture2D.Height);
                        SelectedText2d.Scale = new Vector2(temp, temp * 1.5f);
                    }
                    else
                    {
                        SelectedText2d.Scale = BodyCurvesScale;
                    }
                    SelectedText2d.MaxSize = BodyCurvesMaxSize;

                    curvesIndicatorITime = 0f;

                    SelectedText2d.Position = TouchLoc.Position - SpritePos;

                    IsBodyCurvesStarted = true;
                    SwitchBodyCurvesLeftRightButtons.SetSelectedIndex(1);
                    RulerSliderBodyCurves.SelectValue(100, false);
                    UpdateBodyCurvesEffect(false, false, true);
                }
                else if (!IsMultiTouchStartedCurrentTouchSesion && !IsPinchStarted && SwitchFuncButtonIndex == 2)
                {
                    if (PinchScale == Vector2.Zero)
                    {
                        float temp = (float)Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 7 / (float)Math.Max(SelectedText2d.Texture2D.Width, SelectedText2d.Texture2D.Height);
                        SelectedText2d.Scale = new Vector2(temp, temp);
                    }
                    else
                    {
                        SelectedText2d.Scale = PinchScale;
                    }

                    SelectedText2d.MaxSize = PinchMaxSize;
                    SelectedText2d.Position = TouchLoc.Position - SpritePos;
                    IsPinchStarted = true;
                    UpdatePinchEffect(false, false, true);
                }

                IsUpdateLayoutInDraw = true;
                IsMultiTouchStartedCurrentTouchSesion = false;
            }

            // In Curve and Bloat modes, a fresh single touch records the drag start and picks a
            // handle, and each move keeps the hit probe under the finger.
            if (SwitchFuncButtonIndex == 1 || SwitchFuncButtonIndex == 2)
            {
                if (!IsMultiTouchStarted)
                {
                    if (isDrag)
                        DragStarted();
                    else if (TCollection.Count < 2 && isDragInProgress)
                    {
                        text2d_Mouse.Position = new Vector2(
                            TouchLoc.Position.X - SpritePos.X,
                            TouchLoc.Position.Y - SpritePos.Y);
                    }
                }
            }

            // Drags and any multi-touch go to HandleInput, which reads the current touch
            // collection again.
            if (isDragInProgress || IsMultiTouchStarted)
                HandleInput();
            
            base.Update(gameTime);
        }

        /// <summary>
        /// StartScale and StartDistPos anchor FrameScaleRotate, which measures from them rather
        /// than from frame to frame.
        /// </summary>
        void DragStarted()
        {
            StartScale = SelectedText2d.Scale;
            StartDistPos = TouchLoc.Position;
            text2d_Mouse.Position = new Vector2(
                                TouchLoc.Position.X - SpritePos.X,
                                TouchLoc.Position.Y - SpritePos.Y);
            CheckDragMode();
        }
        /// <summary>
        /// Tests the frame body first and then each corner handle. A touch that hits nothing also
        /// moves the frame. In Curve mode with one side selected, the handles on the opposite edge
        /// are hidden, so a hit on them gives Null and the drag does nothing.
        /// </summary>
        void CheckDragMode()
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

            if (SwitchFuncButtonIndex == 1)
            {
                if ((SideValue == 1 && (DragMode == DragModes.LB || DragMode == DragModes.LT))
                    ||
                    (SideValue == -1 && (DragMode == DragModes.RB || DragMode == DragModes.RT)))
                {
                    DragMode = DragModes.Null;
                }
            }
        }

        /// <summary>
        /// Counts touches in the Moved state. Exactly two with previous locations make a pinch,
        /// exactly one makes a free drag, and any other count does nothing. isPinch only marks that
        /// some gesture was found.
        /// </summary>
        void HandleInput()
        {
            TouchCollection touches = LoaddedEffects.TCollection;

            Vector2 dragValue1 = Vector2.Zero, dragValue2 = Vector2.Zero,
                        actualDragValue1 = Vector2.Zero, actualDragValue2 = Vector2.Zero;
            bool isPinch = false;
            GestureType gestureType = new GestureType();

            float pointerDown = 0f;
            for (int i = 0; i < touches.Count; i++)
            {
                if (touches[i].State == TouchLocationState.Moved)
                    pointerDown++;
            }

            if (pointerDown == 2)
            {
                TouchLocation prevLoc1, prevLoc2;
                bool hasPrevLoc1 = touches[0].TryGetPreviousLocation(out prevLoc1);
                bool hasPrevLoc2 = touches[1].TryGetPreviousLocation(out prevLoc2);

                if (hasPrevLoc1 && hasPrevLoc2)
                {
                    dragValue1 = touches[0].Position;
                    dragValue2 = touches[1].Position;

                    actualDragValue1 = dragValue1 - prevLoc1.Position;
                    actualDragValue2 = dragValue2 - prevLoc2.Position;

                    isPinch = true;
                    gestureType = GestureType.Pinch;
                }
            }
            else if (pointerDown == 1)
            {
                TouchLocation prevLoc;
                if (touches[0].TryGetPreviousLocation(out prevLoc))
                {
                    dragValue1 = touches[0].Position;

                    actualDragValue1 = dragValue1 - prevLoc.Position;
                    isPinch = true;

                    gestureType = GestureType.FreeDrag;
                }
            }

            // Process the input.
            if (isPinch)
            {
                // Zoom is clamped to [MinScale, MinScale * MaxScale]. Example: MinScale 0.5 and
                // MaxScale 4 give 0.5..2, and hitting a bound snaps SpriteScale to it with a
                // factor of 1. Coordinates are made local to Rectf before the scale factor and
                // translation are computed.
                if (IsMultiTouchStarted && gestureType == GestureType.Pinch)
                {
                    float oldSpriteSale = SpriteScale;
                    Vector2 ry = new Vector2(-Rectf.X, -Rectf.Y);
                    ScaleFactor = (dragValue1 + ry).GetScaleFactor(dragValue2 + ry, actualDragValue1, actualDragValue2);
                    if (SpriteScale * ScaleFactor < MinScale)
                    {
                        SpriteScale = MinScale;
                        ScaleFactor = 1f;
                    }
                    else if (SpriteScale * ScaleFactor > (MinScale * MaxScale))
                    {
                        SpriteScale = MinScale * MaxScale;
                        ScaleFactor = 1f;
                    }
                    Vector2 translationDelta = (dragValue1 + ry).GetTranslationDelta(dragValue2 + ry, actualDragValue1, actualDragValue2, SpritePos, ScaleFactor);
                    SpriteScale *= ScaleFactor;
                    if (SpriteScale != oldSpriteSale)
                    {
                        ApplyZoom(oldSpriteSale, SpriteScale);
                    }
                    // ApplyZoom already scaled the frame by the zoom ratio. With no frame active
                    // this division cancels that, so an idle frame keeps its size in screen
                    // pixels.
                    if (!IsPinchStarted && !IsBodyCurvesStarted)
                    {
                        SelectedText2d.Scale /= ScaleFactor;
                    }
                    SpritePos += translationDelta;
                }
                else if (gestureType == GestureType.FreeDrag && !IsMultiTouchStarted)
                {                    
                    // Move mode pans the image. In the edit modes a drag changes the frame only
                    // while one is active, and returns before CheckDrawableArea, so the image
                    // position stays as it is.
                    if (SwitchFuncButtonIndex == 0)
                    {
                        SpritePos += actualDragValue1;
                    }
                    else
                    {
                        if (IsPinchStarted || IsBodyCurvesStarted)
                        {
                            switch (DragMode)
                            {
                                case DragModes.Texture:
                                    SelectedText2d.Position += actualDragValue1;
                                    break;
                                case DragModes.LT:
                                case DragModes.LB:
                                case DragModes.RT:
                                case DragModes.RB:
                                    FrameScaleRotate();
                                    break;
                            }

                            if (SwitchFuncButtonIndex == 1)//body
                            {
                                IsFastRenderBodyCurvesEffectInDraw = true;
                            }
                            else if (SwitchFuncButtonIndex == 2)//pinch
                            {
                                IsFastRenderPinchEffectInDraw = true;
                            }
                        }
                        return;
                    }                       
                }
                CheckDrawableArea();
            }
        }
        /// <summary>
        /// Keeps the image placed sensibly on each axis. When it is no larger than the view, it is
        /// pushed fully inside. When larger, its edges are kept covering the view. Example: view
        /// 1000 wide, image shown 800 wide at X 300 gives a right edge of 1100, so X becomes 200.
        /// </summary>
        void CheckDrawableArea()
        {
            float newWidth = SpritePos.X + Text2DSource.Width * SpriteScale;
            if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (newWidth > (float)(ImageBgRectf.Width) && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X += ((float)ImageBgRectf.Width) - newWidth;
            }
            else if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (newWidth < (float)(ImageBgRectf.Width) && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X += ((float)ImageBgRectf.Width) - newWidth;
            }
            float newHeight = SpritePos.Y + Text2DSource.Height * SpriteScale;
            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (newHeight > (float)(ImageBgRectf.Height) && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y += ((float)ImageBgRectf.Height) - newHeight;
            }
            else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (newHeight < (float)(ImageBgRectf.Height) && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y += ((float)ImageBgRectf.Height) - newHeight;
            }

            // The visible source area and the composed view both depend on SpritePos, so both are
            // refreshed.
            CalcSourceRect();
            IsUpdateLayoutInDraw = true;
            
        }
        /// <summary>
        /// Finds the visible part of the source, in source pixels, for the live previews. Example:
        /// SpritePos.X -150 at scale 0.5 gives a left edge of 300. The rounding error dx/dy is
        /// added back to the draw position so the cropped draw lines up with the full-image draw.
        /// </summary>
        void CalcSourceRect()
        {
            Texture2D t2d = Text2DSource;

            float sx = (SpritePos.X > 0) ? 0 : (0 - SpritePos.X) / SpriteScale;
            float sy = (SpritePos.Y > 0) ? 0 : (0 - SpritePos.Y) / SpriteScale;

            float w = (Rectf.Width / SpriteScale);
            float h = (Rectf.Height / SpriteScale);

            // Width and height are capped at the texture size, so a zoomed-out image draws in
            // full.
            if (w > t2d.Width) w = t2d.Width;
            if (h > t2d.Height) h = t2d.Height;

            int rX = (int)Math.Round(sx);
            int rY = (int)Math.Round(sy);

            float dx = rX - sx;
            float dy = rY - sy;

            SourceRect = new Rectangle(
                rX,
                rY,
                (int)Math.Round(w),
                (int)Math.Round(h));

            SpritePosSourceRect = new Vector2(
                SpritePos.X < 0 ? 0 : (int)Math.Ceiling(SpritePos.X),
                SpritePos.Y < 0 ? 0 : (int)Math.Ceiling(SpritePos.Y));
            SpritePosSourceRect += new Vector2(dx, dy);
        }

        /// <summary>
        /// Resizes the frame from the drag since the handle was pressed. The movement is doubled
        /// because the frame is centred, so each edge moves half of a size change. Example: LT
        /// handle dragged by (-20,-10) grows the frame by 40 wide and 20 high. Size limits grow
        /// with the zoom (SpriteScale / MinScale).
        /// </summary>
        void FrameScaleRotate()
        {
            Vector2 drag = (TouchLoc.Position - StartDistPos) * 2;

            //scale
            float sizeScale = (float)SpriteScale / MinScale;
            float width = SelectedText2d.Rect.Width * StartScale.X;
            float height = SelectedText2d.Rect.Height * StartScale.Y;
            float nWidth = width;
            float nHeight = height;
            switch (DragMode)
            {
                case DragModes.LT:
                    nWidth = width + -drag.X;
                    nHeight = height + -drag.Y;
                    break;
                case DragModes.RT:
                    nWidth = width + drag.X;
                    nHeight = height + -drag.Y;
                    break;
                case DragModes.LB:
                    nWidth = width + -drag.X;
                    nHeight = height + drag.Y;
                    break;
                case DragModes.RB:
                    nWidth = width + drag.X;
                    nHeight = height + drag.Y;
                    break;
            }
            float minSize = SelectedText2d.MinSize * sizeScale;
            float maxSize = SelectedText2d.MaxSize * sizeScale;
            if (nWidth > maxSize) nWidth = maxSize;
            if (nWidth < minSize) nWidth = minSize;
            if (nHeight > maxSize) nHeight = maxSize;
            if (nHeight < minSize) nHeight = minSize;
            float nScaleX = nWidth / SelectedText2d.Rect.Width;
            float nScaleY = nHeight / SelectedText2d.Rect.Height;
            SelectedText2d.Scale = new Vector2(nScaleX, nScaleY);

            IsUpdateLayoutInDraw = true;

        }

        /// <summary>
        /// Keeps the frame on the same image spot when zooming. The frame scale, both remembered
        /// scales and the frame position relative to the Rectf origin are all multiplied by
        /// new/old. Example: 0.5 to 1 doubles a position (300,200) over origin (0,100) to
        /// (600,300).
        /// </summary>
        public void ApplyZoom(float scaleOld, float scaleNew)
        {
            Vector2 scale = new Vector2(1f, 1f) / scaleOld * scaleNew;

            SelectedText2d.Scale *= scale;

            BodyCurvesScale *= scale;
            PinchScale *= scale;
            
            Vector2 rPos = new Vector2(Rectf.X, Rectf.Y);
            Vector2 sTextPos = SelectedText2d.Position - rPos;
            SelectedText2d.Position = sTextPos * scale + rPos;
        }

        /// <summary>
        /// Maps the current touch from screen to source pixels: subtract the control origin, image
        /// offset and AddPos, then divide by the display scale. _scale is a factor of 1.
        /// </summary>
        Vector2 GetSpriteTouchPos()
        {
            float scale = SpriteScale * AddScale;
            float _scale = 1;
            Vector2 scaleDiff = new Vector2(1f, 1f) / scale * _scale;
            return new Vector2(
                (TouchLoc.Position.X - Rectf.X - SpritePos.X - AddPos.X) * scaleDiff.X,
                (TouchLoc.Position.Y - Rectf.Y - SpritePos.Y - AddPos.Y) * scaleDiff.Y);
        }

        /// <summary>
        /// Same mapping for a frame position. Frame positions already exclude SpritePos, so it is
        /// not subtracted here.
        /// </summary>
        Vector2 GetSpriteTouchPos(Vector2 pos)
        {
            float scale = SpriteScale * AddScale;
            float _scale = 1;
            Vector2 scaleDiff = new Vector2(1f, 1f) / scale * _scale;
            return new Vector2(
                (pos.X - Rectf.X - AddPos.X) * scaleDiff.X,
                (pos.Y - Rectf.Y - AddPos.Y) * scaleDiff.Y);
        }

        /// <summary>
        /// Fits the image inside rectf while keeping its aspect ratio, and centres it. Example: a
        /// 2000x1000 image in a 1000x800 view gives scales 0.5 and 0.8, so MinScale is 0.5, the
        /// shown size is 1000x500 and SpritePos is (0,150). With update false the zoom is kept but
        /// the position is still recentred.
        /// </summary>
        void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
        {
            float iw = imageSize.Width;
            float ih = imageSize.Height;
            float twidth = rectf.Width;
            float theight = rectf.Height;

            MinScale = 0;
            MinScale = (float)Math.Min((float)twidth / iw, (float)theight / ih);
            FullScreenScaleWidth = (float)twidth / iw;
            FullScreenScaleHeight = (float)theight / ih;
            FullScreenScaledWidth = MinScale * iw;
            FullScreenScaledHeight = MinScale * ih;
            if (update) SpriteScale = MinScale;
            SpritePos = new Vector2(
                (twidth - FullScreenScaledWidth) / 2,
                ((float)theight - FullScreenScaledHeight) / 2);
        }

        /// <summary>
        /// Runs queued work in a fixed order: restore, body-curve pass, pinch pass, then recompose.
        /// A restore must come before a replay, and the recomposition must see the new RT2dEff. The
        /// batch begun here is ended in each branch or inside the live-preview methods.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
            {
                return;
            }

            if (IsStartOverInDraw)
            {
                IsStartOverInDraw = false;
                StartOver();
            }
            if (IsUpdateBodyCurvesEffectInDraw)
            {
                IsUpdateBodyCurvesEffectInDraw = false;
                SetBodyCurvesEffectValues();
                UpdateBodyCurvesEffect();
            }
            if (IsUpdatePinchEffectInDraw)
            {
                IsUpdatePinchEffectInDraw = false;
                SetPinchEffectValues();
                UpdatePinchEffect();
            }
            if (IsUpdateLayoutInDraw)
            {
                IsUpdateLayoutInDraw = false;
                UpdateLayout();
            }

            if (IsComponentAnimation)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            }

            // While fading, the cached view is drawn through the transition shader. Live previews
            // wait until the fade is over.
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
                SBatch.Draw(RT2dControl, Rectf_Location,
                            Color.White);
                SBatch.End();
            }
            else if (IsFastRenderPinchEffectInDraw)
            {
                SetPinchEffectValues();
                UpdatePinchEffectInDraw();
            }
            else if (IsFastRenderBodyCurvesEffectInDraw)
            {
                SetBodyCurvesEffectValues();
                UpdateBodyCurvesEffectInDraw();
            }
            else
            {
                SBatch.Draw(RT2dControl, Rectf_Location,
                            Color.White);
                SBatch.End();
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Hides the two handles on the side opposite the chosen body-curve side. Bloat mode always
        /// shows all four. The bottom-bar clip is then drawn over anything that spills below the
        /// image area, and the single pixel marks the frame centre.
        /// </summary>
        void DrawText2ds()
        {
            UpdateArrowPosition();
            if (SwitchFuncButtonIndex == 2 || SideValue != 1)
            {
                DrawText2d(Text2DLTArrow, ScaleArrowColor,false);
                DrawText2d(Text2DLBArrow, ScaleArrowColor, false);
            }
            if (SwitchFuncButtonIndex == 2 || SideValue != -1)
            {
                DrawText2d(Text2DRTArrow, ScaleArrowColor, false);
                DrawText2d(Text2DRBArrow, ScaleArrowColor, false);
            }

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            SBatch.Draw(Rt2dBgClip, BgPos, null,
                    Color.White, 0, Vector2.Zero, Vector2.One,
                    SpriteEffects.None, 0);

            SBatch.Draw(Text2DPoint,
                        SelectedText2d.Position + new Vector2(SpritePos.X, SpritePos.Y),
                        null,
                        Color.White,
                        0.0f,
                        new Vector2(0.5f, 0.5f),
                        new Vector2(1f * PlatformSpec.Scale, 1f * PlatformSpec.Scale),
                        SpriteEffects.None,
                        0);

            SBatch.End();
        }

        /// <summary>
        /// Resets both the effect target and the source to the backup, discarding every baked edit.
        /// Undo relies on this before replaying.
        /// </summary>
        private void StartOver()
        {
            GraphicsDevice.SetRenderTarget(RT2dEff);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(RT2dSourceBackup, Vector2.Zero, Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(RT2dSourceBackup, Vector2.Zero, Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Continues the Immediate batch started in Draw, so the applied shader pass affects the
        /// next draw. Only the visible source rectangle is drawn, at display scale. While
        /// before/after is held, the shader is skipped to show the unwarped image.
        /// </summary>
        private void UpdatePinchEffectInDraw()
        {
            if (!BtnBeforeAfter.IsTouchCaptured)
            {
                EffPinchBloat.CurrentTechnique.Passes[0].Apply();
            }

            SBatch.Draw(Text2DSource,
                        SpritePosSourceRect + AddPos + Rectf_Location,
                        SourceRect,
                        Color.White,
                        0,
                        Vector2.Zero,
                        SpriteScale * AddScale,
                        SpriteEffects.None,
                        0);

            SBatch.End();

            DrawText2ds();
        }

        /// <summary>
        /// Renders the whole source at full resolution into RT2dEff, through the shader unless
        /// clear is set, with point sampling. When updating, the result is recorded (only if asked
        /// and not cleared) and copied back into the source, which becomes the base for the next
        /// edit. A new UndoValue replaces the stored one so later edits cannot change it.
        /// </summary>
        private void UpdatePinchEffect()
        {
            bool updateEffect = IsPinchEffectUpdate;
            bool clear = IsPinchEffectClear;
            bool AddtoUndoList = IsPinchEffectAddtoUndoList;

            GraphicsDevice.SetRenderTarget(RT2dEff);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, SamplerState.PointClamp, null, null, null, null);

            if (!clear)
            {
                EffPinchBloat.CurrentTechnique.Passes[0].Apply();
            }

            SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);

            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            if (updateEffect)
            {
                if (AddtoUndoList && !clear)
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
        /// Only queues the pass for the next Draw.
        /// </summary>
        private void UpdatePinchEffect(bool updateEffect, bool clear, bool addtoUndoList)
        {
            IsUpdatePinchEffectInDraw = true;
            IsPinchEffectUpdate = updateEffect;
            IsPinchEffectClear = clear;
            IsPinchEffectAddtoUndoList = addtoUndoList;
        }

        /// <summary>
        /// Draws the unwarped view, then a translucent warped copy over it. The origin (frame
        /// position / scale) and the position (base + frame position) line up the same image point,
        /// so the copy overlaps exactly and any rotation turns around the frame position.
        /// </summary>
        private void UpdateBodyCurvesEffectInDraw()
        {            
            SBatch.Draw(Text2DSource,
                        SpritePosSourceRect + AddPos + Rectf_Location,
                        SourceRect,
                        Color.White,
                        0,
                        Vector2.Zero,
                        SpriteScale * AddScale,
                        SpriteEffects.None,
                        0);
            if (!BtnBeforeAfter.IsTouchCaptured)
            {
                EffBodyCurves.CurrentTechnique.Passes[0].Apply();
            }
            SBatch.Draw(Text2DSource,
                        SpritePosSourceRect + AddPos + Rectf_Location + SelectedText2d.Position,
                        SourceRect,
                        Color.FromNonPremultiplied(255, 255, 255, 100),
                        SelectedText2d.Rotation,
                        SelectedText2d.Position / (SpriteScale * AddScale),
                        SpriteScale * AddScale,
                        SpriteEffects.None,
                        0);

            SBatch.End();

            DrawBodyCurvesIndicator();
            DrawText2ds();
        }

        /// <summary>
        /// Animated frame outline. The clock advances 0.05 per Draw. The thickness is divided by
        /// the frame scale, so it stays about the same on screen. The aspect values normalise the
        /// longer side to 1. Pass 0 is used for a positive ruler value and pass 1 for zero or
        /// negative.
        /// </summary>
        private void DrawBodyCurvesIndicator()
        {
            curvesIndicatorITime += 0.05f;
            Text2d spt = SelectedText2d;
            float w = spt.Texture2D.Width * spt.Scale.X;
            float h = spt.Texture2D.Height * spt.Scale.Y;
            EffBodyCurvesIndicator.Parameters["thickness"].SetValue(0 + 800f / Math.Min(spt.Scale.X, spt.Scale.Y));
            EffBodyCurvesIndicator.Parameters["iTime"].SetValue(curvesIndicatorITime);
            if (w > h)
            {
                EffBodyCurvesIndicator.Parameters["aspectRatioW"].SetValue(h / w);
                EffBodyCurvesIndicator.Parameters["aspectRatioH"].SetValue(1f);
            }
            else
            {
                EffBodyCurvesIndicator.Parameters["aspectRatioW"].SetValue(1f);
                EffBodyCurvesIndicator.Parameters["aspectRatioH"].SetValue(w / h);
            }

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            EffBodyCurvesIndicator.Parameters["side"].SetValue(SideValue);
            if (BodyCurvesValue > 0)
            {
                EffBodyCurvesIndicator.CurrentTechnique.Passes[0].Apply();
            }
            else
            {
                EffBodyCurvesIndicator.CurrentTechnique.Passes[1].Apply();
            }

            SBatch.Draw(
                Text2DPoint,
                spt.Position + new Vector2(SpritePos.X, SpritePos.Y),
                null,
                Color.White,
                spt.Rotation,
                spt.Origin,
                spt.Scale,
                SpriteEffects.None,
                0);


            SBatch.End();
        }

        /// <summary>
        /// Draws the source once plain and once through the shader on top, unless clear, in which
        /// case both draws are plain. The update and undo steps match UpdatePinchEffect.
        /// </summary>
        private void UpdateBodyCurvesEffect()
        {
            bool updateEffect = IsBodyCurvesEffectUpdate;
            bool clear = IsBodyCurvesEffectClear;
            bool AddtoUndoList = IsBodyCurvesEffectAddtoUndoList;

            GraphicsDevice.SetRenderTarget(RT2dEff);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, SamplerState.PointClamp, null, null, null, null);

            SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);

            if (!clear)
                EffBodyCurves.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);

            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            if (updateEffect)
            {
                if (AddtoUndoList && !clear)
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
        /// Only queues the pass for the next Draw.
        /// </summary>
        private void UpdateBodyCurvesEffect(bool updateEffect, bool clear, bool addtoUndoList)
        {
            IsUpdateBodyCurvesEffectInDraw = true;
            IsBodyCurvesEffectUpdate = updateEffect;
            IsBodyCurvesEffectClear = clear;
            IsBodyCurvesEffectAddtoUndoList = addtoUndoList;
        }

        /// <summary>
        /// Composes the view. It normally shows RT2dEff. While before/after is held it shows the
        /// committed source if a frame is active, otherwise the original backup.
        /// </summary>
        void UpdateLayout()
        {
            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            if (!BtnBeforeAfter.IsTouchCaptured)
            {
                SBatch.Draw(RT2dEff, SpritePos + AddPos,
                           null,
                           Color.White, 0, Vector2.Zero, SpriteScale * AddScale, SpriteEffects.None, 0);
            }
            else if (IsPinchStarted || IsBodyCurvesStarted)
            {
                SBatch.Draw(Text2DSource, SpritePos + AddPos,
                           null,
                           Color.White, 0, Vector2.Zero, SpriteScale * AddScale, SpriteEffects.None, 0);
            }
            else
            {
                SBatch.Draw(RT2dSourceBackup, SpritePos + AddPos,
                           null,
                           Color.White, 0, Vector2.Zero, SpriteScale * AddScale, SpriteEffects.None, 0);
            }

            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

        }

        /// <summary>
        /// With border, a circle outline is drawn by stretching the white pixel to the frame size
        /// plus FrameDistance. The thickness 7 / max side keeps the line about 7 pixels wide.
        /// Without border, the texture itself is drawn in the given colour, which is how
        /// DrawText2ds uses it.
        /// </summary>
        void DrawText2d(Text2d text2d, Color color, bool border = true)
        {
            if (border)
            {
                float w = text2d.Texture2D.Width * text2d.Scale.X + FrameDistance;
                float h = text2d.Texture2D.Height * text2d.Scale.Y + FrameDistance;
                Vector2 iScale = new Vector2(w, h);

                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

                EffCircleOutline.Parameters["Thickness"].SetValue(7 / Math.Max(w, h));
                EffCircleOutline.CurrentTechnique.Passes[0].Apply();

                SBatch.Draw(
                Text2DPoint,
                text2d.Position + new Vector2(SpritePos.X, SpritePos.Y),
                null,
                Color.White,
                text2d.Rotation,
                new Vector2(0.5f, 0.5f),
                iScale,
                text2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                0);
                SBatch.End();
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                {
                    SBatch.Draw(
                    text2d.Texture2D,
                    text2d.Position + new Vector2(SpritePos.X, SpritePos.Y),
                    null,
                            color,
                            text2d.Rotation,
                            text2d.Origin,
                            text2d.Scale,
                            text2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                            0);
                }
                SBatch.End();
            }
        }
        /// <summary>
        /// All handles share the frame's position and rotation, and each origin pushes its arrow to
        /// one padded corner, so they follow rotation. Example: padded frame 220x120 and 40x40
        /// arrows at scale 1 give an LT origin of (130,80), which centres that arrow at (-110,-60)
        /// from the frame. The RT origin X of -90 centres it at +110.
        /// </summary>
        void UpdateArrowPosition()
        {
            Text2d spt = SelectedText2d;

            float w = spt.Texture2D.Width * spt.Scale.X + FrameDistance;
            float h = spt.Texture2D.Height * spt.Scale.Y + FrameDistance;

            Vector2 hieScale = new Vector2(w / 2, h / 2);

            Vector2 tleHOrigin = new Vector2(Text2DLTArrow.Texture2D.Width / 2f, Text2DLTArrow.Texture2D.Height / 2f);
            Vector2 tleOrigin = (hieScale / Text2DLTArrow.Scale) + tleHOrigin;
            Vector2 tteOrigin = new Vector2(-(tleOrigin.X - Text2DRTArrow.Texture2D.Width), tleOrigin.Y);
            Vector2 bleOrigin = new Vector2(tleOrigin.X, -tteOrigin.Y + Text2DLBArrow.Texture2D.Height);
            Vector2 bteOrigin = new Vector2(tteOrigin.X, bleOrigin.Y);

            Text2DLTArrow.Position = spt.Position;
            Text2DLTArrow.Origin = tleOrigin;
            Text2DLTArrow.Rotation = spt.Rotation;
            Text2DRTArrow.Position = spt.Position;
            Text2DRTArrow.Origin = tteOrigin;
            Text2DRTArrow.Rotation = spt.Rotation;

            Text2DLBArrow.Position = spt.Position;
            Text2DLBArrow.Origin = bleOrigin;
            Text2DLBArrow.Rotation = spt.Rotation;
            Text2DRBArrow.Position = spt.Position;
            Text2DRBArrow.Origin = bteOrigin;
            Text2DRBArrow.Rotation = spt.Rotation;
        }
        /// <summary>
        /// Writes RT2dEff, the last pass output, into the source. Whatever that pass produced, a
        /// baked edit or a live preview, becomes the result.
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
        /// Removes the component from the game and frees its animations, render targets, pixel
        /// textures and frame sprites. The source texture is disposed only when
        /// IsDisposeSourceAfterUnload is set, since the caller passed it in.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;

            Game.Components.Remove(this);

            FAnimationForFade.Unload();
            V4AnimationForResize.Unload();

            if (TransformAnimation != null)
            {
                TransformAnimation.Unload();
            }
            if (ScaleAnimation != null)
            {
                ScaleAnimation.Unload();
            }

            if (IsDisposeSourceAfterUnload)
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
