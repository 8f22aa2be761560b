/*
 * A touch-driven panel that draws a filled background and two horizontal lines, each ending in an
 * arrow icon, and lets the user drag the top and bottom arrows up and down inside a padded inner
 * rectangle. LoadContent derives the inner rectangle, the arrow scale and the starting arrow
 * positions. Update reads the touch collection shared through LoaddedEffects and sends it to
 * DragStarted, Drag or DragCompleted, which change TransformYTop and TransformYBottom for Draw to
 * render. SetMatrixAnimation starts a scale-and-move animation that ComponentAnimation turns into
 * MatrixComponentAnimation on each update, optionally hiding or unloading the panel when it ends.
 */
using XnaUI;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;
using System.Xml.Serialization;
using XNAAnimation;
using SharedClasses;

namespace XnaUI
{
    public class UIStretchView : DrawableGameComponent
    {
        /// <summary>
        /// Taken from the game services in LoadContent, so it is shared with other components and
        /// is not disposed by Unload.
        /// </summary>
        SpriteBatch SBatch;
        public bool IsDisposing { get; private set; } = false;

        Texture2D Text2dPoint, Text2dArrow;
        /// <summary>
        /// Cached top-left corners used as draw origins; ReSize and LoadContent refresh them
        /// whenever the rectangles change.
        /// </summary>
        Vector2 Rectf_Location, ItemsRectf_Location;
        /// <summary>
        /// Minimum gap between the two arrows, and also the extra hit margin around each arrow;
        /// LoadContent multiplies it by PlatformSpec.Scale.
        /// </summary>
        float MinSpace = 5;
        Vector2 ThumbScaleV;
        /// <summary>
        /// How far, in pixels, the arrows may be dragged past the top and bottom edges of the inner
        /// rectangle.
        /// </summary>
        float Stretch = 10;
        TouchCollection TCollection;
        TouchLocation TouchLoc;
        TouchLocation PrevLoc;
        bool IsTopArrowSelected;
        bool IsBottomArrowSelected;

        /// <summary>
        /// Horizontal arrow offsets inside ItemsRectf, also used as the line widths so each line
        /// ends where its arrow begins.
        /// </summary>
        float TransformXTop;
        float TransformXBottom;
        /// <summary>
        /// Vertical arrow offsets measured from the top of ItemsRectf; Drag changes them and Draw
        /// places the lines from them.
        /// </summary>
        public float TransformYTop { get; private set; }
        public float TransformYBottom { get; private set; }

        /// <summary>
        /// Turning this on drops capture so a drag in progress stops being followed; the arrow
        /// selection flags are left unchanged.
        /// </summary>
        public bool IsDontTouch
        {
            get
            {
                return _IsDontTouch;
            }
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
        /// Set by DragStarted and cleared on release; while it is true, touches outside ItemsRectf
        /// are still followed.
        /// </summary>
        public bool IsTouchCaptured { private set; get; }

        float ScaleText2dArrow;
        Vector2 Text2dArrowOrigin;
        public Sizef SizeText2dArrow { get; private set; }
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }
        /// <summary>
        /// Last touch-collection index handled; starting at -1 makes the first Update process the
        /// current collection.
        /// </summary>
        int TCollectionIndex = -1;
        bool _IsDontTouch = false;
        /// <summary>
        /// Padding, LineHeight and ThumbSize must be set before LoadContent runs, which reads
        /// Padding and ThumbSize.
        /// </summary>
        public Margin Padding;
        public float LineHeight;
        public float ThumbSize;
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation = false;
        public Color BgColor, ThumbColor;
        Vector2Animation TransformAnimationComp;
        FloatAnimation ScaleAnimationComp;
        /// <summary>
        /// IsHide and IsDispose record what ComponentAnimation does once the current animation
        /// finishes.
        /// </summary>
        bool IsHide = false;
        bool IsDispose = false;

