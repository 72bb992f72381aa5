/*
 * Holds per-app settings. The name and email are static and shared by the whole process, while the
 * version, tracking, notification and ad-unit values belong to one AppInfo instance, such as the
 * one stored in RadioApp.CurrentAppInfo. AppNames supplies the fixed names that AppName takes.
 */
namespace RadioApp.Forms.Portable {
    /// <summary>
    /// One radio app's names, keys and ad units.
    /// </summary>
    public class AppInfo {
        public static string AppName { get; set; }
        public static string EmailAddress { get; set; }

        public string AppVersion { get; set; }
        public string CrashTracker { get; set; }
        public string GATrackingId { get; set; }
        public string NotificationHubNameAndroid { get; set; }
        public string NotificationConnection { get; set; }
        public string NotificationSenderIdAndroid { get; set; }
        public string InterstialAdUnitId { get; set; }
        public string BannerAdUnitId { get; set; }
        public string NativeAdUnit { get; set; }
        /// <summary>
        /// Each AppInfo creates its own ShoppingModel once; the getter-only property means it is
        /// never replaced, only changed.
        /// </summary>
        public ShoppingModel CurrentShoppingModel { get; } = new ShoppingModel();
    }

    /// <summary>
    /// The purchase state: unpaid until a purchase turns the ads off.
    /// </summary>
    public class ShoppingModel {
        /// <summary>
        /// Starts true, so ads show until something sets it false.
        /// </summary>
        public bool ShowAds { get; set; } = true;
    }

    public static class AppNames {
        public const string AmharicRadio = "Amharic Radio";
        public const string OromifaRadio = "Oromifa Radio";
        public const string TigrinyaRadio = "Tigrinya Radio";
        public const string WengelRadio = "Wengel Radio";
    }
}
