/*
 * Contract for the app's player, held in RadioApp.MediaPlayer: Play takes a MediaItem plus the app
 * name, the other calls control what is playing, and the properties report its state. Forward and
 * Rewind use 15 when no amount is given.
 */
using System.Threading.Tasks;
using RadioApp.Forms.Portable;

namespace SharedInterface.Portable {
    public interface IMediaPlayer {
        bool IsInitialized { get; }
        double Buffered { get; }
        bool IsBuffering { get; }
        bool IsPaused { get; }
        bool IsPlaying { get; }
        bool IsPrepared { get; }
        double Length { get; }
        double Position { get; }
        Task Forward(double forwardTo = 15);
        Task Pause(bool byUser = true);
        Task Play(MediaItem item, string appName);
        Task Resume();
        Task Rewind(double rewindTo = 15);
        Task Seek(double seekTo);
        void SetVolume(float volume);
        Task Stop();
        void UpdateNowPlaying();
    }
}
