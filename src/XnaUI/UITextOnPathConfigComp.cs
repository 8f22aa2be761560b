/*
 * Shows an animated panel where the user types text and picks a font, then turns that choice into
 * a UIPaintBrush. LoadContent first lays the panel out, stacking its parts from top to bottom: a
 * cancel button, a separator line, a frame for a platform text box, a frame for a platform font
 * list, and an OK button. It then registers the platform controls and paints both background
 * layers once into render targets. Update drives the slide and scale animation and tracks touch
 * capture from a touch collection shared by the program; Draw only blits the two render targets.
 * Either button builds the brush, captures the platform controls into their frames, removes them
 * and starts a closing animation that ends in Unload.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using XNAAnimation;

using SharedClasses;

namespace XnaUI
{
    /// <summary>
    /// After LoadComponents runs, Rectf and ItemsRectf hold values multiplied by
    /// PlatformSpec.Scale; GetRectf divides that factor back out.
    /// </summary>
    public class UITextOnPathConfigComp : Microsoft.Xna.Framework.DrawableGameComponent
    {
        SpriteBatch SBatch;
        /// <summary>
        /// Holds the panel background at the size of Rectf; it is redrawn only in LoadContent and
        /// ReSize, so each Draw just copies it.
        /// </summary>
        RenderTarget2D RT2dControl;
        /// <summary>
        /// Holds the inner area at the size of ItemsRectf, drawn with CornerRadius,
        /// BorderThickness, ItemsBgColor and BorderColor.
        /// </summary>
        RenderTarget2D RT2dItemsBg;
        Texture2D Text2dPoint;
        public UIButtonView CancelButton { get; private set; }
        public UIButtonView OkButton { get; private set; }
        public UIPaintBrush PaintBrush { get; private set; }
        UILine LineBottomClose;
        /// <summary>
        /// This line and the next frame the rectangles that the platform text box and font list
        /// occupy; RemovePlatformSpecificComps passes each frame a captured image of its control.
        /// </summary>
        UILine LinePlatformTextBox;
        UILine LinePlatformListBox;
        /// <summary>
        /// Passed to PaintBrushFromString together with Text and FontName when either button is
        /// clicked.
        /// </summary>
        public SharedClasses.Sizef SourceSize;
        /// <summary>
        /// Becomes true as soon as an animation with the dispose flag starts; from then on
        /// SetMatrixAnimation ignores requests and Update skips touch handling.
        /// </summary>
        public bool IsDisposing { get; private set; }
        /// <summary>
        /// Passed to PlatformSpec.AddTextBox, so it must be set before LoadContent runs.
        /// </summary>
        public bool SelectText;
        /// <summary>
        /// Setting this to true also drops any current capture, so a later touch outside ItemsRectf
        /// is not followed.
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
                    IsTouchCaptured = false;
            }
        }
        bool _IsDontTouch;
        /// <summary>
        /// True from a fresh contact inside ItemsRectf until that touch is released; while it is
        /// true, Update accepts touches even outside ItemsRectf.
        /// </summary>
        public bool IsTouchCaptured { get; private set; }
        /// <summary>
        /// Positions saved when the render targets are built; Draw uses these copies rather than
        /// reading Rectf and ItemsRectf.
        /// </summary>
        Microsoft.Xna.Framework.Vector2 Rectf_Location;
        Microsoft.Xna.Framework.Vector2 ItemsRectf_Location;
        TouchCollection TCollection;
        TouchLocation TouchLoc;
        TouchLocation PrevLoc;
        /// <summary>
        /// Stores the last value of LoaddedEffects.TCollectionIndex that was seen, so each shared
        /// touch collection is processed by at most one Update.
        /// </summary>
        int TCollectionIndex = -1;
        /// <summary>
        /// LoadComponents applies this inset before the scale factor, while ReSize applies it after
        /// scaling.
        /// </summary>
        public SharedClasses.Margin Padding;
        /// <summary>
        /// Used for the border of the inner area and, divided by Scale, as the side inset of the
        /// separator line.
        /// </summary>
        public float BorderThickness;
        /// <summary>
        /// Also copied to the cancel button when it is created.
        /// </summary>
        public float CornerRadius;
        /// <summary>
        /// Recomputed on every animated Update; Draw uses it as the SpriteBatch transform only
        /// while IsComponentAnimation is true.
        /// </summary>
        public Microsoft.Xna.Framework.Matrix MatrixComponentAnimation;
        public bool IsComponentAnimation;
        /// <summary>
        /// Starts as the rectangle given to the constructor. LoadComponents replaces it with a
        /// rectangle of the measured height, centred vertically, and then scales it.
        /// </summary>
        public SharedClasses.Rectanglef Rectf { get; private set; }
        public SharedClasses.Rectanglef ItemsRectf { get; private set; }
        public SharedClasses.Sizef CaptionSize;
        public Microsoft.Xna.Framework.Color BgColor;
        public Microsoft.Xna.Framework.Color ItemsBgColor;
        public Microsoft.Xna.Framework.Color BorderColor;
        /// <summary>
        /// The first value comes from CalcRectSize, measured from y = 0; LoadComponents overwrites
        /// it with coordinates based on ItemsRectf, and that value is what AddTextBox receives.
        /// </summary>
        SharedClasses.Rectanglef RectTextBoxf;
        /// <summary>
        /// Seeds the platform text box and is overwritten by TextChanged on each edit.
        /// </summary>
        public string Text;
        /// <summary>
        /// Computed in the same way as RectTextBoxf and passed to AddFontList.
        /// </summary>
        SharedClasses.Rectanglef RectFontList;
        /// <summary>
        /// Seeds the platform font list and is overwritten by FontChanged.
        /// </summary>
        public string FontName;
        /// <summary>
        /// Both animations are replaced with new instances on every SetMatrixAnimation call.
        /// </summary>
        XNAAnimation.Vector2Animation TransformAnimation;
        XNAAnimation.FloatAnimation ScaleAnimation;
        /// <summary>
        /// These two flags record what happens when the current animation ends: hide the component,
        /// and unload it.
        /// </summary>
        bool IsHide;
        bool IsDispose;
        /// <summary>
        /// Set only by CancelButton_Clicked, from SystemBackKeyPressed event arguments.
        /// </summary>
        public bool ForceExit = false;
        /// <summary>
        /// Duralation sets the length of the opening animation; the closing animation uses a fixed
        /// 0.4 instead. Delay is used by both.
        /// </summary>
        public float Duralation;
        public float Delay;

        /// <summary>
        /// Only stores the rectangle. Layout and child creation wait for LoadContent, so Padding,
        /// BorderThickness, Text, FontName, SelectText, Duralation and Delay should be set before
        /// the component loads.
        /// </summary>
        public UITextOnPathConfigComp(Microsoft.Xna.Framework.Game game, SharedClasses.Rectanglef rect) : base(game)
        {
            Rectf = rect;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Reuses the SpriteBatch registered in Game.Services instead of creating one.
            SBatch = (Microsoft.Xna.Framework.Graphics.SpriteBatch)Game.Services.GetService(typeof(Microsoft.Xna.Framework.Graphics.SpriteBatch));
            // A 1x1 texture with one pixel value; it is released in Unload.
            Text2dPoint = SharedClasses.XnaHelper.CreateTexture2d(base.GraphicsDevice, 1, 1);
            Text2dPoint.SetData(new int[] { -1 });
            // LoadComponents must run first: it computes RectTextBoxf and RectFontList for the
            // platform controls, and ItemsRectf for the render-target size.
            LoadComponents();
            AddPlatformSpecificComps();
            // Float sizes are truncated to int; for example, a width of 399.7 gives a 399-pixel
            // target.
            RT2dControl = XnaHelper.CreateRenderTarget(
                base.GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height, RenderTargetUsage.DiscardContents);
            RT2dItemsBg = XnaHelper.CreateRenderTarget(
                base.GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height,
                RenderTargetUsage.DiscardContents);
            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
            // Paints each background once into its own target; setting the target to null
            // afterwards returns drawing to the back buffer.
            base.GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            base.GraphicsDevice.SetRenderTarget(RT2dItemsBg);
            DrawItemsBg();
            base.GraphicsDevice.SetRenderTarget(null);
            base.LoadContent();
        }

        /// <summary>
        /// Hands over callbacks so that edits in the platform controls flow back into Text and
        /// FontName.
        /// </summary>
        void AddPlatformSpecificComps()
        {
            SharedClasses.PlatformSpec.AddTextBox(RectTextBoxf, Text, TextChanged, base.Game.Services, SelectText);
            SharedClasses.PlatformSpec.AddFontList(RectFontList, FontName, FontChanged, base.Game.Services);
        }

        /// <summary>
        /// The order of steps matters. The keyboard is removed first. Each control is captured as a
        /// (width, height, pixel data) tuple and uploaded to a temporary texture. That texture is
        /// given to its frame line through RenderInsade and then disposed. Only after both captures
        /// are the platform controls removed.
        /// </summary>
        void RemovePlatformSpecificComps()
        {
            SharedClasses.PlatformSpec.RemoveKeyboard();
            var TextBoxResult = SharedClasses.PlatformSpec.RenderTextBox();
            var FontListResult = SharedClasses.PlatformSpec.RenderFontList();
            Texture2D TextBox = SharedClasses.XnaHelper.CreateTexture2d(
                base.GraphicsDevice, TextBoxResult.Item1, TextBoxResult.Item2);
            TextBox.SetData(TextBoxResult.Item3);
            Texture2D FontList = SharedClasses.XnaHelper.CreateTexture2d(
                base.GraphicsDevice, FontListResult.Item1, FontListResult.Item2);
            FontList.SetData(FontListResult.Item3);
            LinePlatformTextBox.RenderInsade(ref TextBox);
            LinePlatformListBox.RenderInsade(ref FontList);
            TextBox.Dispose(); TextBox = null;
            FontList.Dispose(); FontList = null;
            SharedClasses.PlatformSpec.RemoveTextBox();
            SharedClasses.PlatformSpec.RemoveFontList();
        }

        /// <summary>
        /// Runs the same top-to-bottom stacking as LoadComponents, but from y = margin with no
        /// offset, only to measure the total height. The result is 2*SliderHeight + LineHeight +
        /// FontListHeight + PanelHeight + 5*margin.
        /// </summary>
        SharedClasses.Rectanglef CalcRectSize()
        {
            float button_h = SharedClasses.PlatformSpec.PanelHeight;
            float slider_h = SharedClasses.PlatformSpec.SliderHeight;
            float margin = SharedClasses.PlatformSpec.ItemsMargin;
            float line_h = SharedClasses.PlatformSpec.LineHeight;
            var linecolor = SharedClasses.PlatformSpec.TestColor;
            float y = 0 + margin;
            float y1 = y;
            float button_w = slider_h * 2;
            float button_h1 = slider_h;
            var cancelbutton_rect_tmp = new SharedClasses.Rectanglef(
                ItemsRectf.X + (ItemsRectf.Width - (button_w + margin)),
                y1, button_w, button_h1);
            y1 += cancelbutton_rect_tmp.Height;
            var linebottom_rect_tmp = new SharedClasses.Rectanglef(
                ItemsRectf.X,
                y1, ItemsRectf.Width - BorderThickness, line_h);
            y1 += linebottom_rect_tmp.Height + margin;
            // RectTextBoxf and RectFontList are set here as well, but LoadComponents recomputes
            // both.
            RectTextBoxf = new SharedClasses.Rectanglef(
                ItemsRectf.X + margin, y1, ItemsRectf.Width - (margin * 2), slider_h);
            y1 += slider_h + margin;
            float listbox_h = SharedClasses.PlatformSpec.FontListHeight;
            RectFontList = new SharedClasses.Rectanglef(
                ItemsRectf.X + margin, y1, ItemsRectf.Width - (margin * 2), listbox_h);
            y1 += margin + RectFontList.Height;
            var okbutton_rect_tmp = new SharedClasses.Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2 - button_h / 2,
                y1, button_h, button_h);
            y1 += margin + okbutton_rect_tmp.Height + margin;
            float retHeigth = y1 - y;
            // Keeps the width and centres the measured height inside the original rectangle; for
            // example, height 800 at Y = 0 with a measured height of 392 gives Y = 204.
            return new SharedClasses.Rectanglef(Rectf.X,
                Rectf.Y + ((Rectf.Height - retHeigth) / 2), Rectf.Width, retHeigth);
        }

        /// <summary>
        /// Builds each child in unscaled coordinates, advancing y by the child's height plus
        /// margin. Each child is initialized, given a DrawOrder between 105 and 117, and added to
        /// Game.Components so it updates and draws on its own.
        /// </summary>
        void LoadComponents()
        {
            Rectf = CalcRectSize();
            ItemsRectf = new SharedClasses.Rectanglef(
                Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right),
                Rectf.Height - (Padding.Top + Padding.Bottom));
            float button_h = SharedClasses.PlatformSpec.PanelHeight;
            float slider_h = SharedClasses.PlatformSpec.SliderHeight;
            float margin = SharedClasses.PlatformSpec.ItemsMargin;
            float line_h = SharedClasses.PlatformSpec.LineHeight;
            var linecolor = SharedClasses.PlatformSpec.TestColor;
            // y starts one margin below the top of ItemsRectf, which matches the top margin left
            // out of the height measured in CalcRectSize.
            float y = ItemsRectf.Y + margin;
            float button_w = slider_h * 2;
            float button_h1 = slider_h;
            var cancelbutton_rect_tmp = new SharedClasses.Rectanglef(
                ItemsRectf.X + (ItemsRectf.Width - (button_w + margin)),
                y, button_w, button_h1);
            // The close button is placed at the right edge of the inner area, one margin in, and
            // is twice SliderHeight wide and SliderHeight high.
            CancelButton = new UIButtonView(Game, cancelbutton_rect_tmp, SwitchModes.Button,
                null, null,
                ButtonContentModes.ImageOnly, SharedClasses.Strings.GetString("CloseButtonMessage"))
            {
                IsBackButton = true,
                CornerRadius = this.CornerRadius,
                BorderThickness = 1 * SharedClasses.PlatformSpec.Scale,
                TextScaleHeightRatio = 0.65f,
                IconCenterIsCornerRadius = true,
                BgColor = Microsoft.Xna.Framework.Color.Transparent,
                TextColor = SharedClasses.PlatformSpec.UITextColor,
                ItemsBgColor = Microsoft.Xna.Framework.Color.Transparent,
                BorderColor = Microsoft.Xna.Framework.Color.Transparent,
                ThumbColor = Microsoft.Xna.Framework.Color.Transparent
            };
            CancelButton.Initialize();
            CancelButton.DrawOrder = 105;
            Game.Components.Add(CancelButton);
            // Clicked handlers are attached after each button is added; each handler detaches
            // itself on its first call.
            CancelButton.Clicked += CancelButton_Clicked;
            y += cancelbutton_rect_tmp.Height;
            // Converts the scaled border thickness back to layout units, so the separator is inset
            // by the same amount on each side.
            float half_thick = BorderThickness / SharedClasses.PlatformSpec.Scale;
            var linebottom_rect_tmp = new SharedClasses.Rectanglef(
                ItemsRectf.X + half_thick,
                y, ItemsRectf.Width - (half_thick * 2), line_h);
            LineBottomClose = new UILine(Game, linebottom_rect_tmp)
            {
                CornerRadius = 0,
                BorderColor = SharedClasses.PlatformSpec.UITextColor,
                LineColor = linecolor,
                BgColor = Microsoft.Xna.Framework.Color.Transparent,
            };
            LineBottomClose.Initialize();
            LineBottomClose.DrawOrder = 106;
            Game.Components.Add(LineBottomClose);
            y += linebottom_rect_tmp.Height + margin;
            RectTextBoxf = new SharedClasses.Rectanglef(
                ItemsRectf.X + margin, y, ItemsRectf.Width - (margin * 2), slider_h);
            // The frame covers exactly RectTextBoxf, the same rectangle the platform text box
            // receives.
            LinePlatformTextBox = new UILine(Game, RectTextBoxf)
            {
                CornerRadius = 0,
                BorderColor = SharedClasses.PlatformSpec.UITextColor,
                LineColor = linecolor,
                BgColor = Microsoft.Xna.Framework.Color.Transparent,
            };
            LinePlatformTextBox.Initialize();
            LinePlatformTextBox.DrawOrder = 109;
            Game.Components.Add(LinePlatformTextBox);
            y += slider_h + margin;
            float listbox_h = SharedClasses.PlatformSpec.FontListHeight;
            RectFontList = new SharedClasses.Rectanglef(
                ItemsRectf.X + margin, y, ItemsRectf.Width - (margin * 2), listbox_h);
            // The frame covers exactly RectFontList, the same rectangle the platform font list
            // receives.
            LinePlatformListBox = new UILine(Game, RectFontList)
            {
                CornerRadius = 0,
                BorderColor = SharedClasses.PlatformSpec.UITextColor,
                LineColor = linecolor,
                BgColor = Microsoft.Xna.Framework.Color.Transparent,
            };
            LinePlatformListBox.Initialize();
            LinePlatformListBox.DrawOrder = 116;
            Game.Components.Add(LinePlatformListBox);
            y += margin + RectFontList.Height;
            // A square of PanelHeight, centred horizontally; with ItemsRectf.X 20, width 400 and
            // PanelHeight 60, X = 20 + 200 - 30 = 190.
            var okbutton_rect_tmp = new SharedClasses.Rectanglef(
                ItemsRectf.X + ItemsRectf.Width / 2 - button_h / 2,
                y, button_h, button_h);
            OkButton = new UIButtonView(Game, okbutton_rect_tmp, SwitchModes.HoldOnClick,
                "Content/ComponentIcons/Ok.png", null, ButtonContentModes.ImageOnly, ""
                )
            {
                CornerRadius = 1,
                BorderThickness = 1 * SharedClasses.PlatformSpec.Scale,
                TextScaleHeightRatio = 0.25f,
                IconCenterIsCornerRadius = false,
                BgColor = Microsoft.Xna.Framework.Color.Transparent,
                TextColor = Microsoft.Xna.Framework.Color.White,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
            };
            OkButton.Initialize();
            OkButton.DrawOrder = 117;
            Game.Components.Add(OkButton);
            OkButton.Clicked += OkButton_Clicked;
            // Only this component's rectangles are scaled here; the child rectangles, RectTextBoxf
            // and RectFontList keep the unscaled values they were built with.
            Rectf = Rectf.Scale(SharedClasses.PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(SharedClasses.PlatformSpec.Scale);
            // Called last, because it reads the scaled Rectf and every child's Rectf to compute
            // the starting offsets.
            ComponentOpenAnimation();
        }

        /// <summary>
        /// Takes an unscaled rectangle, rebuilds both render targets at the new size and repaints
        /// them. Child components and platform controls are not moved.
        /// </summary>
        public void ReSize(SharedClasses.Rectanglef rectf)
        {
            Rectf = rectf.Scale(SharedClasses.PlatformSpec.Scale);
            ItemsRectf = new SharedClasses.Rectanglef(
                Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right),
                Rectf.Height - (Padding.Top + Padding.Bottom));
            RT2dControl.Dispose(); RT2dControl = null;
            RT2dControl = XnaHelper.CreateRenderTarget(
                base.GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height, RenderTargetUsage.DiscardContents);
            RT2dItemsBg.Dispose(); RT2dItemsBg = null;
            RT2dItemsBg = XnaHelper.CreateRenderTarget(
                base.GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height,
                RenderTargetUsage.DiscardContents);
            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;
            base.GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            base.GraphicsDevice.SetRenderTarget(RT2dItemsBg);
            DrawItemsBg();
            base.GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Reverses the scaling; with Scale 2, Rectf (100, 200, 800, 600) is returned as (50, 100,
        /// 400, 300).
        /// </summary>
        public SharedClasses.Rectanglef GetRectf()
        {
            return new SharedClasses.Rectanglef(Rectf.X / SharedClasses.PlatformSpec.Scale, Rectf.Y / SharedClasses.PlatformSpec.Scale,
                Rectf.Width / SharedClasses.PlatformSpec.Scale, Rectf.Height / SharedClasses.PlatformSpec.Scale);
        }

        #region Component Animation
        /// <summary>
        /// Each element starts shifted down by RealResolution.Height minus its own Y, which puts
        /// its top edge at that height. It then slides to a zero offset with elastic ease-out. For
        /// example, Y = 300 with height 1280 starts at +980. This component also grows from scale 0
        /// to 1.
        /// </summary>
        void ComponentOpenAnimation()
        {
            XNAAnimation.AnimationFunction ScaleFunc = XNAAnimation.Elastic.EaseOut;
            XNAAnimation.AnimationFunction taf = XNAAnimation.Elastic.EaseOut;
            SetMatrixAnimation(
                ScaleFunc, taf, 0f, 1, new Microsoft.Xna.Framework.Vector2(0,
                SharedClasses.PlatformSpec.RealResolution.Height - Rectf.Y), Microsoft.Xna.Framework.Vector2.Zero,
                Duralation, Delay);
            LineBottomClose.SetMatrixAnimation(
                                XNAAnimation.Elastic.EaseOut,
                                XNAAnimation.Elastic.EaseOut,
                                0f, 1, new Microsoft.Xna.Framework.Vector2(0,
                SharedClasses.PlatformSpec.RealResolution.Height - LineBottomClose.Rectf.Y), Microsoft.Xna.Framework.Vector2.Zero,
                Duralation, Delay);
            if (LinePlatformTextBox != null)
                LinePlatformTextBox.SetMatrixAnimation(
                                    XNAAnimation.Elastic.EaseOut,
                                    XNAAnimation.Elastic.EaseOut,
                                    0f, 1, new Microsoft.Xna.Framework.Vector2(0,
                SharedClasses.PlatformSpec.RealResolution.Height - LinePlatformTextBox.Rectf.Y), Microsoft.Xna.Framework.Vector2.Zero,
                Duralation, Delay);
            if (LinePlatformListBox != null)
                LinePlatformListBox.SetMatrixAnimation(
                                    XNAAnimation.Elastic.EaseOut,
                                    XNAAnimation.Elastic.EaseOut,
                                    0f, 1, new Microsoft.Xna.Framework.Vector2(0,
                SharedClasses.PlatformSpec.RealResolution.Height - LinePlatformListBox.Rectf.Y), Microsoft.Xna.Framework.Vector2.Zero,
                Duralation, Delay);

            CancelButton.SetMatrixAnimation(
                    XNAAnimation.Elastic.EaseOut,
                    XNAAnimation.Elastic.EaseOut,
                    0f, 1, new Microsoft.Xna.Framework.Vector2(0,
                SharedClasses.PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y), Microsoft.Xna.Framework.Vector2.Zero,
                Duralation, Delay);
            OkButton.SetMatrixAnimation(
                XNAAnimation.Elastic.EaseOut,
                XNAAnimation.Elastic.EaseOut,
                0f, 1, new Microsoft.Xna.Framework.Vector2(0,
                SharedClasses.PlatformSpec.RealResolution.Height - OkButton.Rectf.Y), Microsoft.Xna.Framework.Vector2.Zero,
                Duralation, Delay);
            
        }

        /// <summary>
        /// The opening slide is reversed over a fixed 0.4, with ease-in movement. This component
        /// shrinks to 0.9 and the children to 0.8. Every call passes true for hide and dispose, so
        /// this component hides and unloads itself when its slide ends.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            float closeduralation = .4f;
            XNAAnimation.AnimationFunction ScaleFunc = XNAAnimation.Elastic.EaseOut;
            XNAAnimation.AnimationFunction taf = XNAAnimation.Elastic.EaseIn;
            SetMatrixAnimation(
                ScaleFunc, taf, 1, 0.9f, Microsoft.Xna.Framework.Vector2.Zero,
                new Microsoft.Xna.Framework.Vector2(0,
                SharedClasses.PlatformSpec.RealResolution.Height - Rectf.Y),
                closeduralation, Delay, true, true);
            if (LinePlatformTextBox != null)
                LinePlatformTextBox.SetMatrixAnimation(
                                    XNAAnimation.Elastic.EaseOut,
                                    XNAAnimation.Elastic.EaseIn,
                                    1, 0.8f, Microsoft.Xna.Framework.Vector2.Zero, new Microsoft.Xna.Framework.Vector2(0,
                SharedClasses.PlatformSpec.RealResolution.Height - LinePlatformTextBox.Rectf.Y),
                closeduralation, Delay, true, true);
            if (LinePlatformListBox != null)
                LinePlatformListBox.SetMatrixAnimation(
                                    XNAAnimation.Elastic.EaseOut,
                                    XNAAnimation.Elastic.EaseIn,
                                    1, 0.8f, Microsoft.Xna.Framework.Vector2.Zero, new Microsoft.Xna.Framework.Vector2 (0,
                SharedClasses.PlatformSpec.RealResolution.Height - LinePlatformListBox.Rectf.Y),
                closeduralation, Delay, true, true);
            LineBottomClose.SetMatrixAnimation(
                                XNAAnimation.Elastic.EaseOut,
                                XNAAnimation.Elastic.EaseIn,
                                1, 0.8f, Microsoft.Xna.Framework.Vector2.Zero, new Microsoft.Xna.Framework.Vector2(0,
                SharedClasses.PlatformSpec.RealResolution.Height - LineBottomClose.Rectf.Y),
                closeduralation, Delay, true, true);
            OkButton.SetMatrixAnimation(
                XNAAnimation.Elastic.EaseOut,
                XNAAnimation.Elastic.EaseIn,
                1, 0.8f, Microsoft.Xna.Framework.Vector2.Zero, new Microsoft.Xna.Framework.Vector2(0,
                SharedClasses.PlatformSpec.RealResolution.Height - OkButton.Rectf.Y),
                closeduralation, Delay, true, true);
            CancelButton.SetMatrixAnimation(
                XNAAnimation.Elastic.EaseOut,
                XNAAnimation.Elastic.EaseIn,
                1, 0.8f, Microsoft.Xna.Framework.Vector2.Zero, new Microsoft.Xna.Framework.Vector2(0,
                SharedClasses.PlatformSpec.RealResolution.Height - CancelButton.Rectf.Y),
                closeduralation, Delay, true, true);
        }

        /// <summary>
        /// Ignored once a dispose animation has started; passing isDispose marks that at once, so a
        /// second close request does nothing. The component is enabled and made visible again, and
        /// fresh scale and translation animations start with the same duration and delay.
        /// </summary>
        public void SetMatrixAnimation(
            XNAAnimation.AnimationFunction sAnimFunc, XNAAnimation.AnimationFunction tAnimFunc,
            float sFrom, float sTo, Microsoft.Xna.Framework.Vector2 tFrom, Microsoft.Xna.Framework.Vector2 tTo,
            float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
            if (IsDisposing)
                return;
            if (isDispose)
                IsDisposing = true;
            base.Enabled = true;
            base.Visible = true;
            TransformAnimation = new XNAAnimation.Vector2Animation();
            ScaleAnimation = new XNAAnimation.FloatAnimation();
            IsHide = isHide;
            IsDispose = isDispose;
            IsComponentAnimation = true;
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }

        /// <summary>
        /// The translation animation decides how long animating lasts. The scale is updated only
        /// while its own animation runs; when it has stopped or yields 0, only the translation is
        /// applied. Otherwise the top centre of Rectf is the pivot. For example, with X 100, width
        /// 400, Y 200 and scale 0.5, (300, 200) stays fixed and (100, 200) moves to (200, 200);
        /// then the slide offset is added.
        /// </summary>
        void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float scale = 0;
                if (ScaleAnimation.IsAnimation)
                    scale = ScaleAnimation.Update(gameTime);
                if (scale != 0)
                {
                    Microsoft.Xna.Framework.Vector2 vector = TransformAnimation.Update(gameTime);
                    MatrixComponentAnimation =
                        Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(
                            -(Rectf.X + Rectf.Width / 2), -Rectf.Y, 0)) *
                    Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(scale, scale, 1)) *
                    Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(
                        Rectf.X + Rectf.Width / 2, Rectf.Y, 0)) *
                        Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(vector.X, vector.Y, 0));
                    return;
                }
                MatrixComponentAnimation =
                    Microsoft.Xna.Framework.Matrix.CreateTranslation(
                        new Microsoft.Xna.Framework.Vector3(TransformAnimation.Update(gameTime), 1));
            }
            else
            {
                // Clearing the flag makes Draw stop using the transform. Unload removes the
                // component from the game when the dispose flag is set.
                IsComponentAnimation = false;
                if (IsHide)
                {
                    base.Enabled = false;
                    base.Visible = false;
                }
                if (IsDispose)
                    Unload();
            }
        }
        #endregion

        /// <summary>
        /// The animation step runs before the IsDisposing check, so a closing slide keeps advancing
        /// after touch input stops being handled.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (IsComponentAnimation)
                ComponentAnimation(gameTime);
            if (IsDisposing)
                return;
            if (TCollectionIndex != SharedClasses.LoaddedEffects.TCollectionIndex)
                TCollectionIndex = SharedClasses.LoaddedEffects.TCollectionIndex;
            else
                return;
            TCollection = SharedClasses.LoaddedEffects.TCollection;
            // Only the first touch is examined. It is ignored when touches are disabled, or when
            // nothing is captured and it lies outside ItemsRectf.
            if (TCollection.Count == 0 || IsDontTouch ||
                (!IsTouchCaptured && !ItemsRectf.Contains(TCollection[0].Position)))
                return;

            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();
            // XNA returns false when a touch has no previous location, which means a fresh
            // contact; such a contact starts the capture.
            bool isPressed = TouchLoc.TryGetPreviousLocation(out PrevLoc);

            // A release counts only while captured, so a release from a touch that began elsewhere
            // changes nothing.
            bool isRelease = (TouchLoc.State == TouchLocationState.Released && IsTouchCaptured == true);

            if (!isPressed)
                IsTouchCaptured = true;
            if (isRelease)
                IsTouchCaptured = false;
            base.Update(gameTime);
        }



        void TextChanged(string text)
        {
            Text = text;
        }

        void FontChanged(string font)
        {
            FontName = font;
        }

        /// <summary>
        /// Detaches first, so further clicks during the closing animation cannot run this again.
        /// Building the brush before the platform controls are removed uses the last text and font
        /// they reported.
        /// </summary>
        void OkButton_Clicked(object sender, EventArgs e)
        {
            OkButton.Clicked -= OkButton_Clicked;
            PaintBrush = SharedClasses.PlatformSpec.PaintBrushFromString(SourceSize, Text, FontName);
            RemovePlatformSpecificComps();
            ComponentCloseAnimation();
        }

        /// <summary>
        /// Performs the same steps as the OK handler, so PaintBrush is set on either path. It also
        /// copies ForceExit when the arguments are a SystemBackKeyPressed.
        /// </summary>
        void CancelButton_Clicked(object sender, EventArgs e)
        {
            CancelButton.Clicked -= CancelButton_Clicked;
            PaintBrush = SharedClasses.PlatformSpec.PaintBrushFromString(SourceSize, Text, FontName);
            RemovePlatformSpecificComps();
            ComponentCloseAnimation();
            var editable = e as SharedClasses.SystemBackKeyPressed;
            if (editable != null)
                ForceExit = editable.IsForceExit;
        }

        /// <summary>
        /// Checks Enabled rather than Visible. The inner area is drawn after the panel background,
        /// so it appears on top.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
                return;

            if (IsComponentAnimation)
                SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState, transformMatrix: MatrixComponentAnimation);
            else
                SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState);
            SBatch.Draw(RT2dControl, Rectf_Location, Microsoft.Xna.Framework.Color.White);
            SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Microsoft.Xna.Framework.Color.White);
            SBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Clears the active render target, which LoadContent and ReSize set to RT2dControl, with
        /// BgColor.
        /// </summary>
        void DrawBg()
        {
            base.GraphicsDevice.Clear(BgColor);
            SBatch.Begin(SpriteSortMode.Immediate, SharedClasses.PlatformSpec.BlendState);
            SBatch.End();
        }

        /// <summary>
        /// Must be called while RT2dItemsBg is the active render target; the target is passed by
        /// ref along with its size and style values.
        /// </summary>
        void DrawItemsBg()
        {
            SharedClasses.XnaHelper.DrawItemsBg(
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

        /// <summary>
        /// Removes the component from Game.Components so its Update and Draw stop, then releases
        /// the animations and all three textures before disposing. The texture fields are null
        /// afterwards, so nothing may draw with this instance again.
        /// </summary>
        public void Unload()
        {
            base.Enabled = false;
            base.Visible = false;
            base.Game.Components.Remove(this);
            if (TransformAnimation != null)
                TransformAnimation.Unload();
            if (ScaleAnimation != null)
                ScaleAnimation.Unload();
            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dItemsBg.Dispose();
            RT2dItemsBg = null;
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
