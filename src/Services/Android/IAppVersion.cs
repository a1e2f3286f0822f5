/*
 * Platform hook that reports the app's version string and build number.
 */
namespace DrameVia.Services.Android
{
    public interface IAppVersion
    {
        string GetVersion();
        int GetBuild();
    }
}
