/*
 * A drawable game component for a rectangular button. The constructor scales the given rectangle
 * by PlatformSpec.Scale. LoadContent loads textures, creates four render targets of that size and
 * pre-renders the background, an idle plate, a pressed plate and an icon-and-text layer, so Draw
 * only composites them. Update takes the shared touch snapshot from LoaddedEffects once per change
 * of its index and passes the first touch to HandleTouch, which captures on press and raises
 * Clicked on a release inside the button. Clicks from touch, FireButtonClicked and the Back key
 * share one timer that drops repeats. Unload releases targets, textures and subscriptions; the
 * Dispose override adds nothing.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
#endregion
using System;
using XNAAnimation;
using SharedClasses;

namespace XnaUI
{
    public class UIButtonView : DrawableGameComponent
    {
        /// <summary>
        /// Taken from the game's services in LoadContent; every Begin here is paired with an End
        /// before returning.
        /// </summary>
        SpriteBatch SBatch;
        /// <summary>
        /// RT2dControl is cleared to BgColor, RT2dItemsBg is the idle plate, RT2dThumb the pressed
        /// plate, and RT2dItems holds the icon and text; all four share the button's size.
        /// </summary>
        RenderTarget2D RT2dControl;
        RenderTarget2D RT2dItems;
        RenderTarget2D RT2dItemsBg;
        RenderTarget2D RT2dThumb;

        Texture2D Text2dIcon;
        Texture2D Text2dRightIcon;

        SpriteFont Font;

        /// <summary>
        /// Cached by CreateRenderTargets so that Draw uses positions matching the current targets
        /// after a ReSize.
        /// </summary>
        Vector2 Rectf_Location;
        Vector2 ItemsRectf_Location;

        /// <summary>
        /// Set by Unload or by SetMatrixAnimation with isDispose and never cleared; from then on
        /// Update skips input and clicks are refused.
        /// </summary>
        public bool IsDisposing { get; private set; } = false;

        /// <summary>
        /// Pixel size of RT2dItems, which is ItemsRectf's size truncated to whole pixels; all
        /// layout in RenderItems is measured against it.
        /// </summary>
        Sizef ItemSize;

        /// <summary>
        /// Held in scaled pixels; GetRectf divides by PlatformSpec.Scale to return the caller's
        /// units.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        /// <summary>
        /// Set equal to Rectf by CreateRenderTargets; touch hit-tests and the plate and content
        /// positions use it.
        /// </summary>
        public Rectanglef ItemsRectf { get; private set; }

        string IconPath;
        string TextPath;
        string Text;
        /// <summary>
        /// Recomputed in LoadContent from whether an icon texture actually exists, so an icon path
        /// skipped in text modes leaves it false.
        /// </summary>
        bool IsIconGiven;

        SwitchModes SwitchMode;
        ButtonContentModes ButtonContentMode;

        bool _IsDontTouch = false;
        /// <summary>
        /// Setting true also drops a capture in progress without raising TouchCaptureFinished, so
        /// the pressed plate stops drawing at once.
        /// </summary>
        public bool IsDontTouch
        {
            get { return _IsDontTouch; }
            set
            {
                _IsDontTouch = value;
                if (_IsDontTouch)
                    IsTouchCaptured = false;
            }
        }

        /// <summary>
        /// Fractions of the item size; for a 200x80 item the icon may be at most 100x40 before any
        /// corner reduction.
        /// </summary>
        public float MaxIconWidthRatio = 0.5f;
        public float MaxIconHeightRatio = 0.5f;
        public float MaxRightIconHeightRatio = 0.5f;
        public float RightIconMargin = 10f;
        public float HorizontalTextMargin = 10f;

        public float BorderThickness;
        public float CornerRadius;
        /// <summary>
        /// Text height as a fraction of the item height; both the font chosen and the text scale
        /// are derived from it.
        /// </summary>
        public float TextScaleHeightRatio;
        public bool IconCenterIsCornerRadius;
        public bool IsBackButton;
        public bool IsDrawPlatformText;
        public bool IsAlwaysDrawPlatformText;
        public bool IsIconPosNextToTheText;
        public TextAlignments TextAlignment = TextAlignments.Center;
        /// <summary>
        /// Run length given to BlockDoubleClickTimer; while that timer runs, any further click is
        /// dropped.
        /// </summary>
        public float BlockMultiTouchDuralation = 0.5f;

        /// <summary>
        /// Rebuilt every Update while IsComponentAnimation is true, and passed to SpriteBatch.Begin
        /// by Draw.
        /// </summary>
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation = false;

        public Color BgColor;
        public Color ItemsBgColor;
        public Color BorderColor;
        public Color TextColor;
        public Color ThumbColor;
        public Color IconColor = Color.White;

        /// <summary>
        ///  The finger is down on the button (pressed state is drawn).
        /// </summary>
        public bool IsTouchCaptured { get; private set; }

        public event EventHandler Clicked;
        public event EventHandler TouchCaptureStarted;
        public event EventHandler TouchCaptureFinished;

        TouchCollection TCollection;
        TouchLocation TouchLoc, PrevLoc;
        /// <summary>
        /// Last LoaddedEffects.TCollectionIndex seen; a snapshot is handled at most once however
        /// many Updates pass. Starting at -1 lets the first Update read it unless the shared index
        /// is also -1.
        /// </summary>
        int TCollectionIndex = -1;
        /// <summary>
        /// Only whether it is running matters; its value is never read.
        /// </summary>
        FloatAnimation BlockDoubleClickTimer;

        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;

        /// <summary>
        /// Remembered from SetMatrixAnimation and acted on when the transform animation ends.
        /// </summary>
        bool IsHide = false;
        bool IsDispose = false;

        /// <summary>
        /// Textures are not loaded here; LoadContent does that. A null text becomes "" so the Text
        /// != "" test in RenderItems means no text.
        /// </summary>
        public UIButtonView(Game game, Rectanglef rect, SwitchModes switchMode, string iconPath, string TextPath = null,
            ButtonContentModes buttonContentMode = ButtonContentModes.OnlyIcon, string text = "")
                : base(game)
        {
            Rectf = rect.Scale(PlatformSpec.Scale);
            SwitchMode = switchMode;
            IconPath = iconPath;
            this.TextPath = TextPath;
            ButtonContentMode = buttonContentMode;
            Text = text ?? "";
            IsIconGiven = iconPath != null;
        }
        public UIButtonView(Game game, Rectanglef rect, SwitchModes switchMode, string iconPath)
                : this(game, rect, switchMode, iconPath, null, ButtonContentModes.OnlyIcon, "")
        {
        }
        /// <summary>
        /// Passes a null icon path, so LoadContent skips loading and Unload leaves the given
        /// texture undisposed.
        /// </summary>
        public UIButtonView(Game game, Rectanglef rect, Texture2D icon, string text = "")
                : this(game, rect, SwitchModes.Icon, null, null, ButtonContentModes.OnlyIcon, text)
        {
            Text2dIcon = icon;
            IsIconGiven = icon != null;
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        protected override void LoadContent()
        {
            // A SpriteBatch must be registered in the game's services before this component loads.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            // The icon path is loaded only when no texture was given and the mode is neither Text
            // nor OnlyText.
            if (Text2dIcon == null && IconPath != null && SwitchMode != SwitchModes.Text && SwitchMode != SwitchModes.OnlyText)
                XnaHelper.LoadTexture(out Text2dIcon, IconPath, true, false, false, false, true);
            IsIconGiven = Text2dIcon != null;
            if (TextPath != null)
                XnaHelper.LoadTexture(out Text2dRightIcon, TextPath, true, false, false, false, true);

            BlockDoubleClickTimer = new FloatAnimation();
            // Back-key subscription is made only for back buttons and is removed again in Unload.
            if (IsBackButton)
                PlatformSpec.BackPressed += PlatformSpec_BackPressed;

            // Targets must exist before RenderAll draws into them.
            CreateRenderTargets();
            RenderAll();
            base.LoadContent();
        }
        /// <summary>
        /// The int casts truncate, so a width of 100.7 yields a 100-pixel target; ItemSize and the
        /// cached locations follow the new sizes.
        /// </summary>
        void CreateRenderTargets()
        {
            ItemsRectf = Rectf;
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            RT2dItems = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);
            RT2dThumb = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);
            ItemSize = new Sizef(RT2dItems.Width, RT2dItems.Height);
            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
        }
        /// <summary>
        /// Both plates use the same corner radius and border and differ only in fill colour; each
        /// SetRenderTarget(null) returns drawing to the back buffer.
        /// </summary>
        void RenderAll()
        {
            GraphicsDevice.SetRenderTarget(RT2dControl);
            GraphicsDevice.Clear(BgColor);
            GraphicsDevice.SetRenderTarget(null);

            XnaHelper.DrawItemsBg(ref RT2dItemsBg, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, BorderThickness, ItemsBgColor, BorderColor, null);
            XnaHelper.DrawItemsBg(ref RT2dThumb, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, BorderThickness, ThumbColor, BorderColor, null);

            GraphicsDevice.SetRenderTarget(RT2dItems);
            RenderItems();
            GraphicsDevice.SetRenderTarget(null);
        }
        /// <summary>
        /// Requires LoadContent to have run, because the old targets are disposed directly before
        /// new ones are created and redrawn.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            Rectf = rectf.Scale(PlatformSpec.Scale);
            RT2dControl.Dispose();
            RT2dItems.Dispose();
            RT2dItemsBg.Dispose();
            RT2dThumb.Dispose();
            CreateRenderTargets();
            RenderAll();
        }
        /// <summary>
        /// Only the content layer is redrawn; the plates and background keep their earlier
        /// rendering.
        /// </summary>
        public void UpdateText(string text)
        {
            Text = text ?? "";
            GraphicsDevice.SetRenderTarget(RT2dItems);
            RenderItems();
            GraphicsDevice.SetRenderTarget(null);
        }
        public Rectanglef GetRectf()
        {
            // With PlatformSpec.Scale 2 and a stored Rectf of (20, 40, 200, 80), this returns (10,
            // 20, 100, 40).
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale,
                Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }
        public Delegate[] GetListeners()
        {
            // Returns an empty array rather than null when nothing is subscribed to Clicked.
            return Clicked == null ? new Delegate[0] : Clicked.GetInvocationList();
        }
        /// <summary>
        /// Ignored once disposing. The button is made enabled and visible even for a hide, so the
        /// animation shows, and both animations share the same duration and delay.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction animFuncScale, AnimationFunction animFuncTransform, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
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

            ScaleAnimation.Init(sFrom, sTo, animFuncScale, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, animFuncTransform, duralation, false, false, delay);
        }

        /// <summary>
        /// Progress is keyed to TransformAnimation. Once ScaleAnimation stops, scale stays 0 and
        /// only the translation branch applies.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float scale = 0f;

                if (ScaleAnimation.IsAnimation)
                {
                    scale = ScaleAnimation.Update(gameTime);
                }
                if (scale != 0f)
                {
                    Vector2 transform = TransformAnimation.Update(gameTime);

                    // Moves the top-centre of Rectf to the origin, scales, moves it back, then
                    // offsets. For Rectf (100, 200, 80, 40) at scale 0.5, corner (100, 200) goes
                    // to (-40, 0), then (-20, 0), then (120, 200), so scaling pivots on the top
                    // edge's midpoint.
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
                // When the transform ends, the matrix stops being used; a hide disables the button
                // and a dispose calls Unload, which also removes it from Game.Components.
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
            // Runs before the IsDisposing check, so a dispose animation still plays to its end.
            if (IsComponentAnimation) ComponentAnimation(gameTime);

            if (IsDisposing) return;

            if (BlockDoubleClickTimer.IsAnimation)
                BlockDoubleClickTimer.Update(gameTime);

            // When the index is unchanged the method returns early, which also skips base.Update.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            else
                return;
            TCollection = LoaddedEffects.TCollection;

            // A captured button still receives touches outside its rectangle, so it can see the
            // release and drop the capture.
            if (TCollection.Count == 0 || IsDontTouch || (!IsTouchCaptured && !ItemsRectf.Contains(TCollection[0].Position)))
                return;

            // Only the first touch point is considered; other fingers are ignored.
            HandleTouch(TCollection[0]);

            base.Update(gameTime);
        }
        /// <summary>
        /// One touch point of the first finger: press over the button captures it, release over it clicks.
        /// </summary>
        public void HandleTouch(TouchLocation touchLoc)
        {
            TouchLoc = touchLoc;
            PrevLoc = new TouchLocation();
            bool isStarted = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
            if (!isStarted && !IsTouchCaptured && PrevLoc.State == TouchLocationState.Pressed && TouchLoc.State == TouchLocationState.Released)
                isStarted = true;

            if (isStarted && !IsTouchCaptured)
            {
                IsTouchCaptured = true;
                TouchCaptureStarted?.Invoke(this, EventArgs.Empty);
                if (SwitchMode == SwitchModes.Press)
                    FireButtonClicked(false);
            }

            if (TouchLoc.State == TouchLocationState.Released && IsTouchCaptured)
            {
                IsTouchCaptured = false;
                TouchCaptureFinished?.Invoke(this, EventArgs.Empty);
                if (SwitchMode != SwitchModes.Press && ItemsRectf.Contains(TouchLoc.Position))
                    FireButtonClicked(false);
            }
        }
        /// <summary>
        /// Raises Clicked as a tap does; a second click inside BlockMultiTouchDuralation is dropped.
        /// </summary>
        public void FireButtonClicked(bool isForceExit)
        {
            if (IsDisposing || BlockDoubleClickTimer.IsAnimation)
                return;
            BlockDoubleClickTimer.Init(0, 100, Linear.EaseNone, BlockMultiTouchDuralation);
            Clicked?.Invoke(this, isForceExit ? new SystemBackKeyPressed { IsForceExit = true } : EventArgs.Empty);
        }
        void PlatformSpec_BackPressed(object sender, SystemBackKeyPressed e)
        {
            // Ignored while hidden, disabled, disposing or animating; otherwise it shares the
            // click timer and forwards e unchanged.
            if (!Enabled || !Visible || IsDisposing || IsComponentAnimation)
                return;
            if (BlockDoubleClickTimer.IsAnimation)
                return;
            BlockDoubleClickTimer.Init(0, 100, Linear.EaseNone, BlockMultiTouchDuralation);
            Clicked?.Invoke(this, e);
        }

        /// <summary>
        /// Draw is only called for visible components, so only Enabled is checked here. Layers go
        /// background, then the pressed or idle plate according to IsTouchCaptured, then the
        /// content.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!Enabled) return;

            if (IsComponentAnimation)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            }

            SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
            SBatch.Draw(IsTouchCaptured ? RT2dThumb : RT2dItemsBg, ItemsRectf_Location, Color.White);
            SBatch.Draw(RT2dItems, ItemsRectf_Location, Color.White);

            SBatch.End();
            base.Draw(gameTime);
        }
        /// <summary>
        /// Draws into whatever render target the caller has set. It lays out a right icon, a main
        /// icon either left of or above the text, and text scaled to fit the space between them.
        /// </summary>
        void RenderItems()
        {
            GraphicsDevice.Clear(Color.Transparent);

            bool isText = Text != "";
            float margin = HorizontalTextMargin * PlatformSpec.Scale;
            float rightIconWidth = 0f;

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            if (Text2dRightIcon != null)
            {
                // For item height 80, ratio 0.5 and a 32-pixel-high icon, rScale is 1.25, giving a
                // drawn width of 40 plus RightIconMargin times Scale; the icon is right-aligned
                // and vertically centred.
                float rScale = ItemSize.Height * MaxRightIconHeightRatio / Text2dRightIcon.Height;
                rightIconWidth = Text2dRightIcon.Width * rScale + RightIconMargin * PlatformSpec.Scale;
                SBatch.Draw(Text2dRightIcon, new Vector2(ItemSize.Width - rightIconWidth, ItemSize.Height / 2f - Text2dRightIcon.Height * rScale / 2f),
                    null, IconColor, 0, Vector2.Zero, rScale, SpriteEffects.None, 1f);
            }

            // the icon sits left of the text (Horizontal / next to the text / aligned text), above it, or alone in the middle
            bool isIconLeft = isText && (IsIconPosNextToTheText || TextAlignment != TextAlignments.Center
                || ButtonContentMode == ButtonContentModes.Horizontal || ButtonContentMode == ButtonContentModes.HorizontalCenter
                || ButtonContentMode == ButtonContentModes.IconText || ButtonContentMode == ButtonContentModes.IconAndText);

            float iconWidth = 0f;
            float iconScale = 0f;
            Vector2 iconLocation = Vector2.Zero;
            if (IsIconGiven)
            {
                float maxIconW = ItemSize.Width * MaxIconWidthRatio;
                float maxIconH = ItemSize.Height * MaxIconHeightRatio;
                if (IconCenterIsCornerRadius)
                {
                    // keep the icon inside the rounded corner's circle
                    maxIconW *= 0.7071f;
                    // For a 100x40 limit this gives about 70.7x28.3.
                    maxIconH *= 0.7071f;
                }
                // Takes the smaller ratio to keep the aspect. A 64x64 icon in a 100x40 limit gets
                // min(1.5625, 0.625) = 0.625, so it is drawn 40x40.
                iconScale = Math.Min(maxIconW / Text2dIcon.Width, maxIconH / Text2dIcon.Height);
                iconWidth = Text2dIcon.Width * iconScale;
                float iconHeight = Text2dIcon.Height * iconScale;

                // An icon above text is centred in the top 66% of the height, and the text in the
                // bottom 33% band; at height 80 that puts centres at 26.4 and 66.8.
                float heightRatio = (isText && !isIconLeft) ? 0.66f : 1f;
                iconLocation = new Vector2(ItemSize.Width / 2f - iconWidth / 2f, ItemSize.Height * heightRatio / 2f - iconHeight / 2f);
                if (isIconLeft)
                    iconLocation.X = margin;
            }

            float textAreaX = isIconLeft ? iconLocation.X + iconWidth + margin : margin;
            // Width left for text after the margins, a left icon and the right icon.
            float textAreaWidth = ItemSize.Width - textAreaX - margin - rightIconWidth;

            if (isText)
            {
                float textHeight = ItemSize.Height * TextScaleHeightRatio;
                Font = LoaddedEffects.GetFont(textHeight);
                Vector2 textSize = Font.MeasureString(Text);
                // Scale first matches the wanted height, then shrinks to fit the width. Text
                // measuring 300x50 with height 40 gets 0.8 (240 wide); with a 200-wide area it
                // becomes about 0.667.
                float textScale = textHeight / textSize.Y;
                if (textSize.X * textScale > textAreaWidth)
                    textScale = textAreaWidth / textSize.X;
                Vector2 size = textSize * textScale;

                float y = (IsIconGiven && !isIconLeft) ? ItemSize.Height - (ItemSize.Height * 0.33f / 2f) - size.Y / 2f : ItemSize.Height / 2f - size.Y / 2f;
                float x = textAreaX;
                // Center splits the free width evenly; Right pushes the text to the area's right
                // edge.
                if (TextAlignment == TextAlignments.Center)
                    x = textAreaX + (textAreaWidth - size.X) / 2f;
                else if (TextAlignment == TextAlignments.Right)
                    x = textAreaX + textAreaWidth - size.X;

                // Overrides both the alignment result and the icon's left position, so icon, gap
                // and text form one centred group.
                if (IsIconPosNextToTheText && IsIconGiven)
                {
                    // icon and text are centred together
                    float groupWidth = iconWidth + margin + size.X;
                    iconLocation.X = ItemSize.Width / 2f - groupWidth / 2f;
                    x = iconLocation.X + iconWidth + margin;
                }

                // Used when always requested, or when the sprite font lacks a character. The
                // texture from GetBubbleText is placed at textAreaX and vertically centred,
                // ignoring the x and y computed above.
                if (IsAlwaysDrawPlatformText || (IsDrawPlatformText && !IsFontHasAllCharacters(Text)))
                {
                    var tup = PlatformSpec.GetBubbleText(PlatformSpec.DefaultFontName, Text, (int)TextAlignment, (int)Math.Max(1, textAreaWidth), (int)Math.Max(1, textHeight), false, Game.Services);
                    var textTexture = new Texture2D(GraphicsDevice, tup.Item1, tup.Item2);
                    // Data is copied only when the byte count equals width times height times 4.
                    if (tup.Item1 * tup.Item2 * 4 == tup.Item3.Length)
                        textTexture.SetData(tup.Item3);
                    SBatch.Draw(textTexture, new Vector2(textAreaX, ItemSize.Height / 2f - tup.Item2 / 2f), TextColor);
                    // The batch is ended before the temporary texture is disposed, then restarted
                    // so the icon can still be drawn.
                    SBatch.End();
                    textTexture.Dispose();
                    SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
                }
                else
                {
                    SBatch.DrawString(Font, Text, new Vector2(x, y), TextColor, 0, Vector2.Zero, textScale, SpriteEffects.None, 1f);
                }
            }

            // Drawn last, so the icon sits over any overlapping text.
            if (IsIconGiven)
                SBatch.Draw(Text2dIcon, iconLocation, null, IconColor, 0, Vector2.Zero, iconScale, SpriteEffects.None, 1f);

            SBatch.End();
        }
        bool IsFontHasAllCharacters(string text)
        {
            // Uses the font last picked by RenderItems, or Font9 if none; empty text returns true.
            var font = Font ?? LoaddedEffects.Font9;
            foreach (char c in text)
            {
                if (!font.Characters.Contains(c))
                    return false;
            }
            return true;
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
        }
        void ClearAllDelegatesOfTheEventHandler()
        {
            // Setting the events to null drops every subscriber, so this object no longer holds
            // references to their handlers.
            Clicked = null;
            TouchCaptureStarted = null;
            TouchCaptureFinished = null;
        }
        /// <summary>
        /// Hides the button, removes it from the game's components, marks it disposing,
        /// unsubscribes from the Back key, clears events, unloads the animations and frees GPU
        /// resources before the base Dispose.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;

            Game.Components.Remove(this);
            IsDisposing = true;
            if (IsBackButton)
                PlatformSpec.BackPressed -= PlatformSpec_BackPressed;
            ClearAllDelegatesOfTheEventHandler();

            if (TransformAnimation != null) TransformAnimation.Unload();
            if (ScaleAnimation != null) ScaleAnimation.Unload();
            if (BlockDoubleClickTimer != null) BlockDoubleClickTimer.Unload();

            // All four targets are created together, so checking one covers them; setting them to
            // null stops a second pass from disposing them again.
            if (RT2dControl != null)
            {
                RT2dControl.Dispose();
                RT2dControl = null;
                RT2dItems.Dispose();
                RT2dItems = null;
                RT2dItemsBg.Dispose();
                RT2dItemsBg = null;
                RT2dThumb.Dispose();
                RT2dThumb = null;
            }

            // a texture handed to the constructor belongs to the caller
            if (Text2dIcon != null && IconPath != null)
            {
                Text2dIcon.Dispose();
            }
            // Dropped either way, so the button keeps no reference to a caller's texture.
            Text2dIcon = null;
            if (Text2dRightIcon != null)
            {
                Text2dRightIcon.Dispose();
                Text2dRightIcon = null;
            }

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
