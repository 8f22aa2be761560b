using System;
using System.Collections.Generic;
using System.Linq;

#if __ANDROID__
using Android.App;
using Android.Content.Res;
using Android.OS;
#elif __IOS__
#elif __WINDOWS__
#endif

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using XNAAnimation;
using SharedClasses;

namespace XnaUI
{
    public class UISignatureConfigComp : Microsoft.Xna.Framework.DrawableGameComponent
    {
        private SpriteBatch SBatch;
        private RenderTarget2D RT2dControl;
        private RenderTarget2D RT2dItemsBg;

        private Texture2D Text2dPoint;
        public Texture2D Text2DSource;

        private UILine LineBottomClose;
        private UILine LineBottom;

        private UISwitchView SwitchFuncButtons;
        private UISolidColorsView SolidColorViewColors;
        private UIPaintBrushView PaintBrushView;

        private Texture2D Text2DPaint;
        private UIPaintBrush PaintBrush;
        private UIPaintBrush EraseBrush;

        private Vector2 Rectf_Location;
        private Vector2 ItemsRectf_Location;

        private TouchCollection TCollection;
        private TouchLocation TouchLoc, PrevLoc;

        private int SwitchViewFuncIndex;

        private FloatAnimation ShowBrushSizeAnimation;

        private bool _IsDontTouch = false;

        public Margin Padding;
        public float BorderThickness;
        public float CornerRadius;

        // Component Animation properties;
        public Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;

        public RGBColor BrushRGBColor;

        public Color BgColor;
        public Color ItemsBgColor;
        public Color BorderColor;

        public UIButtonView CancelButton { get; private set; }

        public float Duralation;
        public float Delay;

        public bool IsDisposing { get; private set; }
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
        public bool IsTouchCaptured { get; private set; }

        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }

        private Vector2Animation TransformAnimation;
        private FloatAnimation ScaleAnimation;

        private bool IsHide;
        private bool IsDispose;

        private int TCollectionIndex = -1;

        public UISignatureConfigComp(Game game, Texture2D text2DPaint, Rectanglef rect)
            : base(game)
        {
            Rectf = rect;
            Text2DPaint = text2DPaint;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            ShowBrushSizeAnimation = new FloatAnimation();
            ShowBrushSizeAnimation.Finished += ShowBrushSizeAnimation_Finished;
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData(new int[] { unchecked((int)0xFFFFFFFF) });
            
            LoadComponents();

            AddPlatformSpecificComps();

            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            GraphicsDevice.SetRenderTarget(RT2dItemsBg);
            DrawItemsBg();
            GraphicsDevice.SetRenderTarget(null);

            base.LoadContent();
        }

        private void AddPlatformSpecificComps()
        {
#if __ANDROID__
#elif __IOS__
#elif WINDOWS
#endif
        }

        private void LoadComponents()
        {
            ItemsRectf = new Rectanglef(
                Padding.Left + Rectf.X,
                Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right),
                Rectf.Height - (Padding.Top + Padding.Bottom));

            float scale = PlatformSpec.Scale, panelH = PlatformSpec.PanelHeight, sliderH = PlatformSpec.SliderHeight, itemsMargin = PlatformSpec.ItemsMargin;

            float lineH = PlatformSpec.LineHeight;

            Color grayLineColor = PlatformSpec.UIGrayColor;
            
            float wBeforeBottomView, hBeforeBottomView, xBeforeBottomView, yBeforeBottomView;

            float x = ItemsRectf.X;
            float y = ItemsRectf.Y + itemsMargin;

            wBeforeBottomView = sliderH * 2;
            hBeforeBottomView = sliderH;
            xBeforeBottomView = x + ItemsRectf.Width - (wBeforeBottomView + itemsMargin);
            yBeforeBottomView = y;

            Rectanglef beforeBottomViewRect = new Rectanglef(xBeforeBottomView, yBeforeBottomView, wBeforeBottomView, hBeforeBottomView);

