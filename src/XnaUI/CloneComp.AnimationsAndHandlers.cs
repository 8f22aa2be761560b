/*
 * Animates the clone panel's controls in and out and handles their clicks, slider changes and
 * touch captures. Opening slides in only the base controls (function switch, OK, Cancel, brush
 * slider). ShowCloneComponents swaps those out for the clone adjustment controls, and
 * HideCloneComponents swaps them back. Each handler that changes a clone setting stores the value
 * in a field and rebuilds clip and blend, using the normal or the seamless path depending on
 * CloneMode. It then sets the shared IsUpdateLayoutInDraw flag. Closing unloads the adjustment
 * controls, slides out the base controls and starts a fade whose finished handler unloads the
 * component.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;

namespace XnaUI
{
    public partial class CloneComp : DrawableGameComponent
    {
        /// <summary>
        /// Each of Rectf's four components is divided by PlatformSpec.Scale, and a new value is
        /// returned without changing Rectf. For example, with Scale 2 a Rectf of (100, 40, 600,
        /// 200) becomes (50, 20, 300, 100).
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale); ;
        }

        /// <summary>
        /// Each base control starts offset downward by RealResolution.Height minus its own Y, which
        /// puts its top at the bottom edge of the screen, and eases back to a zero offset over
        /// Duralation. With a height of 800 and a control at Y 700, the start offset is (0, 100).
        /// </summary>
        private void ComponentOpenAnimation()
        {
            SwitchFuncButtons.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero,
                                                     Duralation, Delay, false, false);

            // In demo mode the OK button is never animated in; the close path unloads it directly
            // instead.
            if (!IsDemo)
                OkButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero,
                                                     Duralation, Delay, false, false);

            CancelButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero,
                                                     Duralation, Delay, false, false);

            SliderBrushSize.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero,
                                                     Duralation, Delay, false, false);

        }

        /// <summary>
        /// Mirrors the opening: each base control moves from a zero offset down to the bottom edge,
        /// with the two values going from 1 to 0.8. It uses a fixed 0.4 duration instead of
        /// Duralation and passes true for both trailing flags, unlike ShowCloneComponents, which
        /// passes true then false.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float tempduralation = 0.4f;
            SwitchFuncButtons.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y),
                                                     tempduralation, Delay, true, true);

            // Demo mode skipped animating the OK button on open, so here it is unloaded at once
            // rather than slid out.
            if (!IsDemo)
                OkButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                                                     tempduralation, Delay, true, true);
            else
                OkButton.Unload();

            CancelButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                                                     tempduralation, Delay, true, true);


            SliderBrushSize.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y),
                                                     tempduralation, Delay, true, true);

            // The adjustment controls are not slid out; they are unloaded immediately, whether or
            // not ShowCloneComponents had brought them in.
            BtnReset.Unload();
            BtnBack.Unload();
            BtnNext.Unload();
            SwitchCloneStyle.Unload();
            SliderOpacity.Unload();
            SliderFeather.Unload();
            SliderBrightness.Unload();
            SliderContrast.Unload();
            BtnFlipH.Unload();
            BtnFlipV.Unload();
            BtnHideOutLine.Unload();
            BtnBeforeAfter.Unload();

            // The fade runs alongside the slide-out. When it finishes, FAnimationForFade_Finished
            // unloads the whole component.
            FadeCloseAnimation();

        }

        /// <summary>
        /// Visible and Enabled are set before the fade starts, so the component is drawn and
        /// updated from the fade's first frame. The fade is initialised with start 1 and end 0,
        /// using linear easing over FadeAnimDuralation.
        /// </summary>
        public void FadeOpenAnimation()
        {
            Visible = true;
            Enabled = true;
            FAnimationForFade.Init(1, 0f, XNAAnimation.Linear.EaseNone, FadeAnimDuralation, false, false, 0f);
        }

        /// <summary>
        /// Enabled stays true so the game keeps calling this component's Update while it closes.
        /// IsDisposing marks that closing has begun. The fade runs the reverse way from
        /// FadeOpenAnimation, from 0 to 1.
        /// </summary>
        public void FadeCloseAnimation()
        {
            Enabled = true;
            IsDisposing = true;
            FAnimationForFade.Init(0, 1f, XNAAnimation.Linear.EaseNone, FadeAnimDuralation, false, false, 0f);
        }

        /// <summary>
        /// The same handler serves both fades, and only a Fade above 0.5 leads to Unload. The
        /// closing fade is initialised to end at 1; the opening fade ends at 0.
        /// </summary>
        private void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            if (Fade > 0.5f)
            {
                Unload();
            }
        }

        /// <summary>
        /// Swaps the base controls for the adjustment controls. The base controls move down to the
        /// bottom edge in half of Duralation, with values going from 1 to 0.8. The adjustment
        /// controls rise from the bottom edge to a zero offset over the full Duralation, with
        /// values going from 0 to 1.
        /// </summary>
        private void ShowCloneComponents()
        {
            if (!IsDemo)
                OkButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Duralation / 2, Delay, true, false);

            CancelButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Duralation / 2, Delay, true, false);

            SwitchFuncButtons.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Duralation / 2, Delay, true, false);

            SliderBrushSize.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Duralation / 2, Delay, true, false);

            BtnReset.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnReset.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            BtnBack.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnBack.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            BtnNext.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnNext.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            BtnFlipH.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnFlipH.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            BtnFlipV.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnFlipV.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            SwitchCloneStyle.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchCloneStyle.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            SliderOpacity.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            SliderFeather.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderFeather.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            SliderBrightness.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrightness.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            SliderContrast.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderContrast.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            // The outline and before/after buttons get no slide animation; they are switched on
            // directly.
            BtnHideOutLine.Visible = true;
            BtnHideOutLine.Enabled = true;

            BtnBeforeAfter.Visible = true;
            BtnBeforeAfter.Enabled = true;

        }

        /// <summary>
        /// Reverse of ShowCloneComponents, using the same argument patterns with the two control
        /// groups' roles exchanged.
        /// </summary>
        private void HideCloneComponents()
        {
            SwitchCloneStyle.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchCloneStyle.Rectf.Y), Duralation / 2, Delay, true, false);

            SliderContrast.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero,
                                                          new Vector2(0, PlatformSpec.RealResolution.Height - SliderContrast.Rectf.Y), Duralation / 2, Delay, true, false);

            SliderBrightness.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero,
                                                         new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrightness.Rectf.Y), Duralation / 2, Delay, true, false);

            SliderOpacity.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero,
                                                      new Vector2(0, PlatformSpec.RealResolution.Height - SliderOpacity.Rectf.Y), Duralation / 2, Delay, true, false);

            SliderFeather.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero,
                                                      new Vector2(0, PlatformSpec.RealResolution.Height - SliderFeather.Rectf.Y), Duralation / 2, Delay, true, false);


            BtnFlipV.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero,
                                                     new Vector2(0, PlatformSpec.RealResolution.Height - BtnFlipV.Rectf.Y), Duralation / 2, Delay, true, false);

            BtnFlipH.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnFlipH.Rectf.Y), Duralation / 2, Delay, true, false);

            BtnNext.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnNext.Rectf.Y), Duralation / 2, Delay, true, false);

            BtnBack.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnBack.Rectf.Y), Duralation / 2, Delay, true, false);

            BtnReset.SetMatrixAnimation(XNAAnimation.Elastic.EaseIn, XNAAnimation.Elastic.EaseInOut, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnReset.Rectf.Y), Duralation / 2, Delay, true, false);


            // The base controls return with the same arguments that ComponentOpenAnimation uses.
            SwitchFuncButtons.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            CancelButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            if (!IsDemo)
                OkButton.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),  Vector2.Zero, Duralation, Delay, false, false);

            SliderBrushSize.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            // Only the outline button is switched off here; BtnBeforeAfter keeps whatever state it
            // had.
            BtnHideOutLine.Visible = false;
            BtnHideOutLine.Enabled = false;

        }

        /// <summary>
        /// Discards the current clone work without applying it. It clears the eraser view to white
        /// and the clone view to transparent, and resets IsCloneStarted. The same reset appears in
        /// BtnNext_Clicked.
        /// </summary>
        private void BtnBack_Clicked(object sender, EventArgs e)
        {
            PaintViewEraser.Clear(Color.White);

            PaintViewClone.Clear(Color.Transparent);
            IsCloneStarted = false;
            IsUpdateLayoutInDraw = true;


            // The before/after button is offered only once an image change has been applied.
            // IsImageModified is set only by BtnNext_Clicked, so before the first Next it stays
            // hidden.
            if (IsImageModified)
            {
                BtnBeforeAfter.Visible = true;
                BtnBeforeAfter.Enabled = true;
            }
            else
            {
                BtnBeforeAfter.Visible = false;
                BtnBeforeAfter.Enabled = false;
            }

            bool fromSys = false;

            // A system back key carries its own event args. When its IsForceExit is set, the
            // Cancel button is fired as well, so a forced back also leaves the component rather
            // than only resetting the clone.
            if (e is SystemBackKeyPressed)
            {
                fromSys = ((SystemBackKeyPressed)e).IsForceExit;
            }

            if (fromSys)
            {
                CancelButton.FireButtonClicked(false);
            }

        }

        /// <summary>
        /// Applies the clone through UpdateCloneEffect(true) before the paint views are cleared. It
        /// then resets the same state as Back.
        /// </summary>
        private void BtnNext_Clicked(object sender, EventArgs e)
        {

            UpdateCloneEffect(true);

            PaintViewEraser.Clear(Color.White);


            PaintViewClone.Clear(Color.Transparent);
            IsCloneStarted = false;
            IsUpdateLayoutInDraw = true;

            // Setting IsImageModified here means later Back clicks keep the before/after button
            // visible.
            IsImageModified = true;

            BtnBeforeAfter.Visible = true;
            BtnBeforeAfter.Enabled = true;

        }

        /// <summary>
        /// Flipping toggles the flag and rebuilds clip and blend. In seamless mode it uses
        /// UpdateSeamlessBlendModes.All, which slider changes do not use.
        /// </summary>
        private void BtnFlipV_Clicked(object sender, EventArgs e)
        {
            IsFlipV = !IsFlipV;

            if (CloneMode == CloneModes.Normal)
            {
                UpdateClipAndBlendForNormalClone();
            }
            else
            {
                UpdateClipAndBlendForSeamlessClone(UpdateSeamlessBlendModes.All);
            }

            IsUpdateLayoutInDraw = true;

        }

        /// <summary>
        /// Same as BtnFlipV_Clicked, but for the horizontal flag.
        /// </summary>
        private void BtnFlipH_Clicked(object sender, EventArgs e)
        {
            IsFlipH = !IsFlipH;

            if (CloneMode == CloneModes.Normal)
            {
                UpdateClipAndBlendForNormalClone();
            }
            else
            {
                UpdateClipAndBlendForSeamlessClone(UpdateSeamlessBlendModes.All);
            }

            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Pressing and releasing the before/after button only sets the layout flag, so the view is
        /// refreshed at both moments.
        /// </summary>
        private void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        private void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Same pattern as the before/after handlers: both the start and the end of a capture set
        /// the layout flag.
        /// </summary>
        private void BtnHidePoints_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        private void BtnHidePoints_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Restores feather to DefaultFeatherValue, brightness and contrast to 0 and opacity to 1.
        /// Each value is pushed into its slider with SelectValue(value, false). UpdateMask runs
        /// before clip and blend are rebuilt, matching the order in SliderFeatherChanged.
        /// </summary>
        private void BtnReset_Clicked(object sender, EventArgs e)
        {
            FeatherValue = DefaultFeatherValue;
            SliderFeather.SelectValue(FeatherValue, false);

            BrightnessValue = 0;
            SliderBrightness.SelectValue(BrightnessValue, false);

            ContrastValue = 0;
            SliderContrast.SelectValue(ContrastValue, false);

            OpacityValue = 1.0f;
            SliderOpacity.SelectValue(OpacityValue, false);

            UpdateMask();

            if (CloneMode == CloneModes.Normal)
            {
                UpdateClipAndBlendForNormalClone();
            }
            else
            {
                // In seamless mode Reset rebuilds with the Blur mode, the same one the feather
                // slider uses.
                UpdateClipAndBlendForSeamlessClone(UpdateSeamlessBlendModes.Blur);
            }
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Contrast, brightness and opacity share one shape. Each copies the slider's Value into
        /// its field, rebuilds clip and blend, and in seamless mode uses
        /// UpdateSeamlessBlendModes.Source.
        /// </summary>
        private void SliderContrastChanged()
        {
            ContrastValue = SliderContrast.Value;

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
        /// Same as SliderContrastChanged, but stores BrightnessValue.
        /// </summary>
        private void SliderBrightnessChanged()
        {
            BrightnessValue = SliderBrightness.Value;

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
        /// Same as SliderContrastChanged, but stores OpacityValue.
        /// SliderOpacity_TouchCaptureFinished repeats the same rebuild when the drag ends.
        /// </summary>
        private void SliderOpacityChanged()
        {
            OpacityValue = SliderOpacity.Value;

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
        /// Feather is the only slider that changes the mask. UpdateMask runs first, then clip and
        /// blend are rebuilt, with the Blur mode in seamless mode.
        /// </summary>
        private void SliderFeatherChanged()
        {
            FeatherValue = SliderFeather.Value;


            UpdateMask();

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
        /// The selected item's Index is cast straight to CloneModes, so the switch's item order
        /// must line up with the enum's values. Changing the mode rebuilds with
        /// UpdateSeamlessBlendModes.All.
        /// </summary>
        private void SwitchCloneStyle_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            CloneMode = (CloneModes)e.Index;

            if (CloneMode == CloneModes.Normal)
            {
                UpdateClipAndBlendForNormalClone();
            }
            else
            {
                UpdateClipAndBlendForSeamlessClone(UpdateSeamlessBlendModes.All);
            }

            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Dragging the brush slider only toggles IsDrawBrushSize for the length of the capture; it
        /// triggers no clip or blend rebuild.
        /// </summary>
        private void SliderBrush_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsDrawBrushSize = true;
        }

        private void SliderBrush_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsDrawBrushSize = false;
        }

        /// <summary>
        /// For the length of an opacity drag, IsColorAdjustment and IsDrawOpacity are both set.
        /// </summary>
        private void SliderOpacity_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsColorAdjustment = true;
            IsDrawOpacity = true;
        }

        /// <summary>
        /// Ending the drag clears both flags, then repeats the Source rebuild and the layout
        /// request from SliderOpacityChanged.
        /// </summary>
        private void SliderOpacity_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsColorAdjustment = false;
            IsDrawOpacity = false;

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
        /// The brightness drag sets IsColorAdjustment together with its own IsDrawBrightness flag,
        /// following the same pattern as the opacity drag.
        /// </summary>
        private void SliderBrightness_TouchCaptureStarted(object sender, EventArgs e)
        {

            IsColorAdjustment = true;
            IsDrawBrightness = true;
        }

    }
}
