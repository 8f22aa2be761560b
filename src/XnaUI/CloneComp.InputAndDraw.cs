/*
 * Handles touch input and per-frame drawing for an image-editing component that pans, zooms,
 * paints and clone-stamps over a source texture. HandleInput counts moving touches to tell a
 * one-finger drag from a two-finger pinch. Outside cloning these pan, paint or zoom the view;
 * during cloning they drag the clone source or target, or scale and rotate the target through
 * FrameScaleRotate. Input code never draws: it sets IsUpdateLayoutInDraw, and Draw consumes that
 * flag and IsUpdateMaskInDraw before drawing the cached control target and overlays. SpritePos and
 * SpriteScale map image pixels to screen as Rectf origin + SpritePos + pixel * SpriteScale, which
 * GetSpriteTouchPos inverts.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using System;
using System.Linq;

namespace XnaUI
{
    public partial class CloneComp : Microsoft.Xna.Framework.DrawableGameComponent
    {
        /// <summary>
        /// Reads the shared touch collection once per update and turns it into at most one gesture.
        /// Paint and clone drags return early after flagging a layout refresh. Panning and pinching
        /// fall through to CheckDrawableArea so the view is re-clamped.
        /// </summary>
        private void HandleInput()
        {
            // Only touches in the Moved state are counted, so a finger that has just landed or
            // lifted adds no gesture this frame.
            TouchCollection tc = LoaddedEffects.TCollection;
            int TouchPointCount = 0;
            for (int i = 0; i < tc.Count; i++)
                if (tc[i].State == TouchLocationState.Moved)
                    TouchPointCount++;
            TouchLocation tlocp, tlocp1;
            Vector2 position = Vector2.Zero, position1 = Vector2.Zero, movedelta = Vector2.Zero, movedelta1 = Vector2.Zero;
            bool IsTouched = false;
            GestureType gestureType = GestureType.None;
            // A pinch needs a previous location for both of the first two touches; if either is
            // missing, IsTouched stays false and the frame is ignored.
            if (TouchPointCount == 2)
            {
                bool bt1 = tc[0].TryGetPreviousLocation(out tlocp);
                bool bt2 = tc[1].TryGetPreviousLocation(out tlocp1);
                if (bt1 && bt2)
                {
                    position = new Vector2(tc[0].Position.X, tc[0].Position.Y);
                    position1 = new Vector2(tc[1].Position.X, tc[1].Position.Y);
                    // The deltas are screen-space motion since the previous frame, which the pan
                    // and pinch code below work from.
                    movedelta = tc[0].Position - tlocp.Position;
                    movedelta1 = tc[1].Position - tlocp1.Position;
                    IsTouched = true;
                    gestureType = GestureType.Pinch;
                }
            }
            else if (TouchPointCount == 1)
            {
                if (tc[0].TryGetPreviousLocation(out tlocp))
                {
                    position = new Vector2(tc[0].Position.X, tc[0].Position.Y);
                    movedelta = tc[0].Position - tlocp.Position;
                    IsTouched = true;
                    gestureType = GestureType.FreeDrag;
                }
            }
            else
                IsTouched = false;

            // Zero, three or more moving touches leave IsTouched false, so nothing below runs, not
            // even the area check.
            if (IsTouched)
            {
                // Navigation and painting run when cloning has not started or the multi-touch flag
                // is set; otherwise the drag edits the clone source or target.
                if (!IsCloneStarted || IsMultiTouchStarted)
                {
                    switch (gestureType)
                    {
                        case GestureType.FreeDrag: //move
                            // Move mode pans by the raw screen delta; the later CheckDrawableArea
                            // call pulls the image back if it leaves the allowed range.
                            if (PaintMode == PaintModes.Move && !IsMultiTouchStarted)
                            {
                                SpritePos += movedelta;
                            }
                            else if (// Paint mode, not started Clone and MultiTouchStarted
                            !IsCloneStarted && !IsMultiTouchStarted && IsPaintModePaint)
                            {
                                // Painting only reacts to touches inside ItemsRectf and uses the
                                // TouchLoc field rather than the local position computed above.
                                if (ItemsRectf.Contains(TouchLoc.Position))
                                {

                                    //if selected paintview
                                    Vector2 pp = GetSpriteTouchPos();
                                    // Index 1 paints with the clone brush, index 2 with the
                                    // eraser; pp is already in image-pixel coordinates.
                                    if (SwitchFuncButtonIndex == 1)
                                    {
                                        PaintViewClone.Drag(pp, PaintViewRectScale);
                                        // Grows the bounding box of clone-painted points. For
                                        // example, a box of (20,20)-(25,25) and pp = (10,40)
                                        // yields MinPos.X = 10 and MaxPos.Y = 40.
                                        if (IsTouchInsade)
                                        {
                                            if (pp.X < MinPos.X) MinPos.X = pp.X;
                                            if (pp.Y < MinPos.Y) MinPos.Y = pp.Y;
                                            if (pp.X > MaxPos.X) MaxPos.X = pp.X;
                                            if (pp.Y > MaxPos.Y) MaxPos.Y = pp.Y;
                                        }
                                    }
                                    if (SwitchFuncButtonIndex == 2)
                                    {
                                        PaintViewEraser.Drag(pp, PaintViewRectScale);
                                    }
                                }
                                // Returning here skips CheckDrawableArea, so painting never moves
                                // the view.
                                IsUpdateLayoutInDraw = true;
                                return;
                            }
                            break;
                        case GestureType.Pinch: //zoom
                            // dstpos shifts the touch points into component-local coordinates
                            // before the pinch math.
                            float beforeScale = SpriteScale;
                            Vector2 dstpos = new Vector2(-Rectf.X, -Rectf.Y);
                            ScaleFactor = PinchZoom.GetScaleFactor(position + dstpos, position1 + dstpos, movedelta, movedelta1);
                            // MinScale is the fit-to-view scale, and the upper bound is MaxScale
                            // times it. With MinScale 0.5 and MaxScale 4 the cap is 2.0:
                            // SpriteScale 1.8 with factor 1.2 would give 2.16, so the scale is set
                            // to 2 and the factor reset to 1.
                            if (SpriteScale * ScaleFactor < MinScale)
                            {
                                SpriteScale = MinScale;
                                ScaleFactor = 1;
                            }
                            else
                            if (SpriteScale * ScaleFactor > MinScale * MaxScale)
                            {
                                SpriteScale = MinScale * MaxScale;
                                ScaleFactor = 1f;
                            }
                            // The translation is computed with the clamped factor, so the pan
                            // matches the zoom that is actually applied.
                            Vector2 pos = PinchZoom.GetTranslationDelta(position + dstpos, position1 + dstpos, movedelta, movedelta1, SpritePos, ScaleFactor);
                            SpriteScale *= ScaleFactor;
                            // Overlay positions and sizes are rescaled only when the scale really
                            // changed, using the true old and new values.
                            if (SpriteScale != beforeScale)
                            {
                                ApplyZoom(beforeScale, SpriteScale);
                                SelectedText2d_StartScale *= ScaleFactor;
                            }
                            SpritePos += pos;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // In clone editing only one-finger drags act; a pinch here falls through to
                    // the area check.
                    if (gestureType == GestureType.FreeDrag)
                    {
                        // Distances to the source and target are measured once at the start of a
                        // drag. Clearing the flag keeps the choice of which point is dragged fixed
                        // until it is set again.
                        if (IsCheckDistance)
                        {
                            IsCheckDistance = false;
                            Vector2 dstpos = new Vector2(-Rectf.X, -Rectf.Y);
                            DistanceSource = Vector2.Distance(position + dstpos, SpritePos + CloneSourcePos);
                            DistanceTarget = Vector2.Distance(position + dstpos, SpritePos + SelectedText2d.Position);
                        }

                        // Any scale or rotate drag mode hands the whole gesture to
                        // FrameScaleRotate.
                        switch (DragMode)
                        {
                            case DragModes.Scale:
                            case DragModes.LeftTopScaleRotate:
                            case DragModes.RightTopScaleRotate:
                            case DragModes.LeftBottomScaleRotate:
                            case DragModes.RightBottomScaleRotate:
                            case DragModes.RotateByRangeTouch:
                                FrameScaleRotate();
                                return;
                            default:

                                UpdateSeamlessBlendModes dropModes = UpdateSeamlessBlendModes.Source;
                                // The point nearer the finger is moved, except that
                                // PositionByRangeTouch always moves the target.
                                if (DragMode != DragModes.PositionByRangeTouch && DistanceSource < DistanceTarget)
                                {
                                    // The drag runs in image pixels: the position is divided by
                                    // SpriteScale, the delta added, the result clamped to [0,
                                    // Width] x [0, Height], and only the clamped change is scaled
                                    // back. With SpriteScale 2, CloneSourcePos (10,10) and delta
                                    // (-20,0), tmp goes from (5,5) to (-5,5), is clamped to (0,5),
                                    // and CloneSourcePos becomes (0,10).
                                    Vector2 tmp = new Vector2(CloneSourcePos.X / SpriteScale, CloneSourcePos.Y / SpriteScale);
                                    tmp += movedelta / SpriteScale;
                                    if (tmp.X < 0) tmp.X = 0;
                                    if (tmp.Y < 0) tmp.Y = 0;
                                    if (tmp.X > Text2DSource.Width)
                                        tmp.X = Text2DSource.Width;
                                    if (tmp.Y > Text2DSource.Height)
                                        tmp.Y = Text2DSource.Height;
                                    Vector2 change = tmp - new Vector2(CloneSourcePos.X / SpriteScale, CloneSourcePos.Y / SpriteScale);

                                    CloneSourcePos += change * SpriteScale;
                                }
                                else
                                {
                                    Vector2 tmp = new Vector2(SelectedText2d.Position.X / SpriteScale, SelectedText2d.Position.Y / SpriteScale);
                                    tmp += movedelta / SpriteScale;
                                    if (tmp.X < 0) tmp.X = 0;
                                    if (tmp.Y < 0) tmp.Y = 0;
                                    if (tmp.X > Text2DSource.Width)
                                        tmp.X = Text2DSource.Width;
                                    if (tmp.Y > Text2DSource.Height)
                                        tmp.Y = Text2DSource.Height;
                                    Vector2 change = tmp - new Vector2(SelectedText2d.Position.X / SpriteScale, SelectedText2d.Position.Y / SpriteScale);
                                    SelectedText2d.Position += change * SpriteScale;
                                    // Moving the target marks the seamless update as Blend; moving
                                    // the source leaves it as Source.
                                    dropModes = UpdateSeamlessBlendModes.Blend;
                                }

                                // The clip and blend targets are rebuilt right away so the next
                                // Draw shows the moved point.
                                if (CloneMode == CloneModes.Normal)
                                    UpdateClipAndBlendForNormalClone();
                                else
                                    UpdateClipAndBlendForSeamlessClone(dropModes);

                                IsUpdateLayoutInDraw = true;
                                return;
                        }
                    }
                }
                // Reached after a pan, a pinch or an unmatched drag, so the view stays inside its
                // allowed bounds.
                CheckDrawableArea();
            }
        }

        /// <summary>
        /// Clamps each axis separately, and because of the else-if chain applies at most one rule
        /// per axis. When the image fits on that axis it must stay inside the background; when
        /// larger it must leave no gap. Example: background width 800, image width 1000 at scale 1
        /// (above a fill scale of 0.8), SpritePos.X -300 gives a right edge of 700 &lt; 800, so
        /// SpritePos.X becomes -200.
        /// </summary>
        private void CheckDrawableArea()
        {
            float x = SpritePos.X + Text2DSource.Width * SpriteScale;
            if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth) SpritePos.X = 0;
            else
            if (x > ImageBgRectf.Width && SpriteScale <= FullScreenScaleWidth) SpritePos.X += ImageBgRectf.Width - x;
            else
            if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth) SpritePos.X = 0;
            else
            if (x < ImageBgRectf.Width && SpriteScale > FullScreenScaleWidth) SpritePos.X += (float)ImageBgRectf.Width - x;

            float y = SpritePos.Y + Text2DSource.Height * SpriteScale;
            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight) SpritePos.Y = 0;
            else
            if (y > ImageBgRectf.Height && SpriteScale <= FullScreenScaleHeight) SpritePos.Y += (float)ImageBgRectf.Height - y;
            else
            if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight) SpritePos.Y = 0;
            else
            if (y < ImageBgRectf.Height && SpriteScale > FullScreenScaleHeight) SpritePos.Y += (float)ImageBgRectf.Height - y;

            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Converts the current touch from screen to image pixels as (touch - Rectf - SpritePos) /
        /// SpriteScale. With Rectf.X 0, SpritePos.X 100, scale 2 and touch X 300, the result X is
        /// 100. rectScale 1 leaves the factor at 1 / SpriteScale.
        /// </summary>
        private Vector2 GetSpriteTouchPos()
        {
            float scale = SpriteScale;
            float rectScale = 1;
            Vector2 resolutionScale = new Vector2(1, 1) / scale * rectScale;
            return new Vector2(
                (TouchLoc.Position.X - Rectf.X - SpritePos.X) * resolutionScale.X,
                (TouchLoc.Position.Y - Rectf.Y - SpritePos.Y) * resolutionScale.Y);
        }
        /// <summary>
        /// Same conversion for an arbitrary point, but without subtracting SpritePos, so the result
        /// is relative to the component rect rather than the image.
        /// </summary>
        private Vector2 GetSpriteTouchPosForText2d(Vector2 pos)
        {
            float scale = SpriteScale;
            float rectScale = 1;
            Vector2 resolutionScale = new Vector2(1, 1) / scale * rectScale;
            return new Vector2(
                (pos.X - Rectf.X) * resolutionScale.X,
                (pos.Y - Rectf.Y) * resolutionScale.Y);
        }

        /// <summary>
        /// The cursor size is the eraser brush texture size times its BrushSize, and the cursor is
        /// used for both tools. Clearing both flags records that the cursor now matches the current
        /// size.
        /// </summary>
        private void CreateBrushCursor()
        {
            BrushCursorSize = new Sizef(((Texture2D)PaintViewEraser.Text2DBrush).Width * PaintViewEraser.BrushSize, ((Texture2D)PaintViewEraser.Text2DBrush).Height * PaintViewEraser.BrushSize);
            BrushCursorSizeOrigin = new Sizef(BrushCursorSize.Width / 2, BrushCursorSize.Height / 2);
            PaintViewEraser.IsBrushSizeChanged = false;
            PaintViewClone.IsBrushSizeChanged = false;
        }

        /// <summary>
        /// Scales and rotates the selected target from the drag relative to the values captured at
        /// drag start (StartPos, StartAngle, StartDistance, StartScale). The angle is the current
        /// pivot-to-touch angle minus StartAngle, and the width grows by the distance change times
        /// StartDiagonal.
        /// </summary>
        private void FrameScaleRotate()
        {
            PointToPoint p1p2 = new PointToPoint(StartPos, TouchLoc.Position);

            //distance is offset value
            Vector2 p2distance = p1p2.GetPointReverse(p1p2.Distance);
            PointToPoint move1to2_pivot = new PointToPoint(p2distance, TouchLoc.Position);
            float angle = move1to2_pivot.Degree - StartAngle;
            float distance = move1to2_pivot.Distance - StartDistance;
            float value = distance * StartDiagonal;

            float newW = 0;
            // Size limits follow the zoom relative to the fit scale, so at twice the fit scale a
            // MinSize of 50 becomes a minimum width of 100.
            float scale = (SpriteScale / MinScale);
            float vw = SelectedText2d.Rect.Width * StartScale.X + value;
            // The height-side width is derived through wAspectRatio so both scale axes come from
            // one drag value.
            newW = vw * wAspectRatio;

            float MinWidth = SelectedText2d.MinSize * scale;
            float MaxWidth = SelectedText2d.MaxSize * scale;
            float vsx = vw / SelectedText2d.Rect.Width;
            float vsy = newW / SelectedText2d.Rect.Height;
            float newVW = Math.Max(vw, newW);

            // Outside the limits a new scale is accepted only if it moves back toward the range.
            // Below the minimum it must grow on some axis; above the maximum it must shrink. For
            // example, at Scale.X 0.5 with vsx 0.6 under the minimum, the larger value is taken.
            if (newVW < MinWidth)
            {
                if (vsx > SelectedText2d.Scale.X ||
                    vsy > SelectedText2d.Scale.Y) SelectedText2d.Scale = new Vector2(vsx, vsy);
            }
            else
            {
                if (newVW > MaxWidth)
                {
                    if (vsx < SelectedText2d.Scale.X ||
                        vsy < SelectedText2d.Scale.Y) SelectedText2d.Scale = new Vector2(vsx, vsy);
                }
                else
                    SelectedText2d.Scale = new Vector2(vsx, vsy);
            }

            // Rotation is applied regardless of the size clamp.
            SelectedText2d.Rotation = ConvertToRadian(angle);

            if (CloneMode == CloneModes.Normal)
                UpdateClipAndBlendForNormalClone();
            else
                UpdateClipAndBlendForSeamlessClone(UpdateSeamlessBlendModes.Blend);

            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Multiplies every screen-scaled overlay value by new / old scale. Going from 1 to 1.5
        /// moves CloneSourcePos (40,20) to (60,30), and the four corner arrows and the target
        /// follow the same way.
        /// </summary>
        public void ApplyZoom(float scaleOld, float scaleNew)
        {
            Vector2 diff = new Vector2(1, 1) / scaleOld * scaleNew;
            CloneSourcePos *= diff;
            SelectedText2d.Scale *= diff;
            SelectedText2d.Position *= diff;
            Text2DLTArrow.Position *= diff;
            Text2DRTArrow.Position *= diff;
            Text2DLBArrow.Position *= diff;
            Text2DRBArrow.Position *= diff;
        }

        /// <summary>
        /// The fit scale is the smaller of the width and height ratios. A 1600x800 image in an
        /// 800x600 area gives 0.5 and 0.75, so MinScale is 0.5, the fitted size is 800x400 and
        /// SpritePos is (0,100), centering it. With update false SpriteScale is kept but the
        /// position is still recentered using the fitted size.
        /// </summary>
        private void UpdateImageScale(Sizef imageSize, Rectanglef rectf, bool update = true)
        {
            float originalWidth = imageSize.Width;
            float originalHeight = imageSize.Height;
            float bgWidth = rectf.Width;
            float bgHeihgt = rectf.Height;
            MinScale = 0;
            float minscale = Math.Min((float)bgWidth / originalWidth, (float)bgHeihgt / originalHeight);
            MinScale = minscale;
            // The per-axis fill scales decide in CheckDrawableArea whether an axis is treated as
            // fitting or overflowing.
            FullScreenScaleWidth = (float)bgWidth / originalWidth;
            FullScreenScaleHeight = (float)bgHeihgt / originalHeight;
            FullScreenScaledWidth = MinScale * originalWidth;
            FullScreenScaledHeight = MinScale * originalHeight;
            if (update)
                SpriteScale = minscale;
            SpritePos = new Vector2((bgWidth - FullScreenScaledWidth) / 2, (bgHeihgt - FullScreenScaledHeight) / 2);
        }

        /// <summary>
        /// Skips all drawing, including base.Draw, when disabled.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!Enabled) return;

            // Deferred work runs first and once per frame: the mask is refreshed before the
            // layout, and each flag is cleared before its update runs.
            if (IsUpdateMaskInDraw)
            {
                IsUpdateMaskInDraw = false;
                UpdateMask();
            }

            if (IsUpdateLayoutInDraw)
            {
                IsUpdateLayoutInDraw = false;
                UpdateLayout();
            }

            if (IsComponentAnimation)
                SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            else
                SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, null, null, null, null);

            // In Immediate mode the fade effect applied after Begin affects the control draw that
            // follows.
            if (FAnimationForFade.IsAnimation)
            {
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
            }
            // RT2dControl holds the composed image, so every frame redraws it with a single
            // sprite.
            SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            SBatch.End();
            // The brush outline shows only while painting with a captured touch and no clone or
            // multi-touch in progress.
            if (!IsCloneStarted && !IsMultiTouchStarted
                && IsShowBrushCursor&& IsTouchCaptured && IsPaintModePaint)
            {
                SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, null, null, null, null);
                // The thickness is given relative to the on-screen cursor size, so the outline
                // width does not grow with the brush.
                EffCircleOutline.Parameters["Thickness"].SetValue(5f / (BrushCursorSize.Width * PaintViewScale * SpriteScale));
                EffCircleOutline.Parameters["Color"].SetValue(SwitchFuncButtons.SelectedIndex == 1 ? ScaleFrameColorV3Clone : ScaleFrameColorV3Eraser);
                EffCircleOutline.CurrentTechnique.Passes[0].Apply();
                SBatch.Draw(Text2DPoint_White, TouchLoc.Position, null, Color.White, 0f
                    , new Vector2(0.5f, 0.5f), new Vector2(BrushCursorSize.Width * PaintViewScale * SpriteScale, BrushCursorSize.Height * PaintViewScale * SpriteScale), SpriteEffects.None, 0);
                SBatch.End();
            }

            // Previews the brush at screen centre on a rounded backdrop padded by 10 scaled pixels
            // here, with more padding added inside DrawRoundedRectOnCenter.
            if (IsDrawBrushSize)
            {
                float width = ((Texture2D)PaintViewEraser.Text2DBrush).Width * PaintViewScale * SpriteScale;
                float height = ((Texture2D)PaintViewEraser.Text2DBrush).Height * PaintViewScale * SpriteScale;
                Vector2 size = new Vector2(width + 10 * SharedClasses.PlatformSpec.Scale, height + 10 * SharedClasses.PlatformSpec.Scale);
                DrawRoundedRectOnCenter(size, 0.3f);
                if (IsShowBrushSizeValue)
                {
                    string txt = StringLczBrushSize + BrushCursorSize.Width.ToString(" 0. px");
                    float OnScreenTextWidth = 1;
                    Vector2 SpriteFontTextSize = Font.MeasureString(txt);
                    // The ratio scales the sprite font so the measured text height equals the
                    // platform's on-screen text height; OnScreenTextWidth of 1 leaves it
                    // unchanged.
                    float OnScreenToSpriteFontRatio = SharedClasses.PlatformSpec.OnScreenTextHeight * OnScreenTextWidth / SpriteFontTextSize.Y;
                    Vector2 OnScreenTextSize = SpriteFontTextSize * OnScreenToSpriteFontRatio;
                    Vector2 ScaledStringSize = SpriteFontTextSize / 2f;
                    DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), new Vector2(SharedClasses.PlatformSpec.RealResolution.Width, OnScreenTextSize.Y));
                    DrawText(txt, new Vector2(ScreenCenter.X, ItemsRectf.Y + 5 * SharedClasses.PlatformSpec.Scale), SharedClasses.PlatformSpec.OnScreenTextHeight * 2, OnScreenToSpriteFontRatio, ScaledStringSize);
                }

                Vector2 txtOrigin = new Vector2(((Texture2D)PaintViewEraser.Text2DBrush).Width / 2f, ((Texture2D)PaintViewEraser.Text2DBrush).Height / 2f);
                SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, null, null, null, null);
                // Brush alpha starts at 155 and is raised by BrushAlphaValueForEraser.
                SBatch.Draw((Texture2D)PaintViewEraser.Text2DBrush, ScreenCenter, null, Color.FromNonPremultiplied(255, 255, 255, 155 + BrushAlphaValueForEraser), 0f
                    , txtOrigin, PaintViewScale * SpriteScale, SpriteEffects.None, 0);
                SBatch.End();
            }

            if (IsColorAdjustment)
            {
                string txt = "";

                // Only one label is shown, checked in the order opacity, brightness, contrast,
                // feather, each value multiplied by 100.
                if (IsDrawOpacity)
                    txt = StringLczOpacity + (OpacityValue * 100).ToString(" 0.");
                else
                if (IsDrawBrightness)
                    txt = StringLczBrightness + (BrightnessValue * 100).ToString(" 0.");
                else
                if (IsDrawContrast)
                    txt = StringLczContrast + (ContrastValue * 100).ToString(" 0.");
                else
                if (IsDrawFeather)
                    txt = StringLczFeather + (FeatherValue * 100).ToString(" 0.");
                float OnScreenTextWidth = 1;
                Vector2 SpriteFontTextSize = Font.MeasureString(txt);
                float OnScreenToSpriteFontRatio = SharedClasses.PlatformSpec.OnScreenTextHeight * OnScreenTextWidth / SpriteFontTextSize.Y;
                Vector2 OnScreenTextSize = SpriteFontTextSize * OnScreenToSpriteFontRatio;
                Vector2 ScaledStringSize = SpriteFontTextSize / 2f;
                DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), new Vector2(SharedClasses.PlatformSpec.RealResolution.Width, OnScreenTextSize.Y));
                DrawText(txt, new Vector2(ScreenCenter.X, ItemsRectf.Y + 5 * SharedClasses.PlatformSpec.Scale), SharedClasses.PlatformSpec.OnScreenTextHeight * 2, OnScreenToSpriteFontRatio, ScaledStringSize);
            }

            // The base draw runs last so any child drawables appear above these overlays.
            base.Draw(gameTime);
        }

        private void DrawRoundedRectOnCenter(Vector2 size, float cornerRadius)
        {
            float width = size.X;
            float height = size.Y;
            // Adds 10 scaled pixels to the given size, centres the rectangle on ScreenCenter and
            // truncates it to whole pixels.
            Vector2 RealSize = new Vector2(width + 10 * SharedClasses.PlatformSpec.Scale, height + 10 * SharedClasses.PlatformSpec.Scale);
            SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, null, null, null, null);
            SBatch.Draw(LoaddedEffects.Text2dRoundedRect
                , new Rectangle((int)(ScreenCenter.X - RealSize.X / 2), (int)(ScreenCenter.Y - RealSize.Y / 2), (int)RealSize.X, (int)RealSize.Y)
                , SharedClasses.PlatformSpec.OnScreenTextBgColor);
            SBatch.End();
        }

        private void DrawRect(Vector2 pos, Vector2 size)
        {
            float width = size.X;
            float height = size.Y;
            // Height gets 10 scaled pixels of padding, and the width is passed as the sprite scale
            // vector.
            Vector2 RealSize = new Vector2(width, height + 10 * SharedClasses.PlatformSpec.Scale);
            SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, null, null, null, null);
            SBatch.Draw(Text2DPoint_White
                , pos
                , null
                , SharedClasses.PlatformSpec.OnScreenTextBgColor, 0
                , Vector2.Zero
                , RealSize, SpriteEffects.None, 0);
            SBatch.End();
        }
        private void DrawText(string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
        {
            SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, null, null, null, null);
            // The origin uses only the X offset, so the text is centred horizontally at pos while
            // its top edge sits at pos.Y.
            SBatch.DrawString(Font, value, pos, SharedClasses.PlatformSpec.OnScreenTextColor, 0, new Vector2(textOrigin.X, 0),
                textScale, SpriteEffects.None, 1);
            SBatch.End();
        }


        /// <summary>
        /// Runs in two passes. First the source texture is drawn into Rt2dBlendClip, centred on the
        /// selected target's pixel, rotated and scaled. Then that clip is drawn through the mask
        /// effect into Rt2dBlendResult. Finally the render target is reset to the back buffer.
        /// </summary>
        private void UpdateClipAndBlendForNormalClone()
        {
            GraphicsDevice.SetRenderTarget(Rt2dBlendClip);
            GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Transparent);
            SpriteEffects spriteEffect = SpriteEffects.None;

            // The target position is converted to whole image pixels and used as the draw origin,
            // so that pixel lands at the clip centre.
            Vector2 pos = new Vector2((int)(SelectedText2d.Position.X / SpriteScale), (int)(SelectedText2d.Position.Y / SpriteScale));
            // Flipping mirrors the texture, so the origin is mirrored too. With width 1000, a
            // horizontal flip turns pos.X 300 into 700 and keeps the same pixel centred.
            if (IsFlipH && IsFlipV)
            {
                pos = new Vector2(Text2DSource.Width - pos.X, Text2DSource.Height - pos.Y);
                spriteEffect = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
            }
            else
            if (IsFlipH)
            {
                pos = new Vector2(Text2DSource.Width - pos.X, pos.Y);
                spriteEffect = SpriteEffects.FlipHorizontally;
            }
            else
            if (IsFlipV)
            {
                pos = new Vector2(pos.X, Text2DSource.Height - pos.Y);
                spriteEffect = SpriteEffects.FlipVertically;
            }

            SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, null, null, null, null);
            // The colour shader is applied only when a value differs from its neutral default
            // (brightness 0, contrast 0, opacity 1); otherwise the source is copied plainly.
            if (BrightnessValue != 0 || ContrastValue != 0 || OpacityValue != 1)
            {
                EffBrightnessAndContrast.Parameters["Brightness"].SetValue(BrightnessValue);
                EffBrightnessAndContrast.Parameters["Contrast"].SetValue(ContrastValue);
                EffBrightnessAndContrast.Parameters["Opacity"].SetValue(OpacityValue);
                EffBrightnessAndContrast.Parameters["inputTextureMask"].SetValue(Text2DPoint_White);
                EffBrightnessAndContrast.CurrentTechnique.Passes[0].Apply();
            }

            SBatch.Draw(Text2DSource, new Vector2((ClipWidth - 1) / 2, (ClipHeight - 1) / 2), null, Color.White, SelectedText2d.Rotation, pos, SpriteScale / SelectedText2d.Scale.X, spriteEffect, 0);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(Rt2dBlendResult);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, null, null, null, null);
            // The second pass multiplies the clip by Rt2dMask, so Rt2dBlendResult holds the masked
            // clone patch.
            EffMask.Parameters["inputTexture"].SetValue(Rt2dMask);
            EffMask.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(Rt2dBlendClip, Vector2.Zero, Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
        }


    }
}
