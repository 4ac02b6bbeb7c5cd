/*
 * Pairs a ConnectionEventType with a free-text message about that event.
 */
namespace brareTro.Events
{
    public class ConnectionMessage
    {
        public virtual ConnectionEventType ConnectionEvent { get; set; }

        public virtual string EventMessage { get; set; }
    }
}
