/*
 * Opens an editing tool by name from the functions menu and handles how that tool ends.
 * StartComponent strips "?" and spaces from the name, records it as the active effect, and shows
 * the in-app dialog instead when a pro function is picked on a non-pro platform. Otherwise it
 * dispatches to a per-tool starter. Each starter shown closes the menu, picks the help image
 * (demo) or Text2DSource as source, builds and registers the tool, wires its OK/Cancel buttons,
 * and in demo mode layers a TouchMacroComp on top. The button handlers detach, drop the tool
 * reference and raise GotoFunctionMenu or GotoMainMenu, reading the IsDemo and macro fields the
 * starter last set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using XnaUI;
using SharedClasses;

namespace XnaUI
{
    public partial class FunctionsMenuComp : DrawableGameComponent
    {
        /// <summary>
        /// Example: "Red Eye?" becomes "RedEye" and reaches StartRedEyeComp. Matching is exact and
        /// case-sensitive. A name matching no case starts nothing, yet it has still been stored as
        /// ActiveComp. A non-null helpImage puts the chosen starter in demo mode, and macroName is
        /// passed through to the macro overlay.
        /// </summary>
        public void StartComponent(string compName, bool isPro, Texture2D helpImage = null, string macroName = "")
        {
            // Both removals run before ActiveComp is set, so the stored name is the normalized one
            // used by the switch.
            compName = compName.Replace("?", "");
            compName = compName.Replace(" ","");
            // This is set before the pro check, so a blocked pro function is still recorded as
            // active while the dialog is shown.
            SharedClasses.LoaddedEffects.ActiveComp = compName;
            // Both conditions must hold to block: a pro function on a non-pro platform. A pro
            // platform, or a non-pro function, falls through to the switch.
            if (!PlatformSpec.IsPro)
            {
                if (isPro)
                {
                    ShowInAppDialog();
                    // Returning here means no tool is built and StartCloseAnimation is not called
                    // by any starter.
                    return;
                }
            }
            
            // Most cases forward only helpImage and macroName. The brush and particle cases also
            // supply their asset lists and numeric settings inline.
            switch (compName)
            {
                case "TextonPath":
                    StartTextOnPathComp(helpImage, macroName);
                    break;
                case "Text":
                    StartTextComp(helpImage, macroName);
                    break;
                case "Captions":
                    StartCaptionComp(helpImage, macroName);
                    break;
                case "Stretch":
                    StartStretchComp(helpImage, macroName);
                    break;
                case "Fluid":
                    StartFluidComp(helpImage, macroName);
                    break;
                case "Tattoo":
                    StartTattooComp(helpImage, macroName);
                    break;
                case "Body":
                    StartBodyComp(helpImage, macroName);
                    break;
                case "BodyCurves":
                    StartBodyCurvesComp(helpImage, macroName);
                    break;
                case "Perspective":
                    StartPerspectiveComp(helpImage, macroName);
                    break;
                case "Rotate":
                    StartRotateComp(helpImage, macroName);
                    break;
                case "PolarCoord":
                    StartPolarCoordComp(helpImage, macroName);
                    break;
                case "Kaleidoscope":
                    StartKaleidoscopeComp(helpImage, macroName);
                    break;
                case "Straighten":
                    StartStraightenComp(helpImage, macroName);
                    break;
                case "Crop":
                    StartCropComp(helpImage, macroName);
                    break;
                case "SquareFit":
                    StartSquareFitComp(helpImage, macroName);
                    break;
                case "Mozaic":
                    StartMozaicComp(helpImage, macroName);
                    break;
                case "Smooth":
                    StartSmoothComponent(helpImage, macroName);
                    break;
                case "Whiten":
                    StartWhitenComponent(helpImage, macroName);
                    break;
                case "Detail":
                    StartDetailComponent(helpImage, macroName);
                    break;
                case "MakeUp":
                    StartMakeUpComp(helpImage, macroName);
                    break;
                case "Clone":
                    StartCloneComp(helpImage, macroName);
                    break;
                case "DodgeBurn":
                    StartDodgeBurnComp(helpImage, macroName);
                    break;
                case "Defocus":
                    StartDefocusComp(helpImage, macroName);
                    break;
                case "ReShape":
                    StartReShapeComp(helpImage, macroName);
                    break;
                case "Vibrance":
                    StartVibranceComponent(helpImage, macroName);
                    break;
                case "ColorSplash":
                    StartColorSplashComponent(helpImage, macroName);
                    break;
                case "Hue":
                    StartHueComp(helpImage, macroName);
                    break;
                case "Levels":
                    StartLevelsComp(helpImage, macroName);
                    break;
                case "Filters":
                    StartLookUpsComp(helpImage, macroName);
                    break;
                case "RedEye":
                    StartRedEyeComp(helpImage, macroName);
                    break;
                case "Lighting":
                    StarLightingComp(helpImage, macroName);
                    break;
                case "ChannelMixer":
                    StarChannelMixerComp(helpImage, macroName);
                    break;
                case "BrightnessContrast":
                    StartBrightnessContrastComp(helpImage, macroName);
                    break;
                case "Sharpen":
                    StartSharpenComp(helpImage, macroName);
                    break;
                case "HighLightShadows":
                    StartHighLightShadowsComp(helpImage, macroName);
                    break;
                case "Hdr":
                    StartHDRComp(helpImage, macroName);
                    break;
                case "Signature":
                    StartSignatureComp(helpImage, macroName);
                    break;
                case "Paint":
                    // The single "Paint" group lists eight brush assets and ends with "Eraser".
                    // Every brush dictionary in this switch puts "Eraser" last in each list.
                    Dictionary<string, string[]> dict = new Dictionary<string, string[]>()
                    {
                        { "Paint", new string[] { "Paint/1", "Paint/2", "Paint/3", "Paint/4", "Paint/5", "Paint/6", "Paint/7", "Paint/8", "Eraser"} },
                    };
                    // The eight booleans are positional. This case passes
                    // true,false,true,false,false,true,false, which differs from the other brush
                    // cases, so reorder them only against StartPaintBrushComp's signature.
                    StartPaintBrushComp(dict, true, false, true, false, false, true, false, helpImage, macroName);
                    break;
                case "FunnyBrushes":
                    // Five groups are given. Indicator holds six brushes plus Eraser, while Cute,
                    // Hallowen, Kid and People hold eight each plus Eraser. The asset numbers are
                    // used as written, not generated.
                    Dictionary<string, string[]> dict2 = new Dictionary<string, string[]>()
                    {
                        { "Cute", new string[] { "Doddle/Cute/0", "Doddle/Cute/1", "Doddle/Cute/2", "Doddle/Cute/3", "Doddle/Cute/4", "Doddle/Cute/5", "Doddle/Cute/6", 
                                                    "Doddle/Cute/7","Eraser"} },
                        { "Hallowen", new string[] { "Doddle/Hallowen/0", "Doddle/Hallowen/1", "Doddle/Hallowen/2", "Doddle/Hallowen/3", "Doddle/Hallowen/4", "Doddle/Hallowen/5", "Doddle/Hallowen/6",
                                                    "Doddle/Hallowen/7","Eraser"} },
                        { "Indicator", new string[] { "Doddle/Indicator/2", "Doddle/Indicator/4", "Doddle/Indicator/5", "Doddle/Indicator/6", "Doddle/Indicator/7",
                                                    "Doddle/Indicator/8","Eraser"} },
                        { "Kid", new string[] { "Doddle/Kid/0", "Doddle/Kid/1", "Doddle/Kid/2", "Doddle/Kid/3", "Doddle/Kid/4", "Doddle/Kid/5", "Doddle/Kid/6",
                                                    "Doddle/Kid/8","Eraser"}},
                        { "People", new string[] { "Doddle/People/0", "Doddle/People/1", "Doddle/People/2", "Doddle/People/3", "Doddle/People/4", "Doddle/People/5", "Doddle/People/6",
                                                    "Doddle/People/7","Eraser"}}
                    };

                    // This case passes true for every flag except the second, the widest set among
                    // the brush cases.
                    StartPaintBrushComp(dict2,true,false,true,true,true,true,true, helpImage, macroName);
                    break;

                case "Weather":
                    // A single "Weather" group of six assets plus Eraser.
                    Dictionary<string, string[]> dict3 = new Dictionary<string, string[]>()
                    {
                        { "Weather", new string[] { "Weather/Clouds", "Weather/Lighting", "Weather/Rain", "Weather/Rainbow", "Weather/Snow","Weather/Water" ,"Eraser"} }
                    };
                    // The flags match FunnyBrushes except the third, which is false here.
                    StartPaintBrushComp(dict3,true, false, false, true, true, true, true, helpImage, macroName);
                    break;
                case "GlowLine":
                    Dictionary<string, string[]> dict4 = new Dictionary<string, string[]>()
                    {
                        { "Glow", new string[] { "Glow/Sparker", "Glow/Glow1", "Glow/Glow2", "Glow/Fire", "Glow/GlowLamb" ,"Eraser"} }
                    };
                    // The only brush case whose first flag is false while the third is true.
                    StartPaintBrushComp(dict4,false, false, true, true, true, true, true, helpImage, macroName);
                    break;
                case "SeaGull":
                    Dictionary<string, string[]> dict5 = new Dictionary<string, string[]>()
                    {
                        { "Fly", new string[] { "Fly/SeaGullBlack", "Fly/SeaGull", "Fly/Butterfly" ,"Eraser"} }
                    };
                    // The flags match GlowLine except the third, which is false.
                    StartPaintBrushComp(dict5,false, false, false, true, true, true, true, helpImage, macroName);
                    break;
                case "Petals":
                    // Particle effects pass four integers and a list of asset names. Only the
                    // first three integers vary between cases, and the fourth is 1500 in all eight
                    // particle cases.
                    StartParticleComp(800, 200, 550, 1500,new string[] { "Autumn", "Daisy", "RedRose", "PinkRose", "YellowRose" }, helpImage, macroName);
                    break;
                case "Bokeh":
                    StartParticleComp(400, 240, 320, 1500,new string[] { "Bokeh1", "Bokeh2", "Bokeh3" }, helpImage, macroName);
                    break;
                case "Confeti":
                    StartParticleComp(600, 400, 500, 1500,new string[] { "Confeti" }, helpImage, macroName);
                    break;
                case "Dandelion":
                    StartParticleComp(800, 400, 600, 1500,new string[] { "Dandelion", "Feather" }, helpImage, macroName);
                    break;
                case "Flares":
                    StartParticleComp(800, 400, 700, 1500,new string[] { "Flare1", "Flare2", "Flare3" }, helpImage, macroName);
                    break;
                case "Money":
                    StartParticleComp(800, 300, 550, 1500,new string[] { "Money" }, helpImage, macroName);
                    break;
                case "Shapes":
                    StartParticleComp(800, 400, 550, 1500,new string[] { "Stars", "Heart", "Hearts_2", "ButterFly", "Flower", "Man", "Math_Fx" }, helpImage, macroName);
                    break;
                case "Bubble":
                    // Bubble has the largest first value of the particle cases, 1200 against
                    // 400–800 for the others.
                    StartParticleComp(1200, 400, 700, 1500,new string[] { "Bubble" }, helpImage, macroName);
                    break;
                case "Blender":
                    StartBlenderComp(helpImage, macroName);
                    break;
                case "LightLeaks":
                    StartLightLeaksComp(helpImage, macroName);
                    break;
                case "Grunge":
                    StartGrungeComp(helpImage, macroName);
                    break;
                case "Gradient":
                    StartGradientComp(helpImage, macroName);
                    break;
                case "LensFlare":
                    StartLensFlareComp(helpImage, macroName);
                    break;
                case "Vignette":
                    StarVignetteComp(helpImage, macroName);
                    break;
                case "Mask":
                    StartMaskComp(helpImage, macroName);
                    break;
                case "Frames":
                    StarFramesComp(helpImage, macroName);
                    break;
                case "Doddle":
                    StartDoddleComp(helpImage, macroName);
                    break;
                case "Borders":
                    StarBordersComp(helpImage, macroName);
                    break;
            }
        }
            
        /// <summary>
        /// Runs when the in-app purchase dialog closes. It restores the menu's thumbnails, pro
        /// icons and selection, then reopens the menu with its animation.
        /// </summary>
        private void UiInAppDialog_Closed(object sender, EventArgs e)
        {
            // A back-key close flagged IsForceExit closes the whole menu via BtnClose. It returns
            // before the handler is detached at the end of the method.
            if (e is SystemBackKeyPressed)
            {
                if (((SystemBackKeyPressed)e).IsForceExit)
                {
                    BtnClose.FireButtonClicked(false);
                    return;
                }
            }
            
            // Re-shows the function thumbnails and clears the flag that marks the dialog as on
            // screen.
            SwitchFuncButtons.IsHideThumb = false;
            IsInAppDialogInScreen = false;
            
            //Quick mod Menu
            if (PlatformSpec.IsPro)
            {
                for (int i = 0; i < LstQuickMenu.Count; i++)
                {
                    LstQuickMenu[i].IsAddProIcon = false;
                    LstQuickMenu[i].ReDrawItems();
                }
            }


            // When the group is unchanged, the slider stays on that group and the previously
            // selected function is restored if it had moved. When the group changed, the selection
            // goes back to SelectedGroup.
            if (!SelectedGroupChanged)
            {
                //fill lst menu isProIcons
                //اگر گروه تغییر نکرده باشه و یک تابع دنگی خریده شده باشه
                //پس به تابعی که قبلا انتخاب شده تغییر بده

                if (PlatformSpec.IsPro)
                {
                    // ListIsPro is the same array object held in LstPro, since arrays are
                    // reference types. Zeroing it clears the stored pro flags for this group too,
                    // not just a copy.
                    bool[] ListIsPro = LstPro[SelectedGroup].Value;
                    for (int i = 0; i < ListIsPro.Length; i++)
                    {
                        ListIsPro[i] = false;
                    }
                    // The slider receives that same array, so it shows no pro icons for this
                    // group.
                    SliderMenu.IsShowProIcon = ListIsPro;
                }
                
                // SelectedFunc[SelectedGroup] is the function chosen before the dialog. Selecting
                // it without the flag (false) and then refreshing the help image and description
                // puts the menu back on that function.
                if (SelectedFuncChanged)
                {
                    SliderMenu.SelectValue(SelectedFunc[SelectedGroup], false);
                    UpdateHelpImageAndDesc(false, true);
                }
                // The load animation runs whether or not the function changed.
                SliderMenu.StartLoadAnimation();
            }
            else
            {
                //انتخاب گروه اولی که بود
                SwitchFuncButtons.SetSelectedIndex(SelectedGroup);
                // This passes the opposite flag pair from the unchanged-group branch above.
                UpdateHelpImageAndDesc(true, false);
            }
            
            // Detaching here stops this method from running on a later close of InAppDialog unless
            // it is subscribed again.
            InAppDialog.Closed -= UiInAppDialog_Closed;
            
            // Reopens the menu only after the state above is restored.
            StartOpenAnimation();
        }

        /// <summary>
        /// Fits the help macro size inside CompRect while keeping its aspect ratio, centers it, and
        /// returns the rectangle with the scale used. Example: a 400×300 image in an 800×800
        /// CompRect at (0,100) gives scales 2 and 2.667, min 2. The size becomes 800×600, the
        /// offset (0,100), and the rect (0,200,800,600).
        /// </summary>
        Tuple<Rectanglef, float> GetDemoRect()
        {
            Sizef imageSize = PlatformSpec.HelpMacroSize;
            Rectanglef compareRect = PlatformSpec.CompRect;

            float width = imageSize.Width;
            float height = imageSize.Height;
            float windowWidth = compareRect.Width;
            float windowHeight = compareRect.Height;

            // Taking the smaller ratio keeps both dimensions inside the window. The other axis
            // gets the leftover space, which the offset then splits evenly.
            float scale = Math.Min(windowWidth / width, windowHeight / height);
            Vector2 offset = new Vector2((windowWidth - scale * width) / 2f, (windowHeight - scale * height) / 2f);

            Rectanglef rect = new Rectanglef(compareRect.X + offset.X, compareRect.Y + offset.Y, imageSize.Width * scale, imageSize.Height * scale);
           

            // This is a side effect on shared platform state: the demo scale and its flag are
            // published globally and are not reset in this method.
            PlatformSpec.AddDemoScale  = scale;
            PlatformSpec.IsAddDemoScale = true;

            return new Tuple<Rectanglef, float>(rect, scale);
        }
        /// <summary>
        /// Builds the macro player over the tool, storing it in the macro field. The OK/Cancel
        /// handlers later call FadeCloseAnimation on that field, and each demo start replaces the
        /// previous instance.
        /// </summary>
        void AddTouchMacroComp(Action cleanAction,string compName,Rectanglef rect, float addScale, UIButtonView cancelButton)
        {
            macro = new TouchMacroComp(Game, rect, compName, cleanAction, cancelButton);
            macro.AddScale = addScale;
            // XNA draws components in ascending DrawOrder, so 999 puts the macro after components
            // with lower values.
            macro.DrawOrder = 999;
            // The component is added to the game before Initialize is called explicitly.
            Game.Components.Add(macro);
            macro.Initialize();

        }
        /// <summary>
        /// Each starter sets IsDemo from helpImage, so a help image both supplies the texture and
        /// turns on demo rect scaling and the macro overlay.
        /// </summary>
        public void StartTextOnPathComp(Texture2D helpImage = null , string macroName = "")
        {
            // Closes the menu before the tool is created on top of it.
            StartCloseAnimation(true);

            Rectanglef rect = PlatformSpec.CompRect;
			// IsDemo is a field, not a local. The button handlers read it later, so starting
			// another tool before this one ends changes how this one exits.
			IsDemo = (helpImage != null);
			Texture2D tempTxt = null;
			if (IsDemo) {
				tempTxt = helpImage;
            }
            else
            {
                tempTxt = Text2DSource;
            }
			
            // Outside demo the tool covers all of CompRect at scale 1. In demo, GetDemoRect
            // shrinks the rect to the help image's aspect ratio.
            float addScale = 1f;
            if (IsDemo)
            {
                var tpl = GetDemoRect();
                rect = tpl.Item1;
                addScale = tpl.Item2;
            }
            
			// tempTxt is a local passed by ref, so any reassignment inside the constructor affects
			// only the local, not Text2DSource. IsDisposeSourceAfterUnload follows IsDemo, so it
			// is set for the help image and never for Text2DSource.
			textPaintBrushComp = new TextPaintBrushComp(Game, rect, ref tempTxt) {IsDemo = IsDemo, IsDisposeSourceAfterUnload = IsDemo, IsInitWithFadeAnimation = true,
                BgColor = Color.Transparent, ControlBgColor = Color.Transparent, MinScale = 1, MaxScale = PlatformSpec.MaxScale, FadeAnimDuralation = 1
            };
			Game.Components.Add(textPaintBrushComp);
			// Both handlers are attached here and both are detached in whichever handler runs
			// first.
			textPaintBrushComp.OkButton.Clicked += TextPaintBrushCompOkButton_Clicked;
			textPaintBrushComp.CancelButton.Clicked += TextPaintBrushCompCancelButton_Clicked;
			textPaintBrushComp.Initialize();


            // In demo the macro gets the tool's Clean method and its CancelButton, so it can drive
            // the same tool.
            if (IsDemo)
            {
                Action ca = new Action(textPaintBrushComp.Clean);
                AddTouchMacroComp(ca, macroName, rect,addScale, textPaintBrushComp.CancelButton);
            }
        }

        /// <summary>
        /// Finishes a text-on-path edit. Demo runs fade the macro and return to the function menu
        /// with null args. Normal runs go to the main menu marking the image as modified.
        /// </summary>
        void TextPaintBrushCompOkButton_Clicked(object sender, EventArgs e)
        {
            textPaintBrushComp.OkButton.Clicked -= TextPaintBrushCompOkButton_Clicked;
            textPaintBrushComp.CancelButton.Clicked -= TextPaintBrushCompCancelButton_Clicked;
            // Only the reference is dropped; the component is not removed from Game.Components
            // here.
            textPaintBrushComp = null;
            if (IsDemo)
            {
                // macro was set by AddTouchMacroComp when this run started in demo mode.
                macro.FadeCloseAnimation();

                if (GotoFunctionMenu != null)
                {
                    GotoFunctionMenu(this, null);
                    // Delegates are cleared only when the event had a subscriber, right after it
                    // is raised.
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
            else
            {
                if (GotoMainMenu != null)
                {
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Same flow as the OK handler, except the main menu is told IsImageModified = false.
        /// </summary>
        void TextPaintBrushCompCancelButton_Clicked(object sender, EventArgs e)
        {
            textPaintBrushComp.OkButton.Clicked -= TextPaintBrushCompOkButton_Clicked;
            textPaintBrushComp.CancelButton.Clicked -= TextPaintBrushCompCancelButton_Clicked;
            textPaintBrushComp = null;
            if (IsDemo)
            {
                macro.FadeCloseAnimation();
                if (GotoFunctionMenu != null)
                {
                    GotoFunctionMenu(this, null);
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
            else
            {
                if (GotoMainMenu != null)
                {
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = false });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Same sequence as StartTextOnPathComp, building a TextComp with frame settings added.
        /// </summary>
        public void StartTextComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);

            Rectanglef rect = PlatformSpec.CompRect;
			IsDemo = (helpImage != null);
			Texture2D tempTxt = null;
			if (IsDemo) {
				tempTxt = helpImage;
            }
            else
            {
                tempTxt = Text2DSource;
            }

            float addScale = 1f;
            if (IsDemo)
            {
                var tpl = GetDemoRect();
                rect = tpl.Item1;
                addScale = tpl.Item2;
            }
			

			// The rectangle frame sits 15 × PlatformSpec.Scale away, so a scale of 2 gives 30.
			// Clicking does not select to texture (IsClickForSelectToTexture = false), and the
			// scale arrows and frame take their colors from PlatformSpec.
			textComp = new TextComp(Game, rect, ref tempTxt) {IsDemo = IsDemo, IsDisposeSourceAfterUnload = IsDemo, IsClickForSelectToTexture = false, IsInitWithFadeAnimation = true,
				FrameType = FrameTypes.Rectangle, BgColor = Color.Transparent, ControlBgColor = Color.Transparent,
				ScaleArrowColor = PlatformSpec.ScaleArrowColor, ScaleFrameColor = PlatformSpec.ScaleFrameColor, FrameDistance = 15*PlatformSpec.Scale, 
                MinScale = 1f, MaxScale = PlatformSpec.MaxScale, FadeAnimDuralation = 1
            };
			Game.Components.Add(textComp);
			// Subscribed before Initialize, and both are removed together in either text handler.
			textComp.OkButton.Clicked += TextCompOkButton_Clicked;
			textComp.CancelButton.Clicked += TextCompCancelButton_Clicked;
			textComp.Initialize();

            if (IsDemo)
            {
                Action ca = new Action(textComp.Clean);
                AddTouchMacroComp(ca, macroName, rect, addScale, textComp.CancelButton);
            }
        }

        /// <summary>
        /// Text edit accepted: detach both handlers, drop textComp, then return to the function
        /// menu (demo) or the main menu with the image marked modified.
        /// </summary>
        void TextCompOkButton_Clicked(object sender, EventArgs e)
        {
            textComp.OkButton.Clicked -= TextCompOkButton_Clicked;
            textComp.CancelButton.Clicked -= TextCompCancelButton_Clicked;
            textComp = null;
            if (IsDemo)
            {
                macro.FadeCloseAnimation();
                {
                    if (GotoFunctionMenu != null)
                    {
                        GotoFunctionMenu(this, null);
                        ClearAllDelegatesOfTheEventHandler();
                    }
                }
            }
            else
            {
                if (GotoMainMenu != null)
                {
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Text edit cancelled: same teardown, but the main menu gets IsImageModified = false.
        /// </summary>
        void TextCompCancelButton_Clicked(object sender, EventArgs e)
        {
            textComp.OkButton.Clicked -= TextCompOkButton_Clicked;
            textComp.CancelButton.Clicked -= TextCompCancelButton_Clicked;
            textComp = null;
            if (IsDemo)
            {
                macro.FadeCloseAnimation();
                if (GotoFunctionMenu != null)
                {
                    GotoFunctionMenu(this, null);
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
            else
            {
                if (GotoMainMenu != null)
                {
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = false});
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }


        /// <summary>
        /// Same sequence as the other starters, building a CaptionComp with transparent
        /// backgrounds.
        /// </summary>
        public void StartCaptionComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);

            Rectanglef rect = PlatformSpec.CompRect;
			IsDemo = (helpImage != null);
			Texture2D tempTxt = null;
			if (IsDemo) {
				tempTxt = helpImage;
            }
            else
            {
                tempTxt = Text2DSource;
            }
			
            float addScale = 1f;
            if (IsDemo)
            {
                var tpl = GetDemoRect();
                rect = tpl.Item1;
                addScale = tpl.Item2;
            }
            
			captionComp = new CaptionComp(Game, rect, ref tempTxt) {IsDemo = IsDemo, IsDisposeSourceAfterUnload = IsDemo, IsInitWithFadeAnimation = true,
                BgColor = Color.Transparent, ControlBgColor = Color.Transparent, MinScale = 1, MaxScale = PlatformSpec.MaxScale, FadeAnimDuralation = 1
            };
			Game.Components.Add(captionComp);
			// Both caption handlers are removed together in whichever one fires.
			captionComp.OkButton.Clicked += CaptionCompOkButton_Clicked;
			captionComp.CancelButton.Clicked += CaptionCompCancelButton_Clicked;
			captionComp.Initialize();

            if (IsDemo)
            {
                Action ca = new Action(captionComp.Clean);
                AddTouchMacroComp(ca, macroName, rect,addScale, captionComp.CancelButton);
            }
        }

        /// <summary>
        /// Caption accepted: demo returns to the function menu, otherwise the main menu is told the
        /// image changed.
        /// </summary>
        void CaptionCompOkButton_Clicked(object sender, EventArgs e)
        {
            captionComp.OkButton.Clicked -= CaptionCompOkButton_Clicked;
            captionComp.CancelButton.Clicked -= CaptionCompCancelButton_Clicked;
            captionComp = null;
            if (IsDemo)
            {
                macro.FadeCloseAnimation();
                {
                    if (GotoFunctionMenu != null)
                    {
                        GotoFunctionMenu(this, null);
                        ClearAllDelegatesOfTheEventHandler();
                    }
                }
            }
            else
            {
                if (GotoMainMenu != null)
                {
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Caption cancelled: same teardown, with IsImageModified = false on the main-menu path.
        /// </summary>
        void CaptionCompCancelButton_Clicked(object sender, EventArgs e)
        {
            captionComp.OkButton.Clicked -= CaptionCompOkButton_Clicked;
            captionComp.CancelButton.Clicked -= CaptionCompCancelButton_Clicked;
            captionComp = null;
            if (IsDemo)
            {
                macro.FadeCloseAnimation();
                if (GotoFunctionMenu != null)
                {
                    GotoFunctionMenu(this, null);
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
            else
            {
                if (GotoMainMenu != null)
                {
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = false});
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Same sequence for StretchComp. Unlike its siblings it sets no BgColor and instead draws
        /// its lines in PlatformSpec.UIThumbColorDark.
        /// </summary>
        public void StartStretchComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);

            Rectanglef rect = PlatformSpec.CompRect;
			IsDemo = (helpImage != null);
			Texture2D tempTxt = null;
			if (IsDemo) {
				tempTxt = helpImage;
            }
            else
            {
                tempTxt = Text2DSource;
            }
			
            float addScale = 1f;
            if (IsDemo)
            {
                var tpl = GetDemoRect();
                rect = tpl.Item1;
                addScale = tpl.Item2;
            }
            
			stretchComp = new StretchComp(Game, rect, ref tempTxt) {IsDemo = IsDemo, IsDisposeSourceAfterUnload = IsDemo, IsInitWithFadeAnimation = true, ControlBgColor = Color.Transparent,
                LineColor = PlatformSpec.UIThumbColorDark, MinScale = 1, MaxScale = PlatformSpec.MaxScale, FadeAnimDuralation = 1
            };
			Game.Components.Add(stretchComp);
			// Attached before Initialize, so the buttons are wired when the tool first runs.
			stretchComp.OkButton.Clicked += StretchCompOkButton_Clicked;
			stretchComp.CancelButton.Clicked += StretchCompCancelButton_Clicked;
			stretchComp.Initialize();

            if (IsDemo)
            {
                Action ca = new Action(stretchComp.Clean);
                AddTouchMacroComp(ca, macroName, rect,addScale, stretchComp.CancelButton);
            }
        }

        /// <summary>
        /// Stretch accepted: detach, drop stretchComp, then fade the macro and go to the function
        /// menu in demo, or to the main menu marked modified.
        /// </summary>
        void StretchCompOkButton_Clicked(object sender, EventArgs e)
        {
            stretchComp.OkButton.Clicked -= StretchCompOkButton_Clicked;
            stretchComp.CancelButton.Clicked -= StretchCompCancelButton_Clicked;
            stretchComp = null;
            if (IsDemo)
            {
                macro.FadeCloseAnimation();
                {
                    if (GotoFunctionMenu != null)
                    {
                        GotoFunctionMenu(this, null);
                        ClearAllDelegatesOfTheEventHandler();
                    }
                }
            }
            else
            {
                if (GotoMainMenu != null)
                {
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Stretch cancelled: same teardown, with IsImageModified = false.
        /// </summary>
        void StretchCompCancelButton_Clicked(object sender, EventArgs e)
        {
            stretchComp.OkButton.Clicked -= StretchCompOkButton_Clicked;
            stretchComp.CancelButton.Clicked -= StretchCompCancelButton_Clicked;
            stretchComp = null;
            if (IsDemo)
            {
                macro.FadeCloseAnimation();
                if (GotoFunctionMenu != null)
                {
                    GotoFunctionMenu(this, null);
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
            else
            {
                if (GotoMainMenu != null)
                {
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = false});
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }



        /// <summary>
        /// Same sequence for FluidComp, with the same transparent settings as the caption tool.
        /// </summary>
        public void StartFluidComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);

            Rectanglef rect = PlatformSpec.CompRect;
			IsDemo = (helpImage != null);
			Texture2D tempTxt = null;
			if (IsDemo) {
				tempTxt = helpImage;
            }
            else
            {
                tempTxt = Text2DSource;
            }
			
            float addScale = 1f;
            if (IsDemo)
            {
                var tpl = GetDemoRect();
                rect = tpl.Item1;
                addScale = tpl.Item2;
            }
            
			fluidComp = new FluidComp(Game, rect, ref tempTxt) {IsDemo = IsDemo, IsDisposeSourceAfterUnload = IsDemo, IsInitWithFadeAnimation = true,
                BgColor = Color.Transparent, ControlBgColor = Color.Transparent, MinScale = 1, MaxScale = PlatformSpec.MaxScale, FadeAnimDuralation = 1
            };
			Game.Components.Add(fluidComp);
			// Each fluid handler removes both subscriptions before clearing fluidComp.
			fluidComp.OkButton.Clicked += FluidCompOkButton_Clicked;
			fluidComp.CancelButton.Clicked += FluidCompCancelButton_Clicked;
			fluidComp.Initialize();

            if (IsDemo)
            {
                Action ca = new Action(fluidComp.Clean);
                AddTouchMacroComp(ca, macroName, rect,addScale, fluidComp.CancelButton);
            }
        }

        /// <summary>
        /// Fluid accepted: demo returns to the function menu, otherwise the main menu is told the
        /// image changed.
        /// </summary>
        void FluidCompOkButton_Clicked(object sender, EventArgs e)
        {
            fluidComp.OkButton.Clicked -= FluidCompOkButton_Clicked;
            fluidComp.CancelButton.Clicked -= FluidCompCancelButton_Clicked;
            fluidComp = null;
            if (IsDemo)
            {
                macro.FadeCloseAnimation();
                {
                    if (GotoFunctionMenu != null)
                    {
                        GotoFunctionMenu(this, null);
                        ClearAllDelegatesOfTheEventHandler();
                    }
                }
            }
            else
            {
                if (GotoMainMenu != null)
                {
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Fluid cancelled: same teardown, with IsImageModified = false.
        /// </summary>
        void FluidCompCancelButton_Clicked(object sender, EventArgs e)
        {
            fluidComp.OkButton.Clicked -= FluidCompOkButton_Clicked;
            fluidComp.CancelButton.Clicked -= FluidCompCancelButton_Clicked;
            fluidComp = null;
            if (IsDemo)
            {
                macro.FadeCloseAnimation();
                if (GotoFunctionMenu != null)
                {
                    GotoFunctionMenu(this, null);
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
            else
            {
                if (GotoMainMenu != null)
                {
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = false});
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Same sequence for CropComp, reached from the "Crop" case. The demo rect and scale again
        /// come from GetDemoRect.
        /// </summary>
        public void StartCropComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);

            Rectanglef rect = PlatformSpec.CompRect;
			IsDemo = (helpImage != null);
			Texture2D tempTxt = null;
			if (IsDemo) {
				tempTxt = helpImage;
            }
            else
            {
                tempTxt = Text2DSource;
            }
			
            float addScale = 1f;
            if (IsDemo)
            {
                var tpl = GetDemoRect();
                rect = tpl.Item1;
                addScale = tpl.Item2;
            }
            
            cropComp = new CropComp(Game, rect, ref tempTxt) {IsDemo = IsDemo, IsDisposeSourceAfterUnload = IsDemo, IsInitWithFadeAnimation = true,
                BgColor = Color.Transparent, ControlBgColor = Color.Transparent, MinScale = 1, MaxScale = PlatformSpec.MaxScale, FadeAnimDuralation = 1
            };
			Game.Components.Add(cropComp);
			// Attached before Initialize and removed together in either crop handler.
			cropComp.OkButton.Clicked += CropCompOkButton_Clicked;
			cropComp.CancelButton.Clicked += CropCompCancelButton_Clicked;
			cropComp.Initialize();

            if (IsDemo)
            {
                Action ca = new Action(cropComp.Clean);
                AddTouchMacroComp(ca, macroName, rect,addScale, cropComp.CancelButton);
            }
        }

        /// <summary>
        /// Crop accepted: detach, drop cropComp, then route by the IsDemo value set when the crop
        /// started.
        /// </summary>
        void CropCompOkButton_Clicked(object sender, EventArgs e)
        {
            cropComp.OkButton.Clicked -= CropCompOkButton_Clicked;
            cropComp.CancelButton.Clicked -= CropCompCancelButton_Clicked;
            cropComp = null;
            if (IsDemo)
            {
                macro.FadeCloseAnimation();
                {
                    if (GotoFunctionMenu != null)
                    {
                        GotoFunctionMenu(this, null);
                        ClearAllDelegatesOfTheEventHandler();
                    }
                }
            }
            else
            {
                if (GotoMainMenu != null)
                {
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Crop cancelled: same routing, with the main menu told IsImageModified = false.
        /// </summary>
        void CropCompCancelButton_Clicked(object sender, EventArgs e)
        {
            cropComp.OkButton.Clicked -= CropCompOkButton_Clicked;
            cropComp.CancelButton.Clicked -= CropCompCancelButton_Clicked;
            cropComp = null;
            if (IsDemo)
            {
                macro.FadeCloseAnimation();
                if (GotoFunctionMenu != null)
                {
                    GotoFunctionMenu(this, null);
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
            else
            {
                if (GotoMainMenu != null)
                {
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = false});
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }



      
    }
}
