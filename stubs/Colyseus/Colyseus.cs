// Replaces the Colyseus Unity client (namespace Colyseus): rooms over a framework WebSocket to stubs/Servers/RoomServer, written for this game's room scripts.
// Wire format: UTF-8 JSON text frames, one object each.
//   client -> server: {"op":"join"|"create","room":name,"options":{..}} first, then {"op":"msg","type":t,"message":m} (message absent for Send(type)); a close frame is a leave.
//   server -> client: {"op":"joined","roomId":id,"sessionId":sid,"state":{..}}, {"op":"state","state":{..}} (whole state after each change),
//   {"op":"msg","type":t,"message":m}, {"op":"error","code":c,"message":text}. State objects use the schema field names; a dropped socket leaves with 1006.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using SchemaBase = Colyseus.Schema.Schema;

namespace Colyseus
{
    public abstract class ColyseusManager<T> : MonoBehaviour where T : ColyseusManager<T>
    {
        // Host-facing: the room server's WebSocket address, e.g. ws://127.0.0.1:2567 (read at each join).
        public string colyseusServerAddress;

        protected static T _instance;
        public static T Instance => _instance;
        protected ColyseusClient client;

        protected virtual void Awake() { _instance = (T)this; }

        protected void InitializeClient() { client = new ColyseusClient(() => colyseusServerAddress); }
    }

    public class ColyseusClient
    {
        readonly Func<string> endpoint;

        /// <summary>
        /// Internal, and takes a function that Open calls at each join, so a changed
        /// colyseusServerAddress applies to the next room; the Colyseus client's constructor is
        /// public and takes the address itself.
        /// </summary>
        internal ColyseusClient(Func<string> endpoint) { this.endpoint = endpoint; }

        public Task<ColyseusRoom<T>> Join<T>(string roomName, Dictionary<string, object> options = null) where T : SchemaBase => Open<T>("join", roomName, options);
        public Task<ColyseusRoom<T>> Create<T>(string roomName, Dictionary<string, object> options = null) where T : SchemaBase => Open<T>("create", roomName, options);

        /// <summary>
        /// Opens the WebSocket straight to the configured address, names the room and options in
        /// the first frame, then waits for the joined or error reply; the Colyseus client first
        /// reserves a seat through HTTP matchmaking and opens the socket only afterwards.
        /// </summary>
        async Task<ColyseusRoom<T>> Open<T>(string op, string roomName, Dictionary<string, object> options) where T : SchemaBase
        {
            var room = new ColyseusRoom<T>();
            await room.Connect(new Uri(endpoint()), op, roomName, options).ConfigureAwait(false);
            return room;
        }
    }

    public class ColyseusRoom<T> where T : SchemaBase
    {
        public string Id { get; private set; }
        public string SessionId { get; private set; }
        public T State { get; } = Activator.CreateInstance<T>();

        public event Action<int, string> OnError;
        public event Action<int> OnLeave;
        Action onJoin;
        // Added after the join (as the game does), a handler runs at once.
        public event Action OnJoin { add { onJoin += value; if (joined) value(); } remove { onJoin -= value; } }

        readonly ClientWebSocket ws = new ClientWebSocket();
        readonly Dictionary<string, Action<JsonElement>> handlers = new Dictionary<string, Action<JsonElement>>();
        readonly TaskCompletionSource joinDone = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        readonly object gate = new object();
        Task sending = Task.CompletedTask;
        bool joined, left;

        internal async Task Connect(Uri uri, string op, string roomName, Dictionary<string, object> options)
        {
            await ws.ConnectAsync(uri, CancellationToken.None).ConfigureAwait(false);
            Write(new JsonObject { ["op"] = op, ["room"] = roomName, ["options"] = Json.ToNode(options) });
            _ = Task.Run(ReceiveLoop);
            await joinDone.Task.ConfigureAwait(false);
        }

        public void OnMessage<M>(string type, Action<M> handler)
        {
            handlers[type] = m => handler(m.ValueKind == JsonValueKind.Undefined || m.ValueKind == JsonValueKind.Null ? default : m.Deserialize<M>());
        }

        public void Send(string type) => Write(new JsonObject { ["op"] = "msg", ["type"] = type });
        public void Send(string type, object message) => Write(new JsonObject { ["op"] = "msg", ["type"] = type, ["message"] = Json.ToNode(message) });