        /// <summary>
        /// The rectangle is given in unscaled units and stored scaled; ItemsRectf is not derived
        /// until LoadContent.
        /// </summary>
        public UIStretchView(Game game,Rectanglef rect) : base(game)
        {
            Rectf = rect.Scale(PlatformSpec.Scale);
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            // The inner rectangle is Rectf shrunk by the padding, e.g. Rectf (0,0,200,300) with
            // padding 10 on every side gives (10,10,180,280).
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice,1, 1);
            Text2dPoint.SetData<int>(new[]{-1});
            
            XnaHelper.LoadTexture(out Text2dArrow, "Content/Icons-7.png",true);
            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            // Uniform scale that fits the arrow inside a ThumbSize square, e.g. a 64x32 texture
            // with ThumbSize 32 gives min(0.5, 1) = 0.5, drawn 32x16.
            ScaleText2dArrow = Math.Min(ThumbSize / Text2dArrow.Width, ThumbSize / Text2dArrow.Height);


            Text2dArrowOrigin = new Vector2(Text2dArrow.Width / 2f, Text2dArrow.Height / 2f);
            ThumbScaleV = new Vector2(ScaleText2dArrow, ScaleText2dArrow);
            SizeText2dArrow = new Sizef(ScaleText2dArrow * Text2dArrow.Width, ScaleText2dArrow * Text2dArrow.Height);

            // Both arrows sit flush against the right edge of the inner rectangle.
            TransformXTop = ItemsRectf.Width - SizeText2dArrow.Width;
            TransformXBottom = ItemsRectf.Width - SizeText2dArrow.Width;

            // The arrows are centred at one third and two thirds of the inner height, e.g. height
            // 280 and arrow height 16 give top 77.33 and bottom 170.67.
            float div = ItemsRectf.Height / 3;
            TransformYTop = div - SizeText2dArrow.Height / 2;
            TransformYBottom = div * 2 - SizeText2dArrow.Height / 2;

            MinSpace *= PlatformSpec.Scale;

            base.LoadContent();
        }
        /// <summary>
        /// Keeps each arrow at the same fraction of the inner height: the two factors work out to
        /// TransformY divided by the old height, e.g. 77.33 / 280 = 0.276, which puts the arrow at
        /// 154.67 when the height becomes 560.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {

            float yMin = ItemsRectf.Height;
            float xMin = 0;
            float dY = yMin - xMin;

