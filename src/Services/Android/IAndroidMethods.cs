/*
 * Platform hook that lets shared code close the app.
 */
namespace DrameVia.Services.Android
{
    public interface IAndroidMethods
    {
        void CloseApp();
    }
}
