// Stand-in for Android.Net.Uri: Uri.FromFile(Java.IO.File) and ToString(), which src/Helpers/PdfiTextSharp.cs uses to hand an exported file to a viewer, as a file:// URI of this machine.
using System;

namespace Android.Net
{
    public class Uri
    {
        readonly System.Uri value;

        Uri(System.Uri value)
        {
            this.value = value;
        }

        /// <summary>The file:// URI of the file's absolute path, with reserved characters escaped.</summary>
        public static Uri FromFile(Java.IO.File file)
        {
            if (file == null) throw new ArgumentNullException(nameof(file));
            return new Uri(new System.Uri(file.AbsolutePath));
        }

        /// <summary>The local path for a file:// URI, otherwise null.</summary>
        internal string LocalPath => value.IsFile ? value.LocalPath : null;

        public override string ToString() => value.AbsoluteUri;
    }
}
