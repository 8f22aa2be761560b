/*
 * Places picture layers from content folders over a source texture, lets the user move, scale,
 * rotate, flip, tint, fade and delete them, and then flattens them back into that texture.
 * LoadContent builds the child controls (group switch, texture list, opacity slider, color strip,
 * OK/Cancel and per-layer buttons), adds them to Game.Components and wires their events. Update
 * polls those controls and the shared touch snapshot in LoaddedEffects: one finger moves a layer
 * or scales and rotates it through its frame, and two fingers pinch-zoom the background. Each edit
 * sets IsUpdateLayoutInDraw, and Draw re-renders the scene into RT2dControl only then, but blits
 * that target every frame. Layer positions are stored relative to SpritePos at the current
 * SpriteScale, so zoom changes rescale every layer, and SaveResult divides by SpriteScale to map
 * layers back to source pixels.
 */
using Java.Lang;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using XNAAnimation;

namespace XnaUI
{
    /// <summary>
    /// Owns its child controls: it creates them, adds them to Game.Components, and hides or unloads
    /// them through the close animation. The source texture passed in is the image edited in place
    /// by SaveResult, which casts it to RenderTarget2D, so the constructors need a render target
    /// there or saving throws InvalidCastException.
    /// </summary>
    public class DoddleComicComp : DrawableGameComponent
    {
        /// <summary>
        /// Shared batch taken from Game.Services in LoadContent; every draw method in this class
        /// begins and ends its own pass on it.
        /// </summary>
        SpriteBatch SBatch;
        /// <summary>
        /// Off-screen image of the background plus layers, sized to ImageBgRectf; it is rebuilt by
        /// UpdateLayout and recreated whenever ReSize changes the area.
        /// </summary>
        RenderTarget2D RT2dControl;

        /// <summary>
        /// Layer that receives flip, delete, tint, opacity and frame drags; null when nothing is
        /// selected, in which case those handlers do nothing.
        /// </summary>
        Text2d SelectedText2d;

        /// <summary>
        /// Layers in drawing order: index 0 is drawn first, so hit testing in CheckDragMode walks
        /// the list from the end to pick the topmost layer.
        /// </summary>
        List<Text2d> text2dList = new List<Text2d>();

        Texture2D Text2DSource;
        Texture2D UseAsTexture;
        /// <summary>
        /// One-pixel texture handed to the fade effect as its TextureTransform while
        /// FAnimationForFade runs.
        /// </summary>
        Texture2D Text2DFade;
        /// <summary>
        /// One-pixel texture stretched to the frame size, on which the outline effects draw the
        /// selection circle or rectangle.
        /// </summary>
        Texture2D Text2DPoint;

        //UIComponents
        UISolidColorsView SolidColorView;
        UIButtonView BtnBeforeAfter;
        UIButtonView BtnFlip;
        UIButtonView BtnDelete;
        UISwitchView SwitchDoddleGroupButtons;
        UISliderView SliderOpacity;
        UIListView_TextureList ListViewTextures;

        /// <summary>
        /// Tint given to each new layer by AddTexture; white leaves the layer's own colors as they
        /// are.
        /// </summary>
        byte[] LastRgb = { 255, 255, 255 };

        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }
        /// <summary>
        /// Fade effect progress, written from FAnimationForFade each frame; opening animates it
        /// from 1 to 0 and closing from 0 to 1.
        /// </summary>
        float Fade = 1.0f;

        /// <summary>
        /// Modes in which touches move layers or the background instead of painting; PaintMode
        /// starts at MoveLayer and nothing in this class changes it.
        /// </summary>
        bool IsPaintModeMove => PaintMode == PaintModes.Null || PaintMode == PaintModes.MoveLayer;
        bool IsPaintModePaint => PaintMode == PaintModes.Paint || PaintMode == PaintModes.PaintMore || PaintMode == PaintModes.Eraser;
        PaintModes PaintMode = PaintModes.MoveLayer;

        public bool IsDisposing { get; private set; }
        public bool IsDemoFinished;
        public bool IsDemo;
        /// <summary>
        /// Setting this to true also drops the current touch capture, so a drag in progress stops
        /// immediately; while true, Update ignores all touches on the image area.
        /// </summary>
        public bool IsDontTouch
        {
            get => _IsDontTouch;
            set
            {
                _IsDontTouch = value;
                if (_IsDontTouch)
                {
                    IsTouchCaptured = false;
                }
            }
        }
        private bool _IsDontTouch;

        public bool IsTouchCaptured { get; private set; }

        /// <summary>
        /// Inset between Rectf and ItemsRectf, in the same unscaled units as the rectangle passed
        /// to the constructor or ReSize.
        /// </summary>
        public Margin Padding;

        Text2d Text2DLTArrow;
        Text2d Text2DRTArrow;
        Text2d Text2DLBArrow;
        Text2d Text2DRBArrow;
        /// <summary>
        /// Small sprite moved to the finger position in layer coordinates; CheckDragMode tests it
        /// against layers and corner arrows to find what was touched.
        /// </summary>
        Text2d text2d_Mouse;

        Effect EffFade;
        Effect EffCircleOutline;
        Effect EffRectangleOutLine;

        /// <summary>
        /// Transform applied to the whole component while IsComponentAnimation is set;
        /// ComponentAnimation rebuilds it every frame.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;
        public bool IsInitWithFadeAnimation;
        public bool IsDisposeSourceAfterUnload;

        /// <summary>
        /// Component bounds; after LoadComponents finishes they are in device pixels (multiplied by
        /// PlatformSpec.Scale), while GetRectf returns them divided back.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        Vector2 Rectf_Location;
        Vector2 ItemsRectf_Location;

        TouchCollection TCollection;
        TouchLocation TouchLoc;
        TouchLocation PrevLoc;

        public Color ControlBgColor;
        public Color BgColor;
        public Color ScaleArrowColor;
        public Color ScaleFrameColor;
        /// <summary>
        /// The frame color as 0..1 floats, the form the outline shaders take; for example R=255
        /// becomes 1.0.
        /// </summary>
        Vector3 ScaleFrameColorV3;

        DragModes DragMode = DragModes.Null;
        Vector2 StartScale = Vector2.Zero;
        Vector2 StartPos = Vector2.Zero;
        float StartAngle;
        float StartDistance;
        /// <summary>
        /// Displayed height over width of the selected layer at drag start; FrameScaleRotate
        /// multiplies the new width by it so scaling keeps the layer's proportions.
        /// </summary>
        float wAspectRatio;
        float hAspectRatio;

        public FrameTypes FrameType = FrameTypes.Circle;

        public bool IsClickForSelectToTexture;

