/*
 * Holds the debug preview, sprite drawing, corner-arrow layout, result reset and teardown code for
 * the clone component. DrawText2d draws a Text2d shifted by SpritePos in its own sprite batch.
 * UpdateArrowPosition places four corner arrows around SelectedText2d, and ClearResult copies
 * RT2dSourceBackup back into Text2DSource. Unload takes the component out of the game, then
 * releases its animations, render targets and textures, and finally disposes the component itself.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Color = Microsoft.Xna.Framework.Color;

namespace XnaUI
{
    public partial class CloneComp : DrawableGameComponent
    {
        #region Field
        /// <summary>
        /// Backed by a byte, with explicit values so a cast to or from a number stays fixed.
        /// </summary>
        enum CloneModes : byte
        {
            Seamless = 0,
            Normal = 1
        }

        /// <summary>
        /// The values run in sequence and are not bit flags, so All is a case of its own and not a
        /// combination of the other three.
        /// </summary>
        enum UpdateSeamlessBlendModes
        {
            Blend = 0,
            Source = 1,
            Blur = 2,
            All = 3
        }
        #endregion

        /// <summary>
        /// Draws five intermediate render targets down the left edge, one below the next. It never
        /// calls Begin or End, so SBatch must already be open.
        /// </summary>
        void DrawClipImagesForTest()
        {
            float Test_Tex_HalfH = 300;

            // Scales each target so its shorter side is 300 pixels; for example, a 600x400 mask
            // gives a scale of 300/400 = 0.75 and a drawn height of 300.
            float LocalScale = Test_Tex_HalfH / System.Math.Min(Rt2dMask.Width, Rt2dMask.Height);
            float LocalHeight = LocalScale * Rt2dMask.Height;
            float Offset = 0;
            SBatch.Draw(Rt2dMask,
                Vector2.Zero,
                null,
                Color.White,
                0,
                Vector2.Zero,
                LocalScale,
                SpriteEffects.None,
                0f);
            // Moves down by the drawn height plus a 10 pixel gap, so the 300-high mask puts the
            // next image at y = 310.
            Offset += LocalHeight + 10;

            LocalScale = Test_Tex_HalfH / System.Math.Min(Rt2dPyramidMap.Width, Rt2dPyramidMap.Height);
            LocalHeight = LocalScale * Rt2dPyramidMap.Height;
            SBatch.Draw(Rt2dPyramidMap,
                new Vector2(0, Offset),
                null,
                Color.White,
                0,
                Vector2.Zero,
                LocalScale,
                SpriteEffects.None,
                0f);
            Offset += LocalHeight + 10;

            LocalScale = Test_Tex_HalfH / System.Math.Min(Rt2dBlendClip.Width, Rt2dBlendClip.Height);
            LocalHeight = LocalScale * Rt2dBlendClip.Height;
            SBatch.Draw(Rt2dBlendClip,
                new Vector2(0, Offset),
                null,
                Color.White,
                0,
                Vector2.Zero,
                LocalScale,
                SpriteEffects.None,
                0f);
            Offset += LocalHeight + 10;

            LocalScale = Test_Tex_HalfH / System.Math.Min(Rt2dBlendBlurMini.Width, Rt2dBlendBlurMini.Height);
            LocalHeight = LocalScale * Rt2dBlendBlurMini.Height;
            SBatch.Draw(Rt2dBlendBlurMini,
                new Vector2(0, Offset),
                null,
                Color.White,
                0,
                Vector2.Zero,
                LocalScale,
                SpriteEffects.None,
                0f);
            Offset += LocalHeight + 10;

            // This is the last image, so Offset is not advanced after it.
            LocalScale = Test_Tex_HalfH / System.Math.Min(RT2dSourceBlurMini.Width, RT2dSourceBlurMini.Height);
            LocalHeight = LocalScale * RT2dSourceBlurMini.Height;
            SBatch.Draw(RT2dSourceBlurMini,
                new Vector2(0, Offset),
                null,
                Color.White,
                0,
                Vector2.Zero,
                LocalScale,
                SpriteEffects.None,
                0f);
        }

        /// <summary>
        /// Opens and closes its own Immediate-mode batch, so it must not be called while SBatch is
        /// already between Begin and End. The position is offset by SpritePos, and IsFlip selects a
        /// horizontal mirror.
        /// </summary>
        private void DrawText2d(SharedClasses.Text2d text2d, Color color)
        {
            SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState);

            SBatch.Draw(text2d.Texture2D,
                text2d.Position + new Vector2(SpritePos.X, SpritePos.Y),
                null,
                color,
                text2d.Rotation,
                text2d.Origin,
                text2d.Scale,
                text2d.IsFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                0f);

            SBatch.End();
        }

        /// <summary>
        /// Every arrow takes the text's Position and Rotation, and only its Origin differs, so all
        /// four pivot with the text and stay on the corners of its rotated frame. The frame is the
        /// scaled texture plus FrameDistance; a 200x100 texture at scale 1 with FrameDistance 20
        /// gives 220x120 and an Offset of (110, 60).
        /// </summary>
        private void UpdateArrowPosition()
        {
            SharedClasses.Text2d text2d = SelectedText2d;
            float frameDistance = FrameDistance;
            float NewWidth = text2d.Texture2D.Width * text2d.Scale.X + frameDistance;
            float NewHeight = text2d.Texture2D.Height * text2d.Scale.Y + frameDistance;
            Vector2 NewSize = new Vector2(NewWidth, NewHeight);
            Vector2 Offset = new Vector2(NewWidth / 2, NewHeight / 2);

            /*
            Image Left-Top Position              +                     -                       +                      -                     + (RightBottom)
                                                 |                     |                       |                      |
                                                 |                     |                       |                      |
                                                 +--------------Offset Pos (center point)------------------------------
                                                 |                     |                       |                      |
                                                 |                     |                       |                      |
            */
            Vector2 LTOffset = new Vector2(Text2DLTArrow.Texture2D.Width / 2f, Text2DLTArrow.Texture2D.Height / 2f);
            // Origin is in unscaled arrow pixels, so the half-frame is divided by the arrow's
            // scale before half the arrow size is added. With a 32x32 arrow at scale 1 and the
            // example above, this gives (126, 76).
            Vector2 LTFinalOffset = (Offset / Text2DLTArrow.Scale) + LTOffset;
            // Mirrors X to the right side: -(126 - 32) = -94, with the same Y as the top-left
            // arrow.
            Vector2 RTOffset = new Vector2(
                -(LTFinalOffset.X - Text2DRTArrow.Texture2D.Width),
                LTFinalOffset.Y);
            // Mirrors Y to the bottom using RTOffset.Y, which equals LTFinalOffset.Y: -76 + 32 =
            // -44.
            Vector2 LBOffset = new Vector2(
                LTFinalOffset.X,
                -RTOffset.Y + Text2DLBArrow.Texture2D.Height);
            // The bottom-right corner takes its X from the right arrow and its Y from the bottom
            // arrow, giving (-94, -44) in the example.
            Vector2 RBOffset = new Vector2(
                RTOffset.X,
                LBOffset.Y);

            Text2DLTArrow.Position = text2d.Position;
            Text2DLTArrow.Origin = LTFinalOffset;
            Text2DLTArrow.Rotation = text2d.Rotation;

            Text2DRTArrow.Position = text2d.Position;
            Text2DRTArrow.Origin = RTOffset;
            Text2DRTArrow.Rotation = text2d.Rotation;

            Text2DLBArrow.Position = text2d.Position;
            Text2DLBArrow.Origin = LBOffset;
            Text2DLBArrow.Rotation = text2d.Rotation;

            Text2DRBArrow.Position = text2d.Position;
            Text2DRBArrow.Origin = RBOffset;
            Text2DRBArrow.Rotation = text2d.Rotation;
        }

        /// <summary>
        /// Undoes any painting by redrawing the stored backup. The cast throws unless Text2DSource
        /// really is a RenderTarget2D.
        /// </summary>
        public void ClearResult()
        {
            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            // Clears to transparent first so the backup's alpha is not blended over earlier
            // content.
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate,
                SharedClasses.PlatformSpec.BlendState,
                null,
                null,
                null);
            SBatch.Draw(RT2dSourceBackup, Vector2.Zero, Color.White);
            SBatch.End();

            // Switches back to the back buffer so later drawing goes to the screen.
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
        /// Disables the component, hides it and removes it from Game.Components, so the game loop
        /// no longer updates or draws it, before anything is released.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;

            Game.Components.Remove(this);

            // These two animations are unloaded without a null check, so they must exist; the
            // transform and scale animations are optional.
            FAnimationForFade.Unload();
            V4AnimationForResize.Unload();

            if (TransformAnimation != null)
                TransformAnimation.Unload();
            if (ScaleAnimation != null)
                ScaleAnimation.Unload();

            // The source texture is disposed only when the component owns it; otherwise it stays
            // alive for other holders.
            if (IsDisposeSourceAfterUnload)
            {
                Text2DSource.Dispose();
                Text2DSource = null;
            }
            // The seamless-blend targets may never have been created, so each one is checked for
            // null, then disposed and cleared.
            if (RT2dSourceBlurMini != null)
            {
                RT2dSourceBlurMini.Dispose();
                RT2dSourceBlurMini = null;
            }
            if (Rt2dBlendResult != null)
            {
                Rt2dBlendResult.Dispose();
                Rt2dBlendResult = null;
            }
            if (Rt2dBlendClip != null)
            {
                Rt2dBlendClip.Dispose();
                Rt2dBlendClip = null;
            }
            if (Rt2dBlendBlurMini != null)
            {
                Rt2dBlendBlurMini.Dispose();
                Rt2dBlendBlurMini = null;
            }
            if (Rt2dPass0_Mini != null)
            {
                Rt2dPass0_Mini.Dispose();
                Rt2dPass0_Mini = null;
            }
            if (Rt2dPass1_Mini != null)
            {
                Rt2dPass1_Mini.Dispose();
                Rt2dPass1_Mini = null;
            }
            if (Rt2dPyramidMap != null)
            {
                Rt2dPyramidMap.Dispose();
                Rt2dPyramidMap = null;
            }
            if (Rt2dMask != null)
            {
                Rt2dMask.Dispose();
                Rt2dMask = null;
            }
            if (Rt2dPass0_Mask != null)
            {
                Rt2dPass0_Mask.Dispose();
                Rt2dPass0_Mask = null;
            }

            PaintViewEraser.Unload();
            PaintViewClone.Unload();

            // These resources are disposed without checks, so they must exist. Because the fields
            // are nulled, a second call to Unload throws NullReferenceException.
            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dEff.Dispose();
            RT2dEff = null;
            RT2dSourceBackup.Dispose();
            RT2dSourceBackup = null;
            Text2DPoint_White.Dispose();
            Text2DPoint_White = null;
            Text2DPoint_Black.Dispose();
            Text2DPoint_Black = null;
            Text2DFade.Dispose();
            Text2DFade = null;

            Text2DLTArrow.Unload();
            Text2DLTArrow = null;
            Text2DRTArrow.Unload();
            Text2DRTArrow = null;
            Text2DLBArrow.Unload();
            Text2DLBArrow = null;
            Text2DRBArrow.Unload();
            Text2DRBArrow = null;
            text2d_Mouse.Unload();
            text2d_Mouse = null;
            SelectedText2d.Unload();
            SelectedText2d = null;

            // The public Dispose of GameComponent calls Dispose(true), which the override above
            // forwards to the base.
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
