/*
 * Builds the whole functions menu when its content loads: the shared sprite batch and transition
 * effect, the animations, a title and description render target, five function groups with a
 * per-entry pro flag, and the child views (group switch, slider of functions, quick menu and close
 * buttons, help image with play buttons, and a start-here hint). Each child view is initialized,
 * added to Game.Components and wired to a handler in this class. Layout runs in two phases: views
 * built before Rectf and ItemsRectf are multiplied by PlatformSpec.Scale get unscaled rectangles,
 * and everything after uses scaled pixels. The leading spaces in each function name decide which
 * play buttons appear, and the names with spaces removed pick texture and help image files.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SharedClasses;
using System;
using System.Collections.Generic;
using System.IO;
using XNAAnimation;


namespace XnaUI
{
    public partial class FunctionsMenuComp : Microsoft.Xna.Framework.DrawableGameComponent
    {
        protected override void LoadContent()
        {
            // The cast assumes the game registered a SpriteBatch under the SpriteBatch type before
            // this component loads.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            EffTranslation = LoaddedEffects.TransitionFadeCircle;
            // The transition effect must expose a "FuzzyAmount" parameter; it is set once here and
            // the same effect object is kept in EffTranslation.
            EffTranslation.Parameters["FuzzyAmount"].SetValue(0.2f);


            // A 1×1 texture filled with opaque white, which can be stretched and tinted to draw
            // solid shapes in any color.
            Text2dPoint = SharedClasses.XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData(new uint[] { Color.White.PackedValue });

            FAnimationForContent = new FloatAnimation();
            FAnimationForUnload = new FloatAnimation();
            FAnimationForText = new FloatAnimation();
            // The unload animation is the only float animation with a Finished handler here, so
            // its end is what drives the close path.
            FAnimationForUnload.Finished += FAnimationForUnload_Finished;

            TransformAnimationText2dHelpImage = new Vector2Animation();
            TransformAnimationRt2DTitleAndDes = new Vector2Animation();
            TransformAnimationText2dHelpImage.Finished += TransformAnimationText2dHelpImage_Finished;


            // Content area is Rectf inset by Padding; for Rectf (0,0,400,800) with 10 on every
            // side this gives (10,10,380,780). It is still unscaled here and only scaled further
            // down.
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                          Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            //Set El nis size
            float fontheightt = TitleFontHeight * PlatformSpec.Scale;
            FontTitle = LoaddedEffects.GetFont(fontheightt);
            Vector2 mmm = FontTitle.MeasureString(FullText);
            // Ratio that shrinks or grows the font so its measured line height matches the target
            // height; a target of 24 against a measured 30 gives 0.8.
            float scale = fontheightt / mmm.Y;

            fontheightt = DescFontHeight * PlatformSpec.Scale;
            FontDesc = LoaddedEffects.GetFont(fontheightt);
            mmm = FontDesc.MeasureString(FullText);
            float scalee = fontheightt / mmm.Y;

            // Ten 'A' characters stand for the widest title row when sizing the title area.
            string longrow = new string('A', 10);
            // The description is sized by wrapping Strings.MaxCharacter to the item width minus a
            // left margin on both sides, so the render target fits the longest wrapped description
            // at the description scale.
            string longdesc = WordWrap(Strings.MaxCharacter, (ItemsRectf.Width - (LeftMargin) * 2) * PlatformSpec.Scale, scalee * AddFitScale);
            Vector2 Titlem, Desm;
            Titlem = FontTitle.MeasureString(longrow) * scale * AddFitScale;
            Desm = FontDesc.MeasureString(longdesc) * scalee * AddFitScale;

            // Height stacks the title row, the wrapped description, and room for an icon plus a
            // top margin, all scaled by PlatformSpec.Scale and AddFitScale.
            Sizef RT2DTITLE2DDES_Size = new Sizef(ItemsRectf.Width * PlatformSpec.Scale,
                Titlem.Y + Desm.Y + (MaxCompIconWidth + TopMargin) * PlatformSpec.Scale * AddFitScale);

            Rt2DTitleAndDes = XnaHelper.CreateRenderTarget(GraphicsDevice,
                     (int)RT2DTITLE2DDES_Size.Width, (int)RT2DTITLE2DDES_Size.Height);
            // Clearing to transparent needs the target bound; binding null afterwards returns
            // drawing to the back buffer.
            GraphicsDevice.SetRenderTarget(Rt2DTitleAndDes);
            GraphicsDevice.Clear(Color.Transparent);
            GraphicsDevice.SetRenderTarget(null);

            // A second target of the same size, kept in Rt2DTitleAndDesEff next to the plain one.
            Rt2DTitleAndDesEff = SharedClasses.XnaHelper.CreateRenderTarget(GraphicsDevice,
                                 (int)RT2DTITLE2DDES_Size.Width, (int)RT2DTITLE2DDES_Size.Height);

            // Position is in scaled pixels; the backup copy keeps the starting point.
            Rt2DTitleAndDesPosBackup = Rt2DTitleAndDesPos = new Vector2(ItemsRectf.X * PlatformSpec.Scale, ItemsRectf.Y * PlatformSpec.Scale);
            #region FuncMenu

            // Five entries, one per group in LstFuncs; an array that already exists keeps its
            // values.
            if (ClickAnimation == null)
            {
                ClickAnimation = new bool[] { true, true, true, true, true };
            }
            // Each name is used three ways: as given for Strings.GetString, with spaces removed
            // for slider textures and help image files, and by its leading spaces in
            // CheckBtnPlayStatus (one space gives a single play button, two give the two demo
            // buttons, none gives no play button). The LstPro arrays built next have exactly as
            // many flags as names in each group, matched by index.
            LstFuncs = new List<KeyValuePair<string, string[]>>()
            {
               new KeyValuePair<string, string[]>("Tools",
                      new string[] { " Text on Path", "Text","Captions", " Stretch", " Fluid", "Crop" ," Perspective", " Rotate", "PolarCoord", "Kaleidoscope", " Straighten", "SquareFit", "Mozaic"}),
                new KeyValuePair<string, string[]>("Beauty",
                      new string[] { "  Clone", " Smooth", " Whiten", " Detail"," MakeUp"," Body", "  BodyCurves", " Tattoo"," Dodge Burn", " Defocus", " ReShape" }),
                new KeyValuePair<string, string[]>("Color",
                      new string[] { " Vibrance", " Color Splash", " Hue", " Levels", " Filters", " RedEye"," Lighting", " Channel Mixer", " Brightness Contrast", " Sharpen", " Hdr", " HighLight Shadows" }),
                new KeyValuePair<string, string[]>("Paint",
                      new string[] { "Signature", "Paint"," Funny Brushes"," Weather", " Glow Line", " SeaGull", " Flares", " Bokeh"," Money"," Dandelion", " Bubble", " Petals", " Confeti", " Shapes" }),
                   new KeyValuePair<string, string[]>("Textures",
                       new string[] {" Blender" ," Light Leaks", " Grunge", " Gradient", " Lens Flare", " Vignette", " Mask","Frames"," Doddle", " Borders" })
            };


            //New pro
            LstPro = new List<KeyValuePair<string, bool[]>>
            {
                new KeyValuePair<string, bool[]>("Tools",
                new bool[] { true, false, false, false, true, false , false, false,
                             false, false, false, false, false, }),
                new KeyValuePair<string, bool[]>("Beauty",
                new bool[] { true, false, false, false, false, true, true, true,
                             true,false, true,
                }),
                new KeyValuePair<string, bool[]>("Color",
                new bool[] { false, true, true, false, true, false,
                true,true, false, false, true, false,
               }),
                new KeyValuePair<string, bool[]>("Paint",
                new bool[] { false, false, true, true, true, true, true, true,
              true, true, true, true, true,true }),
                new KeyValuePair<string, bool[]>("Textures",
                new bool[] { false, true, true, true, true, false,true,false,true,false })
            };



            // Switch labels are the localized group keys, in the same order as LstFuncs so a
            // switch index is a group index.
            List<string> lstFunctionsWords = new List<string>();
            foreach (var funGroup in LstFuncs)
            {
                lstFunctionsWords.Add(Strings.GetString(funGroup.Key));
            }
            List<string> EmptyLllist = new List<string>();

            // The group switch sits at the bottom-left of the content area, one TopMargin above
            // its lower edge.
            Rectanglef rectSwitch2 = new Rectanglef(ItemsRectf.X + LeftMargin,
                ItemsRectf.Y + ItemsRectf.Height - (TopMargin + FuncBtnHeightSwitch.Height),
                FuncBtnHeightSwitch.Width, FuncBtnHeightSwitch.Height);
            SwitchFuncButtons = new UISwitchView(Game, rectSwitch2,
               lstFunctionsWords, EmptyLllist, SelectedGroup)
            {
                BorderThickness = 2 * PlatformSpec.Scale,
                CornerRadius = 1.0f,
                ThumbScale = 1f,
                TextScaleHeightRatio = 0.32f,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.Text,
                TextColor = PlatformSpec.UITextColor,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIThumbColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            SwitchFuncButtons.Initialize();
            Game.Components.Add(SwitchFuncButtons);




            // extraLen is the slider height before AddFitScale: 160 by default, or on desktop and
            // big screens the mean of the item width and 0.778 of it; a width of 180 gives (180 +
            // 140.04) / 2 = 160.02.
            SliderMenuItemWidth = PlatformSpec.SliderMenuItemWidth;
            float extraLen = 160;
            if (PlatformSpec.IsDesktop || PlatformSpec.IsBigScreen) extraLen = (SliderMenuItemWidth + SliderMenuItemWidth * 0.778f) / 2;
            Sizef ItemsSizeMenuItem = new Sizef(SliderMenuItemWidth, SliderMenuItemWidth * 1.25f, PlatformSpec.Scale);

            Sizef ExtraByStartHereMessage = new Sizef(160, 23, AddFitScale);

            Sizef SliderMenu_Size = new Sizef(ItemsRectf.Width,
                extraLen * AddFitScale);
            // The slider is stacked upward from the switch: above it sit ItemsMargin, the slider
            // height, and room for the start-here message plus two top margins.
            Rectanglef SliderMenu_Rect = new Rectanglef(
               ItemsRectf.X,
               rectSwitch2.Y - PlatformSpec.ItemsMargin - SliderMenu_Size.Height - (ExtraByStartHereMessage.Height + TopMargin * 2),
               SliderMenu_Size.Width, SliderMenu_Size.Height);

            // Must run before the quick menu button, whose Y is read from SliderMenu.Rect.
            CreateSliderMenu(SliderMenu_Rect, ItemsSizeMenuItem);

            #region  BtnQuickMenu
            Sizef BtnQuickMenu_Size = new Sizef(90, 20, AddFitScale);
            // Centered horizontally and placed two top margins below the slider's bottom edge.
            Rectanglef BtnQuickMenu_Rect = new Rectanglef(
                 ItemsRectf.X + ItemsRectf.Width / 2 - BtnQuickMenu_Size.Width / 2,
                              SliderMenu.Rect.Y + SliderMenu.Rect.Height + TopMargin * 2,
                              BtnQuickMenu_Size.Width, BtnQuickMenu_Size.Height);
            BtnQuickMenu = new UIButtonView(Game, BtnQuickMenu_Rect,
                            SwitchModes.Icon,
                            "Content/ComponentIcons/QMenuIcon.png",
                            "Content/ComponentIcons/QMenuIcon.png",
                            ButtonContentModes.OnlyIcon, Strings.GetString("QMenu"))
            {
                IsBackButton = false,
                CornerRadius = Helper.ButtonCornerRadius,
                TextAlignment = TextAlignments.Center,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.55f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };

            BtnQuickMenu.Initialize();
            Game.Components.Add(BtnQuickMenu);
            // LstQuickMenu starts empty for each load.
            BtnQuickMenu.Clicked += BtnQuickMenu_Clicked;
            LstQuickMenu = new List<UIButtonListModMenu>();
            #endregion

            #region BtnClose

            Sizef BtnClose_Size = new Sizef(55, 20, AddFitScale);
            // Anchored to the top-right corner of the content area.
            Rectanglef BtnClose_Rect = new Rectanglef(
                ItemsRectf.X + ItemsRectf.Width - (BtnClose_Size.Width + 0),
                ItemsRectf.Y,
                BtnClose_Size.Width, BtnClose_Size.Height);
            BtnClose = new UIButtonView(Game, BtnClose_Rect,
                           SwitchModes.Text,
                           null,
                           null,
                           ButtonContentModes.OnlyText, Strings.GetString("CloseButtonMessage"))
            {
                IsBackButton = true,
                CornerRadius = 0f,
                TextAlignment = TextAlignments.Center,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.55f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor= PlatformSpec.UIThumbColor
            };

            BtnClose.Initialize();
            Game.Components.Add(BtnClose);
            BtnClose.Clicked += BtnClose_Clicked;
            #endregion

            #endregion


            // From here on Rectf, ItemsRectf and the positions worked out from them are in scaled
            // pixels; SliderMenu_Rect stays unscaled and is multiplied by Scale where it is used
            // below.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            // Runs after scaling so the title and description are drawn with the scaled layout.
            DrawTextAndDesc();


            // The function picked in the current group; SelectedFunc holds one index per group.
            var compname = LstFuncs[SelectedGroup].Value[SelectedFunc[SelectedGroup]];
            XnaHelper.LoadTexture(out Text2dHelpImageFrame, @"Content/HelpImages/" + "HelpImageFrame" + ".png",
                false, false, false, false, false, false);
            // The file name is the function name without spaces, so " Text on Path" loads
            // "Content/HelpImages/HelpImage-TextonPath.jpg".
            XnaHelper.LoadTexture(out Text2dHelpImage, @"Content/HelpImages/" + "HelpImage-" + compname.Replace(" ", "") + ".jpg",
                false, false, false, false, false, false);

            // The help image area begins directly under the title and description target.
            float topp = Rt2DTitleAndDesPos.Y + Rt2DTitleAndDesEff.Height;
            float aspectRatioFrame = (float)Text2dHelpImageFrame.Width / (float)Text2dHelpImageFrame.Height;
            // Calculate the adjusted height based on available width and aspect ratio

            float adjustHeight = (SliderMenu_Rect.Y * PlatformSpec.Scale);
            // Available height runs from there to the top of the slider menu, both in scaled
            // pixels.
            adjustHeight -= topp;

            float adjustWidth = adjustHeight * aspectRatioFrame;

            // Width is capped at 80% of the content width and the frame is centered in the
            // leftover height. For a 400×300 frame, a 600 gap and an 800-wide area: 600 × 1.333 =
            // 800 is over 640, so width becomes 640, height 480, and topp moves down (600 − 480) /
            // 2 = 60.
            if (adjustWidth > ItemsRectf.Width * 0.8f)
            {
                adjustWidth = ItemsRectf.Width * 0.8f;

                topp += (adjustHeight - (adjustWidth / aspectRatioFrame)) / 2;
            }

            // Apply the scaling factor to both width and height
            HelpImageScale = adjustWidth / Text2dHelpImageFrame.Width;

            // Update the scaled size
            HelpImageScaledSize = new Sizef(Text2dHelpImageFrame.Width * HelpImageScale, Text2dHelpImageFrame.Height * HelpImageScale);

            // HelpImagePos is the center of the frame, which is why both origins below are texture
            // centers. With the numbers above the scale is 640 / 400 = 1.6 and the center sits at
            // topp + 240.
            HelpImagePosBackup = HelpImagePos = new Vector2((ItemsRectf.X + ItemsRectf.Width / 2),
               topp + (HelpImageScaledSize.Height / 2));
            HelpImageOrigin = new Vector2(Text2dHelpImage.Width * 0.5f, Text2dHelpImage.Height * 0.5f);
            HelpImageFrameOrigin = new Vector2(Text2dHelpImageFrame.Width * 0.5f, Text2dHelpImageFrame.Height * 0.5f);
            // The main play button is a square one third of the scaled frame height, converted
            // back to unscaled units like the other child view rectangles, and centered on the
            // help image.
            Sizef centerSize = new Sizef(HelpImageScaledSize.Height / PlatformSpec.Scale / 3, HelpImageScaledSize.Height / PlatformSpec.Scale / 3);
            Rectanglef center = new Rectanglef((ItemsRectf.X + ItemsRectf.Width / 2) / PlatformSpec.Scale - (centerSize.Width / 2),
                (HelpImagePos.Y / PlatformSpec.Scale) - (centerSize.Height / 2), centerSize.Width, centerSize.Height);
            BtnPlay = new UIButtonView(Game, center, SwitchModes.Icon, "Content/HelpImages/Play.png", null, ButtonContentModes.OnlyIcon, "")
            {
                CornerRadius = 1f,
                BorderThickness = 2 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIThumbColorDark,
                ThumbColor = PlatformSpec.UIItemsBgColor,
            };
            BtnPlay.Initialize();
            // Draw order 300 puts the play buttons above the slider menu, whose order is 3.
            BtnPlay.DrawOrder = 300;
            Game.Components.Add(BtnPlay);
            BtnPlay.Clicked += BtnPlay_Clicked;

            float sizeScale = 0.8f;
            Sizef centerSize2 = new Sizef(centerSize.Width * sizeScale, centerSize.Height * sizeScale);
            // The two demo buttons are 0.8 the size of the main one and sit diagonally: the first
            // ends at the main button's left edge and finishes level with its middle, the second
            // starts at its right edge and begins at its middle. With a 60 square at (100,200)
            // they land at (52,182) and (160,230), each 48 wide.
            Rectanglef center2 = new Rectanglef(center.X - centerSize2.Width,
                (center.Y) + centerSize.Height / 2 - centerSize2.Width, centerSize2.Width, centerSize2.Height);
            BtnPlayDemo_1 = new UIButtonView(Game, center2, SwitchModes.Icon, "Content/HelpImages/Play.png", null, ButtonContentModes.OnlyIcon, "")
            {
                CornerRadius = 1f,
                BorderThickness = 2 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIThumbColorDark,
                ThumbColor = PlatformSpec.UIItemsBgColor,
            };
            BtnPlayDemo_1.Initialize();
            BtnPlayDemo_1.DrawOrder = 300;
            Game.Components.Add(BtnPlayDemo_1);
            BtnPlayDemo_1.Clicked += BtnPlayDemo_1_Clicked;

            Rectanglef center3 = new Rectanglef(center.X + centerSize.Width,
               (center.Y) + centerSize.Height / 2, centerSize2.Width, centerSize2.Height);
            BtnPlayDemo_2 = new UIButtonView(Game, center3, SwitchModes.Icon, "Content/HelpImages/Play.png", null, ButtonContentModes.OnlyIcon, "")
            {
                CornerRadius = 1f,
                BorderThickness = 2 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIThumbColorDark,
                ThumbColor = PlatformSpec.UIItemsBgColor,
            };
            BtnPlayDemo_2.Initialize();
            BtnPlayDemo_2.DrawOrder = 300;
            Game.Components.Add(BtnPlayDemo_2);
            BtnPlayDemo_2.Clicked += BtnPlayDemo_2_Clicked;

            // All three play buttons must exist first, since their Enabled and Visible flags are
            // set from the selected function's name; the returned value is not used here.
            CheckBtnPlayStatus(compname);


            StartFromHereAnimationForMenu = new FloatAnimation();
            float StartFromHereDesigns_Duration = 0.5f;
            float StartFromHereDesigns_Delay = 0.1f;

            float wid = 200 * AddFitScale;
            // Height follows from the width by a fixed ratio; with AddFitScale 1 the hint is 200
            // by about 30.5.
            float hei = wid / 6.5494f;

            // Centered over the slider and raised by its own height above the top of the slider
            // items, which are vertically centered in the slider rect.
            Rectanglef StartFromHereDesigns_Rect = new Rectanglef(
            SliderMenu_Rect.X + SliderMenu_Rect.Width / 2 - wid / 2,
             SliderMenu_Rect.Y - hei + (SliderMenu_Rect.Height - (SliderMenuItemWidth * 1.25f)) / 2,
            wid, hei);


            TextViewForMenu = new UITextModBigIcon(Game, StartFromHereDesigns_Rect,
                    SwitchModes.TextAndIcon, "Content/ComponentIcons/StartHereDialog2.png", ButtonContentModes.Vertical, Strings.GetString("Youareready"))
            {
                IsInitWithFadeAnimation = true,
                FadeAnimDuralation = StartFromHereDesigns_Duration,
                FadeAnimDelay = StartFromHereDesigns_Delay,
                CornerRadius = 0.5f,
                BorderThickness = 1f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.65f,
                MaxIconHeightRatio = 1f,
                MaxIconWidthRatio = 1f,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = Color.Transparent,
                BorderColor = Color.Transparent,
            };

            // Draw order 302 keeps the hint above the play buttons.
            TextViewForMenu.DrawOrder = 302;
            TextViewForMenu.Initialize();
            Game.Components.Add(TextViewForMenu);

            // The flag is cleared right away so the hint runs only once per time it is set; the
            // first pass lasts one second, then StartFromHereAnimationForMenu_Finished takes over.
            if (IsTutorialPlayed)
            {
                IsTutorialPlayed = false;
                StartFromHereAnimationForMenu.Init(0, 1, Linear.EaseNone, 1f, false, false, 0);
                StartFromHereAnimationForMenu.Finished += StartFromHereAnimationForMenu_Finished;
            }
            else
            {
                TextViewForMenu.Visible = false;
                TextViewForMenu.Enabled = false;
            }

            // Open animation starts only after every child view exists.
            StartOpenAnimation();
            base.LoadContent();
        }

        /// <summary>
        /// Builds the slider for the selected group only; texture paths, labels and pro flags are
        /// all indexed the same way as the group's names in LstFuncs.
        /// </summary>
        private void CreateSliderMenu(Rectanglef SliderMenu_Rect, Sizef ItemsSizeMenuItem)
        {
            SliderMenuRect = SliderMenu_Rect;
            SliderMenuItemSize = ItemsSizeMenuItem;
            TexturesPath = new List<string>();
            for (int i = 0; i < LstFuncs[SelectedGroup].Value.Length; i++)
            {
                string item = LstFuncs[SelectedGroup].Value[i];
                TexturesPath.Add(item.Replace(" ", ""));
            }
            List<string> ItemsStr = new List<string>();
            for (int i = 0; i < LstFuncs[SelectedGroup].Value.Length; i++)
            {
                ItemsStr.Add(Strings.GetString(LstFuncs[SelectedGroup].Value[i]));
            }

            // isProitems is the array held in LstPro, not a copy, so on pro builds clearing it
            // also clears the flags ComponentClicked_Clicked reads later.
            var isProitems = LstPro[SelectedGroup].Value;
            if (PlatformSpec.IsPro)
            {
                for (int i = 0; i < isProitems.Length; i++)
                {
                    isProitems[i] = false;
                }
            }

            // The texture map comes from GetTextureMap for the group key, and the starting item is
            // the group's saved SelectedFunc index.
            SliderMenu = new UIListView_TextureList_ModMenu(Game, SliderMenu_Rect,
                GetTextureMap(),
                ItemsStr, TexturesPath, SelectedFunc[SelectedGroup])
            {
                IsShowProIcon = isProitems,
                IsClickAnimation = IsSliderMenuNeverClicked,
                FullText = "123456789012",
                IconCenter = 2.5f,
                TextCenter = 1.2f,
                AnimationBlurEffect = PlatformSpec.AnimationBlurEffect,
                AddX = true,
                IsUnselectItemIsPointOutSide = false,
                IconScale = 0.6f,
                AddHeight = 10 * Helper.Scale * AddFitScale,
                AddRotate = 16,
                BorderThickness = Helper.Scale * 1,
                ItemBorderThickness = Helper.Scale * 1,

                ItemsCornerRadius = Helper.ButtonCornerRadius,
                MaxDuralation = 0.5f,

                ItemLeftMargin = 20 * Helper.Scale * AddFitScale,
                ItemSize = ItemsSizeMenuItem,
                ItemBorderMode = ItemBorderModes.Item,
                SliderSelectMode = SliderSelectModes.Near,
                SliderTransformMode = SliderTransformModes.Center,

                ItemBgColor = PlatformSpec.UIItemsBgColor,
                ItemBorderColor = PlatformSpec.UIThumbColor,
                ItemSelectedBgColor = Color.FromNonPremultiplied(255, 255, 255, 250),
                ControlBgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                BorderColor = Color.Transparent,

                DrawOrder = 3
            };
            SliderMenu.Initialize();
            // Subscribed before being added to the game.
            SliderMenu.Clicked += ComponentClicked_Clicked;
            Game.Components.Add(SliderMenu);
        }

        /// <summary>
        /// Sets the play state from the function's leading spaces: "  Clone" enables both demo
        /// buttons and disables the main one, " Smooth" enables only the main button, and "Crop"
        /// disables all three. Returns IsPlayButtonEnabled, which is true in the first two cases.
        /// </summary>
        private bool CheckBtnPlayStatus(string compName)
        {
            if (compName.StartsWith(" "))
            {
                IsPlayButtonEnabled = true;
                //btnplaydemo
                if (compName.StartsWith("  "))
                {
                    Is2Demo = true;
                    BtnPlay.Enabled = false;
                    BtnPlayDemo_1.Enabled = true; BtnPlayDemo_1.Visible = true;
                    BtnPlayDemo_2.Enabled = true; BtnPlayDemo_2.Visible = true;
                }
                else
                {
                    Is2Demo = false;
                    BtnPlay.Enabled = true; BtnPlay.Visible = true;
                    BtnPlayDemo_1.Enabled = false;
                    BtnPlayDemo_2.Enabled = false;
                }
            }
            else
            {
                IsPlayButtonEnabled = false;
                Is2Demo = false;
                BtnPlay.Enabled = false;
                BtnPlayDemo_1.Enabled = false;
                BtnPlayDemo_2.Enabled = false;
            }
            return IsPlayButtonEnabled;
        }
        /// <summary>
        /// Each finish advances the show counter and replays the hint with a two-second, elastic
        /// slide from one hint height below up to its place. Once the counter passes
        /// StartFromHereAnimationForMenu_ShowMax the hint fades out and the animation is not
        /// restarted, so no further Finished event comes from it.
        /// </summary>
        private void StartFromHereAnimationForMenu_Finished(object sender, EventArgs e)
        {
            StartFromHereAnimationForMenu_ShowIndex++;
            if (StartFromHereAnimationForMenu_ShowIndex > StartFromHereAnimationForMenu_ShowMax)
            {
                TextViewForMenu.FadeCloseAnimation();

                return;
            }
            StartFromHereAnimationForMenu.Init(0, 1, Linear.EaseNone, 2f, false, false, 0);

            TextViewForMenu.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                  0, 1,
                  new Vector2((float)0, TextViewForMenu.Rectf.Height), Vector2.Zero,
                  Duralation,
                  Delay, false, false);
        }

        #region Fields and Properties
        /// <summary>
        /// Chooses the texture map class matching the group key; every key in LstFuncs has a case,
        /// and any other key returns null.
        /// </summary>
        private TexturesMap GetTextureMap()
        {
            switch (LstFuncs[SelectedGroup].Key)
            {
                case "Tools":
                    return new TexturesMap(new TextureMap_Tools());
                case "Beauty":
                    return new TexturesMap(new TextureMap_Beauty());
                case "Color":
                    return new TexturesMap(new TextureMap_Color());
                case "Paint":
                    return new TexturesMap(new TextureMap_Paint());
                case "Textures":
                    return new TexturesMap(new TextureMap_Textures());
            }
            return null;
        }
        /// <summary>
        /// Switches Strings to the "no" language, then builds one text of every group: the
        /// upper-cased localized group name, followed by a line "•  name  : description" for each
        /// function, with the description looked up under the function key plus "Desc". The result
        /// goes to the clipboard through PlatformSpec.
        /// </summary>
        void GetAllDesc()
        {
            string[] langs = new string[] { "en", "da", "de", "el", "es", "fi", "fr", "id", "it", "ko", "ms", "nl", "no", "pt", "ru", "sv", "tr", "vi", "ja", "zh" };


            Strings.ChangeLanguage("no");
            {
                string result = "";
                foreach (KeyValuePair<string, string[]> item in LstFuncs)
                {
                    string key = item.Key.Replace("\n", " ");
                    string[] values = item.Value;
                    string text = SharedClasses.Strings.GetString(key);
                    result += text.ToUpper() + "\n";

                    foreach (var item2 in values)
                    {
                        string item2Key = item2.Replace("\n", " ");
                        string keyDesc = item2Key + "Desc";

                        string value2 = SharedClasses.Strings.GetString(item2Key);
                        string operatorDesc = SharedClasses.Strings.GetString(keyDesc);
                        result += "•  " + value2;
                        result += "  : ";
                        result += operatorDesc;
                        result += "\n";
                    }

                }
                PlatformSpec.ClipboardSetText(result);
            }



        }
        #endregion
        #region Game Events
        /// <summary>
        /// When the help image transform ends while IsEnabled is false, the whole component is
        /// disabled and hidden.
        /// </summary>
        private void TransformAnimationText2dHelpImage_Finished(object sender, EventArgs e)
        {
            if (!IsEnabled)
            {

                this.Enabled = false;
                this.Visible = false;
            }

        }
        /// <summary>
        /// Recomputes the content area from the new rectangle with the same padding inset as
        /// LoadContent, but applies no PlatformSpec.Scale to either value.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            Rectf = rectf;
            ItemsRectf = new Rectanglef(Padding.Left + rectf.X, Padding.Top + rectf.Y,
                          rectf.Width - (Padding.Left + Padding.Right), rectf.Height - (Padding.Top + Padding.Bottom));

        }

        /// <summary>
        /// Marks the slider as clicked and starts the selected function. The handler is removed
        /// when the build is pro or the item is not pro, so later slider clicks no longer start
        /// anything; for a pro item on a non-pro build it stays attached and a later click runs
        /// this again. The click animation is turned off for this group, for the slider and for all
        /// groups.
        /// </summary>
        private void ComponentClicked_Clicked(object sender, EventArgs e)
        {
            IsSliderMenuNeverClicked = false;
            var isPro = LstPro[SelectedGroup].Value[SelectedFunc[SelectedGroup]];
            if (PlatformSpec.IsPro || !isPro)
            {
                SliderMenu.Clicked -= ComponentClicked_Clicked;
            }
            var compName = LstFuncs[SelectedGroup].Value[SelectedFunc[SelectedGroup]];
            ClickAnimation[SelectedGroup] = SliderMenu.IsClickAnimation = false;
            ClickAnimationForAll = false;
            StartComponent(compName, isPro);
        }

        #endregion

    }
}
