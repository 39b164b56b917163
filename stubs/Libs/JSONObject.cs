// Replacement for the JSONObject library the game's scripts use, written from their calls; parsing by System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using UnityEngine.Networking;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    Type type = Type.NULL;
    public string str;
    public List<string> keys = new List<string>();
    List<JSONObject> list = new List<JSONObject>();
    double num;
    bool b;

    public JSONObject() { }
    public JSONObject(Type t) { type = t; }

    // Invalid text throws (JsonException), as the callers catch and log it.
    public JSONObject(string text)
    {
        var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
        using var doc = JsonDocument.Parse(text, options);
        Read(doc.RootElement);
    }

    void Read(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                foreach (var p in e.EnumerateObject()) { var c = new JSONObject(); c.Read(p.Value); keys.Add(p.Name); list.Add(c); }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                foreach (var v in e.EnumerateArray()) { var c = new JSONObject(); c.Read(v); list.Add(c); }
                break;
            case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
            case JsonValueKind.Number: type = Type.NUMBER; num = e.GetDouble(); break;
            case JsonValueKind.True: case JsonValueKind.False: type = Type.BOOL; b = e.GetBoolean(); break;
            default: type = Type.NULL; break;
        }
    }

    static JSONObject Of(string s) => s == null ? new JSONObject() : new JSONObject(Type.STRING) { str = s };
    static JSONObject Of(double d) => new JSONObject(Type.NUMBER) { num = d };
    static JSONObject Of(bool v) => new JSONObject(Type.BOOL) { b = v };
    // A float keeps its shortest text, so 0.1f prints as 0.1.
    static double FromFloat(float f) => double.Parse(f.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);

    public float n => (float)num;
    public bool IsNull => type == Type.NULL;
    public int Count => list.Count;
    public JSONObject this[int index] => list[index];

    public void Add(JSONObject item)
    {
        if (type == Type.NULL) type = Type.ARRAY;
        list.Add(item ?? new JSONObject());
    }

    public void AddField(string name, string value) => AddField(name, Of(value));
    public void AddField(string name, bool value) => AddField(name, Of(value));
    public void AddField(string name, int value) => AddField(name, Of(value));
    public void AddField(string name, float value) => AddField(name, Of(FromFloat(value)));
    public void AddField(string name, JSONObject value)
    {
        if (type == Type.NULL) type = Type.OBJECT;
        keys.Add(name);
        list.Add(value ?? new JSONObject());
    }

    public void SetField(string name, string value) => SetField(name, Of(value));
    public void SetField(string name, bool value) => SetField(name, Of(value));
    public void SetField(string name, int value) => SetField(name, Of(value));
    public void SetField(string name, float value) => SetField(name, Of(FromFloat(value)));
    public void SetField(string name, JSONObject value)
    {
        int i = keys.IndexOf(name);
        if (i < 0) AddField(name, value);
        else list[i] = value ?? new JSONObject();
    }

    public JSONObject GetField(string name)
    {
        int i = type == Type.OBJECT ? keys.IndexOf(name) : -1;
        return i < 0 ? null : list[i];
    }

    public bool HasField(string name) => GetField(name) != null;

    public static implicit operator bool(JSONObject o) => o != null;

    // Lets UnityWebRequest.Post(url, json) send the fields as a form; non-string values go as their JSON text.
    public static implicit operator WWWForm(JSONObject o)
    {
        var form = new WWWForm();
        if (o != null && o.type == Type.OBJECT)
            for (int i = 0; i < o.keys.Count; i++)
                form.AddField(o.keys[i], o.list[i].type == Type.STRING ? o.list[i].str : o.list[i].Print());
        return form;
    }

    public override string ToString() => Print();

    public string Print(bool pretty = false)
    {
        var sb = new StringBuilder();
        Write(sb, pretty, 0);
        return sb.ToString();
    }

    void Write(StringBuilder sb, bool pretty, int depth)
    {
        switch (type)
        {
            case Type.STRING: Quote(sb, str); break;
            case Type.BOOL: sb.Append(b ? "true" : "false"); break;
            case Type.NUMBER:
                if (double.IsNaN(num) || double.IsInfinity(num)) sb.Append("null");
                else if (num == System.Math.Floor(num) && System.Math.Abs(num) < 1e15) sb.Append(((long)num).ToString(CultureInfo.InvariantCulture));
                else sb.Append(num.ToString("R", CultureInfo.InvariantCulture));
                break;
            case Type.OBJECT:
            case Type.ARRAY:
                bool obj = type == Type.OBJECT;
                sb.Append(obj ? '{' : '[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    if (pretty) sb.Append('\n').Append(' ', 2 * (depth + 1));
                    if (obj) { Quote(sb, keys[i]); sb.Append(pretty ? ": " : ":"); }
                    list[i].Write(sb, pretty, depth + 1);
                }
                if (pretty && list.Count > 0) sb.Append('\n').Append(' ', 2 * depth);
                sb.Append(obj ? '}' : ']');
                break;
            default: sb.Append("null"); break;
        }
    }

    static void Quote(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                default:
                    if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }
}
