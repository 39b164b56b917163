// Stands in for the game's web service: plain HTTP on 127.0.0.1 answering from the files under data/ (routes as in src/StreamingAssets/network.json).
// Usage: WebService <port> [workDir]. workDir (default: data/) gets state/pairing.json (the pairing code of each unknown device)
// and received/ (the posted statistics and error logs, also printed).
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

string home = AppContext.BaseDirectory;
while (home != null && !File.Exists(Path.Combine(home, "WebService.csproj"))) home = Path.GetDirectoryName(home);
string data = Path.Combine(home ?? AppContext.BaseDirectory, "data");
string work = args.Length > 1 ? args[1] : data;
string pairingFile = Path.Combine(work, "state", "pairing.json"), received = Path.Combine(work, "received");
Directory.CreateDirectory(Path.GetDirectoryName(pairingFile));
Directory.CreateDirectory(received);
int count = 0;
var plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{(args.Length > 0 ? int.Parse(args[0]) : 8080)}/");
listener.Start();
Console.WriteLine($"web service listening on {listener.Prefixes.First()} with data {data}");
while (true)
{
    var ctx = await listener.GetContextAsync();
    var (req, res) = (ctx.Request, ctx.Response);
    string path = req.Url.AbsolutePath;
    var (status, type, body) = (200, "application/json", (byte[])null);
    try
    {
        if (req.HttpMethod == "POST" && path == "/api/hardware") body = Hardware(ReadForm(req));
        else if (req.HttpMethod == "POST" && path == "/api/hardware/error") body = Keep("error", ReadForm(req));
        else if (req.HttpMethod == "POST" && path == "/api/game-statistic") body = Keep("statistic", ReadForm(req));
        else if (path == "/api/wastes") body = File.ReadAllBytes(Path.Combine(data, "wastes.json"));
        else if (path == "/api/langs") body = File.ReadAllBytes(Path.Combine(data, "langs.json"));
        else if (path == "/connectivity-check") (type, body) = ("text/plain", Encoding.UTF8.GetBytes("ok"));
        else if (path.StartsWith("/upload/") && File.Exists(Path.Combine(data, "upload", Path.GetFileName(path))))
            (type, body) = ("image/png", File.ReadAllBytes(Path.Combine(data, "upload", Path.GetFileName(path))));
        else status = 404;
    }
    catch (Exception e) { (status, body) = (400, Encoding.UTF8.GetBytes(e.Message)); }
    Console.WriteLine($"{req.HttpMethod} {req.RawUrl} -> {status}");
    res.StatusCode = status;
    res.ContentType = type;
    body ??= Encoding.UTF8.GetBytes(status == 404 ? "not found" : "ok");
    res.OutputStream.Write(body);
    res.Close();
}

// The device's association and game config from data/devices.json and data/game_configs/; an unknown device gets no
// association and its pairing code, made once and kept in state/pairing.json.
byte[] Hardware(Dictionary<string, string> form)
{
    string imei = form.TryGetValue("IMEI", out var i) && i != "" ? i : throw new Exception("IMEI missing");
    var answer = new JsonObject { ["IMEI"] = imei, ["type"] = form.GetValueOrDefault("type") };
    var device = Json(Path.Combine(data, "devices.json"))[imei];
    if (device != null)
    {
        string config = (string)device["game_config"];
        answer["name"] = (string)device["name"];
        answer["unique_id"] = (string)device["unique_id"];
        answer["associate"] = device["associate"]?.DeepClone();
        answer["game_config"] = config == null ? null : Json(Path.Combine(data, "game_configs", config + ".json"));
    }
    else
    {
        var pairing = File.Exists(pairingFile) ? Json(pairingFile) : new JsonObject();
        if (pairing[imei] == null)
        {
            pairing[imei] = new string(Enumerable.Range(0, 6).Select(_ => "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[Random.Shared.Next(32)]).ToArray());
            File.WriteAllText(pairingFile, pairing.ToJsonString());
            Console.WriteLine($"new device {imei}: pairing code {pairing[imei]}");
        }
        answer["unique_id"] = (string)pairing[imei];
        answer["associate"] = null;
        answer["game_config"] = null;
    }
    return Encoding.UTF8.GetBytes(answer.ToJsonString(plain));
}

// Keeps a posted form in received/ as JSON (fields holding JSON are stored parsed) and prints it.
byte[] Keep(string kind, Dictionary<string, string> form)
{
    var json = new JsonObject();
    foreach (var (key, value) in form)
        json[key] = value.TrimStart().StartsWith('{') || value.TrimStart().StartsWith('[') ? JsonNode.Parse(value) : value;
    string file = Path.Combine(received, $"{kind}-{DateTime.Now:yyyyMMdd-HHmmss}-{++count}.json");
    File.WriteAllText(file, json.ToJsonString(plain));
    Console.WriteLine($"received {kind} -> {file}: {json.ToJsonString(plain)}");
    return Encoding.UTF8.GetBytes("{\"success\":true}");
}

static JsonObject Json(string file) => JsonNode.Parse(File.ReadAllText(file)).AsObject();

// Form fields of a url-encoded or multipart post, or the fields of a JSON body.
static Dictionary<string, string> ReadForm(HttpListenerRequest req)
{
    string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd(), ct = req.ContentType ?? "";
    var form = new Dictionary<string, string>();
    if (ct.StartsWith("multipart/form-data"))
    {
        string boundary = "--" + ct.Split("boundary=")[1].Trim('"');
        foreach (var part in body.Split(boundary).Where(p => p.Contains("name=\"")))
        {
            int start = part.IndexOf("name=\"") + 6, sep = part.IndexOf("\r\n\r\n");
            form[part[start..part.IndexOf('"', start)]] = part[(sep + 4)..].TrimEnd('\r', '\n');
        }
    }
    else if (ct.StartsWith("application/json"))
        foreach (var (key, value) in JsonNode.Parse(body).AsObject())
            form[key] = value is JsonValue v && v.TryGetValue(out string s) ? s : value?.ToJsonString();
    else
        foreach (var pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            form[WebUtility.UrlDecode(pair.Split('=')[0])] = WebUtility.UrlDecode(pair.Contains('=') ? pair[(pair.IndexOf('=') + 1)..] : "");
    return form;
}
