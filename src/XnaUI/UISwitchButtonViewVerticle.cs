/*
 * A vertical switch control drawn with XNA sprites: a column of equal-height items (text, or icon
 * and text) inside a padded rectangle, with a rounded thumb behind the committed item and another
 * behind the item being pressed. LoadContent and ReSize compute the layout and prerender the
 * background, item backgrounds, thumb and labels into render targets. Draw composites these each
 * frame and re-renders only the thumb when flagged. Update reads the shared touch collection from
 * LoaddedEffects once per new collection, captures a touch that starts inside the items area and
 * commits the pressed item on release, raising ItemSelected. SetMatrixAnimation drives an optional
 * scale and translate transform, after which the control can hide itself or call Unload, which
 * releases its textures and event handlers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using System;
using System.Collections.Generic;

namespace XnaUI
{
    /// <summary>
    /// As a DrawableGameComponent it gets LoadContent through the framework's Initialize, then
    /// Update and Draw each frame, so style and mode fields must be set before it is initialized
    /// because LoadContent reads them.
    /// </summary>
    public class UISwitchButtonViewVerticle : DrawableGameComponent
    {
        /// <summary>
        /// Fetched from the game services in LoadContent and shared with the rest of the game, so
        /// Unload does not dispose it.
        /// </summary>
        SpriteBatch SBatch;
        /// <summary>
        /// BorderThickness, CornerRadius, BgColor, BorderColor, ItemsBgColor and TextColor are
        /// baked into render targets in LoadContent and ReSize, so later changes show only after
        /// ReSize; CornerRadius is also read on every thumb re-render.
        /// </summary>
        public float BorderThickness;
        public float CornerRadius;
        public Color BgColor, BorderColor;
        public Color ItemsBgColor;
        /// <summary>
        /// Applied as a tint when the thumb is drawn, so a change shows on the next frame.
        /// </summary>
        public Color ThumbColor;
        public Color TextColor;
        /// <summary>
        /// Added to the already scaled Rectf without being scaled itself, to give ItemsRectf.
        /// </summary>
        public Margin Padding;
        /// <summary>
        /// RT2dControl holds the whole background, RT2dItems the labels, RT2dItemsBg the item
        /// backgrounds, and RT2dThumb one item-sized thumb that Draw places at up to two positions.
        /// </summary>
        RenderTarget2D RT2dControl, RT2dItems, RT2dItemsBg, RT2dThumb;
        /// <summary>
        /// Filled only in TextAndIcon mode, one texture per path, and indexed by item index in
        /// DrawListItem; it stays null in other modes.
        /// </summary>
        public List<Texture2D> LstText2dIcons { get; private set; }
        /// <summary>
        /// Text2dPoint is the one-pixel source stretched into every thumb; Text2dCorner is a square
        /// as tall as the items area whose size alone sets the hit area in GetSelectedIndex.
        /// </summary>
        Texture2D Text2dPoint, Text2dCorner;
        /// <summary>
        /// The thumb is scaled about the item centre by this factor, so 0.8 on a 190x58 item gives
        /// a 152x46.4 thumb with equal margins.
        /// </summary>
        public float ThumbScale;
        /// <summary>
        /// Label height as a fraction of item height; 0.3 on a 58-pixel item asks for 17.4-pixel
        /// text.
        /// </summary>
        public float TextScaleHeightRatio;
        /// <summary>
        /// Set by SetMatrixAnimation with isDispose and never cleared; once true, Update skips
        /// touch handling and further animation requests are ignored.
        /// </summary>
        public bool IsDisposing { get; private set; }
        bool _IsDontTouch;
        /// <summary>
        /// Setting this true also drops any capture, so a touch held while it was switched on
        /// cannot later commit a selection.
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

        /// <summary>
        /// Its Count divides the items height into equal rows, so layout depends on it at
        /// LoadContent and ReSize.
        /// </summary>
        public List<string> LstTextItems { get; private set; }
        /// <summary>
        /// Replaced for each label in DrawListItem by the font chosen for the requested text
        /// height.
        /// </summary>
        SpriteFont Font;
        /// <summary>
        /// Range of the thumb's Y offset inside the items area; the maximum is the top of the last
        /// row, e.g. 290 high with 5 items gives 58 per row and a maximum of 232.
        /// </summary>
        float MinTransformY, MaxTransformY;
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        public Sizef ItemSize { get; private set; }
        /// <summary>
        /// Offset of the committed thumb from ItemsRectf's location; only Y is ever non-zero.
        /// </summary>
        Vector2 Transform = Vector2.Zero;
        /// <summary>
        /// Offset of the thumb for the item under the finger while a touch is captured.
        /// </summary>
        Vector2 SelectingItemTransfom = Vector2.Zero;
        /// <summary>
        /// -1 means no item is being pressed, and Draw then skips the pressing thumb.
        /// </summary>
        int SelectingIndex = -1;

        /// <summary>
        /// -1 hides the committed thumb in Draw.
        /// </summary>
        public int SelectedIndex { get; private set; }
        /// <summary>
        /// Momentary mode: each release on the pressed item raises ItemSelected even if it repeats,
        /// SelectedIndex then returns to -1, and an off-target touch in BorderModes.All yields -1.
        /// </summary>
        public bool UnselectItemAfterMouseCaptureFinished;
        public RoundCornerModes RoundCornerMode;
        public SwitchModes SwitchMode;
        public BorderModes BorderMode;
        TouchCollection TCollection;
        float DragAnimationStepMinimum = 4f * PlatformSpec.Scale;
        bool IsTouchCaptured;
        /// <summary>
        /// Last seen value of LoaddedEffects.TCollectionIndex, so each published touch collection
        /// is processed once.
        /// </summary>
        int TCollectionIndex = -1;
        string status = "";
        List<string> LstText2dIconPath;
        /// <summary>
        /// Set when the thumb needs re-rendering; Draw consumes it before drawing.
        /// </summary>
        bool IsRenderThumb;
        Vector2 DragStartPos, DragEndPos;
        Vector2 FirstItemTransform;
        Vector2 LastItemTransform;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        /// <summary>
        /// Cached copies of Rectf's location, ItemsRectf's location and the item centre, refreshed
        /// by LoadContent and ReSize and used by Draw as positions and scale origin.
        /// </summary>
        Vector2 Rectf_Location;
        Vector2 ItemsRectf_Location;
        Vector2 ItemSizeOrigin;
        Vector2 ThumbScaleV;
        /// <summary>
        /// TouchLoc is the first touch of the current collection; PrevLoc receives its previous
        /// location when there is one.
        /// </summary>
        TouchLocation TouchLoc, PrevLoc;
        /// <summary>
        /// While IsComponentAnimation is true, Draw applies this matrix to the whole sprite batch.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;
        XNAAnimation.Vector2Animation TransformAnimationComp;
        XNAAnimation.FloatAnimation ScaleAnimationComp;
        /// <summary>
        /// What ComponentAnimation does once the translation animation ends: hide the component,
        /// unload it, or both.
        /// </summary>
        bool IsHide, IsDispose;
        /// <summary>
        /// Only scales the rectangle and keeps the lists by reference; GPU work waits for
        /// LoadContent. The icon paths are read only in TextAndIcon mode, and selectedIndex is not
        /// range-checked, with -1 starting with no thumb.
        /// </summary>
        public UISwitchButtonViewVerticle(Game game, Rectanglef rect, List<string> lstTextItems, List<string> lstText2dIconPath, int selectedIndex)
            : base(game)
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
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            // Insets the rectangle by Padding; Rectf at (10,20) sized 200x300 with padding 5 on
            // every side gives (15,25) sized 190x290.
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);
            // Each item is full width and an equal share of the height, e.g. 290 / 5 = 58.
            ItemSize = new Sizef(ItemsRectf.Width, (float)RT2dItems.Height / LstTextItems.Count);
            RT2dThumb = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height);
            Text2dCorner = XnaHelper.CreateTexture2d(GraphicsDevice, RT2dItems.Height, RT2dItems.Height);
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // Sets every bit of the single pixel; the Draw calls that use it stretch it into the
            // thumb quad.
            Text2dPoint.SetData(new[] { -1 });
            if (SwitchMode == SwitchModes.TextAndIcon)
            {
                LstText2dIcons = new List<Texture2D>();
                // One texture per path; DrawListItem indexes this list by item index, so it needs
                // an entry for every item.
                for (int i = 0; i < LstText2dIconPath.Count; i++)
                {
                    Texture2D text2d = null;
                    XnaHelper.LoadTexture(out text2d, LstText2dIconPath[i]);
                    LstText2dIcons.Add(text2d);
                }
            }
            // reference the min transform y
            MinTransformY = 0;
            // reference the max transform y
            MaxTransformY = ItemsRectf.Height - ItemSize.Height;
            // reference the selected index
            Transform = new Vector2(0, ItemSize.Height * SelectedIndex);
            // the center point between an item and a thumb
            Sizef sizef = new Sizef(ItemSize.Width * ThumbScale, ItemSize.Height * ThumbScale);
            FirstItemTransform = new Vector2(0, (ItemSize.Width - sizef.Width) / 2);
            LastItemTransform = new Vector2(0, -(ItemSize.Width - sizef.Width) / 2);
            // Draw reads these cached values every frame.
            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
            ItemSizeOrigin = new Vector2(ItemSize.Width / 2, ItemSize.Height / 2);
            ThumbScaleV = new Vector2(ThumbScale, ThumbScale);

            // Each Draw helper renders into whichever target is currently set, so the target is
            // switched before each call.
            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            GraphicsDevice.SetRenderTarget(null);
            DrawItemsBg();
            GraphicsDevice.SetRenderTarget(RT2dThumb);
            DrawSelectedItemIndicator();
            // Labels are rendered once here and again only by ReSize.
            GraphicsDevice.SetRenderTarget(RT2dItems);
            DrawListItems();
            GraphicsDevice.SetRenderTarget(null);
            base.LoadContent();
        }
        /// <summary>
        /// Rebuilds every size-dependent target for a new unscaled rectangle, keeps the committed
        /// thumb at the same relative height, and re-renders everything; Text2dPoint and the icons
        /// are reused.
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
            ItemSize = new Sizef(ItemsRectf.Width, (float)RT2dItems.Height / LstTextItems.Count);
            RT2dThumb.Dispose();
            RT2dThumb = null;
            RT2dThumb = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemSize.Width, (int)ItemSize.Height);
            Text2dCorner.Dispose();
            Text2dCorner = null;
            Text2dCorner = XnaHelper.CreateTexture2d(GraphicsDevice, RT2dItems.Height, RT2dItems.Height);
            // Relative position of the thumb in the old range, inverted on the next line; old max
            // 240 and Y 120 give 2, then 0.5, so a new max of 400 places it at 200. With Y at 0
            // the division gives infinity and the inversion gives 0, so a top thumb stays on top.
            float ratio = (MaxTransformY - MinTransformY) / (Transform.Y - MinTransformY);
            ratio = 1 / ratio;
            MinTransformY = 0;
            MaxTransformY = ItemsRectf.Height - ItemSize.Height;
            Transform = new Vector2(0, MinTransformY + (MaxTransformY - MinTransformY) * ratio);
            Sizef thumbSize = new Sizef(ItemSize.Width * ThumbScale, ItemSize.Height * ThumbScale);
            FirstItemTransform = new Vector2((ItemSize.Height - thumbSize.Height) / 2, 0);
            LastItemTransform = new Vector2(-FirstItemTransform.X / 2, 0);
            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
            ItemSizeOrigin = new Vector2(ItemSize.Width / 2, ItemSize.Height / 2);
            ThumbScaleV = new Vector2(ThumbScale, ThumbScale);

            // Same rendering sequence as LoadContent, this time with RT2dItemsBg set before
            // DrawItemsBg.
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
        /// Undoes PlatformSpec.Scale, returning the rectangle in the units passed to the
        /// constructor or ReSize.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }
        /// <summary>
        /// Starts paired scale and translation animations with the same duration and delay, and
        /// re-enables and shows the component. isHide hides it when they finish; isDispose unloads
        /// it then and marks it as disposing at once.
        /// </summary>
        public void SetMatrixAnimation(XNAAnimation.AnimationFunction sAnimFunc, XNAAnimation.AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (this.IsDisposing)
            {
                return;
            }
            if (isDispose)
            {
                this.IsDisposing = true;
            }
            base.Enabled = true;
            base.Visible = true;
            TransformAnimationComp = new XNAAnimation.Vector2Animation();
            ScaleAnimationComp = new XNAAnimation.FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;
            IsComponentAnimation = true;
            ScaleAnimationComp.Init(sFrom, sTo, sAnimFunc, duralation, delay: delay);
            TransformAnimationComp.Init(tFrom, tTo, tAnimFunc, duralation, delay: delay);
        }
        /// <summary>
        /// Runs while the translation animation is active; completion is judged by the translation
        /// alone, whatever the scale animation's state.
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
                // Zero means the scale animation has stopped or returned exactly 0, and the
                // translation-only branch is used.
                if (scale != 0)
                {
                    Vector2 value = TransformAnimationComp.Update(gameTime);
                    // Moves the top-centre of Rectf to the origin, scales, moves back, then
                    // offsets, so the control scales about its top edge midpoint: with Rectf
                    // (100,50,200x300) and scale 0.5, the point (100,50) maps to (150,50) before
                    // the offset.
                    MatrixComponentAnimation =
                        Matrix.CreateTranslation(new Vector3(-(Rectf.X + (Rectf.Width / 2)), -Rectf.Y, 0))
                        *
                        Matrix.CreateScale(new Vector3(scale, scale, 1))
                        *
                        Matrix.CreateTranslation(new Vector3(Rectf.X + (Rectf.Width / 2), Rectf.Y, 0))
                        *
                        Matrix.CreateTranslation(new Vector3(value.X, value.Y, 0));
                }
                else
                {
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimationComp.Update(gameTime), 1));
                }
            }
            else
            {
                // End of the animation: the matrix stops being used, then the component is hidden
                // and/or unloaded as requested.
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
        /// The animation step runs before the disposing check so an exit animation can finish;
        /// touch handling follows only when a new touch collection has arrived.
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
            // An unchanged counter means this collection was already handled, so the method
            // returns without reaching base.Update.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }
            TCollection = LoaddedEffects.TCollection;
            // Only the first touch is used. A captured touch is followed anywhere, so a release
            // outside the items area still finishes the press; an uncaptured one must start inside
            // ItemsRectf.
            if ((TCollection.Count > 0 && !IsDontTouch) && (IsTouchCaptured || (ItemsRectf.Contains(TCollection[0].Position))))
            {
                TouchLoc = TCollection[0];
                PrevLoc = new TouchLocation();

                // ============================ Touching ============================ (starts)
                bool flag_DragStarted = !TouchLoc.TryGetPreviousLocation(out PrevLoc);// Touch started

                // ============================ Drop ============================ (starts)
                bool flag_DragCompleted = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;
                // flag_DragCompleted was evaluated with the capture state from before DragStarted
                // runs.
                if (flag_DragStarted)
                {
                    DragStarted();
                }
                if (flag_DragCompleted)
                {
                    DragCompleted();
                }

                base.Update(gameTime);
            }
        }

        /// <summary>
        /// Captures the touch so later frames are handled outside ItemsRectf, and shows the
        /// pressing thumb on the item under the finger.
        /// </summary>
        void DragStarted()
        {
            DragStartPos = TouchLoc.Position;
            IsTouchCaptured = true;
            SelectNearItem();
        }
        /// <summary>
        /// Commits only when the release lands on the item that was pressed; pressing item 2 and
        /// releasing on item 3 raises nothing and leaves the committed thumb where it was. Normally
        /// the event fires only for a new item; in momentary mode it fires every time.
        /// </summary>
        void DragCompleted()
        {
            int index = GetSelectedIndex();
            if (SelectingIndex == index)
            {
                Transform = SelectingItemTransfom;
                if (SelectingIndex != SelectedIndex && !UnselectItemAfterMouseCaptureFinished)
                {
                    ButtonClicked(SelectingIndex);
                }
                else if (UnselectItemAfterMouseCaptureFinished)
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
        /// Puts the pressing thumb at the row's offset clamped to [MinTransformY, MaxTransformY],
        /// e.g. row 3 with 58-pixel rows gives 174, and an index of -1 clamps to 0. The thumb is
        /// re-rendered only when the offset changes.
        /// </summary>
        void SelectNearItem()
        {
            SelectingIndex = GetSelectedIndex();
            float transform = ItemSize.Height * SelectingIndex;
            if (SelectingItemTransfom.Y != transform)
            {
                SelectingItemTransfom.Y = transform;
                if (SelectingItemTransfom.Y > MaxTransformY)
                {
                    SelectingItemTransfom.Y = MaxTransformY;
                }
                if (SelectingItemTransfom.Y < MinTransformY)
                {
                    SelectingItemTransfom.Y = MinTransformY;
                }
                IsRenderThumb = true;
            }
        }
        /// <summary>
        /// Converts the touch into items-area coordinates and picks the row by ceiling minus one: y
        /// 130 with 58-pixel rows gives ceil(2.24) - 1 = 2, y exactly 116 gives row 1, and y 0
        /// gives -1, later clamped to 0.
        /// </summary>
        int GetSelectedIndex()
        {
            Vector2 touchLoc = new Vector2(TouchLoc.Position.X - Rectf.X - Padding.Left, TouchLoc.Position.Y - Rectf.Y - Padding.Top);
            float index = (float)Math.Ceiling(touchLoc.Y / ItemSize.Height) - 1;
            // The hit area is Text2dCorner's size, starting at x 0 and centred vertically on the
            // row; a touch outside it keeps the current selection, or yields -1 in momentary mode,
            // and skips clamping.
            if (BorderMode == BorderModes.All)
            {
                Rectanglef rectf = new Rectanglef(0, index * ItemSize.Height + ItemSize.Height / 2 - Text2dCorner.Height / 2f,
                    Text2dCorner.Width, Text2dCorner.Height);
                if (!rectf.Contains(touchLoc))
                {
                    if (UnselectItemAfterMouseCaptureFinished)
                    {
                        return -1;
                    }
                    return SelectedIndex;
                }
            }
            // Touches above or below the items map to the first or last item.
            if (index < 0)
            {
                index = 0;
            }
            else if (index > LstTextItems.Count - 1)
            {
                index = LstTextItems.Count - 1;
            }
            return (int)index;
        }
        /// <summary>
        /// Programmatic selection: it moves the committed thumb directly, raises no event and does
        /// not range-check; an unchanged index does nothing.
        /// </summary>
        public void SetSelectedIndex(int selectingIndex)
        {
            if (SelectedIndex != selectingIndex)
            {
                Transform.Y = MinTransformY + ItemSize.Height * selectingIndex;
                SelectedIndex = selectingIndex;
                IsRenderThumb = true;
            }
        }
        /// <summary>
        /// Raises ItemSelected with the index; with no subscribers nothing happens.
        /// </summary>
        void ButtonClicked(int index)
        {
            if (ItemSelected != null)
            {
                ItemSelected(this, new ItemSelectedEventArgs() { Index = index });
            }
        }
        /// <summary>
        /// Returns when disabled. A pending thumb re-render happens before Begin, so the batch
        /// below draws to the back buffer.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!base.Enabled)
            {
                return;
            }
            if (IsRenderThumb)
            {
                IsRenderThumb = false;
                GraphicsDevice.SetRenderTarget(RT2dThumb);
                DrawSelectedItemIndicator();
                GraphicsDevice.SetRenderTarget(null);
            }
            if (IsComponentAnimation)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, transformMatrix: MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            }
            // Layering order: the background, then the committed thumb, then the pressing thumb,
            // then the item backgrounds and labels on top.
            SBatch.Draw(RT2dControl, Rectf_Location, Color.White);//Main Background
            Vector2 v = Vector2.Zero;
            if (SelectedIndex != -1 && !IsRenderThumb)
            {
                // The position and origin are both offset by the item centre, so ThumbScale
                // shrinks the thumb about the centre of its row.
                SBatch.Draw(RT2dThumb, ItemsRectf_Location - v + Transform + ItemSizeOrigin, null, ThumbColor, 0, ItemSizeOrigin, new Vector2(ThumbScale, ThumbScale), SpriteEffects.None, 0);
            }

            // During a press both thumbs can show, one on the committed item and one on the
            // pressed item.
            if (SelectingIndex != -1 && !IsRenderThumb)
            {
                SBatch.Draw(RT2dThumb, ItemsRectf_Location - v + SelectingItemTransfom + ItemSizeOrigin, null, ThumbColor, 0, ItemSizeOrigin, new Vector2(ThumbScale, ThumbScale), SpriteEffects.None, 0);//Selecting Item Border&Background
            }

            SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Color.White);//ItemsBg
            SBatch.Draw(RT2dItems, ItemsRectf_Location, Color.White);//Items
            SBatch.End();
            base.Draw(gameTime);
        }
        /// <summary>
        /// Fills the current target with BgColor; the batch draws nothing.
        /// </summary>
        void DrawBg()
        {
            GraphicsDevice.Clear(BgColor);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.End();
        }
        /// <summary>
        /// BorderModes.All builds one panel across the whole items area through XnaHelper. Other
        /// modes build a square panel as wide as the items area and stamp it once per row, centred
        /// on the row, then dispose the scratch target.
        /// </summary>
        void DrawItemsBg()
        {
            if (BorderMode == BorderModes.All)
            {
                GraphicsDevice.Clear(Color.Transparent);
                XnaHelper.DrawItemsBg(ref RT2dItemsBg, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, BorderThickness, ItemsBgColor, BorderColor);
                GraphicsDevice.SetRenderTarget(null);
            }
            else
            {
                RenderTarget2D rt2d = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Width);
                XnaHelper.DrawItemsBg(ref rt2d, ItemsRectf.Width, ItemsRectf.Width, CornerRadius, BorderThickness, ItemsBgColor, BorderColor);
                GraphicsDevice.SetRenderTarget(RT2dItemsBg);
                GraphicsDevice.Clear(Color.Transparent);
                for (int index = 0; index < LstTextItems.Count; index++)
                {
                    // Centres the square on the row: row 2 with 58-pixel rows and a width of 190
                    // gives y = 116 + 29 - 95 = 50.
                    Vector2 rectf_Location = new Vector2(0, index * ItemSize.Height + ItemSize.Height / 2 - ItemsRectf.Width / 2);
                    SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                    SBatch.Draw(rt2d, rectf_Location, Color.White);
                    SBatch.End();
                }
                rt2d.Dispose();
                rt2d = null;
                GraphicsDevice.SetRenderTarget(null);
            }
        }
        /// <summary>
        /// Draws each label at the top of its row; callers can pass false to draw over existing
        /// content.
        /// </summary>
        void DrawListItems(bool clear = true)
        {
            if (clear)
            {
                GraphicsDevice.Clear(Color.Transparent);
            }
            for (int index = 0; index < LstTextItems.Count; index++)
            {
                DrawListItem(new Vector2(0, index * ItemSize.Height), LstTextItems[index], index == SelectedIndex || index == SelectingIndex ? Color.Blue : Color.Brown, index, LstTextItems.Count);
            }
        }
        /// <summary>
        /// Fits the icon inside half the item's width and half its height while keeping its aspect
        /// ratio: a 100x50 icon in a 190x58 item first targets width 95, whose height 47.5 exceeds
        /// 29, so it uses width 58 and scale 0.58, drawing 58x29.
        /// </summary>
        void DrawListItem(Vector2 pos, string content, Color color, int index, int count)
        {
            if (SwitchMode == SwitchModes.TextAndIcon)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                Texture2D tmpIcon = LstText2dIcons[index];
                float maxWidth = ItemSize.Width * 0.5f;
                float maxHeight = ItemSize.Height * 0.5f;
                float ratio = tmpIcon.Height / (float)tmpIcon.Width;
                float newScaleTarget = 0;
                if (tmpIcon.Width > tmpIcon.Height)
                {
                    newScaleTarget = maxWidth;
                    if (newScaleTarget * ratio > maxHeight)
                    {
                        newScaleTarget = maxHeight / ratio;
                    }
                }
                else
                {
                    newScaleTarget = maxHeight / ratio;
                    if (newScaleTarget > maxWidth)
                    {
                        newScaleTarget = maxWidth;
                    }
                }
                float iconScale = newScaleTarget / tmpIcon.Width;
                // Places the icon's centre at 33% of the row height, leaving the bottom third for
                // text, or at mid-row when the label is empty.
                float flag_Place = 0.66f;
                if (content == "")
                {
                    flag_Place = 1;
                }
                Vector2 shakeVar = new Vector2(tmpIcon.Width / 2f, tmpIcon.Height / 2f);
                SBatch.Draw(tmpIcon, pos + new Vector2(ItemSize.Width / 2 - shakeVar.X * iconScale,
                    ItemSize.Height * (flag_Place) / 2 - shakeVar.Y * iconScale), null, Color.White, 0, Vector2.Zero, iconScale, SpriteEffects.None, 1);
                SBatch.End();
            }
            // The Font9 measurement gives the scale and the centred position. In TextAndIcon mode
            // the text centre sits at 83.5% of the row height, otherwise at mid-row.
            Vector2 tmpContentMeasure = LoaddedEffects.Font9.MeasureString(content);
            float newSize_Text = 0;
            float scale_Text = 0;
            Vector2 txtpos = Vector2.Zero, tmpMove_Text = Vector2.Zero, halftxt = Vector2.Zero;
            if (SwitchMode == SwitchModes.TextAndIcon)
            {
                newSize_Text = ItemSize.Height * TextScaleHeightRatio;
                scale_Text = newSize_Text / tmpContentMeasure.Y;
                halftxt = tmpContentMeasure * scale_Text / 2;
                txtpos = pos + new Vector2(ItemSize.Width / 2 - halftxt.X, ItemSize.Height - (ItemSize.Height * 0.33f) / 2 - halftxt.Y);
            }
            else
            {
                newSize_Text = ItemSize.Height * TextScaleHeightRatio;
                scale_Text = newSize_Text / tmpContentMeasure.Y;
                halftxt = tmpContentMeasure * scale_Text / 2;
                txtpos = pos + new Vector2(ItemSize.Width / 2 - halftxt.X, ItemSize.Height - ItemSize.Height / 2 - halftxt.Y);
            }
            // The font is chosen for the wanted pixel height and measured again, so the final
            // scale makes its measured height equal newSize_Text.
            Font = LoaddedEffects.GetFont(newSize_Text);
            tmpContentMeasure = Font.MeasureString(content);
            scale_Text = newSize_Text / tmpContentMeasure.Y;

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.DrawString(Font, content, txtpos, TextColor, 0, Vector2.Zero, scale_Text, SpriteEffects.None, 1);
            SBatch.End();
        }
        /// <summary>
        /// Renders the thumb shape into the current target by stretching the one-pixel texture
        /// under the RoundedRectSmooth effect.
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
                // In BorderModes.All the thumb is a square as wide as the item, centred vertically
                // on the row, with the effect's default size and corner flags.
                SBatch.Draw(Text2dPoint, new Vector2(0, (ItemSize.Height / 2) - (ItemsRectf.Width / 2)), null, Color.White, 0, Vector2.Zero, new Vector2(ItemSize.Width, ItemSize.Width), SpriteEffects.None, 0);
                SBatch.End();
            }
            else
            {
                // Corner rounding uses the committed Transform, not the pressing offset. In the
                // top row the radius falls from 1 at Y 0 to 0 one item lower, e.g. 0.5 at Y 29
                // with 58-pixel rows, capped at CornerRadius.
                float boolradius = 0;
                Vector2 leftCorner = Vector2.One;
                Vector2 rightCorner = Vector2.One;
                float ratio = ((ItemSize.Width) / ItemSize.Height);
                if (RoundCornerMode == RoundCornerModes.Both)
                {
                    boolradius = CornerRadius;
                }
                else
                {
                    boolradius = 1 - (Transform.Y / ItemSize.Height);
                    if (boolradius <= 0)
                    {
                        leftCorner.X = 0;
                        rightCorner.X = 0;
                        // In the last half item before MaxTransformY the radius rises from 0 to 1
                        // over half an item height: with rows of 58 and a maximum of 232, Y 217.5
                        // gives 0.5. Rows in between get every corner component zeroed.
                        if (Transform.Y >= MaxTransformY - (ItemSize.Height / 2))
                        {
                            boolradius = (Transform.Y - (MaxTransformY - (ItemSize.Height / 2))) / (MaxTransformY - (MaxTransformY - (ItemSize.Height / 2)));
                            if (boolradius > CornerRadius)
                            {
                                boolradius = CornerRadius;
                            }
                        }
                        else
                        {
                            leftCorner.Y = 0;
                            rightCorner.Y = 0;
                        }
                    }
                    else
                    {
                        if (boolradius > CornerRadius)
                        {
                            boolradius = CornerRadius;
                        }
                        rightCorner.Y = 0;
                        leftCorner.Y = 0;
                    }
                }
                // Size is passed as (width/height, 1), so for items wider than tall the radius is
                // divided by that ratio, e.g. 190/58 ≈ 3.28.
                boolradius = ItemSize.Width < ItemSize.Height ? boolradius : boolradius / ratio;
                GraphicsDevice.Clear(Color.Transparent);
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                // The effect is applied only when some corner component is set; otherwise the
                // thumb is a plain filled rectangle.
                if (leftCorner != Vector2.Zero || rightCorner != Vector2.Zero)
                {
                    LoaddedEffects.RoundedRectSmooth.Parameters["RoundAmount"].SetValue(boolradius);
                    LoaddedEffects.RoundedRectSmooth.Parameters["Size"].SetValue(new Vector2(ratio, 1));
                    LoaddedEffects.RoundedRectSmooth.Parameters["LeftCorner"].SetValue(leftCorner);
                    LoaddedEffects.RoundedRectSmooth.Parameters["RightCorner"].SetValue(rightCorner);
                    LoaddedEffects.RoundedRectSmooth.CurrentTechnique.Passes[0].Apply();
                }
                SBatch.Draw(Text2dPoint, Vector2.Zero, null, Color.White, 0, Vector2.Zero, new Vector2(ItemSize.Width, ItemSize.Height), SpriteEffects.None, 0);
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
        /// Removes every subscribed handler so the event holds no references after Unload.
        /// </summary>
        void ClearAllDelegatesOfTheEventHandler()
        {
            if (ItemSelected != null)
            {
                foreach (EventHandler<ItemSelectedEventArgs> wr in ItemSelected.GetInvocationList())
                {
                    ItemSelected -= wr;
                }
            }
        }
        /// <summary>
        /// Disables and hides the component, removes it from Game.Components, drops the handlers,
        /// stops the animations and disposes each texture it created, then disposes itself.
        /// Afterwards its targets are null, so it must not be drawn, resized or unloaded again.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);
            ClearAllDelegatesOfTheEventHandler();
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
                // Walks backwards so RemoveAt never shifts an entry that has not been visited yet.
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
