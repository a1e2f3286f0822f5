// Stand-in for Android.OS.Environment: IsExternalStorageEmulated and ExternalStorageDirectory, which src/Helpers/PdfiTextSharp.cs uses to choose the folder for its PDFs; here the "external storage" is a real folder on this machine, settable by the console head.
using System.IO;

namespace Android.OS
{
    public static class Environment
    {
        static readonly object Gate = new object();
        static string externalStoragePath;

        /// <summary>
        /// The folder that stands for the device's external storage. Default: DrameVia/ExternalStorage
        /// under the user's local application data (or the working directory when there is none).
        /// </summary>
        public static string ExternalStoragePath
        {
            get
            {
                lock (Gate)
                {
                    return externalStoragePath ?? (externalStoragePath = DefaultPath());
                }
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                    throw new System.ArgumentException("The external storage path is empty.", nameof(value));
                lock (Gate)
                {
                    externalStoragePath = Path.GetFullPath(value);
                }
            }
        }

        /// <summary>True: the external storage is emulated by a folder of this machine.</summary>
        public static bool IsExternalStorageEmulated => true;

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(ExternalStoragePath);

        static string DefaultPath()
        {
            var root = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrEmpty(root))
                root = Directory.GetCurrentDirectory();
            return Path.Combine(root, "DrameVia", "ExternalStorage");
        }
    }
}
