/*
 * Handles push notifications through GCM and an Azure Notification Hub. The static constructor
 * maps each supported app name to its notification icon. Initialize must create the hub before GCM
 * registration completes, because OnRegistered and OnUnRegistered skip the hub while it is null.
 * Register starts GCM registration, and its callback hands the registration id to the hub.
 * OnMessage turns an incoming message extra into a notification titled with the app name, shown
 * only for apps present in the icon map.
 */
using System;
using Android.App;
using Android.Content;
using RadioApp.Forms.Portable;
using WindowsAzure.Messaging;
using Android.Support.V4.App;
using System.Collections.Generic;
using System.Text;

namespace SharedRadioLibrary.Droid2 {
    [Service]
    public class GoogleNotificationService : Gcm.GcmServiceBase {

        static NotificationHub hub;
        public static Android.App.Activity MainActivity;
        /// <summary>
        /// An app name missing from this map gets no notification at all, because
        /// createNotification checks it first.
        /// </summary>
        public static Dictionary<string, int> iconMap;

        static GoogleNotificationService() {

            iconMap = new Dictionary<string, int>();
            iconMap.Add(AppNames.AmharicRadio, Resource.Mipmap.am_icon);
            iconMap.Add(AppNames.OromifaRadio, Resource.Mipmap.or_icon);
            iconMap.Add(AppNames.TigrinyaRadio, Resource.Mipmap.tg_icon);
            iconMap.Add(AppNames.WengelRadio, Resource.Mipmap.wg_icon);
        }

        public static void Initialize(Context context) {
            hub = new NotificationHub(RadioApp.Forms.Portable.RadioApp.CurrentAppInfo.NotificationHubNameAndroid, RadioApp.Forms.Portable.RadioApp.CurrentAppInfo.NotificationConnection, context);
        }

        public static void Register(Context Context) {
            try {
                Gcm.GcmClient.Register(Context, RadioApp.Forms.Portable.RadioApp.CurrentAppInfo.NotificationSenderIdAndroid);
            } catch (Exception ex) {
                RadioApp.Forms.Portable.RadioApp.GenericService.ReportException(ex);
            }
        }

        /// <summary>
        /// Reads the sender id from the current app info, so that info must be loaded before the
        /// system creates this service.
        /// </summary>
        public GoogleNotificationService() : base(RadioApp.Forms.Portable.RadioApp.CurrentAppInfo.NotificationSenderIdAndroid) {
        }

        protected override void OnRegistered(Context context, string registrationId) {
            try {
                if (hub != null) {
                    hub.Register(registrationId, "TEST", "TEST1234", "TEST12345", "TEST123456");
                }
            } catch (Exception ex) {
                RadioApp.Forms.Portable.RadioApp.GenericService.ReportException(ex);
            }
        }

        protected override void OnUnRegistered(Context context, string registrationId) {
            try {
                if (hub != null) {
                    hub.Unregister();
                }
            } catch (Exception ex) {
                RadioApp.Forms.Portable.RadioApp.GenericService.ReportException(ex);
            }
        }

        protected override void OnMessage(Context context, Intent intent) {
            var msg = new StringBuilder();

            if (intent != null && intent.Extras != null) {
                foreach (var key in intent.Extras.KeySet()) {
                    msg.AppendLine(key + "=" + intent.Extras.Get(key).ToString());
                }
            }

            // Only the "message" extra is shown; a message without it, or with an empty one,
            // raises no notification.
            string messageText = intent?.Extras?.GetString("message");
            if (!string.IsNullOrEmpty(messageText)) {
                // Notifications are built only on Android versions newer than Honeycomb MR2.
                if (Android.OS.Build.VERSION.SdkInt > Android.OS.BuildVersionCodes.HoneycombMr2) {
                    createNotification(RadioApp.Forms.Portable.AppInfo.AppName, messageText);
                }
            }
        }

        void createNotification(string title, string desc) {
            try {

                var launchIntent = Xamarin.Forms.Forms.Context.PackageManager.
                GetLaunchIntentForPackage(Xamarin.Forms.Forms.Context.PackageName);

                // Request code 0 with UpdateCurrent reuses one pending intent, so tapping any
                // notification opens the app's launch activity.
                var pendingIntent = PendingIntent.GetActivity(Xamarin.Forms.Forms.Context, 0, launchIntent,
                PendingIntentFlags.UpdateCurrent);

                if (iconMap.ContainsKey(RadioApp.Forms.Portable.AppInfo.AppName)) {
                    var notification = new NotificationCompat.Builder(Xamarin.Forms.Forms.Context)
                    .SetContentTitle(title)
                    .SetContentText(desc)
                    .SetSmallIcon(iconMap[RadioApp.Forms.Portable.AppInfo.AppName])
                    .SetShowWhen(true)
                    .SetContentIntent(pendingIntent)
                    .SetOngoing(false)
                    .SetVisibility(NotificationCompat.VisibilityPublic)
                    .Build();

                    var notificationManager = NotificationManagerCompat.From(Xamarin.Forms.Forms.Context);
                    // Because of the fixed id, each new message replaces the previous notification
                    // instead of adding another.
                    notificationManager.Notify(100, notification);
                }
            } catch (Exception ex) {
                RadioApp.Forms.Portable.RadioApp.GenericService.ReportException(ex);
            }
        }

        protected override bool OnRecoverableError(Context context, string errorId) {
            return true;
        }

        /// <summary>
        /// Unrecoverable registration errors are only reported to analytics.
        /// </summary>
        protected override void OnError(Context context, string errorId) {
            RadioApp.Forms.Portable.RadioApp.GenericService.ReportException("Error when registering notification " + errorId);
        }
    }
}
