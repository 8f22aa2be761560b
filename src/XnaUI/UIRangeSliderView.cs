/*
 * Draws and drives a touch range slider with two outer thumbs and a center thumb over a graph
 * texture, and turns thumb positions into ValueMin, ValueCenter and ValueMax inside the fixed
 * Min..Max range. LoadContent, and later ReSize, derive the whole layout from Rectf and bake the
 * static backgrounds into two render targets, so Text2dGraph must be assigned before LoadContent
 * runs because its size is read there. Each Update first advances the optional scale-and-move
 * animation of the whole control, then the thumb animation started by SetValueAnimated, then reads
 * the shared touch snapshot from LoaddedEffects once per change: it picks the nearest thumb on a
 * new press, moves it while dragged and recomputes the values. Draw composites the baked panel,
 * the graph (pixelated by the transition effect while thumbs animate) and the thumbs in three
 * sprite batches. Unload releases what the control created and removes it from the game.
 */
using System;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using XNAAnimation;

namespace XnaUI
{
    /// <summary>
    /// Thumb positions are kept in pixels relative to the top-left of ItemsRectf, the padded inner
    /// area. Values are derived from positions after a drag, and positions from values in
    /// SetValueAnimated.
    /// </summary>
    public class UIRangeSliderView : Microsoft.Xna.Framework.DrawableGameComponent
    {
        /// <summary>
        /// Taken from the game services in LoadContent and shared with other components, so every
        /// Begin here is closed by an End before the method returns.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.SpriteBatch               SBatch;

        // Local Render Target
        private Microsoft.Xna.Framework.Graphics.RenderTarget2D             RT2dControl;
        /// <summary>
        /// RT2dControl holds the whole panel cleared to BgColor. RT2dItemsBg holds the gradient
        /// track and its border, sized to ItemsRectf. Both are baked once in LoadContent or ReSize
        /// and only copied in Draw.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.RenderTarget2D             RT2dItemsBg;

        /// <summary>
        /// A 1x1 texture filled with an int of all bits set, so one opaque white pixel; it is
        /// scaled and tinted to draw lines, borders and the gradient quad.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.Texture2D                          Text2dPoint;
        private Microsoft.Xna.Framework.Graphics.Texture2D                          Text2dCenterThumb;
        private Microsoft.Xna.Framework.Graphics.Texture2D                          Text2dMinMaxThumb;
        /// <summary>
        /// Stretched over the track by GraphScale. Its Width and Height are read in LoadContent and
        /// ReSize, so it must be set before either runs. SetValueAnimated replaces it.
        /// </summary>
        public  Microsoft.Xna.Framework.Graphics.Texture2D                          Text2dGraph;
        /// <summary>
        /// Passed to the TransitionPixelate effect as its TextureTransform parameter by
        /// SetValueAnimated.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.Texture2D                          Text2dTransition;
        private Microsoft.Xna.Framework.Graphics.Effect                             EffTransition;

        /// <summary>
        /// Leftmost and rightmost X a thumb center may reach: half a thumb plus half a line in from
        /// each side of ItemsRectf.
        /// </summary>
        private float                                                               MinTransformX;
        private float                                                               MaxTransformX;
        /// <summary>
        /// Current thumb positions in ItemsRectf space. Only their X is drawn. The Y of the outer
        /// thumbs feeds the nearest-thumb distance test in Update, while Draw places thumbs on
        /// fixed rows.
        /// </summary>
        private Microsoft.Xna.Framework.Vector2                                     TransformCenter;
        private Microsoft.Xna.Framework.Vector2                                     TransformMin;
        private Microsoft.Xna.Framework.Vector2                                     TransformMax;

        /// <summary>
        /// Which thumb the current touch moves. It is chosen only on a press while nothing is
        /// captured, and it keeps its value after release.
        /// </summary>
        private ThumbTransformModes                                                 ThumbTransformMode;

        /// <summary>
        /// Min and Max are the value range fixed by the constructor. ThumbScale maps the thumb
        /// texture to screen size. EffAnimatedValue is the W component of the thumb animation and
        /// is fed to the effect's Progress.
        /// </summary>
        float Min, Max, ThumbScale, EffAnimatedValue;

        SharedClasses.Sizef                                                         ThumbSize;

        private Microsoft.Xna.Framework.Vector2                                     Rectf_Location;
        private Microsoft.Xna.Framework.Vector2                                     ItemsRectf_Location;
        private Microsoft.Xna.Framework.Vector2                                     ThumbOrigin;
        private Microsoft.Xna.Framework.Vector2                                     ThumbScaleV;
        private Microsoft.Xna.Framework.Vector2                                     ThumbLineThicknessOrigin;
        private Microsoft.Xna.Framework.Vector2                                     GraphScale;
        private Microsoft.Xna.Framework.Vector2                                     GraphPosition;
        private Microsoft.Xna.Framework.Vector2                                     LineScale;
        private Microsoft.Xna.Framework.Vector2                                     LinePos;
        private Microsoft.Xna.Framework.Vector2                                     ThumbSizeOrigin;

        /// <summary>
        /// Row of the two outer thumbs: the bottom of the items area minus half a thumb height.
        /// </summary>
        float ThumbYPos;

        /// <summary>
        /// Shared touch snapshot last processed. TouchLoc is its first touch and PrevLoc that
        /// touch's previous location, which stays default when none exists.
        /// </summary>
        Microsoft.Xna.Framework.Input.Touch.TouchCollection                         TCollection;
        Microsoft.Xna.Framework.Input.Touch.TouchLocation                           TouchLoc;
        Microsoft.Xna.Framework.Input.Touch.TouchLocation                           PrevLoc;

