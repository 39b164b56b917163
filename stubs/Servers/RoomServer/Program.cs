// Stands in for the game's Colyseus room server: lobby_room and game_room, wire format as written atop stubs/Colyseus/Colyseus.cs.
// Usage: RoomServer <port>. Stdin lines: pauseGame true|false, stopGame, randomizeGarbages, discardAllWastes,
// changePlayerHeigth true|false, changeLang <lang> (sent to every game room), drop (drops every connection), state (prints the rooms).
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

int port = args.Length > 0 ? int.Parse(args[0]) : 2567;
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
var hub = new Hub();
Console.WriteLine($"room server listening on ws://127.0.0.1:{port}");
_ = Task.Run(hub.ReadCommands);
while (true)
{
    var ctx = await listener.GetContextAsync();
    _ = Task.Run(() => hub.Serve(ctx));
}

class Client
{
    public WebSocket Ws;
    public HttpListenerContext Ctx;
    public string Session;
    public Room Room;
    Task sending = Task.CompletedTask;

    // Sends keep the order they were queued in (queued under the hub's lock).
    public Task Send(JsonNode msg)
    {
        var bytes = Encoding.UTF8.GetBytes(msg.ToJsonString());
        lock (this) return sending = sending.ContinueWith(_ => Ws.State == WebSocketState.Open
            ? Ws.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None) : Task.CompletedTask).Unwrap();
    }
}

class Room
{
    public string Id, Name;
    public JsonObject State;
    public List<Client> Clients = new();
    public JsonObject Entries => (JsonObject)State[Name == "lobby_room" ? "hardwares" : "players"];
}

class Hub
{
    static readonly string[] RoomMessages = { "pauseGame", "stopGame", "randomizeGarbages", "discardAllWastes", "changePlayerHeigth", "changeLang" };
    readonly object gate = new();
    Room lobby;
    readonly List<Room> gameRooms = new();

    static string NewId() => Guid.NewGuid().ToString("N")[..9];
    static void Log(Room r, string text) => Console.WriteLine($"[{r.Name} {r.Id}] {text}");

