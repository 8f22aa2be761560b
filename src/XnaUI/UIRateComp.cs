/*
 * Shows a rating prompt as a self-sizing panel: a title, a divider line, wrapped description text,
 * and a button that opens the platform rating dialog and then animates the panel away. LoadContent
 * drives the setup. LoadComponents first runs CalcRectSize to fix the panel height from the
 * wrapped text. It then lays out the child components top to bottom and scales the rectangles to
 * pixels. Finally it pre-renders the backgrounds and text into render targets that Draw only
 * blits. Open and close motion share one transform built by SetMatrixAnimation and advanced in
 * Update. A close started with the dispose flag ends in Unload, which removes the component from
 * the game.
 */
using System;
using Android.Views.InputMethods;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using XnaUI;

namespace XnaUI
{
    public class UIRateComp : DrawableGameComponent
    {
        #region Variable Declarations
        private SpriteBatch SBatch;

        /// <summary>
        /// Cached pixel images filled once at load or resize, so Draw only copies them: the panel
        /// background, the inner items background, and the wrapped description text.
        /// </summary>
        private RenderTarget2D RT2dControl, RT2dItemsBg, RT2dDesc;
        private Texture2D Text2dPoint;

        private XNAAnimation.Vector2Animation TransformAnimation;
        private XNAAnimation.FloatAnimation ScaleAnimation;

        private UIButtonView BtnRate;
        private UIText TextViewTitle;
        private UILine LineBottomTitle;

        private TouchCollection TCollection;
        private TouchLocation TouchLoc, PrevLoc;

        private Microsoft.Xna.Framework.Vector2 Rectf_Location, ItemsRectf_Location, RT2dDescPos;
        private Microsoft.Xna.Framework.Vector2 DescSize;
        private SpriteFont FontDesc;
        private SharedClasses.Sizef RenderTargetSize;
        private string RateDesc;
        /// <summary>
        /// DescFontHeight is the description text height in layout units before PlatformSpec.Scale.
        /// DescScale is the factor that brings the loaded font to that height in pixels.
        /// </summary>
        private float DescFontHeight = 13, DescScale;
        private bool _IsDontTouch;

        public bool IsDisposing { get; private set; }
        public Margin Padding;
        public SharedClasses.AlignmentModes AlignmentMode = AlignmentModes.Center;
        public float BorderThickness;
        public float CornerRadius;

        public Microsoft.Xna.Framework.Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;
        public Color BgColor;
        public Color ItemsBgColor;
        public Color BorderColor;
        public float Duralation;
        public float Delay;
        public string FullText;
        public bool IsDontTouch
        {
            // Setting this to true also drops any touch capture in progress, so a touch held at
            // that moment is not tracked to its release.
            get => _IsDontTouch;
            set
            {
                _IsDontTouch = value;
                if (_IsDontTouch) IsTouchCaptured = false;
            }
        }
        public bool IsTouchCaptured { get; private set; }
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }

        /// <summary>
        /// Chooses the wrapping mode in WordWrap: break between space-separated words, or break
        /// between any two characters.
        /// </summary>
        private bool IsSplitSpace = Strings.IsSplitSpace;
        /// <summary>
        /// Starts at -1 so the first shared touch snapshot counts as new. Update then processes
        /// each snapshot once, when LoaddedEffects.TCollectionIndex changes.
        /// </summary>
        private int TCollectionIndex = -1;
        private bool IsHide, IsDispose;
        #endregion

