// Stand-in for Android.Content.Context: StartActivity(Intent), which src/Helpers/PdfiTextSharp.cs calls to open an exported file; on the console "opening" a file prints its path.
using System;

namespace Android.Content
{
    public class Context
    {
        internal Context()
        {
        }

        /// <summary>
        /// Carries out a view intent (directly or through a chooser): writes "Archivo: PATH" on
        /// Console.Out, with the MIME type when one was given. Any other intent has nothing here to
        /// handle it and throws.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            if (intent == null) throw new ArgumentNullException(nameof(intent));
            var target = intent.Action == Intent.ActionChooser ? intent.Target : intent;
            if (target == null || target.Action != Intent.ActionView || target.Data == null)
                throw new InvalidOperationException($"No activity found to handle intent {target?.Action ?? intent.Action}.");

            var where = target.Data.LocalPath ?? target.Data.ToString();
            Console.Out.WriteLine(string.IsNullOrEmpty(target.Type) ? $"Archivo: {where}" : $"Archivo: {where} ({target.Type})");
            Console.Out.Flush();
        }
    }
}
