/*
 * Builds the render targets for a seamless clone and composites them.
 * UpdateClipAndBlendForSeamlessClone converts the selected sprite's position and the clone source
 * position into texture pixels. Depending on the mode, it then redraws the rotated and flipped
 * blend clip and two clips of Text2DSource padded with mirrored copies, and blurs those two with
 * PyramidBlur. It always ends by running EffSeamlessClone over Rt2dBlendClip into Rt2dBlendResult,
 * so targets the mode skipped keep their earlier content. CreatePyramidMap renders Rt2dMask into a
 * small target, then repeatedly runs the Pyramid effect between two targets and lays the mask back
 * over each result.
 */
namespace XnaUI;

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedClasses;

public partial class CloneComp : DrawableGameComponent
{
	/// <summary>
	/// Mode selects the work: All redraws everything; Blend redraws Rt2dBlendClip and the blend
	/// blur; Source redraws only the source blur; Blur redraws both blurs but not Rt2dBlendClip.
	/// Any other value goes straight to the composite.
	/// </summary>
	private void UpdateClipAndBlendForSeamlessClone(UpdateSeamlessBlendModes updateSeamlessBlendMode)
	{
		// Positions are divided by SpriteScale and truncated to whole texture pixels, e.g. X 151
		// with SpriteScale 0.5 gives 302. org becomes the blend clip's draw origin and clOrg the
		// source clip's.
		Vector2 org = new((int)(SelectedText2d.Position.X / SpriteScale), (int)(SelectedText2d.Position.Y / SpriteScale));
		Vector2 clOrg = new((int)(CloneSourcePos.X / SpriteScale), (int)(CloneSourcePos.Y / SpriteScale));
		// Draw scale relative to the sprite's own scale, using only its X component, e.g.
		// SpriteScale 1 and Scale.X 2 gives 0.5; sclBlur carries the same ratio into the smaller
		// blur clip.
		float scl = SpriteScale / SelectedText2d.Scale.X;
		float sclBlur = scl * BlurClipScale;

		SpriteEffects spftools = SpriteEffects.None;

		// Flip flags and origin change together: a flipped image's local coordinates run mirrored,
		// so the origin is reflected to keep the same texel at the pivot, e.g. Width 200 and org.X
		// 50 becomes 150.
		if (IsFlipH && IsFlipV)
		{
			org = new Vector2(Text2DSource.Width - org.X, Text2DSource.Height - org.Y);
			spftools = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
		}
		else if (IsFlipH)
		{
			org = new Vector2(Text2DSource.Width - org.X, org.Y);
			spftools = SpriteEffects.FlipHorizontally;
		}
		else if (IsFlipV)
		{
			org = new Vector2(org.X, Text2DSource.Height - org.Y);
			spftools = SpriteEffects.FlipVertically;
		}

		// Rt2D Blend, which is drawn as blend mode "Add" in the shader
		if (updateSeamlessBlendMode == UpdateSeamlessBlendModes.All || updateSeamlessBlendMode == UpdateSeamlessBlendModes.Blend)
		{
			// Create first the right blend clip for the shader:
			GraphicsDevice.SetRenderTarget(Rt2dBlendClip);
			// Transparent clear, so pixels outside the rotated sprite stay at zero alpha when this
			// clip is drawn through EffSeamlessClone.
			GraphicsDevice.Clear(Color.Transparent);

			// The sprite is drawn at the clip centre, (ClipWidth - 1) / 2, e.g. 128 for a 257-wide
			// clip, so org lands in the middle of Rt2dBlendClip whatever the rotation.
			SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

			// IMPORTANT: Is shifted!! (by the center)
			SBatch.Draw(Text2DSource, new Vector2((ClipWidth - 1f) / 2f, (ClipHeight - 1f) / 2f), null, Color.White,
				SelectedText2d.Rotation, org, scl, spftools, 0);
			SBatch.End();

			GraphicsDevice.SetRenderTarget(null);
		}

		// Source and Blend, which are drawn as blend mode "Source" in the shader
		if (updateSeamlessBlendMode == UpdateSeamlessBlendModes.All || updateSeamlessBlendMode == UpdateSeamlessBlendModes.Blur ||
			updateSeamlessBlendMode == UpdateSeamlessBlendModes.Source)
		{
			// Create the  blend blur clips for the shader:
			CreateSourceClip(ref RT2dSourceBlurMini, BlurClipScale, BlurTextureOrigin, clOrg);
			// The source clip is neither rotated nor flipped: it uses the raw clOrg and
			// BlurClipScale, and the target is then passed by ref to PyramidBlur.
			PyramidBlur(ref RT2dSourceBlurMini, true);
		}

		// Unlike the source clip, the blend blur uses the flip-adjusted org and sclBlur, and
		// CreateBlendClip also applies the sprite's rotation.
		if (updateSeamlessBlendMode == UpdateSeamlessBlendModes.All || updateSeamlessBlendMode == UpdateSeamlessBlendModes.Blur ||
			updateSeamlessBlendMode == UpdateSeamlessBlendModes.Blend)
		{
			// Create the  blend blur clips for the shader:
			CreateBlendClip(ref Rt2dBlendBlurMini, sclBlur, BlurTextureOrigin, org);
			PyramidBlur(ref Rt2dBlendBlurMini, true);
		}

		// Now all is in RAM - lets go!
		GraphicsDevice.SetRenderTarget(Rt2dBlendResult);
		// This composite runs for every mode, reusing whatever the intermediate targets already
		// hold.
		GraphicsDevice.Clear(Color.Transparent);

		SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

		EffSeamlessClone.Parameters["sourceTexture"].SetValue(RT2dSourceBlurMini);
		EffSeamlessClone.Parameters["blendBlurTexture"].SetValue(Rt2dBlendBlurMini);
		EffSeamlessClone.Parameters["maskTexture"].SetValue(Rt2dMask);
		EffSeamlessClone.Parameters["opacity"].SetValue(OpacityValue);

		// Reciprocal size of the blend clip, e.g. a 256-pixel-wide clip gives 0.00390625.
		EffSeamlessClone.Parameters["res"].SetValue(new Vector2(1f / Rt2dBlendClip.Width, 1f / Rt2dBlendClip.Height));
		// Apply comes after every SetValue so the pass sees this call's values; in Immediate mode
		// the applied effect stays in use for the Draw below.
		EffSeamlessClone.CurrentTechnique.Passes[0].Apply();

		// The clip itself is the drawn texture, so it reaches the shader through the sprite batch,
		// not a named parameter.
		SBatch.Draw(Rt2dBlendClip, Vector2.Zero, Color.White);
		SBatch.End();

		// Back to Normal
		GraphicsDevice.SetRenderTarget(null);
	}

