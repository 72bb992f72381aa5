/*
 * Adapts a single shared cross-platform media manager to the app's IMediaPlayer interface. The
 * static constructor runs InitPlayer once, installing an ExoPlayer audio player with request
 * headers and caching the manager in a static field that every instance shares. Play turns a
 * MediaItem into a media file, subscribes to status changes, starts playback on the main thread
 * and marks the instance initialized; until then most queries return false or 0. When the status
 * reaches Playing, IsPrepared becomes true and a player-started message goes out through
 * MessagingCenter.
 */
using RadioApp.Forms.Portable;
using Plugin.MediaManager;
using Plugin.MediaManager.Abstractions.EventArguments;
using SharedInterface.Portable;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.Generic;
using Plugin.MediaManager.Abstractions;
using Plugin.MediaManager.Abstractions.Enums;
using Plugin.MediaManager.ExoPlayer;
using Plugin.MediaManager.Abstractions.Implementations;

namespace SharedRadioLibrary.Droid2
{
    
    public class MediaManagerPlayer : IMediaPlayer
    {
        /// <summary>
        /// Set only by Play with a non-null item, and it gates every status and position query.
        /// </summary>
        bool isInitialized = false;

        /// <summary>
        /// Static, so all instances drive the same manager; it is assigned only in InitPlayer.
        /// </summary>
        static IMediaManager mediaManager;

        public MediaManagerPlayer()
        {          
            IsPrepared = false;
        }

        /// <summary>
        /// The last file handed to the manager; the resume path in Play needs it to be non-null.
        /// </summary>
        IMediaFile currentMedia;

        static MediaManagerPlayer()
        {            
            InitPlayer();
          
        }

        public static void InitPlayer()
        {
            // Once cached, later calls return at once, so the Play fallback never replaces the
            // installed audio player.
            if (mediaManager != null)
                return;

            // The cast lets the ExoPlayer player share the current implementation's session
            // manager; if Current is another type, the cast throws InvalidCastException.
            var exoAudioPlayer = new ExoPlayerAudioImplementation((
              (MediaManagerImplementation)CrossMediaManager.Current).MediaSessionManager);
            exoAudioPlayer.RequestHeaders = new Dictionary<string, string>() { { "Test", "1234" } };
            // The player is installed before caching, so the cached manager already plays through
            // ExoPlayer.
            CrossMediaManager.Current.AudioPlayer = exoAudioPlayer;

            mediaManager = CrossMediaManager.Current;
        }

        public bool IsInitialized {
            get { return isInitialized && mediaManager != null && mediaManager.AudioPlayer != null; }
        }
        public double Buffered => IsInitialized ? mediaManager.AudioPlayer.Buffered.TotalSeconds : 0;
       
        public bool IsBuffering
        {
            get { return IsInitialized && mediaManager.Status == MediaPlayerStatus.Buffering; }
        }

        public bool IsPaused
        {
            get { return IsInitialized && mediaManager.AudioPlayer.Status == MediaPlayerStatus.Paused; }
        }

        public bool IsPlaying {
            get { return IsInitialized && mediaManager.AudioPlayer.Status == MediaPlayerStatus.Playing; }
        }



        public bool IsPrepared { get; private set; }

        /// <summary>
        /// Both report seconds, for example a Duration of 3 minutes gives 180; before the first
        /// Play both give 0.
        /// </summary>
        public double Length => IsInitialized  ? mediaManager.Duration.TotalSeconds : 0;

        public double Position => IsInitialized  ? mediaManager.Position.TotalSeconds : 0;

        public async Task Forward(double forwardTo=15)
        {
            if (IsInitialized)
            {
                // The offset is added to the current position, for example 40 s plus the default
                // 15 seeks to 55 s.
                await mediaManager.Seek(mediaManager.Position.Add(TimeSpan.FromSeconds(forwardTo)));
            }
        }

        public async Task Pause(bool byUser = true)
        {
            if (IsInitialized) await mediaManager.Pause();
        }

        public async Task Play(MediaItem item, string appName)
        {
            if (mediaManager == null) InitPlayer();
            // A null item means resume: PlayPause toggles only if a file was played before and its
            // duration is positive, otherwise nothing happens.
            if (item == null)
            {
                // are we resuming?
                if (currentMedia != null && mediaManager.Duration > TimeSpan.Zero)
                {
                    await mediaManager.PlayPause();
                }
    
                return;
            }
            MediaFileType mediaFileType = MediaFileType.Other;

            if (!item.Url.StartsWith("http")) mediaFileType = MediaFileType.Video;
            // Removed first, so repeated plays keep one handler.
            mediaManager.StatusChanged -= OnStatusChanged;
            mediaManager.StatusChanged += OnStatusChanged;
            // AbsoluteUri normalizes the URLs; a relative or malformed string makes the Uri
            // constructor throw.
            IMediaFileMetadata metadata = new MediaFileMetadata()
            {
                Title = item.Title,
                AlbumArt = item.ImageUrl != null ? new Uri(item.ImageUrl).AbsoluteUri : null,
                Artist = item.Artist,
                Album = item.SubTitle,
            };
            currentMedia = new MediaFile()
            {
                Url = new Uri(item.Url).AbsoluteUri,
                Type = mediaFileType,
                MetadataExtracted = true,
                Metadata = metadata
            };
             
          // Playback is queued on the main thread and not awaited, so Play returns and sets
          // isInitialized before playback starts.
          Device.BeginInvokeOnMainThread(async () => await mediaManager.Play(currentMedia));

            isInitialized = true;
        }

        void OnStatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Only the Playing status acts, and nothing here resets IsPrepared to false
            // afterwards.
            if (e.Status == MediaPlayerStatus.Playing)
            {
                IsPrepared = true;
                Device.BeginInvokeOnMainThread(() =>
                 MessagingCenter.Send<IMediaPlayer>(RadioApp.Forms.Portable.RadioApp.MediaPlayer,
                                           AppMessages.MESSAGE_PLAYER_STARTED));
            }
        }

        public async Task Resume()
        {
            await mediaManager.PlayPause();            
        }

        public async Task Rewind(double rewindTo = 15)
        {
            await mediaManager.Seek(mediaManager.Position.Subtract(TimeSpan.FromSeconds(rewindTo)));
        }


        public async Task Seek(double seekTo)
        {
            await mediaManager.Seek(TimeSpan.FromSeconds(seekTo));
        }

        public void SetVolume(float volume)
        {
            mediaManager.VolumeManager.CurrentVolume = volume;
        }

        public async Task Stop()
        {
            try
            {
                if (mediaManager != null)
                {
                    await mediaManager.Stop();
                    if (mediaManager.MediaNotificationManager != null)
                        mediaManager.MediaNotificationManager.StopNotifications();
                }
            }
            catch (Exception ex)
            {
                // The exception is reported and swallowed, so Stop never throws to its caller.
                RadioApp.Forms.Portable.RadioApp.GenericService.ReportException(ex, false);
            }
        }

        /// <summary>
        /// The body is empty, so calls have no effect.
        /// </summary>
        public void UpdateNowPlaying()
        {
        }
    }
}
