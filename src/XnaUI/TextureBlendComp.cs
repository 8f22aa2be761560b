/*
 * Builds and runs a full-screen editor that blends a chosen overlay texture onto a source image
 * through a painted mask. LoadContent creates the child controls, adds them to Game.Components,
 * lays them out from the bottom strip upward, builds list thumbnails from a grid atlas, and
 * renders a first result. ApplyEffect renders the source through the TextureBlend pass picked by
 * the selected list item into Text2DEff, which the image mask view was given at construction.
 * Update polls the list and sliders each frame and compares them with cached values, and it reads
 * touch snapshots to leave the Select and Settings modes. While the opacity slider is held, Draw
 * shows a live masked preview instead of the mask view. Closing runs exit animations, and when
 * this component's own animation ends, Unload releases the textures it owns.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using XNAAnimation;
using Math = System.Math;

#endregion Using Statements

namespace XnaUI
{
    /// <summary>
    /// Public settings such as IsDemo, TexturesPath, ListItemName, ThumbsCol, ThumbsRow,
    /// ThumbsCount, SelectMenuIcon, Padding and IsDisposeSourceAfterUnload are read while
    /// LoadContent builds the screen, so they must be set before the component is initialized.
    /// </summary>
    public class TextureBlendComp : DrawableGameComponent
    {
        /// <summary>
        /// Length passed to every open animation (component, ok/cancel, opacity slider and the
        /// settings widgets); the close paths use a local 0.4 instead.
        /// </summary>
        private const float Duralation = 1;

        /// <summary>
        /// Demo-mode divisor handed to PaintView.GetBrushSize when computing the smallest brush;
        /// Clean later divides the slider minimum by BrushSizeMinRatio / BrushSizeMinRatioForDemo,
        /// which is 100 / 50 = 2.
        /// </summary>
        private readonly float BrushSizeMinRatioForDemo = 50;

        /// <summary>
        /// Non-demo counterpart of BrushSizeMinRatioForDemo, used in LoadContent to derive the
        /// lower bound of the brush size slider.
        /// </summary>
        private readonly float BrushSizeMinRatio = 100;

        private SpriteBatch SBatch;

        private Texture2D Text2dPoint;

        private Texture2D Text2dSelectedTexture;

        private UIButtonView HInvertButton, VInvertButton;

        private UISwitchView SwitchFuncButtons;

        private UISliderView SliderHardness, SliderBrushSize, SliderBrushAlpha, SliderOpacity;

        private UIListView_TextureBlend ListViewTextures;

        private UISwitchButtonView SwitchMaskButtons;

        private UIImageMaskView ImageMaskView;

        /// <summary>
        /// Text2DEff is the same size as Text2DSource and receives the full-image blend from
        /// ApplyEffect; Rt2dBgClip holds the slice of the blurred background that DrawEffect paints
        /// back over the bottom control strip.
        /// </summary>
        private RenderTarget2D Text2DEff, Rt2dBgClip;

        private Texture2D Text2DSource;

        /// <summary>
        /// Index of the list item last applied while the Select panel was closed, or -1 after an
        /// apply made with the panel open; leaving Select compares it with the list selection to
        /// decide whether a delayed re-apply is needed.
        /// </summary>
        private int LastSlowBlendIndex = -1;

        private SpriteFont Font;

        /// <summary>
        /// BrushSizeValue starts as a 0..1 fraction and is remapped in LoadContent into the slider
        /// range [brushRatio, 1]; OpacityValue is the blend intensity passed to the shader.
        /// </summary>
        private float BrushSizeValue = 0.75f, Delay, HardnessValue, OpacityValue;

        /// <summary>
        /// WaitTimer counts frames for which Update does nothing but count down;
        /// SwitchMaskButtonsLastSelectedIndex remembers which of Move (0), Apply (1) or Wipe (2) to
        /// return to when a touch leaves Select or Settings.
        /// </summary>
        private int BrushAlphaValue = 1, WaitTimer, ListViewSelectedIndex,
                    SwitchMaskButtonsLastSelectedIndex;

        /// <summary>
        /// FastBlendMode is true while the Select panel is open and makes a list change reset the
        /// opacity to the item's stored intensity; IsDrawValues turns on the opacity text overlay
        /// in Draw.
        /// </summary>
        private bool FastBlendMode, IsDrawValues, IsStaticTexture = true;

        /// <summary>
        /// Center is the middle of the scaled ItemsRectf and anchors the opacity text horizontally;
        /// SpritePos is the screen position computed by CalcSourceRect for the preview draws.
        /// </summary>
        private Vector2 Center, SpritePos, FlipVH = Vector2.Zero;

        /// <summary>
        /// Full-size overlay image paths found under TexturesPath + "/Flatten"; their order matches
        /// the list items and the blend modes parsed from them.
        /// </summary>
        private string[] LstTexturePaths;

        /// <summary>
        /// Current flip state, toggled per axis by the flip buttons; ApplyEffect and DrawEffect
        /// turn it into the FlipVH shader parameter instead of passing it to SpriteBatch.
        /// </summary>
        private SpriteEffects SpriteEffect;
        /// <summary>
        /// Region of the mask view's result texture that is visible on screen, in texture pixels,
        /// filled by CalcSourceRect and used by both draws in DrawEffect.
        /// </summary>
        private Rectangle SourceRect;

        /// <summary>
        /// Latest touch snapshot copied from LoaddedEffects, refreshed only when
        /// LoaddedEffects.TCollectionIndex changes.
        /// </summary>
        private Microsoft.Xna.Framework.Input.Touch.TouchCollection TCollection;

        private string StringLczOpacity, DrawValues;

        /// <summary>
        /// Corner radius factor shared with the ok and cancel buttons; the cancel button's X is
        /// also shifted left by PanelHeight / 2 times this value.
        /// </summary>
        public float CornerRadius = PlatformSpec.ItemsCornerRadius;

        /// <summary>
        /// FullTextSize, TextScale, TextSize and TextSizeOrigin cache the measured opacity text so
        /// Draw only measures again when the text changes.
        /// </summary>
        private Vector2 FullTextSize;

        private float TextScale;

        private Vector2 TextSize, TextSizeOrigin;

        /// <summary>
        /// Set by Clean in demo mode so callers can tell the demo pass has been reset.
        /// </summary>
        public bool IsDemoFinished = false;

        /// <summary>
        /// Demo mode uses the smaller brush divisor, keeps the ok button out of the open animation
        /// and unloads it outright on close.
        /// </summary>
        public bool IsDemo = false;

        /// <summary>
        /// Starts at -1 so the first Update that sees any LoaddedEffects.TCollectionIndex treats it
        /// as a new snapshot.
        /// </summary>
        private int TCollectionIndex = -1;

        /// <summary>
        /// Unscaled Y of the bottom control strip, which holds one PanelHeight row, one slider row
        /// and two ItemsMargin gaps; most widgets are positioned above or below this line.
        /// </summary>
        private float ComponentsStartY;

        /// <summary>
        /// Transform and scale animations of this component, recreated on every SetMatrixAnimation
        /// call and advanced by ComponentAnimation.
        /// </summary>
        private Vector2Animation TransformAnimation;

        private FloatAnimation ScaleAnimation;

        /// <summary>
        /// IsHide and IsDispose record what ComponentAnimation must do once the transform animation
        /// finishes: hide the component, and also call Unload.
        /// </summary>
        private bool IsHide;

        private bool IsDispose;

        /// <summary>
        /// Latched true once the texture list captures a touch and cleared only when no touches
        /// remain, so a drag that began on the list cannot count as a tap in the gap below it that
        /// leaves Select mode.
        /// </summary>
        private bool IsTouchStartedOnSelect;

        /// <summary>
        /// The rectangle is kept in unscaled units here; LoadContent lays children out from it and
        /// only then scales Rectf by PlatformSpec.Scale. The source texture is stored, and
        /// ApplyEffect renders from it.
        /// </summary>
        public TextureBlendComp(Game game, Rectanglef rect, ref Texture2D text2DSource)
            : base(game)
        {
            Rectf = rect;

            Text2DSource = text2DSource;
            // Drawn first among components; the mask view uses 1 and the controls 3, so this
            // component's preview and background clip sit under everything else.
            DrawOrder = 0;
        }

        public UIButtonView CancelButton { get; private set; }

        public UIButtonView OkButton { get; private set; }

        /// <summary>
        /// Becomes true on the first SetMatrixAnimation call with isDispose set; from then on
        /// further animation calls are ignored and Update stops after the animation step.
        /// </summary>
        public bool IsDisposing { get; private set; }

        /// <summary>
        /// When true, Update ignores touches that would otherwise switch out of Select or Settings
        /// mode.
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

        public string ListItemName { get; set; }

        public string TexturesPath { get; set; }

        /// <summary>
        /// Holds unscaled coordinates until the end of LoadContent or ReSize, and scaled
        /// coordinates after that.
        /// </summary>
        public Rectanglef Rectf { get; private set; }

        /// <summary>
        /// Rectf inset by Padding on all four sides, scaled together with Rectf.
        /// </summary>
        public Rectanglef ItemsRectf { get; private set; }

        public string SelectMenuIcon { get; set; }

        /// <summary>
        /// Column count, row count and number of used cells of the thumb.jpg atlas under
        /// TexturesPath, cut into one list thumbnail per cell in LoadContent.
        /// </summary>
        public int ThumbsCol, ThumbsRow, ThumbsCount;

        public Margin Padding;

        public bool IsDisposeSourceAfterUnload { get; set; }

        /// <summary>
        /// True while the live opacity preview is drawn by DrawEffect in place of the hidden mask
        /// view; Update ends the preview through SliderOpacity_TouchCaptureFinished once the slider
        /// is released and no longer animating.
        /// </summary>
        public bool IsApplyEffectInDraw { get; private set; }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Undoes the PlatformSpec.Scale applied at the end of LoadContent; with Scale 2 and Rectf
        /// (200, 100, 800, 600) it returns (100, 50, 400, 300).
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        protected override void LoadContent()
        {
            // The SpriteBatch must already be registered as a game service; every render pass in
            // this component uses it.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            Font = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);

            StringLczOpacity = Strings.GetString("Opacity");

            // A 1x1 texture filled with -1, all bits set, which is opaque white; DrawRect
            // stretches it into a solid box and ApplyEffect binds it as a mask that covers the
            // whole image.
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData(new int[1] { -1 });

            // With Padding of 10 on each side and Rectf (0, 0, 480, 800), ItemsRectf becomes (10,
            // 10, 460, 780).
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            var ItemMargin = PlatformSpec.ItemsMargin;
            var PanelHeight = PlatformSpec.PanelHeight;

            // With ItemsRectf.Y 10, height 780, PanelHeight 60, SliderHeight 40 and ItemsMargin 8,
            // the strip starts at 10 + 780 - (60 + 40 + 16) = 674.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height -
                (PlatformSpec.PanelHeight + PlatformSpec.SliderHeight + PlatformSpec.ItemsMargin * 2);

            // Created before the mask view because the view is given this target by reference,
            // twice, and shows what ApplyEffect later renders into it.
            Text2DEff = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height, RenderTargetUsage.DiscardContents);

            //====================================================================================================================
            Rectanglef ImageMaskView_Rectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, ItemsRectf.Width,
                ComponentsStartY - ItemsRectf.Y - PlatformSpec.ItemsMargin);

            var MaxBrushSizeRatio = 6f;
            // The mask view fills ItemsRectf from its top down to one margin above
            // ComponentsStartY, and it starts from HardnessValue and the still-unmapped
            // BrushSizeValue before UpdateBrush corrects them further down.
            ImageMaskView = new UIImageMaskView(Game, ImageMaskView_Rectf, ref Text2DSource, ref Text2DEff, ref Text2DEff, Color.White, HardnessValue, BrushSizeValue)
            {
                IsShowBrushSizeAfterLoaded = false,
                IsDisposeSourceAfterUnload = IsDisposeSourceAfterUnload,
                IsBeforeAfterVisible = true,
                IsPaintViewVisible = false,
                IsStaticTexture = IsStaticTexture,
                IsShowBrushSizeValue = true,
                IsInitWithFadeAnimation = true,
                BgColor = Color.Blue,
                ControlBgColor = Color.Transparent,
                BrushColor = Color.White,
                MinScale = 1,
                MaxScale = PlatformSpec.MaxScale,
                FadeAnimDuralation = 1,
                IsShowBrushCursor = true,
                IsShowBrushSize = false,
                IsShowPreview = false,
                IsShowPreviewOnTouch = !IsStaticTexture,
                PaintViewMaxSize = PlatformSpec.PaintViewMaxSize,
                MaxBrushSizeRatio = MaxBrushSizeRatio,
                BrushAlpha = BrushAlphaValue,
            };
            Game.Components.Add(ImageMaskView);
            ImageMaskView.Initialize();
            // Ordered above this component (0) and below the controls (3).
            ImageMaskView.DrawOrder = 1; //To draw under the other buttons.

            // Brush size for the largest ratio, used as the denominator that expresses the
            // smallest brush as a fraction.
            var ratio = ImageMaskView.PaintView.GetBrushSize(MaxBrushSizeRatio);

            var minRatio = IsDemo ? BrushSizeMinRatioForDemo : BrushSizeMinRatio;

            // Smallest brush as a fraction of the largest; it becomes the lower bound of
            // SliderBrushSize and differs between demo and normal mode through minRatio.
            var brushRatio = ImageMaskView.PaintView.GetBrushSize(minRatio) / ratio;

            // Maps the 0..1 default into [brushRatio, 1]; with brushRatio 0.2 and BrushSizeValue
            // 0.75 the result is 0.2 + 0.8 * 0.75 = 0.8.
            BrushSizeValue = brushRatio + (1 - brushRatio) * BrushSizeValue;

            //====================================================================================================================
            Rectanglef CancelButton_rectf = new Rectanglef(ItemsRectf.X + -PanelHeight / 2 * CornerRadius, ComponentsStartY,
                PanelHeight, PanelHeight);

            // Registered as the back button; its Clicked handler starts the close animations
            // without saving.
            CancelButton = new UIButtonView(Game, CancelButton_rectf, SwitchModes.Icon, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.ImageOnly, "")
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
                ThumbColor = PlatformSpec.UIThumbColor,
            };

            CancelButton.Initialize();
            CancelButton.DrawOrder = 3; //To draw over the other buttons.
            // Created disabled and hidden; only ComponentOpenAnimation and ComponentCloseAnimation
            // act on it further in this component.
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;

            //====================================================================================================================
            Rectanglef OkButton_rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width -
                PanelHeight, ComponentsStartY,
                PanelHeight, PanelHeight);

            // Anchored to the right edge of ItemsRectf on the same row as the cancel button; its
            // handler saves the mask view result before closing.
            OkButton = new UIButtonView(Game, OkButton_rectf, SwitchModes.Icon, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.ImageOnly, "")
            {
                CornerRadius = CornerRadius,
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
            OkButton.DrawOrder = 3; //To draw over the other buttons.
            // Created disabled and hidden like the cancel button; in demo mode the open animation
            // skips it.
            OkButton.Enabled = false;
            OkButton.Visible = false;
            Game.Components.Add(OkButton);
            OkButton.Clicked += OkButton_Clicked;

            //====================================================================================================================
            List<string> lstTextItems = new List<string>
            {
                Strings.GetString("Move"),
                Strings.GetString("Apply"), Strings.GetString("Wipe"), Strings.GetString("Select"),
                Strings.GetString("Settings")
            };
            // Icons run parallel to the text list; the fourth (Select) comes from SelectMenuIcon,
            // set by the caller.
            List<string> lstIconItems = new List<string>() { "Content/ComponentIcons/MultiTouch.png",
                "Content/ComponentIcons/Apply.png", "Content/ComponentIcons/Wipe.png",
                SelectMenuIcon,
                "Content/ComponentIcons/CompSettings.png"};

            // One PanelHeight per item, so five items give a bar 5 * PanelHeight wide, centred in
            // ItemsRectf; the sliders reuse this width.
            float SwitchFuncButtons_Width = lstTextItems.Count * PanelHeight;
            Rectanglef SwitchFuncButtons_rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 -
               SwitchFuncButtons_Width / 2, ComponentsStartY, SwitchFuncButtons_Width, PanelHeight);

            // Starts on SwitchButtonIndex, whose field initializer makes it 3 (Select) when the
            // component is created.
            SwitchFuncButtons = new UISwitchView(Game, SwitchFuncButtons_rectf,
                lstTextItems, lstIconItems, SwitchButtonIndex)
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
            SwitchFuncButtons.DrawOrder = 3; //To draw over the other buttons.
            Game.Components.Add(SwitchFuncButtons);

            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;

            //====================================================================================================================
            float SliderMargin = PlatformSpec.ItemsMargin;

            float SliderWidth = SwitchFuncButtons_Width;
            float SliderHeight = PlatformSpec.SliderHeight;

            // The opacity slider sits just below the function bar, inside the bottom strip.
            float SliderOpacity_Y = ComponentsStartY + PanelHeight + PlatformSpec.ItemsMargin;

            Rectanglef SliderOpacity_rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 -
                SliderWidth / 2, SliderOpacity_Y, SliderWidth, SliderHeight);

            // Range 0..1 starting at 1; its value becomes OpacityValue, the blend intensity, and
            // ApplyEffect moves it to the item's stored intensity when the Select panel changes
            // the item.
            SliderOpacity = new UISliderView(Game, SliderOpacity_rectf, 0, 1, 1)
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
            SliderOpacity.DrawOrder = 3; //To draw over the other buttons.
            Game.Components.Add(SliderOpacity);

            // Only the start of a drag is subscribed; the end is detected by polling in Update,
            // which also covers the slider's own settle animation.
            SliderOpacity.TouchCaptureStarted += SliderOpacity_TouchCaptureStarted;

            //====================================================================================================================

            var gap = PlatformSpec.ItemsMargin;
            var width = ItemsRectf.Width;
            // Aspect ratio of the source, used so each list item matches the image shape.
            var texRatio = (float)Text2DSource.Width / Text2DSource.Height;
            // Item height starts at ItemsRectf.Height / 3.91.
            var oldItemHeight = ItemsRectf.Height / 3.91f;
            //---
            var Text2DSource_itemHeight = oldItemHeight * texRatio;
            //---
            var realScale = 0.96f;
            // Adds 4% of the larger side (1 - realScale) as a frame so the icon, drawn at
            // IconScale 0.96, leaves a border; the ratio is recomputed on the enlarged size.
            var newExpRatio = Math.Max(oldItemHeight, Text2DSource_itemHeight) * (1 - realScale);
            //---
            var expSize = new Sizef(Text2DSource_itemHeight + newExpRatio,
                oldItemHeight + newExpRatio);
            //---
            texRatio = expSize.Width / expSize.Height;
            //---
            Text2DSource_itemHeight = oldItemHeight * texRatio;


            // Ensures at least three items fit across; with height 100 and a 1600x900 source the
            // width is about 172.6, so in a 480 wide area (2.78 items) the width drops to 160 and
            // the height to 160 / 1.726, about 92.7.
            if (width / Text2DSource_itemHeight < 3f)
            {
                Text2DSource_itemHeight = width / 3f;
                oldItemHeight = Text2DSource_itemHeight / texRatio;
            }

            Texture2D thumbTexturePath = null;
            // Thumbnail of the source image at the item width in pixels; CreateThumb returns it
            // through the ref argument and it is handed to the list.
            CreateThumb(Text2DSource, ref thumbTexturePath, (int)(Text2DSource_itemHeight * PlatformSpec.Scale));
            //===================

            Rectanglef ed_rect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 -
                width / 2, ItemsRectf.Y + gap, width, oldItemHeight);


            var LstItemsName = new List<string>();
            // One list entry is made for each file found; the names, intensities and blend modes
            // built below stay index-aligned with this array.
            LstTexturePaths = PlatformSpec.GetFiles(TexturesPath + "/Flatten", true, null);

            var lstIntensities = new List<float>();
            var lstBlendingModes = new List<int>();

            var reversePath = TexturesPath.Length;

            // Every item gets the default intensity 0.9 and a display name of ListItemName plus a
            // 1-based number.
            for (int i = 0; i < LstTexturePaths.Count(); i++)
            {
                LstItemsName.Add(ListItemName + " " + (i + 1).ToString());

                var path = LstTexturePaths[i];

                lstIntensities.Add(0.9f);

                // The blend mode is the single character just before ".jpg" in the path, so a name
                // ending in "_3.jpg" selects shader pass 3; each path must contain ".jpg" preceded
                // by a digit, or Convert.ToInt32 throws.
                var c = path[path.LastIndexOf(".jpg") - 1];

                lstBlendingModes.Add(Convert.ToInt32(c.ToString()));
            }

            List<Texture2D> thumbsTextures = new List<Texture2D>();

            var col = ThumbsCol;
            var row = ThumbsRow;
            int count = ThumbsCount;

            Texture2D fullTex = null;
            // Loads the atlas of all overlay previews; it is cut into w x h cells in row-major
            // order.
            XnaHelper.LoadTexture(out fullTex, TexturesPath + "/thumb.jpg", false, false, false, false, true, false);

            // Integer cell size; with a 900x400 atlas and 3 columns by 2 rows each cell is
            // 300x200.
            var w = fullTex.Width / col;
            var h = fullTex.Height / row;

            int p = 0;
            // Stops once count cells are copied; with 3 x 2 and ThumbsCount 5 the last cell of the
            // second row is skipped, and every later row breaks at once.
            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < col; j++)
                {
                    if (p == count) { break; }

                    RenderTarget2D ThumbRt = XnaHelper.CreateRenderTarget(GraphicsDevice, w, h, RenderTargetUsage.DiscardContents);

                    GraphicsDevice.SetRenderTarget(ThumbRt);
                    GraphicsDevice.Clear(Color.Transparent);
                    SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                    // Drawing the atlas at (-j*w, -i*h) leaves exactly cell (i, j) inside the w x
                    // h target.
                    SBatch.Draw(fullTex, new Vector2(-j * w, -i * h), Color.White);
                    SBatch.End();

                    thumbsTextures.Add(ThumbRt);

                    p++;
                }
            }

            // Restores the back buffer before the atlas is released; the thumbnails already hold
            // their own copies in render targets.
            GraphicsDevice.SetRenderTarget(null);
            fullTex.Dispose();
            fullTex = null;
            //+============================================

            ListViewTextures = new UIListView_TextureBlend(Game, ed_rect, LstItemsName, thumbsTextures, thumbTexturePath, ListViewSelectedIndex)
            {
                FullText = "Light Leaks 999",
                AnimationBlurEffect = PlatformSpec.AnimationBlurEffect,
                IsUnselectItemIsPointOutSide = false,
                TextCenter = 1,
                IconCenter = 2,
                IconScale = realScale,
                BorderThickness = 0 * PlatformSpec.Scale,
                ItemsCornerRadius = 0,
                MaxDuralation = 0.5f,
                LstBlendingModes = lstBlendingModes,
                LstIntensities = lstIntensities,
                ItemLeftMargin = ItemMargin * (1.25f * PlatformSpec.Scale),
                ItemSize = new Sizef(Text2DSource_itemHeight * PlatformSpec.Scale,
                oldItemHeight * PlatformSpec.Scale),
                ItemBorderMode = ItemBorderModes.Item,
                SliderSelectMode = SliderSelectModes.Manual,
                SliderTransformMode = SliderTransformModes.Zero,
                ItemBgColor = PlatformSpec.UIBorderColor,
                ItemSelectedBgColor = PlatformSpec.UIThumbColor,
                ControlBgColor = Color.Transparent,
                TextColor = PlatformSpec.UIThumbColorDark,
                DrawOrder = 3, //To draw over the other buttons.
            };
            ListViewTextures.Initialize();
            // Created disabled and hidden; the Select branch of SwitchFuncButtons_ItemSelected
            // starts its load animation.
            ListViewTextures.Enabled = false;
            ListViewTextures.Visible = false;
            Game.Components.Add(ListViewTextures);

            //====================================================================================================================
            float BeforeAfterButtonSize = PlatformSpec.BeforeAfterButtonSize;
            float btnMargin = PlatformSpec.ItemsMargin;

            // The two flip buttons sit at the right edge, just above the bottom strip and over the
            // image area.
            Rectanglef HInvertButton_rectf = new Rectanglef(ItemsRectf.X +
                ItemsRectf.Width - BeforeAfterButtonSize - btnMargin,
                ComponentsStartY - BeforeAfterButtonSize - btnMargin * 2,
                BeforeAfterButtonSize, BeforeAfterButtonSize);

            HInvertButton = new UIButtonView(Game, HInvertButton_rectf, SwitchModes.Icon,
                "Content/ComponentIcons/FlipH.png", null, ButtonContentModes.ImageOnly, "")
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
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            HInvertButton.Initialize();
            HInvertButton.DrawOrder = 3; //To draw over the other buttons.
            Game.Components.Add(HInvertButton);
            HInvertButton.Clicked += new EventHandler(HInvertButton_Clicked);
            // While a flip button is pressed the mask view ignores touch, so the press is not also
            // painted onto the mask.
            HInvertButton.TouchCaptureStarted += InvertButton_TouchCaptureStarted;
            HInvertButton.TouchCaptureFinished += InvertButton_TouchCaptureFinished;

            //=================================================================================================
            Rectanglef VInvertButton_rectf = new Rectanglef(ItemsRectf.X +
                ItemsRectf.Width - (BeforeAfterButtonSize * 2 + btnMargin * 2),
                ComponentsStartY - BeforeAfterButtonSize - btnMargin * 2,
                BeforeAfterButtonSize, BeforeAfterButtonSize);

            VInvertButton = new UIButtonView(Game, VInvertButton_rectf, SwitchModes.Icon, "Content/ComponentIcons/FlipV.png", null, ButtonContentModes.ImageOnly, "")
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
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            VInvertButton.Initialize();
            VInvertButton.DrawOrder = 3; //To draw over the other buttons.
            Game.Components.Add(VInvertButton);
            VInvertButton.Clicked += new EventHandler(VInvertButton_Clicked);
            VInvertButton.TouchCaptureStarted += InvertButton_TouchCaptureStarted;
            VInvertButton.TouchCaptureFinished += InvertButton_TouchCaptureFinished;

            //=================================================================================================
            var sliderRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 -
                SliderWidth / 2, ComponentsStartY - SliderHeight - SliderMargin,
                SliderWidth, SliderHeight);

            // Integer-valued range 1..100 starting at BrushAlphaValue; SliderBrushAlphaChanged
            // truncates the value to int before passing it on.
            SliderBrushAlpha = new UISliderView(Game, sliderRect, 1, 100, BrushAlphaValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Opacity"), //Brush Alpha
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
            SliderBrushAlpha.DrawOrder = 3; //To draw over the other buttons.
            Game.Components.Add(SliderBrushAlpha);

            SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;

            // SliderMargin accumulates, so each later slider lands one row above the previous one.
            SliderMargin = SliderMargin + PlatformSpec.ItemsMargin + (SliderHeight);

            Rectanglef SliderHardness_rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 -
                SliderWidth / 2, ComponentsStartY - SliderHeight - SliderMargin,
                SliderWidth, SliderHeight);

            SliderHardness = new UISliderView(Game, SliderHardness_rectf, 0, 1, HardnessValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Hardness"), //Hardness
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
            SliderHardness.DrawOrder = 3; //To draw over the other buttons.
            Game.Components.Add(SliderHardness);

            SliderHardness.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderHardness.TouchCaptureFinished += Slider_TouchCaptureFinished;

            SliderMargin = SliderMargin + PlatformSpec.ItemsMargin + (SliderHeight);

            Rectanglef SliderBrushSize_rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 -
                SliderWidth / 2, ComponentsStartY - SliderHeight - SliderMargin,
                SliderWidth, SliderHeight);

            // The lower bound is brushRatio from above, so the slider can never choose a brush
            // smaller than the minimum ratio allows.
            SliderBrushSize = new UISliderView(Game, SliderBrushSize_rectf, brushRatio, 1, BrushSizeValue)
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
            SliderBrushSize.DrawOrder = 3; //To draw over the other buttons.
            Game.Components.Add(SliderBrushSize);

            SliderBrushSize.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushSize.TouchCaptureFinished += Slider_TouchCaptureFinished;

            // Sends the remapped brush size to the mask view, replacing the unmapped value it was
            // constructed with.
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);

            // The mask buttons row is PanelHeight tall, so the step uses PanelHeight instead of
            // another slider height.
            SliderMargin = SliderMargin + PlatformSpec.ItemsMargin + PanelHeight;

            Rectanglef SwitchMaskButtons_rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 -
                SliderWidth / 2, ComponentsStartY - SliderHeight - SliderMargin,
                SliderWidth, PanelHeight);

            var LstMaskMode = new List<string>();
            LstMaskMode.Add(Strings.GetString("Invert"));
            LstMaskMode.Add(Strings.GetString("Clear"));
            LstMaskMode.Add(Strings.GetString("Fill"));
            var LstMaskIcon = new List<string>();
            LstMaskIcon.Add("Content/ComponentIcons/Invert.png");
            LstMaskIcon.Add("Content/ComponentIcons/Clear.png");
            LstMaskIcon.Add("Content/ComponentIcons/Fill.png");

            // Starts with no item selected (-1) and drops the selection when the touch ends, so
            // the three items work as one-shot actions.
            SwitchMaskButtons = new UISwitchButtonView(Game, SwitchMaskButtons_rectf,
                LstMaskMode, LstMaskIcon,
                -1)
            {
                BorderThickness = 1 * PlatformSpec.Scale,
                CornerRadius = 0.7f,
                ThumbScale = 1f,
                TextScaleHeightRatio = 0.18f,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.TextAndIcon,
                BorderMode = BorderModes.Single,
                UnselectItemAfterMouseCaptureFinished = true,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                TextColor = PlatformSpec.UITextColor

            };
            SwitchMaskButtons.Initialize();
            SwitchMaskButtons.DrawOrder = 3; //To draw over the other buttons.
            Game.Components.Add(SwitchMaskButtons);

            SwitchMaskButtons.ItemSelected += SwitchMaskButtons_ItemSelected;

            if (!IsStaticTexture)
            {
                SwitchMaskButtons.Enabled = false;
                SwitchMaskButtons.Visible = false;
            }

            //===================

            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2,
               ItemsRectf.Y + ItemsRectf.Height / 2);

            // Needs ComponentsStartY and the SpriteBatch, both set above.
            LoadBgClip();

            ComponentOpenAnimation();

            // The settings widgets start disabled here.
            SwitchMaskButtons.Enabled = false;
            SliderBrushSize.Enabled = false;
            SliderHardness.Enabled = false;
            SliderBrushAlpha.Enabled = false;

            // Runs the mode handler directly with LastIndex -1 so neither leave branch runs; only
            // the case for the start index takes effect, which for 3 sets FastBlendMode, opens the
            // list and shrinks the mask view below it.
            SwitchFuncButtons_ItemSelected(null, new ItemSelectedEventArgs { Index = SwitchButtonIndex, LastIndex = -1 });

            // First render: FastBlendMode is now true, so the selected item's texture is loaded
            // and applied with its stored intensity, and the opacity slider is moved to it.
            ListViewTextures_SelectedIndexChanged();

            base.LoadContent();
        }

        private void LoadBgClip()
        {
            // Top of the clip in screen pixels: one margin above the bottom strip, scaled.
            var y = (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale;
            var w = PlatformSpec.RealResolution.Width;
            var h = (PlatformSpec.RealResolution.Height) - y;

            // Stretch factors that make the blurred background fill the real resolution, so the
            // clip lines up with the background behind it.
            Vector2 scale = new Vector2(
                PlatformSpec.RealResolution.Width / BGComp.Text2dBlur.Width,
                PlatformSpec.RealResolution.Height / BGComp.Text2dBlur.Height);

            BgPos = new Vector2(0, y);

            Rt2dBgClip = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)w, (int)h, RenderTargetUsage.DiscardContents);

            GraphicsDevice.SetRenderTarget(Rt2dBgClip);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            // Drawing at -BgPos shifts the background up, so the target holds only the part from y
            // down to the bottom of the screen; DrawEffect paints it back at BgPos.
            SBatch.Draw(BGComp.Text2dBlur, -BgPos,
               null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        Vector2 BgPos;

        private void CreateThumb(Texture2D text2DResult, ref Texture2D thumbTexture, int itemWidth)
        {
            // Height follows the source aspect; with itemWidth 345 and a 1600x900 source it is
            // (int)(345 / 1.777...) = 194.
            var itemHeight = (int)(itemWidth / ((float)text2DResult.Width / text2DResult.Height));

            RenderTarget2D ThumbRt = XnaHelper.CreateRenderTarget(GraphicsDevice, itemWidth, itemHeight, RenderTargetUsage.DiscardContents);

            GraphicsDevice.SetRenderTarget(ThumbRt);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            SBatch.Draw(text2DResult, new Rectangle(0, 0, itemWidth, itemHeight), Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            // The render target itself is returned as the thumbnail through the ref parameter.
            thumbTexture = ThumbRt;
        }

        /// <summary>
        /// Expects an unscaled rectangle and uses ItemsRectf.Y as the strip line: the buttons and
        /// function bar sit at that Y and the settings widgets stack above it. Only the buttons,
        /// function bar, three settings sliders and mask buttons are moved here.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            ItemsRectf = new Rectanglef(Padding.Left + rectf.X, Padding.Top + rectf.Y, rectf.Width - (Padding.Left + Padding.Right), rectf.Height - (Padding.Top + Padding.Bottom));

            var PanelHeight = PlatformSpec.PanelHeight;

            Rectanglef cancelButtonRect = new Rectanglef(ItemsRectf.X + -PanelHeight / 2 * CornerRadius, ItemsRectf.Y,
                PanelHeight, PanelHeight);
            CancelButton.ReSize(cancelButtonRect);

            Rectanglef okButtonRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - PanelHeight, ItemsRectf.Y,
                PanelHeight, PanelHeight);
            OkButton.ReSize(okButtonRect);
            //===================
            float SwitchFuncButtons_Width = SwitchFuncButtons.LstTextItems.Count * PanelHeight;

            Rectanglef SwitchFuncButtons_rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 -
               SwitchFuncButtons_Width / 2, ItemsRectf.Y, SwitchFuncButtons_Width, PanelHeight);
            SwitchFuncButtons.ReSize(SwitchFuncButtons_rectf);

            //===================

            float SliderMargin = PlatformSpec.ItemsMargin;
            float SliderWidth = SwitchFuncButtons_Width;
            float SliderHeight = PlatformSpec.SliderHeight;

            float SliderOpacity_Y = ItemsRectf.Y - SliderHeight - SliderMargin;

            Rectanglef SliderOpacity_rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 -
                SliderWidth / 2, SliderOpacity_Y, SliderWidth, SliderHeight);

            // The brush alpha slider gets the first row above ItemsRectf.Y; the other settings
            // widgets follow upward with the same accumulated SliderMargin steps as in
            // LoadContent.
            SliderBrushAlpha.ReSize(SliderOpacity_rectf, false);

            //============================================================
            SliderMargin = SliderMargin + PlatformSpec.ItemsMargin + (SliderHeight);

            Rectanglef SliderHardness_rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 -
                SliderWidth / 2, ItemsRectf.Y - SliderHeight - SliderMargin,
                SliderWidth, SliderHeight);

            SliderHardness.ReSize(SliderHardness_rectf, false);
            //============================================================
            SliderMargin = SliderMargin + PlatformSpec.ItemsMargin + (SliderHeight);
            Rectanglef SliderSize_rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 -
                SliderWidth / 2, ItemsRectf.Y - SliderHeight - SliderMargin,
                SliderWidth, SliderHeight);

            SliderBrushSize.ReSize(SliderSize_rectf, false);

            SliderMargin = SliderMargin + PlatformSpec.ItemsMargin + PanelHeight;

            var y = ItemsRectf.Y - SliderHeight - SliderMargin;

            Rectanglef SwitchMaskButtons_rectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 -
                SliderWidth / 2, y,
                SliderWidth, PanelHeight);

            SwitchMaskButtons.ReSize(SwitchMaskButtons_rectf);

            // Scaling comes last, as in LoadContent, because the children were positioned with the
            // unscaled values.
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2,
                ItemsRectf.Y + ItemsRectf.Height / 2);
        }

        /// <summary>
        /// Each control slides up from the screen bottom (offset RealResolution.Height - Rectf.Y
        /// down to zero) while scaling 0 to 1 with an elastic ease; in demo mode the ok button is
        /// left out.
        /// </summary>
        private void ComponentOpenAnimation()
        {
            SwitchFuncButtons.SetMatrixAnimation(
                Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero,
                Duralation, Delay);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(
                 Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                 new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero,
                 Duralation, Delay);
            }
            CancelButton.SetMatrixAnimation(
               Elastic.EaseOut, Elastic.EaseOut, 0, 1,
               new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero,
               Duralation, Delay);

            SliderOpacity.SetMatrixAnimation(
                     Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                     new Vector2(0, PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y), Vector2.Zero,
                     Duralation, Delay);
        }

        /// <summary>
        /// Each widget slides down and shrinks to 0.8 over 0.4, set to hide and dispose when done.
        /// This component's own close animation, started last, calls Unload when it ends.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            var duralation = 0.4f;

            SwitchFuncButtons.SetMatrixAnimation(
                Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
              Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y),
              duralation, Delay, true, true);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(
                Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
               Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
               duralation, Delay, true, true);
            }
            else
            {
                // In demo mode the ok button never opened, so it is unloaded at once.
                OkButton.Unload();
            }
            CancelButton.SetMatrixAnimation(
            Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
           Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
           duralation, Delay, true, true);

            HInvertButton.SetMatrixAnimation(
            Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
           Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - HInvertButton.Rectf.Y),
           duralation, Delay, true, true);

            VInvertButton.SetMatrixAnimation(
            Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
           Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - VInvertButton.Rectf.Y),
           duralation, Delay, true, true);

            SliderOpacity.SetMatrixAnimation(
                Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y),
                duralation, Delay, true, true);

            // The list is animated out only when Select (3) is the open mode; otherwise it is
            // hidden and can be unloaded directly.
            if (SwitchFuncButtons.SelectedIndex == 3)
            {
                ListViewTextures.StartUnLoadAnimation(0.25f, true);
                ImageMaskView.FadeCloseAnimation();
            }
            else
            {
                ListViewTextures.Unload();
                ImageMaskView.FadeCloseAnimation();
            }

            // The settings widgets are animated out only when Settings (4) is open; otherwise they
            // are unloaded at once.
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation(true);
            }
            else
            {
                SliderBrushSize.Unload();
                SliderHardness.Unload();
                SliderBrushAlpha.Unload();
                SwitchMaskButtons.Unload();
            }

            // Animates this component toward the screen bottom by the mask view's distance from
            // it; once the animation ends, IsDispose makes ComponentAnimation call Unload.
            SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f,
            Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - ImageMaskView.Rectf.Y),
            duralation, Delay, true, true);
        }

        /// <summary>
        /// Brings in the three brush sliders and the mask buttons with the same slide-up and
        /// scale-in used when the component opens.
        /// </summary>
        private void SettingOpenAnimation()
        {
            SliderBrushSize.SetMatrixAnimation(
                 Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                 new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero,
                 Duralation, Delay);

            SliderHardness.SetMatrixAnimation(
                 Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                 new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), Vector2.Zero,
                 Duralation, Delay);

            SliderBrushAlpha.SetMatrixAnimation(
                 Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                 new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Vector2.Zero,
                 Duralation, Delay);

            SwitchMaskButtons.SetMatrixAnimation(
                 Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                 new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y), Vector2.Zero,
                 Duralation, Delay);
        }

        /// <summary>
        /// Slides the settings widgets back down and hides them; with isDispose false they stay
        /// alive for the next Settings visit, with true they are released after the animation.
        /// </summary>
        private void SettingCloseAnimation(bool isDispose = false)
        {
            var duralation = 0.4f;

            SliderBrushSize.SetMatrixAnimation(
                Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f,
              Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y),
              duralation, Delay, true, isDispose);

            SliderHardness.SetMatrixAnimation(
                Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f,
              Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y),
              duralation, Delay, true, isDispose);

            SliderBrushAlpha.SetMatrixAnimation(
                Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f,
              Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y),
              duralation, Delay, true, isDispose);

            SwitchMaskButtons.SetMatrixAnimation(
                Elastic.EaseOut, Elastic.EaseIn, 1, 0.6f,
              Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y),
              duralation, Delay, true, isDispose);
        }

        /// <summary>
        /// Specifies information about the animation.
        /// </summary>
        /// <param name="sAnimFunc">Specifies size animation function</param>
        /// <param name="tAnimFunc">Specifies transform animation function</param>
        /// <param name="sFrom">Specifies start size</param>
        /// <param name="sTo">Specifies end size</param>
        /// <param name="tFrom">Specifies start position</param>
        /// <param name="tTo">Specifies end position</param>
        /// <param name="duralation">Specifies duralation</param>
        /// <param name="delay">Specifies delay of animation</param>
        /// <param name="isHide">Specifies wether component must hide after animation</param>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom,
            float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            // Once a disposing animation has started, later calls are ignored, so a close cannot
            // be overridden by a new animation.
            if (IsDisposing) { return; }
            if (isDispose) { IsDisposing = true; }

            // The component becomes active and visible for the animation, even if it was hidden by
            // a previous one.
            Enabled = true;
            Visible = true;

            TransformAnimation = new Vector2Animation();
            ScaleAnimation = new FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;

            IsComponentAnimation = true;

            // Both animations share the same duration and delay, and ComponentAnimation treats the
            // end of the transform animation as the end of the whole run.
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }

        /// <summary>
        /// Builds MatrixComponentAnimation from the current scale and offset, and applies the hide
        /// and dispose flags once the transform animation has finished.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float scale = 0;
                if (ScaleAnimation.IsAnimation)
                {
                    scale = ScaleAnimation.Update(gameTime);
                }
                // A scale of 0 also means the scale animation is no longer running; in that case
                // only the translation is used.
                if (scale != 0)
                {
                    Vector2 pos = TransformAnimation.Update(gameTime);
                    // Scales about the top-centre of Rectf, then adds the offset; with Rectf X 0,
                    // width 400, Y 100 and scale 0.8, point (200, 100) stays put and (0, 100)
                    // moves to (40, 100).
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-
                       (Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
                       Matrix.CreateScale(new Vector3(scale, scale, 1)) *
                       Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) *
                       Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, 0));
                }
                else
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(
                        TransformAnimation.Update(gameTime), 1));
            }
            else
            {
                // Runs on the first frame after the transform finishes; Unload removes the
                // component, so this is reached once for a disposing animation.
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

        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;

        /// <summary>
        /// Runs the animation first so closing still progresses while the rest is skipped. A
        /// WaitTimer of 20 skips 19 frames. Input and value changes are then polled, and touches
        /// are handled only when a new touch snapshot arrives.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }

            // Gives the mask view time after leaving Select before ListViewSelectedIndex = -1
            // forces the re-apply below.
            if (WaitTimer > 1)
            {
                WaitTimer--;
                return;
            }

            if (IsDisposing) { return; }

            // The list reports changes only through SelectedIndex, so a mismatch with the cached
            // index is treated as a new selection.
            if (ListViewSelectedIndex != ListViewTextures.SelectedIndex)
            {
                ListViewTextures_SelectedIndexChanged();
            }

            // While the opacity slider is held or settling and its value moved, the preview is
            // refreshed in Draw; once neither holds and the preview is still on, the release path
            // renders the final result.
            if ((SliderOpacity.IsTouchCaptured || SliderOpacity.TAnimation.IsAnimation) && OpacityValue != SliderOpacity.Value)
            {
                SliderOpacityChanged();
            }
            else
            {
                if (IsApplyEffectInDraw)
                {
                    if (!SliderOpacity.IsTouchCaptured)
                    {
                        SliderOpacity_TouchCaptureFinished(null, null);
                    }
                }
            }

            // The brush sliders are polled the same way; each change goes to the mask view
            // straight away.
            if (SliderBrushSize.IsTouchCaptured || SliderBrushSize.TAnimation.IsAnimation)
            {
                if (BrushSizeValue != SliderBrushSize.Value)
                {
                    SliderBrushSizeChanged();
                }
            }

            if (SliderBrushAlpha.IsTouchCaptured || SliderBrushAlpha.TAnimation.IsAnimation)
            {
                if (BrushAlphaValue != SliderBrushAlpha.Value)
                {
                    SliderBrushAlphaChanged();
                }
            }

            if (SliderHardness.IsTouchCaptured || SliderHardness.TAnimation.IsAnimation)
            {
                if (HardnessValue != SliderHardness.Value)
                {
                    SliderHardnessChanged();
                }
            }

            // Returns when the touch snapshot has not changed, which also skips base.Update for
            // that frame.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }

            TCollection = LoaddedEffects.TCollection;

            if (ListViewTextures.IsTouchCaptured)
            {
                IsTouchStartedOnSelect = true;
            }

            if (TCollection.Count == 0)
            {
                IsTouchStartedOnSelect = false;
            }

            // In Settings mode, a touch above the mask buttons (on the image) returns to the last
            // Move, Apply or Wipe mode, unless the brush size preview is showing or touch is
            // blocked.
            if (!ImageMaskView.IsShowBrushSize && !IsDontTouch
                && TCollection.Count > 0 && SwitchButtonIndex == 4)
            {
                var t_y = TCollection[0].Position.Y;

                if (t_y < SwitchMaskButtons.Rectf.Y - PlatformSpec.ItemsMargin)
                {
                    SwitchFuncButtons.SetSelectedIndex(SwitchMaskButtonsLastSelectedIndex);
                    return;
                }
            }

            // In Select mode, a tap in the band between the list bottom and the function bar
            // returns to the last paint mode, but only if the touch did not begin on the list.
            if (TCollection.Count > 0 && !IsTouchStartedOnSelect && !IsDontTouch && SwitchButtonIndex == 3)
            {
                if (TCollection[0].Position.Y > ListViewTextures.Rectf.Y + ListViewTextures.Rectf.Height + PlatformSpec.ItemsMargin)
                    if (TCollection[0].Position.Y < SwitchFuncButtons.Rectf.Y - PlatformSpec.ItemsMargin)
                    {
                        SwitchFuncButtons.SetSelectedIndex(SwitchMaskButtonsLastSelectedIndex);
                        return;
                    }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Restores touch on the mask view and shows its before/after button again once the flip
        /// button is released.
        /// </summary>
        private void InvertButton_TouchCaptureFinished(object sender, EventArgs e)
        {
            ImageMaskView.IsDontTouch = false;
            ImageMaskView.ShowBeforeAfterButton();
        }

        private void InvertButton_TouchCaptureStarted(object sender, EventArgs e)
        {
            ImageMaskView.IsDontTouch = true;
            ImageMaskView.IsUpdateLayout = true;
        }

        /// <summary>
        /// Starts the live preview: the result region is computed, the mask view is hidden and
        /// disabled, and Draw uses DrawEffect until the slider is released. For a static texture
        /// the opacity value is also drawn as text.
        /// </summary>
        private void SliderOpacity_TouchCaptureStarted(object sender, EventArgs e)
        {
            if (!ImageMaskView.IsStaticTexture)
            {
                ImageMaskView.IsShowPreview = true;
                ImageMaskView.UpdateResult();
                ImageMaskView.ClearMask(Color.Black);
            }
            else { IsDrawValues = true; }


            CalcSourceRect();
            IsApplyEffectInDraw = true;

            ImageMaskView.Enabled = false;
            ImageMaskView.Visible = false;
        }

        /// <summary>
        /// Ends the preview: the mask view is shown again and ApplyEffect renders the full image
        /// with the chosen OpacityValue. For a non-static texture the mode switches to Apply (1).
        /// </summary>
        private void SliderOpacity_TouchCaptureFinished(object sender, EventArgs e)
        {
            if (!ImageMaskView.IsStaticTexture)
            {
                SwitchFuncButtons.SetSelectedIndex(1);
                ImageMaskView.IsShowPreview = false;
            }
            IsDrawValues = false;
            IsApplyEffectInDraw = false;

            ImageMaskView.Enabled = true;
            ImageMaskView.Visible = true;
            ApplyEffect();
            // Asks the static mask view to rebuild its layout from the new Text2DEff content.
            if (ImageMaskView.IsStaticTexture)
                ImageMaskView.IsUpdateLayout = true;
        }

        private void Slider_TouchCaptureFinished(object sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = false;
        }

        private void Slider_TouchCaptureStarted(object sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = true;
        }

        private void SliderBrushSizeChanged()
        {
            BrushSizeValue = SliderBrushSize.Value;

            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        /// <summary>
        /// Only stores the value and turns on the in-Draw preview; the full render waits for the
        /// release in SliderOpacity_TouchCaptureFinished.
        /// </summary>
        private void SliderOpacityChanged()
        {
            OpacityValue = SliderOpacity.Value;
            IsApplyEffectInDraw = true;
        }

        private void UpdateSelectedTexture(int index, bool fast)
        {
            fast = false;
            // The previous texture is disposed only when it is larger than 150 in both dimensions;
            // smaller ones are dropped without disposal.
            if (Text2dSelectedTexture != null)
                if (Text2dSelectedTexture.Width > 150 && Text2dSelectedTexture.Height > 150)
                {
                    Text2dSelectedTexture.Dispose();
                    Text2dSelectedTexture = null;
                }

            if (fast)
            {
                Text2dSelectedTexture = ListViewTextures.LstTextures[index];
            }
            else
            {
                // Loads the full overlay image for the item from LstTexturePaths.
                XnaHelper.LoadTexture(out Text2dSelectedTexture, LstTexturePaths[index], true, false, false, false, true, false);
            }
        }

        /// <summary>
        /// With the Select panel open (fast mode) the item's stored intensity replaces the current
        /// opacity and LastSlowBlendIndex becomes -1. Otherwise the current opacity is kept and the
        /// index is recorded, so leaving Select skips the delayed re-apply when nothing changed.
        /// </summary>
        private void ListViewTextures_SelectedIndexChanged()
        {
            var FullyApply = true;

            if (!FastBlendMode)
            {
                LastSlowBlendIndex = ListViewTextures.SelectedIndex;
                FullyApply = false;
            }
            else
            {
                LastSlowBlendIndex = -1;
            }

            // Recomputed because the mask view may have moved or zoomed since the last preview.
            CalcSourceRect();

            // Cached first so Update does not treat the same selection as a change again.
            ListViewSelectedIndex = ListViewTextures.SelectedIndex;

            UpdateSelectedTexture(ListViewSelectedIndex, FastBlendMode);

            ApplyEffect(FullyApply);

            if (ImageMaskView.IsStaticTexture)
                ImageMaskView.IsUpdateLayout = true;
        }

        private void SliderBrushAlphaChanged()
        {
            // Truncates to int, so slider values 37.9 and 37.0 both give alpha 37.
            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            ImageMaskView.SetBrushAlpha(BrushAlphaValue);
        }

        private void SliderHardnessChanged()
        {
            HardnessValue = SliderHardness.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }

        /// <summary>
        /// Invert flips the mask; Clear fills it black and Fill fills it white. Clear and Fill also
        /// set the mode to return to (1 or 2), unless that mode is Move (0).
        /// </summary>
        private void SwitchMaskButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            switch (e.Index)
            {
                case 0:
                    ImageMaskView.InvertMask();
                    break;

                case 1:
                    ImageMaskView.ClearMask(Color.Black);
                    if (SwitchMaskButtonsLastSelectedIndex != 0) { SwitchMaskButtonsLastSelectedIndex = 1; }
                    break;

                case 2:
                    ImageMaskView.ClearMask(Color.White);
                    if (SwitchMaskButtonsLastSelectedIndex != 0) { SwitchMaskButtonsLastSelectedIndex = 2; }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Current function mode, also the starting index of the function bar; 3 is Select.
        /// </summary>
        private int SwitchButtonIndex = 3;

        /// <summary>
        /// Leaving Settings closes its widgets and shows the flip buttons again. Leaving Select
        /// closes the list and gives the mask view its full height. Then the new index chooses the
        /// paint mode or opens its panel.
        /// </summary>
        private void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            SwitchButtonIndex = e.Index;
            if (e.Index != 4 && e.LastIndex == 4)
            {
                SettingCloseAnimation();

                VInvertButton.Visible = true;
                VInvertButton.Enabled = true;
                HInvertButton.Visible = true;
                HInvertButton.Enabled = true;
            }
            else if (e.Index != 3 && e.LastIndex == 3)
            {
                // If the last apply happened in fast mode, a slow re-apply is scheduled:
                // FastBlendMode off and ListViewSelectedIndex -1 make Update reload and re-apply
                // once WaitTimer runs out.
                if (LastSlowBlendIndex != ListViewTextures.SelectedIndex)
                {
                    WaitTimer = 20;
                    FastBlendMode = false;
                    ListViewSelectedIndex = -1;
                }
                // Works in unscaled units because ImageMaskView.ReSize is given the same kind of
                // rectangle as its constructor.
                var rectf = ItemsRectf.Scale(1 / PlatformSpec.Scale);

                var Text2DResult_y = rectf.Y + rectf.Height -
                    (PlatformSpec.PanelHeight + PlatformSpec.SliderHeight + PlatformSpec.ItemsMargin * 2);

                var ImageMaskView_Rectf = new Rectanglef(rectf.X, rectf.Y,
                    rectf.Width, Text2DResult_y - rectf.Y - PlatformSpec.ItemsMargin);

                ImageMaskView.ReSize(ImageMaskView_Rectf, true);

                ListViewTextures.StartUnLoadAnimation(0.15f);
                ImageMaskView.IsDontTouch = false;
            }
            switch (e.Index)
            {
                case 0:
                    ImageMaskView.PaintMode = PaintModes.Move;
                    // Each paint mode also becomes the mode that Update returns to when a touch
                    // leaves Select or Settings.
                    SwitchMaskButtonsLastSelectedIndex = 0;
                    break;

                case 1:
                    ImageMaskView.PaintMode = PaintModes.Paint;
                    SwitchMaskButtonsLastSelectedIndex = 1;
                    break;

                case 2:
                    ImageMaskView.PaintMode = PaintModes.Eraser;
                    SwitchMaskButtonsLastSelectedIndex = 2;
                    break;

                case 3:
                    FastBlendMode = true;
                    ImageMaskView.PaintMode = PaintModes.Settings;

                    // The mask view is shrunk to start one margin below the list and end above the
                    // strip, so the list and image do not overlap; touch on the image is blocked
                    // while choosing.
                    var rect = ItemsRectf.Scale(1 / PlatformSpec.Scale);
                    var listView_Rectf = ListViewTextures.GetRectf();

                    var Text2DResult_y = rect.Y + rect.Height -
                        (PlatformSpec.PanelHeight + PlatformSpec.SliderHeight + PlatformSpec.ItemsMargin * 2);

                    var ImageMaskView_Rectf = new Rectanglef(rect.X, listView_Rectf.Y + listView_Rectf.Height + PlatformSpec.ItemsMargin,
                        rect.Width, Text2DResult_y - (listView_Rectf.Y + listView_Rectf.Height + PlatformSpec.ItemsMargin * 2));

                    ImageMaskView.ReSize(ImageMaskView_Rectf, true);
                    ListViewTextures.StartLoadAnimation(0.3f);
                    ImageMaskView.IsDontTouch = true;
                    break;

                case 4:
                    ImageMaskView.PaintMode = PaintModes.Settings;
                    SettingOpenAnimation();

                    // The flip buttons share the space taken by the settings widgets, so they are
                    // hidden while Settings is open.
                    VInvertButton.Visible = false;
                    VInvertButton.Enabled = false;
                    HInvertButton.Visible = false;
                    HInvertButton.Enabled = false;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Resets the editor to a fresh state: white mask, first list item and Select mode. In demo
        /// mode the brush slider's minimum is halved (100 / 50 = 2) and the slider is hidden.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
            {
                IsDemoFinished = true;
                SliderBrushSize.ReInit(SliderBrushSize.Min /
                    (BrushSizeMinRatio / BrushSizeMinRatioForDemo), 1, BrushSizeValue);
                SliderBrushSize.Enabled = false;
                SliderBrushSize.Visible = false;
            }
            ImageMaskView.ClearMask(Color.White);
            ImageMaskView.IsUpdateLayout = true;
            ListViewTextures.SelectValue(0, false, false);
            SwitchFuncButtons.SetSelectedIndex(3);
        }

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            // Unsubscribes first so further clicks during the close animation do nothing.
            CancelButton.Clicked -= CancelButton_Clicked;

            ComponentCloseAnimation();
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation();
            }
        }

        private void OkButton_Clicked(object sender, EventArgs e)
        {
            // The result is saved before any close animation starts; the handler then unsubscribes
            // like the cancel button.
            ImageMaskView.SaveResult();

            OkButton.Clicked -= OkButton_Clicked;

            ComponentCloseAnimation();
            if (SwitchFuncButtons.SelectedIndex == 4)
            {
                SettingCloseAnimation();
            }
        }

        /// <summary>
        /// Toggles the vertical flip and keeps the horizontal one: None and V swap, H and H|V swap.
        /// The image is then re-rendered.
        /// </summary>
        private void VInvertButton_Clicked(object sender, EventArgs e)
        {
            if (SpriteEffect == SpriteEffects.None)
            {
                SpriteEffect = SpriteEffects.FlipVertically;
            }
            else if (SpriteEffect == SpriteEffects.FlipVertically)
            {
                SpriteEffect = SpriteEffects.None;
            }
            else if (SpriteEffect == SpriteEffects.FlipHorizontally)
            {
                SpriteEffect = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
            }
            else if (SpriteEffect == (SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically))
            {
                SpriteEffect = SpriteEffects.FlipHorizontally;
            }

            ApplyEffect();
            if (ImageMaskView.IsStaticTexture)
                ImageMaskView.IsUpdateLayout = true;
        }

        /// <summary>
        /// Toggles the horizontal flip and keeps the vertical one: None and H swap, V and H|V swap.
        /// </summary>
        private void HInvertButton_Clicked(object sender, EventArgs e)
        {
            if (SpriteEffect == SpriteEffects.None)
            {
                SpriteEffect = SpriteEffects.FlipHorizontally;
            }
            else if (SpriteEffect == SpriteEffects.FlipHorizontally)
            {
                SpriteEffect = SpriteEffects.None;
            }
            else if (SpriteEffect == SpriteEffects.FlipVertically)
            {
                SpriteEffect = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
            }
            else if (SpriteEffect == (SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically))
            {
                SpriteEffect = SpriteEffects.FlipVertically;
            }

            ApplyEffect();

            if (ImageMaskView.IsStaticTexture)
                ImageMaskView.IsUpdateLayout = true;
        }

        /// <summary>
        /// While the opacity preview is active, draws it before base.Draw. For a static texture an
        /// "Opacity N" bar is laid over the top of the image area.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (IsApplyEffectInDraw)
            {
                DrawEffect();
            }

            if (IsDrawValues)
            {
                float onScreenTextHeight = PlatformSpec.OnScreenTextHeight;

                // Formats the intensity as a whole percentage: OpacityValue 0.9 gives the text
                // "Opacity 90".
                var DrawNewValues = StringLczOpacity + ((OpacityValue * 100).ToString(" 0"));

                // The text is measured again only when it changes; TextScale makes the rendered
                // height equal PlatformSpec.OnScreenTextHeight.
                if (DrawNewValues != DrawValues)
                {
                    DrawValues = DrawNewValues;

                    var size = 1f;

                    FullTextSize = Font.MeasureString(DrawValues);
                    TextScale = (PlatformSpec.OnScreenTextHeight * size) / FullTextSize.Y;
                    TextSize = FullTextSize * TextScale;
                    TextSizeOrigin = FullTextSize / 2;
                }

                var rectPos = new Vector2(ItemsRectf.X, ItemsRectf.Y);
                var textPos = new Vector2(Center.X, ItemsRectf.Y + 5 * PlatformSpec.Scale);
                // In Select mode the list takes the top of the screen, so the bar moves to the top
                // of the shrunken mask view.
                if (SwitchFuncButtons.SelectedIndex == 3)
                {
                    textPos.Y = ImageMaskView.Rectf_Location.Y + 5 * PlatformSpec.Scale;
                    rectPos.Y = ImageMaskView.Rectf_Location.Y;
                }

                DrawRect(rectPos, new Vector2(PlatformSpec.RealResolution.Width, TextSize.Y));
                DrawText(DrawValues, textPos,
                    onScreenTextHeight * 2, TextScale, TextSizeOrigin);
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Stretches the 1x1 white texture to the given size plus 10 * Scale of extra height and
        /// tints it with the on-screen text background colour.
        /// </summary>
        private void DrawRect(Vector2 pos, Vector2 size)
        {
            var width = size.X;
            var height = size.Y;

            var dim = new Vector2(width, height + 10 * PlatformSpec.Scale);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2dPoint,
                pos,
                null,
                PlatformSpec.OnScreenTextBgColor, 0, Vector2.Zero, dim, SpriteEffects.None, 0);
            SBatch.End();
        }

        /// <summary>
        /// The origin is the text's horizontal centre at the top edge, so pos marks the top-centre
        /// of the text.
        /// </summary>
        private void DrawText(string value, Vector2 pos,
            float onScreenTextHeight, float textScale, Vector2 textOrigin)
        {
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.DrawString(Font, value, pos,
                PlatformSpec.OnScreenTextColor, 0, new Vector2(textOrigin.X, 0),
                 textScale, SpriteEffects.None, 1);
            SBatch.End();
        }

        /// <summary>
        /// Renders the whole source through the selected blend pass into Text2DEff, using the 1x1
        /// white mask so the overlay covers every pixel. With setOpacity, the intensity comes from
        /// the list item and is also written to OpacityValue and the slider.
        /// </summary>
        private void ApplyEffect(bool setOpacity = false)
        {
            GraphicsDevice.SetRenderTarget(Text2DEff);
            // Cleared to opaque white before the pass.
            GraphicsDevice.Clear(Color.White);

            var index = ListViewTextures.SelectedIndex;
            float intensity = 0;

            if (setOpacity)
            {
                intensity = ListViewTextures.LstIntensities[index];
                OpacityValue = intensity;
                SliderOpacity.SelectValue(intensity, true);
            }
            else
            {
                intensity = OpacityValue;
            }
            // The pass index is the digit parsed from the file name in LoadContent; it must be a
            // valid pass of the current TextureBlend technique.
            var blendingmodeindex = ListViewTextures.LstBlendingModes[index];

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            LoaddedEffects.TextureBlend.Parameters["BlendTexture"].SetValue(Text2dSelectedTexture);
            LoaddedEffects.TextureBlend.Parameters["intensity"].SetValue(intensity);

            // Flip state is passed to the shaders as a 0/1 vector per axis, so the overlay is
            // flipped inside the shader and the source is drawn unflipped.
            Vector2 flipvh = Vector2.Zero;

            if (SpriteEffect == SpriteEffects.FlipVertically)
            {
                flipvh.Y = 1;
            }
            else if (SpriteEffect == SpriteEffects.FlipHorizontally)
            {
                flipvh.X = 1;
            }
            else if (SpriteEffect == (SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically))
            {
                flipvh.X = 1;
                flipvh.Y = 1;
            }

            LoaddedEffects.TextureBlend.Parameters["FlipVH"].SetValue(flipvh);
            LoaddedEffects.FastBlurTextureBlend.Parameters["FlipVH"].SetValue(flipvh);

            LoaddedEffects.TextureBlend.Parameters["inputTextureMask"].SetValue(Text2dPoint);
            LoaddedEffects.TextureBlend.CurrentTechnique.Passes[blendingmodeindex].Apply();

            SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
            SBatch.End();

            // Restores the back buffer so later draws in the frame go to the screen.
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Finds the on-screen part of the mask view's result in texture pixels. A scale of 2 with
        /// SpritePos.X -150 hides 75 pixels, and a Rectf width of 800 shows 400. The part is capped
        /// at the texture size, and rounding remainders are added to SpritePos.
        /// </summary>
        private void CalcSourceRect()
        {
            var Text2DResult = ImageMaskView.Text2DResultBackup;

            var Text2DResult_scale = ImageMaskView.SpriteScale;
            // When the image's left or top edge is inside the view (positive position) the source
            // starts at 0; otherwise the hidden amount is converted to texture pixels.
            var Text2DResult_horizontalPos = ImageMaskView.SpritePos.X > 0 ? 0 : -ImageMaskView.SpritePos.X / Text2DResult_scale;
            var Text2DResult_verticalPos = ImageMaskView.SpritePos.Y > 0 ? 0 : -ImageMaskView.SpritePos.Y / Text2DResult_scale;
            //-------
            var width = Rectf.Width / Text2DResult_scale;
            var height = Rectf.Height / Text2DResult_scale;

            if (width > Text2DResult.Width)
            {
                width = Text2DResult.Width;
            }
            if (height > Text2DResult.Height)
            {
                height = Text2DResult.Height;
            }
            //--------
            var int_X = (int)Math.Round(Text2DResult_horizontalPos);
            var int_Y = (int)Math.Round(Text2DResult_verticalPos);
            //----
            var substNum_X = int_X - Text2DResult_horizontalPos;
            var substNum_Y = int_Y - Text2DResult_verticalPos;
            //-------
            SourceRect = new Rectangle(int_X, int_Y, (int)Math.Round(width), (int)Math.Round(height));
            //---------
            SpritePos = new Vector2(ImageMaskView.SpritePos.X < 0 ? 0 : ImageMaskView.SpritePos.X,
                ImageMaskView.SpritePos.Y < 0 ? 0 : ImageMaskView.SpritePos.Y);
            SpritePos += new Vector2(substNum_X, substNum_Y) + ImageMaskView.Rectf_Location;
        }

        /// <summary>
        /// Draws the unblended image first, then the same region again through the blend pass with
        /// the painted mask and current OpacityValue. The blurred background clip then covers the
        /// bottom strip where the image may spill.
        /// </summary>
        private void DrawEffect()
        {
            var Text2DResult = ImageMaskView.Text2DResultBackup;

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2DResult, SpritePos, SourceRect,
                Color.White, 0, Vector2.Zero, ImageMaskView.SpriteScale, SpriteEffects.None, 0);
            SBatch.End();


            var index = ListViewTextures.SelectedIndex;

            var blendingmodeindex = ListViewTextures.LstBlendingModes[index];

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            LoaddedEffects.TextureBlend.Parameters["BlendTexture"].SetValue(Text2dSelectedTexture);
            LoaddedEffects.TextureBlend.Parameters["intensity"].SetValue(OpacityValue);

            Vector2 flipvh = Vector2.Zero;

            if (SpriteEffect == SpriteEffects.FlipVertically)
            {
                flipvh.Y = 1;
            }
            else if (SpriteEffect == SpriteEffects.FlipHorizontally)
            {
                flipvh.X = 1;
            }
            else if (SpriteEffect == (SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically))
            {
                flipvh.X = 1;
                flipvh.Y = 1;
            }

            LoaddedEffects.TextureBlend.Parameters["FlipVH"].SetValue(flipvh);
            LoaddedEffects.FastBlurTextureBlend.Parameters["FlipVH"].SetValue(flipvh);

            // Unlike ApplyEffect, the preview uses the painted mask, so the overlay appears only
            // where the mask allows it.
            LoaddedEffects.TextureBlend.Parameters["inputTextureMask"].SetValue(ImageMaskView.PaintView.RT2dPaintBackup);
            LoaddedEffects.TextureBlend.CurrentTechnique.Passes[blendingmodeindex].Apply();
            SBatch.Draw(Text2DResult, SpritePos, SourceRect,
                Color.White, 0, Vector2.Zero, ImageMaskView.SpriteScale, SpriteEffects.None, 0);

            SBatch.End();

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Rt2dBgClip, BgPos, null,
                Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
            SBatch.End();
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
        /// Removes the component from the game and releases what it created itself: animations, the
        /// white point texture, the blend target, the background clip and the loaded overlay. The
        /// source texture is left alone here.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;

            // Removed before disposal so the game no longer calls Update or Draw on it.
            Game.Components.Remove(this);

            if (TransformAnimation != null)
            {
                TransformAnimation.Unload();
            }
            if (ScaleAnimation != null)
            {
                ScaleAnimation.Unload();
            }

            Text2dPoint.Dispose();
            Text2dPoint = null;

            Text2DEff.Dispose();
            Text2DEff = null;

            if (Rt2dBgClip != null)
            {
                Rt2dBgClip.Dispose();
                Rt2dBgClip = null;
            }

            if (Text2dSelectedTexture != null)
            {
                Text2dSelectedTexture.Dispose();
                Text2dSelectedTexture = null;
            }

            // Finishes with the GameComponent Dispose path; UnloadContent and Dispose here only
            // forward to the base class.
            Dispose();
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
