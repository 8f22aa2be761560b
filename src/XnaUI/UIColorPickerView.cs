/*
 * A touch-driven color picker that maps a 2D position inside a padded inner area to the saturation
 * and value of an HSV color whose hue comes from Hue. LoadContent sizes the render targets and
 * turns Value into a thumb offset, and Update then reads the shared touch snapshot from
 * LoaddedEffects and moves that offset. A first tap away from the thumb animates the thumb to the
 * finger, and later frames add finger deltas to it. Each move recomputes Value and SelectedColor.
 * Draw regenerates the gradient through a shader when Hue changes and draws a preview tinted with
 * SelectedColor while a touch is captured. A separate scale/translate animation can end by hiding
 * the component or calling Unload.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using System;
using XNAAnimation;

namespace XnaUI
{
    public class UIColorPickerView : DrawableGameComponent
    {
        public bool IsDisposing { get; private set; } = false;
        SpriteBatch SBatch;
        RenderTarget2D RT2dControl;
        RenderTarget2D RT2dItemsBg;
        RenderTarget2D RT2dSelectedColor;
        Texture2D Text2dPoint;
        Texture2D Text2dThumb;
        Texture2D Text2dThumbPreview;
        Effect EffColorPickerGradient;
        Effect EffHsbToRgb;
        Vector2 Transform = Vector2.Zero;
        TouchCollection TCollection;
        TouchLocation TouchLoc;
        TouchLocation PrevLoc;
        Rectanglef ItemsRectfForDrag;
        Vector2 Rectf_Location;
        Vector2 ItemsRectf_Location;
        public float MaxDuralation;
        public float ThumbWidth;
        public float ThumbPreviewWidth;
        float DragAnimationStepMinimum = 4 * PlatformSpec.Scale;
        Vector2 ThumbOrigin;
        Vector2 ThumbPreviewOrigin;
        public Margin Padding;
        public Vector2 ThumbPreviewTransformB;
        Vector2 ThumbPreviewTransform;
        Sizef ThumbSize;
        Sizef ThumbPreviewSize;
        Vector2 ThumbPreviewScale;
        Vector2 ThumbScaleV;
        float ThumbScale;
        /// <summary>
        /// Backs IsDontTouch; setting it true drops any capture unless the thumb is positioned from
        /// outside, and TouchCaptureFinished is not raised in that case.
        /// </summary>
        private bool _IsDontTouch = false;
        public bool IsDontTouch
        {
            get { return _IsDontTouch; }
            set
            {
                _IsDontTouch = value;
                if (_IsDontTouch && !IsReadColorFromOutSide)
                {
                    IsTouchCaptured = false;
                }
            }
        }
        public bool IsHideThumbOnTouch = false;
        public bool IsTouchCaptured { get; private set; }
        Vector2Animation TransformAnimation;
        Vector2Animation ThumbPreviewAnimation;
        FloatAnimation ScaleAnimation;
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        public bool IsCalcValueInAnimation = false;
        public Color SelectedColor { get; private set; }
        public Vector2 Value { get; private set; }
        float ThumbPreviewAnimationScale;
        Vector2 MinTransform;
        Vector2 MaxTransform;
        public string ThumbFile;
        public string ThumbPreviewFile;
        public Color ThumbColor;
        public Color BgColor;
        Vector2 DragStartPos;
        Vector2 DragEndPos;
        public event EventHandler TouchCaptureStarted;
        public event EventHandler TouchCaptureFinished;
        public bool ApplyShaderItemsBg = true;
        /// <summary>
        /// Backs Hue, a fraction that GetSelectedColor multiplies by 360 to get degrees; the setter
        /// flags the gradient for a redraw on the next Draw.
        /// </summary>
        float hue;
        public float Hue
        {
            get => hue;
            set
            {
                hue = value;
                ApplyShaderItemsBg = true;
            }
        }
        public UIColorPickerView(Game game, Rectanglef rect, Vector2 value) : base(game)
        {
            // Rect arrives in unscaled units and is stored scaled by PlatformSpec.Scale; GetRectf
            // divides the scale back out.
            Rectf = rect.Scale(PlatformSpec.Scale);
            Value = value;
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            TransformAnimation = new Vector2Animation();
            ThumbPreviewAnimation = new Vector2Animation();
            ScaleAnimation = new FloatAnimation();
            TransformAnimation.Finished += TransformAnimation_Finished;
            EffColorPickerGradient = LoaddedEffects.ColorPickerGradient;
            EffHsbToRgb = LoaddedEffects.HsbToRgb;
            // The inner area is the outer rect minus padding, e.g. Rectf (0,0,300,200) with 10 on
            // each side gives (10,10,280,180); thumb offsets are relative to its top-left corner.
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);
            RT2dSelectedColor = XnaHelper.CreateRenderTarget(GraphicsDevice, 1, 1);
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // The public fields Padding, ThumbFile, ThumbPreviewFile, ThumbWidth,
            // ThumbPreviewWidth, BgColor and ThumbPreviewTransformB are read below, so they must
            // be set before the component loads; ThumbColor is overwritten here regardless.
            Text2dPoint.SetData(new int[] { -1 });//white
            XnaHelper.LoadTexture(out Text2dThumb, ThumbFile, true, false, false, false, true);
            XnaHelper.LoadTexture(out Text2dThumbPreview, ThumbPreviewFile, true, false, false, false, true);
            // Uniform scale that makes the thumb's drawn height equal ThumbWidth; ThumbSize keeps
            // the texture's aspect ratio.
            ThumbScale = ThumbWidth / Text2dThumb.Height;//width of thumb = height of thumb
            ThumbSize = new Sizef(Text2dThumb.Width * ThumbScale, Text2dThumb.Height * ThumbScale);
            // The preview is scaled separately on each axis, so it is always drawn as a
            // ThumbPreviewWidth square.
            ThumbPreviewScale = new Vector2(ThumbPreviewWidth / Text2dThumbPreview.Width, ThumbPreviewWidth / Text2dThumbPreview.Height);//width of thumb = height of thumb
            ThumbPreviewSize = new Sizef(Text2dThumbPreview.Width * ThumbPreviewScale.X, Text2dThumbPreview.Height * ThumbPreviewScale.Y);
            MinTransform = Vector2.Zero;
            MaxTransform = new Vector2(ItemsRectf.Width, ItemsRectf.Height);
            Transform = new Vector2(MinTransform.X, MinTransform.Y);
            Vector2 size = new Vector2(MaxTransform.X - MinTransform.X, MaxTransform.Y - MinTransform.Y);
            // Value maps linearly into the inner area with Y flipped, so Value.Y = 1 is the top
            // edge: a 200x100 area and Value (0.25, 0.8) give Transform (50, 20).
            Transform = new Vector2(MinTransform.X + size.X * Value.X, MinTransform.Y + size.Y * (1 - Value.Y));
            ThumbPreviewTransform = Transform + ThumbPreviewTransformB;
            // The drag hit area starts half a scaled thumb width left of the inner area and is two
            // scaled thumb widths wider, e.g. ThumbScale 0.5 and a 40-pixel texture shift it 10
            // left and widen it by 40.
            ItemsRectfForDrag = new Rectanglef(ItemsRectf.X - ThumbScale * Text2dThumb.Width / 2, ItemsRectf.Y, ItemsRectf.Width + ThumbScale * Text2dThumb.Width * 2, ItemsRectf.Height);
            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
            ThumbOrigin = new Vector2(Text2dThumb.Width / 2f, Text2dThumb.Height / 2f);
            ThumbPreviewOrigin = new Vector2(Text2dThumbPreview.Width / 2f, Text2dThumbPreview.Height / 2f);
            ThumbColor = Color.FromNonPremultiplied(105, 160, 214, 128);
            ThumbScaleV = new Vector2(ThumbScale, ThumbScale);
            // Only the plain background is rendered here; the gradient target stays empty until
            // the first Draw, because ApplyShaderItemsBg starts true.
            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            GraphicsDevice.SetRenderTarget(null);
            base.LoadContent();
        }
        /// <summary>
        /// Relies on ThumbScale and the thumb texture from LoadContent, so it can only run after
        /// loading. Both targets are rebuilt at the new size and Transform is recomputed from the
        /// current Value.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            RT2dItemsBg.Dispose();
            RT2dItemsBg = null;
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);
            MinTransform = Vector2.Zero;
            MaxTransform = new Vector2(ItemsRectf.Width, ItemsRectf.Height);
            Vector2 size = new Vector2(MaxTransform.X - MinTransform.X, MaxTransform.Y - MinTransform.Y);
            Transform = new Vector2(MinTransform.X + size.X * Value.X, MinTransform.Y + size.Y * (1 - Value.Y));
            ThumbPreviewTransform = Transform + ThumbPreviewTransformB;
            ItemsRectfForDrag = new Rectanglef(ItemsRectf.X - ThumbScale * Text2dThumb.Width / 2, ItemsRectf.Y, ItemsRectf.Width + ThumbScale * Text2dThumb.Width * 2, ItemsRectf.Height);
            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
            // Unlike LoadContent, the gradient is re-rendered right away, because the new target
            // would otherwise stay blank until Hue changes.
            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            GraphicsDevice.SetRenderTarget(RT2dItemsBg);
            ApplyShader();
            GraphicsDevice.SetRenderTarget(null);
        }
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        //component animation
        public Matrix MatrixComponentAnimation;
        Vector2Animation TransformAnimationComp;
        FloatAnimation ScaleAnimationComp;
        bool IsHide;
        bool IsDispose;
        public bool IsComponentAnimation = false;
        /// <summary>
        /// Ignored once a disposing animation has begun. Enabled and Visible are forced on so
        /// Update and Draw drive the animation, and fresh animation objects are created on every
        /// call. With isDispose the component stops handling touches immediately and unloads itself
        /// when the animation ends.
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
            TransformAnimationComp = new Vector2Animation();
            ScaleAnimationComp = new FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;
            IsComponentAnimation = true;
            ScaleAnimationComp.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimationComp.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }
        /// <summary>
        /// Runs each frame while IsComponentAnimation is set and rebuilds MatrixComponentAnimation
        /// from the scale and translation animations; Draw passes that matrix to SpriteBatch.Begin.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimationComp.IsAnimation)
            {
                float scale = 0f;
                if (ScaleAnimationComp.IsAnimation)
                {
                    scale = ScaleAnimationComp.Update(gameTime);
                }

                // A scale of 0 means the scale animation is not running, so only the translation
                // branch below is used.
                if (scale != 0f)
                {
                    Vector2 transform = TransformAnimationComp.Update(gameTime);
                    // Scales about the top-centre of the control, then adds the animated offset:
                    // for Rectf X 100, Y 50 and width 200 the pivot is (200, 50).
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + (Rectf.Width / 2f)), -Rectf.Y, 0f)) *   //center the obj
                    Matrix.CreateScale(new Vector3(scale, scale, 1f)) * //scale it
                    Matrix.CreateTranslation(new Vector3(Rectf.X + (Rectf.Width / 2f), Rectf.Y, 0f)) *  //set the origin
                    Matrix.CreateTranslation(new Vector3(transform.X, transform.Y, 0)); //move it to position
                }
                else
                {
                    Vector2 transform = TransformAnimationComp.Update(gameTime);
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(transform, 1f));
                }
            }
            else
            {
                // Both component animations share one duration and delay, so the translation
                // finishing marks the end; hide and dispose are applied only then.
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

        public override void Update(GameTime gameTime)
        {
            // The component animation advances before the IsDisposing check, so a hide-and-dispose
            // animation keeps playing after touch handling has stopped.
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }
            if (IsDisposing)
            {
                return;
            }
            if (TransformAnimation.IsAnimation)
            {
                Transform = TransformAnimation.Update(gameTime);
                if (IsCalcValueInAnimation)
                {
                    CalcValue();
                }
            }

            if (ThumbPreviewAnimation.IsAnimation)
            {
                ThumbPreviewTransform = ThumbPreviewAnimation.Update(gameTime);
            }

            if (ScaleAnimation.IsAnimation)
            {
                ThumbPreviewAnimationScale = ScaleAnimation.Update(gameTime);
            }

            // LoaddedEffects publishes one touch snapshot per index, so each snapshot is handled
            // once. The thumb animations above still advance on every frame.
            if (LoaddedEffects.TCollectionIndex != TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }

            TCollection = LoaddedEffects.TCollection;
            // Before a capture, only a first touch point inside the widened drag area is accepted;
            // once captured, the finger is followed anywhere until release.
            if (TCollection.Count == 0 || IsDontTouch || (!IsTouchCaptured && !ItemsRectfForDrag.Contains(TCollection[0].Position)))
                return;
            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();

            // Touch position relative to the inner area's top-left corner, in the same space as
            // Transform.
            Vector2 pos_inControl = new Vector2(TouchLoc.Position.X - Rectf.X - Padding.Left, TouchLoc.Position.Y - Rectf.Y - Padding.Top);

            // Hit box for grabbing the thumb, centred horizontally on Transform.X and one scaled
            // thumb in size, measured from the top of the inner area.
            Rectanglef ThumbRectf = new Rectanglef(Transform.X - Text2dThumb.Width * ThumbScale / 2, 0, ThumbSize.Width, ThumbSize.Height);
            bool IsThumbRectfContainsCurrentPos = false;
            if (!IsTouchCaptured && ThumbRectf.Contains(pos_inControl))
            {
                IsThumbRectfContainsCurrentPos = true;
            }
            // TryGetPreviousLocation returns false for a touch with no earlier location, which is
            // how a new press is detected.
            bool IsFirstTouch = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
            if (IsFirstTouch && !IsThumbRectfContainsCurrentPos)
            {
                //first touch and it is on control not on indicator,so indicator immediately be moved to that point 
                SetTransformAnimated(pos_inControl);
                IsTouchCaptured = true;
                TouchCaptureStarted?.Invoke(this, null);
                //thumb preview animate
                var From = Vector2.Zero;
                var To = ThumbPreviewTransformB;
                // The preview slides from the thumb centre to its ThumbPreviewTransformB offset
                // and grows from 0 to full size over half the thumb animation time.
                ThumbPreviewAnimation.Init(From, To, Quadratic.EaseOut, MaxDuralation / 2, false, false, 0);
                ScaleAnimation.Init(0f, 1f, Quadratic.EaseOut, MaxDuralation / 2, false, false, 0);//thumb preview scale animate
            }
            // Holds on every later frame of a captured touch, so Drag runs once per snapshot and
            // applies one step of finger movement each time.
            bool IsDragStarted = !IsFirstTouch && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == TouchLocationState.Moved);
            bool IsDragCompleted = (TouchLoc.State == TouchLocationState.Released && IsTouchCaptured);

            if (IsFirstTouch && IsThumbRectfContainsCurrentPos)
            {
                DragStarted();
            }
            if (IsDragStarted)//if the user starts darging the hsvthumb
            {
                // If the tap animation is still running, it is stopped and the thumb jumps to the
                // finger, so later deltas apply from the finger position instead of fighting the
                // animation.
                if (TransformAnimation.IsAnimation)
                {
                    TransformAnimation.Stop();
                    Transform = pos_inControl;
                    CalcValue();
                }
                Drag();
            }
            if (IsDragCompleted)//finish darging
            {
                DragCompleted();
            }
            base.Update(gameTime);
        }
        int TCollectionIndex = -1;

        /// <summary>
        /// Ensures Value and SelectedColor match the final position even when
        /// IsCalcValueInAnimation is false.
        /// </summary>
        private void TransformAnimation_Finished(object sender, EventArgs e)
        {
            CalcValue();
        }
        /// <summary>
        /// When set, Draw places the thumb at ThumbOutsidePos instead of the touch-derived
        /// position, and IsDontTouch no longer clears the capture.
        /// </summary>
        public bool IsReadColorFromOutSide = false;
        public Vector2 ThumbOutsidePos = Vector2.Zero;
        void DragStarted()
        {
            DragStartPos = TouchLoc.Position;
            IsTouchCaptured = true;
            TouchCaptureStarted?.Invoke(this, null);
        }
        void Drag()
        {
            SelectNearItem();
        }
        /// <summary>
        /// The event is raised before the capture flag clears, and the release frame's movement is
        /// still applied afterwards.
        /// </summary>
        void DragCompleted()
        {
            TouchCaptureFinished?.Invoke(this, null);
            IsTouchCaptured = false;
            DragEndPos = TouchLoc.Position;
            SelectNearItem();
        }

        /// <summary>
        /// Moves the thumb by the finger's movement since the previous snapshot instead of jumping
        /// to the finger, then clamps each axis to the inner area.
        /// </summary>
        void SelectNearItem()
        {
            Vector2 pos_inControl = new Vector2(TouchLoc.Position.X - Rectf.X - Padding.Left, TouchLoc.Position.Y - Rectf.Y - Padding.Top);

            Transform.X += TouchLoc.Position.X - PrevLoc.Position.X;
            Transform.Y += TouchLoc.Position.Y - PrevLoc.Position.Y;

            if (Transform.X >= MaxTransform.X)
                Transform.X = MaxTransform.X;
            if (Transform.X <= MinTransform.X)
                Transform.X = MinTransform.X;
            if (Transform.Y >= MaxTransform.Y)
                Transform.Y = MaxTransform.Y;
            if (Transform.Y <= MinTransform.Y)
                Transform.Y = MinTransform.Y;

            CalcValue();
        }

        /// <summary>
        /// The animation receives the inner-area bounds as well as its endpoints.
        /// </summary>
        void SetTransformAnimated(Vector2 transform)
        {
            var from = Transform;
            var to = transform;
            TransformAnimation.Init(from, to, MinTransform, MaxTransform, Quadratic.EaseOut, MaxDuralation, false, false);
        }

        /// <summary>
        /// Maps value linearly into the inner area without flipping Y, e.g. (0.5, 0.25) in a
        /// 200x100 area targets (100, 25), and animates from the current thumb position.
        /// </summary>
        public void SetValueAnimated(Vector2 value)
        {
            Vector2 size = new Vector2(MaxTransform.X - MinTransform.X, MaxTransform.Y - MinTransform.Y);
            Vector2 transform = new Vector2(MinTransform.X + size.X * value.X, MinTransform.Y + size.Y * value.Y);

            var from = Transform;
            var to = transform;
            TransformAnimation.Init(from, to, MinTransform, MaxTransform, Quadratic.EaseOut, MaxDuralation, false, false);
        }

        public override void Draw(GameTime gameTime)
        {
            // Only Enabled is checked here, so a hidden but enabled component still draws unless
            // the game skips invisible components.
            if (!Enabled)
            {
                return;
            }
            // The gradient is re-rendered only when flagged by the Hue setter or at first draw.
            // CalcValue then refreshes SelectedColor for the new hue at the same position.
            if (ApplyShaderItemsBg)
            {
                ApplyShaderItemsBg = false;
                GraphicsDevice.SetRenderTarget(RT2dItemsBg);
                ApplyShader();
                GraphicsDevice.SetRenderTarget(null);
                CalcValue();
            }
            if (IsComponentAnimation)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            }
            // Both layers come from cached render targets; only the thumb and preview are drawn
            // live each frame.
            SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
            SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Color.White);
            Vector2 thumbPos;
            if(IsReadColorFromOutSide)
            {
                thumbPos = ThumbOutsidePos;
            }
            else
            {
                thumbPos = ItemsRectf_Location + Transform;
            }
            // While a touch is captured, the preview is drawn offset from the thumb, tinted with
            // SelectedColor and scaled by the animated factor. With outside positioning, the thumb
            // can be drawn both at ThumbOutsidePos and at the touch position.
            if (IsTouchCaptured)
            {
                SBatch.Draw(Text2dThumbPreview, thumbPos + ThumbPreviewTransform, null, SelectedColor, 0, ThumbPreviewOrigin, ThumbPreviewScale * ThumbPreviewAnimationScale, SpriteEffects.None, 1);
                if (!IsHideThumbOnTouch)
                {
                    SBatch.Draw(Text2dThumb, thumbPos, null, Color.White, 0, ThumbOrigin, ThumbScaleV, SpriteEffects.None, 1);
                    SBatch.Draw(Text2dThumb, ItemsRectf_Location + Transform, null, Color.White, 0, ThumbOrigin, ThumbScaleV, SpriteEffects.None, 1);
                }
            }
            else
            {
                SBatch.Draw(Text2dThumb, thumbPos, null, Color.White, 0, ThumbOrigin, ThumbScaleV, SpriteEffects.None, 1);
            }
            SBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Fills whichever render target is currently set with BgColor; the caller must set and
        /// reset that target.
        /// </summary>
        private void DrawBg()
        {
            GraphicsDevice.Clear(BgColor);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.End();
        }
        private void ApplyShader()
        {
            // In Immediate mode the pass applied after Begin stays active for the following draw,
            // so the gradient shader runs over every pixel of the stretched 1x1 white texture.
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            EffColorPickerGradient.Parameters["hue"].SetValue(Hue);
            EffColorPickerGradient.CurrentTechnique.Passes[0].Apply();
            // The 1x1 white texture is scaled to the target's pixel size so it covers the whole
            // inner area.
            SBatch.Draw(Text2dPoint, Vector2.Zero, null, Color.White, 0f, Vector2.Zero, new Vector2(RT2dItemsBg.Width, RT2dItemsBg.Height), SpriteEffects.None, 0f);
            SBatch.End();
        }
        /// <summary>
        /// Inverts the Value-to-Transform mapping. For a 200x100 area and Transform (50, 20), ratio
        /// is (4, 5), giving Value (0.25, 0.8). Transform X or Y of 0 gives an infinite float
        /// ratio, and its reciprocal is 0.
        /// </summary>
        private void CalcValue()
        {
            // Positions are rounded to three decimals before the division, so tiny floating-point
            // drift near an edge does not change the result.
            Vector2 ratio = new Vector2((MaxTransform.X - MinTransform.X) / ((float)Math.Round(Transform.X, 3) - (float)Math.Round(MinTransform.X, 3)), (MaxTransform.Y - MinTransform.Y) / ((float)Math.Round(Transform.Y, 3) - (float)Math.Round(MinTransform.Y, 3)));
            Value = new Vector2(1f / ratio.X, 1f - (1f / ratio.Y));
            GetSelectedColor();
        }
        private void GetSelectedColor()
        {
            // Hue is stored as a fraction and scaled to degrees; Value.X supplies saturation and
            // Value.Y brightness.
            SelectedColor = Extensions.ColorFromHSV(Hue * 360, Value.X, Value.Y);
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
        /// Removes every subscriber from both events, so the unloaded component keeps no references
        /// to its listeners.
        /// </summary>
        void ClearAllDelegatesOfTheEventHandler()
        {
            if (TouchCaptureStarted != null)
            {
                foreach (EventHandler d in TouchCaptureStarted.GetInvocationList())
                {
                    TouchCaptureStarted -= d;
                }
            }
            if (TouchCaptureFinished != null)
            {
                foreach (EventHandler d in TouchCaptureFinished.GetInvocationList())
                {
                    TouchCaptureFinished -= d;
                }
            }
        }
        /// <summary>
        /// Removes the component from the game, detaches listeners, unloads all animations and
        /// disposes every texture and render target. The fields are then set to null, so a second
        /// call would throw on the first Dispose.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);

            ClearAllDelegatesOfTheEventHandler();
            if (TransformAnimation != null)
            {
                TransformAnimation.Unload();
            }
            ThumbPreviewAnimation.Unload();
            if (ScaleAnimation != null)
            {
                ScaleAnimation.Unload();
            }
            //component animation
            if (TransformAnimationComp != null)
            {
                TransformAnimationComp.Unload();
            }
            if (ScaleAnimationComp != null)
            {
                ScaleAnimationComp.Unload();
            }
            if (TransformAnimation != null)
            {
                TransformAnimation.Unload();
            }
            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dItemsBg.Dispose();
            RT2dItemsBg = null;
            RT2dSelectedColor.Dispose();
            RT2dSelectedColor = null;
            Text2dPoint.Dispose();
            Text2dPoint = null;
            Text2dThumb.Dispose();
            Text2dThumb = null;
            Text2dThumbPreview.Dispose();
            Text2dThumbPreview = null;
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
