/*
 * Gets the device ready for location use in two steps: first the GPS, through the IGps service,
 * then the runtime permission, through Plugin.Permissions. At either step, choosing the refuse
 * button in the dialog returns false. Choosing to allow opens the GPS or app settings and the
 * method carries on, so true means only that the user did not refuse. It does not mean that GPS is
 * on or that the permission was granted.
 */
using DrameVia.Services.Android;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Helpers
{
    public static class Permissions
    {
        public static async Task<bool> CheckPermissions(Permission permission)
        {
            if (!DependencyService.Get<IGps>().StatusActiveGps())
            {
                if (await Application.Current?.MainPage?.DisplayAlert("", "¿Permitir que PELBEFEN pueda acceder a la ubicación de este dispositivo?", "Permitir", "Rechazar"))
                {
                    DependencyService.Get<IGps>().ShowGpsSettings();
                }
                else
                {
                    return false;
                }
            }

            PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);

            if (status != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { permission });
                // If the result has no entry for the permission, or reports it granted, the method
                // falls through to true.
                if (results.ContainsKey(permission) && results[permission] != PermissionStatus.Granted)
                {
                    if (await Application.Current?.MainPage?.DisplayAlert("", "¿Permitir que PELBEFEN pueda acceder a la ubicación de este dispositivo?", "Permitir", "Rechazar"))
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
