/*
 * Shows a texture inside a rectangle as a pinch-zoomable, draggable view, with an optional
 * momentary before/after button that swaps the displayed texture for the original one. The image
 * is rendered into the private render target RT2dControl by UpdateLayout, and Draw only copies
 * that cached target to the screen, optionally through a component transform matrix and a circular
 * fade effect. Update advances the animations and reads the shared touch snapshot in
 * LoaddedEffects. HandleInput turns the touches into pan and zoom, and CheckDrawableArea then
 * clamps the position and sets a flag so the next Draw re-renders the cache. The fade-close and
 * component animations end in Unload, which removes the component and frees its GPU resources.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using System;
using XNAAnimation;

namespace XnaUI
{
    /// <summary>
    /// Rectangles passed to the constructors and to ReSize are in unscaled units and are multiplied
    /// by PlatformSpec.Scale. Padding, IsImageModified, IsAlwaysUseOrjScale, MinScaleMultiply and
    /// IsInitWithFadeAnimation are read in LoadContent, so set them before the component is loaded.
    /// </summary>
    public class UIImageView : DrawableGameComponent
    {
        /// <summary>
        /// Set by FadeCloseAnimation or a disposing matrix animation; once true, Update stops
        /// resizing and handling touches, and SetMatrixAnimation ignores further calls.
        /// </summary>
        public bool IsDisposing { get; private set; }
        SpriteBatch SBatch;
        UIButtonView BtnBeforeAfter;

        RenderTarget2D RT2dControl;
        Texture2D Text2dOrj;
        Texture2D Text2dResult;
        /// <summary>
        /// Texture passed to the fade effect's TextureTransform parameter while the fade animation
        /// runs.
        /// </summary>
        Texture2D Text2DFade;
        Texture2D Text2DPoint;
        /// <summary>
        /// Fade progress handed to the effect; FadeOpenAnimation drives it from 1 to 0 and
        /// FadeCloseAnimation from 0 to 1.
        /// </summary>
        float Fade = 1;
        public float MinScaleMultiply = 1;
        Effect EffFade;
        Vector2 Rectf_Location;
        Vector2 ItemsRectf_Location;
        /// <summary>
        /// Index of the last shared touch snapshot this view processed, compared against
        /// LoaddedEffects.TCollectionIndex so each snapshot is handled once.
        /// </summary>
        TouchCollection TCollection; int TCollectionIndex = -1;
        TouchLocation TouchLoc;
        TouchLocation PrevLoc;
        /// <summary>
        /// When true, the before view draws the original texture at its own fitted scale and
        /// position instead of the current zoom and pan.
        /// </summary>
        bool IsSourceSizeAndOrjSizeDifferent;
        bool IsBefore;

        Vector4Animation V4AnimationForResize;
        FloatAnimation FAnimationForFade;

        bool _IsDontTouch;
        /// <summary>
        /// Turning touch off also drops any capture in progress.
        /// </summary>
        public bool IsDontTouch { get { return _IsDontTouch; } set { _IsDontTouch = value; if (_IsDontTouch) { IsTouchCaptured = false; } } }
        public bool IsTouchCaptured { get; private set; }
        /// <summary>
        /// Outer rectangle in scaled pixels; ItemsRectf is the same rectangle shrunk by Padding and
        /// bounds touch hit-testing and pan clamping.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        public Margin Padding = new Margin();
        public Matrix MatrixComponentAnimation = Matrix.Identity;
        public bool IsDisposeSourceAfterUnload = false;
        public bool IsComponentAnimation;
        public bool IsInitWithFadeAnimation;
        public bool IsImageModified = true;
        public bool IsAlwaysUseOrjScale;
        public Color ControlBgColor = Color.White;
        public Color BgColor = Color.White;
        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }
        public float ScaleFactor { get; private set; }
        float MinScale;
        /// <summary>
        /// Multiplier over MinScale, not an absolute scale: with MinScale 0.5 and MaxScale 4 the
        /// pinch limit is 2.0.
        /// </summary>
        public float MaxScale;
        public float SpriteScale { get; private set; }
        public float SpriteScaleOrj { get; private set; }
        public float FadeAnimDuralation = 0.25f;
        Vector2 SpritePos; Vector2 SpritePosOrj;

        Vector2Animation TransformAnimationComp;
        FloatAnimation ScaleAnimationComp;
        bool IsHide; bool IsDispose;
        public bool IsUpdateLayoutInDraw { get; set; }
        /// <summary>
        /// Keeps separate result and original textures; the ref parameters are only read, so later
        /// reassignment of the caller's variables does not affect this view.
        /// </summary>
        public UIImageView(Game game, Rectanglef rect, ref Texture2D text2dOrj, ref Texture2D text2dResult) : base(game)
        {
            Rectf = rect.Scale(PlatformSpec.Scale);
            Text2dOrj = text2dOrj;
            Text2dResult = text2dResult;
        }
        /// <summary>
        /// Loads one texture and uses it as both result and original, so the before view shows the
        /// same image.
        /// </summary>
        public UIImageView(Game game, Rectanglef rect, string text2dPath) : base(game)
        {
            Rectf = rect.Scale(PlatformSpec.Scale);
            XnaHelper.LoadTexture(out Text2dResult, text2dPath);
            Text2dOrj = Text2dResult;
        }
        public UIImageView(Game game, Rectanglef rect, ref RenderTarget2D renderTarget2D) : base(game)
        {
            Rectf = rect.Scale(PlatformSpec.Scale);
            Text2dOrj = Text2dResult = renderTarget2D;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Needs a SpriteBatch registered in Game.Services before the component loads.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            // The render target is sized to the whole Rectf, so SpritePos is relative to Rectf's
            // top-left corner.
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height, RenderTargetUsage.DiscardContents);
            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice);
            Text2DPoint.SetData(new int[] { -1 });
            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice);
            Text2DFade.SetData(new int[] { 0 });
            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            // Compares sizes before UpdateImageScale, which fits only the result texture; the
            // original gets its own fit in SpriteScaleOrj and SpritePosOrj.
            IsSourceSizeAndOrjSizeDifferent = IsAlwaysUseOrjScale || (Text2dResult.Width != Text2dOrj.Width || Text2dResult.Height != Text2dOrj.Height);
            UpdateImageScale(new Sizef(Text2dResult.Width, Text2dResult.Height), Rectf);

            FAnimationForFade = new FloatAnimation();
            FAnimationForFade.Finished += FAnimationForFade_Finished;
            V4AnimationForResize = new Vector4Animation();

            if (IsImageModified)
            {
                // The button rectangle is built in unscaled units, converted back from ItemsRectf,
                // and placed in the top-right corner inset by ItemsMargin.
                Rectanglef rectf = ItemsRectf.Scale(1 / PlatformSpec.Scale);
                Rectanglef rect = new Rectanglef(rectf.X + rectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin), rectf.Y + PlatformSpec.ItemsMargin, PlatformSpec.BeforeAfterButtonSize, PlatformSpec.BeforeAfterButtonSize);
                // Momentary switch: pressing shows the original and releasing returns to the
                // result through the two capture handlers below.
                BtnBeforeAfter = new UIButtonView(Game, rect, SwitchModes.Momentary, "Content/ComponentIcons/BeforeAfter.png", null, ButtonContentModes.Image, "");
                BtnBeforeAfter.CornerRadius = 1;
                BtnBeforeAfter.BorderThickness = 1 * PlatformSpec.Scale;
                BtnBeforeAfter.TextScaleHeightRatio = 0.25f;
                BtnBeforeAfter.IconCenterIsCornerRadius = false;
                BtnBeforeAfter.BgColor = Color.Transparent;
                BtnBeforeAfter.TextColor = Color.White;
                BtnBeforeAfter.ItemsBgColor = PlatformSpec.UIItemsBgColor;
                BtnBeforeAfter.BorderColor = PlatformSpec.UIBorderColor;
                BtnBeforeAfter.ThumbColor = PlatformSpec.UIThumbColor;
                BtnBeforeAfter.Initialize();

                Game.Components.Add(BtnBeforeAfter);
                BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCaptureStarted;
                BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCaptureFinished;
                // Components draw in ascending DrawOrder, so the button is drawn after components
                // with a lower order.
                BtnBeforeAfter.DrawOrder = 600;
            }

            // Renders the initial image into the render target; Draw only copies that cache.
            UpdateLayout();
            if (IsInitWithFadeAnimation)
            {
                FadeOpenAnimation();
            }
            base.LoadContent();
        }
        /// <summary>
        /// Without animation, this recomputes both rectangles, recreates the render target and
        /// refits the image, so any zoom or pan is reset to the centred fit.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
        {
            if (animated == false)
            {
                Rectf = rectf.Scale(PlatformSpec.Scale); ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
                RT2dControl.Dispose(); RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height, RenderTargetUsage.DiscardContents);

                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;
                UpdateImageScale(new Sizef(Text2dResult.Width, Text2dResult.Height), Rectf);
                UpdateLayout();
                return;
            }
            // Starts the tween from the current rectangle in unscaled units; Update then calls
            // ReSize unanimated on every frame of the 0.5 second animation.
            var Rect = GetRectf();
            V4AnimationForResize.Init(new Vector4(Rect.X, Rect.Y, Rect.Width, Rect.Height), new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height), XNAAnimation.Linear.EaseNone, 0.5f);
        }
        public void FadeOpenAnimation()
        {

            Visible = true;
            Enabled = true;
            // Fade goes from 1 to 0; the Finished handler sees a value at or below 0.5 and does
            // not unload.
            FAnimationForFade.Init(1f, 0, XNAAnimation.Linear.EaseNone, FadeAnimDuralation);
        }
        public void FadeCloseAnimation()
        {
            Enabled = true;
            IsDisposing = true;
            // Marks the view as disposing at once, so touches and resizing stop during the fade,
            // and ends in Unload.
            FAnimationForFade.Init(0, 1f, XNAAnimation.Linear.EaseNone, FadeAnimDuralation);
        }
        private void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            // Distinguishes a finished close (Fade near 1) from a finished open (Fade near 0).
            if (Fade > 0.5f)
            {
                Unload();
            }
        }
        public Rectanglef GetRectf()
        {
            // Undoes the PlatformSpec.Scale multiplication applied in the constructors and ReSize.
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false, bool isFrover = false)
        {
            if (IsDisposing) { return; }
            // A disposing animation locks the view at once, so later calls are ignored until
            // Unload runs at the end of ComponentAnimation.
            if (isDispose) { IsDisposing = true; }

            Enabled = true;
            Visible = true;

            // Animation objects are created lazily, so Unload checks them for null.
            if (TransformAnimationComp == null) { TransformAnimationComp = new Vector2Animation(); }
            if (ScaleAnimationComp == null) { ScaleAnimationComp = new FloatAnimation(); }
            IsHide = isHide;
            IsDispose = isDispose;
            IsComponentAnimation = true;
            ScaleAnimationComp.Init(sFrom, sTo, sAnimFunc, duralation, false, isFrover, delay);
            TransformAnimationComp.Init(tFrom, tTo, tAnimFunc, duralation, false, isFrover, delay);
        }
        /// <summary>
        /// Rebuilds MatrixComponentAnimation from the running tweens each frame; when the
        /// translation tween has finished it applies the pending hide and dispose flags.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimationComp.IsAnimation)
            {
                // sc stays 0 when no scale tween is running, which selects the translation-only
                // matrix.
                float sc = 0;
                if (ScaleAnimationComp.IsAnimation)
                {
                    sc = ScaleAnimationComp.Update(gameTime);
                }
                if (sc != 0)
                {
                    Vector2 vec2 = TransformAnimationComp.Update(gameTime);
                    // Scales about the top-centre of Rectf and then offsets. For example, with
                    // Rectf at X 100, Y 50 and width 200, the pivot is (200, 50), so sc 0.5 moves
                    // (300, 50) to (250, 50) before the translation is added.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) * Matrix.CreateScale(new Vector3(sc, sc, 1)) * Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) * Matrix.CreateTranslation(new Vector3(vec2.X, vec2.Y, 0));
                }
                else
                {
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimationComp.Update(gameTime), 1));
                }
                return;
            }
            IsComponentAnimation = false;
            if (IsHide) { Enabled = false; Visible = false; }
            if (IsDispose) { Unload(); }
        }
        public override void Update(GameTime gameTime)
        {
            // Component and fade animations keep advancing while disposing, so the close
            // animations can finish and trigger Unload.
            if (IsComponentAnimation) { ComponentAnimation(gameTime); }
            if (FAnimationForFade.IsAnimation)
            {
                Fade = FAnimationForFade.Update(gameTime);
            }
            if (IsDisposing) { return; }

            if (V4AnimationForResize.IsAnimation)
            {
                Vector4 vec4 = V4AnimationForResize.Update(gameTime);
                // Each tween step goes through the unanimated ReSize, which recreates the render
                // target every frame.
                ReSize(new Rectanglef(vec4.X, vec4.Y, vec4.Z, vec4.W), false);
            }

            // Skips frames where the shared touch snapshot has not changed since this view last
            // handled one.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex) { TCollectionIndex = LoaddedEffects.TCollectionIndex; } else { return; }
            TCollection = LoaddedEffects.TCollection;
            // Touches are ignored when there are none, when touch is disabled, when the
            // before/after button holds the touch, or when the first touch starts outside
            // ItemsRectf and no capture is active.
            if (TCollection.Count == 0 || IsDontTouch || (IsImageModified && BtnBeforeAfter.IsTouchCaptured) || (!IsTouchCaptured && !ItemsRectf.Contains(TCollection[0].Position))) { return; }
            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();
            if (!IsDontTouch)
            {
                HandleInput();
            }
        }
        /// <summary>
        /// Counts touches in the Moved state: two moved touches with previous positions make a
        /// pinch, one makes a drag, and any other count leaves the image unchanged.
        /// </summary>
        private void HandleInput()
        {
            TouchCollection TCollection = LoaddedEffects.TCollection;

            TouchLocation prevLocation1, prevLocation2;
            Vector2 curPos1 = Vector2.Zero, curPos2 = Vector2.Zero;
            Vector2 curPosDelta1 = Vector2.Zero, curPosDelta2 = Vector2.Zero;
            bool performedPinchZoom = false;

            GestureType InProgress = GestureType.None;
            int numberOfTouchLocationStatePressed = 0;
            for (int i = 0; i < TCollection.Count; i++)
            {
                if (TCollection[i].State == TouchLocationState.Moved)
                {
                    ++numberOfTouchLocationStatePressed;
                }
            }
            if (numberOfTouchLocationStatePressed == 2)
            {
                bool bIsPositionYChanged1 = TCollection[0].TryGetPreviousLocation(out prevLocation1);
                bool bIsPositionYChanged2 = TCollection[1].TryGetPreviousLocation(out prevLocation2);

                if (bIsPositionYChanged1 && bIsPositionYChanged2)
                {
                    curPos1 = TCollection[0].Position;
                    curPos2 = TCollection[1].Position;
                    curPosDelta1 = curPos1 - prevLocation1.Position;
                    curPosDelta2 = curPos2 - prevLocation2.Position;
                    performedPinchZoom = true;
                    InProgress = GestureType.Pinch;
                }
            }
            else if (numberOfTouchLocationStatePressed == 1)
            {
                if (TCollection[0].TryGetPreviousLocation(out prevLocation1))
                {
                    curPos1 = TCollection[0].Position;
                    curPosDelta1 = curPos1 - prevLocation1.Position;
                    performedPinchZoom = true;
                    InProgress = GestureType.FreeDrag;
                }
            }

            if (performedPinchZoom)
            {
                switch (InProgress)
                {
                    case GestureType.FreeDrag:
                        // Dragging adds the finger's movement since the previous frame directly to
                        // the sprite's top-left position.
                        SpritePos += curPosDelta1;
                        break;
                    case GestureType.Pinch:
                        // Compute the distance moved for both touch points
                        Vector2 RelativePos = new Vector2(-Rectf.X, -Rectf.Y);
                        ScaleFactor = PinchZoom.GetScaleFactor(curPos1 + RelativePos, curPos2 + RelativePos, curPosDelta1, curPosDelta2);

                        // ensure that the image does not become too small or too large
                        if (SpriteScale * ScaleFactor < MinScale)
                        {
                            // Clamping sets the scale directly and resets the factor to 1, so the
                            // multiplication below leaves the clamped value in place and the
                            // translation uses no extra zoom.
                            SpriteScale = MinScale; ScaleFactor = 1;
                        }
                        else if (SpriteScale * ScaleFactor > MinScale * MaxScale)
                        {
                            SpriteScale = MinScale * MaxScale; ScaleFactor = 1;
                        }

                        // Computes how far the sprite must move so the zoom appears centred
                        // between the fingers, using the clamped factor.
                        Vector2 vTranslationDelta = PinchZoom.GetTranslationDelta(curPos1 + RelativePos, curPos2 + RelativePos, curPosDelta1, curPosDelta2, SpritePos, ScaleFactor);

                        // update the scale and translation of the image
                        SpriteScale *= ScaleFactor;
                        SpritePos += vTranslationDelta;

                        break;
                }
                // Runs after both drag and pinch, which also schedules the re-render.
                CheckDrawableArea();
            }
        }
        /// <summary>
        /// Applies these rules separately per axis. While the scaled image is no larger than the
        /// fit scale for that axis, it is kept fully inside ItemsRectf. Once it is larger, it may
        /// not expose a gap at either edge. For example, with a width of 400, an image width of 800
        /// and a scale of 0.75 (above 0.5), X = -250 gives a right edge of 350, so X moves by 50 to
        /// -200.
        /// </summary>
        private void CheckDrawableArea()
        {
            float oWidth = SpritePos.X + Text2dResult.Width * SpriteScale;
            if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (oWidth > ItemsRectf.Width && SpriteScale <= FullScreenScaleWidth)
            {
                SpritePos.X += ItemsRectf.Width - oWidth;
            }
            else if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X = 0;
            }
            else if (oWidth < ItemsRectf.Width && SpriteScale > FullScreenScaleWidth)
            {
                SpritePos.X += ItemsRectf.Width - oWidth;
            }

            float oHeight = SpritePos.Y + Text2dResult.Height * SpriteScale;
            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (oHeight > ItemsRectf.Height && SpriteScale <= FullScreenScaleHeight)
            {
                SpritePos.Y += ItemsRectf.Height - oHeight;
            }
            else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y = 0;
            }
            else if (oHeight < ItemsRectf.Height && SpriteScale > FullScreenScaleHeight)
            {
                SpritePos.Y += ItemsRectf.Height - oHeight;
            }
            // Defers the re-render to Draw, so several input changes in one frame cost one
            // UpdateLayout.
            IsUpdateLayoutInDraw = true;
        }
        /// <summary>
        /// Fits the image to the full rectangle rather than ItemsRectf and centres it. For example,
        /// a 400×300 rectangle and an 800×400 image give MinScale = min(0.5, 0.75) ×
        /// MinScaleMultiply = 0.5, scaled size 400×200 and SpritePos (0, 50).
        /// </summary>
        private void UpdateImageScale(Sizef imageSize, Rectanglef rectf)
        {
            float imgW = imageSize.Width;
            float imgH = imageSize.Height;
            float scrW = rectf.Width;
            float scrH = rectf.Height;

            // set the scale
            MinScale = Math.Min(rectf.Width / imgW, rectf.Height / imgH) * MinScaleMultiply;
            // The original texture gets its own fit and centring, used only in before mode when
            // its size differs or when IsAlwaysUseOrjScale is set.
            SpriteScaleOrj = Math.Min((float)scrW / Text2dOrj.Width, (float)scrH / Text2dOrj.Height);
            // Per-axis fit scales that CheckDrawableArea compares against to choose between
            // keeping the image inside the area and keeping it covering the area.
            FullScreenScaleWidth = (float)scrW / imgW;
            FullScreenScaleHeight = (float)scrH / imgH;
            FullScreenScaledWidth = MinScale * imgW;
            FullScreenScaledHeight = MinScale * imgH;
            SpriteScale = MinScale;
            SpritePos = new Vector2(((scrW - FullScreenScaledWidth) / 2f), ((scrH - FullScreenScaledHeight) / 2f));
            SpritePosOrj = new Vector2(((scrW - SpriteScaleOrj * Text2dOrj.Width) / 2f), ((scrH - SpriteScaleOrj * Text2dOrj.Height) / 2f));
        }
        private void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsBefore = false;
            IsUpdateLayoutInDraw = true;
        }

        private void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsBefore = true;
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Only allowed when result and original are the same texture; the old texture is disposed,
        /// so callers must not keep using it, and zoom and pan reset to the new fit.
        /// </summary>
        public void UpdateTexture(string text2dPath)
        {
            if (Text2dResult !=Text2dOrj)
            {
                throw new Exception("Text2dResult != Text2dOrj -> Only One Texture Required");
            }
            Text2dResult.Dispose(); Text2dResult = null;
            XnaHelper.LoadTexture(out Text2dResult, text2dPath);
            Text2dOrj = Text2dResult;
            UpdateImageScale(new Sizef(Text2dResult.Width, Text2dResult.Height), Rectf);
            UpdateLayout();
        }
        /// <summary>
        /// Same contract as the path overload, but adopts the given render target as both result
        /// and original.
        /// </summary>
        public void UpdateTexture(RenderTarget2D renderTarget2d)
        {
            if (Text2dResult != Text2dOrj)
            {
                throw new Exception("Text2dResult != Text2dOrj -> Only One Texture Required");
            }
            Text2dResult.Dispose(); Text2dResult = null;
            Text2dOrj = Text2dResult = renderTarget2d;
            UpdateImageScale(new Sizef(Text2dResult.Width, Text2dResult.Height), Rectf);
            UpdateLayout();
        }

        public override void Draw(GameTime gameTime)
        {
            // Checks Enabled rather than Visible, so a disabled view also stops drawing.
            if (!Enabled)
            {
                return;
            }
            if (IsUpdateLayoutInDraw)
            {
                IsUpdateLayoutInDraw = false;
                UpdateLayout();
            }

            if (IsComponentAnimation)
            {
                // The component matrix is applied only while a matrix animation runs; otherwise
                // the batch uses the identity transform.
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            }

            // The fade shader is applied only while the fade animation runs, with Fade as its
            // progress.
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
            }
            // Copies the cached render target at the unpadded position; the image itself was
            // already placed inside it by UpdateLayout.
            SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
            SBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Redraws the cache: it switches to RT2dControl, clears it to ControlBgColor, draws one
        /// texture, then restores the back buffer by setting the render target to null.
        /// </summary>
        public void UpdateLayout()
        {
            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            if (IsBefore)
            {
                // In before mode with equal sizes, the original is drawn with the current zoom and
                // pan, so both views line up.
                SBatch.Draw(Text2dOrj, IsSourceSizeAndOrjSizeDifferent ? SpritePosOrj : SpritePos, null, Color.White, 0, Vector2.Zero, IsSourceSizeAndOrjSizeDifferent ? SpriteScaleOrj : SpriteScale, SpriteEffects.None, 0);
            }
            else
            {
                SBatch.Draw(Text2dResult, SpritePos, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);
            }
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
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
        /// Final teardown, reached from the fade-close finish, from a disposing matrix animation or
        /// from a direct call: it removes the component from the game, releases the animations and
        /// the button, and disposes the GPU resources.
        /// </summary>
        public void Unload()
        {
            Enabled = false; Visible = false;
            Game.Components.Remove(this);

            FAnimationForFade.Unload();
            V4AnimationForResize.Unload();
            if (TransformAnimationComp != null) { TransformAnimationComp.Unload(); }
            if (ScaleAnimationComp != null) { ScaleAnimationComp.Unload(); }

            if (IsImageModified) { BtnBeforeAfter.Unload(); }

            RT2dControl.Dispose(); RT2dControl = null;
            Text2DPoint.Dispose(); Text2DPoint = null;
            // Source textures belong to the caller unless IsDisposeSourceAfterUnload is set.
            if (IsDisposeSourceAfterUnload)
            {
                Text2dResult.Dispose(); Text2dResult = null;
                if (Text2dResult != Text2dOrj)
                {
                    Text2dOrj.Dispose(); Text2dOrj = null;
                }
            }
            Text2DFade.Dispose(); Text2DFade = null;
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
