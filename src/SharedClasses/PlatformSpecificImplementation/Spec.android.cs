/*
 * Implements the Android side of a static platform layer that shared game code calls for screen
 * metrics, scaled UI sizes, persisted settings, licence and subscription state, native text and
 * font widgets, image picking, session backups, saving and sharing. Settings go through
 * SharedPreferences, with one preferences file per key, and most other features build on those
 * helpers. Images from the camera, the gallery or an open-with intent pass through Android bitmaps
 * into XNA render targets, and ImageSelected reports each texture or a null one. GPU detection
 * picks a profile that sets MaxImageSize, MaxPatchBlurSize and PaintViewMaxSize, which the
 * decoders then use. MainActivity must be assigned before nearly any member runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using XnaUI;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using FaceArt;
using XNAAnimation;
using Microsoft.Xna.Framework.Input;
using System.Collections;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Text;
using Android.Views.InputMethods;
using Java.Nio;
using SharedClasses;
using Android.Net;
using Android.Provider;
using Java.IO;
using System.IO;
using AndroidX.Core.Content;
using AndroidX.Core.App;
using Android.Content.PM;
using Android.Database;
using Android.Graphics;
using Encoding = System.Text.Encoding;
using Color = Microsoft.Xna.Framework.Color;
using File = System.IO.File;
using Path = System.IO.Path;
using Android.Media;
using Microsoft.Xna.Framework.Audio;
using FaceArt.Shared;
using System.Net;
using Android.Opengl;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

namespace SharedClasses
{
    public static class PlatformSpec
    {
        #region Privates
        /// <summary>
        /// Host layout into which AddTextBox and AddFontList insert their native views; it must be
        /// set through MainView before those calls.
        /// </summary>
        static RelativeLayout mainView;
        static MainActivity mainActivity;
        /// <summary>
        /// ChoosenImage and ChoosenUri hold the capture target chosen in LoadImageFromCamera (a
        /// file below API 29, a MediaStore URI from 29) so that FinishedPickingImage can read the
        /// photo back.
        /// </summary>
        static Java.IO.File ChoosenImage;
        static Android.Net.Uri ChoosenUri;
        /// <summary>
        /// LastSavedFile and LastSavedFileUri record where Save wrote the last image, a file below
        /// API 29 and a MediaStore URI from 29; Share sends whichever one the current save path
        /// filled.
        /// </summary>
        static Java.IO.File LastSavedFile;
        static Android.Net.Uri LastSavedFileUri;
        static byte[] OutlineText;
        #endregion

        #region Events

        /// <summary>
        /// Empty until the getter first runs, which substitutes "abel"; DrawText and
        /// PaintBrushFromString compare font names against it to choose the system default
        /// typeface.
        /// </summary>
        static string _defaultFontName = "";
        public static string DefaultFontName
        {
            get
            {
                if (_defaultFontName == "") _defaultFontName = "abel";
                return _defaultFontName;
            }
        }
        public static string AppName = "Fotogenic";
        public static string SaveFolder = "Fotogenic";

        #region DeviceID   
        /// <summary>
        /// Per-position source table for DeviceID: an entry of -1 keeps the character of
        /// tempDeviceID at that position, and any other entry is an index into the string from
        /// GetAndroidID. Its positions line up with the characters of tempDeviceID, so the two must
        /// change together.
        /// </summary>
        static int[] AndroidIndex = new int[] {
            -1,-1,-1, 4,
            -1, 5,-1, 3,
            -1, 7,-1,11,
            -1,14,-1,-1,
             1,-1, 0,-1,
             2,-1, 6,-1,
             8,-1, 2,-1,
             1,-1, 4,-1,
            12,-1,13,12,
            11
        };
        /// <summary>
        /// Cached on first read, so GetAndroidID and the ContentResolver are consulted at most once
        /// per process.
        /// </summary>
        static string deviceID = null;
        static string tempDeviceID = "0da13810-6655-4b6e-a583-5068cccaf188";
        /// <summary>
        /// Builds a string as long as tempDeviceID by mixing its characters with characters of the
        /// Android ID. Both the permanent pro marker and the XOR key of the encrypted settings
        /// derive from this value, so any change to the mixing makes values stored on existing
        /// installs unreadable.
        /// </summary>
        public static string DeviceID
        {
            get
            {
                if (deviceID == null)
                {
                    var androidID = GetAndroidID();
                    deviceID = "";
                    // For each position the table decides whether the template character or a
                    // character of the Android ID goes in; the result keeps the template's length
                    // and its fixed characters.
                    for (int i = 0; i < tempDeviceID.Length; i++)
                    {
                        if (AndroidIndex[i] == -1)
                        {
                            deviceID += tempDeviceID[i];
                        }
                        else
                        {
                            deviceID += androidID[AndroidIndex[i]];
                        }
                    }
                }

                return deviceID;
            }
        }

        /// <summary>
        /// Returns the secure Android ID with a fixed suffix appended. The suffix alone is longer
        /// than the highest index in AndroidIndex, so DeviceID can always index into the result.
        /// When reading the ID throws, for example before MainActivity is set, the suffix alone is
        /// returned.
        /// </summary>
        private static string GetAndroidID()
        {
            var androidID = "dxeb45k9233r97579858k9233r9713431431383534";

            try
            {
                // String concatenation turns a null ID into the suffix alone, so the result is
                // never null.
                androidID = Android.Provider.Settings.Secure.GetString(MainActivity.ContentResolver, Android.Provider.Settings.Secure.AndroidId) + androidID;
            }
            catch
            {
                return androidID;
            }

            return androidID;
        }

        #endregion

        public static RelativeLayout MainView
        {
            get
            {
                return mainView;
            }
            set
            {
                mainView = value;
            }
        }

        /// <summary>
        /// Almost every member of this class reaches Android through this activity, so it must be
        /// set before the first call that touches preferences, assets, dialogs or intents.
        /// </summary>
        public static MainActivity MainActivity
        {
            get
            {
                return mainActivity;
            }
            set
            {
                mainActivity = value;
            }
        }

        /// <summary>
        /// Raised by GotoBack; while any handler is attached, the default press-back-twice-to-exit
        /// behaviour is skipped.
        /// </summary>
        public static event EventHandler<SystemBackKeyPressed> BackPressed;
        /// <summary>
        /// ShowMessageDialog only forwards to this event, so messages are dropped when nothing has
        /// subscribed.
        /// </summary>
        public static event EventHandler<ShowMessageEventArgs> ShowMessage;
        /// <summary>
        /// Raised after a successful Save, carrying SaveFolder as the path.
        /// </summary>
        public static event EventHandler<PathEventArgs> ImageSaved;

        #region AppID
        public static int AppId
        {
            get
            {
                return 1276535246;
            }
        }
        #endregion

        /// <summary>
        /// Default blend state for drawing; AlphaBlend expects premultiplied colours, which is what
        /// Color.FromNonPremultiplied produces for the colours below.
        /// </summary>
        public static BlendState BlendState = BlendState.AlphaBlend;

        #region Colors
        public static Color ScaleArrowColor = Color.White;
        /// <summary>
        /// FromNonPremultiplied scales RGB by alpha, so a value such as (157,157,157,128) is stored
        /// as roughly (79,79,79,128); with alpha 255 the colour is unchanged.
        /// </summary>
        public static Color ScaleFrameColor = Color.FromNonPremultiplied(187, 206, 236, 255);
        public static Color TestColor = Color.FromNonPremultiplied(157, 157, 157, 255);
  
        public static Color UIBorderColor = Color.FromNonPremultiplied(157, 157, 157, 128);
        public static Color UINextButtonColor = Color.FromNonPremultiplied(150, 255, 150, 128);
        public static Color UIBackButtonColor = Color.FromNonPremultiplied(180, 50, 50, 128);
        public static Color UIItemsBgColor = Color.FromNonPremultiplied(255, 255, 255, 128);
        public static Color UITextColor = Color.FromNonPremultiplied(50, 50, 50, 255);
        public static Color UIThumbColor = Color.FromNonPremultiplied(122, 171, 214, 255);
        public static Color UIThumbColorDark = Color.FromNonPremultiplied(95, 157, 212, 255);
        public static Color UISliderTextColor = Color.FromNonPremultiplied(0, 0, 0, 128);
        public static Color UIGrayColor = Color.FromNonPremultiplied(84, 80, 79, 255);
        public static Color UIGrayColorOpacity = Color.FromNonPremultiplied(84, 80, 79, 128);
        public static Color OnScreenTextColor = Color.FromNonPremultiplied(230, 230, 230, 200);
        /// <summary>
        /// The Vector4 overload takes components in the range 0 to 1, so this is a dark grey at 40%
        /// opacity before premultiplication.
        /// </summary>
        public static Color OnScreenTextBgColor = Color.FromNonPremultiplied(new Vector4(0.1f, 0.1f, 0.1f, 0.4f));

        #endregion

        #region Guide

        /// <summary>
        /// Nothing to reset on Android, because the macro reads the live touch state every time.
        /// </summary>
        public static void ResetTouchCollectionForMacro()
        {
        }
        /// <summary>
        /// Returns the current TouchPanel state directly, with no recording or playback layer in
        /// between.
        /// </summary>
        public static TouchCollection GetTouchCollectionForMacro()
        {
            return TouchPanel.GetState();
        }

        #endregion

        #region In App Billing

        /// <summary>
        /// Preference key of the permanent pro marker.
        /// </summary>
        static string IsProPermanentKey = "UUID";
        /// <summary>
        /// Preference key of the encoded subscription expiry written by SetExpirationDate.
        /// </summary>
        static string SubscriptionExpirationKey = "AST";

        
        /// <summary>
        /// Tri-state cache: null until IsProPermanent first reads preferences.
        /// </summary>
        static bool? isProPermanent = null;
        /// <summary>
        /// True only when the stored marker equals the current DeviceID; a missing key yields the
        /// string "null" from GetStringData and therefore false. The answer is cached for the
        /// process, and the setter keeps the cache in step with what it writes.
        /// </summary>
        public static bool IsProPermanent
        {
            get
            {
                if (!isProPermanent.HasValue)
                {
                    isProPermanent = false;

                    var uUID = GetStringData(IsProPermanentKey);
                    if (uUID == "null")//Pro değil 
                    {
                        isProPermanent = false;
                    }
                    else
                    {
                        if (uUID == DeviceID)//Freeden Proya geçmiş
                        {
                            isProPermanent = true;
                        }
                        else
                        {
                            isProPermanent = false;
                        }
                    }
                }
                return isProPermanent.Value;
            }
            set
            {
                if (value)
                {
                    SetStringData(IsProPermanentKey, DeviceID);
                    // A fresh random GUID is also stored under a separate key each time pro is
                    // granted.
                    SetStringData("ProKey", Guid.NewGuid().ToString());
                    isProPermanent = true;
                }
                else
                {
                    // Writing the literal "null" makes later reads look exactly like a key that
                    // was never set.
                    SetStringData(IsProPermanentKey, "null");
                    isProPermanent = false;
                }
            }
        }

        /// <summary>
        /// Set to true the first time the getter sees ExpirationDate in the future; the getter
        /// never sets it back to false, so that answer holds until the process restarts.
        /// </summary>
        static bool isProSubscription = false;
        public static bool IsProSubscription
        {
            get
            {
                if (ExpirationDate > DateTime.UtcNow)
                {
                    isProSubscription = true;
                }
                return isProSubscription;
            }
        }

        /// <summary>
        /// Pro when either the permanent marker matches this device or a subscription is active.
        /// </summary>
        public static bool IsPro
        {
            get
            {
                return IsProPermanent || IsProSubscription;
            }
        }

        /// <summary>
        /// Plain persisted flag; this class only reads and writes it.
        /// </summary>
        public static bool IsPurchaseDateOld_than_3days
        {
            get
            {
                return GetBoolData("IsPurchaseDateOld_than_3days");
            }
            set
            {
                SetBoolData("IsPurchaseDateOld_than_3days", value);
            }
        }


        #region Check Update
        /// <summary>
        /// Both keys get the 6-character version string appended, so each app version keeps its own
        /// check date and its own update flag.
        /// </summary>
        static string LastUpdateCheckKey = "LUChk";
        static string AppUpdateAvailableKey = "UAvailable";
        /// <summary>
        /// Reads an encoded date; when the key is absent, the default is stored so the same
        /// baseline is returned on every later call. Example: a first call with now minus 7 days
        /// stores that date, and the next call returns it from preferences.
        /// </summary>
        private static DateTime GetDateTimeFromAKey(string key, DateTime defVal)
        {
            var dateStr = GetStringData(key);
            DateTime setdate = defVal;
            if (dateStr != "null")
            {
                setdate = EStrToDateTime(dateStr);
            }
            else
            {
                SetStringData(key, DateTimeToEStr(setdate));
            }
            return setdate;
        }

        /// <summary>
        /// Reports whether a mandatory update was announced for this version. A positive answer is
        /// persisted and never rechecked. Otherwise a network probe runs only when the last check
        /// is more than 10 days old. Because the first baseline is set 7 days in the past, the
        /// first probe happens about 3 days after the first call: baseline now−7, plus 10, gives
        /// now+3, which is not yet earlier than now.
        /// </summary>
        public static bool IsThereAmandatoryAppUpdate()
        {
            var versionInfo = MainActivity.GetAppVersionInfo(true);
            // A version string of any length other than 6 skips the whole check.
            if (versionInfo.Length != 6)
                return false;
            var updateKey = AppUpdateAvailableKey + versionInfo;
            var checkKey = LastUpdateCheckKey + versionInfo;
            if (GetBoolData(updateKey))
            {
                return true;
            }
            else
            {
                var lastCheck = GetDateTimeFromAKey(checkKey, DateTime.UtcNow.AddDays(-7));
                if (lastCheck.AddDays(10) < DateTime.UtcNow)
                {
                    // The check time is recorded before the probe, so a failed or slow probe still
                    // waits another 10 days before the next one.
                    SetStringData(checkKey, DateTimeToEStr(DateTime.UtcNow));
                    // The update is signalled only by whether a per-version text file exists on
                    // the server; IsValidUrl answers with a HEAD request.
                    if (IsValidUrl("http://www.zalvotix.com/Ftgnc/Update" + versionInfo + ".txt"))
                    {
                        SetBoolData(updateKey, true);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Sends a HEAD request with a 1000 ms timeout and returns true only for HTTP 200.
        /// WebRequest throws for error statuses, timeouts and unreachable hosts, and every
        /// exception is mapped to false. The call blocks the calling thread for up to the timeout.
        /// </summary>
        public static bool IsValidUrl(string url)
        {
            try
            {
                var request = WebRequest.Create(url);
                request.Timeout = 1000;
                request.Method = "HEAD";
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    var result = response.StatusCode == HttpStatusCode.OK;
                    response.Close();
                    return result;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region Subscription

        /// <summary>
        /// Real subscriptions run 30 days; IsTestSubscription shrinks every period to minutes so
        /// expiry can be watched within one session.
        /// </summary>
        public static TimeSpan MonthlySubscriptionDuralation
        {
            get
            {
                if (IsTestSubscription)
                    return new TimeSpan(0, 0, 5, 0);//Minute
                else
                    return new TimeSpan(30, 0, 0, 0);//Day
            }
        }
        /// <summary>
        /// Period granted on purchase: 30 days plus ExtraDaysDuralation, which is 33 days normally
        /// and 6 minutes in test mode.
        /// </summary>
        static TimeSpan MonthlySubscriptionDuralationWithExtra
        {
            get
            {
                if (IsTestSubscription)
                    return new TimeSpan(0, 0, 5, 0).Add(ExtraDaysDuralation);
                else
                    return new TimeSpan(30, 0, 0, 0).Add(ExtraDaysDuralation);
            }
        }
        /// <summary>
        /// 365 days normally, 30 minutes in test mode.
        /// </summary>
        public static TimeSpan YearlySubscriptionDuralation
        {
            get
            {
                if (IsTestSubscription)
                    return new TimeSpan(0, 0, 30, 0);//Minute
                else
                    return new TimeSpan(365, 0, 0, 0);//Day
            }
        }
        /// <summary>
        /// 365 plus 3 gives 368 days; UpdateSubscriptionDate also uses this as the base of its
        /// upper bound for a believable expiry.
        /// </summary>
        static TimeSpan YearlySubscriptionDuralationWithExtra
        {
            get
            {
                if (IsTestSubscription)
                    return new TimeSpan(0, 0, 30, 0).Add(ExtraDaysDuralation);
                else
                    return new TimeSpan(365, 0, 0, 0).Add(ExtraDaysDuralation);
            }
        }
        /// <summary>
        /// Fallback period, 7 days or 2 minutes in test mode, that UpdateSubscriptionDate assigns
        /// when a reported expiry is implausible.
        /// </summary>
        static TimeSpan WrongCalcDaysDuralation
        {
            get
            {
                if (IsTestSubscription)
                    return new TimeSpan(0, 0, 2, 0);
                else
                    return new TimeSpan(7, 0, 0, 0);
            }
        }
        /// <summary>
        /// Grace period added on top of each purchased period.
        /// </summary>
        public static TimeSpan ExtraDaysDuralation
        {
            get
            {
                if (IsTestSubscription)
                    return new TimeSpan(0, 0, 1, 0);
                else
                    return new TimeSpan(3, 0, 0, 0); // 3 extra days
            }
        }

        /// <summary>
        /// Switches every duration above to its short test value.
        /// </summary>
        static bool IsTestSubscription = false;
        /// <summary>
        /// Cache of the expiry; null means ExpirationDate must reload it from preferences.
        /// </summary>
        static DateTime? _expirationDate = null;

        /// <summary>
        /// Single write path for the expiry: it persists the encoded string and updates the cache
        /// together, so later ExpirationDate reads agree with preferences. A future date also
        /// clears IsDontCheckPurchasesAtStartup.
        /// </summary>
        static void SetExpirationDate(DateTime expirationDate)
        {
            if (expirationDate > DateTime.UtcNow)
            {
                IsDontCheckPurchasesAtStartup = false;
            }
            var expirationDateStr = DateTimeToEStr(expirationDate);
            SetStringData(SubscriptionExpirationKey, expirationDateStr);
            _expirationDate = expirationDate;
        }

        public static string PromoAppName = "Create A New Face"; // Promo app name
        
        /// <summary>
        /// Tries the Play Store app first through a market: URI; when no activity can handle it,
        /// StartActivity throws and the same listing opens as a web page instead.
        /// </summary>
        internal static void GotoPromoApp()
        {
            Intent intent = null;
            var packageName = "com.zalvotix.fotogenic";
            try
            {
                //Check if the Google Play Store is installed
                String url = "market://details?id=" + packageName;
                intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                intent.AddFlags(ActivityFlags.NewTask);
                MainActivity.StartActivity(intent);
            }
            catch
            {
                String url = "http://play.google.com/store/apps/details?id=" + packageName;
                intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                intent.AddFlags(ActivityFlags.NewTask);
                MainActivity.StartActivity(intent);
            }

        }
        /// <summary>
        /// Opens a Play Store developer page; there is no fallback here, so a missing handler
        /// throws to the caller.
        /// </summary>
        internal static void OpenMoreApps()
        {
            string _url = "https://play.google.com/store/apps/dev?id=DevID";
            Intent _intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(_url));
            _intent.AddFlags(ActivityFlags.NewTask);
            MainActivity.StartActivity(_intent);
        }
        /// <summary>
        /// Expiry becomes now plus 33 days, replacing rather than extending any current expiry.
        /// </summary>
        public static void AddMonthlySubscription()
        {
           
                SetExpirationDate(DateTime.UtcNow.Add(MonthlySubscriptionDuralationWithExtra));

        }

        /// <summary>
        /// Same as the monthly case with 368 days.
        /// </summary>
        public static void AddYearlySubscription()
        {
            
                SetExpirationDate(DateTime.UtcNow.Add(YearlySubscriptionDuralationWithExtra));
            
        }

        /// <summary>
        /// Lazily loads the expiry. A missing key gives now minus 10 days, so a fresh install reads
        /// as expired. The cached value is reused until SetExpirationDate or
        /// DisableSubscriptionTemporarily changes it.
        /// </summary>
        public static DateTime ExpirationDate
        {
            get
            {
                if (!_expirationDate.HasValue)
                {
                    var dateStr = GetStringData(SubscriptionExpirationKey);
                    if (dateStr != "null")
                    {
                        _expirationDate = EStrToDateTime(dateStr);
                    }
                    else
                    {
                        _expirationDate = DateTime.UtcNow.AddDays(-10);
                    }
                }
                return _expirationDate.Value;
            }
        }

        /// <summary>
        /// Stores an expiry reported by the purchase check. When an active subscription is claimed,
        /// a date in the past or more than 378 days ahead (368 plus 10) is replaced by now plus 7
        /// days; an expiry 400 days out, for example, becomes now+7. Without the flag the date is
        /// stored unchanged, past dates included.
        /// </summary>
        public static void UpdateSubscriptionDate(DateTime expirationDate, bool isActiveSubscriptionAvailable = false)
        {
            if (isActiveSubscriptionAvailable)
            {
                if (expirationDate < DateTime.UtcNow)
                {
                    expirationDate = DateTime.UtcNow.Add(WrongCalcDaysDuralation);
                }
                else if (expirationDate > DateTime.UtcNow.Add(YearlySubscriptionDuralationWithExtra).AddDays(10))
                {
                    expirationDate = DateTime.UtcNow.Add(WrongCalcDaysDuralation);
                }
            }
            SetExpirationDate(expirationDate);
        }

        /// <summary>
        /// Persisted flag; SetExpirationDate clears it whenever it writes a future expiry.
        /// </summary>
        public static bool IsDontCheckPurchasesAtStartup
        {
            get
            {
                return GetBoolData("IsDontCheckPurchasesAtStartup");
            }
            set
            {
                SetBoolData("IsDontCheckPurchasesAtStartup", value);
            }
        }

        /// <summary>
        /// Stores "null" and drops the cache, so the next ExpirationDate read falls back to now
        /// minus 10 days.
        /// </summary>
        public static void DisableSubscriptionTemporarily()
        {
            SetStringData(SubscriptionExpirationKey, "null");
            _expirationDate = null;
        }

        /// <summary>
        /// Serialises a date as 14 digits in yyyyMMddHHmmss order and swaps each digit for a fixed
        /// letter, so the stored value does not read as a date. Any non-digit becomes '?'.
        /// EStrToDateTime must use the exact inverse map; changing one side alone makes every
        /// stored date unreadable.
        /// </summary>
        static string DateTimeToEStr(DateTime dateTime)
        {
            var str = dateTime.ToString("yyyyMMddHHmmss");
            var str2 = "";
            foreach (var c in str)
            {
                switch (c)
                {
                    case '0':
                        str2 += 'p';
                        break;
                    case '1':
                        str2 += 'h';
                        break;
                    case '2':
                        str2 += 'o';
                        break;
                    case '3':
                        str2 += 't';
                        break;
                    case '4':
                        str2 += 'x';
                        break;
                    case '5':
                        str2 += 'g';
                        break;
                    case '6':
                        str2 += 'e';
                        break;
                    case '7':
                        str2 += 'n';
                        break;
                    case '8':
                        str2 += 'i';
                        break;
                    case '9':
                        str2 += 'c';
                        break;
                    default:
                        str2 += '?';
                        break;
                }
            }

            return str2;
        }
        /// <summary>
        /// Reverses DateTimeToEStr. Unknown characters become '9', and the result is accepted only
        /// when it has exactly 14 characters and forms a valid date; otherwise the fallback is now
        /// minus 10 days, which reads as an expired subscription. Example: a corrupted first month
        /// digit that maps to 9 gives a month of 90 or more, the constructor throws, and the
        /// fallback is returned.
        /// </summary>
        static DateTime EStrToDateTime(string str)
        {
            var str2 = "";
            foreach (var c in str)
            {
                switch (c)
                {
                    case 'p':
                        str2 += '0';
                        break;
                    case 'h':
                        str2 += '1';
                        break;
                    case 'o':
                        str2 += '2';
                        break;
                    case 't':
                        str2 += '3';
                        break;
                    case 'x':
                        str2 += '4';
                        break;
                    case 'g':
                        str2 += '5';
                        break;
                    case 'e':
                        str2 += '6';
                        break;
                    case 'n':
                        str2 += '7';
                        break;
                    case 'i':
                        str2 += '8';
                        break;
                    case 'c':
                        str2 += '9';
                        break;
                    default:
                        str2 += '9';
                        break;
                }
            }

            var result = DateTime.UtcNow.AddDays(-10);
            // Every character was mapped to a digit above, so the Convert calls cannot fail; only
            // the length and the date's value range can reject the input.
            if (str2.Length == 14)
            {
                int year = Convert.ToInt32(str2.Substring(0, 4));
                int month = Convert.ToInt32(str2.Substring(4, 2));
                int day = Convert.ToInt32(str2.Substring(6, 2));
                int hour = Convert.ToInt32(str2.Substring(8, 2));
                int minute = Convert.ToInt32(str2.Substring(10, 2));
                int second = Convert.ToInt32(str2.Substring(12, 2));
                try
                {
                    // The empty catch covers out-of-range parts such as month 13 or day 32,
                    // leaving the fallback in place.
                    result = new DateTime(year, month, day, hour, minute, second);
                }
                catch
                { }
            }

            return result;
        }
        #endregion

        #endregion

        #region Settings
        /// <summary>
        /// Sends the user to the home screen with a HOME intent instead of finishing the activity,
        /// so the app simply moves to the background.
        /// </summary>
        public static void ExitApp()
        {
            Intent _intent = new Intent("android.intent.action.MAIN");
            _intent.AddCategory("android.intent.category.HOME");
            _intent.SetFlags(ActivityFlags.NewTask);
            MainActivity.StartActivity(_intent);
        }

        /// <summary>
        /// Persisted flag; OpenRateDialog sets it, and LoadLastSesionStatus sets it when the
        /// session file is new but the app's Pictures folder already exists.
        /// </summary>
        public static bool IsRated
        {
            get
            {
                return GetBoolData("Rated");
            }
            set
            {
                SetBoolData("Rated", value);
            }
        }

        static bool? isShowFeedBack = null;//ayarlarda sorsun
        /// <summary>
        /// Fixed to true on Android.
        /// </summary>
        public static bool IsShowFeedBack
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Used for setting sizes when demo used in screens size smaller than tablet.
        /// !Do not use this for multiple size difining. This just defines demo size differance.
        /// </summary>
        public static float AddDemoScale;
        /// <summary>
        /// When true, the size getters below multiply by AddDemoScale instead of AddFitScale.
        /// </summary>
        public static bool IsAddDemoScale;
        public static bool IsDemo;
        public static bool IsActiveCompIsMainComp;
        public static bool IsActiveCompIsMainMenuComp;

        #region Old 

        /// <summary>
        /// Profile-dependent: CheckGpuPerformance overwrites it with a value from 50 to 150.
        /// </summary>
        public static float MaxPatchBlurSize = 50f;//Android 720p = 50f, 1080p = 160f

        #endregion
        #endregion

        #region  UI Layout

        #region Variable Sizes (listview,comppicker, colorpicker, scalearrow, demo) 
        public static float BrushFlow = 1;//1-100
        public static TouchTypes TouchType = TouchTypes.Touch;

        public static float LineHeight = 2;

        /// <summary>
        /// Each size getter in this region follows one pattern: a base value times AddDemoScale
        /// when IsAddDemoScale is set, otherwise times AddFitScale. Example: base 7 with
        /// AddFitScale 1 gives 7, and with a demo scale of 0.5 gives 3.5.
        /// </summary>
        public static float ListViewScroolSliderHeight
        {
            get
            {
                if (IsAddDemoScale) return listViewScroolSliderHeight * AddDemoScale;
                else
                    return listViewScroolSliderHeight * AddFitScale;
            }
        }
        static float listViewScroolSliderHeight = 7;
        public static float ListViewScroolSliderMargin
        {
            get
            {
                if (IsAddDemoScale) return listViewScroolSliderMargin * AddDemoScale;
                else
                    return listViewScroolSliderMargin * AddFitScale;
            }
        }
        public static float listViewScroolSliderMargin = 3;
        /// <summary>
        /// This group also multiplies by Scale, so it returns device pixels: 18 × AddFitScale 1 ×
        /// Scale 3 gives 54.
        /// </summary>
        public static float ColorPickerViewThumbWidth
        {
            get
            {
                if (IsAddDemoScale)
                    return colorPickerViewThumbWidth * AddDemoScale * Scale;
                else
                    return colorPickerViewThumbWidth * AddFitScale * Scale;
            }
        }
        public static float colorPickerViewThumbWidth = 18;
        public static float ColorPickerViewThumbPreviewWidth
        {
            get
            {
                if (IsAddDemoScale)
                    return colorPickerViewThumbPreviewWidth * AddDemoScale * Scale;
                else
                    return colorPickerViewThumbPreviewWidth * AddFitScale * Scale;
            }
        }
        public static float colorPickerViewThumbPreviewWidth = 40;
        /// <summary>
        /// Scaled like the widths with its sign kept: -35 × 1 × 2 gives -70.
        /// </summary>
        public static float ColorPickerViewThumbPreviewTransformB
        {
            get
            {
                if (IsAddDemoScale)
                    return colorPickerViewThumbPreviewTransformB * AddDemoScale * Scale;
                else
                    return colorPickerViewThumbPreviewTransformB * AddFitScale * Scale;
            }
        }
        public static float colorPickerViewThumbPreviewTransformB = -35;//Renderleme sırasında toplanacak değer
        /// <summary>
        /// Multiplied by Scale only; neither AddFitScale nor demo scaling applies.
        /// </summary>
        public static float ClickTolerance
        {
            get
            {
                return clickTolerance * Scale;
            }
        }
        public static float clickTolerance = 10;
        /// <summary>
        /// Ignores both IsAddDemoScale and Scale.
        /// </summary>
        public static float SliderMenuItemWidth
        {
            get
            {
                // One Size For All Resolution
                return 80 * AddFitScale;
            }
        }
        public static float ScaleSFrameSize
        {
            get
            {
                if (IsAddDemoScale)
                    return scaleSFrameSize * AddDemoScale * Scale;
                else
                    return scaleSFrameSize * AddFitScale * Scale;
            }
        }
        public static float scaleSFrameSize = 10f;
        public static float ScaleFrameSize
        {
            get
            {
                if (IsAddDemoScale)
                    return scaleFrameSize * AddDemoScale * Scale;
                else
                    return scaleFrameSize * AddFitScale * Scale;
            }
        }
        public static float scaleFrameSize = 40;
        /// <summary>
        /// Applies the same demo-or-fit factor to an arbitrary value, without Scale.
        /// </summary>
        public static float GetScaledSizeIfDemo(float value)
        {
            if (IsAddDemoScale)
                return value * AddDemoScale;
            else
                return value * AddFitScale;
        }
        #endregion

        #region Variable Sizes (Resolution)

        #endregion
        
        #region Constant Sizes (listview,comppicker, colorpicker, scalearrow, demo)
        public static bool IsCameraAvailable = true; // no more - see MainActivity.IsCameraAvailable

        public static bool IsDrawOnlyRenderTarget = false;
        public static bool IsMoreAppsAvailable = false;
        public static bool IsPromoAppAvailable = false;
        public static bool IsMoreAppsClosesMainComp = false;
        public static bool IsRateClosesMainComp = false;
        public static bool IsDesktop = false;
        public static bool IsTablet = false;
        public static bool IsBigScreen = false;

        public static bool IsShowFps = false;
        public static bool IsShowTouches = false;
        public static bool IsShowDemoValues = false;

        public static float MaxScale = 8;

        public static float ItemsCornerRadius = 0.6f;

        public static float ItemsMargin
        {
            get
            {
                if (IsAddDemoScale)
                    return itemsMargin * AddDemoScale;
                else
                    return itemsMargin * AddFitScale;
            }
        }
        static float itemsMargin = 4f;

        public static float FontListHeight
        {
            get
            {
                if (IsAddDemoScale)
                    return fontListHeight * AddDemoScale;
                else
                    return fontListHeight * AddFitScale;
            }
        }
        static float fontListHeight = 110f;

        public static float SliderHeight
        {
            get
            {
                if (IsAddDemoScale)
                    return sliderHeight * AddDemoScale;
                else
                    return sliderHeight * AddFitScale;
            }
        }
        static float sliderHeight = 25f;

        public static float BeforeAfterButtonSize
        {
            get
            {
                if (IsAddDemoScale)
                    return beforeAfterButtonSize * AddDemoScale;
                else
                    return beforeAfterButtonSize * AddFitScale;
            }
        }
        static float beforeAfterButtonSize = 42f;
        /// <summary>
        /// Fit multiplier used by every size getter when demo scaling is off; it starts at 1, so
        /// sizes equal their base values until something changes it.
        /// </summary>
        public static float AddFitScale = 1;

        public static float PanelHeight
        {
            get
            {
                if (IsAddDemoScale)
                    return panelHeight * AddDemoScale;
                else
                    return panelHeight * AddFitScale;
            }

        }
        static float panelHeight = 42;

        /// <summary>
        /// Panel height in device pixels, e.g. 42 × AddFitScale 1 × Scale 2.5 gives 105.
        /// </summary>
        public static float RealPanelHeight
        {
            get
            {
                return (PanelHeight) * Scale;
            }
        }

        public static float OnScreenTextHeight // font height used when drawing SceenInfo in GuideControl
        {
            get
            {
                // 12 × Scale × AddFitScale, so 36 on a 3× screen with fit 1.
                return 12 * Scale * AddFitScale;
            }
        }

        /// <summary>
        /// Square of MinSize, 199 by 199 with the current value.
        /// </summary>
        public static Microsoft.Xna.Framework.Vector2 MinCropSize { get { return new Vector2(MinSize, MinSize); } }

        /// <summary>
        /// Centre of the logical screen with the panel height removed from the vertical extent;
        /// e.g. 400×800 with panel 42 gives (200, 379).
        /// </summary>
        public static Microsoft.Xna.Framework.Vector2 Center
        {
            get
            {
                return new Vector2(Resolution.Width / 2, (Resolution.Height - PanelHeight) / 2);
            }
        }

        /// <summary>
        /// Same centre in device pixels, using RealResolution and RealPanelHeight.
        /// </summary>
        public static Microsoft.Xna.Framework.Vector2 RealCenter
        {
            get
            {
                return new Vector2(RealResolution.Width / 2, (RealResolution.Height - RealPanelHeight) / 2);
            }
        }

        /// <summary>
        /// Smallest image side the decoders accept as is: images smaller than this on both sides
        /// are enlarged so their longer side reaches it.
        /// </summary>
        public static int MinSize = 199;
        #endregion

        #region Variable Sizes

        /// <summary>
        /// CheckGpuPerformance overwrites this per profile, with values from 750 to 1500.
        /// </summary>
        public static float PaintViewMaxSize = 1000f;//Android 900, 1500 taking too long
        /// <summary>
        /// Caps the brush size computed in PaintBrushFromString.
        /// </summary>
        public static float PaintViewBrushMaxSize = 2000f;

        public static Sizef HelpMacroSize
        {
            get
            {
                return _helpMacroSize;
            }
        }
        static Sizef _helpMacroSize = new Sizef(320, 568);

        public static float SwipeMultiplierModMenu = 2.5f;

        public static float SwipeMultiplier = 5f;
        public static float AnimationMinDistance = 10;
        public static float AnimationNearMinDistance = 10;
        public static Margin CompMargin = Margin.Empty;
        /// <summary>
        /// Computed once on first read from CompMargin and Resolution; later changes to either are
        /// not reflected.
        /// </summary>
        static Rectanglef? compRect = null;
        public static Rectanglef CompRect
        {
            get
            {
                if (!compRect.HasValue)
                    compRect = new Rectanglef(CompMargin.Left, CompMargin.Top, Resolution.Width - (CompMargin.Left + CompMargin.Right), Resolution.Height - (CompMargin.Top + CompMargin.Bottom));
                return compRect.Value;
            }
        }

        public static float MinimumBrushFlow = 1f;//Bunun 1 olması performansı ciddi oranda arttırıyor.

        #endregion
        
        public static int AntiAlising = 0;//0-4
        public static bool AnimationBlurEffect = false;
        #endregion

        #region Cross Platform

        #region My "little" size, scale, pixel, inch

        public static float Scale//!This need to be update always
        {
            get
            {
                // Reads MainActivity.ScreenScale on every access, so it follows any change the
                // activity makes.
                return MainActivity.ScreenScale;
            }
        }

        /// <summary>
        /// Logical screen size as reported by MainActivity; RealResolution multiplies it by Scale
        /// for device pixels, e.g. 360×780 at scale 3 gives 1080×2340.
        /// </summary>
        public static Sizef Resolution
        {
            get
            {
                var w = MainActivity.ScreenWidth;
                var h = MainActivity.ScreenHeight;
                return new Sizef(w, h);
            }
        }

        public static Sizef RealResolution
        {
            get
            {
                var w = MainActivity.ScreenWidth * MainActivity.ScreenScale;
                var h = MainActivity.ScreenHeight * MainActivity.ScreenScale;
                return new Sizef(w, h);
            }
        }

        /// <summary>
        /// Private app data folder; backups, the session list and the image cache all live here.
        /// </summary>
        public static string GetDocumentsPath
        {
            get
            {
                return System.Environment.GetFolderPath (System.Environment.SpecialFolder.LocalApplicationData);
            }
        }

        /// <summary>
        /// Android needs none of these conversions, so each of the three flags is fixed to false.
        /// </summary>
        public static bool IsBgraConvertRequiredForLoad
        {
            get
            {
                return false;
            }
        }

        public static bool IsBgraConvertRequiredForSave
        {
            get
            {
                return false;
            }
        }

        public static bool IsTransparentTextureTwoPassRequired
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Converts Pixel to Point
        /// </summary>
        public static double PtFromPx(double pixel)
        {

            // 72 points per inch over 96 pixels per inch: 96 px gives 72 pt.
            return (pixel * 72) / 96;
        }
        /// <summary>
        /// Converts Point to Pixel
        /// </summary>
        public static double PxFromPt(double pt)
        {

            // Inverse of PtFromPx: 12 pt gives 16 px.
            return (pt * 96) / 72;
        }

        /// <summary>
        /// Calculates screen inch with the 1 meter pixel count.
        /// Bu the analog devices need d(dpixcelX,dpikcelY) and d(inchX,inchY)
        /// Wiki Source: https://en.wikipedia.org/wiki/Retina_display
        /// </summary>
        /// <returns>Screen logical inch.</returns>
        /// <param name="resolutionW">Screen logical width pixel count.</param>
        /// <param name="resolutionH">Screen logical height pixel count.</param>
        /// <param name="rawDpiX">Screen physical width pixel count in 1 m.</param>
        /// <param name="rawDpiY">Screen physical height pixel count in 1 m.</param>
        public static float ScreenInch(float resolutionW, float resolutionH, float rawDpiX, float rawDpiY)
        {
            // Divides each axis by its own density, takes the diagonal and floors to one decimal
            // place: 1080/400 = 2.7 and 1920/400 = 4.8, √(2.7² + 4.8²) ≈ 5.507, which floors to
            // 5.5.
            var x = resolutionW / rawDpiX;
            var y = resolutionH / rawDpiY;
            return (float)Math.Floor((Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2))) * 10) / 10f;
        }

        /// <summary>
        /// Calculates screen inch with the logical dpi count.
        /// Wiki Source: https://en.wikipedia.org/wiki/Retina_display
        /// Emulator: http://dpi.lv/
        /// </summary>
        /// <returns>Screen logical inch.</returns>
        /// <param name="pixelWidth">Screen pixel width count.</param>
        /// <param name="pixelHeight">Screen pixel height count.</param>
        /// <param name="logicalDpi">Screen logical dpi count.</param>
        public static float ScreenInch(float pixelWidth, float pixelHeight, float logicalDpi)
        {
            // Diagonal in pixels over a single density with no rounding: 1080×1920 at 440 gives
            // √4852800 ≈ 2202.9, divided by 440 ≈ 5.0.
            return (float)(Math.Sqrt(Math.Pow(pixelWidth, 2) + Math.Pow(pixelHeight, 2)) / logicalDpi);
        }

        /// <summary>
        /// Calculates pixel count from dpi count.
        /// Wiki Source: https://en.wikipedia.org/wiki/Dots_per_inch
        /// Emulator: http://dpi.lv/
        /// </summary>
        /// <returns>Pixel count.</returns>
        /// <param name="dpi">Dpi count.</param>
        /// <param name="centimeters">Physical width or height.</param>
        public static int DpiToCm(float dpi, float centimeters)
        {
            // Pixels per centimetre times centimetres, truncated: 254 dpi is 100 pixels per
            // centimetre, so 2 cm gives 200.
            return (int)((dpi / 2.54f) * centimeters);
        }

        /// <summary>
        /// Logical DPI is not equal to rendered dpi that is calcualted with this method.
        /// However it is more smooth result to user when comparing earlier selections.
        /// </summary>
        /// <returns>The ppi.</returns>
        /// <param name="pixelWidth">Screen width pixel count.</param>
        /// <param name="pixelHeight">Screen height pixel count.</param>
        /// <param name="screenSizeInch">Screen size in inch.</param>
        public static int Ppi(float pixelWidth, float pixelHeight, float screenSizeInch)
        {
            // Diagonal pixels over diagonal inches, truncated: 2202.9 / 5.0 gives 440.
            return (int)(Math.Sqrt(Math.Pow(pixelWidth, 2) + Math.Pow(pixelHeight, 2)) / screenSizeInch);
        }

        #endregion

        #region HighLevel
        /// <summary>
        /// Written only by UpdateLayout.
        /// </summary>
        static Sizef imageUniformSize;
        public static Sizef ImageUniformSize
        {
            get
            {
                return imageUniformSize;
            }
        }
        #region UITextBox
        /// <summary>
        /// Carries the loaded texture, or a null texture when the pick is cancelled, a permission
        /// is missing, no camera exists or decoding fails.
        /// </summary>
        public static event EventHandler<ImageSelectedEventArgs> ImageSelected;
        /// <summary>
        /// FontChanged and TextChanged hold the current caller's callbacks; the Remove methods
        /// clear them so a hidden widget stops reporting.
        /// </summary>
        static Action<string> FontChanged;
        /// <summary>
        /// Asset font file names without the folder prefix, filled once when the picker is first
        /// created.
        /// </summary>
        static List<string> FontList;
        /// <summary>
        /// Last selected font, with FontPath prefixed again for .ttf names.
        /// </summary>
        static string FontName;
        static ListView FontPickerView;
        /// <summary>
        /// Prefix stripped from list entries for display and added back before a .ttf font is
        /// reported.
        /// </summary>
        static string FontPath = "Content/AndroidFonts/";

        /// <summary>
        /// One native EditText reused for every text box; it is created by the first AddTextBox and
        /// hidden, not removed, by RemoveTextBox.
        /// </summary>
        static EditText TextView;
        static Action<string> TextChanged;

        /// <summary>
        /// Hides the soft keyboard for the shared text view.
        /// </summary>
        public static void RemoveKeyboard()
        {
            MainActivity.RemoveKeyboard(TextView);
        }

        /// <summary>
        /// Must follow an AddTextBox: it detaches the change handler that AddTextBox attached and
        /// hides the view. AddTextBox attaches the handler again on every call, so keeping the
        /// calls paired keeps exactly one handler attached.
        /// </summary>
        public static void RemoveTextBox()
        {
            TextChanged = null;
            TextView.AfterTextChanged -= TextView_AfterTextChanged;
            TextView.Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// Counterpart of AddFontList, with the same pairing rule for the ItemClick handler.
        /// </summary>
        public static void RemoveFontList()
        {
            FontChanged = null;
            FontPickerView.ItemClick -= FontPickerView_ItemClick;
            FontPickerView.Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// Captures the text view at its current laid-out size as ARGB pixel bytes, width × height
        /// × 4, so the game can draw it as a texture.
        /// </summary>
        public static Tuple<int, int, byte[]> RenderTextBox()
        {
            return new Tuple<int, int, byte[]>(TextView.Width, TextView.Height, CaptureView(TextView));
        }

        /// <summary>
        /// Measures with unspecified specs before capturing, but the capture size comes from the
        /// view's current Width and Height.
        /// </summary>
        public static Tuple<int, int, byte[]> RenderFontList()
        {
            FontPickerView.Measure(View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            return new Tuple<int, int, byte[]>(FontPickerView.Width, FontPickerView.Height, CaptureView(FontPickerView));
        }

        /// <summary>
        /// Shows a native font list over the game at the given logical rectangle, scaled to device
        /// pixels. The work runs on the UI thread because Android views may only be changed there,
        /// so this returns before the view exists. The first call loads font names from assets and
        /// creates the ListView; later calls reuse, resize and move it. Either path selects the
        /// entry matching fontName and reports it through fontChanged right away.
        /// </summary>
        internal static void AddFontList(Rectanglef rectFontList, string fontName, Action<string> fontChanged, GameServiceContainer services)
        {
            MainActivity.RunOnUiThread(() =>
            {
                FontChanged = fontChanged;
                FontName = fontName;
                if (FontPickerView == null)
                {
                    // GetFiles returns entries as "Content/AndroidFonts/name.ttf", so stripping
                    // FontPath leaves the bare "name.ttf".
                    FontList = GetFiles("Content/AndroidFonts", false, null).ToList();
                    for (int i = 0; i < FontList.Count; i++)
                    {
                        FontList[i] = FontList[i].Replace(FontPath, "");
                    }
                }

                // Falls back to the first entry when fontName is not in the list.
                int index = 0;
                for (int i = 0; i < FontList.Count; i++)
                {
                    // fontName may arrive with or without the folder prefix; stripping it makes
                    // both forms comparable with the stored names.
                    if (FontList[i] == ((string)fontName).Replace(FontPath, ""))
                    {
                        index = i;
                        break;
                    }
                }

                if (FontPickerView == null)
                {

                    FontPickerView = new ListView(MainActivity);
                    FontPickerView.LayoutParameters = new Android.App.ActionBar.LayoutParams((int)(rectFontList.Width * Scale), 
                        (int)(rectFontList.Height* Scale));
                    FontPickerView.SetX(rectFontList.X* Scale);
                    FontPickerView.SetY(rectFontList.Y* Scale);
                    FontPickerView.SetBackgroundColor(Android.Graphics.Color.Argb(180, 255, 255, 255));
                    // The transparent selector hides the platform highlight; the choice is tracked
                    // through ListViewModel.SelectedIndex instead.
                    FontPickerView.SetSelector(global::Android.Resource.Color.Transparent);
                    FontPickerView.ChoiceMode = ChoiceMode.Single;

                    // Item text scale combines device Scale with AddFitScale.
                    ListViewModel adapter = new ListViewModel(MainActivity, FontList.ToArray(), Scale* AddFitScale);
                    FontPickerView.Adapter = adapter;
                    FontPickerView.ItemClick += FontPickerView_ItemClick;
                    MainView.AddView(FontPickerView);
                    // Selection, and with it the first fontChanged call, happens only after the
                    // handler and the view are in place.
                    ListView_SetSelectedIndex(FontPickerView, index, true);
                }
                else
                {
                    FontPickerView.Visibility = ViewStates.Visible;
                    // For an existing view the layout params are changed and RequestLayout is
                    // called so the new size takes effect.
                    FontPickerView.LayoutParameters.Width = (int)(rectFontList.Width * Scale);
                    FontPickerView.LayoutParameters.Height = (int)(rectFontList.Height* Scale);
                    FontPickerView.RequestLayout();
                    FontPickerView.SetX(rectFontList.X*Scale);
                    FontPickerView.SetY(rectFontList.Y * Scale);
                    ListView_SetSelectedIndex(FontPickerView, index, true);
                    // Attached again here because RemoveFontList detached it.
                    FontPickerView.ItemClick += FontPickerView_ItemClick;
                }
            });
        }

        /// <summary>
        /// https://stackoverflow.com/questions/8476079/set-selectionitem-in-listview-programmatically?rq=1
        /// </summary>
        /// <param name="listView"></param>
        /// <param name="pos"></param>
        private static void ListView_SetSelectedIndex(ListView listView, int pos, bool setSelection = false)
        {
            // Sets the adapter's selection, reads the chosen name back from the list and reports
            // it through FontChanged. Only programmatic calls pass setSelection to jump and
            // scroll; a tap already has the item in view. Names ending in ttf regain the FontPath
            // prefix so DrawText can load them from assets; other names pass on as system font
            // family names.
            if (setSelection)
            {
                listView.SetSelection(pos);
                listView.SmoothScrollToPosition(pos);
            }
            (((ListView)listView).Adapter as ListViewModel).SelectedIndex = pos;
            FontName = (string)((ListView)listView).GetItemAtPosition(pos);
            if (((string)FontName).EndsWith("ttf"))
            {
                FontName = FontPath + FontName;
            }
            if (FontChanged != null)
                FontChanged(FontName);
        }

        /// <summary>
        /// Tap handler that sends the tapped position through the same selection path.
        /// </summary>
        private static void FontPickerView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            ListView_SetSelectedIndex(e.Parent as ListView, e.Position);
        }

        /// <summary>
        /// Places a native single-line editor over the game at the given logical rectangle and
        /// forwards its trimmed text after every edit. Like AddFontList it runs on the UI thread
        /// and reuses one EditText, creating it only on the first call.
        /// </summary>
        public static void AddTextBox(Rectanglef rectTextBoxf, string text, Action<string> textChanged, GameServiceContainer services, bool selectAll)
        {
            MainActivity.RunOnUiThread(() =>
            {
                TextChanged = textChanged;
                if (TextView == null)
                {
                    TextView = new EditText(MainActivity);
                    TextView.LayoutParameters = new Android.App.ActionBar.LayoutParams((int)(rectTextBoxf.Width * Scale), (int)(rectTextBoxf.Height * Scale));
                    TextView.SetX(rectTextBoxf.X * Scale);
                    TextView.SetY(rectTextBoxf.Y * Scale);
                    TextView.SetPadding((int)(5 * Scale), (int)(1 * Scale), (int)(2 * Scale), 0);
                    TextView.Focusable = true;
                    TextView.FocusableInTouchMode = true;
                    // The Done action is caught by the EditorAction handler below, which dismisses
                    // the keyboard.
                    TextView.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
                    TextView.SetRawInputType(Android.Text.InputTypes.ClassText);
                    TextView.Text = text;
                    TextView.SetBackgroundColor(Android.Graphics.Color.Argb(255, 255, 255, 255));
                    TextView.SetTextColor(Android.Graphics.Color.Argb(255, 50, 50, 50));
                    TextView.AfterTextChanged += TextView_AfterTextChanged;
                    // Marking every editor action handled stops the default processing; only Done
                    // also closes the keyboard, drops focus and hides the cursor.
                    TextView.EditorAction += (sender, e) =>
                    {
                        e.Handled = true;
                        if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
                        {
                            MainActivity.RemoveKeyboard(TextView);
                            TextView.ClearFocus();
                            TextView.SetCursorVisible(false);
                        }
                    };
                    MainView.AddView(TextView);
                }
                else
                {
                    TextView.LayoutParameters.Width = (int)(rectTextBoxf.Width * Scale);
                    TextView.LayoutParameters.Height = (int)(rectTextBoxf.Height * Scale);
                    TextView.RequestLayout();
                    // SetWidth and SetHeight pin the EditText's own size in addition to its layout
                    // params.
                    TextView.SetWidth((int)(rectTextBoxf.Width * Scale));
                    TextView.SetHeight((int)(rectTextBoxf.Height * Scale));
                    TextView.SetX(rectTextBoxf.X * Scale);
                    TextView.SetY(rectTextBoxf.Y * Scale);
                    TextView.Visibility = ViewStates.Visible;
                    // Text is set before the handler is attached again, so this assignment does
                    // not call textChanged itself.
                    TextView.Text = text;
                    TextView.AfterTextChanged += TextView_AfterTextChanged;
                }
            });
        }

        /// <summary>
        /// Passes the trimmed text, so leading and trailing spaces never reach the caller.
        /// </summary>
        private static void TextView_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            if (TextChanged != null)
                TextChanged(TextView.Text.Trim());
        }
        #endregion UITextBox
        
        public static Vector2 ImageUniformScale
        {
            get
            {
                return imageUniformScale;
            }
        }
        static Vector2 imageUniformScale;

        /// <summary>
        /// Fits an image into the screen area above the panel with one uniform ratio, in device
        /// pixels. Example: 4000×3000 on 1080×2340 with panel 42 at scale 2.5 leaves 2235 in
        /// height; the ratios are 0.27 and 0.745, the smaller 0.27 wins, giving 1080×810. Results
        /// are read through ImageUniformScale and ImageUniformSize.
        /// </summary>
        public static void UpdateLayout(Sizef imageSize, float panelHeight)
        {
            panelHeight = panelHeight * Scale;
            float x = (float)imageSize.Width;
            float y = (float)imageSize.Height;
            float h = panelHeight;
            float w = (float)RealResolution.Width;
            float screenHeight = (float)RealResolution.Height - h;

            float ratio = 0;
            ratio = Min(w / x, screenHeight / y);
            float nx = ratio * x;
            float ny = ratio * y;

            imageUniformScale = new Vector2(ratio, ratio);
            imageUniformSize = new Sizef(nx, ny);
        }
        /// <summary>
        /// LINQ Min over the arguments; with no arguments it throws for value types.
        /// </summary>
        public static T Min<T>(params T[] values)
        {
            return values.Min();
        }

        public static T Max<T>(params T[] values)
        {
            return values.Max();
        }

        #region File Operations
        /// <summary>
        /// No video playback on Android; the call does nothing.
        /// </summary>
        public static void StartVideo(string videoPath)
        {
        }

        /// <summary>
        /// Replaces the primary clip with plain text labelled "text".
        /// </summary>
        public static void ClipboardSetText(string text)
        {
            var clipboard = (Android.Content.ClipboardManager)MainActivity.GetSystemService (Context.ClipboardService);
            var clip = Android.Content.ClipData.NewPlainText("text", text);
            clipboard.PrimaryClip = clip;
        }

        /// <summary>
        /// Every read increments and persists a counter, so the first read returns 1, the next 2,
        /// and so on; reading it has a side effect.
        /// </summary>
        public static int GetRandomImgNumber
        {
            get
            {
                var randomImgNumber = GetIntData("GetRandomImgNumber" , 0);
                randomImgNumber++;
                SetIntData("GetRandomImgNumber", randomImgNumber);
                SaveSettings();
                return randomImgNumber;
            }
        }

        static string cachePath = null;
        /// <summary>
        /// Built lazily under the app data folder.
        /// </summary>
        static string CachePath
        {
            get
            {
                if (cachePath == null)
                {
                    cachePath = Path.Combine(GetDocumentsPath, "CachedImages");
                }

                return cachePath;
            }
        }

        /// <summary>
        /// Copies a file into the cache folder once and returns the cached path. The cache is keyed
        /// by file name alone, so a second source with the same name returns the first copy
        /// unchanged. The folder is created only when a copy is needed.
        /// </summary>
        public static string CacheImage(string filePath)
        {
            var fileName = Path.GetFileName(filePath);
            var cachedFilePath = Path.Combine(CachePath, fileName);
            if (!File.Exists(cachedFilePath))
            {
                if (!Directory.Exists(CachePath)) Directory.CreateDirectory(CachePath);
                var data = File.ReadAllBytes(filePath);
                File.WriteAllBytes(cachedFilePath, data);
            }

            return cachedFilePath;
        }

        /// <summary>
        /// Same name-only lookup as CacheImage, without copying.
        /// </summary>
        public static bool IsCachedImageExits(string filePath)
        {
            var fileName = Path.GetFileName(filePath);
            var cachedFilePath = Path.Combine(CachePath, fileName);
            return File.Exists(cachedFilePath);
        }

        /// <summary>
        /// Returns the cached copy when present and the original path otherwise, so callers can use
        /// the result either way.
        /// </summary>
        public static string GetCachedImagePath(string filePath)
        {
            var fileName = Path.GetFileName(filePath);
            var cachedFilePath = Path.Combine(CachePath, fileName);
            if (File.Exists(cachedFilePath))
                return cachedFilePath;
            else
                return filePath;
        }
        #endregion

        #region Settings
        /// <summary>
        /// Each key is stored in its own private SharedPreferences file named after the key. A
        /// missing entry returns the four-letter string "null", not a null reference, which is why
        /// callers compare against "null".
        /// </summary>
        public static string GetStringData(string key)
        {
            return MainActivity.GetSharedPreferences(key, FileCreationMode.Private).GetString(key, "null");
        }
        /// <summary>
        /// Commit writes synchronously before returning, so a value written here is on disk even if
        /// the process stops right after.
        /// </summary>
        public static void SetStringData(string key, string value)
        {
            var edit = MainActivity.GetSharedPreferences(key, FileCreationMode.Private).Edit();
            edit.PutString(key, value);
            edit.Commit();
        }
        /// <summary>
        /// Missing keys return defaultValue; CheckGpuMaxTextureSize passes -1 to tell a
        /// never-stored value apart.
        /// </summary>
        public static int GetIntData(string key, int defaultValue = 0)
        {
            return MainActivity.GetSharedPreferences(key, FileCreationMode.Private).GetInt(key,defaultValue);
        }
        public static void SetIntData(string key, int value)
        {
            var edit = MainActivity.GetSharedPreferences(key, FileCreationMode.Private).Edit();
            edit.PutInt(key, value);
            edit.Commit();
        }
        /// <summary>
        /// Missing keys read as false, which serves as the initial state of every flag in this
        /// class.
        /// </summary>
        public static bool GetBoolData(string key)
        {
            return MainActivity.GetSharedPreferences(key, FileCreationMode.Private).GetBoolean(key,false);
        }
        public static void SetBoolData(string key, bool value)
        {
            var edit = MainActivity.GetSharedPreferences(key, FileCreationMode.Private).Edit();
            edit.PutBoolean(key, value);
            edit.Commit();
        }
        /// <summary>
        /// No-op on Android, because every setter above already commits.
        /// </summary>
        public static void SaveSettings()
        {
        }
        #endregion

        #region Product Extras

        /// <summary>
        /// Handles the system back key. A subscribed BackPressed handler takes over completely.
        /// Without one, a normal press starts UIMouse2.FAnimationForTimer and shows a toast, and a
        /// second press while that animation is still running sends the app home through ExitApp. A
        /// forced exit with no handler does nothing.
        /// </summary>
        internal static void GotoBack(bool isForceExit)
        {
            if (BackPressed != null)
                BackPressed(null, new SystemBackKeyPressed { IsForceExit = isForceExit });
            else
            {
                if (!isForceExit)
                {
                    if (UIMouse2.FAnimationForTimer.IsAnimation)
                    {
                        PlatformSpec.ExitApp();
                    }
                    else
                    {
                        UIMouse2.FAnimationForTimer.Init(0, 1, Linear.EaseNone, 2, false, false, 0);
                        Android.Widget.Toast toast = Android.Widget.Toast.MakeText(PlatformSpec.MainActivity, Strings.GetString("BackAgain"), Android.Widget.ToastLength.Short);
                        toast.SetGravity(GravityFlags.CenterVertical, 0, 0);
                        toast.Show();
                    }
                }
            }
        }

        /// <summary>
        /// Tells the caller whether a BackPressed handler will consume the key.
        /// </summary>
        internal static bool IsCanGoBack()
        {
            return BackPressed != null;
        }

        /// <summary>
        /// Opens an email composer prefilled with device make and model, OS release, app version,
        /// the stored GPU renderer string and profile, and resolution with scale, followed by a
        /// request in Turkish or English depending on the current culture. If no app accepts the
        /// intent, StartActivity throws and a short message goes through ShowMessageDialog.
        /// </summary>
        public static void SendFeedBack()
        {
            var deviceInfo = Android.OS.Build.Manufacturer + " " + Android.OS.Build.Model + " Android " + Android.OS.Build.VERSION.Release;

            var appVersionInfo = MainActivity.GetAppVersionInfo(false);

            var resInfo = Resolution.ToString() + " " + Scale.ToString() + "x";

            // Both values come from CheckGpuPerformance; before it has run they read as 0 and
            // "null".
            var gpuProfileInfo = GetIntData(gpuPrflKey, 0).ToString();
            var gpuRenderer = GetStringData(rendererInfoKey);

            var infoStr = deviceInfo + "\n" + appVersionInfo + "\n" + gpuRenderer + "-Pf" + gpuProfileInfo + "\n" + resInfo + "\n";

            var emailIntent = new Intent(Intent.ActionSend);
            emailIntent.PutExtra(Intent.ExtraEmail, new string[] { "support@zalvotix.com" });
            emailIntent.PutExtra(Intent.ExtraSubject, PlatformSpec.AppName + " Feedback");
            var emailText = "";
            if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "tr")
            {
                emailText = infoStr + new string('-', 42) + "\nLütfen yaşadığınız sorunu ayrıntılı olarak açıklayın." +
                "\n" + " "; // Birinci satırın otomatik başlıklara girememesi için
            }
            else
            {
                emailText = infoStr + new string('-', 42) + "\nPlease describe in detail the problem you are experiencing." +
                "\n" + " "; // Birinci satırın otomatik başlıklara girememesi için
            }
            try
            {
                emailIntent.PutExtra(Intent.ExtraText, emailText);
                emailIntent.SetType("message/rfc822");
                MainActivity.StartActivity(emailIntent);
            }
            catch
            {
                ShowMessageDialog("", "There is no email client installed.", 4);
            }
        }

        /// <summary>
        /// Opens this app's own store listing through the market: scheme and falls back to the web
        /// listing when no store app takes it; ClearTask is added only on the market path.
        /// </summary>
        public static void OpenUpdateDialog()
        {
            Intent intent = null;
            var packageName = MainActivity.PackageName;
            try
            {
                String url = "market://details?id=" + packageName;
                intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                MainActivity.StartActivity(intent);
            }
            catch
            {
                String url = "http://play.google.com/store/apps/details?id=" + packageName;
                intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                intent.AddFlags(ActivityFlags.NewTask);
                MainActivity.StartActivity(intent);
            }
        }

        /// <summary>
        /// IsRated is set before the listing is opened, so it stays recorded even if both attempts
        /// throw.
        /// </summary>
        public static void OpenRateDialog()
        {
            IsRated = true;
            Intent intent = null;
            var packageName = MainActivity.PackageName;
            try
            {
                String url = "market://details?id=" + packageName;
                intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                MainActivity.StartActivity(intent);
            }
            catch
            {
                String url = "http://play.google.com/store/apps/details?id=" + packageName;
                intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                intent.AddFlags(ActivityFlags.NewTask);
                MainActivity.StartActivity(intent);
            }
        }

        /// <summary>
        /// No-op on Android.
        /// </summary>
        public static void ShowSaveDialog()
        {
        }

        /// <summary>
        /// Native dialog that cannot be cancelled, with a single OK button that only dismisses it
        /// and an upper-cased title. Title and message are converted with ToString, so both must be
        /// non-null.
        /// </summary>
        public static void ShowMessageNative(object title, object message, GameServiceContainer services)
        {
            new AlertDialog.Builder(MainActivity, AlertDialogStyle)
                .SetPositiveButton("OK", (sender, args) => { })
                .SetMessage(message.ToString())
                .SetTitle(title.ToString().ToUpper())
                .SetCancelable(false)
                .Show();
        }

        /// <summary>
        /// Only raises ShowMessage; the subscriber decides how the message is drawn and what
        /// duralation means.
        /// </summary>
        public static void ShowMessageDialog(string title, string message, float duralation)
        {
            if (ShowMessage != null)
            {
                ShowMessage(null, new ShowMessageEventArgs { Title = title, Message = message, Duralation = duralation });
            }
        }
        
        /// <summary>
        /// Existence test that opens an asset descriptor; any exception counts as missing.
        /// </summary>
        public static bool IsAssetsExits(string path)
        {
            try
            {
                MainActivity.Assets.OpenFd(path).Close();
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region Process File
        /// <summary>
        /// For assets, the whole text is split on '\n' with empty entries removed, so blank lines
        /// vanish and '\r' stays on each line of a file with Windows line ends: "a\r\n\r\nb" gives
        /// "a\r", "\r", "b". File paths use File.ReadAllLines, which keeps blank lines and strips
        /// line ends.
        /// </summary>
        public static string[] ReadAllLines(string path, bool isAsset=true)
        {
            if (isAsset)
            {
                using (Stream stream = MainActivity.Assets.Open(path))
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd().Split("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                }
            }
            else
			{
				return System.IO.File.ReadAllLines(path);
			}
        }
        /// <summary>
        /// Asset streams are copied into a MemoryStream rewound to position 0, giving callers
        /// Length and Seek, which LoadEffectFromStream and LoadTexture2DFromStream both use.
        /// Non-asset paths open a read-only FileStream that the caller must dispose.
        /// </summary>
        public static Stream ReadFile(string path, bool isAsset = true)
        {
            if (isAsset)
            {
                MemoryStream ms = new MemoryStream();
                using (Stream stream = MainActivity.Assets.Open(path))
                {
                    stream.CopyTo(ms);
                }
                ms.Seek(0, SeekOrigin.Begin);
                return ms;
            }
            else
                return new FileStream(path, FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// Reads the whole stream into memory; when the first three bytes differ from the expected
        /// header, the bytes are replaced by the result of CG.Dct before the Effect is built on
        /// LoaddedEffects.GraphicsDevice.
        /// </summary>
        public static Effect LoadEffectFromStream(Stream stream)
        {
            byte[] data = new byte[stream.Length];
            stream.Read(data, 0, data.Length);

            if (!(data[0] == 77 && data[1] == 71 && data[2] == 70))
            {
                data = CG.Dct(data);
            }

            return new Effect(LoaddedEffects.GraphicsDevice, data);
        }

        /// <summary>
        /// Reads the whole stream and checks its first three bytes against two signatures. If
        /// either matches, the CG.Dct output is decoded from a MemoryStream; otherwise the original
        /// stream is rewound and decoded as is. isRenderTarget chooses a render target over a plain
        /// texture.
        /// </summary>
        public static Texture2D LoadTexture2DFromStream(Stream stream, bool isRenderTarget, bool isFlatten)
        {
            Texture2D text2d = null;
            byte[] data = new byte[stream.Length];
            stream.Read(data, 0, data.Length);
            bool isEncrypted = (data[0] == 189 && data[1] == 173 && data[2] == 223) || (data[0] == 203 && data[1] == 37 && data[2] == 110);
            stream.Seek(0, SeekOrigin.Begin);
            if (isEncrypted)
            {
                using (var ms = new MemoryStream())
                {
                    // Writes data.Length bytes of the CG.Dct result, so that result must be at
                    // least as long as the input.
                    ms.Write(CG.Dct(data), 0, data.Length);
                    ms.Flush();
                    ms.Seek(0, SeekOrigin.Begin);
                    text2d = Texture2D_FromStream(LoaddedEffects.GraphicsDevice, ms, isRenderTarget);
                }
            }
            else
            {
                text2d = Texture2D_FromStream(LoaddedEffects.GraphicsDevice, stream, isRenderTarget);
            }
            return text2d;
        }

        /// <summary>
        /// Decodes with density scaling off and in ARGB8888, so the texture gets the image's own
        /// pixel size; the bitmap is recycled once FromBitmap has copied its pixels.
        /// </summary>
        private static Texture2D Texture2D_FromStream(GraphicsDevice graphicsDevice, Stream stream, bool isRenderTarget)
        {
            var options = new BitmapFactory.Options
            {
                InScaled = false,
                InJustDecodeBounds = false,
                InPreferredConfig = Android.Graphics.Bitmap.Config.Argb8888,
                InMutable = true
            };
            using (var bitmap = BitmapFactory.DecodeStream(stream, null, options))
            {
                Texture2D texture = null;
                if (isRenderTarget)
                    texture = XnaHelper.CreateRenderTarget(graphicsDevice, bitmap.Width, bitmap.Height, RenderTargetUsage.DiscardContents);
                else
                    texture = XnaHelper.CreateTexture2d(graphicsDevice, bitmap.Width, bitmap.Height);
                texture.FromBitmap(bitmap);
                bitmap.Recycle();
                return texture;
            }
        }

        #endregion

        #region Process Image
        /// <summary>
        /// Resets the session history and immediately persists the now empty list.
        /// </summary>
        public static void CloseLastSesion()
        {
            LoaddedEffects.LastSesionIndex = 0;
            LoaddedEffects.LastSesionBackupFiles.Clear();
            SaveLastSesionStatus();
        }

        /// <summary>
        /// Loads a backup JPEG from the app data folder into a new render target. A missing or
        /// undecodable file gives a blank 480×640 render target instead, so the caller always
        /// receives a texture.
        /// </summary>
        public static void LoadBackup(ref Texture2D text2d, string fileName)
        {

            var nameOrPath = Path.Combine(GetDocumentsPath, fileName);
            if (File.Exists(nameOrPath) == false)
            {
                text2d = XnaHelper.CreateRenderTarget(LoaddedEffects.GraphicsDevice, 480, 640, RenderTargetUsage.DiscardContents);
            }
            else
            {
                using (var bitmap = BitmapFactory.DecodeFile(nameOrPath, new BitmapFactory.Options { InScaled = false, InJustDecodeBounds = false, InPreferredConfig = Android.Graphics.Bitmap.Config.Argb8888 }))
                {
                    if (bitmap != null)
                    {
                        text2d = XnaHelper.CreateRenderTarget(LoaddedEffects.GraphicsDevice, bitmap.Width, bitmap.Height, RenderTargetUsage.DiscardContents);
                        text2d.FromBitmap(bitmap);
                        bitmap.Recycle();
                    }
                    else
                    {

                        text2d = XnaHelper.CreateRenderTarget(LoaddedEffects.GraphicsDevice, 480, 640, RenderTargetUsage.DiscardContents);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the backup file names, one per line, to the LastSesion_V1 file. It takes the same
        /// lock as LoadLastSesionStatus because it is also called from the background task in
        /// StartNewBackup(Bitmap).
        /// </summary>
        public static void SaveLastSesionStatus()
        {
            lock (LoaddedEffects.LastSesionBackupFiles)
                File.WriteAllLines(Path.Combine(GetDocumentsPath, "LastSesion_V1"), LoaddedEffects.LastSesionBackupFiles.ToArray());
        }

        /// <summary>
        /// Restores the backup list from LastSesion_V1, creating an empty file on the first run.
        /// When the file is new but IsAppFirstTimeInstall is false, IsRated is set. The index then
        /// points at the last entry, or is -1 when the list is empty.
        /// </summary>
        public static void LoadLastSesionStatus()
        {
            var path = Path.Combine(GetDocumentsPath, "LastSesion_V1");
            lock (LoaddedEffects.LastSesionBackupFiles)
            {
                if (!File.Exists(path))
                {
                    // The using disposes the created FileStream at once so that ReadAllLines below
                    // can open the file.
                    using (File.Create(path)) { }

                    if (!IsAppFirstTimeInstall)
                        IsRated = true;
                }
                var readLines = File.ReadAllLines(path);
                LoaddedEffects.LastSesionBackupFiles.Clear();
                foreach (var line in readLines)
                    LoaddedEffects.LastSesionBackupFiles.Add(line);
                LoaddedEffects.LastSesionIndex = LoaddedEffects.LastSesionBackupFiles.Count - 1;
            }
        }

        /// <summary>
        /// byte.length = 32(pixelsWidth)*32(pixelsHeight)*4(byte rgba)
        /// </summary>
        /// <param name="data"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public static void StartNewBackup(byte[] data, int width, int height)
        {
            // Each StartNewBackup overload discards the history and starts again with
            // LastSesion_0.jpg as the only entry; the entry and the written path agree because the
            // index was just reset to 0. This one expects width × height × 4 bytes, writes the
            // JPEG synchronously and then saves the list.
            LoaddedEffects.LastSesionBackupFiles.Clear();
            LoaddedEffects.LastSesionIndex = 0;
            var fileName = "LastSesion_" + LoaddedEffects.LastSesionIndex + ".jpg";
            LoaddedEffects.LastSesionBackupFiles.Add(fileName);
            var path = Path.Combine(GetDocumentsPath, "LastSesion_0.jpg");

            SaveBackupAsJpeg(width, height, data, path, 97);
        }

        /// <summary>
        /// Same as the byte-array overload, but reads width × height × 4 bytes from native memory
        /// at data.
        /// </summary>
        public static void StartNewBackup(IntPtr data, int width, int height)
        {
            LoaddedEffects.LastSesionBackupFiles.Clear();
            LoaddedEffects.LastSesionIndex = 0;
            var fileName = "LastSesion_" + LoaddedEffects.LastSesionIndex + ".jpg";
            LoaddedEffects.LastSesionBackupFiles.Add(fileName);
            var path = Path.Combine(GetDocumentsPath, "LastSesion_0.jpg");

            SaveBackupAsJpeg(width, height, data, path, 97);
        }


        /// <summary>
        /// An async void method: the list is saved before the task starts, so the entry exists
        /// before the JPEG does, and saved again after writing. It takes ownership of the bitmap
        /// and recycles it inside the task, so the caller must not touch the bitmap after the call
        /// and cannot await completion.
        /// </summary>
        public async static void StartNewBackup(Bitmap bitmap)
        {
            LoaddedEffects.LastSesionBackupFiles.Clear();
            LoaddedEffects.LastSesionIndex = 0;
            var fileName = "LastSesion_" + LoaddedEffects.LastSesionIndex + ".jpg";
            LoaddedEffects.LastSesionBackupFiles.Add(fileName);
            SaveLastSesionStatus();
            await Task.Run(async () =>
            {
                var path = Path.Combine(GetDocumentsPath, "LastSesion_0.jpg");
                using (var stream = new FileStream(path, FileMode.Create))
                {
                    await bitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, 100, stream);
                }
                bitmap.Recycle();
                bitmap.Dispose();
                bitmap = null;

                SaveLastSesionStatus();
            });
        }

        /// <summary>
        /// Copies from the stream's current position to its end, then saves the list; the caller
        /// keeps ownership of inputStream.
        /// </summary>
        public static void StartNewBackup(Stream inputStream)
        {
            LoaddedEffects.LastSesionBackupFiles.Clear();
            LoaddedEffects.LastSesionIndex = 0;
            var fileName = "LastSesion_" + LoaddedEffects.LastSesionIndex + ".jpg";
            LoaddedEffects.LastSesionBackupFiles.Add(fileName);
            // Write the file from an arbitrary source stream to the device
            using (var fileStream = new FileStream(Path.Combine(GetDocumentsPath, "LastSesion_0.jpg"), FileMode.Create))
            {
                inputStream.CopyTo(fileStream);
            }

            SaveLastSesionStatus();
        }
        /// <summary>
        /// Reads the texture's pixels into a direct buffer and hands it to the ByteBuffer writer.
        /// That writer's lambda runs synchronously up to its first await, and CopyPixelsFromBuffer
        /// comes before it, so the pixels are already in the bitmap when the Dispose here runs. The
        /// JPEG compression itself finishes later.
        /// </summary>
        public static void SaveBackup(ref Texture2D text2d, string fileName, int quality = 97)
        {
            var width = text2d.Width;
            var height = text2d.Height;
            var byteBuffer = ByteBuffer.AllocateDirect(width * height * 4);
            var data = byteBuffer.GetDirectBufferAddress();
            text2d.GetDataUnmanaged(new Rectangle(0, 0, width, height), data);
            SaveBackupAsJpeg(width, height, byteBuffer, fileName, quality);
            byteBuffer.Dispose();
        }

        /// <summary>
        /// Fire-and-forget: the async lambda is invoked as an Action, so the caller returns once
        /// CompressAsync starts and never sees its outcome; SaveLastSesionStatus runs after the
        /// file is written.
        /// </summary>
        static void SaveBackupAsJpeg(int width, int height, ByteBuffer byteBuffer, string fileName, int quality)
        {
            new Action(
            async () =>
            {
                var path = Path.Combine(GetDocumentsPath, fileName);
                var bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
                bitmap.CopyPixelsFromBuffer(byteBuffer);

                using (var stream = new FileStream(path, FileMode.Create))
                {
                    await bitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, 100, stream);
                }
                bitmap.Recycle();
                bitmap.Dispose();

                SaveLastSesionStatus();
            }
            )();
        }

        /// <summary>
        /// Copies exactly width × height × 4 bytes from data into a direct buffer with MemoryCopy,
        /// so data must point to at least that many bytes, then writes the JPEG synchronously.
        /// </summary>
        static unsafe void SaveBackupAsJpeg(int width, int height, IntPtr data, string fileName, int quality)
        {
            var path = Path.Combine(GetDocumentsPath, fileName);
            var bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            int bufferLength = width * height * 4;
            
            var byteBuffer = ByteBuffer.AllocateDirect(width * height * 4);
            byte* ptr1 = (byte*)data.ToPointer();
            byte* ptr2 = (byte*)byteBuffer.GetDirectBufferAddress().ToPointer();
            System.Buffer.MemoryCopy(ptr1, ptr2, bufferLength, bufferLength);
            bitmap.CopyPixelsFromBuffer(byteBuffer);
            using (var stream = new FileStream(path, FileMode.Create))
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
            }
            bitmap.Recycle();
            bitmap.Dispose();
            bitmap = null;

            SaveLastSesionStatus();
            byteBuffer.Dispose();
            byteBuffer = null;
        }

        /// <summary>
        /// Synchronous writer for a managed pixel array, which must hold width × height × 4 bytes.
        /// </summary>
        static void SaveBackupAsJpeg(int width, int height, byte[] data, string fileName, int quality)
        {
            var path = Path.Combine(GetDocumentsPath, fileName);
            var bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            var byteBuffer = Java.Nio.ByteBuffer.Wrap(data);
            bitmap.CopyPixelsFromBuffer(byteBuffer);
            
            using (var stream = new FileStream(path, FileMode.Create))
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
            }
            data = null;
            byteBuffer.Dispose();
            byteBuffer = null;
            bitmap.Recycle();
            bitmap.Dispose();
            bitmap = null;
            
            SaveLastSesionStatus();
        }

        /// <summary>
        /// Maps the EXIF orientation tag to a rotation in degrees: 6 gives 90, 3 gives 180, 8 gives
        /// 270; every other value, mirrored orientations included, and any read error give 0.
        /// </summary>
        private static int GetOrientation(string path)
        {
            int rotation = 0;
            try
            {
                var exif = new Android.Media.ExifInterface(path);
                if (exif != null)
                {
                    switch (exif.GetAttributeInt(Android.Media.ExifInterface.TagOrientation, 1))
                    {
                        case 6:
                            rotation = 90;
                            break;
                        case 3:
                            rotation = 180;
                            break;
                        case 8:
                            rotation = 270;
                            break;
                        default:
                            rotation = 0;
                            break;
                    }
                }
                return rotation;
            }
            catch
            {
                return rotation;
            }
        }

        static bool? lowMem = null;
        /// <summary>
        /// Cached on first read: true when total RAM is below 1536 MB, so 1024 MB reads true and
        /// 2048 MB false; any failure counts as not low.
        /// </summary>
        private static bool LowMem
        {
            get
            {
                if (!lowMem.HasValue)
                {
                    try
                    {
                        var activityManager = MainActivity.GetSystemService(Context.ActivityService) as ActivityManager;
                        var memoryInfo = new ActivityManager.MemoryInfo();
                        activityManager.GetMemoryInfo(memoryInfo);
                        long totalMemory = memoryInfo.TotalMem;
                        lowMem = totalMemory / 1024 / 1024 < 1536;
                    }
                    catch
                    {
                        lowMem = false;
                    }
                }
                return lowMem.Value;
            }
        }

        /// <summary>
        /// Decodes only the image bounds; returns those options when either side exceeds
        /// MaxImageSize and null otherwise or on any error, so callers treat null as decoding at
        /// full size.
        /// </summary>
        private static BitmapFactory.Options InSampleBitmap(Android.Net.Uri uri)
        {
            try
            {
                var options = new BitmapFactory.Options { InJustDecodeBounds = true };
                var stream = MainActivity.ContentResolver.OpenInputStream(uri);
                BitmapFactory.DecodeStream(stream, null, options);
                stream.Dispose();
                if (options.OutWidth > MaxImageSize || options.OutHeight > MaxImageSize)
                    return options;
                return null;
            }
            catch
            {
                return null;
            }
        }

        private static BitmapFactory.Options InSampleBitmap(string path)
        {
            try
            {
                var options = new BitmapFactory.Options { InJustDecodeBounds = true };
                BitmapFactory.DecodeFile(path, options);
                if (options.OutWidth > MaxImageSize || options.OutHeight > MaxImageSize)
                    return options;
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Decodes an image URI, first with a power-of-two sample size when it is larger than
        /// MaxImageSize, then scales so the longer side meets maxWidth or maxHeight, or enlarges
        /// tiny images to MinSize, and applies the EXIF rotation read from the path that
        /// MainActivity.GetActualPathFromFile returns. Any exception returns null.
        /// </summary>
        private static Bitmap BitmapFromUri(Android.Net.Uri uri, int maxWidth, int maxHeight)
        {
            int rotation = GetOrientation(MainActivity.GetActualPathFromFile(uri));
            try
            {
                var stream = MainActivity.ContentResolver.OpenInputStream(uri);
                var options = new BitmapFactory.Options { InScaled = false, InJustDecodeBounds = false, InPreferredConfig = Bitmap.Config.Argb8888 };
                var sampleOptions = InSampleBitmap(uri);
                if (sampleOptions != null)
                {
                    int halfHeight = sampleOptions.OutHeight / 2;
                    int halfWidth = sampleOptions.OutWidth / 2;
                    int sampleSize = 1;
                    // Doubles the sample size until both half sides fall under MaxImageSize.
                    // Example with 2710 and an 8000×6000 photo: halves 4000 and 3000; at 1, 3000 ≥
                    // 2710, so 2; then 2000 and 1500 pass, and the decode is about 4000×3000.
                    while (halfHeight / sampleSize >= MaxImageSize || halfWidth / sampleSize >= MaxImageSize)
                        sampleSize *= 2;
                    options.InSampleSize = sampleSize;
                }
                var bitmap = BitmapFactory.DecodeStream(stream, null, options);
                stream.Dispose();

                int width = bitmap.Width;
                int height = bitmap.Height;
                int newWidth = width;
                int newHeight = height;
                bool isResize = false;
                // Downscale when either side is over the limit; upscale when both sides are under
                // MinSize, with the limit lowered to MinSize so the longer side becomes 199.
                if (width > maxWidth || height > maxHeight)
                {
                    isResize = true;
                }
                else if (width < MinSize && height < MinSize)
                {
                    isResize = true;
                    maxWidth = MinSize;
                    maxHeight = MinSize;
                }

                if (isResize || rotation != 0)
                {
                    if (isResize)
                    {
                        // Keeps the aspect ratio by fixing the longer side: 4000×3000 with limit
                        // 2710 gives ratio 1.333 and 2710×2032, while 100×50 gives 199×99.
                        if (width > height)
                        {
                            float ratio = (float)width / (float)height;
                            newWidth = maxWidth;
                            newHeight = (int)(newWidth / ratio);
                        }
                        else
                        {
                            float ratio = (float)height / (float)width;
                            newHeight = maxHeight;
                            newWidth = (int)(newHeight / ratio);
                        }
                    }

                    Bitmap result = null;
                    if (rotation == 0)
                    {
                        result = Bitmap.CreateScaledBitmap(bitmap, newWidth, newHeight, true);
                    }
                    else
                    {
                        // With a rotation, scaling and rotation go into one matrix so a single
                        // CreateBitmap call produces the result; without rotation
                        // CreateScaledBitmap is enough.
                        var matrix = new Android.Graphics.Matrix();
                        if (isResize)
                            matrix.PostScale((float)newWidth / (float)width, (float)newHeight / (float)height);
                        matrix.PostRotate(rotation);
                        result = Bitmap.CreateBitmap(bitmap, 0, 0, width, height, matrix, true);
                    }
                    // Only the transformed result is returned; the source bitmap is recycled here.
                    bitmap.Recycle();
                    bitmap.Dispose();
                    bitmap = null;
                    return result;
                }
                return bitmap;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Decodes through ImageDecoder, whose header callback sets the target size and colour
        /// space before any pixels are decoded. On failure the exception message goes to
        /// ShowMessageDialog and null is returned, which callers report as a failed pick.
        /// </summary>
        private static Bitmap BitmapFromUri_Android9(Android.Net.Uri uri, int maxWidth, int maxHeight)
        {
            var source = ImageDecoder.CreateSource(MainActivity.ContentResolver, uri);
            Bitmap bitmap = null;
            try
            {
                bitmap = ImageDecoder.DecodeBitmap(source, new OnHeaderDecodedListener(maxWidth, maxHeight));
                source.Dispose();
                source = null;
            }
            catch (Exception exp)
            {
                ShowMessageDialog("", exp.Message, 4);
            }
            return bitmap;
        }

        /// <summary>
        /// File-path twin of BitmapFromUri, with the same sampling, sizing and rotation rules.
        /// </summary>
        private static Bitmap BitmapFromFile(string path, int maxWidth, int maxHeight)
        {
            int rotation = GetOrientation(path);
            try
            {
                var options = new BitmapFactory.Options { InScaled = false, InJustDecodeBounds = false, InPreferredConfig = Bitmap.Config.Argb8888 };
                var sampleOptions = InSampleBitmap(path);
                if (sampleOptions != null)
                {
                    int halfHeight = sampleOptions.OutHeight / 2;
                    int halfWidth = sampleOptions.OutWidth / 2;
                    int sampleSize = 1;
                    while (halfHeight / sampleSize >= MaxImageSize || halfWidth / sampleSize >= MaxImageSize)
                        sampleSize *= 2;
                    options.InSampleSize = sampleSize;
                }
                var bitmap = BitmapFactory.DecodeFile(path, options);

                int width = bitmap.Width;
                int height = bitmap.Height;
                int newWidth = width;
                int newHeight = height;
                bool isResize = false;
                if (width > maxWidth || height > maxHeight)
                {
                    isResize = true;
                }
                else if (width < MinSize && height < MinSize)
                {
                    isResize = true;
                    maxWidth = MinSize;
                    maxHeight = MinSize;
                }

                if (isResize || rotation != 0)
                {
                    if (isResize)
                    {
                        if (width > height)
                        {
                            float ratio = (float)width / (float)height;
                            newWidth = maxWidth;
                            newHeight = (int)(newWidth / ratio);
                        }
                        else
                        {
                            float ratio = (float)height / (float)width;
                            newHeight = maxHeight;
                            newWidth = (int)(newHeight / ratio);
                        }
                    }

                    Bitmap result = null;
                    if (rotation == 0)
                    {
                        result = Bitmap.CreateScaledBitmap(bitmap, newWidth, newHeight, true);
                    }
                    else
                    {
                        var matrix = new Android.Graphics.Matrix();
                        if (isResize)
                            matrix.PostScale((float)newWidth / (float)width, (float)newHeight / (float)height);
                        matrix.PostRotate(rotation);
                        result = Bitmap.CreateBitmap(bitmap, 0, 0, width, height, matrix, true);
                    }
                    bitmap.Recycle();
                    bitmap.Dispose();
                    bitmap = null;
                    return result;
                }
                return bitmap;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike the URI and file decoders, there is no sampling, rotation or small-image
        /// enlargement. The side to fix is chosen by whether width exceeds maxWidth, not by which
        /// side is longer: 1000×3000 with limits of 2000 fixes the height at 2000 and gives
        /// 666×2000.
        /// </summary>
        private static Bitmap BitmapFromStream(Stream stream, int maxWidth, int maxHeight)
        {
            var bitmap = BitmapFactory.DecodeStream(stream, null, new BitmapFactory.Options { InScaled = false, InJustDecodeBounds = false, InPreferredConfig = Bitmap.Config.Argb8888 });
            int width = bitmap.Width;
            int height = bitmap.Height;
            int newWidth = width;
            int newHeight = height;
            if (width > maxWidth || height > maxHeight)
            {
                float ratio = 1;
                if (width > maxWidth)
                {
                    ratio = (float)width / (float)height;
                    newWidth = maxWidth;
                    newHeight = (int)(newWidth / ratio);
                }
                else
                {
                    ratio = (float)height / (float)width;
                    newHeight = maxHeight;
                    newWidth = (int)(newHeight / ratio);
                }
                var scaledBitmap = Bitmap.CreateScaledBitmap(bitmap, newWidth, newHeight, true);
                bitmap.Recycle();
                bitmap.Dispose();
                bitmap = null;
                return scaledBitmap;
            }
            return bitmap;
        }

        /// <summary>
        /// Returns the address of a new direct buffer holding the bitmap's pixels, 4 bytes each.
        /// </summary>
        private static IntPtr IntPtrFromBitmap(Bitmap bitmap)
        {
            var byteBuffer = ByteBuffer.AllocateDirect(bitmap.Width * bitmap.Height * 4);
            bitmap.CopyPixelsToBuffer(byteBuffer);
            byteBuffer.Rewind();
            byteBuffer.Position(0);
            return byteBuffer.GetDirectBufferAddress();
        }

        /// <summary>
        /// Same copy, but returns the buffer itself, rewound to position 0.
        /// </summary>
        private static ByteBuffer ByteBufferFromBitmap(Bitmap bitmap)
        {
            var byteBuffer = ByteBuffer.AllocateDirect(bitmap.Width * bitmap.Height * 4);
            bitmap.CopyPixelsToBuffer(byteBuffer);
            byteBuffer.Rewind();
            byteBuffer.Position(0);
            return byteBuffer;
        }

        private static byte[] ArrayFromBitmap(Bitmap bitmap)
        {
            int length = bitmap.Width * bitmap.Height * 4;
            var byteBuffer = ByteBuffer.AllocateDirect(length);
            bitmap.CopyPixelsToBuffer(byteBuffer);
            byteBuffer.Rewind();
            byteBuffer.Position(0);
            byte[] byteData = new byte[length];
            byteBuffer.Get(byteData, 0, byteData.Length);
            var address = byteBuffer.GetDirectBufferAddress();
            System.Runtime.InteropServices.Marshal.Copy(byteData, 0, address, byteData.Length);
            return byteData;
        }

        /// <summary>
        /// Copies the whole buffer from position 0 into a new direct buffer; the original is
        /// rewound again afterwards and the clone is flipped so it reads from 0 to the copied
        /// length.
        /// </summary>
        private static ByteBuffer Clone(ByteBuffer original)
        {
            var clone = ByteBuffer.AllocateDirect(original.Capacity());
            original.Rewind();
            clone.Put(original);
            original.Rewind();
            clone.Flip();
            return clone;
        }

        /// <summary>
        /// Decodes an asset bitmap unscaled in ARGB8888.
        /// </summary>
        private static Bitmap BitmapFromAssets(string path)
        {
            using (Stream stream = MainActivity.Assets.Open(path))
            {
                return BitmapFactory.DecodeStream(stream, null, new BitmapFactory.Options { InScaled = false, InJustDecodeBounds = false, InPreferredConfig = Bitmap.Config.Argb8888 });
            }
        }
        #endregion

        #region Share

        public static bool IsBuiltInShare = false;
        public static bool IsShareSupported = true;
        #endregion

        #region SaveAndShare

        public static void SaveAndShare()
        {
        }
        #endregion

        #region FileList

        /// <summary>
        /// Lists asset subfolders, treating every name without a dot as a folder; sorting, when
        /// requested, runs on the bare names before the path prefix is added.
        /// </summary>
        public static string[] GetFolders(string path, bool sort = false)
        {
            string[] fileList = MainActivity.Assets.List(path);

            List<string> newFileList = new List<string>();
            for (int i = 0; i<fileList.Length; i++)
            {
                if (!fileList[i].Contains("."))
                    newFileList.Add(fileList[i]);
            }

            if (sort)
            {
                using (NaturalComparer comparer = new NaturalComparer())
                {
                    newFileList.Sort(comparer);
                }
            }

            for (int i = 0; i < newFileList.Count; i++)
            {
                newFileList[i] = path + "/" + newFileList[i];
            }

            return newFileList.ToArray();
        }

        /// <summary>
        /// Lists asset files, meaning names with a dot, under path. searchPattern must contain a
        /// dot, since the part after it is read: stars are dropped, the name part must occur before
        /// the first dot of a file name and the extension part after its last dot, and an empty
        /// part matches anything. Example: "*.ttf" keeps "a.ttf" but not "a.png". Results come back
        /// as path + "/" + name.
        /// </summary>
        public static string[] GetFiles(string path, bool sort = false,string searchPattern=null)
        {
            string[] fileList = MainActivity.Assets.List(path);

            List<string> newFileList = new List<string>();
            if (searchPattern == null)
            {
                for (int i = 0; i < fileList.Length; i++)
                {
                    if (fileList[i].Contains("."))
                        newFileList.Add(fileList[i]);
                }
            }
            else
            {
                var split = ((string)searchPattern).Split('.');
                var goalName = split[0].Replace("*", "");
                var goalExt = split[1].Replace("*", "");
                for (int i = 0; i < fileList.Length; i++)
                {
                    var fileSplit = fileList[i].Split('.');
                    if (fileSplit.Length > 1)
                    {
                        var realName = fileSplit[0];
                        var realExt = fileSplit[fileSplit.Length - 1];
                        if (goalName == "")
                        {
                            if (goalExt == "")
                            {
                                newFileList.Add(fileList[i]);
                                continue;
                            }
                            else if (realExt.Contains(goalExt))
                            {
                                newFileList.Add(fileList[i]);
                                continue;
                            }
                        }
                        else if (realName.Contains(goalName))
                        {
                            if (goalExt == "")
                            {
                                newFileList.Add(fileList[i]);
                                continue;
                            }
                            else if (realExt.Contains(goalExt))
                            {
                                newFileList.Add(fileList[i]);
                                continue;
                            }
                        }
                    }
                }
            }
            if (sort)
            {
                using (NaturalComparer comparer = new NaturalComparer())
                {
                    newFileList.Sort(comparer);
                }
            }

            for (int i = 0; i < newFileList.Count; i++)
            {
                newFileList[i] = path + "/" + newFileList[i];
            }

            return newFileList.ToArray();
        }

        /// <summary>
        /// Same filtering as the overload above, with the parameters in a different order.
        /// </summary>
        public static string[] GetFiles(string path, string searchPattern, bool sort = false)
        {
            string[] fileList = MainActivity.Assets.List(path);
            
            List<string> newFileList = new List<string>();
            if (searchPattern == null)
            {
                for (int i = 0; i < fileList.Length; i++)
                {
                    if (fileList[i].Contains("."))
                        newFileList.Add(fileList[i]);
                }
            }
            else
            {
                var split = ((string)searchPattern).Split('.');
                var goalName = split[0].Replace("*","");
                var goalExt = split[1].Replace("*", "");
                for (int i = 0; i < fileList.Length; i++)
                {
                    var fileSplit = fileList[i].Split('.');
                    if (fileSplit.Length > 1)
                    {
                        var realName = fileSplit[0];
                        var realExt = fileSplit[fileSplit.Length - 1];
                        if(goalName=="")
                        {
                            if (goalExt == "")
                            {
                                newFileList.Add(fileList[i]);
                                continue;
                            }
                            else if(realExt.Contains(goalExt))
                            {
                                newFileList.Add(fileList[i]);
                                continue;
                            }
                        }
                        else if(realName.Contains(goalName))
                        {
                            if (goalExt == "")
                            {
                                newFileList.Add(fileList[i]);
                                continue;
                            }
                            else if (realExt.Contains(goalExt))
                            {
                                newFileList.Add(fileList[i]);
                                continue;
                            }
                        }
                    }
                }
            }
            if (sort)
            {
                using (NaturalComparer comparer = new NaturalComparer())
                {
                    newFileList.Sort(comparer);
                }
            }

            for (int i = 0; i < newFileList.Count; i++)
            {
                newFileList[i] = path + "/" + newFileList[i];
            }

            return newFileList.ToArray();
        }
        #endregion
        #region TextBubble
        /// <summary>
        /// Thin wrapper over DrawText with the arguments reordered.
        /// </summary>
        public static Tuple<int, int, byte[]> GetBubbleText(string font, string text, int alignment, int width, int height, bool outline, GameServiceContainer gameServices)
        {
            return DrawText(text, (string)font, alignment, outline, width, height);
        }

        /// <summary>
        /// Draws the view into an ARGB8888 bitmap of its current size and returns the pixels as
        /// width × height × 4 bytes, so the view must already be laid out with a non-zero size.
        /// </summary>
        public static byte[] CaptureView(View view)
        {
            var bitmap = Bitmap.CreateBitmap(view.Width, view.Height, Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);
            view.Draw(canvas);
            var byteBuffer = ByteBuffer.AllocateDirect(bitmap.Width * bitmap.Height * 4);
            bitmap.CopyPixelsToBuffer(byteBuffer);
            byteBuffer.Rewind();
            byteBuffer.Position(0);
            var byteData = new byte[bitmap.Width * bitmap.Height * 4];
            System.Runtime.InteropServices.Marshal.Copy(byteBuffer.GetDirectBufferAddress(), byteData, 0, byteData.Length); //to byte
            byteBuffer.Dispose();
            bitmap.Recycle();
            bitmap.Dispose();
            return byteData;
        }

        /// <summary>
        /// Ascent is negative in Android font metrics, so this difference is the full line height.
        /// </summary>
        static float GetTextHeight(Android.Text.TextPaint textPaint)
        {
            Android.Graphics.Paint.FontMetricsInt fmi = textPaint.GetFontMetricsInt();
            return(fmi.Descent - fmi.Ascent);
        }

        /// <summary>
        /// Renders text in white so that it fills the box: it finds the largest font size whose
        /// wrapped layout stays within height at the given width, shrinks the output to the text's
        /// width when one line fits, and returns the final width, height and ARGB bytes. Empty text
        /// returns a transparent buffer of the requested size.
        /// </summary>
        public static Tuple<int, int, byte[]> DrawText(string text, string fontName, int alignment, bool isOutline, int width, int height)
        {
            if (text == "") return new Tuple<int, int, byte[]>(width, height, new byte[width * height * 4]);
            Android.Text.Layout.Alignment align = Android.Text.Layout.Alignment.AlignCenter;
            // 0 is left, 1 centre and 2 right; any other value stays centred.
            switch (alignment)
            {
                case 0: align = Android.Text.Layout.Alignment.AlignNormal; break;//left
                case 1: align = Android.Text.Layout.Alignment.AlignCenter; break;//center
                case 2: align = Android.Text.Layout.Alignment.AlignOpposite; break;//right
                default: break;
            }

            var textPaint = new Android.Text.TextPaint(PaintFlags.AntiAlias | PaintFlags.LinearText);
            textPaint.SetStyle(Android.Graphics.Paint.Style.Fill);
            // Names ending in ttf are asset paths, as ListView_SetSelectedIndex produces; other
            // names are system family names, with DefaultFontName mapped to the default typeface.
            if (fontName.EndsWith("ttf"))
            {
                textPaint.SetTypeface(Android.Graphics.Typeface.CreateFromAsset(MainActivity.Assets, fontName));
            }
            else
            {
                Android.Graphics.Typeface typeface = null;
                if (fontName == PlatformSpec.DefaultFontName)
                {
                    typeface = Android.Graphics.Typeface.Default;
                }
                else
                {
                    typeface = Android.Graphics.Typeface.Create(fontName, TypefaceStyle.Normal);
                }
                textPaint.SetTypeface(typeface);
            }
            textPaint.Color = Android.Graphics.Color.White;
            float w = textPaint.MeasureText(text);

            // Two-pass width fit: text width grows in proportion to size, so the second pass
            // corrects the first. Example: if the text measures 300 at size 100 and the width is
            // 600, the size becomes 600 / 300 × 100 = 200.
            float fontSize = (float)width / (float)w * 100f;
            textPaint.TextSize = fontSize;
            w = textPaint.MeasureText(text);

            fontSize = (float)width / (float)w * fontSize;
            textPaint.TextSize = fontSize;

            float h = GetTextHeight(textPaint);
            // If one line at that size is taller than the box, the size is scaled down by the
            // ratio of box height to line height.
            if (h > height)
            {
                fontSize = (int)(fontSize * ((float)height / h));
                textPaint.TextSize = fontSize;
            }
            h = 0;
            // Grows the size in steps of 2, starting one below the fitted size, until the wrapped
            // layout reaches the box height, then steps back once. Example: a fitted 40 starts at
            // 39 and tries 41, 43, 45; if 45 is the first to reach the height, 43 is used.
            fontSize--;
            var lc = 0;
            while (h < height)
            {
                lc++;
                fontSize += 2;
                textPaint.TextSize = fontSize;
                var layoutBuilder = Android.Text.StaticLayout.Builder.Obtain(text, 0, text.Length, textPaint, width);
                layoutBuilder.SetAlignment(align);
                layoutBuilder.SetLineSpacing(0, 1);
                layoutBuilder.SetIncludePad(false);
                var measureLayout = layoutBuilder.Build();
                layoutBuilder.Dispose();
                h = measureLayout.Height;
            }
            fontSize -= 2;

            // Stroke width is 2% of the font size and only matters in outline mode.
            textPaint.StrokeWidth = fontSize / 50;
            textPaint.Color = Android.Graphics.Color.White;
            if (isOutline)
                textPaint.SetStyle(Android.Graphics.Paint.Style.Stroke);
            else
                textPaint.SetStyle(Android.Graphics.Paint.Style.Fill);

            textPaint.TextSize = fontSize;
            // When a single line is narrower than the box, the bitmap shrinks to the text's width
            // and to the last measured layout height.
            if(textPaint.MeasureText(text) < width)
            {
                width = (int)textPaint.MeasureText(text);
                height = (int)h;
            }
            var textLayout1 = Android.Text.StaticLayout.Builder.Obtain(text, 0, text.Length, textPaint, width);
            textLayout1.SetAlignment(align);
            textLayout1.SetLineSpacing(0, 1);
            textLayout1.SetIncludePad(false);
            var textLayout = textLayout1.Build();
            textLayout1.Dispose();
            var textBitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            var canvas = new Canvas(textBitmap);
            // Centres the layout vertically inside the bitmap.
            float y = (textBitmap.Height - textLayout.Height) / 2;
            canvas.Translate(0, y);
            textLayout.Draw(canvas);

            ByteBuffer byteBuffer;
            byte[] byteData;
            byteBuffer = ByteBuffer.AllocateDirect(textBitmap.Width * textBitmap.Height * 4);
            byteData = new byte[textBitmap.Width * textBitmap.Height * 4];
            textBitmap.CopyPixelsToBuffer(byteBuffer);
            byteBuffer.Rewind();
            byteBuffer.Position(0);
            System.Runtime.InteropServices.Marshal.Copy(byteBuffer.GetDirectBufferAddress(), byteData, 0, byteData.Length); //to byte
            byteBuffer.Dispose();
            textBitmap.Recycle();
            textBitmap.Dispose();
            textPaint.Dispose();
            canvas.Dispose();
            return new Tuple<int, int, byte[]>(width, height, byteData);
        }
        #endregion
        #region PaintBrush

        /// <param name="textureSize"></param>
        /// <param name="text"></param>
        /// <param name="fontName">Content/AssetName default = FaceArt.Fonts/AlegreyaSC-Black</param>
        /// <returns></returns>
        public static UIPaintBrush PaintBrushFromString(Sizef textureSize, string text, string fontName)
        {
            // Builds a stamp brush from text: each distinct character is rendered once into its
            // own small white texture, and the brush gets an index sequence saying which texture
            // to stamp next. The cell size is the shorter texture side, capped at
            // PaintViewBrushMaxSize, divided by 31, so a 1080×1920 texture gives 34×34 cells.
            var minBrushSize = Math.Min(textureSize.Width, textureSize.Height);
            if (minBrushSize > PaintViewBrushMaxSize)
                minBrushSize = PaintViewBrushMaxSize;
            var BrushWidth = minBrushSize / 31f;
            var BrushHeight = minBrushSize / 31f;
            int width = (int)BrushWidth;
            int height = (int)BrushHeight;
            var textPaint = new Android.Text.TextPaint(PaintFlags.AntiAlias);
            textPaint.SetStyle(Android.Graphics.Paint.Style.Fill);

            if (fontName.EndsWith("ttf"))
            {
                textPaint.SetTypeface(Android.Graphics.Typeface.CreateFromAsset(MainActivity.Assets,  fontName));
            }
            else
            {
                Android.Graphics.Typeface typeface = null;
                if (fontName == PlatformSpec.DefaultFontName)
                {
                    typeface = Android.Graphics.Typeface.Default;
                }
                else
                {
                    typeface = Android.Graphics.Typeface.Create(fontName, TypefaceStyle.Normal);
                }
                textPaint.SetTypeface(typeface);
            }
            textPaint.Color = Android.Graphics.Color.White;
            // The font is fitted to the width of "Q" with the same two-pass scaling as DrawText,
            // then shrunk if a line is taller than the cell.
            float w = textPaint.MeasureText("Q");

            float fontSize = (float)BrushWidth / (float)w * 100f;
            textPaint.TextSize = fontSize;
            w = textPaint.MeasureText("Q");

            fontSize = (float)BrushWidth / (float)w * fontSize;
            textPaint.TextSize = fontSize;

            float h = GetTextHeight(textPaint);
            if (h > height)
            {
                fontSize = (int)(fontSize * ((float)BrushHeight / h));
                textPaint.TextSize = fontSize;
            }

            //Mapping texts in texute to textmap ie; any  a = index0, t = index 14
            //Create textmap(textMapIndexes) with buffers.Only assgin unquie letters. For eg; "aattt" -> become "at" index "00111"
            text += "    ";
            // The four appended spaces become one more map entry, so each pass through the text
            // ends with blank stamps: "aattt" becomes "aattt    ", with map "at " and indexes
            // 0,0,1,1,1,2,2,2,2.
            var textMap = "";
            var textMapIndexes = new List<int>();
            int uIndex = 0;
            for (int i = 0; i < text.Length; i++)
            {
                var firstChar = text[i];
                if (!textMap.Contains(firstChar))
                {
                    textMap += firstChar;
                    textMapIndexes.Add(uIndex);
                    uIndex++;
                }
                else
                {
                    textMapIndexes.Add( textMap.IndexOf(firstChar));
                }
            }

            // One texture per map entry, filled in map order so that textMapIndexes can point into
            // this array directly.
            var texts = new Texture2D[textMap.Length];
            var bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);

            ByteBuffer byteBuffer;
            byte[] byteData;
            byteBuffer = ByteBuffer.AllocateDirect(bitmap.Width * bitmap.Height * 4);
            byteData = new byte[bitmap.Width * bitmap.Height * 4];

            for (int i = 0; i<textMap.Length; i++)
            {
                var c = textMap[i];
                // Multiply with transparent zeroes every pixel, clearing the previous glyph before
                // the next one is drawn.
                canvas.DrawColor(Android.Graphics.Color.Transparent, PorterDuff.Mode.Multiply);
                textPaint.SetStyle(Android.Graphics.Paint.Style.Fill);
                textPaint.Color = Android.Graphics.Color.White;

                Rect rect = new Rect();
                textPaint.GetTextBounds(c.ToString(), 0, 1, rect);
                // Centres the glyph's ink bounds in the cell; y is the baseline, placed half the
                // glyph's height below the centre.
                int xPos = (width - rect.Width())/ 2;
                int yPos = (height + rect.Height())/ 2;

                canvas.DrawText(c.ToString(), xPos, yPos, textPaint);
                bitmap.CopyPixelsToBuffer(byteBuffer);
                byteBuffer.Rewind();
                byteBuffer.Position(0);
                System.Runtime.InteropServices.Marshal.Copy(byteBuffer.GetDirectBufferAddress(), byteData, 0, byteData.Length); //to byte
                var texture = XnaHelper.CreateTexture2d(LoaddedEffects.GraphicsDevice, width, height);
                texture.SetData(byteData);
                texts[i] = texture;
            }

            textPaint.Dispose();
            bitmap.Recycle();
            byteBuffer.Dispose();
            canvas.Dispose();

            var brush = new UIPaintBrush(new RGBColor(255, 255, 255), 255, 1f,
  1f, 0, 0.6f, (int)minBrushSize, -1, -1, textMapIndexes.ToArray(), texts)
            {
                MinimumBrushFlow = 1f * Scale,
                BlendState = BlendState.AlphaBlend,
                IsColorSpaceHsv = false,
                IsSizeAdjustmentSupported = true,
                IsHardnessAdjustmentSupported = false,
                IsColorAdjustmentSupported = false,
                IsBrushAlphaAdjustmentSupported = true,
                ColorAdjustmentMode = ColorAdjustmentModes.Rgb,
                IsResetTextureMapIndexAfterTouchUp = true,
                SizeAdjustmentStart = 0.5f,
                SizeAdjustmentEnd = 2.5f,
                BrushAlphaAdjustmentStart = 100,
                BrushAlphaAdjustmentEnd = 255,
                IsCalcSummingDistance = false,
            };
            brush.SetSpriteEffects(SpriteEffects.FlipHorizontally);
            brush.SetPointToPointRotation();
            brush.SetStaticScale(1);
            brush.SetStaticAlpha(255);
            brush.SetRandomRGBColor(50, 255);
            return brush;
        }
        #endregion
        #endregion

        #endregion

        #endregion

        /// <summary>
        /// Reads a value stored by SetEncryptSetting. Both the preference key and the value are
        /// XORed byte by byte with the UTF-8 bytes of DeviceID, cycling through them, so applying
        /// the same operation again restores the original. With a 36-character ID, byte 40 is XORed
        /// with ID byte 4. Stored values therefore decode only on a device that produces the same
        /// DeviceID.
        /// </summary>
        public static string GetEncryptSetting(string key)
        {
            byte[] device = Encoding.UTF8.GetBytes(DeviceID);
            byte[] keyV = Encoding.UTF8.GetBytes(key);

            for (int i = 0; i < keyV.Length; i++)
            {
                keyV[i] = (byte)(keyV[i] ^ device[i % device.Length]);
            }

            var encryptedKey = PlatformSpec.GetStringData(Encoding.UTF8.GetString(keyV));
            var result = "";
            if (encryptedKey != null && encryptedKey.Length > 0)
            {
                byte[] value = Encoding.UTF8.GetBytes(encryptedKey);
                for (int i = 0; i < value.Length; i++)
                {
                    value[i] = (byte)(value[i] ^ device[i % device.Length]);
                }
                result = Encoding.UTF8.GetString(value);
            }
            return result;
        }

        /// <summary>
        /// Inverse of GetEncryptSetting: the key and the value are XORed with DeviceID and stored
        /// as strings.
        /// </summary>
        public static void SetEncryptSetting(string key, string value)
        {
            byte[] device = Encoding.UTF8.GetBytes(DeviceID);
            byte[] keyV = Encoding.UTF8.GetBytes(key);
            byte[] valueV = Encoding.UTF8.GetBytes(value);

            for (int i = 0; i < keyV.Length; i++)
            {
                keyV[i] = (byte)(keyV[i] ^ device[i % device.Length]);
            }

            for (int i = 0; i < valueV.Length; i++)
            {
                valueV[i] = (byte)(valueV[i] ^ device[i % device.Length]);
            }
            var keyS = Encoding.UTF8.GetString(keyV);
            var valueS = Encoding.UTF8.GetString(valueV);
            PlatformSpec.SetStringData(keyS, valueS);
            PlatformSpec.SaveSettings();
        }


        /// <summary>
        /// From API 29 the answer comes from AppNetworkCallback's flag; older versions ask
        /// ConnectivityManager for the active network.
        /// </summary>
        public static bool InternetConnectionAvailable()
        {
            if ((int)Android.OS.Build.VERSION.SdkInt >= 29)
            {
                return AppNetworkCallback.IsNetworkAvailable;
            }
            else
            {
                var connectivityManager = (ConnectivityManager)MainActivity.GetSystemService(Context.ConnectivityService);
                var activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
                return activeNetworkInfo != null && activeNetworkInfo.IsConnected;
            }
        }

        /// <summary>
        /// Fixed to false, so API 33+ devices use the media-images permission flow; true would send
        /// them to MainActivity.PickImageFromGallery with no permission step.
        /// </summary>
        static bool IsNewAndroid_13Picker = false;

        public static int REQUEST_OpenWith { get { return 987654422; } }   // These are the codes sent
        public static int REQUEST_CAMERA { get { return 987654421; } }     // to the imagepicker
        public static int SELECT_FILE { get { return 987654420; } }        //    onActivityResult()
        public static int PHOTOLIB_PERMISSION { get { return 987654419; } }// controller that determines    
        public static int SAVE_PERMISSION { get { return 987654418; } }    // "how the result is to processed
        public static int CAMERA_PERMISSION { get { return 987654417; } }


        /// <summary>
        /// Storage permission by API level: write access below 29, read access from 29 to 32, and
        /// from 33 the media-images permission or a marker string when the new picker is in use.
        /// </summary>
        private static string PermissionWriteExternalStorage
        {
            get
            {
                // https://medium.com/androiddevelopers/scoped-storage-permission--roulette-api-30-edition-18686d6b0089
                if ((int)Android.OS.Build.VERSION.SdkInt < 29)
                    return Android.Manifest.Permission.WriteExternalStorage;
                else if ((int)Android.OS.Build.VERSION.SdkInt <= 32)//33 is Android 13
                    return Android.Manifest.Permission.ReadExternalStorage;
                else if (IsNewAndroid_13Picker)
                    return "NoPermissionRequired";
                else
                    return "android.permission.READ_MEDIA_IMAGES";//API33
            }
        }
        static string PermissionCamera = Android.Manifest.Permission.Camera;

        /// <summary>
        /// Below API 30 the older external-storage wording is used.
        /// </summary>
        private static string GetString_PermissionRequiredExternalStorageAndCamera
        {
            get
            {
                if ((int)Android.OS.Build.VERSION.SdkInt < 30)
                    return Strings.GetString("PermissionRequiredExternalStorageAndCamera");
                else
                    return Strings.GetString("PermissionRequiredPhotosAndCamera");
            }
        }

        private static string GetString_PermissionRequiredExternalStorage
        {
            get
            {
                if ((int)Android.OS.Build.VERSION.SdkInt < 30)
                    return Strings.GetString("PermissionRequiredExternalStorage");
                else//Android11 new message required
                    return Strings.GetString("PermissionRequiredExternalStorage") + Strings.GetString("PermissionRequiredPhotos");
            }
        }

        /// <summary>
        /// From API 24 a FileProvider content URI is needed to hand a file to another app; older
        /// versions accept a plain file URI.
        /// </summary>
        private static Android.Net.Uri GetUriFromFile(Java.IO.File file)
        {
            if ((int)Android.OS.Build.VERSION.SdkInt >= 24)
                return AndroidX.Core.Content.FileProvider.GetUriForFile(MainActivity, "com.zalvotix.fotogenic.fileprovider", file);
            else
                return Android.Net.Uri.FromFile(file);
        }

        /// <summary>
        /// Starts a photo capture. With no camera, or with permissions still missing after a
        /// request, ImageSelected receives a null texture. When checkPermissions is true and
        /// permissions are missing, it only calls RequestCameraPermission and returns, leaving the
        /// capture to a later call. The output target is kept in ChoosenUri or ChoosenImage for
        /// FinishedPickingImage.
        /// </summary>
        public static void LoadImageFromCamera(bool checkPermissions = true)
        {
            if (!MainActivity.IsCameraAvailable())
            {
                if (ImageSelected != null)
                {
                    ImageSelected(null, new ImageSelectedEventArgs { Text2d = null });
                }
                return;
            }

            if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
            {
                if (checkPermissions && !IsCameraPermissionOK)
                {
                    RequestCameraPermission();
                    return;
                }

                // Storage only matters below API 29; from 29 the photo goes through MediaStore and
                // needs no storage permission.
                bool writePermissionFailed = ((int)Android.OS.Build.VERSION.SdkInt < 29 && CheckSelfPermission(PermissionWriteExternalStorage) != Permission.Granted);
                bool cameraPermissionFailed = (CheckSelfPermission(PermissionCamera) != Permission.Granted);
                if (writePermissionFailed || cameraPermissionFailed)
                {
                    if (ImageSelected != null)
                    {
                        ImageSelected(null, new ImageSelectedEventArgs { Text2d = null });
                    }

                    string message = "";
                    if (cameraPermissionFailed && writePermissionFailed)
                        message = GetString_PermissionRequiredExternalStorageAndCamera;
                    else if (cameraPermissionFailed)
                        message = Strings.GetString("PermissionRequiredCamera");
                    else
                        message = GetString_PermissionRequiredExternalStorage;

                    // pass0 and pass1 are true when a permission was asked for before and Android
                    // no longer offers a rationale, which this code treats as a lasting refusal;
                    // only when both hold is the longer message pointing to the app settings
                    // shown.
                    bool pass0 = false;
                    bool pass1 = false;

                    if (writePermissionFailed == false)
                        pass0 = true;
                    else
                        pass0 = GetBoolData("IsAskedForPermissionBefore" + PHOTOLIB_PERMISSION) == true
                            && !ShouldShowRequestPermissionRationale(PermissionWriteExternalStorage);

                    pass1 = GetBoolData("IsAskedForPermissionBefore" + CAMERA_PERMISSION) == true 
                            && ShouldShowRequestPermissionRationale(PermissionCamera) == false;

                    if (pass0 && pass1)
                    {
                        // We've asked for permission before and user has indicated they do not
                        // want to be prompted again.

                        PlatformSpec.ShowMessageDialog(Strings.GetString("PermissionRequired"), message + "\n" + Strings.GetString("PermissionToProceed") + "\n" + Strings.GetString("Permissions"), 5);
                        return;
                    }
                    else
                    {
                        // Once we have asked for permission, it is a judgment call as to when to ask again. For this app
                        // we will ask only the first time a permission is refused, ie, if in Settings the user has not deliberately
                        // denied permission we will assume they were not paying attention and will not bother them again. If they want
                        // to give permission later, they can try again here in this app.
                        // Another approach often used is to have a settings option that allows the user to reset things such as this
                        // to ask permissions (and what ads they don't want to see anymore).

                        PlatformSpec.ShowMessageDialog(Strings.GetString("PermissionRequired"), message + "\n" + Strings.GetString("PermissionToProceed"), 2);
                    }
                    return;
                }
            }

            Intent intent = new Intent(MediaStore.ActionImageCapture);
            if ((int)Android.OS.Build.VERSION.SdkInt >= 29)
            {
                // From API 29 a MediaStore row under Pictures/AppName is created first, and the
                // camera writes into that URI.
                var resolver = Android.App.Application.Context.ContentResolver;
                var contentValues = new Android.Content.ContentValues();
                contentValues.Put(Android.Provider.MediaStore.Images.Media.InterfaceConsts.DisplayName, AppName + "_" + Guid.NewGuid().ToString());
                contentValues.Put(Android.Provider.MediaStore.Images.Media.InterfaceConsts.MimeType, "image/jpeg");
                contentValues.Put(Android.Provider.MediaStore.Images.Media.InterfaceConsts.RelativePath, Android.OS.Environment.DirectoryPictures + "/" + AppName);

                ChoosenUri = resolver.Insert(Android.Provider.MediaStore.Images.Media.ExternalContentUri, contentValues);
                intent.PutExtra(Android.Provider.MediaStore.ExtraOutput, ChoosenUri);
            }
            else
            {
                // Below API 29 a named file in the public Pictures/AppName folder is used; that
                // folder's existence later makes IsAppFirstTimeInstall false.
                Java.IO.File file = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), AppName);
                if (!file.Exists())
                    file.Mkdirs();
                ChoosenImage = new Java.IO.File(file, AppName + "_" + Guid.NewGuid().ToString() + ".jpg");
                intent.PutExtra(MediaStore.ExtraOutput, GetUriFromFile(ChoosenImage));
            }
            intent.SetFlags(ActivityFlags.SingleTop);
            MainActivity.StartActivityForResult(intent, REQUEST_CAMERA);
        }

        /// <summary>
        /// Opens the gallery picker. It mirrors the camera flow: a missing permission either
        /// triggers SaveToStoragePermission, when checkPermissions is true, or reports a null image
        /// with a message. The result arrives in FinishedPickingImage under SELECT_FILE.
        /// </summary>
        public static void LoadImageFromLibrary(bool checkPermissions = true)
        {
            if((int)Android.OS.Build.VERSION.SdkInt >= 33 && IsNewAndroid_13Picker)
            {
                MainActivity.PickImageFromGallery();
                return;
            }
            if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
            {
                bool permissionFailed = IsStoragePermissionOK == false;
                if (checkPermissions && permissionFailed)
                {
                    SaveToStoragePermission(PHOTOLIB_PERMISSION);
                    return;
                }

                if (permissionFailed)
                {
                    // Another permissions scenario. This time the first return is
                    // used, and needs to be controlling because it launches an action.
                    // The second return indicates that we had an existing permission when
                    // the app was started, but the user revoked it from the Settings app.

                    if (ImageSelected != null)
                    {
                        ImageSelected(null, new ImageSelectedEventArgs { Text2d = null });
                    }

                    if (GetBoolData("IsAskedForPermissionBefore" + PHOTOLIB_PERMISSION)==true
                        && !ShouldShowRequestPermissionRationale(PermissionWriteExternalStorage))
                    {
                        // We've asked for permission before and user has indicated they do not
                        // want to be prompted again.

                        PlatformSpec.ShowMessageDialog(Strings.GetString("PermissionRequired"), GetString_PermissionRequiredExternalStorage + "\n" + Strings.GetString("PermissionToProceed") + "\n" + Strings.GetString("Permissions"), 5);

                    }
                    else
                    {
                        // Once we have asked for permission, it is a judgment call as to when to ask again. For this app
                        // we will ask only the first time a permission is refused, ie, if in Settings the user has not deliberately
                        // denied permission we will assume they were not paying attention and will not bother them again. If they want
                        // to give permission later, they can try again here in this app.
                        // Another approach often used is to have a settings option that allows the user to reset things such as this
                        // to ask permissions (and what ads they don't want to see anymore).

                        PlatformSpec.ShowMessageDialog(Strings.GetString("PermissionRequired"), GetString_PermissionRequiredExternalStorage + "\n" + Strings.GetString("PermissionToProceed"), 2);
                    }
                    return;
                }
            }
            Intent intent = new Intent(Intent.ActionPick, MediaStore.Images.Media.ExternalContentUri);
            intent.SetType("image/*");
            intent.SetAction(Intent.ActionGetContent);
            intent.SetFlags(ActivityFlags.SingleTop);
            MainActivity.StartActivityForResult(Intent.CreateChooser(intent, "Select Picture"), SELECT_FILE);
        }
        /// <summary>
        /// Reports a cancelled pick as a null texture.
        /// </summary>
        public static void PhotoPickerCanceled()
        {
            if (ImageSelected != null)
            {
                ImageSelected(null, new ImageSelectedEventArgs { Text2d = null });
            }
        }

        /// <summary>
        /// Opens this app's system settings page so permissions can be granted by hand; NoHistory
        /// and ExcludeFromRecents keep that page out of the back stack and the recents list.
        /// </summary>
        public static void GotoAppPermissionPage()
        {
            Intent appSettingsIntent = new Intent();
            appSettingsIntent.SetAction("android.settings.APPLICATION_DETAILS_SETTINGS");
            appSettingsIntent.AddCategory("android.intent.category.DEFAULT");
            appSettingsIntent.SetData(Android.Net.Uri.Parse("package:com.zalvotix.fotogenic"));
            appSettingsIntent.AddFlags(ActivityFlags.NewTask);
            appSettingsIntent.AddFlags(ActivityFlags.NoHistory);
            appSettingsIntent.AddFlags(ActivityFlags.ExcludeFromRecents);
            MainActivity.StartActivity(appSettingsIntent);
        }

		/// <summary>
		/// Returns the GPU texture limit used for profile 4, cached in preferences. The first run
		/// stores 4040 before querying GL, then stores the GL maximum capped at 6000 when that
		/// maximum exceeds 1023: 8192 becomes 6000, 4096 stays 4096. GL queries need a current GL
		/// context on the calling thread.
		/// </summary>
		public static int CheckGpuMaxTextureSize()
		{
			try
			{
					var nameId = "GpuMaxTextureSize";

					// A default of -1 marks a value that was never stored.
					GpuMaxImageSize = GetIntData(nameId, -1);
					if (GpuMaxImageSize != -1)
						return GpuMaxImageSize;

					int defaultSize = 4040;

					SetIntData(nameId, defaultSize);

					int[] maxSizeArray = new int[1];
					Android.Opengl.GLES20.GlGetIntegerv(Android.Opengl.GLES20.GlMaxTextureSize, maxSizeArray, 0);
					int maxSize = maxSizeArray[0];

					if (maxSize> 1023)
					{
						if (maxSize > 6000)
							GpuMaxImageSize = 6000;
						else
							GpuMaxImageSize = maxSize;

						SetIntData(nameId, GpuMaxImageSize);
					}

				return GpuMaxImageSize;
			}
			catch
			{
				return GpuMaxImageSize;
			}
		}

		/// <summary>
		/// Detection flag key; a different key name makes every install run detection again.
		/// </summary>
		static string chkGpuPrflKey = "CheckGpuProfile_v230";
		/// <summary>
		/// CheckGpuPerformance stores the board, hardware, vendor and renderer string under this
		/// key, and SendFeedBack includes it.
		/// </summary>
		static string rendererInfoKey = "RendererInfo_v2";

		public static string Info = null;
		static string gpuPrflKey = "GpuProfile";

		/// <summary>
		/// Lower-cased device brand and GL renderer, plus the current profile and MaxImageSize, one
		/// per line; needs a current GL context.
		/// </summary>
		public static string GetGlRendererInfo()
		{
			string gpuName = Android.Opengl.GLES20.GlGetString(Android.Opengl.GLES20.GlRenderer).ToLower();
			var gpuBrand = Android.OS.Build.Brand.ToLower();
			return gpuBrand + "\n" + gpuName + "\nprofile : " + GpuProfile.ToString() + "\nMaxImageSize : " + MaxImageSize.ToString();
		}

		/// <summary>
		/// The default equals the profile 2 value; CheckGpuPerformance overwrites it for profiles 0
		/// to 4, and the decoders use it as their size limit.
		/// </summary>
		public static int MaxImageSize = 2710;
		public static int GpuMaxImageSize = 4094;
		/// <summary>
		/// -1 until detection; a -1 or unmatched profile leaves the size fields at their defaults.
		/// </summary>
		public static int GpuProfile = -1;

		/// <summary>
		/// Each row pairs a chip identifier with a GPU name that CheckMaliList then looks up.
		/// GetGpuNameFromBoard returns the first row whose key occurs in the board text, so row
		/// order decides between overlapping keys.
		/// </summary>
		static string[,] GetExynosBoardList()
		{
			return new string[,]
			{
				{ "3470", "400 mp4" },
				{ "4210", "400 mp4" },
				{ "4212", "400 mp4" },
				{ "4412", "400 mp4" },
				{ "5250", "t604 mp4" },
				{ "5260", "t624 mp3" },
				{ "7872", "g71 mp1" },
				{ "5420", "t628 mp6" },
				{ "5422", "t628 mp6" },
				{ "5430", "t628 mp6" },
				{ "5800", "t628 mp6" },
				{ "5433", "t760 mp6" },
				{ "7410", "t760 mp6" },
				{ "7420", "t760 mp8" },
				{ "7580", "t720 mp2" },
				{ "7870", "t830 mp1" },
				{ "7880", "t830 mp3" },
				{ "7570", "t720 mp1" },
				{ "3475", "t720 mp1" },
				{ "7885", "g71 mp2" },
				{ "9610", "g72 mp3" },
				{ "8890", "t880 mp12" },
				{ "880", "g76 mp5" },
				{ "8895", "g71 mp20" },
				{ "980", "g76 mp5" },
				{ "990", "g77 mp11" },
				{ "9810", "g72 mp18" },
				{ "9820", "g76 mp12" },
				{ "9825", "g76 mp12" }
			};
		}
		/// <summary>
		/// Same layout for the GetMediatekBoardList table; keys containing spaces also match their
		/// spaceless form, so "mt 6765" matches "mt6765".
		/// </summary>
		static string[,] GetMediatekBoardList()
		{
			return new string[,]
			{
				{ "dimensity 9400", "g925" },
				{ "dimensity 9300", "g720" },
				{ "dimensity 9200", "g715 m" },
				{ "dimensity 9000", "g710 m" },
				{ "dimensity 8200", "g610 m" },
				{ "mt 6873", "g57 mp4" },
				{ "dimensity 800", "g57 mp4" },
				{ "mt 6875", "g57 mp5" },
				{ "dimensity 820", "g57 mp5" },
				{ "mt 6885", "g77 mp9" },
				{ "dimensity 1000", "g77 mp9" },
				{ "mt 6889", "g77 mp7" },
				{ "dimensity 1000l", "g77 mp7" },
				{ "mt 5890", "t624 mp3" },
				{ "mt 5595", "t624 mp3" },
				{ "mt 5596", "t860 mp2" },
				{ "mt 5891", "t860 mp2" },
				{ "mt 6571", "400 mp1" },
				{ "mt 6572", "400 mp1" },
				{ "mt 6580", "400 mp1" },
				{ "mt 6582", "400 mp2" },
				{ "mt 6588", "450 mp4" },
				{ "mt 6591", "450 mp4" },
				{ "mt 6592", "450 mp4" },
				{ "mt 8127", "450 mp4" },
				{ "mt 6732", "t760 mp2" },
				{ "mt 6752", "t760 mp2" },
				{ "mt 6735", "t720 mp2" },
				{ "mt 6737", "t720 mp2" },
				{ "mt 6750", "t860 mp2" },
				{ "mt 6753", "t720 mp3" },
				{ "mt 6755", "t860 mp2" },
				{ "p 10", "t860 mp2" },
				{ "mt 6757", "t880 mp2" },
				{ "p 20", "t880 mp2" },
				{ "mt 6797", "t880 mp4" },
				{ "mt 8735", "t720 mp2" },
				{ "g 90", "g76 mp4" },
				{ "p 23", "g71 mp2" },
				{ "mt 6763", "g71 mp2" },
				{ "p 25", "t880 mp2" },
				{ "mt 6757", "t880 mp2" },
				{ "p 30", "g71 mp2" },
				{ "mt 6758", "g71 mp2" },
				{ "p 35", "g71 mp2" },
				{ "mt 6765", "g71 mp2" },
				{ "p 60", "g72 mp3" },
				{ "mt 6771", "g72 mp3" },
				{ "p 70", "g72 mp3" }
			};
		}
		/// <summary>
		/// Same layout for the GetHiSiliconKirinBoardList table.
		/// </summary>
		static string[,] GetHiSiliconKirinBoardList()
		{
			return new string[,]
			{
				{ "620", "450 mp4" },
				{ "650", "t830 mp2" },
				{ "655", "t830 mp2" },
				{ "658", "t830 mp2" },
				{ "659", "t830 mp2" },
				{ "710", "g51 mp4" },
				{ "810", "g52 mp6" },
				{ "820", "g57 mp6" },
				{ "910", "450 mp4" },
				{ "920", "t628 mp4" },
				{ "925", "t628 mp4" },
				{ "928", "t628 mp4" },
				{ "930", "t628 mp4" },
				{ "935", "t628 mp4" },
				{ "950", "t880 mp4" },
				{ "955", "t880 mp4" },
				{ "960", "g71 mp8" },
				{ "970", "g72 mp12" },
				{ "980", "g76 mp10" },
				{ "985", "g77 mp8" },
				{ "990", "g76 mp16" },
				{ "8000", "g610 mp6" },
				{ "9000", "g78 mp24" },
				{ "9010", "g78 mp24" }
			};
		}

		/// <summary>
		/// True when the text contains any array entry as a substring, so a short entry can match
		/// inside a longer model number.
		/// </summary>
		static bool CheckContainsFromArr(String[] array,   string contain)
		{
			for (int i = 0; i < array.Length; i++)
			{
				if (contain.Contains(array[i]))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Whole-string match only.
		/// </summary>
		static bool CheckEquals(String[] array, string contain)
		{
			for (int i = 0; i < array.Length; i++)
			{
				if (contain == array[i])
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Assigns an "adreno" renderer to a tier by searching its name for model numbers, lowest
		/// tier first, so the first tier with any match wins. Example: "adreno (tm) 640" matches no
		/// entry in the lower tiers, then matches "640" and becomes extreme. Names with no match
		/// return -1.
		/// </summary>
		static int CheckAdrenoList(String name)
		{


			String[] arr7 = new String[]{ "308", "305", "306", "304", "225", "302", "203", "220", "205"
											, "200" };
			String[] arrN4 = new String[]{"506",
						  "505",
						  "504",
						  "405",
						  "320",
						  "330"
			};
			String[] arrEightX0A = new String[]{"510",
							"509",
							"508",
							"420",
							"418"
			};
			String[] arrSevenX0 = new String[]{"613",
					   "612",
					   "611",
					   "610",

					   "512",
					   "430"
			};
			String[] arrEightEightX = new String[]{"850", "840",
					   "835",
					   "830",

					   "750",
					   "740",
					   "735",
					   "730",
					   "725",

					   "660",
					   "650",
					   "644",
					   "642",
					   "640",
					   "630",
					   "620",
					   "619",
					   "618",
					   "616",
					   "615",

					   "540",
					   "530"
			};
			if (CheckContainsFromArr(arr7, name))
			{
				return (int)GpuPerfo.minimum;
			}
			if (CheckContainsFromArr(arrN4, name))
			{
				return (int)GpuPerfo.mini;
			}
			if (CheckContainsFromArr(arrEightX0A, name))
			{
				return (int)GpuPerfo.medium;
			}
			if (CheckContainsFromArr(arrSevenX0, name))
			{
				return (int)GpuPerfo.maxi;
			}
			if (CheckContainsFromArr(arrEightEightX, name))
			{
				return (int)GpuPerfo.extreme;
			}
			return -1;
		}
		/// <summary>
		/// Assigns a GPU name to a tier. isEqual selects exact matching for names taken from the
		/// board tables, or substring matching for raw renderer strings. Tiers are tried from
		/// lowest to highest, so with substring matching a name containing an entry of a low tier
		/// stops there.
		/// </summary>
		static int CheckMaliList(String name, bool isEqual)
		{
			String[] extremeGpus = new String[]{"g715 m", // 9200
					 "g720", // 9300
					 "g925", // 9400
					 "g710 m", //9000

					 "g610 m", //8200

					 "g78 m",
					 "g77 m",
					 "g76 m",

					 "g710 mp10",
					 "g710 mp7",
					 "g710 mc10",

					 "g610 mp6",
					 "g610 mc6",

					 "g78 mp22",
					 "g78 mp20",
					 "g78 mp10",
					 "g78 mp24",
					 "g78 mp14",

					 "g77 mc9",
					 "g77 mc7",
					 "g77 mc5",

					 "g77 mp12",
					 "g77 mp8",
					 "g77 mp16",
					 "g77 mp5",
					 "g77 mp9",
					 "g77 mp7",
					 "g77 mp8",
					 "g77 mp11",

					 "g76 mp14",
					 "g76 3eemc4",
					 "g76 mp16",
					 "g76 mp12",
					 "g76 mp10",
					 "g76 mp5",
					 "g76 mp4",
					 "g72 mp18",
					 "g72 mp12",

					 "g71 mp20",
					 "g71 mp8",

					 "g68 mp4",

					 "g57 mc3",
					 "g57 mc4",
					 "g57 mc5",
					 "g57 mp5",
					 "g57 mp6",
					 "g57 mp4",
					 "g57 mp3",

					 "g52 mc2",
					 "g52 mp6",

					 "t880 mp12"

			};
			String[] maxGpus = new String[]{ "g72 mp3", "g52 mp2", "g57 mp3", "t760 mp8" };
			String[] mediumGpus = new String[]{"g68 mp2",
						  "g57 mp1",
						  "g52 mp1",

						  "t760 mp6",
						  "g51 mp4",
						  "t880 mp4",
						  "t860 mp4",
						  "t830 mp3"
			};
			String[] minGpus = new String[]{"g71 mp1",
					"g71 mp2",
					"t880 mp2",
					"t830 mp2",
					"t760 mp4",
					"t860 mp2",
					"t628 mp4",
					"t628 mp6",
					"t830 mp1"
			};
			String[] miniGpus = new String[]{

					"t760 mp2",
					"t720 mp3",
					"t720 mp4",
					"t624",
					"t624 mp3",
					"t720 mp2",
					"t720",
					"t720 mp1",
					"400 mp2",
					"450 mp4",
					"t604 mp4",
					"400 mp4",
					"400 mp",
					"400 mp1",
					"200"
			};

			Func<string[], string, bool> checkArrayMethod = null;
			if (isEqual)
				checkArrayMethod = CheckEquals;
			else
				checkArrayMethod = CheckContainsFromArr;
			// Example with substring matching: "mali t628 mp6" contains no entry of miniGpus but
			// contains "t628 mp6" in minGpus, so it returns mini, 1.
			if (checkArrayMethod.Invoke(miniGpus, name))
			{
				return (int)GpuPerfo.minimum;
			}
			if (checkArrayMethod.Invoke(minGpus, name))
			{
				return (int)GpuPerfo.mini;
			}
			if (checkArrayMethod.Invoke(mediumGpus, name))
			{
				return (int)GpuPerfo.medium;
			}
			if (checkArrayMethod.Invoke(maxGpus, name))
			{
				return (int)GpuPerfo.maxi;
			}
			if (checkArrayMethod.Invoke(extremeGpus, name))
			{
				return (int)GpuPerfo.extreme;
			}
			return -1;
		}
		/// <summary>
		/// Returns the GPU name of the first row whose key, with or without its spaces, occurs in
		/// the text; null when none does.
		/// </summary>
		static string GetGpuNameFromBoard(string[,] array, string contain)
		{
            for (int i = 0; i< array.GetLength(0); i++)
            {
				if(contain.Contains(array[i,0]) || contain.Contains(array[i, 0].Replace(" ","")))
                {
					return array[i, 1];
                }
            }
			return null;
		}
		/// <summary>
		/// Renderer strings that already include a core count ("mp") go straight to substring
		/// matching, with dashes turned into spaces. Otherwise the GPU is inferred from board,
		/// hardware and vendor: keywords pick one of the three board tables, the matching row
		/// yields a GPU name, and that name must equal a tier entry exactly.
		/// </summary>
		static int CheckMali(String vendor, String renderer)
		{
			if (renderer.Contains("mp")) //renderer maybe mali t628 mp4
			{
				// e.g. "mali-t628 mp6" becomes "mali t628 mp6".
				return CheckMaliList(renderer.Replace("-", " "), false);
			}

			String result = null;
			string mergeData = Android.OS.Build.Board.ToLower() + " " + Android.OS.Build.Hardware.ToLower() + " " + vendor;
			if (CheckStringMultiContains(mergeData, new string[] { "universal", "samsung", "exynos" }))
			{
				result = GetGpuNameFromBoard(GetExynosBoardList(), mergeData);
			}
			else if (CheckStringMultiContains(mergeData, new string[] { "mediatek", "dimensity", "helio", "unknown" }))
			{
				result = GetGpuNameFromBoard(GetMediatekBoardList(), mergeData);
			}
			else if (CheckStringMultiContains(mergeData, new string[] { "hisilicon", "kirin" }))
			{
				result = GetGpuNameFromBoard(GetHiSiliconKirinBoardList(), mergeData);
			}

			if (result == null)
				return -1;

			return CheckMaliList(result, true);
		}


		/// <summary>
		/// True when contain includes any of the values.
		/// </summary>
		static bool CheckStringMultiContains(string contain,  params string[] values)
		{
            for (int i = 0; i< values.Length; i++)
            {
				if (contain.Contains(values[i]))
				{
					return true;
				}
            }
			return false;
        }
		/// <summary>
		/// Picks a GPU tier and applies its size limits. Detection runs only while the flag key is
		/// unset; the flag is written first and the profile stored afterwards, so if detection
		/// throws in between, the next launch reads the profile with GetIntData's default of 0, the
		/// lowest tier. Later launches reuse the stored profile. The GL strings need a current GL
		/// context.
		/// </summary>
		public static void CheckGpuPerformance()
		{
			try
			{
				if (!GetBoolData(chkGpuPrflKey))
				{
					SetBoolData(chkGpuPrflKey, true);

					String vendor = Android.Opengl.GLES20.GlGetString(Android.Opengl.GLES20.GlVendor).ToLower();
					String renderer = Android.Opengl.GLES20.GlGetString(Android.Opengl.GLES20.GlRenderer).ToLower();

					var infos = Android.OS.Build.Board.ToLower() + " - " + Android.OS.Build.Hardware.ToLower() + " - " + vendor + " - " + renderer;
					SetStringData(rendererInfoKey, infos);

					// Only "mali" and "adreno" renderers are classified; any other renderer keeps
					// -1.
					if (renderer.Contains("mali"))
					{
						GpuProfile = CheckMali(vendor, renderer);

					}
					else if (renderer.Contains("adreno"))
					{
						System.Diagnostics.Debug.WriteLine("2115 ->GpuName = " + renderer + "\n");
						GpuProfile = CheckAdrenoList(renderer);
					}

					SetIntData(gpuPrflKey, GpuProfile);

				}
				else
				{
					GpuProfile = GetIntData(gpuPrflKey);
				}

				// Profiles 0 to 4 set rising limits, and profile 4 asks the GPU for its texture
				// limit. Any other value keeps the defaults: MaxImageSize 2710, MaxPatchBlurSize
				// 50, PaintViewMaxSize 1000.
				switch (GpuProfile)
				{
					case 0: MaxImageSize = 1920; MaxPatchBlurSize = 50; PaintViewMaxSize = 750f; break;
					case 1: MaxImageSize = 2320; MaxPatchBlurSize = 60; PaintViewMaxSize = 850f; break;
					case 2: MaxImageSize = 2710; MaxPatchBlurSize = 70; PaintViewMaxSize = 1000f; break;
					case 3: MaxImageSize = 3264; MaxPatchBlurSize = 100; PaintViewMaxSize = 1250f; break;
					case 4: MaxImageSize = PlatformSpec.CheckGpuMaxTextureSize(); MaxPatchBlurSize = 150; PaintViewMaxSize = 1500; break;//https://developer.android.com/reference/android/opengl/GLES20
				};
			}
			catch
			{
			}
		}

        /// <summary>
        /// Turns an activity result into a texture and raises ImageSelected. Camera results are
        /// read from the target saved by LoadImageFromCamera and announced to the media scanner;
        /// gallery results use data.Data; open-with results take the first ClipData item.
        /// ImageDecoder is used from API 28, or 29 for the camera, and BitmapFactory before.
        /// Results other than Ok or Canceled raise nothing.
        /// </summary>
        public static void FinishedPickingImage(int requestCode, Result resultCode, Intent data)
        {
            Texture2D text2d = null;
            bool isOpenWith = false;
            if (resultCode == Result.Ok)
            {
                Android.Graphics.Bitmap bitmap = null;
                if (requestCode == PlatformSpec.REQUEST_CAMERA)
                {
                    string str = "";
                    if ((int)Android.OS.Build.VERSION.SdkInt >= 29)
                    {
                        bitmap = BitmapFromUri_Android9(ChoosenUri, PlatformSpec.MaxImageSize, PlatformSpec.MaxImageSize);
                        str = ChoosenUri.Path;
                    }
                    else
                    {
                        str = ChoosenImage.AbsolutePath;
                        bitmap = PlatformSpec.BitmapFromFile(str, PlatformSpec.MaxImageSize, PlatformSpec.MaxImageSize);
                    }
                    // Makes the new photo visible to gallery apps.
                    Android.Media.MediaScannerConnection.ScanFile(Android.App.Application.Context, new string[] { str }, null, null);
                }
                else if (requestCode == SELECT_FILE)
                {
                    if ((int)Android.OS.Build.VERSION.SdkInt >= 28)
                    {
                        bitmap = BitmapFromUri_Android9(data.Data, MaxImageSize, MaxImageSize);
                    }
                    else
                    {
                        bitmap = BitmapFromUri(data.Data, MaxImageSize, MaxImageSize);
                    }
                }
                else if (requestCode == PlatformSpec.REQUEST_OpenWith)
                {
                    isOpenWith = true;
                    var uri = data.ClipData.GetItemAt(0).Uri;
                    if ((int)Android.OS.Build.VERSION.SdkInt >= 28)
                    {
                        bitmap = BitmapFromUri_Android9(uri, PlatformSpec.MaxImageSize, PlatformSpec.MaxImageSize);
                    }
                    else
                    {
                        bitmap = BitmapFromUri(uri, PlatformSpec.MaxImageSize, PlatformSpec.MaxImageSize);
                    }
                }
                if (bitmap == null)
                {
                    if (ImageSelected != null)
                    {
                        ImageSelected(null, new ImageSelectedEventArgs { Text2d = null, IsOpenWith = isOpenWith});
                    }
                    return;
                }
                else
                {
                    // Bitmaps in another pixel format are copied to ARGB8888 because LoadTexture
                    // copies 4 bytes per pixel; LoadTexture then owns whichever bitmap it
                    // receives, and the original is recycled here.
                    if (bitmap.GetConfig() != Android.Graphics.Bitmap.Config.Argb8888)
                    {
                        var new_bmp = bitmap.Copy(Android.Graphics.Bitmap.Config.Argb8888, false);
                        PlatformSpec.LoadTexture(out text2d, new_bmp);
                        bitmap.Recycle();
                        bitmap.Dispose();
                        bitmap = null;
                    }
                    else
                        PlatformSpec.LoadTexture(out text2d, bitmap);

                    if (ImageSelected != null)
                    {
                        ImageSelected(null, new ImageSelectedEventArgs { Text2d = text2d, IsOpenWith = isOpenWith});
                    }
                }

            }
            else if (resultCode == Result.Canceled)
            {
                if (ImageSelected != null)
                {
                    ImageSelected(null, new ImageSelectedEventArgs { Text2d = null });
                }
            }
        }
        /// <summary>
        /// Same conversion for a URI delivered directly rather than through an activity result;
        /// IsOpenWith is not set.
        /// </summary>
        public static void FinishedPickingImage(Android.Net.Uri uri)
        {
            Texture2D text2d = null;
            Android.Graphics.Bitmap bitmap = null;
            if ((int)Android.OS.Build.VERSION.SdkInt >= 28)
            {
                bitmap = BitmapFromUri_Android9(uri, PlatformSpec.MaxImageSize, PlatformSpec.MaxImageSize);
            }
            else
            {
                bitmap = BitmapFromUri(uri, PlatformSpec.MaxImageSize, PlatformSpec.MaxImageSize);
            }
            if (bitmap == null)
            {
                if (ImageSelected != null)
                {
                    ImageSelected(null, new ImageSelectedEventArgs { Text2d = null });
                }
                return;
            }
            else
            {
                if (bitmap.GetConfig() != Android.Graphics.Bitmap.Config.Argb8888)
                {
                    var new_bmp = bitmap.Copy(Android.Graphics.Bitmap.Config.Argb8888, false);
                    PlatformSpec.LoadTexture(out text2d, new_bmp);
                    bitmap.Recycle();
                    bitmap.Dispose();
                    bitmap = null;
                }
                else
                    PlatformSpec.LoadTexture(out text2d, bitmap);


                if (ImageSelected != null)
                {
                    ImageSelected(null, new ImageSelectedEventArgs { Text2d = text2d });
                }


            }
        }


        /// <summary>
        /// Below API 29 the camera flow also needs storage permission, because the photo is written
        /// to a public file.
        /// </summary>
        private static bool IsCameraPermissionOK
        {
            get
            {
                if ((int)Android.OS.Build.VERSION.SdkInt < 29)
                    return CheckSelfPermission(PermissionWriteExternalStorage) == Permission.Granted && CheckSelfPermission(PermissionCamera) == Permission.Granted;
                else
                    return CheckSelfPermission(PermissionCamera) == Permission.Granted;
            }
        }

        /// <summary>
        /// Checks whichever storage permission PermissionWriteExternalStorage names for this API
        /// level.
        /// </summary>
        private static bool IsStoragePermissionOK  => CheckSelfPermission(PermissionWriteExternalStorage) == Permission.Granted;

        /// <summary>
        /// Dialog theme for the AlertDialogs in this class; below API 22 a fixed numeric theme id
        /// is used.
        /// </summary>
        static int AlertDialogStyle
		{
			get
			{
				if ((int)Android.OS.Build.VERSION.SdkInt < 22)
					return 4;
				else
                    return global::Android.Resource.Style.ThemeDeviceDefaultDialogAlert;
            }
		}

		/// <summary>
		/// Requests the permissions the camera flow lacks. If Android offers a rationale, the
		/// asked-before flags are recorded and the OK button of an explanatory dialog triggers the
		/// request. Otherwise only permissions never asked for are requested; when every one was
		/// asked before, a dialog offers the settings page or cancel, and both choices raise
		/// ImageSelected with a null texture.
		/// </summary>
		static void RequestCameraPermission()
		{
			if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
			{
				bool writePermissionFailed = false;
				bool cameraPermissionFailed = false;

				List<string> requiredPermissions = new List<string>();

				bool isAndroid_10_till = (int)Android.OS.Build.VERSION.SdkInt < 29;
				if (isAndroid_10_till && CheckSelfPermission(PermissionWriteExternalStorage) != Permission.Granted)
				{
					writePermissionFailed = true;
					requiredPermissions.Add(PermissionWriteExternalStorage);
				}

				if (CheckSelfPermission(PermissionCamera) != Permission.Granted)
				{
					cameraPermissionFailed = true;
					requiredPermissions.Add(PermissionCamera);
				}

				if (cameraPermissionFailed || writePermissionFailed)
				{
					string message = "";
					if (cameraPermissionFailed && writePermissionFailed)
						message = GetString_PermissionRequiredExternalStorageAndCamera;
					else if (cameraPermissionFailed)
						message = Strings.GetString("PermissionRequiredCamera");
					else
						message = GetString_PermissionRequiredExternalStorage;

					if ((isAndroid_10_till && ShouldShowRequestPermissionRationale(PermissionWriteExternalStorage))
					|| ShouldShowRequestPermissionRationale(PermissionCamera))
					{
						{
							// Provide an additional rationale to the user if the permission was not granted
							// and the user would benefit from additional context for the use of the permission.

							// Once we have asked for permission, it is a judgment call as to when to ask again. For this app
							// we will ask only the first time a permission is refused, ie, if in Settings the user has not deliberately
							// denied permission we will assume they were not paying attention and will not bother them again. If they want
							// to give permission later, they can try again here in this app.
							// Another approach often used is to have a settings option that allows the user to reset things such as this
							// to ask permissions (and what ads they don't want to see anymore).




							SetBoolData("IsAskedForPermissionBefore" + CAMERA_PERMISSION, true);
							if (isAndroid_10_till)
							{
								SetBoolData("IsAskedForPermissionBefore" + PHOTOLIB_PERMISSION, true);
							}


							new AlertDialog.Builder(MainActivity, AlertDialogStyle)
							.SetPositiveButton("OK", (sender, args) =>
							{
								ActivityCompat.RequestPermissions(MainActivity, requiredPermissions.ToArray(), CAMERA_PERMISSION);
							})
							.SetMessage(Strings.GetString("PermissionToProceed"))
							.SetTitle(Strings.GetString("PermissionRequired"))
							.SetCancelable(false)
							.Show();
						}
					}
					else
					{
						// Rebuilt from the asked-before flags, not from the failed checks above.
						requiredPermissions.Clear();

						bool shouldRequest = false;
						if (GetBoolData("IsAskedForPermissionBefore" + CAMERA_PERMISSION) == false)
						{
							shouldRequest = true;
							requiredPermissions.Add(PermissionCamera);
						}


						if (isAndroid_10_till && GetBoolData("IsAskedForPermissionBefore" + PHOTOLIB_PERMISSION) == false)
						{
							shouldRequest = true;
							requiredPermissions.Add(PermissionWriteExternalStorage);
						}
						// We've asked for permission before and user has indicated they do not
						// want to be prompted again.
						if (shouldRequest)
							ActivityCompat.RequestPermissions(MainActivity, requiredPermissions.ToArray(), CAMERA_PERMISSION);
						else
							new AlertDialog.Builder(MainActivity, AlertDialogStyle)
            .SetPositiveButton(Strings.GetString("GotoSettings"), (sender, args) =>
            {
                GotoAppPermissionPage();
                if (ImageSelected != null)
                {
                    ImageSelected(null, new ImageSelectedEventArgs { Text2d = null });
                }
            })
    .SetNegativeButton(Strings.GetString("Cancel"), (sender, args) =>
    {
        if (ImageSelected != null)
        {
            ImageSelected(null, new ImageSelectedEventArgs { Text2d = null });
        }
        PlatformSpec.ShowMessageDialog(Strings.GetString("PermissionRequired"), message + "\n" + Strings.GetString("PermissionToProceed") + "\n" + Strings.GetString("Permissions"), 5);
    })
    .SetTitle(Strings.GetString("PermissionRequired"))
    .SetMessage(message)
    .SetCancelable(false)
    .Show();
					}
				}
			}
		}
		/// <summary>
		/// Storage counterpart of RequestCameraPermission. resultCode is passed on as the request
		/// code: PHOTOLIB_PERMISSION from the gallery flow, SAVE_PERMISSION from Save. When the
		/// user was already asked and no rationale is offered, API 33+ falls back to the gallery
		/// picker instead of the settings dialog.
		/// </summary>
		static void SaveToStoragePermission(int resultCode)
		{
			if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
			{
				// We don't ever expect to get to the second return, as the we only registered for CameraAccess on
				// startup. However if for some reason that failed, if we do get there the failure is reported back
				// on callback.
				// In addition we also handle the gracefully and separately since can often be caused by a external
				// storage access issue rather than camera access.	

				var requiredPermissions = new string[] { PermissionWriteExternalStorage };

				if (ShouldShowRequestPermissionRationale(PermissionWriteExternalStorage))
				{

					SetBoolData("IsAskedForPermissionBefore" + PHOTOLIB_PERMISSION, true);

					new AlertDialog.Builder(MainActivity, AlertDialogStyle)
					.SetPositiveButton("OK", (sender, args) =>
					{
						ActivityCompat.RequestPermissions(MainActivity, requiredPermissions, resultCode);
					})
					.SetTitle(Strings.GetString("PermissionRequired"))
					.SetMessage(Strings.GetString("PermissionToProceed"))
					.SetCancelable(false)
					.Show();
				}
				else
				{
					// We've asked for permission before and user has indicated they do not
					// want to be prompted again.
					if (GetBoolData("IsAskedForPermissionBefore" + PHOTOLIB_PERMISSION) == false)
						ActivityCompat.RequestPermissions(MainActivity, requiredPermissions, resultCode);
					else 
					if ((int)Android.OS.Build.VERSION.SdkInt >= 33)
					{
						MainActivity.PickImageFromGallery();
					}
					else
					new AlertDialog.Builder(MainActivity, AlertDialogStyle)
			    .SetPositiveButton(Strings.GetString("GotoSettings"), (sender, args) =>
			    {
				    GotoAppPermissionPage();
				    if (ImageSelected != null)
				    {
					    ImageSelected(null, new ImageSelectedEventArgs { Text2d = null });
				    }
			    })
			    .SetNegativeButton(Strings.GetString("Cancel"), (sender, args) =>
			    {
				    if (ImageSelected != null)
				    {
					    ImageSelected(null, new ImageSelectedEventArgs { Text2d = null });
				    }
				    PlatformSpec.ShowMessageDialog(Strings.GetString("PermissionRequired"), GetString_PermissionRequiredExternalStorage + "\n" + Strings.GetString("PermissionToProceed") + "\n" + Strings.GetString("Permissions"), 5);
			    })
			    .SetTitle(Strings.GetString("PermissionRequired"))
			    .SetMessage(GetString_PermissionRequiredExternalStorage)
			    .SetCancelable(false)
			    .Show();
				}
			}
		}

		/// <summary>
		/// Thin wrappers so the rest of the class passes only the permission name.
		/// </summary>
		static bool ShouldShowRequestPermissionRationale(string permissionCode)
		{
			return ActivityCompat.ShouldShowRequestPermissionRationale(MainActivity, permissionCode);
		}

		static Permission CheckSelfPermission(string permissionCode)
		{
			return ContextCompat.CheckSelfPermission(MainActivity, permissionCode);
		}

		/// <summary>
		/// Copies the bitmap's ARGB pixels into a new render target through a direct buffer.
		/// Ownership of the bitmap ends here: when LoaddedEffects.IsPlatformLoadImageStarted is set
		/// it goes to StartNewBackup, which writes it as the new session backup and recycles it
		/// later; otherwise it is recycled at once.
		/// </summary>
		static void LoadTexture(out Texture2D text2d, Android.Graphics.Bitmap bitmap)
		{
			int w = bitmap.Width;
			int h = bitmap.Height;
			int ss = w * h * 4;
			Java.Nio.ByteBuffer byteBuffer = Java.Nio.ByteBuffer.AllocateDirect(ss);
			bitmap.CopyPixelsToBuffer(byteBuffer);
			byteBuffer.Rewind();
			byteBuffer.Position(0);
			var byteData = byteBuffer.GetDirectBufferAddress();
			text2d = XnaHelper.CreateRenderTarget(LoaddedEffects.GraphicsDevice, w, h, RenderTargetUsage.DiscardContents);
			text2d.SetDataUnmanaged(new Rectangle(0, 0, w, h), byteData, 0, ss);

			if (LoaddedEffects.IsPlatformLoadImageStarted)
			{
				StartNewBackup(bitmap);
			}
			else
			{
				bitmap.Recycle();
				bitmap.Dispose();
				bitmap = null;
			}

			// Disposed only after SetDataUnmanaged has copied the pixels from its address.
			byteBuffer.Dispose();
        }

        /// <summary>
        /// Frees a direct buffer's native memory at once by calling its cleaner through reflection;
        /// null and heap buffers are ignored, and any reflection failure leaves the buffer to the
        /// garbage collector.
        /// </summary>
        public static void DestroyDirectByteBuffer(ByteBuffer buffer)
		{
			if (buffer == null || !buffer.IsDirect)
			{
				return;
			}
			try
			{
                Java.Lang.Class cls = buffer.Class;
				Java.Lang.Reflect.Method cleanerMethod = cls.GetMethod("cleaner");
				cleanerMethod.Accessible = true;
				Java.Lang.Object cleanerObject = cleanerMethod.Invoke(buffer);
				if (cleanerObject != null)
				{
					Java.Lang.Reflect.Method cleanMethod = cleanerObject.Class.GetMethod("clean");
					cleanMethod.Accessible = true;
					cleanMethod.Invoke(cleanerObject);
				}
			}
			catch 
			{
			}
		}

		/// <summary>
		/// Treats a missing public Pictures/AppName folder as a first install; the camera and save
		/// paths below API 29 create that folder, and any error also counts as a first install.
		/// </summary>
		public static bool IsAppFirstTimeInstall
        {
            get
			{
				try
				{
					var file = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), AppName);
					if (file.Exists())
						return false;
					else
						return true;
				}
				catch
				{
					return true;
				}
            }
		}
        #region Save

        /// <summary>
        /// Writes LoaddedEffects.Text2DResult as a quality-100 JPEG into Pictures/AppName. The two
        /// nested ifs combine, so permission checks apply only from API 23 to 28; from API 29
        /// MediaStore needs none. On success a message is shown and ImageSaved raised, on failure
        /// the exception message is shown, and the location is kept for Share.
        /// </summary>
        public static bool Save(bool checkPermissions = true)
		{
			if ((int)Android.OS.Build.VERSION.SdkInt < 29)
				if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
			{
				bool permissionFailed = (IsStoragePermissionOK == false);
				if (checkPermissions && permissionFailed)
				{
					SaveToStoragePermission(SAVE_PERMISSION);
					return false;
				}

				if (permissionFailed)
				{
					// Another permissions scenario. This time the first return is
					// used, and needs to be controlling because it launches an action.
					// The second return indicates that we had an existing permission when
					// the app was started, but the user revoked it from the Settings app.

					if (GetBoolData("IsAskedForPermissionBefore" + PHOTOLIB_PERMISSION) == true && !ShouldShowRequestPermissionRationale(PermissionWriteExternalStorage))
					{
						// We've asked for permission before and user has indicated they do not
						// want to be prompted again.

						PlatformSpec.ShowMessageDialog(Strings.GetString("PermissionRequired"), GetString_PermissionRequiredExternalStorage + "\n" + Strings.GetString("PermissionToProceed") + "\n" + Strings.GetString("Permissions"), 5);

					}
					else
					{
						// Once we have asked for permission, it is a judgment call as to when to ask again. For this app
						// we will ask only the first time a permission is refused, ie, if in Settings the user has not deliberately
						// denied permission we will assume they were not paying attention and will not bother them again. If they want
						// to give permission later, they can try again here in this app.
						// Another approach often used is to have a settings option that allows the user to reset things such as this
						// to ask permissions (and what ads they don't want to see anymore).

						PlatformSpec.ShowMessageDialog(Strings.GetString("PermissionRequired"), GetString_PermissionRequiredExternalStorage + "\n" + Strings.GetString("PermissionToProceed"), 2);
					}

					return false;
				}
			}
			bool result = true;
            var text2d = LoaddedEffects.Text2DResult;
            var width = text2d.Width;
            var height = text2d.Height;

            var byteBuffer = ByteBuffer.AllocateDirect(width * height * 4);
            var data = byteBuffer.GetDirectBufferAddress();
            text2d.GetDataUnmanaged(new Rectangle(0, 0, width, height), data);

            var bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            bitmap.CopyPixelsFromBuffer(byteBuffer);

            try
			{
				string saveResultPath = "";

				// From API 29 a MediaStore row is inserted and the JPEG is streamed into it; older
				// versions write a file into the public folder.
				if ((int)Android.OS.Build.VERSION.SdkInt >= 29)
				{
					var resolver = Android.App.Application.Context.ContentResolver;
					var contentValues = new Android.Content.ContentValues();
					contentValues.Put(Android.Provider.MediaStore.Images.Media.InterfaceConsts.DisplayName, AppName + "_" + Guid.NewGuid().ToString());
					contentValues.Put(Android.Provider.MediaStore.Images.Media.InterfaceConsts.MimeType, "image/jpeg");
					contentValues.Put(Android.Provider.MediaStore.Images.Media.InterfaceConsts.RelativePath, Android.OS.Environment.DirectoryPictures + "/" + AppName);

					var uri = resolver.Insert(Android.Provider.MediaStore.Images.Media.ExternalContentUri, contentValues);
					var os = resolver.OpenOutputStream(uri);
					bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, os);
					os.Flush();
					os.Close();
					LastSavedFileUri = uri;
					saveResultPath = uri.Path;
				}
				else
				{
					var dir = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), AppName);
					if (!dir.Exists())
						dir.Mkdirs();
					LastSavedFile = new Java.IO.File(dir, AppName + "_" + Guid.NewGuid().ToString() + ".jpg");
					saveResultPath = LastSavedFile.AbsolutePath;

					using (var stream = new System.IO.FileStream(saveResultPath, System.IO.FileMode.Create))
					{
						bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
					}
				}

				// The scan makes the image appear in gallery apps on both paths.
				MediaScannerConnection.ScanFile(Android.App.Application.Context, new string[] { saveResultPath }, null, null);
			}
			catch (Exception exp)
			{
				result = false;
				PlatformSpec.ShowMessageDialog(Strings.GetString("SaveFailedMessage"), exp.Message, 4);
			}
			if (result)
			{
				PlatformSpec.ShowMessageDialog("", Strings.GetString("SaveSuccessfulMessage"), 2);
				if (ImageSaved != null)
					ImageSaved(null, new PathEventArgs { Path = SaveFolder });
			}
			byteBuffer.Dispose();
			byteBuffer = null;
			bitmap.Recycle();
			bitmap.Dispose();
			bitmap = null;
			return false;
		}
		#endregion

		/// <summary>
		/// Shares the last saved image through a chooser: a saved file is wrapped by
		/// GetUriFromFile, a MediaStore URI is used as is. GrantReadUriPermission lets the
		/// receiving app read it, and from API 24 this app's own component is left out of the
		/// chooser.
		/// </summary>
		public static void Share()
        {
			Intent sharingIntent = new Intent(Intent.ActionSend);
			sharingIntent.SetType("image/jpeg");
			sharingIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
			if (LastSavedFile == null)
				sharingIntent.PutExtra(Intent.ExtraStream, LastSavedFileUri);
			else
				sharingIntent.PutExtra(Intent.ExtraStream, GetUriFromFile(LastSavedFile));
			Intent chooserIntent = Intent.CreateChooser(sharingIntent, "Share Image");
			if ((int)Android.OS.Build.VERSION.SdkInt >= 24)
			{
				var componentName = MainActivity.ComponentName;
				if (componentName != null)
				{
					chooserIntent.PutExtra("android.intent.extra.EXCLUDE_COMPONENTS", new Android.OS.IParcelable[] { componentName });
				}
			}
			MainActivity.StartActivity(chooserIntent);
		}

		/// <summary>
		/// Returning true asks ImageDecoder to deliver the partly decoded image instead of throwing
		/// on truncated or damaged data.
		/// </summary>
		private class PartialImageListener : Java.Lang.Object, ImageDecoder.IOnPartialImageListener
		{
			public bool OnPartialImage(ImageDecoder.DecodeException exception)
			{
				return true;
			}
		}

		/// <summary>
		/// Runs once the image header is known and sets the decoder's target before pixels are
		/// decoded. It asks for a mutable bitmap, converts other colour spaces to sRGB and applies
		/// BitmapFromUri's sizing rules: shrink so the longer side meets the limit, or enlarge
		/// images under MinSize on both sides. Example: 4000×3000 with limit 2710 decodes to
		/// 2710×2032. Each decode gets a new listener, so MaxWidth changes do not carry over.
		/// </summary>
		private class OnHeaderDecodedListener : Java.Lang.Object, ImageDecoder.IOnHeaderDecodedListener
		{
			int MaxWidth;
			int MaxHeight;

			public OnHeaderDecodedListener(int maxWidth, int maxHeight)
			{
				MaxWidth = maxWidth;
				MaxHeight = maxHeight;
			}

			public void OnHeaderDecoded(ImageDecoder decoder, ImageDecoder.ImageInfo info, ImageDecoder.Source source)
			{
				decoder.OnPartialImageListener = new PartialImageListener();
				decoder.MutableRequired = true;
				var srgb = ColorSpace.Get(ColorSpace.Named.Srgb);
				if (info.ColorSpace != srgb)
				{
					decoder.SetTargetColorSpace(srgb);
				}

				int width = info.Size.Width;
				int height = info.Size.Height;
				int newWidth = width;
				int newHeight = height;
				bool isResize = false;
				if (width > MaxWidth || height > MaxHeight)
				{
					isResize = true;
				}
				else if (width < PlatformSpec.MinSize && height < PlatformSpec.MinSize)
				{
					isResize = true;
					MaxWidth = PlatformSpec.MinSize;
					MaxHeight = PlatformSpec.MinSize;
				}

				if (isResize)
				{
					if (width > height)
					{
						float ratio = (float)width / (float)height;
						newWidth = MaxWidth;
						newHeight = (int)(newWidth / ratio);
					}
					else
					{
						float ratio = (float)height / (float)width;
						newHeight = MaxHeight;
						newWidth = (int)(newHeight / ratio);
					}
					decoder.SetTargetSize(newWidth, newHeight);
				}
			}
		}
	}
	/// <summary>
	/// Orders strings so that digit runs compare by numeric value: "img2" sorts before "img10"
	/// because 2 − 10 is negative, where plain string order would put "img10" first. Text runs use
	/// culture-aware string.Compare, and when all shared parts are equal, the string with fewer
	/// parts comes first.
	/// </summary>
	class NaturalComparer : Java.Lang.Object, IComparer<string>
	{
		public int Compare(string s1, string s2)
		{
			const string Pattern = @"(\d+)|(\D+)";
			// Splits each string into alternating digit and non-digit runs.
			var rx = new Regex(Pattern);


			var stringParts1 = rx.Matches(s1);
			var stringParts2 = rx.Matches(s2);

			var count1 = stringParts1.Count;
			var count2 = stringParts2.Count;

			for (var i = 0; i < count1 && i < count2; ++i)
			{
				// A run too long for int fails TryParse and is compared as text instead.
				if (int.TryParse(stringParts1[i].Value, out int num1)
							&& int.TryParse(stringParts2[i].Value, out var num2))
				{
					// Both strings are numbers
					if (num1 != num2)
						return num1 - num2;
				}
				else
				{
					// At least one of the strings is text
					var cmp = string.Compare(stringParts1[i].Value, stringParts2[i].Value);
					if (cmp != 0)
						return cmp;
				}
			}
			return count1 - count2;
		}
	}

	/// <summary>
	/// Tier order matches the profile numbers 0 to 4 that CheckGpuPerformance switches on.
	/// </summary>
	enum GpuPerfo
	{
		minimum,
		mini,
		medium,
		maxi,
		extreme
	}


}
