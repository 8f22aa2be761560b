/*
 * Hosts the game in a portrait activity and connects it to the platform. OnCreate sets up the
 * window, publishes this activity and its root layout through PlatformSpec, sizes images by screen
 * height, builds Game1, attaches its view and starts it, then checks for a forced update or
 * verifies store purchases. Image results arrive by three routes: a shared image, the photo picker
 * callback and OnActivityResult. Each route only stores RequestCode, ResultCode and Data and
 * raises game.IsActivityResult, and ApplyActivityResult later passes them to
 * PlatformSpec.FinishedPickingImage. MainApplication keeps the billing plugin pointed at the
 * current activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Provider;
using Android;
using Microsoft.Xna.Framework;
using System.IO;
using Android.Net;
using Android.Text;
using Android.Graphics;
using Android.Database;
using SharedClasses;
using FaceArt.Shared;
using FaceArtAndroid.Shared;

namespace FaceArt
{
	/// <summary>
	/// SingleTask means a later image share reaches the running instance through OnNewIntent
	/// instead of creating a second activity. The listed configuration changes are handled by the
	/// activity itself, so rotation or keyboard changes do not recreate it and restart the game.
	/// The intent filter accepts any image type sent with the send action.
	/// </summary>
	[Android.App.Activity(
   Label = "Fotogenic",
   MainLauncher = true,
   Icon = "@drawable/icon",
   Theme = "@style/Theme.Splash",
   AlwaysRetainTaskState = true,
		ResizeableActivity =false,
   Name = "com.zalvotix.fotogenic.MainActivity",
   LaunchMode = Android.Content.PM.LaunchMode.SingleTask,
		ScreenOrientation = ScreenOrientation.Portrait ,
		ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden )]
    [IntentFilter(new[] { Intent.ActionSend }, Categories = new[] { Intent.CategoryDefault }, DataMimeType =  "image/*" )]    
	public class MainActivity : Microsoft.Xna.Framework.AndroidGameActivity
    {
        private int navBarHeight = -1;
        private Game1 game;
        RelativeLayout LayoutRoot;
        // Photo picker launcher; it is registered only on API level 33 and above.
        AndroidX.Activity.Result.ActivityResultLauncher pickMedia;
        // RequestCode, ResultCode and Data hold one pending image result between the moment it
        // arrives and the call to ApplyActivityResult; a newer result overwrites an older one that
        // was not yet applied.
        private int RequestCode;
        private Android.App.Result ResultCode;
        private Intent Data;

        //************************************************************//
        protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
            // Installs the splash screen, which replaces the splash theme declared in the activity
            // attribute.
            AndroidX.Core.SplashScreen.SplashScreen.InstallSplashScreen(this);
            LayoutRoot = new RelativeLayout(this);
            LayoutRoot.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);

            Window.SetFormat(Android.Graphics.Format.Rgba8888);

            int sdkInt = (int)Android.OS.Build.VERSION.SdkInt;

            if (sdkInt >= 28)
            {
                // The picker contract is registered here in OnCreate because AndroidX requires
                // result launchers to be registered before the activity reaches the started state.
                if (sdkInt >= 33)
                {
                    var activityResultCallback = new ActivityResultCallback();
                    activityResultCallback.OnActivityResultCalled += PickMediaResultCalled;
                    pickMedia = RegisterForActivityResult(new AndroidX.Activity.Result.Contract.ActivityResultContracts.PickVisualMedia(), activityResultCallback);
                }

                // From API level 30 the window draws edge to edge, and the margins found later in
                // LayoutRoot_LayoutChange keep content clear of the bars; older levels use the
                // fullscreen UI flags instead.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 30)
                {
                    Window.SetDecorFitsSystemWindows(false);
                    Window.SetNavigationBarColor(Android.Graphics.Color.Argb(27, 27, 27, 100));
                }
                else
                {
                    Window.DecorView.SystemUiFlags = SystemUiFlags.LayoutFullscreen | SystemUiFlags.Fullscreen;
                }

                // Lets the layout extend into the display cutout on the short edges; the cutout
                // safe insets are added to CompMargin later.
                Window.Attributes.LayoutInDisplayCutoutMode = LayoutInDisplayCutoutMode.ShortEdges;
            }

            // PlatformSpec receives these references before Game1 is built, so shared code can
            // reach the activity and its view from the start.
            PlatformSpec.MainActivity = this;
            PlatformSpec.MainView = LayoutRoot;
            SetContentView(LayoutRoot);

            // Reading ScreenWidth and ScreenHeight here also caches the dp screen size that
            // LayoutRoot_LayoutChange later compares against. For a 411 by 866 dp screen this
            // gives min(1.284, 1.525) = 1.284.
            PlatformSpec.AddFitScale = Math.Min(ScreenWidth / 320f, ScreenHeight / 568f);

            // These locals hold pixels and hide the dp fields of the same names for the rest of
            // OnCreate.
            int screenWidth = Resources.DisplayMetrics.WidthPixels;
            int screenHeight = Resources.DisplayMetrics.HeightPixels;

            // Sets the largest image size from the pixel height of the screen. For example, a
            // height of 2400 px falls in the 2250 to 2564 band and gives 3264; any height of 2565
            // px or more gives 4040.
            if (screenHeight < 1400)
            {
                PlatformSpec.MaxImageSize = 1920;
            }
            else if (screenHeight < 1600)
            {
                PlatformSpec.MaxImageSize = 2320;
            }
            else if (screenHeight < 2250)
            {
                PlatformSpec.MaxImageSize = 2710;
            }
            else if (screenHeight < 2565)
            {
                PlatformSpec.MaxImageSize = 3264;
            }
            else
            {
                PlatformSpec.MaxImageSize = 4040;
            }

            // A 1080 by 2340 px screen at 400 dpi measures 2.7 by 5.85 inches, about 6.44 inches
            // diagonally, so it is not marked as a tablet.
            if (GetScreenSizeInch() >= 7)
            {
                PlatformSpec.IsTablet = true;
            }

            // Subscribed before the game view is added so that the first layout pass is caught;
            // the handler removes itself after one call.
            LayoutRoot.LayoutChange += LayoutRoot_LayoutChange;
            game = new Game1();
            // The game supplies its own Android view through its service container, and that view
            // fills the root layout.
            var view = (View)game.Services.GetService(typeof(View));
            LayoutRoot.AddView(view);

            // On API levels above 28 a network callback keeps
            // AppNetworkCallback.IsNetworkAvailable current.
            if ((int)Android.OS.Build.VERSION.SdkInt > (int)Android.OS.BuildVersionCodes.P)
            {
                var _connectivityManager = (ConnectivityManager)GetSystemService((Context.ConnectivityService));

                var builder = new NetworkRequest.Builder();
                _connectivityManager.RegisterNetworkCallback(builder.Build(), new AppNetworkCallback());
            }

            // The app was launched by an image share. The intent is stored as a pending result
            // with the share request code. IsGameBeginStartWith is set so that ApplyActivityResult
            // skips BacktoMainComp for this first result.
            if (Intent.Action == Intent.ActionSend)
            {
                // Get the image from intent
                LoaddedEffects.IsPlatformLoadImageStarted = true;
                RequestCode = 987654422;
                ResultCode = Android.App.Result.Ok;
                Data = Intent;
                game.IsActivityResult = true;
                game.IsGameBeginStartWith = true;
            }

            game.Run();


            // Any exception from the update or purchase check is swallowed so that startup
            // continues.
            try
            {
                if (PlatformSpec.IsThereAmandatoryAppUpdate())
                {
                    // This dialog cannot be cancelled, so the only way out is the button that
                    // opens the update dialog.
                    new AlertDialog.Builder(this, Android.Resource.Style.ThemeDeviceDefaultDialogAlert)
                   .SetPositiveButton(Strings.GetString("UpdateRequiredOkBtn"), (sender, args) =>
                   {
                       PlatformSpec.OpenUpdateDialog();
                   })
                   .SetMessage(Strings.GetString("UpdateRequiredMessage"))
                   .SetTitle(Strings.GetString("UpdateRequiredTitle"))
                   .SetCancelable(false)
                   .Show();
                }
                else if ( PlatformSpec.IsPro==false || PlatformSpec.IsPurchaseDateOld_than_3days == false)
                {
                    CheckIsInAppPurchasesValid();
                }
            }
            catch
            {
            }
        }

        // Verifies store purchases and updates the pro and subscription state in PlatformSpec. It
        // returns early when the startup check has been turned off or no connection is available.
        // Purchases of both kinds are merged. Unacknowledged purchases are finalized first.
        // Purchases that are still unacknowledged, or whose payment is pending, set
        // game.IsPaymentPending. Store exceptions end the check quietly, and the finally block
        // always disconnects.
        public async void CheckIsInAppPurchasesValid()
        {
            if (PlatformSpec.IsDontCheckPurchasesAtStartup == true)
            {
                return;
            }
            Plugin.InAppBilling.IInAppBilling billing = Plugin.InAppBilling.CrossInAppBilling.Current;
            var isConnected = PlatformSpec.InternetConnectionAvailable();
            if (isConnected == false)
            {
                return;
            }
            try
            {
                var connected = await billing.ConnectAsync();
                if (!connected)
                {
                    return;
                }

                var purchasedPermanentItems = await billing.GetPurchasesAsync(Plugin.InAppBilling.ItemType.InAppPurchase);
                var purchasedRecurringItems = await billing.GetPurchasesAsync(Plugin.InAppBilling.ItemType.Subscription);

                // Either list may be null; null lists are dropped before the two are flattened
                // into one sequence.
                var purchases = new[] { purchasedPermanentItems, purchasedRecurringItems }
                                     .Where(x => x != null)
                                     .SelectMany(x => x);

                DateTime? expirationDate = null;
                bool isSubscriptionFound = false;
                bool isProPermanentFound = false;
                // The stored expiration date is read once. When it is still in the future,
                // subscription purchases are counted but the date is not recomputed.
                bool isSubscriptionDateGreaterThanToday = PlatformSpec.ExpirationDate > DateTime.UtcNow;

                if (purchases != null && purchases.Count() > 0)
                {
                    foreach (var purchase in purchases)
                    {
                        if (purchase.State == Plugin.InAppBilling.PurchaseState.Purchased)
                        {
                            var isAcknowledged = purchase.IsAcknowledged != null ? (bool)purchase.IsAcknowledged : false;
                            if (isAcknowledged == false) //Consume
                            {
                                // Acknowledges the purchase with the store; IsAcknowledged reads
                                // the result.
                                var result = await Plugin.InAppBilling.CrossInAppBilling.Current.FinalizePurchaseAsync(new string[] { purchase.TransactionIdentifier });
                                isAcknowledged = IsAcknowledged(result);
                            }

                            if (isAcknowledged)
                            {
                                // A product id with the permanent pro marker counts as a lifetime
                                // unlock; any other acknowledged purchase is treated as a
                                // subscription.
                                if (purchase.ProductId.Contains("fotogenicpro"))
                                {
                                    isProPermanentFound = true;
                                }
                                else
                                {
                                    isSubscriptionFound = true;
                                    if (isSubscriptionDateGreaterThanToday == false)
                                    {
                                        // Passes the running expiration date along, so the latest
                                        // transaction among several subscriptions sets the
                                        // starting point.
                                        expirationDate = AdjustExpirationDate(purchase, expirationDate);
                                    }
                                }

                                // Once any acknowledged purchase is older than three days, the
                                // flag is set, which stops OnCreate from running this check on
                                // later starts when the user is pro.
                                if (purchase.TransactionDateUtc.AddDays(3) < DateTime.UtcNow)
                                {
                                    PlatformSpec.IsPurchaseDateOld_than_3days = true;
                                }
                            }
                            else
                            {
                                game.IsPaymentPending = true;
                            }
                        }
                        else if (purchase.State == Plugin.InAppBilling.PurchaseState.PaymentPending)
                        {
                            game.IsPaymentPending = true;
                        }


                    }
                }
                else
                {
                    // With no purchases at all, later startups skip this check, pro status is
                    // cleared, and the subscription date is set to yesterday with the inactive
                    // flag.
                    PlatformSpec.IsDontCheckPurchasesAtStartup = true;
                    PlatformSpec.IsPurchaseDateOld_than_3days = false;
                    PlatformSpec.IsProPermanent = false;
                    PlatformSpec.UpdateSubscriptionDate(DateTime.Today.AddDays(-1), false);
                }
                // A permanent purchase takes priority; the subscription date is written only when
                // a subscription was found and the stored date had already expired.
                if (isProPermanentFound)
                {
                    PlatformSpec.IsProPermanent = true;
                }
                else if (isSubscriptionFound == true && isSubscriptionDateGreaterThanToday == false)
                {
                    PlatformSpec.UpdateSubscriptionDate((DateTime)expirationDate, true);
                }

            }
            catch (Plugin.InAppBilling.InAppBillingPurchaseException)
            {
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                // Disconnect, it is okay if we never connected
                await billing.DisconnectAsync();
            }
        }
        // Reports the acknowledgement flag of the first entry returned by finalization. A null or
        // empty result counts as not acknowledged.
        private bool IsAcknowledged(IEnumerable<ValueTuple<string,bool>> acknowledgedList)
        {
            bool isAcknowledged = false;
            if (acknowledgedList != null && acknowledgedList.Count() > 0)
            {
                isAcknowledged = acknowledgedList.FirstOrDefault().Item2;
            }
            return isAcknowledged;
        }

        // Finds the expiry of a subscription. It starts from the later of the purchase's
        // transaction time and the running date, adds whole monthly or yearly periods until the
        // date is no longer in the past, then adds the extra grace time. For example, with a
        // 30-day period, a purchase made 70 days ago moves to 40 days ago, then 10 days ago, then
        // 20 days ahead, before the extra days are added.
        private DateTime? AdjustExpirationDate(Plugin.InAppBilling.InAppBillingPurchase purchase, DateTime? expirationDate)
        {
            if (expirationDate == null || purchase.TransactionDateUtc > (DateTime)expirationDate)
            {
                expirationDate = purchase.TransactionDateUtc;
            }

            if (purchase.ProductId.Contains("fotogenic_monthly"))
            {
                while (expirationDate < DateTime.UtcNow)
                {
                    expirationDate = ((DateTime)expirationDate).Add(PlatformSpec.MonthlySubscriptionDuralation);
                }
            }
            else if (purchase.ProductId.Contains("fotogenic_yearly"))
            {
                while (expirationDate < DateTime.UtcNow)
                {
                    expirationDate = ((DateTime)expirationDate).Add(PlatformSpec.YearlySubscriptionDuralation);
                }
            }
            expirationDate = ((DateTime)expirationDate).Add(PlatformSpec.ExtraDaysDuralation);
            return expirationDate;
        }

        // An image was shared while the activity was already running. The session index is reset
        // and the intent is stored as a pending result. Unlike in OnCreate, IsGameBeginStartWith
        // is left unchanged, so ApplyActivityResult calls BacktoMainComp first when that flag is
        // false.
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            if (intent.Action == Intent.ActionSend)
            {
                var clipItem = intent.ClipData.GetItemAt(0);

                LoaddedEffects.LastSesionIndex = 0;
                LoaddedEffects.IsPlatformLoadImageStarted = true;
                RequestCode = 987654422;
                ResultCode = Android.App.Result.Ok;
                Data = intent;
                game.IsActivityResult = true;


            }
        }
    
        // Finds the diagonal of the screen in inches from the pixel sizes and the physical dots
        // per inch on each axis.
        public double GetScreenSizeInch()
        {
            DisplayMetrics metrics = Resources.DisplayMetrics;
            double wi = (double)(metrics.WidthPixels) / (double)(metrics.Xdpi);
            double hi = (double)(metrics.HeightPixels) / (double)(metrics.Ydpi);
            return Math.Sqrt(Math.Pow(wi, 2) + Math.Pow(hi, 2));
        }

        // Runs once, on the first layout pass. It adds up the navigation bar insets (on API level
        // 30 and above) and the cutout safe insets into PlatformSpec.CompMargin, in dp. It then
        // updates the cached dp screen size when the laid-out pixel size differs from it. The game
        // is reinitialised when either step applies.
        private void LayoutRoot_LayoutChange(object sender, View.LayoutChangeEventArgs e)
        {
            LayoutRoot.LayoutChange -= LayoutRoot_LayoutChange;
            int currentHeigt = LayoutRoot.Height;
            int currentWidth = LayoutRoot.Width;

            // The cached dp size is turned back into pixels so it can be compared with the
            // layout's pixel size.
            float oldScreenHeight = screenHeight * ScreenScale;
            float oldScreenWidth = screenWidth * ScreenScale;

            bool isNewOrien = false;

            if (((int)Android.OS.Build.VERSION.SdkInt >= 28) && LayoutRoot.RootWindowInsets != null)
            {
                isNewOrien = true;
                var temp = SharedClasses.Margin.Empty;

                if ((int)Android.OS.Build.VERSION.SdkInt >= (int)BuildVersionCodes.R)
                {
                    var bars = LayoutRoot.RootWindowInsets.GetInsets(WindowInsets.Type.NavigationBars());
                    if (bars != null)
                    {
                        temp = temp + new SharedClasses.Margin(bars.Left, bars.Right, bars.Top, bars.Bottom);
                    }
                }

                var cutout = LayoutRoot.RootWindowInsets.DisplayCutout;
                if (cutout != null)
                {
                    // From API level 30 the bottom cutout inset is left out and only the
                    // navigation bar inset counts at the bottom.
                    temp = temp + new SharedClasses.Margin(cutout.SafeInsetLeft, cutout.SafeInsetRight, cutout.SafeInsetTop, (int)Android.OS.Build.VERSION.SdkInt >= (int)BuildVersionCodes.R ? 0 : cutout.SafeInsetBottom);
                }
                SharedClasses.PlatformSpec.CompMargin = temp / ScreenScale;
            }
            if (oldScreenHeight != currentHeigt || oldScreenWidth != currentWidth)
            {
                // A size of 0 or 1 px means the layout is not measured yet, so the cached size is
                // kept.
                if (currentHeigt > 1 && currentWidth > 1)
                {
                    isNewOrien = true;

                    screenHeight = currentHeigt / ScreenScale;
                    screenWidth = currentWidth / ScreenScale;
                }
            }

            if (isNewOrien == true)
            {
                game.ReInit();
            }
        }

        private void DrawTextOnGame()
        {
            int statusBarHeightResource = Resources.GetIdentifier("status_bar_height", "dimen", "android");
            float statusBarHeight = 0;
            if (statusBarHeightResource > 0)
            {
                statusBarHeight = Resources.GetDimensionPixelSize(statusBarHeightResource) / ScreenScale;
            }

            string endLine = "\n";
            SharedClasses.PlatformSpec.Info = "statusBarHeight = " + statusBarHeight + endLine + "Resources.DisplayMetrics.Density = " + ScreenScale + endLine + "LayoutRoot.Height = " + LayoutRoot.Height + endLine + "DisplayMetrics.HeightPixels = " + Resources.DisplayMetrics.HeightPixels + endLine;
        }

        // Returns the app label, the current culture's display name, the version name and, after "
        // - ", the version code. With isOnlyVersionCode it returns just the code. From API level
        // 28 the long version code is used. Any failure returns an empty string.
        public string GetAppVersionInfo(bool isOnlyVersionCode = false)
        {
            try
            {
                var pInfo = Android.App.Application.Context.ApplicationContext.
                    PackageManager.GetPackageInfo(Android.App.Application.Context.ApplicationContext.PackageName, 0);

                string version = "";
                if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.P)
                {
                    version = pInfo.LongVersionCode.ToString();
                }
                else
                {
                    version = pInfo.VersionCode.ToString();
                }
                if (isOnlyVersionCode)
                {
                    return version;
                }
                return
                pInfo.ApplicationInfo.LoadLabel(Android.App.Application.Context.ApplicationContext.PackageManager) +
                                              " " + System.Globalization.CultureInfo.CurrentCulture.DisplayName +
                                               " " + pInfo.VersionName +
                                               " - " + version;
            }
            catch
            {

            }

            return "";
        }

        public bool IsDiskFull()
        {
            return false;
        }

        // Turns a content or file URI into a file path where possible. Document URIs are handled
        // by provider authority, plain content URIs by querying the _data column, and file URIs
        // return their path. Any other case, or any exception, returns an empty string.
        public string GetActualPathFromFile(Android.Net.Uri uri)
        {
            try
            {
                if (DocumentsContract.IsDocumentUri(this, uri))
                {
                    // ExternalStorageProvider
                    if (IsExternalStorageDocument(uri))
                    {
                        var docId = DocumentsContract.GetDocumentId(uri);
                        // A document id such as primary:Pictures/a.jpg splits into the volume type
                        // and a relative path. Only the primary volume is resolved, here to the
                        // external storage directory followed by /Pictures/a.jpg.
                        var split = docId.Split(':');
                        var type = split[0];

                        if ("primary".Equals(type, StringComparison.OrdinalIgnoreCase))
                        {
                            return Android.OS.Environment.ExternalStorageDirectory + "/" + split[1];
                        }
                    }
                    // DownloadsProvider
                    else if (IsDownloadsDocument(uri))
                    {
                        var id = DocumentsContract.GetDocumentId(uri);
                        // The download document id is parsed as a number and appended to the
                        // public downloads URI before the query.
                        var contentUri = ContentUris.WithAppendedId(
                            Android.Net.Uri.Parse("content://downloads/public_downloads"), long.Parse(id));

                        return GetDataColumn(this, contentUri, null, null);
                    }
                    // MediaProvider
                    else if (IsMediaDocument(uri))
                    {
                        var docId = DocumentsContract.GetDocumentId(uri);
                        var split = docId.Split(':');
                        var type = split[0];

                        Android.Net.Uri contentUri = null;
                        // The part before the colon picks the media collection, and the part after
                        // it is the row id passed to the _id selection.
                        if ("image".Equals(type))
                        {
                            contentUri = MediaStore.Images.Media.ExternalContentUri;
                        }
                        else if ("video".Equals(type))
                        {
                            contentUri = MediaStore.Video.Media.ExternalContentUri;
                        }
                        else if ("audio".Equals(type))
                        {
                            contentUri = MediaStore.Audio.Media.ExternalContentUri;
                        }

                        var selection = "_id=?";
                        var selectionArgs = new[] { split[1] };

                        return GetDataColumn(this, contentUri, selection, selectionArgs);
                    }
                }
                else if ("content".Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase))
                {
                    // Return the remote address
                    if (IsGooglePhotosUri(uri))
                    {
                        // For this authority the last path segment is returned instead of a query
                        // result.
                        return uri.LastPathSegment;
                    }

                    return GetDataColumn(this, uri, null, null);
                }
                else if ("file".Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase))
                {
                    return uri.Path;
                }
            }
            catch
            {
                return "";
            }

            return "";
        }

        /// <summary>
        /// Get the value of the data column for this Uri. This is useful for
        /// MediaStore Uris, and other file-based ContentProviders.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="uri">The Uri to query.</param>
        /// <param name="selection">(Optional) Filter used in the query.</param>
        /// <param name="selectionArgs">(Optional) Selection arguments used in the query.</param>
        /// <returns>The value of the _data column, which is typically a file path.</returns>
        public static string GetDataColumn(Android.Content.Context context, Android.Net.Uri uri, string selection,
            string[] selectionArgs)
        {
            // Returns null when the query gives no cursor or no rows. The cursor is closed in
            // every case, including when an exception is thrown.
            ICursor cursor = null;
            string column = "_data";
            string[] projection = {
            column
            };

            try
            {
                cursor = context.ContentResolver.Query(uri, projection, selection, selectionArgs,
                    null);
                if (cursor != null && cursor.MoveToFirst())
                {
                    var index = cursor.GetColumnIndexOrThrow(column);
                    return cursor.GetString(index);
                }
            }
            finally
            {
                if (cursor != null)
                    cursor.Close();
            }
            return null;
        }


        /// <summary>
        /// @param uri The Uri to check.
        /// @return Whether the Uri authority is ExternalStorageProvider.
        /// </summary>
        public static bool IsExternalStorageDocument(Android.Net.Uri uri)
        {
            return "com.android.externalstorage.documents".Equals(uri.Authority);
        }

        /// <summary>
        /// @param uri The Uri to check.
        /// @return Whether the Uri authority is DownloadsProvider.
        /// </summary>
        public static bool IsDownloadsDocument(Android.Net.Uri uri)
        {
            return "com.android.providers.downloads.documents".Equals(uri.Authority);
        }

        /// <summary>
        /// @param uri The Uri to check.
        /// @return Whether the Uri authority is MediaProvider.
        /// </summary>
        public static bool IsMediaDocument(Android.Net.Uri uri)
        {
            return "com.android.providers.media.documents".Equals(uri.Authority);
        }

        /// <summary>
        /// @param uri The Uri to check.
        /// @return Whether the Uri authority is Google Photos.
        /// </summary>
        public static bool IsGooglePhotosUri(Android.Net.Uri uri)
        {
            return "com.google.android.apps.photos.content".Equals(uri.Authority);
        }

        public bool IsCameraAvailable()
        {

            // Reports whether any installed activity can handle the camera capture intent.
            IList<ResolveInfo> availableActivities = PackageManager.QueryIntentActivities(new Intent(MediaStore.ActionImageCapture), PackageInfoFlags.MatchDefaultOnly);

            return availableActivities.Count > 0;
        }

        // Key releases are handled only while a macro is playing or after more than 25 ticks of
        // the touch-release timer; other releases are swallowed. Each handled key resets the
        // timer. Back goes to PlatformSpec.GotoBack, and other keys go to the base handler.
        public override bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (SharedClasses.LoaddedEffects.IsMacroPlaying || SharedClasses.LoaddedEffects.LastTouchReleasedTimer > 25)
            {
                SharedClasses.LoaddedEffects.LastTouchReleasedTimer = 0;
                if (keyCode == Keycode.Back)
                {
                    PlatformSpec.GotoBack(PlatformSpec.IsDemo);
                    return false;
                }
                else
                {
                    return base.OnKeyUp(keyCode, e);
                }
            }
            else
            {
                return false;
            }

        }

        // After a permission request the matching PlatformSpec action is retried, called with
        // false. Request codes not listed here are ignored.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == 987654419)
            {
                PlatformSpec.LoadImageFromLibrary(false);
            }
            else if (requestCode == 987654418)
            {
                PlatformSpec.Save(false);
            }
            else if (requestCode == 987654417)
            {
                PlatformSpec.LoadImageFromCamera(false);
            }
        }
        public void PickImageFromGallery()
        {
            pickMedia.Launch(new AndroidX.Activity.Result.PickVisualMediaRequest.Builder()
              .SetMediaType(AndroidX.Activity.Result.Contract.ActivityResultContracts.PickVisualMedia.ImageOnly.Instance)
              .Build());
        }

        // Photo picker callback. The selected item arrives as a URI, and a missing one is stored
        // as a cancelled result. Either way the picker request code is stored and a pending result
        // is signalled to the game.
        void PickMediaResultCalled(object sender, Java.Lang.Object e)
        {
            var response = e as Android.Net.Uri;


            RequestCode = 987654420;
            game.IsActivityResult = true;
            if (response != null)
            {
                ResultCode = Android.App.Result.Ok;
                // The URI is wrapped in an intent so that this result has the same shape as one
                // delivered through OnActivityResult.
                Data = new Intent(null, response);
            }
            else
            {
                ResultCode = Android.App.Result.Canceled;
                Data = null;
            }
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Only these two request codes are stored as pending results; all other results are
            // ignored.
            if (requestCode == 987654421 || requestCode == 987654420)
            {

                RequestCode = requestCode;
                ResultCode = resultCode;
                Data = data;
                game.IsActivityResult = true;
            }
        }

        // Hands the stored result to PlatformSpec.FinishedPickingImage. For a shared image
        // received after startup, the game first returns to its main composition.
        public void ApplyActivityResult()
        {

            if (RequestCode == 987654422 && game.IsGameBeginStartWith == false)
            {
                game.BacktoMainComp();
            }
            PlatformSpec.FinishedPickingImage(RequestCode, ResultCode, Data);
        }

        public void RemoveKeyboard(TextView textView)
        {
            InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(textView.WindowToken, HideSoftInputFlags.NotAlways);
        }

        public void ShowKeyboard(TextView textView)
        {
            InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
            imm.ShowSoftInput(textView, ShowFlags.Implicit);
        }

        // Density in pixels per dp; for example, 2.625 turns 1080 px into about 411 dp.
        public float ScreenScale
        {
            get
            {
                return Resources.DisplayMetrics.Density;
            }
        }

        float screenWidth;

        public float ScreenWidth
        {
            get
            {
                // A value of 0 means the size has not been computed yet. LayoutRoot_LayoutChange
                // may overwrite this cached value with the measured layout size.
                if (screenWidth == 0)
                {
                    screenWidth = Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density;
                }
                return screenWidth;
            }
        }

        float screenHeight;

        public float ScreenHeight
        {
            get
            {
                if (screenHeight == 0)
                {
                    screenHeight = Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density;
                }
                return screenHeight;
            }
        }

        private int NavBarHeight
        {
            get
            {
                if (navBarHeight == -1)
                {
                    navBarHeight = 0;
                    if ((int)Android.OS.Build.VERSION.SdkInt >= 19)
                    {
                        // Get the navigation bar height from Library Resources by name "navigation_bar_height"
                        var navigationHeightResource = Resources.GetIdentifier("navigation_bar_height", "dimen", "android");
                        if (navigationHeightResource > 0)
                        {
                            navBarHeight = Resources.GetDimensionPixelSize(navigationHeightResource);
                        }
                    }
                }
                return navBarHeight;
            }
        }
    }

    /// <summary>
    /// Registers itself for activity lifecycle callbacks. On create, start and resume it points the
    /// billing plugin at that activity so purchase flows use the one in front.
    /// </summary>
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        public MainApplication(IntPtr handle, JniHandleOwnership transer) : base(handle, transer)
        {
        }

		public override void OnCreate()
		{
			base.OnCreate();
			RegisterActivityLifecycleCallbacks(this);
		}

		public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            Plugin.InAppBilling.InAppBillingImplementation.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
            Plugin.InAppBilling.InAppBillingImplementation.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            Plugin.InAppBilling.InAppBillingImplementation.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
        }
    }
}