        #region Properties
        #region Initialize, LoadContent	
        /// <summary>
        /// The given rect is provisional. CalcRectSize keeps its X, Y and Width as an anchor and
        /// replaces the height with one computed from the content.
        /// </summary>
        public UIRateComp(Game game, Rectanglef rect) : base(game)
        {
            Rectf = rect;
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        #region Word Wrap
        /// <summary>
        /// Builds the text line by line. Before adding a piece, it measures the current line plus
        /// that piece and starts a new line if the result exceeds maxWidth. The compared value is
        /// Length() of the measured size vector, so the line height also adds to it. Example
        /// ignoring that height term, with 10 px per character and maxWidth 60: "aa bb cc" gives
        /// "aa bb \ncc ", because "aa bb cc" measures 80. A word wider than maxWidth is never
        /// split.
        /// </summary>
        private string WordWrap(string text, float maxWidth, float textScale)
        {
            var lines = "";
            var line = "";

            if (IsSplitSpace)
            {
                string[] Words = text.Split(' ');
                for (int i = 0; i < Words.Length; ++i)
                {
                    if (FontDesc.MeasureString(line + Words[i]).Length() * textScale > maxWidth)
                    {
                        lines += line + "\n";
                        line = string.Empty;
                    }
                    line += Words[i] + " ";
                }
            }
            else
            {
                string s = "";
                for (int i = 0; i < text.Length; ++i)
                {
                    s = text[i].ToString();
                    if (FontDesc.MeasureString(line + s).Length() * textScale > maxWidth)
                    {
                        lines += line + "\n";
                        line = string.Empty;
                    }
                    line += s;
                }
            }

            // The last line is never followed by "\n" and is appended here as it stands.
            return lines + line;
        }
        #endregion
        /// <summary>
        /// SBatch must be fetched before LoadComponents, because DrawDesc inside it already draws.
        /// FullText, Duralation, Delay, Padding and BorderThickness must be set before this runs,
        /// since the layout and the opening animation read them here.
        /// </summary>
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData(new[] { -1 });

            LoadComponents();

            // The targets are created after LoadComponents because it has already scaled Rectf and
            // ItemsRectf to pixels. The (int) casts truncate fractional sizes.
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();

            GraphicsDevice.SetRenderTarget(RT2dItemsBg);
            DrawItemsBg();

            // Restores the back buffer as the render target so later drawing in the frame goes to
            // the screen.
            GraphicsDevice.SetRenderTarget(null);

            base.LoadContent();
        }
        private SharedClasses.Rectanglef CalcRectSize()
        {
            #region Control Size 
            float PanelHeight = PlatformSpec.PanelHeight, SliderHeight = PlatformSpec.SliderHeight,
                ItemsMargin = PlatformSpec.ItemsMargin, LineHeight = PlatformSpec.LineHeight; ;
            // Loads a font near the target pixel height. DescScale then corrects any mismatch,
            // e.g. a target of 13 × 2 = 26 px against a FullText measured 52 px tall gives 0.5.
            float _FontDescHeight = DescFontHeight * PlatformSpec.Scale;
            FontDesc = LoaddedEffects.GetFont(_FontDescHeight);
            Vector2 DescSizeText = FontDesc.MeasureString(FullText);
            DescScale = _FontDescHeight / DescSizeText.Y;
            string str = Strings.GetString("RateMessage");
            // The wrap width is the panel width minus a margin on each side, converted to pixels
            // because the font is measured in pixels.
            float textWidht = (Rectf.Width - ItemsMargin * 2) * PlatformSpec.Scale;

            RateDesc = WordWrap(str, textWidht, DescScale * PlatformSpec.AddFitScale);
            DescSize = FontDesc.MeasureString(RateDesc) * DescScale * PlatformSpec.AddFitScale;
            // The description target is the full panel width and exactly the wrapped text height,
            // both in pixels.
            RenderTargetSize = new SharedClasses.Sizef(Rectf.Width * PlatformSpec.Scale, DescSize.Y);

            // The height adds up the stack LoadComponents builds. It counts five margins (above
            // the title, line, description and button, and below the button), the title and button
            // heights, the line height and the text height converted back to layout units, plus
            // the border.
            float h = ItemsMargin * 5 + SliderHeight + LineHeight + (DescSize.Y / PlatformSpec.Scale) + SliderHeight + BorderThickness;
            float y = 0;
            switch (AlignmentMode)
            {
                case AlignmentModes.Top: y = Rectf.Y; break;
                case AlignmentModes.Center: y = Rectf.Y - Math.Abs((Rectf.Height - h) / 2); break;
                // With Bottom the returned rectangle ends exactly at the original Y, e.g. Y = 500
                // and h = 120 give a top of 380.
                case AlignmentModes.Bottom: y = Rectf.Y - h; break;
            }
            return new SharedClasses.Rectanglef(Rectf.X, y, Rectf.Width, h);

            #endregion
        }
        private void LoadComponents()
        {
            // The stacking below happens in unscaled layout units. Only the final two lines
            // convert the panel rectangles to pixels.
            Rectf = CalcRectSize();
            ItemsRectf = new SharedClasses.Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            #region PageFormTextView at top and Line 
            float PanelHeight = PlatformSpec.PanelHeight, SliderHeight = PlatformSpec.SliderHeight,
                ItemsMargin = PlatformSpec.ItemsMargin, LineHeight = PlatformSpec.LineHeight;
            Color TestColor = PlatformSpec.TestColor;
            float y = ItemsRectf.Y + ItemsMargin;

            Rectanglef rectPageName = new Rectanglef(ItemsRectf.X, y, ItemsRectf.Width, SliderHeight);

            TextViewTitle = new UIText(Game, rectPageName,
               SwitchModes.Text, null, ButtonContentModes.Horizontal, Strings.GetString("RateTitle"))
            {
                CornerRadius = 0.5f,
                BorderThickness = 1.0f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.85f,
                MaxIconHeightRatio = 0.5f,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = Color.Transparent,
                BorderColor = Color.Transparent,
            };
            TextViewTitle.Initialize();
            // The DrawOrder values 101, 102 and 104 control the draw sequence the game uses for
            // the children relative to each other.
            TextViewTitle.DrawOrder = 101;
            Game.Components.Add(TextViewTitle);

            // Line Bottom title
            y += rectPageName.Height + ItemsMargin;

            // The line is inset by the border thickness on both sides, converted to layout units,
            // so it sits inside the border.
            float _BorderThickness = (BorderThickness / PlatformSpec.Scale);
            Rectanglef rectLine = new Rectanglef(ItemsRectf.X + _BorderThickness, y, ItemsRectf.Width - _BorderThickness * 2, LineHeight);
            LineBottomTitle = new UILine(Game, rectLine)
            {
                CornerRadius = 0f,
                BorderColor = Color.Transparent,
                LineColor = PlatformSpec.UITextColor,
                BgColor = Color.Transparent,
            };
            LineBottomTitle.Initialize();
            LineBottomTitle.DrawOrder = 102;
            Game.Components.Add(LineBottomTitle);

            y += rectLine.Height + ItemsMargin;

            // The description position is the only value here multiplied into pixels, because
            // RT2dDesc is drawn directly by Draw in pixel space.
            RT2dDescPos = new Vector2(ItemsRectf.X, y) * PlatformSpec.Scale;

            y += (DescSize.Y / PlatformSpec.Scale) + ItemsMargin;
            // The button is four PanelHeights wide and centred horizontally, starting two
            // PanelHeights left of the items centre.
            Rectanglef rectSend = new Rectanglef(ItemsRectf.X + ItemsRectf.Width / 2 - PanelHeight * 2, y, PanelHeight * 4, SliderHeight);
            string btnText = Strings.GetString("RateNow");

            #region Btn Rate
            BtnRate = new UIButtonView(Game, rectSend, SwitchModes.View, "", null, ButtonContentModes.Text, btnText)
            {
                CornerRadius = 0.0f,
                BorderThickness = 1.0f * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.65f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            BtnRate.Initialize();
            BtnRate.DrawOrder = 104;
            Game.Components.Add(BtnRate);
            BtnRate.Clicked += BtnRate_Clicked;
            #endregion
            #endregion

            DrawDesc();

            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            // Runs after the scaling above because the open animation's start offset uses the
            // pixel-space Rectf.Y.
            ComponentOpenAnimation();
        }
        private void DrawDesc()
        {
            // Creates a new target each call, and clears it to transparent so only the glyphs show
            // over the items background. The text is drawn one margin in from the left and at the
            // top.
            RT2dDesc = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)RenderTargetSize.Width, (int)RenderTargetSize.Height);
            GraphicsDevice.SetRenderTarget(RT2dDesc);
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.DrawString(FontDesc, RateDesc, new Vector2(PlatformSpec.ItemsMargin * PlatformSpec.Scale, 0), PlatformSpec.UITextColor, 0, Vector2.Zero, DescScale * PlatformSpec.AddFitScale, SpriteEffects.None, 0);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
        }
        /// <summary>
        /// Takes a rectangle in layout units and scales it. Each old target is disposed before it
        /// is replaced, so the GPU memory is freed. Only the two background targets and their
        /// positions are rebuilt here. RT2dDesc, its position and the child components keep their
        /// earlier layout.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));
            RT2dControl.Dispose(); RT2dControl = null;
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            RT2dItemsBg.Dispose(); RT2dItemsBg = null;
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();

            GraphicsDevice.SetRenderTarget(RT2dItemsBg);
            DrawItemsBg();

            GraphicsDevice.SetRenderTarget(null);
        }
        public SharedClasses.Rectanglef GetRectf()
        {
            // Converts the pixel rectangle back to layout units, e.g. with Scale 2, (200, 100,
            // 600, 400) becomes (100, 50, 300, 200).
            return new SharedClasses.Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }
        #endregion

        #region Animation
        private void ComponentOpenAnimation()
        {
            XNAAnimation.AnimationFunction AnimFunc = XNAAnimation.Elastic.EaseOut, TAnimFunc = XNAAnimation.Elastic.EaseOut;
            // Opens from scale 0 to 1 while sliding up from an offset of screen height minus the
            // panel top, i.e. from where the top edge sits at the screen's bottom. The children
            // get the same motion, each with an offset from its own top.
            SetMatrixAnimation(AnimFunc, TAnimFunc,
                0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), Vector2.Zero, Duralation, Delay);

            TextViewTitle.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut,
                0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - TextViewTitle.Rectf.Y), Vector2.Zero, Duralation, Delay);
            LineBottomTitle.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut,
                0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - LineBottomTitle.Rectf.Y), Vector2.Zero, Duralation, Delay);
            BtnRate.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut,
                0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnRate.Rectf.Y), Vector2.Zero, Duralation, Delay);
        }
        public void ComponentCloseAnimation()
        {
            // Closing has a fixed 0.4 s length regardless of Duralation, but still waits for
            // Delay. It shrinks slightly while dropping back down to the bottom edge.
            float _Duralation = 0.4f;
            SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn,
                1, 0.9f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), _Duralation, Delay, true, true);

            TextViewTitle.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn,
                1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - TextViewTitle.Rectf.Y), _Duralation, Delay, true, true);
            LineBottomTitle.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn,
                1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - LineBottomTitle.Rectf.Y), _Duralation, Delay, true, true);
            BtnRate.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn,
                1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnRate.Rectf.Y), _Duralation, Delay, true, true);
        }
        public void SetMatrixAnimation(XNAAnimation.AnimationFunction sAnimFunc, XNAAnimation.AnimationFunction tAnimFunc,
            float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            // Once a dispose-bound animation has started, IsDisposing stays true, and every later
            // call returns here. So a closing panel cannot be reopened or restarted.
            if (IsDisposing) return;
            if (isDispose) IsDisposing = true;
            // Re-enables the component so Update and Draw run for the whole animation, even if it
            // was hidden before.
            Enabled = true;
            Visible = true;
            TransformAnimation = new XNAAnimation.Vector2Animation();
            ScaleAnimation = new XNAAnimation.FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;
            IsComponentAnimation = true;
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float scale = 0;
                if (ScaleAnimation.IsAnimation)
                    scale = ScaleAnimation.Update(gameTime);

                // A scale of 0 happens when the scale animation has finished or is at its very
                // start. In that case only the translation is applied.
                if (scale != 0)
                {
                    Vector2 velocity = TransformAnimation.Update(gameTime);
                    // Scales about the top-centre of the panel. It moves that point to the origin,
                    // scales, moves it back, then adds the animated offset. Example: X = 100,
                    // Width = 200, Y = 50 gives a pivot at (200, 50).
                    MatrixComponentAnimation = Matrix.CreateTranslation(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0) *
                        Matrix.CreateScale(scale, scale, 1) *
                        Matrix.CreateTranslation(Rectf.X + Rectf.Width / 2, Rectf.Y, 0) *
                        Matrix.CreateTranslation(velocity.X, velocity.Y, 0);
                }
                else
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
            }
            else
            {
                // The animation is over when the translation finishes. Draw then stops using the
                // matrix, and a hide or dispose request is applied now.
                IsComponentAnimation = false;
                if (IsHide)
                {
                    Enabled = false;
                    Visible = false;
                }
                if (IsDispose)
                    Unload();
            }
        }
        #endregion

        #region Update, Draw
        public override void Update(GameTime gameTime)
        {
            // The animation advances before the disposing check, so a close animation keeps
            // running even though touch handling below is skipped.
            if (IsComponentAnimation)
                ComponentAnimation(gameTime);
            if (IsDisposing) return;

            #region Clears IsTouchCaptured 
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex) TCollectionIndex = LoaddedEffects.TCollectionIndex;
            else return;

            TCollection = LoaddedEffects.TCollection;

            if (TCollection.Count == 0 || IsDontTouch) return;
            Rectanglef rect = ItemsRectf;
            // A touch is considered only if the first point is inside the items area or a capture
            // is already active. This lets a release outside the area still end the capture.
            if (!IsTouchCaptured && !rect.Contains(TCollection[0].Position))
                return;

            TouchLoc = TCollection[0];
            bool prevLocationExists = TouchLoc.TryGetPreviousLocation(out PrevLoc);
            // This is computed before capture can be set below. A release ends the capture only if
            // one was already active when the frame began.
            bool notTouchCaptured = TouchLoc.State == Microsoft.Xna.Framework.Input.Touch.TouchLocationState.Released && IsTouchCaptured;
            // A point with no previous location has just gone down, so a fresh press inside the
            // area starts the capture.
            if (!prevLocationExists)
                IsTouchCaptured = true;
            if (notTouchCaptured)
                IsTouchCaptured = false;
            #endregion
            // base.Update is reached only on frames with a new touch snapshot that passed the
            // checks above.
            base.Update(gameTime);
        }
        private void BtnRate_Clicked(object sender, EventArgs e)
        {
            PlatformSpec.OpenRateDialog();
            // Unsubscribing makes a second click during the close animation unable to open the
            // dialog again.
            BtnRate.Clicked -= BtnRate_Clicked;
            // Starts a close with hide and dispose set, so this component ends in Unload when the
            // slide finishes.
            ComponentCloseAnimation();
        }
        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
                return;

            // Immediate mode with the animation matrix moves and scales all three cached images
            // together, keeping them aligned while animating.
            if (IsComponentAnimation)
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            else
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
            SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Color.White);
            SBatch.Draw(RT2dDesc, RT2dDescPos, Color.White);
            SBatch.End();

            base.Draw(gameTime);
        }
        private void DrawBg()
        {
            // Clears whichever target is currently set, so the caller must select RT2dControl
            // first.
            GraphicsDevice.Clear(BgColor);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.End();
        }
        private void DrawItemsBg()
        {
            // The target is passed by ref, so the helper may replace the object the field holds.
            XnaHelper.DrawItemsBg(ref RT2dItemsBg, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, BorderThickness, ItemsBgColor, BorderColor, null);
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Only forwards to the base. The render targets and textures are released by Unload, not
        /// here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        protected override void UnloadContent()
        {
            base.UnloadContent();
        }
        /// <summary>
        /// Removing the component from Game.Components stops the framework from calling Update and
        /// Draw. This must happen before the targets are disposed and set to null, which Draw would
        /// otherwise use.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;
            Game.Components.Remove(this);

            // The animations are created only by SetMatrixAnimation, hence the null checks.
            if (TransformAnimation != null)
                TransformAnimation.Unload();
            if (ScaleAnimation != null)
                ScaleAnimation.Unload();

            RT2dControl.Dispose(); RT2dControl = null;
            RT2dItemsBg.Dispose(); RT2dItemsBg = null;
            RT2dDesc.Dispose(); RT2dDesc = null;
            Text2dPoint.Dispose(); Text2dPoint = null;
            // The public GameComponent.Dispose() ends in the Dispose(bool) override above.
            base.Dispose();
        }
        #endregion

        #region Other
        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            base.OnVisibleChanged(sender, args);
        }
        protected override void OnEnabledChanged(object sender, EventArgs args)
        {
            base.OnEnabledChanged(sender, args);
        }
        #endregion
        #endregion
    }
}
