// Stand-in for Java.IO.File: the constructors, Exists(), Mkdir(), Path and ToString() that src/Helpers/PdfiTextSharp.cs uses to find its export folder and files, over System.IO on this machine.
using System;
using System.IO;

namespace Java.IO
{
    public class File
    {
        public File(string pathname)
        {
            if (pathname == null) throw new ArgumentNullException(nameof(pathname));
            Path = Normalize(pathname);
        }

        public File(File parent, string child)
        {
            if (child == null) throw new ArgumentNullException(nameof(child));
            if (parent == null)
            {
                Path = Normalize(child);
                return;
            }
            var c = Normalize(child).TrimStart('/');
            Path = parent.Path.Length == 0 ? "/" + c
                 : parent.Path.EndsWith("/", StringComparison.Ordinal) ? parent.Path + c
                 : parent.Path + "/" + c;
        }

        /// <summary>The path as given, with repeated and trailing '/' removed.</summary>
        public string Path { get; }

        /// <summary>True when a file or a folder exists at this path.</summary>
        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

        /// <summary>
        /// Creates this folder; its parent must exist already. False when it exists already, the
        /// parent is missing or the folder cannot be made.
        /// </summary>
        public bool Mkdir()
        {
            if (Path.Length == 0 || Exists())
                return false;
            var parent = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path));
            if (string.IsNullOrEmpty(parent) || !Directory.Exists(parent))
                return false;
            try
            {
                Directory.CreateDirectory(Path);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        internal string AbsolutePath => Path.Length == 0 ? Directory.GetCurrentDirectory() : System.IO.Path.GetFullPath(Path);

        public override string ToString() => Path;

        static string Normalize(string path)
        {
            var p = path.Replace('\\', '/');
            while (p.Contains("//"))
                p = p.Replace("//", "/");
            if (p.Length > 1 && p.EndsWith("/", StringComparison.Ordinal))
                p = p.TrimEnd('/');
            return p;
        }
    }
}
