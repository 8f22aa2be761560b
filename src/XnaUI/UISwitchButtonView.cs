/*
 * Draws a row of equal-width items (text, optionally with icons) as a segmented switch in an XNA
 * game and raises ItemSelected when one is tapped. The constructor stores the scaled bounds.
 * LoadContent, which runs when the component is initialized, computes the layout and pre-renders
 * four render targets: background, item backgrounds, thumb and labels. Draw then composites these
 * every frame, so the public style fields must be set before initialization, and ReSize rebuilds
 * the targets. Update reads the touch snapshot shared through LoaddedEffects, records the item
 * under a press and commits it on release. SetMatrixAnimation drives a scale and translate
 * transform that Draw applies, and it can end by hiding the component or calling Unload.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;

namespace XnaUI
{
    public class UISwitchButtonView : DrawableGameComponent
    {
        #region Property Variables
        /// <summary>
        /// Inset of the items area inside Rectf. It is added to the already scaled rectangle
        /// without being scaled, and it is read in LoadContent and ReSize.
        /// </summary>
        public Margin Padding;
        /// <summary>
        /// Control bounds in scaled pixels; the constructor and ReSize multiply the caller's
        /// rectangle by PlatformSpec.Scale.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        /// <summary>
        /// Rectf shrunk by Padding. Items, item backgrounds and the thumb are laid out relative to
        /// its location.
        /// </summary>
        public Rectanglef ItemsRectf { get; private set; }
        public float BorderThickness;
        public float CornerRadius;
        /// <summary>
        /// Factor the thumb texture is drawn at, scaled around the item centre, so 0.8 leaves a
        /// margin of 10% of the item size on each side.
        /// </summary>
        public float ThumbScale;
        /// <summary>
        /// Label height as a fraction of item height. In DrawListItem a value of 0.3 on a 60-pixel
        /// item gives 18-pixel text.
        /// </summary>
        public float TextScaleHeightRatio;
        /// <summary>
        /// When true the switch acts as a momentary button: every completed tap on an item fires
        /// ItemSelected, and SelectedIndex returns to -1 afterwards.
        /// </summary>
        public bool UnselectItemAfterMouseCaptureFinished;
        public List<string> LstTextItems { get; private set; }
        public List<Texture2D> LstText2dIcons { get; private set; }
        public RoundCornerModes RoundCornerMode;
        public SwitchModes SwitchMode;
        public BorderModes BorderMode;
        public Color BgColor;
        public Color BorderColor;
        public Color ItemsBgColor;
        public Color ThumbColor;
        public Color TextColor;
        public bool IsDisposing { get; private set; }
        /// <summary>
        /// Setting this to true also drops any touch in progress, so a later release is not treated
        /// as the end of a drag.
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
        /// Width is ItemsRectf width divided by the item count; height is the full items-area
        /// height.
        /// </summary>
        public Sizef ItemSize { get; private set; }
        /// <summary>
        /// Index of the committed item, or -1 for none. Draw shows the thumb only when this is not
        /// -1.
        /// </summary>
        public int SelectedIndex { get; private set; }
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        /// <summary>
        /// Transform passed to SpriteBatch.Begin in Draw while IsComponentAnimation is true;
        /// ComponentAnimation rebuilds it each frame.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;
        #endregion
        #region Component Variables
        SpriteBatch SBatch;
        RenderTarget2D RT2dControl;
        RenderTarget2D RT2dItems;
        RenderTarget2D RT2dItemsBg;
        RenderTarget2D RT2dThumb;
        /// <summary>
        /// 1x1 texture that is stretched to paint solid rectangles; LoadContent fills it with -1,
        /// all bits set, which is opaque white.
        /// </summary>
        Texture2D Text2dPoint;
        /// <summary>
        /// Square texture whose side is the items-area height; its size is used as the hit box in
        /// GetSelectedIndex for BorderModes.All.
        /// </summary>
        Texture2D Text2dCorner;
        /// <summary>
        /// Offset of the committed thumb from ItemsRectf's location; X is ItemSize.Width times the
        /// selected index.
        /// </summary>
        Vector2 Transform = Vector2.Zero;
        /// <summary>
        /// Offset of the thumb for the item currently pressed, clamped to
        /// MinTransformX..MaxTransformX.
        /// </summary>
        Vector2 SelectingItemTransfom = Vector2.Zero;
        /// <summary>
        /// Item picked at touch-down, or -1 when no press is pending; DragCompleted resets it.
        /// </summary>
        int SelectingIndex = -1;
        SpriteFont Font;
        /// <summary>
        /// Range of thumb X offsets, from the first item (0) to the last (items width minus one
        /// item width).
        /// </summary>
        float MinTransformX, MaxTransformX;
        string status = "";
        float DragAnimationStepMinimum = (4f * PlatformSpec.Scale);
        public float MaxIconScale = 0.5f; //get from 0.0 to 1.0 ; its percent of icon scale
        TouchCollection TCollection;
        /// <summary>
        /// Last LoaddedEffects.TCollectionIndex handled, so each shared touch snapshot is processed
        /// only once.
        /// </summary>
        int TCollectionIndex = -1;
        List<string> LstText2dIconPath;
        #endregion
        #region Animation Variables
        XNAAnimation.Vector2Animation TransformAnimationComp;
        XNAAnimation.FloatAnimation ScaleAnimationComp;
        bool IsHide, IsDispose;
        #endregion
        #region User Inputs
        TouchLocation TouchLoc, PrevLoc;
        bool IsTouchCaptured;
        Vector2 DragStartPos, DragEndPos;
        Vector2 FirstItemTransform, LastItemTransform;
        Vector2 Rectf_Location, ItemsRectf_Location;
        Vector2 ItemSizeOrigin;
        Vector2 ThumbScaleV;
        bool _IsDontTouch;
        /// <summary>
        /// Set when the thumb texture must be redrawn with a new shape; Draw consumes it before
        /// compositing.
        /// </summary>
        bool IsRenderThumb = false;
        #endregion
        /// <summary>
        /// Only stores data here; textures and layout wait for LoadContent, because the graphics
        /// device and the style fields are needed then.
        /// </summary>
        public UISwitchButtonView(Game game, Rectanglef rect, List<string> lstTextItems, List<string> lstText2dIconPath, int selectedIndex = 0) : base(game)
        {
            Rectf = rect.Scale(PlatformSpec.Scale);
            LstTextItems = lstTextItems;
            LstText2dIconPath = lstText2dIconPath;
            SelectedIndex = selectedIndex;
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        protected override void LoadContent()
        {
            // The SpriteBatch comes from Game.Services, so the game must register one before this
            // component loads.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            #region Prepare Items Data
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);
            // Example: 300 pixels of items area and 3 items give item slots 100 pixels wide. An
            // empty LstTextItems would divide by zero here.
            ItemSize = new Sizef((RT2dItems.Width / (float)LstTextItems.Count), ItemsRectf.Height);
            RT2dThumb = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height);
            Text2dCorner = XnaHelper.CreateTexture2d(GraphicsDevice, RT2dItems.Height, RT2dItems.Height);
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData<int>(new int[] { -1 });
            // Icons are loaded only in TextAndIcon mode, and LstText2dIcons stays null otherwise.
            // DrawListItem indexes it by item index, so the path list must be as long as the item
            // list.
            if (SwitchMode == SwitchModes.TextAndIcon)
            {
                LstText2dIcons = new List<Texture2D>();
                for (int i = 0; i < LstText2dIconPath.Count; i++)
                {
                    Texture2D icon = null;
                    XnaHelper.LoadTexture(out icon, LstText2dIconPath[i], true);
                    LstText2dIcons.Add(icon);
                }
            }
            MinTransformX = 0;
            MaxTransformX = ItemsRectf.Width - ItemSize.Width;
            // Places the committed thumb over the initial SelectedIndex, for example index 2 with
            // 100-pixel items gives X = 200.
            Transform = new Vector2(ItemSize.Width * SelectedIndex, 0);
            var thumbSize = new Sizef(ItemSize.Width * ThumbScale, ItemSize.Height * ThumbScale);
            FirstItemTransform = new Vector2((ItemSize.Height - thumbSize.Height) / 2f, 0);
            LastItemTransform = new Vector2(-(ItemSize.Height - thumbSize.Height) / 2f, 0);
            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
            ItemSizeOrigin = new Vector2(ItemSize.Width / 2f, ItemSize.Height / 2f);
            ThumbScaleV = new Vector2(ThumbScale, ThumbScale);
            #endregion

            //DrawBg
            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            GraphicsDevice.SetRenderTarget(null);

            //DrawItemsBg
            DrawItemsBg();

            //DrwaSelectedItemIndicator
            GraphicsDevice.SetRenderTarget(RT2dThumb);
            // SelectingIndex is still -1 here, so in the non-All border modes the thumb is shaped
            // as the first item's.
            DrawSelectedItemIndicator();

            //DrawListItems
            GraphicsDevice.SetRenderTarget(RT2dItems);
            DrawListItems();
            GraphicsDevice.SetRenderTarget(null);

            base.LoadContent();
        }
        /// <summary>
        /// Recomputes the layout for new bounds, recreates every size-dependent render target and
        /// redraws all layers. The committed thumb keeps its relative place along the track.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);

            RT2dItems.Dispose();
            RT2dItems = null;
            RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

            RT2dItemsBg.Dispose();
            RT2dItemsBg = null;
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

            ItemSize = new Sizef(RT2dItems.Width / (float)LstTextItems.Count, ItemsRectf.Height);

            RT2dThumb.Dispose();
            RT2dThumb = null;
            RT2dThumb = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height);

            Text2dCorner.Dispose();
            Text2dCorner = null;
            Text2dCorner = XnaHelper.CreateTexture2d(GraphicsDevice, RT2dItems.Height, RT2dItems.Height);

            // Relative thumb position, computed inverted and then flipped back. Example: range 200
            // and Transform.X 100 give 200/100 = 2, then 1/2 = 0.5; a new range of 300 puts the
            // thumb at 150. With Transform.X at 0 the first ratio is infinite and the result is 0.
            float percent = (MaxTransformX - MinTransformX) / (Transform.X - MinTransformX);
            percent = 1f / percent;
            MinTransformX = 0f;
            MaxTransformX = ItemsRectf.Width - ItemSize.Width;
            Transform = new Vector2((MinTransformX + ((MaxTransformX - MinTransformX) * percent)), 0);
            var thumbSize = new Sizef(ItemSize.Width * ThumbScale, ItemSize.Height * ThumbScale);
            FirstItemTransform = new Vector2((ItemSize.Height - thumbSize.Height) / 2f, 0);
            LastItemTransform = new Vector2(-FirstItemTransform.X / 2f, 0);
            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
            ItemSizeOrigin = new Vector2(ItemSize.Width / 2f, ItemSize.Height / 2f);
            ThumbScaleV = new Vector2(ThumbScale, ThumbScale);

            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();

            GraphicsDevice.SetRenderTarget(RT2dItemsBg);
            DrawItemsBg();

            GraphicsDevice.SetRenderTarget(RT2dThumb);
            DrawSelectedItemIndicator();

            GraphicsDevice.SetRenderTarget(RT2dItems);
            DrawListItems();

            GraphicsDevice.SetRenderTarget(null);
        }
        /// <summary>
        /// Reverses the PlatformSpec.Scale applied in the constructor and ReSize, giving bounds in
        /// the caller's units.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }
        /// <summary>
        /// Starts a scale and translate animation, sharing one duration and delay, that Draw
        /// applies through MatrixComponentAnimation. isHide hides the component when it ends and
        /// isDispose unloads it. Once a disposing animation has started, later calls are ignored.
        /// </summary>
        public void SetMatrixAnimation(XNAAnimation.AnimationFunction sAnimFunc, XNAAnimation.AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing)
                return;
            if (isDispose)
                IsDisposing = true;

            // Turns the component on so the animation is updated and drawn even if it was hidden.
            Enabled = true;
            Visible = true;

            TransformAnimationComp = new XNAAnimation.Vector2Animation();
            ScaleAnimationComp = new XNAAnimation.FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;
            IsComponentAnimation = true;

            ScaleAnimationComp.Init(sFrom, sTo, sAnimFunc, duralation, isLooping: false, isReverseAnimation: false, delay: delay);
            TransformAnimationComp.Init(tFrom, tTo, tAnimFunc, duralation, isLooping: false, isReverseAnimation: false, delay: delay);
        }
        /// <summary>
        /// Runs once per Update while IsComponentAnimation is set. Completion is decided by the
        /// translation animation alone.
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

                // A scale of 0 means the scale animation is not running, so only the translation
                // is applied, at natural size.
                if (scale != 0)
                {
                    var position = TransformAnimationComp.Update(gameTime);
                    // Scales around the top-centre of Rectf: it moves that point to the origin,
                    // scales, moves it back, then adds the animated offset.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + (Rectf.Width / 2)), -Rectf.Y, 0)) *
                                               Matrix.CreateScale(new Vector3(scale, scale, 1)) *
                                               Matrix.CreateTranslation(new Vector3((Rectf.X + (Rectf.Width / 2)), Rectf.Y, 0)) *
                                               Matrix.CreateTranslation(new Vector3(position.X, position.Y, 0));
                }
                else
                {
                    // The Vector2 result is widened to a Vector3 with Z = 1, which does not affect
                    // 2D sprite positions.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimationComp.Update(gameTime), 1));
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
                    // Unload removes the component from Game.Components and releases its textures,
                    // so nothing may use it afterwards.
                    Unload();
                }
            }
        }
        public override void Update(GameTime gameTime)
        {
            // The animation still advances while disposing, so an exit animation can finish after
            // input has been shut off.
            if (IsComponentAnimation)
                ComponentAnimation(gameTime);

            if (IsDisposing)
            {
                return;
            }

            // LoaddedEffects publishes one touch snapshot with a changing index. If the index is
            // unchanged, this frame's touches have already been handled and the method returns.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            else
                return;
            TCollection = LoaddedEffects.TCollection;
            // Ignores frames with no touch, or with input blocked. A touch that starts outside the
            // items area is also ignored, but one already captured is followed wherever it moves.
            if (TCollection.Count == 0 || IsDontTouch ||
                (IsTouchCaptured == false &&
                !ItemsRectf.Contains(TCollection[0].Position)))
                return;

            // Only the first touch point is considered.
            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();
            // True when the touch has no previous location, meaning it has just gone down. This
            // local shadows the class's status field.
            var status = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
            if (!status && !IsTouchCaptured)
            {
                // Covers a tap that went down and up between two handled snapshots: the press is
                // treated as a start now, so DragStarted and DragCompleted both run in this
                // update.
                if (PrevLoc.State == TouchLocationState.Pressed && TouchLoc.State == TouchLocationState.Released)
                {
                    status = true;
                    IsTouchCaptured = true;
                }
            }

            bool isDragCompleted = (TouchLoc.State == TouchLocationState.Released && IsTouchCaptured);

            // Between press and release, moved touches call neither method, so the selection
            // changes only at these two points.
            if (status)
                DragStarted();

            if (isDragCompleted)
                DragCompleted();

            base.Update(gameTime);
        }
        void DragStarted()
        {
            DragStartPos = TouchLoc.Position;
            IsTouchCaptured = true;
            SelectNearItem();
        }
        /// <summary>
        /// Commits only when the release falls on the same item as the press. Pressing item 1 and
        /// releasing on item 2 leaves SelectedIndex unchanged.
        /// </summary>
        void DragCompleted()
        {
            var selectedIndex = GetSelectedIndex();
            if (SelectingIndex == selectedIndex)
            {
                Transform = SelectingItemTransfom;
                // In normal mode the event fires only when the committed item changes. In
                // momentary mode it fires on every valid tap, including a repeat of the same item.
                if (SelectingIndex != SelectedIndex && !UnselectItemAfterMouseCaptureFinished)
                {
                    ButtonClicked(SelectingIndex);
                }
                else if (UnselectItemAfterMouseCaptureFinished && SelectingIndex != -1)
                {
                    ButtonClicked(SelectingIndex);
                }
                SelectedIndex = SelectingIndex;
            }
            SelectingIndex = -1;
            if (UnselectItemAfterMouseCaptureFinished)
            {
                SelectedIndex = -1;
            }
            IsTouchCaptured = false;
            DragEndPos = TouchLoc.Position;
        }
        /// <summary>
        /// Records the pressed item and moves the pending thumb there. An index of -1 gives a
        /// negative X, which is clamped to 0; the thumb texture is flagged for redraw only when the
        /// position actually changes.
        /// </summary>
        void SelectNearItem()
        {
            SelectingIndex = GetSelectedIndex();
            var selectingItemTransfom = ItemSize.Width * SelectingIndex;
            if (SelectingItemTransfom.X != selectingItemTransfom)
            {
                SelectingItemTransfom.X = selectingItemTransfom;
                if (SelectingItemTransfom.X > MaxTransformX)
                    SelectingItemTransfom.X = MaxTransformX;
                if (SelectingItemTransfom.X < MinTransformX)
                    SelectingItemTransfom.X = MinTransformX;

                IsRenderThumb = true;
            }
        }
        /// <summary>
        /// Maps the touch X to an item slot. Example: with 100-pixel items, X = 150 gives ceil(1.5)
        /// - 1 = 1, and X = 200 also gives 1, so a boundary belongs to the left item. X = 0 gives
        /// -1, which the clamp below turns into 0.
        /// </summary>
        int GetSelectedIndex()
        {
            var loc = new Vector2(TouchLoc.Position.X - Rectf.X - Padding.Left, TouchLoc.Position.Y - Rectf.Y - Padding.Top);
            var fVal = (loc.X / ItemSize.Width);
            var val = (float)Math.Ceiling(fVal) - 1;

            if (BorderMode == BorderModes.All)
            {
                // In BorderModes.All, items are square pads, so a hit must lie in a square one
                // item-height wide centred in the slot. A touch in the gap between pads does not
                // pick the slot.
                var thumbRect = new Rectanglef((val * ItemSize.Width) + (ItemSize.Width / 2f) - (Text2dCorner.Width / 2f), 0, Text2dCorner.Width, Text2dCorner.Height);

                if (!thumbRect.Contains(loc))
                {
                    // A miss gives -1 in momentary mode, which commits nothing. Otherwise it gives
                    // the current selection, so a tap in a gap leaves the selection unchanged.
                    if (UnselectItemAfterMouseCaptureFinished)
                        return -1;
                    else
                        return SelectedIndex;
                }
            }

            if (val < 0)
                val = 0f;
            else if (val > LstTextItems.Count - 1)
                val = LstTextItems.Count - 1;
            return (int)val;
        }
        /// <summary>
        /// Moves the committed thumb without raising ItemSelected. The index is not range-checked.
        /// </summary>
        public void SetSelectedIndex(int selectingIndex)
        {
            if (SelectedIndex != selectingIndex)
            {
                Transform.X = MinTransformX + (ItemSize.Width * selectingIndex);
                SelectedIndex = selectingIndex;

                IsRenderThumb = true;
            }
        }
        void ButtonClicked(int index)
        {
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs { Index = index });
        }
        /// <summary>
        /// Only Enabled is checked, so a component that is enabled but not visible still draws if
        /// Draw is called.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
                return;
            // Redraws the thumb texture first, because render-target switches cannot happen inside
            // the SpriteBatch pass below.
            if (IsRenderThumb)
            {
                IsRenderThumb = false;
                GraphicsDevice.SetRenderTarget(RT2dThumb);
                DrawSelectedItemIndicator();
                GraphicsDevice.SetRenderTarget(null);
            }
            if (IsComponentAnimation)
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            else
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);


            SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
            var itemsBgLoc = new Vector2(0, 0);
            // Layer order: background, committed thumb, pending thumb, item backgrounds, then
            // labels. Both thumbs use ItemSizeOrigin so ThumbScale shrinks them around the item
            // centre.
            if (SelectedIndex != -1 && !IsRenderThumb)
                SBatch.Draw(RT2dThumb, ItemsRectf_Location - itemsBgLoc + Transform + ItemSizeOrigin, null, ThumbColor, 0f, ItemSizeOrigin, new Vector2(ThumbScale, ThumbScale), SpriteEffects.None, 0f);
            if (SelectingIndex != -1 && !IsRenderThumb)
                SBatch.Draw(RT2dThumb, ItemsRectf_Location - itemsBgLoc + SelectingItemTransfom + ItemSizeOrigin, null, ThumbColor, 0f, ItemSizeOrigin, new Vector2(ThumbScale, ThumbScale), SpriteEffects.None, 0f);
            SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Color.White);
            SBatch.Draw(RT2dItems, ItemsRectf_Location, Color.White);
            SBatch.End();

            base.Draw(gameTime);
        }
        /// <summary>
        /// Fills the active render target with BgColor; the empty Begin/End pair draws nothing.
        /// </summary>
        void DrawBg()
        {
            GraphicsDevice.Clear(BgColor);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.End();
        }
        void DrawItemsBg()
        {
            // All mode hands the whole items-area target to XnaHelper. The other modes render one
            // square of items-area height into a temporary target and stamp it centred in each
            // item slot.
            if (BorderMode == BorderModes.All)
            {
                GraphicsDevice.Clear(Color.Transparent);
                XnaHelper.DrawItemsBg(ref RT2dItemsBg, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, BorderThickness, ItemsBgColor, BorderColor);
                GraphicsDevice.SetRenderTarget(null);
            }
            else
            {
                var rt = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Height, (int)ItemsRectf.Height);
                XnaHelper.DrawItemsBg(ref rt, ItemsRectf.Height, ItemsRectf.Height, CornerRadius, BorderThickness, ItemsBgColor, BorderColor);
                GraphicsDevice.SetRenderTarget(RT2dItemsBg);
                GraphicsDevice.Clear(Color.Transparent);
                for (int i = 0; i < LstTextItems.Count; i++)
                {
                    // Centres the square in slot i. Example: 100-pixel slots and a height of 60
                    // give X = i*100 + 50 - 30.
                    Vector2 pos = new Vector2((i * ItemSize.Width) + (ItemSize.Width / 2f) - (ItemsRectf.Height / 2), 0);
                    SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                    SBatch.Draw(rt, pos, Color.White);
                    SBatch.End();
                }
                rt.Dispose();
                rt = null;
                GraphicsDevice.SetRenderTarget(null);
            }

        }
        /// <summary>
        /// Draws every label, or label and icon, into the active target. Pass false to paint over
        /// existing content.
        /// </summary>
        void DrawListItems(bool clear = true)
        {
            if (clear)
                GraphicsDevice.Clear(Color.Transparent);
            for (int i = 0; i < LstTextItems.Count; i++)
            {
                DrawListItem(new Vector2(i * ItemSize.Width, 0), LstTextItems[i], (i == SelectedIndex || i == SelectingIndex) ? Color.Blue : Color.Brown, i, LstTextItems.Count);
            }
        }
        /// <summary>
        /// Draws one item in its slot at pos: optionally a fitted icon in the upper two thirds,
        /// then a label fitted to the slot.
        /// </summary>
        void DrawListItem(Vector2 pos, string content, Color color, int index, int count)
        {
            if (SwitchMode == SwitchModes.TextAndIcon)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                var icon = LstText2dIcons[index];
                // Limits the icon to MaxIconScale of the slot. Example: a 100x60 slot at 0.5 gives
                // a 50x30 box.
                var iconLimitWidth = ItemSize.Width * MaxIconScale;
                var iconLimitHeight = ItemSize.Height * MaxIconScale;
                var widthHeightRatio = (icon.Height / (float)icon.Width);
                float iconScale = 0;
                // iconScale holds a target pixel width. A landscape icon first takes the full box
                // width and shrinks if it would be too tall. Example: a 64x32 icon in a 50x30 box
                // is 50 wide and 25 tall, so scaleVal is 50/64, about 0.78.
                if (icon.Width > icon.Height)    //landscape
                {
                    iconScale = iconLimitWidth;
                    if (iconScale * widthHeightRatio > iconLimitHeight)
                    {
                        iconScale = iconLimitHeight / widthHeightRatio;
                    }
                }
                else                            //portrait
                {
                    // For portrait or square icons the width is chosen so the height fills the
                    // box, then capped at the box width.
                    iconScale = iconLimitHeight / widthHeightRatio;
                    if (iconScale > iconLimitWidth)
                    {
                        iconScale = iconLimitWidth;
                    }
                }
                var scaleVal = iconScale / icon.Width;
                float heightRatio = 0.66f;
                // With no label the icon is centred in the whole slot height instead of the top
                // two thirds.
                if (content == "")
                    heightRatio = 1f;
                var iconOrigin = new Vector2(icon.Width / 2f, icon.Height / 2f);
                SBatch.Draw(icon, pos + new Vector2((ItemSize.Width / 2f) - (iconOrigin.X * scaleVal), ((ItemSize.Height * heightRatio) / 2f) - (iconOrigin.Y * scaleVal)), null, Color.White, 0, Vector2.Zero, scaleVal, SpriteEffects.None, 1f);
                SBatch.End();
            }

            var measure = LoaddedEffects.Font9.MeasureString(content);
            var textHeight = 0f;
            var fontScale = 0f;
            Vector2 textPos = Vector2.Zero;
            Vector2 halfMeasure = Vector2.Zero;
            if (SwitchMode == SwitchModes.TextAndIcon)
            {
                // TextAndIcon centres the label in the bottom third of the slot, around 16.5% of
                // the slot height above its bottom edge; the plain mode centres it vertically.
                textHeight = ItemSize.Height * TextScaleHeightRatio;
                fontScale = textHeight / measure.Y;
                halfMeasure = (measure * fontScale) / 2f;
                textPos = pos + new Vector2((ItemSize.Width / 2f) - halfMeasure.X, ItemSize.Height - (ItemSize.Height * 0.33f / 2f) - halfMeasure.Y);
            }
            else
            {
                textHeight = ItemSize.Height * TextScaleHeightRatio;
                fontScale = textHeight / measure.Y;
                halfMeasure = (measure * fontScale) / 2f;
                textPos = pos + new Vector2((ItemSize.Width / 2f) - halfMeasure.X, ItemSize.Height - (ItemSize.Height / 2f) - halfMeasure.Y);
            }
            // Picks a font for the target height and recomputes fontScale so the drawn text is
            // exactly textHeight tall.
            Font = LoaddedEffects.GetFont(textHeight);
            measure = Font.MeasureString(content);
            fontScale = textHeight / measure.Y;
            // The width limit comes from the item's height, not its width.
            float maxTotalTextWidth = ItemSize.Height * 0.75f;
            if ((measure.X * fontScale) > maxTotalTextWidth)
            {
                // Removes two characters per pass until the text fits, then removes two more and
                // appends "...". Example: if "Settin" is the first length that fits, "Settings" is
                // drawn as "Sett...". The label position is then recentred on the shortened text.
                for (int i = content.Length - 1; i > 0; i--)
                {
                    if (Font.MeasureString(content).X * fontScale > maxTotalTextWidth)
                        content = content.Substring(0, Math.Max(0, content.Length - 2));
                    else
                    {
                        content = content.Substring(0, Math.Max(0, content.Length - 2)) + "...";
                        measure = Font.MeasureString(content);
                        if (SwitchMode == SwitchModes.TextAndIcon)
                        {
                            halfMeasure = (measure * fontScale) / 2f;
                            textPos = pos + new Vector2((ItemSize.Width / 2f) - halfMeasure.X, ItemSize.Height - (ItemSize.Height * 0.33f / 2f) - halfMeasure.Y);
                        }
                        else
                        {
                            halfMeasure = (measure * fontScale) / 2f;
                            textPos = pos + new Vector2((ItemSize.Width / 2f) - halfMeasure.X, ItemSize.Height - (ItemSize.Height / 2f) - halfMeasure.Y);
                        }
                        break;
                    }
                }
            }

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.DrawString(Font, content, textPos, TextColor, 0f, Vector2.Zero, fontScale, SpriteEffects.None, 1f);
            SBatch.End();
        }
        /// <summary>
        /// Paints the thumb shape into the active target through the RoundedRectSmooth shader. All
        /// mode draws a rounded square of item height centred in the slot; the other modes fill the
        /// whole slot.
        /// </summary>
        void DrawSelectedItemIndicator()
        {
            if (BorderMode == BorderModes.All)
            {
                GraphicsDevice.Clear(Color.Transparent);
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                LoaddedEffects.RoundedRectSmooth.Parameters["RoundAmount"].SetValue(CornerRadius);
                LoaddedEffects.RoundedRectSmooth.Parameters["Size"].SetValue(new Vector2(1, 1));
                LoaddedEffects.RoundedRectSmooth.Parameters["LeftCorner"].SetValue(Vector2.One);
                LoaddedEffects.RoundedRectSmooth.Parameters["RightCorner"].SetValue(Vector2.One);
                LoaddedEffects.RoundedRectSmooth.CurrentTechnique.Passes[0].Apply();
                SBatch.Draw(Text2dPoint, new Vector2(ItemSize.Width / 2f - (ItemsRectf.Height / 2), 0), null, Color.White,
                     0, Vector2.Zero, new Vector2(ItemSize.Height, ItemSize.Height), SpriteEffects.None, 0);
                SBatch.End();
                return;
            }

            float cornerRadious = 0;
            var leftCorner = Vector2.One;
            var rightCorner = Vector2.One;
            var widthHeightRatio = ItemSize.Width / ItemSize.Height;
            // Outside the Both mode only the outer end of the track is rounded. The first item
            // rounds its left corners and the last item its right corners; middle items stay
            // square and are drawn without the shader.
            if (RoundCornerMode == RoundCornerModes.Both)
            {
                cornerRadious = CornerRadius;
            }
            else
            {
                // When nothing is pressed the first item's shape is used. 1 - index is positive
                // only for index 0, which selects the left-rounded case.
                var selectedIndex = SelectingIndex != -1 ? SelectingIndex : 0;
                var x = ItemSize.Width * SelectingIndex;
                cornerRadious = 1f - selectedIndex;

                if (cornerRadious <= 0f)
                {
                    leftCorner = Vector2.Zero;
                    // Only the last item reaches the threshold. Example: 3 items of 100 pixels
                    // give Max 200 and threshold 150; the last item has x = 200, so the radius is
                    // 50/50 = 1, capped at CornerRadius.
                    var threshold = MaxTransformX - (ItemSize.Width / 2f);
                    if (x >= threshold)
                    {
                        cornerRadious = (x - threshold) / (MaxTransformX - threshold);
                        if (cornerRadious > CornerRadius)
                            cornerRadious = CornerRadius;
                    }
                    else
                    {
                        rightCorner = Vector2.Zero;
                    }
                }
                else
                {
                    if (cornerRadious > CornerRadius)
                        cornerRadious = CornerRadius;
                    rightCorner = Vector2.Zero;
                }
            }

            // For items wider than tall the radius is divided by the width-to-height ratio.
            // Example: 120x60 gives a ratio of 2, so 0.4 becomes 0.2.
            cornerRadious = ItemSize.Width < ItemSize.Height ? cornerRadious : (cornerRadious / widthHeightRatio);

            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            if (leftCorner != Vector2.Zero || rightCorner != Vector2.Zero)
            {
                LoaddedEffects.RoundedRectSmooth.Parameters["RoundAmount"].SetValue(cornerRadious);
                LoaddedEffects.RoundedRectSmooth.Parameters["Size"].SetValue(new Vector2(widthHeightRatio, 1));
                LoaddedEffects.RoundedRectSmooth.Parameters["LeftCorner"].SetValue(leftCorner);
                LoaddedEffects.RoundedRectSmooth.Parameters["RightCorner"].SetValue(rightCorner);
                LoaddedEffects.RoundedRectSmooth.CurrentTechnique.Passes[0].Apply();
            }
            SBatch.Draw(Text2dPoint, Vector2.Zero, null, Color.White,
                     0, Vector2.Zero, new Vector2(ItemSize.Width, ItemSize.Height), SpriteEffects.None, 0);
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
        /// Copies the invocation list first, so removing subscribers while looping is unaffected by
        /// the changes.
        /// </summary>
        void ClearAllDelegatesOfTheEventHandler()
        {
            if (ItemSelected != null)
            {
                Delegate[] clientList = ItemSelected.GetInvocationList();
                foreach (var item in clientList)
                {
                    ItemSelected -= (EventHandler<ItemSelectedEventArgs>)item;
                }
            }
        }
        /// <summary>
        /// Tears the component down: it stops updates and drawing, leaves Game.Components, drops
        /// subscribers and releases every texture. Fields are nulled afterwards, so the instance
        /// cannot be loaded or drawn again.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;

            Game.Components.Remove(this);

            ClearAllDelegatesOfTheEventHandler();
            // The animation objects exist only after SetMatrixAnimation has been called, hence the
            // null-conditional calls.
            TransformAnimationComp?.Unload();
            ScaleAnimationComp?.Unload();

            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dItems.Dispose();
            RT2dItems = null;
            RT2dItemsBg.Dispose();
            RT2dItemsBg = null;
            RT2dThumb.Dispose();
            RT2dThumb = null;
            Text2dPoint.Dispose();
            Text2dPoint = null;
            Text2dCorner.Dispose();
            Text2dCorner = null;

            if (LstText2dIcons != null)
            {
                // Walks backwards so RemoveAt does not shift items that have not yet been
                // disposed.
                for (int i = LstText2dIcons.Count - 1; i >= 0; i--)
                {
                    LstText2dIcons[i].Dispose();
                    LstText2dIcons[i] = null;
                    LstText2dIcons.RemoveAt(i);
                }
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
