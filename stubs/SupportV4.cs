// Stand-in for Android.Support.V4.App's notifications: nothing is drawn; each notification posted
// is kept by its id, a new one replacing the old.
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Android.Support.V4.App
{
    public class NotificationCompat
    {
        public const int VisibilityPublic = 1;

        public class Builder
        {
            readonly Notification notification = new Notification();

            public Builder(Context context) { }

            public Builder SetContentTitle(string title) { notification.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { notification.ContentText = text; return this; }
            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }
            public Builder SetShowWhen(bool show) { notification.ShowWhen = show; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetOngoing(bool ongoing) { notification.Ongoing = ongoing; return this; }
            public Builder SetVisibility(int visibility) { notification.Visibility = visibility; return this; }
            /// <summary>
            /// Returns the same Notification on every call, so setters used after Build still
            /// change it; the real builder makes a new Notification each time.
            /// </summary>
            public Notification Build() => notification;
        }
    }

    public class NotificationManagerCompat
    {
        public static readonly Dictionary<int, Notification> Posted = new Dictionary<int, Notification>();

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        public void Notify(int id, Notification notification) => Posted[id] = notification;
    }
}
