// Stand-in for the Unity Socket.IO asset's SocketIO.SocketIOComponent, over the NuGet package SocketIOClient.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using SocketIOClient;
using SocketIOClient.Common;
using UnityEngine;

namespace SocketIO
{
    public class SocketIOComponent : MonoBehaviour
    {
        // ws://host:port/socket.io/?EIO=4&transport=websocket or http://host:port
        public string url = "ws://127.0.0.1:4567/socket.io/?EIO=4&transport=websocket";

        public static event Action connectedSocket;
        public static event Action disconnected;

        private readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
        private CancellationTokenSource stop;
        private SocketIOClient.SocketIO client;
        private Task sending = Task.CompletedTask;

        private void Start()
        {
            stop = new CancellationTokenSource();
            var token = stop.Token;
            Task.Run(() => Run(token));
        }

        private void OnDestroy() => stop?.Cancel();

        public void On(string ev, Action<SocketIOEvent> callback)
        {
            if (!handlers.TryGetValue(ev, out var list)) handlers[ev] = list = new List<Action<SocketIOEvent>>();
            list.Add(callback);
        }

        public void Emit(string ev) => Send(ev, null);

        public void Emit(string ev, JSONObject data) => Send(ev, data);

        private void Send(string ev, JSONObject data)
        {
            var c = client;
            if (c == null) { Debug.LogWarning("SocketIO: not connected, dropped " + ev); return; }
            var json = data?.ToString();
            sending = sending.ContinueWith(_ => json == null ? c.EmitAsync(ev)
                : c.EmitAsync(ev, new object[] { JsonDocument.Parse(json).RootElement }), TaskScheduler.Default).Unwrap();
        }

        private async Task Run(CancellationToken token)
        {
            // Only the host, the port, the path and an EIO=3 mark are read from url, and other
            // query values are not sent, whereas the asset opens its WebSocket on the url as
            // written.
            var u = new Uri(url.Replace("ws://", "http://").Replace("wss://", "https://"));
            var server = new Uri(u.GetLeftPart(UriPartial.Authority));
            while (!token.IsCancellationRequested)
            {
                var options = new SocketIOOptions { Transport = TransportProtocol.WebSocket, Reconnection = false, ConnectionTimeout = TimeSpan.FromSeconds(5), EIO = u.Query.Contains("EIO=3") ? EngineIO.V3 : EngineIO.V4 };
                if (u.AbsolutePath.Length > 1) options.Path = u.AbsolutePath.TrimEnd('/');
                var dropped = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                var c = new SocketIOClient.SocketIO(server, options);
                c.OnAny((ev, ctx) => { Receive(ctx.RawText); return Task.CompletedTask; });
                c.OnDisconnected += (_, _) => dropped.TrySetResult(true);
                try
                {
                    await c.ConnectAsync(token);
                    client = c;
                    // Handlers get a connect event here and a disconnect event on a drop, and the
                    // asset's open, close and error events are never raised.
                    Raise("connect", () => connectedSocket?.Invoke());
                    using (token.Register(() => dropped.TrySetResult(true))) await dropped.Task;
                    client = null;
                    if (!token.IsCancellationRequested) Raise("disconnect", () => disconnected?.Invoke());
                }
                catch (Exception) { }
                client = null;
                c.Dispose();
                try { await Task.Delay(TimeSpan.FromSeconds(1), token); } catch (OperationCanceledException) { }
            }
        }

        private void Raise(string ev, Action then) => Loop.Post(() => { if (this == null) return; Dispatch(ev, null); then(); });

        private void Receive(string raw)
        {
            using var doc = JsonDocument.Parse(raw);
            var a = doc.RootElement;
            var ev = a[0].GetString();
            var data = a.GetArrayLength() > 1 ? a[1].GetRawText() : null;
            Loop.Post(() => Dispatch(ev, data == null ? null : new JSONObject(data)));
        }

        private void Dispatch(string ev, JSONObject data)
        {
            if (this == null || !handlers.TryGetValue(ev, out var list)) return;
            foreach (var h in list.ToArray())
            {
                try { h(new SocketIOEvent(ev, data)); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
