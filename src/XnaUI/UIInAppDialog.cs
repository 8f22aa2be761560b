/*
 * Shows a purchase panel that gets the in-app price, lays out close, restore, buy and optional
 * free-try buttons as separate game components, and animates itself and them in and out. The
 * constructor hooks the game's purchase-result and price events. LoadContent shows a spinner and
 * then either requests the price or, when a payment is pending, builds the layout at once. The
 * price handler calls LoadComponents, which sizes everything from CalcRectSize, reads remote
 * config files for the pricing and rating rules, and starts the open animation. Buy and restore
 * clicks slide the buttons away and wait for the purchase result, which raises Closed and plays a
 * closing animation that ends in Unload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using XNAAnimation;
using SharedClasses;
using System.Net.Http;

namespace XnaUI
{
    /// <summary>
    /// Draw itself paints only the two background render targets and the spinner; the buttons,
    /// image and promo draw themselves through Game.Components with their own DrawOrder values.
    /// </summary>
    public class UIInAppDialog : DrawableGameComponent
    {
        /// <summary>
        /// Defaults to true and is replaced in LoadComponents by the remote five-star check. It
        /// decides the free-try text, whether the free-try button is created, whether the rating
        /// dialog opens, and how long WaitForRateTimer runs.
        /// </summary>
        private bool IsTreeFree_5_StarRequired = true;
        private SpriteBatch SBatch;
        private RenderTarget2D RT2dControl;
        private RenderTarget2D RT2dItemsBg;
        private Texture2D Text2dPoint;
        private Texture2D Text2dWaitDialog;
        private UIButtonView BtnClose, BtnBuyInApp, BtnFreeTry, BtnRestorePreviosPurchase;
        private UIPromoComp PromoComp;
        private UIImageView ImageViewDemo;
        private Vector2 Rectf_Location, ItemsRectf_Location;
        private TouchCollection TCollection = new TouchCollection();
        /// <summary>
        /// Starts at -1 so the first Update sees a different shared touch index and handles
        /// touches. After that it holds the last index seen, so each shared touch snapshot is
        /// handled once.
        /// </summary>
        private int TCollectionIndex = -1;
        private TouchLocation TouchLoc, PrevLoc;
        private FaceArt.Game1 InApp;

        /// <summary>
        /// Started by the free-try click; its Finished handler closes the dialog once the rating
        /// dialog has had time to appear.
        /// </summary>
        private FloatAnimation WaitForRateTimer;
        /// <summary>
        /// Started in LoadComponents when a payment is pending. When it ends, it clears the pending
        /// flag and runs the restore path.
        /// </summary>
        private FloatAnimation WaitPendingPurchaseTimer;
        /// <summary>
        /// True while the price is being fetched, and again after a buy or restore click; while it
        /// is set, Draw spins Text2dWaitDialog.
        /// </summary>
        private bool IsWaitingDialog = false;
        private float WaitDialogScale;
        private Vector2 WaitDialogPos, WaitDialogOrigin;
        private float WaitDialogRotation;

        /// <summary>
        /// BgColor has alpha 200, so the full rectangle is a partly see-through dark overlay.
        /// ItemsBgColor and BorderColor are passed to XnaHelper.DrawItemsBg for the inner panel.
        /// </summary>
        public Color BgColor = new Color(0, 0, 0, 200),
                     ItemsBgColor = new Color(40, 34, 32, 255),
                     BorderColor = new Color(68, 59, 53, 220);


        /// <summary>
        /// Duration in seconds of the open animation. Delay is passed to every open and close
        /// animation of the panel and its children.
        /// </summary>
        public float Duralation = 0.35f,
                     Delay = 0;

        /// <summary>
        /// Padding insets ItemsRectf from Rectf. BorderThickness also narrows the inner width on
        /// both sides in LoadContent and LoadComponents. CornerRadius is shared by the inner panel
        /// and the close button.
        /// </summary>
        public Margin Padding = new(0);
        public float BorderThickness = 2,
                     CornerRadius = 10;

        /// <summary>
        /// Set as soon as a disposing close animation starts, so Update stops timers and touch
        /// handling while that animation is still playing. Nothing in the class ever sets it back
        /// to false.
        /// </summary>
        public bool IsDisposing { get; private set; } = false;

        private bool _IsDontTouch = false;
        /// <summary>
        /// While true, Update ignores touches. Setting it true also clears IsTouchCaptured, so a
        /// touch that began earlier is not treated as still held once touches are allowed again.
        /// </summary>
        public bool IsDontTouch
        {
            get => _IsDontTouch;
            set
            {
                _IsDontTouch = value;
                if (_IsDontTouch)
                {
                    IsTouchCaptured = false;
                }
            }
        }

        /// <summary>
        /// Path is relative to Content folder. Ex: Content/StoreImages/UpdgradeToPro.png
        /// </summary>
        public string DemoImagePath { get; set; } = "";

        /// <summary>
        /// Used by Draw while IsComponentAnimation is true; ComponentAnimation rebuilds it on each
        /// Update from the scale and translation animations.
        /// </summary>
        public Matrix MatrixComponentAnimation = Matrix.Identity;
        public bool IsComponentAnimation = false;
        /// <summary>
        /// True from a new touch that starts inside ItemsRectf until that touch is released. While
        /// it is true, Update keeps following the touch even outside ItemsRectf.
        /// </summary>
        public bool IsTouchCaptured { get; private set; } = false;

        /// <summary>
        /// Holds scaled screen units once LoadContent has run; GetRectf divides back to layout
        /// units.
        /// </summary>
        public Rectanglef Rectf { get; private set; }
        public Rectanglef ItemsRectf { get; private set; }

        /// <summary>
        /// Caches the unscaled layout rectangle from the first CalcRectSize call. LoadContent and
        /// LoadComponents therefore get the same rectangle, and each scales it from the same
        /// unscaled value.
        /// </summary>
        private Rectanglef? CalcRect = null;

        private Vector2Animation TransformAnimation;
        private FloatAnimation ScaleAnimation;

        /// <summary>
        /// Record what ComponentAnimation does when the translation animation ends: hide the panel,
        /// or call Unload.
        /// </summary>
        private bool IsHide, IsDispose;
        public event EventHandler Closed;

        /// <summary>
        /// rect supplies X and Width; CalcRectSize later replaces Y and Height. The game must be of
        /// the concrete game type in the cast, or the cast throws InvalidCastException. Both events
        /// are hooked here, before LoadContent requests the price.
        /// </summary>
        public UIInAppDialog(Game game, Rectanglef rect)
                    : base(game)
        {
            Rectf = rect;
            InApp = (FaceArt.Game1)game;
            InApp.InAppResult += GameInApp_InAppResult;
            InApp.InAppPriceResult += GameInApp_InAppPriceResult;
        }

        /// <summary>
        /// The result arguments are not read, so any purchase or restore result closes the dialog.
        /// Closed is raised first. Then every handler is detached, so no later result or click
        /// reaches this instance. Finally the full closing animation runs, ending in Unload.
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
        /// Walks the string from right to left, multiplying each digit by carpan and carrying the
        /// tens into the next digit to the left. Non-digits such as a decimal separator are copied
        /// in place, and the carry passes over them. For "12.5" with carpan 2: 5*2=10 gives 0 carry
        /// 1, the '.' is kept, 2*2+1=5, and 1*2=2, so the result is "25.0".
        /// </summary>
        private string Price_IntToString(string price, int carpan)
        {
            string result = price;
            string Sonuc = "";
            int tas = 0;
            for (int i = result.Length - 1; i > -1; i--)
            {
                Char c = result[i];
                if (Char.IsDigit(c))
                {
                    int sayi = int.Parse(c.ToString());
                    sayi = sayi * carpan + tas;
                    tas = sayi / 10;
                    sayi = sayi % 10;
                    Sonuc = sayi.ToString() + Sonuc;
                }
                else
                {
                    Sonuc = c + Sonuc;
                }
            }
            return Sonuc;
        }

        private void GameInApp_InAppPriceResult(object sender, InAppPriceResultArgs e)
        {
            // Dividing by one million turns a PriceResult of 2990000 into 2.99. The button text
            // uses the localized string, not this number.
            float appPrice = e.PriceResult / 1000000f; // converting to float.
            string appPriceString = e.LocalizedPriceResult;
            IsWaitingDialog = false;
            // Unhooking here means a second price result cannot build a second set of buttons.
            InApp.InAppPriceResult -= GameInApp_InAppPriceResult;
            LoadComponents(appPrice, appPriceString, e.CurrencyCode);
        }

        protected override void LoadContent()
        {
            // SpriteBatch must already be registered as a game service; GetService returns null
            // otherwise, and the later Begin calls would throw.
            SBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            // A 1x1 texture whose single pixel is set to -1 (all bits on), which is opaque white.
            Text2dPoint = XnaHelper.CreateTexture2d(GraphicsDevice, 1, 1);
            Text2dPoint.SetData<int>(new int[] { -1 });

            // Rectangles are worked out in layout units here and multiplied by PlatformSpec.Scale
            // further down, after the spinner setup.
            Rectf = CalcRectSize();
            // The inner rectangle is inset by Padding and narrowed by BorderThickness on both the
            // left and right. The top and bottom are inset by Padding only.
            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X + BorderThickness,
                                        Padding.Top + Rectf.Y,
                                        Rectf.Width - (Padding.Left + Padding.Right + BorderThickness * 2),
                                        Rectf.Height - (Padding.Top + Padding.Bottom));


            XnaHelper.LoadTexture(out Text2dWaitDialog, "Content/ComponentIcons/WaitDialog.png", true, false, false, false, true, false);
            // While the price loads, the spinner is one eighth of the real screen width and
            // centered on screen. WaitInAppManagerResult later moves and resizes it.
            WaitDialogScale = PlatformSpec.RealResolution.Width / 8f / Text2dWaitDialog.Width;
            WaitDialogPos = new Vector2(PlatformSpec.RealResolution.Width / 2f, PlatformSpec.RealResolution.Height / 2f);
            WaitDialogOrigin = new Vector2((float)Text2dWaitDialog.Width / 2, (float)Text2dWaitDialog.Height / 2);

            IsWaitingDialog = true;
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);
            // Targets use the scaled sizes truncated to int. Both backgrounds are drawn into them
            // once here and then blitted each frame in Draw.
            RT2dControl = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)Rectf.Width, (int)Rectf.Height);
            RT2dItemsBg = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)ItemsRectf.Width, (int)ItemsRectf.Height);

            Rectf_Location = Rectf.Location;

            ItemsRectf_Location = ItemsRectf.Location;

            // Both timers are created before any LoadComponents call, so Update and Unload can use
            // them on every path.
            WaitForRateTimer = new FloatAnimation();
            WaitForRateTimer.Finished += WaitForRateTimer_Finished;
            WaitPendingPurchaseTimer = new FloatAnimation();

            // Each background is drawn while its own target is set. The target is then reset to
            // null so later drawing goes to the back buffer.
            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            GraphicsDevice.SetRenderTarget(RT2dItemsBg);
            DrawItemsBg();
            GraphicsDevice.SetRenderTarget(null);

            // With a payment pending, the price request is skipped and the layout is built at once
            // with a zero price and empty strings. The price handler is unhooked so a late price
            // result cannot build it again. Otherwise GameInApp_InAppPriceResult builds the layout
            // when InAppPriceResult arrives.
            if (InApp.IsPaymentPending)
            {
                InApp.InAppPriceResult -= GameInApp_InAppPriceResult;
                LoadComponents(0, "", "");
            }
            else
            {
                InApp.GetProPrice();
            }

            base.LoadContent();
        }

        /// <summary>
        /// Returns the cached rectangle after the first call. The height adds up the rows
        /// LoadComponents places: close button, demo image, restore and buy buttons, plus a
        /// free-try row when PlatformSpec.FreeTry is set, each with its margins. The leading
        /// ItemsMargin is added to h and then removed as ItemsMargintmp. The panel is centered
        /// vertically on PlatformSpec.Resolution.Height.
        /// </summary>
        private Rectanglef CalcRectSize()
        {
            if (CalcRect != null)
            {
                return CalcRect.Value;
            }
#pragma warning disable CS0219
            float PanelHeight = PlatformSpec.PanelHeight,
#pragma warning restore CS0219
                  ItemsMargin = PlatformSpec.ItemsMargin,
                  BeforeAfterButtonSize = PlatformSpec.BeforeAfterButtonSize * 0.75f,
                  h = 0 + ItemsMargin;

            float ItemsMargintmp = h;
            float top_CloseButtonHeight = new Sizef(50, 18, PlatformSpec.AddFitScale).Height;
            h += top_CloseButtonHeight + ItemsMargin;

            // The image height comes from a fixed 90 by 122 ratio: 75*122/90 is about 101.7 layout
            // units, plus three margins.
            Sizef resimSize = new(90, 122);
            float demoImageheightRatio = resimSize.Height / resimSize.Width;
            h += 75 * demoImageheightRatio + ItemsMargin * 3;

            // One margin above, two button rows (restore and buy) at three quarters of
            // BeforeAfterButtonSize, and three margins below.
            h += ItemsMargin + BeforeAfterButtonSize * 2 + ItemsMargin * 3;

            if (PlatformSpec.FreeTry)
            {
                h += BeforeAfterButtonSize + ItemsMargin * 2;
            }

            float hTotal = h - ItemsMargintmp;

            CalcRect = new(Rectf.X, (float)PlatformSpec.Resolution.Height / 2 - hTotal / 2, Rectf.Width, hTotal);
            return CalcRect.Value;
        }

        /// <summary>
        /// Builds the children from top to bottom, tracking the running y position in h (layout
        /// units). Price data comes from the price handler, or is zero in the pending-payment case.
        /// Each child is initialized, given a DrawOrder and added to Game.Components, so the game
        /// updates and draws it on its own. At the end it scales the panel rectangles and either
        /// starts the open animation or schedules the pending-payment restore.
        /// </summary>
        private void LoadComponents(float appPrice, string appPriceString, string currencyCode)
        {
            // appFullPrice is the higher price handed to PromoComp next to appPrice. With appPrice
            // 2.99 and ratio 30: (int)(89.7/10)=8, so the full price is 8-1+0.99=7.99. With ratio
            // 100: (int)(299/10)=29, which is above 10 and is cut to 20, giving 19.99. If the
            // result is not above appPrice, as when appPrice is 0, it becomes appPrice*2.
            float fullpriceRatio = 30;
            // Check10xDiscount and CheckFiveStar each make one or two synchronous HEAD requests,
            // so LoadComponents waits on the network before any button exists.
            if (Check10xDiscount(currencyCode))
            {
                fullpriceRatio = 100;
            }
            int tmp = ((int)((appPrice * fullpriceRatio) / 10));
            if (tmp > 10)
            {
                tmp /= 10;
                tmp *= 10;
            }
            float appFullPrice = tmp - 1 + 0.99f;
            if (appFullPrice <= appPrice)
            {
                appFullPrice = appPrice * 2;
            }

            int showPromoComp = 1;
            IsTreeFree_5_StarRequired = CheckFiveStar(currencyCode);
            string tryFreeText = IsTreeFree_5_StarRequired ? Strings.GetString("TryFree")
                                                              : Strings.GetString("TryFreeNoStar");
            // Returns the cached unscaled rectangle, dropping the scaling applied in LoadContent,
            // so children are placed in layout units.
            Rectf = CalcRectSize();

            ItemsRectf = new Rectanglef(Padding.Left + Rectf.X + BorderThickness,
                                        Padding.Top + Rectf.Y,
                                        Rectf.Width - (Padding.Left + Padding.Right + BorderThickness * 2),
                                        Rectf.Height - (Padding.Top + Padding.Bottom));

            float PanelHeight = PlatformSpec.PanelHeight,
                  ItemsMargin = PlatformSpec.ItemsMargin,
                  lineheight = PlatformSpec.LineHeight,
                  BeforeAfterButtonSize = PlatformSpec.BeforeAfterButtonSize * 0.75f,
                  h = ItemsRectf.Y + ItemsMargin;

            // Without the five-star requirement, no free-try button is created, and the margins
            // between the remaining rows are widened 2.5 times.
            if (PlatformSpec.FreeTry && !IsTreeFree_5_StarRequired)
            {
                ItemsMargin = PlatformSpec.ItemsMargin * 2.5f;
            }


            Sizef topBtnSize = new(50, 18, PlatformSpec.AddFitScale);
            // The close button sits at the top-right corner of the inner panel, at a fixed 50 by
            // 18 size passed with PlatformSpec.AddFitScale.
            Rectanglef topBtnRectf = new(ItemsRectf.X + ItemsRectf.Width - topBtnSize.Width, h, topBtnSize.Width, topBtnSize.Height);

            // BtnClose_Clicked forwards SystemBackKeyPressed arguments when a click arrives with
            // them.
            BtnClose = new(Game, topBtnRectf, SwitchModes.None, null, null, ButtonContentModes.OnlyIconCenter, Strings.GetString("CloseButtonMessage"))
            {
                IsBackButton = true,
                CornerRadius = CornerRadius,

                BorderThickness = (1 * PlatformSpec.Scale),
                TextScaleHeightRatio = 0.65f,
                IconCenterIsCornerRadius = true,

                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = Color.Transparent,
                BorderColor = Color.Transparent,
                ThumbColor = Color.Transparent
            };
            BtnClose.Initialize();
            BtnClose.DrawOrder = 105;
            // ClearAllDelegatesOfTheEventHandler and BtnFreeTry_Clicked remove this subscription
            // again.
            Game.Components.Add(BtnClose);
            BtnClose.Clicked += BtnClose_Clicked;

            h += topBtnRectf.Height + ItemsMargin;

            // The image height follows the loaded texture's own aspect ratio at a width of 75
            // layout units, while the rectangle spans the full inner width.
            XnaHelper.LoadTexture(out Texture2D _demoImageT2D, "Content/ComponentIcons/UpgradePro.png", true, false, false, false, true, false);
            Sizef demoImagesize = new((float)_demoImageT2D.Width, (float)_demoImageT2D.Height);
            float demoImageheightRatio = demoImagesize.Height / demoImagesize.Width;
            Rectanglef demoImageRectf = new(ItemsRectf.X + 1, h, ItemsRectf.Width, 75 * demoImageheightRatio);
            ImageViewDemo = new UIImageView(Game, demoImageRectf, ref _demoImageT2D, ref _demoImageT2D)
            {
                IsAlwaysUseOrjScale = true,
                IsImageModified = false,
                IsInitWithFadeAnimation = true,

                BgColor = Color.Transparent,
                MinScaleMultiply = 1.0f,
                MaxScale = 1.0f,
                FadeAnimDuralation = 0.5f
            };
            // Unlike the buttons, the image view is added to Game.Components before Initialize is
            // called.
            Game.Components.Add(ImageViewDemo);
            ImageViewDemo.DrawOrder = 107;
            ImageViewDemo.Initialize();
            h += demoImageRectf.Height + ItemsMargin * 3;

            float scale = PlatformSpec.Scale;
            // itemsMarginWidth is used as the text height ratio for every row button;
            // rightIconMargin is 1.2 panel heights.
            float itemsMarginWidth = 0.5f;
            float rightIconHeight = 0.4f;
            float rightIconMargin = PanelHeight * 1.2f;

            Rectanglef placeholder = new(ItemsRectf.X, h, ItemsRectf.Width, BeforeAfterButtonSize);

            BtnRestorePreviosPurchase = new(Game, placeholder, SwitchModes.OnlySingleClick,
                                       "Content/ComponentIcons/RestorePurchases.png", null, ButtonContentModes.IconAndPlatformText,
                                       Strings.GetString("RestorePurchase"))
            {
                CornerRadius = 0,
                TextAlignment = TextAlignments.Left,

                BorderThickness = (1 * PlatformSpec.Scale),
                TextScaleHeightRatio = itemsMarginWidth,

                MaxIconWidthRatio = 0.75f,
                MaxIconHeightRatio = 0.75f,

                MaxRightIconHeightRatio = rightIconHeight,
                RightIconMargin = rightIconMargin,
                IconCenterIsCornerRadius = false,

                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            BtnRestorePreviosPurchase.Initialize();
            BtnRestorePreviosPurchase.DrawOrder = 108;
            Game.Components.Add(BtnRestorePreviosPurchase);
            BtnRestorePreviosPurchase.Clicked += BtnRestorePreviosPurchase_Clicked;
            // Each row moves h down by the button height plus the current margin, so the next row
            // stacks below it.
            h += BeforeAfterButtonSize + ItemsMargin;

            Rectanglef placeholder2 = new(ItemsRectf.X, h, ItemsRectf.Width, BeforeAfterButtonSize);
            // appPriceString is empty in the pending-payment case, leaving only the GetFull text.
            string buyBuString = Strings.GetString("GetFull") + " " + appPriceString;
            BtnBuyInApp = new(Game, placeholder2, SwitchModes.OnlySingleClick,
                                       "Content/ComponentIcons/proIcon.png", null, ButtonContentModes.IconAndPlatformText,
                                        buyBuString)
            {
                CornerRadius = 0,
                IsDrawPlatformText = true,
                TextAlignment = TextAlignments.Left,

                BorderThickness = (1 * PlatformSpec.Scale),
                TextScaleHeightRatio = itemsMarginWidth,

                MaxIconWidthRatio = 0.75f,
                MaxIconHeightRatio = 0.35f,

                MaxRightIconHeightRatio = rightIconHeight,
                RightIconMargin = rightIconMargin,
                IconCenterIsCornerRadius = false,

                BgColor = Color.Transparent,
                TextColor = PlatformSpec.UITextColor,
                ItemsBgColor = PlatformSpec.UIItemsBgColor,
                BorderColor = PlatformSpec.UIBorderColor,
                ThumbColor = PlatformSpec.UIThumbColor
            };
            BtnBuyInApp.Initialize();
            BtnBuyInApp.DrawOrder = 109;
            Game.Components.Add(BtnBuyInApp);
            BtnBuyInApp.Clicked += BtnBuyInApp_Clicked;
            h += BeforeAfterButtonSize + ItemsMargin;

            // showPromoComp is fixed at 1, so this row depends only on PlatformSpec.FreeTry and
            // the five-star result.
            if (showPromoComp > 0 && PlatformSpec.FreeTry && IsTreeFree_5_StarRequired)
            {
                Rectanglef placeholder3 = new(ItemsRectf.X, h, ItemsRectf.Width, BeforeAfterButtonSize);
                // Uses the same DrawOrder, 109, as the buy button.
                BtnFreeTry = new(Game, placeholder3, SwitchModes.OnlySingleClick,
                                           "Content/ComponentIcons/Rate.png", null, ButtonContentModes.IconAndPlatformText,
                                            tryFreeText)
                {
                    CornerRadius = 0,
                    TextAlignment = TextAlignments.Left,

                    BorderThickness = (1 * PlatformSpec.Scale),
                    TextScaleHeightRatio = itemsMarginWidth,

                    MaxIconWidthRatio = 0.75f,
                    MaxIconHeightRatio = 0.35f,

                    MaxRightIconHeightRatio = rightIconHeight,
                    RightIconMargin = rightIconMargin,
                    IconCenterIsCornerRadius = false,

                    BgColor = Color.Transparent,
                    TextColor = PlatformSpec.UITextColor,
                    ItemsBgColor = PlatformSpec.UIItemsBgColor,
                    BorderColor = PlatformSpec.UIBorderColor,
                    ThumbColor = PlatformSpec.UIThumbColor
                };
                BtnFreeTry.Initialize();
                BtnFreeTry.DrawOrder = 109;
                Game.Components.Add(BtnFreeTry);
                BtnFreeTry.Clicked += BtnFreeTry_Clicked;
                h += BeforeAfterButtonSize + ItemsMargin;
            }

            // PromoComp is created only with a positive price, so it never appears in the
            // pending-payment path. It spans the full screen width, three margins below the last
            // row, with zero height.
            if (showPromoComp > 0 && appPrice > 0)
            {
                Rectanglef placeholder3 = new(0, h + ItemsMargin * 3, PlatformSpec.Resolution.Width, 0);
                PromoComp = new(Game, placeholder3)
                {
                    AppPrice = appPrice,
                    AppFullPrice = appFullPrice,
                    AlignmentMode = AlignmentModes.Top,
                    CornerRadius = 0,

                    BorderThickness = (1 * PlatformSpec.Scale),

                    BgColor = Color.Transparent,
                    ItemsBgColor = PlatformSpec.UIItemsBgColor,
                    BorderColor = PlatformSpec.UIBorderColor,
                    FullText = "123456"

                };
                PromoComp.Initialize();
                PromoComp.DrawOrder = 110;
                Game.Components.Add(PromoComp);
            }

            // Children were placed in layout units; only now are the panel's own rectangles
            // converted to scaled units, as in LoadContent.
            Rectf = Rectf.Scale(PlatformSpec.Scale);
            ItemsRectf = ItemsRectf.Scale(PlatformSpec.Scale);

            // In the pending case, the image, restore, buy and close controls are hidden while the
            // spinner keeps turning, and after 0.4 s the timer runs the restore path. No open
            // animation starts in this branch, so Draw uses no animation matrix.
            if (InApp.IsPaymentPending)
            {
                ImageViewDemo.Visible = false;
                BtnRestorePreviosPurchase.Visible = false;
                BtnBuyInApp.Visible = false;
                BtnClose.Visible = false;
                WaitPendingPurchaseTimer.Finished += WaitPendingPurchaseTimer_Finished;
                WaitPendingPurchaseTimer.Init(0, 100, Linear.EaseNone, 0.4f, false, false, 0);
            }
            else
            {
                ComponentOpenAnimation();
            }

        }

        /// <summary>
        /// Tries the global five-star file first, and tries the file named with currencyCode only
        /// when that fails. A success status from either counts as true. Any failure, including no
        /// network, gives false.
        /// </summary>
        bool CheckFiveStar(string currencyCode)
        {
            string url5StarGlobal = "http://www.faceart-config.example/Ftgnc/FvStrGlblA.txt";
            string url5Star = "http://www.faceart-config.example/Ftgnc/FiveStarA_" + currencyCode + ".txt";

            bool result5star = IsValidUrl(url5StarGlobal);
            if (!result5star)
            {
                result5star = IsValidUrl(url5Star);
            }
            return result5star;
        }

        /// <summary>
        /// Same two-step lookup as CheckFiveStar, using the ten-times files. A true result switches
        /// the full-price ratio in LoadComponents from 30 to 100.
        /// </summary>
        bool Check10xDiscount(string currencyCode)
        {
            string url10xGlobal = "http://www.faceart-config.example/Ftgnc/Chk10xGlbA.txt";
            string url10x = "http://www.faceart-config.example/Ftgnc/Chk10xA_" + currencyCode + ".txt";

            bool result10xGlobal = IsValidUrl(url10xGlobal);
            if (!result10xGlobal)
            {
                result10xGlobal = IsValidUrl(url10x);
            }
            return result10xGlobal;
        }

        /// <summary>
        /// Sends a synchronous HEAD request through a new HttpClient on each call and reports
        /// whether the status is in the 200-299 range. Any exception, such as a malformed URL or a
        /// network error, is caught and reported as false, so callers treat an unreachable server
        /// like a missing file.
        /// </summary>
        public bool IsValidUrl(string url)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Head, url);
                    HttpResponseMessage response = httpClient.Send(request);
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Clears the pending flag before the restore path, so a later dialog requests the price
        /// instead of entering the pending branch again.
        /// </summary>
        void WaitPendingPurchaseTimer_Finished(object sender, EventArgs e)
        {
            InApp.IsPaymentPending = false;
            BtnRestorePreviosPurchase_Clicked(this, null);
        }

        /// <summary>
        /// Unlike LoadContent, the inner rectangle here is inset by Padding only, without
        /// BorderThickness, and Padding is subtracted from the already-scaled rectangle. The old
        /// render targets are disposed before new ones are made at the new sizes, and both
        /// backgrounds are redrawn. Child components keep their positions. Call it only after
        /// LoadContent, since it disposes the existing targets.
        /// </summary>
        public void ReSize(Rectanglef rectf)
        {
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

            Rectf_Location = Rectf.Location;
            ItemsRectf_Location = ItemsRectf.Location;

            GraphicsDevice.SetRenderTarget(RT2dControl);
            DrawBg();
            GraphicsDevice.SetRenderTarget(RT2dItemsBg);
            DrawItemsBg();
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Converts the scaled Rectf back to layout units; with Scale 2, an X of 300 returns 150.
        /// </summary>
        public Rectanglef GetRectf()
        {
            return new Rectanglef(Rectf.X / PlatformSpec.Scale,
                                       Rectf.Y / PlatformSpec.Scale,
                                       Rectf.Width / PlatformSpec.Scale,
                                       Rectf.Height / PlatformSpec.Scale);
        }

        /// <summary>
        /// Slides the panel and each child up from below the screen while scaling them from 0 to 1.
        /// Each starts offset by the screen height minus its own top, which puts that top at the
        /// bottom edge, and eases to no offset. BtnFreeTry is animated only when it was created.
        /// </summary>
        private void ComponentOpenAnimation()
        {
            AnimationFunction tFunc = Elastic.EaseOut,
                              sFunc = Elastic.EaseOut;

            SetMatrixAnimation(tFunc, sFunc, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), Vector2.Zero, Duralation, Delay);

            BtnClose.SetMatrixAnimation(tFunc, sFunc, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnClose.Rectf.Y), Vector2.Zero, Duralation, Delay);
            ImageViewDemo.SetMatrixAnimation(tFunc, sFunc, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - ImageViewDemo.Rectf.Y), Vector2.Zero, Duralation, Delay, false, false, false);
            BtnBuyInApp.SetMatrixAnimation(tFunc, sFunc, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnBuyInApp.Rectf.Y), Vector2.Zero, Duralation, Delay);
            BtnRestorePreviosPurchase.SetMatrixAnimation(tFunc, sFunc, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnRestorePreviosPurchase.Rectf.Y), Vector2.Zero, Duralation, Delay);
            if (BtnFreeTry != null)
            {
                BtnFreeTry.SetMatrixAnimation(tFunc, sFunc, 0, 1, new Vector2(0, PlatformSpec.RealResolution.Height - BtnFreeTry.Rectf.Y), Vector2.Zero, Duralation, Delay);
            }
        }

        /// <summary>
        /// With unloadComp true, the panel and all children, including the demo image, scale down
        /// and slide off the bottom in 0.3 s, and the panel unloads itself when done. With false,
        /// only the buttons and promo slide away while the panel and demo image stay; this is the
        /// state used while waiting for a purchase result.
        /// </summary>
        public void ComponentCloseAnimation(bool unloadComp)
        {
            float ComponentCloseDuralation = 0.3f;
            if (unloadComp)
            {
                AnimationFunction tFunc = Elastic.EaseOut,
                                    sFunc = Elastic.EaseIn;
                SetMatrixAnimation(tFunc, sFunc, 1, 0.9f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - Rectf.Y), ComponentCloseDuralation, Delay, true, true);
            }

            AnimationFunction tFunc2 = Elastic.EaseOut,
                              sFunc2 = Elastic.EaseIn;

            BtnClose.SetMatrixAnimation(tFunc2, sFunc2, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnClose.Rectf.Y), ComponentCloseDuralation, Delay, true, true);
            if (unloadComp)
            {
                ImageViewDemo.SetMatrixAnimation(tFunc2, sFunc2, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - ImageViewDemo.Rectf.Y), ComponentCloseDuralation, Delay, true, true, false);
            }
            BtnBuyInApp.SetMatrixAnimation(tFunc2, sFunc2, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnBuyInApp.Rectf.Y), ComponentCloseDuralation, Delay, true, true);
            BtnRestorePreviosPurchase.SetMatrixAnimation(tFunc2, sFunc2, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnRestorePreviosPurchase.Rectf.Y), ComponentCloseDuralation, Delay, true, true);
            if (BtnFreeTry != null)
            {
                BtnFreeTry.SetMatrixAnimation(tFunc2, sFunc2, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - BtnFreeTry.Rectf.Y), ComponentCloseDuralation, Delay, true, true);
            }
            if (PromoComp != null)
            {
                PromoComp.SetMatrixAnimation(tFunc2, sFunc2, 1, 0.8f, Vector2.Zero, new Vector2(0, PlatformSpec.RealResolution.Height - PromoComp.Rectf.Y), ComponentCloseDuralation, Delay, true, true);
            }
        }

        /// <summary>
        /// The first function argument drives the scale animation and the second drives the
        /// translation. Enabled and Visible are forced on so a hidden panel can play the animation.
        /// New animation objects replace any that are running.
        /// </summary>
        public void SetMatrixAnimation(AnimationFunction sAnimFunc, AnimationFunction tAnimFunc, float sFrom, float sTo, Vector2 tFrom, Vector2 tTo, float duralation, float delay, bool isHide = false, bool isDispose = false)
        {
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

        /// <summary>
        /// Runs while the translation animation is active. When the scale animation gives a nonzero
        /// value, the matrix moves the top-center of Rectf to the origin, scales there, moves back,
        /// then adds the translation, so the panel grows or shrinks about its top-center. Once the
        /// scale animation has finished, ScaleValue stays 0 and only the translation applies. When
        /// the translation ends, Draw stops using the matrix and the recorded hide or unload
        /// happens.
        /// </summary>
        private void ComponentAnimation(GameTime gameTime)
        {
            if (TransformAnimation.IsAnimation)
            {
                float ScaleValue = 0;
                if (ScaleAnimation.IsAnimation)
                {
                    ScaleValue = ScaleAnimation.Update(gameTime);
                }
                if (ScaleValue != 0)
                {
                    var transform = TransformAnimation.Update(gameTime);
                    MatrixComponentAnimation = Matrix.CreateTranslation(new Vector3(-(Rectf.X + (float)Rectf.Width / 2), -(float)Rectf.Y, 0)) *
                                               Matrix.CreateScale(new Vector3(ScaleValue, ScaleValue, 1)) *
                                               Matrix.CreateTranslation(new Vector3((float)Rectf.X + (float)Rectf.Width / 2, (float)Rectf.Y, 0)) *
                                               Matrix.CreateTranslation(new Vector3(transform.X, transform.Y, 0));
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

        /// <summary>
        /// The animation runs first so a disposing close animation can finish; everything after the
        /// IsDisposing check is then skipped.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (IsComponentAnimation)
            {
                ComponentAnimation(gameTime);
            }

            if (IsDisposing)
            {
                return;
            }

            if (WaitForRateTimer.IsAnimation)
            {
                WaitForRateTimer.Update(gameTime);
            }

            if (WaitPendingPurchaseTimer.IsAnimation)
            {
                WaitPendingPurchaseTimer.Update(gameTime);
            }

            // Touches are handled only on the first Update that sees a new
            // LoaddedEffects.TCollectionIndex; later Updates with the same index return here.
            if (TCollectionIndex != LoaddedEffects.TCollectionIndex)
            {
                TCollectionIndex = LoaddedEffects.TCollectionIndex;
            }
            else
            {
                return;
            }

            TCollection = LoaddedEffects.TCollection;
            // A touch that begins outside ItemsRectf is ignored unless a touch is already
            // captured, so taps on the dimmed area never reach base.Update.
            if (TCollection.Count == 0 || IsDontTouch ||
                (!IsTouchCaptured && !ItemsRectf.Contains(TCollection[0].Position)))
            {
                return;
            }
            TouchLoc = TCollection[0];
            PrevLoc = new();

            // A touch with no previous location is new and captures. A release counts only when
            // something was captured. Only the first touch in the collection is looked at.
            bool isNewTouch = !TouchLoc.TryGetPreviousLocation(out PrevLoc);
            bool isReleased = TouchLoc.State == TouchLocationState.Released && IsTouchCaptured;

            if (isNewTouch)
            {
                IsTouchCaptured = true;
            }

            if (isReleased)
            {
                IsTouchCaptured = false;
            }

            // base.Update runs only on frames that carry a touch relevant to the panel.
            base.Update(gameTime);
        }

        /// <summary>
        /// Removes each Closed subscriber through the invocation list, then unhooks the purchase
        /// result and all button clicks, so no later event reaches this instance. The price handler
        /// is not touched here; the price handler and LoadContent remove it.
        /// </summary>
        private void ClearAllDelegatesOfTheEventHandler()
        {
            if (Closed != null)
            {
                foreach (var d in Closed.GetInvocationList())
                {
                    Closed -= (EventHandler)d;
                }
            }
            InApp.InAppResult -= GameInApp_InAppResult;
            BtnBuyInApp.Clicked -= BtnBuyInApp_Clicked;
            BtnRestorePreviosPurchase.Clicked -= BtnRestorePreviosPurchase_Clicked;
            BtnClose.Clicked -= BtnClose_Clicked;
            if (BtnFreeTry != null)
            {
                BtnFreeTry.Clicked -= BtnFreeTry_Clicked;
            }
        }

        /// <summary>
        /// The closing animation starts before listeners run. If the click arrived with
        /// SystemBackKeyPressed arguments, listeners get a new SystemBackKeyPressed with the same
        /// IsForceExit, so they can tell a back-key close apart; otherwise they get plain
        /// EventArgs.
        /// </summary>
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            ComponentCloseAnimation(true);
            if (Closed != null)
            {
                var args = e as SystemBackKeyPressed;
                if (args != null)
                {
                    Closed(this, new SystemBackKeyPressed { IsForceExit = args.IsForceExit });
                }
                else
                {
                    Closed(this, new EventArgs());
                }
            }
            ClearAllDelegatesOfTheEventHandler();
        }

        /// <summary>
        /// Unhooks the purchase result and every click first, so repeated taps or a late result
        /// cannot start a second close. The rating dialog opens only when five stars are required,
        /// but the session is marked for free use either way. The timer then closes the dialog
        /// after 1.3 s with the rating dialog or 0.3 s without it.
        /// </summary>
        private void BtnFreeTry_Clicked(object sender, EventArgs e)
        {
            InApp.InAppResult -= GameInApp_InAppResult;
            BtnBuyInApp.Clicked -= BtnBuyInApp_Clicked;
            BtnRestorePreviosPurchase.Clicked -= BtnRestorePreviosPurchase_Clicked;
            BtnClose.Clicked -= BtnClose_Clicked;
            BtnFreeTry.Clicked -= BtnFreeTry_Clicked;
            if (IsTreeFree_5_StarRequired)
            {
                PlatformSpec.OpenRateDialog();
            }
            PlatformSpec.FreeTryForThisSession();
            WaitForRateTimer.Init(0, 100, Linear.EaseNone, IsTreeFree_5_StarRequired ? 1.3f : 0.3f, false, false, 0);
        }

        /// <summary>
        /// Raises Closed and then removes its subscribers so they run once; BtnFreeTry_Clicked
        /// already removed the other handlers.
        /// </summary>
        void WaitForRateTimer_Finished(object sender, EventArgs e)
        {
            ComponentCloseAnimation(true);
            if (Closed != null)
            {
                Closed(this, new EventArgs());
            }
            if (Closed != null)
            {
                foreach (var d in Closed.GetInvocationList())
                {
                    Closed -= (EventHandler)d;
                }
            }
        }

        /// <summary>
        /// The buttons slide away but the panel stays, a spinner appears, and the store call is
        /// made. The dialog closes only when InAppResult arrives.
        /// </summary>
        private void BtnBuyInApp_Clicked(object sender, EventArgs e)
        {
            ComponentCloseAnimation(false);
            WaitInAppManagerResult();
            InApp.PurchaseInApp();
        }

        private void BtnRestorePreviosPurchase_Clicked(object sender, EventArgs e)
        {
            ComponentCloseAnimation(false);
            WaitInAppManagerResult();
            InApp.RestoreInApp();
        }

        /// <summary>
        /// Moves the demo image down from 30 scaled units above its place back into it. Puts a
        /// spinner one BeforeAfterButtonSize wide, centered horizontally, two margins below the
        /// restore button's rectangle.
        /// </summary>
        private void WaitInAppManagerResult()
        {
            ImageViewDemo.SetMatrixAnimation(Elastic.EaseOut, Elastic.EaseOut,
                                             1, 1, new Vector2(0, (-30 * PlatformSpec.Scale)), Vector2.Zero,
                                                                 0.75f, Delay, false, false, true);

            var placeholder = BtnRestorePreviosPurchase.Rectf;
            IsWaitingDialog = true;
            WaitDialogScale = PlatformSpec.BeforeAfterButtonSize / Text2dWaitDialog.Width;
            WaitDialogPos = new Vector2(PlatformSpec.RealResolution.Width / 2f, placeholder.Y + placeholder.Height + PlatformSpec.ItemsMargin * 2);
        }

        /// <summary>
        /// Returns early while disabled, so a hidden panel draws nothing even if Visible is still
        /// true. Immediate mode draws in call order: outer background, inner panel, then the
        /// spinner on top, all under the animation matrix while an animation runs.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!Enabled)
            {
                return;
            }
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
            if (IsWaitingDialog)
            {
                // The spinner turns 0.15 radians per Draw call, so its speed follows the frame
                // rate.
                WaitDialogRotation += 0.15f;
                SBatch.Draw(Text2dWaitDialog, WaitDialogPos, null, Color.White, WaitDialogRotation, WaitDialogOrigin, WaitDialogScale, SpriteEffects.None, 0);
            }
            SBatch.End();
            base.Draw(gameTime);
        }

        private void DrawBg()
        {
            // Callers set RT2dControl as the target first, so this clear fills it with BgColor.
            GraphicsDevice.Clear(BgColor);

            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);
            SBatch.End();
        }

        private void DrawItemsBg()
        {
            // RT2dItemsBg is passed by ref with the inner size and styling; callers set it as the
            // render target before calling.
            XnaHelper.DrawItemsBg(ref RT2dItemsBg, ItemsRectf.Width, ItemsRectf.Height, CornerRadius, BorderThickness, ItemsBgColor, BorderColor);
        }

        /// <summary>
        /// Unload ends with base.Dispose(), which in XNA and MonoGame reaches this override with
        /// disposing true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Render targets and textures are released in Unload, not here.
        /// </summary>
        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// Reached when a disposing animation ends. Removes the panel from Game.Components so it is
        /// no longer updated or drawn. Releases its animations, unhooks and releases both timers,
        /// disposes its render targets and textures, then disposes the component. LoadContent must
        /// have run first, since the targets, the point texture and the timers are used without
        /// null checks.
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

            WaitForRateTimer.Finished -= WaitForRateTimer_Finished;
            WaitForRateTimer.Unload();

            WaitPendingPurchaseTimer.Finished -= WaitPendingPurchaseTimer_Finished;
            WaitPendingPurchaseTimer.Unload();
            RT2dControl.Dispose();
            RT2dControl = null;
            RT2dItemsBg.Dispose();
            RT2dItemsBg = null;
            Text2dPoint.Dispose();
            Text2dPoint = null;
            if (Text2dWaitDialog != null)
            {
                Text2dWaitDialog.Dispose();
                Text2dWaitDialog = null;
            }

            base.Dispose();
        }
        /// <summary>
        /// Hiding through ComponentAnimation or Unload changes Visible and arrives here; this
        /// override only passes it on to the base class.
        /// </summary>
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
