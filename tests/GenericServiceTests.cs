/*
 * Calls GenericService_Android through App.GenericService and checks what reaches the stubs: the
 * version from the Activity and the network flag, the rating prompt, analytics hits and HockeyApp
 * events together with the unhandled-exception handler, the share intent, interstitial ads through
 * the main-thread queue, the SQLite database in the app folder, and the mapping from the Java
 * locale to a .NET culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Ads;
using Android.Net;
using AuditApp.Android;
using HockeyApp.Android.Metrics;
using Java.Util;
using RadioApp.Forms.Portable;
using SQLite;
using Xamarin.Forms.Platform.Android;
using Xunit;
using App = RadioApp.Forms.Portable.RadioApp;

namespace Tests
{
    public class GenericServiceTests : AppTest
    {
        [Fact]
        public void VersionAndNetwork()
        {
            // 2.4.1 is the version that AppTest gave the Activity.
            Assert.Equal("2.4.1", App.GenericService.GetCurrentAppVersion());
            Assert.True(App.GenericService.IsNetworkAvailable());
            // The AppTest constructor turns the flag back on before the next test.
            ConnectivityManager.NetworkOn = false;
            Assert.False(App.GenericService.IsNetworkAvailable());
        }

        [Fact]
        public void RatingPromptShowsOnTheCurrentActivity()
        {
            App.GenericService.OpenRatingPage();
            Assert.Same(Activity, AndroidPlaystoreAudit.Instance.PromptedOn);
        }

        [Fact]
        public void PagesAndExceptionsAreReported()
        {
            // Events is static, so other tests may already have added to it.
            MetricsManager.Events.Clear();
            var error = new InvalidOperationException("boom", new Exception("inner"));
            App.GenericService.ReportPageLoadGA("Home");
            Assert.Equal(("screenview", "Home"), (Tracker.Hits.Last()["&t"], Tracker.Hits.Last()["&cd"]));
            App.GenericService.ReportException(error);
            // An exception's report is its full ToString, sent as not fatal.
            Assert.Equal((error.ToString(), "0"), (LastReport, Tracker.Hits.Last()["&exf"]));
            // With no CrashTracker set, nothing reaches HockeyApp.
            Assert.Empty(MetricsManager.Events);

            // Once CrashTracker is set, page loads and exceptions also go to HockeyApp: one event
            // named after the page, and one named after the exception's full type name with Type,
            // Message, Stack and Inner in that order.
            App.CurrentAppInfo.CrashTracker = "hockey-app-id";
            App.GenericService.ReportPageLoadGA("Player");
            App.GenericService.ReportException(error);
            Assert.Equal(new[] { "Player", typeof(InvalidOperationException).FullName }, MetricsManager.Events.Select(e => e.Key));
            var properties = MetricsManager.Events[1].Value;
            Assert.Equal(new[] { "Type", "Message", "Stack", "Inner" }, properties.Keys);
            Assert.Equal(("boom", error.InnerException.ToString()), (properties["Message"], properties["Inner"]));

            // A string report is sent as given, and fatal true gives 1.
            App.GenericService.ReportException("described", true);
            Assert.Equal(("described", "1"), (LastReport, Tracker.Hits.Last()["&exf"]));

            // InitializeGA is called twice, yet the handler must be on
            // AppContext.UnhandledException only once; the event's private backing field is read
            // by reflection to see its subscribers.
            App.GenericService.InitializeGA();
            App.GenericService.InitializeGA();
            var handlers = (UnhandledExceptionEventHandler)typeof(AppContext)
                .GetField("UnhandledException", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var handler = (UnhandledExceptionEventHandler)Assert.Single(handlers.GetInvocationList(), h => h.Method.Name == "HandleExceptions");
            var crash = new InvalidOperationException("crash");
            var report = crash.ToString();
            // The handler reports the crash as fatal and then rethrows the same exception, so the
            // crash is not swallowed.
            Assert.Same(crash, Assert.Throws<InvalidOperationException>(() => handler(this, new UnhandledExceptionEventArgs(crash, true))));
            Assert.Equal((report, "1"), (LastReport, Tracker.Hits.Last()["&exf"]));
        }

        [Fact]
        public async Task ShareLinkHandsOnASendIntent()
        {
            // The Activity is shared, so activities started by earlier tests are cleared.
            Activity.StartedActivities.Clear();
            await App.GenericService.ShareLink("http://radio.test/show/1", "Listen", "Show");
            var intent = Assert.Single(Activity.StartedActivities);
            Assert.Equal(Intent.ActionSend, intent.Action);
            // The text joins the message and the URL with a newline, as the CrossShare stub does,
            // and the title becomes the subject.
            Assert.Equal("Listen\nhttp://radio.test/show/1", intent.Extras.GetString(Intent.ExtraText));
            Assert.Equal("Show", intent.Extras.GetString(Intent.ExtraSubject));

            // A URL that does not parse throws before any intent starts, so the count stays at
            // one.
            await Assert.ThrowsAsync<UriFormatException>(() => App.GenericService.ShareLink("not a url"));
            Assert.Single(Activity.StartedActivities);
        }

        [Fact]
        public void InterstitialIsShownOnceWhenItLoads()
        {
            // Loaded is static and still holds ads from earlier tests.
            InterstitialAd.Loaded.Clear();
            App.CurrentAppInfo.InterstialAdUnitId = "interstitial-unit";
            App.GenericService.ShowInterstialAd();
            // Running the queue delivers the ad's answer, so OnAdLoaded has already run once;
            // calling it again must still leave the ad shown only once.
            MainThread.RunPending();
            var ad = Assert.Single(InterstitialAd.Loaded);
            ad.AdListener.OnAdLoaded();
            Assert.Equal(1, ad.TimesShown);

            // First the shopping model turns ads off, then an AppInfo without a unit id is used;
            // neither loads an ad, so Loaded still holds one.
            App.CurrentAppInfo.CurrentShoppingModel.ShowAds = false;
            App.GenericService.ShowInterstialAd();
            App.CurrentAppInfo = new AppInfo();
            App.GenericService.ShowInterstialAd();
            Assert.Single(InterstitialAd.Loaded);

            App.CurrentAppInfo.InterstialAdUnitId = "interstitial-unit";
            // With the network off the load fails with the network error code; the second ad is
            // never shown, and the failure is reported to analytics with that code.
            ConnectivityManager.NetworkOn = false;
            App.GenericService.ShowInterstialAd();
            MainThread.RunPending();
            Assert.Equal(0, InterstitialAd.Loaded[1].TimesShown);
            Assert.Equal("Failed load intersterial add code:" + AdRequest.ErrorCodeNetworkError, LastReport);
        }

        [Fact]
        public async Task DatabaseHoldsTheAppTables()
        {
            var conn = await App.GenericService.GetConnection();
            // The database file sits in AppFolder and holds all three tables when first opened.
            Assert.Equal(Path.Combine(AppFolder, "App_DB.db3"), conn.DatabasePath);
            foreach (var table in new[] { "MediaItem", "Application", "FeedSource" })
                Assert.NotEmpty(conn.GetConnection().GetTableInfo(table));
            await conn.InsertOrReplaceAsync(new MediaItem { ID = 5, Title = "Show" });
            Assert.Equal("Show", (await conn.GetAsync<MediaItem>(5)).Title);
        }

        [Fact]
        public async Task ALockedDatabaseKeepsItsRowsAndACorruptOneStartsFresh()
        {
            var conn = await App.GenericService.GetConnection();
            await conn.InsertOrReplaceAsync(new MediaItem { ID = 6, Title = "Kept" });
            using (var other = new SQLiteConnection(conn.DatabasePath)) {
                // Another connection holds an exclusive lock while GetConnection runs; row 6 must
                // still be there afterwards, so a locked file is not treated as corrupt.
                other.Execute("BEGIN EXCLUSIVE");
                await App.GenericService.GetConnection();
            }
            using (var check = new SQLiteConnection(conn.DatabasePath))
                Assert.Equal("Kept", check.Get<MediaItem>(6).Title);

            // The file now holds text that is not SQLite: the next GetConnection must start a new
            // database, and the call after it finds the tables.
            File.WriteAllText(conn.DatabasePath, "not a database, not a database, not a database");
            await App.GenericService.GetConnection();
            Assert.NotEmpty((await App.GenericService.GetConnection()).GetConnection().GetTableInfo("MediaItem"));
        }

        [Fact]
        public void CultureFollowsTheJavaLocale()
        {
            // in is Java's old code for Indonesian and must give id-ID, gsw must give de-CH, and a
            // Serbian locale with variant Latn gives only the neutral sr.
            var cases = new[] {
                (new Locale("en", "US"), "en-US"), (new Locale("in", "ID"), "id-ID"),
                (new Locale("gsw", "CH"), "de-CH"), (new Locale("sr", "RS", "Latn"), "sr")
            };
            foreach (var (locale, culture) in cases) {
                Locale.Default = locale;
                Assert.Equal(culture, App.GenericService.GetCurrentCultureInfo().Name);
            }

            var before = CultureInfo.CurrentCulture;
            var french = new CultureInfo("fr-FR");
            App.GenericService.SetLocale(french);
            // SetLocale sets both the culture and the UI culture.
            Assert.Equal((french, french), (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture));
            // Both are put back so that later tests run in the culture they started with.
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = before;
        }
    }
}
