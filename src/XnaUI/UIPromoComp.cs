/*
 * Shows a text description on a panel that is sized to fit the wrapped text, slides and scales
 * into view with an elastic animation, and notes when the first touch is captured inside its inner
 * area. LoadContent sizes the rectangles from the text, then renders the panel background, the
 * inner background and the text into three render targets; Draw only copies those targets, under
 * the animation matrix while one runs. Rectf and ItemsRectf hold scaled pixel values after
 * loading, while the constructor, ReSize, UpdatePos and GetRectf use unscaled values.
 * ComponentCloseAnimation marks the component as disposing, and when that animation ends Unload
 * removes it from the game and frees its targets.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using XNAAnimation;
using SharedClasses;

namespace XnaUI
{
    public class UIPromoComp : DrawableGameComponent
    {
        SpriteBatch SBatch;
        /// <summary>
        /// RT2dControl holds the panel background, RT2dItemsBg the inner background and RT2dDesc
        /// the wrapped text; Draw layers them in that order.
        /// </summary>
        RenderTarget2D RT2dControl, RT2dItemsBg, RT2dDesc;

        Texture2D Text2dPoint;

        /// <summary>
        /// Cached draw positions of the scaled rectangles, refreshed by LoadContent, UpdatePos and
        /// ReSize.
        /// </summary>
        Vector2 Rectf_Location;
        Vector2 ItemsRectf_Location;
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }

        SpriteFont FontDesc;
        /// <summary>
        /// Unscaled glyph height; CalcRectSize multiplies it by PlatformSpec.Scale to choose the
        /// font.
        /// </summary>
        float DescFontHeight = 13;

        Vector2 RT2dDescPos;
        /// <summary>
        /// PromoDesc is Content after wrapping; when it differs from TemplateDesc, the wrapped
        /// template sets the panel height.
        /// </summary>
        string PromoDesc, TemplateDesc; 
        public AlignmentModes AlignmentMode = AlignmentModes.Center;
        Vector2 DescSize;
        /// <summary>
        /// Set once in CalcRectSize; UpdateDesc reuses it, so a new description is drawn into a
        /// target sized for the first layout.
        /// </summary>
        Sizef RenderTargetSize;
        /// <summary>
        /// Ratio that brings the font's measured line height to the requested height.
        /// </summary>
        float DescScale;
        /// <summary>
        /// Chooses word-by-word wrapping when true, character-by-character wrapping otherwise.
        /// </summary>
        bool IsSplitSpace = Strings.IsSplitSpace;
        /// <summary>
        /// Set by the public UpdateDesc and consumed by the next Update.
        /// </summary>
        bool IsUpdateDesc;

        TouchCollection TCollection;
        TouchLocation TouchLoc, PrevLoc;
        public bool IsTouchCaptured { get; private set; }
        bool _IsDontTouch = false;
        public bool IsDontTouch
        {
            get { return _IsDontTouch; }
            set
            {
                _IsDontTouch = value;
                // Turning touch off also releases any capture that is in progress.
                if (_IsDontTouch == true) { IsTouchCaptured = false; }
            }
        }     
        
        public Margin Padding;
        public float BorderThickness, CornerRadius;

        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;

        public Color BgColor, ItemsBgColor, BorderColor;
        public float Duralation, Delay;
        public string FullText, Content;
        /// <summary>
        /// Starts at -1 so the first shared touch index seen is treated as new.
        /// </summary>
        int TCollectionIndex = -1;
        public bool IsDisposing { get; private set; }

        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;
        /// <summary>
        /// What ComponentAnimation does once the current translation finishes.
        /// </summary>
        bool IsHide, IsDispose;

        public UIPromoComp(Game game, Rectanglef rect, string content, string templateDesc) : base(game)
        {
            this.Rectf = rect;
            this.Content =  content;
            this.TemplateDesc = templateDesc;
        }
       
        public override void Initialize() {            
            base.Initialize();
        }

        /// <summary>
        /// Builds lines greedily and measures each candidate as line + next piece, multiplied by
        /// textScale, so maxWidth is in scaled pixels. In word mode each word keeps a trailing
        /// space. A word that is too wide on an empty line produces an empty line followed by that
        /// word, which then overflows the width.
        /// </summary>
        string WordWrap(string text, float maxWidth, float textScale)
        {
            string line = string.Empty;
            string returnString = string.Empty;

            if (IsSplitSpace)
            {
                string[] wordArray = text.Split(' ');

                foreach (string word in wordArray)
                {
                    if ((FontDesc.MeasureString(line + word).Length() * textScale) > maxWidth)
                    {
                        returnString = returnString + line + '\n';
                        line = string.Empty;
                    }
                    line = line + word + ' ';
                }
            }
            else 
            {
                string textitem = "";
                for (int i = 0; i < text.Length; i++)
                {
                    textitem = text[i].ToString();
                    if ((FontDesc.MeasureString(line + textitem).Length() * textScale) > maxWidth)
                    {
                        returnString = returnString + line + '\n';
                        line = string.Empty;
                    }
                    line = line + textitem;
                }
            }
            return returnString + line;
        }

        /// <summary>
        /// LoadComponents must run first, because it computes and scales Rectf and ItemsRectf,
        /// which set the sizes of the targets created below.
        /// </summary>
        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            // Creates a 1x1 white texture; Unload disposes it.
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData(new[] { Color.White.PackedValue });

            LoadComponents();

            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();

            GraphicsDevice.SetRenderTarget(RT2dItemsBg);
            DrawItemsBg();

            // Restores the back buffer after rendering into the targets.
            GraphicsDevice.SetRenderTarget(null);
            base.LoadContent();
        }

        /// <summary>
        /// Returns the panel rectangle in unscaled units, with the height taken from the text.
        /// Example: DescFontHeight 13 and Scale 2 give a 26 px request; if FullText measures 30 px
        /// tall, DescScale is about 0.867. FullText must be set before this runs.
        /// </summary>
        Rectanglef CalcRectSize()
        {
            float PanelHeight = PlatformSpec.PanelHeight;
            float SliderHeight = PlatformSpec.SliderHeight;
            float LineHeight = PlatformSpec.LineHeight;
            float ItemsMargin = PlatformSpec.ItemsMargin;

            //Promo desc.          
            float descFontHeight = (DescFontHeight * PlatformSpec.Scale);
            FontDesc = LoaddedEffects.GetFont(descFontHeight);
           
            Vector2 fontSize = FontDesc.MeasureString(FullText);
            DescScale = (descFontHeight / fontSize.Y);

            float maxWidth = (Rectf.Width - (ItemsMargin * 2)) * PlatformSpec.Scale;
            PromoDesc = WordWrap(Content, maxWidth, (DescScale * PlatformSpec.AddFitScale));

            float descHeight;
            // PromoDesc contains inserted line breaks, so it matches TemplateDesc only when
            // wrapping added none.
            if (PromoDesc != TemplateDesc)
            {
                string DescTemplate = WordWrap(TemplateDesc, maxWidth, (DescScale * PlatformSpec.AddFitScale));
                DescSize = FontDesc.MeasureString(DescTemplate) * DescScale * PlatformSpec.AddFitScale;
            }
            else
            {
                DescSize = FontDesc.MeasureString(PromoDesc) * DescScale * PlatformSpec.AddFitScale;
            }
            
            // DescSize is in scaled pixels, so it is divided by Scale to get back to unscaled
            // units.
            descHeight = ((ItemsMargin * 2) + (DescSize.Y / PlatformSpec.Scale)) + BorderThickness;

            RenderTargetSize = new Sizef(Rectf.Width * PlatformSpec.Scale, (DescSize.Y + (ItemsMargin * 2)));
            float posY = 0;
            // With Y=400, Height=100 and descHeight=60, Top keeps 400, Center gives 400-20=380,
            // and Bottom gives 340, so Y acts as the bottom edge.
            switch (AlignmentMode)
            {
                case AlignmentModes.Top:
                    posY = Rectf.Y;
                    break;
                case AlignmentModes.Center:
                    posY = Rectf.Y - Math.Abs(Rectf.Height - descHeight) / 2;
                    break;
                case AlignmentModes.Bottom:
                    posY = Rectf.Y - descHeight;
                    break;
            }
            return new Rectanglef(Rectf.X, posY, Rectf.Width, descHeight);
        }

        void LoadComponents()
        {
            Rectf = CalcRectSize();
            // Inner rectangle is Rectf inset by Padding on each side.
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            float PanelHeight = PlatformSpec.PanelHeight;
            float SliderHeight = PlatformSpec.SliderHeight;
            float LineHeight = PlatformSpec.LineHeight;
            Color TestColor = PlatformSpec.TestColor;

            float ItemsMargin = (PlatformSpec.ItemsMargin + BorderThickness) * PlatformSpec.Scale;
            // The vertical offset is 0.8 of the margin. Example: ItemsMargin 10, BorderThickness 2
            // and Scale 1 give 12 px to the left and 9.6 px at the top.
            RT2dDescPos = new Vector2(ItemsRectf.X + ItemsMargin, ItemsRectf.Y + (ItemsMargin * (((float)4 / 4) - 0.2f)));
            // Depends on FontDesc, PromoDesc and RenderTargetSize from CalcRectSize.
            DrawDesc();
         
            // From here on both rectangles are in scaled pixels.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            ComponentOpenAnimation();
        }

        /// <summary>
        /// Deferred: Update rebuilds the text target on its next call, unless the component is
        /// disposing.
        /// </summary>
        public void UpdateDesc(string desc)
        {
            Content = desc;
            IsUpdateDesc = true;
        }

        /// <summary>
        /// x and y are unscaled; the current size is divided back down so it can be rescaled with
        /// the new origin. The targets keep their size and are not redrawn.
        /// </summary>
        public void UpdatePos(float x, float y)
        {
            Rectf = new Rectanglef(x, y, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            float ItemsMargin = (PlatformSpec.ItemsMargin + BorderThickness) * PlatformSpec.Scale;
            RT2dDescPos = new Vector2(ItemsRectf.X + ItemsMargin, ItemsRectf.Y + (ItemsMargin * (((float)4 / 4) - 0.2f)));

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
        }

        /// <summary>
        /// Recomputes the same wrap width as CalcRectSize from the scaled Rectf, and keeps the
        /// font, DescScale and target size from the first load.
        /// </summary>
        void UpdateDesc()
        {
            if (RT2dDesc != null) { RT2dDesc.Dispose(); RT2dDesc = null; }

            float LineHeight = (Rectf.Width / PlatformSpec.Scale - PlatformSpec.ItemsMargin * 2) * PlatformSpec.Scale;
            PromoDesc = WordWrap(Content, LineHeight, (DescScale * PlatformSpec.AddFitScale));
            DrawDesc();
        }

        void DrawDesc()
        {
            // The copy has NBSP turned into spaces and line breaks removed, so the inserted
            // newlines are never treated as unknown characters.
            string PromoTmpDesc = PromoDesc.Replace("\u00A0", " ").Replace("\n", "").Replace("\r", "");
            for (int i = 0; i < PromoTmpDesc.Length; i++)
            {
                // SpriteFont.DrawString throws on characters that the font lacks, so each one is
                // replaced with a space.
                if (!FontDesc.Characters.Contains(PromoTmpDesc[i])) { PromoDesc = PromoDesc.Replace(PromoTmpDesc[i], ' '); }
            }

            RT2dDesc = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)RenderTargetSize.Width, (int)RenderTargetSize.Height);
            GraphicsDevice.SetRenderTarget(RT2dDesc);
            // A transparent clear leaves only the glyphs, which are blended over the inner
            // background.
            GraphicsDevice.Clear(Color.Transparent);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.DrawString(FontDesc, PromoDesc, Vector2.Zero, Color.DarkRed,
                              0f, Vector2.Zero, DescScale * PlatformSpec.AddFitScale, SpriteEffects.None, 0);
            SBatch.End();

            GraphicsDevice.SetRenderTarget(null);
        }


        /// <summary>
        /// rectf is unscaled. Padding is applied after scaling, and the text target and RT2dDescPos
        /// keep their values.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y, Rectf.Width - (Padding.Left + Padding.Right), Rectf.Height - (Padding.Top + Padding.Bottom));

            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);

            RT2dItemsBg.Dispose();
            RT2dItemsBg = null;
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();

            GraphicsDevice.SetRenderTarget(RT2dItemsBg);
            DrawItemsBg();

            GraphicsDevice.SetRenderTarget(null);
        }

        public Rectanglef GetRectf()
        {
            // Converts back to the unscaled units used by callers.
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale, Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }

        void ComponentOpenAnimation()
        {            
            AnimationFunction sAnimFunc = XNAAnimation.Elastic.EaseOut;
            AnimationFunction tAnimFunc = XNAAnimation.Elastic.EaseOut;
            // Scales from 0 to 1 while moving up from an offset of screen height minus Rectf.Y.
            // Example: with height 800 and Y 500, it starts 300 px lower. Duralation and Delay
            // must be set before LoadContent.
            SetMatrixAnimation(sAnimFunc, tAnimFunc, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), Vector2.Zero, Duralation, Delay);
        }

        public void ComponentCloseAnimation()
        {
            float duralation = 0.4f;
            AnimationFunction sAnimFunc = XNAAnimation.Elastic.EaseOut;
            AnimationFunction tAnimFunc = XNAAnimation.Elastic.EaseIn;
            // Shrinks to 0.9 while sliding off the bottom over 0.4 s, then hides and unloads.
            SetMatrixAnimation(sAnimFunc, tAnimFunc, 1, 0.9f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), duralation, Delay, true, true);
        }

        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            // Once disposing, later animation requests are ignored, so nothing can interrupt the
            // close animation.
            if (IsDisposing == true) { return; }
            if (isDispose == true) { IsDisposing = true; }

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

        /// <summary>
        /// Runs only while the translation is active; the end of the scale animation is not checked
        /// separately.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation == true)
            {
                float scaleX = 0;
                if (ScaleAnimation.IsAnimation == true) { scaleX = ScaleAnimation.Update(gameTime); }

                if (scaleX != 0)
                {
                    Vector2 pVec2 = TransformAnimation.Update(gameTime);
                    // Scales about the top-centre of Rectf: that point is moved to the origin,
                    // scaled, moved back, then the animated offset is added.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -(Rectf.Y), 0)) *
                                               Matrix.CreateScale(new Vector3(scaleX, scaleX, 1)) *
                                               Matrix.CreateTranslation(new Vector3((Rectf.X + Rectf.Width / 2), (Rectf.Y), 0)) *
                                               Matrix.CreateTranslation(new Vector3(pVec2.X, pVec2.Y, 0));
                }
                else
                {
                    // Once the scale animation has stopped, scaleX stays 0 and only the
                    // translation is applied.
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
                }
            }
            else
            {
                IsComponentAnimation = false;

                if (IsHide == true) { Enabled = false; Visible = false; }
                // Unload runs inside Update and removes this component from Game.Components.
                if (IsDispose == true) { Unload(); }
            }
        }

        public override void Update(GameTime gameTime)
        {
            // The animation advances before the disposing check, so the close animation still
            // plays.
            if (IsComponentAnimation == true) { ComponentAnimation(gameTime); }
            if (IsDisposing == true) { return; }

            if (IsUpdateDesc == true)
            {
                IsUpdateDesc = false;
                UpdateDesc();               
            }

            // Touches are handled only when the shared touch index changes, which is once per new
            // snapshot.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex) { TCollectionIndex = LoaddedEffects.TCollectionIndex; }
            else { return; }

            TCollection = LoaddedEffects.TCollection;
            if (TCollection.Count == 0 || IsDontTouch == true) { return; }

            if (IsTouchCaptured != true)
            {
                var ItemsRectfTest = ItemsRectf;
                // A touch that is not yet captured must start inside ItemsRectf. Once captured,
                // the first touch is followed anywhere.
                if (ItemsRectfTest.Contains(TCollection[0].Position) != true) { return; }
            }                

            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();

            // A touch with no previous location is a new press, which starts capture; releasing a
            // captured touch ends it.
            bool IsScrollingCapture = TouchLoc.TryGetPreviousLocation(out PrevLoc) != true;
            bool IsScrollingRelease = ((TouchLoc.State == TouchLocationState.Released) && IsTouchCaptured == true);

            if (IsScrollingCapture == true) { IsTouchCaptured = true; }
            if (IsScrollingRelease == true) { IsTouchCaptured = false; }
             
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Checks Enabled, not Visible.
            if (Enabled == false) { return; }

            if (IsComponentAnimation == true) { SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation); }
            else { SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState); }

            SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
            SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Color.White);                
            SBatch.Draw(RT2dDesc, RT2dDescPos, Color.White);
            SBatch.End();

            base.Draw(gameTime);
        }

        void DrawBg()
        {
            // Fills the current render target with BgColor.
            GraphicsDevice.Clear(BgColor);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.End();
        }

        void DrawItemsBg()
        {
            // The target is passed by ref, so the helper may replace the RT2dItemsBg instance.
            XnaHelper.DrawItemsBg(ref RT2dItemsBg, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, BorderThickness, ItemsBgColor, BorderColor);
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
        /// Expects all three targets to exist, so it should only be called after LoadContent.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;

            Game.Components.Remove(this);

            if (TransformAnimation != null) { TransformAnimation.Unload(); }
            if (ScaleAnimation != null) { ScaleAnimation.Unload(); }

            RT2dControl.Dispose();
            RT2dControl = null;

            RT2dItemsBg.Dispose();
            RT2dItemsBg = null;

            RT2dDesc.Dispose();
            RT2dDesc = null;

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
