/*
 * Draws a grid of toggle-style buttons, each with a title, an optional info line and a checked or
 * clear thumb icon, and turns touches on that grid into selection and click events. LoadContent
 * and ReSize derive ItemsRectf and the per-item Frames first, then size the render targets from
 * ItemSize and paint the background, panel, item background and all item text into them once.
 * DrawItems also records where each thumb goes in LstThumbDrawValues, and Draw composites the
 * cached layers every frame while drawing the thumbs live from that list. Update reads the shared
 * LoaddedEffects touch collection once per new TCollectionIndex and feeds the first touch point to
 * CheckButtonPressed. SetMatrixAnimation drives open and close slide/scale animations, and the
 * close animation can end by hiding the component and calling Unload.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using System.Linq;
using SharedClasses;
using XNAAnimation;

namespace XnaUI
{
    /// <summary>
    /// Rectf is held in scaled pixels, that is, the constructor rect times PlatformSpec.Scale.
    /// Frames are relative to the top-left of ItemsRectf, which is also the origin of RT2dItems.
    /// </summary>
    public class UIButtonListModToggle : DrawableGameComponent
    {
        /// <summary>
        /// Becomes true as soon as SetMatrixAnimation runs with isDispose. From then on Update
        /// handles no input and later SetMatrixAnimation calls are ignored, but a running animation
        /// still advances.
        /// </summary>
        public bool IsDisposing { get; private set; }
        /// <summary>
        /// When true, DrawItems checks each character against Font.Characters. Any text with a
        /// missing glyph is rasterised by PlatformSpec.GetBubbleText into a temporary render target
        /// instead of going through SpriteBatch.DrawString.
        /// </summary>
        public bool IsDrawPlatformText;
        bool _IsDontTouch;
        /// <summary>
        /// Setting this to true also drops touch capture, so a drag that is in progress stops
        /// steering the selection. While it stays true, Update ignores all touches.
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
        /// Horizontal places the thumb at the left of each item and the text to its right, with
        /// word wrapping. Any other mode centres the thumb and places the text using TextCenter.
        /// </summary>
        public ButtonContentModes ButtonContentMode;
        public bool IsSelectItemWhenMouseOverInDesktopMode = true;
        /// <summary>
        /// The inset between Rectf and ItemsRectf. It must be set before LoadContent, because that
        /// method derives ItemsRectf and the render-target sizes from it. CheckButtonPressed also
        /// subtracts it to turn a touch point into frame coordinates.
        /// </summary>
        public Margin Padding;
        /// <summary>
        /// Copied into ItemClicked arguments so a shared handler can tell controls apart.
        /// </summary>
        public int Tag;
        /// <summary>
        /// Start delay given to both the scale and translation animations by ComponentOpenAnimation
        /// and ComponentCloseAnimation.
        /// </summary>
        public float Delay;
        /// <summary>
        /// Only applies when a title wraps into more than one line. In that case an over-wide line
        /// is shrunk by a draw scale instead of being cut short with "...".
        /// </summary>
        public bool IsScaletoFit = false;

        SpriteBatch SBatch;
        RenderTarget2D RT2dControl;
        RenderTarget2D RT2dItems;
        RenderTarget2D RT2dItemsBg;
        RenderTarget2D RT2dItemBg;
        RenderTarget2D RT2dSelectedItemBg;

        Texture2D Text2dPoint;
        Texture2D Text2dThumbClear;
        Texture2D Text2dThumbChecked;

        SpriteFont Font;

        public float CornerRadius = 4;
        public float ItemsCornerRadius = 4;
        public float TextCenter = 0.585f;//ここを大きくすると、小さくなっていく
        public float TextScale = 1f;
        public float TextScalePlatformText = 1f;
        /// <summary>
        /// Used as a divisor in DrawItems. With an item height of 80, iconTop = 40 - 80/0.6 ≈
        /// -93.3, so a larger IconCenter gives an offset closer to the item centre.
        /// </summary>
        public float IconCenter = 0.6f;
        public float IconScale = 3f / 4f;
        /// <summary>
        /// The inset of the frame grid inside ItemsRectf on every side. It is also the border width
        /// passed in when the panel background is painted.
        /// </summary>
        public float BorderThickness = 8;
        public float ItemsBorderThickness = 4;
        /// <summary>
        /// The gap around each item in CalcFrames. Each item's width and height lose twice this
        /// value.
        /// </summary>
        public float ItemsMargin = 12;
        Vector2 ItemsRectf_Location;
        /// <summary>
        /// Runs for BlockMultiTouchDuralation after each click. CheckButtonPressed drops any
        /// further click while it is animating, and Update advances it.
        /// </summary>
        FloatAnimation BlockDoubleClickTimer;

        public Color BgColor = Color.Gray;
        public Color ItemsBgColor = Color.White;
        public Color BorderColor = Color.White;
        public Color ItemBgColor = Color.Gray;
        public Color ItemBorderColor = Color.White;
        public Color SelectedItemBgColor = Color.Blue;
        /// <summary>
        /// The alpha in these two colours matters: Draw uses them as the tint for
        /// RT2dSelectedItemBg, which makes the selection and hover highlights translucent.
        /// </summary>
        public Color SelectedItemBorderColor = new Color(255, 255, 255, 128);
        public Color MouseOverItemBorderColor = new Color(255, 255, 255, 60);
        public Color TextColor = new Color(175, 175, 175);

        Vector2 ItemSizeV;
        Vector2 ItemSizeOrigin;
        Vector2 Rectf_Location;
        Vector2 RT2dItemsLocation;
        /// <summary>
        /// -1 means no hovered item. Any other value must be a valid Frames index, because Draw
        /// indexes Frames with it.
        /// </summary>
        int MouseOverSelectedIndex = -1;
        public TextAlignments VerticalTextAlignments = TextAlignments.Center;

        public float Duralation = 0.5f;
        /// <summary>
        /// Length of the click-blocking timer that is started after each ItemClicked.
        /// </summary>
        public float BlockMultiTouchDuralation = 1.0f;

        /// <summary>
        /// ItemSize, Frames, Col and Row are filled by CalcFrames. Frames is indexed row-major, so
        /// index = column + row * Col.
        /// </summary>
        Sizef ItemSize;
        Rectanglef[] Frames;
        int Col;
        int Row;

        Vector2 Text2dThumbIconOrigin;
        float Text2dThumbIconScale;

        /// <summary>
        /// Becomes the SpriteBatch transform in Draw while IsComponentAnimation is true, so the
        /// whole control moves and scales as one.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation = false;

        #region touch変数
        /// <summary>
        /// The touch fields below are rewritten on every processed touch frame and are only
        /// meaningful inside Update and CheckButtonPressed.
        /// </summary>
        TouchCollection TCollection;
        TouchLocation TouchLoc;
        TouchLocation PrevLoc;
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;
        bool IsHide;
        bool IsDispose;
        bool isDragStarted = false;
        bool isDrag = false;
        /// <summary>
        /// True when the first touch is released while this control holds the capture. This is what
        /// makes CheckButtonPressed consider raising ItemClicked.
        /// </summary>
        bool isDragComplated = false;
        /// <summary>
        /// The frame under the finger when the press began. A click fires only if the release lands
        /// on this same frame and that frame is the selected one.
        /// </summary>
        int DragStartedIndex;
        #endregion

        /// <summary>
        /// Sample string that is measured to size the font. Only its measured width and height are
        /// used, never its characters.
        /// </summary>
        public string FullText = "-111110-";
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<ItemSelectedEventArgs> ItemClicked;
        /// <summary>
        /// One entry per item: the thumb centre in screen coordinates, its texture origin and its
        /// scale. DrawItems fills it and Draw reads it, so a selection change swaps the checked and
        /// clear thumb without re-rendering RT2dItems.
        /// </summary>
        List<Tuple<Vector2, Vector2, float>> LstThumbDrawValues = new List<Tuple<Vector2, Vector2, float>>();
        public string[] LstTitles { get; private set; }
        /// <summary>
        /// May be null. When present, it must have at least as many entries as LstTitles, because
        /// DrawItems indexes it with every title index. Null entries are skipped.
        /// </summary>
        public string[] LstInfos { get; private set; }

        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        /// <summary>
        /// Created in LoadContent and released in Unload.
        /// </summary>
        public FloatAnimation LoadingAnimation { get; private set; }
        /// <summary>
        /// Starts as the constructor value and is not range-checked. CheckButtonPressed changes it,
        /// and -1 shows no selection.
        /// </summary>
        public int SelectedIndex { get; private set; }
        public bool IsTouchCaptured { get; private set; }
        /// <summary>
        /// The rect is given in unscaled units and multiplied by PlatformSpec.Scale. Frames has one
        /// slot per title, so a col by row grid larger than the title count leaves its extra cells
        /// unused.
        /// </summary>
        public UIButtonListModToggle(Game game, Rectanglef rect, int col, int row, string[] lstTitles, int selectedIndex) : base(game)
        {
            this.Rectf = rect.Scale(PlatformSpec.Scale);
            this.Frames = new Rectanglef[lstTitles.Length];
            this.Row = row;
            this.Col = col;
            this.LstTitles = lstTitles;
            this.SelectedIndex = selectedIndex;
        }
        public UIButtonListModToggle(Game game, Rectanglef rect, int col, int row, string[] lstTitles, string[] lstInfos, int selectedIndex) : base(game)
        {
            this.Rectf = rect.Scale(PlatformSpec.Scale);
            this.Frames = new Rectanglef[lstTitles.Length];
            this.Row = row;
            this.Col = col;
            this.LstTitles = lstTitles;
            this.LstInfos = lstInfos;
            this.SelectedIndex = selectedIndex;
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        /// <summary>
        /// Undoes the platform scale. For example, with Scale 2 and a Rectf width of 200, the
        /// returned width is 100.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(this.Rectf.X / PlatformSpec.Scale, this.Rectf.Y / PlatformSpec.Scale, this.Rectf.Width / PlatformSpec.Scale, this.Rectf.Height / PlatformSpec.Scale);
        }
        /// <summary>
        /// The order of steps matters. ItemsRectf and CalcFrames must come before the render
        /// targets, because ItemSize sizes RT2dItemBg and RT2dSelectedItemBg. The thumb textures
        /// must be loaded before DrawItems reads their sizes.
        /// </summary>
        protected override void LoadContent()
        {
            // A SpriteBatch must already be registered in Game.Services, otherwise SBatch is null
            // when drawing begins.
            SBatch = (SpriteBatch)this.Game.Services.GetService(typeof(SpriteBatch));
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            CalcFrames();

            XnaHelper.LoadTexture(out Text2dThumbClear, "Content/ComponentIcons/ThumbClear_1.png");
            XnaHelper.LoadTexture(out Text2dThumbChecked, "Content/ComponentIcons/ThumbChecked_1.png");

            Text2dThumbIconOrigin = new Vector2(Text2dThumbClear.Width, Text2dThumbClear.Height);
            Text2dThumbIconScale = (ItemSize.Width / 6) / Text2dThumbClear.Width;

            RT2dControl = XnaHelper.CreateRenderTarget(base.GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height, RenderTargetUsage.DiscardContents);
            RT2dItems = XnaHelper.CreateRenderTarget(base.GraphicsDevice, (int)(Rectf.Width - (Padding.Left + Padding.Right)), (int)(Rectf.Height - (Padding.Top + Padding.Bottom)), RenderTargetUsage.DiscardContents);
            RT2dItemsBg = XnaHelper.CreateRenderTarget(base.GraphicsDevice, RT2dItems.Width, RT2dItems.Height, RenderTargetUsage.DiscardContents);
            RT2dSelectedItemBg = XnaHelper.CreateRenderTarget(base.GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height, RenderTargetUsage.DiscardContents);
            RT2dItemBg = XnaHelper.CreateRenderTarget(base.GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height, RenderTargetUsage.DiscardContents);

            // A 1x1 pixel. The int -1 has every bit set, which makes the pixel opaque white.
            Text2dPoint = XnaHelper.CreateTexture2d(base.GraphicsDevice, 1, 1);
            Text2dPoint.SetData(new int[] { -1 });
            this.ItemSizeV = new Vector2(ItemSize.Width, ItemSize.Height);
            this.ItemSizeOrigin = new Vector2(ItemSize.Width / 2, ItemSize.Height / 2);
            Rectf_Location = Rectf.Location;
            RT2dItemsLocation = Rectf.Location + new Vector2(Padding.Left, Padding.Top);
            ItemsRectf_Location = ItemsRectf.Location;

            // The font is sized from the height of FullText. For example, with ItemSize.Height 60
            // and a Font9 height of 15, scale is 4 and a font for size 240 is requested. If that
            // font measures 30 high and the preset TextScale is 1, TextScale becomes 60/30 = 2. A
            // preset TextScale of 0.8 would give 1.6.
            var FullTextSize = LoaddedEffects.Font9.MeasureString(FullText);
            var scale = ItemSize.Height / FullTextSize.Y;
            this.Font = LoaddedEffects.GetFont(ItemSize.Height * scale);
            FullTextSize = this.Font.MeasureString(FullText);
            TextScale = (ItemSize.Height * TextScale) / FullTextSize.Y;

            BlockDoubleClickTimer = new FloatAnimation();
            LoadingAnimation = new FloatAnimation();

            // Each cached layer is painted once here. DrawItemBg must run before DrawItems,
            // because DrawItems stamps RT2dItemBg into every frame of RT2dItems.
            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            GraphicsDevice.SetRenderTarget(null);

            DrawItemsBg();
            GraphicsDevice.SetRenderTarget(null);

            DrawItemBg();

            GraphicsDevice.SetRenderTarget(RT2dItems);
            DrawItems();
            GraphicsDevice.SetRenderTarget(null);

            DrawSelectedItemBg();
            GraphicsDevice.SetRenderTarget(null);

            base.LoadContent();
        }
        /// <summary>
        /// Rebuilds the layout for a new unscaled rect: it recomputes ItemsRectf and Frames,
        /// replaces all five render targets at the new sizes, and repaints every cached layer. The
        /// thumb textures are kept.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            CalcFrames();

            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dControl = XnaHelper.CreateRenderTarget(base.GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height, RenderTargetUsage.DiscardContents);

            RT2dItems.Dispose();
            RT2dItems = null;
            RT2dItems = XnaHelper.CreateRenderTarget(base.GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height, RenderTargetUsage.DiscardContents);

            RT2dItemsBg.Dispose();
            RT2dItemsBg = null;
            RT2dItemsBg = XnaHelper.CreateRenderTarget(base.GraphicsDevice, RT2dItems.Width, RT2dItems.Height, RenderTargetUsage.DiscardContents);

            RT2dSelectedItemBg.Dispose();
            RT2dSelectedItemBg = null;
            RT2dSelectedItemBg = XnaHelper.CreateRenderTarget(base.GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height, RenderTargetUsage.DiscardContents);

            RT2dItemBg.Dispose();
            RT2dItemBg = null;
            RT2dItemBg = XnaHelper.CreateRenderTarget(base.GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height, RenderTargetUsage.DiscardContents);

            this.ItemSizeV = new Vector2(ItemSize.Width, ItemSize.Height);
            this.ItemSizeOrigin = new Vector2(ItemSize.Width / 2, ItemSize.Height / 2);
            Rectf_Location = Rectf.Location;
            RT2dItemsLocation = Rectf.Location + new Vector2(Padding.Left, Padding.Top);
            ItemsRectf_Location = ItemsRectf.Location;

            // Here the font is fitted to the item width rather than the height, and TextScale is
            // overwritten. For example, with ItemSize.Width 200 and a Font9 width of 50, TextScale
            // starts at 4. It is then recomputed against the width of the new font.
            var FullTextSize = LoaddedEffects.Font9.MeasureString(FullText);
            TextScale = ItemSize.Width / FullTextSize.X;
            Font = LoaddedEffects.GetFont(FullTextSize.Y * TextScale);
            FullTextSize = Font.MeasureString(FullText);
            TextScale = ItemSize.Width / FullTextSize.X;

            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            GraphicsDevice.SetRenderTarget(null);

            DrawItemsBg();
            GraphicsDevice.SetRenderTarget(null);

            DrawItemBg();

            GraphicsDevice.SetRenderTarget(RT2dItems);
            DrawItems();
            GraphicsDevice.SetRenderTarget(null);

            DrawSelectedItemBg();
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Ignored once IsDisposing is set. A dispose request sets IsDisposing immediately, so no
        /// later animation can replace the closing one. The call also re-enables and shows the
        /// control, and builds fresh scale and translation animations that share the same duration
        /// and delay.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing) { return; }
            if (isDispose)
                this.IsDisposing = true;

            Enabled = true; Visible = true;
            TransformAnimation = new Vector2Animation();
            ScaleAnimation = new FloatAnimation();
            this.IsHide = isHide;
            this.IsDispose = isDispose;
            this.IsComponentAnimation = true;

            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }

        /// <summary>
        /// Called from Update while IsComponentAnimation is true. The translation animation decides
        /// when the whole animation is finished. When it ends, the control stops animating, hides
        /// itself if IsHide is set, and calls Unload if IsDispose is set.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float scale = 0;
                if (ScaleAnimation.IsAnimation)
                    scale = ScaleAnimation.Update(gameTime);
                // A scale of 0 happens when the scale animation is not running or reports 0. In
                // that case only the translation is applied, so the control is never collapsed to
                // nothing.
                if (scale != 0)
                {
                    var t = TransformAnimation.Update(gameTime);
                    // Scales about the top-centre of Rectf, then adds the offset. For example,
                    // with Rectf X 100, W 200 and Y 50, the pivot is (200, 50): it is moved to the
                    // origin, scaled, moved back, and then shifted by t.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-((this.Rectf.X) + this.Rectf.Width / 2), -(this.Rectf.Y), 0)) * Matrix.CreateScale(new Vector3(scale, scale, 1)) * Matrix.CreateTranslation(new Vector3((this.Rectf.X) + this.Rectf.Width / 2, this.Rectf.Y, 0)) * Matrix.CreateTranslation(new Vector3(t.X, t.Y, 0));
                }
                else
                {
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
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
        /// Slides the control up from the bottom of the screen while scaling from 0 to 1. The start
        /// offset of screen height minus Rectf.Y places its top edge at the screen bottom. Stopping
        /// the click timer lets the first tap after opening count at once.
        /// </summary>
        public void ComponentOpenAnimation()
        {
            BlockDoubleClickTimer.Stop();
            AnimationFunction fromf = Cubic.EaseOut;
            AnimationFunction tof = Cubic.EaseOut;
            SetMatrixAnimation(fromf, tof, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), Vector2.Zero, this.Duralation, this.Delay);
        }
        /// <summary>
        /// Shrinks the control to 0.9 while moving it down by a full screen height, then hides it.
        /// By default it also unloads the control when the animation ends.
        /// </summary>
        public void ComponentCloseAnimation(bool isDispose = true)
        {
            AnimationFunction fromf = Cubic.EaseOut;
            AnimationFunction tof = Cubic.EaseOut;
            SetMatrixAnimation(fromf, tof, 1, 0.9f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height), this.Duralation, this.Delay, true, isDispose);
        }

        /// <summary>
        /// The last touch-frame index that was handled. Update processes input only when
        /// LoaddedEffects.TCollectionIndex changes, so one touch frame is never handled twice even
        /// if Update runs more often.
        /// </summary>
        int TCollectionIndex = -1;
        public override void Update(GameTime gameTime)
        {
            // Animation advances before the disposing check, so a closing animation keeps running
            // until it reaches Unload.
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }
            if (IsDisposing)
                return;

            if (BlockDoubleClickTimer.IsAnimation)
                BlockDoubleClickTimer.Update(gameTime);

            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
                return;

            TCollection = LoaddedEffects.TCollection;
            // Only the first touch point is used. A touch outside ItemsRectf is ignored unless
            // this control already holds the capture, which lets a captured drag leave the panel
            // and still be released.
            if (TCollection.Count == 0 || IsDontTouch || (IsTouchCaptured == false && !this.ItemsRectf.Contains(TCollection[0].Position))) { return; }

            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();

            // TryGetPreviousLocation fails for a brand-new touch, and that is treated as the start
            // of a press.
            isDragStarted = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
            // Covers a tap that was pressed and released between two reads. It is treated as a
            // start, and because isDragComplated is also true, the same pass selects the item and
            // then clicks it.
            if (isDragStarted == false && IsTouchCaptured == false && PrevLoc.State == TouchLocationState.Pressed && TouchLoc.State == TouchLocationState.Released)
            {
                isDragStarted = true;
                IsTouchCaptured = true;
            }


            isDrag = isDragStarted == false && IsTouchCaptured == true && (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == TouchLocationState.Moved);
            isDragComplated = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured == true;

            // The start step runs before the completion step so that DragStartedIndex is set
            // before the click test in a same-pass tap.
            if (isDragStarted)
            {
                IsTouchCaptured = true;
                CheckButtonPressed(TouchLoc.Position);
            }
            if (isDrag && TouchLoc.Position != PrevLoc.Position)
            {
                CheckButtonPressed(TouchLoc.Position);
            }

            if (isDragComplated)
            {
                IsTouchCaptured = false;
                CheckButtonPressed(TouchLoc.Position);
            }

            base.Update(gameTime);
        }
        /// <summary>
        /// Converts the screen point into panel coordinates and picks the first frame that contains
        /// it. If the selection changes, ItemSelected fires with the old index as LastIndex before
        /// SelectedIndex is updated. A click needs a release inside the frame where the press
        /// began, that frame must be selected, and the click timer must be idle.
        /// </summary>
        void CheckButtonPressed(Vector2 touchLoc)
        {
            Vector2 Loc = new Vector2(touchLoc.X - this.Rectf.X - Padding.Left, touchLoc.Y - this.Rectf.Y - Padding.Top);
            for (int i = 0; i < Frames.Length; i++)
            {
                if (Frames[i].Contains(Loc))
                {
                    if (isDragStarted)
                    {
                        DragStartedIndex = i;
                    }

                    if (SelectedIndex != (int)i)
                    {
                        ItemSelected?.Invoke(this, new ItemSelectedEventArgs() { Index = i, LastIndex = SelectedIndex });
                        SelectedIndex = i;
                    }
                    break;
                }
            }

            if (isDragComplated && DragStartedIndex == SelectedIndex && Frames[DragStartedIndex].Contains(Loc))
            {
                if (BlockDoubleClickTimer.IsAnimation == true)
                {
                    return;
                }
                else
                {
                    // Only the running state of this animation matters. Its 0 to 100 range just
                    // keeps it animating for BlockMultiTouchDuralation.
                    BlockDoubleClickTimer.Init(0, 100f, Linear.EaseNone, BlockMultiTouchDuralation);
                }

                ItemClicked?.Invoke(this, new ItemSelectedEventArgs() { Index = SelectedIndex, Tag = this.Tag });
            }
        }

        /// <summary>
        /// For example, with ItemsRectf width 400, BorderThickness 8, Col 2 and ItemsMargin 12: rw
        /// = 384 and w = 384/2 - 24 = 168. Column 0 then sits at x = 20 and column 1 at x = 8 + 24
        /// + 168 = 200. Cells whose row-major index is past the title count are skipped.
        /// </summary>
        void CalcFrames()
        {
            var rw = ItemsRectf.Width - BorderThickness * 2;
            var rh = ItemsRectf.Height - BorderThickness * 2;
            var pw = ItemsMargin;
            var w = rw / Col - pw * 2;
            var h = rh / Row - pw * 2;
            ItemSize = new Sizef(w, h);

            for (int j = 0; j < Col; j++)
            {
                for (int i = 0; i < Row; i++)
                {
                    int index = j + (i * Col);
                    if (index >= Frames.Length)
                        continue;

                    var rect = new Rectanglef(BorderThickness + ((j + 1) * pw + j * w), BorderThickness + ((i + 1) * pw + i * h), w, h);
                    Frames[index] = rect;
                }
            }
        }

        /// <summary>
        /// Returns when the control is disabled, whatever its Visible state. The layers are drawn
        /// in Immediate mode, in this order: background, panel, selected and hovered highlights,
        /// cached item graphics, and finally the live thumbs on top.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
                return;

            if (IsComponentAnimation)
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            else
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            #region 背景灰色ボタン
            SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);

            SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);

            if (SelectedIndex != -1)
            {
                SBatch.Draw(RT2dSelectedItemBg, ItemsRectf_Location + Frames[SelectedIndex].Location, null, SelectedItemBorderColor, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
            }

            if (MouseOverSelectedIndex != -1)
            {
                SBatch.Draw(RT2dSelectedItemBg, ItemsRectf_Location + Frames[MouseOverSelectedIndex].Location, null, MouseOverItemBorderColor, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
            }
            SBatch.Draw(RT2dItems, ItemsRectf_Location, null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);

            // The thumb at SelectedIndex is drawn checked and every other thumb is drawn clear,
            // using the positions recorded by DrawItems.
            for (int i = 0; i < LstThumbDrawValues.Count; i++)
            {
                var tup = LstThumbDrawValues[i];
                SBatch.Draw(i == SelectedIndex ? Text2dThumbChecked : Text2dThumbClear, tup.Item1, null, Color.White, 0f, tup.Item2, tup.Item3, SpriteEffects.None, 0f);
            }

            SBatch.End();
            #endregion

            base.Draw(gameTime);
        }

        /// <summary>
        /// Paints whatever render target the caller has set. LoadContent and ReSize set RT2dControl
        /// first.
        /// </summary>
        void DrawBg()
        {
            GraphicsDevice.Clear(BgColor);
        }

        /// <summary>
        /// Clears the current target, then asks XnaHelper to paint the rounded, bordered panel into
        /// RT2dItemsBg. The selected-item version below uses the same helper with a white border.
        /// </summary>
        void DrawItemsBg()
        {
            GraphicsDevice.Clear(Color.Transparent);
            XnaHelper.DrawItemsBg(ref RT2dItemsBg, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, BorderThickness, ItemsBgColor, BorderColor);
        }
        void DrawItemBg()
        {
            GraphicsDevice.Clear(Color.Transparent);
            XnaHelper.DrawItemsBg(ref RT2dItemBg, ItemSize.Width, ItemSize.Height, ItemsCornerRadius, ItemsBorderThickness, ItemBgColor, ItemBorderColor);
        }

        void DrawSelectedItemBg()
        {
            GraphicsDevice.Clear(Color.Transparent);
            XnaHelper.DrawItemsBg(ref RT2dSelectedItemBg, ItemSize.Width, ItemSize.Height, ItemsCornerRadius, ItemsBorderThickness, SelectedItemBgColor, Color.White);
        }
        /// <summary>
        /// Renders every item into the current target, which is RT2dItems, and rebuilds
        /// LstThumbDrawValues. For each item it stamps the item background and records the thumb,
        /// then draws the title and, when present, the info line. Each line goes either through
        /// platform rasterising, when a glyph is missing, or through DrawString with wrapping and
        /// truncation.
        /// </summary>
        void DrawItems()
        {
            GraphicsDevice.Clear(Color.Transparent);
            LstThumbDrawValues.Clear();

            // Both offsets are negative for the default centres. For an item height of 100,
            // iconTop = 50 - 100/0.6 ≈ -116.7 and textTop = 50 - 100/0.585 ≈ -120.9.
            float iconTop = ItemSizeOrigin.Y - ItemSize.Height / IconCenter;
            float textTop = ItemSizeOrigin.Y - ItemSize.Height / TextCenter;

            for (int i = 0; i < Frames.Length; i++)
            {
                Vector2 iconStart = Vector2.Zero;
                float iconleftMargin = 20 * PlatformSpec.Scale;
                float TextCenterWidth = ItemSize.Width * 0.95f;
                float MaxTextCenterWidth = TextCenterWidth;
                if (ButtonContentMode == ButtonContentModes.Horizontal)
                {
                    // In horizontal mode the text width loses two margins and the icon width. For
                    // example, with width 300, height 80, Scale 1 and IconScale 0.75, it is 300 -
                    // (40 + 60) = 200.
                    TextCenterWidth = ItemSize.Width - (iconleftMargin * 2 + ItemSizeV.Y * IconScale);//文字の横方向マージン iconRectfのx位置とItemSizeV.x/2で
                    MaxTextCenterWidth = TextCenterWidth;//文字の横方向マージン iconRectfのx位置とItemSizeV.x/2で
                    iconStart = Frames[i].Location + new Vector2(iconleftMargin + (ItemSizeV.Y * IconScale) / 2, ItemSizeV.Y / 2);
                }
                else
                {
                    iconStart = Frames[i].Location + new Vector2(ItemSizeV.X / 2, ItemSizeV.Y / 2);
                }

                string textString = LstTitles[i];

                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
                // Fits the larger side of the thumb texture to the item height, then applies
                // IconScale. For example, a 64x64 texture in an 80-high item gives 1.25 × 0.75 =
                // 0.9375.
                float thumbButtonScale = ItemSize.Height / Math.Max(Text2dThumbClear.Width, Text2dThumbClear.Height);
                thumbButtonScale *= IconScale;
                float thumbPadding = iconTop / thumbButtonScale / Text2dThumbClear.Height;
                // The padding moves the texture origin so that, after scaling, the thumb centre is
                // drawn iconTop screen pixels above iconStart. Because iconTop is negative, that
                // means below it.
                var thumbOrg = new Vector2(Text2dThumbClear.Width / 2, Text2dThumbClear.Height / 2 + Text2dThumbClear.Height * thumbPadding);

                SBatch.Draw(RT2dItemBg, Frames[i].Location, null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                // Stored in screen coordinates by adding ItemsRectf_Location, because Draw draws
                // the thumbs directly to the screen, not into RT2dItems.
                LstThumbDrawValues.Add(new Tuple<Vector2, Vector2, float>(ItemsRectf_Location + iconStart, thumbOrg, thumbButtonScale));
                // Pass 0 draws the title and pass 1 draws the info line. The info pass exists only
                // when LstInfos is set.
                int i2 = 1;
                if (LstInfos != null)
                    i2 = 2;
                for (int ii = 0; ii < i2; ii++)
                {
                    textString = ii == 0 ? LstTitles[i] : LstInfos[i];
                    if (textString != null)
                    {
                        #region フォントにない文字があれば、テキストテクスチャで描画する場合
                        bool existsUnsupportCharacter = false;

                        // The trimmed copy is used only for the glyph check. The untrimmed
                        // textString is what gets rasterised or measured.
                        string trimmedText = textString.Replace("\u00A0"/*&nbsp;*/, " ").Replace("\n", "").Replace("\r", "");
                        if (IsDrawPlatformText)
                        {
                            for (int c = 0; c < trimmedText.Length; c++)
                            {
                                if (!Font.Characters.Contains(trimmedText[c]))
                                {
                                    existsUnsupportCharacter = true;
                                    break;
                                }
                            }
                        }
                        if (existsUnsupportCharacter == true)
                        {
                            int lineType = 0;
                            if (ButtonContentMode == ButtonContentModes.Vertical)
                                lineType = ii == 0 ? 1 : 2;
                            else
                                lineType = ii == 0 ? 0 : 2;
                            // Returns the width, the height and the pixel bytes of the rendered
                            // text at the given maximum width and line height.
                            var tup = PlatformSpec.GetBubbleText(PlatformSpec.DefaultFontName, textString, lineType, (int)MaxTextCenterWidth, (int)(ItemSize.Height * TextScalePlatformText), false, this.Game.Services);
                            RenderTarget2D rt = XnaHelper.CreateRenderTarget(base.GraphicsDevice, tup.Item1, tup.Item2, RenderTargetUsage.DiscardContents);
                            // The bytes are copied only when their count equals width × height × 4
                            // bytes per pixel.
                            if ((tup.Item1 * tup.Item2 * 4) == tup.Item3.Length)//全角丸み文字でバグるときがあるので予防
                            {
                                rt.SetData(tup.Item3);
                            }

                            // By default the text is anchored at its left-middle and starts just
                            // right of the thumb.
                            Vector2 vo = new Vector2(0, (rt.Height / 2));

                            Vector2 textStart = new Vector2(iconStart.X + iconleftMargin / 2 + Text2dThumbChecked.Width / 2 * thumbButtonScale, iconStart.Y);
                            if (ii != 0)
                            {
                                if (ButtonContentMode == ButtonContentModes.Vertical)
                                {
                                    switch (VerticalTextAlignments)
                                    {
                                        case TextAlignments.Left:
                                            textStart.X = Frames[i].Location.X + iconleftMargin;
                                            break;
                                        case TextAlignments.Center:
                                            textStart = new Vector2(iconStart.X, Frames[i].Location.Y + ItemSizeV.Y - ItemSizeV.Y / TextCenter);
                                            vo = new Vector2(rt.Width / 2, rt.Height / 2);
                                            break;
                                        case TextAlignments.Right:
                                            textStart.X = Frames[i].Location.X + ItemSizeV.X - rt.Width - iconleftMargin * 1;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                else
                                    textStart.X = Frames[i].Location.X + ItemSizeV.X - rt.Width - iconleftMargin * 1;
                            }
                            else
                            {
                                if (ButtonContentMode == ButtonContentModes.Vertical)
                                {
                                    vo = new Vector2(rt.Width / 2, rt.Height / 2);
                                    textStart = new Vector2(iconStart.X, Frames[i].Location.Y + ItemSizeV.Y / TextCenter);
                                }
                            }
                            // Disposing straight after the Draw call works because Immediate sort
                            // mode submits the sprite at once.
                            SBatch.Draw(rt, textStart, null, TextColor, 0.0f, vo, 1, SpriteEffects.None, 0f);
                            rt.Dispose();
                            rt = null;
                        }
                        #endregion
                        #region 文字列を描画する場合
                        else
                        {

                            string[] lstTitle = null;
                            float[] textWidthS = null;
                            string[] drawText = new[] { textString };
                            Vector2 textSize = Font.MeasureString(textString) * TextScale;
                            // Only horizontal mode wraps text. Words are measured with two
                            // trailing spaces, and each lstInt entry counts the words on a line
                            // minus one. For example, with a budget of 200 and word widths 80, 90
                            // and 70: the first two words fit (budget left 30), the third opens a
                            // new line, lstInt becomes [1, 0], and the lines are "w0 w1 " and "w2
                            // ".
                            if (textSize.X > MaxTextCenterWidth && ButtonContentMode == ButtonContentModes.Horizontal)
                            {
                                lstTitle = textString.Split(' ');
                                textWidthS = new float[lstTitle.Length];
                                for (int wordIndex = 0; wordIndex < lstTitle.Length; wordIndex++)
                                {
                                    textWidthS[wordIndex] = Font.MeasureString(lstTitle[wordIndex] + "  ").X * TextScale;
                                }
                                List<int> lstInt = new List<int>();
                                int lines = 1;
                                for (int wordIndex = 0; wordIndex < lstTitle.Length; wordIndex++)
                                {
                                    if (textWidthS[wordIndex] > MaxTextCenterWidth)
                                    {
                                        lstInt.Add(0);
                                        lines++;
                                        MaxTextCenterWidth = TextCenterWidth;
                                    }
                                    else
                                    {
                                        if (lstInt.Count < lines)
                                            lstInt.Add(0);
                                        else
                                            lstInt[lstInt.Count - 1]++;

                                        MaxTextCenterWidth -= textWidthS[wordIndex];
                                    }
                                }
                                drawText = new string[lstInt.Count];
                                int loop = 0;
                                int cut = 0;
                                foreach (var item in lstInt)
                                {
                                    for (int lp = 0; lp < item + 1; lp++)
                                    {
                                        drawText[cut] += lstTitle[loop] + " ";
                                        loop++;
                                    }
                                    cut++;
                                }
                            }
                            // Keeps at most two lines. Everything after the second line is dropped
                            // and "..." is added to the end of the second line.
                            if (drawText.Length > 2)
                            {
                                drawText = new[] { drawText[0], drawText[1] + "..." };
                            }
                            var centerScaleRate = 0.5f;
                            MaxTextCenterWidth = TextCenterWidth;
                            for (int j = 0; j < drawText.Length; j++)
                            {
                                // Walks the lines from last to first, so j == 0 is the bottom
                                // line. This order matters for the vertical offset used in
                                // horizontal mode.
                                int index = drawText.Length - 1 - j;
                                string drawt = drawText[index].Trim();
                                textSize = Font.MeasureString(drawt) * TextScale;
                                float scale = 1;
                                // Shrinking applies only to wrapped multi-line text with
                                // IsScaletoFit. Otherwise an over-wide line is truncated.
                                var fitScale = drawText.Length > 1 && IsScaletoFit;
                                if (textSize.X > MaxTextCenterWidth)
                                {
                                    if (fitScale == true)
                                    { scale = MaxTextCenterWidth / textSize.X; }
                                    else
                                    {
                                        float maxWidth = MaxTextCenterWidth;
                                        if (textSize.X > maxWidth)
                                        {
                                            // Drops two characters at a time until the line fits,
                                            // then drops two more and appends "...". Text of two
                                            // characters or fewer gets "..." appended instead.
                                            for (int SPIndex = drawt.Length - 1; SPIndex > 0; SPIndex--)
                                            {
                                                if ((Font.MeasureString(drawt).X * TextScale) > maxWidth)
                                                {
                                                    if (drawt.Length > 2)
                                                    {
                                                        drawt = drawt.Substring(0, drawt.Length - 2);
                                                    }
                                                    else
                                                    {
                                                        drawt = drawt + "...";
                                                    }
                                                }
                                                else
                                                {
                                                    if (drawt.Length > 2)
                                                    {
                                                        drawt = drawt.Substring(0, drawt.Length - 2) + "...";
                                                    }
                                                    else
                                                    {
                                                        drawt = drawt + "...";
                                                    }
                                                    textSize = Font.MeasureString(drawt) * TextScale;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                // From here on, textSize is in unscaled font units, so each
                                // position below multiplies by TextScale where it needs screen
                                // pixels.
                                textSize = Font.MeasureString(drawt);
                                var centerScale = textTop / TextScale / textSize.Y;
                                var paddingCenter = centerScale / scale;

                                var org = Vector2.Zero;//文字の中心をここにもってくる
                                var pos = Vector2.Zero;//スプライトからのDrawバッチ, 配置.
                                if (ButtonContentMode == ButtonContentModes.Horizontal)
                                {
                                    float textPaddingY = 0;
                                    // Two lines sit ±0.38 of a line height around the thumb
                                    // centre: the bottom line (j == 0) goes down and the top line
                                    // goes up.
                                    if (drawText.Length > 1)
                                    {
                                        if (j == 0)
                                        {
                                            textPaddingY = textSize.Y * 0.38f * TextScale * scale;
                                        }
                                        else
                                        {
                                            textPaddingY = -textSize.Y * 0.38f * TextScale * scale;
                                        }
                                    }

                                    pos = new Vector2(iconStart.X + iconleftMargin / 2 + (ItemSizeV.Y * IconScale) / 2, iconStart.Y + textPaddingY);
                                    org = new Vector2(0, textSize.Y * 0.5f);//アイコンレクトと文字を中央に配置する用の距離（固定）
                                    if (ii != 0)
                                    {
                                        // The info line is right-aligned to the item's right edge,
                                        // inset by one margin.
                                        pos.X = Frames[i].Location.X + ItemSizeV.X - textSize.X * TextScale - iconleftMargin * 1;
                                    }
                                }
                                else
                                {
                                    // In vertical mode each extra line pushes the block down by
                                    // half a line height. The origin below centres the text
                                    // horizontally and adds paddingCenter, which is derived from
                                    // textTop.
                                    pos = new Vector2(iconStart.X, iconStart.Y + (textSize.Y * centerScaleRate) * (((drawText.Length) - 1)));
                                    org = new Vector2(textSize.X * 0.5f, textSize.Y * 0.585f + textSize.Y * paddingCenter);
                                    if (ii != 0)
                                    {
                                        switch (VerticalTextAlignments)
                                        {
                                            case TextAlignments.Left:
                                                pos.X = Frames[i].Location.X + iconleftMargin;
                                                org = new Vector2(0, textSize.Y * 0.585f);
                                                break;
                                            case TextAlignments.Center:
                                                pos = new Vector2(iconStart.X, Frames[i].Location.Y + (ItemSizeV.Y - ItemSizeV.Y / TextCenter));
                                                org = new Vector2(textSize.X * 0.5f, textSize.Y * 0.585f);
                                                break;
                                            case TextAlignments.Right:
                                                pos.X = Frames[i].Location.X + ItemSizeV.X - iconleftMargin;
                                                org = new Vector2(textSize.X, textSize.Y * 0.585f);
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }
                                // The final size is TextScale times the fit scale, which is 1
                                // unless the line was shrunk.
                                SBatch.DrawString(Font, drawt, pos, TextColor, 0, org, (TextScale) * scale, SpriteEffects.None, 0);
                            }
                        }
                        #endregion
                    }
                }

                // Each item opens and closes its own batch, started above for this item.
                SBatch.End();
            }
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
        /// GetInvocationList returns a snapshot, so removing handlers while looping over it does
        /// not disturb the loop.
        /// </summary>
        void ClearAllDelegatesOfTheEventHandler()
        {
            if (this.ItemSelected != null)
            {
                foreach (EventHandler<ItemSelectedEventArgs> item in this.ItemSelected.GetInvocationList())
                    this.ItemSelected -= item;
            }
            if (this.ItemClicked != null)
            {
                foreach (EventHandler<ItemSelectedEventArgs> item in this.ItemClicked.GetInvocationList())
                    this.ItemClicked -= item;
            }
        }
        /// <summary>
        /// Tears the control down: it hides, leaves Game.Components so it gets no more Update or
        /// Draw calls, drops all event subscribers, and releases its animations, render targets and
        /// textures. It must only run after LoadContent, because it disposes those fields without
        /// null checks. The transform animations exist only after SetMatrixAnimation, hence their
        /// null checks.
        /// </summary>
        public void Unload()
        {
            base.Enabled = false;
            base.Visible = false;
            this.Game.Components.Remove(this);
            ClearAllDelegatesOfTheEventHandler();
            LoadingAnimation.Unload();
            BlockDoubleClickTimer.Unload();

            if (TransformAnimation != null)
                TransformAnimation.Unload();
            if (ScaleAnimation != null)
                ScaleAnimation.Unload();
            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dItems.Dispose();
            RT2dItems = null;
            RT2dItemsBg.Dispose();
            RT2dItemsBg = null;
            RT2dItemBg.Dispose();
            RT2dItemBg = null;
            RT2dSelectedItemBg.Dispose();
            RT2dSelectedItemBg = null;
            Text2dPoint.Dispose();
            Text2dPoint = null;
            Text2dThumbClear.Dispose();
            Text2dThumbClear = null;
            Text2dThumbChecked.Dispose();
            Text2dThumbChecked = null;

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
