// Stand-in for the app's backend servers (Zenvivan, Arcania, FenbeLix): a minimal API on 127.0.0.1.
var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
app.Run();
