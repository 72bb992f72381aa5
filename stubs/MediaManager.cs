// Stand-in for Plugin.MediaManager on Android with its ExoPlayer audio player: a plain player
// device that decodes and sounds nothing. It keeps its state (the file, status, position,
// duration, buffered, volume) and raises each status change through StatusChanged; the host sets
// the duration and buffered time that real media would report.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.MediaManager.Abstractions;
using Plugin.MediaManager.Abstractions.Enums;
using Plugin.MediaManager.Abstractions.EventArguments;
using Plugin.MediaManager.ExoPlayer;

namespace Plugin.MediaManager.Abstractions.Enums
{
    public enum MediaPlayerStatus { Stopped, Paused, Playing, Loading, Buffering, Failed }

    public enum MediaFileType { Other, Audio, Video }
}

namespace Plugin.MediaManager.Abstractions.EventArguments
{
    public class StatusChangedEventArgs : EventArgs
    {
        public StatusChangedEventArgs(MediaPlayerStatus status)
        {
            Status = status;
        }

        public MediaPlayerStatus Status { get; }
    }

    public delegate void StatusChangedEventHandler(object sender, StatusChangedEventArgs e);
}

namespace Plugin.MediaManager.Abstractions
{
    // The player reads no member through these; the files are MediaFile and MediaFileMetadata.
    public interface IMediaFileMetadata { }

    public interface IMediaFile { }

    public interface IMediaManager
    {
        ExoPlayerAudioImplementation AudioPlayer { get; set; }
        VolumeManager VolumeManager { get; }
        MediaNotificationManager MediaNotificationManager { get; }
        MediaPlayerStatus Status { get; }
        TimeSpan Duration { get; }
        TimeSpan Position { get; }
        event StatusChangedEventHandler StatusChanged;
        Task Play(IMediaFile mediaFile);
        Task Pause();
        Task PlayPause();
        Task Stop();
        Task Seek(TimeSpan position);
    }

    public class VolumeManager
    {
        public float CurrentVolume { get; set; } = 1;
    }

    public class MediaNotificationManager
    {
        public bool Showing { get; internal set; }

        public void StopNotifications() => Showing = false;
    }
}

namespace Plugin.MediaManager.Abstractions.Implementations
{
    public class MediaFileMetadata : IMediaFileMetadata
    {
        public string Title { get; set; }
        public object AlbumArt { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
    }

    public class MediaFile : IMediaFile
    {
        public string Url { get; set; }
        public MediaFileType Type { get; set; }
        public bool MetadataExtracted { get; set; }
        public IMediaFileMetadata Metadata { get; set; }
    }
}

namespace Plugin.MediaManager.ExoPlayer
{
    public class ExoPlayerAudioImplementation
    {
        public ExoPlayerAudioImplementation(MediaSessionManager sessionManager)
        {
            SessionManager = sessionManager;
        }

        public MediaSessionManager SessionManager { get; }
        public Dictionary<string, string> RequestHeaders { get; set; }
        public IMediaFile CurrentFile { get; private set; }
        public MediaPlayerStatus Status { get; private set; }
        /// <summary>
        /// Position stays wherever Play, Seek or Stop put it in this stub, while the plugin's
        /// position advances as the media plays.
        /// </summary>
        public TimeSpan Position { get; private set; }
        public TimeSpan Duration { get; set; }
        public TimeSpan Buffered { get; set; }

        public event StatusChangedEventHandler StatusChanged;

        // Plays the file given, or resumes the current one for null.
        public Task Play(IMediaFile mediaFile)
        {
            if (mediaFile != null) {
                CurrentFile = mediaFile;
                Position = TimeSpan.Zero;
            }
            // Status jumps straight to Playing and the task completes at once here; the plugin's
            // player reports Buffering while media loads.
            return SetStatus(MediaPlayerStatus.Playing);
        }

        public Task Pause() => SetStatus(MediaPlayerStatus.Paused);

        public Task Stop()
        {
            Position = TimeSpan.Zero;
            return SetStatus(MediaPlayerStatus.Stopped);
        }

        public Task Seek(TimeSpan position)
        {
            Position = position;
            return Task.CompletedTask;
        }

        Task SetStatus(MediaPlayerStatus status)
        {
            Status = status;
            StatusChanged?.Invoke(this, new StatusChangedEventArgs(status));
            return Task.CompletedTask;
        }
    }
}

namespace Plugin.MediaManager
{
    public class MediaSessionManager { }

    public static class CrossMediaManager
    {
        public static IMediaManager Current { get; } = new MediaManagerImplementation();
    }

    // All media go through AudioPlayer.
    public class MediaManagerImplementation : IMediaManager
    {
        public MediaManagerImplementation()
        {
            AudioPlayer = new ExoPlayerAudioImplementation(MediaSessionManager);
        }

        public MediaSessionManager MediaSessionManager { get; } = new MediaSessionManager();
        public ExoPlayerAudioImplementation AudioPlayer { get; set; }
        public VolumeManager VolumeManager { get; } = new VolumeManager();
        public MediaNotificationManager MediaNotificationManager { get; } = new MediaNotificationManager();
        public MediaPlayerStatus Status => AudioPlayer.Status;
        public TimeSpan Duration => AudioPlayer.Duration;
        public TimeSpan Position => AudioPlayer.Position;

        public event StatusChangedEventHandler StatusChanged {
            add { AudioPlayer.StatusChanged += value; }
            remove { AudioPlayer.StatusChanged -= value; }
        }

        public Task Play(IMediaFile mediaFile)
        {
            // Showing is only a flag in this stub, while the plugin posts a media notification.
            MediaNotificationManager.Showing = true;
            return AudioPlayer.Play(mediaFile);
        }

        public Task Pause() => AudioPlayer.Pause();

        public Task PlayPause() => Status == MediaPlayerStatus.Playing ? Pause() : Play(null);

        public Task Stop() => AudioPlayer.Stop();

        public Task Seek(TimeSpan position) => AudioPlayer.Seek(position);
    }
}
