/*
 * Payload structs for each step of an act's lifecycle. Load and unloaded carry only the act id,
 * and the others carry the act itself.
 */
namespace eltero.core
{
    public struct ActLoadEvent {
        public string actID;
    }
    public struct ActLoadedEvent {
        public IAct act;
    }
    public struct ActStartedEvent {
        public IAct act;
    }
    public struct ActStopedEvent {
        public IAct act;
    }
    public struct ActUnloadEvent {
        public IAct act;
    }
    public struct ActUnloadedEvent {
        public string actID;
    }
}
