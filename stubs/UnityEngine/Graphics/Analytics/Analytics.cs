// Stand-in for Unity: UnityEngine.Analytics.Analytics. Sends nothing; records every custom event in
// Analytics.events (stand-in extra), which tests and the host can read; Engine.Reset clears it.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        // Each event's name and a copy of its data (null when sent without data).
        public static readonly List<(string name, Dictionary<string, object> data)> events =
            new List<(string, Dictionary<string, object>)>();

        static Analytics()
        {
            Engine.OnReset += () => events.Clear();
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            events.Add((customEventName, eventData != null ? new Dictionary<string, object>(eventData) : null));
            return AnalyticsResult.Ok;
        }
    }
}
