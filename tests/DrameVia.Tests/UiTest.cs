using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DrameVia.Common;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Console;
using Xunit;

namespace DrameVia.Tests
{
    /// <summary>When a test class downloads the master tables of Sede Norte into the local database.</summary>
    public enum MasterTables
    {
        /// <summary>Before each offline sign-in (online the app reads the server).</summary>
        BeforeOfflineSignIn,

        /// <summary>Before every sign-in, online too.</summary>
        BeforeEverySignIn,

        /// <summary>Before the first sign-in of the class's tests in this process, online too.</summary>
        OncePerClass,

        /// <summary>When each test starts (after the app, when it starts one); sign-ins download nothing.</summary>
        BeforeEachTest,
    }

    /// <summary>
    /// A UI test: the platform and the replacement server started (AppHost.Init), the app started on
    /// the sign-in page with its printed output kept, and the commands that drive it. Xunit makes an
    /// instance per test, so each test gets its own app and disposes it.
    /// </summary>
    public abstract class UiTest : IDisposable
    {
        static readonly HashSet<Type> downloadedOnce = new HashSet<Type>();

        readonly MasterTables masterTables;

        protected readonly StringWriter output = new StringWriter();
        protected ConsoleSession session;

        /// <param name="masterTables">when the master tables are downloaded</param>
        /// <param name="startSession">whether the app is started now (else by <see cref="Restart"/>)</param>
        protected UiTest(MasterTables masterTables = MasterTables.BeforeOfflineSignIn, bool startSession = true)
        {
            this.masterTables = masterTables;
            AppHost.Init();
            if (startSession)
                session = ConsoleSession.Start(() => new App(), output);
            if (masterTables == MasterTables.BeforeEachTest)
                DownloadMasterTables();
        }

        public virtual void Dispose() => session?.Dispose();

        /// <summary>A fresh app on the sign-in page, the one before it closed.</summary>
        protected void Restart()
        {
            session?.Dispose();
            session = ConsoleSession.Start(() => new App(), output);
        }

        /// <summary>Runs the commands and returns what they printed (screens and alerts).</summary>
        protected string Do(params string[] commands)
        {
            output.GetStringBuilder().Clear();
            foreach (var command in commands)
            {
                session.Execute(command);
                AfterEachCommand();
            }
            return output.ToString();
        }

        /// <summary>Runs after each command of <see cref="Do"/>; nothing unless a class waits for something there.</summary>
        protected virtual void AfterEachCommand()
        {
        }

        /// <summary>Number of the input printed under a label of the last screen ("Este", "Desde (*)", "Opciones:"...).</summary>
        protected int At(string label)
        {
            var lines = session.LastScreen.Text.Split('\n').Select(l => l.Trim()).ToList();
            var i = lines.FindIndex(l => l == label || l == label + " (*)" || l == label + ":");
            Assert.True(i >= 0, "no label " + label + " in\n" + session.LastScreen.Text);
            return int.Parse(Regex.Match(lines[i + 1], @"^\[(\d+)\]").Groups[1].Value);
        }

        /// <summary>Types the value into the input under the label (<see cref="At"/>); returns what it printed.</summary>
        protected virtual string Set(string label, string value) => Do(At(label) + " = " + value);

        /// <summary>
        /// Taps the grid's "Cargar más datos" until the text shows or no more rows come (the other
        /// tests' records of the day may fill the first pages); returns the screen, every row printed.
        /// </summary>
        protected string LoadUntil(string text)
        {
            session.Renderer.MaxRows = int.MaxValue;
            for (int rows = -1; !session.Screen.Contains(text) && rows < (rows = session.LastScreen.Targets.Count(t => t.Kind == "row"));)
                Do("tap loadMoreButton");
            return session.LastScreen.Text;
        }

        /// <summary>Opens a page of the hole as its option picker does, and waits for it to load.</summary>
        protected string Open(Func<Page> page)
        {
            ConsolePlatform.Invoke(() => session.CurrentPage.Navigation.PushAsync(page()));
            return Do("wait 2");
        }

        /// <summary>Downloads the master tables of Sede Norte into the local database, as the sign-in page does.</summary>
        protected static void DownloadMasterTables() => ConsolePlatform.Run(() => new ProcessAllMasterTables().GetAllMasterTables(new DataLoader().LoadXmlSedes()[0]));

        /// <summary>Signs in as geologo1; see the other overload.</summary>
        protected string SignIn(bool online, bool spanish = false) => SignIn("geologo1", "Geologo2024", online, spanish);

        /// <summary>
        /// Signs in from the sign-in page at Sede Norte, first in Spanish when asked (for the labels
        /// looked up in Spanish), online without downloading the master tables there (they are
        /// downloaded as the class's <see cref="MasterTables"/> says); returns what it showed.
        /// </summary>
        protected string SignIn(string user, string password, bool online, bool spanish = false)
        {
            if (masterTables == MasterTables.BeforeEverySignIn || (masterTables == MasterTables.BeforeOfflineSignIn && !online))
                DownloadMasterTables();
            else if (masterTables == MasterTables.OncePerClass)
                lock (downloadedOnce)
                    if (!downloadedOnce.Contains(GetType()))
                    {
                        DownloadMasterTables();
                        downloadedOnce.Add(GetType());
                    }
            if (spanish)
                Do("pickerLanguage = Español");
            Do("picker = Sede Norte", "3 = " + user, "4 = " + password, "ToggledOnOfOnline = " + (online ? "on" : "off"));
            if (online)
                Do("ToggledMasterTables = off");
            return Do("tap Iniciar sesión");
        }
    }
}
