/*
 * Tests feed GoogleNotificationService fake GCM intents and check what reaches the notification
 * hub fakes, GcmClient, LastReport and NotificationManagerCompat.Posted. A registration id only
 * reaches a hub after Register and Initialize have run. Received messages are posted under
 * notification id 100.
 */
using Android.Content;
using Android.Support.V4.App;
using Gcm;
using RadioApp.Forms.Portable;
using SharedRadioLibrary;
using SharedRadioLibrary.Droid2;
using WindowsAzure.Messaging;
using Xunit;
using App = RadioApp.Forms.Portable.RadioApp;

namespace Tests
{
    public class NotificationTests : AppTest
    {
        /// <summary>
        /// The extra key selects the registration case the service handles: "registration_id",
        /// "unregistered" or "error".
        /// </summary>
        static Intent Registration(string extra, string value) => new Intent(GcmServiceBase.ActionRegistration).PutExtra(extra, value);

        static Intent Message(string text) => new Intent(GcmServiceBase.ActionReceive).PutExtra("message", text);

        [Fact]
        public void RegistrationGoesFromGcmToTheHub()
        {
            App.CurrentAppInfo.NotificationHubNameAndroid = "radio-hub";
            App.CurrentAppInfo.NotificationConnection = "Endpoint=sb://radio-hub.test/";
            App.CurrentAppInfo.NotificationSenderIdAndroid = "1234";
            var service = new GoogleNotificationService();
            service.OnHandleIntent(Activity, Registration("registration_id", "reg-1"));
            // No hub exists before Initialize, so this early registration id lands nowhere.
            Assert.Empty(NotificationHub.Hubs);

            GoogleNotificationService.Register(Activity);
            Assert.Equal(new[] { "1234" }, GcmClient.SenderIds);
            GoogleNotificationService.Initialize(Activity);
            var hub = NotificationHub.Hubs["radio-hub"];
            Assert.Equal("Endpoint=sb://radio-hub.test/", hub.ConnectionString);
            service.OnHandleIntent(Activity, Registration("registration_id", "reg-1"));
            Assert.Equal("reg-1", hub.RegistrationId);
            // The hub must receive exactly these four tags, in this order.
            Assert.Equal(new[] { "TEST", "TEST1234", "TEST12345", "TEST123456" }, hub.Tags);
            // An "unregistered" extra clears the hub's registration id instead of setting it.
            service.OnHandleIntent(Activity, Registration("unregistered", "reg-1"));
            Assert.Null(hub.RegistrationId);

            // The error extra's value is appended to a fixed prefix and reported through
            // LastReport.
            service.OnHandleIntent(Activity, Registration("error", "SERVICE_NOT_AVAILABLE"));
            Assert.Equal("Error when registering notification SERVICE_NOT_AVAILABLE", LastReport);
        }

        [Fact]
        public void AMessageReplacesNotification100()
        {
            NotificationManagerCompat.Posted.Clear();
            var service = new GoogleNotificationService();
            // A receive intent without a "message" extra posts nothing.
            service.OnHandleIntent(Activity, new Intent(GcmServiceBase.ActionReceive));
            Assert.Empty(NotificationManagerCompat.Posted);

            service.OnHandleIntent(Activity, Message("New show"));
            service.OnHandleIntent(Activity, Message("Live now"));
            // Both messages use id 100, so the second replaces the first and only "Live now"
            // remains.
            var notification = Assert.Single(NotificationManagerCompat.Posted, p => p.Key == 100).Value;
            Assert.Equal(("Amharic Radio", "Live now", Resource.Mipmap.am_icon), (notification.ContentTitle, notification.ContentText, notification.SmallIcon));
            Assert.Equal((Intent.ActionMain, Activity.PackageName), (notification.ContentIntent.Intent.Action, notification.ContentIntent.Intent.Package));

            NotificationManagerCompat.Posted.Clear();
            AppInfo.AppName = "Other Radio";
            service.OnHandleIntent(Activity, Message("New show"));
            // The shared static app name is restored before the assertion, so a failing assert
            // cannot leave other tests running under "Other Radio".
            AppInfo.AppName = AppNames.AmharicRadio;
            Assert.Empty(NotificationManagerCompat.Posted);
        }
    }
}
