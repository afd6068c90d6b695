using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using SollaRia.Host;
using Xunit;
using ZenvivanApi;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SollaRia.Tests
{
    /// <summary>One run of the program: the API stand-in with fresh data, and the phone with the app started on it.</summary>
    public sealed class AppRun : IDisposable
    {
        public const string Anna = "anna.martin@example.com", AnnaPwd = "Relocate1!";
        public const string Bruno = "bruno.keller@example.com", BrunoPwd = "Moving2Go!";
        public const string Carla = "carla.ruiz+moves@example.com", CarlaPwd = "Tracking3!";

        /// <summary>
        /// Chosen once per test process, so every run in it uses the same port. The environment
        /// variables below are process-wide too, which is why the assembly attribute turns off
        /// parallel tests.
        /// </summary>
        static readonly int port = FreePort();

        // The phone's own storage: the saved settings and the pictures of the run.
        readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sollaria-" + Guid.NewGuid().ToString("N"))).FullName;

        public AppRun()
        {
            Environment.SetEnvironmentVariable("SOLLARIA_API_PORT", port.ToString());
            // Set before the phone starts, so each run saves to its own folder and never reads
            // another run's settings.
            Environment.SetEnvironmentVariable("SOLLARIA_SETTINGS_FILE", Path.Combine(folder, "settings.json"));
            Api = ApiServer.Start(port);
            Phone = Phone.Start();
        }

        public ApiServer Api { get; }

        public Phone Phone { get; private set; }

        public string Screen => Phone.Show();

        /// <summary>Runs the commands in turn and answers with the last screen; a refused command fails the test.</summary>
        public string Do(params string[] commands)
        {
            // With no commands, this answers the current screen and does nothing.
            var screen = Screen;
            foreach (var command in commands)
            {
                screen = Phone.Do(command);
                // A screen starting with "! " is a refused command. The message names the command
                // and what came back.
                Assert.False(screen.StartsWith("! "), command + " -> " + screen);
            }
            return screen;
        }

        /// <summary>From the intro to the first screen after a login.</summary>
        public string LogIn(string email = Anna, string password = AnnaPwd) =>
            Do("pick CarouselView 1", "tap SKIP", "type Email " + email, "type Password " + password, "tap Log in");

        /// <summary>A picture stored on the phone, for the "photo" command.</summary>
        public string Photo(string name, params byte[] bytes)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>The program stopped and started again: only the saved settings stay.</summary>
        public void Restart()
        {
            // Only the phone is replaced. The API keeps its data, and the folder keeps the
            // settings file and the pictures.
            Phone.Dispose();
            Phone = Phone.Start();
        }

        public void Dispose()
        {
            Phone.Dispose();
            Api.Dispose();
            // Deleted last, after the phone is disposed. The recursive delete also removes the
            // settings file and the photos.
            Directory.Delete(folder, true);
        }

        static int FreePort()
        {
            // Port 0 lets the system pick an unused loopback port. The listener is stopped so the
            // API can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }
    }
}