            // close screen button;
            CancelButton = new UIButtonView(
                Game, beforeBottomViewRect, SwitchModes.OnlyText, null, null, ButtonContentModes.TextCenter, Strings.GetString("CloseButtonMessage"))
            {
                IsBackButton = true,
                CornerRadius = CornerRadius,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.65f,
                IconCenterIsCornerRadius = true,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = Color.Transparent,
                BorderColor = Color.Transparent,
                ThumbColor = Color.Transparent,
            };
            CancelButton.Initialize();
            CancelButton.DrawOrder = 105;
            Game.Components.Add(CancelButton);
            CancelButton.Clicked += CancelButton_Clicked;

            y += beforeBottomViewRect.Height;

            // close line;
            float lineClosePadding = BorderThickness / scale;

            Rectanglef closeLineRect = new Rectanglef(
                ItemsRectf.X + lineClosePadding,
                y,
                ItemsRectf.Width - (lineClosePadding * 2),
                lineH);

            LineBottomClose = new UILine(Game, closeLineRect)
            {
                CornerRadius = 0,
                BorderColor = PlatformSpec.UITextColor,
                LineColor = grayLineColor,
                BgColor = Color.Transparent,
            };
            LineBottomClose.Initialize();
            LineBottomClose.DrawOrder = 106;
            Game.Components.Add(LineBottomClose);

            // bottom line;
            y += lineH;

            float viewH = ItemsRectf.Height - (sliderH + panelH + itemsMargin * 4 + lineH * 2);

            Rectanglef viewRect = new Rectanglef(
                ItemsRectf.X + BorderThickness,
                y,
                ItemsRectf.Width - (BorderThickness * 2), viewH);

            y += viewH;

            Rectanglef lineBottomRect = new Rectanglef(
                ItemsRectf.X + lineClosePadding,
                y,
                ItemsRectf.Width - (lineClosePadding * 2),
                lineH);

            LineBottom = new UILine(Game, lineBottomRect)
            {
                CornerRadius = 0,
                BorderColor = PlatformSpec.UITextColor,
                LineColor = grayLineColor,
                BgColor = Color.Transparent,
            };
            LineBottom.Initialize();
            LineBottom.DrawOrder = 106;
            Game.Components.Add(LineBottom);

            // swith buttons functions
            y += lineH + itemsMargin;

            float buttonW = ItemsRectf.Width / 2 - (itemsMargin * 2);
            float buttonH = panelH * 2;

            x = (ItemsRectf.X + ItemsRectf.Width / 2) - ((buttonH + buttonW + (itemsMargin * 6)) / 2);

            float y0 = x + buttonW + (itemsMargin * 6);

            List<string> items0 = new List<string>();

            items0.Add(Strings.GetString("Signature"));
            items0.Add(Strings.GetString("Wipe"));

            List<string> paths0 = new List<string>();

            paths0.Add("Content/ComponentIcons/Signature.png");
            paths0.Add("Content/ComponentIcons/Wipe.png");

            Rectanglef withView1Rect = new Rectanglef(y0, y, buttonH, panelH);

            int autoInitSelectedIndex = 0;

