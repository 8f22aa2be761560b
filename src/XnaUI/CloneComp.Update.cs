/*
 * Runs the clone editor's per-frame work: slider and switch handlers, the component's
 * scale-and-move animation, and the Update loop that reads the shared touch collection to paint
 * strokes and build the clone patch. Update first advances the component animation and the fade.
 * It stops there while disposing. It then polls the sliders and only goes on to touch handling
 * when LoaddedEffects.TCollectionIndex has changed since the last frame. Press, move and release
 * are tracked across frames through IsTouchCaptured and IsMultiTouchStarted. Releasing the first
 * clone-paint stroke turns its bounds into a patch, with freshly sized render targets. Changes
 * that alter the picture raise IsUpdateLayoutInDraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using XNAAnimation;

namespace XnaUI
{
    public partial class CloneComp : DrawableGameComponent
    {
        /// <summary>
        /// Ends a brightness drag by clearing the flags the drag set, then recomputes clip and
        /// blend. In seamless mode only the Source stage is refreshed, as for contrast, while
        /// feather refreshes the Blur stage instead.
        /// </summary>
        private void SliderBrightness_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsColorAdjustment = false;
            IsDrawBrightness = false;

            if (CloneMode == CloneModes.Normal)
            {
                UpdateClipAndBlendForNormalClone();
            }
            else
            {
                UpdateClipAndBlendForSeamlessClone(UpdateSeamlessBlendModes.Source);
            }
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// While the contrast slider is held, a colour adjustment is marked as in progress and
        /// contrast is chosen as the value to draw; the Finished handler below clears both flags.
        /// </summary>
        private void SliderContrast_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsColorAdjustment = true;
            IsDrawContrast = true;
        }

        private void SliderContrast_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsColorAdjustment = false;
            IsDrawContrast = false;

            // The same recompute as for brightness: a normal clone rebuilds clip and blend, while
            // a seamless clone only redoes the Source stage.
            if (CloneMode == CloneModes.Normal)
            {
                UpdateClipAndBlendForNormalClone();
            }
            else
            {
                UpdateClipAndBlendForSeamlessClone(UpdateSeamlessBlendModes.Source);
            }
            IsUpdateLayoutInDraw = true;
        }

        private void SliderFeather_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsColorAdjustment = true;
            IsDrawFeather = true;
        }

        /// <summary>
        /// Feather changes the mask's softness, so in seamless mode the Blur stage is rebuilt
        /// rather than the Source stage.
        /// </summary>
        private void SliderFeather_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsColorAdjustment = false;
            IsDrawFeather = false;

            if (CloneMode == CloneModes.Normal)
            {
                UpdateClipAndBlendForNormalClone();
            }
            else
            {
                UpdateClipAndBlendForSeamlessClone(UpdateSeamlessBlendModes.Blur);
            }
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Copies the slider value and pushes it to both paint views. The two brushes always share
        /// one size, but the eraser uses HardnessValue and the clone view uses
        /// HardnessValueForClone, so their hardness can differ.
        /// </summary>
        private void SliderBrushSizeChanged()
        {
            BrushSizeValue = SliderBrushSize.Value;
            PaintViewEraser.UpdateBrush(HardnessValue, BrushSizeValue);
            PaintViewClone.UpdateBrush(HardnessValueForClone, BrushSizeValue);
        }

        /// <summary>
        /// Switch indices: 0 moves, 1 paints the clone mask, and 2 erases. SwitchFuncButtonIndex
        /// still holds the previous index here, so leaving the eraser commits its strokes into the
        /// source through UpdateSourceForEraser and wipes the eraser view to white, which applies
        /// each eraser stroke once.
        /// </summary>
        private void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            if (SwitchFuncButtonIndex == 2 && e.Index != 2)
            {
                UpdateSourceForEraser();
                PaintViewEraser.Clear(Color.White);
            }

            switch (e.Index)
            {
                case 0:
                    PaintMode = PaintModes.Move;
                    break;

                case 1:
                    // Entering clone paint starts from an empty, transparent mask with a white
                    // additive brush at the full clone alpha.
                    PaintViewClone.Clear(Color.Transparent);
                    PaintMode = PaintModes.Paint;
                    BrushColor = Color.White;
                    PaintViewClone.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValueForClone, BrushModes.Add);
                    break;

                case 2:
                    // Eraser mode gives the clone view a black Remove brush at the eraser alpha.
                    // Strokes themselves are routed to a view by SwitchFuncButtonIndex in Update,
                    // not by PaintMode.
                    BrushColor = Color.Black;
                    PaintViewClone.SetBrushColor(BrushColor.R, BrushColor.G, BrushColor.B, BrushAlphaValueForEraser, BrushModes.Remove);
                    PaintMode = PaintModes.Eraser;
                    break;

            }
            SwitchFuncButtonIndex = e.Index;
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Returns the editor to its starting state. It ends a demo, clears the result and both
        /// masks, and drops the patch; the IsCloneStarted setter hides the clone controls when the
        /// value changes to false. It then puts the brush slider back to its start position and
        /// hides the before/after button.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
                IsDemoFinished = true;
            ClearResult();
            PaintViewEraser.Clear(Color.White);
            PaintViewClone.Clear(Color.Transparent);

            IsCloneStarted = false;
            IsUpdateLayoutInDraw = true;
            // The slider is normalized so that 1 is the largest brush; minSize is the smallest
            // brush as a fraction of the largest, and the start value lies BrushSizeStartValue of
            // the way from minSize to 1. For example, if the ratio is 0.1, then 0.1 + 0.9 × 0.2 =
            // 0.28.
            float value = GetBrushSize(MaxBrushSizeRatio);
            float minSize = GetBrushSize(MinBrushSizeRatio) / value;
            float startValue = minSize + (1 - minSize) * BrushSizeStartValue;
            SliderBrushSize.SelectValue(startValue, true);

            BtnBeforeAfter.Visible = false;
            BtnBeforeAfter.Enabled = false;
        }

        /// <summary>
        /// Throws away the result and unhooks itself before the close animation starts, so a second
        /// click during the animation cannot run this again.
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            ClearResult();
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }

        /// <summary>
        /// Commits pending eraser strokes into the source before closing; Cancel does not do this.
        /// </summary>
        private void OkButton_Clicked(object sender, EventArgs e)
        {
            UpdateSourceForEraser();
            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
        }

        /// <summary>
        /// Starts matching scale and translation animations with the same duration and delay, and
        /// makes the component enabled and visible so the animation can be seen. Once a call has
        /// asked for disposal, later calls return at once. isHide and isDispose are acted on only
        /// when the translation finishes, in ComponentAnimation.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (this.IsDisposing)
                return;

            if (isDispose)
                this.IsDisposing = true;

            this.Enabled = true;
            this.Visible = true;
            this.TransformAnimation = new Vector2Animation();
            this.ScaleAnimation = new FloatAnimation();
            this.IsHide = isHide;
            this.IsDispose = isDispose;
            this.IsComponentAnimation = true;
            this.ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            this.TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }

        /// <summary>
        /// Rebuilds MatrixComponentAnimation every frame while the translation runs. Scaling pivots
        /// on the top-centre of Rectf: that point is moved to the origin, scaled, moved back and
        /// then offset by the translation. For example, with X = 100 and Width = 200, the pivot is
        /// x = 200 on the top edge. A scale of 0, which includes a finished scale animation, uses
        /// translation alone.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (this.TransformAnimation.IsAnimation)
            {
                float scale = 0;
                if (this.ScaleAnimation.IsAnimation)
                {
                    scale = this.ScaleAnimation.Update(gameTime);
                }

                if (scale != 0)
                {
                    Vector2 trans = this.TransformAnimation.Update(gameTime);
                    this.MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(this.Rectf.X + this.Rectf.Width / 2), -this.Rectf.Y, 0)) *
                                                    Matrix.CreateScale(new Vector3(scale, scale, 1)) *
                                                    Matrix.CreateTranslation(new Vector3(this.Rectf.X + this.Rectf.Width / 2, this.Rectf.Y, 0)) *
                                                    Matrix.CreateTranslation(new Vector3(trans.X, trans.Y, 0));
                }
                else
                {
                    this.MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(this.TransformAnimation.Update(gameTime), 1)); 
                }
            }
            else
            {
                // The translation is done, so the animation flag is cleared and the deferred hide
                // and unload requests are carried out.
                this.IsComponentAnimation = false;
                if (this.IsHide)
                {
                    this.Enabled = false;
                    this.Visible = false;
                }

                if (this.IsDispose)
                {
                    this.Unload();
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            // The component animation and the fade advance before the IsDisposing check, so a
            // closing animation keeps playing while the component is being disposed.
            if (this.IsComponentAnimation)
            {
                this.ComponentAnimation(gameTime);
            }

            if (this.FAnimationForFade.IsAnimation)
            {
                this.Fade = this.FAnimationForFade.Update(gameTime);
            }

            if (this.IsDisposing)
                return;

            if (this.V4AnimationForResize.IsAnimation)
            {
                Vector4 v4 = this.V4AnimationForResize.Update(gameTime);
                this.ReSize(new Rectanglef(v4.X, v4.Y, v4.Z, v4.W), false);
            }

            // The paint views are manually updated; they signal a changed texture through these
            // flags, which are consumed here and turned into a layout refresh.
            if (PaintViewEraser.IsTex2dPaintChangedForManuallyUpdate)
            {
                PaintViewEraser.IsTex2dPaintChangedForManuallyUpdate = false;
                IsUpdateLayoutInDraw = true;
            }
            if (PaintViewClone.IsTex2dPaintChangedForManuallyUpdate)
            {
                PaintViewClone.IsTex2dPaintChangedForManuallyUpdate = false;
                IsUpdateLayoutInDraw = true;
            }

            // The brush cursor is rebuilt only when it is shown and one of the views reports a
            // brush-size change.
            if (IsShowBrushCursor)
            {
                if (PaintViewEraser.IsBrushSizeChanged || PaintViewClone.IsBrushSizeChanged)
                {
                    CreateBrushCursor();
                }
            }

            // Each slider is polled only while it is touched or animating, and its change handler
            // runs only when the value really differs from the stored one, so idle frames do
            // nothing.
            if (SliderBrushSize.IsTouchCaptured || SliderBrushSize.TAnimation.IsAnimation)
            {
                if (this.BrushSizeValue != SliderBrushSize.Value)
                    SliderBrushSizeChanged();
            }

            if (SliderOpacity.IsTouchCaptured || SliderOpacity.TAnimation.IsAnimation)
            {
                if (this.OpacityValue != SliderOpacity.Value)
                    SliderOpacityChanged();
            }

            if (SliderFeather.IsTouchCaptured || SliderFeather.TAnimation.IsAnimation)
            {
                if (this.FeatherValue != SliderFeather.Value)
                    SliderFeatherChanged();
            }

            if (SliderBrightness.IsTouchCaptured || SliderBrightness.TAnimation.IsAnimation)
            {
                if (this.BrightnessValue != SliderBrightness.Value)
                    SliderBrightnessChanged();
            }

            if (SliderContrast.IsTouchCaptured || SliderContrast.TAnimation.IsAnimation)
            {
                if (this.ContrastValue != SliderContrast.Value)
                    SliderContrastChanged();
            }

            // The shared touch snapshot is processed once per new index; if the index hasn't moved
            // since the last frame, touch handling is skipped.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }

            TCollection = LoaddedEffects.TCollection;

            // With no touches, capture and multi-touch both end. More than one touch sets
            // multi-touch, which then stays set through later single-touch frames until the count
            // reaches zero.
            if (TCollection.Count == 0)
            {
                IsTouchCaptured = false;
                IsMultiTouchStarted = false;
            }
            else
            if (TCollection.Count > 1)
            {
                IsMultiTouchStarted = true;
            }

            // Touches are ignored when there are none, when input is blocked, or when a button
            // holds the touch. A new touch outside the image area is also ignored, but once a
            // touch is captured, it keeps being followed outside that area.
            if ((TCollection.Count == 0) ||
                IsDontTouch ||
                BtnFlipH.IsTouchCaptured ||
                BtnFlipV.IsTouchCaptured ||
                BtnBeforeAfter.IsTouchCaptured ||
                BtnHideOutLine.IsTouchCaptured ||
                (!IsTouchCaptured && (!ImageBgRectf.Contains(TCollection[0].Position))))
                return;

            // Only the first touch is used; PrevLoc is reset before TryGetPreviousLocation fills
            // it.
            this.TouchLoc = TCollection[0];
            this.PrevLoc = new TouchLocation();
            this.IsTouchInsade = true;

            #region Declarations

            // TryGetPreviousLocation fails for a touch with no earlier location, so
            // IsDragComplated marks a fresh press. IsDragStarted marks the release of a captured
            // touch. IsDragMoved marks a continuing captured touch whose previous state was
            // Pressed or Moved.
            bool IsDragComplated = !this.TouchLoc.TryGetPreviousLocation(out PrevLoc);
            bool IsDragStarted = (this.TouchLoc.State == TouchLocationState.Released) && IsTouchCaptured;
            bool IsDragMoved = !IsDragComplated && !IsDragStarted && IsTouchCaptured && ((this.PrevLoc.State == TouchLocationState.Pressed) || (this.PrevLoc.State == TouchLocationState.Moved));

            #endregion

            // With a patch on screen, a single-finger press records the patch's starting transform
            // and picks a corner handle through DragStarted.
            if (this.IsCloneStarted && !IsMultiTouchStarted)
            {
                if (IsDragComplated)
                {
                    this.IsCheckDistance = true;
                    this.DragStarted();
                }
            }

            //MOUSE TOUCH COMPLETE
            if (IsDragComplated)
            {
                // A press hides the before/after and outline buttons and captures the touch.
                if (!BtnBeforeAfter.IsTouchCaptured)
                {
                    BtnBeforeAfter.Visible = false; BtnBeforeAfter.Enabled = false;
                    BtnHideOutLine.Visible = false; BtnHideOutLine.Enabled = false;
                }
                IsTouchCaptured = true;
            } 

            //MOUSE TOUCH FREE
            if (IsDragStarted)
            {
                // On release the buttons come back: both when a patch exists, and only
                // before/after when the image has already been modified.
                if (IsCloneStarted)
                {
                    BtnHideOutLine.Visible = true; BtnHideOutLine.Enabled = true;
                    BtnBeforeAfter.Visible = true; BtnBeforeAfter.Enabled = true;
                }
                else
                {
                    if (IsImageModified)
                    {
                        BtnBeforeAfter.Visible = true; BtnBeforeAfter.Enabled = true;
                    }
                }

                // Releasing the first single-finger stroke in clone-paint mode turns its bounds
                // into a patch. MinPos and MaxPos are compared below against the source texture
                // size.
                if (!IsMultiTouchStarted && !IsCloneStarted && (SwitchFuncButtonIndex == 1))
                {//FIRST TOUCH
                    // The bounds are widened by half the brush width, converted by PaintViewScale,
                    // so the box covers the stroke's outer edge.
                    float halfBrushWidth = this.BrushCursorSize.Width * PaintViewScale / 2;
                    Vector2 offset = new Vector2(halfBrushWidth, halfBrushWidth);
                    MaxPos += offset;
                    MinPos -= offset;

                    // A stroke box lying wholly outside the source creates no patch.
                    if (MaxPos.X < 0 || MaxPos.Y < 0 ||
                   MinPos.X > this.Text2DSource.Width ||
                   MinPos.Y > this.Text2DSource.Height) return;


                    // Adds a margin on every side equal to 0.3 × the longer side × the side ratio,
                    // with the ratio floored at 0.4. For example, w=100 and h=50 give a ratio of
                    // 0.5 and a value of (130 − 100) × 0.5 = 15, so the box becomes 130×80. With
                    // w=100 and h=20, the ratio floors to 0.4 and the value is 12.
                    float w = MaxPos.X - MinPos.X;
                    float h = MaxPos.Y - MinPos.Y;

                    float minValue = Math.Min(w, h);
                    float maxValue = Math.Max(w, h);
                    float ratio = minValue / maxValue;
                    if (ratio < 0.4f) ratio = 0.4f;
                    float ratioValue = 1.3f; // must be greater than 1
                    float value = Math.Max(w * ratioValue, h * ratioValue) - maxValue;
                    value *= ratio;
                    MinPos = new Vector2(MinPos.X - value, MinPos.Y - value);
                    MaxPos = new Vector2(MaxPos.X + value, MaxPos.Y + value);
                    // The widened box is clamped to the source texture on all four edges.
                    if (MinPos.X < 0) MinPos.X = 0; 
                    if (MinPos.X > this.Text2DSource.Width) MinPos.X = this.Text2DSource.Width;
                    if (MinPos.Y < 0) MinPos.Y = 0;
                    if (MinPos.Y > this.Text2DSource.Height) MinPos.Y = this.Text2DSource.Height;
                    if (MaxPos.X < 0) MaxPos.X = 0;
                    if (MaxPos.X > this.Text2DSource.Width) MaxPos.X = this.Text2DSource.Width;
                    if (MaxPos.Y < 0) MaxPos.Y = 0;
                    if (MaxPos.Y > this.Text2DSource.Height) MaxPos.Y = this.Text2DSource.Height;

                    // The patch centre is the midpoint of the box, converted to sprite coordinates
                    // by SpriteScale.
                    CloneSourcePos = (MinPos + ((MaxPos - MinPos) / 2)) * SpriteScale;


                    // When the clone view has fewer than two draws recorded, the brush is stamped
                    // ten times at the drag start position into its backup target, in BrushColor.
                    if (this.PaintViewClone.DrawCount < 2)
                    {
                        GraphicsDevice.SetRenderTarget(this.PaintViewClone.RT2dPaintBackup);
                        SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
                        for (int i = 0; i < 10; i++)
                        {//draw circle for start
                            SBatch.Draw(
                            this.PaintViewClone.Text2DBrush,
                            this.PaintViewClone.DragStartedPos,
                            null,
                            this.BrushColor,
                            0,
                            this.PaintViewClone.BrushOrigin,
                            1,
                            SpriteEffects.None,
                            0);
                        }
                        SBatch.End();
                    }

                    // Width and height are measured again after clamping.
                    w = MaxPos.X - MinPos.X;
                    h = MaxPos.Y - MinPos.Y;

                    // Clip sizes are truncated and then made odd, for example 130.7 → 130 → 131,
                    // so that (size − 1) / 2 falls on a whole centre pixel.
                    ClipWidth = (int)w;
                    if (ClipWidth % 2 == 0) ClipWidth++;
                    ClipHeight = (int)h;
                    if (ClipHeight % 2 == 0) ClipHeight++;

                    // The blur targets start at half the clip size. Above
                    // PlatformSpec.MaxPatchBlurSize, only a fifth of the excess is kept. For
                    // example, with a limit of 200 and a size of 300, newScale = (200 + 100 / 5) /
                    // 300, so 300 → 220. Both sides use the same factor, which keeps the aspect
                    // ratio.
                    BlurClipScale = 0.5f;
                    float blurWidth = ClipWidth * this.BlurClipScale;
                    float blurHeight = ClipHeight * this.BlurClipScale;

                    float maxBlurSize = Math.Max(blurWidth, blurHeight);
                    float maxBlurOriginalSize = PlatformSpec.MaxPatchBlurSize;
                    float addBlurSize = 5f;
                    if (maxBlurSize > maxBlurOriginalSize)
                    {
                        float newScale = (maxBlurOriginalSize + (maxBlurSize - maxBlurOriginalSize) / addBlurSize) / maxBlurSize;
                        blurHeight *= newScale;
                        blurWidth *= newScale;
                    }

                    blurWidth = (int)blurWidth;
                    blurHeight = (int)blurHeight;

                    if (blurWidth % 2 == 0) blurWidth++;
                    if (blurHeight % 2 == 0) blurHeight++;

                    // The blur scale is worked out again from the rounded odd sizes, taking the
                    // larger of the two axis ratios so that it matches the targets actually made.
                    BlurClipScale = (float)Math.Max(blurHeight / ClipHeight, blurWidth / ClipWidth);

                    blurWidth = (int)blurWidth;
                    blurHeight = (int)blurHeight;

                    this.BlurTextureOrigin = new Vector2((blurWidth - 1) / 2, (blurHeight - 1) / 2);

                    // The mask size is the clip size mapped into the clone view's backup
                    // resolution and then halved; unlike the clip and blur sizes, it is not forced
                    // odd.
                    float brushPaintRTScale = (float)this.PaintViewClone.RT2dPaintBackup.Width / this.Text2DSource.Width;

                    float maskClipWidth = ClipWidth * brushPaintRTScale * 0.5f;
                    float maskClipHeight = ClipHeight * brushPaintRTScale * 0.5f;

                    MaskClipScale = (float)Math.Max(maskClipHeight / ClipHeight, maskClipWidth / ClipWidth);
                    this.MaskTextureOrigin = new Vector2((maskClipWidth - 1) / 2, (maskClipHeight - 1) / 2);

                    #region Create RenderTargets

                    // Each patch target is disposed and recreated at the sizes just computed. The
                    // mask targets use the mask size, the blur, pass and pyramid targets use the
                    // blur size, and the blend clip and result use the clip size.
                    if (Rt2dMask != null)
                    {
                        this.Rt2dMask.Dispose();
                        this.Rt2dMask = null;
                    }
                    this.Rt2dMask = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)maskClipWidth, (int)maskClipHeight, RenderTargetUsage.DiscardContents);

                    if (Rt2dPass0_Mask != null)
                    {
                        this.Rt2dPass0_Mask.Dispose();
                        this.Rt2dPass0_Mask = null;
                    }
                    this.Rt2dPass0_Mask = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)maskClipWidth, (int)maskClipHeight, RenderTargetUsage.DiscardContents);

                    if (RT2dSourceBlurMini != null)
                    {
                        this.RT2dSourceBlurMini.Dispose();
                        this.RT2dSourceBlurMini = null;
                    }
                    this.RT2dSourceBlurMini = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)blurWidth, (int)blurHeight, RenderTargetUsage.DiscardContents);

                    if (Rt2dBlendClip != null)
                    {
                        this.Rt2dBlendClip.Dispose();
                        this.Rt2dBlendClip = null;
                    }
                    this.Rt2dBlendClip = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ClipWidth, (int)ClipHeight, RenderTargetUsage.DiscardContents);

                    if (Rt2dBlendBlurMini != null)
                    {
                        this.Rt2dBlendBlurMini.Dispose();
                        this.Rt2dBlendBlurMini = null;
                    }
                    this.Rt2dBlendBlurMini = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)blurWidth, (int)blurHeight, RenderTargetUsage.DiscardContents);

                    if (Rt2dPass0_Mini != null)
                    {
                        this.Rt2dPass0_Mini.Dispose();
                        this.Rt2dPass0_Mini = null;
                    }
                    this.Rt2dPass0_Mini = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)blurWidth, (int)blurHeight, RenderTargetUsage.DiscardContents);

                    if (Rt2dPass1_Mini != null)
                    {
                        this.Rt2dPass1_Mini.Dispose();
                        this.Rt2dPass1_Mini = null;
                    }
                    this.Rt2dPass1_Mini = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)blurWidth, (int)blurHeight, RenderTargetUsage.DiscardContents);

                    if (Rt2dPyramidMap != null)
                    {
                        this.Rt2dPyramidMap.Dispose();
                        this.Rt2dPyramidMap = null;
                    }
                    this.Rt2dPyramidMap = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)blurWidth, (int)blurHeight, RenderTargetUsage.DiscardContents);

                    if (Rt2dBlendResult != null)
                    {
                        this.Rt2dBlendResult.Dispose();
                        this.Rt2dBlendResult = null;
                    }
                    this.Rt2dBlendResult = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ClipWidth, (int)ClipHeight, RenderTargetUsage.DiscardContents);

                    #endregion

                    // A new patch starts unflipped.
                    this.IsFlipH = false;
                    this.IsFlipV = false;

                    float size = Math.Max(w, h) * SpriteScale;

                    this.SelectedText2d.Unload();
                    // The earlier patch texture is unloaded and replaced by one backed by a w×h
                    // render target, centred at CloneSourcePos and sized from the longer side.
                    this.SelectedText2d = XnaHelper.CreateText2d(XnaHelper.CreateRenderTarget(this.GraphicsDevice, (int)w, (int)h, RenderTargetUsage.DiscardContents), size, this.CloneSourcePos, 0, Math.Min(this.FullScreenScaledWidth, this.FullScreenScaledHeight) * 0.01f, Math.Max(this.FullScreenScaledWidth, this.FullScreenScaledHeight) * 1.1f);
                    // MaskOrigin takes the patch position back into paint-view coordinates by
                    // dividing out SpriteScale and PaintViewScale.
                    this.MaskOrigin = this.SelectedText2d.Position / SpriteScale / PaintViewScale;
                    // Feather, brightness, contrast and opacity return to their defaults, and
                    // their sliders are moved to match, for each new patch.
                    this.FeatherValue = DefaultFeatherValue;
                    this.SliderFeather.SelectValue(this.FeatherValue);

                    this.BrightnessValue = 0;
                    this.SliderBrightness.SelectValue(this.BrightnessValue);
                    this.ContrastValue = 0;
                    this.SliderContrast.SelectValue(this.ContrastValue);
                    this.OpacityValue = 1;
                    this.SliderOpacity.SelectValue(this.OpacityValue);

                    // The pyramid flag is cleared before the mask and the blend are rebuilt
                    // against the new targets.
                    this.IsPyramidCreated = false;

                    this.UpdateMask();
                    this.SelectedText2d.Scale = new Vector2(SpriteScale, SpriteScale);
                    // A new patch is set to seamless mode, so the branch below rebuilds every
                    // seamless blend stage.
                    this.CloneMode = CloneModes.Seamless;
                    this.SwitchCloneStyle.SetSelectedIndex((byte)this.CloneMode);


                    if (CloneMode == CloneModes.Normal)
                    {
                        UpdateClipAndBlendForNormalClone();
                    }
                    else
                    {
                        UpdateClipAndBlendForSeamlessClone(UpdateSeamlessBlendModes.All);
                    }
                    IsUpdateLayoutInDraw = true;

                    // The starting transform is stored before IsCloneStarted is set, and that
                    // setter then shows the clone controls.
                    this.SelectedText2d_StartScale = this.SelectedText2d.Scale;
                    this.SelectedText2d_StartPos = this.SelectedText2d.Position;
                    this.SelectedText2d_StartRotation = this.SelectedText2d.Rotation;
                    this.IsCloneStarted = true;
                }

                // A multi-touch gesture that ends before a patch exists throws away the partly
                // painted mask.
                if (this.IsMultiTouchStarted && !this.IsCloneStarted)
                {
                    this.PaintViewClone.Clear(Color.Transparent);
                    IsUpdateLayoutInDraw = true;
                } 

                this.IsTouchCaptured = false;
            }

            //TOUCH DRAG COMPLATED
            bool IsReStart = false;
            // Stroke handling needs a single finger, no ongoing move, no patch yet and a paint
            // mode. The target view is chosen by SwitchFuncButtonIndex: 1 is the clone view and 2
            // is the eraser.
            if (!IsMultiTouchStarted && !IsDragMoved && !IsCloneStarted && this.IsPaintModePaint)
            {
                if (IsDragStarted)
                {
                    Vector2 position = GetSpriteTouchPos();

                    if (SwitchFuncButtonIndex == 1)
                    {
                        this.PaintViewClone.DragCompleted(position, this.PaintViewRectScale);
                    }
                    if (SwitchFuncButtonIndex == 2)
                    {
                        this.PaintViewEraser.DragCompleted(position, this.PaintViewRectScale);
                    }
                    IsUpdateLayoutInDraw = true;
                }

                // A press starts a stroke. It resets the stroke bounds to the touch point and sets
                // IsReStart, so HandleInput runs on this frame as well.
                if (IsDragComplated)
                {
                    IsReStart = true;

                    Vector2 tl1 = GetSpriteTouchPos();

                    MinPos = tl1;
                    MaxPos = tl1;

                    if (SwitchFuncButtonIndex == 1)
                    {
                        this.PaintViewClone.DragStarted(tl1, this.PaintViewRectScale);
                    }
                    if (SwitchFuncButtonIndex == 2)
                    {
                        this.PaintViewEraser.DragStarted(tl1, this.PaintViewRectScale);
                    }
                }
            }

            //TOUCH DRAGGED
            if ((IsDragMoved && this.PaintMode != PaintModes.Settings) || IsMultiTouchStarted || IsReStart) this.HandleInput();

            base.Update(gameTime);
        }

        /// <summary>
        /// Captures the patch's state at the start of a drag. StartPos is the patch position moved
        /// into screen space by Rectf and SpritePos. StartAngle subtracts the current rotation, in
        /// degrees, so that it is relative to the patch.
        /// </summary>
        private void DragStarted()
        {
            StartScale = this.SelectedText2d.Scale;
            StartPos = this.SelectedText2d.Position + new Vector2(Rectf.X + SpritePos.X, Rectf.Y + SpritePos.Y);

            PointToPoint p1 = new PointToPoint(StartPos, TouchLoc.Position);
            PointToPoint p2 = new PointToPoint(p1.GetPointReverse(p1.Distance), TouchLoc.Position);
            StartAngle = p2.Degree - XnaHelper.ConvertToDegree(this.SelectedText2d.Rotation);

            // Width divided by the texture's diagonal; for a 300×400 texture, this gives 300 / 500
            // = 0.6.
            StartDiagonal = this.SelectedText2d.Texture2D.Width / (float)Math.Sqrt((this.SelectedText2d.Texture2D.Width * this.SelectedText2d.Texture2D.Width) + (this.SelectedText2d.Texture2D.Height * this.SelectedText2d.Texture2D.Height));
            StartDistance = p2.Distance;
            // The height-to-width ratio of the displayed patch and its reciprocal, both taking the
            // current scale into account.
            wAspectRatio = this.SelectedText2d.Rect.Height * this.SelectedText2d.Scale.Y / (this.SelectedText2d.Rect.Width * this.SelectedText2d.Scale.X);
            hAspectRatio = this.SelectedText2d.Rect.Width * this.SelectedText2d.Scale.X / (this.SelectedText2d.Rect.Height * this.SelectedText2d.Scale.Y);

            // The touch is moved into component-local coordinates so that the pixel collision
            // tests in CheckDragMode compare like with like.
            this.text2d_Mouse.Position = new Vector2(TouchLoc.Position.X - this.Rectf.X - this.SpritePos.X, TouchLoc.Position.Y - this.Rectf.Y - this.SpritePos.Y);

            this.CheckDragMode();
        }

        /// <summary>
        /// A patch drawn narrower than TouchSize that lies under the finger gives Null before any
        /// corner is tried. Otherwise the corner arrows are tested in the order LB, LT, RB, RT; the
        /// first hit wins, and no hit gives Null.
        /// </summary>
        private void CheckDragMode()
        {
            if ((this.SelectedText2d.Rect.Width * StartScale.X < TouchSize) &&
                PerPixelCollision.IntersectWithMouse(this.text2d_Mouse, this.SelectedText2d, false))
                this.DragMode = DragModes.Null;
            else if (PerPixelCollision.IntersectWithMouse(this.text2d_Mouse, this.Text2DLBArrow, false))
                this.DragMode = DragModes.LB;
            else if (PerPixelCollision.IntersectWithMouse(this.text2d_Mouse, this.Text2DLTArrow, false))
                this.DragMode = DragModes.LT;
            else if (PerPixelCollision.IntersectWithMouse(this.text2d_Mouse, this.Text2DRBArrow, false))
                this.DragMode = DragModes.RB;
            else if (PerPixelCollision.IntersectWithMouse(this.text2d_Mouse, this.Text2DRTArrow, false))
                this.DragMode = DragModes.RT;
            else
                this.DragMode = DragModes.Null;
        }
    }
}
