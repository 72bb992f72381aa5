/*
 * Gives every test class one app started as on Android: the static constructor points HOME at a
 * fresh temporary folder, names the app, runs Forms.Init on an Activity and installs the Android
 * services, all of which persist in static state across tests. Each test's constructor resets app
 * info and the network flag and drains the main-thread queue. LoopbackServer lets tests fetch
 * fixed bodies over real HTTP.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Android.App;
using AndroidSharedRadioLibrary;
using RadioApp.Forms.Portable;
using SharedRadioLibrary.Droid2;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using App = RadioApp.Forms.Portable.RadioApp;

// The tests share the app's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the app as it starts on Android, once, and puts back its settings before each test.
    /// </summary>
    public abstract class AppTest
    {
        protected static readonly Activity Activity = new Activity("com.radio.amharic", "2.4.1");
        protected static readonly string AppFolder;

        static AppTest()
        {
            // A Guid in the folder name keeps each run's files apart; Documents is created up
            // front because the tests expect the app's files under it.
            var home = Path.Combine(Path.GetTempPath(), "radio-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            AppInfo.AppName = AppNames.AmharicRadio;
            // Built after AppName is set and from the same HOME, so it names the folder that the
            // download and database tests expect the app to write to.
            AppFolder = Path.Combine(home, "Documents", AppInfo.AppName);
            // Forms.Init runs before the services are set so that Forms.Context and the
            // main-thread queue exist before any service call uses them.
            Forms.Init(Activity);
            App.GenericService = new GenericService_Android();
            App.MediaPlayer = new MediaManagerPlayer();
        }

        protected AppTest()
        {
            // A fresh AppInfo for each test undoes the ad unit ids, crash trackers and shopping
            // models that earlier tests set; only its tracking id is preset.
            App.CurrentAppInfo = new AppInfo { GATrackingId = "UA-1-1" };
            Android.Net.ConnectivityManager.NetworkOn = true;
            // Drains work that an earlier test posted but never ran, such as an ad's answer, so it
            // cannot fire inside this test.
            MainThread.RunPending();
        }

        protected static Android.Gms.Analytics.Tracker Tracker => GenericService_Android.getTracker();

        /// <summary>
        /// The description of the newest hit; this fails if no hit has been sent yet or if the
        /// newest hit has no description.
        /// </summary>
        protected static string LastReport => Tracker.Hits[Tracker.Hits.Count - 1]["&exd"];
    }

    /// <summary>
    /// An HTTP server of the test's own on loopback: each path its body, anything else a 404.
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, byte[]> bodies;
        readonly int port = FreePort();

        public LoopbackServer(Dictionary<string, byte[]> bodies)
        {
            this.bodies = bodies;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // Serve runs on the thread pool for the server's life; once Dispose closes the
            // listener, the pending GetContextAsync fails and the loop ends with it.
            Task.Run(Serve);
        }

        public string Url(string path) => "http://127.0.0.1:" + port + path;

        static int FreePort()
        {
            // Binding port 0 lets the OS pick a free port, which is read back and released so the
            // HttpListener can bind to it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return free;
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                // Only the path is matched, so a query string is ignored: /rss?x=1 gets the /rss
                // body.
                if (bodies.TryGetValue(context.Request.Url.AbsolutePath, out var body))
                {
                    // The length is set before writing so the response carries Content-Length; the
                    // download tests expect TotalBytes to equal the body's length.
                    context.Response.ContentLength64 = body.Length;
                    await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                }
                else
                    context.Response.StatusCode = 404;
                // Closing each response ends it for the client; the loop then waits for the next
                // request.
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }
}
