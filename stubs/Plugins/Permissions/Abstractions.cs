// Stand-in for Plugin.Permissions.Abstractions: the permission kind, status and IPermissions members that src/Helpers/Permissions.cs and EnvioCanalesCollarViewModel use.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Location,
    }

    public enum PermissionStatus
    {
        Granted,
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
        bool OpenAppSettings();
    }
}
