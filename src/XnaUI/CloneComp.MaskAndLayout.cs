/*
 * Builds the offscreen images behind a clone-stamp tool: a feathered mask from the user's clone
 * paint, the edited source with the cloned patch stamped in, an eraser pass that mixes the edited
 * image with a backup, and the composited control view. Every method renders into a render target
 * through the shared SBatch and GraphicsDevice and ends by setting the render target back to null,
 * so callers get the back buffer restored. Several render targets act as scratch space between
 * methods (Rt2dPass0_Mini, Rt2dPass1_Mini, Rt2dPass0_Mask, RT2dEff), so their contents are only
 * meaningful inside the method that just wrote them. UpdateMask writes Rt2dMask, which PyramidBlur
 * later reads, and UpdateMask also creates the pyramid map once.
 */
using System;
using SharedClasses;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    public partial class CloneComp
    {
        /// <summary>
        /// Grows the masked image outward by ping-ponging the FillPixels effect between blurTexture
        /// and Rt2dPass1_Mini. The ref parameter is never reassigned; the result is written into
        /// the same render target. isFlip is not read.
        /// </summary>
        void PyramidBlur(ref RenderTarget2D blurTexture, bool isFlip)
        {
            float texture_Width = blurTexture.Width;
            float texture_Height = blurTexture.Height;



            // Seed pass: blurTexture is drawn through pass 1 of EffMask with Rt2dMask bound as
            // inputTexture, and the result is kept in Rt2dPass0_Mini so it can be laid over every
            // later fill pass.
            GraphicsDevice.SetRenderTarget(Rt2dPass0_Mini);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            EffMask.Parameters["inputTexture"].SetValue(Rt2dMask);
            EffMask.CurrentTechnique.Passes[1].Apply();
            SBatch.Draw(blurTexture, Vector2.Zero, Color.White);SBatch.End();

            GraphicsDevice.SetRenderTarget(Rt2dPass1_Mini);
            // Cleared to opaque black rather than transparent, so the first fill pass starts from
            // a fully covered background.
            GraphicsDevice.Clear(Color.Black);
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            SBatch.Draw(Rt2dPass0_Mini, Vector2.Zero, Color.White);
            SBatch.End();

            float OnePxMove = 0.0039215686274509803921568627451f;

            // One texel in texture coordinates, e.g. a 512-wide texture gives rxa = 1/512 ≈
            // 0.00195.
            float rxa = 1f / texture_Width;
            float rya = 1f / texture_Height;

            LoaddedEffects.FillPixels.Parameters["onePxMove"].SetValue(OnePxMove);
            LoaddedEffects.FillPixels.Parameters["rxa"].SetValue(rxa);
            LoaddedEffects.FillPixels.Parameters["rya"].SetValue(rya);
            // Derived from the shorter side: for 512x256 this is 256 * 0.3333 ≈ 85.3.
            LoaddedEffects.FillPixels.Parameters["d"].SetValue(MathF.Min(texture_Width, texture_Height) * 0.3333f);

            LoaddedEffects.FillPixels.Parameters["inputTexture"].SetValue(Rt2dPyramidMap);

            // The loop runs for i = 16..63, which is 48 iterations of two passes each. iFrame
            // therefore takes every value from 33 (i = 16, first pass) to 128 (i = 63, second
            // pass).
            int iterations = 64;
            for (int i = 16; i < iterations; i++)
            {
                // Reading and writing the same target is not allowed, so each pass reads one
                // texture and writes the other: first Rt2dPass1_Mini into blurTexture, then back
                // again.
                GraphicsDevice.SetRenderTarget(blurTexture);
                GraphicsDevice.Clear(Color.Transparent);
                SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                LoaddedEffects.FillPixels.Parameters["iFrame"].SetValue((i * 2f) + 1f);
                LoaddedEffects.FillPixels.CurrentTechnique.Passes[0].Apply();
                SBatch.Draw(Rt2dPass1_Mini, Vector2.Zero, Color.White);
                SBatch.End();

                // Redrawing the seed over each fill result puts the original masked pixels back on
                // top, so only the uncovered area changes from pass to pass.
                SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                SBatch.Draw(Rt2dPass0_Mini, Vector2.Zero, Color.White);
                SBatch.End();

                GraphicsDevice.SetRenderTarget(Rt2dPass1_Mini);
                GraphicsDevice.Clear(Color.Transparent);
                SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                LoaddedEffects.FillPixels.Parameters["iFrame"].SetValue((i * 2f) + 2f);
                LoaddedEffects.FillPixels.CurrentTechnique.Passes[0].Apply();
                SBatch.Draw(blurTexture, Vector2.Zero, Color.White);
                SBatch.End();

                SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                SBatch.Draw(Rt2dPass0_Mini, Vector2.Zero, Color.White);
                SBatch.End();
            }

            // The last pass leaves its result in Rt2dPass1_Mini, so it is copied into blurTexture
            // as the final output.
            GraphicsDevice.SetRenderTarget(blurTexture);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            SBatch.Draw(Rt2dPass1_Mini, Vector2.Zero, Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Renders the clone paint strokes into Rt2dMask, then feathers them with a separable
        /// two-pass triangle blur: horizontal into Rt2dPass0_Mask, then vertical back into
        /// Rt2dMask.
        /// </summary>
        void UpdateMask()
        {
            GraphicsDevice.SetRenderTarget(Rt2dMask);
            GraphicsDevice.Clear(Color.Black);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            // The paint texture is positioned by MaskTextureOrigin and MaskOrigin and scaled by
            // PaintViewScale * MaskClipScale, over a black clear.
            SBatch.Draw(PaintViewClone.RT2dPaintBackup, MaskTextureOrigin, null, Color.White, 0, MaskOrigin,
                PaintViewScale * MaskClipScale, SpriteEffects.None, 0);
            SBatch.End();

            // The pyramid map is built lazily on the first mask update and never rebuilt. The flag
            // is set before the call, so a throw inside CreatePyramidMap is not retried.
            if (!IsPyramidCreated)
            {
                IsPyramidCreated = true;
                CreatePyramidMap();
            }

            int width_Texture = Rt2dMask.Width;
            int height_Texture = Rt2dMask.Height;
            float texelScale_x = FeatherValue;
            float texelScale_y = FeatherValue;
            // The longer axis keeps FeatherValue and the shorter axis is scaled by the aspect
            // ratio, so the fraction times the side length matches. Example: 200x400 with
            // FeatherValue 0.01 gives x = 0.01 and y = 0.005; 0.01 * 200 and 0.005 * 400 both
            // equal 2.
            if (width_Texture < height_Texture)
            {
                texelScale_y = texelScale_x * ((float)width_Texture / (float)height_Texture);
            }
            else
            {
                texelScale_x = texelScale_y * ((float)height_Texture / (float)width_Texture);
            }
            GraphicsDevice.SetRenderTarget(Rt2dPass0_Mask);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            SharedClasses.LoaddedEffects.TriangleBlur.Parameters["delta"].SetValue(new Vector2(texelScale_x, 0));
            SharedClasses.LoaddedEffects.TriangleBlur.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(Rt2dMask, Vector2.Zero, Color.White);SBatch.End();

            GraphicsDevice.SetRenderTarget(Rt2dMask);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            SharedClasses.LoaddedEffects.TriangleBlur.Parameters["delta"].SetValue(new Vector2(0, texelScale_y));
            SharedClasses.LoaddedEffects.TriangleBlur.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(Rt2dPass0_Mask, Vector2.Zero, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Stamps Rt2dBlendResult onto a copy of the source in RT2dEff. If updateEffect is true,
        /// that copy is committed back into Text2DSource.
        /// </summary>
        void UpdateCloneEffect(bool updateEffect)
        {
            GraphicsDevice.SetRenderTarget(RT2dEff);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, SamplerState.PointClamp);
            SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
            // CloneSourcePos is held in display scale; dividing by SpriteScale gives source
            // pixels, and truncating snaps the patch to whole pixels under point sampling.
            Vector2 inputPosF = CloneSourcePos / SpriteScale;
            inputPosF.X = (int)inputPosF.X;
            inputPosF.Y = (int)inputPosF.Y;
            Vector2 origin = new Vector2((ClipWidth - 1) / 2, (ClipHeight - 1) / 2);
            SBatch.Draw(Rt2dBlendResult, inputPosF, null, Color.White, 0, origin, 1f, SpriteEffects.None, 0);
            SBatch.End();

            if (updateEffect)
            {
                // The cast requires Text2DSource to actually be a RenderTarget2D. RT2dEff is used
                // as an intermediate because a texture cannot be drawn while it is also the render
                // target.
                GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
                GraphicsDevice.Clear(Color.Transparent);
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, SamplerState.PointClamp);
                SBatch.Draw(RT2dEff, Vector2.Zero, Color.White);
                SBatch.End();
            }

            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Rebuilds Text2DSource from RT2dSourceBackup, with the current edited image layered on
        /// top through EffMask pass 0 using the eraser paint as inputTexture.
        /// </summary>
        void UpdateSourceForEraser()
        {
            // The current source is saved into RT2dEff first, because Text2DSource is overwritten
            // in the next step.
            GraphicsDevice.SetRenderTarget(RT2dEff);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2DSource, Vector2.Zero, Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(RT2dSourceBackup, Vector2.Zero, Color.White);
            SBatch.End();

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            EffMask.Parameters["inputTexture"].SetValue(PaintViewEraser.RT2dPaintBackup);
            EffMask.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(RT2dEff, Vector2.Zero, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Composes the on-screen control into RT2dControl. Holding BtnBeforeAfter shows only the
        /// plain image. Otherwise the view shows either the live clone patch or the mask-editing
        /// view with blue paint overlays.
        /// </summary>
        void UpdateLayout()
        {
            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);

            if (!BtnBeforeAfter.IsTouchCaptured)
            {
                if (IsCloneStarted)
                {
                    SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                    SBatch.Draw(Text2DSource, SpritePos, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);

                    // The patch position is converted to source pixels, and the source rectangle
                    // is trimmed so the patch never draws past the source edges.
                    Vector2 cloneSourceScaledPos = new Vector2(CloneSourcePos.X / SpriteScale, CloneSourcePos.Y / SpriteScale);

                    Vector2 origin = new Vector2((ClipWidth - 1) / 2, (ClipHeight - 1) / 2);
                    float x = cloneSourceScaledPos.X - origin.X;
                    float y = cloneSourceScaledPos.Y - origin.Y;
                    Rectangle rect_Source = new Rectangle(0, 0, Rt2dBlendResult.Width, Rt2dBlendResult.Height);
                    // Left overflow example: ClipWidth 101 gives origin.X 50; a position of 30
                    // gives x = -20, so Width = 81, X = 20 and the position becomes 50. With
                    // origin 50, texels 20..100 then land exactly at the left edge.
                    if (x < 0)
                    {
                        rect_Source.Width = (int)(ClipWidth + x);
                        rect_Source.X = (int)-x;
                        cloneSourceScaledPos.X += rect_Source.X;
                    }
                    else if (x > SizeSource.X - ClipWidth)
                    {
                        rect_Source.Width -= (int)(x - (SizeSource.X - ClipWidth));
                    }

                    if (y < 0)
                    {
                        rect_Source.Height = (int)(ClipHeight + y);
                        rect_Source.Y = (int)-y;
                        cloneSourceScaledPos.Y += rect_Source.Y;
                    }
                    else if (y > SizeSource.Y - ClipHeight)
                    {
                        rect_Source.Height -= (int)(y - (SizeSource.Y - ClipHeight));
                    }
                    cloneSourceScaledPos.X = (int)cloneSourceScaledPos.X;
                    cloneSourceScaledPos.Y = (int)cloneSourceScaledPos.Y;
                    // The clipped position is converted back to screen space by scaling with
                    // SpriteScale and offsetting by SpritePos.
                    Vector2 drawPos = cloneSourceScaledPos * SpriteScale + new Vector2(SpritePos.X, SpritePos.Y);
                    SBatch.Draw(Rt2dBlendResult, drawPos,
                        rect_Source, Color.White, 0, origin, SpriteScale, SpriteEffects.None, 0);
                    SBatch.End();
                }
                else
                {
                    SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                    SBatch.Draw(RT2dSourceBackup, SpritePos, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);
                    SBatch.End();

                    SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                    EffMask.Parameters["inputTexture"].SetValue(PaintViewEraser.RT2dPaintBackup);
                    EffMask.CurrentTechnique.Passes[0].Apply();
                    SBatch.Draw(Text2DSource, SpritePos, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);
                    SBatch.End();

                    // The clone paint is tinted blue twice: an additive pass with alpha 100, then
                    // a pass with the platform blend state at alpha 50. Its scale, PaintViewScale
                    // * SpriteScale, maps paint-view pixels onto the displayed sprite.
                    SBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);
                    SBatch.Draw(PaintViewClone.RT2dPaintBackup, SpritePos, null, Color.FromNonPremultiplied(0, 0, 255, 100), 0, Vector2.Zero,
                (PaintViewScale * SpriteScale), SpriteEffects.None, 0);
                    SBatch.End();

                    SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                    SBatch.Draw(PaintViewClone.RT2dPaintBackup, SpritePos, null, Color.FromNonPremultiplied(0, 0, 255, 50), 0, Vector2.Zero,
                (PaintViewScale * SpriteScale), SpriteEffects.None, 0);
                    SBatch.End();
                }
            }
            else
            {
                if (IsCloneStarted)
                {
                    SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                    SBatch.Draw(Text2DSource, SpritePos, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);
                    SBatch.End();
                }
                else
                {
                    SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                    SBatch.Draw(RT2dSourceBackup, SpritePos, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);
                    SBatch.End();
                }
            }

            // The corner arrows and center markers are shown only while cloning, with neither
            // button held and color adjustment off.
            if (IsCloneStarted && !BtnBeforeAfter.IsTouchCaptured && !BtnHideOutLine.IsTouchCaptured && !IsColorAdjustment)
            {
                // Arrow positions must be refreshed before the four arrows are drawn.
                UpdateArrowPosition();
                DrawText2d(Text2DLTArrow, Color.White);
                DrawText2d(Text2DRTArrow, Color.White);
                DrawText2d(Text2DLBArrow, Color.White);
                DrawText2d(Text2DRBArrow, Color.White);

                // Both markers are offset by SpritePos. Here CloneSourcePos is used directly, in
                // the display scale, unlike the divided value used for the patch itself.
                Vector2 inputPosF = SpritePos + CloneSourcePos;
                Vector2 targetPosF = SpritePos + SelectedText2d.Position;
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                SBatch.Draw(Text2dCenterIndicator, inputPosF, null, CenterIndicatorColor, 0, CenterIndicatorOrigin,
                    CenterIndicatorScale, SpriteEffects.None, 0);
                SBatch.Draw(Text2dCenterIndicator, targetPosF, null, CenterIndicatorColor, 0, CenterIndicatorOrigin,
                    CenterIndicatorScale, SpriteEffects.None, 0);
                SBatch.End();
            }

            GraphicsDevice.SetRenderTarget(null);
        }
    }
}
