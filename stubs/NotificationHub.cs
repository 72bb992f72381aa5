// Stand-in for WindowsAzure.Messaging's NotificationHub: no hub service is reached; the
// registration it would hold is kept here, by hub name.
using System.Collections.Generic;
using Android.Content;

namespace WindowsAzure.Messaging
{
    public class NotificationHub
    {
        public static readonly Dictionary<string, NotificationHub> Hubs = new Dictionary<string, NotificationHub>();

        public NotificationHub(string notificationHubPath, string connectionString, Context context)
        {
            ConnectionString = connectionString;
            Hubs[notificationHubPath] = this;
        }

        public string ConnectionString { get; }
        public string RegistrationId { get; private set; }
        public string[] Tags { get; private set; }

        public void Register(string registrationId, params string[] tags)
        {
            RegistrationId = registrationId;
            Tags = tags;
        }

        public void Unregister()
        {
            RegistrationId = null;
            Tags = null;
        }
    }
}
