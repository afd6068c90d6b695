// Stand-in for Xamarin.Essentials Permissions: each permission is unasked until requested; the user grants it unless the Host refuses it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }

    public static class Permissions
    {
        static readonly Dictionary<Type, PermissionStatus> statuses = new Dictionary<Type, PermissionStatus>();

        // Permission types the user answers "deny" to (set by the Host).
        public static HashSet<Type> Refused { get; } = new HashSet<Type>();

        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync()
            {
                lock (statuses)
                    return Task.FromResult(statuses.TryGetValue(GetType(), out var status) ? status : PermissionStatus.Unknown);
            }

            public virtual Task<PermissionStatus> RequestAsync()
            {
                var status = Refused.Contains(GetType()) ? PermissionStatus.Denied : PermissionStatus.Granted;
                lock (statuses)
                    statuses[GetType()] = status;
                return Task.FromResult(status);
            }
        }

        public class StorageRead : BasePermission
        {
        }
    }
}
