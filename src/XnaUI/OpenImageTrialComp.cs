/*
 * Builds a trial panel inside a padded rectangle from child UI components: a close button, a
 * divider line, a strip of demo-image thumbnails, a small index switch, a "try with a demo photo"
 * button, an "Or" label and a "get full version" button. Each child is added to Game.Components
 * and slides in from below. The thumbnail list and the index switch follow each other: a switch
 * choice scrolls the list, and Update copies the list selection back to the switch. Choosing a
 * thumbnail or pressing a button records a close mode and slides the children out. When a timer
 * ends, Unload removes this component, raises the event that matches the mode, drops all
 * subscribers and disposes. LoadContent must run first, because the children and the close timer
 * are created there.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XnaUI
{
    /// <summary>
    /// rect is given in unscaled units; LoadContent and ReSize replace Rectf with a copy multiplied
    /// by PlatformSpec.Scale.
    /// </summary>
    public class OpenImageTrialComp(Game game, SharedClasses.Rectanglef rect) : DrawableGameComponent(game)
    {
        SpriteBatch SBatch;

        UILine LineView;
        UILine BgFrame;
        UIText TextView;

        UIButtonView BtnClose;
        UIButtonView BtnTryWithDemoPhoto;
        UIButtonView BtnBuyFullVer;
        UIListView_TextureList ListViewDemoImages;
        UISwitchButtonView SwitchButtonIndex;

        /// <summary>
        /// Delay is the start offset for both the open and close animations; Duralation is the open
        /// animation length in seconds.
        /// </summary>
        float Delay = 0;
        float Duralation = 1f;

        private int TCollectionIndex = -1;

        /// <summary>
        /// Acts only as a timer for closing: its Finished event triggers Unload. It is created in
        /// LoadContent.
        /// </summary>
        XNAAnimation.FloatAnimation CloseAnimation;
        /// <summary>
        /// Thumbnail file paths; index i is list item i and switch segment i, and Unload uses
        /// SelectedIndex to pick one.
        /// </summary>
        string[] DemoImagePaths;

        /// <summary>
        /// Set when closing starts; from then on Update only advances the close timer.
        /// </summary>
        public bool IsDisposing { get; private set; } = false;
        public SharedClasses.Rectanglef Rectf { get; private set; } = rect;

        /// <summary>
        /// Starts at the enum default, TryWithDemoPhoto, so calling Unload directly with no click
        /// still takes the demo-photo branch.
        /// </summary>
        CloseModes CloseMode;

        Vector2 Center;
        /// <summary>
        /// Starts at 0 and is passed to the switch as its first selection; Update keeps it equal to
        /// the list's selection until closing begins.
        /// </summary>
        int SelectedIndex;

        #region Events

        /// <summary>
        /// Raised from Unload, not at click time, so subscribers run after the slide-out has
        /// finished.
        /// </summary>
        public event EventHandler CloseClicked;
        /// <summary>
        /// The argument carries the full-size image path: the selected thumbnail path with "_thumb"
        /// removed.
        /// </summary>
        public event EventHandler<SharedClasses.PathEventArgs> TryWithDemoClicked;
        public event EventHandler BuyFullVerClicked;

        #endregion

        #region Properties

        bool _IsDontTouch = false;
        public bool IsDontTouch
        {
            set
            {
                _IsDontTouch = value;
            }
            get
            {
                return _IsDontTouch;
            }
        }

        /// <summary>
        /// Rectf inset by Padding, then scaled in LoadContent; every child is laid out inside it.
        /// </summary>
        public SharedClasses.Rectanglef ItemsRectf { get; private set; }


        public bool IsComponentAnimation = false;
        public bool IsCloseButtonEnabled = false;
        public SharedClasses.Margin Padding;

        #endregion

        #region Methods

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Undoes the scaling applied in LoadContent. With Scale 2 and a scaled Rectf of (200, 100,
        /// 800, 600), this returns (100, 50, 400, 300).
        /// </summary>
        public SharedClasses.Rectanglef GetRectf()
        {
            return new SharedClasses.Rectanglef(Rectf.X / SharedClasses.PlatformSpec.Scale, Rectf.Y / SharedClasses.PlatformSpec.Scale, Rectf.Width / SharedClasses.PlatformSpec.Scale, Rectf.Height / SharedClasses.PlatformSpec.Scale);
        }

        protected override void LoadContent()
        {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            // Inset by Padding. For example, Rectf (0, 0, 400, 600) with every margin 10 gives
            // (10, 10, 380, 580). The layout below uses these unscaled numbers.
            ItemsRectf = new SharedClasses.Rectanglef(Padding.Left + Rectf.X, Padding.Top + Rectf.Y,
                                                      Rectf.Width - (Padding.Left + Padding.Right),
                                                     Rectf.Height - (Padding.Top + Padding.Bottom));


            CloseAnimation = new XNAAnimation.FloatAnimation();

            // All heights come from PlatformSpec.PanelHeight. With PanelHeight 100, TextHeight is
            // 45 and BtnHeight is 58.5.
            float TextHeight = SharedClasses.PlatformSpec.PanelHeight * 0.45f;
            float BtnHeight = TextHeight * 1.3f;
            float BtnCloseWidth = 75f;
            float LineWidth = 1f * SharedClasses.PlatformSpec.Scale;
            float TitleHeight = SharedClasses.PlatformSpec.PanelHeight;
            float ItemsMargin = SharedClasses.PlatformSpec.ItemsMargin;
            float MarginRightText = 60f;

            // BgFrame
            SharedClasses.Rectanglef BgFrameRectf = new(ItemsRectf.X, ItemsRectf.Y, ItemsRectf.Width, ItemsRectf.Height);
            BgFrame = new UILine(Game, BgFrameRectf)
            {
                CornerRadius = 0.075f,
                BorderThickness = 1f * SharedClasses.PlatformSpec.Scale,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                LineColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                BgColor = Color.Transparent,
            };

            Game.Components.Add(BgFrame);
            BgFrame.Initialize();

            // BtnClose
            float oy = ItemsRectf.Y + ItemsMargin + LineWidth;
            // oy is the running top edge. Each section is placed at oy, and oy then moves down by
            // that section's height plus ItemsMargin.
            float BtnCloseHeight = SharedClasses.PlatformSpec.PanelHeight * 0.3f;

            // Right-aligned: the button's right edge sits ItemsMargin inside the right edge of
            // ItemsRectf.
            SharedClasses.Rectanglef BtnCloseRectf = new(ItemsRectf.X + ItemsRectf.Width - BtnCloseWidth - ItemsMargin, oy, BtnCloseWidth, BtnCloseHeight);
            BtnClose = new UIButtonView(Game, BtnCloseRectf, SwitchModes.None, null, null, ButtonContentModes.Horizontal, SharedClasses.Strings.GetString("CloseButtonMessage"))
            {
                IsBackButton = true,
                TextAlignment = TextAlignments.Right,
                CornerRadius = 0,
                BorderThickness = 1f * SharedClasses.PlatformSpec.Scale,
                TextScaleHeightRatio = 0.95f,

                MaxIconWidthRatio = 0.5f,
                MaxIconHeightRatio = 0.5f,
                MaxRightIconHeightRatio = 0.5f,
                HorizontalTextMargin = MarginRightText,
                IconCenterIsCornerRadius = false,

                BgColor = Color.Transparent,
                TextColor = SharedClasses.PlatformSpec.UITextColor,
                ItemsBgColor = Color.Transparent,
                BorderColor = Color.Transparent,
                ThumbColor = Color.Transparent,
            };

            BtnClose.Initialize();
            Game.Components.Add(BtnClose);
            BtnClose.Clicked += BtnClose_Clicked;

            // Moves oy below the close button so the divider line starts under it.
            oy += BtnCloseHeight + ItemsMargin;

            // LineView
            float LineHeight = TextHeight;
            float LineWidth1 = SharedClasses.PlatformSpec.LineHeight;
            // The divider spans the full inner width and is PlatformSpec.LineHeight tall.
            SharedClasses.Rectanglef LineViewRectf = new(ItemsRectf.X, oy, ItemsRectf.Width, LineWidth1);
            LineView = new UILine(Game, LineViewRectf)
            {
                CornerRadius = 0f,
                BorderThickness = 0 * SharedClasses.PlatformSpec.Scale,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                LineColor = SharedClasses.PlatformSpec.UIBorderColor,

                BgColor = Color.Transparent,
            };

            Game.Components.Add(LineView);
            LineView.Initialize();

            oy += LineWidth1 + ItemsMargin;

            // ListViewDemoImages
            SharedClasses.Sizef ThumbSize = new(60f, 7f);

            // This is the absolute Y of the list's bottom edge, not a height. It is the bottom of
            // ItemsRectf minus the space kept for the switch strip, button, "Or" label, buy button
            // and margins. With bottom 590, TextHeight 45, BtnHeight 58.5, LineWidth 1 and
            // ItemsMargin 5, the result is 590 − (7 + 45 + 45 + 58.5 + 1 + 15) = 418.5.
            float ListViewHight = ItemsRectf.Y + ItemsRectf.Height - (ThumbSize.Height + TextHeight + LineHeight + BtnHeight + LineWidth + ItemsMargin * 3);
            float marginW = ItemsMargin;

            // The list is indented by ItemsMargin on both sides, and its height is the distance
            // from oy down to ListViewHight.
            SharedClasses.Rectanglef ListViewDemoImagesRectf = new(ItemsRectf.X + marginW, oy, ItemsRectf.Width - marginW * 2, ListViewHight - oy);
            // Both item dimensions come from the list height. A list 133 tall gives 100 and 133,
            // which are multiplied by Scale when passed as ItemSize.
            float ItemHeight = ListViewDemoImagesRectf.Height / 1.33f;
            float ItemWidth = ListViewDemoImagesRectf.Height;


            // Only thumbnail JPEGs are listed. The full-size path is later found by removing
            // "_thumb", so each thumbnail needs a matching full image.
            DemoImagePaths = SharedClasses.PlatformSpec.GetFiles("Content/Textures/DemoImages", "*_thumb*.jpg", true);
            // One empty caption per image. The list shows pictures only, and its TextColor is
            // transparent as well.
            string[] texts = new string[DemoImagePaths.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                texts[i] = "";
            }

            ListViewDemoImages = new UIListView_TextureList(Game, ListViewDemoImagesRectf, texts, DemoImagePaths, 1)
            {
                FullText = " ",

                AnimationBlurEffect = false,

                IsUnselectItemIsPointOutSide = false,

                TextCenter = 1f,

                IconCenter = 2f,
                IconScale = 1f,

                BorderThickness = 0f * SharedClasses.PlatformSpec.Scale,
                ItemsCornerRadius = 0f,
                MaxDuralation = 0.5f,
                ItemLeftMargin = 10f * SharedClasses.PlatformSpec.Scale,
                ItemSize = new SharedClasses.Sizef(ItemHeight * SharedClasses.PlatformSpec.Scale, ItemWidth * SharedClasses.PlatformSpec.Scale),
                ItemBorderMode = SharedClasses.ItemBorderModes.Item,
                SliderSelectMode = SharedClasses.SliderSelectModes.Near,
                SliderTransformMode = SharedClasses.SliderTransformModes.Center,

                ItemBgColor = Color.Transparent,
                ItemSelectedBgColor = SharedClasses.PlatformSpec.UIThumbColor,
                ControlBgColor = Color.Transparent,

                TextColor = Color.Transparent,
            };

            ListViewDemoImages.Initialize();
            // Gives the list an explicit draw order among the game components.
            ListViewDemoImages.DrawOrder = 105;
            Game.Components.Add(ListViewDemoImages);
            // Any selection change in the list closes the panel in demo-photo mode, so choosing a
            // thumbnail acts as a "try" action.
            ListViewDemoImages.SelectionChanged += ListViewDemoImages_Clicked;

            // SwitchButtonIndex
            oy = ListViewHight + ItemsMargin;

            // One empty label per image, so the switch has one segment per thumbnail and works as
            // a position indicator.
            List<string> ItemTexts = new();

            for(int i = 0; i < DemoImagePaths.Length; i++)
            {
                ItemTexts.Add("");
            }


            // Left empty: the switch segments have no textures.
            List<string> Swb2ItemTextures = new();
            // Centered horizontally, 60 wide and 7 tall, using ThumbSize.
            SharedClasses.Rectanglef SwitchButtonIndexRectf = new(ItemsRectf.X + ItemsRectf.Width / 2f - ThumbSize.Width / 2f, oy, ThumbSize.Width, ThumbSize.Height);

            SwitchButtonIndex = new UISwitchButtonView(Game, SwitchButtonIndexRectf, ItemTexts, Swb2ItemTextures, SelectedIndex)
            {
                UnselectItemAfterMouseCaptureFinished = false,

                BorderThickness = 1f * SharedClasses.PlatformSpec.Scale,
                CornerRadius = 1f,
                ThumbScale = 0.98f,

                TextScaleHeightRatio = 0.35f,

                 BorderMode = BorderModes.Single,
                RoundCornerMode = RoundCornerModes.One,

                SwitchMode = SwitchModes.Text,

                TextColor = SharedClasses.PlatformSpec.UITextColor,

                BgColor = Color.Transparent,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                ThumbColor = SharedClasses.PlatformSpec.UIGrayColor,
            };

            // The handler is attached before Initialize, so the subscription is already in place
            // during initialization.
            SwitchButtonIndex.ItemSelected += SwitchButtonIndex_ItemSelected;
            SwitchButtonIndex.Initialize();

            Game.Components.Add(SwitchButtonIndex);

            // BtnTryWithDemoPhoto
            oy += ThumbSize.Height + ItemsMargin;

            // The try button is half the inner width and is centered, as are the label and buy
            // button below it.
            float w1 = ItemsRectf.Width / 2f;
            SharedClasses.Rectanglef BtnTryWithDemoPhotoRectf = new(ItemsRectf.X + ItemsRectf.Width / 2f - w1 / 2f, oy, w1, TextHeight);

            BtnTryWithDemoPhoto = new UIButtonView(Game, BtnTryWithDemoPhotoRectf, SwitchModes.None, null, null,
                ButtonContentModes.Vertical, "Try With a Demo Photo")
            {
                CornerRadius = 1f,
                BorderThickness = 1f * SharedClasses.PlatformSpec.Scale,
                TextScaleHeightRatio = 0.5f,
                MaxIconWidthRatio = 0.4f,
                MaxIconHeightRatio = 0.4f,
                IconCenterIsCornerRadius = false,

                BgColor = Color.Transparent,
                TextColor = SharedClasses.PlatformSpec.UITextColor,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
            };

            BtnTryWithDemoPhoto.Initialize();
            Game.Components.Add(BtnTryWithDemoPhoto);
            BtnTryWithDemoPhoto.Clicked += BtnTryWithDemoPhoto_Clicked;

            oy += TextHeight;

            // *** or
            float wt = 100;
            // A fixed 100-unit-wide label centered between the try and buy buttons, with height
            // LineHeight, which equals TextHeight.
            SharedClasses.Rectanglef TextViewRectf = new(ItemsRectf.X + ItemsRectf.Width / 2f - wt / 2f, oy, wt, LineHeight);

            TextView = new UIText(Game, TextViewRectf, SwitchModes.Text, null, ButtonContentModes.Horizontal, "Or")
            {
                CornerRadius = 0.5f,
                BorderThickness = 1f * SharedClasses.PlatformSpec.Scale,
                TextScaleHeightRatio = 0.65f,
                MaxIconHeightRatio = 0.5f,

                BgColor = Color.Transparent,
                TextColor = SharedClasses.PlatformSpec.UITextColor,
                ItemsBgColor = Color.Transparent,
                BorderColor = Color.Transparent,
            };

            TextView.Initialize();
            Game.Components.Add(TextView);

            oy += LineHeight;

            // BtnBuyFullVer
            float w2 = ItemsRectf.Width / 1.3f;
            // The buy button is the inner width divided by 1.3, centered. For a width of 380 this
            // gives about 292.3.
            SharedClasses.Rectanglef BtnBuyFullVertf = new(ItemsRectf.X + ItemsRectf.Width / 2f - w2 / 2f, oy, w2, BtnHeight);

            BtnBuyFullVer = new UIButtonView(Game, BtnBuyFullVertf, SwitchModes.None, null, null,
                ButtonContentModes.Vertical, SharedClasses.Strings.GetString("GetFull"))
            {
                CornerRadius = 1f,
                BorderThickness = 1f * SharedClasses.PlatformSpec.Scale,
                TextScaleHeightRatio = 0.5f,
                MaxIconWidthRatio = 0.4f,
                MaxIconHeightRatio = 0.4f,
                IconCenterIsCornerRadius = false,

                BgColor = Color.Transparent,
                TextColor = SharedClasses.PlatformSpec.UITextColor,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
            };

            BtnBuyFullVer.Initialize();
            Game.Components.Add(BtnBuyFullVer);
            BtnBuyFullVer.Clicked += BtnBuyFullVer_Clicked;

            // Scaling happens only after every child is laid out, so the children received
            // unscaled rectangles while this component keeps scaled ones.
            Rectf = Rectf.Scale(SharedClasses.PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(SharedClasses.PlatformSpec.Scale);
            // The center of the scaled inner rectangle.
            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2f, ItemsRectf.Y + ItemsRectf.Height / 2f);

            // Runs only after every child exists, because the animation reads each child's Rectf.
            ComponentOpenAnimation();
            base.LoadContent();
        }

        /// <summary>
        /// Recomputes only this component's own rectangles and center, in the same order as
        /// LoadContent: inset, then scale. Children keep their positions.
        /// </summary>
        public void ReSize(SharedClasses.Rectanglef rectf)
        {
            ItemsRectf = new SharedClasses.Rectanglef(Padding.Left + rectf.X, Padding.Top + rectf.Y,
                                                      rectf.Width - (Padding.Left + Padding.Right),
                                                     rectf.Height - (Padding.Top + Padding.Bottom));

            float TitleHeight = SharedClasses.PlatformSpec.PanelHeight;

            Rectf = rectf.Scale(SharedClasses.PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(SharedClasses.PlatformSpec.Scale);

            Center = new Vector2(ItemsRectf.X + ItemsRectf.Width / 2f, ItemsRectf.Y + ItemsRectf.Height / 2f);
        }

        /// <summary>
        /// Each child starts shifted down by the screen height minus its own Y, which places its
        /// top at the bottom of the screen. It then eases back to zero offset over Duralation. With
        /// a height of 800 and a child at Y 150, the child starts 650 lower.
        /// </summary>
        private void ComponentOpenAnimation()
        {
            LineView.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1f, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - LineView.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
            BgFrame.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1f, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BgFrame.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            TextView.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1f, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - TextView.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
            BtnClose.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1f, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnClose.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
            BtnTryWithDemoPhoto.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1f, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnTryWithDemoPhoto.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
            BtnBuyFullVer.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1f, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnBuyFullVer.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);

            ListViewDemoImages.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1f, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - ListViewDemoImages.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
            SwitchButtonIndex.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseOut, 0, 1f, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - SwitchButtonIndex.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false);
        }

        /// <summary>
        /// Reverses the open slide over 0.4 seconds, moving each child back down off screen. The
        /// close button is unloaded at once instead of sliding.
        /// </summary>
        public void ComponentCloseAnimation()
        {
            // This local variable hides the one-second field, so the close animation is shorter
            // than the open one.
            float Duralation = 0.4f;
            LineView.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - LineView.Rectf.Y), Duralation, Delay, true, true);
            BgFrame.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BgFrame.Rectf.Y), Duralation, Delay, true, true);


            TextView.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - TextView.Rectf.Y), Duralation, Delay, true, true);
            BtnClose.Unload();
            BtnTryWithDemoPhoto.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnTryWithDemoPhoto.Rectf.Y), Duralation, Delay, true, true);
            BtnBuyFullVer.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnBuyFullVer.Rectf.Y), Duralation, Delay, true, true);

            ListViewDemoImages.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - ListViewDemoImages.Rectf.Y), Duralation, Delay, true, true);
            SwitchButtonIndex.SetMatrixAnimation(XNAAnimation.Elastic.EaseOut, XNAAnimation.Elastic.EaseIn, 1, 0.8f, Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - SwitchButtonIndex.Rectf.Y), Duralation, Delay, true, true);

            // Stops the selection sync in Update right away, while the children are still moving.
            IsDisposing = true;
            // The timer runs 0.2 seconds longer than the slide (0.6 seconds in total), so the
            // children are off screen before Unload runs.
            CloseAnimation.Init(0, 1, XNAAnimation.Linear.EaseNone, Duralation + 0.2f, false, false, Delay);

            // The subscription is added on every call, so each call adds one more Unload handler
            // to this timer.
            CloseAnimation.Finished += CloseAnimation_Finished;
        }

        private void CloseAnimation_Finished(object sender, EventArgs e)
        {
            Unload();
        }


        /// <summary>
        /// Advances the close timer itself, since that timer is not a game component. Once
        /// IsDisposing is true, it skips the sync and base.Update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (CloseAnimation.IsAnimation) CloseAnimation.Update(gameTime);
            if (IsDisposing) return;


            // Polls the list, not an event. When the selection differs from the last value read,
            // the new value is copied to SelectedIndex and the switch.
            if (ListViewDemoImages.SelectedIndex != SelectedIndex)
                ListViewDemoImages_SelectedIndexChanged();

           

            base.Update(gameTime);
        }

        /// <summary>
        /// The switch drives the list. The list then scrolls to e.Index with a 0.15 value passed to
        /// SelectValue.
        /// </summary>
        private void SwitchButtonIndex_ItemSelected(object sender, SharedClasses.ItemSelectedEventArgs e)
        {
            ListViewDemoImages.SelectValue(e.Index, 0.15f);
        }

        /// <summary>
        /// Called only from Update. SelectedIndex is written first, so the next Update sees the two
        /// as equal and does not repeat the call.
        /// </summary>
        private void ListViewDemoImages_SelectedIndexChanged()
        {
            SelectedIndex = ListViewDemoImages.SelectedIndex;
            SwitchButtonIndex.SetSelectedIndex(ListViewDemoImages.SelectedIndex);
        }

        /// <summary>
        /// Each button handler unsubscribes itself first, so a second click on the same button
        /// cannot start the close sequence again.
        /// </summary>
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            BtnClose.Clicked -= BtnClose_Clicked;
            CloseMode = CloseModes.CloseBtn;
            ComponentCloseAnimation();
        }

        private void BtnBuyFullVer_Clicked(object sender, EventArgs e)
        {
            BtnBuyFullVer.Clicked -= BtnBuyFullVer_Clicked;
            CloseMode = CloseModes.BuyFullVer;
            ComponentCloseAnimation();
        }

        private void BtnTryWithDemoPhoto_Clicked(object sender, EventArgs e)
        {
            BtnTryWithDemoPhoto.Clicked -= BtnTryWithDemoPhoto_Clicked;
            CloseMode = CloseModes.TryWithDemoPhoto;
            ComponentCloseAnimation();
        }

        /// <summary>
        /// Uses the same close mode as the try button. SelectedIndex at Unload holds whatever
        /// Update last copied from the list.
        /// </summary>
        private void ListViewDemoImages_Clicked(object sender, EventArgs e)
        {
            ListViewDemoImages.SelectionChanged -= ListViewDemoImages_Clicked;
            CloseMode = CloseModes.TryWithDemoPhoto;
            ComponentCloseAnimation();
        }



        public override void Draw(GameTime gameTime)
        {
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
        /// Removes every subscriber, one delegate at a time from its invocation list. The panel
        /// then holds no references to outside handlers after it is gone.
        /// </summary>
        private void ClearAllDelegatesOfTheEventHandler()
        {
            if (CloseClicked != null)
            {
                Delegate[] dels = CloseClicked.GetInvocationList();
                foreach (var del in dels)
                {
                    CloseClicked -= (EventHandler)del;
                }
            }

            if (TryWithDemoClicked != null)
            {
                Delegate[] dels = TryWithDemoClicked.GetInvocationList();
                foreach (var del in dels)
                {
                    TryWithDemoClicked -= (EventHandler<SharedClasses.PathEventArgs>)del;
                }
            }

            if (BuyFullVerClicked != null)
            {
                Delegate[] dels = BuyFullVerClicked.GetInvocationList();
                foreach (var del in dels)
                {
                    BuyFullVerClicked -= (EventHandler)del;
                }
            }
        }

        /// <summary>
        /// Ends the panel's life. It stops updating and drawing, leaves the component list, raises
        /// one event chosen by CloseMode, drops subscribers and disposes. Events are raised before
        /// subscribers are cleared, so each handler fires once.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;

            // Removing itself here means the game no longer calls Update on this component after
            // Unload.
            Game.Components.Remove(this);


            // Only one event fires per close. CloseBtn and BuyFullVer pass null event arguments.
            switch (CloseMode)
            {
                case CloseModes.CloseBtn:
                    if(CloseClicked != null)
                        CloseClicked(this, null);
                    break;
                case CloseModes.BuyFullVer:
                    if (BuyFullVerClicked != null)
                        BuyFullVerClicked(this, null);
                    break;
                case CloseModes.TryWithDemoPhoto:
                    // The index is range-checked, so with no demo images, or an index outside 0 to
                    // Length − 1, no event fires. A path ending "beach_thumb.jpg" is sent as
                    // "beach.jpg".
                    if (TryWithDemoClicked != null && SelectedIndex >= 0 && SelectedIndex < DemoImagePaths.Length)
                        TryWithDemoClicked(this, new SharedClasses.PathEventArgs() { Path = DemoImagePaths[SelectedIndex].Replace("_thumb", "")});
                    break;
            }

            // Must come after the switch so that the chosen event reaches its subscribers first.
            ClearAllDelegatesOfTheEventHandler();

            CloseAnimation.Unload();

            // Called last, after the events and cleanup, so subscribers still see a live component
            // when they run.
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
        #endregion
        /// <summary>
        /// Byte-sized. TryWithDemoPhoto is 0, which makes it the value CloseMode holds before any
        /// click.
        /// </summary>
        private enum CloseModes : byte
        {
            TryWithDemoPhoto = 0,
            BuyFullVer = 1,
            CloseBtn = 2,
        }
    }
}
