/*
 * Builds and lays out the clone tool's on-screen controls: Cancel/Ok, Back/Next, a three-way
 * function switch, before/after and outline buttons, flip buttons, a reset button, a clone-style
 * switch and five sliders. LoadComponents reads Rectf and Padding to get the working area, stacks
 * the controls upward from its bottom edge, adds each one to Game.Components with its own
 * DrawOrder and hooks its events. Only after every control is placed does it scale Rectf and
 * ItemsRectf and start the open animation. GetBrushSize supplies the lower bound of the brush-size
 * slider, LoadText2ds creates the scale-frame textures, and ReSize rebuilds the layout either at
 * once or through an animation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using static SharedClasses.XnaHelper;
using XNAAnimation;
using Microsoft.Xna.Framework.Content;
using Android.Content;
using Microsoft.Xna.Framework.Media;
using AColor = Android.Graphics.Color;
using XColor = Microsoft.Xna.Framework.Color;

namespace XnaUI
{
    public partial class CloneComp : DrawableGameComponent
    {
        #region Ui components
        /// <summary>
        /// Positions here are computed from Rectf before it is scaled; the scaling at the end of
        /// this method applies only to Rectf and ItemsRectf, not to the rectangles already handed
        /// to the controls.
        /// </summary>
        void LoadComponents()
        {

            // Shrinks Rectf by Padding on every side, e.g. Rectf (0,0,1000,800) with a padding of
            // 10 all round gives ItemsRectf (10,10,980,780).
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            float PanelHeight = PlatformSpec.PanelHeight;
            float SliderHeight = PlatformSpec.SliderHeight;
            float ItemFixedWidth = PlatformSpec.PanelHeight;
            float ItemsMargin = PlatformSpec.ItemsMargin;
            float ItemsCornerRadius = PlatformSpec.ItemsCornerRadius;

            // Top of the block needed for three slider rows, each with one margin, measured up
            // from the bottom of ItemsRectf.
            float sy = ItemsRectf.Y + ItemsRectf.Height - (SliderHeight * 3 + ItemsMargin * 3);
            // Top of the block needed for one button row, one slider row and two margins.
            float sy2 = ItemsRectf.Y + ItemsRectf.Height - (PanelHeight + SliderHeight + ItemsMargin * 2);
            // Math.Min picks the higher of the two tops, so the taller block fits. With Y=10,
            // Height=780, SliderHeight=40, PanelHeight=80 and margin 10: sy = 790-150 = 640 and
            // sy2 = 790-140 = 650, giving 640.
            ComponentsStartY = Math.Min(sy, sy2);

            #region 初期化 CancelButton
            // The X offset is -ItemFixedWidth/2 times the corner radius, so with radius 1 and a
            // width of 80 the square button starts 40 left of ItemsRectf.X, hanging half outside
            // it; with radius 0 it sits flush.
            var rectCancelButton = new Rectanglef(ItemsRectf.X + (-ItemFixedWidth / 2 * ItemsCornerRadius), ComponentsStartY, ItemFixedWidth, ItemFixedWidth);
            CancelButton = new UIButtonView(Game, rectCancelButton, SwitchModes.Icon, "Content/ComponentIcons/Cancel.png", null)
            {
                IsBackButton = true,
                CornerRadius = ItemsCornerRadius,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.15f,
                IconCenterIsCornerRadius = true,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };

            // Each control is initialized before being added to Game.Components. Cancel starts
            // disabled and hidden, so it takes no input until shown.
            CancelButton.Initialize();
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            CancelButton.DrawOrder = 101;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;

            #endregion

            #region 初期化 OkButton
            // Ok is flush with the right edge of ItemsRectf and, unlike Cancel, gets no
            // corner-radius offset.
            var rectOkButton = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - ItemFixedWidth, ComponentsStartY, ItemFixedWidth, ItemFixedWidth);
            OkButton = new UIButtonView(Game, rectOkButton, SwitchModes.Icon, "Content/ComponentIcons/Ok.png", null)
            {
                CornerRadius = ItemsCornerRadius,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };

            OkButton.Initialize();
            OkButton.Enabled = false;
            OkButton.Visible = false;
            OkButton.DrawOrder = 102;
            Game.Components.Add(OkButton);
            OkButton.Clicked += OkButton_Clicked;
            #endregion

            #region 初期化 SwitchFunc
            // Labels and icons are matched by index, so both lists must keep the same order and
            // count.
            List<string> FuncLabels =
            [
                Strings.GetString("Move"),
                Strings.GetString("Select"),
                Strings.GetString("Wipe"),
            ];

            List<string> FuncIcons =
            [
                "Content/ComponentIcons/MultiTouch.png",
                "Content/ComponentIcons/Apply.png",
                "Content/ComponentIcons/Wipe.png"
            ];

            float SwitchFuncHeight = ItemFixedWidth;
            // The switch is one ItemFixedWidth per entry, e.g. 3 × 80 = 240, and the next line
            // centers it horizontally in ItemsRectf.
            float SwitchFuncFixedWidth = FuncLabels.Count * ItemFixedWidth;
            var rectSwitchFunc = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - SwitchFuncFixedWidth / 2,
                ComponentsStartY, SwitchFuncFixedWidth, SwitchFuncHeight);

            // Unlike most controls here, this switch is neither disabled nor hidden at load.
            SwitchFuncButtons = new UISwitchView(Game, rectSwitchFunc, FuncLabels, FuncIcons)
            {
                BorderThickness = 1 * PlatformSpec.Scale,
                CornerRadius = 0.7f,
                ThumbScale = 0.97f,
                TextScaleHeightRatio = 0.18f,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.TextAndIcon,
                TextColor = PlatformSpec.UITextColor,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };

            SwitchFuncButtons.Initialize();
            SwitchFuncButtons.DrawOrder = 103;
            Game.Components.Add(SwitchFuncButtons);

            #endregion

            #region 初期化 BtnBeforeAfter, IndicatorCenter
            // Placed in the top-right corner of Rectf rather than ItemsRectf, so padding is
            // ignored and only ItemsMargin insets it.
            var rectBtnBeforeAfter = new Rectanglef(Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + ItemsMargin),
    Rectf.Y + ItemsMargin, PlatformSpec.BeforeAfterButtonSize, PlatformSpec.BeforeAfterButtonSize);

            BtnBeforeAfter = new UIButtonView(Game, rectBtnBeforeAfter,
                SwitchModes.Icon, "Content/ComponentIcons/BeforeAfter.png", null)
            {
                CornerRadius = 1f,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };

            BtnBeforeAfter.Initialize();
            Game.Components.Add(BtnBeforeAfter);
            // Reacts to touch capture start and finish instead of Clicked, so both pressing down
            // and releasing reach a handler.
            BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCaptureStarted;
            BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCaptureFinished;
            BtnBeforeAfter.DrawOrder = 300;
            BtnBeforeAfter.Visible = false;

            // Same column as BtnBeforeAfter, one button size plus one more margin lower, directly
            // beneath it.
            var rectBtnHidePoints = new Rectanglef(Rectf.X + Rectf.Width - (PlatformSpec.BeforeAfterButtonSize + ItemsMargin),
Rectf.Y + PlatformSpec.BeforeAfterButtonSize + ItemsMargin * 2, PlatformSpec.BeforeAfterButtonSize, PlatformSpec.BeforeAfterButtonSize);

            // Built from the Text2dCenterIndicator texture with empty text instead of an icon
            // path; IconColor is set to the gray UI color.
            BtnHideOutLine = new UIButtonView(Game, rectBtnHidePoints, Text2dCenterIndicator, "")
            {
                CornerRadius = 1f,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                IconColor = PlatformSpec.UIGrayColor,
            };
            BtnHideOutLine.Initialize();
            Game.Components.Add(BtnHideOutLine);
            BtnHideOutLine.TouchCaptureStarted += BtnHidePoints_TouchCaptureStarted;
            BtnHideOutLine.TouchCaptureFinished += BtnHidePoints_TouchCaptureFinished;
            BtnHideOutLine.DrawOrder = 301;
            BtnHideOutLine.Visible = false;


            #endregion

            #region 初期化 SliderBrushSize
            float FixedSliderWidth = PlatformSpec.GetScaledSizeIfDemo(250);
            // Half the free gap between Cancel's right edge plus three margins and Ok's left edge.
            // With Cancel at X=-30, width 80, margin 10 and Ok at X=910: (910 - (50+30)) / 2 =
            // 415.
            float space = (rectOkButton.X - (rectCancelButton.X + rectCancelButton.Width + (ItemsMargin * 3))) / 2;
            // Centers a slider of width space: with center 500 and space 415 it starts at 292.5.
            float SliderBrushSizeX = ItemsRectf.X + ItemsRectf.Width / 2 - space / 2;

            // GetBrushSize divides by the ratio, so brushSizeRot works out to MaxBrushSizeRatio /
            // MinBrushSizeRatio, e.g. 10 / 100 = 0.1.
            float MaxBrushSize = GetBrushSize(MaxBrushSizeRatio);
            float brushSizeRot = GetBrushSize(MinBrushSizeRatio) / MaxBrushSize;
            // Maps BrushSizeValue from 0..1 into brushSizeRot..1, so this step assumes it holds a
            // 0..1 fraction when it runs: 0.5 becomes 0.1 + 0.9 × 0.5 = 0.55.
            BrushSizeValue = brushSizeRot + (1 - brushSizeRot) * BrushSizeValue;

            // Bottom of the button row that starts at ComponentsStartY.
            float SliderY3 = ComponentsStartY + PanelHeight;
            // Vertically centers the slider between that row and the bottom of ItemsRectf: (720 +
            // 790) / 2 - 20 = 735 with the numbers above.
            float SliderBrushSizeY = (SliderY3 + ItemsRectf.Y + ItemsRectf.Height) / 2 - SliderHeight / 2;
            var rectSliderBrushSize = new Rectanglef(SliderBrushSizeX, SliderBrushSizeY, space, SliderHeight);
            // The slider's range is brushSizeRot..1, so it cannot go below the size derived from
            // MinBrushSizeRatio.
            SliderBrushSize = new UISliderView(Game, rectSliderBrushSize, brushSizeRot, 1, BrushSizeValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Brush Size"),
                CornerRadius = 1f,
                ThumbScaleB = 0.95f,

                MaxDuralation = 0.2f,
                BorderThickness = 1 * PlatformSpec.Scale,

                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor
            };

            SliderBrushSize.Initialize();
            SliderBrushSize.DrawOrder = 108;
            Game.Components.Add(SliderBrushSize);
            // Capture start and finish bracket a drag, giving the handlers a point before and
            // after each value change.
            SliderBrushSize.TouchCaptureStarted += SliderBrush_TouchCaptureStarted;
            SliderBrushSize.TouchCaptureFinished += SliderBrush_TouchCaptureFinished;

            #endregion

            #region 初期化 ボタン

            // Reset is smaller than the main buttons, 65% of PanelHeight, and sits in the
            // bottom-left corner of ItemsRectf, inset by one margin.
            float BtnWidth = PlatformSpec.PanelHeight * 0.65f;

            var rectBtnReset = new Rectanglef(ItemsRectf.X + ItemsMargin,
            ItemsRectf.Y + ItemsRectf.Height - (BtnWidth + ItemsMargin), BtnWidth, BtnWidth);
            BtnReset = new UIButtonView(Game, rectBtnReset, SwitchModes.Icon, "Content/ComponentIcons/Reset.png", null)
            {
                BlockMultiTouchDuralation = 0.16f,
                CornerRadius = 1f,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            BtnReset.Initialize();
            // DrawOrder is assigned twice; the later value, 103, is the one that takes effect.
            BtnReset.DrawOrder = 3;
            BtnReset.DrawOrder = 103;
            Game.Components.Add(BtnReset);
            BtnReset.Clicked += BtnReset_Clicked;
            BtnReset.Enabled = false;
            BtnReset.Visible = false;

            // Back reuses Cancel's rectangle and Next reuses Ok's. All four start hidden and
            // disabled here, so none is shown at load.
            BtnBack = new UIButtonView(Game, rectCancelButton, SwitchModes.Icon, "Content/ComponentIcons/Previous.png", null)
            {
                IsBackButton = true,
                BlockMultiTouchDuralation = 0.5f,
                CornerRadius = ItemsCornerRadius,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.15f,
                IconCenterIsCornerRadius = true,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIBackButtonColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            BtnBack.Initialize();
            BtnBack.DrawOrder = 107;
            Game.Components.Add(BtnBack);
            BtnBack.Clicked += BtnBack_Clicked;
            BtnBack.Enabled = false;
            BtnBack.Visible = false;

            // Same slot as OkButton, drawn at 108 against Ok's 102, with its own background color
            // from UINextButtonColor.
            BtnNext = new UIButtonView(Game, rectOkButton, SwitchModes.Icon, "Content/ComponentIcons/Next.png", null)
            {
                BlockMultiTouchDuralation = 0.5f,
                CornerRadius = ItemsCornerRadius,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UINextButtonColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            BtnNext.Initialize();
            BtnNext.DrawOrder = 108;
            Game.Components.Add(BtnNext);
            BtnNext.Clicked += BtnNext_Clicked;
            BtnNext.Enabled = false;
            BtnNext.Visible = false;

            float BtnSize = PlatformSpec.BeforeAfterButtonSize;
            // FlipH and FlipV sit side by side above the button row, right-aligned, with their
            // tops BtnSize plus two margins above ComponentsStartY. FlipH is the left one of the
            // pair.
            var rectBtnFlipH = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - ((BtnSize * 2) + ItemsMargin * 2),
                ComponentsStartY - BtnSize - ItemsMargin * 2, BtnSize, BtnSize);
            BtnFlipH = new UIButtonView(Game, rectBtnFlipH, SwitchModes.Icon, "Content/ComponentIcons/FlipH.png", null)
            {
                BlockMultiTouchDuralation = 0.16f,
                CornerRadius = 1f,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            BtnFlipH.Initialize();
            BtnFlipH.DrawOrder = 110;
            Game.Components.Add(BtnFlipH);
            BtnFlipH.Enabled = false;
            BtnFlipH.Visible = false;
            BtnFlipH.Clicked += BtnFlipH_Clicked;

            // FlipV is the right one, inset one margin from the right edge of ItemsRectf.
            var rectBtnFlipV = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - BtnSize - ItemsMargin,
                ComponentsStartY - BtnSize - ItemsMargin * 2, BtnSize, BtnSize);
            BtnFlipV = new UIButtonView(Game, rectBtnFlipV, SwitchModes.Icon, "Content/ComponentIcons/FlipV.png", null)
            {
                BlockMultiTouchDuralation = 0.16f,
                CornerRadius = 1f,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            BtnFlipV.Initialize();
            BtnFlipV.DrawOrder = 111;
            Game.Components.Add(BtnFlipV);
            BtnFlipV.Enabled = false;
            BtnFlipV.Visible = false;
            BtnFlipV.Clicked += BtnFlipV_Clicked;

            #endregion

            #region 初期化 そのた
            // Start X of a two-column slider grid. The pair is centered as if 4 margins wide, but
            // the columns are one margin apart. With center 500, space 415 and margin 10: start =
            // 500 - 435 = 65, second column at 490.
            float SliderStartX = ItemsRectf.X + ItemsRectf.Width / 2 - (space * 2 + (ItemsMargin * 4)) / 2;

            // Reuses SliderY3 as a cursor that walks down from ComponentsStartY, one row at a
            // time.
            SliderY3 = ComponentsStartY;
            // The clone-style switch is 1.5 × space wide and centered on its own row.
            var rectSwitchCloneStyle = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - space * 1.5f / 2, SliderY3,
                space * 1.5f, SliderHeight);
            float SwitchCloneStyleHeight = SliderHeight;
            // Items are Seamless then Normal, and the initial selection is CloneMode cast to byte,
            // so the enum order must match this list.
            SwitchCloneStyle = new UISwitchView(Game, rectSwitchCloneStyle,
                [Strings.GetString("CloneModeSeamless"), Strings.GetString("CloneModeNormal")], null, (byte)CloneMode)
            {
                BorderThickness = 1 * PlatformSpec.Scale,
                CornerRadius = 0.7f,
                ThumbScale = 0.97f,
                TextScaleHeightRatio = 0.5f,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.Text,
                TextColor = PlatformSpec.UITextColor,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            SwitchCloneStyle.Initialize();
            SwitchCloneStyle.DrawOrder = 107;
            Game.Components.Add(SwitchCloneStyle);
            SwitchCloneStyle.Enabled = false;
            SwitchCloneStyle.Visible = false;
            SwitchCloneStyle.ItemSelected += SwitchCloneStyle_ItemSelected;
            // Moves the cursor below the switch row for the first slider row.
            SliderY3 += ItemsMargin + SwitchCloneStyleHeight;

            var rectSliderOpacity = new Rectanglef(SliderStartX, SliderY3, space, SliderHeight);
            // Opacity uses the full 0..1 range and goes in the left column of the first slider
            // row.
            SliderOpacity = new UISliderView(Game, rectSliderOpacity, 0, 1, OpacityValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Opacity"),
                CornerRadius = 1f,
                ThumbScaleB = 0.95f,

                MaxDuralation = 0.2f,
                BorderThickness = 1 * PlatformSpec.Scale,

                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderOpacity.Initialize();
            SliderOpacity.DrawOrder = 108;
            Game.Components.Add(SliderOpacity);
            SliderOpacity.Enabled = false;
            SliderOpacity.Visible = false;
            SliderOpacity.TouchCaptureStarted += SliderOpacity_TouchCaptureStarted;
            SliderOpacity.TouchCaptureFinished += SliderOpacity_TouchCaptureFinished;

            // Advances one column (slider width plus one margin) for Feather.
            SliderStartX = SliderStartX + space + ItemsMargin;
            var rectSliderFeather = new Rectanglef(SliderStartX, SliderY3, space, SliderHeight);
            // Feather is limited to 0..0.15.
            SliderFeather = new UISliderView(Game, rectSliderFeather, 0, 0.15f, FeatherValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Feather"),
                CornerRadius = 1f,
                ThumbScaleB = 0.95f,

                MaxDuralation = 0.2f,
                BorderThickness = 1 * PlatformSpec.Scale,

                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderFeather.Initialize();
            SliderFeather.DrawOrder = 109;
            Game.Components.Add(SliderFeather);
            SliderFeather.Enabled = false;
            SliderFeather.Visible = false;
            SliderFeather.TouchCaptureStarted += SliderFeather_TouchCaptureStarted;
            SliderFeather.TouchCaptureFinished += SliderFeather_TouchCaptureFinished;

            // Moves down to the second slider row.
            SliderY3 += ItemsMargin + SliderHeight;
            // Subtracts one column step to return to the left column X.
            var rectSliderBrightness = new Rectanglef(SliderStartX - (space + ItemsMargin), SliderY3, space, SliderHeight);
            // Brightness spans -0.75..0.75, symmetric around 0.
            SliderBrightness = new UISliderView(Game, rectSliderBrightness, -0.75f, 0.75f, BrightnessValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Brightness"),
                CornerRadius = 1f,
                ThumbScaleB = 0.95f,

                MaxDuralation = 0.2f,
                BorderThickness = 1 * PlatformSpec.Scale,

                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderBrightness.Initialize();
            SliderBrightness.DrawOrder = 108;
            Game.Components.Add(SliderBrightness);
            SliderBrightness.Enabled = false;
            SliderBrightness.Visible = false;
            SliderBrightness.TouchCaptureStarted += SliderBrightness_TouchCaptureStarted;
            SliderBrightness.TouchCaptureFinished += SliderBrightness_TouchCaptureFinished;

            // Contrast takes the right column of the second row and spans -0.5..0.5.
            var rectSliderContrast = new Rectanglef(SliderStartX, SliderY3, space, SliderHeight);
            SliderContrast = new UISliderView(Game, rectSliderContrast, -0.5f, 0.5f, ContrastValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Contrast"),
                CornerRadius = 1f,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1 * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderContrast.Initialize();
            SliderContrast.DrawOrder = 108;
            Game.Components.Add(SliderContrast);
            SliderContrast.Enabled = false;
            SliderContrast.Visible = false;
            SliderContrast.TouchCaptureStarted += SliderContrast_TouchCaptureStarted;
            SliderContrast.TouchCaptureFinished += SliderContrast_TouchCaptureFinished;

            #endregion

            // Rectf and ItemsRectf are replaced by their Scale(PlatformSpec.Scale) results only
            // after every control rectangle has been built from the unscaled values.
            // ComponentOpenAnimation then runs on the updated rectangles.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            ComponentOpenAnimation();



        }


        /// <summary>
        /// Returns a brush size in source-image pixels: the mean of the canvas width and height
        /// converted to source units, divided by ratio.
        /// </summary>
        public float GetBrushSize(float ratio)
        {
            //  キャンバスの大きさがPaintSizeなので、そこから原画サイズに対してどの位置かを計算

            float scale = PaintSize.Width / Text2DSource.Width;
            // E.g. PaintSize 1000×800 and a source 2000 wide give scale 0.5, so (2000 + 1600) / 2
            // = 1800, and ratio 20 yields 90.
            float result = ((PaintSize.Width / scale + PaintSize.Height / scale) / 2) / ratio;
            return result;

        }
        /// <summary>
        /// Creates the four scale-frame corner arrows at ScreenCenter, a 1×1 texture at the origin,
        /// and a 1×1 selection texture sized from the shorter screen side.
        /// </summary>
        void LoadText2ds()
        {
            float BtnScaling = PlatformSpec.ScaleFrameSize;
            // TouchSize takes the same value as the arrow size, so the touch size follows the
            // frame arrows.
            TouchSize = BtnScaling;
            Text2DLTArrow = CreateText2d("Content/ScaleFrame/LT_1.png", BtnScaling, ScreenCenter, 0, 1, 1);
            Text2DRTArrow = CreateText2d("Content/ScaleFrame/RT_1.png", BtnScaling, ScreenCenter, 0, 1, 1);
            Text2DLBArrow = CreateText2d("Content/ScaleFrame/LB_1.png", BtnScaling, ScreenCenter, 0, 1, 1);
            Text2DRBArrow = CreateText2d("Content/ScaleFrame/RB_1.png", BtnScaling, ScreenCenter, 0, 1, 1);
            text2d_Mouse = CreateText2d("Content/ComponentIcons/1x1.png", BtnScaling, new Vector2(0, 0), 0, 1, 1);//BlankTexture

            // One eighth of the shorter scaled screen side, e.g. 135 for 1080×1920.
            float size = Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) / 8;
            Vector2 position = ScreenCenter;
            // Where the arrows pass 1 and 1 as their last two arguments, this one passes 1% and
            // 90% of the shorter side: 10.8 and 972 for 1080×1920.
            SelectedText2d = CreateText2d("Content/ComponentIcons/1x1.png", size, position, 0, Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) * 0.01f, Math.Min(FullScreenScaledWidth, FullScreenScaledHeight) * 0.9f);
        }


        #endregion

        #region ■draw
        /// <summary>
        /// Without animation the layout and render target are rebuilt at once; with it, only a
        /// 0.5-second tween is started from the current rectangle.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false)
        {
            // Here padding is applied after scaling Rectf, whereas LoadComponents applies padding
            // first and scales ItemsRectf afterward.
            if (!animated)
            {
                Rectf = rectf.Scale(PlatformSpec.Scale);
                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

                // The old render target is disposed before being replaced, and the new one takes
                // Rectf's size truncated to int, e.g. 999.7 becomes 999. RT2dControl must already
                // exist.
                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
                // Caches the new top-left corners of both rectangles in separate fields.
                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;

                // Image scaling is recomputed against the new Rectf before UpdateLayout
                // repositions the controls.
                UpdateImageScale(new Sizef(Text2DSource.Width, Text2DSource.Height), Rectf, true);
                UpdateLayout();
            }
            else
            {
                // The current and target rectangles are packed as X, Y, Width, Height into
                // Vector4s for a linear tween. The target is the rectf argument as passed, without
                // the Scale call used in the other branch.
                var f = GetRectf();
                V4AnimationForResize.Init(new Vector4(f.X, f.Y, f.Width, f.Height), new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height), Linear.EaseNone, 0.5f);
            }
        }
        #endregion
    }
}