	/// <summary>
	/// Draws Text2DSource unrotated with origin at pos into text2D, surrounded by mirrored copies,
	/// so the area past a texture edge holds a reflection instead of transparency before the blur
	/// samples it.
	/// </summary>
	private void CreateSourceClip(ref RenderTarget2D text2D, float scale, Vector2 pos, Vector2 origin)
	{
		GraphicsDevice.SetRenderTarget(text2D);
		GraphicsDevice.Clear(Color.Transparent);

		SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

		// The brightness/contrast pass is applied only when a value differs from its neutral
		// default. Opacity is forced to 1 because OpacityValue is handed to EffSeamlessClone at
		// composite time.
		if (BrightnessValue != 0 || ContrastValue != 0 || OpacityValue != 1)
		{
			EffBrightnessAndContrast.Parameters["Brightness"].SetValue(BrightnessValue);
			EffBrightnessAndContrast.Parameters["Contrast"].SetValue(ContrastValue);
			EffBrightnessAndContrast.Parameters["Opacity"].SetValue(1f);
			EffBrightnessAndContrast.Parameters["inputTextureMask"].SetValue(Text2DPoint_White);
			EffBrightnessAndContrast.CurrentTechnique.Passes[0].Apply();
		}

		Vector2 addOrigin = Vector2.Zero, addTwin = Vector2.Zero;
		bool xOff = false, yOff = false;

		// Half extent of the clip in source pixels, compared below with the distance from origin
		// to each texture edge, e.g. pos 64 at scale 0.5 gives 128.
		Sizef orgSize = new(pos.X / scale, pos.Y / scale);

		// Clone shadows/ports around the center:
		if (origin.X > (Text2DSource.Width / 2))
		{
			// Origin in the right half, so the right edge is nearer: addOrigin places a copy one
			// texture width to the right and addTwin one to the left. E.g. Width 100 and origin.X
			// 70 give -30 and 170; xOff is set when those 30 pixels to the edge are fewer than the
			// half extent.
			addOrigin.X = origin.X - Text2DSource.Width;
			addTwin.X = Text2DSource.Width + origin.X;
			if (-addOrigin.X < orgSize.Width)
				xOff = true;
		}
		else
		{
			// Left-half case, e.g. origin.X 20 gives addOrigin.X 120 (copy to the left) and
			// addTwin.X -80 (copy to the right); xOff is set when 20 is below the half extent.
			addOrigin.X = Text2DSource.Width + origin.X;
			addTwin.X = origin.X - Text2DSource.Width;
			if (origin.X < orgSize.Width)
				xOff = true;
		}
		// Same selection on the vertical axis.
		if (origin.Y > (Text2DSource.Height / 2))
		{
			addOrigin.Y = origin.Y - Text2DSource.Height;
			addTwin.Y = Text2DSource.Height + origin.Y;
			if (-addOrigin.Y < orgSize.Height)
				yOff = true;
		}
		else
		{
			addOrigin.Y = Text2DSource.Height + origin.Y;
			addTwin.Y = origin.Y - Text2DSource.Height;
			if (origin.Y < orgSize.Height)
				yOff = true;
		}

		// The diagonal copy is flipped on both axes and drawn only when both near edges fall
		// inside the clip. All copies come before the main image, so the main image draws over any
		// overlap.
		if (xOff & yOff)
			SBatch.Draw(Text2DSource, new Vector2(pos.X, pos.Y), null, Color.White, 0,
				new Vector2(addOrigin.X,
				addOrigin.Y), scale,
				SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 0);

		// The horizontal neighbour is mirrored horizontally only, so its seam column matches the
		// main image's edge column.
		if (xOff)
			SBatch.Draw(Text2DSource, new Vector2(pos.X, pos.Y), null, Color.White, 0,
				new Vector2(addOrigin.X, origin.Y), scale, SpriteEffects.FlipHorizontally, 0);

		// Far-side copies are drawn only when ClipWidth, compared unscaled, exceeds the texture
		// width.
		if (ClipWidth > Text2DSource.Width)
		{
			SBatch.Draw(Text2DSource, new Vector2(pos.X, pos.Y), null, Color.White, 0, new Vector2(addTwin.X,
				origin.Y), scale, SpriteEffects.FlipHorizontally, 0);
			SBatch.Draw(Text2DSource, new Vector2(pos.X, pos.Y), null, Color.White, 0, new Vector2(addTwin.X,
				addOrigin.Y), scale, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 0);
		}

		if (yOff)
			SBatch.Draw(Text2DSource, new Vector2(pos.X, pos.Y), null, Color.White, 0,
				new Vector2(origin.X, addOrigin.Y), scale, SpriteEffects.FlipVertically, 0);

		// Vertical counterpart of the far-side copies, keyed on ClipHeight.
		if (ClipHeight > Text2DSource.Height)
		{
			SBatch.Draw(Text2DSource, new Vector2(pos.X, pos.Y), null, Color.White, 0, new Vector2(origin.X,
				addTwin.Y), scale, SpriteEffects.FlipVertically, 0);
			SBatch.Draw(Text2DSource, new Vector2(pos.X, pos.Y), null, Color.White, 0, new Vector2(addOrigin.X,
				addTwin.Y), scale, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 0);
		}

		// The far corner needs the clip to exceed the texture on both axes.
		if (ClipWidth > Text2DSource.Width && ClipHeight > Text2DSource.Height)
			SBatch.Draw(Text2DSource, new Vector2(pos.X, pos.Y), null, Color.White, 0, new Vector2(addTwin.X, addTwin.Y), scale,
				SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 0);

		// Draw the new main:
		SBatch.Draw(Text2DSource, pos, null, Color.White, 0, origin, scale, SpriteEffects.None, 0);

		SBatch.End();
	}

