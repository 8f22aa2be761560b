/*
 * Plays back a recorded touch demo over a masked, blurred background. A name picks a prerecorded
 * list of touch frames and a hold script, and Update publishes one frame per step to the shared
 * SharedClasses.LoaddedEffects.TCollection, rescaled from demo units into screen pixels, with
 * TCollectionIndex bumped. Playback starts only after the opening fade ends, and each step waits
 * until Draw has run. Meanwhile, real touches are read, and a tap on the cancel button is turned
 * into a scripted tap that plays through the same path. When the frames run out, the shared demo
 * flags are cleared and the static MacroFinished event is raised; when a closing fade ends, Unload
 * removes and disposes the component.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using XNAAnimation;

namespace XnaUI
{
    /// <summary>
    /// LoadContent reads a SpriteBatch from Game.Services and BGComp.Text2dBlur without checks, so
    /// both must exist before the component is added to the game.
    /// </summary>
    public class TouchMacroComp : DrawableGameComponent
    {
        /// <summary>
        /// Passed as the last argument of the opening fade's Init; no demo frame is published until
        /// that animation reports finished.
        /// </summary>
        float StartMacroDelay = 0.5f;
        /// <summary>
        /// Length of both the opening and the closing fade.
        /// </summary>
        public float FadeAnimDuralation = 0.5f;
        SpriteBatch SBatch;
        /// <summary>
        /// Demo area in unscaled units; multiplying by PlatformSpec.Scale gives screen pixels.
        /// </summary>
        public SharedClasses.Rectanglef Rectf { get; private set; }

        /// <summary>
        /// Built once in LoadBgClip at the size of BGComp.Text2dBlur, stretched over the full
        /// screen in Draw and disposed by Unload.
        /// </summary>
        RenderTarget2D Rt2dBgClip;
        /// <summary>
        /// Text2dPoint is a 1x1 opaque white pixel, tinted by the draw color and stretched to fill
        /// rectangles.
        /// </summary>
        SpriteFont Font; Texture2D Text2dPoint;
        /// <summary>
        /// Last value returned by the fade animation: it runs from 1 to 0 when opening and from 0
        /// to 1 when closing, and the finished handler reads it to tell which fade ended.
        /// </summary>
        float Fade;
        FloatAnimation FAnimationForFade;
        Effect EffFade;
        /// <summary>
        /// Full real-resolution rectangle that Rt2dBgClip is stretched onto.
        /// </summary>
        Rectangle MaskRect;
        /// <summary>
        /// Ratio of OnScreenTextHeight to the measured height of a sample string.
        /// </summary>
        float TextScale;
        Color TextColor = Color.FromNonPremultiplied(0, 0, 255, 255);
        /// <summary>
        /// Demo positions map to the screen as (Rectf origin + position * AddScale) *
        /// PlatformSpec.Scale; the cancel tap uses the inverse, which divides by AddScale.
        /// </summary>
        public float AddScale { get; internal set; }
        bool IsShowDemoValues;
        /// <summary>
        /// CancelButton_Rectf is the screen-space hit area tested against raw touches, and its
        /// center is the target of the scripted cancel tap.
        /// </summary>
        UIButtonView CancelButton; SharedClasses.Rectanglef CancelButton_Rectf;
        /// <summary>
        /// IsMacroStarted becomes true when any fade finishes and gates playback; once
        /// IsMacroFinished is set, Update does no further touch or playback work.
        /// </summary>
        bool IsMacroFinished, IsMacroStarted;
        /// <summary>
        /// Static, so handlers hear the start and finish of every instance; both are raised with
        /// null event args.
        /// </summary>
        public static event EventHandler MacroStarted;
        public static event EventHandler MacroFinished;

        string TouchList;
        /// <summary>
        /// Called only when playback reaches its end without a cancel.
        /// </summary>
        Action CleanCompAction;

        /// <summary>
        /// Demo frames, each a complete touch collection in demo units relative to Rectf.
        /// </summary>
        Microsoft.Xna.Framework.Input.Touch.TouchCollection[] Touches;
        /// <summary>
        /// HoldTimes is the step script: each entry is either an index into Touches to publish or
        /// -1, which spends one step with no new frame; IndexTouch is the frame last selected.
        /// </summary>
        int[] HoldTimes; int IndexTouch;
        /// <summary>
        /// If Wait1SecAfterBeforeAfter is true, the last frame is followed by a run of idle steps;
        /// the second flag marks that run, during which every step publishes an empty collection.
        /// </summary>
        bool Wait1SecAfterBeforeAfter = true; bool Wait1SecAfterBeforeAfterFinished;
        float TopMargin;

        /// <summary>
        /// Position in HoldTimes; the final entry of the array is never used as a step.
        /// </summary>
        int HoldIndex;
        int FrameCount;
        /// <summary>
        /// Tracks whether a real touch is in progress, so that only its release counts as a tap.
        /// </summary>
        bool IsTouchCaptured;
        /// <summary>
        /// Set once the cancel button has been hit. Later taps on it are then ignored, and the
        /// finish message and CleanCompAction are skipped.
        /// </summary>
        bool CancelClicked;

        /// <summary>
        /// Picks the demo data by name, then empties the shared touch collection and the platform's
        /// macro touch state so playback starts clean; LoadContent completes TopMargin once the
        /// text scale is known.
        /// </summary>
        public TouchMacroComp(Game game, SharedClasses.Rectanglef rect, string touchList, Action cleanCompAction, UIButtonView cancelButton) : base(game)
        {
            Rectf = rect;
            TouchList = touchList;
            CancelButton = cancelButton;
            CancelButton_Rectf = CancelButton.ItemsRectf;
            CancelButton.Clicked += CancelButton_Clicked;
            CleanCompAction = cleanCompAction;
            GetTouchList(touchList);

            SharedClasses.LoaddedEffects.TCollection = new Microsoft.Xna.Framework.Input.Touch.TouchCollection();
            SharedClasses.PlatformSpec.ResetTouchCollectionForMacro();

            TopMargin = SharedClasses.PlatformSpec.CompMargin.Top * SharedClasses.PlatformSpec.Scale;
        }

        /// <summary>
        /// Maps a demo name to its macro and takes its LstDemo and LstHold. Eight names, Petals
        /// through Bubble, also turn off the idle run, so they finish right after their final
        /// frame. A name that matches no case leaves Touches and HoldTimes unset.
        /// </summary>
        private void GetTouchList(string touchList)
        {
            IMacro macro = null;
            switch (touchList)
            {
                case "TextonPath":
                    macro = new TextonPathMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Text":
                    macro = new TextMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Captions":
                    macro = new CaptionsMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Stretch":
                    macro = new StretchMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Fluid":
                    macro = new FluidMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "PolarCoord":
                    macro = new PolarCoordMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Kaleidoscope":
                    macro = new KaleidoscopeMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Perspective":
                    macro = new PerspectiveMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Rotate":
                    macro = new RotateMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Straighten":
                    macro = new StraightenMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Crop":
                    macro = new CropMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "SquareFit":
                    macro = new SquareFitMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Mozaic":
                    macro = new MozaicMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Smooth":
                    macro = new SmoothMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Whiten":
                    macro = new WhitenMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Detail":
                    macro = new DetailMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "MakeUp":
                    macro = new MakeUpMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Clone":
                    macro = new CloneMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Clone_2":
                    macro = new CloneMacro2();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Body":
                    macro = new BodyMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "BodyCurves":
                    macro = new BodyCurvesMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "BodyCurves_2":
                    macro = new BodyCurvesMacro2();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Tattoo":
                    macro = new TattooMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "DodgeBurn":
                    macro = new DodgeBurnMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Defocus":
                    macro = new DefocusMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "ReShape":
                    macro = new ReShapeMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Vibrance":
                    macro = new VibranceMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "ColorSplash":
                    macro = new ColorSplashMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Hue":
                    macro = new HueMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Levels":
                    macro = new LevelsMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Filters":
                    macro = new FiltersMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "RedEye":
                    macro = new RedEyeMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Lighting":
                    macro = new LightingMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "ChannelMixer":
                    macro = new ChannelMixerMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "BrightnessContrast":
                    macro = new BrightnessContrastMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Sharpen":
                    macro = new SharpenMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "HighLightShadows":
                    macro = new HighLightShadowsMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Hdr":
                    macro = new HdrMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Signature":
                    macro = new SignatureMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Paint":
                    macro = new PaintMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "FunnyBrushes":
                    macro = new FunnyBrushesMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Weather":
                    macro = new WeatherMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "GlowLine":
                    macro = new GlowLineMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "SeaGull":
                    macro = new SeaGullMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Petals":
                    macro = new PetalsMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold; Wait1SecAfterBeforeAfter = false;
                    break;
                case "Bokeh":
                    macro = new BokehMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold; Wait1SecAfterBeforeAfter = false;
                    break;
                case "Confeti":
                    macro = new ConfetiMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold; Wait1SecAfterBeforeAfter = false;
                    break;
                case "Dandelion":
                    macro = new DandelionMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold; Wait1SecAfterBeforeAfter = false;
                    break;
                case "Flares":
                    macro = new FlaresMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold; Wait1SecAfterBeforeAfter = false;
                    break;
                case "Money":
                    macro = new MoneyMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold; Wait1SecAfterBeforeAfter = false;
                    break;
                case "Shapes":
                    macro = new ShapesMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold; Wait1SecAfterBeforeAfter = false;
                    break;
                case "Bubble":
                    macro = new BubbleMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold; Wait1SecAfterBeforeAfter = false;
                    break;
                case "Blender":
                    macro = new BlenderMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "LightLeaks":
                    macro = new LightLeaksMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Grunge":
                    macro = new GrungeMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Gradient":
                    macro = new GradientMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "LensFlare":
                    macro = new LensFlareMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Vignette":
                    macro = new VignetteMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Mask":
                    macro = new MaskMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Frames":
                    macro = new FramesMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Doddle":
                    macro = new DoddleMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
                case "Borders":
                    macro = new BordersMacro();
                    Touches = macro.LstDemo; HoldTimes = macro.LstHold;
                    break;
            }
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Order matters here: SBatch and Text2dPoint must be assigned before LoadBgClip draws with
        /// them.
        /// </summary>
        protected override void LoadContent()
        {
            if (SharedClasses.PlatformSpec.IsShowDemoValues == true)
            {
                IsShowDemoValues = true;
            }
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            EffFade = SharedClasses.LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);

            Text2dPoint = SharedClasses.XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // The int -1 sets every bit of the packed color, giving opaque white.
            Text2dPoint.SetData(new int[] { -1 });

            LoadBgClip();
            // Raised at load time, before the fade starts. IsMacroPlaying and IsDemo stay on until
            // playback ends or is cancelled.
            if (MacroStarted != null) MacroStarted(this, null);
            SharedClasses.LoaddedEffects.IsMacroPlaying = true;
            SharedClasses.PlatformSpec.IsDemo = true;

            FAnimationForFade = new FloatAnimation();
            FAnimationForFade.Finished += new EventHandler(FAnimationForFade_Finished);
            // Update returns early while this animation runs, so no frames are published during
            // the fade.
            FadeOpenAnimation();

            Font = SharedClasses.LoaddedEffects.GetFont(SharedClasses.PlatformSpec.OnScreenTextHeight);
            // With OnScreenTextHeight 30 and a measured height of 40, TextScale is 0.75, and
            // TopMargin grows by 30 * 0.75 = 22.5.
            TextScale = SharedClasses.PlatformSpec.OnScreenTextHeight / Font.MeasureString("Index -> 500 Time -> 00:00:00").Y;

            TopMargin += SharedClasses.PlatformSpec.OnScreenTextHeight * TextScale;

            base.LoadContent();
        }

        /// <summary>
        /// Builds a full-screen mask that is white with a black rectangle over the scaled demo
        /// area. It then draws the blurred background through the Mask shader, with that mask as
        /// inputTexture, into Rt2dBgClip; the shader decides how the two combine.
        /// </summary>
        private void LoadBgClip()
        {
            SharedClasses.Rectanglef inputRectf = Rectf.Scale(SharedClasses.PlatformSpec.Scale);
            float screenWidth = SharedClasses.PlatformSpec.RealResolution.Width;
            float screenHeight = SharedClasses.PlatformSpec.RealResolution.Height;
            MaskRect = new Rectangle(0, 0, (int)screenWidth, (int)screenHeight);
            int inputX = (int)inputRectf.X;
            int inputY = (int)inputRectf.Y;
            int inputWidth = (int)inputRectf.Width;
            int inputHeight = (int)inputRectf.Height;

            // Temporary; needed only for this one pass and disposed at the end.
            RenderTarget2D rt2dMask = SharedClasses.XnaHelper.CreateRenderTarget(GraphicsDevice, (int)screenWidth, (int)screenHeight, RenderTargetUsage.DiscardContents);
            GraphicsDevice.SetRenderTarget(rt2dMask);
            GraphicsDevice.Clear(Color.White);
            SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState);
            SBatch.Draw(Text2dPoint, new Rectangle(inputX, inputY, inputWidth, inputHeight), Color.Black);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);

            Effect effPrepearForMask = SharedClasses.LoaddedEffects.Mask;
            // Sized to the blurred background rather than the screen; Draw stretches it over
            // MaskRect.
            Rt2dBgClip = SharedClasses.XnaHelper.CreateRenderTarget(GraphicsDevice, BGComp.Text2dBlur.Width, BGComp.Text2dBlur.Height, RenderTargetUsage.DiscardContents);
            GraphicsDevice.SetRenderTarget(Rt2dBgClip);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState);
            effPrepearForMask.Parameters["inputTexture"].SetValue(rt2dMask);
            effPrepearForMask.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(BGComp.Text2dBlur, Vector2.Zero, Color.White);
            SBatch.End();
            // Restores the back buffer before any other drawing happens.
            GraphicsDevice.SetRenderTarget(null);

            rt2dMask.Dispose(); rt2dMask = null;
        }

        /// <summary>
        /// Shows and enables the component, then fades from 1 to 0 after StartMacroDelay.
        /// </summary>
        public void FadeOpenAnimation()
        {
            this.Visible = true; this.Enabled = true;
            FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation, false, false, StartMacroDelay);
        }

        /// <summary>
        /// Enabled must be true so that Update keeps stepping the animation; when it ends, the
        /// finished handler calls Unload.
        /// </summary>
        public void FadeCloseAnimation()
        {
            this.Enabled = true;
            FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation, false, false, 0f);
        }

        /// <summary>
        /// Runs after either fade. After the opening fade, Fade is near 0, so playback is released;
        /// after the closing fade, it is near 1 and the component unloads.
        /// </summary>
        void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            IsMacroStarted = true;
            if (Fade > 0.5f) Unload();
        }

        /// <summary>
        /// Stops playback at once: clears the shared touches and demo flags and raises
        /// MacroFinished, skipping CleanCompAction and the finish message. If playback had already
        /// ended, the handler is only detached.
        /// </summary>
        void CancelButton_Clicked(object sender, EventArgs e)
        {
            CancelButton.Clicked -= CancelButton_Clicked;
            if (SharedClasses.LoaddedEffects.IsMacroPlaying == true)
            {
                SharedClasses.LoaddedEffects.IsMacroPlaying = false; SharedClasses.PlatformSpec.IsDemo = false;
                SharedClasses.LoaddedEffects.TCollection = new Microsoft.Xna.Framework.Input.Touch.TouchCollection();
                IsMacroFinished = true;
                CancelButton.Clicked -= CancelButton_Clicked;
                if (MacroFinished != null) MacroFinished(this, null);
            }
        }

        bool IsDrawFinished;
        /// <summary>
        /// Each call either advances the fade, handles a real tap, or publishes at most one demo
        /// step. A step happens only if Draw has run since the last step, so playback speed follows
        /// drawn frames.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            FrameCount++;
            if (FAnimationForFade.IsAnimation)
            {
                Fade = FAnimationForFade.Update(gameTime);
                return;
            }

            if (!IsMacroFinished)
            {
                // Real user input, read while the demo drives the shared collection.
                Microsoft.Xna.Framework.Input.Touch.TouchCollection tCollection = SharedClasses.PlatformSpec.GetTouchCollectionForMacro();

                if (tCollection.Count > 0)
                {
                    Microsoft.Xna.Framework.Input.Touch.TouchLocation tl = tCollection[0];
                    Microsoft.Xna.Framework.Input.Touch.TouchLocation tlPre = new Microsoft.Xna.Framework.Input.Touch.TouchLocation();
                    // No previous location means this is the first sample of the touch.
                    bool isOnlyPressed = !tl.TryGetPreviousLocation(out tlPre);

                    // A press and a release seen in a single sample still count as a captured tap.
                    if (!isOnlyPressed && !IsTouchCaptured && tlPre.State == Microsoft.Xna.Framework.Input.Touch.TouchLocationState.Pressed && tl.State == Microsoft.Xna.Framework.Input.Touch.TouchLocationState.Released)
                        IsTouchCaptured = true;

                    // Computed before the first-sample capture below, so a release counts only for
                    // a touch captured on an earlier read or by the press-release case above.
                    bool isReleased = tl.State == Microsoft.Xna.Framework.Input.Touch.TouchLocationState.Released && IsTouchCaptured;
                    if (isOnlyPressed) IsTouchCaptured = true;
                    if (isReleased)
                    {
                        IsTouchCaptured = false;
                        // The hit test is done in screen pixels against the button bounds.
                        if (CancelButton_Rectf.Contains(tCollection[0].Position) && !CancelClicked)
                        {
                            if (CancelButton.Visible)
                            {
                                CancelClicked = true;
                                // Maps the button center back into demo units: with Scale 1.5,
                                // Rectf.X 100 and AddScale 2, a center X of 300 gives (300 / 1.5 -
                                // 100) / 2 = 50.
                                Vector2 v = new Vector2(CancelButton_Rectf.X + CancelButton_Rectf.Width / 2, CancelButton_Rectf.Y + CancelButton_Rectf.Height / 2);
                                Vector2 v2 = new Vector2((v.X / SharedClasses.PlatformSpec.Scale - Rectf.X) / AddScale, (v.Y / SharedClasses.PlatformSpec.Scale - Rectf.Y) / AddScale);
                                // Replaces the demo with a three-frame tap: an Invalid
                                // placeholder, a press, and a release whose previous state is that
                                // press, all at the button center.
                                Touches = new Microsoft.Xna.Framework.Input.Touch.TouchCollection[]
                            {
                            new Microsoft.Xna.Framework.Input.Touch.TouchCollection(
                                 new Microsoft.Xna.Framework.Input.Touch.TouchLocation[]{
                                     new Microsoft.Xna.Framework.Input.Touch.TouchLocation(1, Microsoft.Xna.Framework.Input.Touch.TouchLocationState.Invalid,Vector2.Zero)}),
                            new Microsoft.Xna.Framework.Input.Touch.TouchCollection(
                                 new Microsoft.Xna.Framework.Input.Touch.TouchLocation[]{
                                     new Microsoft.Xna.Framework.Input.Touch.TouchLocation(1, Microsoft.Xna.Framework.Input.Touch.TouchLocationState.Pressed,v2)}),
                            new Microsoft.Xna.Framework.Input.Touch.TouchCollection(
                                 new Microsoft.Xna.Framework.Input.Touch.TouchLocation[]{
                                     new Microsoft.Xna.Framework.Input.Touch.TouchLocation(1, Microsoft.Xna.Framework.Input.Touch.TouchLocationState.Released,v2,Microsoft.Xna.Framework.Input.Touch.TouchLocationState.Pressed,v2)}),
                        };
                                // Scripts steps 0, 1 and 2 in order; the trailing -1 is the last
                                // entry and is never read as a step.
                                HoldIndex = 0; HoldTimes = new int[] { 0, 1, 2, -1 }; IsTouchCaptured = false;
                            }
                            else
                            {
                                // The button is hidden, so its click is fired directly instead of
                                // scripting a tap, and the rest of this update is skipped.
                                CancelClicked = true;
                                CancelButton.FireButtonClicked(false);
                                IsTouchCaptured = false;
                                return;
                            }
                        }
                        else
                        {
                            // Any release outside the cancel button shows a hint instead.
                            SharedClasses.PlatformSpec.ShowMessageDialog("", SharedClasses.Strings.GetString("HelpMacroClickMessage"), 2);
                        }
                    }

                }
            }
            else return;

            // Draw sets IsDrawFinished, so each demo step waits for a drawn frame.
            if (!IsDrawFinished) return;
            IsDrawFinished = false;

            // Example: with HoldTimes {0, 1, -1, 2, -1}, steps select frames 0 and 1, spend one
            // idle step, then select 2. The final -1 is never read because the check stops at
            // Length - 1. Once the list is used up, IndexTouch keeps its last value.
            if (HoldIndex < HoldTimes.Length - 1)
            {
                if (Wait1SecAfterBeforeAfterFinished)
                {
                    // During the idle run, each step publishes an empty collection under a new
                    // index, so readers see no touches.
                    SharedClasses.LoaddedEffects.TCollectionIndex++;
                    SharedClasses.LoaddedEffects.TCollection = new Microsoft.Xna.Framework.Input.Touch.TouchCollection();
                }

                // In normal playback a -1 step publishes nothing, and the shared collection and
                // index keep their last values.
                if (HoldTimes[HoldIndex] == -1)
                {
                    HoldIndex++;
                    return;
                }
                IndexTouch = HoldTimes[HoldIndex]; HoldIndex++;
            }

            if (!IsMacroFinished && IsMacroStarted)
            {
                // IndexTouch reaches Touches.Length only through the increment below, which sends
                // the next step to the finishing branch.
                if (IndexTouch < Touches.Length)
                {
                    Microsoft.Xna.Framework.Input.Touch.TouchCollection tCollection = Touches[IndexTouch];

                    Microsoft.Xna.Framework.Input.Touch.TouchLocation[] tl = new Microsoft.Xna.Framework.Input.Touch.TouchLocation[tCollection.Count];

                    for (int i = 0; i < tCollection.Count; i++)
                    {
                        Microsoft.Xna.Framework.Input.Touch.TouchLocation tlPre = new Microsoft.Xna.Framework.Input.Touch.TouchLocation();

                        // Keeping the previous state and position lets readers tell moves and
                        // releases apart from new presses.
                        if (tCollection[i].TryGetPreviousLocation(out tlPre))
                        {
                            // For example, with Rectf.X 100, a demo X of 50, AddScale 2 and Scale
                            // 1.5, the screen X is (100 + 50 * 2) * 1.5 = 300.
                            Vector2 v = new Vector2(Rectf.X + (tCollection[i].Position.X * AddScale), Rectf.Y + (tCollection[i].Position.Y * AddScale)) * SharedClasses.PlatformSpec.Scale;
                            Vector2 v2 = new Vector2(Rectf.X + (tlPre.Position.X * AddScale), Rectf.Y + (tlPre.Position.Y * AddScale)) * SharedClasses.PlatformSpec.Scale;
                            tl[i] = new Microsoft.Xna.Framework.Input.Touch.TouchLocation(tCollection[i].Id, tCollection[i].State, v, tlPre.State, v2);
                        }
                        else
                        {
                            Vector2 v = new Vector2(Rectf.X + (tCollection[i].Position.X * AddScale), Rectf.Y + (tCollection[i].Position.Y * AddScale)) * SharedClasses.PlatformSpec.Scale;
                            tl[i] = new Microsoft.Xna.Framework.Input.Touch.TouchLocation(tCollection[i].Id, tCollection[i].State, v);
                        }
                    }

                    // Index and collection change together for every published frame.
                    SharedClasses.LoaddedEffects.TCollectionIndex++;
                    SharedClasses.LoaddedEffects.TCollection = new Microsoft.Xna.Framework.Input.Touch.TouchCollection(tl);

                    // After the last frame, either the idle run starts, with an all -1 hold list
                    // where every entry but the last costs one drawn frame, or HoldIndex jumps
                    // past the list so the next step finishes.
                    if (IndexTouch == Touches.Length - 1)
                    {
                        IndexTouch++;
                        if (Wait1SecAfterBeforeAfter)
                        {
                            Wait1SecAfterBeforeAfterFinished = true;
                            HoldTimes = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
                            HoldIndex = 0;
                        }
                        else HoldIndex = HoldTimes.Length;

                    }
                }

                else
                {
                    // Runs once, because setting IsMacroFinished makes later updates return before
                    // reaching here.
                    SharedClasses.LoaddedEffects.TCollection = new Microsoft.Xna.Framework.Input.Touch.TouchCollection();
                    SharedClasses.LoaddedEffects.IsMacroPlaying = false; SharedClasses.PlatformSpec.IsDemo = false;
                    IsMacroFinished = true;
                    // Only a natural end shows the finish message and calls CleanCompAction; after
                    // a cancel, the handler is detached instead. MacroFinished is raised in both
                    // cases.
                    if (!CancelClicked)
                    {
                        SharedClasses.PlatformSpec.ShowMessageDialog("", SharedClasses.Strings.GetString("HelpMacroFinishMessage"), 2);
                        if (CleanCompAction != null) CleanCompAction();
                    }
                    else CancelButton.Clicked -= CancelButton_Clicked;
                    if (MacroFinished != null) MacroFinished(this, null);
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Allows the next Update to publish one demo step.
            IsDrawFinished = true;
            SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState);
            // Covers the whole screen with the prepared background, stretched from its texture
            // size to MaskRect.
            SBatch.Draw(Rt2dBgClip, MaskRect, Color.White);
            SBatch.End();

            base.Draw(gameTime);
        }

        void DrawCorners()
        {
            Color color = Color.Red;
            Vector2 v = new Vector2(Rectf.X, Rectf.Height) * SharedClasses.PlatformSpec.Scale;
            Vector2 v2 = new Vector2(Rectf.X + Rectf.Width, Rectf.Y) * SharedClasses.PlatformSpec.Scale;
            Vector2 v3 = new Vector2(Rectf.Width, Rectf.Y) * SharedClasses.PlatformSpec.Scale;
            Vector2 v4 = new Vector2(Rectf.X, Rectf.Y + Rectf.Height) * SharedClasses.PlatformSpec.Scale;
            SBatch.Draw(Text2dPoint, Vector2.Zero, null, color, 0, Vector2.Zero, v, SpriteEffects.None, 0);
            SBatch.Draw(Text2dPoint, v2, null, color, 0, Vector2.Zero, v, SpriteEffects.None, 0);

            SBatch.Draw(Text2dPoint, Vector2.Zero, null, color, 0, Vector2.Zero, v3, SpriteEffects.None, 0);
            SBatch.Draw(Text2dPoint, v4, null, color, 0, Vector2.Zero, v3, SpriteEffects.None, 0);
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
        /// Disables and hides the component and removes it from Game.Components before disposing
        /// its textures. It also clears IsAddDemoScale and IsDemo.
        /// </summary>
        public void Unload()
        {
            this.Enabled = false; this.Visible = false;
            SharedClasses.PlatformSpec.IsAddDemoScale = false;
            SharedClasses.PlatformSpec.IsDemo = false;
            Game.Components.Remove(this);
            FAnimationForFade.Unload();
            Text2dPoint.Dispose(); Text2dPoint = null;
            Rt2dBgClip.Dispose(); Rt2dBgClip = null;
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
