using Xamarin.Forms;

namespace RadioApp.Forms.Portable {
    /// <summary>
    /// Where a page shows a banner ad; each platform draws it.
    /// </summary>
    public class BannerAdControl : View {
    }

    /// <summary>
    /// Where a page shows a native ad; each platform draws it.
    /// </summary>
    public class NativeAdControl : View {
    }
}
