// Stand-in for Android.Webkit.MimeTypeMap: GetFileExtensionFromUrl and Singleton.GetMimeTypeFromExtension, which src/Helpers/PdfiTextSharp.cs uses to name the type of an exported file, from a table of the usual file types.
using System;
using System.Collections.Generic;

namespace Android.Webkit
{
    public class MimeTypeMap
    {
        static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["pdf"] = "application/pdf",
            ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            ["xls"] = "application/vnd.ms-excel",
            ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ["doc"] = "application/msword",
            ["csv"] = "text/comma-separated-values",
            ["txt"] = "text/plain",
            ["xml"] = "text/xml",
            ["html"] = "text/html",
            ["htm"] = "text/html",
            ["json"] = "application/json",
            ["zip"] = "application/zip",
            ["jpg"] = "image/jpeg",
            ["jpeg"] = "image/jpeg",
            ["png"] = "image/png",
            ["gif"] = "image/gif",
            ["bmp"] = "image/bmp",
            ["webp"] = "image/webp",
        };

        MimeTypeMap()
        {
        }

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        /// <summary>
        /// The extension (without the dot) of the last path segment of <paramref name="url"/>, query
        /// and fragment left out; an empty string when there is none.
        /// </summary>
        public static string GetFileExtensionFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return string.Empty;
            var end = url.IndexOfAny(new[] { '?', '#' });
            var path = end >= 0 ? url.Substring(0, end) : url;
            var name = path.Substring(path.LastIndexOf('/') + 1);
            var dot = name.LastIndexOf('.');
            return dot >= 0 ? name.Substring(dot + 1) : string.Empty;
        }

        /// <summary>The MIME type for the extension, or null when it is not known.</summary>
        public string GetMimeTypeFromExtension(string extension)
        {
            if (string.IsNullOrEmpty(extension))
                return null;
            return Types.TryGetValue(extension, out var type) ? type : null;
        }
    }
}
