/*
 * A horizontally scrolling strip of items, each drawn as a background, an optional icon and a
 * centred title, composited from cached render targets. Touch points from a shared touch snapshot
 * drag Transform.X within the range [MaxTransformX, MinTransformX]. On release, either a tap
 * selects an item in Zero mode, or a fling starts TAnimation, whose Finished handler can chain a
 * snap that centres the nearest item. LoadContent, ReInit and ReSize compute the layout caches
 * that the hit tests, CalcCenterSliderValue and DrawListItems all read, so those caches must be
 * rebuilt before the next Update or Draw. LoadingAnimation slides the items vertically in or out.
 * SetMatrixAnimation scales and moves the whole control and can end in Unload, which removes the
 * component and disposes its targets.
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
    /// Runs as a DrawableGameComponent, so the game calls Update and Draw each frame; most layout
    /// fields are read from public fields that must be set before LoadContent runs.
    /// </summary>
    public class UIListView_Texture : DrawableGameComponent
    {
        /// <summary>
        /// Taken from the game services in LoadContent; Unload does not dispose it.
        /// </summary>
        private SpriteBatch SBatch;

        /// <summary>
        /// Holds the background and border at full control size; it is repainted only when the
        /// layout changes.
        /// </summary>
        private RenderTarget2D RT2dControl;
        /// <summary>
        /// Holds the visible items at the padded inner size; Draw repaints it only when
        /// IsRenderListItems is set.
        /// </summary>
        private RenderTarget2D RT2dItems;
        /// <summary>
        /// One item background at ItemSize, stamped under every item when ItemBorderMode is not
        /// Full.
        /// </summary>
        private RenderTarget2D RT2dItemBg;

        /// <summary>
        /// 1x1 white texture that is scaled and tinted to draw fills, border strips and the slider
        /// thumb.
        /// </summary>
        private Texture2D Text2dPoint;

        /// <summary>
        /// Icon drawn in every item; RenderPreviewAsCircle replaces it with a square render target.
        /// </summary>
        private Texture2D Text2dItem;

        /// <summary>
        /// CornerRadiusImage rounds the preview icon, and FastBlur blurs icons while TAnimation
        /// runs.
        /// </summary>
        private Effect EffCornerRadiusImage;
        private Effect EffFastBlur;

        private SpriteFont Font;

        /// <summary>
        /// ThumbSize is Rectf.Width * Endf / count; for example width 400, Endf 4 and 10 titles
        /// give 160, less than 400, so the slider is needed, while 3 titles give 533 and no slider.
        /// </summary>
        private bool    IsSliderNeeded;
        private float   ThumbSize;

        /// <summary>
        /// Set when a drag starts and cleared on release or by IsDontTouch; while set, touches
        /// outside ItemsRectf are still processed.
        /// </summary>
        public bool             IsTouchCaptured { get; private set; }
        /// <summary>
        /// Set by SetMatrixAnimation with isDispose; Update then skips scrolling and touch, and
        /// later SetMatrixAnimation calls return at once.
        /// </summary>
        public bool             IsDisposing { get; private set; }

        private string          Text2dItemPath;

        /// <summary>
        /// When a Zero-mode tap misses every item, SetSelectedIndex sets SelectedIndex to -1 only
        /// if this is true.
        /// </summary>
        public bool             IsUnselectItemIsPointOutSide;
        public bool             AnimationBlurEffect = false;
        /// <summary>
        /// When true, the icon is cropped to a square and passed through the corner-radius effect
        /// at load.
        /// </summary>
        public bool             IsRenderPreviewAsCircle;

        /// <summary>
        /// Both are divisors: the title or icon centre is placed at ItemSize.Height / value, so 2
        /// means mid-height, and the value must not be zero.
        /// </summary>
        public float            TextCenter;
        public float            IconCenter;

        /// <summary>
        /// Multiplies the icon's fit scale only; ScaleText2dBorder keeps the fit scale without it.
        /// </summary>
        public float            IconScale;

        public float            BorderThickness;

        public Color            BorderColor;

        public Color            ItemBgColor;

        public Color            ItemSelectedBgColor;

        public Color            ControlBgColor;

        public Color            TextColor;

        public float            ItemLeftMargin;
        /// <summary>
        /// Index under the finger during a Zero-mode press, highlighted like the selection; -1
        /// means none.
        /// </summary>
        private int             SelectingIndex = -1;

        public Margin Padding;
        public Sizef ItemSize;

        public float ItemsCornerRadius;
        /// <summary>
        /// Full draws each item as a plain rectangle; any other value stamps the rounded
        /// RT2dItemBg.
        /// </summary>
        public ItemBorderModes  ItemBorderMode;

        public SliderSelectModes   SliderSelectMode;

        /// <summary>
        /// Set after a fling so TAnimation_Finished snaps to the nearest item; cleared when that
        /// snap animation starts.
        /// </summary>
        private bool IsSelectNearValue;

        /// <summary>
        /// Duration used by the scroll, snap and parameterless load animations.
        /// </summary>
        public float                MaxDuralation;
        /// <summary>
        /// Dirty flag for RT2dItems; Draw consumes it, and any change to Transform or to the
        /// selection must set it.
        /// </summary>
        private bool                IsRenderListItems = true;

        /// <summary>
        /// Thresholds on the last per-frame X delta; DragCompleted starts a fling only when that
        /// delta passes them.
        /// </summary>
        private float               AnimationMinDistance = PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.AnimationMinDistance * PlatformSpec.Scale);
        private float               AnimationNearMinDistance = PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.AnimationNearMinDistance * PlatformSpec.Scale);

        /// <summary>
        /// X delta of the most recent Drag frame only, not the total drag; DragCompleted uses it as
        /// the fling speed.
        /// </summary>
        private float               LastDragDistance;
        /// <summary>
        /// Bounds of Transform.X: MinTransformX is the rightmost offset (start of the list),
        /// MaxTransformX the most negative.
        /// </summary>
        private float               MinTransformX;
        private float               MaxTransformX;
        /// <summary>
        /// Movement below this counts as a tap rather than a drag.
        /// </summary>
        private float               SliderMoventmentClickTolerance = PlatformSpec.ClickTolerance;

        private Vector2 DragStartPos;
        private Vector2 DragEndPos;

        /// <summary>
        /// Movement summed during a press; it stops growing once it reaches
        /// SliderMoventmentClickTolerance.
        /// </summary>
        private float  ClickDistance;


        private TouchCollection TCollection;

        private TouchLocation TouchLoc;
        private TouchLocation PrevLoc;

        /// <summary>
        /// Start locations
        /// </summary>
        private Vector2 RT2dControlLocation;
        /// <summary>
        /// Screen positions where Draw places RT2dControl and RT2dItems, the latter offset by the
        /// padding.
        /// </summary>
        private Vector2 RT2dItemsLocation;
        private Vector2 ItemSizeOrigin;
        private Vector2 ItemSizeV;

        /// <summary>
        /// ScaleText2dItem is the fit scale times IconScale, and ScaleText2dBorder the bare fit
        /// scale.
        /// </summary>
        private float   ScaleText2dItem;
        private float   ScaleText2dBorder;
        private Vector2 Text2DItemBorderScale;
        private Vector2 Text2DItemOrigin;
        private Vector2 Text2DItemBgPos;
        private Vector2 Text2DItemPos;

        /// <summary>
        /// Width of one slot, an item plus its gap; every index calculation divides by it.
        /// </summary>
        private float   ItemSizeWidth_ItemLeftMargin;
        /// <summary>
        /// Fraction of a slot taken by the item; for example width 90 and margin 10 give 0.9, so
        /// hits in the last 0.1 of a slot land in the gap.
        /// </summary>
        private float   ItemRatio;
        private float   ItemRatioOrigin;

        /// <summary>
        /// Centre of the items area; it gives vertical item centring and the reference point for
        /// CalcCenterSliderValue.
        /// </summary>
        private Vector2 ItemsRectfSizeOrigin;

        /// <summary>
        /// (count - 1) / 2, e.g. 2 for 5 titles; subtracting it makes a centre value relative to
        /// the middle item.
        /// </summary>
        private float   LstTitlesCountCenter;

        /// <summary>
        /// Negative left padding, subtracted in hit tests so that touch X becomes a position inside
        /// RT2dItems.
        /// </summary>
        private Vector2 _Padding;
        /// <summary>
        /// How many slots fit across the items area, kept as a fraction; it bounds the drawn range
        /// and sizes the thumb.
        /// </summary>
        private float   Endf;
        private float   TextScale;

        /// <summary>
        /// Rectf is in scaled pixels, while ItemsRectf is the padded inner rectangle in screen
        /// coordinates and serves as the touch hit area.
        /// </summary>
        public  Rectanglef Rectf { get; private set; }
        public  Rectanglef ItemsRectf { get; private set; }

        public List<string> LstTitles { get; private set; }

        public int SelectedIndex { get; private set; }

        /// <summary>
        /// Last result of CalcCenterSliderValue.
        /// </summary>
        public float Value { get; private set; }

        /// <summary>
        /// X is the strip offset of slot 0 inside RT2dItems; Y is the vertical slide offset driven
        /// by LoadingAnimation.
        /// </summary>
        private Vector2 Transform = Vector2.Zero;

        /// <summary>
        /// TAnimation drives horizontal scrolling, and LoadingAnimation drives the vertical slide
        /// in and out.
        /// </summary>
        public FloatAnimation TAnimation { get; private set; }
        public FloatAnimation LoadingAnimation { get; private set; }

        /// <summary>
        /// Reference string measured to choose the font and TextScale so that it spans
        /// ItemSize.Width.
        /// </summary>
        public string FullText = "-111110-";

        private bool _IsDontTouch;
        /// <summary>
        /// Setting true also drops any capture, so a drag in progress stops receiving moves.
        /// </summary>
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
                    IsTouchCaptured = false;
            }
        }

        /// <summary>
        /// Zero starts the first item one margin from the left edge; otherwise the first and last
        /// items can each scroll to the centre of the area.
        /// </summary>
        public SliderTransformModes SliderTransformMode;

        /// <summary>
        /// Last touch snapshot counter seen; Update reads touches only when LoaddedEffects advances
        /// it, so a snapshot is never processed twice.
        /// </summary>
        private int TCollectionIndex = -1;

        /// <summary>
        /// Only stores inputs, scaling rect by PlatformSpec.Scale; all derived layout waits for
        /// LoadContent.
        /// </summary>
        public UIListView_Texture(Game game, Rectanglef rect, List<string> lstTitles, string text2dItemPath, int selectedIndex = 0)
            : base(game)
        {
            this.Rectf = rect.Scale(PlatformSpec.Scale);
            this.LstTitles = lstTitles;
            this.Text2dItemPath = text2dItemPath;
            this.SelectedIndex = selectedIndex;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            ItemSizeWidth_ItemLeftMargin = ItemSize.Width + ItemLeftMargin;
            // Slots that fit in the padded width, e.g. (400 - 40) / 100 = 3.6.
            Endf = ((Rectf.Width - (Padding.Left + Padding.Right)) / ItemSizeWidth_ItemLeftMargin);

            var scaledRect = Rectf.Scale(1.0f / PlatformSpec.Scale);

            ThumbSize = Rectf.Width / ((LstTitles.Count / Endf));

            if (ThumbSize >= Rectf.Width)
                IsSliderNeeded = false;
            else
                IsSliderNeeded = true;
            ItemSizeWidth_ItemLeftMargin = ItemSize.Width + ItemLeftMargin;
            Endf = ((Rectf.Width - (Padding.Left + Padding.Right)) / ItemSizeWidth_ItemLeftMargin);

            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)(Rectf.Width - (Padding.Left + Padding.Right)), (int)(Rectf.Height - (Padding.Top + Padding.Bottom)));
            RT2dItemBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height);

            // Fill the 1x1 texture white so Draw tints can give any colour.
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData(new Color[] { Color.White });

            if (Text2dItemPath != null)
                XnaHelper.LoadTexture(out Text2dItem, Text2dItemPath);

            EffCornerRadiusImage = LoaddedEffects.CornerRadiusImage;
            EffFastBlur = LoaddedEffects.FastBlur;

            // Must run before the icon scale is computed, because it replaces the icon with a
            // square of the shorter side.
            if (IsRenderPreviewAsCircle && Text2dItem != null)
                RenderPreviewAsCircle();

            // Inner rectangle in screen space: Rectf shrunk by Padding on every side.
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            // Two passes: estimate a scale with Font9, fetch a font near that scaled height, then
            // remeasure with the chosen font for the exact scale that makes FullText span
            // ItemSize.Width.
            var ext = LoaddedEffects.Font9.MeasureString(FullText);
            TextScale = ItemSize.Width / ext.X;
            Font = LoaddedEffects.GetFont(ext.Y * TextScale);
            ext = Font.MeasureString(FullText);
            TextScale = ItemSize.Width / ext.X;

            ItemSizeV = new Vector2(ItemSize.Width, ItemSize.Height);

            ItemSizeOrigin = new Vector2(ItemSize.Width / 2, ItemSize.Height / 2);
            if (Text2dItem != null)
            {
                // Uniform fit into the item, e.g. item 100x80 and icon 200x100 give min(0.5, 0.8)
                // = 0.5.
                ScaleText2dItem = Math.Min(ItemSize.Width / Text2dItem.Width, ItemSize.Height / Text2dItem.Height);
                Text2DItemOrigin = new Vector2(Text2dItem.Width / 2f, Text2dItem.Height / 2f);
            }
            else
            {
                ScaleText2dItem = 1;
            }
            ScaleText2dBorder = ScaleText2dItem;

            ScaleText2dItem *= IconScale;

            Text2DItemBorderScale = ItemSizeV;
            Text2DItemBgPos = Vector2.Zero;
            // Top-left offset that puts the scaled icon centre at the item's horizontal centre and
            // at Height / IconCenter vertically.
            Text2DItemPos = new Vector2(ItemSizeOrigin.X - (Text2DItemOrigin.X * ScaleText2dItem), (ItemSize.Height / IconCenter) - (Text2DItemOrigin.Y * ScaleText2dItem));


            // ItemRatio is the item share of a slot, and ItemRatioOrigin its half, the centre of
            // an item in slot units.
            ItemRatio = ItemSize.Width / ItemSizeWidth_ItemLeftMargin;
            ItemRatioOrigin = ItemRatio / 2;
            ItemsRectfSizeOrigin = new Vector2(ItemsRectf.Width / 2, ItemsRectf.Height / 2);
            LstTitlesCountCenter = (LstTitles.Count - 1) / 2f;

            _Padding = new Vector2(-Padding.Left, 0);

            if (SliderTransformMode == SliderTransformModes.Zero)
            {
                // Max lets the last slot end at the right edge and is clamped to Min when all
                // items fit, e.g. 10 slots of 100 in 360 px give -640.
                MinTransformX = ItemLeftMargin;
                MaxTransformX = -((LstTitles.Count * ItemSize.Width) + (LstTitles.Count * ItemLeftMargin)) + ItemsRectf.Width;
                if (MaxTransformX > MinTransformX)
                    MaxTransformX = MinTransformX;

                // Starts two area widths past the target on the side of the list half holding the
                // index, so the animated SelectValue at the end scrolls in from there.
                float value0 = (ItemSizeWidth_ItemLeftMargin) * SelectedIndex;
                float val = MinTransformX - value0;
                if (LstTitles.Count / 2f > SelectedIndex)
                    val -= ItemsRectf.Width * 2;
                else
                    val += ItemsRectf.Width * 2;

                Transform.X = val;
            }
            else
            {
                // Min centres item 0 and Max centres the last item; with width 400, item 100,
                // margin 20 and 5 items, Min = 150, full width = 580 (no trailing gap) and Max =
                // -330, and item 4 then sits at 150.
                MinTransformX = (ItemsRectf.Width / 2) - ItemSizeOrigin.X;
                float fullItemsWidth = ((LstTitles.Count * ItemSize.Width) + (LstTitles.Count * ItemLeftMargin));
                fullItemsWidth -= ItemLeftMargin;
                MaxTransformX = -fullItemsWidth + (ItemsRectf.Width / 2) + ItemSizeOrigin.X;

                float value0 = (ItemSizeWidth_ItemLeftMargin) * SelectedIndex;
                float val = MinTransformX - value0;
                if (LstTitles.Count / 2f > SelectedIndex)
                    val -= ItemsRectf.Width * 2;
                else
                    val += ItemsRectf.Width * 2;

                Transform.X = val;
            }

            // Finished handlers chain the fling-to-snap and slide-out-to-hide steps.
            TAnimation = new FloatAnimation();
            TAnimation.Finished += TAnimation_Finished;
            LoadingAnimation = new FloatAnimation();
            LoadingAnimation.Finished += LoadingAnimation_Finished;

            // Paint the static background and item background once; the render target is reset to
            // null after each.
            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            GraphicsDevice.SetRenderTarget(null);

            GraphicsDevice.SetRenderTarget(RT2dItemBg);
            DrawItemBg();
            GraphicsDevice.SetRenderTarget(null);

            RT2dControlLocation = Rectf.Location;
            RT2dItemsLocation = Rectf.Location + new Vector2(Padding.Left, Padding.Top);

            // Scrolls with animation from the start offset set above to the initial selection.
            SelectValue(SelectedIndex, true);
            base.LoadContent();
        }

        /// <summary>
        /// Rebuilds the layout for new titles, bounds, item size or icon, then resets the scroll
        /// offset and re-selects; GraphicsDevice and loaded content must already exist.
        /// </summary>
        public void ReInit(Rectanglef rect, Sizef itemSize, List<string> lstTitles, string text2dItemPath, int selectedIndex, bool animated)
        {
            LstTitles = lstTitles;
            // True whenever the path differs, including null to non-null; it also forces the
            // item-size caches to be rebuilt because the icon dimensions change.
            bool isSwitchedFromList = Text2dItemPath != text2dItemPath;
            Text2dItemPath = text2dItemPath;
            SelectedIndex = selectedIndex;

            if (isSwitchedFromList)
            {
                if (Text2dItem != null)
                {
                    Text2dItem.Dispose();
                    Text2dItem = null;
                }
                if (Text2dItemPath != null)
                    XnaHelper.LoadTexture(out Text2dItem, Text2dItemPath);
            }

            rect = rect.Scale(PlatformSpec.Scale);

            // A size change also counts as a location change, so Rectf is replaced in both cases.
            bool locationHasChanged = rect.X != Rectf.X || rect.Y != Rectf.Y || rect.Width != Rectf.Width || rect.Height != Rectf.Height;

            bool sizeHasChanged = rect.Width != Rectf.Width || rect.Height != Rectf.Height;
            if (locationHasChanged)
                Rectf = rect;

            if (sizeHasChanged)
            {
                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
                RT2dItems.Dispose();
                RT2dItems = null;
                RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)(Rectf.Width - (Padding.Left + Padding.Right)), (int)(Rectf.Height - (Padding.Top + Padding.Bottom)));
            }

            if (IsRenderPreviewAsCircle && Text2dItem != null)
                RenderPreviewAsCircle();

            if (locationHasChanged)
                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            bool itemSizeHasChanged = itemSize.Width != ItemSize.Width || itemSize.Height != ItemSize.Height;

            // Uses the Endf value still held from the previous layout; Endf is recomputed below.
            ThumbSize = Rectf.Width / ((LstTitles.Count / Endf));

            if (ThumbSize >= Rectf.Width)
                IsSliderNeeded = false;
            else
                IsSliderNeeded = true;

            ItemsRectfSizeOrigin = new Vector2(ItemsRectf.Width / 2, ItemsRectf.Height / 2);

            if (itemSizeHasChanged || isSwitchedFromList)
            {
                ItemSize = itemSize;
                ItemSizeV = new Vector2(ItemSize.Width, ItemSize.Height);

                ItemSizeOrigin = new Vector2(ItemSize.Width / 2, ItemSize.Height / 2);

                RT2dItemBg.Dispose();
                RT2dItemBg = null;
                RT2dItemBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height);

                if (Text2dItem != null)
                {
                    ScaleText2dItem = Math.Min(ItemSize.Width / Text2dItem.Width, ItemSize.Height / Text2dItem.Height);
                    Text2DItemOrigin = new Vector2(Text2dItem.Width / 2f, Text2dItem.Height / 2f);
                }
                else
                {
                    ScaleText2dItem = 1;
                }
                ScaleText2dBorder = ScaleText2dItem;
                ScaleText2dItem *= IconScale;

                Text2DItemBorderScale = ItemSizeV;
                Text2DItemBgPos = Vector2.Zero;
                Text2DItemPos = new Vector2(ItemSizeOrigin.X - (Text2DItemOrigin.X * ScaleText2dItem), (ItemSize.Height / IconCenter) - (Text2DItemOrigin.Y * ScaleText2dItem));

                ItemSizeWidth_ItemLeftMargin = ItemSize.Width + ItemLeftMargin;
                ItemRatio = ItemSize.Width / ItemSizeWidth_ItemLeftMargin;
                ItemRatioOrigin = ItemRatio / 2;
            }

            var ext = LoaddedEffects.Font9.MeasureString(FullText);
            TextScale = ItemSize.Width / ext.X;
            Font = LoaddedEffects.GetFont(ext.Y * TextScale);
            ext = Font.MeasureString(FullText);
            TextScale = ItemSize.Width / ext.X;

            // Same padded-width slot count as in LoadContent, now with the new item size.
            Endf = ((ItemsRectf.Width) / ItemSizeWidth_ItemLeftMargin);
            LstTitlesCountCenter = (LstTitles.Count - 1) / 2f;

            _Padding = new Vector2(-Padding.Left, 0);

            if (SliderTransformMode == SliderTransformModes.Zero)
            {
                MinTransformX = ItemLeftMargin;
                MaxTransformX = -((LstTitles.Count * ItemSize.Width) + (LstTitles.Count * ItemLeftMargin)) + ItemsRectf.Width;
                if (MaxTransformX > MinTransformX)
                    MaxTransformX = MinTransformX;
                // Zero mode resets to the first item at the left margin.
                Transform = new Vector2(ItemLeftMargin, 0);
            }
            else
            {
                MinTransformX = (ItemsRectf.Width / 2) - ItemSizeOrigin.X;
                float fullItemsWidth = ((LstTitles.Count * ItemSize.Width) + (LstTitles.Count * ItemLeftMargin));
                fullItemsWidth -= ItemLeftMargin;
                MaxTransformX = -fullItemsWidth + (ItemsRectf.Width / 2) + ItemSizeOrigin.X;

                // Centre mode centres the whole strip; Near mode then selects the middle index,
                // e.g. 2 for 5 titles.
                Transform = new Vector2(ItemsRectf.Width / 2 - fullItemsWidth / 2, 0);

                if (SliderSelectMode == SliderSelectModes.Near)
                    SelectedIndex = LstTitles.Count / 2;
            }

            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            GraphicsDevice.SetRenderTarget(null);

            GraphicsDevice.SetRenderTarget(RT2dItemBg);
            DrawItemBg();
            GraphicsDevice.SetRenderTarget(null);

            RT2dControlLocation = Rectf.Location;
            RT2dItemsLocation = Rectf.Location + new Vector2(Padding.Left, Padding.Top);

            // Same off-screen start as in LoadContent; with SelectedIndex -1 the offset stays
            // where it was set above and nothing is selected.
            if (SelectedIndex > -1)
            {
                float value0 = (ItemSizeWidth_ItemLeftMargin) * SelectedIndex;
                float val = MinTransformX - value0;
                if (lstTitles.Count / 2f > SelectedIndex)
                    val -= ItemsRectf.Width * 2;
                else
                    val += ItemsRectf.Width * 2;

                Transform.X = val;

                SelectValue(SelectedIndex, true);
            }

            // Slides the items up from the bottom of the screen.
            if (animated)
                StartLoadAnimation();

            base.LoadContent();
        }

        /// <summary>
        /// Crops the icon to a centred square of the shorter side (300x200 becomes 200x200,
        /// trimming 50 px each side), rounds it with ItemsCornerRadius, and swaps the result in as
        /// Text2dItem. It leaves the render target set to null.
        /// </summary>
        private void RenderPreviewAsCircle()
        {
            var width = Text2dItem.Width;
            var height = Text2dItem.Height;

            int min = 0;
            if (width > height)
                min = Text2dItem.Height;
            else
                min = Text2dItem.Width;

            var renderTarget1 = XnaHelper.CreateRenderTarget(GraphicsDevice, min, min);

            GraphicsDevice.SetRenderTarget(renderTarget1);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            // Drawing with origin at the texture centre onto the square centre crops both long
            // sides equally.
            SBatch.Draw(Text2dItem, new Vector2(min / 2f, min / 2f), null, Color.White, 0, new Vector2(width / 2f, height / 2f), Vector2.One, SpriteEffects.None, 0);
            SBatch.End();

            var renderTarget2 = XnaHelper.CreateRenderTarget(GraphicsDevice, min, min);
            GraphicsDevice.SetRenderTarget(renderTarget2);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            // The effect is applied before drawing in Immediate mode, so it acts on the square
            // drawn next.
            EffCornerRadiusImage.Parameters["RoundAmount"].SetValue(ItemsCornerRadius);
            EffCornerRadiusImage.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw((Texture2D)renderTarget1, new Rectangle(0, 0, min, min), Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);

            // The intermediate target and the old icon are disposed; the rounded target becomes
            // the owned icon.
            renderTarget1.Dispose();
            renderTarget1 = null;

            Text2dItem.Dispose();
            Text2dItem = null;

            Text2dItem = renderTarget2;
        }

        /// <summary>
        /// Applies a new bounding rectangle while keeping the current scroll position where
        /// possible.
        /// </summary>
        public void ReSize(Rectanglef rect)
        {
            // Read before the rect changes, so Centre mode can scroll back to the same item under
            // the new layout.
            float value = CalcCenterSliderValue(true);
            rect = rect.Scale(PlatformSpec.Scale);
            bool locationHasChanged = rect.X != Rectf.X || rect.Y != Rectf.Y || rect.Width != Rectf.Width || rect.Height != Rectf.Height;
            bool sizeHasChanged = rect.Width != Rectf.Width || rect.Height != Rectf.Height;
            if (locationHasChanged)
            {
                Rectf = rect;
                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

                // Screen-dependent caches follow the new location even when the size is unchanged.
                _Padding = new Vector2(-Padding.Left, 0);

                RT2dControlLocation = Rectf.Location;
                RT2dItemsLocation = Rectf.Location + new Vector2(Padding.Left, Padding.Top);
            }

            // Render targets and scroll bounds are rebuilt only on a real size change.
            if (sizeHasChanged)
            {
                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
                RT2dItems.Dispose();
                RT2dItems = null;
                RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)(Rectf.Width - (Padding.Left + Padding.Right)), (int)(Rectf.Height - (Padding.Top + Padding.Bottom)));

                ItemsRectfSizeOrigin = new Vector2(ItemsRectf.Width / 2, ItemsRectf.Height / 2);
                Endf = ((ItemsRectf.Width) / ItemSizeWidth_ItemLeftMargin);

                if (SliderTransformMode == SliderTransformModes.Zero)
                {
                    MinTransformX = ItemLeftMargin;
                    MaxTransformX = -((LstTitles.Count * ItemSize.Width) + (LstTitles.Count * ItemLeftMargin)) + ItemsRectf.Width;
                    if (MaxTransformX > MinTransformX)
                        MaxTransformX = MinTransformX;
                }
                else
                {
                    MinTransformX = (ItemsRectf.Width / 2) - ItemSizeOrigin.X;
                    float fullItemsWidth = ((LstTitles.Count * ItemSize.Width) + (LstTitles.Count * ItemLeftMargin));
                    fullItemsWidth -= ItemLeftMargin;
                    MaxTransformX = -fullItemsWidth + (ItemsRectf.Width / 2) + ItemSizeOrigin.X;

                    // Near mode snaps to the closest item; otherwise the earlier centre value is
                    // restored without animation.
                    if (SliderSelectMode == SliderSelectModes.Near)
                        SelectNearValue();
                    else
                        SelectValue(value, false);
                }

                GraphicsDevice.SetRenderTarget(RT2dControl);
                DrawBg();
                GraphicsDevice.SetRenderTarget(null);

                GraphicsDevice.SetRenderTarget(RT2dItemBg);
                DrawItemBg();
                GraphicsDevice.SetRenderTarget(null);

                // Repaints the items immediately instead of waiting for the dirty flag in Draw.
                GraphicsDevice.SetRenderTarget(RT2dItems);
                DrawListItems();
                GraphicsDevice.SetRenderTarget(null);
            }
        }

        /// <summary>
        /// Returns bounds in the caller's unscaled units, undoing the scale applied in the
        /// constructor.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Ends the fling chain: after a fling it starts a snap, and after a snap Near mode commits
        /// the rounded centre index.
        /// </summary>
        private void TAnimation_Finished(object sender, EventArgs e)
        {
            if (SliderSelectMode == SliderSelectModes.Near || SliderSelectMode == SliderSelectModes.OnlyAnimationNear)
            {
                if (SliderTransformMode == SliderTransformModes.Center)
                {
                    if (IsSelectNearValue)
                        SelectNearValue();
                    else if (SliderSelectMode == SliderSelectModes.Near)
                        SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                }
            }
        }

        public Matrix MatrixComponentAnimation;

        public bool IsComponentAnimation;
        private Vector2Animation TransformAnimationComp;
        private FloatAnimation ScaleAnimationComp;
        private bool IsHide;
        private bool IsDispose;

        /// <summary>
        /// Scales and moves the whole control with two animations sharing duration and delay; the
        /// component is forced enabled and visible so Update drives them.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing)
                return;

            // Marks disposal at once, so touch and scrolling stop and further calls are ignored
            // during the animation.
            if (isDispose)
                IsDisposing = true;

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
        /// Builds MatrixComponentAnimation each frame; once the move animation ends it finishes the
        /// hide or dispose request.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimationComp.IsAnimation)
            {
                // Scale stays 0 when the scale animation has ended, which selects the
                // translation-only branch.
                float scale = 0;

                if (ScaleAnimationComp.IsAnimation)
                    scale = ScaleAnimationComp.Update(gameTime);

                if (scale != 0)
                {
                    Vector2 trans = TransformAnimationComp.Update(gameTime);
                    // Scales about the top-centre of Rectf: move that point to the origin, scale,
                    // move it back, then add the animated offset.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -(Rectf.Y), 0)) * Matrix.CreateScale(scale, scale, 1f) * Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) * Matrix.CreateTranslation(new Vector3(trans.X, trans.Y, 0));
                }
                else
                {
                    // Translation only; the Vector2 becomes X and Y, with Z set to 1.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimationComp.Update(gameTime), 1));
                }
            }
            else
            {
                // Stop scrolling and repainting so the hidden content freezes.
                if (IsHide || IsDispose)
                {
                    IsRenderListItems = false;
                    TAnimation.Stop();
                }

                IsComponentAnimation = false;

                if (IsHide)
                {
                    Enabled = false;
                    Visible = false;
                }

                // Removes the component and disposes all resources, ending the dispose request.
                if (IsDispose)
                    Unload();
            }
        }

        /// <summary>
        /// Order matters: the component animation runs even while disposing, the scroll and load
        /// animations run every frame, and touch is read only on a new snapshot.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (IsComponentAnimation)
                ComponentAnimation(gameTime);

            if (IsDisposing)
                return;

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

            // Returns before base.Update when the snapshot is unchanged.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            else
                return;
            TCollection = LoaddedEffects.TCollection;

            // Only the first touch is used; a touch that starts outside the items area is ignored
            // unless a drag is already captured.
            if (TCollection.Count == 0 || IsDontTouch || (!IsTouchCaptured && !ItemsRectf.Contains(TCollection[0].Position)))
                return;

            TouchLoc = TCollection[0];

            PrevLoc = new TouchLocation();
            // No previous location means a fresh press, so it counts as a drag start.
            bool dragStarted = !TouchLoc.TryGetPreviousLocation(out PrevLoc);

            // A press and release within one snapshot starts and completes in the same frame, so
            // it is processed as a tap.
            if(!dragStarted && !IsTouchCaptured && PrevLoc.State == TouchLocationState.Pressed && TouchLoc.State == TouchLocationState.Released)
            {
                dragStarted = true;
                IsTouchCaptured = true;
            }

            // A move needs an active capture and a previous Pressed or Moved state.
            bool dragged = !dragStarted && IsTouchCaptured && TouchLoc.State != TouchLocationState.Released && (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == TouchLocationState.Moved);
            bool dragCompleted = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;

            if (dragStarted)
            {
                TAnimation.Stop();
                DragStarted();
            }

            if (dragged)
                Drag();

            if (dragCompleted)
                DragCompleted();

            // Zero mode highlights the pressed item on start and commits the selection on a
            // release that stayed under the tap tolerance.
            bool selectIndex = dragStarted;
            bool selectedIndex = dragCompleted && ClickDistance < SliderMoventmentClickTolerance;

            if (((SliderTransformMode == SliderTransformModes.Zero) & selectIndex))
                SetSelectingIndex();

            if (((SliderTransformMode == SliderTransformModes.Zero) & selectedIndex))
                SetSelectedIndex();
            base.Update(gameTime);
        }

        /// <summary>
        /// Hit test: for Transform.X -150, Padding.Left 10 and touch X 80, the strip position is
        /// 220, so with slot 100 found = 2.2, slot 2 and cut 0.2 ≤ ItemRatio 0.9 hit item 2
        /// horizontally.
        /// </summary>
        private void SetSelectedIndex()
        {
            Vector2 touchLoc = new Vector2(TouchLoc.Position.X - Rectf.X, TouchLoc.Position.Y - Rectf.Y);
            Vector2 trOnly = Transform - touchLoc - _Padding;
            var found = (((0 + -trOnly.X / (ItemSizeWidth_ItemLeftMargin))));
            // The cast truncates toward zero, so -0.3 gives slot 0 but cut -0.3 fails the hit
            // test.
            int fFound = (int)found;
            if (fFound < 0)
                fFound = 0;
            Vector2 vIt = new Vector2(trOnly.X + (fFound * ItemSize.Width) + (fFound * ItemLeftMargin), ItemsRectfSizeOrigin.Y - ItemSizeOrigin.Y);
            Rectanglef rectIt = new Rectanglef(vIt.X, vIt.Y, ItemSize.Width, ItemSize.Height);
            float cut = found - fFound;
            // Touch Y relative to the items area, compared with the item's vertically centred top.
            float rSurY = touchLoc.Y - Padding.Top;
            if (cut >= 0 && cut <= ItemRatio && (rSurY >= vIt.Y && rSurY <= vIt.Y + ItemSize.Height))
            {
                // Slots past the last title are ignored.
                if (LstTitles.Count > fFound)
                    SelectedIndex = fFound;
            }
            else if (IsUnselectItemIsPointOutSide)
            {
                SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Same hit test as SetSelectedIndex, but it updates the press highlight and always clears
        /// it on a miss.
        /// </summary>
        private void SetSelectingIndex()
        {
            Vector2 touchLoc = new Vector2(TouchLoc.Position.X - Rectf.X, TouchLoc.Position.Y - Rectf.Y);
            Vector2 trOnly = Transform - touchLoc - _Padding;
            var found = (((0 + -trOnly.X / (ItemSizeWidth_ItemLeftMargin))));
            int fFound = (int)found;
            if (fFound < 0)
                fFound = 0;
            Vector2 vIt = new Vector2(trOnly.X + (fFound * ItemSize.Width) + (fFound * ItemLeftMargin), ItemsRectfSizeOrigin.Y - ItemSizeOrigin.Y);
            Rectanglef rectIt = new Rectanglef(vIt.X, vIt.Y, ItemSize.Width, ItemSize.Height);
            float cut = found - fFound;
            float rSurY = touchLoc.Y - Padding.Top;
            if (cut >= 0 && cut <= ItemRatio && (rSurY >= vIt.Y && rSurY <= vIt.Y + ItemSize.Height))
            {
                if (LstTitles.Count > fFound)
                    SelectingIndex = fFound;
            }
            else
            {
                SelectingIndex = -1;
            }
        }

        /// <summary>
        /// Item i is centred when Transform.X + i * slot + ItemSize.Width / 2 equals the area
        /// centre, so i = (centre - Transform.X) / slot - ItemRatioOrigin. With Min 150, centre 200
        /// and slot 120 this gives 0.
        /// </summary>
        private float CalcCenterSliderValue(bool realValue = false)
        {
            float trOnly = -(Transform - ItemsRectfSizeOrigin).X;

            float value = trOnly;
            value = value / (ItemSizeWidth_ItemLeftMargin);
            value -= ItemRatioOrigin;
            // When realValue is false, the result is relative to the middle item.
            if (!realValue)
                value -= LstTitlesCountCenter;
            Value = value;
            // Only a value above the item count is replaced; negative values are returned
            // unchanged.
            if (LstTitles.Count < Value)
                Value = LstTitles.Count - 1;
            return Value;
        }

        /// <summary>
        /// Resets the tap distance and fling speed for the new gesture.
        /// </summary>
        private void DragStarted()
        {
            IsTouchCaptured = true;

            DragStartPos = TouchLoc.Position;

            ClickDistance = 0;

            LastDragDistance = 0;
        }

        private void Drag()
        {
            // In Zero mode, movement accumulates until it passes the tolerance and then cancels
            // the press highlight; Centre mode refreshes Value instead.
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

            // Only X follows the finger, then Transform.X is clamped into [MaxTransformX,
            // MinTransformX].
            var drag = TouchLoc.Position - PrevLoc.Position;

            LastDragDistance = drag.X;

            Transform.X += drag.X;

            if (Transform.X <= MaxTransformX)
                Transform.X = MaxTransformX;

            if (Transform.X >= MinTransformX)
                Transform.X = MinTransformX;

            IsRenderListItems = true;
        }

        /// <summary>
        /// Ends the gesture: a fast last movement flings, and a slow one snaps in Centre+Near mode.
        /// </summary>
        private void DragCompleted()
        {
            SelectingIndex = -1;
            IsTouchCaptured = false;

            DragEndPos = TouchLoc.Position;
            // The straight start-to-end distance also counts, so a tap that drifts between
            // snapshots can still exceed the tolerance.
            if (ClickDistance < SliderMoventmentClickTolerance)
                ClickDistance += Vector2.Distance(DragStartPos, DragEndPos);

            var distance = LastDragDistance;

            // OnlyAnimationNear uses the near threshold inclusively; the other modes use the
            // general threshold exclusively.
            if ((SliderSelectMode == SliderSelectModes.OnlyAnimationNear && Math.Abs(distance) >= AnimationNearMinDistance) || (SliderSelectMode != SliderSelectModes.OnlyAnimationNear && Math.Abs(distance) > AnimationMinDistance))
            {
                var from = Transform.X;

                // The target goes past the release point by the last delta times the scaled swipe
                // multiplier, then is clamped to the bounds.
                var to = Transform.X + (distance * PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.SwipeMultiplier * PlatformSpec.Scale));

                if (to <= MaxTransformX)
                {
                    to = MaxTransformX;

                    // Hitting a bound in Centre+Near commits the index at the current position
                    // before the animation.
                    if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                        SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                }
                if (to >= MinTransformX)
                {
                    to = MinTransformX;

                    if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                        SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                }

                TAnimation.Init(from, to, 0, ItemsRectf.Width, Quadratic.EaseOut, MaxDuralation, false, false, 0);

                // TAnimation_Finished will snap after this fling.
                IsSelectNearValue = true;
            }
            else
            {
                if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                {
                    SelectNearValue();

                    IsRenderListItems = true;
                }
            }

            IsRenderListItems = true;
        }

        /// <summary>
        /// Snaps so an item centre meets the area centre; for example 2.3 shifts right by 0.3 slot
        /// to 2, and 2.7 shifts left by 0.3 slot to 3.
        /// </summary>
        private void SelectNearValue()
        {
            var cenVal = Math.Abs(CalcCenterSliderValue(true));

            float iFound = (int)cenVal;
            float cutFound = cenVal - iFound;

            float from = Transform.X;
            float to = 0.0f;

            if (cutFound <= 0.5f)
            {
                to = Transform.X + ItemSizeWidth_ItemLeftMargin * cutFound;
            }
            else
            {
                to = Transform.X - ItemSizeWidth_ItemLeftMargin * (1 - cutFound);
            }

            // Already aligned: commit the index without animating.
            if (Transform.X == to)
            {
                SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                return;
            }

            if (to >= MinTransformX)
            {
                to = MinTransformX;
                if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                    SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
            }
            if (to <= MaxTransformX)
            {
                to = MaxTransformX;
                if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                    SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
            }

            // Cleared first so that this snap's Finished handler commits the index instead of
            // snapping again.
            IsSelectNearValue = false;

            TAnimation.Init(from, to, 0, ItemsRectf.Width, Quadratic.EaseOut, MaxDuralation, false, false, 0);
        }

        /// <summary>
        /// Scrolls so the item at selectValue sits where item 0 sits at MinTransformX; Zero mode
        /// adds half the area minus half an item to centre it, then clamps.
        /// </summary>
        public void SelectValue(float selectValue, bool animated = true)
        {
            TAnimation.Stop();

            var cenVal = Math.Abs(CalcCenterSliderValue(true));

            // For example, in Zero mode with width 360, item 90, margin 10 and value 5: 10 - 500 +
            // 180 - 45 gives -355.
            float absVal = (ItemSizeWidth_ItemLeftMargin * selectValue);
            float from = Transform.X;
            float to = MinTransformX - absVal;
            if (SliderTransformMode == SliderTransformModes.Zero)
                to += (ItemsRectf.Width / 2) - ItemSizeV.X / 2;

            if (to >= MinTransformX)
            {
                to = MinTransformX;
                if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                    SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
            }
            if (to <= MaxTransformX)
            {
                to = MaxTransformX;
                if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                    SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
            }

            if (!animated)
            {
                Transform.X = to;
                IsRenderListItems = true;
                // A pending snap is run now; otherwise Near mode takes the index from the new
                // position and the default mode takes the truncated value.
                if (IsSelectNearValue)
                    SelectNearValue();
                else
                {
                    if (SliderSelectMode == SliderSelectModes.Near)
                        SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                    else if (SliderSelectMode == default(SliderSelectModes))
                        SelectedIndex = (int)selectValue;
                }
                return;
            }
            else
            {
                // In the default mode the index is committed immediately, before the animation.
                if (SliderSelectMode == default(SliderSelectModes))
                    SelectedIndex = (int)selectValue;
            }

            TAnimation.Init(from, to, 0, ItemsRectf.Width, Quadratic.EaseOut, MaxDuralation, false, false, 0);
        }

        /// <summary>
        /// Private visibility intent read by LoadingAnimation_Finished, separate from Enabled,
        /// which stays true during every slide so that Update runs.
        /// </summary>
        private bool isEnabled = false;
        private bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
            }
        }
        private bool IsUnload = false;

        /// <summary>
        /// Slides Transform.Y from the full screen height to 0; DrawListItems staggers the items
        /// during the slide.
        /// </summary>
        public void StartLoadAnimation()
        {
            IsEnabled = true;

            Enabled = true;
            Visible = true;

            float from = PlatformSpec.RealResolution.Height;
            float to = 0;

            LoadingAnimation.Init(from, to, Quadratic.EaseOut, MaxDuralation, false, false, 0);
        }

        /// <summary>
        /// Slides down off screen; after it finishes the component is hidden, and unloaded when
        /// isUnload is true.
        /// </summary>
        public void StartUnLoadAnimation(bool isUnload = false)
        {
            IsUnload = isUnload;

            IsEnabled = false;

            Enabled = true;
            Visible = true;

            float from = 0;
            float to = PlatformSpec.RealResolution.Height;

            LoadingAnimation.Init(from, to, Quadratic.EaseOut, MaxDuralation, false, false, 0);
        }

        /// <summary>
        /// Variant that slides from one control height above, with its own duration parameter in
        /// place of the field.
        /// </summary>
        public void StartLoadAnimation(float MaxDuralation)
        {
            IsEnabled = true;

            Enabled = true;
            Visible = true;

            float from = -(Rectf.Height);
            float to = 0;

            LoadingAnimation.Init(from, to, Quadratic.EaseOut, MaxDuralation, false, false, 0);
        }

        /// <summary>
        /// Slides up by one control height, with the same hide and unload handling.
        /// </summary>
        public void StartUnLoadAnimation(float MaxDuralation, bool isUnload = false)
        {
            IsUnload = isUnload;

            IsEnabled = false;

            Enabled = true;
            Visible = true;

            float from = 0;
            float to = -(Rectf.Height);

            LoadingAnimation.Init(from, to, Quadratic.EaseOut, MaxDuralation, false, false, 0);
        }

        private void LoadingAnimation_Finished(object sender, EventArgs e)
        {
            if (!IsEnabled)
            {
                Enabled = false;
                Visible = false;
            }

            if (IsUnload)
                Unload();
        }

        /// <summary>
        /// Draws nothing when Enabled is false, whatever Visible is.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
                return;
            // Repaint the items only when dirty, then composite the cached targets.
            if (IsRenderListItems)
            {
                IsRenderListItems = false;
                GraphicsDevice.SetRenderTarget(RT2dItems);
                DrawListItems();
                GraphicsDevice.SetRenderTarget(null);
            }

            // During a component animation every layer uses MatrixComponentAnimation.
            if (IsComponentAnimation)
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            else
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);

            SBatch.Draw(RT2dControl, RT2dControlLocation, Color.White);
            SBatch.Draw(RT2dItems, RT2dItemsLocation, Color.White);

            if (IsSliderNeeded)
            {
                // The thumb shows only while scrolling or touching.
                if (TAnimation.IsAnimation || IsTouchCaptured)
                {
                    // Fraction of the scroll range: with Min 10, Max -640 and Transform.X -315 it
                    // is 0.5, which puts the thumb at the middle.
                    float differ = MaxTransformX - MinTransformX;
                    float what = (Transform.X - MinTransformX) / differ;

                    // A 4 px strip, scaled, along the bottom of the items area.
                    float pointHeight = 4 * PlatformSpec.Scale;

                    SBatch.Draw(Text2dPoint, RT2dItemsLocation + new Vector2((ItemsRectf.Width - ThumbSize) * what, ItemsRectf.Height - pointHeight), null, PlatformSpec.UIItemsBgColor, 0, Vector2.Zero, new Vector2(ThumbSize, pointHeight), SpriteEffects.None, 0);
                }
            }

            SBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Fills the inner rectangle with ControlBgColor and draws four border strips; tmp is
        /// always 0, the left edge.
        /// </summary>
        private void DrawBg()
        {
            GraphicsDevice.Clear(Color.Transparent);
            var rect = new Rectanglef(BorderThickness, BorderThickness, Rectf.Width - BorderThickness * 2, Rectf.Height - BorderThickness * 2);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            var tmp = (rect.X - BorderThickness);
            SBatch.Draw(Text2dPoint, new Vector2(rect.X, rect.Y), null, ControlBgColor, 0, Vector2.Zero, new Vector2(rect.Width, rect.Height), SpriteEffects.None, 0);
            SBatch.Draw(Text2dPoint, new Vector2(tmp, rect.Y - BorderThickness), null, BorderColor, 0, Vector2.Zero, new Vector2(rect.Width + BorderThickness * 2, BorderThickness), SpriteEffects.None, 0);
            SBatch.Draw(Text2dPoint, new Vector2(tmp, rect.Y), null, BorderColor, 0, Vector2.Zero, new Vector2(BorderThickness, rect.Height), SpriteEffects.None, 0);
            SBatch.Draw(Text2dPoint, new Vector2(rect.Width + rect.X, rect.Y), null, BorderColor, 0, Vector2.Zero, new Vector2(BorderThickness, rect.Height + BorderThickness), SpriteEffects.None, 0);
            SBatch.Draw(Text2dPoint, new Vector2(tmp, rect.Height + rect.Y), null, BorderColor, 0, Vector2.Zero, new Vector2(rect.Width + BorderThickness, BorderThickness), SpriteEffects.None, 0);
            SBatch.End();
        }

        /// <summary>
        /// Called while RT2dItemBg is the active target, after clearing it.
        /// </summary>
        private void DrawItemBg()
        {
            GraphicsDevice.Clear(Color.Transparent);
            XnaHelper.DrawRoundedRect(ItemSize, 0, ItemsCornerRadius);
        }

        /// <summary>
        /// Draws only slots that can be visible; for example Transform.X -250, slot 100 and Endf
        /// 3.6 give found 2.5, so items 2 to 6 are drawn.
        /// </summary>
        private void DrawListItems()
        {
            GraphicsDevice.Clear(Color.Transparent);
            Vector2 pos = Transform;

            var found = (((0 + -pos.X / (ItemSizeWidth_ItemLeftMargin))));
            int fFound = (int)found;
            int eFound = (int)Math.Ceiling(found + Endf);

            if (fFound < 0)
                fFound = 0;

            if (eFound > LstTitles.Count)
                eFound = LstTitles.Count;

            float y = Transform.Y;

            float diferr = 0;

            // During the slide, item i gets the fraction (eFound - i) / n of the offset, e.g. 1,
            // 0.8, 0.6, 0.4 and 0.2 for five items, so items on the left move farthest.
            if (LoadingAnimation.IsAnimation)
                diferr = 1.0f / (eFound - fFound);

            for (int i = fFound; i < eFound; i++)
            {
                if (LoadingAnimation.IsAnimation)
                    y = pos.Y * (diferr * (eFound - i));

                DrawListItem(new Vector2(pos.X + (i * ItemSize.Width) + (i * ItemLeftMargin), y + ItemsRectfSizeOrigin.Y - ItemSizeOrigin.Y), LstTitles[i], i == SelectedIndex || i == SelectingIndex ? ItemSelectedBgColor : ItemBgColor, i, eFound - i);
            }
        }

        /// <summary>
        /// Separate Begin/End batches keep the Immediate-mode blur effect scoped to the icon, so
        /// the background and title draw without it.
        /// </summary>
        private void DrawListItem(Vector2 pos, string content, Color color, int index, int count)
        {
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            if (ItemBorderMode == ItemBorderModes.Full)
                SBatch.Draw(Text2dPoint, pos, null, color, 0, Vector2.Zero, ItemSizeV, SpriteEffects.None, 0);
            else
            {
                SBatch.End();
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
                SBatch.Draw(RT2dItemBg, pos + Text2DItemBgPos, null, color, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 1);
                SBatch.End();
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            }

            // Blur grows with elapsed time up to mid-animation and shrinks after it, divided by
            // count, so items with more items to their right blur less.
            if (TAnimation.IsAnimation && AnimationBlurEffect)
            {
                var repoint = TAnimation.Duralation / 2;

                var val = Math.Abs(repoint - TAnimation.Elapsed);

                float blur = 0;

                if (TAnimation.Elapsed <= repoint)
                    blur = TAnimation.Elapsed;
                else
                    blur = (TAnimation.Duralation - TAnimation.Elapsed);

                EffFastBlur.Parameters["BlurAmount"].SetValue((blur / 5.0f) / count);

                // The blur centre sits on the side that depends on the scroll direction.
                if (TAnimation.From > TAnimation.To)
                    EffFastBlur.Parameters["Center"].SetValue(new Vector2(0, 0.5f));
                else
                    EffFastBlur.Parameters["Center"].SetValue(new Vector2(1, 0.5f));
                EffFastBlur.CurrentTechnique.Passes[0].Apply();
            }

            if (Text2dItem != null)
            {
                SBatch.Draw(Text2dItem, pos + Text2DItemPos, null, Color.White, 0, Vector2.Zero, ScaleText2dItem, SpriteEffects.None, 1);
            }

            SBatch.End();

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);

            // Centre the scaled title horizontally and at Height / TextCenter vertically.
            var size = Font.MeasureString(content) * TextScale / 2;

            SBatch.DrawString(Font, content, pos + new Vector2(ItemSizeOrigin.X - size.X, (ItemSize.Height / TextCenter) - size.Y), TextColor, 0, Vector2.Zero, TextScale, SpriteEffects.None, 1);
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
        /// Stops updating and drawing by leaving Game.Components, unloads the animations, and
        /// disposes every owned target and texture before base.Dispose.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);

            TAnimation.Unload();
            LoadingAnimation.Unload();

            if (TransformAnimationComp != null)
                TransformAnimationComp.Unload();

            if (ScaleAnimationComp != null)
                ScaleAnimationComp.Unload();

            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dItems.Dispose();
            RT2dItems = null;
            RT2dItemBg.Dispose();
            RT2dItemBg = null;
            Text2dPoint.Dispose();
            Text2dPoint = null;

            if (Text2dItem != null)
            {
                Text2dItem.Dispose();
                Text2dItem = null;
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
