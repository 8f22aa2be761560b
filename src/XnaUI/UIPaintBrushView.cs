/*
 * Shows a source texture with an editable paint layer on top, full screen, and turns touch input
 * into brush strokes or into pan and pinch-zoom of the view. Single-touch drags are mapped from
 * screen space into paint-layer space and forwarded to the selected brush. The brush calls back
 * with stroke dabs, which are queued and rendered into a preserve-contents render target during
 * the next Draw. The source and the paint layer are then composited into a control-sized render
 * target that Draw blits to the screen. Most changes only set a dirty flag, so the composite is
 * rebuilt once per Draw. LoadContent must run before Update or Draw, because it creates the render
 * targets, child buttons and animations that Unload later releases.
 */
using System.Collections.Generic;
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;

using SharedClasses;
using XNAAnimation;

namespace XnaUI
{
    /// <summary>
    /// Represents the full-screen component. Don't use this as a subcomponent, it's designed to be added directly to the GameComponentCollection.
    /// </summary>
    public class UIPaintBrushView : DrawableGameComponent
    {
        /// <summary>
        /// Last seen value of LoaddedEffects.TCollectionIndex. CheckTouch handles a touch snapshot
        /// only when this shared index changes, so one snapshot is never processed twice. It starts
        /// at -1, so a first index that differs from -1 is handled.
        /// </summary>
        int TCollectionIndex = -1;
        /// <summary>
        /// Dirty flag set by input, stroke and edit methods. Draw consumes it by calling
        /// UpdateLayout once and then clearing it.
        /// </summary>
        public bool IsUpdateLayoutInDraw { get; private set; }
        public bool IsDisposing { get; private set; }
        /// <summary>
        /// While true, Update skips CheckTouch. Setting it to true also drops the current capture,
        /// so the cursor disappears and the next touch has to start inside ItemsRectf again.
        /// </summary>
        public bool IsDontTouch {
            get { 
                return _IsDontTouch;
            }
            set { 
                _IsDontTouch = value;
                if (_IsDontTouch) {
                    IsTouchCaptured = false;
                }
            }
        }
        public bool IsTex2dPaintChanged { get; private set; }
        public bool IsTex2dPaintChangedForManuallyUpdate { get; set; }
        public bool IsTouchCaptured { get; private set; }
        /// <summary>
        /// Screen rectangle in device pixels. The constructor and ReSize multiply the given
        /// rectangle by PlatformSpec.Scale, and GetRectf divides it back.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        /// <summary>
        /// Rectf inset by Padding. A stroke must start inside it, and CheckDrawableArea keeps the
        /// image within its width and height.
        /// </summary>
        public Rectanglef ItemsRectf { get; private set;}
        /// <summary>
        /// Scale at which the image width, or height, exactly fills Rectf. CheckDrawableArea
        /// compares SpriteScale with these to pick the clamping rule for each axis.
        /// </summary>
        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }
        /// <summary>
        /// Multiplier from the latest pinch event. It is forced to 1 when the pinch would push
        /// SpriteScale past its limits.
        /// </summary>
        public float ScaleFactor { get; private set; }
        /// <summary>
        /// Screen pixels per source-image pixel. Touch offsets are divided by it to get image
        /// coordinates.
        /// </summary>
        public float SpriteScale { get; private set; }
        /// <summary>
        /// Progress value of the fade effect. The open animation runs it from 1 to 0 and the close
        /// animation from 0 to 1; FAnimationForFade_Finished reads it to tell the two apart.
        /// </summary>
        float Fade = 1;
        /// <summary>
        /// Size of the paint layer relative to the source image, used when LoadContent sizes the
        /// render targets. Brush coordinates are multiplied by it, and the layer is drawn at
        /// SpriteScale / PaintScale. Example: a 1000 px image with PaintScale 0.5 gives a 500 px
        /// layer; image x 400 becomes 200, and drawing at twice the sprite scale makes both cover
        /// the same screen width.
        /// </summary>
        public float PaintScale = 1;
        public bool IsBeforeAfterSupported = true;
        /// <summary>
        /// Move (not MoveLayer) sends single touches to pan handling in CheckTouch instead of to
        /// the brush. The paint modes also decide whether the brush cursor is drawn.
        /// </summary>
        PaintModes PaintMode = PaintModes.Paint;
        bool IsPaintModeMove { get {
                return PaintMode == PaintModes.Move || PaintMode == PaintModes.MoveLayer;
            }
        }
        bool IsPaintModePaint { get {
                return PaintMode == PaintModes.Paint || PaintMode == PaintModes.PaintMore || PaintMode == PaintModes.Eraser;
            }
        }
        /// <summary>
        /// Receives image-space drag events and calls back through its DrawingFunc with dabs to
        /// render.
        /// </summary>
        UIPaintBrush SelectedBrush;
        SpriteBatch SBatch;
        UIButtonView BtnBeforeAfter;
        /// <summary>
        /// Number of button slots, counted from the right edge, where the Clear button sits. 1 puts
        /// it at the right edge and 2 one slot further left. Read in LoadContent only.
        /// </summary>
        public float ClearButtonIndex = 1;
        UIButtonView BtnClear;
        /// <summary>
        /// Control-sized composite of the source, the paint and the cursor. UpdateLayout rebuilds
        /// it, Draw blits it, and GetColorFromCanvas reads pixels from it.
        /// </summary>
        RenderTarget2D RT2dControl;
        /// <summary>
        /// Eraser mask: cleared to white, then stamped with black-tinted dabs before it masks the
        /// paint layer.
        /// </summary>
        RenderTarget2D RT2dEraser;
        /// <summary>
        /// Paint layer that holds every stroke, at PaintScale size. PreserveContents keeps its
        /// pixels when other targets are bound, so strokes can be added over many frames.
        /// </summary>
        public RenderTarget2D RT2dPaintBackup;
        /// <summary>
        /// Scratch copy of the paint layer. It serves as the source whenever the layer is rewritten
        /// through an effect (erase, invert, flip).
        /// </summary>
        RenderTarget2D RT2dPaintBackupForEraser;

        /// <summary>
        /// Optional starting paint. If it is set before LoadContent, it is copied into the paint
        /// layer there and then disposed and nulled.
        /// </summary>
        public Texture2D Text2DPaint;
        /// <summary>
        /// Source image drawn under the paint. SaveResult bakes the paint into it, which requires
        /// it to actually be a RenderTarget2D.
        /// </summary>
        public Texture2D Text2DResult;
        Texture2D Text2DFade;
        Texture2D Text2DPoint;
        Effect EffMask;
        Effect EffBrush;
        Effect EffFade;
        Effect EffInvert;
        private bool _IsDontTouch;

        /// <summary>
        /// When true, Unload also disposes Text2DResult, so set it only when this view is the last
        /// user of the source.
        /// </summary>
        public bool IsDisposeSourceAfterUnload;
        /// <summary>
        /// Set by any non-eraser drag. DragCompleted shows the before/after button only when this
        /// and IsBeforeAfterSupported are both true, and Clear resets it.
        /// </summary>
        public bool IsBeforeAfterVisible;
        public bool IsShowBrushCursor;
        public bool IsShowBrushSize;
        public bool IsShowBrushSizeValue;
        /// <summary>
        /// Cached Rectf.Location. Draw places RT2dControl here, and touch positions are made
        /// control-relative by subtracting it.
        /// </summary>
        Vector2 Rectf_Location = Vector2.Zero;
        Vector2 ItemsRectf_Location = Vector2.Zero;
        public Margin Padding;

