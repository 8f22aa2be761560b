/*
 * Draws a horizontally scrolling strip of items and lets touch drag, fling and tap it; each item
 * is a background, a swatch tinted from LstColors and a title. Static layers are drawn once into
 * RT2dControl and RT2dItemBg. The visible items are drawn again into RT2dItems only when
 * IsRenderListItems is set by scrolling, loading or input. Transform.X is the strip's scroll
 * offset, kept between MaxTransformX and MinTransformX, and Transform.Y is the vertical slide
 * offset driven by the load and unload animations. In Zero transform mode a tap picks the item
 * under the finger; in Center mode selection follows the item nearest the middle of the view.
 * LoadContent creates the render targets, the pixel texture and both scroll animations, so Update,
 * Draw, ReInit and ReSize depend on it having run.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using SharedClasses;
using XNAAnimation;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    /// <summary>
    /// Rectf and ItemsRectf are in scaled screen pixels, because the constructor, ReInit and ReSize
    /// multiply the incoming rectangle by PlatformSpec.Scale. Item positions drawn into RT2dItems
    /// are relative to the item area.
    /// </summary>
    public class UIListView_ColorList : Microsoft.Xna.Framework.DrawableGameComponent
    {
        /// <summary>
        /// Taken from Game.Services in LoadContent and shared with the game; Unload does not
        /// dispose it.
        /// </summary>
        SpriteBatch SBatch;

        /// <summary>
        /// RT2dControl holds the bordered background at full control size, RT2dItems the visible
        /// items at the padded inner size, and RT2dItemBg one rounded item shape at ItemSize.
        /// ReInit and ReSize recreate the first two when the control size changes, and ReInit
        /// recreates the third when the item size changes.
        /// </summary>
        RenderTarget2D RT2dControl, RT2dItems , RT2dItemBg;
        /// <summary>
        /// A 1x1 texture filled with -1, meaning every byte is 255 (opaque white). It is stretched
        /// and tinted to draw solid rectangles, the border strips and the scroll thumb.
        /// </summary>
        Texture2D Text2dPoint;
        Effect EffCornerRadiusImage,EffFastBlur;
        SpriteFont Font;

        public Matrix MatrixComponentAnimation = Matrix.Identity;
        public bool IsComponentAnimation = false;
        /// <summary>
        /// The thumb is shown only when ThumbSize, the control width scaled by the visible share of
        /// items, is narrower than the control itself.
        /// </summary>
        bool IsSliderNeeded;
        float ThumbSize;
       

        public string[] LstTitles { get; private set; }
        /// <summary>
        /// Indexed in parallel with LstTitles: DrawListItems walks LstTitles.Length and reads
        /// LstColors at the same index, so LstColors needs at least that many entries.
        /// </summary>
        Color[] LstColors;
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        
        /// <summary>
        /// When true, a tap in Zero mode that misses every item sets SelectedIndex to -1; when
        /// false the previous selection is kept.
        /// </summary>
        public bool IsUnselectItemIsPointOutSide=false;
        /// <summary>
        /// Enables the FastBlur parameters in DrawListItem while TAnimation is scrolling the strip.
        /// </summary>
        public bool AnimationBlurEffect = false;
        /// <summary>
        /// Divisor of ItemSize.Height that places the centre of each title: with the defaults, 50 /
        /// 1.35 puts it about 37 px below the item top.
        /// </summary>
        public float TextCenter = 1.35f;
        public float IconCenter = 1;
        /// <summary>
        /// Share of the item size used for the colour swatch, 0.7 by default; ItemPos centres the
        /// scaled swatch inside the item.
        /// </summary>
        public float IconScale = 1 - 0.3f;
        
        public float BorderThickness = 2;
        /// <summary>
        /// Set when a fling starts so that TAnimation_Finished snaps the strip to the nearest item
        /// afterwards. SelectNearValue clears it before starting that snap, so the second finish
        /// selects instead of snapping again.
        /// </summary>
        private bool IsSelectNearValue;
        public float MaxDuralation = 800;

        public Color ItemBgColor = new Color(42, 42, 42, 20);
        public Color BorderColor = new Color(0, 0, 0, 20);
        public Color ItemSelectedBgColor = new Color(126, 126, 126, 200);
        public Color ControlBgColor = new Color(20, 20, 20, 30);
        public Color TextColor = Color.Black;
        public float ItemLeftMargin = 0;
        public Margin Padding = new Margin(0, 10, 0, 65);
        public Sizef ItemSize = new Sizef(60, 50);
        public float ItemsCornerRadius = 10;
        public ItemBorderModes ItemBorderMode = ItemBorderModes.Full;
        public SliderSelectModes SliderSelectMode = SliderSelectModes.Near;
        public SliderTransformModes SliderTransformMode = SliderTransformModes.Zero;
        /// <summary>
        /// Item highlighted while a finger rests on it in Zero mode, with -1 for none. It is
        /// painted with ItemSelectedBgColor just like SelectedIndex. Drag clears it once the finger
        /// travels past the click tolerance, and DragCompleted clears it when the touch ends.
        /// </summary>
        int SelectingIndex = -1;
        /// <summary>
        /// Dirty flag: Draw redraws RT2dItems only while it is set and then clears it, so anything
        /// that moves Transform or changes selection must set it.
        /// </summary>
        bool IsRenderListItems = true;
        /// <summary>
        /// Horizontal movement of the last drag frame only; DragCompleted uses it as the fling
        /// speed.
        /// </summary>
        float LastDragDistance;
        /// <summary>
        /// Smallest last-frame movement that turns a release into a fling. The Near variant is used
        /// in OnlyAnimationNear mode, where an equal value also counts.
        /// </summary>
        float AnimationMinDistance = PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.AnimationMinDistance * PlatformSpec.Scale);
        float AnimationNearMinDistance = PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.AnimationNearMinDistance * PlatformSpec.Scale);

        /// <summary>
        /// Total finger travel below this still counts as a tap rather than a drag.
        /// </summary>
        float SliderMoventmentClickTolerance = PlatformSpec.ClickTolerance;

        /// <summary>
        /// X is the scroll offset added to every item position; Y is the vertical offset written by
        /// LoadingAnimation.
        /// </summary>
        Vector2 Transform = Vector2.Zero;
        /// <summary>
        /// Scroll limits with MaxTransformX &lt;= MinTransformX. Drag, flings and SelectValue clamp
        /// Transform.X into this range.
        /// </summary>
        float MinTransformX, MaxTransformX;
        
        public bool IsTouchCaptured { get; private set; }
        public bool IsDisposing { get; private set; }
        Vector2 DragStartPos; Vector2 DragEndPos;
        /// <summary>
        /// Finger travel accumulated for the current touch. It stops growing once it reaches the
        /// tolerance, because only the comparison matters.
        /// </summary>
        float ClickDistance;

        TouchCollection TCollection;
        TouchLocation TouchLoc; TouchLocation PrevLoc;

        Vector2 RT2dControlLocation;
        Vector2 RT2dItemsLocation;
        Vector2 ItemSizeOrigin;
        Vector2 ItemSizeV;
        Vector2 ItemPos;

        /// <summary>
        /// Horizontal pitch of one item, its width plus ItemLeftMargin; every conversion between
        /// item index and offset multiplies or divides by it.
        /// </summary>
        float ItemSizeWidth_ItemLeftMargin;
        /// <summary>
        /// Share of the pitch covered by the item itself, for example 60 / (60 + 20) = 0.75; a
        /// fractional position past it lies in the gap between items.
        /// </summary>
        float ItemRatio;
        /// <summary>
        /// Half of ItemRatio, the item's centre measured in pitches; CalcCenterSliderValue
        /// subtracts it so an exactly centred item reads as a whole number.
        /// </summary>
        float ItemRatioOrigin;

        Vector2 ItemsRectfSizeOrigin;
        /// <summary>
        /// (N - 1) / 2, the middle index of the list, for example 4.5 for ten titles.
        /// CalcCenterSliderValue subtracts it when asked for a value relative to the middle.
        /// </summary>
        float LstTitlesCountCenter;

        public FloatAnimation TAnimation { get; private set; }
        public FloatAnimation LoadingAnimation { get; private set; }

        Vector2Animation TransformAnimationComp;
        FloatAnimation ScaleAnimationComp;

        /// <summary>
        /// (-Padding.Left, 0); subtracting it in the hit tests turns control-relative touch
        /// positions into item-area positions.
        /// </summary>
        Vector2 _Padding;
        /// <summary>
        /// Number of pitches that fit in the item area, possibly fractional; 300 / 60 gives 5. It
        /// limits the last drawn index and sets the thumb size.
        /// </summary>
        float Endf;

        /// <summary>
        /// IsHide and IsDispose record what ComponentAnimation must do once the matrix animation
        /// ends.
        /// </summary>
        bool IsHide;
        bool IsDispose;
        /// <summary>
        /// Backing field of IsEnabled: true after a load animation, false after an unload
        /// animation. LoadingAnimation_Finished reads it to decide whether to hide the component.
        /// </summary>
        bool isEnabled;

        /// <summary>
        /// Set by StartUnLoadAnimation; when true, LoadingAnimation_Finished calls Unload.
        /// </summary>
        bool IsUnload = false;

        /// <summary>
        /// Sample string whose width is fitted to ItemSize.Width to choose Font and TextScale;
        /// every title is drawn at that scale.
        /// </summary>
        public string FullText = "-111110-";
        float TextScale;

        bool _IsDontTouch=false;
        /// <summary>
        /// Setting it to true also drops any touch capture, so a drag in progress is abandoned and
        /// Update ignores touches until it is cleared.
        /// </summary>
        public bool IsDontTouch
        {
            get { return _IsDontTouch; }
            set { 
                    _IsDontTouch = value; 
                    if(_IsDontTouch)
                    {
                        IsTouchCaptured = false;
                    }
            }
        }

        /// <summary>
        /// Index of the chosen item, or -1 for none; UnSelect and IsUnselectItemIsPointOutSide can
        /// reset it.
        /// </summary>
        public int SelectedIndex { get; private set; }

        /// <summary>
        /// Only stores the arguments, with the rectangle scaled by PlatformSpec.Scale; all layout
        /// and rendering is derived later in LoadContent from these values.
        /// </summary>
        public UIListView_ColorList(Game game, Rectanglef rect, string[] lstTitles, Color[] colors, int selectedIndex) : base(game)
        {
            Rectf = rect.Scale(PlatformSpec.Scale);

            LstTitles = lstTitles;
            LstColors = colors;

            SelectedIndex = selectedIndex;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            // Pitch and visible count: with ItemSize 60, margin 0 and 300 px of width left after
            // horizontal padding, the pitch is 60 and Endf is 5.
            ItemSizeWidth_ItemLeftMargin = ItemSize.Width + ItemLeftMargin;
            Endf = (Rectf.Width - (Padding.Left + Padding.Right)) / ItemSizeWidth_ItemLeftMargin;

            Rectf.Scale(1f / PlatformSpec.Scale);

            // With Endf 5 on a 300 px control, ten titles give 300 / (10 / 5) = 150, so a thumb is
            // needed; four titles give 375, which is at least 300, so none is drawn.
            ThumbSize = Rectf.Width / (LstTitles.Length / Endf);
            if(ThumbSize >= Rectf.Width)
            {
                IsSliderNeeded=false;
            }else
            {
                IsSliderNeeded=true;
            }

            ItemSizeWidth_ItemLeftMargin = (ItemSize.Width + ItemLeftMargin);
            Endf = (Rectf.Width - (Padding.Left + Padding.Right)) / ItemSizeWidth_ItemLeftMargin;

            // Sizes are truncated to whole pixels. RT2dItems excludes the padding, so items are
            // clipped to the inner area.
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)(Rectf.Width - (Padding.Left + Padding.Right)), (int)(Rectf.Height - (Padding.Top + Padding.Bottom)));
            RT2dItemBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height);

            // Top-left offset that centres the swatch scaled by IconScale: for 60x50 and 0.7 it is
            // ((60 - 42) / 2, (50 - 35) / 2) = (9, 7.5).
            ItemPos = new Vector2(RT2dItemBg.Width - RT2dItemBg.Width * IconScale, RT2dItemBg.Height - RT2dItemBg.Height * IconScale) / 2;

            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData(new int[] { -1 });

            EffCornerRadiusImage = LoaddedEffects.CornerRadiusImage;
            EffFastBlur = LoaddedEffects.FastBlur;

            // Two passes fit the text. Font9 gives a first scale, a font is picked for the scaled
            // height, and FullText is measured again with that font, so the final TextScale makes
            // FullText exactly ItemSize.Width wide.
            Vector2 endSize = SharedClasses.LoaddedEffects.Font9.MeasureString(FullText);
            TextScale = ItemSize.Width / endSize.X;
            Font = SharedClasses.LoaddedEffects.GetFont(endSize.Y * TextScale);
            endSize = Font.MeasureString(FullText);
            TextScale = ItemSize.Width / endSize.X;

            // Inner item area in screen coordinates; touch tests in Update compare against it.
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            ItemSizeV = new Vector2(ItemSize.Width, ItemSize.Height);
            ItemSizeOrigin = new Vector2(ItemSize.Width / 2, ItemSize.Height / 2);
            ItemRatio = ItemSize.Width / ItemSizeWidth_ItemLeftMargin;
            ItemRatioOrigin = ItemRatio/2.0f;

            ItemsRectfSizeOrigin = new Vector2(ItemsRectf.Width / 2, ItemsRectf.Height / 2);
            LstTitlesCountCenter = ((LstTitles.Length - 1) / 2f);
            _Padding = new Vector2(-Padding.Left, 0);

            // Zero mode keeps the first item at the left edge. For ten items of pitch 60 in a 300
            // px area, MaxTransformX = -600 + 300 = -300, so Transform.X stays in [-300, 0]. With
            // three items, -180 + 300 = 120 exceeds the minimum, is pulled down to it, and the
            // strip cannot scroll.
            if (SliderTransformMode == SliderTransformModes.Zero)
            {
                MinTransformX = ItemLeftMargin;
                MaxTransformX = -(LstTitles.Length * ItemSize.Width + LstTitles.Length * ItemLeftMargin) + ItemsRectf.Width;
                if (MaxTransformX > MinTransformX)
                {
                    MaxTransformX = MinTransformX;
                }
                
                // The start offset sits two item-area widths beyond the selected item's resting
                // place, on the left for the first half of the list and on the right otherwise.
                // SelectValue at the end then animates the strip in from off-screen.
                float itemSizeWith_1 = ItemSizeWidth_ItemLeftMargin * SelectedIndex;
                float selectV = MinTransformX - itemSizeWith_1;
                if (LstTitles.Length / 2f > SelectedIndex)
                {
                    selectV -= ItemsRectf.Width * 2;
                }else
                {
                    selectV += ItemsRectf.Width * 2;
                }
                Transform.X = selectV;

            }else
            {
                // Center mode lets the first and last items reach the middle. For area 300, item
                // 60, ten items and no margin: MinTransformX = 150 - 30 = 120 and MaxTransformX =
                // -600 + 150 + 30 = -420. Item 9 then sits at -420 + 540 = 120, centred.
                MinTransformX = ItemsRectf.Width / 2 - ItemSizeOrigin.X;
                float max = LstTitles.Length * ItemSize.Width + LstTitles.Length * ItemLeftMargin;
                max -= ItemLeftMargin;
                MaxTransformX = -max + ItemsRectf.Width / 2 + ItemSizeOrigin.X;
                
                float itemSizeWith_1 = ItemSizeWidth_ItemLeftMargin * SelectedIndex;
                float selectV = MinTransformX - itemSizeWith_1;
                if (LstTitles.Length / 2f > SelectedIndex)
                {
                    selectV -= ItemsRectf.Width * 2;
                }else
                {
                    selectV += ItemsRectf.Width * 2;
                }
                
                Transform.X = selectV;
            }


            // TAnimation drives Transform.X and LoadingAnimation drives Transform.Y; their
            // Finished handlers chain the snap, select, hide and unload steps.
            TAnimation = new FloatAnimation();
            TAnimation.Finished += TAnimation_Finished;
            LoadingAnimation = new FloatAnimation();
            LoadingAnimation.Finished += LoadingAnimation_Finished;

            // Background and item shape are drawn once here and reused every frame until a resize;
            // the render target is reset to null so later drawing goes to the back buffer.
            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            GraphicsDevice.SetRenderTarget(null);

            GraphicsDevice.SetRenderTarget(RT2dItemBg);
            DrawItemBg();
            GraphicsDevice.SetRenderTarget(null);

            // Draw positions of the two layers; the item layer is offset by the top and left
            // padding.
            RT2dControlLocation = Rectf.Location;
            RT2dItemsLocation = Rectf.Location + new Vector2(Padding.Left, Padding.Top);

            // Animates from the off-screen start to the selected item, clamped to the scroll
            // limits.
            SelectValue(SelectedIndex, true);

            base.LoadContent();
        }
        /// <summary>
        /// Replaces the content and layout after LoadContent has run. Render targets are rebuilt
        /// only when a size actually changes. The scroll position is reset, and the strip then
        /// slides in to the selection when SelectedIndex is not -1.
        /// </summary>
        public void ReInit(Rectanglef rect, Sizef itemSize, string[] lstTitles, Color[] colors, int selectedIndex, bool animated)
        {
            
            LstTitles = lstTitles;
            LstColors = colors;
            SelectedIndex = selectedIndex;

            rect = rect.Scale(PlatformSpec.Scale);
            // The first flag covers any move or resize and only refreshes the rectangles; the
            // second compares width and height only and decides whether the render targets are
            // rebuilt.
            bool isRectNeedChange = rect.X != Rectf.X || rect.Y != Rectf.Y || rect.Width != Rectf.Width || rect.Height != Rectf.Height;
            bool isRectXYNeedChange = rect.Width != Rectf.Width || rect.Height != Rectf.Height;

            if (isRectNeedChange)
            {
                Rectf = rect;
            }
            if (isRectXYNeedChange)
            {
                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);

                RT2dItems.Dispose();
                RT2dItems = null;
                RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)(Rectf.Width - (Padding.Left + Padding.Right)), (int)(Rectf.Height - (Padding.Top + Padding.Bottom)));
            }
            
            if (isRectNeedChange)
            {
                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            }

            bool isItemSizeNeedChange = itemSize.Width != ItemSize.Width || itemSize.Height != ItemSize.Height;

            // Uses the Endf value held at this point; Endf is computed again further down from the
            // new item area.
            ThumbSize = Rectf.Width / (LstTitles.Length / Endf);
            if (ThumbSize >= Rectf.Width)
            {
                IsSliderNeeded = false;
            }
            else
            {
                IsSliderNeeded = true;
            }
            // Every value derived from the item size is rebuilt together, including the shape
            // target and the swatch offset, so the hit tests and drawing stay consistent.
            if (isItemSizeNeedChange)
            {
                ItemSize = itemSize;
                ItemSizeV = new Vector2(ItemSize.Width, ItemSize.Height);
                ItemSizeOrigin = new Vector2(ItemSize.Width / 2, ItemSize.Height / 2);
                ItemSizeWidth_ItemLeftMargin = ItemSize.Width + ItemLeftMargin;
                ItemRatio = ItemSize.Width / ItemSizeWidth_ItemLeftMargin;
                ItemRatioOrigin = ItemRatio / 2.0f;

                RT2dItemBg.Dispose();
                RT2dItemBg = null;
                RT2dItemBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height);
                ItemPos = new Vector2(RT2dItemBg.Width - RT2dItemBg.Width * IconScale, RT2dItemBg.Height - RT2dItemBg.Height * IconScale) / 2;
            }
            ItemsRectfSizeOrigin = new Vector2(ItemsRectf.Width / 2, ItemsRectf.Height / 2);
            Endf = ItemsRectf.Width / ItemSizeWidth_ItemLeftMargin;
            LstTitlesCountCenter = ((LstTitles.Length - 1) / 2f);

            _Padding = new Vector2(-Padding.Left, 0);
            
            // Refits Font and TextScale to the possibly new item width, as LoadContent does.
            Vector2 endSize = SharedClasses.LoaddedEffects.Font9.MeasureString(FullText);
            TextScale = ItemSize.Width / endSize.X;
            Font = SharedClasses.LoaddedEffects.GetFont(endSize.Y * TextScale);
            endSize = Font.MeasureString(FullText);
            TextScale = ItemSize.Width / endSize.X;
            
            // Resets the offset. Zero mode starts at the first item. Center mode centres the whole
            // strip: ten items of 60 in a 300 px area give 150 - 300 = -150, so the strip spans
            // -150 to 450. Near mode also selects the middle index, 10 / 2 = 5.
            if (SliderTransformMode == SliderTransformModes.Zero)
            {
                MinTransformX = ItemLeftMargin ;
                MaxTransformX = -(LstTitles.Length * ItemSize.Width + LstTitles.Length * ItemLeftMargin) + ItemsRectf.Width;
                if (MaxTransformX > MinTransformX)
                {
                    MaxTransformX = MinTransformX;
                }
                Transform = new Vector2(ItemLeftMargin, 0);
            }
            else
            {
                MinTransformX = ItemsRectf.Width / 2 - ItemSizeOrigin.X;
                float max = LstTitles.Length * ItemSize.Width + LstTitles.Length * ItemLeftMargin;
                max -= ItemLeftMargin;
                MaxTransformX = -max + ItemsRectf.Width / 2 + ItemSizeOrigin.X;
                Transform = new Vector2((ItemsRectf.Width / 2) - max / 2,0);
                if (SliderSelectMode == SliderSelectModes.Near)
                {
                    SelectedIndex = (LstTitles.Length / 2);
                }
            }

            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            GraphicsDevice.SetRenderTarget(null);

            GraphicsDevice.SetRenderTarget(RT2dItemBg);
            DrawItemBg();
            GraphicsDevice.SetRenderTarget(null);

            RT2dControlLocation = Rectf.Location;
            RT2dItemsLocation = Rectf.Location + new Vector2(Padding.Left, Padding.Top);

            // Same off-screen start as in LoadContent, so a positive selection slides into place
            // through SelectValue.
            if (SelectedIndex > -1)
            {
                float itemSizeWith_1 = ItemSizeWidth_ItemLeftMargin * SelectedIndex;
                float selectV = MinTransformX - itemSizeWith_1;
                if (lstTitles.Length / 2f > SelectedIndex)
                {
                    selectV -= ItemsRectf.Width * 2;
                }
                else
                {
                    selectV += ItemsRectf.Width * 2;
                }

                Transform.X = selectV;

                SelectValue(SelectedIndex, true);
            }

            // Optionally plays the vertical load slide on top of the horizontal slide.
            if(animated)
            {
                StartLoadAnimation();
            }
            
            base.LoadContent();
        }
        /// <summary>
        /// Moves or resizes the control while keeping the scroll state. The centre position is read
        /// before anything changes, so in Center mode without Near selection the same item stays
        /// centred afterwards.
        /// </summary>
        public void ReSize(Rectanglef rect)
        {
            // Measured with the old Transform and layout.
            float selectedValue = CalcCenterSliderValue(true);
            rect = rect.Scale(PlatformSpec.Scale);
            bool isRectNeedChange = rect.X != Rectf.X || rect.Y != Rectf.Y || rect.Width != Rectf.Width || rect.Height != Rectf.Height;
            bool isRectXYNeedChange = rect.Width != Rectf.Width || rect.Height != Rectf.Height;

            // A pure move only shifts the draw positions; nothing needs re-rendering.
            if (isRectNeedChange)
            {
                Rectf = rect;
                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
                _Padding = new Vector2( - Padding.Left, 0);
                RT2dControlLocation = Rectf.Location;
                RT2dItemsLocation = Rectf.Location + new Vector2(Padding.Left, Padding.Top);
            }
            if (isRectXYNeedChange)
            {
                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);

                RT2dItems.Dispose();
                RT2dItems = null;
                RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)(Rectf.Width - (Padding.Left + Padding.Right)), (int)(Rectf.Height - (Padding.Top + Padding.Bottom)));

                ItemsRectfSizeOrigin = new Vector2(ItemsRectf.Width / 2, ItemsRectf.Height / 2);
                Endf = ItemsRectf.Width / ItemSizeWidth_ItemLeftMargin;
                // Limits follow the new item-area width. In Zero mode Transform.X is left as it
                // was; in Center mode the strip is re-aligned through SelectNearValue or
                // SelectValue.
                if (SliderTransformMode == SliderTransformModes.Zero)
                {
                    MinTransformX = ItemLeftMargin;
                    MaxTransformX = -(LstTitles.Length * ItemSize.Width + LstTitles.Length * ItemLeftMargin) + ItemsRectf.Width;
                    if (MaxTransformX > MinTransformX)
                    {
                        MaxTransformX = MinTransformX;
                    }
                }
                else
                {
                    MinTransformX = ItemsRectf.Width / 2 - ItemSizeOrigin.X;
                    float max = LstTitles.Length * ItemSize.Width + LstTitles.Length * ItemLeftMargin;
                    max -= ItemLeftMargin;
                    MaxTransformX =  -max + ItemsRectf.Width / 2+ ItemSizeOrigin.X;

                    if (SliderSelectMode == SliderSelectModes.Near)
                    {
                        SelectNearValue();
                    }else
                    {
                        SelectValue(selectedValue, false);
                    }
                }

                // Redraws every layer immediately, because the new targets start empty and Draw
                // redraws RT2dItems only when it is flagged.
                GraphicsDevice.SetRenderTarget(RT2dControl);
                DrawBg();
                GraphicsDevice.SetRenderTarget(null);

                GraphicsDevice.SetRenderTarget(RT2dItemBg);
                DrawItemBg();
                GraphicsDevice.SetRenderTarget(null);

                GraphicsDevice.SetRenderTarget(RT2dItems);
                DrawListItems();
                GraphicsDevice.SetRenderTarget(null);
            }
        }
        /// <summary>
        /// Returns Rectf divided by PlatformSpec.Scale, in the same units the constructor and
        /// ReInit take.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }
        /// <summary>
        /// Runs after every scroll animation. It acts only in Center mode with Near or
        /// OnlyAnimationNear selection. After a fling, IsSelectNearValue is set, so a snap
        /// animation starts. After that snap finishes, only Near mode rounds the centre value into
        /// SelectedIndex.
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
                    }
                    else if (SliderSelectMode == SliderSelectModes.Near)
                    {
                        SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                    }
                }
            }
        }
        /// <summary>
        /// Starts a scale-and-move animation of the whole control that Draw applies through
        /// MatrixComponentAnimation. A call with isDispose marks the control as disposing, so later
        /// calls return at once and Update stops handling input.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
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
            // Fresh animation objects each time, both with the same duration and delay so that
            // they finish together.
            TransformAnimationComp = new Vector2Animation();
            ScaleAnimationComp = new FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;

            IsComponentAnimation = true;
            ScaleAnimationComp.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimationComp.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }
        /// <summary>
        /// Advances the matrix animation, and when the translation part ends, applies the hide or
        /// dispose request. Completion is judged by TransformAnimationComp alone.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimationComp.IsAnimation == true)
            {
                float scale = 0;
                if (ScaleAnimationComp.IsAnimation)
                {
                    scale = ScaleAnimationComp.Update(gameTime);
                }
                // A scale of 0 means the scale animation is no longer running, and only the
                // translation is applied.
                if (scale != 0)
                {
                    Vector2 v = TransformAnimationComp.Update(gameTime);
                    // Moves the top-centre of the control to the origin, scales, moves it back and
                    // adds the animated offset, so the control grows or shrinks around its top
                    // edge midpoint.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0));
                    MatrixComponentAnimation *= Matrix.CreateScale(new Vector3(scale, scale, 1));
                    MatrixComponentAnimation *= Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0));
                    MatrixComponentAnimation *= Matrix.CreateTranslation(new Vector3(v.X, v.Y, 0));
                }
                else
                {
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimationComp.Update(gameTime), 1));
                }
            }
            else
            {
                // On hide or dispose the item layer stops being redrawn and any running scroll
                // animation is stopped before the component is disabled or unloaded.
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
        /// Order per frame: component animation, scroll and slide animations, then touch input.
        /// Touch is handled only once per new touch snapshot and only for the first touch point.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Runs before the IsDisposing check, so a dispose animation keeps playing after input
            // handling has stopped.
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }
            if (IsDisposing)
            {
                return;
            }
            if (TAnimation.IsAnimation)
            {
                Transform = new Vector2(TAnimation.Update(gameTime), Transform.Y);
                IsRenderListItems = true;
            }
            if(LoadingAnimation.IsAnimation)
            {
                Transform = new Vector2(Transform.X, LoadingAnimation.Update(gameTime));
                IsRenderListItems = true;
            }

            // LoaddedEffects publishes a touch snapshot with an index. Comparing the index with
            // the last one seen keeps a snapshot from being processed twice when Update runs more
            // often than touches arrive.
            if (LoaddedEffects.TCollectionIndex != TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }else
            {
                return;
            }
            
            TCollection = LoaddedEffects.TCollection;
            if (TCollection.Count == 0 || IsDontTouch)
            {
                return;
            }

            // A new touch is accepted only inside the item area; once captured, the drag continues
            // even when the finger leaves it.
            if (!IsTouchCaptured)
            {
                var ss = ItemsRectf;
                if (!ss.Contains(TCollection[0].Position))
                {
                    return;
                }
            }

            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();

            // A touch with no previous location is a fresh press.
            bool isDragStarted = !TouchLoc.TryGetPreviousLocation(out PrevLoc);

            if (!isDragStarted)
            {
                // A press and release that arrive in one snapshot are treated as a start; the same
                // pass then also ends the drag, so such a tap still runs DragStarted and
                // DragCompleted.
                if (!IsTouchCaptured && PrevLoc.State == TouchLocationState.Pressed && TouchLoc.State == TouchLocationState.Released)
                {
                    isDragStarted = true;
                    IsTouchCaptured = true;
                }
            }

            // Ongoing drag: captured, not released, and the previous state was a press or a move.
            bool isDragNow = !isDragStarted && IsTouchCaptured && TouchLoc.State != TouchLocationState.Released && (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == TouchLocationState.Moved);
            bool isDragEnded = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;

            if (isDragStarted)
            {
                TAnimation.Stop();
                DragStarted();
            }
            if (isDragNow)
            {
                Drag();
            }
            if (isDragEnded)
            {
                DragCompleted();
            }

            // In Zero mode the press highlights the item under the finger, and a release whose
            // total travel stayed under the tolerance selects it.
            bool isSelecting=isDragStarted;
            bool isClicked= isDragEnded && ClickDistance < SliderMoventmentClickTolerance;
            if (SliderTransformMode == SliderTransformModes.Zero & isSelecting)
            {
                SetSelectingIndex();
            }

            if (SliderTransformMode == SliderTransformModes.Zero & isClicked)
            {
                SetSelectedIndex();
            }

            base.Update(gameTime);
        }
        /// <summary>
        /// Index of the last touch snapshot handled, starting at -1 so that the first published
        /// snapshot is read.
        /// </summary>
        int TCollectionIndex = -1;
        /// <summary>
        /// Hit test for a tap. f is the fractional pitch under the finger: with Padding.Left 0,
        /// Transform.X -90, touch x 100 and pitch 60, f = 190 / 60 = 3.17, so index 3 with fraction
        /// 0.17. A touch left of the first item gives a negative fraction and misses.
        /// </summary>
        void SetSelectedIndex()
        {
            Vector2 touchPos = new Vector2(TouchLoc.Position.X - Rectf.X, TouchLoc.Position.Y - Rectf.Y);
            Vector2 translated_TouchLoc = (Transform - touchPos) - _Padding;

            float f = 0 + (-translated_TouchLoc.X / ItemSizeWidth_ItemLeftMargin);

            int indexX = (int)(f);
            if (indexX < 0)
            {
                indexX = 0;
            }
            Vector2 itemLocation = new Vector2((translated_TouchLoc.X + indexX * ItemSize.Width + indexX * ItemLeftMargin), (ItemsRectfSizeOrigin.Y - ItemSizeOrigin.Y));
            
                
            Rectanglef ItemRectf = new Rectanglef(itemLocation.X,itemLocation.Y,ItemSize.Width, ItemSize.Height);
                
            float left = (f - indexX) ;
            float top = touchPos.Y - Padding.Top;
            // Horizontally the fraction must fall within ItemRatio; with margin 20 and pitch 80, a
            // fraction of 0.875 lands in the gap. Vertically, items are centred, so an item area
            // 100 high with items 50 high accepts y from 25 to 75.
            if(left >= 0 && left <= ItemRatio && top>= itemLocation.Y && top <= (itemLocation.Y+ItemSize.Height))
            {
                // A hit past the last colour leaves the selection unchanged.
                if(LstColors.Length > indexX)
                {
                    SelectedIndex = indexX;
                }
            }else
            {
                if(IsUnselectItemIsPointOutSide)
                {
                    SelectedIndex = -1;
                }
            }
        }
        /// <summary>
        /// Same hit test as SetSelectedIndex, but it sets the pressed highlight, and any miss
        /// clears it.
        /// </summary>
        void SetSelectingIndex()
        {
            Vector2 touchPos = new Vector2(TouchLoc.Position.X - Rectf.X,TouchLoc.Position.Y - Rectf.Y);
            Vector2 translated_TouchLoc = (Transform - touchPos) - _Padding;

            float f = 0 + (-translated_TouchLoc.X / ItemSizeWidth_ItemLeftMargin);

            int indexX = (int)(f);
            if (indexX < 0)
            {
                indexX = 0;
            }
            Vector2 itemLocation = new Vector2((translated_TouchLoc.X + indexX * ItemSize.Width + indexX * ItemLeftMargin), (ItemsRectfSizeOrigin.Y - ItemSizeOrigin.Y));
            Rectanglef ItemRectf = new Rectanglef(itemLocation.X,itemLocation.Y,ItemSize.Width, ItemSize.Height);
                
            float left = (f - indexX) ;
            float top = touchPos.Y - Padding.Top;
            if(left >= 0 && left <= ItemRatio && top>= itemLocation.Y && top <= (itemLocation.Y+ItemSize.Height))
            {
                if(LstColors.Length > indexX)
                {
                    SelectingIndex = indexX;
                }
            }else
            {
                SelectingIndex = -1;
            }
        }
        public float Value { get; private set; }
        /// <summary>
        /// Returns the fractional item index at the centre of the item area. With area 300, pitch
        /// 60 and ItemRatioOrigin 0.5, Transform.X 120 gives 30 / 60 - 0.5 = 0, and -420 gives 570
        /// / 60 - 0.5 = 9. Without realValue it is taken relative to the middle of the list. The
        /// result is also stored in Value.
        /// </summary>
        float CalcCenterSliderValue(bool realValue = false)
        {
            float f = -(Transform - (ItemsRectfSizeOrigin)).X / ItemSizeWidth_ItemLeftMargin;
            f -= ItemRatioOrigin;
            if(!realValue)
            {
                f -= LstTitlesCountCenter;
            }
            Value = f;
            // Only a value above LstColors.Length is replaced, by Length - 1; negative values are
            // returned unchanged.
            if (LstColors.Length < Value)
            {
                Value = LstColors.Length - 1;
            }
            return Value;
        }
        /// <summary>
        /// Captures the touch and resets the tap and fling measurements for the new gesture.
        /// </summary>
        void DragStarted()
        {
            IsTouchCaptured = true;
            DragStartPos = TouchLoc.Position;
            ClickDistance = 0;
            LastDragDistance = 0;
        }
        /// <summary>
        /// Moves the strip by the finger's movement since the previous snapshot, clamped to the
        /// scroll limits.
        /// </summary>
        void Drag()
        {
            if (SliderTransformMode == SliderTransformModes.Zero)
            {
                if (ClickDistance < SliderMoventmentClickTolerance)
                {
                    ClickDistance += Vector2.Distance(TouchLoc.Position, PrevLoc.Position);
                }else
                {
                    SelectingIndex = -1;
                }
            }else
            {
                CalcCenterSliderValue();
            }

            //Sliding
            Vector2 TOut = TouchLoc.Position - PrevLoc.Position;
            // Only the latest frame's delta is kept, so the fling speed reflects how fast the
            // finger moved just before release.
            LastDragDistance = TOut.X;
            //Drag Control to new X Position

            Transform.X += TOut.X;
            //x range limit
            if (Transform.X <= MaxTransformX)
            {
                // Clamping to MaxTransformX first and MinTransformX second means that when both
                // are equal, as with a short list in Zero mode, the strip stays fixed at that
                // offset.
                Transform.X = MaxTransformX;
            }
            if (Transform.X >= MinTransformX)
            {
                Transform.X = MinTransformX;
            }
            // Requests an item redraw for the new offset or highlight.
            IsRenderListItems = true;
        }
        /// <summary>
        /// Ends a gesture: a fast final movement starts an eased fling, and otherwise Center mode
        /// with Near selection snaps at once.
        /// </summary>
        void DragCompleted()
        {
            SelectingIndex = -1;
            IsTouchCaptured = false;
            DragEndPos = TouchLoc.Position;
            // Adds the straight start-to-end distance as well, so a touch that comes back close to
            // where it began can still count as a drag.
            if (ClickDistance < SliderMoventmentClickTolerance)
            {
                ClickDistance += Vector2.Distance(DragStartPos, DragEndPos);
            }
            float l = LastDragDistance;

            // OnlyAnimationNear uses its own threshold and an inclusive comparison; every other
            // mode needs the last delta to exceed AnimationMinDistance.
            if ((SliderSelectMode == SliderSelectModes.OnlyAnimationNear && Math.Abs(l) >= AnimationNearMinDistance) || ( SliderSelectMode != SliderSelectModes.OnlyAnimationNear && Math.Abs(l) > AnimationMinDistance ))
            {
                float from = Transform.X;
                // The fling target projects the last delta by the scaled swipe multiplier: with a
                // factor of 10, a 12 px final move targets Transform.X + 120. The target is then
                // clamped, and on hitting a limit Near Center mode records the item at the current
                // centre.
                float trM = Transform.X + (l * PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.SwipeMultiplier*PlatformSpec.Scale));
                if(trM <= MaxTransformX)
                {
                    trM = MaxTransformX;
                    if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                    {
                        SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                    }
                }
                if (trM >= MinTransformX)
                {
                    trM = MinTransformX;
                    if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                    {
                        SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                    }
                }
                // Marks the fling so that its end triggers SelectNearValue through
                // TAnimation_Finished.
                TAnimation.Init(from, trM, 0, ItemsRectf.Width, Quadratic.EaseOut, MaxDuralation, false, false, 0);
                IsSelectNearValue = true;
            }else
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
        /// Snaps the strip so that a whole item is centred. A centre value of 3.3 has fraction 0.3
        /// and moves the strip right by 0.3 × 60 = 18 to item 3. A value of 3.7 moves it left by
        /// 0.3 × 60 = 18 to item 4.
        /// </summary>
        void SelectNearValue()
        {
            float cvalue = Math.Abs(CalcCenterSliderValue( true));
            float point = (int)cvalue;
            float left = cvalue - point;
            float from = Transform.X;
            float tr = 0;
            if (left <= .5f)
            {
                tr = Transform.X + ItemSizeWidth_ItemLeftMargin  * left;
            }
            else
            {
                tr = Transform.X - ItemSizeWidth_ItemLeftMargin  * (1-left);
            }
            // Already aligned: the rounded centre value becomes the selection and no animation
            // starts.
            if(Transform.X == tr)
            {
                SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                return;
            }
            if (tr >= MinTransformX)
            {
                tr = MinTransformX;
                if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                {
                    SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                }
            }
            if (tr <= MaxTransformX)
            {
                tr = MaxTransformX;
                if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                {
                    SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                }
            }

            // Cleared so that the finish of this snap selects rather than snapping again.
            IsSelectNearValue = false;
            TAnimation.Init(from, tr, 0, ItemsRectf.Width, Quadratic.EaseOut, MaxDuralation, false, false, 0);
            
        }
        /// <summary>
        /// Clears only the selection; the scroll position is unchanged.
        /// </summary>
        public void UnSelect()
        {
            SelectedIndex = -1;
        }
        /// <summary>
        /// Scrolls so that the item at index selectValue is at the target position. It jumps there
        /// when animated is false and runs a linear animation otherwise. On clamping in Near Center
        /// mode, the selection is taken from the position before the move.
        /// </summary>
        void SelectValue(float selectValue, bool animated = true)
        {
            TAnimation.Stop();
            float cvalue = Math.Abs(CalcCenterSliderValue(true));
            float widthMar = (ItemSizeWidth_ItemLeftMargin  * selectValue);
            float from = Transform.X;
            float tr = MinTransformX - widthMar;
            // In Zero mode the target also centres the item: area 300, item 60, index 2 gives -120
            // + 120 = 0, the minimum. Index 7 gives -420 + 120 = -300, which is exactly the
            // Zero-mode maximum.
            if (SliderTransformMode == SliderTransformModes.Zero)
            {
                tr += (ItemsRectf.Width / 2 - ((ItemSizeV.X) / 2));
            }
            if (tr >= MinTransformX)
            {
                tr = MinTransformX;
                if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                {
                    SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                }
            }
            if (tr <= MaxTransformX)
            {
                tr = MaxTransformX;
                if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                {
                    SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                }
            }
            // A direct jump has no Finished event, so the snap or selection that
            // TAnimation_Finished would perform runs here instead.
            if (!animated)
            {
                Transform.X = tr;
                IsRenderListItems = true;
                if (IsSelectNearValue)
                {
                    SelectNearValue();
                }
                else if (SliderSelectMode == SliderSelectModes.Near)
                {
                    SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                }
                return;
            }

            TAnimation.Init(from, tr, 0, ItemsRectf.Width, Linear.EaseNone, MaxDuralation, false, false, 0);
        }

        /// <summary>
        /// Public variant with a caller-chosen duration and quadratic easing. It never adds the
        /// Zero-mode centring offset, so the item lands at MinTransformX minus its pitch offset.
        /// </summary>
        public void SelectValue(float selectValue, float duralation)
        {
            TAnimation.Stop();
            float cvalue = Math.Abs(CalcCenterSliderValue(true));
            float widthMar = (ItemSizeWidth_ItemLeftMargin * selectValue);
            widthMar = MinTransformX - widthMar;
            float from = Transform.X;
            float tr = widthMar;
            if (tr >= MinTransformX)
            {
                tr = MinTransformX;
                if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                {
                    SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                }
            }
            if (tr <= MaxTransformX)
            {
                tr = MaxTransformX;
                if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
                {
                    SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
                }
            }
            TAnimation.Init(from, tr, 0, ItemsRectf.Width, Quadratic.EaseOut, duralation, false, false, 0);
        }
        private bool IsEnabled
        {
            set { isEnabled = value; }
            get { return isEnabled; }
        }
        /// <summary>
        /// Makes the component active and visible, then runs LoadingAnimation from the screen
        /// height to 0. DrawListItems uses the offset to slide the items into place with a per-item
        /// stagger.
        /// </summary>
        public void StartLoadAnimation()
        {
            IsEnabled = true;
            Enabled = true;
            Visible = true;
            float heightV = PlatformSpec.RealResolution.Height;
            float from = 0;
            LoadingAnimation.Init(heightV, from, Quadratic.EaseOut, MaxDuralation, false, false, 0);
        }
        /// <summary>
        /// Same slide with the end values in reverse order. IsEnabled false makes the finish hide
        /// the component, and isUnload also unloads it.
        /// </summary>
        public void StartUnLoadAnimation(bool isUnload = false)
        {
            IsUnload = isUnload;
            IsEnabled = false;
            Enabled = true;
            Visible = true;
            float heightV = PlatformSpec.RealResolution.Height;
            float from = heightV;
            float to = 0;
            LoadingAnimation.Init(to, from, Quadratic.EaseOut, MaxDuralation, false, false, 0);
        }

        /// <summary>
        /// Variant that starts one control height away instead of the screen height; its parameter
        /// takes the place of the MaxDuralation field for this call.
        /// </summary>
        public void StartLoadAnimation(float MaxDuralation)
        {
            IsEnabled = true;
            Enabled = true;
            Visible = true;
            float heightV = -Rectf.Height;
            float from = 0;
            LoadingAnimation.Init(heightV, from, Quadratic.EaseOut, MaxDuralation, false, false, 0);
        }
        public void StartUnLoadAnimation(float MaxDuralation,bool isUnload = false)
        {
            IsUnload = isUnload;
            IsEnabled = false;
            Enabled = true;
            Visible = true;
            float from = -Rectf.Height;
            float to = 0;
            LoadingAnimation.Init(to, from, Quadratic.EaseOut, MaxDuralation, false, false, 0);
        }
        /// <summary>
        /// Hides the component after an unload slide and unloads it when requested; a load slide
        /// leaves it visible.
        /// </summary>
        private void LoadingAnimation_Finished(object sender, EventArgs e)
        {
            if(!IsEnabled)
            {
                Enabled = false;
                Visible = false;
            }

            if(IsUnload)
            {
                Unload();
            }
        }
        /// <summary>
        /// Draws nothing while disabled. Otherwise it refreshes the item layer if it is flagged,
        /// then draws the background, the items and, while scrolling or touched, the thumb. The
        /// component animation matrix is applied when that animation is running.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if(!Enabled)
            {
                return;
            }
            if (IsRenderListItems)
            {
                IsRenderListItems = false;

                GraphicsDevice.SetRenderTarget(RT2dItems);
                DrawListItems();
                GraphicsDevice.SetRenderTarget(null);
            }

            if (IsComponentAnimation)
            {
                SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState, null, null, null,null,MatrixComponentAnimation);
            }else
            {
                SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);
            }
            
            SBatch.Draw(RT2dControl, RT2dControlLocation, Color.White);
            SBatch.Draw(RT2dItems, RT2dItemsLocation, Color.White);
            
            if(IsSliderNeeded)
            {
                if (TAnimation.IsAnimation || IsTouchCaptured)
                {
                    // Thumb position as a 0 to 1 share of the scroll range. With limits 0 and -300
                    // and Transform.X -150, the share is 0.5, so a 150 px thumb in a 300 px area
                    // starts at 75. It is 4 scaled pixels tall at the bottom of the item area.
                    float mA_couX = MaxTransformX-MinTransformX;
                    float d_couX = (Transform.X - MinTransformX) / mA_couX;
                    float currentX = d_couX;
                    float height = 4 * PlatformSpec.Scale;
                    SBatch.Draw(Text2dPoint, RT2dItemsLocation + new Vector2((ItemsRectf.Width - ThumbSize) * currentX, (ItemsRectf.Height - (height))), null, PlatformSpec.UIItemsBgColor, 0, Vector2.Zero, new Vector2(ThumbSize, height), SpriteEffects.None, 0);
                }
            }
            SBatch.End();

            base.Draw(gameTime);
        }
        /// <summary>
        /// Fills the inner rectangle and then four border strips around it. For 300x100 with
        /// thickness 2: fill (2,2) 296x96, top (0,0) 300x2, left (0,2) 2x96, right (298,2) 2x98 and
        /// bottom (0,98) 298x2. The longer right strip covers the bottom-right corner.
        /// </summary>
        private void DrawBg()
        {
            GraphicsDevice.Clear(Color.Transparent);
            Rectanglef rect = new Rectanglef(BorderThickness, BorderThickness, Rectf.Width- (BorderThickness *2), Rectf.Height-(BorderThickness*2));
            SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);
            float borderX = rect.X - (BorderThickness);
            SBatch.Draw(Text2dPoint, new Vector2(rect.X, rect.Y), null, ControlBgColor, 0, Vector2.Zero, new Vector2(rect.Width, rect.Height), SpriteEffects.None, 0);
            SBatch.Draw(Text2dPoint, new Vector2(borderX, rect.Y - (BorderThickness)), null, BorderColor, 0, Vector2.Zero, new Vector2(rect.Width + (BorderThickness*2), BorderThickness), SpriteEffects.None, 0);

            SBatch.Draw(Text2dPoint, new Vector2(borderX, rect.Y), null, BorderColor, 0, Vector2.Zero, new Vector2(BorderThickness, rect.Height), SpriteEffects.None, 0);
            SBatch.Draw(Text2dPoint, new Vector2(rect.Width+rect.X, rect.Y), null, BorderColor, 0, Vector2.Zero, new Vector2(BorderThickness, rect.Height + BorderThickness), SpriteEffects.None, 0);

            SBatch.Draw(Text2dPoint, new Vector2(borderX, rect.Height+rect.Y), null, BorderColor, 0, Vector2.Zero, new Vector2(rect.Width + BorderThickness , BorderThickness), SpriteEffects.None, 0);
            SBatch.End();
        }
        /// <summary>
        /// Clears the currently bound target, RT2dItemBg at every call site, and draws the rounded
        /// item shape. DrawListItem reuses it as the item backdrop and, scaled, as the colour
        /// swatch.
        /// </summary>
        private void DrawItemBg()
        {
            GraphicsDevice.Clear(Color.Transparent);
            XnaHelper.DrawRoundedRect(ItemSize, 0, ItemsCornerRadius);
        }
        /// <summary>
        /// Draws only the items that overlap the visible area. With Transform.X -90, pitch 60 and
        /// Endf 5, indX is 1.5, so items 1 to 6 are drawn. With Transform.X 120, indX is -2,
        /// clamped to start at 0, and ceil(3) ends at 3, so items 0 to 2 are drawn.
        /// </summary>
        private void DrawListItems()
        {
            GraphicsDevice.Clear(Color.Transparent);
            Vector2 tr = Transform;
            float indX = 0 + (-tr.X / ItemSizeWidth_ItemLeftMargin);

            int sInd = (int)(indX);
            int eInd = (int)Math.Ceiling(indX + Endf);
            if (sInd < 0)
            {
                sInd = 0;
            }
            if (eInd > LstTitles.Length)
            {
                eInd = LstTitles.Length;
            }

            float y = Transform.Y;

            float duralation = 0;
            // During the load slide each item gets a share of Transform.Y that shrinks towards the
            // right. For items 1 to 6 the step is 1/6, so item 1 is offset by the full Y and item
            // 6 by one sixth, staggering the slide.
            if(LoadingAnimation.IsAnimation)
            {
                duralation = 1.0f/ (eInd - sInd);
            }
            for (int i = sInd; i < eInd; i++)
            {
                if(LoadingAnimation.IsAnimation)
                {
                    y = tr.Y * (duralation * (eInd - i));
                }
                // Items are vertically centred in the area, and both the selected and the pressed
                // item use the highlight colour. The remaining count eInd - i is passed on to
                // scale the blur.
                DrawListItem(new Vector2((tr.X + i * ItemSize.Width + i * ItemLeftMargin), y+(ItemsRectfSizeOrigin.Y - ItemSizeOrigin.Y)), LstTitles[i], (i == SelectedIndex || i == SelectingIndex) ? ItemSelectedBgColor : ItemBgColor, i, eInd-i);
            }
        }
        /// <summary>
        /// Each item uses its own batches: backdrop, optional blur parameters, colour swatch, then
        /// the title. The swatch and title are drawn at depth 1 within their batches.
        /// </summary>
        void DrawListItem(Vector2 pos, string content, Color color, int index,int count)
        {
            SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);
            // Full mode fills the whole item cell; otherwise the rounded shape from RT2dItemBg is
            // drawn, tinted with the same colour.
            if (ItemBorderMode == ItemBorderModes.Full)
            {
                SBatch.Draw(Text2dPoint, pos, null, color, 0, Vector2.Zero, new Vector2(ItemSize.Width, ItemSize.Height), SpriteEffects.None, 0);
            }
            else
            {
                SBatch.End();
                SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);
                SBatch.Draw(RT2dItemBg, pos, null, color, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 1);
                SBatch.End();
                SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);
            }
            // Blur strength rises to the middle of the scroll animation and falls afterwards. With
            // duration 800 and 200 elapsed, mul is 200, and for count 4 BlurAmount is 200 / 5 / 4
            // = 10, so items further left, with larger counts, are less blurred.
            if (TAnimation.IsAnimation && AnimationBlurEffect)
            {
                float half = TAnimation.Duralation / 2;
                float plusX = Math.Abs(half - TAnimation.Elapsed);
                float mul = 0;
                if (TAnimation.Elapsed <= half)
                {
                    mul = TAnimation.Elapsed;
                }
                else
                {
                    mul = TAnimation.Duralation - TAnimation.Elapsed;
                }
                EffFastBlur.Parameters["BlurAmount"].SetValue(mul / 5 / count);

                // The blur centre sits on the left edge when the animation moves towards a lower
                // offset and on the right edge otherwise.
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

            // The swatch is the item shape scaled by IconScale, tinted with this item's colour and
            // offset by ItemPos so that it is centred.
            SBatch.Draw(RT2dItemBg, pos + ItemPos, null, LstColors[index], 0, Vector2.Zero, Vector2.One*IconScale, SpriteEffects.None, 1);
            SBatch.End();

            SBatch.Begin(SpriteSortMode.BackToFront, PlatformSpec.BlendState);
            // Half of the scaled title size, used to centre the title horizontally and around
            // ItemSize.Height / TextCenter vertically.
            Vector2 endSize = Font.MeasureString(content) * TextScale / 2;
            SBatch.DrawString(Font, content, pos + new Vector2(ItemSizeOrigin.X - endSize.X, ItemSize.Height/ TextCenter - endSize.Y) , TextColor, 0, Vector2.Zero, TextScale, SpriteEffects.None, 1);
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
        /// Removes the component from Game.Components first, so it gets no further Update or Draw
        /// calls. It then releases the animations and the render targets and texture it created,
        /// and disposes itself; the component cannot be used after this.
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

            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dItems.Dispose();
            RT2dItems = null;
            RT2dItemBg.Dispose();
            RT2dItemBg = null;
            Text2dPoint.Dispose();
            Text2dPoint = null;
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
