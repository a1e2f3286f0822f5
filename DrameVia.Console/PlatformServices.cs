using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DrameVia.Services;
using DrameVia.Services.Android;
using DrameVia.Services.Sqlite;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Console;

namespace DrameVia.Console
{
    /// <summary>
    /// The platform services the shared app asks DependencyService for, as this machine gives them:
    /// files under one data folder, the console for what a phone would show outside the app.
    /// </summary>
    public static class PlatformServices
    {
        public static string DataFolder { get; private set; }

        /// <summary>Registers the services; the database, settings and exported files live in dataFolder.</summary>
        public static void Register(string dataFolder)
        {
            DataFolder = dataFolder;
            Directory.CreateDirectory(dataFolder);
            Plugin.Settings.CrossSettings.FilePath = Path.Combine(dataFolder, "settings.json");
            global::Android.OS.Environment.ExternalStoragePath = Path.Combine(dataFolder, "storage");
            Directory.CreateDirectory(global::Android.OS.Environment.ExternalStoragePath);
            // The device's shared storage, where the database export (DataLoader) writes; made when the user may.
            try { Directory.CreateDirectory("/sdcard"); } catch (Exception) { }
            // The device's name and address, which the phone would give through Xamarin.Essentials.
            Common.Variables.DeviceName = Environment.MachineName;
            Common.Variables.IpAddress = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName()).First().ToString();
            DependencyService.RegisterSingleton<IPathService>(new PathService());
            DependencyService.RegisterSingleton<IAppVersion>(new AppVersion());
            DependencyService.RegisterSingleton<IAndroidMethods>(new AndroidMethods());
            DependencyService.RegisterSingleton<IFileViewerService>(new FileViewerService());
            DependencyService.RegisterSingleton<IGps>(new Gps());
            DependencyService.RegisterSingleton<IXCrossCropImage>(new CropImage());
        }

        class PathService : IPathService
        {
            public string GetDatabasePath() => Path.Combine(DataFolder, AppSettings.DatabaseName);
        }

        class AppVersion : IAppVersion
        {
            static readonly Version version = typeof(App).Assembly.GetName().Version;
            public string GetVersion() => $"{version.Major}.{version.Minor}.{version.Build}";
            public int GetBuild() => version.Revision < 0 ? 0 : version.Revision;
        }

        class AndroidMethods : IAndroidMethods
        {
            /// <summary>Closes the app: the console session ends.</summary>
            public void CloseApp() => ConsolePlatform.QuitRequested = true;
        }

        class FileViewerService : IFileViewerService
        {
            /// <summary>Saves the file in the storage folder and prints its path, which is how it is opened here.
            /// It ends before returning: the IT-admin exports call it from async void and read the result right after.</summary>
            public Task<bool> View(Stream stream, string filename)
            {
                var path = Path.Combine(global::Android.OS.Environment.ExternalStoragePath, filename);
                if (stream.CanSeek)
                    stream.Position = 0;
                using (var file = File.Create(path))
                    stream.CopyTo(file);
                System.Console.WriteLine("Archivo: " + path);
                return Task.FromResult(true);
            }
        }

        class Gps : IGps
        {
            public bool StatusActiveGps() => true;
            public void ShowGpsSettings() => System.Console.WriteLine("(ajustes de ubicación)");
        }

        class CropImage : IXCrossCropImage
        {
            /// <summary>Crops the image to "x,y,width,height" (pixels) and returns the JPEG bytes.</summary>
            public Task<object> CropImageFromOriginalToBytes(string filePath, string coordenadas)
            {
                var v = coordenadas.Split(',').Select(s => int.Parse(s.Trim())).ToArray();
                using (var source = SKBitmap.Decode(filePath))
                using (var cropped = new SKBitmap(v[2], v[3]))
                {
                    source.ExtractSubset(cropped, new SKRectI(v[0], v[1], v[0] + v[2], v[1] + v[3]));
                    using (var image = SKImage.FromBitmap(cropped))
                    using (var data = image.Encode(SKEncodedImageFormat.Jpeg, 90))
                        return Task.FromResult<object>(data.ToArray());
                }
            }
        }
    }
}
