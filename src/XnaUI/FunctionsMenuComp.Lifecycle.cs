/*
 * Runs the functions menu each frame, keeps its selection in step with the on-screen controls, and
 * builds the quick menu and tears the whole menu down. Update advances whichever animations are
 * running, then copies the SliderMenu and SwitchFuncButtons choices into the static SelectedGroup
 * and SelectedFunc and refreshes the help content when either changes. When the switch thumb shows
 * again while the quick menu is active, Update leaves the quick menu and slides the normal
 * controls back in. AddQuickMenuComp builds one button list per function group, and a click on any
 * of them records the group and function before calling StartComponent.
 * FAnimationForUnload_Finished calls Unload, which removes the component and releases its
 * animations and textures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
        /// Static, so it outlives any single menu instance; a quick-menu click sets it to false.
        /// </summary>
        static bool ClickAnimationForAll = true;

        /// <summary>
        /// Index of the current function group and the index into SelectedFunc; static, so a
        /// recreated menu reopens on the last group.
        /// </summary>
        static int SelectedGroup = 1;
        static bool IsTutorialPlayed = false;
        static bool IsSliderMenuNeverClicked = true;
        /// <summary>
        /// One selected function index per group, indexed by SelectedGroup. Update and the
        /// quick-menu click write to it, so group indices must stay below its five entries.
        /// </summary>
        static int[] SelectedFunc = { 4, 0, 4, 5, 6 };

        #endregion

        #region Method region
        /// <summary>
        /// Each control is given a start offset of (0, screen height - its Y), which places its top
        /// at the bottom edge of the screen, and it eases back to zero offset. For example, with a
        /// height of 1080 and Y of 900 it starts 180 pixels lower. The quick-menu lists play their
        /// own close animation at the same time.
        /// </summary>
        void StartQuickMenuCloseAnimation()
        {
            AnimationFunction animationFunction = Circular.EaseOut;
            AnimationFunction animationFunction2 = Circular.EaseOut;
            var duration = 0.25f;
            SliderMenu.StartLoadAnimation();
            if (IsPlayButtonEnabled)
            {
                // In two-demo mode the two demo buttons slide in and BtnPlay is left as it is.
                if (Is2Demo == false)
                {
                    BtnPlay.Visible = true;
                    BtnPlay.Enabled = true;
                    BtnPlay.SetMatrixAnimation(animationFunction, animationFunction2, 0, 1, 
                        new Vector2(0, PlatformSpec.RealResolution.Height - BtnPlay.Rectf.Y),
                        Vector2.Zero, 
                        duration, Delay);
                }
                else
                {
                    BtnPlayDemo_1.Visible = true;
                    BtnPlayDemo_1.Enabled = true;
                    BtnPlayDemo_1.SetMatrixAnimation(animationFunction,
                        animationFunction2, 0, 1,
                        new Vector2(0, PlatformSpec.RealResolution.Height - BtnPlayDemo_1.Rectf.Y),
                        Vector2.Zero, duration, Delay);

                    BtnPlayDemo_2.Visible = true;
                    BtnPlayDemo_2.Enabled = true;
                    BtnPlayDemo_2.SetMatrixAnimation(animationFunction,
                        animationFunction2, 0, 1,
                        new Vector2(0, PlatformSpec.RealResolution.Height - BtnPlayDemo_2.Rectf.Y),
                        Vector2.Zero, duration, Delay);
                }
            }

            SliderMenu.Visible = true;
            SliderMenu.Enabled = true;
            SliderMenu.SetMatrixAnimation(animationFunction, animationFunction2, 0, 1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SliderMenu.Rectf.Y),
                Vector2.Zero, duration, Delay);

            BtnQuickMenu.Visible = true;
            BtnQuickMenu.Enabled = true;
            BtnQuickMenu.SetMatrixAnimation(animationFunction, animationFunction2, 0, 1,
                new Vector2(0, PlatformSpec.RealResolution.Height - BtnQuickMenu.Rectf.Y),
                Vector2.Zero, duration, Delay);

            BtnQuickMenu.SetMatrixAnimation(animationFunction, animationFunction2, 0, 1,
                new Vector2(0, PlatformSpec.RealResolution.Height - BtnQuickMenu.Rectf.Y),
                Vector2.Zero, duration, Delay);

            for (int i = 0; i < LstQuickMenu.Count; i++)
            {
                LstQuickMenu[i].ComponentCloseAnimation();
            }
            // The start Y adds the screen height, the backup Y and the image height, so the help
            // image begins wholly below the screen and ends at HelpImagePosBackup.
            TransformAnimationText2dHelpImage.Init
                (new Vector2(HelpImagePosBackup.X,
                PlatformSpec.RealResolution.Height + HelpImagePosBackup.Y + HelpImageScaledSize.Height),
                HelpImagePosBackup,
                animationFunction, duration, false, false, Delay);

            // The title and description block uses the same rule with its render-target height,
            // finishing at Rt2DTitleAndDesPosBackup.
            TransformAnimationRt2DTitleAndDes.Init
                (new Vector2(Rt2DTitleAndDesPosBackup.X,
                PlatformSpec.RealResolution.Height + Rt2DTitleAndDesPosBackup.Y + Rt2DTitleAndDes.Height),
                Rt2DTitleAndDesPosBackup,
                animationFunction, duration, false, false, Delay);
        }

        /// <summary>
        /// Each animation advances only while it runs. The progress values stored here are the ones
        /// Draw passes to the transition shader.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (TransformAnimationText2dHelpImage.IsAnimation)
            {
                HelpImagePos = TransformAnimationText2dHelpImage.Update(gameTime);
            }
            if (TransformAnimationRt2DTitleAndDes.IsAnimation)
            {
                Rt2DTitleAndDesPos = TransformAnimationRt2DTitleAndDes.Update(gameTime);
            }
            if (FAnimationForContent.IsAnimation)
            {
                contentTrasformAnimationProgress = FAnimationForContent.Update(gameTime);
            }
            if (FAnimationForText.IsAnimation)
            {
                textTrasformAnimationProgress = FAnimationForText.Update(gameTime);
            }
            if (FAnimationForUnload.IsAnimation)
            {
                FAnimationForUnload.Update(gameTime);
            }
            // The hint animation stops as soon as the user touches the group switch, the close
            // button or the slider, and its text view fades out.
            if (StartFromHereAnimationForMenu.IsAnimation)
            {
                StartFromHereAnimationForMenu.Update(gameTime);
                if (SwitchFuncButtons.IsTouchCaptured || BtnClose.IsTouchCaptured || SliderMenu.IsUserInteractionStarted)
                {
                    StartFromHereAnimationForMenu.Stop();
                    TextViewForMenu.FadeCloseAnimation();
                }
            }

            // This return comes after the animation updates, so the unload animation keeps running
            // while the component is disposing, but the selection no longer changes.
            if (IsDisposing)
                return;

            // Outside the quick menu, the slider's index is the selected function of the current
            // group. While an in-app dialog is on screen, no change is taken.
            if (IsQuickMenuActive == false)
            {
                if (SelectedFunc[SelectedGroup] != SliderMenu.SelectedIndex && IsInAppDialogInScreen == false)
                {
                    SelectedFunc[SelectedGroup] = SliderMenu.SelectedIndex;
                    UpdateHelpImageAndDesc(false, true);
                }
            }

            // A group change is taken only once the switch is no longer touch-captured, so the
            // help content refreshes once per change and not on every frame of a drag.
            if (!SwitchFuncButtons.IsTouchCaptured && SelectedGroup != SwitchFuncButtons.SelectedIndex && IsInAppDialogInScreen == false)
            {
                SelectedGroup = SwitchFuncButtons.SelectedIndex;
                UpdateHelpImageAndDesc(true, true);
            }

            // The thumb showing again while the quick menu is active ends the quick menu. The
            // group is adopted before the close animation starts.
            if (SwitchFuncButtons.IsHideThumb == false && IsQuickMenuActive == true)
            {
                IsQuickMenuActive = false;
                if (SelectedGroup != SwitchFuncButtons.SelectedIndex)
                {
                    SelectedGroup = SwitchFuncButtons.SelectedIndex;
                    UpdateHelpImageAndDesc(true, false);
                }

                StartQuickMenuCloseAnimation();
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// The free area between the tops of BtnClose and SwitchFuncButtons, less two margins, is
        /// split into 5 equal columns and 14 item rows. Each group's column is bottom-aligned by
        /// skipping j = 14 - count rows. For example, a height of 700 gives an itemSize of 50, and
        /// a group of 4 gets a top of rect.Y + margin + 500 and a height of 200, ending at
        /// SwitchFuncButtons' top minus one margin.
        /// </summary>
        void AddQuickMenuComp()
        {
            Rectanglef rect2 = SwitchFuncButtons.GetRectf();
            Rectanglef rect = BtnClose.GetRectf();
            float width = rect2.Width;
            float height = rect2.Y - rect.Y - SharedClasses.PlatformSpec.ItemsMargin * 2;
            float itemMargin = 0 * SharedClasses.PlatformSpec.Scale;
            const int maxItem = 14;
            float itemSize = height / maxItem - itemMargin * 2;
            int n = 5;
            width /= n;
            for (int i = 0; i < LstFuncs.Count; i++)
            {
                int j = 14 - LstFuncs[i].Value.Length;
                Rectanglef rect3 = new Rectanglef(rect2.X + width * i, j * itemSize + rect.Y + SharedClasses.PlatformSpec.ItemsMargin, width, LstFuncs[i].Value.Length * itemSize);
                // The titles are cloned because AddQuickMenu overwrites them with localized text.
                // LstFuncs must keep the raw names that btnListQuickMenu_ItemClicked passes to
                // StartComponent.
                AddQuickMenu(TextureMapQuickMenu, i, (string[])LstFuncs[i].Value.Clone(), LstPro[i].Value, rect3, itemMargin);
            }
            // The texture map is unloaded only after every group has taken its icons from it.
            TextureMapQuickMenu.Unload();
        }

        /// <summary>
        /// Icons are looked up by the raw title with spaces removed, so the lookups must run before
        /// the second loop replaces each title with its localized string. Tag holds the group
        /// index, which the click handler reads back as e.Tag.
        /// </summary>
        void AddQuickMenu(TexturesMap texturesMap, int index, string[] lstTitles, bool[] isShowProIcon, Rectanglef rect, float itemMargin)
        {
            List<Texture2D> lstIcons = new List<Texture2D>();
            for (int i = 0; i < lstTitles.Length; i++)
            {
                Texture2D textures;
                texturesMap.GetTexture(out textures, lstTitles[i].Replace(" ", ""), 1f);
                lstIcons.Add(textures);
            }

            for (int i = 0; i < lstTitles.Length; i++)
            {
                lstTitles[i] = Strings.GetString(lstTitles[i]);
            }
            var uiButtonListModMenu = new UIButtonListModMenu(Game, rect, 1, lstTitles.Length, lstTitles, lstIcons, -1)
            {
                Tag = index,
                IsAddProIcon = !PlatformSpec.IsPro,
                IsShowProIcon = isShowProIcon,
                Padding = Padding,
                FullText = "123456789012",
                IsUnselectItemIsPointOutSide = true,
                IsSelectItemWhenMouseOverInDesktopMode = true,
                CornerRadius = 0,
                ItemsCornerRadius = 0.25f,
                ButtonContentMode = ButtonContentModes.Vertical,
                IconCenter = 2.5f,
                TextCenter = 1.2f,
                TextScale = 0.2f,
                IconScale = 0.65f,
                IsScaletoFit = true,
                BorderThickness = 0 * SharedClasses.PlatformSpec.Scale,
                ItemsBorderThickness = 2 * SharedClasses.PlatformSpec.Scale,
                ItemsMargin = itemMargin,
                BgColor = Color.Transparent,
                ItemBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                ItemBorderColor = Color.Transparent,
                ItemsBgColor = Color.Transparent,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                SelectedItemBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                SelectedItemBorderColor = SharedClasses.PlatformSpec.UIThumbColorDark,
                MouseOverItemBorderColor = SharedClasses.PlatformSpec.UIThumbColor,
                TextColor = SharedClasses.PlatformSpec.UITextColor,
            };
            uiButtonListModMenu.Initialize();
            Game.Components.Add(uiButtonListModMenu);
            uiButtonListModMenu.ItemClicked += btnListQuickMenu_ItemClicked;
            LstQuickMenu.Add(uiButtonListModMenu);
        }

        /// <summary>
        /// e.Tag is the group and e.Index the item in it. Both changed flags are worked out before
        /// SelectedGroup and SelectedFunc are overwritten, so they compare against the previous
        /// choice.
        /// </summary>
        void btnListQuickMenu_ItemClicked(object sender, ItemSelectedEventArgs e)
        {
            var isPro = LstPro[e.Tag].Value[e.Index];
            var name = LstFuncs[e.Tag].Value[e.Index];
            ClickAnimation[e.Tag] = SliderMenu.IsClickAnimation = false;
            ClickAnimationForAll = false;
            SelectedGroupChanged = (SelectedGroup != e.Tag);
            SelectedFuncChanged = (SelectedFunc[e.Tag] != e.Index);
            SelectedGroup = e.Tag;
            SelectedFunc[e.Tag] = e.Index;
            StartComponent(name, isPro);
        }

        /// <summary>
        /// Nothing is drawn while the component is disabled. During a component animation the batch
        /// uses MatrixComponentAnimation as its transform.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (Enabled == false)
                return;
            if (IsComponentAnimation == true)
            {
                SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState);
            }

            // In Immediate mode an effect pass applied before Draw affects that sprite, so the
            // batch is restarted around the shader draw. The restarted batch has no transform
            // matrix, so draws after this point in the frame ignore MatrixComponentAnimation.
            if (Rt2DTitleAndDesEff != null && FAnimationForText.IsAnimation)
            {
                SBatch.End();
                SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState);
                // Progress comes from FAnimationForText in Update. TextureTransform gets the
                // current title texture while the sprite drawn is Rt2DTitleAndDesEff.
                EffTranslation.Parameters["Progress"].SetValue(textTrasformAnimationProgress);
                EffTranslation.Parameters["TextureTransform"].SetValue(Rt2DTitleAndDes);
                EffTranslation.CurrentTechnique.Passes[0].Apply();
                SBatch.Draw(Rt2DTitleAndDesEff, Rt2DTitleAndDesPos, Color.White);
                SBatch.End();
                SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState);
            }
            else
            {
                SBatch.Draw(Rt2DTitleAndDes, Rt2DTitleAndDesPos, Color.White);
            }

            // The frame is drawn first, at the same position and scale as the help image, so the
            // image lands on top of it, each with its own origin.
            SBatch.Draw(Text2dHelpImageFrame,
                HelpImagePos,
                null, Color.White, 0, HelpImageFrameOrigin, HelpImageScale, SpriteEffects.None, 0);

            // Uses the same restart pattern as the title, with the content progress and the help
            // image's effect texture.
            if (FAnimationForContent.IsAnimation)
            {
                SBatch.End();
                SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState);
                EffTranslation.Parameters["Progress"].SetValue(contentTrasformAnimationProgress);
                EffTranslation.Parameters["TextureTransform"].SetValue(Text2dHelpImageEff);

                EffTranslation.CurrentTechnique.Passes[0].Apply();
                SBatch.Draw(Text2dHelpImage,
                                    HelpImagePos,
                                    null, Color.White, 0, HelpImageOrigin, HelpImageScale, SpriteEffects.None, 0);
                SBatch.End();
                SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState);
            }
            else
            {
                SBatch.Draw(Text2dHelpImage,
                                    HelpImagePos,
                                    null, Color.White, 0, HelpImageOrigin, HelpImageScale, SpriteEffects.None, 0);
            }

            SBatch.End();
            base.Draw(gameTime);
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
        /// Unload runs only when the unload animation finishes, so the exit transition plays out
        /// before anything is released.
        /// </summary>
        void FAnimationForUnload_Finished(object sender, EventArgs e)
        {
            Unload();
        }

        /// <summary>
        /// Each subscriber is removed one at a time from GotoMainMenu and GotoFunctionMenu.
        /// GetInvocationList returns a separate array, so removing handlers inside the loop is
        /// allowed. Each cast must match the event's delegate type.
        /// </summary>
        void ClearAllDelegatesOfTheEventHandler()
        {
            if (GotoMainMenu != null)
            {
                foreach (var d in GotoMainMenu.GetInvocationList())
                {
                    GotoMainMenu -= (EventHandler<ImageEventArgs>)d;
                }
            }
            if (GotoFunctionMenu != null)
            {
                foreach (var d in GotoFunctionMenu.GetInvocationList())
                {
                    GotoFunctionMenu -= (EventHandler)d;
                }
            }
        }

        /// <summary>
        /// The component is disabled, hidden and removed from Game.Components first, so no later
        /// Update or Draw touches the textures disposed below. Only Text2dHelpImageEff is
        /// null-checked, so the other textures must exist when Unload runs.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;

            Game.Components.Remove(this);
            FAnimationForContent.Unload();
            FAnimationForUnload.Unload();
            FAnimationForText.Unload();
            TransformAnimationText2dHelpImage.Unload();
            TransformAnimationRt2DTitleAndDes.Unload();
            StartFromHereAnimationForMenu.Unload();


            Text2dHelpImage.Dispose();
            Text2dHelpImage = null;

            Text2dHelpImageFrame.Dispose();
            Text2dHelpImageFrame = null;

            if (Text2dHelpImageEff != null)
            {
                Text2dHelpImageEff.Dispose();
                Text2dHelpImageEff = null;
            }

            Text2dPoint.Dispose();
            Text2dPoint = null;

            Rt2DTitleAndDes.Dispose();
            Rt2DTitleAndDes = null;

            Rt2DTitleAndDesEff.Dispose();
            Rt2DTitleAndDesEff = null;

            // The component disposes itself last, after its own textures and animations are
            // released.
            Dispose();
        }

        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            base.OnVisibleChanged(sender, args);

        }

        protected override void OnEnabledChanged(object sender, EventArgs args)
        {
            base.OnEnabledChanged(sender, args);
        }
        #endregion
    }
}
