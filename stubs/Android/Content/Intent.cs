// Stand-in for Android.Content.Intent and ActivityFlags: the view intent, SetDataAndType, CreateChooser and SetFlags(NewTask) that src/Helpers/PdfiTextSharp.cs builds to open an exported file.
using System;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        internal const string ActionChooser = "android.intent.action.CHOOSER";

        public Intent(string action)
        {
            Action = action;
        }

        internal string Action { get; }
        internal Net.Uri Data { get; private set; }
        internal string Type { get; private set; }
        internal ActivityFlags Flags { get; private set; }
        internal Intent Target { get; private set; }
        internal string Title { get; private set; }

        public Intent SetDataAndType(Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        /// <summary>An intent that lets the user choose which program handles <paramref name="target"/>.</summary>
        public static Intent CreateChooser(Intent target, string title)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            return new Intent(ActionChooser) { Target = target, Title = title };
        }
    }
}
