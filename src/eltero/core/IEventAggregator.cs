/*
 * Publish/subscribe contract where events are keyed by type plus an optional id. Subscribers
 * receive observables, and managers bound to one event type publish that type.
 */
using System;

namespace eltero.core
{
    public interface IEventAggregator
    {
        IObservable<TEvent> GetEvent<TEvent>(string eventId = null);
        void Publish<TEvent>(TEvent evt, string eventId = null);
    }

    public interface IEventManager
    {
        string EventId { get; set; }
        Type For { get; }
    }

    public interface IEventManager<in TEvent> : IEventManager
    {
        void Publish(TEvent evt);
    }
}