    public async Task Serve(HttpListenerContext ctx)
    {
        if (!ctx.Request.IsWebSocketRequest) { ctx.Response.StatusCode = 400; ctx.Response.Close(); return; }
        var ws = (await ctx.AcceptWebSocketAsync(null)).WebSocket;
        var c = new Client { Ws = ws, Ctx = ctx, Session = NewId() };
        try
        {
            var first = await Receive(ws);
            if (first == null) return;
            string op = (string)first["op"], name = (string)first["room"];
            var options = first["options"] as JsonObject ?? new JsonObject();
            Task refused = null;
            lock (gate)
            {
                // Any op on lobby_room, create included, joins the single shared lobby made on
                // first use, whereas in Colyseus create always makes a new room.
                if (name == "lobby_room") c.Room = lobby ??= new Room { Id = NewId(), Name = name, State = new JsonObject { ["hardwares"] = new JsonObject() } };
                else if (name == "game_room" && op == "create")
                {
                    c.Room = new Room { Id = NewId(), Name = name, State = new JsonObject { ["players"] = new JsonObject(), ["netTransforms"] = new JsonObject() } };
                    gameRooms.Add(c.Room);
                }
                // A game_room can only be entered by creating it, so every other op on game_room
                // is refused and a second client can never enter an existing game room, which
                // Colyseus allows.
                if (c.Room == null)
                {
                    Console.WriteLine($"refused {op} {name} {options.ToJsonString()}");
                    refused = c.Send(new JsonObject { ["op"] = "error", ["code"] = 4212, ["message"] = $"no room '{name}' to {op}" });
                }
                else
                {
                    c.Room.Clients.Add(c);
                    c.Room.Entries[c.Session] = c.Room == lobby ? NewHardware(options, "") : NewPlayer(c.Session, options, c.Room.Id);
                    Log(c.Room, $"{op} session={c.Session} options={options.ToJsonString()}");
                    c.Send(new JsonObject { ["op"] = "joined", ["roomId"] = c.Room.Id, ["sessionId"] = c.Session, ["state"] = c.Room.State.DeepClone() });
                    Broadcast(c.Room, c);
                }
            }
            if (c.Room == null) { await refused; await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); return; }
            JsonObject msg;
            while ((msg = await Receive(ws)) != null)
            {
                if ((string)msg["op"] != "msg") continue;
                lock (gate)
                {
                    string type = (string)msg["type"];
                    Log(c.Room, $"message session={c.Session} {type} {msg["message"]?.ToJsonString() ?? ""}");
                    if (c.Room.Entries[c.Session] is JsonObject entry && Apply(entry, type, msg["message"])) Broadcast(c.Room);
                }
            }
            if (ws.State == WebSocketState.CloseReceived) await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
        }
        catch (Exception) { }
        finally
        {
            lock (gate)
            {
                if (c.Room != null && c.Room.Clients.Remove(c))
                {
                    c.Room.Entries.Remove(c.Session);
                    Log(c.Room, $"leave session={c.Session}");
                    // Game rooms are dropped once empty, like Colyseus rooms with autoDispose left
                    // on, but the lobby stays for the life of the process even with no clients in
                    // it.
                    if (c.Room.Clients.Count == 0 && gameRooms.Remove(c.Room)) Log(c.Room, "disposed");
                    else Broadcast(c.Room);
                }
            }
        }
    }

    static async Task<JsonObject> Receive(WebSocket ws)
    {
        var buffer = new byte[16384];
        using var text = new MemoryStream();
        while (true)
        {
            var r = await ws.ReceiveAsync(buffer, CancellationToken.None);
            if (r.MessageType == WebSocketMessageType.Close) return null;
            text.Write(buffer, 0, r.Count);
            if (r.EndOfMessage) return JsonNode.Parse(text.ToArray()) as JsonObject;
        }
    }

    void Broadcast(Room room, Client except = null)
    {
        // Each change resends the whole state as JSON text to every client, whereas Colyseus sends
        // binary patches holding only what changed.
        var msg = new JsonObject { ["op"] = "state", ["state"] = room.State.DeepClone() };
        foreach (var c in room.Clients) if (c != except) c.Send(msg);
    }

    static JsonObject NewHardware(JsonObject o, string gameRoomId) => new JsonObject
    {
        ["name"] = "", ["type"] = o["harwareType"]?.ToString() ?? "", ["imei"] = o["imei"]?.ToString() ?? "",
        ["gameRoomID"] = gameRoomId, ["batteryLevel"] = 0,
    };

    static JsonObject NewPlayer(string session, JsonObject o, string roomId)
    {
        var strike = o["strike"] as JsonObject;
        return new JsonObject
        {
            ["clientSessionId"] = session, ["hardware"] = NewHardware(o, roomId), ["isConnected"] = true,
            ["mode"] = o["mode"]?.ToString() ?? "", ["difficulty"] = Num(o["difficulty"]), ["timer"] = o["timer"]?.ToString() ?? "",
            ["lives"] = Num(o["lives"]), ["livesAtStart"] = Num(o["lives"]), ["score"] = Num(o["score"]),
            ["strike"] = new JsonObject
            {
                ["segmentsCount"] = Num(strike?["segmentsCount"]), ["segmentProgess"] = Num(strike?["segmentProgess"]),
                ["color"] = strike?["color"]?.ToString() ?? "",
            },
            ["sortingActions"] = new JsonArray(), ["garbages"] = new JsonObject(),
        };
    }

    static double Num(JsonNode n) => n is JsonValue v && v.GetValueKind() == JsonValueKind.Number ? v.GetValue<double>() : 0;
    static JsonNode First(JsonNode m, JsonValueKind kind) =>
        m is JsonObject o ? o.Select(kv => kv.Value).FirstOrDefault(x => x?.GetValueKind() == kind) : m?.GetValueKind() == kind ? m : null;

    // Updates the device's entry from one of the messages the game sends; false when nothing changed.
    static bool Apply(JsonObject e, string type, JsonNode m)
    {
        var strike = e["strike"] as JsonObject;
        switch (type)
        {
            case "gameRoomCreated": e["gameRoomID"] = m?.ToString() ?? ""; break;
            case "playerMode": e["mode"] = m?.ToString() ?? ""; break;
            case "playerDifficulty": e["difficulty"] = Num(m); break;
            case "playerTimer": e["timer"] = m?.ToString() ?? ""; break;
            case "playerScore": e["score"] = Num(m); break;
            case "playerLife":
                e["lives"] = Num(First(m, JsonValueKind.Number));
                if (First(m, JsonValueKind.True) != null) e["livesAtStart"] = Num(First(m, JsonValueKind.Number));
                break;
            case "playerChangeStrike": strike["segmentProgess"] = Num(m); break;
            case "playerChangeCheckpoint":
                strike["segmentsCount"] = Num(m?["currentStrikeSegments"]);
                strike["color"] = m?["currentDifficultColor"]?.ToString() ?? "";
                break;
            case "playerSortingAction":
                ((JsonArray)e["sortingActions"]).Add(new JsonObject
                {
                    ["wasteID"] = m?["wasteID"]?.ToString(), ["wasteName"] = m?["wasteName"]?.ToString(), ["garbageName"] = m?["cat"]?.ToString(),
                    ["garbageColor"] = m?["color"]?.ToString(), ["isGood"] = m?["isRightAction"]?.GetValueKind() == JsonValueKind.True,
                });
                break;
            case "garbages":
                var map = (JsonObject)e["garbages"];
                foreach (var g in m as JsonArray ?? new JsonArray())
                    map[g?["garbageID"]?.ToString() ?? ""] = new JsonObject
                    {
                        ["isVisible"] = g?["isVisible"]?.GetValueKind() == JsonValueKind.True,
                        ["garbageID"] = g?["garbageID"]?.ToString(), ["positionIndex"] = Num(g?["positionIndex"]),
                    };
                break;
            case "finishedGame": break;
            default: return false;
        }
        return true;
    }

    public void ReadCommands()
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) continue;
            lock (gate)
            {
                if (parts[0] == "drop")
                {
                    var all = gameRooms.Append(lobby).Where(r => r != null).SelectMany(r => r.Clients).ToList();
                    Console.WriteLine($"dropping {all.Count} connection(s)");
                    foreach (var c in all) { c.Ws.Abort(); c.Ctx.Response.Abort(); }
                }
                else if (parts[0] == "state")
                    foreach (var r in gameRooms.Prepend(lobby).Where(r => r != null)) Log(r, r.State.ToJsonString());
                else if (RoomMessages.Contains(parts[0]))
                {
                    var msg = new JsonObject { ["op"] = "msg", ["type"] = parts[0] };
                    if (parts.Length > 1) msg["message"] = parts[1] is "true" or "false" ? JsonValue.Create(parts[1] == "true") : JsonValue.Create(parts[1]);
                    foreach (var r in gameRooms) foreach (var c in r.Clients) c.Send(msg.DeepClone());
                    Console.WriteLine($"sent {line.Trim()} to {gameRooms.Sum(r => r.Clients.Count)} game room client(s)");
                }
                else Console.WriteLine($"unknown command: {parts[0]} (pauseGame true|false, stopGame, randomizeGarbages, discardAllWastes, changePlayerHeigth true|false, changeLang <lang>, drop, state)");
            }
        }
    }
}
