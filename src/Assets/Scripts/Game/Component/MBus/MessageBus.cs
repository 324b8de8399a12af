/*
 * Synchronous publish-subscribe keyed by Topic: handlers run in subscription order before Publish
 * returns.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Game.Component.MBus
{
    public class MessageBus
    {
        private readonly Dictionary<Topic, List<Subscriber>> _subscribers;

        public MessageBus()
        {
            _subscribers = new Dictionary<Topic, List<Subscriber>>();
            // A list is made for every Topic value up front, so Subscribe and Publish never meet a
            // missing key.
            foreach (Topic topic in System.Enum.GetValues(typeof(Topic)))
                _subscribers.Add(topic, new List<Subscriber>());
        }

        public void Subscribe(Topic topic, Subscriber subscriber)
        {
            _subscribers[topic].Add(subscriber);
        }

        public void Unsubscribe(Topic topic, Subscriber subscriber)
        {
            _subscribers[topic].Remove(subscriber);
        }

        public void Publish(Event anEvent)
        {
            var subscribers = _subscribers[anEvent.Topic];
            // A subscriber added twice is called twice. Changing this topic's list from inside
            // OnEvent would break the foreach.
            foreach (var subscriber in subscribers) subscriber.OnEvent(anEvent);
        }
    }
}
