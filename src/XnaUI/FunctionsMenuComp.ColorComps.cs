/*
 * Opens image-adjustment components over either the current image or a help image, and sends each
 * one's OK and Cancel clicks back to this menu's navigation events. Each Start method picks the
 * source texture and target rectangle, builds the component, adds it to Game.Components and wires
 * its two buttons. In demo mode it also attaches a touch macro that is given the component's Clean
 * action and Cancel button. The shared IsDemo field is written by the Start method and read again
 * by the click handlers, so one flag decides both how the component is built and where control
 * goes when it closes. Each handler detaches both button handlers, drops the component field, then
 * raises GotoFunctionMenu in demo mode or GotoMainMenu otherwise, where OK reports a modified
 * image and Cancel does not.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XnaUI
{
    public partial class FunctionsMenuComp : DrawableGameComponent
    {
        #region Comp pop menus

        /// <summary>
        /// Demo mode is chosen by passing a help image. For example, StartColorSplashComponent(img,
        /// "m") works on img inside the rectangle and scale from GetDemoRect and starts macro "m".
        /// StartColorSplashComponent() works on Text2DSource inside PlatformSpec.CompRect and
        /// starts no macro, so macroName is ignored.
        /// </summary>
        public void StartColorSplashComponent(Texture2D helpImage = null , string macroName="")
        {
            // Runs before any of the new component is built.
            StartCloseAnimation(true);

            // The default rectangle holds for the non-demo case and is replaced below only in demo
            // mode.
            var rect = SharedClasses.PlatformSpec.CompRect;
            // IsDemo is a field, not a local, because the click handlers read it later to choose
            // which navigation event to raise. Starting another component before this one closes
            // overwrites it.
            IsDemo = (helpImage != null);
            // Left unassigned here; exactly one of the two branches below sets it, which satisfies
            // definite assignment before it is passed by ref.
            Texture2D source;
            if (IsDemo)
            {
                source = helpImage;
            }
            else
            {
                // Text2DSource is the texture used whenever no help image is supplied.
                source = Text2DSource;
            }
            // Stays 1 outside demo mode, and in that case it is never read, because only the demo
            // branch passes it to AddTouchMacroComp.
            var scaleFactor = 1f;

            if (IsDemo)
            {
                // GetDemoRect returns the demo rectangle as Item1 and its scale as Item2. Both are
                // later handed to the macro, so the macro and the component share the same
                // rectangle.
                var tuple = GetDemoRect();
                rect =tuple.Item1;
                scaleFactor = tuple.Item2;
            }

            // source is a local, so if the constructor reassigns it through ref, the Text2DSource
            // field is unaffected. IsDisposeSourceAfterUnload follows IsDemo, so the component is
            // told to dispose only a help image and never the main Text2DSource.
            colorSplashComp = new ColorSplashComp(Game, rect,ref source)
            {
                IsDemo = IsDemo,
                IsDisposeSourceAfterUnload = IsDemo,
                CornerRadius = 0.6f,
            };
            // Registering the component makes the game update and draw it; this class keeps its
            // own reference in colorSplashComp until a button handler clears it.
            Game.Components.Add(colorSplashComp);
            // Both handlers are attached before Initialize, and each handler removes both again,
            // so a component never keeps a handler once it has closed.
            colorSplashComp.OkButton.Clicked += ColorSplashCompOkButton_Clicked;
            colorSplashComp.CancelButton.Clicked += ColorSplashCompCancelButton_Clicked;
            // Initialize is called directly once the component is registered and its buttons are
            // wired.
            colorSplashComp.Initialize();
            if (IsDemo)
            {
                // The macro receives the component's Clean method as a plain Action, so it can
                // call it without knowing the concrete component type.
                var d = new Action(colorSplashComp.Clean);
                // The Cancel button is passed along with the rectangle and scale; when it is
                // clicked, the cancel handler below ends the demo path through
                // macro.FadeCloseAnimation.
                AddTouchMacroComp(d,
                                  macroName,
                                  rect,
                                  scaleFactor,
                                  colorSplashComp.CancelButton);
            }
        }

        /// <summary>
        /// Accepting the color splash result. The only difference from the cancel handler is
        /// IsImageModified = true on the non-demo path.
        /// </summary>
        private void ColorSplashCompOkButton_Clicked(object sender, EventArgs e)
        {
            // Both handlers are removed, not just this one, because after either button closes the
            // component the other must no longer reach this menu.
            colorSplashComp.OkButton.Clicked -= ColorSplashCompOkButton_Clicked;
            colorSplashComp.CancelButton.Clicked -= ColorSplashCompCancelButton_Clicked;

            // The field is cleared before the navigation events are raised, so any code they run
            // sees no active color splash component here. This code does not remove the component
            // from Game.Components.
            colorSplashComp = null;
            // IsDemo still holds the value set by the Start method that created this component.
            if (IsDemo)
            {
                // Demo mode always uses the macro field here, whether or not GotoFunctionMenu has
                // subscribers.
                macro.FadeCloseAnimation();
                // The event is raised only when it has subscribers, and delegates are cleared only
                // in that same branch. With no subscribers, nothing is raised and the existing
                // delegates stay attached.
                if (GotoFunctionMenu != null)
                {
                    // Demo mode returns to the function menu with null event args, because no
                    // image was edited.
                    GotoFunctionMenu(this, null);
                    // Called after the event is raised, so the current subscribers are notified
                    // first and then dropped.
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
            else
            {
                if (GotoMainMenu != null)
                {
                    // IsImageModified = true tells the main menu that the image was changed by
                    // accepting the component.
                    GotoMainMenu(this, new SharedClasses.ImageEventArgs { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }
        /// <summary>
        /// Mirrors the OK handler step for step. Demo mode behaves identically, and outside demo
        /// mode the only difference is IsImageModified = false.
        /// </summary>
        private void ColorSplashCompCancelButton_Clicked(object sender, EventArgs e)
        {
            colorSplashComp.OkButton.Clicked -= ColorSplashCompOkButton_Clicked;
            colorSplashComp.CancelButton.Clicked -= ColorSplashCompCancelButton_Clicked;
            colorSplashComp = null;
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
                    // false because cancelling keeps the image as it was.
                    GotoMainMenu(this, new SharedClasses.ImageEventArgs { IsImageModified = false });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Same sequence as StartColorSplashComponent, applied to RedEyeComp. With no help image,
        /// it edits Text2DSource in PlatformSpec.CompRect and starts no macro.
        /// </summary>
        public void StartRedEyeComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);
            var rect = SharedClasses.PlatformSpec.CompRect;
            // Overwrites the IsDemo left by any earlier component. The red eye handlers below
            // depend on this value.
            IsDemo = (helpImage != null);
            Texture2D source;
            if (IsDemo)
            {
                source = helpImage;
            }
            else
            {
                source = Text2DSource;
            }
            var scaleFactor = 1f;

            if (IsDemo)
            {
                var tuple = GetDemoRect();
                rect = tuple.Item1;
                scaleFactor = tuple.Item2;
            }

            // Built with the same three settings as the color splash component. A help image is
            // again the only source the component is told to dispose.
            redEyeComp = new RedEyeComp(Game, rect, ref source)
            {
                IsDemo = IsDemo,
                IsDisposeSourceAfterUnload = IsDemo,
                CornerRadius = 0.6f,
            };
            // Added before its handlers are wired and before Initialize, in the same order as the
            // other components.
            Game.Components.Add(redEyeComp);
            redEyeComp.OkButton.Clicked += RedEyeCompOkButton_Clicked;
            redEyeComp.CancelButton.Clicked += RedEyeCompCancelButton_Clicked;
            // Initialize runs only after both button handlers are attached.
            redEyeComp.Initialize();
            if (IsDemo)
            {
                // In demo mode the macro gets redEyeComp.Clean as its cleanup action.
                var d = new Action(redEyeComp.Clean);
                AddTouchMacroComp(d,
                                  macroName,
                                  rect,
                                  scaleFactor,
                                  redEyeComp.CancelButton);
            }
        }

        /// <summary>
        /// Accepts the red eye result, reporting IsImageModified = true to the main menu outside
        /// demo mode.
        /// </summary>
        private void RedEyeCompOkButton_Clicked(object sender, EventArgs e)
        {
            redEyeComp.OkButton.Clicked -= RedEyeCompOkButton_Clicked;
            redEyeComp.CancelButton.Clicked -= RedEyeCompCancelButton_Clicked;

            // Dropping the reference here means a later StartRedEyeComp call builds a fresh
            // component rather than reusing this one.
            redEyeComp = null;
            if (IsDemo)
            {
                // The demo path fades the macro out before navigating.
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
                    GotoMainMenu(this, new SharedClasses.ImageEventArgs { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }
        /// <summary>
        /// Cancels the red eye component; the non-demo path reports IsImageModified = false.
        /// </summary>
        private void RedEyeCompCancelButton_Clicked(object sender, EventArgs e)
        {
            redEyeComp.OkButton.Clicked -= RedEyeCompOkButton_Clicked;
            redEyeComp.CancelButton.Clicked -= RedEyeCompCancelButton_Clicked;
            redEyeComp = null;
            if (IsDemo)
            {
                macro.FadeCloseAnimation();
                if (GotoFunctionMenu != null)
                {
                    GotoFunctionMenu(this, null);
                    // Delegates are cleared only if GotoFunctionMenu had subscribers.
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
            else
            {
                if (GotoMainMenu != null)
                {
                    GotoMainMenu(this, new SharedClasses.ImageEventArgs { IsImageModified = false });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Starts the channel mixer with the same source, rectangle and macro rules as the other
        /// Start methods. Its initializer sets the same IsDemo, dispose flag and 0.6 corner radius.
        /// </summary>
        public void StarChannelMixerComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);

            var rect = SharedClasses.PlatformSpec.CompRect;
            // A null helpImage gives IsDemo = false; any texture gives true.
            IsDemo = (helpImage != null);
            Texture2D source;
            if (IsDemo)
            {
                source = helpImage;
            }
            else
            {
                source = Text2DSource;
            }
            var scaleFactor = 1f;

            if (IsDemo)
            {
                // Only in demo mode are the rectangle and scale replaced by GetDemoRect's pair.
                var tuple = GetDemoRect();
                rect = tuple.Item1;
                scaleFactor = tuple.Item2;
            }

            // source may be reassigned through ref, but only this local changes.
            channelMixerComp = new ChannelMixerComp(Game, rect, ref source)
            {
                IsDemo = IsDemo,
                IsDisposeSourceAfterUnload = IsDemo,
                CornerRadius = 0.6f,
            };
            Game.Components.Add(channelMixerComp);
            channelMixerComp.OkButton.Clicked += ChannelMixerCompOkButton_Clicked;
            channelMixerComp.CancelButton.Clicked += ChannelMixerCompCancelButton_Clicked;
            // Initialize runs after registration and button wiring, so its handlers are already
            // attached when it runs.
            channelMixerComp.Initialize();
            if (IsDemo)
            {
                var d = new Action(channelMixerComp.Clean);
                AddTouchMacroComp(d,
                                  macroName,
                                  rect,
                                  scaleFactor,
                                  channelMixerComp.CancelButton);
            }
        }

        /// <summary>
        /// The OK path for the channel mixer; demo mode returns to the function menu, otherwise the
        /// main menu is told the image changed.
        /// </summary>
        private void ChannelMixerCompOkButton_Clicked(object sender, EventArgs e)
        {
            channelMixerComp.OkButton.Clicked -= ChannelMixerCompOkButton_Clicked;
            channelMixerComp.CancelButton.Clicked -= ChannelMixerCompCancelButton_Clicked;

            // The field is cleared before any event is raised.
            channelMixerComp = null;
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
                    GotoMainMenu(this, new SharedClasses.ImageEventArgs { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }
        /// <summary>
        /// The Cancel path for the channel mixer; it differs from OK only in reporting
        /// IsImageModified = false.
        /// </summary>
        private void ChannelMixerCompCancelButton_Clicked(object sender, EventArgs e)
        {
            channelMixerComp.OkButton.Clicked -= ChannelMixerCompOkButton_Clicked;
            channelMixerComp.CancelButton.Clicked -= ChannelMixerCompCancelButton_Clicked;
            channelMixerComp = null;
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
                    GotoMainMenu(this, new SharedClasses.ImageEventArgs { IsImageModified = false });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Starts the sharpen component. The sharpenComp field is assigned a SharpenCompModMix, and
        /// the handlers below work only through its OkButton, CancelButton and Clean members.
        /// </summary>
        public void StartSharpenComp(Texture2D helpImage = null , string macroName="")
        {
            StartCloseAnimation(true);
            var rect = SharedClasses.PlatformSpec.CompRect;

            IsDemo = (helpImage != null);
            Texture2D source;
            if (IsDemo)
            {
                source = helpImage;
            }
            else
            {
                source = Text2DSource;
            }
            var scaleFactor = 1f;

            if (IsDemo)
            {
                var tuple = GetDemoRect();
                rect = tuple.Item1;
                scaleFactor = tuple.Item2;
            }

            // Apart from the concrete type, the initializer matches the other rounded components:
            // IsDemo, dispose only in demo mode, and a 0.6 corner radius.
            sharpenComp = new SharpenCompModMix(Game, rect, ref source)
            {
                IsDemo = IsDemo,
                IsDisposeSourceAfterUnload = IsDemo,
                CornerRadius = 0.6f,
            };
            Game.Components.Add(sharpenComp);
            // The handler names carry a doubled "Comp"; they must match the names used in both the
            // += here and the -= in the handlers.
            sharpenComp.OkButton.Clicked += SharpenCompCompOkButton_Clicked;
            sharpenComp.CancelButton.Clicked += SharpenCompCompCancelButton_Clicked;
            sharpenComp.Initialize();
            if (IsDemo)
            {
                // The macro's cleanup action calls sharpenComp.Clean.
                var d = new Action(sharpenComp.Clean);
                AddTouchMacroComp(d,
                                  macroName,
                                  rect,
                                  scaleFactor,
                                  sharpenComp.CancelButton);
            }
        }



        /// <summary>
        /// Accepts the sharpen result: it unhooks both buttons, clears sharpenComp, then navigates
        /// according to IsDemo.
        /// </summary>
        private void SharpenCompCompOkButton_Clicked(object sender, EventArgs e)
        {
            sharpenComp.OkButton.Clicked -= SharpenCompCompOkButton_Clicked;
            sharpenComp.CancelButton.Clicked -= SharpenCompCompCancelButton_Clicked;

            sharpenComp = null;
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
                    GotoMainMenu(this, new SharedClasses.ImageEventArgs { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }
        /// <summary>
        /// Cancels the sharpen component in the same order as the OK handler; outside demo mode it
        /// reports no modification.
        /// </summary>
        private void SharpenCompCompCancelButton_Clicked(object sender, EventArgs e)
        {
            sharpenComp.OkButton.Clicked -= SharpenCompCompOkButton_Clicked;
            sharpenComp.CancelButton.Clicked -= SharpenCompCompCancelButton_Clicked;
            sharpenComp = null;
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
                    GotoMainMenu(this, new SharedClasses.ImageEventArgs { IsImageModified = false });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }



        /// <summary>
        /// Starts the HDR component using the shared pattern. The demo image, when given, replaces
        /// both the texture and the rectangle.
        /// </summary>
        public void StartHDRComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);
            var rect = SharedClasses.PlatformSpec.CompRect;

            IsDemo = (helpImage != null);
            Texture2D source;
            if (IsDemo)
            {
                source = helpImage;
            }
            else
            {
                source = Text2DSource;
            }
            var scaleFactor = 1f;

            if (IsDemo)
            {
                var tuple = GetDemoRect();
                rect = tuple.Item1;
                scaleFactor = tuple.Item2;
            }

            // Configured like the other rounded components.
            hdrComp = new HdrComp(Game, rect, ref source)
            {
                IsDemo = IsDemo,
                IsDisposeSourceAfterUnload = IsDemo,
                CornerRadius = 0.6f,
            };
            Game.Components.Add(hdrComp);
            hdrComp.OkButton.Clicked += HdrCompCompOkButton_Clicked;
            hdrComp.CancelButton.Clicked += HdrCompCompCancelButton_Clicked;
            // Initialize is called explicitly after the component joins Game.Components.
            hdrComp.Initialize();
            if (IsDemo)
            {
                var d = new Action(hdrComp.Clean);
                AddTouchMacroComp(d,
                                  macroName,
                                  rect,
                                  scaleFactor,
                                  hdrComp.CancelButton);
            }
        }

        /// <summary>
        /// Accepts the HDR result. Here the field is cleared right after both handlers are removed,
        /// then navigation follows IsDemo.
        /// </summary>
        private void HdrCompCompOkButton_Clicked(object sender, EventArgs e)
        {
            hdrComp.OkButton.Clicked -= HdrCompCompOkButton_Clicked;
            hdrComp.CancelButton.Clicked -= HdrCompCompCancelButton_Clicked;
            hdrComp = null;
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
                    GotoMainMenu(this, new SharedClasses.ImageEventArgs { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }
        /// <summary>
        /// Cancels HDR; as in every handler here, GotoMainMenu is raised only if it has
        /// subscribers, with IsImageModified = false.
        /// </summary>
        private void HdrCompCompCancelButton_Clicked(object sender, EventArgs e)
        {
            hdrComp.OkButton.Clicked -= HdrCompCompOkButton_Clicked;
            hdrComp.CancelButton.Clicked -= HdrCompCompCancelButton_Clicked;
            hdrComp = null;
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
                    GotoMainMenu(this, new SharedClasses.ImageEventArgs { IsImageModified = false });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Starts the highlights and shadows component with the same source, rectangle and macro
        /// handling as the other Start methods.
        /// </summary>
        public void StartHighLightShadowsComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);
            var rect = SharedClasses.PlatformSpec.CompRect;

            IsDemo = (helpImage != null);
            Texture2D source;
            if (IsDemo)
            {
                source = helpImage;
            }
            else
            {
                source = Text2DSource;
            }
            var scaleFactor = 1f;

            if (IsDemo)
            {
                var tuple = GetDemoRect();
                rect = tuple.Item1;
                scaleFactor = tuple.Item2;
            }

            // The source is passed by ref, like every other component here, and is disposed by the
            // component only in demo mode.
            highlightsShadowsComp = new HighlightsShadowsComp(Game,
                                                              rect,
                                                              ref source)
            {
                IsDemo = IsDemo,
                IsDisposeSourceAfterUnload = IsDemo,
                CornerRadius = 0.6f,
            };
            Game.Components.Add(highlightsShadowsComp);
            // The OK subscription is split across lines but attaches the same way as in the other
            // Start methods.
            highlightsShadowsComp.OkButton.Clicked +=
                HighlightsShadowsCompOkButton_Clicked;
            // The Cancel subscription is also split across three lines; it attaches one handler to
            // CancelButton.Clicked.
            highlightsShadowsComp.
            CancelButton.Clicked +=
                HighlightsShadowsCompCancelButton_Clicked;
            highlightsShadowsComp.Initialize();
            if (IsDemo)
            {
                var d = new Action(highlightsShadowsComp.Clean);
                // This component's Cancel button is handed to the macro in demo mode.
                AddTouchMacroComp(d,
                                  macroName,
                                  rect,
                                  scaleFactor,
                                  highlightsShadowsComp.CancelButton);
            }
        }
        /// <summary>
        /// Accepts the highlights and shadows result, with IsImageModified = true outside demo
        /// mode.
        /// </summary>
        private void HighlightsShadowsCompOkButton_Clicked(object sender,
                                                           EventArgs e)
        {
            highlightsShadowsComp.OkButton.Clicked -=
                HighlightsShadowsCompOkButton_Clicked;
            highlightsShadowsComp.CancelButton.Clicked -=
                HighlightsShadowsCompCancelButton_Clicked;
            // The reference is dropped once both handlers are detached.
            highlightsShadowsComp = null;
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
                    GotoMainMenu(this, new SharedClasses.ImageEventArgs { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }
        /// <summary>
        /// Cancels highlights and shadows, with IsImageModified = false outside demo mode.
        /// </summary>
        private void HighlightsShadowsCompCancelButton_Clicked(object sender,
                                                               EventArgs e)
        {
            highlightsShadowsComp.OkButton.Clicked -=
                HighlightsShadowsCompOkButton_Clicked;
            highlightsShadowsComp.CancelButton.Clicked -=
                HighlightsShadowsCompCancelButton_Clicked;
            highlightsShadowsComp = null;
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
                    GotoMainMenu(this, new SharedClasses.ImageEventArgs { IsImageModified = false });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Starts the vibrance component; its setup and handler wiring match the color splash case.
        /// </summary>
        public void StartVibranceComponent(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);
            var rect = SharedClasses.PlatformSpec.CompRect;

            IsDemo = (helpImage != null);
            Texture2D source;
            if (IsDemo)
            {
                source = helpImage;
            }
            else
            {
                source = Text2DSource;
            }
            var scaleFactor = 1f;

            if (IsDemo)
            {
                var tuple = GetDemoRect();
                rect = tuple.Item1;
                scaleFactor = tuple.Item2;
            }

            // Built with the same IsDemo, dispose and 0.6 corner radius settings.
            vibranceComp = new VibranceComp(Game,
                                            rect,
                                            ref source)
            {
                IsDemo = IsDemo,
                IsDisposeSourceAfterUnload = IsDemo,
                CornerRadius = 0.6f,
            };
            Game.Components.Add(vibranceComp);
            vibranceComp.OkButton.Clicked += VibranceCompOkButton_Clicked;
            vibranceComp.CancelButton.Clicked += VibranceCompCancelButton_Clicked;
            // Initialize follows registration and wiring, as for every component here.
            vibranceComp.Initialize();
            if (IsDemo)
            {
                var d = new Action(vibranceComp.Clean);
                AddTouchMacroComp(d,
                                  macroName,
                                  rect,
                                  scaleFactor,
                                  vibranceComp.CancelButton);
            }
        }

        /// <summary>
        /// Accepts the vibrance result; demo mode fades the macro and returns to the function menu.
        /// </summary>
        private void VibranceCompOkButton_Clicked(object sender, EventArgs e)
        {
            vibranceComp.OkButton.Clicked -= VibranceCompOkButton_Clicked;
            vibranceComp.CancelButton.Clicked -= VibranceCompCancelButton_Clicked;

            vibranceComp = null;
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
                    GotoMainMenu(this, new SharedClasses.ImageEventArgs { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }
        /// <summary>
        /// Cancels vibrance; the non-demo path sends IsImageModified = false.
        /// </summary>
        private void VibranceCompCancelButton_Clicked(object sender, EventArgs e)
        {
            vibranceComp.OkButton.Clicked -= VibranceCompOkButton_Clicked;
            vibranceComp.CancelButton.Clicked -= VibranceCompCancelButton_Clicked;
            vibranceComp = null;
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
                    GotoMainMenu(this, new SharedClasses.ImageEventArgs { IsImageModified = false });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Starts the lighting component. Unlike the others, it sets no CornerRadius and instead
        /// configures fade, colors and scale limits.
        /// </summary>
        public void StarLightingComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);
            var rect = SharedClasses.PlatformSpec.CompRect;

            IsDemo = (helpImage != null);
            Texture2D source;
            if (IsDemo)
            {
                source = helpImage;
            }
            else
            {
                source = Text2DSource;
            }
            var scaleFactor = 1f;

            if (IsDemo)
            {
                var tuple = GetDemoRect();
                rect = tuple.Item1;
                scaleFactor = tuple.Item2;
            }

            // IsInitWithFadeAnimation with FadeAnimDuralation = 1 asks for a one-second fade at
            // start. The background is blue with transparent controls. Scale is bounded from 1 up
            // to PlatformSpec.MaxScale, so it cannot go below the starting size.
            lightingComp = new LightingComp(Game, rect, ref source)
            {
                IsDemo = IsDemo,
                IsDisposeSourceAfterUnload = IsDemo,
                IsInitWithFadeAnimation = true,
                BgColor = Color.Blue,
                ControlBgColor = Color.Transparent,
                MinScale = 1f,
                MaxScale = SharedClasses.PlatformSpec.MaxScale,
                FadeAnimDuralation = 1f,
            };
            Game.Components.Add(lightingComp);
            lightingComp.OkButton.Clicked += LightingCompOkButton_Clicked;
            lightingComp.CancelButton.Clicked += LightingCompCancelButton_Clicked;
            // Initialize runs after the fade settings above have been applied by the object
            // initializer.
            lightingComp.Initialize();
            if (IsDemo)
            {
                var d = new Action(lightingComp.Clean);
                // The macro gets lightingComp.Clean and the same demo rectangle and scale the
                // component was built with.
                AddTouchMacroComp(d,
                                  macroName,
                                  rect,
                                  scaleFactor,
                                  lightingComp.CancelButton);
            }
        }

        /// <summary>
        /// Accepts the lighting result, with IsImageModified = true outside demo mode.
        /// </summary>
        private void LightingCompOkButton_Clicked(object sender, EventArgs e)
        {
            lightingComp.OkButton.Clicked -= LightingCompOkButton_Clicked;
            lightingComp.CancelButton.Clicked -= LightingCompCancelButton_Clicked;

            lightingComp = null;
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
                    GotoMainMenu(this, new SharedClasses.ImageEventArgs { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }
        /// <summary>
        /// Cancels the lighting component, with IsImageModified = false outside demo mode.
        /// </summary>
        private void LightingCompCancelButton_Clicked(object sender, EventArgs e)
        {
            lightingComp.OkButton.Clicked -= LightingCompOkButton_Clicked;
            lightingComp.CancelButton.Clicked -= LightingCompCancelButton_Clicked;
            lightingComp = null;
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
                    GotoMainMenu(this, new SharedClasses.ImageEventArgs { IsImageModified = false });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Starts the lookups component, which also receives a folder path for its lookup content.
        /// </summary>
        public void StartLookUpsComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);
            var rect = SharedClasses.PlatformSpec.CompRect;

            IsDemo = (helpImage != null);
            Texture2D source;
            if (IsDemo)
            {
                source = helpImage;
            }
            else
            {
                source = Text2DSource;
            }
            var scaleFactor = 1f;

            if (IsDemo)
            {
                var tuple = GetDemoRect();
                rect = tuple.Item1;
                scaleFactor = tuple.Item2;
            }

            // LookUpsPath is a relative path, "Content/Filters". The other settings match the
            // rounded components.
            lookUpsComp = new LookUpsComp(Game, rect, ref source)
            {
                IsDemo = IsDemo,
                IsDisposeSourceAfterUnload = IsDemo,
                CornerRadius = 0.6f,
                LookUpsPath = "Content/Filters"
            };
            Game.Components.Add(lookUpsComp);
            lookUpsComp.OkButton.Clicked += LookUpsCompOkButton_Clicked;
            lookUpsComp.CancelButton.Clicked += LookUpsCompCancelButton_Clicked;
            // Initialize runs after LookUpsPath has been set by the object initializer.
            lookUpsComp.Initialize();
            if (IsDemo)
            {
                var d = new Action(lookUpsComp.Clean);
                AddTouchMacroComp(d,
                                  macroName,
                                  rect,
                                  scaleFactor,
                                  lookUpsComp.CancelButton);
            }
        }

        /// <summary>
        /// Accepts the lookups result, with IsImageModified = true outside demo mode.
        /// </summary>
        private void LookUpsCompOkButton_Clicked(object sender, EventArgs e)
        {
            lookUpsComp.OkButton.Clicked -= LookUpsCompOkButton_Clicked;
            lookUpsComp.CancelButton.Clicked -= LookUpsCompCancelButton_Clicked;

            lookUpsComp = null;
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
                    GotoMainMenu(this, new SharedClasses.ImageEventArgs { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }
        /// <summary>
        /// Cancels lookups, with IsImageModified = false outside demo mode.
        /// </summary>
        private void LookUpsCompCancelButton_Clicked(object sender, EventArgs e)
        {
            lookUpsComp.OkButton.Clicked -= LookUpsCompOkButton_Clicked;
            lookUpsComp.CancelButton.Clicked -= LookUpsCompCancelButton_Clicked;
            lookUpsComp = null;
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
                    GotoMainMenu(this, new SharedClasses.ImageEventArgs { IsImageModified = false });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Starts the levels component with the shared setup; its initializer has no trailing comma
        /// but sets the same three values.
        /// </summary>
        public void StartLevelsComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);
            var rect = SharedClasses.PlatformSpec.CompRect;

            IsDemo = (helpImage != null);
            Texture2D source;
            if (IsDemo)
            {
                source = helpImage;
            }
            else
            {
                source = Text2DSource;
            }
            var scaleFactor = 1f;

            if (IsDemo)
            {
                var tuple = GetDemoRect();
                rect = tuple.Item1;
                scaleFactor = tuple.Item2;
            }

            // Built with the same IsDemo, dispose and corner radius settings.
            levelsComp = new LevelsComp(Game, rect, ref source)
            {
                IsDemo = IsDemo,
                IsDisposeSourceAfterUnload = IsDemo,
                CornerRadius = 0.6f
            };
            Game.Components.Add(levelsComp);
            levelsComp.OkButton.Clicked += LevelsCompOkButton_Clicked;
            levelsComp.CancelButton.Clicked += LevelsCompCancelButton_Clicked;
            // Initialize is called directly after registration and wiring.
            levelsComp.Initialize();
            if (IsDemo)
            {
                var d = new Action(levelsComp.Clean);
                AddTouchMacroComp(d,
                                  macroName,
                                  rect,
                                  scaleFactor,
                                  levelsComp.CancelButton);
            }
        }

        /// <summary>
        /// Accepts the levels result: it detaches both buttons, clears levelsComp, then routes to
        /// the function menu in demo mode or reports a modified image to the main menu.
        /// </summary>
        private void LevelsCompOkButton_Clicked(object sender, EventArgs e)
        {
            levelsComp.OkButton.Clicked -= LevelsCompOkButton_Clicked;
            levelsComp.CancelButton.Clicked -= LevelsCompCancelButton_Clicked;

            // Cleared before navigation, as in every other handler.
            levelsComp = null;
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
                    GotoMainMenu(this, new SharedClasses.ImageEventArgs { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        #endregion
    }
}
