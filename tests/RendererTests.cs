/*
 * Tests build Xamarin.Forms renderers against the shared test Activity and check the Android views
 * they create. These cover a progress bar, banner and native ad views configured from
 * CurrentAppInfo ad units, a two-line label, and an email button that starts a send intent. They
 * also check the report logged when a native ad fails to load.
 */
using Android.Content;
using Android.Gms.Ads;
using Android.Views;
using AndroidSharedRadioLibrary;
using RadioApp.Forms.Portable;
using SharedRadioLibrary.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using App = RadioApp.Forms.Portable.RadioApp;

namespace Tests
{
    public class RendererTests : AppTest
    {
        /// <summary>
        /// Creates the renderer with the shared Activity as context and casts it, so a renderer of
        /// another type throws InvalidCastException.
        /// </summary>
        static T RendererOf<T>(VisualElement element) => (T)Platform.CreateRendererWithContext(element, Activity);

        [Fact]
        public void ActivityIndicatorIsDrawnWithAProgressBar()
        {
            Assert.IsType<Android.Widget.ProgressBar>(RendererOf<ProgressBarRenderer_Droid>(new ActivityIndicator()).Control);
        }

        [Fact]
        public void AdControlsAreDrawnWithTheirAdViews()
        {
            App.CurrentAppInfo.BannerAdUnitId = "banner-unit";
            App.CurrentAppInfo.NativeAdUnit = "native-unit";
            var banner = RendererOf<BannerAdRenderer>(new BannerAdControl()).Control;
            var native = RendererOf<NativeAdRenderer>(new NativeAdControl()).Control;
            // Ad loading is queued to the main thread, so IsLoaded is checked only after pending
            // work has run.
            MainThread.RunPending();

            Assert.Equal((AdSize.SmartBanner, "banner-unit", true), (banner.AdSize, banner.AdUnitId, banner.IsLoaded));
            // The native ad view is sized 360 by 320 and its request lists one test device.
            Assert.Equal((360, 320, "native-unit", true), (native.AdSize.Width, native.AdSize.Height, native.AdUnitId, native.IsLoaded));
            Assert.Equal(new[] { "TEST_DEVICE_ID" }, native.Request.TestDevices);

            // A fresh AppInfo carries no ad unit ids, and both ad renderers then create no control
            // at all.
            App.CurrentAppInfo = new AppInfo();
            Assert.Null(RendererOf<BannerAdRenderer>(new BannerAdControl()).Control);
            Assert.Null(RendererOf<NativeAdRenderer>(new NativeAdControl()).Control);
        }

        [Fact]
        public void TwoLineLabelShowsAtMostTwoLines()
        {
            var renderer = new TwoLineLabelRenderer();
            renderer.SetElement(new Label());
            Assert.Equal(2, renderer.Control.MaxLines);
        }

        [Fact]
        public void EmailButtonSendsOneSupportMailOnRelease()
        {
            AppInfo.EmailAddress = "support@radio.test";
            App.CurrentAppInfo.AppVersion = "2.4.1";
            Activity.StartedActivities.Clear();
            var renderer = new EmailButtonRenderer_Droid();
            renderer.SetElement(new Xamarin.Forms.Button());
            // The element is set twice, so the Assert.Single below checks that re-attaching does
            // not send two mails per release.
            renderer.SetElement(new Xamarin.Forms.Button());

            renderer.Control.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down));
            // A touch Down alone starts nothing; the mail starts only on Up.
            Assert.Empty(Activity.StartedActivities);
            renderer.Control.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up));
            var mail = Assert.Single(Activity.StartedActivities);
            Assert.Equal((Intent.ActionSend, "message/rfc822"), (mail.Action, mail.Type));
            Assert.Equal(new[] { "support@radio.test" }, mail.Extras.Get(Intent.ExtraEmail));
            // The subject joins the app name, "V" plus the version, and the platform: "Amharic
            // Radio V2.4.1 (Android) Support".
            Assert.Equal("Amharic Radio V2.4.1 (Android) Support", mail.Extras.GetString(Intent.ExtraSubject));
        }

        [Fact]
        public void ANativeAdThatFailsIsReportedAsNative()
        {
            // An empty native ad unit makes the fake load fail with the invalid-request code, and
            // the expected report text is matched exactly as the renderer writes it.
            App.CurrentAppInfo.NativeAdUnit = "";
            RendererOf<NativeAdRenderer>(new NativeAdControl());
            MainThread.RunPending();
            Assert.Equal("Failed load native add code:" + AdRequest.ErrorCodeInvalidRequest, LastReport);
        }
    }
}
