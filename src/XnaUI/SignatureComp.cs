/*
 * Lets the user place signature images as layers over a background texture, arrange them by touch,
 * and bake them into that texture. LoadContent builds the child buttons and opacity slider and
 * adds them to Game.Components, then fits the background into the area above the button row.
 * Update reads the shared touch snapshot from LoaddedEffects once per change, hit-tests layers and
 * corner handles per pixel, and turns drags and pinches into layer moves, scale-rotate or
 * background zoom. Any visual change only sets IsUpdateLayoutInDraw, and Draw then re-renders the
 * whole scene into RT2dControl before blitting it. Adding or editing goes through a
 * UISignatureConfigComp dialog whose cancel-button click commits the result here, and OK calls
 * SaveResult before the exit animation ends in Unload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using XNAAnimation;
using SharedClasses;

namespace XnaUI
{
    /// <summary>
    /// Owns the child controls it creates in LoadComponents, but they live in Game.Components on
    /// their own, so their visibility is driven from here through their matrix animations and
    /// Unload calls.
    /// </summary>
    public class SignatureComp : Microsoft.Xna.Framework.DrawableGameComponent
    {
        /// <summary>
        /// Taken from Game.Services in LoadContent and shared with the rest of the game; this class
        /// begins and ends batches on it but never disposes it.
        /// </summary>
        SpriteBatch SBatch;

        /// <summary>
        /// Offscreen composite of background plus layers, sized to ImageBgRectf; UpdateLayout
        /// redraws it and Draw blits it at Rectf_Location, and ReSize disposes and recreates it.
        /// </summary>
        RenderTarget2D RT2dControl;

        /// <summary>
        /// Text2DSource is both the background and, in SaveResult, the render target the result is
        /// written back into. Text2DPoint and Text2DFade are 1x1 textures built in LoadContent: the
        /// point is stretched into outline quads and the fade one feeds the fade shader.
        /// </summary>
        Texture2D Text2DSource, Text2DFade, Text2DPoint;

        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }
        UIButtonView BtnBeforeAfter;
        UIButtonView BtnEdit;
        UIButtonView BtnDelete;
        UIButtonView BtnAdd;
        UISliderView SliderOpacity;

        /// <summary>
        /// Replaced by a new instance on every ShowSignatureDialog call; its BrushRGBColor and
        /// Text2DSource are read back when its cancel button is clicked.
        /// </summary>
        UISignatureConfigComp SignatureConfigComp;

        /// <summary>
        /// Four corner handles sharing one image; UpdateArrowPosition places them on the selected
        /// layer's corners through their origins, and CheckDragMode hit-tests them to choose the
        /// LB, LT, RB or RT drag mode.
        /// </summary>
        Text2d Text2DLTArrow, Text2DRTArrow, Text2DLBArrow, Text2DRBArrow;

        /// <summary>
        /// Tiny probe sprite moved to the touch point in layer space (touch minus Rectf origin
        /// minus SpritePos) so PerPixelCollision can test it against layers and handles.
        /// </summary>
        Text2d text2d_Mouse;

        Effect EffFade;

        Effect EffCircleOutline;
        Effect EffRectangleOutLine;
        
        /// <summary>
        /// Cached after LoadContent or ReSize; Rectf_Location is where RT2dControl is drawn and is
        /// subtracted in AddTexture to turn screen coordinates into layer space.
        /// </summary>
        Vector2 Rectf_Location;

        Vector2 ItemsRectf_Location;

        #region Variables
        /// <summary>
        /// Signature layers in draw order, so the last item is drawn on top; CheckDragMode searches
        /// from the end, which picks the topmost layer under the finger.
        /// </summary>
        List<Text2d> text2dList = new List<Text2d>();
        /// <summary>
        /// Carried between dialog sessions: handed to each new dialog and read back from it when
        /// the dialog's cancel button fires.
        /// </summary>
        RGBColor BrushColor = new RGBColor(0, 0, 0);

        TouchCollection TCollection;
        /// <summary>
        /// TouchLoc is always the first touch of the snapshot; PrevLoc receives its previous
        /// location and decides whether a touch is new or continuing.
        /// </summary>
        TouchLocation TouchLoc, PrevLoc;

        /// <summary>
        /// Fade progress fed to the fade shader: opening animates it from 1 to 0 and closing from 0
        /// to 1, which is how FAnimationForFade_Finished tells the two apart.
        /// </summary>
        float Fade = 1;

        /// <summary>
        /// True from an Edit click until the dialog closes, so the dialog result replaces the
        /// selected layer's texture instead of adding a new layer.
        /// </summary>
        bool IsEditStarted;

        /// <summary>
        /// While true, Update stops before touch handling and UpdateLayout leaves the layers out,
        /// so only the background shows behind the dialog.
        /// </summary>
        bool IsAddTextDialogOnScreen;

        /// <summary>
        /// With MoveLayer, single-finger drags move, scale or rotate the selected layer; with None,
        /// HandleInput would pan the background instead.
        /// </summary>
        PaintModes PaintMode = PaintModes.MoveLayer;
        /// <summary>
        /// Which part of the selected layer the current drag grabbed; reset to Null when the finger
        /// lifts or no touches remain.
        /// </summary>
        DragModes DragMode = DragModes.Null;

        /// <summary>
        /// ScaleFrameColor converted to 0..1 channels once in LoadContent, so later changes to
        /// ScaleFrameColor do not reach the outline effects.
        /// </summary>
        Vector3 ScaleFrameColorV3;

        /// <summary>
        /// StartScale, StartPos, StartAngle and StartDistance are captured by DragStarted at the
        /// moment a layer is grabbed and read by FrameScaleRotate on every later move of that drag.
        /// </summary>
        Vector2 StartScale = Vector2.Zero;
        Vector2 StartPos = Vector2.Zero;

        float StartAngle;
        float StartDistance;

        /// <summary>
        /// Aspect ratios of the selected layer's displayed size at drag start; wAspectRatio is
        /// height over width, so a 200x100 display gives 0.5 and FrameScaleRotate keeps that
        /// proportion while scaling.
        /// </summary>
        float wAspectRatio;
        float hAspectRatio;

        /// <summary>
        /// Set as soon as more than one touch is seen and cleared only when every finger has
        /// lifted, so a pinch that drops to one finger does not turn into a layer drag.
        /// </summary>
        bool IsMultiTouchStarted;
        /// <summary>
        /// Texture width divided by its diagonal, set in DragStarted; a 300x400 texture gives
        /// 300/500 = 0.6, which converts the change in finger distance into a width change.
        /// </summary>
        float StartDiagonal;
        #endregion

        #region Properties
        /// <summary>
        /// Setting this to true also drops touch capture so an ongoing drag ends; while true,
        /// Update returns before using the snapshot.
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
        /// Set once a close or dispose animation starts; from then on Update only advances
        /// animations and ignores input.
        /// </summary>
        public bool IsDisposing { get; private set; }
        public bool IsTouchCaptured { get; private set; }
        private bool IsPaintModeMove
        {
            get { return PaintMode == PaintModes.None || PaintMode == PaintModes.MoveLayer; }
        }

        private bool IsPaintModePaint
        {
            get { return PaintMode == PaintModes.Paint || PaintMode == PaintModes.PaintMore || PaintMode == PaintModes.Eraser; }
        }

        /// <summary>
        /// Both are in scaled pixels once LoadComponents finishes (multiplied by
        /// PlatformSpec.Scale); ItemsRectf is Rectf less Padding, and GetRectf converts Rectf back
        /// to unscaled units.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }

        /// <summary>
        /// FullScreenScaleWidth and FullScreenScaleHeight are the image-area-to-image ratios per
        /// axis; the Scaled pair is the image size at the fit scale, all computed by
        /// UpdateImageScale.
        /// </summary>
        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }

        /// <summary>
        /// ScaleFactor is the last pinch step; SpriteScale is the current zoom of the background,
        /// reset to the fit scale by UpdateImageScale and clamped during pinches.
        /// </summary>
        public float ScaleFactor { get; private set; }
        public float SpriteScale { get; private set; }

        /// <summary>
        /// Dirty flag: when set, the next Draw rebuilds RT2dControl through UpdateLayout and clears
        /// it.
        /// </summary>
        public bool IsUpdateLayoutInDraw { get; private set; }

        public bool IsDemoFinished;

        /// <summary>
        /// Multiplies by (pi/2)/90, which equals pi/180, so 90 degrees becomes pi/2.
        /// </summary>
        public float ConvertToRadian(float degree)
        {
            return degree * (MathHelper.PiOver2 / 90);
        }
        #endregion
        #region Settings
        /// <summary>
        /// In demo mode the OK button is left out of every slide animation and is unloaded directly
        /// on close, and Clean sets IsDemoFinished.
        /// </summary>
        public bool IsDemo = false;
        bool _IsDontTouch;
        /// <summary>
        /// In unscaled units; applied to Rectf before LoadComponents and ReSize scale the
        /// rectangles.
        /// </summary>
        public Margin Padding;

        /// <summary>
        /// Used as the sprite batch transform in Draw while IsComponentAnimation is true;
        /// ComponentAnimation rebuilds it each frame.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;

        public bool IsInitWithFadeAnimation = false;
        public bool IsDisposeSourceAfterUnload = false;
        /// <summary>
        /// Clear colour of RT2dControl, visible wherever the fitted background does not cover the
        /// image area.
        /// </summary>
        public Color ControlBgColor = Color.Transparent;
        public Color BgColor;

        /// <summary>
        /// Tint for the corner handles; with the default Transparent they are still hit-tested but
        /// draw nothing visible.
        /// </summary>
        public Color ScaleArrowColor = Color.Transparent;
        public Color ScaleFrameColor;

        /// <summary>
        /// When false, touching a layer selects it and starts dragging at once; when true, touching
        /// a different layer only selects it and DragMode stays Null until a later touch.
        /// </summary>
        public bool IsClickForSelectToTexture = false;

        /// <summary>
        /// MinScale is overwritten by UpdateImageScale with the fit scale. MaxScale is a
        /// multiplier, so the zoom upper limit is MinScale*MaxScale; with 0.5 and 4 the limit is 2.
        /// </summary>
        public float MinScale;
        public float MaxScale;

        /// <summary>
        /// Extra size added to a layer's displayed width and height for its outline and handle
        /// placement.
        /// </summary>
        public float FrameDistance = 0;

        public float FadeAnimDuralation;
        /// <summary>
        /// Created fresh by each SetMatrixAnimation call; IsHide and IsDispose tell
        /// ComponentAnimation what to do once the translation animation ends.
        /// </summary>
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;
        bool IsHide, IsDispose;
        #endregion

        /// <summary>
        /// Top-left of the background inside RT2dControl; layers are stored relative to it and
        /// drawn at Position + SpritePos, so panning moves them along with the image.
        /// </summary>
        Vector2 SpritePos = Vector2.Zero;

        /// <summary>
        /// Drives an animated ReSize: Update feeds each interpolated rectangle back into ReSize
        /// with animated left false.
        /// </summary>
        Vector4Animation V4AnimationForResize;

        Sizef WindowSize;
        /// <summary>
        /// Centre of ImageBgRectf in screen coordinates; AddTexture centres new layers on it.
        /// </summary>
        Vector2 ScreenCenter;

        /// <summary>
        /// True only while the opacity slider holds the touch, toggled by its capture events.
        /// </summary>
        bool IsDrawValues = false;

        FloatAnimation FAnimationForFade;

        public FrameTypes FrameType = FrameTypes.Circle;

        /// <summary>
        /// Mirror of the slider value in 0..255; Update compares the two to detect slider moves,
        /// and selecting a layer copies that layer's opacity into it.
        /// </summary>
        float OpacityValue = 255;
        /// <summary>
        /// Used by ComponentOpenAnimation; the other animation methods declare a local Duralation
        /// that hides this field.
        /// </summary>
        float Duralation = 1;
        float Delay = 0;

        #region ComponentsStartY
        /// <summary>
        /// Top of the bottom button row, still in unscaled units because it is computed before
        /// Rectf is scaled, which is why ImageBgRectf multiplies it by PlatformSpec.Scale.
        /// </summary>
        float ComponentsStartY;
        #endregion

        #region RT2d Image Bg

        Vector2 OriginSource;
        /// <summary>
        /// Area above the button row where the background and layers are shown; its X comes from
        /// ItemsRectf but its width from Rectf.
        /// </summary>
        Rectanglef ImageBgRectf;

        Vector2 LastMin;
        #endregion

        /// <summary>
        /// Last value of LoaddedEffects.TCollectionIndex that Update handled; an unchanged value
        /// makes Update return early, so each touch snapshot is processed once.
        /// </summary>
        int TCollectionIndex = -1;

        /// <summary>
        /// rect is in unscaled units; the texture passed by ref is only stored, and it must be a
        /// RenderTarget2D for SaveResult to write into it.
        /// </summary>
        public SignatureComp(Game game, Rectanglef rect, ref Texture2D text2DSource)
            : base(game)
        {
            this.Rectf = rect;
            this.Text2DSource = text2DSource;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Order matters: LoadComponents sets ItemsRectf, ComponentsStartY and the scaled Rectf
        /// that ImageBgRectf needs, RT2dControl is sized from ImageBgRectf, and UpdateImageScale
        /// needs both.
        /// </summary>
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            // SetData with -1 sets every bit of the single packed pixel, and with 0 clears every
            // bit.
            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DPoint.SetData(new int[] { -1 });

            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DFade.SetData(new int[] { 0 });

            OriginSource = new Vector2((float)Text2DSource.Width / 2, (float)Text2DSource.Height / 2);

            #region LoadComponents

            LoadComponents();
            // Height runs from the scaled top of Rectf to just above the button row; with Rectf.Y
            // 0, ComponentsStartY 400, ItemsMargin 10 and Scale 2 it is 390*2 = 780.
            ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);

            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);
            #endregion

            #region Effects

            #region FadeEffect

            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);
            #endregion

            #region ScaleFrameOutline

            // Converts the byte channels to the 0..1 floats the outline shaders take, so 255
            // becomes 1 and 128 about 0.5.
            ScaleFrameColorV3 = new Vector3(
                ((float)ScaleFrameColor.R / 255),
                ((float)ScaleFrameColor.G / 255),
                ((float)ScaleFrameColor.B / 255));

            EffCircleOutline = LoaddedEffects.CircleOutline;
            // Starting value only; DrawText2d recomputes Thickness, and the rectangle's feather,
            // for each outlined layer so the line stays a similar pixel width.
            EffCircleOutline.Parameters["Thickness"].SetValue(0.04f);
            EffCircleOutline.Parameters["Zoom"].SetValue(1f);
            EffCircleOutline.Parameters["Alpha"].SetValue(1f);
            EffCircleOutline.Parameters["Color"].SetValue(ScaleFrameColorV3);

            EffRectangleOutLine = LoaddedEffects.RectangleOutLine;
            EffRectangleOutLine.Parameters["feather"].SetValue(0.003f);
            EffRectangleOutLine.Parameters["Color"].SetValue(ScaleFrameColorV3);
            #endregion
            #endregion
            #region Init Positions

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);

            // Computed from the final ImageBgRectf, so the corner handles and new layers start at
            // the middle of the image area.
            ScreenCenter = new Vector2(ImageBgRectf.Width / 2 + ImageBgRectf.X, ImageBgRectf.Height / 2 + ImageBgRectf.Y);

            float floatScale = PlatformSpec.RealResolution.Width;
            LastMin = new Vector2((WindowSize.Width - Text2DSource.Width * SpriteScale) / 2,
                (WindowSize.Height - Text2DSource.Height * SpriteScale) / 2);

            // Sets SpriteScale to the fit scale and centres SpritePos inside ImageBgRectf.
            UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);

            #endregion

            #region ScaleFrame

            float FrameSize = PlatformSpec.ScaleFrameSize; 

            // All four handles start identical; only the origins later set by UpdateArrowPosition
            // send each one to a different corner.
            Text2DLTArrow = XnaHelper.CreateText2d(@"Content/ScaleFrame/ScaleFrameS.png", FrameSize, ScreenCenter, 0f, 1f, 1f);
            Text2DRTArrow = XnaHelper.CreateText2d(@"Content/ScaleFrame/ScaleFrameS.png", FrameSize, ScreenCenter, 0f, 1f, 1f);
            Text2DLBArrow = XnaHelper.CreateText2d(@"Content/ScaleFrame/ScaleFrameS.png", FrameSize, ScreenCenter, 0f, 1f, 1f);
            Text2DRBArrow = XnaHelper.CreateText2d(@"Content/ScaleFrame/ScaleFrameS.png", FrameSize, ScreenCenter, 0f, 1f, 1f);
            #endregion

            text2d_Mouse = XnaHelper.CreateText2d(@"Content/ComponentIcons/1x1.png", FrameSize, new Vector2(0f, 0f), 0f, 1f, 1f);

            FAnimationForFade = new FloatAnimation();
            // The same handler runs at the end of both fade directions and checks Fade to tell
            // open from close.
            FAnimationForFade.Finished += FAnimationForFade_Finished;
            V4AnimationForResize = new Vector4Animation();

            // Forces the first Draw to render the background into RT2dControl, which is otherwise
            // empty.
            IsUpdateLayoutInDraw = true;

            if (IsInitWithFadeAnimation)
            {
                FadeOpenAnimation();
            }

            base.LoadContent();
        }

        #region LoadComponents
        /// <summary>
        /// Child rectangles are built in the same unscaled units as the constructor's rect; Rectf
        /// and ItemsRectf are scaled only at the end of this method.
        /// </summary>
        private void LoadComponents()
        {
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            float ButtonSize = PlatformSpec.PanelHeight;
            float AreaSize = ButtonSize;
            float SliderHeight = PlatformSpec.SliderHeight;

            float ItemsMargin = PlatformSpec.ItemsMargin;
            float CornerRadius = PlatformSpec.ItemsCornerRadius;

            // The button row sits ItemsMargin above the bottom of ItemsRectf; with ItemsRectf Y 0,
            // height 500, margin 10 and button 60 it starts at 430.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (ItemsMargin + ButtonSize);

            #region Cancel Button

            // The left edge moves left by half the button size times the corner radius.
            Rectanglef Cancel_Rectf = new Rectanglef(ItemsRectf.X + (-ButtonSize / 2 * CornerRadius), ComponentsStartY, ButtonSize, ButtonSize);
            CancelButton = new UIButtonView(Game, Cancel_Rectf, SwitchModes.Release, @"Content/ComponentIcons/Cancel.png", null, ButtonContentModes.IconTextVertical, "")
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
                ThumbColor = PlatformSpec.UIThumbColor
            };
            CancelButton.Initialize();
            // Hidden and disabled here; ComponentOpenAnimation at the end of this method brings
            // OK, Cancel and Add in from below.
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            CancelButton.DrawOrder = 101;
            Game.Components.Add(CancelButton);
            // Closing via Cancel discards the layers without calling SaveResult.
            CancelButton.Clicked += new EventHandler(CancelButton_Clicked);
            #endregion

            #region Ok Button

            Rectanglef Ok_Rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - ButtonSize, ComponentsStartY, ButtonSize, ButtonSize);
            OkButton = new UIButtonView(Game, Ok_Rectf, SwitchModes.Release, @"Content/ComponentIcons/Ok.png", null, ButtonContentModes.IconTextVertical, "")
            {
                CornerRadius = CornerRadius,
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
            OkButton.Clicked += new EventHandler(OkButton_Clicked);
            #endregion

            #region Add Button

            float BtnAddSizeW = AreaSize;
            float BtnAddSizeH = AreaSize;

            // Centred in the button row, the same spot the opacity slider uses, so the two are
            // never shown together: the edit animations slide one out as the other comes in.
            Rectanglef BtnAdd_Rect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - BtnAddSizeW / 2,
                ComponentsStartY + (AreaSize - BtnAddSizeH) / 2, BtnAddSizeW, BtnAddSizeH);
            BtnAdd = new UIButtonView(
                Game, BtnAdd_Rect, SwitchModes.Release, @"Content/ComponentIcons/Signature.png",
                null, ButtonContentModes.IconTextVertical, Strings.GetString("Add"))
            {
                BlockMultiTouchDuralation = 0.75f,
                CornerRadius = CornerRadius,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            BtnAdd.Initialize();
            BtnAdd.DrawOrder = 103;
            Game.Components.Add(BtnAdd);
            BtnAdd.DrawOrder = 115;

            BtnAdd.Clicked += new EventHandler(BtnAdd_Clicked);
            #endregion

            #region SliderOpacity

            float SliderSizeW = (float)Rectf.Width / 1.5f;
            float SliderSizeH = SliderHeight;
            // Centred in the button row at two thirds of the width of Rectf.
            Rectanglef SliderOpacity_Rect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SliderSizeW / 2,
                ComponentsStartY + (AreaSize - SliderSizeH) / 2, SliderSizeW, SliderSizeH);

            // Range 0..255 matches the alpha byte used when layers are drawn with
            // Color.FromNonPremultiplied.
            SliderOpacity = new UISliderView(Game, SliderOpacity_Rect, 0, 255, OpacityValue)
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
            SliderOpacity.Initialize();
            SliderOpacity.DrawOrder = 104;
            SliderOpacity.Visible = false;
            SliderOpacity.Enabled = false;
            Game.Components.Add(SliderOpacity);
            // Capture start and end only toggle IsDrawValues; value changes are polled in Update
            // instead.
            SliderOpacity.TouchCaptureStarted += new EventHandler(SliderOpacity_TouchCaptureStarted);
            SliderOpacity.TouchCaptureFinished += new EventHandler(SliderOpacity_TouchCaptureFinished);
            #endregion

            #region BeforeAfter

            // Placed at the top-right corner of Rectf, inset by ItemsMargin.
            Rectanglef BeforeAfter_Rect = new Rectanglef(Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin),
                Rectf.Y + PlatformSpec.ItemsMargin,
                PlatformSpec.BeforeAfterButtonSize, PlatformSpec.BeforeAfterButtonSize);
            BtnBeforeAfter = new UIButtonView(
                Game, BeforeAfter_Rect, SwitchModes.Release, @"Content/ComponentIcons/BeforeAfter.png",
                null, ButtonContentModes.IconTextVertical, "")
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
            // While this button holds the touch, UpdateLayout leaves the layers out to show the
            // plain background; both events set the dirty flag so the view switches at once.
            BtnBeforeAfter.TouchCaptureStarted += new EventHandler(BtnBeforeAfter_TouchCaptureStarted);
            BtnBeforeAfter.TouchCaptureFinished += new EventHandler(BtnBeforeAfter_TouchCaptureFinished);
            BtnBeforeAfter.Enabled = false;
            BtnBeforeAfter.Visible = false;
            BtnBeforeAfter.DrawOrder = 300;
            #endregion

            // Edit and Delete use 80 percent of the panel height.
            float ButtonSmallSize = PlatformSpec.PanelHeight * 0.8f;

            #region BtnEdit

            // Edit and Delete sit just above the button row at the right edge, Delete outermost
            // and Edit one button and one margin further in.
            Rectanglef Edit_Rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - (ButtonSmallSize * 2 + PlatformSpec.ItemsMargin * 2),
                ComponentsStartY - ButtonSmallSize - PlatformSpec.ItemsMargin * 2,
                ButtonSmallSize, ButtonSmallSize);

            BtnEdit = new UIButtonView(Game, Edit_Rectf, SwitchModes.Release, @"Content/ComponentIcons/Edit2.png", null,
                ButtonContentModes.IconTextVertical, "")
            {
                BlockMultiTouchDuralation = 0.5f,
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
            BtnEdit.Initialize();
            BtnEdit.DrawOrder = 110;
            Game.Components.Add(BtnEdit);
            BtnEdit.Clicked += new EventHandler(BtnEdit_Clicked);
            BtnEdit.Enabled = false;
            BtnEdit.Visible = false;
            #endregion

            #region BtnDelete

            Rectanglef Delet_Rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - (ButtonSmallSize + PlatformSpec.ItemsMargin),
                ComponentsStartY - ButtonSmallSize - PlatformSpec.ItemsMargin * 2,
                ButtonSmallSize, ButtonSmallSize);
            BtnDelete = new UIButtonView(Game, Delet_Rectf, SwitchModes.Release, @"Content/ComponentIcons/DeleteIcon.png", null,
                ButtonContentModes.IconTextVertical, "")
            {
                BlockMultiTouchDuralation = 0.25f,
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
            BtnDelete.Initialize();
            BtnDelete.DrawOrder = 111;
            Game.Components.Add(BtnDelete);
            BtnDelete.Clicked += new EventHandler(BtnDelete_Clicked);
            BtnDelete.Enabled = false;
            BtnDelete.Visible = false;
            #endregion

            // From here on Rectf and ItemsRectf are in scaled pixels while ComponentsStartY stays
            // unscaled.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            ComponentOpenAnimation();
        }
        #endregion

        /// <summary>
        /// Adds a layer sized to half the fitted image's shorter side, centred in the image area,
        /// and selects it. With a fitted 800x600 image it is 300 pixels, its MinSize 30 and its
        /// MaxSize 1600; the slider is reset to fully opaque.
        /// </summary>
        private void AddTexture(RenderTarget2D texture)
        {
            float MinScaledSize = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 2;

            // ScreenCenter is in screen coordinates, so subtracting the component's location and
            // SpritePos gives the background-relative position layers use.
            Vector2 Pos = -Rectf_Location + ScreenCenter - SpritePos;
            SliderOpacity.SelectValue(255, true);
            SelectedText2d = XnaHelper.CreateText2d(texture, MinScaledSize, Pos, 0,
                Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20, Math.Max(FullScreenScaledWidth, FullScreenScaledHeight) * 2);

            text2dList.Add(SelectedText2d);
        }

        /// <summary>
        /// Swaps the selected layer's texture for the dialog result while keeping its position and
        /// rotation, and fits the new texture inside the old displayed box. An old 200x100 display
        /// and a new 400x400 texture give min(0.5, 0.25) = 0.25, so it shows at 100x100.
        /// </summary>
        public void UpdateSelectedTexture(RenderTarget2D texture)
        {
            float MinScale = SelectedText2d.Scale.X;
            Vector2 Pos = SelectedText2d.Position;
            float Rot = SelectedText2d.Rotation;
            Sizef oldSize = new Sizef((float)SelectedText2d.Texture2D.Width * SelectedText2d.Scale.X, (float)SelectedText2d.Texture2D.Height * SelectedText2d.Scale.Y);

            // The old texture is disposed here, so nothing else may still reference it.
            SelectedText2d.Texture2D.Dispose();
            SelectedText2d.Texture2D = null;

            SelectedText2d.Texture2D = texture;
            // Rect and Origin follow the new texture size so hit-testing, scaling and rotation
            // about the centre stay consistent.
            SelectedText2d.Rect = new Rectanglef(SelectedText2d.Position.X, SelectedText2d.Position.Y, texture.Width, texture.Height);
            SelectedText2d.Origin = new Vector2((float)texture.Width / 2, (float)texture.Height / 2);

            SelectedText2d.WAspectRatio = (float)texture.Height / (float)texture.Width;
            SelectedText2d.HAspectRatio = (float)texture.Width / (float)texture.Height;

            float scale = Math.Min((float)oldSize.Width / texture.Width, (float)oldSize.Height / (float)texture.Height);
            Vector2 scaleV2 = new Vector2(scale, scale);

            SelectedText2d.Scale = scaleV2;

            IsUpdateLayoutInDraw = true;
        }
        #region Methods

        #region Animation
        /// <summary>
        /// Without animation, rebuilds the rectangles, render target and fit scale at once; with
        /// animation, V4AnimationForResize feeds intermediate rectangles back into this method from
        /// Update.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
        {
            if (animated == false)
            {
                // rectf is in unscaled units and is scaled here, as LoadComponents does.
                Rectf = rectf.Scale(PlatformSpec.Scale);
                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                    Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

                RT2dControl.Dispose(); RT2dControl = null;
                // Reuses the ComponentsStartY computed at load time, so the button row keeps its
                // original position.
                ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height, RenderTargetUsage.DiscardContents);

                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;
                float lastScale = SpriteScale;
                // UpdateImageScale resets SpriteScale to the fit scale, so any pinch zoom is
                // dropped and ApplyZoom then rescales the layers from the old zoom to the new one.
                UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);

                foreach (Text2d t in text2dList)
                {
                    // These limits differ from AddTexture's: MinSize is a twentieth and MaxSize
                    // the shorter fitted side divided by 1.2.
                    t.MinSize = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20;
                    t.MaxSize = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 1.2f;
                }

                if (SpriteScale != lastScale)
                {
                    ApplyZoom(lastScale, SpriteScale);
                }
                IsUpdateLayoutInDraw = true;
            }
            else
            {
                // Starts from the current rectangle in unscaled units because the animated values
                // are scaled again on each non-animated call.
                Rectanglef r = GetRectf();
                V4AnimationForResize.Init(new Vector4(r.X, r.Y, r.Width, r.Height), new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height),
                    Linear.EaseNone, 0.5f, false);
            }
        }

        /// <summary>
        /// Animates Fade from 1 down to 0, revealing the control through the fade shader.
        /// </summary>
        public void FadeOpenAnimation()
        {
            Visible = true;
            Enabled = true;
            FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation, false);
        }

        /// <summary>
        /// Keeps the component enabled so Draw still renders the fade-out, while IsDisposing makes
        /// Update ignore input.
        /// </summary>
        public void FadeCloseAnimation()
        {
            Enabled = true;
            IsDisposing = true;
            FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation, false);
        }

        /// <summary>
        /// Only the closing fade ends with Fade at 1, above 0.5, so only that case hides and
        /// unloads the component.
        /// </summary>
        private void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            if (Fade > 0.5f)
            {
                Visible = false;
                Enabled = false;
                Unload();
            }
        }

        /// <summary>
        /// Converts the scaled Rectf back into the unscaled units ReSize takes.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Ignored once a disposing animation has started. Passing isDispose sets IsDisposing right
        /// away so input stops during the exit, and Enabled and Visible are forced on so the
        /// animation can be drawn.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc,
            float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing) return;
            if (isDispose) IsDisposing = isDispose;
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
        /// Runs while the translation animation is active; the scale animation sets the matrix only
        /// while it is still running, as Scale stays 0 otherwise and selects the translation-only
        /// branch.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float Scale = 0;
                if (ScaleAnimation.IsAnimation)
                {
                    Scale = ScaleAnimation.Update(gameTime);
                }

                if (Scale != 0)
                {
                    Vector2 ComponentsPos = TransformAnimation.Update(gameTime);
                    // Scales around the top-centre of Rectf: move that point to the origin, scale,
                    // move it back, then add the animated offset.
                    MatrixComponentAnimation =
                        Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
                        Matrix.CreateScale(new Vector3(Scale, Scale, 1)) *
                        Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, (float)Rectf.Y, 0)) *
                        Matrix.CreateTranslation(new Vector3(ComponentsPos.X, ComponentsPos.Y, 0));
                }
                else
                {
                    MatrixComponentAnimation = Matrix.CreateTranslation(
                        new Vector3(TransformAnimation.Update(gameTime), 1));
                }
            }
            else
            {
                // After the translation ends, IsHide and IsDispose decide whether the component is
                // hidden or fully unloaded.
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
        /// Slides the editing controls and the OK and Cancel buttons off the bottom: each target
        /// offset is screen height minus the control's Y, and the hide flag turns them off at the
        /// end.
        /// </summary>
        private void ComponentEditTextClickedAnimation()
        {
            float Duralation = 0.3f;

            BtnEdit.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnEdit.Rectf.Y), Duralation, Delay, true, false);

            BtnDelete.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
              Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnDelete.Rectf.Y), Duralation, Delay, true, false);

            SliderOpacity.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
              Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y), Duralation, Delay, true, false);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                  Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Duralation, Delay, true, false);
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Duralation, Delay, true, false);
        }

        /// <summary>
        /// Reverse of the edit-clicked slide: each control starts one screen-height-minus-Y below
        /// and returns to its place while scaling from 0 to 1.
        /// </summary>
        private void ComponentEditCanceledAnimation()
        {
            float Duralation = 0.5f;

            BtnEdit.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, PlatformSpec.RealResolution.Height - BtnEdit.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            BtnDelete.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
              new Vector2(0, PlatformSpec.RealResolution.Height - BtnDelete.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            SliderOpacity.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
              new Vector2(0, PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                  new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
        }

        /// <summary>
        /// Clears the button row for the dialog by sliding Add, OK and Cancel down and hiding them.
        /// </summary>
        private void ComponentAddTextClickedAnimation()
        {
            float Duralation = 0.2f;

            BtnAdd.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnAdd.Rectf.Y), Duralation, Delay, true, false);


            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                  Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Duralation, Delay, true, false);
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Duralation, Delay, true, false);
        }

        /// <summary>
        /// Brings OK and Cancel back after the dialog; Add stays hidden because a layer is now
        /// selected and the editing controls take its place.
        /// </summary>
        private void ComponentAddSignatureAddedAnimation()
        {
            float Duralation = 0.5f;

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                  new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
            new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
        }

        /// <summary>
        /// Brings back the whole row the add dialog removed: OK, Cancel and Add.
        /// </summary>
        private void ComponentAddSignatureCanceledAnimation()
        {
            float Duralation = 0.5f;

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                    new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                 new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            BtnAdd.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                 new Vector2(0, PlatformSpec.RealResolution.Height - BtnAdd.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
        }

        /// <summary>
        /// Swaps the middle of the row: the editing controls slide in while Add slides out faster
        /// (0.2 s) and is hidden.
        /// </summary>
        private void ComponentEditStartedAnimation()
        {
            float Duralation = 0.5f;
            BtnEdit.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, PlatformSpec.RealResolution.Height - BtnEdit.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            BtnDelete.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
              new Vector2(0, PlatformSpec.RealResolution.Height - BtnDelete.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            SliderOpacity.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
              new Vector2(0, PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            Duralation = 0.2f;
            BtnAdd.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnAdd.Rectf.Y), Duralation, Delay, true, false);
        }

        /// <summary>
        /// The opposite swap: Add slides back in while the editing controls leave and are hidden.
        /// </summary>
        private void ComponentEditFinishedAnimation()
        {
            float Duralation = 0.5f;
            BtnAdd.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
             new Vector2(0, PlatformSpec.RealResolution.Height - BtnAdd.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            Duralation = 0.2f;

            BtnEdit.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnEdit.Rectf.Y), Duralation, Delay, true, false);

            BtnDelete.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
              Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnDelete.Rectf.Y), Duralation, Delay, true, false);

            SliderOpacity.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
              Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y), Duralation, Delay, true, false);
        }

        /// <summary>
        /// Entry animation started at the end of LoadComponents, using the Duralation and Delay
        /// fields.
        /// </summary>
        private void ComponentOpenAnimation()
        {
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                  new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            BtnAdd.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, PlatformSpec.RealResolution.Height - BtnAdd.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
        }

        /// <summary>
        /// Exit path shared by OK and Cancel. Whichever middle group is on screen slides out with
        /// its dispose flag, while the hidden group is unloaded at once. This component then slides
        /// off with isDispose, so Unload runs when its animation ends.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float Duralation = 0.4f;
            // BeforeAfter is unloaded at once instead of being animated out.
            BtnBeforeAfter.Unload();
            // A selected layer means the editing controls are showing and Add is hidden, so only
            // the visible group needs the exit slide.
            if (SelectedText2d != null)
            {
                SliderOpacity.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
              Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y), Duralation, Delay, true, true);

                BtnDelete.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                  Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnDelete.Rectf.Y), Duralation, Delay, true, true);

                BtnEdit.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnEdit.Rectf.Y), Duralation, Delay, true, true);

                BtnAdd.Unload();
            }
                     
            else
            {
                BtnAdd.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                    Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Duralation, Delay, true, true);
                SliderOpacity.Unload();
                BtnDelete.Unload();
                BtnEdit.Unload();
            }

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                  Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Duralation, Delay, true, true);
            }
            else
            {
                OkButton.Unload();
            }



            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Duralation, Delay, true, true);

            // Starts this component's own exit; IsDisposing becomes true here, so Update ignores
            // input for the rest of the animation.
            SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), Duralation, Delay, true, true);
        }

        #region Sub Events
        private void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        private void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {

            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Centres a dialog of 300x250 (through GetScaledSizeIfDemo) inside the image area, in
        /// unscaled units. text2d is null for a new signature and the selected layer's texture for
        /// an edit.
        /// </summary>
        public void ShowSignatureDialog(Texture2D text2d)
        {
            Rectanglef rectf = ImageBgRectf.Scale(1 / PlatformSpec.Scale);
            Sizef rectfSize = new Sizef(PlatformSpec.GetScaledSizeIfDemo(300), PlatformSpec.GetScaledSizeIfDemo(250));
            Rectanglef DialogSquareRect = new Rectanglef(
                rectf.X + (rectf.Width / 2 - rectfSize.Width / 2),
                rectf.Y + (rectf.Height / 2 - rectfSize.Height / 2),
                rectfSize.Width,
                rectfSize.Height);

            SignatureConfigComp = new UISignatureConfigComp(Game, text2d, DialogSquareRect)
            {
                CornerRadius = 0.1f,
                BorderThickness = 1 * PlatformSpec.Scale,
                BrushRGBColor = BrushColor,
                BgColor = Color.Transparent,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                Duralation = 1,
                Delay = 0
            };
            SignatureConfigComp.Initialize();
            Game.Components.Add(SignatureConfigComp);

            // The dialog's cancel button is the commit path: its handler here turns the dialog
            // result into a layer.
            SignatureConfigComp.CancelButton.Clicked += new EventHandler(SignatureConfigComp_CancelButton_Clicked);

            // Blocks touch input and hides the layers until the dialog is dismissed.
            IsAddTextDialogOnScreen = true;
            IsUpdateLayoutInDraw = true;
        }

        private void BtnAdd_Clicked(object sender, EventArgs e)
        {
            ShowSignatureDialog(null);
            ComponentAddTextClickedAnimation();
        }

        /// <summary>
        /// Commits the dialog: adds a new layer or replaces the selected layer's texture depending
        /// on IsEditStarted, and either way leaves a selected layer. The dialog's Text2DSource must
        /// be a RenderTarget2D for the cast.
        /// </summary>
        private void SignatureConfigComp_CancelButton_Clicked(object sender, EventArgs e)
        {
            // Unsubscribes with a new delegate, which works because delegates compare equal by
            // target and method; it stops a second click from committing twice.
            SignatureConfigComp.CancelButton.Clicked -= new EventHandler(SignatureConfigComp_CancelButton_Clicked);
            BrushColor = SignatureConfigComp.BrushRGBColor;
            if (!IsEditStarted)
                AddTexture((RenderTarget2D)SignatureConfigComp.Text2DSource);
            else
            {
                UpdateSelectedTexture((RenderTarget2D)SignatureConfigComp.Text2DSource);
            }

            // Syncs the slider to the selected layer, which is 255 for a new layer after
            // AddTexture.
            OpacityValue = SelectedText2d.Opacity;
            SliderOpacity.SelectValue(OpacityValue, true);
            // Two animations together: OK and Cancel come back, and the editing controls replace
            // Add.
            ComponentAddSignatureAddedAnimation();
            ComponentEditStartedAnimation();

            BtnBeforeAfter.Enabled = true;
            BtnBeforeAfter.Visible = true;
            IsEditStarted = false;
            IsAddTextDialogOnScreen = false;
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Ignored without a selection; otherwise the dialog opens with the current texture and the
        /// close path replaces it.
        /// </summary>
        private void BtnEdit_Clicked(object sender, EventArgs e)
        {
            if (SelectedText2d != null)
            {
                IsEditStarted = true;
                ShowSignatureDialog(SelectedText2d.Texture2D);
                ComponentEditTextClickedAnimation();
            }
        }

        /// <summary>
        /// Removes and unloads the selected layer; the finish animation runs even without a
        /// selection so the row returns to the Add state.
        /// </summary>
        private void BtnDelete_Clicked(object sender, EventArgs e)
        {
            if (SelectedText2d != null)
            {
                text2dList.Remove(SelectedText2d);
                SelectedText2d.Unload();
                SelectedText2d = null;
                IsUpdateLayoutInDraw = true;
            }
            ComponentEditFinishedAnimation();
            // With no layers left there is nothing to compare, so BeforeAfter is hidden.
            if (text2dList.Count < 1)
            {
                BtnBeforeAfter.Enabled = false;
                BtnBeforeAfter.Visible = false;
            }
        }

        private void SliderOpacity_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsDrawValues = true;
        }

        private void SliderOpacity_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsDrawValues = false;
        }

        /// <summary>
        /// Called from Update only while the slider holds the touch and its value differs from
        /// OpacityValue; the float is cast to the layer's integer opacity.
        /// </summary>
        private void SliderOpacityChanged()
        {
            OpacityValue = SliderOpacity.Value;
            if (SelectedText2d != null)
            {
                SelectedText2d.Opacity = (int)OpacityValue;
                IsUpdateLayoutInDraw = true;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// If a layer is selected only that layer is removed; otherwise every layer is. BeforeAfter
        /// is hidden in both cases.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;
            }

            if (SelectedText2d != null)
            {
                text2dList.Remove(SelectedText2d);
                SelectedText2d.Unload();
                SelectedText2d = null;
                IsUpdateLayoutInDraw = true;
                ComponentEditFinishedAnimation();
            }
            else if (text2dList.Count > 0)
            {
                // Walks backwards so RemoveAt never shifts an item that has not been visited yet.
                for (int i = text2dList.Count - 1; i >= 0; i--)
                {
                    text2dList[i].Unload();
                    text2dList[i] = null;
                    text2dList.RemoveAt(i);
                }
                SelectedText2d = null;
                IsUpdateLayoutInDraw = true;
            }

            BtnBeforeAfter.Enabled = false;
            BtnBeforeAfter.Visible = false;
        }

        /// <summary>
        /// Unsubscribing first means a second tap during the exit animation cannot start another
        /// close.
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }

        /// <summary>
        /// Bakes the layers into the source texture before the exit animation, while they still
        /// exist; Unload later disposes them.
        /// </summary>
        private void OkButton_Clicked(object sender, EventArgs e)
        {
            SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
        }

        /// <summary>
        /// Animations advance before the IsDisposing check so exit animations still play. Input
        /// then passes through several gates: resize animation, slider polling, open dialog, new
        /// touch snapshot, then the touch conditions.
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
                ReSize(new Rectanglef(v4.X, v4.Y, v4.Z, v4.W));
            }

            if (SliderOpacity.IsTouchCaptured && OpacityValue != SliderOpacity.Value)
            {
                SliderOpacityChanged();
            }

            if (IsAddTextDialogOnScreen)
            {
                return;
            }

            // Only a changed index means a new snapshot; otherwise this frame's touches were
            // already handled.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }

            TCollection = LoaddedEffects.TCollection;

            // All fingers lifted: capture, multitouch and drag mode reset together, and this is
            // the only place IsMultiTouchStarted is cleared.
            if (TCollection.Count == 0)
            {
                IsTouchCaptured = false;
                IsMultiTouchStarted = false;
                DragMode = DragModes.Null;
            }
            else if (TCollection.Count > 1)
            {
                IsMultiTouchStarted = true;
            }

            #region Condition
            // Ignores touches that begin outside the image area, but once captured a drag keeps
            // being tracked outside it.
            if (TCollection.Count == 0 || IsDontTouch || (
                !IsTouchCaptured && !ImageBgRectf.Contains(TCollection[0].Position)))
            {
                return;
            }

            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();

            // A touch counts as started when it has no previous location, meaning a fresh press,
            // and none of the BeforeAfter, Edit or Delete buttons holds the touch, so pressing
            // them does not also grab a layer.
            bool TouchStarted = !(TouchLoc.TryGetPreviousLocation(out PrevLoc) ||
                              BtnBeforeAfter.IsTouchCaptured || BtnEdit.IsTouchCaptured || BtnDelete.IsTouchCaptured);

            bool TouchReleased = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;

            // True for a captured touch that continues from a Pressed or Moved state; it gates
            // both layer dragging and HandleInput.
            bool LastStateMoved = !TouchStarted && !TouchReleased && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Moved || PrevLoc.State == TouchLocationState.Pressed);

            if (TouchStarted)
            {
                IsTouchCaptured = true;
            }

            if (TouchReleased)
            {
                DragMode = DragModes.Null;
                IsTouchCaptured = false;
            }
            #endregion

            #region CheckDragMode
            // On a new single-finger press the probe is moved under the finger before DragStarted
            // hit-tests it.
            if (!IsMultiTouchStarted && PaintMode == PaintModes.MoveLayer)
            {
                if (TouchStarted)
                {
                    text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X,
                          TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);
                    DragStarted();
                }
                else if (SelectedText2d != null && TCollection.Count < 2 &&
                    PaintMode == PaintModes.MoveLayer && LastStateMoved)
                {
                    text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X,
                          TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);
                }
            }
            #endregion
            // Multitouch bypasses LastStateMoved so a pinch is handled even when the first touch
            // has just been pressed.
            if (LastStateMoved || IsMultiTouchStarted)
            {
                if (IsPaintModeMove)
                {
                    HandleInput();
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Picks what the finger grabbed and, when a layer is selected, records the starting values
        /// FrameScaleRotate measures against. StartPos is in screen coordinates: layer position
        /// plus component origin plus SpritePos.
        /// </summary>
        private void DragStarted()
        {
            if (CheckDragMode())
            {
                StartScale = SelectedText2d.Scale;
                StartPos = SelectedText2d.Position + new Vector2(Rectf.X + SpritePos.X, Rectf.Y + SpritePos.Y);

                PointToPoint P2Pnew = new PointToPoint(StartPos, TouchLoc.Position);
                PointToPoint P2Pstart = new PointToPoint(P2Pnew.GetPointReverse(P2Pnew.Distance), TouchLoc.Position);
                // Subtracting the layer's current rotation means FrameScaleRotate, which subtracts
                // StartAngle again, turns the layer only by the change in finger angle rather than
                // snapping it.
                StartAngle = (P2Pstart.Degree) - XnaHelper.ConvertToDegree(SelectedText2d.Rotation);
                StartDiagonal = SelectedText2d.Texture2D.Width / (float)Math.Sqrt(SelectedText2d.Texture2D.Width * SelectedText2d.Texture2D.Width + SelectedText2d.Texture2D.Height * SelectedText2d.Texture2D.Height);
                StartDistance = (P2Pstart.Distance);

                #region AspectRatio

                wAspectRatio = (SelectedText2d.Rect.Height * SelectedText2d.Scale.Y) / (SelectedText2d.Rect.Width * SelectedText2d.Scale.X);
                hAspectRatio = (SelectedText2d.Rect.Width * SelectedText2d.Scale.X) / (SelectedText2d.Rect.Height * SelectedText2d.Scale.Y);
                #endregion
                text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X,
                    TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);
            }
        }

        /// <summary>
        /// Tests the selected layer's body first, then the handles in LB, LT, RB, RT order, so a
        /// handle wins only when the touch misses the body. If the body or nothing was hit, it
        /// searches top-down for a layer under the finger. Returns whether a layer ends up
        /// selected.
        /// </summary>
        private bool CheckDragMode()
        {
            if (SelectedText2d != null)
            {
                if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, SelectedText2d, false))
                {
                    DragMode = DragModes.Texture;
                }
                else if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, Text2DLBArrow, false))
                {
                    DragMode = DragModes.LB;
                }
                else if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, Text2DLTArrow, false))
                {
                    DragMode = DragModes.LT;
                }
                else if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, Text2DRBArrow, false))
                {
                    DragMode = DragModes.RB;
                }
                else if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, Text2DRTArrow, false))
                {
                    DragMode = DragModes.RT;
                }
                else
                {
                    DragMode = DragModes.Null;
                }
            }

            if (DragMode == DragModes.Null || DragMode == DragModes.Texture)
            {
                Text2d tmpT2d = null;
                Text2d oldT2d = SelectedText2d;
                // Clears the selection before searching, so a touch on empty space deselects.
                SelectedText2d = null;
                for (int i = text2dList.Count - 1; i >= 0; i--)
                {
                    tmpT2d = text2dList[i];
                    if (PerPixelCollision.IntersectWithMouse(
                        text2d_Mouse, tmpT2d, false))
                    {
                        SelectedText2d = tmpT2d;
                        // Copying the layer's opacity into OpacityValue keeps Update from
                        // mistaking the slider jump for a user change.
                        if (OpacityValue != SelectedText2d.Opacity)
                        {
                            OpacityValue = SelectedText2d.Opacity;
                            SliderOpacity.SelectValue(OpacityValue, true);
                        }
                        break;
                    }
                }
                if (!IsClickForSelectToTexture && SelectedText2d != null)
                {
                    DragMode = DragModes.Texture;
                }
                else if (IsClickForSelectToTexture && oldT2d != SelectedText2d)
                {
                    DragMode = DragModes.Null;
                }

                if (oldT2d != null || SelectedText2d != null || oldT2d != SelectedText2d)
                {
                    IsUpdateLayoutInDraw = true;
                }
            }
            // BtnAdd.Visible tells which group is on screen, so the swap animation runs only when
            // the selection state actually changes.
            if (SelectedText2d == null)
            {
                if (!BtnAdd.Visible)
                {
                    ComponentEditFinishedAnimation();
                }
            }
            else
            {
                if (BtnAdd.Visible)
                {
                    ComponentEditStartedAnimation();
                }
            }
            return (SelectedText2d != null);
        }

        /// <summary>
        /// Classifies the current snapshot: exactly two moving touches form a pinch, and exactly
        /// one moving touch a free drag of the first touch. Free drags pan or move a layer; pinches
        /// zoom the background about the fingers.
        /// </summary>
        private void HandleInput()
        {
            TouchCollection MultiTouchLocation = LoaddedEffects.TCollection;
            TouchLocation prevLocOne, prevLocTwo;
            Vector2 posOne = Vector2.Zero, posTwo = Vector2.Zero, moveOne = Vector2.Zero, moveTwo = Vector2.Zero;
            bool moveDetected = false;
            GestureType gestureType = GestureType.None;

            int MovedStateCount = 0;
            for (int i = 0; i < MultiTouchLocation.Count; i++)
            {
                if (MultiTouchLocation[i].State == TouchLocationState.Moved)
                {
                    MovedStateCount += 1;
                }
            }

            #region Move/Zoom
            // Both touches need a previous location, otherwise no delta can be computed and
            // nothing moves this frame.
            if (MovedStateCount == 2)
            {
                bool TouchPrevLocOneExist = MultiTouchLocation[0].TryGetPreviousLocation(out prevLocOne);
                bool TouchPrevLocTwoExist = MultiTouchLocation[1].TryGetPreviousLocation(out prevLocTwo);

                if (TouchPrevLocOneExist && TouchPrevLocTwoExist)
                {
                    posOne = MultiTouchLocation[0].Position;
                    posTwo = MultiTouchLocation[1].Position;
                    moveOne = posOne - prevLocOne.Position;
                    moveTwo = posTwo - prevLocTwo.Position;
                    moveDetected = true;
                    gestureType = GestureType.Pinch;
                }
            }
            else if (MovedStateCount == 1)
            {
                if (MultiTouchLocation[0].TryGetPreviousLocation(out prevLocOne))
                {
                    posOne = MultiTouchLocation[0].Position;
                    moveOne = posOne - prevLocOne.Position;
                    moveDetected = true;
                    gestureType = GestureType.FreeDrag;
                }
            }
            #endregion
            if (moveDetected)
            {

                #region Operations

                switch (gestureType)
                {
                    // Move transform
                    case GestureType.FreeDrag:
                        // MoveScreen
                        if (PaintMode == PaintModes.None && !IsMultiTouchStarted)
                        {
                            // Pans the background; only reached when PaintMode is None.
                            SpritePos += moveOne;
                        }
                        else if (SelectedText2d != null && !IsMultiTouchStarted && PaintMode == PaintModes.MoveLayer)
                        {
                            switch (DragMode)
                            {
                                case DragModes.Texture:
                                    // Moves the layer by the finger delta; positions are relative
                                    // to the background, so no conversion is needed.
                                    SelectedText2d.Position += moveOne;
                                    break;
                                case DragModes.LT:
                                case DragModes.RB:
                                case DragModes.RT:
                                case DragModes.LB:
                                    // All four corners share FrameScaleRotate, which works from
                                    // the distance and angle to the layer centre, so the corner
                                    // grabbed only matters for hit-testing.
                                    FrameScaleRotate();
                                    break;
                            }
                            IsUpdateLayoutInDraw = true;
                            // Returns before CheckDrawableArea because only the layer moved, not
                            // the background.
                            return;
                        }
                        break;

                    // Scale zoom move
                    case GestureType.Pinch:
                        // Worked clamp: MinScale 0.5, MaxScale 4, SpriteScale 1.9, factor 1.2
                        // gives 2.28, above the limit 2, so SpriteScale becomes 2 and the factor
                        // 1. ApplyZoom then scales the layers by 2/1.9.
                        float lastScale = SpriteScale;
                        #region Pinch Zoom
                        Vector2 zeroPos = new Vector2(-Rectf.X, -Rectf.Y);
                        // Converts touch positions from screen into component-local coordinates
                        // before computing the factor.
                        ScaleFactor = PinchZoom.GetScaleFactor(posOne + zeroPos, posTwo + zeroPos, moveOne, moveTwo);


                        if (SpriteScale * ScaleFactor < MinScale)
                        {
                            SpriteScale = MinScale;
                            ScaleFactor = 1;
                        }
                        else if (SpriteScale * ScaleFactor > (MinScale * MaxScale))
                        {
                            SpriteScale = MinScale * MaxScale;
                            ScaleFactor = 1;
                        }

                        Vector2 deltaPosition = PinchZoom.GetTranslationDelta(posOne + zeroPos, posTwo + zeroPos,
                                moveOne, moveTwo, SpritePos, ScaleFactor);

                        SpriteScale *= ScaleFactor;

                        if (SpriteScale != lastScale)
                        {
                            ApplyZoom(lastScale, SpriteScale);
                        }
                        SpritePos += deltaPosition;
                        #endregion
                        break;
                    default:
                        break;
                }
                #endregion

                // Keeps the panned or zoomed background inside, or covering, the image area.
                CheckDrawableArea();
            }
        }

        /// <summary>
        /// Per axis: an image no larger than the area (SpriteScale at or below the fit ratio) is
        /// kept inside it, and a larger one keeps its edges covering it. Area width 800, image 1000
        /// at scale 1: X 50 is reset to 0, and X -300 gives a right edge of 700, so X moves by 100
        /// to -200.
        /// </summary>
        private void CheckDrawableArea()
        {
            float SpritePosX2d = SpritePos.X + Text2DSource.Width * SpriteScale;
            if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (SpritePosX2d > ImageBgRectf.Width && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X += (ImageBgRectf.Width - SpritePosX2d);
            }
            else if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (SpritePosX2d < ImageBgRectf.Width && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X += ((float)ImageBgRectf.Width - SpritePosX2d);
            }
            float SpritePosY2d = SpritePos.Y + Text2DSource.Height * SpriteScale;
            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (SpritePosY2d > ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y += ((float)ImageBgRectf.Height - SpritePosY2d);
            }
            else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (SpritePosY2d < ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y += ((float)ImageBgRectf.Height - SpritePosY2d);
            }
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Draws the layers alone onto a transparent target of renderSize and saves it as PNG.
        /// Dividing by SpriteScale maps the on-screen zoom back to image pixels.
        /// </summary>
        private void RenderItems(Sizef renderSize)
        {
            RenderTarget2D renderTarget = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)renderSize.Width, (int)renderSize.Height);
            float scaled2d = SpriteScale;
            float imgScale = 1f;
            Vector2 NormalizeScale = (new Vector2(1, 1) / scaled2d) * imgScale;
            GraphicsDevice.SetRenderTarget(renderTarget);
            GraphicsDevice.Clear(Color.Transparent);

            foreach (Text2d t2d in text2dList)
            {
                SBatch.Begin(SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState);
                SBatch.Draw(t2d.Texture2D, t2d.Position * NormalizeScale, null,
                    Color.White, t2d.Rotation, t2d.Origin, t2d.Scale * NormalizeScale,
                    t2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1.0f);

                SBatch.End();
            }

            GraphicsDevice.SetRenderTarget(null);
            XnaHelper.SaveAsPng(renderTarget);
            renderTarget.Dispose(); renderTarget = null;
        }

        /// <summary>
        /// Scales and rotates the selected layer from the finger's distance and angle relative to
        /// StartPos. E.g. Rect.Width 200, StartScale.X 0.5, StartDiagonal 0.6 and 50 pixels more
        /// distance give 100 + 30 = 130 wide; wAspectRatio 0.5 makes it 65 tall.
        /// </summary>
        private void FrameScaleRotate()
        {
            PointToPoint P2Pnew = new PointToPoint(StartPos, TouchLoc.Position);
            PointToPoint P2Pstart = new PointToPoint(P2Pnew.GetPointReverse(P2Pnew.Distance), TouchLoc.Position);
            float Angle = (P2Pstart.Degree) - StartAngle;

            float StartScaledDist = (P2Pstart.Distance - StartDistance) * StartDiagonal;
            float StartClickDist = (float)(StartDistance);

            float HypTextPixels = 0;

            // Current zoom relative to the fit scale, so at twice the fit zoom the size limits
            // double and keep the same size relative to the image.
            float PaintScaled2D = SpriteScale / MinScale;

            float _WidthPx = SelectedText2d.Rect.Width * StartScale.X + (StartScaledDist);
            HypTextPixels = _WidthPx * wAspectRatio;

            float min = SelectedText2d.MinSize * PaintScaled2D;
            float max = SelectedText2d.MaxSize * PaintScaled2D;

            float newScaleXminmax = _WidthPx / SelectedText2d.Rect.Width;
            float newScaleYminmax = HypTextPixels / SelectedText2d.Rect.Height;

            float OverPx = Math.Max(_WidthPx, HypTextPixels);
            // A new scale is kept if the larger side stays within min..max, or if the change moves
            // back toward that range: growing while too small or shrinking while too large is
            // still allowed.
            if (OverPx >= min || newScaleXminmax > SelectedText2d.Scale.X || newScaleYminmax > SelectedText2d.Scale.Y)
            {
                if (OverPx <= max || newScaleXminmax < SelectedText2d.Scale.X || newScaleYminmax < SelectedText2d.Scale.Y)
                {
                    Vector2 newScale = new Vector2(newScaleXminmax, newScaleYminmax);
                    SelectedText2d.Scale = newScale;
                }
            }

            // Rotation is applied even when a scale step is rejected.
            SelectedText2d.Rotation = ConvertToRadian(Angle);

            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Scales every layer's size and position by new over old zoom; positions are relative to
        /// SpritePos, so layers stay attached to the same image point. Going from 0.5 to 1 doubles
        /// both: (100,50) at scale 0.3 becomes (200,100) at 0.6.
        /// </summary>
        public void ApplyZoom(float scaleOld, float scaleNew)
        {
            Vector2 vScale = (new Vector2(1, 1) / scaleOld) * scaleNew;
            for (int i = text2dList.Count - 1; i >= 0; i--)
            {
                text2dList[i].Scale *= vScale;
                text2dList[i].Position *= vScale;
            }
            Text2DLTArrow.Position *= vScale;
            Text2DRTArrow.Position *= vScale;
            Text2DLBArrow.Position *= vScale;
            Text2DRBArrow.Position *= vScale;
        }

        /// <summary>
        /// Fit scale is the smaller of the two area-to-image ratios, and the image is centred. Area
        /// 800x600 and image 1600x900 give ratios 0.5 and 0.667, so MinScale is 0.5, the fitted
        /// size 800x450 and SpritePos (0,75). With update false SpriteScale is kept but SpritePos
        /// is still re-centred.
        /// </summary>
        private void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
        {
            float imageWidth = imageSize.Width;
            float imageHeight = imageSize.Height;
            float width = rectf.Width;
            float height = rectf.Height;

            MinScale = 0;
            MinScale = Math.Min((float)width / (float)imageWidth, (float)height / (float)imageHeight);
            FullScreenScaleWidth = (float)width / (float)imageWidth;
            FullScreenScaleHeight = (float)height / (float)imageHeight;
            FullScreenScaledWidth = (float)MinScale * (float)imageWidth;
            FullScreenScaledHeight = (float)MinScale * (float)imageHeight;

            if (update)
            {
                SpriteScale = MinScale;
            }
            SpritePos = new Vector2((width - FullScreenScaledWidth) / 2, (height - FullScreenScaledHeight) / 2);
        }

        /// <summary>
        /// Current layer or null; it decides the outline, the handles, the slider's target and
        /// which button group is shown.
        /// </summary>
        Text2d SelectedText2d;
        /// <summary>
        /// Returns while disabled, which is why the close animations force Enabled on. The dirty
        /// check runs before Begin because UpdateLayout switches render targets.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!Enabled) return;

            if (IsUpdateLayoutInDraw)
            {
                IsUpdateLayoutInDraw = false;
                UpdateLayout();
            }

            if (IsComponentAnimation)
            {
                SBatch.Begin(SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState, transformMatrix: MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState);
            }

            #region FadeEffectControls
            // The fade shader is applied only while the fade animation runs; otherwise RT2dControl
            // is drawn plainly.
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
            }
            #endregion
            SBatch.Draw(RT2dControl, Rectf_Location, Color.White);

            SBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// With border, first draws an outline by stretching the 1x1 point texture to the layer's
        /// size plus FrameDistance through the selected shader, centred by origin (0.5,0.5) and
        /// rotated with the layer. Shader parameters are inverse to size, so a 200x100 frame gets
        /// circle Thickness 7/200 = 0.035.
        /// </summary>
        private void DrawText2d(Text2d text2d, Color color, bool border = true)
        {
            if (border)
            {
                float Width = text2d.Texture2D.Width * text2d.Scale.X + FrameDistance;
                float Height = text2d.Texture2D.Height * text2d.Scale.Y + FrameDistance;
                Vector2 OriginF = new Vector2(Width, Height);

                SBatch.Begin(SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState);
                switch (FrameType)
                {
                    case FrameTypes.Rectangle:
                        EffRectangleOutLine.Parameters["aspectRatio"].SetValue(Width / Height);
                        EffRectangleOutLine.Parameters["feather"].SetValue((1f / Math.Max(Width, Height)));
                        EffRectangleOutLine.CurrentTechnique.Passes[0].Apply();
                        break;
                    case FrameTypes.Circle:
                        EffCircleOutline.Parameters["Thickness"].SetValue((7f / Math.Max(Width, Height)));
                        EffCircleOutline.CurrentTechnique.Passes[0].Apply();
                        break;
                }
                SBatch.Draw(Text2DPoint,
                    text2d.Position + new Vector2(SpritePos.X, SpritePos.Y)
                    , null, Color.White, text2d.Rotation
                    , new Vector2(0.5f, 0.5f), OriginF,
                    text2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1f);
                SBatch.End();
            }

            // Each draw uses its own batch in Immediate mode so the outline shader applied above
            // does not leak onto the sprite.
            SBatch.Begin(SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState);
            SBatch.Draw(text2d.Texture2D,
                   text2d.Position + new Vector2(SpritePos.X, SpritePos.Y),
                    null, color, text2d.Rotation, text2d.Origin, text2d.Scale,
                    text2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1f);

            SBatch.End();
        }

        /// <summary>
        /// All four handles share the layer's position and rotation; each corner offset lives in
        /// the handle's origin, so rotating about that origin keeps the handle on the matching
        /// corner of the rotated layer. The LT origin is half the frame size, divided by the
        /// handle's scale, plus half the handle, and the other three mirror it.
        /// </summary>
        private void UpdateArrowPosition()
        {
            Text2d t2d = SelectedText2d;
            float Width = t2d.Texture2D.Width * t2d.Scale.X + FrameDistance;
            float Height = t2d.Texture2D.Height * t2d.Scale.Y + FrameDistance;
            Vector2 OriginF = new Vector2(Width, Height);

            Vector2 originBgV2 = new Vector2(Width / 2, Height / 2);
            Vector2 originArrowV2 = new Vector2(Text2DLTArrow.Texture2D.Width / 2, Text2DLTArrow.Texture2D.Height / 2);
            Vector2 originLTV2 = (originBgV2 / Text2DLTArrow.Scale) + originArrowV2;
            Vector2 originRTV2 = new Vector2(-(originLTV2.X - Text2DRTArrow.Texture2D.Width), originLTV2.Y);
            Vector2 originLBV2 = new Vector2(originLTV2.X, -originRTV2.Y + Text2DLBArrow.Texture2D.Height);
            Vector2 orignRBv2 = new Vector2(originRTV2.X, originLBV2.Y);

            Vector2 arrowOriginLTV2 = new Vector2(Text2DLTArrow.Texture2D.Width / 2, Text2DLTArrow.Texture2D.Height / 2);
            Vector2 arrowOriginRTV2 = new Vector2(originRTV2.X, arrowOriginLTV2.Y);
            Vector2 arrowOriginLBV2 = new Vector2(arrowOriginLTV2.X, originLBV2.Y);

            Text2DLTArrow.Position = t2d.Position;
            Text2DLTArrow.Origin = originLTV2;
            Text2DLTArrow.Rotation = t2d.Rotation;

            Text2DRTArrow.Position = t2d.Position;
            Text2DRTArrow.Origin = originRTV2;
            Text2DRTArrow.Rotation = t2d.Rotation;

            Text2DLBArrow.Position = t2d.Position;
            Text2DLBArrow.Origin = originLBV2;
            Text2DLBArrow.Rotation = t2d.Rotation;

            Text2DRBArrow.Position = t2d.Position;
            Text2DRBArrow.Origin = orignRBv2;
            Text2DRBArrow.Rotation = t2d.Rotation;
        }

        /// <summary>
        /// Renders into RT2dControl the background at SpritePos and SpriteScale, then the layers
        /// with the selected one outlined and the handles on top, unless BeforeAfter is held or a
        /// dialog is open; then it switches back to the back buffer.
        /// </summary>
        private void UpdateLayout()
        {
            #region UpdateRT
            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);

            SBatch.Begin(SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState);
            SBatch.Draw(Text2DSource,
                SpritePos, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0.0f);

            SBatch.End();

            if (!BtnBeforeAfter.IsTouchCaptured && !IsAddTextDialogOnScreen)
            {
                foreach (Text2d t2d in text2dList)
                {
                    // Colour comes from the layer's Rgb values with its Opacity as
                    // non-premultiplied alpha, matching what SaveResult writes.
                    DrawText2d(t2d, Color.FromNonPremultiplied((int)t2d.Rgb[0], (int)t2d.Rgb[1], (int)t2d.Rgb[2], t2d.Opacity), t2d == SelectedText2d);
                }

                if (SelectedText2d != null)
                {
                    UpdateArrowPosition();
                    DrawText2d(Text2DLTArrow, ScaleArrowColor, false);
                    DrawText2d(Text2DRTArrow, ScaleArrowColor, false);
                    DrawText2d(Text2DLBArrow, ScaleArrowColor, false);
                    DrawText2d(Text2DRBArrow, ScaleArrowColor, false);
                }
            }
            GraphicsDevice.SetRenderTarget(null);
            #endregion
        }
        #endregion
        #region Save

        /// <summary>
        /// Renders the background at its own resolution plus every layer, converted from screen
        /// zoom by dividing by SpriteScale, into a temporary target, then copies that into
        /// Text2DSource. SpriteScale 0.5 turns a layer at (100,50) with scale 0.4 into (200,100)
        /// with scale 0.8.
        /// </summary>
        public void SaveResult()
        {
            Sizef Size = new Sizef((float)Text2DSource.Width, (float)Text2DSource.Height);
            Sizef scaledSize = new Sizef(Text2DSource.Width, Text2DSource.Height);
            RenderTarget2D aRT = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)scaledSize.Width, (int)scaledSize.Height);
            float scaled2d = SpriteScale;
            // scaledSize equals Size here, so counterScale is 1 and the output matches the source
            // size.
            float counterScale = (float)scaledSize.Width / Size.Width;
            Vector2 NormalizeScale = (new Vector2(1, 1) / scaled2d) * counterScale;
            GraphicsDevice.SetRenderTarget(aRT);

            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState);

            SBatch.Draw(Text2DSource, new Rectangle(0, 0, (int)scaledSize.Width, (int)scaledSize.Height), Color.White);

            foreach (Text2d t2d in text2dList)
            {
                SBatch.Draw(t2d.Texture2D, t2d.Position * NormalizeScale, null,
                    Color.FromNonPremultiplied((int)t2d.Rgb[0], (int)t2d.Rgb[1], (int)t2d.Rgb[2], t2d.Opacity), t2d.Rotation, t2d.Origin, t2d.Scale * NormalizeScale,
                    t2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 1.0f);
            }
            SBatch.End();

            // The source is both input and destination, so the composite is staged in aRT and only
            // then copied in; the cast requires Text2DSource to be a RenderTarget2D.
            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, blendState: PlatformSpec.BlendState);
            SBatch.Draw(aRT, Vector2.Zero, Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);

            aRT.Dispose(); aRT = null;
        }
        #endregion

        #region Dispose and Unload

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// Disables the component and removes it from Game.Components first so no further Update or
        /// Draw touches the fields being nulled. It disposes its own textures and layers, and
        /// Text2DSource only when IsDisposeSourceAfterUnload is set. Child controls are handled by
        /// ComponentCloseAnimation instead.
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

            RT2dControl.Dispose(); RT2dControl = null;
            Text2DPoint.Dispose(); Text2DPoint = null;

            if (IsDisposeSourceAfterUnload)
            {
                Text2DSource.Dispose(); Text2DSource = null;
            }

            Text2DFade.Dispose(); Text2DFade = null;

            Text2DLTArrow.Unload(); Text2DLTArrow = null;
            Text2DRTArrow.Unload(); Text2DRTArrow = null;
            Text2DLBArrow.Unload(); Text2DLBArrow = null;
            Text2DRBArrow.Unload(); Text2DRBArrow = null;

            text2d_Mouse.Unload(); text2d_Mouse = null;

            // Walks backwards so RemoveAt never shifts an unvisited layer.
            for (int i = text2dList.Count - 1; i >= 0; i--)
            {
                text2dList[i].Unload();
                text2dList[i] = null;
                text2dList.RemoveAt(i);
            }

            Dispose();
        }
        #endregion
        #region Overrides
        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            base.OnVisibleChanged(sender, args);
        }

        protected override void OnEnabledChanged(object sender, EventArgs args)
        {
            base.OnEnabledChanged(sender, args);
        }
        #endregion
    }
}
