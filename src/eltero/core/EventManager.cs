/*
 * Holds the subject behind one event type and works out the identifier it is filed under, taken
 * from an explicit value or else from an EventId attribute on the event type.
 */
using System;
using System.Linq;

namespace eltero.core
{
    public class EventId : Attribute
    {
        public string Identifier { get; set; }

        public EventId(string identifier) => Identifier = identifier;

        public EventId() {}
    }
    
    public class EventManager<TEvent>: IEventManager<TEvent>
    {
        private UniRx.Subject<TEvent> _eventSubject;

        private string _eventId;
        public UniRx.Subject<TEvent> EventSubject
        {
            get => _eventSubject ?? (_eventSubject = new UniRx.Subject<TEvent>());
            set => _eventSubject = value;
        }

        public string EventId
        {
            get
            {

                if (!string.IsNullOrEmpty(_eventId))
                    return _eventId;

                // Read only while no identifier is set; a found attribute's value is cached in the
                // field.
                if (For.GetCustomAttributes(typeof(EventId), true).FirstOrDefault() is eltero.core.EventId eventId)
                {
                    return _eventId = eventId.Identifier;
                }

                return _eventId;
            }
            set => _eventId = value;
        }

        public Type For => typeof(TEvent);
        
        public void Publish(TEvent evt)
        {
            // Nothing is sent unless EventSubject was read first, since only its getter creates
            // the subject.
            _eventSubject?.OnNext(evt);
        }
    }
}
