using System;
using System.IO;
using Xamarin.Forms.Platform.Console;

namespace DrameVia.Console
{
    /// <summary>
    /// Starts the app on this machine, as the phone head would: the platform, its services, then App.
    /// Usage: dotnet run --project DrameVia.Console [-- DATA_FOLDER]; commands are read from standard input.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var dataFolder = args.Length > 0 ? args[0]
                : Environment.GetEnvironmentVariable("DRAMEVIA_DATA")
                  ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DrameVia");
            Forms.Init();
            PlatformServices.Register(dataFolder);
            using (var session = ConsoleSession.Start(() => new App()))
                session.Run(System.Console.In);
        }
    }
}
