// Stand-in for the phone platform and its renderer (Xamarin.Forms console platform), written for this app.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Console
{
	/// <summary>What a platform's Forms.Init does: platform services, idiom, screen info, system resources.</summary>
	public static class Forms
	{
		public static bool IsInitialized { get; private set; }

		/// <summary>
		/// Makes the calling thread the main thread and sets Device.PlatformServices, Device.Info, the
		/// idiom (phone) and the ISystemResourcesProvider. <paramref name="runtimePlatform"/> is what
		/// Device.RuntimePlatform says (default Device.Android: the app is an Android app, so XAML
		/// OnPlatform picks its Android values). Safe to call again.
		/// </summary>
		public static void Init(string runtimePlatform = null)
		{
			ConsolePlatform.AttachToCurrentThread();
			Device.PlatformServices = new ConsolePlatformServices(runtimePlatform ?? Device.Android);
			Device.Info = new ConsoleDeviceInfo();
			Device.SetIdiom(TargetIdiom.Phone);
			Device.SetFlowDirection(FlowDirection.LeftToRight);
			DependencyService.Register<ISystemResourcesProvider, ConsoleSystemResourcesProvider>();
			IsInitialized = true;
		}
	}

	/// <summary>IPlatformServices: main thread, timers, named sizes, hashes, streams and storage for the console.</summary>
	public class ConsolePlatformServices : IPlatformServices
	{
		static readonly HttpClient Http = new HttpClient();

		public ConsolePlatformServices(string runtimePlatform)
		{
			RuntimePlatform = runtimePlatform;
		}

		public string RuntimePlatform { get; }

		public bool IsInvokeRequired => !ConsolePlatform.IsMainThread;

		public OSAppTheme RequestedTheme => OSAppTheme.Light;

		/// <summary>Where IsolatedStorage (Application.Properties and the like) keeps its files.</summary>
		public static string StorageFolder { get; set; } =
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "xamarin-forms-console");

		public void BeginInvokeOnMainThread(Action action) => ConsolePlatform.BeginInvokeOnMainThread(action);

		public void StartTimer(TimeSpan interval, Func<bool> callback) => ConsolePlatform.StartTimer(interval, callback);

		public Ticker CreateTicker() => new ConsoleTicker();

		public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();

		public string GetHash(string input) => GetMD5Hash(input);

		public string GetMD5Hash(string input)
		{
			using (var md5 = MD5.Create())
			{
				var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? ""));
				var sb = new StringBuilder();
				foreach (var b in bytes)
					sb.Append(b.ToString("x2"));
				return sb.ToString();
			}
		}

		/// <summary>Android's sizes in scaled pixels.</summary>
		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size)
			{
				case NamedSize.Default:
					return 14;
				case NamedSize.Micro: return 10;
				case NamedSize.Small: return 14;
				case NamedSize.Medium: return 17;
				case NamedSize.Large: return 22;
				case NamedSize.Body: return 16;
				case NamedSize.Caption: return 12;
				case NamedSize.Header: return 96;
				case NamedSize.Subtitle: return 16;
				case NamedSize.Title: return 24;
				default: return 14;
			}
		}

		public Color GetNamedColor(string name) => Color.Default;

		public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
		{
			var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
			response.EnsureSuccessStatusCode();
			return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
		}

		public IIsolatedStorageFile GetUserStoreForApplication() => new ConsoleIsolatedStorage(StorageFolder);

		/// <summary>Device.OpenUri: the console just tells it.</summary>
		public void OpenUriAction(Uri uri) => ConsolePlatform.ReportOpenUri(uri);

		public void QuitApplication() => ConsolePlatform.QuitRequested = true;

		/// <summary>No native views here: a rough text-based size (8 x 20 per character line).</summary>
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
		{
			var text = view.GetType().GetProperty("Text")?.GetValue(view) as string;
			var size = text != null ? new Size(Math.Max(8, text.Length * 8), 20) : new Size(40, 40);
			if (!double.IsInfinity(widthConstraint) && widthConstraint >= 0 && size.Width > widthConstraint)
				size.Width = widthConstraint;
			return new SizeRequest(size);
		}
	}

	/// <summary>A phone-sized screen (1080x1920 pixels, 2.625 scale).</summary>
	public class ConsoleDeviceInfo : DeviceInfo
	{
		public override Size PixelScreenSize => new Size(1080, 1920);
		public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 1920 / ScalingFactor);
		public override double ScalingFactor => 2.625;
	}

	/// <summary>The system styles a platform gives (Device.Styles keys).</summary>
	public class ConsoleSystemResourcesProvider : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources()
		{
			var dictionary = new ResourceDictionary();
			void Add(string key, double size) =>
				dictionary[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
			Add(Device.Styles.TitleStyleKey, 24);
			Add(Device.Styles.SubtitleStyleKey, 16);
			Add(Device.Styles.BodyStyleKey, 16);
			Add(Device.Styles.CaptionStyleKey, 12);
			Add(Device.Styles.ListItemTextStyleKey, 16);
			Add(Device.Styles.ListItemDetailTextStyleKey, 14);
			return dictionary;
		}
	}

	/// <summary>Animation ticks from a 16 ms main-loop timer.</summary>
	public class ConsoleTicker : Ticker
	{
		bool _enabled;

		protected override void EnableTimer()
		{
			if (_enabled)
				return;
			_enabled = true;
			ConsolePlatform.StartTimer(TimeSpan.FromMilliseconds(16), () =>
			{
				if (_enabled)
					SendSignals(-1);
				return _enabled;
			});
		}

		protected override void DisableTimer() => _enabled = false;
	}

	/// <summary>IsolatedStorage on a folder of the user's data.</summary>
	public class ConsoleIsolatedStorage : IIsolatedStorageFile
	{
		readonly string _root;

		public ConsoleIsolatedStorage(string root)
		{
			_root = root;
			Directory.CreateDirectory(root);
		}

		string Full(string path) => Path.Combine(_root, path ?? "");

		public Task CreateDirectoryAsync(string path)
		{
			Directory.CreateDirectory(Full(path));
			return Task.CompletedTask;
		}

		public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

		public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

		public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path)), TimeSpan.Zero));

		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
			Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
			Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
	}
}
