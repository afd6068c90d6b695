// Stand-in for the app's backend servers (Zenvivan, Arcania, FenbeLix): starts the minimal API and holds the route helpers.
using System.Text;
using System.Text.Json.Nodes;

namespace ZenvivanApi;

public sealed class ApiServer : IDisposable, IAsyncDisposable
{
    // data.json beside the assembly unless SOLLARIA_API_DATA (or this property) names another file.
    public static string DataFile { get; set; } = Environment.GetEnvironmentVariable("SOLLARIA_API_DATA") is { Length: > 0 } f ? f : Path.Combine(AppContext.BaseDirectory, "data.json");
    public static int DefaultPort => int.TryParse(Environment.GetEnvironmentVariable("SOLLARIA_API_PORT"), out var p) ? p : 5080;

    public Store Store { get; }
    public int Port { get; }
    public string BaseUrl => $"http://127.0.0.1:{Port}/";
    readonly WebApplication app;

    ApiServer(WebApplication app, Store store, int port) { this.app = app; Store = store; Port = port; }

    public static ApiServer Start() => Start(DefaultPort);

    // Starts listening on 127.0.0.1:port (0 = any free port, see Port) with the data of dataFile (default DataFile).
    public static ApiServer Start(int port, string dataFile = null)
    {
        var store = new Store(dataFile ?? DataFile);
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var app = builder.Build();
        var z = app.MapGroup("/zenvivan/api");
        LoginRoutes.Map(z, store);
        CommonRoutes.Map(z, store);
        MoveRoutes.Map(z, store);
        HousingRoutes.Map(z, store);
        ExpenseRoutes.Map(z, store);
        TravelRoutes.Map(z, store);
        ReferenceRoutes.Map(z, app.MapGroup("/arcania/api"), app.MapGroup("/arcaniatest/api"), store);
        CommonRoutes.MapPages(app, store);
        app.StartAsync().GetAwaiter().GetResult();
        var bound = new Uri(app.Urls.First()).Port;
        return new ApiServer(app, store, bound);
    }

    public void WaitForShutdown() => app.WaitForShutdown();
    public void Dispose() => DisposeAsync().AsTask().GetAwaiter().GetResult();
    public async ValueTask DisposeAsync() { await app.StopAsync(); await app.DisposeAsync(); }
}

// A business refusal: answered as HTTP 200 with ReferenceErrorCode 901 (not authorised) or 903 (refused).
public sealed class ApiError(int code, string message) : Exception(message) { public int Code { get; } = code; }

// One request as the handlers see it: query (keys case-insensitive), parsed body, the store, the server's own address.
public sealed class Req(HttpContext http, Store store, JsonNode body)
{
    public HttpContext Http { get; } = http;
    public Store S { get; } = store;
    public JsonNode Body { get; } = body;
    public JsonObject B => Body as JsonObject ?? new JsonObject();

    public string Q(string key) { var v = Http.Request.Query[key]; return v.Count == 0 ? null : v[0]; }
    public long L(string key) => J.N(JsonValue.Create(Q(key)));
    public string Lang => (Q("lang") is { Length: >= 2 } l ? l[..2] : "en").ToLowerInvariant();
    public string Host => $"{Http.Request.Scheme}://{Http.Request.Host}/";

    // A stored row as the app gets it: "_" fields left out, {"en":..,"fr":..} texts in the asked language, "files/.." made absolute.
    public JsonNode Out(JsonNode n) => n switch
    {
        null => null,
        JsonObject o when o.ContainsKey("en") && o.All(kv => kv.Key.Length == 2) => JsonValue.Create(J.S(o[Lang]) ?? J.S(o["en"])),
        JsonObject o => new JsonObject(o.Where(kv => !kv.Key.StartsWith('_')).Select(kv => KeyValuePair.Create(kv.Key, Out(kv.Value)))),
        JsonArray a => new JsonArray(a.Select(Out).ToArray()),
        JsonValue v when v.TryGetValue<string>(out var s) && s.StartsWith("files/") => JsonValue.Create(Host + s),
        _ => n.DeepClone(),
    };

    public JsonObject OutObj(JsonNode n) => (JsonObject)Out(n);
    public string Text(JsonNode n) => J.S(Out(n));
    public JsonArray OutList(IEnumerable<JsonNode> rows) => new(rows.Select(Out).ToArray());

    public static Exception Refuse(string message) => new ApiError(903, message);
    public static Exception Unauthorised(string message = "Not authorised") => new ApiError(901, message);

    public JsonObject Family(long id) => S.Get("families", "FAM_N_ID", id) ?? throw Unauthorised("Unknown family");
    public JsonObject File(long id) => S.Get("files", "FAMS_N_ID", id) ?? throw Refuse("Unknown file");
}

public static class Api
{
    static JsonObject Envelope(int code, string message, JsonNode result) =>
        J.Obj(("StatusCode", 200), ("ReferenceErrorCode", code), ("Message", message), ("Version", "1.0"), ("Result", result));

    public static JsonNode Ok(JsonNode result) => Envelope(0, "OK", result);
    public static JsonNode Ack(JsonNode res = null) => Ok(J.Obj(("res", res ?? "OK")));

    public static void Get(this IEndpointRouteBuilder g, string path, Store s, Func<Req, JsonNode> f, bool bare = false) => g.MapGet(path, c => Run(c, s, f, bare));
    public static void Post(this IEndpointRouteBuilder g, string path, Store s, Func<Req, JsonNode> f, bool bare = false) => g.MapPost(path, c => Run(c, s, f, bare));

    static readonly System.Text.Json.JsonSerializerOptions Relaxed = new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    // Runs a handler under the store's lock; an enveloped route answers ApiError as 200 + ReferenceErrorCode, a bare one as 400/404.
    static async Task Run(HttpContext c, Store s, Func<Req, JsonNode> f, bool bare)
    {
        JsonNode body = null;
        if (HttpMethods.IsPost(c.Request.Method))
        {
            var text = await new StreamReader(c.Request.Body, Encoding.UTF8).ReadToEndAsync();
            try { body = text.Length == 0 ? null : JsonNode.Parse(text, new JsonNodeOptions { PropertyNameCaseInsensitive = true }); }
            catch (System.Text.Json.JsonException e) { c.Response.StatusCode = 400; await c.Response.WriteAsync("Bad JSON: " + e.Message); return; }
        }
        JsonNode result;
        try { lock (s) result = f(new Req(c, s, body)); }
        catch (ApiError e) when (!bare) { result = Envelope(e.Code, e.Message, null); }
        catch (ApiError e) { c.Response.StatusCode = e.Code == 901 ? 401 : 404; await c.Response.WriteAsync(e.Message); return; }
        c.Response.ContentType = "application/json; charset=utf-8";
        await c.Response.WriteAsync(result?.ToJsonString(Relaxed) ?? "null");
    }
}
