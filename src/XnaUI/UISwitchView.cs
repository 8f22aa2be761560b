/*
 * Draws and runs a horizontal segmented switch: a row of equal-width items (text, or an icon above
 * text) over a background, with a thumb that slides to the selected item. LoadContent and ReSize
 * work out the item geometry and pre-render the background, the items background, the thumb and
 * all item labels into render targets. Draw then composes those targets each frame. Update reads
 * the shared LoaddedEffects touch snapshot and turns the first touch into press, move and release
 * steps; SelectNearItem maps the x position to an index, animates Transform through TAnimation and
 * raises ItemSelected. SetMatrixAnimation plays an optional scale-and-move animation through
 * MatrixComponentAnimation, which can end by hiding the control or calling Unload.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using XNAAnimation;
using SharedClasses;

namespace XnaUI
{
    public class UISwitchView : DrawableGameComponent
    {
        /// <summary>
        /// Taken from the game services in LoadContent; Unload does not dispose it.
        /// </summary>
        SpriteBatch SBatch = null;

        /// <summary>
        /// Sized to Rectf and cleared to BgColor; drawn at Rectf_Location as the back layer.
        /// </summary>
        RenderTarget2D RT2dControl = null;
        /// <summary>
        /// Holds every item label and icon, rendered once at item offsets i * ItemSize.Width; sized
        /// to ItemsRectf.
        /// </summary>
        RenderTarget2D RT2dItems = null;
        RenderTarget2D RT2dItemsBg = null;
        /// <summary>
        /// One item in size; Draw scales it by ThumbScale around its centre.
        /// </summary>
        RenderTarget2D RT2dThumb = null;
        /// <summary>
        /// A 1x1 texture that DrawSelectedItemIndicator stretches to the item size to fill the
        /// thumb.
        /// </summary>
        Texture2D Text2dPoint = null;
        Texture2D Text2dCorner = null;

        SpriteFont Font = null;

        /// <summary>
        /// Loaded only in TextAndIcon mode. Matched to LstTextItems by index, so it needs at least
        /// as many entries as there are items.
        /// </summary>
        List<string> LstText2dIconPath = null;

        public List<Texture2D> LstText2dIcons { get; private set; } = null;

        /// <summary>
        /// Set by Update while TAnimation runs; Draw clears it after re-rendering the thumb.
        /// </summary>
        bool IsRenderThumb = false;

        public bool IsDisposing { get; private set; }

        /// <summary>
        /// X offset of the thumb's left edge inside ItemsRectf, in scaled pixels; Y stays 0.
        /// </summary>
        Vector2 Transform = Vector2.Zero;

        /// <summary>
        /// Duration of every thumb slide started by SelectNearItem and SetSelectedIndex.
        /// </summary>
        float MaxDuralation = 0.3f;

        /// <summary>
        /// Starts at 0 and is set to -1 by DragCompleted; DrawListItems treats a match like the
        /// selected index when it picks a colour.
        /// </summary>
        int SelectingIndex;

        /// <summary>
        /// Range of thumb travel: from 0 to the left edge of the last item. For example, ItemsRectf
        /// width 300 with 3 items gives ItemSize.Width 100 and MaxTransformX 200.
        /// </summary>
        float MinTransformX = 0;
        float MaxTransformX = 0;

        /// <summary>
        /// Fraction of the item width and height that an icon may fill in DrawListItem.
        /// </summary>
        public float MaxIconScale = 0.5f;

        Sizef ItemSize;

        /// <summary>
        /// Last LoaddedEffects.TCollectionIndex handled. Starting at -1 makes the first Update read
        /// touches.
        /// </summary>
        int TCollectionIndex = -1;
        TouchLocation TouchLoc;
        TouchLocation PrevLoc;
        TouchCollection TCollection;

        /// <summary>
        /// While true the thumb is not drawn, and the next SelectNearItem runs even for the current
        /// index, raising ItemSelected and clearing this flag.
        /// </summary>
        public bool IsHideThumb = false;

        /// <summary>
        /// Half the height gap between an item and the scaled thumb. For example, item height 40
        /// with ThumbScale 0.8 gives a thumb 32 high and an inset of 4.
        /// </summary>
        Vector2 FirstItemTransform = Vector2.Zero;
        Vector2 LastItemTransform = Vector2.Zero;

        Vector2 Rectf_Location = Vector2.Zero;
        Vector2 ItemsRectf_Location = Vector2.Zero;

        bool _IsDontTouch = false;
        /// <summary>
        /// Setting this to true also drops any capture, so a drag in progress does not resume when
        /// touch is allowed again; Update ignores touches while it is true.
        /// </summary>
        public bool IsDontTouch
        {
            get { return _IsDontTouch; }
            set
            {
                _IsDontTouch = value;
                if (_IsDontTouch) IsTouchCaptured = false;
            }
        }

        public bool IsShowOnlyIcon = false;

        /// <summary>
        /// Centre of one item: the origin for drawing the thumb and the horizontal centre for
        /// labels and icons.
        /// </summary>
        Vector2 ItemSizeOrigin;

        /// <summary>
        /// Added directly to the already scaled Rectf, so it is in scaled pixels; it must be set
        /// before LoadContent.
        /// </summary>
        public Margin Padding;

        public List<string> LstTextItems { get; private set; } = null;
        /// <summary>
        /// Stored after multiplying by PlatformSpec.Scale; GetRectf divides it back.
        /// </summary>
        public Rectanglef Rectf { get; private set; }

        public Rectanglef ItemsRectf { get; private set; }

        public float BorderThickness;
        public float CornerRadius;

        public int SelectedIndex { get; private set; }

        /// <summary>
        /// Both gives the thumb a fixed CornerRadius on both sides. Any other mode makes the
        /// rounding follow the thumb position. Draw re-renders the thumb while it slides only in
        /// None mode.
        /// </summary>
        public RoundCornerModes RoundCornerMode = RoundCornerModes.None;

        /// <summary>
        /// Read by LoadContent and DrawListItem; TextAndIcon loads icons and places text in the
        /// lower third of each item.
        /// </summary>
        public SwitchModes SwitchMode;

        #region Animations

        /// <summary>
        /// Used as the SpriteBatch transform while IsComponentAnimation is true.
        /// </summary>
        public Matrix MatrixComponentAnimation = Matrix.Identity;
        public bool IsComponentAnimation = false;

        Vector2Animation TransformAnimationComp = null;
        FloatAnimation ScaleAnimationComp = null;

        Vector2 ThumbScaleV = Vector2.Zero;
        /// <summary>
        /// Decide what ComponentAnimation does when the translation finishes: hide the component,
        /// or call Unload.
        /// </summary>
        bool IsHide = false;
        bool IsDispose = false;
        #endregion

        #region  AdditionalVariablesForOnlyAndroid

        public Color BgColor;

        public Color BorderColor;

        public Color ItemsBgColor;

        public Color ThumbColor;

        public Color TextColor;

        public float ThumbScale;

        /// <summary>
        /// Font size as a fraction of the item height.
        /// </summary>
        public float TextScaleHeightRatio;
        #endregion

        /// <summary>
        /// Slides Transform.X between MinTransformX and MaxTransformX. It is created in
        /// LoadContent, which Update and SelectNearItem depend on.
        /// </summary>
        public FloatAnimation TAnimation { get; private set; }

        /// <summary>
        /// Takes rect in unscaled units and scales it. The item count sets the item width; nothing
        /// is loaded until LoadContent.
        /// </summary>
        public UISwitchView(Game game, Rectanglef rect, List<string> lstTextItems, List<string> lstText2dIconPath, int selectedIndex = 0) :base(game)
        {
            this.Rectf = rect.Scale(PlatformSpec.Scale);
            this.LstTextItems = lstTextItems;
            this.LstText2dIconPath = lstText2dIconPath;
            this.SelectedIndex = selectedIndex;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Returns the bounds in the caller's unscaled units, undoing the constructor's scaling.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / SharedClasses.PlatformSpec.Scale, Rectf.Y / SharedClasses.PlatformSpec.Scale, Rectf.Width / SharedClasses.PlatformSpec.Scale, Rectf.Height / SharedClasses.PlatformSpec.Scale);
        }

        /// <summary>
        /// Colours, Padding, ThumbScale, SwitchMode and the other public settings must be set
        /// before this runs. It builds ItemsRectf, the render targets and ItemSize, then places
        /// Transform on SelectedIndex; for example index 2 with 100-wide items gives 200.
        /// </summary>
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)this.Game.Services.GetService(typeof(SpriteBatch));

            ItemsRectf = new SharedClasses.Rectanglef(Padding.Left + Rectf.X,
                Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right),
                Rectf.Height - (Padding.Top + Padding.Bottom));

            RT2dControl = XnaHelper.CreateRenderTarget(this.GraphicsDevice, (int)this.Rectf.Width, (int)this.Rectf.Height, RenderTargetUsage.DiscardContents);

            RT2dItems = XnaHelper.CreateRenderTarget(this.GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height, RenderTargetUsage.DiscardContents);
            RT2dItemsBg = XnaHelper.CreateRenderTarget(this.GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height, RenderTargetUsage.DiscardContents);

            // Divides the integer render-target width, not the float ItemsRectf width, by the item
            // count.
            ItemSize = new Sizef((float)RT2dItems.Width / LstTextItems.Count,
                    ItemsRectf.Height);

            RT2dThumb = XnaHelper.CreateRenderTarget(this.GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height, RenderTargetUsage.DiscardContents);

            Text2dCorner = XnaHelper.CreateTexture2d(this.GraphicsDevice, RT2dItems.Height, RT2dItems.Height);

            Text2dPoint = XnaHelper.CreateTexture2d(this.GraphicsDevice, 1, 1);
            // -1 as Int32 sets every bit; with a byte-per-channel format that is one opaque white
            // pixel, which the effect and tint then shape and colour.
            Text2dPoint.SetData<Int32>(new Int32[1] { -1 });

            // LstText2dIcons stays null in other modes.
            if (SwitchMode == SwitchModes.TextAndIcon)
            {
                LstText2dIcons = new List<Texture2D>();

                for(int i = 0; i < LstText2dIconPath.Count; i++)
                {
                    Texture2D text2d = null;
                    XnaHelper.LoadTexture(out text2d, LstText2dIconPath[i]);
                    LstText2dIcons.Add(text2d);
                }
            }

            MinTransformX = 0;
            MaxTransformX = ItemsRectf.Width - ItemSize.Width;
            Transform = new Vector2(MinTransformX + (ItemSize.Width * SelectedIndex), 0);

            TAnimation = new FloatAnimation();

            Sizef thumbSize = new Sizef(ItemSize.Width * ThumbScale, ItemSize.Height * ThumbScale);

            FirstItemTransform = new Vector2((ItemSize.Height - thumbSize.Height) / 2, 0);
            LastItemTransform = new Vector2(-(ItemSize.Height - thumbSize.Height) / 2, 0);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
            ItemSizeOrigin = new Vector2(ItemSize.Width / 2, ItemSize.Height / 2);
            ThumbScaleV = new Vector2(ThumbScale);


            // Pre-renders the static layers. DrawItemsBg switches the target to RT2dItemsBg
            // itself, so the next SetRenderTarget is needed before drawing the thumb.
            base.GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            DrawItemsBg();

            base.GraphicsDevice.SetRenderTarget(RT2dThumb);
            DrawSelectedItemIndicator();

            base.GraphicsDevice.SetRenderTarget(RT2dItems);
            // Labels are drawn only here and in ReSize, so later selection changes do not
            // re-render them.
            DrawListItems(true);

            // Restores the back buffer so the next drawing pass does not write into RT2dItems.
            base.GraphicsDevice.SetRenderTarget(null);

            base.LoadContent();
        }

        /// <summary>
        /// Rebuilds the geometry and render targets for a new unscaled rectangle, keeping the thumb
        /// at the same fraction of its travel.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = new SharedClasses.Rectanglef(Padding.Left + Rectf.X,
                Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right),
                Rectf.Height - (Padding.Top + Padding.Bottom));

            // Each old target is disposed before its replacement is created, so GPU memory is not
            // held twice.
            RT2dControl?.Dispose();
            RT2dControl = null;
            RT2dControl = XnaHelper.CreateRenderTarget(this.GraphicsDevice, (int)this.Rectf.Width, (int)this.Rectf.Height, RenderTargetUsage.DiscardContents);

            RT2dItems?.Dispose();
            RT2dItems = null;
            RT2dItems = XnaHelper.CreateRenderTarget(this.GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height, RenderTargetUsage.DiscardContents);

            RT2dItemsBg?.Dispose();
            RT2dItemsBg = null;
            RT2dItemsBg = XnaHelper.CreateRenderTarget(this.GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height, RenderTargetUsage.DiscardContents);

            ItemSize = new Sizef((float)RT2dItems.Width / LstTextItems.Count,
                    ItemsRectf.Height);

            RT2dThumb?.Dispose();
            RT2dThumb = null;
            RT2dThumb = XnaHelper.CreateRenderTarget(this.GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height, RenderTargetUsage.DiscardContents);

            Text2dCorner?.Dispose();
            Text2dCorner = null;
            Text2dCorner = XnaHelper.CreateTexture2d(this.GraphicsDevice, RT2dItems.Height, RT2dItems.Height);

            // Fraction of travel reached, computed as an inverse and flipped back. For example,
            // old travel 200 with Transform.X 100 gives 2, then 0.5; a new travel of 400 puts the
            // thumb at 200. At Transform.X equal to MinTransformX the division gives infinity, and
            // 1/infinity gives 0.
            float thumbPercentFound = (MaxTransformX - MinTransformX) / (Transform.X - MinTransformX);
            thumbPercentFound = 1 / thumbPercentFound;
            MinTransformX = 0;
            MaxTransformX = ItemsRectf.Width - ItemSize.Width;
            Transform = new Vector2(MinTransformX + ((MaxTransformX - MinTransformX) * thumbPercentFound), 0);

            Sizef thumbSize = new Sizef(ItemSize.Width * ThumbScale, ItemSize.Height * ThumbScale);

            FirstItemTransform = new Vector2((ItemSize.Height - thumbSize.Height) / 2, 0);
            LastItemTransform = new Vector2(-FirstItemTransform.X / 2, 0);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
            ItemSizeOrigin = new Vector2(ItemSize.Width / 2, ItemSize.Height / 2);
            ThumbScaleV = new Vector2(ThumbScale);

            // Every layer depends on the new sizes, so all of them are drawn again.
            base.GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            DrawItemsBg();

            base.GraphicsDevice.SetRenderTarget(RT2dThumb);
            DrawSelectedItemIndicator();

            base.GraphicsDevice.SetRenderTarget(RT2dItems);
            DrawListItems(true);

            base.GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Starts a scale and translation animation over the whole control, replacing any previous
        /// one. Once a call with isDispose has started, later calls are ignored. It enables and
        /// shows the component so the animation is visible.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing) return;

            if (isDispose) IsDisposing = true;

            base.Enabled = true;
            base.Visible = true;

            TransformAnimationComp = new Vector2Animation();
            ScaleAnimationComp = new FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;

            IsComponentAnimation = true;
            ScaleAnimationComp.Init(sFrom, sTo, sAnimFunc, duralation, repeat: false, isPingPong: false, delay: delay);
            TransformAnimationComp.Init(tFrom, tTo, tAnimFunc, duralation, repeat: false, isPingPong: false, delay: delay);
        }

        /// <summary>
        /// Builds MatrixComponentAnimation each frame. A nonzero scale is applied about the top
        /// centre of Rectf; for example X 100 and width 200 give a pivot at x 200. The translation
        /// is then added. When the scale animation has ended (scale 0), only the translation is
        /// applied. When the translation animation has ended, it hides or unloads as requested.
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

                if (scale != 0)
                {
                    Vector2 t = TransformAnimationComp.Update(gameTime);
                    MatrixComponentAnimation =
                        Matrix.CreateTranslation(new Vector3(-(Rectf.X + (Rectf.Width / 2)), -Rectf.Y, 0)) *
                        Matrix.CreateScale(new Vector3(scale, scale, 1)) *
                        Matrix.CreateTranslation(new Vector3(Rectf.X + (Rectf.Width / 2), Rectf.Y, 0)) *
                        Matrix.CreateTranslation(new Vector3(t.X, t.Y, 0));
                }
                else
                {
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimationComp.Update(gameTime), 1));
                }
            }
            else
            {
                IsComponentAnimation = false;
                if (IsHide)
                {
                    base.Enabled = false;
                    base.Visible = false;
                }

                if (IsDispose)
                {
                    Unload();
                }
            }
        }

        
        /// <summary>
        /// The component animation runs before the IsDisposing check so that an exit animation can
        /// still finish. Touch input is handled only once per new LoaddedEffects snapshot, even if
        /// Update runs several times for it.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (IsComponentAnimation) ComponentAnimation(gameTime);

            if (IsDisposing) return;

            if (TAnimation.IsAnimation)
            {
                Transform = new Vector2(TAnimation.Update(gameTime), Transform.Y);
                IsRenderThumb = true;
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

            if (TCollection.Count == 0 || IsDontTouch)
            {
                return;
            }
            else
            {
                // A new touch is accepted only inside ItemsRectf; once captured, positions outside
                // it are still followed.
                if (!IsTouchCaptured)
                {
                    if (!ItemsRectf.Contains(TCollection[0].Position))
                    {
                        return;
                    }
                }
            }

            TouchLoc = TCollection[0];

            PrevLoc = new TouchLocation();

            // No previous location means the touch has just begun.
            bool isPressed = !TouchLoc.TryGetPreviousLocation(out PrevLoc);

            //pressed
            if (!isPressed && !IsTouchCaptured && PrevLoc.State == TouchLocationState.Pressed && TouchLoc.State == TouchLocationState.Released)
            {
                isPressed = true;
                IsTouchCaptured = true;
            }

            // Counts as a move only for a captured touch that did not just begin and whose
            // previous state was Pressed or Moved.
            bool isMoved = (!isPressed && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Moved || PrevLoc.State == TouchLocationState.Pressed));

            bool isReleased = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;

            if (isPressed) DragStarted();

            // Skips moves that did not change the position, which avoids re-running the selection.
            if (isMoved && TouchLoc.Position != PrevLoc.Position) Drag();

            if (isReleased) DragCompleted();

            base.Update(gameTime);
        }

        /// <summary>
        /// Captures the touch and selects the item under the finger at once.
        /// </summary>
        void DragStarted()
        {
            IsTouchCaptured = true;
            SelectNearItem();
        }

        void Drag()
        {
            SelectNearItem();
        }

        /// <summary>
        /// Clears SelectingIndex and the capture, then snaps to the item under the release point.
        /// </summary>
        void DragCompleted()
        {
            SelectingIndex = -1;
            IsTouchCaptured = false;
            SelectNearItem();
        }

        /// <summary>
        /// Index is ceil(x / ItemSize.Width) - 1, with x relative to ItemsRectf. With 100-wide
        /// items, x 150 gives 1; x exactly 100 gives 0, because a boundary belongs to the left
        /// item; x 0 gives -1, which is clamped to 0. When the index is unchanged and the thumb is
        /// visible, nothing happens and no event is raised.
        /// </summary>
        void SelectNearItem()
        {
            Vector2 touchLocPos = new Microsoft.Xna.Framework.Vector2(TouchLoc.Position.X - Rectf.X - Padding.Left, TouchLoc.Position.Y - Rectf.Y - Padding.Top);

            float selectingIndex = (float)Math.Ceiling(touchLocPos.X / ItemSize.Width) - 1;
            if (selectingIndex < 0)
            {
                selectingIndex = 0;
            }
            else if (selectingIndex > LstTextItems.Count - 1)
            {
                selectingIndex = LstTextItems.Count - 1;
            }
            if (SelectedIndex != selectingIndex || IsHideThumb)
            {
                ////animation begin
                float from = Transform.X;
                // The slide starts from the current Transform.X, so a new target picked mid-slide
                // continues from where the thumb is.
                float to = MinTransformX + (ItemSize.Width * (int)selectingIndex);
                if (to <= MinTransformX)
                {
                    to = MinTransformX;
                }
                else if (to >= MaxTransformX)
                {
                    to = MaxTransformX;
                }
                TAnimation.Init(from, to, minValue: MinTransformX, maxValue: MaxTransformX, Linear.EaseNone, MaxDuralation);
                ////animation end

                int lastIndex = this.SelectedIndex;
                SelectedIndex = (int)selectingIndex;

                if (ItemSelected != null)
                {
                    ItemSelected.Invoke(this, new ItemSelectedEventArgs()
                    {
                        Index = SelectedIndex,
                        LastIndex = lastIndex
                    });
                }

                IsHideThumb = false;
            }
        }

        /// <summary>
        /// Selects an index from code, with the same slide and ItemSelected event as a touch. Only
        /// the target position is clamped to the travel range; the index is stored as given, and
        /// IsHideThumb is left unchanged.
        /// </summary>
        public void SetSelectedIndex(int selectingIndex)
        {
            if (SelectedIndex != selectingIndex)
            {
                ////animation begin
                float from = Transform.X;
                float to = MinTransformX + (ItemSize.Width * selectingIndex);
                if (to <= MinTransformX)
                {
                    to = MinTransformX;
                }
                else if (to >= MaxTransformX)
                {
                    to = MaxTransformX;
                }
                TAnimation.Init(from, to, minValue: MinTransformX, maxValue: MaxTransformX, Linear.EaseNone, MaxDuralation);
                ////animation end

                int lastIndex = this.SelectedIndex;
                SelectedIndex = selectingIndex;

                if (ItemSelected != null)
                {
                    ItemSelected.Invoke(this, new ItemSelectedEventArgs()
                    {
                        Index = SelectedIndex,
                        LastIndex = lastIndex
                    });
                }
            }
        }

        /// <summary>
        /// Skips drawing when Enabled is false. The thumb is re-rendered only in None mode and only
        /// after Update flagged movement.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!Enabled) return;

            if (IsRenderThumb && RoundCornerMode == RoundCornerModes.None)
            {
                IsRenderThumb = false;
                base.GraphicsDevice.SetRenderTarget(RT2dThumb);
                DrawSelectedItemIndicator();
                base.GraphicsDevice.SetRenderTarget(null);
            }

            if (IsComponentAnimation)
            {
                SBatch.Begin(transformMatrix: MatrixComponentAnimation, sortMode: SpriteSortMode.BackToFront, blendState: PlatformSpec.BlendState);
            }
            else
            {
                SBatch.Begin(sortMode: SpriteSortMode.BackToFront, blendState: PlatformSpec.BlendState);
            }

            SBatch.Draw(RT2dControl, Rectf_Location, Color.White);

            Vector2 thumbScaleOffset = Vector2.Zero;
            if (!IsHideThumb)
            {
                // The origin is set to the item centre so that ThumbScale shrinks the thumb around
                // the middle of the item. For example, location x 10, Transform 100 and origin 50
                // put the centre at 160; with scale 0.8 the thumb spans 120 to 200.
                SBatch.Draw(RT2dThumb,
                    ItemsRectf_Location - thumbScaleOffset + Transform + ItemSizeOrigin,
                    null, ThumbColor, 0, ItemSizeOrigin, new Vector2(ThumbScale, ThumbScale), SpriteEffects.None, 0);
            }
            SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Color.White);
            SBatch.Draw(RT2dItems, ItemsRectf_Location, Color.White);

            SBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Clears the current target, RT2dControl, to BgColor.
        /// </summary>
        void DrawBg()
        {
            base.GraphicsDevice.Clear(BgColor);

            SBatch.Begin(sortMode: SpriteSortMode.BackToFront, blendState: PlatformSpec.BlendState);

            SBatch.End();
        }

        /// <summary>
        /// Changes the render target itself; callers must set the next target afterwards.
        /// </summary>
        void DrawItemsBg()
        {
            base.GraphicsDevice.SetRenderTarget(RT2dItemsBg);
            base.GraphicsDevice.Clear(Color.Transparent);

            XnaHelper.DrawItemsBg(ref RT2dItemsBg, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, BorderThickness, ItemsBgColor, BorderColor, null);
        }

        void DrawListItems(bool clear = true)
        {
            if (clear) base.GraphicsDevice.Clear(Color.Transparent);

            for (int i = 0; i < LstTextItems.Count; i++)
            {
                DrawListItem(new Vector2(i * ItemSize.Width, 0), LstTextItems[i], (i == SelectedIndex || i == SelectingIndex) ? Color.Blue : Color.Brown, i, LstTextItems.Count);
            }
        }

        /// <summary>
        /// Draws one item at pos inside RT2dItems. Text is scaled so its measured line height
        /// equals ItemSize.Height * TextScaleHeightRatio. In TextAndIcon mode the icon is centred
        /// in the top 66% of the item (or the whole item when IsShowOnlyIcon is set) and the text
        /// in the bottom third.
        /// </summary>
        void DrawListItem(Vector2 pos, string content, Color color, int index, int count)
        {
            Vector2 calcContentSize = SharedClasses.LoaddedEffects.GetFont(ItemSize.Height * TextScaleHeightRatio).MeasureString(content);
            float contentFontSize = 0;
            float contentFontYScale = 0;

            Vector2 contentPos = Vector2.Zero;
            Vector2 contentYHalfScale = Vector2.Zero;

            float maxItemWidthSpace;

            if (SwitchMode == SwitchModes.TextAndIcon)
            {
                 SBatch.Begin(sortMode: SpriteSortMode.BackToFront, blendState: PlatformSpec.BlendState);

                Texture2D iconTexture2d = LstText2dIcons[index];

                float maxIconWidth = ItemSize.Width * MaxIconScale;
                float maxIconHeight = ItemSize.Height * MaxIconScale;

                float aspect = (float)iconTexture2d.Height / (float)iconTexture2d.Width;

                float fitWidth = 0; 

                // Fits the icon inside a box of MaxIconScale times the item size, keeping its
                // aspect ratio. For example, a 100x60 item gives a 50x30 box: a 64x32 icon gets
                // width 50 and scale 0.78, and a 32x64 icon gets width 30/2 = 15.
                if (iconTexture2d.Width > iconTexture2d.Height)
                {
                    fitWidth = maxIconWidth;
                    if (fitWidth * aspect > maxIconHeight)
                    {
                        fitWidth = (maxIconHeight / aspect);
                    }
                }
                else
                {
                    fitWidth = (maxIconHeight / aspect);

                    if (fitWidth > maxIconWidth)
                    {
                        fitWidth = maxIconWidth;
                    }
                }

                float fitScale = fitWidth / iconTexture2d.Width;

                Vector2 iconOrigin = new Vector2(iconTexture2d.Width / 2f, iconTexture2d.Height / 2f) ;

                SBatch.Draw(iconTexture2d, pos + new Vector2(ItemSizeOrigin.X - (iconOrigin.X * fitScale),  (ItemSize.Height * (IsShowOnlyIcon ? 1 : 0.66f) / 2)  - (iconOrigin.Y * fitScale)), null, Color.White, 0, Vector2.Zero, fitScale, SpriteEffects.None, 1);
                SBatch.End();
            }

            contentFontSize = ItemSize.Height * TextScaleHeightRatio;
            contentFontYScale = contentFontSize / calcContentSize.Y;

            contentYHalfScale = (calcContentSize * contentFontYScale) / 2;
            if (SwitchMode == SwitchModes.TextAndIcon)
            {
                contentPos = pos + new Vector2(ItemSizeOrigin.X - contentYHalfScale.X, ItemSize.Height - (ItemSize.Height * 0.33f / 2) - contentYHalfScale.Y);
            }
            else
            {
                contentPos = pos + new Vector2(ItemSizeOrigin.X - contentYHalfScale.X, ItemSize.Height - (ItemSizeOrigin.Y) - contentYHalfScale.Y);
            }



            // Fetches the font at the final size and measures again, so the scale matches the font
            // actually used for drawing.
            Font = SharedClasses.LoaddedEffects.GetFont(contentFontSize);
            calcContentSize = Font.MeasureString(content);
            contentFontYScale = contentFontSize / calcContentSize.Y;

            // Items at either end get a narrower text width than middle items: 90% against 100%
            // with icons, and 95% against 98% with text only.
            if (SwitchMode == SwitchModes.TextAndIcon)
            {
                if (index > 0 && index < count - 1)
                {
                    maxItemWidthSpace = ItemSize.Width; //for middle items
                }
                else
                {
                    maxItemWidthSpace = ItemSize.Width * 0.9f;
                }
            }
            else
            {
                if (index > 0 && index < count - 1)
                {
                    maxItemWidthSpace = ItemSize.Width * 0.98f; //for middle items
                }
                else
                {
                    maxItemWidthSpace = ItemSize.Width * 0.95f;
                }
            }
            // Drops two characters per pass until the text fits, then appends ".." and centres it
            // again; for example "Settings" becomes "Settin", then "Sett", then "Sett..". If no
            // pass fits, the shortened text is drawn without ".." at the position computed for the
            // full text.
            if (calcContentSize.X * contentFontYScale > maxItemWidthSpace)
            {
                for (int i = content.Length - 1; i > 0; i--)
                {
                    if (Font.MeasureString(content).X * contentFontYScale > maxItemWidthSpace)
                    {
                        content = content.Substring(0, Math.Max(0, content.Length - 2));
                    }
                    else
                    {
                        content += "..";
                        calcContentSize = Font.MeasureString(content);
                        if (SwitchMode == SwitchModes.TextAndIcon)
                        {
                            contentYHalfScale = (calcContentSize * contentFontYScale) / 2;
                            contentPos = pos + new Vector2((ItemSize.Width / 2) - contentYHalfScale.X, ItemSize.Height - (ItemSize.Height * 0.33f / 2) - contentYHalfScale.Y);
                        }
                        else
                        {
                            contentYHalfScale = (calcContentSize * contentFontYScale) / 2;
                            contentPos = pos + new Vector2((ItemSize.Width / 2) - contentYHalfScale.X, ItemSize.Height - (ItemSize.Height / 2) - contentYHalfScale.Y);
                        }
                        break;
                    }
                }
            }

            SBatch.Begin(sortMode: SpriteSortMode.BackToFront, blendState: PlatformSpec.BlendState);

            SBatch.DrawString(Font, content, contentPos,
                TextColor,
                0, Vector2.Zero, contentFontYScale, SpriteEffects.None, 1);

            SBatch.End();
        }
        /// <summary>
        /// Fills RT2dThumb with the stretched white pixel, shaded by the RoundedRectSmooth effect.
        /// Outside Both mode, the left side rounds within the first itemWidth of travel: with
        /// itemWidth 100 and Transform.X 25 the value is 0.75, capped at CornerRadius. The right
        /// side grows from 0 to 1 over the last itemWidth before MaxTransformX. In between, neither
        /// side curves and the effect is skipped. With two items, itemWidth is halved.
        /// </summary>
        void DrawSelectedItemIndicator()
        {
            float cornerRadiusVal = 0;
            Vector2 rightCurveV = Vector2.One;
            Vector2 leftCurveV = Vector2.One;

            float aspect = ItemSize.Width / ItemSize.Height;

            float itemWidth = ItemSize.Width;
            if (LstTextItems.Count == 2)
            {
                itemWidth /= 2;
            }

            if (RoundCornerMode == RoundCornerModes.Both)
            {
                cornerRadiusVal = CornerRadius;
            }
            else
            {
                cornerRadiusVal = 1 - (Transform.X / itemWidth);
                if (cornerRadiusVal <= 0)
                {
                    leftCurveV = Vector2.Zero;

                    if (Transform.X >= MaxTransformX - itemWidth)
                    {
                        cornerRadiusVal = (Transform.X - (MaxTransformX - itemWidth)) / (MaxTransformX - (MaxTransformX - itemWidth));
                        if (cornerRadiusVal > CornerRadius) cornerRadiusVal = CornerRadius;
                    }
                    else
                    {
                        rightCurveV = Vector2.Zero;
                    }
                }
                else
                {
                    if (cornerRadiusVal > CornerRadius) cornerRadiusVal = CornerRadius;
                    rightCurveV = Vector2.Zero;
                }
            }
            // When items are wider than tall, the radius is divided by width/height; for example
            // 0.5 on a 100x50 item becomes 0.25.
            cornerRadiusVal = ItemSize.Width < ItemSize.Height ? cornerRadiusVal : cornerRadiusVal / aspect;

            base.GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(sortMode: SpriteSortMode.BackToFront, blendState: PlatformSpec.BlendState);

            if (!rightCurveV.Equals(Vector2.Zero) || !leftCurveV.Equals(Vector2.Zero))
            {
                SharedClasses.LoaddedEffects.RoundedRectSmooth.Parameters["RoundAmount"].SetValue(cornerRadiusVal);
                SharedClasses.LoaddedEffects.RoundedRectSmooth.Parameters["Size"].SetValue(new Vector2(aspect, 1));
                SharedClasses.LoaddedEffects.RoundedRectSmooth.Parameters["LeftCorner"].SetValue(leftCurveV);
                SharedClasses.LoaddedEffects.RoundedRectSmooth.Parameters["RightCorner"].SetValue(rightCurveV);
                SharedClasses.LoaddedEffects.RoundedRectSmooth.CurrentTechnique.Passes[0].Apply();
            }

            SBatch.Draw(Text2dPoint, Vector2.Zero, null, Color.White, 0, Vector2.Zero, new Vector2(ItemSize.Width, ItemSize.Height), SpriteEffects.None, 0);

            SBatch.End();
        }

        /// <summary>
        /// GPU resources are released in Unload, not here.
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
        /// Removes every subscriber so that no handler stays referenced after Unload.
        /// </summary>
        void ClearAllDelegatesOfTheEventHandler()
        {
            if (ItemSelected != null)
            {
                foreach (Delegate d in ItemSelected.GetInvocationList())
                {
                    ItemSelected -= (EventHandler<ItemSelectedEventArgs>)d;
                }
            }
        }

        /// <summary>
        /// Raised by SelectNearItem and SetSelectedIndex with the new index and the previous one.
        /// </summary>
        public event EventHandler<ItemSelectedEventArgs> ItemSelected = null;

        /// <summary>
        /// True from press to release; lets a drag keep tracking outside ItemsRectf.
        /// </summary>
        public bool IsTouchCaptured { get; private set; } = false;

        /// <summary>
        /// Removes the component from Game.Components so it no longer updates or draws, then
        /// disposes its animations, render targets, textures and icons, and finally the component
        /// itself. It is called automatically when a dispose animation ends, and needs the
        /// TAnimation created in LoadContent.
        /// </summary>
        public void Unload()
        {
            base.Enabled = false;
            base.Visible = false;
            this.Game.Components.Remove(this);

            ClearAllDelegatesOfTheEventHandler();

            TAnimation.Unload();

            if (TransformAnimationComp != null) TransformAnimationComp.Unload();

            if (ScaleAnimationComp != null) ScaleAnimationComp.Unload();

            RT2dControl?.Dispose();
            RT2dControl = null;

            RT2dItems?.Dispose();
            RT2dItems = null;

            RT2dItemsBg?.Dispose();
            RT2dItemsBg = null;

            RT2dThumb?.Dispose();
            RT2dThumb = null;

            Text2dPoint?.Dispose();
            Text2dPoint = null;
            Text2dCorner?.Dispose();
            Text2dCorner = null;

            // Icons are disposed and removed from the end backwards, so removing one does not
            // shift the indices still to be visited.
            if (LstText2dIcons != null)
            {
                for (int i = LstText2dIcons.Count - 1; i >= 0; i--)
                {
                    LstText2dIcons[i]?.Dispose();
                    LstText2dIcons[i] = null;
                    LstText2dIcons.RemoveAt(i);
                }
            }

            base.Dispose();
        }


        /// <summary>
        /// Passes through to the base class; visibility changes have no extra handling here.
        /// </summary>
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
