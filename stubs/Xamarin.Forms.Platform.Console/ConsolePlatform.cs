// Stand-in for the phone platform and its renderer (Xamarin.Forms console platform), written for this app.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Console
{
	/// <summary>
	/// The console's main (UI) thread: one queue of work run in order on the thread that pumps it.
	/// Device.BeginInvokeOnMainThread, Device.StartTimer and every await continuation captured on the
	/// main thread (through <see cref="Context"/>) land in this queue, like the phone's looper.
	/// The thread that calls Forms.Init, Pump, RunUntil or Invoke is the main thread while it does.
	/// async void methods started on the main thread are counted (SynchronizationContext
	/// OperationStarted/OperationCompleted), so "idle" means: nothing queued, no timer due, and no
	/// async void work still running (unless a dialog waits for the user).
	/// </summary>
	public static class ConsolePlatform
	{
		sealed class TimerEntry
		{
			public TimeSpan Due;
			public TimeSpan Interval;
			public Func<bool> Callback;
		}

		static readonly object Gate = new object();
		static readonly Queue<(SendOrPostCallback Callback, object State)> Work = new Queue<(SendOrPostCallback, object)>();
		static readonly List<TimerEntry> Timers = new List<TimerEntry>();
		static readonly Stopwatch Clock = Stopwatch.StartNew();
		static int _pendingOperations;

		/// <summary>The SynchronizationContext of the main thread; posts go to the queue.</summary>
		public static ConsoleSynchronizationContext Context { get; } = new ConsoleSynchronizationContext();

		/// <summary>The thread that last pumped the queue (or called Forms.Init).</summary>
		public static Thread MainThread { get; private set; }

		/// <summary>How long RunUntilIdle waits by default for async work to end.</summary>
		public static TimeSpan DefaultTimeout { get; set; } = TimeSpan.FromSeconds(60);

		/// <summary>Set by the session: true while a dialog waits for an answer (then running async work does not count as busy).</summary>
		public static Func<bool> IsWaitingForUser { get; set; }

		/// <summary>Set by Application.Quit (IPlatformServices.QuitApplication).</summary>
		public static bool QuitRequested { get; set; }

		/// <summary>Exceptions thrown by queued work (including async void methods), in order.</summary>
		public static List<Exception> Errors { get; } = new List<Exception>();

		/// <summary>Raised for each exception thrown by queued work; without a handler it is written to Console.Error.</summary>
		public static event Action<Exception> UnhandledException;

		/// <summary>Uris the app asked to open (Device.OpenUri / Launcher); the session prints them.</summary>
		public static List<Uri> OpenedUris { get; } = new List<Uri>();

		public static event Action<Uri> UriOpened;

		internal static void ReportOpenUri(Uri uri)
		{
			lock (OpenedUris)
				OpenedUris.Add(uri);
			if (UriOpened != null)
				UriOpened(uri);
			else
				System.Console.WriteLine("[open] " + uri);
		}

		/// <summary>Raised on the main thread after each queued work item (the renderer follows page changes here).</summary>
		public static event Action WorkDone;

		/// <summary>async void methods started on the main thread that have not finished yet.</summary>
		public static int PendingOperations => Volatile.Read(ref _pendingOperations);

		public static bool IsMainThread => Thread.CurrentThread == MainThread;

		/// <summary>Makes the calling thread the main thread (the console head's thread keeps the context for good;
		/// a thread-pool thread, e.g. a test runner's, gets it only while it pumps).</summary>
		public static void AttachToCurrentThread()
		{
			MainThread = Thread.CurrentThread;
			if (!Thread.CurrentThread.IsThreadPoolThread && SynchronizationContext.Current == null)
				SynchronizationContext.SetSynchronizationContext(Context);
		}

		public static void BeginInvokeOnMainThread(Action action)
		{
			if (action == null)
				throw new ArgumentNullException(nameof(action));
			Post(_ => action(), null);
		}

		/// <summary>Wakes a RunUntil that waits, so it checks its condition again (e.g. after input arrived on another thread).</summary>
		public static void Wake()
		{
			lock (Gate)
				Monitor.PulseAll(Gate);
		}

		internal static void Post(SendOrPostCallback callback, object state)
		{
			lock (Gate)
			{
				Work.Enqueue((callback, state));
				Monitor.PulseAll(Gate);
			}
		}

		/// <summary>Device.StartTimer: the callback runs on the main thread every interval while it returns true.</summary>
		public static void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			if (callback == null)
				throw new ArgumentNullException(nameof(callback));
			if (interval < TimeSpan.Zero)
				interval = TimeSpan.Zero;
			lock (Gate)
			{
				Timers.Add(new TimerEntry { Due = Clock.Elapsed + interval, Interval = interval, Callback = callback });
				Monitor.PulseAll(Gate);
			}
		}

		internal static void OperationStarted() => Interlocked.Increment(ref _pendingOperations);

		internal static void OperationCompleted()
		{
			Interlocked.Decrement(ref _pendingOperations);
			lock (Gate)
				Monitor.PulseAll(Gate);
		}

		/// <summary>Nothing queued, no timer due, and no async void work running (or a dialog waits for the user).</summary>
		public static bool IsIdle
		{
			get
			{
				lock (Gate)
				{
					if (Work.Count > 0 || NextDueTimer(Clock.Elapsed) != null)
						return false;
				}
				return PendingOperations <= 0 || (IsWaitingForUser?.Invoke() ?? false);
			}
		}

		/// <summary>Runs everything that is ready now (queued work and due timers); returns how many items ran.</summary>
		public static int Pump()
		{
			var previous = Enter();
			try
			{
				int count = 0;
				while (TryTake(out var item))
				{
					RunItem(item);
					count++;
				}
				return count;
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(previous);
			}
		}

		/// <summary>Runs the loop on the calling thread until <paramref name="done"/> is true (checked after each item) or the timeout passes (null = DefaultTimeout, Timeout.InfiniteTimeSpan = no limit). Returns whether done became true.</summary>
		public static bool RunUntil(Func<bool> done, TimeSpan? timeout = null)
		{
			var limit = timeout ?? DefaultTimeout;
			var deadline = limit == Timeout.InfiniteTimeSpan ? TimeSpan.MaxValue : Clock.Elapsed + limit;
			var previous = Enter();
			try
			{
				while (true)
				{
					if (done())
						return true;
					if (TryTake(out var item))
					{
						RunItem(item);
						continue;
					}
					var now = Clock.Elapsed;
					if (now >= deadline)
						return done();
					lock (Gate)
					{
						if (Work.Count > 0)
							continue;
						var wait = deadline - now;
						var next = NextTimer();
						if (next != null && next.Due - now < wait)
							wait = next.Due - now;
						if (wait > TimeSpan.FromMilliseconds(200))
							wait = TimeSpan.FromMilliseconds(200); // re-check done() now and then
						if (wait > TimeSpan.Zero)
							Monitor.Wait(Gate, wait < TimeSpan.FromMilliseconds(1) ? TimeSpan.FromMilliseconds(1) : wait);
					}
				}
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(previous);
			}
		}

		/// <summary>Runs the loop until it is idle (see <see cref="IsIdle"/>); false when the timeout passed first.</summary>
		public static bool RunUntilIdle(TimeSpan? timeout = null) => RunUntil(() => IsIdle, timeout);

		/// <summary>Runs the loop for a while (timers and late work get their turn), then until idle.</summary>
		public static void RunFor(TimeSpan time)
		{
			var end = Clock.Elapsed + time;
			RunUntil(() => Clock.Elapsed >= end, Timeout.InfiniteTimeSpan);
			RunUntilIdle();
		}

		/// <summary>Runs the loop until the task ends and returns its result (throws its exception).</summary>
		public static T Run<T>(Task<T> task, TimeSpan? timeout = null)
		{
			if (!RunUntil(() => task.IsCompleted, timeout))
				throw new TimeoutException("The task did not end in time on the console main loop.");
			return task.GetAwaiter().GetResult();
		}

		public static void Run(Task task, TimeSpan? timeout = null)
		{
			if (!RunUntil(() => task.IsCompleted, timeout))
				throw new TimeoutException("The task did not end in time on the console main loop.");
			task.GetAwaiter().GetResult();
		}

		/// <summary>Starts the async function on the main thread and runs the loop until it ends.</summary>
		public static T Run<T>(Func<Task<T>> function, TimeSpan? timeout = null) => Run(Invoke(function), timeout);

		public static void Run(Func<Task> function, TimeSpan? timeout = null) => Run(Invoke(function), timeout);

		/// <summary>Runs the function now on the calling thread as the main thread (its awaits come back to the queue); exceptions go to the caller.</summary>
		public static T Invoke<T>(Func<T> function)
		{
			var previous = Enter();
			try
			{
				return function();
			}
			finally
			{
				// WorkDone first: the pages it shows start their async OnAppearing on the main loop.
				RaiseWorkDone();
				SynchronizationContext.SetSynchronizationContext(previous);
			}
		}

		public static void Invoke(Action action) => Invoke<object>(() => { action(); return null; });

		/// <summary>Reports an exception as an unhandled one of the main loop.</summary>
		public static void ReportError(Exception exception)
		{
			lock (Errors)
				Errors.Add(exception);
			var handler = UnhandledException;
			if (handler != null)
				handler(exception);
			else
				System.Console.Error.WriteLine("[unhandled] " + exception);
		}

		static SynchronizationContext Enter()
		{
			var previous = SynchronizationContext.Current;
			MainThread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext(Context);
			return previous;
		}

		static bool TryTake(out Action item)
		{
			lock (Gate)
			{
				if (Work.Count > 0)
				{
					var (callback, state) = Work.Dequeue();
					item = () => callback(state);
					return true;
				}
				var timer = NextDueTimer(Clock.Elapsed);
				if (timer != null)
				{
					Timers.Remove(timer);
					item = () =>
					{
						if (timer.Callback())
						{
							lock (Gate)
							{
								timer.Due = Clock.Elapsed + timer.Interval;
								Timers.Add(timer);
							}
						}
					};
					return true;
				}
			}
			item = null;
			return false;
		}

		static TimerEntry NextTimer()
		{
			TimerEntry next = null;
			foreach (var t in Timers)
				if (next == null || t.Due < next.Due)
					next = t;
			return next;
		}

		static TimerEntry NextDueTimer(TimeSpan now)
		{
			var next = NextTimer();
			return next != null && next.Due <= now ? next : null;
		}

		static void RunItem(Action item)
		{
			try
			{
				item();
			}
			catch (Exception ex)
			{
				ReportError(ex);
			}
			RaiseWorkDone();
		}

		static void RaiseWorkDone()
		{
			try
			{
				WorkDone?.Invoke();
			}
			catch (Exception ex)
			{
				ReportError(ex);
			}
		}
	}

	/// <summary>The main thread's SynchronizationContext: Post queues, Send runs inline on the main thread or waits for the queue.</summary>
	public sealed class ConsoleSynchronizationContext : SynchronizationContext
	{
		public override void Post(SendOrPostCallback d, object state) => ConsolePlatform.Post(d, state);

		public override void Send(SendOrPostCallback d, object state)
		{
			if (ConsolePlatform.IsMainThread)
			{
				d(state);
				return;
			}
			using (var done = new ManualResetEventSlim())
			{
				Exception error = null;
				ConsolePlatform.Post(_ =>
				{
					try { d(state); }
					catch (Exception ex) { error = ex; }
					finally { done.Set(); }
				}, null);
				done.Wait();
				if (error != null)
					throw error;
			}
		}

		public override void OperationStarted() => ConsolePlatform.OperationStarted();

		public override void OperationCompleted() => ConsolePlatform.OperationCompleted();

		public override SynchronizationContext CreateCopy() => this;
	}
}
