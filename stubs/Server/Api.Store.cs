// Stands in for the app's Play Store page: LoginViewModel.OnAppearing downloads AppSettings.StoreUrl (DRAMEVIA_STORE_URL,
// set to store/details on this server) and reads the published version 66 characters after "Versión actual", up to "<".
// The version is DRAMEVIA_STORE_VERSION, read on each request; unset, it is "1.0.0", what the console head's
// IAppVersion reports (the DrameVia assembly sets no version), so the app asks for no update.
using System.Net;

namespace DrameVia.Server;

public static partial class Api
{
    public const string DefaultStoreVersion = "1.0.0";

    static void MapStore(WebApplication app)
    {
        app.MapGet("/store/details", () =>
        {
            var version = Environment.GetEnvironmentVariable("DRAMEVIA_STORE_VERSION");
            if (string.IsNullOrWhiteSpace(version)) version = DefaultStoreVersion;
            // The markup between "Versión actual" and the version is the 66 characters the app skips.
            var html = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>DrameVia</title></head><body>"
                       + "<div class=\"hAyfc\"><div class=\"BgcNfc\">Versión actual</div><span class=\"htlgb\"><div class=\"IQ1z0d\"><span class=\"htlgb\">"
                       + WebUtility.HtmlEncode(version.Trim()) + "</span></div></span></div></body></html>";
            return Results.Content(html, "text/html; charset=utf-8");
        });
    }
}
