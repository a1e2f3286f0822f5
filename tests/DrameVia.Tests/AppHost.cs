using System;
using System.IO;
using DrameVia.Console;
using DrameVia.Server;
using Xamarin.Forms.Platform.Console;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DrameVia.Tests
{
    /// <summary>
    /// Starts the console platform once and registers the head's services on a fresh data folder,
    /// as DrameVia.Console's Program does.
    /// </summary>
    public static class AppHost
    {
        static readonly object gate = new object();
        static bool started;

        public static string DataFolder { get; private set; }

        public static RunningServer Server { get; private set; }

        public static void Init()
        {
            lock (gate)
            {
                if (started)
                    return;
                Forms.Init();
                DataFolder = Path.Combine(Path.GetTempPath(), "dramevia-tests-" + Guid.NewGuid().ToString("N"));
                PlatformServices.Register(DataFolder);
                // The replacement back end, in-process on a free loopback port; the app's base
                // address points at it before UrlServices is first used.
                Server = ServerHost.StartAsync(0, Path.Combine(DataFolder, "server.db")).GetAwaiter().GetResult();
                AppSettings.ApiBaseUrl = Server.BaseAddress.ToString();
                AppSettings.StoreUrl = Server.BaseAddress + "store/details"; // the server's store page, as DRAMEVIA_STORE_URL gives it to the head
                started = true;
            }
        }

        public static string SeedPath => Path.Combine(AppContext.BaseDirectory, "seed.json");
    }
}