            float scaleTop = dY / (TransformYTop - xMin);
            scaleTop = 1 / scaleTop;
            float scaleBottom = dY / (TransformYBottom - xMin);
            scaleBottom = 1 / scaleBottom;

            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));


            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            TransformXTop = ItemsRectf.Width - SizeText2dArrow.Width;
            TransformXBottom = ItemsRectf.Width - SizeText2dArrow.Width;

            TransformYTop = ItemsRectf.Height * scaleTop;
            TransformYBottom = ItemsRectf.Height * scaleBottom;
        }
        /// <summary>
        /// Returns Rectf divided back by PlatformSpec.Scale, undoing the scaling applied in the
        /// constructor and ReSize.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Once a disposing animation has begun, later calls are ignored; otherwise the panel is
        /// made enabled and visible even when the animation ends hidden, and both animations share
        /// the duration and delay.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing)
            {
                return;
            }
            if (isDispose)
            {
                IsDisposing = true;
            }

            Enabled = true;
            Visible = true;
            TransformAnimationComp = new Vector2Animation();
            ScaleAnimationComp = new FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;

            IsComponentAnimation = true;

            ScaleAnimationComp.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimationComp.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }
        /// <summary>
        /// A scale value of 0 stands for no scaling: only the translation is applied. Otherwise the
        /// scale pivots on the top centre of Rectf, e.g. with Rectf at (100,50) width 200 and scale
        /// 0.5 the point (100,50) goes to (-100,0), then (-50,0), then (150,50) before the offset
        /// is added.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimationComp.IsAnimation)
            {
                float scaleAnim = 0;
                if (ScaleAnimationComp.IsAnimation)
                {
                    scaleAnim = ScaleAnimationComp.Update(gameTime);
                }

                if (scaleAnim != 0)
                {
                    Vector2 transAnim = TransformAnimationComp.Update(gameTime);

                    MatrixComponentAnimation =
                    Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0))
                    * Matrix.CreateScale(new Vector3(scaleAnim, scaleAnim, 1))
                    * Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0))
                    * Matrix.CreateTranslation(new Vector3(transAnim.X, transAnim.Y, 0));
                }
                else
                {
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimationComp.Update(gameTime), 1));
                }
            }
            else
            {
                // The animation counts as finished when the translation ends, whatever state the
                // scale animation is in.
                IsComponentAnimation = false;
                if (IsHide)
                {
                    Enabled = false;
                    Visible = false;
                }
                if (IsDispose)
                {
                    // Unload removes the component from Game.Components and disposes its textures,
                    // so the game loop stops calling it.
                    Unload();
                }
            }
        }
        public override void Update(GameTime gameTime)
        {

            // The animation advances before the IsDisposing check so that a dispose animation can
            // still run to its end.
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }
            if (IsDisposing)
            {
                return;
            }
            // Each touch collection is handled once; an unchanged index means this frame's touches
            // were already handled.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }

            TCollection = LoaddedEffects.TCollection;

            // Only the first touch counts; it must start inside ItemsRectf, but once captured it
            // is followed anywhere.
            if (TCollection.Count != 0 && !IsDontTouch && (IsTouchCaptured || ItemsRectf.Contains(TCollection[0].Position)))
            {
                TouchLoc = TCollection[0];
                PrevLoc = new TouchLocation();
                // No previous location means the touch has just begun, so this is treated as the
                // start of a drag.
                bool DragStartedBool = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
                bool DragBool = !DragStartedBool && IsTouchCaptured &&
                    (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == TouchLocationState.Moved);
                // A release ends capture even when no arrow was grabbed.
                bool DragCompletedBool = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;

                if (DragStartedBool)
                {
                    DragStarted();
                }
                if (DragBool)
                {
                    if (IsBottomArrowSelected || IsTopArrowSelected)
                    {
                        if (TouchLoc.Position != PrevLoc.Position)
                        {
                            Drag();
                        }
                    }
                }
                if (DragCompletedBool)
                {
                    if (IsBottomArrowSelected || IsTopArrowSelected)
                    {
                        DragCompleted();
                    }
                    IsTouchCaptured = false;
                }
            }
            else
            {
                // base.Update is skipped on every frame without a relevant touch.
                return;
            }

            base.Update(gameTime);
        }
        private void DragStarted()
        {
            IsTouchCaptured = true;

            // Converts the touch into ItemsRectf coordinates, the same space as TransformYTop and
            // TransformYBottom.
            Vector2 LocInRectf = new Vector2(TouchLoc.Position.X - Rectf.X - Padding.Left, TouchLoc.Position.Y - Rectf.Y - Padding.Top);

            // Each hit band spans the full inner width and the arrow height plus MinSpace above
            // and below. At the minimum gap the two bands overlap by MinSpace, and the bottom band
            // is tested first, so it wins there.
            Rectanglef yTopRect = new Rectanglef(0, TransformYTop - MinSpace, ItemsRectf.Width, SizeText2dArrow.Height + MinSpace * 2);
            Rectanglef yBottomRect = new Rectanglef(0, TransformYBottom - MinSpace, ItemsRectf.Width, SizeText2dArrow.Height + MinSpace * 2);

            if (yBottomRect.Contains(LocInRectf))
            {
                IsBottomArrowSelected = true;
            }
            else if (yTopRect.Contains(LocInRectf))
            {
                IsTopArrowSelected = true;
            }
        }
        private void Drag()
        {
            // Only the vertical part of the movement is used.
            Vector2 Diff = TouchLoc.Position - PrevLoc.Position;

            if (IsTopArrowSelected)
            {
                // The top arrow may rise to Stretch above the inner top and must stay an arrow
                // height plus MinSpace above the bottom arrow, e.g. bottom 170.67, height 16 and
                // MinSpace 5 cap it at 149.67.
                TransformYTop += Diff.Y;

                if (TransformYTop <= -Stretch)
                {
                    TransformYTop = -Stretch;
                }
                if (TransformYTop >= (TransformYBottom - SizeText2dArrow.Height - MinSpace))
                {
                    TransformYTop = (TransformYBottom - SizeText2dArrow.Height - MinSpace);
                }
            }
            else if (IsBottomArrowSelected)
            {
                TransformYBottom += Diff.Y;


                // The lower bound is applied first, so if both bounds conflict the upper limit,
                // inner height minus arrow height plus Stretch (280 - 16 + 10 = 264), wins.
                if (TransformYBottom <= TransformYTop + SizeText2dArrow.Height + MinSpace)
                {
                    TransformYBottom = TransformYTop + SizeText2dArrow.Height + MinSpace;
                }

                if (TransformYBottom >= (ItemsRectf.Height - SizeText2dArrow.Height + Stretch))
                {
                    TransformYBottom = ItemsRectf.Height - SizeText2dArrow.Height + Stretch;
                }
            }
        }
        private void DragCompleted()
        {
            IsBottomArrowSelected = false;
            IsTopArrowSelected = false;
            StretchFinished();
        }

        private void StretchFinished()
        {
        }
        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
            {
                return;
            }
            // The animation matrix is applied only while a component animation runs.
            if (IsComponentAnimation)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            }

            //BG
            SBatch.Draw(Text2dPoint, Rectf_Location,
                null, BgColor, 0f, Vector2.Zero, new Vector2(Rectf.Width, Rectf.Height), SpriteEffects.None, 1f);

            // While an arrow is held, a translucent white band fills the space between the two
            // lines.
            if (IsTopArrowSelected || IsBottomArrowSelected)
            {
                SBatch.Draw(Text2dPoint, ItemsRectf_Location + new Vector2(0, TransformYTop + SizeText2dArrow.Height),
                    null, Color.FromNonPremultiplied(255, 255, 255, 50), 0f, Vector2.Zero, new Vector2(TransformXTop, TransformYBottom - TransformYTop - SizeText2dArrow.Height), SpriteEffects.None, 1f);
            }

            //topLine
            SBatch.Draw(Text2dPoint, ItemsRectf_Location + new Vector2(0, TransformYTop + SizeText2dArrow.Height),
                null, ThumbColor, 0f, Vector2.Zero, new Vector2(TransformXTop, LineHeight), SpriteEffects.None, 1f);
            //BottomLine
            SBatch.Draw(Text2dPoint, ItemsRectf_Location + new Vector2(0, TransformYBottom),
                null, ThumbColor, 0f, Vector2.Zero, new Vector2(TransformXBottom, LineHeight), SpriteEffects.None, 1f);

            //toparrow
            SBatch.Draw(Text2dArrow, ItemsRectf_Location + new Vector2(TransformXTop, TransformYTop), null,
                ThumbColor, 0f, Vector2.Zero, ThumbScaleV, SpriteEffects.FlipVertically, 1f);
            //bottomparrow
            SBatch.Draw(Text2dArrow, ItemsRectf_Location + new Vector2(TransformXBottom, TransformYBottom), null,
                ThumbColor, 0f, Vector2.Zero, ThumbScaleV, SpriteEffects.None, 1f);

            SBatch.End();
            base.Draw(gameTime);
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
        /// Stops and removes the component, releases both animations and disposes both textures
        /// before disposing the component itself.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);

            if (TransformAnimationComp != null)
            {
                TransformAnimationComp.Unload();
            }
            if (ScaleAnimationComp != null)
            {
                ScaleAnimationComp.Unload();
            }

            Text2dPoint.Dispose();
            Text2dPoint = null;
            Text2dArrow.Dispose();
            Text2dArrow = null;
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
