/*
 * Provides a zoomable painting canvas as an XNA drawable component. Strokes are stamped with a
 * shader-generated brush texture into a render target at paint resolution. That canvas is then
 * scaled and offset into a control-sized render target, which Draw puts on screen. Single-finger
 * touches inside the padded item area become strokes: each sample is pushed into a four-point
 * window, and a Catmull-Rom segment between its middle points is sampled into pending stamp
 * positions. Two fingers, or zoom mode, pan and pinch-zoom the view instead. Update only gathers
 * input and advances animations, while stamping and recompositing happen in Draw through flags;
 * LoadContent must run first because it creates every render target, the brush and the animations.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using SharedClasses;
using XNAAnimation;
using Matrix = Microsoft.Xna.Framework.Matrix;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using SpriteFont = Microsoft.Xna.Framework.Graphics.SpriteFont;
using SpriteBatch = Microsoft.Xna.Framework.Graphics.SpriteBatch;
using Texture2D = Microsoft.Xna.Framework.Graphics.Texture2D;
using IO = System.IO;

namespace XnaUI
{
    /// <summary>
    /// Public drag entry points let an owner feed strokes directly when IsManuallyUpdate turns off
    /// the built-in touch handling.
    /// </summary>
    public class UIPaintView : DrawableGameComponent
    {
        //===========================
        // Fields
        //===========================
        SpriteBatch SBatch;
        /// <summary>
        /// Control-sized target holding the canvas already scaled and panned; Draw only copies this
        /// to the screen, and UpdateLayout rebuilds it.
        /// </summary>
        RenderTarget2D RT2dControl;
        /// <summary>
        /// The canvas itself at PaintSize resolution; PreserveContents keeps earlier strokes when
        /// the target is set again for later stamps.
        /// </summary>
        public RenderTarget2D RT2dPaintBackup;
        /// <summary>
        /// Scratch target of the same size, used by Invert and FlipVH to hold a copy of the canvas
        /// while it is redrawn into itself.
        /// </summary>
        public RenderTarget2D RT2dPaintPass0;
        /// <summary>
        /// Drawn once into the canvas during LoadContent, then disposed and set to null, so it must
        /// be assigned before the component loads.
        /// </summary>
        public Texture2D Text2DPaint;  //set from outside.
        Texture2D Text2DFade;
        /// <summary>
        /// Render target holding the brush tip produced by the brush shader; it is stamped at every
        /// path point.
        /// </summary>
        public RenderTarget2D Text2DBrush { get; private set; }
        Texture2D Text2DPoint;        
        /// <summary>
        /// Blend used for stamping; SetBrushColor switches it between adding and subtracting.
        /// </summary>
        BlendState BrushBlend = BlendState.Additive;
 
        Effect EffBrush;
        Effect EffFade;
        Effect EffInvert;

        /// <summary>
        /// Progress fed to the fade transition shader; it runs from 1 to 0 while opening and from 0
        /// to 1 while closing.
        /// </summary>
        float Fade = 1f;       
        
        /// <summary>
        /// Cached screen position of the control, where RT2dControl is drawn.
        /// </summary>
        Vector2 Rectf_Location;
        Vector2 ItemsRectf_Location;
        /// <summary>
        /// Last stamp position accepted by CalcPoints; it is kept across calls so BrushFlow spacing
        /// continues from one spline segment into the next.
        /// </summary>
        Vector2 lastPathPoint = Vector2.Zero;
        Vector2 currentPathPoint = Vector2.Zero;
        TouchCollection TCollection;
        TouchLocation TouchLoc;
        TouchLocation PrevLoc;
        PaintModes PaintMode = PaintModes.Paint;
        BrushModes BrushMode = BrushModes.Null;
        SharedClasses.Sizef PaintSize;

        public bool IsVisible = true;
        public Vector2 BrushOrigin = Vector2.Zero;
        public bool IsBrushSizeChanged = true;
        /// <summary>
        /// Pending stamp positions in canvas pixels, filled by CalcPoints and emptied by
        /// DrawSpline.
        /// </summary>
        List<Vector2> PathPoints;
        /// <summary>
        /// Sliding window of the last four stroke control points, in canvas pixels; a segment
        /// between items 1 and 2 is sampled each time a fifth point pushes the oldest out.
        /// </summary>
        List<Vector2> PathPointsOrj;

        Vector4Animation V4AnimationForResize;
        FloatAnimation FAnimationForFade;

        /// <summary>
        /// Last seen value of the shared touch snapshot counter, so each snapshot is processed only
        /// once.
        /// </summary>
        int TCollectionIndex = -1;

        /// <summary>
        /// Set when a stroke changed; Draw then stamps PathPoints into the canvas.
        /// </summary>
        bool IsTex2dPaintChanged
        {
            get;
            set;
        }
        /// <summary>
        /// Set after panning or zooming so a later Draw recomposites the control target.
        /// </summary>
        bool IsUpdateLayout;
        public Vector2 DragStartedPos = Vector2.Zero;
        /// <summary>
        /// Counts DrawSpline calls that had pending points since the last drag start.
        /// </summary>
        public int DrawCount;
        /// <summary>
        /// Set only by the public Drag and DragCompleted overloads and never cleared in this class,
        /// so an owner can poll and reset it.
        /// </summary>
        public bool IsTex2dPaintChangedForManuallyUpdate { get; set; }

        public bool IsDisposing { get; private set; }

        bool _IsDontTouch;
        /// <summary>
        /// Setting true also drops any touch capture, so a stroke in progress stops receiving drag
        /// samples.
        /// </summary>
        public bool IsDontTouch
        {
            get { return _IsDontTouch; }
            set
            {
                _IsDontTouch = value;
                if (_IsDontTouch)
                {
                    IsTouchCaptured = false;
                }
            }
        }

        /// <summary>
        /// True from a drag start until release; while true, touches keep painting even after
        /// leaving ItemsRectf.
        /// </summary>
        public bool IsTouchCaptured { get; private set; }
        /// <summary>
        /// Control bounds in device pixels: the constructor or ReSize rectangle multiplied by
        /// PlatformSpec.Scale.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        /// <summary>
        /// Rectf shrunk by Padding; a touch must start inside it, and panning is clamped against
        /// its size.
        /// </summary>
        public Rectanglef ItemsRectf { get; private set; }

        
        public Margin Padding;
        /// <summary>
        /// Transform passed to the sprite batch while a component animation runs; it is built in
        /// ComponentAnimation.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        Vector2Animation TransformAnimationComp;
        FloatAnimation ScaleAnimationComp;
        public bool IsComponentAnimation;
        bool IsHide;
        bool IsDispose;
        

        Color _brushColor;
        public Color BrushColor
        {
            get
            {
                return _brushColor;     
            }
        }
        /// <summary>
        /// Stores the stamp color and the brush mode. Brush selects additive blending and Remove a
        /// subtracting blend; any other mode keeps the previous blend.
        /// </summary>
        public void SetBrushColor(int r, int g, int b, int a, BrushModes brushMode = BrushModes.Null)
        {
            _brushColor = new Color(96, 96, 96, a+1);

            BrushMode = brushMode;
            if (brushMode == BrushModes.Brush)
            {
                BrushBlend = BlendState.Additive;
            }
            else if (brushMode == BrushModes.Remove)
            {
                BrushBlend = BlendStateFactory.Subtract;
            }
        }
        
        public Color ControlBgColor;
        public Color BgColor;

        /// <summary>
        /// Divisor used by CreateBrush to size the brush texture; larger values give a smaller
        /// texture.
        /// </summary>
        public float MaxBrushSizeRatio;
        /// <summary>
        /// Scale that fits the whole canvas inside the control. MaxScale multiplies it, so the zoom
        /// upper bound is MinScale * MaxScale.
        /// </summary>
        public float MinScale;
        public float MaxScale;
        /// <summary>
        /// Minimum spacing, in pixels, between consecutive stamps and between accepted touch
        /// samples.
        /// </summary>
        public float BrushFlow;
        public float Hardness;
        public float BrushScale;
        public float BrushSize;        

        /// <summary>
        /// Scales at which the canvas exactly fills the control's width or height;
        /// CheckDrawableArea uses them to decide, per axis, whether the image is smaller or larger
        /// than the view.
        /// </summary>
        public float FullScreenScaleWidth { get; private set; }
        public float FullScreenScaleHeight { get; private set; }
        public float FullScreenScaledWidth { get; private set; }
        public float FullScreenScaledHeight { get; private set; }
        public float ScaleFactor { get; private set; }

        public bool IsInitWithFadeAnimation;
        /// <summary>
        /// Current zoom used when compositing the canvas into RT2dControl; it also divides touch
        /// positions to map them into canvas pixels.
        /// </summary>
        public float SpriteScale { get; private set; }

        public float FadeAnimDuralation;
        /// <summary>
        /// Offset of the scaled canvas inside the control target, in control-local pixels.
        /// </summary>
        private Vector2 SpritePos;

        /// <summary>
        /// When true, built-in touch handling is skipped and the owner drives painting through the
        /// public drag methods.
        /// </summary>
        public bool IsManuallyUpdate;

        /// <summary>
        /// Set while more than one finger is down; it blocks single-finger painting until all
        /// fingers lift.
        /// </summary>
        bool IsMultiTouchStarted;
        /// <summary>
        /// Makes the first Drag after a start accept its sample regardless of the BrushFlow
        /// distance.
        /// </summary>
        bool IsDragStarted;

        //===========================
        // Init
        //===========================
        public UIPaintView(Game game, SharedClasses.Rectanglef rect, SharedClasses.Sizef paintSize) : base(game)
        {
            // The given rectangle is in unscaled units; GetRectf undoes this multiplication.
            Rectf = rect.Scale(PlatformSpec.Scale);
            PaintSize = paintSize;
            BrushFlow = PlatformSpec.BrushFlow;   
            // Four equal points give a zero-length segment, so the CalcPoints call below adds no
            // stamp.
            PathPointsOrj = new List<Vector2>() {
                Vector2.Zero,
                Vector2.Zero,
                Vector2.Zero,
                Vector2.Zero
            };
            PathPoints = new List<Vector2>();
            CalcPoints();
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        
        protected override void LoadContent()
        {
            // The sprite batch is shared through game services and must be registered before the
            // component loads.
            SBatch = (SpriteBatch)(this.Game.Services.GetService(typeof(SpriteBatch)));

            // Padding must be set before loading, because ItemsRectf is derived from it here and
            // recomputed only by ReSize.
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X,
                                    Padding.Top + Rectf.Y,
                                    Rectf.Width - (Padding.Left + Padding.Right),
                                    Rectf.Height - (Padding.Top + Padding.Bottom));

            //******************************
            //Init RT2dControl, base RT2d
            //******************************
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            // Both canvas targets use PaintSize, independent of the control size, so stroke
            // coordinates are always canvas pixels.
            RT2dPaintBackup = new RenderTarget2D(this.GraphicsDevice,
                Convert.ToInt32(PaintSize.Width), Convert.ToInt32(PaintSize.Height),
                false,
                SurfaceFormat.Color,
                DepthFormat.None,
                PlatformSpec.AntiAlising,
                RenderTargetUsage.PreserveContents);
            RT2dPaintPass0 = new RenderTarget2D(this.GraphicsDevice,
                Convert.ToInt32(PaintSize.Width), Convert.ToInt32(PaintSize.Height),
                false,
                SurfaceFormat.Color,
                DepthFormat.None,
                PlatformSpec.AntiAlising,
                RenderTargetUsage.PreserveContents);

           
            // With all bits set in the packed color, this single pixel is opaque white;
            // CreateBrush stretches it over the brush target as a surface for the brush shader.
            Text2DPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DPoint.SetData(new[] { -1 });

            // Transparent one-pixel texture passed to the fade shader as its transform texture.
            Text2DFade = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2DFade.SetData(new[] {0});            
            
            //set image to RT2dPaintBackup
            GraphicsDevice.SetRenderTarget(RT2dPaintBackup);
            // BgColor must be assigned before loading, since it fills the canvas before any
            // initial image is drawn.
            GraphicsDevice.Clear(BgColor);
            if (Text2DPaint != null)
            {
                SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                SBatch.Draw(Text2DPaint,
                    new Rectangle(0, 0, RT2dPaintBackup.Width, RT2dPaintBackup.Height),
                    Color.White);
                SBatch.End();
                Text2DPaint.Dispose();  //draw then terminate reference to material
                Text2DPaint = null;
            }
            
            GraphicsDevice.SetRenderTarget(null);

            // Effects come from a shared holder, so they must be loaded before this component.
            EffBrush = LoaddedEffects.Brush;
            EffInvert = LoaddedEffects.Invert;
            EffFade = LoaddedEffects.TransitionFadeCircle;
            EffFade.Parameters["FuzzyAmount"].SetValue(1f);
            CreateBrush();
            

            /****************************
            Update Scale,
            warning : Must be called after draw Brush
            ****************************/
            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
            // Resets zoom to fit and centres the canvas, so the first UpdateLayout below shows the
            // whole image.
            UpdateImageScale(this.PaintSize, Rectf);

            // The fade's Finished handler hides the component when a closing fade completes.
            FAnimationForFade = new FloatAnimation();
            FAnimationForFade.Finished += FAnimationForFade_Finished;
            V4AnimationForResize = new Vector4Animation();
            UpdateLayout();
            if (IsInitWithFadeAnimation)
                this.FadeOpenAnimation();

            base.LoadContent();
        }

        //==========================
        // Resize
        //==========================
        public void ReSize(Rectanglef rectf, bool animated = false)
        {
            // Immediate resize rebuilds the control target at the new size and resets zoom and pan
            // to fit, so any earlier zoom is lost.
            if (!animated)
            {
                Rectf = rectf.Scale(PlatformSpec.Scale);
                ItemsRectf = new Rectanglef(Padding.Left + Rectf.X,
                                    Padding.Top + Rectf.Y,
                                    Rectf.Width - (Padding.Left + Padding.Right),
                                    Rectf.Height - (Padding.Top + Padding.Bottom));
                // The old control target is disposed before a new one at the new pixel size
                // replaces it.
                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
                Rectf_Location = Rectf.Location;
                ItemsRectf_Location = ItemsRectf.Location;
                UpdateImageScale(PaintSize, Rectf);
                UpdateLayout();
            }
            else
            {
                // Animated resize tweens from the current unscaled rectangle over half a second.
                // Each Update step then calls ReSize without animation, which recreates the
                // control target every frame until the tween ends.
                var temp = GetRectf();
                V4AnimationForResize.Init(new Vector4(temp.X, temp.Y, temp.Width, temp.Height), new Vector4(rectf.X, rectf.Y, rectf.Width, rectf.Height), Linear.EaseNone, 0.5f);

            }

        }

        /// <summary>
        /// Runs the fade from 1 to 0; Draw applies the fade shader only while this animation runs.
        /// </summary>
        public void FadeOpenAnimation()
        {
            Visible = true;
            Enabled = true;
            FAnimationForFade.Init(1f, 0, Linear.EaseNone, this.FadeAnimDuralation);            
        }
        /// <summary>
        /// Runs the fade from 0 to 1 and marks the view as disposing. That stops resize animation
        /// and touch handling in Update, and makes SetMatrixAnimation ignore later calls.
        /// </summary>
        public void FadeCloseAnimation()
        {
            Enabled = true;
            this.IsDisposing = true;   
            FAnimationForFade.Init(0f, 1, Linear.EaseNone, this.FadeAnimDuralation);            
        }
        /// <summary>
        /// Fires at the end of either fade; only the close ends with Fade near 1, so only a close
        /// hides and disables the component.
        /// </summary>
        void FAnimationForFade_Finished(object sender, EventArgs e)
        {
            if (Fade > 0.5f)
            {
                Visible = false;
                Enabled = false;
                
            }
        }
        
        /// <summary>
        /// Returns Rectf in the caller's unscaled units by dividing by PlatformSpec.Scale; it
        /// serves as the start of an animated resize.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(
            Rectf.X / PlatformSpec.Scale,
            Rectf.Y / PlatformSpec.Scale,
            Rectf.Width / PlatformSpec.Scale,
            Rectf.Height / PlatformSpec.Scale);
        }

        //==========================
        // Spline
        //==========================
        // get points on the curve with the given values matrix.
        private Vector2 PointOnCurve(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
        {
            Vector2 result;
            result = new Vector2();
            // Catmull-Rom evaluation: at t = 0 the result is p1 and at t = 1 it is p2, so p0 and
            // p3 only shape the tangents. For the evenly spaced points (0,0), (10,0), (20,0),
            // (30,0), t = 0.5 gives (15,0).
            float num = t * t;
            float num2 = num * t;
            result.X = 0.5f * (2f * p1.X + (-p0.X + p2.X) * t + (2f * p0.X - 5f * p1.X + 4f * p2.X - p3.X) * num + (-p0.X + 3f * p1.X - 3f * p2.X + p3.X) * num2);
            result.Y = 0.5f * (2f * p1.Y + (-p0.Y + p2.Y) * t + (2f * p0.Y - 5f * p1.Y + 4f * p2.Y - p3.Y) * num + (-p0.Y + 3f * p1.Y - 3f * p2.Y + p3.Y) * num2);
            return result;
        }   
        /// <summary>
        /// Samples the segment between the window's middle points into PathPoints. The sample count
        /// is the whole-pixel distance between outer points 0 and 3, and t runs from 0 up to but
        /// not including 1. Example: outer points 40 apart give 40 samples at t = 0, 0.025, up to
        /// 0.975, while a distance below 1 gives none. A sample is kept only if it lies more than
        /// BrushFlow from the last kept one, which evens out stamp spacing.
        /// </summary>
        private void CalcPoints()
        {
            float distance = Vector2.Distance(PathPointsOrj[0], PathPointsOrj[3]);
            int numberOfPoints = (int)distance;
            for (int i = 0; i < numberOfPoints; i++)
            {
                currentPathPoint = PointOnCurve(PathPointsOrj[0], PathPointsOrj[1], PathPointsOrj[2], PathPointsOrj[3], (1f / numberOfPoints) * i);
                if (Vector2.Distance(currentPathPoint, lastPathPoint) > BrushFlow)
                {
                    PathPoints.Add(currentPathPoint);
                    lastPathPoint = currentPathPoint;
                }
            }
        }
        /// <summary>
        /// Starts a combined scale and translation animation of the whole component, optionally
        /// hiding or unloading it at the end. It does nothing once the view is disposing, and
        /// passing isDispose marks it disposing at once. Both animations share duration and delay.
        /// </summary>
        public void SetMatrixAnimation(
            AnimationFunction sAnimFunc, AnimationFunction tAnimFunc,
            float sFrom, float sTo,
            Vector2 tFrom, Vector2 tTo,
            float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (this.IsDisposing)
                return;
            if (isDispose)
                this.IsDisposing = true;
            this.Enabled = true;
            this.Visible = true;
            TransformAnimationComp = new Vector2Animation();
            ScaleAnimationComp = new FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;
            IsComponentAnimation = true;
            ScaleAnimationComp.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimationComp.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }
        /// <summary>
        /// Called on each Update while IsComponentAnimation is set; the end of the translation
        /// animation decides when the whole component animation stops.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimationComp.IsAnimation)
            {
                float scale = 0f;
                if (ScaleAnimationComp.IsAnimation)
                    scale = ScaleAnimationComp.Update(gameTime);
                // A scale animation that is not running leaves scale at zero, so zero means
                // translate only.
                if (scale != 0f)
                {
                    Vector2 xy = TransformAnimationComp.Update(gameTime);
                    // Scales about the top centre of the control: move that point to the origin,
                    // scale, move it back, then add the animated offset.
                    this.MatrixComponentAnimation =
                        Matrix.CreateTranslation(new Vector3(
                            -(Rectf.X + (Rectf.Width / 2)), -Rectf.Y, 0)) *
                         Matrix.CreateScale(new Vector3(scale, scale, 1)) *
                         Matrix.CreateTranslation(new Vector3(
                            Rectf.X + (Rectf.Width / 2),Rectf.Y , 0)) *
                        Matrix.CreateTranslation(new Vector3(xy.X, xy.Y, 0));
                }
                else
                    this.MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimationComp.Update(gameTime), 1));
            }
            else
            {
                // Once the animation finishes, the optional hide and unload run here; Unload
                // removes and disposes the component.
                IsComponentAnimation = false;
                if (IsHide)
                {
                    Enabled = false;
                    Visible = false;
                }
                if (IsDispose)
                    this.Unload();
            }
        }

        //==========================
        // Update
        //==========================
        public override void Update(GameTime gameTime)
        {

            /************************
             Component Animation
            *************************/
            if (IsComponentAnimation)
                ComponentAnimation(gameTime);
            
            /************************
             Fade Animation
            *************************/
            if (FAnimationForFade.IsAnimation)
            {
                // The fade advances even while disposing, so a closing fade can finish.
                Fade = FAnimationForFade.Update(gameTime);
            }
            // A disposing view still animates but ignores resizing and touch from here on.
            if (this.IsDisposing)
                return;

            /************************
             resize size animation
            *************************/
            if (V4AnimationForResize.IsAnimation)
            {
                var temp = V4AnimationForResize.Update(gameTime);
                // Each step applies the tweened rectangle immediately; see ReSize.
                ReSize(new Rectanglef(temp.X, temp.Y, temp.Z, temp.W));
            }

            // Built-in touch handling is skipped when the owner drives painting or touch is
            // blocked.
            if (!IsManuallyUpdate && !IsDontTouch)
                CheckTouch();
            base.Update(gameTime);
         }
       
        /// <summary>
        /// Reads the shared touch snapshot at most once per new snapshot index. A touch is handled
        /// only if it starts inside ItemsRectf or a stroke is already captured. Zoom mode or two
        /// fingers route to pan and pinch; otherwise, the first touch's previous location decides
        /// start, drag and release.
        /// </summary>
        private void CheckTouch()
        {
            //******************************
            //Handle Input - paint
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            else
                return;

            TCollection = LoaddedEffects.TCollection;
            // No fingers clears the multi-touch flag and more than one sets it. Exactly one finger
            // leaves it unchanged, so a finger still down after a pinch does not paint.
            if (TCollection.Count == 0)
            {
                IsMultiTouchStarted = false;
            }
            else if (TCollection.Count > 1)
            {
                IsMultiTouchStarted = true;
            }
            // New Touch
            if (TCollection.Count !=0 && (IsTouchCaptured || ItemsRectf.Contains(TCollection[0].Position)))
            {
                if (PaintMode == PaintModes.Zoom || TCollection.Count > 1)
                {
                    HandleInput();
                }
                else
                {
                    //get current touch result
                    TouchLoc = TCollection[0];

                    // get previous touch result (if exists) 
                    PrevLoc = new TouchLocation();
                    // No previous location means this touch just went down, which starts a stroke.
                    var isFirstTouch = !TouchLoc.TryGetPreviousLocation(out PrevLoc);                         
                    
                    // A drag needs a captured stroke and a previous sample that was pressed or
                    // moved.
                    var isDragged = !isFirstTouch && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == TouchLocationState.Moved);
                    var isDroped = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;

                    if (isFirstTouch) DragStarted();
                    if (isDragged && !IsMultiTouchStarted) Drag();
                    if (isDroped) DragCompleted();
                }
            }
        }
        /// <summary>
        /// Turns finger movement into pan or zoom. The posLast values hold the current finger
        /// positions, and the posCur values hold each finger's movement since its previous sample.
        /// A gesture is read only when exactly one or two fingers report a move and every needed
        /// previous location exists; otherwise nothing changes.
        /// </summary>
        void HandleInput()
        {
            var ts = LoaddedEffects.TCollection;

            TouchLocation tlast, tcur;
            Vector2 posLastFinger1 = Vector2.Zero;
            Vector2 posLastFinger2 = Vector2.Zero;
            Vector2 posCurFinger1 = Vector2.Zero;
            Vector2 posCurFinger2 = Vector2.Zero;
            bool gestureSampled = false;
            GestureType gestureType = GestureType.None;
            /**********************
            Touch 분석
            - 한손가락인 경우 : GestureType.FreeDrag
            - 두손가락 : GestureType.Pinch
            ***********************/
            int numberOfMovedFingers = 0;
            for (int i = 0; i < ts.Count; i++)
                if (ts[i].State == TouchLocationState.Moved)
                    numberOfMovedFingers++;
            if (numberOfMovedFingers == 2)
            {
                var b1 = ts[0].TryGetPreviousLocation(out tlast);
                var b2 = ts[1].TryGetPreviousLocation(out tcur);
                if (b1 && b2)
                {
                    posLastFinger1 = ts[0].Position;
                    posLastFinger2 = ts[1].Position;

                    posCurFinger1 = posLastFinger1 - tlast.Position;
                    posCurFinger2 = posLastFinger2 - tcur.Position;

                    gestureSampled = true;
                    gestureType = GestureType.Pinch;
                }
           }
            else if (numberOfMovedFingers == 1)
            {
                var b = ts[0].TryGetPreviousLocation(out tlast);
                if (b)
                {
                    posLastFinger1 = ts[0].Position;
                    posCurFinger1 = posLastFinger1 - tlast.Position;
                    gestureSampled = true;
                    gestureType = GestureType.FreeDrag;
                }
            }
            if (gestureSampled)
            {
                switch (gestureType)
                {
                    case GestureType.FreeDrag:
                        if (PaintMode == PaintModes.Zoom)
                        {
                            SpritePos += posCurFinger1;
                            
                        }
                        
                        break;
                    case GestureType.Pinch:
                        // Finger positions are shifted into control-local coordinates before the
                        // pinch is computed.
                        Vector2 ofst = new Vector2( -Rectf.X,  -Rectf.Y);
                        
                        ScaleFactor = PinchZoom.GetScaleFactor(
                            posLastFinger1 + ofst, posLastFinger2 + ofst, posCurFinger1, posCurFinger2);                        
                        // Clamps zoom between MinScale and MinScale * MaxScale; a clamped step
                        // forces ScaleFactor to 1, so no further scaling is applied. Example:
                        // MinScale 0.5 with MaxScale 4 allows zoom from 0.5 to 2.0.
                        if (SpriteScale * ScaleFactor < MinScale)
                        {
                            SpriteScale = MinScale;
                            ScaleFactor = 1;
                        }
                        else if (SpriteScale * ScaleFactor > MinScale * MaxScale)
                        {
                            SpriteScale = MinScale * MaxScale;
                            ScaleFactor = 1;
                        }
                        // The translation delta keeps the pinch anchored and is computed after
                        // clamping, using the final ScaleFactor.
                        Vector2 delta = PinchZoom.GetTranslationDelta(
                            posLastFinger1 + ofst, posLastFinger2 + ofst, posCurFinger1, posCurFinger2, SpritePos, ScaleFactor);
                        SpriteScale *= ScaleFactor;
                        SpritePos += delta;
                        


                        break;
                }
                //*************************
                // SpritePos
                // - make sure to take out of DrawableArea
                //*************************
                CheckDrawableArea();

            }
        }
        /// <summary>
        /// Clamps SpritePos per axis. When the canvas is no larger than the view on that axis, it
        /// must stay fully inside; when larger, it must cover the view with no gap at either edge.
        /// Example: an 800-wide item area and a 2048-wide canvas at scale 0.5 (1024 wide, above the
        /// 0.39 fit scale) with SpritePos.X -300 give xCheck 724 &lt; 800, so X moves right by 76
        /// to -224.
        /// </summary>
        void CheckDrawableArea()
        {
            float xCheck = SpritePos.X + (RT2dPaintBackup.Width * SpriteScale);            
            if (SpritePos.X < 0 && SpriteScale <= FullScreenScaleWidth)
                SpritePos.X = 0;
            else if (xCheck > ItemsRectf.Width && SpriteScale <= FullScreenScaleWidth)
                SpritePos.X += ItemsRectf.Width - xCheck;
            else if (SpritePos.X > 0 && SpriteScale > FullScreenScaleWidth)
                SpritePos.X = 0;
            else if (xCheck < ItemsRectf.Width && SpriteScale > FullScreenScaleWidth)
                SpritePos.X += (ItemsRectf.Width) - xCheck;

            float yCheck = SpritePos.Y + (RT2dPaintBackup.Height * SpriteScale);            
            if (SpritePos.Y < 0 && SpriteScale <= FullScreenScaleHeight)
                SpritePos.Y = 0;
            else if (yCheck > ItemsRectf.Height && SpriteScale <= FullScreenScaleHeight)
                SpritePos.Y += (ItemsRectf.Height) - yCheck;
            else if (SpritePos.Y > 0 && SpriteScale > FullScreenScaleHeight)
                SpritePos.Y = 0;
            else if (yCheck < ItemsRectf.Height && SpriteScale > FullScreenScaleHeight)
                SpritePos.Y += (ItemsRectf.Height) - yCheck;
            // Tells Draw to recomposite the control target with the new pan and zoom.
            IsUpdateLayout = true;

        }
        /// <summary>
        /// Fits the canvas inside rectf, keeping its aspect ratio, and centres it. Example: a 2048
        /// x 1536 canvas in a 1024 x 600 control gives width scale 0.5 and height scale 0.390625.
        /// MinScale takes the smaller, the fitted size is 800 x 600, and SpritePos becomes (112,
        /// 0).
        /// </summary>
        void UpdateImageScale(Sizef imageSize, Rectanglef rectf)
        {
            float imageWidth = imageSize.Width;
            float imageHeight = imageSize.Height;
            float screenWidth = rectf.Width;
            float screenHeight = rectf.Height;

            MinScale = 0;
            MinScale = Math.Min((float)screenWidth / imageWidth, (float)screenHeight / imageHeight);

            FullScreenScaleWidth= screenWidth / imageWidth;
            FullScreenScaleHeight = screenHeight / imageHeight;
            FullScreenScaledWidth = MinScale * imageWidth;
            FullScreenScaledHeight = MinScale * imageHeight;

            this.SpriteScale = MinScale;
            SpritePos = new Vector2((screenWidth - FullScreenScaledWidth) / 2, (screenHeight - FullScreenScaledHeight) / 2);
        }

        /// <summary>
        /// Starts a stroke from the current touch, mapping screen to canvas pixels by removing the
        /// control and pan offsets and dividing by zoom. Example: Rectf.X 100, SpritePos.X 112,
        /// SpriteScale 0.5 and touch X 312 give canvas X 200. The window is filled with four
        /// copies, so the first segment starts at the touch point.
        /// </summary>
        void DragStarted()
        {
            IsDragStarted = true;
            DrawCount = 0;
            IsTouchCaptured = true;
            Vector2 imageTouchLocation = Vector2.Zero;     
            imageTouchLocation.X = (TouchLoc.Position.X - (Rectf.X + SpritePos.X)) / SpriteScale;
            imageTouchLocation.Y = (TouchLoc.Position.Y - (Rectf.Y + SpritePos.Y)) / SpriteScale;
            DragStartedPos = imageTouchLocation;
            PathPointsOrj = new List<Vector2>() { 
                imageTouchLocation,
                imageTouchLocation,
                imageTouchLocation,
                imageTouchLocation
            };
        }
        /// <summary>
        /// Stroke start for owner-driven painting: the position is multiplied by scale and divided
        /// by SpriteScale, with no control or pan offset. Example: X 100, scale.X 2 and SpriteScale
        /// 0.5 give canvas X 400.
        /// </summary>
        public void DragStarted(Vector2 imageTouchLocation, Vector2 scale)
        {
            IsDragStarted = true;
            DrawCount = 0;
            IsTouchCaptured = true;
            imageTouchLocation.X = imageTouchLocation.X * scale.X / SpriteScale;
            imageTouchLocation.Y = imageTouchLocation.Y * scale.Y / SpriteScale;
            DragStartedPos = imageTouchLocation;
            PathPointsOrj = new List<Vector2>() { 
                imageTouchLocation,
                imageTouchLocation,
                imageTouchLocation,
                imageTouchLocation
            };
        }
        /// <summary>
        /// Accepts a sample when it is the first after a start, or when the finger moved more than
        /// BrushFlow since its previous touch sample. Each accepted point is appended; once the
        /// window holds five, the oldest is dropped and the segment between the new middle points
        /// is sampled. The stamps therefore end one control point behind the finger.
        /// </summary>
        void Drag()
        {   
            IsTouchCaptured = true;
            if (TouchLoc.Position != PrevLoc.Position)
            {
                if (IsDragStarted || Vector2.Distance(TouchLoc.Position, PrevLoc.Position) > BrushFlow)
                {
                    IsDragStarted = false; 
                    Vector2 imageTouchLocation = Vector2.Zero;
                    imageTouchLocation.X = (TouchLoc.Position.X - (Rectf.X + SpritePos.X)) / SpriteScale;
                    imageTouchLocation.Y = (TouchLoc.Position.Y - (Rectf.Y + SpritePos.Y)) / SpriteScale;
                    PathPointsOrj.Add(imageTouchLocation);

                    if (PathPointsOrj.Count == 5)
                    {
                        PathPointsOrj.RemoveAt(0);
                        CalcPoints();
                    }
                    // Draw picks this up and stamps the pending points.
                    IsTex2dPaintChanged = true;

                }
            }

        }
        /// <summary>
        /// Owner-driven counterpart of Drag. The spacing test compares against the newest window
        /// point rather than the previous touch sample, and it also sets the flag an owner can
        /// poll.
        /// </summary>
        public void Drag(Vector2 imageTouchLocation, Vector2 scale)
        {   
            IsTouchCaptured = true;
            imageTouchLocation.X = imageTouchLocation.X * scale.X / SpriteScale;
            imageTouchLocation.Y = imageTouchLocation.Y * scale.Y / SpriteScale;

            if (IsDragStarted || Vector2.Distance(imageTouchLocation, PathPointsOrj[3]) > BrushFlow)
            {
                IsDragStarted = false;
                PathPointsOrj.Add(imageTouchLocation);

                if (PathPointsOrj.Count == 5)
                {
                    PathPointsOrj.RemoveAt(0);
                    CalcPoints();
                }
                IsTex2dPaintChanged = true;
                IsTex2dPaintChangedForManuallyUpdate = true;
            }            

        }
        /// <summary>
        /// Ends a touch stroke and collapses the window onto the release position; setting the
        /// paint flag lets Draw flush any stamps still pending.
        /// </summary>
        void DragCompleted()
        {
            if (IsTouchCaptured)
            {
                if (ItemsRectf.Contains(TCollection[0].Position))
                    ButtonClicked();

                IsTouchCaptured = false;
            }
            else
                IsTouchCaptured = false;

            PathPointsOrj[0] = PathPointsOrj[1] = PathPointsOrj[2] = PathPointsOrj[3] = TCollection[0].Position;
            IsTex2dPaintChanged = true;            

        }
        /// <summary>
        /// Owner-driven stroke end; the release position is mapped the same way as in the public
        /// DragStarted.
        /// </summary>
        public void DragCompleted(Vector2 imageTouchLocation, Vector2 scale)
        {
            IsTouchCaptured = false;
            imageTouchLocation.X = imageTouchLocation.X * scale.X / SpriteScale;
            imageTouchLocation.Y = imageTouchLocation.Y * scale.Y / SpriteScale;
            PathPointsOrj[0] = PathPointsOrj[1] = PathPointsOrj[2] = PathPointsOrj[3] = imageTouchLocation;
            IsTex2dPaintChanged = true;
            IsTex2dPaintChangedForManuallyUpdate = true;
        }

        void ButtonClicked()
        {
            



        }


        //==========================
        // Draw
        //==========================
        public override void Draw(GameTime gameTime)
        {
            #region #00 CreateSpline

            // A disabled view neither stamps nor draws, so pending stroke points wait until it is
            // enabled again.
            if (!Enabled)
                return;

            // Brush changes requested through UpdateBrush are applied here, before stamping, so
            // pending points use the new tip.
            if (IsCreateBrush)
            {
                IsCreateBrush = false;
                CreateBrush();
            }
            
            // Stamping already recomposites the control target, so the layout flag is handled only
            // when nothing was stamped; otherwise it stays set for a later Draw.
            if (IsTex2dPaintChanged)
                DrawSpline();
            else if (IsUpdateLayout)
            {
                IsUpdateLayout = false;
                UpdateLayout();
            }
            #endregion
            //******************************
            //Draw RT2dControl
            //******************************

            if (!IsVisible)
                return;

            // During a component animation, its matrix is applied through the sprite batch;
            // otherwise the control target is drawn untransformed.
            if (IsComponentAnimation)
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, transformMatrix: MatrixComponentAnimation);
            else
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            // The fade shader is applied only while the fade runs; with Immediate sort mode, the
            // applied pass affects the draw that follows.
            if (FAnimationForFade.IsAnimation)
            {
                //Display backup image using transition
                EffFade.Parameters["Progress"].SetValue(Fade);
                EffFade.Parameters["TextureTransform"].SetValue(Text2DFade);
                EffFade.CurrentTechnique.Passes[0].Apply();
            }
            SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
            SBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Fills the whole canvas with color, discarding all strokes, then refreshes the view.
        /// </summary>
        public void Clear(Color color)
        {
            GraphicsDevice.SetRenderTarget(RT2dPaintBackup);
            GraphicsDevice.Clear(color);
            GraphicsDevice.SetRenderTarget(null);
            UpdateLayout();
        }
        /// <summary>
        /// A render target cannot be read while it is being drawn into. The canvas is therefore
        /// first copied to the scratch target, then drawn back through the invert shader.
        /// </summary>
        public void Invert()
        {
            GraphicsDevice.SetRenderTarget(RT2dPaintPass0);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            SBatch.Draw(RT2dPaintBackup, Vector2.Zero, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(RT2dPaintBackup);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            EffInvert.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(RT2dPaintPass0, Vector2.Zero, Color.White);
            SBatch.End();
     
            GraphicsDevice.SetRenderTarget(null);
            UpdateLayout();
        }
        /// <summary>
        /// Uses the same copy-and-redraw approach as Invert, drawing the copy back with the given
        /// sprite flip.
        /// </summary>
        public void FlipVH(SpriteEffects spriteEffect)
        {
            GraphicsDevice.SetRenderTarget(RT2dPaintPass0);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            SBatch.Draw(RT2dPaintBackup, Vector2.Zero, Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(RT2dPaintBackup);
            GraphicsDevice.Clear(Color.Transparent);          
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(
                    RT2dPaintPass0,
                    Vector2.Zero, null, Color.White, 0f, Vector2.Zero, 1f,
                    spriteEffect, 0f);
            SBatch.End();

            UpdateLayout();
        }
        
        /// <summary>
        /// Stamps every pending point into the canvas with the brush texture centred on BrushOrigin
        /// and scaled by BrushScale times HardnessScale. It then clears the list and refreshes the
        /// view.
        /// </summary>
        void DrawSpline()
        {
            IsTex2dPaintChanged = false;

            if (PathPoints.Count > 0)
                DrawCount++;

            GraphicsDevice.SetRenderTarget(RT2dPaintBackup);
            foreach (var pathPoint in PathPoints)
            {
                SBatch.Begin(SpriteSortMode.Immediate, BrushBlend);
                SBatch.Draw(Text2DBrush,
                    pathPoint, null, BrushColor, 0f,
                    BrushOrigin, BrushScale * HardnessScale, SpriteEffects.None, 0f);
                SBatch.End();
            }
            GraphicsDevice.SetRenderTarget(null);
            PathPoints.Clear();
            UpdateLayout();
        }

        /// <summary>
        /// Rebuilds the control target: first the background color, then the canvas at the current
        /// pan and zoom. Skipped entirely when IsVisible is false.
        /// </summary>
        public void UpdateLayout()
        {
            if (!IsVisible)
                return;


            GraphicsDevice.SetRenderTarget(RT2dControl);
            //Clear with control bg color
            GraphicsDevice.Clear(ControlBgColor);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.Draw(RT2dPaintBackup,
                SpritePos, null, Color.White, 0f,
                Vector2.Zero, SpriteScale, SpriteEffects.None, 0f);

            SBatch.End();            
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Only flags the change; CreateBrush runs in the next enabled Draw.
        /// </summary>
        public void UpdateBrush()
        {
            IsCreateBrush = true;
            IsBrushSizeChanged = true;
        }
        /// <summary>
        /// Stores the new values and flags the change; the brush is rebuilt in the next enabled
        /// Draw.
        /// </summary>
        public void UpdateBrush(float hardness, float brushSize)
        {
            Hardness = hardness;
            BrushSize = brushSize;
            IsCreateBrush = true;
            IsBrushSizeChanged = true;
        }
        /// <summary>
        /// Returns the maximum brush size: the average of the paint width and height,
        /// each divided by BrushScale, divided by the given ratio.
        /// A larger ratio gives a smaller maximum brush size.
        /// </summary>
        /// <param name="ratio">afftected when app init and settings</param>
        public float GetBrushSize(float ratio)
        {
            // Example: a 1024 x 768 canvas with BrushScale 1 and ratio 8 gives (1024 + 768) / 2 /
            // 8 = 112.
            return (((float)PaintSize.Width / BrushScale + ((float)PaintSize.Height / BrushScale)) / 2) / ratio;
        }

        /// <summary>
        /// Extra stamp scale for soft brushes, set by CreateBrush.
        /// </summary>
        float HardnessScale = 1f;

        /// <summary>
        /// Set by UpdateBrush and consumed by Draw.
        /// </summary>
        bool IsCreateBrush;
        /// <summary>
        /// Renders the brush tip: the one-pixel white texture is stretched over the brush target
        /// and shaded by the brush effect with the current Hardness and BrushSize.
        /// </summary>
        void CreateBrush()
        {
            // Same formula as GetBrushSize with MaxBrushSizeRatio; BrushScale and
            // MaxBrushSizeRatio must be set before LoadContent, which makes the first call.
            float textBrushSize = (((float)PaintSize.Width / BrushScale + ((float)PaintSize.Height / BrushScale)) / 2) / MaxBrushSizeRatio;

           // The target is created only once. Later calls redraw it at its first size, so changing
           // PaintSize, BrushScale or the ratio afterwards does not resize it.
           if (this.Text2DBrush == null)
                Text2DBrush = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)(textBrushSize), (int)(textBrushSize));                        
            
            BrushOrigin = new Vector2(Text2DBrush.Width / 2f, Text2DBrush.Height / 2f);
            // Softer brushes are stamped larger: Hardness 1 gives 1, and Hardness 0 gives about
            // 1.27.
            HardnessScale = 1f + ((1f - Hardness) / 3.7f);
            GraphicsDevice.SetRenderTarget(Text2DBrush);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            EffBrush.Parameters["Hardness"].SetValue(Hardness);
            EffBrush.Parameters["Zoom"].SetValue(BrushSize);
            EffBrush.Parameters["Alpha"].SetValue(1f);
            EffBrush.CurrentTechnique.Passes[0].Apply();
            SBatch.Draw(Text2DPoint,
               Vector2.Zero, null, Color.White, 0f,
               Vector2.Zero, textBrushSize, SpriteEffects.None, 0f);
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
        /// Tears the component down: removes it from the game's components, stops its animations
        /// and disposes every texture and render target it made. LoadContent must have run first,
        /// since this disposes the targets it created.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            this.Game.Components.Remove(this);
            FAnimationForFade.Unload();
            V4AnimationForResize.Unload();
            
            if (TransformAnimationComp!=null)
                TransformAnimationComp.Unload();
            if (ScaleAnimationComp!=null)
                ScaleAnimationComp.Unload();

            this.RT2dControl.Dispose();
            this.RT2dControl = null;
            this.RT2dPaintBackup.Dispose();
            this.RT2dPaintBackup = null;
            this.RT2dPaintPass0.Dispose();
            this.RT2dPaintPass0 = null;
            this.Text2DPoint.Dispose();
            this.Text2DPoint = null;
            this.Text2DFade.Dispose();
            this.Text2DFade = null;
            this.Text2DBrush.Dispose();
            this.Text2DBrush = null;
            this.Dispose();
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
