/*
 * Shows a purchase dialog with yearly, monthly and one-time options as a drawable game component
 * that builds and owns a set of child controls. The constructor hooks the game's purchase-result
 * and price-result events. LoadContent pre-renders the backgrounds into render targets and then
 * either requests prices or builds the controls at once. When prices arrive, display "full" prices
 * are derived, and LoadComponents lays out the children and starts the open animation, a
 * pending-purchase timer or a self-close timer. Buy and restore clicks animate the children away
 * and show a spinner until the purchase result raises Closed, detaches every handler and runs a
 * close animation that ends in Unload.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using XNAAnimation;
using XnaUI;

namespace XnaUI
{
    public class UIInAppDialogSubscription : DrawableGameComponent, IInAppDialog
    {
        /// <summary>
        /// Taken from the game services in LoadContent and shared with the rest of the game; Unload
        /// disposes the render targets and textures but not this batch.
        /// </summary>
        SpriteBatch SBatch;

        /// <summary>
        /// Panel background sized to Rectf, drawn once into the target and then blitted each frame;
        /// recreated in ReSize and disposed in Unload.
        /// </summary>
        RenderTarget2D RT2dControl;
        RenderTarget2D RT2dItemsBg;
        RenderTarget2D RT2dWaitingFrame;


        /// <summary>
        /// A 1x1 texture whose single pixel is set from the int -1, so every channel is at full
        /// value, giving an opaque white pixel.
        /// </summary>
        Texture2D Text2dPoint;
        Texture2D Text2dWaitIndicator;

        UIButtonView BtnClose;
        UIButtonView BtnBuyInApp;
        UIButtonView BtnRestorePreviosPurchase;
        UIButtonListModToggle BtnToggleSubs;

        UIPromoComp PromoComp;
        UIImageView ImageViewProIcon;

        public bool IsDisposing { get; private set; }

        /// <summary>
        /// Locations copied whenever the render targets are drawn; Draw places the targets at these
        /// copies, not at the current Rectf.
        /// </summary>
        Vector2 Rectf_Location;
        Vector2 ItemsRectf_Location;

        /// <summary>
        /// Reused on every touch update so no new objects are made per frame.
        /// </summary>
        TouchCollection TCollection;
        TouchLocation TouchLoc;
        TouchLocation PrevLoc;

        bool _IsDontTouch;
        /// <summary>
        /// Setting this to true also drops any capture, so a touch already in progress will not be
        /// seen as a release later.
        /// </summary>
        public bool IsDontTouch
        {
            get { return _IsDontTouch; }
            set
            {
                _IsDontTouch = value;
                if (_IsDontTouch)
                {
                    IsTouchCaptured = false;
                }
            }
        }

        public string DemoImagePath { get; set; }


        /// <summary>
        /// Held in scaled pixels because the constructor multiplies by PlatformSpec.Scale;
        /// LoadComponents briefly divides it back to lay out the children.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Color BgColor;

        public Rectanglef ItemsRectf { get; private set; }
        public Color ItemsBgColor;
        public Color BorderColor;


        #region Input

        public event EventHandler Closed;
        /// <summary>
        /// Gets a value indicating whether this instance is touch captured.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is touch captured; otherwise, <c>false</c>.
        /// </value>
        public bool IsTouchCaptured { get; private set; }
        /// <summary>
        /// Last LoaddedEffects.TCollectionIndex handled; starting at -1 lets the first Update
        /// process touches, and later frames that reuse the same collection are skipped.
        /// </summary>
        int TCollectionIndex = -1;


        #endregion

        /// <summary>
        /// The constructor dereferences this cast result right away, so the game passed in has to
        /// be a FaceArt.Game1.
        /// </summary>
        FaceArt.Game1 InApp;

        /// <summary>
        /// Started only on the no-promo path; when it finishes, the dialog raises Closed and closes
        /// itself.
        /// </summary>
        FloatAnimation WaitForCloseTimer;
        /// <summary>
        /// Started when a payment is pending once prices arrive; when it finishes, the restore flow
        /// runs.
        /// </summary>
        FloatAnimation WaitPendingPurchaseTimer;
        /// <summary>
        /// When true, Draw adds the waiting frame and the spinning indicator. Price arrival clears
        /// it, and a purchase or restore click sets it.
        /// </summary>
        bool IsWaitingDialog;
        float WaitIndicatorScale;
        Vector2 WaitIndicatorPos;
        Vector2 WaitIndicatorOrigin;
        /// <summary>
        /// Grows by 0.15 radians on every Draw call, so how fast the spinner turns depends on the
        /// frame rate.
        /// </summary>
        float WaitDialogRotation;

        Vector2 RT2dWaitingFramePos;
        Vector2 RT2dWaitingFrameSize;
        /// <summary>
        /// Used as the open-animation length. The close animation keeps its own local length but
        /// shares Delay.
        /// </summary>
        public float Duralation;
        public float Delay;


        String PromoTextForOneTimePurchase;
        String PromoTextForYearly;
        String PromoTextForMonthly;
        /// <summary>
        /// Private and never assigned in this class, so it keeps 0. Index 0 is yearly, 1 monthly
        /// and 2 one-time, the same order as the toggle titles.
        /// </summary>
        byte StartWithPurhaseIndex;



        /// <summary>
        /// Insets ItemsRectf from Rectf; on the left, BorderThickness is added as well.
        /// </summary>
        public Margin Padding;

        public float BorderThickness;
        public float CornerRadius;

        /// <summary>
        /// Passed to the sprite batch as its transform while IsComponentAnimation is true.
        /// </summary>
        public Matrix MatrixComponentAnimation;

        public bool IsComponentAnimation;

        /// <summary>
        /// Filled by the price handler. The monthly full price is set equal to the actual price, so
        /// monthly never shows a discount.
        /// </summary>
        private float MonthlyPrice;
        private float MonthlyFullPrice;
        private String MonthlyPriceStr;

        private float YearlyPrice;
        private float YearlyFullPrice;
        private String YearlyPriceStr;

        private float OneTimePurchasePrice;
        private float OneTimePurchaseFullPrice;
        private String OneTimePurchasePriceStr;

        /// <summary>
        /// Overwritten for each price item, so the last item in the list decides the symbol.
        /// </summary>
        private String CurrencySymbol;



        /// <summary>
        /// Replaced with new instances by every SetMatrixAnimation call.
        /// </summary>
        Vector2Animation TransformAnimation;
        FloatAnimation ScaleAnimation;


        /// <summary>
        /// Set by SetMatrixAnimation; they decide whether the component hides or unloads once its
        /// transform animation ends.
        /// </summary>
        bool IsHide;
        bool IsDispose;


        /// <summary>
        /// Initializes a new instance of the <see cref="UIInAppDialogSubscription"/> class.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="rect">The rect.</param>
        public UIInAppDialogSubscription(Game game, Rectanglef rect)
            : base(game)
        {

            // Rectf is kept in scaled pixels from here on.
            Rectf= rect.Scale(PlatformSpec.Scale);
            InApp = game as FaceArt.Game1;
            // Stays subscribed until ClearAllDelegatesOfTheEventHandler runs, so any purchase or
            // restore result closes the dialog.
            InApp.InAppResult += GameInApp_InAppResult;

            // A one-shot subscription; the handler removes itself after the first price list.
            InApp.InAppPriceResult += GameInApp_InAppPriceResult;

        }

        /// <summary>
        /// Raises Closed before clearing handlers, because clearing first would drop the listeners.
        /// The close animation then unloads the dialog and its children.
        /// </summary>
        private void GameInApp_InAppResult(object sender, InAppResultArgs e)
        {
            if (Closed != null)
            {
                Closed(this, new EventArgs());
            }

            ClearAllDelegatesOfTheEventHandler();

            ComponentCloseAnimation(true);
        }

        public override void Initialize()
        {

            base.Initialize();
        }

        /// <summary>
        /// Matches the Unicode currency-symbol category, so "$4.99" gives "$" and "4,99 €" gives
        /// "€". A price with no such symbol, such as one written with letters only, falls back to
        /// defValue, which the caller fills with the currency code.
        /// </summary>
        private string GetCurrentSymbolFromString(string price, string defValue)
        {
            var currencyPattern = @"\p{Sc}";
            var matches = System.Text.RegularExpressions.Regex.Matches(price, currencyPattern);

            if (matches.Count > 0)
            {
                var currency = matches[0].Value;
                return currency;
            }
            return defValue;
        }
         

        /// <summary>
        /// A list counts as valid only if it is non-null, non-empty and free of null items. Any
        /// other list shows a network error and builds the dialog without promo.
        /// </summary>
        private void GameInApp_InAppPriceResult(object sender, List<InAppPriceResultArgs> e)
        {
            var isValidPrice = e != null && e.Count > 0 && !e.Any(item => item == null);
            if (isValidPrice)
            {
                foreach (var item in e)
                {
                    // Multiplier, in percent, from the adjusted price to the shown full price: 150
                    // for subscriptions, 260 for one-time, and 1000 for one-time when a big
                    // discount is offered.
                    float Ratio = 150;
                    CurrencySymbol = GetCurrentSymbolFromString(item.LocalizedPriceResult, item.CurrencyCode);
                    if (item.InAppPurchaseType == InAppPurchaseTypes.OneTimePermanent)
                    {
                        Ratio = 260;
                        if (InApp.IsBigDiscountAvailable())
                        {
                            Ratio = 1000;
                        }
                    }

                    int FullPriceRounded = 0;
                    float PriceValue = item.PriceResult;
                    // PriceValue is only used to derive the full price; the stored price is still
                    // item.PriceResult. Prices of exactly 10, of 100 or more, or under 10 with
                    // ratio 1000 are left unchanged.
                    if (PriceValue > 10 && PriceValue < 100)
                    {
                        PriceValue = ((int)Math.Ceiling(PriceValue / 10)) * 10;
                    }
                    else if (PriceValue < 10 && Ratio < 1000)
                    {
                        PriceValue += 1;
                    }
                    // Integer math truncates. A yearly price of 29.99 is rounded up to 30,
                    // 30*150=4500, 4500/100=45, giving a full price of 44.99. A one-time price of
                    // 9.99 becomes 10.99, (int)(10.99*260)=2857, 2857/100=28, giving 27.99.
                    FullPriceRounded = ((int)(PriceValue * Ratio)) / 100;
                    // Above 100 the value is cut down to whole hundreds. A price of 150 with ratio
                    // 150 gives 225, then 200, then a full price of 199.99.
                    if (FullPriceRounded > 100)
                    {
                        FullPriceRounded /= 100;
                        FullPriceRounded *= 100;
                    }
                    float FullPriceResult = (FullPriceRounded - 1) + 0.99f;
                    // Makes sure the full price is above the price. A price of 0 becomes 1,
                    // 1*150/100=1 gives 0.99, which is not above 1, so the full price becomes 2.
                    if (FullPriceResult <= PriceValue)
                    {
                        FullPriceResult = PriceValue * 2;
                    }

                    switch (item.InAppPurchaseType)
                    {
                        case InAppPurchaseTypes.Monthly:
                            MonthlyFullPrice = item.PriceResult;
                            MonthlyPrice = item.PriceResult;
                            MonthlyPriceStr = item.LocalizedPriceResult;
                            break;
                        case InAppPurchaseTypes.Yearly:
                            YearlyFullPrice = FullPriceResult; YearlyPrice = item.PriceResult;
                            YearlyPriceStr = item.LocalizedPriceResult;
                            break;
                        case InAppPurchaseTypes.OneTimePermanent:
                            OneTimePurchaseFullPrice = FullPriceResult; OneTimePurchasePrice = item.PriceResult;
                            OneTimePurchasePriceStr = item.LocalizedPriceResult;
                            break;
                        default:
                            break;
                    }

                }

            }
            else
            {
                var netErrorTitle = Strings.GetString("NetworkError");
                var netErrorSubmsg = Strings.GetString("FailedConnectGooglePlay");
                PlatformSpec.ShowMessageNative(netErrorTitle, netErrorSubmsg, Game.Services);
            }
            // Runs on both paths. The spinner stops, the handler unsubscribes itself, and an
            // invalid list builds the controls in no-promo mode.
            IsWaitingDialog = false;
            InApp.InAppPriceResult -= GameInApp_InAppPriceResult;
            LoadComponents(!isValidPrice);
        }



        protected override void LoadContent()
        {

            // SpriteBatch must already be registered as a game service; DrawBg below depends on
            // it.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData<int>(new int[] { -1 });

            // Derived in scaled pixels from the already scaled Rectf.
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X + BorderThickness,
                Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right + (BorderThickness * 2)),
                Rectf.Height - (Padding.Top + Padding.Bottom));


            XnaHelper.LoadTexture(out Text2dWaitIndicator, "Content/ComponentIcons/WaitDialog.png", true);


            // Render target sizes are truncated to whole pixels.
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

            // The waiting frame has a fixed unscaled size of 125x160, scaled for the platform.
            RT2dWaitingFrameSize = new Vector2(125, 160) * PlatformSpec.Scale;
            RT2dWaitingFrame = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)RT2dWaitingFrameSize.X, (int)RT2dWaitingFrameSize.Y);



            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            WaitForCloseTimer = new FloatAnimation();
            WaitForCloseTimer.Finished += WaitForCloseTimer_Finished;

            WaitPendingPurchaseTimer = new FloatAnimation();

            // Each background is drawn once into its own target. Resetting the target to null
            // afterwards returns drawing to the back buffer.
            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            GraphicsDevice.SetRenderTarget(RT2dItemsBg);
            DrawItemsBg();
            GraphicsDevice.SetRenderTarget(RT2dWaitingFrame);
            DrawWaitingFrame();
            GraphicsDevice.SetRenderTarget(null);


            // With a payment pending, no price request is made. The dialog is built without promo
            // and click handlers and closes when WaitForCloseTimer finishes.
            if (InApp.IsPaymentPending)
            {
                InApp.InAppPriceResult -= GameInApp_InAppPriceResult;
                LoadComponents(true);
            }
            else
            {
                // The price answer arrives through GameInApp_InAppPriceResult, which then builds
                // the controls.
                InApp.GetProPrice();
            }

            base.LoadContent();
        }

        void LoadComponents(bool isNoPromo = false)
        {
            // Always 1, so only isNoPromo decides whether the promo block runs.
            int type = 1;
            string nLine = "\n";
            // Layout below works in unscaled units; Rectf and ItemsRectf are scaled back near the
            // end of this method.
            Rectf = Rectf.Scale(1f / PlatformSpec.Scale);
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X + BorderThickness,
                Padding.Top + Rectf.Y,
                Rectf.Width - (Padding.Left + Padding.Right + (BorderThickness * 2)),
                Rectf.Height - (Padding.Top + Padding.Bottom));

            float btnHeight = PlatformSpec.PanelHeight * 1f;
            float margin = PlatformSpec.ItemsMargin;
            float lineHeight = PlatformSpec.LineHeight;
            Color testColor = PlatformSpec.TestColor;
            float btn4RowHeight = PlatformSpec.BeforeAfterButtonSize * 0.75f;
            float locY = ItemsRectf.Y + margin;
            // The layout starts three button rows above the bottom edge of the panel and moves
            // upward from there.
            locY = Rectf.Y + Rectf.Height - (btn4RowHeight * 3);
            var btnIconSize = new Sizef(75, 20, PlatformSpec.AddFitScale);
            // Places the close button at the top right of the items area, inset by two margins.
            var btnCloseRectf = new Rectanglef(ItemsRectf.X + ItemsRectf.Width - (btnIconSize.Width + (margin * 2)), ItemsRectf.Y + (margin * 2), btnIconSize.Width, btnIconSize.Height);
            BtnClose = new UIButtonView(Game, btnCloseRectf, SwitchModes.NotSwitch, null, null, ButtonContentModes.VerticalFitImageToRect, Strings.GetString("CloseButtonMessage"))
            {
                IsBackButton = true,
                CornerRadius = 0,
                TextAlignment = TextAlignments.Center,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = 0.55f,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };

            BtnClose.Initialize();
            BtnClose.DrawOrder = 105;
            Game.Components.Add(BtnClose);
            // In no-promo mode the close button is shown without a handler, so the dialog closes
            // only through its timer.
            if (isNoPromo == false)
            {
                BtnClose.Clicked += BtnClose_Clicked;
            }

            string Currency = "";
            if (type != 0 && isNoPromo == false)
            {
                // A symbol longer than one character, such as a currency code used as the
                // fallback, gets a trailing space before the amount.
                Currency = CurrencySymbol.Length > 1 ? CurrencySymbol + " " : CurrencySymbol;

                var promoRect = new Rectanglef(ItemsRectf.X, locY + (margin * 3), ItemsRectf.Width, 0);

                // For example, 9.99 / 27.99 is about 0.357, and the int cast truncates (1 - 0.357)
                // * 100 to a discount of 64.
                double precentage = OneTimePurchasePrice / OneTimePurchaseFullPrice;
                string promoFullPrices = string.Format("{0:0.##}", Currency + OneTimePurchaseFullPrice.ToString());
                string promoPrice = OneTimePurchasePriceStr;
                int OneTimePurchase_Discount = (int)((1 - precentage) * 100);
                // Localized templates use {0} for the discount, {1} for the full price and {2} for
                // the actual price, filled with string.Replace.
                PromoTextForOneTimePurchase = Strings.GetString("UnlockEverything") + nLine +
                    Strings.GetString("SpecialOffer").
                    Replace("{0}", OneTimePurchase_Discount.ToString()).
                    Replace("{1}", promoFullPrices).
                    Replace("{2}", promoPrice) + nLine +
                    Strings.GetString("OnetimePurchaseDesc") + nLine +
                    Strings.GetString("GetItNow");

                precentage = YearlyPrice / YearlyFullPrice;

                promoFullPrices = Currency + string.Format("{0:0.##}", YearlyFullPrice);
                promoPrice = YearlyPriceStr;

                int Yearly_Discount = (int)((1 - precentage) * 100);
                string YearlyPricePerMonth = "";
                // With a trial available, the text adds the trial terms and a monthly equivalent:
                // YearlyPrice / 12 under "0.##", so 29.99 shows as 2.5.
                if (InApp.IsYearlySubTrialAvailable())
                {
                    PromoTextForYearly = Strings.GetString("UnlockEverything") + nLine +
                        Strings.GetString("SpecialOffer").
                        Replace("{0}", Yearly_Discount.ToString()).
                        Replace("{1}", promoFullPrices).
                        Replace("{2}", promoPrice) + nLine +
                        Strings.GetString("FreeTryDesc").
                        Replace("{0}", "3").
                        Replace("{1}", promoPrice).
                        Replace("{2}", Currency + string.Format("{0:0.##}", YearlyPrice / 12)) + nLine +
                        Strings.GetString("TryFree");
                    // Passed to UIPromoComp as its second argument. It holds the yearly text when
                    // a trial exists and the one-time text otherwise.
                    YearlyPricePerMonth = PromoTextForYearly;
                }
                else
                {
                    PromoTextForYearly = Strings.GetString("UnlockEverything") + nLine +
                        Strings.GetString("SpecialOffer").
                        Replace("{0}", Yearly_Discount.ToString()).
                        Replace("{1}", promoFullPrices).
                        Replace("{2}", promoPrice) + nLine +
                        Strings.GetString("CancelAnytime");
                    YearlyPricePerMonth = PromoTextForOneTimePurchase;
                }

                PromoTextForMonthly = Strings.GetString("UnlockEverything") + nLine +
                    Strings.GetString("CancelAnytime");



                var startWithText = "";
                // Chooses the first description shown, using the same index mapping as
                // BtnToggleSubs_ItemSelected.
                switch (StartWithPurhaseIndex)
                {
                    case 0:
                        startWithText = PromoTextForYearly;
                        break;
                    case 1:
                        startWithText = PromoTextForMonthly;
                        break;
                    case 2:
                        startWithText = PromoTextForOneTimePurchase;
                        break;
                    default:
                        break;
                }


                // Created with zero height. After Initialize, its own Rectf is used to move it so
                // its bottom sits one button row above the panel bottom.
                PromoComp = new UIPromoComp(Game, promoRect, startWithText, YearlyPricePerMonth)
                {
                    AlignmentMode = AlignmentModes.Top,
                    CornerRadius = 0,
                    BorderThickness = 1 * PlatformSpec.Scale,
                    BgColor = Color.Transparent,
                    ItemsBgColor = PlatformSpec.UIItemsBgColor,
                    BorderColor = PlatformSpec.UIBorderColor,
                    FullText = "123456",

                };
                PromoComp.Initialize();
                PromoComp.DrawOrder = 110;
                Game.Components.Add(PromoComp);

                // PromoComp.Rectf is in scaled pixels, so it is divided back before being mixed
                // with the unscaled layout.
                locY = Rectf.Y + Rectf.Height - ((PromoComp.Rectf.Scale(1f / PlatformSpec.Scale)).Height) - (btn4RowHeight * 1);
                PromoComp.UpdatePos(ItemsRectf.X, locY);
            }


            bool isReverse = true;

            // The restore button sits two rows above the promo's top, or five rows above the panel
            // bottom in no-promo mode.
            locY = locY - (btn4RowHeight * 2);
            float scale = PlatformSpec.Scale;
            float scaleWidth = 0.5f;
            float scaleRightIconHeight = 0.4f;
            float additionalHeight = (btnHeight * 1.2f);
            var btnRect = new Rectanglef(ItemsRectf.X, locY, ItemsRectf.Width, btn4RowHeight);
            BtnRestorePreviosPurchase = new UIButtonView(Game, btnRect, SwitchModes.Switch, "Content/ComponentIcons/RestorePurchases.png", null, ButtonContentModes.IconImageInTheMiddle, Strings.GetString("RestorePurchase"))
            {
                CornerRadius = 0,
                IsAlwaysDrawPlatformText = true,
                IsIconPosNextToTheText = isReverse,
                TextAlignment = TextAlignments.Center,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = scaleWidth,
                MaxIconWidthRatio = 0.75f,
                MaxIconHeightRatio = 0.75f,
                MaxRightIconHeightRatio = scaleRightIconHeight,
                HorizontalTextMargin = additionalHeight,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            BtnRestorePreviosPurchase.Initialize();
            BtnRestorePreviosPurchase.DrawOrder = 108;
            Game.Components.Add(BtnRestorePreviosPurchase);
            if (isNoPromo == false)
            {
                BtnRestorePreviosPurchase.Clicked += BtnRestorePreviosPurchase_Clicked;
            }

            //Buy button
            locY = locY - (btn4RowHeight + margin);

            var btnBuyInAppRect = new Rectanglef(ItemsRectf.X, locY, ItemsRectf.Width, btn4RowHeight);
            var startText = "";
            // The starting label follows StartWithPurhaseIndex with the same choices the toggle
            // handler makes later.
            switch (StartWithPurhaseIndex)
            {
                case 0: startText = (InApp.IsYearlySubTrialAvailable()) ? Strings.GetString("StartFreeTrial") : Strings.GetString("Continue"); break;
                case 1: startText = Strings.GetString("Continue"); break;
                case 2: startText = Strings.GetString("BuyNow"); break;
                default:
                    break;
            }
            BtnBuyInApp = new UIButtonView(Game, btnBuyInAppRect, SwitchModes.Switch, "Content/ComponentIcons/proIcon.png", null, ButtonContentModes.IconImageInTheMiddle, startText)
            {
                CornerRadius = 0,
                IsAlwaysDrawPlatformText = true,
                IsIconPosNextToTheText = isReverse,
                TextAlignment = TextAlignments.Center,
                BorderThickness = 1 * PlatformSpec.Scale,
                TextScaleHeightRatio = scaleWidth,
                MaxIconWidthRatio = 0.75f,
                MaxIconHeightRatio = 0.35f,
                MaxRightIconHeightRatio = scaleRightIconHeight,
                HorizontalTextMargin = additionalHeight,
                IconCenterIsCornerRadius = false,
                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor,
            };
            BtnBuyInApp.Initialize();
            BtnBuyInApp.DrawOrder = 109;
            Game.Components.Add(BtnBuyInApp);
            if (isNoPromo == false)
            {
                BtnBuyInApp.Clicked += BtnBuyInApp_Clicked;
            }

            Texture2D texPointer = null;
            XnaHelper.LoadTexture(out texPointer, "Content/ComponentIcons/UpgradePro.png", true);
            var orjSize = new Sizef(texPointer.Width, texPointer.Height);
            var ratio = orjSize.Height / orjSize.Width;
            // The icon is 60 units wide, keeps the texture's aspect ratio and is centered in the
            // items area. It stays hidden until a purchase or restore starts waiting.
            float imgBound = 60;
            var imgViewBounds = new Rectanglef(ItemsRectf.X + ((ItemsRectf.Width / 2) - (imgBound / 2)),
                                               ItemsRectf.Y + ((ItemsRectf.Height / 2) - ((imgBound * ratio) / 2)),
                                                 imgBound,
                                                 imgBound * ratio);


            // The same texture is passed twice, and IsDisposeSourceAfterUnload hands its disposal
            // to the image view.
            ImageViewProIcon = new UIImageView(Game, imgViewBounds, ref texPointer, ref texPointer)
            {
                IsDisposeSourceAfterUnload = true,
                IsAlwaysUseOrjScale = true,
                IsImageModified = false,
                IsInitWithFadeAnimation = true,
                BgColor = Color.Transparent,
                MinScaleMultiply = 1,
                MaxScale = 1,
                FadeAnimDuralation = 0.5f,

            };
            Game.Components.Add(ImageViewProIcon);
            ImageViewProIcon.DrawOrder = 107;
            ImageViewProIcon.Initialize();
            ImageViewProIcon.Visible = false;

            // The spinner positions are multiplied by Scale because Draw works in scaled pixels.
            // The frame centers on the icon horizontally, and the indicator sits 28 units below
            // the icon.
            RT2dWaitingFramePos = new Vector2(((imgViewBounds.X + (imgViewBounds.Width / 2)) * PlatformSpec.Scale) - (RT2dWaitingFrameSize.X / 2),
                                             ((imgViewBounds.Y + imgViewBounds.Height - (margin * 3)) * PlatformSpec.Scale) - (RT2dWaitingFrameSize.Y / 2));
            WaitIndicatorScale = 0.15f * PlatformSpec.Scale;
            WaitIndicatorPos = new Vector2(((ItemsRectf.X + (ItemsRectf.Width / 2)) * PlatformSpec.Scale), ((imgViewBounds.Y + imgViewBounds.Height + 28) * PlatformSpec.Scale));
            WaitIndicatorOrigin = new Vector2(Text2dWaitIndicator.Width / 2f, Text2dWaitIndicator.Height / 2f);

            // BtnBuyInApp_Clicked casts the selected index straight to InAppPurchaseTypes, so this
            // title order must match that enum's values.
            string[] Title = { Strings.GetString("Yearly").ToUpper(), Strings.GetString("Monthly").ToUpper(), Strings.GetString("OnetimePurchase").ToUpper() };
            string[] Info = null;
            // In no-promo mode Info stays null, because no prices are known.
            if (isNoPromo == false)
            {
                Info = new string[]{ "    " + Strings.GetString("YearPrice").Replace("{0}", YearlyPriceStr) + nLine +
                                     "(" + Strings.GetString("MonthPrice")
                                    .Replace("{0}", Currency + string.Format("{0:0.##}", (YearlyPrice / 12))) + ")",
                                     Strings.GetString("MonthPrice").Replace("{0}", MonthlyPriceStr),
                                     OneTimePurchasePriceStr};
            }




            // Width is the smaller of the items width and 95% of CompRect. Height is 60% of the
            // gap above the buy button, capped at six rows. A 500-unit gap with 60-unit rows gives
            // min(300, 360) = 300.
            var TogWidth = ItemsRectf.Width < PlatformSpec.CompRect.Width * 0.95f ? ItemsRectf.Width : PlatformSpec.CompRect.Width * 0.95f;
            var TogHeight = (locY - ItemsRectf.Y) * 0.6f;
            TogHeight = Math.Min(TogHeight, btn4RowHeight * 6);
            AddSubsToggle(Title, Info, new Rectanglef(ItemsRectf.X + ((ItemsRectf.Width / 2) - (TogWidth / 2)),
                                                           ((ItemsRectf.Y + locY) / 2) - (TogHeight / 2),
                                                           TogWidth,
                                                           TogHeight), 5);


            // From here on, Rectf and ItemsRectf are back in scaled pixels for Update and Draw.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            if (isNoPromo == false)
            {
                // A payment pending when prices arrive hides every control, shows the icon, and
                // after the 0.4 timer runs the restore flow instead of opening the dialog.
                if (InApp.IsPaymentPending)
                {
                    BtnRestorePreviosPurchase.Visible = false;
                    BtnToggleSubs.Visible = false;
                    BtnBuyInApp.Visible = false;
                    BtnClose.Visible = false;

                    ImageViewProIcon.Visible = true;
                    WaitPendingPurchaseTimer.Finished += WaitPendingPurchaseTimer_Finished;
                    WaitPendingPurchaseTimer.Init(0, 100, Linear.EaseNone, 0.4f);
                }
                else
                {
                    ComponentOpenAnimation();
                }
            }
            else
            {
                WaitForCloseTimer.Init(0, 100, Linear.EaseNone, 1f);
            }

        }



        void AddSubsToggle(string[] lstTitles, string[] lstInfos, Rectanglef rect, float itemMargin)
        {
            // Text scale is relative to the toggle height. For example, 80 / 300 * 1.1 is about
            // 0.293.
            var ScaleButtonSize = PlatformSpec.BeforeAfterButtonSize / rect.Height * 1.1f;
            BtnToggleSubs = new UIButtonListModToggle(Game, rect, 1, lstTitles.Length, lstTitles, lstInfos, StartWithPurhaseIndex)
            {
                Tag = 0,
                Padding = Padding,
                FullText = "123456789012",
                IsSelectItemWhenMouseOverInDesktopMode = false,
                IsDrawPlatformText = true,
                CornerRadius = 0,
                ItemsCornerRadius = 0.25f,
                ButtonContentMode = ButtonContentModes.Horizontal,
                IconCenter = 2f,
                TextCenter = 1.2f,
                TextScale = ScaleButtonSize,
                TextScalePlatformText = ScaleButtonSize * 1.02f,
                IconScale = ScaleButtonSize,
                IsScaletoFit = true,
                BorderThickness = 0f * PlatformSpec.Scale,
                ItemsBorderThickness = 3 * PlatformSpec.Scale,
                ItemsMargin = itemMargin,
                BgColor = Color.Transparent,
                ItemBgColor = PlatformSpec.UIItemsBgColor,
                ItemBorderColor = Color.Transparent,
                ItemsBgColor = Color.Transparent,
                BorderColor = PlatformSpec.UIBorderColor,
                SelectedItemBgColor = PlatformSpec.UIItemsBgColor,
                SelectedItemBorderColor = PlatformSpec.UIThumbColorDark,
                MouseOverItemBorderColor = PlatformSpec.UIThumbColor,
                TextColor = PlatformSpec.UITextColor
            };
            BtnToggleSubs.Initialize();
            BtnToggleSubs.DrawOrder = 110;
            Game.Components.Add(BtnToggleSubs);
            // Removed again in ClearAllDelegatesOfTheEventHandler.
            BtnToggleSubs.ItemSelected += BtnToggleSubs_ItemSelected;
        }

        private void BtnToggleSubs_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            // Runs only when PromoComp exists, that is, in promo mode. Indices other than 0 to 2
            // change nothing.
            if (PromoComp != null)
            {
                switch (e.Index)
                {
                    case 0:
                        PromoComp.UpdateDesc(PromoTextForYearly);
                        BtnBuyInApp.UpdateText(InApp.IsYearlySubTrialAvailable() ? Strings.GetString("StartFreeTrial") : Strings.GetString("Continue"));
                        break;
                    case 1:
                        PromoComp.UpdateDesc(PromoTextForMonthly);
                        BtnBuyInApp.UpdateText(Strings.GetString("Continue"));

                        break;
                    case 2:
                        PromoComp.UpdateDesc(PromoTextForOneTimePurchase);
                        BtnBuyInApp.UpdateText(Strings.GetString("BuyNow"));
                        break;
                }
            }
        }

        void WaitPendingPurchaseTimer_Finished(object sender, EventArgs e)
        {
            // The pending flag is cleared before the restore request is issued through the normal
            // restore click path.
            InApp.IsPaymentPending = false;
            BtnRestorePreviosPurchase_Clicked(this, null);
        }



        public void ReSize(Rectanglef rectf)
        {
            // Only this component's own surfaces are rebuilt here; child controls keep their
            // positions and sizes.
            Rectf = rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X,
                   Padding.Top + Rectf.Y,
                   Rectf.Width - (Padding.Left + Padding.Right),
                   Rectf.Height - (Padding.Top + Padding.Bottom));

            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);

            RT2dItemsBg.Dispose();
            RT2dItemsBg = null;
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

            RT2dWaitingFrame.Dispose();
            RT2dWaitingFrame = null;
            RT2dWaitingFrame = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)RT2dWaitingFrameSize.X, (int)RT2dWaitingFrameSize.Y);

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            GraphicsDevice.SetRenderTarget(RT2dItemsBg);
            DrawItemsBg();
            GraphicsDevice.SetRenderTarget(RT2dWaitingFrame);
            DrawWaitingFrame();
            GraphicsDevice.SetRenderTarget(null);
        }


        public Rectanglef GetRectf()
        {
            // Converts back to unscaled units. With a Scale of 2, a Rectf 200 pixels wide reports
            // 100.
            return new Rectanglef(Rectf.X / PlatformSpec.Scale, Rectf.Y / PlatformSpec.Scale,
                                   Rectf.Width / PlatformSpec.Scale, Rectf.Height / PlatformSpec.Scale);
        }


        void ComponentOpenAnimation()
        {
            AnimationFunction AnimFunc = Elastic.EaseOut;
            AnimationFunction AnimFuncScale = Elastic.EaseOut;

            // Slides up from just below the screen, with an offset of screen height minus Y, to
            // its place while scaling from 0 to 1. Each child gets the same animation with its own
            // offset.
            SetMatrixAnimation(AnimFunc, AnimFuncScale,
                0f,
                1f,
                new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y),
                Vector2.Zero,
                Duralation,
                Delay,
                false, false);

            BtnClose.SetMatrixAnimation(AnimFunc, AnimFuncScale, 0f,
                1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnClose.Rectf.Y),
                Vector2.Zero, Duralation, Delay, false);
            BtnBuyInApp.SetMatrixAnimation(AnimFunc, AnimFuncScale, 0f,
               1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnBuyInApp.Rectf.Y),
               Vector2.Zero, Duralation, Delay, false);
            BtnRestorePreviosPurchase.SetMatrixAnimation(AnimFunc, AnimFuncScale, 0f,
                1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnRestorePreviosPurchase.Rectf.Y),
                Vector2.Zero, Duralation, Delay, false);
            BtnToggleSubs.SetMatrixAnimation(AnimFunc, AnimFuncScale, 0f,
              1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnToggleSubs.Rectf.Y),
              Vector2.Zero, Duralation, Delay, false); ;
        }

        public void ComponentCloseAnimation(bool unloadComp)
        {
            // This local shadows the public field. The animation takes 0.3 while the buy button is
            // visible and is almost instant otherwise.
            float Duralation = BtnBuyInApp.Visible ? 0.3f : 0.01f;
            AnimationFunction AnimFunc = Elastic.EaseOut;
            AnimationFunction AnimFuncScale = Elastic.EaseIn;
            // When false, only the children leave while the dialog and icon stay to show the
            // spinner. The children are always animated with dispose set, so they do not come
            // back.
            if (unloadComp)
            {
                SetMatrixAnimation(AnimFunc, AnimFuncScale,
                    1f,
                    0.9f,
                    Vector2.Zero,
                    new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y),
                    Duralation,
                    Delay,
                    true, true);

                ImageViewProIcon.SetMatrixAnimation(AnimFunc, AnimFuncScale, 1f,
                    0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - ImageViewProIcon.Rectf.Y),
                    Duralation, Delay, true, true, false);
            }
            BtnClose.SetMatrixAnimation(AnimFunc, AnimFuncScale, 1f,
                    0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnClose.Rectf.Y),
                    Duralation, Delay, true, true);
            BtnBuyInApp.SetMatrixAnimation(AnimFunc, AnimFuncScale, 1f,
                0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnBuyInApp.Rectf.Y),
                Duralation, Delay, true, true);
            BtnRestorePreviosPurchase.SetMatrixAnimation(AnimFunc, AnimFuncScale, 1f,
                0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnRestorePreviosPurchase.Rectf.Y),
                Duralation, Delay, true, true);
            BtnToggleSubs.SetMatrixAnimation(AnimFunc, AnimFuncScale, 1f,
                0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnToggleSubs.Rectf.Y),
                Duralation, Delay, true, true);

            if (PromoComp != null)
            {
                PromoComp.SetMatrixAnimation(AnimFunc, AnimFuncScale, 1f,
                    0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - PromoComp.Rectf.Y),
                    Duralation, Delay, true, true);
            }
        }



        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc,
           float sFrom, float sTo,
           Vector2 tFrom, Vector2 tTo,
           float duralation, float delay, bool isHide = false, bool isDispose = false)
        {

            // Once set, IsDisposing makes Update stop running timers and touch input, while the
            // animation itself goes on.
            if (isDispose)
            {
                IsDisposing = true;
            }


            // Forced on so the component updates and draws during the animation, even if it was
            // hidden before.
            Enabled = true;
            Visible = true;
            TransformAnimation = new Vector2Animation();
            ScaleAnimation = new FloatAnimation();

            IsHide = isHide;
            IsDispose = isDispose;


            IsComponentAnimation = true;



            // Scale and translation share the same duration and delay, so they finish together.
            ScaleAnimation.Init(sFrom, sTo, sAnimFunc, duralation, false, false, delay);
            TransformAnimation.Init(tFrom, tTo, tAnimFunc, duralation, false, false, delay);
        }


        void ComponentAnimation(GameTime gameTime)
        {
            // While the translation runs, the matrix is rebuilt every frame. When it ends, the
            // component hides and/or unloads as the last SetMatrixAnimation asked.
            if (TransformAnimation.IsAnimation)
            {
                float scale = 0;
                if (ScaleAnimation.IsAnimation)
                {
                    scale = ScaleAnimation.Update(gameTime);
                }
                // A scale of 0, which occurs when the scale animation is not running, falls back
                // to translation only, avoiding a collapse to nothing.
                if (scale != 0)
                {
                    var pos = TransformAnimation.Update(gameTime);
                    // Scales about the top-center of Rectf, then adds the slide offset. With
                    // X=100, W=200, Y=50 and scale 0.5, the corner (100,50) maps to (-100,0), then
                    // (-50,0), then (150,50).
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + (Rectf.Width / 2)), -Rectf.Y, 0)) *
                        Matrix.CreateScale(new Vector3(scale, scale, 1)) *
                        Matrix.CreateTranslation(new Vector3(Rectf.X + (Rectf.Width / 2), Rectf.Y, 0)) *
                        Matrix.CreateTranslation(new Vector3(pos.X, pos.Y, 0));
                }
                else
                {
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(TransformAnimation.Update(gameTime), 1));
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
            #region Animation


            // Runs before the IsDisposing check, so a closing animation keeps going until it
            // unloads the component.
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }

            if (IsDisposing)
            {
                return;
            }
            if (WaitForCloseTimer.IsAnimation)
            {
                WaitForCloseTimer.Update(gameTime);
            }
            if (WaitPendingPurchaseTimer.IsAnimation)
            {
                WaitPendingPurchaseTimer.Update(gameTime);
            }
            #endregion


            #region Touch Input

            // The same touch collection is handled only once, even if Update runs several times
            // per collection.
            if (TCollectionIndex == LoaddedEffects.TCollectionIndex)
            {
                return;
            }
            else
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }

            TCollection = LoaddedEffects.TCollection;

            // Touches are ignored when there are none or input is blocked. Without a capture, they
            // are also ignored when the first touch lies outside ItemsRectf.
            if (TCollection.Count == 0 || IsDontTouch || (!IsTouchCaptured && !(ItemsRectf.Contains(TCollection[0].Position))))
                return;


            TouchLoc = TCollection[0];
            PrevLoc = new TouchLocation();
            // A touch with no previous location is a new press, which starts the capture.
            bool IsPress = !TouchLoc.TryGetPreviousLocation(out PrevLoc);

            // Counts as a release only while captured, so a release without a press in the panel
            // is ignored.
            bool IsRelease = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;




            if (IsPress)
            {
                IsTouchCaptured = true;


            }



            if (IsRelease)
            {

                IsTouchCaptured = false;


            }
            #endregion

            base.Update(gameTime);
        }


        /// <summary>
        /// Removes every Closed subscriber through its invocation list. This relies on the buttons
        /// and toggle from LoadComponents existing, and removing a handler that is not attached is
        /// harmless.
        /// </summary>
        void ClearAllDelegatesOfTheEventHandler()
        {
            if (Closed != null)
            {
                var invokationList = Closed.GetInvocationList();
                foreach (var handler in invokationList)
                {
                    Closed -= (EventHandler)handler;
                }
            }
            InApp.InAppResult -= GameInApp_InAppResult;
            InApp.InAppPriceResult -= GameInApp_InAppPriceResult;

            BtnBuyInApp.Clicked -= BtnBuyInApp_Clicked;
            BtnRestorePreviosPurchase.Clicked -= BtnRestorePreviosPurchase_Clicked;
            BtnClose.Clicked -= BtnClose_Clicked;
            BtnToggleSubs.ItemSelected -= BtnToggleSubs_ItemSelected;
        }

        void BtnClose_Clicked(object sender, EventArgs e)
        {
            // The close animation starts before Closed is raised. A back-key event passes its
            // IsForceExit value on to listeners.
            ComponentCloseAnimation(true);
            if (Closed != null)
            {
                var escargs = e as SystemBackKeyPressed;
                if (escargs != null)
                {
                    Closed(this, new SystemBackKeyPressed() { IsForceExit = escargs.IsForceExit });
                }
                else
                {
                    Closed(this, new EventArgs());
                }
            }

            ClearAllDelegatesOfTheEventHandler();
        }

        /// <summary>
        /// Closes after the no-promo timer with the same order as a purchase result: notify first,
        /// then detach, then animate out.
        /// </summary>
        void WaitForCloseTimer_Finished(object sender, EventArgs e)
        {
            if (Closed != null)
            {
                Closed(this, new EventArgs());
            }

            ClearAllDelegatesOfTheEventHandler();

            ComponentCloseAnimation(true);
        }


        void BtnBuyInApp_Clicked(object sender, EventArgs e)
        {
            // The children leave permanently and the dialog stays as a spinner. The selected index
            // is cast directly to the purchase type.
            ComponentCloseAnimation(false);
            WaitInAppManagerResult();
            InApp.PurchaseInApp((InAppPurchaseTypes)BtnToggleSubs.SelectedIndex);
        }

        void BtnRestorePreviosPurchase_Clicked(object sender, EventArgs e)
        {
            // Same flow as buying, but it asks the game to restore earlier purchases.
            ComponentCloseAnimation(false);
            WaitInAppManagerResult();
            InApp.RestoreInApp();
        }

        void WaitInAppManagerResult()
        {
            // Shows the icon and spinner while the dialog waits for the game's InAppResult.
            ImageViewProIcon.Visible = true;
            IsWaitingDialog = true;
        }


        /// <summary>
        /// This is called when the Control should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Draw(GameTime gameTime)
        {
            // Besides the framework's Visible check, drawing also stops when the component is
            // disabled.
            if (!Enabled)
            {
                return;
            }


            if (IsComponentAnimation)
            {
                // During an animation, the whole panel is drawn through the animation matrix so it
                // slides and scales.
                SBatch.Begin(SpriteSortMode.FrontToBack, PlatformSpec.BlendState, null, null, null, null, MatrixComponentAnimation);

            }
            else
            {
                SBatch.Begin(SpriteSortMode.FrontToBack, PlatformSpec.BlendState);
            }

            SBatch.Draw(RT2dControl, Rectf_Location, Color.White);
            SBatch.Draw(RT2dItemsBg, ItemsRectf_Location, Color.White);

            if (IsWaitingDialog)
            {
                // The indicator spins around its own center because its origin is the texture's
                // center.
                WaitDialogRotation += 0.15f;
                SBatch.Draw(RT2dWaitingFrame, RT2dWaitingFramePos, Color.White);

                SBatch.Draw(Text2dWaitIndicator, WaitIndicatorPos, null, Color.White, WaitDialogRotation,
                 WaitIndicatorOrigin, WaitIndicatorScale, SpriteEffects.None, 0);
            }
            SBatch.End();

            base.Draw(gameTime);
        }


        void DrawBg()
        {
            // Fills the bound target, RT2dControl, with BgColor.
            GraphicsDevice.Clear(BgColor);
            SBatch.Begin(SpriteSortMode.FrontToBack, PlatformSpec.BlendState);
            SBatch.End();
        }


        /// <summary>
        /// Draws the items background.
        /// </summary>
        void DrawItemsBg()
        {
            // Draws the bordered items background, with the rounded corners, into its target at
            // its own size.
            XnaHelper.DrawItemsBg(ref RT2dItemsBg,
                     ItemsRectf.Width, ItemsRectf.Height,
                      CornerRadius, BorderThickness,
                      ItemsBgColor, BorderColor);
        }

        void DrawWaitingFrame()
        {
            // Uses the platform colors and a fixed corner value, independent of the dialog's own
            // colors.
            XnaHelper.DrawItemsBg(ref RT2dWaitingFrame, RT2dWaitingFrame.Width, RT2dWaitingFrame.Height,
                     0.1f, 1f * PlatformSpec.Scale,
                      PlatformSpec.UIItemsBgColor, PlatformSpec.UIBorderColor);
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
        /// Reached from ComponentAnimation at the end of a dispose animation. It removes only this
        /// component; the children were given their own dispose animations by
        /// ComponentCloseAnimation.
        /// </summary>
        public void Unload()
        {
            Enabled = false;
            Visible = false;

            Game.Components.Remove(this);
            if (TransformAnimation != null)
            {
                TransformAnimation.Unload();
            }
            if (ScaleAnimation != null)
            {
                ScaleAnimation.Unload();
            }

            // Detaches the timer handlers before unloading the timers.
            WaitForCloseTimer.Finished -= WaitForCloseTimer_Finished;
            WaitForCloseTimer.Unload();
            WaitPendingPurchaseTimer.Finished -= WaitPendingPurchaseTimer_Finished;
            WaitPendingPurchaseTimer.Unload();

            RT2dControl.Dispose();
            RT2dControl = null;

            RT2dItemsBg.Dispose();
            RT2dItemsBg = null;

            RT2dWaitingFrame.Dispose();
            RT2dWaitingFrame = null;


            Text2dPoint.Dispose();
            Text2dPoint = null;



            if (Text2dWaitIndicator != null)
            {
                Text2dWaitIndicator.Dispose();
                Text2dWaitIndicator = null;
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
