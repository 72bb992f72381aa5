// Stand-in for Google Play Services ads (Android.Gms.Ads): no ad server is reached and no ad is
// drawn. An ad keeps its request and answers on the stand-in main thread: loaded, or failed with
// the SDK's error code while the device's network is off or where the unit id is empty.
using System;
using System.Collections.Generic;
using Android.Content;
using Xamarin.Forms;

namespace Android.Gms.Ads
{
    public class AdRequest
    {
        public const int ErrorCodeInvalidRequest = 1;
        public const int ErrorCodeNetworkError = 2;

        public List<string> TestDevices { get; } = new List<string>();

        public class Builder
        {
            readonly AdRequest request = new AdRequest();

            public Builder AddTestDevice(string deviceId)
            {
                request.TestDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build() => request;
        }

        // The ad service's answer to a load, posted to the main thread.
        internal static void Answer(string adUnitId, Func<AdListener> listener, Action loaded)
        {
            Device.BeginInvokeOnMainThread(() => {
                if (!Net.ConnectivityManager.NetworkOn)
                    listener()?.OnAdFailedToLoad(ErrorCodeNetworkError);
                else if (string.IsNullOrEmpty(adUnitId))
                    listener()?.OnAdFailedToLoad(ErrorCodeInvalidRequest);
                else {
                    loaded();
                    listener()?.OnAdLoaded();
                }
            });
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize(-1, -2);

        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public class AdListener
    {
        public virtual void OnAdLoaded() { }
        public virtual void OnAdFailedToLoad(int errorCode) { }
        public virtual void OnAdClosed() { }
    }

    public abstract class BaseAdView : Views.View
    {
        protected BaseAdView(Context context) : base(context) { }

        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public AdRequest Request { get; private set; }
        public bool IsLoaded { get; private set; }

        public void LoadAd(AdRequest request)
        {
            Request = request;
            AdRequest.Answer(AdUnitId, () => AdListener, () => IsLoaded = true);
        }
    }

    public class AdView : BaseAdView
    {
        public AdView(Context context) : base(context) { }
    }

    public class NativeExpressAdView : BaseAdView
    {
        public NativeExpressAdView(Context context) : base(context) { }
    }

    public class InterstitialAd
    {
        // Every interstitial loaded, as the ad service saw them.
        public static readonly List<InterstitialAd> Loaded = new List<InterstitialAd>();

        public InterstitialAd(Context context) { }

        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public AdRequest Request { get; private set; }
        public bool IsLoaded { get; private set; }
        public int TimesShown { get; private set; }

        public void LoadAd(AdRequest request)
        {
            Request = request;
            Loaded.Add(this);
            AdRequest.Answer(AdUnitId, () => AdListener, () => IsLoaded = true);
        }

        public void Show() => TimesShown++;
    }
}
