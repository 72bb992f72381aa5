// Stand-in for HockeyApp's Android metrics: no event leaves the machine; each one tracked is kept.
using System.Collections.Generic;

namespace HockeyApp.Android.Metrics
{
    public static class MetricsManager
    {
        public static readonly List<KeyValuePair<string, IDictionary<string, string>>> Events =
            new List<KeyValuePair<string, IDictionary<string, string>>>();

        public static void TrackEvent(string eventName, IDictionary<string, string> properties = null) =>
            Events.Add(new KeyValuePair<string, IDictionary<string, string>>(eventName, properties));
    }
}