        private bool                                                                _IsDontTouch;
        public  bool                                                                IsDisposing             {get; private set;}
        /// <summary>
        /// Setting true also drops the capture, so a drag in progress stops and later touches are
        /// ignored until it is set false.
        /// </summary>
        public  bool                                                                IsDontTouch             {get { return _IsDontTouch; } set { _IsDontTouch = value; if (_IsDontTouch) { IsTouchCaptured = false; }}}
        /// <summary>
        /// Applied to all three sprite batches in Draw while IsComponentAnimation is true, and
        /// rebuilt each Update by ComponentAnimation.
        /// </summary>
        public Microsoft.Xna.Framework.Matrix                                       MatrixComponentAnimation;
        public bool                                                                 IsComponentAnimation;
        /// <summary>
        /// True between DragStarted and DragCompleted. While it is set, touches outside ItemsRectf
        /// still move the thumb and no other thumb can be picked.
        /// </summary>
        public bool                                                                 IsTouchCaptured;

        /// <summary>
        /// Created in LoadContent. X, Y and Z are the min, center and max thumb X; W is the effect
        /// progress.
        /// </summary>
        public XNAAnimation.Vector4Animation                                        V4TAnimation            {get; private set;}
        public SharedClasses.Rectanglef                                             ItemsRectf              {get; private set;}
        public SharedClasses.Rectanglef                                             Rectf                   {get; private set;}

        /// <summary>
        /// Overwritten by the constructor. ValueCenter is the center thumb's place between the
        /// outer thumbs, mapped onto Min..Max (see CalcCenterValue), not its place on the full
        /// track.
        /// </summary>
        public float ValueCenter                = 50;
        public float ValueMin                   = 0;
        public float ValueMax                   = 100;
        public float BorderThickness            = 1f;
        public float ThumbLineThickness         = 1.2f;
        public float ThumbScaleG                = 1.12f;
        /// <summary>
        /// Duration handed to V4TAnimation.Init when thumbs are moved by SetValueAnimated or
        /// SetTransformAnimated.
        /// </summary>
        public float MaxDuralation              = 0.6f;

        public Microsoft.Xna.Framework.Graphics.SpriteEffects                       SpriteEffectGraph;

        /// <summary>
        /// Insets ItemsRectf inside Rectf. Its Left and Top also turn a screen touch into
        /// ItemsRectf coordinates in Update.
        /// </summary>
        public SharedClasses.Margin       Padding              = new Margin(2.0f, 5.0f, 2.0f, 5.0f);
        public Microsoft.Xna.Framework.Color                                        BorderColor         = new Microsoft.Xna.Framework.Color(0, 0, 0, 255);
        public Microsoft.Xna.Framework.Color                                        ThumbColor          = new Microsoft.Xna.Framework.Color(93, 119, 170, 255);
        public Microsoft.Xna.Framework.Color                                        SelectedThumbColor  = new Microsoft.Xna.Framework.Color(131, 153, 194, 255);
        public Microsoft.Xna.Framework.Color                                        BgColor             = new Microsoft.Xna.Framework.Color(47, 53, 113, 255);
        public Microsoft.Xna.Framework.Color                                        GradientColor       = new Microsoft.Xna.Framework.Color(79, 89, 187, 255);

        /// <summary>
        /// Created by SetMatrixAnimation and null until then, which is why Unload checks them
        /// before unloading.
        /// </summary>
        XNAAnimation.Vector2Animation                                               TransformAnimationComp;
        XNAAnimation.FloatAnimation                                                 ScaleAnimationComp;

        /// <summary>
        /// The rect is in unscaled units and is multiplied by PlatformSpec.Scale, which GetRectf
        /// reverses. Min and Max are set only here. The given value only seeds ValueCenter:
        /// LoadContent places the outer thumbs at the ends and the center midway whatever the
        /// values are.
        /// </summary>
        public UIRangeSliderView(Microsoft.Xna.Framework.Game game, SharedClasses.Rectanglef rect, float value, float min, float max) : base (game)
        {
            Rectf       = rect.Scale(SharedClasses.PlatformSpec.Scale);

            Min         = min;
            Max         = max;

            ValueMin    = min;
            ValueCenter = value;
            ValueMax    = max;
        }

        /// <summary>
        /// Acted on when the component animation ends: IsHide turns the control off, and IsDispose
        /// calls Unload.
        /// </summary>
        bool IsHide, IsDispose;

        string status = "";
        /// <summary>
        /// Compared with LoaddedEffects.TCollectionIndex so each shared touch snapshot is handled
        /// once, even if Update runs more often than the snapshot changes. Starting at -1 lets the
        /// first snapshot through.
        /// </summary>
        int TCollectionIndex = -1;

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Must run before ReSize, SetValueAnimated, Draw or Unload, because they use the batch,
        /// effect, animation, textures and render targets created here.
        /// </summary>
        protected override void LoadContent()
        {
            SBatch            = (Microsoft.Xna.Framework.Graphics.SpriteBatch)Game.Services.GetService(typeof(Microsoft.Xna.Framework.Graphics.SpriteBatch));
            EffTransition     = SharedClasses.LoaddedEffects.TransitionPixelate;
            V4TAnimation      = new Vector4Animation();

            // Rectf shrunk by the padding on every side, still in screen coordinates.
            ItemsRectf        = new SharedClasses.Rectanglef(Padding.Left + Rectf.X,     Padding.Top + Rectf.Y,    Rectf.Width - (Padding.Left + Padding.Right),   Rectf.Height - (Padding.Top + Padding.Bottom));
            // Sizes are cut to whole pixels, so a 100.7-wide rect gives a 100-pixel target.
            RT2dControl       = SharedClasses.XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width,      (int)Rectf.Height      );
            RT2dItemsBg       = SharedClasses.XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height );

