// Stand-in for Xamarin.Essentials.Permissions: the device grants the app's permissions.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus { Granted }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePlatformPermission, new() => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePlatformPermission, new() => new TPermission().RequestAsync();

        public class BasePlatformPermission
        {
            /// <summary>
            /// This stub always returns Granted, whereas Xamarin.Essentials asks Android for the
            /// permission's actual status.
            /// </summary>
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

            public virtual Task<PermissionStatus> RequestAsync() => CheckStatusAsync();
        }

        public class StorageRead : BasePlatformPermission { }

        public class StorageWrite : BasePlatformPermission { }
    }
}