        /// <summary>
        /// Transform built by ComponentAnimation. BeginSBatch applies it while IsComponentAnimation
        /// is true.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;
        /// <summary>
        /// Read in LoadContent: when true, the view starts with FadeOpenAnimation.
        /// </summary>
        public bool IsInitWithFadeAnimation;
        public Color ControlBgColor;
        public Color BgColor;

        /// <summary>
        /// Latest processed touch snapshot. GetColorFromCanvas and DragCompleted read its first
        /// entry.
        /// </summary>
        TouchCollection TCollection = new TouchCollection();
        /// <summary>
        /// Primary touch of the current snapshot. Its position drives brush coordinates and the
        /// cursor drawn by UpdateLayout.
        /// </summary>
        TouchLocation TouchLoc;
        TouchLocation PrevLoc;

        /// <summary>
        /// Fit-to-rectangle scale from UpdateImageScale and the lower pinch limit. MaxScale
        /// multiplies it to give the upper limit; for example, MinScale 0.5 with MaxScale 4 allows
        /// SpriteScale up to 2.
        /// </summary>
        public float MinScale;
        public float MaxScale;
        public float FadeAnimDuralation;
        public float BrushFlow;

        /// <summary>
        /// Source image size captured in LoadContent. ReSize reuses it to recompute the fit.
        /// </summary>
        Sizef PaintSize;
        Vector2 SpritePos = Vector2.Zero;
        /// <summary>
        /// Stroke dabs queued by DrawBrush(List) or DrawEraserBrush(List). They are rendered and
        /// cleared during the next Draw.
        /// </summary>
        List<DPoint> Points = new List<DPoint>();

        /// <summary>
        /// When true, Update does not read touches. The caller then drives strokes through the
        /// public DragStarted, Drag and DragCompleted overloads.
        /// </summary>
        public bool IsManuallyUpdate;
        /// <summary>
        /// Animates X, Y, Width and Height in unscaled units. Update passes each step to the
        /// non-animated ReSize.
        /// </summary>
        Vector4Animation V4AnimationForResize;
        Vector2Animation TransformAnimationComp;
        FloatAnimation ScaleAnimationComp;
        FloatAnimation FAnimationForFade;

        /// <summary>
        /// Actions to take when the component animation started by SetMatrixAnimation ends: hide
        /// the view, or unload it.
        /// </summary>
        bool IsHide = false;
        bool IsDispose = false;
        /// <summary>
        /// Becomes true as soon as more than one touch is seen and is cleared only when no touches
        /// remain. While it is true, drags are not forwarded, so lifting one finger after a pinch
        /// does not paint.
        /// </summary>
        bool IsMultiTouchStarted = false;
        /// <summary>
        /// Set on first contact when SmallMoveForDragStarted is true. The brush start then waits
        /// for the first movement or the release, so a second finger that arrives first prevents
        /// the stroke.
        /// </summary>
        bool SmallMove = false;
        bool SmallMoveForDragStarted = true;

        string StringLczBrushSize;
        string StringLczHardness;
        string StringLczAlpha;

        /// <summary>
        /// Text last built for the brush-value banner. Font metrics are recomputed only when it
        /// changes.
        /// </summary>
        string DrawValues;
        SpriteFont FontS;
        SpriteFont FontB;
        Vector2 FullTextSize;
        float TextScale;
        Vector2 TextSize;
        Vector2 TextSizeOrigin;

        Effect EffCircleOutline;
        /// <summary>
        /// Brush footprint in image pixels from CreateBrushCursor. It is multiplied by SpriteScale
        /// for screen drawing.
        /// </summary>
        Sizef BrushCursorSize;
        /// <summary>
        /// Raised by callers when the brush size changes. CheckTouch rebuilds the cursor size on
        /// the next single-touch event, and CreateBrushCursor clears the flag.
        /// </summary>
        public bool IsBrushSizeChanged;
        /// <summary>
        /// Set by UpdatePaintBrush. Eraser strokes never make the before/after button visible.
        /// </summary>
        bool IsEraserBrush;

        /// <summary>
        /// Only stores settings and hooks the brush's DrawingFunc to DrawBrush; GPU resources are
        /// created later, in LoadContent. The rectangle is given in unscaled units.
        /// </summary>
        public UIPaintBrushView(Game game, ref Texture2D text2DSource, UIPaintBrush paintBrush, Rectanglef rect)
            : base(game)
        {
            Rectf = rect.Scale(PlatformSpec.Scale);
            Text2DResult = text2DSource;
            SelectedBrush = paintBrush;
            SelectedBrush.DrawingFunc = DrawBrush;
            SelectedBrush.SetPaintMode(PaintModes.Paint);
            IsShowBrushCursor = paintBrush.IsShowBrushCursor;
            if (IsShowBrushCursor) {
                CreateBrushCursor();
            }
        }

