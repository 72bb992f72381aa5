/*
 * Supplies the Android side of the app's generic service: version lookup, connectivity check,
 * rating prompt, feed parsing, analytics, sharing, interstitial ads, the local SQLite connection
 * and culture selection. getTracker lazily creates one static Google Analytics tracker, and the
 * string ReportException, ReportPageLoadGA and the unhandled-exception handler that InitializeGA
 * attaches all use it. The Exception overload also sends a HockeyApp event when the app info names
 * a crash tracker, and then passes the text to the string overload. GetCurrentCultureInfo turns
 * the Android default locale into a .NET culture through explicit mappings, then a language-only
 * fallback, then English.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.Gms.Analytics;
using Android.Gms.Ads;

using Android.Net;

using RadioApp.Forms.Portable;
using RadioWebApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System.Threading.Tasks;
using System.Threading;
using System.Globalization;
using Java.Util;

namespace AndroidSharedRadioLibrary {
    public class GenericService_Android : IGenericService {

        /// <summary>
        /// Static so every instance and the static exception handler share it; it is null until
        /// getTracker first runs.
        /// </summary>
        static Tracker tracker;
        /// <summary>
        /// Replaced by each ShowInterstialAd call that passes its checks.
        /// </summary>
        InterstitialAd interstitial;

        public GenericService_Android() {

        }

        /// <summary>
        /// Creates the folder under the documents directory when missing and returns its full path.
        /// </summary>
        private string GetPersonalFolder(string dirName) {

            string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            string localDir = System.IO.Path.Combine(documentsPath, dirName);

            if (!Directory.Exists(localDir)) {
                Directory.CreateDirectory(localDir);
            }
            return localDir;
        }

        public string GetCurrentAppVersion() {

            // Gives the version name of the running package from its manifest.
            return Xamarin.Forms.Forms.Context.PackageManager.GetPackageInfo(Xamarin.Forms.Forms.Context.PackageName, 0).VersionName;
        }

        public void InitializeGA() {
            // Called here so the tracker exists before any exception or screen is reported.
            getTracker();
            // Registered once, however often InitializeGA runs.
            AppDomain.CurrentDomain.UnhandledException -= HandleExceptions;
            AppDomain.CurrentDomain.UnhandledException += HandleExceptions;
        }

        public bool IsNetworkAvailable() {
            ConnectivityManager cm = (ConnectivityManager)Xamarin.Forms.Forms.Context.GetSystemService(Android.Content.Context.ConnectivityService);
            // Both checks matter: with no active network the info is null, and an active network
            // may still be connecting.
            return cm.ActiveNetworkInfo != null && cm.ActiveNetworkInfo.IsConnected;
        }

        public void OpenRatingPage() {

            // Casts the Forms context to an Activity, so it must be called while that context is
            // an Activity.
            AuditApp.Android.AndroidPlaystoreAudit.Instance.ShowPrompt((Android.App.Activity)Xamarin.Forms.Forms.Context);
        }

        public async Task<MediaItem[]> ParseRSS(System.Uri url,MediaItem root,FeedSource feed) {

            return await QFFeedParser.Shared.FeedParser.ParseItems(url, root, feed);
        }

        #region Analytics

        /// <summary>
        /// Sends one analytics exception hit with the given text as its description and the fatal
        /// flag.
        /// </summary>
        public void ReportException(string ex, bool fatal = false) {

            var gaTracker = getTracker();
            if (gaTracker != null) {

                gaTracker.Send(new Android.Gms.Analytics.HitBuilders.ExceptionBuilder()
                    .SetDescription(ex)
                    .SetFatal(fatal)
                    .Build());


            }
        }

        /// <summary>
        /// The HockeyApp event is named after the exception type and carries its type, message,
        /// stack and inner exception text. Any exception raised while reporting is swallowed, so a
        /// null argument or an analytics failure never escapes to the caller.
        /// </summary>
        public void ReportException(Exception ex, bool fatal = false) {
            try {
                if (!string.IsNullOrEmpty(RadioApp.Forms.Portable.RadioApp.CurrentAppInfo.CrashTracker)) {
                    var eventName = ex.GetType().FullName;
                    var properties = new Dictionary<string, string>();
                    properties.Add("Type", ex.GetType().FullName);
                    properties.Add("Message", ex.Message);
                    properties.Add("Stack", ex.StackTrace);
                    properties.Add("Inner", ex.InnerException != null ? ex.InnerException.ToString() : "");
                    HockeyApp.Android.Metrics.MetricsManager.TrackEvent(eventName, properties);
                }
                ReportException(ex.ToString(), fatal);
            } catch (Exception) {

            }
        }

        /// <summary>
        /// The screen name is set on the shared tracker first, so the screen view hit sent next
        /// carries it.
        /// </summary>
        public void ReportPageLoadGA(string pagenName) {
            if (!string.IsNullOrEmpty(RadioApp.Forms.Portable.RadioApp.CurrentAppInfo.CrashTracker)) {
                HockeyApp.Android.Metrics.MetricsManager.TrackEvent(pagenName);
            }
            var gaTracker = getTracker();

            if (gaTracker != null) {

                gaTracker.SetScreenName(pagenName);
                gaTracker.Send(new Android.Gms.Analytics.HitBuilders.ScreenViewBuilder().Build());
            }
        }

        #endregion

        #region Sharing

        public async Task ShareLink(string url, string message = null, string title = null) {

            // The System.Uri constructor throws for a malformed url, so nothing is shared in that
            // case.
            var ourl = new System.Uri(url).AbsoluteUri;

            var options = new Plugin.Share.Abstractions.ShareOptions();
            options.ChooserTitle = title;
            var shareMessage = new Plugin.Share.Abstractions.ShareMessage() {
                Text = message,
                Title = title,
                Url = url
            };
            await Plugin.Share.CrossShare.Current.Share(shareMessage, options);

        }

        #endregion

        /// <summary>
        /// Runs only when an interstitial unit id is set and the current shopping model shows ads.
        /// The ad is only requested here; AndroidAdListener shows it once it loads, so the call
        /// returns before any ad appears.
        /// </summary>
        public void ShowInterstialAd() {

            if (!String.IsNullOrEmpty(RadioApp.Forms.Portable.RadioApp.CurrentAppInfo.InterstialAdUnitId) && RadioApp.Forms.Portable.RadioApp.CurrentAppInfo.CurrentShoppingModel.ShowAds) {

                interstitial = new InterstitialAd(Xamarin.Forms.Forms.Context);
                interstitial.AdUnitId = RadioApp.Forms.Portable.RadioApp.CurrentAppInfo.InterstialAdUnitId;
                AdRequest adRequest = new AdRequest.Builder().Build();
                interstitial.LoadAd(adRequest);
                interstitial.AdListener = new AndroidAdListener(interstitial);
            }
        }

        /// <summary>
        /// Builds the tracker once, using the tracking id from the current app info, with verbose
        /// logging and automatic exception reporting. Later calls return that same instance even if
        /// the app info changes.
        /// </summary>
        public static Tracker getTracker() {

            if (tracker == null) {
                GoogleAnalytics ga = GoogleAnalytics.GetInstance(Xamarin.Forms.Forms.Context);
                ga.Logger.LogLevel = Android.Gms.Analytics.LogLevel.Verbose;
                tracker = ga.NewTracker(RadioApp.Forms.Portable.RadioApp.CurrentAppInfo.GATrackingId);
                tracker.EnableExceptionReporting(true);
            }
            return tracker;
        }
        /// <summary>
        /// Reports the unhandled exception as fatal through the app's generic service, then throws
        /// the exception object again.
        /// </summary>
        static void HandleExceptions(object sender, UnhandledExceptionEventArgs e) {

            var tracker = getTracker();
            if (tracker != null) {

                RadioApp.Forms.Portable.RadioApp.GenericService.ReportException(e.ExceptionObject as Exception, true);

            }
            throw e.ExceptionObject as Exception;
        }

        #region Database
        /// <summary>
        /// Opens App_DB.db3 in the app folder and creates any table that is missing. If SQLite
        /// finds the file corrupt or no database, the connection is closed and the file deleted so
        /// the next call starts fresh, but the connection is still returned.
        /// </summary>
        public async Task<SQLite.SQLiteAsyncConnection> GetConnection() {
            SQLite.SQLiteAsyncConnection conn = null;

            var fileName = "App_DB.db3";
            var appFolder = GetPersonalFolder(AppInfo.AppName);
            var path = System.IO.Path.Combine(appFolder, fileName);
            try {
                // The second argument is the sqlite-net storeDateTimeAsTicks flag.
                conn = new SQLite.SQLiteAsyncConnection(path, true);

                // The tables are checked on the synchronous connection underneath; a null or empty
                // column list means the table doesn't exist yet.
                var info = conn.GetConnection().GetTableInfo(nameof(MediaItem));

                if (info == null || info.Count == 0) {
                    conn.GetConnection().CreateTable<MediaItem>();
                }  

                info = conn.GetConnection().GetTableInfo(nameof(RadioWebApp.Models.Application));

                if (info == null || info.Count == 0) {

                    await conn.CreateTableAsync<RadioWebApp.Models.Application>();
                }

                info = conn.GetConnection().GetTableInfo(nameof(FeedSource));

                if (info == null || info.Count == 0) {

                    await conn.CreateTableAsync<FeedSource>();
                }
            } catch (Exception ex) {
                ReportException(ex);
                try {
                    // Only SQLite exceptions carry a result code; for any other exception the
                    // result is null and the file is kept.
                    var result = (ex as SQLite.SQLiteException)?.Result;
                    if (File.Exists(path) && (result == SQLite.SQLite3.Result.Corrupt || result == SQLite.SQLite3.Result.NonDBFile)) {
                        await conn.CloseAsync();
                        File.Delete(path);
                    }
                } catch (Exception e) {

                    ReportException(e);
                }
            }           
            return conn;
        }
        #endregion

        #region Culture

        /// <summary>
        /// Changes only the calling thread's culture and UI culture.
        /// </summary>
        public void SetLocale(CultureInfo ci) {

            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;

            
        }

        public CultureInfo GetCurrentCultureInfo() {

            string netLanguage = "en";

            Locale androidLocale = Java.Util.Locale.Default;
            // Android writes locales with underscores, so "in_ID" becomes "in-ID", which the
            // mapping below turns into "id-ID".
            netLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-"));

            CultureInfo ci = null;
            try {

                ci = new CultureInfo(netLanguage);

            }
            catch(CultureNotFoundException) {

                try {
                    ci = new CultureInfo(ToDotnetFallbackLanguage(new PlatformCulture(netLanguage)));

                } catch (CultureNotFoundException) {

                    ci = new CultureInfo("en");
                }
                        
            }

            return ci;

        }

        // Picks a .NET culture that's close to the Android language-region code.
        private string AndroidToDotnetLanguage(string androidLanguage) {
            var netLanguage = androidLanguage;
            //certain languages need to be converted to CultureInfo equivalent
            switch (androidLanguage) {
                case "ms-BN":   // "Malaysian (Brunei)" not supported .NET culture
                case "ms-MY":   // "Malaysian (Malaysia)" not supported .NET culture
                case "ms-SG":   // "Malaysian (Singapore)" not supported .NET culture
                    netLanguage = "ms"; // closest supported
                    break;
                case "in-ID":  // "Indonesian (Indonesia)" has different code in  .NET
                    netLanguage = "id-ID"; // correct code for .NET
                    break;
                case "gsw-CH":  // "Schwiizertüütsch (Swiss German)" not supported .NET culture
                    netLanguage = "de-CH";  // closest supported
                    break;
            }
            return netLanguage;
        }

        /// <summary>
        /// Only "gsw" is remapped; any other code is returned unchanged, and if .NET still rejects
        /// it the caller falls back to "en".
        /// </summary>
        private string ToDotnetFallbackLanguage(PlatformCulture platCulture) {

            var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);

            switch (platCulture.LanguageCode) {
                case "gsw":
                    netLanguage = "de-CH";  // equivalent to German (Switzerland) for this app
                    break;
            }
            return netLanguage;
        }

        #endregion

    }
}
