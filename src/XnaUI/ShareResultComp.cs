/*
 * Builds a result screen as a drawable game component, stacking child components top to bottom
 * inside the padded area: an optional promo panel, an optional rate panel, a saved-message panel,
 * and a home and a share button along the bottom. LoadContent does all the layout and adds each
 * child to Game.Components. It then multiplies its own rectangles by PlatformSpec.Scale and starts
 * the buttons' opening animation. A home click raises HomeMenuClicked, then runs the close
 * animation, which marks the component as disposing and unloads it. A share click calls
 * PlatformSpec.Share.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using XNAAnimation;

namespace XnaUI
{
    public class ShareResultComp : DrawableGameComponent
    {
        SpriteBatch SBatch;

        /// <summary>
        /// A 1x1 texture created in LoadContent and disposed in Unload; its single pixel has every
        /// byte set to 0xFF.
        /// </summary>
        Texture2D Text2dPoint;
        Texture2D Text2dResult;

        UIButtonView BtnHome;
        UIButtonView BtnShare;

        UIPromoAppComp PromoAppComp;
        UIRateComp RateComp;
        UISavedMessageComp SaveMessageComp;
        public bool IsDisposing { get; private set; }

        /// <summary>
        /// Delay is used by both the open and close animations, while Duralation is used only by
        /// the open animation.
        /// </summary>
        float Delay = 0f;
        float Duralation = 1f;
        bool _IsDontTouch = false;
        public bool IsDontTouch {
            get { return _IsDontTouch; }
            set { _IsDontTouch = value; }
        }

        int TCollectionIndex = -1;

        public bool IsComponentAnimation = false;

        /// <summary>
        /// Holds the constructor rectangle unscaled until the end of LoadContent, and the
        /// Scale-multiplied rectangle after that.
        /// </summary>
        public SharedClasses.Rectanglef Rectf { get; private set; }
        public SharedClasses.Rectanglef ItemsRectf { get; private set; }
        /// <summary>
        /// Read by both LoadContent and ReSize, so it must be set before the component loads for
        /// the layout to use it.
        /// </summary>
        public SharedClasses.Margin Padding = new SharedClasses.Margin();

        public event EventHandler HomeMenuClicked;
        /// <summary>
        /// The result texture is stored here and later handed by ref to the saved-message panel,
        /// which draws it.
        /// </summary>
        public ShareResultComp(Game game, SharedClasses.Rectanglef rect, ref Texture2D text2dResult) : base(game) {

            this.Rectf = rect;
            this.Text2dResult = text2dResult;
        }

        public override void Initialize() {
            base.Initialize();
        }

        /// <summary>
        /// Divides each field by Scale, which after LoadContent gives back the unscaled layout
        /// rectangle; for example, with Scale 2 a Width of 800 returns 400.
        /// </summary>
        public SharedClasses.Rectanglef GetRectf() {
            return new SharedClasses.Rectanglef(
                Rectf.X / SharedClasses.PlatformSpec.Scale, Rectf.Y / SharedClasses.PlatformSpec.Scale,
                Rectf.Width / SharedClasses.PlatformSpec.Scale, Rectf.Height / SharedClasses.PlatformSpec.Scale);
        }

        /// <summary>
        /// Layout runs in unscaled coordinates, so every child rectangle is computed before Rectf
        /// and ItemsRectf are scaled at the end.
        /// </summary>
        protected override void LoadContent() {
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            Text2dPoint = SharedClasses.XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData(new[] { UInt32.MaxValue });

            // Insets Rectf by Padding; for example, Rectf (0,0,480,800) with left and right
            // padding 10 and top and bottom padding 20 gives (10,20,460,760).
            ItemsRectf = new SharedClasses.Rectanglef(
                this.Padding.Left + Rectf.X, this.Padding.Top + Rectf.Y,
                Rectf.Width - (this.Padding.Left + this.Padding.Right),
                Rectf.Height - (this.Padding.Top + this.Padding.Bottom));




            // Vertical gap placed between stacked panels.
            float fItemMergin1 = SharedClasses.PlatformSpec.ItemsMargin * 3.2f;

            var fSizeBeforeAfterNavigate = SharedClasses.PlatformSpec.BeforeAfterButtonSize;
            var fSizeHome = fSizeBeforeAfterNavigate * 1.3f;
            var fPanelHeight = SharedClasses.PlatformSpec.PanelHeight;
            // Top of the home and share buttons: one ItemsMargin above the bottom of ItemsRectf.
            // For example, Y 20, height 760, fSizeHome 65 and margin 10 give 705.
            var fHomeShareY = this.ItemsRectf.Y + this.ItemsRectf.Height - fSizeHome - SharedClasses.PlatformSpec.ItemsMargin;
            var fYMerginHomeShare = (fSizeHome - fSizeBeforeAfterNavigate) / 2;
            SharedClasses.Rectanglef msgSaveRect = SharedClasses.Rectanglef.Empty;

            // These two flags pick one of four layouts; only the last two branches create
            // PromoAppComp, and only the second and fourth create RateComp.
            bool isPromoAppAval = SharedClasses.PlatformSpec.IsPromoAppAvailable;
            bool isRatingAval = !SharedClasses.PlatformSpec.IsRated;

            bool isFullfram = true;
            bool isShowResult = true;
            // With no promo and no rating, the saved message is not full-frame and fills from the
            // top of ItemsRectf down to one margin above the buttons.
            if (isPromoAppAval == false && isRatingAval == false /*isPromoAppAval = f , isRatingAval = f*/) {
                isFullfram = false;
                msgSaveRect = new SharedClasses.Rectanglef(
                    ItemsRectf.X, ItemsRectf.Y,
                    ItemsRectf.Width, fHomeShareY - ItemsRectf.Y - SharedClasses.PlatformSpec.ItemsMargin);
            } else if (isPromoAppAval == false && isRatingAval == true /*isPromoAppAval = f , isRatingAval = t*/) {

                // The height is passed as 0 and the real rectangle is read back from RateComp
                // after Initialize.
                var rectRate = new SharedClasses.Rectanglef(
                    ItemsRectf.X, ItemsRectf.Y + fItemMergin1,
                    ItemsRectf.Width, 0);
                RateComp = new UIRateComp(Game, rectRate) {
                    AlignmentMode = SharedClasses.AlignmentModes.Top,
                    CornerRadius = 0,
                    BorderThickness = 1 * SharedClasses.PlatformSpec.Scale,
                    BgColor = Color.Transparent,
                    ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                    BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                    FullText = "123456"
                };
                RateComp.Initialize();
                RateComp.DrawOrder = 100;
                Game.Components.Add(RateComp);

                // GetRectf has to be called after Initialize, so the measured height is used to
                // place the saved message below the rate panel.
                rectRate = RateComp.GetRectf();

                float yCurrent = rectRate.Y + rectRate.Height + fItemMergin1;

                msgSaveRect = new SharedClasses.Rectanglef(
                    ItemsRectf.X, yCurrent,
                    ItemsRectf.Width, fHomeShareY - yCurrent - fItemMergin1);
            } else if (isPromoAppAval == true && isRatingAval == false /*isPromoAppAval = t , isRatingAval = f*/) {
                // The promo panel takes 1/3.5 of the item area's height, starting one gap below
                // its top.
                var height = ItemsRectf.Height / 3.5f;

                SharedClasses.Rectanglef promoRect = (new SharedClasses.Rectanglef(
                    ItemsRectf.X, ItemsRectf.Y + fItemMergin1,
                    ItemsRectf.Width, height));
                PromoAppComp = new UIPromoAppComp(Game, promoRect) {
                    CornerRadius = 0,
                    BorderThickness = 1 * SharedClasses.PlatformSpec.Scale,
                    BgColor = Color.Transparent,
                    ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                    BorderColor = SharedClasses.PlatformSpec.UIBorderColor,

                };
                PromoAppComp.Initialize();
                PromoAppComp.DrawOrder = 100;
                Game.Components.Add(PromoAppComp);

                // The saved message starts one gap below the promo panel and stops one gap above
                // the buttons.
                float yCurrent = promoRect.Y + promoRect.Height + fItemMergin1;

                msgSaveRect = new SharedClasses.Rectanglef(
                    ItemsRectf.X, yCurrent,
                    ItemsRectf.Width, fHomeShareY - yCurrent - fItemMergin1);
            } else if (isPromoAppAval == true && isRatingAval == true /*isPromoAppAval = t , isRatingAval = t*/) {
                // itemsRectfY acts as a running cursor, moved past each placed panel plus one gap.
                var itemsRectfY = ItemsRectf.Y + fItemMergin1;
                SharedClasses.Rectanglef promoRect = (new SharedClasses.Rectanglef(
                    ItemsRectf.X, itemsRectfY,
                    ItemsRectf.Width, ItemsRectf.Height / 3.5f));
                PromoAppComp = new UIPromoAppComp(Game, promoRect) {
                    CornerRadius = 0,
                    BorderThickness = 1 * SharedClasses.PlatformSpec.Scale,
                    BgColor = Color.Transparent,
                    ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                    BorderColor = SharedClasses.PlatformSpec.UIBorderColor,

                };
                PromoAppComp.Initialize();
                PromoAppComp.DrawOrder = 100;
                Game.Components.Add(PromoAppComp);

                itemsRectfY += promoRect.Height + fItemMergin1;

                var rectRate = new SharedClasses.Rectanglef(
                    ItemsRectf.X, itemsRectfY,
                    ItemsRectf.Width, 0);
                RateComp = new UIRateComp(Game, rectRate) {
                    AlignmentMode = SharedClasses.AlignmentModes.Top,
                    CornerRadius = 0,
                    BorderThickness = 1 * SharedClasses.PlatformSpec.Scale,
                    BgColor = Color.Transparent,
                    ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                    BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                    FullText = "123456"
                };
                RateComp.Initialize();
                RateComp.DrawOrder = 100;
                Game.Components.Add(RateComp);

                rectRate = RateComp.GetRectf(); //height => 0 -> automatic set height

                itemsRectfY += rectRate.Height + fItemMergin1;

                float fMinSaveResultHeight = UISavedMessageComp.GetMinHeight();
                // Takes the rate panel's bottom plus two gaps off the button top, so the panel,
                // which starts one gap below the rate panel, ends one gap above the buttons. For
                // example, rate bottom 400, gap 32 and button top 705 give height 241, starting at
                // Y 432.
                float fSaveResultHeight = fHomeShareY - (rectRate.Y + rectRate.Height + fItemMergin1 * 2);

                // The result is shown only when the remaining height is more than twice the
                // panel's minimum height.
                if (fSaveResultHeight > fMinSaveResultHeight * 2)
                    isShowResult = true;
                else
                    isShowResult = false;

                msgSaveRect = new SharedClasses.Rectanglef(
                    ItemsRectf.X, itemsRectfY,
                    ItemsRectf.Width, fSaveResultHeight);
            }


            // Created in all four cases, which is why the close animation calls it without a null
            // check.
            SaveMessageComp = new UISavedMessageComp(Game, msgSaveRect, ref Text2dResult) {
                IsFullFrame = isFullfram,
                IsShowResult = isShowResult,
                CornerRadius = 0,
                BorderThickness = 1 * SharedClasses.PlatformSpec.Scale,
                BgColor = Color.Transparent,
                ItemsBgColor = SharedClasses.PlatformSpec.UIItemsBgColor,
                BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
            };
            SaveMessageComp.Initialize();
            SaveMessageComp.DrawOrder = 100;
            Game.Components.Add(SaveMessageComp);

            // Home's X is the centre minus 2*fSizeHome and Share's X is the centre plus fSizeHome,
            // so the pair sits symmetrically about the centre with a 2*fSizeHome gap. For example,
            // X 10, width 460 and size 65 give home 110–175 and share 305–370.
            SharedClasses.Rectanglef _HomeRect = new SharedClasses.Rectanglef(
                ItemsRectf.X + (ItemsRectf.Width / 2) - (fSizeHome * 2), fHomeShareY,
                fSizeHome, fSizeHome);
            BtnHome = new UIButtonView(Game, _HomeRect,
                SwitchModes.None, "Content/ComponentIcons/Home.png", null, XnaUI.ButtonContentModes.IconRatioView, "") {
                    IsBackButton = true,
                    BlockMultiTouchDuralation = 0.5f,
                    CornerRadius = 1f,
                    BorderThickness = 1 * SharedClasses.PlatformSpec.Scale,
                    TextScaleHeightRatio = 0.55f,
                    MaxIconWidthRatio = 0.6f,
                    MaxIconHeightRatio = 0.6f,
                    IconCenterIsCornerRadius = false,
                    BgColor = Color.Transparent,
                    TextColor = Color.White,
                    ItemsBgColor = Color.FromNonPremultiplied(255, 255, 255, 128),
                    BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                    ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
                };
            BtnHome.Initialize();
            Game.Components.Add(BtnHome);
            // Handlers are attached after the buttons are added to the game's components.
            BtnHome.Clicked += BtnHome_Clicked;


            SharedClasses.Rectanglef _ShareRect =
            new SharedClasses.Rectanglef(ItemsRectf.X + (ItemsRectf.Width / 2) + fSizeHome, fHomeShareY,
                fSizeHome, fSizeHome);
            BtnShare = new UIButtonView(Game, _ShareRect,
                SwitchModes.None, "Content/ComponentIcons/Share.png", null, XnaUI.ButtonContentModes.IconRatioView, "") {
                    BlockMultiTouchDuralation = 0.5f,
                    CornerRadius = 1f,
                    BorderThickness = 1 * SharedClasses.PlatformSpec.Scale,
                    TextScaleHeightRatio = 0.55f,
                    MaxIconWidthRatio = 0.6f,
                    MaxIconHeightRatio = 0.6f,
                    IconCenterIsCornerRadius = false,
                    BgColor = Color.Transparent,
                    TextColor = Color.White,
                    ItemsBgColor = Color.FromNonPremultiplied(255, 255, 255, 128),
                    BorderColor = SharedClasses.PlatformSpec.UIBorderColor,
                    ThumbColor = SharedClasses.PlatformSpec.UIThumbColor,
                };
            BtnShare.Initialize();
            Game.Components.Add(BtnShare);
            BtnShare.Clicked += BtnShare_Clicked;

            #region comp animation

            // Scaling comes after the children are laid out, so the children keep unscaled
            // rectangles while this component's own rectangles become scaled.
            this.Rectf = this.Rectf.Scale(SharedClasses.PlatformSpec.Scale);
            this.ItemsRectf = this.ItemsRectf.Scale(SharedClasses.PlatformSpec.Scale);
            ComponentOpenAnimation();
            #endregion

            base.LoadContent();
        }

        /// <summary>
        /// Recomputes the padded rectangle from the new bounds with the same inset rule as
        /// LoadContent, then scales both rectangles.
        /// </summary>
        public void ReSize(SharedClasses.Rectanglef rectf) {
            this.ItemsRectf = new SharedClasses.Rectanglef(
                this.Padding.Left + rectf.X, this.Padding.Top + rectf.Y,
                rectf.Width - (this.Padding.Left + this.Padding.Right),
                rectf.Height - (this.Padding.Top + this.Padding.Bottom));

            var fPanelHeight = SharedClasses.PlatformSpec.PanelHeight;
            this.Rectf = rectf.Scale(SharedClasses.PlatformSpec.Scale);
            this.ItemsRectf = this.ItemsRectf.Scale(SharedClasses.PlatformSpec.Scale);
        }

        /// <summary>
        /// For each button the start vector's Y is the distance from the button's top to
        /// RealResolution.Height; the end vector is zero, and the timing uses Duralation and Delay.
        /// </summary>
        void ComponentOpenAnimation() {
            BtnHome.SetMatrixAnimation(Elastic.EaseInOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnHome.Rectf.Y), Vector2.Zero,
                Duralation, Delay, false, false);

            BtnShare.SetMatrixAnimation(Elastic.EaseInOut, Elastic.EaseOut, 0, 1,
                new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnShare.Rectf.Y), Vector2.Zero,
                Duralation, Delay, false, false);
        }

        /// <summary>
        /// This is the opening call with the vectors swapped, a fixed 0.4 duration and the last two
        /// flags true. Unload runs right after the animations are started, not when they finish.
        /// </summary>
        public void ComponentCloseAnimation() {
            float durality = 0.4f;
            BtnHome.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnHome.Rectf.Y),
                durality, Delay, true, true);

            BtnShare.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseIn, 1, 0.8f,
                Vector2.Zero, new Vector2(0, SharedClasses.PlatformSpec.RealResolution.Height - BtnShare.Rectf.Y),
                durality, Delay, true, true);

            // The promo and rate panels exist only in the layouts that created them, hence the
            // null checks.
            if (PromoAppComp != null) {
                PromoAppComp.ComponentCloseAnimation();
            }
            if (RateComp != null) {
                RateComp.ComponentCloseAnimation();
            }
            SaveMessageComp.ComponentCloseAnimation();
            IsDisposing = true;
            Unload();
        }

        /// <summary>
        /// Once IsDisposing is set, the base update is skipped for the rest of the component's
        /// life.
        /// </summary>
        public override void Update(GameTime gameTime) {
            if (IsDisposing) {
                return;
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// When the click args are SystemBackKeyPressed, their IsForceExit flag is copied into new
        /// args; otherwise plain EventArgs are sent. Listeners are raised before
        /// ComponentCloseAnimation, because Unload clears every handler.
        /// </summary>
        private void BtnHome_Clicked(object sender, EventArgs e) {
            if (HomeMenuClicked != null) {
                var args = e as SharedClasses.SystemBackKeyPressed;
                if (args != null) {
                    HomeMenuClicked(this, new SharedClasses.SystemBackKeyPressed() { IsForceExit = args.IsForceExit });
                } else {
                    HomeMenuClicked(this, new EventArgs());
                }
            }

            ComponentCloseAnimation();
        }

        private void BtnShare_Clicked(object sender, EventArgs e) {
            SharedClasses.PlatformSpec.Share();
        }

        public override void Draw(GameTime gameTime) {
            base.Draw(gameTime);
        }

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }
        protected override void UnloadContent() {
            base.UnloadContent();
        }

        /// <summary>
        /// Takes each delegate in the invocation list off the event.
        /// </summary>
        private void ClearAllDelegatesOfTheEventHandler() {
            if (HomeMenuClicked != null) {
                foreach (var h in HomeMenuClicked.GetInvocationList()) {
                    HomeMenuClicked -= (EventHandler)h;
                }
            }
        }
        /// <summary>
        /// Disables and hides the component, removes it from the game's components, drops event
        /// handlers, frees the point texture and disposes the component. LoadContent must have run
        /// first, since it creates Text2dPoint.
        /// </summary>
        public void Unload() {
            this.Enabled = false;
            this.Visible = false;
            Game.Components.Remove(this);
            ClearAllDelegatesOfTheEventHandler();

            Text2dPoint.Dispose();
            Text2dPoint = null;

            Dispose();
        }

        protected override void OnVisibleChanged(object sender, EventArgs args) {
            base.OnVisibleChanged(sender, args);
        }

        protected override void OnEnabledChanged(object sender, EventArgs args) {
            base.OnEnabledChanged(sender, args);
        }
    }
}
