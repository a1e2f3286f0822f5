// Stand-in for Plugin.FilePicker: CrossFilePicker.Current on a console machine, where the file is picked by typing its path in a prompt of the app's page (the console session answers it with the next line, as it reads every line); an empty line, the end of input or a path that is not an existing file is no file (null).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        static readonly IFilePicker Instance = new ConsoleFilePicker();

        public static IFilePicker Current => Instance;

        sealed class ConsoleFilePicker : IFilePicker
        {
            public async Task<FileData> PickFile()
            {
                var line = await Xamarin.Forms.Application.Current.MainPage.DisplayPromptAsync("Archivo", "escriba la ruta del archivo (línea vacía = cancelar):").ConfigureAwait(false);
                if (string.IsNullOrWhiteSpace(line))
                    return null;

                var text = line.Trim();
                if (text.Length >= 2 && (text[0] == '"' || text[0] == '\'') && text[text.Length - 1] == text[0])
                    text = text.Substring(1, text.Length - 2);
                if (text == "~" || text.StartsWith("~/", StringComparison.Ordinal))
                    text = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + text.Substring(1);

                string path;
                try
                {
                    path = Path.GetFullPath(text);
                }
                catch (Exception e) when (e is ArgumentException || e is NotSupportedException || e is PathTooLongException)
                {
                    Console.Out.WriteLine($"Archivo: ruta no válida: {text}");
                    return null;
                }

                if (!File.Exists(path))
                {
                    Console.Out.WriteLine($"Archivo: no existe: {path}");
                    return null;
                }

                var data = File.ReadAllBytes(path);
                return new FileData(path, Path.GetFileName(path), data);
            }
        }
    }
}
