/*
 * Routes events to EventManager objects kept per event type or per identifier, each of which wraps
 * a subject. GetEvent finds or creates the manager and hands out its subject for subscribing.
 * Publish only looks managers up, so an event published before any GetEvent call for its type or
 * identifier is dropped. Both methods search the identifier table first when an identifier is
 * given, and fall back to the type table.
 */
using System;
using System.Collections.Generic;

namespace eltero.core
{
    public class EventAggregator: IEventAggregator
    {
        private Dictionary<Type, IEventManager> _managers;
        private Dictionary<string, IEventManager> _managersById;

        /// <summary>
        /// Created on first read, so the lookups never meet a null table; assigning replaces the
        /// table as a whole.
        /// </summary>
        public Dictionary<Type, IEventManager> Managers
        {
            get => _managers ?? (_managers = new Dictionary<Type, IEventManager>());
            set => _managers = value;
        }

        public Dictionary<string, IEventManager> ManagersById
        {
            get => _managersById ?? (_managersById = new Dictionary<string, IEventManager>());
            set => _managersById = value;
        }

        /// <summary>
        /// Returns an IObservable for an event type. OnNext event will trigger every 
        /// time a new event raises.
        /// </summary>
        /// <returns><see cref="IObservable{T}"/></returns>
        public IObservable<TEvent> GetEvent<TEvent>(string eventId = null)
        {
            IEventManager eventManager = null;
            var isEventId = !string.IsNullOrEmpty(eventId);

            if (isEventId)
            {
                ManagersById.TryGetValue(eventId, out eventManager);
            }

            // Also reached when an identifier was given but is not filed yet: an existing manager
            // for the type is then returned, and no new manager is made for the identifier.
            if (eventManager == null)
            {
                var type = typeof(TEvent);
                
                if (!Managers.TryGetValue(type, out eventManager))
                {
                    eventManager = new EventManager<TEvent>();

                    if (isEventId)
                    {
                        eventManager.EventId = eventId;
                        ManagersById.Add(eventId, eventManager);
                    }
                    else
                    {
                        Managers.Add(type, eventManager);
                        // EventId falls back to an EventId attribute on TEvent, so an attributed
                        // type is also reachable by that identifier; Add throws if another manager
                        // already holds it.
                        var idKey = eventManager.EventId;
                        if (!string.IsNullOrEmpty(idKey))
                        {
                            ManagersById.Add(idKey, eventManager);
                        }
                    }
                    
                    

                }
                
                
            }

            var em = (EventManager<TEvent>) eventManager;

            return em.EventSubject;
        }

        public void Publish<TEvent>(TEvent evt, string eventId = null)
        {
         
            IEventManager eventManager = null;
            var isEventId = !string.IsNullOrEmpty(eventId);

            if (isEventId)
            {
                ManagersById.TryGetValue(eventId, out eventManager);
            }

            if (eventManager == null)
            {
                var type = typeof(TEvent);
                
                if (!Managers.TryGetValue(type, out eventManager))
                {
                    return;
                }
            }

            var em = (IEventManager<TEvent>) eventManager;
            
            em.Publish(evt);
        }
    }
}
