// Stand-in for the device input of Plugin.Geolocator: one shared reader of answer lines from Console.In, so a prompt that timed out leaves its pending read to the next prompt instead of losing a line.
using System;
using System.Threading.Tasks;

namespace Plugin
{
    internal static class ConsoleLines
    {
        static readonly object Gate = new object();
        static Task<string> pending;

        /// <summary>Writes the prompt on Console.Out and waits for one line of Console.In (null at end of input or when the timeout passes).</summary>
        public static async Task<string> AskAsync(string prompt, TimeSpan? timeout = null)
        {
            Task<string> read;
            lock (Gate)
            {
                Console.Out.WriteLine(prompt);
                Console.Out.Flush();
                if (pending == null)
                    pending = Task.Run(() => Console.In.ReadLine());
                read = pending;
            }

            if (timeout.HasValue && timeout.Value >= TimeSpan.Zero && timeout.Value != System.Threading.Timeout.InfiniteTimeSpan)
            {
                var finished = await Task.WhenAny(read, Task.Delay(timeout.Value)).ConfigureAwait(false);
                if (finished != read)
                    return null;
            }

            var line = await read.ConfigureAwait(false);
            lock (Gate)
            {
                if (pending == read)
                    pending = null;
            }
            return line;
        }
    }
}
