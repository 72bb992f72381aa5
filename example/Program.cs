/*
 * Runs one start-up and download-and-play pass from the console. It points HOME at a temp folder
 * holding Documents so the app's files land there, builds the Forms activity and sets the static
 * services on RadioApp, then parses the feed whose URI is the first argument. The first item's
 * media is downloaded under id "1" and looked up again by ID 1. The item's Url is swapped for the
 * local path before the player plays it and then stops it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using AndroidSharedRadioLibrary;
using RadioApp.Forms.Portable;
using RadioWebApp.Models;
using SharedInterface.Portable;
using SharedRadioLibrary.Droid2;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using App = RadioApp.Forms.Portable.RadioApp;

namespace Example
{
    /// <summary>
    /// The app's part and no more: starts the platform and the services, then reads the feed named
    /// on the command line, downloads its first item and plays the download.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Prints one line per report: an error wins over a cancel, and a cancel wins over counts.
        /// A report built as ("a.mp3", 512, 2048) prints "downloaded 512 of 2048 bytes".
        /// </summary>
        class PrintProgress : IProgress<DownloadBytesProgress>
        {
            public void Report(DownloadBytesProgress p) => Console.WriteLine(
                p.Error != null ? "download failed: " + p.Error.Message
                : p.IsCanceled ? "download canceled"
                : "downloaded " + p.BytesReceived + " of " + p.TotalBytes + " bytes");
        }

        static async Task Main(string[] args)
        {
            // The app's files live in Documents, which .NET finds only where that folder exists.
            var home = Path.Combine(Path.GetTempPath(), "radio-example");
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);

            Forms.Init(new Activity("com.radio.wengel", "1.0"));
            AppInfo.AppName = AppNames.WengelRadio;
            App.CurrentAppInfo = new AppInfo { AppVersion = "1.0" };
            App.GenericService = new GenericService_Android();
            App.MediaPlayer = new MediaManagerPlayer();

            // With no argument, args[0] throws IndexOutOfRangeException before any request is
            // made.
            var items = await App.GenericService.ParseRSS(new Uri(args[0]), new MediaItem { Title = "Sermons" }, new FeedSource { Name = AppNames.WengelRadio });
            foreach (var item in items)
                Console.WriteLine("item: " + item.Title + " <" + item.Url + ">");

            var downloader = new FileDownloader();
            await downloader.CreateDownloadTask(items[0].Url, "1", new PrintProgress());
            // Single throws InvalidOperationException unless exactly one downloaded item has ID 1,
            // the id that was passed as the string "1" to the download.
            var downloaded = downloader.GetDownloadedItems().Single(i => i.ID == 1);
            Console.WriteLine("downloaded item " + downloaded.ID + ": " + downloaded.DownloadedUrlPath + " (" + downloaded.DownloadStatus + ")");

            var listener = new object();
            // Subscribed before Play so that a start message sent while Play runs is printed.
            MessagingCenter.Subscribe<IMediaPlayer>(listener, AppMessages.MESSAGE_PLAYER_STARTED, _ => Console.WriteLine("player started"));
            // Points the item at the local file, so the player plays the download rather than the
            // feed's URL.
            items[0].Url = downloaded.DownloadedUrlPath;
            await App.MediaPlayer.Play(items[0], AppInfo.AppName);
            MainThread.RunPending();
            Console.WriteLine("playing " + items[0].Title + ": " + App.MediaPlayer.IsPlaying);
            await App.MediaPlayer.Stop();
        }
    }
}
