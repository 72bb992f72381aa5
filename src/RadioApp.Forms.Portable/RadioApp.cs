using SharedInterface.Portable;

namespace RadioApp.Forms.Portable {
    /// <summary>
    /// The services that the app sets at its start and the platform code reads back.
    /// </summary>
    public static class RadioApp {
        public static IGenericService GenericService { get; set; }
        public static AppInfo CurrentAppInfo { get; set; }
        public static IMediaPlayer MediaPlayer { get; set; }
    }

    public static class AppMessages {
        public const string MESSAGE_PLAYER_STARTED = "MESSAGE_PLAYER_STARTED";
    }
}
