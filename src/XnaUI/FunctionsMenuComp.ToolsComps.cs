/*
 * Opens one of eight full-screen image tools (perspective, rotate, polar coordinates,
 * kaleidoscope, straighten, square fit, pixellate, smooth, whiten) over the functions menu, either
 * on the user's working texture or, when a help image is supplied, as a demo that plays a touch
 * macro. Each Start method closes the menu with an animation, picks the source texture and bounds,
 * builds the tool component, adds it to the game, wires its OK and Cancel buttons, initializes it
 * and, in demo mode only, attaches a macro component. The shared IsDemo field, set by the Start
 * call, decides which event the matching OK or Cancel handler later raises. Demo closes always
 * raise GotoFunctionMenu with no arguments, while normal closes raise GotoMainMenu reporting
 * whether the image was modified. After raising either event, the handler clears this menu's
 * subscribers.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedClasses;
using XnaUI;

namespace XnaUI
{
    public partial class FunctionsMenuComp : DrawableGameComponent
    {
        #region Perspective Member Functions/Handlers
        /// <summary>
        /// Starts the perspective tool; a non-null helpImage switches to demo mode, and macroName
        /// is used only in that mode, for the touch macro.
        /// </summary>
        public void StartPerspectiveComp(Texture2D helpImage = null, string macroName = "")
        {
            // The menu starts closing before the tool is built, so the tool fades in while the
            // menu fades out.
            StartCloseAnimation(true);

            // Normal mode keeps the platform's full tool rectangle; demo mode replaces it below
            // with the rectangle from GetDemoRect.
            Rectanglef rect = PlatformSpec.CompRect;
            
            // IsDemo is a field of the whole menu, not a local, so the OK and Cancel handlers read
            // it later; a second Start call before this tool closes would overwrite it and change
            // which event those handlers raise.
            IsDemo = helpImage != null;

            // The demo shows the help image, so the user's working texture in Text2DSource is left
            // untouched while the demo runs.
            Texture2D source;
            if (IsDemo)
            {
                source = helpImage;
            }
            else
            {
                source = Text2DSource;
            }
            
            // A ratio of 1.0 means no scaling, which stands in normal mode, where no macro
            // consumes it.
            float scaleRatio = 1.0f;
            if (IsDemo)
            {
                // GetDemoRect supplies both the demo bounds and the scale ratio that
                // AddTouchMacroComp needs to map macro touches into those bounds, so both come
                // from one call and stay consistent.
                Tuple<Rectanglef, float> rectAndRatio = GetDemoRect();
                rect = rectAndRatio.Item1;
                scaleRatio = rectAndRatio.Item2;
            }
            // IsDisposeSourceAfterUnload is true only for the demo help image, so the shared
            // Text2DSource is never flagged for disposal by the tool; the transparent colors let
            // the closing menu show through during the one-second fade.
            perspectiveComp = new PerspectiveComp(Game, rect, ref source)
            {
                IsDemo = IsDemo,
                IsDisposeSourceAfterUnload = IsDemo,
                IsInitWithFadeAnimation = true,
                BgColor = Color.Transparent,
                ControlBgColor = Color.Transparent,
                MinScale = 1.0f,
                MaxScale = PlatformSpec.MaxScale,
                FadeAnimDuralation = 1.0f,
            };
            // The component must be in Game.Components to receive Update and Draw calls from the
            // game loop.
            Game.Components.Add(perspectiveComp);
            // The handlers are attached before Initialize so they are in place before the tool can
            // be shown or used.
            perspectiveComp.OkButton.Clicked += new EventHandler(PerspectiveCompOkButton_Clicked);
            perspectiveComp.CancelButton.Clicked += new EventHandler(PerspectiveCompCancelButton_Clicked);
            // Initialize runs only after every property above has been set through the object
            // initializer.
            perspectiveComp.Initialize();

            if (IsDemo)
            {
                
                // The macro receives the tool's Clean method as a callback, so the demo can reset
                // the tool it drives.
                Action action = new Action(perspectiveComp.Clean);
                // The Cancel button is passed along with the bounds and ratio, so the macro has a
                // button it can act on in the tool.
                AddTouchMacroComp(action, macroName, rect, scaleRatio, perspectiveComp.CancelButton);
            }
        }

        /// <summary>
        /// Runs when the perspective tool's OK button is clicked and decides, from IsDemo, whether
        /// to return to the functions menu or to the main menu.
        /// </summary>
        private void PerspectiveCompOkButton_Clicked(object sender, EventArgs e)
        {
            // Unlike the other tools, OK is ignored when PerspectiveComp.IsSuccess is false,
            // reached through the type rather than the perspectiveComp field; the handlers stay
            // attached and the field stays set, so the tool stays open and a later OK or Cancel is
            // handled again.
            if (PerspectiveComp.IsSuccess == false)
            {
                return;
            }
            // Removing with a new delegate works because C# delegate equality compares target and
            // method, so this removes the instance added in StartPerspectiveComp.
            perspectiveComp.OkButton.Clicked -= new EventHandler(PerspectiveCompOkButton_Clicked);
            perspectiveComp.CancelButton.Clicked -= new EventHandler(PerspectiveCompCancelButton_Clicked);
            // The handlers are detached first because, once this field is null, nothing here can
            // reach the buttons again.
            perspectiveComp = null;
            if (IsDemo)
            {
                // macro exists only in demo mode, the same mode in which the Start method called
                // AddTouchMacroComp, so this call is guarded by IsDemo.
                macro.FadeCloseAnimation();
                if (GotoFunctionMenu != null)
                {
                    // A demo changes no image, so the functions menu is reopened with null event
                    // arguments.
                    GotoFunctionMenu(this, null);
                    // The subscribers are cleared only after they have received this event; if
                    // GotoFunctionMenu has no subscribers, the clear is skipped.
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
            else
            {
                if (GotoMainMenu != null)
                {
                    // OK in normal mode reports IsImageModified = true, so the main menu treats
                    // the working texture as changed.
                    GotoMainMenu(this, new ImageEventArgs { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Runs when Cancel is clicked in the perspective tool; it has no success gate, so it
        /// always detaches and closes.
        /// </summary>
        private void PerspectiveCompCancelButton_Clicked(object sender, EventArgs e)
        {
            perspectiveComp.OkButton.Clicked -= new EventHandler(PerspectiveCompOkButton_Clicked);
            perspectiveComp.CancelButton.Clicked -= new EventHandler(PerspectiveCompCancelButton_Clicked);
            perspectiveComp = null;
            if (IsDemo)
            {
                // The demo macro fades out on Cancel as well as on OK, so the demo ends the same
                // way either way.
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
                    // Cancel reports IsImageModified = false, the only difference from the OK
                    // branch, so the main menu can skip treating the texture as changed.
                    GotoMainMenu(this, new ImageEventArgs { IsImageModified = false });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }
        #endregion


        #region Rotate Member Functions/Handlers
        /// <summary>
        /// Starts the rotate tool with the same sequence and properties as the perspective tool,
        /// only with RotateComp and its own handlers.
        /// </summary>
        public void StartRotateComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);

            Rectanglef rect = PlatformSpec.CompRect;
            
            // A null helpImage, the default, means normal mode on the working texture.
            IsDemo = helpImage != null;

            Texture2D source;
            if (IsDemo)
            {
                source = helpImage;
            }
            else
            {
                source = Text2DSource;
            }
            float scaleRatio = 1.0f;
            if (IsDemo)
            {
                Tuple<Rectanglef, float> rectAndRatio = GetDemoRect();
                rect = rectAndRatio.Item1;
                scaleRatio = rectAndRatio.Item2;
            }
            // MinScale 1.0 and the platform MaxScale bound the tool's zoom; the values match the
            // perspective tool, so both zoom alike.
            rotateComp = new RotateComp(Game, rect, ref source)
            {
                IsDemo = IsDemo,
                IsDisposeSourceAfterUnload = IsDemo,
                IsInitWithFadeAnimation = true,
                BgColor = Color.Transparent,
                ControlBgColor = Color.Transparent,
                MinScale = 1.0f,
                MaxScale = PlatformSpec.MaxScale,
                FadeAnimDuralation = 1.0f,
            };
            Game.Components.Add(rotateComp);
            // Each Start method subscribes its own pair of handlers, so a click on one tool never
            // runs another tool's close logic.
            rotateComp.OkButton.Clicked += new EventHandler(RotateCompOkButton_Clicked);
            rotateComp.CancelButton.Clicked += new EventHandler(RotateCompCancelButton_Clicked);
            rotateComp.Initialize();

            if (IsDemo)
            {
                Action action = new Action(rotateComp.Clean);
                // The macro drives the rotate tool through its Cancel button and resets it through
                // the Clean callback given on the line above.
                AddTouchMacroComp(action, macroName, rect, scaleRatio, rotateComp.CancelButton);

            }
        }

        /// <summary>
        /// Unlike the perspective OK handler, this one closes at once without checking any success
        /// flag.
        /// </summary>
        private void RotateCompOkButton_Clicked(object sender, EventArgs e)
        {
            rotateComp.OkButton.Clicked -= new EventHandler(RotateCompOkButton_Clicked);
            rotateComp.CancelButton.Clicked -= new EventHandler(RotateCompCancelButton_Clicked);
            // Clearing rotateComp means a later Start call creates a fresh RotateComp instead of
            // reusing this one.
            rotateComp = null;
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
                    // Every tool's normal-mode OK passes an ImageEventArgs with IsImageModified =
                    // true.
                    GotoMainMenu(this, new ImageEventArgs { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Cancel for the rotate tool; it detaches both handlers before nulling the field, in the
        /// same order as OK.
        /// </summary>
        private void RotateCompCancelButton_Clicked(object sender, EventArgs e)
        {
            rotateComp.OkButton.Clicked -= new EventHandler(RotateCompOkButton_Clicked);
            rotateComp.CancelButton.Clicked -= new EventHandler(RotateCompCancelButton_Clicked);
            rotateComp = null;
            if (IsDemo)
            {
                macro.FadeCloseAnimation();
                if (GotoFunctionMenu != null)
                {
                    // Demo cancel also returns to the functions menu rather than the main menu.
                    GotoFunctionMenu(this, null);
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
            else
            {
                if (GotoMainMenu != null)
                {
                    // Normal-mode cancel returns to the main menu reporting no change.
                    GotoMainMenu(this, new ImageEventArgs { IsImageModified = false });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }
        #endregion
        
        #region PolarCoord Member Functions/Handlers
        /// <summary>
        /// Starts the polar-coordinate tool; the flow matches the other tools, differing only in
        /// the component type and its handlers.
        /// </summary>
        public void StartPolarCoordComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);

            // The rectangle is read from PlatformSpec on every call, so it is fresh for each
            // start.
            Rectanglef rect = PlatformSpec.CompRect;
            
            IsDemo = helpImage != null;

            Texture2D source;
            if (IsDemo)
            {
                source = helpImage;
            }
            else
            {
                source = Text2DSource;
            }
            float scaleRatio = 1.0f;
            if (IsDemo)
            {
                Tuple<Rectanglef, float> rectAndRatio = GetDemoRect();
                rect = rectAndRatio.Item1;
                scaleRatio = rectAndRatio.Item2;
            }
            // The source is passed by ref, so the constructor could reassign the local; the local
            // is not read afterwards.
            polarCoordComp = new PolarCoordComp(Game, rect, ref source)
            {
                IsDemo = IsDemo,
                IsDisposeSourceAfterUnload = IsDemo,
                IsInitWithFadeAnimation = true,
                BgColor = Color.Transparent,
                ControlBgColor = Color.Transparent,
                MinScale = 1.0f,
                MaxScale = PlatformSpec.MaxScale,
                FadeAnimDuralation = 1.0f,
            };
            // Added before its buttons are wired, as in the other Start methods.
            Game.Components.Add(polarCoordComp);
            polarCoordComp.OkButton.Clicked += new EventHandler(PolarCoordCompOkButton_Clicked);
            polarCoordComp.CancelButton.Clicked += new EventHandler(PolarCoordCompCancelButton_Clicked);
            polarCoordComp.Initialize();

            if (IsDemo)
            {
                Action action = new Action(polarCoordComp.Clean);
                // The macro name selects the recorded touch sequence shown over the
                // polar-coordinate tool.
                AddTouchMacroComp(action, macroName, rect, scaleRatio, polarCoordComp.CancelButton);

            }
        }

        /// <summary>
        /// Closes the polar-coordinate tool on OK; with no success check here, OK always ends the
        /// tool.
        /// </summary>
        private void PolarCoordCompOkButton_Clicked(object sender, EventArgs e)
        {
            polarCoordComp.OkButton.Clicked -= new EventHandler(PolarCoordCompOkButton_Clicked);
            polarCoordComp.CancelButton.Clicked -= new EventHandler(PolarCoordCompCancelButton_Clicked);
            polarCoordComp = null;
            if (IsDemo)
            {
                macro.FadeCloseAnimation();
                if (GotoFunctionMenu != null)
                {
                    // With null event arguments, a GotoFunctionMenu subscriber receives no
                    // ImageEventArgs.
                    GotoFunctionMenu(this, null);
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
            else
            {
                if (GotoMainMenu != null)
                {
                    // The main menu learns the image changed through IsImageModified = true.
                    GotoMainMenu(this, new ImageEventArgs { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Closes the polar-coordinate tool on Cancel with the same teardown as OK.
        /// </summary>
        private void PolarCoordCompCancelButton_Clicked(object sender, EventArgs e)
        {
            polarCoordComp.OkButton.Clicked -= new EventHandler(PolarCoordCompOkButton_Clicked);
            polarCoordComp.CancelButton.Clicked -= new EventHandler(PolarCoordCompCancelButton_Clicked);
            polarCoordComp = null;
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
                    // IsImageModified = false leaves the main menu's image state as it was before
                    // the tool opened.
                    GotoMainMenu(this, new ImageEventArgs { IsImageModified = false });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }
        #endregion

        #region Kaleidoscope Member Functions/Handlers
        /// <summary>
        /// Starts the kaleidoscope tool with the shared transparent, fade-in configuration.
        /// </summary>
        public void StartKaleidoscopeComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);

            Rectanglef rect = PlatformSpec.CompRect;
            
            // Demo mode is inferred only from helpImage being non-null; macroName alone does not
            // turn it on.
            IsDemo = helpImage != null;

            Texture2D source;
            if (IsDemo)
            {
                source = helpImage;
            }
            else
            {
                source = Text2DSource;
            }
            float scaleRatio = 1.0f;
            if (IsDemo)
            {
                Tuple<Rectanglef, float> rectAndRatio = GetDemoRect();
                rect = rectAndRatio.Item1;
                scaleRatio = rectAndRatio.Item2;
            }
            // FadeAnimDuralation is set to 1.0 for this tool, the same value the other fading
            // tools use.
            kaleidoscopeComp = new KaleidoscopeComp(Game, rect, ref source)
            {
                IsDemo = IsDemo,
                IsDisposeSourceAfterUnload = IsDemo,
                IsInitWithFadeAnimation = true,
                BgColor = Color.Transparent,
                ControlBgColor = Color.Transparent,
                MinScale = 1.0f,
                MaxScale = PlatformSpec.MaxScale,
                FadeAnimDuralation = 1.0f,
            };
            Game.Components.Add(kaleidoscopeComp);
            kaleidoscopeComp.OkButton.Clicked += new EventHandler(KaleidoscopeCompOkButton_Clicked);
            kaleidoscopeComp.CancelButton.Clicked += new EventHandler(KaleidoscopeCompCancelButton_Clicked);
            // Initialize comes last, after the buttons are wired and the component is registered.
            kaleidoscopeComp.Initialize();

            if (IsDemo)
            {
                Action action = new Action(kaleidoscopeComp.Clean);
                // As in each demo Start, the rectangle passed here is the demo rectangle from
                // GetDemoRect, not PlatformSpec.CompRect.
                AddTouchMacroComp(action, macroName, rect, scaleRatio, kaleidoscopeComp.CancelButton);

            }
        }

        /// <summary>
        /// Closes the kaleidoscope tool on OK and routes by IsDemo.
        /// </summary>
        private void KaleidoscopeCompOkButton_Clicked(object sender, EventArgs e)
        {
            kaleidoscopeComp.OkButton.Clicked -= new EventHandler(KaleidoscopeCompOkButton_Clicked);
            kaleidoscopeComp.CancelButton.Clicked -= new EventHandler(KaleidoscopeCompCancelButton_Clicked);
            // The field is nulled so this menu keeps no reference to a closed tool.
            kaleidoscopeComp = null;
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
                    GotoMainMenu(this, new ImageEventArgs { IsImageModified = true });
                    // The subscriber list is cleared right after raising GotoMainMenu, so this
                    // menu raises each navigation event at most once per subscription.
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Closes the kaleidoscope tool on Cancel.
        /// </summary>
        private void KaleidoscopeCompCancelButton_Clicked(object sender, EventArgs e)
        {
            kaleidoscopeComp.OkButton.Clicked -= new EventHandler(KaleidoscopeCompOkButton_Clicked);
            kaleidoscopeComp.CancelButton.Clicked -= new EventHandler(KaleidoscopeCompCancelButton_Clicked);
            kaleidoscopeComp = null;
            if (IsDemo)
            {
                // The demo's macro component is told to fade out before navigation is raised.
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
                    // Cancel reports the image as unmodified.
                    GotoMainMenu(this, new ImageEventArgs { IsImageModified = false });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }
        #endregion

        #region Straighten Member Functions/Handlers
        /// <summary>
        /// Starts the straighten tool; same construction and wiring as the rotate tool.
        /// </summary>
        public void StartStraightenComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);

            Rectanglef rect = PlatformSpec.CompRect;
            
            // In demo mode the help image is the tool's source and is flagged for disposal after
            // unload.
            IsDemo = helpImage != null;

            Texture2D source;
            if (IsDemo)
            {
                source = helpImage;
            }
            else
            {
                source = Text2DSource;
            }
            float scaleRatio = 1.0f;
            if (IsDemo)
            {
                Tuple<Rectanglef, float> rectAndRatio = GetDemoRect();
                rect = rectAndRatio.Item1;
                scaleRatio = rectAndRatio.Item2;
            }
            // Transparent backgrounds keep the menu visible behind the tool while it fades in.
            straightenComp = new StraightenComp(Game, rect, ref source)
            {
                IsDemo = IsDemo,
                IsDisposeSourceAfterUnload = IsDemo,
                IsInitWithFadeAnimation = true,
                BgColor = Color.Transparent,
                ControlBgColor = Color.Transparent,
                MinScale = 1.0f,
                MaxScale = PlatformSpec.MaxScale,
                FadeAnimDuralation = 1.0f,
            };
            Game.Components.Add(straightenComp);
            straightenComp.OkButton.Clicked += new EventHandler(StraightenCompOkButton_Clicked);
            straightenComp.CancelButton.Clicked += new EventHandler(StraightenCompCancelButton_Clicked);
            straightenComp.Initialize();

            if (IsDemo)
            {
                Action action = new Action(straightenComp.Clean);
                // The straighten demo macro gets the Clean callback and the Cancel button, as
                // every demo macro does.
                AddTouchMacroComp(action, macroName, rect, scaleRatio, straightenComp.CancelButton);
            }

        }

        /// <summary>
        /// Closes the straighten tool on OK without any success check.
        /// </summary>
        private void StraightenCompOkButton_Clicked(object sender, EventArgs e)
        {
            straightenComp.OkButton.Clicked -= new EventHandler(StraightenCompOkButton_Clicked);
            straightenComp.CancelButton.Clicked -= new EventHandler(StraightenCompCancelButton_Clicked);
            straightenComp = null;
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
                    // Normal-mode OK signals a modified image to the main menu.
                    GotoMainMenu(this, new ImageEventArgs { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Closes the straighten tool on Cancel.
        /// </summary>
        private void StraightenCompCancelButton_Clicked(object sender, EventArgs e)
        {
            straightenComp.OkButton.Clicked -= new EventHandler(StraightenCompOkButton_Clicked);
            straightenComp.CancelButton.Clicked -= new EventHandler(StraightenCompCancelButton_Clicked);
            straightenComp = null;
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
                    // No modification is reported on Cancel.
                    GotoMainMenu(this, new ImageEventArgs { IsImageModified = false });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }
        #endregion

        #region SquareFit Member Functions/Handlers
        /// <summary>
        /// Starts the square-fit tool, the last tool built with the fade-in, transparent and
        /// zoom-range properties.
        /// </summary>
        public void StartSquareFitComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);

            Rectanglef rect = PlatformSpec.CompRect;
            
            IsDemo = helpImage != null;

            Texture2D source;
            if (IsDemo)
            {
                source = helpImage;
            }
            else
            {
                source = Text2DSource;
            }
            float scaleRatio = 1.0f;
            if (IsDemo)
            {
                Tuple<Rectanglef, float> rectAndRatio = GetDemoRect();
                rect = rectAndRatio.Item1;
                scaleRatio = rectAndRatio.Item2;
            }
            // The properties match the straighten tool, so both open with the same fade and zoom
            // range.
            squareFitComp = new SquareFitComp(Game, rect, ref source)
            {
                IsDemo = IsDemo,
                IsDisposeSourceAfterUnload = IsDemo,
                IsInitWithFadeAnimation = true,
                BgColor = Color.Transparent,
                ControlBgColor = Color.Transparent,
                MinScale = 1.0f,
                MaxScale = PlatformSpec.MaxScale,
                FadeAnimDuralation = 1.0f,
            };
            Game.Components.Add(squareFitComp);
            squareFitComp.OkButton.Clicked += new EventHandler(SquareFitCompOkButton_Clicked);
            squareFitComp.CancelButton.Clicked += new EventHandler(SquareFitCompCancelButton_Clicked);
            // Initialized after registration and handler wiring.
            squareFitComp.Initialize();

            if (IsDemo)
            {
                Action action = new Action(squareFitComp.Clean);
                // The macro receives the demo rectangle and scale ratio computed by GetDemoRect.
                AddTouchMacroComp(action, macroName, rect, scaleRatio, squareFitComp.CancelButton);
            }

        }

        /// <summary>
        /// Closes the square-fit tool on OK.
        /// </summary>
        private void SquareFitCompOkButton_Clicked(object sender, EventArgs e)
        {
            squareFitComp.OkButton.Clicked -= new EventHandler(SquareFitCompOkButton_Clicked);
            squareFitComp.CancelButton.Clicked -= new EventHandler(SquareFitCompCancelButton_Clicked);
            squareFitComp = null;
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
                    // OK reports IsImageModified = true.
                    GotoMainMenu(this, new ImageEventArgs { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Closes the square-fit tool on Cancel.
        /// </summary>
        private void SquareFitCompCancelButton_Clicked(object sender, EventArgs e)
        {
            squareFitComp.OkButton.Clicked -= new EventHandler(SquareFitCompOkButton_Clicked);
            squareFitComp.CancelButton.Clicked -= new EventHandler(SquareFitCompCancelButton_Clicked);
            squareFitComp = null;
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
                    // Cancel reports IsImageModified = false.
                    GotoMainMenu(this, new ImageEventArgs { IsImageModified = false });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }
        #endregion

        #region Mozaic Member Functions/Handlers
        /// <summary>
        /// Starts the mosaic tool, which is built as a PixellateComp stored in pixellateComp, and
        /// its handlers use the Pixellate names.
        /// </summary>
        public void StartMozaicComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);

            Rectanglef rect = PlatformSpec.CompRect;
            
            IsDemo = helpImage != null;

            Texture2D source;
            if (IsDemo)
            {
                source = helpImage;
            }
            else
            {
                source = Text2DSource;
            }
            float scaleRatio = 1.0f;
            if (IsDemo)
            {
                Tuple<Rectanglef, float> rectAndRatio = GetDemoRect();
                rect = rectAndRatio.Item1;
                scaleRatio = rectAndRatio.Item2;
            }
            // This tool sets CornerRadius 0.6 and none of the fade, color or scale properties, so
            // those keep the component's own defaults.
            pixellateComp = new PixellateComp(Game, rect, ref source)
            {
                IsDemo = IsDemo,
                IsDisposeSourceAfterUnload = IsDemo,
                CornerRadius = 0.6f,
            };
            Game.Components.Add(pixellateComp);
            pixellateComp.OkButton.Clicked += new EventHandler(PixellateCompOkButton_Clicked);
            pixellateComp.CancelButton.Clicked += new EventHandler(PixellateCompCancelButton_Clicked);
            pixellateComp.Initialize();

            if (IsDemo)
            {
                Action action = new Action(pixellateComp.Clean);
                // The demo macro resets the pixellate tool through its Clean method.
                AddTouchMacroComp(action, macroName, rect, scaleRatio, pixellateComp.CancelButton);
            }

        }

        /// <summary>
        /// Closes the pixellate tool on OK; it is the handler for the mosaic region's component.
        /// </summary>
        private void PixellateCompOkButton_Clicked(object sender, EventArgs e)
        {
            pixellateComp.OkButton.Clicked -= new EventHandler(PixellateCompOkButton_Clicked);
            pixellateComp.CancelButton.Clicked -= new EventHandler(PixellateCompCancelButton_Clicked);
            // The field that held the mosaic tool is cleared.
            pixellateComp = null;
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
                    // The main menu is told the image changed.
                    GotoMainMenu(this, new ImageEventArgs { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Closes the pixellate tool on Cancel.
        /// </summary>
        private void PixellateCompCancelButton_Clicked(object sender, EventArgs e)
        {
            pixellateComp.OkButton.Clicked -= new EventHandler(PixellateCompOkButton_Clicked);
            pixellateComp.CancelButton.Clicked -= new EventHandler(PixellateCompCancelButton_Clicked);
            pixellateComp = null;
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
                    // The main menu is told the image is unchanged.
                    GotoMainMenu(this, new ImageEventArgs { IsImageModified = false });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }
        #endregion

        #region Smooth Member Functions/Handlers
        /// <summary>
        /// Starts the smoothing tool, configured like the pixellate tool with only the demo flags
        /// and CornerRadius.
        /// </summary>
        public void StartSmoothComponent(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);

            Rectanglef rect = PlatformSpec.CompRect;
            
            IsDemo = helpImage != null;

            Texture2D source;
            if (IsDemo)
            {
                source = helpImage;
            }
            else
            {
                source = Text2DSource;
            }
            float scaleRatio = 1.0f;
            if (IsDemo)
            {
                Tuple<Rectanglef, float> rectAndRatio = GetDemoRect();
                rect = rectAndRatio.Item1;
                scaleRatio = rectAndRatio.Item2;
            }
            // CornerRadius 0.6 matches the pixellate and whiten tools.
            smoothComp = new SmoothComp(Game, rect, ref source)
            {
                IsDemo = IsDemo,
                IsDisposeSourceAfterUnload = IsDemo,
                CornerRadius = 0.6f,
            };
            Game.Components.Add(smoothComp);
            smoothComp.OkButton.Clicked += new EventHandler(SmoothCompOkButton_Clicked);
            smoothComp.CancelButton.Clicked += new EventHandler(SmoothCompCancelButton_Clicked);
            smoothComp.Initialize();

            if (IsDemo)
            {
                Action action = new Action(smoothComp.Clean);
                // In demo mode the macro is built on the smoothing tool's demo rectangle.
                AddTouchMacroComp(action, macroName, rect, scaleRatio, smoothComp.CancelButton);
            }
        }

        /// <summary>
        /// Closes the smoothing tool on OK.
        /// </summary>
        private void SmoothCompOkButton_Clicked(object sender, EventArgs e)
        {
            smoothComp.OkButton.Clicked -= new EventHandler(SmoothCompOkButton_Clicked);
            smoothComp.CancelButton.Clicked -= new EventHandler(SmoothCompCancelButton_Clicked);
            smoothComp = null;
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
                    // OK returns to the main menu marking the image modified.
                    GotoMainMenu(this, new ImageEventArgs { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Closes the smoothing tool on Cancel.
        /// </summary>
        private void SmoothCompCancelButton_Clicked(object sender, EventArgs e)
        {
            smoothComp.OkButton.Clicked -= new EventHandler(SmoothCompOkButton_Clicked);
            smoothComp.CancelButton.Clicked -= new EventHandler(SmoothCompCancelButton_Clicked);
            smoothComp = null;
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
                    // Cancel returns to the main menu marking the image unmodified.
                    GotoMainMenu(this, new ImageEventArgs { IsImageModified = false });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }
        #endregion

        #region Whiten Member Functions/Handlers
        /// <summary>
        /// Starts the whitening tool with the same configuration as the smoothing tool.
        /// </summary>
        public void StartWhitenComponent(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);

            Rectanglef rect = PlatformSpec.CompRect;
            
            IsDemo = helpImage != null;

            Texture2D source;
            if (IsDemo)
            {
                source = helpImage;
            }
            else
            {
                source = Text2DSource;
            }

            // The scale ratio stays 1.0 unless demo mode replaces it.
            float scaleRatio = 1.0f;
            if (IsDemo)
            {
                Tuple<Rectanglef, float> rectAndRatio = GetDemoRect();
                rect = rectAndRatio.Item1;
                scaleRatio = rectAndRatio.Item2;
            }
            // Only the demo flags and CornerRadius are set for this tool.
            whitenComp = new WhitenComp(Game, rect, ref source)
            {
                IsDemo = IsDemo,
                IsDisposeSourceAfterUnload = IsDemo,
                CornerRadius = 0.6f,
            };
            Game.Components.Add(whitenComp);
            whitenComp.OkButton.Clicked += new EventHandler(WhitenCompOkButton_Clicked);
            whitenComp.CancelButton.Clicked += new EventHandler(WhitenCompCancelButton_Clicked);
            whitenComp.Initialize();

            if (IsDemo)
            {
                Action action = new Action(whitenComp.Clean);
                // The Cancel button handed to the macro is the same button wired to
                // WhitenCompCancelButton_Clicked above.
                AddTouchMacroComp(action, macroName, rect, scaleRatio, whitenComp.CancelButton);
            }
        }

        /// <summary>
        /// Closes the whitening tool on OK.
        /// </summary>
        private void WhitenCompOkButton_Clicked(object sender, EventArgs e)
        {
            whitenComp.OkButton.Clicked -= new EventHandler(WhitenCompOkButton_Clicked);
            whitenComp.CancelButton.Clicked -= new EventHandler(WhitenCompCancelButton_Clicked);
            whitenComp = null;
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
                    // Normal-mode OK reports a modified image.
                    GotoMainMenu(this, new ImageEventArgs { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Closes the whitening tool on Cancel.
        /// </summary>
        private void WhitenCompCancelButton_Clicked(object sender, EventArgs e)
        {
            whitenComp.OkButton.Clicked -= new EventHandler(WhitenCompOkButton_Clicked);
            whitenComp.CancelButton.Clicked -= new EventHandler(WhitenCompCancelButton_Clicked);
            whitenComp = null;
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
                    // Normal-mode Cancel reports an unmodified image, then clears the subscribers.
                    GotoMainMenu(this, new ImageEventArgs { IsImageModified = false });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }
        #endregion
    }
}