            SwitchFuncButtons = new UISwitchView(
                Game, withView1Rect, items0, paths0, autoInitSelectedIndex)
            {
                BorderThickness = 1 * PlatformSpec.Scale,
                CornerRadius = 0.7f,

                ThumbScale = 0.97f,
                TextScaleHeightRatio = 0.18f,
                RoundCornerMode = RoundCornerModes.One,
                SwitchMode = SwitchModes.TextAndIcon,
                TextColor = PlatformSpec.UITextColor,
                BgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            SwitchFuncButtons.Initialize();
            Game.Components.Add(SwitchFuncButtons);
            SwitchFuncButtons.DrawOrder = 115;
            SwitchFuncButtons.ItemSelected += SwitchFuncButtons_ItemSelected;

            Rectanglef solidColorRect = new Rectanglef(x, y, buttonW, panelH);

            float colorsCount = 15;
            float graysCount = 5;
            float hDegs = 360 / colorsCount;
            float sDegs = 1 / graysCount;

            List<int> solidColors = new List<int>();

            for (float hSolidIndex = 0; hSolidIndex < 330.01f; hSolidIndex += hDegs)
            {
                solidColors.Add(Extensions.ColorFromHSV(hSolidIndex, 1, 1).Color_ToInt());
            }

            for (float sSolidIndex = 0; sSolidIndex < 1.01f; sSolidIndex += sDegs)
            {
                solidColors.Add(Extensions.ColorFromHSV(0, 0, sSolidIndex).Color_ToInt());
            }

            SolidColorViewColors = new UISolidColorsView(Game, solidColorRect, solidColors.Count / 2, 2, solidColors.ToArray())
            {
                Padding = new Margin(0, 0, 6, 6, PlatformSpec.Scale),
                ScaleVHMargin = true,
                ScaleCellHeight = true,
                IsShowIndicator = true,
                IsIndicatorPosTouchY = false,
                LabelHeight = 0 * PlatformSpec.Scale,
                LabelHAlignment = HAlignment.Left,
                BgColor = Color.Transparent,
                LabelColor = Color.White,
                LabelText = "Solid Colors",
            };
            
            SolidColorViewColors.Initialize();
            SolidColorViewColors.DrawOrder = 121;
            Game.Components.Add(SolidColorViewColors);
            SolidColorViewColors.ColorSelectedRGB += SolidColorViewColors_ColorSelected;

            // Paint View
            Sizef textPaint2dSize = new Sizef(ItemsRectf.Width * PlatformSpec.Scale, viewH * PlatformSpec.Scale);

            float textMinSize = 1000;

            if (textPaint2dSize.Width < textMinSize)
            {
                float tempHRatio = textPaint2dSize.Height / textPaint2dSize.Width;
                textPaint2dSize.Width = textMinSize;
                textPaint2dSize.Height = textPaint2dSize.Width * tempHRatio;
            }

            
            Text2DSource = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)textPaint2dSize.Width, (int)textPaint2dSize.Height);

            GraphicsDevice.SetRenderTarget((RenderTarget2D)Text2DSource);
            GraphicsDevice.Clear(Color.Transparent);
            GraphicsDevice.SetRenderTarget(null);

            string baseBrPath = "Content/Brushes/";

            PaintBrush = PaintBrushes.GetFromIniFile($"{baseBrPath}Paint/8/brush.ini", textPaint2dSize);
            EraseBrush = PaintBrushes.GetFromIniFile($"{baseBrPath}Eraser/brush.ini", textPaint2dSize);

            PaintBrush.SetStaticColor(BrushRGBColor);
            PaintBrush.SetStaticAlpha(255);

            EraseBrush.UpdateBrush(0, 1);
            EraseBrush.SetStaticScale(2f);

            PaintBrushView = new UIPaintBrushView(Game, ref Text2DSource, PaintBrush, viewRect)
            {
                IsBeforeAfterSupported = false,
                IsDisposeSourceAfterUnload = false,
                IsInitWithFadeAnimation = true,
                Text2DPaint = Text2DPaint,
                BgColor = Color.Transparent,
                ControlBgColor = Color.FromNonPremultiplied(255, 255, 255, 75),
                MinScale = 1f,
                MaxScale = 2f,
                FadeAnimDuralation = 0.5f,
            };

            Game.Components.Add(PaintBrushView);
            PaintBrushView.DrawOrder = 180;
            PaintBrushView.Initialize();

            // scale rectfs according to screen resolution;
            Rectf = Rectf.Scale(scale);
            ItemsRectf = ItemsRectf.Scale(scale);
            
            ComponentOpenAnimation();
        }


        public void ReSize(Rectanglef rectf)
        {
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = new Rectanglef(
                Padding.Left + Rectf.X,
                Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right),
                Rectf.Height - (Padding.Top + Padding.Bottom));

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
            return new Rectanglef(
                Rectf.X / PlatformSpec.Scale,
                Rectf.Y / PlatformSpec.Scale,
                Rectf.Width / PlatformSpec.Scale,
                Rectf.Height / PlatformSpec.Scale);
        }

        private void ComponentOpenAnimation()
        {
            AnimationFunction sAnimFunc = Elastic.EaseOut;
            AnimationFunction tAnimFunc = Elastic.EaseOut;

            // Animate this component
            SetMatrixAnimation(
                sAnimFunc,
                tAnimFunc,
                0,
                1,
                new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y),
                Vector2.Zero,
                Duralation,
                Delay);

            // Animate lineBottomClose
            LineBottomClose.SetMatrixAnimation(
                sAnimFunc,
                tAnimFunc,
                0,
                1,
                new Vector2(0, PlatformSpec.RealResolution.Height - LineBottomClose.Rectf.Y),
                Vector2.Zero,
                Duralation,
                Delay);

            // Animate lineBottom
            LineBottom.SetMatrixAnimation(
                sAnimFunc,
                tAnimFunc,
                0,
                1,
                new Vector2(0, PlatformSpec.RealResolution.Height - LineBottom.Rectf.Y),
                Vector2.Zero,
                Duralation,
                Delay);

            // Animate Paint/Eraser Buttons
            SwitchFuncButtons.SetMatrixAnimation(
                sAnimFunc,
                tAnimFunc,
                0,
                1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y),
                Vector2.Zero,
                Duralation,
                Delay);

            // Animate SolidColorView;
            SolidColorViewColors.SetMatrixAnimation(
                sAnimFunc,
                tAnimFunc,
                0,
                1,
                new Vector2(0, PlatformSpec.RealResolution.Height - SolidColorViewColors.Rectf.Y),
                Vector2.Zero,
                Duralation,
                Delay);

            // Animate CancelButton;
            CancelButton.SetMatrixAnimation(
                sAnimFunc,
                tAnimFunc,
                0,
                1,
                new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                Vector2.Zero,
                Duralation,
                Delay);
        }

        public void ComponentCloseAnimation()
        {
            float duralation = 0.4f;
            
            AnimationFunction sAnimFunc = Elastic.EaseOut;
            AnimationFunction tAnimFunc = Elastic.EaseIn;

            // Animate this component
            SetMatrixAnimation(
                sAnimFunc,
                tAnimFunc,
                1,
                0.9f,
                Vector2.Zero,
                new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y),
                duralation,
                Delay,
                true,
                true);

            // Animate PaintBrushView
            PaintBrushView.SetMatrixAnimation(
                sAnimFunc,
                tAnimFunc,
                1,
                0.8f,
                Vector2.Zero,
                new Vector2(0, PlatformSpec.RealResolution.Height - PaintBrushView.Rectf.Y),
                duralation,
                Delay,
                true,
                true);

            // Animate lineBottom
            LineBottom.SetMatrixAnimation(
                sAnimFunc,
                tAnimFunc,
                1,
                0.8f,
                Vector2.Zero,
                new Vector2(0, PlatformSpec.RealResolution.Height - LineBottom.Rectf.Y),
                duralation,
                Delay,
                true,
                true);

            // Animate Paint/Eraser Buttons
            SwitchFuncButtons.SetMatrixAnimation(
                sAnimFunc,
                tAnimFunc,
                1,
                0.8f,
                Vector2.Zero,
                new Vector2(0, PlatformSpec.RealResolution.Height - SwitchFuncButtons.Rectf.Y),
                duralation,
                Delay,
                true,
                true);

            // Animate SolidColorView;
            SolidColorViewColors.SetMatrixAnimation(
                sAnimFunc,
                tAnimFunc,
                1,
                0.8f,
                Vector2.Zero,
                new Vector2(0, PlatformSpec.RealResolution.Height - SolidColorViewColors.Rectf.Y),
                duralation,
                Delay,
                true,
                true);

            // Animate lineBottomClose
            LineBottomClose.SetMatrixAnimation(
                sAnimFunc,
                tAnimFunc,
                1,
                0.8f,
                Vector2.Zero,
                new Vector2(0, PlatformSpec.RealResolution.Height - LineBottomClose.Rectf.Y),
                duralation,
                Delay,
                true,
                true);

            // Animate CancelButton;
            CancelButton.SetMatrixAnimation(
                sAnimFunc,
                tAnimFunc,
                1,
                0.8f,
                Vector2.Zero,
                new Vector2(0, PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                duralation,
                Delay,
                true,
                true);
        }

        public void SetMatrixAnimation(
            AnimationFunction sAnimFunc,
            AnimationFunction tAnimFunc,
            float sFrom,
            float sTo,
            Vector2 tFrom,
            Vector2 tTo,
            float duralation,
            float delay,
            bool isHide = false,
            bool isDispose = false)
        {
            if (IsDisposing)
                return;

            if (isDispose)
            {
                IsDisposing = true;
            }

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
            if (TransformAnimation.IsAnimation)
            {
                float s = 0;

                if (ScaleAnimation.IsAnimation)
                    s = ScaleAnimation.Update(gameTime);

                if (s != 0)
                {
                    Vector2 t = TransformAnimation.Update(gameTime);

                    MatrixComponentAnimation =
                        Matrix.CreateTranslation(new Vector3(-(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
                        Matrix.CreateScale(new Vector3(s, s, 1)) *
                        Matrix.CreateTranslation(new Vector3(Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) *
                        Matrix.CreateTranslation(new Vector3(t.X, t.Y, 0));
                }
                else
                {
                    MatrixComponentAnimation =
                        Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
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
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }

            if(ShowBrushSizeAnimation.IsAnimation)
            {
                ShowBrushSizeAnimation.Update(gameTime);
            }

            if (IsDisposing)
                return;

            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }

            TCollection = LoaddedEffects.TCollection;

            if (!(TCollection.Count != 0 && !IsDontTouch && (IsTouchCaptured || ItemsRectf.Contains(TCollection[0].Position))))
            {
                return;
            }

            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();

            bool hasprevloc = !TouchLoc.TryGetPreviousLocation(out PrevLoc);

            bool isPressingThumb = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured == true;

            if (hasprevloc)
            {
                IsTouchCaptured = true;
            }

            if(isPressingThumb)
            {
                IsTouchCaptured = false;
            }

            base.Update(gameTime);
        }

        private void ShowBrushSizeAnimation_Finished(object sender, EventArgs e)
        {
            PaintBrushView.IsShowBrushSize = false;
        }

        #region Events Handlers;

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            CancelButton.Clicked -= CancelButton_Clicked;

            PaintBrushView.SaveResult();

            ComponentCloseAnimation();
        }

        private void SolidColorViewColors_ColorSelected(object sender, ColorSelectedEventArgs e)
        {
            BrushRGBColor = new RGBColor(e.Rgb[0], e.Rgb[1], e.Rgb[2]);

            PaintBrush.SetStaticColor(BrushRGBColor);

            if(SwitchViewFuncIndex == 1)
            {
                SwitchFuncButtons_ItemSelected(null, new ItemSelectedEventArgs { Index = 0 });
                SwitchFuncButtons.SetSelectedIndex(0);
            }
        }

        private void SwitchFuncButtons_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            if (e.Index == SwitchViewFuncIndex)
                return;

            SwitchViewFuncIndex = e.Index;
            ShowBrushSizeAnimation.Init(0, 2, Linear.EaseNone, 0.5f, false, false, 0);
            PaintBrushView.IsShowBrushSize = true;

            switch (e.Index)
            {
                case 0:
                    PaintBrushView.UpdatePaintBrush(
                        PaintBrush, false);
                    break;

                case 1:
                    PaintBrushView.UpdatePaintBrush(
                        EraseBrush, true);
                    break;
            }
        }
        #endregion;

        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
                return;

            if (IsComponentAnimation)
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);
            }
            else
            {
                SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            }

            SBatch.Draw(RT2dControl, Rectf_Location, Color.White);

            SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Color.White);

            SBatch.End();

            base.Draw(gameTime);
        }

        private void DrawBg()
        {
            GraphicsDevice.Clear(BgColor);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.End();
        }

        private void DrawItemsBg()
        {
            XnaHelper.DrawItemsBg(
                ref RT2dItemsBg,
                ItemsRectf.Width,
                ItemsRectf.Height,
                CornerRadius,
                BorderThickness,
                ItemsBgColor,
                BorderColor);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        public void Unload()
        {
            Enabled = false;
            Visible = false;

            Game.Components.Remove(this);

            ShowBrushSizeAnimation.Unload();

            if (TransformAnimation != null)
            {
                TransformAnimation.Unload();
            }

            if (ScaleAnimation != null)
            {
                ScaleAnimation.Unload();
            }

            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dItemsBg.Dispose();
            RT2dItemsBg = null;

            Text2dPoint.Dispose();
            Text2dPoint = null;

            PaintBrush.Dispose();
            PaintBrush = null;
            EraseBrush.Dispose();
            EraseBrush = null;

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