	/// <summary>
	/// Same mirrored padding as CreateSourceClip, but with the sprite's rotation and flip state and
	/// without the brightness/contrast pass.
	/// </summary>
	private void CreateBlendClip(ref RenderTarget2D text2D, float scale, Vector2 pos, Vector2 origin)
	{
		GraphicsDevice.SetRenderTarget(text2D);
		GraphicsDevice.Clear(Color.Transparent);

		SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

		Vector2 addOrigin = Vector2.Zero, addTwin = Vector2.Zero;
		bool xOff = false, yOff = false;
		Sizef orgSize = new(pos.X / scale, pos.Y / scale);
		float rotation = (float)SelectedText2d.Rotation;
		// The half extent is widened to the bounding box of the rotated clip and rounded up, e.g.
		// 50 by 30 becomes 30 by 50 at 90 degrees and 57 by 57 at 45 degrees.
		float newWidth = (float)Math.Ceiling(Math.Abs(Math.Sin(rotation) * orgSize.Height) + Math.Abs(Math.Cos(rotation) * orgSize.Width));
		float newHeight = (float)Math.Ceiling(Math.Abs(Math.Sin(rotation) * orgSize.Width) + Math.Abs(Math.Cos(rotation) * orgSize.Height));

		orgSize.Width = newWidth;
		orgSize.Height = newHeight;

		// Clone shadows/ports around the center:
		if (origin.X > (Text2DSource.Width / 2))
		{
			addOrigin.X = origin.X - Text2DSource.Width;
			addTwin.X = Text2DSource.Width + origin.X;
			if (-addOrigin.X < orgSize.Width)
				xOff = true;
		}
		else
		{
			addOrigin.X = Text2DSource.Width + origin.X;
			addTwin.X = origin.X - Text2DSource.Width;
			if (origin.X < orgSize.Width)
				xOff = true;
		}
		if (origin.Y > (Text2DSource.Height / 2))
		{
			addOrigin.Y = origin.Y - Text2DSource.Height;
			addTwin.Y = Text2DSource.Height + origin.Y;
			if (-addOrigin.Y < orgSize.Height)
				yOff = true;
		}
		else
		{
			addOrigin.Y = Text2DSource.Height + origin.Y;
			addTwin.Y = origin.Y - Text2DSource.Height;
			if (origin.Y < orgSize.Height)
				yOff = true;
		}

		// These flags apply to the main image only; each copy derives its own flags from IsFlipH
		// and IsFlipV.
		SpriteEffects spfToolsOrigImg = SpriteEffects.None;

		// Do Flipping
		if (IsFlipH && IsFlipV)
		{
			spfToolsOrigImg = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
		}
		else if (IsFlipH)
		{
			spfToolsOrigImg = SpriteEffects.FlipHorizontally;
		}
		else if (IsFlipV)
		{
			spfToolsOrigImg = SpriteEffects.FlipVertically;
		}


		// On its mirror axis, a copy's flip is the inverse of the main image's: beside a
		// horizontally flipped image the copy is drawn unflipped, which is still its mirror. On
		// the other axis the copy follows the main image.
		if (xOff & yOff)
			SBatch.Draw(Text2DSource, new Vector2(pos.X, pos.Y), null, Color.White, SelectedText2d.Rotation, new Vector2(addOrigin.X,
				addOrigin.Y), scale, (IsFlipH ? SpriteEffects.None : SpriteEffects.FlipHorizontally) | (IsFlipV ? SpriteEffects.None : SpriteEffects.FlipVertically), 0);

		if (xOff)
			SBatch.Draw(Text2DSource, new Vector2(pos.X, pos.Y), null, Color.White, SelectedText2d.Rotation, new Vector2(addOrigin.X, origin.Y), scale,
				(IsFlipH ? SpriteEffects.None : SpriteEffects.FlipHorizontally) | (IsFlipV ? SpriteEffects.FlipVertically : SpriteEffects.None), 0);

		if (ClipWidth > Text2DSource.Width)
		{
			SBatch.Draw(Text2DSource, new Vector2(pos.X, pos.Y), null, Color.White, SelectedText2d.Rotation, new Vector2(addTwin.X,
				origin.Y), scale, (IsFlipH ? SpriteEffects.None : SpriteEffects.FlipHorizontally) | (IsFlipV ? SpriteEffects.FlipVertically : SpriteEffects.None), 0);
			SBatch.Draw(Text2DSource, new Vector2(pos.X, pos.Y), null, Color.White, SelectedText2d.Rotation, new Vector2(addTwin.X,
				addOrigin.Y), scale, (IsFlipH ? SpriteEffects.None : SpriteEffects.FlipHorizontally) | (IsFlipV ? SpriteEffects.None : SpriteEffects.FlipVertically), 0);
		}

		if (yOff)
			SBatch.Draw(Text2DSource, new Vector2(pos.X, pos.Y), null, Color.White, SelectedText2d.Rotation, new Vector2(origin.X,
				addOrigin.Y), scale, (IsFlipH ? SpriteEffects.FlipHorizontally : SpriteEffects.None) | (IsFlipV ? SpriteEffects.None : SpriteEffects.FlipVertically), 0);

		if (ClipHeight > Text2DSource.Height)
		{
			SBatch.Draw(Text2DSource, new Vector2(pos.X, pos.Y), null, Color.White, SelectedText2d.Rotation, new Vector2(origin.X,
				addTwin.Y), scale, (IsFlipH ? SpriteEffects.FlipHorizontally : SpriteEffects.None) | (IsFlipV ? SpriteEffects.None : SpriteEffects.FlipVertically), 0);
			SBatch.Draw(Text2DSource, new Vector2(pos.X, pos.Y), null, Color.White, SelectedText2d.Rotation, new Vector2(addOrigin.X,
				addTwin.Y), scale, (IsFlipH ? SpriteEffects.None : SpriteEffects.FlipHorizontally) | (IsFlipV ? SpriteEffects.None : SpriteEffects.FlipVertically), 0);
		}

		if (ClipWidth > Text2DSource.Width && ClipHeight > Text2DSource.Height)
			SBatch.Draw(Text2DSource, new Vector2(pos.X, pos.Y), null, Color.White, SelectedText2d.Rotation, new Vector2(addTwin.X,
				addTwin.Y), scale, (IsFlipH ? SpriteEffects.None : SpriteEffects.FlipHorizontally) | (IsFlipV ? SpriteEffects.None : SpriteEffects.FlipVertically), 0);

		// Draw the new main:
		SBatch.Draw(Text2DSource, pos, null, Color.White, SelectedText2d.Rotation, origin, scale, spfToolsOrigImg, 0);
		SBatch.End();
	}

