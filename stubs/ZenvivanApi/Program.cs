// Stand-in for the app's backend servers (Zenvivan, Arcania, FenbeLix): a minimal API on 127.0.0.1.
using var server = ZenvivanApi.ApiServer.Start();
Console.WriteLine($"API stand-in on {server.BaseUrl} (data: {ZenvivanApi.ApiServer.DataFile})");
server.WaitForShutdown();
