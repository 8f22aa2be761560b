/*
 * Shows a source image inside a framed preview area and lets the user choose a decorative frame
 * from grouped texture folders, then pan or pinch-zoom the preview and, on OK, merges the chosen
 * frame into the source. LoadContent builds the child controls (cancel and OK buttons, group
 * switch, thumbnail list, before/after button) and adds each to Game.Components as its own
 * component. Update polls the group and list selections and reads the shared touch collection.
 * UpdateFrame tiles the frame pieces into RT2dFrame, UpdateLayout composes source plus frame into
 * RT2dControl, and Draw blits that with either the fade effect or the slide/scale matrix. Close
 * and fade-out animations end in Unload, which removes the component and disposes what it owns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;

using SharedClasses;
using XNAAnimation;

namespace XnaUI
{
    /// <summary>
    /// Owns the preview render targets, the frame piece textures and the per-group selection state,
    /// while its child controls only report events or selected indices that Update then acts on.
    /// </summary>
    public class FramesComp : DrawableGameComponent
    {

        /// <summary>
        /// Taken from Game.Services rather than created here, so Unload does not dispose it.
        /// </summary>
        SpriteBatch SBatch;

        /// <summary>
        /// Composed preview of the image area, sized to ImageBgRectf in scaled pixels; ReSize
        /// replaces it whenever the area changes.
        /// </summary>
        RenderTarget2D RT2dControl;

        /// <summary>
        /// The eight frame pieces: four corners (l-t, l-b, r-t, r-b) and four edge tiles (l, r, t,
        /// b). LoadFrame fills them from one frame folder and DisposeFrameItems releases them; they
        /// stay null until the first list selection.
        /// </summary>
        Texture2D tex2d_b;
        Texture2D tex2d_l_b;
        Texture2D tex2d_l_t;
        Texture2D tex2d_l;
        Texture2D tex2d_r_b;
        Texture2D tex2d_r_t;
        Texture2D tex2d_r;
        Texture2D tex2d_t;

        /// <summary>
        /// Image being framed, supplied by the caller. SaveResult writes into it, and Unload
        /// disposes it only when IsDisposeSourceAfterUnload is set.
        /// </summary>
        Texture2D Text2DSource;
        /// <summary>
        /// Frame-only overlay at the source's own resolution, created lazily by the first
        /// UpdateFrame and reused for later frames.
        /// </summary>
        RenderTarget2D RT2dFrame;
        /// <summary>
        /// 1x1 transparent texture passed to the fade effect as TextureTransform; Text2DPoint below
        /// is a 1x1 texture whose packed value -1 sets every channel byte to 255, giving opaque
        /// white.
        /// </summary>
        Texture2D Text2DFade;
        Texture2D Text2DPoint;

        /// <summary>
        /// Exposed so callers can reach the button, but only this class assigns it.
        /// </summary>
        public UIButtonView CancelButton
        {
            get;
            private set;
        }

        public UIButtonView OkButton
        {
            get;
            private set;
        }

        UIButtonView BtnBeforeAfter;
        UISwitchView SwitchFrameGroupButtons;
        UIListView_TextureList ListViewTextures;

        /// <summary>
        /// Shared effect from LoaddedEffects; FuzzyAmount is set once in LoadContent and Progress
        /// is set on every faded Draw.
        /// </summary>
        Effect EffFade;
        /// <summary>
        /// Location copies cached for Draw and updated by ReSize, so Draw does not read the
        /// rectangles each frame.
        /// </summary>
        Vector2 Rectf_Location;
        Vector2 ItemsRectf_Location;

        TouchCollection TCollection;
        TouchLocation TouchLoc;
        TouchLocation PrevLoc;


        /// <summary>
        /// Fade progress fed to the effect: FadeOpenAnimation moves it 1 to 0 and
        /// FadeCloseAnimation 0 to 1, and the Finished handler reads it to tell which one ended.
        /// </summary>
        float Fade = 1f;

        /// <summary>
        /// Set as soon as more than one touch is seen and cleared only when no touches remain, so
        /// after a pinch the remaining finger cannot pan until every finger is lifted.
        /// </summary>
        bool IsMultiTouchStarted;

        /// <summary>
        /// Per group, the frame folders inside that group's folder; indexed as [group][list item].
        /// </summary>
        List<string[]> LstTexturePaths;
        /// <summary>
        /// Per group, in folder order: (columns, rows, cell count) of that group's thumb.png atlas.
        /// For (6, 5, 29) the atlas is cut into a 6 by 5 grid and slicing stops after 29 cells, so
        /// the last row yields 5. GetThumbs indexes this by the selected group, so it needs an
        /// entry for every group that can be selected.
        /// </summary>
        List<Tuple<int, int, int>> LstFrameThumbSizes = new List<Tuple<int, int, int>>()
        {
            new Tuple<int, int, int>(6, 5, 29),
            new Tuple<int, int, int>(7, 4, 27),
            new Tuple<int, int, int>(4, 4, 16),
            new Tuple<int, int, int>(5, 4, 19),
        };
        /// <summary>
        /// Group folders found under Content/Textures/Frames; their order defines the group indices
        /// used by every per-group list here.
        /// </summary>
        string[] TexturesDirs;
        /// <summary>
        /// Remembered list selection per group, -1 meaning none yet, so switching back to a group
        /// restores its frame.
        /// </summary>
        int[] ListViewSelectedIndexList;
        /// <summary>
        /// Starts on the second group, so at least two group folders must exist for LoadComponents
        /// to index LstTexturePaths.
        /// </summary>
        int SwitchFilterGroupSelectedIndex = 1;

        /// <summary>
        /// Once true, Update only steps the running animations and SetMatrixAnimation refuses new
        /// ones; it is never reset here.
        /// </summary>
        public bool IsDisposing
        {
            get;
            private set;
        }

        /// <summary>
        /// Open-animation duration in seconds; Delay keeps its default of 0 and is passed as the
        /// start delay to every child animation.
        /// </summary>
        private float Duralation = 1f;
        private float Delay;

        /// <summary>
        /// Unscaled y where the bottom control strip begins; the image area ends one ItemsMargin
        /// above it.
        /// </summary>
        private float ComponentsStartY;

        /// <summary>
        /// In demo mode the OK button is neither animated in nor animated out, and Clean only
        /// raises IsDemoFinished.
        /// </summary>
        public bool IsDemoFinished;
        public bool IsDemo;

        /// <summary>
        /// Turning this on also drops any captured touch, so a drag in progress stops instead of
        /// resuming later.
        /// </summary>
        bool _IsDontTouch;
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

        public bool IsTouchCaptured
        {
            get;
            private set;
        }

        /// <summary>
        /// Read by LoadComponents and ReSize, so it must be set before LoadContent runs to affect
        /// the first layout.
        /// </summary>
        public SharedClasses.Margin Padding = new SharedClasses.Margin();

        /// <summary>
        /// Used as the SpriteBatch transform in Draw while IsComponentAnimation is true.
        /// </summary>
        public Matrix MatrixComponentAnimation = Matrix.Identity;

        public bool IsComponentAnimation;

        /// <summary>
        /// Read only in LoadContent, so it must be set before the component is initialized.
        /// </summary>
        public bool IsInitWithFadeAnimation = false;
        public bool IsDisposeSourceAfterUnload = false;

        /// <summary>
        /// Passed in unscaled; LoadComponents and ReSize store it multiplied by PlatformSpec.Scale,
        /// and GetRectf divides that back out.
        /// </summary>
        public SharedClasses.Rectanglef Rectf
        {
            get;
            private set;
        }

        public SharedClasses.Rectanglef ItemsRectf
        {
            get;
            private set;
        }

        /// <summary>
        /// Clear colour of RT2dControl, visible wherever the scaled image does not cover the
        /// preview area.
        /// </summary>
        public Color ControlBgColor = Color.Transparent;
        public Color BgColor = Color.White;

        /// <summary>
        /// UpdateImageScale overwrites MinScale with the fit-to-view scale; MaxScale is a
        /// multiplier on it, so with a fit scale of 0.5 and MaxScale 5 zooming stops at 2.5.
        /// </summary>
        public float MinScale = 1f;
        public float MaxScale = 5f;

        /// <summary>
        /// Scale at which the image width exactly fills the preview width; CheckDrawableArea
        /// compares SpriteScale against it to choose its clamping rule.
        /// </summary>
        public float FullScreenScaleWidth { get; private set; }

        public float FullScreenScaleHeight { get; private set; }

        /// <summary>
        /// Image size in pixels at MinScale, used to centre the image in UpdateImageScale.
        /// </summary>
        public float FullScreenScaledWidth { get; private set; }

        public float FullScreenScaledHeight { get; private set; }

        /// <summary>
        /// Ratio applied by the last pinch step, forced to 1 when the zoom limit is hit.
        /// </summary>
        public float ScaleFactor { get; private set; }

        /// <summary>
        /// Zoom and top-left offset of the source inside RT2dControl; UpdateLayout draws both the
        /// image and the frame overlay with these values.
        /// </summary>
        public float SpriteScale { get; private set; }
        Vector2 SpritePos = Vector2.Zero;
        Vector2 OriginSource;

        /// <summary>
        /// Degrees to radians, e.g. 90 gives pi/2.
        /// </summary>
        public float ConvertToRadian(float degree)
        {
            return degree * (float)Math.PI / 180; ;
        }
        
        /// <summary>
        /// Recreated on every SetMatrixAnimation call and null until the first one, which is why
        /// Unload checks them for null.
        /// </summary>
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation, FAnimationForFade;

        /// <summary>
        /// Preview area in scaled pixels: ItemsRectf's top-left, Rectf's width, and a height
        /// reaching down to just above the control strip.
        /// </summary>
        Rectanglef ImageBgRectf;
        Vector2 LastMin;

        Sizef WindowSize;
        Vector2 ScreenCenter;

        /// <summary>
        /// What ComponentAnimation does when this component's own matrix animation ends: hide it,
        /// unload it, or both.
        /// </summary>
        bool IsHide;
        bool IsDispose;
        /// <summary>
        /// Drives an animated ReSize; Update feeds each interpolated rectangle back into ReSize
        /// without animation.
        /// </summary>
        Vector4Animation V4AnimationForResize;

        public float FadeAnimDuralation = 0.9f;

        /// <summary>
        /// Set when the group switch changes selection; Update defers the reload until the switch
        /// no longer holds a touch.
        /// </summary>
        bool IsReloadFrames;

        /// <summary>
        /// Last LoaddedEffects.TCollectionIndex handled, so a shared touch collection is processed
        /// only once even if Update runs several times before it changes; -1 makes the first
        /// differing index count as new.
        /// </summary>
        int TCollectionIndex = -1;

        /// <summary>
        /// Dirty flag: Draw re-renders RT2dControl once and clears it, so the composite is rebuilt
        /// only after pan, zoom, frame or layout changes.
        /// </summary>
        public bool IsUpdateLayoutInDraw
        {
            get;
            private set;
        }

        /// <summary>
        /// Only stores the unscaled rectangle and the source reference; the ref parameter is never
        /// reassigned. All loading happens in LoadContent, which DrawableGameComponent.Initialize
        /// calls.
        /// </summary>
        public FramesComp(Game game, SharedClasses.Rectanglef rect, ref Texture2D text2DSource) : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Order matters: LoadComponents computes ItemsRectf and ComponentsStartY and scales the
        /// rectangles, and only after that can ImageBgRectf, RT2dControl and the fit scale be
        /// derived.
        /// </summary>
        protected override void LoadContent()
        {

            // The SpriteBatch must already be registered as a service; if it is missing,
            // GetService returns null and the first Begin call throws.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DPoint.SetData(new int[] { -1 });

            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DFade.SetData(new int[] { 0 });

            OriginSource = new Vector2((float)Text2DSource.Width / 2, (float)Text2DSource.Height / 2);

            LoadComponents();

            // ComponentsStartY is still unscaled here while Rectf.Y is already scaled, hence the
            // multiply. For example, ComponentsStartY 500, ItemsMargin 10, Scale 2 and Rectf.Y 0
            // give a height of (500 - 10) * 2 = 980.
            ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, ((ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale) - Rectf.Y);

            // Width and height are truncated to whole pixels for the render target.
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height);

            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            WindowSize = new Sizef(PlatformSpec.RealResolution.Width, PlatformSpec.RealResolution.Height);
            ScreenCenter = new Vector2(ImageBgRectf.Width / 2 + ImageBgRectf.X, ImageBgRectf.Height / 2 + ImageBgRectf.Y);

            var CurrentScreenWidth = PlatformSpec.RealResolution.Width;

            LastMin = new Vector2((WindowSize.Width - Text2DSource.Width * SpriteScale) / 2, (WindowSize.Height - Text2DSource.Height * SpriteScale) / 2);

            // Fits the whole image into the preview area and centres it, which also sets
            // SpriteScale and SpritePos for the first draw.
            UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);

            // The handler unloads the component once a fade-out completes.
            FAnimationForFade = new FloatAnimation();
            FAnimationForFade.Finished += FAnimationForFade_Finished;
            V4AnimationForResize = new Vector4Animation();

            // Forces the first Draw to render the composite, since nothing else has dirtied it
            // yet.
            IsUpdateLayoutInDraw = true;
            if (IsInitWithFadeAnimation)
            {
                FadeOpenAnimation();
            }

            base.LoadContent();

        }

        /// <summary>
        /// Builds the child controls in unscaled coordinates, from the bottom strip upward, and
        /// only at the end scales Rectf and ItemsRectf.
        /// </summary>
        void LoadComponents()
        {

            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            var ButtonHeight = PlatformSpec.PanelHeight;
            var ItemsHeight = PlatformSpec.SliderHeight;

            var ItemsMargin = PlatformSpec.ItemsMargin;

            var CornerRadius = PlatformSpec.ItemsCornerRadius;

            // Reserves room for two margins, a button row and a list row 1.5 buttons high. With
            // ItemsRectf.Y 0, height 800, margin 10 and button 60, this gives 800 - (20 + 60 + 90)
            // = 630.
            ComponentsStartY = ItemsRectf.Y + ItemsRectf.Height - (ItemsMargin * 2 + ButtonHeight + ButtonHeight * 1.5f);

            // Each subfolder is one frame group; in each group, every subfolder in turn is one
            // frame holding the eight piece images LoadFrame reads.
            TexturesDirs = PlatformSpec.GetFolders("Content/Textures/Frames", true);

            LstTexturePaths = new List<string[]>();

            ListViewSelectedIndexList = new int[TexturesDirs.Length];

            for (int i = 0; i < ListViewSelectedIndexList.Length; i++)
            {
                ListViewSelectedIndexList[i] = -1;
            }

            for (int i = 0; i < TexturesDirs.Length; i++)
            {
                var dirs = PlatformSpec.GetFolders(TexturesDirs[i], true);
                LstTexturePaths.Add(dirs);
            }

            // The cancel button is pushed left of ItemsRectf.X by half a button height times the
            // corner radius; a 60 high button with radius 0.5 shifts 15 units.
            var CancelButtonRectf = new Rectanglef(ItemsRectf.X + -ButtonHeight / 2 * CornerRadius, ComponentsStartY, ButtonHeight, ButtonHeight);
            CancelButton = new UIButtonView(Game, CancelButtonRectf, SwitchModes.TextAndIcon, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.Icon)
            {
                IsBackButton = true,
                CornerRadius = CornerRadius,
                BorderThickness = 1f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.15f,
                IconCenterIsCornerRadius = true,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            CancelButton.Initialize();
            // Starts disabled and hidden; ComponentOpenAnimation then starts its slide-in.
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            // Children are given higher draw orders so they draw over this component's preview.
            CancelButton.DrawOrder = 101;
            Game.Components.Add(CancelButton);

            // The handler unsubscribes itself, so only the first click closes the component.
            CancelButton.Clicked += CancelButton_Clicked;

            // Right-aligned inside ItemsRectf on the same row as the cancel button.
            var OkButtonRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - ButtonHeight, ComponentsStartY, ButtonHeight, ButtonHeight);
            OkButton = new UIButtonView(Game, OkButtonRectf, SwitchModes.TextAndIcon, "Content/ComponentIcons/Ok.png",null, ButtonContentModes.Icon)
            {
                CornerRadius = CornerRadius,
                BorderThickness = 1f * PlatformSpec.Scale,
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

            List<string> labels = new List<string>();
            List<string> iconPaths = new List<string>();

            // Labels are localized folder names and icons are looked up by folder name, so each
            // group folder needs a matching icon file.
            for (var i = 0; i < TexturesDirs.Length; i++)
            {
                var dirName = Path.GetFileName(TexturesDirs[i]);
                labels.Add(Strings.GetString(dirName));
                iconPaths.Add("Content/ComponentIcons/" + dirName + ".png");
            }

            // One button height per group, centred horizontally in ItemsRectf.
            var labelsWidth = labels.Count * ButtonHeight;

            var ButtonsRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - labelsWidth / 2, ComponentsStartY, labelsWidth, ButtonHeight);
            // Created with SwitchFilterGroupSelectedIndex preselected so the switch and the list
            // below start on the same group.
            SwitchFrameGroupButtons = new UISwitchView(Game, ButtonsRectf, labels, iconPaths, SwitchFilterGroupSelectedIndex)
            {
                BorderThickness = 1f * PlatformSpec.Scale,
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

            SwitchFrameGroupButtons.Initialize();
            SwitchFrameGroupButtons.DrawOrder = 103;
            Game.Components.Add(SwitchFrameGroupButtons);

            SwitchFrameGroupButtons.ItemSelected += SwitchFrameGroupButtons_ItemSelected;


            // The thumbnail list row sits one button height plus a margin below the switch.
            var ItemListStartY = ComponentsStartY + ButtonHeight + PlatformSpec.ItemsMargin;

            var ItemListWidth = ItemsRectf.Width;
            var ItemHeight = ButtonHeight * 1.5f;
            var ItemWidth = ItemHeight * 0.8f;

            var ItemListRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - ItemListWidth / 2, ItemListStartY, ItemListWidth, ItemHeight);

            // One empty label per frame in the starting group; the list shows thumbnails only, and
            // its TextColor is transparent as well.
            var SymbolText = new string[LstTexturePaths[SwitchFilterGroupSelectedIndex].Length];
            for (var i = 0; i < SymbolText.Length; i++)
            {
                SymbolText[i] = "";
            }

            // Filled with thumbnails sliced from the starting group's atlas; later group changes
            // rebuild it through ReloadFrames.
            ListViewTextures = new UIListView_TextureList(Game, ItemListRectf, SymbolText, GetThumbs())
            {
                FullText = "9999 9999 999999",
                AnimationBlurEffect = PlatformSpec.AnimationBlurEffect,
                IsUnselectItemIsPointOutSide = false,
                TextCenter = 1f,
                IconCenter = 2.0f,
                IconScale = 0.9f,
                BorderThickness = 0f * PlatformSpec.Scale,
                ItemsCornerRadius = 0f,
                MaxDuralation = 0.5f,
                ItemLeftMargin = 5f * PlatformSpec.Scale,
                ItemSize = new Sizef(ItemWidth * PlatformSpec.Scale, ItemHeight * PlatformSpec.Scale),
                ItemBorderMode = ItemBorderModes.Item,
                SliderSelectMode = SliderSelectModes.Near,
                SliderTransformMode = SliderTransformModes.Zero,
                ItemBgColor = PlatformSpec.UIGrayColorOpacity,
                ItemSelectedBgColor = PlatformSpec.UIThumbColor,
                ControlBgColor = Color.Transparent,
                TextColor = Color.Transparent
            };
            ListViewTextures.Initialize();
            ListViewTextures.DrawOrder = 105;
            Game.Components.Add(ListViewTextures);

            ItemListStartY += ButtonHeight + PlatformSpec.ItemsMargin;

            var ListWidth = (ItemsRectf.Width - ItemsMargin * 3) / 2;

            // Placed in the top-right corner of Rectf, inset by one margin; Rectf is still
            // unscaled at this point.
            var BeforeAfterButtonRectf = new Rectanglef(Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin),
                Rectf.Y + PlatformSpec.ItemsMargin,
                PlatformSpec.BeforeAfterButtonSize,
                PlatformSpec.BeforeAfterButtonSize);

            BtnBeforeAfter = new UIButtonView(Game, BeforeAfterButtonRectf, SwitchModes.TextAndIcon, "Content/ComponentIcons/BeforeAfter.png", null, ButtonContentModes.Icon)
            {
                CornerRadius = 1f,
                BorderThickness = 1f * PlatformSpec.Scale,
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

            // While this button holds a touch UpdateLayout omits the frame, so pressing and
            // holding shows the unframed image; both events mark the composite dirty.
            BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCaptureStarted;
            BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCaptureFinished;

            // Starts disabled and hidden, so ComponentCloseAnimation unloads it directly instead
            // of animating it out.
            BtnBeforeAfter.Enabled = false;
            BtnBeforeAfter.Visible = false;

            BtnBeforeAfter.DrawOrder = 300;

            // Scaled only now, after every child was positioned in unscaled coordinates.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            ComponentOpenAnimation();

        }

        /// <summary>
        /// Takes an unscaled rectangle. Without animation it recomputes the scaled rectangles,
        /// recreates RT2dControl and refits the image, discarding pan and zoom. With animation it
        /// only starts V4AnimationForResize, and Update calls back here each frame with the
        /// interpolated rectangle. ComponentsStartY and the child controls are not moved, so only
        /// the image area follows the new rectangle.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
        {

            if (!animated)
            {

                Rectf = rectf.Scale(PlatformSpec.Scale);

                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

                ImageBgRectf = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, Rectf.Width, (ComponentsStartY - PlatformSpec.ItemsMargin) * PlatformSpec.Scale - Rectf.Y);
                // The old target is released before its replacement is created.
                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ImageBgRectf.Width, (int)ImageBgRectf.Height);

                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;

                var min = SpriteScale;

                // Refits and recentres the image at the new area size.
                UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), ImageBgRectf);

                IsUpdateLayoutInDraw = true;

            }
            else
            {
                // GetRectf returns unscaled values, so both ends of the 0.5 second animation use
                // the same units as rectf.
                var oldRectf = GetRectf();
                V4AnimationForResize.Init(new Vector4(oldRectf.X, oldRectf.Y, oldRectf.Width, oldRectf.Height), new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height), Linear.EaseNone, 0.5f);
            }
        }

        /// <summary>
        /// Shows and enables the component and runs Fade from 1 to 0 over FadeAnimDuralation.
        /// </summary>
        public void FadeOpenAnimation()
        {
            Visible = true;
            Enabled = true;
            FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation);
        }

        /// <summary>
        /// Marks the component as disposing so input stops, then runs Fade from 0 to 1; the
        /// Finished handler unloads it when done.
        /// </summary>
        public void FadeCloseAnimation()
        {
            Enabled = true;
            IsDisposing = true;
            FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation);
        }

        /// <summary>
        /// An open fade ends near 0 and is ignored here; only a completed close fade, which ends
        /// above 0.5, hides and unloads the component.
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
        /// Unscaled copy of Rectf; with Scale 2, a stored X of 100 comes back as 50.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Starts this component's own slide (t) and scale (s) animation, applied in Draw through
        /// MatrixComponentAnimation. It is ignored once disposing, and isDispose marks the
        /// component as disposing immediately so later calls are refused as well.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {

            if (IsDisposing)
            {
                return;
            }
            //it is ok to set in this place cause this animation i used for open and close button control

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
        /// Runs while the translation animation is active. When it ends, it clears
        /// IsComponentAnimation and then hides and/or unloads the component as requested by
        /// SetMatrixAnimation.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {

            if (TransformAnimation.IsAnimation)
            {
                var scale = 0f;
                // Once the scale animation has finished, scale stays 0 and the else branch applies
                // translation only.
                if (ScaleAnimation.IsAnimation)
                {
                    scale = ScaleAnimation.Update(gameTime);
                }
                if (scale != 0)
                {
                    var pos = TransformAnimation.Update(gameTime);
                    // Scales about the top-centre of Rectf and then offsets by pos. With Rectf.X
                    // 100 and width 200 the pivot x is 200, so at scale 0.8 a point at x 300 maps
                    // to 200 + 100 * 0.8 = 280, plus pos.X.
                    MatrixComponentAnimation =
                        Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
                        Matrix.CreateScale(new Vector3(scale, scale, 1)) *
                        Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) *
                        Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, 0));
                }
                else
                {

                    MatrixComponentAnimation =
                        Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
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

                // Unload also removes the component from Game.Components, so Update and Draw stop
                // after this.
                if (IsDispose)
                {
                    Unload();
                }
            }
        }

        /// <summary>
        /// Slides each child up from the bottom edge of the screen while scaling it 0 to 1 with an
        /// elastic ease. The start offset is screen height minus the child's top, e.g. 1920 - 1700
        /// = 220. The OK button is skipped in demo mode, and the before/after button is not
        /// animated.
        /// </summary>
        void ComponentOpenAnimation()
        {

            SwitchFrameGroupButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFrameGroupButtons.Rectf.Y), Vector2.Zero, Duralation, Delay);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
              new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
              new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay);

            ListViewTextures.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1,
               new Vector2(0, PlatformSpec.RealResolution.Height - ListViewTextures.Rectf.Y), Vector2.Zero, Duralation, Delay);

        }

        /// <summary>
        /// Slides every child and this component back down while shrinking from 1 to 0.8, over 0.4
        /// seconds passed as the duration. Each of these animations is asked to hide and dispose
        /// its target at the end. Controls that are not showing, the demo OK button and a disabled
        /// before/after button, are unloaded immediately instead.
        /// </summary>
        public void ComponentCloseAnimation()
        {

            var delay = 0.4f;

            SwitchFrameGroupButtons.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
                new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFrameGroupButtons.Rectf.Y), delay, Delay, true, true);

            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
                    new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), delay, Delay, true, true);
            }
            else
            {
                OkButton.Unload();
            }

            CancelButton.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
                    new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), delay, Delay, true, true);

            ListViewTextures.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
               new Vector2(0, PlatformSpec.RealResolution.Height - ListViewTextures.Rectf.Y), delay, Delay, true, true);

            if (BtnBeforeAfter.Enabled)
            {
                BtnBeforeAfter.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
                  new Vector2(0, PlatformSpec.RealResolution.Height - BtnBeforeAfter.Rectf.Y), delay, Delay, true, true);
            }
            else
            {
                BtnBeforeAfter.Unload();
            }

            // This call sets IsDisposing, so from here Update only steps animations until
            // ComponentAnimation unloads the component.
            SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f, Vector2.Zero,
               new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), delay, Delay, true, true);

        }

        private void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        private void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Called from Update's polling and from ReloadFrames rather than from a list event. It
        /// ignores an empty selection, remembers the index for the current group, and swaps in the
        /// chosen frame's textures. It then redraws RT2dFrame and marks the preview for redraw.
        /// </summary>
        void ListViewTextures_SelectedIndexChanged()
        {

            if (ListViewTextures.SelectedIndex == -1)
            {
                return;
            }

            ListViewSelectedIndexList[SwitchFilterGroupSelectedIndex] = ListViewTextures.SelectedIndex;

            var framePath = LstTexturePaths[SwitchFilterGroupSelectedIndex][ListViewTextures.SelectedIndex];

            // Old pieces are disposed before LoadFrame overwrites the fields, so the previous
            // frame's textures are released.
            DisposeFrameItems();
            LoadFrame(framePath + "/");

            UpdateFrame();

            IsUpdateLayoutInDraw = true;

        }

        /// <summary>
        /// Each field is checked and nulled, so this can run before any frame was loaded and again
        /// from Unload without touching an already released texture.
        /// </summary>
        private void DisposeFrameItems()
        {

            if (tex2d_l_t != null)
            {
                tex2d_l_t.Dispose();
                tex2d_l_t = null;
            }
            if (tex2d_l_b != null)
            {
                tex2d_l_b.Dispose();
                tex2d_l_b = null;
            }
            if (tex2d_r_t != null)
            {
                tex2d_r_t.Dispose();
                tex2d_r_t = null;
            }
            if (tex2d_r_b != null)
            {
                tex2d_r_b.Dispose();
                tex2d_r_b = null;
            }
            if (tex2d_l != null)
            {
                tex2d_l.Dispose();
                tex2d_l = null;
            }
            if (tex2d_r != null)
            {
                tex2d_r.Dispose();
                tex2d_r = null;
            }
            if (tex2d_t != null)
            {
                tex2d_t.Dispose();
                tex2d_t = null;
            }
            if (tex2d_b != null)
            {
                tex2d_b.Dispose();
                tex2d_b = null;
            }

        }

        /// <summary>
        /// The path must end with a separator, and the folder must contain all eight piece images,
        /// because UpdateFrame draws every one of them.
        /// </summary>
        private void LoadFrame(string path)
        {
            XnaHelper.LoadTexture(out tex2d_l_t, path + "l-t.png");
            XnaHelper.LoadTexture(out tex2d_l_b, path + "l-b.png");
            XnaHelper.LoadTexture(out tex2d_r_t, path + "r-t.png");
            XnaHelper.LoadTexture(out tex2d_r_b, path + "r-b.png");
            XnaHelper.LoadTexture(out tex2d_l, path + "l.png");
            XnaHelper.LoadTexture(out tex2d_r, path + "r.png");
            XnaHelper.LoadTexture(out tex2d_t, path + "t.png");
            XnaHelper.LoadTexture(out tex2d_b, path + "b.png");
        }

        /// <summary>
        /// Clears the flag first so Update's selection polling resumes. It rebuilds the list for
        /// the newly selected group with that group's remembered index, then loads that frame; with
        /// no remembered index the handler returns early and the old frame stays.
        /// </summary>
        private void ReloadFrames()
        {

            IsReloadFrames = false;

            var SymbolText = new string[LstTexturePaths[SwitchFilterGroupSelectedIndex].Length];

            for (var i = 0; i < SymbolText.Length; i++)
            {
                SymbolText[i] = "";
            }

            ListViewTextures.ReInit(ListViewTextures.GetRectf(), ListViewTextures.ItemSize, SymbolText, GetThumbs(), ListViewSelectedIndexList[SwitchFilterGroupSelectedIndex], true);

            ListViewTextures_SelectedIndexChanged();
        }

        /// <summary>
        /// Only records the choice; the actual reload waits in Update until the switch releases its
        /// touch, so dragging across the switch does not rebuild the list repeatedly.
        /// </summary>
        private void SwitchFrameGroupButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            SwitchFilterGroupSelectedIndex = e.Index;
            IsReloadFrames = true;
        }

        public void Clean()
        {

            if (IsDemo)
            {

                IsDemoFinished = true;

            }
        }

        /// <summary>
        /// Unsubscribing before closing stops a second click during the close animation from
        /// starting it again.
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            CancelButton.Clicked -= CancelButton_Clicked;

            ComponentCloseAnimation();
        }

        /// <summary>
        /// SaveResult writes the framed image into the source before the controls animate away.
        /// </summary>
        private void OkButton_Clicked(object sender, EventArgs e)
        {

            SaveResult();

            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
        }

        /// <summary>
        /// Animations advance even while disposing so the close and fade can finish. Resize, group
        /// reload and selection polling follow, and touch handling runs only when the shared touch
        /// collection has a new index.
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

            // Each step of an animated resize is applied as an immediate resize.
            if (V4AnimationForResize.IsAnimation)
            {
                var temp = V4AnimationForResize.Update(gameTime);
                ReSize(new Rectanglef(temp.X, temp.Y, temp.Z, temp.W));
            }

            if (!SwitchFrameGroupButtons.IsTouchCaptured && IsReloadFrames)
            {
                ReloadFrames();
            }

            // Polls the list: when its index no longer matches the remembered one for the current
            // group, the new frame is loaded.
            if (!IsReloadFrames && ListViewSelectedIndexList[SwitchFilterGroupSelectedIndex] != ListViewTextures.SelectedIndex)
            {
                ListViewTextures_SelectedIndexChanged();
            }

            // Returns without touch handling when no new collection has arrived since the last
            // Update.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }


            TCollection = LoaddedEffects.TCollection;

            // With no touches, both capture and the multi-touch flag reset, ready for the next
            // gesture.
            if (TCollection.Count == 0)
            {
                IsTouchCaptured = false;
                IsMultiTouchStarted = false;
            }
            else if (TCollection.Count > 1)
            {
                IsMultiTouchStarted = true;
            }

            // Stops here when there are no touches, touch is disabled, or an uncaptured touch
            // starts outside the image area; once captured, a touch is still tracked after it
            // leaves the area.
            if (TCollection.Count == 0 || IsDontTouch || (!IsTouchCaptured && !ImageBgRectf.Contains(TCollection[0].Position)))
            {
                return;
            }




            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();

            // A touch with no previous location has just started; it captures only when the
            // before/after button is not holding it.
            var touchOnPressed = !TouchLoc.TryGetPreviousLocation(out PrevLoc) && !BtnBeforeAfter.IsTouchCaptured;
            var touchOnReleased = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;
            // Counts as a move only while captured and when the previous state was pressed or
            // moved.
            var touchOnMoved = !touchOnPressed && !touchOnReleased && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Moved || PrevLoc.State == TouchLocationState.Pressed);


            if (touchOnPressed)
            {
                IsTouchCaptured = true;
            }

            if (touchOnReleased)
            {
                IsTouchCaptured = false;
            }

            // After a multi-touch start this runs on every new collection, so pinching continues
            // even when the single-touch move test fails.
            if (touchOnMoved || IsMultiTouchStarted)
            {
                HandleInput();
            }

            base.Update(gameTime);

        }

        /// <summary>
        /// Turns the first one or two moving touches into pan or pinch steps on SpritePos and
        /// SpriteScale, then clamps the position. Two moving touches give a pinch from touches 0
        /// and 1; exactly one gives a drag that always reads touch 0. Any other count, or a missing
        /// previous location, does nothing.
        /// </summary>
        private void HandleInput()
        {

            var myTouchColection = LoaddedEffects.TCollection;

            TouchLocation prevLocation, loc2;
            var a = Vector2.Zero;
            var b = Vector2.Zero;
            var moveA = Vector2.Zero;
            var moveB = Vector2.Zero;
            var bGestureReceived = false;

            GestureType GestureReceived = GestureType.None;

            var countOfMoved = 0;

            for (var i = 0; i < myTouchColection.Count; i++)
            {
                if (myTouchColection[i].State == TouchLocationState.Moved)
                {
                    countOfMoved++;
                }
            }

            if (countOfMoved == 2)
            {

                var gotPrevLocZero = myTouchColection[0].TryGetPreviousLocation(out prevLocation);
                var gotPrevLocOne = myTouchColection[1].TryGetPreviousLocation(out loc2);

                if (gotPrevLocZero && gotPrevLocOne)
                {
                    a = myTouchColection[0].Position;
                    b = myTouchColection[1].Position;
                    moveA = a - prevLocation.Position;
                    moveB = b - loc2.Position;
                    bGestureReceived = true;
                    GestureReceived = GestureType.Pinch;
                }

            }
            else if (countOfMoved == 1)
            {

                var gotPrevLocZero = myTouchColection[0].TryGetPreviousLocation(out prevLocation);

                if (gotPrevLocZero)
                {
                    a = myTouchColection[0].Position;
                    moveA = a - prevLocation.Position;
                    bGestureReceived = true;
                    GestureReceived = GestureType.FreeDrag;
                }
            }

            if (bGestureReceived)
            {

                switch (GestureReceived)
                {

                    case GestureType.FreeDrag:

                        // Drags after a pinch are ignored until all fingers lift, so a finger left
                        // over from the pinch does not pan.
                        if (!IsMultiTouchStarted)
                        {
                            SpritePos += moveA;
                        }

                        break;

                    case GestureType.Pinch:

                        var min = SpriteScale;

                        // Touch points are shifted into Rectf-relative coordinates before the
                        // pinch maths.
                        var temp50 = new Vector2(-Rectf.X, -Rectf.Y);

                        ScaleFactor = PinchZoom.GetScaleFactor(a + temp50, b + temp50, moveA, moveB);

                        // Zoom is clamped to [MinScale, MinScale * MaxScale] by snapping
                        // SpriteScale and neutralizing the factor. With MinScale 0.5, SpriteScale
                        // 0.55 and factor 0.8 the result 0.44 is too small, so SpriteScale becomes
                        // 0.5 and the factor 1.
                        if (SpriteScale * ScaleFactor < MinScale)
                        {
                            SpriteScale = MinScale;
                            ScaleFactor = 1;
                        }
                        else if (SpriteScale * ScaleFactor > (MinScale * MaxScale))
                        {
                            SpriteScale = (MinScale * MaxScale);
                            ScaleFactor = 1;
                        }

                        // The translation is computed with the already clamped factor and before
                        // SpriteScale changes, so both use the same step.
                        var translation = PinchZoom.GetTranslationDelta(a + temp50, b + temp50, moveA, moveB, SpritePos, ScaleFactor);

                        SpriteScale *= ScaleFactor;
                        SpritePos += translation;

                        break;
                }

                // Keeps the image within the rules of CheckDrawableArea after every pan or zoom
                // step, and marks the preview dirty.
                CheckDrawableArea();

            }
        }

        /// <summary>
        /// Clamps each axis separately, and only the first matching rule per axis applies. When the
        /// image fits along an axis, it is kept inside the area; when it is larger, its edges are
        /// kept outside so no gap shows. Example, view 1000 wide and image 2000 wide (fit 0.5): at
        /// scale 0.75 an X of -600 leaves the right edge at 900, so X shifts by 100 to -500. At
        /// scale 0.4 an X of 300 puts the right edge at 1100, so X shifts to 200.
        /// </summary>
        private void CheckDrawableArea()
        {

            var sourceSpriteWidth = SpritePos.X + Text2DSource.Width * SpriteScale;

            if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (sourceSpriteWidth > ImageBgRectf.Width && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X += ImageBgRectf.Width - (sourceSpriteWidth);
            }
            else if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (sourceSpriteWidth < ImageBgRectf.Width && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X += ((float)ImageBgRectf.Width - (sourceSpriteWidth));
            }

            var sourceSpriteHeight = SpritePos.Y + Text2DSource.Height * SpriteScale;

            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (sourceSpriteHeight > ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y += ((float)ImageBgRectf.Height - (sourceSpriteHeight));
            }
            else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (sourceSpriteHeight < ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y += ((float)ImageBgRectf.Height - (sourceSpriteHeight));
            }

            // Any clamp pass may have moved the image, so the composite is redrawn.
            IsUpdateLayoutInDraw = true;

        }

        /// <summary>
        /// Computes the fit scale and per-axis fill scales for an image in a view. Example: a
        /// 2000x1000 image in a 1000x800 view gives width 0.5 and height 0.8, so MinScale 0.5, a
        /// fitted size of 1000x500 and a centred position of (0, 150). The position is recentred
        /// even when update is false, and only SpriteScale is left unchanged then.
        /// </summary>
        private void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
        {

            float width = imageSize.Width;
            float height = imageSize.Height;
            float viewWidth = rectf.Width;
            float viewHeight = rectf.Height;

            MinScale = 0;

            MinScale = Math.Min((float)viewWidth / width, (float)viewHeight / height);

            FullScreenScaleWidth = (float)viewWidth / width;
            FullScreenScaleHeight = (float)viewHeight / height;

            FullScreenScaledWidth = MinScale * width;
            FullScreenScaledHeight = MinScale * height;

            if (update)
            {
                SpriteScale = MinScale;
            }

            SpritePos = new Vector2((viewWidth - FullScreenScaledWidth) / 2, (viewHeight - FullScreenScaledHeight) / 2);

        }

        /// <summary>
        /// Draw is skipped when the component is disabled, not only when it is hidden. The
        /// composite is rebuilt here because rebuilding switches render targets, which must happen
        /// before this SpriteBatch begins.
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
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            }

            // With Immediate sorting, the effect pass applied after Begin is used by the following
            // Draw, which is how the fade effect reaches the composite.
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
            }

            // Drawn unscaled at the preview's top-left, because RT2dControl already matches the
            // area's pixel size.
            SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0f);

            SBatch.End();

           base.Draw(gameTime);

        }

        /// <summary>
        /// Renders the preview: the source at SpritePos and SpriteScale, then the frame overlay
        /// with the same transform so the two line up, since RT2dFrame has the source's size. The
        /// overlay is left out while the before/after button is held, and the target is reset to
        /// the back buffer at the end.
        /// </summary>
        private void UpdateLayout()
        {

            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

                SBatch.Draw(Text2DSource, SpritePos, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);

            if (!BtnBeforeAfter.IsTouchCaptured && RT2dFrame != null)
            {
                SBatch.Draw(RT2dFrame, SpritePos, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);
            }
            
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

        }

        /// <summary>
        /// Composes the selected frame into RT2dFrame at source resolution, so all eight pieces
        /// must be loaded. Corners are drawn at scale, the shorter source side divided by 1800,
        /// e.g. 2400 / 1800 = 1.33 for a 3600x2400 image. Each edge between two corners is filled
        /// with tiles stretched so a whole number of them covers it exactly, or with one stretched
        /// tile when scaleTile is set.
        /// </summary>
        void UpdateFrame(bool scaleTile = false)
        {

            if (RT2dFrame == null)
            {
                RT2dFrame = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height);
            }

            GraphicsDevice.SetRenderTarget(RT2dFrame);

            // Cleared to transparent so only the frame pieces cover the source when overlaid.
            GraphicsDevice.Clear(Color.Transparent);

            float scale = 0;

            var sqrtSize = 1800f;

            if (Text2DSource.Width > Text2DSource.Height)
            {
                scale = (float)Text2DSource.Height / sqrtSize;
            }
            else
            {
                scale = (float)Text2DSource.Width / sqrtSize;
            }

            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            SBatch.Draw(tex2d_l_t, new Vector2(0, 0), null, Color.White, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);

            SBatch.Draw(tex2d_l_b, new Vector2(0, Text2DSource.Height - (tex2d_l_b.Height * scale)), null, Color.White, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);

            SBatch.Draw(tex2d_r_t, new Vector2(Text2DSource.Width - (tex2d_r_t.Width * scale), 0), null, Color.White, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);

            SBatch.Draw(tex2d_r_b, new Vector2(Text2DSource.Width - (tex2d_r_b.Width * scale), Text2DSource.Height - (tex2d_r_b.Height * scale)), null, Color.White, 0, new Vector2(0, 0), scale, SpriteEffects.None, 0);


            //top

            var top_width = Text2DSource.Width - (tex2d_l_t.Width * scale) - (tex2d_r_t.Width * scale);

            // count is the whole number of tiles that fit; scalar is the exact ratio. sizeY is the
            // scale along the edge that makes count tiles fill it exactly. For a 1000 wide edge
            // and 300 wide scaled tiles, scalar is 3.33 and count 3, so each tile is stretched to
            // 333.3.
            int count = (int)(top_width / (tex2d_t.Width * scale));
            float scalar = top_width / (tex2d_t.Width * scale);

            var X = (tex2d_l_t.Width * scale);
            var sizeY = scale / (count / scalar);

            // Rounds to the nearest tile count, but at least one. With scalar 3.6, count becomes 4
            // and each tile shrinks to 270 so four still cover 1080.
            if (scalar > count + 0.5f || count == 0)
            {
                count++;
                sizeY = scale / (count / scalar);
            }

            if (!scaleTile)
            {
                for (var i = 0; i < count; i++)
                {
                    // Tiles are laid edge to edge at their stretched width, keeping the corner
                    // scale across the edge.
                    SBatch.Draw(tex2d_t, new Vector2(X + ((tex2d_t.Width * sizeY) * i), 0), null, Color.White, 0,
                   new Vector2(0, 0), new Vector2(sizeY, scale), SpriteEffects.None, 0);
                }
            }
            else
            {
                // One tile stretched by scalar * scale spans exactly from corner to corner.
                SBatch.Draw(tex2d_t, new Vector2(X, 0), null, Color.White, 0,
                  new Vector2(0, 0), new Vector2(scalar * scale, scale), SpriteEffects.None, 0);
            }

            //bottom

            var bot_width = Text2DSource.Width - (tex2d_l_b.Width * scale) - (tex2d_r_b.Width * scale);

            // Same fitting as the top edge, measured between the bottom corners and placed against
            // the bottom of the image.
            count = (int)(bot_width / (tex2d_b.Width * scale));
            scalar = bot_width / (tex2d_b.Width * scale);

            X = (tex2d_l_b.Width * scale);
            sizeY = scale / (count / scalar);

            if (scalar > count + 0.5f || count == 0)
            {
                count++;
                sizeY = scale / (count / scalar);
            }

            if (!scaleTile)
            {

                for (var i = 0; i < count; i++)
                {
                    SBatch.Draw(tex2d_b, new Vector2(X + ((tex2d_b.Width * sizeY) * i), Text2DSource.Height - (tex2d_b.Height * scale)), null, Color.White, 0,
                     new Vector2(0, 0), new Vector2(sizeY, scale), SpriteEffects.None, 0);
                }
            }
            else
            {
                SBatch.Draw(tex2d_b, new Vector2(X, Text2DSource.Height - (tex2d_b.Height * scale)), null, Color.White, 0,
                     new Vector2(0, 0), new Vector2(scalar * scale, scale), SpriteEffects.None, 0);
            }

            //left

            var left_height = Text2DSource.Height - (tex2d_l_t.Height * scale) - (tex2d_l_b.Height * scale);

            // Vertical version of the edge fitting, between the left corners; tiles stretch in
            // height instead of width.
            count = (int)(left_height / (tex2d_l.Height * scale));
            scalar = left_height / (tex2d_l.Height * scale);

            var Y = (tex2d_l_t.Height * scale);
            sizeY = scale / (count / scalar);

            if (scalar > count + 0.5f || count == 0)
            {
                count++;
                sizeY = scale / (count / scalar);
            }

            if (!scaleTile)
            {
                for (var i = 0; i < count; i++)
                {
                    SBatch.Draw(tex2d_l, new Vector2(0, Y + ((tex2d_l.Height * sizeY) * i)), null, Color.White, 0,
                       new Vector2(0, 0), new Vector2(scale, sizeY), SpriteEffects.None, 0);
                }
            }
            else
            {
                SBatch.Draw(tex2d_l, new Vector2(0, Y), null, Color.White, 0,
                       new Vector2(0, 0), new Vector2(scale, scalar * scale), SpriteEffects.None, 0);
            }


            //right

            var right_height = Text2DSource.Height - (tex2d_r_t.Height * scale) - (tex2d_r_b.Height * scale);

            // Same vertical fitting for the right edge, placed against the right side of the
            // image.
            count = (int)(right_height / (tex2d_r.Height * scale));
            scalar = right_height / (tex2d_r.Height * scale);

            Y = (tex2d_r_t.Height * scale);
            sizeY = scale / (count / scalar);

            if (scalar > count + 0.5f || count == 0)
            {
                count++;
                sizeY = scale / (count / scalar);
            }

            if (!scaleTile)
            {
                for (var i = 0; i < count; i++)
                {
                    SBatch.Draw(tex2d_r, new Vector2(Text2DSource.Width - (tex2d_r.Width * scale), Y + ((tex2d_r.Height * sizeY) * i)), null, Color.White, 0,
                     new Vector2(0, 0), new Vector2(scale, sizeY), SpriteEffects.None, 0);
                }
            }
            else
            {
                SBatch.Draw(tex2d_r, new Vector2(Text2DSource.Width - (tex2d_r.Width * scale), Y), null, Color.White, 0,
                     new Vector2(0, 0), new Vector2(scale, scalar * scale), SpriteEffects.None, 0);
            }

            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

        }

        /// <summary>
        /// Cuts the current group's thumb.png atlas into grid cells, row by row, and stops after
        /// the group's cell count. Each cell is copied into its own render target and the atlas is
        /// disposed afterwards. This class keeps no reference to the returned targets.
        /// </summary>
        List<Texture2D> GetThumbs()
        {

            List<Texture2D> tlist = new List<Texture2D>();

            int CountX = LstFrameThumbSizes[SwitchFilterGroupSelectedIndex].Item1;
            int CountY = LstFrameThumbSizes[SwitchFilterGroupSelectedIndex].Item2;
            int Count = LstFrameThumbSizes[SwitchFilterGroupSelectedIndex].Item3;

            Texture2D tex2d = null;

            XnaHelper.LoadTexture(out tex2d, TexturesDirs[SwitchFilterGroupSelectedIndex] + "/thumb.png");

            // Integer cell size; a 600x500 atlas with 6 columns and 5 rows gives 100x100 cells,
            // and any remainder pixels are ignored.
            int wDevide = (int)(tex2d.Width / CountX);
            int hDevide = (int)(tex2d.Height / CountY);

            int c = 0;

            for (int i = 0; i < CountY; i++)
            {
                for (int j = 0; j < CountX; j++)
                {

                    // The break leaves only the inner loop, but every later row breaks at once too
                    // because c stays equal to Count.
                    if (c == Count)
                    {
                        break;
                    }

                    RenderTarget2D t = XnaHelper.CreateRenderTarget(GraphicsDevice, wDevide, hDevide);
                    GraphicsDevice.SetRenderTarget(t);
                    GraphicsDevice.Clear(Color.Transparent);

                    SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

                    // Drawing the atlas at a negative offset puts cell (j, i) at the target's
                    // origin and clips the rest; cell (2, 1) at 100 pixels is drawn at (-200,
                    // -100).
                    SBatch.Draw(tex2d, new Vector2(-j * wDevide, -i * hDevide), Color.White);

                    SBatch.End();

                    tlist.Add(t);

                    c++;
                }
            }

            GraphicsDevice.SetRenderTarget(null);

            tex2d.Dispose();
            tex2d = null;

            return tlist;

        }

        /// <summary>
        /// Merges the source and the current frame at full source size, ignoring pan and zoom, then
        /// copies the result back into the source. A temporary target is needed because the source
        /// cannot be drawn into itself. The source must actually be a RenderTarget2D, or the cast
        /// throws InvalidCastException.
        /// </summary>
        public void SaveResult()
        {

            var screenSize = new Sizef(Text2DSource.Width, Text2DSource.Height);

            RenderTarget2D tempT2D = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)screenSize.Width, (int)screenSize.Height);
            GraphicsDevice.SetRenderTarget(tempT2D);
            GraphicsDevice.Clear(Color.Transparent);


            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            SBatch.Draw(Text2DSource, new Rectangle(0, 0, (int)screenSize.Width, (int)screenSize.Height), Color.White);

            // Without a selected frame the copy reproduces the source unchanged.
            if (RT2dFrame != null)
            {
                SBatch.Draw(RT2dFrame, new Rectangle(0, 0, (int)screenSize.Width, (int)screenSize.Height), Color.White);
            }

            SBatch.End();

            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            SBatch.Draw(tempT2D, Vector2.Zero, Color.White);

            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
            // The temporary target is released once its contents are copied back.
            tempT2D.Dispose();
            tempT2D = null;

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
        /// Hides the component and removes it from Game.Components so Update and Draw stop, unloads
        /// its animations and disposes every texture it owns. LoadContent must have run first,
        /// since RT2dControl and the 1x1 textures are disposed without null checks. The source is
        /// disposed only when IsDisposeSourceAfterUnload is set, and child controls are not touched
        /// here.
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
           
            DisposeFrameItems();

            RT2dControl.Dispose();
            RT2dControl = null;
 
            Text2DPoint.Dispose();
            Text2DPoint = null;

            if (RT2dFrame != null)
            {
                RT2dFrame.Dispose();
                RT2dFrame = null;
            }

            if (IsDisposeSourceAfterUnload)
            {
                Text2DSource.Dispose();
                Text2DSource = null;
            }

            Text2DFade.Dispose();
            Text2DFade = null;

            // GameComponent.Dispose finishes the teardown after the owned resources are released.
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
