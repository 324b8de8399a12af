/*
 * Fixed message passed through MessageBus: a topic, the sender, and an optional keyed payload that
 * is null when not given.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Game.Component.MBus
{
    public class Event
    {
        public readonly IDictionary<string, object> Data;
        public readonly object Origin;
        public readonly Topic Topic;

        public Event(Topic topic, object origin, IDictionary<string, object> data = null)
        {
            Topic = topic;
            Origin = origin;
            Data = data;
        }
    }
}
