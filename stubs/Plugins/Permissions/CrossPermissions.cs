// Stand-in for Plugin.Permissions: CrossPermissions.Current for a console machine, which has no permission system, so every permission the app asks about is granted.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        static readonly IPermissions Instance = new ConsolePermissions();

        public static IPermissions Current => Instance;

        sealed class ConsolePermissions : IPermissions
        {
            public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
                => Task.FromResult(PermissionStatus.Granted);

            public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            {
                if (permissions == null) throw new ArgumentNullException(nameof(permissions));
                var results = new Dictionary<Permission, PermissionStatus>();
                foreach (var permission in permissions)
                    results[permission] = PermissionStatus.Granted;
                return Task.FromResult(results);
            }

            /// <summary>There is no settings screen to open here: returns false.</summary>
            public bool OpenAppSettings() => false;
        }
    }
}