	/// <summary>
	/// Renders Rt2dMask into Rt2dPass0_Mini, then alternates the Pyramid effect between
	/// Rt2dPyramidMap and Rt2dPass1_Mini 64 times, drawing Pass0 over each result, and leaves the
	/// last state in Rt2dPyramidMap.
	/// </summary>
	private void CreatePyramidMap()
	{
		float xRes = Rt2dPyramidMap.Width, yRes = Rt2dPyramidMap.Height;

		// Downscale:
		GraphicsDevice.SetRenderTarget(Rt2dPass0_Mini);
		GraphicsDevice.Clear(Color.Transparent);

		SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

		EffMask.Parameters["inputTexture"].SetValue(Rt2dMask);
		// Pass 1 of EffMask is used; the drawn texture is only stretched over the whole target,
		// while the effect reads Rt2dMask through inputTexture.
		EffMask.CurrentTechnique.Passes[1].Apply();

		SBatch.Draw(Text2DPoint_Black, new Rectangle(0, 0, Rt2dPass0_Mini.Width, Rt2dPass0_Mini.Height), Color.White);
		SBatch.End();

		// Stepwise blur:
		GraphicsDevice.SetRenderTarget(Rt2dPass1_Mini);
		// Copies the mask, scaled to Pass1's size over a black clear, as the loop's first input.
		GraphicsDevice.Clear(Color.Black);
		SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
		SBatch.Draw(Rt2dPass0_Mini, new Rectangle(0, 0, Rt2dPass1_Mini.Width, Rt2dPass1_Mini.Height), Color.White);
		SBatch.End();

		// Radius 8 is expressed as a UV step (rxa, rya) and as 8/255 (ra); dMax is a third of the
		// smaller side over 255. E.g. a 256 by 128 map gives rxa 0.03125, rya 0.0625, ra about
		// 0.0314 and dMax about 0.167.
		float normalize = 1f / 255f;
		float radius = 4 * 2;
		float rxa = radius / xRes, rya = radius / yRes;
		float ra = radius * normalize;
		float dMax = (float)(Math.Min(xRes, yRes) * 0.3333f * normalize);

		LoaddedEffects.Pyramid.Parameters["rxa"].SetValue(rxa);
		LoaddedEffects.Pyramid.Parameters["rya"].SetValue(rya);
		LoaddedEffects.Pyramid.Parameters["ra"].SetValue(ra);
		LoaddedEffects.Pyramid.Parameters["dMax"].SetValue(dMax);

		// Each iteration runs the effect twice, ping-ponging so no target is read while it is
		// being written.
		for (int passes = 32, i = 0; i < passes; i++)
		{
			GraphicsDevice.SetRenderTarget(Rt2dPyramidMap);
			GraphicsDevice.Clear(Color.Transparent);
			SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
			LoaddedEffects.Pyramid.CurrentTechnique.Passes[0].Apply();
			// Drawn at Vector2.Zero unscaled, so the source maps one-to-one only when both targets
			// share a size.
			SBatch.Draw(Rt2dPass1_Mini, Vector2.Zero, Color.White);
			SBatch.End();

			// Pass0 is laid back on top with alpha blending after every step, overwriting the
			// effect's output wherever Pass0 is opaque.
			SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
			SBatch.Draw(Rt2dPass0_Mini, Vector2.Zero, Color.White);
			SBatch.End();

			// Pos
			GraphicsDevice.SetRenderTarget(Rt2dPass1_Mini);
			GraphicsDevice.Clear(Color.Transparent);
			SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
			LoaddedEffects.Pyramid.CurrentTechnique.Passes[0].Apply();
			SBatch.Draw(Rt2dPyramidMap, Vector2.Zero, Color.White);
			SBatch.End();

			SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
			SBatch.Draw(Rt2dPass0_Mini, Vector2.Zero, Color.White);
			SBatch.End();
		}

		// Last pass:
		GraphicsDevice.SetRenderTarget(Rt2dPyramidMap);
		// The final copy moves Pass1, the last target written, into Rt2dPyramidMap without the
		// effect.
		GraphicsDevice.Clear(Color.Transparent);
		SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
		SBatch.Draw(Rt2dPass1_Mini, Vector2.Zero, Color.White);
		SBatch.End();
	}

}
