/*
 * Opens one full-screen editing component on top of the function menu and sends the user back when
 * it closes. Each Start method follows the same recipe. It starts the menu's close animation and
 * picks the texture and rectangle: the live Text2DSource in PlatformSpec.CompRect, or a help image
 * in the rectangle and scale from GetDemoRect. It then builds and registers the component, wires
 * its OK and Cancel buttons and initializes it, and demo runs also get a touch macro overlay. The
 * matching handlers unhook both buttons, drop the component field and raise GotoFunctionMenu in
 * demo mode or GotoMainMenu otherwise, with IsImageModified true only for OK. The shared IsDemo
 * field is written by a Start method and read later by its handlers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SharedClasses;
using System;

namespace XnaUI
{
    public partial class FunctionsMenuComp:DrawableGameComponent
    {
        #region detail component
        /// <summary>
        /// Starts the detail component. A non-null helpImage switches to demo mode, where the help
        /// image is edited instead of Text2DSource and macroName goes to the touch macro overlay.
        /// With no arguments it edits the live image inside PlatformSpec.CompRect.
        /// </summary>
        public void StartDetailComponent(Texture2D helpImage = null, string macroName = "")
        {
            // The close animation is started before the new component exists, so the menu begins
            // fading in the same call that opens the editor. Every Start method in this file
            // passes true here.
            StartCloseAnimation(true);
            Rectanglef r = PlatformSpec.CompRect;
            // IsDemo is a class field, not a local. The OK and Cancel handlers read it later to
            // decide where to navigate, so it always reflects the component started most recently.
            IsDemo = helpImage != null;
            Texture2D src = null;
            if (IsDemo)
                src = helpImage;
            else
                src = Text2DSource;
            // In normal mode the scale stays 1. Only demo mode replaces it with a value, and that
            // value is used solely by AddTouchMacroComp.
            float scale = 1;
            if (IsDemo)
            {
                // Item1 is the rectangle the demo component occupies in place of CompRect, and
                // Item2 is the scale forwarded to the macro overlay. Both come from a single call.
                var tuple = GetDemoRect();
                r = tuple.Item1;
                scale = tuple.Item2;
            }
            // src is passed by ref, so the constructor may reassign the local variable. Because
            // only the local is passed, that never writes back to the Text2DSource field.
            // IsDisposeSourceAfterUnload follows IsDemo: the flag is raised for the help image and
            // left false for Text2DSource.
            detailComp = new DetailComp(Game, r, ref src) { IsDemo = IsDemo, IsDisposeSourceAfterUnload = IsDemo, CornerRadius = 0.6f };
            // Adding to Game.Components lets the game loop update and draw the component.
            // Initialize is still called explicitly, after both buttons are wired.
            Game.Components.Add(detailComp);
            // Both handlers are attached before Initialize. Whichever button is clicked first
            // detaches both, so the other handler no longer runs for this instance.
            detailComp.OkButton.Clicked += new EventHandler(DetailCompOkButton_Clicked);
            detailComp.CancelButton.Clicked += new EventHandler(DetailCompCancelButton_Clicked);
            detailComp.Initialize();
            if (IsDemo)
            {
                // The method group is bound to this particular detailComp instance. The overlay
                // can therefore still call Clean on it after the handlers set detailComp to null.
                Action clean = detailComp.Clean;
                AddTouchMacroComp(clean, macroName, r, scale, detailComp.CancelButton);
            }
        }

        /// <summary>
        /// Handles OK on the detail component. Removing a freshly created EventHandler works
        /// because delegates compare equal when they wrap the same method on the same target, so
        /// both subscriptions from StartDetailComponent are removed.
        /// </summary>
        void DetailCompOkButton_Clicked(object sender, EventArgs e)
        {
            detailComp.OkButton.Clicked -= new EventHandler(DetailCompOkButton_Clicked);
            detailComp.CancelButton.Clicked -= new EventHandler(DetailCompCancelButton_Clicked);
            // The field is cleared before any navigation event is raised, so listeners reacting to
            // GotoFunctionMenu or GotoMainMenu see no active detail component here.
            detailComp = null;
            // Demo mode ignores the edit result and returns to the function menu with null event
            // args. Normal mode reports to the main menu that the image was modified.
            if (IsDemo)
            {
                // The macro overlay is faded out before the function menu is requested, so its
                // animation starts first.
                macro.FadeCloseAnimation();
                if (GotoFunctionMenu != null)
                {
                    GotoFunctionMenu(this, null);
                    // Subscribers are cleared only after the event has run and only when one
                    // existed. If GotoFunctionMenu is null, nothing is raised and nothing is
                    // cleared.
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
            else
            {
                if (GotoMainMenu != null)
                {
                    // IsImageModified = true marks the OK path. The Cancel handler sends false for
                    // the same event.
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Mirrors the OK handler step for step. The only difference is that the main menu receives
        /// IsImageModified = false, so a non-demo cancel reports the image as unchanged.
        /// </summary>
        void DetailCompCancelButton_Clicked(object sender, EventArgs e)
        {
            detailComp.OkButton.Clicked -= new EventHandler(DetailCompOkButton_Clicked);
            detailComp.CancelButton.Clicked -= new EventHandler(DetailCompCancelButton_Clicked);
            detailComp = null;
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
                    // As in the OK path, delegates are cleared only when GotoMainMenu had a
                    // subscriber.
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }
        #endregion detail comp

        #region make up component
        /// <summary>
        /// Starts the make-up component. It uses the same mode selection as StartDetailComponent:
        /// demo when helpImage is non-null, otherwise the live Text2DSource inside CompRect.
        /// </summary>
        public void StartMakeUpComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);
            Rectanglef r = PlatformSpec.CompRect;
            // Sets the shared IsDemo field that the make-up OK and Cancel handlers read when
            // choosing which menu to return to.
            IsDemo = helpImage != null;
            Texture2D src = null;
            if (IsDemo)
                src = helpImage;
            else
                src = Text2DSource;
            float scale = 1;
            if (IsDemo)
            {
                // Demo mode takes both the rectangle and the overlay scale from GetDemoRect.
                // Normal mode keeps CompRect and a scale of 1.
                var tuple = GetDemoRect();
                r = tuple.Item1;
                scale = tuple.Item2;
            }
            // Only the demo flags are set here, with no CornerRadius, colors or scale limits, so
            // every other setting is left at the make-up component's defaults.
            makeUpComp = new MakeUpComp(Game, r, ref src) { IsDemo = IsDemo, IsDisposeSourceAfterUnload = IsDemo };
            Game.Components.Add(makeUpComp);
            makeUpComp.OkButton.Clicked += new EventHandler(MakeUpCompOkButton_Clicked);
            makeUpComp.CancelButton.Clicked += new EventHandler(MakeUpCompCancelButton_Clicked);
            // Initialize comes after both subscriptions, and AddTouchMacroComp comes after
            // Initialize. Every Start method in this file uses this order.
            makeUpComp.Initialize();
            if (IsDemo)
            {
                // Binds Clean to this makeUpComp instance so the overlay keeps a handle to it
                // after the field is cleared.
                Action clean = makeUpComp.Clean;
                AddTouchMacroComp(clean, macroName, r, scale, makeUpComp.CancelButton);
            }
        }

        /// <summary>
        /// Unhooks both make-up buttons and drops makeUpComp. Demo mode then fades the macro and
        /// goes to the function menu, and normal mode tells the main menu the image was modified.
        /// </summary>
        void MakeUpCompOkButton_Clicked(object sender, EventArgs e)
        {
            makeUpComp.OkButton.Clicked -= new EventHandler(MakeUpCompOkButton_Clicked);
            makeUpComp.CancelButton.Clicked -= new EventHandler(MakeUpCompCancelButton_Clicked);
            makeUpComp = null;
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
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Same path as the make-up OK handler, except that the main menu is told IsImageModified =
        /// false.
        /// </summary>
        void MakeUpCompCancelButton_Clicked(object sender, EventArgs e)
        {
            makeUpComp.OkButton.Clicked -= new EventHandler(MakeUpCompOkButton_Clicked);
            makeUpComp.CancelButton.Clicked -= new EventHandler(MakeUpCompCancelButton_Clicked);
            makeUpComp = null;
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

        #endregion make up component

        #region clone component
        /// <summary>
        /// Starts the clone component. The mode, texture, rectangle and overlay scale are chosen
        /// exactly as in the other Start methods.
        /// </summary>
        public void StartCloneComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);
            Rectanglef r = PlatformSpec.CompRect;
            // Overwrites IsDemo, which the clone OK and Cancel handlers read later.
            IsDemo = helpImage != null;
            Texture2D src = null;
            if (IsDemo)
                src = helpImage;
            else
                src = Text2DSource;
            float scale = 1;
            if (IsDemo)
            {
                var tuple = GetDemoRect();
                r = tuple.Item1;
                scale = tuple.Item2;
            }
            // Fades in on start with FadeAnimDuralation 1 and uses transparent backgrounds. The
            // scale frame is a fixed red rather than PlatformSpec.ScaleFrameColor. Zoom is limited
            // from MinScale 1 up to PlatformSpec.MaxScale.
            cloneComp = new CloneComp(Game, r, ref src) { IsDemo = IsDemo, IsDisposeSourceAfterUnload = IsDemo, IsInitWithFadeAnimation = true, BgColor = Color.Transparent, ScaleFrameColor = Color.Red, ControlBgColor = Color.Transparent, MinScale = 1, MaxScale = PlatformSpec.MaxScale, FadeAnimDuralation = 1 };
            Game.Components.Add(cloneComp);
            cloneComp.OkButton.Clicked += new EventHandler(CloneCompOkButton_Clicked);
            cloneComp.CancelButton.Clicked += new EventHandler(CloneCompCancelButton_Clicked);
            // Initialize runs only after the component has been added and its buttons wired.
            cloneComp.Initialize();
            if (IsDemo)
            {
                Action clean = cloneComp.Clean;
                AddTouchMacroComp(clean, macroName, r, scale, cloneComp.CancelButton);
            }
        }

        /// <summary>
        /// Handles OK on the clone component. It detaches both buttons, drops cloneComp, then
        /// either fades the macro and returns to the function menu, or reports a modified image to
        /// the main menu.
        /// </summary>
        void CloneCompOkButton_Clicked(object sender, EventArgs e)
        {
            cloneComp.OkButton.Clicked -= new EventHandler(CloneCompOkButton_Clicked);
            cloneComp.CancelButton.Clicked -= new EventHandler(CloneCompCancelButton_Clicked);
            cloneComp = null;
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
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Cancel on the clone component. It takes the same steps as OK, but a non-demo run sends
        /// IsImageModified = false.
        /// </summary>
        void CloneCompCancelButton_Clicked(object sender, EventArgs e)
        {
            cloneComp.OkButton.Clicked -= new EventHandler(CloneCompOkButton_Clicked);
            cloneComp.CancelButton.Clicked -= new EventHandler(CloneCompCancelButton_Clicked);
            cloneComp = null;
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
        #endregion clone component

        #region body component
        /// <summary>
        /// Starts the body component with the shared demo and normal mode selection.
        /// </summary>
        public void StartBodyComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);
            Rectanglef r = PlatformSpec.CompRect;
            IsDemo = helpImage != null;
            Texture2D src = null;
            if (IsDemo)
                src = helpImage;
            else
                src = Text2DSource;
            float scale = 1;
            if (IsDemo)
            {
                var tuple = GetDemoRect();
                r = tuple.Item1;
                scale = tuple.Item2;
            }
            // Uses a rectangle frame, a white brush and the platform's scale arrow and frame
            // colors. FrameDistance scales with the platform: PlatformSpec.Scale 1.5 gives 10 *
            // 1.5 = 15. Zoom runs from 1 to PlatformSpec.MaxScale with a fade-in of duration 1.
            bodyComp = new BodyComp(Game, r, ref src) { IsDemo = IsDemo, IsDisposeSourceAfterUnload = IsDemo, IsInitWithFadeAnimation = true, FrameType = FrameTypes.Rectangle, BgColor = Color.Transparent, ControlBgColor = Color.Transparent, BrushColor=Color.White, ScaleArrowColor = PlatformSpec.ScaleArrowColor, ScaleFrameColor = PlatformSpec.ScaleFrameColor, FrameDistance = 10*PlatformSpec.Scale, MinScale = 1, MaxScale = PlatformSpec.MaxScale, FadeAnimDuralation = 1};
            Game.Components.Add(bodyComp);
            bodyComp.OkButton.Clicked += new EventHandler(BodyCompOkButton_Clicked);
            bodyComp.CancelButton.Clicked += new EventHandler(BodyCompCancelButton_Clicked);
            // Initialize follows registration and button wiring, as in the other Start methods.
            bodyComp.Initialize();
            if (IsDemo)
            {
                Action clean = bodyComp.Clean;
                AddTouchMacroComp(clean, macroName, r, scale, bodyComp.CancelButton);
            }
        }

        /// <summary>
        /// Handles OK on the body component. Both buttons are detached and bodyComp is cleared
        /// before GotoFunctionMenu or GotoMainMenu is raised.
        /// </summary>
        void BodyCompOkButton_Clicked(object sender, EventArgs e)
        {
            bodyComp.OkButton.Clicked -= new EventHandler(BodyCompOkButton_Clicked);
            bodyComp.CancelButton.Clicked -= new EventHandler(BodyCompCancelButton_Clicked);
            bodyComp = null;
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
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Cancel on the body component. It follows the OK path, but the main menu receives
        /// IsImageModified = false.
        /// </summary>
        void BodyCompCancelButton_Clicked(object sender, EventArgs e)
        {
            bodyComp.OkButton.Clicked -= new EventHandler(BodyCompOkButton_Clicked);
            bodyComp.CancelButton.Clicked -= new EventHandler(BodyCompCancelButton_Clicked);
            bodyComp = null;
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

        #endregion body component

        #region body curves component
        /// <summary>
        /// Starts the body curves component with the shared mode selection and rectangle logic.
        /// </summary>
        public void StartBodyCurvesComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);
            Rectanglef r = PlatformSpec.CompRect;
            IsDemo = helpImage != null;
            Texture2D src = null;
            if (IsDemo)
                src = helpImage;
            else
                src = Text2DSource;
            float scale = 1;
            if (IsDemo)
            {
                var tuple = GetDemoRect();
                r = tuple.Item1;
                scale = tuple.Item2;
            }
            // Differs from the body component in its frame and zoom. FrameDistance is 0, and the
            // zoom ceiling is half the platform maximum: PlatformSpec.MaxScale 4 gives a MaxScale
            // of 2. Backgrounds are transparent and the frame and arrow colors come from
            // PlatformSpec.
            bodyCurvesComp = new BodyCurvesComp(Game, r, ref src) { IsDemo = IsDemo, IsDisposeSourceAfterUnload = IsDemo, IsInitWithFadeAnimation = true, BgColor = Color.Transparent, ScaleArrowColor = PlatformSpec.ScaleArrowColor, ScaleFrameColor = PlatformSpec.ScaleFrameColor, ControlBgColor = Color.Transparent, FrameDistance=0, MinScale = 1, MaxScale = PlatformSpec.MaxScale/2, FadeAnimDuralation = 1 };
            Game.Components.Add(bodyCurvesComp);
            bodyCurvesComp.OkButton.Clicked += new EventHandler(BodyCurvesCompOkButton_Clicked);
            bodyCurvesComp.CancelButton.Clicked += new EventHandler(BodyCurvesCompCancelButton_Clicked);
            bodyCurvesComp.Initialize();
            if (IsDemo)
            {
                // Clean is bound to this bodyCurvesComp instance before AddTouchMacroComp receives
                // it.
                Action clean = bodyCurvesComp.Clean;
                AddTouchMacroComp(clean, macroName, r, scale, bodyCurvesComp.CancelButton);
            }
        }

        /// <summary>
        /// Handles OK on the body curves component. It unsubscribes both buttons, clears the field,
        /// then navigates according to IsDemo and reports a modified image in normal mode.
        /// </summary>
        void BodyCurvesCompOkButton_Clicked(object sender, EventArgs e)
        {
            bodyCurvesComp.OkButton.Clicked -= new EventHandler(BodyCurvesCompOkButton_Clicked);
            bodyCurvesComp.CancelButton.Clicked -= new EventHandler(BodyCurvesCompCancelButton_Clicked);
            bodyCurvesComp = null;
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
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Cancel on the body curves component. The path is the same as OK, except that
        /// IsImageModified is false on the way to the main menu.
        /// </summary>
        void BodyCurvesCompCancelButton_Clicked(object sender, EventArgs e)
        {
            bodyCurvesComp.OkButton.Clicked -= new EventHandler(BodyCurvesCompOkButton_Clicked);
            bodyCurvesComp.CancelButton.Clicked -= new EventHandler(BodyCurvesCompCancelButton_Clicked);
            bodyCurvesComp = null;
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
        #endregion body curves component

        #region tattoo component
        /// <summary>
        /// Starts the tattoo component with the same mode, texture and rectangle selection as the
        /// other Start methods.
        /// </summary>
        public void StartTattooComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);
            Rectanglef r = PlatformSpec.CompRect;
            IsDemo = helpImage != null;
            Texture2D src = null;
            if (IsDemo)
                src = helpImage;
            else
                src = Text2DSource;
            float scale = 1;
            if (IsDemo)
            {
                var tuple = GetDemoRect();
                r = tuple.Item1;
                scale = tuple.Item2;
            }
            // Configured like the body component, with a rectangle frame, white brush, platform
            // colors and full MaxScale, but with a wider FrameDistance. For example,
            // PlatformSpec.Scale 2 gives 15 * 2 = 30.
            tattooComp = new TattooComp(Game, r, ref src) { IsDemo = IsDemo, IsDisposeSourceAfterUnload = IsDemo, IsInitWithFadeAnimation = true, FrameType = FrameTypes.Rectangle, BgColor = Color.Transparent, ControlBgColor = Color.Transparent, BrushColor=Color.White, ScaleArrowColor = PlatformSpec.ScaleArrowColor, ScaleFrameColor = PlatformSpec.ScaleFrameColor, FrameDistance = 15*PlatformSpec.Scale, MinScale = 1, MaxScale = PlatformSpec.MaxScale, FadeAnimDuralation = 1 };
            Game.Components.Add(tattooComp);
            tattooComp.OkButton.Clicked += new EventHandler(TattooCompOkButton_Clicked);
            tattooComp.CancelButton.Clicked += new EventHandler(TattooCompCancelButton_Clicked);
            // Initialize runs after both click handlers are attached.
            tattooComp.Initialize();
            if (IsDemo)
            {
                Action clean = tattooComp.Clean;
                AddTouchMacroComp(clean, macroName, r, scale, tattooComp.CancelButton);
            }
        }

        /// <summary>
        /// Handles OK on the tattoo component. Both buttons are detached and tattooComp is dropped
        /// before the navigation event is raised.
        /// </summary>
        void TattooCompOkButton_Clicked(object sender, EventArgs e)
        {
            tattooComp.OkButton.Clicked -= new EventHandler(TattooCompOkButton_Clicked);
            tattooComp.CancelButton.Clicked -= new EventHandler(TattooCompCancelButton_Clicked);
            tattooComp = null;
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
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Cancel on the tattoo component. It mirrors OK, sending IsImageModified = false to the
        /// main menu in normal mode.
        /// </summary>
        void TattooCompCancelButton_Clicked(object sender, EventArgs e)
        {
            tattooComp.OkButton.Clicked -= new EventHandler(TattooCompOkButton_Clicked);
            tattooComp.CancelButton.Clicked -= new EventHandler(TattooCompCancelButton_Clicked);
            tattooComp = null;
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

        #endregion tattoo component

        #region dodge burn add component
        /// <summary>
        /// Starts the dodge and burn component with the shared mode selection.
        /// </summary>
        public void StartDodgeBurnComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);
            Rectanglef r = PlatformSpec.CompRect;
            IsDemo = helpImage != null;
            Texture2D src = null;
            if (IsDemo)
                src = helpImage;
            else
                src = Text2DSource;
            float scale = 1;
            if (IsDemo)
            {
                var tuple = GetDemoRect();
                r = tuple.Item1;
                scale = tuple.Item2;
            }
            // Configured like the detail component, with only CornerRadius 0.6f beyond the demo
            // flags. The fade-in, color and scale settings used by the brush-style components are
            // not set here.
            dodgeBurnComp = new DodgeBurnComp(Game, r, ref src) { IsDemo = IsDemo, IsDisposeSourceAfterUnload = IsDemo, CornerRadius = 0.6f };
            Game.Components.Add(dodgeBurnComp);
            dodgeBurnComp.OkButton.Clicked += new EventHandler(DodgeBurnCompOkButton_Clicked);
            dodgeBurnComp.CancelButton.Clicked += new EventHandler(DodgeBurnCompCancelButton_Clicked);
            // Initialize comes after registration and wiring, and the demo overlay is added only
            // afterwards.
            dodgeBurnComp.Initialize();
            if (IsDemo)
            {
                Action clean = dodgeBurnComp.Clean;
                AddTouchMacroComp(clean, macroName, r, scale, dodgeBurnComp.CancelButton);
            }
        }

        /// <summary>
        /// Handles OK on the dodge and burn component. It detaches both buttons, clears the field,
        /// fades the macro in demo mode, and raises the matching navigation event.
        /// </summary>
        void DodgeBurnCompOkButton_Clicked(object sender, EventArgs e)
        {
            dodgeBurnComp.OkButton.Clicked -= new EventHandler(DodgeBurnCompOkButton_Clicked);
            dodgeBurnComp.CancelButton.Clicked -= new EventHandler(DodgeBurnCompCancelButton_Clicked);
            dodgeBurnComp = null;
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
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Cancel on the dodge and burn component. The steps are the same as OK, but a non-demo run
        /// reports IsImageModified = false.
        /// </summary>
        void DodgeBurnCompCancelButton_Clicked(object sender, EventArgs e)
        {
            dodgeBurnComp.OkButton.Clicked -= new EventHandler(DodgeBurnCompOkButton_Clicked);
            dodgeBurnComp.CancelButton.Clicked -= new EventHandler(DodgeBurnCompCancelButton_Clicked);
            dodgeBurnComp = null;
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
        #endregion dodge burn add component

        #region defocus add component
        /// <summary>
        /// Starts the defocus component with the shared mode, texture and rectangle selection.
        /// </summary>
        public void StartDefocusComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);
            Rectanglef r = PlatformSpec.CompRect;
            IsDemo = helpImage != null;
            Texture2D src = null;
            if (IsDemo)
                src = helpImage;
            else
                src = Text2DSource;
            float scale = 1;
            if (IsDemo)
            {
                var tuple = GetDemoRect();
                r = tuple.Item1;
                scale = tuple.Item2;
            }
            // Uses a white brush and a fixed red scale frame, like the clone component's frame
            // color. No arrow color or FrameDistance is set. Zoom runs from 1 to
            // PlatformSpec.MaxScale with a fade-in of duration 1.
            defocusComp = new DefocusComp(Game, r, ref src) { IsDemo = IsDemo, IsDisposeSourceAfterUnload = IsDemo, IsInitWithFadeAnimation = true, BgColor = Color.Transparent, ControlBgColor = Color.Transparent, BrushColor=Color.White, ScaleFrameColor = Color.Red, MinScale = 1, MaxScale = PlatformSpec.MaxScale, FadeAnimDuralation = 1 };
            Game.Components.Add(defocusComp);
            defocusComp.OkButton.Clicked += new EventHandler(DefocusCompOkButton_Clicked);
            defocusComp.CancelButton.Clicked += new EventHandler(DefocusCompCancelButton_Clicked);
            // Initialize follows the subscriptions so both buttons are wired before the component
            // starts.
            defocusComp.Initialize();
            if (IsDemo)
            {
                Action clean = defocusComp.Clean;
                AddTouchMacroComp(clean, macroName, r, scale, defocusComp.CancelButton);
            }
        }

        /// <summary>
        /// Handles OK on the defocus component. Both buttons are unhooked and defocusComp is
        /// cleared before GotoFunctionMenu or GotoMainMenu runs.
        /// </summary>
        void DefocusCompOkButton_Clicked(object sender, EventArgs e)
        {
            defocusComp.OkButton.Clicked -= new EventHandler(DefocusCompOkButton_Clicked);
            defocusComp.CancelButton.Clicked -= new EventHandler(DefocusCompCancelButton_Clicked);
            defocusComp = null;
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
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Cancel on the defocus component. It follows the OK path with IsImageModified = false for
        /// the main menu.
        /// </summary>
        void DefocusCompCancelButton_Clicked(object sender, EventArgs e)
        {
            defocusComp.OkButton.Clicked -= new EventHandler(DefocusCompOkButton_Clicked);
            defocusComp.CancelButton.Clicked -= new EventHandler(DefocusCompCancelButton_Clicked);
            defocusComp = null;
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
        #endregion defocus add component

        #region re-shape menu component
        /// <summary>
        /// Starts the re-shape component with the shared demo and normal mode selection.
        /// </summary>
        public void StartReShapeComp(Texture2D helpImage = null, string macroName = "")
        {
            StartCloseAnimation(true);
            Rectanglef r = PlatformSpec.CompRect;
            IsDemo = helpImage != null;
            Texture2D src = null;
            if (IsDemo)
                src = helpImage;
            else
                src = Text2DSource;
            float scale = 1;
            if (IsDemo)
            {
                var tuple = GetDemoRect();
                r = tuple.Item1;
                scale = tuple.Item2;
            }
            // Configured like the body curves component, with FrameDistance 0, platform arrow and
            // frame colors and transparent backgrounds. Unlike body curves, zoom may reach the
            // full PlatformSpec.MaxScale rather than half of it.
            reShapeComp = new ReShapeComp(Game, r, ref src) { IsDemo = IsDemo, IsDisposeSourceAfterUnload = IsDemo, IsInitWithFadeAnimation = true, BgColor = Color.Transparent, ScaleArrowColor = PlatformSpec.ScaleArrowColor, ScaleFrameColor = PlatformSpec.ScaleFrameColor, ControlBgColor = Color.Transparent, FrameDistance = 0, MinScale = 1, MaxScale = PlatformSpec.MaxScale, FadeAnimDuralation = 1 };
            Game.Components.Add(reShapeComp);
            reShapeComp.OkButton.Clicked += new EventHandler(ReShapeCompOkButton_Clicked);
            reShapeComp.CancelButton.Clicked += new EventHandler(ReShapeCompCancelButton_Clicked);
            // Initialize runs last before the optional macro overlay, matching every other Start
            // method here.
            reShapeComp.Initialize();
            if (IsDemo)
            {
                Action clean = reShapeComp.Clean;
                AddTouchMacroComp(clean, macroName, r, scale, reShapeComp.CancelButton);
            }
        }

        /// <summary>
        /// Handles OK on the re-shape component. It detaches both buttons, drops reShapeComp, then
        /// returns to the function menu in demo mode or reports a modified image to the main menu.
        /// </summary>
        void ReShapeCompOkButton_Clicked(object sender, EventArgs e)
        {
            reShapeComp.OkButton.Clicked -= new EventHandler(ReShapeCompOkButton_Clicked);
            reShapeComp.CancelButton.Clicked -= new EventHandler(ReShapeCompCancelButton_Clicked);
            reShapeComp = null;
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
                    GotoMainMenu(this, new ImageEventArgs() { IsImageModified = true });
                    ClearAllDelegatesOfTheEventHandler();
                }
            }
        }

        /// <summary>
        /// Cancel on the re-shape component. The path is the same as OK, but the main menu receives
        /// IsImageModified = false.
        /// </summary>
        void ReShapeCompCancelButton_Clicked(object sender, EventArgs e)
        {
            reShapeComp.OkButton.Clicked -= new EventHandler(ReShapeCompOkButton_Clicked);
            reShapeComp.CancelButton.Clicked -= new EventHandler(ReShapeCompCancelButton_Clicked);
            reShapeComp = null;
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
        #endregion re-shape component
    }
}
