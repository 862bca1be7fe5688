// Stand-in for Plugin.Permissions (not served here): the person's answer to each permission,
// granted unless set otherwise.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown, Camera, Location, Storage
    }

    public enum PermissionStatus
    {
        Denied, Disabled, Granted, Restricted, Unknown
    }
}

namespace Plugin.Permissions
{
    public class Permissions
    {
        /// <summary>What the phone answers, and what a request turns into.</summary>
        public Dictionary<Permission, PermissionStatus> Answers { get; } = new Dictionary<Permission, PermissionStatus>();

        /// <summary>Permissions not yet asked for report Unknown until requested.</summary>
        public HashSet<Permission> Asked { get; } = new HashSet<Permission>();

        PermissionStatus Answer(Permission permission) =>
            Answers.TryGetValue(permission, out var status) ? status : PermissionStatus.Granted;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Task.FromResult(Asked.Contains(permission) ? Answer(permission) : PermissionStatus.Unknown);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
            {
                Asked.Add(permission);
                results[permission] = Answer(permission);
            }
            return Task.FromResult(results);
        }
    }

    public static class CrossPermissions
    {
        public static Permissions Current { get; } = new Permissions();
    }
}
