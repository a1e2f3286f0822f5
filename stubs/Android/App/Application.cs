// Stand-in for Android.App.Application: the static Application.Context that src/Helpers/PdfiTextSharp.cs uses to start a viewer.
namespace Android.App
{
    public static class Application
    {
        public static Content.Context Context { get; } = new Content.Context();
    }
}
