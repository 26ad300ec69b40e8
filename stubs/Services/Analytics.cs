// Stands in for the Mixpanel analytics service (the mixpanel plug-in's Mixpanel.Track), a plain stand-in: nothing is
// sent anywhere. It records the events it is given, in order, so a test can read what the game tracked.
using System.Collections.Generic;

namespace mixpanel
{
    public static class Mixpanel
    {
        public struct TrackedEvent
        {
            public string name;
            public Value properties;
        }

        static readonly List<TrackedEvent> s_Events = new List<TrackedEvent>();

        // Records one event with its properties.
        public static void Track(string eventName, Value properties)
        {
            lock (s_Events)
                s_Events.Add(new TrackedEvent { name = eventName, properties = properties });
        }

        // The events tracked so far, oldest first.
        public static List<TrackedEvent> Events
        {
            get { lock (s_Events) return new List<TrackedEvent>(s_Events); }
        }

        public static void Reset()
        {
            lock (s_Events)
                s_Events.Clear();
        }
    }
}
