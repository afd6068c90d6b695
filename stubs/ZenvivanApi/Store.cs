// Stand-in for the backend servers' database: the tables of data.json, held in memory.
using System.Text.Json.Nodes;

namespace ZenvivanApi;

public sealed class Store
{
    public JsonObject Root { get; }
    // Uploaded files, by name (served under /files/{name}).
    public Dictionary<string, (byte[] Data, string Type)> Blobs { get; } = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, long> seq = new();

    public Store(string dataFile)
    {
        Root = JsonNode.Parse(System.IO.File.ReadAllText(dataFile)).AsObject();
    }

    // The version GetCurrentVersion answers.
    public string CurrentVersion
    {
        get { lock (this) return Root.S("CurrentVersion"); }
        set { lock (this) Root["CurrentVersion"] = value; }
    }

    public JsonArray T(string table) => Root[table] as JsonArray ?? (JsonArray)(Root[table] = new JsonArray());

    public List<JsonObject> Rows(string table) => T(table).OfType<JsonObject>().ToList();

    public List<JsonObject> Rows(string table, string key, long id) => Rows(table).Where(r => r.N(key) == id).ToList();

    public JsonObject Get(string table, string key, long id) => id == 0 ? null : T(table).OfType<JsonObject>().FirstOrDefault(r => r.N(key) == id);

    public JsonObject Add(string table, JsonObject row) { T(table).Add(row); return row; }

    public int Remove(string table, Func<JsonObject, bool> match)
    {
        var a = T(table); int n = 0;
        for (int i = a.Count - 1; i >= 0; i--)
            if (a[i] is JsonObject o && match(o)) { a.RemoveAt(i); n++; }
        return n;
    }

    // A new id for the rows of a table (one sequence per table and key, starting after the highest id held).
    public long NewId(string table, string key) => NewId(table + "." + key, () => Rows(table).Select(r => r.N(key)).DefaultIfEmpty(0).Max());

    public long NewId(string name, Func<long> highest)
    {
        if (!seq.TryGetValue(name, out var v)) v = highest();
        seq[name] = ++v;
        return v;
    }
}

// Reading JSON values leniently: numbers may come as strings, flags as "True"/"False".
public static class J
{
    public static long N(this JsonObject o, string key) => N(o?[key]);
    public static double D(this JsonObject o, string key) => D(o?[key]);
    public static string S(this JsonObject o, string key) => S(o?[key]);
    public static bool B(this JsonObject o, string key) => B(o?[key]);

    public static long N(JsonNode n) => (long)Math.Round(D(n));

    public static double D(JsonNode n)
    {
        if (n is not JsonValue v) return 0;
        if (v.TryGetValue<double>(out var d)) return d;
        if (v.TryGetValue<long>(out var l)) return l;
        if (v.TryGetValue<string>(out var s) && double.TryParse(s?.Trim().Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d)) return d;
        return 0;
    }

    public static string S(JsonNode n) => n switch
    {
        null => null,
        JsonValue v when v.TryGetValue<string>(out var s) => s,
        _ => n.ToJsonString(),
    };

    public static bool B(JsonNode n) => n is JsonValue v && (v.TryGetValue<bool>(out var b) ? b : string.Equals(S(n), "true", StringComparison.OrdinalIgnoreCase) || S(n) == "1");

    // A date sent or stored as an ISO string; null when absent, unreadable or the app's "no date" (1900-01-01).
    public static DateTimeOffset? Date(JsonNode n)
    {
        var s = S(n);
        if (string.IsNullOrEmpty(s) || !DateTimeOffset.TryParse(s, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out var d)) return null;
        return d.Year <= 1900 ? null : d;
    }

    public static string Iso(DateTimeOffset d) => d.ToString("yyyy-MM-dd'T'HH:mm:sszzz");
    public const string NoDate = "1900-01-01T00:00:00";

    public static JsonObject Obj(params (string Key, JsonNode Value)[] fields)
    {
        var o = new JsonObject();
        foreach (var (k, v) in fields) o[k] = v;
        return o;
    }

    // Copies the named fields of a posted body onto a stored row.
    public static void Copy(JsonObject from, JsonObject to, params string[] keys)
    {
        foreach (var k in keys)
            if (from.ContainsKey(k)) to[k] = from[k]?.DeepClone();
    }
}
