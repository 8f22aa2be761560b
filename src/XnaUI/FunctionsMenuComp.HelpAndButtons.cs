/*
 * Part of the functions menu that renders the selected function's icon, title and wrapped
 * description into an off-screen target, swaps in its help image with a cross-fade, and reacts to
 * the close, play, demo and quick-menu buttons. The selected name,
 * LstFuncs[SelectedGroup].Value[SelectedFunc[SelectedGroup]], keys the icon, the localised
 * strings, the help image file and the demo macro. Changing group also rebuilds the slider menu.
 * After drawing off-screen, the render target is reset to the back buffer (null).
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedClasses;
using XNAAnimation;

namespace XnaUI
{
    public partial class FunctionsMenuComp : DrawableGameComponent
    {
        #region Field region

        /// <summary>
        /// Seconds used by both cross-fade animations that UpdateHelpImageAndDesc starts.
        /// </summary>
        private float HelpAnimationDuralation = 0.5f;
        private Rectanglef SliderMenuRect;
        private SharedClasses.Sizef SliderMenuItemSize;

        private SharedClasses.Sizef FuncBtnHeightSwitch
        {
            get { return new SharedClasses.Sizef(ItemsRectf.Width - LeftMargin * 2, 30 * AddFitScale); }
        }

        #endregion

        #region Method region

        private void DrawTextAndDesc()
        {
            var compName = LstFuncs[SelectedGroup].Value[SelectedFunc[SelectedGroup]];
            // Each font is scaled so the measured height of FullText matches the target height:
            // TitleFontHeight 20, Scale 2, measured height 80 and AddFitScale 1 give 20 * 2 / 80 *
            // 1 = 0.5.
            float titleScale = TitleFontHeight * PlatformSpec.Scale / FontTitle.MeasureString(FullText).Y * AddFitScale;
            float descScale = DescFontHeight * PlatformSpec.Scale / FontDesc.MeasureString(FullText).Y * AddFitScale;
            float left = LeftMargin * PlatformSpec.Scale;
            float iconSize = MaxCompIconWidth * PlatformSpec.Scale * AddFitScale;

            Texture2D text2dIcon;
            var texturesMap = GetTextureMap();
            // The map is unloaded right after the lookup, and the icon is disposed once drawn, so
            // neither outlives this method.
            texturesMap.GetTexture(out text2dIcon, compName.Replace(" ", ""), 1f);
            texturesMap.Unload();

            string title = Strings.GetString(compName);
            string desc = WordWrap(Strings.GetString(compName + "Desc"), Rt2DTitleAndDes.Width - left * 2, descScale);
            float titleHeight = FontTitle.MeasureString(title).Y * titleScale;

            GraphicsDevice.SetRenderTarget(Rt2DTitleAndDes);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            if (text2dIcon != null)
            {
                // The icon's longer side is fitted to iconSize and the icon is centred on the
                // title's height, clamped to 0 when the icon is taller.
                float iconScale = iconSize / Math.Max(text2dIcon.Width, text2dIcon.Height);
                SBatch.Draw(text2dIcon, new Vector2(left, Math.Max(0, (titleHeight - text2dIcon.Height * iconScale) / 2)), null,
                    Color.White, 0, Vector2.Zero, iconScale, SpriteEffects.None, 0);
            }
            // The title starts after the icon slot even when no icon was found.
            SBatch.DrawString(FontTitle, title, new Vector2(left * 2 + iconSize, 0), TitleColor, 0, Vector2.Zero, titleScale, SpriteEffects.None, 0);
            // The description begins below the taller of title and icon, plus the top margin.
            SBatch.DrawString(FontDesc, desc, new Vector2(left, Math.Max(titleHeight, iconSize) + TopMargin * PlatformSpec.Scale), TextColor,
                0, Vector2.Zero, descScale, SpriteEffects.None, 0);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            if (text2dIcon != null)
            {
                text2dIcon.Dispose();
            }
        }

        /// <summary>
        /// Order matters: when animated, the current title target is copied to Rt2DTitleAndDesEff
        /// and the current help image kept as Text2dHelpImageEff before DrawTextAndDesc and the new
        /// load replace them, so the old content fades 1 to 0 while the new fades 0 to 1. Without
        /// animation the old help image is simply disposed.
        /// </summary>
        private void UpdateHelpImageAndDesc(bool isGroupChanged, bool isAnimated)
        {
            var compName = LstFuncs[SelectedGroup].Value[SelectedFunc[SelectedGroup]];
            if (isGroupChanged)
            {
                // The old slider menu leaves the game components and is unloaded before a new one
                // is built for this group at the stored rectangle and item size.
                Game.Components.Remove(SliderMenu);
                SliderMenu.Unload();
                CreateSliderMenu(SliderMenuRect, SliderMenuItemSize);
                SliderMenu.StartLoadAnimation();
            }

            if (isAnimated)
            {
                GraphicsDevice.SetRenderTarget(Rt2DTitleAndDesEff);
                GraphicsDevice.Clear(Color.Transparent);
                // Opaque blending copies the pixels exactly, alpha included.
                SBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
                SBatch.Draw(Rt2DTitleAndDes, Vector2.Zero, Color.White);
                SBatch.End();
                GraphicsDevice.SetRenderTarget(null);

                if (Text2dHelpImageEff != null)
                {
                    Text2dHelpImageEff.Dispose();
                }
                Text2dHelpImageEff = Text2dHelpImage;
            }
            else
            {
                Text2dHelpImage.Dispose();
            }
            DrawTextAndDesc();

            // The file name is the function name without spaces: a function named Soft Focus loads
            // Content/HelpImages/HelpImage-SoftFocus.jpg.
            XnaHelper.LoadTexture(out Text2dHelpImage, @"Content/HelpImages/" + "HelpImage-" + compName.Replace(" ", "") + ".jpg",
                false, false, false, false, false, false);
            HelpImageOrigin = new Vector2(Text2dHelpImage.Width * 0.5f, Text2dHelpImage.Height * 0.5f);

            if (isAnimated)
            {
                FAnimationForText.Init(0, 1, Linear.EaseNone, HelpAnimationDuralation);
                FAnimationForContent.Init(1, 0, Linear.EaseNone, HelpAnimationDuralation);
            }

            CheckBtnPlayStatus(compName);
            if (!IsQuickMenuActive)
            {
                // While the quick menu is open, the play buttons keep their current visibility.
                BtnPlay.Visible = BtnPlay.Enabled;
                BtnPlayDemo_1.Visible = BtnPlayDemo_1.Enabled;
                BtnPlayDemo_2.Visible = BtnPlayDemo_2.Enabled;
            }
        }

        private void ShowInAppDialog()
        {
            IsInAppDialogInScreen = true;
            // The menu is closed (passing false) before the dialog appears; UiInAppDialog_Closed
            // is attached before the dialog is added and initialised.
            StartCloseAnimation(false);

            var inAppDialog = new UIInAppDialogSubscription(Game, PlatformSpec.CompRect)
            {
                Padding = Padding,
                CornerRadius = CornerRadius,
                BorderThickness = 1 * PlatformSpec.Scale,
                Duralation = Duralation,
                BgColor = Color.Transparent,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                DrawOrder = 400
            };
            InAppDialog = inAppDialog;
            InAppDialog.Closed += UiInAppDialog_Closed;
            Game.Components.Add(inAppDialog);
            inAppDialog.Initialize();
        }

        private void StartDemo(string macroSuffix)
        {
            var compName = LstFuncs[SelectedGroup].Value[SelectedFunc[SelectedGroup]];
            var isPro = LstPro[SelectedGroup].Value[SelectedFunc[SelectedGroup]];
            Texture2D helpImage;
            // A separate copy of the help image is loaded here and handed to StartComponent with
            // the macro name: Soft Focus with _2 gives SoftFocus_2. BtnPlay and BtnPlayDemo_1 both
            // pass an empty suffix.
            XnaHelper.LoadTexture(out helpImage, @"Content/HelpImages/" + "HelpImage-" + compName.Replace(" ", "") + ".jpg",
                false, false, true, false, false, false);
            StartComponent(compName, isPro, helpImage, compName.Replace(" ", "") + macroSuffix);
        }

        #endregion

        #region Game Events

        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            StartCloseAnimation(true);
            // The handlers are cleared only after GotoMainMenu has been raised, and only when
            // something was subscribed.
            if (GotoMainMenu != null)
            {
                GotoMainMenu(this, new ImageEventArgs() { IsImageModified = false });
                ClearAllDelegatesOfTheEventHandler();
            }
        }

        private void BtnPlay_Clicked(object sender, EventArgs e)
        {
            StartDemo("");
        }

        private void BtnPlayDemo_1_Clicked(object sender, EventArgs e)
        {
            StartDemo("");
        }

        private void BtnPlayDemo_2_Clicked(object sender, EventArgs e)
        {
            StartDemo("_2");
        }

        private void BtnQuickMenu_Clicked(object sender, EventArgs e)
        {
            // The quick menu and its texture map are built on first use, while LstQuickMenu is
            // still empty.
            if (LstQuickMenu.Count == 0)
            {
                TextureMapQuickMenu = new TexturesMap(new TextureMap_QMenu());
                AddQuickMenuComp();
            }
            IsQuickMenuActive = true;
            SwitchFuncButtons.IsHideThumb = true;
            StartQuickMenuStartAnimation();
        }

        #endregion
    }
}
