// Stand-in for the Unity Socket.IO asset's SocketIO.SocketIOEvent: an event name and its data.
namespace SocketIO
{
    public class SocketIOEvent
    {
        public string name;
        public JSONObject data;

        public SocketIOEvent(string name, JSONObject data = null) { this.name = name; this.data = data; }
    }
}
