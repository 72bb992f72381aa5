// Stand-in for Mono.Android: the Android types that the libraries call, with no Android behind
// them. What they are handed is kept where the host can read it back; the host may switch the
// stand-in device's network off.
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.OS;

namespace Android.Content
{
    public class Context
    {
        public const string ConnectivityService = "connectivity";

        public Context(string packageName, string versionName)
        {
            PackageName = packageName;
            PackageManager.Installed[packageName] = new PackageInfo { VersionName = versionName };
        }

        public string PackageName { get; }
        public PackageManager PackageManager { get; } = new PackageManager();
        public List<Intent> StartedActivities { get; } = new List<Intent>();

        /// <summary>
        /// Any name other than connectivity gives null in this stub, and each call builds a new
        /// ConnectivityManager; Android returns the system service registered under that name.
        /// </summary>
        public object GetSystemService(string name) => name == ConnectivityService ? new Net.ConnectivityManager() : null;

        /// <summary>
        /// Only records the intent here, whereas Android launches the activity it names.
        /// </summary>
        public void StartActivity(Intent intent) => StartedActivities.Add(intent);
    }

    public class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }
        public string Type { get; private set; }
        public string Package { get; set; }
        // Null until an extra is put, as on Android.
        public Bundle Extras { get; private set; }

        public Intent PutExtra(string name, object value)
        {
            (Extras ??= new Bundle()).Values[name] = value;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }
    }
}

namespace Android.Content.PM
{
    public class PackageInfo
    {
        public string VersionName { get; set; }
    }

    public class PackageManager
    {
        public Dictionary<string, PackageInfo> Installed { get; } = new Dictionary<string, PackageInfo>();

        /// <summary>
        /// The flags are ignored, and an unknown package throws KeyNotFoundException here, where
        /// Android throws PackageManager.NameNotFoundException.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags) => Installed[packageName];

        public Content.Intent GetLaunchIntentForPackage(string packageName) =>
            Installed.ContainsKey(packageName) ? new Content.Intent(Content.Intent.ActionMain) { Package = packageName } : null;
    }
}

namespace Android.App
{
    using Android.Content;

    public class Activity : Context
    {
        public Activity(string packageName, string versionName) : base(packageName, versionName) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    public enum PendingIntentFlags
    {
        UpdateCurrent = 134217728
    }

    public class PendingIntent
    {
        public Intent Intent { get; private set; }

        /// <summary>
        /// Context, requestCode and flags are ignored and only the intent is kept; on Android,
        /// UpdateCurrent replaces the extras of a matching pending intent.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent { Intent = intent };
    }

    public class Notification
    {
        public string ContentTitle { get; set; }
        public string ContentText { get; set; }
        public int SmallIcon { get; set; }
        public bool ShowWhen { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public bool Ongoing { get; set; }
        public int Visibility { get; set; }
    }
}

namespace Android.OS
{
    public static class Build
    {
        public static class VERSION
        {
            // The stand-in device's API level; the host may set another.
            public static BuildVersionCodes SdkInt = BuildVersionCodes.M;
        }
    }

    public enum BuildVersionCodes
    {
        HoneycombMr2 = 13,
        M = 23
    }

    public class Bundle
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public ICollection<string> KeySet() => Values.Keys;

        public object Get(string key) => Values.TryGetValue(key, out var value) ? value : null;

        public string GetString(string key) => Get(key) as string;
    }
}

namespace Android.Net
{
    public class ConnectivityManager
    {
        // The stand-in device's network; the host switches it off and on.
        public static bool NetworkOn = true;

        public NetworkInfo ActiveNetworkInfo => NetworkOn ? new NetworkInfo() : null;
    }

    public class NetworkInfo
    {
        public bool IsConnected => ConnectivityManager.NetworkOn;
    }
}

namespace Android.Views
{
    using Android.Content;

    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public event EventHandler<TouchEventArgs> Touch;

        // The host's finger: a touch on this view reaches its Touch handlers.
        public bool DispatchTouchEvent(MotionEvent e)
        {
            // Returns true whenever a Touch handler is attached; Xamarin.Android's TouchEventArgs
            // carries a Handled flag that decides the result, which this stub lacks.
            Touch?.Invoke(this, new TouchEventArgs(e));
            return Touch != null;
        }
    }

    public class TouchEventArgs : EventArgs
    {
        public TouchEventArgs(MotionEvent e)
        {
            Event = e;
        }

        public MotionEvent Event { get; }
    }

    public class MotionEvent
    {
        public MotionEvent(MotionEventActions action)
        {
            Action = action;
        }

        public MotionEventActions Action { get; }
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1
    }
}

namespace Android.Widget
{
    using Android.Content;

    public class TextView : Views.View
    {
        public TextView(Context context) : base(context) { }

        public int MaxLines { get; private set; } = int.MaxValue;

        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class ProgressBar : Views.View
    {
        public ProgressBar(Context context) : base(context) { }
    }
}

namespace Java.Util
{
    public class Locale
    {
        readonly string language, country, script;

        public Locale(string language, string country = "", string script = "")
        {
            this.language = language;
            this.country = country;
            this.script = script;
        }

        // The stand-in device's locale; the host may set another.
        public static Locale Default { get; set; } = new Locale("en", "US");

        // As Java writes it: "en_US", "sr_RS_#Latn".
        public override string ToString() =>
            language + (country + script == "" ? "" : "_" + country) + (script == "" ? "" : "_#" + script);
    }
}
