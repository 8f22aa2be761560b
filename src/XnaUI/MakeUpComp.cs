/*
 * Lets the user tint an image with a chosen color through a shader while painting a mask by touch.
 * LoadContent builds an image mask view and the controls around it, registering each as its own
 * game component: mode buttons, OK and Cancel, a blending slider, a palette switch, a color list
 * or picker, and brush settings. Each frame Update polls those controls and pushes brush values
 * into the mask view. When the chosen color or blending level changes, it sets
 * IsApplyEffectInDraw, and Draw then renders the shader into the render target shared with the
 * mask view. Public fields such as Padding, IsDemo and IsDisposeSourceAfterUnload must be set
 * before LoadContent, and ComponentCloseAnimation ends the panel's life in Unload.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using System;
using System.Collections.Generic;
using System.Text;
using XNAAnimation;
using Microsoft.Xna.Framework;

namespace XnaUI
{
    /// <summary>
    /// A drawable game component that owns the whole panel. The constructor only records a
    /// rectangle and a texture; every child control is created in LoadContent, so nothing is usable
    /// until the game has loaded it. The three arrays below hold opaque colors (alpha 255) and back
    /// the list view for palette indexes 0 to 2.
    /// </summary>
    public class MakeUpComp : Microsoft.Xna.Framework.DrawableGameComponent
    {

        //Colors for UILIstView_ColorList by category.
        #region Color Arrays

        readonly private Microsoft.Xna.Framework.Color[] lstSkinColors = new Microsoft.Xna.Framework.Color[]{
           Microsoft.Xna.Framework.Color.FromNonPremultiplied(213, 175, 157, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(215, 169, 147, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(214, 167, 156, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(205, 167, 150, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(217, 181, 157, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(218, 182, 160, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(220, 174, 151, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(203, 163, 141, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(200, 150, 134, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(196, 156, 131, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(212, 168, 141, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(216, 165, 146, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(229, 180, 140, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(217, 170, 140, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(207, 172, 144, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(232, 176, 141, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(192, 142, 107, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(207, 150, 107, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(245, 205, 170, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(225, 186, 147, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(249, 214, 184, 255),
            Microsoft.Xna.Framework.Color.FromNonPremultiplied(228, 209, 167, 255)

    };

    /// <summary>
    /// Palette used when SelectedIndexSwitchColorPalettes is 1. Entries are addressed by
    /// ListViewColors.SelectedIndex, so reordering them changes which color an index stored in
    /// ListViewSelectedIndexList points to.
    /// </summary>
    readonly private Microsoft.Xna.Framework.Color[] lstEyeShadowColors = new Microsoft.Xna.Framework.Color[]{
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(204, 208, 185, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(101, 137, 63, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(91, 136, 97, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(131, 129, 88, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(123, 99, 65, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(195, 205, 232, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(162, 175, 219, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(84, 99, 158, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(42, 55, 90, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(43, 45, 58, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(246, 186, 72, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(254, 145, 78, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(156, 109, 177, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(88, 152, 196, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(97, 169, 145, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(233, 211, 170, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(228, 170, 97, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(199, 125, 78, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(159, 94, 72, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(109, 65, 54, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(223, 223, 223, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(185, 185, 185, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(98, 98, 98, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(71, 71, 71, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(46, 46, 46, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(250, 249, 245, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(248, 175, 192, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(182, 118, 132, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(176, 74, 87, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(121, 61, 69, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(251, 212, 215, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(187, 217, 243, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(97, 147, 200, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(88, 118, 146, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(206, 229, 183, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(142, 175, 156, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(119, 138, 132, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(162, 160, 135, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(229, 217, 175, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(253, 210, 193, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(216, 179, 152, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(218, 156, 117, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(177, 111, 95, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(136, 112, 108, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(187, 175, 213, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(199, 143, 192, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(153, 165, 213, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(139, 130, 175, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(103, 89, 104, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(148, 128, 189, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(241, 199, 183, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(211, 158, 142, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(240, 146, 136, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(194, 146, 132, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(125, 94, 92, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(243, 238, 134, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(246, 135, 82, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(243, 139, 176, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(168, 213, 148, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(65, 164, 161, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(169, 215, 212, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(116, 206, 207, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(30, 135, 180, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(48, 92, 153, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(185, 190, 194, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(125, 84, 92, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(108, 102, 106, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(250, 213, 186, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(61, 62, 66, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(250, 189, 186, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(89, 78, 112, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(249, 152, 120, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(86, 161, 157, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(91, 95, 169, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(2, 96, 134, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(33, 120, 88, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(213, 79, 130, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(174, 54, 151, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(74, 63, 105, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(172, 80, 33, 255),
    };

    /// <summary>
    /// Palette for SelectedIndexSwitchColorPalettes 0. The same index-to-array mapping is repeated
    /// in LoadContent, SwitchColorPalettes_ItemSelected and ListViewSelectedIndexChanged, and all
    /// three switches must stay in step if the order changes.
    /// </summary>
    readonly private Microsoft.Xna.Framework.Color[] lstLipStickColors = new Microsoft.Xna.Framework.Color[]{
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(225, 96, 163, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(239, 106, 160, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(229, 110, 106, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(237, 73, 69, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(239, 62, 40, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(241, 92, 98, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(239, 69, 38, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(157, 37, 34, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(222, 27, 28, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(128, 27, 38, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(237, 49, 40, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(177, 36, 42, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(158, 33, 37, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(128, 29, 37, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(149, 32, 41, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(164, 42, 67, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(171, 65, 80, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(234, 46, 119, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(212, 46, 116, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(219, 43, 105, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(234, 118, 153, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(175, 79, 98, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(240, 78, 101, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(238, 73, 80, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(239, 72, 53, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(185, 124, 103, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(202, 112, 104, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(156, 94, 83, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(139, 88, 64, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(120, 70, 71, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(127, 78, 82, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(104, 67, 68, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(100, 59, 65, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(179, 106, 86, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(176, 74, 66, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(154, 56, 45, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(153, 51, 38, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(131, 71, 66, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(148, 62, 65, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(121, 62, 53, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(154, 82, 67, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(128, 50, 42, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(114, 52, 41, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(119, 55, 46, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(92, 44, 42, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(119, 49, 60, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(104, 68, 78, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(115, 58, 49, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(169, 44, 36, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(160, 35, 43, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(153, 39, 33, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(130, 24, 28, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(115, 28, 37, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(119, 66, 73, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(237, 108, 146, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(238, 102, 153, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(169, 85, 106, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(163, 88, 93, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(152, 81, 89, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(125, 49, 51, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(137, 73, 87, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(94, 32, 55, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(87, 10, 46, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(110, 58, 70, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(208, 120, 110, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(176, 100, 76, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(160, 68, 56, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(188, 126, 107, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(170, 105, 106, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(160, 99, 88, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(165, 114, 100, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(145, 95, 84, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(148, 102, 76, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(119, 74, 69, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(88, 54, 53, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(100, 63, 71, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(75, 16, 30, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(102, 58, 57, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(163, 38, 70, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(243, 124, 130, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(206, 103, 114, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(198, 93, 97, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(223, 47, 67, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(204, 119, 159, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(203, 105, 152, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(197, 84, 150, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(194, 66, 125, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(219, 102, 135, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(191, 53, 123, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(182, 79, 108, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(192, 136, 176, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(184, 98, 157, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(126, 94, 143, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(239, 184, 179, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(238, 114, 110, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(219, 129, 122, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(199, 126, 126, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(231, 89, 112, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(191, 94, 96, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(180, 90, 99, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(169, 76, 93, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(175, 76, 64, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(216, 149, 133, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(221, 146, 130, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(207, 153, 155, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(185, 97, 61, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(149, 93, 76, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(136, 71, 79, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(137, 90, 74, 255),
                Microsoft.Xna.Framework.Color.FromNonPremultiplied(150, 81, 76, 255),
    };
        #endregion



        /// <summary>
        /// Shared sprite batch taken from Game.Services in LoadContent. DrawRect, DrawText and
        /// ApplyEffect each open and close their own Begin/End pair on it.
        /// </summary>
        SpriteBatch SBatch;
        /// <summary>
        /// Four-item mode switch: 0 Move, 1 Apply, 2 Wipe, 3 Settings. Its selection drives
        /// ImageMaskView.PaintMode through SwitchFuncButtons_ItemSelected.
        /// </summary>
        UISwitchView SwitchFuncButtons;
        /// <summary>
        /// Range 0.1 to 1. It stays hidden until Apply mode has drawn enough, then feeds
        /// BlendingLevelValue, which becomes the fourth component of the shader's blendColor.
        /// </summary>
        UISliderView SliderBlendingLevel;
        UISliderView SliderHardness;
        UISliderView SliderBrushSize;
        UISliderView SliderBrushAlpha;
        /// <summary>
        /// Four icon items: indexes 0 to 2 select a color array for ListViewColors, and index 3
        /// swaps the list out for ColorPicker.
        /// </summary>
        UISwitchButtonView SwitchColorPalettes;
        /// <summary>
        /// Invert, Clear and Fill actions on the mask. Items are set to unselect after the touch
        /// ends, so each press acts once.
        /// </summary>
        UISwitchButtonView SwitchMaskButtons;
        UIImageMaskView ImageMaskView;
        UIListView_ColorList ListViewColors;

        /// <summary>
        /// Free color picker shown in place of the list when palette index 3 is chosen. It is also
        /// used to sample canvas colors while touched, through IsReadColor in Update.
        /// </summary>
        ColorPickerComp ColorPicker;

        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }

        /// <summary>
        /// Render target the shader writes into, created at the source texture's size. It is passed
        /// to ImageMaskView for both of its effect texture parameters, so whatever ApplyEffect
        /// renders is what the mask view works with.
        /// </summary>
        Microsoft.Xna.Framework.Graphics.RenderTarget2D Text2DEff;
        /// <summary>
        /// Source image received from the constructor; its width and height size Text2DEff.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.Texture2D Text2DSource;

        /// <summary>
        /// 1x1 texture that DrawRect stretches to fill the value banner; it is disposed in Unload.
        /// </summary>
        Microsoft.Xna.Framework.Graphics.Texture2D Text2dPoint;
        Microsoft.Xna.Framework.Graphics.Effect EffMakeUp;
        private Microsoft.Xna.Framework.Graphics.SpriteFont Font;
        /// <summary>
        /// Length passed to the open animations and to the list/picker swap; the close animations
        /// use their own 0.4 value.
        /// </summary>
        private float Duralation = 1f;
        /// <summary>
        /// Start delay passed to every animation call in this class.
        /// </summary>
        float Delay;

        /// <summary>
        /// Blend strength sent as the fourth component of blendColor; it is copied from
        /// SliderBlendingLevel.Value on each change.
        /// </summary>
        float BlendingLevelValue = 0.5f;
        /// <summary>
        /// Current palette switch index. It starts at 2, so the list opens on lstSkinColors; 3
        /// means the color picker is active and no entry of ListViewSelectedIndexList applies.
        /// </summary>
        int SelectedIndexSwitchColorPalettes = 2;
        public bool IsDisposing { get; private set; }
        /// <summary>
        /// Set whenever the color or blending level changes. Draw consumes it once per frame,
        /// clears it and runs ApplyEffect, so several changes within one frame cost a single shader
        /// pass.
        /// </summary>
        public bool IsApplyEffectInDraw { get; private set; }
        Microsoft.Xna.Framework.Color SelectedColor = Microsoft.Xna.Framework.Color.FromNonPremultiplied(255, 0, 0, 255);
        /// <summary>
        /// Remembered list selection for each palette index 0 to 2, so switching palettes and
        /// coming back restores the earlier choice. Index 3 has no slot, which is why every read is
        /// guarded by SelectedIndexSwitchColorPalettes &lt; 3.
        /// </summary>
        int[] ListViewSelectedIndexList = new int[3];
        /// <summary>
        /// Brush size on a 0 to 1 scale before the rescale done in LoadContent; Clean rescales this
        /// same value to reset the slider.
        /// </summary>
        private float BrushSizeStartValue = 0.3f;
        float BrushSizeValue = 0.3f;
        /// <summary>
        /// Opacity restored by Clean. BrushAlphaValue is the live value sent to
        /// ImageMaskView.SetBrushAlpha, truncated to an int from the 1 to 100 slider.
        /// </summary>
        int BrushAlphaStartValue = 5;
        int BrushAlphaValue = 10;
        /// <summary>
        /// Localized label placed in front of the percentage in PrepareDrawValues.
        /// </summary>
        string StringLczBlending;
        /// <summary>
        /// Cached banner text and its measurements. PrepareDrawValues rebuilds them on each
        /// blending change, so Draw never has to measure the string itself.
        /// </summary>
        string DrawValues;
        Microsoft.Xna.Framework.Vector2 FullTextSize;
        float TextScale;
        Microsoft.Xna.Framework.Vector2 textSize;
        Microsoft.Xna.Framework.Vector2 TextSizeOrigin;
        /// <summary>
        /// Used for the buttons' rounded corners and also to shift the Cancel button left by half a
        /// button height times this value.
        /// </summary>
        public float CornerRadius = PlatformSpec.ItemsCornerRadius;
        /// <summary>
        /// Last drawing mode (0 Move, 1 Apply, 2 Wipe). Choosing Settings does not update it, so a
        /// touch outside the settings stack can return to the mode that was active before.
        /// </summary>
        int LastSelectedIndex;
        public bool IsDemoFinished;
        /// <summary>
        /// Read in LoadContent and the open and close animations. In demo mode OK gets no open
        /// animation and is unloaded directly on close, the brush size is not shown after load, and
        /// the picker hides its values unless running on desktop.
        /// </summary>
        public bool IsDemo;
        /// <summary>
        /// Inset that turns Rectf into ItemsRectf. It is read in LoadContent and ReSize, so it must
        /// be set before the component loads.
        /// </summary>
        public SharedClasses.Margin Padding;
        /// <summary>
        /// Forwarded to ImageMaskView only when it is created; changing it after LoadContent has no
        /// effect here.
        /// </summary>
        public bool IsDisposeSourceAfterUnload;
        bool _IsDontTouch;
        /// <summary>
        /// When true, Update skips the touch check that leaves Settings mode on a tap above the
        /// brush size slider.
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
            }
        }

        /// <summary>
        /// Layout rectangle in unscaled units until the end of LoadContent or ReSize, where it is
        /// multiplied by PlatformSpec.Scale. GetRectf converts it back.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        /// <summary>
        /// Rectf minus Padding. Child layout is computed from its unscaled form, and Center comes
        /// from the scaled one.
        /// </summary>
        public Rectanglef ItemsRectf { get; private set; }

        /// <summary>
        /// Only stores the rectangle and the source texture; controls, textures and the render
        /// target are created in LoadContent. The ref argument is copied into Text2DSource, so a
        /// later reassignment of the caller's variable is not seen here.
        /// </summary>
        public MakeUpComp(Microsoft.Xna.Framework.Game game, Rectanglef rect, ref Microsoft.Xna.Framework.Graphics.Texture2D text2DSource) : base(game)
        {
            Rectf = rect;
            Text2DSource = text2DSource;
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        /// <summary>
        /// Undoes the scaling applied at the end of LoadContent. For example, with Scale 2 and
        /// Rectf.X 100 the returned X is 50.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }
        /// <summary>
        /// Builds every child from the unscaled layout, wires their events, and only then scales
        /// Rectf and ItemsRectf. The order matters because all rectangle math here assumes unscaled
        /// values. The initial mode and color are applied last, once every control they touch
        /// exists.
        /// </summary>
        protected override void LoadContent()
        {

            Font = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);

            StringLczBlending = Strings.GetString("BlendingLevel");
            SBatch = (Microsoft.Xna.Framework.Graphics.SpriteBatch)Game.Services.GetService(typeof(Microsoft.Xna.Framework.Graphics.SpriteBatch));
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // An int of -1 has all bits set, so the single pixel is opaque white and takes on
            // whatever tint it is drawn with.
            Text2dPoint.SetData(new int[] { -1 });
            Color ControlsBgColor = Microsoft.Xna.Framework.Color.Transparent;

            // Interior rectangle after padding. For example, Rectf (0, 0, 800, 1000) with Padding
            // 10 on every side gives (10, 10, 780, 980).
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            float ButtonsHeight = PlatformSpec.PanelHeight;
            float SliderHardnessHeight = ButtonsHeight * 1.4f;
            float ColorsWidth = ButtonsHeight * 0.75f;
            float ColorsHeight = ColorsWidth * 4.2f;
            float Margin = PlatformSpec.ItemsMargin;


            // Top of the bottom control band: one button row, a row 1.4 buttons high and two
            // margins are taken from the bottom. With ItemsRectf Y 0, height 1000, ButtonsHeight
            // 100 and Margin 10, this is 1000 - (100 + 140 + 20) = 740.
            float ColorBottomOffset = ItemsRectf.Y + ItemsRectf.Height - (ButtonsHeight + SliderHardnessHeight + Margin * 2f);

            EffMakeUp = LoaddedEffects.MakeUp;
            // Sized to the source so the shader output maps pixel for pixel. Its contents are not
            // preserved across target switches, which ApplyEffect copes with by clearing it before
            // every draw.
            Text2DEff = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DSource.Width, Text2DSource.Height, Microsoft.Xna.Framework.Graphics.RenderTargetUsage.DiscardContents);

            // Image area running from the top of ItemsRectf down to one margin above the control
            // band.
            Rectanglef rectfdd = new Rectanglef(ItemsRectf.X, ItemsRectf.Y, ItemsRectf.Width, ColorBottomOffset - ItemsRectf.Y - Margin);
            float MaxBrushSizeRatio = 10f;
           
            // The mask view gets the source plus Text2DEff for both effect texture parameters. It
            // starts with HardnessValue and the brush size from before the rescale; UpdateBrush
            // later sends the rescaled size.
            ImageMaskView = new UIImageMaskView(Game, rectfdd, ref Text2DSource, ref Text2DEff, ref Text2DEff, Microsoft.Xna.Framework.Color.Black,
                HardnessValue, BrushSizeValue)
            {
                IsUpdateResultAfterEveryPaintModeChanged = false,
                IsShowBrushSizeAfterLoaded = !IsDemo,
                IsDisposeSourceAfterUnload = IsDisposeSourceAfterUnload,
                IsPaintViewVisible = false,
                IsStaticTexture = IsStaticTexture,
                IsShowBrushSizeValue = true,
                IsInitWithFadeAnimation = true,
                BgColor = Microsoft.Xna.Framework.Color.Blue,
                ControlBgColor = Microsoft.Xna.Framework.Color.Transparent,
                BrushColor = Microsoft.Xna.Framework.Color.White,
                MinScale = 1f,
                MaxScale = PlatformSpec.MaxScale,
                FadeAnimDuralation = 1f,
                IsShowBrushCursor = true,
                IsShowBrushSize = false,
                IsShowPreview = false,
                IsShowPreviewOnTouch = false,
                PaintViewMaxSize = PlatformSpec.PaintViewMaxSize,
                MaxBrushSizeRatio = MaxBrushSizeRatio,
                BrushAlpha = BrushAlphaValue
            };

            // Added and initialized before its PaintView is asked for brush sizes below.
            Game.Components.Add(ImageMaskView);
            ImageMaskView.Initialize();

            float BrushAlpha = ImageMaskView.PaintView.GetBrushSize(MaxBrushSizeRatio);
            float FirstTouchBrushSize = 240;
            // The size for 240 divided by the size for MaxBrushSizeRatio becomes the smallest
            // brush size slider value. The next line maps the 0 to 1 start value into that range:
            // with a ratio of 0.2 it gives 0.2 + 0.8 * 0.3 = 0.44.
            float FirstTouchBrushSizeRatio = ImageMaskView.PaintView.GetBrushSize(FirstTouchBrushSize) / BrushAlpha;
            BrushSizeValue = FirstTouchBrushSizeRatio + (1f - FirstTouchBrushSizeRatio) * BrushSizeValue;


            // Cancel sits at the band's left edge, shifted left by half a button height times
            // CornerRadius. For example, height 100 and CornerRadius 0.5 move it 25 units.
            Rectanglef CancelBtnRect = new Rectanglef(ItemsRectf.X + (-ButtonsHeight / 2) * CornerRadius, ColorBottomOffset, ButtonsHeight, ButtonsHeight);
            CancelButton = new UIButtonView(Game, CancelBtnRect, SwitchModes.TextAndIcon, "Content/ComponentIcons/Cancel.png", null, ButtonContentModes.Icon, "")
            {
                IsBackButton = true,
                CornerRadius = CornerRadius,
                BorderThickness = 1f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.15f,
                IconCenterIsCornerRadius = true,
                BgColor = ControlsBgColor,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            CancelButton.Initialize();
            CancelButton.Enabled = false;
            CancelButton.Visible = false;
            Game.Components.Add(CancelButton);
            // The handler removes itself when clicked, so Cancel starts the close sequence only
            // once.
            CancelButton.Clicked += CancelButton_Clicked;

            // OK sits flush with the right edge of ItemsRectf, on the same row as Cancel.
            Rectanglef OkBtnRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - ButtonsHeight, ColorBottomOffset, ButtonsHeight, ButtonsHeight);
            OkButton = new UIButtonView(Game, OkBtnRect, SwitchModes.TextAndIcon, "Content/ComponentIcons/Ok.png", null, ButtonContentModes.Icon, "")
            {
                CornerRadius = CornerRadius,
                BorderThickness = 1f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = ControlsBgColor,
                TextColor = Microsoft.Xna.Framework.Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            OkButton.Initialize();
            OkButton.Enabled = false;
            OkButton.Visible = false;
            Game.Components.Add(OkButton);
            OkButton.Clicked += OkButton_Clicked;

            var lstFuncBtnItems = new List<string>() { Strings.GetString("Move"),
                Strings.GetString("Apply"), Strings.GetString("Wipe") ,
                Strings.GetString("Settings")
            };


            var lstFuncBtnItemsIcons = new List<string>() { "Content/ComponentIcons/MultiTouch.png",
                "Content/ComponentIcons/Apply.png", "Content/ComponentIcons/Wipe.png" ,"Content/ComponentIcons/CompSettings.png"};

            // One button height per item, so the four items make a switch four buttons wide; the
            // next line centers it in ItemsRectf.
            float SwitchFuncBtnWidth = lstFuncBtnItems.Count * ButtonsHeight;

            Rectanglef SwitchFuncButtonsRect = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (SwitchFuncBtnWidth / 2),
                ColorBottomOffset, SwitchFuncBtnWidth, ButtonsHeight);
            // The initial selection is 2 (Wipe) for a static texture and 1 (Apply) otherwise.
            // LoadContent later replays this selection through SwitchFuncButtons_ItemSelected.
            SwitchFuncButtons = new UISwitchView(Game, SwitchFuncButtonsRect, lstFuncBtnItems, lstFuncBtnItemsIcons, IsStaticTexture ? 2 : 1)
            {
                BorderThickness = 1f * PlatformSpec.Scale,
                CornerRadius = 0.7f,
                ThumbScale = 0.97f,
                TextScaleHeightRatio = 0.18f,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.TextAndIcon,
                TextColor = PlatformSpec.UITextColor,
                BgColor = ControlsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            SwitchFuncButtons.Initialize();
            Game.Components.Add(SwitchFuncButtons);
            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;


            // The settings sliders and mask buttons share the function switch's width.
            float SliderWidth = SwitchFuncBtnWidth;
            float SliderHeight = PlatformSpec.SliderHeight;
            float CurrentBottomOffset = ColorBottomOffset + ButtonsHeight + Margin;



            // The blending slider sits one button row below the band's top, inset by a margin on
            // the left. Its width is ColorsHeight, which the palette switch shares.
            Rectanglef SliderBlendingLevelRect = new Rectanglef(ItemsRectf.X + Margin, CurrentBottomOffset, ColorsHeight, SliderHeight);

            SliderBlendingLevel = new UISliderView(Game, SliderBlendingLevelRect, 0.1f, 1f, BlendingLevelValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("BlendingLevel"),
                CornerRadius = 1f,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1f * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = ControlsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderBlendingLevel.Initialize();
            Game.Components.Add(SliderBlendingLevel);
            SliderBlendingLevel.Enabled = false;
            SliderBlendingLevel.Visible = false;
            // The hidden flag lets Update reveal the slider once PaintView.DrawCount passes 3 in
            // Apply mode.
            IsSliderBlendingLevelHidden = true;

            // Start and finish of a drag switch the value banner that Draw shows.
            SliderBlendingLevel.TouchCaptureStarted += SliderBlendingLevel_TouchCaptureStarted;
            SliderBlendingLevel.TouchCaptureFinished += SliderBlendingLevel_TouchCaptureFinished;





            // The palette switch goes below the blending slider. Its width is ColorsHeight (4.2
            // times ColorsWidth) and its height is ColorsWidth.
            Rectanglef SwitchColorPalettesRect = new Rectanglef(ItemsRectf.X + Margin, CurrentBottomOffset + SliderHeight + Margin,
                ColorsHeight, ColorsWidth);

            var lstSwitchColorPalettesItems = new List<string>() { "",
                "", "", ""
            };
            var lstSwitchColorPalettesItemsIcons = new List<string>() { "Content/ComponentIcons/ColorPl1.png",
                "Content/ComponentIcons/ColorPl2.png", "Content/ComponentIcons/ColorPl3.png", "Content/ComponentIcons/ColorPl4.png" };
            SwitchColorPalettes = new UISwitchButtonView(Game, SwitchColorPalettesRect, lstSwitchColorPalettesItems, lstSwitchColorPalettesItemsIcons, SelectedIndexSwitchColorPalettes)
            {
                BorderThickness = 1f * PlatformSpec.Scale,
                CornerRadius = 1f,
                ThumbScale = 1.0f,
                MaxIconScale = 0.75f,
                TextScaleHeightRatio = 0.1f,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.TextAndIcon,
                BorderMode = BorderModes.Single,
                UnselectItemAfterMouseCaptureFinished = false,
                BgColor = ControlsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                TextColor = PlatformSpec.UITextColor
            };
            SwitchColorPalettes.Initialize();
            Game.Components.Add(SwitchColorPalettes);
            SwitchColorPalettes.ItemSelected += SwitchColorPalettes_ItemSelected;



            // The list fills the rest of the row beside the palette switch, after three margins.
            // Its top lines up with the vertical middle of the blending slider.
            float ListViewWidth = ItemsRectf.Width - (SwitchColorPalettesRect.Width + Margin * 3);
            float ListViewHeight = ColorsWidth;
            float ListViewItemHeight = ColorsWidth;
            Rectanglef ListViewRect = new Rectanglef(SwitchColorPalettesRect.X + SwitchColorPalettesRect.Width + Margin,
                SliderBlendingLevelRect.Y + SliderBlendingLevelRect.Height / 2, ListViewWidth, ListViewHeight);

            Color[] lstColorList = null;
            int colopSelectedIndex = 0;
            // Pick the color array that matches the starting palette. Index 3 has no list of its
            // own, so lstSkinColors fills the hidden list and the selection starts at 0.
            if (SelectedIndexSwitchColorPalettes < 3)
            {
                switch (SelectedIndexSwitchColorPalettes)
                {
                    case 0:
                        lstColorList = lstLipStickColors;
                        break;
                    case 1:
                        lstColorList = lstEyeShadowColors;
                        break;
                    case 2:
                        lstColorList = lstSkinColors;
                        break;
                }
                colopSelectedIndex = ListViewSelectedIndexList[SelectedIndexSwitchColorPalettes];
            }
            else
            {
                lstColorList = lstSkinColors;
            }
            // List items carry no text: one empty string per color keeps the two arrays the same
            // length.
            string[] lstColorTexts;
            lstColorTexts = new string[lstColorList.Length];
            for (int i = 0; i < lstColorTexts.Length; i++)
            {
                lstColorTexts[i] = "";
            }

            // Text is transparent and items are colored swatches. DrawOrder 105 draws it after
            // components with a lower DrawOrder.
            ListViewColors = new UIListView_ColorList(Game, ListViewRect, lstColorTexts, lstColorList, colopSelectedIndex)
            {
                FullText = "Light Leaks 999999",
                Padding = SharedClasses.Margin.Empty,
                AnimationBlurEffect = PlatformSpec.AnimationBlurEffect,
                IsUnselectItemIsPointOutSide = false,
                TextCenter = 1f,
                IconCenter = 2f,
                IconScale = 0.93f,
                BorderThickness = 0f * PlatformSpec.Scale,
                ItemsCornerRadius = 0.5f,
                MaxDuralation = 0.5f,
                ItemLeftMargin = Margin * (1.25f * PlatformSpec.Scale),
                ItemSize = new Sizef(ListViewItemHeight * PlatformSpec.Scale, ListViewItemHeight * PlatformSpec.Scale),
                ItemBorderMode = ItemBorderModes.Item,
                SliderSelectMode = SliderSelectModes.Near,
                SliderTransformMode = SliderTransformModes.Zero,
                ItemBgColor = PlatformSpec.UIItemsBgColor,
                ItemSelectedBgColor = Microsoft.Xna.Framework.Color.White,
                ControlBgColor = Microsoft.Xna.Framework.Color.Transparent,
                TextColor = Microsoft.Xna.Framework.Color.Transparent,
                DrawOrder = 105
            };

            ListViewColors.Initialize();
            Game.Components.Add(ListViewColors);
            // Only one of the list and the picker is active at a time: palette 3 disables the list
            // here, and palettes 0 to 2 disable the picker below.
            if (SelectedIndexSwitchColorPalettes == 3)
            {
                ListViewColors.Enabled = false;
                ListViewColors.Visible = false;
            }

            // The picker's width is the space beside the palette switch divided by 1.2. Its X
            // centers it in that space, offset by one margin.
            float ColorPickerWidth = (ItemsRectf.Width - SwitchColorPalettesRect.Width) / 1.2f;


            Rectanglef ColorPickerRect = new Rectanglef(SwitchColorPalettesRect.X + SwitchColorPalettesRect.Width + Margin + ((ItemsRectf.Width - SwitchColorPalettesRect.Width) / 2) - ColorPickerWidth / 2,
                CurrentBottomOffset, ColorPickerWidth, SliderHardnessHeight);

            // Numeric values are shown on desktop, or on a big screen outside demo mode.
            ColorPicker = new ColorPickerComp(Game, ColorPickerRect) { IsShowValues = (PlatformSpec.IsDesktop || (!IsDemo && PlatformSpec.IsBigScreen)) };
            ColorPicker.Initialize();
            ColorPicker.DrawOrder = 105;
            if (SelectedIndexSwitchColorPalettes < 3)
            {
                ColorPicker.Enabled = false;
                ColorPicker.Visible = false;
            }
            Game.Components.Add(ColorPicker);
            // Seed the picker with the current SelectedColor, converted to hue, saturation and
            // brightness.
            var hsb = Extensions.ToHsb(SelectedColor);

            ColorPicker.SelectColor(hsb[0], hsb[1], hsb[2]);
            ColorPicker.TouchCaptureStarted += ColorPicker_TouchCaptureStarted;
            ColorPicker.TouchCaptureFinished += ColorPicker_TouchCaptureFinished;

            // The settings stack is built upward from the control band. Each step adds a row
            // height plus a margin to CurrentBottomOffset, and each Y is ColorBottomOffset -
            // SliderHeight - CurrentBottomOffset. With ColorBottomOffset 740, SliderHeight 40 and
            // Margin 10: opacity at 690, hardness at 640, brush size at 590.
            CurrentBottomOffset = Margin;
            Rectanglef SliderBrushAlphaRect = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - SliderWidth / 2,
                ColorBottomOffset - SliderHeight - CurrentBottomOffset, SliderWidth, SliderHeight);
            // Opacity slider from 1 to 100, starting at BrushAlphaValue.
            SliderBrushAlpha = new UISliderView(Game, SliderBrushAlphaRect, 1f, 100f, BrushAlphaValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Opacity"),
                CornerRadius = 1f,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1f * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = ControlsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderBrushAlpha.Initialize();
            Game.Components.Add(SliderBrushAlpha);
            SliderBrushAlpha.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushAlpha.TouchCaptureFinished += Slider_TouchCaptureFinished;

            CurrentBottomOffset += SliderHeight + Margin;
            Rectanglef SliderHardnessRect = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - SliderWidth / 2,
                ColorBottomOffset - SliderHeight - CurrentBottomOffset, SliderWidth, SliderHeight);
            // Hardness slider from 0 to 1, starting at HardnessValue.
            SliderHardness = new UISliderView(Game, SliderHardnessRect, 0f, 1f, HardnessValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Hardness"),
                CornerRadius = 1f,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1f * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = ControlsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderHardness.Initialize();
            Game.Components.Add(SliderHardness);

            SliderHardness.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderHardness.TouchCaptureFinished += Slider_TouchCaptureFinished;

            CurrentBottomOffset += SliderHeight + Margin;
            Rectanglef SliderBrushSizeRect = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - SliderWidth / 2,
                ColorBottomOffset - SliderHeight - CurrentBottomOffset, SliderWidth, SliderHeight);
            // Its minimum is the ratio computed after the mask view was initialized, so the size
            // can never go below the size for 240. BrushSizeValue was already rescaled into this
            // range.
            SliderBrushSize = new UISliderView(Game, SliderBrushSizeRect, FirstTouchBrushSizeRatio, 1f, BrushSizeValue)
            {
                FloatingPoint = true,
                IsCalcValueInAnimation = true,
                CenterText = Strings.GetString("Brush Size"),
                CornerRadius = 1f,
                ThumbScaleB = 0.95f,
                MaxDuralation = 0.2f,
                BorderThickness = 1f * PlatformSpec.Scale,
                ThumbPosMode = ThumbPosModes.R2dHeight,
                ThumbRenderMode = ThumbRenderModes.Shader,
                IsHuePaint = false,
                BgColor = ControlsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                CenterTextColor = PlatformSpec.UISliderTextColor
            };
            SliderBrushSize.Initialize();
            Game.Components.Add(SliderBrushSize);

            SliderBrushSize.TouchCaptureStarted += Slider_TouchCaptureStarted;
            SliderBrushSize.TouchCaptureFinished += Slider_TouchCaptureFinished;




            // Push the rescaled size, since the mask view was constructed with the value from
            // before the rescale.
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);

            CurrentBottomOffset += ButtonsHeight + Margin;
            // Mask actions sit one button row plus a margin above the brush size slider; with the
            // numbers above, Y is 740 - 40 - 220 = 480.
            Rectanglef SwitchMaskBtnRect = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - SliderWidth / 2,
                ColorBottomOffset - SliderHeight - CurrentBottomOffset, SliderWidth, ButtonsHeight);

            var lstMaskBtnItems = new List<string>() { Strings.GetString("Invert"), Strings.GetString("Clear"),
                Strings.GetString("Fill")};
            var lstMaskBtnItemsIcons = new List<string>() { "Content/ComponentIcons/Invert.png",
                "Content/ComponentIcons/Clear.png", "Content/ComponentIcons/Fill.png" };
            // -1 starts with no item selected.
            SwitchMaskButtons = new UISwitchButtonView(Game, SwitchMaskBtnRect, lstMaskBtnItems, lstMaskBtnItemsIcons, -1)
            {
                BorderThickness = 1f * PlatformSpec.Scale,
                CornerRadius = 0.7f,
                ThumbScale = 1.0f,
                TextScaleHeightRatio = 0.18f,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.TextAndIcon,
                BorderMode = BorderModes.Single,
                UnselectItemAfterMouseCaptureFinished = true,
                BgColor = ControlsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
                TextColor = PlatformSpec.UITextColor
            };
            SwitchMaskButtons.Initialize();
            Game.Components.Add(SwitchMaskButtons);
            SwitchMaskButtons.ItemSelected += SwitchMaskButtons_ItemSelected;

            // Mask actions are offered only for a static texture.
            if (!IsStaticTexture)
            {
                SwitchMaskButtons.Enabled = false;
                SwitchMaskButtons.Visible = false;
            }


            // From here on Rectf and ItemsRectf are in scaled units. Center is the middle of the
            // scaled items area and is used to center the blending banner.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Microsoft.Xna.Framework.Vector2(ItemsRectf.X + (ItemsRectf.Width / 2), ItemsRectf.Y + ItemsRectf.Height / 2);
            ComponentOpenAnimation();
            // The settings controls start disabled, and SwitchMaskButtons is disabled again even
            // if IsStaticTexture kept it enabled above.
            SwitchMaskButtons.Enabled = false;
            SliderBrushSize.Enabled = false;
            SliderHardness.Enabled = false;
            SliderBrushAlpha.Enabled = false;


            // Replay the switch's initial selection through the handler so PaintMode and
            // LastSelectedIndex match it. LastIndex -1 keeps the settings close animation from
            // running.
            SwitchFuncButtons_ItemSelected(null, new ItemSelectedEventArgs
            {
                Index = SwitchFuncButtons.SelectedIndex,
                LastIndex = -1
            });



            // Apply the starting color: from the list for palettes 0 to 2, otherwise the current
            // SelectedColor for the picker. Either path sets IsApplyEffectInDraw if the color
            // differs from AppliedEffectColor.
            if (SelectedIndexSwitchColorPalettes < 3)
            {
                ListViewSelectedIndexChanged();
            }
            else
            {
                SelectedColorChanged();
            }
            base.LoadContent();
        }


        /// <summary>
        /// Lays out the function switch, OK and Cancel, and the settings stack again against a new
        /// rectangle, then rescales Rectf, ItemsRectf and Center the way LoadContent does. Here the
        /// button row sits at the top of ItemsRectf. The settings rows stack above that top edge
        /// using the same per-row offsets as LoadContent.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {

            ItemsRectf = new Rectanglef(Padding.Left + rectf.X, Padding.Top + rectf.Y, rectf.Width - (Padding.Left + Padding.Right), rectf.Height - (Padding.Top + Padding.Bottom));

            float Margin = PlatformSpec.ItemsMargin;
            float ButtonsHeight = PlatformSpec.PanelHeight;

            Rectanglef CancelBtnRect = new Rectanglef(ItemsRectf.X + (-ButtonsHeight / 2) * CornerRadius, ItemsRectf.Y, ButtonsHeight, ButtonsHeight);
            CancelButton.ReSize(CancelBtnRect);


            Rectanglef OkBtnRect = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - ButtonsHeight, ItemsRectf.Y, ButtonsHeight, ButtonsHeight);
            OkButton.ReSize(OkBtnRect);

            // Width comes from the switch's current item count, one button height each.
            float SwitchButtonWidth = SwitchFuncButtons.LstTextItems.Count * ButtonsHeight;
            Rectanglef SwitchFuncButtonsRect = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - (SwitchButtonWidth / 2),
                ItemsRectf.Y, SwitchButtonWidth, ButtonsHeight);
            SwitchFuncButtons.ReSize(SwitchFuncButtonsRect);



            float SliderHeight = PlatformSpec.SliderHeight;
            float SliderWidth = SwitchButtonWidth;
            float CurrentBottomOffset = Margin;

            Rectanglef SliderBrushAlphaRect = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - SliderWidth / 2,
                ItemsRectf.Y - SliderHeight - CurrentBottomOffset, SliderWidth, SliderHeight);
            SliderBrushAlpha.ReSize(SliderBrushAlphaRect, false);

            CurrentBottomOffset += Margin + SliderHeight;
            Rectanglef SliderHardnessRect = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - SliderWidth / 2,
                ItemsRectf.Y - SliderHeight - CurrentBottomOffset, SliderWidth, SliderHeight);
            SliderHardness.ReSize(SliderHardnessRect, false);

            CurrentBottomOffset += Margin + SliderHeight;
            Rectanglef SliderBrushSizeRect = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - SliderWidth / 2,
                ItemsRectf.Y - SliderHeight - CurrentBottomOffset, SliderWidth, SliderHeight);
            SliderBrushSize.ReSize(SliderBrushSizeRect, false);

            CurrentBottomOffset += Margin + ButtonsHeight;
            Rectanglef SwitchMaskBtnRect = new Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) - SliderWidth / 2,
                ItemsRectf.Y - SliderHeight - CurrentBottomOffset, SliderWidth, ButtonsHeight);
            SwitchMaskButtons.ReSize(SwitchMaskBtnRect);

            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            Center = new Microsoft.Xna.Framework.Vector2(ItemsRectf.X + (ItemsRectf.Width / 2), ItemsRectf.Y + ItemsRectf.Height / 2);

        }


        #region Exit Change Activity With Animation

        /// <summary>
        /// True while this component's own scale and translate animation runs. Update steps it each
        /// frame, and ComponentAnimation clears it when the animation ends.
        /// </summary>
        public bool IsComponentAnimation;
        /// <summary>
        /// Transform produced by ComponentAnimation each frame while IsComponentAnimation is true.
        /// </summary>
        public Microsoft.Xna.Framework.Matrix MatrixComponentAnimation;
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;
        /// <summary>
        /// What happens when the animation ends: hide the component, unload it, or both.
        /// </summary>
        bool IsHide, IsDispose;

        // The method we call to initialize our new Animation
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            // Once a disposing animation has started, later calls are ignored so the close
            // sequence cannot be replaced. The component is enabled and visible for the animation
            // even if it will hide at the end. Scale and translation share the same duration and
            // delay.
            if (IsDisposing)
                return;
            if (isDispose)
            {
                IsDisposing = true;
            }
            Enabled = true;
            Visible = true;

            TransformAnimation = new XNAAnimation.Vector2Animation();
            ScaleAnimation = new XNAAnimation.FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;

            IsComponentAnimation = true;

            this.ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            this.TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }

        /// <summary>
        /// Called from Update while IsComponentAnimation is set. The translation animation alone
        /// decides when the whole animation is over.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {

            if (TransformAnimation.IsAnimation)
            {
                // Scale stays 0 when the scale animation is not running, which selects the
                // translation-only matrix below.
                float Scale = 0;
                if (ScaleAnimation.IsAnimation)
                {
                    Scale = ScaleAnimation.Update(gameTime);
                }
                if (Scale != 0)
                {
                    var tMove = TransformAnimation.Update(gameTime);
                    // Scale about the top center of Rectf, then apply the offset: move that point
                    // to the origin, scale, move it back, then add tMove. With Rectf X 100, Y 200,
                    // width 400, the pivot is (300, 200); at Scale 0.5 a point at (500, 200) lands
                    // on (400, 200) before the offset.
                    MatrixComponentAnimation =
                    Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0f)) *
                    Microsoft.Xna.Framework.Matrix.CreateScale(new Vector3(Scale, Scale, 1)) *
                    Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0f)) *
                    Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(tMove.X, tMove.Y, 0f));
                }
                else
                    MatrixComponentAnimation =
                    Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(TransformAnimation.Update(gameTime), 1));
            }
            else
            {
                // Animation finished: apply the hide and dispose flags given to
                // SetMatrixAnimation. Unload also removes this component from Game.Components.
                IsComponentAnimation = false;
                if (IsHide)
                {
                    Enabled = false;
                    Visible = false;
                }

                if (IsDispose)
                    Unload();
            }
        }
        /// <summary>
        /// Swaps the list and the picker. With hide true the list rises from the bottom while the
        /// picker drops away with its hide flag set; false does the reverse. Neither side is
        /// disposed, so the swap can repeat.
        /// </summary>
        private void ColorPickerAnimation(bool hide)
        {
            if (hide)
            {
                ListViewColors.SetMatrixAnimation((XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut,
                    (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, 0f, 1f,
        new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - ListViewColors.Rectf.Y), Vector2.Zero,
        Duralation, Duralation / 2, false);
                ColorPicker.SetMatrixAnimation((XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut,
                    (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseIn, 1f, 0.8f,
                    Vector2.Zero, new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - ColorPicker.Rectf.Y),
                    Duralation / 2, Delay, true, false);
            }
            else
            {
                ColorPicker.SetMatrixAnimation((XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut,
                    (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, 0f, 1f,
        new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - ColorPicker.Rectf.Y), Vector2.Zero,
        Duralation, Duralation / 2, false);
                ListViewColors.SetMatrixAnimation((XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut,
                    (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseIn, 1f, 0.8f,
                    Vector2.Zero, new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - ListViewColors.Rectf.Y),
                    Duralation / 2, Delay, true, false);
            }
        }

        /// <summary>
        /// Every control enters from below. Its start offset is RealResolution.Height minus its own
        /// Y, so its top begins at the screen's bottom edge, and it scales from 0 to 1. OK is
        /// skipped in demo mode, and only the active one of picker and list is animated.
        /// </summary>
        private void ComponentOpenAnimation()
        {
            SwitchFuncButtons.SetMatrixAnimation(
                (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, 0f, 1f,
    new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y), Vector2.Zero,
    Duralation, Delay);

            SliderBlendingLevel.SetMatrixAnimation((XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut,
                (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, 0f, 1f,
    new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - SliderBlendingLevel.Rectf.Y), Vector2.Zero,
    Duralation, Delay);
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation((XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut,
                    (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, 0f, 1f,
        new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Vector2.Zero,
        Duralation, Delay);
            }
            CancelButton.SetMatrixAnimation((XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut,
                (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, 0f, 1f,
    new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Vector2.Zero,
    Duralation, Delay);
            SwitchColorPalettes.SetMatrixAnimation((XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut,
                (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, 0f, 1f,
    new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - SwitchColorPalettes.Rectf.Y), Vector2.Zero,
    Duralation, Delay);
            // Palette index above 2 means the picker is the active color control.
            if (SelectedIndexSwitchColorPalettes > 2)
            {
                ColorPicker.SetMatrixAnimation((XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut,
                    (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, 0f, 1f,
        new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - ColorPicker.Rectf.Y), Vector2.Zero,
        Duralation, Delay);
            }
            else
            {
                ListViewColors.SetMatrixAnimation((XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut,
                    (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, 0f, 1f,
        new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - ListViewColors.Rectf.Y), Vector2.Zero,
        Duralation, Delay);
            }
        }

        /// <summary>
        /// Closes the panel. Each control that is showing slides to the bottom edge while scaling
        /// from 1 to 0.8, with hide and dispose flags set. Controls that are not showing are
        /// unloaded at once: OK in demo mode, the inactive one of list and picker, and the settings
        /// stack outside Settings.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float CDurallation = 0.4f;

            SwitchFuncButtons.SetMatrixAnimation(
                (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseIn, 1f, 0.8f,
    Vector2.Zero, new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y),
    CDurallation, Delay, true, isDispose: true);

            SliderBlendingLevel.SetMatrixAnimation((XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut,
                (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseIn, 1f, 0.8f,
    Vector2.Zero, new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - SliderBlendingLevel.Rectf.Y),
    CDurallation, Delay, true, isDispose: true);
            if (!IsDemo)
            {
                OkButton.SetMatrixAnimation((XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut,
                    (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseIn, 1f, 0.8f,
        Vector2.Zero, new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
        CDurallation, Delay, true, isDispose: true);
            }
            else
            {
                OkButton.Unload();
            }
            CancelButton.SetMatrixAnimation((XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut,
                (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseIn, 1f, 0.8f,
    Vector2.Zero, new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
    CDurallation, Delay, true, isDispose: true);
            SwitchColorPalettes.SetMatrixAnimation((XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut,
                (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseIn, 1f, 0.8f,
    Vector2.Zero, new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - SwitchColorPalettes.Rectf.Y),
    CDurallation, Delay, true, isDispose: true);
            if (SelectedIndexSwitchColorPalettes > 2)
            {
                ColorPicker.SetMatrixAnimation((XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut,
                    (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseIn, 1f, 0.8f,
        Vector2.Zero, new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - ColorPicker.Rectf.Y),
        CDurallation, Delay, true, isDispose: true);
                ListViewColors.Unload();
            }
            else
            {
                ListViewColors.SetMatrixAnimation((XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut,
                    (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseIn, 1f, 0.8f,
        Vector2.Zero, new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - ListViewColors.Rectf.Y),
        CDurallation, Delay, true, isDispose: true);
                ColorPicker.Unload();
            }
            // The image view closes with its own fade rather than a matrix animation.
            ImageMaskView.FadeCloseAnimation();
            // The settings stack is on screen only in Settings mode (index 3). There it animates
            // out with dispose set; otherwise it is unloaded directly.
            if (SwitchFuncButtons.SelectedIndex == 3)
            {
                SettingCloseAnimation(true);
            }
            else
            {
                SliderBrushSize.Unload();
                SliderHardness.Unload();
                SliderBrushAlpha.Unload();
                SwitchMaskButtons.Unload();
            }

            // The panel's own animation comes last; its dispose flag makes ComponentAnimation call
            // Unload once the slide ends.
            SetMatrixAnimation(
                (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseIn, 1f, 0.8f,
    Vector2.Zero, new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - Rectf.Y),
    CDurallation, Delay, true, isDispose: true);
        }

        /// <summary>
        /// Brings the three brush sliders in from the bottom; the mask actions join them only for a
        /// static texture.
        /// </summary>
        private void SettingOpenAnimation()
        {
            SliderBrushSize.SetMatrixAnimation(
                (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, 0f, 1f,
    new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), Vector2.Zero,
    Duralation, Delay);

            SliderHardness.SetMatrixAnimation(
                (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, 0f, 1f,
    new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), Vector2.Zero,
    Duralation, Delay);

            SliderBrushAlpha.SetMatrixAnimation(
                (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, 0f, 1f,
    new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), Vector2.Zero,
    Duralation, Delay);
            if (IsStaticTexture)
            {
                SwitchMaskButtons.SetMatrixAnimation(
                    (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, 0f, 1f,
        new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y), Vector2.Zero,
        Duralation, Delay);
            }
        }
        /// <summary>
        /// Slides the settings stack down to the bottom edge while scaling to 0.6, hiding it.
        /// isDispose is true only on panel close, so leaving Settings normally keeps the controls
        /// for reuse. For a non-static texture the mask buttons were never shown, so on dispose
        /// they are simply unloaded.
        /// </summary>
        private void SettingCloseAnimation(bool isDispose = false)
        {
            float CDurallation = 0.4f;

            SliderBrushSize.SetMatrixAnimation(
                (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseIn, 1f, 0.6f,
    Vector2.Zero, new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - SliderBrushSize.Rectf.Y), CDurallation, Delay,
    true, isDispose);


            SliderHardness.SetMatrixAnimation(
                (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseIn, 1f, 0.6f,
    Vector2.Zero, new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - SliderHardness.Rectf.Y), CDurallation, Delay,
    true, isDispose);
            SliderBrushAlpha.SetMatrixAnimation(
                (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseIn, 1f,
    0.6f, Vector2.Zero, new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - SliderBrushAlpha.Rectf.Y), CDurallation,
    Delay, true, isDispose);
            if (IsStaticTexture)
            {
                SwitchMaskButtons.SetMatrixAnimation(
                    (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseOut, (XNAAnimation.AnimationFunction)XNAAnimation.Elastic.EaseIn, 1f,
        0.6f, Vector2.Zero, new Microsoft.Xna.Framework.Vector2(0f, PlatformSpec.RealResolution.Height - SwitchMaskButtons.Rectf.Y), CDurallation,
        Delay, true, isDispose);
            }
            else
            {
                if (isDispose)
                    SwitchMaskButtons.Unload();
            }
        }
        #endregion
        /// <summary>
        /// Resets the panel for a new edit. Brush size and opacity return to their start values,
        /// the result is cleared to black, the layout refreshes on the next draw, and the blending
        /// slider is hidden until enough drawing happens again. Hardness and the selected color are
        /// left unchanged.
        /// </summary>
        public void Clean()
        {
            if (IsDemo)
                IsDemoFinished = true;

            float MaxBrushSizeRatio = 10f;
            float BrushAlpha = ImageMaskView.PaintView.GetBrushSize(MaxBrushSizeRatio);
            float FirstTouchBrushSize = 240;
            float FirstTouchBrushSizeRatio = ImageMaskView.PaintView.GetBrushSize(FirstTouchBrushSize) / BrushAlpha;
            // Same rescale as LoadContent: a ratio of 0.5 with start value 0.3 gives 0.5 + 0.5 *
            // 0.3 = 0.65.
            float startValue = FirstTouchBrushSizeRatio + (1f - FirstTouchBrushSizeRatio) * BrushSizeStartValue;

            SliderBrushSize.SelectValue(startValue, true);
            SliderBrushAlpha.SelectValue(BrushAlphaStartValue, true);
            ImageMaskView.ClearResult(Microsoft.Xna.Framework.Color.Black);
            ImageMaskView.IsUpdateLayoutInDraw = true;
            IsSliderBlendingLevelHidden = true;
            SliderBlendingLevel.Visible = false;
            SliderBlendingLevel.Enabled = false;
        }
        /// <summary>
        /// IsReadColor makes Update sample the canvas while the picker is touched.
        /// IsSliderBlendingLevelChanged asks Draw to refresh the mask view's layout after the next
        /// shader pass. IsSliderBlendingLevelHidden tells Update to keep checking whether to reveal
        /// the blending slider.
        /// </summary>
        bool IsReadColor, IsSliderBlendingLevelChanged; bool IsSliderBlendingLevelHidden;

        #region Events

        /// <summary>
        /// For a non-static texture Cancel clears the result to black before closing. The handler
        /// unsubscribes itself so further clicks during the close animation do nothing.
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            if (!IsStaticTexture)
                ImageMaskView.ClearResult(Microsoft.Xna.Framework.Color.Black);                       
            CancelButton.Clicked -= CancelButton_Clicked;
            ComponentCloseAnimation();
        }

        /// <summary>
        /// OK saves the result in the mask view before running the same close sequence; the handler
        /// unsubscribes itself for the same reason.
        /// </summary>
        private void OkButton_Clicked(object sender, EventArgs e)
        {
            ImageMaskView.SaveResult();
            OkButton.Clicked -= OkButton_Clicked;
            ComponentCloseAnimation();
        }



        /// <summary>
        /// Per-frame loop. It steps this component's animation and stops if disposing. Otherwise,
        /// in order, it samples canvas color, reacts to a new result, polls the list and sliders,
        /// and handles a new touch frame. Each poll compares a control's value with a cached field,
        /// so handlers run only on change.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Runs even while disposing, so the close animation can finish and reach Unload.
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }

            if (IsDisposing)
                return;


            // While the picker is touched and a touch exists, the picker thumb follows the first
            // touch. If the canvas has a color under it, that color is loaded into the picker and
            // the picker's own touch handling is suspended; with no canvas color, the picker takes
            // its touches back.
            if (IsReadColor)
            {
                if (LoaddedEffects.TCollection.Count > 0)
                {
                    ColorPicker.ColorPickerView.ThumbOutsidePos = LoaddedEffects.TCollection[0].Position;
                    Color? clr = ImageMaskView.GetColorFromCanvas();
                    if (clr != null)
                    {
                        ColorPicker.ColorPickerView.IsReadColorFromOutSide = true;
                        ColorPicker.ColorPickerView.IsDontTouch = true;
                        var hsb = clr.Value.ToHsb();
                        ColorPicker.SelectColor(hsb[0], hsb[1], hsb[2]);
                    }
                    else
                    {
                        ColorPicker.ColorPickerView.IsReadColorFromOutSide = false;
                        ColorPicker.ColorPickerView.IsDontTouch = false;
                    }
                }
                else
                {
                    // Touches ended: stop sampling, release the picker and commit its color as
                    // SelectedColor.
                    IsReadColor = false;
                    ColorPicker.ColorPickerView.IsReadColorFromOutSide = false;
                    ColorPicker.ColorPickerView.IsDontTouch = true;


                    ColorPicker.ColorPickerView.IsDontTouch = false;
                    SelectedColor = ColorPicker.SelectedColor;
                    SelectedColorChanged();
                }
            }

            // A new result from the mask view resets the draw count and hides the blending slider.
            if (ImageMaskView.IsResultUpdated)
            {
                ImageMaskView.IsResultUpdated = false;
                ImageMaskView.PaintView.DrawCount = 0;
                IsSliderBlendingLevelHidden = true;
                SliderBlendingLevel.Visible = false;
                SliderBlendingLevel.Enabled = false;
            }
            // The blending slider reappears only in Apply mode (index 1) after more than three
            // draws: DrawCount 4 shows it, 3 does not.
            if (IsSliderBlendingLevelHidden)
            {
                if (SwitchFuncButtons.SelectedIndex == 1 && ImageMaskView.PaintView.DrawCount > 3)
                {
                    IsSliderBlendingLevelHidden = false;
                    SliderBlendingLevel.Visible = true;
                    SliderBlendingLevel.Enabled = true;
                }
            }


            // Sliders are read only while touched or animating. Each handler runs only when the
            // value differs from its cached field.
            if (SliderBlendingLevel.IsTouchCaptured || SliderBlendingLevel.TAnimation.IsAnimation)
            {
                if (BlendingLevelValue != SliderBlendingLevel.Value)
                {
                    SliderBlendingLevelChanged();
                }
            }

            if (SelectedIndexSwitchColorPalettes < 3)
            {
                // The list's selection is polled against the stored index for the current palette,
                // and a difference triggers ListViewSelectedIndexChanged.
                if (ListViewSelectedIndexList[SelectedIndexSwitchColorPalettes] != ListViewColors.SelectedIndex)
                {
                    ListViewSelectedIndexChanged();
                }
            }

            if (SliderBrushSize.IsTouchCaptured || SliderBrushSize.TAnimation.IsAnimation)
            {
                if (BrushSizeValue != SliderBrushSize.Value)
                {
                    SliderBrushSizeChanged();
                }
            }
            if (SliderBrushAlpha.IsTouchCaptured || SliderBrushAlpha.TAnimation.IsAnimation)
            {
                if (BrushAlphaValue != SliderBrushAlpha.Value)
                {
                    SliderBrushAlphaChanged();
                }
            }
            if (SliderHardness.IsTouchCaptured || SliderHardness.TAnimation.IsAnimation)
            {
                if (HardnessValue != SliderHardness.Value)
                {
                    SliderHardnessChanged();
                }
            }



            // The touch handling below runs once per new touch collection. If
            // LoaddedEffects.TCollectionIndex has not moved since the last frame, Update returns
            // here.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
                return;
            TCollection = LoaddedEffects.TCollection;
            // In Settings mode, with no brush preview showing and IsDontTouch false, a touch
            // higher than one margin above the brush size slider selects LastSelectedIndex on the
            // function switch, leaving Settings.
            if (!ImageMaskView.IsShowBrushSize && !IsDontTouch)
            {
                if (TCollection.Count > 0 && ImageMaskView.PaintMode == PaintModes.Settings)
                {
                    if (TCollection[0].Position.Y < SliderBrushSize.Rectf.Y - PlatformSpec.ItemsMargin)
                    {
                        // Fake Touch
                        SwitchFuncButtons.SetSelectedIndex(LastSelectedIndex);
                    }
                }
            }
        }
        /// <summary>
        /// Latest touches copied from LoaddedEffects. TCollectionIndex starts at -1, so any other
        /// starting index counts as new on the first frame.
        /// </summary>
        TouchCollection TCollection;
        int TCollectionIndex = -1;

        /// <summary>
        /// Handles a palette change. For 0 to 2 it fills the list from the matching array with the
        /// remembered selection and applies that color, first hiding the picker when coming from 3.
        /// For 3 it brings the picker in and seeds it with the current SelectedColor, which stays
        /// in effect until the picker changes it.
        /// </summary>
        private void SwitchColorPalettes_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            int LIndex = SelectedIndexSwitchColorPalettes;
            SelectedIndexSwitchColorPalettes = e.Index;
            if (SelectedIndexSwitchColorPalettes < 3)
            {
                if (LIndex == 3)
                    ColorPickerAnimation(true);
                SelectedIndexSwitchColorPalettes = e.Index;
                Color[] lstColorList = null;
                switch (SelectedIndexSwitchColorPalettes)
                {
                    case 0:
                        lstColorList = lstLipStickColors;
                        break;
                    case 1:
                        lstColorList = lstEyeShadowColors;
                        break;
                    case 2:
                        lstColorList = lstSkinColors;
                        break;
                }
                string[] lstColorTexts;
                lstColorTexts = new string[lstColorList.Length];
                for (int i = 0; i < lstColorTexts.Length; i++)
                {
                    lstColorTexts[i] = "";
                }

                // ReInit keeps the list's unscaled rectangle (from GetRectf) and item size, swaps
                // in the new colors and restores this palette's remembered index.
                ListViewColors.ReInit(ListViewColors.GetRectf(), ListViewColors.ItemSize,
                    lstColorTexts, lstColorList, ListViewSelectedIndexList[SelectedIndexSwitchColorPalettes], true);
                // The color is read back through the list's selected index after ReInit.
                SelectedColor = lstColorList[ListViewColors.SelectedIndex];
                SelectedColorChanged();
            }
            else
            {
                ColorPickerAnimation(false);

                var hsb = Extensions.ToHsb(SelectedColor);

                ColorPicker.SelectColor(hsb[0], hsb[1], hsb[2]);
            }
        }

        /// <summary>
        /// Records the list selection for the current palette and makes its color current. It is
        /// called from Update when polling sees a new index, and from LoadContent at start.
        /// </summary>
        private void ListViewSelectedIndexChanged()
        {
            if (SelectedIndexSwitchColorPalettes < 3)
            {
                // Stored first so that a later palette switch can restore this choice.
                ListViewSelectedIndexList[SelectedIndexSwitchColorPalettes] = ListViewColors.SelectedIndex;
                Color[] lstColorList = null;
                switch (SelectedIndexSwitchColorPalettes)
                {
                    case 0:
                        lstColorList = lstLipStickColors;
                        break;
                    case 1:
                        lstColorList = lstEyeShadowColors;
                        break;
                    case 2:
                        lstColorList = lstSkinColors;
                        break;
                }
                SelectedColor = lstColorList[ListViewColors.SelectedIndex];
            }
            SelectedColorChanged();
        }
        /// <summary>
        /// Caches the value, rebuilds the banner text and asks Draw to rerun the shader. The
        /// changed flag also makes Draw refresh the mask view's layout.
        /// </summary>
        private void SliderBlendingLevelChanged()
        {
            IsSliderBlendingLevelChanged = true;
            BlendingLevelValue = SliderBlendingLevel.Value;
            PrepareDrawValues();
            IsApplyEffectInDraw = true;
        }

        /// <summary>
        /// A redraw is requested only when the color differs from the one ApplyEffect last used.
        /// For a non-static mask view, UpdateResult is called and the mask cleared to black before
        /// the new color is applied.
        /// </summary>
        private void SelectedColorChanged()
        {

            if (AppliedEffectColor != SelectedColor)
            {
                if (!ImageMaskView.IsStaticTexture)
                {
                    ImageMaskView.UpdateResult();
                    ImageMaskView.ClearMask(Microsoft.Xna.Framework.Color.Black);
                }
                IsApplyEffectInDraw = true;
            }
        }


        /// <summary>
        /// Start canvas sampling, which Update carries out each frame.
        /// </summary>
        private void ColorPicker_TouchCaptureStarted(object sender, EventArgs e)
        {
            IsReadColor = true;
        }
        /// <summary>
        /// Ends sampling, switches to Apply mode for a non-static mask view, and applies the
        /// picker's color.
        /// </summary>
        private void ColorPicker_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsReadColor = false;
            ColorPicker.ColorPickerView.IsReadColorFromOutSide = false;
            if (!ImageMaskView.IsStaticTexture)
                SwitchFuncButtons.SetSelectedIndex(1); // Set To Draw Mode Type
            SelectedColor = ColorPicker.SelectedColor;
            SelectedColorChanged();
        }

        /// <summary>
        /// Middle of the scaled items area; the banner text is centered on its X.
        /// </summary>
        Microsoft.Xna.Framework.Vector2 Center;
        /// <summary>
        /// The banner is drawn only while the blending slider is held.
        /// </summary>
        private void SliderBlendingLevel_TouchCaptureFinished(object sender, EventArgs e)
        {
            IsDrawValues = false;
        }
        bool IsDrawValues;
        /// <summary>
        /// Build the banner text before the first draw so Draw has measurements ready.
        /// </summary>
        private void SliderBlendingLevel_TouchCaptureStarted(object sender, System.EventArgs e)
        {
            IsDrawValues = true;
            PrepareDrawValues();
            IsDrawValues = true;
        }

        /// <summary>
        /// Builds the banner from the label and the level as a whole percent: 0.5 gives the label
        /// followed by " 50". The scale fits the measured height to OnScreenTextHeight, so 30 over
        /// a measured 60 gives 0.5. The origin is half the unscaled size, and DrawText uses only
        /// its X.
        /// </summary>
        private void PrepareDrawValues()
        {
            DrawValues = StringLczBlending + (BlendingLevelValue * 100).ToString(" 0");
            float TextMaxScaleWidth = 1f;
            FullTextSize = Font.MeasureString(DrawValues);
            TextScale = PlatformSpec.OnScreenTextHeight * TextMaxScaleWidth / FullTextSize.Y;
            textSize = FullTextSize * TextScale;
            TextSizeOrigin = FullTextSize / 2;
        }

        private void Slider_TouchCaptureFinished(object sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = false;
        }

        /// <summary>
        /// The mask view shows the brush preview while any of the three settings sliders is held,
        /// and hides it again on release.
        /// </summary>
        private void Slider_TouchCaptureStarted(object sender, EventArgs e)
        {
            ImageMaskView.IsShowBrushSize = true;
        }
        /// <summary>
        /// Size and hardness always travel together, because UpdateBrush takes both.
        /// </summary>
        private void SliderBrushSizeChanged()
        {
            BrushSizeValue = SliderBrushSize.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }
        /// <summary>
        /// The slider value is truncated, so 37.8 becomes 37.
        /// </summary>
        private void SliderBrushAlphaChanged()
        {
            BrushAlphaValue = (int)SliderBrushAlpha.Value;
            ImageMaskView.SetBrushAlpha(BrushAlphaValue);
        }
        private void SliderHardnessChanged()
        {
            HardnessValue = SliderHardness.Value;
            ImageMaskView.UpdateBrush(HardnessValue, BrushSizeValue);
        }
        /// <summary>
        /// Mask actions: 0 inverts, 1 clears to black, 2 fills with white. Clear and Fill also set
        /// LastSelectedIndex to Apply (1) or Wipe (2), unless the last mode was Move (0). That
        /// index is what a touch outside the settings stack returns to.
        /// </summary>
        private void SwitchMaskButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            switch (e.Index)
            {
                case 0:
                    ImageMaskView.InvertMask();
                    break;
                case 1:
                    ImageMaskView.ClearMask(Microsoft.Xna.Framework.Color.Black);
                    if (LastSelectedIndex != 0)
                    {
                        LastSelectedIndex = 1;
                    }
                    break;
                case 2:
                    ImageMaskView.ClearMask(Microsoft.Xna.Framework.Color.White);
                    if (LastSelectedIndex != 0)
                    {
                        LastSelectedIndex = 2;
                    }
                    break;
            }
        }
        /// <summary>
        /// Color last rendered by ApplyEffect; SelectedColorChanged compares against it to skip
        /// redundant shader passes.
        /// </summary>
        Microsoft.Xna.Framework.Color AppliedEffectColor;
        /// <summary>
        /// Brush hardness on a 0 to 1 scale, matching its slider.
        /// </summary>
        float HardnessValue;
        /// <summary>
        /// Passed to ImageMaskView at creation. It also sets the initial mode, whether mask actions
        /// are offered, and whether Cancel clears the result.
        /// </summary>
        bool IsStaticTexture;

        /// <summary>
        /// Leaving Settings (last index 3, new index not 3) closes the settings stack without
        /// disposing it, then the new index sets PaintMode. Modes 0 to 2 are remembered in
        /// LastSelectedIndex. Entering Apply resets the draw count, so the blending slider needs
        /// fresh draws before it appears.
        /// </summary>
        private void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {

            if (e.Index != 3 && e.LastIndex == 3)
            {
                SettingCloseAnimation(false);
            }
            switch (e.Index)
            {
                case 0:
                    ImageMaskView.PaintMode = PaintModes.Move;
                    LastSelectedIndex = 0;
                    break;
                case 1:
                    ImageMaskView.PaintMode = PaintModes.Paint;
                    ImageMaskView.PaintView.DrawCount = 0;
                    LastSelectedIndex = 1;
                    break;
                case 2:
                    ImageMaskView.PaintMode = PaintModes.Eraser;
                    LastSelectedIndex = 2;
                    break;
                case 3:
                    ImageMaskView.PaintMode = PaintModes.Settings;
                    SettingOpenAnimation();
                    break;
            }
        }

        #endregion

        /// <summary>
        /// The shader pass runs at most once per frame, and its flag is cleared first. A static
        /// texture or a blending change also asks the mask view to refresh its layout. The banner
        /// is then drawn over the top strip of the items area.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (IsApplyEffectInDraw)
            {
                IsApplyEffectInDraw = false;
                ApplyEffect(ref ImageMaskView.Text2DResultBackup);
                if (ImageMaskView.IsStaticTexture || IsSliderBlendingLevelChanged)
                {
                    IsSliderBlendingLevelChanged = false;
                    ImageMaskView.IsUpdateLayoutInDraw = true;
                }
            }
            if (IsDrawValues)
            {
                // The banner background spans from the left of the items area to the screen width,
                // one text line tall.
                DrawRect(new Vector2(ItemsRectf.X, ItemsRectf.Y), new Vector2(PlatformSpec.RealResolution.Width, textSize.Y));
                DrawText(DrawValues, new Microsoft.Xna.Framework.Vector2(Center.X, ItemsRectf.Y + 5f * PlatformSpec.Scale), PlatformSpec.OnScreenTextHeight * 2, TextScale, TextSizeOrigin);
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Stretches the 1x1 white pixel to the given size, plus 10 * Scale of extra height, tinted
        /// with OnScreenTextBgColor.
        /// </summary>
        private void DrawRect(Vector2 pos, Vector2 size)
        {
            float Width = size.X;
            float Height = size.Y;
            Vector2 Scale = new Vector2(Width, Height + 10 * PlatformSpec.Scale);
            SBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(Text2dPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0f, Vector2.Zero, Scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
            SBatch.End();
        }
        /// <summary>
        /// Only the X of the origin is used, so the text is centered horizontally on pos while its
        /// top stays at pos.Y.
        /// </summary>
        private void DrawText(string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin)
        {
            SBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.DrawString(Font, value, pos, PlatformSpec.OnScreenTextColor, 0f, new Vector2(textOrigin.X, 0f), textScale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 1f);
            SBatch.End();
        }
        /// <summary>
        /// Renders text2d through the blend shader into Text2DEff, which is cleared to white first.
        /// Afterwards the render target is reset to the back buffer, so later drawing in the frame
        /// does not land in Text2DEff.
        /// </summary>
        private void ApplyEffect(ref Microsoft.Xna.Framework.Graphics.Texture2D text2d)
        {
            // Recorded before drawing so SelectedColorChanged can tell a later change from this
            // one.
            AppliedEffectColor = SelectedColor;
            GraphicsDevice.SetRenderTarget(Text2DEff);
            GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.White);
            SBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate, PlatformSpec.BlendState);
            // Color channels are scaled from 0–255 to about 0–1 by 0.0039 (255 * 0.0039 = 0.9945),
            // with BlendingLevelValue as the fourth component.
            EffMakeUp.Parameters["blendColor"].SetValue(new Microsoft.Xna.Framework.Vector4(SelectedColor.R * 0.0039f, SelectedColor.G * 0.0039f, SelectedColor.B * 0.0039f, BlendingLevelValue));
            // The first pass of the current technique is applied before the draw so that the
            // sprite goes through the shader.
            EffMakeUp.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(text2d, Vector2.Zero, Microsoft.Xna.Framework.Color.White);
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
        /// Tears down this component: it is disabled, hidden and removed from Game.Components, its
        /// animations are unloaded, the pixel texture is disposed, then the base Dispose runs.
        /// ComponentAnimation calls it when a dispose animation ends. Child controls are unloaded
        /// separately, either by their own animations or directly in ComponentCloseAnimation.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);
            if (TransformAnimation != null)
                TransformAnimation.Unload();
            if (ScaleAnimation != null)
                ScaleAnimation.Unload();

            Text2dPoint.Dispose();
            Text2dPoint = null;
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