        /// <summary>
        /// Switches brushes at run time and routes the new brush's output either to paint rendering
        /// or to eraser masking. The cursor size is recomputed when the brush shows a cursor.
        /// </summary>
        public void UpdatePaintBrush(UIPaintBrush paintBrush, bool isEraser = false) {
            IsEraserBrush = isEraser;
            SelectedBrush = paintBrush;
            if (isEraser) { 
                SelectedBrush.DrawingFunc = DrawEraserBrush;
            } else {
                SelectedBrush.DrawingFunc = DrawBrush;
            }
            IsShowBrushCursor = SelectedBrush.IsShowBrushCursor;
            if (IsShowBrushCursor) {
                CreateBrushCursor();
            }
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Order matters here. The SpriteBatch must come from Game.Services, so one has to be
        /// registered there. Rectf and ItemsRectf must exist before the buttons are placed. The
        /// paint targets must exist before they are filled. UpdateImageScale must run before
        /// UpdateLayout, which reads SpritePos and SpriteScale.
        /// </summary>
        protected override void LoadContent() { 
            StringLczBrushSize = Strings.GetString("Brush Size");
            StringLczHardness = Strings.GetString("Hardness");
            StringLczAlpha = Strings.GetString("Opacity");

            FontS = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight);
            FontB = LoaddedEffects.GetFont(PlatformSpec.OnScreenTextHeight * 2);

            EffCircleOutline = LoaddedEffects.CircleOutline;
            // Zoom and Color are set once here; Thickness and Alpha are set each time the outline
            // is drawn.
            EffCircleOutline.Parameters[ "Zoom"].SetValue(1f);
            EffCircleOutline.Parameters[ "Color"].SetValue(new Vector3(1f, 1f, 1f));

            SBatch = (SpriteBatch)(Game.Services.GetService(typeof(SpriteBatch)));


        // Example: Rectf 0,0,800,600 with Padding 10 on every side gives 10,10,780,580.
        ItemsRectf = new Rectanglef(
            Padding.Left + Rectf.X,
            Padding.Top + Rectf.Y,
            Rectf.Width - (Padding.Left + Padding.Right),
            Rectf.Height - (Padding.Top + Padding.Bottom)
        );

            // Center of Rectf in screen pixels. The brush preview and the value banner are centred
            // here. It is assigned only in LoadContent.
            Center = new Vector2(Rectf.X + (Rectf.Width / 2), Rectf.Y + (Rectf.Height / 2));
            RT2dControl = XnaHelper.CreateRenderTarget (GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            Rectanglef mvRectf = GetRectf();
            // Top-right corner of the unscaled rectangle, inset by ItemsMargin from the top and
            // right.
            Rectanglef beforeAfterButtonRectf = new Rectanglef (
                                            mvRectf.X + mvRectf.Width - (PlatformSpec.BeforeAfterButtonSize + PlatformSpec.ItemsMargin), 
                                            mvRectf.Y + (PlatformSpec.ItemsMargin), 
                                            PlatformSpec.BeforeAfterButtonSize, 
                                            PlatformSpec.BeforeAfterButtonSize);

            BtnBeforeAfter = new UIButtonView(Game, beforeAfterButtonRectf, SwitchModes.Push, "Content/ComponentIcons/BeforeAfter.png", null, ButtonContentModes.IconCenter, "") {
                CornerRadius = 1,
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
            // Starts hidden and disabled. DragCompleted reveals it only after a painting stroke.
            BtnBeforeAfter.Enabled = false;
            BtnBeforeAfter.Visible = false;

            // While the button is held, only the source is shown (UpdateResultBeforeAfterLayout).
            // Releasing it sets the dirty flag, so the next Draw restores the composite.
            BtnBeforeAfter.TouchCaptureStarted += BtnBeforeAfter_TouchCaptureStarted;
            BtnBeforeAfter.TouchCaptureFinished += BtnBeforeAfter_TouchCaptureFinished;
            // In XNA, components with higher DrawOrder draw later, so these buttons draw after
            // components with lower values.
            BtnBeforeAfter.DrawOrder = 200;

            // Bottom row; each ClearButtonIndex step moves the button left by one button plus one
            // margin. Example: width 320, size 40, margin 10: index 1 gives X + 270 and index 2
            // gives X + 220.
            Rectanglef clearButtonRectf = new Rectanglef (
                                              mvRectf.X + mvRectf.Width - (ClearButtonIndex * PlatformSpec.BeforeAfterButtonSize + ClearButtonIndex * PlatformSpec.ItemsMargin), 
                                              mvRectf.Y + mvRectf.Height - PlatformSpec.BeforeAfterButtonSize - PlatformSpec.ItemsMargin, 
                                              PlatformSpec.BeforeAfterButtonSize, 
                                              PlatformSpec.BeforeAfterButtonSize);

            BtnClear = new UIButtonView(Game, clearButtonRectf, SwitchModes.Push, "Content/ComponentIcons/Reset.png", null, ButtonContentModes.IconCenter, "") {
                BlockMultiTouchDuralation = 0.2f,
                CornerRadius = 1,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = Color.White,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };

            BtnClear.Initialize();
            Game.Components.Add(BtnClear);
            BtnClear.Clicked += BtnClear_Clicked;
            BtnClear.DrawOrder = 201;


            // The paint targets are PaintScale times the source size, and Convert.ToInt32 rounds
            // to the nearest integer, with ties going to even. Example: 1001 × 0.5 = 500.5, which
            // becomes 500.
            PaintSize = new Sizef((float)Text2DResult.Width, (float)Text2DResult.Height);
            Sizef paintSize = new Sizef(PaintSize.Width * PaintScale, PaintSize.Height * PaintScale);
            RT2dEraser = XnaHelper.CreateRenderTarget (GraphicsDevice, Convert.ToInt32(paintSize.Width), Convert.ToInt32(paintSize.Height));
            RT2dPaintBackup = XnaHelper.CreateRenderTarget (GraphicsDevice, Convert.ToInt32(paintSize.Width), Convert.ToInt32(paintSize.Height), RenderTargetUsage.PreserveContents);
            RT2dPaintBackupForEraser = XnaHelper.CreateRenderTarget (GraphicsDevice, Convert.ToInt32(paintSize.Width), Convert.ToInt32(paintSize.Height), RenderTargetUsage.PreserveContents);

            // 1×1 textures that are stretched at draw time into rectangles and cursor quads; the
            // effects give them their final look.
            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DPoint.SetData(new[] { -1 });

            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DFade.SetData(new[] { 0 });

            // Existing paint is laid over BgColor in the paint layer and then disposed, so callers
            // must not use Text2DPoint's sibling Text2DPaint afterwards. The clear button animates
            // in because there is already something to clear.
            if (Text2DPaint != null)
            {
                GraphicsDevice.SetRenderTarget(RT2dPaintBackup);
                GraphicsDevice.Clear(BgColor);
                SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null);
                SBatch.Draw(Text2DPaint, new Rectangle(0, 0, Text2DResult.Width, Text2DResult.Height), Color.White);
                SBatch.End();
                GraphicsDevice.SetRenderTarget(null);
                Text2DPaint.Dispose();
                Text2DPaint = null;


                BtnClear.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut, 0, 1f, new Vector2(0, BtnClear.Rectf.Y), Vector2.Zero, 1.3f, 0, false, false);


            } else {
                // With no starting paint the layer is just BgColor, and the clear button stays
                // hidden until the first stroke completes.
                GraphicsDevice.SetRenderTarget(RT2dPaintBackup);
                GraphicsDevice.Clear(BgColor);
                GraphicsDevice.SetRenderTarget(null);
                BtnClear.Visible = false;
                BtnClear.Enabled = false;
            }


            EffMask = LoaddedEffects.PaintMask;
            EffBrush = LoaddedEffects.Brush;
            EffInvert = LoaddedEffects.Invert;
            EffFade = LoaddedEffects.TransitionFadeCircle;
            // FuzzyAmount is fixed here; Progress and TextureTransform are set in each Draw while
            // fading.
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
            // Resets the zoom to fit and centres the image. The fade and resize animations are
            // created here because Update reads both on every frame.
            UpdateImageScale(PaintSize, Rectf);
            FAnimationForFade = new FloatAnimation();
            FAnimationForFade.Finished += FAnimationForFade_Finished;
            V4AnimationForResize = new Vector4Animation();

            UpdateLayout();

            if (IsInitWithFadeAnimation) {
                FadeOpenAnimation();
            }

            base.LoadContent();


        }

        /// <summary>
        /// Shows or hides the clear button and turns its input on or off to match.
        /// </summary>
        public void BtnClearVisible(bool isVisible) {
            BtnClear.Enabled = isVisible;
            BtnClear.Visible = isVisible;
        }

        /// <summary>
        /// Clearing to transparent removes all paint, so the source shows through unchanged.
        /// </summary>
        void BtnClear_Clicked(object sender, EventArgs e) {
            Clear(Color.Transparent);
        }

