// Stand-in for Plugin.Permissions: CrossPermissions.Current, settable, by default granting every permission.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        /// <summary>The permissions implementation; launchers and tests may replace it.</summary>
        public static IPermissions Current { get; set; } = PermissionsImplementation.Current;
    }

    /// <summary>The default implementation: a device on which every permission is granted.</summary>
    public class PermissionsImplementation : IPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            return Task.FromResult(false);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            return Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => PermissionStatus.Granted));
        }

        /// <summary>
        /// Called by the Android activity with the user's answers. Requests here are answered at
        /// once, so none waits for them. The grant results (Android Permission[]) are typed object
        /// to keep this assembly free of Android.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults)
        {
        }
    }

    /// <summary>A permission named by type, for the generic calls.</summary>
    public abstract class BasePermission
    {
        protected BasePermission(Permission permission)
        {
            Permission = permission;
        }

        public Permission Permission { get; }
    }

    public class StoragePermission : BasePermission
    {
        public StoragePermission() : base(Permission.Storage)
        {
        }
    }

    public class PhotosPermission : BasePermission
    {
        public PhotosPermission() : base(Permission.Photos)
        {
        }
    }

    /// <summary>The generic forms, answered through the permission the type names.</summary>
    public static class PermissionsExtensions
    {
        public static Task<PermissionStatus> CheckPermissionStatusAsync<T>(this IPermissions permissions) where T : BasePermission, new()
        {
            return permissions.CheckPermissionStatusAsync(new T().Permission);
        }

        public static async Task<PermissionStatus> RequestPermissionAsync<T>(this IPermissions permissions) where T : BasePermission, new()
        {
            var permission = new T().Permission;
            var results = await permissions.RequestPermissionsAsync(permission);
            return results[permission];
        }
    }
}
