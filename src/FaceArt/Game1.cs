/*
 * Runs the game loop that hosts every screen of the photo editor and routes the user between them,
 * while also handling the Google Play-style in-app purchase flow. Startup builds shared textures
 * and fixed components in LoadContent, then either the load animation's Finished event
 * (StartWithMenu) or an "open with" image event picks the first screen. Each screen is a component
 * whose events land back here, where the handler unsubscribes from the old component and adds the
 * next one. The current and original images live both in the Text2DSource/Text2DOrj fields and in
 * LoaddedEffects, and every image change updates both. Message boxes and platform image selections
 * arrive as events but are only acted on inside Update, so UI components are created on the game
 * loop. Purchase, restore and price queries are async void methods that report back only through
 * the InAppResult and InAppPriceResult events.
 */
using System;
using System.Collections.Generic;
using Plugin.InAppBilling;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SharedClasses;
using System.IO;
using XnaUI;

namespace FaceArt
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
       #region Declerations"
        /// <summary>
        /// Created in the constructor; its PreparingDeviceSettings handler forces the back buffer
        /// to preserve its contents.
        /// </summary>
        GraphicsDeviceManager Graphics;
        SpriteBatch SBatch;
        /// <summary>
        /// Current working image, always assigned together with LoaddedEffects.Text2DResult and
        /// passed by ref into MainComp and MainMenuComp.
        /// </summary>
        public Texture2D Text2DSource;
        /// <summary>
        /// Untouched copy of the opened image, mirrored in LoaddedEffects.Text2DOrj; it is rebuilt
        /// on crop and is the base for session file 0.
        /// </summary>
        public Texture2D Text2DOrj;
        /// <summary>
        /// Set while a touch macro is running, which makes Update return before it polls the touch
        /// panel.
        /// </summary>
        static bool IsDontDetectTouch=false;
        /// <summary>
        /// Is any image oppenned to process?
        /// </summary>
        static private bool _isImageOppenned = false;
        /// <summary>
        /// Static, so the open state outlives any single component and is copied into each new
        /// MainComp or MainMenuComp when it is created.
        /// </summary>
        static public bool IsImageOppenned
        {
            get { return _isImageOppenned;}
            set { _isImageOppenned = value;}
        }

        /// <summary>
        /// Is current image modified by process?
        /// </summary>
        static bool _isImageModified = false;
        /// <summary>
        /// Once true it stays true through function-menu round trips; only a new image, a closed
        /// image or a restored session clears or sets it.
        /// </summary>
        static public bool IsImageModified
        {
            get { return _isImageModified;}
            set { _isImageModified = value;}
        }

        /// <summary>
        /// Logical layout size from PlatformSpec.Resolution, as opposed to the physical back buffer
        /// size taken from RealResolution.
        /// </summary>
        float Width;
        float Height;
        /// <summary>
        /// Offer tokens stay null until GetProPrice finds the matching offer and are then passed to
        /// PurchaseAsync; nothing in this class sets them back to null.
        /// </summary>
        string OneYearTrialToken;
        string OneYearBaseToken;
        string MonthlyBaseToken;
        string BigDiscountToken;
        /// <summary>
        /// Set when a purchase is pending or could not be acknowledged; nothing in this class
        /// resets it.
        /// </summary>
        public bool IsPaymentPending = false;       //Is payment is pending for verify

        #region for Load
        /// <summary>
        /// Toggled by the Activated and Deactivated handlers below.
        /// </summary>
        bool IsCaptureTouch = false;
        /// <summary>
        /// Its Finished event is hooked only on a normal start and then calls Loaded, which builds
        /// the first screen.
        /// </summary>
        XNAAnimation.FloatAnimation FAnimationForLoad;
        /// <summary>
        /// Only unloaded here when an image arrives, and only if it was ever set.
        /// </summary>
        UIText textViewGpuInfo;
        #endregion
        #endregion

        #region NewImageShowMessage
        /// <summary>
        /// Set when an image event must be replayed from Update; ImageSelectedEArgs holds that
        /// event's arguments until then.
        /// </summary>
        bool IsImageSelected = false;
        ImageSelectedEventArgs ImageSelectedEArgs;
        /// <summary>
        /// The one message box on screen, or null when none is showing.
        /// </summary>
        UIMessageBox MessageBox;
        /// <summary>
        /// CurrentMessage is the message on screen; LastMessage holds at most one different message
        /// to show after it, and a newer one overwrites it.
        /// </summary>
        ShowMessageEventArgs CurrentMessage;
        ShowMessageEventArgs LastMessage;
        /// <summary>
        /// Latest message raised by the platform; ShowMessageBox reads it on the next Update.
        /// </summary>
        ShowMessageEventArgs ShowMessageEventArg;
        bool IsShowMessage=false;
        /// <summary>
        /// True from box creation until its Finished event, so only one box exists at a time.
        /// </summary>
        bool IsMessageDialogShowing = false;
        #endregion

        #region Comps
        /// <summary>
        /// Each screen field is replaced whenever the user navigates; older instances are not
        /// tracked here once a new one is assigned.
        /// </summary>
        MainMenuComp MainMenuComp;
        MainComp mainComp;
        FunctionsMenuComp fnctionsMenuComp;
        ShareResultComp shareResultComp;
        /// <summary>
        /// Set by outside code; the next Draw clears it and applies the main activity's pending
        /// result.
        /// </summary>
        public bool IsActivityResult = false;
        /// <summary>
        /// Set when the app is launched to open an image; LoadContent then skips the load animation
        /// and Platform_ImageSelected builds the first screen.
        /// </summary>
        public bool IsGameBeginStartWith = false;
        #endregion

        //---------InAppPurchases-------
        public event EventHandler<List<InAppPriceResultArgs>> InAppPriceResult; 
        /// <summary>
        /// Looks up the one-time and subscription products and always reports back through
        /// InAppPriceResult, with nulls for anything not found. Because the method is async void,
        /// callers cannot await it and must listen for the event.
        /// </summary>
        public async void GetProPrice()
        {
            InAppPriceResultArgs oneTimePermanentinfo = null;
            InAppPriceResultArgs monthlySubInfo = null;
            InAppPriceResultArgs yerlySubInfo = null;
            // Same billing instance is connected, queried and disconnected within this call.
            IInAppBilling billing = CrossInAppBilling.Current;

            //CHEKCH INTERNET CONNECTION
            if (!PlatformSpec.InternetConnectionAvailable())
            {
                //NO NETWORK
                FireInAppPriceResult(oneTimePermanentinfo, monthlySubInfo, yerlySubInfo);
                return;
            }

            // Every exit from this block, including the early returns, runs the finally block
            // below, so the connection is closed and the price event is raised exactly once.
            try
            {
                // Returning here still goes through finally, so listeners get a list whose three
                // entries are null.
                if (!await billing.ConnectAsync(true))
                {
                    //We are offline or can't connect, don't try to purchase
                    return;
                }

                //CHECK OneTimePermanent 
                var permanentResult = await billing.GetProductInfoAsync(ItemType.InAppPurchase, new[] { "fotogenicpro" });
                var InAppPermanentItems = permanentResult;

                // Both subscriptions are fetched in one request; the offer tokens they carry are
                // collected below.
                var subResult = await billing.GetProductInfoAsync(ItemType.Subscription, new[] { "fotogenic_monthly", "fotogenic_yearly" });

                // Drops a null result from either request and flattens the rest into one sequence
                // of products.
                var allInAppItems = new[] { InAppPermanentItems, subResult }.Where(x => x != null).SelectMany(x => x);

                //Retrieve Prices
                if (allInAppItems != null && allInAppItems.Count() > 0)
                {
                    // Product ids are matched with Contains, so the checks run in the order
                    // permanent, monthly, yearly and the first match wins.
                    foreach (var p in allInAppItems)
                    {
                        if (p.ProductId.Contains("fotogenicpro"))
                        {
                            // Price arrives in micros, so for example 4990000 micros divided by
                            // one million gives 4.99.
                            oneTimePermanentinfo = new InAppPriceResultArgs()
                            {
                                PriceResult = p.MicrosPrice / 1000000f,
                                LocalizedPriceResult = p.LocalizedPrice,
                                CurrencyCode = p.CurrencyCode,
                                InAppPurchaseType = InAppPurchaseTypes.OneTimePermanent
                            };
                        }
                        else if (p.ProductId.Contains("fotogenic_monthly"))
                        {
                            monthlySubInfo = new InAppPriceResultArgs()
                            {
                                PriceResult = p.MicrosPrice / 1000000f,
                                LocalizedPriceResult = p.LocalizedPrice,
                                CurrencyCode = p.CurrencyCode,
                                InAppPurchaseType = InAppPurchaseTypes.Monthly
                            };

                            //Add offers
                            if (p.AndroidExtras.SubscriptionOfferDetails != null)
                            {
                                // Offers without an OfferId are the plain base plan, while a named
                                // offer on the same base plan is a special deal; each match stores
                                // its token.
                                foreach (var offer in p.AndroidExtras.SubscriptionOfferDetails)
                                {
                                    // A base plan with no offer id yields the default token used
                                    // by monthly purchases.
                                    if (offer.BasePlanId == "monthly-base" && offer.OfferId == null)
                                    {
                                        MonthlyBaseToken = offer.OfferToken;
                                    }
                                    // Only stores the token; IsBigDiscountAvailable reports
                                    // whether it was found.
                                    if (offer.BasePlanId == "monthly-base" && offer.OfferId == "bigdiscountavailable")
                                    {
                                        BigDiscountToken = offer.OfferToken;
                                    }
                                }
                            }
                        }
                        //Yearly
                        else if (p.ProductId.Contains("fotogenic_yearly"))
                        {
                            yerlySubInfo = new InAppPriceResultArgs()
                            {
                                PriceResult = p.MicrosPrice / 1000000f,
                                LocalizedPriceResult = p.LocalizedPrice,
                                CurrencyCode = p.CurrencyCode,
                                InAppPurchaseType = InAppPurchaseTypes.Yearly
                            };

                            //Add offers
                            if (p.AndroidExtras.SubscriptionOfferDetails != null)
                            {
                                foreach (var offer in p.AndroidExtras.SubscriptionOfferDetails)
                                {
                                    // The trial token, when present, is preferred over the base
                                    // token by PurchaseInApp for yearly purchases.
                                    if (offer.BasePlanId == "yearly-base" && offer.OfferId == null)
                                    {
                                        OneYearBaseToken = offer.OfferToken;
                                    }
                                    if (offer.BasePlanId == "yearly-base" && offer.OfferId == "yearly-freetrial")
                                    {
                                        OneYearTrialToken = offer.OfferToken;
                                    }
                                }
                            }
                        }
                    }
                }
                // The event is raised from the finally block, not here.
                return;
            }
            catch (Exception )
            {
            }
            finally
            {
                // Exceptions are swallowed by the empty catch, so after any failure the event
                // still carries whatever prices were read before it.
                await billing.DisconnectAsync();
                FireInAppPriceResult(oneTimePermanentinfo, monthlySubInfo, yerlySubInfo);
            }
            return;
        }
        /// <summary>
        /// True only after a successful price query has seen the yearly trial offer.
        /// </summary>
        public bool IsYearlySubTrialAvailable()
        {
            return OneYearTrialToken != null;
        }
        public bool IsBigDiscountAvailable()
        {
            return BigDiscountToken != null;
        }
        /// <summary>
        /// The list always has three entries in the order one-time, monthly, yearly, and any of
        /// them may be null.
        /// </summary>
        private void FireInAppPriceResult(InAppPriceResultArgs oneTimePermanentinfo, InAppPriceResultArgs monthlySubInfo, InAppPriceResultArgs yerlySubInfo)
        {
            if (InAppPriceResult != null)
            {
                InAppPriceResult(this, new List<InAppPriceResultArgs>() { oneTimePermanentinfo, monthlySubInfo, yerlySubInfo });
            }
            return;
        }
        /// <summary>
        /// Raised once per finished purchase or restore; IsReloadRequired tells listeners whether
        /// entitlements changed.
        /// </summary>
        public event EventHandler<InAppResultArgs> InAppResult;
        /// <summary>
        /// Buys the chosen product and records the entitlement, falling back to a restore-style
        /// scan when the store says the item is already owned. The outcome goes out through
        /// InAppResult.
        /// </summary>
        public async void PurchaseInApp(InAppPurchaseTypes inAppPurchaseType)
        {
            IInAppBilling billing = CrossInAppBilling.Current;
            // Stays false unless an acknowledged purchase is processed, so listeners reload only
            // when an entitlement was granted.
            bool isReloadRequired = false;

            //CHEKCH INTERNET CONNECTION
            if (!PlatformSpec.InternetConnectionAvailable())
            {
                //NO NETWORK
                PlatformSpec.ShowMessageNative(Strings.GetString("NetworkNotAvailable"), Strings.GetString("CheckNetwork"), this.Services);
                FireInAppResult(isReloadRequired);
                return;
            }

            // The finally block disconnects and raises InAppResult after the try or either catch,
            // so the awaits inside the AlreadyOwned handler still run on an open connection.
            try
            {
                if (!await billing.ConnectAsync(true))
                {
                    //We are offline or can't connect, don't try to purchase
                    PlatformSpec.ShowMessageNative(Strings.GetString("Error"), "Can't connect", Services);
                    FireInAppResult(isReloadRequired);
                    return;
                }

                // Remains null if the type matches none of the three cases, and the result then
                // only reaches the finally block.
                InAppBillingPurchase p = null;
                
                switch(inAppPurchaseType)
                {
                    case InAppPurchaseTypes.Yearly:
                        // Uses the trial offer when GetProPrice found one, otherwise the base
                        // plan; both tokens are null if prices were never fetched.
                        p = await billing.PurchaseAsync("fotogenic_yearly", ItemType.Subscription, null, null, OneYearTrialToken != null ? OneYearTrialToken: OneYearBaseToken);
                        break;

                    case InAppPurchaseTypes.Monthly:
                        p = await billing.PurchaseAsync("fotogenic_monthly", ItemType.Subscription, null, null, MonthlyBaseToken);
                        break;                

                    case InAppPurchaseTypes.OneTimePermanent:
                        // One-time products are bought without an offer token.
                        p = await billing.PurchaseAsync("fotogenicpro", ItemType.InAppPurchase);
                        break;
                }
                // Both startup flags are cleared before the state is checked, for any non-null
                // purchase.
                if(p != null)
                {
                    PlatformSpec.IsPurchaseDateOld_than_3days = false;
                    PlatformSpec.IsDontCheckPurchasesAtStartup = false;
                    if (p.State == PurchaseState.Purchased)
                    {
                        // A null IsAcknowledged is treated as not acknowledged, so the purchase is
                        // finalized below.
                        bool isAcknowledged = (p.IsAcknowledged == null) ? false : (bool)p.IsAcknowledged;
                        if (!isAcknowledged)
                        {
                            // Only one transaction id is passed, so IsAcknowledged reads the
                            // single answer for it.
                            var result = await CrossInAppBilling.Current.FinalizePurchaseAsync(new[] { p.TransactionIdentifier });
                            isAcknowledged = IsAcknowledged(result);
                        }
                        // Entitlement is granted only after acknowledgement; otherwise the
                        // purchase is treated as pending.
                        if (isAcknowledged)
                        {
                            //verified, give content / enable features right away
                            ProcessANewPurchase(inAppPurchaseType);
                            isReloadRequired = true;
                        }
                        else
                        {
                            //payment pending for verify
                            IsPaymentPending = true;
                        }
                       
                    }
                    else if (p.State == PurchaseState.PaymentPending)
                    {
                        // Pending payments grant nothing yet and leave isReloadRequired false.
                        PlatformSpec.ShowMessageNative("", Strings.GetString("PaymentPending"), Services);
                        IsPaymentPending = true;
                    }

                }
                return;
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                // An already-owned error re-reads every purchase of both types and applies each
                // acknowledged one, just like RestoreInApp.
                if (purchaseEx.PurchaseError == PurchaseError.AlreadyOwned)
                {
                    // These calls run inside the catch block before finally disconnects.
                    var purchasedPermanentItems = await billing.GetPurchasesAsync(ItemType.InAppPurchase);
                    var purchasedresult = await billing.GetPurchasesAsync(ItemType.Subscription);

                    var allPurchasedItems = new[] { purchasedPermanentItems, purchasedresult }.Where(x => x != null).SelectMany(x => x);
                    DateTime? expirationDate = null;
                    bool isSubscriptionFound = false;
                    // The 3-day flag can be set here but is not cleared first in this path; it was
                    // cleared above only when PurchaseAsync returned a purchase.
                    if (allPurchasedItems != null && allPurchasedItems.Count() > 0)
                    {
                        foreach (var purchase in allPurchasedItems)
                        {
                            if (purchase.State == PurchaseState.Purchased)
                            {
                                bool isAcknowledged = (purchase.IsAcknowledged == null) ? false : (bool)purchase.IsAcknowledged;
                                if (!isAcknowledged)
                                {
                                    var result = await CrossInAppBilling.Current.FinalizePurchaseAsync(new[] { purchase.TransactionIdentifier });
                                    isAcknowledged = IsAcknowledged(result);
                                }
                                if (isAcknowledged)
                                {
                                    //verified, give content / enable features right away
                                    if (purchase.ProductId.Contains("fotogenicpro"))
                                    {
                                        PlatformSpec.IsProPermanent = true;
                                    }
                                    else //subscription
                                    {
                                        isSubscriptionFound = true;
                                        // Subscriptions fold into one running expiry date, so the
                                        // latest transaction wins; see AdjustExpirationDate.
                                        expirationDate = AdjustExpirationDate(purchase, expirationDate);
                                    }

                                    // For example, a transaction 5 days ago plus 3 days lands 2
                                    // days in the past, so the flag is set.
                                    if (purchase.TransactionDateUtc.AddDays(3) < DateTime.UtcNow)
                                    {
                                        PlatformSpec.IsPurchaseDateOld_than_3days = true;
                                    }
                                    isReloadRequired = true;
                                }
                            }
                            else if (purchase.State == PurchaseState.PaymentPending)
                            {
                                PlatformSpec.ShowMessageNative("", Strings.GetString("PaymentPending"), Services);
                                IsPaymentPending = true;
                            }
                        }
                        // isSubscriptionFound is only set right after expirationDate is assigned,
                        // so the cast below cannot see a null.
                        if (isSubscriptionFound)
                        {
                            PlatformSpec.UpdateSubscriptionDate((DateTime)expirationDate, true);
                        }
                    }
                }
                else
                {
                    // Other errors show a short message; cancellation and general errors stay
                    // silent through ShowError's default case.
                    ShowError(purchaseEx.PurchaseError);
                    isReloadRequired = false;
                }
            }
            catch (Exception ex)
            {
                // Any non-billing exception shows its own message text and grants nothing.
                isReloadRequired = false;
                PlatformSpec.ShowMessageNative(Strings.GetString("GeneralError"), ex.Message, Services);
            }
            finally
            {
                // Runs after the try or whichever catch ran, closing the connection and reporting
                // the result.
                await billing.DisconnectAsync();
                FireInAppResult(isReloadRequired);
            }
            return;
        }
        /// <summary>
        /// Records the entitlement for a freshly acknowledged purchase and thanks the user;
        /// restored purchases skip this and set PlatformSpec state directly.
        /// </summary>
        private void ProcessANewPurchase(InAppPurchaseTypes inAppPurchaseType)
        {
            switch (inAppPurchaseType)
            {
                case InAppPurchaseTypes.Yearly:
                    PlatformSpec.AddYearlySubscription();
                    break;

                case InAppPurchaseTypes.Monthly:
                    PlatformSpec.AddMonthlySubscription();
                    break;

                case InAppPurchaseTypes.OneTimePermanent:
                    PlatformSpec.IsProPermanent = true;
                    break;
            }

            // Shown for every purchase type, after the matching entitlement has been stored.
            PlatformSpec.ShowMessageDialog(Strings.GetString("PurchaseSuccessful"), Strings.GetString("Thanks"), 2);
            return;
        }
        /// <summary>
        /// Reads all owned products of both types, acknowledges any that need it, and rebuilds the
        /// permanent flag and the subscription expiry from them. It reports through InAppResult
        /// like PurchaseInApp.
        /// </summary>
        public async void RestoreInApp()
        {
            IInAppBilling billing = CrossInAppBilling.Current;
            bool isReloadRequired = false;

            //CHEKCH INTERNET CONNECTION
            if (!PlatformSpec.InternetConnectionAvailable())
            {
                //NO NETWORK
                PlatformSpec.ShowMessageNative(Strings.GetString("NetworkNotAvailable"), Strings.GetString("CheckNetwork"), this.Services);
                FireInAppResult(isReloadRequired);
                return;
            }

            try
            {
                if (!await billing.ConnectAsync(true))
                {
                    //We are offline or can't connect, don't try to restore 
                    PlatformSpec.ShowMessageNative(Strings.GetString("Error"), "Can't connect", Services);
                    FireInAppResult(isReloadRequired);
                    return;
                }

                // Permanent items and subscriptions are fetched separately and merged; a null
                // result from either is skipped.
                var purchasedPermanentItems = await billing.GetPurchasesAsync(ItemType.InAppPurchase);
                var purchasedresult = await billing.GetPurchasesAsync(ItemType.Subscription);

                var allPurchasedItems = new[] { purchasedPermanentItems, purchasedresult }.Where(x => x != null).SelectMany(x => x);
                DateTime? expirationDate = null;
                bool isSubscriptionFound = false;
                // The startup flags are reset only when the store returned at least one purchase,
                // so an empty restore leaves them as they were.
                if (allPurchasedItems != null && allPurchasedItems.Count() > 0)
                {
                    // Cleared first so that the checks below set it only if some acknowledged
                    // purchase is older than three days.
                    PlatformSpec.IsPurchaseDateOld_than_3days = false;
                    PlatformSpec.IsDontCheckPurchasesAtStartup = false;
                    foreach (var purchase in allPurchasedItems)
                    {
                        if (purchase.State == PurchaseState.Purchased)
                        {
                            bool isAcknowledged = (purchase.IsAcknowledged == null) ? false : (bool)purchase.IsAcknowledged;
                            if(!isAcknowledged)
                            {
                                var result = await CrossInAppBilling.Current.FinalizePurchaseAsync(new[] { purchase.TransactionIdentifier });
                                isAcknowledged = IsAcknowledged(result);
                            }
                            if (isAcknowledged)
                            {
                                //purchase acknowledged
                                if (purchase.ProductId.Contains("fotogenicpro"))
                                {
                                    PlatformSpec.IsProPermanent = true;
                                }
                                else //subscription
                                {
                                    isSubscriptionFound = true;
                                    expirationDate = AdjustExpirationDate(purchase, expirationDate);
                                }

                                if (purchase.TransactionDateUtc.AddDays(3) < DateTime.UtcNow)
                                {
                                    PlatformSpec.IsPurchaseDateOld_than_3days = true;
                                }
                                // A single acknowledged purchase is enough to ask listeners to
                                // reload.
                                isReloadRequired = true;
                            }
                            else //payment pending
                            {
                                // A purchased item that still cannot be acknowledged is counted as
                                // pending, without a message.
                                IsPaymentPending = true;
                            }
                        }
                        else if (purchase.State == PurchaseState.PaymentPending)
                        {
                            PlatformSpec.ShowMessageNative("", Strings.GetString("PaymentPending"), Services);
                            IsPaymentPending = true;
                        }
                    }
                    // The expiry passed here is the latest transaction date rolled forward past
                    // now, plus the extra days.
                    if (isSubscriptionFound)
                    {
                        PlatformSpec.UpdateSubscriptionDate((DateTime)expirationDate, true);
                    }
                }
                // InAppResult is still raised by the finally block after this return.
                return;
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                // Billing errors during restore go through ShowError, where cancellation stays
                // silent.
                isReloadRequired = false;
                ShowError(purchaseEx.PurchaseError);
                return;
            }
            catch (Exception ex)
            {
                isReloadRequired = false;
                PlatformSpec.ShowMessageNative(Strings.GetString("Error"), ex.Message, Services);
                return;
            }
            finally
            {
                // Every path through this method, including the early error returns, ends here.
                await billing.DisconnectAsync();
                FireInAppResult(isReloadRequired);
            }
        }
        /// <summary>
        /// Reads the acknowledgement flag from FinalizePurchaseAsync's (id, success) pairs; callers
        /// here always pass a single id, so the first pair is the answer. Null or empty results
        /// count as not acknowledged.
        /// </summary>
        private bool IsAcknowledged(IEnumerable<(string, bool)> acknowledgedList)
        {
            bool isAck = false;

            if (acknowledgedList != null && acknowledgedList.Count() > 0)
            {
                // FirstOrDefault cannot return the default tuple here because the count check
                // above ensures at least one element.
                isAck = acknowledgedList.FirstOrDefault().Item2;
            }
            return isAck;
        }
        /// <summary>
        /// Combines one purchase into a running expiry: start from the later of the running value
        /// and this transaction's date, roll forward by whole subscription periods until past now,
        /// then add the extra days. Example with a 30-day monthly period and a transaction 100 days
        /// ago: 70, 40 and 10 days ago, then 20 days ahead, plus the extra days.
        /// </summary>
        private DateTime? AdjustExpirationDate(InAppBillingPurchase purchase, DateTime? expirationDate)
        {
            // A null running value takes this transaction's date; a newer transaction replaces an
            // older running date.
            if (expirationDate == null || purchase.TransactionDateUtc > expirationDate)
            {
                expirationDate = purchase.TransactionDateUtc;
            }

            //Add to purchase date
            if (purchase.ProductId.Contains("fotogenic_monthly"))
            {
                // The loop needs a positive duration to end; a running value already past now from
                // an earlier purchase is not extended again.
                while (expirationDate < DateTime.UtcNow)
                {
                    expirationDate = ((DateTime)expirationDate).Add(PlatformSpec.MonthlySubscriptionDuralation);
                }
            }
            else if(purchase.ProductId.Contains("fotogenic_yearly"))
            {
                while (expirationDate < DateTime.UtcNow)
                {
                    expirationDate = ((DateTime)expirationDate).Add(PlatformSpec.YearlySubscriptionDuralation);
                }
            }
            // Added once per call, so a product id matching neither plan still gets the extra days
            // on top of its transaction date.
            expirationDate = ((DateTime)expirationDate).Add(PlatformSpec.ExtraDaysDuralation);

            // The caller feeds this result back in for the next purchase, so the extra days from
            // an earlier purchase carry forward unless a newer transaction date replaces the
            // value.
            return expirationDate;
        }
        /// <summary>
        /// Raises InAppResult only when someone has subscribed; with no listener the result is
        /// dropped.
        /// </summary>
        private void FireInAppResult(bool isReloadRequired)
        {
            if (InAppResult != null)
            {
                InAppResult(this, new InAppResultArgs()
                {
                    IsReloadRequired = isReloadRequired,
                });
            }
            return;
        }
        /// <summary>
        /// Maps billing errors to a localized title plus a fixed English message; only the listed
        /// errors show anything.
        /// </summary>
        private void ShowError(PurchaseError purchaseError)
        {
            switch (purchaseError)
            {
                case PurchaseError.BillingUnavailable:
                    PlatformSpec.ShowMessageNative(Strings.GetString("Error"), "Billing Unavailable", Services);
                    break;
                case PurchaseError.DeveloperError:
                    PlatformSpec.ShowMessageNative(Strings.GetString("Error"), "Developer Error", Services);
                    break;
                case PurchaseError.ItemUnavailable:
                    PlatformSpec.ShowMessageNative(Strings.GetString("Error"), "Item Unavailable", Services);
                    break;
                case PurchaseError.ServiceUnavailable:
                    PlatformSpec.ShowMessageNative(Strings.GetString("Error"), "Service Unavailable", Services);
                    break;
                case PurchaseError.AppStoreUnavailable:
                    PlatformSpec.ShowMessageNative(Strings.GetString("Error"), "AppStore Unavailable", Services);
                    break;
                case PurchaseError.PaymentNotAllowed:
                    PlatformSpec.ShowMessageNative(Strings.GetString("Error"), "Payment Not Allowed", Services);
                    break;
                case PurchaseError.PaymentInvalid:
                    PlatformSpec.ShowMessageNative(Strings.GetString("Error"), "Payment Invalid", Services);
                    break;
                case PurchaseError.InvalidProduct:
                    PlatformSpec.ShowMessageNative(Strings.GetString("Error"), "Invalid Product", Services);
                    break;
                case PurchaseError.ProductRequestFailed:
                    PlatformSpec.ShowMessageNative(Strings.GetString("Error"), "Product Request Failed", Services);
                    break;
                case PurchaseError.RestoreFailed:
                    PlatformSpec.ShowMessageNative(Strings.GetString("Error"), "Restore Failed", Services);
                    break;
                // General errors and cancellations fall through to the default case and show
                // nothing.
                case PurchaseError.GeneralError:
                case PurchaseError.UserCancelled:
                default:
                    break;
            }
        }
        //^^^^^^^^^Purchases------------
        void Graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            // Keeps back buffer contents when render targets are switched, which ImageCropped
            // relies on when it draws into its own target and then switches back to the screen.
            e.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PreserveContents;
        }
        /// <summary>
        /// Touch capture is off while the game is not the active window.
        /// </summary>
        void Game1_Deactivated(object sender, System.EventArgs e)
        {
            IsCaptureTouch = false;
        }
        /// <summary>
        /// Touch capture resumes when the game becomes active again.
        /// </summary>
        void Game1_Activated(object sender, System.EventArgs e)
        {
            IsCaptureTouch = true;
        }
        /// <summary>
        /// Sets up a full-screen portrait device sized to the physical resolution, running at a
        /// fixed 60 updates per second.
        /// </summary>
        public Game1()
        {
            Graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            // Layout uses the logical Resolution while the back buffer uses RealResolution, so the
            // two sizes can differ.
            Graphics.IsFullScreen=true;
            Width =  PlatformSpec.Resolution.Width;
            Height = PlatformSpec.Resolution.Height;
            
            // Casts truncate, so a fractional physical size is rounded down.
            Graphics.PreferredBackBufferWidth = (int)(PlatformSpec.RealResolution.Width);
            Graphics.PreferredBackBufferHeight = (int)(PlatformSpec.RealResolution.Height);
            Graphics.SupportedOrientations = DisplayOrientation.Portrait;
            // One sixtieth of a second, about 16.7 ms per update, enforced by IsFixedTimeStep.
            TargetElapsedTime=TimeSpan.FromSeconds(1.0f / 60.0f);
            IsFixedTimeStep = true;
            Graphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(Graphics_PreparingDeviceSettings);
        }

        /// <summary>
        /// Reloads both the logical size and the preferred back buffer size from PlatformSpec, as
        /// the constructor does.
        /// </summary>
        public void ReInit()
        {
             Width =  PlatformSpec.Resolution.Width;
             Height = PlatformSpec.Resolution.Height;
            Graphics.PreferredBackBufferWidth = (int)(PlatformSpec.RealResolution.Width);
            Graphics.PreferredBackBufferHeight = (int)(PlatformSpec.RealResolution.Height);
            return;
        }
        protected override void Initialize()
        {
             base.Initialize();
        }

        /// <summary>
        /// Builds the shared drawing objects and the fixed components, then leaves the first screen
        /// to either the load animation or an incoming image.
        /// </summary>
        protected override void LoadContent()
        {
            // The sprite batch is shared with components both as a service and through
            // LoaddedEffects.
            SBatch = new SpriteBatch(GraphicsDevice);

            this.Services.AddService(typeof(SpriteBatch), SBatch);

            // LoaddedEffects is a static hub for graphics objects, so it must be filled before any
            // component that reads it is created.
            LoaddedEffects.Services=Services;
            LoaddedEffects.Content=Content;
            LoaddedEffects.GraphicsDevice=GraphicsDevice;
            LoaddedEffects.SBatch=SBatch;

            // Both platform events are only recorded here; the actual work is deferred to Update.
            PlatformSpec.ShowMessage+=new EventHandler<ShowMessageEventArgs>(Platform_ShowMessage);
            PlatformSpec.ImageSelected+=new EventHandler<ImageSelectedEventArgs>(Platform_ImageSelected);

            // A 1x1 texture used as a single solid pixel.
            LoaddedEffects.Text2dPoint=XnaHelper.CreateTexture2d(GraphicsDevice,1,1);
            // An int of -1 has every bit set, so all four bytes of the pixel are 255.
            LoaddedEffects.Text2dPoint.SetData<int>(new int[] { -1 });

            //Load RoundedRect
            Texture2D text2dTmp=null;
            // The rounded rectangle is loaded once; its center is stored as the drawing origin
            // below.
            XnaHelper.LoadTexture(out text2dTmp, "Content/ComponentIcons/RoundedRect.png", true, false, false, false, true, false);//Load and premultiplied
            LoaddedEffects.Text2dRoundedRect = text2dTmp;
            // For a 64x64 image the origin is (32, 32).
            LoaddedEffects.Text2dRoundedRectOrigin = new Vector2(text2dTmp.Width / 2.0f, text2dTmp.Height / 2.0f);

            //Animation For Load
            FAnimationForLoad = new XNAAnimation.FloatAnimation();

            // On an "open with" start the animation is initialized without a Finished handler, so
            // Loaded and StartWithMenu never run and Platform_ImageSelected builds the first
            // screen instead.
            if (!IsGameBeginStartWith)
            {
                // When this animation finishes, Loaded builds the first screen.
                FAnimationForLoad.Init(0, 0.3f, XNAAnimation.Linear.EaseNone, 0.7f, false, false, 0);
                FAnimationForLoad.Finished += new EventHandler(Loaded);
            }

            //ComponentBG
            BGComp comp = new BGComp(this);
            // Background draws first with the lowest DrawOrder.
            comp.DrawOrder = 0;
            Components.Add(comp);
            comp.Initialize();

            //ComponentBGMargin
            if (PlatformSpec.CompMargin.Left > 0 || PlatformSpec.CompMargin.Right > 0 || PlatformSpec.CompMargin.Top > 0 || PlatformSpec.CompMargin.Bottom > 0)
            {
                // Only added when the platform reserves a margin on some side of the screen.
                BgMarginComp comp2 = new BgMarginComp(this);
                // A high DrawOrder draws the margin over screen content but under the pointer
                // layer at 1000.
                comp2.DrawOrder = 999;
                Components.Add(comp2);
                comp2.Initialize();
            }

            // Pointer layer drawn above everything except the FPS counter.
            UIMouse2 mouseComp = new UIMouse2(this);

            mouseComp.DrawOrder = 1000;
            Components.Add(mouseComp);
            mouseComp.Initialize();

            //Add FPS to update after ModeBGComp
            if (PlatformSpec.IsShowFps)
            {
                // Drawn last with DrawOrder 1001 when FPS display is enabled.
                UIFPSCounter fpsComp = new UIFPSCounter(this);
                fpsComp.DrawOrder = 1001;
                Components.Add(fpsComp);
                fpsComp.Initialize();
            }

            // Runs after all fixed components are registered.
            PlatformSpec.CheckGpuPerformance();

            return;
        }

        /// <summary>
        /// A finished macro re-enables touch polling in Update.
        /// </summary>
        void TouchMacroComp_MacroFinished(object sender, EventArgs e)
        {
            IsDontDetectTouch = false;
        }

        /// <summary>
        /// A started macro stops Update from polling the touch panel.
        /// </summary>
        void TouchMacroComp_MacroStarted(object sender, EventArgs e)
        {
            IsDontDetectTouch = true;
        }
        /// <summary>
        /// Opens a bundled demo image as if the user had picked it, marking it opened and
        /// unmodified.
        /// </summary>
        void LoadTestImage()
        {
            IsImageOppenned = true;
            IsImageModified = false;

            Texture2D textureTmp = null;
            // The texture path is relative to the app's content.
            XnaHelper.LoadTexture(out textureTmp, "Content/Textures/DemoImages/11.jpg", false, true, true, true, true, false);
            LoaddedEffects.Text2DResult = this.Text2DSource = textureTmp;
            CreateOrjImageClone();
        }
        /// <summary>
        /// Handler for the load animation's Finished event.
        /// </summary>
        void Loaded(object sender, EventArgs e)
        {
            StartWithMenu();
        }
        /// <summary>
        /// Routes a back request to the active screen's ForceExit when it is the main screen or the
        /// menu, otherwise to the platform back navigation.
        /// </summary>
        public void BacktoMainComp()
        {
            if (PlatformSpec.IsActiveCompIsMainComp)
            {
                mainComp.ForceExit();
            }
            else if (PlatformSpec.IsActiveCompIsMainMenuComp)
            {
                MainMenuComp.ForceExit();
            }
            else
            {
                PlatformSpec.GotoBack(true);
            }
        }
        /// <summary>
        /// Handles an image delivered by the platform in two passes: the first call only records
        /// the arguments and marks them for replay, and Update then calls back with
        /// IsUpdateCallingState set to do the work. Events are ignored unless a load was started
        /// from the menu.
        /// </summary>
        void Platform_ImageSelected(object sender, ImageSelectedEventArgs e)
        {
            // The menu's Library and Camera handlers set this flag before asking the platform for
            // an image.
            if (LoaddedEffects.IsPlatformLoadImageStarted)
            {
                // On the first pass the arguments are stored and Update replays them on its next
                // tick.
                if (!e.IsUpdateCallingState)
                {
                    //Can't dispose existing texture2d, it is using by another component?
                    IsImageSelected = true;
                    // Marks the stored arguments so the replay from Update takes the processing
                    // path.
                    e.IsUpdateCallingState = true;
                    ImageSelectedEArgs = e;
                    return;
                }
                // The flag is cleared before processing, so a duplicate event for the same load is
                // ignored.
                if (textViewGpuInfo != null) textViewGpuInfo.Unload();
                LoaddedEffects.IsPlatformLoadImageStarted = false;

                // A null texture means no image came back; the user is returned to the main screen
                // for "open with" requests, otherwise to the menu.
                if (e.Text2d != null)//Loading Page
                {
                    // The old pair of textures is disposed only if one was open, since both are
                    // null otherwise.
                    if (IsImageOppenned)
                    {
                        LoaddedEffects.Text2DResult.Dispose();
                        LoaddedEffects.Text2DResult = null;

                        LoaddedEffects.Text2DOrj.Dispose();
                        LoaddedEffects.Text2DOrj = null;
                    }
                    IsImageOppenned = true;
                    IsImageModified = false;

                    // A new image becomes the result, and a clone of it becomes the original.
                    LoaddedEffects.Text2DResult = this.Text2DSource = e.Text2d;
                    CreateOrjImageClone();
                    // Normal picks go straight to the main screen; "open with" requests may also
                    // need first-start setup.
                    if (!e.IsOpenWith)
                    {
                        AddMainComp();
                    }
                    else
                    {
                        // On an "open with" start, StartWithMenu never ran, so its static event
                        // hookups are made here once and the flag is cleared to prevent a second
                        // hookup.
                        if (IsGameBeginStartWith)
                        {
                            IsGameBeginStartWith = false;
                            // Restores session status before the main screen is created.
                            PlatformSpec.LoadLastSesionStatus();

                            AddMainComp();

                            // These static events feed resized or edited images back into
                            // Text2DSource and LoaddedEffects.
                            MainComp.ImageChanged += new EventHandler<ImageSizeChangedEventArgs>(ImageSizeChanged);
                            PerspectiveComp.ImageSizeChanged += new EventHandler<ImageSizeChangedEventArgs>(ImageSizeChanged);
                            CropComp.ImageSizeChanged += new EventHandler<ImageSizeChangedEventArgs>(ImageSizeChanged);

                            BlenderComp.GotoFunctionMenu += new EventHandler(BlenderComp_GotoFunctionMenu);

                            StretchComp.ImageSizeChanged += new EventHandler<ImageSizeChangedEventArgs>(ImageSizeChanged);
                            RotateComp.ImageSizeChanged += new EventHandler<ImageSizeChangedEventArgs>(ImageSizeChanged);
                            SquareFitComp.ImageSizeChanged += new EventHandler<ImageSizeChangedEventArgs>(ImageSizeChanged);
                        }
                        else
                        {
                            AddMainComp();
                        }
                    }
                }
                else
                {
                    // No image arrived: keep the main screen for "open with", otherwise return to
                    // the menu.
                    if (e.IsOpenWith)
                    {
                        AddMainComp();
                    }
                    else
                    {
                        AddMainMenuComp();
                    }
                }
            }
        }
        /// <summary>
        /// Only stores the message; Update builds the box on its next tick, so if two arrive before
        /// then only the later one is shown.
        /// </summary>
        void Platform_ShowMessage(object sender, ShowMessageEventArgs e)
        {
            ShowMessageEventArg = e;
            IsShowMessage = true; 
        }
        /// <summary>
        /// Creates a message box sized to its text, or, if one is already showing, keeps a
        /// differing message to show after it closes.
        /// </summary>
        void ShowMessageBox()
        {
            // Reads the message stored by Platform_ShowMessage.
            ShowMessageEventArgs e = ShowMessageEventArg;

            // A message equal to the current one in both title and text is dropped; a different
            // one replaces any earlier queued one.
            if (IsMessageDialogShowing)
            {
                // CurrentMessage is set whenever a box is showing, so it is non-null here.
                if(CurrentMessage.Title != e.Title || CurrentMessage.Message != e.Message)
                {
                    LastMessage = e;
                }
                return ;
            }

            // Recorded so later duplicates of the same message can be detected.
            CurrentMessage = e;
            IsMessageDialogShowing = true;
            // Lines over 50 characters are wrapped at spaces before measuring; the title is not
            // wrapped.
            string msg = AdjustMaxLineSize(e.Message);
            string t = e.Title;
            // A title adds two lines, the title and a blank one, before the body.
            if (t != "") msg = t + "\n\n" + msg;

            // Font size scales with the platform's fit scale; both width and height below are
            // derived from it.
            float fSize = 18 * (PlatformSpec.AddFitScale);

            //Check lines count
            SpriteFont font = LoaddedEffects.GetFont(fSize);
            // Line count is taken after wrapping and adding the title, so for a title "A" and body
            // "B" the text "A\n\nB" has 3 lines and the box height is 3 times fSize.
            string[] lines = msg.Split('\n');
            int linesCount = lines.Length;
            float width = 0;

            foreach (string line in lines)
            {
                float lineWidth = font.MeasureString(line).X;
                if (lineWidth > width)
                {
                    width = lineWidth;
                }
            }
            // Width is the widest measured line, capped at the screen width minus three item
            // margins.
            if (width > Width - PlatformSpec.ItemsMargin * 3)
            {
                width = Width - PlatformSpec.ItemsMargin * 3;
            }

            // Centered horizontally and placed a quarter of the way down the screen.
            Rectanglef msgRectf = new Rectanglef(Width / 2 - width / 2,Height / 4 , width, fSize * linesCount);
            MessageBox = new UIMessageBox(this, msgRectf);
            MessageBox.Text = msg;
            // Visible time comes from the message; show and hide animations use fixed durations.
            MessageBox.Delay = e.Duralation;
            MessageBox.DuralationShow = 1;
            MessageBox.DuralationHide = 0.2f;
            MessageBox.BorderThickness = 1 * PlatformSpec.Scale;
            MessageBox.CornerRadius = 0;
            MessageBox.BgColor = Color.Black;
            MessageBox.BorderColor = PlatformSpec.UIBorderColor;
            MessageBox.TextColor = Color.White;

            MessageBox.Initialize();
            // DrawOrder 500 keeps it above screens at the default order and below the margin and
            // pointer layers.
            MessageBox.DrawOrder = 500;
            Components.Add(MessageBox);
            MessageBox.Finished += new EventHandler(MessageBox_Finished);

        }
        /// <summary>
        /// Wraps only the lines longer than maxLineLength and keeps the original line breaks. An
        /// empty message returns an empty string, because the single empty line's trailing newline
        /// is removed.
        /// </summary>
        string AdjustMaxLineSize(string message, int maxLineLength = 50)
        {
            // Each original line is appended followed by a newline, and the last newline is
            // trimmed afterwards.
            var wrappedMessageBuilder = new System.Text.StringBuilder();

            // Split the text into lines based on '\n'
            foreach (var line in message.Split('\n'))
            {
                // Wrap each line that is longer than maxLineLength
                if (line.Length > maxLineLength)
                {
                    // WrapText breaks only at spaces, so a long word without spaces stays on one
                    // line.
                    wrappedMessageBuilder.Append(WrapText(line, maxLineLength));
                }
                else
                {
                    wrappedMessageBuilder.Append(line);
                }

                // Add a newline after each original paragraph as it gets split
                wrappedMessageBuilder.Append('\n');
            }

            // Removes the newline added after the last line, so the output has the same number of
            // original lines.
            if (wrappedMessageBuilder.Length > 0)
            {
                // Shortening the builder's Length drops the final character.
                wrappedMessageBuilder.Length--;
            }
            return wrappedMessageBuilder.ToString();
        }
        /// <summary>
        /// Inserts a newline after the first space reached once a line has at least maxLength
        /// characters; the space stays at the end of the line. With maxLength 5, "aaaa bbbbbb cc"
        /// becomes "aaaa \nbbbbbb \ncc". maxLength must be positive, or the capacity estimate
        /// divides by zero.
        /// </summary>
        public string WrapText(string message, int maxLength = 50)
        {
            // Create a StringBuilder to build the wrapped text
            var wrappedMessageBuilder = new System.Text.StringBuilder(message.Length + message.Length / maxLength);

            // Track the current line length
            int currentLineLength = 0;

            // Loop through each character in the message
            for (int i = 0; i < message.Length; i++)
            {
                // The character is appended before the break check, so the space that triggers a
                // break ends the line.
                char c = message[i];

                // Append the character to the current line
                wrappedMessageBuilder.Append(c);

                // If we encounter a newline, reset the line length counter
                if (c == '\n')
                {
                    // Existing line breaks restart the count, so short lines are never split.
                    currentLineLength = 0;
                }
                else
                {
                    // Increment the line length counter
                    currentLineLength++;

                    // If the line has reached or exceeded the max length, insert a newline
                    if (currentLineLength >= maxLength && c == ' ')
                    {
                        // Only a space can trigger a break, so a line can run past maxLength until
                        // the next space.
                        wrappedMessageBuilder.Append('\n');
                        currentLineLength = 0;  // Reset the counter after inserting a newline
                    }
                }
            }

            // Return the wrapped message as a string
            return wrappedMessageBuilder.ToString();
        }
        /// <summary>
        /// Tears down the finished box and replays a queued message, which Update then shows on its
        /// next tick.
        /// </summary>
        void MessageBox_Finished(object sender, EventArgs e)
        {
            IsMessageDialogShowing = false;
            // A new delegate built from the same method and target compares equal, so this
            // unsubscribes the handler added in ShowMessageBox.
            MessageBox.Finished -= new EventHandler(MessageBox_Finished);
            MessageBox.Enabled=false;
            MessageBox.Unload();
            MessageBox = null;
            // Only one queued message exists; it is re-raised and then cleared.
            if (LastMessage != null)
            {
                Platform_ShowMessage(this, LastMessage);
                LastMessage = null;
                return;
            } 
        }
        #region StartWithMenu
        /// <summary>
        /// First-screen setup on a normal start: restore the last session, open the main screen if
        /// that restored an image, else the menu. Then wire the static image-change events once.
        /// </summary>
        void StartWithMenu()
        {
            // Loading the session may set IsImageOppenned, which decides the first screen below.
            LoadLastSesion();
            if (IsImageOppenned)
            {
                AddMainComp();
            }
            else
            {
                AddMainMenuComp();
            }

            // These static hookups happen once per run, here on a normal start or in
            // Platform_ImageSelected on an "open with" start.
            MainComp.ImageChanged += new EventHandler<ImageSizeChangedEventArgs>(ImageSizeChanged);
            PerspectiveComp.ImageSizeChanged += new EventHandler<ImageSizeChangedEventArgs>(ImageSizeChanged);
            CropComp.ImageSizeChanged += new EventHandler<ImageSizeChangedEventArgs>(ImageSizeChanged);
            BlenderComp.GotoFunctionMenu += new EventHandler(BlenderComp_GotoFunctionMenu);

            StretchComp.ImageSizeChanged += new EventHandler<ImageSizeChangedEventArgs>(ImageSizeChanged);
            RotateComp.ImageSizeChanged += new EventHandler<ImageSizeChangedEventArgs>(ImageSizeChanged);
            SquareFitComp.ImageSizeChanged += new EventHandler<ImageSizeChangedEventArgs>(ImageSizeChanged);
        }
        /// <summary>
        /// Reopens the functions menu with a fresh instance.
        /// </summary>
        void BlenderComp_GotoFunctionMenu(object sender, EventArgs e)
        {
            FuncsMenuClicked(null, null);
        }
        /// <summary>
        /// Keeps the game's and LoaddedEffects' view of the current image in step with a component
        /// that resized it.
        /// </summary>
        void ImageSizeChanged(object sender, ImageSizeChangedEventArgs e)
        {
            LoaddedEffects.Text2DResult = this.Text2DSource = e.Text2dResult;
        }
        /// <summary>
        /// Takes the cropped result and crops the stored original the same way, so the original
        /// keeps matching the result's size.
        /// </summary>
        void ImageCropped(object sender, ImageCroppedEventArgs e)
        {
            LoaddedEffects.Text2DResult = this.Text2DSource = e.Text2dResult;
            // NewSize sets the size of the new original; CropRect's position sets the offset.
            Sizef nSize = e.NewSize;

            // Drawing the original at minus the crop origin moves the crop region to (0,0); for a
            // crop at (50, 20) sized 100x80 the target is 100x80 and the original is drawn at
            // (-50, -20).
            RenderTarget2D orjtarget2d = XnaHelper.CreateRenderTarget(GraphicsDevice, (int)nSize.Width, (int)nSize.Height);
            GraphicsDevice.SetRenderTarget(orjtarget2d);
            GraphicsDevice.Clear(Color.Transparent);
            SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState, SamplerState.PointClamp);
            // PointClamp copies pixels without filtering.
            SBatch.Draw(LoaddedEffects.Text2DOrj, -new Vector2(e.CropRect.X, e.CropRect.Y), Color.White);
            SBatch.End();
            GraphicsDevice.SetRenderTarget(null);
            // The old original is disposed only after it has been drawn into the new target.
            LoaddedEffects.Text2DOrj.Dispose(); 
            LoaddedEffects.Text2DOrj = null;
            LoaddedEffects.Text2DOrj = this.Text2DOrj = orjtarget2d;
        }
        /// <summary>
        /// Shows a 300x400 dialog centered on the logical screen offering a demo image, a purchase
        /// or closing. For a 480x800 resolution its corner is at (90, 200).
        /// </summary>
        void AddTrialImageComp()
        {
            Sizef rootSize = PlatformSpec.Resolution;
            Sizef iSize = new Sizef(300, 400);
            // Centering subtracts half the dialog size from half the screen size on each axis.
            Rectanglef oImageTrialRectF = new Rectanglef(rootSize.Width / 2 - iSize.Width / 2, rootSize.Height / 2 - iSize.Height / 2, iSize.Width, iSize.Height);
            OpenImageTrialComp oITrialComp = new OpenImageTrialComp(this, oImageTrialRectF);
            oITrialComp.Padding = new Margin(0, 0, 0, 0, PlatformSpec.Scale);

            this.Components.Add(oITrialComp);
            oITrialComp.Initialize();

            // Each of the three buttons has its own handler below.
            oITrialComp.TryWithDemoClicked += new EventHandler<PathEventArgs>(TrialImageComp_TryADemoClicked);
            oITrialComp.BuyFullVerClicked += new EventHandler(TrialImageComp_BuyFullVerClicked);
            oITrialComp.CloseClicked += new EventHandler(TrialImageComp_CloseClicked);
            return;
        }
        void TrialImageComp_CloseClicked(object sender, EventArgs e)
        {
            AddMainMenuComp();
        }

        void TrialImageComp_BuyFullVerClicked(object sender, EventArgs e)
        {
            AddMainMenuComp();
        }

        /// <summary>
        /// Opens the demo image at the given path as the new image, releasing any open one first.
        /// </summary>
        void TrialImageComp_TryADemoClicked(object sender, PathEventArgs e)
        {
            if (IsImageOppenned)
            {
                LoaddedEffects.Text2DResult.Dispose();
                LoaddedEffects.Text2DResult = null;

                LoaddedEffects.Text2DOrj.Dispose();
                LoaddedEffects.Text2DOrj = null;
            }
            IsImageOppenned = true;
            IsImageModified = false;

            Texture2D textureTmp = null;
            // Uses the same load options as LoadTestImage.
            XnaHelper.LoadTexture(out textureTmp, e.Path, false, true, true, true, true, false);
            LoaddedEffects.Text2DResult = this.Text2DSource = textureTmp;
            CreateOrjImageClone();
            AddMainComp();
        }
        /// <summary>
        /// Duplicates the current result texture and stores the copy as the original in both
        /// places, so later edits to the result leave it untouched.
        /// </summary>
        void CreateOrjImageClone()
        {
            Texture2D textureTmp = LoaddedEffects.Text2DResult;

            Texture2D textureTmp2 = null;
            // FastClone fills textureTmp2 through the ref argument.
            XnaHelper.FastClone(textureTmp, ref textureTmp2, false);

            // Assigned to both holders so MainComp and LoaddedEffects see the same original.
            LoaddedEffects.Text2DOrj = this.Text2DOrj = textureTmp2;
        }
        /// <summary>
        /// Builds a fresh menu screen over the platform's component area and subscribes this class
        /// to all of its buttons.
        /// </summary>
        void AddMainMenuComp()
        {
            Rectanglef compRect = PlatformSpec.CompRect;

            // The menu gets the current image by ref and a copy of the open flag taken at creation
            // time.
            MainMenuComp = new MainMenuComp(this, compRect, ref Text2DSource);
            MainMenuComp.Padding = new Margin(0, 0, 0, 0, PlatformSpec.Scale);
            MainMenuComp.IsImageOpenned = IsImageOppenned;
            Components.Add(MainMenuComp);

            // The handlers are attached before Initialize runs.
            MainMenuComp.CameraClicked += new EventHandler(MainMenuComp_CameraClicked);
            MainMenuComp.LibraryClicked += new EventHandler(MainMenuComp_LibraryClicked);
            MainMenuComp.CloseImageClicked += new EventHandler(MainMenuComp_CloseImageClicked);
            MainMenuComp.RateClicked += new EventHandler(MainMenuComp_RateClicked);
            MainMenuComp.MoreAppsClicked += MainMenuComp_MoreAppsClicked;
            MainMenuComp.CloseClicked += new EventHandler(MainMenuComp_CloseClicked);
            MainMenuComp.Initialize();
        }
        /// <summary>
        /// Ends the session and releases both textures before showing a fresh menu; it expects an
        /// image to be open, since both textures are disposed unconditionally.
        /// </summary>
        void MainMenuComp_CloseImageClicked(object sender, EventArgs e)
        {
            PlatformSpec.CloseLastSesion();
            IsImageOppenned = false;
            IsImageModified = false;
            // Both textures are disposed and nulled so later code sees no open image.
            LoaddedEffects.Text2DResult.Dispose();
            LoaddedEffects.Text2DResult = null;

            LoaddedEffects.Text2DOrj.Dispose();
            LoaddedEffects.Text2DOrj = null;
            AddMainMenuComp();
            return;
        }
        /// <summary>
        /// Closing the menu returns to the main screen.
        /// </summary>
        void MainMenuComp_CloseClicked(object sender, EventArgs e)
        {
            AddMainComp();
        }
        /// <summary>
        /// Rebuilds the current screen first when the platform asks for it, then opens the rating
        /// dialog.
        /// </summary>
        void MainMenuComp_RateClicked(object sender, EventArgs e)
        {
            // With the platform option set, the menu is replaced by the main screen or a fresh
            // menu depending on whether an image is open.
            if (PlatformSpec.IsRateClosesMainComp)
            {
                if (IsImageOppenned)
                {
                    AddMainComp();
                }
                else
                    AddMainMenuComp();
            }

            // Opened whether or not the screen was replaced.
            PlatformSpec.OpenRateDialog();
        }
        /// <summary>
        /// Same flow as rating, for the more-apps page.
        /// </summary>
        void MainMenuComp_MoreAppsClicked(object sender, EventArgs e)
        {
            if (PlatformSpec.IsMoreAppsClosesMainComp)
            {
                if (IsImageOppenned)
                {
                    AddMainComp();
                }
                else
                    AddMainMenuComp();
            }

            PlatformSpec.OpenMoreApps();
        }
        /// <summary>
        /// The flag must be set before the request, or Platform_ImageSelected ignores the image
        /// that comes back.
        /// </summary>
        void MainMenuComp_LibraryClicked(object sender, EventArgs e)
        {
            // Marks a load as started so the platform's reply is accepted.
            LoaddedEffects.IsPlatformLoadImageStarted = true;
            PlatformSpec.LoadImageFromLibrary(true);
        }
        /// <summary>
        /// Same as the library request, using the camera as the source.
        /// </summary>
        void MainMenuComp_CameraClicked(object sender, EventArgs e)
        {
            LoaddedEffects.IsPlatformLoadImageStarted = true;
            PlatformSpec.LoadImageFromCamera(true);
        }
        /// <summary>
        /// Replaces any open image with the bundled demo image and shows the main screen.
        /// </summary>
        void ImageSelected()
        {
            if (IsImageOppenned)
            {
                LoaddedEffects.Text2DResult.Dispose();
                LoaddedEffects.Text2DResult = null;

                LoaddedEffects.Text2DOrj.Dispose();
                LoaddedEffects.Text2DOrj = null;
            }
            // LoadTestImage sets the flags and creates the original clone.
            LoadTestImage();

            AddMainComp();
        }
        /// <summary>
        /// Returns to the menu.
        /// </summary>
        void ImageSelectCanceled()
        {
            AddMainMenuComp();
        }
        #endregion
        /// <summary>
        /// Creates a fresh main screen over the platform's component area and connects its three
        /// menu events here.
        /// </summary>
        void AddMainComp()
        {
            // A full collection runs before the new screen is created.
            GC.Collect();

            Rectanglef compRect = PlatformSpec.CompRect;

            // The working and original images are passed by ref, and both state flags are copied
            // at creation.
            mainComp = new MainComp(this, compRect, ref Text2DSource, ref Text2DOrj);
            mainComp.Padding = new Margin(0, 0, 0, 0, PlatformSpec.Scale);
            mainComp.IsImageOpenned = IsImageOppenned;
            mainComp.IsImageModified = IsImageModified;
            Components.Add(mainComp);

            // Each handler below removes these three subscriptions before moving on.
            mainComp.MainMenuClicked += new EventHandler(MainMenuClicked);
            mainComp.FuncsMenuClicked += new EventHandler(FuncsMenuClicked);
            mainComp.SaveMenuClicked += new EventHandler(SaveMenuClicked);
            mainComp.Initialize();
        }
        /// <summary>
        /// Shows one of ten canned dialogs of varying length through ShowMessageDialog; any other
        /// number shows nothing.
        /// </summary>
        void TestShowMessage_WrapText(int messageType)
        {
            // Cases 2 to 5 join several localized strings with newlines to give multi-line text.
            switch (messageType)
            {
                case 1:
                    PlatformSpec.ShowMessageDialog("", "There is no email client installed.", 4);
                    break;
                case 2:
                    PlatformSpec.ShowMessageDialog(Strings.GetString("PermissionRequired"), Strings.GetString("PermissionRequiredCamera") + "\n" + Strings.GetString("PermissionToProceed") + "\n" + Strings.GetString("Permissions"), 15);
                    break;
                case 3:
                    PlatformSpec.ShowMessageDialog(Strings.GetString("PermissionRequired"), Strings.GetString("PermissionRequiredExternalStorage") + "\n" + Strings.GetString("PermissionToProceed"), 15);
                    break;
                case 4:
                    PlatformSpec.ShowMessageDialog(Strings.GetString("PermissionRequired"), Strings.GetString("PermissionRequiredExternalStorage") + Strings.GetString("PermissionRequiredPhotos") + "\n" + Strings.GetString("PermissionToProceed") + "\n" + Strings.GetString("Permissions"), 15);
                    break;
                case 5:
                    PlatformSpec.ShowMessageDialog(Strings.GetString("PermissionRequired"), Strings.GetString("PermissionRequiredExternalStorage") + Strings.GetString("PermissionRequiredPhotos") + "\n" + Strings.GetString("PermissionToProceed"), 15);
                    break;
                case 6:
                    PlatformSpec.ShowMessageDialog(Strings.GetString("SaveFailedMessage"), "ex.Message", 15);
                    break;
                case 7:
                    PlatformSpec.ShowMessageDialog("", Strings.GetString("SaveSuccessfulMessage"), 15);
                    break;
                case 8:
                    PlatformSpec.ShowMessageDialog("", Strings.GetString("PerspectiveFailed"), 15);
                    break;
                case 9:
                    PlatformSpec.ShowMessageDialog("", Strings.GetString("HelpMacroClickMessage"), 15);
                    break;
                case 10:
                    PlatformSpec.ShowMessageDialog("", Strings.GetString("HelpMacroFinishMessage"), 15);
                    break;
            }
        }
        /// <summary>
        /// Leaves the main screen for the menu, first detaching from the old main screen so its
        /// events no longer reach this class.
        /// </summary>
        void MainMenuClicked(object sender, EventArgs e)
        {
            // mainComp must be set, since every path into this handler comes from a MainComp this
            // class created.
            mainComp.MainMenuClicked -= MainMenuClicked;
            mainComp.FuncsMenuClicked -= FuncsMenuClicked;
            mainComp.SaveMenuClicked -= SaveMenuClicked;
            AddMainMenuComp();
        }

        /// <summary>
        /// Opens the functions menu on the current images; also reached from the blender and from
        /// GotoFunctionMenu with null arguments.
        /// </summary>
        void FuncsMenuClicked(object sender, EventArgs e)
        {
            mainComp.MainMenuClicked -= MainMenuClicked;
            mainComp.FuncsMenuClicked -= FuncsMenuClicked;
            mainComp.SaveMenuClicked -= SaveMenuClicked;

            Rectanglef compRect = PlatformSpec.CompRect;
            
            //Create a copy image for FunctionsMenu, if the selected effect changes image,
            //it does not affect main comp image
            Texture2D textureTmp = LoaddedEffects.Text2DResult;
            // These locals copy the references; if the component reassigns its ref parameters,
            // only the locals change and the LoaddedEffects fields stay as they are.
            Texture2D textureTmp2 = LoaddedEffects.Text2DOrj;

            // The component gets the current result and the original by ref through the locals.
            fnctionsMenuComp = new FunctionsMenuComp(this, compRect, ref textureTmp, ref textureTmp2);
            fnctionsMenuComp.FullText = "123456";
            fnctionsMenuComp.CornerRadius = 0.5f;
            fnctionsMenuComp.Padding = new Margin(0, 0, 0, 0, PlatformSpec.Scale);
            fnctionsMenuComp.TextColor = PlatformSpec.UITextColor;
            fnctionsMenuComp.TitleColor = PlatformSpec.UITextColor;
            fnctionsMenuComp.Duralation = 1.5f;
            Components.Add(fnctionsMenuComp);
            fnctionsMenuComp.GotoMainMenu += new EventHandler<ImageEventArgs>(FnctionsMenuComp_GotoMainMenu);
            fnctionsMenuComp.GotoFunctionMenu += new EventHandler(FnctionsMenuComp_GotoFunctionMenu);

            fnctionsMenuComp.Initialize();
        }

        /// <summary>
        /// Opens the share screen on the current result after detaching from the main screen.
        /// </summary>
        void SaveMenuClicked(object sender, EventArgs e)
        {
            mainComp.MainMenuClicked -= MainMenuClicked;
            mainComp.FuncsMenuClicked -= FuncsMenuClicked;
            mainComp.SaveMenuClicked -= SaveMenuClicked;

            Rectanglef compRect = PlatformSpec.CompRect;

            //Create a copy image for FunctionsMenu, if the selected effect changes image,
            //it does not affect main comp image
            Texture2D textureTmp = LoaddedEffects.Text2DResult;

            // Receives the result through a local, so reassigning the ref does not touch
            // LoaddedEffects.
            shareResultComp = new ShareResultComp(this, compRect, ref textureTmp);
            shareResultComp.Padding = new Margin(0, 0, 0, 0, PlatformSpec.Scale);
            Components.Add(shareResultComp);
            // DrawOrder 99 places it under the message box at 500.
            shareResultComp.DrawOrder = 99;
            shareResultComp.HomeMenuClicked += new EventHandler(ShareResultComp_HomeMenuClicked);
            shareResultComp.Initialize();
        }

        /// <summary>
        /// Closes the current functions menu and either opens a fresh one or, when a platform image
        /// load is in progress, ends the round trip without a new screen.
        /// </summary>
        private  void FnctionsMenuComp_GotoFunctionMenu(object sender, EventArgs e)
        {
            // Unsubscribing with new delegates works because delegates from the same method and
            // target compare equal.
            fnctionsMenuComp.GotoFunctionMenu -= new EventHandler(FnctionsMenuComp_GotoFunctionMenu);
            fnctionsMenuComp.GotoMainMenu -= new EventHandler<ImageEventArgs>(FnctionsMenuComp_GotoMainMenu);
            // With no load in progress a fresh functions menu is opened at once.
            if (!LoaddedEffects.IsPlatformLoadImageStarted)
            {
                FuncsMenuClicked(null, null);
                return;
            }
            // During a load this adds no screen, because GotoMainMenu also skips AddMainComp and
            // the image event will add it.
            FnctionsMenuComp_GotoMainMenu(null, new ImageEventArgs() { IsImageModified = false });
        }
        /// <summary>
        /// Returns from the functions menu, saving a session step when the image changed and
        /// showing the main screen unless an image load is pending.
        /// </summary>
        private  void FnctionsMenuComp_GotoMainMenu(object sender, ImageEventArgs e)
        {
            // Each modifying return adds one step to the session history.
            if(e.IsImageModified)
            {
                SaveLastSesionBackup();
            }

            fnctionsMenuComp.GotoFunctionMenu -= new EventHandler(FnctionsMenuComp_GotoFunctionMenu);
            fnctionsMenuComp.GotoMainMenu -= new EventHandler<ImageEventArgs>(FnctionsMenuComp_GotoMainMenu);

            // Acts as a logical OR, so a true flag stays true.
            IsImageModified = IsImageModified ? IsImageModified : e.IsImageModified;
            // During a pending load, Platform_ImageSelected adds the next screen instead.
            if (!LoaddedEffects.IsPlatformLoadImageStarted)
            {
                AddMainComp();
                return;
            }
        }

        /// <summary>
        /// Leaves the share screen; a forced system back exit adds nothing, any other exit returns
        /// to the main screen.
        /// </summary>
        private  void ShareResultComp_HomeMenuClicked(object sender, EventArgs e)
        {
            shareResultComp.HomeMenuClicked -= new EventHandler(ShareResultComp_HomeMenuClicked);

            // Only SystemBackKeyPressed arguments carry the force-exit flag; other argument types
            // count as a normal exit.
            SystemBackKeyPressed sBackKeyPressed = e as SystemBackKeyPressed;
            if (sBackKeyPressed != null && sBackKeyPressed.IsForceExit)
            {

            }
            else
            {
                AddMainComp();
            }
        }

        /// <summary>
        /// Restores the last session from its numbered backups: file 0 is the original and
        /// LastSesionIndex points at the current result. With no backup files it returns and leaves
        /// the image state untouched.
        /// </summary>
        void LoadLastSesion()
        {
            PlatformSpec.LoadLastSesionStatus();
            // An empty file list means there is no session to restore.
            if (LoaddedEffects.LastSesionBackupFiles.Count == 0) return;

            IsImageOppenned = true;
            IsImageModified = true;

            // The original always comes from file 0.
            string str = "LastSesion_0.jpg";

            PlatformSpec.LoadBackup(ref Text2DOrj, str);
            LoaddedEffects.Text2DOrj = Text2DOrj;

            Texture2D image2 = null;

            // A nonzero index loads that step, for example index 3 reads LastSesion_3.jpg; index 0
            // means no edits were saved, so the result is a clone of the original.
            if (LoaddedEffects.LastSesionIndex != 0)//No change
            {
                str = "LastSesion_" + LoaddedEffects.LastSesionIndex + ".jpg";
                PlatformSpec.LoadBackup(ref image2, str);
                LoaddedEffects.Text2DResult = Text2DSource = image2;
            }
            else
            {
                // FastClone writes the copy into Text2DSource through the ref argument.
                XnaHelper.FastClone(Text2DOrj, ref Text2DSource, false);
                LoaddedEffects.Text2DResult = Text2DSource;
            }
            GC.Collect();
        }
        /// <summary>
        /// Adds a session step for the current result, like an undo history: steps past the current
        /// index are dropped, the index moves up by one, and the result is saved under the new
        /// index's file name.
        /// </summary>
        void SaveLastSesionBackup()
        {
            // Example: files 0 to 3 with index 1 drops entries 3 and 2, then index 2 adds
            // LastSesion_2.jpg, giving files 0, 1 and 2.
            if (LoaddedEffects.LastSesionIndex < LoaddedEffects.LastSesionBackupFiles.Count)
            {
                for (int i = LoaddedEffects.LastSesionBackupFiles.Count - 1; i >= LoaddedEffects.LastSesionIndex + 1; i--)
                {
                    LoaddedEffects.LastSesionBackupFiles.RemoveAt(i);
                }
            }
            // The new step number matches the new list position, since the list now holds entries
            // 0 through the old index.
            LoaddedEffects.LastSesionIndex++;

            string str = "LastSesion_" + LoaddedEffects.LastSesionIndex.ToString() + ".jpg";
            LoaddedEffects.LastSesionBackupFiles.Add(str);
            Texture2D image = LoaddedEffects.Text2DResult;
            // The current result is saved under the new step's name.
            PlatformSpec.SaveBackup(ref image, str, 97);

            GC.Collect();
            return;
        }

        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Runs components first, then the work deferred from platform events, the load animation,
        /// and touch polling. Touch polling is skipped entirely while a macro runs.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // Components update before the deferred message and image work below.
            base.Update(gameTime);

            // Each flag is cleared before its handler runs, so the work happens once per event.
            if (IsShowMessage)
            {
                IsShowMessage = false;
                ShowMessageBox();
            }
            // Replays the stored image event with a null sender; its IsUpdateCallingState was set
            // on the first pass.
            if (IsImageSelected)
            {
                IsImageSelected = false; 
                Platform_ImageSelected(null, ImageSelectedEArgs);
            }
            if (FAnimationForLoad.IsAnimation)
            {
                FAnimationForLoad.Update(gameTime);
            }
            // While a macro runs, neither the touch index nor the touch collection nor the release
            // timer is updated.
            if (IsDontDetectTouch) return;


            // The index increases once for each update in which the touch status changed.
            if (TouchPanel.IsTouchStatusChanged)
            {
                LoaddedEffects.TCollectionIndex++;
            }

            // Handle polling for our input
            if (!LoaddedEffects.IsMacroPlaying && TouchPanel.IsTouchStatusChanged)
            {
                // Skipped while a macro is playing, so TCollection keeps its last value.
                LoaddedEffects.TCollection = TouchPanel.GetState();

                // More reported touches than native ones triggers a reset and a fresh read.
                if (TouchPanel.TouchesCount > TouchPanel.NativeTouchesCount)
                {
                    TouchPanel.ResetAllTouches();
                    LoaddedEffects.TCollection = TouchPanel.GetState();
                }
            }
            // Counts updates with no touch, for example 30 updates without touch give 30, and any
            // touch resets the count to 0.
            if (LoaddedEffects.TCollection.Count == 0)
            {
                LoaddedEffects.LastTouchReleasedTimer++;
            }
            else
            {
                LoaddedEffects.LastTouchReleasedTimer = 0;
            }
        }

        /// <summary>
        /// Draws all components, then applies a pending activity result once.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            // Cleared before the call, so each result is applied once.
            if(IsActivityResult)
            {
                IsActivityResult = false;
                PlatformSpec.MainActivity.ApplyActivityResult();
            }
        }
    }
}
