/*
 * Shows a grid of solid color swatches that the user picks by touch, as an XNA drawable game
 * component. LoadContent, ReSize and ReInit each compute the swatch area inside the padding and
 * below a label band, lay the cells out into Frames and pre-render them once into RT2dItems. Draw
 * then only blits a background, that render target, the label and an optional indicator. Update
 * reads the shared touch snapshot from LoaddedEffects, captures a touch that starts inside the
 * swatch area, and reports each newly entered cell through CheckColorPressed. SetMatrixAnimation
 * drives a scale-and-translate matrix until its animations end, then can hide the component or
 * call Unload.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using XnaUI;
using XNAAnimation;

namespace XnaUI
{


    public class UISolidColorsView : DrawableGameComponent
    {
        /// <summary>
        /// Multiplies the label scale so the measured text height becomes 90% of LabelHeight.
        /// </summary>
        float TextScaleB = 0.9f;

        SpriteBatch SBatch;
        Texture2D Text2dPoint;
        Texture2D Text2dPreviewIndicator;
        RenderTarget2D RT2dItems;
        SpriteFont Font;

        Vector2 ItemsRectf_Location;
        Vector2 LabelPos;
        Vector2 TextSizeOrigin;
        Vector2 TextScale;
        float PreviewIndicatorScale;
        Vector2 PreviewIndicatorOrigin;

        /// <summary>
        /// Colors and Frames share one row-major index, c + r * Col, with one entry per cell;
        /// Frames are in RT2dItems local coordinates, not screen coordinates.
        /// </summary>
        int[] Colors;
        Rectanglef[] Frames;
        int Col, Row;
        /// <summary>
        /// -1 means no cell has been reported during the current touch; CheckColorPressed compares
        /// against it so a drag within one cell raises its event only once.
        /// </summary>
        int LastColorIndex = -1;
        bool _IsDontTouch;
        public bool IsShowIndicator;
        public bool IsIndicatorPosTouchY;

        public bool ScaleVHMargin;
        public bool ScaleCellHeight;

        public float LabelHeight;
        public Color BgColor;
        public HAlignment LabelHAlignment;
        public Margin Padding;
        public Color LabelColor;
        public string LabelText;

        public bool IsDisposing { get; private set; }

        /// <summary>
        /// Turning IsDontTouch on also drops the touch capture, and Update ignores all touches
        /// while it stays on.
        /// </summary>
        public bool IsDontTouch
        {
            get { return _IsDontTouch; }
            set
            {
                _IsDontTouch = value;
                if (_IsDontTouch) IsTouchCaptured = false;
            }
        }

        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }

        /// <summary>
        /// Used as the SpriteBatch transform in Draw while IsComponentAnimation is set;
        /// ComponentAnimation rebuilds it every frame.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;

        TouchCollection TCollection;
        TouchLocation TouchLoc, PrevLoc;

        public bool IsTouchCaptured { get; private set; }

        /// <summary>
        /// Holds the last seen LoaddedEffects.TCollectionIndex; starting at -1 lets the first
        /// Update read the touches, and later calls skip work when the index has not changed.
        /// </summary>
        int TCollectionIndex = -1;

        Vector2Animation TransformAnimationComp;

        FloatAnimation ScaleAnimationComp;
        bool IsHide;
        bool IsDispose;

        public event EventHandler<ColorSelectedEventArgs> ColorSelected;
        public event EventHandler<ColorSelectedEventArgs> ColorSelectedRGB;

        /// <summary>
        /// Stores the rectangle already multiplied by PlatformSpec.Scale and sizes both arrays to
        /// col * row. Only that many colors are copied: with col 4 and row 2, a 10-entry array
        /// keeps its first 8, and a 5-entry array leaves the last 3 cells at 0. ItemsRectf, the
        /// textures and the layout are only built in LoadContent.
        /// </summary>
        public UISolidColorsView(Game game, Rectanglef rect, int col, int row, int[] colors)
            : base(game)
        {
            this.Rectf = rect.Scale(PlatformSpec.Scale);

            Colors = new int[col * row];
            Frames = new Rectanglef[col * row];

            for (int a = 0; a < colors.Length; a++)
            {
                if (a < Colors.Length) Colors[a] = colors[a];
            }

            Row = row;
            Col = col;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Rebuilds everything LoadContent builds, for a new grid size and color set. It disposes
        /// RT2dItems and uses SBatch, so LoadContent must already have run.
        /// </summary>
        public void ReInit(Rectanglef rectf, int col, int row, int[] colors)
        {
            Rectf = rectf.Scale(PlatformSpec.Scale);
            // Padding and LabelHeight are added to the already scaled rectangle without being
            // scaled. For example, Rectf (0,0,400,300) with padding 10 on every side and
            // LabelHeight 40 gives (10,50,380,240).
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y + LabelHeight,
                                        Rectf.Width - (Padding.Left + Padding.Right),
                                        Rectf.Height - (Padding.Top + Padding.Bottom) - LabelHeight);

            ItemsRectf_Location = ItemsRectf.Location;

            Colors = new int[col * row];
            Frames = new Rectanglef[col * row];

            for (int a = 0; a < colors.Length; a++)
            {
                if (a < Colors.Length) Colors[a] = colors[a];
            }

            Row = row;
            Col = col;

            // The render target is recreated at the new size, truncating fractions, so a width of
            // 380.7 gives 380 pixels.
            RT2dItems.Dispose(); RT2dItems = null; RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

            // Picks the layout: with ScaleVHMargin the vertical gaps stretch to fill the height;
            // otherwise one margin is used for both directions.
            if (ScaleVHMargin) DrawItemsScaleMargin();
            else DrawItems();

            Font = LoaddedEffects.GetFont(LabelHeight);

            // Scales the font so the height measured for a sample string equals LabelHeight, then
            // applies TextScaleB: with LabelHeight 40 and a measured 50, the scale is 0.8 * 0.9 =
            // 0.72.
            Vector2 origin = Font.MeasureString("Test");
            TextScale = new Vector2(LabelHeight / origin.Y, LabelHeight / origin.Y) * TextScaleB;


            Vector2 text_size = Font.MeasureString(LabelText) * TextScale;
            TextSizeOrigin = text_size / 2;

            // The label band begins at the swatch area's left edge and at the top padding inside
            // Rectf.
            Vector2 pos_txt = new Vector2(ItemsRectf.Location.X, Padding.Top + Rectf.Y);

            // Every case adds Frames[0].Location.Y, so the label drops by the first cell's top
            // margin. Left also adds that cell's X offset so the label lines up with the first
            // swatch. An alignment value not listed leaves LabelPos unchanged.
            switch (LabelHAlignment)
            {
                case HAlignment.Left:
                    LabelPos = pos_txt + Frames[0].Location;
                    break;
                case HAlignment.Center:
                    LabelPos = pos_txt + new Vector2(ItemsRectf.Width / 2 - TextSizeOrigin.X, Frames[0].Location.Y);
                    break;
                case HAlignment.Right:
                    LabelPos = pos_txt + new Vector2(ItemsRectf.Width - text_size.X, Frames[0].Location.Y);
                    break;
            }
        }

        /// <summary>
        /// Undoes the platform scaling applied on input: with scale 2, Rectf (20,40,800,600) comes
        /// back as (10,20,400,300).
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale,
                                  Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// A SpriteBatch must be registered in Game.Services, because every later Begin call uses
        /// it. Padding, LabelHeight, LabelText and LabelHAlignment are read here, so set them
        /// before the component loads.
        /// </summary>
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y + LabelHeight,
                                        Rectf.Width - (Padding.Left + Padding.Right),
                                        Rectf.Height - (Padding.Top + Padding.Bottom) - LabelHeight);

            XnaHelper.LoadTexture(out Text2dPreviewIndicator, "Content/ComponentIcons/SolidColorPickerIndicator.png");
            // Sizes the indicator to a height of 25 units (through GetScaledSizeIfDemo) times the
            // platform scale. The origin at the texture's bottom center puts its lower tip on the
            // drawn position.
            PreviewIndicatorScale = PlatformSpec.GetScaledSizeIfDemo(25f) * PlatformSpec.Scale / Text2dPreviewIndicator.Height;
            PreviewIndicatorOrigin = new Vector2(Text2dPreviewIndicator.Width / 2f, Text2dPreviewIndicator.Height); ;

            ItemsRectf_Location = ItemsRectf.Location;

            RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

            // A 1x1 texel of -1 has every channel at full value, making it opaque white; tinting
            // and scaling it in Draw and DrawItems produces any solid rectangle.
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData<int>(new int[] { -1 });

            Color.FromNonPremultiplied(85, 132, 224, 255);

            if (ScaleVHMargin) DrawItemsScaleMargin();
            else DrawItems();

            Font = LoaddedEffects.GetFont(LabelHeight);

            Vector2 origin = Font.MeasureString("Test");
            TextScale = new Vector2(LabelHeight / origin.Y, LabelHeight / origin.Y) * TextScaleB;

            Vector2 text_size = Font.MeasureString(LabelText) * TextScale;
            TextSizeOrigin = text_size / 2;

            Vector2 pos_txt = new Vector2(ItemsRectf.Location.X, Padding.Top + Rectf.Y);

            switch (LabelHAlignment)
            {
                case HAlignment.Left:
                    LabelPos = pos_txt + Frames[0].Location;
                    break;
                case HAlignment.Center:
                    LabelPos = pos_txt + new Vector2(ItemsRectf.Width / 2 - TextSizeOrigin.X, Frames[0].Location.Y);
                    break;
                case HAlignment.Right:
                    LabelPos = pos_txt + new Vector2(ItemsRectf.Width - text_size.X, Frames[0].Location.Y);
                    break;
            }

            base.LoadContent();
        }

        /// <summary>
        /// Same rebuild as ReInit, but it keeps the current grid and colors and changes only the
        /// bounds.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {

            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y + LabelHeight,
                                        Rectf.Width - (Padding.Left + Padding.Right),
                                        Rectf.Height - (Padding.Top + Padding.Bottom) - LabelHeight);

            ItemsRectf_Location = ItemsRectf.Location;

            RT2dItems.Dispose(); RT2dItems = null; RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

            if (ScaleVHMargin) DrawItemsScaleMargin();
            else DrawItems();

            Font = LoaddedEffects.GetFont(LabelHeight);

            Vector2 origin = Font.MeasureString("Test");
            TextScale = new Vector2(LabelHeight / origin.Y, LabelHeight / origin.Y) * TextScaleB;

            Vector2 text_size = Font.MeasureString(LabelText) * TextScale;
            TextSizeOrigin = text_size / 2;

            Vector2 pos_txt = new Vector2(ItemsRectf.Location.X, Padding.Top + Rectf.Y);

            switch (LabelHAlignment)
            {
                case HAlignment.Left:
                    LabelPos = pos_txt + Frames[0].Location;
                    break;
                case HAlignment.Center:
                    LabelPos = pos_txt + new Vector2(ItemsRectf.Width / 2 - TextSizeOrigin.X, Frames[0].Location.Y);
                    break;
                case HAlignment.Right:
                    LabelPos = pos_txt + new Vector2(ItemsRectf.Width - text_size.X, Frames[0].Location.Y);
                    break;
            }
        }

        /// <summary>
        /// Does nothing once a disposing animation has started. Passing isDispose sets IsDisposing
        /// at once, so Update stops handling touches while the exit animation plays. Enabled and
        /// Visible are forced on so even a hide animation is drawn; both animations share duration
        /// and delay.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc,
                                       float sFrom, float sTo, Vector2 tFrom, Vector2 tTo,
                                       float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing) return;
            if (isDispose) IsDisposing = true;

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
        /// Animation end is judged by the translation animation alone; when it finishes, IsHide
        /// hides the component and IsDispose calls Unload.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimationComp.IsAnimation)
            {
                float scale = 0;
                if (ScaleAnimationComp.IsAnimation)
                {
                    scale = ScaleAnimationComp.Update(gameTime);
                }

                // A scale of 0 means the scale animation is not running, so the matrix falls back
                // to translation only.
                if (scale != 0)
                {
                    Vector2 trans = TransformAnimationComp.Update(gameTime);

                    // Scales about the top center of Rectf, then translates. With Rectf X 100,
                    // Width 200 and scale 0.5, the point x = 100 goes to -100, then -50, then 150,
                    // so the top center (200) stays fixed.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -(Rectf.Y), 0)) *
                                               Matrix.CreateScale(new Vector3(scale, scale, 1)) *
                                               Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, (Rectf.Y), 0)) *
                                               Matrix.CreateTranslation(new Vector3(trans.X, trans.Y, 0));
                }

                else
                {
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimationComp.Update(gameTime), 1));
                }
            }
            else
            {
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

        public override void Update(GameTime gameTime)
        {

            // The animation advances before the IsDisposing check, so a component being disposed
            // still finishes its exit animation.
            if (IsComponentAnimation) ComponentAnimation(gameTime);

            if (IsDisposing) return;

            // Touch input is processed once per new snapshot; when the index is unchanged, Update
            // returns without calling base.Update.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex) TCollectionIndex = LoaddedEffects.TCollectionIndex;
            else return;

            TCollection = LoaddedEffects.TCollection;

            // Ignores the frame when there is no touch, when touch is disabled, or when no touch
            // is captured and the first touch lies outside the swatch area. A captured touch keeps
            // being tracked after it leaves the area, so its release still ends the capture.
            if (TCollection.Count == 0 || IsDontTouch || (!IsTouchCaptured && !ItemsRectf.Contains(TCollection[0].Position)))
            {
                return;
            }

            // Only the first touch point is used.
            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();

            // No previous location means this is the touch's first frame, which starts a capture
            // and reports the cell under it.
            bool TLocFirst = !TouchLoc.TryGetPreviousLocation(out PrevLoc);

            // A move only counts for a captured touch whose previous state was Pressed or Moved,
            // and it is reported only when the position actually changed.
            bool TLocMove = !TLocFirst && IsTouchCaptured && (PrevLoc.State == TouchLocationState.Pressed || PrevLoc.State == TouchLocationState.Moved);

            bool TLocReleased = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;

            if (TLocFirst)
            {
                IsTouchCaptured = true;
                CheckColorPressed();
            }

            if (TLocMove && TouchLoc.Position != PrevLoc.Position)
            {
                CheckColorPressed();
            }

            // On release the cell under the finger is checked once more; then LastColorIndex is
            // reset so the next touch reports even the same cell.
            if (TLocReleased)
            {
                IsTouchCaptured = false;
                CheckColorPressed();
                LastColorIndex = -1;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Converts the screen position into RT2dItems coordinates by subtracting the same offsets
        /// used to build ItemsRectf: with Rectf at (0,0), padding 10 and LabelHeight 40, a touch at
        /// (60,120) becomes (50,70). The first frame containing that point wins; a point in a gap
        /// between cells changes nothing.
        /// </summary>
        private void CheckColorPressed()
        {
            Vector2 pos = new Vector2(TouchLoc.Position.X - Rectf.X - Padding.Left,
                                      TouchLoc.Position.Y - Rectf.Y - Padding.Top - LabelHeight);

            for (int c = 0; c < Frames.Length; c++)
            {
                if (Frames[c].Contains(pos))
                {
                    if (LastColorIndex == c) break;

                    // Only one event is raised per cell: ColorSelectedRGB when it has subscribers,
                    // otherwise ColorSelected with the color converted to HSB.
                    if (ColorSelectedRGB != null)
                    {
                        byte[] rgb = Colors[c].ToByteArray();
                        ColorSelectedRGB(this, new ColorSelectedEventArgs { Rgb = rgb });
                    }

                    else if(ColorSelected != null)
                    {
                        float[] hsb = Colors[c].ToColor().ToHsb();
                        ColorSelected(this, new ColorSelectedEventArgs { HsbColor = hsb });
                    }
                    
                    LastColorIndex = c;
                    break;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // The check is on Enabled, so a disabled component draws nothing.
            if (!Enabled) return;

            // Immediate mode with the animation matrix moves the background, swatches, label and
            // indicator together.
            if (IsComponentAnimation)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null,
                            MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            }

            SBatch.Draw(Text2dPoint, ItemsRectf_Location, null, BgColor, 0f, Vector2.Zero,
                        new Vector2(ItemsRectf.Width, ItemsRectf.Height), SpriteEffects.None, 0f);

            SBatch.Draw(RT2dItems, ItemsRectf.Location, null, Color.White, 0f, Vector2.One,
                            new Vector2(1), SpriteEffects.None, 1);


            SBatch.DrawString(Font, LabelText, LabelPos, LabelColor, 0f, Vector2.Zero, TextScale, SpriteEffects.None, 1);


            // The indicator appears only while a touch is captured, a cell has been reported and
            // the finger is inside the swatch area. It follows the finger or stays pinned to the
            // area's top edge, depending on IsIndicatorPosTouchY, and is tinted with the last
            // reported color.
            if (IsShowIndicator && IsTouchCaptured && LastColorIndex != -1)
            {
                if (ItemsRectf.Contains(TouchLoc.Position))
                {
                    SBatch.Draw(Text2dPreviewIndicator, IsIndicatorPosTouchY ? TouchLoc.Position :
                                new Vector2(TouchLoc.Position.X, ItemsRectf_Location.Y),
                                null, Colors[LastColorIndex].ToColor(), 0f, PreviewIndicatorOrigin, PreviewIndicatorScale,
                                 SpriteEffects.None, 0);
                }
            }


            SBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// The 1.125 factor makes Col cells take 1/1.125 of the width, leaving the rest for Col + 1
        /// equal gaps: w 360 with Col 4 gives width 80 and margin 8. If Row cells plus margins
        /// would exceed the height, the cell size is recomputed from the height instead.
        /// </summary>
        private void DrawItems()
        {
            float w = ItemsRectf.Width;
            float h = ItemsRectf.Height;

            float width = w / (Col * 1.125f);
            float margin = (w - width * Col) / (Col + 1);

            //Если слишком большие клетки, то пересчитываем
            if ((width * Row + margin * Row) > h)
            {
                width = h / (Row * 1.125f);
                margin = (h - width * Row) / (Row + 1);
            }

            float measureX = width * Col + margin * Col;
            // Centers the grid horizontally. Without the recompute this is 0 (360 - 352 - 8 = 0).
            // With h 200 and Row 3 the cells shrink to about 59.26 with margin 5.56, which gives
            // an offset of about 47.6.
            float measurePX = (w - measureX - margin) / 2;

            for (int c = 0; c < Col; c++)
            {
                for (int r = 0; r < Row; r++)
                {
                    int index = c + r * (Col);
                    if (index < (Col * Row))
                    {
                        Rectanglef f = new Rectanglef(measurePX + (c + 1) * margin + c * width,
                                                      (r + 1) * margin + r * width, width, ScaleCellHeight ? h : width);
                        Frames[index] = f;
                    }
                }
            }

            // Cells are painted once into the transparent-cleared target, so only the cells are
            // opaque; passing null restores the back buffer for normal drawing.
            GraphicsDevice.SetRenderTarget(RT2dItems);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            for (int a = 0; a < Frames.Length; a++)
            {
                SBatch.Draw(Text2dPoint, Frames[a].Location, null, Colors[a].ToColor(), 0f, Vector2.Zero,
                            new Vector2(Frames[a].Width, Frames[a].Height), SpriteEffects.None, 0f);
            }

            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Uses the same cell size rule, but the horizontal and vertical gaps are computed
        /// separately so the grid fills both directions. With w 360, h 300, Col 4 and Row 2, the
        /// cells are 80, the horizontal margin is 8 and the vertical margin is about 46.67.
        /// </summary>
        private void DrawItemsScaleMargin()
        {
            float w = ItemsRectf.Width;
            float h = ItemsRectf.Height;

            float width = w / (Col * 1.125f);
            float margin = (w - width * Col) / (Col + 1);


            //Если слишком большие клетки, то пересчитываем
            if ((width * Row + margin * Row) > h)
            {
                width = h / (Row * 1.125f);
            }

            float marginHorisontal = (w - width * Col) / (Col + 1);
            float marginVertical = (h - width * Row) / (Row + 1);

            float measureX = width * Col + marginHorisontal * Col;
            float measurePX = (w - measureX - marginHorisontal) / 2;

            for (int c = 0; c < Col; c++)
            {
                for (int r = 0; r < Row; r++)
                {
                    int index = c + r * (Col);
                    if (index < (Col * Row))
                    {
                        Rectanglef f = new Rectanglef(measurePX + (c + 1) * marginHorisontal + c * width,
                                                      (r + 1) * marginVertical + r * width, width, width);
                        Frames[index] = f;
                    }
                }
            }

            GraphicsDevice.SetRenderTarget(RT2dItems);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            for (int a = 0; a < Frames.Length; a++)
            {
                SBatch.Draw(Text2dPoint, Frames[a].Location, null, Colors[a].ToColor(), 0f, Vector2.Zero,
                            new Vector2(Frames[a].Width, Frames[a].Height), SpriteEffects.None, 0f);
            }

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
        /// Removes every subscriber from both events, so the component keeps no handler references
        /// after Unload.
        /// </summary>
        private void ClearAllDelegatesOfTheEventHandler()
        {
            if (ColorSelected != null)
            {
                foreach (var del in ColorSelected.GetInvocationList())
                {
                    ColorSelected -= (EventHandler<ColorSelectedEventArgs>)del;
                }
            }

            if (ColorSelectedRGB != null)
            {
                foreach (var del in ColorSelectedRGB.GetInvocationList())
                {
                    ColorSelectedRGB -= (EventHandler<ColorSelectedEventArgs>)del;
                }
            }
        }

        /// <summary>
        /// Taking the component out of Game.Components stops further Update and Draw calls. Its
        /// textures and render target are then disposed and set to null, so ReSize, ReInit or Draw
        /// must not run after this.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);

            ClearAllDelegatesOfTheEventHandler();

            if (TransformAnimationComp != null)
            {
                TransformAnimationComp.Unload();
            }

            if (ScaleAnimationComp != null)
            {
                ScaleAnimationComp.Unload();
            }

            Text2dPreviewIndicator.Dispose();
            Text2dPreviewIndicator = null;

            RT2dItems.Dispose();
            RT2dItems = null;

            Text2dPoint.Dispose();
            Text2dPoint = null;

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
