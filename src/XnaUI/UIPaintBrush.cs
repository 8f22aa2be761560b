/*
 * Turns pointer drags into lists of stamp points (DPoint) and hands each list to a drawing or an
 * erasing delegate. DragStarted resets per-stroke state and seeds a four-point window. Each
 * accepted Drag point slides that window, and CalcPoints samples a Catmull-Rom curve through it,
 * emitting a stamp whenever the travelled distance passes the current spacing. Each stamp's
 * rotation, scale, alpha and color come from a mode chosen through the Set* methods: static,
 * random, animated, ramped with distance, or point-to-point. The animation objects advance one
 * step per stamp. Textures are either one texture (loaded, supplied, or rendered through an
 * effect) or an array picked in the order given by Handicap; Dispose releases them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XNAAnimation;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SharedClasses;

namespace XnaUI
{
    public class UIPaintBrush
    {
        public BlendState BlendState = BlendState.AlphaBlend;
        /// <summary>
        /// When true, DragCompleted sets TextureMapIndex back to 0, so each stroke of a texture-map
        /// brush starts at the first Handicap entry; otherwise the sequence carries over into the
        /// next stroke.
        /// </summary>
        public bool IsResetTextureMapIndexAfterTouchUp = false;

        /// <summary>
        /// Both this and IsDispose are set only by Dispose, and always together.
        /// </summary>
        public bool IsDisposing { get; private set; }
        public bool IsDispose { get; private set; }
        /// <summary>
        /// Set by the array and sheet CreateBrush overloads; it switches the Text2DBrush getter
        /// from the single texture to the Handicap-indexed array.
        /// </summary>
        public bool IsTextureMap { get; private set; }
        Effect EffHardness = LoaddedEffects.HardnessBrush;
        /// <summary>
        /// Position in Handicap, not a texture index. Each emitted texture-map stamp advances it by
        /// one, and it wraps to 0 after the last entry.
        /// </summary>
        public int TextureMapIndex = 0;
        /// <summary>
        /// A stamp whose texture index differs from a run of more than this many equal indices is
        /// held back in LastIndexDPoint instead of being emitted at once.
        /// </summary>
        public int MaxIndexSameCount = 5;

        public Texture2D[] Text2DBrushes;

        public Texture2D _text2DBrush;
        /// <summary>
        /// In texture-map mode the getter returns the texture that Handicap[TextureMapIndex] points
        /// to, so width and height reads in CalcPoints follow the current sequence position; the
        /// setter only writes the single-texture field, which the getter ignores in that mode.
        /// </summary>
        public Texture2D Text2DBrush
        {
            get
            {
                if (IsTextureMap)
                {
                    // Handicap maps sequence positions to texture indices; for example {0, 0, 1}
                    // gives texture 0 twice, then texture 1, then repeats.
                    int i = Handicap[TextureMapIndex];
                    return Text2DBrushes[i];
                }
                else
                {
                    return _text2DBrush;
                }
            }
            private set { _text2DBrush = value; }
        }

        /// <summary>
        /// The stamp held back by the run check in CalcPoints; it is emitted later by CalcPoints or
        /// flushed by DragCompleted.
        /// </summary>
        DPoint? LastIndexDPoint;
        int lastIndexSameCount = 0;
        /// <summary>
        /// DragStarted sets this to -2. Handicap values index an array and so are never negative,
        /// which means the first comparison in a stroke never counts as a repeat.
        /// </summary>
        int lastIndex;

        public bool IsMultiTouchStartedCurrentTouchSesion = false;

        //parameters
        public DrawingFunction DrawingFunc;
        /// <summary>
        /// PaintMode decides which of DrawingFunc and ErasingFunc receives each stamp list.
        /// </summary>
        public DrawingFunction ErasingFunc;
        public ColorModes ColorMode { get; private set; }
        RotationModes RotationMode = RotationModes.Static;
        ScaleModes ScaleMode = ScaleModes.Static;
        public AlphaModes AlphaMode = AlphaModes.Static;
        PaintModes PaintMode = PaintModes.Paint;
        public ColorAdjustmentModes ColorAdjustmentMode;

        public bool IsSizeAdjustmentSupported { get; set; }
        public bool IsHardnessAdjustmentSupported { get; set; } = false;
        public bool IsBrushAlphaAdjustmentSupported { get; set; } = false;
        public bool IsColorAdjustmentSupported { get; set; } = false;
        /// <summary>
        /// Set to true only by the constructor taking a Vector2 scale, whose texture is rendered by
        /// CreateBrush() instead of being loaded.
        /// </summary>
        public bool IsClassicBrush { get; private set; } = false;

        /// <summary>
        /// Not read in this class; SetPointToPointRotation sets it to flip both axes.
        /// </summary>
        public SpriteEffects SpriteEffect { get; set; }

        /// <summary>
        /// Centre of the single texture, set by the single-texture and classic CreateBrush
        /// overloads; CalcPoints uses it as the default stamp origin.
        /// </summary>
        Vector2 Origin { get; set; } // rotation middle

        /// <summary>
        /// Multiplies TextureSize on each axis to size the procedural render target; TextureSize 40
        /// with (1, 0.5) gives a 40×20 texture.
        /// </summary>
        Vector2 ClassicBrushCreatingScale = Vector2.One;

        /// <summary>
        /// Offset distance of a scattered stamp as a fraction of the current spacing.
        /// </summary>
        float Scatter;
        /// <summary>
        /// When true, DragStarted prepares a stamp at the touch point itself before any movement.
        /// </summary>
        public bool IsTouchToStart = false;
        /// <summary>
        /// When false, CalcPoints recomputes the spacing from the travel direction at every sample.
        /// </summary>
        bool IsFixedSize = true;

        /// <summary>
        /// Sliding window of the four most recent accepted points. Drag appends a point and drops
        /// the oldest, and CalcPoints draws the curve between the middle two.
        /// </summary>
        List<Vector2> PathPoints; // for spline
        Vector2 lastPathPoint = Vector2.Zero;
        Vector2 currentPathPoint = Vector2.Zero;

        /// <summary>
        /// Count of points Drag accepted in this stroke; DragCompleted adds the end-texture stamp
        /// only when it exceeds MinMoventmentForEnd.
        /// </summary>
        int Moventment = 0;
        /// <summary>
        /// The last scatter angle in degrees; it decides which of two ranges the next scatter angle
        /// is drawn from.
        /// </summary>
        int LastRandomAngle = 0;
        /// <summary>
        /// Working spacing in pixels between stamps, derived from the BrushFlow multiplier, texture
        /// width, scales and Zoom.
        /// </summary>
        float brushFlow = 0;
        /// <summary>
        /// Time step per stamp rather than a frame rate. The Set*Animated methods turn step counts
        /// into durations as fps * step, and CalcPoints advances every animation by fps per stamp.
        /// </summary>
        public float fps;
        /// <summary>
        /// Minimum spacing in pixels; it also sets the minimum distance a new point must move
        /// before Drag accepts it.
        /// </summary>
        public float MinimumBrushFlow;
        /// <summary>
        /// When true, hue changes are written to the Hue effect's "hue" parameter instead of being
        /// turned into BrushRGBColor.
        /// </summary>
        public bool IsColorSpaceHsv = false;

        public int MinMoventmentForEnd;

        /// <summary>
        /// X holds hue in degrees; Y and Z hold saturation and brightness in 0–1, as ColorFromHsb
        /// reads them.
        /// </summary>
        Vector3 HSBValues { get; set; }
        RGBColor _brushRGBColor;
        RGBColor BrushRGBColor { get { return _brushRGBColor; } set { _brushRGBColor = value; } }

        int _Alpha;
        public int Alpha { get { return _Alpha; } set { _Alpha = value; } }

        float _scale;
        public float Scale
        { get
            { return 1f * _scale; }
            set
            {_scale = value; } }
        /// <summary>
        /// Factor from texture pixels to the requested TextureSize, set by each CreateBrush
        /// overload. For example, a 128-px texture with TextureSize 32 gives 0.25; the classic
        /// constructor uses 1 because its texture is already rendered at TextureSize.
        /// </summary>
        public float StartScale { get; set; }

        float _rotation;
        public float Rotation { get { return _rotation; } set { _rotation = value; } }

        public int TextureSize { get; set; }
        public float Zoom { get; set; }
        /// <summary>
        /// Passed to the hardness and brush effects; for single textures, exactly 1 skips
        /// AdjustHardness.
        /// </summary>
        public float Hardness { get; set; }

        float _brushFlow;
        /// <summary>
        /// Spacing multiplier relative to texture width; 0.25 places stamps a quarter of the scaled
        /// width apart.
        /// </summary>
        public float BrushFlow { get { return _brushFlow; } set { _brushFlow = value; } }

        public Vector2 Point_1 { get; set; }
        public Vector2 Point_2 { get; set; }
        public bool IsShowBrushCursor { get; set; } = false;

        // is size
        public float SizeAdjustmentStart { get; set; }
        public float SizeAdjustmentEnd { get; set; }

        // is hardness adj
        public float HardnessAdjustmentStart { get; set; }
        public float HardnessAdjustmentEnd { get; set; }

        // is alpha adj
        public float BrushAlphaAdjustmentStart { get; set; }
        public float BrushAlphaAdjustmentEnd { get; set; }


        #region Additional options
        /// <summary>
        /// Enables the random sideways offset applied to each stamp in CalcPoints.
        /// </summary>
        bool IsScatter;
        /// <summary>
        /// Texture indices used for the first and last stamp of a stroke; -1 means none.
        /// </summary>
        int TextureStart, TextureEnd;
        int[] Handicap;

        Random Rnd;
        // int, rotation animation
        bool IsFirstDPointAvaible = false;
        DPoint FirstDPoint;
        /// <summary>
        /// Last stamp CalcPoints emitted; DragCompleted reuses its position and color for the
        /// end-texture stamp.
        /// </summary>
        DPoint LastDPoint;
        float totalDistance = 0;
        /// <summary>
        /// When true, spacing is measured along the sampled curve as a running sum; when false, it
        /// is the straight distance from the last stamp.
        /// </summary>
        public bool IsCalcSummingDistance = false;

        int RotationRandomStart, RotationRandomEnd;
        /// <summary>
        /// RotationRatio is in degrees per pixel of window distance, derived by SetIncreaseRotation
        /// or SetDecreaseRotation.
        /// </summary>
        float RotationRatio, RotationMin, RotationMax;
        FloatAnimation FAnimationRotation { get; set; }

        // float, scale animation
        float ScaleRandomStart, ScaleRandomEnd, ScaleRatio, ScaleMin, ScaleMax;
        FloatAnimation FAnimationScale { get; set; }

        // int, alpha animation
        int AlphaRandomStart, AlphaRandomEnd;
        /// <summary>
        /// AlphaRatio is in alpha units per pixel of window distance.
        /// </summary>
        float AlphaRatio;
        int AlphaMin, AlphaMax;
        FloatAnimation FAnimationAlpha { get; set; }

        // rgb color animation
        int ColorRandomStart, ColorRandomEnd;
        /// <summary>
        /// Per-component hue/saturation/brightness ranges; HueRatio is the change per pixel for
        /// each component.
        /// </summary>
        Vector3 HueRatio, HueMin, HueMax;
        Vector3Animation FAnimationRGBColor { get; set; }
        Vector3Animation FAnimationHueColor { get; set; }

        // optimizations
        FloatAnimation FAnimationFastDrawAlpha { get; set; }
        FloatAnimation FAnimationFastDrawScale { get; set; }
        #endregion

        #region ***** Constructors *****
        /// <summary>
        /// Builds a procedural brush. IsClassicBrush and ClassicBrushCreatingScale must be set
        /// before CreateBrush(), which sizes its render target from them.
        /// </summary>
        public UIPaintBrush(RGBColor brushRGBColor, int brushAlpha, float hardness, Vector2 scale, float rotation, float brushFlow, int textureSize, float zoom)
        {
            this.BrushRGBColor = brushRGBColor;
            this.Alpha = brushAlpha;
            this.Rotation = rotation;
            this.Zoom = zoom;

            this.Hardness = hardness;
            this.BrushFlow = brushFlow;
            this.TextureSize = textureSize;
            this.IsColorSpaceHsv = false;
            this.StartScale = 1;

            Init();
            IsClassicBrush = true;
            ClassicBrushCreatingScale = scale;
            CreateBrush();
        }

        /// <summary>
        /// Cuts a sprite sheet loaded from path into a cols×rows grid, keeping the first count
        /// cells in row-major order; start and end are texture indices for the stroke ends, or -1
        /// for none.
        /// </summary>
        public UIPaintBrush(RGBColor brushRGBColor, int brushAlpha, float hardness, float scale, float rotation, float brushFlow, int textureSize, int col, int row, int count, int start, int end, int[] handicap, string path)
        {
            this.BrushRGBColor = brushRGBColor;
            this.Alpha = brushAlpha;
            this.Scale = scale;
            this.Rotation = rotation;
            this.Zoom = 1;

            this.Hardness = hardness;
            this.BrushFlow = brushFlow;
            this.TextureSize = textureSize;
 
            Init();
            CreateBrush(col, row, count, start, end, handicap, path);
        }

        /// <summary>
        /// Fetches each named texture from the TexturesMap, which CreateBrush unloads afterwards.
        /// </summary>
        public UIPaintBrush(RGBColor brushRGBColor, int brushAlpha, float hardness, float scale, float rotation, float brushFlow, int textureSize, TexturesMap textureMap, int start, int end, int[] handicap, string[] paths)
        {
            this.BrushRGBColor = brushRGBColor;
            this.Alpha = brushAlpha;
            this.Scale = scale;
            this.Rotation = rotation;
            this.Zoom = 1;

            this.Hardness = hardness;
            this.BrushFlow = brushFlow;
            this.TextureSize = textureSize;
            
            Init();
            CreateBrush(textureMap, start, end, handicap, paths);
        }

        /// <summary>
        /// The supplied sheet texture is disposed after being cut into cells, so the caller must
        /// not use it again.
        /// </summary>
        public UIPaintBrush(RGBColor brushRGBColor, int brushAlpha, float hardness, float scale, float rotation, float brushFlow, int textureSize, int col, int row, int count, int start, int end, int[] handicap, Texture2D tex2d)
        {
            this.BrushRGBColor = brushRGBColor;
            this.Alpha = brushAlpha;
            this.Scale = scale;
            this.Rotation = rotation;
            this.Zoom = 1;

            this.Hardness = hardness;
            this.BrushFlow = brushFlow;
            this.TextureSize = textureSize;
           
            Init();
            CreateBrush(col,row,count, start, end, handicap, tex2d);
        }

        /// <summary>
        /// Loads one texture per path into the texture-map array.
        /// </summary>
        public UIPaintBrush(RGBColor brushRGBColor, int brushAlpha, float hardness, float scale, float rotation, float brushFlow, int textureSize, int start, int end, int[] handicap, string[] paths)
        {
            this.BrushRGBColor = brushRGBColor;
            this.Alpha = brushAlpha;
            this.Scale = scale;
            this.Rotation = rotation;
            this.Zoom = 1;

            this.Hardness = hardness;
            this.BrushFlow = brushFlow;
            this.TextureSize = textureSize;
           
            Init();
            CreateBrush(start, end, handicap, paths);
        }

        /// <summary>
        /// The array is kept by reference, and Dispose disposes every texture in it.
        /// </summary>
        public UIPaintBrush(RGBColor brushRGBColor, int brushAlpha, float hardness, float scale, float rotation, float brushFlow, int textureSize, int start, int end, int[] handicap, Texture2D[] textures)
        {
            this.BrushRGBColor = brushRGBColor;
            this.Alpha = brushAlpha;
            this.Scale = scale;
            this.Rotation = rotation;
            this.Zoom = 1;

            this.Hardness = hardness;
            this.BrushFlow = brushFlow;
            this.TextureSize = textureSize;
            
            Init();
            CreateBrush(start, end, handicap, textures);
        }

        /// <summary>
        /// Single-texture brush loaded from path; a Hardness other than 1 is baked into the
        /// texture.
        /// </summary>
        public UIPaintBrush(RGBColor brushRGBColor, int brushAlpha, float hardness, float scale, float rotation, float brushFlow, int textureSize, string path)
        {
            this.BrushRGBColor = brushRGBColor;
            this.Alpha = brushAlpha;
            this.Scale = scale;
            this.Rotation = rotation;
            this.Zoom = 1;

            this.Hardness = hardness;
            this.BrushFlow = brushFlow;
            this.TextureSize = textureSize;
           
            Init();
            CreateBrush(path);
        }

        /// <summary>
        /// The brush takes ownership of text2D: AdjustHardness disposes it when Hardness is not 1,
        /// and Dispose disposes whatever texture remains.
        /// </summary>
        public UIPaintBrush(RGBColor brushRGBColor, int brushAlpha, float hardness, float scale, float rotation, float brushFlow, int textureSize, Texture2D text2D)
        {
            this.BrushRGBColor = brushRGBColor;
            this.Alpha = brushAlpha;
            this.Scale = scale;
            this.Rotation = rotation;
            this.Zoom = 1;

            this.Hardness = hardness;
            this.BrushFlow = brushFlow;
            this.TextureSize = textureSize;
            
            Init();
            CreateBrush(text2D);
        }

        /// <summary>
        /// Creates the path window, random source and animation objects, so every constructor calls
        /// it before CreateBrush. Calling it again later replaces the animation objects and drops
        /// any animation configured on the old ones.
        /// </summary>
        public void Init()
        {
            PathPoints = new List<Vector2>{Vector2.Zero, Vector2.Zero, Vector2.Zero, Vector2.Zero};

            Rnd = new Random();
            fps = 0.016666668f; // 1 / 60

            FAnimationAlpha = new FloatAnimation();
            FAnimationScale = new FloatAnimation();
            FAnimationRotation = new FloatAnimation();
            FAnimationRGBColor = new Vector3Animation();
            FAnimationHueColor = new Vector3Animation();

            FAnimationFastDrawAlpha = new FloatAnimation();
            FAnimationFastDrawScale = new FloatAnimation();
        }
        #endregion

        /// <summary>
        /// Begins a stroke. It clears run-tracking state, fills the window with the touch point,
        /// restarts mode values, sets the first spacing, and with IsTouchToStart prepares the touch
        /// stamp.
        /// </summary>
        public void DragStarted(Vector2 point)
        {
            LastIndexDPoint = null;
            lastIndexSameCount = 0;
            lastIndex = -2;

            // Filling all four slots with the touch point makes the first curve segments start
            // exactly at the touch point.
            PathPoints = null;
            PathPoints = new List<Vector2> { point, point, point, point };
            lastPathPoint = currentPathPoint = point;
            totalDistance = 0;
            Moventment = 0;

            // Animated modes restart, increasing ramps start from their minimum and decreasing
            // ramps from their maximum; static and random values stay as they are.
            switch (RotationMode)
            {
                case RotationModes.Animated:
                    FAnimationRotation.ReInit();
                    break;

                case RotationModes.Increase:
                    Rotation = RotationMin;
                    break;

                case RotationModes.Decrease:
                    Rotation = RotationMax;
                    break;
            }

            switch (ScaleMode)
            {
                case ScaleModes.Animated:
                    FAnimationScale.ReInit();
                    break;

                case ScaleModes.Increase:
                    Scale = ScaleMin;
                    break;

                case ScaleModes.Decrease:
                    Scale = ScaleMax;
                    break;
            }

            switch (AlphaMode)
            {
                case AlphaModes.Animated:
                    FAnimationAlpha.ReInit();
                    break;

                case AlphaModes.Random:
                    // Random.Next excludes the upper bound, so (50, 255) yields 50 to 254.
                    Alpha = Rnd.Next(AlphaRandomStart, AlphaRandomEnd);
                    break;

                case AlphaModes.Increase:
                    Alpha = AlphaMin;
                    break;

                case AlphaModes.Decrease:
                    Alpha = AlphaMax;
                    break;
            }

            switch (ColorMode)
            {
                case ColorModes.AnimatedRGB:
                    FAnimationRGBColor.ReInit();
                    break;

                case ColorModes.AnimatedHue:
                    FAnimationHueColor.ReInit();
                    break;

                case ColorModes.IncreaseHue:
                    HSBValues = HueMin;
                    break;

                case ColorModes.DecreaseHue:
                    HSBValues = HueMax;
                    break;
            }

            // Initial spacing: width 64, BrushFlow 0.25, Scale 1, StartScale 0.5 and Zoom 1 give 8
            // px. In texture-map mode the width is that of the texture at the current sequence
            // position.
            brushFlow = Text2DBrush.Width * BrushFlow * Scale * StartScale * Zoom;

            Texture2D tex2d = null;
            int index = 0;

            if (IsTouchToStart)
            {
                if (IsTextureMap)
                {
                    // A TextureStart of -1 uses the normal sequence; otherwise the fixed start
                    // texture is used.
                    if (TextureStart != -1)
                    {
                        index = TextureStart;
                    }
                    else
                    {
                        // The index is read before the wrap check, so TextureMapIndex must already
                        // be in range; the sequence position is not advanced here.
                        index = Handicap[TextureMapIndex];

                        if (TextureMapIndex > Handicap.Length - 1)
                        {
                            TextureMapIndex = 0;
                        }
                    }

                    tex2d = Text2DBrushes[index];
                    // Recording the index makes the run check in CalcPoints treat the touch stamp
                    // as the previous texture.
                    lastIndex = index;
                }
                else
                    tex2d = Text2DBrush;

                IsFirstDPointAvaible = true;
                FirstDPoint = new DPoint
                {
                    Index = index,
                    Position = point,
                    RgbColor = BrushRGBColor,
                    Alpha = Alpha,
                    Origin = new Vector2(tex2d.Width / 2f, tex2d.Height / 2f),
                    Rotation = Rotation,
                    Scale = Scale * StartScale
                };

                // Passing true forces one sample, so the touch stamp is emitted at once. With
                // point-to-point rotation no direction exists yet, so the stamp waits for the
                // first CalcPoints from Drag, which copies the rotation into it.
                if (RotationMode != RotationModes.PointToPoint)
                {
                    CalcPoints(true);
                }
            }
        }

        /// <summary>
        /// Accepts a point only if it lies farther than MinimumBrushFlow from the newest window
        /// point; with a minimum of 2, a move of 1.5 px is ignored.
        /// </summary>
        public void Drag(Vector2 point)
        {
            if (Vector2.Distance(point, PathPoints[3]) > MinimumBrushFlow)
            {
                Moventment++;

                PathPoints.Add(point);

                // The window always holds four points after DragStarted, so every accepted point
                // makes five, the oldest is dropped, and one curve segment is rendered.
                if (PathPoints.Count == 5)
                {
                    PathPoints.RemoveAt(0);
                    CalcPoints();
                }
            }
        }

        /// <summary>
        /// Ends a stroke. It flushes any held-back run stamp, optionally resets the texture
        /// sequence, and adds an end-texture stamp if the stroke moved enough.
        /// </summary>
        public void DragCompleted(Vector2 point)
        {
            if (LastIndexDPoint.HasValue)
                (PaintMode == PaintModes.Paint ? DrawingFunc : ErasingFunc).Invoke(new List<DPoint> { LastIndexDPoint.Value });

            if (IsTextureMap && IsResetTextureMapIndexAfterTouchUp)
                TextureMapIndex = 0;

            // The end stamp copies the last emitted stamp's position and color but swaps in
            // TextureEnd and that texture's centre as origin.
            if (IsTextureMap && TextureEnd != -1 && Moventment > MinMoventmentForEnd)
            {
                Texture2D tex2d = Text2DBrushes[TextureEnd];
                LastDPoint.Index = TextureEnd;
                LastDPoint.Origin = new Vector2(tex2d.Width / 2f, tex2d.Height / 2f);
                (PaintMode == PaintModes.Paint ? DrawingFunc : ErasingFunc).Invoke(new List<DPoint> { LastDPoint });
            }

            // Collapsing the window onto the final point keeps the next Drag distance check
            // relative to where this stroke ended.
            PathPoints[0] = PathPoints[1] = PathPoints[2] = PathPoints[3] = point;
        }

        #region ***** Calculate other *****
        /// <summary>
        /// Catmull-Rom spline through four control points, evaluated between p1 and p2: t = 0
        /// returns p1 and t = 1 returns p2, with p0 and p3 shaping the tangents.
        /// </summary>
        Vector2 PointOnCurve(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
        {
            Vector2 r = new Vector2();
            float t2 = t * t;
            float t3 = t2 * t;
            r.X = .5f * (2f * p1.X + (-p0.X + p2.X) * t + (2f * p0.X - 5f * p1.X + 4f * p2.X - p3.X) * t2 + (-p0.X + 3f * p1.X - 3f * p2.X + p3.X) * t3);
            r.Y = .5f * (2f * p1.Y + (-p0.Y + p2.Y) * t + (2f * p0.Y - 5f * p1.Y + 4f * p2.Y - p3.Y) * t2 + (-p0.Y + 3f * p1.Y - 3f * p2.Y + p3.Y) * t3);
            return r;
        }

        /// <summary>
        /// Renders the current window. It updates ramped values from the window distance, samples
        /// the curve segment, and emits a stamp whenever the accumulated distance exceeds the
        /// spacing. Each stamp's properties come from the animation, random or texture-map state,
        /// and all stamps go to the delegate in one call.
        /// </summary>
        void CalcPoints(bool updateValues = false)
        {
            // Chord length from the oldest to the newest window point, used both as the number of
            // curve samples and as the distance that drives the ramp modes.
            float distance1 = Vector2.Distance(PathPoints[0], PathPoints[3]);

            // Forcing 1 makes the loop run once at t = 0, which yields PathPoints[1]; at stroke
            // start that is the touch point.
            if (updateValues)
                distance1 = 1;

            Vector2 origin = Origin;

            if (brushFlow < MinimumBrushFlow)
                brushFlow = MinimumBrushFlow;

            // Each call recomputes the target from ScaleMin using only this window's distance, so
            // the value does not accumulate across calls. With distance 40 and spacing 8, duration
            // is 5; ScaleMin 0.5 and ScaleRatio 0.1 then target 1.0, animated over 5 steps. Under
            // 2 steps the target is applied directly and without the ScaleMax clamp.
            switch (ScaleMode)
            {
                case ScaleModes.Increase:
                {
                    float oldScale = Scale;
                    float duration = distance1 / brushFlow;
                    float scale = (ScaleMin) + (duration * ScaleRatio);

                    if (duration < 2)
                    {
                        Scale = scale;
                        FAnimationScale.Stop();
                    }
                    else
                    {
                            if (scale > ScaleMax)
                                scale = ScaleMax;

                        // Passing false for isModeAnimated keeps ScaleMode as Increase while the
                        // animation moves toward the target.
                        SetAnimatedScale(oldScale, scale, duration, false, false, false);
                    }
                }
                    break;

                case ScaleModes.Decrease:
                {
                    float oldScale = Scale;
                    float duration = distance1 / brushFlow;
                    float scale = (ScaleMax) - (duration * ScaleRatio);

                    if (duration < 2)
                    {
                        Scale = scale;
                        FAnimationScale.Stop();
                    }
                    else
                    {
                        if (scale < ScaleMin)
                            scale = ScaleMin;

                        SetAnimatedScale(oldScale, scale, duration, false, false, false);
                    }
                }
                    break;
            }

            switch (RotationMode)
            {
                case RotationModes.PointToPoint:
                    // Angle of the vector from the newest point back to an older one, converted
                    // from radians to degrees; when scale is also point-to-point the previous
                    // point is used. Moving right gives 180°, and the both-axis flip set by
                    // SetPointToPointRotation adds another 180° turn.
                    int pointIndex = ScaleMode == ScaleModes.PointToPoint ? 2 : 0;
                    Vector2 line = PathPoints[pointIndex] - PathPoints[3];
                    Rotation = (float)Math.Atan2(line.Y, line.X) / 0.017453292f;
                    break;

                case RotationModes.Increase:
                    {
                        float oldRotation = Rotation;
                        // Unlike scale, rotation ramps with distance in pixels. For example,
                        // SetIncreaseRotation(0, 90, 180) gives 0.5 degrees per pixel, so a 20-px
                        // window targets 10.
                        float rotation = (RotationMin) + (distance1 * RotationRatio);
                        float duration = distance1 / brushFlow;

                        if (duration < 2)
                        {
                            Rotation = rotation;
                            FAnimationRotation.Stop();
                        }
                        else
                        {
                            if (rotation > RotationMax)
                                rotation = RotationMax;

                            SetAnimatedRotation(oldRotation, rotation, duration, false, false, false);
                        }
                    }
                    break;

                case RotationModes.Decrease:
                    {
                        float oldRotation = Rotation;
                        float rotation = (RotationMax) - (distance1 * RotationRatio);
                        float duration = distance1 / brushFlow;

                        if (duration < 2)
                        {
                            Rotation = rotation;
                            FAnimationRotation.Stop();
                        }
                        else
                        {
                            if (rotation < RotationMin)
                                rotation = RotationMin;

                            SetAnimatedRotation(oldRotation, rotation, duration, false, false, false);
                        }
                    }
                    break;
            }

            switch (AlphaMode)
            {
                case AlphaModes.Increase:
                    {
                        float oldAlpha = Alpha;
                        // Alpha ramps with pixel distance; the direct branch truncates to int, so
                        // 37.9 becomes 37.
                        float alpha = (AlphaMin) + (distance1 * AlphaRatio);
                        float duration = distance1 / brushFlow;

                        if (duration < 2)
                        {
                            Alpha = (int)alpha;
                            FAnimationAlpha.Stop();
                        }
                        else
                        {
                            if (alpha > AlphaMax)
                                alpha = AlphaMax;

                            SetAnimatedAlpha(oldAlpha, alpha, duration, false, false, false);
                        }
                    }
                    break;

                case AlphaModes.Decrease:
                    {
                        float oldAlpha = Alpha;
                        float alpha = (AlphaMax) - (distance1 * AlphaRatio);
                        float duration = distance1 / brushFlow;

                        if (duration < 2)
                        {
                            Alpha = (int)alpha;
                            FAnimationAlpha.Stop();
                        }
                        else
                        {
                            if (alpha < AlphaMin)
                                alpha = AlphaMin;

                            SetAnimatedAlpha(oldAlpha, alpha, duration, false, false, false);
                        }
                    }
                    break;
            }

            switch (ColorMode)
            {
                case ColorModes.IncreaseHue:
                    {
                        Vector3 oldHue = HSBValues;
                        // Each of hue, saturation and brightness ramps separately with pixel
                        // distance. The result goes to BrushRGBColor, or to the Hue effect when
                        // IsColorSpaceHsv is set.
                        Vector3 hue = HueMin + (distance1 * HueRatio);
                        float duration = distance1 / brushFlow;

                        if (duration < 2)
                        {
                            HSBValues = hue;

                            if (!IsColorSpaceHsv)
                                BrushRGBColor = ColorFromHsb(HSBValues.X, HSBValues.Y, HSBValues.Z);
                            else
                                LoaddedEffects.Hue.Parameters["hue"].SetValue(HSBValues.X);

                            FAnimationHueColor.Stop();
                        }
                        else
                        {
                            // The clamp is per component, so one channel can stop at its maximum
                            // while the others keep rising.
                            hue.X = hue.X > HueMax.X ? HueMax.X : hue.X;
                            hue.Y = hue.Y > HueMax.Y ? HueMax.Y : hue.Y;
                            hue.Z = hue.Z > HueMax.Z ? HueMax.Z : hue.Z;
                            SetAnimatedHue(oldHue, hue, duration, false, false, false);
                        }
                    }
                    break;

                case ColorModes.DecreaseHue:
                    {
                        Vector3 oldHue = HSBValues;
                        Vector3 hue = HueMax - (distance1 * HueRatio);
                        float duration = distance1 / brushFlow;

                        if (duration < 2)
                        {
                            HSBValues = hue;

                            if (!IsColorSpaceHsv)
                                BrushRGBColor = ColorFromHsb(HSBValues.X, HSBValues.Y, HSBValues.Z);
                            else
                                LoaddedEffects.Hue.Parameters["hue"].SetValue(HSBValues.X);

                            FAnimationHueColor.Stop();
                        }
                        else
                        {
                            hue.X = hue.X < HueMin.X ? HueMin.X : hue.X;
                            hue.Y = hue.Y < HueMin.Y ? HueMin.Y : hue.Y;
                            hue.Z = hue.Z < HueMin.Z ? HueMin.Z : hue.Z;
                            SetAnimatedHue(oldHue, hue, duration, false, false, false);
                        }
                    }
                    break;
            }
            
            List<DPoint> lp = new List<DPoint>();

            // The loop runs ceil(distance1) times with t stepping by 1/distance1; a 10.4-px window
            // gives 11 samples.
            for (int i = 0; i < distance1; i++)
            {
                //Точки по кривой PointOnCurve
                currentPathPoint = PointOnCurve(PathPoints[0], PathPoints[1], PathPoints[2], PathPoints[3], (1f / distance1) * i);

                // Point-to-point scale replaces sampling. The stamp goes at the newest point and
                // is scaled to span the last segment: length 30, BrushFlow 0.5 and width 60 give
                // Scale 1. The spacing is set just under that length so the stamp fires, and
                // distance1 = 1 ends the loop after this pass.
                if (ScaleMode == ScaleModes.PointToPoint)
                {
                    lastPathPoint = PathPoints[2];
                    currentPathPoint = PathPoints[3];
                    float distabce = Vector2.Distance(PathPoints[2], PathPoints[3]);
                    Scale = (distabce / BrushFlow) / Text2DBrush.Width;
                    brushFlow = distabce - 0.0001f;
                    distance1 = 1;

                    // For a single texture the origin moves to the right-middle edge, so the stamp
                    // ends at the newest point; with point-to-point rotation too, the origin is
                    // the top-left corner.
                    if (!IsTextureMap)
                    {
                        if (ScaleMode == ScaleModes.PointToPoint && RotationMode == RotationModes.PointToPoint)
                            origin = Vector2.Zero;
                        else
                            origin = new Vector2(Text2DBrush.Width, Text2DBrush.Height / 2f);
                    }
                }

                // The spacing follows the texture's extent along the travel direction: horizontal
                // motion measures the width, vertical motion the height, and diagonals fall in
                // between. StartScale is not part of this product.
                if (!IsFixedSize)
                {
                    float x1 = lastPathPoint.X;
                    float y1 = lastPathPoint.Y;

                    Vector2 point2 = new Vector2(currentPathPoint.X - lastPathPoint.X, currentPathPoint.Y - lastPathPoint.Y);
                    float rotation = (float)Math.Atan2(point2.Y, point2.X);

                    float x2 = x1 + (Text2DBrush.Width * (float)Math.Cos(rotation));
                    float y2 = y1 + (Text2DBrush.Height * (float)Math.Sin(rotation));

                    brushFlow = Vector2.Distance(lastPathPoint, new Vector2(x2, y2)) * BrushFlow * Scale * Zoom;
                }

                // In summing mode lastPathPoint follows every sample, so distance adds up along
                // the curve; otherwise it stays at the last stamp and distance is measured in a
                // straight line.
                if(IsCalcSummingDistance)
                {
                    totalDistance += Vector2.Distance(currentPathPoint, lastPathPoint);
                    lastPathPoint = currentPathPoint;
                }
                else
                {
                    totalDistance = Vector2.Distance(currentPathPoint, lastPathPoint);
                }

                if (totalDistance > brushFlow || updateValues)
                {
                    lastPathPoint = currentPathPoint;
                    totalDistance = 0;

                    Vector2 getPoints = currentPathPoint;

                    // The scatter angle alternates between 180–269 and 90–179 degrees relative to
                    // the backward direction. These two ranges mirror each other across the stroke
                    // line, so successive stamps swing to alternate sides. The offset length is
                    // Scatter times the spacing, so 0.5 with a 10-px spacing gives 5 px.
                    if (IsScatter)
                    {
                        Vector2 diff = PathPoints[2] - PathPoints[3];
                        int sm = 0, lg = 0;

                        if (LastRandomAngle < 180)
                        {
                            sm = 180;
                            lg = 270;
                        }
                        else
                        {
                            sm = 90;
                            lg = 180;
                        }

                        LastRandomAngle = Rnd.Next(sm, lg);
                        float angle2 = (float)Math.Atan2(diff.Y, diff.X) + LastRandomAngle * 0.0170000009f;
                        getPoints.X -= Scatter * brushFlow * (float)Math.Cos(angle2);
                        getPoints.Y -= Scatter * brushFlow * (float)Math.Sin(angle2);
                    }

                    #region ***** Animations Update *****
                    // Each emitted stamp calls Update with fps, while the Set*Animated methods set
                    // duration to fps * step, so step is an animation's length counted in stamps.
                    // Random values are drawn only while no animation runs.
                    if (FAnimationRotation.IsAnimation)
                    {
                        Rotation = FAnimationRotation.Update(fps);
                    }
                    else if (RotationMode == RotationModes.Random)
                    {
                        Rotation = Rnd.Next(RotationRandomStart, RotationRandomEnd);
                    }

                    if (FAnimationScale.IsAnimation)
                    {
                        Scale = FAnimationScale.Update(fps);
                    }
                    else if (ScaleMode == ScaleModes.Random)
                    {
                        // Drawing whole thousandths gives a fractional scale: the range 0.5–1.5
                        // becomes Next(500, 1500) / 1000, so 0.5 to 1.499.
                        Scale = (float)(Rnd.Next((int)(ScaleRandomStart * 1000), (int)(ScaleRandomEnd * 1000)) / 1000f);
                    }

                    if (FAnimationAlpha.IsAnimation)
                    {
                        Alpha = (int)FAnimationAlpha.Update(fps);
                    }
                    else if (AlphaMode == AlphaModes.Random)
                    {
                        Alpha = (int)Rnd.Next(AlphaRandomStart, AlphaRandomEnd);
                    }

                    // Only one color source applies per stamp. RGB animation comes first, then hue
                    // animation, then random color; RGB components are truncated to int.
                    if (FAnimationRGBColor.IsAnimation)
                    {
                        Vector3 result = FAnimationRGBColor.Update(fps);
                        BrushRGBColor = new RGBColor((int)result.X, (int)result.Y, (int)result.Z);
                    }
                    else if (FAnimationHueColor.IsAnimation)
                    {
                        HSBValues = FAnimationHueColor.Update(fps);

                        if (!IsColorSpaceHsv)
                            BrushRGBColor = ColorFromHsb(HSBValues.X, HSBValues.Y, HSBValues.Z);
                        else
                            LoaddedEffects.Hue.Parameters["hue"].SetValue(HSBValues.X);
                    }
                    else if (ColorMode == ColorModes.Random)
                    {
                        BrushRGBColor = new RGBColor(Rnd.Next(ColorRandomStart, ColorRandomEnd),
                                                    Rnd.Next(ColorRandomStart, ColorRandomEnd),
                                                    Rnd.Next(ColorRandomStart, ColorRandomEnd));
                    }
                    #endregion

                    #region ***** Texture Map *****
                    float bx = Text2DBrush.Width;

                    int index = 0;
                    bool skipUpdate = false;
                    // Spacing becomes half the current texture's width plus half the next one's,
                    // because TextureMapIndex advances in between. A 40-px texture followed by a
                    // 60-px one gives 50, the centre-to-centre gap of two touching stamps.
                    if (IsTextureMap)
                    {
                        bx = Text2DBrush.Width / 2f;

                        if (ScaleMode == ScaleModes.PointToPoint && RotationMode == RotationModes.PointToPoint)
                            origin = Vector2.Zero;
                        else if (ScaleMode == ScaleModes.PointToPoint)
                            origin = new Vector2(Text2DBrush.Width, Text2DBrush.Height / 2f);
                        else
                            origin = new Vector2(Text2DBrush.Width / 2f, Text2DBrush.Height / 2f);
                        
                        index = Handicap[TextureMapIndex];
                        TextureMapIndex++;

                        if (TextureMapIndex > Handicap.Length - 1)
                            TextureMapIndex = 0;

                        bx = bx + (Text2DBrush.Width / 2f);

                        // optimization
                        if (lastIndex == index)
                        {
                            lastIndexSameCount++;
                        }
                        else
                        {
                            if (lastIndexSameCount > MaxIndexSameCount)
                            {
                                skipUpdate = true;

                                if (LastIndexDPoint.HasValue)
                                    lp.Add(LastIndexDPoint.Value);

                                LastIndexDPoint = new DPoint()
                                {
                                    Index = index,
                                    Position = getPoints,
                                    RgbColor = BrushRGBColor,
                                    Alpha = Alpha,
                                    Origin = origin,
                                    Rotation = Rotation,
                                    Scale = Scale * StartScale
                                };
                            }

                            lastIndexSameCount = 0;
                            lastIndex = index;
                        }
                    }
                    #endregion

                    // The touch stamp from DragStarted replaces this stroke's first stamp. Only
                    // its rotation is refreshed, which is what lets point-to-point rotation apply
                    // to it.
                    if (IsFirstDPointAvaible)
                    {
                        IsFirstDPointAvaible = false;
                        FirstDPoint.Rotation = Rotation;
                        lp.Add(FirstDPoint);
                    }
                    else if(!skipUpdate)
                    {
                        LastDPoint = new DPoint
                        {
                            Index = index,
                            Position = getPoints,
                            RgbColor = BrushRGBColor,
                            Alpha = Alpha,
                            Origin = origin,
                            Rotation = Rotation,
                            Scale = Scale * StartScale
                        };

                        lp.Add(LastDPoint);
                    }

                    // Spacing for the next stamp: bx 64, BrushFlow 0.25, Scale 1, StartScale 0.5
                    // and Zoom 1 give 8 px, raised to MinimumBrushFlow if smaller.
                    brushFlow = bx * BrushFlow * Scale * StartScale * Zoom;

                    if (brushFlow < MinimumBrushFlow)
                        brushFlow = MinimumBrushFlow;
                }
            }

            // All stamps from this window go out in one delegate call, and nothing is sent when no
            // sample passed the spacing.
            if (lp.Count > 0)
            {
                if (PaintMode == PaintModes.Paint)
                {
                    DrawingFunc.Invoke(lp);
                }
                else
                {
                    ErasingFunc.Invoke(lp);
                }
            }
        }
        #endregion
        
        #region ***** Public *****
        /// <summary>
        /// Disposes every texture in the array, including one supplied by a caller, or else the
        /// single texture. It then unloads the animations, drops both delegates and forces a
        /// garbage collection.
        /// </summary>
        public void Dispose()
        {
            IsDisposing = true;
            IsDispose = true;

            if (Text2DBrushes != null)
            {
                for (int i = 0; i < Text2DBrushes.Length; i++)
                {
                    Text2DBrushes[i].Dispose();
                    Text2DBrushes[i] = null;
                }

                Text2DBrushes = null;
            }
            else
            {
                Text2DBrush.Dispose();
                Text2DBrush = null;
            }

            FAnimationAlpha.Unload();
            FAnimationScale.Unload();
            FAnimationRotation.Unload();
            FAnimationRGBColor.Unload();
            FAnimationHueColor.Unload();

            FAnimationFastDrawAlpha.Unload();
            FAnimationFastDrawScale.Unload();

            DrawingFunc = null;
            ErasingFunc = null;

            GC.Collect();
        }

        void CreateBrush(int textureStart, int textureEnd, int[] handicap, string[] paths)
        {
            TextureStart = textureStart;
            TextureEnd = textureEnd;
            Handicap = handicap;
            Text2DBrushes = new Texture2D[paths.Length];
            
            for(int i = 0; i < paths.Length; i++)
            {
                Texture2D tex = null;
                XnaHelper.LoadTexture(out tex, paths[i], true, false, false, false, true, false);
                Text2DBrushes[i] = tex;
            }

            IsTextureMap = true;
            // The Text2DBrush getter reads Handicap[TextureMapIndex] here, so Handicap must be
            // non-empty and its first reachable entry must be a valid texture index.
            StartScale = (float)TextureSize / (float)Text2DBrush.Height;
        }
        
        void CreateBrush(int textureStart, int textureEnd, int[] handicap, Texture2D[] textures)
        {
            TextureStart = textureStart;
            TextureEnd = textureEnd;
            Handicap = handicap;
            Text2DBrushes = textures;
            IsTextureMap = true;
            StartScale = (float)TextureSize / (float)Text2DBrush.Height;
        }

        /// <summary>
        /// Cell size uses integer division: a 512×256 sheet with 4 columns and 2 rows gives 128×128
        /// cells. Each cell is drawn at a negative offset so that it lands at the render target's
        /// origin. A count above cols * rows leaves the trailing entries null.
        /// </summary>
        void CreateBrush(int cols, int rows, int count, int textureStart, int textureEnd, int[] handicap, Texture2D texture)
        {
            TextureStart = textureStart;
            TextureEnd = textureEnd;
            Handicap = handicap;

            int w = texture.Width / cols;
            int h = texture.Height / rows;

            Text2DBrushes = new Texture2D[count];

            GraphicsDevice device = LoaddedEffects.GraphicsDevice;
            SpriteBatch sBatch = LoaddedEffects.SBatch;

            int curr = 0;
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    if(curr == count)
                        break;

                    RenderTarget2D rt2d = XnaHelper.CreateRenderTarget(device, w, h, RenderTargetUsage.DiscardContents);
                    device.SetRenderTarget(rt2d);
                    device.Clear(Color.Transparent);
                    sBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, 
                        null, null, null, null);
                    sBatch.Draw(texture, new Vector2(-j * w, -i * h), Color.White);
                    sBatch.End();
                    Text2DBrushes[curr] = rt2d;
                    curr++;
                }
            }

            // Restoring the default render target sends later drawing back to the back buffer; the
            // source sheet is then disposed because each cell now lives in its own target.
            device.SetRenderTarget(null);
            texture.Dispose();
            texture = null;

            IsTextureMap = true;
            // Scale comes from the cell width, so a 128-px cell with TextureSize 32 gives 0.25.
            StartScale = (float)TextureSize / (float)w;
        }

        /// <summary>
        /// Same slicing as the texture overload, but the sheet is loaded from path first and
        /// disposed afterwards.
        /// </summary>
        void CreateBrush(int cols, int rows, int count, int textureStart, int textureEnd, int[] handicap, string path)
        {
            TextureStart = textureStart;
            TextureEnd = textureEnd;
            Handicap = handicap;

            Texture2D texture = null;
            XnaHelper.LoadTexture(out texture, path, true, false, false, false, true, false);

            int w = texture.Width / cols;
            int h = texture.Height / rows;

            Text2DBrushes = new Texture2D[count];

            GraphicsDevice device = LoaddedEffects.GraphicsDevice;
            SpriteBatch sBatch = LoaddedEffects.SBatch;

            int curr = 0;
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    if(curr == count)
                        break;

                    RenderTarget2D rt2d = XnaHelper.CreateRenderTarget(device, w, h, RenderTargetUsage.DiscardContents);
                    device.SetRenderTarget(rt2d);
                    device.Clear(Color.Transparent);
                    sBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, 
                        null, null, null, null);
                    sBatch.Draw(texture, new Vector2(-j * w, -i * h), Color.White);
                    sBatch.End();
                    Text2DBrushes[curr] = rt2d;
                    curr++;
                }
            }

            device.SetRenderTarget(null);
            texture.Dispose();
            texture = null;

            IsTextureMap = true;
            StartScale = (float)TextureSize / (float)w;
        }

        /// <summary>
        /// Each path is looked up in the map at scale 1, and the map is unloaded once the array is
        /// filled.
        /// </summary>
        void CreateBrush(TexturesMap texturesMap, int textureStart, int textureEnd, int[] handicap, string[] path)
        {
            TextureStart = textureStart;
            TextureEnd = textureEnd;
            Handicap = handicap;

            GraphicsDevice device = LoaddedEffects.GraphicsDevice;
            SpriteBatch sBatch = LoaddedEffects.SBatch;

            Text2DBrushes = new Texture2D[path.Length];

            for (int i = 0; i < path.Length; i++)
            {
                Texture2D tex2d = null;
                texturesMap.GetTexture(out tex2d, path[i], 1f);
                Text2DBrushes[i] = tex2d;
            }

            //textureMap
            texturesMap.Unload();

            IsTextureMap = true;
            StartScale = (float)TextureSize / (float)Text2DBrush.Height;
        }

        void CreateBrush(string path)
        {
            Texture2D tex = null;
            XnaHelper.LoadTexture(out tex, path, true, false, false, false, true, false);
            Text2DBrush = tex;
            Origin = new Vector2(tex.Width / 2f, tex.Height / 2f);

            if (Hardness != 1)
                AdjustHardness();

            // Scale comes from the larger side, so a 200×100 texture with TextureSize 50 gives
            // 0.25.
            StartScale = (float)TextureSize / (float)Math.Max(tex.Width, tex.Height);
        }

        void CreateBrush(Texture2D text2D)
        {
            Text2DBrush = text2D;
            Origin = new Vector2(Text2DBrush.Width / 2f, Text2DBrush.Height / 2f);

            if (Hardness != 1)
                AdjustHardness();

            StartScale = (float)TextureSize / (float)Math.Max(Text2DBrush.Width, Text2DBrush.Height);
        }

        /// <summary>
        /// Redraws the single texture through the hardness effect into a same-size render target,
        /// then disposes the old texture and keeps the result. A second call works on the already
        /// processed texture, so the effect compounds.
        /// </summary>
        public void AdjustHardness()
        {
            GraphicsDevice device = LoaddedEffects.GraphicsDevice;
            SpriteBatch sBatch = LoaddedEffects.SBatch;
            Effect eff = LoaddedEffects.HardnessBrush;

            RenderTarget2D rt2d = XnaHelper.CreateRenderTarget(device, Text2DBrush.Width, Text2DBrush.Height, RenderTargetUsage.DiscardContents);
            device.SetRenderTarget(rt2d);
            device.Clear(Color.Transparent);
            // In immediate mode, applying the effect pass after Begin makes the following Draw use
            // that shader.
            sBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, null);
            eff.Parameters["Hardness"].SetValue(Hardness);
            eff.CurrentTechnique.Passes[0].Apply();
            sBatch.Draw(Text2DBrush, new Rectangle(0, 0, Text2DBrush.Width, Text2DBrush.Height), Color.White);
            sBatch.End();
            Text2DBrush.Dispose();
            Text2DBrush = null;
            Text2DBrush = rt2d;
            device.SetRenderTarget(null);
        }

        /// <summary>
        /// Renders the procedural brush. The point texture is drawn scaled by TextureSize times
        /// ClassicBrushCreatingScale under the brush effect with Hardness, Zoom and alpha 1. Any
        /// previous texture is disposed, so UpdateBrush can call this repeatedly.
        /// </summary>
        void CreateBrush()
        {
            GraphicsDevice device = LoaddedEffects.GraphicsDevice;
            SpriteBatch sBatch = LoaddedEffects.SBatch;
            Effect eff = LoaddedEffects.Brush;
            Texture2D p = LoaddedEffects.Text2dPoint;

            // The clamp writes back to TextureSize, so a requested 10 stays 15 afterwards.
            if (TextureSize < 15)
                TextureSize = 15;

            RenderTarget2D rt2d = XnaHelper.CreateRenderTarget(device, (int)(TextureSize * ClassicBrushCreatingScale.X), (int)(TextureSize * ClassicBrushCreatingScale.Y), RenderTargetUsage.DiscardContents);
            device.SetRenderTarget(rt2d);
            device.Clear(Color.Transparent);
            sBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, null);
            eff.Parameters["Hardness"].SetValue(Hardness);
            eff.Parameters["Zoom"].SetValue(Zoom);
            eff.Parameters["Alpha"].SetValue(1f);
            eff.CurrentTechnique.Passes[0].Apply();

            Origin = new Vector2(rt2d.Width / 2f, rt2d.Height / 2f);

            sBatch.Draw(p, Vector2.Zero, null, Color.White, 0, Vector2.Zero,
                new Vector2(TextureSize * ClassicBrushCreatingScale.X, TextureSize * ClassicBrushCreatingScale.Y),
                SpriteEffects.None, 0);

            sBatch.End();

            if (Text2DBrush != null)
            {
                Text2DBrush.Dispose();
                Text2DBrush = null;
            }

            Text2DBrush = rt2d;
            device.SetRenderTarget(null);
        }

        /// <summary>
        /// Re-renders the procedural texture with a new hardness and zoom.
        /// </summary>
        public void UpdateBrush(float hardness, float zoom)
        {
            Hardness = hardness;
            Zoom = zoom;

            CreateBrush();
        }

        /// <summary>
        /// Also changes the spacing multiplier used for following stamps.
        /// </summary>
        public void UpdateBrush(float hardness, float zoom, int textureSize, float brushFlow)
        {
            Hardness = hardness;
            Zoom = zoom;
            TextureSize = textureSize;
            BrushFlow = brushFlow;
            
            CreateBrush();
        }

        public void SetSpriteEffects(SpriteEffects spriteEffect)
        {
            SpriteEffect = spriteEffect;
        }
        #endregion

        #region ***** Rotation Public *****
        /// <summary>
        /// The step is converted to seconds through fps, so 30 steps at 1/60 give 0.5. CalcPoints
        /// passes false for isModeAnimated so that a ramp mode keeps its mode while it animates.
        /// </summary>
        public void SetAnimatedRotation(float start, float end, float step, bool isForever, bool isInvert, bool isModeAnimated = true)
        {
            if (isModeAnimated)
                RotationMode = RotationModes.Animated;

            float duration = fps * step;
            FAnimationRotation.Init(start, end, Linear.EaseNone, duration, isInvert, isForever);
        }

        /// <summary>
        /// Each stamp draws a whole-degree rotation from start up to end - 1.
        /// </summary>
        public void SetRandomRotation(int start, int end)
        {
            RotationMode = RotationModes.Random;
            RotationRandomStart = start;
            RotationRandomEnd = end;
            FAnimationRotation.Stop();
        }

        /// <summary>
        /// The both-axis flip equals a 180° turn, matching the backward-pointing angle CalcPoints
        /// computes.
        /// </summary>
        public void SetPointToPointRotation()
        {
            RotationMode = RotationModes.PointToPoint;
            SetSpriteEffects(SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically);
            FAnimationRotation.Stop();
        }

        public void SetStaticRotation(float rotation)
        {
            RotationMode = RotationModes.Static;

            Rotation = rotation;
            FAnimationRotation.Stop();
        }

        /// <summary>
        /// The rotation reaches max once a window spans maxStep pixels; min 0, max 90 and maxStep
        /// 180 give 0.5 degrees per pixel.
        /// </summary>
        public void SetIncreaseRotation(float min, float max, float maxStep)
        {
            RotationMode = RotationModes.Increase;
            RotationMin = min;
            RotationMax = max;
            RotationRatio = Math.Abs(max - min) /  maxStep;
            FAnimationRotation.Stop();
        }

        public void SetDecreaseRotation(float min, float max, float maxStep)
        {
            RotationMode = RotationModes.Decrease;
            RotationMin = min;
            RotationMax = max;
            RotationRatio = Math.Abs(max - min) / maxStep;
            FAnimationRotation.Stop();
        }
        #endregion

        #region ***** Scale Public *****
        /// <summary>
        /// Returns a single representative scale: the animation target, the midpoint of the random
        /// range, the static value, or the ramp maximum. Any mode not listed returns 1.
        /// </summary>
        public float GetScale()
        {
            switch (ScaleMode)
            {
                case ScaleModes.Animated:
                    return FAnimationScale.To;

                case ScaleModes.Random:
                    return (ScaleRandomStart + ScaleRandomEnd) / 2f;

                case ScaleModes.Static:
                    return Scale;

                case ScaleModes.Increase:
                case ScaleModes.Decrease:
                    return ScaleMax;
            }

            return 1;
        }

        public void SetAnimatedScale(float start, float end, float step, bool isForever, bool isInvert, bool isModeAnimated = true)
        {
            if (isModeAnimated)
                ScaleMode = ScaleModes.Animated;

            float duration = fps * step;
            FAnimationScale.Init(start, end, Linear.EaseNone, duration, isInvert, isForever);
        }

        public void SetRandomScale(float start, float end)
        {
            ScaleMode = ScaleModes.Random;
            ScaleRandomStart = start;
            ScaleRandomEnd = end;
            FAnimationScale.Stop();
        }

        public void SetPointToPointScale()
        {
            ScaleMode = ScaleModes.PointToPoint;
            FAnimationScale.Stop();
        }

        public void SetStaticScale(float scale)
        {
            ScaleMode = ScaleModes.Static;

            Scale = scale;
            FAnimationScale.Stop();
        }

        /// <summary>
        /// maxStep is counted in stamp spacings, because CalcPoints multiplies ScaleRatio by
        /// distance / spacing.
        /// </summary>
        public void SetIncreaseScale(float min, float max, float maxStep)
        {
            ScaleMode = ScaleModes.Increase;
            ScaleMin = min;
            ScaleMax = max;
            ScaleRatio = Math.Abs(max - min) /  maxStep;
            FAnimationScale.Stop();
        }

        public void SetDecreaseScale(float min, float max, float maxStep)
        {
            ScaleMode = ScaleModes.Decrease;
            ScaleMin = min;
            ScaleMax = max;
            ScaleRatio = Math.Abs(max - min) / maxStep;
            FAnimationScale.Stop();
        }
        #endregion

        #region ***** Alpha Public *****
        /// <summary>
        /// Returns the animation target, the random upper bound, the static value or the ramp
        /// maximum; any mode not listed returns 0.
        /// </summary>
        public int GetAlpha()
        {
            switch (AlphaMode)
            {
                case AlphaModes.Animated:
                    return (int)FAnimationAlpha.To;

                case AlphaModes.Random:
                    return AlphaRandomEnd;

                case AlphaModes.Static:
                    return Alpha;

                case AlphaModes.Increase:
                case AlphaModes.Decrease:
                    return AlphaMax;
            }

            return 0;
        }

        /// <summary>
        /// Changes only the value GetAlpha reports for the current mode, keeping the mode. An
        /// animation is rebuilt from its old start to the new alpha, and dividing its duration by
        /// fps turns it back into a step count.
        /// </summary>
        public void SetAlpha(int alpha)
        {
            switch (AlphaMode)
            {
                case AlphaModes.Animated:
                    SetAnimatedAlpha(FAnimationAlpha.From, alpha, FAnimationAlpha.Duralation / fps, FAnimationAlpha.Forever, FAnimationAlpha.AutoReverse);
                    break;

                case AlphaModes.Random:
                    AlphaRandomEnd = alpha;
                    break;

                case AlphaModes.Static:
                    SetStaticAlpha(alpha);
                    break;

                case AlphaModes.Increase:
                case AlphaModes.Decrease:
                    AlphaMax = alpha;
                    break;
            }
        }

        public void SetAnimatedAlpha(float start, float end, float step, bool isForever, bool isInvert, bool isModeAnimated = true)
        {
            if (isModeAnimated)
                AlphaMode = AlphaModes.Animated;

            float duration = fps * step;
            FAnimationAlpha.Init(start, end, Linear.EaseNone, duration, isInvert, isForever);
        }

        /// <summary>
        /// Random.Next excludes end, so (0, 256) covers 0 to 255.
        /// </summary>
        public void SetRandomAlpha(int start, int end)
        {
            AlphaMode = AlphaModes.Random;
            AlphaRandomStart = start;
            AlphaRandomEnd = end;
            FAnimationAlpha.Stop();
        }

        public void SetStaticAlpha(int alpha)
        {
            AlphaMode = AlphaModes.Static;

            Alpha = alpha;
            FAnimationAlpha.Stop();
        }

        /// <summary>
        /// AlphaRatio is per pixel of window distance: 0 to 255 over 510 px gives 0.5.
        /// </summary>
        public void SetIncreaseAlpha(int min, int max, float maxStep)
        {
            AlphaMode = AlphaModes.Increase;
            AlphaMin = min;
            AlphaMax = max;
            AlphaRatio = Math.Abs(max - min) /  maxStep;
            FAnimationAlpha.Stop();
        }

        public void SetDecreaseAlpha(int min, int max, float maxStep)
        {
            AlphaMode = AlphaModes.Decrease;
            AlphaMin = min;
            AlphaMax = max;
            AlphaRatio = Math.Abs(max - min) / maxStep;
            FAnimationAlpha.Stop();
        }
        #endregion

        #region ***** Color Public *****
        /// <summary>
        /// A random mode reports a grey at its upper bound, and hue ramps report the color of
        /// HueMax.
        /// </summary>
        public RGBColor GetColor()
        {
            switch (ColorMode)
            {
                case ColorModes.AnimatedRGB:
                return new RGBColor((int)FAnimationRGBColor.To.X, (int)FAnimationRGBColor.To.Y, (int)FAnimationRGBColor.To.Z);

                case ColorModes.AnimatedHue:
                return ColorFromHsb(FAnimationHueColor.To.X, FAnimationHueColor.To.Y, FAnimationHueColor.To.Z);

                case ColorModes.Random:
                return new RGBColor(ColorRandomEnd, ColorRandomEnd, ColorRandomEnd);
               
                case ColorModes.Static:
                return BrushRGBColor;

                case ColorModes.IncreaseHue:
                case ColorModes.DecreaseHue:
                return ColorFromHsb(HueMax.X, HueMax.Y, HueMax.Z);
            }

            return new RGBColor(0, 0, 0);
        }

        /// <summary>
        /// Mirrors SetAlpha: only the current mode's reported color changes. For the hue modes the
        /// first component from ToHsb is multiplied by 360 to match the degree hue that
        /// ColorFromHsb divides into 60-degree sectors.
        /// </summary>
        public void SetColor(RGBColor rgbColor)
        {
            switch (ColorMode)
            {
                case ColorModes.AnimatedRGB:
                    SetAnimatedRGB(FAnimationRGBColor.From, new Vector3(rgbColor.R, rgbColor.G, rgbColor.B), FAnimationRGBColor.Duralation / fps, FAnimationRGBColor.Forever, FAnimationRGBColor.AutoReverse);
                    break;

                case ColorModes.AnimatedHue:
                    float[] hueValues = rgbColor.ToHsb();
                    SetAnimatedHue(FAnimationHueColor.From, new Vector3(hueValues[0] * 360, hueValues[1], hueValues[2]), FAnimationHueColor.Duralation / fps, FAnimationHueColor.Forever, FAnimationHueColor.AutoReverse);
                    break;

                case ColorModes.Random:
                    // The largest channel becomes the random upper bound, so (200, 50, 120) gives
                    // 200.
                    ColorRandomEnd = Math.Max(Math.Max(rgbColor.R, rgbColor.G), rgbColor.B);
                    break;

                case ColorModes.Static:
                    SetStaticColor(rgbColor);
                    break;

                case ColorModes.IncreaseHue:
                case ColorModes.DecreaseHue:
                    float[] hueValues2 = rgbColor.ToHsb();
                    HueMax = new Vector3(hueValues2[0] * 360, hueValues2[1], hueValues2[2]);
                    break;
            }
        }

        /// <summary>
        /// Stopping the hue animation leaves RGB animation as the only running color source.
        /// </summary>
        public void SetAnimatedRGB(Vector3 start, Vector3 end, float step, bool isForever, bool isInvert, bool isModeAnimated = true)
        {
            FAnimationHueColor.Stop();

            if (isModeAnimated)
                ColorMode = ColorModes.AnimatedRGB;

            float duration = fps * step;
            FAnimationRGBColor.Init(start, end, Linear.EaseNone, duration, isInvert, isForever);
        }

        /// <summary>
        /// Stopping the RGB animation matters because CalcPoints checks it first and it would
        /// otherwise override the hue animation.
        /// </summary>
        public void SetAnimatedHue(Vector3 start, Vector3 end, float step, bool isForever, bool isInvert, bool isModeAnimated = true)
        {
            FAnimationRGBColor.Stop();

            if (isModeAnimated)
                ColorMode = ColorModes.AnimatedHue;

            float duration = fps * step;
            FAnimationHueColor.Init(start, end, Linear.EaseNone, duration, isInvert, isForever);
        }

        /// <summary>
        /// Each channel is drawn separately from start up to end - 1.
        /// </summary>
        public void SetRandomRGBColor(int start, int end)
        {
            ColorMode = ColorModes.Random;
            ColorRandomStart = start;
            ColorRandomEnd = end;
            FAnimationRGBColor.Stop();
            FAnimationHueColor.Stop();
        }

        public void SetStaticColor(RGBColor rgbColor)
        {
            ColorMode = ColorModes.Static;
            BrushRGBColor = rgbColor;
            FAnimationRGBColor.Stop();
            FAnimationHueColor.Stop();
        }

        public void SetIncreaseHue(Vector3 min, Vector3 max, float maxStep)
        {
            ColorMode = ColorModes.IncreaseHue;
            HueMin = min;
            HueMax = max;
            // The ratio is not made absolute, so a component whose min exceeds its max gets a
            // negative rate.
            HueRatio = (max - min) / maxStep;
            FAnimationRGBColor.Stop();
            FAnimationHueColor.Stop();
        }

        public void SetDecreaseHue(Vector3 min, Vector3 max, float maxStep)
        {
            ColorMode = ColorModes.DecreaseHue;
            HueMin = min;
            HueMax = max;
            HueRatio = (max - min) / maxStep;
            FAnimationRGBColor.Stop();
            FAnimationHueColor.Stop();
        }
        #endregion

        public void SetPaintMode(PaintModes paintMode)
        {
            PaintMode = paintMode;
        }

        public void SetFixedBrushSize(bool isFixedSize)
        {
            IsFixedSize = isFixedSize;
        }

        public void SetScatterBrush(bool isScatter, float scatter)
        {
            IsScatter = isScatter;
            Scatter = scatter;
        }

        /// <summary>
        /// HSV to RGB conversion with hue in degrees and saturation and value in 0–1. For example,
        /// hue 90, saturation 1, value 1 gives sector 1 and f 0.5. That makes v 255, p 0 and q
        /// 127.5, which Convert.ToInt32 rounds to even as 128, so the result is (128, 255, 0). A
        /// negative hue gives a negative sector and falls to the last branch.
        /// </summary>
        public RGBColor ColorFromHsb(float hue, float saturation, float value)
        {
            int h = Convert.ToInt32(Math.Floor(hue / 60)) % 6;
            double f = hue / 60 - Math.Floor(hue / 60);

            value = value * 255;
            int v = Convert.ToInt32(value);
            int p = Convert.ToInt32(value * (1 - saturation));
            int q = Convert.ToInt32(value * (1 - (f * saturation)));
            int t = Convert.ToInt32(value * (1 - ((1 - f) * saturation)));

            if (h == 0)
                return new RGBColor(v, t, p);
            else if (h == 1)
                return new RGBColor(q, v, p);
            else if (h == 2)
                return new RGBColor(p, v, t);
            else if (h == 3)
                return new RGBColor(p, q, v);
            else if (h == 4)
                return new RGBColor(t, p, v);
            else
                return new RGBColor(v, p, q);
        }

        /// <summary>
        /// Returns false only for a touch-to-start brush that uses neither point-to-point rotation
        /// nor scatter; every other setup returns true.
        /// </summary>
        public bool IsSwipeBrush()
        {
            if (IsTouchToStart && RotationMode != RotationModes.PointToPoint && !IsScatter)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