        /// <summary>
        /// Scale at which the source exactly fills ImageBgRectf horizontally (Width) or vertically
        /// (Height); CheckDrawableArea uses them to tell whether the zoomed image still fits on
        /// that axis.
        /// </summary>
        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        /// <summary>
        /// Size of the source at MinScale, the fit-inside zoom; AddTexture and ReSize derive a new
        /// layer's default, minimum and maximum sizes from it.
        /// </summary>
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }
        public float ScaleFactor { get; private set; }
        public float SpriteScale { get; private set; }
        bool IsMultiTouchStarted;

        /// <summary>
        /// Last LoaddedEffects.TCollectionIndex seen; Update processes touches only when that
        /// counter has moved, so each snapshot is handled once.
        /// </summary>
        int TCollectionIndex = -1;

        /// <summary>
        /// File names listed in the current group; ListViewTextures_SelectedIndexChanged indexes
        /// them to build the PNG path.
        /// </summary>
        string[] LstTexturePaths;
        /// <summary>
        /// Per-group list selection that Update compares with the live SelectedIndex to detect a
        /// pick; starts at -1 for every group.
        /// </summary>
        int[] ListViewSelectedIndexList;
        /// <summary>
        /// Per-group index of the last texture picked, passed to ListViewTextures.ReInit when the
        /// user switches back to that group.
        /// </summary>
        int[] ListViewSelectedIndexPos;

        /// <summary>
        /// After LoadComponents this holds folder names only, in reverse of the order GetFolders
        /// returned; index i matches item i of the group switch.
        /// </summary>
        string[] DoddlesDir;
        int SwitchFilterGroupSelectedIndex;
        float StartDiagonal;

        /// <summary>
        /// Dirty flag: Draw re-renders RT2dControl only when it is set, then clears it, so every
        /// change that affects the picture must set it.
        /// </summary>
        public bool IsUpdateLayoutInDraw { get; private set; }
        bool IsDrawValues;

        /// <summary>
        /// MinScale is the fit-inside zoom of the background; MaxScale is a multiplier on it, so
        /// pinch zoom is capped at MinScale * MaxScale.
        /// </summary>
        public float MinScale;
        public float MaxScale;
        public float FrameDistance;
        public float FadeAnimDuralation;
        float Duralation = 1.0f;
        float Delay;
        /// <summary>
        /// Opacity of the selected layer on the 0..255 slider scale; Update compares it with the
        /// slider value to detect changes.
        /// </summary>
        float OpacityValue = 255;

        /// <summary>
        /// Top of the bottom control panel in unscaled units; the image area ends one ItemsMargin
        /// above it.
        /// </summary>
        float ComponentsStartY;

        Vector2 OriginSource;
        /// <summary>
        /// Top-left of the background image inside ImageBgRectf, in device pixels; layer positions
        /// are stored relative to it.
        /// </summary>
        Vector2 SpritePos;

        /// <summary>
        /// Area above the control panel where the image is shown; touches that start outside it are
        /// ignored.
        /// </summary>
        Rectanglef ImageBgRectf;

        Vector2 LastMin;

        Sizef WindowSize;
        Vector2 ScreenCenter;

        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;

        Vector4Animation V4AnimationForResize;
        FloatAnimation FAnimationForFade;

        bool IsHide;
        bool IsDispose;
        /// <summary>
        /// Set by the group switch and cleared by ReloadDoddles, which waits until the switch is no
        /// longer being touched.
        /// </summary>
        bool IsReloadDoddles;

        /// <summary>
        /// Keeps the texture passed by reference as the background; LoadContent sets up all other
        /// state.
        /// </summary>
        public DoddleComicComp(Game game, Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
        }

        /// <summary>
        /// Same as the first constructor, but LoadContent also adds text2DDoddle as the first
        /// layer.
        /// </summary>
        public DoddleComicComp(Game game, Rectanglef rect, ref Texture2D text2DSource, ref Texture2D text2DDoddle) : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
            UseAsTexture = text2DDoddle;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// The order of steps matters: LoadComponents sets ComponentsStartY and the scaled
        /// rectangles that ImageBgRectf needs, UpdateImageScale needs ImageBgRectf, and AddTexture
        /// uses SpritePos, the slider and the buttons created before it.
        /// </summary>
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // An int of -1 has every bit set, so this single pixel is opaque white and takes the
            // color of the outline effects unchanged.
            Text2DPoint.SetData(new int[] { -1 });

            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DFade.SetData(new int[1]);

            OriginSource = new Vector2(Text2DSource.Width / 2f, Text2DSource.Height / 2f);

            LoadComponents();

            // ItemsRectf and Rectf are already scaled here, while ComponentsStartY is not, so only
            // the panel top is multiplied by PlatformSpec.Scale before the image area's height is
            // taken from it.
            ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height);

            EffFade = LoaddedEffects.TransitionFadeCircle;
            // Fixed edge softness for the circular fade transition; only Progress and
            // TextureTransform change per frame in Draw.
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);

            ScaleFrameColorV3 = new Vector3(ScaleFrameColor.R / 255f, ScaleFrameColor.G / 255f, ScaleFrameColor.B / 255f);

            EffCircleOutline = LoaddedEffects.CircleOutline;
            EffCircleOutline.Parameters["Thickness"].SetValue(0.04f);
            EffCircleOutline.Parameters["Zoom"].SetValue(1f);
            EffCircleOutline.Parameters["Alpha"].SetValue(1f);
            EffCircleOutline.Parameters["Color"].SetValue(ScaleFrameColorV3);

            EffRectangleOutLine = LoaddedEffects.RectangleOutLine;
            EffRectangleOutLine.Parameters["feather"].SetValue(0.003f);
            EffRectangleOutLine.Parameters["Color"].SetValue(ScaleFrameColorV3);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);
            // Center of the image area in device pixels; AddTexture places new layers here, and
            // the four corner arrows are created at this point.
            ScreenCenter = new Vector2(ImageBgRectf.Width / 2f + ImageBgRectf.X, ImageBgRectf.Height / 2f + ImageBgRectf.Y);

            int TargetWidth = (int)PlatformSpec.RealResolution.Width;

            LastMin = new Vector2((WindowSize.Width - Text2DSource.Width * SpriteScale) / 2f, (WindowSize.Height - Text2DSource.Height * SpriteScale) / 2f);
            // Fits the source inside the image area and centers it. For example, a 2000x1000 image
            // in a 1000x800 area gets MinScale 0.5, a 1000x500 display size and SpritePos (0,
            // 150).
            UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf, true);

            float ScaleFrameSize = PlatformSpec.ScaleFrameSize;
            Text2DLTArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", ScaleFrameSize, ScreenCenter, 0, 1, 1);
            Text2DRTArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", ScaleFrameSize, ScreenCenter, 0, 1, 1);
            Text2DLBArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", ScaleFrameSize, ScreenCenter, 0, 1, 1);
            Text2DRBArrow = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", ScaleFrameSize, ScreenCenter, 0, 1, 1);
            text2d_Mouse = XnaHelper.CreateText2d("Content/ComponentIcons/1x1.png", ScaleFrameSize, new Vector2(0, 0), 0, 1, 1);

            FAnimationForFade = new FloatAnimation();
            // The Finished handler unloads the component only after a close fade, so the handler
            // must be attached before FadeOpenAnimation or FadeCloseAnimation can run.
            FAnimationForFade.Finished += FAnimationForFade_Finished;
            V4AnimationForResize = new Vector4Animation();

            IsUpdateLayoutInDraw = true;

            // The doddle from the second constructor becomes the first layer and is selected at
            // once.
            if (UseAsTexture != null)
            {
                AddTexture(UseAsTexture);
            }

            if (IsInitWithFadeAnimation)
            {
                FadeOpenAnimation();
            }

            base.LoadContent();
        }

        /// <summary>
        /// Lays out the children from the bottom up inside ItemsRectf: OK/Cancel and the group
        /// switch on one row, the texture list below them, and the opacity slider and color strip
        /// side by side underneath. Flip/Delete sit just above the panel and Before/After in the
        /// top right corner. Child rectangles are built in unscaled units; Rectf and ItemsRectf are
        /// scaled only at the end.
        /// </summary>
        private void LoadComponents()
        {
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            float PanelHeight = PlatformSpec.PanelHeight;
            float SliderHeight = PlatformSpec.SliderHeight;
            float ItemsMargin = PlatformSpec.ItemsMargin;
            float itemsCornerRadius = PlatformSpec.ItemsCornerRadius;

            // Reserves three margins, two panel rows and one slider row at the bottom. For
            // example, ItemsRectf from Y 0 with height 1000, margin 10, panel 60 and slider 40
            // gives 1000 - (30 + 120 + 40) = 810.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (ItemsMargin * 3 + PanelHeight + PanelHeight + SliderHeight);

            DoddlesDir = PlatformSpec.GetFolders("Content/Textures/Doddles", true);

            // Both per-group arrays have one slot per group folder and start at -1, meaning
            // nothing picked yet.
            ListViewSelectedIndexList = new int[DoddlesDir.Length];
            for (int i = 0; i < ListViewSelectedIndexList.Length; i++)
            {
                ListViewSelectedIndexList[i] = -1;
            }

            ListViewSelectedIndexPos = new int[DoddlesDir.Length];
            for (int i = 0; i < ListViewSelectedIndexPos.Length; i++)
            {
                ListViewSelectedIndexPos[i] = -1;
            }

            Rectanglef rect = new Rectanglef(ItemsRectf.X - (PanelHeight / 2f) * itemsCornerRadius, ComponentsStartY, PanelHeight, PanelHeight);
            // The OK, Cancel, Before/After, Flip and Delete buttons all start disabled and hidden;
            // Cancel and OK are shown by their open animation, and the rest are shown when a layer
            // is added or selected.
            CancelButton = new UIButtonView(Game, rect, SwitchModes.Icon, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.IconCenter, "Content/Fonts/HelveticaNeueLt_10_UltraLightCond.xnb")
            {
                IsBackButton = true,
                CornerRadius = itemsCornerRadius,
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
            CancelButton.DrawOrder = 101;
            Game.Components.Add(CancelButton);

            CancelButton.Clicked += CancelButton_Clicked;

            Rectanglef okRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - PanelHeight, ComponentsStartY, PanelHeight, PanelHeight);
            OkButton = new UIButtonView(Game, okRect, SwitchModes.Icon, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.IconCenter, "Content/Fonts/HelveticaNeueLt_10_UltraLightCond.xnb")
            {
                CornerRadius = itemsCornerRadius,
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

            string[] strArrayFileNameOnly_DirFullPath = new string[DoddlesDir.Length];
            List<string> textItemsStrings = new List<string>();

            // Fills the new array front to back while reading the folders back to front. For
            // example, folders A, B, C become C, B, A, and each is shown under the text
            // Strings.GetString returns for its name.
            for (int i = DoddlesDir.Length - 1, index = 0; i > -1; i--)
            {
                strArrayFileNameOnly_DirFullPath[index] = System.IO.Path.GetFileName(DoddlesDir[i]);
                textItemsStrings.Add(Strings.GetString(strArrayFileNameOnly_DirFullPath[index]));
                index++;
            }

            // From here on DoddlesDir holds bare folder names, which GetTextureMap switches on and
            // ListViewTextures_SelectedIndexChanged puts into the PNG path.
            DoddlesDir = strArrayFileNameOnly_DirFullPath;

            float ButtonSwitchGroupItemSize = textItemsStrings.Count * PanelHeight;
            ButtonSwitchGroupItemSize = okRect.X - (rect.X + rect.Width + ItemsMargin * 2);

            float textScaleHeightRatio = 0.45f;

            // Centers the group switch horizontally between Cancel's right edge and OK's left
            // edge, a quarter panel below the row top, at half the panel height.
            rect = new Rectanglef(
                (okRect.X + (rect.X + rect.Width)) / 2 - ButtonSwitchGroupItemSize / 2f,
                ComponentsStartY + PanelHeight / 4,
                ButtonSwitchGroupItemSize,
                PanelHeight / 2);

            SwitchDoddleGroupButtons = new UISwitchView(Game, rect, textItemsStrings, null, SwitchFilterGroupSelectedIndex)
            {
                BorderThickness = 1 * PlatformSpec.Scale,
                CornerRadius = 0.7f,
                ThumbScale = 0.97f,
                TextScaleHeightRatio = textScaleHeightRatio,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.Text,
                TextColor = PlatformSpec.UITextColor,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };

            SwitchDoddleGroupButtons.Initialize();
            SwitchDoddleGroupButtons.DrawOrder = 103;
            Game.Components.Add(SwitchDoddleGroupButtons);

            SwitchDoddleGroupButtons.ItemSelected += SwitchDoddleGroupButtons_ItemSelected;

            float ListViewTextures_Y = ComponentsStartY + PanelHeight + PlatformSpec.ItemsMargin;
            float TextureListViewWidth = ItemsRectf.Width;

            float ItemSize = PanelHeight * 1.5f / 2;
            float ItemCount = PanelHeight;

            Rectanglef ListViewTextures_rect = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2 - TextureListViewWidth / 2,
                ListViewTextures_Y,
                TextureListViewWidth,
                ItemCount);

            // Uses the currently selected group (index 0 on first load) to pick the texture map
            // whose file names fill the list.
            TexturesMap TMap = GetTextureMap();
            LstTexturePaths = TMap.GetFileNames(false);

            string[] StrTitleArray = new string[LstTexturePaths.Length];
            for (int i = 0; i < StrTitleArray.Length; i++)
            {
                StrTitleArray[i] = "";
            }

            // The list shows icons only: every title is empty and the text color is transparent. A
            // pick is read by polling SelectedIndex in Update, not by an event.
            ListViewTextures = new UIListView_TextureList(Game, ListViewTextures_rect, TMap, StrTitleArray, LstTexturePaths, -1)
            {
                FullText = "Light Leaks 999999",
                AnimationBlurEffect = PlatformSpec.AnimationBlurEffect,
                IsUnselectItemIsPointOutSide = false,
                TextCenter = 1,
                IconCenter = 2,
                IconScale = 1.0f,
                BorderThickness = 0 * PlatformSpec.Scale,
                ItemsCornerRadius = 0,
                MaxDuralation = 0.5f,
                ItemLeftMargin = 1 * PlatformSpec.Scale,
                ItemSize = new Sizef(ItemSize * PlatformSpec.Scale, ItemCount * PlatformSpec.Scale),
                ItemBorderMode = ItemBorderModes.Item,
                SliderSelectMode = SliderSelectModes.Near,
                SliderTransformMode = SliderTransformModes.Zero,
                ItemBgColor = Color.FromNonPremultiplied(0, 0, 0, 50),
                ItemSelectedBgColor = PlatformSpec.UIThumbColor,
                ControlBgColor = Color.Transparent,
                TextColor = Color.Transparent,
                DrawOrder = 105
            };

            ListViewTextures.Initialize();
            Game.Components.Add(ListViewTextures);

            //Slider y cooridnate
            float ComponentsStartY_1 = ListViewTextures_Y + PanelHeight + PlatformSpec.ItemsMargin;

            //Calc Slider width Size
            float _width = (ItemsRectf.Width - ItemsMargin * 3) / 2f;

            rect = new Rectanglef(ItemsRectf.X + ItemsMargin, ComponentsStartY_1, _width, SliderHeight);
            // Range 0..255 matches Text2d.Opacity; changes are polled in Update only while the
            // slider is touched.
            SliderOpacity = new UISliderView(Game, rect, 0, 255, OpacityValue)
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
            Game.Components.Add(SliderOpacity);

            SliderOpacity.TouchCaptureStarted += SliderOpacity_TouchCaptureStarted;
            SliderOpacity.TouchCaptureFinished += SliderOpacity_TouchCaptureFinished;

            //Calc Slider width Size
            _width = (ItemsRectf.Width - ItemsMargin * 3) / 2f;

            rect = new Rectanglef(ItemsRectf.X + _width + ItemsMargin * 2, ComponentsStartY_1, _width, SliderHeight);

            float ColorCountPerRow = 40;
            float ColorCountPerColumn = 5;
            // Builds a one-row palette: hue steps of 360 / 40 = 9 degrees from 0 to 360 inclusive
            // (41 colors), then gray levels in steps of 0.2 from 0 to 1 (6 colors), 47 swatches in
            // all. The limits 360.01 and 1.01 let the last step get in despite float rounding.
            float ColorCountPerRowInterval = 360 / ColorCountPerRow;
            float ColorCountPerColumnInterval = 1 / ColorCountPerColumn;
            List<int> IntList = new List<int>();

            for (float i = 0; i < 360.01f; i += ColorCountPerRowInterval)
            {
                IntList.Add(Extensions.Color_ToInt(Extensions.ColorFromHSV(i, 1, 1)));
            }

            for (float i = 0; i < 1.01f; i += ColorCountPerColumnInterval)
            {
                IntList.Add(Extensions.Color_ToInt(Extensions.ColorFromHSV(0, 0, i)));
            }

            SolidColorView = new UISolidColorsView(Game, rect, IntList.Count, 1, IntList.ToArray())
            {
                ScaleVHMargin = false,
                ScaleCellHeight = true,
                IsShowIndicator = true,
                IsIndicatorPosTouchY = false,
                LabelHeight = 0 * PlatformSpec.Scale,
                LabelHAlignment = HAlignment.Left,
                BgColor = Color.Transparent,
                LabelColor = Color.White,
                LabelText = "Solid Colors"
            };

            SolidColorView.Initialize();
            SolidColorView.DrawOrder = 114;
            Game.Components.Add(SolidColorView);

            SolidColorView.ColorSelectedRGB += SolidColorView_ColorSelected;

            // Before/After sits in the top right corner of Rectf, one margin from the top and
            // right edges.
            rect = new Rectanglef(
                Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin),
                Rectf.Y + PlatformSpec.ItemsMargin,
                PlatformSpec.BeforeAfterButtonSize,
                PlatformSpec.BeforeAfterButtonSize);

            BtnBeforeAfter = new UIButtonView(Game, rect, SwitchModes.Icon, "Content/ComponentIcons/BeforeAfter.png", null, ButtonContentModes.IconCenter, "Content/Fonts/HelveticaNeueLt_10_UltraLightCond.xnb")
            {
                CornerRadius = 1.0f,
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

            BtnBeforeAfter.Enabled = false;
            BtnBeforeAfter.Visible = false;
            BtnBeforeAfter.DrawOrder = 300;

            float size = PlatformSpec.BeforeAfterButtonSize;

            // Flip and Delete sit side by side at the right edge, one button height plus two
            // margins above the control panel.
            rect = new Rectanglef(
                 ItemsRectf.X + ItemsRectf.Width - (size * 2 + PlatformSpec.ItemsMargin * 2),
                 ComponentsStartY - (size + PlatformSpec.ItemsMargin * 2),
                 size,
                 size);

            BtnFlip = new UIButtonView(Game, rect, SwitchModes.Icon, "Content/ComponentIcons/FlipH.png", null, ButtonContentModes.IconCenter, "Content/Fonts/HelveticaNeueLt_10_UltraLightCond.xnb")
            {
                BlockMultiTouchDuralation = 0.16f,
                CornerRadius = 1.0f,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };

            BtnFlip.Initialize();
            BtnFlip.DrawOrder = 110;
            Game.Components.Add(BtnFlip);

            BtnFlip.Enabled = false;
            BtnFlip.Visible = false;
            BtnFlip.Clicked += BtnFlip_Clicked;

            rect = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width - size - PlatformSpec.ItemsMargin,
                ComponentsStartY - (size + PlatformSpec.ItemsMargin * 2),
                size,
                size);

            BtnDelete = new UIButtonView(Game, rect, SwitchModes.Icon, "Content/ComponentIcons/DeleteIcon.png", null, ButtonContentModes.IconCenter, "Content/Fonts/HelveticaNeueLt_10_UltraLightCond.xnb")
            {
                BlockMultiTouchDuralation = 0.16f,
                CornerRadius = 1.0f,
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

            BtnDelete.Enabled = false;
            BtnDelete.Visible = false;
            BtnDelete.Clicked += BtnDelete_Clicked;

            // Scales the component bounds to device pixels only now, after the children have been
            // laid out in unscaled units.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            // Starts the slide-in of the children as the last step, once every control exists.
            ComponentOpenAnimation();
        }

        /// <summary>
        /// Maps the selected group's folder name to its texture map; it returns null when the name
        /// matches none of the six cases.
        /// </summary>
        private TexturesMap GetTextureMap()
        {
            switch (DoddlesDir[SwitchFilterGroupSelectedIndex])
            {
                case "Education":
                    return new TexturesMap(new TextureMap_Education());

                case "Food":
                    return new TexturesMap(new TextureMap_Food());

                case "Halftone":
                    return new TexturesMap(new TextureMap_Halftone());

                case "Love":
                    return new TexturesMap(new TextureMap_Love());

                case "Party":
                    return new TexturesMap(new TextureMap_Party());

                case "Vacation":
                    return new TexturesMap(new TextureMap_Vacation());
            }

            return null;
        }

        /// <summary>
        /// Creates a layer from a content path at the center of the image area and selects it. The
        /// default size is a quarter of the shorter fitted side, the minimum is a twentieth of it
        /// and the maximum is twice the longer side. It also shows the per-layer buttons and resets
        /// the slider to the new layer's opacity.
        /// </summary>
        private void AddTexture(string path)
        {
            float size = System.Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 4;
            // Converts the screen center into layer coordinates, which are relative to the
            // component origin and to SpritePos; for example, center (500, 400), Rectf at (0, 0)
            // and SpritePos (0, 150) give (500, 250).
            Microsoft.Xna.Framework.Vector2 Screen_Zero = -Rectf_Location + ScreenCenter - SpritePos;

            SliderOpacity.SelectValue(255, true);
            SelectedText2d = XnaHelper.CreateText2d(path, size, Screen_Zero, 0, System.Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20, System.Math.Max(FullScreenScaledWidth, FullScreenScaledHeight) * 2);
            SelectedText2d.Rgb = LastRgb;
            text2dList.Add(SelectedText2d);

            OpacityValue = SelectedText2d.Opacity;
            SliderOpacity.SelectValue(OpacityValue, true);

            BtnBeforeAfter.Enabled = true;
            BtnBeforeAfter.Visible = true;
            BtnFlip.Enabled = true;
            BtnFlip.Visible = true;
            BtnDelete.Enabled = true;
            BtnDelete.Visible = true;
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Same as the path overload but takes an already loaded texture; LoadContent uses it for
        /// the doddle passed to the constructor.
        /// </summary>
        private void AddTexture(Texture2D text2d)
        {
            float size = System.Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 4;
            Microsoft.Xna.Framework.Vector2 Screen_Zero = -Rectf_Location + ScreenCenter - SpritePos;

            SliderOpacity.SelectValue(255, true);
            SelectedText2d = XnaHelper.CreateText2d(text2d, size, Screen_Zero, 0, System.Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20, System.Math.Max(FullScreenScaledWidth, FullScreenScaledHeight) * 2);
            SelectedText2d.Rgb = LastRgb;
            text2dList.Add(SelectedText2d);

            OpacityValue = SelectedText2d.Opacity;
            SliderOpacity.SelectValue(OpacityValue, true);

            BtnBeforeAfter.Enabled = true;
            BtnBeforeAfter.Visible = true;
            BtnFlip.Enabled = true;
            BtnFlip.Visible = true;
            BtnDelete.Enabled = true;
            BtnDelete.Visible = true;
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Swaps the selected layer's texture for the scale-frame image while keeping its position,
        /// rotation and on-screen size. The old layer is unloaded, and the new one is appended, so
        /// it moves to the top of the drawing order.
        /// </summary>
        public void UpdateSelectedTexture()
        {
            Text2d OldText2d = SelectedText2d;
            text2dList.Remove(OldText2d);

            _ = SelectedText2d.Scale;
            Microsoft.Xna.Framework.Vector2 Position = SelectedText2d.Position;
            float Rotation = SelectedText2d.Rotation;

            Sizef size = new Sizef(SelectedText2d.Texture2D.Width * SelectedText2d.Scale.X, SelectedText2d.Texture2D.Height * SelectedText2d.Scale.Y);
            OldText2d.Unload();
            SelectedText2d = XnaHelper.CreateText2d("Content/ScaleFrame/ScaleFrameS.png", 1f, Position, 0, System.Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20, System.Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 1.2f);
            text2dList.Add(SelectedText2d);
            SelectedText2d.Rotation = Rotation;

            // Picks one uniform scale so that the new texture fits inside the old displayed size.
            // For example, a 200x100 display with a 50x50 frame texture gives min(4, 2) = 2, that
            // is 100x100 on screen.
            float Diagonal = System.Math.Min(size.Width / SelectedText2d.Texture2D.Width, size.Height / SelectedText2d.Texture2D.Height);
            Vector2 Scale = new Vector2(Diagonal, Diagonal);
            SelectedText2d.Scale = Scale;

            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Takes an unscaled rectangle, like GetRectf returns. The direct path rebuilds the areas
        /// and the render target, refits the background and rescales the layers. The animated path
        /// only tweens from the current bounds to the target over 0.5 s, and Update feeds each step
        /// back in here with animated false.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
        {
            if (!animated)
            {
                Rectf = rectf.Scale(PlatformSpec.Scale);
                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

                ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);
                // The render target size follows ImageBgRectf, so it has to be recreated whenever
                // the area changes.
                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height);

                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;

                float LastSpriteScale = SpriteScale;
                // With the default update flag, SpriteScale is reset to the new fit-inside scale
                // and SpritePos is re-centered, so any pinch zoom is discarded.
                UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);

                // Recomputes each layer's size limits from the new fitted size: a twentieth of the
                // shorter side up to that side divided by 1.2.
                foreach (Text2d text2d in text2dList)
                {
                    text2d.MinSize = System.Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 20;
                    text2d.MaxSize = System.Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 1.2f;
                }

                // Layers are stored in display pixels, so a change of fit scale has to be applied
                // to their positions and scales as well.
                if (SpriteScale != LastSpriteScale)
                {
                    ApplyZoom(LastSpriteScale, SpriteScale);
                }

                IsUpdateLayoutInDraw = true;
                return;
            }

            Rectanglef rect = GetRectf();
            V4AnimationForResize.Init(
                new Vector4(rect.X, rect.Y, rect.Width, rect.Height),
                new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height),
                Linear.EaseNone,
                0.5f, false, false);
        }

        /// <summary>
        /// Fades in from Fade 1 to 0; the Finished handler leaves the component running because
        /// Fade ends below 0.5.
        /// </summary>
        public void FadeOpenAnimation()
        {
            Visible = true;
            Enabled = true;
            FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation, false, false);
        }

        /// <summary>
        /// Fades out from 0 to 1 and sets IsDisposing, which makes Update skip all input; when Fade
        /// ends above 0.5 the Finished handler unloads the component.
        /// </summary>
        public void FadeCloseAnimation()
        {
            Enabled = true;
            IsDisposing = true;
            FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation, false, false);
        }

        /// <summary>
        /// Distinguishes the two fades by where Fade ended: near 1 means a close fade finished, so
        /// the component hides and unloads.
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
        /// Divides by PlatformSpec.Scale to return the bounds in the unscaled units that ReSize and
        /// the animated resize expect.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>Floating animation before_close and after_open</summary>
        /// <param name="sAnimFunc">Scale_animation_function</param>
        /// <param name="tAnimFunc">Transform_animation_function</param>
        /// <param name="sFrom">Scale_from</param>
        /// <param name="sTo">Scale_to</param>
        /// <param name="tFrom">Transform_from</param>
        /// <param name="tTo">Transform_to</param>
        /// <param name="duralation">Animation_duralation</param>
        /// <param name="delay">Animation_delay</param>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            // Once a disposing animation has started, later calls are ignored, so the component
            // cannot be revived mid-close.
            if (IsDisposing)
            {
                return;
            }

            if (isDispose)
            {
                IsDisposing = true;
            }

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
        /// While the translation runs, this builds a matrix that scales about the top-center of
        /// Rectf and then adds the animated offset. If the scale value is 0 it uses translation
        /// only. When the translation ends, it clears IsComponentAnimation and applies the hide and
        /// unload flags passed to SetMatrixAnimation.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float DeltaValue = 0;

                if (ScaleAnimation.IsAnimation)
                {
                    DeltaValue = ScaleAnimation.Update(gameTime);
                }

                if (DeltaValue != 0)
                {
                    Vector2 translation = TransformAnimation.Update(gameTime);

                    // Moves the top-center of Rectf to the origin, scales, moves it back and then
                    // slides; for example, at scale 0.5 the content shrinks toward that point and
                    // not toward the screen corner.
                    MatrixComponentAnimation =
                        Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2f), -(Rectf.Y), 0)) *
                        Matrix.CreateScale(new Vector3(DeltaValue, DeltaValue, 1)) *
                        Matrix.CreateTranslation(new Vector3(Rectf.X + (Rectf.Width / 2f), Rectf.Y, 0)) *
                        Matrix.CreateTranslation(new Vector3(translation.X, translation.Y, 0));

                    return;
                }

                MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
                return;
            }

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

        /// <summary>
        /// Each child slides up from the bottom of the screen (offset equal to screen height minus
        /// its top) and grows from scale 0 to 1 with an elastic ease. OK is animated only outside
        /// demo mode.
        /// </summary>
        private void ComponentOpenAnimation()
        {
            SwitchDoddleGroupButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchDoddleGroupButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);

            SliderOpacity.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y), Vector2.Zero, Duralation, Delay);

            ListViewTextures.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - ListViewTextures.Rectf.Y), Vector2.Zero, Duralation, Delay);

            SolidColorView.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0f, 1f, new Vector2(0, PlatformSpec.RealResolution.Height - SolidColorView.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }

        /// <summary>
        /// Slides every child below the screen while it shrinks to 0.8, with 0.4 s passed as the
        /// duration and Delay as the start delay, and flags each one to hide and unload at the end.
        /// Controls that were never shown in this state are unloaded directly.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float delay = 0.4f;
            SwitchDoddleGroupButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchDoddleGroupButtons.Rectf.Y), delay, Delay, true, true);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), delay, Delay, true, true);
            }
            else
            {
                // In demo mode the OK button never slid in, so it is unloaded at once and not
                // animated.
                OkButton.Unload();
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), delay, Delay, true, true);

            SliderOpacity.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y), delay, Delay, true, true);

            ListViewTextures.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - ListViewTextures.Rectf.Y), delay, Delay, true, true);

            SolidColorView.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SolidColorView.Rectf.Y), delay, Delay, true, true);
            BtnDelete.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnDelete.Rectf.Y), delay, Delay, true, true);
            BtnFlip.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnFlip.Rectf.Y), delay, Delay, true, true);

            // Before/After is visible only when at least one layer exists; otherwise it is
            // unloaded at once.
            if (text2dList.Count > 0)
            {
                BtnBeforeAfter.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnBeforeAfter.Rectf.Y), delay, Delay, true, true);
            }
            else
            {
                BtnBeforeAfter.Unload();
            }

            // The component itself slides out last with the same flags, so its own Unload runs
            // when ComponentAnimation finishes.
            SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1f, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), delay, Delay, true, true);
        }

        /// <summary>
        /// Pressing and releasing Before/After both mark the view dirty, because UpdateLayout
        /// leaves out the layers while the button is held.
        /// </summary>
        private void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        private void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        private void BtnFlip_Clicked(object sender, EventArgs e)
        {
            if (SelectedText2d != null)
            {
                SelectedText2d.IsFlip = !SelectedText2d.IsFlip;
                IsUpdateLayoutInDraw = true;
            }
        }

        /// <summary>
        /// Removes and unloads the selected layer, always hides Flip and Delete, and hides
        /// Before/After too when no layers remain.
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

            BtnFlip.Enabled = false;
            BtnFlip.Visible = false;
            BtnDelete.Enabled = false;
            BtnDelete.Visible = false;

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
        /// Copies the slider value to the selected layer, truncated to an int; with no selection it
        /// only stores the value for later comparison.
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

        /// <summary>
        /// Update calls this when SelectedIndex differs from the stored per-group value. Storing it
        /// first means the same index triggers only once, and -1 (no pick or a list reload) stops
        /// here. A real pick adds the texture and then unselects the list, so the list works as a
        /// one-shot picker.
        /// </summary>
        private void ListViewTextures_SelectedIndexChanged()
        {
            ListViewSelectedIndexList[SwitchFilterGroupSelectedIndex] = ListViewTextures.SelectedIndex;

            if (ListViewTextures.SelectedIndex == -1) // Not select / reload animation
            {
                return;
            }

            ListViewSelectedIndexPos[SwitchFilterGroupSelectedIndex] = ListViewTextures.SelectedIndex;
            // Builds the content path from the group folder name and the picked file name, for
            // example Content/Textures/Doddles/Food/Flatten/<name>.png.
            string path = $"Content/Textures/Doddles/{DoddlesDir[SwitchFilterGroupSelectedIndex]}/Flatten/{LstTexturePaths[ListViewTextures.SelectedIndex]}.png";

            AddTexture(path);
            ListViewTextures.UnSelect();
        }

        private void SolidColorView_ColorSelected(object sender, ColorSelectedEventArgs e)
        {
            if (SelectedText2d != null)
            {
                SelectedText2d.Rgb = e.Rgb;
                IsUpdateLayoutInDraw = true;
            }
        }

        /// <summary>
        /// Refills the list from the newly selected group and restores that group's last picked
        /// index through ListViewSelectedIndexPos.
        /// </summary>
        private void ReloadDoddles()
        {
            IsReloadDoddles = false;

            TexturesMap TMap = GetTextureMap();
            LstTexturePaths = TMap.GetFileNames(false);

            string[] StrTitleArray = new string[LstTexturePaths.Length];
            for (int i = 0; i < StrTitleArray.Length; i++)
            {
                StrTitleArray[i] = "";
            }

            ListViewTextures.ReInit(ListViewTextures.GetRectf(), ListViewTextures.ItemSize, StrTitleArray, LstTexturePaths, -1, true, TMap, ListViewSelectedIndexPos[SwitchFilterGroupSelectedIndex]);
        }

        /// <summary>
        /// Only records the new group; the reload runs later in Update, once the switch is no
        /// longer touched.
        /// </summary>
        private void SwitchDoddleGroupButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            SwitchFilterGroupSelectedIndex = e.Index;
            IsReloadDoddles = true;
        }

        /// <summary>
        /// Removes every layer from the end of the list back, clears the selection, hides all
        /// per-layer buttons and resets the list to index -1; in demo mode it also sets
        /// IsDemoFinished.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;
            }

            for (int i = text2dList.Count - 1; i >= 0; i--)
            {
                text2dList[i].Unload();
                text2dList[i] = null;
                text2dList.RemoveAt(i);
            }

            SelectedText2d = null;

            BtnFlip.Enabled = false;
            BtnFlip.Visible = false;
            BtnDelete.Enabled = false;
            BtnDelete.Visible = false;
            BtnBeforeAfter.Enabled = false;
            BtnBeforeAfter.Visible = false;

            IsUpdateLayoutInDraw = true;

            ListViewTextures.SelectValue(-1, 0);
        }

        /// <summary>
        /// Unsubscribes first, so a second tap during the close animation cannot start it again.
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }

        /// <summary>
        /// Flattens the layers into the source texture before the close animation starts unloading
        /// anything, then unsubscribes so a second tap cannot save twice.
        /// </summary>
        private void OkButton_Clicked(object sender, EventArgs e)
        {
            SaveResult();
            OkButton.Clicked -= OkButton_Clicked;

            ComponentCloseAnimation();
        }

        /// <summary>
        /// The order matters: animations run first, a running fade or a pending disposal ends the
        /// frame early, and control polling comes before touch handling. Touches are handled only
        /// when LoaddedEffects has a new snapshot and the gesture started inside the image area or
        /// is already captured.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }

            // While fading, nothing else is processed, so input and control polling pause for the
            // whole fade.
            if (FAnimationForFade.IsAnimation)
            {
                Fade = FAnimationForFade.Update(gameTime);
                return;
            }

            if (IsDisposing)
            {
                return;
            }

            if (V4AnimationForResize.IsAnimation)
            {
                Vector4 XYWH = V4AnimationForResize.Update(gameTime);
                ReSize(new Rectanglef(XYWH.X, XYWH.Y, XYWH.Z, XYWH.W), false);
            }

            // Waits until the group switch is released, so dragging across its items reloads the
            // list only once.
            if (!SwitchDoddleGroupButtons.IsTouchCaptured && IsReloadDoddles)
            {
                ReloadDoddles();
            }

            // Skipped while a reload is pending, because the list still shows the old group and
            // its SelectedIndex would be recorded against the new one.
            if (!IsReloadDoddles)
            {
                if (ListViewSelectedIndexList[SwitchFilterGroupSelectedIndex] != ListViewTextures.SelectedIndex)
                {
                    ListViewTextures_SelectedIndexChanged();
                }
            }

            if (SliderOpacity.IsTouchCaptured)
            {
                if (OpacityValue != SliderOpacity.Value)
                {
                    SliderOpacityChanged();
                }
            }

            // Touch handling stops here when the snapshot has not changed since the last Update.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }

            TCollection = LoaddedEffects.TCollection;

            // No fingers means the gesture is over: capture, multi-touch state and drag mode are
            // reset. A second finger sets IsMultiTouchStarted, which stays set until all fingers
            // lift.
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

            if (TCollection.Count == 0 || IsDontTouch || (!IsTouchCaptured && !ImageBgRectf.Contains(TCollection[0].Position)))
            {
                return;
            }

            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();

            // A touch with no previous location is in its first frame, so it starts a gesture
            // unless one of the overlay buttons already owns it.
            bool ButtonStart = !TouchLoc.TryGetPreviousLocation(out PrevLoc) && !BtnBeforeAfter.IsTouchCaptured && !BtnFlip.IsTouchCaptured && !BtnDelete.IsTouchCaptured;
            bool ButtonFinished = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;

            // A drag is a captured touch that is neither starting nor ending and whose previous
            // state was Pressed or Moved.
            bool Draging = !(ButtonStart || ButtonFinished) && IsTouchCaptured &&
                (PrevLoc.State == TouchLocationState.Moved || PrevLoc.State == TouchLocationState.Pressed);

            if (ButtonStart)
            {
                IsTouchCaptured = true;
            }

            if (ButtonFinished)
            {
                DragMode = DragModes.Null;
                IsTouchCaptured = false;
            }

            if (!IsMultiTouchStarted && PaintMode == PaintModes.MoveLayer)
            {
                if (ButtonStart)
                {
                    // Converts the finger from screen space into layer coordinates (minus the
                    // component origin and SpritePos) before hit testing.
                    text2d_Mouse.Position = new Microsoft.Xna.Framework.Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X, TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);
                    DragStarted();
                }
                else if (SelectedText2d != null && TCollection.Count < 2 && PaintMode == PaintModes.MoveLayer && Draging)
                {
                    text2d_Mouse.Position = new Microsoft.Xna.Framework.Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X, TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);
                }
            }

            // Gestures are applied only in move modes; painting modes take no input here.
            if (Draging || IsMultiTouchStarted)
            {
                if ((PaintMode == PaintModes.Null || PaintMode == PaintModes.MoveLayer))
                {
                    HandleInput();
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Records the state a frame drag is measured from: the layer's scale, its center in screen
        /// space, its angle offset, its size and its aspect ratios. It runs only when CheckDragMode
        /// finds a selected layer.
        /// </summary>
        private void DragStarted()
        {
            if (CheckDragMode())
            {
                StartScale = SelectedText2d.Scale; //Drag start Scale 
                StartPos = SelectedText2d.Position + new Vector2(Rectf.X + SpritePos.X, Rectf.Y + SpritePos.Y);

                PointToPoint track = new PointToPoint(StartPos, TouchLoc.Position);
                //Begin position on the circle (when angle = 0: is on the right) 

                PointToPoint track2 = new PointToPoint(track.GetPointReverse(track.Distance), TouchLoc.Position);

                //Start angle
                StartAngle = track2.Degree - XnaHelper.ConvertToDegree(SelectedText2d.Rotation);// Drag start rotation 

                //Texture diagonal
                StartDiagonal = SelectedText2d.Texture2D.Width / (float)System.Math.Sqrt(SelectedText2d.Texture2D.Width * SelectedText2d.Texture2D.Width + SelectedText2d.Texture2D.Height * SelectedText2d.Texture2D.Height);
                StartDistance = track2.Distance;  //Duzina od ivica do tacke dodira na pocetku
                // For example, a layer shown at 200x100 gives wAspectRatio 0.5 and hAspectRatio 2.
                wAspectRatio = SelectedText2d.Rect.Height * SelectedText2d.Scale.Y / (SelectedText2d.Rect.Width * SelectedText2d.Scale.X);
                hAspectRatio = SelectedText2d.Rect.Width * SelectedText2d.Scale.X / (SelectedText2d.Rect.Height * SelectedText2d.Scale.Y);

                text2d_Mouse.Position = new Microsoft.Xna.Framework.Vector2(TouchLoc.Position.X - Rectf.X - SpritePos.X, TouchLoc.Position.Y - Rectf.Y - SpritePos.Y);
            }
        }

        /// <summary>
        /// Decides what the new touch grabs. With a selection, it tests the selected layer and then
        /// its four corner arrows. If nothing is hit, it picks the topmost layer under the finger,
        /// syncs the slider to that layer's opacity and shows or hides Flip and Delete. It returns
        /// whether a layer is selected.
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

            if (DragMode == DragModes.Null || DragMode == DragModes.Null)
            {
                Text2d previousSelectedText2d = null;
                Text2d LastSelectedText2d = SelectedText2d;

                SelectedText2d = null;
                // Walks from the last layer to the first because later layers are drawn on top, so
                // the first hit is the visible one.
                for (int i = text2dList.Count - 1; i >= 0; i--)
                {
                    previousSelectedText2d = text2dList[i];
                    if (PerPixelCollision.IntersectWithMouse(text2d_Mouse, previousSelectedText2d, false))
                    {
                        SelectedText2d = previousSelectedText2d;

                        if (OpacityValue != SelectedText2d.Opacity)
                        {
                            OpacityValue = SelectedText2d.Opacity;
                            SliderOpacity.SelectValue(OpacityValue, true);
                        }

                        break;
                    }
                }

                // Without IsClickForSelectToTexture, touching a layer selects it and starts
                // dragging at once; with it, touching a different layer only selects it, and
                // dragging needs a second touch.
                if (!IsClickForSelectToTexture && SelectedText2d != null)
                {
                    DragMode = DragModes.Texture;
                }
                else if (IsClickForSelectToTexture && LastSelectedText2d != SelectedText2d)
                {
                    DragMode = DragModes.Null;
                }

                if (LastSelectedText2d != null || SelectedText2d != null || LastSelectedText2d != SelectedText2d)
                {
                    IsUpdateLayoutInDraw = true;
                }
            }

            if (SelectedText2d == null)
            {
                BtnFlip.Enabled = false;
                BtnFlip.Visible = false;
                BtnDelete.Enabled = false;
                BtnDelete.Visible = false;
            }
            else
            {
                BtnFlip.Enabled = true;
                BtnFlip.Visible = true;
                BtnDelete.Enabled = true;
                BtnDelete.Visible = true;
            }

            return SelectedText2d != null;
        }

        /// <summary>Doddle and Texture gestures</summary>
        private void HandleInput()
        {
            TouchCollection touchCollection = LoaddedEffects.TCollection;
            TouchLocation tlA, tlB;
            Vector2 pos1 = Vector2.Zero, pos2 = Vector2.Zero, prevPos1 = Vector2.Zero, prevPos2 = Vector2.Zero;
            bool IsMove = false;
            GestureType gestureType = GestureType.None; ;

            int TouchedCount = 0;

            for (int i = 0; i < touchCollection.Count; i++)
            {
                if (touchCollection[i].State == TouchLocationState.Moved)
                {
                    TouchedCount++;
                }
            }

            if (TouchedCount == 2)
            {
                bool CheckPreviousA = touchCollection[0].TryGetPreviousLocation(out tlA);
                bool CheckPreviousB = touchCollection[1].TryGetPreviousLocation(out tlB);

                if (CheckPreviousA & CheckPreviousB)
                {
                    pos1 = touchCollection[0].Position;
                    pos2 = touchCollection[1].Position;
                    prevPos1 = pos1 - tlA.Position; //Move Distance
                    prevPos2 = pos2 - tlB.Position;
                    IsMove = true;
                    gestureType = GestureType.Pinch;
                }
            }
            else if (TouchedCount == 1)
            {
                if (touchCollection[0].TryGetPreviousLocation(out tlA))
                {
                    pos1 = touchCollection[0].Position;
                    prevPos1 = pos1 - tlA.Position;

                    IsMove = true;
                    gestureType = GestureType.HorizontalDrag;
                }
            }

            if (IsMove)
            {
                switch (gestureType)
                {
                    case GestureType.HorizontalDrag:
                        // With PaintMode Null a one-finger drag pans the whole image. Because
                        // layer positions are relative to SpritePos, the layers move with it.
                        if (PaintMode == PaintModes.Null && !IsMultiTouchStarted)
                        {
                            SpritePos += prevPos1;
                        }
                        else if (SelectedText2d != null && !IsMultiTouchStarted && (PaintMode == PaintModes.MoveLayer))
                        {
                            // DragModes.Null moves the layer by the finger delta; any frame or
                            // body grab goes through FrameScaleRotate, which sets both size and
                            // angle from the finger's position around the start center.
                            switch (DragMode)
                            {
                                case DragModes.Null:
                                    SelectedText2d.Position += prevPos1;
                                    break;

                                case DragModes.Texture:
                                case DragModes.RT:
                                case DragModes.RB:
                                case DragModes.LB:
                                case DragModes.LT:
                                case DragModes.Rotator:
                                    FrameScaleRotate();
                                    break;
                            }

                            IsUpdateLayoutInDraw = true;
                            // Returns before CheckDrawableArea, so moving a layer never clamps the
                            // background.
                            return;
                        }

                        break;

                    case GestureType.Pinch:

                        float LastSpriteScale = SpriteScale;

                        // Shifts both fingers into component-local coordinates, the space
                        // SpritePos uses, before computing the zoom.
                        Vector2 ImagePos_ZeroPos = new Vector2(-Rectf.X, -Rectf.Y);
                        ScaleFactor = PinchZoom.GetScaleFactor(pos1 + ImagePos_ZeroPos, pos2 + ImagePos_ZeroPos, prevPos1, prevPos2);

                        // Clamps the zoom to MinScale..MinScale*MaxScale and sets the factor to 1
                        // so the multiply below keeps the clamped value. For example, MinScale
                        // 0.5, MaxScale 4, SpriteScale 1.9 and factor 1.2 give 2.0.
                        if (SpriteScale * ScaleFactor < MinScale)
                        {
                            SpriteScale = MinScale;
                            ScaleFactor = 1.0f;
                        }
                        else if (SpriteScale * ScaleFactor > MinScale * MaxScale)
                        {
                            SpriteScale = MinScale * MaxScale;
                            ScaleFactor = 1.0f;
                        }

                        Vector2 ImagePos = PinchZoom.GetTranslationDelta(pos1 + ImagePos_ZeroPos, pos2 + ImagePos_ZeroPos, prevPos1, prevPos2, SpritePos, ScaleFactor);

                        SpriteScale *= ScaleFactor;
                        // Rescales the layers only when the zoom actually changed, so their sizes
                        // stay tied to the background.
                        if (SpriteScale != LastSpriteScale)
                        {
                            ApplyZoom(LastSpriteScale, SpriteScale);
                        }

                        SpritePos += ImagePos;

                        break;
                }
                CheckDrawableArea();
            }
        }

        /// <summary>
        /// Keeps the background in place per axis. An image that fits (scale at or below the
        /// full-fit scale) is pushed back inside the area, and a larger image is pulled so that no
        /// gap opens at either edge. For example, width 1000, image 2000 at scale 1 and SpritePos.X
        /// -1200 give MaxX 800, so X moves by 200 to -1000.
        /// </summary>
        private void CheckDrawableArea()
        {
            float MaxX = SpritePos.X + Text2DSource.Width * SpriteScale;
            if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth) //ispravnaa
            {
                SpritePos.X = 0;
            }
            else if (MaxX > ImageBgRectf.Width && SpriteScale <= FullScreenScaleWidth) //ispravna
            {
                SpritePos.X += ImageBgRectf.Width - MaxX;
            }
            else if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (MaxX < ImageBgRectf.Width && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X += ImageBgRectf.Width - MaxX;
            }

            float MaxY = SpritePos.Y + Text2DSource.Height * SpriteScale;
            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (MaxY > ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y += (ImageBgRectf.Height) - MaxY;
            }
            else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (MaxY < ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y += (ImageBgRectf.Height) - MaxY;
            }

            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Draws only the layers, mapped from display to source pixels by dividing by SpriteScale,
        /// into a temporary target of the given size, and writes it as a PNG through
        /// XnaHelper.SaveAsPng.
        /// </summary>
        private void RenderItems(Sizef renderSize)
        {
            RenderTarget2D RT = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)renderSize.Width, (int)renderSize.Height);

            float LastSpriteScale = SpriteScale;
            float ScaleProportion = 1;

            Vector2 V2 = (new Vector2(1, 1) / LastSpriteScale) * ScaleProportion;

            GraphicsDevice.SetRenderTarget(RT);
            GraphicsDevice.Clear(Color.Transparent);

            for (int i = 0; i < text2dList.Count; i++)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                SBatch.Draw(text2dList[i].Texture2D,
                text2dList[i].Position * V2,
                null,
                Color.White,
                text2dList[i].Rotation,
                text2dList[i].Origin,
                text2dList[i].Scale * V2,
                text2dList[i].IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                0);
                SBatch.End();
            }

            GraphicsDevice.SetRenderTarget(null);
            XnaHelper.SaveAsPng(RT);
            RT.Dispose();
            RT = null;
        }

        /// <summary>
        /// Sets the layer's size and angle from the finger's position relative to the center
        /// recorded at drag start. A change in distance times StartDiagonal becomes a width change,
        /// height follows the stored aspect ratio, and the angle is the finger angle minus
        /// StartAngle.
        /// </summary>
        private void FrameScaleRotate()
        {
            PointToPoint track = new PointToPoint(StartPos, TouchLoc.Position);
            //Begin position on the circle (when angle = 0: is on the right) 

            PointToPoint track2 = new PointToPoint(track.GetPointReverse(track.Distance), TouchLoc.Position);
            //Drag angle = End angle - Start angle
            float angle = track2.Degree - StartAngle;
            //Diff Distance end start
            float diffDiagonal = (track2.Distance - StartDistance) * StartDiagonal;

            _ = StartDistance;

            float height = 0;
            // The ratio of the current zoom to the fit zoom; the layer's size limits are
            // multiplied by it, so at double zoom a layer may be twice as large on screen.
            float tS = SpriteScale / MinScale;

            float TextureRect_Width = SelectedText2d.Rect.Width * StartScale.X + diffDiagonal;
            height = TextureRect_Width * wAspectRatio;

            float CurrentMin = SelectedText2d.MinSize * tS;
            float CurrentMax = SelectedText2d.MaxSize * tS;

            float XScale = TextureRect_Width / SelectedText2d.Rect.Width;
            float YScale = height / SelectedText2d.Rect.Height;

            float Height_p_RectF = System.Math.Max(TextureRect_Width, height);

            // Applies the new scale only inside the limits, but a scale that moves back toward the
            // range is always accepted, so a layer already outside the limits can still return.
            if (Height_p_RectF >= CurrentMin || XScale > SelectedText2d.Scale.X || YScale > SelectedText2d.Scale.Y)
            {
                if (Height_p_RectF <= CurrentMax || XScale < SelectedText2d.Scale.X || YScale < SelectedText2d.Scale.Y)
                {
                    SelectedText2d.Scale = new Vector2(XScale, YScale);
                }
            }

            // Rotation follows the finger even when the size change is refused.
            SelectedText2d.Rotation = ConvertToRadian(angle);

            IsUpdateLayoutInDraw = true;
        }

        public float ConvertToRadian(float degree)
        {
            return degree * (float)(System.Math.PI / 180);
        }

        /// <summary>
        /// Multiplies each layer's scale and position, and the arrows' positions, by newScale /
        /// oldScale; for example, zooming from 0.5 to 1.0 doubles them so the layers stay on the
        /// same image pixels.
        /// </summary>
        public void ApplyZoom(float scaleOld, float scaleNew)
        {
            Microsoft.Xna.Framework.Vector2 Diff = (new Microsoft.Xna.Framework.Vector2(1, 1) / scaleOld) * scaleNew;

            for (int i = text2dList.Count - 1; i >= 0; i--)
            {
                text2dList[i].Scale *= Diff;
                text2dList[i].Position *= Diff;
            }

            Text2DLTArrow.Position *= Diff;
            Text2DRTArrow.Position *= Diff;
            Text2DLBArrow.Position *= Diff;
            Text2DRBArrow.Position *= Diff;
        }

        /// <summary>
        /// Svodi Sliku I Izvsko Skaliranje u proveru tako da se to vise ne pozove
        /// </summary>
        /// <param name="imageSize"></param>
        /// <param name="rectf"></param>
        /// <param name="update"></param>
        private void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
        {
            // Computes the fit-inside scale and the per-axis full-fit scales, optionally resets
            // SpriteScale to fit, and always centers SpritePos on the fitted size.
            float iW = imageSize.Width;
            float iH = imageSize.Height;
            float rW = rectf.Width;
            float rH = rectf.Height;

            MinScale = 0;
            MinScale = System.Math.Min(rW / iW, rH / iH);

            FullScreenScaleWidth = rW / iW;
            FullScreenScaleHeight = rH / iH;

            FullScreenScaledWidth = MinScale * iW;
            FullScreenScaledHeight = MinScale * iH;

            if (update)
            {
                SpriteScale = MinScale;
            }

            SpritePos = new Vector2(
                (rW - FullScreenScaledWidth) / 2,
                (rH - FullScreenScaledHeight) / 2);
        }

        /// <summary>
        /// Draws nothing while disabled. Otherwise it re-renders RT2dControl only when dirty, then
        /// blits it at the component origin, through the animation matrix during open or close and
        /// through the fade shader while a fade runs.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
            {
                return;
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
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, null);
            }

            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
            }

            SBatch.Draw(RT2dControl, Rectf_Location, null, Microsoft.Xna.Framework.Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            SBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws a layer at SpritePos plus its position. When border is true it first draws an
        /// outline frame: the one-pixel texture is stretched to the layer's size plus
        /// FrameDistance, centered by origin (0.5, 0.5), and rotated and flipped like the layer.
        /// </summary>
        private void DrawText2d(Text2d text2d, Microsoft.Xna.Framework.Color color, bool border = true)
        {
            if (border)
            {
                float X = text2d.Texture2D.Width * text2d.Scale.X + FrameDistance;
                float Y = text2d.Texture2D.Height * text2d.Scale.Y + FrameDistance;

                Microsoft.Xna.Framework.Vector2 RectSize = new Microsoft.Xna.Framework.Vector2(X, Y);

                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
                switch (FrameType)
                {
                    case FrameTypes.Rectangle:
                        EffRectangleOutLine.Parameters["aspectRatio"].SetValue(X / Y);
                        // Both outline parameters are set from the frame's larger side, so a
                        // larger frame gets a proportionally smaller value and the line stays
                        // about the same on screen.
                        EffRectangleOutLine.Parameters["feather"].SetValue(1 / System.Math.Max(X, Y));
                        EffRectangleOutLine.CurrentTechnique.Passes[0].Apply();
                        break;

                    case FrameTypes.Circle:
                        EffCircleOutline.Parameters["Thickness"].SetValue(7 / System.Math.Max(X, Y));
                        EffCircleOutline.CurrentTechnique.Passes[0].Apply();
                        break;
                }

                SBatch.Draw(
                Text2DPoint,
                text2d.Position + new Microsoft.Xna.Framework.Vector2(SpritePos.X, SpritePos.Y),
                null,
                Microsoft.Xna.Framework.Color.White,
                text2d.Rotation,
                new Microsoft.Xna.Framework.Vector2(0.5f, 0.5f),
                RectSize,
                text2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                0);

                SBatch.End();
            }

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);

            SBatch.Draw(
            text2d.Texture2D,
            text2d.Position + new Microsoft.Xna.Framework.Vector2(SpritePos.X, SpritePos.Y),
            null,
            color,
            text2d.Rotation,
            text2d.Origin,
            text2d.Scale,
            text2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
            0);

            SBatch.End();
        }

        /// <summary>
        /// Places the four corner arrows on the selected layer. All share its position and
        /// rotation, and each gets an origin offset by half the frame size (divided by the arrow
        /// scale) plus half the arrow texture, so rotating about that origin puts each arrow at its
        /// corner of the frame.
        /// </summary>
        private void UpdateArrowPosition()
        {
            Text2d Text2dSource = SelectedText2d;

            float X = Text2dSource.Texture2D.Width * Text2dSource.Scale.X + FrameDistance;
            float Y = Text2dSource.Texture2D.Height * Text2dSource.Scale.Y + FrameDistance;

            Microsoft.Xna.Framework.Vector2 RectSize = new Microsoft.Xna.Framework.Vector2(X, Y);
            Microsoft.Xna.Framework.Vector2 PosRight = new Microsoft.Xna.Framework.Vector2(X / 2f, Y / 2f);
            Microsoft.Xna.Framework.Vector2 PadOriginPos = new Microsoft.Xna.Framework.Vector2(Text2DLTArrow.Texture2D.Width / 2f, Text2DLTArrow.Texture2D.Height / 2f);

            Microsoft.Xna.Framework.Vector2 LTOrigin = (PosRight / Text2DLTArrow.Scale) + PadOriginPos;
            // The right and bottom origins are mirrored from the top-left one against the arrow
            // texture's width or height.
            Microsoft.Xna.Framework.Vector2 RTOrigin = new Microsoft.Xna.Framework.Vector2(-(LTOrigin.X - Text2DRTArrow.Texture2D.Width), LTOrigin.Y);
            Microsoft.Xna.Framework.Vector2 LBOrigin = new Microsoft.Xna.Framework.Vector2(LTOrigin.X, -RTOrigin.Y + Text2DLBArrow.Texture2D.Height);
            Microsoft.Xna.Framework.Vector2 RBOrigin = new Microsoft.Xna.Framework.Vector2(RTOrigin.X, LBOrigin.Y);

            PadOriginPos = new Microsoft.Xna.Framework.Vector2(Text2DLTArrow.Texture2D.Width / 2f, Text2DLTArrow.Texture2D.Height / 2f);

            Text2DLTArrow.Position = Text2dSource.Position;
            Text2DLTArrow.Origin = LTOrigin;
            Text2DLTArrow.Rotation = Text2dSource.Rotation;

            Text2DRTArrow.Position = Text2dSource.Position;
            Text2DRTArrow.Origin = RTOrigin;
            Text2DRTArrow.Rotation = Text2dSource.Rotation;

            Text2DLBArrow.Position = Text2dSource.Position;
            Text2DLBArrow.Origin = LBOrigin;
            Text2DLBArrow.Rotation = Text2dSource.Rotation;

            Text2DRBArrow.Position = Text2dSource.Position;
            Text2DRBArrow.Origin = RBOrigin;
            Text2DRBArrow.Rotation = Text2dSource.Rotation;
        }

        /// <summary>摄取控件(ImageView)的图像并焙烘到RenderTarget2D上.<br />To create Image ViewTarget2D for imageview</summary>
        private void UpdateLayout()
        {
            // Renders into RT2dControl: the background at SpritePos and SpriteScale, then every
            // layer with its tint and opacity, with a frame around the selected one, and then the
            // corner arrows. While Before/After is held, only the background is drawn.
            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);

            Microsoft.Xna.Framework.Vector2 Pos0 = new Microsoft.Xna.Framework.Vector2(SpritePos.X, SpritePos.Y);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            SBatch.Draw(Text2DSource, Pos0, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);
            SBatch.End();

            if (!BtnBeforeAfter.IsTouchCaptured)
            {
                foreach (Text2d Text2d in text2dList)
                {
                    DrawText2d(Text2d, Color.FromNonPremultiplied(Text2d.Rgb[0], Text2d.Rgb[1], Text2d.Rgb[2], Text2d.Opacity), Text2d == SelectedText2d);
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
        }

        /// <summary>
        /// Draws the source at full size and each layer mapped back to source pixels into a
        /// temporary target, then copies that target into the source texture. For example, at
        /// SpriteScale 0.5 a layer at (100, 50) in display space lands at (200, 100).
        /// </summary>
        public void SaveResult()
        {
            Sizef SourceSize = new Sizef(Text2DSource.Width, Text2DSource.Height);
            Sizef NewSizeProportional = new Sizef(Text2DSource.Width, Text2DSource.Height);

            RenderTarget2D RT2d = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)NewSizeProportional.Width, (int)NewSizeProportional.Height);

            float LastSpriteScale = SpriteScale;
            float ScaleProportion = NewSizeProportional.Width / SourceSize.Width;

            Vector2 V2 = (new Vector2(1, 1) / LastSpriteScale) * ScaleProportion;

            GraphicsDevice.SetRenderTarget(RT2d);
            GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);

            SBatch.Draw(Text2DSource, new Microsoft.Xna.Framework.Rectangle(0, 0, (int)NewSizeProportional.Width, (int)NewSizeProportional.Height), Microsoft.Xna.Framework.Color.White);
            foreach (Text2d text2d in text2dList)
            {
                SBatch.Draw(
                    text2d.Texture2D,
                    text2d.Position * V2,
                    null,
                    Color.FromNonPremultiplied(text2d.Rgb[0], text2d.Rgb[1], text2d.Rgb[2], text2d.Opacity),
                    text2d.Rotation,
                    text2d.Origin,
                    text2d.Scale * V2,
                    text2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                    0);
            }
            SBatch.End();

            // The source is overwritten in place, so it must be a RenderTarget2D; after this the
            // background shows the flattened result.
            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            SBatch.Draw(RT2d, Microsoft.Xna.Framework.Vector2.Zero, Microsoft.Xna.Framework.Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
            RT2d.Dispose();
            RT2d = null;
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
        /// Removes the component from the game and releases its animations, render target, helper
        /// textures, arrows, mouse sprite and layers. The source texture is disposed only when
        /// IsDisposeSourceAfterUnload is set. The child controls are not touched here; their own
        /// close animations unload them.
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

            RT2dControl.Dispose();
            RT2dControl = null;

            Text2DPoint.Dispose();
            Text2DPoint = null;

            if (IsDisposeSourceAfterUnload)
            {
                Text2DSource.Dispose();
                Text2DSource = null;
            }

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

            for (int i = text2dList.Count - 1; i >= 0; i--)
            {
                text2dList[i].Unload();
                text2dList[i] = null;
                text2dList.RemoveAt(i);
            }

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
