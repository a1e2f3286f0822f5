// Stands in for the company's back end: a replacement server written from the app's calls (src/Utils/UrlServices.cs).
// Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 [--db PATH] [--seed PATH]
// or set DRAMEVIA_SERVER_URLS / DRAMEVIA_SERVER_PORT, DRAMEVIA_SERVER_DB, DRAMEVIA_SERVER_SEED.
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace DrameVia.Server;

public static class Program
{
    public static async Task Main(string[] args) => await ServerHost.Build(args).RunAsync();
}

/// Entry points for tests: start the server in-process on a loopback port with its own SQLite file.
public static class ServerHost
{
    public const int DefaultPort = 5080;

    public static string DefaultSeedPath => Path.Combine(AppContext.BaseDirectory, "seed.json");

    static string Arg(string[] args, string name)
    {
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i].Equals("--" + name, StringComparison.OrdinalIgnoreCase) && i + 1 < args.Length) return args[i + 1];
            if (args[i].StartsWith("--" + name + "=", StringComparison.OrdinalIgnoreCase)) return args[i][(name.Length + 3)..];
        }
        return null;
    }

    /// Builds (does not start) the server. dbPath/seedPath override --db/--seed and the environment.
    public static WebApplication Build(string[] args, string dbPath = null, string seedPath = null)
    {
        args ??= [];
        dbPath ??= Arg(args, "db") ?? Environment.GetEnvironmentVariable("DRAMEVIA_SERVER_DB")
                   ?? Path.Combine(AppContext.BaseDirectory, "DrameVia.Server.db");
        seedPath ??= Arg(args, "seed") ?? Environment.GetEnvironmentVariable("DRAMEVIA_SERVER_SEED") ?? DefaultSeedPath;

        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        // URLs carry the password and the sites' connection labels: nothing below Warning is logged.
        builder.Logging.ClearProviders();
        builder.Logging.AddSimpleConsole();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

        var urls = Arg(args, "urls") ?? Environment.GetEnvironmentVariable("DRAMEVIA_SERVER_URLS");
        if (urls == null && Environment.GetEnvironmentVariable("ASPNETCORE_URLS") == null)
            urls = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("DRAMEVIA_SERVER_PORT") ?? DefaultPort.ToString());
        if (urls != null) builder.WebHost.UseUrls(urls);
        builder.WebHost.ConfigureKestrel(k =>
        {
            k.Limits.MaxRequestLineSize = 64 * 1024; // EjecutarScript carries SQL in the query string
            k.Limits.MaxRequestHeadersTotalSize = 96 * 1024;
            k.Limits.MaxRequestBodySize = 256L * 1024 * 1024; // photos travel base64 in Send* bodies
        });

        builder.Services.AddSingleton(new Store(dbPath, seedPath));
        var app = builder.Build();
        app.Use(async (ctx, next) =>
        {
            try { await next(); }
            catch (Exception ex) when (!ctx.Response.HasStarted)
            {
                // No logging here: the request line may hold a password or a site label.
                ctx.Response.StatusCode = 500;
                await ctx.Response.WriteAsync(ex.GetType().Name + ": " + ex.Message);
            }
        });
        Api.Map(app, app.Services.GetRequiredService<Store>());
        return app;
    }

    /// Starts the server on 127.0.0.1:port (0 = any free port). Dispose the result to stop it.
    public static async Task<RunningServer> StartAsync(int port, string dbPath, string seedPath = null)
    {
        var app = Build(["--urls", $"http://127.0.0.1:{port}"], dbPath, seedPath ?? DefaultSeedPath);
        await app.StartAsync();
        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        return new RunningServer(app, new Uri(address.TrimEnd('/') + "/"), dbPath);
    }
}

public sealed class RunningServer : IAsyncDisposable, IDisposable
{
    public WebApplication App { get; }
    /// e.g. http://127.0.0.1:41234/ : the value for the app's DRAMEVIA_API_BASE.
    public Uri BaseAddress { get; }
    public int Port => BaseAddress.Port;
    public string DbPath { get; }

    internal RunningServer(WebApplication app, Uri baseAddress, string dbPath) { App = app; BaseAddress = baseAddress; DbPath = dbPath; }

    public async ValueTask DisposeAsync()
    {
        await App.StopAsync();
        await App.DisposeAsync();
    }

    public void Dispose() => DisposeAsync().AsTask().GetAwaiter().GetResult();
}
