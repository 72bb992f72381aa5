/*
 * Tests drive App.MediaPlayer against the ExoPlayer-backed CrossMediaManager fakes and check
 * device status, file metadata, the media notification, volume and the MESSAGE_PLAYER_STARTED
 * count. Work queued to the main thread is flushed with MainThread.RunPending before the device's
 * current file or the message count is read.
 */
using System;
using System.Threading.Tasks;
using Plugin.MediaManager;
using Plugin.MediaManager.Abstractions.Enums;
using Plugin.MediaManager.Abstractions.Implementations;
using Plugin.MediaManager.ExoPlayer;
using RadioApp.Forms.Portable;
using SharedInterface.Portable;
using SharedRadioLibrary.Droid2;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using App = RadioApp.Forms.Portable.RadioApp;

namespace Tests
{
    public class PlayerTests : AppTest
    {
        /// <summary>
        /// Typed as the ExoPlayer implementation so tests can set Duration and Buffered directly on
        /// the device.
        /// </summary>
        static ExoPlayerAudioImplementation Device => CrossMediaManager.Current.AudioPlayer;

        static readonly MediaItem Show = new MediaItem {
            Url = "http://radio.test/show.mp3", Title = "Show", ImageUrl = "http://radio.test/show.png", Artist = "Wengel", SubTitle = "Sermons"
        };

        [Fact]
        public async Task PlayPauseResumeAndStop()
        {
            var unplayed = new MediaManagerPlayer();
            // A player that was never given a file reports every state flag as false.
            Assert.False(unplayed.IsPlaying || unplayed.IsPaused || unplayed.IsBuffering || unplayed.IsPrepared);
            Assert.Equal(0, unplayed.Position + unplayed.Length + unplayed.Buffered);

            var started = 0;
            // Counts started messages so the test can check that a resume raises exactly one.
            MessagingCenter.Subscribe<IMediaPlayer>(this, AppMessages.MESSAGE_PLAYER_STARTED, _ => started++);
            var player = App.MediaPlayer;
            await player.Play(Show, AppNames.WengelRadio);
            await player.Play(Show, AppNames.WengelRadio);
            MainThread.RunPending();
            var file = (MediaFile)Device.CurrentFile;
            var metadata = (MediaFileMetadata)file.Metadata;
            // An .mp3 url maps to MediaFileType.Other, and the item's ImageUrl and SubTitle appear
            // as AlbumArt and Album.
            Assert.Equal(("http://radio.test/show.mp3", MediaFileType.Other), (file.Url, file.Type));
            Assert.Equal(("Show", "http://radio.test/show.png", "Wengel", "Sermons"),
                (metadata.Title, metadata.AlbumArt, metadata.Artist, metadata.Album));
            Assert.True(player.IsPrepared && player.IsPlaying);

            // Reset so that only messages raised by the pause and resume below are counted.
            started = 0;
            await player.Pause();
            Assert.True(player.IsPaused);
            await player.Resume();
            MainThread.RunPending();
            Assert.True(player.IsPlaying);
            Assert.Equal(1, started);

            await player.Pause();
            Device.Duration = TimeSpan.FromMinutes(3);
            // Play with a null item while paused continues the current file rather than failing.
            await player.Play(null, AppNames.WengelRadio);
            Assert.True(player.IsPlaying);
            await player.Stop();
            Assert.Equal(MediaPlayerStatus.Stopped, Device.Status);
            // Stop also hides the media notification.
            Assert.False(CrossMediaManager.Current.MediaNotificationManager.Showing);
            // MessagingCenter keeps the subscription, so without this, later plays in other tests
            // would keep calling this closure.
            MessagingCenter.Unsubscribe<IMediaPlayer>(this, AppMessages.MESSAGE_PLAYER_STARTED);
        }

        [Fact]
        public async Task SeekForwardRewindAndVolume()
        {
            var player = App.MediaPlayer;
            await player.Play(new MediaItem { Url = "/music/show.wav" }, AppNames.WengelRadio);
            MainThread.RunPending();
            // A .wav path is given MediaFileType.Video, unlike the .mp3 above.
            Assert.Equal(MediaFileType.Video, ((MediaFile)Device.CurrentFile).Type);
            Device.Duration = TimeSpan.FromMinutes(3);
            Device.Buffered = TimeSpan.FromSeconds(30);

            await player.Seek(100);
            Assert.Equal(100, player.Position);
            await player.Forward();
            // Forward without an argument moves 15 seconds: 100 becomes 115, and Rewind(15) brings
            // it back to 100.
            Assert.Equal(115, player.Position);
            await player.Rewind(15);
            Assert.Equal(100, player.Position);
            player.SetVolume(0.5f);
            Assert.Equal(0.5f, CrossMediaManager.Current.VolumeManager.CurrentVolume);
            // Length and Buffered are read from the device in seconds: 3 minutes gives 180, and 30
            // seconds gives 30.
            Assert.Equal((180, 30), (player.Length, player.Buffered));
        }
    }
}
