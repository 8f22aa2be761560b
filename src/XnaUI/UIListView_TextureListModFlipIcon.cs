/*
 * A horizontally scrolling list control draws each entry as a texture icon with a title, keeps
 * background, items and a single item background in off-screen render targets, and handles
 * one-finger drag, fling and tap. The constructors store the scaled rectangle and lists;
 * LoadContent loads the textures, computes layout and the scroll bounds for Transform.X, then
 * starts an animated scroll to the selected index. Update runs the matrix, scroll and loading
 * animations, then reads the shared touch collection at most once per new TCollectionIndex and
 * sends the first touch through DragStarted, Drag and DragCompleted; in Zero mode a tap sets
 * SelectedIndex, and tapping the selected item again mirrors its flip icon and raises FlipChanged.
 * Draw re-renders the items layer only when IsRenderListItems is set, then composites the layers.
 * ReInit and ReSize rebuild state in place, and Unload releases all resources and removes the
 * component.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using SharedClasses;
using System;
using System.Collections.Generic;

using XNAAnimation;

namespace XnaUI
{
   public class UIListView_TextureListModFlipIcon : DrawableGameComponent
   {
      /// <summary>
      /// Item under the finger while a press is held in Zero mode; DrawListItems highlights it like
      /// the selected item, and -1 means none.
      /// </summary>
      int SelectingIndex = -1;
      /// <summary>
      /// Dirty flag for the items layer: Draw redraws RT2dItems only while this is true and then
      /// clears it, so animations and drags must set it after moving Transform.
      /// </summary>
      bool IsRenderListItems = true;

      /// <summary>
      /// Fling thresholds compared in DragCompleted against the absolute X movement of the last
      /// drag frame, not the whole drag.
      /// </summary>
      float AnimationMinDistance = PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.AnimationMinDistance * PlatformSpec.Scale);
      float AnimationNearMinDistance = PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.AnimationNearMinDistance * PlatformSpec.Scale);
      /// <summary>
      /// A release counts as a tap only while the accumulated ClickDistance stays below this value.
      /// </summary>
      float SliderMoventmentClickTolerance = PlatformSpec.ClickTolerance;
      /// <summary>
      /// X is the scroll offset of item 0 relative to the items area, so more negative values show
      /// later items; Y is the vertical offset driven by LoadingAnimation.
      /// </summary>
      Vector2 Transform = Vector2.Zero;
      /// <summary>
      /// Its measured width sets TextScale, so a string of this width fills ItemSize.Width exactly.
      /// </summary>
      public string FullText = "-111110-";
      SpriteBatch SBatch;

      public List<Texture2D> LstTextures { get; private set; }
      /// <summary>
      /// RT2dControl holds the background and border, drawn once per layout; RT2dItems holds the
      /// visible items and is redrawn on demand; RT2dItemBg holds one item background that
      /// DrawListItem tints and reuses for every item.
      /// </summary>
      RenderTarget2D RT2dControl, RT2dItems, RT2dItemBg;

      /// <summary>
      /// Used only while textures are loaded in LoadContent, then unloaded and set to null.
      /// </summary>
      TexturesMap TextureMap;

      List<string> LstTexturesPath;

      /// <summary>
      /// Text2dPoint is a 1x1 white texture that is scaled and tinted to draw filled rectangles;
      /// Text2dFlip is the icon drawn on the selected item.
      /// </summary>
      Texture2D
          Text2dPoint,
          Text2dFlip;

      Effect
          EffCornerRadiusImage,
          EffFastBlur;

      SpriteFont
          Font;

      /// <summary>
      /// IsSliderNeeded turns the scroll indicator on when the titles do not all fit; ThumbSize is
      /// the indicator's width in pixels.
      /// </summary>
      bool IsSliderNeeded;
      float ThumbSize;

      public bool IsTouchCaptured { get; private set; }
      public bool IsDisposing { get; private set; }
      public bool IsDontTouch
      {
         get { return _IsDontTouch; }
         // Setting true also drops touch capture, so a drag in progress stops being tracked and
         // Update ignores touches until it is cleared.
         set
         {
            _IsDontTouch = value;
            if (_IsDontTouch)
               IsTouchCaptured = false;
         }
      }
      /// <summary>
      /// Last value of LoaddedEffects.TCollectionIndex that was handled; Update reads touches only
      /// when the shared counter changes, so one touch frame is never handled twice.
      /// </summary>
      int TCollectionIndex = -1;

      /// <summary>
      /// Scroll bounds for Transform.X: MinTransformX is the start position and MaxTransformX the
      /// most negative one, and drags and animation targets are clamped into [MaxTransformX,
      /// MinTransformX].
      /// </summary>
      float MinTransformX, MaxTransformX;
      Vector2 DragStartPos, DragEndPos;
      /// <summary>
      /// X movement of the most recent drag frame, used as the fling velocity when the finger
      /// lifts.
      /// </summary>
      float LastDragDistance;
      /// <summary>
      /// Path length moved since the press, compared with SliderMoventmentClickTolerance to tell a
      /// tap from a drag.
      /// </summary>
      float ClickDistance;

      TouchCollection TCollection;
      TouchLocation TouchLoc, PrevLoc;
      Vector2
         RT2dControlLocation,
         RT2dItemsLocation,
         ItemSizeOrigin,
         ItemSizeV;
      /// <summary>
      /// Pitch between item starts: item width plus left margin, the divisor for every
      /// position-to-index conversion.
      /// </summary>
      float ItemSizeWidth_ItemLeftMargin;

      float
         ItemRatio,
         ItemRatioOrigin;

      Vector2
         ItemsRectfSizeOrigin;

      SpriteEffects SpriteEffect;

      /// <summary>
      /// Middle index of the titles, e.g. 5 titles give 2; CalcCenterSliderValue subtracts it when
      /// a value relative to the middle is asked for.
      /// </summary>
      float LstTitlesCountCenter;

      /// <summary>
      /// Negated left padding; the hit tests subtract it, which adds Padding.Left back when mapping
      /// a touch into list coordinates.
      /// </summary>
      Vector2 _Padding;
      /// <summary>
      /// Number of pitches that fit in the items area, e.g. 400 pixels at pitch 100 gives 4;
      /// DrawListItems uses it to limit the drawn range.
      /// </summary>
      float Endf;
      float TextScale;
      bool _IsDontTouch;
      /// <summary>
      /// Set when a fling animation starts so TAnimation_Finished follows it with a snap;
      /// SelectNearValue clears it so the snap's own finish does not snap again.
      /// </summary>
      bool IsSelectNearValue;

      /// <summary>
      /// When true, a tap in Zero mode that misses every item sets SelectedIndex to -1; otherwise a
      /// miss keeps the current selection.
      /// </summary>
      public bool IsUnselectItemIsPointOutSide = false;

      public Rectanglef Rectf { get; private set; }
      public Rectanglef ItemsRectf { get; private set; }
      public List<string> LstTitles { get; private set; }

      public int SelectedIndex { get; private set; }
      public bool AnimationBlurEffect = false;
      public float TextCenter = 4;
      public float IconCenter = 2;
      public float IconScale = 1f;
      public float BorderThickness = 1;
      /// <summary>
      /// Duration passed to every scroll, snap and loading animation started here.
      /// </summary>
      public float MaxDuralation = 250f;

      public Color ItemBgColor = new Color(0.17f, 0.17f, 0.17f);
      public Color BorderColor = Color.Black;
      public Color ItemSelectedBgColor = Color.Gray;
      public Color ControlBgColor;
      public Color TextColor;

      /// <summary>
      /// Fractional item index at the centre of the items area, written as a side effect of
      /// CalcCenterSliderValue.
      /// </summary>
      public float Value { get; private set; }

      /// <summary>
      /// Raised on every tap release handled in Zero mode, including a tap on the item that is
      /// already selected or a miss, with the previous index in LastIndex.
      /// </summary>
      public event EventHandler<ItemSelectedEventArgs> ItemSelected;

      /// <summary>
      /// Raised, with null arguments, when the already selected item is tapped again, just before
      /// its flip icon is mirrored.
      /// </summary>
      public event EventHandler FlipChanged;

      public float ItemLeftMargin = 0;
      public Margin Padding = new Margin(0, 0, 0, 0);
      /// <summary>
      /// Read in LoadContent to size the item render target and compute the pitch, so it must be
      /// set before the component loads.
      /// </summary>
      public Sizef ItemSize;

      public float ItemsCornerRadius = 4;

      public ItemBorderModes ItemBorderMode = ItemBorderModes.Horizantal;

      public SliderSelectModes SliderSelectMode = SliderSelectModes.None;
      public SliderTransformModes SliderTransformMode = SliderTransformModes.Zero;

      /// <summary>
      /// Applied to the SpriteBatch in Draw while IsComponentAnimation is true; ComponentAnimation
      /// rebuilds it each frame.
      /// </summary>
      public Matrix MatrixComponentAnimation = Matrix.Identity;
      public bool IsComponentAnimation = false;
      Vector2Animation TransformAnimationComp;
      FloatAnimation ScaleAnimationComp;
      /// <summary>
      /// Decide what ComponentAnimation does when the matrix animation ends: hide the component, or
      /// unload it.
      /// </summary>
      bool IsHide;
      bool IsDispose;

      /// <summary>
      /// Rectf is kept in scaled pixels (GetRectf divides the scale back out); textures are only
      /// loaded from the paths in LoadContent.
      /// </summary>
      public UIListView_TextureListModFlipIcon(Game game, Rectanglef rect, List<string> lstTitles, List<string> lstTexturesPath, int selectedIndex) : base(game)
      {
         Rectf = rect.Scale(PlatformSpec.Scale);

         LstTitles = lstTitles;
         LstTexturesPath = lstTexturesPath;

         SelectedIndex = selectedIndex;
      }
      /// <summary>
      /// Same as the other constructor, but LoadContent takes the textures from textureMap and then
      /// unloads the map.
      /// </summary>
      public UIListView_TextureListModFlipIcon(Game game, Rectanglef rect, TexturesMap textureMap, List<string> lstTitles, List<string> lstTexturesPath, int selectedIndex) : base(game)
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

      protected override void LoadContent()
      {
         // The SpriteBatch comes from the game's services, so one must be registered before this
         // component loads.
         SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

         ItemSizeWidth_ItemLeftMargin = ItemSize.Width + ItemLeftMargin;
         // Example: a 400 wide control with no padding and a pitch of 100 gives Endf = 4.
         Endf = (Rectf.Width - (Padding.Left + Padding.Right)) / ItemSizeWidth_ItemLeftMargin;

         Rectanglef rectfOrigin = Rectf.Scale(1 / PlatformSpec.Scale);
         // ThumbSize equals width * Endf / count, e.g. 400 * 4 / 10 = 160; with Endf or fewer
         // titles it reaches the full width and no indicator is drawn, and an empty list divides
         // by zero into infinity, which also turns the indicator off.
         ThumbSize = Rectf.Width / (LstTitles.Count / Endf);
         if (ThumbSize >= Rectf.Width)
            IsSliderNeeded = false;
         else
            IsSliderNeeded = true;

         ItemSizeWidth_ItemLeftMargin = ItemSize.Width + ItemLeftMargin;
         Endf = (Rectf.Width - (Padding.Left + Padding.Right)) / ItemSizeWidth_ItemLeftMargin;

         RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
         RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)(Rectf.Width - (Padding.Left + Padding.Right)), (int)(Rectf.Height - (Padding.Top + Padding.Bottom)));
         RT2dItemBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height);

         XnaHelper.LoadTexture(out Text2dFlip, "Content/ComponentIcons/FlipH.png", true, false, false, false, true, false);

         Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
         // The int -1 has every bit set, giving opaque white, so tinting this pixel in Draw
         // produces exactly the tint colour.
         Text2dPoint.SetData(new int[1] { -1 });

         EffCornerRadiusImage = LoaddedEffects.CornerRadiusImage;
         EffFastBlur = LoaddedEffects.FastBlur;

         // Measuring with Font9 picks a font sized for the scaled text height; measuring again
         // with that font makes TextScale exact for it, e.g. a 200 wide string in a 100 wide item
         // gives 0.5.
         Vector2 ZeroZeroZero = LoaddedEffects.Font9.MeasureString(FullText);
         TextScale = ItemSize.Width / ZeroZeroZero.X;
         Font = LoaddedEffects.GetFont(ZeroZeroZero.Y * TextScale);

         ZeroZeroZero = Font.MeasureString(FullText);
         TextScale = ItemSize.Width / ZeroZeroZero.X;

         // Textures are added in path order, and DrawListItem indexes LstTextures with the title
         // index, so the paths must cover every title.
         LstTextures = new List<Texture2D>();
         for (int i = 0; i < LstTexturesPath.Count; i++)
         {
            Texture2D text = null;
            if (TextureMap != null)
               TextureMap.GetTexture(out text, LstTexturesPath[i]);
            else
               XnaHelper.LoadTexture(out text, LstTexturesPath[i]);
            LstTextures.Add(text);
         }
         // The map is used once: it is unloaded and dropped after its textures are taken.
         if (TextureMap != null)
         {
            TextureMap.Unload();
            TextureMap = null;
         }

         // Rectf inset by the padding, in screen coordinates; Update tests incoming touches
         // against it before capturing them.
         ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

         ItemSizeV = new Vector2(ItemSize.Width, ItemSize.Height);
         ItemSizeOrigin = new Vector2(ItemSize.Width / 2, ItemSize.Height / 2);

         ItemRatio = ItemSize.Width / ItemSizeWidth_ItemLeftMargin;
         ItemRatioOrigin = ItemRatio / 2f;

         ItemsRectfSizeOrigin = new Vector2(ItemsRectf.Width / 2, ItemsRectf.Height / 2);
         LstTitlesCountCenter = (LstTitles.Count - 1) / 2f;
         _Padding = new Vector2(-Padding.Left, 0);
         // Zero mode aligns item 0 at the left. Example: 10 items at pitch 100 in a 400 wide area
         // with no margin give MaxTransformX = -1000 + 400 = -600; when everything fits, the
         // maximum would exceed the minimum and is clamped to it, which blocks scrolling.
         if (SliderTransformMode == SliderTransformModes.Zero)
         {
            MinTransformX = ItemLeftMargin;
            MaxTransformX = -((LstTitles.Count * ItemSize.Width) + LstTitles.Count * ItemLeftMargin) + ItemsRectf.Width;
            if (MaxTransformX > MinTransformX) MaxTransformX = MinTransformX;

            float itemCenterPos;
            itemCenterPos = (ItemSizeWidth_ItemLeftMargin) * SelectedIndex;
            float transformValue = MinTransformX - itemCenterPos;
            // The start is pushed two area widths past the selected item's position, towards the
            // side of the list it is on, so the animated SelectValue call at the end visibly
            // scrolls the list into place; e.g. 10 titles with index 2 gives 5 > 2, so the offset
            // is subtracted.
            if (LstTitles.Count / 2f > SelectedIndex)
            {
               transformValue -= ItemsRectf.Width * 2;
            }
            else
            {
               transformValue += ItemsRectf.Width * 2;
            }
            Transform.X = transformValue;
         }
         else
         {
            // Center mode puts item 0 in the middle at MinTransformX and the last item in the
            // middle at MaxTransformX. Example: area 400, item 100, no margin, 10 items: Min = 150
            // and Max = -1000 + 200 + 50 = -750, where item 9 sits at -750 + 900 = 150.
            MinTransformX = ItemsRectf.Width / 2f - ItemSizeOrigin.X;
            float maxTransX = (LstTitles.Count * ItemSize.Width) + LstTitles.Count * ItemLeftMargin;
            maxTransX -= ItemLeftMargin;
            MaxTransformX = -maxTransX + ItemsRectf.Width / 2f + ItemSizeOrigin.X;

            float itemCenterPos;
            itemCenterPos = (ItemSizeWidth_ItemLeftMargin) * SelectedIndex;
            float transformValue = MinTransformX - itemCenterPos;
            if (LstTitles.Count / 2f > SelectedIndex)
            {
               transformValue -= ItemsRectf.Width * 2;
            }
            else
            {
               transformValue += ItemsRectf.Width * 2;
            }
            Transform.X = transformValue;
         }

         // Both animations are created here, so Update and Draw, which use them without a null
         // check, must not run before LoadContent.
         TAnimation = new FloatAnimation();
         TAnimation.Finished += TAnimation_Finished;

         LoadingAnimation = new FloatAnimation();
         LoadingAnimation.Finished += LoadingAnimation_Finished;

         // Background and item background are drawn once into their targets here; the items layer
         // is drawn later by Draw, because IsRenderListItems starts true.
         GraphicsDevice.SetRenderTarget(RT2dControl);
         DrawBg();

         GraphicsDevice.SetRenderTarget(null);

         GraphicsDevice.SetRenderTarget(RT2dItemBg);
         DrawItemBg();

         GraphicsDevice.SetRenderTarget(null);

         RT2dControlLocation = Rectf.Location;
         RT2dItemsLocation = Rectf.Location + new Vector2(Padding.Left, Padding.Top);

         // Animated, so the list scrolls from the offset start set above to the selected item.
         SelectValue(SelectedIndex, true);

         base.LoadContent();
      }

      /// <summary>
      /// Reuses the component for new content: it replaces titles and textures, rebuilds render
      /// targets only when their sizes change, resets Transform, scrolls to selectedIndex when it
      /// is not -1, and slides the list in from below when animated is true.
      /// </summary>
      public void ReInit(Rectanglef rect, Sizef itemSize, List<string> lstTitles, List<string> lstTexturesPath, int selectedIndex, bool animated, TexturesMap textureMap = null)
      {
         LstTitles = lstTitles;
         LstTexturesPath = lstTexturesPath;
         SelectedIndex = selectedIndex;

         rect = rect.Scale(PlatformSpec.Scale);

         // A position change only moves the drawing locations, while a size change also recreates
         // the control and items render targets.
         bool isRectChanged = rect.X != Rectf.X || rect.Y != Rectf.Y || rect.Width != Rectf.Width || rect.Height != Rectf.Height;
         bool isSizeChanged = rect.Width != Rectf.Width || rect.Height != Rectf.Height;
         if (isRectChanged)
         {
            Rectf = rect;
         }
         if (isSizeChanged)
         {
            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)(Rectf.Width), (int)(Rectf.Height));

            RT2dItems.Dispose();
            RT2dItems = null;
            RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)(Rectf.Width - (Padding.Left + Padding.Right)), (int)(Rectf.Height - (Padding.Top + Padding.Bottom)));
         }

         // Texture2D clears for reinit
         for (int i = LstTextures.Count - 1; i >= 0; i--)
         {
            LstTextures[i].Dispose();
            LstTextures[i] = null;
            LstTextures.RemoveAt(i);
         }
         GC.Collect();

         for (int i = 0; i < LstTexturesPath.Count; i++)
         {
            Texture2D text = null;
            if (textureMap != null)
               textureMap.GetTexture(out text, LstTexturesPath[i]);
            else
               XnaHelper.LoadTexture(out text, LstTexturesPath[i]);
            LstTextures.Add(text);
         }
         if (textureMap != null)
         {
            textureMap.Unload();
            textureMap = null;
         }

         if (isRectChanged)
         {
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
         }

         // Compared against the current ItemSize before it is replaced, so the pitch, ratios and
         // item render target are recomputed only when the size differs.
         bool isItemSizeChanged = itemSize.Width != ItemSize.Width || itemSize.Height != ItemSize.Height;

         ThumbSize = Rectf.Width / (LstTitles.Count / Endf);
         if (ThumbSize >= Rectf.Width)
            IsSliderNeeded = false;
         else
            IsSliderNeeded = true;

         if (isItemSizeChanged)
         {
            ItemSize = itemSize;
            ItemSizeV = new Vector2(ItemSize.Width, ItemSize.Height);
            ItemSizeOrigin = new Vector2(ItemSize.Width / 2, ItemSize.Height / 2);

            ItemSizeWidth_ItemLeftMargin = ItemSize.Width + ItemLeftMargin;

            ItemRatio = ItemSize.Width / ItemSizeWidth_ItemLeftMargin;
            ItemRatioOrigin = ItemRatio / 2f;

            RT2dItemBg.Dispose();
            RT2dItemBg = null;
            RT2dItemBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)(ItemSize.Width), (int)(ItemSize.Height));

         }

         ItemsRectfSizeOrigin = new Vector2(ItemsRectf.Width / 2, ItemsRectf.Height / 2);
         // Here the padded items width is used, as in LoadContent.
         Endf = ItemsRectf.Width / ItemSizeWidth_ItemLeftMargin;

         LstTitlesCountCenter = (LstTitles.Count - 1) / 2f;
         _Padding = new Vector2(-Padding.Left, 0);

         Vector2 ZeroZeroZero = LoaddedEffects.Font9.MeasureString(FullText);
         TextScale = ItemSize.Width / ZeroZeroZero.X;
         Font = LoaddedEffects.GetFont(ZeroZeroZero.Y * TextScale);

         ZeroZeroZero = Font.MeasureString(FullText);
         TextScale = ItemSize.Width / ZeroZeroZero.X;

         if (SliderTransformMode == SliderTransformModes.Zero)
         {
            MinTransformX = ItemLeftMargin;

            MaxTransformX = -((LstTitles.Count * ItemSize.Width) + LstTitles.Count * ItemLeftMargin) + ItemsRectf.Width;
            if (MaxTransformX > MinTransformX) MaxTransformX = MinTransformX;

            // Zero mode restarts at the left edge, before the offset applied further down when an
            // item is selected.
            Transform = new Vector2(ItemLeftMargin, 0);
         }
         else
         {
            MinTransformX = ItemsRectf.Width / 2 - ItemSizeOrigin.X;

            float maxTransX = (LstTitles.Count * ItemSize.Width) + LstTitles.Count * ItemLeftMargin;
            maxTransX -= ItemLeftMargin;
            MaxTransformX = -maxTransX + ItemsRectf.Width / 2 + ItemSizeOrigin.X;

            // Center mode starts with the whole strip centred, e.g. area 400 and strip 1000 give
            // Transform.X = 200 - 500 = -300.
            Transform = new Vector2(ItemsRectf.Width / 2 - maxTransX / 2, 0);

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

         // With -1 the reset Transform is kept and nothing is selected; otherwise the same
         // two-width offset as in LoadContent makes SelectValue scroll in visibly.
         if (SelectedIndex > -1)
         {
            float itemCenterPos;
            itemCenterPos = (ItemSizeWidth_ItemLeftMargin) * SelectedIndex;
            float transformValue = MinTransformX - itemCenterPos;
            if (lstTitles.Count / 2f > SelectedIndex)
            {
               transformValue -= ItemsRectf.Width * 2;
            }
            else
            {
               transformValue += ItemsRectf.Width * 2;
            }
            Transform.X = transformValue;

            SelectValue(SelectedIndex, true);
         }
         // The load animation drives Transform.Y from the screen height to 0 while the scroll
         // animation runs.
         if (animated)
            StartLoadAnimation();

         base.LoadContent();
      }


      public void ReSize(Rectanglef rect)
      {
         // The centre value is read before the geometry changes, so Center mode without Near can
         // scroll back to the same fractional position afterwards.
         float lastValue = CalcCenterSliderValue(true);

         rect = rect.Scale(PlatformSpec.Scale);

         bool isRectChanged = rect.X != Rectf.X || rect.Y != Rectf.Y || rect.Width != Rectf.Width || rect.Height != Rectf.Height;
         bool isSizeChanged = rect.Width != Rectf.Width || rect.Height != Rectf.Height;
         if (isRectChanged)
         {
            Rectf = rect;
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            _Padding = new Vector2(-Padding.Left, 0);

            RT2dControlLocation = Rectf.Location;
            RT2dItemsLocation = Rectf.Location + new Vector2(Padding.Left, Padding.Top);
         }
         // A size change recomputes the visible count and scroll bounds and redraws all three
         // layers at once, instead of waiting for the dirty flag.
         if (isSizeChanged)
         {
            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)(Rectf.Width), (int)(Rectf.Height));

            RT2dItems.Dispose();
            RT2dItems = null;
            RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)(Rectf.Width - (Padding.Left + Padding.Right)), (int)(Rectf.Height - (Padding.Top + Padding.Bottom)));

            ItemsRectfSizeOrigin = new Vector2(ItemsRectf.Width / 2, ItemsRectf.Height / 2);
            Endf = ItemsRectf.Width / ItemSizeWidth_ItemLeftMargin;

            if (SliderTransformMode == SliderTransformModes.Zero)
            {
               MinTransformX = ItemLeftMargin;

               MaxTransformX = -((LstTitles.Count * ItemSize.Width) + LstTitles.Count * ItemLeftMargin) + ItemsRectf.Width;
               if (MaxTransformX > MinTransformX) MaxTransformX = MinTransformX;
            }
            else
            {
               MinTransformX = ItemsRectf.Width / 2 - ItemSizeOrigin.X;

               float maxTransX = (LstTitles.Count * ItemSize.Width) + LstTitles.Count * ItemLeftMargin;
               maxTransX -= ItemLeftMargin;
               MaxTransformX = -maxTransX + ItemsRectf.Width / 2 + ItemSizeOrigin.X;

               if (SliderSelectMode == SliderSelectModes.Near)
                  SelectNearValue();
               else
                  SelectValue(lastValue, false);
            }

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
      /// Divides the platform scale back out, returning the rectangle in the units the constructor
      /// received.
      /// </summary>
      public Rectanglef GetRectf()
      {
         return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
      }
      /// <summary>
      /// Acts only in Center mode with Near or OnlyAnimationNear. After a fling it starts a snap to
      /// the closest item; after that snap ends, Near mode sets SelectedIndex to the rounded centre
      /// value, e.g. 3.5 rounds away from zero to 4.
      /// </summary>
      void TAnimation_Finished(object sender, EventArgs e)
      {
         if ((SliderSelectMode == SliderSelectModes.Near || SliderSelectMode == SliderSelectModes.OnlyAnimationNear) && SliderTransformMode == SliderTransformModes.Center)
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
      /// <summary>
      /// Ignored once disposing. Scale and translation share duration and delay; the component is
      /// made enabled and visible for the animation, and isDispose marks it disposing at once, so
      /// Update stops all other work from the next frame.
      /// </summary>
      public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
      {
         if (IsDisposing)
            return;

         if (isDispose)
            IsDisposing = true;

         Enabled = true;
         Visible = true;
         TransformAnimationComp = new Vector2Animation();
         ScaleAnimationComp = new FloatAnimation();

         IsHide = isHide;
         IsDispose = isDispose;

         IsComponentAnimation = true;

         ScaleAnimationComp.Init(
             sFrom,
             sTo,
             sAnimFunc, duralation, false, false, delay);
         TransformAnimationComp.Init(
             tFrom,
             tTo,
             tAnimFunc, duralation, false, false, delay);
      }

      /// <summary>
      /// While the translation animation runs, the matrix scales around the top centre of Rectf and
      /// then translates; when the scale animation is not running or yields 0, only the translation
      /// is applied. When it ends, the hide or dispose flags recorded by SetMatrixAnimation are
      /// applied.
      /// </summary>
      void ComponentAnimation(GameTime gameTime)
      {
         if (TransformAnimationComp.IsAnimation)
         {
            float scale = 0;
            if (ScaleAnimationComp.IsAnimation)
               scale = ScaleAnimationComp.Update(gameTime);
            if (scale != 0)
            {
               Vector2 tVector = TransformAnimationComp.Update(gameTime);
               MatrixComponentAnimation =
                  Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0))
                  * Matrix.CreateScale(new Vector3(scale, scale, 1))
                  * Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0))
                  * Matrix.CreateTranslation(new Vector3(tVector.X, tVector.Y, 0));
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
               // Stops scrolling and items redraws before the component is hidden or unloaded.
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
               Unload();
         }
      }

      /// <summary>
      /// Order per frame: matrix animation (which still runs while disposing), scroll animation on
      /// X, loading animation on Y, then touch input, which is read only when the shared touch
      /// counter has changed.
      /// </summary>
      public override void Update(GameTime gameTime)
      {
         if (IsComponentAnimation)
         {
            ComponentAnimation(gameTime);
         }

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

         if (TCollectionIndex != LoaddedEffects.TCollectionIndex) TCollectionIndex = LoaddedEffects.TCollectionIndex;
         else return;
         TCollection = LoaddedEffects.TCollection;

         // Only the first touch is used, and it is ignored unless it lands inside the items area
         // or a drag is already captured.
         if (TCollection.Count == 0) return;
         else if (IsDontTouch) return;
         else if (!IsTouchCaptured && !ItemsRectf.Contains(TCollection[0].Position)) return;

         TouchLoc = TCollection[0];
         PrevLoc = new TouchLocation();
         // No previous location means this is the first frame of the touch, which starts a drag.
         bool isStarted = !TouchLoc.TryGetPreviousLocation(out PrevLoc);

         if (!isStarted && !IsTouchCaptured)
         {
            // A press and release seen in one read counts as a start, and since capture is set,
            // isEnded also holds, so the whole tap is handled in this single update.
            if (PrevLoc.State == TouchLocationState.Pressed && TouchLoc.State == TouchLocationState.Released)
            {
               isStarted = true; IsTouchCaptured = true;
            }
         }
         // A move frame is a captured touch that is still down and has a previous pressed or moved
         // location.
         bool isStretching = !isStarted && IsTouchCaptured && TouchLoc.State != TouchLocationState.Released 
            && (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == TouchLocationState.Moved);

         bool isEnded = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;

         if (isStarted)
         {
            TAnimation.Stop();
            DragStarted();
         }

         if (isStretching) Drag();

         if (isEnded) DragCompleted();

         // In Zero mode the press highlights the item under the finger, and a release with little
         // movement selects it.
         bool canSetSelectingIndex = isStarted;
         bool canSetSelectedIndex = isEnded && ClickDistance < SliderMoventmentClickTolerance;

         if (SliderTransformMode == SliderTransformModes.Zero & canSetSelectingIndex)
            SetSelectingIndex();

         if (SliderTransformMode == SliderTransformModes.Zero & canSetSelectedIndex)
            SetSelectedIndex();

         base.Update(gameTime);
      }
      /// <summary>
      /// Hit test for a tap: it converts the touch into a fractional index, -(Transform - touch +
      /// Padding.Left).X / pitch. Example: Transform -150, touch at 230, pitch 100, item 90 wide:
      /// 380 / 100 = 3.8, index 3 with fraction 0.8 &lt;= 0.9, and item 3 spans 150 to 240, so the
      /// tap hits it.
      /// </summary>
      void SetSelectedIndex()
      {
         int tempSelectedIndex = SelectedIndex;
         bool isItemTapped = false;

         Vector2 ds = new Vector2(TouchLoc.Position.X - Rectf.X, TouchLoc.Position.Y - Rectf.Y);
         Vector2 transformValue = Transform - ds - _Padding;

         float transformIndex = 0 - transformValue.X / ItemSizeWidth_ItemLeftMargin;
         int index = (int)transformIndex;
         // A touch left of item 0 gives a negative fraction, such as -0.5, which truncates to
         // index 0 but fails the fraction test below.
         if (index < 0) index = 0;

         Vector2 itemPos = new Vector2(transformValue.X + index * ItemSize.Width + index * ItemLeftMargin, ItemsRectfSizeOrigin.Y - ItemSizeOrigin.Y);
         Rectanglef rectf = new Rectanglef(itemPos.X, itemPos.Y, ItemSize.Width, ItemSize.Height);

         float itemIndexValue = transformIndex - index;
         // The touch Y inside the items area is checked against the vertically centred item's top
         // and bottom.
         float itemIndexValue2 = ds.Y - Padding.Top;

         if (itemIndexValue >= 0 && itemIndexValue <= ItemRatio && itemIndexValue2 >= itemPos.Y && itemIndexValue2 <= itemPos.Y + ItemSize.Height)
         {
            // Rejects taps beyond the last item, where the index would run past the textures.
            if (LstTextures.Count > index)
            {
               SelectedIndex = index;
               isItemTapped = true;
            }
         }
         else if (IsUnselectItemIsPointOutSide)
         {
            SelectedIndex = -1;
         }

         if (ItemSelected != null)
            ItemSelected(this, new ItemSelectedEventArgs()
            {
               Index = SelectedIndex,
               LastIndex = tempSelectedIndex
            });

         // A second tap on the selected item toggles the flip icon's mirroring; selecting a
         // different item resets it. A miss that leaves the selection unchanged changes neither.
         if (isItemTapped && tempSelectedIndex == SelectedIndex)
         {
            if (FlipChanged != null)
               FlipChanged(this, null);

            if (SpriteEffect == SpriteEffects.None) SpriteEffect = SpriteEffects.FlipHorizontally;
            else SpriteEffect = SpriteEffects.None;
         }
         else if (tempSelectedIndex != SelectedIndex)
         {
            SpriteEffect = SpriteEffects.None;
         }
      }
      /// <summary>
      /// Same hit test as SetSelectedIndex, run on press; a miss clears the highlight whether or
      /// not IsUnselectItemIsPointOutSide is set.
      /// </summary>
      void SetSelectingIndex()
      {
         Vector2 ds = new Vector2(TouchLoc.Position.X - Rectf.X, TouchLoc.Position.Y - Rectf.Y);
         Vector2 transformValue = Transform - ds - _Padding;

         float transformIndex = 0 - transformValue.X / ItemSizeWidth_ItemLeftMargin;
         int index = (int)transformIndex;
         if (index < 0) index = 0;

         Vector2 itemPos = new Vector2(transformValue.X + index * ItemSize.Width + index * ItemLeftMargin, ItemsRectfSizeOrigin.Y - ItemSizeOrigin.Y);
         Rectanglef rectf = new Rectanglef(itemPos.X, itemPos.Y, ItemSize.Width, ItemSize.Height);

         float itemIndexValue = transformIndex - index;
         float itemIndexValue2 = ds.Y - Padding.Top;

         if (itemIndexValue >= 0 && itemIndexValue <= ItemRatio && itemIndexValue2 >= itemPos.Y && itemIndexValue2 <= itemPos.Y + ItemSize.Height)
         {
            if (LstTextures.Count > index)
            {
               SelectingIndex = index;
            }
         }
         else
         {
            SelectingIndex = -1;
         }
      }
      /// <summary>
      /// Returns the fractional index of the item at the centre of the items area. Example in
      /// Center mode: area 400, pitch 100, Transform -150: 350 / 100 = 3.5, minus ItemRatioOrigin
      /// 0.5 gives 3.0, item 3 centred. Without realValue the middle index is subtracted as well;
      /// values above the texture count are cut to the last index.
      /// </summary>
      float CalcCenterSliderValue(bool realValue = false)
      {
         float realValue_1 = -(Transform - ItemsRectfSizeOrigin).X / ItemSizeWidth_ItemLeftMargin;
         realValue_1 -= ItemRatioOrigin;
         if (!realValue) realValue_1 -= LstTitlesCountCenter;

         Value = realValue_1;
         if (LstTextures.Count < Value) Value = LstTextures.Count - 1;

         return Value;
      }
      void DragStarted()
      {
         IsTouchCaptured = true;
         DragStartPos = TouchLoc.Position;
         ClickDistance = 0;
         LastDragDistance = 0;
      }
      /// <summary>
      /// Zero mode adds this frame's movement to ClickDistance until the tolerance is reached,
      /// after which the press highlight is dropped; Center mode refreshes Value. The offset is
      /// then clamped to the scroll bounds.
      /// </summary>
      void Drag()
      {
         if (SliderTransformMode == SliderTransformModes.Zero)
         {
            if (ClickDistance < SliderMoventmentClickTolerance) ClickDistance += Vector2.Distance(TouchLoc.Position, PrevLoc.Position);
            else SelectingIndex = -1;
         }
         else
         {
            CalcCenterSliderValue();
         }

         Vector2 ds = TouchLoc.Position - PrevLoc.Position;
         LastDragDistance = ds.X;

         Transform.X += ds.X;
         if (Transform.X <= MaxTransformX) Transform.X = MaxTransformX;
         if (Transform.X >= MinTransformX) Transform.X = MinTransformX;

         IsRenderListItems = true;
      }
      /// <summary>
      /// On release the straight start-to-end distance is added to ClickDistance. A last-frame
      /// movement over the threshold starts a fling whose target is that movement times the swipe
      /// multiplier, clamped to the bounds; otherwise Center mode with Near snaps to the closest
      /// item right away.
      /// </summary>
      void DragCompleted()
      {
         SelectingIndex = -1;
         IsTouchCaptured = false;

         DragEndPos = TouchLoc.Position;
         if (ClickDistance < SliderMoventmentClickTolerance) ClickDistance += Vector2.Distance(DragStartPos, DragEndPos);

         float ds = LastDragDistance;
         if ((SliderSelectMode == SliderSelectModes.OnlyAnimationNear && Math.Abs(ds) >= AnimationNearMinDistance) ||
            (SliderSelectMode != SliderSelectModes.OnlyAnimationNear && Math.Abs(ds) > AnimationMinDistance))
         {
            float from = Transform.X;
            float to = Transform.X + ds * PlatformSpec.GetScaledSizeIfDemo(PlatformSpec.SwipeMultiplier * PlatformSpec.Scale);

            if (to <= MaxTransformX)
            {
               to = MaxTransformX;
               // When the fling hits a bound, Near mode in Center selects from the current centre
               // at once, before the animation runs.
               if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
               {
                  SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
               }
            }
            if (to >= MinTransformX)
            {
               to = MinTransformX;
               if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
               {
                  SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
               }
            }

            TAnimation.Init(
               from, to, 
               0, ItemsRectf.Width, Quadratic.EaseOut, MaxDuralation);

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
      /// Moves the centre onto a whole index by its fractional part: 3.3 moves Transform by +30 at
      /// pitch 100, giving 3.0, while 3.7 moves it by -30, giving 4.0. When already aligned it just
      /// sets SelectedIndex and starts no animation.
      /// </summary>
      void SelectNearValue()
      {
         float _realValue = Math.Abs(CalcCenterSliderValue(true));

         float ceil = (int)_realValue;
         float LastValue = _realValue - ceil;

         float from = Transform.X;
         float to = 0;
         if (LastValue <= 0.5f)
         {
            to = Transform.X + (ItemSizeWidth_ItemLeftMargin * LastValue);
         }
         else
         {
            to = Transform.X - (ItemSizeWidth_ItemLeftMargin * (1 - LastValue));
         }

         if (Transform.X == to)
         {
            SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
            return;
         }

         if (to >= MinTransformX)
         {
            to = MinTransformX;
            if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
            {
               SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
            }
         }
         if (to <= MaxTransformX)
         {
            to = MaxTransformX;
            if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
            {
               SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
            }
         }
         // Cleared so that this snap's own finish does not trigger another snap.
         IsSelectNearValue = false;
         TAnimation.Init(
            from, to,
            0, ItemsRectf.Width, Quadratic.EaseOut, MaxDuralation);
      }
      /// <summary>
      /// Target Transform.X = MinTransformX - pitch * selectValue, which puts that item at the
      /// start position (the centre in Center mode); Zero mode adds half the area minus half an
      /// item to centre it, e.g. value 5, pitch 100, area 400: -500 + 150 = -350, then clamped.
      /// Without animation it jumps and updates the selection; otherwise it animates from the
      /// current offset.
      /// </summary>
      void SelectValue(float selectValue, bool animated = true)
      {
         TAnimation.Stop();

         float realValue = Math.Abs(CalcCenterSliderValue(true));

         float itemPos = ItemSizeWidth_ItemLeftMargin * selectValue;

         float from = Transform.X;
         float to = MinTransformX - itemPos;

         if (SliderTransformMode == SliderTransformModes.Zero)
         {
            to += ItemsRectf.Width / 2 - ItemSizeV.X / 2;
         }

         if (to >= MinTransformX)
         {
            to = MinTransformX;
            if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
            {
               SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
            }
         }
         if (to <= MaxTransformX)
         {
            to = MaxTransformX;
            if (SliderSelectMode == SliderSelectModes.Near && SliderTransformMode == SliderTransformModes.Center)
            {
               SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);
            }
         }

         if (!animated)
         {
            Transform.X = to;
            IsRenderListItems = true;

            if (IsSelectNearValue)
               SelectNearValue();
            else if (SliderSelectMode == SliderSelectModes.Near)
               SelectedIndex = (int)Math.Round(CalcCenterSliderValue(true), MidpointRounding.AwayFromZero);

            return;
         }

         TAnimation.Init(
            from, to, 
            0, ItemsRectf.Width, Quadratic.EaseOut, MaxDuralation);
      }

      #region Loading Animation

      bool isEnabled;
      /// <summary>
      /// Records whether the last loading animation shows or hides; LoadingAnimation_Finished
      /// disables and hides the component when false.
      /// </summary>
      bool IsEnabled
      {
         get { return isEnabled; }
         set { isEnabled = value; }
      }

      bool IsUnload;

      /// <summary>
      /// Slides the items up from the screen height to 0; DrawListItems staggers each item's share
      /// of the offset.
      /// </summary>
      public void StartLoadAnimation()
      {
         IsEnabled = true;
         Enabled = true;
         Visible = true;

         float from = PlatformSpec.RealResolution.Height;
         float to = 0;

         LoadingAnimation.Init(from, to, Quadratic.EaseOut, MaxDuralation);
      }
      /// <summary>
      /// Slides the items down to the screen height; when finished the component is hidden, and
      /// unloaded if isUnload is true.
      /// </summary>
      public void StartUnLoadAnimation(bool isUnload = false)
      {
         IsUnload = isUnload;

         IsEnabled = false;
         Enabled = true;
         Visible = true;

         float from = 0;
         float to = PlatformSpec.RealResolution.Height;

         LoadingAnimation.Init(from, to, Quadratic.EaseOut, MaxDuralation);
      }

      /// <summary>
      /// These overloads slide over the control's own height, from above, using the given duration
      /// instead of the field.
      /// </summary>
      public void StartLoadAnimation(float MaxDuralation)
      {
         IsEnabled = true;
         Enabled = true;
         Visible = true;

         float from = -Rectf.Height;
         float to = 0;

         LoadingAnimation.Init(from, to, Quadratic.EaseOut, MaxDuralation);
      }
      public void StartUnLoadAnimation(float MaxDuralation, bool isUnload = false)
      {
         IsUnload = isUnload;

         IsEnabled = false;
         Enabled = true;
         Visible = true;

         float from = 0;
         float to = -Rectf.Height;

         LoadingAnimation.Init(from, to, Quadratic.EaseOut, MaxDuralation);
      }


      void LoadingAnimation_Finished(object sender, EventArgs e)
      {
         if (!IsEnabled)
         {
            Enabled = false;
            Visible = false;
         }

         if (IsUnload)
            Unload();
      }

      #endregion //  Loading Animation

      /// <summary>
      /// Created in LoadContent; TAnimation drives Transform.X and LoadingAnimation drives
      /// Transform.Y.
      /// </summary>
      public FloatAnimation TAnimation { get; private set; }
      public FloatAnimation LoadingAnimation { get; private set; }
      public override void Draw(GameTime gameTime)
      {
         // A disabled component draws nothing, even while Visible is true.
         if (!Enabled)
            return;

         if (IsRenderListItems)
         {
            IsRenderListItems = false;
            GraphicsDevice.SetRenderTarget(RT2dItems);
            DrawListItems();

            GraphicsDevice.SetRenderTarget(null);
         }

         if (IsComponentAnimation)
            SBatch.Begin(SpriteSortMode.Deferred, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
         else
            SBatch.Begin(SpriteSortMode.Deferred, PlatformSpec.BlendState, null, null, null, null, null);
         SBatch.Draw(RT2dControl, RT2dControlLocation, Color.White);
         SBatch.Draw(RT2dItems, RT2dItemsLocation, Color.White);
         // The indicator appears only while a scroll animation runs or a touch is captured. Its
         // progress is 0 at MinTransformX and 1 at MaxTransformX, e.g. Min 0, Max -600, Transform
         // -300 gives 0.5, so a 160 wide thumb in a 400 wide area starts at 120.
         if (IsSliderNeeded)
         {
            if (TAnimation.IsAnimation || IsTouchCaptured)
            {
               float MaxMove = MaxTransformX - MinTransformX;
               float nowMove = (Transform.X - MinTransformX) / MaxMove;
               float size = 4 * PlatformSpec.Scale;
               SBatch.Draw(Text2dPoint, RT2dItemsLocation +
                  new Vector2((ItemsRectf.Width - ThumbSize) * nowMove, ItemsRectf.Height - size),
               null,
                  PlatformSpec.UIItemsBgColor,
                  0,
                  Vector2.Zero,
                  new Vector2(ThumbSize, size),
                  SpriteEffects.None,
                  0);
            }
         }
         SBatch.End();

         base.Draw(gameTime);
      }

      /// <summary>
      /// Draws into RT2dControl in local coordinates: a fill inset by BorderThickness, then top,
      /// left, right and bottom strips of that thickness in BorderColor.
      /// </summary>
      void DrawBg()
      {
         GraphicsDevice.Clear(Color.Transparent);
         Rectanglef rectf = new Rectanglef(BorderThickness, BorderThickness, Rectf.Width - BorderThickness * 2, Rectf.Height - BorderThickness * 2);

         SBatch.Begin(SpriteSortMode.Deferred, PlatformSpec.BlendState);

         float borderDifLeft = rectf.X - BorderThickness;

         SBatch.Draw(Text2dPoint, new Vector2(rectf.X, rectf.Y), null, ControlBgColor,
            0, Vector2.Zero, new Vector2(rectf.Width, rectf.Height), SpriteEffects.None, 0);

         SBatch.Draw(Text2dPoint, new Vector2(borderDifLeft, rectf.Y - BorderThickness), null, BorderColor,
            0,
            Vector2.Zero, new Vector2(rectf.Width + BorderThickness * 2, BorderThickness), SpriteEffects.None, 0); // Top Border

         SBatch.Draw(Text2dPoint, new Vector2(borderDifLeft, rectf.Y), null, BorderColor,
            0,
            Vector2.Zero, new Vector2(BorderThickness, rectf.Height), SpriteEffects.None, 0);// Left Border

         SBatch.Draw(Text2dPoint, new Vector2(rectf.Width + rectf.X, rectf.Y), null, BorderColor,
            0,
            Vector2.Zero, new Vector2(BorderThickness, rectf.Height + BorderThickness), SpriteEffects.None, 0);// Right Border

         SBatch.Draw(Text2dPoint, new Vector2(borderDifLeft, rectf.Height + rectf.Y), null, BorderColor,
            0,
            Vector2.Zero, new Vector2(rectf.Width + BorderThickness, BorderThickness), SpriteEffects.None, 0);// Bottom Border

         SBatch.End();

      }

      /// <summary>
      /// Clears RT2dItemBg and draws one rounded rectangle of ItemSize with ItemsCornerRadius
      /// through XnaHelper.
      /// </summary>
      void DrawItemBg()
      {
         GraphicsDevice.Clear(Color.Transparent);

         // ItemBg
         XnaHelper.DrawRoundedRect(ItemSize, 0, ItemsCornerRadius);
      }

      /// <summary>
      /// Draws only the visible range: the first index is the truncated -Transform.X / pitch and
      /// the end is its ceiling plus Endf, e.g. Transform -250, pitch 100, Endf 4 give items 2 to
      /// 6, clamped to the title count.
      /// </summary>
      void DrawListItems()
      {
         GraphicsDevice.Clear(Color.Transparent);

         Vector2 transformValue = Transform;

         float firstCentered = 0 - transformValue.X / ItemSizeWidth_ItemLeftMargin;

         int firstIndex = (int)firstCentered;
         int endIndex = (int)Math.Ceiling(firstCentered + Endf);

         if (firstIndex < 0) firstIndex = 0;
         if (endIndex > LstTitles.Count) endIndex = LstTitles.Count;

         float heightpos = Transform.Y;
         float percent = 0;
         // During the loading animation item i is offset by Transform.Y * (endIndex - i) / n, so
         // with 4 items and Y 400 the offsets are 400, 300, 200 and 100, making the items arrive
         // one after another.
         if (LoadingAnimation.IsAnimation)
         {
            percent = 1f / (endIndex - firstIndex);
         }

         for (int i = firstIndex; i < endIndex; i++)
         {
            if (LoadingAnimation.IsAnimation)
            {
               heightpos = transformValue.Y * (percent * (endIndex - i));
            }

            DrawListItem(new Vector2(
               transformValue.X + i * ItemSize.Width + i * ItemLeftMargin,
               heightpos + ItemsRectfSizeOrigin.Y - ItemSizeOrigin.Y),
               LstTitles[i],
               ((i == SelectedIndex || i == SelectingIndex) ? ItemSelectedBgColor : ItemBgColor),
               i,
               endIndex - i);
         }
      }
      /// <summary>
      /// Each item opens its own SpriteBatch passes: background, icon and flip icon, then the
      /// title. In Full border mode the background is a solid rectangle; otherwise it is the
      /// RT2dItemBg texture tinted with the item colour.
      /// </summary>
      void DrawListItem(Vector2 pos, string content, Color color, int index, int count)
      {
         SBatch.Begin(SpriteSortMode.Deferred, PlatformSpec.BlendState);

         // The icon fits inside the item with its aspect ratio kept, e.g. 200x100 into 100x100
         // gives min(0.5, 1) = 0.5, then IconScale is applied and the icon is drawn centred.
         float scale = Math.Min(ItemSize.Width / LstTextures[index].Width, ItemSize.Height / LstTextures[index].Height);
         scale *= IconScale;
         Vector2 ItemImageSizeOrigin = new Vector2(LstTextures[index].Width / 2f, LstTextures[index].Height / 2f);

         if(ItemBorderMode == ItemBorderModes.Full)
               SBatch.Draw(Text2dPoint, pos,
               null,color,
               0,
               Vector2.Zero,
               new Vector2(ItemSize.Width, ItemSize.Height),
               SpriteEffects.None, 0);

         else
         {
            SBatch.End();

            SBatch.Begin(SpriteSortMode.Deferred, PlatformSpec.BlendState);
            SBatch.Draw(RT2dItemBg, pos, null, color,
               0, Vector2.Zero, Vector2.One, SpriteEffects.None, 1);

            SBatch.End();

            SBatch.Begin(SpriteSortMode.Deferred, PlatformSpec.BlendState);
         }

         // Blur grows to its peak at the middle of the scroll animation and fades out after it, is
         // divided by the item's distance from the end of the drawn range, and takes its centre
         // from the scroll direction.
         if (TAnimation.IsAnimation && AnimationBlurEffect)
         {
            float fly = TAnimation.Duralation / 2f;
            float last = Math.Abs(fly - TAnimation.Elapsed);

            float now;
            if (TAnimation.Elapsed <= fly)
            {
               now = TAnimation.Elapsed;
            }
            else
            {
               now = TAnimation.Duralation - TAnimation.Elapsed;
            }

            EffFastBlur.Parameters["BlurAmount"].SetValue((now / 5f) / count);
            if(TAnimation.From>TAnimation.To)
                  EffFastBlur.Parameters["Center"].SetValue(new Vector2(0, 0.5f));
            else
                  EffFastBlur.Parameters["Center"].SetValue(new Vector2(1, 0.5f));
            EffFastBlur.CurrentTechnique.Passes[0].Apply();

         }
         SBatch.Draw(LstTextures[index], pos + new Vector2(ItemSizeOrigin.X, ItemSizeOrigin.Y),
            null,
            Color.White,
            0,
            ItemImageSizeOrigin,
            scale,
            SpriteEffects.None, 1);

         if (index == SelectedIndex)
         {
            // The flip icon is scaled to fit a quarter of the item, and because its origin is its
            // centre, that centre sits at the item's bottom-right minus the icon size.
            float scale2 = Math.Min(ItemSize.Width / 4 / Text2dFlip.Width, ItemSize.Height / 4 / Text2dFlip.Height);
            scale2 *= IconScale;
            Vector2 ItemImageSizeOrigin2 = new Vector2(Text2dFlip.Width / 2f, Text2dFlip.Height / 2f);
            Sizef rectSize = new Sizef(Text2dFlip.Width * scale2, Text2dFlip.Height * scale2);
         SBatch.Draw(Text2dFlip, pos + new Vector2(ItemSize.Width - rectSize.Width, ItemSize.Height - rectSize.Height),
               null,
               Color.White,
               0,
              ItemImageSizeOrigin2,
               scale2,
               SpriteEffect, 1);
         }

         SBatch.End();

         SBatch.Begin(SpriteSortMode.Deferred, PlatformSpec.BlendState);
         // The title is centred horizontally, with its centre at ItemSize.Height / TextCenter,
         // e.g. a quarter of the height for the default 4.
         Vector2 textSize = Font.MeasureString(content) * TextScale / 2f;

         SBatch.DrawString(Font, content,
            pos + new Vector2(ItemSizeOrigin.X - textSize.X, (ItemSize.Height / TextCenter) - textSize.Y),
            TextColor,
            0,
            Vector2.Zero, TextScale,
            SpriteEffects.None,
            1);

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
      /// Removes every subscriber of both events so that handlers are no longer referenced after
      /// Unload.
      /// </summary>
      void ClearAllDelegatesOfTheEventHandler()
      {
         if (ItemSelected != null)
            foreach (Delegate d in (ItemSelected as Delegate).GetInvocationList())
            {
               ItemSelected -= (EventHandler<ItemSelectedEventArgs>)d;
            }

         if (FlipChanged != null)
            foreach (Delegate d in (FlipChanged as Delegate).GetInvocationList())
            {
               FlipChanged -= (EventHandler)d;
            }
      }

      /// <summary>
      /// Called directly or when an unload, loading or matrix animation ends. It disables the
      /// component, removes it from Game.Components, drops the event handlers, unloads the
      /// animations, disposes every texture and render target and then disposes the component,
      /// after which it must not be used again.
      /// </summary>
      public void Unload()
      {
         Enabled = false;
         Visible = false;
         Game.Components.Remove(this);

         ClearAllDelegatesOfTheEventHandler();

         TAnimation.Unload();
         LoadingAnimation.Unload();

         if (TransformAnimationComp != null)
            TransformAnimationComp.Unload();
         if (ScaleAnimationComp != null)
            ScaleAnimationComp.Unload();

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

         Text2dFlip.Dispose();
         Text2dFlip = null;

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