            SharedClasses.XnaHelper.LoadTexture(out Text2dCenterThumb,  "Content/ComponentIcons/RangleSliderCenter.png",    true, false, false, false, true, false);
            SharedClasses.XnaHelper.LoadTexture(out Text2dMinMaxThumb,  "Content/ComponentIcons/RangleSliderMinMax.png",    true, false, false, false, true, false);
            // SetData writes that single int as the pixel's color.
            Text2dPoint   = SharedClasses.XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);  Text2dPoint.SetData(new int[] { -1 });

            // Called before DrawItemsBg below, which applies LoaddedEffects.Gradient.
            SharedClasses.XnaHelper.SetDefaultGradintParams();

            // The thumb's width becomes ThumbScaleG times one 6.5th of the items height. Example:
            // height 65 and a 20-pixel texture give 1.12 * (10 / 20) = 0.56, so the thumb is 11.2
            // pixels wide.
            ThumbScale              = ThumbScaleG * ((ItemsRectf.Height / 6.5f) / Text2dCenterThumb.Width);
            ThumbSize               = new SharedClasses.Sizef(Text2dCenterThumb.Width * ThumbScale, Text2dCenterThumb.Height * ThumbScale);
            ThumbOrigin             = new Microsoft.Xna.Framework.Vector2(Text2dCenterThumb.Width / 2.0f, Text2dCenterThumb.Height / 2.0f    );
            ThumbSizeOrigin         = new Microsoft.Xna.Framework.Vector2(ThumbSize.Width               / 2.0f, ThumbSize.Height               / 2.0f    );
            ThumbLineThicknessOrigin= new Microsoft.Xna.Framework.Vector2(ThumbLineThickness            / 2.0f, ThumbLineThickness            / 2.0f    );

            // The graph fills the track: the items width minus one thumb width, and the items
            // height minus a thumb height at top and bottom. It is shifted right by half a thumb,
            // plus one pixel, and down by a thumb height.
            GraphScale              = new Microsoft.Xna.Framework.Vector2((ItemsRectf.Width - ThumbSize.Width) / Text2dGraph.Width, (ItemsRectf.Height - ThumbSize.Height * 2) / Text2dGraph.Height);
            GraphPosition           = new Microsoft.Xna.Framework.Vector2(1 + ItemsRectf.X + ThumbSizeOrigin.X, ItemsRectf.Y + ThumbSize.Height);

            // The 1x1 pixel is stretched to a line ThumbLineThickness wide and as tall as the
            // track. LinePos moves it left by half its width, so it is centered on a thumb's X,
            // and down by half a thumb.
            LineScale               = new Microsoft.Xna.Framework.Vector2(ThumbLineThickness, ItemsRectf.Height - (ThumbSize.Height * 2));
            LinePos                 = new Microsoft.Xna.Framework.Vector2(-ThumbLineThicknessOrigin.X, ThumbSizeOrigin.Y);

            ThumbYPos               = ItemsRectf.Height - ThumbSizeOrigin.Y;

            MinTransformX           = ThumbLineThickness / 2.0f + (Text2dCenterThumb.Width * ThumbScale) / 2.0f;
            MaxTransformX           = ItemsRectf.Width   - ThumbLineThickness / 2.0f - (Text2dCenterThumb.Width * ThumbScale) / 2.0f;

            // Outer thumbs start at the travel limits and the center thumb halfway between them.
            TransformMin            = new Microsoft.Xna.Framework.Vector2(MinTransformX, (ItemsRectf.Height / 2.0f) + (Text2dCenterThumb.Height * ThumbScale) / 2.0f);
            TransformMax            = new Microsoft.Xna.Framework.Vector2(MaxTransformX, (ItemsRectf.Height / 2.0f) + (Text2dCenterThumb.Height * ThumbScale) / 2.0f);
            TransformCenter         = new Microsoft.Xna.Framework.Vector2((TransformMin.X + (TransformMax.X - TransformMin.X) / 2), -ItemsRectf.Height / 2 + (Text2dCenterThumb.Height * ThumbScale) / 2);
            // DrawBg clears whatever target is bound, so RT2dControl must be bound first.
            // DrawItemsBg then switches targets and ends on the back buffer.
            SBatch.GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg     ();
            DrawItemsBg();
            // Cached so Draw does not read the rect properties each frame.
            Rectf_Location                      = Rectf.Location;
            ItemsRectf_Location                 = ItemsRectf.Location;
            ThumbScaleV                         = new Microsoft.Xna.Framework.Vector2(ThumbScale, ThumbScale);
            base.LoadContent();
        }

        /// <summary>
        /// Rebuilds the layout for a new rect while keeping each thumb at the same fraction of its
        /// travel. Example: limits 6.2..193.8 and TransformMin.X 53.1 give 46.9 / 187.6 = 0.25, and
        /// with new limits 6.2..393.8 the thumb goes to 6.2 + 0.25 * 387.6 = 103.1.
        /// </summary>
        public void ReSize(SharedClasses.Rectanglef rectf)
        {
            float oldPosR = (MaxTransformX - MinTransformX) / (TransformMin.X - MinTransformX);
            float oldPosG = (MaxTransformX - MinTransformX) / (TransformMax.X - MinTransformX);
            float oldPosB = (MaxTransformX - MinTransformX) / (TransformCenter.X - MinTransformX);

            // The fraction is taken as span over offset and then inverted. For a thumb exactly at
            // MinTransformX the division gives +infinity, and its reciprocal is 0.
            oldPosR = 1 / oldPosR;
            oldPosG = 1 / oldPosG;
            oldPosB = 1 / oldPosB;

            Rectf        = rectf.Scale(SharedClasses.PlatformSpec.Scale);

            ItemsRectf   = new SharedClasses.Rectanglef(Padding.Left + Rectf.X,     Padding.Top + Rectf.Y,    Rectf.Width - (Padding.Left + Padding.Right),   Rectf.Height - (Padding.Top + Padding.Bottom));

            // The old targets are disposed before new ones of the new size replace them.
            RT2dControl.Dispose ();
            RT2dControl          = null;
            RT2dControl          = SharedClasses.XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width,      (int)Rectf.Height );

            RT2dItemsBg.Dispose ();
            RT2dItemsBg          = null;
            RT2dItemsBg          = SharedClasses.XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height );

            ThumbScale              = ThumbScaleG * ((ItemsRectf.Height / 4.5f) / Text2dCenterThumb.Width);
            ThumbSize               = new SharedClasses.Sizef(Text2dCenterThumb.Width * ThumbScale, Text2dCenterThumb.Height * ThumbScale);
            ThumbOrigin             = new Microsoft.Xna.Framework.Vector2(Text2dCenterThumb.Width / 2.0f, Text2dCenterThumb.Height / 2.0f    );
            ThumbSizeOrigin         = new Microsoft.Xna.Framework.Vector2(ThumbSize.Width               / 2.0f, ThumbSize.Height               / 2.0f    );
            ThumbLineThicknessOrigin= new Microsoft.Xna.Framework.Vector2(ThumbLineThickness            / 2.0f, ThumbLineThickness            / 2.0f    );

            GraphScale              = new Microsoft.Xna.Framework.Vector2((ItemsRectf.Width - ThumbSize.Width) / Text2dGraph.Width, (ItemsRectf.Height - ThumbSize.Height * 2) / Text2dGraph.Height);
            GraphPosition           = new Microsoft.Xna.Framework.Vector2(1 + ItemsRectf.X + ThumbSizeOrigin.X, ItemsRectf.Y + ThumbSize.Height);

            LineScale               = new Microsoft.Xna.Framework.Vector2(ThumbLineThickness, ItemsRectf.Height - (ThumbSize.Height * 2));
            LinePos                 = new Microsoft.Xna.Framework.Vector2(-ThumbLineThicknessOrigin.X, ThumbSizeOrigin.Y);
            ThumbYPos               = ItemsRectf.Height - ThumbSizeOrigin.Y;

            MinTransformX           = ThumbLineThickness / 2.0f + (Text2dCenterThumb.Width * ThumbScale) / 2.0f;
            MaxTransformX           = ItemsRectf.Width   - ThumbLineThickness / 2.0f - (Text2dCenterThumb.Width * ThumbScale) / 2.0f;

            // Each saved fraction is reapplied to the new travel span.
            TransformMin            = new Microsoft.Xna.Framework.Vector2(MinTransformX + ((MaxTransformX - MinTransformX) * oldPosR), (ItemsRectf.Height / 2.0f) + (Text2dCenterThumb.Height * ThumbScale) / 2.0f);
            TransformMax            = new Microsoft.Xna.Framework.Vector2(MinTransformX + ((MaxTransformX - MinTransformX) * oldPosG), (ItemsRectf.Height / 2.0f) + (Text2dCenterThumb.Height * ThumbScale) / 2.0f);
            TransformCenter         = new Microsoft.Xna.Framework.Vector2(MinTransformX + ((MaxTransformX - MinTransformX) * oldPosB), 0);

            // Same baking order as in LoadContent, with RT2dControl bound first.
            SBatch.GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg     ();
            DrawItemsBg();
            Rectf_Location                      = Rectf.Location;
            ItemsRectf_Location                 = ItemsRectf.Location;
            ThumbScaleV                         = new Microsoft.Xna.Framework.Vector2(ThumbScale, ThumbScale);
        }

        /// <summary>
        /// Undoes the platform scale. With Scale 2, a Rectf at X 100 is returned at X 50.
        /// </summary>
        public SharedClasses.Rectanglef GetRectf()
        {
            return  new SharedClasses.Rectanglef(Rectf.X / SharedClasses.PlatformSpec.Scale, Rectf.Y / SharedClasses.PlatformSpec.Scale, Rectf.Width / SharedClasses.PlatformSpec.Scale, Rectf.Height / SharedClasses.PlatformSpec.Scale);
        }

        /// <summary>
        /// Starts a scale animation and a translation animation of the whole control, with a shared
        /// duration and delay. With isHide the control is turned off when they end; with isDispose
        /// it is unloaded.
        /// </summary>
        public void SetMatrixAnimation(XNAAnimation.AnimationFunction sAnimFunc, XNAAnimation.AnimationFunction tAnimFunc, float sFrom, float sTo, Microsoft.Xna.Framework.Vector2 tFrom, Microsoft.Xna.Framework.Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            // Once an animation with isDispose has started, later requests are ignored, so it
            // cannot be replaced.
            if (IsDisposing)
            {
                return;
            }

            if (isDispose)
            {
                IsDisposing = true;
            }


            // Switched on for every animation, so even a hiding animation is drawn until it
            // finishes.
            Enabled     = true;
            Visible     = true;



            // New animation objects on every call replace any that were still running.
            TransformAnimationComp         = new XNAAnimation.Vector2Animation();
            ScaleAnimationComp             = new XNAAnimation.FloatAnimation();

            IsHide                  = isHide;
            IsDispose               = isDispose;

            IsComponentAnimation = true;

            ScaleAnimationComp.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimationComp.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }

        /// <summary>
        /// Builds MatrixComponentAnimation from the two animations each frame. When the translation
        /// animation has finished, it applies the hide or dispose request saved by
        /// SetMatrixAnimation.
        /// </summary>
        private void ComponentAnimation(Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (TransformAnimationComp.IsAnimation)
            {
                float sXY = 0;

                if (ScaleAnimationComp.IsAnimation)
                {
                    sXY = ScaleAnimationComp.Update(gameTime);
                }

                // sXY stays 0 once the scale animation is no longer running, and then only the
                // translation is applied.
                if (sXY != 0)
                {
                    var                                 Transform   = TransformAnimationComp.Update(gameTime);
                    // Moves the top-center of Rectf to the origin, scales, moves it back and then
                    // adds the animated offset, so scaling pivots on the top-center. Example:
                    // Rectf X 100, width 200, Y 50 and scale 0.5 keep (200, 50) fixed and move
                    // (100, 50) to (150, 50).
                    MatrixComponentAnimation                        = Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) * Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(sXY, sXY, 1)) * Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) * Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(Transform.X, Transform.Y, 0));
                }
                else
                {
                    // The animated Vector2 becomes a Vector3 with Z 1, which does not affect 2D
                    // sprite positions.
                    MatrixComponentAnimation = Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(TransformAnimationComp.Update(gameTime), 1));
                }


            }
            else
            {
                // The end is judged by the translation animation alone. Hiding happens before
                // Unload, and Unload disposes this component.
                IsComponentAnimation = false;

                if (IsHide)
                {
                    Enabled = false;
                    Visible = false;
                }

                if (IsDispose)
                {
                    Unload();
                }
            }
        }

        /// <summary>
        /// Touch handling stops early when there is no new snapshot, no touch, touch is disabled,
        /// or the first touch starts outside the items area without a capture.
        /// </summary>
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Runs before the IsDisposing check, so a closing animation can still finish and reach
            // Unload.
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }

            if (IsDisposing)
            {
                return;
            }

            // While the thumb animation runs, its values overwrite the thumb X each frame,
            // including any change made by a drag.
            if (V4TAnimation.IsAnimation)
            {
                Microsoft.Xna.Framework.Vector4 v4t = V4TAnimation.Update(gameTime);

                TransformMin.X      = v4t.X;
                TransformCenter.X   = v4t.Y;
                TransformMax.X      = v4t.Z;
                EffAnimatedValue    = v4t.W;
            }

            if (TCollectionIndex != SharedClasses.LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex    = SharedClasses.LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }

            TCollection = SharedClasses.LoaddedEffects.TCollection;

            // Only the first touch counts. A touch outside ItemsRectf is accepted only while
            // already captured, so a drag can continue past the edges.
            if (IsDontTouch == true || TCollection.Count == 0 || !(IsTouchCaptured || ItemsRectf.Contains(TCollection[0].Position)))
            {
                return;
            }

            TouchLoc            = TCollection[0];
            // Reset so PrevLoc is default when TryGetPreviousLocation finds no earlier location.
            PrevLoc             = new Microsoft.Xna.Framework.Input.Touch.TouchLocation();
            status              = TouchLoc.ToString();

            // Subtracting Rectf and the left/top padding gives the same space as the thumb
            // positions, that is, relative to ItemsRectf.
            Microsoft.Xna.Framework.Vector2 curPos   = new Microsoft.Xna.Framework.Vector2(TouchLoc.Position.X - Rectf.X - Padding.Left, TouchLoc.Position.Y - Rectf.Y - Padding.Top);

            float len1  = Microsoft.Xna.Framework.Vector2.Distance(TransformMin       , curPos);
            // The center thumb is measured at its X and a Y of one thumb height, near the top row
            // where it is drawn.
            float len2  = Microsoft.Xna.Framework.Vector2.Distance(new Microsoft.Xna.Framework.Vector2(TransformCenter.X, ThumbSize.Height) , curPos);
            float len3  = Microsoft.Xna.Framework.Vector2.Distance(TransformMax       , curPos);

            bool isThumbSelected = false;

            // The strictly nearest thumb wins. On an exact tie none is selected, and the press
            // starts no drag.
            if (!IsTouchCaptured && len2 < len1 && len2 < len3)
            {
                ThumbTransformMode = ThumbTransformModes.Center;
                isThumbSelected = true;
            }
            else if (!IsTouchCaptured && len1 < len2 && len1 < len3)
            {
                ThumbTransformMode = ThumbTransformModes.Left;
                isThumbSelected = true;
            }
            else if (!IsTouchCaptured && len3 < len2 && len3 < len1)
            {
                ThumbTransformMode = ThumbTransformModes.Right;
                isThumbSelected = true;
            }

            // started means a fresh press (no previous location) on a selected thumb. drag needs
            // an existing capture and a previous state of Moved or Pressed. completed needs a
            // release while captured.
            bool started        =  TouchLoc.TryGetPreviousLocation(out PrevLoc) == false && isThumbSelected;
            bool drag           = !started && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Moved || PrevLoc.State == TouchLocationState.Pressed);
            bool completed      =  TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;

            if (started)     DragStarted();
            // A drag that reports no movement does nothing.
            if (drag && TouchLoc.Position != PrevLoc.Position)        Drag();
            if (completed)   DragCompleted();

            base.Update(gameTime);
        }

        /// <summary>
        /// The event is raised with null args before IsTouchCaptured is set, so handlers still see
        /// it false.
        /// </summary>
        private void DragStarted()
        {
            if (TouchCaptureStarted != null)
            {
                TouchCaptureStarted(this, null);
            }

            IsTouchCaptured = true;
        }

        private void Drag()
        {
            SelectNearItem();
        }

        /// <summary>
        /// Capture is released first, then the last movement is applied with the thumb chosen at
        /// the press.
        /// </summary>
        private void DragCompleted()
        {
            if (TouchCaptureFinished != null)
            {
                TouchCaptureFinished(this, null);
            }

            IsTouchCaptured = false;

            SelectNearItem();
        }

        /// <summary>
        /// Moves the selected thumb by the horizontal movement since the previous touch location,
        /// clamps it, keeps the center thumb proportional when an outer thumb moves, and recomputes
        /// the affected value.
        /// </summary>
        private void SelectNearItem()
        {
            int mode                    = 0;
            // The center thumb's fraction between the outer thumbs, taken before the move.
            // Example: min 50, center 100, max 150 gives 0.5.
            float oldPosR               = (TransformMax.X - TransformMin.X) / (TransformCenter.X - TransformMin.X);
            oldPosR                     = 1 / oldPosR;

            switch (ThumbTransformMode)
            {
                case ThumbTransformModes.Left:
                    {
                        TransformMin.X  += (TouchLoc.Position.X - PrevLoc.Position.X);

                        // The min thumb stays at least two thumb widths left of the max thumb.
                        // Example: max 150 and thumb 11.2 cap it at 127.6. The lower limit is
                        // checked last, so MinTransformX wins if both apply.
                        if (TransformMin.X > TransformMax.X - (ThumbSize.Width * 2.0f))
                        {
                            TransformMin.X = TransformMax.X - (ThumbSize.Width * 2.0f);
                        }

                        if (TransformMin.X < MinTransformX)
                        {
                            TransformMin.X = MinTransformX;
                        }

                        mode = 0;
                    }
                    break;
                case ThumbTransformModes.Center:
                    {
                        TransformCenter.X   +=  (TouchLoc.Position.X - PrevLoc.Position.X);

                        // The center thumb may sit on either outer thumb but not beyond it.
                        if (TransformCenter.X >= TransformMax.X)
                        {
                            TransformCenter.X = TransformMax.X;
                        }

                        if (TransformCenter.X <= TransformMin.X)
                        {
                            TransformCenter.X = TransformMin.X;
                        }

                        mode = 1;
                    }
                    break;
                case ThumbTransformModes.Right:
                    {
                        TransformMax.X  +=  (TouchLoc.Position.X - PrevLoc.Position.X);

                        // Mirrors the min case. The gap check runs last, so it wins over
                        // MaxTransformX.
                        if (TransformMax.X > MaxTransformX)
                        {
                            TransformMax.X = MaxTransformX;
                        }

                        if (TransformMax.X < TransformMin.X + (ThumbSize.Width * 2.0f))
                        {
                            TransformMax.X = TransformMin.X + (ThumbSize.Width * 2.0f);
                        }

                        mode = 2;
                    }
                    break;
            }

            if (mode == 0)
            {
                // The center keeps its fraction. Example: fraction 0.5 with min moved from 50 to
                // 70 and max 150 puts it at 70 + 80 * 0.5 = 110.
                TransformCenter.X = TransformMin.X + ((TransformMax.X - TransformMin.X) * oldPosR);
                CalcMinValue();
                return;
            }

            if (mode == 1)
            {
                CalcCenterValue();
                return;
            }

            if (mode == 2)
            {
                TransformCenter.X = TransformMin.X + ((TransformMax.X - TransformMin.X) * oldPosR);
                CalcMaxValue();
                return;
            }
        }

        /// <summary>
        /// Animates the three thumbs from their current X to the given X over MaxDuralation with a
        /// quadratic ease-out. W runs from 0.3 to 0.6, and Update passes it to the effect as
        /// Progress. The travel limits go to Init as well.
        /// </summary>
        private void SetTransformAnimated(float minTransform, float centerTransform, float maxTransform)
        {
            Microsoft.Xna.Framework.Vector4 fromMinTransform      = new Microsoft.Xna.Framework.Vector4(MinTransformX, MinTransformX, MinTransformX, 0.3f);
            Microsoft.Xna.Framework.Vector4 toMinTransform        = new Microsoft.Xna.Framework.Vector4(MaxTransformX, MaxTransformX, MaxTransformX, 0.6f);
            Microsoft.Xna.Framework.Vector4 posTransform          = new Microsoft.Xna.Framework.Vector4(TransformMin.X, TransformCenter.X, TransformMax.X, 0.3f);

            Microsoft.Xna.Framework.Vector4 toTransform           = new Microsoft.Xna.Framework.Vector4(minTransform, centerTransform, maxTransform, 0.6f);

            V4TAnimation.Init(posTransform, toTransform, fromMinTransform, toMinTransform, XNAAnimation.Quadratic.EaseOut, MaxDuralation, false, false, 0);
        }

        /// <summary>
        /// Stores the values at once and animates the thumbs to match. It also swaps the graph and
        /// transition textures. LoadContent must have run, because V4TAnimation and EffTransition
        /// are set there.
        /// </summary>
        public void SetValueAnimated(float minValue, float centerValue, float maxValue, Microsoft.Xna.Framework.Graphics.Texture2D text2dGraph, Microsoft.Xna.Framework.Graphics.Texture2D text2dTranslation)
        {
            Microsoft.Xna.Framework.Vector4 fromMinTransform    = new Microsoft.Xna.Framework.Vector4(MinTransformX,        MinTransformX,      MinTransformX,      0.3f);
            Microsoft.Xna.Framework.Vector4 toMinTransform      = new Microsoft.Xna.Framework.Vector4(MaxTransformX,        MaxTransformX,      MaxTransformX,      0.6f);
            Microsoft.Xna.Framework.Vector4 posTransform        = new Microsoft.Xna.Framework.Vector4(TransformMin.X,       TransformCenter.X, TransformMax.X,     0.3f);

            // Pixels per value unit. Example: Min 0, Max 100 and limits 6.2..193.8 give 1.876, so
            // minValue 20 maps to 43.72 and maxValue 80 to 156.28.
            float range                                         = (MaxTransformX - MinTransformX) / (Max - Min);
            float tMinTransform                                 = MinTransformX + range * (minValue - Min);
            float tMaxTransform                                 = MinTransformX + range * (maxValue - Min);
            float prop                                          = (tMaxTransform - tMinTransform) / (Max - Min);

            ValueMin                                            = minValue;
            ValueCenter                                         = centerValue;
            ValueMax                                            = maxValue;

            // The center is placed by its fraction of Min..Max inside the outer thumbs' span.
            // Example: centerValue 30 with the thumbs above gives 43.72 + 1.1256 * 30 = 77.49,
            // which CalcCenterValue reads back as 30.
            Microsoft.Xna.Framework.Vector4 transForm           = new Microsoft.Xna.Framework.Vector4(tMinTransform,     (tMinTransform + prop * (centerValue - Min)), tMaxTransform    , 0.6f);

            V4TAnimation.Init(posTransform, transForm, fromMinTransform, toMinTransform, XNAAnimation.Quadratic.EaseOut, MaxDuralation, false, false, 0);

            Text2dGraph         = text2dGraph;
            Text2dTransition    = text2dTranslation;
            EffTransition.Parameters["TextureTransform"].SetValue(Text2dTransition);
        }

        /// <summary>
        /// Skips drawing when Enabled is false. Each of the three batches uses the component matrix
        /// while IsComponentAnimation is set.
        /// </summary>
        public override void Draw(Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (Enabled == false)
            {
                return;
            }

            if (IsComponentAnimation)
            {
                SBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, null, null, null, null);
            }


            SBatch.Draw(RT2dControl,     Rectf_Location, Microsoft.Xna.Framework.Color.White);

            SBatch.End();

            if (IsComponentAnimation)
            {
                SBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, null, null, null, null);
            }

            // Applied after Begin in an immediate-mode batch, so the pixelate shader affects only
            // the graph sprite, and only while the thumbs animate.
            if (V4TAnimation.IsAnimation)
            {
                EffTransition.Parameters["Progress"].SetValue(EffAnimatedValue);
                EffTransition.CurrentTechnique.Passes[0].Apply();
            }

                // SpriteEffectGraph lets a caller flip the graph.
                SBatch.Draw(Text2dGraph, GraphPosition, null, Microsoft.Xna.Framework.Color.White, 0, Microsoft.Xna.Framework.Vector2.Zero, GraphScale, SpriteEffectGraph, 0);

            SBatch.End();

            if (IsComponentAnimation)
            {
                SBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, null, null, null, null);
            }

            SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Microsoft.Xna.Framework.Color.White);

            // The center thumb sits on the top row (half a thumb down), and the outer thumbs on
            // ThumbYPos. All three lines start from the center row plus LinePos, so they share one
            // vertical span.
            Microsoft.Xna.Framework.Vector2 lineCenterLoc       = new Microsoft.Xna.Framework.Vector2(ItemsRectf_Location.X + TransformCenter.X  , ItemsRectf_Location.Y + ThumbSizeOrigin.Y);
            Microsoft.Xna.Framework.Vector2 lineMinLoc          = new Microsoft.Xna.Framework.Vector2(ItemsRectf_Location.X + TransformMin.X     , ItemsRectf_Location.Y + ThumbYPos);
            Microsoft.Xna.Framework.Vector2 lineMaxLoc          = new Microsoft.Xna.Framework.Vector2(ItemsRectf_Location.X + TransformMax.X     , ItemsRectf_Location.Y + ThumbYPos);

            // A thumb is drawn in SelectedThumbColor only while captured and chosen.
            SBatch.Draw(Text2dCenterThumb,  lineCenterLoc,          null, ((IsTouchCaptured && ThumbTransformMode == ThumbTransformModes.Center) ? SelectedThumbColor : ThumbColor), 0, ThumbOrigin, ThumbScaleV, 0, 1f);
            SBatch.Draw(Text2dPoint,        lineCenterLoc + LinePos,null, ((IsTouchCaptured && ThumbTransformMode == ThumbTransformModes.Center) ? SelectedThumbColor : ThumbColor), 0, Microsoft.Xna.Framework.Vector2.Zero, LineScale, 0,             0f);

            SBatch.Draw(Text2dMinMaxThumb,  lineMinLoc,             null, ((IsTouchCaptured && ThumbTransformMode == ThumbTransformModes.Left)   ? SelectedThumbColor : ThumbColor), 0, ThumbOrigin, ThumbScaleV, 0, 1f);
            SBatch.Draw(Text2dPoint,        new Microsoft.Xna.Framework.Vector2(lineMinLoc.X, lineCenterLoc.Y) + LinePos, null, (IsTouchCaptured && ThumbTransformMode == ThumbTransformModes.Left)   ? SelectedThumbColor : ThumbColor, 0, Microsoft.Xna.Framework.Vector2.Zero, LineScale, 0, 0f);

            SBatch.Draw(Text2dMinMaxThumb,  lineMaxLoc,             null, ((IsTouchCaptured && ThumbTransformMode == ThumbTransformModes.Right)  ? SelectedThumbColor : ThumbColor), 0, ThumbOrigin, ThumbScaleV, 0, 1f);
            SBatch.Draw(Text2dPoint,        new Microsoft.Xna.Framework.Vector2(lineMaxLoc.X, lineCenterLoc.Y) + LinePos, null, (IsTouchCaptured && ThumbTransformMode == ThumbTransformModes.Right) ? SelectedThumbColor : ThumbColor, 0, Microsoft.Xna.Framework.Vector2.Zero, LineScale, 0, 0f);

            SBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Fills whatever target is bound with BgColor. The batch is opened and closed with nothing
        /// drawn in it.
        /// </summary>
        void DrawBg()
        {
            SBatch.GraphicsDevice.Clear(BgColor);

            SBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, null, null, null, null);

            SBatch.End();
        }

        /// <summary>
        /// Renders the gradient into a temporary target and then composites it with a border into
        /// RT2dItemsBg. It leaves the back buffer bound.
        /// </summary>
        void DrawItemsBg()
        {
            Microsoft.Xna.Framework.Graphics.RenderTarget2D ItemsRT2d = SharedClasses.XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

            // The same area the graph covers, in items-local coordinates: inset half a thumb on
            // each side and a thumb height top and bottom.
            SharedClasses.Rectanglef rect = new SharedClasses.Rectanglef((ThumbSize.Width / 2), ThumbSize.Height, (ItemsRectf.Width - ThumbSize.Width), (ItemsRectf.Height - (ThumbSize.Height * 2)));
            
            SBatch.GraphicsDevice.SetRenderTarget(ItemsRT2d);
            SBatch.GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Transparent);

            SBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, null, null, null, null);
            // The gradient effect shades the stretched white pixel that fills the track.
            SharedClasses.LoaddedEffects.Gradient.CurrentTechnique.Passes[0].Apply();

            SBatch.Draw(Text2dPoint, new Microsoft.Xna.Framework.Vector2(rect.X, rect.Y), null, Microsoft.Xna.Framework.Color.White, 0, Microsoft.Xna.Framework.Vector2.Zero, new Microsoft.Xna.Framework.Vector2(rect.Width, rect.Height), 0, 0);

            SBatch.End();

            SBatch.GraphicsDevice.SetRenderTarget(RT2dItemsBg);
            SBatch.GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Transparent);

            SBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, null, null, null, null);

            // The gradient layer is tinted by GradientColor.
            SBatch.Draw(ItemsRT2d, Microsoft.Xna.Framework.Vector2.Zero, GradientColor);

            // Four BorderColor strips just outside the track rect: top, left, right and bottom.
            SBatch.Draw(Text2dPoint, new Microsoft.Xna.Framework.Vector2(rect.X - BorderThickness, rect.Y - BorderThickness), null, BorderColor, 0, Microsoft.Xna.Framework.Vector2.Zero, new Microsoft.Xna.Framework.Vector2(rect.Width + BorderThickness * 2, BorderThickness), 0, 0);
            SBatch.Draw(Text2dPoint, new Microsoft.Xna.Framework.Vector2(rect.X - BorderThickness, rect.Y),         null, BorderColor, 0, Microsoft.Xna.Framework.Vector2.Zero, new Microsoft.Xna.Framework.Vector2(BorderThickness, rect.Height), 0, 0);
            SBatch.Draw(Text2dPoint, new Microsoft.Xna.Framework.Vector2(rect.Width + rect.X, rect.Y),  null, BorderColor, 0, Microsoft.Xna.Framework.Vector2.Zero, new Microsoft.Xna.Framework.Vector2(BorderThickness, rect.Height + BorderThickness), 0, 0);
            SBatch.Draw(Text2dPoint, new Microsoft.Xna.Framework.Vector2(rect.X - BorderThickness, rect.Height + rect.Y), null, BorderColor, 0, Microsoft.Xna.Framework.Vector2.Zero, new Microsoft.Xna.Framework.Vector2(rect.Width + BorderThickness, BorderThickness), 0, 0);

            SBatch.End();

            // The back buffer is bound again before the temporary target is disposed.
            SBatch.GraphicsDevice.SetRenderTarget(null);
            ItemsRT2d.Dispose();
            ItemsRT2d = null;
        }

        /// <summary>
        /// ValueCenter = Min + (Max - Min) times the center thumb's fraction between the outer
        /// thumbs, with positions rounded to whole pixels. Example: min 44, center 77, max 156
        /// gives 33 / 112 of the range, about 29.5 for 0..100.
        /// </summary>
        void CalcCenterValue()
        {
            float oldPosR = (TransformMax.X - TransformMin.X) / ((float)Math.Round(TransformCenter.X) - (float)Math.Round(TransformMin.X));

            float length    = Max - Min;
            ValueCenter     = Min + (length / oldPosR);

            if (ValueCenter < Min)
            {
                ValueCenter = Min;
                return;
            }

            if (ValueCenter > Max)
            {
                ValueCenter = Max;
                return;
            }
        }

        /// <summary>
        /// Same mapping for the min thumb over the full travel, after rounding. Example: limits
        /// 6.2..193.8 and TransformMin.X 53.1 give 100 / (187.6 / 47), about 25.05. At the left
        /// limit the division gives infinity, so ValueMin becomes Min.
        /// </summary>
        void CalcMinValue()
        {
            float oldPosR   = (MaxTransformX - MinTransformX) / ((float)Math.Round(TransformMin.X) - (float)Math.Round(MinTransformX));
            float length    = Max - Min;
            ValueMin        = Min + (length / oldPosR);

            if (ValueMin < Min)
            {
                ValueMin = Min;
                return;
            }
        }

        /// <summary>
        /// Mirror of CalcMinValue for the max thumb, clamped only at Max.
        /// </summary>
        void CalcMaxValue()
        {
            float oldPosR   = (MaxTransformX - MinTransformX) / ((float)Math.Round(TransformMax.X) - (float)Math.Round(MinTransformX));
            float length    = Max - Min;
            ValueMax        = Min + (length / oldPosR);

            if (ValueMax > Max)
            {
                ValueMax = Max;
                return;
            }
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
        /// Iterates over the invocation list array, so removing each handler while looping is
        /// allowed. Afterwards the events hold no subscribers.
        /// </summary>
        void ClearAllDelegatesOfTheEventHandler()
        {
            if (TouchCaptureStarted != null)
            {
                foreach (EventHandler del in TouchCaptureStarted.GetInvocationList())
                {
                    TouchCaptureStarted -= del;
                }
            }

            if (TouchCaptureFinished != null)
            {
                foreach (EventHandler del in TouchCaptureFinished.GetInvocationList())
                {
                    TouchCaptureFinished -= del;
                }
            }
        }

        /// <summary>
        /// Turns the control off and removes it from Game.Components, so the game stops calling
        /// Update and Draw. It then drops event handlers, unloads the animations and disposes the
        /// targets and textures made in LoadContent before disposing itself. Text2dGraph and
        /// Text2dTransition are not disposed here.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;

            Game.Components.Remove(this);

            ClearAllDelegatesOfTheEventHandler();

            V4TAnimation.Unload();

            if (TransformAnimationComp != null) TransformAnimationComp.Unload();
            if (ScaleAnimationComp != null)     ScaleAnimationComp.Unload();

            RT2dControl.Dispose ();
            RT2dControl          = null;

            RT2dItemsBg.Dispose ();
            RT2dItemsBg          = null;

            Text2dPoint.Dispose();
            Text2dPoint          = null;

            Text2dCenterThumb.Dispose();
            Text2dCenterThumb    = null;


            Text2dMinMaxThumb.Dispose();
            Text2dMinMaxThumb    = null;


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

        /// <summary>
        /// Raised with null args when a drag starts on a thumb and when the captured touch is
        /// released.
        /// </summary>
        public event EventHandler TouchCaptureStarted;
        public event EventHandler TouchCaptureFinished;
    }
}
