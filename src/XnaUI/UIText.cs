/*
 * Shows a label, optionally with an icon, inside a padded rectangle as a drawable game component.
 * LoadContent and ReSize compute the scaled bounds, create three render targets, and pre-render
 * into them the background fill, the rounded item background, and the icon and text. After that,
 * Draw only copies the three targets on top of one another. SetMatrixAnimation starts a scale and
 * a translation animation, which Update advances into a matrix that Draw passes to the sprite
 * batch. When that ends, the component can hide itself or Unload, which removes it from
 * Game.Components and disposes its textures.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion
using System;
using XNAAnimation;
using SharedClasses;
using System.Collections.Generic;

namespace XnaUI
{
    public class UIText : DrawableGameComponent
    {
        /// <summary>
        /// Taken from the game's services in LoadContent, so a SpriteBatch must be registered
        /// before this component loads.
        /// </summary>
        SpriteBatch SBatch;
        /// <summary>
        /// Sized to the full Rectf and holds only the BgColor fill; RT2dItems and RT2dItemsBg are
        /// sized to the padded inner rectangle.
        /// </summary>
        RenderTarget2D RT2dControl;
        RenderTarget2D RT2dItems;
        RenderTarget2D RT2dItemsBg;

        Texture2D Text2dIcon;
        Texture2D Text2dPoint;

        SpriteFont Font;

        /// <summary>
        /// Cached locations so Draw does not recompute them each frame; they are refreshed by
        /// LoadContent and ReSize.
        /// </summary>
        Vector2 Rectf_Location;
        Vector2 ItemsRectf_Location;
        Vector2 ItemSizeOrigin;
        Vector2 ThumbScaleV;

        public bool IsDisposing { get; private set; } = false;

        /// <summary>
        /// Width comes from the render target (an integer-truncated pixel count) while height comes
        /// from the float ItemsRectf.
        /// </summary>
        Sizef ItemSize;

        public Rectanglef Rectf { get; private set; }

        public Rectanglef ItemsRectf { get; private set; }

        string IconPath = "";
        string Text;

        SwitchModes SwitchMode;
        ButtonContentModes ButtonContentMode;

        /// <summary>
        /// Only read in the text-only layout branch of RenderItems, where it puts the text at x = 0
        /// instead of centering it.
        /// </summary>
        public bool IsLeftAligned = false;

        bool _IsDontTouch = false;
        public bool IsDontTouch { get => _IsDontTouch; set => _IsDontTouch = value; }

        private float ThumbScale = 1f;
        /// <summary>
        /// Fractions of the item size that bound the icon box; the icon keeps its aspect ratio
        /// inside that box.
        /// </summary>
        public float MaxIconWidthRatio = 0.5f;
        public float MaxIconHeightRatio = 0.5f;

        /// <summary>
        /// Read only when the layout is computed in LoadContent or ReSize, so later changes need a
        /// ReSize to show.
        /// </summary>
        public Margin Padding = new Margin(0, 0, 0, 0);

        public float BorderThickness;
        public float CornerRadius;
        /// <summary>
        /// Target text height as a fraction of item height; if it stays at its default of zero, the
        /// text is drawn at scale zero.
        /// </summary>
        public float TextScaleHeightRatio;
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation = false;

        /// <summary>
        /// These colors are baked into the render targets, so they must be set before LoadContent
        /// or ReSize runs.
        /// </summary>
        public Color BgColor;
        public Color ItemsBgColor;
        public Color BorderColor;
        public Color TextColor;

        private int TCollectionIndex = -1;

        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;

        /// <summary>
        /// Record what ComponentAnimation should do once the translation animation finishes: hide
        /// the component, unload it, or both.
        /// </summary>
        bool IsHide = false;
        bool IsDispose = false;

        public UIText(Game game, Rectanglef rect, SwitchModes switchMode, string iconPath, ButtonContentModes buttonContentMode, string text)
                : base(game)
        {
            // Rectf is kept in device units; GetRectf divides by the same scale to return caller
            // units.
            Rectf = rect.Scale(PlatformSpec.Scale);
            SwitchMode = switchMode;
            IconPath = iconPath;
            ButtonContentMode = buttonContentMode;
            Text = text;
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            // Inset by Padding, e.g. rect (10,10,200,80) with padding 5 on every side gives
            // (15,15,190,70).
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

            ItemSize = new Sizef(RT2dItems.Width, ItemsRectf.Height);

            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            // An int of -1 has every bit set, giving a single opaque white pixel.
            Text2dPoint.SetData(new int[] { -1 });

            // The icon is loaded only in TextAndIcon mode, and RenderItems reads Text2dIcon only
            // in that same mode.
            if (SwitchMode == SwitchModes.TextAndIcon)
            {
                XnaHelper.LoadTexture(out Text2dIcon, IconPath, true, false, false, false, true);
            }

            Sizef ItemSizeThumb = new Sizef(ItemSize.Width * ThumbScale, ItemSize.Height * ThumbScale);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            ItemSizeOrigin = new Vector2(ItemSize.Width / 2f, ItemSize.Height / 2f);
            ThumbScaleV = new Vector2(ThumbScale, ThumbScale);

            // Rendering to null afterwards restores the back buffer; the item background is drawn
            // by the helper, which is passed its target by ref.
            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            GraphicsDevice.SetRenderTarget(null);

            DrawItemsBg();

            GraphicsDevice.SetRenderTarget(RT2dItems);
            RenderItems();
            GraphicsDevice.SetRenderTarget(null);
            base.LoadContent();
        }
        /// <summary>
        /// Repeats LoadContent's layout and pre-rendering for a new rectangle, disposing the old
        /// render targets first; the icon is not reloaded.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        { 
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            RT2dControl.Dispose();
            RT2dControl = null;

            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);

            RT2dItems.Dispose();
            RT2dItems = null;
            RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

            RT2dItemsBg.Dispose();
            RT2dItemsBg = null;
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

            ItemSize = new Sizef(RT2dItems.Width, ItemsRectf.Height);

            Sizef ItemSizeThumb = new Sizef(ItemSize.Width * ThumbScale, ItemSize.Height * ThumbScale);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            ItemSizeOrigin = new Vector2(ItemSize.Width / 2f, ItemSize.Height / 2f);
            ThumbScaleV = new Vector2(ThumbScale, ThumbScale);

            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            GraphicsDevice.SetRenderTarget(null);

            DrawItemsBg();

            GraphicsDevice.SetRenderTarget(RT2dItems);
            RenderItems();
            GraphicsDevice.SetRenderTarget(null);
        }
        /// <summary>
        /// Inverse of the constructor's scaling, e.g. with Scale 2 a stored width of 400 returns
        /// 200.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale,
                Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }
        /// <summary>
        /// Ignored once a disposing animation has begun; passing isDispose sets IsDisposing at
        /// once, so later calls are rejected. Both animations share one duration and delay.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing) return;

            if (isDispose) IsDisposing = true;

            Enabled = true;
            Visible = true;

            TransformAnimation = new Vector2Animation();
            ScaleAnimation = new FloatAnimation();

            IsHide = isHide;
            IsDispose = isDispose;

            IsComponentAnimation = true;

            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }

        private void ComponentAnimation(GameTime gameTime)
        {
            // Whether the animation is running depends only on TransformAnimation; the scale
            // animation may finish first.
            if (TransformAnimation.IsAnimation)
            {
                float scale = 0f;

                if (ScaleAnimation.IsAnimation)
                {
                    scale = ScaleAnimation.Update(gameTime);
                }
                // A scale of zero means the scale animation is no longer running, so the matrix
                // falls back to translation only, which leaves the size unchanged.
                if (scale != 0f)
                {
                    Vector2 transform = TransformAnimation.Update(gameTime);

                    // Moves the pivot (horizontal center, top edge) to the origin, scales, moves
                    // it back, then offsets. E.g. X=100, W=200, Y=50 gives pivot (200,50), so
                    // scale 0.5 maps (300,50) to (250,50).
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2f), -Rectf.Y, 0))
                    * Matrix.CreateScale(new Vector3(scale, scale, 1))
                    * Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2f,
                    Rectf.Y, 0)) * Matrix.CreateTranslation(new Vector3(transform.X, transform.Y, 0));
                }
                else
                {
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
                }
            }
            else
            {
                // With the flag cleared, Draw begins the batch without a matrix again.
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
            // The animation runs before the IsDisposing check, so a dispose animation keeps
            // advancing until it reaches Unload.
            if (IsComponentAnimation) ComponentAnimation(gameTime);

            if (IsDisposing) return;
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Drawing is gated on Enabled; a finished hide animation clears both Enabled and
            // Visible.
            if (!Enabled) return;

            if (IsComponentAnimation)
            {
                // Immediate mode draws in call order, so the three targets stack exactly as they
                // are drawn below.
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null,null,null, MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            }

            SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
            SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Color.White);
            SBatch.Draw(RT2dItems, ItemsRectf_Location, Color.White);

            SBatch.End();
            base.Draw(gameTime);
        }
        void DrawBg()
        {
            // Clearing fills the whole target with BgColor; the empty Begin/End pair draws
            // nothing.
            GraphicsDevice.Clear(BgColor);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.End();
        }
        void DrawItemsBg()
        {
            XnaHelper.DrawItemsBg(ref RT2dItemsBg, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, BorderThickness, ItemsBgColor, BorderColor);
        }
        void RenderItems()
        {
            GraphicsDevice.Clear(Color.Transparent);

            float iconScale = 0f;
            float iconWidth = 0f;
            Vector2 drawLocation = Vector2.Zero;

            if (SwitchMode == SwitchModes.TextAndIcon)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

                // Fits the icon into a box of maxIconW by maxIconH while keeping its aspect ratio.
                // E.g. item 200x100 with ratios 0.5 gives a 100x50 box, and a 64x32 icon (ratio
                // 0.5) gets width 100, scale 1.5625 and height 50.
                float maxIconW = ItemSize.Width * MaxIconWidthRatio;
                float maxIconH = ItemSize.Height * MaxIconHeightRatio;

                float ratio = (float)Text2dIcon.Height / (float)Text2dIcon.Width;

                if (maxIconH > maxIconW)
                {
                    iconWidth = maxIconW;

                    if (iconWidth * ratio > maxIconH) iconWidth = maxIconH / ratio;
                }
                else
                {
                    iconWidth = maxIconH / ratio;

                    if (iconWidth > maxIconW) iconWidth = maxIconW;
                }
                iconScale = iconWidth / Text2dIcon.Width;

                // The icon is centered within the top 66% of the item height, leaving the bottom
                // third for vertical-mode text. It uses the full height when there is no text or
                // the mode is horizontal.
                float marginRatio = 0.66f;

                if (Text == "" || ButtonContentMode == ButtonContentModes.Horizontal)
                {
                    marginRatio = 1f;
                }

                Vector2 iconOrigin = new Vector2(Text2dIcon.Width / 2f, Text2dIcon.Height / 2f);

                drawLocation = new Vector2(ItemSize.Width / 2f - (iconOrigin.X * iconScale), (ItemSize.Height * marginRatio / 2f) - (iconOrigin.Y * iconScale));

                if(ButtonContentMode == ButtonContentModes.Horizontal)
                {
                    // Horizontal mode pins the icon 10 scaled pixels from the left edge but keeps
                    // it vertically centered.
                    drawLocation.X = 10f*PlatformSpec.Scale;
                }

                SBatch.Draw(Text2dIcon, drawLocation, null, Color.White, 0, Vector2.Zero,
                    iconScale,
                    SpriteEffects.None, 1f);
                SBatch.End();
            }

            // Measured with Font9 to derive the scale and the on-screen size; the font actually
            // drawn is chosen later from that size.
            Vector2 textSize = LoaddedEffects.Font9.MeasureString(Text);
            float textScale = 0;
            Vector2 textLocation = Vector2.Zero;
            Vector2 fontSize = Vector2.Zero;
            Vector2 fontSizeHalf = Vector2.Zero;

            if (SwitchMode == SwitchModes.TextAndIcon && ButtonContentMode == ButtonContentModes.Vertical)
            {
                textScale = ItemSize.Height * TextScaleHeightRatio / textSize.Y;

                fontSize = textSize * textScale;

                fontSizeHalf = fontSize / 2f;

                // Centers the text horizontally within the bottom third of the item, matching the
                // icon's 66% top area.
                textLocation = new Vector2(ItemSize.Width / 2f - fontSizeHalf.X, ItemSize.Height - (ItemSize.Height * 0.33f / 2f) - fontSizeHalf.Y);
            }else if(SwitchMode == SwitchModes.TextAndIcon && ButtonContentMode == ButtonContentModes.Horizontal)
            {
                textScale = ItemSize.Height * TextScaleHeightRatio / textSize.Y;

                fontSize = textSize * textScale;

                fontSizeHalf = fontSize / 2f;

                // Places the text 10 scaled pixels to the right of the icon, vertically centered;
                // drawLocation and iconWidth hold the icon's values from above.
                textLocation = new Vector2(drawLocation.X + iconWidth + 10f*PlatformSpec.Scale, ItemSize.Height - (ItemSize.Height / 2f) - fontSizeHalf.Y);
            }
            else
            {
                // Scales the text to the height ratio, then shrinks it so the width fits inside
                // ItemsMargin on both sides. E.g. width 200, margin 10 and Scale 1 allow 180, so
                // text 360 wide at scale 1 becomes scale 0.5.
                textScale = ItemSize.Height * TextScaleHeightRatio / textSize.Y;

                if (((textSize.X * textScale) >= ItemsRectf.Width - PlatformSpec.ItemsMargin*2*PlatformSpec.Scale))
                {
                    textScale = (ItemsRectf.Width - PlatformSpec.ItemsMargin*2*PlatformSpec.Scale) / textSize.X;
                }

                fontSize = textSize * textScale;

                fontSizeHalf = fontSize / 2f;

                textLocation = new Vector2(IsLeftAligned ? 0 : ItemSize.Width / 2f - fontSizeHalf.X, ItemSize.Height - (ItemSize.Height / 2f) - fontSizeHalf.Y);
            }

            // Picks a font by target pixel height and recomputes the scale so its drawn height
            // equals fontSize.Y. The position stays as computed from the Font9 measurements.
            Font = LoaddedEffects.GetFont(fontSize.Y);

            textSize = Font.MeasureString(Text);
            textScale = fontSize.Y / textSize.Y;

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.DrawString(Font, Text, textLocation, TextColor, 0, Vector2.Zero,
                textScale,
            SpriteEffects.None, 1f);

            SBatch.End();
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
        /// Disables and hides the component, then removes it from Game.Components so the game stops
        /// calling Update and Draw. After that it frees its animations and textures and disposes
        /// the component.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;

            Game.Components.Remove(this);

            if (TransformAnimation != null) TransformAnimation.Unload();
            if (ScaleAnimation != null) ScaleAnimation.Unload();

            RT2dControl.Dispose();
            RT2dControl = null;

            RT2dItems.Dispose();
            RT2dItems = null;

            RT2dItemsBg.Dispose();
            RT2dItemsBg = null;

            if(Text2dIcon != null)
            {
                Text2dIcon.Dispose();
                Text2dIcon = null;
            }

            Text2dPoint.Dispose();
            Text2dPoint = null;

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
