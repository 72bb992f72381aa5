/*
 * Renders NativeAdControl as a native express ad view, built and requested the first time the
 * renderer gets an element, and only when the app info supplies a native ad unit. A private
 * listener reports load failures, with their error code, through the generic service.
 */
using Android.Gms.Ads;
using RadioApp.Forms.Portable;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(NativeAdControl), typeof(AndroidSharedRadioLibrary.NativeAdRenderer))]

namespace AndroidSharedRadioLibrary {
    public class NativeAdRenderer : ViewRenderer<NativeAdControl, NativeExpressAdView> {

        public NativeAdRenderer(Android.Content.Context context) : base(context) {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<NativeAdControl> e) {
            base.OnElementChanged(e);
                        
            // Checking Control keeps the renderer from building a second view when the element
            // changes again.
            if (Control == null && RadioApp.Forms.Portable.RadioApp.CurrentAppInfo.NativeAdUnit != null) {

                var adView = new NativeExpressAdView(this.Context);
                // Width and height are in density-independent pixels.
                adView.AdSize = new AdSize(360, 320);
                adView.AdUnitId = RadioApp.Forms.Portable.RadioApp.CurrentAppInfo.NativeAdUnit;

                adView.AdListener = new NativeListener(adView);
                var builder = new AdRequest.Builder();

                builder.AddTestDevice("TEST_DEVICE_ID");
                adView.LoadAd(builder.Build());
                SetNativeControl(adView);
            } 
        }

        private class NativeListener : AdListener {

            NativeExpressAdView adView;
            public NativeListener(NativeExpressAdView ad) {

                adView = ad;
               

            }

            public override void OnAdFailedToLoad(int errorCode) {
                base.OnAdFailedToLoad(errorCode);

                RadioApp.Forms.Portable.RadioApp.GenericService.ReportException("Failed load native add code:" + errorCode);
            }

            /// <summary>
            /// Only calls the base handler; the loaded ad is shown by the view itself.
            /// </summary>
            public override void OnAdLoaded() {
                base.OnAdLoaded();
            }
        }
    }
}
