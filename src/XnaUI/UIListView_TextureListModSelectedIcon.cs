/*
 * Shows a horizontally scrolling strip of items, each an icon texture with a title, as an XNA game
 * component that renders into offscreen render targets and composites them each frame. LoadContent
 * measures the layout, loads one texture per path, computes the scroll range
 * MinTransformX..MaxTransformX, pre-renders the backgrounds and creates the animations, so it must
 * run before ReInit, ReSize, Update or Draw. Update advances the scroll, loading, icon-rotation
 * and whole-component animations, then reads the shared touch snapshot from LoaddedEffects and
 * routes it through DragStarted, Drag and DragCompleted, with tap hit-testing in Zero mode. In
 * Center mode a fling or release ends by snapping the nearest item to the middle through
 * SelectNearValue and TAnimation_Finished. Draw rebuilds the item strip only when
 * IsRenderListItems is set, and Unload releases every resource and removes the component from the
 * game.
 */
using System;
using System.Collections.Generic;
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
    /// Transform.X is the horizontal scroll offset of item 0 inside RT2dItems, and item i is drawn
    /// at Transform.X + i * (ItemSize.Width + ItemLeftMargin); most methods below read or move that
    /// one value.
    /// </summary>
    public class UIListView_TextureListModSelectedIcon : DrawableGameComponent
    {
        /// <summary>
        /// Fetched from Game.Services in LoadContent and shared by every draw helper.
        /// </summary>
        private SpriteBatch SBatch;

        /// <summary>
        /// RT2dControl holds the whole control's background, RT2dItems the padded inner area with
        /// the items, and RT2dItemBg a single rounded item background used when ItemBorderMode is
        /// not Full.
        /// </summary>
        private RenderTarget2D
            RT2dControl,
            RT2dItems,
            RT2dItemBg;

        private TexturesMap TextureMap;
        /// <summary>
        /// Text2dPoint is a 1x1 white texture stretched and tinted for solid rectangles;
        /// Text2dRotate is drawn over the selected item and turned by IconRotation.
        /// </summary>
        private Texture2D Text2dPoint, Text2dRotate;

        private Effect
            EffCornerRadiusImage,
            EffFastBlur;

        private SpriteFont Font;

        /// <summary>
        /// True only when the items do not all fit in the width; it gates the scroll thumb in Draw.
        /// </summary>
        private bool IsSliderNeeded;

        /// <summary>
        /// Width of the scroll thumb, proportional to the visible fraction of the list.
        /// </summary>
        private float ThumbSize;

        /// <summary>
        /// Drives IconRotation, the angle of the overlay on the selected item.
        /// </summary>
        private FloatAnimation RAnimation;
        private float IconRotation;

        public List<Texture2D> LstTextures { get; private set; }
        private List<string> LstTexturesPath;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public List<string> LstTitles { get; private set; }

        /// <summary>
        /// Item highlighted while a finger is down in Zero mode; -1 means none.
        /// </summary>
        private int SelectingIndex = -1;
        /// <summary>
        /// Set after a fling starts, so that the end of that scroll animation triggers a snap to
        /// the nearest item.
        /// </summary>
        private bool IsSelectNearValue = false;

        public bool IsTouchCaptured { get; private set; }
        /// <summary>
        /// X movement of the most recent drag step, used on release as the fling speed.
        /// </summary>
        private float LastDragDistance;

        /// <summary>
        /// Allowed range of Transform.X: MinTransformX is the largest value (start of the list in
        /// view), MaxTransformX the most negative (end of the list in view); drags and animation
        /// targets are clamped to it.
        /// </summary>
        private float MinTransformX;
        private float MaxTransformX;

        /// <summary>
        /// Dirty flag: when set, the next Draw re-renders RT2dItems.
        /// </summary>
        private bool IsRenderListItems = true;

        private Vector2 DragStartPos;
        private Vector2 DragEndPos;
        /// <summary>
        /// Total finger travel for the current touch; a release counts as a tap only while it stays
        /// below SliderMoventmentClickTolerance.
        /// </summary>
        private float ClickDistance = 0;

        private TouchCollection TCollection;
        private TouchLocation TouchLoc;
        private TouchLocation PrevLoc;

        /// <summary>
        /// X is the scroll offset; Y is the vertical offset driven by LoadingAnimation for the
        /// slide-in and slide-out.
        /// </summary>
        private Vector2 Transform = Vector2.Zero;

        public FloatAnimation TAnimation { get; private set; }
        public FloatAnimation LoadingAnimation { get; private set; }

        private float
            AnimationMinDistance = PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.AnimationMinDistance * PlatformSpec.Scale),
            AnimationNearMinDistance = PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.AnimationNearMinDistance * PlatformSpec.Scale),
            SliderMoventmentClickTolerance = PlatformSpec.ClickTolerance;

        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }

        private Vector2
            RT2dControlLocation,
            RT2dItemsLocation,
            ItemSizeOrigin,
            ItemSizeV;

        /// <summary>
        /// ItemSizeWidth_ItemLeftMargin is the pitch of one item; ItemRatio is the part of that
        /// pitch the item itself covers, e.g. width 80 and margin 20 give 80 / 100 = 0.8, and
        /// ItemRatioOrigin is half of it.
        /// </summary>
        private float
            ItemSizeWidth_ItemLeftMargin,
            ItemRatio,
            ItemRatioOrigin;

        private Vector2
            ItemsRectfSizeOrigin;

        public int SelectedIndex { get; private set; }
        public float Value { get; private set; }

        /// <summary>
        /// Measured in LoadContent and ReInit to derive TextScale, so that this string drawn at
        /// TextScale is exactly ItemSize.Width wide.
        /// </summary>
        public string FullText = "-111110-";
        private float
            TextScale;

        /// <summary>
        /// Index of the middle item, e.g. 5 titles give 2 and 4 titles give 1.5.
        /// </summary>
        private float LstTitlesCountCenter;

        /// <summary>
        /// Negative left padding; subtracting it in the hit tests turns control-relative touch X
        /// into item-area-relative X.
        /// </summary>
        private Vector2 _Padding;

        /// <summary>
        /// Number of item pitches that fit the inner width, fractional, e.g. inner width 380 and
        /// pitch 100 give 3.8.
        /// </summary>
        private float Endf;

        public bool IsUnselectItemIsPointOutSide = false;
        public bool AnimationBlurEffect = false;

        private bool _IsDontTouch = false;

        /// <summary>
        /// TextCenter is a divisor for the text's vertical centre, placed at ItemSize.Height /
        /// TextCenter, so 2 centres it. IconScale multiplies the fitted icon size, and
        /// MaxDuralation is the default length of the scroll and loading animations.
        /// </summary>
        public float
            TextCenter,
            IconCenter,

            IconScale,
            BorderThickness,
            MaxDuralation;

        public Color
            ItemBgColor,
            BorderColor,
            ItemSelectedBgColor,
            ControlBgColor,
            TextColor;

        public float ItemLeftMargin;
        public Margin Padding;
        public Sizef ItemSize;

        public float ItemsCornerRadius;

        public ItemBorderModes ItemBorderMode;

        public SliderSelectModes SliderSelectMode;
        public SliderTransformModes SliderTransformMode;

        /// <summary>
        /// Applied to the whole sprite batch in Draw while IsComponentAnimation is true.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation = false;

        private Vector2Animation TransformAnimationComp;
        private FloatAnimation ScaleAnimationComp;

        private bool IsHide = false;

        /// <summary>
        /// Last seen LoaddedEffects.TCollectionIndex; a touch snapshot is processed only once, when
        /// this index changes.
        /// </summary>
        private int TCollectionIndex = -1;

        private bool IsDispose = false;

        /// <summary>
        /// Separate from the component's Enabled: records whether the last loading animation was a
        /// show or a hide, and LoadingAnimation_Finished reads it to hide the component.
        /// </summary>
        private bool isEnabled;
        private bool IsUnload = false;

        /// <summary>
        /// Once true, SetMatrixAnimation ignores further calls and Update skips everything except
        /// the component animation.
        /// </summary>
        public bool IsDisposing { get; private set; }

        /// <summary>
        /// Setting this to true drops any touch capture, so a drag in progress stops without
        /// DragCompleted running.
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

        /// <summary>
        /// rect is given in unscaled units and is multiplied by PlatformSpec.Scale; the textures
        /// themselves are only loaded in LoadContent.
        /// </summary>
        public UIListView_TextureListModSelectedIcon(Game game, Rectanglef rect, List<string> lstTitles, List<string> lstTexturesPath, int selectedIndex) : base(game)
        {
            Rectf = rect.Scale(PlatformSpec.Scale);
            LstTitles = lstTitles;
            LstTexturesPath = lstTexturesPath;
            SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Same as the other constructor, but LoadContent takes the textures from textureMap and
        /// then unloads the map.
        /// </summary>
        public UIListView_TextureListModSelectedIcon(Game game, Rectanglef rect, TexturesMap textureMap, List<string> lstTitles, List<string> lstTexturesPath, int selectedIndex) : base(game)
        {
            TextureMap = textureMap;
            Rectf = rect.Scale(PlatformSpec.Scale);
            LstTitles = lstTitles;
            LstTexturesPath = lstTexturesPath;
            SelectedIndex = selectedIndex;
        }

        public override void Initialize()
        {
            base.Initialize();

        }

        /// <summary>
        /// Builds all layout values, textures, render targets and animations, then starts the
        /// animated scroll to SelectedIndex.
        /// </summary>
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)(Game.Services.GetService(typeof(SpriteBatch)));

            // Pitch and visible item count; e.g. width 400, padding 10 + 10 and pitch 100 give
            // Endf = 380 / 100 = 3.8.
            ItemSizeWidth_ItemLeftMargin = ItemSize.Width + ItemLeftMargin;
            Endf = (Rectf.Width - (Padding.Left + Padding.Right)) / ItemSizeWidth_ItemLeftMargin;

            var tempRect = Rectf.Scale(1.0f / PlatformSpec.Scale);

            // ThumbSize = width * Endf / count, e.g. 400 * 3.8 / 10 = 152. When every item fits,
            // count <= Endf and the thumb is at least the full width, so no slider is drawn; with
            // zero titles the float division gives infinity, which also turns the slider off.
            ThumbSize = Rectf.Width / (LstTitles.Count / Endf);

            if (ThumbSize >= Rectf.Width)
            {
                IsSliderNeeded = false;
            }
            else
            {
                IsSliderNeeded = true;
            }

            ItemSizeWidth_ItemLeftMargin = ItemSize.Width + ItemLeftMargin;
            Endf = (Rectf.Width - (Padding.Left + Padding.Right)) / ItemSizeWidth_ItemLeftMargin;

            // The item target excludes the padding, matching ItemsRectf.
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)(Rectf.Width - (Padding.Left + Padding.Right)), (int)(Rectf.Height - (Padding.Top + Padding.Bottom)));
            RT2dItemBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height);

            XnaHelper.LoadTexture(out Text2dRotate, "Content/ComponentIcons/Right.png", true);

            // One opaque white pixel, so any tint passed to Draw gives that solid colour.
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData<int>(new int[] { unchecked((int)0xFFFFFFFF) });

            EffCornerRadiusImage = LoaddedEffects.CornerRadiusImage;
            EffFastBlur = LoaddedEffects.FastBlur;

            // Two-pass text fit: measure with Font9 to estimate the scale, pick a font near the
            // scaled height, then re-measure with that font so TextScale maps the string exactly
            // onto ItemSize.Width.
            var fontScale = LoaddedEffects.Font9.MeasureString(FullText);

            TextScale = ItemSize.Width / fontScale.X;
            Font = LoaddedEffects.GetFont(fontScale.Y * TextScale);

            fontScale = Font.MeasureString(FullText);
            TextScale = ItemSize.Width / fontScale.X;

            LstTextures = new List<Texture2D>();
            // Textures are stored in path order and DrawListItem indexes them by title index, so
            // the path list must cover every title that is drawn.
            for (int i = 0; i < LstTexturesPath.Count; i++)
            {
                Texture2D tempTexture = null;
                if (TextureMap != null)
                {
                    TextureMap.GetTexture(out tempTexture, LstTexturesPath[i]);
                }
                else
                {
                    XnaHelper.LoadTexture(out tempTexture, LstTexturesPath[i], true);
                }

                LstTextures.Add(tempTexture);
            }

            // The map is unloaded and dropped once every texture has been fetched from it.
            if (TextureMap != null)
            {
                TextureMap.Unload();
                TextureMap = null;
            }

            // Inner item area in screen coordinates; touches outside it are ignored unless a drag
            // is already captured.
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            ItemSizeV = new Vector2(ItemSize.Width, ItemSize.Height);
            ItemSizeOrigin = new Vector2(ItemSize.Width / 2.0f, ItemSize.Height / 2.0f);

            ItemRatio = ItemSize.Width / ItemSizeWidth_ItemLeftMargin;
            ItemRatioOrigin = ItemRatio / 2.0f;

            ItemsRectfSizeOrigin = new Vector2(ItemsRectf.Width / 2.0f, ItemsRectf.Height / 2.0f);

            LstTitlesCountCenter = (LstTitles.Count - 1) / 2.0f;

            _Padding = new Vector2(-Padding.Left, 0);

            // Zero mode lays items from the left edge. Example: 10 items, pitch 100, inner width
            // 380 gives Min = 20 and Max = -1000 + 380 = -620. If the strip is narrower than the
            // view, Max is raised to Min so the list cannot scroll.
            if (SliderTransformMode == SliderTransformModes.Zero)
            {
                MinTransformX = ItemLeftMargin + 0;

                MaxTransformX = -(LstTitles.Count * ItemSize.Width + (LstTitles.Count * ItemLeftMargin)) + ItemsRectf.Width;

                if (MaxTransformX > MinTransformX)
                {
                    MaxTransformX = MinTransformX;
                }

                // The start offset is the selected item's position moved a further two inner
                // widths left (selection in the first half) or right (second half); the animated
                // SelectValue at the end then slides the strip in from there.
                var xx = ItemSizeWidth_ItemLeftMargin * SelectedIndex;

                var xxx = MinTransformX - xx;

                if ((LstTitles.Count / 2.0f) > SelectedIndex)
                {
                    xxx -= ItemsRectf.Width * 2;
                }
                else
                {
                    xxx += ItemsRectf.Width * 2;
                }

                Transform.X = xxx;
            }
            else
            {
                // Center mode: Min puts item 0's centre at the middle of the view and Max does the
                // same for the last item. Example: inner 380, item 80, margin 20, 10 items: temp =
                // 980, Min = 190 - 40 = 150, Max = -980 + 190 + 40 = -750, and item 9 sits at -750
                // + 900 = 150.
                MinTransformX = ItemsRectf.Width / 2 - ItemSizeOrigin.X;

                var temp = LstTitles.Count * ItemSize.Width + (LstTitles.Count * ItemLeftMargin);
                temp -= ItemLeftMargin;

                MaxTransformX = -(temp) + ItemsRectf.Width / 2 + ItemSizeOrigin.X;

                var xx = ItemSizeWidth_ItemLeftMargin * SelectedIndex;

                var xxx = MinTransformX - xx;

                if ((LstTitles.Count / 2.0f) > SelectedIndex)
                {
                    xxx -= ItemsRectf.Width * 2;
                }
                else
                {
                    xxx += ItemsRectf.Width * 2;
                }

                Transform.X = xxx;
            }

            // The animations are created only here; Update, Draw, ReInit and Unload use them
            // without null checks.
            TAnimation = new FloatAnimation();
            TAnimation.Finished += TAnimation_Finished;

            LoadingAnimation = new FloatAnimation();
            LoadingAnimation.Finished += LoadingAnimation_Finished;

            RAnimation = new FloatAnimation();

            // Both backgrounds are rendered once here and again only in ReInit and ReSize; Draw
            // just blits them.
            base.GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            base.GraphicsDevice.SetRenderTarget(null);

            base.GraphicsDevice.SetRenderTarget(RT2dItemBg);
            DrawItemBg();
            base.GraphicsDevice.SetRenderTarget(null);

            RT2dControlLocation = Rectf.Location;
            RT2dItemsLocation = Rectf.Location + new Vector2(Padding.Left, Padding.Top);

            // Animated, so the strip scrolls from the off-screen start set above to the selected
            // item.
            SelectValue(SelectedIndex, true);

            base.LoadContent();
        }

        /// <summary>
        /// Replaces the titles, textures and geometry of a component that has already loaded. The
        /// render targets are recreated only when the scaled size changes, and the item metrics
        /// only when itemSize differs from the current ItemSize.
        /// </summary>
        public void ReInit(Rectanglef rect, Sizef itemSize, List<string> lstTitles, List<string> lstTexturesPath, int selectedIndex, bool animated, TexturesMap textureMap = null)
        {
            LstTitles = lstTitles;
            LstTexturesPath = lstTexturesPath;
            SelectedIndex = selectedIndex;

            rect = rect.Scale(PlatformSpec.Scale);

            bool recreateRect = rect.X != Rectf.X || rect.Y != Rectf.Y || rect.Width != Rectf.Width || rect.Height != Rectf.Height;
            bool recreateRT = rect.Width != Rectf.Width || rect.Height != Rectf.Height;

            if (recreateRect)
            {
                Rectf = rect;
            }

            if (recreateRT)
            {
                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);

                RT2dItems.Dispose();
                RT2dItems = null;
                RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)(Rectf.Width - (Padding.Left + Padding.Right)), (int)(Rectf.Height - (Padding.Top + Padding.Bottom)));
            }

            // Walks backwards so RemoveAt never shifts an entry that has not been visited yet;
            // each old texture is disposed before the new ones load, and GC.Collect then forces a
            // collection.
            for (int i = LstTextures.Count - 1; i >= 0; i--)
            {
                LstTextures[i].Dispose();
                LstTextures[i] = null;
                LstTextures.RemoveAt(i);
            }

            GC.Collect();

            for (int i = 0; i < LstTexturesPath.Count; i++)
            {
                Texture2D tempTexture = null;
                if (textureMap != null)
                {
                    textureMap.GetTexture(out tempTexture, LstTexturesPath[i]);
                }
                else
                {
                    XnaHelper.LoadTexture(out tempTexture, LstTexturesPath[i], true);
                }

                LstTextures.Add(tempTexture);
            }

            if (textureMap != null)
            {
                textureMap.Unload();
                textureMap = null;
            }

            if (recreateRect)
            {
                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            }

            var ItemSizeChanged = itemSize.Width != ItemSize.Width || itemSize.Height != ItemSize.Height;
            ThumbSize = Rectf.Width / (LstTitles.Count / Endf);

            if (ThumbSize >= Rectf.Width)
            {
                IsSliderNeeded = false;
            }
            else
            {
                IsSliderNeeded = true;
            }

            if (ItemSizeChanged)
            {
                ItemSize = itemSize;

                ItemSizeV = new Vector2(ItemSize.Width, ItemSize.Height);
                ItemSizeOrigin = new Vector2(ItemSize.Width / 2.0f, ItemSize.Height / 2.0f);

                ItemSizeWidth_ItemLeftMargin = ItemSize.Width + ItemLeftMargin;
                ItemRatio = ItemSize.Width / ItemSizeWidth_ItemLeftMargin;
                ItemRatioOrigin = ItemRatio / 2.0f;

                RT2dItemBg.Dispose();
                RT2dItemBg = null;
                RT2dItemBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height);
            }

            ItemsRectfSizeOrigin = new Vector2(ItemsRectf.Width / 2.0f, ItemsRectf.Height / 2.0f);

            Endf = ItemsRectf.Width / ItemSizeWidth_ItemLeftMargin;

            LstTitlesCountCenter = (LstTitles.Count - 1) / 2.0f;

            _Padding = new Vector2(-Padding.Left, 0);

            var fontScale = LoaddedEffects.Font9.MeasureString(FullText);

            TextScale = ItemSize.Width / fontScale.X;
            Font = LoaddedEffects.GetFont(fontScale.Y * TextScale);

            fontScale = Font.MeasureString(FullText);
            TextScale = ItemSize.Width / fontScale.X;

            // Zero mode resets the scroll to the start (Transform.X = ItemLeftMargin, the same as
            // MinTransformX).
            if (SliderTransformMode == SliderTransformModes.Zero)
            {
                MinTransformX = ItemLeftMargin + 0;

                MaxTransformX = -(LstTitles.Count * ItemSize.Width + (LstTitles.Count * ItemLeftMargin)) + ItemsRectf.Width;

                if (MaxTransformX > MinTransformX)
                {
                    MaxTransformX = MinTransformX;
                }

                Transform = new Vector2(ItemLeftMargin, 0);
            }
            else
            {
                MinTransformX = ItemsRectf.Width / 2 - ItemSizeOrigin.X;

                var temp = LstTitles.Count * ItemSize.Width + (LstTitles.Count * ItemLeftMargin);
                temp -= ItemLeftMargin;

                MaxTransformX = -(temp) + ItemsRectf.Width / 2 + ItemSizeOrigin.X;

                // Center mode first centres the whole strip; in Near mode the middle item, Count /
                // 2, becomes the selection, e.g. 5 titles give 2 and 4 titles give 2.
                Transform = new Vector2(ItemsRectf.Width / 2 - temp / 2, 0);


                if (SliderSelectMode == SliderSelectModes.Near)
                {
                    SelectedIndex = LstTitles.Count / 2;
                }
            }

            base.GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            base.GraphicsDevice.SetRenderTarget(null);

            base.GraphicsDevice.SetRenderTarget(RT2dItemBg);
            DrawItemBg();
            base.GraphicsDevice.SetRenderTarget(null);

            RT2dControlLocation = Rectf.Location;
            RT2dItemsLocation = Rectf.Location + new Vector2(Padding.Left, Padding.Top);

            // With a selection, the strip again starts two inner widths away and SelectValue
            // animates it onto the selected item.
            if (SelectedIndex > -1)
            {
                var xx = ItemSizeWidth_ItemLeftMargin * SelectedIndex;

                var xxx = MinTransformX - xx;

                if ((lstTitles.Count / 2.0f) > SelectedIndex)
                {
                    xxx -= ItemsRectf.Width * 2;
                }
                else
                {
                    xxx += ItemsRectf.Width * 2;
                }

                Transform.X = xxx;

                SelectValue(SelectedIndex, true);
            }

            // Slides the items up from the bottom of the screen through LoadingAnimation.
            if (animated)
            {
                StartLoadAnimation();
            }

            base.LoadContent();
        }

        /// <summary>
        /// Keeps the same item centred across a size change: the unshifted centre value is read
        /// before the geometry changes and reapplied afterwards. A move without a size change only
        /// updates the positions.
        /// </summary>
        public void ReSize(Rectanglef rect)
        {
            var temp = CalcCenterSliderValue(true);

            rect = rect.Scale(PlatformSpec.Scale);

            bool recreateRect = rect.X != Rectf.X || rect.Y != Rectf.Y || rect.Width != Rectf.Width || rect.Height != Rectf.Height;
            bool recreateRT = rect.Width != Rectf.Width || rect.Height != Rectf.Height;

            if (recreateRect)
            {
                Rectf = rect;

                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

                _Padding = new Vector2(-Padding.Left, 0);

                RT2dControlLocation = Rectf.Location;
                RT2dItemsLocation = Rectf.Location + new Vector2(Padding.Left, Padding.Top);
            }

            if (recreateRT)
            {
                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);

                RT2dItems.Dispose();
                RT2dItems = null;
                RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)(Rectf.Width - (Padding.Left + Padding.Right)), (int)(Rectf.Height - (Padding.Top + Padding.Bottom)));

                ItemsRectfSizeOrigin = new Vector2(ItemsRectf.Width / 2.0f, ItemsRectf.Height / 2.0f);

                Endf = ItemsRectf.Width / ItemSizeWidth_ItemLeftMargin;

                // In Zero mode only the bounds are recomputed here and Transform.X is left as it
                // was.
                if (SliderTransformMode == SliderTransformModes.Zero)
                {
                    MinTransformX = ItemLeftMargin + 0;

                    MaxTransformX = -(LstTitles.Count * ItemSize.Width + (LstTitles.Count * ItemLeftMargin)) + ItemsRectf.Width;

                    if (MaxTransformX > MinTransformX)
                    {
                        MaxTransformX = MinTransformX;
                    }
                }
                else
                {
                    MinTransformX = ItemsRectf.Width / 2 - ItemSizeOrigin.X;

                    var xxx = LstTitles.Count * ItemSize.Width + (LstTitles.Count * ItemLeftMargin);
                    xxx -= ItemLeftMargin;

                    MaxTransformX = -xxx + ItemsRectf.Width / 2 + ItemSizeOrigin.X;

                    // Near mode snaps to the closest item with an animation; other modes jump
                    // straight to the saved fractional value.
                    if (SliderSelectMode == SliderSelectModes.Near)
                    {
                        SelectNearValue();
                    }
                    else
                    {
                        SelectValue(temp, false);
                    }
                }

                base.GraphicsDevice.SetRenderTarget(RT2dControl);
                DrawBg();
                base.GraphicsDevice.SetRenderTarget(null);

                base.GraphicsDevice.SetRenderTarget(RT2dItemBg);
                DrawItemBg();
                base.GraphicsDevice.SetRenderTarget(null);

                // The items are redrawn at once rather than through IsRenderListItems, because the
                // target was just recreated.
                base.GraphicsDevice.SetRenderTarget(RT2dItems);
                DrawListItems();
                base.GraphicsDevice.SetRenderTarget(null);
            }
        }

        /// <summary>
        /// Inverse of the scaling done in the constructors: returns the rectangle in unscaled
        /// units.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Acts only in Center mode with Near or OnlyAnimationNear. After a fling,
        /// IsSelectNearValue is set, so a second animation snaps to the nearest item;
        /// SelectNearValue clears the flag, so when that snap ends Near mode rounds the centre
        /// value into SelectedIndex, e.g. 3.5 becomes 4 with AwayFromZero.
        /// </summary>
        private void TAnimation_Finished(object sender, EventArgs e)
        {
            if (SliderSelectMode == SliderSelectModes.Near || SliderSelectMode == SliderSelectModes.OnlyAnimationNear)
            {
                if (SliderTransformMode == SliderTransformModes.Center)
                {
                    if (IsSelectNearValue)
                    {
                        SelectNearValue();

                        return;
                    }

                    if (SliderSelectMode == SliderSelectModes.Near)
                    {
                        var temp = CalcCenterSliderValue(true);

                        SelectedIndex = (int)Math.Round(temp, MidpointRounding.AwayFromZero);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a scale and translation animation of the whole control; both use the same
        /// duration and delay. With isDispose the component is marked IsDisposing and every later
        /// call here is ignored. Enabled and Visible are forced on so the animation is updated and
        /// drawn.
        /// </summary>
        public void SetMatrixAnimation(
          AnimationFunction sAnimFunc, AnimationFunction tAnimFunc,
          float sFrom, float sTo,
          Vector2 tFrom, Vector2 tTo,
          float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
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

            TransformAnimationComp = new Vector2Animation();
            ScaleAnimationComp = new FloatAnimation();

            IsHide = isHide;
            IsDispose = isDispose;

            IsComponentAnimation = true;

            ScaleAnimationComp.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimationComp.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }

        /// <summary>
        /// While the translation runs, builds MatrixComponentAnimation: it scales about the top
        /// centre of Rectf (move that point to the origin, scale, move it back) and then offsets.
        /// If the scale animation is no longer running, or its value is 0, only the translation is
        /// applied. When the translation ends, the control is hidden or unloaded as requested.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimationComp.IsAnimation)
            {
                float animScale = 0;

                if (ScaleAnimationComp.IsAnimation)
                {
                    animScale = ScaleAnimationComp.Update(gameTime);
                }

                if (animScale != 0)
                {
                    var anim = TransformAnimationComp.Update(gameTime);

                    MatrixComponentAnimation =
                         Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
                         Matrix.CreateScale(new Vector3(animScale, animScale, 1)) *
                         Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) *
                         Matrix.CreateTranslation(new Vector3(anim.X, anim.Y, 0));
                }
                else
                {
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimationComp.Update(gameTime), 1));
                }
            }
            else
            {
                if (IsHide || IsDispose)
                {
                    // Stops further item rendering and any scroll before the hide or unload.
                    IsRenderListItems = false;
                    TAnimation.Stop();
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
        }

        /// <summary>
        /// Order matters: the component animation runs first even while disposing, so a dispose
        /// animation can finish and call Unload. Each running animation marks the items dirty.
        /// Touch input is then handled at most once per new LoaddedEffects snapshot.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }

            if (IsDisposing)
            {
                return;
            }

            if (RAnimation.IsAnimation)
            {
                IconRotation = RAnimation.Update(gameTime);
                IsRenderListItems = true;
            }

            if (TAnimation.IsAnimation)
            {
                Transform = new Vector2(TAnimation.Update(gameTime), Transform.Y);
                IsRenderListItems = true;
            }

            if (LoadingAnimation.IsAnimation)
            {
                Transform = new Vector2(Transform.X, LoadingAnimation.Update(gameTime));
                IsRenderListItems = true;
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

            // Nothing to do with no touches or with touch disabled; a new touch must start inside
            // the item area, but a drag that is already captured keeps running outside it.
            if (TCollection.Count == 0 || IsDontTouch || !IsTouchCaptured && !ItemsRectf.Contains(TCollection[0].Position))
            {
                return;
            }

            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();

            // A touch with no previous location is the start of a press.
            bool IsTouchStarted = !TouchLoc.TryGetPreviousLocation(out PrevLoc);

            // A press and release inside one sample are treated as a start and a capture, so
            // DragStarted and DragCompleted both run in this same call and the tap still
            // registers.
            if (!IsTouchStarted && !IsTouchCaptured && PrevLoc.State == TouchLocationState.Pressed && TouchLoc.State == TouchLocationState.Released)
            {
                IsTouchStarted = true;
                IsTouchCaptured = true;
            }

            bool IsTouchPerform = !IsTouchStarted &&
                                IsTouchCaptured &&
                                TouchLoc.State != TouchLocationState.Released &&
                              (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == TouchLocationState.Moved);

            bool IsTouchCompleted = TouchLoc.State == TouchLocationState.Released
                                && IsTouchCaptured;

            if (IsTouchStarted)
            {
                TAnimation.Stop();
                DragStarted();
            }

            if (IsTouchPerform)
            {
                Drag();
            }

            if (IsTouchCompleted)
            {
                DragCompleted();
            }

            var TouchStarted = IsTouchStarted;
            // A release counts as a tap only if the finger moved less than the click tolerance in
            // total.
            var TouchCompleted = IsTouchCompleted && ClickDistance < SliderMoventmentClickTolerance;

            // Only Zero mode hit-tests: a press highlights the item under the finger and a tap
            // release commits the selection.
            if (SliderTransformMode == SliderTransformModes.Zero && TouchStarted)
            {
                SetSelectingIndex();
            }

            if (SliderTransformMode == SliderTransformModes.Zero && TouchCompleted)
            {
                SetSelectedIndex();
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Hit-tests the release point. The touch is converted to strip coordinates and divided by
        /// the pitch: the integer part is the index and the fraction is the position inside that
        /// pitch. A hit needs the fraction &lt;= ItemRatio and the Y inside the vertically centred
        /// item. Example: pitch 100, item 80, strip X 250 gives index 2 and fraction 0.5, a hit; X
        /// 285 gives 0.85, the margin, a miss.
        /// </summary>
        private void SetSelectedIndex()
        {
            var lastSelectedIndex = SelectedIndex;
            bool isItemTapped = false;

            var MousePos = new Vector2(TouchLoc.Position.X - Rectf.X, TouchLoc.Position.Y - Rectf.Y);

            var realLocationVector = Transform - MousePos - _Padding;

            var newXLocationFloat = 0 + -realLocationVector.X / ItemSizeWidth_ItemLeftMargin;
            var newXLocationInt = (int)newXLocationFloat;

            if (newXLocationInt < 0)
            {
                newXLocationInt = 0;
            }

            var newLocation = new Vector2(realLocationVector.X + newXLocationInt * ItemSize.Width + newXLocationInt * ItemLeftMargin, ItemsRectfSizeOrigin.Y - (ItemSizeOrigin.Y));
            var rectf = new Rectanglef(newLocation.X, newLocation.Y, ItemSize.Width, ItemSize.Height);

            var MouseX = newXLocationFloat - newXLocationInt;
            var MouseY = MousePos.Y - Padding.Top;

            if (MouseX >= 0 && MouseX <= ItemRatio && MouseY >= newLocation.Y && MouseY <= newLocation.Y + ItemSize.Height && LstTextures.Count > newXLocationInt)
            {
                SelectedIndex = newXLocationInt;

                if (LstTextures.Count > newXLocationInt)
                {
                    SelectedIndex = newXLocationInt;
                    isItemTapped = true;
                }
            }
            else if (IsUnselectItemIsPointOutSide)
            {
                SelectedIndex = -1;
            }

            // Raised on every tap, including a repeat tap or a miss, with the previous index in
            // LastIndex.
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs() { Index = SelectedIndex, LastIndex = lastSelectedIndex });

            // Tapping the already selected item adds a quarter turn to the overlay icon with an
            // elastic ease over 0.3 s, starting from the current angle so repeated taps add up;
            // choosing another item resets the angle.
            if (isItemTapped && lastSelectedIndex == SelectedIndex)
            {
                RAnimation.Init(IconRotation, IconRotation + (float)(Math.PI / 2), Elastic.EaseOut, .3f, false, false);
            }
            else if (lastSelectedIndex != SelectedIndex)
            {
                IconRotation = 0;
            }
        }

        /// <summary>
        /// Same hit test as SetSelectedIndex, run on press. A miss always clears the highlight, and
        /// a hit past the last texture leaves it unchanged.
        /// </summary>
        private void SetSelectingIndex()
        {
            var MousePos = new Vector2(TouchLoc.Position.X - Rectf.X, TouchLoc.Position.Y - Rectf.Y);
            var realLocationVector = Transform - MousePos - _Padding;

            var newXLocationFloat = 0 + -realLocationVector.X / ItemSizeWidth_ItemLeftMargin;
            var newXLocationInt = (int)newXLocationFloat;

            if (newXLocationInt < 0)
            {
                newXLocationInt = 0;
            }

            var newLocation = new Vector2(realLocationVector.X + newXLocationInt * ItemSize.Width + newXLocationInt * ItemLeftMargin, ItemsRectfSizeOrigin.Y - (ItemSizeOrigin.Y));

            var rectf = new Rectanglef(newLocation.X, newLocation.Y, ItemSize.Width, ItemSize.Height);

            var MouseX = newXLocationFloat - newXLocationInt;
            var MouseY = MousePos.Y - Padding.Top;

            if (MouseX >= 0 && MouseX <= ItemRatio && MouseY >= newLocation.Y && MouseY <= newLocation.Y + ItemSize.Height)
            {
                if (LstTextures.Count > newXLocationInt)
                {
                    SelectingIndex = newXLocationInt;
                }
            }
            else
            {
                SelectingIndex = -1;
            }
        }

        /// <summary>
        /// Returns the fractional item index under the centre of the item area. Example in Center
        /// mode: Transform.X 150, centre 190, pitch 100, ItemRatioOrigin 0.4 gives -(150 - 190) /
        /// 100 - 0.4 = 0, item 0. Without realValue the result is relative to the middle item. The
        /// result is also stored in Value.
        /// </summary>
        private float CalcCenterSliderValue(bool realValue = false)
        {
            var temp = -(Transform - ItemsRectfSizeOrigin).X / ItemSizeWidth_ItemLeftMargin;
            temp -= ItemRatioOrigin;

            if (!realValue)
            {
                temp -= LstTitlesCountCenter;
            }

            Value = temp;

            if (LstTextures.Count < Value)
            {
                Value = LstTextures.Count - 1;
            }

            return Value;
        }

        /// <summary>
        /// Captures the touch and resets the tap distance and fling speed for the new press.
        /// </summary>
        private void DragStarted()
        {
            IsTouchCaptured = true;

            DragStartPos = TouchLoc.Position;

            ClickDistance = 0;
            LastDragDistance = 0;
        }

        /// <summary>
        /// Zero mode adds up finger travel until it reaches the tap tolerance, then clears the
        /// press highlight so a drag does not leave an item highlighted. Center mode refreshes
        /// Value. The strip follows the finger's X movement, clamped to the scroll range.
        /// </summary>
        private void Drag()
        {
            if (SliderTransformMode == SliderTransformModes.Zero)
            {
                if (ClickDistance < SliderMoventmentClickTolerance)
                {
                    ClickDistance += Vector2.Distance(TouchLoc.Position, PrevLoc.Position);
                }
                else
                {
                    SelectingIndex = -1;
                }
            }
            else
            {
                CalcCenterSliderValue();
            }

            var subX = TouchLoc.Position - PrevLoc.Position;
            LastDragDistance = subX.X;

            Transform.X += subX.X;

            if (Transform.X <= MaxTransformX)
            {
                Transform.X = MaxTransformX;
            }

            if (Transform.X >= MinTransformX)
            {
                Transform.X = MinTransformX;
            }

            IsRenderListItems = true;
        }

        /// <summary>
        /// Ends the touch. A fast last move starts a fling: the target is the current X plus that
        /// move times the swipe multiplier, clamped to the range, and IsSelectNearValue makes the
        /// end of the animation snap. A slow release in Near + Center mode snaps at once.
        /// </summary>
        private void DragCompleted()
        {
            SelectingIndex = -1;

            IsTouchCaptured = false;

            DragEndPos = TouchLoc.Position;

            // The straight distance from press to release is added while still under the
            // tolerance, so the Update that called this can still reject the tap.
            if (ClickDistance < SliderMoventmentClickTolerance)
            {
                ClickDistance += Vector2.Distance(DragStartPos, DragEndPos);
            }

            var lastDistance = LastDragDistance;

            // OnlyAnimationNear uses its own threshold and accepts equality; the other modes need
            // the move to exceed AnimationMinDistance.
            if ((SliderSelectMode == SliderSelectModes.OnlyAnimationNear && Math.Abs(lastDistance) >= AnimationNearMinDistance) ||
                (SliderSelectMode != SliderSelectModes.OnlyAnimationNear && Math.Abs(lastDistance) > AnimationMinDistance))
            {
                var From = Transform.X;
                var To = Transform.X + lastDistance * PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.SwipeMultiplier * PlatformSpec.Scale);

                if (To <= MaxTransformX)
                {
                    To = MaxTransformX;
                    // When the fling target hits an end in Near + Center mode, SelectedIndex is
                    // rounded from the centre value at the current Transform, before the animation
                    // moves it.
                    if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                    {
                        var temp2 = CalcCenterSliderValue(true);

                        SelectedIndex = (int)Math.Round(temp2, MidpointRounding.AwayFromZero);
                    }
                }

                if (To >= MinTransformX)
                {
                    To = MinTransformX;

                    if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                    {
                        var temp2 = CalcCenterSliderValue(true);

                        SelectedIndex = (int)Math.Round(temp2, MidpointRounding.AwayFromZero);
                    }
                }

                TAnimation.Init(From, To, 0, ItemsRectf.Width, Quadratic.EaseOut, MaxDuralation, false, false);

                IsSelectNearValue = true;
            }
            else if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
            {
                SelectNearValue();

                IsRenderListItems = true;
            }

            IsRenderListItems = true;
        }

        /// <summary>
        /// Snaps the nearest item to the centre. With the centre value's fractional part x, a value
        /// of 2.3 moves the strip 0.3 pitch right (to 2.0) and 2.7 moves it 0.3 pitch left (to
        /// 3.0); the target is then clamped to the range.
        /// </summary>
        private void SelectNearValue()
        {
            var value = Math.Abs(CalcCenterSliderValue(true));
            var x1 = (int)(value);
            var x = value - x1;

            var From = Transform.X;
            var To = 0f;

            if (x <= .5f)
            {
                To = Transform.X + ItemSizeWidth_ItemLeftMargin * x;
            }
            else
            {
                To = Transform.X - ItemSizeWidth_ItemLeftMargin * (1.0f - x);
            }

            // Already aligned: the selection is set directly and no animation is started.
            if (Transform.X == To)
            {
                var temp2 = CalcCenterSliderValue(true);

                SelectedIndex = (int)Math.Round(temp2, MidpointRounding.AwayFromZero);

                return;
            }

            if (To >= MinTransformX)
            {
                To = MinTransformX;
                if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                {
                    var temp = CalcCenterSliderValue(true);
                    SelectedIndex = (int)Math.Round(temp, MidpointRounding.AwayFromZero);
                }
            }

            if (To <= MaxTransformX)
            {
                To = MaxTransformX;

                if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                {
                    var temp = CalcCenterSliderValue(true);
                    SelectedIndex = (int)Math.Round(temp, MidpointRounding.AwayFromZero);
                }
            }

            // Cleared so that TAnimation_Finished rounds the selection after this snap instead of
            // snapping again.
            IsSelectNearValue = false;

            TAnimation.Init(From, To, 0, ItemsRectf.Width, Quadratic.EaseOut, MaxDuralation, false, false);
        }

        /// <summary>
        /// Scrolls so that item selectValue (fractional values are allowed) sits in the middle of
        /// the view. Center mode uses MinTransformX - pitch * value. Zero mode centres it too, e.g.
        /// pitch 100, item 80, inner 380, value 5 gives -500 + 190 - 40 = -350, which then clamps
        /// to the range so the ends stay flush.
        /// </summary>
        private void SelectValue(float selectValue, bool animated = true)
        {
            TAnimation.Stop();

            // Called only to refresh Value; its result is not used here.
            CalcCenterSliderValue(true);

            var To = -ItemSizeWidth_ItemLeftMargin * selectValue + (SliderTransformMode == SliderTransformModes.Zero ? 0 : MinTransformX);
            var From = Transform.X;

            var To2 = To;

            if (SliderTransformMode == SliderTransformModes.Zero)
            {
                To2 += ItemsRectf.Width / 2 - ItemSizeV.X / 2;
            }

            if (To2 >= MinTransformX)
            {
                To2 = MinTransformX;
                if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                {
                    var temp2 = CalcCenterSliderValue(true);
                    SelectedIndex = (int)Math.Round(temp2, MidpointRounding.AwayFromZero);
                }
            }

            if (To2 <= MaxTransformX)
            {
                To2 = MaxTransformX;

                if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                {
                    var temp2 = CalcCenterSliderValue(true);
                    SelectedIndex = (int)Math.Round(temp2, MidpointRounding.AwayFromZero);
                }
            }

            // Without animation the strip jumps; a pending fling snap runs now, and Near mode
            // rounds the selection from the new position.
            if (!animated)
            {
                Transform.X = To2;
                IsRenderListItems = true;

                if (IsSelectNearValue)
                {
                    SelectNearValue();

                    return;
                }

                if (SliderSelectMode == SliderSelectModes.Near)
                {
                    SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                }

                return;
            }

            TAnimation.Init(From, To2, 0, ItemsRectf.Width, Quadratic.EaseOut, MaxDuralation, false, false);
        }

        private bool IsEnabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
            }
        }

        /// <summary>
        /// Slides the items from the bottom of the screen to their resting Y; DrawListItems
        /// staggers the items while it runs.
        /// </summary>
        public void StartLoadAnimation()
        {
            IsEnabled = true;

            Enabled = true;
            Visible = true;

            var YFrom = PlatformSpec.RealResolution.Height;
            var YTo = 0f;

            LoadingAnimation.Init(YFrom, YTo, Quadratic.EaseOut, MaxDuralation, false, false);
        }

        /// <summary>
        /// Slides the items down off the screen. IsEnabled is cleared so LoadingAnimation_Finished
        /// hides the control, and isUnload makes it call Unload as well.
        /// </summary>
        public void StartUnLoadAnimation(bool isUnload = false)
        {
            IsUnload = isUnload;

            IsEnabled = false;

            Enabled = true;
            Visible = true;

            var YFrom = 0f;
            var YTo = PlatformSpec.RealResolution.Height;

            LoadingAnimation.Init(YFrom, YTo, Quadratic.EaseOut, MaxDuralation, false, false);
        }

        /// <summary>
        /// Variant that slides in from one control height above, with its own duration; the
        /// parameter hides the MaxDuralation field.
        /// </summary>
        public void StartLoadAnimation(float MaxDuralation)
        {
            IsEnabled = true;

            Enabled = true;
            Visible = true;

            var YFrom = -Rectf.Height;
            var YTo = 0f;

            LoadingAnimation.Init(YFrom, YTo, Quadratic.EaseOut, MaxDuralation, false, false);
        }

        /// <summary>
        /// Variant that slides out upwards by one control height, with its own duration.
        /// </summary>
        public void StartUnLoadAnimation(float MaxDuralation, bool isUnload = false)
        {
            IsUnload = isUnload;

            IsEnabled = false;

            Enabled = true;
            Visible = true;

            var YFrom = 0f;
            var YTo = -Rectf.Height;

            LoadingAnimation.Init(YFrom, YTo, Quadratic.EaseOut, MaxDuralation, false, false);
        }

        /// <summary>
        /// Hides the control after a slide-out, and unloads it if StartUnLoadAnimation asked for
        /// that.
        /// </summary>
        private void LoadingAnimation_Finished(object sender, EventArgs e)
        {
            if (!IsEnabled)
            {
                Enabled = false;
                Visible = false;
            }

            if (IsUnload)
            {
                Unload();
            }
        }

        /// <summary>
        /// Skips drawing while Enabled is false, even if Visible. Re-renders the item strip only
        /// when dirty, then blits the background and the items, through the component matrix while
        /// that animation runs.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
            {
                return;
            }

            if (IsRenderListItems)
            {
                IsRenderListItems = false;

                base.GraphicsDevice.SetRenderTarget(RT2dItems);
                DrawListItems();
                base.GraphicsDevice.SetRenderTarget(null);
            }

            if (IsComponentAnimation)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            }

            SBatch.Draw(RT2dControl, RT2dControlLocation, Color.White);
            SBatch.Draw(RT2dItems, RT2dItemsLocation, Color.White);

            if (IsSliderNeeded)
            {
                // The thumb is shown only while scrolling or touching. secPercent is 0 at the
                // start of the list and 1 at the end; e.g. Min 20, Max -620, X -300 gives 320 /
                // 640 = 0.5 and, with a 152 wide thumb in 380, an X of 114.
                if (TAnimation.IsAnimation || IsTouchCaptured)
                {
                    var rectRange = (MaxTransformX - MinTransformX);
                    var sec = Transform.X - MinTransformX;
                    var secPercent = sec / rectRange;

                    var CompHeight = 4 * PlatformSpec.Scale;

                    SBatch.Draw(Text2dPoint, RT2dItemsLocation + new Vector2((ItemsRectf.Width - ThumbSize) * secPercent, ItemsRectf.Height - CompHeight), null, PlatformSpec.UIItemsBgColor, 0, Vector2.Zero, new Vector2(ThumbSize, CompHeight), SpriteEffects.None, 0);
                }
            }

            SBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws into the current render target in its local coordinates: clears to transparent,
        /// fills the area inside the border with ControlBgColor, then draws the four border strips
        /// of BorderThickness.
        /// </summary>
        private void DrawBg()
        {
            base.GraphicsDevice.Clear(Color.Transparent);

            var ttt = new Rectanglef(BorderThickness, BorderThickness, Rectf.Width - BorderThickness * 2, Rectf.Height - BorderThickness * 2);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            var BorderLeft = ttt.X - BorderThickness;

            SBatch.Draw(Text2dPoint, new Vector2(ttt.X, ttt.Y), null, ControlBgColor, 0, Vector2.Zero, new Vector2(ttt.Width, ttt.Height), SpriteEffects.None, 0);
            SBatch.Draw(Text2dPoint, new Vector2(BorderLeft, ttt.Y - BorderThickness), null, BorderColor, 0, Vector2.Zero, new Vector2(ttt.Width + BorderThickness * 2, BorderThickness), SpriteEffects.None, 0);
            SBatch.Draw(Text2dPoint, new Vector2(BorderLeft, ttt.Y), null, BorderColor, 0, Vector2.Zero, new Vector2(BorderThickness, ttt.Height), SpriteEffects.None, 0);

            SBatch.Draw(Text2dPoint, new Vector2(ttt.Width + ttt.X, ttt.Y), null, BorderColor, 0, Vector2.Zero, new Vector2(BorderThickness, ttt.Height + BorderThickness), SpriteEffects.None, 0);
            SBatch.Draw(Text2dPoint, new Vector2(BorderLeft, ttt.Height + ttt.Y), null, BorderColor, 0, Vector2.Zero, new Vector2(ttt.Width + BorderThickness, BorderThickness), SpriteEffects.None, 0);

            SBatch.End();
        }

        /// <summary>
        /// Draws a rounded item background of ItemSize with ItemsCornerRadius into the current
        /// target, tinted per item later in DrawListItem.
        /// </summary>
        private void DrawItemBg()
        {
            base.GraphicsDevice.Clear(Color.Transparent);

            XnaHelper.DrawRoundedRect(ItemSize, 0, ItemsCornerRadius);
        }

        /// <summary>
        /// Draws only the items that overlap the view: From = truncate(-X / pitch), To = ceil(that
        /// + Endf), clamped to 0..Count. Example: X -350, pitch 100, Endf 3.8 gives 3.5, so items 3
        /// to 7 are drawn.
        /// </summary>
        private void DrawListItems()
        {
            base.GraphicsDevice.Clear(Color.Transparent);

            var LocationV = Transform;
            var xInt = -LocationV.X / ItemSizeWidth_ItemLeftMargin;
            var From = (int)xInt;

            var To = (int)Math.Ceiling(xInt + Endf);

            if (From < 0)
            {
                From = 0;
            }

            if (To > LstTitles.Count)
            {
                To = LstTitles.Count;
            }

            var LocationY = Transform.Y;
            var LoadingAnimationValue = 0f;

            // Loading stagger: item i is offset by Y * (To - i) / (To - From), so with 4 items and
            // Y 400 the offsets are 400, 300, 200, 100 and later items reach their place first.
            if (LoadingAnimation.IsAnimation)
            {
                LoadingAnimationValue = 1f / (To - From);
            }

            for (int i = From; i < To; i++)
            {
                if (LoadingAnimation.IsAnimation)
                {
                    LocationY = LocationV.Y * ((LoadingAnimationValue * (To - i)));
                }

                DrawListItem(new Vector2(LocationV.X + i * ItemSize.Width + i * ItemLeftMargin, LocationY + ItemsRectfSizeOrigin.Y - (ItemSizeOrigin.Y)), LstTitles[i], i == SelectedIndex || i == SelectingIndex ? ItemSelectedBgColor : ItemBgColor, i, To - i);
            }
        }

        /// <summary>
        /// Draws one item at pos in RT2dItems: the background (solid in Full mode, otherwise the
        /// tinted RT2dItemBg in its own batch), the icon fitted to the item keeping its aspect
        /// ratio and scaled by IconScale, the rotation overlay when selected, and the centred
        /// title.
        /// </summary>
        private void DrawListItem(Vector2 pos, string content, Color color, int index, int count)
        {
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            var scale = Math.Min((float)ItemSize.Width / (float)LstTextures[index].Width, (float)ItemSize.Height / (float)LstTextures[index].Height);
            scale *= IconScale;
            var ImgCenter = new Vector2(LstTextures[index].Width / 2f, LstTextures[index].Height / 2f);

            if (ItemBorderMode == ItemBorderModes.Full)
            {
                SBatch.Draw(Text2dPoint, pos, null, color, 0, Vector2.Zero, new Vector2(ItemSize.Width, ItemSize.Height), SpriteEffects.None, 0);
            }
            else
            {
                SBatch.End();

                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                SBatch.Draw(RT2dItemBg, pos, null, color, 0, Vector2.Zero, new Vector2(1, 1), SpriteEffects.None, 1);

                SBatch.End();

                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            }

            // Optional motion blur while scrolling: the amount rises for the first half of the
            // animation and falls in the second, and is divided by count (To - index) so items
            // earlier in the visible range blur less. The blur centre is on the side the strip
            // moves from. Applying the pass in an Immediate batch affects the draws that follow.
            if (TAnimation.IsAnimation && AnimationBlurEffect)
            {
                var duralation = TAnimation.Duralation / 2;
                var Amount = 0f;

                if (TAnimation.Elapsed <= duralation)
                {
                    Amount = TAnimation.Elapsed;
                }
                else
                {
                    Amount = TAnimation.Duralation - TAnimation.Elapsed;
                }

                EffFastBlur.Parameters["BlurAmount"].SetValue((Amount / 5) / count);

                if (TAnimation.From > TAnimation.To)
                {
                    EffFastBlur.Parameters["Center"].SetValue(new Vector2(0, 0.5f));
                }
                else
                {
                    EffFastBlur.Parameters["Center"].SetValue(new Vector2(1, 0.5f));
                }

                EffFastBlur.CurrentTechnique.Passes[0].Apply();
            }

            SBatch.Draw(LstTextures[index], pos + new Vector2(ItemSizeOrigin.X, ItemSizeOrigin.Y), null, Color.White, 0, ImgCenter, scale, SpriteEffects.None, 1);

            if (index == SelectedIndex)
            {
                var scaleRotateImg = Math.Min((float)ItemSize.Width / (float)Text2dRotate.Width, (float)ItemSize.Height / (float)Text2dRotate.Height);
                scaleRotateImg *= IconScale;
                var ImgCenterRotateImg = new Vector2(Text2dRotate.Width / 2f, Text2dRotate.Height / 2f);

                SBatch.Draw(Text2dRotate, pos + new Vector2(ItemSizeOrigin.X, ItemSizeOrigin.Y), null, Color.White, IconRotation, ImgCenterRotateImg, scaleRotateImg, SpriteEffects.None, 1);
            }

            SBatch.End();

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            // Centred horizontally; the vertical centre is ItemSize.Height / TextCenter.
            var fontHalfSizeMatched = Font.MeasureString(content) * TextScale / 2;

            SBatch.DrawString(Font, content, pos + new Vector2(ItemSizeOrigin.X - fontHalfSizeMatched.X, ItemSize.Height / TextCenter - fontHalfSizeMatched.Y), TextColor, 0, Vector2.Zero, TextScale, SpriteEffects.None, 1);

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
        /// Removes each subscribed handler so that, after Unload, the event no longer references
        /// any subscriber.
        /// </summary>
        private void ClearAllDelegatesOfTheEventHandler()
        {
            if (ItemSelected != null)
            {
                foreach (var Delegate in ItemSelected.GetInvocationList())
                {
                    ItemSelected -= (EventHandler<ItemSelectedEventArgs>)Delegate;
                }
            }
        }

        /// <summary>
        /// Final teardown: removes the component from Game.Components, unloads every animation,
        /// disposes the loaded textures, the render targets and both helper textures, then disposes
        /// the component. The resource fields are left null, and only LoadContent creates them.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;

            Game.Components.Remove(this);
            ClearAllDelegatesOfTheEventHandler();

            TAnimation.Unload();
            LoadingAnimation.Unload();
            RAnimation.Unload();

            if (TransformAnimationComp != null)
            {
                TransformAnimationComp.Unload();
            }

            if (ScaleAnimationComp != null)
            {
                ScaleAnimationComp.Unload();
            }

            for (int i = LstTextures.Count - 1; i >= 0; i--)
            {
                LstTextures[i].Dispose();
                LstTextures[i] = null;
                LstTextures.RemoveAt(i);
            }

            RT2dControl.Dispose();
            RT2dControl = null;

            RT2dItems.Dispose();
            RT2dItems = null;

            RT2dItemBg.Dispose();
            RT2dItemBg = null;

            Text2dPoint.Dispose();
            Text2dPoint = null;

            Text2dRotate.Dispose();
            Text2dRotate = null;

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
