/*
 * Shows a horizontally scrolling strip of items, each one the shared preview image recoloured
 * through its own lookup texture by a shader, with its title, and lets touch drags, flings and
 * taps scroll it and choose an item. LoadContent and the ReInit overloads compute the layout
 * caches, the scroll limits MinTransformX/MaxTransformX and the font scale, prerender the
 * background and item background into render targets, then animate toward SelectedIndex. Update
 * advances the scroll, loading and component animations, then reads the first touch of the shared
 * LoaddedEffects collection once per new collection index and routes it through DragStarted, Drag
 * and DragCompleted. Snapping and selection depend on SliderTransformMode and SliderSelectMode,
 * and their results land in Transform and the IsRenderListItems flag, which Draw uses to refresh
 * the items target before compositing. Unload releases the textures and render targets the control
 * holds and removes it from the game.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Color = Microsoft.Xna.Framework.Color;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;
using XnaRectangle = Microsoft.Xna.Framework.Rectangle;
using XnaRectanglef = SharedClasses.Rectanglef;
using XNAAnimation;

namespace XnaUI
{
    /// <summary>
    /// Output is composited from three render targets each Draw; item positions follow Transform,
    /// so any change to Transform.X or the selection must be paired with setting IsRenderListItems,
    /// or the items target keeps showing the old frame.
    /// </summary>
    public class UIListView_LookUp : DrawableGameComponent
    {
        /// <summary>
        /// Lookup textures indexed by item position: DrawListItem reads LstLookUpTextures[index]
        /// for every drawn title, so the list must hold at least as many entries as LstTitles.
        /// Unload and both ReInit overloads dispose its entries, including a list handed in by a
        /// caller.
        /// </summary>
        List<Texture2D> lstLookUpTextures;
        public List<Texture2D> LstLookUpTextures { get { return lstLookUpTextures; } private set { lstLookUpTextures = value; } }

        //hardware / graphics variables
        SpriteBatch SBatch;
        /// <summary>
        /// RT2dControl holds the background and border from DrawBg, RT2dItems the visible items
        /// from DrawListItems, RT2dItemBg one rounded item background stamped under each item;
        /// their sizes follow Rectf, Padding and ItemSize and are recreated when those change.
        /// </summary>
        RenderTarget2D RT2dControl, RT2dItems, RT2dItemBg;
        /// <summary>
        /// Text2dPoint is a 1x1 white texture stretched and tinted to draw rectangles, the slider
        /// thumb and the lookup mask; Text2dItem is the preview image drawn inside every item.
        /// </summary>
        Texture2D Text2dPoint, Text2dItem;

        Effect EffLookup, EffCornerRadiusImage;
        Effect EffFastBlurLookup;

        SpriteFont Font;

        /// <summary>
        /// When true, a tap in Zero transform mode that lands outside every item clears
        /// SelectedIndex to -1; when false such a tap keeps the current selection.
        /// </summary>
        public bool IsUnselectItemIsPointOutSide;
        public bool AnimationBlurEffect;
        public bool IsRenderPreviewAsCircle;

        /// <summary>
        /// ThumbSize is the slider thumb width in pixels; IsSliderNeeded is false when the thumb
        /// would be at least as wide as the control, meaning all items already fit.
        /// </summary>
        bool IsSliderNeeded;
        float ThumbSize;

        /// <summary>
        /// Both are divisors of ItemSize.Height: the preview is centred vertically at
        /// ItemSize.Height / IconCenter, and the title's bottom sits at ItemSize.Height /
        /// TextCenter less four scaled pixels, so 2 puts the icon centre at mid-height.
        /// </summary>
        public float TextCenter, IconCenter;
        /// <summary>
        /// Multiplies the fitted preview scale: 1 draws the preview at the largest size that fits
        /// the item, 0.5 at half that.
        /// </summary>
        public float IconScale;
        public float BorderThickness;
        /// <summary>
        /// Duration given to the scroll and loading animations, except for the StartLoadAnimation
        /// and StartUnLoadAnimation overloads that take their own.
        /// </summary>
        public float MaxDuralation;
        private bool _IsDontTouch = false;
        public bool IsTouchCaptured { get; private set; }
        public bool IsDisposing { get; private set; }
        /// <summary>
        /// Setting this true also drops any touch capture, so a drag in progress stops being
        /// tracked and Update ignores touches until it is set false again.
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
                {
                    IsTouchCaptured = false;
                }
            }
        }
        public Color ItemBgColor, BorderColor, ItemSelectedBgColor, ControlBgColor, TextColor;
        public string[] LstTitles { get; private set; }
        string[] LstLookUpsPath;
        string Text2dItemPath;
        public float ItemLeftMargin;
        public Margin Padding;
        public Sizef ItemSize;
        public float ItemsCornerRadius;
        public ItemBorderModes ItemBorderMode;
        public SliderSelectModes SliderSelectMode;
        public SliderTransformModes SliderTransformMode;

        /// <summary>
        /// Sprite batch transform used by Draw while IsComponentAnimation is true;
        /// ComponentAnimation rebuilds it each update from the scale and translation animations.
        /// </summary>
        public Matrix MatrixComponentAnimation = Matrix.Identity;
        public bool IsComponentAnimation;
        private Vector2Animation TransformAnimationComp;
        private FloatAnimation ScaleAnimationComp;
        /// <summary>
        /// IsHide and IsDispose remember what to do when the component animation ends: hide the
        /// control, or unload it.
        /// </summary>
        private bool IsHide;
        private bool IsDispose;
        /// <summary>
        /// Drives Transform.X for flings, snaps and programmatic selection; its Finished event
        /// leads to snapping in the Near modes.
        /// </summary>
        public FloatAnimation TAnimation { get; private set; }

        /// <summary>
        /// Item under a press in Zero transform mode, drawn with ItemSelectedBgColor until the
        /// finger moves past the click tolerance or lifts; -1 means none.
        /// </summary>
        int SelectingIndex = -1;

        bool isEnabled;
        bool IsUnload;
        /// <summary>
        /// Drives Transform.Y for the slide-in and slide-out of the items; the background target
        /// does not move with it.
        /// </summary>
        public FloatAnimation LoadingAnimation { get; private set; }
        /// <summary>
        /// Dirty flag for RT2dItems: Draw redraws the items and clears it when set. It starts true
        /// so the first Draw fills the target.
        /// </summary>
        bool IsRenderListItems = true;


        /// <summary>
        /// Minimum last-frame horizontal movement, in scaled pixels, for a release to start a
        /// fling; AnimationNearMinDistance takes its place in OnlyAnimationNear mode.
        /// </summary>
        float AnimationMinDistance = PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.AnimationMinDistance * PlatformSpec.Scale);
        float AnimationNearMinDistance = PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.AnimationNearMinDistance * PlatformSpec.Scale);
        float SliderMoventmentClickTolerance = PlatformSpec.ClickTolerance;
        /// <summary>
        /// Horizontal movement of the last Drag frame, reused by DragCompleted as the fling speed.
        /// </summary>
        float LastDragDistance;
        /// <summary>
        /// Set when a fling starts so that, once its animation finishes, TAnimation_Finished runs a
        /// snap; SelectNearValue clears it so the end of the snap commits the selection instead.
        /// </summary>
        bool IsSelectNearValue;

        /// <summary>
        /// Control bounds in scaled pixels; ItemsRectf is the same area shrunk by Padding and is
        /// the region where a new touch must start.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        /// <summary>
        /// Reference string measured to size the title font: TextScale makes its width equal
        /// ItemSize.Width, and every title is drawn at that same scale.
        /// </summary>
        public string FullText = "-111110-";

        /// <summary>
        /// Limits for Transform.X. MinTransformX is the largest offset, list at its start;
        /// MaxTransformX the smallest, list at its end. Drag and the animation targets clamp into
        /// this range.
        /// </summary>
        float MinTransformX, MaxTransformX;
        Vector2 DragStartPos;
        Vector2 DragEndPos;
        /// <summary>
        /// X is the offset of item 0's left edge inside RT2dItems; Y is the vertical offset set by
        /// LoadingAnimation.
        /// </summary>
        Vector2 Transform = XnaVector2.Zero;
        /// <summary>
        /// Finger travel accumulated during one press, compared with SliderMoventmentClickTolerance
        /// to tell a tap from a drag.
        /// </summary>
        float ClickDistance;

        TouchCollection TCollection;
        TouchLocation TouchLoc, PrevLoc;
        public int SelectedIndex { get; private set; }
        public float Value { get; private set; }

        /// <summary>
        /// Index of the shared touch collection last handled; Update handles touch only when
        /// LoaddedEffects.TCollectionIndex differs, so one touch frame is not processed twice.
        /// </summary>
        int TCollectionIndex = -1;

        //vector 2 prepare
        XnaVector2 RT2dControlLocation;
        XnaVector2 RT2dItemsLocation, ItemSizeOrigin,
            ItemSizeV, Text2DItemOrigin, Text2DItemBgPos, Text2DItemPos, ItemsRectfSizeOrigin;

        /// <summary>
        /// ItemSizeWidth_ItemLeftMargin is the pitch from one item's left edge to the next;
        /// ItemRatio is the part of that pitch the item covers, ItemRatioOrigin half of it;
        /// LstTitlesCountCenter is the middle index, 2 for five titles.
        /// </summary>
        float ScaleText2dItem, ScaleText2dBorder, ItemSizeWidth_ItemLeftMargin, ItemRatio, ItemRatioOrigin, LstTitlesCountCenter;
        /// <summary>
        /// Negative left padding; subtracting it from a transform shifts touch positions from
        /// control space into items-area space.
        /// </summary>
        XnaVector2 _Padding;

        /// <summary>
        /// Endf is how many item pitches fit across the items area, e.g. 300 / 120 = 2.5.
        /// </summary>
        float Endf, TextScale;

        //constructor 1
        public UIListView_LookUp(Game game, Rectanglef rect, string[] lstTitles, string[] lstLookUpsPath,
            string text2dItemPath, int selectedIndex)
            : base(game)
        {
            // Scaled once here; all layout works in scaled pixels and GetRectf divides the scale
            // back out. This overload loads the preview from text2dItemPath and the lookup
            // textures from paths in LoadContent.
            Rectf = rect.Scale(PlatformSpec.Scale);

            LstTitles = lstTitles;
            LstLookUpsPath = lstLookUpsPath;
            Text2dItemPath = text2dItemPath;
            SelectedIndex = selectedIndex;
        }

        //constructor 2
        public UIListView_LookUp(Game game, Rectanglef rect, string[] lstTitles, string[] lstLookUpsPath,
            Texture2D text2dItem, int selectedIndex)
            : base(game)
        {
            Rectf = rect.Scale(PlatformSpec.Scale);

            LstTitles = lstTitles;
            LstLookUpsPath = lstLookUpsPath;
            // Takes the preview texture directly; lookup textures are still loaded from paths in
            // LoadContent.
            Text2dItem = text2dItem;
            SelectedIndex = selectedIndex;
        }
        //constructor 3
        public UIListView_LookUp(Game game, Rectanglef rect, string[] lstTitles, List<Texture2D> lstTextures,
            Texture2D text2dItem, int selectedIndex)
            : base(game)
        {
            Rectf = rect.Scale(PlatformSpec.Scale);

            LstTitles = lstTitles;
            // Ready lookup textures make LoadContent skip path loading; the control disposes them
            // in Unload and ReInit.
            LstLookUpTextures = lstTextures;
            Text2dItem = text2dItem;
            SelectedIndex = selectedIndex;
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        /// <summary>
        /// Builds layout caches, render targets and animations from fields set beforehand, so
        /// Padding, ItemSize, ItemLeftMargin, IconScale, IconCenter, the modes and
        /// IsRenderPreviewAsCircle must be assigned first. It ends by prerendering static parts and
        /// animating toward SelectedIndex.
        /// </summary>
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            ItemSizeWidth_ItemLeftMargin = ItemSize.Width + ItemLeftMargin;
            // Example: width 300, no padding, items 100 wide with a 20 margin give Endf = 300 /
            // 120 = 2.5 visible pitches.
            Endf = (Rectf.Width - (Padding.Left + Padding.Right)) / ItemSizeWidth_ItemLeftMargin;

            Rectf.Scale(1 / PlatformSpec.Scale);
            // Thumb width is the control width scaled by visible over total items: with Endf 2.5
            // and 5 titles, 300 / (5 / 2.5) = 150, so a slider is needed; with 2 titles the thumb
            // would be 375 and none is.
            ThumbSize = Rectf.Width / (LstTitles.Length / Endf);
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


            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            // The items target excludes Padding, so item coordinates inside it start at the padded
            // edge.
            RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)(Rectf.Width - (Padding.Left + Padding.Right)), (int)(Rectf.Height - (Padding.Top + Padding.Bottom)));
            RT2dItemBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height);

            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // White lets SpriteBatch tinting give any colour, and scaling gives any rectangle
            // size.
            Text2dPoint.SetData(new[] { Microsoft.Xna.Framework.Color.White.PackedValue });


            // Only the path constructor sets Text2dItemPath; the other two already supplied
            // Text2dItem.
            if (Text2dItemPath != null)
            {
                XnaHelper.LoadTexture(out Text2dItem, Text2dItemPath, true, false, false, false, true);
            }



            // The lookup, corner-radius and blur effects come from LoaddedEffects and are neither
            // created nor disposed by this class.
            EffLookup = LoaddedEffects.LookupEffect;
            EffCornerRadiusImage = LoaddedEffects.CornerRadiusImage;
            EffFastBlurLookup = LoaddedEffects.FastBlurLookup;

            // Runs before the scale and origin below are computed, so they use the cropped square
            // preview.
            if (IsRenderPreviewAsCircle)
            {
                RenderPreviewAsCircle();
            }

            // Null only for the two path-based constructors; one texture is loaded per path, in
            // order, so index i matches title i.
            if (LstLookUpTextures == null)
            {
                LstLookUpTextures = new List<Texture2D>();

                for (int i = 0; i < LstLookUpsPath.Length; i++)
                {
                    Texture2D Text = null;

                    XnaHelper.LoadTexture(out Text, LstLookUpsPath[i], true, false, false, false, true);
                    LstLookUpTextures.Add(Text);
                }
            }

            // Two-pass font choice: measure FullText in Font9, find the scale fitting it to the
            // item width, ask GetFont for a font of the resulting height, then re-measure.
            // Example: a 60-wide, 10-high measure for a 120-wide item gives scale 2 and a
            // requested height of 20.
            Vector2 textSize;
            textSize = LoaddedEffects.Font9.MeasureString(FullText);
            TextScale = (ItemSize.Width / textSize.X);

            Font = LoaddedEffects.GetFont(textSize.Y * TextScale);

            // Recomputed with the chosen font so titles drawn at TextScale still match the item
            // width if GetFont returned a different size.
            textSize = Font.MeasureString(FullText);
            TextScale = (ItemSize.Width / textSize.X);

            ItemsRectf = new Rectanglef(
                Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            ItemSizeV = new XnaVector2(ItemSize.Width, ItemSize.Height);
            ItemSizeOrigin = new XnaVector2(ItemSize.Width / 2, ItemSize.Height / 2);


            // Largest uniform scale fitting the preview in the item: a 200x100 image in a 100x80
            // item gives min(0.5, 0.8) = 0.5.
            ScaleText2dItem = Math.Min(ItemSize.Width / Text2dItem.Width, ItemSize.Height / Text2dItem.Height);
            Text2DItemOrigin = new XnaVector2(Text2dItem.Width / 2f, Text2dItem.Height / 2f);



            // The border scale keeps the plain fit, taken before IconScale is applied to the drawn
            // preview.
            ScaleText2dBorder = ScaleText2dItem;
            ScaleText2dItem *= IconScale;

            Text2DItemBgPos = XnaVector2.Zero;
            // Top-left of the scaled preview inside an item: centred horizontally and centred
            // vertically on ItemSize.Height / IconCenter. With height 80 and IconCenter 2, a
            // 100-high image at scale 0.5 starts at y = 40 - 25 = 15.
            Text2DItemPos = new XnaVector2((ItemSizeOrigin.X - Text2DItemOrigin.X * ScaleText2dItem),
                                (ItemSize.Height / IconCenter) - Text2DItemOrigin.Y * ScaleText2dItem);

            // With width 100 and margin 20, ItemRatio is 100 / 120, about 0.83; hit tests accept
            // fractional positions up to this, and the rest of the pitch is the gap.
            ItemRatio = ItemSize.Width / ItemSizeWidth_ItemLeftMargin;
            ItemRatioOrigin = ItemRatio / 2;

            ItemsRectfSizeOrigin = new XnaVector2(ItemsRectf.Width / 2, ItemsRectf.Height / 2);
            LstTitlesCountCenter = ((LstTitles.Length - 1) / (float)2);
            _Padding = new XnaVector2(-Padding.Left, 0);

            // Zero mode lines items up from the left edge: Min leaves one margin before item 0,
            // Max brings the last item's trailing margin to the right edge. Five 100-wide items
            // with 20 margins in a 300-wide area give Min 20, Max -600 + 300 = -300.
            if (SliderTransformMode == SliderTransformModes.Zero)
            {
                MinTransformX = ItemLeftMargin;
                MaxTransformX = -(LstTitles.Length * ItemSize.Width +
                    (LstTitles.Length * ItemLeftMargin)) + ItemsRectf.Width;

                // When all items fit, Max would exceed Min; pinning it to Min leaves no room to
                // scroll.
                if (MaxTransformX > MinTransformX)
                {
                    MaxTransformX = MinTransformX;
                }

                // The start position is put two items-area widths past the target, on a side
                // chosen by whether SelectedIndex is in the first half, so the SelectValue call at
                // the end animates the list in from there.
                float itemSize = ItemSizeWidth_ItemLeftMargin * SelectedIndex;
                float Offset = MinTransformX - itemSize;



                if (LstTitles.Length / (float)2 > SelectedIndex)
                {
                    Offset = Offset - (ItemsRectf.Width * 2);
                }
                else
                {
                    Offset = Offset + (ItemsRectf.Width * 2);
                }

                Transform.X = Offset;
            }
            else
            {
                // Center mode lets each item reach the middle: Min centres item 0, Max the last
                // item. With a 300-wide area, 100-wide items, 20 margins and five items, Min =
                // 100, totalWidth = 580, Max = -580 + 150 + 50 = -380, and item 4's left edge
                // lands at -380 + 480 = 100.
                MinTransformX = (ItemsRectf.Width / 2) - ItemSizeOrigin.X;
                float totalWidth = (LstTitles.Length * ItemSize.Width) + (LstTitles.Length * ItemLeftMargin);
                totalWidth -= ItemLeftMargin;
                MaxTransformX = -totalWidth + (ItemsRectf.Width / 2) + ItemSizeOrigin.X;
                float itemSize = ItemSizeWidth_ItemLeftMargin * SelectedIndex;
                float Offset = MinTransformX - itemSize;



                if (LstTitles.Length / (float)2 > SelectedIndex)
                {
                    Offset = Offset - (ItemsRectf.Width * 2);
                }
                else
                {
                    Offset = Offset + (ItemsRectf.Width * 2);
                }

                Transform.X = Offset;
            }

            // Animations are created here, so Update and Draw, which read them without null
            // checks, depend on LoadContent having run.
            TAnimation = new FloatAnimation();
            TAnimation.Finished += TAnimation_Finished;

            LoadingAnimation = new FloatAnimation();
            LoadingAnimation.Finished += LoadingAnimation_Finished;

            // The background and item background are drawn once into their targets; the device
            // returns to the back buffer after each.
            GraphicsDevice.SetRenderTarget(RT2dControl);

            DrawBg();

            GraphicsDevice.SetRenderTarget(null);

            GraphicsDevice.SetRenderTarget(RT2dItemBg);

            DrawItemBg();

            GraphicsDevice.SetRenderTarget(null);

            // Screen positions for compositing the two targets; the items target is offset by the
            // top-left padding.
            RT2dControlLocation = Rectf.Location;
            RT2dItemsLocation = Rectf.Location + new XnaVector2(Padding.Left, Padding.Top);

            // Starts TAnimation from the off-side start position toward the selected item.
            SelectValue(SelectedIndex);
            base.LoadContent();
        }

        /// <summary>
        /// Rebuilds the control for new titles, lookup paths, bounds and item size while keeping
        /// the same instance. It reloads the preview only when its path changed, disposes and
        /// reloads all lookup textures, and recomputes the caches that depend on what changed.
        /// Transform resets to the mode's base position before the selected item is animated into
        /// view.
        /// </summary>
        public void ReInit(Rectanglef rect, Sizef itemSize, string[] lstTitles, string[] lstLookUpsPath,
            string text2dItemPath, int selectedIndex, bool animated)
        {
            LstTitles = lstTitles;
            LstLookUpsPath = lstLookUpsPath;

            // Compared before the field is overwritten; a changed path disposes the old preview
            // and loads the new one.
            bool isText2dItemChanged = Text2dItemPath != text2dItemPath;
            Text2dItemPath = text2dItemPath;
            SelectedIndex = selectedIndex;
            if (isText2dItemChanged)
            {
                Text2dItem.Dispose();
                Text2dItem = null;
                XnaHelper.LoadTexture(out Text2dItem, Text2dItemPath, true, false, false, false, true);
            }

            // The incoming rect is in unscaled units like the constructors'; isResized covers any
            // change, isSizeChanged only width or height, which is what forces new render targets.
            rect = rect.Scale(PlatformSpec.Scale);
            bool isResized = rect.X != Rectf.X || rect.Y != Rectf.Y || rect.Width != Rectf.Width || rect.Height != Rectf.Height;
            bool isSizeChanged = rect.Width != Rectf.Width || rect.Height != Rectf.Height;



            if (isResized)
            {
                Rectf = rect;
            }


            if (isSizeChanged)
            {
                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);

                RT2dItems.Dispose();
                RT2dItems = null;
                RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice,
                        (int)(Rectf.Width - (Padding.Left + Padding.Right)), (int)(Rectf.Height - (Padding.Top + Padding.Bottom)));
            }

            // Applied to whatever Text2dItem now holds, whether just reloaded or kept.
            if (IsRenderPreviewAsCircle)
            {
                RenderPreviewAsCircle();
            }
            // Walks backwards so RemoveAt never shifts an element still to be visited; each
            // texture is disposed before removal.
            for (int i = LstLookUpTextures.Count - 1; i >= 0; i--)
            {
                LstLookUpTextures[i].Dispose();
                LstLookUpTextures[i] = null;
                LstLookUpTextures.RemoveAt(i);
            }

            // Forces a full collection after releasing the textures, before the replacements are
            // loaded.
            GC.Collect();

            for (int i = 0; i < LstLookUpsPath.Length; i++)
            {
                Texture2D Text = null;

                XnaHelper.LoadTexture(out Text, LstLookUpsPath[i], true, false, false, false, true);
                LstLookUpTextures.Add(Text);
            }

            if (isResized)
            {
                ItemsRectf = new Rectanglef(
                    Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                    Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            }

            // Read before ItemSize is overwritten so the item-dependent caches below are rebuilt
            // only on a real change or a new preview.
            bool isItemSizeChanged = itemSize.Width != ItemSize.Width || itemSize.Height != ItemSize.Height;

            ThumbSize = Rectf.Width / (LstTitles.Length / Endf);
            if (ThumbSize >= Rectf.Width)
            {
                IsSliderNeeded = false;
            }
            else
            {
                IsSliderNeeded = true;
            }

            if (isItemSizeChanged || isText2dItemChanged)
            {
                ItemSize = itemSize;
                ItemSizeV = new XnaVector2(ItemSize.Width, ItemSize.Height);

                ItemSizeWidth_ItemLeftMargin = ItemSize.Width + ItemLeftMargin;
                ItemRatio = ItemSize.Width / ItemSizeWidth_ItemLeftMargin;
                ItemRatioOrigin = ItemRatio / 2;

                ItemSizeV = new XnaVector2(ItemSize.Width, ItemSize.Height);
                ItemSizeOrigin = new XnaVector2(ItemSize.Width / 2, ItemSize.Height / 2);

                RT2dItemBg.Dispose();
                RT2dItemBg = null;
                RT2dItemBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height);

                if (Text2dItem != null)
                {
                    ScaleText2dItem = Math.Min(ItemSize.Width / Text2dItem.Width, ItemSize.Height / Text2dItem.Height);
                    Text2DItemOrigin = new XnaVector2(Text2dItem.Width / 2f, Text2dItem.Height / 2f);
                }
                else
                {
                    // Without a preview the scale falls back to 1 and Text2DItemOrigin keeps its
                    // previous value.
                    ScaleText2dItem = 1;
                }



                ScaleText2dBorder = ScaleText2dItem;
                ScaleText2dItem *= IconScale;

                Text2DItemBgPos = XnaVector2.Zero;
                Text2DItemPos = new XnaVector2((ItemSizeOrigin.X - Text2DItemOrigin.X * ScaleText2dItem),
                                 (ItemSize.Height / IconCenter) - Text2DItemOrigin.Y * ScaleText2dItem);
            }


            // These depend on ItemsRectf and the title count, so they are refreshed on every call.
            ItemsRectfSizeOrigin = new XnaVector2(ItemsRectf.Width / 2, ItemsRectf.Height / 2);
            Endf = ItemsRectf.Width / ItemSizeWidth_ItemLeftMargin;
            LstTitlesCountCenter = ((LstTitles.Length - 1) / (float)2);
            _Padding = new XnaVector2(-Padding.Left, 0);



            Vector2 textSize;
            textSize = LoaddedEffects.Font9.MeasureString(FullText);
            TextScale = (ItemSize.Width / textSize.X);

            Font = LoaddedEffects.GetFont(textSize.Y * TextScale);

            textSize = Font.MeasureString(FullText);
            TextScale = (ItemSize.Width / textSize.X);

            // Transform restarts at the mode's base position: the list start in Zero mode, or the
            // whole strip centred in Center mode. Near mode then treats the middle title as
            // selected, index 2 of 5 or 3 of 6.
            if (SliderTransformMode == SliderTransformModes.Zero)
            {
                MinTransformX = ItemLeftMargin;
                MaxTransformX = -(LstTitles.Length * ItemSize.Width + (LstTitles.Length * ItemLeftMargin)) + ItemsRectf.Width;
                if (MaxTransformX > MinTransformX)
                {
                    MaxTransformX = MinTransformX;
                }
                Transform = new Vector2(ItemLeftMargin, 0);
            }
            else
            {
                MinTransformX = (ItemsRectf.Width / 2) - ItemSizeOrigin.X;
                float totalWidth = (LstTitles.Length * ItemSize.Width) + (LstTitles.Length * ItemLeftMargin);
                totalWidth -= ItemLeftMargin;
                MaxTransformX = -totalWidth + (ItemsRectf.Width / 2) + ItemSizeOrigin.X;
                Transform = new Vector2((ItemsRectf.Width / 2) - (totalWidth / 2), 0);
                if (SliderSelectMode == SliderSelectModes.Near)
                {
                    SelectedIndex = LstTitles.Length / 2;
                }
            }

            GraphicsDevice.SetRenderTarget(RT2dControl);

            DrawBg();

            GraphicsDevice.SetRenderTarget(null);

            GraphicsDevice.SetRenderTarget(RT2dItemBg);

            DrawItemBg();

            GraphicsDevice.SetRenderTarget(null);

            RT2dControlLocation = Rectf.Location;
            RT2dItemsLocation = Rectf.Location + new XnaVector2(Padding.Left, Padding.Top);
            // With a selection, Transform moves off to one side and TAnimation carries it to that
            // item, as in LoadContent; with -1 the list stays at the base position.
            if (SelectedIndex > -1)
            {
                float itemOffset = ItemSizeWidth_ItemLeftMargin * SelectedIndex;
                float Offset = MinTransformX - itemOffset;

                if (lstTitles.Length / (float)2 > SelectedIndex)
                {
                    Offset = Offset - (ItemsRectf.Width * 2);
                }
                else
                {
                    Offset = Offset + (ItemsRectf.Width * 2);
                }

                Transform.X = Offset;

                SelectValue(SelectedIndex);
            }
            // Vertical slide-in of the items from below, alongside any horizontal animation.
            if (animated)
            {
                StartLoadAnimation();
            }
            base.LoadContent();
        }

        /// <summary>
        /// Same rebuild as the path overload, but takes ownership of ready lookup textures: the
        /// current list's textures are disposed and the given list replaces it.
        /// </summary>
        public void ReInit(Rectanglef rect, Sizef itemSize, string[] lstTitles, List<Texture2D> lstTextures,
             string text2dItemPath, int selectedIndex, bool animated)
        {
            LstTitles = lstTitles;

            bool isText2dItemChanged = Text2dItemPath != text2dItemPath;
            Text2dItemPath = text2dItemPath;
            SelectedIndex = selectedIndex;
            if (isText2dItemChanged)
            {
                Text2dItem.Dispose();
                Text2dItem = null;
                XnaHelper.LoadTexture(out Text2dItem, Text2dItemPath, true, false, false, false, true);
            }



            rect = rect.Scale(PlatformSpec.Scale);
            bool isResized = rect.X != Rectf.X || rect.Y != Rectf.Y || rect.Width != Rectf.Width || rect.Height != Rectf.Height;
            bool isSizeChanged = rect.Width != Rectf.Width || rect.Height != Rectf.Height;



            if (isResized)
            {
                Rectf = rect;
            }


            if (isSizeChanged)
            {
                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);

                RT2dItems.Dispose();
                RT2dItems = null;
                RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice,
                        (int)(Rectf.Width - (Padding.Left + Padding.Right)), (int)(Rectf.Height - (Padding.Top + Padding.Bottom)));
            }


            if (IsRenderPreviewAsCircle)
            {
                RenderPreviewAsCircle();
            }

            for (int i = LstLookUpTextures.Count - 1; i >= 0; i--)
            {
                LstLookUpTextures[i].Dispose();
                LstLookUpTextures[i] = null;
                LstLookUpTextures.RemoveAt(i);
            }

            GC.Collect();

            // From here the control owns lstTextures and disposes its entries in Unload or the
            // next ReInit.
            LstLookUpTextures = lstTextures;

            if (isResized)
            {
                ItemsRectf = new Rectanglef(
                    Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                    Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            }

            bool isItemSizeChanged = itemSize.Width != ItemSize.Width || itemSize.Height != ItemSize.Height;

            if (isItemSizeChanged || isText2dItemChanged)
            {
                ItemSize = itemSize;
                ItemSizeV = new XnaVector2(ItemSize.Width, ItemSize.Height);

                ItemSizeWidth_ItemLeftMargin = ItemSize.Width + ItemLeftMargin;
                ItemRatio = ItemSize.Width / ItemSizeWidth_ItemLeftMargin;
                ItemRatioOrigin = ItemRatio / 2;

                ItemSizeV = new XnaVector2(ItemSize.Width, ItemSize.Height);
                ItemSizeOrigin = new XnaVector2(ItemSize.Width / 2, ItemSize.Height / 2);

                RT2dItemBg.Dispose();
                RT2dItemBg = null;
                RT2dItemBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height);

                if (Text2dItem != null)
                {
                    ScaleText2dItem = Math.Min(ItemSize.Width / Text2dItem.Width, ItemSize.Height / Text2dItem.Height);
                    Text2DItemOrigin = new XnaVector2(Text2dItem.Width / 2f, Text2dItem.Height / 2f);
                }
                else
                {
                    ScaleText2dItem = 1;
                }



                ScaleText2dBorder = ScaleText2dItem;
                ScaleText2dItem *= IconScale;

                Text2DItemBgPos = XnaVector2.Zero;
                Text2DItemPos = new XnaVector2((ItemSizeOrigin.X - Text2DItemOrigin.X * ScaleText2dItem),
                                (ItemSize.Height / IconCenter) - Text2DItemOrigin.Y * ScaleText2dItem);
            }


            ItemsRectfSizeOrigin = new XnaVector2(ItemsRectf.Width / 2, ItemsRectf.Height / 2);
            Endf = ItemsRectf.Width / ItemSizeWidth_ItemLeftMargin;
            LstTitlesCountCenter = ((LstTitles.Length - 1) / (float)2);
            _Padding = new XnaVector2(-Padding.Left, 0);



            Vector2 textSize;
            textSize = LoaddedEffects.Font9.MeasureString(FullText);
            TextScale = (ItemSize.Width / textSize.X);

            Font = LoaddedEffects.GetFont(textSize.Y * TextScale);

            textSize = Font.MeasureString(FullText);
            TextScale = (ItemSize.Width / textSize.X);

            if (SliderTransformMode == SliderTransformModes.Zero)
            {
                MinTransformX = ItemLeftMargin;
                MaxTransformX = -(LstTitles.Length * ItemSize.Width + (LstTitles.Length * ItemLeftMargin)) + ItemsRectf.Width;
                if (MaxTransformX > MinTransformX)
                {
                    MaxTransformX = MinTransformX;
                }
                Transform = new Vector2(ItemLeftMargin, 0);
            }
            else
            {
                MinTransformX = (ItemsRectf.Width / 2) - ItemSizeOrigin.X;
                float totalWidth = (LstTitles.Length * ItemSize.Width) + (LstTitles.Length * ItemLeftMargin);
                totalWidth -= ItemLeftMargin;
                MaxTransformX = -totalWidth + (ItemsRectf.Width / 2) + ItemSizeOrigin.X;
                Transform = new Vector2((ItemsRectf.Width / 2) - (totalWidth / 2), 0);
                if (SliderSelectMode == SliderSelectModes.Near)
                {
                    SelectedIndex = LstTitles.Length / 2;
                }
            }

            GraphicsDevice.SetRenderTarget(RT2dControl);

            DrawBg();

            GraphicsDevice.SetRenderTarget(null);

            GraphicsDevice.SetRenderTarget(RT2dItemBg);

            DrawItemBg();

            GraphicsDevice.SetRenderTarget(null);

            RT2dControlLocation = Rectf.Location;
            RT2dItemsLocation = Rectf.Location + new XnaVector2(Padding.Left, Padding.Top);
            if (SelectedIndex > -1)
            {
                float itemOffset = ItemSizeWidth_ItemLeftMargin * SelectedIndex;
                float Offset = MinTransformX - itemOffset;

                if (lstTitles.Length / (float)2 > SelectedIndex)
                {
                    Offset = Offset - (ItemsRectf.Width * 2);
                }
                else
                {
                    Offset = Offset + (ItemsRectf.Width * 2);
                }

                Transform.X = Offset;

                SelectValue(SelectedIndex);
            }
            if (animated)
            {
                StartLoadAnimation();
            }
            base.LoadContent();
        }

        /// <summary>
        /// Crops Text2dItem to a centred square of its shorter side, redraws that through the
        /// corner-radius effect with ItemsCornerRadius, and makes the result the new preview.
        /// Example: a 200x120 image gives a 120x120 target; drawn at (60,60) with origin (100,60),
        /// 40 pixels are cut from each side.
        /// </summary>
        private void RenderPreviewAsCircle()
        {
            int Xb = Text2dItem.Width;
            int Yb = Text2dItem.Height;
            int l = 0;
            if (Xb > Yb)
            {
                l = Text2dItem.Height;
            }
            else
            {
                l = Text2dItem.Width;
            }

            RenderTarget2D rt = XnaHelper.CreateRenderTarget(GraphicsDevice, l, l);
            GraphicsDevice.SetRenderTarget(rt);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2dItem, new XnaVector2(l / 2f, l / 2f),
                null, Color.White, 0, new XnaVector2(Xb / 2f, Yb / 2f), XnaVector2.One, SpriteEffects.None, 0f);
            SBatch.End();

            RenderTarget2D rt1 = XnaHelper.CreateRenderTarget(GraphicsDevice, l, l);
            GraphicsDevice.SetRenderTarget(rt1);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            // The pass is applied before the draw so, in Immediate mode, it shades this sprite.
            EffCornerRadiusImage.Parameters["RoundAmount"].SetValue(ItemsCornerRadius);
            EffCornerRadiusImage.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(rt, new XnaRectangle(0, 0, l, l), Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
            rt.Dispose();
            rt = null;
            // The old preview is disposed and the second render target becomes the preview
            // texture; only the intermediate target is discarded.
            Text2dItem.Dispose();
            Text2dItem = null;
            Text2dItem = rt1;
        }

        /// <summary>
        /// Moves or resizes the control without reloading content. The centred item value is read
        /// first, while the old layout still holds, so Center mode can scroll back to the same
        /// item; on a size change the targets are recreated, limits recomputed and everything
        /// redrawn at once rather than waiting for Draw.
        /// </summary>
        public void ReSize(Rectanglef rect)
        {
            float currentScrollValue = CalcCenterSliderValue(true);

            rect = rect.Scale(PlatformSpec.Scale);
            bool isResized = rect.X != Rectf.X || rect.Y != Rectf.Y || rect.Width != Rectf.Width || rect.Height != Rectf.Height;
            bool isSizeChanged = rect.Width != Rectf.Width || rect.Height != Rectf.Height;

            if (isResized)
            {
                Rectf = rect;
                ItemsRectf = new Rectanglef(
                    Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                    Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
                _Padding = new XnaVector2(-Padding.Left, 0);

                RT2dControlLocation = Rectf.Location;
                RT2dItemsLocation = Rectf.Location + new XnaVector2(Padding.Left, Padding.Top);
            }

            // Position-only changes stop above: the targets keep their size and only the
            // compositing locations move.
            if (isSizeChanged)
            {
                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);

                RT2dItems.Dispose();
                RT2dItems = null;
                RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice,
                        (int)(Rectf.Width - (Padding.Left + Padding.Right)), (int)(Rectf.Height - (Padding.Top + Padding.Bottom)));

                ItemsRectfSizeOrigin = new XnaVector2(ItemsRectf.Width / 2, ItemsRectf.Height / 2);
                Endf = ItemsRectf.Width / ItemSizeWidth_ItemLeftMargin;

                // Zero mode keeps Transform as it was; only the limits change, and the next Drag
                // or animation clamps into them.
                if (SliderTransformMode == SliderTransformModes.Zero)
                {
                    MinTransformX = ItemLeftMargin;
                    MaxTransformX = -(LstTitles.Length * ItemSize.Width + (LstTitles.Length * ItemLeftMargin)) + ItemsRectf.Width;
                    if (MaxTransformX > MinTransformX)
                    {
                        MaxTransformX = MinTransformX;
                    }

                }
                else
                {
                    MinTransformX = (ItemsRectf.Width / 2) - ItemSizeOrigin.X;
                    float totalWidth = (LstTitles.Length * ItemSize.Width) + (LstTitles.Length * ItemLeftMargin);
                    totalWidth -= ItemLeftMargin;
                    MaxTransformX = -totalWidth + (ItemsRectf.Width / 2) + ItemSizeOrigin.X;

                    // Near mode snaps to the nearest item; otherwise the earlier centred value is
                    // restored immediately, without animation.
                    if (SliderSelectMode == SliderSelectModes.Near)
                    {
                        SelectNearValue();
                    }
                    else
                    {
                        SelectValue(currentScrollValue, false);
                    }
                }


                GraphicsDevice.SetRenderTarget(RT2dControl);

                DrawBg();

                GraphicsDevice.SetRenderTarget(null);

                GraphicsDevice.SetRenderTarget(RT2dItemBg);

                DrawItemBg();

                GraphicsDevice.SetRenderTarget(null);

                // Items are redrawn here so the new target has content before the next Draw.
                GraphicsDevice.SetRenderTarget(RT2dItems);

                DrawListItems();

                GraphicsDevice.SetRenderTarget(null);
            }

        }

        /// <summary>
        /// Returns Rectf in the unscaled units callers pass to the constructors and ReSize: a
        /// scaled width of 600 at scale 2 gives 300.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale,
                Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Runs when a scroll animation ends. In Center mode with Near or OnlyAnimationNear, the
        /// end of a fling starts a snap to the nearest item; the end of a snap, in Near mode,
        /// commits SelectedIndex from the centred value, rounding 2.5 to 3. Zero mode does nothing
        /// here.
        /// </summary>
        private void TAnimation_Finished(object sender, EventArgs e)
        {
            if ((SliderSelectMode == SliderSelectModes.Near) || (SliderSelectMode == SliderSelectModes.OnlyAnimationNear))
            {



                if (SliderTransformMode == SliderTransformModes.Center)
                {

                    if (IsSelectNearValue)
                    {
                        SelectNearValue();
                    }
                    else
                    {
                        if (SliderSelectMode == SliderSelectModes.Near)
                        {
                            SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts a scale-and-move animation of the whole control through MatrixComponentAnimation,
        /// both parts sharing duration and delay. isHide hides the control at the end, isDispose
        /// unloads it; once a disposing animation has started, later calls are ignored.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo,
            XnaVector2 tFrom, XnaVector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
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
            // Fresh animations each call, so a new call replaces one still running.
            TransformAnimationComp = new Vector2Animation();
            ScaleAnimationComp = new FloatAnimation();

            IsHide = isHide;
            IsDispose = isDispose;
            IsComponentAnimation = true;
            ScaleAnimationComp.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimationComp.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }

        /// <summary>
        /// Called each Update while IsComponentAnimation is set. The end of the translation
        /// animation marks the end of the whole component animation; the scale animation is read
        /// only while translation still runs.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimationComp.IsAnimation)
            {
                float scale = 0;
                if (ScaleAnimationComp.IsAnimation)
                {
                    scale = ScaleAnimationComp.Update(gameTime);
                }
                // A zero scale, including when the scale animation has already ended, means
                // translation only.
                if (scale != 0)
                {
                    XnaVector2 TransformAnimation = TransformAnimationComp.Update(gameTime);



                    // Scales about the top-centre of the control and then adds the animated
                    // offset: the pivot moves to the origin, is scaled, moves back. With Rectf at
                    // X 100, Y 50, width 200, the pivot is (200, 50).
                    MatrixComponentAnimation =
                        Matrix.CreateTranslation(new Vector3(-(Rectf.X + (Rectf.Width / 2)), -Rectf.Y, 0)) *

                    Matrix.CreateScale(new Vector3(scale, scale, 1)) *

                    Matrix.CreateTranslation(new Vector3(Rectf.X + (Rectf.Width / 2), Rectf.Y, 0)) *
                    Matrix.CreateTranslation(new Vector3(TransformAnimation.X, TransformAnimation.Y, 0));
                }
                else
                {
                    XnaVector2 TransformAnimation = TransformAnimationComp.Update(gameTime);

                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation, 1));
                }
            }
            else
            {
                // Hiding or unloading stops the scroll animation and further item redraws before
                // the final step.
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
                if (IsDispose)
                {
                    Unload();
                }

            }
        }

        /// <summary>
        /// Advances the component, scroll and loading animations every frame, then handles touch
        /// only when the shared touch collection has a new index. base.Update is reached only after
        /// touch processing, since every other path returns early.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }
            // Once a disposing component animation has started, only that animation keeps running.
            if (IsDisposing)
            {
                return;
            }
            // Each animation writes one axis of Transform and marks the items for redraw.
            if (TAnimation.IsAnimation)
            {
                Transform = new XnaVector2(TAnimation.Update(gameTime), Transform.Y);
                IsRenderListItems = true;
            }
            if (LoadingAnimation.IsAnimation)
            {
                Transform = new XnaVector2(Transform.X, LoadingAnimation.Update(gameTime));
                IsRenderListItems = true;
            }

            // A frame with the same collection index returns here, after the animations have
            // advanced.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }
            TCollection = LoaddedEffects.TCollection;
            // Only the first touch is used. A new touch must start inside the items area, but once
            // captured it is followed outside it.
            if (TCollection.Count > 0 && !IsDontTouch && (IsTouchCaptured || ItemsRectf.Contains(TCollection[0].Position)))
            {
                TouchLoc = TCollection[0];
                PrevLoc = new TouchLocation();

                // TryGetPreviousLocation fails for a touch that has just begun, which marks the
                // start of a drag.
                bool isDrag_State01 = !TouchLoc.TryGetPreviousLocation(out PrevLoc);

                //calculate drag started state
                if ((!isDrag_State01) && (!IsTouchCaptured) &&
                    (PrevLoc.State == TouchLocationState.Pressed) && (TouchLoc.State == TouchLocationState.Released))
                {
                    // A press and release that both fell between two processed frames: captured
                    // here so the release check below also completes it in this frame, as a tap.
                    isDrag_State01 = true;
                    IsTouchCaptured = true;
                }

                //calculate drag state
                bool isDrag_State03 = (!isDrag_State01) && (IsTouchCaptured == true) &&
                    (TouchLoc.State != TouchLocationState.Released) &&
                    ((PrevLoc.State == TouchLocationState.Pressed) || (PrevLoc.State == TouchLocationState.Moved));

                //calculate drag complete state
                bool isDrag_State02 = (TouchLoc.State == TouchLocationState.Released) && (IsTouchCaptured == true);

                // State01 starts a drag and cancels any running scroll animation, State03 moves
                // the list while the finger stays down, State02 ends the drag on release; more
                // than one can be true in a frame.
                if (isDrag_State01)
                {
                    TAnimation.Stop();
                    DragStarted();
                }

                if (isDrag_State03)
                {
                    Drag();
                }

                if (isDrag_State02)
                {
                    DragCompleted();
                }

                bool isSelecting_Started = isDrag_State01;
                // Computed after DragCompleted, so it sees the final ClickDistance including the
                // start-to-end distance.
                bool isSelecting_Completed = isDrag_State02 && (ClickDistance < SliderMoventmentClickTolerance);
                // Tap selection applies only in Zero mode; Center mode selects by what is scrolled
                // to the middle.
                if ((SliderTransformMode == SliderTransformModes.Zero) && (isSelecting_Started))
                {
                    SetSelectingIndex();
                }

                if ((SliderTransformMode == SliderTransformModes.Zero) && (isSelecting_Completed))
                {
                    SetSelectedIndex();
                }
            }
            else
            {
                return;
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Hit-tests the released touch against the items and stores the hit in SelectedIndex.
        /// </summary>
        private void SetSelectedIndex()
        {
            Vector2 TouchLocationVector2 = new Vector2(TouchLoc.Position.X - Rectf.X, TouchLoc.Position.Y - Rectf.Y);
            Vector2 NewTransform = (Transform - TouchLocationVector2) - _Padding;


            // Fractional item index under the finger, (finger x in items area - Transform.X) /
            // pitch. Example: Transform.X 20, Padding.Left 10 and a finger 150 right of Rectf.X
            // give (140 - 20) / 120 = 1.0, item 1.
            float ItemIndex = 0 + (-NewTransform.X / ItemSizeWidth_ItemLeftMargin);
            int IntItemIndex = (int)ItemIndex;

            // The int cast truncates toward zero, so a touch just left of item 0, index -0.4,
            // becomes 0 with a fraction of -0.4 that fails the test below.
            if (IntItemIndex < 0)
            {
                IntItemIndex = 0;
            }


            Vector2 ItemPos = new Vector2(NewTransform.X + (IntItemIndex * ItemSize.Width) + (IntItemIndex * ItemLeftMargin),
                ItemsRectfSizeOrigin.Y - ItemSizeOrigin.Y);

            Rectanglef SelectItemRect = new Rectanglef(
                ItemPos.X, ItemPos.Y,
                ItemSize.Width, ItemSize.Height);

            // Fractional part is the position within the pitch: 0.92 would fall in the gap after
            // an item, since ItemRatio is about 0.83.
            float Xf = ItemIndex - IntItemIndex;

            // Finger y in items-area space, checked against the vertically centred item band from
            // ItemPos.Y to ItemPos.Y + ItemSize.Height.
            float Yf = (TouchLocationVector2.Y - Padding.Top);

            if (Xf >= 0 && Xf <= ItemRatio &&
                Yf >= ItemPos.Y && Yf <= ItemPos.Y + ItemSize.Height)
            {


                {
                    // An index past the lookup textures, such as a tap after the last item, leaves
                    // SelectedIndex as it was.
                    if (LstLookUpTextures.Count > IntItemIndex)
                    {
                        SelectedIndex = IntItemIndex;
                    }
                }
            }
            else if (IsUnselectItemIsPointOutSide)
            {
                SelectedIndex = -1;
            }

        }

        /// <summary>
        /// Same hit test as SetSelectedIndex but run on press, setting the highlighted
        /// SelectingIndex; a miss clears it.
        /// </summary>
        private void SetSelectingIndex()
        {
            Vector2 TouchLocationVector2 = new Vector2(TouchLoc.Position.X - Rectf.X, TouchLoc.Position.Y - Rectf.Y);
            Vector2 NewTransform = (Transform - TouchLocationVector2) - _Padding;


            float ItemIndex = 0 + (-NewTransform.X / ItemSizeWidth_ItemLeftMargin);
            int IntItemIndex = (int)ItemIndex;

            if (IntItemIndex < 0)
            {
                IntItemIndex = 0;
            }


            Vector2 ItemPos = new Vector2(NewTransform.X + (IntItemIndex * ItemSize.Width) + (IntItemIndex * ItemLeftMargin),
                ItemsRectfSizeOrigin.Y - ItemSizeOrigin.Y);

            Rectanglef SelectItemRect = new Rectanglef(
                ItemPos.X, ItemPos.Y,
                ItemSize.Width, ItemSize.Height);

            float Xf = ItemIndex - IntItemIndex;

            float Yf = (TouchLocationVector2.Y - Padding.Top);

            if (Xf >= 0 && Xf <= ItemRatio &&
                Yf >= ItemPos.Y && Yf <= ItemPos.Y + ItemSize.Height)
            {
                // An index past the lookup textures leaves SelectingIndex unchanged.
                if (LstLookUpTextures.Count > IntItemIndex)
                {
                    SelectingIndex = IntItemIndex;
                }
            }
            else
            {
                SelectingIndex = -1;
            }
        }


        /// <summary>
        /// Returns the item index at the horizontal centre of the items area as a float and stores
        /// it in Value; unless realValue, it is shifted so the middle title reads 0. With a
        /// 300-wide area, pitch 120 and ItemRatio 0.83, Transform.X 100 gives (150 - 100) / 120 -
        /// 0.4167 = 0; Transform.X -380 gives 4.
        /// </summary>
        private float CalcCenterSliderValue(bool realValue = false)
        {
            float val = (-(Transform - ItemsRectfSizeOrigin).X) / ItemSizeWidth_ItemLeftMargin;
            val = val - (ItemRatioOrigin);
            if (!realValue)
            {
                val = val - LstTitlesCountCenter;
            }
            Value = (float)val;
            // Only values above the texture count are pulled back to Count - 1; a value between
            // Count - 1 and Count is returned as it is.
            if (LstLookUpTextures.Count < Value)
            {
                Value = LstLookUpTextures.Count - 1;
            }
            return Value;
        }

        /// <summary>
        /// Begins a press: capture, remember the start point for the click distance, and reset the
        /// per-press counters.
        /// </summary>
        private void DragStarted()
        {
            IsTouchCaptured = true;
            DragStartPos = TouchLoc.Position;
            ClickDistance = 0;
            LastDragDistance = 0;
        }

        /// <summary>
        /// Moves the list by the finger's horizontal movement since its previous location, clamped
        /// to the scroll limits.
        /// </summary>
        private void Drag()
        {
            if (SliderTransformMode == SliderTransformModes.Zero)
            {
                // Travel stops being counted once past the tolerance; from then on the press is a
                // drag and the pressed highlight is removed.
                if (ClickDistance < SliderMoventmentClickTolerance)
                {
                    ClickDistance += XnaVector2.Distance(TouchLoc.Position, PrevLoc.Position);
                }
                else
                {
                    SelectingIndex = -1;
                }
            }
            else
            {
                // Called for its side effect of updating Value from the current position.
                CalcCenterSliderValue();
            }
            XnaVector2 Df = TouchLoc.Position - PrevLoc.Position;
            LastDragDistance = Df.X;
            Transform.X += Df.X;

            // Clamp: with Max -300 and Min 20, a 30-pixel leftward move from -290 would reach -320
            // and is held at -300.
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
        /// Ends a press: clears capture and highlight, completes ClickDistance, then either starts
        /// a fling from the last frame's movement or, in Near Center mode, snaps straight away.
        /// </summary>
        private void DragCompleted()
        {
            SelectingIndex = -1;
            IsTouchCaptured = false;
            DragEndPos = TouchLoc.Position;

            // Adds the straight start-to-end distance to the travel already counted.
            if (ClickDistance < SliderMoventmentClickTolerance)
            {
                ClickDistance += XnaVector2.Distance(DragStartPos, DragEndPos);
            }

            float dragDistance = LastDragDistance;

            // OnlyAnimationNear compares with >= against AnimationNearMinDistance; the other modes
            // use > against AnimationMinDistance.
            if (((SliderSelectMode == SliderSelectModes.OnlyAnimationNear && Math.Abs(dragDistance) >= AnimationNearMinDistance) ||
                (SliderSelectMode != SliderSelectModes.OnlyAnimationNear && Math.Abs(dragDistance) > AnimationMinDistance)))
            {
                float fromX = Transform.X;
                // Fling target: the last movement times the scaled swipe multiplier, so 15 pixels
                // with a multiplier of 20 aims 300 pixels further.
                float toX = Transform.X + dragDistance * PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.SwipeMultiplier * PlatformSpec.Scale);

                if (toX <= MaxTransformX)
                {
                    toX = MaxTransformX;
                    // In Near Center mode, a fling that hits an end selects from the current
                    // position before the animation runs.
                    if ((SliderSelectMode == SliderSelectModes.Near) && (SliderTransformMode == SliderTransformModes.Center))
                    {
                        SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                    }
                }
                if (toX >= MinTransformX)
                {
                    toX = MinTransformX;
                    if ((SliderSelectMode == SliderSelectModes.Near) && (SliderTransformMode == SliderTransformModes.Center))
                    {
                        SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                    }
                }
                TAnimation.Init(fromX, toX, 0, ItemsRectf.Width, Quadratic.EaseOut, MaxDuralation);
                // Marks this animation as a fling so its end triggers a snap.
                IsSelectNearValue = true;
            }
            else if ((SliderSelectMode == SliderSelectModes.Near) && (SliderTransformMode == SliderTransformModes.Center))
            {
                // No fling: snap to the nearest item from where the finger left off.
                SelectNearValue();
                IsRenderListItems = true;
            }

            IsRenderListItems = true;

        }

        /// <summary>
        /// Animates to the item nearest the centre using the fractional part of the centred value.
        /// With pitch 120, 2.3 moves Transform.X right by 36, reaching 2.0; 2.7 moves it left by
        /// 36, reaching 3.0.
        /// </summary>
        private void SelectNearValue()
        {
            float tmp = Math.Abs(CalcCenterSliderValue(true));
            float IntItemIndex = (int)tmp;
            float Yf = tmp - IntItemIndex;
            float fromX = Transform.X;

            float toX = 0;
            if (Yf <= 0.5f)
            {
                toX = (Transform.X + (ItemSizeWidth_ItemLeftMargin * Yf));
            }
            else
            {
                toX = (Transform.X - (ItemSizeWidth_ItemLeftMargin * (1 - Yf)));
            }

            // The centre already sits on an item, so the selection is committed and no animation
            // starts.
            if (Transform.X == toX)
            {
                SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                return;
            }

            if (toX >= MinTransformX)
            {
                toX = MinTransformX;
                if ((SliderSelectMode == SliderSelectModes.Near) && (SliderTransformMode == SliderTransformModes.Center))
                {
                    SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                }
            }
            if (toX <= MaxTransformX)
            {
                toX = MaxTransformX;
                if ((SliderSelectMode == SliderSelectModes.Near) && (SliderTransformMode == SliderTransformModes.Center))
                {
                    SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                }
            }
            // Cleared so the end of this snap commits the selection in TAnimation_Finished rather
            // than snapping again.
            IsSelectNearValue = false;
            TAnimation.Init(fromX, toX, 0, ItemsRectf.Width, Quadratic.EaseOut, MaxDuralation);
        }
        /// <summary>
        /// Scrolls so item selectValue reaches the centre, animated by default. Fractional values
        /// are accepted, as ReSize does when restoring a centred value.
        /// </summary>
        private void SelectValue(float selectValue, bool animated = true)
        {
            TAnimation.Stop();
            float Value = CalcCenterSliderValue(true);
            float TabIndex = Math.Abs(Value);

            float itemSize = ItemSizeWidth_ItemLeftMargin * selectValue;
            float fromX = Transform.X;
            // In Center mode Min minus pitch times index centres the item.
            float toX = MinTransformX - itemSize;

            // Zero mode adds half the area less half an item: Min 20, pitch 120, index 3, area
            // 300, item 100 give 20 - 360 + 100 = -240.
            if (SliderTransformMode == SliderTransformModes.Zero)
            {
                toX = toX + ((ItemsRectf.Width / 2) - (ItemSizeV.X / 2));
            }

            // Targets beyond either end are clamped, which is how index -1 ends at MinTransformX.
            if (toX >= MinTransformX)
            {
                toX = MinTransformX;
                if ((SliderSelectMode == SliderSelectModes.Near) && (SliderTransformMode == SliderTransformModes.Center))
                {
                    SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                }
            }
            if (toX <= MaxTransformX)
            {
                toX = MaxTransformX;
                if ((SliderSelectMode == SliderSelectModes.Near) && (SliderTransformMode == SliderTransformModes.Center))
                {
                    SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                }
            }


            // Without animation the position jumps, and the follow-up TAnimation_Finished would do
            // runs here: a snap after a fling, or in Near mode committing the rounded centre
            // index.
            if (!animated)
            {
                Transform.X = toX;

                IsRenderListItems = true;

                if (IsSelectNearValue)
                {
                    SelectNearValue();
                    return;
                }
                else
                {
                    if (SliderSelectMode == SliderSelectModes.Near)
                    {
                        SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                    }
                }
                return;
            }
            TAnimation.Init(fromX, toX, 0, ItemsRectf.Width, Quadratic.EaseOut, MaxDuralation);
        }


        /// <summary>
        /// Separate from Enabled: true after a load animation starts, false after an unload one,
        /// read by LoadingAnimation_Finished to decide whether to hide.
        /// </summary>
        private bool IsEnabled { get { return isEnabled; } set { isEnabled = value; } }

        /// <summary>
        /// Enables and shows the control, then slides the items up from one screen height below
        /// into place.
        /// </summary>
        public void StartLoadAnimation()
        {
            IsEnabled = true;
            Enabled = true;
            Visible = true;
            float FromX = PlatformSpec.RealResolution.Height;
            float ToX = 0;
            LoadingAnimation.Init(FromX, ToX, Quadratic.EaseOut, MaxDuralation);
        }
        /// <summary>
        /// Slides the items down by one screen height; when it finishes the control is hidden, and
        /// unloaded if isUnload.
        /// </summary>
        public void StartUnLoadAnimation(bool isUnload = false)
        {
            IsUnload = isUnload;
            IsEnabled = false;
            Enabled = true;
            Visible = true;
            float FromX = 0;

            float ToX = PlatformSpec.RealResolution.Height;
            LoadingAnimation.Init(FromX, ToX, Quadratic.EaseOut, MaxDuralation);
        }


        /// <summary>
        /// The parameter shadows the field; the items slide in from one control height above.
        /// </summary>
        public void StartLoadAnimation(float MaxDuralation)
        {
            IsEnabled = true;
            Enabled = true;
            Visible = true;
            float FromX = -Rectf.Height;
            float ToX = 0;
            LoadingAnimation.Init(FromX, ToX, Quadratic.EaseOut, MaxDuralation);
        }
        /// <summary>
        /// Slides the items up by twice the control height with the given duration, then hides, and
        /// unloads if isUnload.
        /// </summary>
        public void StartUnLoadAnimation(float MaxDuralation, bool isUnload = false)
        {
            IsUnload = isUnload;
            IsEnabled = false;
            Enabled = true;
            Visible = true;
            float FromX = 0;
            float ToX = -Rectf.Height * 2;
            LoadingAnimation.Init(FromX, ToX, Quadratic.EaseOut, MaxDuralation);
        }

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
        /// Composites the control: refresh RT2dItems when dirty, draw the background and items
        /// targets, plus the slider thumb while scrolling or touched, under the component animation
        /// matrix when one runs. Nothing is drawn while Enabled is false.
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

                // The items target is redrawn before the sprite batch below begins, since that
                // batch draws it.
                GraphicsDevice.SetRenderTarget(RT2dItems);

                DrawListItems();

                GraphicsDevice.SetRenderTarget(null);
            }


            if (IsComponentAnimation)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            }

            SBatch.Draw((Texture2D)RT2dControl, RT2dControlLocation, Microsoft.Xna.Framework.Color.White);
            SBatch.Draw((Texture2D)RT2dItems, RT2dItemsLocation, Microsoft.Xna.Framework.Color.White);

            // The thumb shows only when items overflow, and only while a scroll animation runs or
            // a finger holds the list.
            if (IsSliderNeeded)
            {
                if (TAnimation.IsAnimation || IsTouchCaptured)
                {
                    // ix is scroll progress, 0 at MinTransformX and 1 at MaxTransformX. With Min
                    // 20, Max -300 and Transform.X -140, ix = -160 / -320 = 0.5, so a 150-wide
                    // thumb in a 300-wide area starts at 75.
                    float mm = MaxTransformX - MinTransformX;
                    float wx = Transform.X - MinTransformX;
                    float ix = wx / mm;




                    // The thumb is a bar four scaled pixels high along the bottom of the items
                    // area.
                    float ThumbHeight = 4 * PlatformSpec.Scale;
                    SBatch.Draw(Text2dPoint, RT2dItemsLocation + new Vector2((ItemsRectf.Width - ThumbSize) * ix, ItemsRectf.Height - ThumbHeight), null, PlatformSpec.UIItemsBgColor, 0, Vector2.Zero, new XnaVector2(ThumbSize, ThumbHeight), SpriteEffects.None, 0);
                }
            }



            SBatch.End();


            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws into the currently set target in control-local coordinates: a fill inset by
        /// BorderThickness and four border strips around it.
        /// </summary>
        private void DrawBg()
        {
            GraphicsDevice.Clear(Color.Transparent);

            Rectanglef bgRect = new Rectanglef(BorderThickness, BorderThickness,
                   Rectf.Width - BorderThickness * 2, Rectf.Height - BorderThickness * 2);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            // Equal to 0; the left x of the border strips.
            float BordWidth = bgRect.X - BorderThickness;

            //bg
            SBatch.Draw(Text2dPoint, new XnaVector2(bgRect.X, bgRect.Y), null, ControlBgColor, 0, XnaVector2.Zero, new XnaVector2(bgRect.Width, bgRect.Height), SpriteEffects.None, 0);


            //top-border
            SBatch.Draw(Text2dPoint, new XnaVector2(BordWidth, bgRect.Y - BorderThickness), null, BorderColor, 0, XnaVector2.Zero, new XnaVector2(bgRect.Width + BorderThickness * 2, BorderThickness), SpriteEffects.None, 0);
            //left-border
            SBatch.Draw(Text2dPoint, new XnaVector2(BordWidth, bgRect.Y), null, BorderColor, 0, XnaVector2.Zero, new XnaVector2(BorderThickness, bgRect.Height), SpriteEffects.None, 0);
            //right-border
            SBatch.Draw(Text2dPoint, new XnaVector2(bgRect.Width + bgRect.X, bgRect.Y), null, BorderColor, 0, XnaVector2.Zero, new XnaVector2(BorderThickness, bgRect.Height + BorderThickness), SpriteEffects.None, 0);
            //bottom-border
            SBatch.Draw(Text2dPoint, new XnaVector2(BordWidth, bgRect.Height + bgRect.Y), null, BorderColor, 0, XnaVector2.Zero, new XnaVector2(bgRect.Width + BorderThickness, BorderThickness), SpriteEffects.None, 0);
            SBatch.End();
        }
        /// <summary>
        /// Draws the rounded item shape into the target the caller has set, RT2dItemBg.
        /// </summary>
        private void DrawItemBg()
        {
            GraphicsDevice.Clear(Color.Transparent);
            XnaHelper.DrawRoundedRect(ItemSize, 0f, ItemsCornerRadius);
        }

        /// <summary>
        /// Draws only the items that can be visible at the current Transform.X, each at its pitch
        /// offset inside RT2dItems.
        /// </summary>
        private void DrawListItems()
        {
            GraphicsDevice.Clear(Color.Transparent);

            Vector2 NewTransform = Transform;

            // X -250 with pitch 120 gives 2.08, so the first item is 2; with Endf 2.5 the end is
            // ceil(4.58) = 5, drawing items 2 to 4. Both ends are clamped to the title range.
            float ItemIndex = 0 + (-NewTransform.X / ItemSizeWidth_ItemLeftMargin);
            int IntItemIndex = (int)ItemIndex;

            int EndItemIndex = (int)Math.Ceiling(ItemIndex + Endf);

            if (IntItemIndex < 0)
            {
                IntItemIndex = 0;
            }

            if (EndItemIndex > LstTitles.Length)
            {
                EndItemIndex = LstTitles.Length;
            }
            float yPos = Transform.Y;
            float percentofAnimation = 0;
            // During the loading animation items get staircased vertical offsets: four items with
            // Transform.Y 200 get 200, 150, 100 and 50 from left to right, all reaching 0
            // together.
            if (LoadingAnimation.IsAnimation)
            {
                percentofAnimation = 1f / (EndItemIndex - IntItemIndex);
            }

            for (int i = IntItemIndex; i < EndItemIndex; i++)
            {
                if (LoadingAnimation.IsAnimation)
                {
                    yPos = NewTransform.Y * (percentofAnimation * (EndItemIndex - i));
                }

                // The selected item and the pressed item both use the selected colour; the last
                // argument is how many drawn items remain from this one.
                DrawListItem(new Vector2(NewTransform.X + (i * ItemSize.Width) + (i * ItemLeftMargin),
                    yPos + ItemsRectfSizeOrigin.Y - ItemSizeOrigin.Y),
                    LstTitles[i], (i == SelectedIndex) || (i == SelectingIndex) ? ItemSelectedBgColor : ItemBgColor, i, EndItemIndex - i);
            }
        }

        /// <summary>
        /// Draws one item: background, preview through a lookup shader, then the title. The batch
        /// is ended and restarted around effect use because in Immediate mode an applied pass
        /// shades the draws that follow it.
        /// </summary>
        private void DrawListItem(XnaVector2 pos, string content, Microsoft.Xna.Framework.Color color, int index, int count)
        {
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            // Full mode draws a flat tinted rectangle; otherwise the prerendered rounded
            // background is tinted with the colour.
            if (ItemBorderMode == ItemBorderModes.Full)
            {
                SBatch.Draw(Text2dPoint, pos, null, color, 0, Vector2.Zero, ItemSizeV, SpriteEffects.None, 0);
            }
            else
            {
                SBatch.End();
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);


                SBatch.Draw(RT2dItemBg, pos + Text2DItemBgPos, null, color, 0, XnaVector2.Zero, 1, SpriteEffects.None, 0);
                SBatch.End();
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            }


            // While a scroll animation runs with AnimationBlurEffect set, the blur lookup shader
            // is used; otherwise the plain lookup shader at full intensity.
            if ((TAnimation.IsAnimation && AnimationBlurEffect))
            {
                EffFastBlurLookup.Parameters["LookUpTexture"].SetValue(LstLookUpTextures[index]);
                float halfDuralation = TAnimation.Duralation / 2;
                float distanceFromHalfDuralation = Math.Abs(halfDuralation - TAnimation.Elapsed);

                float blurAmount = 0;
                // Blur rises with elapsed time to half the duration, then falls: for duration 1.0,
                // elapsed 0.3 and 0.7 both give 0.3. Dividing by 10 and count makes the rightmost
                // drawn item, count 1, the most blurred.
                if (TAnimation.Elapsed <= halfDuralation)
                {
                    blurAmount = TAnimation.Elapsed;
                }
                else
                {
                    blurAmount = TAnimation.Duralation - TAnimation.Elapsed;
                }

                EffFastBlurLookup.Parameters["BlurAmount"].SetValue(blurAmount / 10 / count);
                // The blur centre is on the left edge when the animation moves toward a smaller X,
                // otherwise on the right.
                if (TAnimation.From > TAnimation.To)
                {
                    EffFastBlurLookup.Parameters["Center"].SetValue(new Vector2(0, .5f));
                }
                else
                {
                    EffFastBlurLookup.Parameters["Center"].SetValue(new Vector2(1, .5f));
                }
                EffFastBlurLookup.CurrentTechnique.Passes[0].Apply();
            }
            else
            {
                EffLookup.Parameters["LookUpTexture"].SetValue(LstLookUpTextures[index]);
                EffLookup.Parameters["intensity"].SetValue(1f);
                EffLookup.Parameters["inputTextureMask"].SetValue(Text2dPoint);
                EffLookup.CurrentTechnique.Passes[0].Apply();
            }

            // The draw shaded by the pass applied above; the preview is tinted white, so only the
            // shader changes its colours.
            SBatch.Draw(Text2dItem, pos + Text2DItemPos, null, Microsoft.Xna.Framework.Color.White, 0, XnaVector2.Zero, ScaleText2dItem, SpriteEffects.None, 0);


            SBatch.End();
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            // Centred horizontally; the text's bottom is lifted four scaled pixels above
            // ItemSize.Height / TextCenter.
            Vector2 textSize = Font.MeasureString(content) * TextScale;
            Vector2 textOrigin = textSize / 2;

            SBatch.DrawString(Font, content, pos +
                new Vector2(ItemSizeOrigin.X - textOrigin.X, ItemSize.Height / TextCenter - textSize.Y - 4 * PlatformSpec.Scale),
                TextColor, 0, XnaVector2.Zero, TextScale, SpriteEffects.None, 0);
            SBatch.End();
        }

        /// <summary>
        /// Pass-through; textures and targets are released in Unload.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        protected override void UnloadContent()
        {
            base.UnloadContent();
        }
        /// <summary>
        /// Final teardown: hides the control, removes it from Game.Components, unloads the
        /// animations and disposes the textures and render targets it holds, including lookup
        /// textures a caller passed in, then disposes the component. The instance must not be used
        /// afterwards.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);

            TAnimation.Unload();
            LoadingAnimation.Unload();
            if (TransformAnimationComp != null)
            {
                TransformAnimationComp.Unload();
            }
            if (ScaleAnimationComp != null)
            {
                ScaleAnimationComp.Unload();
            }

            // Backwards for the same reason as in ReInit.
            for (int i = LstLookUpTextures.Count - 1; i >= 0; i--)
            {
                LstLookUpTextures[i].Dispose();
                LstLookUpTextures[i] = null;
                LstLookUpTextures.RemoveAt(i);
            }

            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dItems.Dispose();
            RT2dItems = null;
            RT2dItemBg.Dispose();
            RT2dItemBg = null;
            Text2dPoint.Dispose();
            Text2dPoint = null;
            Text2dItem.Dispose();
            Text2dItem = null;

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
