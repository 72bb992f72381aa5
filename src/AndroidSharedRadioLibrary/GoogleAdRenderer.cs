/*
 * Provides Android renderers and an ad listener for Xamarin.Forms controls. AndroidAdListener
 * shows an interstitial once it has loaded and reports load failures through the generic service.
 * BannerAdRenderer, registered for BannerAdControl by the assembly attribute, builds a
 * smart-banner AdView. TwoLineLabelRenderer limits labels to two lines. EmailButtonRenderer_Droid
 * opens an email composer addressed to the app's support address when its button is released.
 */
using System;
using Android.Gms.Ads;
using Android.Views;
using Android.Widget;
using RadioApp.Forms.Portable;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Gms.Analytics;

[assembly: ExportRenderer(typeof(BannerAdControl), typeof(AndroidSharedRadioLibrary.BannerAdRenderer))]

namespace AndroidSharedRadioLibrary {
    public class AndroidAdListener : AdListener {

        InterstitialAd inter;
        /// <summary>
        /// Ensures OnAdLoaded shows the ad at most once for each listener, even if the load
        /// callback fires again.
        /// </summary>
        bool shown = false;
        public AndroidAdListener(InterstitialAd ad) {

            inter = ad;
            shown = false;

        }

        public override void OnAdFailedToLoad(int errorCode) {
            base.OnAdFailedToLoad(errorCode);

            RadioApp.Forms.Portable.RadioApp.GenericService.ReportException("Failed load intersterial add code:" + errorCode);
        }
        public override void OnAdClosed() {
            base.OnAdClosed();
        }

        public override void OnAdLoaded() {
            base.OnAdLoaded();

            if (inter.IsLoaded && !shown) {

                inter.Show();
                shown = true;

            }
        }
    }

    public class BannerAdRenderer : ViewRenderer<BannerAdControl, AdView> {

        protected override void OnElementChanged(ElementChangedEventArgs<BannerAdControl> e) {
            base.OnElementChanged(e);
            // Checking Control keeps a reused renderer from building a second AdView; with no
            // banner unit id, nothing is created.
            if (Control == null && RadioApp.Forms.Portable.RadioApp.CurrentAppInfo.BannerAdUnitId != null) {

                var adView = new AdView(Xamarin.Forms.Forms.Context);
                adView.AdSize = AdSize.SmartBanner;
                adView.AdUnitId = RadioApp.Forms.Portable.RadioApp.CurrentAppInfo.BannerAdUnitId;
                var builder = new AdRequest.Builder();
                adView.LoadAd(builder.Build());
                SetNativeControl(adView);
            }
        }
    }

    public class TwoLineLabelRenderer : LabelRenderer {


        protected override void OnElementChanged(ElementChangedEventArgs<Label> e) {
            base.OnElementChanged(e);
                        
            // Text longer than two lines is cut after the second line.
            this.Control.SetMaxLines(2);
        }
    }

    public class EmailButtonRenderer_Droid : Xamarin.Forms.Platform.Android.ButtonRenderer {

        /// <summary>
        /// OnElementChanged can run more than once for a renderer; the flag attaches the touch
        /// handler only once, so one tap sends one email intent.
        /// </summary>
        bool registered;
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e) {

          
            base.OnElementChanged(e);

            if (!registered) {
                Control.Touch += (object sender, TouchEventArgs ev) => {

                    // Only the finger-up event counts, so the down and move events of the same tap
                    // don't also send.
                    if (ev.Event.Action == MotionEventActions.Up) {

                        var subject = string.Format("{0} V{1} (Android) Support", RadioApp.Forms.Portable.AppInfo.AppName, RadioApp.Forms.Portable.RadioApp.CurrentAppInfo.AppVersion);

                        SendEmail(AppInfo.EmailAddress, subject, true, "");

                    }

                };
                registered = true;
            }
        }

        /// <summary>
        /// The message/rfc822 type makes Android offer mail apps; failures such as having no app to
        /// handle the intent are reported, not thrown.
        /// </summary>
        public void SendEmail(string to, string subject, bool isHtml, string body) {
            try {
                var email = new Android.Content.Intent(Android.Content.Intent.ActionSend);
                email.PutExtra(Android.Content.Intent.ExtraEmail, new string[] { to });
                email.PutExtra(Android.Content.Intent.ExtraSubject, subject);
                email.PutExtra(Android.Content.Intent.ExtraText, body);
                email.SetType("message/rfc822");
                Forms.Context.StartActivity(email);
            } catch (System.Exception ex) {
                RadioApp.Forms.Portable.RadioApp.GenericService.ReportException(ex);
            }
        }
    }
}