        /// <summary>
        /// The rectangle is in unscaled units. The immediate path recreates RT2dControl at the new
        /// size and recomputes the fit, which resets zoom and pan. The animated path only starts an
        /// animation from the current rectangle; Update then calls the immediate path on every
        /// frame, rebuilding the target each time.
        /// </summary>
        public void ReSize(Rectanglef rectf, bool animated = false) {
            if (!animated) {
                Rectf = rectf.Scale(PlatformSpec.Scale);
                ItemsRectf = new Rectanglef(
                    Padding.Left + Rectf.X,
                    Padding.Top + Rectf.Y,
                    Rectf.Width - (Padding.Left + Padding.Right),
                    Rectf.Height - (Padding.Top + Padding.Bottom)
                );

                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;
                UpdateImageScale(PaintSize, Rectf);
                UpdateLayout();
            } else {
                Rectanglef fr = GetRectf();
                V4AnimationForResize.Init(new Vector4(fr.X, fr.Y, fr.Width, fr.Height), new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height), Linear.EaseNone, 0.5f, false, false, 0);
            }
        }


        /// <summary>
        /// Runs Fade from 1 to 0. When it ends, Fade is at or below 0.5, so the finish handler
        /// leaves the view alive.
        /// </summary>
        public void FadeOpenAnimation() {
            Visible = true;
            Enabled = true;
            FAnimationForFade.Init(1, 0, Linear.EaseNone, FadeAnimDuralation, false, false, 0);
        }

        /// <summary>
        /// IsDisposing stops touch handling and resizing in Update. The buttons are unloaded at
        /// once, and when Fade reaches 1 the finish handler unloads this view.
        /// </summary>
        public void FadeCloseAnimation() {
            Enabled = true;
            IsDisposing = true;
            BtnBeforeAfter.Visible = false;
            BtnBeforeAfter.Enabled = false;
            BtnClear.Visible = false;
            BtnClear.Enabled = false;
            BtnBeforeAfter.Unload();
            BtnClear.Unload();
            FAnimationForFade.Init(0, 1, Linear.EaseNone, FadeAnimDuralation, false, false, 0);
        }

        void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            // Above 0.5 means a close animation finished; after an open animation Fade ends near 0
            // and this branch is skipped.
            if (Fade > 0.5f) {
                Visible = false;
                Enabled = false;
                Unload();
            }
        }


        public Rectanglef GetRectf() { //Vyrati originalne rectf. Metoda je potrebna napr. pre aniamcie velkosti.
            return new Rectanglef(
                Rectf.X / PlatformSpec.Scale,
                Rectf.Y / PlatformSpec.Scale,
                Rectf.Width / PlatformSpec.Scale,
                Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Displayed image rectangle in screen pixels, relative to the control origin, because
        /// SpritePos is control-relative.
        /// </summary>
        public Rectanglef GetSpriteRectf() {
            return new Rectanglef(
                SpritePos.X,
                SpritePos.Y,
                Text2DResult.Width * SpriteScale,
                Text2DResult.Height * SpriteScale);
        }

        /// <summary>
        /// Ignored once the view is disposing. sFrom and sTo animate the scale, and tFrom and tTo
        /// the translation. isDispose unloads the buttons now and the view when the animation ends;
        /// isHide hides the buttons now and the view at the end. New animation objects are created
        /// on each call.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false) {
            if (IsDisposing) {
                return;
            }
            if (isDispose) {
                IsDisposing = true;
            }
            Enabled = true;
            Visible = true;
            
            if (isDispose) {
                BtnBeforeAfter.Unload();
                BtnClear.Unload();

            } else
            if (isHide) {
                BtnClear.Visible = false;
                BtnClear.Enabled = false;
                BtnBeforeAfter.Visible = false;
                BtnBeforeAfter.Enabled = false;
            }
            TransformAnimationComp = new Vector2Animation();
            ScaleAnimationComp = new FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;
            IsComponentAnimation = true;
            ScaleAnimationComp.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimationComp.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }


        /// <summary>
        /// Scales around the top-centre of Rectf and then offsets by the animated translation.
        /// Example: Rectf 0,0,800,600 at scale 0.5 maps the point (800,100) to (600,50). A scale of
        /// 0, which also occurs when the scale animation is not running, gives a pure translation.
        /// Only the translation animation decides when the whole animation ends.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime) {
            if (TransformAnimationComp.IsAnimation) {

                float scale = 0;
                if (ScaleAnimationComp.IsAnimation) {
                    scale = ScaleAnimationComp.Update(gameTime);
                }

        if (scale != 0) {
            Vector2 transform = TransformAnimationComp.Update(gameTime);
            MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
                Matrix.CreateScale(new Vector3(scale, scale, 1)) *
                Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) *
                Matrix.CreateTranslation(new Vector3(transform.X, transform.Y, 0));
        } else {
            MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimationComp.Update(gameTime), 1));
        }
            } else {
                // Animation over: drop the matrix and carry out the hide or dispose requested by
                // SetMatrixAnimation.
                IsComponentAnimation = false;

                if (IsHide) {
                    Enabled = false;
                    Visible = false;
                }
                if (IsDispose) {
                    Unload();
                }
            }
        }


        /// <summary>
        /// Component and fade animations keep running while disposing, so closing animations can
        /// finish. Resizing and touch input stop once IsDisposing is set.
        /// </summary>
        public override void Update(GameTime gameTime) {
            if (IsComponentAnimation) {
                ComponentAnimation(gameTime);
            }
            if (FAnimationForFade.IsAnimation) {
                Fade = FAnimationForFade.Update(gameTime);
            }

            if (IsDisposing) {
                return;
            }

            if (V4AnimationForResize.IsAnimation) {
                Vector4 v4 = V4AnimationForResize.Update(gameTime);
                ReSize(new Rectanglef(v4.X, v4.Y, v4.Z, v4.W), false);
            }

            if (!IsManuallyUpdate && !IsDontTouch) {
                CheckTouch();
            }
            base.Update(gameTime);


        }

        /// <summary>
        /// Consumes each new shared touch snapshot once. Move mode and multi-touch go to
        /// HandleInput; other single touches become brush start, drag and complete events.
        /// </summary>
        void CheckTouch() {
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex) {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            } else {
                return;
            }
            TCollection = LoaddedEffects.TCollection;

            if (TCollection.Count == 0) {
                IsMultiTouchStarted = false;
            } else
            if (TCollection.Count > 1) {
                //Donpracuje v dalsom cykle
                IsMultiTouchStarted = true;
            }

            // Continue only when there are touches, neither child button holds capture, and this
            // view either already holds capture or the first touch is inside ItemsRectf. A stroke
            // begun inside can therefore continue outside.
            if (TCollection.Count > 0 && !BtnBeforeAfter.IsTouchCaptured && !BtnClear.IsTouchCaptured && (IsTouchCaptured || ItemsRectf.Contains(TCollection[0].Position))) {
            }
            else {
                return;
            }

            if (PaintMode == PaintModes.Move || TCollection.Count > 1) {
                HandleInput();

            } else {


                // Refresh the cursor size before the stroke uses it.
                if (IsShowBrushCursor && IsBrushSizeChanged) {
                    CreateBrushCursor();
                }
                TouchLoc = TCollection[0];

                PrevLoc = new TouchLocation();
                // isPrevLocationValid is true when TryGetPreviousLocation fails, meaning the first
                // report of a new contact. isDrag needs a previous location, an existing capture,
                // and a previous state of Moved or Pressed.
                bool isPrevLocationValid = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
                bool isDrag = ((!isPrevLocationValid) && (IsTouchCaptured && (PrevLoc.State == TouchLocationState.Moved || PrevLoc.State == TouchLocationState.Pressed)));
                bool isDragCompleted = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;

                // New contact: take capture. With SmallMoveForDragStarted, which defaults to true,
                // the brush start is deferred.
                if ((isPrevLocationValid)) {
                    IsTouchCaptured = true;
                    if (SmallMoveForDragStarted) 
                        SmallMove = true;
                    else
                        DragStarted();
                }

                // The first movement after a deferred start calls DragStarted at the current
                // position, not the press position; later movements call Drag. Unchanged positions
                // and multi-touch are ignored.
                if ((isDrag) && !IsMultiTouchStarted && PrevLoc.Position != TouchLoc.Position) {
                    if (SmallMoveForDragStarted && SmallMove) {
                        SmallMove = false;
                        DragStarted();
                    } else {
                        Drag();
                    }
                }

                // A tap with no movement still produces a start, so a single dab can be painted.
                // Drag then runs at the release point unless multi-touch began, and DragCompleted
                // always follows.
                if (isDragCompleted)  {
                    if (SmallMove && SmallMoveForDragStarted && !IsMultiTouchStarted) {
                        SmallMove = false;
                        DragStarted();
                    } else if (!IsMultiTouchStarted) {
                        Drag();
                    }
                    
                    DragCompleted();
                }
            }
        }

        /// <summary>
        /// Counts the touches in Moved state. Two moving touches with history make a pinch from the
        /// first two entries; one makes a free drag from the first entry's delta.
        /// </summary>
        void HandleInput() {
            TouchCollection tc = LoaddedEffects.TCollection;
            TouchLocation touchLocation1Previous;
            TouchLocation touchLocation2Previous;
            Vector2 p1 = Vector2.Zero;
            Vector2 p2 = Vector2.Zero;
            Vector2 delta1 = Vector2.Zero;
            Vector2 delta2 = Vector2.Zero;
            bool isGesture = false;
            GestureType gestureType = GestureType.None;
            int movedCount = 0;

            for (int i = 0; i < tc.Count; i++) {
                if (tc[i].State == TouchLocationState.Moved) {
                    movedCount++;
                }
            }

            if (movedCount == 2) {
                bool isPrevious1 = tc[0].TryGetPreviousLocation(out touchLocation1Previous);
                bool isPrevious2 = tc[1].TryGetPreviousLocation(out touchLocation2Previous);
                if (isPrevious1 & isPrevious2) {
                    p1 = tc[0].Position;
                    p2 = tc[1].Position;
                    delta1 = (p1 - touchLocation1Previous.Position);
                    delta2 = (p2 - touchLocation2Previous.Position);
                    isGesture = true;
                    gestureType = GestureType.Pinch;
                }
            } else if (movedCount == 1) {
                if (tc[0].TryGetPreviousLocation(out touchLocation1Previous)) {
                    p1 = tc[0].Position;
                    delta1 = (p1 - touchLocation1Previous.Position);
                    isGesture = true;
                    gestureType = GestureType.FreeDrag;
                }
            }

            if (isGesture) {
                switch (gestureType) {
                case GestureType.FreeDrag:
                    if (PaintMode == PaintModes.Move && !IsMultiTouchStarted) {
                        SpritePos += delta1;
                    }
                    break;
                case GestureType.Pinch:
                    // Moves touch positions into control space to match SpritePos.
                    Vector2 ppos = new Vector2(-Rectf.X, -Rectf.Y);

                    ScaleFactor = PinchZoom.GetScaleFactor(p1 + ppos, p2 + ppos, delta1, delta2);
                    // Example: MinScale 0.5, MaxScale 4, SpriteScale 1.8 and factor 1.25 give
                    // 2.25, above the limit of 2. SpriteScale is set to 2 and the factor to 1, so
                    // the multiply below leaves it at 2.
                    if (SpriteScale * ScaleFactor < MinScale) {
                        SpriteScale = MinScale;
                        ScaleFactor = 1;
                    } else if (SpriteScale * ScaleFactor > MinScale * MaxScale) {
                        SpriteScale = MinScale * MaxScale;
                        ScaleFactor = 1;
                    }

                    // The translation delta is computed from the factor after clamping, and the
                    // scale is applied before the position moves.
                    Vector2 pinchDelta = PinchZoom.GetTranslationDelta(p1 + ppos, p2 + ppos, delta1, delta2, SpritePos, ScaleFactor);
                    SpriteScale = SpriteScale * ScaleFactor;

                    SpritePos += pinchDelta;
                    break;
                }
                // Re-clamp the position after any gesture and request a redraw.
                CheckDrawableArea();
            }
        }

        /// <summary>
        /// Clamps each axis separately. If the image is no larger than the fill scale, it is kept
        /// inside: left edge at or above 0 and right edge within the width. If it is larger, it
        /// must cover: left edge at or below 0 and right edge at or beyond the width. Example:
        /// width 780, image 1000 px at scale 1, X = -300 gives a right edge of 700, so X moves by
        /// 80 to -220.
        /// </summary>
        private void CheckDrawableArea() {
            float x2 = SpritePos.X + Text2DResult.Width * SpriteScale;
            if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth) {
                SpritePos.X = 0;
            } else
                if (x2 > ItemsRectf.Width && SpriteScale <= FullScreenScaleWidth) {
                SpritePos.X += ((float)ItemsRectf.Width - x2);
            } else
                    if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth) {
                SpritePos.X = 0;
            } else
                        if (x2 < ItemsRectf.Width && SpriteScale > FullScreenScaleWidth) {
                SpritePos.X += ((float)ItemsRectf.Width - x2);
            }

            float y2 = SpritePos.Y + Text2DResult.Height * SpriteScale;
            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight) {
                SpritePos.Y = 0;
            } else
                            if (y2 > ItemsRectf.Height && SpriteScale <= FullScreenScaleHeight) {
                SpritePos.Y += ((float)ItemsRectf.Height - y2);
            } else
                            if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight) {
                SpritePos.Y = 0;
            } else
                            if (y2 < ItemsRectf.Height && SpriteScale > FullScreenScaleHeight) {
                SpritePos.Y += ((float)ItemsRectf.Height - y2);
            }
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Fits the image inside the rectangle, centres it and resets the zoom. Example: an 800×600
        /// rectangle with a 1600×800 image gives ratios 0.5 and 0.75, so MinScale is 0.5, the
        /// scaled size is 800×400 and SpritePos is (0,100).
        /// </summary>
        private void UpdateImageScale(Sizef imageSize, Rectanglef rectf) {
            float paintBitmapWidth = imageSize.Width;
            float paintBitmapHeight = imageSize.Height;

            float rectfWidth = rectf.Width;
            float rectfHeight = rectf.Height;

            MinScale = 0;
            MinScale = Math.Min((float)rectfWidth / paintBitmapWidth, (float)rectfHeight / paintBitmapHeight);
            FullScreenScaleWidth = (float)rectfWidth / paintBitmapWidth;
            FullScreenScaleHeight = (float)rectfHeight / paintBitmapHeight;
            FullScreenScaledWidth = MinScale * paintBitmapWidth;
            FullScreenScaledHeight = MinScale * paintBitmapHeight;
            SpriteScale = MinScale; //fit to width screen after load . Later, when user zooms the picture, is set to the desired value.
            SpritePos = new Vector2((rectfWidth - FullScreenScaledWidth) / 2, (rectfHeight - FullScreenScaledHeight) / 2);


        }

        /// <summary>
        /// Reads the composite pixel under the first touch, so TCollection must hold at least one
        /// touch. GetData copies from the GPU, and null is returned when the point falls outside
        /// the target.
        /// </summary>
        public Color? GetColorFromCanvas() {
            Vector2 fp = new Vector2(TCollection[0].Position.X - Rectf_Location.X, TCollection[0].Position.Y - Rectf_Location.Y);
            int x = Convert.ToInt32(fp.X);
            int y = Convert.ToInt32(fp.Y);
            if (x >= 0 && x <= RT2dControl.Width - 1 && y >= 0 && y <= RT2dControl.Height - 1) {
                Rectangle r = new Rectangle(x, y, 1, 1);
                Color[] colors = new Color[1];
                RT2dControl.GetData(0, r, colors, 0, 1);
                return colors[0];
            } else {
                return null;
            }
        }

        /// <summary>
        /// Screen to paint-layer mapping: subtract the control origin and the sprite offset, divide
        /// by SpriteScale, then multiply by PaintScale. Example: SpritePos.X 100, SpriteScale 0.5
        /// and touch x 300 give image x 400, or 200 in the paint layer at PaintScale 0.5. The
        /// buttons stay hidden for the whole stroke.
        /// </summary>
        void DragStarted() {
            
            BtnBeforeAfter.Visible = false;
            BtnBeforeAfter.Enabled = false;
            BtnClear.Visible = false;
            BtnClear.Enabled = false;

            IsTouchCaptured = true;
            Vector2 location = Vector2.Zero;

            location.X = (TouchLoc.Position.X - (Rectf.X + SpritePos.X)) / (SpriteScale);
            location.Y = (TouchLoc.Position.Y - (Rectf.Y + SpritePos.Y)) / (SpriteScale);

            location = location * PaintScale;
            SelectedBrush.DragStarted(location);
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Variant for external input. The position is taken as relative to the displayed image (no
        /// offset is subtracted), multiplied by scale and divided by SpriteScale. Example: 50 × 2 /
        /// 0.5 = 200.
        /// </summary>
        public void DragStarted(Vector2 imageTouchLocation, Vector2 scale) {
            BtnBeforeAfter.Visible = false;
            BtnBeforeAfter.Enabled = false;
            BtnClear.Visible = false;
            BtnClear.Enabled = false;
            IsTouchCaptured = true;
            imageTouchLocation.X = imageTouchLocation.X * scale.X / SpriteScale;
            imageTouchLocation.Y = imageTouchLocation.Y * scale.Y / SpriteScale;
            imageTouchLocation = imageTouchLocation * PaintScale;
            SelectedBrush.DragStarted(imageTouchLocation);
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Uses the same mapping as DragStarted, and does nothing while multi-touch is active.
        /// </summary>
        void Drag() {

            if (!IsMultiTouchStarted) {

                if (!IsEraserBrush) {
                    IsBeforeAfterVisible = true;
                }

                Vector2 location = Vector2.Zero;

                location.X = (TouchLoc.Position.X - (Rectf.X + SpritePos.X)) / (SpriteScale);
                location.Y = (TouchLoc.Position.Y - (Rectf.Y + SpritePos.Y)) / (SpriteScale);

                location = location * PaintScale;
                SelectedBrush.Drag(location);
            }
        }

        /// <summary>
        /// Also takes capture, so the brush cursor is drawn while an external caller drives the
        /// stroke.
        /// </summary>
        public void Drag(Vector2 imageTouchLocation, Vector2 scale) {
            IsTouchCaptured = true;
            if (!IsEraserBrush) {
                IsBeforeAfterVisible = true;
            }
            imageTouchLocation.X = imageTouchLocation.X * scale.X / SpriteScale;
            imageTouchLocation.Y = imageTouchLocation.Y * scale.Y / SpriteScale;
            imageTouchLocation = imageTouchLocation * PaintScale;
            SelectedBrush.Drag(imageTouchLocation);
        }

        /// <summary>
        /// Shows the clear button again, and the before/after button as well when it is supported
        /// and the stroke painted. Capture is released so the cursor disappears at the next layout.
        /// </summary>
        void DragCompleted() {
            BtnClear.Visible = true;
            BtnClear.Enabled = true;

            if (IsBeforeAfterSupported && IsBeforeAfterVisible) {
                BtnBeforeAfter.Visible = true;
                BtnBeforeAfter.Enabled = true;
            }
            IsTouchCaptured = false;

            if (!IsMultiTouchStarted) {
                if (IsTouchCaptured && ItemsRectf.Contains(TCollection[0].Position) ) {
                    ButtonClicked();
                }

                Vector2 location = Vector2.Zero;

                location.X = (TouchLoc.Position.X - (Rectf.X + SpritePos.X)) / (SpriteScale);
                location.Y = (TouchLoc.Position.Y - (Rectf.Y + SpritePos.Y)) / (SpriteScale);

                location = location * PaintScale;
                SelectedBrush.DragCompleted(location);
            }
            IsUpdateLayoutInDraw = true;
        }
		
		/// <summary>
		/// External counterpart; unlike the touch path, it does not show the buttons again.
		/// </summary>
		public void DragCompleted(Vector2 imageTouchLocation, Vector2 scale) {
		IsTouchCaptured = false;

		imageTouchLocation.X = imageTouchLocation.X * scale.X / SpriteScale;
		imageTouchLocation.Y = imageTouchLocation.Y * scale.Y / SpriteScale;
		imageTouchLocation = imageTouchLocation * PaintScale;
        SelectedBrush.DragCompleted(imageTouchLocation);
        IsUpdateLayoutInDraw = true;

		}

        void ButtonClicked() {

        }

        /// <summary>
        /// Replaces the composite with the source alone for as long as the button is held.
        /// </summary>
        void BtnBeforeAfter_TouchCaptureStarted(object sender, EventArgs e)
        {
            UpdateResultBeforeAfterLayout();
        }

        void BtnBeforeAfter_TouchCaptureFinished(object sender, EventArgs e) {
            IsUpdateLayoutInDraw = true;
        }

        public Vector2 Center { get; private set; }
        /// <summary>
        /// Set when the brush queues dabs; Draw renders them on the GPU and clears the flag.
        /// </summary>
        public bool IsDrawBrushInDraw { get; private set; }
        public bool IsDrawEraserBrushInDraw { get; private set; }


        /// <summary>
        /// Skipped while Enabled is false. Queued dabs are rendered into the paint layer before the
        /// layout is rebuilt, so the composite shows them in the same frame.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!Enabled) {
                return;
            }
            if (IsDrawBrushInDraw) {
                IsDrawBrushInDraw = false;
                DrawBrush();
            }

            if (IsDrawEraserBrushInDraw) {
                IsDrawEraserBrushInDraw = false;
                DrawEraserBrush();
            }


            if (IsUpdateLayoutInDraw) {
                IsUpdateLayoutInDraw = false;
                UpdateLayout();
            }

            BeginSBatch();

            // The fade effect applies only while the fade animation is running; otherwise the
            // composite is drawn plainly.
            if (FAnimationForFade.IsAnimation) {

                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
            }
            SBatch.Draw(RT2dControl, Rectf_Location, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);

            SBatch.End();

            // Brush preview size in screen pixels: texture size × brush scale × SpriteScale × Zoom
            // for classic brushes, or × StartScale otherwise. If it is taller than Rectf it is
            // capped keeping the aspect ratio; for example, 2000×1000 against a height of 600
            // becomes 1200×600.
            if (IsShowBrushSize && SelectedBrush.IsShowBrushCursor) { 
                float width = 0;
                float height = 0;
                if (SelectedBrush.IsClassicBrush) {
                    width = SelectedBrush.Text2DBrush.Width * SelectedBrush.GetScale() * SpriteScale * SelectedBrush.Zoom;
                    height = SelectedBrush.Text2DBrush.Height * SelectedBrush.GetScale() * SpriteScale * SelectedBrush.Zoom;
                } else {
                    width = SelectedBrush.Text2DBrush.Width * SelectedBrush.GetScale() * SpriteScale * SelectedBrush.StartScale;
                    height = SelectedBrush.Text2DBrush.Height * SelectedBrush.GetScale() * SpriteScale * SelectedBrush.StartScale;
                }
                // Keeps the size before capping, so the banner reports the real brush size.
                Vector2 cSize = new Vector2(width, height);
                if (height > Rectf.Height) {
                    float ratio = width / height;
                    height = Rectf.Height;
                    width = height * ratio;
                }



                DrawRoundedRectOnCenter(new Vector2 (width, height), 0.3f );


                // Each supported value adds one line and increments vn. Brush size is shown in
                // image pixels (cSize.X / SpriteScale).
                if (IsShowBrushSizeValue) { 
                    float vn = 0;
                    string dvalue = "";
                    string sep = "";
                    if (SelectedBrush.IsSizeAdjustmentSupported) {
                        vn++;
                        dvalue = dvalue + StringLczBrushSize + (cSize.X/SpriteScale).ToString(" 0. px");
                        sep = "\n";
                    } else {
                        sep = "";
                    }

                    if (SelectedBrush.IsHardnessAdjustmentSupported) {
                        vn++;
                        dvalue = dvalue + sep;
                        dvalue = dvalue + StringLczHardness + (SelectedBrush.Hardness*100).ToString(" 0. px");
                        sep = "\n";
                    }

                    if (SelectedBrush.IsBrushAlphaAdjustmentSupported) {
                        vn++;
                        dvalue = dvalue + sep;
                        dvalue = dvalue + StringLczAlpha + (SelectedBrush.GetAlpha()).ToString(" 0. px");
                        sep = "\n";
                    }
                    if (vn > 0) {
                        // Text is measured only when it changes. TextScale makes each line
                        // OnScreenTextHeight tall; for example, two lines measuring 80 high with a
                        // height of 30 give 60 / 80 = 0.75.
                        if (dvalue != DrawValues) {
                            DrawValues = dvalue;
                            FullTextSize = FontS.MeasureString(DrawValues);
                            TextScale = (float)PlatformSpec.OnScreenTextHeight * vn / FullTextSize.Y;
                            TextSize = FullTextSize * TextScale;
                            TextSizeOrigin = FullTextSize / 2;
                        }


                        // Full-width banner across the top of the screen behind the text.
                        DrawRect(Vector2.Zero, new Vector2(PlatformSpec.RealResolution.Width, TextSize.Y));
                        DrawText(FontS, DrawValues, new Vector2(Center.X, 5 * PlatformSpec.Scale), PlatformSpec.OnScreenTextHeight * 2, TextScale, TextSizeOrigin);
                    }
                }


                // Classic brushes are previewed through the brush effect using their hardness and
                // alpha. Others are drawn as a circle outline whose Thickness is inversely
                // proportional to the width. The 1×1 texture is scaled to width × height, and the
                // 0.5 origin centres it on Center.
                BeginSBatch();
                if (SelectedBrush.IsClassicBrush) {
                    EffBrush.Parameters["Hardness"].SetValue(SelectedBrush.Hardness);
                    EffBrush.Parameters["Zoom"].SetValue(1f);
                    EffBrush.Parameters["Alpha"].SetValue(SelectedBrush.GetAlpha() / 255f);
                    EffBrush.CurrentTechnique.Passes[0].Apply();
                } else {
                    EffCircleOutline.Parameters["Thickness"].SetValue(5 / (width * 0.7f));
                    EffCircleOutline.Parameters["Alpha"].SetValue(SelectedBrush.GetAlpha() / 255f);
                    EffCircleOutline.CurrentTechnique.Passes[0].Apply();
                }
                                    
                SBatch.Draw(Text2DPoint, Center, null, Color.White, 0f, new Vector2 (0.5f, 0.5f), new Vector2(width, height), SpriteEffects.None, 0);
                SBatch.End();
            }

            base.Draw(gameTime);

        }

        /// <summary>
        /// All composite drawing uses PlatformSpec.BlendState, with the animation matrix added only
        /// while a component animation runs.
        /// </summary>
        void BeginSBatch() {
            if (IsComponentAnimation) {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            } else {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            }
        }

        /// <summary>
        /// Draws the shared rounded-rectangle texture centred on Center, 10 scaled pixels larger
        /// than the given size in each dimension.
        /// </summary>
        void DrawRoundedRectOnCenter(Vector2 size, float cornerRadius) {
            float width = size.X;
            float height = size.Y;


            Vector2 wholeSize = new Vector2(width + 10 * PlatformSpec.Scale, height + 10 * PlatformSpec.Scale);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            SBatch.Draw(LoaddedEffects.Text2dRoundedRect, new Rectangle((int)((Center.X - wholeSize.X/2)), (int)(Center.Y - (wholeSize.Y/2)), (int)wholeSize.X, (int)wholeSize.Y),  PlatformSpec.OnScreenTextBgColor);
            SBatch.End();
        }

        /// <summary>
        /// Stretches the 1×1 texture over the given size plus 10 scaled pixels of height, in the
        /// on-screen text background colour.
        /// </summary>
        void DrawRect(Vector2 pos, Vector2 size) {
            float width = size.X;
            float height = size.Y;


            Vector2 wholeSize = new Vector2(width, height + 10 * PlatformSpec.Scale);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            SBatch.Draw(Text2DPoint, pos, null, PlatformSpec.OnScreenTextBgColor, 0f, Vector2.Zero, wholeSize , SpriteEffects.None, 0);
            SBatch.End();
        }


        /// <summary>
        /// Only the X part of the origin is used, so the text is centred horizontally on pos and
        /// its top sits at pos.Y.
        /// </summary>
        void DrawText(SpriteFont Font, string value, Vector2 pos, float onScreenTextHeight, float textScale, Vector2 textOrigin) {


            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            SBatch.DrawString(Font, value, pos, PlatformSpec.OnScreenTextColor, 0, new Vector2(textOrigin.X, 0), textScale , SpriteEffects.None, 1);
            SBatch.End();
        }

        /// <summary>
        /// Fills the paint layer with the given colour and hides both buttons until the next stroke
        /// completes; the before/after state is reset.
        /// </summary>
        public void Clear(Color color)
        {

            BtnBeforeAfter.Visible = false;
            BtnBeforeAfter.Enabled = false;
            BtnClear.Visible = false;
            BtnClear.Enabled = false;
            IsBeforeAfterVisible = false;
            GraphicsDevice.SetRenderTarget(RT2dPaintBackup);
            GraphicsDevice.Clear(color);
            GraphicsDevice.SetRenderTarget(null);

            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Copies the paint layer to the scratch target, then redraws it into the cleared layer
        /// through the invert effect. The copy is needed because a render target cannot be read
        /// while it is bound for writing.
        /// </summary>
        public void Invert()
        {
            GraphicsDevice.SetRenderTarget(RT2dPaintBackupForEraser);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null);
            SBatch.Draw(RT2dPaintBackup, new Vector2(0, 0), Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(RT2dPaintBackup);
            GraphicsDevice.Clear(Color.White);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            EffInvert.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(RT2dPaintBackupForEraser, new Rectangle(0, 0, RT2dPaintBackup.Width, RT2dPaintBackup.Height), Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Uses the same copy-back scheme as Invert, drawing back with the given SpriteEffects
        /// (FlipHorizontally, FlipVertically, or both combined).
        /// </summary>
        public void FlipVH(SpriteEffects spriteEffect)
        {
            GraphicsDevice.SetRenderTarget(RT2dPaintBackupForEraser);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null);
            SBatch.Draw(RT2dPaintBackup, new Vector2(0, 0), Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(RT2dPaintBackup);
            GraphicsDevice.Clear(Color.White);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            SBatch.Draw(RT2dPaintBackupForEraser, new Rectangle(0, 0, RT2dPaintBackup.Width, RT2dPaintBackup.Height), null, Color.White, 0, Vector2.Zero, spriteEffect, 0);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
            IsUpdateLayoutInDraw = true;
        }


        /// <summary>
        /// Erasing takes three passes. First the mask: a white target stamped with black dabs that
        /// use each dab's alpha. Second, the paint layer is copied to scratch. Third, the scratch
        /// is drawn back through the mask effect, with the mask as inputTexture. TextureMapIndex is
        /// changed for each dab and restored afterwards, and the queue is cleared.
        /// </summary>
        public void DrawEraserBrush() {
            IsTex2dPaintChanged = false;
            GraphicsDevice.SetRenderTarget(RT2dEraser);
            GraphicsDevice.Clear(Color.White);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, SamplerState.PointClamp, null, null, null);


            int tmi = SelectedBrush.TextureMapIndex;
            foreach (DPoint p in Points) {
                SelectedBrush.TextureMapIndex = p.Index;
                SBatch.Draw(SelectedBrush.Text2DBrush, p.Position, null, new Color(0, 0, 0, (int)p.Alpha), MathHelper.ToRadians(p.Rotation), p.Origin, (p.Scale * PaintScale), SelectedBrush.SpriteEffect, 0);

            }
            SelectedBrush.TextureMapIndex = tmi;
            SBatch.End();

            GraphicsDevice.SetRenderTarget(RT2dPaintBackupForEraser);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, SamplerState.PointClamp, null, null, null);
            SBatch.Draw(RT2dPaintBackup, new Vector2(0, 0), Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(RT2dPaintBackup);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, SamplerState.PointClamp, null, null, null);
            EffMask.Parameters["inputTexture"].SetValue(RT2dEraser);
            EffMask.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(RT2dPaintBackupForEraser, new Vector2(0, 0), Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
            IsUpdateLayoutInDraw = true;
            Points.Clear();

        }

        /// <summary>
        /// Stamps the queued dabs directly into the preserved paint layer using the brush's own
        /// blend state. Each dab's colour and alpha are used, except in HSV hue modes, where the
        /// Hue effect is applied and the tint stays white. Texture-map brushes pick the texture
        /// from the dab's index.
        /// </summary>
        public void DrawBrush() {

            IsTex2dPaintChanged = false;
            GraphicsDevice.SetRenderTarget(RT2dPaintBackup);

            SBatch.Begin(SpriteSortMode.Immediate, SelectedBrush.BlendState, SamplerState.PointClamp, null, null, null);
            Color c = Color.White;
            foreach (DPoint p in Points) {
                if (SelectedBrush.IsColorSpaceHsv && (SelectedBrush.ColorMode == ColorModes.AnimatedHue || SelectedBrush.ColorMode == ColorModes.IncreaseHue || SelectedBrush.ColorMode == ColorModes.DecreaseHue)) {
                    LoaddedEffects.Hue.CurrentTechnique.Passes[0].Apply();
                } else {                        
                    c = Color.FromNonPremultiplied((int)p.RgbColor.R, (int)p.RgbColor.G, (int)p.RgbColor.B, (int)p.Alpha ); //premultiplied alpha!
                }

                SBatch.Draw(SelectedBrush.IsTextureMap ? SelectedBrush.Text2DBrushes[p.Index] : SelectedBrush._text2DBrush, p.Position, null, c, MathHelper.ToRadians(p.Rotation), p.Origin, p.Scale, SelectedBrush.SpriteEffect, 0);
            }

            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
            Points.Clear();
            IsUpdateLayoutInDraw = true;
        }

        /// <summary>
        /// Only queues the dabs; rendering waits for Draw. Calls made within one frame accumulate.
        /// </summary>
        public void DrawEraserBrush(List<DPoint> points) {
            IsDrawEraserBrushInDraw = true;
            Points.AddRange(points);
        }

        public void DrawBrush(List<DPoint> points) {
            IsDrawBrushInDraw = true;
            Points.AddRange(points);
        }

        /// <summary>
        /// Same size formula as the Draw preview but without SpriteScale, giving the footprint in
        /// image pixels.
        /// </summary>
        void CreateBrushCursor() {
            float width = 0;
            float height = 0;
            if (SelectedBrush.IsClassicBrush) {
                width = SelectedBrush.Text2DBrush.Width * SelectedBrush.GetScale() * SelectedBrush.Zoom;
                height = SelectedBrush.Text2DBrush.Height * SelectedBrush.GetScale() * SelectedBrush.Zoom;
            } else {
                width = SelectedBrush.Text2DBrush.Width * SelectedBrush.GetScale() * SelectedBrush.StartScale;
                height = SelectedBrush.Text2DBrush.Height * SelectedBrush.GetScale() * SelectedBrush.StartScale;
            }
            BrushCursorSize = new Sizef(width, height);
            IsBrushSizeChanged = false;

        }

        /// <summary>
        /// Rebuilds the composite. It clears to ControlBgColor, draws the source at SpritePos and
        /// SpriteScale, then the paint at SpriteScale / PaintScale so both cover the same area.
        /// During a captured single-touch paint stroke it adds a cursor circle at the touch
        /// position relative to the control.
        /// </summary>
        void UpdateLayout()
        {

            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            SBatch.Draw(this.Text2DResult, SpritePos, null, Color.White, 0f, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);

            SBatch.Draw(RT2dPaintBackup, SpritePos, null, Color.White, 0f, Vector2.Zero, SpriteScale / PaintScale, SpriteEffects.None, 0);

            if (IsShowBrushCursor && !IsMultiTouchStarted && IsTouchCaptured && (IsPaintModePaint || PaintMode == PaintModes.Eraser)) {
                EffCircleOutline.Parameters["Thickness"].SetValue(5 / (BrushCursorSize.Width * SpriteScale));
                EffCircleOutline.Parameters["Alpha"].SetValue(1f);
                EffCircleOutline.CurrentTechnique.Passes[0].Apply();
                                    
                SBatch.Draw(Text2DPoint, TouchLoc.Position - Rectf_Location, null, Color.White, 0f, new Vector2 (0.5f, 0.5f),
                    new Vector2(BrushCursorSize.Width * SpriteScale, BrushCursorSize.Height * SpriteScale), SpriteEffects.None, 0);
            }

            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Shows only the source; it stays until the dirty flag triggers UpdateLayout.
        /// </summary>
        void UpdateResultBeforeAfterLayout()
        {

            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(ControlBgColor);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            SBatch.Draw(Text2DResult, SpritePos, null, Color.White, 0, Vector2.Zero, SpriteScale, SpriteEffects.None, 0);
            SBatch.End();


            GraphicsDevice.SetRenderTarget(null);




        }

        /// <summary>
        /// Bakes the paint into the source. Source and paint are composed into a temporary target,
        /// which is then copied back into Text2DResult; the cast throws if the source is not a
        /// RenderTarget2D. The paint layer keeps its strokes.
        /// </summary>
        public void SaveResult() {
            RenderTarget2D tmp = XnaHelper.CreateRenderTarget(GraphicsDevice, Text2DResult.Width, Text2DResult.Height);

            GraphicsDevice.SetRenderTarget(tmp);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            SBatch.Draw(Text2DResult, new Rectangle(0, 0, Text2DResult.Width, Text2DResult.Height), Color.White);
            SBatch.Draw(RT2dPaintBackup, new Rectangle(0, 0, Text2DResult.Width, Text2DResult.Height), Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DResult);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null);
            SBatch.Draw(tmp, new Rectangle(0, 0, Text2DResult.Width, Text2DResult.Height), Color.White);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);

            tmp.Dispose();
            tmp = null;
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
        /// Removes the view from Game.Components, unloads its animations, and disposes its render
        /// targets and helper textures, plus the source when IsDisposeSourceAfterUnload is set. The
        /// child buttons are unloaded elsewhere, by FadeCloseAnimation or a dispose animation.
        /// </summary>
        public void Unload() {
            Enabled = false;
            Visible = false;

            Game.Components.Remove(this);

            FAnimationForFade.Unload();
            V4AnimationForResize.Unload();
            if (TransformAnimationComp != null)
                TransformAnimationComp.Unload();
            if (ScaleAnimationComp != null)
                ScaleAnimationComp.Unload();

            RT2dControl.Dispose();
            RT2dControl = null;

            RT2dPaintBackup.Dispose();
            RT2dPaintBackup = null;
            RT2dPaintBackupForEraser.Dispose();
            RT2dPaintBackupForEraser = null;
            RT2dEraser.Dispose();
            RT2dEraser = null;

            Text2DPoint.Dispose();
            Text2DPoint = null;

            Text2DFade.Dispose();
            Text2DFade = null;


            if (IsDisposeSourceAfterUnload) {
                Text2DResult.Dispose();
                Text2DResult = null;
            }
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
    }


}
