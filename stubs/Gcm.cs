// Stand-in for the GCM client: no push service is reached. The host hands GCM's intents to a
// service's OnHandleIntent, which delivers each one to its callback as GCM does.
using Android.Content;

namespace Gcm
{
    public abstract class GcmServiceBase
    {
        public const string ActionRegistration = "com.google.android.c2dm.intent.REGISTRATION";
        public const string ActionReceive = "com.google.android.c2dm.intent.RECEIVE";

        protected GcmServiceBase(params string[] senderIds)
        {
            SenderIds = senderIds;
        }

        public string[] SenderIds { get; }

        public void OnHandleIntent(Context context, Intent intent)
        {
            if (intent.Action == ActionReceive) {
                OnMessage(context, intent);
                return;
            }
            var extras = intent.Extras;
            if (extras?.GetString("error") != null)
                OnError(context, extras.GetString("error"));
            else if (extras?.GetString("unregistered") != null)
                OnUnRegistered(context, extras.GetString("unregistered"));
            else if (extras?.GetString("registration_id") != null)
                OnRegistered(context, extras.GetString("registration_id"));
        }

        protected abstract void OnRegistered(Context context, string registrationId);
        protected abstract void OnUnRegistered(Context context, string registrationId);
        protected abstract void OnMessage(Context context, Intent intent);
        protected virtual bool OnRecoverableError(Context context, string errorId) => true;
        protected abstract void OnError(Context context, string errorId);
    }

    public static class GcmClient
    {
        public static string[] SenderIds { get; private set; }

        /// <summary>
        /// Only records the sender ids here; the GCM client sends a registration request, and its
        /// answer later reaches the service as a REGISTRATION intent.
        /// </summary>
        public static void Register(Context context, params string[] senderIds) => SenderIds = senderIds;
    }
}
