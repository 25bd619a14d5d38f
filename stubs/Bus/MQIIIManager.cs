// Stand-in for the bus connection manager (Atf.MQIII): the in-process bus is always connected, so it
// never raises its event.
namespace Atf.MQIII
{
    public enum MQIIIEventStatus
    {
        CONNECTED,
        Connected,
        DIS_CONNECT,
        Reconnected,
        RECONNECT_SUCCESS,
        RECONNECT_FAIL_CONNECTION_CLOSED
    }

    public class MQIIIManager
    {
        public delegate void OnMQConnectionEventDelegate(string appName, MQIIIEventStatus status);

        public static MQIIIManager Instance { get; } = new MQIIIManager();

        public event OnMQConnectionEventDelegate MQConnectionEvent;
    }
}
