// Stand-in for Plugin.Geolocator: CrossGeolocator.Current on a machine with no GPS device, where the position is typed on the console as "lat lon [alt]" in a prompt of the app; an empty or invalid line, or no answer within the timeout, is no fix (null).
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        static readonly IGeolocator Instance = new ConsoleGeolocator();

        public static IGeolocator Current => Instance;

        sealed class ConsoleGeolocator : IGeolocator
        {
            public async Task<Position> GetPositionAsync(TimeSpan timeout)
            {
                // A prompt of the app's page, which the console session answers with the next line (it reads every line of the input).
                var prompt = Xamarin.Forms.Application.Current.MainPage.DisplayPromptAsync(
                    "GPS", "escriba la posición \"latitud longitud [altitud]\" en grados decimales y metros (línea vacía = sin señal):");
                var line = await Task.WhenAny(prompt, Task.Delay(timeout)).ConfigureAwait(false) == prompt ? prompt.Result : null;
                var position = Parse(line);
                if (position == null && !string.IsNullOrWhiteSpace(line))
                    Console.Out.WriteLine($"GPS: posición no válida: {line.Trim()}");
                return position;
            }

            static Position Parse(string line)
            {
                if (string.IsNullOrWhiteSpace(line))
                    return null;
                var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 2 || parts.Length > 3)
                    return null;
                if (!TryNumber(parts[0], out var lat) || lat < -90 || lat > 90)
                    return null;
                if (!TryNumber(parts[1], out var lon) || lon < -180 || lon > 180)
                    return null;
                double alt = 0;
                if (parts.Length == 3 && !TryNumber(parts[2], out alt))
                    return null;
                return new Position(lat, lon, alt);
            }

            static bool TryNumber(string text, out double value)
                => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                   && !double.IsNaN(value) && !double.IsInfinity(value);
        }
    }
}
