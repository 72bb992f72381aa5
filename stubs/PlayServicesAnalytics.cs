// Stand-in for Google Play Services analytics (Android.Gms.Analytics): no hit leaves the machine.
// A tracker keeps each hit it sends and, at LogLevel Verbose, writes it on standard output.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Android.Gms.Analytics
{
    public enum LogLevel { Verbose, Info, Warning, Error }

    public class Logger
    {
        public LogLevel LogLevel { get; set; } = LogLevel.Warning;
    }

    public class GoogleAnalytics
    {
        static GoogleAnalytics instance;

        public Logger Logger { get; } = new Logger();

        public static GoogleAnalytics GetInstance(Context context) => instance ??= new GoogleAnalytics();

        public Tracker NewTracker(string trackingId) => new Tracker(trackingId, Logger);
    }

    public class Tracker
    {
        readonly Logger logger;
        string screenName;

        public Tracker(string trackingId, Logger logger)
        {
            TrackingId = trackingId;
            this.logger = logger;
        }

        public string TrackingId { get; }
        public bool ExceptionReporting { get; private set; }
        public List<IDictionary<string, string>> Hits { get; } = new List<IDictionary<string, string>>();

        /// <summary>
        /// In this stub this only sets a flag; the real tracker, once enabled, installs a handler
        /// that reports uncaught exceptions.
        /// </summary>
        public void EnableExceptionReporting(bool enable) => ExceptionReporting = enable;

        public void SetScreenName(string screenName) => this.screenName = screenName;

        public void Send(IDictionary<string, string> hit)
        {
            var sent = new Dictionary<string, string>(hit) { ["&tid"] = TrackingId };
            if (screenName != null)
                sent["&cd"] = screenName;
            Hits.Add(sent);
            if (logger.LogLevel == LogLevel.Verbose)
                Console.WriteLine("GAv4: hit " + string.Join(", ", sent.Select(p => p.Key + "=" + p.Value)));
        }
    }

    public class HitBuilders
    {
        public class ExceptionBuilder
        {
            readonly Dictionary<string, string> hit = new Dictionary<string, string> { ["&t"] = "exception" };

            public ExceptionBuilder SetDescription(string description)
            {
                hit["&exd"] = description;
                return this;
            }

            public ExceptionBuilder SetFatal(bool fatal)
            {
                hit["&exf"] = fatal ? "1" : "0";
                return this;
            }

            public IDictionary<string, string> Build() => hit;
        }

        public class ScreenViewBuilder
        {
            public IDictionary<string, string> Build() => new Dictionary<string, string> { ["&t"] = "screenview" };
        }
    }
}
