/*
 * Platform hook that checks whether GPS is on and opens its settings.
 */
namespace DrameVia.Services.Android
{
    public interface IGps
    {
        void ShowGpsSettings();
        bool StatusActiveGps();
    }
}