        /// <summary>
        /// Queued behind pending sends, this only closes the socket, with 1000 when consented and
        /// 1001 otherwise, and OnLeave fires later from the receive loop with the server's close
        /// code; the Colyseus client sends a leave-room message instead when consented.
        /// </summary>
        public Task Leave(bool consented = true)
        {
            lock (gate) sending = sending.ContinueWith(_ => ws.State == WebSocketState.Open
                ? ws.CloseOutputAsync(consented ? WebSocketCloseStatus.NormalClosure : WebSocketCloseStatus.EndpointUnavailable, "", CancellationToken.None)
                : Task.CompletedTask).Unwrap();
            return sending.ContinueWith(_ => { });
        }

        void Write(JsonNode message)
        {
            var bytes = Encoding.UTF8.GetBytes(message.ToJsonString());
            lock (gate) sending = sending.ContinueWith(_ => ws.State == WebSocketState.Open
                ? ws.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None)
                : Task.CompletedTask).Unwrap();
        }

        async Task ReceiveLoop()
        {
            int code = 1006;
            var buffer = new byte[16384];
            var text = new System.IO.MemoryStream();
            try
            {
                while (true)
                {
                    var r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (r.MessageType == WebSocketMessageType.Close)
                    {
                        code = (int)(r.CloseStatus ?? (WebSocketCloseStatus)1005);
                        if (ws.State == WebSocketState.CloseReceived) await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        break;
                    }
                    text.Write(buffer, 0, r.Count);
                    if (!r.EndOfMessage) continue;
                    var msg = JsonDocument.Parse(text.ToArray()).RootElement.Clone();
                    text.SetLength(0);
                    Loop.Post(() => Handle(msg));
                }
            }
            catch (Exception) { }
            Loop.Post(() =>
            {
                if (!joined) joinDone.TrySetException(new Exception($"room server closed the connection ({code})"));
                else if (!left) { left = true; OnLeave?.Invoke(code); }
            });
        }

        void Handle(JsonElement msg)
        {
            try
            {
                switch (msg.GetProperty("op").GetString())
                {
                    case "joined":
                        Id = msg.GetProperty("roomId").GetString();
                        SessionId = msg.GetProperty("sessionId").GetString();
                        State.Apply(msg.GetProperty("state"));
                        joined = true;
                        joinDone.TrySetResult();
                        onJoin?.Invoke();
                        break;
                    case "state":
                        State.Apply(msg.GetProperty("state"));
                        break;
                    case "msg":
                        if (handlers.TryGetValue(msg.GetProperty("type").GetString(), out var h))
                            h(msg.TryGetProperty("message", out var m) ? m : default);
                        break;
                    case "error":
                        int code = msg.TryGetProperty("code", out var c) ? c.GetInt32() : 0;
                        string text = msg.TryGetProperty("message", out var t) ? t.GetString() : "";
                        if (!joined) joinDone.TrySetException(new Exception($"{code}: {text}"));
                        else OnError?.Invoke(code, text);
                        break;
                }
            }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    static class Json
    {
        // Plain values as themselves, enums by name, dictionaries and lists as objects and arrays,
        // schema objects by their [Type] fields, other objects by public fields and properties.
        internal static JsonNode ToNode(object o, int depth = 0)
        {
            if (o == null || depth > 10) return null;
            var t = o.GetType();
            if (o is Enum) return JsonValue.Create(o.ToString());
            if (o is string || t.IsPrimitive || o is decimal) return JsonSerializer.SerializeToNode(o, t);
            if (o is IDictionary d)
            {
                var obj = new JsonObject();
                foreach (DictionaryEntry kv in d) obj[kv.Key.ToString()] = ToNode(kv.Value, depth + 1);
                return obj;
            }
            if (o is IEnumerable list)
            {
                var arr = new JsonArray();
                foreach (var x in list) arr.Add(ToNode(x, depth + 1));
                return arr;
            }
            var res = new JsonObject();
            if (o is SchemaBase)
            {
                foreach (var f in SchemaBase.Fields(t)) res[f.Name] = ToNode(f.GetValue(o), depth + 1);
                return res;
            }
            foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Instance)) res[f.Name] = ToNode(f.GetValue(o), depth + 1);
            foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (p.CanRead && p.GetIndexParameters().Length == 0) res[p.Name] = ToNode(p.GetValue(o), depth + 1);
            return res;
        }
    }
}
